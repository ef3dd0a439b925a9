/*
 * Builds a routed grid graph from an orthogonal shape graph and turns the grid positions later
 * found for it back into node bounds and edge end points. RouteEdges expands each node for which
 * the node model's IsAdjacent holds into four corner nodes, chained by boundary edges through the
 * start nodes of its edges, and gives every other node one routed node. Each source edge then
 * becomes a routed edge between per-edge start and end nodes, and spacing rules go onto the
 * MarkedLayoutModel as PortConnection shapes. RouteEdges must run before ApplyLayout: it fills
 * NodePortMap, EdgeStartNodes, EdgeEndNodes and EdgeOffsets, which ApplyLayout reads and then
 * disposes. The nested bundle classes reserve extra slots on a node side for the router's inactive
 * parallel-edge bundles and write the resulting rank and depth onto a master edge.
 */
using System;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using YList = zaldaNia.Algorithms.YList;

internal class OrthogonalGridLayouter
{
    /// <summary>
    /// One position along a node side. It is either a real edge (IsExtra false) or an extra
    /// placeholder that keeps room for an edge of a parallel bundle; both kinds carry the edge they
    /// belong to.
    /// </summary>
    private class EdgeSlot
    {
        private readonly Edge edge;

        private readonly bool isExtra;

        /// <summary>
        /// Layout-unit distance written by DistributeEdges as a row shift plus a scaled offset
        /// within the row. It stays 0 for a slot that DistributeEdges never reaches, such as the
        /// middle edge's own slot.
        /// </summary>
        private double offset;

        internal EdgeSlot(Edge edge, bool isExtra)
        {
            this.edge = edge;
            this.isExtra = isExtra;
        }

        [SpecialName]
        public virtual Edge GetEdge()
        {
            return edge;
        }

        [SpecialName]
        public virtual bool IsExtra()
        {
            return isExtra;
        }

        [SpecialName]
        public virtual double GetOffset()
        {
            return offset;
        }

        [SpecialName]
        public virtual void SetOffset(double value)
        {
            offset = value;
        }
    }

    /// <summary>
    /// Slot arrays for the edges on one node side, split into the edges before the middle edge and
    /// the edges after it. It also keeps one ParallelEdgeGroup per inactive bundle it finds, so
    /// that ApplyMasterEdge can later reduce each group's slot offsets to a rank and a depth.
    /// </summary>
    private class ParallelEdgeBundle
    {
        /// <summary>
        /// Null when there is no router, or when no edge on this side needs extra slots and the
        /// middle edge has no bundle; DistributeEdges then counts edges instead of slots.
        /// </summary>
        private EdgeSlot[] sourceSlots;

        private EdgeSlot[] targetSlots;

        private readonly OrthogonalParallelEdgeRouter router;

        /// <summary>
        /// Each entry is a nested ParallelEdgeGroup holding exactly one non-extra slot plus its
        /// extra slots, as both the constructor and CreateSlots build them.
        /// </summary>
        private readonly System.Collections.Generic.IList<object> groups;

        internal ParallelEdgeBundle(EdgeList before, Edge middle, EdgeList after, OrthogonalParallelEdgeRouter router, PlanarEmbedding embedding)
        {
            this.router = router;
            groups = new ObjectArrayList();
            // A flagged middle edge is swapped for its linked edge, the same choice CreateSlots
            // makes, so that both look up bundles by the same directed edge.
            Edge edge = middle;
            if (edge != null && embedding.IsEdgeFlagged(edge))
            {
                edge = embedding.GetLinkedEdge(edge);
            }

            bool hasBundle = false;
            // A bundle counts only when it is inactive and has at least one edge; that mirrors the
            // test CreateSlots uses before it adds extra slots.
            if (edge != null && router != null)
            {
                global::ParallelEdgeGroup bundle = router.GetBundle(edge);
                hasBundle = bundle != null && !bundle.GetIsActive() && bundle.GetEdgeCount() > 0;
            }

            // hasBundle forces both arrays into existence even when no before or after edge has a
            // bundle, because the middle bundle's extras are appended to them below.
            sourceSlots = CreateSlots(before, hasBundle, embedding);
            targetSlots = CreateSlots(after, hasBundle, embedding);
            if (hasBundle)
            {
                var group = new ParallelEdgeGroup(router.GetBundle(edge));
                groups.Add(group);
                // Half of the bundle, rounded down, goes on the source side and the rest on the
                // target side: a bundle size of 5 gives 2 extra source slots and 3 extra target
                // slots.
                int bundleSize = router.GetBundleSize(edge);
                int sourceCount = bundleSize / 2;
                int targetCount = bundleSize - sourceCount;
                // The existing slots keep their order and the extras follow them at the end, so
                // DistributeEdges reaches the real edges first.
                EdgeSlot[] extendedSource = new EdgeSlot[sourceSlots.Length + sourceCount];
                for (int i = 0; i < sourceSlots.Length; i++)
                {
                    extendedSource[i] = sourceSlots[i];
                }

                for (int i = sourceSlots.Length; i < extendedSource.Length; i++)
                {
                    var slot = new EdgeSlot(middle, true);
                    group.AddSlot(slot);
                    extendedSource[i] = slot;
                }

                sourceSlots = extendedSource;

                // The middle edge's own slot joins the group but goes into neither array, so its
                // offset stays 0 and acts as the reference that ApplyMasterEdge measures against.
                group.AddSlot(new EdgeSlot(middle, false));
                EdgeSlot[] extendedTarget = new EdgeSlot[targetSlots.Length + targetCount];
                for (int i = 0; i < targetSlots.Length; i++)
                {
                    extendedTarget[i] = targetSlots[i];
                }

                for (int i = targetSlots.Length; i < extendedTarget.Length; i++)
                {
                    var slot = new EdgeSlot(middle, true);
                    group.AddSlot(slot);
                    extendedTarget[i] = slot;
                }

                targetSlots = extendedTarget;
            }
        }

        internal virtual EdgeSlot[] GetSourceSlots()
        {
            return sourceSlots;
        }

        internal virtual EdgeSlot[] GetTargetSlots()
        {
            return targetSlots;
        }

        /// <summary>
        /// For each group, takes the smallest and largest slot offsets and the routed master edge,
        /// which edgeMap gives for the group's non-extra slot. It records these on the bundle for
        /// this node's end, converts the distances from the master offset into whole grid steps,
        /// and writes them as rank and depth on the routed edge and its dual. Example: min -40,
        /// master 0, max 25 and gridDistance 20 give rank 2 and depth 1.
        /// </summary>
        internal void ApplyMasterEdge(Node node, int gridDistance, MarkedLayoutModel output, IDataProvider edgeMap)
        {
            IToggleable groupIterator = CollectionExtensions.AsIterator<object>(groups);
            while (groupIterator.IsEnabled())
            {
                var group = (ParallelEdgeGroup)groupIterator.GetValue();
                // Start values that any real offset replaces. A group always has at least one
                // slot, so min and max are always overwritten.
                double min = double.MaxValue;
                double max = double.MinValue;
                double masterOffset = 0d;
                Edge masterEdge = null;
                global::ParallelEdgeGroup bundle = group.GetBundleInfo();
                IToggleable slotIterator = CollectionExtensions.AsIterator<object>(group.GetSlots());
                while (slotIterator.IsEnabled())
                {
                    var slot = (EdgeSlot)slotIterator.GetValue();
                    if (!slot.IsExtra())
                    {
                        masterOffset = slot.GetOffset();
                        masterEdge = (Edge)edgeMap.Get(slot.GetEdge());
                    }

                    min = Math.Min(slot.GetOffset(), min);
                    max = Math.Max(slot.GetOffset(), max);
                }

                // The source end stores its min and max as the first and last minimum segment; the
                // target end stores them as minimum segment and spacing. The combined branch below
                // reads these four values back.
                if (bundle.GetSourceNode() == node)
                {
                    bundle.SetMinimumFirstSegment(min);
                    bundle.SetMinimumLastSegment(max);
                    bundle.SetLeadingEdge(masterEdge);
                }
                else if (bundle.GetTargetNode() == node)
                {
                    bundle.SetMinimumSegment(min);
                    bundle.SetSpacing(max);
                    bundle.SetTrailingEdge(masterEdge);
                }

                // Thrown when the group has no non-extra slot or edgeMap has no routed edge for
                // it. The bundle setters above have already run with the null edge by then.
                if (masterEdge == null)
                {
                    throw new InvalidOperationException("No master edge representative found!");
                }

                // Both values use absolute distances, so the side an offset lies on does not
                // matter; each is floored to whole grid steps.
                int rank = LangSupport.TruncateToInt(Math.Floor(Math.Abs(min - masterOffset) / gridDistance));
                int depth = LangSupport.TruncateToInt(Math.Floor(Math.Abs(max - masterOffset) / gridDistance));
                // Once both ends have stored their master edge, and only for a bundle whose index
                // is 0, the two ends are merged. Rank takes the smaller of the two minimum values
                // and depth the smaller of the two maximum values, and both are written on the
                // leading and trailing edges and on their duals.
                if (bundle.GetIndex() == 0 && bundle.GetLeadingEdge() != null && bundle.GetTrailingEdge() != null)
                {
                    int bundleDepth = LangSupport.TruncateToInt(Math.Min(Math.Floor(Math.Abs(bundle.GetSpacing()) / gridDistance), Math.Floor(Math.Abs(bundle.GetMinimumLastSegment()) / gridDistance)));
                    int bundleRank = LangSupport.TruncateToInt(Math.Min(Math.Floor(Math.Abs(bundle.GetMinimumSegment()) / gridDistance), Math.Floor(Math.Abs(bundle.GetMinimumFirstSegment()) / gridDistance)));
                    output.SetRank(bundle.GetLeadingEdge(), bundleRank);
                    output.SetDepth(bundle.GetLeadingEdge(), bundleDepth);
                    Edge leadingDual = output.GetDualEdge(bundle.GetLeadingEdge());
                    output.SetRank(leadingDual, bundleRank);
                    output.SetDepth(leadingDual, bundleDepth);
                    // When the trailing edge is the leading edge's dual, it already got the values
                    // above, so it is not written a second time.
                    if (bundle.GetTrailingEdge() != leadingDual)
                    {
                        output.SetRank(bundle.GetTrailingEdge(), bundleRank);
                        output.SetDepth(bundle.GetTrailingEdge(), bundleDepth);
                        Edge trailingDual = output.GetDualEdge(bundle.GetTrailingEdge());
                        output.SetRank(trailingDual, bundleRank);
                        output.SetDepth(trailingDual, bundleDepth);
                    }
                }
                else
                {
                    output.SetRank(masterEdge, rank);
                    output.SetDepth(masterEdge, depth);
                    Edge masterDual = output.GetDualEdge(masterEdge);
                    output.SetRank(masterDual, rank);
                    output.SetDepth(masterDual, depth);
                }
            }
        }

