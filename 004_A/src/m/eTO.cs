namespace m {
	/// <summary>
	/// Behaves like <see cref="eTH"/> but interpolates energy bound and ratio
	/// linearly between a conservative and a high performance value.
	/// </summary>
	internal sealed class eTO : eTH {
		double e;

		public eTO() {
			Timeout = long.MaxValue;
			Slowdown = 1.0;
		}

		public double Slowdown {
			get {
				return e;
			}

			set {
				e = value;
				p(value);
			}
		}

		void p(double slowDownFactor) {
			double minEnergy = 0.02;
			double maxEnergy = 0.5;
			double num = maxEnergy - minEnergy;
			// Slowdown 0 gives the loosest bound 0.5 and slowdown 1 the tightest 0.02; slowdown
			// 0.5 gives 0.5 - 0.48 * 0.5 = 0.26.
			EnergyBound = maxEnergy - num * slowDownFactor;
			double num2 = 0.02;
			double maxRatio = 0.2;
			double num3 = maxRatio - num2;
			// Same interpolation for the ratio: slowdown 0.5 gives 0.2 - 0.18 * 0.5 = 0.11. Values
			// outside [0, 1] extrapolate past both ends.
			Ratio = maxRatio - num3 * slowDownFactor;
		}
	}
}
