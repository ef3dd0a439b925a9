/*
 * Computes a lane rectangle for a node group Z from its edges and the graph bounds, and turns it
 * into ORC.CRC segments. The public K gets the group's edges from O and asks CalculateLane for a
 * TRC.SRC with a reference point. It then either lets WRC.K build scored segments inside that lane
 * or returns one zero-cost segment through the reference point. FRC holds one candidate coordinate
 * with its kind, SRC adds the reference point to a YA, and distance, 30.0 by default, is the
 * standoff used in both steps.
 */
namespace A {
    using System;
    internal class TRC {
        private const double DefaultDistance = 30.0;

        /// <summary>
        ///  standoff distance
        /// </summary>
        private double distance;


        /// <summary>
        ///  Instantiates a new instance
        /// </summary>
        public TRC() {
            this.distance = 30.0;
        }

        /// <summary>
        /// Sets the standoff used by CalculateLane and passed on to WRC.K.
        /// </summary>
        public virtual void K(double K) {
            this.distance = K;
        }

        public virtual double K() {
            return this.distance;
        }

        //FUZ
        public virtual FUZ K(
            YFK K,
            KJ Z,
            KJ I,
            ZR U,
            UXZ O,
            JH F,
            bool S,
            ZR T,
            ZR L) {
            // The group's edges come from O and are cast to SV; the lane is computed before either
            // branch.
            SV edges = (SV)O.P(Z);
            TRC.SRC lane = this.CalculateLane(K, Z, U, edges, F, T, L);
            FUZ result;
            if (S) {
                result = WRC.K(K, I, Z, lane, F, true, this.distance);
            }
            else {
                // Otherwise one zero-cost segment runs through the lane's reference O and reaches
                // one graph width beyond each side; bounds 0 to 100 give a segment from -100 to
                // 200.
                FUZ segments = new EUZ(ORC.CRC.bmv);
                OA bounds = K.WZ();
                double minX = bounds.CK;
                double maxX = bounds.IK;
                ORC.CRC value = new ORC.CRC(new JH(minX - (maxX - minX), lane.K().O), new JH(maxX + (maxX - minX), lane.K().O), 0);
                segments.P((object)value);
                result = segments;
            }
            return result;
        }


