/*
 * Converts per-edge shape and bounds measurements and per-owner label sizes into whole counts of
 * V, then runs the base stage. M first walks every edge of awd. For each edge it picks two
 * measurements according to the direction that awc reports, rounds them up, and stores them on the
 * edge and on awc.D of that edge. It then groups the remaining edges by the node that ownerData
 * maps them to, and finds each group's corner nodes with GetCorners. It adds two CGS entries for
 * each owner that has a label size. The group table goes to awd.EC, and base.M runs last.
 */
using System;

namespace A
{
    internal class CHS : A.EHS
    {
        public CHS()
        {
        }

        public override void M()
        {
            A.OBE shapeData = this.awd.RE(A.YYS.bar);
            A.OBE boundsData = this.awd.RE(A.YYS.P);

            // The sizing pass needs at least one of the two maps, while the grouping pass below
            // needs both of its maps.
            if (shapeData != null || boundsData != null)
            {
                A.YBE edgeCursor = this.awd.ZS();
                while (edgeCursor.O)
                {
                    A.ABE edge = edgeCursor.PE;
                    // Edges for which awc.Q returns true are skipped here and also in the grouping
                    // pass.
                    if (!this.awc.Q(edge))
                    {
                        A.MY shape = null;
                        if (shapeData != null)
                            shape = (A.MY)shapeData.Q(edge);

                        A.CJE bounds = null;
                        if (boundsData != null)
                            bounds = (A.CJE)boundsData.Q(edge);

                        if (shape != null || bounds != null)
                        {
                            A.SGS direction = this.awc.SE(edge);
                            double length = 0;
                            double breadth = 0;

                            // Each direction case takes one value from shape and one from bounds,
                            // and a missing object contributes 0. A direction that matches none of
                            // the four cases leaves both values at 0, and those zeros are still
                            // written below.
                            if (A.SGS.bda.P(direction))
                            {
                                length = shape != null ? shape.P : 0;
                                breadth = bounds != null ? bounds.T : 0;
                            }
                            else if (A.SGS.bdb.P(direction))
                            {
                                length = shape != null ? shape.S : 0;
                                breadth = bounds != null ? bounds.L : 0;
                            }
                            else if (A.SGS.bdc.P(direction))
                            {
                                length = bounds != null ? bounds.K : 0;
                                breadth = shape != null ? shape.T : 0;
                            }
                            else if (A.SGS.bdd.P(direction))
                            {
                                length = bounds != null ? bounds.R : 0;
                                breadth = shape != null ? shape.L : 0;
                            }

                            // Rounding up turns a measurement into a whole count of V. For
                            // example, a length of 25 with V of 10 gives Ceiling(2.5) = 3.
                            length = Math.Ceiling(length / this.V);
                            breadth = Math.Ceiling(breadth / this.V);

                            // The same breadth and length are set on both the edge and the edge
                            // that awc.D returns for it.
                            this.awc.R(edge, A.MAC.S(breadth));
                            this.awc.R(this.awc.D(edge), A.MAC.S(breadth));
                            this.awc.T(edge, A.MAC.S(length));
                            this.awc.T(this.awc.D(edge), A.MAC.S(length));
                        }
                    }
                    edgeCursor.G();
                }
            }

            A.OBE labelData = this.awd.RE(A.GIC.R);
            A.OBE ownerData = this.awd.RE(A.YYS.L);

            if (labelData != null && ownerData != null)
            {
                // owners records each owner once, in the order its first edge is met, and it
                // drives the second loop. groups maps each owner to the UBE that collects its
                // edges.
                A.VSE owners = new A.VSE();
                A.IEE groups = this.awd.XS();
                A.YBE edgeCursor = this.awd.ZS();

                while (edgeCursor.O)
                {
                    A.ABE edge = edgeCursor.PE;
                    A.KSE owner = (A.KSE)ownerData.Q(edge);

                    if (!this.awc.Q(edge) && owner != null)
                    {
                        // The first edge seen for an owner creates its group, and later edges are
                        // appended to it.
                        A.UBE group = (A.UBE)groups.Q(owner);
                        if (group == null)
                        {
                            group = new A.UBE(edge);
                            groups.H(owner, group);
                            owners.M(owner);
                        }
                        else
                        {
                            group.M(edge);
                        }
                    }

                    edgeCursor.G();
                }

                A.REE ownerCursor = owners.OS();
                while (ownerCursor.O)
                {
                    A.KSE owner = ownerCursor.RE;
                    A.UBE group = (A.UBE)groups.Q(owner);
                    A.LY sizes = (A.LY)labelData.Q(owner);

                    // Owners with no LY entry in labelData get no CGS entries.
                    if (sizes != null)
                    {
                        // Both label sizes are rounded up to counts of V the same way as the edge
                        // sizes.
                        int horizontalUnits = A.MAC.S(Math.Ceiling(sizes.HE / this.V));
                        int verticalUnits = A.MAC.S(Math.Ceiling(sizes.UE / this.V));
                        A.CHS.Corners corners = this.GetCorners(group);
                        // Both CGS entries use the group's lower-right and upper-left corners and
                        // a value of 1. One carries the horizontal count with bdb, and the other
                        // carries the vertical count with bdc.
                        this.awc.S(new A.CGS(corners.LowerRight, corners.UpperLeft, horizontalUnits, 1, A.SGS.bdb));
                        this.awc.S(new A.CGS(corners.LowerRight, corners.UpperLeft, verticalUnits, 1, A.SGS.bdc));
                    }

                    ownerCursor.G();
                }

                // groups is passed to awd.EC only after every owner has been processed.
                this.awd.EC(groups);
            }

            // base.M runs after both passes, so it sees the sizes and entries added here.
            base.M();
        }

