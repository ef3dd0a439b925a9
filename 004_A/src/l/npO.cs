/*
 * Maps one strength value onto two linked parameters of the base class.
 */
namespace @l
{
	internal sealed class npO : nps
	{
		private double strength;

		public npO()
		{
			// Applies b(1), which sets both parameters to their 0.02 minimum.
			a(long.MaxValue);
			b(1d);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return strength;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			strength = value;
			UpdateParameters(value);
		}

		private void UpdateParameters(double value)
		{
			double minimumFirst = 0.02;
			double maximumFirst = 0.5;
			double rangeFirst = maximumFirst - minimumFirst;
			// Linear in value: 0 gives 0.5 and 0.2, 1 gives 0.02 and 0.02, and 0.5 gives 0.26 and
			// 0.11.
			c(maximumFirst - rangeFirst * value);
			double minimumSecond = 0.02;
			double maximumSecond = 0.2;
			double rangeSecond = maximumSecond - minimumSecond;
			d(maximumSecond - rangeSecond * value);
		}
	}
}
