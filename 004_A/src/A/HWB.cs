/*
 * Converts per-edge box and margin values, and per-group sizes, into whole-unit settings on awc
 * before base.K runs. Each edge for which awc.F is false gets two values chosen by its direction.
 * Those values are scaled by H and written to both the edge and awc.O(edge). Edges are then
 * bucketed by their groupMap entry. Every group with a size gets two HQB entries spanning corner
 * nodes found by FindCorners, and the temporary map is released through awd.MM.
 */
using Y;
using System;
using A;
using I;
using MC;
namespace A {
    class HWB : RWB {
        public override void K() {
            GCC boxMap = awd.LC(MJB.bar);
            GCC marginMap = awd.LC(MJB.M);
            // Either map alone is enough; a missing one only zeroes its side of each pair below.
            if (boxMap != null || marginMap != null) {
                VGC edges = awd.KB();
                while (edges.J) {
                    KGC edge = edges.EC;
                    if (!awc.F(edge)) {
                        TZ box = null;
                        if (boxMap != null) {
                            box = (TZ)boxMap.F(edge);
                        }
                        LNC margin = null;
                        if (marginMap != null) {
                            margin = (LNC)marginMap.F(edge);
                        }

                        if (box != null || margin != null) {
                            LQB direction = awc.YC(edge);
                            double before = 0;
                            double after = 0;
                            // For bda and bdb the box value supplies before and the margin value
                            // supplies after; for bdc and bdd the roles swap. A direction matching
                            // none of the four leaves both at zero.
                            if (LQB.bda.M(direction)) {
                                before = box != null ? box.M : 0;
                                after = margin != null ? margin.P : 0;
                            }
                            else if (LQB.bdb.M(direction)) {
                                before = box != null ? box.G : 0;
                                after = margin != null ? margin.I : 0;
                            }
                            else if (LQB.bdc.M(direction)) {
                                before = margin != null ? margin.R : 0;
                                after = box != null ? box.P : 0;
                            }
                            else if (LQB.bdd.M(direction)) {
                                before = margin != null ? margin.U : 0;
                                after = box != null ? box.I : 0;
                            }

                            // Values become counts of H rounded up, so a partial unit still takes
                            // a whole one: with H = 5, before = 7 gives ceiling(1.4) = 2.
                            before = System.Math.Ceiling(before / H);
                            after = System.Math.Ceiling(after / H);
                            awc.U(edge, VSM.G(after));
                            awc.U(awc.O(edge), VSM.G(after));
                            awc.P(edge, VSM.G(before));
                            awc.P(awc.O(edge), VSM.G(before));
                        }
                    }

                    edges.Q();
                }
            }

            GCC sizeMap = awd.LC(PFM.U);
            GCC groupMap = awd.LC(MJB.I);
            if (sizeMap != null && groupMap != null) {
                ABC groups = new ABC();
                OCC groupEdges = awd.CM();
                VGC allEdges = awd.KB();
                while (allEdges.J) {
                    KGC edge = allEdges.EC;
                    DBC group = (DBC)groupMap.F(edge);
                    // The first edge of a group creates its XGC and records the group, so groups
                    // holds each group once, in first-seen order.
                    if (!awc.F(edge) && group != null) {
                        XGC groupList = (XGC)groupEdges.F(group);
                        if (groupList == null) {
                            groupList = new XGC(edge);
                            groupEdges.T(group, groupList);
                            groups.K(group);
                        }
                        else {
                            groupList.K(edge);
                        }
                    }

                    allEdges.Q();
                }

                SCC groupCursor = groups.XB();
                while (groupCursor.J) {
                    DBC group = groupCursor.LC;
                    XGC groupList = (XGC)groupEdges.F(group);
                    LZ size = (LZ)sizeMap.F(group);
                    if (size != null) {
                        // ZC and JC are scaled the same way as the edge values, e.g. ZC = 12 with
                        // H = 5 gives 3.
                        int first = VSM.G(System.Math.Ceiling(size.ZC / H));
                        int second = VSM.G(System.Math.Ceiling(size.JC / H));
                        LWB corners = FindCorners(groupList);
                        // Both entries span corners.G to corners.I; only the scaled size and the
                        // direction differ.
                        awc.G(new HQB(corners.G, corners.I, first, 1, LQB.bdb));
                        awc.G(new HQB(corners.G, corners.I, second, 1, LQB.bdc));
                    }

                    groupCursor.Q();
                }

                awd.MM(groupEdges);
            }

            base.K();
        }

        /// <summary>
        /// Classifies the J node of every listed edge by the directions of all edges from
        /// node.TC(), concatenated in iteration order. A node matches only when that text equals
        /// one of the eight patterns, and either order counts, e.g. "&gt;_" or "_&gt;" give G. A
        /// later matching node overwrites an earlier one, and slots with no match stay null.
        /// </summary>
        private HWB.LWB FindCorners(XGC edges) {
            HWB.LWB corners = new HWB.LWB();
            VGC cursor = edges.WB();
            while (cursor.J) {
                KGC edge = cursor.EC;
                DBC node = edge.J;
                string pattern = string.Empty;
                VGC nodeEdges = node.TC();
                while (nodeEdges.J) {
                    pattern = pattern + awc.YC(nodeEdges.EC);
                    nodeEdges.Q();
                }

                if (pattern.Equals(">_") || pattern.Equals("_>")) {
                    corners.G = node;
                }
                else if (pattern.Equals("<_") || pattern.Equals("_<")) {
                    corners.M = node;
                }
                else if (pattern.Equals(">^") || pattern.Equals("^>")) {
                    corners.P = node;
                }
                else if (pattern.Equals("<^") || pattern.Equals("^<")) {
                    corners.I = node;
                }

                cursor.Q();
            }

            return corners;
        }

        /// <summary>
        /// Holds the four nodes FindCorners sorts by pattern; K reads G and I.
        /// </summary>
        internal class LWB {
            public LWB() {
            }

            internal DBC G;

            internal DBC M;

            internal DBC I;

            internal DBC P;
        }
    }
}