        /// <summary>
        /// Finds corner nodes from the directions of their incident edges. For the node at edge.O
        /// of each edge in the group, it joins the string form of every direction that node.JE
        /// yields, in that order.
        /// </summary>
        private A.CHS.Corners GetCorners(A.UBE group)
        {
            A.CHS.Corners corners = new A.CHS.Corners();

            A.YBE edgeCursor = group.DS();

            while (edgeCursor.O)
            {
                A.ABE edge = edgeCursor.PE;
                A.KSE node = (A.KSE)edge.O;

                string s = string.Empty;

                A.YBE nodeEdges = node.JE();
                while (nodeEdges.O)
                {
                    A.ABE nodeEdge = nodeEdges.PE;
                    A.SGS direction = this.awc.SE(nodeEdge);
                    s += (direction);
                    nodeEdges.G();
                }

                // Each corner accepts two patterns, with the same two characters in either order.
                // Any other string matches nothing, and a later matching node overwrites an
                // earlier one for the same corner.
                if (s.Equals(">^"))
                    corners.UpperRight = node;
                else if (s.Equals(">_"))
                    corners.LowerRight = node;
                else if (s.Equals("<^"))
                    corners.UpperLeft = node;
                else if (s.Equals("<_"))
                    corners.LowerLeft = node;
                else if (s.Equals("^<"))
                    corners.UpperLeft = node;
                else if (s.Equals("^>"))
                    corners.UpperRight = node;
                else if (s.Equals("_<"))
                    corners.LowerLeft = node;
                else if (s.Equals("_>"))
                    corners.LowerRight = node;

                edgeCursor.G();
            }

            // A corner with no matching node stays null in the result.
            return corners;
        }

        /// <summary>
        /// Holds the four corner nodes found by GetCorners. The fields start null and are set only
        /// on a match.
        /// </summary>
        internal class Corners
        {
            internal A.KSE LowerRight;
            internal A.KSE LowerLeft;
            internal A.KSE UpperLeft;
            internal A.KSE UpperRight;

            public Corners()
            {
            }
        }
    }
}
