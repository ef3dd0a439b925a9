/*
 * Static helpers for rectangles given as OP values. R returns the smallest box holding both, and L
 * returns the straight-line gap between them.
 */
using System;
namespace A
{
	internal class VSA
	{
		public VSA()
		{
		}
		/// <summary>
		/// A null side yields the other one, and two nulls yield null.
		/// </summary>
		internal static OP R(OP first, OP second)
		{
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double minX = Math.Min(first.JA, second.JA);
			double maxX = Math.Max(first.JA + first.YR, second.JA + second.YR);
			double minY = Math.Min(first.TA, second.TA);
			double maxY = Math.Max(first.TA + first.PR, second.TA + second.PR);
			return new OP(minX, minY, maxX - minX, maxY - minY);
		}
		/// <summary>
		/// Returns 0 when OP.WR holds for the pair. Otherwise it combines the gaps on the two axes,
		/// so gaps of 5 and 3 give sqrt(34), about 5.83.
		/// </summary>
		internal static double L(OP first, OP second)
		{
			if (OP.WR(first, second))
			{
				return 0.0;
			}
			double verticalGap = VSA.AxisDistance(first, second, false);
			double horizontalGap = VSA.AxisDistance(first, second, true);
			return Math.Sqrt(verticalGap * verticalGap + horizontalGap * horizontalGap);
		}
		private static double AxisDistance(OP first, OP second, bool horizontal)
		{
			double firstMin = horizontal ? first.JA : first.TA;
			double firstMax = horizontal ? (first.JA + first.YR) : (first.TA + first.PR);
			double secondMin = horizontal ? second.JA : second.TA;
			double secondMax = horizontal ? (second.JA + second.YR) : (second.TA + second.PR);
			return VSA.IntervalGap(firstMin, firstMax, secondMin, secondMax);
		}
		/// <summary>
		/// Overlapping or touching intervals give 0. When the second interval lies before the
		/// first, the result is negative, which the squaring in L cancels.
		/// </summary>
		private static double IntervalGap(double firstMin, double firstMax, double secondMin, double secondMax)
		{
			if (secondMax < firstMin)
			{
				return secondMax - firstMin;
			}
			if (firstMax < secondMin)
			{
				return secondMin - firstMax;
			}
			return 0.0;
		}
	}
}
