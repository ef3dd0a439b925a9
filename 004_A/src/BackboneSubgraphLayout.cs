/*
 * Routes a bus's backbone as a small graph of segment nodes. Each movable anchor is tied to the
 * segment node that serves it most cheaply, and the segments are linked along a cheapest spanning
 * tree; the trial routes are made with the orthogonal router found in the wrapped stage chain.
 * RouteBackbone drives the order of steps. It installs temporary data providers and port
 * candidates, runs ConnectSegmentsToAnchors and then ConnectSegments, and restores the providers.
 * It then snaps route ends onto each segment's line with AlignToSegments and replaces segment
 * attachments by port nodes in SplitSegmentNodes. Route costs come from CalculateEdgeCost, which
 * reads the segmentsByNode map that RouteBackbone fills.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using Scope = zaldaNia.Layout.Router.Scope;

internal class BackboneSubgraphLayout {
    /// <summary>
    /// Router found inside the stage chain. Its scope and affected-edge key are set before each
    /// routing run, and the run itself goes through layoutStage so the wrapping stages take part.
    /// </summary>
    private readonly OrthogonalEdgeRouter orthogonalRouter;
    private readonly ILayoutStage layoutStage;
    /// <summary>
    /// Maps each segment's node to its BackboneSegment. It is rebuilt on every RouteBackbone call,
    /// and CalculateEdgeCost reads it to learn whether a connection's source segment is placed.
    /// Segments removed for having degree zero are dropped from it.
    /// </summary>
    private IDictionary<object, object> segmentsByNode;
    /// <summary>
    /// Cost added per control point of a routed connection in CalculateEdgeCost; zero until set.
    /// </summary>
    private double bendPenalty;
    /// <summary>
    /// Pruning in ConnectSegmentsToAnchors stops once the front segment node owns at least this
    /// many anchors. With zero, the first node that owns any anchor stops it.
    /// </summary>
    private int minBackboneCount;
    /// <summary>
    /// Extra cost for a segment-to-anchor connection whose source segment reports IsPlaced, so an
    /// unplaced segment wins at equal length and bends.
    /// </summary>
    private double sourcePenalty;
    /// <summary>
    /// Fails at once when the stage chain holds no OrthogonalEdgeRouter, since every routing step
    /// below configures that router directly.
    /// </summary>
    internal BackboneSubgraphLayout(ILayoutStage stage) {
        layoutStage = stage;
        orthogonalRouter = FindOrthogonalRouter(stage);
        if (orthogonalRouter == null) {
            throw new global::System.ArgumentException("No OrthogonalEdgeRouter set as core layouter.");
        }
    }
    internal virtual double GetBendPenalty() {
        return bendPenalty;
    }
    internal virtual void SetBendPenalty(double value) {
        bendPenalty = value;
    }
    internal virtual int GetMinBackboneCount() {
        return minBackboneCount;
    }
    internal virtual void SetMinBackboneCount(int value) {
        minBackboneCount = value;
    }
    internal virtual double GetSourcePenalty() {
        return sourcePenalty;
    }
    internal virtual void SetSourcePenalty(double value) {
        sourcePenalty = value;
    }
    /// <summary>
    /// The node-id fallback and the port candidates must be in place while both connect steps
    /// route. They are taken down before AlignToSegments, which only edits paths and ports. Returns
    /// the port nodes created by SplitSegmentNodes.
    /// </summary>
    internal virtual NodeList RouteBackbone(OrthogonalRouting.EdgeBus bus, IList<object> segments) {
        orthogonalRouter.KeepsOrthogonalBends = false;
        LayoutGraph graph = bus.GetLayoutGraph();
        segmentsByNode = new HashMap();
        IDataProvider nodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
        IDataProvider oldPortCandidates;
        INodeMap portCandidates;
        int candidateCost;
        IEdgeMap routeInfos;
        IDataProvider fallbackProvider;
        // While the temporary segment and connection elements exist, the wrapper answers with the
        // node itself wherever the original provider has no id. The original provider is put back
        // after ConnectSegments.
        if (nodeIdProvider != null) {
            fallbackProvider = new NodeIdFallbackProvider(nodeIdProvider);
            graph.AddDataProvider(GroupingKeys.NodeIdDpKey, fallbackProvider);
        }
        // Kept so the caller's port candidates can be reinstated once routing is done.
        oldPortCandidates = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
        portCandidates = bus.GetPortCandidates();
        graph.AddDataProvider(PortCandidateSet.NodePortCandidateSetDpKey, portCandidates);
        // Every candidate of every segment node carries the same cost, anchors plus segments. For
        // example, 5 movable anchors and 3 segments give cost 8 on all four candidates of each
        // segment node.
        candidateCost = bus.GetMovableAnchorCollection().Count + segments.Count;
        IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(segments);
        BackboneSegment segment;
        while (segmentIterator.IsEnabled()) {
            segment = (BackboneSegment)segmentIterator.GetValue();
            segmentsByNode[segment.GetNode()] = segment;
            portCandidates.Set(segment.GetNode(), CreatePortCandidates(segment, candidateCost));
        }
        routeInfos = graph.CreateEdgeMap();
        ConnectSegmentsToAnchors(bus, segments, routeInfos);
        ConnectSegments(graph, segments);
        if (nodeIdProvider != null) {
            graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIdProvider);
        }
        // Clears the entries this call wrote into the bus's port-candidate map, so the segment
        // nodes' candidates do not outlive this routing.
        IToggleable resetIterator = CollectionExtensions.AsIterator<object>(segments);
        while (resetIterator.IsEnabled()) {
            BackboneSegment resetSegment = (BackboneSegment)resetIterator.GetValue();
            portCandidates.Set(resetSegment.GetNode(), null);
        }
        graph.RemoveDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
        if (oldPortCandidates != null) {
            graph.AddDataProvider(PortCandidateSet.NodePortCandidateSetDpKey, oldPortCandidates);
        }
        // Runs before routeInfos is disposed, because AlignToSegments reads each connection's
        // EdgeRouteInfo to move its anchor point.
        AlignToSegments(graph, segments, routeInfos);
        graph.DisposeEdgeMap(routeInfos);
        return SplitSegmentNodes(graph, segments);
    }
    /// <summary>
    /// Leaves each movable anchor tied to one segment node. It creates a trial edge from every
    /// segment node to every anchor and routes them one segment node at a time. Then it ranks each
    /// anchor's edges by cost, prunes segment nodes that own too few anchors, and moves anchors
    /// whose chosen edges end on the same point. Finally it deletes every trial edge except the
    /// first one left per anchor.
    /// </summary>
    private void ConnectSegmentsToAnchors(OrthogonalRouting.EdgeBus bus, IList<object> segments, IEdgeMap routeInfos) {
        if (segments.Count == 0) {
            return;
        }
        IEdgeCursor outEdges;
        NodeList segmentNodes;
        IComparer<object> nodeComparer;
        INodeCursor nodeCursor;
        LayoutGraphHider hider;
        LayoutGraph graph = bus.GetLayoutGraph();
        IEdgeMap affectedEdges, targetCandidates;
        // Saved so the caller's target candidates come back after routing. During routing, each
        // trial edge takes its anchor's GetBends() collection as target port candidates.
        IDataProvider oldTargetCandidates = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
        targetCandidates = graph.CreateEdgeMap();
        graph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, targetCandidates);
        IToggleable pointIterator;
        INodeMap nodeOrder = graph.CreateNodeMap();
        affectedEdges = graph.CreateEdgeMap();
        INodeMap connectedAnchors;
        IToggleable cleanupIterator;
        INodeCursor segmentCursor;
        Node segmentNode;
        OrthogonalRouting.BusAnchor anchor;
        Edge connection;
        EdgeList connections = new EdgeList();
        segmentNodes = new NodeList();
        EdgeRouteInfo info;
        IToggleable removalIterator;
        IObjectSet anchorsOfNode;
        IEdgeCursor fixedEdges;
        IToggleable ownerIterator;
        OrthogonalRouting.BusAnchor ownedAnchor;
        Node owner;
        IObjectSet ownedAnchors;
        Node routedNode;
        IToggleable anchorIterator;
        IEdgeCursor connectionCursor;
        OrthogonalRouting.BusAnchor pointAnchor;
        YPoint targetPoint;
        IDictionary<object, object> anchorsByPoint;
        IToggleable sortIterator;
        IObjectSet reassignedAnchors;
        Node firstNode;
        IComparer<object> edgeComparer;
        Edge costEdge;
        ListCell cell;
        int index = 0;
        IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(segments);
        Edge firstEdge;
        Node node;
        while (segmentIterator.IsEnabled()) {
            node = ((BackboneSegment)segmentIterator.GetValue()).GetNode();
            // The order index counts down: with three segments the first gets 3, the second 2 and
            // the third 1, so a higher value means earlier in the segment list.
            nodeOrder.SetInt(node, segments.Count - index);
            segmentNodes.Add(node);
            index++;
        }
        // One trial edge per anchor and segment node, directed from segment to anchor. Creating
        // its EdgeRouteInfo also appends the edge to the anchor's fixed edge list.
        anchorIterator = CollectionExtensions.AsIterator<object>(bus.GetMovableAnchorCollection());
        while (anchorIterator.IsEnabled()) {
            anchor = (OrthogonalRouting.BusAnchor)anchorIterator.GetValue();
            segmentCursor = segmentNodes.Nodes();
            while (segmentCursor.Ok) {
                segmentNode = segmentCursor.Node;
                connection = graph.CreateEdge(segmentNode, anchor.GetNode());
                connections.Add(connection);
                info = new EdgeRouteInfo(connection, anchor, nodeOrder.GetInt(segmentNode));
                routeInfos.Set(connection, info);
                affectedEdges.SetBool(connection, true);
                targetCandidates.Set(connection, anchor.GetBends());
                segmentCursor.Next();
            }
        }
        orthogonalRouter.RoutingScope = Scope.RouteAffectedEdges;
        orthogonalRouter.SetAffectedEdgesKey(BackboneSubgraphDpKey);
        graph.AddDataProvider(BackboneSubgraphDpKey, affectedEdges);
        // All segment nodes are hidden. Each one is then unhidden alone, laid out and hidden
        // again, so every layout run sees only one segment node with its trial edges.
        hider = new LayoutGraphHider(graph);
        hider.Hide(segmentNodes.Nodes());
        nodeCursor = segmentNodes.Nodes();
        while (nodeCursor.Ok) {
            routedNode = nodeCursor.Node;
            hider.UnhideNode(routedNode, true);
            layoutStage.ApplyLayout(graph);
            hider.Hide(routedNode);
            nodeCursor.Next();
        }
        hider.UnhideAll();
        graph.DisposeEdgeMap(affectedEdges);
        graph.DisposeEdgeMap(targetCandidates);
        graph.RemoveDataProvider(BackboneSubgraphDpKey);
        graph.RemoveDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
        if (oldTargetCandidates != null) {
            graph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, oldTargetCandidates);
        }
        // ignoreSource is false here, so connections from placed segments pay sourcePenalty.
        connectionCursor = connections.Edges();
        while (connectionCursor.Ok) {
            costEdge = connectionCursor.Edge;
            ((EdgeRouteInfo)routeInfos.Get(costEdge)).cost = CalculateEdgeCost(graph, costEdge, false);
            connectionCursor.Next();
        }
        // Sorts each anchor's edges cheapest first; on equal cost the edge from the earlier
        // segment comes first. Cells are read again after sorting so each EdgeRouteInfo points at
        // its edge's cell in the sorted list, which RestoreCell later removes.
        edgeComparer = new EdgeOrderComparer(routeInfos);
        sortIterator = CollectionExtensions.AsIterator<object>(bus.GetMovableAnchorCollection());
        while (sortIterator.IsEnabled()) {
            OrthogonalRouting.BusAnchor sortedAnchor = (OrthogonalRouting.BusAnchor)sortIterator.GetValue();
            sortedAnchor.SortEdges(edgeComparer);
            for (cell = sortedAnchor.GetFixedEdgeList().FirstCell; cell != null; cell = cell.Succ()) {
                ((EdgeRouteInfo)routeInfos.Get(cell.Info)).cell = cell;
            }
        }
        // An anchor is owned by the source of its cheapest edge. connectedAnchors collects, per
        // segment node, the anchor nodes it owns.
        connectedAnchors = graph.CreateNodeMap();
        ownerIterator = CollectionExtensions.AsIterator<object>(bus.GetMovableAnchorCollection());
        while (ownerIterator.IsEnabled()) {
            ownedAnchor = (OrthogonalRouting.BusAnchor)ownerIterator.GetValue();
            owner = ownedAnchor.GetFirstFixedEdge().Source;
            ownedAnchors = (IObjectSet)connectedAnchors.Get(owner);
            if (ownedAnchors == null) {
                ownedAnchors = new HashSet();
                connectedAnchors.Set(owner, ownedAnchors);
            }
            ownedAnchors.TryAdd(ownedAnchor.GetNode());
        }
        // After sorting, the front node is the next pruning candidate.
        nodeComparer = new NodeCandidateComparer(connectedAnchors, nodeOrder);
        segmentNodes.Sort(nodeComparer);
        BackboneSegment segment;
        // Pruning never removes the last segment node. Example with minBackboneCount 2: A owns 1
        // anchor and B owns 3. A sorts first and is removed, and its trial edges are deleted. Each
        // anchor whose cheapest edge came from A passes to the source of its next edge, here B.
        // One node remains and the loop ends.
        while (segmentNodes.Count > 1) {
            firstNode = segmentNodes.FirstNode();
            anchorsOfNode = (IObjectSet)connectedAnchors.Get(firstNode);
            if (anchorsOfNode != null && anchorsOfNode.Count >= minBackboneCount) {
                break;
            }
            segmentNodes.PopNode();
            if (anchorsOfNode != null) {
                anchorsOfNode.Clear();
            }
            outEdges = firstNode.GetOutEdgeCursor(null);
            while (outEdges.Ok) {
                EdgeRouteInfo removedInfo;
                Edge outEdge = outEdges.Edge;
                removedInfo = (EdgeRouteInfo)routeInfos.Get(outEdge);
                // Checked before the edge and its cell go, because removing the cell changes which
                // edge is first for the anchor.
                bool wasFirst = outEdge.Equals(removedInfo.route.GetFirstFixedEdge());
                graph.RemoveEdge(outEdge);
                removedInfo.RestoreCell();
                if (wasFirst) {
                    Node newOwner = removedInfo.route.GetFirstFixedEdge().Source;
                    reassignedAnchors = (IObjectSet)connectedAnchors.Get(newOwner);
                    if (reassignedAnchors == null) {
                        reassignedAnchors = new HashSet();
                        connectedAnchors.Set(newOwner, reassignedAnchors);
                    }
                    reassignedAnchors.TryAdd(removedInfo.route.GetNode());
                }
                outEdges.Next();
            }
            segmentNodes.Sort(nodeComparer);
        }
        // Chosen edges ending on the same rounded point are handled in pairs. The first anchor
        // seen at a point is recorded, and each later one is resolved against the recorded one.
        anchorsByPoint = new HashMap();
        pointIterator = CollectionExtensions.AsIterator<object>(bus.GetMovableAnchorCollection());
        while (pointIterator.IsEnabled()) {
            pointAnchor = (OrthogonalRouting.BusAnchor)pointIterator.GetValue();
            targetPoint = OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(pointAnchor.GetFirstFixedEdge()));
            if (anchorsByPoint.ContainsKey(targetPoint)) {
                ResolveSharedTarget(graph, new OrthogonalRouting.BusAnchor[]{(OrthogonalRouting.BusAnchor)anchorsByPoint[targetPoint], pointAnchor}, anchorsByPoint, routeInfos);
            } else {
                anchorsByPoint[targetPoint] = pointAnchor;
            }
        }
        graph.DisposeNodeMap(nodeOrder);
        graph.DisposeNodeMap(connectedAnchors);
        // Keeps each anchor's first edge and sets the anchor point to that edge's rounded end.
        // Every other trial edge still listed for the anchor is deleted from the graph.
        cleanupIterator = CollectionExtensions.AsIterator<object>(bus.GetMovableAnchorCollection());
        while (cleanupIterator.IsEnabled()) {
            OrthogonalRouting.BusAnchor cleanedAnchor = (OrthogonalRouting.BusAnchor)cleanupIterator.GetValue();
            firstEdge = cleanedAnchor.GetFixedEdgeList().PopEdge();
            cleanedAnchor.SetAnchorPoint(OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(firstEdge)));
            fixedEdges = cleanedAnchor.GetFixedEdgeCursor();
            while (fixedEdges.Ok) {
                graph.RemoveEdge(fixedEdges.Edge);
                fixedEdges.Next();
            }
        }
        // A segment node with degree zero at this point serves no anchor, so it is removed from
        // both the graph and segmentsByNode.
        removalIterator = CollectionExtensions.AsIterator<object>(segments);
        while (removalIterator.IsEnabled()) {
            segment = (BackboneSegment)removalIterator.GetValue();
            if (segment.GetNode().Degree == 0) {
                segmentsByNode.Remove(segment.GetNode());
                graph.RemoveNode(segment.GetNode());
                removalIterator.Toggle();
            }
        }
    }
    /// <summary>
    /// Decides which of two anchors on one point should switch to another edge. An anchor is
    /// blocked if HasSameTargetPoint is true or none of its edges reaches a free point, and if both
    /// are blocked neither moves. If only one can move, it does. If both can, the one whose move
    /// costs less moves; for example, increases of 5 and 12 move anchors[0], and a tie moves
    /// anchors[1]. Both anchors are then registered again at their current first-edge points.
    /// </summary>
    private static void ResolveSharedTarget(LayoutGraph graph, OrthogonalRouting.BusAnchor[] anchors, IDictionary<object, object> anchorsByPoint, IEdgeMap routeInfos) {
        bool[] blocked = new bool[]{anchors[0].HasSameTargetPoint() || HasNoFreeTarget(graph, anchorsByPoint, anchors[0]), anchors[1].HasSameTargetPoint() || HasNoFreeTarget(graph, anchorsByPoint, anchors[1])};
        if (!blocked[0] || !blocked[1]) {
            if (!blocked[0] && !blocked[1]) {
                if (GetCostIncrease(anchors[0], routeInfos) < GetCostIncrease(anchors[1], routeInfos)) {
                    SkipOccupiedTargets(graph, anchorsByPoint, anchors[0]);
                } else {
                    SkipOccupiedTargets(graph, anchorsByPoint, anchors[1]);
                }
            } else if (!blocked[0]) {
                SkipOccupiedTargets(graph, anchorsByPoint, anchors[0]);
            } else {
                SkipOccupiedTargets(graph, anchorsByPoint, anchors[1]);
            }
        }
        for (int i = 0; i < anchors.Length; i++) {
            OrthogonalRouting.BusAnchor current = anchors[i];
            anchorsByPoint[OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(current.GetFirstFixedEdge()))] = current;
        }
    }
    /// <summary>
    /// Cost of switching an anchor from its first edge to its second, e.g. 130 − 110 = 20. It is
    /// only called for unblocked anchors, whose lists hold an edge ending elsewhere and so have at
    /// least two entries.
    /// </summary>
    private static double GetCostIncrease(OrthogonalRouting.BusAnchor anchor, IEdgeMap routeInfos) {
        Edge first = anchor.GetFirstFixedEdge();
        Edge second = (Edge)anchor.GetFixedEdgeList()[1];
        return ((EdgeRouteInfo)routeInfos.Get(second)).cost - ((EdgeRouteInfo)routeInfos.Get(first)).cost;
    }
    /// <summary>
    /// Walks the anchor's edges in order and stops at the first one whose rounded end differs from
    /// the current point and is not yet registered. Each edge passed before it is toggled on the
    /// iterator. Callers only invoke this for anchors that have such an edge.
    /// </summary>
    private static void SkipOccupiedTargets(LayoutGraph graph, IDictionary<object, object> anchorsByPoint, OrthogonalRouting.BusAnchor anchor) {
        YPoint anchorPoint = OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(anchor.GetFirstFixedEdge()));
        IToggleable edgeIterator = anchor.GetFixedEdgeList().GetForwardIterator();
        while (edgeIterator.IsEnabled()) {
            Edge edge = (Edge)edgeIterator.GetValue();
            YPoint point = OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(edge));
            if (!anchorPoint.Equals(point) && !anchorsByPoint.ContainsKey(point)) {
                break;
            }
            if (edgeIterator.IsEnabled()) {
                edgeIterator.Toggle();
            }
        }
    }
    /// <summary>
    /// True when every edge of the anchor ends either at its current point or at a point another
    /// anchor already holds.
    /// </summary>
    private static bool HasNoFreeTarget(LayoutGraph graph, IDictionary<object, object> anchorsByPoint, OrthogonalRouting.BusAnchor anchor) {
        IEdgeCursor fixedEdges = anchor.GetFixedEdgeCursor();
        YPoint anchorPoint = OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(anchor.GetFirstFixedEdge()));
        while (fixedEdges.Ok) {
            YPoint point = OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(fixedEdges.Edge));
            if (!point.Equals(anchorPoint) && !anchorsByPoint.ContainsKey(point)) {
                return false;
            }
            fixedEdges.Next();
        }
        return true;
    }
    /// <summary>
    /// Links the segments into a tree. Every pair gets a candidate edge, the pairs are routed in
    /// one layout run, and a minimum spanning tree on a separate helper graph picks the edges that
    /// stay. With four segments, six candidates are built and three are kept.
    /// </summary>
    private void ConnectSegments(LayoutGraph graph, ICollection<object> segments) {
        if (segments.Count < 2) {
            return;
        }
        IEdgeMap affectedEdges = graph.CreateEdgeMap();
        Graph segmentGraph = new Graph();
        IDictionary<object, object> layoutEdges = new HashMap();
        BackboneSegment[] segmentArray = new BackboneSegment[segments.Count];
        CollectionExtensions.CopyToArray<object>(segments, segmentArray);
        Node[] segmentGraphNodes = new Node[segmentArray.Length];
        IEdgeMap costs;
        EdgeList treeEdges;
        IEdgeMap treeMarks;
        int i, j;
        Edge connection;
        Point2D intersection;
        YPoint crossing;
        for (i = 0; i < segmentArray.Length; i++) {
            segmentGraphNodes[i] = segmentGraph.CreateNode();
            // Edges run from the earlier segment to the later one. In AlignToSegments a tree link
            // therefore shows up as an out-edge of the earlier segment and an in-edge of the later
            // one.
            for (j = 0; j < i; j++) {
                connection = graph.CreateEdge(segmentArray[j].GetNode(), segmentArray[i].GetNode());
                // Crossing segments get an edge pinned at the crossing point at both ends, and
                // that edge is left out of routing. Only pairs that do not cross are marked for
                // the router.
                intersection = OrthogonalRouting.IntersectSegments(segmentArray[i].GetSegment(), segmentArray[j].GetSegment(), true);
                if (intersection != null) {
                    crossing = new YPoint(intersection.X, intersection.Y);
                    graph.SetSourcePointAbs(connection, crossing);
                    graph.SetTargetPointAbs(connection, crossing);
                } else {
                    affectedEdges.SetBool(connection, true);
                }
                // Maps each helper-graph edge to its layout-graph edge, so the spanning-tree
                // result can be applied back.
                layoutEdges[segmentGraph.CreateEdge(segmentGraphNodes[j], segmentGraphNodes[i])] = connection;
            }
        }
        orthogonalRouter.RoutingScope = Scope.RouteAffectedEdges;
        orthogonalRouter.SetAffectedEdgesKey(BackboneSubgraphDpKey);
        graph.AddDataProvider(BackboneSubgraphDpKey, affectedEdges);
        layoutStage.ApplyLayout(graph);
        graph.RemoveDataProvider(BackboneSubgraphDpKey);
        graph.DisposeEdgeMap(affectedEdges);
        costs = segmentGraph.CreateEdgeMap();
        IEdgeCursor costCursor = segmentGraph.GetEdgeCursor();
        Edge costEdge;
        while (costCursor.Ok) {
            costEdge = costCursor.Edge;
            // ignoreSource is true, so segment links are ranked by length and bends only.
            costs.SetDouble(costEdge, CalculateEdgeCost(graph, (Edge)layoutEdges[costEdge], true));
            costCursor.Next();
        }
        treeEdges = SpanningTrees.Minimum(segmentGraph, costs);
        treeMarks = segmentGraph.CreateEdgeMap();
        OrthogonalRouting.MarkEdges(treeMarks, treeEdges);
        IEdgeCursor edgeCursor = segmentGraph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            // Edges outside the tree are deleted from the layout graph.
            if (!treeMarks.GetBool(edge)) {
                graph.RemoveEdge((Edge)layoutEdges[edge]);
            }
            edgeCursor.Next();
        }
        segmentGraph.DisposeEdgeMap(costs);
        segmentGraph.DisposeEdgeMap(treeMarks);
    }
    /// <summary>
    /// Moves the anchor point onto the segment line: the y value for a horizontal segment, the x
    /// value otherwise. It does nothing when there is no info or no anchor.
    /// </summary>
    private static void UpdateAnchorPoint(EdgeRouteInfo info, bool horizontal, double coordinate) {
        OrthogonalRouting.BusAnchor anchor = info == null ? null : info.route;
        if (anchor == null) {
            return;
        }
        YPoint oldPoint = anchor.GetAnchorPoint();
        YPoint newPoint = horizontal ? new YPoint(oldPoint.X, coordinate) : new YPoint(coordinate, oldPoint.Y);
        anchor.SetAnchorPoint(newPoint);
    }
    /// <summary>
    /// Snaps route ends onto each segment's line. If the leg at a segment node runs along the
    /// segment, both of its points take the segment's coordinate. If it runs across the segment,
    /// the port's relative offset across the segment is set to zero.
    /// </summary>
    private void AlignToSegments(LayoutGraph graph, ICollection<object> segments, IDataProvider routeInfos) {
        IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(segments);
        while (segmentIterator.IsEnabled()) {
            BackboneSegment segment = (BackboneSegment)segmentIterator.GetValue();
            double coordinate = segment.GetCoordinate();
            IEdgeCursor outEdges = segment.GetNode().GetOutEdgeCursor(null);
            Edge outEdge;
            EdgeRouteInfo info;
            YPoint[] path;
            bool horizontalStart;
            YPoint sourcePoint, otherSourcePoint;
            while (outEdges.Ok) {
                outEdge = outEdges.Edge;
                info = (EdgeRouteInfo)routeInfos.Get(outEdge);
                path = graph.GetPath(outEdge).ToArray();
                // A leg counts as horizontal when its x change exceeds its y change: from (0,0) to
                // (30,5), |dy| 5 < |dx| 30.
                horizontalStart = global::System.Math.Abs(path[0].Y - path[1].Y) < global::System.Math.Abs(path[0].X - path[1].X);
                if (segment.IsHorizontal() & horizontalStart) {
                    path[0] = new YPoint(path[0].X, coordinate);
                    path[1] = new YPoint(path[1].X, coordinate);
                    graph.SetPath(outEdge, new YPointPath(path));
                    // In a two-point path the moved second point is the edge's target at the
                    // anchor, so the anchor point must follow. Edges with no EdgeRouteInfo, such
                    // as segment links, skip this.
                    if (info != null && path.Length == 2) {
                        UpdateAnchorPoint(info, true, coordinate);
                    }
                } else if (!segment.IsHorizontal() && !horizontalStart) {
                    path[0] = new YPoint(coordinate, path[0].Y);
                    path[1] = new YPoint(coordinate, path[1].Y);
                    graph.SetPath(outEdge, new YPointPath(path));
                    if (info != null && path.Length == 2) {
                        UpdateAnchorPoint(info, false, coordinate);
                    }
                } else if (segment.IsHorizontal()) {
                    sourcePoint = graph.GetSourcePointRel(outEdge);
                    graph.SetSourcePointRel(outEdge, new YPoint(sourcePoint.X, 0d));
                } else {
                    otherSourcePoint = graph.GetSourcePointRel(outEdge);
                    graph.SetSourcePointRel(outEdge, new YPoint(0d, otherSourcePoint.Y));
                }
                outEdges.Next();
            }
            // Mirrors the out-edge handling on the last leg, but never touches anchor points.
            IEdgeCursor inEdges = segment.GetNode().GetInEdgeCursor(null);
            while (inEdges.Ok) {
                Edge inEdge = inEdges.Edge;
                YPoint[] inPath = graph.GetPath(inEdge).ToArray();
                int last = inPath.Length - 1;
                bool horizontalEnd = global::System.Math.Abs(inPath[last - 1].Y - inPath[last].Y) < global::System.Math.Abs(inPath[last - 1].X - inPath[last].X);
                if (segment.IsHorizontal() & horizontalEnd) {
                    inPath[last] = new YPoint(inPath[last].X, coordinate);
                    inPath[last - 1] = new YPoint(inPath[last - 1].X, coordinate);
                    graph.SetPath(inEdge, new YPointPath(inPath));
                } else if (!segment.IsHorizontal() && !horizontalEnd) {
                    inPath[last] = new YPoint(coordinate, inPath[last].Y);
                    inPath[last - 1] = new YPoint(coordinate, inPath[last - 1].Y);
                    graph.SetPath(inEdge, new YPointPath(inPath));
                } else if (segment.IsHorizontal()) {
                    YPoint targetPoint = graph.GetTargetPointRel(inEdge);
                    graph.SetTargetPointRel(inEdge, new YPoint(targetPoint.X, 0d));
                } else {
                    YPoint otherTargetPoint = graph.GetTargetPointRel(inEdge);
                    graph.SetTargetPointRel(inEdge, new YPoint(0d, otherTargetPoint.Y));
                }
                inEdges.Next();
            }
        }
    }
    /// <summary>
    /// Every edge at a segment node with outgoing edges is moved onto a new node placed at its
    /// rounded port point, with the edge's end offset reset to zero. The two outermost new nodes
    /// along the segment are then joined by an edge. The segment node stays in the graph without
    /// edges, and all new nodes are returned.
    /// </summary>
    private NodeList SplitSegmentNodes(LayoutGraph graph, ICollection<object> segments) {
        NodeList createdNodes = new NodeList();
        IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(segments);
        while (segmentIterator.IsEnabled()) {
            BackboneSegment segment = (BackboneSegment)segmentIterator.GetValue();
            Node segmentNode = segment.GetNode();
            if (segmentNode.OutDegree != 0) {
                YPoint minPoint = new YPoint(double.MaxValue, double.MaxValue);
                YPoint maxPoint = new YPoint(double.MinValue, double.MinValue);
                Node minNode = null;
                Node maxNode = null;
                // The edges are copied first because ChangeEdge detaches them from the segment
                // node while they are being walked.
                EdgeList edges = new EdgeList(segmentNode.GetEdgeCursor());
                IEdgeCursor edgeCursor = edges.Edges();
                while (edgeCursor.Ok) {
                    Edge edge = edgeCursor.Edge;
                    Node opposite = edge.Opposite(segmentNode);
                    YPoint port = edge.Source.Equals(segmentNode) ? OrthogonalRouting.RoundPoint(graph.GetSourcePointAbs(edge)) : OrthogonalRouting.RoundPoint(graph.GetTargetPointAbs(edge));
                    Node portNode = graph.CreateNode();
                    createdNodes.Add(portNode);
                    graph.SetCenter(portNode, port);
                    if (edge.Source.Equals(segmentNode)) {
                        graph.ChangeEdge(edge, portNode, opposite);
                        graph.SetSourcePointRel(edge, new YPoint(0d, 0d));
                    } else {
                        graph.ChangeEdge(edge, opposite, portNode);
                        graph.SetTargetPointRel(edge, new YPoint(0d, 0d));
                    }
                    // Ports at 10, 40 and 25 along the axis make the nodes at 10 and 40 the ends.
                    // The strict comparisons keep the first of equal positions. A single port is
                    // both min and max, so no edge is added.
                    double position = OrthogonalRouting.GetCoordinate(port, segment.IsHorizontal());
                    if (position < OrthogonalRouting.GetCoordinate(minPoint, segment.IsHorizontal())) {
                        minPoint = port;
                        minNode = portNode;
                    }
                    if (position > OrthogonalRouting.GetCoordinate(maxPoint, segment.IsHorizontal())) {
                        maxPoint = port;
                        maxNode = portNode;
                    }
                    edgeCursor.Next();
                }
                if (minNode != null && !minNode.Equals(maxNode)) {
                    graph.CreateEdge(minNode, maxNode);
                }
            }
        }
        return createdNodes;
    }
    /// <summary>
    /// Cost = path length + control points × bendPenalty, plus sourcePenalty when ignoreSource is
    /// false and the source segment is placed. Example: length 100, 2 points, bendPenalty 10 and a
    /// placed source with sourcePenalty 50 give 170. With ignoreSource true the lookup is skipped,
    /// so the source need not be in segmentsByNode.
    /// </summary>
    private double CalculateEdgeCost(LayoutGraph graph, Edge edge, bool ignoreSource) {
        double sourceCost = ignoreSource || !((BackboneSegment)segmentsByNode[edge.Source]).IsPlaced() ? 0d : sourcePenalty;
        double bendCost = graph.GetEdgeLayout(edge).PointCount() * bendPenalty;
        return graph.GetPath(edge).CalculateLength() + bendCost + sourceCost;
    }
    /// <summary>
    /// Builds four candidates with equal cost. A horizontal segment gets fixed ports at its two
    /// ends (±half the length on x) facing East and West, plus free South and North ports. A
    /// vertical one mirrors this on y, with South at +half the length. A length of 80 puts the
    /// horizontal end ports at (40,0) and (−40,0).
    /// </summary>
    internal static PortCandidateSet CreatePortCandidates(BackboneSegment segment, int cost) {
        PortCandidateSet candidates = new PortCandidateSet();
        if (segment.IsHorizontal()) {
            candidates.Add(PortCandidate.CreateCandidate(0.5 * segment.GetLength(), 0d, PortDirections.East, 0d), cost);
            candidates.Add(PortCandidate.CreateCandidate(PortDirections.South), cost);
            candidates.Add(PortCandidate.CreateCandidate(-0.5 * segment.GetLength(), 0d, PortDirections.West, 0d), cost);
            candidates.Add(PortCandidate.CreateCandidate(PortDirections.North), cost);
        } else {
            candidates.Add(PortCandidate.CreateCandidate(PortDirections.East), cost);
            candidates.Add(PortCandidate.CreateCandidate(0d, 0.5 * segment.GetLength(), PortDirections.South, 0d), cost);
            candidates.Add(PortCandidate.CreateCandidate(PortDirections.West), cost);
            candidates.Add(PortCandidate.CreateCandidate(0d, -0.5 * segment.GetLength(), PortDirections.North, 0d), cost);
        }
        return candidates;
    }
    /// <summary>
    /// Walks the chain through CoreLayout and returns the first OrthogonalEdgeRouter met. Only
    /// algorithms that are ILayoutStage are inspected; the walk ends at the first one that is not,
    /// and null is returned.
    /// </summary>
    internal static OrthogonalEdgeRouter FindOrthogonalRouter(ILayoutAlgorithm algorithm) {
        for (ILayoutAlgorithm current = algorithm; current is ILayoutStage; current = ((ILayoutStage)current).CoreLayout) {
            OrthogonalEdgeRouter router = current as OrthogonalEdgeRouter;
            if (router != null) {
                return router;
            }
        }
        return null;
    }
    /// <summary>
    /// Key under which this class publishes its affected-edges map, telling the router which edges
    /// to route.
    /// </summary>
    private static readonly EdgeDpKey<bool> BackboneSubgraphDpKey = new EdgeDpKey<bool>(typeof(BackboneSubgraphLayout), "BackboneSubgraphDpKey");
    /// <summary>
    /// Answers with the queried object itself whenever the wrapped provider returns null.
    /// </summary>
    private sealed class NodeIdFallbackProvider : DataProviderAdapter {
        private readonly IDataProvider inner;
        public NodeIdFallbackProvider(IDataProvider provider) {
            inner = provider;
        }
        public override object Get(object dataHolder) {
            object value = inner.Get(dataHolder);
            if (value == null) {
                return dataHolder;
            }
            return value;
        }
    }
    /// <summary>
    /// Orders edges by ascending cost. On equal cost, the higher order index, meaning the earlier
    /// segment, comes first.
    /// </summary>
    private sealed class EdgeOrderComparer : IComparer<object> {
        private readonly IEdgeMap routeInfos;
        public EdgeOrderComparer(IEdgeMap infos) {
            routeInfos = infos;
        }
        public int Compare(object edge1, object edge2) {
            EdgeRouteInfo info1 = (EdgeRouteInfo)routeInfos.Get(edge1);
            EdgeRouteInfo info2 = (EdgeRouteInfo)routeInfos.Get(edge2);
            int result = OrthogonalRouting.CompareValues(info1.cost, info2.cost);
            if (result != 0) {
                return result;
            }
            return Comparers.CompareInts(info2.orderIndex, info1.orderIndex);
        }
    }
    /// <summary>
    /// Compares segment nodes: nodes owning no anchors come first, then those owning fewer anchors,
    /// then the lower order index, meaning later segments.
    /// </summary>
    private sealed class NodeCandidateComparer : IComparer<object> {
        private readonly INodeMap connectedAnchors;
        private readonly INodeMap nodeOrder;
        public NodeCandidateComparer(INodeMap anchors, INodeMap order) {
            connectedAnchors = anchors;
            nodeOrder = order;
        }
        public int Compare(object edge1, object edge2) {
            IObjectSet anchors1 = (IObjectSet)connectedAnchors.Get(edge1);
            IObjectSet anchors2 = (IObjectSet)connectedAnchors.Get(edge2);
            int result;
            if (anchors1 == null && anchors2 == null) {
                result = 0;
            } else if (anchors1 == null) {
                return -1;
            } else if (anchors2 == null) {
                return 1;
            } else {
                result = Comparers.CompareInts(anchors1.Count, anchors2.Count);
            }
            if (result != 0) {
                return result;
            }
            return Comparers.CompareInts(nodeOrder.GetInt(edge1), nodeOrder.GetInt(edge2));
        }
    }
    /// <summary>
    /// Holds, for each trial edge, the anchor it serves, its segment's order index, its cell in the
    /// anchor's fixed edge list and its computed cost. The constructor appends the edge to that
    /// list, and RestoreCell takes it out again.
    /// </summary>
    private class EdgeRouteInfo {
        internal readonly OrthogonalRouting.BusAnchor route;
        internal readonly int orderIndex;
        internal ListCell cell;
        internal double cost;
        internal EdgeRouteInfo(Edge edge, OrthogonalRouting.BusAnchor anchor, int index) {
            route = anchor;
            orderIndex = index;
            cell = anchor.AddEdgeCell(edge);
        }
        internal void RestoreCell() {
            route.RemoveEdgeCell(cell);
        }
    }
}
