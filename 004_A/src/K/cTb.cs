/*
 * Static numeric helpers: an integer power by repeated squaring, an evenness test, and a spread
 * statistic computed from a count, a sum and a sum of squares.
 */
namespace k
{
	using System;

	internal sealed class cTb
	{
		private cTb()
		{
		}

		/// <summary>
		/// Exponents 0 to 5 are multiplied out directly. An even exponent squares value and halves
		/// the exponent, then loops; an odd exponent above 5 recurses. For example, exponent 6
		/// becomes v² with exponent 3, giving v⁶; exponent 7 gives v times X(v², 3), which is v⁷.
		/// </summary>
		internal static double X(double value, int exponent)
		{
			while (true)
			{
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
					return 1.0;
				}
				if (exponent < 0)
				{
					throw new ArgumentException("Negative exponents not allowed");
				}
				if (!R(exponent))
				{
					break;
				}
				value *= value;
				exponent >>= 1;
			}

			return value * X(value * value, (exponent - 1) >> 1);
		}

		internal static bool R(long value)
		{
			return (value & (long)1) == (long)0;
		}

		/// <summary>
		/// Returns 0 when count is 0 or 1, when both sums are 0, when the numerator is negative, or
		/// when the result is below 0.001. For example, values 1, 2 and 3 give count 3, sum 6 and
		/// sumOfSquares 14. That yields 3*14-36 = 6, and 6/(3*2) = 1 is passed to cHV.g.
		/// </summary>
		internal static double J(int count, double sum, double sumOfSquares)
		{
			if (count == 0)
			{
				return 0;
			}
			else
			{
				if (count == 1)
				{
					return 0;
				}
				else
				{
					if (sumOfSquares == 0 && sum == 0)
					{
						return 0;
					}
					else
					{
						double variance = ((double)count * sumOfSquares) - (sum * sum);
						if (variance < 0)
						{
							return 0;
						}
						else
						{
							double deviation = cHV.g(variance / ((double)count * (count - 1)), '\u00AE', 251);
							if (deviation < 0.001)
							{
								return 0;
							}
							else
							{
								if (EV.LPO.O(deviation, 841, 842))
								{
									throw new ArgumentException("deviation is NaN");
								}
								else
								{
									return deviation;
								}
							}
						}
					}
				}
			}
		}
	}
}
