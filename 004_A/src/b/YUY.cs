using System;

namespace b
{
	sealed internal class YUY
	{
		private YUY()
		{
		}

		/*
		* Power function for non-negative integer exponents.
		*/
		internal static double Q(double value, int exponent)
		{
			while (true)
			{
				if (exponent < 0)
				{
					throw new System.ArgumentException("Negative exponents not allowed");
				}
				int d = exponent;
				switch (d)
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
				default:
					break;
				}
				if (u(exponent))
				{
					value *= value;
					exponent >>= 1;
				}
				else
				{
					return value * Q(value * value, exponent - 1 >> 1);
				}
			}
		}

		/*
		* Returns whether the given number is even.
		*/
		internal static bool u(long number)
		{
			return (number & 1L) == 0L;
		}

		/*
		* calculates the standard deviation of a random sample
		*
		* @param count number of measurements in the sample ( > 1)
		* @param sum sum of the raw (unsquared) scores
		* @param sumOfSquares sum of the squared scores
		* @return sample standard deviation
		*/
		internal static double p(int count, double sum, double sumOfSquares)
		{
			// Fewer than two measurements give 0, since the n-1 divisor needs count > 1.
			if (count != 0)
			{
				if (count == 1)
				{
					return 0d;
				}
			}
			else
			{
				return 0d;
			}
			if (sum == 0d && sumOfSquares == 0d)
			{
				return 0d;
			}
			// n·Σx² - (Σx)²; rounding can make this slightly negative for near-equal samples,
			// which is taken as zero spread.
			double variance_ = count * sumOfSquares - sum * sum;
			if (variance_ < 0d)
			{
				return 0d;
			}
			// Divided by n(n-1): for samples 1, 2, 3 that is (3·14-36)/6 = 1.
			double deviation_ = YkR.FDY.h(variance_ / ((double) count * (count - 1)), 385, 402);
			// Deviations below 0.001 are reported as exactly zero.
			if (deviation_ < 0.001)
			{
				return 0d;
			}
			if (Ut.nz.J(deviation_, 753, 763))
			{
				throw new System.ArgumentException("deviation is NaN");
			}
			return deviation_;
		}
	}

}
