/*
 * Merges edges that enter the same node with the same target group id into shared bus segments,
 * and does this around a run of an orthogonal edge router. ApplyLayout first turns port
 * constraints into port candidates. Through GroupEdgeReverser it then turns source groups into
 * target groups by reversing those edges. For each bus it puts a temporary bus node in the free
 * region beside the common target, sends the grouped edges to it, and adds one profile edge from
 * it to the target. It then spreads the bus nodes with ArrangeBusNodes and runs the core layout.
 * Afterwards each grouped path is joined with the profile path, the bus nodes are removed, and the
 * reversed edges and replaced data providers are restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using Orientation = zaldaNia.Layout.LayoutOrientation;
using GroupingKeys = zaldaNia.Layout.Grouping.GroupingKeys;
using Organic = zaldaNia.Layout.Organic;

/// <summary>
/// Layout stage that combines edges entering the same node with the same target group id into buses
/// before the contained orthogonal edge router runs, and joins the bus paths afterwards.
/// </summary>
internal class BusRoutingStage : LayoutStageBase
{
    /// <summary>
    /// While a bus layout runs, maps each bus node created by ApplyLayout to HorizontalBusMarker or
    /// VerticalBusMarker. It is registered before the core layout and removed after the paths are
    /// merged.
    /// </summary>
    internal static readonly EdgeDpKey<object> BusnodeDpKey =
        new EdgeDpKey<object>(typeof(BusRoutingStage), "BusnodeDpKey");

    /// <summary>
    /// The markers are compared with ==, which for object is a reference comparison, so only these
    /// exact instances match, not other strings with the same text.
    /// </summary>
    internal static readonly object VerticalBusMarker = "VERTICAL_BUS";
    internal static readonly object HorizontalBusMarker = "HORIZONTAL_BUS";

    /// <summary>
    /// Lets ApplyLayout run only the coordinate transform of OrientationLayout:
    /// PrepareOrientationChange before one bus is edited and CompleteOrientationChange after it,
    /// with no core layout in between.
    /// </summary>
    internal class OrientationChangeLayout : OrientationLayout
    {
        protected internal override void PrepareOrientationChange(LayoutGraph graph)
        {
            base.PrepareOrientationChange(graph);
        }

        protected internal override void CompleteOrientationChange(LayoutGraph graph)
        {
            base.CompleteOrientationChange(graph);
        }
    }

    /// <summary>
    /// Used both as the distance passed to NodeSideHelpers.GetNodesBeyond and as the least offset
    /// of a bus from the edge of its free region.
    /// </summary>
    private double busSpacing = 15d;

    /// <summary>
    /// Specifies the spacing used for the bus segments.
    /// The default is 15.0. Negative values are rejected.
    /// </summary>
    public virtual double BusSpacing
    {
        get => busSpacing;
        set
        {
            if (value < 0d)
            {
                throw new ArgumentException();
            }
            busSpacing = value;
        }
    }

    /// <summary>
    /// Convenience constructor taking a core layouter.
    /// </summary>
    public BusRoutingStage(ILayoutAlgorithm coreLayout) : base(null)
    {
        // The base constructor gets null, and the given layouter is set through CoreLayout
        // afterwards.
        CoreLayout = coreLayout;
    }

    /// <summary>
    /// The order matters: candidates are set up, group edges are reversed, bus nodes are inserted,
    /// the core layout runs, and then every change is undone in reverse. Each early return undoes
    /// only what was set up before it.
    /// </summary>
    public override void ApplyLayout(LayoutGraph graph)
    {
        // Bus tips are snapped to this router's grid and minimum distance, so a chain without it
        // fails at once with an exception.
        OrthogonalEdgeRouter orthogonalRouter = FindOrthogonalRouter();
        if (orthogonalRouter == null)
        {
            throw new InvalidOperationException("No OrthogonalEdgeRouter in coreLayouter");
        }
        // With neither source nor target group ids registered there is nothing to merge, and the
        // core layout runs unchanged.
        if (!RequiresBusRouting(graph, orthogonalRouter))
        {
            CoreLayout.ApplyLayout(graph);
            return;
        }
        IDataProvider source = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
        IDataProvider target = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
        // Working copies of the candidate lists. They are empty maps when no provider exists, so
        // later steps can write candidates for new edges into them.
        IEdgeMap sourcePortCandidateList = CopyToEdgeMap(graph, source);
        IEdgeMap targetPortCandidateList = CopyToEdgeMap(graph, target);

        //create strong constraint candidates from constraints
        IDataProvider iSourcePortConstraint = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
        IDataProvider iTargetPortConstraint = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
        // Only when no candidate collections exist are port constraints turned into
        // single-candidate lists. A strong constraint becomes a candidate at the edge's current
        // relative port point, keeping the constraint's direction.
        if (source == null && target == null)
            if (iSourcePortConstraint != null || iTargetPortConstraint != null)
            {
                for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge e = ec.Edge;
                    PortConstraint dpSource = iSourcePortConstraint != null ? (PortConstraint) iSourcePortConstraint.Get(e) : null;
                    if (dpSource != null)
                    {
                        PortCandidate pc1 = PortCandidate.CreateCandidate(dpSource);
                        if (dpSource.Strong)
                        {
                            YPoint point = graph.GetSourcePointRel(e);
                            pc1 = PortCandidate.CreateCandidate(point.X, point.Y, pc1.Direction, 0.0);
                        }
                        YList tmp = new YList();
                        tmp.Add(pc1);
                        sourcePortCandidateList.Set(e, tmp);
                    }
                    PortConstraint dpTarget = iTargetPortConstraint != null ? (PortConstraint) iTargetPortConstraint.Get(e) : null;
                    if (dpTarget != null)
                    {
                        PortCandidate pc1 = PortCandidate.CreateCandidate(dpTarget);
                        if (dpTarget.Strong)
                        {
                            YPoint point = graph.GetTargetPointRel(e);
                            pc1 = PortCandidate.CreateCandidate(point.X, point.Y, pc1.Direction, 0.0);
                        }
                        YList tmp = new YList();
                        tmp.Add(pc1);
                        targetPortCandidateList.Set(e, tmp);
                    }
                }
            }

        // From here on, every grouped edge is expressed through a target group id. Edges with only
        // a source group are reversed so that their group shares a common target.
        GroupEdgeReverser busConfigurator = new GroupEdgeReverser(graph);
        busConfigurator.ReverseGroupedEdges();

        // Reads the provider just installed by ReverseGroupedEdges, not the caller's original one.
        IDataProvider iTargetGroupId = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
        //find bus nodes, i.e. group of nodes with edges into the same target group: (on graph node)
        YList busList = new YList();
        // Reused for each node: its in-edges are grouped by target group id. Self-loops and edges
        // without an id are left out, and only groups with at least two edges become buses.
        // Example: in-edges with ids a, a, b give one bus of the two a-edges.
        IDictionary<object, object> outEdgesOfNode = new HashMap();
        INodeCursor nc = graph.GetNodeCursor();
        while (nc.Ok)
        {
            Node v = nc.Node;
            outEdgesOfNode.Clear();
            for (IEdgeCursor ec = v.GetInEdgeCursor(null); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                object targetGroupID = null;
                if (iTargetGroupId != null)
                {
                    targetGroupID = iTargetGroupId.Get(e);
                    if (targetGroupID != null && !e.SelfLoop)
                    {
                        EdgeList outList = (EdgeList) outEdgesOfNode[targetGroupID];
                        if (outList == null)
                        {
                            outList = new EdgeList();
                            outEdgesOfNode[targetGroupID] = outList;
                        }
                        outList.Add(e);
                    }
                }
            }
            foreach (EdgeList busEdges in outEdgesOfNode.Values)
            {
                if (busEdges.Count > 1)
                {
                    busList.Add(busEdges);
                }
            }
            nc.Next();
        }
        // No bus was found. Only the edge reversal and the two copied maps need undoing, because
        // nothing else has been installed yet.
        if (busList.IsEmpty())
        {
            busConfigurator.RestoreEdges();
            graph.DisposeEdgeMap(sourcePortCandidateList);
            graph.DisposeEdgeMap(targetPortCandidateList);
            CoreLayout.ApplyLayout(graph);
            return;
        }

        // busNodeSizes keeps, for each bus node, the free region computed for it. The region is in
        // the oriented coordinates of that bus and is not transformed back.
        INodeMap busNodes = Maps.CreateHashedNodeMap();
        INodeMap busNodeSizes = Maps.CreateHashedNodeMap();
        graph.AddDataProvider(BusnodeDpKey, busNodes);
        // Reversed edges have their ends swapped, so their copied source and target candidate
        // lists are swapped to follow them.
        busConfigurator.SwapEdgeMaps(sourcePortCandidateList, targetPortCandidateList);

        graph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidateList);
        graph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidateList);

        // The candidate collections now carry the constraint information, so the constraint
        // providers are removed. They are re-added at the end of ApplyLayout.
        if (graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey) != null)
        {
            graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
        }
        if (graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey) != null)
        {
            graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
        }
        //create buses and redirect bus node to graph

        RouteScopeHandler backLoopProvider = new RouteScopeHandler(graph, orthogonalRouter);

        backLoopProvider.CopyProviderToEdgeMap();

        // Edge map from backLoopProvider. An edge only takes part in a bus if this map holds true
        // for it. The map may be null, and then every bus is skipped.
        IEdgeMap backLoops = backLoopProvider.GetEdgeMap();

        // Everything is hidden so that each bus can unhide just its own edges. The side,
        // reachability and free-region queries then see only that bus.
        LayoutGraphHider hider = new LayoutGraphHider(graph);
        hider.HideAll();

        OrientationChangeLayout orientations = new OrientationChangeLayout();

        for (ICursor Ic = busList.Cursor(); Ic.Ok; Ic.Next())
        {
            EdgeList busEdges = (EdgeList) Ic.Current;
            NodeList sourceList = CollectEndpoints(busEdges.Edges(), true);
            EdgeList backEdges2 = new EdgeList();
            for (IEdgeCursor ec = busEdges.Edges(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                // When none of the bus edges is marked in backLoops, the bus is emptied, so its
                // Count of zero makes the later merge loop skip it.
                if (backLoops != null && backLoops.GetBool(e))
                {
                    backEdges2.Add(e);
                }
            }
            if (backEdges2.IsEmpty())
            {
                busEdges.Clear();
                sourceList.Clear();
                continue;
            }
            // All edges of a bus share their target, so the first edge's target stands for the
            // whole bus.
            Node commonNode = busEdges.FirstEdge().Target;
            sbyte orientation = NodeSideHelpers.GetPreferredSide(graph, commonNode, busEdges);
            // Sources outside the nodes beyond the chosen side are dropped from the bus. If fewer
            // than two edges remain, no bus node is created.
            NodeList reachableNodes = NodeSideHelpers.GetNodesBeyond(graph, commonNode, sourceList, orientation, busSpacing);
            for (IEdgeCursor ec = busEdges.Edges(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                if (!reachableNodes.Contains(e.Source))
                {
                    busEdges.RemoveAt(ec);
                    sourceList.Remove(e.Source);
                }
            }
            if (busEdges.Count > 1)
            {
                LayoutGraphHider.UnhideSubgraph(graph, busEdges.Edges());
                // Maps the side code from GetPreferredSide to an orientation. In the oriented
                // frame the bus is then always placed along the MaxY border of the free region,
                // whichever side was chosen.
                switch (orientation)
                {
                    case 8:
                        orientations.Orientation = Orientation.RightToLeft;
                        break;
                    case 1:
                        orientations.Orientation = Orientation.BottomToTop;
                        break;
                    case 2:
                        orientations.Orientation = Orientation.TopToBottom;
                        break;
                    case 4:
                        orientations.Orientation = Orientation.LeftToRight;
                        break;
                }
                orientations.PrepareOrientationChange(graph);
                // The free region is computed after PrepareOrientationChange, so its MinY and MaxY
                // are in the oriented coordinates.
                Rectangle2D nodeRect = NodeSideHelpers.GetFreeRegion(graph, commonNode, reachableNodes, 2);
                // The bus tip's x is the common node's center, or that center plus the offset of a
                // fixed target candidate on the first edge.
                double x = graph.GetCenterX(commonNode);
                Edge first = busEdges.FirstEdge();
                IDataProvider targetCandidates = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
                if (targetCandidates != null)
                {
                    PortCandidate pc = GetPortCandidate(targetCandidates.Get(first));
                    if (pc != null && pc.Fixed)
                    {
                        x = graph.GetCenterX(first.Target) + pc.XOffset;
                    }
                }
                Point2D point1 = new Point2D(x, nodeRect.MaxY);
                if (orthogonalRouter.UseGrid)
                {
                    // With a grid, the y value is moved back by at least busSpacing and snapped
                    // down to a grid line, then stepped back up until it lies inside the region.
                    // Example: MaxY 100, busSpacing 15, grid 10 gives floor(85/10)*10 = 80. If
                    // MinY is 90, the loop lifts it to 90.
                    double largeYart = Math.Max(busSpacing, orthogonalRouter.GridWidth);
                    int i = LangSupport.TruncateToInt(Math.Floor((point1.yCoord - largeYart)/orthogonalRouter.GridWidth));
                    point1.yCoord = i*orthogonalRouter.GridWidth;
                    while (point1.yCoord < nodeRect.MinY)
                    {
                        // Each step is at least 1, so the loop always ends.
                        point1.yCoord += Math.Max(1, orthogonalRouter.GridWidth);
                    }
                }
                else
                {
                    // Without a grid the tip is moved in from MaxY by the larger of busSpacing and
                    // the minimum distance, but by no more than half the region's height. Example:
                    // height 40, busSpacing 15, distance 10 gives 100 - min(20, 15) = 85.
                    point1.yCoord -= Math.Min(nodeRect.Height/2, Math.Max(busSpacing, orthogonalRouter.MinimumDistanceUnits));
                }
                Node v1 = graph.CreateNode();
                // Side codes 1 and 2 map to the vertical orientations, and their buses are marked
                // horizontal. The other sides are marked vertical.
                if (orientation == 1 || orientation == 2)
                {
                    busNodes.Set(v1, HorizontalBusMarker);
                }
                else
                {
                    busNodes.Set(v1, VerticalBusMarker);
                }
                // The bus node is a small box of at least 4 by 2. Example: a minimum distance of
                // 10 gives 10 by 5.
                double width = orthogonalRouter.MinimumDistanceUnits;
                double height = 0.5*orthogonalRouter.MinimumDistanceUnits;
                height = Math.Max(height, 2.0);
                width = Math.Max(width, 4.0);
                graph.SetSize(v1, width, height);
                graph.SetCenter(v1, point1.xCoord, point1.yCoord);
                busNodeSizes.Set(v1, nodeRect);

                // The profile edge carries the shared part of the route from the bus node to the
                // common target. It takes the first bus edge's preferred target candidate and its
                // absolute target point.
                Edge profile = graph.CreateEdge(v1, commonNode);
                YList portList = new YList();
                // The bus node end is a strong candidate on any side, so the router may leave the
                // bus node in any direction.
                PortCandidate sourceCandidate = PortCandidate.CreateCandidate(PortConstraint.Create(PortSide.Any, true));
                portList.Add(sourceCandidate);
                sourcePortCandidateList.Set(profile, portList);
                // GetPortCandidate prefers a non-fixed candidate, so the profile keeps the most
                // flexible target port of the first bus edge.
                PortCandidate pt = GetPortCandidate(targetPortCandidateList.Get(busEdges.FirstEdge()));
                if (pt != null)
                {
                    YList pl = new YList();
                    pl.Add(pt);
                    targetPortCandidateList.Set(profile, pl);
                }
                YPoint p = graph.GetTargetPointAbs(busEdges.FirstEdge());
                graph.SetTargetPointAbs(profile, p);
                if (backLoops != null)
                {
                    backLoops.SetBool(profile, true);
                }
                for (IEdgeCursor ec = busEdges.Edges(); ec.Ok; ec.Next())
                {
                    Edge e = ec.Edge;
                    // Each bus edge now ends at the bus node's center, with a strong any-side
                    // candidate. It is marked in backLoops like the profile edge.
                    graph.ChangeEdge(e, e.Source, v1);
                    graph.SetTargetPointRel(e, YPoint.Origin);
                    YList port = new YList();
                    PortCandidate pc = PortCandidate.CreateCandidate(PortConstraint.Create(PortSide.Any, true));
                    port.Add(pc);
                    targetPortCandidateList.Set(e, port);
                    if (backLoops != null)
                    {
                        backLoops.SetBool(e, true);
                    }
                }
                // Transforms this bus's nodes and edges back to the real orientation before they
                // are hidden again.
                orientations.CompleteOrientationChange(graph);
                // This bus's edges and sources are taken out again, so they do not affect the free
                // region or reachability of the next bus.
                for (IEdgeCursor ec = v1.GetInEdgeCursor(null); ec.Ok; ec.Next())
                {
                    graph.Hide(ec.Edge);
                }
                // The contains check skips sources that are already hidden, for example a node
                // that occurs twice in sourceList.
                for (INodeCursor nc2 = sourceList.Nodes(); nc2.Ok; nc2.Next())
                {
                    if (graph.Contains(nc2.Node))
                    {
                        graph.Hide(nc2.Node);
                    }
                }
                // The bus node is hidden through the hider, so UnhideAll brings it back together
                // with the rest of the graph.
                hider.Hide(v1);
            }
        }
        hider.UnhideAll();

        // Horizontal and vertical buses are spread in separate passes, because each kind is moved
        // only along its own axis.
        ArrangeBusNodes(graph, busNodes, busNodeSizes, HorizontalBusMarker);
        ArrangeBusNodes(graph, busNodes, busNodeSizes, VerticalBusMarker);

        // Bus nodes get their own node as id for the core layout, and this is reset right after
        // the core layout has run.
        GroupNodeIdScope groupProvider = new GroupNodeIdScope();
        groupProvider.InstallNodeIdProvider(graph, busNodes);

        //core layout
        CoreLayout.ApplyLayout(graph);

        groupProvider.RestoreNodeIdProvider(graph);

        // Only buses that still hold at least two edges got a bus node in the first phase.
        for (ICursor Ic = busList.Cursor(); Ic.Ok; Ic.Next())
        {
            EdgeList busEdges = (EdgeList) Ic.Current;
            if (busEdges.Count > 1)
            {
                // The bus node's only out-edge is its profile edge, created in the first phase.
                Node busNode = busEdges.FirstEdge().Target;
                Edge profile = busNode.FirstOutEdge;
                // The first point of the profile path is its port at the bus node. It is replaced
                // by a point on the bus line at the x (or y) of the next point.
                YList pointList = graph.GetPathList(profile);
                YPoint p1 = (YPoint) pointList.Pop();
                YPoint p = (YPoint) pointList.First;
                // For a horizontal bus, a first segment that already runs along the bus (same y)
                // is dropped, but the dropped point's x is still used for the new tip.
                if (busNodes.Get(busNode) == HorizontalBusMarker)
                {
                    //correct bus tip
                    if (NodeSideHelpers.HaveSameY(p1, p))
                    {
                        pointList.Pop();
                    }
                    p = new YPoint(p.X, graph.GetCenterY(busNode));
                }
                else
                {
                    //correct bus tip
                    if (NodeSideHelpers.HaveSameX(p1, p))
                    {
                        pointList.Pop();
                    }
                    p = new YPoint(graph.GetCenterX(busNode), p.Y);
                }
                // The profile path now starts on the bus line, ready to be appended to every bus
                // edge's path.
                pointList.AddFirst(p);
                //set ports and path
                for (IEdgeCursor ec = busEdges.Edges(); ec.Ok; ec.Next())
                {
                    Edge e = ec.Edge;
                    YList points = graph.GetPathList(e);
                    // Each bus edge's last point is its port at the bus node. The same tip
                    // correction is applied at the end of the path, so edge path and profile path
                    // meet on the bus line.
                    p1 = (YPoint) points.PopLast();
                    busNode = e.Target;
                    p = (YPoint) points.Last;
                    if (busNodes.Get(busNode) == HorizontalBusMarker)
                    {
                        //correct bus tip
                        if (NodeSideHelpers.HaveSameY(p1, p))
                        {
                            points.PopLast();
                        }
                        p = new YPoint(p.X, graph.GetCenterY(busNode));
                    }
                    else
                    {
                        //correct bus tip
                        if (NodeSideHelpers.HaveSameX(p1, p))
                        {
                            points.PopLast();
                        }
                        p = new YPoint(graph.GetCenterX(busNode), p.Y);
                    }
                    points.AddLast(p);
                    points.AddAll(pointList);
                    // Reconnecting to the profile's target gives the edge back its real target
                    // before its merged path is set.
                    graph.ChangeEdge(e, e.Source, profile.Target);
                    graph.SetPath(e, points);
                }
                // Removing the bus node also takes its profile edge out of the graph.
                graph.RemoveNode(busNode);
            }
        }
        //remove collinear bends of the merged paths
        RemoveCollinearBendPoints(graph, graph.GetEdgeCursor());
        // Cleanup follows the reverse order of setup: bus key, reversed edges, route scope,
        // candidate maps, and then the caller's original providers.
        graph.RemoveDataProvider(BusnodeDpKey);
        busConfigurator.RestoreEdges();
        backLoopProvider.RestoreScope();

        graph.DisposeEdgeMap(sourcePortCandidateList);
        graph.DisposeEdgeMap(targetPortCandidateList);
        graph.RemoveDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
        graph.RemoveDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
        if (source != null)
        {
            graph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, source);
        }
        if (target != null)
        {
            graph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, target);
        }
        if (iSourcePortConstraint != null)
        {
            graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, iSourcePortConstraint);
        }
        if (iTargetPortConstraint != null)
        {
            graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, iTargetPortConstraint);
        }
    }

    // returns the first candidate that is not fixed, or the first candidate if all are fixed
    private PortCandidate GetPortCandidate(object edgePorts)
    {
        // Returns null when the value holds no enumerable candidates or none at all. Example:
        // [fixed A, free B] gives B, and [fixed A, fixed C] gives A.
        IEnumerable portCandidates = ReadOnlyCollections.AsEnumerable(edgePorts);
        if (portCandidates == null)
        {
            return null;
        }
        PortCandidate result = null;
        foreach (PortCandidate candi in portCandidates)
        {
            if (result == null)
            {
                result = candi;
            }
            if (!candi.Fixed)
            {
                result = candi;
                break;
            }
        }
        return result;
    }

    // creates a NodeList from the source or target nodes.
    internal virtual NodeList CollectEndpoints(IEdgeCursor ec, bool source)
    {
        // Consumes the given cursor. One node is added per edge, so a node shared by two edges
        // appears twice.
        NodeList result = new NodeList();
        while (ec.Ok)
        {
            result.Add(source ? ec.Edge.Source : ec.Edge.Target);
            ec.Next();
        }
        return result;
    }

    /// <summary>
    /// Walks the CoreLayout chain while each element is an ILayoutStage and returns the first
    /// OrthogonalEdgeRouter. It gives null when the chain ends at a non-stage without finding one.
    /// </summary>
    internal virtual OrthogonalEdgeRouter FindOrthogonalRouter()
    {
        ILayoutAlgorithm ila = CoreLayout;
        while (ila is ILayoutStage)
        {
            if (ila is OrthogonalEdgeRouter)
            {
                return (OrthogonalEdgeRouter) ila;
            }
            ila = ((ILayoutStage) ila).CoreLayout;
        }
        return null;
    }

    // hides edges and nodes
    internal virtual void HideEdgesAndNodes(EdgeList nodes, NodeList nodes2, LayoutGraph graph)
    {
        // Empties both lists as it hides their items.
        while (!nodes.IsEmpty())
        {
            Edge e = nodes.PopEdge();
            graph.Hide(e);
        }
        while (!nodes2.IsEmpty())
        {
            Node v = nodes2.PopNode();
            graph.Hide(v);
        }
    }

    // returns true if there are group ids for buses
    internal virtual bool RequiresBusRouting(LayoutGraph graph, OrthogonalEdgeRouter orthoLayout)
    {
        // Only checks whether either group id provider is registered, not whether any edge
        // actually has an id.
        if (graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey) == null &&
            graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey) == null) //grouping layout not in use
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Copies the provider's value for every current edge into a new map, and returns an empty map
    /// for a null provider. The caller must dispose the map.
    /// </summary>
    internal virtual IEdgeMap CopyToEdgeMap(LayoutGraph graph, IDataProvider dataProvider)
    {
        IEdgeMap result = graph.CreateEdgeMap();
        if (dataProvider != null)
        {
            for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                result.Set(e, dataProvider.Get(e));
            }
        }
        return result;
    }

    /// <summary>
    /// Like CopyToEdgeMap, but copies boolean values.
    /// </summary>
    internal virtual IEdgeMap CopyToBoolEdgeMap(LayoutGraph graph, IDataProvider dataProvider)
    {
        IEdgeMap result = graph.CreateEdgeMap();
        if (dataProvider != null)
        {
            for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                result.SetBool(e, dataProvider.GetBool(e));
            }
        }
        return result;
    }

    /// <summary>
    /// Node counterpart of CopyToBoolEdgeMap, and it also returns an empty map when the provider is
    /// null.
    /// </summary>
    internal virtual INodeMap CopyToNodeBoolMap(LayoutGraph graph, IDataProvider dataProvider)
    {
        INodeMap result = graph.CreateNodeMap();
        if (dataProvider != null)
        {
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node v = nc.Node;
                result.SetBool(v, dataProvider.GetBool(v));
            }
        }
        return result;
    }

    /// <summary>
    /// Each path list must hold at least its two end points, because the first two cells are read
    /// without a check.
    /// </summary>
    internal static void RemoveCollinearBendPoints(LayoutGraph graph, IEdgeCursor edges)
    {
        for (; edges.Ok; edges.Next())
        {
            Edge e = edges.Edge;
            YList path = graph.GetPathList(e);
            ListCell curCell = path.FirstCell;

            YPoint yp1 = (YPoint) curCell.Info;
            curCell = curCell.Succ();
            YPoint yp2 = (YPoint) curCell.Info;

            bool repair = false;
            curCell = curCell.Succ();
            // Slides over the points with yp1 as the last kept point. When yp1, yp2 and yp3 are
            // collinear, yp2's cell is removed and yp1 stays. Example: (0,0),(5,0),(10,0),(10,5)
            // loses (5,0).
            for (; curCell != null; curCell = curCell.Succ())
            {
                YPoint yp3 = (YPoint) curCell.Info;
                if (Geom.Collinear(yp1, yp2, yp3))
                {
                    path.RemoveCell(curCell.Pred());
                    yp2 = yp3;
                    repair = true;
                }
                else
                {
                    yp1 = yp2;
                    yp2 = yp3;
                }
            }
            // The path is only written back when a point was removed.
            if (repair)
            {
                graph.SetPath(e, path);
            }
        }
    }

    /// <summary>
    /// Spreads the bus nodes of the given type apart within their free regions.
    /// </summary>
    internal virtual void ArrangeBusNodes(LayoutGraph hideGraph, INodeMap knots, INodeMap knotSites, object nodeType)
    {
        // The bus nodes of one kind are copied into a separate graph. Each copy spans the stored
        // region's X and Width in one axis and the bus node's own thickness in the other.
        LayoutGraph sepGraph = new DefaultLayoutGraph();
        INodeMap oldToNewNodes = sepGraph.CreateNodeMap();
        for (INodeCursor nc = hideGraph.GetNodeCursor(); nc.Ok; nc.Next())
        {
            Node origNode = nc.Node;
            // Only nodes with this exact marker and a stored region take part. Although
            // oldToNewNodes is named the other way round, it maps each copy to its original node.
            if (knots.Get(origNode) == nodeType && knotSites.Get(origNode) != null)
            {
                Node nueNode = sepGraph.CreateNode();
                oldToNewNodes.Set(nueNode, origNode);
                Rectangle2D w = (Rectangle2D) knotSites.Get(origNode);
                if (nodeType == HorizontalBusMarker)
                {
                    sepGraph.SetSize(nueNode, w.Width, hideGraph.GetHeight(origNode));
                    sepGraph.SetLocation(nueNode, w.X, hideGraph.GetY(origNode));
                }
                else
                {
                    sepGraph.SetSize(nueNode, hideGraph.GetWidth(origNode), w.Width);
                    sepGraph.SetLocation(nueNode, hideGraph.GetX(origNode), w.X);
                }
            }
        }

        // ShuffleLayout removes overlaps between the copies, keeping at least 5 units between
        // them.
        Organic.ShuffleLayout groupsShuffle = new Organic.ShuffleLayout
            {BarycenterMode = true, MinimumNodeDistance = 5.0};

        groupsShuffle.ApplyLayout(sepGraph);

        // Only the coordinate across the bus is copied back (y for horizontal, x for vertical), so
        // each bus stays aligned with its target.
        for (INodeCursor nc = sepGraph.GetNodeCursor(); nc.Ok; nc.Next())
        {
            Node nue = nc.Node;
            Node orig = (Node) oldToNewNodes.Get(nue);
            if (orig != null)
            {
                if (nodeType == HorizontalBusMarker)
                {
                    hideGraph.SetLocation(orig, hideGraph.GetX(orig), sepGraph.GetY(nue));
                }
                else
                {
                    hideGraph.SetLocation(orig, sepGraph.GetX(nue), hideGraph.GetY(orig));
                }
            }
        }
    }

    /// <summary>
    /// Returns the points that the reversed paths of the edges in <paramref name="edgeList"/> have in common,
    /// counted from their ends, or <c>null</c> if there are fewer than two such points.
    /// Only edges whose value in the data provider registered under <paramref name="befEdgeIgnorerKey"/>
    /// is <c>false</c> and whose path has more than two points are taken into account.
    /// </summary>
    internal virtual YList FindCommonBendSequence(LayoutGraph layoutGraph, EdgeList edgeList, object befEdgeIgnorerKey)
    {
        // Also returns null when the provider is missing, and when every edge in the list
        // qualifies, because the paths count then equals the list count.
        IDataProvider backEdgeProvider = layoutGraph.GetDataProvider(befEdgeIgnorerKey);
        YList paths = new YList();
        for (IEdgeCursor ec = edgeList.Edges(); ec.Ok; ec.Next())
        {
            Edge edge = ec.Edge;
            if (backEdgeProvider != null && !backEdgeProvider.GetBool(edge))
            {
                YList pointList = layoutGraph.GetPathList(edge);
                if (pointList.Count > 2)
                {
                    pointList.Reverse();
                    paths.Add(pointList);
                }
            }
        }
        // The reversed paths are popped in step. The common prefix grows while all paths give
        // equal points, and it stops at the first mismatch or at an empty path. Example: reversed
        // C,B,A and C,B,D give C,B, returned as B,C.
        if (paths.Count > 1)
        {
            if (paths.Count != edgeList.Count)
            {
                YList path = new YList();
                bool finished = false;
                while (!finished)
                {
                    YPoint lastPoint = null;
                    for (ICursor c = paths.Cursor(); c.Ok; c.Next())
                    {
                        if (finished)
                        {
                            break;
                        }
                        YList points = (YList) c.Current;
                        if (points.IsEmpty())
                        {
                            finished = true;
                            continue;
                        }
                        YPoint point = (YPoint) points.Pop();
                        if (lastPoint == null)
                        {
                            lastPoint = point;
                        }
                        else if (!lastPoint.Equals(point))
                        {
                            finished = true;
                        }
                    }
                    if (!finished)
                    {
                        if (lastPoint != null)
                        {
                            path.Add(lastPoint);
                        }
                    }
                }
                if (path.Count > 1)
                {
                    path.Reverse();
                    return path;
                }
                return null;
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Expresses source groups as target groups by reversing the edges involved. It must be undone
    /// with RestoreEdges after ReverseGroupedEdges has run.
    /// </summary>
    internal class GroupEdgeReverser
    {
        internal LayoutGraph Graph;
        internal IDataProvider sourceGroupIds;
        internal IDataProvider targetGroupIds;
        /// <summary>
        /// Edges reversed by ReverseGroupedEdges, and the only ones RestoreEdges and SwapEdgeMaps
        /// act on.
        /// </summary>
        internal EdgeList reversedEdges;
        /// <summary>
        /// The two maps are installed in place of the caller's group id providers. The source map
        /// is left empty.
        /// </summary>
        internal IEdgeMap targetGroupMap;
        internal IEdgeMap sourceGroupMap;

        internal GroupEdgeReverser(LayoutGraph graph)
        {
            Graph = graph;
        }

        internal virtual void ReverseGroupedEdges()
        {
            reversedEdges = new EdgeList();

            targetGroupIds = Graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
            sourceGroupIds = Graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);

            targetGroupMap = Graph.CreateEdgeMap();
            sourceGroupMap = Graph.CreateEdgeMap();

            Graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroupMap);
            Graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroupMap);

            // One generated id per distinct source group id, so edges sharing a source group share
            // a target group after the reversal. Example: source groups a, a, b give (a,"0"),
            // (a,"0"), (b,"1").
            IDictionary<object, object> objectToGroupId = new HashMap();
            int nextGroupId = 0;

            // re-configure PortConstraints:
            // if there is no targetGroupId defined, but a sourceGroupId, then:
            //    - create from the sourceGroupId targetGroupIds
            //    - reverse the edge
            //    - store them into the target group map
            for (IEdgeCursor ec = Graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                // An edge that has a target group id keeps it and is not reversed, even if it also
                // has a source group id.
                if (targetGroupIds != null && targetGroupIds.Get(e) != null)
                {
                    targetGroupMap.Set(e, targetGroupIds.Get(e));
                }
                else
                {
                    object edgeSourceGroupId = sourceGroupIds == null ? null : sourceGroupIds.Get(e);
                    if (edgeSourceGroupId != null) //generate group id from the source group id
                    {
                        object groupId = objectToGroupId[edgeSourceGroupId];
                        if (groupId == null)
                        {
                            groupId = ObjectPair.Create(edgeSourceGroupId, string.Empty + nextGroupId);
                            ++nextGroupId;
                            objectToGroupId[edgeSourceGroupId] = groupId;
                        }

                        targetGroupMap.Set(e, groupId);

                        // The path is reversed before the edge and then set again, so the drawn
                        // geometry stays the same while source and target swap.
                        YList thePath = Graph.GetPathList(e);
                        thePath.Reverse();
                        Graph.ReverseEdge(e);
                        Graph.SetPath(e, thePath);
                        reversedEdges.Add(e);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the recorded edges back in the same path-preserving way. It then puts the
        /// caller's group id providers back, or leaves none where none existed, and disposes the
        /// temporary maps.
        /// </summary>
        internal virtual void RestoreEdges()
        {
            for (IEdgeCursor ec = reversedEdges.Edges(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                YList thePath = Graph.GetPathList(e);
                thePath.Reverse();
                Graph.ReverseEdge(e);
                Graph.SetPath(e, thePath);
            }

            Graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
            Graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
            if (sourceGroupIds != null)
            {
                Graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
            }
            if (targetGroupIds != null)
            {
                Graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
            }

            Graph.DisposeEdgeMap(sourceGroupMap);
            Graph.DisposeEdgeMap(targetGroupMap);
        }

        /// <summary>
        /// For reversed edges, exchanges the source and target candidate lists, so that candidates
        /// given for an edge's original source end apply to the same end after the reversal.
        /// </summary>
        public virtual void SwapEdgeMaps(IEdgeMap sourcePortCandidates, IEdgeMap targetPortCandidates)
        {
            for (IEdgeCursor ec = reversedEdges.Edges(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                object src = sourcePortCandidates.Get(e);
                sourcePortCandidates.Set(e, targetPortCandidates.Get(e));
                targetPortCandidates.Set(e, src);
            }
        }
    }

    /// <summary>
    /// Temporarily replaces the node id provider so that bus nodes have ids during the core layout.
    /// It does nothing when no id provider was registered.
    /// </summary>
    internal class GroupNodeIdScope
    {
        internal IDataProvider originalNodeIds;

        internal virtual void InstallNodeIdProvider(LayoutGraph graph, IDataProvider knots)
        {
            originalNodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
            if (originalNodeIds != null)
            {
                //bus nodes use their own id, all other nodes keep their original id
                IDataProvider groupIdDp = new NodeIdFallbackProvider(this, knots);

                // Installed over the original provider. RestoreNodeIdProvider only re-adds the
                // original when one existed.
                graph.AddDataProvider(GroupingKeys.NodeIdDpKey, groupIdDp);
            }
        }

        internal virtual void RestoreNodeIdProvider(LayoutGraph graph)
        {
            if (originalNodeIds != null)
            {
                graph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalNodeIds);
            }
        }

        private sealed class NodeIdFallbackProvider : DataProviderAdapter
        {
            private readonly IDataProvider knots;
            private readonly GroupNodeIdScope scope;

            public NodeIdFallbackProvider(GroupNodeIdScope scope, IDataProvider knots)
            {
                this.scope = scope;
                this.knots = knots;
            }

            /// <summary>
            /// A node with a bus marker in knots is its own id. Every other node returns its id
            /// from the original provider.
            /// </summary>
            public override object Get(object dataHolder)
            {
                return knots.Get(dataHolder) == null ? scope.originalNodeIds.Get(dataHolder) : dataHolder;
            }
        }
    }
}
