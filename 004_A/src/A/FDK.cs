/*
 * Draws parallel edges as a bundle around a core layouter. Before the core runs, each group of
 * edges between the same pair of nodes (in either direction, and limited by the optional scope
 * provider) is reduced to one master edge, and the rest are hidden. After the core runs, the
 * hidden edges are shown again and routed alongside their master. NJ maps each master to its
 * hidden parallels, and RJ holds the hidden edges until RestoreEdges shows them. GW fills both,
 * and HW reads NJ. Spacing is capped by AW and, when ZW is set, shrunk to fit the node sides;
 * PlacePorts then lines up the bundle ends.
 */
using System;
using System.Collections;
namespace A {
    public class FDK:AT {
        /// <summary>
        /// Tolerance used for the near-zero path test and for the point-in-box test.
        /// </summary>
        private const double Epsilon = 0.001;
        protected XL RJ;
        /// <summary>
        /// Master edge to a list of its parallel edges. It exists only during NX or ZX and is
        /// released at the end of each.
        /// </summary>
        public FL NJ;
        private double maxLineDistance;
        /// <summary>
        /// When true, self-loops are grouped too. When false, GW leaves them out.
        /// </summary>
        internal bool J;
        private bool joinEnds;
        public FDK(BQ coreLayouter):this() {
            OB = coreLayouter;
        }
        private double joinDistance = 20.0;
        private double joinRatio = 0.1;
        private bool directedMode = true;
        private bool adaptDistance = true;
        public FDK() {
            RJ = new XL();
            maxLineDistance = 10.0;
        }
        /// <summary>
        /// Key of an optional provider. When present, only edges it marks true are grouped.
        /// </summary>
        public static readonly System.Object PN = "y.layout.ParallelEdgeLayouter.SCOPE_DPKEY";
        /// <summary>
        /// Key of an optional provider marking edges that should become masters. GW sorts marked
        /// edges first.
        /// </summary>
        public static readonly System.Object KJ = "y.layout.ParallelEdgeLayouter.MASTER_EDGE_DPKEY";
        public virtual bool JW {
            set {
                J = value;
            }
            get {
                return J;
            }
        }
        public virtual bool ZW {
            set {
                adaptDistance = value;
            }
            get {
                return adaptDistance;
            }
        }
        public virtual double AW {
            set {
                maxLineDistance = value;
            }
            get {
                return maxLineDistance;
            }
        }
        /// <summary>
        /// The order matters. Grouping hides the parallels before the core run through AO. They
        /// must be shown again by RestoreEdges before HW can route them.
        /// </summary>
        public override void NX(EGK graph) {
            NJ = graph.RN();
            this.GW(graph);
            AO(graph);
            ZP.KK(graph).Q();
            RestoreEdges(graph);
            HW(graph, NJ);
            graph.JN(NJ);
        }
        /// <summary>
        /// Applies the same grouping, so the core layouter's check sees the reduced graph. The
        /// edges are restored before the result is returned.
        /// </summary>
        public override bool ZX(EGK graph) {
            if (OB == null) {
                return true;
            } else {
                NJ = graph.RN();
                this.GW(graph);
                bool result = ZO(graph);
                RestoreEdges(graph);
                graph.JN(NJ);
                return result;
            }
        }
        /// <summary>
        /// True for a path of two points, that is one segment, shorter than Epsilon.
        /// </summary>
        private static bool IsDegenerate(VU path) {
            return path.F() == 2 && path.P(0).ZK() < Epsilon;
        }
        /// <summary>
        /// For each master, chooses a spacing and routes its parallels with TBK.TK. The cases are a
        /// degenerate path, a fixed spacing, a self-loop, the BJ(edge).V case and the bent-path
        /// case. The last two also move the ports onto one line per node end.
        /// </summary>
        protected virtual void HW(EGK graph, FL parallelEdgeMap) {
            BL edges = graph.FR();
            for (; edges.Q; edges.V()) {
                RL edge = edges.ZK;
                if (parallelEdgeMap.F(edge) == null) {
                    continue;
                }
                XL parallelEdges = (XL)parallelEdgeMap.F(edge);
                double distance = maxLineDistance;
                VU path = GetPath(edge, graph);
                if (IsDegenerate(path)) {
                    for (BL parallel = parallelEdges.PR(); parallel.Q; parallel.V()) {
                        TBK.V(graph, parallel.ZK);
                    }
                } else if (!adaptDistance || joinEnds) {
                    if (edge.EK) {
                        TBK.TK(graph, edge, parallelEdges, System.Math.Floor(distance), directedMode, false, joinDistance, joinRatio);
                    } else {
                        TBK.TK(graph, edge, parallelEdges, System.Math.Floor(distance), directedMode, joinEnds, joinDistance, joinRatio);
                    }
                } else if (edge.EK) {
                    // The master counts too. A 30 by 40 node with 2 parallels gives 3 edges, 30 *
                    // 0.5 / 4 = 3.75, then Math.Min with 10, and Floor gives 3.
                    int edgeCount = parallelEdges.Count + 1;
                    WU nodeBox = graph.ZJ(edge.Q);
                    double loopDistance = System.Math.Min(nodeBox.LK, nodeBox.MK) * 0.5 / (edgeCount + 1);
                    TBK.TK(graph, edge, parallelEdges, System.Math.Floor(System.Math.Min(loopDistance, maxLineDistance)), directedMode, false, joinDistance, joinRatio);
                } else if (graph.BJ(edge).V) {
                    EF direction = new EF(graph.MJ(edge), graph.YJ(edge));
                    WU sourceBox = graph.ZJ(edge.Q);
                    AL sides = FDK.GetSides(sourceBox, direction);
                    WU targetBox = graph.ZJ(edge.V);
                    sides.KR(FDK.GetSides(targetBox, direction));
                    sides.ER();
                    // Each GetSides call adds two lines. After sorting the four by intercept,
                    // entries 1 and 2 are the two middle ones, and the spacing is measured from
                    // the edge line to the nearer of them.
                    FDK.Line first = (FDK.Line)sides.ZR(1);
                    FDK.Line second = (FDK.Line)sides.ZR(2);
                    FDK.Line edgeLine = new FDK.Line(graph.MJ(edge), direction);
                    // With distances 20 and 30 and 3 parallels, the spacing is 2 * 20 / 5 = 8,
                    // then Math.Min with 10, and Floor gives 8.
                    double spacing = 2.0 * System.Math.Min(FDK.Distance(first, edgeLine, direction), FDK.Distance(second, edgeLine, direction)) / (parallelEdges.Count + 2);
                    TBK.TK(graph, edge, parallelEdges, System.Math.Floor(System.Math.Min(spacing, distance)), directedMode, joinEnds, joinDistance, joinRatio);
                    this.PlacePorts(parallelEdges, edge.Q, graph.MJ(edge), first, second, graph);
                    this.PlacePorts(parallelEdges, edge.V, graph.YJ(edge), first, second, graph);
                } else {
                    EF direction = path.P(0).GK();
                    WU sourceBox = graph.ZJ(edge.Q);
                    AL sourceSides = FDK.GetSides(sourceBox, direction);
                    FDK.Line sourceLine = new FDK.Line(graph.MJ(edge), direction);
                    double spacing = 2.0 * System.Math.Min(FDK.Distance((FDK.Line)sourceSides.W, sourceLine, direction), FDK.Distance((FDK.Line)sourceSides.NK, sourceLine, direction)) / (parallelEdges.Count + 2);
                    // The segment at index F() - 2 is the last one, because F() counts path
                    // points.
                    direction = path.P(path.F() - 2).GK();
                    WU targetBox = graph.ZJ(edge.V);
                    AL targetSides = FDK.GetSides(targetBox, direction);
                    // On the target side, the width between its two side lines is divided
                    // directly, without doubling.
                    spacing = System.Math.Min(spacing, FDK.Distance((FDK.Line)targetSides.W, (FDK.Line)targetSides.NK, direction) / (parallelEdges.Count + 2));
                    TBK.TK(graph, edge, parallelEdges, System.Math.Floor(System.Math.Min(spacing, distance)), directedMode, joinEnds, joinDistance, joinRatio);
                    this.PlacePorts(parallelEdges, edge.Q, graph.MJ(edge), (FDK.Line)sourceSides.W, (FDK.Line)sourceSides.NK, graph);
                    this.PlacePorts(parallelEdges, edge.V, graph.YJ(edge), (FDK.Line)targetSides.W, (FDK.Line)targetSides.NK, graph);
                }
            }
        }
        private static VU GetPath(RL edge, EGK graph) {
            return new VU((HL)TBK.G(graph.SJ(edge)));
        }
        /// <summary>
        /// Moves each parallel edge's end at the node onto one straight line through the reference
        /// point, which is either horizontal or vertical.
        /// </summary>
        private void PlacePorts(XL edges, WM node, MU point, FDK.Line first, FDK.Line second, EGK graph) {
            WU box = graph.ZJ(node);
            MU origin = box.HK(point) == false?point:graph.VN(node);
            FDK.Line horizontal = new FDK.Line(origin, new EF(1.0, 0.0));
            FDK.Line vertical = new FDK.Line(origin, new EF(0.0, 1.0));
            bool useHorizontal = this.PreferHorizontal(box, vertical, horizontal, first, second);
            for (BL it = edges.PR(); it.Q; it.V()) {
                RL edge = it.ZK;
                bool atSource = edge.Q == node;
                VU path = FDK.GetPath(edge, graph);
                IU segment;
                if (atSource == true) {
                    segment = path.P(0);
                } else {
                    segment = path.P(path.F() - 2);
                }
                FDK.Line segmentLine = new FDK.Line(segment);
                MU port = useHorizontal?FDK.Line.Intersect(horizontal, segmentLine):FDK.Line.Intersect(vertical, segmentLine);
                // A segment parallel to the chosen line has no crossing. This stops port placement
                // for the remaining edges as well.
                if (port == null) {
                    return;
                }
                if (atSource) {
                    graph.QJ(edge, port);
                } else {
                    graph.VJ(edge, port);
                }
            }
        }
        /// <summary>
        /// Picks the axis whose crossings with both bounding lines fall inside the box, testing
        /// vertical first. If neither fits, it picks the axis whose two crossings are closer
        /// together. An axis parallel to the first line forces the other axis.
        /// </summary>
        private bool PreferHorizontal(WU box, FDK.Line vertical, FDK.Line horizontal, FDK.Line first, FDK.Line second) {
            MU verticalFirst = FDK.Line.Intersect(vertical, first);
            if (verticalFirst == null) {
                return true;
            }
            MU verticalSecond = FDK.Line.Intersect(vertical, second);
            if (FDK.Contains(box, verticalFirst) && FDK.Contains(box, verticalSecond)) {
                return false;
            }
            MU horizontalFirst = FDK.Line.Intersect(horizontal, first);
            if (horizontalFirst == null) {
                return false;
            }
            MU horizontalSecond = FDK.Line.Intersect(horizontal, second);
            if (FDK.Contains(box, horizontalFirst) && FDK.Contains(box, horizontalSecond)) {
                return true;
            }
            double horizontalSpan = System.Math.Abs(horizontalFirst.K - horizontalSecond.K);
            double verticalSpan = System.Math.Abs(verticalFirst.R - verticalSecond.R);
            return horizontalSpan < verticalSpan;
        }
        /// <summary>
        /// Closed box test, widened by Epsilon on every side. XR and BR are the left and top, LK
        /// and MK the width and height, as GetSides also uses them.
        /// </summary>
        private static bool Contains(WU box, MU point) {
            return point.Z + Epsilon >= box.XR && point.Z - box.XR <= box.LK + Epsilon && point.H + Epsilon >= box.BR && point.H - box.BR <= box.MK + Epsilon;
        }
        private static double Distance(FDK.Line first, FDK.Line second, EF direction) {
            FDK.Line normal = new FDK.Line(0.0, 0.0, EF.I(direction));
            MU firstPoint = FDK.Line.Intersect(first, normal);
            MU secondPoint = FDK.Line.Intersect(second, normal);
            // Parallel lines yield no crossing, and the distance is then taken as 0.
            return firstPoint != null && secondPoint != null?MU.O(firstPoint, secondPoint):0.0;
        }
        /// <summary>
        /// Builds lines in the given direction through the centres of the four box sides and sorts
        /// them by intercept. It returns the entries at lines.W and lines.NK.
        /// </summary>
        private static AL GetSides(WU box, EF direction) {
            MU topCenter = new MU(box.XR + 0.5 * box.LK, box.BR);
            MU leftCenter = new MU(box.XR, box.BR + 0.5 * box.MK);
            MU bottomCenter = new MU(box.XR + 0.5 * box.LK, box.BR + box.MK);
            MU rightCenter = new MU(box.XR + box.LK, box.BR + 0.5 * box.MK);
            AL lines = new AL();
            lines.I(new FDK.Line(topCenter, direction));
            lines.I(new FDK.Line(leftCenter, direction));
            lines.I(new FDK.Line(rightCenter, direction));
            lines.I(new FDK.Line(bottomCenter, direction));
            lines.ER();
            AL outerLines = new AL();
            outerLines.I(lines.W);
            outerLines.I(lines.NK);
            return outerLines;
        }
        private XL CollectNonSelfLoopEdges(WM node) {
            XL result = new XL(node.PK());
            BL edges = node.CK();
            for (; edges.Q; edges.V()) {
                RL edge = edges.ZK;
                if (!edge.EK) {
                    result.I(edge);
                }
            }
            return result;
        }
        /// <summary>
        /// For each node, the first in-scope edge to each neighbour becomes the master. Any later
        /// edge to the same neighbour is appended to that master's NJ list, pushed onto RJ and
        /// hidden. This way the other endpoint no longer sees it.
        /// </summary>
        protected virtual void GW(zaldaNia.jalsaTro.Algorithms.Graph graph) {
            NM firstEdgeToNeighbor = graph.KN();
            DL scope = graph.GK(FDK.PN);
            DL masterEdges = graph.GK(FDK.KJ);
            VL nodes = graph.UR();
            for (; nodes.Q; nodes.V()) {
                WM node = nodes.GK;
                XL nodeEdges = (!J)?this.CollectNonSelfLoopEdges(node):new XL(node.PK());
                if (masterEdges != null) {
                    nodeEdges.ER(new FDK.MasterEdgeComparer(masterEdges));
                }
                BL candidates = nodeEdges.PR();
                for (; candidates.Q; candidates.V()) {
                    RL edge = candidates.ZK;
                    if (scope == null || scope.I(edge)) {
                        WM neighbor = edge.W(node);
                        RL master = (RL)firstEdgeToNeighbor.F(neighbor);
                        // The master != edge test skips an edge met again as its own master.
                        if (master != edge) {
                            if (master != null) {
                                if (NJ.F(master) == null) {
                                    NJ.L(master, new XL());
                                }
                                XL parallelEdges = (XL)NJ.F(master);
                                parallelEdges.I(edge);
                                RJ.KK(edge);
                                graph.YK(edge);
                            } else {
                                firstEdgeToNeighbor.L(neighbor, edge);
                            }
                        }
                    }
                }
                // Clears the neighbour entries set for this node, so the map starts empty for the
                // next node. Masters are still present in the graph, so their neighbours are
                // reached here.
                BL remaining = node.TK();
                for (; remaining.Q; remaining.V()) {
                    RL edge = remaining.ZK;
                    WM neighbor = edge.W(node);
                    firstEdgeToNeighbor.L(neighbor, null);
                }
            }
            graph.NN(firstEdgeToNeighbor);
        }
        /// <summary>
        /// Shows the hidden parallel edges again, taking them from RJ until it is empty.
        /// </summary>
        private void RestoreEdges(zaldaNia.jalsaTro.Algorithms.Graph graph) {
            for (; RJ.V == false; ) {
                graph.QK(RJ.YR());
            }
        }
        public virtual bool OW {
            set {
                joinEnds = value;
            }
            get {
                return joinEnds;
            }
        }
        public virtual double XW {
            set {
                joinDistance = value;
            }
            get {
                return joinDistance;
            }
        }
        public virtual double BW {
            set {
                joinRatio = value;
            }
            get {
                return joinRatio;
            }
        }
        public virtual bool DW {
            set {
                directedMode = value;
            }
            get {
                return directedMode;
            }
        }
        /// <summary>
        /// A line given by a point and a direction vector. Lines compare by intercept, which orders
        /// parallel lines across their direction.
        /// </summary>
        internal class Line:System.IComparable {
            private const double Tolerance = 1E-05;
            private readonly double x1;
            private readonly double y1;
            private readonly double x2;
            private readonly double y2;
            private readonly double intercept;
            internal Line(IU segment):this(segment.W, segment.GK()) {
            }
            internal Line(double x, double y, EF direction):this(x, y, direction.J, direction.Z) {
            }
            internal Line(MU point, EF direction):this(point.Z, point.H, direction.J, direction.Z) {
            }
            internal Line(double x, double y, double dx, double dy) {
                x1 = x;
                y1 = y;
                x2 = x + dx;
                y2 = y + dy;
                intercept = this.ComputeIntercept();
            }
            /// <summary>
            /// Uses the y-intercept, except for near-vertical lines, where it uses -x. For example,
            /// the point (2, 3) with step (1, 1) has slope 1 and intercept 3 - 2 = 1.
            /// </summary>
            private double ComputeIntercept() {
                return System.Math.Abs(x1 - x2) < Tolerance?-x1:y1 - x1 * ((y2 - y1) / (x2 - x1));
            }
            public static MU Intersect(FDK.Line first, FDK.Line second) {
                return NU.S(first.x1, first.y1, first.x2, first.y2, second.x1, second.y1, second.x2, second.y2);
            }
            public virtual int CompareTo(System.Object o) {
                FDK.Line other = (FDK.Line)o;
                if (intercept < other.intercept) {
                    return -1;
                }
                if (intercept > other.intercept) {
                    return 1;
                } else {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Puts edges that the provider marks ahead of unmarked ones. Two edges in the same class
        /// compare as equal.
        /// </summary>
        private class MasterEdgeComparer:IComparer {
            internal readonly DL masterEdges;
            internal MasterEdgeComparer(DL masterEdges) {
                this.masterEdges = masterEdges;
            }
            public virtual int Compare(System.Object o1, System.Object o2) {
                if (masterEdges.I(o1) != false && masterEdges.I(o2) == false) {
                    return -1;
                } else {
                    if (masterEdges.I(o1) == false && masterEdges.I(o2) != false) {
                        return 1;
                    } else {
                        return 0;
                    }
                }
            }
        }
    }
}
