/*
 * Represents one of four directions numbered 0 to 3, shared as the instances J, bvx, G and bvy,
 * plus a separate instance v holding 1000 and shown as '+'. w and Y map a number or a symbol
 * character to the shared instance, so results can be compared by reference. The turn methods work
 * on the stored number modulo 4 and return v unchanged.
 */
using System;

namespace m
{
	internal sealed class eDU
	{
		public static readonly eDU J = new eDU(0);
		public static readonly eDU bvx = new eDU(1);
		public static readonly eDU G = new eDU(2);
		public static readonly eDU bvy = new eDU(3);
		public static readonly eDU v = new eDU(1000);
		private static readonly string[] Symbols = new string[] { "^", ">", "_", "<" };
		private static readonly char[] SymbolChars = new char[] { '^', '>', '_', '<' };
		private static double Epsilon = 0.0001;
		private int direction;

		/// <summary>
		/// Values other than 1000 are wrapped into 0..3, so 5 becomes 1 and -1 becomes 3.
		/// </summary>
		internal eDU(int type)
		{
			if (type != 1000)
			{
				while (type > 3)
					type -= 4;
				while (type < 0)
					type += 4;
			}
			this.direction = type;
		}

		/// <summary>
		/// Wraps the number the same way as the constructor, then returns the shared instance
		/// rather than a new one.
		/// </summary>
		public static eDU w(int type)
		{
			if (type == 1000)
				return eDU.v;
			while (type > 3)
				type -= 4;
			while (type < 0)
				type += 4;
			switch (type)
			{
				case 0:
					return eDU.J;
				case 1:
					return eDU.bvx;
				case 2:
					return eDU.G;
				case 3:
					return eDU.bvy;
				default:
					throw new Exception(yJ.RRz.V((object) "Invalid number in direction construction: ", (object) type, 939, 932));
			}
		}

		public static eDU Y(char c)
		{
			int type = -1;
			switch (c)
			{
				case '+':
					type = 1000;
					break;
				case '<':
					type = 3;
					break;
				case '>':
					type = 1;
					break;
				case '^':
					type = 0;
					break;
				case '_':
					type = 2;
					break;
				default:
					throw new Exception(yJ.RRz.V((object) "Direction Constructor: Invalid character: ", (object) c, 1018, 1013));
			}
			return eDU.w(type);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public eDU c()
		{
			if (this == eDU.v)
				return eDU.w(this.direction);
			// Steps one place forward in the order ^ > _ <, wrapping from < (3) back to ^ (0).
			int type = this.direction + 1;
			if (type > 3)
				type = 0;
			return eDU.w(type);
		}

		public eDU ed(int times)
		{
			if (this == eDU.v)
				return eDU.w(this.direction);
			eDU edU = this;
			for (int index = 0; index < times; ++index)
				edU = edU.c();
			return edU;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public eDU h()
		{
			if (this == eDU.v)
				return eDU.w(this.direction);
			// Steps one place back, so ^ (0) turns to < (3).
			int type = this.direction - 1;
			if (type < 0)
				type = 3;
			return eDU.w(type);
		}

		public eDU eR(int times)
		{
			if (this == eDU.v)
				return eDU.w(this.direction);
			eDU edU = this;
			for (int index = 0; index < times; ++index)
				edU = edU.h();
			return edU;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public eDU d()
		{
			if (this == eDU.v)
				return eDU.v;
			// Turns two places: > (1) becomes < (3), and _ (2) becomes ^ (0).
			int type = this.direction + 2;
			if (type > 3)
				type -= 4;
			return eDU.w(type);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			// True for > and <. For v the number is 1000, so the result is false.
			int num = this.p();
			if (num != 1)
				return num == 3;
			return true;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool g()
		{
			int num = this.p();
			if (num != 0)
				return num == 2;
			return true;
		}

		public bool r(eDU di)
		{
			// Same parity means the same axis: ^ with _ sums to 0 + 2, which is even, so the
			// result is true. Any sum that includes v reaches 1000 and gives false.
			int num = this.direction + di.direction;
			if (num < 1000)
				return num % 2 == 0;
			return false;
		}

		public bool ed(eDU di)
		{
			if (this == eDU.v || di == eDU.v)
				return false;
			return this.direction == di.p();
		}

		public int p()
		{
			return this.direction;
		}

		public int q()
		{
			return this.direction;
		}

		public char r()
		{
			if (this == eDU.v)
				return '+';
			return eDU.SymbolChars[this.direction];
		}

		public override string ToString()
		{
			if (this == eDU.v)
				return "+";
			return eDU.Symbols[this.direction];
		}

		internal int eR(eDU eDU)
		{
			switch (eDU.direction - this.direction)
			{
				case 4:
				case 0:
					return 2;
				default:
					// Counts forward steps from this direction to the argument, adding 4 when the
					// difference is negative: from < (3) to > (1) gives -2, which becomes 2.
					int num = eDU.direction - this.direction;
					if (num < 0)
						num = num + 4;
					return num;
			}
		}
	}
}
