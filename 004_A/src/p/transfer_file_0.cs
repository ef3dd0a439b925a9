/*
 * Computes coordinates for the segments of a two-direction layout, and supplies the constraints
 * and direction arithmetic that this work relies on. Each of the three LyO strategies runs its own
 * Compact routine on the vertical LiD and then on the horizontal LiD. FlowCompaction gives edge
 * weights and segment-pair edges to QF.u and reads node duals back as coordinates.
 * ShortestPathCompaction pushes minimum edge lengths forward through a node order.
 * SimplexCompaction gives costs and minimum lengths to UL.u, optionally starting from the
 * shortest-path result. NodeSplitter replaces each cluster node with a ring of split nodes and
 * tags the ring edges with their cluster and insets in graph maps, which ClusterBoundsConstraints
 * reads to set edge insets and add size constraints.
 */
namespace p {
    using System;
    using System.Runtime.CompilerServices;
    using zaldaNia.jalsaTro.Algorithms;

    /// <summary>
    /// Positions segments using the dual values returned by QF.u, with the graph temporarily
    /// extended by one edge per segment pair.
    /// </summary>
    internal sealed class FlowCompaction : LyO {
        /// <summary>
        /// The two directions are compacted independently, vertical first; layout is not read.
        /// </summary>
        public void rv(LyP layout, LiD vertical, LiD horizontal) {
            nr.V(this, 3, "Flow Compaction");
            this.Compact(vertical);
            this.Compact(horizontal);
        }

