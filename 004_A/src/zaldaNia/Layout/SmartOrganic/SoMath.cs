/*
 * Static numeric helpers for the layout: integer powers, parity tests and a sample standard
 * deviation computed from running sums.
 */
using System;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Mathematical helper methods.
	/// </summary>
	internal class SoMath
	{
		private SoMath()
		{
		}

		/// <summary>
		/// Exponents up to 5 are multiplied out directly. A larger even exponent squares the value
		/// and halves the exponent; a larger odd one returns value * Power(value², (e - 1) / 2).
		/// Example: 12 becomes v² with 6, then v⁴ with 3, giving v¹². Negative exponents throw.
		/// </summary>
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
				if (!IsEven(exponent))
				{
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			return value * Power(value * value, (exponent - 1) >> 1);
		}

		internal static bool IsOdd(long value)
		{
			return (value & 1L) == 1L;
		}

		internal static bool IsEven(long value)
		{
			return (value & 1L) == 0L;
		}

		/// <summary>
		/// Sample deviation sqrt((n·Σx² - (Σx)²) / (n(n - 1))). Values 1, 2 and 3 give 3·14 - 36 =
		/// 6, and 6 / 6 = 1. Results below 0.001 become 0, and NaN input reaches the throw.
		/// </summary>
		internal static double StandardDeviation(int count, double sum, double squaredSum)
		{
			if (count == 0)
			{
				return 0d;
			}
			if (count == 1)
			{
				return 0d;
			}
			if (sum == 0d && squaredSum == 0d)
			{
				return 0d;
			}
			double variance = count * squaredSum - sum * sum;
			if (variance < 0d)
			{
				return 0d;
			}
			double deviation = Math.Sqrt(variance / ((double)count * (count - 1)));
			if (deviation < 0.001)
			{
				return 0d;
			}
			if (double.IsNaN(deviation))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}
}
