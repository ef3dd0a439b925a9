/*
 * Lays out a graph by repeated local moves. RG builds one NodeInfo record per node through
 * Initialize, or through GS when iM.lP reports a grouped graph. It then keeps picking an active
 * record, builds one Force for it from a jitter, a pull toward the barycenter, the edge term from
 * Y and repulsion from all records, and moves the record along that force by a step as long as its
 * Heat. UpdateHeat and Move keep heatSum, heatSquareSum and barycenterSum in step with every
 * change, so these totals stay correct only if Heat and positions change through them after
 * Initialize. When the loop ends, Kx runs and either the groups are restored or the preprocessing
 * is undone.
 */
namespace b
{
    /// <summary>
    /// Force-directed layouter that moves nodes by attraction along edges and repulsion between nodes
    /// until the total heat falls below a threshold, the iteration limit is reached or the time limit expires.
    /// </summary>
    public partial class YUz : tL
    {
        /// <summary>
        /// Holds the Ykq value set through S. In Initialize, 0 makes every node active, 2 only the
        /// nodes the bve provider accepts, and 1 those nodes plus nodes at a distance from 0 to 4
        /// from them.
        /// </summary>
        private sbyte scope;
        /// <summary>
        /// The loop in RG runs only while heatSum exceeds finalTemperature squared times the number
        /// of active nodes.
        /// </summary>
        private double finalTemperature;
        private double preferredEdgeLengthSquared;
        /// <summary>
        /// Running sums of Heat and of Heat squared over the active records. UpdateHeat subtracts a
        /// node's old contribution and adds its new one, so the sums are never recomputed from
        /// scratch.
        /// </summary>
        private double heatSum;
        private double heatSquareSum;
        /// <summary>
        /// Sum of the positions of the active records. Dividing it by activeNodes.Length gives the
        /// barycenter used by AddGravity and AddDepthGravity. Move adds every displacement to it.
        /// </summary>
        private YUz.Force barycenterSum;
        /// <summary>
        /// Upper bound for Heat in UpdateHeat; Initialize also uses it in the initial heat.
        /// </summary>
        private double maxHeat;
        private int phase;
        private RW graph;
        /// <summary>
        /// Indexed by a node's U and covers every node, active or not, so repulsion also comes from
        /// nodes that never move.
        /// </summary>
        private YUz.NodeInfo[] nodeInfos;
        private int nodeCount;
        /// <summary>
        /// The records that RG moves. PickNode reorders this array in place by swapping entries.
        /// </summary>
        private YUz.NodeInfo[] activeNodes;
        private fU random;
        private double gravityFactor;
        /// <summary>
        /// Derived in Initialize as gravityFactor / (preferredEdgeLength * 6). For example, L = 1
        /// and edge length 80 give 1/480, about 0.0021.
        /// </summary>
        private double gravity;
        private Ys timer;
        private double attractionFactor;
        private double repulsionFactor;
        /// <summary>
        /// Indexed by the edge's p and filled only when useEdgeLengths is set. Each value uses the
        /// same exponent as the matching global factor, but with the edge's own length.
        /// </summary>
        private double[] edgeAttractionFactors;
        private double[] edgeRepulsionFactors;
        private bool usePreprocessor;
        private bool deterministic;
        private iM grouping;
        private RG removedEdges;
        private RG restoredEdges;
        private Rx originalPositions;
        /// <summary>
        /// When this is non-null, the exponent-parameter AddRepulsion skips every record whose
        /// Index equals that of the moving record.
        /// </summary>
        private sbyte[] componentMarks;
        private double auxiliaryValue;
        private double auxiliaryFactor;
        private VC groupBoundsCalculator;
        /// <summary>
        /// Indexed by a node's U. A value of 0 or more marks a node that is left out of the active
        /// set and gets zero heat.
        /// </summary>
        private int[] nodeRepresentatives;
        private sbyte groupNodeMode;
        /// <summary>
        /// Read by the NodeInfo constructor: 1 starts all nodes at the origin, 0 places them at
        /// random in a cube, and any other value keeps the node's current coordinates.
        /// </summary>
        private sbyte initialPlacement = 1;
        private double initialTemperature = 0.65;
        private double preferredEdgeLength = 80d;
        private double iterationFactor = 3d;
        private bool obeyNodeSize = true;
        private bool useEdgeLengths = true;
        private long maximumDuration = 30000L;
        private sbyte attraction = 1;
        private sbyte repulsion = 1;
        /// <summary>
        /// Overwritten in Initialize with 1 + 100000 / nodeCount. For example, 400 nodes give 251,
        /// so the clock is read about once every 252 iterations.
        /// </summary>
        private int timeCheckInterval = 1000;
        private int auxiliaryCount1 = 1;
        private int auxiliaryCount2 = 1;
        private int auxiliaryCount3 = 1;
        private double groupNodeCompactness = 0.2;

        public YUz()
        {
            // The default final temperature; property b can replace it before RG runs.
            finalTemperature = Ybi.FSm.h(0.1, 1d, 990, 940);
            groupBoundsCalculator = new Vn();
            // Registers a NullGuardStage that wraps this instance with the base class; the next
            // two lines set base-class members.
            base.Y((LO)new NullGuardStage(this));
            D = false;
            ((fO)(object)base.u).h = fC.a;
        }

        /// <summary>
        /// The repulsion exponent, between 0 and 2.
        /// </summary>
        public virtual int t
        {
            set
            {
                // The value is cast to sbyte below, so only 0, 1 and 2 reach the repulsion switch
                // in AddRepulsion.
                if (value > 2 || value < 0)
                {
                    throw new System.ArgumentException("Repulsion must lie within [0,2]");
                }
                // Initialize raises preferredEdgeLength to repulsion + 1, so this exponent also
                // scales repulsionFactor.
                repulsion = (sbyte)value;
            }
            get
            {
                return (int)repulsion;
            }
        }

        /// <summary>
        /// The attraction exponent, between 0 and 2.
        /// </summary>
        public virtual int i
        {
            set
            {
                if (value > 2 || value < 0)
                {
                    throw new System.ArgumentException("Attraction must lie within [0,2]");
                }
                attraction = (sbyte)value;
            }
            get
            {
                return (int)attraction;
            }
        }

        public virtual VC l
        {
            set
            {
                groupBoundsCalculator = value;
            }
            get
            {
                return groupBoundsCalculator;
            }
        }

