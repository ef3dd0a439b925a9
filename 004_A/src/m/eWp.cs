/*
 * Computes orthogonal end points and bends for edges kept from the graph and writes them to each
 * edge's path. The constructor keeps the edges whose cursor.M.m is set. r registers every kept
 * edge with the data of its node edge.c, filing its ends into side segments by the turn between
 * source and target side. q(node) walks a node's edges through the same segments, and kX builds
 * the points for every node that has data. Node data is created lazily in nodeData, so r must run
 * before kX; Y drops all references and must come last.
 */
namespace m {
    
    
    /// <summary>
    ///  Calculates the bend coordinates of edges that are attached to the sides of their nodes in a fixed sequence.
    /// </summary>
    internal sealed class eWp {
        
        private TK graph;
        
        private Ws edges;
        
        private TH nodeData;
        
        private av layoutData;
        
        private double minDistance = 20;
        
        private System.Collections.IComparer comparer;
        
        private double time;
        
        /// <summary>
        ///  Creates an instance for the given graph and collects the edges whose bends may be moved. </summary>
        public eWp(TK graph, av layoutData) {
            // The comparer reads side information through this instance's a and b, so graph must
            // be set before any ordering happens.
            comparer = new RGO(this);
            this.layoutData = layoutData;
            this.graph = graph;
            edges = new Ws();
            nodeData = new TO();
            // Only edges whose cursor.M.m is set are kept; f reports whether any were.
            Wm cursor = graph.VA();
            while (cursor.Q) {
                if (cursor.M.m) {
                    edges.K(cursor.M);
                }
                cursor.L();
            }
        }
        
        /// <summary>
        ///  Specifies the minimum distance between the ports, i.e. the minimum bend-length. </summary>
        public void b(double distance) {
            minDistance = distance;
        }
        
        /// <summary>
        ///  Whether there are edges whose bends may be moved. </summary>
        public bool f() {
            return edges.u > 0;
        }
        
        /// <summary>
        /// Applies graph.PB to every kept edge, in the order they were collected.
        /// </summary>
        public void G() {
            eO cell = edges.L;
            while (cell != null) {
                graph.PB((Wv)cell.E);
                cell = cell.m();
            }
        }
        
        /// <summary>
        /// For every kept edge, applies graph.Py and then calls gL on the path returned by
        /// graph.PK.
        /// </summary>
        public void o() {
            eO cell = edges.L;
            while (cell != null) {
                graph.Py((Wv)cell.E);
                graph.PK(cell.E).gL();
                cell = cell.m();
            }
        }
        
        /// <summary>
        ///  Clears all local fields so they can be garbage collected. </summary>
        public void Y() {
            // After this, every method that reads graph, edges or nodeData dereferences null, so
            // this call must come last.
            graph = null;
            edges = null;
            nodeData = null;
            layoutData = null;
        }
        
        /// <summary>
        ///  Retrieves the data stored for the specified node. If no data has been stored for the node so far the bounds of the node are stored and returned. </summary>
        ///  <param name="node">
        ///  The node the data should be retrieved for. </param>
        ///  <returns>
        ///  The data of the specified node. </returns>
        public av.KB a(WC node) {
            // The data is built from graph.PW(node), and the same object is returned on every
            // later call, so the additions made in r accumulate across edges.
            av.KB data = (av.KB)nodeData.Pz(node);
            if (data == null) {
                data = new av.KB(graph.PW(node));
                nodeData.V(node, data);
            }
            return data;
        }
        
        /// <summary>
        ///  Tests if the specified node already contains data. </summary>
        ///  <param name="node">
        ///  The node </param>
        ///  <returns>
        ///  <code>true</code> if data has been stored for the node. </returns>
        public bool b(WC node) {
            // Unlike a(node), this never creates data, which lets kX skip nodes that r never
            // touched.
            return nodeData.Px(node);
        }
        
