/*
 * Numeric helpers. s raises a to a non-negative integer power: it multiplies directly for
 * exponents up to 5, and above that it repeatedly squares the base and halves the exponent. V
 * computes (a·c − b²)/(a(a−1)), the sample-variance formula for a count a, sum b and sum of
 * squares c, and passes the result to OJ.V. It returns zero when a is below 2, when both sums are
 * zero, when that numerator is negative, or when the result is below 0.001.
 */
using System;
namespace T
{
	internal sealed class Yvc
	{
		private Yvc()
		{
		}
		internal static double s(double a, int b)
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
				// An odd exponent above 5 leaves the loop. For example, s(2, 7) returns 2 · s(4,
				// 3) = 128, while s(2, 6) squares once to give s(4, 3) = 64.
				if (!Yvc.Q(b))
				{
					break;
				}
				a *= a;
				b >>= 1;
			}
			return a * Yvc.s(a * a, b - 1 >> 1);
		}
		internal static bool Q(long a)
		{
			return (a & 1L) == 0L;
		}
		internal static double V(int a, double b, double c)
		{
			if (a == 0)
			{
				return 0.0;
			}
			if (a == 1)
			{
				return 0.0;
			}
			if (b == 0.0 && c == 0.0)
			{
				return 0.0;
			}
			double variance = (double)a * c - b * b;
			if (variance < 0.0)
			{
				return 0.0;
			}
			double deviation = OJ.V(variance / ((double)a * (a - 1)), 946, 906);
			if (deviation < 0.001)
			{
				return 0.0;
			}
			if (YGD.G(deviation, 10, 24))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
