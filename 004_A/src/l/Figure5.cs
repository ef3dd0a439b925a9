/*
 * Passes each node's size enlarged by grid-aligned per-side extents to the graph, and later passes
 * back the saved size while shifting the node and its edge ends. nMB.m builds an AKd for a node
 * and gives its enlarged size from AKd.g to graph.P. nMB.I then captures each edge's end sides and
 * points, lets each AKd restore its node and move edge ends, and releases its maps, so m must run
 * for the nodes before I. The node map is passed to the graph with key y, and nMR.a8 looks up that
 * key to subtract the same extents when it fits cells to nodes. nMl gives every node zero sizes
 * and offsets, while nMR derives one subdivision count and stores per-node cell sizes and offsets.
 */
using System;

namespace l
{

    internal sealed class nMB
    {
        private pn graph;
        private int gridSize;
        /// <summary>
        /// Per-node AKd records, passed to the graph with key y so nMR.a8 can read the extents.
        /// </summary>
        private DC nodeData;
        private Ds sourceSides;
        private Ds targetSides;
        private Ds sourcePoints;
        private Ds targetPoints;

        /// <summary>
        /// gridSize must be nonzero, since AKd's constructor takes remainders by it.
        /// </summary>
        public nMB(pn graph, int gridSize)
        {
            this.graph = graph;
            this.gridSize = gridSize;
            this.sourceSides = graph.EM();
            this.targetSides = graph.EM();
            this.sourcePoints = graph.EM();
            this.targetPoints = graph.EM();
            this.nodeData = graph.EX();
            // ReleaseMaps later passes the same key y to graph.nb.
            graph.X(y, this.nodeData);
        }

        /// <summary>
        /// Records extents for one node and passes the enlarged size to graph.P. Returns null and
        /// records nothing when nodeData is null.
        /// </summary>
        public AKd m(DH node, double top, double bottom, double left, double right)
        {
            if (this.nodeData == null)
            {
                return null;
            }
            AKd data = new AKd(this, node, top, bottom, left, right);
            this.nodeData.U(node, data);
            // Order matters: AKd's constructor has already read graph.E(node), so the saved size
            // is the one before this enlargement.
            this.graph.P(node, data.g());
            return data;
        }

        /// <summary>
        /// Called at the end of I; hands back all four edge maps, the key y and the node map.
        /// </summary>
        private void ReleaseMaps()
        {
            this.graph.nr(this.sourceSides);
            this.graph.nr(this.targetSides);
            this.graph.nr(this.sourcePoints);
            this.graph.nr(this.targetPoints);
            this.graph.nb(y);
            this.graph.nk(this.nodeData);
        }

        /// <summary>
        /// Classifies the first segment at one end of an edge from its first two path points.
        /// Different first coordinates give O when the coordinate rises and V otherwise; equal
        /// first coordinates give u when the second coordinate rises and H otherwise, including
        /// when both points coincide. Example: (5,0) then (5,8) gives u. The path needs at least
        /// two points.
        /// </summary>
        private nsy GetSide(Dp edge, bool atSource)
        {
            nH path = this.graph.Z(edge);
            // Only the target end calls path.h() before the two reads; the source end reads the
            // path as returned.
            if (!atSource)
            {
                path.h();
            }
            ni first = (ni)path.u();
            ni second = (ni)path.u();
            if (first.a_ != second.a_)
            {
                if (first.a_ < second.a_)
                {
                    return nsy.O;
                }
                return nsy.V;
            }
            if (first.b_ < second.b_)
            {
                return nsy.u;
            }
            return nsy.H;
        }

        /// <summary>
        /// Must run after m has been called for the nodes to adjust. Every edge's sides and end
        /// points are captured before any node is touched, so all saved points come from the same
        /// state.
        /// </summary>
        public void I()
        {
            if (this.nodeData == null)
            {
                return;
            }
            Di edges = this.graph.EC();
            while (edges.r)
            {
                Dp edge = edges.T;
                this.sourceSides.U(edge, GetSide(edge, true));
                this.targetSides.U(edge, GetSide(edge, false));
                this.sourcePoints.U(edge, this.graph.nr(edge));
                this.targetPoints.U(edge, this.graph.nb(edge));
                edges.e();
            }
            DM nodes = this.graph.Eu();
            while (nodes.r)
            {
                DH node = nodes.c;
                // Nodes never passed to m yield null and are left alone.
                AKd data = (AKd)this.nodeData.l(node);
                if (data != null)
                {
                    data.P();
                }
                nodes.e();
            }
            ReleaseMaps();
        }