        public void r() {
            eO cell = edges.L;
            while (cell != null) {
                Wv edge = (Wv)cell.E;
                // Each edge is registered only with the data of edge.c, so only that node lists
                // and routes it.
                av.KB data = a(edge.c);
                data.s.Add(edge);
                xW sourceInfo = a(edge);
                xW targetInfo = b(edge);
                // An end whose G is not set needs a slot in a segment; an end with G set keeps its
                // graph point in kX and is not added here.
                bool sourceFixed = !sourceInfo.G;
                bool targetFixed = !targetInfo.G;
                // sourceSide and targetSide are side numbers that index DeltaX and DeltaY.
                int sourceSide = av.X((sbyte)sourceInfo.x, 2);
                int targetSide = av.X((sbyte)targetInfo.x, 0);
                // turn is the target side minus the source side modulo 4; adding 4 keeps the value
                // non-negative before the mask. Example: source side 3 and target side 0 give (4 +
                // 0 − 3) & 3 = 1; source 0 and target 2 give 2; equal sides give 0.
                int turn = (4 + targetSide - sourceSide) & 3;
                // The source end goes to p for turn 0, r for turns 1 and 2, and Y for turn 3. The
                // target end below uses r and Y the other way round, matching the segments kX
                // reads for each end.
                if (sourceFixed) {
                    switch (turn) {
                        case 0:
                            data.p(sourceSide).x.Add(edge);
                            break;
                        case 1:
                        case 2:
                            data.r(sourceSide).x.Add(edge);
                            break;
                        case 3:
                            data.Y(sourceSide).x.Add(edge);
                            break;
                    }
                }
                if (targetFixed) {
                    switch (turn) {
                        case 0:
                            data.p(targetSide).x.Add(edge);
                            break;
                        case 1:
                        case 2:
                            data.Y(targetSide).x.Add(edge);
                            break;
                        case 3:
                            data.r(targetSide).x.Add(edge);
                            break;
                    }
                }
                // The node's edge list is handed the RGO comparer through cG after each addition;
                // q and kX later walk data.s from its head.
                data.s.cG(comparer);
                cell = cell.m();
            }
        }
        
        /// <summary>
        /// Walks the node's edges in data.s order and calls o() on the same segments kX uses for
        /// each turn, also calling data.FW on the middle side (sourceSide + 1) &amp; 3 for turn 2,
        /// without computing any points.
        /// </summary>
        public void q(WC node) {
            av.KB data = a(node);
            eO cell = data.s.L;
            while (cell != null) {
                Wv edge = (Wv)cell.E;
                xW sourceInfo = a(edge);
                xW targetInfo = b(edge);
                int sourceSide = av.X((sbyte)sourceInfo.x, 2);
                int targetSide = av.X((sbyte)targetInfo.x, 0);
                int turn = (4 + targetSide - sourceSide) & 3;
                switch (turn) {
                    case 3:
                        data.Y(sourceSide).o();
                        data.r(targetSide).o();
                        break;
                    case 2:
                        data.r(sourceSide).o();
                        data.FW((sourceSide + 1) & 3);
                        data.Y(targetSide).o();
                        break;
                    case 1:
                        data.r(sourceSide).o();
                        data.Y(targetSide).o();
                        break;
                    case 0:
                        data.p(sourceSide).o();
                        break;
                }
                cell = cell.m();
            }
        }
        
