/*
 * Provides static numeric helpers: an integer power of a double, an evenness test, and a spread
 * value computed from a count, a sum and a sum of squares.
 */
using System;
namespace t
{
	/// <summary>
	/// Some layouter internal math functions
	/// </summary>
	internal sealed class FrC
	{
		private FrC()
		{
		}
		/// <summary>
		/// Even exponents square the base and halve the exponent inside the loop, while odd ones
		/// above 5 recurse as a·Y(a², (b−1)&gt;&gt;1); for example, Y(2, 7) = 2·Y(4, 3) = 128.
		/// </summary>
		internal static double Y(double a, int b)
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
					return 1.0;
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
				}
				if (!G(b))
				{
					break;
				}
				a *= a;
				b >>= 1;
			}
			return a * Y(a * a, b - 1 >> 1);
		}
		internal static bool G(long a)
		{
			return (a & 1L) == 0L;
		}
		internal static double p(int a, double b, double c)
		{
			if (a == 0 || a == 1)
			{
				return 0.0;
			}
			if (b == 0.0 && c == 0.0)
			{
				return 0.0;
			}
			// With a=2, b=4 and c=10 the numerator is 2·10−16 = 4, so Ft.b receives 4/(2·1) = 2.
			double num = (double)a * c - b * b;
			if (num < 0.0)
			{
				return 0.0;
			}
			double num2 = Ft.b(num / ((double)a * (a - 1)), 559, 569);
			if (num2 < 0.001)
			{
				return 0.0;
			}
			if (YV.D(num2, 367, '\u0122'))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return num2;
		}
	}
}
