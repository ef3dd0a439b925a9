/*
 * Adds grid-aligned margins around nodes, then moves nodes and edge ends to make room for them. j
 * builds a jiP for a node and stores it in marginMap, which is published on the graph under N
 * where Gle reads it. j then sets the node's value through graph.k to the enlarged size from
 * jiP.g. G must follow all j calls. It records each edge's end directions and end points, then
 * runs jiP.B on every node that has margins. Finally it releases all four edge maps, the margin
 * map and the key.
 */
namespace p {
    internal sealed class Glk {
        /// <summary>
        /// Key under which marginMap is registered with graph.I in the constructor and removed with
        /// graph.UQ when the maps are released.
        /// </summary>
        public static readonly string N = "MIN_DIST_DP_KEY";
        
        private WO graph;
        private int gridSize;
        private WQ marginMap;
        /// <summary>
        /// Filled for every edge in G before any node moves, so B works from the end points as they
        /// were before shifting.
        /// </summary>
        private WV sourceDirections;
        private WV targetDirections;
        private WV sourcePoints;
        private WV targetPoints;
        
        
        public sealed class jiP {
            private Wc node;
            private int[] margins;
            private Gj center;
            private readonly Glk owner;
            
            public jiP(Glk owner, Wc node, double top, double bottom, double left, double right) {
                this.owner = owner;
                this.node = node;
                margins = new int[4];
                int topMargin = Xd.F(0, We.Wj(RG.V(top, 27, 45)), ',', '\u000E');
                int bottomMargin = Xd.F(0, We.Wj(RG.V(bottom, 660, 674)), '̝', '̿');
                int leftMargin = Xd.F(0, We.Wj(RG.V(left, 557, 539)), '˸', '˚');
                int rightMargin = Xd.F(0, We.Wj(RG.V(right, 429, 411)), '̒', '̰');
                // Each margin is padded up to the next multiple of gridSize, and a margin already
                // on the grid gets no pad. A zero gridSize makes the modulo throw
                // DivideByZeroException.
                int topPad;
                if (topMargin % owner.gridSize == 0) {
                    topPad = 0;
                } else {
                    topPad = owner.gridSize - topMargin % owner.gridSize;
                }
                int leftPad;
                if (leftMargin % owner.gridSize == 0) {
                    leftPad = 0;
                } else {
                    leftPad = owner.gridSize - leftMargin % owner.gridSize;
                }
                int rightPad;
                if (rightMargin % owner.gridSize == 0) {
                    rightPad = 0;
                } else {
                    rightPad = owner.gridSize - rightMargin % owner.gridSize;
                }
                int bottomPad;
                if (bottomMargin % owner.gridSize == 0) {
                    bottomPad = 0;
                } else {
                    bottomPad = owner.gridSize - bottomMargin % owner.gridSize;
                }
                // The top-plus-bottom total is made an even number of grid units by adding one
                // unit to the smaller pad, or to the top on a tie. Example with gridSize 10, top
                // 12 and bottom 5: the pads are 8 and 5, the total 30 is 3 units, so the bottom
                // pad becomes 15 and both margins become 20.
                if ((topMargin + topPad + bottomMargin + bottomPad) / owner.gridSize % 2 == 1) {
                    if (topPad <= bottomPad) {
                        topPad += owner.gridSize;
                    } else {
                        bottomPad += owner.gridSize;
                    }
                }
                // The same parity rule applies across left and right, with the left side taking
                // the extra unit on a tie.
                if ((leftMargin + leftPad + rightMargin + rightPad) / owner.gridSize % 2 == 1) {
                    if (leftPad <= rightPad) {
                        leftPad += owner.gridSize;
                    } else {
                        rightPad += owner.gridSize;
                    }
                }
                margins[0] = topMargin + topPad;
                margins[1] = bottomMargin + bottomPad;
                margins[2] = leftMargin + leftPad;
                margins[3] = rightMargin + rightPad;
                // Read once here and written back by B, undoing the enlarged value that Glk.j sets
                // through graph.k.
                center = owner.graph.D(node);
            }
            
            public int a() {
                return margins[0];
            }
            
            public int h() {
                return margins[1];
            }
            
            public int c() {
                return margins[2];
            }
            
            public int b() {
                return margins[3];
            }
            
            /// <summary>
            /// Adds the top and bottom margins to graph.u and the left and right margins to
            /// graph.h; indexes 2 and 3 both fall through to width.
            /// </summary>
            public Gj g() {
                WO graph = (WO) node.t;
                double width = graph.h(node);
                double height = graph.u(node);
                for (int index = 0; index < margins.Length; index++) {
                    if (index == 0) {
                        height += margins[index];
                        continue;
                    }
                    if (index == 1) {
                        height += margins[index];
                        continue;
                    }
                    width += margins[index];
                }
                return new Gj(width, height);
            }
            
