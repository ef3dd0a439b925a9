/*
 * Numeric helpers: an integer power by repeated squaring, an even test, and a deviation computed
 * from running sums.
 */
using System;

namespace i
{
	internal sealed class LBT
	{
		private LBT ()
		{
		}

		/// <summary>
		/// Exponents 0 to 5 are multiplied out. Larger even exponents square value and halve the
		/// exponent; odd ones peel off one factor. For r(2, 12) this gives 4^6, then 16^3, which is
		/// 4096.
		/// </summary>
		internal static double r (double value, int exponent)
		{
			for (;;)
			{
				switch (exponent)
				{
					case 0:
						return 1;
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
				if (exponent < 0)
				{
					throw new ArgumentException("Negative exponents not allowed");
				}
				if (!X(exponent))
				{
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			return value * r(value * value, (exponent - 1) >> 1);
		}

		internal static bool X (long value)
		{
			return ((value & 1) == 0L);
		}

		/// <summary>
		/// For the values 1, 2, 3 (count 3, sum 6, squares 14), spread is 42 - 36 = 6 and eT.i gets
		/// 6 / 6 = 1. Results under 0.001 become 0.
		/// </summary>
		internal static double p (int count, double sum, double sumOfSquares)
		{
			if (count == 0)
			{
				return 0;
			}
			if (count == 1)
			{
				return 0;
			}
			if (sum == 0 && sumOfSquares == 0)
			{
				return 0;
			}
			double spread = count * sumOfSquares - sum * sum;
			if (spread < 0)
			{
				return 0;
			}
			double deviation = eT.i(spread / ((double)count * (count - 1)), 'Ĉ', 341);
			if (deviation < 0.001)
			{
				return 0;
			}
			if (Lwc.M(deviation, 659, 705))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
