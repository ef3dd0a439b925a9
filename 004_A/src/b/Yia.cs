/*
 * Represents a direction as an index from 0 to 3, plus a special value T with index 1000. The
 * symbols ^, >, _, < stand for indices 0 to 3 and + stands for T. Y always returns one of the five
 * shared static instances, which is why the code compares by reference (this != T). c adds 1 to
 * the index modulo 4, h subtracts 1 and d adds 2, and all of them return T unchanged.
 */
using System;

namespace b
{
	
	internal sealed class Yia
	{
		private int index;

		/// <summary>
		/// Any value other than 1000 is wrapped into 0..3, so 5 becomes 1 and -1 becomes 3.
		/// </summary>
		internal Yia(int i)
		{
			if (i != 1000)
			{
				while (i > 3)
				{
					i -= 4;
				}
			
				while (i < 0)
				{
					i += 4;
				}
			}

			index = i;
		}
	
		/// <summary>
		/// Returns a shared instance: 0 to 3 and 1000 map directly, and any other value is wrapped
		/// first. For example, 6 gives G, -3 gives X, and 1004 gives w rather than T.
		/// </summary>
		public static Yia Y(int i)
		{
			switch (i)
			{
			case 0:
				return w;
			case 1:
				return X;
			case 2:
				return G;
			case 3:
				return bxv;
			case 1000:
				return T;
			}
		
			while (i > 3)
			{
				i -= 4;
			}
		
			while (i < 0)
			{
				i += 4;
			}

			switch (i)
			{
			case 0:
				return w;
			case 1:
				return X;
			case 2:
				return G;
			case 3:
				return bxv;
			}
		
			throw new Exception(jO.G<object, object>("Invalid number in direction construction: ", i, '\u03E1', 992));
		}

		public static Yia u(char c)
		{
			int n = -1;
			switch (c)
			{
			case '^':
				n = 0;
				break;
			case '<':
				n = 3;
				break;
			case '_':
				n = 2;
				break;
			case '>':
				n = 1;
				break;
			case '+':
				n = 1000;
				break;
			default:
				throw new Exception(jO.G<object, object>("Direction Constructor: Invalid character: ", c, '\u03FA', 1019));
			}
			return Yia.Y(n);
		}
	
		[System.Runtime.CompilerServices.SpecialName]
		public Yia c()
		{
			if (this != T)
			{
				int num = index + 1;
				if (num <= 3)
				{
					return Y(num);
				}
				return Y(0);
			}
			return Y(index);
		}
		
		/// <summary>
		/// Applies c() i times, so i of zero or less returns this unchanged.
		/// </summary>
		public Yia Wx(int i)
		{
			if (this != T)
			{
				Yia result = this;
				for (int num = 0; num < i; num++)
				{
					result = result.c();
				}
				return result;
			}
			else
			{
				return Y(index);
			}
		}
	
		[System.Runtime.CompilerServices.SpecialName]
		public Yia h()
		{
			if (this != T)
			{
				int num = index - 1;
				if (num >= 0)
				{
					return Y(num);
				}
				return Y(3);
			}
			return Y(index);
		}
		
		public Yia Wy(int i)
		{
			if (this != T)
			{
				Yia result = this;
				for (int num = 0; num < i; num++)
				{
					result = result.h();
				}
				return result;
			}
			else
			{
				return Y(index);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Yia d()
		{
			if (this != T)
			{
				int num = index + 2;
				while (num > 3)
				{
					num -= 4;
				}
			
				return Y(num);
			}
			else
			{
				return T;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			// True for > or <; g below is true for ^ or _.
			int num = p();
			return num == 1 || num == 3;
		}
	
		[System.Runtime.CompilerServices.SpecialName]
		public bool g()
		{
			int num = p();
			return num == 0 || num == 2;
		}
		
		/// <summary>
		/// True when both indices have the same parity, meaning both are 0/2 or both are 1/3. Any
		/// sum that involves T is 1000 or more and returns false.
		/// </summary>
		public bool H(Yia other)
		{
			int num = index + other.index;
			return num < 1000 && num % 2 == 0;
		}

		/// <summary>
		/// Compares indices, but returns false whenever either side is T, so T does not match even
		/// itself.
		/// </summary>
		public bool Wx(Yia other)
		{
			if (this == T || other == T)
			{
				return false;
			}
			else
			{
				return index == other.p();
			}
		}
		
		public int p()
		{
			return index;
		}

		public int A()
		{
			return index;
		}
				
		public char Y()
		{
			if (this != T)
			{
				return symbolChars[index];
			}
			else
			{
				return '+';
			}
		}

		public override string ToString()
		{
			if (this != T)
			{
				return symbols[index];
			}
			else
			{
				return "+";
			}
		}
		
		/// <summary>
		/// Counts steps of +1 from this to other. A difference of 1 or -3 gives 1, and 3 or -1
		/// gives 3. Equal directions and opposite directions both give 2.
		/// </summary>
		internal int Wy(Yia other)
		{
			int num = other.index - index;
			switch (num)
			{
			case 0:
			case 4:
				num = 2;
				break;
			case 2:
			case -2:
				num = 2;
				break;
			default:
				if (num < 0)
				{
					num += 4;
				}
				break;
			}
			return num;
		}
				
		public static readonly Yia w = new Yia(0);
		public static readonly Yia X = new Yia(1);
		public static readonly Yia G = new Yia(2);
		public static readonly Yia bxv = new Yia(3);
		public static readonly Yia T = new Yia(1000);

		private static readonly string[] symbols = new string[]{"^", ">", "_", "<"};
		private static readonly char[] symbolChars = new char[]{'^', '>', '_', '<'};
		private static double epsilon = 0.0001;
	}
}
