/*
 * Holds a point as three FQQ values x, y and w that compare by ratio, so (2,4,2) equals (1,2,1).
 * The constructor flips all three signs when w is not positive, which leaves w positive unless it
 * is zero, and caches each value as a double through Ag for the b, c and d getters. Equals
 * cross-multiplies instead of dividing, which keeps the test exact.
 */
using System;

namespace t
{
	
	internal sealed class FQY
	{
		[System.Runtime.CompilerServices.SpecialName]
		public FQQ f()
		{
			return this.x;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public FQQ e()
		{
			return this.y;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public FQQ a()
		{
			return this.w;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return this.xValue;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return this.yValue;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return this.wValue;
		}
		public sealed  override bool Equals(System.Object value)
		{
			if ((System.Object) this == (System.Object) value)
			{
				return true;
			}
			if (!(value is FQY))
			{
				return false;
			}
			FQY other = (FQY) value;
			// Compares x·w' with x'·w, and y the same way on the next line, so no division is
			// needed; for (2,4,2) and (1,2,1), 2·1 = 1·2 and 4·1 = 2·2.
			int xComparison = this.x.dK(other.a()).dZ(other.f().dK(this.w));
			int yComparison = this.y.dK(other.a()).dZ(other.e().dK(this.w));
			if (xComparison == 0)
			{
				return yComparison == 0;
			}
			return false;
		}
		
		public override int GetHashCode()
		{
			// Only the signs of x and y, which do not depend on the scale since w is positive, so
			// equal points such as (2,4,2) and (1,2,1) hash alike.
			int h = this.x.AA();
			h = 31 * h + this.y.AA();
			return h;
		}
		
		public override System.String ToString()
		{
			return "X: " + this.x + " Y: " + this.y + " W: " + this.w;
		}
		
		public FQY(FQQ x, FQQ y, FQQ w)
		{
			// Negating all three values keeps the ratios, so the point is unchanged; a zero w
			// stays zero after negation.
			if (w.AA() <= 0)
			{
				this.x = x.As();
				this.y = y.As();
				this.w = w.As();
			}
			else
			{
				this.x = x;
				this.y = y;
				this.w = w;
			}
			// The doubles are computed once here because the fields are readonly.
			this.xValue = this.x.Ag();
			this.yValue = this.y.Ag();
			this.wValue = this.w.Ag();
		}
		
		/// <summary>
		/// Runs a state loop starting at state 2. When key, seed and counter pass the test there,
		/// state 8 stores value's IEEE 754 bit pattern from BitConverter.DoubleToInt64Bits;
		/// otherwise state 1 stores 7. When the loop exits depends on the shared tables.
		/// </summary>
		static internal System.Int64 Y(double value, int seed, char key)
		{
			System.Int64 result = default;
			int low = default, factor = default;
			byte[] bytes = GF.NI;
			int[] numbers = Ph.Gcb.NS;
			char[] chars = FwQ.X;
			int counter = 0;
			int state = 2;
			while (true)
			{
				switch (state)
				{
					
					case 0: 
						low = 183;
						state = (1098 > low - factor * 6)?numbers[129] - 11501:bytes[412] - bytes[261];
						break;
					
					case 1: 
						result = 7;
						state = 7;
						break;
					
					case 2: 
						state = (((key ^ seed) - 61 ^ counter) == 0)?8:1;
						break;
					
					case 3: 
						return result;
					
					case 4: 
						state = 2;
						break;
					
					case 5: 
					case 9: 
						state = (1098 > low - factor * 6)?numbers[129] - 11501:bytes[412] - bytes[261];
						break;
					
					case 6: 
						state = chars[233] - 7443;
						break;
					
					case 7: 
						counter++;
						factor = 97;
						low = 183;
						state = (1098 > low - factor * 6)?numbers[129] - 11501:bytes[412] - bytes[261];
						break;
					
					case 8: 
						result = BitConverter.DoubleToInt64Bits(value);
						state = 7;
						break;
					
					default: 
						counter = 0;
						state = 2;
						break;
					
				}
			}
		}
		
		private readonly FQQ x;
		
		private readonly FQQ y;
		
		private readonly FQQ w;
		
		private readonly double xValue;
		
		private readonly double yValue;
		
		private readonly double wValue;
	}
}
