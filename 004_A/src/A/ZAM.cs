/*
 * Static numeric helpers: integer powers, parity tests, and a standard deviation computed from
 * running sums.
 */
namespace A
{
	using System;

	internal class ZAM
	{
		private ZAM()
		{
		}

		/// <summary>
		/// Powers up to 5 are multiplied out directly. Larger even exponents square the value and
		/// halve the exponent, and odd ones split off one factor. Example: exponent 6 becomes value
		/// squared to the 3rd, and exponent 7 becomes value times (value squared) to the 3rd.
		/// </summary>
		internal static double S(double value, int exponent)
		{
			while (true)
			{
				if (exponent < 0)
				{
					throw new System.ArgumentException("Negative exponents not allowed");
				}
				switch (exponent)
				{
				case 4:
					return value * value * value * value;
				case 2:
					return value * value;
				case 5:
					return value * value * value * value * value;
				case 1:
					return value;
				case 3:
					return value * value * value;
				case 0:
					return 1;
				}
				if (!ZAM.S((long) exponent))
				{
					break;
				}
				value = value * value;
				exponent >>= 1;
			}
			return value * ZAM.S(value * value, exponent - 1 >> 1);
		}

		internal static bool G(long value)
		{
			return (value & 1) == 1;
		}

		internal static bool S(long value)
		{
			return (value & 1) == 0;
		}

		/// <summary>
		/// Sample standard deviation from count, sum and sum of squares: sqrt((n·Σx² − (Σx)²) /
		/// (n(n − 1))). Values 1, 2 and 3 give (42 − 36) / 6 = 1. Fewer than two values, a negative
		/// numerator, or a result below 0.001 all give 0.
		/// </summary>
		internal static double S(int count, double sum, double sumOfSquares)
		{
			if (count != 1 && count != 0)
			{
				if (sum == 0 && sumOfSquares == 0)
				{
					return 0;
				}
				double numerator = count * sumOfSquares - sum * sum;
				if (numerator < 0)
				{
					return 0;
				}
				double deviation = System.Math.Sqrt(numerator / ((double)count * (count - 1)));
				if (deviation < 0.001)
				{
					return 0;
				}
                if (double.IsNaN(deviation))
                {
                    throw new System.ArgumentException("deviation is NaN");
                }
                return deviation;
			}
			else
			{
				return 0;
			}
		}
	}
}
