/*
 * Decides when the iteration stops and reports a progress value between 0 and 1. UH stops when the
 * graph's Q is below 2, when std.a() exceeds n, when std.c() reaches y, or when dp() is below m
 * and df() is below q. Ue combines these same measures into a smoothed progress value.
 */
namespace l {
	/// <summary>
	/// Termination criterion for the organic iteration.
	/// </summary>
	internal sealed class nnV : nnX {
		protected double m;

		protected double q;

		// smoothed progress value
		private double smoothedProgress;

		public nnV() : this(0.03, 0.02) {
			n = 30000L;
		}

		/// <summary>
		/// This is the iteration limit. int.MaxValue means there is no limit and also switches off
		/// the iteration term in Ue.
		/// </summary>
		protected int y = 2147483647;

		protected long n = 30000L;

		public nnV(double movementRatio, double crossingRatio) {
			m = movementRatio;
			q = crossingRatio;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double d() {
			return m;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double d) {
			m = d;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a() {
			return q;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double d) {
			q = d;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int b() {
			return y;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int i) {
			// Zero is stored as int.MaxValue, which means unlimited.
			if (i == 0) {
				y = int.MaxValue;
			} else {
				y = i;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long c() {
			return n;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(long l) {
			if (l == 0L) {
				n = long.MaxValue;
			} else {
				n = l;
			}
		}

		public double Ue(nne std) {
			if (this.UH(std)) {
				return 1d;
			}
			// A new run, where std.c() is below 1, restarts the smoothing.
			if (std.c() < 1) {
				smoothedProgress = 0d;
			}
			double distanceRatio = 1d - m;
			nDR state = std.d();
			double distanceTerm = (1d - state.dp()) / distanceRatio;
			double crossingRatio = 1d - (m + q);
			double crossingDistance = (1d - (state.dp() + state.df())) / crossingRatio;
			double energyRatio = 1d - q;
			double outerE = (1d - state.df()) / energyRatio;
			double distanceQuality = distanceTerm * 0.4 + crossingDistance * 0.5 + outerE * 0.1;
			distanceQuality *= distanceQuality;
			double iterationState = 0d;
			if (y > 0 && y < int.MaxValue) {
				iterationState = (double)std.c() / (double)y;
			}
			double stateChange = nfM.l(distanceQuality, iterationState, 'Τ', 914);
			double stableState = 0d;
			if (n > 0L && n < long.MaxValue) {
				stableState = (double)std.a() / (double)n;
			}
			stateChange = nfM.l(stateChange, stableState, 'Đ', 294);
			// Example: with a previous value of 0.5 and a new value of 1.0, the result is 0.5*0.6
			// + 1.0*0.4 = 0.7.
			smoothedProgress = smoothedProgress * 0.6 + stateChange * 0.4;
			stateChange = smoothedProgress;
			if (stateChange < 0d) {
				stateChange = 0d;
			}
			// An overshoot above 1 is kept just below the value of 1 that the stop case returns.
			if (stateChange > 1d) {
				stateChange = 0.9999999;
			}
			return stateChange;
		}

		public bool UH(nne std) {
			if (std.d().@do().Q >= 2) {
				if (std.a() > n) {
					return true;
				}
				// Below the iteration limit, stop only if both dp() < m and df() < q. At or past
				// the limit, fall through and stop.
				if (std.c() < y) {
					if (!(std.d().dp() < m)) {
						return false;
					}
					return std.d().df() < q;
				}
			}
			return true;
		}
	}
}
