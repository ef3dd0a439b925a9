/*
 * Temporarily replaces bundles of edges that share an edge-group info at a common node with a
 * dummy node, so each bundle reaches that node through one edge. Later, it restores the original
 * edges with bends rebuilt from the replacement pieces. GroupParallelEdges must run first: it
 * records the new pieces of each original edge in an EdgeTrace, hides the original edge and tells
 * the registered IEdgeRouter listeners about the merge. MarkSpanningEdges reads the group infos
 * and dummy-node groups left behind to assign sides in an EmbeddingTracker. RestoreGraph then
 * unhides the originals, stitches their paths, reports the split and removes the dummy nodes, and
 * DisposeMaps releases the edge maps that are still open.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds state between GroupParallelEdges and RestoreGraph, so one instance serves one grouping
/// pass on one graph at a time; starting a second pass before restoring would overwrite the maps
/// and lists of the first.
/// </summary>
internal class EdgeGroupingLayout
{
    protected const int MinGroupSize = 2;

    /// <summary>
    /// When true, only the largest set of edges sharing an end bend is merged. The dummy node is
    /// centred on that bend, and replacement edges keep the remaining bends. When false, every edge
    /// of the group side is merged and the dummy node sits at YPoint.Origin.
    /// </summary>
    private bool rerouteEdges;

    /// <summary>
    /// Group info of each edge at its source end, copied from the source provider and also set on
    /// the dummy and replacement edges created later.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap sourceGroupInfos;

    private zaldaNia.Algorithms.IEdgeMap targetGroupInfos;

    /// <summary>
    /// Original edges hidden by GroupParallelEdges; it stays null until that method runs, which is
    /// what RestoreGraph tests to return early.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList hiddenEdges;

    /// <summary>
    /// Edges that join a grouped node to its dummy node, in creation order.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList dummyEdges;

    /// <summary>
    /// One EdgeTrace per original edge, naming the up to three edges that stand in for it while it
    /// is hidden.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap edgeTraces;

    /// <summary>
    /// True for every dummy edge and every replacement edge, so callers can tell created edges from
    /// original ones through GetDummyEdgeFlags.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap dummyEdgeFlags;

    /// <summary>
    /// Maps each dummy node to the EdgeGroup it merges; it is registered on the graph under
    /// DummyNodeGroupDpKey for the duration of the pass.
    /// </summary>
    private zaldaNia.Algorithms.INodeMap dummyNodeGroups;

    /// <summary>
    /// Untyped list of IEdgeRouter objects; the notify methods cast each entry back when calling
    /// it.
    /// </summary>
    private ObjectArrayList listeners;

    public readonly static zaldaNia.Algorithms.NodeDpKey<EdgeGroup> DummyNodeGroupDpKey;

    /// <summary>
    /// Size given to every dummy node (2 by 2, set in the static constructor).
    /// </summary>
    protected readonly static zaldaNia.Algorithms.Geometry.YDimension DummyNodeSize;

    /// <summary>
    /// The maps and lists start null and are created by GroupParallelEdges; rerouteEdges keeps its
    /// default of false.
    /// </summary>
    public EdgeGroupingLayout()
    {
        this.sourceGroupInfos = null;
        this.targetGroupInfos = null;
        this.hiddenEdges = null;
        this.dummyEdges = null;
        this.edgeTraces = null;
        this.dummyEdgeFlags = null;
        this.dummyNodeGroups = null;
        this.listeners = new ObjectArrayList();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual zaldaNia.Algorithms.IEdgeMap GetDummyEdgeFlags()
    {
        return this.dummyEdgeFlags;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool GetRerouteEdges()
    {
        return this.rerouteEdges;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetRerouteEdges(bool value)
    {
        this.rerouteEdges = value;
    }

    /// <summary>
    /// Duplicates are not checked, so a listener added twice is notified twice.
    /// </summary>
    public virtual void AddListener(IEdgeRouter listener)
    {
        this.listeners.Add(listener);
    }

    /// <summary>
    /// Removes only the first matching entry, and does nothing when the listener is not registered.
    /// </summary>
    public virtual void RemoveListener(IEdgeRouter listener)
    {
        int num = this.listeners.IndexOf(listener);
        if (num >= 0)
        {
            this.listeners.RemoveAt(num);
        }
    }

    /// <summary>
    /// Tells each listener, in registration order, that the original edge is now represented by the
    /// given trace edges, in the order source, original, target.
    /// </summary>
    protected virtual void NotifyEdgeMerged(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.Edge[] edges)
    {
        for (int i = 0; i < this.listeners.Count; i++)
        {
            ((IEdgeRouter)this.listeners[i]).RouteToEdges(edge, edges);
        }
    }

    /// <summary>
    /// Reverse of NotifyEdgeMerged: called once a hidden edge is back, with the trace edges that
    /// stood in for it.
    /// </summary>
    protected virtual void NotifyEdgeSplit(zaldaNia.Algorithms.Edge[] edges, zaldaNia.Algorithms.Edge edge)
    {
        for (int i = 0; i < this.listeners.Count; i++)
        {
            ((IEdgeRouter)this.listeners[i]).RouteFromEdges(edges, edge);
        }
    }

    /// <summary>
    /// Works in two passes. The first pass groups the edges at each node by their info at that end
    /// and, for groups larger than one, creates a dummy node and an edge to it. It then records for
    /// each member edge a new source (edgeMap1) or a new target (edgeMap2). The second pass creates
    /// one replacement edge per marked original edge, joining its new ends, and hides the original.
    /// dummyNodeFlags and nodeTypes receive entries for every dummy node, so both must be non-null
    /// whenever a group is merged.
    /// </summary>
    public virtual void GroupParallelEdges(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.INodeMap dummyNodeFlags, zaldaNia.Algorithms.IDataProvider sourceGroupProvider, zaldaNia.Algorithms.IDataProvider targetGroupProvider, zaldaNia.Algorithms.INodeMap nodeTypes)
    {
        zaldaNia.Algorithms.Node[] nodeArray;
        zaldaNia.Algorithms.Edge[] edgeArray;
        // Registered before any dummy is created so that code reached later through the graph can
        // look up the group of a dummy node.
        this.dummyNodeGroups = graph.CreateNodeMap();
        graph.AddDataProvider(EdgeGroupingLayout.DummyNodeGroupDpKey, this.dummyNodeGroups);
        // The providers are read once here. Later changes to them have no effect on this pass, and
        // a missing provider leaves every info at that end null.
        this.sourceGroupInfos = graph.CreateEdgeMap();
        if (sourceGroupProvider != null)
        {
            zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                this.sourceGroupInfos.Set(edge, sourceGroupProvider.Get(edge));
                edgeCursor.Next();
            }
        }
        this.targetGroupInfos = graph.CreateEdgeMap();
        if (targetGroupProvider != null)
        {
            zaldaNia.Algorithms.IEdgeCursor edgeCursor1 = graph.GetEdgeCursor();
            while (edgeCursor1.Ok)
            {
                zaldaNia.Algorithms.Edge edge1 = edgeCursor1.Edge;
                this.targetGroupInfos.Set(edge1, targetGroupProvider.Get(edge1));
                edgeCursor1.Next();
            }
        }
        // Snapshots taken before any dummy node or edge exists, so the loops below never group
        // dummies and the second pass sees only original edges.
        nodeArray = graph.GetNodeArray();
        edgeArray = graph.GetEdgeArray();
        this.dummyEdges = new zaldaNia.Algorithms.EdgeList();
        HashMap groups = new HashMap();
        // edgeMap1 holds the new source node of an edge and edgeMap2 its new target node. An edge
        // u→v grouped at both u and v gets both, and the second pass then joins the two dummies
        // directly.
        zaldaNia.Algorithms.IEdgeMap edgeMap1 = graph.CreateEdgeMap();
        zaldaNia.Algorithms.IEdgeMap edgeMap2 = graph.CreateEdgeMap();
        this.dummyEdgeFlags = graph.CreateEdgeMap();
        this.edgeTraces = graph.CreateEdgeMap();
        zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
        while (edgeCursor2.Ok)
        {
            this.edgeTraces.Set(edgeCursor2.Edge, new EdgeGroupingLayout.EdgeTrace());
            edgeCursor2.Next();
        }
        // groups is cleared per node, so two edges are grouped together only when they share both
        // the node and the info at that node.
        for (int i = 0; i < nodeArray.Length; i++)
        {
            zaldaNia.Algorithms.Node node = nodeArray[i];
            groups.Clear();
            zaldaNia.Algorithms.YList yLists = new zaldaNia.Algorithms.YList();
            zaldaNia.Algorithms.IEdgeCursor edges = node.GetEdgeCursor();
            while (edges.Ok)
            {
                zaldaNia.Algorithms.Edge edge2 = edges.Edge;
                EdgeGroupInfo info = null;
                // The info taken is the one for the end at this node: the target info for an
                // incoming edge and the source info for an outgoing one.
                if (edge2.Source != node)
                {
                    info = (EdgeGroupInfo)this.targetGroupInfos.Get(edge2);
                }
                else
                {
                    info = (EdgeGroupInfo)this.sourceGroupInfos.Get(edge2);
                }
                EdgeGroupingLayout.EdgeGroup group = null;
                // yLists keeps infos in first-seen order, so the groups of a node are processed in
                // the order their first edge appears in the node's edge cursor.
                if (groups.ContainsKey(info))
                {
                    group = (EdgeGroupingLayout.EdgeGroup)groups[info];
                }
                else
                {
                    group = new EdgeGroupingLayout.EdgeGroup(this, node, info);
                    groups[info] = group;
                    yLists.Add(info);
                }
                // An edge whose target is this node goes into sourceEdges, and an edge leaving
                // this node goes into targetEdges; the dummy built for each list is placed
                // accordingly below.
                if (edge2.Target != node)
                {
                    group.AddTargetEdge(edge2);
                }
                else
                {
                    group.AddSourceEdge(edge2);
                }
                edges.Next();
            }
            zaldaNia.Algorithms.ICursor sortedCursor = yLists.Cursor();
            while (sortedCursor.Ok)
            {
                EdgeGroupingLayout.EdgeGroup item = (EdgeGroupingLayout.EdgeGroup)groups[sortedCursor.Current];
                EdgeGroupInfo info = item.GetInfo();
                zaldaNia.Algorithms.Geometry.YPoint origin = zaldaNia.Algorithms.Geometry.YPoint.Origin;
                // Groups with a null info, or whose info does not report a free source side, are
                // left unmerged.
                if (info != null && info.IsSourceSideFree())
                {
                    // With a fixed source, incoming and outgoing edges get separate dummy nodes.
                    // Otherwise one dummy node takes both directions of the group at once.
                    if (info.IsSourceFixed())
                    {
                        if (item.GetSourceCount() > 1)
                        {
                            zaldaNia.Algorithms.EdgeList edgeList0 = new zaldaNia.Algorithms.EdgeList();
                            // Without rerouting the whole incoming list is used directly. With
                            // rerouting, CollectLargestBundle fills the fresh list and returns the
                            // shared last bend as the dummy position.
                            if (!this.rerouteEdges)
                            {
                                edgeList0 = item.sourceEdges;
                            }
                            else
                            {
                                origin = this.CollectLargestBundle(graph, item, edgeList0, false);
                                this.ConnectOverlappingNodes(graph, item);
                            }
                            // Re-checked because a rerouted bundle can hold fewer than two edges,
                            // for instance when no member edge has a bend; then no dummy is
                            // created.
                            if (edgeList0.Count > 1)
                            {
                                zaldaNia.Algorithms.Node node1 = graph.CreateNode();
                                graph.SetSize(node1, EdgeGroupingLayout.DummyNodeSize);
                                nodeTypes.SetInt(node1, 1);
                                graph.SetCenter(node1, origin);
                                dummyNodeFlags.SetBool(node1, true);
                                this.dummyNodeGroups.Set(node1, item);
                                // The dummy edge points into the grouped node and carries the
                                // group info as its target info, like the incoming edges it
                                // replaces.
                                zaldaNia.Algorithms.Edge edge3 = graph.CreateEdge(node1, node);
                                this.dummyEdges.Add(edge3);
                                this.dummyEdgeFlags.SetBool(edge3, true);
                                this.targetGroupInfos.Set(edge3, info);
                                zaldaNia.Algorithms.IEdgeCursor edgeCursor3 = edgeList0.Edges();
                                while (edgeCursor3.Ok)
                                {
                                    zaldaNia.Algorithms.Edge edge4 = edgeCursor3.Edge;
                                    // Each bundled edge now ends at the dummy node, and the dummy
                                    // edge is remembered as its target trace so its path can be
                                    // rebuilt later.
                                    EdgeGroupingLayout.EdgeTrace trace = (EdgeGroupingLayout.EdgeTrace)this.edgeTraces.Get(edge4);
                                    edgeMap2.Set(edge4, node1);
                                    trace.SetTargetTrace(edge3);
                                    edgeCursor3.Next();
                                }
                            }
                        }
                        // Mirror of the incoming case: outgoing edges are bundled by their first
                        // bend and are given a new source instead of a new target.
                        if (item.GetTargetCount() > 1)
                        {
                            zaldaNia.Algorithms.EdgeList edgeList1 = new zaldaNia.Algorithms.EdgeList();
                            if (!this.rerouteEdges)
                            {
                                edgeList1 = item.targetEdges;
                            }
                            else
                            {
                                origin = this.CollectLargestBundle(graph, item, edgeList1, true);
                                this.ConnectOverlappingNodes(graph, item);
                            }
                            if (edgeList1.Count > 1)
                            {
                                zaldaNia.Algorithms.Node node2 = graph.CreateNode();
                                dummyNodeFlags.SetBool(node2, true);
                                this.dummyNodeGroups.Set(node2, item);
                                graph.SetSize(node2, EdgeGroupingLayout.DummyNodeSize);
                                nodeTypes.SetInt(node2, 1);
                                graph.SetCenter(node2, origin);
                                // Created as node→dummy, so it runs in the same direction as the
                                // outgoing edges and carries the group info as its source info.
                                zaldaNia.Algorithms.Edge edge5 = graph.CreateEdge(node, node2);
                                this.dummyEdges.Add(edge5);
                                this.dummyEdgeFlags.SetBool(edge5, true);
                                this.sourceGroupInfos.Set(edge5, info);
                                // This loop walks only the edges of edgeList1, so with rerouting,
                                // edges outside the largest bundle keep their own ends.
                                zaldaNia.Algorithms.IEdgeCursor edges1 = edgeList1.Edges();
                                while (edges1.Ok)
                                {
                                    zaldaNia.Algorithms.Edge edge6 = edges1.Edge;
                                    EdgeGroupingLayout.EdgeTrace trace = (EdgeGroupingLayout.EdgeTrace)this.edgeTraces.Get(edge6);
                                    edgeMap1.Set(edge6, node2);
                                    trace.SetSourceTrace(edge5);
                                    edges1.Next();
                                }
                            }
                        }
                    }
                    else if (item.GetEdgeCount() > 1)
                    {
                        // Incoming and outgoing edges share one dummy here, and the dummy stays at
                        // YPoint.Origin because no bundle point is computed in this branch.
                        zaldaNia.Algorithms.EdgeList edgeList2 = new zaldaNia.Algorithms.EdgeList();
                        edgeList2 = item.GetAllEdges();
                        if (edgeList2.Count > 1)
                        {
                            zaldaNia.Algorithms.Node node3 = graph.CreateNode();
                            graph.SetSize(node3, EdgeGroupingLayout.DummyNodeSize);
                            nodeTypes.SetInt(node3, 1);
                            graph.SetCenter(node3, origin);
                            dummyNodeFlags.SetBool(node3, true);
                            this.dummyNodeGroups.Set(node3, item);
                            zaldaNia.Algorithms.Edge edge7 = graph.CreateEdge(node3, node);
                            this.dummyEdges.Add(edge7);
                            this.dummyEdgeFlags.SetBool(edge7, true);
                            this.targetGroupInfos.Set(edge7, info);
                            zaldaNia.Algorithms.IEdgeCursor edgeCursor4 = edgeList2.Edges();
                            while (edgeCursor4.Ok)
                            {
                                zaldaNia.Algorithms.Edge edge8 = edgeCursor4.Edge;
                                EdgeGroupingLayout.EdgeTrace trace = (EdgeGroupingLayout.EdgeTrace)this.edgeTraces.Get(edge8);
                                // One dummy edge serves both directions: it becomes the target
                                // trace of an incoming edge and the source trace of an outgoing
                                // one.
                                if (edge8.Target == node)
                                {
                                    edgeMap2.Set(edge8, node3);
                                    trace.SetTargetTrace(edge7);
                                }
                                else
                                {
                                    edgeMap1.Set(edge8, node3);
                                    trace.SetSourceTrace(edge7);
                                }
                                edgeCursor4.Next();
                            }
                        }
                    }
                }
                sortedCursor.Next();
            }
        }
        this.hiddenEdges = new zaldaNia.Algorithms.EdgeList();
        // Edge label layouts are copied from each original edge to its replacement when this
        // provider exists.
        zaldaNia.Algorithms.IEdgeMap edgeMap = (zaldaNia.Algorithms.IEdgeMap)graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
        for (int j = 0; j < edgeArray.Length; j++)
        {
            zaldaNia.Algorithms.Edge edge9 = edgeArray[j];
            EdgeGroupInfo sourceInfo = (EdgeGroupInfo)this.sourceGroupInfos.Get(edge9);
            EdgeGroupInfo targetInfo = (EdgeGroupInfo)this.targetGroupInfos.Get(edge9);
            // An edge with neither map entry was not merged at either end and is left untouched.
            zaldaNia.Algorithms.Node node4 = (zaldaNia.Algorithms.Node)edgeMap1.Get(edge9);
            zaldaNia.Algorithms.Node node5 = (zaldaNia.Algorithms.Node)edgeMap2.Get(edge9);
            if (node4 != null || node5 != null)
            {
                zaldaNia.Algorithms.Edge edge10 = null;
                // Both ends moved: the replacement runs between the two dummies and keeps both
                // infos; no bends are copied in this case.
                if (node4 != null && node5 != null)
                {
                    edge10 = graph.CreateEdge(node4, node5);
                    this.sourceGroupInfos.Set(edge10, sourceInfo);
                    this.targetGroupInfos.Set(edge10, targetInfo);
                }
                else if (node4 != null)
                {
                    // Only the source moved: the replacement keeps the original target and the
                    // target info.
                    edge10 = graph.CreateEdge(node4, edge9.Target);
                    this.sourceGroupInfos.Set(edge10, sourceInfo);
                    if (this.rerouteEdges)
                    {
                        zaldaNia.Layout.IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge9);
                        ObjectArrayList points = new ObjectArrayList();
                        zaldaNia.Algorithms.Geometry.YPoint targetPointAbs = graph.GetTargetPointAbs(edge9);
                        int pointCount = edgeLayout.PointCount();
                        // Walks the bends backwards from the last one down to index 1, dropping
                        // each bend equal to the point kept before it, starting from the target
                        // point. With bends p0, p1, p2 it collects p2, p1, and after the reverse
                        // below the path is p1, p2; p0 is left out, since with rerouting that
                        // first bend is where the dummy was centred.
                        for (int k = 1; k < pointCount; k++)
                        {
                            zaldaNia.Algorithms.Geometry.YPoint point = edgeLayout.GetPoint(pointCount - k);
                            if (!point.Equals(targetPointAbs))
                            {
                                points.Add(point);
                                targetPointAbs = point;
                            }
                        }
                        // The target end stays where the original ended. The source port is set to
                        // the dummy centre, and clipping then trims the path to the node bounds.
                        graph.SetTargetPointAbs(edge10, graph.GetTargetPointAbs(edge9));
                        graph.SetSourcePointRel(edge10, zaldaNia.Algorithms.Geometry.YPoint.Origin);
                        zaldaNia.Algorithms.Geometry.YPointPath yPointPath = new zaldaNia.Algorithms.Geometry.YPointPath(points);
                        graph.SetPoints(edge10, yPointPath.CreateReverse());
                        zaldaNia.Layout.LayoutGraphUtilities.ClipEdgeOnBounds(graph, edge10);
                    }
                }
                else if (node5 != null)
                {
                    // Only the target moved: the mirror of the branch above, keeping the original
                    // source and copying bends 0 to count−2, so the last bend, the rerouted dummy
                    // position, is dropped.
                    edge10 = graph.CreateEdge(edge9.Source, node5);
                    this.targetGroupInfos.Set(edge10, targetInfo);
                    if (this.rerouteEdges)
                    {
                        zaldaNia.Layout.IEdgeLayout edgeLayout1 = graph.GetEdgeLayout(edge9);
                        ObjectArrayList points = new ObjectArrayList();
                        zaldaNia.Algorithms.Geometry.YPoint sourcePointAbs = graph.GetSourcePointAbs(edge9);
                        // No reverse is needed here because the bends are collected from the
                        // source side forward.
                        for (int l = 0; l < edgeLayout1.PointCount() - 1; l++)
                        {
                            zaldaNia.Algorithms.Geometry.YPoint point1 = edgeLayout1.GetPoint(l);
                            if (!point1.Equals(sourcePointAbs))
                            {
                                points.Add(point1);
                                sourcePointAbs = point1;
                            }
                        }
                        graph.SetSourcePointAbs(edge10, graph.GetSourcePointAbs(edge9));
                        graph.SetTargetPointRel(edge10, zaldaNia.Algorithms.Geometry.YPoint.Origin);
                        graph.SetPoints(edge10, new zaldaNia.Algorithms.Geometry.YPointPath(points));
                        zaldaNia.Layout.LayoutGraphUtilities.ClipEdgeOnBounds(graph, edge10);
                    }
                }
                // The replacement edge completes the trace, so GetAllTraces now yields every
                // piece, ordered source, original, target.
                EdgeGroupingLayout.EdgeTrace trace = (EdgeGroupingLayout.EdgeTrace)this.edgeTraces.Get(edge9);
                trace.SetOriginalTrace(edge10);
                if (edgeMap != null)
                {
                    edgeMap.Set(edge10, edgeMap.Get(edge9));
                }
                // The original is hidden rather than removed so RestoreGraph can bring it back
                // with its identity and data intact.
                this.dummyEdgeFlags.SetBool(edge10, true);
                this.NotifyEdgeMerged(edge9, trace.GetAllTraces());
                graph.Hide(edge9);
                this.hiddenEdges.Add(edge9);
            }
        }
        // Only these two maps are temporary; the others stay open for MarkSpanningEdges and
        // RestoreGraph.
        graph.DisposeEdgeMap(edgeMap1);
        graph.DisposeEdgeMap(edgeMap2);
    }

    /// <summary>
    /// For an oriented group with at least two incoming edges, links the source nodes of those
    /// edges whose boxes overlap on the cross axis. This is checked on neighbours after sorting by
    /// X and after sorting by Y. A link is created only when GetEdge reports no edge between the
    /// two nodes. Only adjacent pairs in each sort order are tested.
    /// </summary>
    internal virtual void ConnectOverlappingNodes(zaldaNia.Layout.LayoutGraph graph, EdgeGroup group)
    {
        // Expects a non-null info; its only caller reaches here after checking the info for null.
        // It always looks at incoming edges, even when called for the outgoing side.
        if (group.GetInfo().IsOriented && group.GetSourceCount() > 1)
        {
            zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList(group.GetSourceEdges());
            // After sorting by source centre X, neighbours whose vertical extents strictly overlap
            // are linked. Boxes spanning y 0–10 and 10–20 only touch, so 0 < 20 holds but 10 < 10
            // fails and no edge is added.
            edgeList.Sort(new EdgeGroupingLayout.SourceXComparer(graph));
            zaldaNia.Algorithms.IEdgeCursor edgeCursor = edgeList.Edges();
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            zaldaNia.Algorithms.Geometry.YRectangle boundingBox = graph.GetBoundingBox(edge.Source);
            edgeCursor.Next();
            while (edgeCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge1 = edgeCursor.Edge;
                zaldaNia.Algorithms.Geometry.YRectangle yRectangle = graph.GetBoundingBox(edge1.Source);
                if (boundingBox.OriginY < yRectangle.OriginY + yRectangle.HeightValue && yRectangle.OriginY < boundingBox.OriginY + boundingBox.HeightValue && edge.Source.GetEdge(edge1.Source) == null)
                {
                    graph.CreateEdge(edge.Source, edge1.Source);
                }
                edge = edge1;
                boundingBox = yRectangle;
                edgeCursor.Next();
            }
            // Same pass with the axes swapped: sorted by centre Y, neighbours are linked when
            // their horizontal extents strictly overlap.
            edgeList.Sort(new EdgeGroupingLayout.SourceYComparer(graph));
            zaldaNia.Algorithms.IEdgeCursor edgeCursor1 = edgeList.Edges();
            zaldaNia.Algorithms.Edge edge2 = edgeCursor1.Edge;
            zaldaNia.Algorithms.Geometry.YRectangle boundingBox1 = graph.GetBoundingBox(edge2.Source);
            edgeCursor1.Next();
            while (edgeCursor1.Ok)
            {
                zaldaNia.Algorithms.Edge edge3 = edgeCursor1.Edge;
                zaldaNia.Algorithms.Geometry.YRectangle yRectangle1 = graph.GetBoundingBox(edge3.Source);
                if (boundingBox1.OriginX < yRectangle1.OriginX + yRectangle1.WidthValue && yRectangle1.OriginX < boundingBox1.OriginX + boundingBox1.WidthValue && edge2.Source.GetEdge(edge3.Source) == null)
                {
                    graph.CreateEdge(edge2.Source, edge3.Source);
                }
                edge2 = edge3;
                boundingBox1 = yRectangle1;
                edgeCursor1.Next();
            }
        }
    }

    /// <summary>
    /// Buckets the edges of one side of the group by a bend point. Incoming edges are keyed by
    /// their last bend and outgoing edges by their first bend. The method fills bundle with the
    /// largest bucket and returns that bucket's point. Edges without bends are ignored, so when no
    /// edge has a bend the bundle stays as passed in and YPoint.Origin is returned. Ties go to the
    /// point seen first, because only a strictly larger count takes over.
    /// </summary>
    internal virtual zaldaNia.Algorithms.Geometry.YPoint CollectLargestBundle(zaldaNia.Layout.LayoutGraph graph, EdgeGroup group, zaldaNia.Algorithms.EdgeList bundle, bool useTargetEdges)
    {
        zaldaNia.Algorithms.Geometry.YPoint origin = zaldaNia.Algorithms.Geometry.YPoint.Origin;
        zaldaNia.Algorithms.YList yLists = new zaldaNia.Algorithms.YList();
        HashMap edgesByPoint = new HashMap();
        // The flag picks the list of the group, not the direction of the edges: false reads
        // sourceEdges, which are the edges entering the group's node.
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = (!useTargetEdges ? group.GetSourceEdges() : group.GetTargetEdges());
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            zaldaNia.Layout.IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
            if (edgeLayout.PointCount() > 0)
            {
                // Points are matched by equality as hash keys, so edges share a bucket only when
                // the bend coordinates are exactly equal.
                zaldaNia.Algorithms.Geometry.YPoint point = (!useTargetEdges ? edgeLayout.GetPoint(edgeLayout.PointCount() - 1) : edgeLayout.GetPoint(0));
                ObjectArrayList bundleEdges = (ObjectArrayList)edgesByPoint[point];
                if (bundleEdges != null)
                {
                    bundleEdges.Add(edge);
                }
                else
                {
                    ObjectArrayList newEdges = new ObjectArrayList();
                    newEdges.Add(edge);
                    edgesByPoint[point] = newEdges;
                    yLists.Add(point);
                }
            }
            edgeCursor.Next();
        }
        int count = 0;
        zaldaNia.Algorithms.ICursor sortedCursor = yLists.Cursor();
        while (sortedCursor.Ok)
        {
            zaldaNia.Algorithms.Geometry.YPoint yPoint = (zaldaNia.Algorithms.Geometry.YPoint)sortedCursor.Current;
            ObjectArrayList pointEdges = (ObjectArrayList)edgesByPoint[yPoint];
            int num = pointEdges.Count;
            // Each new leader replaces the list, so the bundle only holds the edges of the
            // returned point. With counts 1, 3, 2 the bundle ends with the 3 edges of the second
            // point.
            if (num > count)
            {
                origin = yPoint;
                count = num;
                bundle.Clear();
                bundle.AddAll(pointEdges);
            }
            sortedCursor.Next();
        }
        return origin;
    }

    /// <summary>
    /// Releases the per-edge maps kept for the pass. RestoreGraph and MarkSpanningEdges read
    /// edgeTraces and the group info maps, so those calls must come before this one.
    /// dummyNodeGroups is released by RestoreGraph instead.
    /// </summary>
    public virtual void DisposeMaps(zaldaNia.Algorithms.Graph graph)
    {
        graph.DisposeEdgeMap(this.edgeTraces);
        graph.DisposeEdgeMap(this.dummyEdgeFlags);
        graph.DisposeEdgeMap(this.sourceGroupInfos);
        graph.DisposeEdgeMap(this.targetGroupInfos);
    }

    /// <summary>
    /// Undoes GroupParallelEdges in a fixed order. It unhides the originals and reports the split,
    /// then rebuilds their bends while the trace edges and dummy nodes still exist. Only after that
    /// does it remove every node flagged in dummyNodeFlags, which all dummy and replacement edges
    /// are attached to. Finally it drops the data provider and the dummy-node map.
    /// </summary>
    public virtual void RestoreGraph(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.INodeMap dummyNodeFlags)
    {
        if (this.hiddenEdges == null)
        {
            return;
        }
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.hiddenEdges.Edges();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            graph.Unhide(edge);
            EdgeGroupingLayout.EdgeTrace trace = (EdgeGroupingLayout.EdgeTrace)this.edgeTraces.Get(edge);
            this.NotifyEdgeSplit(trace.GetAllTraces(), edge);
            edgeCursor.Next();
        }
        // Must run before the dummy nodes are removed, because the paths are built from trace-edge
        // bends and dummy-node centres.
        this.RestoreEdgePaths(graph);
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            if (dummyNodeFlags.GetBool(node))
            {
                graph.RemoveNode(node);
            }
            nodeCursor.Next();
        }
        // The provider is removed before its map is disposed, so no lookup through the key reaches
        // a disposed map.
        graph.RemoveDataProvider(EdgeGroupingLayout.DummyNodeGroupDpKey);
        graph.DisposeNodeMap(this.dummyNodeGroups);
    }

    /// <summary>
    /// Appends the geometry of one trace edge to the path of the original edge, choosing the case
    /// by which ends the two edges share. RestoreEdgePaths calls it for the source, original and
    /// target traces in that order, so the path grows from the source side. A null trace adds
    /// nothing.
    /// </summary>
    private void AppendTracePath(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Edge origEdge, zaldaNia.Algorithms.Edge contEdge)
    {
        int num;
        if (contEdge != null)
        {
            zaldaNia.Layout.IEdgeLayout edgeLayout = graph.GetEdgeLayout(origEdge);
            // Shared source, as with a source trace node→dummy: the trace's source port is taken,
            // then its bends, then the centre of the dummy at its far end.
            if (contEdge.Source != origEdge.Source)
            {
                if (contEdge.Target != origEdge.Target)
                {
                    if (contEdge.Source != origEdge.Target)
                    {
                        // The trace enters the original source, as with the combined dummy→node
                        // edge for an outgoing edge. The path starts at that edge's target port,
                        // follows its bends backwards and ends at the dummy centre.
                        if (contEdge.Target == origEdge.Source)
                        {
                            zaldaNia.Algorithms.Geometry.YPoint[] array = graph.GetPoints(contEdge).CreateReverse().ToArray();
                            edgeLayout.SourcePoint = graph.GetEdgeLayout(contEdge).TargetPoint;
                            for (num = 0; num < array.Length; num++)
                            {
                                edgeLayout.AddPoint(array[num].X, array[num].Y);
                            }
                            edgeLayout.AddPoint(graph.GetCenterX(contEdge.Source), graph.GetCenterY(contEdge.Source));
                        }
                        else
                        {
                            // No shared end, as with a replacement edge joining two dummies: both
                            // dummy centres are added around its bends.
                            edgeLayout.AddPoint(graph.GetCenterX(contEdge.Source), graph.GetCenterY(contEdge.Source));
                            zaldaNia.Algorithms.Geometry.YPoint[] yPointArray = graph.GetPoints(contEdge).ToArray();
                            for (int i = 0; i < yPointArray.Length; i++)
                            {
                                edgeLayout.AddPoint(yPointArray[i].X, yPointArray[i].Y);
                            }
                            edgeLayout.AddPoint(graph.GetCenterX(contEdge.Target), graph.GetCenterY(contEdge.Target));
                        }
                    }
                    else
                    {
                        // The trace leaves the original target: its bends are added backwards, and
                        // its source port becomes the end of the path. The far-end centre is added
                        // first unless the path already starts there.
                        zaldaNia.Algorithms.Geometry.YPoint[] array1 = graph.GetPoints(contEdge).CreateReverse().ToArray();
                        if (!edgeLayout.GetPoint(0).Equals(graph.GetCenter(contEdge.Target)))
                        {
                            edgeLayout.AddPoint(graph.GetCenterX(contEdge.Target), graph.GetCenterY(contEdge.Target));
                        }
                        for (num = 0; num < array1.Length; num++)
                        {
                            edgeLayout.AddPoint(array1[num].X, array1[num].Y);
                        }
                        edgeLayout.TargetPoint = graph.GetEdgeLayout(contEdge).SourcePoint;
                    }
                }
                else
                {
                    // Shared target, as with dummy→node traces and with replacement edges that
                    // kept the original target. The dummy centre is added unless the path already
                    // ends there; this stops a point being doubled after a source trace. For u→v
                    // with source trace u→d1 and replacement d1→v, the first call ends with d1's
                    // centre, so this call adds only the replacement's bends and v's port.
                    zaldaNia.Algorithms.Geometry.YPoint[] array2 = graph.GetPoints(contEdge).ToArray();
                    if (!edgeLayout.GetPoint(edgeLayout.PointCount() - 1).Equals(graph.GetCenter(contEdge.Source)))
                    {
                        edgeLayout.AddPoint(graph.GetCenterX(contEdge.Source), graph.GetCenterY(contEdge.Source));
                    }
                    for (num = 0; num < array2.Length; num++)
                    {
                        edgeLayout.AddPoint(array2[num].X, array2[num].Y);
                    }
                    edgeLayout.TargetPoint = graph.GetEdgeLayout(contEdge).TargetPoint;
                }
            }
            else
            {
                zaldaNia.Algorithms.Geometry.YPoint[] array3 = graph.GetPoints(contEdge).ToArray();
                edgeLayout.SourcePoint = graph.GetEdgeLayout(contEdge).SourcePoint;
                for (num = 0; num < array3.Length; num++)
                {
                    edgeLayout.AddPoint(array3[num].X, array3[num].Y);
                }
                edgeLayout.AddPoint(graph.GetCenterX(contEdge.Target), graph.GetCenterY(contEdge.Target));
            }
        }
    }

    /// <summary>
    /// Clears every hidden edge's bends first, so its new path consists only of the stitched trace
    /// pieces.
    /// </summary>
    private void RestoreEdgePaths(zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.hiddenEdges.Edges();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            graph.GetEdgeLayout(edge).ClearPoints();
            EdgeGroupingLayout.EdgeTrace trace = (EdgeGroupingLayout.EdgeTrace)this.edgeTraces.Get(edge);
            this.AppendTracePath(graph, edge, trace.GetSourceTrace());
            this.AppendTracePath(graph, edge, trace.GetOriginalTrace());
            this.AppendTracePath(graph, edge, trace.GetTargetTrace());
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// Assigns a side in the tracker to every edge. Edges whose source or target info reports
    /// IsTargetSideEnd get side 1 and weight 0; all others get side 0 and weight 5. A minimum
    /// spanning tree therefore prefers sided edges, and unsided tree edges that lie on tree paths
    /// between sided edges are also moved to side 1. Finally, unsided edges at dummy nodes of
    /// target-side-end groups are forced to side 1 and recorded in forcedSideEdges.
    /// </summary>
    public virtual void MarkSpanningEdges(zaldaNia.Layout.LayoutGraph graph, EmbeddingTracker tracker, zaldaNia.Algorithms.IEdgeMap orientedEdges, zaldaNia.Algorithms.INodeMap dummyNodeFlags, zaldaNia.Algorithms.IEdgeMap forcedSideEdges)
    {
        zaldaNia.Algorithms.IEdgeMap edgeMap = graph.CreateEdgeMap();
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            edgeMap.SetDouble(edge, 5);
            EdgeGroupInfo sourceInfo = (EdgeGroupInfo)this.sourceGroupInfos.Get(edge);
            EdgeGroupInfo targetInfo = (EdgeGroupInfo)this.targetGroupInfos.Get(edge);
            if (sourceInfo == null || !sourceInfo.IsTargetSideEnd)
            {
                if (targetInfo == null || !targetInfo.IsTargetSideEnd)
                {
                    tracker.SetSide(edge, 0);
                }
                else
                {
                    tracker.SetSide(edge, 1);
                    edgeMap.SetDouble(edge, 0);
                }
            }
            else
            {
                tracker.SetSide(edge, 1);
                edgeMap.SetDouble(edge, 0);
            }
            // Orientation is taken from the target info alone; a null target info means not
            // oriented.
            if (targetInfo == null || !targetInfo.IsOriented)
            {
                orientedEdges.SetBool(edge, false);
            }
            else
            {
                orientedEdges.SetBool(edge, true);
            }
            edgeCursor.Next();
        }
        zaldaNia.Algorithms.EdgeList edgeLists = zaldaNia.Algorithms.SpanningTrees.Minimum(graph, edgeMap);
        graph.DisposeEdgeMap(edgeMap);
        // flagArray marks tree edges by edge index and is later pruned by MarkSidedSubtrees;
        // flagArray1 marks tree edges already walked.
        bool[] flagArray = new bool[graph.EdgeCount];
        zaldaNia.Algorithms.IEdgeCursor edges = edgeLists.Edges();
        while (edges.Ok)
        {
            flagArray[edges.Edge.Index] = true;
            edges.Next();
        }
        bool[] flagArray1 = new bool[graph.EdgeCount];
        if (edgeLists.Count > 0)
        {
            zaldaNia.Algorithms.IEdgeCursor edgeCursor1 = edgeLists.Edges();
            while (edgeCursor1.Ok)
            {
                zaldaNia.Algorithms.Edge edge1 = edgeCursor1.Edge;
                // Each walk starts from a sided tree edge not reached by an earlier walk, so each
                // tree component is walked at most once from its first sided edge.
                if (!flagArray1[edge1.Index] && tracker.GetSide(edge1) != 0)
                {
                    this.MarkSidedSubtrees(edge1.Source, flagArray, flagArray1, tracker);
                }
                edgeCursor1.Next();
            }
            zaldaNia.Algorithms.IEdgeCursor edges1 = edgeLists.Edges();
            while (edges1.Ok)
            {
                zaldaNia.Algorithms.Edge edge2 = edges1.Edge;
                // An unsided tree edge that survived pruning lies between sided edges. With a tree
                // a–b sided, b–c unsided and c–d sided, b–c is kept and gets side 1. If c–d were
                // unsided, the dangling b–c would be pruned and stay at side 0.
                if (flagArray1[edge2.Index] && flagArray[edge2.Index] && tracker.GetSide(edge2) == 0)
                {
                    tracker.SetSide(edge2, 1);
                }
                edges1.Next();
            }
        }
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            if (dummyNodeFlags.GetBool(node))
            {
                zaldaNia.Algorithms.IEdgeCursor edge3 = node.GetEdgeCursor();
                zaldaNia.Algorithms.Edge edge4 = edge3.Edge;
                // The group info of a dummy node is read through dummyNodeGroups, so every flagged
                // node is expected to be a dummy created by this class.
                if (((EdgeGroupingLayout.EdgeGroup)this.dummyNodeGroups.Get(node)).GetInfo().IsTargetSideEnd)
                {
                    while (edge3.Ok)
                    {
                        edge4 = edge3.Edge;
                        if (tracker.GetSide(edge4) == 0)
                        {
                            tracker.SetSide(edge4, 1);
                            forcedSideEdges.SetBool(edge4, true);
                        }
                        edge3.Next();
                    }
                }
            }
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Depth-first walk over tree edges not yet visited. It returns whether the subtree below node
    /// contains a sided edge. If it does not, it clears the tree flag of the unsided edges at node,
    /// including the one back to the parent, which cuts off branches that lead to no sided edge.
    /// </summary>
    private bool MarkSidedSubtrees(zaldaNia.Algorithms.Node node, bool[] inTree, bool[] visited, EmbeddingTracker tracker)
    {
        bool flag = false;
        zaldaNia.Algorithms.IEdgeCursor edges = node.GetEdgeCursor();
        while (edges.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edges.Edge;
            if (inTree[edge.Index] && !visited[edge.Index])
            {
                visited[edge.Index] = true;
                // The recursive call is on the left of || so it always runs; with flag first,
                // short-circuiting would skip whole subtrees once a sided edge was found.
                flag = this.MarkSidedSubtrees(edge.Opposite(node), inTree, visited, tracker) || flag;
                if (tracker.GetSide(edge) != 0)
                {
                    flag = true;
                }
            }
            edges.Next();
        }
        if (!flag)
        {
            zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge1 = edgeCursor.Edge;
                if (tracker.GetSide(edge1) == 0)
                {
                    inTree[edge1.Index] = false;
                }
                edgeCursor.Next();
            }
        }
        return flag;
    }

    /// <summary>
    /// Points the target port at the left or right middle of the target node, in relative
    /// coordinates (−1, 0) or (1, 0), depending on which side of the target centre the last bend
    /// lies. An edge without bends is left unchanged; a bend exactly at the centre X counts as
    /// right.
    /// </summary>
    private static void AlignTargetPort(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Edge edge)
    {
        zaldaNia.Layout.IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
        if (edgeLayout.PointCount() > 0)
        {
            if ((double)edgeLayout.GetPoint(edgeLayout.PointCount() - 1).X < graph.GetCenterX(edge.Target))
            {
                graph.SetTargetPointRel(edge, new zaldaNia.Algorithms.Geometry.YPoint(-1, 0));
            }
            else
            {
                graph.SetTargetPointRel(edge, new zaldaNia.Algorithms.Geometry.YPoint(1, 0));
            }
        }
    }

    static EdgeGroupingLayout()
    {
        EdgeGroupingLayout.DummyNodeGroupDpKey = new zaldaNia.Algorithms.NodeDpKey<EdgeGroupingLayout.EdgeGroup>(typeof(EdgeGroupingLayout), "DummyNodeGroupDpKey");
        EdgeGroupingLayout.DummyNodeSize = new zaldaNia.Algorithms.Geometry.YDimension(2, 2);
    }

    /// <summary>
    /// Compares two edges by the centre X of their source nodes; used to sort bundle edges left to
    /// right in ConnectOverlappingNodes.
    /// </summary>
    private sealed class SourceXComparer : IComparer<object>
    {
        private readonly zaldaNia.Layout.LayoutGraph graph;

        public SourceXComparer(zaldaNia.Layout.LayoutGraph graph)
        {
            this.graph = graph;
        }

        public int Compare(object edge1, object edge2)
        {
            zaldaNia.Algorithms.Node source = ((zaldaNia.Algorithms.Edge)edge1).Source;
            zaldaNia.Algorithms.Node node = ((zaldaNia.Algorithms.Edge)edge2).Source;
            return zaldaNia.Algorithms.Util.Comparers.Compare(this.graph.GetCenterX(source), this.graph.GetCenterX(node));
        }
    }

    /// <summary>
    /// Same as SourceXComparer but by centre Y of the source nodes, for the vertical sort.
    /// </summary>
    private sealed class SourceYComparer : IComparer<object>
    {
        private readonly zaldaNia.Layout.LayoutGraph graph;

        public SourceYComparer(zaldaNia.Layout.LayoutGraph graph)
        {
            this.graph = graph;
        }

        public int Compare(object edge1, object edge2)
        {
            zaldaNia.Algorithms.Node source = ((zaldaNia.Algorithms.Edge)edge1).Source;
            zaldaNia.Algorithms.Node node = ((zaldaNia.Algorithms.Edge)edge2).Source;
            return zaldaNia.Algorithms.Util.Comparers.Compare(this.graph.GetCenterY(source), this.graph.GetCenterY(node));
        }
    }

    /// <summary>
    /// Edges at one node that share one info at that node, split by direction. Built only by
    /// GroupParallelEdges, and reachable afterwards from dummy nodes through dummyNodeGroups.
    /// </summary>
    public class EdgeGroup
    {
        /// <summary>
        /// Edges whose target is node, that is, edges coming in from their sources.
        /// </summary>
        internal zaldaNia.Algorithms.EdgeList sourceEdges;

        /// <summary>
        /// Edges whose source is node, leaving it towards their targets.
        /// </summary>
        internal zaldaNia.Algorithms.EdgeList targetEdges;

        internal EdgeGroupInfo info;

        internal zaldaNia.Algorithms.Node node;

        private readonly EdgeGroupingLayout owner;

        public EdgeGroup(EdgeGroupingLayout owner, zaldaNia.Algorithms.Node node, EdgeGroupInfo info)
        {
            this.owner = owner;
            this.sourceEdges = new zaldaNia.Algorithms.EdgeList();
            this.targetEdges = new zaldaNia.Algorithms.EdgeList();
            this.info = info;
            this.node = node;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual EdgeGroupInfo GetInfo()
        {
            return this.info;
        }

        /// <summary>
        /// Builds a new list on each call, incoming edges first, so changes to it do not affect the
        /// group.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.EdgeList GetAllEdges()
        {
            zaldaNia.Algorithms.EdgeList edgeLists = new zaldaNia.Algorithms.EdgeList();
            edgeLists.AddAll(this.GetSourceEdges());
            edgeLists.AddAll(this.GetTargetEdges());
            return edgeLists;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.Node GetNode()
        {
            return this.node;
        }

        /// <summary>
        /// Walks a fresh copy made by GetAllEdges, not the group's own lists.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.IEdgeCursor GetEdgeCursor()
        {
            return this.GetAllEdges().Edges();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.IEdgeCursor GetSourceEdges()
        {
            return this.sourceEdges.Edges();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.IEdgeCursor GetTargetEdges()
        {
            return this.targetEdges.Edges();
        }

        public virtual int GetEdgeCount()
        {
            return this.GetSourceCount() + this.GetTargetCount();
        }

        public virtual int GetSourceCount()
        {
            return this.sourceEdges.Count;
        }

        public virtual int GetTargetCount()
        {
            return this.targetEdges.Count;
        }

        public virtual void AddSourceEdge(zaldaNia.Algorithms.Edge edge)
        {
            this.sourceEdges.Add(edge);
        }

        public virtual void AddTargetEdge(zaldaNia.Algorithms.Edge edge)
        {
            this.targetEdges.Add(edge);
        }
    }

    /// <summary>
    /// Records which edges stand in for one hidden original edge: sourceTrace is the piece at the
    /// source end, originalTrace the replacement edge and targetTrace the piece at the target end.
    /// Any of them stays null when that end was not merged.
    /// </summary>
    internal class EdgeTrace
    {
        internal zaldaNia.Algorithms.Edge sourceTrace;

        internal zaldaNia.Algorithms.Edge targetTrace;

        internal zaldaNia.Algorithms.Edge originalTrace;

        /// <summary>
        /// Collects the non-null traces in path order. An edge merged only at its target yields
        /// [original, target].
        /// </summary>
        internal virtual zaldaNia.Algorithms.Edge[] GetAllTraces()
        {
            zaldaNia.Algorithms.EdgeList edgeLists = new zaldaNia.Algorithms.EdgeList();
            if (this.sourceTrace != null)
            {
                edgeLists.Add(this.sourceTrace);
            }
            if (this.originalTrace != null)
            {
                edgeLists.Add(this.originalTrace);
            }
            if (this.targetTrace != null)
            {
                edgeLists.Add(this.targetTrace);
            }
            return edgeLists.ToEdgeArray();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.Edge GetSourceTrace()
        {
            return this.sourceTrace;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetSourceTrace(zaldaNia.Algorithms.Edge edge)
        {
            this.sourceTrace = edge;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.Edge GetTargetTrace()
        {
            return this.targetTrace;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetTargetTrace(zaldaNia.Algorithms.Edge edge)
        {
            this.targetTrace = edge;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.Algorithms.Edge GetOriginalTrace()
        {
            return this.originalTrace;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetOriginalTrace(zaldaNia.Algorithms.Edge edge)
        {
            this.originalTrace = edge;
        }

        /// <summary>
        /// Builds a multi-line listing of the three traces; string.Concat turns a null trace into
        /// an empty string, so unset entries print blank.
        /// </summary>
        public override string ToString()
        {
            string[] strArrays = new string[] { "\nedge contains:\n  source trace: ", null, null, null, null, null, null };
            strArrays[1] = string.Concat(this.sourceTrace);
            strArrays[2] = "\n  original trace: ";
            strArrays[3] = string.Concat(this.originalTrace);
            strArrays[4] = "\n  target trace: ";
            strArrays[5] = string.Concat(this.targetTrace);
            strArrays[6] = "\n";
            return string.Concat(strArrays);
        }
    }
}
