namespace O {
	using hI = ic.YS;

	internal sealed class AAG: AxN {

		/// <summary>
		/// 
		///        the current strength of the repulsion force
		///      
		/// </summary>
		private double strength;

		internal AAG() : this(100) {
		}

		internal AAG(double s): base() {
			strength = s;
		}

		/// <summary>
		/// 
		///       the strength of the repulsion force
		///      
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double a() {
			return strength;
		}
		
		/// <summary>
		/// 
		///       set the strength of the repulsion force
		///      
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double f) {
			strength = f;
		}

		/// <summary>
		/// Skips nodes where gv() is zero, gy() is one, its root is zero, or the direction is null.
		/// </summary>
		public void TW(oQ.VH info, oc context, AxD res) {
			if(info.gv() == 0) {
				return;
			}
			if(info.gy() == 1) {
				return;
			}
			double dist = Ru.c(info.gv(),556,621);
			if(dist == 0) {
				return;
			}
			AxA direction = info.gw();
			if(direction.hs()) {
				return;
			}
			res.Ty(direction.gh(), direction.gi(), direction.gj());
			res.MK();
			// Scales the unit direction by (1 - gy) * sqrt(gv) * strength.
			res.JM((1.0 - info.gy()) * dist * strength);
			info.b(res);
		}
	}
}