        /// <summary>
        /// Key for the per-node AKd map; nMR.a8 looks it up through graph.nO.
        /// </summary>
        public static readonly string y = "MIN_DIST_DP_KEY";


        /// <summary>
        /// Holds one node's four grid-aligned extents, stored in the order of the constructor's
        /// top, bottom, left and right parameters, plus the node size read when it was built.
        /// </summary>
        public sealed class AKd
        {
            private DH node;
            private int[] extents;
            private nK size;
            private readonly nMB owner;

            public AKd(nMB owner, DH node, double top, double bottom, double left, double right)
            {
                this.owner = owner;
                this.node = node;
                this.extents = new int[4];
                // Each raw side value becomes an int here; the rest of the constructor only rounds
                // these ints up to the grid.
                int topSize = HQ.u(0, DT.aY(@new.q(top, 619, 629)), 767, 748);
                int bottomSize = HQ.u(0, DT.aY(@new.q(bottom, 880, 878)), 900, 919);
                int leftSize = HQ.u(0, DT.aY(@new.q(left, 887, 873)), 988, 975);
                int rightSize = HQ.u(0, DT.aY(@new.q(right, 361, 375)), 12, 31);
                int grid = owner.gridSize;

                // Pads each side up to the next multiple of grid: with grid 10, 13 gets padding 7
                // and 20 gets 0.
                int topPadding = topSize % grid == 0 ? 0 : grid - topSize % grid;
                int bottomPadding = bottomSize % grid == 0 ? 0 : grid - bottomSize % grid;
                // If top plus bottom spans an odd number of cells, one more cell goes to the side
                // with less padding, top on a tie. Example with grid 10: top 13 and bottom 5 pad
                // by 7 and 5, giving 3 cells; 7 <= 5 fails, so bottom gains 10 and both extents
                // become 20, four cells.
                if ((topSize + topPadding + bottomSize + bottomPadding) / grid % 2 == 1)
                {
                    if (topPadding <= bottomPadding)
                    {
                        topPadding += grid;
                    }
                    else
                    {
                        bottomPadding += grid;
                    }
                }

                int leftPadding = leftSize % grid == 0 ? 0 : grid - leftSize % grid;
                int rightPadding = rightSize % grid == 0 ? 0 : grid - rightSize % grid;
                // Same even-cell rule horizontally, with left winning a tie.
                if ((leftSize + leftPadding + rightSize + rightPadding) / grid % 2 == 1)
                {
                    if (leftPadding <= rightPadding)
                    {
                        leftPadding += grid;
                    }
                    else
                    {
                        rightPadding += grid;
                    }
                }

                this.extents[0] = topSize + topPadding;
                this.extents[1] = bottomSize + bottomPadding;
                this.extents[2] = leftSize + leftPadding;
                this.extents[3] = rightSize + rightPadding;
                // Read before nMB.m passes the enlarged size to graph.P, so this is the size P
                // passes back.
                this.size = owner.graph.E(node);
            }

            /// <summary>
            /// a, h, c and b return the top, bottom, left and right extents, each a multiple of
            /// gridSize.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public int a()
            {
                return extents[0];
            }

            [System.Runtime.CompilerServices.SpecialName]
            public int h()
            {
                return extents[1];
            }

            [System.Runtime.CompilerServices.SpecialName]
            public int c()
            {
                return extents[2];
            }

            [System.Runtime.CompilerServices.SpecialName]
            public int b()
            {
                return extents[3];
            }

            /// <summary>
            /// Adds the top and bottom extents (indices 0 and 1) to graph.t(node) and the left and
            /// right ones (2 and 3) to graph.I(node). Example: 40 and 30 with extents 20, 20, 10,
            /// 10 give nK(60, 70).
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public nK g()
            {
                pn graph = (pn)node.d;
                double width = graph.I(node);
                double height = graph.t(node);
                for (int j = 0; j < extents.Length; j++)
                {
                    if (j == 1 || j == 0)
                    {
                        height += extents[j];
                        continue;
                    }
                    width += extents[j];
                }
                return new nK(width, height);
            }


