/*
 * Static numeric helpers: g raises a double to a non-negative integer power, F tests a long for
 * evenness, and Q derives a deviation from a count, a sum and a sum of squares.
 */
using System;
namespace S
{
	internal sealed class Dea
	{
		private Dea()
		{
		}

		internal static double g(double value, int exponent)
		{
			// Powers 0 to 5 are multiplied out directly. For a larger even exponent, value is
			// squared, exponent halved and the loop repeats; an odd one returns value times value
			// squared raised to (exponent-1)/2. E.g. exponent 6 squares once down to exponent 3,
			// giving v^6, and exponent 7 gives v*(v²)^3.
			while (true)
			{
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
				if (exponent < 0)
				{
					throw new System.ArgumentException("Negative exponents not allowed");
				}
				if (!Dea.F((long)exponent))
				{
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			return value * Dea.g(value * value, exponent - 1 >> 1);
		}

		internal static bool F(long value)
		{
			return (value & 1L) == 0L;
		}

		internal static double Q(int i, double sum, double sum2)
		{
			if (i == 0 || i == 1)
			{
				return 0.0;
			}
			if (sum == 0.0 && sum2 == 0.0)
			{
				return 0.0;
			}
			// Uses the sample-variance form (i*sum2 - sum²)/(i(i-1)); e.g. values 1 and 3 give
			// i=2, sum=4, sum2=10, so 20-16=4 and 4/2=2 goes to aL.S. Counts below 2, all-zero
			// sums, a negative numerator and results under 0.001 all yield 0.
			double variance = (double)i * sum2 - sum * sum;
			if (variance < 0.0)
			{
				return 0.0;
			}
			double deviation = aL.S(variance / ((double)i * (double)(i - 1)), 178, 214);
			if (deviation < 0.001)
			{
				return 0.0;
			}
			if (DuP.F(deviation, 715, '˾'))
			{
				throw new System.ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
