namespace K
{
	/// <summary>
	/// Strategy that determines the progress and the termination of the layout process.
	/// </summary>
	internal sealed class Ngo : Nge
	{
		#region Nge Members

		/// <summary>
		/// Provides access to the threshold used to determine whether
		/// the layout terminates or not.
		/// </summary>
		public double TerminationThreshold
		{
			get
			{
				return energyThreshold;
			}

			set
			{
				energyThreshold = value;
			}
		}


		/// <summary>
		/// Provides access to the freezing threshold used to determine whether
		/// the layout terminates or not.
		/// </summary>
		public double FreezingThreshold
		{
			get
			{
				return freezingThreshold;
			}

			set
			{
				freezingThreshold = value;
			}
		}


		///<summary>
		/// Provides access to the maximum number of iteration steps.
		/// A value of zero means no limit.
		///</summary>
		public int MaximumIterationSteps
		{
			get
			{
				return maximumSteps;
			}

			set
			{
				if (value == 0)
				{
					// Zero stands for no limit, stored as the largest value so that the step check
					// in Ac never fires.
					maximumSteps = int.MaxValue;
				}
				else
				{
					maximumSteps = value;
				}
			}
		}

		private int maximumSteps = int.MaxValue;

		/// <summary>
		/// Provides access to the maximum limit of time.
		/// A value of zero means no limit.
		/// </summary>
		public long MaximumTimeLimit
		{
			get
			{
				return maximumTime;
			}

			set
			{
				if (value == 0)
				{
					maximumTime = long.MaxValue;
				}
				else
				{
					maximumTime = value;
				}
			}
		}

		/// <summary>
		/// Time limit in the units returned by layout.a(). The same default is set again in the
		/// parameterless constructor.
		/// </summary>
		private long maximumTime = 30000;

		/// <summary>
		/// Gets the limit of calculation as a real number ranging from zero to one.
		/// </summary>
		/// <param name="layout">the layout instance of the calling layout algorithm
		/// </param>
		public double Au(NgC layout)
		{
			if (Ac(layout))
				return 1.0;
			// Resets the smoothed limit at the start of a run, so a previous run's value does not
			// carry over.
			if (layout.c() < 1)
				this.limit = 0;
			NAN info = layout.d();
			// Each term is near 1 when the speeds are far below the thresholds. The combined terms
			// are then squared.
			double localEnergy = (1.0 - info.AverageBend) / (1.0 - energyThreshold);
			double combined = (1.0 - (info.AverageBend + info.BendSquared)) / (1.0 - (energyThreshold + freezingThreshold));
			double freezing = (1.0 - info.BendSquared) / (1.0 - freezingThreshold);

			double taken = localEnergy * 0.4 + combined * 0.5 + freezing * 0.1;
			taken *= taken;

			double stepRatio = 0.0;
			// Step progress is only counted under a real limit. The unlimited value is skipped.
			if ((maximumSteps > 0) && (maximumSteps < int.MaxValue))
			{
				stepRatio = (double) layout.c() / (double) maximumSteps;
			}
			taken = Nv.Ub.H(taken, stepRatio, 113, 'S');

			double timeRatio = 0.0;
			if ((maximumTime > 0) && (maximumTime < long.MaxValue))
			{
				timeRatio = (double) layout.a() / (double) maximumTime;
			}
			taken = Nv.Ub.H(taken, timeRatio, 841, '\u036B');

			// Exponential smoothing: each step moves the limit 40% of the way toward the new
			// estimate, so a single jumpy step changes it little.
			this.limit = limit * 0.6 + taken * 0.4;

			taken = limit;
			if (taken < 0.0)
				taken = 0.0;
			// The value is kept just below 1, so 1.0 is returned only when Ac says the run has
			// finished.
			if (taken > 1.0)
				taken = 0.9999999;
			return taken;
		}

		/// <summary>
		/// Determines whether the given layout has reached its limits by considering
		/// the elapsed time, the step count and the energy.
		/// </summary>
		/// <param name="layout">the layout instance of the calling layout algorithm </param>
		public bool Ac(NgC layout)
		{
			// A graph with fewer than two nodes counts as finished at once.
			if (layout.d().Graph.U >= 2)
			{
				if (layout.a() > maximumTime)
				{
					return true;
				}
				if (layout.c() >= maximumSteps)
				{
					return true;
				}
				// Stops only when both the average speed and the squared speed measure fall below
				// their thresholds.
				if (layout.d().AverageBend < energyThreshold)
				{
					return layout.d().BendSquared < freezingThreshold;
				}
				return false;
			}
			return true;
		}


		#endregion

		private double energyThreshold;
		private double freezingThreshold;
		private double limit;

		#region Constructors

		/// <summary>
		/// Constructs a new instance with default thresholds and time limit.
		/// </summary>
		public Ngo() : this(0.03, 0.02)
		{
			this.maximumTime = 30000;
		}

		/// <summary>
		/// Constructs a new instance with the given thresholds.
		/// </summary>
		public Ngo(double energyThreshold, double freezingForce)
		{
			this.energyThreshold = energyThreshold;
			freezingThreshold = freezingForce;
		}


		#endregion
	}
}
