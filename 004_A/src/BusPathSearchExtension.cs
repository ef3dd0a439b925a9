/*
 * Routes groups of edges that share a bus descriptor as one bus: a backbone of bus nodes with
 * short connector edges hanging off it. CreateBusGroups gathers qualifying edges into
 * BusRouteGraph objects, and RouteBus builds each backbone and replaces edges with connectors
 * attached to a bus node. During path search, the instance methods make the bus cells the start
 * cells, and FinalizeCurrentEdge moves each routed connector's source to the bus node whose cell
 * the path starts in. ReinsertBusNodes then splices connector paths and bus paths back into the
 * original edges and removes the bus nodes. Initialize fills the per-run state, and CleanUp drops
 * it.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class BusPathSearchExtension : PathSearchExtension {
    /// <summary>
    /// Group id shared by every edge end that has no explicit group id when the descriptor turns on
    /// automatic grouping, so such ends at the same node share one connector.
    /// </summary>
    private static readonly object DefaultEdgeGroupId = "DEFAULT_EDGE_GROUP_ID";

    private const double ConnectorFirstSegmentLength = 3.0;

    /// <summary>
    /// Null when the layout data provider returns no context; each path search override then does
    /// nothing and returns neutral values.
    /// </summary>
    private BusRouteGraph busGraph;

    /// <summary>
    /// Partition cells covered by active bus segment nodes, recorded once each in the order found;
    /// these become the source cells of every path request.
    /// </summary>
    private ObjectArrayList busCells;

    /// <summary>
    /// Maps each bus cell to the bus node it was first found under; read back in
    /// FinalizeCurrentEdge to decide which bus node a routed connector starts at.
    /// </summary>
    private HashMap cellToBusNode;

    /// <summary>
    /// Walks the active bus segments and the partition cells of each segment's node, filling
    /// busCells and cellToBusNode; inactive segments contribute no cells.
    /// </summary>
    protected internal override void Initialize(PathSearchConfiguration configuration) {
        base.Initialize(configuration);
        this.busGraph = configuration.GetLayoutDataProvider().GetContext();
        if (this.busGraph != null) {
            GraphPartition partition = configuration.EdgeRouter.Partition;
            this.busCells = new ObjectArrayList();
            this.cellToBusNode = new HashMap();
            HashSet visitedCells = new HashSet();
            IToggleable segmentIterator = CollectionExtensions.AsIterator(this.busGraph.GetBusSegments());
            while (segmentIterator.IsEnabled()) {
                BusEdgeInfo busEdgeInfo = (BusEdgeInfo)segmentIterator.GetValue();
                if (busEdgeInfo.IsActive()) {
                    IToggleable cellIterator = CollectionExtensions.AsIterator(partition.GetCells(busEdgeInfo.GetNode()));
                    while (cellIterator.IsEnabled()) {
                        PartitionCell partitionCell = (PartitionCell)cellIterator.GetValue();
                        // The visited set keeps a cell shared by several bus nodes to one entry,
                        // so it maps to the first active segment node that covers it.
                        if (visitedCells.TryAdd(partitionCell)) {
                            this.busCells.Add(partitionCell);
                            this.cellToBusNode[partitionCell] = busEdgeInfo.GetNode();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Swaps the request's source cells for the bus cells, leaving out any cell that holds the
    /// request's target obstacle, so the path starts on the bus but not inside the target.
    /// </summary>
    protected internal override void InitializeCurrentPathRequest(PathSearchContext context) {
        if (this.busGraph != null) {
            context.ClearSourceCells();
            Obstacle obstacle = context.CurrentRequest.Target;
            IToggleable cellIterator = this.busCells.GetIterator();
            while (cellIterator.IsEnabled()) {
                PartitionCell partitionCell = (PartitionCell)cellIterator.GetValue();
                if (!this.CellContainsObstacle(partitionCell, obstacle)) {
                    context.AddSourceCell(partitionCell);
                }
            }
            // If every bus cell holds the target obstacle, the filter left no sources; all bus
            // cells are added back so the search still has somewhere to start.
            if (context.SourceCellCount() == 0) {
                IToggleable allCellsIterator = this.busCells.GetIterator();
                while (allCellsIterator.IsEnabled()) {
                    context.AddSourceCell((PartitionCell)allCellsIterator.GetValue());
                }
            }
        }
    }

    /// <summary>
    /// For each source cell, creates a start entrance into each neighbouring non-source cell whose
    /// shared border has size 1 within 1E-06. The entrance is a single point at the border's
    /// middle, chained to an entrance for the source cell, so the path leaves the bus area across
    /// that border. Example: a border with Min 10 and size 1 gives an enter point at 10.5.
    /// </summary>
    protected internal override void AppendStartEntrances(IList<object> allStartEntrances) {
        if (this.busGraph == null) {
            return;
        }
        PathSearchContext context = this.Context;
        int i = 0;
        int count = context.SourceCellCount();
        while (i < count) {
            PartitionCell sourceCell = context.GetSourceCell(i);
            CellEntrance cellEntrance = new CellEntrance(sourceCell);
            IToggleable neighborIterator = CollectionExtensions.AsIterator(this.Configuration.EdgeRouter.Partition.GetNeighbors(sourceCell));
            while (neighborIterator.IsEnabled()) {
                PartitionCell partitionCell = (PartitionCell)neighborIterator.GetValue();
                // Neighbours that are themselves source cells are skipped, because the path
                // already may start there.
                if (!context.IsSourceCell(partitionCell)) {
                    OrthogonalInterval orthogonalInterval = PathSearch.GetCommonBorder(sourceCell, partitionCell);
                    if (Math.Abs(orthogonalInterval.Range.Size - 1.0) < 1E-06) {
                        double center = orthogonalInterval.Min + orthogonalInterval.Range.Size * 0.5;
                        OrthogonalInterval enterInterval = new OrthogonalInterval(center, center, orthogonalInterval.Location, orthogonalInterval.Vertical);
                        CellEntrance cellEntrance2 = new CellEntrance(partitionCell);
                        cellEntrance2.PreviousEntrance = cellEntrance;
                        cellEntrance2.EnterInterval = enterInterval;
                        cellEntrance2.EnterDirection = PathSearch.GetDirectionToCell(cellEntrance, partitionCell);
                        allStartEntrances.Add(cellEntrance2);
                    }
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Charges twice the edge's bend penalty for a start entrance whose enter interval has size 1,
    /// and nothing otherwise. Entrances made by AppendStartEntrances have a single point as their
    /// interval, size 0, so they cost nothing here.
    /// </summary>
    protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance) {
        if (this.busGraph == null) {
            return 0.0;
        }
        if (Math.Abs(startEntrance.EnterInterval.Range.Size - 1.0) < 1E-06) {
            return this.Context.CurrentEdgeLayoutDescriptor.PenaltySettings.BendPenalty * 2.0;
        }
        return 0.0;
    }

    private bool CellContainsObstacle(PartitionCell partitionCell, Obstacle obstacle) {
        return this.Configuration.EdgeRouter.Partition.GetObstacles(partitionCell).Contains(obstacle);
    }

    /// <summary>
    /// Reads the first cell of the finished path and looks up its bus node; when one is found and
    /// it differs from the current source, the edge is re-attached with that bus node as its source
    /// and the same target.
    /// </summary>
    protected internal override void FinalizeCurrentEdge(PathSearchContext context) {
        if (this.busGraph != null) {
            LayoutGraph graph = this.Configuration.Graph;
            PartitionCell cell = context.PathSearch.GetFinalizedPath(context.CurrentEdge).GetEntrance(0).Cell;
            Node node = (Node)this.cellToBusNode[cell];
            Edge currentEdge = this.Context.CurrentEdge;
            if (node != null && currentEdge.Source != node) {
                graph.ChangeEdge(currentEdge, node, currentEdge.Target);
            }
        }
    }

    /// <summary>
    /// Drops the per-run state; a new run must call Initialize again before the other overrides do
    /// anything.
    /// </summary>
    protected internal override void CleanUp() {
        this.busGraph = null;
        this.busCells = null;
        this.cellToBusNode = null;
    }

    /// <summary>
    /// Groups the non-self-loop edges by their bus descriptor and returns one BusRouteGraph for
    /// each group that has at least one flagged edge. A descriptor is listed once, at the moment
    /// its group becomes usable: the second edge when it has no bus points, or the first edge when
    /// it has. Example: three edges with a descriptor lacking bus points list it when the second
    /// edge is seen; the third only joins the edge list.
    /// </summary>
    internal static IList<object> CreateBusGroups(LayoutGraph graph, PolylineRoutingContext routingContext) {
        ObjectArrayList descriptors = new ObjectArrayList();
        IDataProvider dataProvider = graph.GetDataProvider(EdgeRouter.BusDescriptorDpKey);
        // Without the bus descriptor data provider, no edge belongs to a bus and the empty list is
        // returned.
        if (dataProvider == null) {
            return descriptors;
        }
        HashMap busEdges = new HashMap();
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            if (!edge.SelfLoop) {
                BusDescriptor busDescriptor = (BusDescriptor)dataProvider.Get(edge);
                if (busDescriptor != null) {
                    if (!busEdges.ContainsKey(busDescriptor)) {
                        busEdges[busDescriptor] = new EdgeList();
                    }
                    EdgeList edgeList = (EdgeList)busEdges[busDescriptor];
                    edgeList.Add(edge);
                    YPointPath busPoints = busDescriptor.BusPoints;
                    // Bus points count only with a positive path length; a null or zero-length
                    // path means the backbone must be computed.
                    bool hasBusPoints = busPoints != null && busPoints.Length() > 0.0;
                    if ((edgeList.Count == 2 && !hasBusPoints) || (edgeList.Count == 1 && hasBusPoints)) {
                        descriptors.Add(busDescriptor);
                    }
                }
            }
            edgeCursor.Next();
        }
        // The shared empty list is returned instead of allocating a result.
        if (descriptors.IsEmpty()) {
            return ListUtilities.EmptyList;
        }
        ObjectArrayList result = new ObjectArrayList(descriptors.Count);
        IToggleable descriptorIterator = descriptors.GetIterator();
        while (descriptorIterator.IsEnabled()) {
            BusDescriptor busDescriptor2 = (BusDescriptor)descriptorIterator.GetValue();
            EdgeList edgeList2 = (EdgeList)busEdges[busDescriptor2];
            if (BusPathSearchExtension.HasFlaggedEdge(edgeList2, routingContext)) {
                // Bus points are normalized before the BusRouteGraph is built from them, and only
                // for groups that will actually be routed.
                routingContext.NormalizeBusPoints(busDescriptor2);
                BusRouteGraph busRouteGraph = new BusRouteGraph(edgeList2, busDescriptor2);
                result.Add(busRouteGraph);
            }
        }
        return result;
    }

    /// <summary>
    /// True as soon as one edge in the list is flagged in the routing context; an empty list yields
    /// false.
    /// </summary>
    private static bool HasFlaggedEdge(EdgeList edges, PolylineRoutingContext routingContext) {
        IEdgeCursor edgeCursor = edges.Edges();
        while (edgeCursor.Ok) {
            if (routingContext.IsEdgeFlagged(edgeCursor.Edge)) {
                return true;
            }
            edgeCursor.Next();
        }
        return false;
    }

    /// <summary>
    /// Keeps the geometry of an unflagged edge by cutting it where it first crosses a bus node. The
    /// part from the source to that crossing becomes a connector from the bus node to the source,
    /// and the same is done from the target on the reversed path. The original is hidden only when
    /// both ends were connected.
    /// </summary>
    private static void ConnectEdgeToBus(Edge originalEdge, LayoutGraph graph, BusRouteGraph busRouteGraph, PolylineRoutingContext routingContext, IDictionary<object, object> groupedEdges, IEdgeMap connectorEdges) {
        YPointPath path = graph.GetPath(originalEdge);
        // An edge that starts or ends inside a bus node gets no connectors and stays as it is.
        if (BusPathSearchExtension.IsInsideBusNode(graph, busRouteGraph, path.First) || BusPathSearchExtension.IsInsideBusNode(graph, busRouteGraph, path.Last)) {
            return;
        }
        YList yList = new YList();
        // AddFirst puts each point in front, so the finished list runs from the crossing point
        // back to the path's first point, matching the connector's direction from bus node to
        // source.
        yList.AddFirst(path.First);
        BoundaryHit hit = null;
        ILineSegmentCursor lineSegmentCursor = path.LineSegments();
        while (lineSegmentCursor.Ok) {
            LineSegment lineSegment = lineSegmentCursor.LineSegment;
            hit = BusPathSearchExtension.FindClosestBoundaryHit(graph, busRouteGraph, lineSegment);
            if (hit != null) {
                break;
            }
            yList.AddFirst(lineSegment.SecondEndPoint);
            lineSegmentCursor.Next();
        }
        // A path that never crosses a bus node is left unchanged.
        if (hit == null) {
            return;
        }
        yList.AddFirst(hit.GetPoint());
        Edge edge = routingContext.CreateEdge(hit.GetNode(), originalEdge.Source);
        graph.SetPath(edge, yList);
        routingContext.MarkEdge(edge);
        // The connector is marked but left unflagged, since its path has just been set from the
        // original geometry.
        routingContext.SetEdgeFlag(edge, false);
        // Records which original edge the connector stands for; RouteBus reads this list to derive
        // the connector's descriptor and port constraints.
        connectorEdges.Set(edge, new EdgeList(originalEdge));
        // Registering the connector under the source-end group key lets flagged edges with the
        // same node and group reuse it in GetOrCreateGroupedEdge.
        GroupKey key = new GroupKey(originalEdge, routingContext, busRouteGraph.GetBusDescriptor(), true);
        groupedEdges[key] = edge;
        busRouteGraph.SetMappedEdge(originalEdge, edge, true);
        // Repeats the scan from the target end on the reversed path, so the second connector runs
        // from its bus node to the original target.
        YPointPath yPointPath = path.CreateReverse();
        YList yList2 = new YList();
        yList2.AddFirst(yPointPath.First);
        hit = null;
        ILineSegmentCursor lineSegmentCursor2 = yPointPath.LineSegments();
        while (lineSegmentCursor2.Ok) {
            LineSegment lineSegment2 = lineSegmentCursor2.LineSegment;
            hit = BusPathSearchExtension.FindClosestBoundaryHit(graph, busRouteGraph, lineSegment2);
            if (hit != null) {
                break;
            }
            yList2.AddFirst(lineSegment2.SecondEndPoint);
            lineSegmentCursor2.Next();
        }
        if (hit != null) {
            yList2.AddFirst(hit.GetPoint());
            Edge edge2 = routingContext.CreateEdge(hit.GetNode(), originalEdge.Target);
            graph.SetPath(edge2, yList2);
            routingContext.MarkEdge(edge2);
            routingContext.SetEdgeFlag(edge2, false);
            connectorEdges.Set(edge2, new EdgeList(originalEdge));
            GroupKey key2 = new GroupKey(originalEdge, routingContext, busRouteGraph.GetBusDescriptor(), false);
            groupedEdges[key2] = edge2;
            busRouteGraph.SetMappedEdge(originalEdge, edge2, false);
            // If the target end found no crossing, the source connector stays and the original
            // edge stays visible.
            graph.Hide(originalEdge);
        }
    }

    /// <summary>
    /// True when the point lies in the bounding box of the node of any segment in the bus graph.
    /// </summary>
    private static bool IsInsideBusNode(LayoutGraph graph, BusRouteGraph busRouteGraph, YPoint point) {
        IToggleable segmentIterator = CollectionExtensions.AsIterator(busRouteGraph.GetBusSegments());
        while (segmentIterator.IsEnabled()) {
            BusEdgeInfo busEdgeInfo = (BusEdgeInfo)segmentIterator.GetValue();
            if (graph.GetBoundingBox(busEdgeInfo.GetNode()).Contains(point)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Intersects the segment with each bus node's bounding box (tolerance 1E-06) and keeps the hit
    /// nearest the segment's first end point; on equal distances the earlier segment wins, since
    /// only a strictly smaller distance replaces it. Returns null when no box is hit.
    /// </summary>
    private static BoundaryHit FindClosestBoundaryHit(LayoutGraph graph, BusRouteGraph busRouteGraph, LineSegment lineSegment) {
        BoundaryHit result = null;
        YPoint firstEndPoint = lineSegment.FirstEndPoint;
        IToggleable segmentIterator = CollectionExtensions.AsIterator(busRouteGraph.GetBusSegments());
        while (segmentIterator.IsEnabled()) {
            BusEdgeInfo busEdgeInfo = (BusEdgeInfo)segmentIterator.GetValue();
            YPoint yPoint = YOrientedRectangle.IntersectionPoint(new YOrientedRectangle(graph.GetBoundingBox(busEdgeInfo.GetNode())), lineSegment, 1E-06);
            if (yPoint != null) {
                double distance = YPoint.Distance(firstEndPoint, yPoint);
                if (result == null || result.GetDistance() > distance) {
                    result = new BoundaryHit(busEdgeInfo.GetNode(), yPoint, distance);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the backbone first, because connecting edges needs the bus nodes it creates.
    /// Unflagged edges then keep their geometry via ConnectEdgeToBus, flagged edges are replaced by
    /// grouped connectors, and finally each connector at the bus node gets a descriptor and port
    /// constraints taken from the edges it stands for.
    /// </summary>
    internal static void RouteBus(LayoutGraph graph, PolylineRoutingContext routingContext, EdgeRouter edgeRouter, BusRouteGraph busRouteGraph, double spacing) {
        BusPathSearchExtension.CreateBackbone(graph, busRouteGraph, edgeRouter, routingContext, spacing);
        IDictionary<object, object> groupedEdges = new HashMap();
        IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
        // Flagged edges get their grouped connectors at the node of the first bus segment; this
        // relies on CreateBackbone having left at least one segment.
        Node node = ((BusEdgeInfo)CollectionExtensions.AsIterator(busRouteGraph.GetBusSegments()).GetValue()).GetNode();
        IEdgeCursor edgeCursor = BusPathSearchExtension.GetUnflaggedOrthogonalEdges(busRouteGraph, routingContext, graph).Edges();
        while (edgeCursor.Ok) {
            BusPathSearchExtension.ConnectEdgeToBus(edgeCursor.Edge, graph, busRouteGraph, routingContext, groupedEdges, edgeMap);
            edgeCursor.Next();
        }
        IEdgeCursor edgeCursor2 = busRouteGraph.GetEdgeList().Edges();
        while (edgeCursor2.Ok) {
            Edge edge = edgeCursor2.Edge;
            // A flagged edge gets one connector per end and is hidden until ReinsertBusNodes
            // rebuilds its path.
            if (routingContext.IsEdgeFlagged(edge)) {
                BusPathSearchExtension.GetOrCreateGroupedEdge(routingContext, busRouteGraph, graph, groupedEdges, edgeMap, node, edge, true);
                BusPathSearchExtension.GetOrCreateGroupedEdge(routingContext, busRouteGraph, graph, groupedEdges, edgeMap, node, edge, false);
                graph.Hide(edge);
            }
            edgeCursor2.Next();
        }
        IEdgeCursor edgeCursor3 = node.GetEdgeCursor();
        while (edgeCursor3.Ok) {
            Edge edge2 = edgeCursor3.Edge;
            // Only edges recorded as connectors have a list here; other edges at the bus node are
            // skipped.
            EdgeList edgeList = (EdgeList)edgeMap.Get(edge2);
            if (edgeList != null && !edgeList.IsEmpty()) {
                // The descriptor is copied from the first grouped edge so the original's settings
                // are not changed; intermediate routing points and direct group content routing do
                // not apply to a connector.
                EdgeLayoutDescriptor edgeLayoutDescriptor = routingContext.GetEdgeLayoutDescriptor(edgeList.FirstEdge()).CreateCopy();
                edgeLayoutDescriptor.IntermediateRoutingPoints = null;
                edgeLayoutDescriptor.DirectGroupContentEdgeRouting = false;
                double minimumLength = 0.0;
                IEdgeCursor edgeCursor4 = edgeList.Edges();
                while (edgeCursor4.Ok) {
                    Edge edge3 = edgeCursor4.Edge;
                    EdgeLayoutDescriptor edgeLayoutDescriptor2 = routingContext.GetEdgeLayoutDescriptor(edge3);
                    // A connector ending at an original's source stands in for that original's
                    // first segment, otherwise for its last one; the largest requirement over the
                    // group wins. Example: minima of 5 and 8 give 8.
                    if (edge2.Target == edge3.Source) {
                        minimumLength = Math.Max(minimumLength, edgeLayoutDescriptor2.MinimumFirstSegmentLength);
                    }
                    else {
                        minimumLength = Math.Max(minimumLength, edgeLayoutDescriptor2.MinimumLastSegmentLength);
                    }
                    edgeCursor4.Next();
                }
                // The connector's last segment is the one at the original node, so it gets the
                // group minimum, while the end at the bus gets 3.0 and no corner distance.
                edgeLayoutDescriptor.MinimumLastSegmentLength = minimumLength;
                edgeLayoutDescriptor.MinimumFirstSegmentLength = 3.0;
                edgeLayoutDescriptor.MinimumNodeCornerDistance = 0.0;
                routingContext.SetEdgeLayoutDescriptor(edge2, edgeLayoutDescriptor);
                // Port constraints come from the first grouped edge only.
                BusPathSearchExtension.CopyPortConstraints(edgeList.FirstEdge(), edge2, routingContext);
            }
            edgeCursor3.Next();
        }
    }

    /// <summary>
    /// Returns the connector for the original edge's end at the given side, keyed by end node and
    /// group id, creating it on first use. A new connector runs from the bus node to that end node,
    /// takes over the original's relative port point at its target, and is flagged for routing. A
    /// connector made earlier by ConnectEdgeToBus with the same key is reused.
    /// </summary>
    private static void GetOrCreateGroupedEdge(PolylineRoutingContext routingContext, BusRouteGraph busRouteGraph, LayoutGraph graph, IDictionary<object, object> groupedEdges, IEdgeMap connectorEdges, Node busNode, Edge originalEdge, bool atSource) {
        GroupKey key = new GroupKey(originalEdge, routingContext, busRouteGraph.GetBusDescriptor(), atSource);
        Edge edge = (Edge)groupedEdges[key];
        if (edge == null) {
            Node node = ((!atSource) ? originalEdge.Target : originalEdge.Source);
            edge = routingContext.CreateEdge(busNode, node);
            YPoint pointRel = ((!atSource) ? graph.GetTargetPointRel(originalEdge) : graph.GetSourcePointRel(originalEdge));
            graph.SetTargetPointRel(edge, pointRel);
            routingContext.MarkEdge(edge);
            routingContext.SetEdgeFlag(edge, true);
            groupedEdges[key] = edge;
            connectorEdges.Set(edge, new EdgeList());
        }
        // Every call appends the original edge to the connector's list, so a shared connector ends
        // up listing all edges it serves.
        busRouteGraph.SetMappedEdge(originalEdge, edge, atSource);
        ((EdgeList)connectorEdges.Get(edge)).Add(originalEdge);
    }

    /// <summary>
    /// Whether the connector serves the original's source or target end is derived from the
    /// connector's target; that end's port constraint and candidates are put on the connector's
    /// target end.
    /// </summary>
    private static void CopyPortConstraints(Edge originalEdge, Edge connectorEdge, PolylineRoutingContext routingContext) {
        bool atSource = connectorEdge.Target == originalEdge.Source;
        PortConstraint portConstraint = routingContext.GetPortConstraint(originalEdge, atSource);
        if (portConstraint != null) {
            routingContext.SetPortConstraint(connectorEdge, portConstraint, false);
        }
        ICollection<object> collection = routingContext.GetPortCandidates(originalEdge, atSource);
        if (collection != null) {
            routingContext.SetPortCandidates(connectorEdge, collection, false);
        }
    }

    /// <summary>
    /// Takes backbone segments from the descriptor's bus points when there are any; otherwise
    /// selects them while the bus edges are hidden and the bus nodes are temporarily grown.
    /// Existing unflagged orthogonal edges supply the segments when there are any, else the
    /// selector picks a backbone over the group's nodes. Sizes are restored and edges unhidden
    /// before the bus graph is built.
    /// </summary>
    private static void CreateBackbone(LayoutGraph graph, BusRouteGraph busRouteGraph, EdgeRouter edgeRouter, PolylineRoutingContext routingContext, double spacing) {
        YList yList = null;
        if (busRouteGraph.HasBusPoints()) {
            yList = new YList();
            ILineSegmentCursor lineSegmentCursor = busRouteGraph.GetBusPoints().LineSegments();
            while (lineSegmentCursor.Ok) {
                yList.Add(lineSegmentCursor.LineSegment);
                lineSegmentCursor.Next();
            }
        }
        else {
            LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
            layoutGraphHider.Hide(busRouteGraph.GetEdgeList());
            INodeMap iNodeMap = BusPathSearchExtension.EnlargeNodes(graph, busRouteGraph, routingContext);
            double minimumBackboneSegmentLength = busRouteGraph.GetBusDescriptor().MinimumBackboneSegmentLength;
            PlaneBackboneSelector backboneSelector = new PlaneBackboneSelector(edgeRouter, minimumBackboneSegmentLength, busRouteGraph.GetRoutingLevel(), spacing);
            EdgeList edgeList = new EdgeList();
            IEdgeCursor edgeCursor = busRouteGraph.GetEdgeList().Edges();
            while (edgeCursor.Ok) {
                Edge edge = edgeCursor.Edge;
                if (!routingContext.IsEdgeFlagged(edge) && EdgeRouter.HasOrthogonalBends(edge, graph)) {
                    edgeList.Add(edge);
                }
                edgeCursor.Next();
            }
            // With no usable existing edge, the first edge's penalty settings drive the selection.
            if (edgeList.IsEmpty()) {
                Edge edge2 = busRouteGraph.GetEdgeList().FirstEdge();
                EdgeLayoutDescriptor edgeLayoutDescriptor = routingContext.GetEdgeLayoutDescriptor(edge2);
                yList = (YList)backboneSelector.SelectBackbone(graph, busRouteGraph.GetNodeList().Nodes(), edgeLayoutDescriptor.PenaltySettings);
            }
            else {
                yList = (YList)BusPathSearchExtension.ExtractBackboneSegments(graph, edgeList, backboneSelector);
            }
            BusPathSearchExtension.RestoreNodeSizes(graph, busRouteGraph, iNodeMap);
            layoutGraphHider.UnhideAll();
        }
        // Without any segment the bus graph cannot be built, so routing stops with an exception.
        if (yList == null || yList.IsEmpty()) {
            throw new InvalidOperationException("No backbone/bus segments!");
        }
        busRouteGraph.BuildBusGraph(graph, yList, routingContext);
    }

    /// <summary>
    /// Collects the group's unflagged edges that have orthogonal bends, in edge list order.
    /// </summary>
    private static EdgeList GetUnflaggedOrthogonalEdges(BusRouteGraph busRouteGraph, PolylineRoutingContext routingContext, LayoutGraph graph) {
        EdgeList edgeList = new EdgeList();
        IEdgeCursor edgeCursor = busRouteGraph.GetEdgeList().Edges();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            if (!routingContext.IsEdgeFlagged(edge) && EdgeRouter.HasOrthogonalBends(edge, graph)) {
                edgeList.Add(edge);
            }
            edgeCursor.Next();
        }
        return edgeList;
    }

    /// <summary>
    /// Turns each edge's path into a point array, converting non-orthogonal paths to orthogonal
    /// ones, merges them into bus paths with zero tolerance and lets the selector pick the
    /// segments.
    /// </summary>
    private static IList<object> ExtractBackboneSegments(LayoutGraph graph, EdgeList edges, PlaneBackboneSelector backboneSelector) {
        IList<object> list = new ObjectArrayList();
        IEdgeCursor edgeCursor = edges.Edges();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            if (EdgeRouter.IsOrthogonalPath(edge, graph)) {
                YList pathList = graph.GetPathList(edge);
                list.Add(pathList.ToArray(new YPoint[pathList.Count]));
            }
            else if (EdgeRouter.HasOrthogonalBends(edge, graph)) {
                YList yList = OrthogonalRouting.ToOrthogonalPath(edge, graph);
                list.Add(yList.ToArray(new YPoint[yList.Count]));
            }
            edgeCursor.Next();
        }
        IList<object>[] array = OrthogonalRouting.GetBusPaths(list, 0.0);
        return backboneSelector.ExtractSegments(graph, array);
    }

    /// <summary>
    /// A null map means EnlargeNodes changed nothing, so there is nothing to restore; otherwise
    /// each node gets its stored size back around its current center, and the map is released.
    /// </summary>
    private static void RestoreNodeSizes(LayoutGraph graph, BusRouteGraph busRouteGraph, INodeMap originalSizes) {
        if (originalSizes != null) {
            INodeCursor nodeCursor = busRouteGraph.GetNodeList().Nodes();
            while (nodeCursor.Ok) {
                Node node = nodeCursor.Node;
                YDimension size = (YDimension)originalSizes.Get(node);
                YPoint center = graph.GetCenter(node);
                graph.SetSize(node, size.Width, size.Height);
                graph.SetCenter(node, center);
                nodeCursor.Next();
            }
            graph.DisposeNodeMap(originalSizes);
        }
    }

    /// <summary>
    /// Grows every node of the group by the largest minimum first or last segment length of its
    /// edges on each side, keeping the center, so a backbone chosen around them leaves room for
    /// those segments. Example: width 30 with margin 5 becomes 40. Returns null without touching
    /// sizes when the margin is 0.
    /// </summary>
    private static INodeMap EnlargeNodes(LayoutGraph graph, BusRouteGraph busRouteGraph, PolylineRoutingContext routingContext) {
        double margin = 0.0;
        INodeMap nodeMap = graph.CreateNodeMap();
        IEdgeCursor edgeCursor = busRouteGraph.GetEdgeList().Edges();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            EdgeLayoutDescriptor edgeLayoutDescriptor = routingContext.GetEdgeLayoutDescriptor(edge);
            margin = Math.Max(margin, edgeLayoutDescriptor.MinimumFirstSegmentLength);
            margin = Math.Max(margin, edgeLayoutDescriptor.MinimumLastSegmentLength);
            edgeCursor.Next();
        }
        if (margin > 0.0) {
            INodeCursor nodeCursor = busRouteGraph.GetNodeList().Nodes();
            while (nodeCursor.Ok) {
                Node node = nodeCursor.Node;
                YDimension size = graph.GetSize(node);
                YPoint center = graph.GetCenter(node);
                nodeMap.Set(node, size);
                graph.SetSize(node, size.Width + margin * 2.0, size.Height + margin * 2.0);
                graph.SetCenter(node, center);
                nodeCursor.Next();
            }
            return nodeMap;
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the path of each flagged bus edge from its two connectors and its node path through
    /// the bus. Sub-paths returned by CollectBusPaths are first spliced into the node path they
    /// branch from. Afterwards all hidden edges of the group are shown again, the bus nodes are
    /// removed and straight bends are cleaned up.
    /// </summary>
    internal static void ReinsertBusNodes(LayoutGraph graph, BusRouteGraph busRouteGraph, PolylineRoutingContext routingContext) {
        EdgeList edgeList = busRouteGraph.GetEdgeList();
        busRouteGraph.AssignBusNodes(graph, routingContext);
        EdgeList busPathEdges = new EdgeList();
        IEdgeMap edgeToPath = graph.CreateEdgeMap();
        INodeMap nodeToEdge = Maps.CreateHashedNodeMap();
        IEdgeCursor edgeCursor = edgeList.Edges();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            if (routingContext.IsEdgeFlagged(edge)) {
                NodeList nodeList = busRouteGraph.FindBusPath(edge, busPathEdges, nodeToEdge);
                edgeToPath.Set(edge, nodeList);
            }
            edgeCursor.Next();
        }
        IList<object> arrayList = busRouteGraph.CollectBusPaths(busPathEdges, nodeToEdge);
        if (arrayList != null) {
            IToggleable pathIterator = CollectionExtensions.AsIterator(arrayList);
            while (pathIterator.IsEnabled()) {
                NodeList nodeList2 = (NodeList)pathIterator.GetValue();
                // The popped node is the anchor: it names the edge whose node path receives this
                // sub-path and the position to insert after.
                Node node = nodeList2.PopNode();
                Edge key = (Edge)nodeToEdge.Get(node);
                NodeList nodeList3 = (NodeList)edgeToPath.Get(key);
                ListCell listCell = nodeList3.FirstCell;
                while (listCell != null && (Node)listCell.Info != node) {
                    listCell = listCell.Succ();
                }
                // A sub-path whose anchor is not on that edge's node path is not inserted.
                if (listCell == null) {
                    continue;
                }
                INodeCursor nodeCursor = nodeList2.Nodes();
                while (nodeCursor.Ok) {
                    // InsertAfter returns the new cell, so the nodes keep their order. Example:
                    // anchor A with sub-path B, C gives A, B, C.
                    listCell = nodeList3.InsertAfter(nodeCursor.Node, listCell);
                    nodeCursor.Next();
                }
            }
        }
        IEdgeCursor edgeCursor2 = edgeList.Edges();
        while (edgeCursor2.Ok) {
            Edge edge2 = edgeCursor2.Edge;
            if (routingContext.IsEdgeFlagged(edge2)) {
                NodeList nodeList4 = (NodeList)edgeToPath.Get(edge2);
                Edge key2 = busRouteGraph.GetMappedEdge(edge2, true);
                BusPathSearchExtension.CombinePaths(graph, edge2, key2, busRouteGraph.GetMappedEdge(edge2, false), busRouteGraph.GetNodePoints(nodeList4));
            }
            // Also shows the unflagged edges that ConnectEdgeToBus hid after connecting both their
            // ends.
            if (!graph.Contains(edge2)) {
                graph.Unhide(edge2);
            }
            edgeCursor2.Next();
        }
        busRouteGraph.RemoveBusNodes(graph);
        busRouteGraph.Dispose();
        BusPathSearchExtension.RemoveCollinearBends(graph, edgeList);
        graph.DisposeEdgeMap(edgeToPath);
    }

    /// <summary>
    /// Hides every edge, shows only the given bus edges and runs the stage, so only bends on those
    /// edges are removed, and only straight ones; all edges are visible again afterwards.
    /// </summary>
    private static void RemoveCollinearBends(LayoutGraph graph, EdgeList edges) {
        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
        layoutGraphHider.HideEdges();
        layoutGraphHider.UnhideEdges(edges);
        new RemoveCollinearBendsStage {
            RemoveStraightOnly = true
        }.ApplyLayout(graph);
        layoutGraphHider.UnhideAll();
    }

    /// <summary>
    /// Concatenates the source connector's path, the bus path and the target connector's path into
    /// one path for the edge. Each connector is reversed when needed so the result starts at the
    /// edge's source and ends at its target. The connector point at the bus is dropped on both
    /// sides, where the bus path takes over.
    /// </summary>
    private static void CombinePaths(LayoutGraph graph, Edge edge, Edge sourceConnector, Edge targetConnector, YList busPath) {
        YList yList = new YList();
        YList path = graph.GetPathList(sourceConnector);
        if (sourceConnector.Source != edge.Source) {
            path.Reverse();
        }
        path.PopLast();
        yList.AddAll(path);
        yList.AddAll(busPath);
        YList path2 = graph.GetPathList(targetConnector);
        if (targetConnector.Target != edge.Target) {
            path2.Reverse();
        }
        path2.Pop();
        yList.AddAll(path2);
        graph.SetPath(edge, yList);
    }

    /// <summary>
    /// Equality key for connector sharing: two edge ends share a connector when they sit at the
    /// same node with the same group id. An explicit group id is used first; otherwise the shared
    /// default applies when automatic grouping is on, else the edge itself, which makes the key
    /// unique to that edge end.
    /// </summary>
    private class GroupKey {
        private readonly Node node;

        private readonly object groupId;

        internal GroupKey(Edge edge, PolylineRoutingContext routingContext, BusDescriptor busDescriptor, bool atSource) {
            this.node = atSource ? edge.Source : edge.Target;
            object id = routingContext.GetGroupId(edge, atSource);
            if (id != null) {
                this.groupId = id;
            }
            else if (busDescriptor.AutomaticEdgeGrouping) {
                this.groupId = BusPathSearchExtension.DefaultEdgeGroupId;
            }
            else {
                this.groupId = edge;
            }
        }

        public override bool Equals(object other) {
            if ((object)this == other) {
                return true;
            }
            if (other == null || this.GetType() != other.GetType()) {
                return false;
            }
            GroupKey otherKey = (GroupKey)other;
            return this.node.Equals(otherKey.node) && this.groupId.Equals(otherKey.groupId);
        }

        /// <summary>
        /// Combines the node and group hashes with the multiplier 31, consistent with Equals, which
        /// compares the same two fields.
        /// </summary>
        public override int GetHashCode() {
            int hash = this.node.GetHashCode();
            hash = 31 * hash + this.groupId.GetHashCode();
            return hash;
        }
    }

    /// <summary>
    /// Immutable result of FindClosestBoundaryHit: the bus node crossed, the crossing point and its
    /// distance from the segment's first end point.
    /// </summary>
    private class BoundaryHit {
        private readonly Node node;

        private readonly YPoint point;

        private readonly double distance;

        internal BoundaryHit(Node node, YPoint point, double distance) {
            this.node = node;
            this.point = point;
            this.distance = distance;
        }

        public virtual double GetDistance() {
            return this.distance;
        }

        public virtual Node GetNode() {
            return this.node;
        }

        public virtual YPoint GetPoint() {
            return this.point;
        }
    }
}
