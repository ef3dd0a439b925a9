namespace K {
using System;
using System.Linq;
internal sealed partial class oEJ {
    private oEJ() {
    }
    /// <summary>
    /// True only for the four unit directions (0,±1) and (±1,0). Every other vector, (0,0)
    /// included, takes the polygon path.
    /// </summary>
    private static bool IsAxisAligned(YQ r) {
        if (r.T == 0 && r.R == -1)
            return true;
        else if (r.T == 0 && r.R == 1)
            return true;
        else if (r.T == -1 && r.R == 0)
            return true;
        else if (r.T == 1 && r.R == 0)
            return true;
        else
            return false;
    }
    internal static double n(oC node, YQ v) {
        if (IsAxisAligned(v)) {
            return i(node, x(v));
        }
 else if (YQ.u(v, node, 1e-3)) {
            return 0;
        }
 else {
            // check distance to all edges of the polygon
            of[] poly = YQ.T(v);
            return PolygonDistance(node, poly);
        }
    }
    /// <summary>
    /// Zero when the rectangles intersect; otherwise the per-axis gaps are combined. Example: gaps
    /// 3 and 4 give 5. Overlapping on one axis leaves only the other gap.
    /// </summary>
    internal static double i(oC r, oC node) {
        if (oC.i(r, node)) {
            return 0;
        }
        double dx = AxisDistance(r, node, false);
        double dy = AxisDistance(r, node, true);
        return Math.Sqrt(dx * dx + dy * dy);
    }
    private static double AxisDistance(oC r, oC node, bool p) {
        double ir0, ir1;
        if (p) {
            ir0 = r.U;
            ir1 = ir0 + ((oz)r).U;
        }
 else {
            ir0 = r.b_;
            ir1 = ir0 + ((oz)r).n;
        }
        double or0, or1;
        if (p) {
            or0 = node.U;
            or1 = or0 + ((oz)node).U;
        }
 else {
            or0 = node.b_;
            or1 = or0 + ((oz)node).n;
        }
        return IntervalDistance(ir0, ir1, or0, or1);
    }
    /// <summary>
    /// Zero when the intervals touch or overlap. Example: [0,5] and [8,10] give 3.
    /// </summary>
    private static double IntervalDistance(double u0, double u1, double v0, double v1) {
        if (u1 < v0) {
            return v0 - u1;
        }
 else if (v1 < u0) {
            return u0 - v1;
        }
 else {
            return 0;
        }
    }
    /// <summary>
    /// Segments that do not intersect are closest at an endpoint of one of them, so four endpoint
    /// checks cover every case.
    /// </summary>
    private static double LineDistance(ox line0, ox line1) {
        // check whether line1 intersects
        if (ox.F(line0, line1) != null) {
            return 0;
        }
        double distanceMin = k(line0, line1.d);
        distanceMin = Math.Min(distanceMin, k(line0, line1.I));
        distanceMin = Math.Min(distanceMin, k(line1, line0.d));
        distanceMin = Math.Min(distanceMin, k(line1, line0.I));
        return distanceMin;
    }
    /// <summary>
    /// Checks each polygon edge against the four rectangle sides. The modulo closes the polygon
    /// from the last vertex back to the first. An empty polygon returns Double.MaxValue.
    /// </summary>
    private static double PolygonDistance(oC n, of[] poly) {
        of pmin = n.d;
        of pmax = new of(pmin.A, pmin.t + ((oz)n).U);
        of q = new of(pmax.A + ((oz)n).n, pmax.t);
        of r = new of(q.A, pmin.t);
        ox[] nodeBorder = new ox[] { new ox(pmin, pmax), new ox(r, q), new ox(pmin, r), new ox(pmax, q) };
        double distanceMin = Double.MaxValue;
        for (int i = 0; i < poly.Length; i++) {
            ox polyEdgeVector = new ox(poly[i], poly[(i + 1) % poly.Length]);
            // check distances from corners to edges
            for (int j = 0; j < nodeBorder.Length; j++) {
                distanceMin = Math.Min(distanceMin, LineDistance(polyEdgeVector, nodeBorder[j]));
            }
        }
        return distanceMin;
    }
    internal static double g(YQ v, of p) {
        // distance is 0 if the polygon contains the point
        if (IsAxisAligned(v)) {
            return PointDistance(x(v), p);
        }
 else if (YQ.s(v, p, 1e-3)) {
            return 0;
        }
 else {
            // check distance to all four lines of the polygon
            of[] poly = YQ.T(v);
            double distanceMin = Double.MaxValue;
            for (int i = 0; i < poly.Length; i++) {
                ox l = new ox(poly[i], poly[(i + 1) % poly.Length]);
                distanceMin = Math.Min(distanceMin, k(l, p));
            }
            return distanceMin;
        }
    }
    private static double PointDistance(oC node, of p) {
        // This is a point-node distance calculation
        // It could also be done with converting the node-vertex to a polygon, but that would take
        // more time than this
        // If the point is within the rectangle, the distance is 0
        if (node.pX(p)) {
            return 0;
        }
        // check distance from point to all lines of the rectangle
        of pmin = node.d;
        of pmax = new of(pmin.A, pmin.t + ((oz)node).U);
        of q = new of(pmax.A + ((oz)node).n, pmax.t);
        of r = new of(q.A, pmin.t);
        double distanceMin = Double.MaxValue;
        // Checking the borders
        distanceMin = Math.Min(distanceMin, k(new ox(pmin, pmax), p));
        distanceMin = Math.Min(distanceMin, k(new ox(r, q), p));
        distanceMin = Math.Min(distanceMin, k(new ox(pmin, r), p));
        distanceMin = Math.Min(distanceMin, k(new ox(pmax, q), p));
        return distanceMin;
    }
    /// <summary>
    /// The squared projection is subtracted only when the point projects inside the segment;
    /// otherwise the distance to the nearer endpoint remains. Example: segment (0,0)-(10,0) and
    /// point (3,4) give 65 - 49 = 16, so 4.
    /// </summary>
    internal static double k(ox l, of p) {
        // The inner product p1 * p2 of two vectors p1 and p2 represents the length of the (orthogonal) projection
        // of p1 onto p2, as long as one of the vectors has length 1.
        // Assuming |v|, |w| to be the lengths of the vectors v, w and phi the angle between them, the
        // length of the projection of w onto v would be
        // |v| * |w| * cos(phi) = |v| * |w| * v * w / (|v| * |w|) = v * w / |v|
        // Therefor d = | w |cos(phi)| = |v| * inner_product / |v|²
        // And projection = d / |v|
        // And we have |v| = |p0 - p1|
        // And we have |w| = sqrt((x-p0x)² + (y-p0y)²) hence using v = p0 - x
        // |v| * |w| = (p0x-x)² + (p0y-y)²
        // d = inner_product / |v|²
        double x = l.d.A, x1 = l.I.A, y = l.d.t, y1 = l.I.t, px = p.F, py = p.a_;
        x1 -= x;
        y1 -= y;
        px -= x;
        py -= y;
        double dist = 0;
        double r = px * x1 + py * y1;
        // If the inner product is negative, the angle phi between the vectors has between 90 and 270 degrees
        // Therefor cos(phi) is negative
        if (r > 0) {
            px = x1 - px;
            py = y1 - py;
            r = px * x1 + py * y1;
            if (r > 0) {
                // |v| * |w| * cos(180 - phi) = (p1x-x)² + (p1x-y)² - (p0x-x)² - (p0y-y)²
                // c = p1 - p0
                // |v| = |c|
                dist = (r * r) / (x1 * x1 + y1 * y1);
            }
        }
        double temp = px * px + py * py - dist;
        // Rounding can leave temp slightly negative; returning 0 keeps Math.Sqrt from producing
        // NaN.
        if (temp < 0) { // if the point is within the radius of a corner point
            return 0;
        }
        return Math.Sqrt(temp);
    }
}
}
