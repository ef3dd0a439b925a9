/*
 * Settings preset that switches off the time cap and maps a single level onto S and P through
 * ApplyLevel.
 */
namespace T
{
	internal sealed class YvO : YvB
	{
		private double level;

		public YvO()
		{
			a(long.MaxValue);
			b(1.0);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return level;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double f)
		{
			level = f;
			ApplyLevel(f);
		}

		private void ApplyLevel(double f)
		{
			double minStart = 0.02;
			double maxStart = 0.5;
			double startRange = maxStart - minStart;
			// Linear: level 1 gives S = 0.02 and P = 0.02, and level 0 gives S = 0.5 and P = 0.2;
			// the level is not clamped.
			c(maxStart - startRange * f);
			double minSecond = 0.02;
			double maxSecond = 0.2;
			double secondRange = maxSecond - minSecond;
			d(maxSecond - secondRange * f);
		}
	}
}
