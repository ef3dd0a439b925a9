/*
 * Represents a direction as one of four values, 0 to 3, written ^ > _ <, plus a special value 1000
 * (H, written '+') that rotation and reversal leave unchanged. U normalizes any integer into 0 to
 * 3 and returns one of five shared instances, so the code can compare them with ==.
 */
using System;

namespace E
{
	internal sealed class AhQ
	{
		private int direction;

		internal AhQ(int i)
		{
			// Wraps into 0 to 3 in steps of 4, so -1 becomes 3 and 5 becomes 1.
			if (i != 1000)
			{
				while (i < 0)
				{
					i += 4;
				}
				while (i > 3)
				{
					i -= 4;
				}
			}
			direction = i;
		}

		public static AhQ U(int i)
		{
			if (i == 1000)
			{
				return H;
			}
			while (i < 0)
			{
				i += 4;
			}
			while (i > 3)
			{
				i -= 4;
			}
			switch (i)
			{
				case 0:
				{
					return E;
				}
				case 1:
				{
					return x;
				}
				case 2:
				{
					return V;
				}
				case 3:
				{
					return w;
				}
				default:
				{
					throw new Exception("Invalid number in direction construction: " + i);
				}
			}
		}

		public static AhQ D(char c)
		{
			int i = -1;
			switch (c)
			{
				case '^':
				{
					i = 0;
					break;
				}
				case '>':
				{
					i = 1;
					break;
				}
				case '_':
				{
					i = 2;
					break;
				}
				case '<':
				{
					i = 3;
					break;
				}
				case '+':
				{
					i = 1000;
					break;
				}
				default:
				{
					throw new Exception("Direction Constructor: Invalid character: " + c);
				}
			}
			return U(i);
		}

		public AhQ c()
		{
			if (this == H)
			{
				return U(direction);
			}
			// Moves to the next value in ^ > _ < order, with 3 wrapping to 0.
			return U((direction + 1 <= 3) ? (direction + 1) : 0);
		}

		/// <summary>
		/// Applies c i times, so a zero or negative i returns this.
		/// </summary>
		public AhQ qH(int i)
		{
			if (this == H)
			{
				return U(direction);
			}
			AhQ result = this;
			for (int k = 0; k < i; k++)
			{
				result = result.c();
			}
			return result;
		}

		public AhQ h()
		{
			if (this == H)
			{
				return U(direction);
			}
			return U((direction - 1 >= 0) ? (direction - 1) : 3);
		}

		public AhQ qE(int i)
		{
			if (this == H)
			{
				return U(direction);
			}
			AhQ result = this;
			for (int k = 0; k < i; k++)
			{
				result = result.h();
			}
			return result;
		}

		public AhQ d()
		{
			if (this == H)
			{
				return H;
			}
			// Adds 2 modulo 4: < (3) becomes 5, then > (1).
			int opposite = direction + 2;
			if (opposite > 3)
			{
				opposite -= 4;
			}
			return U(opposite);
		}

		/// <summary>
		/// True for &gt; and &lt;, while g is true for ^ and _; H satisfies neither.
		/// </summary>
		public bool a()
		{
			int i = W();
			return i == 1 || i == 3;
		}

		public bool g()
		{
			int i = W();
			return i == 0 || i == 2;
		}

		public bool P(AhQ other)
		{
			// An even sum means the same axis, e.g. > plus < gives 4; any sum involving H is at
			// least 1000 and yields false.
			int i = direction + other.direction;
			return i < 1000 && i % 2 == 0;
		}

		public static readonly AhQ E = new AhQ(0);

		public static readonly AhQ x = new AhQ(1);

		public static readonly AhQ V = new AhQ(2);

		public static readonly AhQ w = new AhQ(3);

		public static readonly AhQ H = new AhQ(1000);

		private static readonly string[] Symbols = new string[]
		{
			"^",
			">",
			"_",
			"<"
		};

		private static readonly char[] SymbolChars = new char[]
		{
			'^',
			'>',
			'_',
			'<'
		};

		public bool qH(AhQ other)
		{
			if (this == H || other == H)
			{
				return false;
			}
			// Matches equal values but never H.
			return direction == other.W();
		}

		public int W()
		{
			return direction;
		}

		public int s()
		{
			return direction;
		}

		public char y()
		{
			if (this == H)
			{
				return '+';
			}
			return SymbolChars[direction];
		}

		public override string ToString()
		{
			if (this == H)
			{
				return "+";
			}
			return Symbols[direction];
		}

		/// <summary>
		/// Counts the c steps from this to other, from 1 to 3, with equal directions also giving 2;
		/// e.g. from &lt; (3) to ^ (0) is -3 + 4 = 1.
		/// </summary>
		internal int qE(AhQ other)
		{
			int i = other.direction - direction;
			if (i == 4)
			{
				i = 2;
			}
			else if (i == 0)
			{
				i = 2;
			}
			else if (i < 0)
			{
				i += 4;
			}
			return i;
		}

		private static double Epsilon = 0.0001;
	}
}
