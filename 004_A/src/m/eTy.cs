/*
 * Scales the drawing toward a fixed center by a factor derived from testing node corners against
 * an axis-aligned ellipse. dg passes nodes whose info.h9() is 1 to tu.gJ before the clipping and
 * calls tu.fM after. ClipToEllipse asks l for a factor at each of a node's four corners and
 * combines them with eTi.m, starting from 1. It then scales every node's offset from the center by
 * the result.
 */
namespace m {
    internal sealed class eTy : eeB {
        private double centerX;
        private double centerY;
        private double radiusX;
        private double radiusY;

        public eTy(double centerX, double centerY, double radiusX, double radiusY) {
            this.centerX = centerX;
            this.centerY = centerY;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }

        public void dg(eeR context, eeC data) {
            TK k = data.@do();
            TU tu = new TU(k);
            Wp wp = new Wp();
            WB wb = k.VD();
            while (wb.Q) {
                WC wc = wb.f;
                if (data.aO(wc).h9() == 1) {
                    wp.Add(wc);
                }
                wb.L();
            }
            tu.gJ(wp);
            this.ClipToEllipse(context, data);
            tu.fM();
        }

        private void ClipToEllipse(eeR context, eeC data) {
            double minClip = 1;
            TK k = data.@do();
            WB wb = k.VD();
            while (wb.Q) {
                eeJ eeJ = data.ag(wb.f);
                double nodeWidth2 = eeJ.h5() * 0.5;
                double nodeX = eeJ.h1();
                double nodeHeight2 = eeJ.h4() * 0.5;
                double nodeY = eeJ.h2();
                minClip = eTi.m(minClip, eTy.l(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, nodeWidth2, nodeHeight2), '\u0300', '\u033C');
                minClip = eTi.m(minClip, eTy.l(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, -nodeWidth2, nodeHeight2), '9', '\u0005');
                minClip = eTi.m(minClip, eTy.l(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, nodeWidth2, -nodeHeight2), '\u0005', '9');
                minClip = eTi.m(minClip, eTy.l(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, -nodeWidth2, -nodeHeight2), '\u0330', '\u030C');
                if (minClip == 0) {
                    break;
                }
                wb.L();
            }
            // Offsets from the center are multiplied by minClip, so with center (0, 0) and minClip
            // 0.5 a node at (40, 20) moves to (20, 10). Bounds are read through ag, while
            // positions are read and written through aO.
            if (minClip < 1d) {
                WB wb2 = k.VD();
                while (wb2.Q) {
                    eeC.RFp n = data.aO(wb2.f);
                    double nx = n.h1();
                    double ny = n.h2();
                    double nc_x = this.centerX + (nx - this.centerX) * minClip;
                    double nc_y = this.centerY + (ny - this.centerY) * minClip;
                    n.g(nc_x);
                    n.f(nc_y);
                    wb2.L();
                }
            }
        }

        /// <summary>
        /// Works in coordinates divided by the radii, which turn the ellipse into the unit circle.
        /// A corner inside it returns 1: radii 100 and 50 with a corner offset of (60, 30) give s =
        /// 0.36 + 0.36 = 0.72.
        /// </summary>
        internal static double l(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double offsetX, double offsetY) {
            double cornerX = x + offsetX;
            double cornerY = y + offsetY;
            double x1k1 = (cornerX - centerX) / radiusX;
            double y1k1 = (cornerY - centerY) / radiusY;
            double s = x1k1 * x1k1 + y1k1 * y1k1;
            if (s <= 1) {
                return 1;
            }
            double x1k2 = (x - centerX) / radiusX;
            double y1k2 = (y - centerY) / radiusY;
            double s1 = vU.x(x1k2 * x1k2 + y1k2 * y1k2, '\u01C0', 479);
            double x1k1_x1k2 = x1k1 - x1k2;
            double y1k1_y1k2 = y1k1 - y1k2;
            // p1 and p2 reduce to the node center's normalized coordinates, and q1 and q2 to the
            // corner's. det is therefore the cross product of the center-to-corner step with the
            // corner.
            double p1 = x1k1 - x1k1_x1k2;
            double p2 = y1k1 - y1k1_y1k2;
            double q1 = x1k1_x1k2 + p1;
            double q2 = y1k1_y1k2 + p2;
            double r = 1;
            double dot = p1 * p1 + p2 * p2;
            double det = x1k1_x1k2 * q2 - q1 * y1k1_y1k2;
            // With r fixed at 1, drSqr is dot minus det squared, and a negative value returns 0.
            double drSqr = r * r * dot - det * det;
            if (drSqr < 0) {
                return 0;
            }
            double dr = vU.x(drSqr, '\u00F0', 239);
            double d1cx = (det * p2 + p1 * dr) / dot;
            double d1cy = (-det * p1 + p2 * dr) / dot;
            double dx = d1cx - x1k1;
            // Because r is 1, dy is just d1cy minus the corner's y. t comes from vU.x of the
            // squared gap between (d1cx, d1cy) and the corner, and the factor (s1 - t) / s1 is
            // returned only while t is below s1.
            double dy = -1 + r + d1cy - y1k1;
            double t = vU.x(dx * dx + dy * dy, '\u0113', 268);
            if (t < s1) {
                return (s1 - t) / s1;
            }
            return 0;
        }
    }
}
