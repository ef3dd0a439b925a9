/*
 * Holds a random source, a numeric parameter and an optional Fk filter. F copies two per-node
 * values from V into the arrays i and H, one slot per node of U.
 */
using qO.VU;
using YY;

namespace E {
	public class AAp : Fv {
		protected hY V;

		protected oB r;

		protected double[] i;

		protected double[] H;

		protected double[] k;

		protected double[] S;

		protected YG[] U;

		private Fk filter;

		private double parameter;
		

		public virtual Fk R {
			set {
				this.filter = value;
			}
			get {
				return this.filter;
			}
		}

		public AAp(double parameter)
			: this(new oB(42L), parameter) {
		}

		/// <summary>
		/// A null random is replaced by a new oB(); the one-argument constructor passes a source
		/// seeded with 42.
		/// </summary>
		public AAp(oB random, double parameter) {
			if (random == null) {
				random = new oB();
			}
			this.r = random;
			this.parameter = parameter;
		}

		public virtual bool MC(hY item) {
			return this.filter == null || this.filter.MC(item);
		}

		protected virtual void F() {
			for (int i = this.U.Length - 1; i >= 0; --i) {
				this.i[i] = this.V.c(this.U[i]);
				this.H[i] = this.V.j(this.U[i]);
			}
		}
	}
}
