/*
 * Replaces edge groups in a layered graph with dummy group nodes, and later turns the routed dummy
 * paths back into bend lists of the original edges. InsertGroupLayers walks each pair of
 * neighbouring layers. It inserts a layer of source group nodes behind the upper layer and a layer
 * of target group nodes before the lower one. It then reroutes each grouped edge through these
 * nodes with temporary edges, records in representedEdges which edges each temporary edge stands
 * for, and hides the originals. RestoreGroupEdges reads the descriptor lists and node maps filled
 * there, so it must run after InsertGroupLayers and before ClearState. It unhides the originals,
 * concatenates the points of their temporary paths and removes the group nodes. RouteGroupEdges
 * separately rounds off small steps in the paths of grouped edges.
 */
using System;
using System.Collections.Generic;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

/// <summary>
///   Class that provides means to selectively reroute edges for graphs with edge groups.
/// </summary>
internal class EdgeGroupProcessor 
{
    /// <summary>
    /// Largest difference along the minor axis that still lets a segment count as vertical or
    /// horizontal in the segment tests below. A segment from (0,0) to (0.5,10) is vertical, while
    /// one from (0,0) to (0.6,10) is not.
    /// </summary>
    private const double CloseThreshold = 0.51d;
    /// <summary>
    /// Divides the octilinear segment length in CorrectSmallBends, because a 45-degree segment of
    /// length L spans L/√2 along each axis. For L = 20 the raw corner cut is about 14.14 before
    /// grid snapping.
    /// </summary>
    private static readonly double Sqrt2 = Math.Sqrt(2d);

    // edge group routing styles that get their small bends corrected
    private const sbyte GroupRoutingStyleOne = 1;
    /// <summary>
    /// UsesBendCorrection compares the routing style, cast to sbyte, against exactly this value and
    /// the one above. Any other value leaves grouped edges uncorrected.
    /// </summary>
    private const sbyte GroupRoutingStyleTwo = 2;

    // stores the source and target group node descriptors
    private YList sourceGroups;
    /// <summary>
    /// Both lists receive descriptors in creation order from InsertGroupLayers. RestoreGroupEdges
    /// walks them to rebuild each grouped edge and then to remove each group node.
    /// </summary>
    private YList targetGroups;

    // maps nodes in the layout graph to the corresponding source group node descriptor
    private IDictionary<object, object> sourceGroupsByNode;

    // maps nodes in the layout graph to the corresponding target group node descriptor
    private IDictionary<object, object> targetGroupsByNode;

    /// <summary>
    /// Set through SetSwimlanes. While it is null, InsertGroupLayers skips all lane assignment,
    /// even when the group hierarchy carries swimlane data.
    /// </summary>
    private SwimlaneLayerAssigner swimlaneAssigner;

    // maps a temporary edge to the list of original edges it represents
    private IEdgeMap representedEdges;

    /// <summary>
    /// All state is built by InsertGroupLayers, so until then every field of a new instance is
    /// null.
    /// </summary>
    internal EdgeGroupProcessor()
    {
    }

    /// <summary>
    /// Must be called before InsertGroupLayers for the generated group nodes to receive lanes. The
    /// assigner turns a computed lane index back into a lane descriptor.
    /// </summary>
    internal virtual void SetSwimlanes(SwimlaneLayerAssigner assigner)
    {
        swimlaneAssigner = assigner;
    }

