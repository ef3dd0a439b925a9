/*
 * Holds static numeric helpers: an integer power with an evenness test that it uses, and a
 * deviation computed from a count, a sum and a sum of squares.
 */
namespace W
{
	using System;

	internal sealed class KHT
	{
		private KHT()
		{
		}

		internal static double A(double value, int exponent)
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
					return 1d;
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
				// Exponents above 5 are reduced step by step: an even exponent squares value and
				// halves itself. So A(2, 12) becomes A(4, 6), then A(16, 3) = 4096.
				if (!I(exponent))
				{
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			// For an odd exponent the code uses x^n = x * (x^2)^((n - 1) / 2); subtraction binds
			// before the shift. So A(2, 7) = 2 * A(4, 3) = 128.
			return value * A(value * value, exponent - 1 >> 1);
		}

		internal static bool I(long value)
		{
			return ((value & 1L) == 0L);
		}

		internal static double L(int count, double sum, double sumOfSquares)
		{
			if (count == 0 || count == 1)
			{
				return 0d;
			}
			if (sum == 0d && sumOfSquares == 0d)
			{
				return 0d;
			}
			// The result is 0 for fewer than two samples, for all-zero sums, for a negative
			// numerator and for results under 0.001. For the values 1, 2, 3 the numerator is 3 *
			// 14 - 36 = 6, and 6 / (3 * 2) = 1 goes to KlY.W.
			double numerator = count * sumOfSquares - sum * sum;
			if (numerator < 0d)
			{
				return 0d;
			}
			double deviation = KlY.W(numerator / ((double)count * (count - 1)), 466, 447);
			if (deviation < 0.001)
			{
				return 0d;
			}
			if (ez.Xb.L(deviation, 121, 9))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
