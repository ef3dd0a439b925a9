/*
 * Takes a selected set of nodes and the edges marked in edgeMarks out of an embedded graph, lets d
 * work on what is left, then puts the nodes back one at a time and routes their edges through the
 * embedding. For each node it tries a temporary anchor edge in every face and keeps the face with
 * the lowest routing cost. If no node is left after the removal, everything is put back and a KKf
 * instance processes the embedding instead. Afterwards the outer face is set when needed, and
 * every piece of each put-back edge is marked. The nested PortDistributor spreads edge ends that
 * meet at one point along a node side and moves edge ends off node corners.
 */
using System;
namespace W {
    internal sealed partial class KKY : KKc {
        private KYu embedding;
        private bool optionEnabled;
        private sp edgeMarks;
        private si nodeSelection;
        /// <summary>
        /// Must be set before XV runs; XV returns at once without an embedding, and the graph it
        /// works on is taken from embedding.k().
        /// </summary>
        public void e4(KYu embedding) {
            this.embedding = embedding;
        }
        /// <summary>
        /// Marks in edgeMarks decide which edges XV takes out, and XV writes marks into it; a null
        /// value turns both off.
        /// </summary>
        public void a(sp edgeMarks) {
            this.edgeMarks = edgeMarks;
        }
        /// <summary>
        /// Nodes for which nodeSelection.C holds are taken out and put back one by one; with null,
        /// no node is taken out.
        /// </summary>
        public void a(si nodeSelection) {
            this.nodeSelection = nodeSelection;
        }
        public bool a() {
            return optionEnabled;
        }
        public void a(bool value) {
            optionEnabled = value;
        }
        public void XV() {
            if (embedding == null) {
                return;
            }
            // Shared state for the steps below: removedNodes gives the order in which nodes come
            // back, and removedEdgesByNode keeps each node's edge list from before any removal.
            sv graph = (sv)embedding.k();
            ss removedNodes = new ss();
            si removedEdgesByNode = cJ.h();
            // Each selected node is queued with priority nodeCount minus its unselected neighbors;
            // for example, in a 10-node graph a selected node with 3 unselected neighbors starts
            // at 7.
            if (nodeSelection != null) {
                Ys queue = new Yi(graph);
                int nodeCount = graph.M;
                for (sc nodes = graph.S(); nodes.W; nodes.V()) {
                    sH node = nodes.I;
                    if (nodeSelection.C(node)) {
                        int outsideNeighbors = 0;
                        for (sK edges = node.K(); edges.W; edges.V()) {
                            sH neighbor = edges.D.g(node);
                            if (!nodeSelection.C(neighbor)) {
                                outsideNeighbors++;
                            }
                        }
                        queue.Hb(node, nodeCount - outsideNeighbors);
                    }
                }
                // The loop runs until r reports the queue empty, so removedNodes lists the queued
                // nodes in the order pi returns them. Each neighbor still in the queue (pm) gets
                // its pD value lowered by one through HV.
                while (!queue.r) {
                    sH next = queue.pi();
                    removedNodes.Add(next);
                    for (sK edges = next.K(); edges.W; edges.V()) {
                        sH neighbor = edges.D.g(next);
                        if (queue.pm(neighbor)) {
                            int priority = queue.pD(neighbor);
                            queue.HV(neighbor, priority - 1);
                        }
                    }
                }
                // The edge list is copied before any edge is removed, so it also holds edges to
                // other taken-out nodes. The Hn check skips edges that an earlier node's removal
                // already took out, so each edge is removed and marked once.
                for (Kw cell = removedNodes.a; cell != null; cell = cell.K()) {
                    sH node = (sH)cell.w;
                    removedEdgesByNode.V(node, new se(node.K()));
                    for (sK edges = node.K(); edges.W; edges.V()) {
                        Kz edge = edges.D;
                        if (graph.Hn(edge)) {
                            graph.Z(edge);
                            if (edgeMarks != null) {
                                edgeMarks.i(edge, true);
                            }
                        }
                    }
                    graph.Z(node);
                }
            }
            // Edges taken out with the nodes are no longer present at this point, so the Hn test
            // keeps them out of hiddenEdges. Only marked edges between remaining nodes land here.
            se hiddenEdges = new se();
            if (edgeMarks != null) {
                for (sK edges = graph.A(); edges.W; edges.V()) {
                    Kz edge = edges.D;
                    if (edgeMarks.C(edge) && graph.Hn(edge)) {
                        graph.Z(edge);
                        hiddenEdges.Add(edge);
                    }
                }
            }
            // M is the node count, as used for nodeCount above. d runs only when some node is
            // left; the check is repeated because routing also needs nodes to remain.
            if (graph.M > 0) {
                d(graph, hiddenEdges);
            }
            if (graph.M > 0) {
                sY.C(this, "==================== Route ====================");
                KMJ router = new KMJ(embedding);
                // Nodes come back in the order F yields from removedNodes. Each one is put back
                // alone and gets its edges routed before the next.
                for (sc nodes = removedNodes.F(); nodes.W; nodes.V()) {
                    sH node = nodes.I;
                    graph.HW(node);
                    se nodeEdges = (se)removedEdgesByNode.D(node);
                    // A node whose edge list has h set is put back without any routing for its
                    // edges.
                    if (((KY)nodeEdges).h) {
                        continue;
                    }
                    Kz bestEdge = null;
                    int bestCost = int.MaxValue;
                    // Each face is tried in turn. Its anchor is the first face edge whose j passes
                    // embedding.kO, and faces without such an edge are skipped.
                    KY faces = new KY((KB)embedding.L());
                    for (KB faceCursor = faces.h(); faceCursor.W; faceCursor.V()) {
                        Kwo face = (Kwo)faceCursor.l;
                        Kz faceEdge = null;
                        for (sK faceEdges = face.A(); faceEdges.W; faceEdges.V()) {
                            Kz candidate = faceEdges.D;
                            if (embedding.kO(candidate.j)) {
                                faceEdge = candidate;
                                break;
                            }
                        }
                        if (faceEdge == null) {
                            continue;
                        }
                        // A trial edge from the anchor's j to the node is inserted next to the
                        // anchor, and router.B gives the cost of routing the node's edges with it
                        // in place. A lower cost wins. On equal cost, a later face wins only when
                        // the trial edge lies on the outer face s().
                        Kz testEdge = graph.c(faceEdge.j, node);
                        embedding.pR(testEdge, faceEdge, (Kz)null);
                        int cost = router.B(nodeEdges);
                        if (cost < bestCost || (cost == bestCost && embedding.S(testEdge) == embedding.s())) {
                            bestCost = cost;
                            bestEdge = faceEdge;
                        }
                        // kQ, HW and g on the trial edge and on its counterpart from embedding.v
                        // undo the trial, so that each face is priced from the same embedding.
                        embedding.kQ(testEdge);
                        graph.HW(testEdge);
                        graph.g(testEdge);
                        graph.HW(embedding.v(testEdge));
                        graph.g(embedding.v(testEdge));
                    }
                    // bestEdge is null when no face had a usable anchor edge. The node's edges are
                    // then routed without a temporary anchor edge.
                    if (bestEdge == null) {
                        router.J(nodeEdges);
                        continue;
                    }
                    // The winning face is rebuilt the same way, and the node's edges are routed
                    // for real with router.J. The anchor is then undone with the same steps as a
                    // trial.
                    Kz edge = graph.c(bestEdge.j, node);
                    embedding.pR(edge, bestEdge, (Kz)null);
                    router.J(nodeEdges);
                    embedding.kQ(edge);
                    graph.HW(edge);
                    graph.g(edge);
                    graph.HW(embedding.v(edge));
                    graph.g(embedding.v(edge));
                }
                // Marked edges between remaining nodes are routed last, after all nodes are back.
                router.J(hiddenEdges);
            } else {
                // With every node taken out there is nothing to route into, so hidden edges, nodes
                // and their edges are all put back first. KKf then processes the full embedding.
                // The Hn test avoids putting back an edge twice when it joins two taken-out nodes.
                KKf fallback = new KKf();
                for (sK edges = hiddenEdges.d(); edges.W; edges.V()) {
                    graph.HW(edges.D);
                }
                for (sc nodes = removedNodes.F(); nodes.W; nodes.V()) {
                    sH node = nodes.I;
                    graph.HW(node);
                    se nodeEdges = (se)removedEdgesByNode.D(node);
                    for (sK edges = nodeEdges.d(); edges.W; edges.V()) {
                        Kz edge = edges.D;
                        if (!graph.Hn(edge)) {
                            graph.HW(edge);
                        }
                    }
                }
                fallback.e4(embedding);
                fallback.XV();
            }
            // When j does not hold, the outer face is set to the face of the graph's first edge.
            // This needs at least one edge in the graph.
            if (!embedding.j()) {
                sY.y("Outer face");
                embedding.d(embedding.S(graph.A().D));
                sY.y(KlJ.r<object, object>("New Outer face: ", embedding.s(), 631, 'Ȫ'));
            }
            ((KcX)embedding).I();
            // Routing can split an edge into pieces, listed by embedding.ka. Each piece and its
            // counterpart from embedding.v is marked, so callers reading edgeMarks see the routed
            // pieces.
            if (edgeMarks != null) {
                for (sK edges = hiddenEdges.d(); edges.W; edges.V()) {
                    for (sK parts = embedding.ka(edges.D); parts.W; parts.V()) {
                        Kz part = parts.D;
                        edgeMarks.i(part, true);
                        edgeMarks.i(embedding.v(part), true);
                    }
                }
                for (sc nodes = removedNodes.F(); nodes.W; nodes.V()) {
                    se nodeEdges = (se)removedEdgesByNode.D(nodes.I);
                    for (sK edges = nodeEdges.d(); edges.W; edges.V()) {
                        for (sK parts = embedding.ka(edges.D); parts.W; parts.V()) {
                            Kz part = parts.D;
                            edgeMarks.i(part, true);
                            edgeMarks.i(embedding.v(part), true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reports whether the edge's end at the chosen node touches the node box by exact
        /// equality: u against top V or bottom V+c, and w against left d or right d+I.
        /// </summary>
        private static bool IsOnNodeBorder(Kz edge, bool atSource, sv graph) {
            iJ box = atSource ? graph.HV(edge.F) : graph.HV(edge.j);
            Ki point = atSource ? graph.tD(edge) : graph.ti(edge);
            if (point.u == box.V) {
                return true;
            }
            if (point.w == box.d) {
                return true;
            }
            if (point.w == box.d + box.I) {
                return true;
            }
            return point.u == box.V + box.c;
        }
        /// <summary>
        /// Calls N and then YH on the embedding; it needs e4 to have set a non-null embedding.
        /// </summary>
        public void Xi() {
            embedding.N();
            embedding.YH();
        }
        private static Kci CreatePoint(double x, double y, Kcc factory) {
            return factory.XG(x, y);
        }
        private static readonly su SharedInstance = new su();
        /// <summary>
        /// Two keys are equal when they are the same object, or when the JH.K and lM.Kp.w results
        /// for them match and both wrap the same reference. The hash comes from the wrapped value
        /// through Qf.aO.J.
        /// </summary>
        private sealed class IdentityKey {
            private readonly object value;
            private IdentityKey(object value) {
                this.value = value;
            }
            public static KKY.IdentityKey Create(object value) {
                return new KKY.IdentityKey(value);
            }
            public override bool Equals(object other) {
                if ((object)this == other) {
                    return true;
                }
                if (other == null) {
                    return false;
                }
                if (JH.K<object>(this, 0, '3') != lM.Kp.w<object>(other, 'Ʈ', 493)) {
                    return false;
                }
                KKY.IdentityKey key = (KKY.IdentityKey)other;
                return value == key.value;
            }
            public override int GetHashCode() {
                return Qf.aO.J<object>(value, 280, 290);
            }
        }
        /// <summary>
        /// Works on the graph's current end points and bends. spacing limits how wide a group of
        /// shared ends is spread, and pointFactory supplies the Kci points for turn tests.
        /// </summary>
        private sealed class PortDistributor {
            private sv graph;
            private Kcc pointFactory;
            private double spacing;
            internal PortDistributor(sv graph, Kcc pointFactory, double spacing) {
                this.graph = graph;
                this.pointFactory = pointFactory;
                this.spacing = spacing;
            }
            /// <summary>
            /// Groups with fewer than two edges are left alone. The node is the first edge's source
            /// when its source point matches the point, otherwise its target. The edges are sorted
            /// with EdgeComparer and then spread over width, which comes from ni.YK.C of spacing
            /// and the side length. Top and bottom (0, 1) use box width I; sides 2 and 4 use height
            /// c.
            /// </summary>
            internal void DistributeSharedEndPoints() {
                sg edgesByPoint = GroupByEndPoint();
                sB entries = ((sr)edgesByPoint.HQ()).H();
                while (entries.g) {
                    Jf entry = (Jf)entries.Y();
                    Ki point = (Ki)entry.J;
                    se edges = (se)entry.s;
                    if (edges.W < 2) {
                        continue;
                    }
                    Kz first = edges.d().D;
                    sH node = Ke.v<object, object>(graph.tD(first), point, 138, 165) ? first.F : first.j;
                    iJ box = graph.HV(node);
                    int side = SideOf(box, point);
                    edges.V(new KKY.PortDistributor.EdgeComparer(this, point, side));
                    double sideLength = side < 2 ? box.I : box.c;
                    double width = ni.YK.C(spacing, sideLength, 311, 288);
                    // The first unbent edge gets offset zero, so it stays straight, and the others
                    // are placed step apart around it. Example: three edges, width 20, step 10. An
                    // unbent edge at index 1 gives offsets -10, 0, 10; at index 0 it gives 0, 10,
                    // 20; with no unbent edge the offsets are -10, 0, 10.
                    double step = width / (edges.W - 1);
                    int straight = IndexOfUnbentEdge(graph, edges);
                    double offset = straight < 0 ? -width / 2d : -straight * step;
                    for (sK cursor = edges.d(); cursor.W; cursor.V()) {
                        Kz edge = cursor.D;
                        // The bend next to the moved end (first bend for a source end, last for a
                        // target end) is shifted by the same offset, so the segment leaving the
                        // node moves with the end instead of turning.
                        int bendIndex = -1;
                        bool atSource = Ke.v<object, object>(edge.F, node, 840, 871);
                        Ki end = atSource ? graph.tD(edge) : graph.ti(edge);
                        Ki moved = Shift(side, offset, end);
                        int bendCount = graph.Hi(edge).pp();
                        if (atSource) {
                            if (bendCount > 0) {
                                bendIndex = 0;
                            }
                            graph.B(edge, moved);
                        } else {
                            if (bendCount > 0) {
                                bendIndex = bendCount - 1;
                            }
                            graph.N(edge, moved);
                        }
                        if (bendIndex != -1) {
                            Ki bend = graph.Hi(edge).ps(bendIndex);
                            bend = Shift(side, offset, bend);
                            graph.Hi(edge).p(bendIndex, bend.w, bend.u);
                        }
                        offset += step;
                    }
                }
            }
            /// <summary>
            /// Returns the index of the first edge in list order with no bends, or -1 when every
            /// edge has bends. A result of -1 makes the group centered.
            /// </summary>
            private static int IndexOfUnbentEdge(sv graph, se edges) {
                int index = 0;
                for (sK cursor = edges.d(); cursor.W; cursor.V()) {
                    if (graph.Hi(cursor.D).pp() == 0) {
                        return index;
                    }
                    index++;
                }
                return -1;
            }
            /// <summary>
            /// Sides 1 and 4 use the negated offset, so the sorted order runs the other way on the
            /// bottom and left sides. SideOf returns only 0, 1, 2 and 4, which are the values
            /// accepted here.
            /// </summary>
            private static Ki Shift(int side, double offset, Ki point) {
                switch (side) {
                    case 0:
                        return new Ki(point.L + offset, point.t);
                    case 1:
                        return new Ki(point.L - offset, point.t);
                    case 2:
                        return new Ki(point.L, point.t + offset);
                    case 4:
                        return new Ki(point.L, point.t - offset);
                    default:
                        throw new ArgumentException(KlJ.r<object, object>("Illegal value for pos: ", side, 914, 'Ϗ'));
                }
            }
            /// <summary>
            /// Needs every path to have at least two points. Each edge's direction is taken from
            /// the shared point to the next path point. When the slopes tie, the next bend is
            /// compared with CompareTurns. A result of ±2 is settled by the length of the first
            /// segment.
            /// </summary>
            private int CompareEdges(Kz first, Kz second, Ki point, int side) {
                bool firstAtSource = Ke.v<object, object>(graph.tD(first), point, 297, 262);
                bool secondAtSource = Ke.v<object, object>(graph.tD(second), point, 557, 514);
                Ki[] firstPath = graph.y(first).u();
                Ki[] secondPath = graph.y(second).u();
                Ki firstNext = firstAtSource ? firstPath[1] : firstPath[firstPath.Length - 2];
                Ki secondNext = secondAtSource ? secondPath[1] : secondPath[secondPath.Length - 2];
                double firstDx = firstNext.w - point.w;
                double firstDy = firstNext.u - point.u;
                double secondDx = secondNext.w - point.w;
                double secondDy = secondNext.u - point.u;
                int result;
                if (side == 0 || side == 1) {
                    result = CompareSlopes(firstDx, firstDy, secondDx, secondDy);
                } else {
                    result = CompareSideSlopes(side, firstDx, firstDy, secondDx, secondDy);
                }
                if (result != 0) {
                    return result;
                }
                Kci[] firstPoints = LeadingPoints(firstAtSource, firstPath);
                Kci[] secondPoints = LeadingPoints(secondAtSource, secondPath);
                int turn = CompareTurns(firstPoints, secondPoints);
                if (turn <= -2 || turn >= 2) {
                    return CompareByLength(firstDx, firstDy, secondDx, secondDy, turn == -2);
                }
                return turn;
            }
            /// <summary>
            /// Compares squared lengths, e.g. 25 for (3,4) and 100 for (6,8). With the flag set the
            /// first edge's value goes first, otherwise the arguments are swapped and the order is
            /// reversed.
            /// </summary>
            private static int CompareByLength(double firstDx, double firstDy, double secondDx, double secondDy, bool firstShorter) {
                if (!firstShorter) {
                    return Kd.N(secondDx * secondDx + secondDy * secondDy, firstDx * firstDx + firstDy * firstDy);
                }
                return Kd.N(firstDx * firstDx + firstDy * firstDy, secondDx * secondDx + secondDy * secondDy);
            }
            /// <summary>
            /// For top and bottom sides. A vertical direction sorts after any non-vertical
            /// direction with positive slope and before one with negative slope. Two slopes of the
            /// same sign, or one of them zero, compare directly. With opposite signs the negative
            /// one sorts later, e.g. -1 against 2 gives 1.
            /// </summary>
            private static int CompareSlopes(double firstDx, double firstDy, double secondDx, double secondDy) {
                if (firstDx == 0d) {
                    if (secondDx == 0d) {
                        return 0;
                    }
                    if (secondDy / secondDx > 0d) {
                        return 1;
                    }
                    return -1;
                }
                if (secondDx == 0d) {
                    if (firstDy / firstDx > 0d) {
                        return -1;
                    }
                    return 1;
                }
                double firstSlope = firstDy / firstDx;
                double secondSlope = secondDy / secondDx;
                if (firstSlope * secondSlope >= 0d) {
                    return Kd.N(firstSlope, secondSlope);
                }
                if (firstSlope < 0d) {
                    return 1;
                }
                return -1;
            }
            /// <summary>
            /// For sides 2 and 4, where sign is -1 on side 4. Two vertical directions tie unless
            /// they point opposite ways. A vertical direction pointing up (dy&lt;0) gives -sign
            /// when it is first and sign when it is second. Non-vertical pairs compare slopes
            /// without the sign.
            /// </summary>
            private static int CompareSideSlopes(int side, double firstDx, double firstDy, double secondDx, double secondDy) {
                int sign = side == 4 ? -1 : 1;
                if (firstDx == 0d && secondDx == 0d) {
                    if (firstDy * secondDy >= 0d) {
                        return 0;
                    }
                    int direction = firstDy < 0d ? -1 : 1;
                    return direction * sign;
                }
                if (firstDx == 0d) {
                    if (firstDy < 0d) {
                        return -sign;
                    }
                    return sign;
                }
                if (secondDx == 0d) {
                    if (secondDy < 0d) {
                        return sign;
                    }
                    return -sign;
                }
                return Kd.N(firstDy / firstDx, secondDy / secondDx);
            }
            /// <summary>
            /// Arrays have two or three points, and only three-point arrays can be tested with pi
            /// or pk. A result of ±2 arises only when both have three points: -2 when pi holds for
            /// both, 2 when pi fails for the first and pk holds for the second.
            /// </summary>
            private int CompareTurns(Kci[] first, Kci[] second) {
                if (first.Length < 3) {
                    if (second.Length < 3) {
                        return 0;
                    }
                    if (pointFactory.pk(second[0], second[1], second[2])) {
                        return -1;
                    }
                    return 1;
                }
                if (second.Length < 3) {
                    if (pointFactory.pi(first[0], first[1], first[2])) {
                        return -1;
                    }
                    return 1;
                }
                if (pointFactory.pi(first[0], first[1], first[2])) {
                    if (pointFactory.pi(second[0], second[1], second[2])) {
                        return -2;
                    }
                    return -1;
                }
                if (pointFactory.pk(second[0], second[1], second[2])) {
                    return 2;
                }
                return 1;
            }
            /// <summary>
            /// Collects up to three path points starting at the shared end and going inward,
            /// converted with pointFactory.Ef. A two-point path yields two points.
            /// </summary>
            private Kci[] LeadingPoints(bool atSource, Ki[] path) {
                if (atSource) {
                    if (path.Length <= 2) {
                        return new Kci[] { pointFactory.Ef(path[0]), pointFactory.Ef(path[1]) };
                    }
                    return new Kci[] { pointFactory.Ef(path[0]), pointFactory.Ef(path[1]), pointFactory.Ef(path[2]) };
                }
                if (path.Length <= 2) {
                    return new Kci[] { pointFactory.Ef(path[path.Length - 1]), pointFactory.Ef(path[path.Length - 2]) };
                }
                return new Kci[] { pointFactory.Ef(path[path.Length - 1]), pointFactory.Ef(path[path.Length - 2]), pointFactory.Ef(path[path.Length - 3]) };
            }
            /// <summary>
            /// Exact matches are tested in the order top 0, right 2, bottom 1, left 4, so a corner
            /// takes the first matching side: top-left gives 0, bottom-right gives 2. Otherwise the
            /// side with the smallest KlY.W distance wins, and ties keep the earlier side in that
            /// order.
            /// </summary>
            private static int SideOf(iJ box, Ki point) {
                double left = box.d;
                double right = box.d + box.I;
                double top = box.V;
                double bottom = box.V + box.c;
                if (point.u == top) {
                    return 0;
                }
                if (point.w == right) {
                    return 2;
                }
                if (point.u == bottom) {
                    return 1;
                }
                if (point.w == left) {
                    return 4;
                }
                int side = 0;
                double distance = KlY.W(top - point.u, 905, 999);
                double rightDistance = KlY.W(right - point.w, 576, 558);
                if (rightDistance < distance) {
                    distance = rightDistance;
                    side = 2;
                }
                double bottomDistance = KlY.W(bottom - point.u, 14, 96);
                if (bottomDistance < distance) {
                    distance = bottomDistance;
                    side = 1;
                }
                double leftDistance = KlY.W(left - point.w, 818, 860);
                if (leftDistance < distance) {
                    side = 4;
                }
                return side;
            }
            /// <summary>
            /// Each edge is added under both its source point and its target point, so a list holds
            /// every edge that starts or ends at that point.
            /// </summary>
            private sg GroupByEndPoint() {
                sg edgesByPoint = new cK();
                for (sK cursor = graph.A(); cursor.W; cursor.V()) {
                    Kz edge = cursor.D;
                    Ki source = graph.tD(edge);
                    Ki target = graph.ti(edge);
                    se sourceEdges = (se)edgesByPoint.HG((object)source);
                    if (sourceEdges == null) {
                        sourceEdges = new se();
                        edgesByPoint.D(source, sourceEdges);
                    }
                    se targetEdges = (se)edgesByPoint.HG((object)target);
                    if (targetEdges == null) {
                        targetEdges = new se();
                        edgesByPoint.D(target, targetEdges);
                    }
                    sourceEdges.Add(edge);
                    targetEdges.Add(edge);
                }
                return edgesByPoint;
            }
            internal void MoveEndPointsOffCorners() {
                sc nodes = graph.S();
                while (nodes.W) {
                    MoveOffCorners(nodes.I);
                    nodes.V();
                }
            }
            /// <summary>
            /// Corners are ordered top-left, top-right, bottom-right, bottom-left. An end on a
            /// corner moves 0.1 along one of the two sides that meet there, picked from the
            /// direction to the next path point. Ends not on a corner get index -1 and stay where
            /// they are.
            /// </summary>
            private void MoveOffCorners(sH node) {
                double offset = 0.1;
                Ki[] corners = Corners(graph.HV(node));
                for (sK cursor = node.K(); cursor.W; cursor.V()) {
                    Kz edge = cursor.D;
                    bool atSource = Ke.v<object, object>(edge.F, node, 546, 525);
                    Ki[] path = graph.y(edge).u();
                    Ki end = atSource ? path[0] : path[path.Length - 1];
                    Ki next = atSource ? path[1] : path[path.Length - 2];
                    Ki direction = new Ki(next.w - end.w, next.u - end.u);
                    switch (IndexOf(corners, end)) {
                        case 0:
                            // At top-left, a direction of (-5,-2) has u<0 but w<0 and -5<-2, so
                            // the end moves down. A direction of (3,-4) moves it right.
                            if (direction.u >= 0d || (direction.w < 0d && direction.w < direction.u)) {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w, end.u + offset));
                            } else {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w + offset, end.u));
                            }
                            break;
                        case 1:
                            if (direction.u >= 0d || (direction.w > 0d && direction.w > -direction.u)) {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w, end.u + offset));
                            } else {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w - offset, end.u));
                            }
                            break;
                        case 2:
                            if (direction.u <= 0d || (direction.w > 0d && direction.w > direction.u)) {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w, end.u - offset));
                            } else {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w - offset, end.u));
                            }
                            break;
                        case 3:
                            if (direction.u <= 0d || (direction.w < 0d && direction.w < -direction.u)) {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w, end.u - offset));
                            } else {
                                SetEndPoint(graph, edge, atSource, new Ki(end.w + offset, end.u));
                            }
                            break;
                    }
                }
            }
            /// <summary>
            /// B sets the source end and N sets the target end, matching how
            /// DistributeSharedEndPoints moves ends.
            /// </summary>
            private static void SetEndPoint(sv graph, Kz edge, bool atSource, Ki point) {
                if (atSource) {
                    graph.B(edge, point);
                    return;
                }
                graph.N(edge, point);
            }
            private static int IndexOf(Ki[] points, Ki point) {
                for (int index = 0; index < points.Length; index++) {
                    if (Ke.v<object, object>(points[index], point, 750, 705)) {
                        return index;
                    }
                }
                return -1;
            }
            private static Ki[] Corners(iJ box) {
                double bottom = box.V + box.c;
                double right = box.d + box.I;
                return new Ki[] { new Ki(box.d, box.V), new Ki(right, box.V), new Ki(right, bottom), new Ki(box.d, bottom) };
            }
            /// <summary>
            /// Binds the group's shared point and side so the list sort in
            /// DistributeSharedEndPoints can call CompareEdges.
            /// </summary>
            private sealed class EdgeComparer : System.Collections.IComparer {
                private readonly Ki point;
                private readonly int side;
                private readonly KKY.PortDistributor distributor;
                public EdgeComparer(KKY.PortDistributor distributor, Ki point, int side) {
                    this.distributor = distributor;
                    this.point = point;
                    this.side = side;
                }
                public int Compare(object first, object second) {
                    return distributor.CompareEdges((Kz)first, (Kz)second, point, side);
                }
            }
        }
        /// <summary>
        /// Orders objects by the values.U result for each of them, compared with Kd.y.
        /// </summary>
        internal sealed class OJM : System.Collections.IComparer {
            private sp values;
            internal OJM(sp values) {
                this.values = values;
            }
            public int Compare(object first, object second) {
                return Kd.y(values.U(first), values.U(second));
            }
        }
    }
}