        /// <summary>
        ///  Calculates the new bend-coordinates for the edges of all nodes that have data.
        /// </summary>
        public void kX() {
            // Only nodes for which a(node) created data during r are processed; all others are
            // passed over.
            WB nodes = graph.VD();
            while (nodes.Q) {
                WC node = nodes.f;
                if (b(node)) {
                    av.KB data = a(node);
                    // The node data is refreshed from the node's current bounds, and data.m() runs
                    // before any segment is queried for this node.
                    data.FW(graph.PW(node));
                    data.m();
                    eB bends = new eB();
                    eO cell = data.s.L;
                    while (cell != null) {
                        Wv edge = (Wv)cell.E;
                        // One bends list is reused for all edges, so it is cleared before the
                        // points of each edge are built.
                        bends.Clear();
                        xW sourceInfo = a(edge);
                        xW targetInfo = b(edge);
                        int sourceSide = av.X((sbyte)sourceInfo.x, 2);
                        int targetSide = av.X((sbyte)targetInfo.x, 0);
                        ex sourcePoint = null;
                        ex targetPoint = null;
                        ex first = null;
                        ex last = null;
                        av.KS segment;
                        double offset;
                        int turn = (4 + targetSide - sourceSide) & 3;
                        // source point
                        if (sourceInfo.G) {
                            // With G set, the end keeps the graph's current point and only one
                            // coordinate is replaced from data.p(side): the x from P on odd sides,
                            // whose DeltaX is non-zero, and the y from O on even sides.
                            sourcePoint = graph.wG(edge);
                            if ((sourceSide & 1) == 1) {
                                sourcePoint = new ex(data.p(sourceSide).P, sourcePoint.w);
                            }
                            else {
                                sourcePoint = new ex(sourcePoint.y, data.p(sourceSide).O);
                            }
                        }
                        else {
                            // Otherwise the point comes from segment.T(segment.r(), 0) on the
                            // segment r filed this end into, and it is written back to the edge
                            // with graph.D.
                            switch (turn) {
                                case 0:
                                    segment = data.p(sourceSide);
                                    sourcePoint = segment.T(segment.r(), 0);
                                    break;
                                case 1:
                                case 2:
                                    segment = data.r(sourceSide);
                                    sourcePoint = segment.T(segment.r(), 0);
                                    break;
                                case 3:
                                    segment = data.Y(sourceSide);
                                    sourcePoint = segment.T(segment.r(), 0);
                                    break;
                            }
                            graph.D(edge, sourcePoint);
                        }
                        // target point
                        if (targetInfo.G) {
                            // The target end follows the same rule, starting from graph.wT and
                            // replacing one coordinate from data.p.
                            targetPoint = graph.wT(edge);
                            if ((targetSide & 1) == 1) {
                                targetPoint = new ex(data.p(targetSide).P, targetPoint.w);
                            }
                            else {
                                targetPoint = new ex(targetPoint.y, data.p(targetSide).O);
                            }
                        }
                        else {
                            // A target end without G uses Y for turns 1 and 2 and r for turn 3,
                            // mirroring the source, and the result is stored with graph.A.
                            switch (turn) {
                                case 0:
                                    segment = data.p(targetSide);
                                    targetPoint = segment.T(segment.r(), 0);
                                    break;
                                case 1:
                                case 2:
                                    segment = data.Y(targetSide);
                                    targetPoint = segment.T(segment.r(), 0);
                                    break;
                                case 3:
                                    segment = data.r(targetSide);
                                    targetPoint = segment.T(segment.r(), 0);
                                    break;
                            }
                            graph.A(edge, targetPoint);
                        }
                        // bends
                        switch (turn) {
                            // Turn 0 puts both ends on the same side. One offset from data.p, also
                            // passed to segment.g, moves both ends by the same amount. Example:
                            // side 0 has step (0, −1), so offset 10 turns source (40, 30) into
                            // (40, 20) and target (70, 30) into (70, 20).
                            case 0:
                                segment = data.p(sourceSide);
                                offset = segment.o();
                                segment.g(offset);
                                first = new ex((sourcePoint.y + (DeltaX[sourceSide] * offset)), (sourcePoint.w + (DeltaY[sourceSide] * offset)));
                                last = new ex((targetPoint.y + (DeltaX[targetSide] * offset)), (targetPoint.w + (DeltaY[targetSide] * offset)));
                                break;
                            // Turn 1: each end moves along its own side's step by its own segment
                            // offset, and one corner joins them. Example: source (100, 50) on side
                            // 1 with offset 10 gives first (110, 50). Target (80, 120) on side 2
                            // with offset 15 gives last (80, 135). The odd source side picks the
                            // corner (110, 135).
                            case 1:
                                segment = data.r(sourceSide);
                                offset = segment.o();
                                first = new ex((sourcePoint.y + (DeltaX[sourceSide] * offset)), (sourcePoint.w + (DeltaY[sourceSide] * offset)));
                                segment = data.Y(targetSide);
                                offset = segment.o();
                                last = new ex((targetPoint.y + (DeltaX[targetSide] * offset)), (targetPoint.w + (DeltaY[targetSide] * offset)));
                                // The corner takes x from the end that moved in x and y from the
                                // end that moved in y, and the parity of sourceSide tells which
                                // end that is.
                                if ((sourceSide & 1) != 0) {
                                    bends.Add(new ex(first.y, last.w));
                                }
                                else {
                                    bends.Add(new ex(last.y, first.w));
                                }
                                break;
                            case 2:
                                // Turn 2, opposite sides: the two end points are joined through
                                // the side (sourceSide + 1) & 3, so source side 3 gives middle
                                // side 0. data.FW(middleSide) supplies the offset used on that
                                // side's segment.
                                int middleSide = (sourceSide + 1) & 3;
                                segment = data.r(sourceSide);
                                offset = segment.o();
                                first = new ex((sourcePoint.y + (DeltaX[sourceSide] * offset)), (sourcePoint.w + (DeltaY[sourceSide] * offset)));
                                segment = data.Y(targetSide);
                                offset = segment.o();
                                last = new ex((targetPoint.y + (DeltaX[targetSide] * offset)), (targetPoint.w + (DeltaY[targetSide] * offset)));
                                av.KS middle = data.Y(middleSide);
                                double middleOffset = data.FW(middleSide);
                                // An odd middle side yields two bends sharing the x from middle.Y,
                                // and an even one yields two bends sharing the y from middle.A.
                                // Each bend keeps the other coordinate of its own end point.
                                if ((middleSide & 1) != 0) {
                                    double middleX = middle.Y(0, middleOffset);
                                    bends.Add(new ex(middleX, first.w));
                                    bends.Add(new ex(middleX, last.w));
                                }
                                else {
                                    double middleY = middle.A(0, middleOffset);
                                    bends.Add(new ex(first.y, middleY));
                                    bends.Add(new ex(last.y, middleY));
                                }
                                break;
                            // Turn 3 builds one corner like turn 1, but the source reads from Y
                            // and the target from r, the segments r filed them in for this turn.
                            case 3:
                                segment = data.Y(sourceSide);
                                offset = segment.o();
                                first = new ex((sourcePoint.y + (DeltaX[sourceSide] * offset)), (sourcePoint.w + (DeltaY[sourceSide] * offset)));
                                segment = data.r(targetSide);
                                offset = segment.o();
                                last = new ex((targetPoint.y + (DeltaX[targetSide] * offset)), (targetPoint.w + (DeltaY[targetSide] * offset)));
                                if ((sourceSide & 1) != 0) {
                                    bends.Add(new ex(first.y, last.w));
                                }
                                else {
                                    bends.Add(new ex(last.y, first.w));
                                }
                                break;
                        }
                        // set new bends for the edge
                        bends.x(first);
                        bends.Y(last);
                        // Every point in bends, first and last included, is handed to the edge's
                        // path through PO in list order.
                        Ds path = graph.PK(edge);
                        eO bendCell = bends.L;
                        while (bendCell != null) {
                            ex point = (ex)bendCell.E;
                            path.PO(point.y, point.w);
                            bendCell = bendCell.m();
                        }
                        cell = cell.m();
                    }
                }
                // next node
                nodes.L();
            }
        }
        
