/*
 * Tracks each item in the one cell that holds the centre of its bounds; H passes the item to Q on
 * that cell and S passes it to L.
 */
namespace A {
	internal class DFB:SFB {
		public DFB(double cellWidth, double cellHeight) : base(cellWidth, cellHeight) {}

		public override void H(DBC item, OAC bounds) {
			// Centre point: U=10 and L=4 give x0=12.
			double x0 = ((double)bounds.U) + ((double)bounds.L / 2.0);
			double y0 = bounds.R + ((double)bounds.H / 2.0);
			this.G(item, x0, y0);
		}

		public override void S(DBC item, OAC bounds) {
			double x0 = ((double)bounds.U) + ((double)bounds.L / 2.0);
			double y0 = bounds.R + ((double)bounds.H / 2.0);
			I(x0, y0).L(item);
		}

		public virtual void M(DBC item, double x, double y) {
			this.G(x, y).V(item, x, y);
		}

		public virtual void G(DBC item, double x, double y) {
			this.G(x, y).Q(item, x, y);
		}

		public virtual LFB G(double x, double y) {
			return (LFB)I(x, y);
		}

		/// <summary>
		/// Cells must be LFB for the cast in G to succeed.
		/// </summary>
		protected override RFB L(double x, double y) {
			return new LFB(x, y, aqh, R);
		}
	}
}