        public virtual double x
        {
            set
            {
                // Written as a negated range test so that NaN is also rejected, because every
                // comparison with NaN is false.
                if (!(value >= 0 && value <= 1))
                {
                    throw new System.ArgumentException(value + " not in [0,1]");
                }
                groupNodeCompactness = value;
            }
            get
            {
                return groupNodeCompactness;
            }
        }

        public virtual YGz T
        {
            set
            {
                // Only YGz.E, the value 0 and YGz.j are stored; any other value throws with a
                // message built by nz.T.
                if (value == YGz.E || (sbyte)value == 0 || value == YGz.j)
                {
                    groupNodeMode = (sbyte)value;
                }
                else
                {
                    throw new System.ArgumentException(nz.T((sbyte)value, 'Ι', 993));
                }
            }
            get
            {
                return (YGz)groupNodeMode;
            }
        }

        /// <summary>
        /// The factor for the initial heat of the nodes.
        /// </summary>
        public virtual double y
        {
            set
            {
                initialTemperature = value;
            }
            get
            {
                return initialTemperature;
            }
        }

        /// <summary>
        /// The heat per node below which the layout process stops.
        /// </summary>
        public virtual double b
        {
            set
            {
                finalTemperature = value;
            }
            get
            {
                return finalTemperature;
            }
        }

        /// <summary>
        /// Specifies whether a fixed random seed is used.
        /// </summary>
        public virtual bool u
        {
            set
            {
                deterministic = value;
            }
            get
            {
                return deterministic;
            }
        }

        /// <summary>
        /// Specifies whether the graph is preprocessed before and restored after the layout.
        /// </summary>
        public virtual bool X
        {
            set
            {
                usePreprocessor = value;
            }
            get
            {
                return usePreprocessor;
            }
        }

        /// <summary>
        /// The strength of the pull toward the barycenter of the nodes.
        /// </summary>
        public virtual double L
        {
            set
            {
                gravityFactor = value;
            }
            get
            {
                return gravityFactor;
            }
        }

        /// <summary>
        /// Determines which nodes are laid out.
        /// </summary>
        public virtual Ykq S
        {
            set
            {
                scope = (sbyte)value;
                // Any nonzero scope also resets initial placement to YGh.O. Set S before a if a
                // different placement is wanted, or this setter overwrites it.
                if (scope != 0)
                {
                    a = YGh.O;
                }
            }
            get
            {
                return (Ykq)scope;
            }
        }

        /// <summary>
        /// Determines how the nodes are placed initially.
        /// </summary>
        public virtual YGh a
        {
            set
            {
                initialPlacement = (sbyte)value;
            }
            get
            {
                return (YGh)initialPlacement;
            }
        }

        /// <summary>
        /// The maximum running time of the layout.
        /// </summary>
        public virtual long A
        {
            set
            {
                maximumDuration = value;
            }
            get
            {
                return maximumDuration;
            }
        }

        /// <summary>
        /// The factor for the maximum number of iterations.
        /// </summary>
        public virtual double s
        {
            set
            {
                iterationFactor = value;
            }
            get
            {
                return iterationFactor;
            }
        }

        /// <summary>
        /// The preferred length of edges.
        /// </summary>
        public virtual int e
        {
            set
            {
                // The int is stored as a double; the getter converts it back through RO.HC.
                preferredEdgeLength = value;
            }
            get
            {
                return global::b.RO.HC(preferredEdgeLength);
            }
        }

        /// <summary>
        /// Specifies whether node sizes are taken into account when distances are computed.
        /// </summary>
        public virtual bool J
        {
            set
            {
                obeyNodeSize = value;
            }
            get
            {
                return obeyNodeSize;
            }
        }

        /// <summary>
        /// Returns true for every input, including null.
        /// </summary>
        public override bool RO(RW g)
        {
            return true;
        }

        public override void RG(RW g)
        {
            // A null graph leaves every field untouched.
            if (g == null)
            {
                return;
            }
            graph = g;
            // The grouped path prepares its records through GS instead of Initialize, and it
            // restores the groups in the outer finally.
            bool grouped = iM.lP(g);
            YiC preprocessor = null;
            if (!grouped)
            {
                // The preprocessor is built even when X is false, but p and H are called only when
                // X is true, so they are always paired.
                preprocessor = new YiC(g);
                if (X)
                {
                    preprocessor.p();
                }
                // Initialize returns false for an empty graph, for scope 1 with no usable sphere
                // node, or when no node is active. The preprocessing is undone before returning.
                if (!Initialize(g, null))
                {
                    if (X)
                    {
                        preprocessor.H();
                    }
                    return;
                }
            }
            else
            {
                // If GS fails, RG returns before the try, so RestoreGroups does not run.
                if (!GS(g))
                {
                    return;
                }
            }
            try
            {
                Force force = new Force();
                long iteration = 0;
                // The cap grows with the square of the active count. For example, factor 3 and 100
                // active nodes give 3·10000 + 2000 = 32000 before zC.FPR.P applies the 10000
                // bound.
                long maxIterations = global::b.RO.Hd(iterationFactor * Square(activeNodes.Length) + 20 * activeNodes.Length);
                maxIterations = zC.FPR.P(maxIterations, 10000L, 'Ϳ', '̥');

                // For example, b = 1 with 100 active nodes keeps the loop going while heatSum is
                // above 100.
                double minHeatSum = finalTemperature * finalTemperature * activeNodes.Length;
                // Counts down once per iteration. The clock and the abort check run only when it
                // reaches 0, and then it is refilled.
                int timeCheck = timeCheckInterval;

                try
                {
                    while ((heatSum > minHeatSum) && (iteration < maxIterations))
                    {
                        // The mask keeps the argument non-negative, so the modulo in PickNode
                        // stays in range even after iteration passes int.MaxValue.
                        NodeInfo info = PickNode((int)(iteration & int.MaxValue));
                        if (timeCheck-- == 0)
                        {
                            // Setting iteration to the cap lets the current step finish. The
                            // increment at the end then fails the loop test.
                            if (timer.c() > maximumDuration)
                            {
                                iteration = maxIterations;
                            }
                            // If this call raises AlgorithmAbortedException, the empty catch ends
                            // the loop and keeps the positions reached so far, and Kx still runs.
                            zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.t();
                            timeCheck = timeCheckInterval;
                        }
                        // For a scope of 1, nodes outside the chosen set skip the reset, gravity and
                        // depth pull and start from a zero force instead.
                        if (scope != 1 || info.Movable)
                        {
                            ResetForce(info, force);
                            AddGravity(info, force);
                            AddDepthGravity(info, force);
                        }
                        else
                        {
                            force.X = 0;
                            force.Y = 0;
                            force.Z = 0;
                        }
                        // Chosen in Initialize. The true branch uses the per-edge factor arrays;
                        // the other branch passes the exponents explicitly to the overloads.
                        if (useEdgeLengths)
                        {
                            Y(info, force);
                            AddRepulsionWithChildren(info, force);
                        }
                        else
                        {
                            Y(attraction, info, force);
                            AddRepulsionWithChildren((int)repulsion, info, force);
                        }

                        // Computed from the squared components. A zero value makes both UpdateHeat
                        // and Move do nothing for this step.
                        double forceLength = YkR.FDY.h(force.X * force.X + force.Y * force.Y + force.Z * force.Z, 883, 864);
                        // Must run before Move, because it compares the new force with the LastDir
                        // and LastForce stored by this node's previous Move.
                        UpdateHeat(info, force, forceLength);
                        Move(info, force, forceLength);
                        // For grouped graphs, the parent's Extent is refreshed first, so that
                        // AdjustRadius uses the new extent.
                        if (grouped)
                        {
                            this.UpdateParentExtent(info);
                            AdjustRadius(info);
                        }
                        iteration++;
                    }
                }
                catch (zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException)
                {
                }
                finally
                {
                    // Runs whether the loop ended by threshold, by cap, by time limit or by abort.
                    Kx();
                }
            }
            finally
            {
                // Runs even when an exception other than an abort escapes, so grouped graphs are
                // always restored and the preprocessing is always undone.
                if (grouped)
                {
                    RestoreGroups();
                }
                else if (X)
                {
                    preprocessor.H();
                }
            }
        }

