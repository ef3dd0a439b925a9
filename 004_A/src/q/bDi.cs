/*
 * Static numeric helpers: r raises a double to a non-negative int power by squaring, F tests an
 * integer for evenness, and q derives a clamped value from an int and two doubles.
 */
namespace q
{
	using System;

	sealed class bDi
	{
		private bDi()
		{
		}
		internal static double r(double a, int b)
		{
			while (true)
			{
				if (b < 0)
				{
					throw new ArgumentException("Negative exponents not allowed");
				}
				switch (b)
				{
					
					case 0: 
						return 1;
					
					case 1: 
						return a;
					
					case 2: 
						return a * a;
					
					case 3: 
						return a * a * a;
					
					case 4: 
						return a * a * a * a;
					
					case 5: 
						return a * a * a * a * a;
					
					default: 
						// For b = 6 this squares a and loops with b = 3, returning (a*a)^3 = a^6
						// without recursion.
						if (F(b))
						{
							// b%2 == 0
							a *= a;
							b >>= 1;
							continue;
						}
						// Odd b above 5 peels off one factor, so b = 7 gives a * r(a*a, 3) = a^7.
						return a * bDi.r(a * a, (b - 1) >> 1);
					
				}
			}
		}
		internal static bool F(long a)
		{
			return ((a & 1) == 0);
		}
		internal static double q(int a, double b, double c)
		{
			if (a == 0)
				return 0;
			else if (a == 1)
				return 0;
			if (b == 0 && c == 0)
				return 0;
			double det = a * c - b * b;
			if (det < 0)
				return 0;
			double result = iJ.u(det / ((double)a * (a - 1)), '\u036B', 821);
			if (result < 0.001)
				return 0;
			if (bPr.m(result, 880, 861))
				throw new ArgumentException("deviation is NaN");
			return result;
		}
	}
}