            /// <summary>
            /// Does nothing when E finds no positive margin. Otherwise B restores the saved value,
            /// then moves the node's corner by the left margin on t and the top margin on x. It
            /// then rewrites each edge end from the point saved in G.
            /// </summary>
            public void B() {
                if (E()) {
                    GQ corner = owner.graph.c(node);
                    GQ shifted = new GQ(corner.t + c(), corner.x + a());
                    owner.graph.k(node, center);
                    owner.graph.y(node, shifted);
                    WG outEdges = node.wk();
                    for (; ((GA) outEdges).e; outEdges.V()) {
                        GZ edge = outEdges.e;
                        GQ point = (GQ) owner.sourcePoints.g(edge);
                        Gkf direction = (Gkf) owner.sourceDirections.g(edge);
                        // k adds the top margin to x, A subtracts the bottom margin, q adds the
                        // left margin to t and cia subtracts the right margin; any other direction
                        // leaves the end untouched.
                        if (direction.Yp(Gkf.k)) {
                            owner.graph.t(edge, new GQ(point.t, point.x + a()));
                        } else if (direction.Yp(Gkf.A)) {
                            owner.graph.t(edge, new GQ(point.t, point.x - h()));
                        } else if (direction.Yp(Gkf.q)) {
                            owner.graph.t(edge, new GQ(point.t + c(), point.x));
                        } else if (direction.Yp(Gkf.cia)) {
                            owner.graph.t(edge, new GQ(point.t - b(), point.x));
                        }
                    }
                    // Target ends follow the same mapping through graph.A, using the point and
                    // direction stored for the edge's target end.
                    WG inEdges = node.o();
                    for (; ((GA) inEdges).e; inEdges.V()) {
                        GZ edge = inEdges.e;
                        GQ point = (GQ) owner.targetPoints.g(edge);
                        Gkf direction = (Gkf) owner.targetDirections.g(edge);
                        if (direction.Yp(Gkf.k)) {
                            owner.graph.A(edge, new GQ(point.t, point.x + a()));
                        } else if (direction.Yp(Gkf.A)) {
                            owner.graph.A(edge, new GQ(point.t, point.x - h()));
                        } else if (direction.Yp(Gkf.q)) {
                            owner.graph.A(edge, new GQ(point.t + c(), point.x));
                        } else if (direction.Yp(Gkf.cia)) {
                            owner.graph.A(edge, new GQ(point.t - b(), point.x));
                        }
                    }
                }
            }
            
            public Gj d() {
                return center;
            }
            
            public bool E() {
                for (int index = 0; index < margins.Length; index++) {
                    if (margins[index] > 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        
        
        public Glk(WO graph, int gridSize) {
            this.graph = graph;
            this.gridSize = gridSize;
            sourceDirections = graph.UV();
            targetDirections = graph.UV();
            sourcePoints = graph.UV();
            targetPoints = graph.UV();
            marginMap = graph.Uk();
            graph.I(N, marginMap);
        }
        
        /// <summary>
        /// Returns null without storing anything when marginMap is null.
        /// </summary>
        public Glk.jiP j(Wc node, double top, double bottom, double left, double right) {
            if (marginMap == null) {
                return null;
            }
            Glk.jiP margins = new Glk.jiP(this, node, top, bottom, left, right);
            marginMap.V(node, margins);
            graph.k(node, margins.g());
            return margins;
        }
        
        private void ReleaseMaps() {
            graph.UY(sourceDirections);
            graph.UY(targetDirections);
            graph.UY(sourcePoints);
            graph.UY(targetPoints);
            graph.UQ(N);
            graph.Uj(marginMap);
        }
        
        /// <summary>
        /// Compares the first two points of the edge's list for the source end, or the two read
        /// after points.H() for the target end. Equal t values give A when the first x is smaller
        /// and k otherwise, including equal x. Unequal t values give cia when the first t is
        /// smaller, else q.
        /// </summary>
        private Gkf GetDirection(GZ edge, bool atSource) {
            Gd points = graph.A(edge);
            if (atSource) {
                GQ first = (GQ) points.w();
                GQ second = (GQ) points.w();
                if (first.t == second.t) {
                    if (first.x < second.x) {
                        return Gkf.A;
                    }
                    return Gkf.k;
                }
                if (first.t < second.t) {
                    return Gkf.cia;
                }
                return Gkf.q;
            }
            points.H();
            GQ last = (GQ) points.w();
            GQ previous = (GQ) points.w();
            if (last.t == previous.t) {
                if (last.x < previous.x) {
                    return Gkf.A;
                }
                return Gkf.k;
            }
            if (last.t < previous.t) {
                return Gkf.cia;
            }
            return Gkf.q;
        }
        
        /// <summary>
        /// Does nothing when marginMap is null. Every edge's directions and points are saved before
        /// any B call, because B moves nodes and then rebuilds the ends from these saved values.
        /// </summary>
        public void G() {
            if (marginMap != null) {
                WG edges = graph.Ue();
                for (; ((GA) edges).e; edges.V()) {
                    GZ edge = edges.e;
                    sourceDirections.V(edge, GetDirection(edge, true));
                    targetDirections.V(edge, GetDirection(edge, false));
                    sourcePoints.V(edge, graph.fW(edge));
                    targetPoints.V(edge, graph.fS(edge));
                }
                {
                    Wu nodes = graph.Ug();
                    for (; nodes.e; nodes.V()) {
                        Wc node = nodes.h;
                        Glk.jiP margins = (Glk.jiP) marginMap.g(node);
                        if (margins == null) {
                            continue;
                        }
                        margins.B();
                    }
                }
                // Runs last, after every node has been shifted, since B reads the direction and
                // point maps that this frees.
                ReleaseMaps();
            }
        }
    }
}
