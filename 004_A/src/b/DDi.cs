/*
 * Static numeric helpers: E raises a value to a non-negative integer power by repeated squaring, l
 * tests evenness, and S derives a spread from a count, a sum and a sum of squares.
 */
using System;

namespace B
{
	internal sealed class DDi
	{
		private DDi()
		{
		}

		internal static double E(double value, int exponent)
		{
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
				if (!l(exponent))
				{
					break;
				}
				// Even exponents square the base and halve: E(3, 6) becomes E(9, 3) = 729. Odd
				// exponents above 5 use value * E(value², (n-1)/2), so E(2, 7) = 2 * E(4, 3) =
				// 128.
				value *= value;
				exponent >>= 1;
			}
			return value * E(value * value, exponent - 1 >> 1);
		}

		internal static bool l(long value)
		{
			return (value & 1L) == 0L;
		}

		internal static double S(int count, double sum, double sumOfSquares)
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
			// Numerator of the sample variance, n·Σx² − (Σx)²; a negative result yields 0.
			double variance = (double)count * sumOfSquares - sum * sum;
			if (variance < 0.0)
			{
				return 0.0;
			}
			double deviation = jK.L(variance / ((double)count * (count - 1)), 822, '̤');
			if (deviation < 0.001)
			{
				return 0.0;
			}
			if (DDz.VSi.f(deviation, 'ɞ', 'ɵ'))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
