/*
 * An AYx with no time limit whose start and end thresholds follow ratio linearly: start = 0.5 -
 * 0.48 * ratio and end = 0.2 - 0.18 * ratio. Example: ratio 0.5 gives start 0.26 and end 0.11.
 * Ratio 1, the default, gives 0.02 for both.
 */
namespace E
{
	using System;
	using System.Runtime.CompilerServices;
	sealed class Ajc : AYx
	{
		private double ratio;
		public Ajc()
		{
			// Resolves to a(long), which stores long.MaxValue directly as the no-limit time value.
			a(Int64.MaxValue);
			b(1D);
		}
		[SpecialName]
		public double a()
		{
			return ratio;
		}
		[SpecialName]
		public void b(double value)
		{
			ratio = value;
			ApplyRatio(value);
		}
		private void ApplyRatio(double value)
		{
			double lowStart = 0.02D;
			double highStart = 0.5D;
			double startRange = highStart - lowStart;
			c(highStart - startRange * value);
			double lowEnd = 0.02D;
			double highEnd = 0.2D;
			double endRange = highEnd - lowEnd;
			d(highEnd - endRange * value);
		}
	}
}
