/*
 * Ties both LBP thresholds to one quality value and turns the time limit off.
 */
namespace i
{
	internal sealed class LBQ : LBP
	{
		private double quality;
		public LBQ()
		{
			a(long.MaxValue);
			// Quality 1 gives w = 0.5 - 0.48 = 0.02 and s = 0.2 - 0.18 = 0.02; quality 0.5 gives
			// 0.26 and 0.11.
			b(1.0);
		}
		public double a()
		{
			return quality;
		}
		public void b(double value)
		{
			quality = value;
			UpdateThresholds(value);
		}
		private void UpdateThresholds(double value)
		{
			double minFirst = 0.02;
			double maxFirst = 0.5;
			double firstRange = maxFirst - minFirst;
			c(maxFirst - firstRange * value);
			double minSecond = 0.02;
			double maxSecond = 0.2;
			double secondRange = maxSecond - minSecond;
			d(maxSecond - secondRange * value);
		}
	}
}
