/*
 * Classifies a point against a closed polygon of GWZ vertices, routing every comparison and
 * orientation test through the GWt object it was given. The constructor records the polygon's
 * orientation from OrientationOf and may store the vertices reversed. It builds one GuV edge from
 * each vertex to the next stored one and keeps the extreme points under the x and y comparers.
 * bz(GWZ) rejects points beyond those extremes, reports points on an edge, and otherwise counts
 * crossings. o turns that region code into a sign that depends on F, and bz(GuV) collects a
 * segment's intersections with the edges.
 */
using System;
using System.Collections;

namespace p
{
    /// <summary>
    /// Point-in-polygon test for a closed sequence of points.
    /// </summary>
    internal sealed class GuW
    {
        private GWt predicates;
        private GWZ[] vertices;
        private GuV[] edges;
        private GWZ minX;
        private GWZ maxX;
        private GWZ minY;
        private GWZ maxY;
        /// <summary>
        /// Either 0 or 1: the OrientationOf result when keepOrientation is set, otherwise always 0.
        /// o reads it to decide which region counts as positive.
        /// </summary>
        internal int F;

        public GuW(GWZ[] points, bool keepOrientation, GWt predicates)
        {
            this.predicates = predicates;
            bool reverse = false;
            int orientation = OrientationOf(points);
            // Without keepOrientation, F is forced to 0 and a polygon whose OrientationOf result
            // is 1 is stored in reverse order.
            if (keepOrientation)
            {
                F = orientation;
            }
            else
            {
                F = 0;
                if (orientation == 1)
                {
                    reverse = true;
                }
            }
            // points must be non-empty, since points[0] seeds the extremes and is read by
            // OrientationOf.
            int count = points.Length;
            vertices = new GWZ[count];
            edges = new GuV[count];
            IComparer xOrder = this.predicates.au();
            IComparer yOrder = this.predicates.av();
            minX = points[0];
            maxX = points[0];
            minY = points[0];
            maxY = points[0];
            for (int i = 0; i < count; i++)
            {
                GWZ point = points[i];
                if (!reverse)
                {
                    vertices[i] = point;
                    edges[i] = this.predicates.iS(point, points[(i + 1) % count]);
                }
                else
                {
                    // With reversed storage of three points, vertices become p2, p1, p0 and edges
                    // become (p2,p1), (p1,p0), (p0,p2), so edge k still runs from vertices[k] to
                    // the next stored vertex.
                    vertices[count - i - 1] = point;
                    edges[count - i - 1] = this.predicates.iS(point, points[(i - 1 + count) % count]);
                }
                // Strict comparisons keep the earliest of any tied points as each extreme.
                if (xOrder.Compare(point, minX) < 0) minX = point;
                if (xOrder.Compare(point, maxX) > 0) maxX = point;
                if (yOrder.Compare(point, minY) < 0) minY = point;
                if (yOrder.Compare(point, maxY) > 0) maxY = point;
            }
        }

        /// <summary>
        /// Returns 2 for outside, 1 for inside and 0 for a point on an edge, with inside and
        /// outside decided by crossing parity.
        /// </summary>
        public int bz(GWZ point)
        {
            IComparer xOrder = predicates.au();
            IComparer yOrder = predicates.av();
            int toMinX = xOrder.Compare(point, minX);
            int toMaxX = xOrder.Compare(point, maxX);
            int toMinY = yOrder.Compare(point, minY);
            int toMaxY = yOrder.Compare(point, maxY);
            // A point beyond the extremes under either comparer is outside, and no edges are
            // examined.
            if (toMinX < 0 || toMaxX > 0 || toMinY < 0 || toMaxY > 0)
            {
                return 2;
            }
            for (int i = 0; i < edges.Length; i++)
            {
                // Any edge whose bT accepts the point yields 0 before the crossing count runs.
                if (edges[i].bT(point)) return 0;
            }
            int crossings = 0;
            for (int k = 0; k < edges.Length; k++)
            {
                GuV edge = edges[k];
                GWZ start = edge.d();
                GWZ end = edge.b();
                int order = xOrder.Compare(start, end);
                // Edges with equal x at both ends are skipped; after the swap, start holds the
                // smaller x.
                if (order == 0) continue;
                if (order > 0)
                {
                    GWZ swap = start;
                    start = end;
                    end = swap;
                }
                // The interval start ≤ x < end is half-open, so at a vertex shared by two edges
                // that continue in the same x direction the crossing is counted once.
                if (xOrder.Compare(start, point) > 0) continue;
                if (xOrder.Compare(point, end) >= 0) continue;
                // An edge counts when XV, taken along its left-to-right direction, returns −1 for
                // the point.
                if (predicates.XV(start, end, point) < 0) crossings++;
            }
            return crossings % 2 == 0 ? 2 : 1;
        }

        public int o(GWZ point)
        {
            int region = bz(point);
            switch (region)
            {
                case 2:
                    // With F of 0, inside maps to 1 and outside to −1; F of 1 swaps them; a point
                    // on an edge gives 0.
                    return F == 0 ? -1 : 1;
                case 1:
                    return F == 0 ? 1 : -1;
                case 0:
                    return 0;
                default:
                    throw new Exception("Illegal return value of regionOf: " + region);
            }
        }

        public GWZ[] bz(GuV segment)
        {
            ArrayList intersections = new ArrayList();
            for (int i = 0; i < edges.Length; i++)
            {
                // Null results from G are dropped; intersections keep edge order, and the result
                // is an empty array when there are none.
                GWZ intersection = segment.G(edges[i]);
                if (intersection != null)
                {
                    intersections.Add(intersection);
                }
            }
            return (GWZ[])intersections.ToArray(typeof(GWZ));
        }

        public int j() => F;

        /// <summary>
        /// Finds the lexicographically least vertex, taking the earliest among ties. It then
        /// evaluates XV on that vertex's predecessor, the vertex itself and each following vertex,
        /// starting with the vertex paired with itself. The walk stops at the first nonzero sign or
        /// on reaching the predecessor. The result is 1 for a negative sign and 0 otherwise,
        /// including when every tested vertex is collinear.
        /// </summary>
        protected int OrientationOf(GWZ[] points)
        {
            int count = points.Length;
            GWZ lowest = points[0];
            int lowestIndex = 0;
            IComparer order = predicates.at();
            for (int i = 1; i < count; i++)
            {
                GWZ candidate = points[i];
                if (order.Compare(candidate, lowest) < 0)
                {
                    lowest = candidate;
                    lowestIndex = i;
                }
            }
            int previousIndex = lowestIndex > 0 ? lowestIndex - 1 : points.Length - 1;
            GWZ previous = points[previousIndex];
            int orientation;
            GWZ next;
            int index = lowestIndex;
            do
            {
                next = points[index++ % count];
                orientation = predicates.XV(previous, lowest, next);
            }
            while (orientation == 0 && !ReferenceEquals(next, previous));
            return orientation >= 0 ? 0 : 1;
        }
    }
}