    ///<summary>
    /// Checks whether every edge of the group has an incremental hint of the minimal kind.
    /// </summary>
    private static bool AllEdgesHaveMinimalHint(EdgeGroup group, HierarchicLayoutCore.IncrementalHintProvider hintProvider) 
    {
        // Without a hint provider no edge can carry a hint. The group then never counts as
        // minimal, and none of its helper edges gets a sequence hint.
        if (hintProvider == null) 
        {
            return false;
        }
        ICursor cursor = group.Edges.Cursor();
        // Leaves on the first edge whose hint is missing or of another type. An empty edge list
        // passes the loop and yields true.
        while (cursor.Ok) 
        {
            HierarchicLayoutCore.IncrementalHint hint = (HierarchicLayoutCore.IncrementalHint)hintProvider.Get(cursor.Current);
            if (hint != null && hint.HintType() == ScaleSetting.Minimal) 
            {
                cursor.Next();
                continue;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Appends the original edge to the list kept for the temporary edge, creating the list on
    /// first use; a missing entry reads as null. No duplicate check is made, so mapping the same
    /// pair twice lists the original twice.
    /// </summary>
    private void MapEdge(Edge temporaryEdge, Edge originalEdge)
    {
        EdgeList edgeList = (EdgeList)representedEdges.Get(temporaryEdge);
        if (edgeList == null)
        {
            edgeList = new EdgeList();
            representedEdges.Set(temporaryEdge, edgeList);
        }
        edgeList.Add(originalEdge);
    }

    ///<summary>
    /// Get the set of original edges that is represented by the temporary edge. 
    /// </summary>
    internal virtual EdgeList GetMappedEdges(Edge edge) 
    {
        // Before InsertGroupLayers runs, or after ClearState, the map is null and so is the
        // result. An edge never passed to MapEdge also yields null, the same missing-entry case
        // MapEdge tests for.
        if (representedEdges != null) 
        {
            return (EdgeList)representedEdges.Get(edge);
        }
        return null;
    }

    ///<summary>
    /// Inserts generated source and target group nodes and replaces the edge group connections with new edges.
    /// </summary>
    public virtual void InsertGroupLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory, IEdgeMap labelMap, DataProviderWrapper labelProvider, HierarchicLayoutCore.IncrementalHintProvider hintProvider, BusStructureSupport busSupport) 
    {
        // The group hierarchy is fetched only to learn whether swimlane data exists. Without a
        // provider under this key, swimlanes stay off.
        IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayoutCore.GroupingSupportDpKey);
        GroupHierarchy groupHierarchy = (dataProvider != null) ? ((GroupHierarchy)dataProvider.Get(graph)) : null;
        // Without a group hierarchy registered under GroupingSupportDpKey no swimlane data is used.
        bool swimlanes = groupHierarchy != null && groupHierarchy.HasSwimlaneData() && swimlaneAssigner != null;
        RecursiveEdgeStage edgeSpanAnalysis = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
        // When the graph holds recursive edges, edges marked as recursive dummy edges are skipped
        // by both scans below, so they never join a group.
        bool ignoreDummiesInEdgeSpans = edgeSpanAnalysis != null && edgeSpanAnalysis.HasRecursiveEdges();
        
        // maintains a mapping of nodes in the graph to the source group node descriptors
        sourceGroupsByNode = new HashMap();
        
        // maintains a mapping of nodes in the graph to the target group node descriptors
        targetGroupsByNode = new HashMap();
        // Fresh maps and lists on every call, so descriptors and mappings from an earlier run are
        // discarded.
        representedEdges = Maps.CreateHashedEdgeMap();
        // Replaced originals are only collected here and hidden at the very end, so every scan in
        // this method still finds them in the nodes' edge lists. hiddenEdges keeps an edge that
        // belongs to both a source and a target group from being listed twice.
        ObjectArrayList edgesToHide = new ObjectArrayList(255);
        IObjectSet hiddenEdges = new HashSet();
        
        sourceGroups = new YList();
        targetGroups = new YList();
        
        // Per group id, the latest source descriptor that still has pending edges, that is, edges
        // that also carry a target group and still need a connection. Entries survive across layer
        // pairs, so a target group in a later pair can link back to a source group node from an
        // earlier layer.
        IDictionary<object, object> openSourceGroups = new HashMap();
        // Per group id, the last target descriptor created. The next target descriptor of the same
        // id becomes its child, which chains target group nodes across layers.
        IDictionary<object, object> lastTargetGroups = new HashMap();
        // Groups the edges of one scan by group id. layerGroupList keeps the order in which groups
        // were first met, and the node-creating loops walk it backwards.
        IDictionary<object, object> layerGroups = new HashMap();
        IList<object> layerGroupList = new ObjectArrayList(255);
        // Scratch lists that sort an original edge's labels by preferred placement, so each label
        // lands on the helper edge at the matching end of the route.
        IList<object> sourceLabels = new ObjectArrayList();
        IList<object> targetLabels = new ObjectArrayList();
        IList<object> otherLabels = new ObjectArrayList();
        // The bound is re-read on every pass because inserted layers grow the count, and i is
        // stepped over each inserted layer. Example: with layers L0, L1, L2 and groups between L0
        // and L1, a source layer goes in at 1 and a target layer at 2, L1 moves to 3, and the next
        // pass pairs 3 with 4.
        for (int i = 0; i < layers.Size() - 1; i++) 
        {
            ILayer layer = layers.GetLayer(i);
            ILayer layer2 = layers.GetLayer(i + 1);
 
            // Clears what the target scan of the previous pair left behind.
            layerGroups.Clear();
            layerGroupList.Clear();
 
            ListCell listCell;
            for (listCell = layer.List.FirstCell; listCell != null; listCell = listCell.Succ()) 
            {
                // Only out-edges whose target has a higher layer index than this layer take part;
                // same-layer and backward edges are skipped.
                for (Edge edge = ((Node) listCell.Info).FirstOutEdge; edge != null; edge = edge.NextOutEdge) 
                {
                    if (layoutDataProvider.GetNodeData(edge.Target).Layer <= layer.Index) 
                    {
                        continue;
                    }
                    if (ignoreDummiesInEdgeSpans && edgeSpanAnalysis.IsRecursiveDummyEdge(edge)) 
                    {
                        continue;
                    }
                    
                    // Edges are grouped by the source group id in their edge data. Edges without
                    // one are left untouched by this scan.
                    object sourceGroup = layoutDataProvider.GetEdgeData(edge).SourceGroup;
                    if (sourceGroup == null) 
                    {
                        continue;
                    }
                    // The dictionary returns null for an unknown key, and the null test below
                    // relies on that.
                    EdgeGroup group = (EdgeGroup) layerGroups[sourceGroup];
                    if (group == null) 
                    {
                        group = new EdgeGroup(sourceGroup);
                        layerGroups[sourceGroup] = group;
                        layerGroupList.Add(group);
                    }
                    group.Edges.Add(edge);
                }
            }
            // A source group layer is inserted only when at least one group was found. It goes
            // directly behind the upper layer and uses the same row.
            if (layerGroups.Count > 0) 
            {
                i++;
                ILayer layer3 = layers.Insert(LayerType.SourceGroupNodes, i);
                layer3.Row = layer.Row;
                // Exactly one group node per descriptor is created in the new layer and registered
                // in sourceGroupsByNode, so restoration can find the descriptor from the node.
                for (int j = layerGroupList.Count - 1; j >= 0; j--) 
                {
                    EdgeGroup group = (EdgeGroup) layerGroupList[j];
                    // When every edge of the group carries a minimal hint, each helper edge made
                    // for this group gets a sequence hint as well.
                    bool flag = AllEdgesHaveMinimalHint(group, hintProvider);
                    sourceGroups.Add(group);
                    Node node = itemFactory.CreateEdgeGroupNode(layer3, group.Group);
                    group.GroupNode = node;
                    sourceGroupsByNode[node] = group;
                    // An open descriptor of the same group from an earlier pair still has edges
                    // waiting for their target group. The new node is chained below that
                    // descriptor's node.
                    EdgeGroup previous = (EdgeGroup) openSourceGroups[group.Group];
                    if (previous != null) 
                    {
                        // The chain connector gets the first pending edge as its reference edge,
                        // or null when nothing is pending.
                        Edge edge2 = CollectionExtensions.IsEmptyCollection<object>(previous.PendingEdges)
                            ? null
                            : (Edge) CollectionExtensions.AsIterator<object>(previous.PendingEdges).GetValue();
                        Edge edge3 = itemFactory.CreateGroupNodeConnectorEdge(previous.GroupNode, node, edge2);
                        // The connector takes the largest thickness, crossing cost and critical
                        // priority of the edges entering the previous group node. It is mapped to
                        // each of those incoming edges.
                        IEdgeCursor inEdgeCursor = previous.GroupNode.GetInEdgeCursor(null);
                        while (inEdgeCursor.Ok) 
                        {
                            Edge edge4 = inEdgeCursor.Edge;
                            AdoptThickness(edge3, edge4, layoutDataProvider,
                                itemFactory);
                            AdoptCrossingCost(edge3, edge4, layoutDataProvider,
                                itemFactory);
                            AdoptCriticalEdgePriority(edge3, edge4, layoutDataProvider,
                                itemFactory);
                            MapEdge(edge3, edge4);
                            inEdgeCursor.Next();
                        }
                        if (flag) 
                        {
                            hintProvider.SetHint(edge3, HierarchicLayoutCore.IncrementalHint.SequenceHint);
                        }
                        // The chain is linked both ways. The old descriptor's IncomingConnector
                        // and the new one's OutgoingConnector are the same edge, and Parent and
                        // Child link the descriptors.
                        previous.IncomingConnector = (group.OutgoingConnector = edge3);
                        group.Parent = previous;
                        previous.Child = group;
                        // Pending edges are handed on to the new descriptor, with the set
                        // filtering duplicates. The previous descriptor's pending collections are
                        // then cleared and set to null, so it can hold no pending edges
                        // afterwards.
                        IToggleable iterator = CollectionExtensions.AsIterator<object>(previous.PendingEdges);
                        while (iterator.IsEnabled()) 
                        {
                            Edge edge5 = (Edge) iterator.GetValue();
                            if (CollectionExtensions.TryAdd<object>(group.PendingEdgeSet, edge5)) 
                            {
                                group.PendingEdges.Add(edge5);
                            }
                        }
                        previous.PendingEdges.Clear();
                        previous.PendingEdges = null;
                        previous.PendingEdgeSet.Clear();
                        previous.PendingEdgeSet = null;
                    }
                    // The first pair tracks the lowest and highest lane of the sources, the second
                    // pair that of the targets. Both are used to pick a lane for the group node.
                    SwimlaneDescriptor minSwimlaneDescriptor = null;
                    SwimlaneDescriptor maxSwimlaneDescriptor = null;
                    SwimlaneDescriptor minSwimlaneDescriptor2 = null;
                    SwimlaneDescriptor maxSwimlaneDescriptor2 = null;
                    // Consecutive edges with the same source share one dummy edge into the group
                    // node. The out-edges of one node are scanned together, so equal sources are
                    // adjacent in Edges.
                    Edge dummyEdge = null;
                    sourceLabels.Clear();
                    for (ListCell cell = group.Edges.FirstCell;
                         cell != null;
                         cell = cell.Succ()) 
                    {
                        Edge edge6 = (Edge) cell.Info;
                        otherLabels.Clear();
                        Node source = edge6.Source;
                        // Same source as the previous edge: the dummy edge is reused, its values
                        // are raised to this edge's and it is mapped to this edge.
                        if (dummyEdge != null && source == dummyEdge.Source) 
                        {
                            AdoptThickness(dummyEdge, edge6, layoutDataProvider,
                                itemFactory);
                            AdoptCrossingCost(dummyEdge, edge6, layoutDataProvider,
                                itemFactory);
                            AdoptCriticalEdgePriority(dummyEdge, edge6, layoutDataProvider,
                                itemFactory);
                            MapEdge(dummyEdge, edge6);
                        }
                        else
                        {
                            // Before a new dummy edge is started, the source-end labels gathered
                            // for the previous one are stored on it.
                            if (sourceLabels.Count > 0 && dummyEdge != null) 
                            {
                                labelMap.Set(dummyEdge, CollectionExtensions.CopyToArray<object>(sourceLabels, new LabelLayoutData[sourceLabels.Count]));
                                sourceLabels.Clear();
                            }
                            // The new dummy edge runs from the original source to the group node.
                            // Its labels are stored only once its run of shared edges has ended.
                            dummyEdge = itemFactory.CreateDummyEdge(source, node, edge6, true, false);
                            AdoptThickness(dummyEdge, edge6, layoutDataProvider, itemFactory);
                            AdoptCrossingCost(dummyEdge, edge6, layoutDataProvider, itemFactory);
                            AdoptCriticalEdgePriority(dummyEdge, edge6, layoutDataProvider, itemFactory);
                            MapEdge(dummyEdge, edge6);
                            
                            if (flag) 
                            {
                                hintProvider.SetHint(dummyEdge, HierarchicLayoutCore.IncrementalHint.SequenceHint);
                            }
                            // Source lanes are sampled only when a new dummy edge is made, which
                            // still covers every distinct source of the group.
                            if (swimlanes) 
                            {
                                INodeData nodeData = layoutDataProvider.GetNodeData(source);
                                if (nodeData != null) 
                                {
                                    SwimlaneDescriptor swimLaneDescriptor = nodeData.
                                        SwimLaneDescriptor;
                                    if (swimLaneDescriptor != null) 
                                    {
                                        int computedLaneIndex = swimLaneDescriptor.
                                            ComputedLaneIndex;
                                        if (minSwimlaneDescriptor == null ||
                                            minSwimlaneDescriptor.ComputedLaneIndex >
                                            computedLaneIndex) 
                                        {
                                            minSwimlaneDescriptor = swimLaneDescriptor;
                                        }
                                        if (maxSwimlaneDescriptor == null ||
                                            maxSwimlaneDescriptor.ComputedLaneIndex <
                                            computedLaneIndex) 
                                        {
                                            maxSwimlaneDescriptor = swimLaneDescriptor;
                                        }
                                    }
                                }
                            }
                        }
                        // Labels are read back to front. A label placed at the source end, or at
                        // the target end when the edge counts as reversed for that label, goes
                        // with the shared dummy edge. All others wait in otherLabels for this
                        // edge's own continuation.
                        if (labelMap != null) 
                        {
                            LabelLayoutData[] labelLayoutDatas = (LabelLayoutData[]) labelProvider
                                .Get(edge6);
                            if (labelLayoutDatas != null && labelLayoutDatas.Length > 0) 
                            {
                                for (int k = labelLayoutDatas.Length - 1; k >= 0; k--) 
                                {
                                    bool reversed = BusStructureSupport.IsEdgeReversedForLabel(
                                        layoutDataProvider, busSupport, edge6,
                                        labelLayoutDatas[k]);
                                    PreferredPlacementDescriptor placementDescriptor =
                                        labelLayoutDatas[k].PreferredPlacementDescriptor;
                                    if ((!reversed && (placementDescriptor.IsAtSource ||
                                        placementDescriptor.IsAtSourcePort)) ||
                                        (reversed && (placementDescriptor.IsAtTarget ||
                                        placementDescriptor.IsAtTargetPort))) 
                                    {
                                        sourceLabels.Add(labelLayoutDatas[k]);
                                    }
                                    else
                                    {
                                        otherLabels.Add(labelLayoutDatas[k]);
                                    }
                                }
                            }
                        }
                        // An edge without a target group leaves the group node through its own
                        // dummy edge to the original target. That edge copies the original's hint
                        // and takes the non-source labels, and ConnectorMap records it so
                        // restoration can continue the path.
                        if (layoutDataProvider.GetEdgeData(edge6).TargetGroup == null) 
                        {
                            Edge edge7 = itemFactory.CreateDummyEdge(node,
                                edge6.Target, edge6, false, true);
                            AdoptThickness(edge7, edge6, layoutDataProvider, itemFactory);
                            AdoptCrossingCost(edge7, edge6, layoutDataProvider, itemFactory);
                            AdoptCriticalEdgePriority(edge7, edge6, layoutDataProvider, itemFactory);
                            MapEdge(edge7, edge6);
                            
                            group.ConnectorMap[edge6] = edge7;
                            if (hintProvider != null) 
                            {
                                hintProvider.SetHint(edge7,
                                    (HierarchicLayoutCore.IncrementalHint)hintProvider.Get(edge6));
                            }
                            if (otherLabels.Count > 0) 
                            {
                                labelMap.Set(edge7, CollectionExtensions.CopyToArray<object>(otherLabels, new LabelLayoutData[otherLabels.Count]));
                            }
                        }
                        else if (CollectionExtensions.TryAdd<object>(group.PendingEdgeSet, edge6)) 
                        {
                            // Edges that also have a target group stay pending until the target
                            // scan connects them. Their non-source labels from this pass are
                            // dropped, and the target scan sorts them again.
                            group.PendingEdges.Add(edge6);
                        }
                        // Target lanes are sampled for every edge, not just once per distinct
                        // source.
                        if (swimlanes) 
                        {
                            INodeData nodeData = layoutDataProvider.GetNodeData(
                                edge6.Target);
                            if (nodeData != null) 
                            {
                                SwimlaneDescriptor swimLaneDescriptor = nodeData.
                                    SwimLaneDescriptor;
                                if (swimLaneDescriptor != null) 
                                {
                                    int computedLaneIndex = swimLaneDescriptor.
                                        ComputedLaneIndex;
                                    if (minSwimlaneDescriptor2 == null ||
                                        minSwimlaneDescriptor2.ComputedLaneIndex >
                                        computedLaneIndex) 
                                    {
                                        minSwimlaneDescriptor2 = swimLaneDescriptor;
                                    }
                                    if (maxSwimlaneDescriptor2 == null ||
                                        maxSwimlaneDescriptor2.ComputedLaneIndex <
                                        computedLaneIndex) 
                                    {
                                        maxSwimlaneDescriptor2 = swimLaneDescriptor;
                                    }
                                }
                            }
                        }
                        // remember the edges that have been replaced by this edge group construct
                        if (CollectionExtensions.TryAdd<object>(hiddenEdges, edge6)) 
                        {
                            edgesToHide.Add(edge6);
                        }
                    }
                    // Stores the source-end labels of the group's last dummy edge, which the loop
                    // did not flush.
                    if (sourceLabels.Count > 0 && dummyEdge != null) 
                    {
                        labelMap.Set(dummyEdge, CollectionExtensions.CopyToArray<object>(sourceLabels, new LabelLayoutData[sourceLabels.Count]));
                        sourceLabels.Clear();
                    }

                    // Only descriptors with pending edges stay open for later target scans.
                    // Storing one replaces any older descriptor of the same group.
                    if (!CollectionExtensions.IsEmptyCollection<object>(group.PendingEdges)) 
                    {
                        openSourceGroups[group.Group] = group;
                    }
                    if (!swimlanes)
                    {
                        continue;
                    }
                    // The lane is the midpoint of the target lane range, clamped into the source
                    // lane range. Targets in lanes 4..8 and sources in 1..3 give (4+8)/2 = 6,
                    // clamped to 3. Without target lanes the lowest source lane is used, and with
                    // no lanes at all -1 leaves the node without one.
                    int num3;
                    if (minSwimlaneDescriptor2 != null) 
                    {
                        num3 = (minSwimlaneDescriptor2.ComputedLaneIndex +
                            maxSwimlaneDescriptor2.ComputedLaneIndex) / 2;
                        if (minSwimlaneDescriptor != null) 
                        {
                            if (num3 < minSwimlaneDescriptor.ComputedLaneIndex) 
                            {
                                num3 = minSwimlaneDescriptor.ComputedLaneIndex;
                            } 
                            else if (num3 > maxSwimlaneDescriptor.ComputedLaneIndex) 
                            {
                                num3 = maxSwimlaneDescriptor.ComputedLaneIndex;
                            }
                        }
                    }
                    else if (minSwimlaneDescriptor != null) 
                    {
                        num3 = minSwimlaneDescriptor.ComputedLaneIndex;
                    }
                    else 
                    {
                        num3 = -1;
                    }
                    if (num3 > -1)
                    {
                        // Only a descriptor the assigner actually returns is written into the
                        // group node's data.
                        SwimlaneDescriptor swimlaneDescriptor3 = swimlaneAssigner.GetSwimlane(num3);
                        if (swimlaneDescriptor3 != null)
                        {
                            ((INodeDataWriter)layoutDataProvider.GetNodeData(node)).SetSwimlane
                                (swimlaneDescriptor3);
                        }
                    }
                }
            } 
 
            // Reset for the target scan of the same layer pair.
            layerGroups.Clear();
            layerGroupList.Clear();
 
                // Mirrors the source scan: in-edges of the lower layer whose source has a smaller
                // layer index are grouped by their target group id.
                for (listCell = layer2.List.FirstCell; listCell != null;
                    listCell = listCell.Succ()) 
                {
                    for (Edge edge = ((Node) listCell.Info).FirstInEdge; edge != null;
                        edge = edge.NextInEdge) 
                    {
                        if (layoutDataProvider.GetNodeData(edge.Source).Layer >=
                            layer2.Index) 
                        {
                            continue;
                        }
                        if (ignoreDummiesInEdgeSpans &&
                            edgeSpanAnalysis.IsRecursiveDummyEdge(edge)) 
                        {
                            continue;
                        }
                        object targetGroup = layoutDataProvider.GetEdgeData(edge).
                            TargetGroup;
                        if (targetGroup == null) 
                        {
                            continue;
                        }
                        EdgeGroup group = (EdgeGroup) layerGroups[targetGroup];
                        if (group == null) 
                        {
                            group = new EdgeGroup(targetGroup);
                            layerGroups[targetGroup] = group;
                            layerGroupList.Add(group);
                        }
                        group.Edges.Add(edge);
                    }
                }
            // Without target groups the pass moves on to the next layer pair.
            if (layerGroups.Count <= 0) 
            {
                continue;
            }
            i++;
            // The target group layer goes directly before the lower layer, after any source group
            // layer just inserted, and takes the upper layer's row.
            ILayer layer4 = layers.Insert(LayerType.TargetGroupNodes, i);
            layer4.Row = layer.Row;
            for (int j = layerGroupList.Count - 1; j >= 0; j--) 
            {
                EdgeGroup group = (EdgeGroup) layerGroupList[j];
                bool flag = AllEdgesHaveMinimalHint(group, hintProvider);
                targetGroups.Add(group);
                Node node = itemFactory.CreateEdgeGroupNode(layer4, group.Group);
                group.GroupNode = node;
                targetGroupsByNode[node] = group;
                // Target descriptors of one group are chained through Parent and Child across
                // pairs. Connector edges between them are made lazily below, only when some edge
                // has to pass through.
                EdgeGroup previous = (EdgeGroup) lastTargetGroups[group.Group];
                if (previous != null) 
                {
                    previous.Child = group;
                    group.Parent = previous;
                }
                lastTargetGroups[group.Group] = group;
                // As in the source block, the first pair tracks source lanes and the second pair
                // target lanes.
                SwimlaneDescriptor minSwimlaneDescriptor = null;
                SwimlaneDescriptor maxSwimlaneDescriptor = null;
                SwimlaneDescriptor minSwimlaneDescriptor2 = null;
                SwimlaneDescriptor maxSwimlaneDescriptor2 = null;
                Edge dummyEdge = null;
                targetLabels.Clear();
                for (ListCell cell = group.Edges.FirstCell; cell != null;
                    cell = cell.Succ()) 
                {
                    // Per-edge label buckets are cleared; only targetLabels carries over within a
                    // run of shared dummy edges.
                    otherLabels.Clear();
                    sourceLabels.Clear();
                    Edge edge8 = (Edge) cell.Info;
                    Node target = edge8.Target;
                    // Consecutive edges with the same target share one dummy edge leaving the
                    // group node.
                    if (dummyEdge != null && target == dummyEdge.Target) 
                    {
                        AdoptThickness(dummyEdge, edge8, layoutDataProvider,
                            itemFactory);
                        AdoptCrossingCost(dummyEdge, edge8, layoutDataProvider,
                            itemFactory);
                        AdoptCriticalEdgePriority(dummyEdge, edge8, layoutDataProvider,
                            itemFactory);
                        MapEdge(dummyEdge, edge8);
                    }
                    else
                    {
                        if (targetLabels.Count > 0 && dummyEdge != null) 
                        {
                            labelMap.Set(dummyEdge, CollectionExtensions.CopyToArray<object>(targetLabels, new LabelLayoutData[targetLabels.Count]));
                            targetLabels.Clear();
                        }
                        // Dummy edge from the group node to the original target. Its target-end
                        // labels are stored once its run of shared edges ends.
                        dummyEdge = itemFactory.CreateDummyEdge(node, target, edge8,
                            false, true);
                        AdoptThickness(dummyEdge, edge8, layoutDataProvider, itemFactory);
                        AdoptCrossingCost(dummyEdge, edge8, layoutDataProvider, itemFactory);
                        AdoptCriticalEdgePriority(dummyEdge, edge8, layoutDataProvider, itemFactory);
                        MapEdge(dummyEdge, edge8);
                        if (flag) 
                        {
                            hintProvider.SetHint(dummyEdge, HierarchicLayoutCore.IncrementalHint.SequenceHint);
                        }
                        if (swimlanes) 
                        {
                            INodeData nodeData = layoutDataProvider.GetNodeData(target);
                            if (nodeData != null) 
                            {
                                SwimlaneDescriptor swimLaneDescriptor = nodeData.
                                    SwimLaneDescriptor;
                                if (swimLaneDescriptor != null) 
                                {
                                    int computedLaneIndex = swimLaneDescriptor.
                                        ComputedLaneIndex;
                                    if (minSwimlaneDescriptor2 == null ||
                                        minSwimlaneDescriptor2.ComputedLaneIndex >
                                        computedLaneIndex) 
                                    {
                                        minSwimlaneDescriptor2 = swimLaneDescriptor;
                                    }
                                    if (maxSwimlaneDescriptor2 == null ||
                                        maxSwimlaneDescriptor2.ComputedLaneIndex <
                                        computedLaneIndex) 
                                    {
                                        maxSwimlaneDescriptor2 = swimLaneDescriptor;
                                    }
                                }
                            }
                        }
                    }
                    // Labels are sorted three ways. Target-end labels go to the shared dummy edge,
                    // source-end labels to a helper edge from the original source, and all others
                    // to that helper edge or to the connector from the source group node. The bus
                    // reversal swaps the meaning of the two ends.
                    if (labelMap != null) 
                    {
                        LabelLayoutData[] labelLayoutDatas = (LabelLayoutData[]) labelProvider
                            .Get(edge8);
                        if (labelLayoutDatas != null && labelLayoutDatas.Length > 0) 
                        {
                            for (int k = labelLayoutDatas.Length - 1; k >= 0; k--) 
                            {
                                bool reversed = BusStructureSupport.IsEdgeReversedForLabel(
                                    layoutDataProvider, busSupport, edge8,
                                    labelLayoutDatas[k]);
                                PreferredPlacementDescriptor placementDescriptor =
                                    labelLayoutDatas[k].PreferredPlacementDescriptor;
                                if ((!reversed && (placementDescriptor.IsAtTarget ||
                                    placementDescriptor.IsAtTargetPort)) ||
                                    (reversed && (placementDescriptor.IsAtSource ||
                                    placementDescriptor.IsAtSourcePort))) 
                                {
                                    targetLabels.Add(labelLayoutDatas[k]);
                                }
                                else if ((!reversed && (placementDescriptor.IsAtSource ||
                                    placementDescriptor.IsAtSourcePort)) ||
                                    (reversed && (placementDescriptor.IsAtTarget ||
                                    placementDescriptor.IsAtTargetPort))) 
                                {
                                    sourceLabels.Add(labelLayoutDatas[k]);
                                }
                                else
                                {
                                    otherLabels.Add(labelLayoutDatas[k]);
                                }
                            }
                        }
                    }
                    object sourceGroup = layoutDataProvider.GetEdgeData(edge8)
                        .SourceGroup;
                    EdgeGroup sourceGroupDescriptor = null;
                    EdgeGroup current = group;
                    // An edge without a source group gets a helper edge from its original source
                    // straight into this target group node. That edge takes the original's values,
                    // hint and mapping. When both source-end and other labels exist, the
                    // source-end ones come first.
                    if (sourceGroup == null) 
                    {
                        Node source2 = edge8.Source;
                        Edge edge9 = itemFactory.CreateDummyEdge(source2, current.GroupNode,
                            edge8, true, false);
                        // The new helper edge takes the values and mapping of the original edge
                        // it represents.
                        AdoptThickness(edge9, edge8, layoutDataProvider, itemFactory);
                        AdoptCrossingCost(edge9, edge8, layoutDataProvider, itemFactory);
                        AdoptCriticalEdgePriority(edge9, edge8, layoutDataProvider, itemFactory);
                        MapEdge(edge9, edge8);
                        if (hintProvider != null) 
                        {
                            hintProvider.SetHint(edge9,
                                (HierarchicLayoutCore.IncrementalHint)hintProvider.Get(edge8));
                        }
                        current.ConnectorMap[edge8] = edge9;
                        if (otherLabels.Count > 0) 
                        {
                            if (sourceLabels.Count > 0) 
                            {
                                CollectionExtensions.TryAddRange<object>(sourceLabels, otherLabels);
                                labelMap.Set(edge9, CollectionExtensions.CopyToArray<object>(sourceLabels, new LabelLayoutData[sourceLabels.Count]));
                            }
                            else
                            {
                                labelMap.Set(edge9, CollectionExtensions.CopyToArray<object>(otherLabels, new LabelLayoutData[otherLabels.Count]));
                            }
                        }
                        else if (sourceLabels.Count > 0)
                        {
                            labelMap.Set(edge9, CollectionExtensions.CopyToArray<object>(sourceLabels, new LabelLayoutData[sourceLabels.Count]));
                        }
                    }
                    else
                    {
                        // Otherwise the edge is pending on the open source descriptor of its
                        // group, whose node lies in an earlier layer. The walk climbs the target
                        // chain while the parent's node still has a higher layer index than that
                        // source group node.
                        sourceGroupDescriptor = (EdgeGroup) openSourceGroups[sourceGroup];
                        Node source = sourceGroupDescriptor.GroupNode;
                        int layerIndex = layoutDataProvider.GetNodeData(source).Layer;
                        while (current.Parent != null && layoutDataProvider
                            .GetNodeData(current.Parent.GroupNode).Layer > layerIndex) 
                        {
                            // Each chain link gets its connector once, and later edges reuse it.
                            // The connector takes the values of, and is mapped to, every edge
                            // leaving the lower target node.
                            if (current.OutgoingConnector == null) 
                            {
                                current.OutgoingConnector = current.Parent.IncomingConnector =
                                    itemFactory.CreateGroupNodeConnectorEdge(current
                                        .Parent.GroupNode, current.GroupNode, edge8);
                                IEdgeCursor outEdgeCursor = current.GroupNode.GetOutEdgeCursor(null);
                                while (outEdgeCursor.Ok) 
                                {
                                    Edge edge10 = outEdgeCursor.Edge;
                                    AdoptThickness(current.OutgoingConnector, edge10, layoutDataProvider,
                                        itemFactory);
                                    AdoptCrossingCost(current.OutgoingConnector, edge10, layoutDataProvider,
                                        itemFactory);
                                    AdoptCriticalEdgePriority(current.OutgoingConnector, edge10, layoutDataProvider,
                                        itemFactory);
                                    MapEdge(current.OutgoingConnector, edge10);
                                    outEdgeCursor.Next();
                                }
                                if (flag) 
                                {
                                    hintProvider.SetHint(current.OutgoingConnector,
                                        HierarchicLayoutCore.IncrementalHint.SequenceHint);
                                }
                            }
                            current = current.Parent;
                        }
                        // The source group node and the topmost target node reached are joined by
                        // one connector, which all edges of this pairing share. A new connector
                        // takes the values of, and is mapped to, every edge entering the source
                        // group node, and it receives this edge's other labels.
                        Edge edgeTo = sourceGroupDescriptor.GroupNode.GetEdgeTo(current.GroupNode);
                        if (edgeTo == null) 
                        {
                            edgeTo = itemFactory.CreateGroupNodeConnectorEdge(
                                sourceGroupDescriptor.GroupNode, current.GroupNode, edge8);
                            IEdgeCursor inEdgeCursor2 = sourceGroupDescriptor.GroupNode.GetInEdgeCursor(
                                null);
                            while (inEdgeCursor2.Ok) 
                            {
                                AdoptThickness(edgeTo, inEdgeCursor2.Edge,
                                    layoutDataProvider, itemFactory);
                                AdoptCrossingCost(edgeTo, inEdgeCursor2.Edge,
                                    layoutDataProvider, itemFactory);
                                AdoptCriticalEdgePriority(edgeTo, inEdgeCursor2.Edge,
                                    layoutDataProvider, itemFactory);
                                MapEdge(edgeTo, inEdgeCursor2.Edge);
                                inEdgeCursor2.Next();
                            }
                            if (flag) 
                            {
                                hintProvider.SetHint(edgeTo, HierarchicLayoutCore.IncrementalHint.SequenceHint);
                            }
                            if (otherLabels.Count > 0) 
                            {
                                labelMap.Set(edgeTo, CollectionExtensions.CopyToArray<object>(otherLabels, new LabelLayoutData[otherLabels.Count]));
                            }
                        }
                        else if (otherLabels.Count > 0) 
                        {
                            // An existing connector keeps its labels. This edge's other labels are
                            // placed in front, and the old ones are appended back to front.
                            LabelLayoutData[] labelLayoutDatas = (LabelLayoutData[]) labelMap
                                .Get(edgeTo);
                            if (labelLayoutDatas != null) 
                            {
                                for (int k = labelLayoutDatas.Length - 1; k >= 0; k--) 
                                {
                                    otherLabels.Add(labelLayoutDatas[k]);
                                }
                            }
                            labelMap.Set(edgeTo, CollectionExtensions.CopyToArray<object>(otherLabels, new LabelLayoutData[otherLabels.Count]));
                        }
                        // Both descriptors record the connector for this original, so restoration
                        // can step across the gap from either side. The edge is no longer pending,
                        // and a source descriptor left with nothing pending is closed.
                        sourceGroupDescriptor.ConnectorMap[edge8] = edgeTo;
                        current.ConnectorMap[edge8] = edgeTo;
                        sourceGroupDescriptor.PendingEdges.Remove(edge8);
                        sourceGroupDescriptor.PendingEdgeSet.Remove(edge8);
                        if (CollectionExtensions.IsEmptyCollection<object>(sourceGroupDescriptor.PendingEdges)) 
                        {
                            openSourceGroups.Remove(sourceGroup);
                        }
                    }
                    // Source lanes are sampled for every edge of the target group.
                    if (swimlanes) 
                    {
                        INodeData nodeData = layoutDataProvider.GetNodeData(edge8.
                            Source);
                        if (nodeData != null) 
                        {
                            SwimlaneDescriptor swimLaneDescriptor = nodeData.
                                SwimLaneDescriptor;
                            if (swimLaneDescriptor != null) 
                            {
                                int computedLaneIndex = swimLaneDescriptor.
                                    ComputedLaneIndex;
                                if (minSwimlaneDescriptor == null ||
                                    minSwimlaneDescriptor.ComputedLaneIndex >
                                    computedLaneIndex) 
                                {
                                    minSwimlaneDescriptor = swimLaneDescriptor;
                                }
                                if (maxSwimlaneDescriptor == null ||
                                    maxSwimlaneDescriptor.ComputedLaneIndex <
                                    computedLaneIndex) 
                                {
                                    maxSwimlaneDescriptor = swimLaneDescriptor;
                                }
                            }
                        }
                    }
                    if (CollectionExtensions.TryAdd<object>(hiddenEdges, edge8)) 
                    {
                        edgesToHide.Add(edge8);
                    }
                }
                
                if (targetLabels.Count > 0 && dummyEdge != null) 
                {
                    labelMap.Set(dummyEdge, CollectionExtensions.CopyToArray<object>(targetLabels, new LabelLayoutData[targetLabels.Count]));
                    targetLabels.Clear();
                }

                if (!swimlanes)
                {
                    continue;
                }
                // The lane is the midpoint of the source lane range, clamped into the target lane
                // range. Sources in 2..6 and targets in 5..7 give 4, raised to 5. Otherwise the
                // lowest target lane is used, or none.
                int num3;
                if (minSwimlaneDescriptor != null)
                {
                    num3 = (minSwimlaneDescriptor.ComputedLaneIndex +
                        maxSwimlaneDescriptor.ComputedLaneIndex) / 2;
                    if (minSwimlaneDescriptor2 != null)
                    {
                        if (num3 < minSwimlaneDescriptor2.ComputedLaneIndex)
                        {
                            num3 = minSwimlaneDescriptor2.ComputedLaneIndex;
                        }
                        else if (num3 > maxSwimlaneDescriptor2.ComputedLaneIndex)
                        {
                            num3 = maxSwimlaneDescriptor2.ComputedLaneIndex;
                        }
                    }
                }
                else if (minSwimlaneDescriptor2 != null)
                {
                    num3 = minSwimlaneDescriptor2.ComputedLaneIndex;
                }
                else
                {
                    num3 = -1;
                }
                if (num3 > -1)
                {
                    // Only a descriptor the assigner actually returns is written into the target
                    // group node's data.
                    SwimlaneDescriptor swimlaneDescriptor3 = swimlaneAssigner.GetSwimlane(num3);
                    if (swimlaneDescriptor3 != null)
                    {
                        ((INodeDataWriter)layoutDataProvider.GetNodeData(node)).SetSwimlane(
                            swimlaneDescriptor3);
                    }
                }
            }
        }

        // Every original replaced by a group construct is hidden last, walking the collection in
        // reverse.
        for (int i = edgesToHide.Count - 1; i >= 0; i--)
        {
            graph.Hide((Edge)edgesToHide[i]);
        }
    }

    /// <summary>
    /// Raises the temporary edge's thickness to the original's when that is larger, so a shared
    /// temporary edge ends at the maximum. Originals of 1, 3 and 2 leave it at 3, provided it
    /// started lower.
    /// </summary>
    private static void AdoptThickness(Edge temporaryEdge, Edge originalEdge, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory) 
    {
        double val = layoutDataProvider.GetEdgeData(originalEdge).Thickness;
        if (val > layoutDataProvider.GetEdgeData(temporaryEdge).Thickness)
        {
            itemFactory.SetTemporaryEdgeThickness(temporaryEdge, val);
        }
    }

    /// <summary>
    /// Same maximum rule for crossing cost, so a shared edge costs as much to cross as its
    /// costliest original.
    /// </summary>
    private static void AdoptCrossingCost(Edge temporaryEdge, Edge originalEdge, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory) 
    {
        double val = layoutDataProvider.GetEdgeData(originalEdge).CrossingCost;
        if (val > layoutDataProvider.GetEdgeData(temporaryEdge).CrossingCost)
        {
            itemFactory.SetTemporaryCrossingCost(temporaryEdge, val);
        }
    }

    /// <summary>
    /// Same maximum rule for the integer critical edge priority.
    /// </summary>
    private static void AdoptCriticalEdgePriority(Edge temporaryEdge, Edge originalEdge, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory) 
    {
        int val = layoutDataProvider.GetEdgeData(originalEdge).CriticalEdgePriority;
        if (val > layoutDataProvider.GetEdgeData(temporaryEdge).CriticalEdgePriority)
        {
            itemFactory.SetTemporaryCriticalEdgePriority(temporaryEdge, val);
        }
    }

    // checks whether the edge group routing style of the edge requires a correction of small bends
    private static bool UsesBendCorrection(ILayoutDataProvider layoutDataProvider, Edge edge) 
    {
        // A missing provider, edge data or layout descriptor means no correction.
        if (layoutDataProvider != null &&
            layoutDataProvider.GetEdgeData(edge) != null &&
            layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor !=
            null) 
        {
            sbyte edgeGroupRouting = (sbyte)layoutDataProvider.GetEdgeData(edge)
                .EdgeLayoutDescriptor.RoutingStyle.EdgeGroupRoutingStyle;
            if ((edgeGroupRouting == GroupRoutingStyleOne) ||
                (edgeGroupRouting == GroupRoutingStyleTwo)) 
            {
                return true;
            }
        }
        return false;
    }

    ///<summary>
    /// Restores the original edges of the edge groups and removes the group nodes.
    /// </summary>
    /// <param name="graph"> the current layout graph </param>
    /// <param name="layers"> the calculated layer structure </param>
    /// <param name="layoutDataProvider"> the current layout configuration </param>
    internal virtual void RestoreGroupEdges(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider) 
    {
        // Reused for each original edge. It collects absolute points of the temporary path in the
        // order they are travelled.
        ObjectArrayList points = new ObjectArrayList(50);
        for (ListCell cell = this.sourceGroups.FirstCell; cell != null; cell = cell.Succ()) 
        {
            EdgeGroup group = (EdgeGroup) cell.Info;
            for (ListCell cell2 = group.Edges.FirstCell; cell2 != null; cell2 = cell2.Succ()) 
            {
                Edge edge = (Edge) cell2.Info;
                IEdgeLayout edgeLayout;
                // A hidden original is unhidden and its old bends cleared. An edge already
                // visible, for example one unhidden by the source pass because it also has a
                // target group, keeps its bends, and the new ones are appended.
                if (!graph.Contains(edge)) 
                {
                    graph.Unhide(edge);
                    edgeLayout = graph.GetEdgeLayout(edge);
                    edgeLayout.ClearPoints();
                }
                else 
                {
                    edgeLayout = graph.GetEdgeLayout(edge);
                }
                // The walk starts at the dummy edge from the original source into this group node.
                // It follows GetNextSourceGroupEdge until the original target is reached or no
                // next edge is recorded.
                Edge edgeFrom = group.GroupNode.GetEdgeFrom(edge.Source);
                points.Clear();
                while (edgeFrom != null) 
                {
                    IEdgeLayout edgeLayout2 = graph.GetEdgeLayout(edgeFrom);
                    // At the two ends the original takes the dummy edge's own port point. Each
                    // inner joint adds the temporary edge's absolute end point, and all bends are
                    // copied in order.
                    if (edgeFrom.Source == edge.Source) 
                    {
                        edgeLayout.SourcePoint = edgeLayout2.SourcePoint;
                    }
                    else 
                    {
                        YPoint sourcePointAbs = graph.GetSourcePointAbs(edgeFrom);
                        points.Add(sourcePointAbs);
                    }
                    for (int j = 0; j < edgeLayout2.PointCount(); j++) 
                    {
                        points.Add(edgeLayout2.GetPoint(j));
                    }
                    if (edgeFrom.Target == edge.Target) 
                    {
                        edgeLayout.TargetPoint = edgeLayout2.TargetPoint;
                    }
                    else 
                    {
                        YPoint targetPointAbs = graph.GetTargetPointAbs(edgeFrom);
                        points.Add(targetPointAbs);
                    }
                    edgeFrom = this.GetNextSourceGroupEdge(edgeFrom.Target, edge);
                }
                // A point equal to the one before it, including a first point equal to the source
                // point, is not added.
                YPoint sourcePointAbs2 = graph.GetSourcePointAbs(edge);
                for (int k = 0; k < points.Count; k++) 
                {
                    YPoint yPoint = (YPoint) points[k];
                    if (!sourcePointAbs2.Equals(yPoint)) 
                    {
                        edgeLayout.AddPoint(yPoint.X, yPoint.Y);
                    }
                    sourcePointAbs2 = yPoint;
                }
            }
        }
        // Target-side pieces are walked backwards from the target toward the source, so points are
        // collected in reverse. They are then added from the end of the list, so they still run
        // from source to target.
        for (ListCell cell = this.targetGroups.FirstCell; cell != null; cell = cell.Succ()) 
        {
            EdgeGroup group = (EdgeGroup) cell.Info;
            for (ListCell cell2 = group.Edges.FirstCell; cell2 != null; cell2 = cell2.Succ()) 
            {
                Edge edge2 = (Edge) cell2.Info;
                IEdgeLayout edgeLayout3;
                if (!graph.Contains(edge2)) 
                {
                    graph.Unhide(edge2);
                    edgeLayout3 = graph.GetEdgeLayout(edge2);
                    edgeLayout3.ClearPoints();
                }
                else 
                {
                    edgeLayout3 = graph.GetEdgeLayout(edge2);
                }
                Edge edgeTo = group.GroupNode.GetEdgeTo(edge2.Target);
                points.Clear();
                while (edgeTo != null) 
                {
                    IEdgeLayout edgeLayout4 = graph.GetEdgeLayout(edgeTo);
                    if (edgeTo.Target == edge2.Target) 
                    {
                        edgeLayout3.TargetPoint = edgeLayout4.TargetPoint;
                    }
                    else 
                    {
                        YPoint targetPointAbs = graph.GetTargetPointAbs(edgeTo);
                        points.Add(targetPointAbs);
                    }
                    for (int j = edgeLayout4.PointCount() - 1; j >= 0; j--) 
                    {
                        points.Add(edgeLayout4.GetPoint(j));
                    }
                    if (edgeTo.Source == edge2.Source) 
                    {
                        edgeLayout3.SourcePoint = edgeLayout4.SourcePoint;
                    }
                    else 
                    {
                        YPoint sourcePointAbs = graph.GetSourcePointAbs(edgeTo);
                        points.Add(sourcePointAbs);
                    }
                    edgeTo = this.GetNextTargetGroupEdge(edgeTo.Source, edge2);
                }
                // The duplicate check starts from the last bend already present, such as the joint
                // at the topmost target node added by the source pass, or else from the source
                // point.
                YPoint yPoint = (edgeLayout3.PointCount() > 0)
                    ? edgeLayout3.GetPoint(edgeLayout3.PointCount() - 1)
                    : graph.GetSourcePointAbs(edge2);
                for (int k = points.Count - 1; k >= 0; k--) 
                {
                    YPoint yPoint2 = (YPoint) points[k];
                    if (!yPoint.Equals(yPoint2)) 
                    {
                        edgeLayout3.AddPoint(yPoint2.X, yPoint2.Y);
                    }
                    yPoint = yPoint2;
                }
            }
        }

        // Group nodes are removed only after every original has been rebuilt from the temporary
        // paths; the Contains test skips any node no longer in the graph.
        for (ListCell cell = this.sourceGroups.FirstCell; cell != null; cell = cell.Succ()) 
        {
            Node node = ((EdgeGroup) cell.Info).GroupNode;
            if (graph.Contains(node)) 
            {
                graph.RemoveNode(node);
            }
        }
        for (ListCell cell = this.targetGroups.FirstCell; cell != null; cell = cell.Succ()) 
        {
            Node node2 = ((EdgeGroup) cell.Info).GroupNode;
            if (graph.Contains(node2)) 
            {
                graph.RemoveNode(node2);
            }
        }
    }

    ///<summary>
    /// An upward segment is a vertically close segment between 2 points,
    /// where the first point lies below the second point.
    ///</summary>
    private static bool IsUpwardSegment(YPoint first, YPoint second) 
    {
        // Upward means y decreases from first to second along a nearly vertical segment.
        return IsVerticalSegment(first, second) && first.Y > second.Y;
    }

    ///<summary>
    /// A downward segment is a vertically close segment between 2 points,
    /// where the first point lies above the second point.
    ///</summary>
    private static bool IsDownwardSegment(YPoint first, YPoint second) 
    {
        // Downward means y increases from first to second along a nearly vertical segment.
        return IsVerticalSegment(first, second) && first.Y < second.Y;
    }

    ///<summary>
    /// A segment between 2 points is defined as vertically close, iff their
    /// x difference is smaller than their y difference and also than a
    /// threshold.
    ///</summary>
    private static bool IsVerticalSegment(YPoint first, YPoint second) 
    {
        // (0,0) to (0.3,5) is vertical, since dx 0.3 is below both dy 5 and the threshold. (0,0)
        // to (0.3,0.2) is not, because dx is not below dy.
        double absDistanceX = Math.Abs(first.X - second.X);
        double absDistanceY = Math.Abs(first.Y - second.Y);
        return (absDistanceX < absDistanceY && absDistanceX < CloseThreshold);
    }

    ///<summary>
    /// A segment between 2 points is defined as horizontally close, iff their
    /// y difference is smaller than their x difference and also than a
    /// threshold.
    ///</summary>
    private static bool IsHorizontalSegment(YPoint first, YPoint second) 
    {
        // (0,0) to (10,0.4) is horizontal. The two tests exclude each other, since each demands a
        // strict order between dx and dy.
        double absDistanceX = Math.Abs(first.X - second.X);
        double absDistanceY = Math.Abs(first.Y - second.Y);
        return (absDistanceX > absDistanceY && absDistanceY < CloseThreshold);
    }

    /// <summary>
    /// Corrects small bends of the edges that belong to edge groups.
    /// </summary>
    internal virtual void RouteGroupEdges(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, GridSnapper gridSnapper) 
    {
        // Visits every edge of the graph. Self-loops and edges within one layer are skipped, and
        // only edges with a source or target group whose routing style asks for it are corrected.
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) 
        {
            Edge edge = edgeCursor.Edge;
            IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
            if (!edge.SelfLoop && !IsSameLayerEdge(edge, layoutDataProvider) &&
                (edgeData.SourceGroup != null || edgeData.TargetGroup != null)) 
            {
                if (UsesBendCorrection(layoutDataProvider, edge)) 
                {
                    CorrectSmallBends(edge, graph, layoutDataProvider,
                        gridSnapper);
                }
            }
            edgeCursor.Next();
        }
    }

