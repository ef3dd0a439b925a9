using System;

namespace A
{
	/// <summary> Calculates the standard deviation of a list of numbers from their count,
	/// their sum and the sum of their squares.
	/// </summary>
	internal class FZS
	{
		public FZS()
		{
		}

		/// <summary>
		/// Returns the sample deviation, sqrt((n*sumSq - sum^2)/(n(n-1))). For values 1, 2, 3 this
		/// is sqrt((3*14-36)/6) = 1. Rounding can make the numerator negative, so that case returns
		/// 0, and so does any result below 0.001.
		/// </summary>
		public static double S(int count, double sum, double sumOfSquares)
		{
			if (count == 0)
			{
				return 0;
			}
			if (count == 1)
			{
				return 0;
			}
			if (sum == 0)
			{
				if (sumOfSquares == 0)
				{
					return 0;
				}
			}
			double a = count * sumOfSquares - sum * sum;
			if (a < 0)
			{
				return 0;
			}
			double b = Math.Sqrt(a / ((double)count * (count - 1)));
			if (b < .001)
			{
				return 0;
			}
			if (Double.IsNaN(b))
			{
				throw new System.ArgumentException("deviation is NaN");
			}
			return b;
		}
	}
}