            /// <summary>
            /// Acts only when some extent is positive. Passes the saved size back to graph.P and a
            /// shifted location to graph.b, then rewrites each edge end from its captured point by
            /// the extent of its side.
            /// </summary>
            public void P()
            {
                if (this.m())
                {
                    ni location = this.owner.graph.J(node);
                    // Shifts by (left, top): location (100, 50) with left 10 and top 20 becomes
                    // (110, 70).
                    ni moved = new ni(location.a_ + c(), location.b_ + a());
                    owner.graph.P(node, size);
                    owner.graph.b(node, moved);
                    Di outEdges = node.WM();
                    while (outEdges.r)
                    {
                        Dp edge = outEdges.T;
                        ni point = (ni)owner.sourcePoints.l(edge);
                        nsy side = (nsy)owner.sourceSides.l(edge);
                        // An end classed H moves by +top in the second coordinate, u by -bottom, V
                        // by +left in the first coordinate and O by -right; an end matching none
                        // is not rewritten.
                        if (side.QB(nsy.H))
                        {
                            owner.graph.o(edge, new ni(point.a_, point.b_ + a()));
                        }
                        else if (side.QB(nsy.u))
                        {
                            owner.graph.o(edge, new ni(point.a_, point.b_ - h()));
                        }
                        else if (side.QB(nsy.V))
                        {
                            owner.graph.o(edge, new ni(point.a_ + c(), point.b_));
                        }
                        else if (side.QB(nsy.O))
                        {
                            owner.graph.o(edge, new ni(point.a_ - b(), point.b_));
                        }
                        outEdges.e();
                    }
                    // Edges from WR use the target-end maps and graph.Y instead, with the same
                    // per-side offsets.
                    Di inEdges = node.WR();
                    while (inEdges.r)
                    {
                        Dp edge = inEdges.T;
                        ni point = (ni)owner.targetPoints.l(edge);
                        nsy side = (nsy)owner.targetSides.l(edge);
                        if (side.QB(nsy.H))
                        {
                            owner.graph.Y(edge, new ni(point.a_, point.b_ + a()));
                        }
                        else if (side.QB(nsy.u))
                        {
                            owner.graph.Y(edge, new ni(point.a_, point.b_ - h()));
                        }
                        else if (side.QB(nsy.V))
                        {
                            owner.graph.Y(edge, new ni(point.a_ + c(), point.b_));
                        }
                        else if (side.QB(nsy.O))
                        {
                            owner.graph.Y(edge, new ni(point.a_ - b(), point.b_));
                        }
                        inEdges.e();
                    }
                }
            }


            /// <summary>
            /// The size saved at construction, not the current one.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public nK d() // returns size of node 
            {
                return size;
            }