        /// <summary>
        ///  Returns the side information of the source end of the specified edge. If none is set, it is derived from the target end. </summary>
        ///  <param name="edge">
        ///  The edge to determine the information for. </param>
        internal xW a(Wv edge) {
            // The source end's own info is used unless it is missing or its q is set. Otherwise
            // the target end's info is checked for L, K, s and M in that order to choose the xW.s
            // argument. A missing provider or unusable target info gives xW.s((xT)1).
            WH sourceProvider = graph.Pt(xa.m);
            xW info = null;
            if (sourceProvider != null) {
                info = (xW)sourceProvider.U(edge);
            }
            if ((info != null) && !info.q) {
                return info;
            }
            WH targetProvider = graph.Pt(xa.u);
            if (targetProvider == null) {
                return xW.s((xT)1);
            }
            xW opposite = (xW)targetProvider.U(edge);
            if ((opposite == null) || opposite.q) {
                return xW.s((xT)1);
            }
            if (opposite.L) {
                return xW.s((xT)8);
            }
            if (opposite.K) {
                return xW.s((xT)1);
            }
            if (opposite.s) {
                return xW.s((xT)4);
            }
            if (opposite.M) {
                return xW.s((xT)2);
            }
            // If the target info has none of the four flags, the first lookup's result is returned
            // unchanged.
            return info;
        }
        
