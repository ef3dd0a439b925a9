/*
 * Holds a point as three eLp values x, y and w, together with the double that RJ() gives for each,
 * computed once at construction and then only read through the properties.
 */
namespace m {
    internal sealed class HomogeneousPoint {
        private readonly eLp x;
        private readonly eLp y;
        private readonly eLp w;
        private readonly double approximateX;
        private readonly double approximateY;
        private readonly double approximateW;
        public HomogeneousPoint(eLp x, eLp y, eLp w) {
            // When w.RB() is above zero, the three values are kept as given; otherwise all three
            // are replaced by their Ry() results together, never just one of them.
            if (w.RB() > 0) {
                this.x = x;
                this.y = y;
                this.w = w;
            }
            else {
                this.x = x.Ry();
                this.y = y.Ry();
                this.w = w.Ry();
            }
            approximateX = this.x.RJ();
            approximateY = this.y.RJ();
            approximateW = this.w.RJ();
        }
        public eLp X {
            get { return x; }
        }
        public eLp Y {
            get { return y; }
        }
        public eLp W {
            get { return w; }
        }
        public double ApproximateX {
            get { return approximateX; }
        }
        public double ApproximateY {
            get { return approximateY; }
        }
        public double ApproximateW {
            get { return approximateW; }
        }
        /// <summary>
        /// Points are equal only when x.JS(other W) and other X.JS(w) give a Jz result of zero and
        /// the same holds for y. Both Jz results are computed before either one is tested.
        /// </summary>
        public sealed override bool Equals(object other) {
            if (other == this) {
                return true;
            }
            if (!(other is HomogeneousPoint)) {
                return false;
            }
            HomogeneousPoint point = (HomogeneousPoint) other;
            var xComparison = x.JS(point.W).Jz(point.X.JS(w));
            var yComparison = y.JS(point.W).Jz(point.Y.JS(w));
            if (xComparison != 0) {
                return false;
            }
            return yComparison == 0;
        }
        /// <summary>
        /// Built from the signs of x and y only, which do not depend on the scale since w is
        /// positive, so points equal under Equals get the same hash.
        /// </summary>
        public override int GetHashCode() {
            int hash = x.RB();
            hash = 31 * hash + y.RB();
            return hash;
        }
        public override string ToString() {
            return Jy.E(new object[] { "X: ", x, " Y: ", y, " W: ", w }, '˶', 'ʜ');
        }
    }
}