            /// <summary>
            /// All-zero extents make P a no-op.
            /// </summary>
            public bool m()
            {
                for (int j = 0; j < extents.Length; j++)
                {
                    // if any of these sides has slack
                    if (extents[j] > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Grid model in which every node gets size and offset 0 and a factor of 1 from bg and bh; aO
    /// and aM answer from grid.Qe, and OM has nothing to release.
    /// </summary>
    internal sealed class nMl : nMg
    {
        private nsC grid;

        [System.Runtime.CompilerServices.SpecialName]
        public bool a9() => true;

        /// <summary>
        /// Only stores the grid; aO and aM read it, so this must run first.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void a8(nsC grid)
        {
            DQ.a(this, "Point Node Model !");

            this.grid = grid;
        }

        public bool aO(DH node)
        {
            return this.grid.Qe(node);
        }

        public int aC(DH node)
        {
            return 0;
        }

        public int aH(DH node)
        {
            return 0;
        }

        public bool aM(DH node)
        {
            return this.grid.Qe(node);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double bg() => 1;

        [System.Runtime.CompilerServices.SpecialName]
        public int bh() => 1;

        public bool OO() => true;

        public int aU(DH node)
        {
            return 0;
        }

        public int aQ(DH node)
        {
            return 0;
        }

        public void OM()
        {
        }
    }

    /// <summary>
    /// Grid model that fits cells to nodes: a8 picks one cell size from baseSize and all included
    /// nodes, then stores per-node sizes and offsets for aC, aH, aU and aQ. Values exist only for
    /// nodes that passed grid.Qe in a8.
    /// </summary>
    internal sealed class nMR : nMg
    {
        private nsC grid;
        private DC included;
        private DC sizes;
        private DC offsets;
        /// <summary>
        /// Number of cells per baseSize, reported by bg.
        /// </summary>
        private int subdivisions;

        private int baseSize;
        public nMR(int baseSize)
        {
            this.baseSize = baseSize;
        }

        /// <summary>
        /// Makes two passes over the nodes. The first lowers cellSize from baseSize to the smallest
        /// step that fits each node's per-side counts from grid.Qa inside its half sizes. The
        /// second stores each node's columns, rows and offsets in the resulting units.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void a8(nsC grid)
        {
            DQ.a(this, "Prescribed size model !");
            this.grid = grid;
            pn graph = (pn)grid.p();
            this.included = graph.EX();
            this.sizes = graph.EX();
            this.offsets = graph.EX();
            double cellSize = this.baseSize;
            // Either map may be absent; distance and the extents then stay 0.
            DD distances = graph.nO(Kl.y);
            DD sizeData = graph.nO((object)nMB.y);

            DM nodes = graph.Eu();
            while (nodes.r)
            {
                DH node = nodes.c;
                if (!grid.Qe(node))
                {
                    // Excluded nodes still get an explicit false, so aO answers for every node.
                    this.included.Q(node, false);
                }
                else
                {
                    this.included.Q(node, true);
                    int[][] ranges = grid.Qa(node);
                    int[] counts = new int[4];
                    // For each side, equal first and third entries are used directly as the count;
                    // otherwise the larger of the two, minus one minus the middle entry, is passed
                    // on. Example: entries 2, 1, 5 give 5 - 0 = 5 before the final call.
                    for (int side = 0; side < 4; side++)
                    {
                        int start = ranges[side][0];
                        int end = ranges[side][2];
                        if (start == end)
                        {
                            counts[side] = start;
                            continue;
                        }
                        int far = start < end ? end : start;
                        counts[side] = HQ.u(0, far - (1 - ranges[side][1]), 315, 296);
                    }

                    int distance = 0;
                    if (distances != null)
                    {
                        distance = distances.R(node);
                    }

                    int top = 0, bottom = 0, left = 0, right = 0;
                    if (sizeData != null)
                    {
                        nMB.AKd data = (nMB.AKd)sizeData.l(node);
                        if (data != null)
                        {
                            top = data.a();
                            bottom = data.h();
                            left = data.c();
                            right = data.b();
                        }
                    }

                    // The larger count of sides 1 and 3 divides the height, the larger of sides 0
                    // and 2 the width.
                    int verticalCount = counts[1] > counts[3] ? counts[1] : counts[3];
                    int horizontalCount = counts[0] > counts[2] ? counts[0] : counts[2];
                    // Half sizes leave out the AKd extents that nMB added to the node.
                    double halfWidth = (graph.I(node) - left - right) / 2d;
                    double halfHeight = (graph.t(node) - top - bottom) / 2d;
                    if (distance > nUj.N(halfWidth, halfHeight, 'Æ', '£'))
                    {
                        distance = DT.aY(nUn.G(nUj.N(halfWidth, halfHeight, 'ʕ', '˰'), 324, 268));
                    }

                    halfWidth -= distance;
                    halfHeight -= distance;

                    // Steps start at int.MaxValue, so a direction with no count never lowers
                    // cellSize.
                    double horizontalStep = 2147483647d;
                    double verticalStep = 2147483647d;
                    if (verticalCount > 0)
                    {
                        verticalStep = halfHeight / verticalCount;
                    }
                    // cellSize is shared across nodes and only decreases. Example: halfHeight 30
                    // with count 4 gives 7.5, below a baseSize of 10.
                    if (verticalStep < cellSize)
                    {
                        cellSize = verticalStep;
                    }
                    if (horizontalCount > 0)
                    {
                        horizontalStep = halfWidth / horizontalCount;
                    }
                    if (horizontalStep < cellSize)
                    {
                        cellSize = horizontalStep;
                    }
                }

                nodes.e();
            }

            // Zero is replaced by 1 so the division by cellSize below stays defined.
            if (cellSize == 0d)
            {
                cellSize = 1d;
            }
            if (cellSize > 1d)
            {
                cellSize = nUn.G(cellSize, 207, 135);
            }
            else
            {
                cellSize = 1d / @new.q(1d / cellSize, 448, 478);
            }
            // subdivisions comes from the ceiling of baseSize / cellSize, then cellSize is reset
            // so whole cells tile baseSize: cellSize 7.5 with baseSize 10 gives ceiling(1.33) = 2
            // and a cell of 5.
            this.subdivisions = DT.aY(System.Math.Ceiling(this.baseSize / cellSize));
            cellSize = (double)this.baseSize / (double)this.subdivisions;

            DM gridNodes = graph.Eu();
            while (gridNodes.r)
            {
                DH node = gridNodes.c;
                if (grid.Qe(node))
                {
                    int distance = 0;
                    if (distances != null)
                    {
                        distance = distances.R(node);
                    }

                    int top = 0, bottom = 0, left = 0, right = 0;
                    if (sizeData != null)
                    {
                        nMB.AKd data = (nMB.AKd)sizeData.l(node);
                        if (data != null)
                        {
                            top = data.a();
                            bottom = data.h();
                            left = data.c();
                            right = data.b();
                        }
                    }

                    // This pass uses full half sizes for columns and rows, each doubled so it is
                    // even.
                    double halfWidth = graph.I(node) / 2d;
                    double halfHeight = graph.t(node) / 2d;
                    int columns = DT.aY(@new.q(halfWidth / this.baseSize, 401, 399)) * 2;
                    int rows = DT.aY(@new.q(halfHeight / this.baseSize, 997, 1019)) * 2;
                    double innerHalfWidth = (2d * halfWidth - left - right) / 2d;
                    double innerHalfHeight = (2d * halfHeight - top - bottom) / 2d;
                    if (distance > nUj.N(innerHalfWidth, innerHalfHeight, '§', 'Â'))
                    {
                        distance = DT.aY(nUn.G(nUj.N(innerHalfWidth, innerHalfHeight, 'Ǭ', 'Ɖ'), 779, 835));
                    }

                    // Half the node's span in cells, columns * subdivisions / 2 (exact since
                    // columns is even), minus the cells covering halfWidth - distance. Example:
                    // columns 4 and subdivisions 2 give 4 for the first term.
                    int columnOffset = DT.aY(columns * this.subdivisions / 2 - nUn.G((halfWidth - distance) / cellSize, 948, 1020));
                    int rowOffset = DT.aY(rows * this.subdivisions / 2 - nUn.G((halfHeight - distance) / cellSize, 30, 86));
                    // Stored as (column, row): aU and aC read l, aQ and aH read F.
                    this.offsets.U(node, new nMX(columnOffset, rowOffset));
                    this.sizes.U(node, new nMX(columns, rows));
                }

                gridNodes.e();
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool a9() => false;

        /// <summary>
        /// Only nodes with aO true have offsets and sizes stored.
        /// </summary>
        public int aU(DH node)
        {
            nMX offset = (nMX)this.offsets.l(node);
            return offset.l;
        }

        public int aQ(DH node)
        {
            nMX offset = (nMX)this.offsets.l(node);
            return offset.F;
        }

        public bool aO(DH node)
        {
            return this.included.K(node);
        }

        public int aC(DH node)
        {
            nMX size = (nMX)this.sizes.l(node);
            return size.l;
        }

        public int aH(DH node)
        {
            nMX size = (nMX)this.sizes.l(node);
            return size.F;
        }

        /// <summary>
        /// Same answer as aO.
        /// </summary>
        public bool aM(DH node)
        {
            return this.aO(node);
        }

        /// <summary>
        /// Cells per baseSize from a8, as a double.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public double bg() => subdivisions;

        [System.Runtime.CompilerServices.SpecialName]
        public int bh() => 1;

        public bool OO() => true;

        /// <summary>
        /// Releases the three maps made in a8 through the graph's nk, as nMB does with its node
        /// map.
        /// </summary>
        public void OM()
        {
            this.grid.p().nk(this.included);
            this.grid.p().nk(this.sizes);
            this.grid.p().nk(this.offsets);
        }

        /// <summary>
        /// Runs a state switch starting at 2, which falls to default, resets round and moves to
        /// state 0. State 0 picks its next state from entries of the two char arrays, depending on
        /// whether ((salt ^ seed) - 40) ^ round is zero. State 6 passes key, cast to string, with
        /// type to context.SetSavedLicenseKey and then continues as state 1.
        /// </summary>
        internal static void I<TType, TContext, TKey>(TContext context, TType type, TKey key, int seed, short salt)
            where TType : System.Type
            where TContext : System.ComponentModel.LicenseContext
            where TKey : class
        {
            int round = 0;
            int check = 0;
            char[] primary = Cs.rX;
            char[] secondary = iz.X;
            byte[] table = pw.qg.rQ;
            int state = 2;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        if (((salt ^ seed) - 40 ^ round) == 0)
                        {
                            state = secondary[245] - 30219;
                        }
                        else
                        {
                            state = primary[70] - 32314;
                        }
                        break;
                    case 6:
                        context.SetSavedLicenseKey(type, (string)(object)key);
                        goto case 1;
                    case 1:
                    case 3:
                        round++;
                        // salt * salt + salt equals salt * (salt + 1), a product of consecutive
                        // integers, so it is even and fits in int for any short; case 5 then moves
                        // to state 4, which returns.
                        check = salt * salt;
                        check = salt + check;
                        state = 5;
                        break;
                    case 5:
                        state = check % 2 != 0 ? table[74] / 3 : 4;
                        break;
                    case 7:
                        state = 1;
                        break;
                    case 4:
                        return;
                    default:
                        round = 0;
                        state = 0;
                        break;
                }
            }
        }
    }
}
