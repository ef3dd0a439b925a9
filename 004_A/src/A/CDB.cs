/*
 * Ties one level value to GDB's velocity and change thresholds and rewrites both linearly whenever
 * the level is set. The constructor starts at level 1.
 */
namespace A {
	internal class CDB : GDB {
		public CDB() {
			base.G(long.MaxValue);
			M(1);
		}



		[System.Runtime.CompilerServices.SpecialName]
		public virtual double G() {
			return level;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void M(double value)
		{
			level = value;
			this.G(value);
		}

		/// <summary>
		/// Level 1 yields 0.02 for both thresholds. Level 0 yields 0.5 and 0.2.
		/// </summary>
		private void G(double value) {
			double minVelocity = 0.02;
			double maxVelocity = 0.5;
			double velocityRange = maxVelocity - minVelocity;
			I(maxVelocity - velocityRange * value);
			double minChange = 0.02;
			double maxChange = 0.2;
			double changeRange = maxChange - minChange;
			this.P(maxChange - changeRange * value);
		}

		private double level;
	}
}
