/*
 * Static numeric helpers: an integer power computed by repeated squaring, and a spread value
 * computed from a count, a sum and a sum of squares.
 */
using System;

namespace O
{
	internal sealed class MathUtil
	{
		private MathUtil()
		{
		}

		internal static double Power(double value, int exponent)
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
				// Even exponents square the base and halve the exponent in place, so 12 becomes
				// value squared to the 6, then value to the 4th with exponent 3, giving value^12.
				// Odd exponents go to the recursive line, so 7 gives value * Power(value^2, 3).
				if (!IsEven(exponent))
				{
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			return value * Power(value * value, (exponent - 1) >> 1);
		}

		internal static bool IsEven(long value)
		{
			return (value & 1L) == 0L;
		}

		internal static double StandardDeviation(int count, double sum, double sumOfSquares)
		{
			if (count == 0)
			{
				return 0d;
			}
			if (count == 1)
			{
				return 0d;
			}
			if (sum == 0d && sumOfSquares == 0d)
			{
				return 0d;
			}
			// For the values 1, 2 and 3 this is 3 * 14 - 6 * 6 = 6; divided by 3 * 2 it gives 1
			// before Ru.c.
			double variance = count * sumOfSquares - sum * sum;
			if (variance < 0d)
			{
				return 0d;
			}
			double deviation = Ru.c(variance / ((double)count * (count - 1)), 515, 578);
			if (deviation < 0.001)
			{
				return 0d;
			}
			if (AAs.N(deviation, 971, 'Ͼ'))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