        /// <summary>
        ///  Returns the side information of the target end of the specified edge. If none is set, it is derived from the source end. </summary>
        ///  <param name="edge">
        ///  The edge to determine the information for. </param>
        internal xW b(Wv edge) {
            // Mirrors the source lookup, except that the fallback when the other end gives nothing
            // usable is xW.s((xT)8).
            WH targetProvider = graph.Pt(xa.u);
            xW info = null;
            if (targetProvider != null) {
                info = (xW)targetProvider.U(edge);
            }
            if ((info != null) && !info.q) {
                return info;
            }
            WH sourceProvider = graph.Pt(xa.m);
            if (sourceProvider == null) {
                return xW.s((xT)8);
            }
            xW opposite = (xW)sourceProvider.U(edge);
            if ((opposite == null) || opposite.q) {
                return xW.s((xT)8);
            }
            if (opposite.L) {
                return xW.s((xT)8);
            }
            if (opposite.K) {
                return xW.s((xT)1);
            }
            if (opposite.s) {
                return xW.s((xT)4);
            }
            if (opposite.M) {
                return xW.s((xT)2);
            }
            return info;
        }
        
        public void a(double time) {
            this.time = time;
        }
        
        /// <summary>
        /// Unit step per side number: side 0 is (0, −1), 1 is (1, 0), 2 is (0, 1) and 3 is (−1, 0).
        /// An offset o moves a point by o times this vector.
        /// </summary>
        private static readonly double[] DeltaX = new double[] {
                0,
                1,
                0,
                -1};
        
        private static readonly double[] DeltaY = new double[] {
                -1,
                0,
                1,
                0};
        
        /// <summary>
        ///  Orders the edges at a common node so that their bend-coordinates can be calculated sequentially.
        /// </summary>
        internal sealed class RGO : System.Collections.IComparer {
            internal int[] q;
            private readonly eWp owner;
            
            public int Compare(object first, object second) {
                Wv firstEdge = (Wv)first;
                Wv secondEdge = (Wv)second;
                xW firstSource = owner.a(firstEdge);
                xW secondSource = owner.a(secondEdge);
                xW firstTarget = owner.b(firstEdge);
                xW secondTarget = owner.b(secondEdge);
                int firstSourceSide = av.X((sbyte)firstSource.x, 2);
                int secondSourceSide = av.X((sbyte)secondSource.x, 2);
                int firstTargetSide = av.X((sbyte)firstTarget.x, 0);
                int secondTargetSide = av.X((sbyte)secondTarget.x, 0);
                int firstTurn = (4 + firstTargetSide - firstSourceSide) & 3;
                int secondTurn = (4 + secondTargetSide - secondSourceSide) & 3;
                // Two turn-2 edges are ordered by the eDJ.ROR.l values of their sides, with the
                // second edge's value passed first to WD.I.
                if ((firstTurn == 2) && (secondTurn == 2)) {
                    return WD.I(eDJ.ROR.l(secondSourceSide, secondTargetSide, 513, '\u0235'), eDJ.ROR.l(firstSourceSide, firstTargetSide, 960, '\u03F4'));
                }
                // All other pairs compare ranks from q, where turns 0, 1 and 3 share rank 0 and
                // turn 2 has rank 1. Equal ranks fall back to the source side numbers. Example:
                // turns 1 and 3 both rank 0, so source sides 2 and 1 decide.
                firstTurn = q[firstTurn];
                secondTurn = q[secondTurn];
                if (firstTurn == secondTurn) {
                    return WD.I(firstSourceSide, secondSourceSide);
                }
                return WD.I(firstTurn, secondTurn);
            }
            
            public RGO(eWp owner) {
                this.owner = owner;
                this.q = new int[] {
                        0,
                        0,
                        1,
                        0};
            }
        }
    }
}