    private static bool IsSameLayerEdge(Edge edge, ILayoutDataProvider layoutDataProvider) 
    {
        // Compares the layer indices stored in the node data of both ends.
        return layoutDataProvider.GetNodeData(edge.Source).Layer ==
            layoutDataProvider.GetNodeData(edge.Target).Layer;
    }

    ///<summary>
    ///   Helper method that adds a bend to the path, iff the specified bend does not
    ///   equal the last bend.
    ///</summary>
    private static void AddPoint(YList pointList, YPoint point) 
    {
        // Blocks only an immediate repeat; a point equal to an earlier, non-last point is still
        // added.
        if (pointList.IsEmpty() || !pointList.Last.Equals(point)) 
        {
            pointList.Add(point);
        }
    }

    ///<summary>
    ///   Helper method that adds a bend to the path, iff the specified bend does not
    ///   equal the last bend.
    ///</summary>
    private static void AddPoint(YList pointList, double x, double y) 
    {
        // Same rule by coordinates. The null test covers an empty list, and a point is built only
        // when it will be added.
        YPoint point = (YPoint)pointList.Last;
        if (point == null || point.X != x || point.Y != y) 
        {
            pointList.Add(new YPoint(x, y));
        }
    }

    ///<summary>
    /// Corrects small bends in the path of the given edge.
    /// </summary>
    private static void CorrectSmallBends(Edge edge, LayoutGraph graph, ILayoutDataProvider layoutDataProvider, GridSnapper gridSnapper) 
    {
        // Paths with fewer than four points are returned unchanged, since the window below needs
        // point plus three more.
        YPoint[] array = graph.GetPath(edge).ToArray();
        if (array.Length < 4) {
            return;
        }
        // num is the size of a corner cut: the octilinear segment length projected onto one axis
        // and snapped up by gridSnapper. A length of 20 gives about 14.14 before snapping.
        double val = HierarchicLayoutCore.GetOctilinearSegmentLength(layoutDataProvider.
            GetEdgeData(edge));
        double num = gridSnapper.SnapUp(val / Sqrt2);
        YList pointList = new YList();
        // point is the last settled point of the new path. point2 and flag carry a replacement for
        // the next pass's first window point.
        YPoint point = array[0];
        YPoint point2 = null;
        bool flag = false;
        // Each pass looks at point and the window ypoint, ypoint2, ypoint3. A case that handles
        // the points sets flag2, otherwise point is copied and advanced; some cases also step i to
        // consume an extra point.
        for (int i = 1; i + 2 < array.Length; i++) 
        {
            YPoint ypoint = flag ? point2 : array[i];
            YPoint ypoint2 = array[i + 1];
            YPoint ypoint3 = array[i + 2];
            flag = false;
            bool flag2 = false;

            // Two nearly vertical segments in a row. Down then down copies point and advances as
            // usual, and down then up copies point but keeps it. Any other vertical pair neither
            // copies nor advances, so ypoint is dropped from the path.
            if (IsVerticalSegment(point, ypoint) && 
                IsVerticalSegment(ypoint, ypoint2)) 
            {
                if (IsDownwardSegment(point, ypoint) &&
                    IsDownwardSegment(ypoint, ypoint2)) 
                {
                    AddPoint(pointList, point);
                    point = ypoint;
                }
                else if (IsDownwardSegment(point, ypoint) && IsUpwardSegment(ypoint, ypoint2))
                {
                    AddPoint(pointList, point);
                }
                flag2 = true;
            }
            else if (IsHorizontalSegment(ypoint, ypoint2) && 
                IsHorizontalSegment(ypoint2, ypoint3)) 
            {
                // Two horizontal segments follow ypoint. ypoint is carried into the next pass in
                // place of array[i+1], so ypoint2 drops out and the run merges into one segment.
                point2 = ypoint;
                flag = true;
                flag2 = true;
            }
            else if (IsVerticalSegment(point, ypoint) && IsHorizontalSegment(ypoint, ypoint2)) 
            {
                // Vertical into horizontal, arriving downward: a small up-jog followed by a
                // downward segment is skipped by taking the point after it as ypoint3 and stepping
                // i.
                if (IsDownwardSegment(point, ypoint)) 
                {
                    YPoint ypoint4 = (i + 3 < array.Length) ? array[i+3] : null;
                    if (IsUpwardSegment(ypoint2, ypoint3) && ypoint4 != null &&
                        IsDownwardSegment(ypoint3, ypoint4)) 
                    {
                        ypoint3 = ypoint4;
                        i++;
                    }
                    // num3 is the shorter of the two vertical legs around the step, and num4 is
                    // the horizontal span of the step.
                    double num3 = Math.Min(Math.Abs(point.Y - ypoint.Y),
                        Math.Abs(ypoint2.Y - ypoint3.Y));
                    double num4 = Math.Abs(ypoint.X - ypoint2.X);
                    if (IsDownwardSegment(ypoint2, ypoint3)) 
                    {
                        // Enough room to cut both corners by num. Example: num 10, span 25, legs
                        // 15 pass since 25 ≥ 21 and 15 ≥ 11. AddDoubleBend adds four points, and
                        // the next pass starts from the point 10 below ypoint2.
                        if (num4 >= 2.0 * num + 1.0 && num3 >= num + 1.0) 
                        {
                            AddPoint(pointList, point);
                            point = AddDoubleBend(pointList, ypoint, ypoint2, num);
                            flag2 = true;
                            i++;
                        }
                        else 
                        {
                            // When half the span fits in the shorter leg, the step becomes one
                            // diagonal. For span 8 and legs 6, the path leaves ypoint 4 above it
                            // and resumes 4 below ypoint2, a 45-degree slant for a level step.
                            double num5 = num4 / 2.0;
                            if (num5 <= num3) 
                            {
                                AddPoint(pointList, point);
                                AddPoint(pointList, ypoint.X,
                                    ypoint.Y - num5);
                                point = new YPoint(ypoint2.X,
                                    ypoint2.Y + num5);
                                flag2 = true;
                                i++;
                            }
                            else if (num3 > 2.0 && num4 > 2.0)
                            {
                                // Last resort, when both legs and the span exceed 2: a smaller
                                // double bend with offset min(span/2 − 1, leg − 1) / 2. Span 10
                                // and legs 3 give min(4, 2) = 2, so the offset is 1.
                                double val2 = Math.Min(num4 / 2.0 - 1.0, num3 - 1.0);
                                AddPoint(pointList, point);
                                point = AddDoubleBend(pointList, ypoint, ypoint2, val2 / 2.0);
                                flag2 = true;
                                i++;
                            }
                        }
                    }
                }
                // If no step case applied, a single corner with a vertical leg of at least 2·num
                // and a horizontal leg of at least 3·num is cut by num on each side. With num 5,
                // the path goes to (ypoint.X, ypoint.Y ± 5) and then to ypoint moved 5 toward
                // ypoint2.
                if (!flag2 && Math.Abs(point.Y - ypoint.Y) >= 2.0 * num &&
                    Math.Abs(ypoint.X - ypoint2.X) >= 3.0 * num) 
                {
                    AddPoint(pointList, point);
                    if (point.Y < ypoint.Y) 
                    {
                        AddPoint(pointList, ypoint.X, ypoint.Y - num);
                    }
                    else 
                    {
                        AddPoint(pointList, ypoint.X, ypoint.Y + num);
                    }
                    if (ypoint.X < ypoint2.X) 
                    {
                        point = new YPoint(ypoint.X + num, ypoint.Y);
                    }
                    else 
                    {
                        point = new YPoint(ypoint.X - num, ypoint.Y);
                    }
                    AddPoint(pointList, point);
                    flag2 = true;
                }
            }
            else if (IsHorizontalSegment(point, ypoint) && IsVerticalSegment(ypoint, ypoint2) &&
                Math.Abs(point.X - ypoint.X) > 2.0 * num &&
                Math.Abs(ypoint.Y - ypoint2.Y) > 3.0 * num) 
            {
                // Horizontal into vertical, the mirrored corner cut. It needs more than 2·num
                // horizontally and more than 3·num vertically.
                AddPoint(pointList, point);
                if (point.X < ypoint.X) 
                {
                    AddPoint(pointList, ypoint.X - num, ypoint.Y);
                }
                else 
                {
                    AddPoint(pointList, ypoint.X + num, ypoint.Y);
                }
                if (ypoint.Y < ypoint2.Y) 
                {
                    point = new YPoint(ypoint.X, ypoint.Y + num);
                }
                else 
                {
                    point = new YPoint(ypoint.X, ypoint.Y - num);
                }
                AddPoint(pointList, point);
                flag2 = true;
            }

            // Default: copy point and move on to ypoint.
            if (!flag2) 
            {
                AddPoint(pointList, point);
                point = ypoint;
            }
            // Near the end the remaining points are flushed. Because i may have jumped inside the
            // pass, array[i+2] is added only if it exists.
            if (i + 3 >= array.Length) 
            {
                AddPoint(pointList, point);
                AddPoint(pointList, array[i+1]);
                if (i + 2 < array.Length) 
                {
                    AddPoint(pointList, array[i + 2]);
                }
            }
        }
        // The rebuilt list replaces the whole path, including its first and last point.
        graph.SetPath(edge, pointList);
    }

