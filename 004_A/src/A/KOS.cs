/*
 * Groups linked KSE chains of one orientation (0 or 1) of a KGS into WOS segments, records
 * weighted ordering relations between them as ABE entries in a private Graph, and then computes
 * and prunes all-pair longest distances. The constructor runs BuildGraph first, because V reads
 * the graph, segment maps and per-edge stores that BuildGraph sets up. Until T runs, distances
 * live per ABE in minDistances. T switches matrixMode on and copies them into a DOS matrix, after
 * which the getters and setters read and write the matrix, and several methods throw outside that
 * mode. R reads the matrix filled by T, and F passes segmentByOriginalNode to segments.Q().EC and
 * then drops the graph, matrix and segment collections.
 */
using System;
using System.Collections;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
    internal class KOS
    {
        /// <summary>
        /// Builds a text listing: a header with the orientation value, then one line per WOS taken
        /// from segmentList's cursor, in its ToString form.
        /// </summary>
        internal virtual string I()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Segments of type: " + orientation + "\n");
            for (JU ju = segmentList.JE(); ju.O; ju.G())
            {
                stringBuilder.Append(ju.SE.ToString() + "\n");
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// For each ABE from graph.ZS, writes the ABE and the matrix value between the WOS of its
        /// two ends. P(WOS, WOS) throws outside matrix mode, so this works only after T.
        /// </summary>
        internal virtual string Z()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Min Dist relations: " + orientation + "\n");
            for (YBE ybe = graph.ZS(); ybe.O; ybe.G())
            {
                ABE pe = ybe.PE;
                WOS first = P(pe.O);
                WOS second = P(pe.G);
                stringBuilder.Append(string.Concat(new object[]
                {
                    pe,
                    " ",
                    P(first, second),
                    "\n"
                }));
            }
            return stringBuilder.ToString();
        }

        public const short bbh = 0;

        public const short bbi = 1;

        /// <summary>
        /// Marks "no relation" in distanceMatrix. Being int.MaxValue, every real distance compares
        /// below it. The non-matrix S(KSE, KSE) returns it as a double when no ABE joins the two
        /// nodes.
        /// </summary>
        private const int Infinite = 2147483647;

        /// <summary>
        /// Set once from the constructor's type. P(WOS, WOS) and the three-argument S reject
        /// segments whose F() differs from it.
        /// </summary>
        private int orientation;

        private KGS segments;

        private Graph graph;

        private XBE minDistances;

        private XBE edgeStates;

        /// <summary>
        /// Maps the single graph KSE created for each segment to its WOS. P(KSE) reads it.
        /// </summary>
        private IEE segmentByNode;

        /// <summary>
        /// Rebuilt on every InitMaxDistances call. Each VOS is stored under the KSE of both
        /// segments it links.
        /// </summary>
        private IEE maxDistances;

        /// <summary>
        /// Maps every KSE of the original KGS graph to the segment whose chain contains it, so each
        /// chain member resolves to the same WOS.
        /// </summary>
        private IEE segmentByOriginalNode;

        private DOS distanceMatrix;

        /// <summary>
        /// Also the exclusive upper bound of WOS.L() indexes, which are the row and column numbers
        /// in distanceMatrix and segmentArray.
        /// </summary>
        private int segmentCount;

        private MBE segmentList;

        /// <summary>
        /// Lets T go from a matrix row index back to a WOS, and from there to its graph KSE.
        /// </summary>
        private WOS[] segmentArray;

        /// <summary>
        /// False after every InitMinDistances call and true after T. It chooses between
        /// minDistances and distanceMatrix as the distance store.
        /// </summary>
        private bool matrixMode;

        public KOS(int type, KGS segments)
        {
            this.orientation = type;
            this.segments = segments;
            this.BuildGraph(type, segments);
            this.V();
        }

        /// <summary>
        /// InitMinDistances first passes every ABE from graph.ZS to graph.ME and clears matrixMode,
        /// so calling V again rebuilds both the min and the max relations from segs.
        /// </summary>
        public virtual void V()
        {
            this.InitMinDistances(orientation, segments);
            this.InitMaxDistances(orientation, segments);
        }

        /// <summary>
        /// Rebuilds only the min-distance relations. maxDistances keeps what the last
        /// InitMaxDistances stored.
        /// </summary>
        public virtual void P()
        {
            this.InitMinDistances(orientation, segments);
        }

        /// <summary>
        /// After this call, any method that touches graph, distanceMatrix, segmentList or
        /// segmentArray can no longer be used. Only the segmentByOriginalNode lookup S(KSE) remains
        /// usable.
        /// </summary>
        public virtual void F()
        {
            segments.Q().EC(segmentByOriginalNode);
            graph = null;
            distanceMatrix = null;
            segmentList = null;
            segmentArray = null;
        }

        public virtual HG M()
        {
            return segmentList.HE();
        }

        public virtual JU S()
        {
            return segmentList.JE();
        }

        public virtual int K()
        {
            return segmentCount;
        }

        /// <summary>
        /// Keyed by KSE of the original KGS graph, whereas P(KSE) is keyed by KSE of this object's
        /// own graph.
        /// </summary>
        public virtual WOS S(KSE node)
        {
            return (WOS)segmentByOriginalNode.Q(node);
        }

        /// <summary>
        /// Uses only the O end. For an ABE inside a chain, both ends map to the same WOS anyway.
        /// </summary>
        public virtual WOS S(ABE edge)
        {
            return this.S(edge.O);
        }

        public virtual YBE Q()
        {
            return graph.ZS();
        }

        /// <summary>
        /// In matrix mode, the ABE's ends go through S(KSE, KSE), which resolves them with
        /// segmentByNode. Otherwise the stored per-ABE value is read directly.
        /// </summary>
        public virtual double P(ABE edge)
        {
            if (matrixMode)
            {
                return this.S(edge.O, edge.G);
            }
            return minDistances.D(edge);
        }

        /// <summary>
        /// In non-matrix mode this reads the ABE from source.OE(target). When there is none, it
        /// returns Infinite instead of a distance.
        /// </summary>
        public virtual double S(KSE source, KSE target)
        {
            if (matrixMode)
            {
                return distanceMatrix.S(this.P(source).L(), this.P(target).L());
            }
            ABE edge = source.OE(target);
            if (edge == null)
            {
                return 2147483647.0;
            }
            return minDistances.D(edge);
        }

        /// <summary>
        /// Requires both segments to match this orientation and T to have switched on matrix mode,
        /// and throws otherwise.
        /// </summary>
        public virtual int P(WOS first, WOS second)
        {
            if (first.F() != orientation || second.F() != orientation)
            {
                throw new Exception("Invalid call to get min-dist !");
            }
            if (!matrixMode)
            {
                throw new Exception("getMinDist not permitted in nonmatrix mode");
            }
            return distanceMatrix.S(first.L(), second.L());
        }

        public virtual WOS P(KSE node)
        {
            return (WOS)segmentByNode.Q(node);
        }

        /// <summary>
        /// Records that second follows first by at least distance, and only ever raises a stored
        /// value. The padding first.V() + second.S() comes from the per-chain maxima set in
        /// BuildGraph. Example: distance 10 with first.V() 3 and second.S() 2 gives 15; a stored 12
        /// becomes 15, while a stored 20 stays. Any newly added ABE gets state 0.
        /// </summary>
        public virtual ABE S(WOS first, WOS second, int distance)
        {
            if (first.F() != orientation || second.F() != orientation)
            {
                throw new Exception("Invalid call to set min-dist !");
            }
            KSE source = first.K();
            KSE target = second.K();
            distance += first.V() + second.S();
            if (matrixMode)
            {
                // An Infinite entry means the pair has no relation yet. The value is stored and an
                // ABE is added, so graph keeps mirroring the matrix. The caller gets that ABE
                // back.
                if (distanceMatrix.S(first.L(), second.L()) == Infinite)
                {
                    distanceMatrix.S(first.L(), second.L(), distance);
                    ABE created = graph.ZE(source, target);
                    this.S(created, 0);
                    return created;
                }
                // For an existing pair in matrix mode the return value is null, even when the
                // distance was raised.
                if (distanceMatrix.S(first.L(), second.L()) < distance)
                {
                    distanceMatrix.S(first.L(), second.L(), distance);
                }
                return null;
            }
            // Non-matrix mode returns the ABE in both cases, whether it is new or already present.
            ABE edge = source.OE(target);
            if (edge == null)
            {
                edge = graph.ZE(source, target);
                minDistances.O(edge, distance);
                this.S(edge, 0);
                return edge;
            }
            if (minDistances.D(edge) < distance)
            {
                minDistances.O(edge, distance);
            }
            return edge;
        }

        /// <summary>
        /// Returns the VOS that InitMaxDistances last stored under this segment's KSE.
        /// </summary>
        public virtual VOS S(WOS segment)
        {
            KSE node = segment.K();
            return (VOS)maxDistances.Q(node);
        }

        public virtual void S(ABE edge, int state)
        {
            edgeStates.G(edge, state);
        }

        /// <summary>
        /// An ABE with no entry in edgeStates reads as 0, the same value new constraints are given.
        /// </summary>
        public virtual int L(ABE edge)
        {
            object state = edgeStates.Q(edge);
            if (state == null)
            {
                return 0;
            }
            return edgeStates.J(edge);
        }

        /// <summary>
        /// True when the matrix holds any finite value for the pair. After T this includes first
        /// equal to second, because the diagonal is 0.
        /// </summary>
        public virtual bool S(WOS first, WOS second)
        {
            if (!matrixMode)
            {
                throw new Exception("areSeparated in non-matrix mode");
            }
            return distanceMatrix.S(first.L(), second.L()) != Infinite;
        }

        /// <summary>
        /// After separating first from second, every predecessor of first (first included) must
        /// precede every successor of second (second included). Existing entries grow to the path
        /// length through the new gap of 1. Example: pred to first 5, second to succ 4 gives at
        /// least 10. Missing pairs get a new edge and the same path length.
        /// </summary>
        public virtual void L(WOS first, WOS second)
        {
            if (!matrixMode)
            {
                throw new Exception("separate in non-matrix mode");
            }
            // The walk starts with first and second themselves. Each loop handles its current pair
            // before testing its cursor, so the pair (first, second) is set before any neighbour.
            WOS predecessor = first;
            YBE inEdges = first.K().DE();
            while (true)
            {
                YBE outEdges = second.K().JE();
                WOS successor = second;
                while (true)
                {
                    // The pair's distance is the distance from predecessor to first, plus 1, plus
                    // the distance from second to successor. For predecessor equal to first, the
                    // first term is the diagonal 0.
                    int current = distanceMatrix.S(predecessor.L(), successor.L());
                    if (current != Infinite)
                    {
                        int distance = distanceMatrix.S(predecessor.L(), first.L()) + distanceMatrix.S(second.L(), successor.L()) + 1;
                        if (distance > current)
                        {
                            distanceMatrix.S(predecessor.L(), successor.L(), distance);
                        }
                    }
                    else
                    {
                        ABE edge = graph.ZE(predecessor.K(), successor.K());
                        distanceMatrix.S(predecessor.L(), successor.L(), distanceMatrix.S(predecessor.L(), first.L()) + distanceMatrix.S(second.L(), successor.L()) + 1);
                        this.S(edge, 0);
                    }
                    // After second itself, the successors are the WOS at the G ends of
                    // second.K().JE(). The cursor is created afresh for every predecessor.
                    if (!outEdges.O)
                    {
                        break;
                    }
                    successor = this.P(outEdges.PE.G);
                    outEdges.G();
                }
                // Predecessors are the WOS at the O ends of first.K().DE(), taken in cursor order.
                if (!inEdges.O)
                {
                    break;
                }
                predecessor = this.P(inEdges.PE.O);
                inEdges.G();
            }
        }

        /// <summary>
        /// Each original KSE with no outgoing ABE marked backward starts a chain. From there,
        /// FindEdge follows forward-marked ABE until none is left. Each chain becomes one WOS with
        /// a fresh graph KSE, and every member maps to that WOS. This pairing of SGS values per
        /// type is the reverse of the one used in InitMinDistances and InitMaxDistances.
        /// </summary>
        private void BuildGraph(int type, KGS segs)
        {
            Graph original = segs.Q();
            SGS forward;
            SGS backward;
            short segmentType;
            switch (type)
            {
                case 1:
                    forward = SGS.bdb;
                    backward = SGS.bdd;
                    segmentType = 1;
                    break;
                case 0:
                    forward = SGS.bdc;
                    backward = SGS.bda;
                    segmentType = 0;
                    break;
                default:
                    // With an unknown type, HDC.T is called and the method returns before graph,
                    // the maps or the per-ABE stores are set.
                    HDC.T("Constraint Graph Constructor: Unknown type:" + type);
                    return;
            }
            graph = new Graph();
            QX.SE(original, graph);
            segmentByNode = graph.XS();
            segmentByOriginalNode = original.XS();
            segmentList = new MBE();
            segmentCount = 0;
            for (REE nodes = original.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                // Nodes with a backward-marked ABE are not chain starts. They are reached by
                // walking forward from their chain's start.
                if (this.FindEdge(node, backward, segs) != null)
                {
                    continue;
                }
                KSE segmentNode = graph.IE();
                WOS segment = new WOS(segmentNode, segmentCount, segmentType);
                segmentList.M(segment);
                segmentCount++;
                segmentByNode.H(segmentNode, segment);
                segmentByOriginalNode.H(node, segment);
                segment.P(node);
                ABE edge = this.FindEdge(node, forward, segs);
                while (edge != null)
                {
                    node = edge.G;
                    segment.P(node);
                    segmentByOriginalNode.H(node, segment);
                    // The segment keeps the largest segs.CE and the largest segs.W over the
                    // chain's ABE. The three-argument S later adds these values as padding to
                    // every distance.
                    segment.S(System.Math.Max(segs.CE(edge), segment.S()));
                    segment.P(System.Math.Max(segs.W(edge), segment.V()));
                    edge = this.FindEdge(node, forward, segs);
                }
            }
            // Places each WOS at the index given by its L(), which is the segmentCount value it
            // was created with, 0 up to segmentCount minus 1.
            segmentArray = new WOS[segmentCount];
            HG cursor = segmentList.HE();
            while (cursor.I)
            {
                WOS segment = (WOS)cursor.Z();
                segmentArray[segment.L()] = segment;
            }
            // Both per-ABE stores are created on graph only after all segment nodes exist.
            // InitMinDistances fills them through the three-argument S and S(ABE, int).
            minDistances = graph.BC();
            edgeStates = graph.BC();
        }

        /// <summary>
        /// Derives min-distance relations from two sources: ABE of the original graph for which
        /// segs.O is true, and KGS relations whose S() is not 2. Each source is turned into an
        /// ordered segment pair by its SGS marking. Distances go through the three-argument S,
        /// which keeps the maximum per pair.
        /// </summary>
        private void InitMinDistances(int type, KGS segs)
        {
            matrixMode = false;
            Graph original = segs.Q();
            YBE edges = graph.ZS();
            while (edges.O)
            {
                // Every existing constraint ABE is handed to graph.ME before new ones are added,
                // so repeated calls do not build on stale relations.
                graph.ME(edges.PE);
                edges.G();
            }
            SGS forward;
            SGS backward;
            switch (type)
            {
                case 0:
                    forward = SGS.bdb;
                    backward = SGS.bdd;
                    break;
                case 1:
                    forward = SGS.bdc;
                    backward = SGS.bda;
                    break;
                default:
                    HDC.T(this, 1, "Constraint Graph Constructor: Unknown type:" + type);
                    return;
            }
            for (YBE originalEdges = original.ZS(); originalEdges.O; originalEdges.G())
            {
                ABE edge = originalEdges.PE;
                if (!segs.O(edge))
                {
                    continue;
                }
                WOS source = null;
                WOS target = null;
                if (segs.SE(edge).P(forward))
                {
                    source = this.S(edge.O);
                    target = this.S(edge.G);
                }
                // When an ABE carries both markings, this check runs second, so the backward
                // direction decides the pair.
                if (segs.SE(edge).P(backward))
                {
                    source = this.S(edge.G);
                    target = this.S(edge.O);
                }
                // ABE with neither marking are skipped, for instance those BuildGraph followed
                // inside chains, whose SGS pairing is the other one.
                if (source == null || target == null)
                {
                    continue;
                }
                ABE constraint = this.S(source, target, segs.F(edge));
                int state = MAC.S(segs.BE(edge));
                // A pair reached from several original ABE keeps the highest MAC.S state value
                // among them.
                if (this.L(constraint) < state)
                {
                    this.S(constraint, state);
                }
            }
            for (JU relations = segs.I(); relations.O; relations.G())
            {
                CGS relation = (CGS)relations.SE;
                // Relations with S() equal to 2 are skipped here, and InitMaxDistances skips S()
                // equal to 1. Any other value feeds both.
                if (relation.S() == 2)
                {
                    continue;
                }
                WOS source = null;
                WOS target = null;
                if (relation.L().P(forward))
                {
                    source = this.S(relation.R());
                    target = this.S(relation.P());
                }
                if (relation.L().P(backward))
                {
                    source = this.S(relation.P());
                    target = this.S(relation.R());
                }
                if (source != null && target != null)
                {
                    this.S(source, target, relation.T());
                }
            }
        }

        /// <summary>
        /// Fills distanceMatrix with 0 on the diagonal and Infinite elsewhere, then copies each
        /// ABE's MAC.S value. It then visits nodes in the order from ISE.S(graph).OS(). For each
        /// out-edge from source to target with weight w, every row k that reaches source is raised
        /// to the longest value via source. Rows are complete only if each node comes after all its
        /// predecessors in that order.
        /// </summary>
        public virtual void T()
        {
            HDC.T(this, 3, "-----> All Pair Longest Path:");
            matrixMode = true;
            distanceMatrix = new DOS(segmentCount);
            for (int i = 0; i < segmentCount; i++)
            {
                for (int j = 0; j < segmentCount; j++)
                {
                    if (i == j)
                    {
                        this.distanceMatrix.S(i, j, 0);
                    }
                    else
                    {
                        this.distanceMatrix.S(i, j, Infinite);
                    }
                }
            }
            YBE ybe = graph.ZS();
            while (ybe.O)
            {
                ABE pe = ybe.PE;
                this.distanceMatrix.S(P(pe.O).L(), P(pe.G).L(), MAC.S(minDistances.D(pe)));
                ybe.G();
            }
            VSE order = ISE.S(graph);
            for (REE nodes = order.OS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                int source = this.P(node).L();
                for (YBE outEdges = node.JE(); outEdges.O; outEdges.G())
                {
                    KSE successor = outEdges.PE.G;
                    int target = this.P(successor).L();
                    // The weight is read once per out-edge, before any row is updated.
                    int edgeDistance = distanceMatrix.S(source, target);
                    for (int k = 0; k < segmentCount; k++)
                    {
                        // Rows that do not reach source are skipped. This also keeps Infinite plus
                        // a weight from overflowing int.
                        if (distanceMatrix.S(k, source) >= Infinite)
                        {
                            continue;
                        }
                        int distance = distanceMatrix.S(k, source) + edgeDistance;
                        int current = distanceMatrix.S(k, target);
                        // Example: k to source 3 with an edge weight of 4 gives 7. A stored 5
                        // becomes 7. A stored Infinite also becomes 7, and an ABE from
                        // segmentArray[k]'s KSE to successor is added so graph keeps a matching
                        // ABE for the pair.
                        if (distance > current || current == Infinite)
                        {
                            if (current == Infinite)
                            {
                                graph.ZE(segmentArray[k].K(), successor);
                            }
                            this.distanceMatrix.S(k, target, distance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes ABE whose distance is already implied by other routes. Each ABE is labelled with
        /// the number ISE.S assigned to its G end, and each node's ABE are sorted by that label.
        /// Nodes are then walked in the order set up by EE and advanced with W. Each node's reached
        /// row records the best distances its kept ABE imply so far.
        /// </summary>
        public virtual void R()
        {
            HDC.T(this, 3, "-----> Transitive Reduction:");
            int[] numbers = new int[graph.XE];
            ISE.S(graph, numbers);
            HDC.T(this, 4, "Number edges:");
            XBE edgeOrder = graph.BC();
            YBE ybe = graph.ZS();
            while (ybe.O)
            {
                ABE pe = ybe.PE;
                edgeOrder.G(pe, numbers[pe.G.U]);
                ybe.G();
            }
            HDC.T(this, 4, "Sort edges around nodes:");
            IComparer comparer = new EdgeOrderComparer(edgeOrder);
            for (REE nodes = graph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                HDC.T(this, 5, "Sort: " + this.P(node));
                if (node.VE > 0)
                {
                    node.BS(comparer);
                }
            }
            graph.SC(edgeOrder);
            DOS reached = new DOS(segmentCount);
            REE order = ISE.S(graph).OS();
            order.EE();
            while (order.O)
            {
                KSE node = order.RE;
                HDC.T(this, 4, "Examing node: " + this.P(node));
                int source = this.P(node).L();
                for (int i = 0; i < segmentCount; i++)
                {
                    // Resets this node's row, so a node's reached values never carry over from
                    // earlier rows.
                    reached.S(source, i, Infinite);
                }
                reached.S(source, source, 0);
                for (YBE outEdges = node.JE(); outEdges.O; outEdges.G())
                {
                    ABE pe = outEdges.PE;
                    int target = this.P(pe.G).L();
                    int weight = this.distanceMatrix.S(source, target);
                    HDC.T(this, 4, string.Concat(new object[]
                    {
                        "Examing edge: ",
                        this.P(pe.G),
                        " W: ",
                        weight
                    }));
                    int current = reached.S(source, target);
                    // The ABE goes when earlier kept ABE already give at least its weight.
                    // Example: a to b weighs 2 and b to c weighs 3, so reached for a to c becomes
                    // 5; a later ABE from a to c with weight 5 meets 5 >= 5 and is removed.
                    if (current != Infinite && current >= weight)
                    {
                        graph.ME(pe);
                        HDC.T(this, 4, "Remove Edge ! ");
                        continue;
                    }
                    // The reached row of target is used only as a test for finite entries. The
                    // value added comes from the full matrix row of target plus this ABE's weight,
                    // which relies on target's row having been filled earlier in this loop.
                    for (int k = 0; k < segmentCount; k++)
                    {
                        if (reached.S(target, k) == Infinite)
                        {
                            continue;
                        }
                        int distance = this.distanceMatrix.S(target, k) + weight;
                        if (reached.S(source, k) == Infinite || reached.S(source, k) < distance)
                        {
                            reached.S(source, k, distance);
                        }
                    }
                }
                order.W();
            }
        }

        /// <summary>
        /// Builds one VOS for each KGS relation whose S() is not 1 and whose marking matches this
        /// orientation. Each VOS is stored under both segments' KSE. The map is recreated on every
        /// call, so earlier entries do not survive.
        /// </summary>
        private void InitMaxDistances(int type, KGS segs)
        {
            HDC.T(this, 5, "Init max-dist graph: ");
            maxDistances = graph.XS();
            SGS forward;
            SGS backward;
            switch (type)
            {
                case 1:
                    forward = SGS.bdc;
                    backward = SGS.bda;
                    break;
                case 0:
                    forward = SGS.bdb;
                    backward = SGS.bdd;
                    break;
                default:
                    HDC.T(this, 5, "Constraint Graph Constructor: Unknown type:" + type);
                    return;
            }
            for (JU relations = segs.I(); relations.O; relations.G())
            {
                CGS relation = (CGS)relations.SE;
                if (relation.S() == 1)
                {
                    continue;
                }
                WOS first = null;
                WOS second = null;
                if (relation.L().P(forward))
                {
                    first = this.S(relation.R());
                    second = this.S(relation.P());
                }
                if (relation.L().P(backward))
                {
                    first = this.S(relation.P());
                    second = this.S(relation.R());
                }
                if (first != null && second != null)
                {
                    VOS entry = new VOS(first, second, relation.T());
                    maxDistances.H(first.K(), entry);
                    maxDistances.H(second.K(), entry);
                }
            }
        }

        /// <summary>
        /// Returns the first ABE in node.JE() order whose segs.SE marking matches direction, or
        /// null if none does. If several ABE match, the cursor order decides which one a chain
        /// follows.
        /// </summary>
        private ABE FindEdge(KSE node, SGS direction, KGS segs)
        {
            for (YBE outEdges = node.JE(); outEdges.O; outEdges.G())
            {
                ABE edge = outEdges.PE;
                if (segs.SE(edge).P(direction))
                {
                    return edge;
                }
            }
            return null;
        }

        public virtual Graph L()
        {
            return graph;
        }

        /// <summary>
        /// Orders ABE by the labels R stored in order, which are the numbers of their G ends,
        /// comparing them with TLE.I.
        /// </summary>
        private sealed class EdgeOrderComparer : IComparer
        {
            private readonly XBE order;

            public EdgeOrderComparer(XBE order)
            {
                this.order = order;
            }

            public int Compare(object first, object second)
            {
                ABE firstEdge = (ABE)first;
                ABE secondEdge = (ABE)second;
                return TLE.I(order.J(firstEdge), order.J(secondEdge));
            }
        }
    }
}