        //TRC.SRC
        private TRC.SRC CalculateLane(YFK K, KJ Z, ZR I, SV U, JH O, ZR F, ZR S) {
            OA bounds = K.WZ();
            double minX = bounds.CK;
            double maxX = bounds.IK;
            double minY = bounds.ZK;
            double maxY = bounds.XK;
            double height = maxY - minY;
            // nodeTop is the top of the group's bounds; each member's offset below it corrects the
            // candidates later.
            UA nodeBounds = PBK.XK(K, Z.QC());
            double nodeTop = nodeBounds.ZK;
            BV selection = K.SK(MAZ.WF);
            // Special case when F contains Z.YZ(): the lane is sized around that single node from
            // its selected incoming and outgoing edges.
            if (F.P(Z.YZ())) {
                AOZ edgeLists = new AOZ(K);
                QR node = Z.YZ();
                SV incoming = edgeLists.J(node);
                SV outgoing = edgeLists.M(node);
                // A node with neither incoming nor outgoing edges falls back to node.EK() and
                // node.WK().
                if ((incoming == null || incoming.Count == 0) && (outgoing == null || outgoing.Count == 0)) {
                    if (incoming == null) {
                        incoming = new SV();
                    }
                    if (outgoing == null) {
                        outgoing = new SV();
                    }
                    incoming.W((UH)node.EK());
                    outgoing.W((UH)node.WK());
                }
                double top = minY;
                bool hasTop = false;
                // top becomes the largest GZ of the M ends of selected incoming edges above minY;
                // with no MAZ.WF selection no edge counts, so hasTop stays false.
                for (TV cursor = incoming.WC(); cursor.M; cursor.G()) {
                    KV inEdge = cursor.XK;
                    if (selection != null && selection.P(inEdge) && K.GZ(inEdge.M) > top) {
                        top = K.GZ(inEdge.M);
                        hasTop = true;
                    }
                }
                double bottom = maxY;
                bool hasBottom = false;
                for (TV cursor = outgoing.WC(); cursor.M; cursor.G()) {
                    KV outEdge = cursor.XK;
                    if (selection != null && selection.P(outEdge) && K.GZ(outEdge.G) < bottom) {
                        bottom = K.GZ(outEdge.G);
                        hasBottom = true;
                    }
                }
                double available;
                VH size = (VH)S.D(node);
                double currentHeight = size.RK;
                // The stored height only grows: with both bounds found it becomes at least bottom
                // minus top, otherwise the size is kept; the new size is written to S and to the
                // graph.
                if (hasTop && hasBottom) {
                    available = bottom - top;
                }
                else {
                    available = currentHeight;
                }
                double newHeight = Math.Max(currentHeight, available);
                VH newSize = new VH(size.VK, newHeight);
                S.R(node, newSize);
                K.FI(node, newSize);
                double y = 0.0;
                BV insets = K.SK(DOZ.U);
                IA inset = SUZ.K(insets.D(node));
                // With both bounds this is the midpoint between top and bottom;
                // e.g. top 100 and bottom 300 give y 200.
                if (hasTop && hasBottom) {
                    y = top + (bottom - top) / 2.0;
                }
                else if (hasTop) {
                    // With only top, the centre sits half a height plus distance and inset.K
                    // beyond it; top 100, height 40, distance 30 and inset.K 5 give 155. With
                    // neither bound, y stays 0.
                    y = top + newSize.RK / 2.0 + this.distance + inset.K;
                }
                else if (hasBottom) {
                    y = bottom - newSize.RK / 2.0 - this.distance - inset.I;
                }
                edgeLists.Q();
                // The lane is three graph widths wide, starting one width before minX, spans
                // newHeight centred on y and has reference point (O.U, y).
                return new TRC.SRC(minX - (maxX - minX), y - newHeight / 2.0, (maxX - minX) * 3.0, newHeight, new JH(O.U, y));
            }
            // General case: members are offset by their distance from nodeTop, and each selected
            // edge yields at most one candidate.
            ZR offsets = K.CZ();
            MV nodes = Z.QC();
            while (nodes.M) {
                QR member = nodes.SK;
                double offset = K.CI(member).O - nodeTop;
                offsets.M(member, offset);
                nodes.G();
            }
            TRC.FRC[] candidates = new TRC.FRC[U.Count];
            int index = 0;
            // index advances for every edge, so edges outside the selection leave a null slot that
            // scoring skips; with no selection all edges count.
            for (TV cursor = U.WC(); cursor.M; cursor.G()) {
                KV edge = cursor.XK;
                if (selection == null || selection.P(edge)) {
                    if (I.P(edge.M)) {
                        double afterSource = K.GZ(edge.M) + K.II(edge.M) / 2.0 + this.distance - offsets.W(edge.G);
                        candidates[index] = new TRC.FRC(afterSource, 0);
                    }
                    // When both ends are in I, the kind-1 candidate replaces the kind-0 one.
                    if (I.P(edge.G)) {
                        double sourceHeight = K.II(edge.M);
                        double beforeTarget = K.GZ(edge.G) - K.II(edge.G) / 2.0 - this.distance - sourceHeight - offsets.W(edge.M);
                        candidates[index] = new TRC.FRC(beforeTarget, 1);
                    }
                }
                index++;
            }
            K.IZ(offsets);
            int bestCount = 0;
            double bestY = 0.0;
            double bestAfter = height;
            double bestBefore = height;
            // Each candidate scores the kind-1 candidates at or after it and the kind-0 candidates
            // at or before it, itself included, and records the nearest gaps; only a strictly
            // higher score wins, so ties keep the earlier one. Kind 0 at 50 and kind 1 at 120 both
            // score 2, so 50 wins with before 0 and after 70.
            for (int i = 0; i < candidates.Length; i++) {
                if (candidates[i] == null) {
                    continue;
                }
                double candidate = candidates[i].K();
                int count = 0;
                double spaceAfter = height;
                double spaceBefore = height;
                for (int j = 0; j < candidates.Length; j++) {
                    TRC.FRC other = candidates[j];
                    if (other == null) {
                        continue;
                    }
                    if (other.K() >= candidate && other.Z() == 1) {
                        double gap = other.K() - candidate;
                        if (gap < spaceAfter) {
                            spaceAfter = gap;
                        }
                        count++;
                    }
                    if (other.K() <= candidate && other.Z() == 0) {
                        double gap = candidate - other.K();
                        if (gap < spaceBefore) {
                            spaceBefore = gap;
                        }
                        count++;
                    }
                }
                if (count > bestCount) {
                    bestCount = count;
                    bestY = candidate;
                    bestBefore = spaceBefore;
                    bestAfter = spaceAfter;
                }
            }
            // bestY is shifted by half the group's YK; with no candidate it starts at 0 and both
            // spaces stay equal to the graph height.
            bestY += nodeBounds.YK / 2.0;
            double x = minX - (maxX - minX);
            double width = (maxX - minX) * 3.0;
            return new TRC.SRC(x, bestY - bestBefore, width, bestBefore + bestAfter, new JH(O.U, bestY));
        }
        /// <summary>
        /// A candidate coordinate with kind bnh (0) or bni (1), as produced in CalculateLane.
        /// </summary>
        internal class FRC {
            public const sbyte bnh = 0;
            public const sbyte bni = 1;
            private double I;
            private sbyte U;

            internal FRC(double K, sbyte Z) {
                this.U = Z;
                this.I = K;
            }

            public virtual sbyte Z() {
                return this.U;
            }

            public virtual void K(sbyte K) {
                this.U = K;
            }

            public virtual double K() {
                return this.I;
            }

            public virtual void K(double K) {
                this.I = K;
            }
        }

        /// <summary>
        /// A lane rectangle plus a reference point, read through K() by TRC.K and WRC.K.
        /// </summary>
        public class SRC : YA {
            private JH bnj;
            public SRC(double K, double Z, double I, double U, JH O) : base(K, Z, I, U) {
                this.bnj = O;
            }

            public virtual JH K() {
                return this.bnj;
            }

            public virtual void K(JH K) {
                this.bnj = K;
            }
        }
    }
}
