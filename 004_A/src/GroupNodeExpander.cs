/*
 * Turns a grouped graph into a flat one for a series-parallel layout, and back again. For each
 * group node except the grouping root, ExpandGroups creates an entry and an exit dummy node joined
 * by an edge. It replaces each edge that crosses group borders with a path through the dummies of
 * every group it leaves or enters, and hides the original edges. RestoreEdgeLayouts later copies
 * the routes of those paths onto the originals, and Revert deletes what was registered through
 * AddNode and AddEdge. CollectGroupRepresentatives ties each group to the decomposition-tree node
 * covering its leaves, which WrapComparers reads, and ApplyGroupLayout computes group bounds
 * around the laid-out content. The hider, the lazily rebuilt grouping support and the maps are
 * shared by all these steps.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.SeriesParallel;

internal class GroupNodeExpander
{
    /// <summary>
    /// Provider key under which the graph may carry an OrientationLayout; the bounds calculator
    /// reads orientation and mirroring from it.
    /// </summary>
    private static readonly GraphDpKey<OrientationLayout> OrientationKey = OrientationLayout.partitionOrientationKey;

    private readonly SeriesParallelContext context;
    /// <summary>
    /// Grouping view of the graph. GetGrouping replaces it whenever groupingValid is false, which
    /// RegisterDummyIds and RegisterNewNode cause.
    /// </summary>
    private GroupingSupport grouping;
    private bool groupingValid;
    /// <summary>
    /// Parent of each node as found at construction, extended by RegisterNewNode; unlike the
    /// grouping support it is never rebuilt.
    /// </summary>
    private INodeMap nodeToParent;
    /// <summary>
    /// Wrappers around the node id and parent id providers, created on first use and disposed in
    /// Reset.
    /// </summary>
    private DataProviderWrapper nodeIdMap;
    private DataProviderWrapper parentNodeIdMap;
    /// <summary>
    /// Hides and restores the crossing edges and the group nodes; GetGrouping briefly unhides nodes
    /// so a rebuilt grouping sees them all.
    /// </summary>
    private readonly LayoutGraphHider hider;
    /// <summary>
    /// All group nodes, with each group listed after the groups nested in it (see
    /// GetGroupNodesInOrder).
    /// </summary>
    private readonly NodeList groupNodes;

    // maps a representative node to the group nodes it stands for
    private readonly INodeMap representativeToGroupNodes;
    /// <summary>
    /// Maps an original node to the decomposition-tree node that AssignGroupNodes gives it.
    /// </summary>
    private readonly INodeMap nodeToDecompositionNode;
    /// <summary>
    /// Nodes and edges created during expansion or registered from outside; Revert deletes exactly
    /// these.
    /// </summary>
    private readonly NodeList addedNodes;
    private readonly EdgeList addedEdges;
    /// <summary>
    /// Maps each hidden crossing edge to the ordered list of edges replacing it, from the source
    /// side to the target side.
    /// </summary>
    private readonly IEdgeMap edgeToPath;
    /// <summary>
    /// Maps a path edge to the first crossing edge routed over it; path edges can be shared, and
    /// later originals do not overwrite the entry.
    /// </summary>
    private readonly IEdgeMap pathEdgeToOriginal;
    /// <summary>
    /// Maps a group, or the grouping root, to the entry and exit dummies of its direct child
    /// groups, which count as its leaf children.
    /// </summary>
    private readonly INodeMap groupToChildDummies;
    /// <summary>
    /// One entry and one exit dummy per expanded group; dummyToGroup is the reverse lookup for both
    /// kinds.
    /// </summary>
    private readonly INodeMap groupToInDummy;
    private readonly INodeMap groupToOutDummy;
    private readonly INodeMap dummyToGroup;
    /// <summary>
    /// Membership sets that tell entry dummies from exit dummies.
    /// </summary>
    private readonly IObjectSet inDummies;
    private readonly IObjectSet outDummies;
    /// <summary>
    /// Edges crossing at least one group border, each listed once, in the order first met.
    /// </summary>
    private readonly EdgeList crossingEdges;
    /// <summary>
    /// Providers that were on the graph before ExpandGroups installed its wrappers;
    /// RestoreEdgeLayouts puts them back.
    /// </summary>
    private IDataProvider originalEdgeLabels;
    private IDataProvider originalOutEdgeComparers;

    /// <summary>
    /// Builds the grouping support, computes the ordered group list and records every node's parent
    /// before anything is added; all other maps start empty.
    /// </summary>
    internal GroupNodeExpander(Graph graph, SeriesParallelContext context)
    {
        this.context = context;
        grouping = new GroupingSupport(graph);
        hider = new LayoutGraphHider(graph);
        groupNodes = GetGroupNodesInOrder(grouping);
        nodeToParent = Maps.CreateHashedNodeMap();
        INodeCursor nodes = graph.GetNodeCursor();
        while (nodes.Ok)
        {
            Node node = nodes.Node;
            nodeToParent.Set(node, grouping.GetParent(node));
            nodes.Next();
        }
        // The support just built matches the graph, so GetGrouping needs no rebuild yet.
        groupingValid = true;
        addedNodes = new NodeList();
        addedEdges = new EdgeList();
        edgeToPath = Maps.CreateHashedEdgeMap();
        pathEdgeToOriginal = Maps.CreateHashedEdgeMap();
        groupToChildDummies = Maps.CreateHashedNodeMap();
        groupToInDummy = Maps.CreateHashedNodeMap();
        groupToOutDummy = Maps.CreateHashedNodeMap();
        dummyToGroup = Maps.CreateHashedNodeMap();
        inDummies = new HashSet();
        outDummies = new HashSet();
        crossingEdges = new EdgeList();
        representativeToGroupNodes = Maps.CreateHashedNodeMap();
        nodeToDecompositionNode = Maps.CreateHashedNodeMap();
    }

    /// <summary>
    /// Registers the given node so it is removed again on revert.
    /// </summary>
    /// <param name="node">The node.</param>
    public virtual void AddNode(Node node)
    {
        addedNodes.Add(node);
    }

    /// <summary>
    /// Registers the given edge so it is removed again on revert.
    /// </summary>
    /// <param name="edge">The edge.</param>
    public virtual void AddEdge(Edge edge)
    {
        addedEdges.Add(edge);
    }

    /// <summary>
    /// Access to the grouping support, rebuilt if the grouping has changed.
    /// </summary>
    public virtual GroupingSupport GetGrouping()
    {
        if (!groupingValid)
        {
            // The rebuild needs every node visible: hidden nodes are remembered and unhidden, the
            // old support is disposed and a new one built, then the same nodes are hidden again.
            NodeList hiddenNodes = new NodeList(hider.GetHiddenNodeCursor());
            hider.UnhideNodes();
            Graph g = grouping.Graph;
            grouping.Dispose();
            grouping = new GroupingSupport(g);
            hider.Hide(hiddenNodes);
            groupingValid = true;
        }
        return grouping;
    }

    /// <summary>
    /// Returns the entry and exit dummy nodes created for the given group node.
    /// </summary>
    public virtual NodeList GetDummyNodes(Node node)
    {
        // Null when the node was never expanded; otherwise the entry dummy comes first, then the
        // exit dummy.
        Node inDummy = (Node)groupToInDummy.Get(node);
        Node outDummy = (Node)groupToOutDummy.Get(node);
        if (inDummy == null && outDummy == null)
            return null;
        NodeList dummies = new NodeList();
        if (inDummy != null)
            dummies.Add(inDummy);
        if (outDummy != null)
            dummies.Add(outDummy);
        return dummies;
    }

    /// <summary>
    /// Direct children without children of their own, plus the dummies of nested groups; those
    /// dummies appear only if the nested groups were expanded earlier.
    /// </summary>
    internal virtual NodeList GetLeafChildren(Node node, GroupingSupport groupingSupport)
    {
        NodeList result = new NodeList();
        INodeCursor children = groupingSupport.GetChildren(node).Nodes();
        while (children.Ok)
        {
            Node child = children.Node;
            if (!groupingSupport.HasChildren(child))
                result.Add(child);
            children.Next();
        }
        NodeList childDummies = GetChildDummies(node);
        if (childDummies != null)
            result.AddAll(childDummies);
        return result;
    }

    /// <summary>
    /// True only for entry dummies created by ExpandGroups.
    /// </summary>
    public virtual bool IsInDummy(Node node)
    {
        return inDummies.Contains(node);
    }

    /// <summary>
    /// True only for exit dummies created by ExpandGroups.
    /// </summary>
    public virtual bool IsOutDummy(Node node)
    {
        return outDummies.Contains(node);
    }

    /// <summary>
    /// Null if no child group of this node has been expanded.
    /// </summary>
    public virtual NodeList GetChildDummies(Node node)
    {
        return (NodeList)groupToChildDummies.Get(node);
    }

    /// <summary>
    /// Edge layouts are restored first, while the path edges and dummies still exist to read
    /// positions from; only then are added edges and nodes removed.
    /// </summary>
    public virtual void Revert(Graph graph)
    {
        RestoreEdgeLayouts(graph);
        RemoveAddedEdges(graph);
        RemoveAddedNodes(graph);
    }

    /// <summary>
    /// Called after RemoveAddedEdges, so the added edges are already gone when their end nodes are
    /// removed.
    /// </summary>
    private void RemoveAddedNodes(Graph graph)
    {
        INodeCursor nodes = addedNodes.Nodes();
        while (nodes.Ok)
        {
            graph.RemoveNode(nodes.Node);
            nodes.Next();
        }
    }

    private void RemoveAddedEdges(Graph graph)
    {
        IEdgeCursor edges = addedEdges.Edges();
        while (edges.Ok)
        {
            graph.RemoveEdge(edges.Edge);
            edges.Next();
        }
    }

    /// <summary>
    /// Replaces the given group nodes by entry and exit dummy nodes and reroutes
    /// all edges crossing the group borders through these dummies.
    /// </summary>
    /// <param name="graph">The graph.</param>
    /// <param name="groupingSupport">The grouping support.</param>
    /// <param name="nodes">The group nodes to expand.</param>
    public virtual void ExpandGroups(Graph graph, GroupingSupport groupingSupport, NodeList nodes)
    {
        // The caller's label provider is kept. With integrated labeling and existing labels, a
        // wrapper takes its place that answers original edges from it and path edges from
        // newEdgeLabels.
        originalEdgeLabels = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
        IEdgeMap newEdgeLabels;
        if (context != null && context.IsIntegratedEdgeLabeling() && originalEdgeLabels != null)
        {
            newEdgeLabels = Maps.CreateHashedEdgeMap();
            graph.AddDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey, new EdgeLabelDataProvider(this, newEdgeLabels));
        }
        else
        {
            newEdgeLabels = null;
        }
        // Out-edge comparers are wrapped the same way: entry dummies are served from
        // newOutEdgeComparers, but the wrapper is installed only when the graph already had such a
        // provider.
        originalOutEdgeComparers = graph.GetDataProvider(SeriesParallelLayout.OutEdgeComparerDpKey);
        HashMap newOutEdgeComparers = new HashMap();
        if (originalOutEdgeComparers != null)
        {
            graph.AddDataProvider(SeriesParallelLayout.OutEdgeComparerDpKey,
                                  new OutEdgeComparerDataProvider(this, newOutEdgeComparers));
        }
        if (context != null)
        {
            // Sorts the out-edges of every node present now, before any dummy exists, with the
            // comparer the context supplies for that node.
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                System.Collections.Generic.IComparer<object> comparer = context.GetOutEdgeComparer(node);
                if (comparer != null)
                    node.SortOutEdges(comparer);
                nodeCursor.Next();
            }
        }

        // Dummies get their own node as id, written into the map behind the id wrapper.
        INodeMap nodeIds = (INodeMap)GetNodeIdMap(graph).WrappedProvider;
        bool isLayoutGraph = graph is LayoutGraph;
        // An edge can leave one group and enter another, so it can appear in the border lists of
        // two groups; the set keeps crossingEdges free of duplicates.
        HashSet collectedEdges = new HashSet();
        INodeCursor groupCursor = nodes.Nodes();
        while (groupCursor.Ok)
        {
            Node groupNode = groupCursor.Node;
            // The grouping root is never expanded.
            if (groupNode != groupingSupport.Root)
            {
                IEdgeCursor edges = groupingSupport.GetEdgesGoingIn(groupNode).Edges();
                while (edges.Ok)
                {
                    Edge edge = edges.Edge;
                    if (collectedEdges.TryAdd(edge))
                        crossingEdges.Add(edge);
                    edges.Next();
                }
                edges = groupingSupport.GetEdgesGoingOut(groupNode).Edges();
                while (edges.Ok)
                {
                    Edge edge = edges.Edge;
                    if (collectedEdges.TryAdd(edge))
                        crossingEdges.Add(edge);
                    edges.Next();
                }

                // Entry dummy: size 1 by 1 on a layout graph, linked both ways to its group,
                // recorded for Revert.
                Node inDummy = graph.CreateNode();
                nodeIds.Set(inDummy, inDummy);
                if (isLayoutGraph)
                    ((LayoutGraph)graph).SetSize(inDummy, 1, 1);
                groupToInDummy.Set(groupNode, inDummy);
                dummyToGroup.Set(inDummy, groupNode);
                inDummies.TryAdd(inDummy);
                AddNode(inDummy);
                // With no incoming border edges, the entry dummy is linked to the first leaf child
                // with in-degree zero, in the order GetLeafChildren returns; if none exists, no
                // link is made.
                if (groupingSupport.GetEdgesGoingIn(groupNode).IsEmpty())
                {
                    Node firstSource = null;
                    INodeCursor children = GetLeafChildren(groupNode, groupingSupport).Nodes();
                    while (children.Ok)
                    {
                        if (children.Node.InDegree == 0)
                        {
                            firstSource = children.Node;
                            break;
                        }
                        children.Next();
                    }
                    if (firstSource != null)
                        AddEdge(graph.CreateEdge(inDummy, firstSource));
                }
                else if (context != null)
                {
                    // With incoming border edges, the entry dummy gets an EdgeOrderComparer that
                    // maps each outside predecessor to that predecessor's own out-edge comparer.
                    System.Collections.Generic.IDictionary<object, object> sourceToComparer = new HashMap();
                    IEdgeCursor inEdges = groupingSupport.GetEdgesGoingIn(groupNode).Edges();
                    while (inEdges.Ok)
                    {
                        Node pred = inEdges.Edge.Source;
                        sourceToComparer[pred] = context.GetOutEdgeComparer(pred);
                        inEdges.Next();
                    }
                    newOutEdgeComparers[inDummy] = new EdgeOrderComparer(this, sourceToComparer);
                }

                // Exit dummy, set up like the entry dummy.
                Node outDummy = graph.CreateNode();
                nodeIds.Set(outDummy, outDummy);
                if (isLayoutGraph)
                    ((LayoutGraph)graph).SetSize(outDummy, 1, 1);
                groupToOutDummy.Set(groupNode, outDummy);
                dummyToGroup.Set(outDummy, groupNode);
                outDummies.TryAdd(outDummy);
                AddNode(outDummy);
                // With no outgoing border edges, the first leaf child with out-degree zero is
                // linked to the exit dummy.
                if (groupingSupport.GetEdgesGoingOut(groupNode).IsEmpty())
                {
                    Node lastSink = null;
                    INodeCursor children = GetLeafChildren(groupNode, groupingSupport).Nodes();
                    while (children.Ok)
                    {
                        if (children.Node.OutDegree == 0)
                        {
                            lastSink = children.Node;
                            break;
                        }
                        children.Next();
                    }
                    if (lastSink != null)
                        AddEdge(graph.CreateEdge(lastSink, outDummy));
                }

                // The entry-to-exit edge connects the two dummies of a group even when it has no
                // border edges and no suitable leaf child.
                AddEdge(graph.CreateEdge(inDummy, outDummy));
                // Registering the pair under the parent makes both leaf children of that parent
                // when the parent is expanded later; the parent may be the grouping root.
                Node parent = groupingSupport.GetParent(groupNode);
                NodeList parentDummies = (NodeList)groupToChildDummies.Get(parent);
                if (parentDummies == null)
                {
                    parentDummies = new NodeList();
                    groupToChildDummies.Set(parent, parentDummies);
                }
                parentDummies.Add(inDummy);
                parentDummies.Add(outDummy);
            }
            groupCursor.Next();
        }

        // Per path edge, the labels moved onto it from all crossing edges that share it.
        IEdgeMap edgeToLabels = Maps.CreateHashedEdgeMap();
        IEdgeCursor crossingCursor = crossingEdges.Edges();
        while (crossingCursor.Ok)
        {
            Edge edge = crossingCursor.Edge;
            Node source = edge.Source;
            Node target = edge.Target;
            // Only groups below the nearest common ancestor are left or entered, so both climbs
            // stop there.
            Node commonAncestor = groupingSupport.GetNearestCommonAncestor(source, target);
            EdgeList path = new EdgeList();

            // Climbs from the source: one edge from the current node to the exit dummy of each
            // enclosing group. An existing edge is reused, so parallel crossings share it.
            Node sourceSide = source;
            for (Node parent = groupingSupport.GetParent(source); parent != commonAncestor; parent = groupingSupport.GetParent(parent))
            {
                Node outDummy = (Node)groupToOutDummy.Get(parent);
                Edge pathEdge = sourceSide.GetEdgeTo(outDummy);
                if (pathEdge == null)
                {
                    pathEdge = graph.CreateEdge(sourceSide, outDummy);
                    AddEdge(pathEdge);
                }
                path.Add(pathEdge);
                if (pathEdgeToOriginal.Get(pathEdge) == null)
                    pathEdgeToOriginal.Set(pathEdge, edge);
                sourceSide = pathEdge.Target;
            }

            // Target-side edges are all inserted at this index, so each lands before the
            // previously inserted one; the result runs from the outermost group inward toward the
            // target.
            int insertIndex = path.Count;
            Node targetSide = target;
            for (Node parent = groupingSupport.GetParent(target); parent != commonAncestor; parent = groupingSupport.GetParent(parent))
            {
                Node inDummy = (Node)groupToInDummy.Get(parent);
                Edge pathEdge = targetSide.GetEdgeFrom(inDummy);
                if (pathEdge == null)
                {
                    pathEdge = graph.CreateEdge(inDummy, targetSide);
                    AddEdge(pathEdge);
                }
                path.Insert(insertIndex, pathEdge);
                if (pathEdgeToOriginal.Get(pathEdge) == null)
                    pathEdgeToOriginal.Set(pathEdge, edge);
                targetSide = pathEdge.Source;
            }

            // The connecting edge joins the outermost exit dummy to the outermost entry dummy and
            // sits between both halves. Example: source s in group A inside B, target t in group
            // C, common ancestor the root. The path is s to outA, outA to outB, outB to inC, inC
            // to t. If the source lies directly in the common ancestor, sourceSide is s itself.
            Edge connectingEdge = targetSide.GetEdgeFrom(sourceSide);
            if (connectingEdge == null)
            {
                connectingEdge = graph.CreateEdge(sourceSide, targetSide);
                AddEdge(connectingEdge);
            }
            path.Insert(insertIndex, connectingEdge);
            if (pathEdgeToOriginal.Get(connectingEdge) == null)
                pathEdgeToOriginal.Set(connectingEdge, edge);

            // Labels of the original are moved onto its path. After preprocessing for the downward
            // direction, labels placed at the target go to the last path edge and all others to
            // the first.
            if (context != null && context.IsIntegratedEdgeLabeling() && newEdgeLabels != null
                && originalEdgeLabels.Get(edge) != null)
            {
                LabelLayoutData[] labels = (LabelLayoutData[])originalEdgeLabels.Get(edge);
                System.Collections.Generic.IList<object> sourceLabels = new ObjectArrayList();
                System.Collections.Generic.IList<object> targetLabels = new ObjectArrayList();
                EdgeLabelOrientationSupport orientationSupport = context.LabelOrientationSupport();
                for (int i = 0; i < labels.Length; i++)
                {
                    LabelLayoutData label = labels[i];
                    orientationSupport.PreProcessLabel(graph, label, Direction.Down);
                    if (label.PreferredPlacementDescriptor.IsAtTarget)
                        targetLabels.Add(label);
                    else
                        sourceLabels.Add(label);
                }
                // A path edge can carry labels from several crossing edges. The accumulated list
                // is copied into a fresh array each time, so newEdgeLabels holds the full set.
                if (!CollectionExtensions.IsEmptyCollection<object>(sourceLabels))
                {
                    Edge firstEdge = path.FirstEdge();
                    System.Collections.Generic.IList<object> labelsOfEdge = (System.Collections.Generic.IList<object>)edgeToLabels.Get(firstEdge);
                    if (labelsOfEdge == null)
                    {
                        labelsOfEdge = new ObjectArrayList();
                        edgeToLabels.Set(firstEdge, labelsOfEdge);
                    }
                    CollectionExtensions.TryAddRange<object>(labelsOfEdge, sourceLabels);
                    newEdgeLabels.Set(firstEdge, CollectionExtensions.CopyToArray<object>(labelsOfEdge, new LabelLayoutData[labelsOfEdge.Count]));
                }
                if (!CollectionExtensions.IsEmptyCollection<object>(targetLabels))
                {
                    Edge lastEdge = path.LastEdge();
                    System.Collections.Generic.IList<object> labelsOfEdge = (System.Collections.Generic.IList<object>)edgeToLabels.Get(lastEdge);
                    if (labelsOfEdge == null)
                    {
                        labelsOfEdge = new ObjectArrayList();
                        edgeToLabels.Set(lastEdge, labelsOfEdge);
                    }
                    CollectionExtensions.TryAddRange<object>(labelsOfEdge, targetLabels);
                    newEdgeLabels.Set(lastEdge, CollectionExtensions.CopyToArray<object>(labelsOfEdge, new LabelLayoutData[labelsOfEdge.Count]));
                }
            }
            edgeToPath.Set(edge, path);
            crossingCursor.Next();
        }

        // Once every path exists, the context applies each crossing edge's descriptor to the edges
        // of its path.
        if (context != null)
        {
            IEdgeCursor edges = crossingEdges.Edges();
            while (edges.Ok)
            {
                Edge edge = edges.Edge;
                context.ApplyDescriptorToEdges(edge, (EdgeList)edgeToPath.Get(edge));
                edges.Next();
            }
        }
        // The originals are hidden so the layout sees only the dummy paths; RestoreEdgeLayouts and
        // UnhideGroupEdges show them again.
        hider.Hide(crossingEdges);
    }

    /// <summary>
    /// Restores the hidden crossing edges and routes them along their replacement paths.
    /// </summary>
    public virtual void RestoreEdgeLayouts(Graph graph)
    {
        // With nothing rerouted the method returns at once, before the provider lines at its end.
        if (crossingEdges.IsEmpty())
            return;
        hider.UnhideEdges(crossingEdges);
        if (graph is LayoutGraph)
        {
            LayoutGraph layoutGraph = (LayoutGraph)graph;
            IEdgeCursor edges = crossingEdges.Edges();
            while (edges.Ok)
            {
                Edge edge = edges.Edge;
                EdgeList path = (EdgeList)edgeToPath.Get(edge);
                IEdgeLayout edgeLayout = layoutGraph.GetLayout(edge);
                // The original edge takes the start point of the first path edge and the end point
                // of the last, both as relative points.
                edgeLayout.SourcePoint = layoutGraph.GetSourcePointRel(path.FirstEdge());
                edgeLayout.TargetPoint = layoutGraph.GetTargetPointRel(path.LastEdge());
                edgeLayout.ClearPoints();
                // Bends are concatenated along the path. For every path edge after the first, its
                // absolute start point, on a dummy, is added as a bend. Example: a three-edge path
                // with bend b1 on edge one and b2 on edge three yields b1, start of edge two,
                // start of edge three, b2.
                IEdgeCursor pathEdges = path.Edges();
                while (pathEdges.Ok)
                {
                    Edge pathEdge = pathEdges.Edge;
                    IEdgeLayout pathLayout = layoutGraph.GetLayout(pathEdge);
                    if (pathEdge != path.FirstEdge())
                    {
                        YPoint sourcePoint = layoutGraph.GetSourcePointAbs(pathEdge);
                        edgeLayout.AddPoint(sourcePoint.X, sourcePoint.Y);
                    }
                    for (int i = 0; i < pathLayout.PointCount(); i++)
                    {
                        YPoint bend = pathLayout.GetPoint(i);
                        edgeLayout.AddPoint(bend.X, bend.Y);
                    }
                    pathEdges.Next();
                }
                edges.Next();
            }
        }
        // Puts back the providers replaced in ExpandGroups.
        if (originalEdgeLabels != null)
            graph.AddDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey, originalEdgeLabels);
        if (originalOutEdgeComparers != null)
            graph.AddDataProvider(SeriesParallelLayout.OutEdgeComparerDpKey, originalOutEdgeComparers);
    }

    /// <summary>
    /// Gets the original edge before the group expansion.
    /// </summary>
    public virtual Edge GetOriginalEdge(Edge edge)
    {
        // Edges that are not path edges map to themselves.
        if (pathEdgeToOriginal.Get(edge) != null)
            return (Edge)pathEdgeToOriginal.Get(edge);
        return edge;
    }

    /// <summary>
    /// Gets all group nodes of the given graph.
    /// </summary>
    /// <param name="graph">The graph.</param>
    public static NodeList GetGroupNodes(LayoutGraph graph)
    {
        NodeList result = new NodeList();
        // For a flat graph no support is built and the list stays empty; the temporary support is
        // disposed after the scan.
        if (!GroupingSupport.IsFlat(graph))
        {
            GroupingSupport groupingSupport = new GroupingSupport(graph);
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (groupingSupport.HasChildren(node))
                    result.Add(node);
                nodeCursor.Next();
            }
            groupingSupport.Dispose();
        }
        return result;
    }

    /// <summary>
    /// Assigns the group nodes to the nodes of the decomposition tree that represent them.
    /// </summary>
    public virtual void CollectGroupRepresentatives(LayoutGraph graph, Node root)
    {
        // Uses the group list from the constructor; without groups nothing is computed.
        if (!groupNodes.IsEmpty())
        {
            // Tree layers feed GetMinLevelCommonAncestor, and the assignment gives original nodes
            // their decomposition nodes.
            INodeMap nodeToLayer = MapNodesToLayers(graph, root);
            AssignGroupNodes(graph, root);

            INodeCursor groupCursor = groupNodes.Nodes();
            while (groupCursor.Ok)
            {
                Node groupNode = groupCursor.Node;
                // Leaves come through GetGrouping, which rebuilds the grouping if dummies or new
                // nodes were registered.
                NodeList leaves = GetLeafDescendants(groupNode, GetGrouping());
                if (!leaves.IsEmpty())
                {
                    // Several groups can share one representative; they are kept in a list in
                    // group order, nested groups first.
                    Node representative = GetGroupRepresentative(root, leaves, nodeToLayer);
                    if (representativeToGroupNodes.Get(representative) == null)
                    {
                        NodeList represented = new NodeList(groupNode);
                        representativeToGroupNodes.Set(representative, represented);
                    }
                    else
                    {
                        ((NodeList)representativeToGroupNodes.Get(representative)).Add(groupNode);
                    }
                }
                groupCursor.Next();
            }
        }
    }

    /// <summary>
    /// Collects all group nodes, innermost groups first.
    /// </summary>
    /// <param name="groupingSupport">The grouping support.</param>
    public static NodeList GetGroupNodesInOrder(GroupingSupport groupingSupport)
    {
        NodeList groupNodes = new NodeList();
        // Starts from the root's children and keeps only nodes with children. A group enters the
        // work list only after its parent was added to groupNodes, so reversing puts every group
        // after all groups nested in it.
        NodeList nodesToProcess = new NodeList(groupingSupport.GetChildren(groupingSupport.Root));

        while (!nodesToProcess.IsEmpty())
        {
            Node node = nodesToProcess.PopNode();
            if (groupingSupport.HasChildren(node))
            {
                groupNodes.Add(node);
                nodesToProcess.AddAll(groupingSupport.GetChildren(node));
            }
        }
        groupNodes.Reverse();

        return groupNodes;
    }

    /// <summary>
    /// Layer of each decomposition-tree node as its breadth-first depth from source. The int array
    /// is indexed by node index, so indices must lie below NodeCount.
    /// </summary>
    private static INodeMap MapNodesToLayers(Graph graph, Node source)
    {
        INodeMap originalNodePositions = Maps.CreateIndexNodeMap(new int[graph.NodeCount]);
        Bfs.GetLayers(graph, new NodeList(source), originalNodePositions);
        return originalNodePositions;
    }

    /// <summary>
    /// Get all nodes of group that are not grouped on their own.
    /// </summary>
    /// <param name="groupNode">The group node.</param>
    /// <param name="groupingSupport">The grouping support.</param>
    public static NodeList GetLeafDescendants(Node groupNode, GroupingSupport groupingSupport)
    {
        NodeList descendants = groupingSupport.GetDescendants(groupNode);
        NodeList descendantNodes = new NodeList();
        INodeCursor nodes = descendants.Nodes();
        while (nodes.Ok)
        {
            Node node = nodes.Node;
            if (!groupingSupport.HasChildren(node))
                descendantNodes.Add(node);
            nodes.Next();
        }
        return descendantNodes;
    }

    /// <summary>
    /// Maps the original nodes to the nodes of the decomposition tree they belong to.
    /// </summary>
    /// <param name="graph">The decomposition tree.</param>
    /// <param name="root">The root of the decomposition tree.</param>
    private void AssignGroupNodes(LayoutGraph graph, Node root)
    {
        // Iterative traversal from the root. Adding each popped node at the front reverses the
        // visiting order, so every node comes after all its descendants and the root comes last.
        YList stack = new YList();
        NodeList preorderList = new NodeList();
        stack.Push(root);
        while (!stack.IsEmpty())
        {
            Node node = (Node)stack.Pop();
            preorderList.AddFirst(node);
            INodeCursor successors = node.GetSuccessorCursor();
            while (successors.Ok)
            {
                stack.Push(successors.Node);
                successors.Next();
            }
        }

        // Each tree node carries a NodeRelation giving the original source and target it spans.
        IDataProvider nodeDP = graph.GetDataProvider(SeriesParallelDecomposer.DecompositionNodesKey);
        INodeCursor nodes = preorderList.Nodes();
        while (nodes.Ok)
        {
            Node node = nodes.Node;
            NodeRelation info = (NodeRelation)nodeDP.Get(node);
            // The root claims the overall source and target.
            if (node.Equals(root))
            {
                nodeToDecompositionNode.Set(info.Source(), node);
                nodeToDecompositionNode.Set(info.Target(), node);
            }

            // A node of kind 1 claims the original node shared by its first and last child: first
            // child's source equal to last child's target, or the reverse. Ancestors come later
            // and overwrite, so a node ends up with the highest tree node that claims it.
            if (info.Kind() == 1)
            {
                NodeRelation info1 = (NodeRelation)nodeDP.Get(node.FirstOutEdge.Target);
                NodeRelation info2 = (NodeRelation)nodeDP.Get(node.LastOutEdge.Target);
                Node o1 = info1.Source();
                Node o2 = info2.Source();
                if (o1.Equals(info2.Target()))
                {
                    nodeToDecompositionNode.Set(o1, node);
                }
                else if (o2.Equals(info1.Target()))
                {
                    nodeToDecompositionNode.Set(o2, node);
                }
            }
            nodes.Next();
        }
    }

    /// <summary>
    /// Gets the common ancestor of the given nodes in the decomposition tree.
    /// </summary>
    /// <param name="root">The root of the decomposition tree.</param>
    /// <param name="nodes">The nodes.</param>
    /// <param name="originalNodePositions">The layers of the decomposition tree nodes.</param>
    public virtual Node GetGroupRepresentative(Node root, NodeList nodes, INodeMap originalNodePositions)
    {
        // Folds the common ancestor over the decomposition nodes of all given nodes, starting with
        // the first. Reaching the root ends the search, since no node lies higher.
        Node min = (Node)nodeToDecompositionNode.Get(nodes.FirstNode());
        INodeCursor nodeCursor = nodes.Nodes();
        while (nodeCursor.Ok)
        {
            Node nextNode = (Node)nodeToDecompositionNode.Get(nodeCursor.Node);
            min = GetMinLevelCommonAncestor(min, nextNode, originalNodePositions);
            if (min == root)
                return root;
            nodeCursor.Next();
        }
        return min;
    }

    /// <summary>
    /// Gets the nearest common ancestor of two nodes in a tree by their layers.
    /// </summary>
    /// <param name="node1">node 1.</param>
    /// <param name="node2">node 2.</param>
    /// <param name="originalNodePositions">The layers of the tree nodes.</param>
    private Node GetMinLevelCommonAncestor(Node node1, Node node2, INodeMap originalNodePositions)
    {
        if (node1 == node2)
            return node1;
        // A tree parent is the source of a node's first in-edge. The deeper node climbs until both
        // layers match, then both climb together until they meet. Example: layers 2 and 4 give two
        // climbs of node2 alone, then joint climbs.
        Node smallerNode = node1;
        Node biggerNode = node2;
        while (originalNodePositions.GetInt(smallerNode) < originalNodePositions.GetInt(biggerNode))
        {
            biggerNode = biggerNode.FirstInEdge.Source;
        }
        while (originalNodePositions.GetInt(smallerNode) > originalNodePositions.GetInt(biggerNode))
        {
            smallerNode = smallerNode.FirstInEdge.Source;
        }
        while (smallerNode != biggerNode)
        {
            smallerNode = smallerNode.FirstInEdge.Source;
            biggerNode = biggerNode.FirstInEdge.Source;
        }
        return smallerNode;
    }

    /// <summary>
    /// Hides all group nodes.
    /// </summary>
    public virtual void HideGroupNodes()
    {
        // Hiding also takes the group nodes out of the graph the layout sees; UnhideGroupNodes
        // reverses it.
        if (!groupNodes.IsEmpty())
        {
            hider.Hide(groupNodes);
        }
    }

    /// <summary>
    /// Unhides all group nodes.
    /// </summary>
    public virtual void UnhideGroupNodes()
    {
        if (!groupNodes.IsEmpty())
        {
            hider.UnhideNodes(groupNodes, true);
        }
    }

    /// <summary>
    /// A node that represents groups gets the locator wrapped once per represented group, each
    /// wrapper around the previous one, in list order. Other nodes get the locator unchanged.
    /// </summary>
    public virtual INodeLocator WrapComparers(INodeLocator locator, Node node)
    {
        if (representativeToGroupNodes.Get(node) != null)
        {
            NodeList represented = (NodeList)representativeToGroupNodes.Get(node);
            INodeLocator result = null;
            INodeCursor nodeCursor = represented.Nodes();
            while (nodeCursor.Ok)
            {
                Node groupNode = nodeCursor.Node;
                if (result == null)
                    result = new HaloNodeLayoutProvider(locator, groupNode);
                else
                    result = new HaloNodeLayoutProvider(result, groupNode);
                nodeCursor.Next();
            }
            return result;
        }
        return locator;
    }

    /// <summary>
    /// Shows the original crossing edges again without removing their paths.
    /// </summary>
    public virtual void UnhideGroupEdges()
    {
        hider.UnhideEdges(crossingEdges);
    }

    /// <summary>
    /// Hides the original crossing edges again, as at the end of ExpandGroups.
    /// </summary>
    public virtual void HideGroupEdges()
    {
        hider.Hide(crossingEdges);
    }

    /// <summary>
    /// Runs a recursive group layout whose core layout does nothing, so only group bounds are
    /// computed, by GroupBoundsCalculator. Dummies are first registered with ids and parent ids so
    /// the group layout sees them inside their groups.
    /// </summary>
    public virtual void ApplyGroupLayout(LayoutGraph graph, SeriesParallelContext layoutContext)
    {
        RecursiveGroupLayout groupLayout = new RecursiveGroupLayout(RecursiveGroupLayout.NullLayout) { ConsiderEmptyGroups = false };
        RegisterDummyIds(graph);
        HashSet groupNodeSet = new HashSet(groupNodes);
        groupLayout.GroupBoundsCalculator = new GroupBoundsCalculator(this, layoutContext, groupNodeSet);
        groupLayout.ApplyLayout(graph);
    }

    /// <summary>
    /// Grows the rectangle to the node's minimum size, if one is set, keeping its center; it never
    /// shrinks. Example: width 40 at x 100 with minimum 60 becomes width 60 at x 90; height works
    /// the same way.
    /// </summary>
    internal static Rectangle2D ApplyMinimumSize(LayoutGraph graph, Node node, double x, double y, double width, double height)
    {
        Rectangle2D bounds = new Rectangle2D(x, y, width, height);
        IDataProvider minimumSizes = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
        if (minimumSizes != null)
        {
            YDimension minimumSize = (YDimension)minimumSizes.Get(node);
            if (minimumSize != null)
            {
                double minWidth = minimumSize.WidthValue;
                double minHeight = minimumSize.HeightValue;
                double newX = bounds.X;
                double newY = bounds.Y;
                double newWidth = bounds.Width;
                double newHeight = bounds.Height;
                if (newWidth < minWidth)
                {
                    double delta = 0.5 * (minWidth - newWidth);
                    newX -= delta;
                    newWidth = minWidth;
                }
                if (newHeight < minHeight)
                {
                    double delta = 0.5 * (minHeight - newHeight);
                    newY -= delta;
                    newHeight = minHeight;
                }
                if (newWidth != bounds.Width || newHeight != bounds.Height)
                {
                    bounds.SetFrame(newX, newY, newWidth, newHeight);
                }
            }
        }
        return bounds;
    }

    /// <summary>
    /// Gives each dummy its own node as id and its group's id as parent id. Clearing groupingValid
    /// makes the next GetGrouping rebuild with the dummies inside their groups.
    /// </summary>
    private void RegisterDummyIds(Graph graph)
    {
        if (groupNodes != null && !groupNodes.IsEmpty())
        {
            INodeMap nodeIds = (INodeMap)GetNodeIdMap(graph).WrappedProvider;
            INodeMap parentIds = (INodeMap)GetParentNodeIdMap(graph).WrappedProvider;
            INodeCursor groupCursor = groupNodes.Nodes();
            while (groupCursor.Ok)
            {
                Node groupNode = groupCursor.Node;
                NodeList dummies = GetDummyNodes(groupNode);
                if (dummies != null)
                {
                    INodeCursor dummyCursor = dummies.Nodes();
                    while (dummyCursor.Ok)
                    {
                        Node dummy = dummyCursor.Node;
                        nodeIds.Set(dummy, dummy);
                        parentIds.Set(dummy, GetNodeIdMap(graph).Get(groupNode));
                        dummyCursor.Next();
                    }
                }
                groupCursor.Next();
            }
            groupingValid = false;
        }
    }

    /// <summary>
    /// Shows all hidden elements and releases the grouping and the id wrappers. Afterwards grouping
    /// is null, so the expander should not be used again. Maps other than the lists cleared here
    /// keep their content.
    /// </summary>
    public virtual void Reset()
    {
        hider.UnhideAll();
        grouping.Dispose();
        grouping = null;
        if (nodeIdMap != null)
            nodeIdMap.Dispose();
        if (parentNodeIdMap != null)
            parentNodeIdMap.Dispose();
        groupNodes.Clear();
        addedNodes.Clear();
        addedEdges.Clear();
        crossingEdges.Clear();
    }

    /// <summary>
    /// Registers a newly created node with the group of the source of the given edge.
    /// </summary>
    /// <param name="node">The new node.</param>
    /// <param name="edge">The edge whose source determines the parent.</param>
    public virtual void RegisterNewNode(Node node, Edge edge)
    {
        // Needs a non-null context. The parent depends on the edge's source: after an entry dummy
        // the node is inside that dummy's group; after an exit dummy it goes to that group's
        // parent; otherwise it shares the source's recorded parent.
        LayoutGraph graph = context.Graph();
        if (!GroupingSupport.IsGrouped(graph))
            return;
        Node source = edge.Source;
        Node parent;
        if (IsInDummy(source))
        {
            parent = (Node)dummyToGroup.Get(source);
        }
        else if (IsOutDummy(source))
        {
            parent = (Node)nodeToParent.Get((Node)dummyToGroup.Get(source));
        }
        else
        {
            parent = (Node)nodeToParent.Get(source);
        }
        DataProviderWrapper nodeIds = GetNodeIdMap(graph);
        DataProviderWrapper parentIds = GetParentNodeIdMap(graph);
        INodeMap nodeIdMapData = (INodeMap)nodeIds.WrappedProvider;
        INodeMap parentIdMapData = (INodeMap)parentIds.WrappedProvider;
        nodeIdMapData.Set(node, node);
        // Without a parent, only the id is set.
        if (parent != null)
        {
            parentIdMapData.Set(node, nodeIds.Get(parent));
            nodeToParent.Set(node, parent);
        }
        // The new ids change membership, so the grouping support is rebuilt on next access.
        groupingValid = false;
    }

    /// <summary>
    /// Created once; later calls return the same wrapper whatever graph is passed.
    /// </summary>
    internal virtual DataProviderWrapper GetNodeIdMap(Graph graph)
    {
        if (nodeIdMap == null)
            nodeIdMap = DataProviderWrapper.CreateForNodes(graph, GroupingKeys.NodeIdDpKey);
        return nodeIdMap;
    }

    internal virtual DataProviderWrapper GetParentNodeIdMap(Graph graph)
    {
        if (parentNodeIdMap == null)
            parentNodeIdMap = DataProviderWrapper.CreateForNodes(graph, GroupingKeys.ParentNodeIdDpKey);
        return parentNodeIdMap;
    }

    /// <summary>
    /// Label provider installed during expansion: edges the original provider knows keep their
    /// labels, and path edges get those collected in newLabels.
    /// </summary>
    private sealed class EdgeLabelDataProvider : DataProviderAdapter
    {
        private readonly IEdgeMap newLabels;
        private readonly GroupNodeExpander expander;

        public EdgeLabelDataProvider(GroupNodeExpander expander, IEdgeMap newLabels)
        {
            this.expander = expander;
            this.newLabels = newLabels;
        }

        public override object Get(object dataHolder)
        {
            if (expander.originalEdgeLabels.Get(dataHolder) != null)
                return expander.originalEdgeLabels.Get(dataHolder);
            return newLabels.Get(dataHolder);
        }
    }

    /// <summary>
    /// Comparer provider installed during expansion: original entries win, and entry dummies fall
    /// back to their EdgeOrderComparer.
    /// </summary>
    private sealed class OutEdgeComparerDataProvider : DataProviderAdapter
    {
        private readonly HashMap newComparers;
        private readonly GroupNodeExpander expander;

        public OutEdgeComparerDataProvider(GroupNodeExpander expander, HashMap newComparers)
        {
            this.expander = expander;
            this.newComparers = newComparers;
        }

        public override object Get(object dataHolder)
        {
            if (expander.originalOutEdgeComparers.Get(dataHolder) != null)
                return expander.originalOutEdgeComparers.Get(dataHolder);
            return newComparers[dataHolder];
        }
    }

    /// <summary>
    /// Group bounds: the box around the content without the group's own dummies, widened by node
    /// labels of non-group nodes and by edge labels, enlarged by the base class, then grown to the
    /// minimum size.
    /// </summary>
    private sealed class GroupBoundsCalculator : InsetsGroupBoundsCalculator
    {
        private readonly SeriesParallelContext context;
        private readonly HashSet groupNodeSet;
        private readonly GroupNodeExpander expander;

        public GroupBoundsCalculator(GroupNodeExpander expander, SeriesParallelContext context, HashSet groupNodeSet)
            : base(null, null)
        {
            this.expander = expander;
            this.context = context;
            this.groupNodeSet = groupNodeSet;
        }

        public override Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
        {
            Rectangle2D bounds = GetGroupBoundingBox(graph, groupNode);
            if (context.ConsiderNodeLabels())
            {
                IDataProvider nodeLabels = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
                if (nodeLabels != null)
                {
                    INodeCursor nodes = graph.GetNodeCursor();
                    while (nodes.Ok)
                    {
                        Node node = nodes.Node;
                        if (!groupNodeSet.Contains(node))
                        {
                            LabelLayoutData[] labels = (LabelLayoutData[])nodeLabels.Get(node);
                            if (labels != null)
                            {
                                for (int i = 0; i < labels.Length; i++)
                                {
                                    LabelLayoutData label = labels[i];
                                    // Labels with zero or negative width or height are skipped.
                                    if (!(label.Bounds.Width <= 0) && !(label.Bounds.Height <= 0))
                                    {
                                        YRectangle box = label.Bounds.BoundingBox;
                                        bounds.Add(box.X, box.Y);
                                        bounds.Add(box.X + box.Width, box.Y + box.Height);
                                    }
                                }
                            }
                        }
                        nodes.Next();
                    }
                }
            }
            if (context.IsIntegratedEdgeLabeling())
            {
                IDataProvider edgeLabels = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
                if (edgeLabels != null)
                {
                    IEdgeCursor edges = graph.GetEdgeCursor();
                    while (edges.Ok)
                    {
                        Edge edge = edges.Edge;
                        LabelLayoutData[] labels = (LabelLayoutData[])edgeLabels.Get(edge);
                        if (labels != null)
                        {
                            for (int i = 0; i < labels.Length; i++)
                            {
                                LabelLayoutData label = labels[i];
                                if (!(label.Bounds.Width <= 0) && !(label.Bounds.Height <= 0))
                                {
                                    YRectangle box = label.Bounds.BoundingBox;
                                    // Edge label boxes are mapped through the orientation by their
                                    // center. For right-to-left and left-to-right the axes swap,
                                    // so width and height trade places, and mirroring changes
                                    // signs. Example, not mirrored, right-to-left: center (10, 20)
                                    // with half sizes 5 and 3 gives x from -23 to -17 and y from 5
                                    // to 15.
                                    double halfWidth = box.Width * 0.5;
                                    double halfHeight = box.Height * 0.5;
                                    double centerX = box.X + halfWidth;
                                    double centerY = box.Y + halfHeight;
                                    if (IsMirrored(graph))
                                    {
                                        switch (GetOrientation(graph))
                                        {
                                            case LayoutOrientation.TopToBottom:
                                                bounds.Add(-centerX - halfWidth, centerY - halfHeight);
                                                bounds.Add(-centerX + halfWidth, centerY + halfHeight);
                                                break;
                                            case LayoutOrientation.RightToLeft:
                                                bounds.Add(centerY - halfHeight, centerX - halfWidth);
                                                bounds.Add(centerY + halfHeight, centerX + halfWidth);
                                                break;
                                            case LayoutOrientation.BottomToTop:
                                                bounds.Add(centerX - halfWidth, -centerY - halfHeight);
                                                bounds.Add(centerX + halfWidth, -centerY + halfHeight);
                                                break;
                                            case LayoutOrientation.LeftToRight:
                                                bounds.Add(-centerY - halfHeight, -centerX - halfWidth);
                                                bounds.Add(-centerY + halfHeight, -centerX + halfWidth);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (GetOrientation(graph))
                                        {
                                            case LayoutOrientation.TopToBottom:
                                                bounds.Add(centerX - halfWidth, centerY - halfHeight);
                                                bounds.Add(centerX + halfWidth, centerY + halfHeight);
                                                break;
                                            case LayoutOrientation.RightToLeft:
                                                bounds.Add(-centerY - halfHeight, centerX - halfWidth);
                                                bounds.Add(-centerY + halfHeight, centerX + halfWidth);
                                                break;
                                            case LayoutOrientation.BottomToTop:
                                                bounds.Add(-centerX - halfWidth, -centerY - halfHeight);
                                                bounds.Add(-centerX + halfWidth, -centerY + halfHeight);
                                                break;
                                            case LayoutOrientation.LeftToRight:
                                                bounds.Add(centerY - halfHeight, -centerX - halfWidth);
                                                bounds.Add(centerY + halfHeight, -centerX + halfWidth);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        edges.Next();
                    }
                }
            }
            Rectangle2D enlarged = CreateEnlargedBounds(graph, groupNode, children, bounds);
            return ApplyMinimumSize(graph, groupNode, enlarged.X, enlarged.Y, enlarged.Width, enlarged.Height);
        }

        /// <summary>
        /// Bounding box of the graph's nodes and edges, leaving out this group's entry and exit
        /// dummies and every edge touching them.
        /// </summary>
        internal Rectangle2D GetGroupBoundingBox(LayoutGraph graph, Node groupNode)
        {
            HashSet dummies = new HashSet(expander.GetDummyNodes(groupNode));
            NodeList nodes = new NodeList();
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (!dummies.Contains(node))
                    nodes.Add(node);
                nodeCursor.Next();
            }
            EdgeList edges = new EdgeList();
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                if (!dummies.Contains(edge.Source) && !dummies.Contains(edge.Target))
                    edges.Add(edge);
                edgeCursor.Next();
            }
            return LayoutGraphUtilities.GetBoundingBox(graph, nodes.Nodes(), edges.Edges(), false, false, true);
        }

        /// <summary>
        /// Without an orientation provider the layout counts as not mirrored and GetOrientation
        /// reports top-to-bottom.
        /// </summary>
        internal bool IsMirrored(Graph graph)
        {
            IDataProvider orientationProvider = graph.GetDataProvider(OrientationKey);
            if (orientationProvider != null)
            {
                OrientationLayout orientationLayout = (OrientationLayout)orientationProvider.Get(graph);
                return orientationLayout.IsOrientationMirrored(orientationLayout.Orientation);
            }
            return false;
        }

        internal LayoutOrientation GetOrientation(Graph graph)
        {
            IDataProvider orientationProvider = graph.GetDataProvider(OrientationKey);
            if (orientationProvider != null)
                return ((OrientationLayout)orientationProvider.Get(graph)).Orientation;
            return LayoutOrientation.TopToBottom;
        }
    }

    /// <summary>
    /// Orders the out-edges of an entry dummy by the crossing edges they stand for. Edges from
    /// different original sources go by source index; edges from the same source go by that
    /// source's own out-edge comparer.
    /// </summary>
    private class EdgeOrderComparer : System.Collections.Generic.IComparer<object>
    {
        private readonly System.Collections.Generic.IDictionary<object, object> sourceToOutEdgeComparer;
        private readonly GroupNodeExpander expander;

        public EdgeOrderComparer(GroupNodeExpander expander, System.Collections.Generic.IDictionary<object, object> sourceToOutEdgeComparer)
        {
            this.expander = expander;
            this.sourceToOutEdgeComparer = sourceToOutEdgeComparer;
        }

        public virtual int Compare(object edge1, object edge2)
        {
            // Path edges map back to the first crossing edge routed over them, so two crossings
            // sharing a path edge compare as that one.
            Edge e = expander.GetOriginalEdge((Edge)edge1);
            Edge f = expander.GetOriginalEdge((Edge)edge2);
            Node source1 = e.Source;
            Node source2 = f.Source;
            if (source1 != source2)
                return Comparers.CompareInts(source1.Index, source2.Index);
            return ((System.Collections.Generic.IComparer<object>)sourceToOutEdgeComparer[source1]).Compare(e, f);
        }
    }
}