    ///<summary>
    /// Helper method for CorrectSmallBends. 
    /// </summary>
    private static YPoint AddDoubleBend(YList pointList, YPoint first, YPoint second, double offset) 
    {
        // Cuts both corners of a downward step by offset. It adds a point offset above first, then
        // points offset inward from first and from second along the level segment. The point
        // offset below second is returned as the caller's next settled point.
        AddPoint(pointList, first.X, first.Y - offset);
        if (first.X < second.X) 
        {
            AddPoint(pointList, first.X + offset, first.Y);
            AddPoint(pointList, second.X - offset, second.Y);
        } 
        else 
        {
            AddPoint(pointList, first.X - offset, first.Y);
            AddPoint(pointList, second.X + offset, second.Y);
        }
        YPoint ypoint = new YPoint(second.X, second.Y + offset);
        AddPoint(pointList, ypoint);
        return ypoint;
    }

    ///<summary>
    /// Helper method that gets the next edge in the edge group to the edge's target node.
    /// </summary>
    private Edge GetNextSourceGroupEdge(Node node, Edge edge)
    {
        // Stops once the original target is reached, or at a node that is not a source group node,
        // which ends the source pass at the first target group node.
        if (node == edge.Target)
        {
            return null;
        }
        EdgeGroup group = (EdgeGroup)this.sourceGroupsByNode[node];
        if (group == null)
        {
            return null;
        }
        // The edge's own entry in ConnectorMap comes first: a dummy edge to the target or a
        // connector to a target group node. Otherwise the chain connector to the next source group
        // node is followed.
        Edge next = (Edge)group.ConnectorMap[edge];
        if (next == null)
        {
            next = group.IncomingConnector;
        }
        return next;
    }
    
