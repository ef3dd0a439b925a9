/*
 * Wraps another YRS and forwards every listed call to it unchanged, adding only a four-slot QU
 * array of its own.
 */
namespace A {
	internal class OKS : YRS {
		private YRS inner;
		private QU[] obstacles;
		public OKS(YRS inner) {
			this.inner = inner;
		}
		/// <summary>
		/// Created on first request and then reused, so all callers share one array.
		/// </summary>
		public virtual QU[] S() {
			if (obstacles == null) {
				obstacles = new QU[4];
			}
			return obstacles;
		}
		public virtual void M(ABE edge) {
			inner.M(edge);
		}
		public virtual QEE D() {
			return inner.D();
		}
		public virtual FLS R(int side) {
			return inner.R(side);
		}
		public virtual double V(int side) {
			return inner.V(side);
		}
		public virtual UBE Q() {
			return inner.Q();
		}
		public virtual FLS T(int side) {
			return inner.T(side);
		}
		public virtual double F(int side) {
			return inner.F(side);
		}
		public virtual FLS K(int side) {
			return inner.K(side);
		}
		public virtual double I(int side) {
			return inner.I(side);
		}
		public virtual int Z(int side) {
			return inner.Z(side);
		}
	}
}
