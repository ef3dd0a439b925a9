/*
 * Tracks each item in every cell its bounds rectangle covers: G gathers those cells into one
 * collection, then H calls R and S calls L on each of them.
 */
namespace A {
	internal class OFB : SFB {
		public OFB(double cellWidth, double cellHeight) : base(cellWidth, cellHeight) {}

		public override void H(DBC item, OAC bounds) {
			double x = bounds.U;
			double y = bounds.R;
			double w = bounds.L;
			double h = bounds.H;
			ZGC nodes = this.G(x, y, w, h);
			QQ iter = nodes.ZC();
			while(iter.S) {
				RFB node = (RFB)iter.D();
				node.R(item);
			}
		}

		public override void S(DBC item, OAC bounds) {
			double x = bounds.U;
			double y = bounds.R;
			double w = bounds.L;
			double h = bounds.H;
			ZGC nodes = this.G(x, y, w, h);
			QQ iter = nodes.ZC();
			while(iter.S) {
				RFB node = (RFB)iter.D();
				node.L(item);
			}
		}

		public virtual ZGC G(double left, double top, double width, double height) {
			// The index range comes from M on x and G on y, taken at both edges of the rectangle.
			int minX = this.M(left);
			int minY = this.G(top);
			int maxX = this.M(left + width);
			int maxY = this.G(top + height);
			ZGC result = new ZCB();
			// Both bounds are inclusive, so the cell at the far edge index is also returned.
			for(int y = minY; y <= maxY; y++) {
				for(int x = minX; x <= maxX; x++) {
					result.K(this.G(x, y));
				}
			}
			return result;
		}
	}
}