    ///<summary>
    /// Helper method that gets the next edge in the edge group towards the edge's source node.
    /// </summary>
    private Edge GetNextTargetGroupEdge(Node node, Edge edge)
    {
        // Walks from the target toward the source. It stops at the original source or at a node
        // that is not a target group node.
        if (node == edge.Source)
        {
            return null;
        }
        EdgeGroup group = (EdgeGroup)this.targetGroupsByNode[node];
        if (group == null)
        {
            return null;
        }
        // The edge's own entry comes first: a helper edge from the source or a connector from a
        // source group node. Otherwise the chain connector from the parent target node is
        // followed.
        Edge next = (Edge)group.ConnectorMap[edge];
        if (next == null)
        {
            next = group.OutgoingConnector;
        }
        // A step whose edge starts at a source group node is not taken, because the source pass
        // already added that part of the path.
        if (next != null && this.sourceGroupsByNode.ContainsKey(next.Source))
        {
            return null;
        }
        return next;
    }

    public virtual void ClearState() 
    {
        // Drops everything InsertGroupLayers built. Afterwards GetMappedEdges returns null, and
        // RestoreGroupEdges needs a new InsertGroupLayers run first.
        sourceGroupsByNode = null;
        targetGroupsByNode = null;
        sourceGroups = null;
        targetGroups = null;
        representedEdges = null;
    }

