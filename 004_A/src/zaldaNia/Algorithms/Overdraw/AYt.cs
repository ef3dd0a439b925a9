using zaldaNia.Base;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// Integer power and standard deviation helpers. </summary>
	internal sealed class AYt
	{
		private AYt()
		{
		}
		/// <summary>
		/// This uses exponentiation by squaring. For 2^6, the exponent is even, so the base becomes
		/// 4 and the exponent 3, giving 64. For 2^7, the result is 2 * 4^3 = 128.
		/// </summary>
		internal static double o(double b, int exp)
		{
			while (true)
			{
				if (exp < 0)
				{
					throw new System.ArgumentException("Negative exponents not allowed");
				}

				switch (exp)
				{
					case 0: // x^0 = 1
						return 1;
					case 1: // x^1 = x
						return b;
					case 2:
						return b * b;
					case 3:
						return b * b * b;
					case 4:
						return b * b * b * b;
					case 5:
						return b * b * b * b * b;
				}

				// An odd exponent above 5 leaves the loop and is handled by the recursion below.
				if (!X(exp))
				{
					break;
				}

				// x^exp = (x^2)^(exp/2) for even exponents
				b *= b;
				exp >>= 1;
			}

			// odd exponent: x^exp = x * (x^2)^((exp-1)/2)
			return b * o(b * b, exp - 1 >> 1);
		}

		internal static bool X(long n)
		{
			return (n & 1) == 0;
		}

		/// <summary>
		/// This returns the sample standard deviation, with n - 1 in the denominator. For the
		/// values 1, 2 and 3: count 3, sum 6, sum of squares 14, d = 42 - 36 = 6, and 6 / (3 * 2) =
		/// 1.
		/// </summary>
		internal static double n(int count, double sum, double sumOfSquares)
		{
			// Return 0 if we have less than 2 values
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

			var d = count * sumOfSquares - sum * sum;
			// Rounding can make d slightly negative for nearly equal values; that is treated as no
			// deviation.
			if (d < 0)
			{
				return 0;
			}

			double result = Bz.V(d / ((double)count * (count - 1)), 740, 683);
			// Results below 0.001 are reported as 0.
			if (result < 0.001)
			{
				return 0; // Too small to care
			}

			if (GY.v(result, 689, 715))
			{
				throw new System.ArgumentException("deviation is NaN");
			}

			return result;
		}
	}
}
