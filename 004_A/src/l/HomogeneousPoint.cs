namespace l
{
	/// <summary>
	/// Point stored as (x, y, w), which stands for (x/w, y/w). The weight is kept positive so that
	/// the comparisons that cross-multiply by w keep their direction.
	/// </summary>
	internal sealed class HomogeneousPoint
	{
		private readonly FuF x;
		private readonly FuF y;
		private readonly FuF w;
		private readonly double xValue;
		private readonly double yValue;
		private readonly double wValue;
		public HomogeneousPoint(FuF x, FuF y, FuF w) {
			// A non-positive weight negates all three coordinates. That leaves the point unchanged
			// and makes w positive, unless w is zero.
			if (w.eU() <= 0) {
				this.x = x.eV();
				this.y = y.eV();
				this.w = w.eV();
			}
			else {
				this.x = x;
				this.y = y;
				this.w = w;
			}
			// The double values are computed once here for fast approximate use, and the exact
			// values stay in x, y and w.
			this.xValue = this.x.en();
			this.yValue = this.y.en();
			this.wValue = this.w.en();
		}
		public FuF X {
			get { return this.x; }
		}
		public FuF Y {
			get { return this.y; }
		}
		public FuF W {
			get { return this.w; }
		}
		public double XValue {
			get { return this.xValue; }
		}
		public double YValue {
			get { return this.yValue; }
		}
		public double WValue {
			get { return this.wValue; }
		}
		public override bool Equals(object other) {
			if (other == this) {
				return true;
			}
			if (!(other is HomogeneousPoint)) {
				return false;
			}
			HomogeneousPoint point = (HomogeneousPoint)other;
			// Compares x1*w2 with x2*w1, so scaled representations of the same point are equal.
			int xComparison = this.x.jq(point.W).jF(point.X.jq(this.w));
			int yComparison = this.y.jq(point.W).jF(point.Y.jq(this.w));
			return xComparison == 0 && yComparison == 0;
		}
		public override int GetHashCode() {
			// Only the signs of x and y, which do not depend on the scale since w is positive, so
			// equal points hash alike.
			int hash = this.x.eU();
			return 31 * hash + this.y.eU();
		}
		public override string ToString() {
			return "X: " + this.x + " Y: " + this.y + " W: " + this.w;
		}
	}
}
