using System;

namespace y.layout.organic.circular
{
	/// <summary>
	/// Utility class for statistical determination of the standard deviation.
	/// </summary>
	internal class StandardDeviation
	{
		/// <summary>
		/// Calculate the sample standard deviation from the number of values,
		/// their sum and the sum of their squares.
		/// </summary>
		public static double Calculate(int num, double sum, double quad)
		{
			// With fewer than two values there is no spread, and num * (num - 1) would be zero.
			if (num == 0)
				return 0;
			else if (num == 1)
				return 0.0;
			else if (sum == 0.0 && quad == 0.0)
				return 0.0;
			// num*quad - sum*sum equals n-squared times the population variance; for values 1 and
			// 3: 2*10 - 16 = 4, and sqrt(4/2) gives about 1.414.
			double var = num * quad - sum * sum;
			// Rounding can make the difference slightly negative; treated as no spread.
			if (var < 0.0)
				return 0;
			double deviation = Math.Sqrt(var / ((double)num * (num - 1)));
			// Tiny deviations are snapped to zero.
			if (deviation < 0.001)
				return 0.0;
			if (double.IsNaN(deviation))
				throw new System.ArgumentException("deviation is NaN");
			return deviation;
		}
	}
}
