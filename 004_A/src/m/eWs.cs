/*
 * Computes distances between rectangles (WL), boxes (WN) and points. A box whose v and X form one
 * of four axis pairs is turned into a rectangle by Y(box) and handled with the rectangle formulas.
 * Any other box returns 0 if WN.w or WN.p holds with tolerance 0.001. Otherwise it is measured
 * edge by edge over its corner polygon from WN.RH, starting from double.MaxValue.
 * Rectangle-to-rectangle distance combines per-axis gaps, each of which is 0 when the intervals
 * overlap.
 */
namespace m {
    
    
    internal sealed partial class eWs {
        
        private eWs() {
        }
        
        /// <summary>
        /// True only when (v, X) is (0, −1), (0, 1), (1, 0) or (−1, 0); any other pair, such as (1,
        /// 1), takes the polygon path.
        /// </summary>
        private static bool r(WN box) {
            if (((box.v == 0) 
                        && (box.X == -1))) {
                return true;
            }
            if (((box.v == 0) 
                        && (box.X == 1))) {
                return true;
            }
            if (((box.v == 1) 
                        && (box.X == 0))) {
                return true;
            }
            if (((box.v == -1) 
                        && (box.X == 0))) {
                return true;
            }
            return false;
        }
        
        internal static double w(WL rect, WN box) {
            if (r(box)) {
                return N(rect, Y(box));
            }
            if (WN.w(box, rect, 0.001)) {
                return 0;
            }
            else {
                return G(rect, WN.RH(box));
            }
        }
        
        internal static double N(WL first, WL second) {
            // Returns 0 when WL.c holds for the pair; otherwise the sum of the squared per-axis
            // gaps goes to vU.x.
            if (WL.c(first, second)) {
                return 0;
            }
            double verticalGap = q(first, second, false);
            double horizontalGap = q(first, second, true);
            return vU.x(((verticalGap * verticalGap) 
                            + (horizontalGap * horizontalGap)), 'å', 250);
        }
        
        private static double q(WL first, WL second, bool horizontal) {
            double firstMin = horizontal ? first.u : first.V;
            double firstMax = horizontal ? (first.u + first.L) : (first.V + first.a);
            double secondMin = horizontal ? second.u : second.V;
            double secondMax = horizontal ? (second.u + second.L) : (second.V + second.a);
            return H(firstMin, firstMax, secondMin, secondMax);
        }
        
        /// <summary>
        /// Signed gap between two intervals: positive when the second lies after the first,
        /// negative when it lies before, and 0 when they touch or overlap. Example: [0, 10] and
        /// [15, 20] give 5; [0, 10] and [−8, −3] give −3. The sign vanishes once N squares it.
        /// </summary>
        private static double H(double firstMin, double firstMax, double secondMin, double secondMax) {
            if ((secondMax < firstMin)) {
                return (secondMax - firstMin);
            }
            if ((firstMax < secondMin)) {
                return (secondMin - firstMax);
            }
            return 0;
        }
        
        /// <summary>
        /// Builds the rectangle's four sides from K, a and L, then checks every polygon edge
        /// against each side, with the last edge wrapping to the first. An empty polygon leaves
        /// double.MaxValue.
        /// </summary>
        private static double G(WL rect, ex[] polygon) {
            // min point
            ex c = rect.K;
            ex d = new ex(c.y, (c.w + rect.a));
            // max point
            ex e = new ex((d.y + rect.L), d.w);
            ex g = new ex(e.y, c.w);
            eG[] sides = new eG[] {
                    new eG(c, d),
                    new eG(g, e),
                    new eG(c, g),
                    new eG(d, e)};
            double distance = double.MaxValue;
            for (int i = 0; (i < polygon.Length); i++) {
                eG edge = new eG(polygon[i], polygon[((i + 1) 
                                % polygon.Length)]);
                for (int j = 0; (j < sides.Length); j++) {
                    distance = eTi.m(distance, f(edge, sides[j]), '\u030A', '\u0336');
                }
            }
            return distance;
        }
        
        internal static double Y(WN box, ex point) {
            if (r(box)) {
                return r(Y(box), point);
            }
            if (WN.p(box, point, 0.001)) {
                return 0;
            }
            ex[] corners = WN.RH(box);
            double distance = double.MaxValue;
            for (int i = 0; (i < corners.Length); i++) {
                eG side = new eG(corners[i], corners[((i + 1) 
                                % corners.Length)]);
                distance = eTi.m(distance, E(side, point), '\u0215', '\u0229');
            }
            return distance;
        }
        
        private static double r(WL rect, ex point) {
            if (rect.PF(point)) {
                return 0;
            }
            ex c = rect.K;
            ex d = new ex(c.y, (c.w + rect.a));
            ex e = new ex((d.y + rect.L), d.w);
            ex g = new ex(e.y, c.w);
            // Uses the same four sides as G: h starts at double.MaxValue and takes each side's E
            // result in turn, the last through Math.Min.
            double h = double.MaxValue;
            eG i = new eG(c, d);
            h = eTi.m(((double)(h)), ((double)(E(i, point))), '2', '\u000E');
            eG j = new eG(g, e);
            h = eTi.m(((double)(h)), ((double)(E(j, point))), '\u008F', '³');
            eG k = new eG(c, g);
            h = eTi.m(((double)(h)), ((double)(E(k, point))), '̥', '̙');
            eG l = new eG(d, e);
            h = System.Math.Min(h, E(l, point));
            return h;
        }
    }
}
