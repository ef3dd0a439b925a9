/*
 * Holds a closed polygon as vertex and edge arrays, classifies points against it and finds where a
 * segment crosses its edges. The constructor detects the vertex orientation and may store the
 * vertices reversed. It builds edge k from vertex k to vertex k+1 through the geometry's BE and
 * records extreme vertices under the D and J comparers for a bounding check. S(NES) returns 0 on
 * an edge and otherwise 1 or 2 from a crossing count; P(NES) turns that into -1, 0 or 1 using the
 * stored D.
 */
using System;
using System.Collections;


namespace A {

    internal class PES {
        public const int us = 0;
        public const int ut = 1;

        public const int L = 0;
        public const int T = 1;
        public const int R = 2;

        private WBS geometry;
        private NES[] vertices;
        private LES[] edges;
        private NES minX;
        private NES maxX;
        private NES minY;
        private NES maxY;
        internal int D = 0;
        /// <summary>
        /// With P true, D keeps the detected orientation and the input order stays. With P false, D
        /// is 0, and input detected as 1 is stored reversed. For four inputs, i = 0 puts S0 in slot
        /// 3 with edge BE(S0, S3), and i = 3 puts S3 in slot 0 with edge BE(S3, S2), so edge k
        /// still runs from vertices[k] to vertices[k+1].
        /// </summary>
        public PES(NES[] S, bool P, WBS L) {
            this.geometry = L;
            bool reverse = false;
            int orientation = this.S(S);
            if (P) {
                this.D = orientation;
            }
            else {
                this.D = 0;
                if (orientation == 1) {
                    reverse = true;
                }
            }
            int length = S.Length;
            this.vertices = new NES[length];
            this.edges = new LES[length];
            IComparer comparer = this.geometry.D();
            IComparer comparer2 = this.geometry.J();
            this.minX = S[0];
            this.maxX = S[0];
            this.minY = S[0];
            this.maxY = S[0];
            for (int i = 0; i < length; i++) {
                NES s = S[i];
                if (reverse) {
                    this.vertices[length - i - 1] = s;
                    this.edges[length - i - 1] = this.geometry.BE(s, S[(i - 1 + length) % length]);
                }
                else {
                    this.vertices[i] = s;
                    this.edges[i] = this.geometry.BE(s, S[(i + 1) % length]);
                }
                if (comparer.Compare(s, this.minX) < 0) {
                    this.minX = s;
                }
                if (comparer.Compare(s, this.maxX) > 0) {
                    this.maxX = s;
                }
                if (comparer2.Compare(s, this.minY) < 0) {
                    this.minY = s;
                }
                if (comparer2.Compare(s, this.maxY) <= 0) continue;
                this.maxY = s;
            }
        }

        /// <summary>
        /// Returns 2 for a point beyond the recorded extremes and 0 for a point on an edge, then
        /// counts crossings: an odd count gives 1, an even count gives 2.
        /// </summary>
        public virtual int S(NES S) {
            IComparer comparer = this.geometry.D();
            IComparer comparer2 = this.geometry.J();
            int num = comparer.Compare(S, this.minX);
            int num2 = comparer.Compare(S, this.maxX);
            int num3 = comparer2.Compare(S, this.minY);
            int num4 = comparer2.Compare(S, this.maxY);
            if (num < 0 || num2 > 0 || num3 < 0 || num4 > 0) {
                return 2;
            }
            for (int i = 0; i < this.edges.Length; i++) {
                if (this.edges[i].S(S)) {
                    return 0;
                }
            }
            comparer = this.geometry.D();
            int crossings = 0;
            for (int i = 0; i < this.edges.Length; i++) {
                LES edge = this.edges[i];
                NES lower = edge.T();
                NES upper = edge.P();
                int order = comparer.Compare(lower, upper);
                // Edges whose ends compare equal under the D comparer are not counted.
                if (order == 0) continue;
                if (order > 0) {
                    NES swap = lower;
                    lower = upper;
                    upper = swap;
                }
                // Half-open test: an edge qualifies only when lower <= point < upper, and H below
                // 0 then decides whether it counts.
                if (comparer.Compare(lower, S) > 0) continue;
                if (comparer.Compare(S, upper) >= 0) continue;
                if (this.geometry.H(lower, upper, S) < 0) {
                    crossings++;
                }
            }
            if (crossings % 2 == 0) {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// With D 0, region 1 gives 1 and region 2 gives -1; any other D swaps them, and 0 stays 0.
        /// </summary>
        public virtual int P(NES S) {
            int region = this.S(S);
            switch (region) {
                case 0:
                    return 0;
                case 1:
                    if (this.D == 0) {
                        return 1;
                    }
                    return -1;
                case 2: {
                    if (this.D == 0) {
                        return -1;
                    }
                    return 1;
                }
                default: {
                    throw new Exception("Illegal return value of regionOf: " + region);
                }
            }
        }

        /// <summary>
        /// Asks each edge for its meeting point with S through LES.P and returns the points found,
        /// in edge order.
        /// </summary>
        public virtual NES[] S(LES S) {
            IES points = new IES();
            for (int i = 0; i < this.edges.Length; i++) {
                NES point = S.P(this.edges[i]);
                if (point != null) {
                    points.M(point);
                }
            }
            return (NES[]) points.GE(new NES[points.get_Count()]);
        }

        public virtual int S() {
            return this.D;
        }

        /// <summary>
        /// Finds the first vertex that is smallest under M, then calls H with its predecessor,
        /// itself and a following vertex. It advances while H gives 0, stopping at a nonzero result
        /// or once the walk reaches the predecessor. A result of 0 or more gives 0, and a negative
        /// one gives 1.
        /// </summary>
        protected virtual int S(NES[] S) {
            int length = S.Length;
            NES lowest = S[0];
            int index = 0;
            IComparer comparer = this.geometry.M();
            for (int i = 1; i < length; i++) {
                if (comparer.Compare(S[i], lowest) < 0) {
                    lowest = S[i];
                    index = i;
                }
            }
            // The predecessor wraps to the last vertex when the lowest vertex is first.
            NES previous = S[index > 0 ? index - 1 : S.Length - 1];
            NES next;
            int orientation;
            do {
                // The first pass uses the lowest vertex itself as next; the modulo wraps the walk
                // past the array end.
                next = S[index++ % length];
                orientation = this.geometry.H(previous, lowest, next);
            } while (orientation == 0 && next != previous);
            if (orientation >= 0) {
                return 0;
            }
            return 1;
        }
    }
}
