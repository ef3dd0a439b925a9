/*
 * Numeric helpers: integer powers by repeated squaring, an even test, and a spread measure
 * computed from a count, a sum and a sum of squares.
 */
using System;

namespace m
{
	
	internal sealed class eTW
	{
		private eTW()
		{
		}

		internal static double T(double value, int exponent)
		{
			// An even exponent squares the base and halves the exponent in place, while an odd
			// exponent above 5 leaves the loop and recurses. For example, T(2, 12) goes 12→6 with
			// base 4, then 6→3 with base 16, and returns 16³ = 4096; T(2, 7) returns 2 · T(4, 3) =
			// 128.
			while (true)
			{
				if (exponent < 0)
				{
					throw new ArgumentException("Negative exponents not allowed");
				}
				switch (exponent)
				{
					case 0:
						return 1.0;
					case 1:
						return value;
					case 2:
						return value * value;
					case 3:
						return value * value * value;
					case 4:
						return value * value * value * value;
					case 5:
						return value * value * value * value * value;
				}
				if (!q(exponent))
				{
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			return value * T(value * value, (exponent - 1) >> 1);
		}

		internal static bool q(long value)
		{
			return (value & 1L) == 0L;
		}

		internal static double E(int count, double sum, double sumOfSquares)
		{
			if (count == 0)
			{
				return 0.0;
			}
			if (count == 1)
			{
				return 0.0;
			}
			if (sum == 0.0 && sumOfSquares == 0.0)
			{
				return 0.0;
			}
			// n·Σx² - (Σx)² over n(n - 1) is the sample variance; for the values 1, 2, 3 it is
			// (3·14 - 36) / 6 = 1. A negative numerator, which rounding can produce, is answered
			// with 0.
			double numerator = count * sumOfSquares - sum * sum;
			if (numerator < 0.0)
			{
				return 0.0;
			}
			double deviation = vU.x(numerator / ((double)count * (count - 1)), 'ȅ', 538);
			if (deviation < 0.001)
			{
				return 0.0;
			}
			if (eDJ.ROT.O(deviation, 'Ū', 'š'))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
