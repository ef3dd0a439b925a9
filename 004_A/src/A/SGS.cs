/*
 * Models four directions with indices 0 to 3, printed as ^, >, _ and <, plus a special value 1000
 * printed as +. The static S factories reduce any int modulo 4 and return one of the five shared
 * instances bda to bde, so reference comparisons hold for their results. L and V step one place
 * forward or back with wraparound, P(count) and L(count) repeat those steps, and T turns by two.
 * None of these rotations changes bde.
 */
namespace A
{
	using System;
	
	internal class SGS
	{
		/// <summary>
		/// Example: -1 becomes 3 and 6 becomes 2, while 1000 is kept as is.
		/// </summary>
		internal SGS(int value)
		{
			if (value != 1000)
			{
				while (value < 0)
				{
					value += 4;
				}
				while (value > 3)
				{
					value -= 4;
				}
			}
			index = value;
		}
		
		public static readonly SGS bda = new SGS(0);
		
		public static readonly SGS bdb = new SGS(1);
		
		public static readonly SGS bdc = new SGS(2);
		
		public static readonly SGS bdd = new SGS(3);
		
		public static readonly SGS bde = new SGS(1000);
		
		private static readonly string[] symbols =
			new string[] { "^", ">", "_", "<" };
		
		private static readonly char[] symbolCharacters =
			new char[] { '^', '>', '_', '<' };
		
		private static double tolerance = 0.0001;
		
		public static SGS S(double value)
		{
			// The small tolerance lets values just under an integer round up: 2.99995 gives 3,
			// while 1.5 gives 1.
			int rounded = MAC.S(System.Math.Floor(value + tolerance));
			return SGS.S(rounded);
		}
		
		public static SGS S(int value)
		{
			if (value != 1000)
			{
				while (value < 0)
				{
					value += 4;
				}
				while (value > 3)
				{
					value -= 4;
				}
			}
			switch (value)
			{
				
				case 0:
					return bda;
				
				case 1:
					return bdb;
				
				case 2:
					return bdc;
				
				case 3:
					return bdd;
				
				case 1000:
					return bde;
				
				default:
					break;
				
			}
			throw new System.Exception(
				"Invalid number in direction construction: " + value);
		}
		
		/// <summary>
		/// '+' maps to bde, and any character other than the four symbols throws.
		/// </summary>
		public static SGS S(char symbol)
		{
			int s = - 1;
			switch (symbol)
			{
				
				case '^':
					s = 0;
					break;
				
				case '>':
					s = 1;
					break;
				
				case '_':
					s = 2;
					break;
				
				case '<':
					s = 3;
					break;
				
				case '+':
					s = 1000;
					break;
				
				default:
					throw new System.Exception(
						"Direction Constructor: Invalid character: " + symbol);
		
			}

			return SGS.S(s);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual SGS L()
		{
			if (this == bde)
			{
				return SGS.S(index);
			}
			int s = index + 1;
			if (s > 3)
			{
				s = 0;
			}
			return SGS.S(s);
		}
		
		public virtual SGS P(int count)
		{
			if (this == bde)
			{
				return SGS.S(index);
			}
			SGS dgs = this;
			for (int i = 0; i < count; i++)
			{
				dgs = dgs.L();
			}
			return dgs;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual SGS V()
		{
			if (this == bde)
			{
				return SGS.S(index);
			}
			int s = index - 1;
			if (s < 0)
			{
				s = 3;
			}
			return SGS.S(s);
		}
		
		public virtual SGS L(int count)
		{
			if (this == bde)
			{
				return SGS.S(index);
			}
			SGS dgs = this;
			for (int i = 0; i < count; i++)
			{
				dgs = dgs.V();
			}
			return dgs;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual SGS T()
		{
			if (this == bde)
			{
				return bde;
			}
			int s = index + 2;
			if (s > 3)
			{
				s -= 4;
			}
			return SGS.S(s);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool S()
		{
			// True for > and <, which are indices 1 and 3. F covers 0 and 2, and bde fits neither.
			int s = P();
			return s == 1 || s == 3;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool F()
		{
			int s = P();
			return s == 0 || s == 2;
		}
		
		public virtual bool S(SGS other)
		{
			// An even sum below 1000 means both indices share parity, so equal or opposite
			// directions match; for example, 1 and 3 sum to 4. Any pair that includes bde fails.
			int s = index + other.index;
			return s < 1000 && s % 2 == 0;
		}
		
		public virtual bool P(SGS other)
		{
			if (this != bde)
			{
				if (other == bde)
				{
					return false;
				}
				else
				{
					return index == other.P();
				}
			}
			else
			{
				return false;
			}
		}
		
		public virtual int P()
		{
			return index;
		}
		
		public virtual int K()
		{
			return index;
		}
		
		public virtual char R()
		{
			if (this == bde)
			{
				return '+';
			}
			else
			{
				return symbolCharacters[index];
			}
		}
		
		public override string ToString()
		{
			if (this == bde)
			{
				return "+";
			}
			else
			{
				return symbols[index];
			}
		}
		
		internal virtual int L(SGS other)
		{
			// Number of clockwise steps from this direction to other; equal directions give 0.
			int s = other.index - index;
			// Example: going from 3 to 1 gives -2, which is raised to 2. With bde on either side,
			// the result is not in 0 to 3.
			if (s == 4)
			{
				s = 0;
			}
			else if (s < 0)
			{
				s += 4;
			}
			return s;
		}
		
		private int index;
	}
}
