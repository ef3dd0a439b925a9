/*
 * Lays out graphs in two stages. TPL runs the core layouter on each component of more than two
 * nodes, replaces everything but that component's first node with one dummy node of the same size,
 * runs the tree layouter with the dummies registered under KI, and then moves each component to
 * where its dummy landed, mirrored to match the side it ended up on. FPL runs its core layout (UV)
 * with marked and non-tree edges set aside and with temporary connector edges linking components
 * inside groups, then hands the non-tree edges to an optional router. DPL orders edges by a PL
 * value of their targets, and the rest declares shared enums and interfaces.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace A
{
    /// <summary>
    /// Combines two layouters: coreLayouter lays out each non-trivial component on its own, and
    /// treeLayouter arranges the reduced graph in which each such component is stood in for by a
    /// dummy node.
    /// </summary>
    public class TPL : RCR
    {
        /// <summary>
        /// Read and written through IT. IJR runs it for the pass that includes the dummy nodes.
        /// </summary>
        private PLR treeLayouter;
        /// <summary>
        /// Read and written through VJR. It is run directly on the whole graph in the shortcut
        /// cases of AJ, or once per component of more than two nodes.
        /// </summary>
        private PLR coreLayouter;
        /// <summary>
        /// Read and written through JJR. When set, AJ may mirror the whole drawing at the end.
        /// </summary>
        private bool mirrorEnabled;
        /// <summary>
        /// Only the core layouter is set here. treeLayouter stays null until IT is assigned, so SJ
        /// returns false until then.
        /// </summary>
        public TPL(PLR coreLayouter)
        {
            this.coreLayouter = coreLayouter;
        }

        /// <summary>
        /// Key under which IJR registers the DummyNodeProvider while the tree layouter runs. The
        /// key is removed again right after that run.
        /// </summary>
        public static readonly object KI = "y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";
        /// <summary>
        /// Reports whether the stage can run: both layouters must have been assigned. The graph
        /// argument is not inspected.
        /// </summary>
        public virtual bool SJ(JCR graph)
        {
            return treeLayouter != null && coreLayouter != null;
        }
        /// <summary>
        /// Either hands the graph straight to coreLayouter, or performs the component-replacement
        /// process described for the class. That process runs in three phases: per-component core
        /// layouts with dummy creation, one tree layout, and placement of each component at its
        /// dummy. The order matters because phase three reads the dummy edges' geometry that only
        /// the tree pass produces.
        /// </summary>
        public virtual void AJ(JCR graph)
        {
            // These sets come from the graph as given. The replacement loop below uses them, not
            // the sets computed after the edge passes.
            TAR[] components = ULR.S(graph);
            // Shortcut: ULR.S yielded one set that holds all graph.RA nodes. Here the core
            // layouter handles the whole graph, directly when LRR.K holds and otherwise wrapped in
            // a ZQR.
            if (components.Length == 1 && components[0].Count == graph.RA)
            {
                if(LRR.K(graph))
                {
                    coreLayouter.AJ(graph);
                    return;
                }
                else
                {
                    new ZQR(coreLayouter).AJ(graph);
                    return;
                }
            }
            // When LRR.T holds, the core layouter takes the whole graph, and no dummy nodes or
            // component moves happen.
            if(LRR.T(graph))
            {
                coreLayouter.AJ(graph);
                return;
            }
            // graph.PR is applied to every edge, ULR.S is called again, and PR is applied to every
            // edge once more. The second result only feeds the single-set check below.
            PXR edges = graph.GA();
            while (edges.Q)
            {
                graph.PR(edges.UR);
                edges.P();
            }
            TAR[] reversedComponents = ULR.S(graph);
            PXR restoredEdges = graph.GA();
            while (restoredEdges.Q)
            {
                graph.PR(restoredEdges.UR);
                restoredEdges.P();
            }
            // Same shortcut as above, tested on the sets found between the two PR passes.
            if (reversedComponents.Length == 1 && reversedComponents[0].Count == graph.RA)
            {
                if (LRR.K(graph))
                {
                    coreLayouter.AJ(graph);
                    return;
                }
                else
                {
                    new ZQR(coreLayouter).AJ(graph);
                    return;
                }
            }
            // componentEdges is index-aligned with components: componentEdges[i] holds the edges
            // of components[i]. Each ComponentInfo added to infos keeps both.
            VDL hider = new VDL(graph);
            FTL dummyNodes = new COL();
            YXR[] componentEdges = ULR.L(graph, components);
            DXR infos = new KRA();
            // The hider is prepared with M before any component is visited. It is called again
            // after each handled component, so every iteration starts from the same hider state.
            hider.M();
            for (int i = 0; i < components.Length; i++)
            {
                TAR component = components[i];
                YXR edgesOfComponent = componentEdges[i];
                component.HA();
                // Sets of one or two nodes get no core layout, no dummy node and no info entry.
                // They stay in the graph as they are for the tree layouter.
                if(component.Count > 2)
                {
                    // The component's edges go to VDL.RR before the core layout. location is taken
                    // from graph.DL before coreLayouter moves anything, and the dummy is later
                    // placed there.
                    VDL.RR(graph, edgesOfComponent.ZA());
                    QP location = graph.DL();
                    coreLayouter.AJ(graph);
                    // Starting at MaxValue and MinValue lets the first node or bend replace all
                    // four values.
                    double minX, minY, maxX, maxY;
                    minX = minY = double.MaxValue;
                    maxX = maxY = double.MinValue;
                    IRR nodeCursor = component.EA();
                    // The cursor is advanced once before the loop, so the first node it yields is
                    // left out of the bounds. That node is not moved later either.
                    nodeCursor.P();
                    while(nodeCursor.Q)
                    {
                        JGR nodeLayout = graph.KL(nodeCursor.IR);
                        minX = System.Math.Min(minX, nodeLayout.W);
                        minY = System.Math.Min(minY, nodeLayout.M);
                        maxX = System.Math.Max(maxX, nodeLayout.W + nodeLayout.I);
                        maxY = System.Math.Max(maxY, nodeLayout.M + nodeLayout.V);
                        nodeCursor.P();
                    }
                    // Only bend points W(j) widen the bounds. Edge end points are not counted
                    // separately.
                    PXR edgeCursor = edgesOfComponent.ZA();
                    while(edgeCursor.Q)
                    {
                        SGR edgeLayout = graph.CL(edgeCursor.UR);
                        for (int j = 0; j < edgeLayout.U(); j++)
                        {
                            IP point = edgeLayout.W(j);
                            minX = System.Math.Min(minX, point.R);
                            minY = System.Math.Min(minY, point.L);
                            maxX = System.Math.Max(maxX, point.R);
                            maxY = System.Math.Max(maxY, point.L);
                        }
                        edgeCursor.P();
                    }
                    nodeCursor = component.EA();
                    nodeCursor.P();
                    // The dummy takes the bounds' size and the pre-layout location. For example,
                    // nodes spanning x 20..140 and y 40..100 give a 120 by 60 dummy.
                    VAR dummy = graph.KR();
                    dummyNodes.K(dummy);
                    JGR dummyLayout = graph.KL(dummy);
                    dummyLayout.T(maxX - minX, maxY - minY);
                    dummyLayout.J(location.R, location.L);
                    // The dummy is tied to the component by a new edge from component.HA(). Phase
                    // three reads this edge's route and direction to decide how to orient the
                    // component.
                    OXR dummyEdge = graph.GR(component.HA(), dummy);
                    hider.F(component);
                    hider.M();
                    // Bounds are stored in the core layout's coordinates, since phase three maps
                    // positions relative to them.
                    ComponentInfo info = new ComponentInfo();
                    info.Edge = dummyEdge;
                    info.Node = dummy;
                    info.Bounds = new ZP.DP(minX, minY, maxX - minX, maxY - minY);
                    info.Nodes = component;
                    info.Edges = componentEdges[i];
                    infos.K(info);
                }
            }
            // After all components are handled, hider.O is called. Then every node of each
            // recorded component except the first yielded by its cursor is passed to hider.F,
            // before the tree pass runs.
            hider.O();
            for (int i = 0; i < infos.Count; i++)
            {
                ComponentInfo info = (ComponentInfo)infos.UA(i);
                IRR nodeCursor = info.Nodes.EA();
                nodeCursor.P();
                while(nodeCursor.Q)
                {
                    hider.F(nodeCursor.IR);
                    nodeCursor.P();
                }
            }
            // The provider answers K(dummy) with true, so the tree layouter can tell dummy nodes
            // apart while the provider is registered.
            BXR dummyNodeMap = new DummyNodeProvider(dummyNodes);
            IJR(graph, dummyNodeMap);
            hider.O();
            // Each counter sums the node counts of the components, positive when not flipped and
            // negative when flipped on that axis. They decide the optional whole-drawing mirror.
            int horizontalBalance = 0;
            int verticalBalance = 0;
            for (int i = 0; i < infos.Count; i++)
            {
                ComponentInfo info = (ComponentInfo)infos.UA(i);
                // The dummy edge's source port is saved here, before the edge is passed to
                // graph.DR. Edges leaving the anchor node take it over below.
                IP sourcePort = graph.CL(info.Edge).J;
                SGR dummyEdgeLayout = graph.CL(info.Edge);
                bool horizontal;
                // Orientation comes from the first segment of the dummy edge. For example, source
                // (0,0) with a first bend at (80,10) gives 80 > 10, so the segment is horizontal.
                if (dummyEdgeLayout.U() > 0)
                {
                    IP source = graph.YS(info.Edge);
                    IP firstBend = dummyEdgeLayout.W(0);
                    horizontal = System.Math.Abs(source.R - firstBend.R) > System.Math.Abs(source.L - firstBend.L);
                }
                else
                {
                    IP source = graph.YS(info.Edge);
                    IP target = graph.PS(info.Edge);
                    horizontal = System.Math.Abs(source.R - target.R) > System.Math.Abs(source.L - target.L);
                }
                JGR dummyLayout = graph.KL(info.Node);
                // Positions are mapped relative to the bounds center and then placed around the
                // dummy's center. With originX 10, centerX 200 and a node center x of 30, the
                // result is 220, or 180 when flipped.
                double originX = info.Bounds.WR + dummyLayout.I / 2;
                double originY = info.Bounds.MR + dummyLayout.V / 2;
                double centerX = dummyLayout.W + dummyLayout.I / 2;
                double centerY = dummyLayout.M + dummyLayout.V / 2;
                IRR nodeCursor = info.Nodes.EA();
                graph.KL(nodeCursor.IR);
                // A component is flipped on an axis when the dummy ended up left of, or above, its
                // anchor. For example, a source x of 100 and a target x of 60 set flipX.
                bool flipX = graph.PS(info.Edge).R < graph.YS(info.Edge).R;
                bool flipY = graph.PS(info.Edge).L < graph.YS(info.Edge).L;
                // The dummy edge is passed to graph.DR only after its source, target, bends and
                // port have been read.
                graph.DR(info.Edge);
                horizontalBalance += flipX ? -info.Nodes.Count : info.Nodes.Count;
                verticalBalance += flipY ? -info.Nodes.Count : info.Nodes.Count;
                // The first node is skipped again: the tree layouter placed it, so it is not
                // moved.
                nodeCursor.P();
                while(nodeCursor.Q)
                {
                    JGR nodeLayout = graph.KL(nodeCursor.IR);
                    double x = nodeLayout.W + nodeLayout.I / 2;
                    double y = nodeLayout.M + nodeLayout.V / 2;
                    if(flipX)
                    {
                        x = centerX - (x - originX);
                    }
                    else
                    {
                        x = centerX + (x - originX);
                    }
                    if(flipY)
                    {
                        y = centerY - (y - originY);
                    }
                    else
                    {
                        y = centerY + (y - originY);
                    }
                    // The mapping works on centers, while J takes the top-left corner, so half the
                    // width and height are subtracted back.
                    nodeLayout.J(x - nodeLayout.I / 2, y - nodeLayout.V / 2);
                    nodeCursor.P();
                }
                DXR points = new KRA(6);
                PXR edgeCursor = info.Edges.ZA();
                while(edgeCursor.Q)
                {
                    points.Clear();
                    SGR edgeLayout = graph.CL(edgeCursor.UR);
                    points.Clear();
                    for (int j = 0; j < edgeLayout.U(); j++)
                    {
                        IP point = edgeLayout.W(j);
                        double px = point.R;
                        double py = point.L;
                        if(flipX)
                        {
                            px = centerX - (px - originX);
                        }
                        else
                        {
                            px = centerX + (px - originX);
                        }
                        if(flipY)
                        {
                            py = centerY - (py - originY);
                        }
                        else
                        {
                            py = centerY + (py - originY);
                        }
                        points.K(new IP(px, py));
                    }
                    edgeLayout.V();
                    for (int j = 0; j < points.Count; j++)
                    {
                        IP bend = (IP)points.UA(j);
                        edgeLayout.I(bend.R, bend.L);
                    }
                    // Edges whose Q is the component's HA node are compared by reference. They get
                    // the dummy edge's source port, and only their target port is mirrored.
                    if ((object)edgeCursor.UR.Q == (object)info.Nodes.HA())
                    {
                        IP targetPort = edgeLayout.T;
                        edgeLayout.T = new IP(flipX ? -targetPort.R : targetPort.R, flipY ? -targetPort.L : targetPort.L);
                        edgeLayout.J = sourcePort;
                        IP sourcePoint = graph.YS(edgeCursor.UR);
                        // The bend after the source is the first bend, or the target point when
                        // the edge has no bends.
                        IP next = edgeLayout.U() > 0 ? edgeLayout.W(0) : graph.PS(edgeCursor.UR);
                        FXR path = graph.JS(edgeCursor.UR);
                        // An elbow point is added so that the first segment matches the dummy
                        // edge's orientation. For example, source (0,0) with next (50,30) adds
                        // (50,0) when horizontal, or (0,30) otherwise.
                        if(horizontal)
                        {
                            path.V(new IP(next.R, sourcePoint.L));
                        }
                        else
                        {
                            path.V(new IP(sourcePoint.R, next.L));
                        }
                        graph.CS(edgeCursor.UR, path);
                    }
                    else
                    {
                        // For every other edge, both the source port and the target port are
                        // mirrored here.
                        IP port = edgeLayout.J;
                        edgeLayout.J = new IP(flipX ? -port.R : port.R, flipY ? -port.L : port.L);
                        IP targetPort = edgeLayout.T;
                        edgeLayout.T = new IP(flipX ? -targetPort.R : targetPort.R, flipY ? -targetPort.L : targetPort.L);
                    }
                    edgeCursor.P();
                }
                // The dummy node goes to graph.FR once its component has been moved.
                graph.FR(info.Node);
            }
            // The whole drawing is mirrored on an axis only if JJR is set and that axis's balance
            // is negative. For example, flipped components of 5 nodes and unflipped ones of 3 give
            // -2, which triggers the mirror.
            if(JJR)
            {
                if(horizontalBalance < 0 || verticalBalance < 0)
                {
                    IRR allNodes = graph.CA();
                    while(allNodes.Q)
                    {
                        VAR node = allNodes.IR;
                        JGR nodeLayout = graph.KL(node);
                        if(horizontalBalance < 0)
                        {
                            // The node's rectangle is mirrored about x = 0. For example, x 10 with
                            // width 30 (span 10..40) becomes x -40 (span -40..-10).
                            nodeLayout.J(-nodeLayout.W - nodeLayout.I, nodeLayout.M);
                        }
                        if(verticalBalance < 0)
                        {
                            nodeLayout.J(nodeLayout.W, -nodeLayout.M - nodeLayout.V);
                        }
                        // For each edge from node.QR, both ports and every path point are negated
                        // on the mirrored axes, matching the node mirror.
                        PXR outEdges = node.QR();
                        while(outEdges.Q)
                        {
                            OXR edge = outEdges.UR;
                            SGR edgeLayout = graph.CL(edge);
                            IP port = edgeLayout.J;
                            edgeLayout.J = new IP(horizontalBalance < 0 ? -port.R : port.R, verticalBalance < 0 ? -port.L : port.L);
                            port = edgeLayout.T;
                            edgeLayout.T = new IP(horizontalBalance < 0 ? -port.R : port.R, verticalBalance < 0 ? -port.L : port.L);
                            FXR path = graph.JS(edge);
                            // The path is walked cell by cell from WR through U() until null,
                            // replacing each point. CS then writes the path back to the edge.
                            for (GRR cell = path.WR; cell != null; cell = cell.U())
                            {
                                IP point = (IP)cell.M;
                                cell.M = new IP(horizontalBalance < 0 ? -point.R : point.R, verticalBalance < 0 ? -point.L : point.L);
                            }
                            graph.CS(edge, path);
                            outEdges.P();
                        }
                        allNodes.P();
                    }
                }
            }
            // infos is local to this call, so clearing it only drops the references it holds.
            infos.Clear();
        }
        /// <summary>
        /// Per-component record filled in phase one and read in phase three: the dummy node and
        /// dummy edge, bounds in core-layout coordinates, and the component's nodes and edges.
        /// </summary>
        internal sealed class ComponentInfo
        {
            public VAR Node;
            public OXR Edge;
            public ZP Bounds;
            public TAR Nodes;
            public YXR Edges;
        }
        /// <summary>
        /// A BXR that supports only the boolean query K. O, G and F throw NotSupportedException.
        /// </summary>
        internal sealed class DummyNodeProvider : BXR
        {
            private FTL dummyNodes;
            internal DummyNodeProvider(FTL dummyNodes)
            {
                this.dummyNodes = dummyNodes;
            }
            public object O(object key)
            {
                throw new System.NotSupportedException("Objects not supported!");
            }
            /// <summary>
            /// Returns true exactly for nodes created as dummies in this AJ call.
            /// </summary>
            public bool K(object key)
            {
                return dummyNodes.Contains(key);
            }
            public double G(object key)
            {
                throw new System.NotSupportedException("doubles not supported!");
            }
            public int F(object key)
            {
                throw new System.NotSupportedException("ints not supported!");
            }
        }
        /// <summary>
        /// Runs IT with dummyNodeMap registered under KI, then removes the key. A subclass may
        /// override this to change how the tree pass runs.
        /// </summary>
        protected virtual void IJR(JCR graph, BXR dummyNodeMap)
        {
            PLR layouter = IT;
            graph.WL(KI, dummyNodeMap);
            layouter.AJ(graph);
            graph.ML(KI);
        }
        /// <summary>
        /// Tree layouter run by IJR. Must be set for SJ to return true.
        /// </summary>
        public virtual PLR IT
        {
            get
            {
                return treeLayouter;
            }
            set
            {
                treeLayouter = value;
            }
        }
        /// <summary>
        /// Core layouter, the same one the constructor receives.
        /// </summary>
        public virtual PLR VJR
        {
            get
            {
                return coreLayouter;
            }
            set
            {
                coreLayouter = value;
            }
        }
        /// <summary>
        /// Enables the optional whole-drawing mirror at the end of AJ.
        /// </summary>
        public virtual bool JJR
        {
            get
            {
                return mirrorEnabled;
            }
            set
            {
                mirrorEnabled = value;
            }
        }
    }
    /// <summary>
    /// Runs its core layout (UV) on a reduced graph. Edges marked under CI and edges outside
    /// XLR.W's result are set aside via BR and ER around UV. The non-tree edges are then passed to
    /// an optional router through a boolean edge map.
    /// </summary>
    public class FPL : ZE
    {
        /// <summary>
        /// Optional router run by FJR. When it is null, the non-tree edges get no further
        /// treatment.
        /// </summary>
        private PLR nonTreeEdgeRouter;
        /// <summary>
        /// Optional key under which FJR registers the non-tree edge map while the router runs.
        /// </summary>
        private object nonTreeEdgeSelectionKey;
        public FPL()
        {
        }
        /// <summary>
        /// Key of an optional edge provider. Edges it answers true for are set aside before UV and
        /// counted as non-tree edges afterwards.
        /// </summary>
        public static readonly object CI = "TreeReductionStage#NON_TREE_EDGES_DPKEY";
        /// <summary>
        /// Returns true for any graph.
        /// </summary>
        public override bool SJ(JCR graph)
        {
            return true;
        }
        /// <summary>
        /// Links the components found among a group's non-group children with one edge each to a
        /// shared representative. For example, children a (component 0, rep r0), b (component 1,
        /// rep r1) and c (component 1) give one edge r0→r1; after that, reps[1] is r0, so c adds
        /// nothing.
        /// </summary>
        private static YXR CreateGroupConnectors(VAR groupNode, EKL grouping, BXR componentIndex, VAR[] representatives)
        {
            YXR connectors = new YXR();
            zaldaNia.jalsaTro.Algorithms.Graph graph = grouping.M;
            VAR first = null;
            for (IRR childCursor = grouping.K(groupNode).EA(); childCursor.Q; childCursor.P())
            {
                VAR child = childCursor.IR;
                if (!grouping.G(child))
                {
                    int index = componentIndex.F(child);
                    VAR representative = representatives[index];
                    // The first non-group child fixes the representative that all later distinct
                    // components get connected to.
                    if (first == null)
                    {
                        first = representative;
                        continue;
                    }
                    if (representative == first)
                    {
                        continue;
                    }
                    connectors.K(graph.GR(first, representative));
                    // The slot is overwritten with first, so later children of the same component,
                    // including children of other groups, see first and need no new edge.
                    representatives[index] = first;
                }
            }
            return connectors;
        }
        /// <summary>
        /// Builds temporary connector edges inside groups. This happens only when EKL.RR holds and
        /// URR.U does not. URR.R numbers the components into componentIndex, and each component
        /// gets one representative node.
        /// </summary>
        private static YXR CreateConnectorEdges(JCR graph)
        {
            YXR connectors = new YXR();
            if (EKL.RR(graph))
            {
                if (!URR.U(graph))
                {
                    KRR componentIndex = UZL.S();
                    int componentCount = URR.R(graph, componentIndex);
                    VAR[] representatives = new VAR[componentCount];
                    TDL componentHider = new TDL(graph, componentIndex);
                    // componentHider.O(i) is applied before choosing each representative, so
                    // ULR.I, ULR.O and graph.IA are queried per component index. componentHider.P
                    // runs once all are chosen.
                    for (int i = 0; i < componentCount; i++)
                    {
                        componentHider.O(i);
                        VAR representative;
                        if (ULR.I(graph))
                        {
                            representative = ULR.O(graph);
                        }
                        else
                        {
                            representative = graph.IA;
                        }
                        representatives[i] = representative;
                    }
                    componentHider.P();
                    EKL grouping = new EKL(graph);
                    // Only group nodes among the children of grouping.T are visited. grouping.H is
                    // called once the connectors are built.
                    for (IRR nodeCursor = grouping.O(grouping.T).EA(); nodeCursor.Q; nodeCursor.P())
                    {
                        VAR node = nodeCursor.IR;
                        if (grouping.G(node))
                        {
                            connectors.RA(CreateGroupConnectors(node, grouping, (BXR)componentIndex, representatives));
                        }
                    }
                    grouping.H();
                }
            }
            return connectors;
        }
        /// <summary>
        /// The order of steps matters. Marked edges are set aside first, connectors are added
        /// before the tree edges are computed, non-tree edges are put through BR before UV and ER
        /// after it, and connectors go to DR before routing.
        /// </summary>
        public override void AJ(JCR graph)
        {
            // If there is no provider under CI, markedEdges stays empty and later steps only
            // handle non-tree edges.
            BXR marked = graph.IR(CI);
            YXR markedEdges = new YXR();
            if (marked != null)
            {
                for (PXR edgeCursor = graph.GA(); edgeCursor.Q; edgeCursor.P())
                {
                    if (marked.K(edgeCursor.UR))
                    {
                        graph.BR(edgeCursor.UR);
                        markedEdges.K(edgeCursor.UR);
                    }
                }
            }
            // The connectors are already in the graph when URR.L and XLR.W run below, and they
            // stay there through UV.
            YXR connectors = CreateConnectorEdges(graph);
            TAR groupNodes = CollectGroupNodes(graph);
            VDL hider = null;
            // Only when group nodes exist is a hider created and given them. It receives O after
            // the edge lists are built.
            if (!groupNodes.P)
            {
                hider = new VDL(graph);
                hider.F(groupNodes);
            }
            // removedEdges is taken before XLR.W computes the tree edges, and each of its edges
            // goes to graph.DR afterwards.
            YXR removedEdges = URR.L(graph);
            YXR treeEdges = XLR.W(graph);
            // Starts as a list of every current edge, and GR is then applied with the tree edges.
            YXR nonTreeEdges = new YXR(graph.GA());
            nonTreeEdges.GR(treeEdges);
            for (PXR edgeCursor = removedEdges.ZA(); edgeCursor.Q; edgeCursor.P())
            {
                graph.DR(edgeCursor.UR);
            }
            COL nonTreeEdgeSet = new COL(nonTreeEdges);
            if (hider != null)
            {
                hider.O();
                for (IRR nodeCursor = groupNodes.EA(); nodeCursor.Q; nodeCursor.P())
                {
                    for (PXR edgeCursor = nodeCursor.IR.DR(); edgeCursor.Q; edgeCursor.P())
                    {
                        OXR edge = edgeCursor.UR;
                        if (nonTreeEdgeSet.K(edge))
                        {
                            nonTreeEdges.K(edge);
                        }
                    }
                }
            }
            // Non-tree edges are put through BR before UV and through ER right after it, so UV
            // runs on the graph as those BR calls leave it.
            for (PXR edgeCursor = nonTreeEdges.ZA(); edgeCursor.Q; edgeCursor.P())
            {
                graph.BR(edgeCursor.UR);
            }
            UV(graph);
            for (PXR edgeCursor = nonTreeEdges.ZA(); edgeCursor.Q; edgeCursor.P())
            {
                graph.ER(edgeCursor.UR);
            }
            // Marked edges get the same ER treatment and are then merged into nonTreeEdges, so the
            // router treats both alike.
            for (PXR edgeCursor = markedEdges.ZA(); edgeCursor.Q; edgeCursor.P())
            {
                graph.ER(edgeCursor.UR);
            }
            nonTreeEdges.RA(markedEdges);
            // The map holds true for every non-tree or marked edge. graph.LL receives it after
            // FJR, so it lives only for the routing step.
            NXR nonTreeEdgeMap = graph.RL();
            for (PXR edgeCursor = nonTreeEdges.ZA(); edgeCursor.Q; edgeCursor.P())
            {
                nonTreeEdgeMap.Z(edgeCursor.UR, true);
            }
            // Connector edges go to graph.DR after UV and before FJR.
            for (PXR edgeCursor = connectors.ZA(); edgeCursor.Q; edgeCursor.P())
            {
                graph.DR(edgeCursor.UR);
            }
            FJR(graph, nonTreeEdgeMap);
            graph.LL(nonTreeEdgeMap);
        }
        /// <summary>
        /// Collects the group nodes for which grouping.O returns a non-empty result. It returns an
        /// empty TAR when EKL.RR is false.
        /// </summary>
        private static TAR CollectGroupNodes(JCR graph)
        {
            TAR groupNodes = new TAR();
            if (EKL.RR(graph))
            {
                EKL grouping = new EKL(graph);
                for (IRR nodeCursor = graph.CA(); nodeCursor.Q; nodeCursor.P())
                {
                    VAR node = nodeCursor.IR;
                    if (!grouping.G(node))
                    {
                        continue;
                    }
                    if (!grouping.O(node).P)
                    {
                        groupNodes.K(node);
                    }
                }
                grouping.H();
            }
            return groupNodes;
        }
        /// <summary>
        /// Runs the router, if one is set, with the non-tree edge map. The map is reachable under
        /// ZJR when a key is set, and also through Marked when the router is a NonTreeEdgeRemover.
        /// </summary>
        protected virtual void FJR(JCR graph, NXR nonTreeEdgeMap)
        {
            if (nonTreeEdgeRouter != null)
            {
                BXR previous = null;
                // Any provider already registered under the key is saved here and put back after
                // the router has run.
                if (nonTreeEdgeSelectionKey != null)
                {
                    previous = graph.IR(nonTreeEdgeSelectionKey);
                    graph.WL(nonTreeEdgeSelectionKey, nonTreeEdgeMap);
                }
                if (nonTreeEdgeRouter is NonTreeEdgeRemover)
                {
                    ((NonTreeEdgeRemover)nonTreeEdgeRouter).Marked = nonTreeEdgeMap;
                }
                nonTreeEdgeRouter.AJ(graph);
                graph.ML(nonTreeEdgeSelectionKey);
                if (previous != null)
                {
                    graph.WL(nonTreeEdgeSelectionKey, previous);
                }
            }
        }
        /// <summary>
        /// Router returned by QJR. It applies RZR.P to every edge that Marked answers true for, and
        /// does nothing while Marked is null.
        /// </summary>
        internal class NonTreeEdgeRemover : PLR
        {
            internal BXR Marked;
            public NonTreeEdgeRemover()
            {
            }
            public virtual bool SJ(JCR graph)
            {
                return true;
            }
            public virtual void AJ(JCR graph)
            {
                if (Marked != null)
                {
                    for (PXR edgeCursor = graph.GA(); edgeCursor.Q; edgeCursor.P())
                    {
                        if (Marked.K(edgeCursor.UR))
                        {
                            RZR.P(graph, edgeCursor.UR);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Router run by FJR. Assigning QJR() makes FJR fill in its Marked map.
        /// </summary>
        public virtual PLR DJR
        {
            get
            {
                return nonTreeEdgeRouter;
            }
            set
            {
                nonTreeEdgeRouter = value;
            }
        }
        /// <summary>
        /// Selection key for the non-tree edge map.
        /// </summary>
        public virtual object ZJR
        {
            get
            {
                return nonTreeEdgeSelectionKey;
            }
            set
            {
                nonTreeEdgeSelectionKey = value;
            }
        }
        /// <summary>
        /// Returns a new NonTreeEdgeRemover each call. Its Marked is set only when FJR runs it.
        /// </summary>
        public virtual PLR QJR()
        {
            return new NonTreeEdgeRemover();
        }
    }
    /// <summary>
    /// Orders edges by the graph.PL value of their target nodes. The graph is taken from the first
    /// target's D, cast to JCR.
    /// </summary>
    public class DPL : System.Collections.IComparer, MWR.EUR
    {
        public DPL()
        {
        }
        public virtual int Compare(object first, object second)
        {
            VAR firstTarget = ((OXR)first).P;
            VAR secondTarget = ((OXR)second).P;
            JCR graph = (JCR)firstTarget.D;
            // The difference is scaled by 100 before DOL.R. For example, PL values 3.25 and 3.20
            // give 100 × 0.05 = 5.
            return DOL.R(100d * (graph.PL(firstTarget) - graph.PL(secondTarget)));
        }
    }
    public enum ABR : sbyte
    {
        R = 0,
        L = 1,
    }
    public interface AHR
    {
        object S { get; }
    }
    internal interface AIA
    {
        bool O(zaldaNia.jalsaTro.Algorithms.Graph R, VAR L, VAR S);
        void K(zaldaNia.jalsaTro.Algorithms.Graph R, int[] L, int[] S);
        System.Collections.IComparer G(zaldaNia.jalsaTro.Algorithms.Graph R, FXR[] L, int[] S);
        void F(zaldaNia.jalsaTro.Algorithms.Graph R, ETR L, bool S);
        void D(zaldaNia.jalsaTro.Algorithms.Graph R, ETR L, bool S);
        void Z(zaldaNia.jalsaTro.Algorithms.Graph R, HTR L, ETR S);
        void Q();
    }
    internal interface AOA
    {
        void I(TOA R);
        void V(HOA R);
        void J(DXR R);
        void T(RKA R);
        void O();
    }
    public interface AOR
    {
        object S { get; }
        void U();
        ROR W(object R, object L);
        ROR W(object R, object L, int S);
        ROR W(object R, object L, int S, int U);
        ROR M(object R, object L);
        ROR M(object R, object L, int S);
        ROR M(object R, object L, int S, int U);
        ROR I(object R, object L);
        ROR V(object R);
        ROR J(object R);
        void T(object R);
    }
    public enum ARR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
        U = 3,
        W = 4,
        M = 5,
        I = 6,
        V = 7,
        J = 8,
        T = 9,
        O = 10,
        K = 11,
        G = 12,
        F = 13,
    }
    public enum AUR : sbyte
    {
        R = 0,
        L = 1,
    }
    public interface AVR
    {
        object W { get; }
        void M();
        void I(object R, object L);
        void V(object R, object L);
        void J(object R);
        void T(object R);
    }
    internal interface BCA
    {
        double W(BCA R);
        double M();
        ECA I(BCA R, ECA L);
        double V(BCA R);
        double J(BCA R);
        [System.Runtime.CompilerServices.SpecialName]
        double T();
        [System.Runtime.CompilerServices.SpecialName]
        double O();
        [System.Runtime.CompilerServices.SpecialName]
        double K();
        [System.Runtime.CompilerServices.SpecialName]
        bool G();
    }
    /// <summary>
    /// Single-bit flags R through J, plus combined members.
    /// </summary>
    [System.Flags]
    public enum BFR : int
    {
        R = (1 << 0),
        L = (1 << 1),
        S = (1 << 2),
        U = (1 << 3),
        W = (1 << 4),
        M = (1 << 5),
        I = (1 << 6),
        V = (1 << 7),
        J = (1 << 8),
        /// <summary>
        /// T = L | W = 2 | 16 = 18.
        /// </summary>
        T = (L | W),
        O = V,
        /// <summary>
        /// K = 63, the six low bits R through M together.
        /// </summary>
        K = ((1 << 6) - 1),
        /// <summary>
        /// G = I | V | J = 64 + 128 + 256 = 448. O is another name for V (128).
        /// </summary>
        G = (I | V | J),
    }
    public enum BIR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
        U = 3,
    }
    internal interface BLA
    {
        [System.Runtime.CompilerServices.SpecialName]
        bool R();
    }
    public enum BLR
        : int
    {
        R = -1,
        L = 0,
        S = 1,
    }
    internal interface BNA : TYA
    {
        [System.Runtime.CompilerServices.SpecialName]
        YXR ZR();
        [System.Runtime.CompilerServices.SpecialName]
        PXR QR();
        [System.Runtime.CompilerServices.SpecialName]
        void YR(OXL R);
        [System.Runtime.CompilerServices.SpecialName]
        void PR(NXR R);
        [System.Runtime.CompilerServices.SpecialName]
        VAR TR();
        [System.Runtime.CompilerServices.SpecialName]
        VAR JR();
    }
    internal interface BQA
    {
        [System.Runtime.CompilerServices.SpecialName]
        object M();
    }
    public interface BTR
    {
        void R(JCR R, ETR L);
        void L(JCR R, ETR L, OXR S);
        void S(JCR R, ETR L);
    }
    internal interface BUA
    {
        void R(JCR R, KRR L, KRR S);
        VAR L(JCR R, OXR L, KRR S, KRR U);
        void S(JCR R, KRR L, KRR S);
    }
    internal interface BXA
    {
        BXA V(BXA R);
        BXA J(BXA R);
        BXA T(BXA R);
        int O();
        BXA K();
        int G(object R);
        double F();
    }
    /// <summary>
    /// Keyed lookup interface: O returns an object, F an int, G a double and K a bool for a key.
    /// TPL's DummyNodeProvider supports only K.
    /// </summary>
    public interface BXR
    {
        object O(object R);
        int F(object R);
        double G(object R);
        bool K(object R);
    }
    public interface CDL
    {
        void L(DXR R);
        void S();
    }
    public enum CFR : sbyte
    {
        R = -1,
        L = 0,
        S = 1,
        U = 2,
    }
    public interface CRR
    {
        IRR U(zaldaNia.jalsaTro.Algorithms.Graph R);
    }
    public interface CTL
    {
        int V();
        bool J { get; }
        bool O(object R);
        bool T(object R);
        object K(object R);
        object G(object R, object L);
        object F(object R);
        void D(CTL R);
        void Z();
        FTL Q();
        DRA P();
        FTL H();
        bool Equals(object o);
        int GetHashCode();
    }
    internal interface DEA
    {
        int LR(zaldaNia.jalsaTro.Algorithms.Graph R, VAR L, VAR S, NXR U, NXR W, int M, KRA I, KRA V, NXR J, NXR T);
    }
    /// <summary>
    /// Values are 0 and powers of two, but the enum carries no [Flags] attribute.
    /// </summary>
    public enum DFR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
        U = 4,
        W = 8,
    }
    internal interface DOA
    {
        bool M(TOA R);
        double I(TOA R);
    }
    public interface DRA : System.Collections.ICollection, System.Collections.Generic.ICollection<object>
    {
        bool K(object R);
        bool G(DRA R);
        void Clear();
        bool Contains(object o);
        bool BR(DRA R);
        bool P { get; }
        QE YR();
        bool Remove(object o);
        bool GR(DRA R);
        bool FR(DRA R);
        int Count { get; }
        object[] HR();
        System.Array HR(System.Array R);
    }
    internal interface DXA
    {
        VAR U();
        bool W();
        void M();
        void I(VAR R, int L);
        void V(VAR R, int L);
    }
    /// <summary>
    /// List form of DRA. In TPL, K(object) appends to infos and UA(i) reads entry i.
    /// </summary>
    public interface DXR : DRA, System.Collections.IList, System.Collections.Generic.IList<object>
    {
        bool K(object R);
        bool G(DRA R);
        void K(int R, object L);
        bool G(int R, DRA L);
        object UA(int R);
        int IndexOf(object o);
        int AA(object R);
        ZXR PR();
        ZXR PR(int R);
        bool Remove(object o);
        bool GR(DRA R);
        object SA(int R);
        object LA(int R, object L);
        DXR WA(int R, int L);
        void Clear();
        bool Contains(object o);
        int Count { get; }
    }
    internal interface DYA
    {
        void FR(EYA R);
        [System.Runtime.CompilerServices.SpecialName]
        YXR DR();
    }
    public interface DZL : NJL
    {
        System.Collections.IComparer JR();
    }
    public enum EER : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
        U = 3,
    }
    public enum EFR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
    }
    public enum EIR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
        U = 3,
        W = 4,
        M = 5,
        I = 6,
        V = 7,
        J = 8,
        T = 9,
        O = 10,
        K = 11,
        G = 12,
        F = 13,
        D = 14,
        Z = 15,
    }
    public enum EKR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
        U = 3,
    }
    internal interface ELA
    {
        [System.Runtime.CompilerServices.SpecialName]
        void R(bool R);
    }
    public enum ELR : int
    {
        R = 0,
        L = 1,
        S = 2,
        U = 3,
        W = 4,
    }
    internal interface EQA
    {
        [System.Runtime.CompilerServices.SpecialName]
        KQA I();
    }
    internal interface ESA
    {
        BCA SR(YKA R, TOA L, ECA S);
    }
    public interface ETR
    {
        QTR U(VAR R);
        YTR S(OXR R);
    }
    /// <summary>
    /// Keyed setters matching BXR's getters: D sets an object, P an int, Q a double and Z a bool.
    /// FPL calls Z(edge, true) on its NXR map.
    /// </summary>
    public interface EXR
    {
        void D(object R, object L);
        void P(object R, int L);
        void Q(object R, double L);
        void Z(object R, bool L);
    }
    internal interface FBA
    {
        void W(VEA R, VBA L, VBA S);
    }
    public interface FFL
    {
        void U(VAR R, object L);
        void W(VAR R, object L);
        VAR M();
        VAR I { get; }
        void V();
        bool J(VAR R);
        object T(VAR R);
        bool O { get; }
        int K();
    }
    /// <summary>
    /// Bit values do not follow declaration order: U is bit 1 and L is bit 2.
    /// </summary>
    [System.Flags]
    public enum FFR
        : int
    {
        R = (1 << 0),
        L = (1 << 2),
        S = (1 << 3),
        U = (1 << 1),
        W = (1 << 4),
        M = (1 << 5),
        I = (1 << 6),
        V = (1 << 7),
        /// <summary>
        /// J = 255 covers all eight single flags, R through V.
        /// </summary>
        J = (((1 << 8) - 1)),
    }
    public interface FIR
    {
        void U(JCR R, HTR L, ETR S, PTR U);
    }
    public interface FMR
    {
        void ZA(JCR R, HTR L, ETR S, PTR U);
    }
    internal interface FPA
    {
        [System.Runtime.CompilerServices.SpecialName]
        void XR(OEA R);
        [System.Runtime.CompilerServices.SpecialName]
        void RR(int R);
        void AR();
        [System.Runtime.CompilerServices.SpecialName]
        OEA LR();
        void SR();
    }
    internal interface FWA
    {
        void TR(JCR R, HTR L, ETR S);
        void OR(JCR R, NTR L, YTR S, PTR U, VAR W, OXR M);
        void KR(JCR R, NTR L, YTR S, PTR U, VAR W, OXR M);
        void GR(JCR R, HTR L, ETR S, PTR U);
        void FR(JCR R, HTR L, ETR S, PTR U);
        void DR(JCR R, HTR L, ETR S, PTR U);
        void ZR(JCR R, HTR L, ETR S, PTR U);
        void QR(JCR R, HTR L, ETR S, PTR U);
        void YR(JCR R, HTR L, ETR S, PTR U);
    }
    /// <summary>
    /// R = 0 means no flag set. L through W are bits 0 to 3.
    /// </summary>
    [System.Flags]
    public enum GFR : int
    {
        R = 0,
        L = (1 << 0),
        S = (1 << 1),
        U = (1 << 2),
        W = (1 << 3),
    }
    public interface GGR
    {
        object V { get; }
        MP J(WP R, JGR L, object S);
        FXR T(IGR R, JGR L);
        object O(MP R, JGR L);
    }
    internal interface GIA
    {
        HTR R(VAR R);
    }
    internal interface GKA
    {
        YKA Z(VAR R);
        QKA Q(OXR R);
        int P();
        [System.Runtime.CompilerServices.SpecialName]
        double H();
        [System.Runtime.CompilerServices.SpecialName]
        double XR();
        [System.Runtime.CompilerServices.SpecialName]
        double RR();
        [System.Runtime.CompilerServices.SpecialName]
        double AR();
        [System.Runtime.CompilerServices.SpecialName]
        double LR();
        [System.Runtime.CompilerServices.SpecialName]
        double SR();
        [System.Runtime.CompilerServices.SpecialName]
        double UR();
        [System.Runtime.CompilerServices.SpecialName]
        double WR();
        [System.Runtime.CompilerServices.SpecialName]
        BCA MR();
        [System.Runtime.CompilerServices.SpecialName]
        int IR();
        [System.Runtime.CompilerServices.SpecialName]
        JCR VR();
    }
    internal interface GOL : CTL
    {
        System.Collections.IComparer XR();
        object RR();
        object AR();
    }
    internal static class HCA
    {
        public const double R = 0.001d;
    }
    public enum HER : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
    }
    public enum HFR : sbyte
    {
        R = 0,
        L = 1,
    }
    public enum HIR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
        U = 3,
    }
    public enum HKR : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
    }
    public interface HLR
    {
        void AK(JCR R, TAR[] L, BXR S);
        KRR LK { set; }
        double SK { set; }
        double UK { set; }
        double WK { set; }
        double PI { set; }
    }
    internal interface HOA
    {
        void L(ZKA.DKA R, TOA L, ECA S);
    }
    public enum HQL : sbyte
    {
        R = 0,
        L = 1,
        S = 2,
    }
    internal interface HTA
    {
        void M(CKA R);
    }
    public interface HTR
    {
        int V();
        NTR W(int R);
        NTR M(BIR R, int L);
        void I(int R);
        HTR U();
    }
}
