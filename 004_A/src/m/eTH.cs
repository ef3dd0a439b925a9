namespace m {
	/// <summary>
	/// Associates the progress of the algorithm with a number between 0 and 1
	/// and decides when the algorithm stops, based on energy, ratio,
	/// iteration count and timeout.
	/// </summary>
	internal class eTH : eef {
		/// <summary>
		/// Measure for the energy that is left in the system.
		/// </summary>
		protected double energyBound;

		/// <summary>
		/// Threshold for the ratio used when the graph has fewer than two elements.
		/// </summary>
		protected double ratio;

		public eTH() : this(0.05, 0.03) {
		}

		/// <summary>
		/// The maximum number of iterations before the algorithm is aborted.
		/// </summary>
		protected int maxIterations = int.MaxValue;

		/// <summary>
		/// The maximum number of milliseconds before the algorithm is aborted.
		/// </summary>
		protected long timeout = long.MaxValue;

		/// <param name="energyBound"> Set the energyBound</param>
		/// <param name="ratio"> Set the ratio</param>
		public eTH(double energyBound, double ratio) {
			this.energyBound = energyBound;
			this.ratio = ratio;
		}

		public virtual double EnergyBound {
			get {
				return energyBound;
			}
			set {
				energyBound = value;
			}
		}

		public virtual double Ratio {
			get {
				return ratio;
			}
			set {
				this.ratio = value;
			}
		}

		///<summary>
		/// Gets/sets the maximum number of iterations before the algorithm will terminate.
		/// 0 means never abort because of iteration steps.
		///</summary>
		public virtual int Iteration {
			get {
				return this.maxIterations;
			}

			set {
				if (value == 0) {
					this.maxIterations = int.MaxValue;
				} else {
					this.maxIterations = value;
				}
			}
		}

		///<summary>
		/// Gets/sets the maximum milliseconds that the algorithm can use before it is aborted.
		/// 0 means never time out.
		///</summary>
		public virtual long Timeout {
			get {
				return this.timeout;
			}

			set {
				if (value == 0L) {
					this.timeout = long.MaxValue;
				} else {
					this.timeout = value;
				}
			}
		}

		/// <summary>
		/// Returns the progress of the algorithm as a number between 0 and 1.
		/// </summary>
		public virtual double aK(eeR graphLayoutContext) {
			// A run that meets the stop predicate reports exactly 1.0.
			if (this.aW(graphLayoutContext)) {
				return 1.0;
			}
			double startingPoint = 1.0 - energyBound;
			// Energy is normalised so that 1.0 at the start maps to 0 and the energy bound maps to
			// 1; with bound 0.05, energy 0.525 gives 0.5.
			double energy = 1.0 - (graphLayoutContext.d().dp() - energyBound) / startingPoint;
			double engageFactor = 0.0;
			// Iteration progress only counts when a real limit is set; int.MaxValue stands for no
			// limit.
			if (this.maxIterations > 0 && this.maxIterations < int.MaxValue) {
				engageFactor = (double)graphLayoutContext.c() / (double)this.maxIterations;
			}
			double progress = eWG.L(energy, engageFactor, 948, 985);
			double time = 0.0;
			if (timeout > 0L && timeout < long.MaxValue) {
				time = (double)((eTv)(object)graphLayoutContext.w()).Vq() / (double)timeout;
			}
			progress = eWG.L(progress, time, 760, 661);
			// Progress is clamped to [0, 1], and a value above 1 is reported just below 1 so that
			// only the stop predicate can report completion.
			if (progress < 0.0) {
				progress = 0.0;
			}
			if (progress > 1.0) {
				progress = 0.9999999;
			}
			return progress;
		}

		/// <summary>
		/// Stop predicate.
		/// </summary>
		public virtual bool aW(eeR graphLayoutContext) {
			// Graphs with fewer than two elements stop immediately.
			if (((zaldaNia.jalsaTro.Algorithms.Graph)graphLayoutContext.d().@do()).A >= 2) {
				// Exceeding the timeout or reaching the iteration limit stops the run regardless
				// of energy.
				if (((eTv)(object)graphLayoutContext.w()).Vq() <= timeout && graphLayoutContext.c() < maxIterations) {
					if (graphLayoutContext.d().dp() < energyBound) {
						// Below the energy bound, the run stops only once the ratio value also
						// falls under its threshold.
						return graphLayoutContext.d().df() < ratio;
					}
					return false;
				}
			}
			return true;
		}
	}
}