        /// <summary>
        /// Recursive. Each child adds 3·radius² to a sum, where a nested group that has children
        /// and is not of Kind 3 first gets its own radius from a recursive call. That radius is
        /// written into both InnerRadius and Radius of the child record.
        /// </summary>
        private double ComputeGroupRadius(iM g, RL n)
        {
            RY children = g.u(n);
            double sum = 0;
            Yi cell = children.U;
            while (cell != null)
            {
                RL child = (RL)cell.C;
                NodeInfo childInfo = nodeInfos[child.U];
                double radius;
                // Children that are not expanded use the Radius that NodeInfo or an earlier pass
                // already set.
                if (g.ll(child) && !g.u(child).l && childInfo.Kind != 3)
                {
                    radius = ComputeGroupRadius(g, child);
                    childInfo.InnerRadius = radius;
                    childInfo.Radius = radius;
                }
                else
                {
                    radius = nodeInfos[child.U].Radius;
                }
                sum += radius * radius * 3;
                cell = cell.H();
            }
            // Dividing by the child count plus one avoids division by zero for an empty group.
            // With no children, the factor children.C in the return expression is zero.
            double meanSquare = sum / (children.C + 1);
            meanSquare = Square(YkR.FDY.h(meanSquare, 479, 460) + preferredEdgeLength * 0.9);
            return YkR.FDY.h(meanSquare * children.C, 4, 23) * 0.5 + preferredEdgeLength;
        }

        /// <summary>
        /// Undoes the edge changes of the grouped pass, recomputes bounds through tp with a
        /// NodeBoundsCalculator, and then clears all group state. grouping.xs is called before the
        /// reference is dropped.
        /// </summary>
        private void RestoreGroups()
        {
            if (removedEdges != null)
            {
                for (int i = 0; i < removedEdges.C; i++)
                {
                    Yh edge = (Yh)removedEdges.f(i);
                    // graph.e is applied only to edges for which graph.yq returns true.
                    if (!graph.yq(edge))
                    {
                        continue;
                    }
                    graph.e(edge);
                }
            }
            if (restoredEdges != null)
            {
                for (int k = 0; k < restoredEdges.C; k++)
                {
                    Yh edge = (Yh)restoredEdges.f(k);
                    graph.yP(edge);
                    LV points = graph.yh(edge);
                    if (points.bT() > 0)
                    {
                        // The shift is the parent's current location minus its location in
                        // originalPositions. For example, a parent that went from (100,50) to
                        // (130,40) moves every bend point by (30,-10).
                        RL prev = nodeInfos[edge.R.U].Parent.Node;
                        Yb prevLoc = graph.lW(prev);
                        Yb oldLoc = (Yb)originalPositions.yv(prev);
                        double dx = prevLoc.bt - oldLoc.bt;
                        double dy = prevLoc.Y - oldLoc.Y;
                        for (int i = 0; i < points.bT(); i++)
                        {
                            Yb loc = points.bW(i);
                            points.b(i, loc.bt + dx, loc.Y + dy);
                        }
                    }
                }
            }
            // Runs only after the edges are back, so the computation sees the full graph.
            new tp((Lj)null, new NodeBoundsCalculator()).bL(graph);
            removedEdges = null;
            nodeRepresentatives = null;
            componentMarks = null;
            if (grouping != null)
            {
                grouping.xs();
                grouping = null;
            }
            restoredEdges = null;
        }

