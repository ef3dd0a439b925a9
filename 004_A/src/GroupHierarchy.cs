/*
 * Drives group handling around one HierarchyRoot built at construction. Almost every operation
 * returns at once unless that root reports a layout is needed; otherwise it delegates to the root
 * or walks the layers itself. RouteEdgesThroughProxies moves edge ends from group nodes to proxy
 * nodes inside the group. ResolveProxyEdges and AssignPortConstraintsToProxies move east and west
 * ends on to the group's begin and end border nodes. RerouteGroupEdges re-attaches edges to the
 * group nodes, clipped at the group bounds. Fields such as proxySides, the proxy maps,
 * edgeEndpointProxies and connectorLayers carry results from one step to a later one.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

internal partial class GroupHierarchy
{
    /// <summary>
    /// Tolerance used by IsDiagonal and by the segment-rectangle intersection in GetBorderPoint.
    /// </summary>
    private const double Epsilon = 0.001;

    /// <summary>
    /// Edges between two proxies of one group that share the same east or west constraint.
    /// CollectHiddenProxyEdges hides and lists them; ResolveProxyEdges unhides each one and turns
    /// it into a self-loop on a border node.
    /// </summary>
    internal readonly EdgeList hiddenProxyEdges;

    internal LayoutGraph layoutGraph;

    internal ILayoutDataProvider layoutDataProvider;

    /// <summary>
    /// Null when no swimlane data was supplied; HasSwimlaneData and the left and right swimlane
    /// lookups depend on it.
    /// </summary>
    internal IDataProvider swimlaneDataProvider;

    /// <summary>
    /// Created only by HideGroupNodes when grouping is off. UnhideGroupNodes uses the same
    /// instance, so in that mode it must run after HideGroupNodes.
    /// </summary>
    internal HideGroupsStage hideGroupsStage;

    /// <summary>
    /// The graph's own group-membership provider at construction, or null. It is swapped for a
    /// GroupMembershipProvider and put back by ReleaseHierarchy.
    /// </summary>
    internal IDataProvider originalGroupProvider;

    /// <summary>
    /// Edge ends moved onto border nodes by ResolveProxyEdges, kept in the order they were moved.
    /// The list is cleared at the start of each ResolveProxyEdges and replayed by
    /// RestoreProxyEdges.
    /// </summary>
    private YList edgeEndpointProxies;

    /// <summary>
    /// Set only while group nodes are hidden with grouping on; UnhideGroupNodes unhides through it
    /// and then clears it.
    /// </summary>
    private LayoutGraphHider groupHider;

    /// <summary>
    /// Hierarchy root. Its IsLayoutNeeded answer decides IsGroupingEnabled, and ReleaseHierarchy
    /// sets it to null.
    /// </summary>
    private HierarchyRoot root;

    /// <summary>
    /// Kept non-negative by SetMinimumDistance.
    /// </summary>
    private double minimumDistance;

    /// <summary>
    /// Maps an edge to the proxy whose source end AssignPortConstraintsToProxies moved onto a
    /// border node. RestoreEdgeEndpoints reads it to move the end back, and targetProxyMap does the
    /// same for target ends.
    /// </summary>
    private readonly IEdgeMap sourceProxyMap;

    private readonly IEdgeMap targetProxyMap;

    /// <summary>
    /// Cache from group node to a two-entry array: the descriptors with the lowest and the highest
    /// computed lane index among its members. Either entry is null when no member has a lane.
    /// ComputeSwimlaneRange fills it lazily, and it is handed to root.SortLayer.
    /// </summary>
    private readonly IDictionary<object, object> swimlaneRanges;

    /// <summary>
    /// Layers inserted by InsertConnectorLayers. It is null until ResolveGroupConnectors creates
    /// any, and null again after RemoveConnectorLayers.
    /// </summary>
    private IList<object> connectorLayers;

    private bool keepGroupOrder = true;

    /// <summary>
    /// Set when RouteEdgesThroughProxies creates a content proxy or meets a content edge. Without
    /// it, and without forcing, ResolveGroupConnectors does nothing.
    /// </summary>
    private bool hasContentEdges;

    /// <summary>
    /// Bounding boxes of all visible nodes, taken by ProcessAlternativeBounds before it changes
    /// any; RestoreBounds puts them back.
    /// </summary>
    private INodeMap originalBounds;

    /// <summary>
    /// Null unless BuildAlternativeEdgeMap found an alternative group bounds provider;
    /// IsAlternativeEdge reads it.
    /// </summary>
    private IEdgeMap alternativeEdges;

    /// <summary>
    /// Null unless CollectAlternativePathEdges found an alternative path provider.
    /// </summary>
    private EdgeList alternativePathEdges;

    /// <summary>
    /// Side code per proxy, set in RouteEdgesThroughProxies. It is 0 for a proxy on the group's
    /// first layer, 1 on its last layer, 2 on the opposite node's layer, and -1 when the proxy is
    /// placed in the middle of two overlapping group ranges. The connector, rerouting and
    /// uniform-port code read it back.
    /// </summary>
    private INodeMap proxySides;

    /// <summary>
    /// Created with seed 0; it supplies the keys SortLayerNodes sorts by when no order is given.
    /// </summary>
    private LcgRandom random;

    /// <summary>
    /// Per-node ordering data passed to root.AssignLayerPositions; set through SetLayerDataProvider
    /// and null until then.
    /// </summary>
    internal IDataProvider layerOrderProvider;

    /// <summary>
    /// The root and all maps are built once here, so the grouping state is fixed for the object's
    /// life. The membership provider is installed only when the graph already had a group provider.
    /// As a result, ReleaseHierarchy never registers a provider the graph did not have.
    /// </summary>
    internal GroupHierarchy(LayoutGraph graph, ILayoutDataProvider dataProvider, IDataProvider swimlaneProvider)
    {
        hiddenProxyEdges = new EdgeList();
        edgeEndpointProxies = new YList();
        random = new LcgRandom(0L);
        layoutGraph = graph;
        layoutDataProvider = dataProvider;
        swimlaneDataProvider = swimlaneProvider;
        root = new HierarchyRoot(this, graph, dataProvider);
        swimlaneRanges = new HashMap();
        sourceProxyMap = Maps.CreateHashedEdgeMap();
        targetProxyMap = Maps.CreateHashedEdgeMap();
        originalBounds = Maps.CreateHashedNodeMap();
        proxySides = Maps.CreateHashedNodeMap();
        originalGroupProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
        if (originalGroupProvider != null)
        {
            IDataProvider membershipProvider = new GroupMembershipProvider(this);
            graph.AddDataProvider(GroupingKeys.GroupDpKey, membershipProvider);
        }
    }

    internal virtual bool HasSwimlaneData()
    {
        return swimlaneDataProvider != null;
    }

    /// <summary>
    /// Without grouping, a fresh HideGroupsStage hides the group nodes. With grouping, each
    /// registered group whose node is still in a graph is hidden through a new LayoutGraphHider, so
    /// UnhideGroupNodes can bring all of them back at once.
    /// </summary>
    public virtual void HideGroupNodes()
    {
        if (!IsGroupingEnabled())
        {
            hideGroupsStage = new HideGroupsStage(null);
            hideGroupsStage.HideGroupNodes(layoutGraph);
            return;
        }
        groupHider = new LayoutGraphHider(layoutGraph);
        for (int i = 0; i < root.ItemRegistry.Count; i++)
        {
            GroupNodeInfo groupInfo = (GroupNodeInfo)root.ItemRegistry[i];
            // Skips entries without a group node, and group nodes that are already out of the
            // graph.
            if (groupInfo.GroupNode != null && groupInfo.GroupNode.Graph != null)
            {
                groupHider.Hide(groupInfo.GroupNode);
            }
        }
    }

    /// <summary>
    /// Without grouping, HideGroupNodes must have run first, since it is the only place
    /// hideGroupsStage is set. With grouping, a second call does nothing, because the hider is
    /// cleared after use.
    /// </summary>
    public virtual void UnhideGroupNodes()
    {
        if (!IsGroupingEnabled())
        {
            hideGroupsStage.UnhideGroupNodes(layoutGraph);
            return;
        }
        if (groupHider != null)
        {
            groupHider.UnhideAll();
            groupHider = null;
        }
    }

    internal virtual void UpdateLayers(ILayers layers)
    {
        UpdateLayersFiltered(layers, null);
    }

    /// <summary>
    /// The filter map, when given, is passed through to root.AssignLayers; MarkGroupLayerNodes
    /// passes its incremental marks here.
    /// </summary>
    internal virtual void UpdateLayersFiltered(ILayers layers, INodeMap filter)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.AssignLayers(layers, filter);
    }

    internal virtual void ApplyLayoutSettings(BusStructureSupport busSupport)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.AssignBendLayers(layoutDataProvider, busSupport);
    }

    internal virtual void PrepareLayers(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.MoveBendsToNeighbor(layoutDataProvider);
    }

    internal virtual void UpdateGroupLayers(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.UpdateLayerSpans(layers, layoutDataProvider, root);
    }

    internal virtual void ComputeLayerRanges(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.RebuildLayerLists(layers, layoutDataProvider);
    }

    /// <summary>
    /// Builds each group's Bounds from its begin and end border nodes in ordinary layers. A begin
    /// node adds its left x and an end node its right x, both at the node's y. Begin nodes on the
    /// group's top or bottom border layer also add a point TopSpace above or BottomSpace below.
    /// Bounds is only grown here; a null value starts a new rectangle. Example: a begin node at x
    /// 10, y 50 and an end node at x 100, width 5, y 80 give x 10 to 105 and y 50 to 80, before the
    /// border spaces are added.
    /// </summary>
    internal virtual void UpdateGroupNodeBounds(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            if (layer.Type != LayerType.SourceGroupNodes && layer.Type != LayerType.TargetGroupNodes)
            {
                for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
                {
                    Node node = (Node)cell.Info;
                    INodeData nodeData = layoutDataProvider.GetNodeData(node);
                    if (nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd)
                    {
                        double x = layoutGraph.GetX(node);
                        if (nodeData.Type == NodeDataType.GroupEnd)
                        {
                            x += layoutGraph.GetWidth(node);
                        }
                        GroupNodeInfo groupInfo = GetGroupInfo(nodeData.GroupNode);
                        if (groupInfo.Bounds == null)
                        {
                            groupInfo.Bounds = new Rectangle2D(x, layoutGraph.GetY(node), 0.0, 0.0);
                        }
                        else
                        {
                            groupInfo.Bounds.Add(x, layoutGraph.GetY(node));
                        }
                        if (nodeData.Type == NodeDataType.GroupBegin && groupInfo.TopBorderLayer == layer)
                        {
                            groupInfo.Bounds.Add(x, layoutGraph.GetY(node) - groupInfo.TopSpace);
                        }
                        if (nodeData.Type == NodeDataType.GroupBegin && groupInfo.BottomBorderLayer == layer)
                        {
                            groupInfo.Bounds.Add(x, layoutGraph.GetY(node) + groupInfo.BottomSpace);
                        }
                    }
                }
            }
        }
        IToggleable iterator = root.ItemRegistry.GetIterator();
        while (iterator.IsEnabled())
        {
            GroupNodeInfo groupInfo = (GroupNodeInfo)iterator.GetValue();
            if (groupInfo != root)
            {
                // Each group other than the root is written back to its node, and a group with
                // zero width or height still gets at least 1 by 1. This step needs Bounds to have
                // been set for every such group by the loop above.
                layoutGraph.SetSize(groupInfo.GroupNode, Math.Max(1.0, groupInfo.Bounds.Width), Math.Max(1.0, groupInfo.Bounds.Height));
                layoutGraph.SetLocation(groupInfo.GroupNode, groupInfo.Bounds.X, groupInfo.Bounds.Y);
            }
        }
    }

    /// <summary>
    /// Runs only when both grouping and swimlane data are present. RootCollector yields the
    /// top-level ancestor of every member, with repeats, so the visited set makes each top-level
    /// group processed once; RelocateSwimlaneNodes then handles it and its nested groups.
    /// </summary>
    internal virtual void ArrangeGroupNodes(ILayers layers)
    {
        if (IsGroupingEnabled() && HasSwimlaneData())
        {
            IList<object> topLevelNodes = new NodeList();
            VisitItems(root, new RootCollector(this, topLevelNodes));
            IObjectSet visited = new HashSet();
            IToggleable iterator = CollectionExtensions.AsIterator(topLevelNodes);
            while (iterator.IsEnabled())
            {
                Node node = (Node)iterator.GetValue();
                if (!visited.Contains(node))
                {
                    visited.TryAdd(node);
                    if (IsGroupNode(node))
                    {
                        RelocateSwimlaneNodes(node, layers);
                    }
                }
            }
            // Layers emptied by the moves are removed last. The scan runs from the highest index,
            // so a removal never shifts an index still to be checked.
            int index = layers.Size();
            while (index-- > 0)
            {
                if (layers.GetLayer(index).List.IsEmpty())
                {
                    layers.Remove(index);
                }
            }
        }
    }

    /// <summary>
    /// Separates a group's content from nodes of other lanes that fall inside the lanes the group
    /// spans. The group's members are gathered layer by layer and the outsiders in range are found.
    /// The members are then moved into fresh layers at a computed index, with the outermost groups
    /// of outsiders moved into new layers above or below that block. Emptied layers stay in place
    /// here, so layer indices remain valid until ArrangeGroupNodes deletes them. Child groups are
    /// handled afterwards by recursion.
    /// </summary>
    private void RelocateSwimlaneNodes(Node groupNode, ILayers layers)
    {
        GroupNodeInfo groupInfo = GetGroupInfo(groupNode);
        if (groupInfo == null)
        {
            return;
        }
        Node parentGroup = GetParentGroup(groupNode);
        SwimlaneDescriptor swimlane = GetLeftSwimlane(groupNode);
        // Lane indices default to 0 when the group has no lane on that side.
        int leftLane = ((swimlane == null) ? 0 : swimlane.ComputedLaneIndex);
        swimlane = GetRightSwimlane(groupNode);
        int rightLane = ((swimlane == null) ? 0 : swimlane.ComputedLaneIndex);
        int lastLayer = groupInfo.LastLayer.Index;
        int firstLayer = groupInfo.FirstLayer.Index;
        // One list per layer of the group's span, with index 0 being firstLayer; it collects the
        // members found in those layers.
        YList[] groupLayers = new YList[lastLayer - firstLayer + 1];
        // minLayer and maxLayer span the layers of all foreign groups found, and they size the
        // arrays of new layers built later.
        int minLayer = int.MaxValue;
        int maxLayer = int.MinValue;
        bool hasForeignGroups = false;
        IList<object> foreignNodes = new NodeList();
        IObjectSet foreignNodeSet = new HashSet();
        IList<object> foreignGroups = new NodeList();
        IObjectSet foreignGroupSet = new HashSet();
        for (int layerIndex = firstLayer; layerIndex < lastLayer + 1; layerIndex++)
        {
            groupLayers[layerIndex - firstLayer] = new YList();
            INodeCursor nodes = layers.GetLayer(layerIndex).List.Nodes();
            while (nodes.Ok)
            {
                Node node = nodes.Node;
                swimlane = layoutDataProvider.GetNodeData(node).SwimLaneDescriptor;
                if (IsDescendantOf(node, groupNode))
                {
                    groupLayers[layerIndex - firstLayer].Add(node);
                }
                else if (swimlane != null)
                {
                    int lane = swimlane.ComputedLaneIndex;
                    bool insideLanes = false;
                    // A lane strictly between the group's outer lanes is always inside. A node in
                    // one of the outer lanes counts only when the group spans more than one lane
                    // and the node's own parent group reaches inward from that lane. Example: for
                    // a group on lanes 1 to 4, a node in lane 2 is inside, a node in lane 1 whose
                    // parent spans lanes 1 to 3 is inside, and a node in lane 1 without a parent
                    // is not.
                    if (leftLane < lane && rightLane > lane)
                    {
                        insideLanes = true;
                    }
                    else if (leftLane != rightLane)
                    {
                        Node nodeParent = GetParentGroup(node);
                        if (nodeParent != null)
                        {
                            if (leftLane == lane)
                            {
                                SwimlaneDescriptor rightOfParent = GetRightSwimlane(nodeParent);
                                insideLanes |= rightOfParent != null && rightOfParent.ComputedLaneIndex > leftLane;
                            }
                            if (rightLane == lane)
                            {
                                SwimlaneDescriptor leftOfParent = GetLeftSwimlane(nodeParent);
                                insideLanes |= leftOfParent != null && leftOfParent.ComputedLaneIndex < rightLane;
                            }
                        }
                    }
                    if (insideLanes && !foreignNodeSet.Contains(node))
                    {
                        foreignNodes.Add(node);
                        foreignNodeSet.TryAdd(node);
                        Node foreignGroup = GetParentGroup(node);
                        // An outsider's group is tracked unless it is this group's own parent, and
                        // its layer span widens minLayer and maxLayer.
                        if (foreignGroup != null && foreignGroup != parentGroup && !foreignGroupSet.Contains(foreignGroup))
                        {
                            foreignGroups.Add(foreignGroup);
                            foreignGroupSet.TryAdd(foreignGroup);
                            GroupNodeInfo foreignInfo = GetGroupInfo(foreignGroup);
                            if (foreignInfo != null)
                            {
                                if (minLayer > foreignInfo.FirstLayer.Index)
                                {
                                    minLayer = foreignInfo.FirstLayer.Index;
                                    hasForeignGroups = true;
                                }
                                if (maxLayer < foreignInfo.LastLayer.Index)
                                {
                                    maxLayer = foreignInfo.LastLayer.Index;
                                    hasForeignGroups = true;
                                }
                            }
                        }
                    }
                }
                nodes.Next();
            }
        }
        // Outsiders without a parent group, or with the same parent as this group, decide where
        // the block goes. Those with at least as many edges into the block's members as out of
        // them are upper and raise maxUpperLayer; the rest are lower and lower minLowerLayer.
        if (!CollectionExtensions.IsEmptyCollection(foreignNodes))
        {
            bool hasUpper = false;
            bool hasLower = false;
            int maxUpperLayer = int.MinValue;
            int minLowerLayer = int.MaxValue;
            IObjectSet groupContent = new HashSet();
            for (int i = 0; i < groupLayers.Length; i++)
            {
                CollectionExtensions.TryAddRange(groupContent, groupLayers[i]);
            }
            IToggleable nodeIterator = CollectionExtensions.AsIterator(foreignNodes);
            while (nodeIterator.IsEnabled())
            {
                Node node = (Node)nodeIterator.GetValue();
                Node nodeParent = GetParentGroup(node);
                if (nodeParent == null || nodeParent == parentGroup)
                {
                    int layer = layoutDataProvider.GetNodeData(node).Layer;
                    if (HasMoreOutgoing(groupContent, node))
                    {
                        hasUpper = true;
                        if (maxUpperLayer < layer)
                        {
                            maxUpperLayer = layer;
                        }
                    }
                    else
                    {
                        hasLower = true;
                        if (minLowerLayer > layer)
                        {
                            minLowerLayer = layer;
                        }
                    }
                }
            }
            // Without foreign groups, a single new layer above and a single one below are
            // prepared.
            int layerCount = (hasForeignGroups ? (maxLayer - minLayer + 1) : 1);
            YList[] upperLayers = new YList[layerCount];
            YList[] lowerLayers = new YList[layerCount];
            for (int i = 0; i < layerCount; i++)
            {
                upperLayers[i] = new YList();
                lowerLayers[i] = new YList();
            }
            IToggleable groupIterator = CollectionExtensions.AsIterator(foreignGroups);
            while (groupIterator.IsEnabled())
            {
                Node foreignGroup = (Node)groupIterator.GetValue();
                // Only the outermost foreign groups are moved, since MoveGroupContent already
                // descends into nested ones. A group goes to the upper layers when its members
                // have at least as many out-edges to non-members (targets from their own layer
                // down to lastLayer) as in-edges from non-members (sources from firstLayer to
                // their own layer).
                if (!HasAncestorIn(foreignGroup, foreignGroupSet))
                {
                    if (HasMoreOutgoingInRange(GetNodesInGroup(foreignGroup), firstLayer, lastLayer))
                    {
                        MoveGroupContent(foreignGroup, layers, upperLayers, minLayer);
                    }
                    else
                    {
                        MoveGroupContent(foreignGroup, layers, lowerLayers, minLayer);
                    }
                }
            }
            int insertIndex;
            // Example: upper outsiders ending at layer 3 and lower ones starting at layer 6 give
            // the odd sum 9, so the block starts at layer 5. With only upper outsiders the block
            // goes right below them. With only lower ones it goes at their first layer, which
            // pushes them down.
            if (hasUpper && hasLower)
            {
                int sum = maxUpperLayer + minLowerLayer;
                insertIndex = ((sum % 2 == 0) ? (sum / 2) : (sum / 2 + 1));
            }
            else if (hasUpper)
            {
                insertIndex = maxUpperLayer + 1;
            }
            else if (hasLower)
            {
                insertIndex = minLowerLayer;
            }
            else
            {
                insertIndex = firstLayer;
            }
            int nextIndex;
            // The block is moved only when such outsiders exist. Members are removed from their
            // layers and re-added to new normal layers from insertIndex on, one per non-empty
            // group layer, and nextIndex ends right after the block. Otherwise the block stays
            // where it is, and nextIndex is the layer after lastLayer.
            if (hasUpper || hasLower)
            {
                for (int i = 0; i < groupLayers.Length; i++)
                {
                    if (!groupLayers[i].IsEmpty())
                    {
                        ILayer layer = layers.GetLayer(firstLayer + i);
                        ICursor cursor = groupLayers[i].Cursor();
                        while (cursor.Ok)
                        {
                            layer.Remove((Node)cursor.Current);
                            cursor.Next();
                        }
                    }
                }
                nextIndex = 0;
                for (int i = 0; i < groupLayers.Length; i++)
                {
                    if (!groupLayers[i].IsEmpty())
                    {
                        ILayer layer = layers.Insert(LayerType.Normal, insertIndex + nextIndex);
                        ICursor cursor = groupLayers[i].Cursor();
                        while (cursor.Ok)
                        {
                            layer.Add((Node)cursor.Current);
                            cursor.Next();
                        }
                        nextIndex++;
                    }
                }
                nextIndex += insertIndex;
            }
            else
            {
                nextIndex = lastLayer + 1;
            }
            // Lower foreign content is inserted first, after the block. Inserting the upper layers
            // at insertIndex afterwards then pushes both the block and the lower layers down,
            // keeping their relative order.
            for (int i = 0; i < layerCount; i++)
            {
                ILayer layer = layers.Insert(LayerType.Normal, nextIndex + i);
                ICursor cursor = lowerLayers[i].Cursor();
                while (cursor.Ok)
                {
                    layer.Add((Node)cursor.Current);
                    cursor.Next();
                }
            }
            for (int i = 0; i < layerCount; i++)
            {
                ILayer layer = layers.Insert(LayerType.Normal, insertIndex + i);
                ICursor cursor = upperLayers[i].Cursor();
                while (cursor.Ok)
                {
                    layer.Add((Node)cursor.Current);
                    cursor.Next();
                }
            }
            // Layer assignments are refreshed before recursing, because the child groups read
            // their FirstLayer and LastLayer.
            UpdateLayers(layers);
        }
        INodeCursor children = GetChildNodes(groupNode).Nodes();
        while (children.Ok)
        {
            if (IsGroupNode(children.Node))
            {
                RelocateSwimlaneNodes(children.Node, layers);
            }
            children.Next();
        }
    }

    /// <summary>
    /// Counts the node's in-edges from block members on the same or an earlier layer, and its
    /// out-edges to block members on the same or a later layer; a tie counts as outgoing. Example:
    /// one such in-edge and one such out-edge give true.
    /// </summary>
    private bool HasMoreOutgoing(IObjectSet groupContent, Node node)
    {
        int incoming = 0;
        int outgoing = 0;
        int layer = layoutDataProvider.GetNodeData(node).Layer;
        IEdgeCursor inEdges = node.GetInEdgeCursor(null);
        while (inEdges.Ok)
        {
            Node source = inEdges.Edge.Source;
            if (groupContent.Contains(source) && layoutDataProvider.GetNodeData(source).Layer <= layer)
            {
                incoming++;
            }
            inEdges.Next();
        }
        IEdgeCursor outEdges = node.GetOutEdgeCursor(null);
        while (outEdges.Ok)
        {
            Node target = outEdges.Edge.Target;
            if (groupContent.Contains(target) && layoutDataProvider.GetNodeData(target).Layer >= layer)
            {
                outgoing++;
            }
            outEdges.Next();
        }
        return incoming <= outgoing;
    }

    /// <summary>
    /// The same count over a whole group. Edges between members are ignored. In-edges count when
    /// the source lies between minLayer and the member's layer, and out-edges when the target lies
    /// between the member's layer and maxLayer, bounds included. A group with no counted edges
    /// returns true.
    /// </summary>
    private bool HasMoreOutgoingInRange(NodeList groupNodes, int minLayer, int maxLayer)
    {
        int incoming = 0;
        int outgoing = 0;
        IObjectSet members = new HashSet(groupNodes);
        INodeCursor nodes = groupNodes.Nodes();
        while (nodes.Ok)
        {
            int layer = layoutDataProvider.GetNodeData(nodes.Node).Layer;
            IEdgeCursor inEdges = nodes.Node.GetInEdgeCursor(null);
            while (inEdges.Ok)
            {
                Node source = inEdges.Edge.Source;
                if (!members.Contains(source))
                {
                    int sourceLayer = layoutDataProvider.GetNodeData(source).Layer;
                    if (sourceLayer >= minLayer && sourceLayer <= layer)
                    {
                        incoming++;
                    }
                }
                inEdges.Next();
            }
            IEdgeCursor outEdges = nodes.Node.GetOutEdgeCursor(null);
            while (outEdges.Ok)
            {
                Node target = outEdges.Edge.Target;
                if (!members.Contains(target))
                {
                    int targetLayer = layoutDataProvider.GetNodeData(target).Layer;
                    if (targetLayer <= maxLayer && targetLayer >= layer)
                    {
                        outgoing++;
                    }
                }
                outEdges.Next();
            }
            nodes.Next();
        }
        return incoming <= outgoing;
    }

    /// <summary>
    /// Moves every non-group descendant of the group out of its current layer into targetLayers, at
    /// index layer minus layerOffset; nested groups are descended into, not moved themselves. Each
    /// descendant's layer must fall within the span of the arrays counted from layerOffset.
    /// </summary>
    private void MoveGroupContent(Node groupNode, ILayers layers, YList[] targetLayers, int layerOffset)
    {
        INodeCursor nodes = GetChildNodes(groupNode).Nodes();
        while (nodes.Ok)
        {
            Node node = nodes.Node;
            if (IsGroupNode(node))
            {
                MoveGroupContent(node, layers, targetLayers, layerOffset);
            }
            else
            {
                int layer = layoutDataProvider.GetNodeData(node).Layer;
                layers.GetLayer(layer).Remove(node);
                targetLayers[layer - layerOffset].Add(node);
            }
            nodes.Next();
        }
    }

    /// <summary>
    /// True when some strict ancestor group, not the node itself, is in the set.
    /// </summary>
    private bool HasAncestorIn(Node node, IObjectSet groups)
    {
        Node ancestor = GetParentGroup(node);
        while (ancestor != null)
        {
            if (groups.Contains(ancestor))
            {
                return true;
            }
            ancestor = GetParentGroup(ancestor);
        }
        return false;
    }

    /// <summary>
    /// Null without swimlane data, or when no member of the group has a lane.
    /// </summary>
    internal virtual SwimlaneDescriptor GetLeftSwimlane(Node node)
    {
        if (HasSwimlaneData())
        {
            ComputeSwimlaneRange(node);
            return ((SwimlaneDescriptor[])swimlaneRanges[node])[0];
        }
        return null;
    }

    internal virtual SwimlaneDescriptor GetRightSwimlane(Node node)
    {
        if (HasSwimlaneData())
        {
            ComputeSwimlaneRange(node);
            return ((SwimlaneDescriptor[])swimlaneRanges[node])[1];
        }
        return null;
    }

    /// <summary>
    /// Lists every group reachable from the top level so that each group comes before all groups
    /// containing it. A group is prepended when popped, and its children are only queued at that
    /// point. Non-group nodes are dropped. ProcessAlternativeBounds relies on this order to size
    /// inner groups before outer ones. Returns null when grouping is off, since GetChildNodes(null)
    /// then returns null.
    /// </summary>
    private NodeList GetGroupNodesBottomUp()
    {
        NodeList topLevel = GetChildNodes(null);
        if (topLevel == null)
        {
            return null;
        }
        NodeList result = new NodeList();
        NodeList pending = new NodeList(topLevel);
        while (!pending.IsEmpty())
        {
            Node node = pending.PopNode();
            if (IsGroupNode(node))
            {
                result.AddFirst(node);
                pending.AddAll(GetChildNodes(node));
            }
        }
        return result;
    }

    /// <summary>
    /// A descriptor in the node's layout data wins; otherwise the swimlane provider is asked, so
    /// this needs swimlane data. A provider value of another type counts as no lane.
    /// </summary>
    private SwimlaneDescriptor GetSwimlane(Node node)
    {
        SwimlaneDescriptor swimlane = layoutDataProvider.GetNodeData(node).SwimLaneDescriptor;
        if (swimlane == null)
        {
            object value = swimlaneDataProvider.Get(node);
            if (value is SwimlaneDescriptor)
            {
                swimlane = (SwimlaneDescriptor)value;
            }
        }
        return swimlane;
    }

    /// <summary>
    /// Memoized post-order pass: child groups are computed first and their extremes merged in,
    /// while plain members contribute their own lane. Example: members in lanes 2 and 5 plus a
    /// child group spanning lanes 1 to 3 give the range lanes 1 to 5.
    /// </summary>
    private void ComputeSwimlaneRange(Node groupNode)
    {
        if (swimlaneRanges.ContainsKey(groupNode))
        {
            return;
        }
        SwimlaneDescriptor[] range = new SwimlaneDescriptor[2];
        INodeCursor nodes = GetChildNodes(groupNode).Nodes();
        while (nodes.Ok)
        {
            SwimlaneDescriptor swimlane;
            if (IsGroupNode(nodes.Node))
            {
                ComputeSwimlaneRange(nodes.Node);
                SwimlaneDescriptor[] childRange = (SwimlaneDescriptor[])swimlaneRanges[nodes.Node];
                if (childRange[0] != null && (range[0] == null || range[0].ComputedLaneIndex > childRange[0].ComputedLaneIndex))
                {
                    range[0] = childRange[0];
                }
                if (childRange[1] != null && (range[1] == null || range[1].ComputedLaneIndex < childRange[1].ComputedLaneIndex))
                {
                    range[1] = childRange[1];
                }
            }
            else if ((swimlane = GetSwimlane(nodes.Node)) != null)
            {
                if (range[0] == null || range[0].ComputedLaneIndex > swimlane.ComputedLaneIndex)
                {
                    range[0] = swimlane;
                }
                if (range[1] == null || range[1].ComputedLaneIndex < swimlane.ComputedLaneIndex)
                {
                    range[1] = swimlane;
                }
            }
            nodes.Next();
        }
        swimlaneRanges[groupNode] = range;
    }

    /// <summary>
    /// Re-sorts every layer in the root's span, starting from the present order. Order indices of
    /// all groups are reset first, and one sortState map is shared by all layers. For each layer,
    /// node indices in the list become sort keys, the root assigns and sorts positions, and the
    /// result is written back into the list cells. The hierarchy is refreshed at the end. Nothing
    /// happens when the root has no first or last layer.
    /// </summary>
    internal virtual void ApplyGroupLayerOrder(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        float[] positions = new float[layoutGraph.N];
        ResetLayerIndices(0, layers.Size());
        if (root.FirstLayer != null && root.LastLayer != null)
        {
            int firstIndex = root.FirstLayer.Index;
            int lastIndex = root.LastLayer.Index;
            HashMap sortState = new HashMap();
            root.PrepareLayerRange(firstIndex, lastIndex);
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                YList list = layers.GetLayer(i).List;
                int position = 0;
                for (ListCell cell = list.FirstCell; cell != null; cell = cell.Succ())
                {
                    Node node = (Node)cell.Info;
                    // Keys are the nodes' current indices in the list, so the sort starts from the
                    // present order.
                    positions[node.Index] = position;
                    position++;
                }
                root.AssignLayerPositions(i, positions, GetLayerDataProvider(), layoutDataProvider, true);
                root.SortLayer(i, true, swimlaneRanges, sortState);
                root.ApplyLayerOrder(i, list.FirstCell);
            }
            RefreshGroupHierarchy();
        }
    }

    internal virtual void SetLayerDataProvider(IDataProvider provider)
    {
        layerOrderProvider = provider;
    }

    internal virtual IDataProvider GetLayerDataProvider()
    {
        return layerOrderProvider;
    }

    internal virtual void SetGroupDepth(int depth)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.SetDepth(depth);
    }

    /// <summary>
    /// Sorts each layer of the root's span from given keys: the order array, with one entry per
    /// node index, when useOrder is set, and random floats otherwise. After each layer is sorted,
    /// the new positions are written back into order. This needs root.FirstLayer and root.LastLayer
    /// set, and layerLists covering their indices.
    /// </summary>
    internal virtual void SortLayerNodes(YList[] layerLists, int[] order, bool useOrder)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        IDataProvider provider = GetLayerDataProvider();
        float[] positions = new float[layoutGraph.N];
        if (useOrder)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = order[i];
            }
        }
        else
        {
            for (int j = 0; j < positions.Length; j++)
            {
                positions[j] = random.NextFloat();
            }
        }
        ResetLayerIndices(0, layerLists.Length);
        int firstIndex = root.FirstLayer.Index;
        int lastIndex = root.LastLayer.Index;
        HashMap sortState = new HashMap();
        root.PrepareLayerRange(firstIndex, lastIndex);
        for (int k = firstIndex; k <= lastIndex; k++)
        {
            YList list = layerLists[k];
            root.AssignLayerPositions(k, positions, provider, layoutDataProvider, true);
            root.SortLayer(k, true, swimlaneRanges, sortState);
            root.ApplyLayerOrder(k, list.FirstCell);
            StoreLayerOrder(list, order);
        }
        RefreshGroupHierarchy();
    }

    /// <summary>
    /// Marks groups lying wholly inside the layer range, bounds included, as unordered with
    /// OrderIndex -1; groups without layers are left alone.
    /// </summary>
    internal virtual void ResetLayerIndices(int fromLayer, int toLayer)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        ObjectArrayList items = root.ItemRegistry;
        for (int i = items.Count - 1; i >= 0; i--)
        {
            GroupNodeInfo groupInfo = (GroupNodeInfo)items[i];
            if (groupInfo.FirstLayer != null && groupInfo.LastLayer != null && groupInfo.FirstLayer.Index >= fromLayer && groupInfo.LastLayer.Index <= toLayer)
            {
                groupInfo.OrderIndex = -1;
            }
        }
    }

    /// <summary>
    /// Writes each node's index within the list into order; for example, the third node gets 2.
    /// </summary>
    private void StoreLayerOrder(YList list, int[] order)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        int position = 0;
        for (ListCell cell = list.FirstCell; cell != null; cell = cell.Succ())
        {
            Node node = (Node)cell.Info;
            order[node.Index] = position;
            position++;
        }
    }

    /// <summary>
    /// Single-layer form of SortLayerNodes. The caller supplies the keys and the shared sortState,
    /// and useOrder is passed on to the root instead of always being true.
    /// </summary>
    internal virtual void SortLayerNodesInto(YList list, int layerIndex, float[] positions, int[] order, bool useOrder, IDictionary<object, object> sortState)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        IDataProvider provider = GetLayerDataProvider();
        root.AssignLayerPositions(layerIndex, positions, provider, layoutDataProvider, useOrder);
        root.SortLayer(layerIndex, useOrder, swimlaneRanges, sortState);
        root.ApplyLayerOrder(layerIndex, list.FirstCell);
        StoreLayerOrder(list, order);
    }

    internal virtual void ClearGroupState()
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.ClearState();
    }

    /// <summary>
    /// Ends the hierarchy: root becomes null, after which any call that checks IsGroupingEnabled
    /// dereferences it. The graph's group provider is restored only when there was one.
    /// </summary>
    internal virtual void ReleaseHierarchy()
    {
        root = null;
        if (originalGroupProvider != null)
        {
            layoutGraph.AddDataProvider(GroupingKeys.GroupDpKey, originalGroupProvider);
        }
    }

    /// <summary>
    /// Strips all edges from begin and end border nodes by removing the first in-edge or out-edge
    /// until none are left; the nodes themselves stay.
    /// </summary>
    internal virtual void RemoveDummyEdges()
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            NodeDataType type = layoutDataProvider.GetNodeData(node).Type;
            if (type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd)
            {
                while (node.InDegree > 0)
                {
                    layoutGraph.RemoveEdge(node.FirstInEdge);
                }
                while (node.OutDegree > 0)
                {
                    layoutGraph.RemoveEdge(node.FirstOutEdge);
                }
            }
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Chains the border nodes of each group down the layers. Every begin node is linked from the
    /// previous begin node of the same group, and every end node from the previous end node, with a
    /// south port at the upper end and a north port at the lower end. Existing links are not
    /// duplicated. Example: begin nodes in layers 2, 3 and 4 produce links from 2 to 3 and from 3
    /// to 4.
    /// </summary>
    internal virtual void CreateGroupBorderEdges(ILayers layers, IItemFactory itemFactory)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        // Last begin and end node seen per group, keyed by the associated node and updated as
        // layers are scanned top to bottom.
        HashMap lastBeginNodes = new HashMap();
        HashMap lastEndNodes = new HashMap();
        for (int i = 0; i < layers.Size(); i++)
        {
            for (ListCell cell = layers.GetLayer(i).List.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                INodeData nodeData = layoutDataProvider.GetNodeData(node);
                if (nodeData.Type == NodeDataType.GroupBegin)
                {
                    object groupKey = nodeData.AssociatedNode;
                    Node previous = (Node)lastBeginNodes[groupKey];
                    if (previous != null && previous.GetEdgeTo(node) == null)
                    {
                        Edge edge = itemFactory.CreateGroupBorderEdge(previous, node);
                        itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                        itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                    }
                    lastBeginNodes[groupKey] = node;
                }
                if (nodeData.Type == NodeDataType.GroupEnd)
                {
                    object groupKey = nodeData.AssociatedNode;
                    Node previous = (Node)lastEndNodes[groupKey];
                    if (previous != null && previous.GetEdgeTo(node) == null)
                    {
                        Edge edge = itemFactory.CreateGroupBorderEdge(previous, node);
                        itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                        itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                    }
                    lastEndNodes[groupKey] = node;
                }
            }
        }
    }

    /// <summary>
    /// The hierarchy is refreshed first, so CreateLayerItems works on current group data.
    /// </summary>
    internal virtual void ConnectGroupBorders(ILayers layers, IItemFactory itemFactory)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        RefreshGroupHierarchy();
        root.CreateLayerItems(layers, itemFactory);
    }

    internal virtual void RefreshGroupHierarchy()
    {
        root.Refresh();
        IToggleable iterator = root.ItemRegistry.GetIterator();
        while (iterator.IsEnabled())
        {
            ((GroupNodeInfo)iterator.GetValue()).Refresh();
        }
    }

    /// <summary>
    /// Border nodes are taken out in three steps. First they leave the layer lists, and each
    /// layer's order is reset from its list. Then they leave the root's own records. Finally they
    /// are removed from the graph.
    /// </summary>
    internal virtual void RemoveDummyNodes(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            NodeList list = layer.List;
            for (ListCell cell = list.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                NodeDataType type = layoutDataProvider.GetNodeData(node).Type;
                if (type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd)
                {
                    list.RemoveCell(cell);
                }
            }
            layer.SetNodeOrder(list);
        }
        root.RemoveBorderNodes(layoutDataProvider);
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            NodeDataType type = layoutDataProvider.GetNodeData(node).Type;
            if (type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd)
            {
                layoutGraph.RemoveNode(node);
            }
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Null when grouping is off; zero insets when there is no insets provider or it has no value
    /// for the node.
    /// </summary>
    internal virtual Insets GetGroupInsets(Node groupNode)
    {
        if (!IsGroupingEnabled())
        {
            return null;
        }
        Insets insets = null;
        IDataProvider dataProvider = layoutGraph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
        if (dataProvider != null)
        {
            insets = LangSupport.ToInsets(dataProvider.Get(groupNode));
        }
        if (insets == null)
        {
            insets = new Insets(0.0, 0.0, 0.0, 0.0);
        }
        return insets;
    }

    /// <summary>
    /// Without a hint provider every node counts as fixed. With one, only nodes whose hint value is
    /// Unset or Small are fixed, and a node without a hint is not fixed.
    /// </summary>
    private static bool IsFixedNode(Node node, IDataProvider hintProvider)
    {
        if (hintProvider == null)
        {
            return true;
        }
        HierarchicLayoutCore.IncrementalHint hint = (HierarchicLayoutCore.IncrementalHint)hintProvider.Get(node);
        if (hint != null && (hint.Value == (sbyte) ScaleSetting.Unset || hint.Value == (sbyte) ScaleSetting.Small))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves nodes onto given alternative bounds before layout. First every node's bounding box is
    /// saved, nodes with alternative bounds are listed, and other non-group nodes that are not
    /// fixed become candidates. Groups with alternative bounds take them directly. Other such nodes
    /// copy the size and location of a candidate lying over the same vertical range, and fall back
    /// to the alternative bounds. Finally, groups without alternative bounds are shrink-wrapped,
    /// innermost first, around children that were resized, have alternative bounds or are
    /// candidates.
    /// </summary>
    internal virtual void ProcessAlternativeBounds(IDataProvider hintProvider)
    {
        IDataProvider dataProvider = layoutGraph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
        NodeList alternativeNodes = new NodeList();
        INodeMap hasAlternative = Maps.CreateHashedNodeMap();
        INodeMap isIncremental = Maps.CreateHashedNodeMap();
        NodeList incrementalNodes = new NodeList();
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            if (dataProvider != null && dataProvider.Get(node) != null)
            {
                hasAlternative.SetBool(node, true);
                alternativeNodes.Add(node);
            }
            else if (!IsGroupNode(node) && !IsFixedNode(node, hintProvider))
            {
                incrementalNodes.Add(node);
                isIncremental.SetBool(node, true);
            }
            // Every node's original box is saved, including nodes left unchanged, so RestoreBounds
            // can undo all moves.
            originalBounds.Set(node, layoutGraph.GetBoundingBox(node));
            nodeCursor.Next();
        }
        INodeCursor alternativeCursor = alternativeNodes.Nodes();
        while (alternativeCursor.Ok)
        {
            Node node = alternativeCursor.Node;
            YRectangle alternativeBounds = (YRectangle)dataProvider.Get(node);
            if (IsGroupNode(node))
            {
                layoutGraph.SetSize(node, alternativeBounds);
                layoutGraph.SetLocation(node, alternativeBounds.Location);
            }
            else
            {
                // A candidate whose vertical extent contains or lies within the alternative bounds
                // beats one that merely overlaps. Among candidates of the same kind, the smallest
                // y wins. Example: a covering candidate at y 40 beats an overlapping one at y 10,
                // and of two covering ones at y 40 and y 30 the latter is taken.
                Node bestMatch = null;
                double bestY = double.MaxValue;
                bool covering = false;
                INodeCursor candidates = incrementalNodes.Nodes();
                while (candidates.Ok)
                {
                    Node candidate = candidates.Node;
                    YRectangle boundingBox = layoutGraph.GetBoundingBox(candidate);
                    if (CoversVertically(alternativeBounds, boundingBox))
                    {
                        if (!covering || layoutGraph.GetY(candidate) < bestY)
                        {
                            bestMatch = candidate;
                            bestY = layoutGraph.GetY(candidate);
                            covering = true;
                        }
                    }
                    else if (!covering && OverlapsVertically(alternativeBounds, boundingBox) && layoutGraph.GetY(candidate) < bestY)
                    {
                        bestMatch = candidate;
                        bestY = layoutGraph.GetY(candidate);
                    }
                    candidates.Next();
                }
                if (bestMatch != null)
                {
                    layoutGraph.SetSize(node, layoutGraph.GetSize(bestMatch));
                    layoutGraph.SetLocation(node, layoutGraph.GetLocation(bestMatch));
                }
                else
                {
                    layoutGraph.SetSize(node, alternativeBounds);
                    layoutGraph.SetLocation(node, alternativeBounds.Location);
                }
            }
            alternativeCursor.Next();
        }
        INodeMap resized = Maps.CreateHashedNodeMap();
        // The bottom-up order lets a nested group's new bounds count when its parent is wrapped,
        // through the resized mark.
        NodeList groupNodes = GetGroupNodesBottomUp();
        if (groupNodes != null)
        {
            INodeCursor groupCursor = groupNodes.Nodes();
            while (groupCursor.Ok)
            {
                Node groupNode = groupCursor.Node;
                if (!hasAlternative.GetBool(groupNode))
                {
                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxX = double.MinValue;
                    double maxY = double.MinValue;
                    INodeCursor children = GetChildNodes(groupNode).Nodes();
                    while (children.Ok)
                    {
                        Node child = children.Node;
                        if (resized.GetBool(child) || hasAlternative.GetBool(child) || isIncremental.GetBool(child))
                        {
                            YRectangle childBounds = layoutGraph.GetBoundingBox(child);
                            minX = Math.Min(minX, childBounds.X);
                            minY = Math.Min(minY, childBounds.Y);
                            maxX = Math.Max(maxX, childBounds.X + childBounds.Width);
                            maxY = Math.Max(maxY, childBounds.Y + childBounds.Height);
                        }
                        children.Next();
                    }
                    // minX keeps its start value only when no child qualified, and then the group
                    // keeps its size.
                    if (minX < double.MaxValue)
                    {
                        layoutGraph.SetSize(groupNode, maxX - minX, maxY - minY);
                        layoutGraph.SetLocation(groupNode, minX, minY);
                        resized.SetBool(groupNode, true);
                    }
                }
                groupCursor.Next();
            }
        }
    }

    /// <summary>
    /// True when one vertical interval lies inside the other, ends included. Example: 0 to 10
    /// against 2 to 8 gives true; against 5 to 15 it gives false.
    /// </summary>
    private static bool CoversVertically(YRectangle first, YRectangle second)
    {
        if (first.Y <= second.Y && !(first.Y + first.Height < second.Y + second.Height))
        {
            return true;
        }
        return second.Y <= first.Y && second.Y + second.Height >= first.Y + first.Height;
    }

    /// <summary>
    /// Intervals are closed, so ranges that only touch, such as 0 to 10 and 10 to 20, overlap.
    /// </summary>
    private static bool OverlapsVertically(YRectangle first, YRectangle second)
    {
        double firstTop = first.Y;
        double firstBottom = first.Y + first.Height;
        double secondTop = second.Y;
        double secondBottom = second.Y + second.Height;
        return !(firstBottom < secondTop) && !(secondBottom < firstTop);
    }

    /// <summary>
    /// Group nodes are shown first so their saved bounds are restored too, and they are hidden
    /// again at the end. Nodes without a saved box stay as they are.
    /// </summary>
    internal virtual void RestoreBounds()
    {
        UnhideGroupNodes();
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            YRectangle bounds = (YRectangle)originalBounds.Get(node);
            if (bounds != null)
            {
                layoutGraph.SetSize(node, bounds);
                layoutGraph.SetLocation(node, bounds.OriginX, bounds.OriginY);
            }
            nodeCursor.Next();
        }
        HideGroupNodes();
    }

    internal virtual void ReserveGroupSpace(FrontierPacker packer, ILayer layer, bool top, double distance)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.ReserveSpace(packer, layer, top, distance);
    }

    /// <summary>
    /// For each group begin node in the layer whose group the packer has placed, records how far
    /// the group border extends beyond that node. On the top pass, for the group's top border
    /// layer, it sets TopSpace and TopPosition. On the bottom pass, for its bottom border layer, it
    /// sets BottomSpace and BottomPosition. When the packer has a bottom border line, that line is
    /// raised over the group's span to the position plus the top inset, or plus the group's bottom
    /// halo.
    /// </summary>
    internal virtual void ApplyGroupSpacing(FrontierPacker packer, ILayer layer, bool top, double distance)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        BorderLine borderLine = packer.BottomBorderLine();
        for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
        {
            Node node = (Node)cell.Info;
            INodeData nodeData = layoutDataProvider.GetNodeData(node);
            if (nodeData.Type != NodeDataType.GroupBegin)
            {
                continue;
            }
            GroupNodeInfo groupInfo = GetGroupInfo(nodeData.GroupNode);
            if (!packer.IsPlaced(groupInfo))
            {
                continue;
            }
            double position = packer.GetPosition(groupInfo);
            Insets insets = GetGroupInsets(groupInfo.GroupNode);
            NodeHalo nodeHalo = GetGroupNodeHalo(nodeData, layoutDataProvider);
            if (top && groupInfo.TopBorderLayer == layer)
            {
                // Example: node y 100, distance 20 and packer position 90 give TopSpace 30, which
                // UpdateGroupNodeBounds later subtracts from the node's y to reach 70.
                groupInfo.TopSpace = layoutGraph.GetY(node) + distance - position;
                groupInfo.TopPosition = position;
                if (borderLine != null)
                {
                    FrontierPacker.LabelItem item = packer.GetItem(groupInfo);
                    borderLine.SetMaxValue(item.Start, item.End, position + insets.Top);
                }
            }
            else if (!top && groupInfo.BottomBorderLayer == layer)
            {
                groupInfo.BottomPosition = position + distance;
                groupInfo.BottomSpace = position + distance - layoutGraph.GetY(node);
                if (borderLine != null)
                {
                    FrontierPacker.LabelItem item = packer.GetItem(groupInfo);
                    borderLine.SetMaxValue(item.Start, item.End, position + nodeHalo.bottom);
                }
            }
        }
    }

    /// <summary>
    /// Reads the halo from the layout data of the group node, not from the border node passed in.
    /// </summary>
    internal static NodeHalo GetGroupNodeHalo(INodeData nodeData, ILayoutDataProvider dataProvider)
    {
        return ((INodeDataWriter)dataProvider.GetNodeData(nodeData.GroupNode)).Halo();
    }

    public virtual double GetMinimumDistance()
    {
        return minimumDistance;
    }

    public virtual void SetMinimumDistance(double distance)
    {
        if (distance < 0.0)
        {
            throw new ArgumentException("Minimum distance must be non-negative: " + distance);
        }
        minimumDistance = distance;
    }

    internal virtual bool GetKeepGroupOrder()
    {
        return keepGroupOrder;
    }

    internal virtual void SetKeepGroupOrder(bool keep)
    {
        keepGroupOrder = keep;
    }

    internal virtual void ArrangeGroupLayersUp(ILayers layers)
    {
        if (IsGroupingEnabled())
        {
            root.AssignBackLoopEdges(layers, layoutDataProvider);
        }
    }

    internal virtual void ArrangeGroupLayersDown(ILayers layers)
    {
        if (IsGroupingEnabled())
        {
            root.AssignSameLayerCenters(layers, layoutDataProvider);
        }
    }

    /// <summary>
    /// Border nodes of groups that are not fixed are marked incremental, and layers are reassigned
    /// with that filter. After the group spans are updated, border nodes whose layer falls within
    /// their group's new span are unmarked again, so only those outside it keep the mark.
    /// </summary>
    internal virtual void MarkGroupLayerNodes(ILayers layers, INodeMap incrementalMap)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            INodeData nodeData = layoutDataProvider.GetNodeData(node);
            if (nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd)
            {
                if (!GetGroupInfo(nodeData.GroupNode).IsFixed)
                {
                    incrementalMap.SetBool(node, true);
                }
            }
            nodeCursor.Next();
        }
        UpdateLayersFiltered(layers, incrementalMap);
        UpdateGroupLayers(layers);
        INodeCursor borderCursor = layoutGraph.GetNodeCursor();
        while (borderCursor.Ok)
        {
            Node node = borderCursor.Node;
            INodeData nodeData = layoutDataProvider.GetNodeData(node);
            if (nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd)
            {
                GroupNodeInfo groupInfo = GetGroupInfo(nodeData.GroupNode);
                if (groupInfo.FirstLayer != null && groupInfo.LastLayer != null && groupInfo.FirstLayer.Index <= nodeData.Layer && groupInfo.LastLayer.Index >= nodeData.Layer)
                {
                    incrementalMap.SetBool(node, false);
                }
            }
            borderCursor.Next();
        }
    }

    public virtual void RepositionGroupNodes(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.AssignGroupEdgeNodes(layers);
    }

    /// <summary>
    /// Proxy nodes for source and target groups lose their associated node and are moved under the
    /// root before layers and group spans are rebuilt.
    /// </summary>
    public virtual void ResetGroupSources(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            INodeData nodeData = layoutDataProvider.GetNodeData(node);
            if (nodeData.Type == NodeDataType.SourceGroupNode || nodeData.Type == NodeDataType.TargetGroupNode)
            {
                ((INodeDataWriter)nodeData).SetNode(null);
                root.SetGroupNode(node, root);
            }
            nodeCursor.Next();
        }
        UpdateLayers(layers);
        UpdateGroupLayers(layers);
    }

    /// <summary>
    /// A node is a group node exactly when the root's node map holds an entry for it; this is
    /// always false with grouping off.
    /// </summary>
    public virtual bool IsGroupNode(Node node)
    {
        if (!IsGroupingEnabled())
        {
            return false;
        }
        return root.NodeMap.Get(node) != null;
    }

    /// <summary>
    /// For every edge with a group node at either end, that end is moved to a proxy node placed
    /// inside the group on one of its layers. Proxies are shared by edges with the same edge group,
    /// or failing that the same port group, at the same group node; other edges each get their own.
    /// The layer and side code depend on the port constraint, the recursive edge style, and where
    /// the opposite node lies relative to the group's layer span. Each new proxy is centered where
    /// the old end point was.
    /// </summary>
    internal virtual void RouteEdgesThroughProxies(ILayers layers, IItemFactory itemFactory, sbyte portStyle, int portMode, IEdgeMap sourceContentEdges, IEdgeMap targetContentEdges)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        // Group nodes are shown during the loop, which re-attaches edge ends away from them;
        // HideGroupNodes at the end hides them again.
        UnhideGroupNodes();
        // Maps a GroupKey or PortGroupKey to the proxy already made for it.
        IDictionary<object, object> proxies = new HashMap();
        NodeList createdProxies = new NodeList();
        IDataProvider candidateProvider = layoutGraph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
        PortConstraintProvider portProvider = new PortConstraintProvider(portStyle, portMode, layoutDataProvider, candidateProvider);
        RecursiveEdgeStage recursiveStage = RecursiveEdgeStage.GetRecursiveEdgeStage(layoutGraph);
        IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
            Node source = edge.Source;
            Node target = edge.Target;
            // Recursive dummy edges take their proxy side from the recursive stage's edge style,
            // not from the opposite node's layer.
            bool isRecursive = recursiveStage != null && recursiveStage.IsRecursiveDummyEdge(edge);
            if (IsGroupNode(source))
            {
                Node proxy = null;
                object key = null;
                if (edgeData.SourceGroup != null)
                {
                    key = new GroupKey(this, source, edgeData.SourceGroup);
                    proxy = (Node)proxies[key];
                }
                if (proxy == null && edgeData.SourcePortGroup != null)
                {
                    key = new PortGroupHelper.PortGroupKey(source, edgeData.SourcePortGroup);
                    proxy = (Node)proxies[key];
                }
                bool isContentProxy = false;
                if (proxy == null)
                {
                    Node groupNode = source;
                    Node opposite = target;
                    GroupNodeInfo groupInfo = GetGroupInfo(groupNode);
                    ILayer firstLayer = groupInfo.FirstLayer;
                    ILayer lastLayer = groupInfo.LastLayer;
                    INodeData oppositeData = layoutDataProvider.GetNodeData(opposite);
                    ILayer proxyLayer = null;
                    int side = -1;
                    if (oppositeData == null)
                    {
                        throw new InvalidOperationException("nodeData == null for node " + opposite);
                    }
                    // A constraint that allows any side is treated like none. The provider may add
                    // a constraint only when the edge had no source constraint at all, so an
                    // any-side constraint stays unresolved.
                    PortConstraint portConstraint = ((edgeData.SourcePortConstraint != null && !edgeData.SourcePortConstraint.AtAnySide) ? edgeData.SourcePortConstraint : null);
                    if (edgeData.SourcePortConstraint == null && portProvider.NeedsPortConstraint(edge, true))
                    {
                        portConstraint = portProvider.AssignPortConstraint(edge, layoutGraph, itemFactory, true);
                    }
                    // The chosen side is kept as a weak temporary constraint.
                    if (portConstraint != null)
                    {
                        itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(portConstraint.Side, false));
                    }
                    if (portConstraint != null && portConstraint.AtNorth)
                    {
                        proxyLayer = firstLayer;
                        side = 0;
                    }
                    else if (portConstraint != null && portConstraint.AtSouth)
                    {
                        proxyLayer = lastLayer;
                        side = 1;
                    }
                    else if (isRecursive)
                    {
                        // Style 6 uses the last layer with a south port when there is no
                        // constraint, and the first layer otherwise. North and south constraints
                        // never reach this branch, since they are handled above.
                        int style = recursiveStage.GetEdgeStyle(edge);
                        if (style == 6)
                        {
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                                proxyLayer = lastLayer;
                                side = 1;
                            }
                            else
                            {
                                proxyLayer = firstLayer;
                                side = 0;
                            }
                        }
                        else
                        {
                            // Styles 0, 3 and 4 use the last layer, and other styles the first.
                            // When the opposite node lies inside the group and no constraint
                            // exists, the port is pinned to the matching side.
                            switch (style)
                            {
                            case 0:
                            case 3:
                            case 4:
                                proxyLayer = lastLayer;
                                side = 1;
                                if (portConstraint == null && IsDescendantOf(opposite, groupNode))
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                                }
                                break;
                            default:
                                proxyLayer = firstLayer;
                                side = 0;
                                if (portConstraint == null && IsDescendantOf(opposite, groupNode))
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.North, false));
                                }
                                break;
                            }
                        }
                    }
                    else if (!IsGroupNode(opposite))
                    {
                        // An opposite outside the group's span puts the proxy on the nearer border
                        // layer. Example: for a group spanning layers 3 to 7, an opposite on layer
                        // 1 gives layer 3 with side 0, and one on layer 9 gives layer 7 with side
                        // 1.
                        if (firstLayer.Index > oppositeData.Layer)
                        {
                            proxyLayer = firstLayer;
                            side = 0;
                        }
                        else if (lastLayer.Index < oppositeData.Layer)
                        {
                            proxyLayer = lastLayer;
                            side = 1;
                        }
                        else
                        {
                            // Within the span, a member opposite joined by a content edge gets a
                            // content proxy on the first layer (side 0). A member opposite with no
                            // constraint and no content edge gets a proxy on the last layer (side
                            // 1). Both get a south source port, and the target end gets a north
                            // port unless it keeps a one-sided constraint, possibly assigned here.
                            // Any other opposite gets a proxy on its own layer with side 2.
                            bool isContentEdge = sourceContentEdges.GetBool(edge);
                            if (IsDescendantOf(opposite, groupNode) && (portConstraint == null | isContentEdge))
                            {
                                proxyLayer = (isContentEdge ? firstLayer : lastLayer);
                                side = (isContentEdge ? 0 : 1);
                                isContentProxy = isContentEdge;
                                itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                                PortConstraint targetConstraint = edgeData.TargetPortConstraint;
                                if (targetConstraint == null && portProvider.NeedsPortConstraint(edge, false))
                                {
                                    targetConstraint = portProvider.AssignPortConstraint(edge, layoutGraph, itemFactory, false);
                                }
                                if (targetConstraint == null)
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                                }
                                else if (targetConstraint.AtAnySide)
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, targetConstraint.Strong));
                                }
                            }
                            else
                            {
                                proxyLayer = layers.GetLayer(oppositeData.Layer);
                                side = 2;
                            }
                        }
                    }
                    else
                    {
                        // When the opposite is a group nested in this one, an unconstrained
                        // content edge uses the first layer as a content proxy, and anything else
                        // uses the last layer. An enclosing opposite group uses the last layer.
                        // The same group uses the first layer unless an east or west source meets
                        // a south target. Disjoint spans use the nearer border layer.
                        GroupNodeInfo oppositeInfo = GetGroupInfo(opposite);
                        if (IsDescendantOf(opposite, groupNode))
                        {
                            bool isContentEdge = sourceContentEdges.GetBool(edge);
                            proxyLayer = ((!isContentEdge || portConstraint != null) ? lastLayer : firstLayer);
                            side = (isContentEdge && portConstraint == null) ? 0 : 1;
                            isContentProxy = isContentEdge && portConstraint == null;
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                            }
                        }
                        else if (IsDescendantOf(groupNode, oppositeInfo.GroupNode))
                        {
                            proxyLayer = lastLayer;
                            side = 1;
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                            }
                        }
                        else if (groupNode == oppositeInfo.GroupNode)
                        {
                            PortConstraint targetConstraint = ((edgeData.TargetPortConstraint != null && !edgeData.TargetPortConstraint.AtAnySide) ? edgeData.TargetPortConstraint : null);
                            if (portConstraint != null && targetConstraint != null && targetConstraint.AtSouth && (portConstraint.AtEast || portConstraint.AtWest))
                            {
                                proxyLayer = lastLayer;
                                side = 1;
                            }
                            else
                            {
                                proxyLayer = firstLayer;
                                side = 0;
                            }
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                            }
                        }
                        else if (firstLayer.Index > oppositeInfo.LastLayer.Index)
                        {
                            proxyLayer = firstLayer;
                            side = 0;
                        }
                        else if (lastLayer.Index < oppositeInfo.FirstLayer.Index)
                        {
                            proxyLayer = lastLayer;
                            side = 1;
                        }
                        else
                        {
                            // Overlapping spans place the proxy in the middle of the overlap,
                            // rounded down, and leave the side at -1. Example: spans 2 to 6 and 4
                            // to 9 overlap on 4 to 6, which gives layer 5.
                            int overlapStart = Math.Max(firstLayer.Index, oppositeInfo.FirstLayer.Index);
                            int overlapEnd = Math.Min(lastLayer.Index, oppositeInfo.LastLayer.Index);
                            if (overlapEnd < overlapStart)
                            {
                                throw new InvalidOperationException("huh?");
                            }
                            int index = (overlapStart + overlapEnd) / 2;
                            proxyLayer = layers.GetLayer(index);
                        }
                    }
                    // A new proxy is recorded with its side, stored under its key for reuse,
                    // listed for the border distances set below, and added to the group's items.
                    proxy = (isContentProxy ? itemFactory.CreateContentConnectorProxyForGroup(groupNode, groupInfo, proxyLayer, edge) : itemFactory.CreateConnectorProxyForGroup(groupNode, groupInfo, proxyLayer, edge));
                    proxySides.SetInt(proxy, side);
                    hasContentEdges |= isContentProxy;
                    if (key != null)
                    {
                        proxies[key] = proxy;
                    }
                    createdProxies.Add(proxy);
                    root.AddItemToGroup(proxy, groupInfo);
                }
                // A content edge whose proxy is not a content proxy, such as a reused proxy or a
                // side-2 proxy, still sets hasContentEdges. A regular edge proxy is marked as a
                // side dummy, and the port faces south for a side-0 proxy and north for any other
                // code.
                if (!isContentProxy && sourceContentEdges.GetBool(edge))
                {
                    hasContentEdges = true;
                    INodeData proxyData = layoutDataProvider.GetNodeData(proxy);
                    if (proxyData.Type == NodeDataType.ProxyForEdgeAtGroup)
                    {
                        ((NodeDataTypes.EdgeDummyNodeData)proxyData).MarkAsSideDummy();
                    }
                    if (proxySides.GetInt(proxy) == 0)
                    {
                        itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                    }
                    else
                    {
                        itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.North, false));
                    }
                }
                // Port candidates at the moved end are dropped; for a reversed edge, the source
                // end is stored as the second candidate set.
                if (edgeData.SourcePortCandidates != null && edgeData is EdgeDataAdapters.PortConstrainedEdgeData)
                {
                    if (edgeData.Reversed)
                    {
                        ((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetSecondCandidates(null);
                    }
                    else
                    {
                        ((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetFirstCandidates(null);
                    }
                }
                // The absolute end point is read before ChangeEdge. The proxy is then centered on
                // it and the relative port reset to the origin, so the edge still starts at the
                // same place.
                YPoint sourcePointAbs = layoutGraph.GetSourcePointAbs(edge);
                layoutGraph.ChangeEdge(edge, proxy, edge.Target);
                layoutGraph.SetCenter(proxy, sourcePointAbs);
                layoutGraph.SetSourcePointRel(edge, YPoint.Origin);
            }
            // Target ends mirror the source handling with north and south exchanged; the points
            // where they differ are noted below.
            if (IsGroupNode(target))
            {
                Node proxy = null;
                object key = null;
                if (edgeData.TargetGroup != null)
                {
                    key = new GroupKey(this, target, edgeData.TargetGroup);
                    proxy = (Node)proxies[key];
                }
                if (proxy == null && edgeData.TargetPortGroup != null)
                {
                    key = new PortGroupHelper.PortGroupKey(target, edgeData.TargetPortGroup);
                    proxy = (Node)proxies[key];
                }
                bool isContentProxy = false;
                if (proxy == null)
                {
                    Node groupNode = target;
                    Node opposite = source;
                    GroupNodeInfo groupInfo = GetGroupInfo(groupNode);
                    ILayer firstLayer = groupInfo.FirstLayer;
                    ILayer lastLayer = groupInfo.LastLayer;
                    INodeData oppositeData = layoutDataProvider.GetNodeData(opposite);
                    int side = -1;
                    if (oppositeData == null)
                    {
                        throw new InvalidOperationException("nodeData == null for node " + opposite);
                    }
                    ILayer proxyLayer = null;
                    PortConstraint portConstraint = ((edgeData.TargetPortConstraint != null && !edgeData.TargetPortConstraint.AtAnySide) ? edgeData.TargetPortConstraint : null);
                    if (edgeData.TargetPortConstraint == null && portProvider.NeedsPortConstraint(edge, false))
                    {
                        portConstraint = portProvider.AssignPortConstraint(edge, layoutGraph, itemFactory, false);
                    }
                    if (portConstraint != null)
                    {
                        itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(portConstraint.Side, false));
                    }
                    if (portConstraint != null && portConstraint.AtNorth)
                    {
                        proxyLayer = firstLayer;
                        side = 0;
                    }
                    else if (portConstraint != null && portConstraint.AtSouth)
                    {
                        proxyLayer = lastLayer;
                        side = 1;
                    }
                    else if (isRecursive)
                    {
                        int style = recursiveStage.GetEdgeStyle(edge);
                        // For style 6 without a constraint, the first layer is used with a north
                        // port, and with a north constraint also the first layer. With another
                        // side, the first layer is used only if the source keeps a one-sided
                        // constraint not facing south; otherwise the last layer.
                        if (style == 6)
                        {
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                                proxyLayer = firstLayer;
                                side = 0;
                            }
                            else if (portConstraint.Side != PortSide.North)
                            {
                                PortConstraint sourceConstraint = ((edgeData.SourcePortConstraint != null && !edgeData.SourcePortConstraint.AtAnySide) ? edgeData.SourcePortConstraint : null);
                                if (sourceConstraint != null && sourceConstraint.Side != PortSide.South)
                                {
                                    proxyLayer = firstLayer;
                                    side = 0;
                                }
                                else
                                {
                                    proxyLayer = lastLayer;
                                    side = 1;
                                }
                            }
                            else
                            {
                                proxyLayer = firstLayer;
                                side = 0;
                            }
                        }
                        else
                        {
                            // Styles 0, 2 and 4 use the first layer at this end, and other styles
                            // the last.
                            switch (style)
                            {
                            case 0:
                            case 2:
                            case 4:
                                proxyLayer = firstLayer;
                                side = 0;
                                if (portConstraint == null && IsDescendantOf(opposite, groupNode))
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                                }
                                break;
                            default:
                                proxyLayer = lastLayer;
                                side = 1;
                                if (portConstraint == null && IsDescendantOf(opposite, groupNode))
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.South, false));
                                }
                                break;
                            }
                        }
                    }
                    else if (!IsGroupNode(opposite))
                    {
                        if (firstLayer.Index > oppositeData.Layer)
                        {
                            proxyLayer = firstLayer;
                            side = 0;
                        }
                        else if (lastLayer.Index < oppositeData.Layer)
                        {
                            proxyLayer = lastLayer;
                            side = 1;
                        }
                        else
                        {
                            bool isContentEdge = targetContentEdges.GetBool(edge);
                            // Here a content edge always qualifies, whether or not the opposite is
                            // a member or a constraint exists, and it gets a content proxy on the
                            // last layer with side 1. An unconstrained member opposite without a
                            // content edge gets the first layer with side 0.
                            if ((IsDescendantOf(opposite, groupNode) && portConstraint == null) | isContentEdge)
                            {
                                proxyLayer = (isContentEdge ? lastLayer : firstLayer);
                                side = (isContentEdge ? 1 : 0);
                                isContentProxy = isContentEdge;
                                itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                                PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
                                if (sourceConstraint == null && portProvider.NeedsPortConstraint(edge, true))
                                {
                                    sourceConstraint = portProvider.AssignPortConstraint(edge, layoutGraph, itemFactory, true);
                                }
                                if (sourceConstraint == null)
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
                                }
                                else if (sourceConstraint.AtAnySide)
                                {
                                    itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, sourceConstraint.Strong));
                                }
                            }
                            else
                            {
                                proxyLayer = layers.GetLayer(oppositeData.Layer);
                                side = 2;
                            }
                        }
                    }
                    else
                    {
                        GroupNodeInfo oppositeInfo = GetGroupInfo(opposite);
                        if (IsDescendantOf(opposite, groupNode))
                        {
                            bool isContentEdge = targetContentEdges.GetBool(edge);
                            proxyLayer = ((!isContentEdge || portConstraint != null) ? firstLayer : lastLayer);
                            bool useContentProxy = isContentEdge && portConstraint == null;
                            isContentProxy = useContentProxy;
                            side = useContentProxy ? 1 : 0;
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                            }
                        }
                        else if (IsDescendantOf(groupNode, oppositeInfo.GroupNode))
                        {
                            proxyLayer = firstLayer;
                            side = 0;
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                            }
                        }
                        else if (groupNode == oppositeInfo.GroupNode)
                        {
                            PortConstraint sourceConstraint = ((edgeData.SourcePortConstraint != null && !edgeData.SourcePortConstraint.AtAnySide) ? edgeData.SourcePortConstraint : null);
                            if (sourceConstraint != null && portConstraint != null && sourceConstraint.AtSouth && (portConstraint.AtEast || portConstraint.AtWest))
                            {
                                proxyLayer = lastLayer;
                                side = 1;
                            }
                            else
                            {
                                proxyLayer = firstLayer;
                                side = 0;
                            }
                            if (portConstraint == null)
                            {
                                itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                            }
                        }
                        else if (firstLayer.Index > oppositeInfo.LastLayer.Index)
                        {
                            proxyLayer = firstLayer;
                            side = 0;
                        }
                        else if (lastLayer.Index < oppositeInfo.FirstLayer.Index)
                        {
                            proxyLayer = lastLayer;
                            side = 1;
                        }
                        else
                        {
                            int overlapStart = Math.Max(firstLayer.Index, oppositeInfo.FirstLayer.Index);
                            int overlapEnd = Math.Min(lastLayer.Index, oppositeInfo.LastLayer.Index);
                            if (overlapEnd < overlapStart)
                            {
                                throw new InvalidOperationException("huh?");
                            }
                            int index = (overlapStart + overlapEnd) / 2;
                            proxyLayer = layers.GetLayer(index);
                        }
                    }
                    proxy = (isContentProxy ? itemFactory.CreateContentConnectorProxyForGroup(groupNode, groupInfo, proxyLayer, edge) : itemFactory.CreateConnectorProxyForGroup(groupNode, groupInfo, proxyLayer, edge));
                    proxySides.SetInt(proxy, side);
                    hasContentEdges |= isContentProxy;
                    if (key != null)
                    {
                        proxies[key] = proxy;
                    }
                    createdProxies.Add(proxy);
                    root.AddItemToGroup(proxy, groupInfo);
                }
                if (!isContentProxy && targetContentEdges.GetBool(edge))
                {
                    hasContentEdges = true;
                    INodeData proxyData = layoutDataProvider.GetNodeData(proxy);
                    if (proxyData.Type == NodeDataType.ProxyForEdgeAtGroup)
                    {
                        ((NodeDataTypes.EdgeDummyNodeData)proxyData).MarkAsSideDummy();
                    }
                    if (proxySides.GetInt(proxy) == 0)
                    {
                        itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.South, false));
                    }
                    else
                    {
                        itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
                    }
                }
                if (edgeData.TargetPortCandidates != null && edgeData is EdgeDataAdapters.PortConstrainedEdgeData)
                {
                    if (edgeData.Reversed)
                    {
                        ((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetFirstCandidates(null);
                    }
                    else
                    {
                        ((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetSecondCandidates(null);
                    }
                }
                YPoint targetPointAbs = layoutGraph.GetTargetPointAbs(edge);
                layoutGraph.ChangeEdge(edge, edge.Source, proxy);
                layoutGraph.SetCenter(proxy, targetPointAbs);
                layoutGraph.SetTargetPointRel(edge, YPoint.Origin);
            }
            edgeCursor.Next();
        }
        HideGroupNodes();
        // Example: a port width of 6 sets both the left and the right border distance of each new
        // proxy to 3.
        YDimension portSize = GetNodePortSize();
        if (portSize != null)
        {
            double halfWidth = portSize.WidthValue * 0.5;
            INodeMap leftBorders = (INodeMap)layoutGraph.GetDataProvider(BorderDistanceCalculator.LeftBorderDpKey);
            INodeMap rightBorders = (INodeMap)layoutGraph.GetDataProvider(BorderDistanceCalculator.RightBorderDpKey);
            INodeCursor nodeCursor = createdProxies.Nodes();
            while (nodeCursor.Ok)
            {
                Node proxy = nodeCursor.Node;
                leftBorders.SetDouble(proxy, halfWidth);
                rightBorders.SetDouble(proxy, halfWidth);
                nodeCursor.Next();
            }
        }
    }

    /// <summary>
    /// Null when the graph has no port size provider; the size is read with the graph itself as the
    /// key.
    /// </summary>
    private YDimension GetNodePortSize()
    {
        IDataProvider dataProvider = layoutGraph.GetDataProvider(HierarchicLayoutCore.NodePortSizeDpKey);
        if (dataProvider == null)
        {
            return null;
        }
        return (YDimension)dataProvider.Get(layoutGraph);
    }

    private bool IsWestPort(Node node, Edge edge, ILayoutDataProvider dataProvider)
    {
        return HasPortSide(node, edge, dataProvider, PortSide.West);
    }

    private bool IsEastPort(Node node, Edge edge, ILayoutDataProvider dataProvider)
    {
        return HasPortSide(node, edge, dataProvider, PortSide.East);
    }

    /// <summary>
    /// Reads the constraint at the end where node is the source, and otherwise the target end.
    /// </summary>
    private bool HasPortSide(Node node, Edge edge, ILayoutDataProvider dataProvider, PortSide side)
    {
        bool atSource = node == edge.Source;
        IEdgeData edgeData = dataProvider.GetEdgeData(edge);
        PortConstraint portConstraint = (atSource ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint);
        return portConstraint != null && portConstraint.Side == side;
    }

    /// <summary>
    /// Needs the group to have items in this layer. The first item is returned when it is already
    /// the begin node; otherwise the list is searched, which yields null when nothing matches.
    /// </summary>
    private Node GetGroupBeginNode(Node groupNode, YList layerItems, ILayoutDataProvider dataProvider)
    {
        Node first = (Node)layerItems.First;
        if (dataProvider.GetNodeData(first).Type == NodeDataType.GroupBegin)
        {
            return first;
        }
        return FindBorderNode(groupNode, layerItems, dataProvider, NodeDataType.GroupBegin);
    }

    private Node GetGroupEndNode(Node groupNode, YList layerItems, ILayoutDataProvider dataProvider)
    {
        Node last = (Node)layerItems.Last;
        if (dataProvider.GetNodeData(last).Type == NodeDataType.GroupEnd)
        {
            return last;
        }
        return FindBorderNode(groupNode, layerItems, dataProvider, NodeDataType.GroupEnd);
    }

    /// <summary>
    /// Linear search for the group's border node of the given type; entries that are not nodes,
    /// such as child group entries, are skipped.
    /// </summary>
    private Node FindBorderNode(Node groupNode, YList layerItems, ILayoutDataProvider dataProvider, NodeDataType type)
    {
        for (ListCell cell = layerItems.FirstCell; cell != null; cell = cell.Succ())
        {
            if (cell.Info is Node)
            {
                Node node = (Node)cell.Info;
                INodeData nodeData = dataProvider.GetNodeData(node);
                if (nodeData.GroupNode == groupNode && nodeData.Type == type)
                {
                    return node;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Replays the records in the order ResolveProxyEdges stored them.
    /// </summary>
    internal virtual void RestoreProxyEdges()
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        ICursor cursor = edgeEndpointProxies.Cursor();
        while (cursor.Ok)
        {
            ((EdgeEndpointProxy)cursor.Current).Restore();
            cursor.Next();
        }
    }

    /// <summary>
    /// Rebuilds hiddenProxyEdges from every edge whose two ends are regular edge proxies of the
    /// same group and whose source constraint is == to its target constraint and faces east or
    /// west. Each such edge is hidden at once.
    /// </summary>
    internal virtual void CollectHiddenProxyEdges(LayoutGraph graph, ILayoutDataProvider dataProvider)
    {
        hiddenProxyEdges.Clear();
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            IEdgeData edgeData = dataProvider.GetEdgeData(edge);
            INodeData sourceData = dataProvider.GetNodeData(edge.Source);
            INodeData targetData = dataProvider.GetNodeData(edge.Target);
            PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
            if (sourceData.Type == NodeDataType.ProxyForEdgeAtGroup && targetData.Type == sourceData.Type && sourceData.GroupNode == targetData.GroupNode && sourcePortConstraint != null && sourcePortConstraint == edgeData.TargetPortConstraint && (sourcePortConstraint.AtEast || sourcePortConstraint.AtWest))
            {
                hiddenProxyEdges.Add(edge);
                graph.Hide(edge);
            }
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// Horizontal room a self-loop needs beside a border node: half the port width, plus the edge
    /// distance, plus the larger of the widest label and the longer minimum segment. Without a
    /// descriptor, 5 and 15 are used. Example: port width 6, distance 5, label 20 and segments 10
    /// and 15 give 3 + 5 + 20 = 28.
    /// </summary>
    private double GetProxyDistance(Edge edge)
    {
        EdgeLayoutDescriptor descriptor = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor;
        double segmentLength = ((descriptor != null) ? Math.Max(descriptor.MinimumFirstSegmentLength, descriptor.MinimumLastSegmentLength) : 15.0);
        double labelWidth = 0.0;
        IEdgeLabelLayout[] labelLayouts = layoutGraph.GetEdgeLabelLayout(edge);
        if (labelLayouts != null)
        {
            for (int i = 0; i < labelLayouts.Length; i++)
            {
                labelWidth = Math.Max(labelWidth, labelLayouts[i].BoundingBox.Width);
            }
        }
        double minimumEdgeDistance = ((descriptor != null) ? descriptor.MinimumDistance : 5.0);
        YDimension portSize = GetNodePortSize();
        return ((portSize != null) ? (portSize.WidthValue * 0.5) : 0.0) + minimumEdgeDistance + Math.Max(labelWidth, segmentLength);
    }

    /// <summary>
    /// Like GetProxyDistance but without labels. It uses the first segment length when the node is
    /// the edge's start in the unreversed direction, and the last otherwise. Example: no port size,
    /// distance 5, and a node at the target of an unreversed edge with last segment 12 give 17.
    /// </summary>
    private double GetSegmentDistance(Edge edge, Node node)
    {
        double segmentLength = 0.0;
        EdgeLayoutDescriptor descriptor = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor;
        if (descriptor != null)
        {
            bool reversed = layoutDataProvider.GetEdgeData(edge).Reversed;
            if ((edge.Source == node && !reversed) || (edge.Target == node && reversed))
            {
                segmentLength = descriptor.MinimumFirstSegmentLength;
            }
            else
            {
                segmentLength = descriptor.MinimumLastSegmentLength;
            }
        }
        double minimumEdgeDistance = ((descriptor != null) ? descriptor.MinimumDistance : 5.0);
        YDimension portSize = GetNodePortSize();
        return ((portSize != null) ? (portSize.WidthValue * 0.5) : 0.0) + minimumEdgeDistance + segmentLength;
    }

    /// <summary>
    /// Moves east and west edge ends from proxies onto the group's begin or end border node in the
    /// same layer. Hidden proxy edges become self-loops on one border node, with both original ends
    /// recorded, and are handed to the self-loop router. Then every regular edge proxy has its east
    /// and west ends moved the same way, same-layer edges included. Each move widens the border
    /// node's left or right border distance, and a proxy left with no edges is hidden and taken out
    /// of its layer and group items.
    /// </summary>
    internal virtual void ResolveProxyEdges(ILayers layers, HierarchicSelfLoopRouter selfLoopRouter)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        edgeEndpointProxies.Clear();
        INodeMap leftBorders = (INodeMap)layoutGraph.GetDataProvider(BorderDistanceCalculator.LeftBorderDpKey);
        INodeMap rightBorders = (INodeMap)layoutGraph.GetDataProvider(BorderDistanceCalculator.RightBorderDpKey);
        EdgeList loopEdges = new EdgeList();
        IEdgeCursor edgeCursor = hiddenProxyEdges.Edges();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            layoutGraph.Unhide(edge);
            Node source = edge.Source;
            INodeData sourceData = layoutDataProvider.GetNodeData(source);
            Node target = edge.Target;
            INodeData targetData = layoutDataProvider.GetNodeData(target);
            bool west = IsWestPort(source, edge, layoutDataProvider);
            // West loops go to the begin node and east loops to the end node, taken from the
            // group's items in the source's layer.
            Node groupNode = sourceData.AssociatedNode;
            YList layerItems = GetGroupInfo(groupNode).GetLayerItems(sourceData.Layer);
            Node borderNode = (west ? GetGroupBeginNode(groupNode, layerItems, layoutDataProvider) : GetGroupEndNode(groupNode, layerItems, layoutDataProvider));
            edgeEndpointProxies.Add(new EdgeEndpointProxy(this, edge, source, borderNode));
            edgeEndpointProxies.Add(new EdgeEndpointProxy(this, edge, target, borderNode));
            // Both ends go to the border node, which makes the edge a self-loop there; the two
            // records let RestoreProxyEdges put each end back separately.
            layoutGraph.ChangeEdge(edge, borderNode, borderNode);
            ILayer sourceLayer = layers.GetLayer(sourceData.Layer);
            // The proxy is dropped only when it has neither edges nor same-layer edges left.
            if (source.Degree == 0 && sourceData.SameLayerEdgeCount() == 0)
            {
                layoutGraph.Hide(source);
                sourceLayer.List.Remove(source);
                GetGroupInfo(sourceData.GroupNode).GetLayerItems(sourceData.Layer).Remove(source);
            }
            sourceLayer.SetNodeOrder(sourceLayer.List);
            ILayer targetLayer = layers.GetLayer(targetData.Layer);
            if (target.Degree == 0 && targetData.SameLayerEdgeCount() == 0)
            {
                layoutGraph.Hide(target);
                targetLayer.List.Remove(target);
                GetGroupInfo(targetData.GroupNode).GetLayerItems(targetData.Layer).Remove(target);
            }
            targetLayer.SetNodeOrder(targetLayer.List);
            if (west)
            {
                // Border distances only grow, keeping the largest need among all edges at that
                // border node.
                double distance = leftBorders.GetDouble(borderNode);
                leftBorders.SetDouble(borderNode, Math.Max(distance, GetProxyDistance(edge)));
            }
            else
            {
                double distance = rightBorders.GetDouble(borderNode);
                rightBorders.SetDouble(borderNode, Math.Max(distance, GetProxyDistance(edge)));
            }
            selfLoopRouter.StashSelfLoop(layoutGraph, edge);
            loopEdges.Add(edge);
            edgeCursor.Next();
        }
        selfLoopRouter.CalculateEdgeInfos(loopEdges, layoutGraph, layoutDataProvider, null);
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            bool changed = false;
            for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                INodeData nodeData = layoutDataProvider.GetNodeData(node);
                if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup)
                {
                    continue;
                }
                INodeDataWriter writer = (INodeDataWriter)nodeData;
                // The edges are copied first, because the loop re-attaches them to the border
                // node.
                IEdgeCursor proxyEdges = new EdgeList(node.GetEdgeCursor()).Edges();
                while (proxyEdges.Ok)
                {
                    Edge edge = proxyEdges.Edge;
                    bool west = IsWestPort(node, edge, layoutDataProvider);
                    bool east = IsEastPort(node, edge, layoutDataProvider);
                    if (west || east)
                    {
                        Node groupNode = writer.AssociatedNode;
                        YList layerItems = GetGroupInfo(groupNode).GetLayerItems(writer.Layer);
                        Node borderNode = (west ? GetGroupBeginNode(groupNode, layerItems, layoutDataProvider) : GetGroupEndNode(groupNode, layerItems, layoutDataProvider));
                        edgeEndpointProxies.Add(new EdgeEndpointProxy(this, edge, node, borderNode));
                        if (edge.Source == node)
                        {
                            layoutGraph.ChangeEdge(edge, borderNode, edge.Target);
                        }
                        else
                        {
                            layoutGraph.ChangeEdge(edge, edge.Source, borderNode);
                        }
                        if (west)
                        {
                            double distance = leftBorders.GetDouble(borderNode);
                            leftBorders.SetDouble(borderNode, Math.Max(distance, GetSegmentDistance(edge, node)));
                        }
                        else
                        {
                            double distance = rightBorders.GetDouble(borderNode);
                            rightBorders.SetDouble(borderNode, Math.Max(distance, GetSegmentDistance(edge, node)));
                        }
                        if (node.Degree == 0 && nodeData.SameLayerEdgeCount() == 0)
                        {
                            layoutGraph.Hide(node);
                            layer.List.RemoveCell(cell);
                            changed = true;
                            GetGroupInfo(writer.GroupNode).GetLayerItems(writer.Layer).Remove(node);
                        }
                    }
                    proxyEdges.Next();
                }
                // Same-layer edges are kept in the node data's own list, so they are walked there
                // and moved the same way.
                for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
                {
                    Edge edge = (Edge)edgeCell.Info;
                    bool west = IsWestPort(node, edge, layoutDataProvider);
                    bool east = IsEastPort(node, edge, layoutDataProvider);
                    if (west || east)
                    {
                        Node groupNode = writer.AssociatedNode;
                        YList layerItems = GetGroupInfo(groupNode).GetLayerItems(writer.Layer);
                        Node borderNode = (west ? GetGroupBeginNode(groupNode, layerItems, layoutDataProvider) : GetGroupEndNode(groupNode, layerItems, layoutDataProvider));
                        ((INodeDataWriter)layoutDataProvider.GetNodeData(borderNode)).GetCell(edge);
                        writer.SetCell(edgeCell);
                        edgeEndpointProxies.Add(new EdgeEndpointProxy(this, edge, node, borderNode));
                        if (edge.Source == node)
                        {
                            layoutGraph.ChangeEdge(edge, borderNode, edge.Target);
                        }
                        else
                        {
                            layoutGraph.ChangeEdge(edge, edge.Source, borderNode);
                        }
                        if (west)
                        {
                            double distance = leftBorders.GetDouble(borderNode);
                            leftBorders.SetDouble(borderNode, Math.Max(distance, GetSegmentDistance(edge, node)));
                        }
                        else
                        {
                            double distance = rightBorders.GetDouble(borderNode);
                            rightBorders.SetDouble(borderNode, Math.Max(distance, GetSegmentDistance(edge, node)));
                        }
                        if (node.Degree == 0 && nodeData.SameLayerEdgeCount() == 0)
                        {
                            layoutGraph.Hide(node);
                            layer.List.RemoveCell(cell);
                            changed = true;
                            GetGroupInfo(writer.GroupNode).GetLayerItems(writer.Layer).Remove(node);
                        }
                    }
                }
            }
            // The layer's order is rebuilt only when a proxy was removed from it.
            if (changed)
            {
                layer.SetNodeOrder(layer.List);
            }
        }
    }

    /// <summary>
    /// Moves each recorded proxy end back. The proxy is unhidden if needed, centered on the border
    /// node that now holds the end, and re-attached, and the absolute end point is restored so the
    /// drawn path does not move.
    /// </summary>
    internal virtual void RestoreEdgeEndpoints(LayoutGraph graph)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            Node sourceProxy = (Node)sourceProxyMap.Get(edge);
            if (sourceProxy != null)
            {
                if (!graph.Contains(sourceProxy))
                {
                    graph.Unhide(sourceProxy);
                }
                YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
                graph.SetCenter(sourceProxy, graph.GetCenter(edge.Source));
                graph.ChangeEdge(edge, sourceProxy, edge.Target);
                graph.SetSourcePointAbs(edge, sourcePointAbs);
            }
            Node targetProxy = (Node)targetProxyMap.Get(edge);
            if (targetProxy != null)
            {
                if (!graph.Contains(targetProxy))
                {
                    graph.Unhide(targetProxy);
                }
                YPoint targetPointAbs = graph.GetTargetPointAbs(edge);
                graph.SetCenter(targetProxy, graph.GetCenter(edge.Target));
                graph.ChangeEdge(edge, edge.Source, targetProxy);
                graph.SetTargetPointAbs(edge, targetPointAbs);
            }
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// Moves the same-layer edges of regular edge proxies onto the group's begin or end border node
    /// with a west or east port, recording the proxy in sourceProxyMap or targetProxyMap. A proxy
    /// is skipped when its first same-layer edge leads into its own group or to a back-loop proxy,
    /// or when that end has a north or south constraint. It is also skipped for a non-direct
    /// same-layer edge marked upper on the group's first layer, or lower on its last layer, unless
    /// uniform assignment applies. Layers that lost a proxy are reordered, and ResetLayerOrder runs
    /// at the end.
    /// </summary>
    internal virtual void AssignPortConstraintsToProxies(ILayers layers, IItemFactory itemFactory)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        IDataProvider uniformGroups = layoutGraph.GetDataProvider(HierarchicLayout.UniformPortAssignmentGroupsDpKey);
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            YList layerItems = null;
            bool changed = false;
            for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                INodeData nodeData = layoutDataProvider.GetNodeData(node);
                if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup)
                {
                    continue;
                }
                ListCell edgeCell = nodeData.FirstSameLayerEdgeCell;
                if (edgeCell == null)
                {
                    continue;
                }
                NodeDataTypes.EdgeDummyNodeData proxyData = (NodeDataTypes.EdgeDummyNodeData)nodeData;
                GroupNodeInfo groupInfo = GetGroupInfo(proxyData.GroupNode);
                Edge edge = (Edge)edgeCell.Info;
                IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
                PortConstraint portConstraint = ((edge.Source == node) ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint);
                INodeDataWriter oppositeData = (INodeDataWriter)layoutDataProvider.GetNodeData(edge.Opposite(node));
                // Only the first same-layer edge decides whether the proxy is handled at all.
                if (oppositeData.GroupNode == groupInfo.GroupNode || oppositeData.Type == NodeDataType.SourceBackLoopProxy || oppositeData.Type == NodeDataType.TargetBackLoopProxy)
                {
                    continue;
                }
                if (portConstraint != null && (portConstraint.AtNorth || portConstraint.AtSouth))
                {
                    continue;
                }
                if (edgeData.Type != EdgeDataType.DirectSameLayerEdge && !UsesUniformPortAssignment(groupInfo.GroupNode, node, uniformGroups) && ((groupInfo.FirstLayer.Index == proxyData.Layer && edgeData.UpperSameLayerEdge) || (groupInfo.LastLayer.Index == proxyData.Layer && !edgeData.UpperSameLayerEdge)))
                {
                    continue;
                }
                layerItems = groupInfo.GetLayerItems(proxyData.Layer);
                // The begin and end nodes are taken as the first and last items of the group in
                // this layer.
                Node beginNode = (Node)layerItems.First;
                Node endNode = (Node)layerItems.Last;
                INodeDataWriter beginData = (INodeDataWriter)layoutDataProvider.GetNodeData(beginNode);
                INodeDataWriter endData = (INodeDataWriter)layoutDataProvider.GetNodeData(endNode);
                while (edgeCell != null)
                {
                    edge = (Edge)edgeCell.Info;
                    Node opposite = edge.Opposite(node);
                    INodeDataWriter currentOppositeData = (INodeDataWriter)layoutDataProvider.GetNodeData(opposite);
                    Node borderNode = null;
                    INodeDataWriter borderData = null;
                    // An opposite left of the begin node gives west, and one right of the end node
                    // gives east. An opposite between them gives east when the proxy lies to its
                    // right, and west otherwise. Example: with the begin node at 2, the end node
                    // at 9 and the proxy at 5, an opposite at 1 gives west, at 10 east, at 3 east
                    // and at 7 west.
                    if (currentOppositeData.Position < beginData.Position)
                    {
                        PortSide side = PortSide.West;
                        borderNode = beginNode;
                        borderData = beginData;
                        itemFactory.SetTemporaryPortConstraint(edge, node == edge.Source, PortConstraint.Create(side, false));
                    }
                    else if (currentOppositeData.Position > endData.Position)
                    {
                        PortSide side = PortSide.East;
                        borderNode = endNode;
                        borderData = endData;
                        itemFactory.SetTemporaryPortConstraint(edge, node == edge.Source, PortConstraint.Create(side, false));
                    }
                    else if (proxyData.Position > currentOppositeData.Position)
                    {
                        PortSide side = PortSide.East;
                        borderNode = endNode;
                        borderData = endData;
                        itemFactory.SetTemporaryPortConstraint(edge, node == edge.Source, PortConstraint.Create(side, false));
                    }
                    else
                    {
                        PortSide side = PortSide.West;
                        borderNode = beginNode;
                        borderData = beginData;
                        itemFactory.SetTemporaryPortConstraint(edge, node == edge.Source, PortConstraint.Create(side, false));
                    }
                    borderData.GetCell(edge);
                    proxyData.SetCell(edgeCell);
                    if (edge.Source == node)
                    {
                        layoutGraph.ChangeEdge(edge, borderNode, edge.Target);
                        sourceProxyMap.Set(edge, node);
                    }
                    else
                    {
                        layoutGraph.ChangeEdge(edge, edge.Source, borderNode);
                        targetProxyMap.Set(edge, node);
                    }
                    edgeCell = edgeCell.Succ();
                }
                if (node.Degree == 0 && proxyData.SameLayerEdgeCount() == 0)
                {
                    layoutGraph.Hide(node);
                    layer.List.RemoveCell(cell);
                    layerItems.Remove(node);
                    changed = true;
                }
            }
            if (!changed)
            {
                continue;
            }
            layer.SetNodeOrder(layer.List);
            // Items whose node has left the graph are pruned from layerItems.
            for (ListCell cell = layerItems.FirstCell; cell != null; cell = cell.Succ())
            {
                if (cell.Info is Node && ((Node)cell.Info).Graph == null)
                {
                    layerItems.RemoveCell(cell);
                }
            }
        }
        ResetLayerOrder(layers);
    }

    /// <summary>
    /// Uniform port assignment applies only when the group is flagged by the provider and the proxy
    /// sits on the opposite node's layer (side 2).
    /// </summary>
    private bool UsesUniformPortAssignment(Node groupNode, Node proxy, IDataProvider uniformGroups)
    {
        return uniformGroups != null && uniformGroups.GetBool(groupNode) && proxySides.GetInt(proxy) == 2;
    }

    /// <summary>
    /// The root rearranges the group layers, then every layer list is reordered from the root and
    /// committed with SetNodeOrder.
    /// </summary>
    internal virtual void ResetLayerOrder(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        root.ArrangeGroupLayers(layers, layoutDataProvider);
        for (int i = 0; i < layers.Size(); i++)
        {
            YList list = layers.GetLayer(i).List;
            root.ApplyLayerOrder(i, list.FirstCell);
            layers.GetLayer(i).SetNodeOrder(list);
        }
    }

    /// <summary>
    /// Gives edges back to group nodes after routing. At each proxy, every edge moves its proxy end
    /// to the group node, and the proxy is then removed. At begin and end border nodes, every
    /// non-border edge does the same. Paths are cut at the group bounds, except at content proxies
    /// in the cases below, where the end is snapped straight onto the top or bottom border.
    /// </summary>
    internal virtual void RerouteGroupEdges()
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        IEdgeMap pointsUpward = Maps.CreateHashedEdgeMap();
        IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            // Direction is recorded for every edge before any endpoint changes.
            bool value = layoutDataProvider.GetNodeData(edge.Target).Layer < layoutDataProvider.GetNodeData(edge.Source).Layer;
            pointsUpward.SetBool(edge, value);
            edgeCursor.Next();
        }
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            INodeData nodeData = layoutDataProvider.GetNodeData(node);
            bool isContentProxy = nodeData.Type == NodeDataType.ProxyForContentEdgeAtGroup;
            bool isTopSide = proxySides.GetInt(node) == 0;
            if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup || isContentProxy)
            {
                IEdgeCursor inEdges = new EdgeList(node.GetInEdgeCursor(null)).Edges();
                while (inEdges.Ok)
                {
                    Edge edge = inEdges.Edge;
                    GroupNodeInfo groupInfo = GetGroupInfo(nodeData.GroupNode);
                    Node groupNode = groupInfo.GroupNode;
                    Rectangle2D bounds = groupInfo.Bounds;
                    YList pathList = layoutGraph.GetPathList(edge);
                    // In-edges snap when the direction matches the proxy's side. At a top-side
                    // content proxy, an edge coming up from a later layer ends on the bounds'
                    // MinY; at a bottom-side one, an edge coming down ends on MaxY. The last
                    // point's x is kept.
                    bool upward = isContentProxy && pointsUpward.GetBool(edge);
                    bool snapToBorder = isContentProxy && isTopSide == upward;
                    if (!snapToBorder)
                    {
                        ClipPathToRectangle(pathList, false, true, new YRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height));
                    }
                    layoutGraph.ChangeEdge(edge, edge.Source, groupNode);
                    layoutGraph.SetPath(edge, pathList);
                    if (snapToBorder)
                    {
                        YPoint last = (YPoint)pathList.Last;
                        layoutGraph.SetTargetPointAbs(edge, new YPoint(last.X, upward ? bounds.MinY : bounds.MaxY));
                    }
                    inEdges.Next();
                }
                IEdgeCursor outEdges = new EdgeList(node.GetOutEdgeCursor(null)).Edges();
                while (outEdges.Ok)
                {
                    Edge edge = outEdges.Edge;
                    GroupNodeInfo groupInfo = GetGroupInfo(nodeData.GroupNode);
                    Node groupNode = groupInfo.GroupNode;
                    YList pathList = layoutGraph.GetPathList(edge);
                    Rectangle2D bounds = groupInfo.Bounds;
                    layoutGraph.ChangeEdge(edge, groupNode, edge.Target);
                    // Out-edges snap in the opposite case. At a top-side content proxy, an edge
                    // going down starts on MinY; at a bottom-side one, an edge going up starts on
                    // MaxY.
                    bool upward = isContentProxy && pointsUpward.GetBool(edge);
                    bool snapToBorder = isContentProxy && !(isTopSide == upward);
                    if (!snapToBorder)
                    {
                        ClipPathToRectangle(pathList, true, false, new YRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height));
                    }
                    layoutGraph.SetPath(edge, pathList);
                    if (snapToBorder)
                    {
                        YPoint first = (YPoint)pathList.First;
                        layoutGraph.SetSourcePointAbs(edge, new YPoint(first.X, upward ? bounds.MaxY : bounds.MinY));
                    }
                    outEdges.Next();
                }
                // The proxy is removed once all its edges have moved to the group node.
                layoutGraph.RemoveNode(node);
            }
            else if (nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd)
            {
                IEdgeCursor borderEdges = new EdgeList(node.GetEdgeCursor()).Edges();
                while (borderEdges.Ok)
                {
                    Edge edge = borderEdges.Edge;
                    // Border edges between border nodes are not moved.
                    if (layoutDataProvider.GetEdgeData(edge).Type != EdgeDataType.BorderEdge)
                    {
                        GroupNodeInfo groupInfo = GetGroupInfo(nodeData.GroupNode);
                        Node groupNode = groupInfo.GroupNode;
                        if (edge.Target == node)
                        {
                            YList pathList = layoutGraph.GetPathList(edge);
                            Rectangle2D bounds = groupInfo.Bounds;
                            ClipPathToRectangle(pathList, false, true, new YRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height));
                            layoutGraph.ChangeEdge(edge, edge.Source, groupNode);
                            layoutGraph.SetPath(edge, pathList);
                        }
                        else if (edge.Source == node)
                        {
                            YList pathList = layoutGraph.GetPathList(edge);
                            Rectangle2D bounds = groupInfo.Bounds;
                            layoutGraph.ChangeEdge(edge, groupNode, edge.Target);
                            ClipPathToRectangle(pathList, true, false, new YRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height));
                            layoutGraph.SetPath(edge, pathList);
                        }
                    }
                    borderEdges.Next();
                }
            }
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// The root resizes border nodes layer by layer. With a port size, each begin or end node is
    /// also made tall enough for its non-border edges. Example: four such edges and port height 5
    /// give a height of at least 20, or the current height if larger.
    /// </summary>
    internal virtual void ResizeGroupNodes(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        for (int i = 0; i < layers.Size(); i++)
        {
            root.UpdateBorderNodeSizes(layers.GetLayer(i), layoutGraph);
        }
        YDimension portSize = GetNodePortSize();
        if (portSize != null)
        {
            INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                NodeDataType type = layoutDataProvider.GetNodeData(node).Type;
                if (type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd)
                {
                    int edgeCount = 0;
                    IEdgeCursor edgeCursor = node.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        if (layoutDataProvider.GetEdgeData(edge).Type != EdgeDataType.BorderEdge)
                        {
                            edgeCount++;
                        }
                        edgeCursor.Next();
                    }
                    double height = Math.Max((double)edgeCount * portSize.HeightValue, layoutGraph.GetHeight(node));
                    layoutGraph.SetSize(node, new YDimension(layoutGraph.GetWidth(node), height));
                }
                nodeCursor.Next();
            }
        }
    }

    /// <summary>
    /// Stores each node's index within its layer in its layout data, when that data is writable;
    /// all nodes are renumbered, not only group items.
    /// </summary>
    internal virtual void UpdateNodePositions(ILayers layers)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            int position = 0;
            for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                INodeData nodeData = layoutDataProvider.GetNodeData(node);
                if (nodeData is INodeDataWriter)
                {
                    ((INodeDataWriter)nodeData).SetIndex(position);
                }
                position++;
            }
        }
    }

    /// <summary>
    /// Cuts the inside part off the start or the end of a point path. Points inside the rectangle
    /// are popped up to the first outside one, and the point where the step from the last inside
    /// point to that outside point meets the border takes their place. A path that would keep fewer
    /// than two points is restored unchanged. Example: the path (5,5), (5,15), (5,30), clipped at
    /// the start by the square from (0,0) to (10,10), becomes (5,10), (5,15), (5,30).
    /// </summary>
    internal virtual void ClipPathToRectangle(YList path, bool clipStart, bool clipEnd, YRectangle rectangle)
    {
        if (path.Count < 2)
        {
            return;
        }
        YList originalPath = new YList(path.Cursor());
        if (clipStart)
        {
            YPoint lastInside = null;
            YPoint firstOutside = null;
            while (!path.IsEmpty())
            {
                YPoint point = (YPoint)path.First;
                if (!YRectangle.Contains(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, point.X, point.Y, true))
                {
                    firstOutside = point;
                    break;
                }
                lastInside = (YPoint)path.Pop();
            }
            if (lastInside != null)
            {
                YPoint borderPoint = GetBorderPoint(lastInside, firstOutside, rectangle);
                if (borderPoint != null)
                {
                    path.AddFirst(borderPoint);
                }
            }
        }
        if (clipEnd)
        {
            YPoint lastInside = null;
            YPoint firstOutside = null;
            while (!path.IsEmpty())
            {
                YPoint point = (YPoint)path.Last;
                if (!YRectangle.Contains(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, point.X, point.Y, true))
                {
                    firstOutside = point;
                    break;
                }
                lastInside = (YPoint)path.PopLast();
            }
            if (lastInside != null)
            {
                YPoint borderPoint = GetBorderPoint(lastInside, firstOutside, rectangle);
                if (borderPoint != null)
                {
                    path.AddLast(borderPoint);
                }
            }
        }
        if (path.Count < 2)
        {
            path.Clear();
            path.Splice(originalPath);
        }
    }

    /// <summary>
    /// A step counts as diagonal when its x and y extents differ by less than Epsilon, for example
    /// (0,0) to (3,3); a zero-length step also qualifies.
    /// </summary>
    private static bool IsDiagonal(YPoint first, YPoint second)
    {
        double dx = Math.Abs(first.X - second.X);
        double dy = Math.Abs(first.Y - second.Y);
        return Math.Abs(dx - dy) < Epsilon;
    }

    /// <summary>
    /// Diagonal steps use the exact intersection with the rectangle. Other steps keep the inside
    /// point's coordinates and move each coordinate onto the side the outside point lies beyond.
    /// Example: inside (5,5), outside (5,20) and the rectangle (0,0) to (10,10) give (5,10). The
    /// result is null when either point is missing, as when the whole path was inside.
    /// </summary>
    private YPoint GetBorderPoint(YPoint inside, YPoint outside, YRectangle rectangle)
    {
        if (inside != null && outside != null)
        {
            if (IsDiagonal(inside, outside))
            {
                return YOrientedRectangle.IntersectionPoint(new YOrientedRectangle(rectangle), new LineSegment(inside, outside), Epsilon);
            }
            double x = inside.X;
            double y = inside.Y;
            if (outside.X < rectangle.X)
            {
                x = rectangle.X;
            }
            else if (outside.X > rectangle.X + rectangle.Width)
            {
                x = rectangle.X + rectangle.Width;
            }
            if (outside.Y < rectangle.Y)
            {
                y = rectangle.Y;
            }
            else if (outside.Y > rectangle.Y + rectangle.Height)
            {
                y = rectangle.Y + rectangle.Height;
            }
            return new YPoint(x, y);
        }
        return null;
    }

    /// <summary>
    /// Assigns bend and label nodes in label layers to groups by scanning each layer left to right
    /// with a stack of open groups. A begin node opens its group, an end node closes the current
    /// one, and every bend or label node joins the innermost open group and takes its swimlane.
    /// Begin and end nodes must be balanced within each layer. Layer ranges and positions are
    /// recomputed only when some label layer exists.
    /// </summary>
    public virtual void ProcessLabelLayers(ILayers layers, IItemFactory itemFactory)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        bool hasLabelLayers = false;
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            if (layer.Type != LayerType.Label)
            {
                continue;
            }
            hasLabelLayers = true;
            GroupNodeInfo currentGroup = root;
            YList groupStack = new YList();
            groupStack.Add(currentGroup);
            for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                INodeDataWriter nodeData = (INodeDataWriter)layoutDataProvider.GetNodeData(node);
                if (nodeData.Type == NodeDataType.Bend || nodeData.Type == NodeDataType.Label)
                {
                    nodeData.SetNode(currentGroup.GroupNode);
                    currentGroup.AddNode(node);
                    root.ApplySwimlane(currentGroup.GroupNode, nodeData);
                }
                else if (nodeData.Type == NodeDataType.GroupBegin)
                {
                    currentGroup = GetGroupInfo(nodeData.GroupNode);
                    groupStack.Push(currentGroup);
                }
                else if (nodeData.Type == NodeDataType.GroupEnd)
                {
                    groupStack.Pop();
                    currentGroup = (GroupNodeInfo)groupStack.Peek();
                }
            }
        }
        if (!hasLabelLayers)
        {
            return;
        }
        ComputeLayerRanges(layers);
        UpdateNodePositions(layers);
    }

    internal virtual bool IsDummyNode(Node node)
    {
        NodeDataType type = layoutDataProvider.GetNodeData(node).Type;
        return type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd;
    }

    /// <summary>
    /// Measures the gap between copies of the packer's bottom and top border lines. When the gap
    /// falls short of minDistance, positions are shifted and extent grows by the shortfall.
    /// Example: a gap of 3 and a minimum of 10 give a shift of 7.
    /// </summary>
    internal virtual double EnsureMinimumDistance(FrontierPacker packer, double minDistance, double extent)
    {
        if (IsGroupingEnabled())
        {
            BorderLine bottom = packer.BottomBorderLine().CreateCopy(false, false);
            BorderLine top = packer.TopBorderLine().CreateCopy(false, false);
            double distance = bottom.GetDistanceTo(top);
            if (distance < minDistance)
            {
                double shift = minDistance - distance;
                packer.ShiftPositions(shift);
                extent += shift;
            }
        }
        return extent;
    }

    /// <summary>
    /// Numbers the registered groups from 0 upward as their Id, which indexes the range arrays and
    /// the comparer. For every layer, the group position ranges are computed from order, and node
    /// positions are then shifted to open gaps where a group's range touches its neighbours. The
    /// number of gaps opened is added to that layer's offset.
    /// </summary>
    internal virtual void ComputeOrderIndices(YList[] layerLists, int[] order, int[] offsets)
    {
        int[] minPositions = new int[root.ItemRegistry.Count];
        int[] maxPositions = new int[root.ItemRegistry.Count];
        IComparer<object> comparer = new EdgeOrderComparer(order, minPositions, maxPositions);
        for (int i = 0; i < root.ItemRegistry.Count; i++)
        {
            ((GroupNodeInfo)root.ItemRegistry[i]).Id = i;
        }
        for (int j = 0; j < layerLists.Length; j++)
        {
            GroupNodeInfo groupInfo = root;
            ComputeGroupRange(groupInfo, order, j, minPositions, maxPositions);
            offsets[j] += AdjustPositions(groupInfo, j, order, minPositions, maxPositions, comparer, 0);
        }
    }

    /// <summary>
    /// Walks a group's items in the layer in comparer order, adding the running shift to node
    /// positions and recursing into child groups. Around a child spanning several positions, one
    /// gap is added before it when the previous node's unshifted position is the child's first
    /// position or -1, or when the previous group ends there. One gap is added after it when the
    /// next item starts at or before its last position. Example: node A at 1, a group spanning 1 to
    /// 3 and node B at 3 give A at 1, group content at 2 to 4, and B at 5.
    /// </summary>
    private int AdjustPositions(GroupNodeInfo groupInfo, int layerIndex, int[] order, int[] minPositions, int[] maxPositions, IComparer<object> comparer, int shift)
    {
        ObjectArrayList items = new ObjectArrayList(groupInfo.GetLayerItems(layerIndex));
        ListUtilities.SortWithComparer(items, comparer);
        for (int i = 0; i < items.Count; i++)
        {
            object item = items[i];
            if (item is GroupNodeInfo)
            {
                GroupNodeInfo childInfo = (GroupNodeInfo)item;
                bool spansPositions = minPositions[childInfo.Id] != maxPositions[childInfo.Id];
                if (spansPositions && i > 0)
                {
                    object previous = items[i - 1];
                    if (previous is Node)
                    {
                        Node previousNode = (Node)previous;
                        // The previous node was already shifted by the current amount, so that
                        // amount is taken off to compare in the original numbering.
                        int previousPosition = order[previousNode.Index] - shift;
                        if (previousPosition == -1 || previousPosition == minPositions[childInfo.Id])
                        {
                            shift++;
                        }
                    }
                    else if (maxPositions[((GroupNodeInfo)previous).Id] == minPositions[childInfo.Id])
                    {
                        shift++;
                    }
                }
                shift = AdjustPositions(childInfo, layerIndex, order, minPositions, maxPositions, comparer, shift);
                if (spansPositions && i < items.Count - 1)
                {
                    object next = items[i + 1];
                    if (next is Node)
                    {
                        Node nextNode = (Node)next;
                        if (order[nextNode.Index] <= maxPositions[childInfo.Id])
                        {
                            shift++;
                        }
                    }
                    else if (minPositions[((GroupNodeInfo)next).Id] <= maxPositions[childInfo.Id])
                    {
                        shift++;
                    }
                }
            }
            else
            {
                Node node = (Node)item;
                int position = order[node.Index];
                // Nodes with a negative position stay as they are.
                if (position >= 0)
                {
                    position += shift;
                    order[node.Index] = position;
                }
            }
        }
        return shift;
    }

    /// <summary>
    /// Each group's range covers its own nodes and its children's ranges, ignoring negative
    /// positions. A group with nothing positioned keeps int.MaxValue as its min and -1 as its max.
    /// </summary>
    private void ComputeGroupRange(GroupNodeInfo groupInfo, int[] order, int layerIndex, int[] minPositions, int[] maxPositions)
    {
        minPositions[groupInfo.Id] = int.MaxValue;
        maxPositions[groupInfo.Id] = -1;
        for (ListCell cell = groupInfo.GetLayerItems(layerIndex).FirstCell; cell != null; cell = cell.Succ())
        {
            if (cell.Info is GroupNodeInfo)
            {
                GroupNodeInfo childInfo = (GroupNodeInfo)cell.Info;
                ComputeGroupRange(childInfo, order, layerIndex, minPositions, maxPositions);
                int childMin = minPositions[childInfo.Id];
                if (childMin >= 0)
                {
                    minPositions[groupInfo.Id] = Math.Min(minPositions[groupInfo.Id], childMin);
                }
                int childMax = maxPositions[childInfo.Id];
                if (childMax >= 0)
                {
                    maxPositions[groupInfo.Id] = Math.Max(maxPositions[groupInfo.Id], childMax);
                }
                continue;
            }
            Node node = (Node)cell.Info;
            int position = order[node.Index];
            if (position >= 0)
            {
                minPositions[groupInfo.Id] = Math.Min(minPositions[groupInfo.Id], position);
                maxPositions[groupInfo.Id] = Math.Max(maxPositions[groupInfo.Id], position);
            }
        }
    }

    /// <summary>
    /// True when the edge asks for direct content routing and one end is a group node that contains
    /// the other end; this needs an edge layout descriptor.
    /// </summary>
    internal static bool IsDirectGroupContentEdge(Edge edge, GroupHierarchy hierarchy, ILayoutDataProvider dataProvider)
    {
        if (dataProvider.GetEdgeData(edge).EdgeLayoutDescriptor.DirectGroupContentEdgeRouting)
        {
            Node source = edge.Source;
            Node target = edge.Target;
            if (hierarchy.IsGroupNode(source) && hierarchy.IsDescendantOf(target, source))
            {
                return true;
            }
            return hierarchy.IsGroupNode(target) && hierarchy.IsDescendantOf(source, target);
        }
        return false;
    }

    /// <summary>
    /// True for direct content routing at a content proxy whose port faces away from the proxy's
    /// side, at either end: a top proxy with a south port, or a bottom proxy with a north port.
    /// </summary>
    internal virtual bool IsDirectGroupEdge(Edge edge, ILayoutDataProvider dataProvider)
    {
        IEdgeData edgeData = dataProvider.GetEdgeData(edge);
        if (edgeData.EdgeLayoutDescriptor.DirectGroupContentEdgeRouting)
        {
            if (dataProvider.GetNodeData(edge.Source).Type == NodeDataType.ProxyForContentEdgeAtGroup)
            {
                bool topSide = proxySides.GetInt(edge.Source) == 0;
                PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
                if (sourcePortConstraint != null && ((topSide && sourcePortConstraint.AtSouth) || (!topSide && sourcePortConstraint.AtNorth)))
                {
                    return true;
                }
            }
            if (dataProvider.GetNodeData(edge.Target).Type == NodeDataType.ProxyForContentEdgeAtGroup)
            {
                bool topSide = proxySides.GetInt(edge.Target) == 0;
                PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
                if (targetPortConstraint != null && ((topSide && targetPortConstraint.AtSouth) || (!topSide && targetPortConstraint.AtNorth)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Moves group proxies out of their layer into new connector layers next to it, and runs only
    /// when content edges exist or forcing is on. In each layer, content proxies are split into
    /// upper and lower lists by side, counting their edges to nodes in the same layer. Regular
    /// proxies not on the opposite's layer are split too. Outside per-group mode, a side gets
    /// connector layers only when it has same-layer edges, or when forcing is on and the side holds
    /// proxies.
    /// </summary>
    internal virtual void ResolveGroupConnectors(ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory, bool forceConnectorLayers)
    {
        if (!hasContentEdges && !forceConnectorLayers)
        {
            return;
        }
        connectorLayers = new ObjectArrayList();
        // Per-group mode needs forcing and at least one same-layer edge between proxies of
        // different groups.
        bool perGroup = forceConnectorLayers && HasCrossGroupSameLayerEdges(layers, dataProvider);
        HashMap upperProxiesByGroup = null;
        HashMap lowerProxiesByGroup = null;
        NodeList groupsWithProxies = null;
        if (perGroup)
        {
            upperProxiesByGroup = new HashMap();
            lowerProxiesByGroup = new HashMap();
            groupsWithProxies = new NodeList();
        }
        IList<object> upperProxies = new ObjectArrayList();
        IList<object> lowerProxies = new ObjectArrayList();
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            upperProxies.Clear();
            lowerProxies.Clear();
            int upperSameLayerEdges = 0;
            int lowerSameLayerEdges = 0;
            INodeCursor nodes = layer.List.Nodes();
            while (nodes.Ok)
            {
                Node node = nodes.Node;
                INodeData nodeData = dataProvider.GetNodeData(node);
                Node groupNode = nodeData.GroupNode;
                if (perGroup && (nodeData.Type == NodeDataType.ProxyForContentEdgeAtGroup || nodeData.Type == NodeDataType.ProxyForEdgeAtGroup) && !upperProxiesByGroup.ContainsKey(groupNode))
                {
                    upperProxiesByGroup[groupNode] = new NodeList();
                    lowerProxiesByGroup[groupNode] = new NodeList();
                    groupsWithProxies.Add(groupNode);
                }
                if (nodeData.Type == NodeDataType.ProxyForContentEdgeAtGroup)
                {
                    bool topSide;
                    if (topSide = proxySides.GetInt(node) == 0)
                    {
                        upperProxies.Add(node);
                    }
                    else
                    {
                        lowerProxies.Add(node);
                    }
                    IEdgeCursor edgeCursor = node.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Node opposite = edgeCursor.Edge.Opposite(node);
                        // An edge counts as same-layer when the opposite node has this layer
                        // index.
                        if (i == dataProvider.GetNodeData(opposite).Layer)
                        {
                            if (topSide)
                            {
                                upperSameLayerEdges++;
                            }
                            else
                            {
                                lowerSameLayerEdges++;
                            }
                        }
                        edgeCursor.Next();
                    }
                }
                else if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup && proxySides.GetInt(node) != 2)
                {
                    GroupNodeInfo groupInfo = GetGroupInfo(groupNode);
                    // A group spanning a single layer has no separate top and bottom layer, so the
                    // side is derived. Forced mode uses the side code; otherwise the constraint at
                    // this end decides, then the opposite's layer, group or membership. A proxy
                    // matching no rule joins neither list.
                    if (groupInfo.FirstLayer.Index == groupInfo.LastLayer.Index)
                    {
                        if (forceConnectorLayers)
                        {
                            if (proxySides.GetInt(node) == 0)
                            {
                                upperProxies.Add(node);
                            }
                            else
                            {
                                lowerProxies.Add(node);
                            }
                        }
                        else
                        {
                            Edge associatedEdge = nodeData.AssociatedEdge;
                            IEdgeData edgeData = dataProvider.GetEdgeData(associatedEdge);
                            Node opposite = associatedEdge.Opposite(node);
                            PortConstraint portConstraint = ((associatedEdge.Source == node) ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint);
                            PortConstraint oppositeConstraint = ((associatedEdge.Source == node) ? edgeData.TargetPortConstraint : edgeData.SourcePortConstraint);
                            if (portConstraint != null && portConstraint.Side == PortSide.North)
                            {
                                upperProxies.Add(node);
                            }
                            else if (portConstraint != null && portConstraint.Side == PortSide.South)
                            {
                                lowerProxies.Add(node);
                            }
                            else
                            {
                                INodeData oppositeData = dataProvider.GetNodeData(opposite);
                                if (oppositeData.Type == NodeDataType.Normal)
                                {
                                    if (oppositeData.Layer > groupInfo.LastLayer.Index)
                                    {
                                        lowerProxies.Add(node);
                                    }
                                    else if (oppositeData.Layer < groupInfo.FirstLayer.Index)
                                    {
                                        upperProxies.Add(node);
                                    }
                                    else if (IsDescendantOf(opposite, groupNode))
                                    {
                                        upperProxies.Add(node);
                                    }
                                }
                                else
                                {
                                    GroupNodeInfo oppositeInfo = GetGroupInfo(oppositeData.GroupNode);
                                    if (oppositeInfo == groupInfo)
                                    {
                                        if (portConstraint != null && oppositeConstraint != null && (portConstraint.Side == PortSide.East || portConstraint.Side == PortSide.West) && oppositeConstraint.Side == PortSide.South)
                                        {
                                            lowerProxies.Add(node);
                                        }
                                        else
                                        {
                                            upperProxies.Add(node);
                                        }
                                    }
                                    else if (oppositeInfo.LastLayer.Index < groupInfo.FirstLayer.Index)
                                    {
                                        upperProxies.Add(node);
                                    }
                                    else if (oppositeInfo.FirstLayer.Index > groupInfo.LastLayer.Index)
                                    {
                                        lowerProxies.Add(node);
                                    }
                                    else if (IsDescendantOf(opposite, groupNode))
                                    {
                                        if (associatedEdge.Source == node)
                                        {
                                            lowerProxies.Add(node);
                                        }
                                        else
                                        {
                                            upperProxies.Add(node);
                                        }
                                    }
                                    else if (oppositeConstraint != null)
                                    {
                                        if (oppositeConstraint.Side == PortSide.North)
                                        {
                                            upperProxies.Add(node);
                                        }
                                        else if (oppositeConstraint.Side == PortSide.South)
                                        {
                                            lowerProxies.Add(node);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (nodeData.Layer == groupInfo.FirstLayer.Index)
                    {
                        // In a group spanning several layers, a proxy on the first layer is upper
                        // and one on the last layer is lower; proxies on middle layers stay.
                        upperProxies.Add(node);
                    }
                    else if (nodeData.Layer == groupInfo.LastLayer.Index)
                    {
                        lowerProxies.Add(node);
                    }
                }
                nodes.Next();
            }
            if (perGroup)
            {
                IToggleable upperIterator = CollectionExtensions.AsIterator(upperProxies);
                while (upperIterator.IsEnabled())
                {
                    Node proxy = (Node)upperIterator.GetValue();
                    Node groupNode = dataProvider.GetNodeData(proxy).GroupNode;
                    ((NodeList)upperProxiesByGroup[groupNode]).Add(proxy);
                }
                IToggleable lowerIterator = CollectionExtensions.AsIterator(lowerProxies);
                while (lowerIterator.IsEnabled())
                {
                    Node proxy = (Node)lowerIterator.GetValue();
                    Node groupNode = dataProvider.GetNodeData(proxy).GroupNode;
                    ((NodeList)lowerProxiesByGroup[groupNode]).Add(proxy);
                }
            }
            else
            {
                RowDescriptor row = layer.Row;
                if (upperSameLayerEdges > 0 || (forceConnectorLayers && upperProxies.Count > 0))
                {
                    // The loop index skips the layers just inserted, so they are not scanned
                    // again.
                    i += CreateConnectorLayers(upperProxies, i, layer, row, itemFactory, true, forceConnectorLayers);
                }
                if (lowerSameLayerEdges > 0 || (forceConnectorLayers && lowerProxies.Count > 0))
                {
                    i += CreateConnectorLayers(lowerProxies, i, layer, row, itemFactory, false, forceConnectorLayers);
                }
            }
        }
        // Per-group mode inserts one connector layer for each group side holding proxies, next to
        // the group's first or last layer, and takes the proxies from the layer of the first one.
        // Layers are refreshed after each insert so the indices read later are current.
        if (perGroup)
        {
            INodeCursor groupCursor = groupsWithProxies.Nodes();
            while (groupCursor.Ok)
            {
                Node groupNode = groupCursor.Node;
                GroupNodeInfo groupInfo = GetGroupInfo(groupNode);
                NodeList groupUpperProxies = (NodeList)upperProxiesByGroup[groupNode];
                if (!groupUpperProxies.IsEmpty())
                {
                    ILayer layer = layers.GetLayer(dataProvider.GetNodeData(groupUpperProxies.FirstNode()).Layer);
                    MoveToConnectorLayer(groupUpperProxies, groupInfo.FirstLayer.Index, layer, layer.Row, itemFactory, true);
                    UpdateLayers(layers);
                }
                NodeList groupLowerProxies = (NodeList)lowerProxiesByGroup[groupNode];
                if (!groupLowerProxies.IsEmpty())
                {
                    ILayer layer = layers.GetLayer(dataProvider.GetNodeData(groupLowerProxies.FirstNode()).Layer);
                    MoveToConnectorLayer(groupLowerProxies, groupInfo.LastLayer.Index, layer, layer.Row, itemFactory, false);
                    UpdateLayers(layers);
                }
                groupCursor.Next();
            }
        }
        else
        {
            UpdateLayers(layers);
        }
    }

    /// <summary>
    /// True when a regular edge proxy has an edge to a node in the same layer that belongs to a
    /// different group, which also has a regular edge proxy in that layer.
    /// </summary>
    private bool HasCrossGroupSameLayerEdges(ILayers layers, ILayoutDataProvider dataProvider)
    {
        for (int i = 0; i < layers.Size(); i++)
        {
            ILayer layer = layers.GetLayer(i);
            HashSet groupsInLayer = new HashSet();
            INodeCursor nodes = layer.List.Nodes();
            while (nodes.Ok)
            {
                Node node = nodes.Node;
                INodeData nodeData = dataProvider.GetNodeData(node);
                if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup)
                {
                    groupsInLayer.TryAdd(nodeData.GroupNode);
                }
                nodes.Next();
            }
            if (groupsInLayer.IsFixedSize())
            {
                continue;
            }
            INodeCursor proxies = layer.List.Nodes();
            while (proxies.Ok)
            {
                Node node = proxies.Node;
                INodeData nodeData = dataProvider.GetNodeData(node);
                if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup)
                {
                    IEdgeCursor edgeCursor = node.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Node opposite = edgeCursor.Edge.Opposite(node);
                        INodeData oppositeData = dataProvider.GetNodeData(opposite);
                        if (oppositeData.Layer == nodeData.Layer && oppositeData.GroupNode != nodeData.GroupNode && groupsInLayer.Contains(oppositeData.GroupNode))
                        {
                            return true;
                        }
                        edgeCursor.Next();
                    }
                }
                proxies.Next();
            }
        }
        return false;
    }

    /// <summary>
    /// Puts all given proxies into one new connector layer inserted after layerIndex.
    /// </summary>
    private void MoveToConnectorLayer(IList<object> proxies, int layerIndex, ILayer layer, RowDescriptor row, IItemFactory itemFactory, bool above)
    {
        ILayer[] newLayers = InsertConnectorLayers(1, layerIndex, row, itemFactory, above);
        IToggleable iterator = CollectionExtensions.AsIterator(proxies);
        while (iterator.IsEnabled())
        {
            Node node = (Node)iterator.GetValue();
            layer.Remove(node);
            newLayers[0].Add(node);
        }
    }

    /// <summary>
    /// Proxies whose assigned index is -1 stay in their layer, and the rest go to the numbered new
    /// layers. Returns the number of layers inserted, which the caller adds to its layer index.
    /// </summary>
    private int CreateConnectorLayers(IList<object> proxies, int layerIndex, ILayer layer, RowDescriptor row, IItemFactory itemFactory, bool above, bool forceConnectorLayers)
    {
        INodeMap layerAssignment = Maps.CreateHashedNodeMap();
        int layerCount = AssignConnectorLayerIndices(proxies, layerAssignment, above, forceConnectorLayers);
        ILayer[] newLayers = InsertConnectorLayers(layerCount, layerIndex, row, itemFactory, above);
        IToggleable iterator = CollectionExtensions.AsIterator(proxies);
        while (iterator.IsEnabled())
        {
            Node node = (Node)iterator.GetValue();
            int assigned = layerAssignment.GetInt(node);
            if (assigned >= 0)
            {
                layer.Remove(node);
                newLayers[assigned].Add(node);
            }
        }
        return layerCount;
    }

    /// <summary>
    /// Gives each proxy a connector layer number from the nesting of their groups. A helper graph
    /// has one node per group. An edge between two listed proxies adds a link from the inner group
    /// to the enclosing one when one contains the other, and groups are also linked upward to
    /// enclosing groups that have helpers. Levels are longest paths in topological order, where
    /// nesting links add 0 unless forcing is on. For layers above, levels are mirrored, and the
    /// result is the highest level plus one.
    /// </summary>
    private int AssignConnectorLayerIndices(IList<object> proxies, INodeMap layerAssignment, bool above, bool forceConnectorLayers)
    {
        INodeMap groupToHelper = Maps.CreateHashedNodeMap();
        INodeMap helperToGroup = Maps.CreateHashedNodeMap();
        INodeMap helperProxies = Maps.CreateHashedNodeMap();
        INodeMap needsLayer = Maps.CreateHashedNodeMap();
        HashSet proxySet = new HashSet(proxies);
        Graph helperGraph = new Graph();
        IToggleable iterator = CollectionExtensions.AsIterator(proxies);
        while (iterator.IsEnabled())
        {
            Node proxy = (Node)iterator.GetValue();
            INodeData nodeData = layoutDataProvider.GetNodeData(proxy);
            Node groupNode = nodeData.GroupNode;
            Node helper = (Node)groupToHelper.Get(groupNode);
            if (helper == null)
            {
                helper = helperGraph.CreateNode();
                groupToHelper.Set(groupNode, helper);
                helperToGroup.Set(helper, groupNode);
            }
            NodeList groupProxies = (NodeList)helperProxies.Get(helper);
            if (groupProxies == null)
            {
                groupProxies = new NodeList(proxy);
                helperProxies.Set(helper, groupProxies);
            }
            else
            {
                groupProxies.Add(proxy);
            }
            // Only out-edges between listed proxies are used, and only when one group encloses the
            // other; unrelated groups get no link.
            if (proxy.OutDegree > 0)
            {
                IEdgeCursor outEdges = proxy.GetOutEdgeCursor(null);
                while (outEdges.Ok)
                {
                    Node opposite = outEdges.Edge.Opposite(proxy);
                    if (proxySet.Contains(opposite))
                    {
                        Node oppositeGroup = layoutDataProvider.GetNodeData(opposite).GroupNode;
                        Node oppositeHelper = (Node)groupToHelper.Get(oppositeGroup);
                        if (oppositeHelper == null)
                        {
                            oppositeHelper = helperGraph.CreateNode();
                            groupToHelper.Set(oppositeGroup, oppositeHelper);
                            helperToGroup.Set(oppositeHelper, oppositeGroup);
                        }
                        if (helper != oppositeHelper && helper.GetEdge(oppositeHelper) == null)
                        {
                            if (IsDescendantOf(oppositeGroup, groupNode))
                            {
                                helperGraph.CreateEdge(oppositeHelper, helper);
                            }
                            else if (IsDescendantOf(groupNode, oppositeGroup))
                            {
                                helperGraph.CreateEdge(helper, oppositeHelper);
                            }
                        }
                    }
                    outEdges.Next();
                }
            }
            bool alreadyNeeded = needsLayer.GetBool(helper);
            // A helper needs a layer when any of its proxies is a content proxy or forcing is on.
            bool needed = nodeData.Type == NodeDataType.ProxyForContentEdgeAtGroup || forceConnectorLayers;
            needsLayer.SetBool(helper, alreadyNeeded | needed);
        }
        HashSet nestingEdges = new HashSet();
        INodeCursor helperCursor = helperGraph.GetNodeCursor();
        while (helperCursor.Ok)
        {
            Node helper = helperCursor.Node;
            Node groupNode = (Node)helperToGroup.Get(helper);
            for (Node ancestor = GetParentGroup(groupNode); ancestor != null; ancestor = GetParentGroup(ancestor))
            {
                Node groupHelper = (Node)groupToHelper.Get(groupNode);
                Node ancestorHelper = (Node)groupToHelper.Get(ancestor);
                if (groupHelper != null && ancestorHelper != null && ancestorHelper.GetEdge(groupHelper) == null)
                {
                    Edge edge = helperGraph.CreateEdge(groupHelper, ancestorHelper);
                    if (!forceConnectorLayers)
                    {
                        nestingEdges.TryAdd(edge);
                    }
                    groupNode = ancestor;
                }
            }
            helperCursor.Next();
        }
        NodeList topologicalOrder = NodeOrders.Topological(helperGraph);
        INodeMap helperLevels = Maps.CreateHashedNodeMap();
        int maxLevel = 0;
        INodeCursor orderCursor = topologicalOrder.Nodes();
        while (orderCursor.Ok)
        {
            Node helper = orderCursor.Node;
            // A helper with predecessors gets the largest predecessor level plus 1, or plus 0 over
            // a nesting link, whatever its own need.
            if (helper.InDegree > 0)
            {
                int level = 0;
                IEdgeCursor inEdges = helper.GetInEdgeCursor(null);
                while (inEdges.Ok)
                {
                    Edge edge = inEdges.Edge;
                    Node predecessor = edge.Source;
                    int predecessorLevel = helperLevels.GetInt(predecessor);
                    level = Math.Max(level, predecessorLevel + (nestingEdges.Contains(edge) ? 0 : 1));
                    helperLevels.SetInt(helper, level);
                    inEdges.Next();
                }
                INodeCursor proxyCursor = ((NodeList)helperProxies.Get(helper)).Nodes();
                while (proxyCursor.Ok)
                {
                    layerAssignment.SetInt(proxyCursor.Node, level);
                    proxyCursor.Next();
                }
                helperLevels.SetInt(helper, level);
                maxLevel = Math.Max(maxLevel, level);
            }
            else
            {
                // Helpers without predecessors get level 0 when they need a layer, and -1
                // otherwise, which leaves their proxies in place.
                int level = (needsLayer.GetBool(helper) ? 0 : (-1));
                INodeCursor proxyCursor = ((NodeList)helperProxies.Get(helper)).Nodes();
                while (proxyCursor.Ok)
                {
                    layerAssignment.SetInt(proxyCursor.Node, level);
                    proxyCursor.Next();
                }
                helperLevels.SetInt(helper, level);
                maxLevel = Math.Max(maxLevel, level);
            }
            orderCursor.Next();
        }
        // Example: proxies of group A inside group B, linked by an edge and both needing a layer,
        // give A level 0 and B level 1, so two layers result. For layers above, A becomes 1 and B
        // becomes 0.
        if (above)
        {
            IToggleable proxyIterator = CollectionExtensions.AsIterator(proxies);
            while (proxyIterator.IsEnabled())
            {
                Node proxy = (Node)proxyIterator.GetValue();
                int level = layerAssignment.GetInt(proxy);
                if (level >= 0)
                {
                    layerAssignment.SetInt(proxy, maxLevel - level);
                }
            }
        }
        return maxLevel + 1;
    }

    /// <summary>
    /// Inserts count layers at successive indices after layerIndex, each sharing the given row and
    /// recorded in connectorLayers; returns null when count is 0.
    /// </summary>
    private ILayer[] InsertConnectorLayers(int count, int layerIndex, RowDescriptor row, IItemFactory itemFactory, bool above)
    {
        if (count > 0)
        {
            ILayer[] newLayers = new ILayer[count];
            for (int i = 0; i < count; i++)
            {
                // The index is raised before each insert, so the first new layer goes right after
                // layerIndex.
                layerIndex++;
                ILayer layer = itemFactory.InsertGroupConnectorLayer(above, layerIndex);
                layer.Row = row;
                newLayers[i] = layer;
                connectorLayers.Add(layer);
            }
            return newLayers;
        }
        return null;
    }

    /// <summary>
    /// Removes every layer recorded by InsertConnectorLayers and then forgets them; does nothing
    /// when none were made.
    /// </summary>
    internal virtual void RemoveConnectorLayers()
    {
        if (connectorLayers == null)
        {
            return;
        }
        IToggleable iterator = CollectionExtensions.AsIterator(connectorLayers);
        while (iterator.IsEnabled())
        {
            ((ILayer)iterator.GetValue()).Remove();
        }
        connectorLayers = null;
    }

    /// <summary>
    /// Lists the edges that have an alternative path; the list stays null when the graph has no
    /// such provider.
    /// </summary>
    internal virtual void CollectAlternativePathEdges(LayoutGraph graph)
    {
        IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayout.AlternativeEdgePathDpKey);
        if (dataProvider != null)
        {
            alternativePathEdges = new EdgeList();
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                if (dataProvider.Get(edge) != null)
                {
                    alternativePathEdges.Add(edge);
                }
                edgeCursor.Next();
            }
        }
    }

    internal virtual EdgeList GetAlternativePathEdges()
    {
        return alternativePathEdges;
    }

    /// <summary>
    /// Null with grouping off, or for a node the root does not register.
    /// </summary>
    internal virtual GroupNodeInfo GetGroupInfo(Node node)
    {
        if (!IsGroupingEnabled())
        {
            return null;
        }
        return (GroupNodeInfo)root.NodeMap.Get(node);
    }

    public virtual bool IsGroupingEnabled()
    {
        return root.IsLayoutNeeded();
    }

    public virtual void VisitGroupMembers(Node groupNode, IGroupVisitor visitor)
    {
        if (IsGroupingEnabled())
        {
            VisitItems(GetGroupInfo(groupNode), visitor);
        }
    }

    /// <summary>
    /// Depth-first walk over the group's items. Nodes still in a graph are visited with this
    /// group's node as the parent, and nodes no longer in a graph are skipped. Child groups are
    /// descended into, without visiting the group node itself.
    /// </summary>
    private void VisitItems(GroupNodeInfo groupInfo, IGroupVisitor visitor)
    {
        if (!IsGroupingEnabled())
        {
            return;
        }
        IToggleable iterator = CollectionExtensions.AsIterator(groupInfo.GetChildren());
        while (iterator.IsEnabled())
        {
            object item = iterator.GetValue();
            if (item is Node)
            {
                Node node = (Node)item;
                if (node.Graph != null)
                {
                    visitor.Visit(node, groupInfo.GroupNode);
                }
            }
            else if (item is GroupNodeInfo)
            {
                GroupNodeInfo childInfo = (GroupNodeInfo)item;
                VisitItems(childInfo, visitor);
            }
        }
    }

    /// <summary>
    /// All non-group nodes below the group at any depth that are still in a graph.
    /// </summary>
    public virtual NodeList GetNodesInGroup(Node groupNode)
    {
        if (!IsGroupingEnabled())
        {
            return null;
        }
        NodeList nodeList = new NodeList();
        VisitItems(GetGroupInfo(groupNode), new NodeCollector(nodeList));
        return nodeList;
    }

    /// <summary>
    /// Direct children only: plain nodes, hidden ones included, and each child group as its group
    /// node. GetGroupNodesBottomUp passes null to get the top level.
    /// </summary>
    public virtual NodeList GetChildNodes(Node groupNode)
    {
        if (!IsGroupingEnabled())
        {
            return null;
        }
        GroupNodeInfo groupInfo = GetGroupInfo(groupNode);
        NodeList nodeList = new NodeList();
        IToggleable iterator = CollectionExtensions.AsIterator(groupInfo.GetChildren());
        while (iterator.IsEnabled())
        {
            object item = iterator.GetValue();
            if (item is Node)
            {
                nodeList.Add(item);
                continue;
            }
            GroupNodeInfo childInfo = (GroupNodeInfo)item;
            nodeList.Add(childInfo.GroupNode);
        }
        return nodeList;
    }

    public virtual Node GetParentGroup(Node node)
    {
        if (!IsGroupingEnabled())
        {
            return null;
        }
        return root.GetParentGroup(node).GroupNode;
    }

    /// <summary>
    /// The relation is strict: the walk starts at the parent, so a node is not its own descendant.
    /// With ancestor null, the loop stops only when the chain ends, so the result is true.
    /// </summary>
    public virtual bool IsDescendantOf(Node node, Node ancestor)
    {
        Node current = GetParentGroup(node);
        while (current != null && ancestor != current)
        {
            current = GetParentGroup(current);
        }
        return current == ancestor;
    }

    /// <summary>
    /// Finds the innermost group containing both nodes. Regular edge proxies are first replaced by
    /// their group node, then each node by its representative group. The first node's chain of
    /// ancestors is collected, returning early if the second's group is on it, and the second's
    /// chain is then climbed until it meets that set. A second group with no parent is returned at
    /// once. The result is null when either representative has no group info.
    /// </summary>
    internal virtual GroupNodeInfo FindCommonGroup(Node first, Node second)
    {
        INodeData firstData = layoutDataProvider.GetNodeData(first);
        INodeData secondData = layoutDataProvider.GetNodeData(second);
        // Example: for nodes in sibling groups under group G, the first chain collects the first
        // node's group, G and the groups above G; climbing from the second group reaches G, which
        // is returned.
        Node firstNode = ((firstData.Type != NodeDataType.ProxyForEdgeAtGroup) ? first : firstData.GroupNode);
        Node secondNode = ((secondData.Type != NodeDataType.ProxyForEdgeAtGroup) ? second : secondData.GroupNode);
        GroupNodeInfo firstInfo = GetGroupInfo(GetGroupRepresentative(firstNode));
        GroupNodeInfo secondInfo = GetGroupInfo(GetGroupRepresentative(secondNode));
        if (firstInfo != null && secondInfo != null)
        {
            if (firstInfo == secondInfo)
            {
                return firstInfo;
            }
            IObjectSet firstAncestors = new HashSet();
            if (firstInfo.Parent == null)
            {
                firstAncestors.TryAdd(firstInfo);
            }
            else
            {
                GroupNodeInfo current = firstInfo;
                while (current != null)
                {
                    if (current == secondInfo)
                    {
                        return current;
                    }
                    firstAncestors.TryAdd(current);
                    current = current.Parent;
                }
            }
            if (secondInfo.Parent == null)
            {
                return secondInfo;
            }
            GroupNodeInfo candidate = secondInfo;
            while (candidate != null && !firstAncestors.Contains(candidate))
            {
                candidate = candidate.Parent;
            }
            if (candidate == null)
            {
                return GetGroupInfo(null);
            }
            return candidate;
        }
        return null;
    }

    /// <summary>
    /// Border nodes and regular edge proxies stand for their group, so their representative is that
    /// group's parent; any other node gives its own group node.
    /// </summary>
    internal virtual Node GetGroupRepresentative(Node node)
    {
        INodeData nodeData = layoutDataProvider.GetNodeData(node);
        NodeDataType type = nodeData.Type;
        if (type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd || type == NodeDataType.ProxyForEdgeAtGroup)
        {
            return GetGroupInfo(nodeData.GroupNode).Parent.GroupNode;
        }
        return nodeData.GroupNode;
    }

    internal virtual bool IsAlternativeEdge(Edge edge)
    {
        return alternativeEdges != null && alternativeEdges.GetBool(edge);
    }

    /// <summary>
    /// Marks an edge as alternative when exactly one end is marked by ComputeGroupBoundsNodes. An
    /// edge is also marked when an end is a regular edge proxy of a group with alternative bounds,
    /// unless both ends are proxies of the same group.
    /// </summary>
    internal virtual void BuildAlternativeEdgeMap(LayoutGraph graph, ILayoutDataProvider dataProvider)
    {
        IDataProvider boundsProvider = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
        if (boundsProvider != null)
        {
            alternativeEdges = Maps.CreateHashedEdgeMap();
            INodeMap affectedNodes = ComputeGroupBoundsNodes(graph, dataProvider, boundsProvider, null);
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                Node source = edge.Source;
                Node target = edge.Target;
                // Example: an edge from a member of such a group to a node outside it is
                // alternative.
                if (affectedNodes.GetBool(source) != affectedNodes.GetBool(target))
                {
                    alternativeEdges.SetBool(edge, true);
                }
                else
                {
                    INodeData sourceData = dataProvider.GetNodeData(source);
                    INodeData targetData = dataProvider.GetNodeData(target);
                    Node sourceGroup = dataProvider.GetNodeData(source).GroupNode;
                    Node targetGroup = dataProvider.GetNodeData(target).GroupNode;
                    if (sourceData.Type == NodeDataType.ProxyForEdgeAtGroup && boundsProvider.Get(sourceGroup) != null && (targetData.Type != NodeDataType.ProxyForEdgeAtGroup || sourceGroup != targetGroup))
                    {
                        alternativeEdges.SetBool(edge, true);
                    }
                    else if (targetData.Type == NodeDataType.ProxyForEdgeAtGroup && boundsProvider.Get(targetGroup) != null && (sourceData.Type != NodeDataType.ProxyForEdgeAtGroup || sourceGroup != targetGroup))
                    {
                        alternativeEdges.SetBool(edge, true);
                    }
                }
                edgeCursor.Next();
            }
        }
    }

    /// <summary>
    /// Follows each edge's chain of associated edges until the chain ends, an edge points to
    /// itself, or an alternative edge is met, and gives the starting edge the resulting flag.
    /// Example: edge e whose associated edge f is alternative becomes alternative.
    /// </summary>
    internal virtual void PropagateAlternativeEdges(LayoutGraph graph, ILayoutDataProvider dataProvider)
    {
        if (alternativeEdges != null)
        {
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                bool isAlternative = IsAlternativeEdge(edge);
                Edge current = edge;
                for (Edge associated = dataProvider.GetEdgeData(current).AssociatedEdge; associated != null; associated = dataProvider.GetEdgeData(current).AssociatedEdge)
                {
                    if (associated == current || isAlternative)
                    {
                        break;
                    }
                    current = associated;
                    isAlternative = IsAlternativeEdge(current);
                    alternativeEdges.SetBool(current, isAlternative);
                }
                alternativeEdges.SetBool(edge, isAlternative);
                edgeCursor.Next();
            }
        }
    }

    /// <summary>
    /// Marks every member of each group with alternative bounds, found through the nodes' own
    /// groups and checking each group once. When recursive edges exist, the recursive edge stage
    /// may mark more. The map stays empty with grouping off or without a provider.
    /// </summary>
    internal virtual INodeMap ComputeGroupBoundsNodes(LayoutGraph graph, ILayoutDataProvider dataProvider, IDataProvider boundsProvider, INodeMap routeMap)
    {
        INodeMap result = Maps.CreateHashedNodeMap();
        if (IsGroupingEnabled() && boundsProvider != null)
        {
            HashSet visitedGroups = new HashSet();
            NodeList affectedNodes = new NodeList();
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                Node groupNode = dataProvider.GetNodeData(node).GroupNode;
                if (groupNode != null && visitedGroups.TryAdd(groupNode) && boundsProvider.Get(groupNode) != null)
                {
                    affectedNodes.AddAll(GetNodesInGroup(groupNode));
                }
                nodeCursor.Next();
            }
            RecursiveEdgeStage recursiveStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
            if (recursiveStage != null && recursiveStage.HasRecursiveEdges())
            {
                recursiveStage.MarkAlternativeRoutes(graph, dataProvider, affectedNodes, result, routeMap);
            }
            INodeCursor affectedCursor = affectedNodes.Nodes();
            while (affectedCursor.Ok)
            {
                Node node = affectedCursor.Node;
                result.SetBool(node, true);
                affectedCursor.Next();
            }
        }
        return result;
    }

    /// <summary>
    /// Null stands for the whole graph, so every edge is in it; otherwise both ends must lie
    /// strictly inside the group.
    /// </summary>
    internal virtual bool IsEdgeInGroup(Node groupNode, Edge edge)
    {
        if (groupNode == null)
        {
            return true;
        }
        Node source = edge.Source;
        Node target = edge.Target;
        return IsDescendantOf(source, groupNode) && IsDescendantOf(target, groupNode);
    }
}