    /// <summary>
    /// Describes one group id at one group node in one inserted layer. Descriptors of the same id
    /// in successive layers are chained through Parent and Child, and the connector fields hold the
    /// edges between their nodes.
    /// </summary>
    internal sealed class EdgeGroup
    {
        /// <summary>
        /// Group id from the edge data, also used as the key in the per-layer and open-group
        /// dictionaries.
        /// </summary>
        public object Group;

        // the original edges being grouped
        public YList Edges;

        // the original edges that still wait for their connection to a target group node
        public IList<object> PendingEdges;

        // the set of the pending edges
        public IObjectSet PendingEdgeSet;

        // the dummy node that represents the edge group as a graph construct
        public Node GroupNode;

        // the connector edge to the succeeding group node
        public Edge IncomingConnector;

        // the connector edge from the preceding group node
        public Edge OutgoingConnector;

        // the edge group node descriptor preceeding this edge group node descriptor
        public EdgeGroup Parent;

        // the edge group node descriptor succeeding this edge group node descriptor
        public EdgeGroup Child;

        // maps the original edges to the dummy edges
        public IDictionary<object, object> ConnectorMap;

        /// <summary>
        /// Every collection starts empty and non-null. Only source-group chaining later sets
        /// PendingEdges and PendingEdgeSet to null, on a descriptor that has handed its pending
        /// edges on.
        /// </summary>
        public EdgeGroup(object group) 
        {
            Edges = new YList();
            PendingEdges = new ObjectArrayList();
            PendingEdgeSet = new HashSet();
            ConnectorMap = new HashMap();
            Group = group;
        }
    }
}
