/*
 * Computes a per-node value from the node's previous value h6 and how its successive h7 directions
 * compare. Each node gets an NFt that keeps the last two direction vectors and their cosine. The
 * change added to h6 depends on the sign of that cosine and on whether the sign flipped since the
 * previous call.
 */
namespace S {
    using System;
    internal sealed class DKX : Des {
        internal double L;
        internal double D;
        internal double e;
        internal double K;
        private KP trackers;
        /// <summary>
        /// Defaults, in constructor order: D 0.009, L 0.039, K 0.01, e 0.04.
        /// </summary>
        internal DKX() : this(0.009000000000000001, 0.039, 0.01, 0.04) {
        }
        internal DKX(double changePositive, double samePositive, double changeNegative, double sameNegative) {
            trackers = new Ks();
            K = changeNegative;
            L = samePositive;
            D = changePositive;
            e = sameNegative;
        }
        /// <summary>
        /// Nodes with h9 equal to 1 get 0. For every other node the value passes through DXH.S with
        /// 1 and is never below 0.
        /// </summary>
        public double eT(DDj node, DDe context) {
            if (node.h9() == 1d) {
                return 0;
            }
            double change = E(node);
            double value = node.h6() + change;
            return Math.Max(0, DXH.S(value, 1d, 'Ƌ', 398));
        }
        /// <summary>
        /// Each call records a new direction, so one call per step keeps the history aligned.
        /// Example: cosine 0.5 after 0.2 keeps its sign, giving 0.039 × 0.5 = 0.0195; cosine -0.5
        /// after 0.2 flips, giving 0.01 × -0.5 = -0.005. A product of exactly 0 counts as
        /// unchanged.
        /// </summary>
        internal double E(DDj node) {
            NFt tracker = Q(node);
            tracker.a(node.h7());
            double cosine = tracker.e();
            double previousCosine = tracker.c();
            if (previousCosine * cosine >= 0d) {
                if (cosine > 0d) {
                    return L * cosine;
                }
                return e * cosine;
            }
            if (cosine > 0d) {
                return D * cosine;
            }
            return K * cosine;
        }
        internal NFt Q(DDj node) {
            NFt tracker = (NFt)trackers.Ox((object)node);
            if (tracker == null) {
                tracker = new NFt();
                trackers.N(node, tracker);
            }
            return tracker;
        }
        internal sealed class NFt {
            private DDn current;
            private DDn previous;
            private double cosine;
            private double previousCosine;
            public double f() {
                return previousCosine;
            }
            public DDu b() {
                return previous;
            }
            public DDu d() {
                return current;
            }
            /// <summary>
            /// previous must be copied from current before current is overwritten, or both would
            /// hold the new direction.
            /// </summary>
            public void a(DDu direction) {
                previous.ey(current.ex());
                previous.e0(current.ez());
                previous.e2(current.e1());
                current.ey(direction.ex());
                current.e0(direction.ez());
                current.e2(direction.e1());
                Update();
            }
            private void Update() {
                previousCosine = cosine;
                double currentLength = current.ef();
                double previousLength = previous.ef();
                // A zero-length vector gives cosine 0, which the caller treats as no sign change.
                if (currentLength == 0d || previousLength == 0d) {
                    cosine = 0d;
                    return;
                }
                cosine = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (currentLength * previousLength);
            }
            public double e() {
                return cosine;
            }
            public double c() {
                return previousCosine;
            }
            public NFt() {
                current = new DDG();
                previous = new DDG();
            }
        }
    }
}
