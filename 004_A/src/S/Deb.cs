/*
 * Maps one quality value linearly onto DeT's thresholds. Quality 1 gives cgr 0.02 and N 0.02, and
 * quality 0.5 gives 0.26 and 0.11. The constructor lifts the time limit and starts at quality 1.
 */
namespace S
{
	internal sealed class Deb : DeT
	{
		private double quality;

		public Deb()
		{
			a(long.MaxValue);
			b(1d);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return quality;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			quality = value;
			ApplyQuality(value);
		}

		private void ApplyQuality(double value)
		{
			double lowRatio = 0.02;
			double highRatio = 0.5;
			double ratioRange = highRatio - lowRatio;
			c(highRatio - ratioRange * value);
			double lowThreshold = 0.02;
			double highThreshold = 0.2;
			double thresholdRange = highThreshold - lowThreshold;
			d(highThreshold - thresholdRange * value);
		}
	}
}