        /// <summary>
        /// Builds a NodeInfo for every node, fills activeNodes and sets up the totals and factors.
        /// When distances is given, it is used for scope 1 instead of being computed.
        /// </summary>
        private bool Initialize(RW g, int[] distances)
        {
            // A null graph or a g.I below 1 stops before any field is set.
            if (g == null || g.I < 1)
            {
                return false;
            }

            graph = g;
            phase = 1;
            timer = new Ys();
            nodeCount = g.a;
            preferredEdgeLengthSquared = Square(preferredEdgeLength);
            nodeInfos = new NodeInfo[nodeCount];
            // Division by nodeCount. For example, 1000 nodes give 1 + 100 = 101.
            timeCheckInterval = 1 + (100000 / nodeCount);

            // The pull is stored once here; AddGravity skips all work when it comes out as 0.
            gravity = gravityFactor / (preferredEdgeLength * 6);

            // The exponents follow the attraction and repulsion properties. For example,
            // attraction 1 gives exponent -2 and repulsion 1 gives exponent 2, both applied to
            // preferredEdgeLength.
            attractionFactor = Ybi.FSm.h(preferredEdgeLength, -(attraction + 1), 869, 790);
            repulsionFactor = Ybi.FSm.h(preferredEdgeLength, repulsion + 1, 65, 50);

            heatSum = 0;
            heatSquareSum = 0;
            barycenterSum = new Force();
            // The heat cap is derived from 20 times the edge length, together with 10.
            maxHeat = Ybi.FSm.h(20 * preferredEdgeLength, 10, 217, 171);
            if (!u)
            {
                random = new fU();
            }
            else
            {
                random = new fU(666L);
            }

            double initialHeat;
            // Placement mode 2 starts with 0.75 of the heat the other modes use; both results pass
            // through Eq.U with maxHeat and FSm.h with 0.1.
            if (initialPlacement != 2)
            {
                initialHeat = Ybi.FSm.h(0.1, Eq.U(initialTemperature * preferredEdgeLength, maxHeat, 307, 'ĵ'), 835, 817);
            }
            else
            {
                initialHeat = Ybi.FSm.h(0.1, Eq.U(initialTemperature * preferredEdgeLength * 0.75, maxHeat, 765, '˻'), 281, 363);
            }

            Yx sphere = g.yT(bve);
            // Every nonzero scope needs the bve provider; it is read for inclusion throughout this
            // method.
            if (scope != 0 && sphere == null)
            {
                throw new System.InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
            }
            // For scope 1, distances from the sphere nodes are written by Gs.E into the int array
            // wrapped by bE.u; nodes that are not reached are tested below as negative values.
            if (distances == null && scope == 1)
            {
                distances = new int[nodeCount];
                Rb distanceMap = bE.u(distances);
                Gs.E(g, sphere, distanceMap);
            }

            int remaining = nodeCount;
            int sphereCount = 0;
            sbyte mode = (sbyte)S;
            // Each case counts the active set into remaining and passes edges to Lp. In every
            // scope, nodes with a representative index of 0 or more are excluded.
            switch (mode)
            {
                case 1:
                    {
                        // included marks the sphere nodes and the nodes within distance 0 to 4.
                        // Edges that touch a marked node go to Lp.p.
                        bool[] included = new bool[g.I];
                        remaining = 0;
                        RR nodes = g.fu();
                        while (nodes.h)
                        {
                            RL node = nodes.d;
                            if (nodeRepresentatives == null || nodeRepresentatives[node.U] < 0)
                            {
                                if (sphere.V(node))
                                {
                                    sphereCount++;
                                    included[node.U] = true;
                                }
                                // A sphere node passes both tests but is still counted once in
                                // remaining, because this single test covers both conditions.
                                if (sphere.V(node) || (distances[node.U] < 5 && distances[node.U] >= 0))
                                {
                                    remaining++;
                                    included[node.U] = true;
                                }
                            }
                            nodes.G();
                        }
                        // With no sphere node that lacks a representative, there is nothing to
                        // anchor the scope, so Initialize reports failure.
                        if (sphereCount < 1)
                        {
                            return false;
                        }
                        Rq edges = g.fp();
                        while (edges.h)
                        {
                            Yh edge = edges.S;
                            if (included[edge.R.U] || included[edge.e.U])
                            {
                                Lp.p(g, edge);
                            }
                            edges.G();
                        }
                        break;
                    }
                case 0:
                    // Scope 0 hands the whole graph to Lp.t and starts from nodeCount, subtracting
                    // one for each represented node.
                    Lp.t(g);
                    if (nodeRepresentatives != null)
                    {
                        for (int i = 0; i < nodeRepresentatives.Length; i++)
                        {
                            if (nodeRepresentatives[i] >= 0)
                            {
                                remaining--;
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        // Scope 2 passes edges with a sphere endpoint to Lp.p and counts only the
                        // sphere nodes that have no representative.
                        remaining = 0;
                        Rq edges = g.fp();
                        while (edges.h)
                        {
                            Yh edge = edges.S;
                            if (sphere.V(edge.R) || sphere.V(edge.e))
                            {
                                Lp.p(g, edge);
                            }
                            edges.G();
                        }
                        RR nodes = g.fu();
                        while (nodes.h)
                        {
                            RL node = nodes.d;
                            if (sphere.V(node) && (nodeRepresentatives == null || nodeRepresentatives[node.U] < 0))
                            {
                                remaining++;
                            }
                            nodes.G();
                        }
                        break;
                    }
            }

            // Filled from the end with --remaining. After the loop, remaining is back at 0 only if
            // the counting above matches the filling below.
            activeNodes = new NodeInfo[remaining];
            RR allNodes = g.fu();
            while (allNodes.h)
            {
                RL node = allNodes.d;
                bool represented = nodeRepresentatives != null && nodeRepresentatives[node.U] >= 0;
                NodeInfo info;
                // Every node gets a record, but only records placed in activeNodes are moved.
                // Records that are not movable, or that have zero heat, still take part in
                // repulsion.
                switch (scope)
                {
                    case 2:
                        if (!sphere.V(node))
                        {
                            info = new NodeInfo(node, 0, false, preferredEdgeLength, nodeCount, random, g, initialPlacement);
                        }
                        else
                        {
                            info = new NodeInfo(node, initialHeat, true, preferredEdgeLength, nodeCount, random, g, initialPlacement);
                            if (represented)
                            {
                                info.Heat = 0;
                            }
                            else
                            {
                                activeNodes[--remaining] = info;
                            }
                        }
                        break;
                    case 1:
                        if (!sphere.V(node))
                        {
                            // Heat shrinks with the distance from the sphere. For example,
                            // distance 1 gives initialHeat / 3 and distance 3 gives initialHeat /
                            // 5.
                            info = new NodeInfo(node, initialHeat / (distances[node.U] + 2), false, preferredEdgeLength, nodeCount, random, g, initialPlacement);
                            info.Distance = distances[node.U];
                            // Nodes at distance 5 or more, unreachable nodes and represented nodes
                            // stay inactive with zero heat.
                            if (represented || distances[node.U] >= 5 || distances[node.U] < 0)
                            {
                                info.Heat = 0;
                            }
                            else
                            {
                                activeNodes[--remaining] = info;
                            }
                        }
                        else
                        {
                            info = new NodeInfo(node, initialHeat, true, preferredEdgeLength, nodeCount, random, g, initialPlacement);
                            if (represented)
                            {
                                info.Heat = 0;
                            }
                            else
                            {
                                activeNodes[--remaining] = info;
                            }
                        }
                        break;
                    default:
                        info = new NodeInfo(node, initialHeat, true, preferredEdgeLength, nodeCount, random, g, initialPlacement);
                        if (represented)
                        {
                            // Represented nodes are also flattened to Z = 0.
                            info.Heat = 0;
                            info.PosZ = 0;
                        }
                        else
                        {
                            activeNodes[--remaining] = info;
                        }
                        break;
                }
                nodeInfos[node.U] = info;
                allNodes.G();
            }

            // The totals include only the active records, which are the same records that
            // UpdateHeat and Move adjust later.
            for (int i = 0; i < activeNodes.Length; i++)
            {
                NodeInfo info = activeNodes[i];
                heatSum += info.Heat;
                heatSquareSum += Square(info.Heat);
                barycenterSum.X += info.PosX;
                barycenterSum.Y += info.PosY;
                barycenterSum.Z += info.PosZ;
            }
            // Reached only when the counting switch and the filling switch disagree about the size
            // of the active set.
            if (remaining > 0)
            {
                throw new System.Exception("Unexpected number of nodes allocated!");
            }

            // Per-edge lengths are used when the bvh provider exists, or always for scope 1.
            // GetEdgeLength reads nodeInfos radii, so this must come after the record loop.
            if (g.yT(bvh) != null || scope == 1)
            {
                useEdgeLengths = true;
                edgeAttractionFactors = new double[g.j];
                edgeRepulsionFactors = new double[g.j];
                Rq edges = g.fp();
                while (edges.h)
                {
                    Yh edge = edges.S;
                    double length = GetEdgeLength(edge);
                    edgeAttractionFactors[edge.p] = Ybi.FSm.h(length, -(attraction + 1), 255, 140);
                    edgeRepulsionFactors[edge.p] = Ybi.FSm.h(length, repulsion + 1, 1013, 902);
                    edges.G();
                }
            }
            else
            {
                useEdgeLengths = false;
            }
            // For any nonzero scope, PlaceGroupNodes runs after the totals above have been summed.
            if ((sbyte)S != 0)
            {
                PlaceGroupNodes();
            }
            // An empty active set makes RG skip the loop entirely.
            return (activeNodes.Length) > 0;
        }

        /// <summary>
        /// Gives sphere nodes a start position from their surroundings. marks comes from graph.fY
        /// and is handed back through graph.kv once the queue is empty.
        /// </summary>
        private void PlaceGroupNodes()
        {
            // The queue is seeded with every sphere node that has a neighbour outside the sphere.
            // The two plain objects are markers compared by reference in marks.
            Yf queue = new Yf();
            Rb marks = graph.fY();
            object queued = new object();
            object placed = new object();
            Yx sphere = graph.yT(bve);
            RR nodes = graph.fu();
            while (nodes.h)
            {
                RL node = nodes.d;
                if (!sphere.V(node))
                {
                    RR neighbors = node.yg();
                    while (neighbors.h)
                    {
                        RL neighbor = neighbors.d;
                        if (sphere.V(neighbor) && marks.j((object)neighbor) == null)
                        {
                            marks.j((object)neighbor, queued);
                            queue.Y((object)neighbor);
                        }
                        neighbors.G();
                    }
                }
                nodes.G();
            }
            // Breadth-first pass outward from the nodes outside the sphere: each queued node is
            // moved to the mean position of its neighbours that are outside the sphere or already
            // placed; sums are truncated to int, so the placement uses whole coordinates.
            while (!queue.l)
            {
                RL current = (RL)queue.n();
                int numOfNodes = 0;
                int refX = 0;
                int refY = 0;
                RR neighbors = current.yg();
                while (neighbors.h)
                {
                    RL neighbor = neighbors.d;
                    if (marks.j((object)neighbor) == null && sphere.V(neighbor))
                    {
                        marks.j((object)neighbor, queued);
                        queue.Y((object)neighbor);
                    }
                    if (!sphere.V(neighbor) || marks.j((object)neighbor) == placed)
                    {
                        // The cast applies after each addition, so fractions are dropped node by
                        // node.
                        refX = (int)(refX + nodeInfos[neighbor.U].PosX);
                        refY = (int)(refY + nodeInfos[neighbor.U].PosY);
                        numOfNodes++;
                    }
                    neighbors.G();
                }
                // For example, neighbours at (10,20) and (31,0) give sums (41,20) and, by integer
                // division, the position (20,10). A node with no counted neighbour keeps its
                // position.
                if (numOfNodes > 0)
                {
                    nodeInfos[current.U].PosX = refX / numOfNodes;
                    nodeInfos[current.U].PosY = refY / numOfNodes;
                }
                marks.j((object)current, placed);
            }
            graph.kv(marks);
        }

        /// <summary>
        /// r counts down from bn - 1 to 0 as ep rises, and then starts again. For example, with bn
        /// = 4, ep = 0, 1, 2, 3 give r = 3, 2, 1, 0 and ep = 4 gives 3 again. The record at index
        /// random.bZ(r + 1) is swapped into slot r and returned.
        /// </summary>
        private NodeInfo PickNode(int ep)
        {
            int bn = activeNodes.Length;
            int r = bn - ep % bn - 1;
            int irand = random.bZ(r + 1);
            NodeInfo lr = activeNodes[irand];
            activeNodes[irand] = activeNodes[r];
            activeNodes[r] = lr;
            return lr;
        }

        /// <summary>
        /// Children of a Kind 3 record store offsets from it. Each child is moved to parent plus
        /// offset for the AddRepulsion call, moved back afterwards, and adds its push into the same
        /// Force as the parent.
        /// </summary>
        private void AddRepulsionWithChildren(NodeInfo i, Force p)
        {
            NodeInfo l = i;
            if (l != null && l.Kind == 3)
            {
                Yi sn = l.Children.U;
                while (sn != null)
                {
                    NodeInfo s = nodeInfos[((RL)sn.C).U];
                    double weightX = s.PosX;
                    double weightY = s.PosY;
                    double weightZ = s.PosZ;
                    s.PosX += l.PosX;
                    s.PosY += l.PosY;
                    s.PosZ += l.PosZ;
                    // With i's Index, AddRepulsion skips every record that shares it, including i;
                    // this assignment is kept after the call.
                    s.Index = i.Index;
                    AddRepulsion(s, p);
                    s.PosX = weightX;
                    s.PosY = weightY;
                    s.PosZ = weightZ;
                    sn = sn.H();
                }
            }
            AddRepulsion(i, p);
        }

        /// <summary>
        /// Sums a push from every record in nodeInfos, including inactive ones, and adds it to p.
        /// The exponent comes from the repulsion field.
        /// </summary>
        private void AddRepulsion(NodeInfo i, Force p)
        {
            double repX = 0;
            double repY = 0;
            double repZ = 0;
            for (int j = nodeCount - 1; j >= 0; j--)
            {
                NodeInfo n = nodeInfos[j];
                if (n.Index == i.Index)
                {
                    continue;
                }
                NodeInfo parent = n.Parent;
                double dx;
                double dy;
                double dz;
                // Children of a Kind 3 record are measured at parent plus offset. They are skipped
                // when that parent is i itself or i's own parent.
                if (parent != null && parent.Kind == 3)
                {
                    if (parent == i || parent == i.Parent)
                    {
                        continue;
                    }
                    dx = i.PosX - (parent.PosX + n.PosX);
                    dy = i.PosY - (parent.PosY + n.PosY);
                    dz = i.PosZ - (parent.PosZ + n.PosZ);
                }
                else
                {
                    dx = i.PosX - n.PosX;
                    dy = i.PosY - n.PosY;
                    dz = i.PosZ - n.PosZ;
                }
                // Coinciding positions are skipped, which also skips i when it is met in the loop.
                double dist1 = dx * dx + dy * dy + dz * dz;
                if (dist1 == 0)
                {
                    continue;
                }
                double dist = YkR.FDY.h(dist1, 652, 671);
                double gap;
                if (obeyNodeSize)
                {
                    // The gap between the node edges is the distance minus both radii, passed
                    // through FSm.h with 1e-06.
                    gap = Ybi.FSm.h(1e-06, dist - (i.Radius + n.Radius), 464, 418);
                }
                else
                {
                    gap = dist;
                }
                double factor;
                // The factor divides repulsionFactor by gap raised to repulsion + 1 and by dist.
                // Multiplying it by dx turns the result into a push along the line between the two
                // nodes.
                switch (repulsion)
                {
                    case 0:
                        factor = repulsionFactor / (gap * dist);
                        break;
                    case 1:
                        factor = repulsionFactor / (gap * gap * dist);
                        break;
                    case 2:
                        factor = repulsionFactor / (gap * gap * gap * dist);
                        break;
                    default:
                        factor = repulsionFactor / (Ybi.FSm.h(gap, repulsion + 1, 760, 651) * dist);
                        break;
                }

                repX += dx * factor;
                repY += dy * factor;
                repZ += dz * factor;
            }
            p.X += repX;
            p.Y += repY;
            p.Z += repZ;
        }

        private void AddRepulsionWithChildren(int layoutMode, NodeInfo i, Force p)
        {
            NodeInfo fnod = i;
            if (fnod != null && fnod.Kind == 3)
            {
                Yi sn = fnod.Children.U;
                while (sn != null)
                {
                    NodeInfo successor = nodeInfos[((RL)sn.C).U];
                    double weightX = successor.PosX;
                    double weightY = successor.PosY;
                    double weightZ = successor.PosZ;
                    successor.PosX += fnod.PosX;
                    successor.PosY += fnod.PosY;
                    successor.PosZ += fnod.PosZ;
                    successor.Index = i.Index;
                    AddRepulsion(layoutMode, successor, p);
                    successor.PosX = weightX;
                    successor.PosY = weightY;
                    successor.PosZ = weightZ;
                    sn = sn.H();
                }
            }
            AddRepulsion(layoutMode, i, p);
        }

        /// <summary>
        /// Same loop as the other AddRepulsion, but the exponent comes from layoutMode, and the
        /// same-Index skip applies only while componentMarks is set.
        /// </summary>
        private void AddRepulsion(int layoutMode, NodeInfo i, Force p)
        {
            double repX = 0;
            double repY = 0;
            double repZ = 0;
            bool checkComponents = !(componentMarks == null);
            for (int j = nodeCount - 1; j >= 0; j--)
            {
                NodeInfo n = nodeInfos[j];
                // When componentMarks is null, i itself is still skipped by the zero-distance test
                // below.
                if (checkComponents && n.Index == i.Index)
                {
                    continue;
                }
                NodeInfo parent = n.Parent;
                double dx;
                double dy;
                double dz;
                if (parent != null && parent.Kind == 3)
                {
                    if (parent == i || parent == i.Parent)
                    {
                        continue;
                    }
                    dx = i.PosX - (parent.PosX + n.PosX);
                    dy = i.PosY - (parent.PosY + n.PosY);
                    dz = i.PosZ - (parent.PosZ + n.PosZ);
                }
                else
                {
                    dx = i.PosX - n.PosX;
                    dy = i.PosY - n.PosY;
                    dz = i.PosZ - n.PosZ;
                }
                double distSquared = dx * dx + dy * dy + dz * dz;
                if (distSquared == 0)
                {
                    continue;
                }
                double factor;
                // Without node sizes, the factor depends only on the squared distance. For
                // example, mode 0 gives repulsionFactor / distSquared.
                if (!obeyNodeSize)
                {
                    switch (layoutMode)
                    {
                        case 0:
                            factor = repulsionFactor / distSquared;
                            break;
                        case 1:
                            factor = repulsionFactor / (distSquared * YkR.FDY.h(distSquared, 245, 230));
                            break;
                        case 2:
                            factor = repulsionFactor / (distSquared * distSquared);
                            break;
                        default:
                            factor = repulsionFactor / Ybi.FSm.h(distSquared, (layoutMode + 2) * 0.5, 484, 407);
                            break;
                    }
                }
                else
                {
                    double dist = YkR.FDY.h(distSquared, 431, 444);
                    double gap = dist - (i.Radius + n.Radius);
                    // Overlapping nodes get the factor repulsionFactor / (1e-08 · dist) instead of
                    // a power of the gap, so the push grows very large until they separate.
                    if (gap <= 0)
                    {
                        factor = repulsionFactor / (1e-08 * dist);
                    }
                    else
                    {
                        switch (layoutMode)
                        {
                            case 0:
                                factor = repulsionFactor / (gap * dist);
                                break;
                            case 1:
                                factor = repulsionFactor / (gap * gap * dist);
                                break;
                            case 2:
                                factor = repulsionFactor / (gap * gap * gap * dist);
                                break;
                            default:
                                factor = repulsionFactor / (Ybi.FSm.h(gap, layoutMode + 1, 190, 205) * dist);
                                break;
                        }
                    }
                }

                repX += dx * factor;
                repY += dy * factor;
                repZ += dz * factor;
            }
            p.X += repX;
            p.Y += repY;
            p.Z += repZ;
        }

        /// <summary>
        /// Pulls Z toward the mean Z of the active records, scaled by the active count over
        /// heatSquareSum. For example, 100 nodes, heatSquareSum 400 and an offset of 8 add 2.
        /// Unlike AddGravity, this pull is never skipped.
        /// </summary>
        private void AddDepthGravity(NodeInfo i, Force p)
        {
            double eulerZ = barycenterSum.Z / activeNodes.Length - i.PosZ;
            p.Z += eulerZ * activeNodes.Length / heatSquareSum;
        }

        /// <summary>
        /// For example, a node at X = 240 with a barycenter at 0 and a gravity of 1/480 gets -0.5
        /// added to its force X.
        /// </summary>
        private void AddGravity(NodeInfo i, Force p)
        {
            if (gravity != 0)
            {
                double eulerX = barycenterSum.X / activeNodes.Length - i.PosX;
                double eulerY = barycenterSum.Y / activeNodes.Length - i.PosY;
                double eulerZ = barycenterSum.Z / activeNodes.Length - i.PosZ;
                p.X += eulerX * gravity;
                p.Y += eulerY * gravity;
                p.Z += eulerZ * gravity;
            }
        }

        /// <summary>
        /// One instance is created by RG and reused for every iteration; ResetForce or the zero
        /// branch clears it before the force terms are added.
        /// </summary>
        internal sealed class Force
        {
            public double X, Y, Z;
        }

        /// <summary>
        /// Returns true for a null graph and when x is null; otherwise it returns x.bb(g).
        /// </summary>
        private sealed class NullGuardStage : Lq
        {
            private readonly YUz layouter;
            public override bool bb(RW g)
            {
                if (g != null)
                {
                    if (x == null)
                    {
                        return true;
                    }
                    return x.bb(g);
                }
                return true;
            }

            internal NullGuardStage(YUz g)
            {
                layouter = g;
            }
        }

        /// <summary>
        /// Overwrites p rather than adding to it, so the previous step's force is dropped. For
        /// example, Heat 8 gives random.J bounds of ±0.001.
        /// </summary>
        private void ResetForce(NodeInfo n, Force p)
        {
            double maxMovement = 0.0001 * (n.Heat + 2);
            // Positive whenever Heat is above -2; otherwise p keeps its old values.
            if (maxMovement > 0)
            {
                p.X = random.J(-maxMovement, maxMovement);
                p.Y = random.J(-maxMovement, maxMovement);
                p.Z = random.J(-maxMovement, maxMovement);
            }
        }

        /// <summary>
        /// Only records with a nonzero InnerRadius, set by ComputeGroupRadius, are adjusted. The
        /// target d1 comes from Eq.U applied to Extent and InnerRadius.
        /// </summary>
        private void AdjustRadius(NodeInfo n)
        {
            if (n.InnerRadius == 0)
            {
                return;
            }
            double d1 = Eq.U(n.Extent, n.InnerRadius, 364, 'Ū');
            if (!(d1 > 0))
            {
                return;
            }

            // Radius moves toward d1 only when it is more than 10 away, by a quarter when
            // shrinking and a tenth when growing. For example, 100 toward 60 gives 90, while 40
            // toward 60 gives 42.
            if (n.Radius > d1 + 10)
            {
                n.Radius = ((4 - 1) * n.Radius + d1) / 4;
            }
            else if (n.Radius < d1 - 10)
            {
                n.Radius = ((10 - 1) * n.Radius + d1) / 10;
            }
        }

        /// <summary>
        /// For a Kind 1 parent, Extent becomes the largest value of child distance plus child
        /// radius, but never less than preferredEdgeLength + 1.
        /// </summary>
        private void UpdateParentExtent(YUz.NodeInfo n)
        {
            YUz.NodeInfo prnt = n.Parent;
            if (prnt != null && prnt.Kind == 1)
            {
                // The floor keeps a parent with close-packed children from reporting a tiny extent
                // to AdjustRadius.
                double max_1 = preferredEdgeLength + 1;
                Yf v = prnt.Children;
                Yi w = v.U;
                while (w != null)
                {
                    YUz.NodeInfo child = nodeInfos[((RL)w.C).U];
                    double xd = prnt.PosX - child.PosX;
                    double yd = prnt.PosY - child.PosY;
                    double zd = prnt.PosZ - child.PosZ;
                    double dist = YkR.FDY.h(xd * xd + yd * yd + zd * zd, 235, 248) + child.Radius;
                    if (dist > max_1)
                    {
                        max_1 = dist;
                    }
                    w = w.H();
                }
                prnt.Extent = max_1;
            }
        }

        /// <summary>
        /// Adapts Heat from how the new force lines up with the direction stored by the last Move.
        /// </summary>
        internal virtual void UpdateHeat(YUz.NodeInfo n, YUz.Force p, double l)
        {
            if (l != 0)
            {
                if (n.LastForce == 0)
                {
                    return;
                }
                // Move stores LastDir as the previous force and LastForce as its length, so this
                // is the cosine between the old and new force. It is 0 on a node's first update,
                // because LastDir starts at zero.
                double disp = (p.X * n.LastDirX + p.Y * n.LastDirY + p.Z * n.LastDirZ) / (1 * l * n.LastForce);
                heatSquareSum -= n.Heat * n.Heat;
                heatSum -= n.Heat;
                // The step is 0.45·disp when disp has the same sign as the last cosine, and
                // 0.15·disp otherwise. For example, Heat 10, disp 0.8 and LastCosine 1 give 10.36,
                // while disp -0.5 gives 9.925.
                n.Heat += disp * (n.LastCosine * disp > 0 ? 0.45 : 0.15);
                if (n.Heat > maxHeat)
                {
                    n.Heat = maxHeat;
                }
                else if (n.Heat < 0.1)
                {
                    n.Heat = 0.1;
                }
                // The damping comes after the clamp, so a scope-1 node that is not movable can
                // drop below 0.1. For example, distance 2 multiplies Heat by 0.802.
                if (scope == 1 && !n.Movable)
                {
                    n.Heat *= 1 - 0.066 * (n.Distance + 1);
                }
                heatSum += n.Heat;
                heatSquareSum += n.Heat * n.Heat;
                n.LastCosine = disp;
            }
        }

        /// <summary>
        /// Moves by exactly Heat along the force. For example, force (3,4,0) with length 5 and Heat
        /// 10 moves (6,8,0), and the barycenter sum moves by the same amount.
        /// </summary>
        internal virtual void Move(YUz.NodeInfo n, YUz.Force p, double l)
        {
            if (l > 0)
            {
                // LastForce and LastDir are stored below only when the node actually moves;
                // UpdateHeat relies on them in the next step.
                double scale = n.Heat / l;
                double delta = p.X * scale;
                n.PosX += delta;
                barycenterSum.X += delta;
                delta = p.Y * scale;
                n.PosY += delta;
                barycenterSum.Y += delta;
                delta = p.Z * scale;
                n.PosZ += delta;
                barycenterSum.Z += delta;
                n.LastForce = l;
                n.LastDirX = p.X;
                n.LastDirY = p.Y;
                n.LastDirZ = p.Z;
            }
        }

        /// <summary>
        /// Drops the graph and the per-node and per-edge arrays. The members that use them need a
        /// new Initialize or GS before they run again.
        /// </summary>
        public virtual void Kj()
        {
            graph = null;
            nodeInfos = null;
            activeNodes = null;
            edgeRepulsionFactors = null;
            edgeAttractionFactors = null;
        }

        private static int Square(int g)
        {
            return g * g;
        }

        private static double Square(double g)
        {
            return g * g;
        }

        /// <summary>
        /// Starts from the preferred length and takes a positive bvh value instead when one exists.
        /// </summary>
        private double GetEdgeLength(Yh g)
        {
            double l = preferredEdgeLength;
            Yx s = graph.yT(bvh);
            if (s != null && s.T(g) > 0)
            {
                l = s.T(g);
            }
            // For scope 1, an edge with both ends outside the sphere keeps roughly its current
            // span: 0.95 of the value derived from the current coordinates plus 1, minus both
            // radii when node sizes count, with 1 passed to FSm.h.
            if (scope == 1)
            {
                Yx sphere = graph.yT(bve);
                if (!sphere.V(g.R) && !sphere.V(g.e))
                {
                    double dx = graph.l(g.R) - graph.l(g.e);
                    double dy = graph.Q(g.R) - graph.Q(g.e);
                    l = YkR.FDY.h(dx * dx + dy * dy, 556, 575) * 0.95 + 1;
                    if (obeyNodeSize)
                    {
                        l -= (nodeInfos[g.R.U].Radius + nodeInfos[g.e.U].Radius);
                        l = Ybi.FSm.h(1, l, 1007, 925);
                    }
                }
            }
            return l;
        }

        /// <summary>
        /// Data-provider key read through graph.yT. Its V answer for a node decides inclusion for
        /// every nonzero scope.
        /// </summary>
        public static readonly object bve = "SPHERE_OF_ACTION_NODES";

        public static readonly object bvf = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
        /// <summary>
        /// Data-provider key read through graph.yT. Its T value for an edge, when positive,
        /// replaces the preferred length in GetEdgeLength.
        /// </summary>
        public static readonly object bvh = "OrganicLayouter.EDGE_LENGTH_DATA";

        /// <summary>
        /// Used by RestoreGroups when bounds are recomputed.
        /// </summary>
        private sealed class NodeBoundsCalculator : Vn
        {
            public NodeBoundsCalculator()
            {
            }

            /// <summary>
            /// Defers to base.n unless z.l holds; in that case it builds a Yn.RG from the four
            /// values of g.yj(q).
            /// </summary>
            public override Yn n(RW g, RL q, RY z)
            {
                if (!z.l)
                {
                    return base.n(g, q, z);
                }
                else
                {
                    LU n = g.yj(q);
                    return new Yn.RG(n.D, n.i, n.G, n.x);
                }
            }
        }

        /// <summary>
        /// Per-node layout state. For children of a Kind 3 record, the position is an offset from
        /// the parent.
        /// </summary>
        internal sealed class NodeInfo
        {
            public readonly RL Node;
            public double LastDirX, LastDirY, LastDirZ, LastForce;
            public int Index;
            public double Heat;
            public double PosX, PosY, PosZ;
            public double Radius;
            public double LastCosine;
            public readonly bool Movable;
            public int Distance;
            public sbyte Kind;
            public YUz.NodeInfo Parent;
            public Yf Children;
            public double Extent, InnerRadius;

            internal NodeInfo(RL g, double n, bool p, double q, int z, fU aa, RW ab, sbyte ac)
            {
                Node = g;
                // Starts nonzero so that the first UpdateHeat gets past its LastForce == 0 test;
                // with LastDir at zero, that first update gives a cosine of 0.
                LastForce = 0.0001;
                Movable = p;
                Heat = n;
                LastCosine = 1;
                // A quarter of the sum of ab.ll and ab.lT; for example, 30 and 50 give 20.
                Radius = (ab.ll(g) + ab.lT(g)) / 4;
                Extent = q;
                // Case 0 spreads nodes over a cube whose half-width grows from 0.45·q, using FSm.h
                // of the node count. The default case keeps the current X and Y, and gives only
                // movable nodes a Z within ±0.3·q.
                switch (ac)
                {
                    case 1:
                        PosX = PosY = PosZ = 0;
                        break;
                    case 0:
                        {
                            double range = 0.45 * q * YkR.FDY.h(z, 964, 983);
                            PosX = aa.J(-range, range);
                            PosY = aa.J(-range, range);
                            PosZ = aa.J(-range, range);
                            break;
                        }
                    default:
                        PosX = ab.Y(g).D;
                        PosY = ab.Y(g).i;
                        if (Movable)
                        {
                            PosZ = aa.J(-q * 0.3, q * 0.3);
                        }
                        else
                        {
                            PosZ = 0;
                        }
                        break;
                }
            }
        }
    }
}
