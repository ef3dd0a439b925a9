/*
 * Represents one of four directions, indexed 0 to 3 with the symbols ^, >, _ and <, plus a special
 * + direction with index 1000. The static n and i return shared instances, so identity checks such
 * as this == G hold for them. Rotation steps through the four indices with wraparound and leaves +
 * unchanged.
 */
namespace O
{
	internal sealed class ADy
	{
		private int index;
		internal ADy(int value)
		{
			// Any other value is brought into 0 to 3 by adding or subtracting 4, e.g. -1 becomes 3
			// and 5 becomes 1; 1000 is kept as it is.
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
		public readonly static ADy H = new ADy(0);
		public readonly static ADy bic = new ADy(1);
		public readonly static ADy u = new ADy(2);
		public readonly static ADy E = new ADy(3);
		public readonly static ADy G = new ADy(1000);
		private readonly static string[] Symbols = new string[]{"^", ">", "_", "<"};
		private readonly static char[] SymbolChars = new char[]{'^', '>', '_', '<'};
		public static ADy n(int value)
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
					return H;
				case 1:
					return bic;
				case 2:
					return u;
				case 3:
					return E;
			}
			if (value == 1000)
			{
				return G;
			}
			throw new System.Exception(AAs.D<object, object>("Invalid number in direction construction: ", value, 892, '\u0349'));
		}
		public static ADy i(char symbol)
		{
			int value = - 1;
			switch (symbol)
			{
				case '+':
					value = 1000;
					break;
				case '<':
					value = 3;
					break;
				case '>':
					value = 1;
					break;
				case '_':
					value = 2;
					break;
				case '^':
					value = 0;
					break;
				default:
					throw new System.Exception(AAs.D<object, object>("Direction Constructor: Invalid character: ", symbol, 548, 'ȑ'));
			}
			return n(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ADy c()
		{
			if (this == G)
			{
				return n(index);
			}
			// Steps forward one place in the ^ > _ < order, so < (3) wraps to ^ (0).
			int value = index + 1;
			if (value > 3)
			{
				value = 0;
			}
			return n(value);
		}
		/// <summary>
		/// Applies c steps times; with zero or negative steps this direction comes back unchanged.
		/// </summary>
		public ADy lT(int steps)
		{
			if (this == G)
			{
				return n(index);
			}
			ADy result = this;
			int step = 0;
			while (step < steps)
			{
				result = result.c();
				step++;
			}
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ADy h()
		{
			if (this == G)
			{
				return n(index);
			}
			int value = index - 1;
			if (value < 0)
			{
				value = 3;
			}
			return n(value);
		}
		/// <summary>
		/// Applies h steps times, e.g. q(1) on ^ gives &lt;.
		/// </summary>
		public ADy q(int steps)
		{
			if (this == G)
			{
				return n(index);
			}
			ADy result = this;
			int step = 0;
			while (step < steps)
			{
				result = result.h();
				step++;
			}
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ADy d()
		{
			if (this == G)
			{
				return G;
			}
			// Gives the opposite direction: > (1) gives < (3), and _ (2) gives ^ (0).
			int value = index + 2;
			if (value > 3)
			{
				value -= 4;
			}
			return n(value);
		}
		/// <summary>
		/// True only for &gt; and &lt;; g is true only for ^ and _, and both are false for +.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			int value = this.n();
			return value == 1 || value == 3;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool g()
		{
			int value = this.n();
			return value == 0 || value == 2;
		}
		public bool P(ADy other)
		{
			// The + direction equals nothing, not even itself.
			if (this == G || other == G)
			{
				return false;
			}
			return index == other.n();
		}
		public int n()
		{
			return index;
		}
		public int P()
		{
			return index;
		}
		public char v()
		{
			if (this == G)
			{
				return '+';
			}
			return SymbolChars[index];
		}
		public override string ToString()
		{
			if (this == G)
			{
				return "+";
			}
			return Symbols[index];
		}
		/// <summary>
		/// Clockwise turns from this direction to other, 0 to 3, equal directions giving 0, e.g. 3
		/// to 1 gives 2 and 1 to 0 gives 3.
		/// </summary>
		internal int lT(ADy other)
		{
			int turns = other.index - index;
			if (turns == 4)
			{
				turns = 0;
			}
			else if (turns < 0)
			{
				turns += 4;
			}
			return turns;
		}
	}
}
