namespace A {
	/// <summary>
	/// Decides when relaxation stops and estimates its progress from velocity, step count and
	/// elapsed time.
	/// </summary>
	internal class GDB : VSB {
		/// <param name="maxVelocity">maximal average node velocity (default 0.05)
		/// </param>
		/// <param name="maxChange">maximal node position change (default 0.03)
		/// </param>
		public GDB(double maxVelocity, double maxChange) {
			amu = maxVelocity;
			amv = maxChange;
		}

		protected double amu;
		protected double amv;



		public GDB() : this(0.05d, 0.03d) {}



		protected int amw = int.MaxValue;
		protected long amx = long.MaxValue;



		/// <returns> the maximum average node velocity </returns>
		public virtual double U()
		{
			return amu;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void I(double value)
		{
			amu = value;
		}



		/// <returns>
		/// the node position precision
		/// </returns>
		public virtual double M() {
			return amv;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(double value)
		{
			amv = value;
		}



		/// <returns> the stop step number </returns>
		public virtual int I() {
			return amw;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void G(int value)
		{
			// Zero means no step limit.
			if (value == 0)
				amw = int.MaxValue;
			else
				amw = value;
		}



		/// <returns> the stop time </returns>
		public virtual long P() {
			return amx;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void G(long value)
		{
			// Zero means no time limit.
			if (value == 0L)
				amx = long.MaxValue;
			else
				amx = value;
		}



		/// <returns>
		/// the estimated relaxation progress.
		/// </returns>
		public virtual double L(WSB graph) {
			if (R(graph))
				return 1;
			double range = 1 - amu;
			// Maps velocity linearly: amu gives 1 and velocity 1 gives 0.
			double velocityProgress = 1 - (graph.O().EC() - amu) / range;
			double stepProgress = 0;
			if (amw > 0 && amw < int.MaxValue) {
				stepProgress = (double)graph.T() / amw;
			}
			double progress = System.Math.Max(velocityProgress, stepProgress);
			double timeProgress = 0;
			if (amx > 0 && amx < long.MaxValue) {
				timeProgress = (double)((HAB)graph.S()).O() / amx;
			}
			progress = System.Math.Max(progress, timeProgress);

			if (progress < 0)
				progress = 0;
			else if (progress > 1)
				progress = 0.9999999;

			return progress;
		}

		/// <returns>
		/// <see langword="true" /> if the layout process should be stopped.
		/// </returns>
		public virtual bool R(WSB graph) {
			// Stops for fewer than two nodes, time over amx, steps reaching amw, or when both
			// average velocity and position change fall below their limits.
			return graph.O().HC().CB < 2 || ((HAB)graph.S()).O() > amx || graph.T() >= amw || (graph.O().EC() < amu && graph.O().UC() < amv);
		}
	}
}