        /// <summary>
        /// Each node stands for a segment, and after the call each segment holds its node's dual
        /// value. The graph is left with the same edges it had before, and every map allocated here
        /// is released at the end.
        /// </summary>
        public void Compact(LiD data) {
            Graph graph = data.c();
            // Net supply per node, indexed by node.Q. Each edge moves its weight from the source's
            // entry to the target's. For example, an edge of weight 3 from a to b gives supply[a]
            // = -3 and supply[b] = +3.
            int[] supply = new int[graph.y];
            nT costMap = graph.gx();
            nk addedEdges = new nk();
            int totalWeight = 0;
            // Edge cost is the minimum length data.sj(edge) converted through nS.Ep. totalWeight
            // sums all edge weights and sets the capacity below.
            for (nL edges = graph.gD(); edges.u; edges.s()) {
                LZ edge = edges.X;
                costMap.J(edge, nS.Ep(data.sj(edge)));
                int weight = data.p(edge);
                supply[edge.b.Q] -= weight;
                supply[edge.w.Q] += weight;
                totalWeight += weight;
            }
            nr.e(this, SW.P<object, object>("Total weight: ", totalWeight, 128, 243));
            // Capacity is one more than the total weight, so it is larger than any total the edges
            // alone can carry. For example, weights 2 and 3 give totalWeight 5 and capacity 6.
            int capacity = totalWeight + 1;
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                nD node = nodes.u;
                // Each node's supply is shifted by capacity times the difference between its j and
                // E values. With capacity 6, j = 2 and E = 1, the supply rises by 6.
                supply[node.Q] += capacity * node.j - capacity * node.E;
            }
            // For every segment pair, one extra edge is added from the node of pair.c() to the
            // node of pair.b(), with pair.a() as its cost. The identity check on pair.b() means
            // each pair is handled only once, when its b segment is visited. These edges are
            // remembered so they can be removed after solving.
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                Lii segment = data.sj(nodes.u);
                LiS pair = data.sf(segment);
                if (pair != null && (object)pair.b() == (object)segment) {
                    LZ edge = graph.t(pair.c().f(), pair.b().f());
                    costMap.J(edge, nS.Ep(pair.a()));
                    addedEdges.Add(edge);
                }
            }
            // Every edge gets the same capacity and a lower bound of zero, both supplied by
            // constant maps instead of per-edge storage.
            nT capacities = new ConstantValueMap(capacity);
            nT lowerBounds = new ZeroValueMap();
            ny supplyMap = gU.o(supply);
            nT flowMap = graph.gx();
            ny dualMap = graph.gn();
            // QF.u fills flowMap and dualMap. Only the dual values are read afterwards.
            QF.u(graph, lowerBounds, capacities, costMap, supplyMap, flowMap, dualMap);
            // Each node's dual value becomes its segment's coordinate through segment.c.
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                Lii segment = data.sj(nodes.u);
                segment.c(dualMap.J(nodes.u));
            }
            // The pair edges are removed only after the dual values are read, so that they take
            // part in the solve.
            for (nL edges = addedEdges.e(); edges.u; edges.s()) {
                graph.e(edges.X);
            }
            graph.RY(costMap);
            graph.RY(flowMap);
            graph.RS(dualMap);
        }

        /// <summary>
        /// A read-only map that returns the same integer for every key.
        /// </summary>
        private sealed class ConstantValueMap : Qc {
            private readonly int value;

            public ConstantValueMap(int value) {
                this.value = value;
            }

            public override int J(object key) {
                return this.value;
            }
        }

        /// <summary>
        /// A read-only map that returns 0 for every key.
        /// </summary>
        private sealed class ZeroValueMap : Qc {
            public ZeroValueMap() {
            }

            public override int J(object key) {
                return 0;
            }
        }
    }

    /// <summary>
    /// Assigns coordinates by walking nodes in a fixed order and pushing each edge's target to at
    /// least the source position plus the minimum length.
    /// </summary>
    internal sealed class ShortestPathCompaction : LyO {
        public void rv(LyP layout, LiD vertical, LiD horizontal) {
            nr.V(this, 3, "SSP Compaction");
            nr.V(this, 3, "Vertical: ");
            this.Compact(vertical);
            nr.V(this, 3, "Horizontal: ");
            this.Compact(horizontal);
        }

        /// <summary>
        /// Coordinates start at 0 and only ever grow. Whenever a segment pair pulls a partner
        /// forward, the walk jumps back to that partner's place in the order, so the loop ends only
        /// when no constraint is left to raise.
        /// </summary>
        public void Compact(LiD data) {
            Graph graph = data.c();
            ny coordinates = graph.gn();
            int[] order = new int[graph.e];
            // iS.b writes each node's position in the processing order into order, indexed by
            // node.Q. sortedNodes inverts this mapping.
            iS.b(graph, order);
            nD[] sortedNodes = new nD[graph.y];
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                nD node = nodes.u;
                coordinates.Q(node, 0.0);
                sortedNodes[order[node.Q]] = node;
            }
            int i = 0;
            // i is not simply incremented; a pair adjustment can move it backwards, which is why
            // this is a while loop.
            while (i < sortedNodes.Length) {
                nD current = sortedNodes[i];
                double position = coordinates.Q(current);
                data.sj(current).c(nS.Ep(position));
                // The 100000 bound stops runaway growth. If a coordinate passes it, the compaction
                // throws instead of looping without end.
                if (position > 100000.0) {
                    throw new Exception("Compaction did not terminate ...");
                }
                Lii segment = data.sj(current);
                LiS pair = data.sf(segment);
                // The pair is handled when the current segment is pair.c(). Its partner, pair.b(),
                // must lie at least pair.a() below the current position. For example, at position
                // 40 with a = 10, a partner at 25 is raised to 30, and processing resumes at the
                // partner's index.
                if (pair != null && (object)pair.c() == (object)segment) {
                    nD partner = pair.b().f();
                    if (coordinates.Q(partner) < position - pair.a()) {
                        coordinates.Q(partner, position - pair.a());
                        // continue skips the edge relaxation for the current node. That node is
                        // reached again as the walk moves forward from the partner.
                        i = order[partner.Q];
                        continue;
                    }
                }
                // Each outgoing edge raises its target to position + length when that is larger.
                // For example, at position 10 with length 5, a target at 12 becomes 15, while a
                // target at 20 stays unchanged.
                for (nL edges = current.ss(); edges.u; edges.s()) {
                    LZ edge = edges.X;
                    double length = data.sj(edge);
                    if (position + length > coordinates.Q(edge.w)) {
                        coordinates.Q(edge.w, position + length);
                    }
                }
                i++;
            }
            graph.RS(coordinates);
        }

        /// <summary>
        /// Sets one coordinate and applies the same 100000 bound as the loop in Compact, throwing
        /// once the value passes it.
        /// </summary>
        public void SetCoordinate(LiD data, ny coordinates, nD node, double value) {
            coordinates.Q(node, value);
            if (value > 100000.0) {
                throw new Exception("Compaction did not terminate ...");
            }
        }
    }

    /// <summary>
    /// Computes segment coordinates with UL.u, starting from the current segment positions, which
    /// ShortestPathCompaction normally fills first.
    /// </summary>
    internal sealed class SimplexCompaction : LyO {
        /// <summary>
        /// When true, the shortest-path pass is skipped and the initial ranks are whatever
        /// coordinates the segments already hold.
        /// </summary>
        private bool skipInitialSolution;

        public void rv(LyP layout, LiD vertical, LiD horizontal) {
            nr.V(this, 3, "Simplex Compaction");
            Compact(vertical);
            Compact(horizontal);
        }

        [SpecialName]
        public void SetSkipInitialSolution(bool value) {
            this.skipInitialSolution = value;
        }

        /// <summary>
        /// Edge costs come from data.p and minimum lengths from data.sj. The edge between the two
        /// nodes of each segment pair has its cost raised to 20000, so UL.u weighs it far more than
        /// ordinary edges.
        /// </summary>
        public void Compact(LiD data) {
            Graph graph = data.c();
            nT costs = graph.gx();
            nT minLengths = graph.gx();
            ny ranks = graph.gn();
            ny edgeLists = graph.gn();
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                edgeLists.n(nodes.u, new nk());
            }
            for (nL edges = graph.gD(); edges.u; edges.s()) {
                minLengths.J(edges.X, nS.Ep(data.sj(edges.X)));
                costs.J(edges.X, data.p(edges.X));
            }
            // The initial pass must run before ranks are read, because it writes coordinates into
            // the segments.
            if (!this.skipInitialSolution) {
                ShortestPathCompaction initial = new ShortestPathCompaction();
                initial.Compact(data);
            }
            // Initial ranks are read from the segments' current coordinates through k().
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                ranks.J(nodes.u, data.sj(nodes.u).k());
            }
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                nD node = nodes.u;
                Lii segment = data.sj(node);
                LiS pair = data.sf(segment);
                // The pair is handled when this segment is pair.n. The edge is looked up from this
                // node towards the node of pair.O, and its cost is overwritten.
                if (pair != null && (object)pair.n == (object)segment) {
                    LZ edge = node.ye(pair.O.f());
                    costs.J(edge, 20000);
                }
            }
            // UL.u receives the initial ranks and updates them in place. They are then copied back
            // into the segments.
            UL.u(graph, ranks, (Lc)costs, (Lc)minLengths);
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                Lii segment = data.sj(nodes.u);
                segment.c(ranks.J(nodes.u));
            }
            graph.RS(ranks);
            graph.RS(edgeLists);
            graph.RY(costs);
            graph.RY(minLengths);
        }
    }

    /// <summary>
    /// Before the base GK runs, turns cluster insets into per-edge inset values and adds width and
    /// height constraints for each cluster with a known size.
    /// </summary>
    internal sealed class ClusterBoundsConstraints : Zn {
        /// <summary>
        /// Both passes depend on maps registered under NodeSplitter's keys. A pass does nothing
        /// when its maps are absent.
        /// </summary>
        public override void GK() {
            Lc insets = D.nh((object)NodeSplitter.InsetsKey);
            if (insets != null) {
                for (nL edges = D.gD(); edges.u; edges.s()) {
                    LZ edge = edges.X;
                    if (R.DF(edge)) {
                        continue;
                    }
                    nj edgeInsets = nS.EK(insets.n(edge));
                    Direction direction = R.DS(edge);
                    if (edgeInsets != null) {
                        double endInset = 0.0;
                        double sideInset = 0.0;
                        // Only one inset is set for each direction. Up and Right set the end inset
                        // from fx and W, Down and Left set the side inset from G and L, and the
                        // other inset stays 0.
                        if (direction.SameAs(Direction.Up)) {
                            endInset = edgeInsets.fx;
                        }
                        if (direction.SameAs(Direction.Right)) {
                            endInset = edgeInsets.W;
                        }
                        if (direction.SameAs(Direction.Down)) {
                            sideInset = edgeInsets.G;
                        }
                        if (direction.SameAs(Direction.Left)) {
                            sideInset = edgeInsets.L;
                        }
                        // Both insets are divided by K before they are passed through vE.oU.K and
                        // nS.Ep.
                        sideInset = vE.oU.K(sideInset / K, '>', 120);
                        endInset = vE.oU.K(endInset / K, 'ʰ', 758);
                        // The same values are written to the edge and to R.xh(edge), so both
                        // receive identical insets.
                        R.R(edge, nS.Ep(sideInset));
                        R.R(R.xh(edge), nS.Ep(sideInset));
                        R.S(edge, nS.Ep(endInset));
                        R.S(R.xh(edge), nS.Ep(endInset));
                    }
                }
            }
            // Groups edges by the cluster node stored for them in the border-info map, skipping
            // edges for which R.DF is true. clusters keeps each cluster once, in the order it was
            // first seen.
            Lc nodeSizes = D.nh(yZ.S);
            Lc borderInfo = D.nh((object)NodeSplitter.BorderInfoKey);
            if (nodeSizes != null && borderInfo != null) {
                nn clusters = new nn();
                ny clusterEdges = D.gn();
                for (nL edges = D.gD(); edges.u; edges.s()) {
                    LZ edge = edges.X;
                    nD cluster = (nD)borderInfo.n(edge);
                    if (!R.DF(edge) && cluster != null) {
                        nk list = (nk)clusterEdges.n(cluster);
                        if (list == null) {
                            list = new nk(edge);
                            clusterEdges.n(cluster, list);
                            clusters.Add(cluster);
                        } else {
                            list.Add(edge);
                        }
                    }
                }
                // Clusters with no size entry get no constraints.
                for (ng nodes = clusters.p(); ((LU)nodes).u; nodes.s()) {
                    nD cluster = nodes.u;
                    nk list = (nk)clusterEdges.n(cluster);
                    LW size = (LW)nodeSizes.n(cluster);
                    if (size != null) {
                        int width = nS.Ep(vE.oU.K(size.K / K, 'm', 43));
                        int height = nS.Ep(vE.oU.K(size.n / K, 'Ɗ', 460));
                        CornerNodes corners = FindCorners(list);
                        // Two weight-1 constraints are placed between the top-left and
                        // bottom-right corner nodes: the width scaled by K in the Right direction,
                        // and the height scaled by K in the Down direction.
                        R.a(new DistanceConstraint(corners.topLeft, corners.bottomRight, width, 1, Direction.Right));
                        R.a(new DistanceConstraint(corners.topLeft, corners.bottomRight, height, 1, Direction.Down));
                    }
                }
                D.RS(clusterEdges);
            }
            // The base GK runs last, after the constraints from this pass have been added through
            // R.a.
            base.GK();
        }

        /// <summary>
        /// Classifies the source node of each edge by the directions of that node's outgoing edges.
        /// For example, a node with edges going Right and Down is treated as the top-left corner. A
        /// later match for the same corner replaces an earlier one, and any corner that is never
        /// matched stays null.
        /// </summary>
        private CornerNodes FindCorners(nk edges) {
            CornerNodes corners = new CornerNodes();
            for (nL cursor = edges.e(); cursor.u; cursor.s()) {
                nD node = cursor.X.b;
                string pattern = string.Empty;
                // The direction symbols of all outgoing edges are combined into one string through
                // SW.P, in the order the edges are enumerated. This is why each corner is checked
                // against both symbol orders.
                for (nL outEdges = node.ss(); outEdges.u; outEdges.s()) {
                    Direction direction = R.DS(outEdges.X);
                    pattern = SW.P<object, object>(pattern, direction, 356, 279);
                }
                if (Wc.U<string, string>(pattern, ">_", 324, 294) || Wc.U<string, string>(pattern, "_>", 876, 782)) {
                    corners.topLeft = node;
                } else if (pattern.Equals("<_") || Wc.U<string, string>(pattern, "_<", 186, 216)) {
                    corners.topRight = node;
                } else if (Wc.U<string, string>(pattern, ">^", 199, 165) || pattern.Equals("^>")) {
                    corners.bottomLeft = node;
                } else if (Wc.U<string, string>(pattern, "<^", 290, 320) || Wc.U<string, string>(pattern, "^<", 459, 425)) {
                    corners.bottomRight = node;
                }
            }
            return corners;
        }

        /// <summary>
        /// Holds the four corner nodes found for one cluster.
        /// </summary>
        internal sealed class CornerNodes {
            internal nD topLeft;
            internal nD topRight;
            internal nD bottomRight;
            internal nD bottomLeft;
        }
    }

    /// <summary>
    /// Stores a direction as an integer: 0 Up, 1 Right, 2 Down, 3 Left, and 1000 for Undefined. The
    /// shared static instances can be compared by reference.
    /// </summary>
    internal sealed class Direction {
        private int value;

        internal Direction(int num) {
            // Any value other than 1000 is wrapped into 0..3. For example, -1 becomes 3 and 5
            // becomes 1.
            if (num != 1000) {
                while (num < 0) {
                    num += 4;
                }
                while (num > 3) {
                    num -= 4;
                }
            }
            this.value = num;
        }

        /// <summary>
        /// Wraps the value the same way and then returns one of the five shared instances, so
        /// callers can compare the result with ==. Any other value throws.
        /// </summary>
        public static Direction FromInt(int num) {
            if (num != 1000) {
                while (num < 0) {
                    num += 4;
                }
                while (num > 3) {
                    num -= 4;
                }
            }
            switch (num) {
            case 0: return Direction.Up;
            case 1: return Direction.Right;
            case 2: return Direction.Down;
            case 3: return Direction.Left;
            case 1000: return Direction.Undefined;
            default: throw new Exception(SW.P<object, object>("Invalid number in direction construction: ", num, 297, 346));
            }
        }

        /// <summary>
        /// Maps the symbols ^ &gt; _ &lt; + to 0, 1, 2, 3 and 1000 respectively. Any other
        /// character throws.
        /// </summary>
        public static Direction FromChar(char c) {
            int num = -1;
            switch (c) {
            case '^':
                num = 0;
                break;
            case '>':
                num = 1;
                break;
            case '_':
                num = 2;
                break;
            case '<':
                num = 3;
                break;
            case '+':
                num = 1000;
                break;
            default:
                throw new Exception(SW.P<object, object>("Direction Constructor: Invalid character: ", c, 454, 437));
            }
            return Direction.FromInt(num);
        }

        [SpecialName]
        public Direction TurnRight() {
            // Undefined is returned unchanged. Otherwise the value rises by one and wraps from 3
            // back to 0, so Left turned right gives Up.
            if (this == Direction.Undefined) {
                return Direction.FromInt(this.value);
            }
            int num = this.value + 1;
            if (num > 3) {
                num = 0;
            }
            return Direction.FromInt(num);
        }

        /// <summary>
        /// Applies a single right turn count times. A count of 0 or less returns this direction.
        /// </summary>
        public Direction TurnRight(int count) {
            if (this == Direction.Undefined) {
                return Direction.FromInt(this.value);
            }
            Direction result = this;
            for (int i = 0; i < count; i++) {
                result = result.TurnRight();
            }
            return result;
        }

        [SpecialName]
        public Direction TurnLeft() {
            if (this == Direction.Undefined) {
                return Direction.FromInt(this.value);
            }
            int num = this.value - 1;
            if (num < 0) {
                num = 3;
            }
            return Direction.FromInt(num);
        }

        public Direction TurnLeft(int count) {
            if (this == Direction.Undefined) {
                return Direction.FromInt(this.value);
            }
            Direction result = this;
            for (int i = 0; i < count; i++) {
                result = result.TurnLeft();
            }
            return result;
        }

        /// <summary>
        /// Adds 2 and wraps the result. For example, Left (3) gives 5, which wraps to 1, Right.
        /// </summary>
        [SpecialName]
        public Direction Opposite() {
            if (this == Direction.Undefined) {
                return Direction.Undefined;
            }
            int num = this.value + 2;
            if (num > 3) {
                num -= 4;
            }
            return Direction.FromInt(num);
        }

        [SpecialName]
        public bool IsHorizontal() {
            int num = this.Value();
            return num == 1 || num == 3;
        }

        [SpecialName]
        public bool IsVertical() {
            int num = this.Value();
            return num == 0 || num == 2;
        }

        /// <summary>
        /// Two directions are parallel when their values add up to an even number. Up and Down give
        /// 2, which is parallel, while Up and Right give 1, which is not. Any sum that includes the
        /// value 1000 of Undefined is excluded by the limit check.
        /// </summary>
        public bool IsParallelTo(Direction direction) {
            int num = this.value + direction.value;
            return num < 1000 && num % 2 == 0;
        }

        /// <summary>
        /// Undefined never matches anything, including itself.
        /// </summary>
        public bool SameAs(Direction direction) {
            if (this == Direction.Undefined) {
                return false;
            }
            return direction != Direction.Undefined && this.value == direction.Value();
        }

        public int Value() {
            return this.value;
        }

        public int ToInt() {
            return this.value;
        }

        public char ToChar() {
            if (this == Direction.Undefined) {
                return '+';
            }
            return Direction.SymbolChars[this.value];
        }

        public override string ToString() {
            if (this == Direction.Undefined) {
                return "+";
            }
            return Direction.Symbols[this.value];
        }

        /// <summary>
        /// Counts the clockwise quarter turns from this direction to other, giving a result from 0
        /// to 3. For example, from Left (3) to Up (0) gives -3 + 4 = 1.
        /// </summary>
        internal int TurnsTo(Direction other) {
            int result = other.value - this.value;
            if (result == 4) {
                result = 0;
            } else if (result < 0) {
                result += 4;
            }
            return result;
        }

        /// <summary>
        /// Static fields are initialized in order, so these instances already exist before any
        /// FromInt call can return them.
        /// </summary>
        public static readonly Direction Up = new Direction(0);
        public static readonly Direction Right = new Direction(1);
        public static readonly Direction Down = new Direction(2);
        public static readonly Direction Left = new Direction(3);
        public static readonly Direction Undefined = new Direction(1000);
        private static readonly string[] Symbols = new string[] {"^", ">", "_", "<"};
        private static readonly char[] SymbolChars = new char[] {'^', '>', '_', '<'};
        private static double epsilon = 0.0001;
    }

    /// <summary>
    /// Replaces each cluster node with a ring of new split nodes linked by paired ring edges. Gn
    /// does the split and Gr undoes it, and the two must be called in that order on the same
    /// instance.
    /// </summary>
    internal sealed class NodeSplitter : cO {
        private LDP data;
        private Graph graph;
        private LDx tree;
        private LkD edgeSplitter;
        private Lc insetsProvider;
        private nT insetsMap;
        private nT borderInfoMap;
        private LkP insetsListener;
        private LkP borderInfoListener;

        /// <summary>
        /// The border-info map is always registered under BorderInfoKey. The insets map is
        /// registered under InsetsKey only when the graph provides insets data under yZ.x.
        /// </summary>
        public NodeSplitter(LDP data, nk edges) {
            this.data = data;
            X = edges;
            graph = data.d();
            insetsProvider = graph.nh(yZ.x);
            if (insetsProvider != null) {
                insetsMap = graph.gx();
                graph.X(InsetsKey, insetsMap);
            }
            borderInfoMap = graph.gx();
            graph.X(BorderInfoKey, borderInfoMap);
            tree = data.e();
        }

        [SpecialName]
        public void SetEdgeSplitter(LkD splitter) {
        }

        [SpecialName]
        public void SetOption(int value) {
        }

        /// <summary>
        /// The clusters are split by the visitor between data.Eu() and data.EE(). After that, every
        /// edge is registered with a new LkD together with its data.Y partner.
        /// </summary>
        public void Gn() {
            LDE.e(data, X);
            data.Eu();
            LDM.V(new SplitVisitor(this), tree);
            data.EE();
            this.edgeSplitter = new LkD(data.d());
            // Edges for which data.T is true are also marked with TT.
            for (nL edges = data.d().gD(); edges.u; edges.s()) {
                LZ edge = edges.X;
                this.edgeSplitter.e(edge, data.Y(edge));
                if (data.T(edge)) {
                    this.edgeSplitter.TT(edge);
                }
            }
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
                nD node = nodes.u;
                if (data.qP(node) || data.qj(node)) {
                    this.edgeSplitter.qa(node);
                }
            }
            this.edgeSplitter.e();
            // The listeners are attached after edgeSplitter.e() runs. From then on, the insets and
            // border-info values follow edges as they are split or merged.
            if (insetsMap != null) {
                insetsListener = new InsetsListener(insetsMap);
                this.edgeSplitter.b(insetsListener);
            }
            borderInfoListener = new BorderInfoListener(borderInfoMap);
            this.edgeSplitter.b(borderInfoListener);
            // The final call on the splitter uses the first edge in the list that data.qL returns
            // for the root cluster's node.
            LDU root = (LDU)tree.gy().it().K;
            LZ firstEdge = data.qL(root.a()).e().X;
            this.edgeSplitter.d(this.edgeSplitter.F(firstEdge));
        }

        [SpecialName]
        public LkD GetEdgeSplitter() {
            return this.edgeSplitter;
        }

        /// <summary>
        /// Undoes Gn: maps are released and the listeners are detached before the splitter is
        /// undone and the original edges are restored.
        /// </summary>
        public void Gr() {
            // The insets map is released only if the constructor created it.
            if (insetsMap != null) {
                graph.RY(insetsMap);
            }
            if (insetsListener != null) {
                this.edgeSplitter.a(insetsListener);
            }
            if (borderInfoListener != null) {
                this.edgeSplitter.a(borderInfoListener);
            }
            graph.RY(borderInfoMap);
            this.edgeSplitter.U();
            Liy.e(data, X);
        }

        public static readonly string InsetsKey = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
        public static readonly string BorderInfoKey = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

        /// <summary>
        /// Visits cluster-tree nodes. For every cluster node that has border edges, it moves those
        /// edges onto new split nodes and joins the split nodes with ring edges.
        /// </summary>
        private sealed class SplitVisitor : LDv {
            private readonly NodeSplitter owner;

            /// <summary>
            /// Tree nodes for which ix() or iw() is true are skipped. A cluster with no border
            /// edges is also left untouched.
            /// </summary>
            public void qG(LDQ treeNode) {
                if (treeNode.ix()) {
                    return;
                }
                if (treeNode.iw()) {
                    return;
                }
                LDU clusterNode = (LDU)treeNode;
                nD cluster = clusterNode.a();
                nk borderEdges = this.owner.data.qs(cluster);
                if (borderEdges.A == 0) {
                    return;
                }
                nn splitNodes = new nn();
                nL cursor = borderEdges.e();
                // The cursor is advanced with h() at the end of each pass until u becomes false.
                cursor.nK();
                while (cursor.u) {
                    LZ edge = cursor.X;
                    LZ previous = this.owner.data.Y(edge);
                    LZ next = this.owner.data.qL(edge);
                    LZ other;
                    // next and other are swapped when needed so that next is never the edge that
                    // ends at the cluster.
                    if (next.w != cluster) {
                        other = this.owner.data.Y(next);
                    } else {
                        other = next;
                        next = this.owner.data.Y(next);
                    }
                    // The new split node takes over the cluster's endpoint. edge and next are
                    // rewired to start at it, previous and other are rewired to end at it, and
                    // edge and next are recorded in its list.
                    nD splitNode = this.owner.graph.U();
                    this.owner.data.qI(splitNode);
                    this.owner.graph.v(edge, splitNode, edge.w);
                    this.owner.graph.v(next, splitNode, next.w);
                    this.owner.graph.v(previous, previous.b, splitNode);
                    this.owner.graph.v(other, other.b, splitNode);
                    nk splitEdges = this.owner.data.qL(splitNode);
                    splitEdges.c(edge);
                    splitEdges.c(next);
                    splitNodes.c(splitNode);
                    cursor.h();
                }
                nj insets = null;
                if (this.owner.insetsProvider != null) {
                    insets = nS.EK(this.owner.insetsProvider.n(cluster));
                }
                // Joins each split node to the one before it, starting from splitNodes.X(). Each
                // ring edge gets a reversed partner from data.DN, and both carry the cluster in
                // borderInfoMap and, when a provider exists, the cluster's insets.
                nk ringEdges = new nk();
                nD previousNode = splitNodes.X();
                for (ng nodes = splitNodes.p(); ((LU)nodes).u; nodes.s()) {
                    nD currentNode = nodes.u;
                    LZ ringEdge = this.owner.graph.t(previousNode, currentNode);
                    if (this.owner.insetsProvider != null) {
                        this.owner.insetsMap.n(ringEdge, insets);
                    }
                    this.owner.data.Di(ringEdge);
                    this.owner.borderInfoMap.n(ringEdge, cluster);
                    // The reversed edge is marked with TT on data.l() and placed at the front of
                    // the current node's list (through X()). The forward edge is placed at the
                    // back of the previous node's list (through T()).
                    LZ reversed = this.owner.data.DN(ringEdge);
                    this.owner.data.Di(reversed);
                    this.owner.borderInfoMap.n(reversed, cluster);
                    this.owner.data.l().TT(reversed);
                    ringEdges.c(ringEdge);
                    nk incident = this.owner.data.qL(previousNode);
                    this.owner.data.V(previousNode, incident.T(), ringEdge);
                    incident = this.owner.data.qL(currentNode);
                    this.owner.data.V(currentNode, incident.X(), reversed);
                    previousNode = currentNode;
                }
                // The ring edges are stored for the cluster through data.mr before graph.nL is
                // called on the cluster node.
                this.owner.data.mr(cluster, ringEdges);
                this.owner.graph.nL(cluster);
            }

            internal SplitVisitor(NodeSplitter owner) {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Keeps map values attached to edges when the splitter replaces them. On a split, every
        /// part receives the original edge's value.
        /// </summary>
        internal sealed class InsetsListener : LkP {
            internal nT map;

            internal InsetsListener(nT map) {
                this.map = map;
            }

            public void cm(LZ original, LZ[] parts) {
                for (int i = 0; i < parts.Length; i++) {
                    this.map.n(parts[i], this.map.n(original));
                }
            }

            /// <summary>
            /// On a merge, the value of parts[0] wins. parts must not be empty, or indexing it
            /// throws.
            /// </summary>
            public void cD(LZ[] parts, LZ merged) {
                this.map.n(merged, this.map.n(parts[0]));
            }

            public void rG(LZ a, LDi[] b, LDi[] c) {
            }

            public void rm(LZ a, LDi[] b, LDi[] c) {
            }
        }

        internal sealed class BorderInfoListener : LkP {
            internal nT map;

            internal BorderInfoListener(nT map) {
                this.map = map;
            }

            public void cm(LZ original, LZ[] parts) {
                for (int i = 0; i < parts.Length; i++) {
                    this.map.n(parts[i], this.map.n(original));
                }
            }

            public void cD(LZ[] parts, LZ merged) {
                this.map.n(merged, this.map.n(parts[0]));
            }

            public void rG(LZ a, LDi[] b, LDi[] c) {
            }

            public void rm(LZ a, LDi[] b, LDi[] c) {
            }
        }
    }

    /// <summary>
    /// Holds one immutable constraint: a distance between two nodes, measured along a direction and
    /// carrying a weight.
    /// </summary>
    internal sealed class DistanceConstraint {
        private nD source;
        private nD target;
        private int distance;
        private int weight;
        private Direction direction;

        public DistanceConstraint(nD source, nD target, int distance, int weight, Direction direction) {
            this.source = source;
            this.target = target;
            this.distance = distance;
            this.weight = weight;
            this.direction = direction;
        }

        [SpecialName]
        public nD GetSource() {
            return this.source;
        }

        [SpecialName]
        public nD GetTarget() {
            return this.target;
        }

        [SpecialName]
        public int GetDistance() {
            return this.distance;
        }

        [SpecialName]
        public int GetWeight() {
            return this.weight;
        }

        [SpecialName]
        public Direction GetDirection() {
            return this.direction;
        }
    }
}
