/*
 * Maps one quality value onto both thresholds: quality 1 gives 0.02 and 0.02, and quality 0 gives
 * 0.5 and 0.2. The constructor lifts the time limit and starts at quality 1.
 */
namespace k
{
	internal sealed class cTj : cTT
	{
		private double quality;
		internal static char[] If;
		public cTj()
		{
			a(long.MaxValue);
			b(1d);
		}
		public double a()
		{
			return quality;
		}
		public void b(double value)
		{
			quality = value;
			w(value);
		}
		private void w(double value)
		{
			double minMovement = 0.02;
			double maxMovement = 0.5;
			double movementRange = maxMovement - minMovement;
			c(maxMovement - movementRange * value);
			double minChange = 0.02;
			double maxChange = 0.2;
			double changeRange = maxChange - minChange;
			d(maxChange - changeRange * value);
		}
	}
}