        /// <summary>
        /// The first pass counts how many extra slots inactive bundles need; the second lays out
        /// each edge's slot followed at once by its bundle's extras. For example, edges a and b
        /// where b's bundle has 2 edges give [a, b, b-extra, b-extra]. Returns null when the router
        /// is null, or when nothing needs extras and slots are not forced.
        /// </summary>
        private EdgeSlot[] CreateSlots(EdgeList edges, bool forceSlots, PlanarEmbedding embedding)
        {
            if (router == null)
                return null;

            var extraCount = 0;
            for (IEdgeCursor cursor = edges.Edges(); cursor.Ok; cursor.Next())
            {
                Edge edge = cursor.Edge;
                // A flagged edge is looked up by its linked edge, matching the constructor's
                // lookup.
                Edge directed = embedding.IsEdgeFlagged(edge) ? embedding.GetLinkedEdge(edge) : edge;
                global::ParallelEdgeGroup bundle = router.GetBundle(directed);
                if (bundle != null && !bundle.GetIsActive())
                {
                    extraCount += bundle.GetEdgeCount();
                }
            }

            // Without any extra slots and without forcing, null tells DistributeEdges to fall back
            // to the plain edge count.
            if (extraCount == 0 && !forceSlots)
            {
                return null;
            }

            var result = new EdgeSlot[edges.Count + extraCount];
            var index = 0;
            for (IEdgeCursor cursor = edges.Edges(); cursor.Ok; cursor.Next())
            {
                Edge edge = cursor.Edge;
                Edge directed = embedding.IsEdgeFlagged(edge) ? embedding.GetLinkedEdge(edge) : edge;
                var slot = new EdgeSlot(edge, false);
                result[index++] = slot;
                global::ParallelEdgeGroup bundle = router.GetBundle(directed);
                if (bundle != null && !bundle.GetIsActive() && bundle.GetEdgeCount() > 0)
                {
                    var group = new ParallelEdgeGroup(bundle);
                    group.AddSlot(slot);
                    groups.Add(group);
                    for (var i = 0; i < bundle.GetEdgeCount(); i++)
                    {
                        var extra = new EdgeSlot(edge, true);
                        group.AddSlot(extra);
                        result[index++] = extra;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Pairs one router bundle with the slots reserved for it on a node side. Inside this file the
    /// bare name refers to this nested type; global:: selects the router's bundle type.
    /// </summary>
    private class ParallelEdgeGroup
    {
        private readonly System.Collections.Generic.IList<object> slots;

        private readonly global::ParallelEdgeGroup bundleInfo;

        internal ParallelEdgeGroup(global::ParallelEdgeGroup bundleInfo)
        {
            this.bundleInfo = bundleInfo;
            slots = new ObjectArrayList();
        }

        [SpecialName]
        public virtual global::ParallelEdgeGroup GetBundleInfo()
        {
            return bundleInfo;
        }

        internal virtual System.Collections.Generic.IList<object> GetSlots()
        {
            return slots;
        }

        internal virtual void AddSlot(EdgeSlot slot)
        {
            slots.Add(slot);
        }
    }

    /// <summary>
    /// The four corner nodes through which a source node appears in the routed graph.
    /// </summary>
    internal interface INodePorts
    {
        Node GetTopNode();

        Node GetRightNode();

        Node GetBottomNode();

        Node GetLeftNode();
    }

    /// <summary>
    /// Four distinct routed nodes, created for nodes that the node model reports through
    /// IsAdjacent.
    /// </summary>
    internal class FourPortNode : INodePorts
    {
        internal Node TopNode;

        internal Node RightNode;

        internal Node BottomNode;

        internal Node LeftNode;

        internal virtual void SetTopNode(Node node)
        {
            TopNode = node;
        }

        internal virtual void SetRightNode(Node node)
        {
            RightNode = node;
        }

        internal virtual void SetBottomNode(Node node)
        {
            BottomNode = node;
        }

        internal virtual void SetLeftNode(Node node)
        {
            LeftNode = node;
        }

        public virtual Node GetTopNode()
        {
            return TopNode;
        }

        public virtual Node GetRightNode()
        {
            return RightNode;
        }

        public virtual Node GetBottomNode()
        {
            return BottomNode;
        }

        public virtual Node GetLeftNode()
        {
            return LeftNode;
        }
    }

    /// <summary>
    /// Returns the same routed node for all four corners, so code that asks for corners works the
    /// same for both kinds of node. Boundary edges between equal corners are then skipped by
    /// CreateBoundaryEdges.
    /// </summary>
    internal class SingleNodeModel : INodePorts
    {
        internal Node Node;

        internal SingleNodeModel(Node node)
        {
            Node = node;
        }

        public virtual Node GetTopNode()
        {
            return Node;
        }

        public virtual Node GetRightNode()
        {
            return Node;
        }

        public virtual Node GetBottomNode()
        {
            return Node;
        }

        public virtual Node GetLeftNode()
        {
            return Node;
        }
    }

    /// <summary>
    /// When set, SelectMiddleEdge picks the central edge of a side itself, and DistributeEdges
    /// shifts rows by half a step when no middle edge is left.
    /// </summary>
    private bool preferMidpoints;

    /// <summary>
    /// Private, static and never assigned in this class, so it keeps its default 0 and every
    /// boundary edge gets tag 0.
    /// </summary>
    private static int defaultEdgeTag;

    protected Graph SourceGraph;

    protected OrthogonalShapeGraph WrappedGraph;

    protected IGridStrategy nodeModel;

    protected Graph RoutedGraph;

    protected MarkedLayoutModel Output;

    /// <summary>
    /// Filled by RouteEdges with one face per four-port node.
    /// </summary>
    protected YList Paths;

    /// <summary>
    /// Layout units per grid step; the constructor rejects values below 1.
    /// </summary>
    protected int GridDistance;

    private readonly OrthogonalParallelEdgeRouter parallelEdgeRouter;

    private bool rerouteEnabled;

    /// <summary>
    /// Maps each source node to its INodePorts, either a FourPortNode or a SingleNodeModel.
    /// </summary>
    protected INodeMap NodePortMap;

    /// <summary>
    /// Routed node at which each source edge starts. The end node of an edge is the start node of
    /// its dual edge.
    /// </summary>
    protected IEdgeMap EdgeStartNodes;

    protected IEdgeMap EdgeEndNodes;

    /// <summary>
    /// Offset of each source edge across its direction, in units of one grid step divided by the
    /// node model's weight.
    /// </summary>
    protected IEdgeMap EdgeOffsets;

    /// <summary>
    /// Overwritten in the constructor from nodeModel.HasNext(). When false, ApplyLayout moves edge
    /// ends onto node borders instead of resizing nodes.
    /// </summary>
    protected bool UseNodeSizes = true;

    /// <summary>
    /// GridDistance and the router are assigned before CreateNodeModel runs, because models 0 to 2
    /// receive them. Throws ArgumentException for a grid distance below 1 or an unknown model key.
    /// </summary>
    public OrthogonalGridLayouter(OrthogonalShapeGraph shapeGraph, short modelKey, int gridDistance, OrthogonalParallelEdgeRouter edgeRouter)
    {
        SourceGraph = shapeGraph.GetGraph();
        WrappedGraph = shapeGraph;
        this.GridDistance = gridDistance;
        this.parallelEdgeRouter = edgeRouter;
        if (GridDistance < 1)
        {
            throw new ArgumentException("Invalid grid distance !");
        }

        nodeModel = CreateNodeModel(modelKey);
        if (nodeModel == null)
        {
            throw new ArgumentException("Invalid node model !");
        }

        UseNodeSizes = nodeModel.HasNext();
    }

    internal virtual bool GetPreferMidpoints()
    {
        return preferMidpoints;
    }

    internal virtual void SetPreferMidpoints(bool value)
    {
        preferMidpoints = value;
    }

    /// <summary>
    /// Keys 0 to 4 select a grid strategy; any other key returns null, which the constructor turns
    /// into an ArgumentException.
    /// </summary>
    protected virtual IGridStrategy CreateNodeModel(short modelKey)
    {
        switch (modelKey)
        {
            case 0:
                return (new CompactGridStrategy(GridDistance, parallelEdgeRouter));
            case 1:
                return (new NodeSizeAdjuster(GridDistance, parallelEdgeRouter));
            case 2:
                return (new NodeSizeProvider(GridDistance));
            case 3:
                return (new DefaultNodeProvider());
            case 4:
                return (new DefaultGridStrategy());
            default:
                return null;
        }
    }

    [SpecialName]
    public virtual bool GetRerouteEnabled()
    {
        return rerouteEnabled;
    }

    [SpecialName]
    public virtual void SetRerouteEnabled(bool value)
    {
        rerouteEnabled = value;
    }

    [SpecialName]
    public virtual MarkedLayoutModel GetOutput()
    {
        return Output;
    }

    [SpecialName]
    public virtual YList GetPaths()
    {
        return Paths;
    }

    /// <summary>
    /// Order matters here. Routed nodes must exist before the edge endpoints are assigned, because
    /// GetStartNode reads NodePortMap. All edges and dual links must exist before Rebuild, and the
    /// face lookups run after it. EdgeOffsets must be zeroed before ApplyEdgeMap writes into it.
    /// </summary>
    public virtual void RouteEdges()
    {
        nodeModel.SetOwner(WrappedGraph);
        // Per source node, the boundary edge recorded last in the walk below; its face is later
        // put into Paths.
        INodeMap lastBoundaryEdges = SourceGraph.CreateNodeMap();
        // Any edge of the outer face; its routed copy identifies the outer face of the output
        // after Rebuild.
        Edge outerEdge = WrappedGraph.GetOuterFace().GetEdgeCursor().Edge;
        // Boundary edges weigh 30 against 1 for routed edges.
        double boundaryWeight = 30d;
        IEdgeMap routedEdges = SourceGraph.CreateEdgeMap();
        RoutedGraph = new Graph();
        Output = new MarkedLayoutModel(RoutedGraph);
        NodePortMap = SourceGraph.CreateNodeMap();
        CreateRoutedNodes();
        EdgeStartNodes = SourceGraph.CreateEdgeMap();
        EdgeEndNodes = SourceGraph.CreateEdgeMap();
        AssignEdgeEndpoints();
        // Port connections can only be translated once NodePortMap is filled.
        CopyPortConnections(WrappedGraph, Output);
        // Indexed by edge.Index, so it must match the source graph's edge numbering.
        bool[] nonKandinskyEdges = WrappedGraph.FindNonKandinskyEdges();
        for (INodeCursor nodeCursor = SourceGraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
        {
            IEdgeCursor edgeCursor = null;
            Node node = nodeCursor.Node;
            // Corners are ordered top, left, bottom, right and indexed by direction code 0 to 3.
            // For direction d the chain runs from corners[d] through the start nodes of that
            // direction's edges to corners[d+1], and direction 3 wraps to corners[0].
            var corners = new Node[4];
            var ports = (INodePorts)NodePortMap.Get(node);
            corners[0] = ports.GetTopNode();
            corners[1] = ports.GetLeftNode();
            corners[2] = ports.GetBottomNode();
            corners[3] = ports.GetRightNode();
            Edge firstEdge = ChooseRepresentativeEdge(node);
            if (firstEdge != null)
            {
                edgeCursor = node.GetOutEdgeCursor(firstEdge);
            }

            // The edge carries over between directions, so each direction continues the cyclic
            // walk where the previous one stopped. This relies on the out edges around the node
            // being grouped by direction, starting at the representative edge.
            Edge edge = firstEdge;
            for (var direction = 0; direction < 4; direction++)
            {
                var more = firstEdge != null;
                Node previous = corners[direction];
                int tag = defaultEdgeTag;
                while (more)
                {
                    // The first edge of another direction ends this direction's run; it is left
                    // for the next direction.
                    if (WrappedGraph.GetEdgeDirection(edge) == direction)
                    {
                        var start = (Node)EdgeStartNodes.Get(edge);
                        var end = (Node)EdgeEndNodes.Get(edge);
                        // For a SingleNodeModel every start node is the node itself, so this call
                        // and the closing calls below create nothing and return null.
                        Edge boundaryEdge = CreateBoundaryEdges(node, previous, start, direction, boundaryWeight, tag);
                        lastBoundaryEdges.Set(node, boundaryEdge);
                        previous = (Node)EdgeStartNodes.Get(edge);
                        Edge routedEdge = RoutedGraph.CreateEdge(start, end);
                        if (nonKandinskyEdges[edge.Index])
                        {
                            Output.MarkEdge(routedEdge);
                        }

                        Output.SetEdgeShape(routedEdge, WrappedGraph.GetEdgeShape(edge));
                        Output.SetEdgeWeight(routedEdge, 1d);
                        if (WrappedGraph.HasEdgeTag(edge))
                        {
                            // Routed edges always get a tag of at least 1, while boundary edges
                            // carry defaultEdgeTag.
                            Output.SetEdgeTag(routedEdge, Math.Max(WrappedGraph.GetEdgeTag(edge), 1));
                        }
                        else
                        {
                            Output.SetEdgeTag(routedEdge, 1);
                        }

                        Output.SetSourceIndex(routedEdge, WrappedGraph.GetSourceIndex(edge));
                        Output.SetTargetIndex(routedEdge, WrappedGraph.GetTargetIndex(edge));
                        routedEdges.Set(edge, routedEdge);
                        edgeCursor.CyclicNext();
                        edge = edgeCursor.Edge;
                        // Coming back to the first edge means every out edge has been handled, so
                        // the walk stops for all later directions as well.
                        if (edge == firstEdge)
                        {
                            more = false;
                        }
                    }
                    else
                    {
                        more = false;
                    }
                }

                // Closes the side by joining the last start node, or the corner itself when the
                // side had no edges, to the next corner.
                if (direction == 3)
                {
                    CreateBoundaryEdges(node, previous, corners[0], 3, boundaryWeight, defaultEdgeTag);
                }
                else
                {
                    CreateBoundaryEdges(node, previous, corners[direction + 1], direction, boundaryWeight, defaultEdgeTag);
                }
            }
        }

        for (IEdgeCursor edgeCursor = SourceGraph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
        {
            Edge edge = edgeCursor.Edge;
            // Only one edge of each pair has its target index below its source index, so each dual
            // pair is linked exactly once; edges whose two ends have equal indices are skipped.
            if (edge.Target.Index < edge.Source.Index)
            {
                Edge dual = WrappedGraph.GetDualEdge(edge);
                Output.LinkDualEdge((Edge)routedEdges.Get(edge), (Edge)routedEdges.Get(dual));
            }
        }

        Output.Rebuild();
        AssignAngles();
        Edge routedOuterEdge = (Edge)routedEdges.Get(outerEdge);
        Output.SetOuterFace(Output.GetFaceOf(routedOuterEdge));
        Paths = new YList();
        // For each four-port node, the face on the side of its last recorded boundary edge.
        for (INodeCursor nodeCursor = SourceGraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
        {
            Node node = nodeCursor.Node;
            if (nodeModel.IsAdjacent(node))
            {
                var boundaryEdge = (Edge)lastBoundaryEdges.Get(node);
                Face face = Output.GetFaceOf(boundaryEdge);
                Paths.Add(face);
            }
        }

        // These constraints run after Rebuild and face detection, so the shapes they add play no
        // part in those steps.
        AddNodeSizeConstraints();
        for (IEdgeCursor edgeCursor = RoutedGraph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
        {
            Edge edge = edgeCursor.Edge;
            // Edges between two bend nodes that carry no tag get tag 0.
            if (Output.IsBend(edge.Source) && Output.IsBend(edge.Target) && !Output.HasEdgeTag(edge))
            {
                Output.SetEdgeTag(edge, 0);
            }
        }

        // Every edge starts at offset 0; edges that DistributeEdges never reaches keep it.
        EdgeOffsets = SourceGraph.CreateEdgeMap();
        for (IEdgeCursor edgeCursor = SourceGraph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
        {
            EdgeOffsets.SetDouble(edgeCursor.Edge, 0d);
        }

        // The routed edge map is still needed here, because ApplyMasterEdge maps slot edges
        // through it. It is disposed only afterwards.
        ApplyEdgeMap(routedEdges);
        SourceGraph.DisposeEdgeMap(routedEdges);
        SourceGraph.DisposeNodeMap(lastBoundaryEdges);
    }

    private void CopyPortConnections(OrthogonalShapeGraph source, OrthogonalShapeGraph target)
    {
        for (ICursor cursor = source.GetShapeCursor(); cursor.Ok; cursor.Next())
        {
            var connection = (PortConnection)cursor.Current;
            target.AddShape(TranslatePortConnection(connection));
        }
    }

    /// <summary>
    /// Maps both ends of a connection onto corner nodes, keeping its indices and direction. Down
    /// joins source right to target top, Up joins source top to target right, Right joins source
    /// left to target top, and any other direction joins source top to target left.
    /// </summary>
    private PortConnection TranslatePortConnection(PortConnection connection)
    {
        Node sourceNode = connection.SourceNode();
        Node targetNode = connection.TargetNode();
        PortConnection result;
        var sourcePorts = (INodePorts)NodePortMap.Get(sourceNode);
        var targetPorts = (INodePorts)NodePortMap.Get(targetNode);
        OrthogonalDirection direction = connection.Direction();

        if (direction == OrthogonalDirection.Down)
        {
            result = new PortConnection(sourcePorts.GetRightNode(), targetPorts.GetTopNode(), connection.SourceIndex(), connection.TargetIndex(), direction);
        }
        else if (direction == OrthogonalDirection.Up)
        {
            result = new PortConnection(sourcePorts.GetTopNode(), targetPorts.GetRightNode(), connection.SourceIndex(), connection.TargetIndex(), direction);
        }
        else if (direction == OrthogonalDirection.Right)
        {
            result = new PortConnection(sourcePorts.GetLeftNode(), targetPorts.GetTopNode(), connection.SourceIndex(), connection.TargetIndex(), direction);
        }
        else
        {
            result = new PortConnection(sourcePorts.GetTopNode(), targetPorts.GetLeftNode(), connection.SourceIndex(), connection.TargetIndex(), direction);
        }

        return result;
    }

    /// <summary>
    /// When nodeModel.IsValid() holds, edges are spread over rows with offsets and bundle slots;
    /// otherwise consecutive edge start nodes are simply chained.
    /// </summary>
    protected virtual void ApplyEdgeMap(IEdgeMap routedEdges)
    {
        if (nodeModel.IsValid())
        {
            AddDistributedPortConstraints(routedEdges);
        }
        else
        {
            AddSimplePortConstraints();
        }
    }

    /// <summary>
    /// Nodes not reported by IsAdjacent get one routed node that copies their convex, bend and flat
    /// marks. The others get four marked corner nodes, created in the order top, left, bottom,
    /// right.
    /// </summary>
    private void CreateRoutedNodes()
    {
        for (INodeCursor cursor = SourceGraph.GetNodeCursor(); cursor.Ok; cursor.Next())
        {
            Node node = cursor.Node;
            if (!nodeModel.IsAdjacent(node))
            {
                Node routedNode = RoutedGraph.CreateNode();

                if (WrappedGraph.IsConvex(node))
                {
                    Output.MarkConvex(routedNode);
                }

                if (WrappedGraph.IsBend(node))
                {
                    Output.MarkBend(routedNode);
                }

                if (WrappedGraph.IsFlat(node))
                {
                    Output.MarkFlat(routedNode);
                }

                NodePortMap.Set(node, new SingleNodeModel(routedNode));
            }
            else
            {
                var ports = new FourPortNode();
                Node top = RoutedGraph.CreateNode();
                Output.MarkNode(top);
                ports.SetTopNode(top);
                Node left = RoutedGraph.CreateNode();
                Output.MarkNode(left);
                ports.SetLeftNode(left);
                Node bottom = RoutedGraph.CreateNode();
                Output.MarkNode(bottom);
                ports.SetBottomNode(bottom);
                Node right = RoutedGraph.CreateNode();
                Output.MarkNode(right);
                ports.SetRightNode(right);
                NodePortMap.Set(node, ports);
            }
        }
    }

    /// <summary>
    /// Returns null when the node has no out edges. With edges in more than one direction, it
    /// returns the first edge of a run of the smallest direction code in cyclic order. For example,
    /// directions [0,0,2,1,0] around the node skip ahead to the 2, then stop at the 0 that follows,
    /// so the result is the fifth edge, whose run wraps through the first two. With a single
    /// direction, it returns the first edge whose GetEdgeAngle is 4.
    /// </summary>
    protected virtual Edge ChooseRepresentativeEdge(Node node)
    {
        if (node.OutDegree == 0)
        {
            return null;
        }

        // Direction codes 0 to 3 index this array directly.
        var directionUsed = new short[4];
        int firstDirection = 4;
        bool searching;
        Edge outEdge = null;

        for (IEdgeCursor cursor = node.GetOutEdgeCursor(null); cursor.Ok; cursor.Next())
        {
            outEdge = cursor.Edge;
            int direction = WrappedGraph.GetEdgeDirection(outEdge);
            directionUsed[direction] = 1;
            if (direction < firstDirection)
            {
                firstDirection = direction;
            }
        }

        if (directionUsed[0] + directionUsed[1] + directionUsed[2] + directionUsed[3] != 1)
        {
            // The first loop passes the first edge of another direction; the second then stops at
            // the next edge of firstDirection. The cursor has already moved on when a loop ends,
            // so outEdge holds the edge that matched.
            IEdgeCursor cursor = node.GetOutEdgeCursor(null);
            searching = true;
            while (searching)
            {
                outEdge = cursor.Edge;
                if (WrappedGraph.GetEdgeDirection(outEdge) != firstDirection)
                {
                    searching = false;
                }

                cursor.CyclicNext();
            }

            searching = true;
            while (searching)
            {
                outEdge = cursor.Edge;
                if (WrappedGraph.GetEdgeDirection(outEdge) == firstDirection)
                {
                    searching = false;
                }

                cursor.CyclicNext();
            }

            return outEdge;
        }

        searching = true;
        IEdgeCursor angleCursor = node.GetOutEdgeCursor(null);
        while (searching)
        {
            outEdge = angleCursor.Edge;
            if (WrappedGraph.GetEdgeAngle(outEdge) == 4)
            {
                searching = false;
            }

            angleCursor.CyclicNext();
        }

        return outEdge;
    }

    /// <summary>
    /// Creates a pair of linked dual edges between two routed nodes. The forward edge takes the
    /// clockwise turn of the side's direction as its shape and the backward edge the
    /// counterclockwise turn. Both get the same weight and tag. Returns the backward edge, or null
    /// when both nodes are the same, as they are for a SingleNodeModel.
    /// </summary>
    private Edge CreateBoundaryEdges(Node node, Node from, Node to, int direction, double weight, int tag)
    {
        if (from.Equals(to))
        {
            return null;
        }

        OrthogonalDirection forwardDirection = OrthogonalDirection.FromCode(direction).RotateClockwise();
        OrthogonalDirection backwardDirection = OrthogonalDirection.FromCode(direction).RotateCounterclockwise();
        Edge forward = RoutedGraph.CreateEdge(from, to);
        Output.SetEdgeShape(forward, forwardDirection.ToString());
        Output.SetEdgeWeight(forward, weight);
        Output.SetEdgeTag(forward, tag);
        // When `to` has no out edges, the backward edge is simply appended. Otherwise it is
        // inserted before the out edge that follows the first one, which fixes its place in `to`'s
        // cyclic edge order.
        IEdgeCursor cursor = to.GetOutEdgeCursor(null);
        Edge backward;
        if (!cursor.Ok)
        {
            backward = RoutedGraph.CreateEdge(to, from);
        }
        else
        {
            cursor.Next();
            Edge reference = cursor.Edge;
            backward = RoutedGraph.CreateEdge(to, reference, from, null, GraphElementInsertion.Before, GraphElementInsertion.After);
        }

        Output.SetEdgeShape(backward, backwardDirection.ToString());
        Output.SetEdgeWeight(backward, weight);
        Output.SetEdgeTag(backward, tag);
        Output.LinkDualEdge(forward, backward);
        return backward;
    }

    /// <summary>
    /// Walks around each node from its representative edge for as many edges as the direction
    /// counts sum to, giving every edge a start node. A node with no out edges has a null
    /// representative, and the walk relies on its counts being zero. Ends are filled afterwards
    /// from the duals.
    /// </summary>
    private void AssignEdgeEndpoints()
    {
        for (INodeCursor cursor = SourceGraph.GetNodeCursor(); cursor.Ok; cursor.Next())
        {
            Node node = cursor.Node;
            int[] directionCounts = WrappedGraph.CountEdgeDirections(node);
            Edge edge = ChooseRepresentativeEdge(node);

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < directionCounts[i]; j++)
                {
                    Node startNode = GetStartNode(edge);
                    EdgeStartNodes.Set(edge, startNode);
                    edge = WrappedGraph.GetBaseGraph().GetNextEdgeAroundNode(edge);
                }
            }
        }

        for (IEdgeCursor cursor = SourceGraph.GetEdgeCursor(); cursor.Ok; cursor.Next())
        {
            Edge edge = cursor.Edge;
            Edge dual = WrappedGraph.GetDualEdge(edge);
            // Both the edge and its dual are set, so every routed edge runs from its own start
            // node to its dual's start node.
            EdgeEndNodes.Set(edge, EdgeStartNodes.Get(dual));
            EdgeEndNodes.Set(dual, EdgeStartNodes.Get(edge));
        }
    }

    /// <summary>
    /// An edge leaving a single-node source starts at that routed node. An edge leaving a four-port
    /// node gets a fresh convex-marked node of its own on the node's boundary.
    /// </summary>
    private Node GetStartNode(Edge edge)
    {
        if (!nodeModel.IsAdjacent(edge.Source))
        {
            return ((INodePorts)NodePortMap.Get(edge.Source)).GetTopNode();
        }

        Node node = RoutedGraph.CreateNode();
        Output.MarkConvex(node);
        return node;
    }

    /// <summary>
    /// For each four-port node, adds two PortConnection shapes from its top corner to its bottom
    /// corner: Right with the node model's in-degree and Down with its out-degree. The second count
    /// is 0 when IsConnected holds and 1 otherwise.
    /// </summary>
    private void AddNodeSizeConstraints()
    {
        for (INodeCursor cursor = SourceGraph.GetNodeCursor(); cursor.Ok; cursor.Next())
        {
            Node node = cursor.Node;
            if (nodeModel.IsAdjacent(node))
            {
                var ports = (INodePorts)NodePortMap.Get(node);
                Node top = ports.GetTopNode();
                Node bottom = ports.GetBottomNode();
                int fixedSize = nodeModel.IsConnected(node) ? 0 : 1;
                var horizontal = new PortConnection(top, bottom, nodeModel.GetInDegree(node), fixedSize, OrthogonalDirection.Right);
                Output.AddShape(horizontal);
                var vertical = new PortConnection(top, bottom, nodeModel.GetOutDegree(node), fixedSize, OrthogonalDirection.Down);
                Output.AddShape(vertical);
            }
        }
    }

    /// <summary>
    /// For each face, every edge gets an angle code: its own direction code minus the code of the
    /// previous edge's opposite direction, passed through FromCode. The loop starts at the second
    /// edge and stops on reaching it again, so the first edge is handled last, with the face's last
    /// edge as its predecessor.
    /// </summary>
    private void AssignAngles()
    {
        for (IBendCursor faces = Output.GetFaceCursor(); faces.Ok; faces.Next())
        {
            IEdgeCursor cursor = faces.GetBend().GetEdgeCursor();
            Edge previous = cursor.Edge;
            cursor.Next();
            Edge first = cursor.Edge;
            do
            {
                Edge current = cursor.Edge;
                int previousCode = Output.GetEdgeDirectionSymbol(previous).Opposite().GetCode();
                int currentCode = Output.GetEdgeDirection(current);
                Output.SetEdgeAngle(current, OrthogonalDirection.FromCode(currentCode - previousCode).GetCode());
                previous = current;
                cursor.CyclicNext();
            } while (cursor.Edge != first);
        }
    }

    /// <summary>
    /// For each side of a four-port node that has edges, orders them as before, middle and after,
    /// and chains the start nodes of neighbours with PortConnection shapes of counts 1 and 1. The
    /// symbol is '&gt;' on vertical sides and '_' on horizontal ones.
    /// </summary>
    private void AddSimplePortConstraints()
    {
        for (INodeCursor cursor = SourceGraph.GetNodeCursor(); cursor.Ok; cursor.Next())
        {
            Node node = cursor.Node;
            if (nodeModel.IsAdjacent(node))
            {
                int[][] directionCounts = WrappedGraph.CountNodeDirections(node);
                for (var code = 0; code < 4; code++)
                {
                    OrthogonalDirection direction = OrthogonalDirection.FromCode(code);
                    int[] counts = directionCounts[code];
                    if (counts[0] + counts[1] + counts[2] != 0)
                    {
                        var before = new EdgeList();
                        var after = new EdgeList();
                        Edge middle = SelectMiddleEdge(node, direction, before, after, counts);
                        var ordered = new EdgeList();
                        ordered.AddAll(before.Edges());
                        ordered.Add(middle);
                        ordered.AddAll(after.Edges());
                        var symbol = direction.IsVertical() ? '>' : '_';
                        Edge current = null;
                        for (IEdgeCursor edges = ordered.Edges(); edges.Ok; edges.Next())
                        {
                            Edge previous = current;
                            current = edges.Edge;
                            if (previous != null)
                            {
                                var previousNode = (Node)EdgeStartNodes.Get(previous);
                                var currentNode = (Node)EdgeStartNodes.Get(current);
                                var connection = new PortConnection(previousNode, currentNode, 1, 1, OrthogonalDirection.FromSymbol(symbol));
                                Output.AddShape(connection);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spreads the edges on each side of every four-port node over rows. The number of rows and the
    /// spacing come from the node model's rank or depth, its degree and its weight, widened for
    /// convex nodes by their box margins. The middle edge gets its own constraints, and bundles get
    /// their master rank and depth once both edge lists have written their slots.
    /// </summary>
    private void AddDistributedPortConstraints(IEdgeMap routedEdges)
    {
        IDataProvider labelProvider = WrappedGraph.GetGraph().GetDataProvider(BendHandler.EdgeLabelRefDpKey);
        IDataProvider boxProvider = WrappedGraph.GetGraph().GetDataProvider(BoxLayout.MinDistKey);
        // Label placement only shapes the middle edge when the compact strategy is in use and the
        // graph has label data.
        bool useLabels = nodeModel is CompactGridStrategy && labelProvider != null;
        for (INodeCursor cursor = SourceGraph.GetNodeCursor(); cursor.Ok; cursor.Next())
        {
            Node node = cursor.Node;
            if (nodeModel.IsAdjacent(node))
            {
                var ports = (INodePorts)NodePortMap.Get(node);
                int[][] directionCounts = WrappedGraph.CountNodeDirections(node);
                for (var code = 0; code < 4; code++)
                {
                    OrthogonalDirection direction = OrthogonalDirection.FromCode(code);
                    int[] counts = directionCounts[code];
                    if (counts[0] + counts[1] + counts[2] != 0)
                    {
                        var before = new EdgeList();
                        var after = new EdgeList();
                        Edge middle = SelectMiddleEdge(node, direction, before, after, counts);
                        // The after list is reversed so that the backward DistributeEdges call
                        // below reaches its edges from the far end.
                        after.Reverse();

                        int degree = 0;
                        int size = 0;
                        // Vertical sides use the model's rank and in-degree, and horizontal sides
                        // its depth and out-degree; a direction that is neither keeps 0 for both.
                        if (direction.IsVertical())
                        {
                            size = nodeModel.GetRank(node);
                            degree = nodeModel.GetInDegree(node);
                        }

                        if (direction.IsHorizontal())
                        {
                            size = nodeModel.GetDepth(node);
                            degree = nodeModel.GetOutDegree(node);
                        }

                        int weight = LangSupport.TruncateToInt(nodeModel.GetWeight());
                        // Rows the side needs at the model's weight, rounded up: size 5 with
                        // weight 2 gives 3.
                        int baseRows = LangSupport.TruncateToInt(Math.Ceiling(size / (double)weight));
                        int startSize = size;
                        int endSize = size;
                        int startRows = baseRows;
                        int endRows = baseRows;

                        // Box margins widen the start and end of the side by whole cells of
                        // GridDistance/weight. For example, GridDistance 10 and weight 2 give
                        // cells of 5, so a left margin of 12 adds 2. Start and end rows are
                        // recomputed here even when the box is null, and then equal baseRows.
                        if (boxProvider != null && WrappedGraph.IsConvex(node))
                        {
                            var box = (BoxLayout.Box)boxProvider.Get(node);
                            if (box != null)
                            {
                                double cellSize = GridDistance / (double)weight;
                                if (direction.IsVertical())
                                {
                                    startSize += LangSupport.TruncateToInt(Math.Floor(box.LeftMargin() / cellSize));
                                    endSize += LangSupport.TruncateToInt(Math.Floor(box.RightMargin() / cellSize));
                                }
                                else if (direction.IsHorizontal())
                                {
                                    startSize += LangSupport.TruncateToInt(Math.Floor(box.TopMargin() / cellSize));
                                    endSize += LangSupport.TruncateToInt(Math.Floor(box.BottomMargin() / cellSize));
                                }
                            }

                            startRows = LangSupport.TruncateToInt(Math.Ceiling(startSize / (double)weight));
                            endRows = LangSupport.TruncateToInt(Math.Ceiling(endSize / (double)weight));
                        }

                        // Whatever degree is left after the start and end rows is split evenly,
                        // with the floor taken, as a margin on both sides, and is zero when degree
                        // is smaller than the rows.
                        int margin = Math.Max(0, LangSupport.TruncateToInt(Math.Floor((degree - startRows - endRows) * 0.5)));
                        var bundle = new ParallelEdgeBundle(before, middle, after, parallelEdgeRouter, WrappedGraph.GetBaseGraph());
                        // The margin is passed as the row count and startRows as the first row.
                        // Rows are centred only when the midpoint option is on and no middle edge
                        // was chosen.
                        DistributeEdges(before, ports, degree, margin, weight, endSize + startSize, startRows, true, preferMidpoints && middle == null, bundle.GetSourceSlots());
                        if (middle != null)
                        {
                            if (useLabels && labelProvider.Get(node) != null)
                            {
                                PreferredPlacementDescriptor descriptor = ((LabelLayoutData)labelProvider.Get(node)).PreferredPlacementDescriptor;
                                // An inserted middle edge takes the opposite side, and upOrRight
                                // is decided on that side.
                                OrthogonalDirection side = WrappedGraph.IsInserted(middle) ? direction.Opposite() : direction;
                                bool upOrRight = side == OrthogonalDirection.Up || side == OrthogonalDirection.Right;
                                int startOffset = margin + baseRows;
                                int endOffset = margin + baseRows;
                                // A label that is neither left of the edge nor on it puts all the
                                // space on the end side for up or right sides, and on the start
                                // side otherwise. A label left of the edge does the mirror image,
                                // and a label on the edge keeps both sides equal.
                                if (!descriptor.IsLeftOfEdge && !descriptor.IsOnEdge)
                                {
                                    startOffset = upOrRight ? 0 : 2 * startOffset;
                                    endOffset = upOrRight ? 2 * endOffset : 0;
                                }
                                else if (descriptor.IsLeftOfEdge && !descriptor.IsOnEdge)
                                {
                                    startOffset = upOrRight ? 2 * startOffset : 0;
                                    endOffset = upOrRight ? 0 : 2 * endOffset;
                                }

                                AddEdgeConstraints(middle, ports, startOffset, endOffset);
                            }
                            else
                            {
                                // Without label data the middle edge sits after the margin plus
                                // the start rows, with the margin plus the end rows on the far
                                // side.
                                AddEdgeConstraints(middle, ports, margin + startRows, margin + endRows);
                            }
                        }

                        DistributeEdges(after, ports, degree, margin, weight, endSize + startSize, startRows, false, preferMidpoints && middle == null, bundle.GetTargetSlots());
                        // Runs after both DistributeEdges calls, because it reads the slot offsets
                        // they wrote.
                        bundle.ApplyMasterEdge(node, GridDistance, Output, routedEdges);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spreads edges over rows+1 rows. Each real edge gets row constraints and a perpendicular
    /// offset, stored for the edge and its dual. Each slot, real or extra, gets a layout-unit
    /// offset for the bundle logic. Extra slots take up room and advance the offset, but consume no
    /// edge from the list.
    /// </summary>
    private void DistributeEdges(
        EdgeList edges,
        INodePorts ports,
        int degree,
        int rows,
        int weight,
        int reserved,
        int firstRow,
        bool forward,
        bool centered,
        EdgeSlot[] slots)
    {
        // With slots the count includes extra placeholders; without them it is just the number of
        // edges.
        int count = slots == null || slots.Length == 0 ? edges.Count : slots.Length;
        if (count == 0)
        {
            return;
        }

        int sign = forward ? 1 : -1;
        var perRow = new int[rows + 1];
        double step = 1d;
        // Capacity is ceil(count/rows). The first row gets half of it rounded up, the last row
        // half rounded down, and the rows between get it in full; the surplus is then taken one at
        // a time from the leading rows. For example, count 7 and rows 3 give capacity 3 and
        // surplus 2, so [2,3,3,1] becomes [1,2,3,1], which sums to 7.
        if (rows > 0)
        {
            int rowCapacity = LangSupport.TruncateToInt(Math.Ceiling(count / (double)rows));
            int surplus = rowCapacity * rows - count;
            perRow[0] = LangSupport.TruncateToInt(Math.Ceiling(rowCapacity * 0.5));
            perRow[rows] = LangSupport.TruncateToInt(Math.Floor(rowCapacity * 0.5));
            for (int i = 1; i < rows; i++)
            {
                perRow[i] = rowCapacity;
            }

            for (int i = 0; i < surplus; i++)
            {
                perRow[i]--;
            }

            step = weight / (double)rowCapacity;
        }
        else
        {
            // With no rows every edge shares row 0, spaced so that the degree's weighted length
            // minus the reserved size is split into 2·count steps. A degree of 0 stacks all edges
            // at offset 0.
            perRow[0] = count;
            if (degree == 0)
            {
                step = 0d;
            }
            else
            {
                step = (degree * weight - reserved) / (count * 2d);
            }
        }

        IEdgeCursor cursor = edges.Edges();
        int lastRow = firstRow + rows;
        int slotIndex = 0;
        for (var row = 0; row < perRow.Length; row++)
        {
            double offset = 0d;
            // Rows after the first start half their width, rounded up, before the centre; the last
            // row instead starts its full width before it, which overrides that.
            if (row > 0)
            {
                offset = -LangSupport.TruncateToInt(Math.Ceiling((perRow[row] - 1) / 2d)) * step;
            }

            if (row == perRow.Length - 1)
            {
                offset = -perRow[row] * step;
            }

            if (centered)
            {
                offset += step * 0.5;
            }

            // Forward runs give firstRow, firstRow+1, and so on up to firstRow+rows. Backward runs
            // count down from firstRow+2·rows to firstRow+rows: with firstRow 3 and rows 2,
            // forward gives 3, 4, 5 and backward gives 7, 6, 5.
            int position = lastRow - sign * (rows - row);

            for (var i = 0; i < perRow[row]; i++)
            {
                if (slots == null || !slots[slotIndex].IsExtra())
                {
                    Edge edge = cursor.Edge;
                    // The edge gets `position` units before it along the side and degree minus
                    // position after it.
                    AddEdgeConstraints(edge, ports, position, degree - position);
                    cursor.Next();
                    EdgeOffsets.SetDouble(edge, sign * offset);
                    EdgeOffsets.SetDouble(WrappedGraph.GetDualEdge(edge), sign * offset);
                }

                if (slots != null)
                {
                    // Converts the sub-grid offset to layout units, as ApplyLayout does, and adds
                    // one grid step per row between this row and the end row, signed by the run's
                    // direction.
                    double shift = sign * offset * GridDistance / nodeModel.GetWeight();
                    double rowShift = -sign * (rows - row) * GridDistance;
                    slots[slotIndex].SetOffset(rowShift + shift);
                }

                offset += step;
                slotIndex++;
            }
        }
    }

    /// <summary>
    /// Places an edge's start node between two corners of its node with two PortConnection shapes,
    /// using `before` and `after` as the first counts and 1 as the second. Left and right edges are
    /// constrained Down, from top to right or from left to bottom. Up and down edges are
    /// constrained Right, from top to left or from right to bottom.
    /// </summary>
    private void AddEdgeConstraints(Edge edge, INodePorts ports, int before, int after)
    {
        PortConnection first = null;
        PortConnection second = null;
        var node = (Node)EdgeStartNodes.Get(edge);
        OrthogonalDirection direction = WrappedGraph.GetEdgeDirectionSymbol(edge);
        if (direction.IsSameDirection(OrthogonalDirection.Left))
        {
            first = new PortConnection(ports.GetTopNode(), node, before, 1, OrthogonalDirection.Down);
            second = new PortConnection(node, ports.GetRightNode(), after, 1, OrthogonalDirection.Down);
        }

        if (direction.IsSameDirection(OrthogonalDirection.Right))
        {
            first = new PortConnection(ports.GetLeftNode(), node, before, 1, OrthogonalDirection.Down);
            second = new PortConnection(node, ports.GetBottomNode(), after, 1, OrthogonalDirection.Down);
        }

        if (direction.IsSameDirection(OrthogonalDirection.Up))
        {
            first = new PortConnection(ports.GetTopNode(), node, before, 1, OrthogonalDirection.Right);
            second = new PortConnection(node, ports.GetLeftNode(), after, 1, OrthogonalDirection.Right);
        }

        if (direction.IsSameDirection(OrthogonalDirection.Down))
        {
            first = new PortConnection(ports.GetRightNode(), node, before, 1, OrthogonalDirection.Right);
            second = new PortConnection(node, ports.GetBottomNode(), after, 1, OrthogonalDirection.Right);
        }

        Output.AddShape(first);
        Output.AddShape(second);
    }

    /// <summary>
    /// Walks cyclically from the representative edge and looks only at edges in the given direction
    /// until it has seen all of them. The first counts[2] go to `first`. The next one becomes the
    /// middle when counts[1] is 1, and the rest go to `second`. Returns null at once when the side
    /// has no edges.
    /// </summary>
    protected virtual Edge SelectMiddleEdge(Node node, OrthogonalDirection direction, EdgeList before, EdgeList after, int[] counts)
    {
        before.Clear();
        after.Clear();
        Edge middle = null;
        IEdgeCursor cursor = node.GetOutEdgeCursor(ChooseRepresentativeEdge(node));
        var index = 0;
        var total = counts[0] + counts[1] + counts[2];
        if (total == 0)
        {
            return null;
        }

        var first = new EdgeList();
        var second = new EdgeList();
        while (index < total)
        {
            Edge edge = cursor.Edge;
            if (WrappedGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(direction))
            {
                if (index < counts[2])
                {
                    first.Add(edge);
                }
                else if (index == counts[2] && counts[1] == 1)
                {
                    middle = edge;
                }
                else
                {
                    second.Add(edge);
                }

                index++;
            }

            cursor.CyclicNext();
        }

        // With midpoints preferred, a lone edge becomes the middle; otherwise the element at index
        // Count/2 of the joined list does. For [a,b,c,d,e] that is c, giving [a,b] and [d,e]. For
        // an even list [a,b,c,d] it picks c, puts it at the head of second and clears middle,
        // giving [a,b] and [c,d].
        if (preferMidpoints && middle == null)
        {
            if (total == 1)
            {
                middle = first.IsEmpty() ? second.FirstEdge() : first.FirstEdge();
                first.Clear();
                second.Clear();
            }
            else
            {
                var all = new EdgeList();
                all.Splice(first);
                all.Splice(second);

                // take the edge in the middle of both lists
                middle = (Edge)all[all.Count / 2];

                IEdgeCursor allCursor = all.Edges();
                while (allCursor.Ok)
                {
                    if (allCursor.Edge == middle)
                    {
                        break;
                    }

                    first.Add(allCursor.Edge);
                    allCursor.Next();
                }

                // an even count leaves no single middle edge
                if (total % 2 == 0)
                {
                    second.Add(allCursor.Edge);
                    middle = null;
                }

                allCursor.Next();

                while (allCursor.Ok)
                {
                    second.Add(allCursor.Edge);
                    allCursor.Next();
                }
            }
        }

        // Left and Down sides reverse and swap the two lists, which mirrors the order their edges
        // were met in.
        if (!direction.IsSameDirection(OrthogonalDirection.Left) && !direction.IsSameDirection(OrthogonalDirection.Down))
        {
            before.AddAll(first.Edges());
            after.AddAll(second.Edges());
        }
        else
        {
            first.Reverse();
            second.Reverse();
            before.AddAll(second.Edges());
            after.AddAll(first.Edges());
        }

        // Without midpoint preference, a missing middle is taken from the longer side: the last of
        // before when before is longer, otherwise the first of after. Before 3 and after 2 leave 2
        // and 2.
        if (!preferMidpoints && middle == null)
        {
            if (before.Count > after.Count)
            {
                middle = before.LastEdge();
                before.RemoveCell(before.LastCell);
            }
            else
            {
                middle = after.FirstEdge();
                after.RemoveCell(after.FirstCell);
            }
        }

        return middle;
    }

    /// <summary>
    /// Reads the grid positions of the routed nodes. Each node's box spans its top and bottom
    /// corners, and the node is centred in it. Each edge's ends come from its start and end nodes,
    /// plus its offset scaled by GridDistance/weight.
    /// </summary>
    public virtual void ApplyLayout(INodeMap gridPositions, LayoutGraph layoutGraph)
    {
        double xscale = GridDistance;
        double yscale = GridDistance;
        for (INodeCursor cursor = SourceGraph.GetNodeCursor(); cursor.Ok; cursor.Next())
        {
            Node node = cursor.Node;
            var ports = (INodePorts)NodePortMap.Get(node);
            // For a SingleNodeModel both corners are the same node, so width and height are 0.
            var topLeft = (YPoint)gridPositions.Get(ports.GetTopNode());
            var bottomRight = (YPoint)gridPositions.Get(ports.GetBottomNode());
            double width = (bottomRight.X - topLeft.X) * xscale;
            double height = (bottomRight.Y - topLeft.Y) * yscale;
            if (!WrappedGraph.IsConvex(node))
            {
                layoutGraph.SetSize(node, 0d, 0d);
            }

            // Example with grid 10, top corner (2,3) and bottom corner (5,4): width 30 and height
            // 10 grow to a size of 35 by 15, and centring puts the node at (17.5, 27.5).
            if (UseNodeSizes)
            {
                layoutGraph.SetSize(node, new YDimension(width + xscale / 2d, height + yscale / 2d));
            }

            YDimension size = layoutGraph.GetSize(node);
            double nodeWidth = size.Width;
            double nodeHeight = size.Height;
            double x = topLeft.X * xscale + (width - nodeWidth) / 2d;
            double y = topLeft.Y * yscale + (height - nodeHeight) / 2d;
            layoutGraph.SetLocation(node, new YPoint(x, y));
        }

        // Collapsed crossing edges are merged before edge points are computed, because the merge
        // rewrites the offsets, start nodes and end nodes that the loop below reads.
        if (rerouteEnabled)
        {
            RemoveCollapsedEdges(layoutGraph);
        }

        for (IEdgeCursor cursor = SourceGraph.GetEdgeCursor(); cursor.Ok; cursor.Next())
        {
            Edge edge = cursor.Edge;
            Node source = edge.Source;
            Node target = edge.Target;

            double xOffset = 0d;
            double yOffset = 0d;

            // Vertical edges are shifted in x and horizontal edges in y, so the offset always runs
            // across the edge.
            if (WrappedGraph.GetEdgeDirectionSymbol(edge).IsVertical())
            {
                xOffset = EdgeOffsets.GetDouble(edge) * GridDistance / nodeModel.GetWeight();
            }
            else
            {
                yOffset = EdgeOffsets.GetDouble(edge) * GridDistance / nodeModel.GetWeight();
            }

            var startGrid = (YPoint)gridPositions.Get(EdgeStartNodes.Get(edge));
            var srcP = new YPoint(startGrid.X * xscale + xOffset, startGrid.Y * yscale + yOffset);
            var endGrid = (YPoint)gridPositions.Get(EdgeEndNodes.Get(edge));
            var tgtP = new YPoint(endGrid.X * xscale + xOffset, endGrid.Y * yscale + yOffset);
            // Without model node sizes, the coordinate along the edge is moved onto the node
            // borders. For example, a Left edge leaves its source at the left border and meets its
            // target at the right border.
            if (!UseNodeSizes)
            {
                if (WrappedGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(OrthogonalDirection.Left))
                {
                    srcP = new YPoint(layoutGraph.GetX(source), srcP.Y);
                    tgtP = new YPoint(layoutGraph.GetX(target) + layoutGraph.GetWidth(target), tgtP.Y);
                }

                if (WrappedGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(OrthogonalDirection.Right))
                {
                    srcP = new YPoint(layoutGraph.GetX(source) + layoutGraph.GetWidth(source), srcP.Y);
                    tgtP = new YPoint(layoutGraph.GetX(target), tgtP.Y);
                }

                if (WrappedGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(OrthogonalDirection.Up))
                {
                    srcP = new YPoint(srcP.X, layoutGraph.GetY(source));
                    tgtP = new YPoint(tgtP.X, layoutGraph.GetY(target) + layoutGraph.GetHeight(target));
                }

                if (WrappedGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(OrthogonalDirection.Down))
                {
                    srcP = new YPoint(srcP.X, layoutGraph.GetY(source) + layoutGraph.GetHeight(source));
                    tgtP = new YPoint(tgtP.X, layoutGraph.GetY(target));
                }
            }

            // Convex ends set absolute port points. A non-convex node is instead centred on the
            // point, and a later edge at the same node sets its centre again.
            if (WrappedGraph.IsConvex(source))
            {
                layoutGraph.SetSourcePointAbs(edge, srcP);
            }
            else
            {
                layoutGraph.SetCenter(source, srcP);
            }

            if (WrappedGraph.IsConvex(target))
            {
                layoutGraph.SetTargetPointAbs(edge, tgtP);
            }
            else
            {
                layoutGraph.SetCenter(target, tgtP);
            }
        }

        // The port, offset and endpoint maps are disposed here and are recreated only by
        // RouteEdges.
        SourceGraph.DisposeNodeMap(NodePortMap);
        SourceGraph.DisposeEdgeMap(EdgeOffsets);
        SourceGraph.DisposeEdgeMap(EdgeStartNodes);
        SourceGraph.DisposeEdgeMap(EdgeEndNodes);
        nodeModel.MoveNext();
    }

    /// <summary>
    /// Finds unflagged edges whose two endpoints are crossings placed at the same location and
    /// removes both crossings, merging them into one edge. The merged edge and every edge of its
    /// chain through marked nodes take the offset, shape and endpoints of a reference edge next to
    /// it.
    /// </summary>
    private void RemoveCollapsedEdges(LayoutGraph layoutGraph)
    {
        var candidates = new EdgeList();
        var embedding = (PlanarizedEmbedding)WrappedGraph.GetBaseGraph();
        for (IEdgeCursor cursor = SourceGraph.GetEdgeCursor(); cursor.Ok; cursor.Next())
        {
            Edge edge = cursor.Edge;
            if (!embedding.IsEdgeFlagged(edge) && HasSameLocation(edge, layoutGraph) && embedding.IsCrossing(edge.Source) && embedding.IsCrossing(edge.Target))
            {
                candidates.Add(edge);
            }
        }

        for (IEdgeCursor cursor = candidates.Edges(); cursor.Ok; cursor.Next())
        {
            Edge edge = cursor.Edge;
            // The reference is an in edge at the source and the other candidate an out edge at the
            // target. When the first edge found is flagged, the cursor moves one step further on.
            IEdgeCursor adjacent = edge.Source.GetInEdgeCursor(null);
            if (adjacent.Edge == null)
            {
                continue;
            }

            if (embedding.IsEdgeFlagged(adjacent.Edge))
            {
                adjacent.CyclicNext();
            }

            Edge reference = adjacent.Edge;
            Edge referenceDual = embedding.GetLinkedEdge(reference);
            adjacent = edge.Target.GetOutEdgeCursor(null);
            if (adjacent.Edge == null)
            {
                continue;
            }

            if (embedding.IsEdgeFlagged(adjacent.Edge))
            {
                adjacent.CyclicNext();
            }

            Edge other = adjacent.Edge;
            Edge otherDual = embedding.GetLinkedEdge(other);
            // Only one of the two far ends may be unmarked. The edge whose far end is unmarked
            // becomes the reference, and when both or neither are unmarked the candidate is
            // skipped.
            if (embedding.IsUnmarked(reference.Source) && embedding.IsUnmarked(other.Target))
            {
                continue;
            }

            if (!embedding.IsUnmarked(reference.Source) && !embedding.IsUnmarked(other.Target))
            {
                continue;
            }

            if (!embedding.IsUnmarked(reference.Source))
            {
                reference = other;
                referenceDual = otherDual;
            }

            embedding.RemoveCrossing(edge.Source);
            Edge merged = embedding.RemoveCrossing(edge.Target);
            embedding.MarkAsOriginal(merged);
            Edge mergedDual = embedding.GetLinkedEdge(merged);

            EdgeOffsets.SetDouble(merged, EdgeOffsets.GetDouble(reference));
            EdgeOffsets.SetDouble(mergedDual, EdgeOffsets.GetDouble(reference));
            WrappedGraph.SetEdgeShape(merged, WrappedGraph.GetEdgeShape(reference));
            WrappedGraph.SetEdgeShape(mergedDual, WrappedGraph.GetEdgeShape(referenceDual));
            // The dual takes the reference's start and end in swapped order, so it runs the other
            // way.
            EdgeStartNodes.Set(merged, EdgeStartNodes.Get(reference));
            EdgeEndNodes.Set(merged, EdgeEndNodes.Get(reference));
            EdgeEndNodes.Set(mergedDual, EdgeStartNodes.Get(reference));
            EdgeStartNodes.Set(mergedDual, EdgeEndNodes.Get(reference));

            // Walks back from the merged edge through marked source nodes. At each node it turns
            // around until it finds the edge whose linked edge belongs to the same original edge,
            // then gives that edge and its dual the reference offset.
            for (Edge current = merged; embedding.IsMarked(current.Source);)
            {
                Edge original = embedding.GetOriginalEdge(current);
                IEdgeCursor around = current.Source.GetOutEdgeCursor(current);
                around.CyclicNext();
                Edge next = around.Edge;
                while (embedding.GetOriginalEdge(embedding.GetLinkedEdge(next)) != original)
                {
                    around.CyclicNext();
                    next = around.Edge;
                }

                Edge nextDual = embedding.GetLinkedEdge(next);
                EdgeOffsets.SetDouble(nextDual, EdgeOffsets.GetDouble(reference));
                EdgeOffsets.SetDouble(next, EdgeOffsets.GetDouble(reference));
                current = nextDual;
            }

            // Walks forward through marked target nodes the same way, matching the next edge's own
            // original edge, and gives it and its dual the reference offset.
            for (Edge current = merged; embedding.IsMarked(current.Target);)
            {
                Edge original = embedding.GetOriginalEdge(current);
                IEdgeCursor around = current.Target.GetOutEdgeCursor(current);
                around.CyclicNext();
                Edge next = around.Edge;
                while (embedding.GetOriginalEdge(next) != original)
                {
                    around.CyclicNext();
                    next = around.Edge;
                }

                Edge nextDual = embedding.GetLinkedEdge(next);
                EdgeOffsets.SetDouble(next, EdgeOffsets.GetDouble(reference));
                EdgeOffsets.SetDouble(nextDual, EdgeOffsets.GetDouble(reference));
                current = next;
            }
        }
    }

    /// <summary>
    /// True only when both nodes have exactly equal x and y values, compared as floating-point
    /// numbers with no tolerance.
    /// </summary>
    private bool HasSameLocation(Edge edge, LayoutGraph layoutGraph)
    {
        return layoutGraph.GetX(edge.Source) == layoutGraph.GetX(edge.Target) &&
               layoutGraph.GetY(edge.Source) == layoutGraph.GetY(edge.Target);
    }
}
