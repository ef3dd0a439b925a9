/*
 * Creates and removes the helper nodes and edges that a hierarchic layout inserts into a
 * LayoutGraph, such as proxies, bend and dummy nodes, group border nodes, bus nodes and distance
 * nodes, and registers matching node data and edge data in nodeDataMap and edgeDataMap. The
 * constructor captures the graph's data providers once. The collaborator setters must run before
 * InsertEdge, SplitEdge or the layer methods, because those call the stored router, layering
 * stage, group hierarchy and handlers directly. Most create methods build a zero- or small-size
 * node, attach data and add it to a layer. The matching destroy methods fold the helper's position
 * back into the real edge as bend points and then remove the helper. Proxy creation stores
 * relative port points in two caches that DestroyProxyNode reads back, so a proxy must be
 * destroyed by the same instance that created it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EdgeRoutingStyle = zaldaNia.Layout.Hierarchic.EdgeRoutingStyle;
using HierarchicLayout = zaldaNia.Layout.Hierarchic.HierarchicLayout;
using HierarchicLayoutCore = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore;
using IEdgeData = zaldaNia.Layout.Hierarchic.IEdgeData;
using IEdgeLayout = zaldaNia.Layout.IEdgeLayout;
using IItemFactory = zaldaNia.Layout.Hierarchic.IItemFactory;
using ILayer = zaldaNia.Layout.Hierarchic.ILayer;
using ILayers = zaldaNia.Layout.Hierarchic.ILayers;
using ILayoutDataProvider = zaldaNia.Layout.Hierarchic.ILayoutDataProvider;
using INodeData = zaldaNia.Layout.Hierarchic.INodeData;
using INodeLayout = zaldaNia.Layout.INodeLayout;
using LabelLayoutData = zaldaNia.Layout.LabelLayoutData;
using LayerType = zaldaNia.Layout.Hierarchic.LayerType;
using LayoutGraph = zaldaNia.Layout.LayoutGraph;
using NodeDataType = zaldaNia.Layout.Hierarchic.NodeDataType;
using NodeHalo = zaldaNia.Layout.NodeHalo;
using SwimlaneDescriptor = zaldaNia.Layout.Hierarchic.SwimlaneDescriptor;
using Edge = zaldaNia.Algorithms.Edge;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using GraphElementInsertion = zaldaNia.Algorithms.GraphElementInsertion;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using IEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using IList = System.Collections.IList;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using ListCell = zaldaNia.Algorithms.ListCell;
using Node = zaldaNia.Algorithms.Node;
using YList = zaldaNia.Algorithms.YList;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Implements IItemFactory for the hierarchic layout. Every created element gets its data written
/// straight into the node or edge map, replacing any entry that was there before.
/// </summary>
internal sealed class HierarchicItemFactory : IItemFactory
{
    private readonly LayoutGraph graph;
    private readonly ILayoutDataProvider layoutData;
    /// <summary>
    /// Used by InsertEdge to flip an edge whose target lies in a lower layer index than its source.
    /// </summary>
    private IEdgeReverser edgeReverser;
    private readonly ILayers layers;
    private readonly INodeMap nodeDataMap;
    private readonly IEdgeMap edgeDataMap;
    /// <summary>
    /// The five collaborator fields below stay null until their setters are called. The methods
    /// that use them dereference them without a check.
    /// </summary>
    private LongEdgeRouter longEdgeRouter;
    private ILayeringStage layeringStage;
    private SameLayerEdgeHandler sameLayerEdgeHandler;
    private HierarchicSelfLoopRouter selfLoopRouter;
    private GroupHierarchy groupHierarchy;
    /// <summary>
    /// Each provider is read from the graph once in the constructor and may be null when the graph
    /// has no provider under that key. Most reads test for null before calling Get.
    /// </summary>
    private readonly IDataProvider sourcePortConstraints;
    private readonly IDataProvider targetPortConstraints;
    private readonly IDataProvider sourcePortCandidates;
    private readonly IDataProvider targetPortCandidates;
    private readonly IDataProvider sourceGroupIds;
    private readonly IDataProvider targetGroupIds;
    private readonly IDataProvider sourcePortGroupIds;
    private readonly IDataProvider targetPortGroupIds;
    private readonly IDataProvider nodeHalos;
    private readonly IDataProvider edgeLayoutDescriptors;
    private readonly IDataProvider nodeLayoutDescriptors;
    /// <summary>
    /// Supplied by the caller rather than looked up on the graph. CreateNormalNodeData and
    /// CreateConnectorProxyForGroup read the lane of a node from it.
    /// </summary>
    private readonly IDataProvider swimlanes;
    private readonly IDataProvider incrementalHints;
    private readonly IDataProvider edgeThicknesses;
    private readonly IDataProvider edgeCrossingCosts;
    private readonly IDataProvider groupBorderCrossingCosts;
    private readonly IDataProvider criticalEdgePriorities;
    /// <summary>
    /// Receives the split label arrays that CreateSameLayerSwitchProxy gives to its two new edge
    /// pieces.
    /// </summary>
    private readonly IEdgeMap edgeLabelLayouts;
    /// <summary>
    /// Source of each edge's LabelLayoutData array. CreateSameLayerSwitchProxy reads it to divide
    /// the labels between source and target side.
    /// </summary>
    private readonly DataProviderWrapper labelLayoutProvider;
    /// <summary>
    /// A 45° diagonal of length L covers L/√2 along each axis. DestroyProxyNode divides the
    /// octilinear segment length by this value: a length of 20 gives legs of about 14.14.
    /// </summary>
    private static readonly double Sqrt2 = Math.Sqrt(2.0);
    /// <summary>
    /// Keyed by edge. Holds the relative source port point that CreateProxyNode overwrites with the
    /// origin, so that DestroyProxyNode can restore it later. The target cache does the same for
    /// target ports.
    /// </summary>
    private readonly IDictionary<object, object> sourcePointCache = new HashMap();
    private readonly IDictionary<object, object> targetPointCache = new HashMap();
    /// <summary>
    /// Created lazily by CollectLayerEdges on first use and then reused. Because the field is
    /// internal, other code may assign its own comparer in advance.
    /// </summary>
    internal IComparer<object> OutEdgeComparer;
    internal IComparer<object> InEdgeComparer;

    /// <summary>
    /// Node and edge layout descriptors, swimlanes and incremental hints come in as parameters,
    /// while every other provider is fetched from the graph by its key here. All later lookups use
    /// these captured references.
    /// </summary>
    public HierarchicItemFactory(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider, IEdgeReverser edgeReverser, INodeMap nodeDataMap, IEdgeMap edgeDataMap, IDataProvider nodeLayoutDescriptorProvider, IDataProvider edgeLayoutDescriptorProvider, IDataProvider swimlaneProvider, IDataProvider incrementalHintProvider, IEdgeMap edgeLabelLayoutMap, DataProviderWrapper labelLayoutProvider)
    {
        graph = layoutGraph;
        this.layers = layers;
        layoutData = layoutDataProvider;
        this.edgeReverser = edgeReverser;
        this.edgeDataMap = edgeDataMap;
        this.nodeDataMap = nodeDataMap;
        sourcePortConstraints = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey);
        targetPortConstraints = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey);
        sourcePortCandidates = layoutGraph.GetDataProvider(zaldaNia.Layout.PortCandidate.SourcePortCandidateCollectionDpKey);
        targetPortCandidates = layoutGraph.GetDataProvider(zaldaNia.Layout.PortCandidate.TargetPortCandidateCollectionDpKey);
        sourceGroupIds = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
        targetGroupIds = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
        sourcePortGroupIds = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourcePortGroupIdDpKey);
        targetPortGroupIds = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortGroupIdDpKey);
        nodeHalos = layoutGraph.GetDataProvider(zaldaNia.Layout.NodeHalo.NodeHaloDpKey);
        incrementalHints = incrementalHintProvider;
        edgeThicknesses = layoutGraph.GetDataProvider(HierarchicLayout.EdgeThicknessDpKey);
        edgeCrossingCosts = layoutGraph.GetDataProvider(HierarchicLayout.EdgeCrossingCostDpKey);
        groupBorderCrossingCosts = layoutGraph.GetDataProvider(HierarchicLayout.GroupBorderCrossingCostDpKey);
        criticalEdgePriorities = layoutGraph.GetDataProvider(HierarchicLayout.CriticalEdgePriorityDpKey);
        nodeLayoutDescriptors = nodeLayoutDescriptorProvider;
        edgeLayoutDescriptors = edgeLayoutDescriptorProvider;
        swimlanes = swimlaneProvider;
        edgeLabelLayouts = edgeLabelLayoutMap;
        this.labelLayoutProvider = labelLayoutProvider;
    }

    /// <summary>
    /// Stores the router used for dummy chains in InsertEdge and for merging nodes back in
    /// DestroyLayer.
    /// </summary>
    internal void SetEdgeChainBuilder(LongEdgeRouter router)
    {
        longEdgeRouter = router;
    }

    /// <summary>
    /// Stores the stage whose ProcessEdges InsertEdge calls on the first and last piece of a dummy
    /// chain.
    /// </summary>
    internal void SetLayerEdgeInserter(ILayeringStage stage)
    {
        layeringStage = stage;
    }

    /// <summary>
    /// Stores the hierarchy that supplies group swimlanes, parent groups and group membership for
    /// border, bus and connector nodes.
    /// </summary>
    internal void SetGroupHierarchy(GroupHierarchy hierarchy)
    {
        groupHierarchy = hierarchy;
    }

    /// <summary>
    /// Stores the handler that InsertEdge hands same-layer edges to.
    /// </summary>
    internal void SetSameLayerEdgeHandler(SameLayerEdgeHandler handler)
    {
        sameLayerEdgeHandler = handler;
    }

    /// <summary>
    /// Stores the router that InsertEdge hands self-loops to. GetLoopEdgeHandler returns this same
    /// instance.
    /// </summary>
    internal void SetLoopEdgeHandler(HierarchicSelfLoopRouter router)
    {
        selfLoopRouter = router;
    }

    internal HierarchicSelfLoopRouter GetLoopEdgeHandler()
    {
        return selfLoopRouter;
    }


    #region IItemFactory - Node handling
    /// <inheritdoc/>
    public void ConvertToLabelNode(Node dummyNode)
    {
        // Wraps whatever data the node already has in a label decorator. Calling this twice nests
        // two decorators.
        WrapAsLabelNodeData(dummyNode);
    }

    /// <inheritdoc/>
    public void UnconvertToLabelNode(Node labelNode)
    {
        // Strips exactly one decorator level, and only when the current data is a label decorator.
        // Any other data is left untouched.
        INodeData data = layoutData.GetNodeData(labelNode);
        if (data is NodeDataTypes.LabelNodeDataDecorator)
        {
            data = ((NodeDataTypes.LabelNodeDataDecorator) data).GetWrapped();
            nodeDataMap.Set(labelNode, data);
        }
    }

    /// <inheritdoc/>
    public Node CreateSameLayerSideProxy(ILayer layer, Node forNode, Edge sameLayer, SwimlaneDescriptor laneDescriptor = null)
    {
        // The proxy has zero size and sits at the absolute port of the chosen end. The same-layer
        // edge itself is not reconnected here.
        Node proxyNode = graph.CreateNode();
        graph.SetSize(proxyNode, 0.0, 0.0);
        // Any node other than the edge's source is treated as the target end.
        bool forSource = forNode == sameLayer.Source;
        YPoint pos = forSource ? graph.GetSourcePointAbs(sameLayer) : graph.GetTargetPointAbs(sameLayer);
        graph.SetLocation(proxyNode, pos.X, pos.Y);

        RegisterSideProxyData(proxyNode, forSource ? sameLayer.Source : sameLayer.Target, sameLayer, laneDescriptor);

        layer.Add(proxyNode);
        return proxyNode;
    }

    /// <inheritdoc/>
    public void DestroySameLayerSideProxy(Node proxyNode)
    {
        // Turns the proxy's x position into one bend on the same-layer edge, at the height of the
        // port the proxy stood for, and then removes the proxy from its layer and from the graph.
        INodeData proxyData = layoutData.GetNodeData(proxyNode);
        ILayer proxyLayer = layers.GetLayer(proxyData.Layer);
        Node associatedNode = proxyData.AssociatedNode;
        Edge sameLayerEdge = proxyData.AssociatedEdge;
        IEdgeLayout sameLayerEdgeLayout = graph.GetEdgeLayout(sameLayerEdge);
        // For the source end, the new bend has to be the first point. Appending a placeholder and
        // shifting every point up by one frees index 0. For example, [a, b] becomes [a, b, 0],
        // then [a, a, b], and finally [bend, a, b].
        if (sameLayerEdge.Source == associatedNode)
        {
            sameLayerEdgeLayout.AddPoint(0.0, 0.0);
            for (int i = sameLayerEdgeLayout.PointCount() - 1; i >= 1; i--)
            {
                YPoint p = sameLayerEdgeLayout.GetPoint(i - 1);
                sameLayerEdgeLayout.SetPoint(i, p.X, p.Y);
            }
                        
            sameLayerEdgeLayout.SetPoint(0, graph.GetCenterX(proxyNode), graph.GetSourcePointAbs(sameLayerEdge).Y);
        } else
        {
            // For the target end, the bend is simply appended as the last point.
            sameLayerEdgeLayout.AddPoint(graph.GetCenterX(proxyNode), graph.GetTargetPointAbs(sameLayerEdge).Y);
        }

        proxyLayer.Remove(proxyNode);
        graph.RemoveNode(proxyNode);
    }

    /// <inheritdoc/>
    public Node CreateProxyNode(Edge edge, bool source, SwimlaneDescriptor laneDescriptor = null)
    {
        // The proxy joins the layer of the real node at the chosen end, not a new layer.
        int prevLayer = layoutData.GetNodeData(source ? edge.Source : edge.Target).Layer;
        Node proxy = graph.CreateNode();
        graph.SetSize(proxy, 0.0, 0.0);
        YPoint pos = source ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge);
        graph.SetLocation(proxy, pos.X, pos.Y);

        RegisterProxyNodeData(proxy, source ? edge.Source : edge.Target, edge, laneDescriptor);

        layers.GetLayer(prevLayer).Add(proxy);
        if (source)
        {
            // The port offset is cached before being reset to the origin so that the edge now
            // meets the proxy's center. ChangeEdge then moves that end of the edge onto the proxy.
            sourcePointCache[edge] = graph.GetSourcePointRel(edge);
            graph.SetSourcePointRel(edge, YPoint.Origin);
            graph.ChangeEdge(edge, proxy, edge.Target);
        }
        else
        {
            targetPointCache[edge] = graph.GetTargetPointRel(edge);
            graph.SetTargetPointRel(edge, YPoint.Origin);
            graph.ChangeEdge(edge, edge.Source, proxy);
        }
        return proxy;
    }

    /// <inheritdoc/>
    public Edge DestroyProxyNode(Node proxy)
    {
        // Reverses CreateProxyNode. The edge is reattached to the associated real node and gets
        // its cached port offset back. The proxy's x position becomes one bend, or two bends for
        // octilinear edges, and then the proxy is removed and the edge returned.
        INodeData proxyData = layoutData.GetNodeData(proxy);
        ILayer proxyLayer = layers.GetLayer(proxyData.Layer);

        Edge retVal;
        // An outgoing edge means the proxy replaced the source end. With no outgoing edge, the
        // proxy's first incoming edge is the one restored.
        if (proxy.OutDegree > 0)
        {
            Edge ej = proxy.FirstOutEdge;
            graph.ChangeEdge(retVal = ej, proxyData.AssociatedNode, ej.Target);
            // Reads the entry that CreateProxyNode stored for this edge. The cast assumes the
            // entry is present.
            graph.SetSourcePointRel(retVal, (YPoint) sourcePointCache[retVal]);

            IEdgeLayout lay = graph.GetEdgeLayout(retVal);
            IEdgeData edgeData = layoutData.GetEdgeData(retVal);
            EdgeLayoutDescriptor ed = edgeData.EdgeLayoutDescriptor;
            double length = HierarchicLayoutCore.GetOctilinearSegmentLength(edgeData) / Sqrt2;
            // The non-octilinear case prepends a single bend at (proxy x, port y) using the same
            // shift-by-one pattern as DestroySameLayerSideProxy.
            if(ed.RoutingStyle.DefaultEdgeRoutingStyle != EdgeRoutingStyle.Octilinear)
            {
                lay.AddPoint(0, 0);
                for(int i = lay.PointCount() - 1; i >= 1; --i)
                {
                    YPoint p = lay.GetPoint(i - 1);
                    lay.SetPoint(i, p.X, p.Y);
                }
                lay.SetPoint(0, graph.GetCenterX(proxy), graph.GetSourcePointAbs(retVal).Y);
            } 
            else
            {
                // Two placeholders are appended so that every point can move up by two, freeing
                // indices 0 and 1 for a diagonal step.
                lay.AddPoint(0, 0);
                lay.AddPoint(0, 0);
                for(int i = lay.PointCount() - 1; i >= 2; --i)
                {
                    YPoint p = lay.GetPoint(i - 2);
                    lay.SetPoint(i, p.X, p.Y);
                }
                // The diagonal always runs from the port toward the proxy column. With segment
                // length 20, proxy x 100 and port (130, 50): 100 < 130, so the bends are (114.14,
                // 50) and (100, 64.14).
                if(graph.GetCenterX(proxy) < graph.GetSourcePointAbs(retVal).X)
                {
                    lay.SetPoint(0, graph.GetCenterX(proxy) + length, graph.GetSourcePointAbs(retVal).Y);
                    lay.SetPoint(1, graph.GetCenterX(proxy), graph.GetSourcePointAbs(retVal).Y + length);
                } else
                {
                    lay.SetPoint(0, graph.GetCenterX(proxy) - length, graph.GetSourcePointAbs(retVal).Y);
                    lay.SetPoint(1, graph.GetCenterX(proxy), graph.GetSourcePointAbs(retVal).Y + length);
                }
            }
        }
        else
        {
            Edge ej = proxy.FirstInEdge;
            graph.ChangeEdge(retVal = ej, ej.Source, proxyData.AssociatedNode);
            graph.SetTargetPointRel(retVal, (YPoint) targetPointCache[retVal]);

            IEdgeLayout lay = graph.GetEdgeLayout(retVal);
            IEdgeData edgeData = layoutData.GetEdgeData(retVal);
            EdgeLayoutDescriptor ed = edgeData.EdgeLayoutDescriptor;
            double length = HierarchicLayoutCore.GetOctilinearSegmentLength(edgeData) / Sqrt2;
            if(ed.RoutingStyle.DefaultEdgeRoutingStyle != EdgeRoutingStyle.Octilinear)
            {
                // At the target end, bends are appended instead of prepended, because they belong
                // just before the target port.
                lay.AddPoint(graph.GetCenterX(proxy), graph.GetTargetPointAbs(retVal).Y);
            } else
            {
                // Mirrors the source case. The bend order is first (proxy x, port y − length),
                // then a diagonal step over to the port height at proxy x ± length.
                if(graph.GetCenterX(proxy) < graph.GetTargetPointAbs(retVal).X)
                {
                    lay.AddPoint(graph.GetCenterX(proxy), graph.GetTargetPointAbs(retVal).Y - length);
                    lay.AddPoint(graph.GetCenterX(proxy) + length, graph.GetTargetPointAbs(retVal).Y);
                } else
                {
                    lay.AddPoint(graph.GetCenterX(proxy), graph.GetTargetPointAbs(retVal).Y - length);
                    lay.AddPoint(graph.GetCenterX(proxy) - length, graph.GetTargetPointAbs(retVal).Y);
                }
            }
        }

        proxyLayer.Remove(proxy);
        graph.RemoveNode(proxy);
        return retVal;
    }
    #endregion

    /// <inheritdoc/>
    public EdgeList InsertEdge(Edge edge)
    {
        // make sure connected nodes are visible
        graph.Unhide(edge);

        IEdgeData edgeData = CreateNormalEdgeData(edge);
        Node source = edge.Source;
        Node target = edge.Target;
        // Self-loops and same-layer edges return null instead of a list, so callers must handle
        // null.
        if (source == target)
        {
            // self-loop - assign it to any layer
            selfLoopRouter.StashSelfLoop(graph, edge);
            return null;
        }

        INodeData sourceNodeData = layoutData.GetNodeData(source);
        // The layer difference is target layer minus source layer. For example, source in layer 5
        // and target in layer 2 gives −3: the edge is reversed and then treated as spanning 3
        // layers.
        var edgeDelta = layoutData.GetNodeData(target).Layer - sourceNodeData.Layer;
        if (edgeDelta < 0)
        {
            // flip all upward edges
            edgeReverser.Reverse(graph, layoutData, edge);
            edgeDelta = -(edgeDelta);
        }

        if (edgeDelta == 0)
        {
            sameLayerEdgeHandler.HideSameLayerEdge(graph, edge);
            return null;
        }

        // An edge between adjacent layers needs no dummy nodes and comes back as a one-element
        // list.
        if (edgeDelta == 1)
        {
            // layer delta is 1 - no problem
            return new EdgeList(edge);
        }
        else
        { // for reversed edges layer delta is >1
            // Edges spanning two or more layers are replaced by a chain of dummy nodes, with this
            // factory creating the pieces. Afterwards, the layering stage processes the chain's
            // first and last piece against the original edge data in the layers of their outer end
            // nodes.
            EdgeList dummy = longEdgeRouter.CreateDummyChain(graph, edge, layers, layoutData, this, true);
            // (i) set source point data for the edge coming from the source node
            Edge fromSource = dummy.FirstEdge();
            Node b0 = fromSource.Source;
            layeringStage.ProcessEdges(graph, layers.GetLayer(layoutData.GetNodeData(b0).Layer), edgeData, this, b0, fromSource);
            // (ii) set target point data for the edge going to the target node
            Edge toTarget = dummy.LastEdge();
            Node n0 = toTarget.Target;
            layeringStage.ProcessEdges(graph, layers.GetLayer(layoutData.GetNodeData(n0).Layer), edgeData, this, n0, toTarget);

            return dummy;
        }
    }

    /// <inheritdoc/>
    public Node CreateBendNode(ILayer layer, Edge edge, SwimlaneDescriptor laneDescriptor = null)
    {
        // Bend nodes have zero size. The lane, whether given or null, is passed to
        // CreateBendNodeData, which derives one from the edge when it is null.
        Node bend = graph.CreateNode();
        graph.SetSize(bend, 0.0, 0.0);
        if (laneDescriptor == null)
        {
            CreateBendNodeData(bend, edge, null);
        }
        else
        {
            CreateBendNodeData(bend, edge, laneDescriptor);
        }
        layer.Add(bend);
        return bend;
    }

    #region IItemFactory - Group layers
    /// <inheritdoc/>
    public ILayer InsertGroupNodeLayer(bool source, int index)
    {
        // Source group layers need a layer above them, and target group layers need a valid index.
        // Both bounds are checked before anything is inserted, and either violation throws
        // ArgumentException.
        if (source)
        {
            if (index <= 0)
            {
                throw new System.ArgumentException();
            }
            ILayer layer = layers.Insert(LayerType.SourceGroupNodes, index);
            // Each out-edge of the layer at index − 1 is split so that it passes through a new
            // node in the inserted layer.
            CollectLayerEdges(layers.GetLayer(index - 1), true, layer);
            return layer;
        }
        else
        {
            if (index >= layers.Size())
            {
                throw new System.ArgumentException();
            }
            ILayer layer = layers.Insert(LayerType.TargetGroupNodes, index);
            // On the target side, the in-edges of the layer at index + 2, counted after the
            // insertion, are the ones split through the new layer.
            CollectLayerEdges(layers.GetLayer(index + 2), false, layer);
            return layer;
        }
    }

    /// <inheritdoc/>
    public ILayer InsertLabelNodeLayer(bool source, int index)
    {
        // Uses the same edge collection as group layers but without bounds checks, so index values
        // at the ends of the layer list are not rejected here.
        if (source)
        {
            ILayer layer = layers.Insert(LayerType.Label, index);
            CollectLayerEdges(layers.GetLayer(index - 1), true, layer);
            return layer;
        }
        else
        {
            ILayer layer = layers.Insert(LayerType.Label, index);
            CollectLayerEdges(layers.GetLayer(index + 2), false, layer);
            return layer;
        }
    }

    /// <inheritdoc/>
    public void DestroyLabelNodeLayer(ILayer layer, bool useInEdges)
    {
        DestroyLayer(layer, useInEdges);
    }

    /// <inheritdoc/>
    public ILayer InsertGroupConnectorLayer(bool upper, int index)
    {
        // Connector layers are inserted empty. An upper layer goes one position before index, and
        // a lower layer goes at index.
        if (upper)
        {
            return layers.Insert(LayerType.UpperGroupConnectorNodes, index - 1);
        }
        return layers.Insert(LayerType.LowerGroupConnectorNodes, index);
    }

    /// <inheritdoc/>
    public void DestroyGroupConnectorLayer(ILayer layer, bool useInEdges)
    {
        DestroyLayer(layer, useInEdges);
    }

    private void DestroyLayer(ILayer layer, bool useInEdges)
    {
        // The layer is removed from the layer list first. Its own node list still holds the nodes
        // afterwards, and the router merges the edges through each node, one node at a time.
        layers.Remove(layer.Index);
        for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
        {
            Node proxy = (Node) cell.Info;
            longEdgeRouter.MergeThroughNode(graph, layers, proxy, layoutData, this);
        }
    }
    #endregion

    private void CollectLayerEdges(ILayer layer, bool useOutEdges, ILayer newLayer)
    {
        CollectLayerEdges(layer, useOutEdges, newLayer, null);
    }

    /// <summary>
    /// Nodes are visited in layer order. The edges of each node are sorted by the position of their
    /// opposite ends, then copied to an array because SplitEdge reconnects and removes edges while
    /// the loop runs. Edges for which skippedEdges returns true are left alone. Each split edge
    /// yields an EdgeRecord, made before the split so that it keeps the original endpoints and
    /// data, plus the new node.
    /// </summary>
    internal YList CollectLayerEdges(ILayer layer, bool useOutEdges, ILayer newLayer, IDataProvider skippedEdges)
    {
        var undirConnExists = new YList();
        if (useOutEdges)
        {
            if (OutEdgeComparer == null)
            {
                OutEdgeComparer = new EdgeOrderComparers.TargetEdgePositionComparer(graph, layers, layoutData);
            }
            for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node) cell.Info;
                node.SortOutEdges(OutEdgeComparer);

                Edge[] edges = new EdgeList(node.GetOutEdgeCursor(null)).ToEdgeArray();
                foreach (Edge edge in edges)
                {
                    if (skippedEdges == null || !skippedEdges.GetBool(edge))
                    {
                        var eet = new EdgeRecord(edge, edgeDataMap);
                        Node node1 = SplitEdge(edge, newLayer, useOutEdges);
                        eet.SetBendNode(node1);
                        undirConnExists.Add(eet);
                    }
                }
            }
        } else
        {
            if (InEdgeComparer == null)
            {
                InEdgeComparer = new EdgeOrderComparers.SourceEdgePositionComparer(graph, layers, layoutData);
            }
            for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
            {
                var node = (Node) cell.Info;
                node.SortInEdges(InEdgeComparer);
                var inedgeArray = new EdgeList(node.GetInEdgeCursor(null)).ToEdgeArray();
                foreach (Edge edge in inedgeArray)
                {
                    if (skippedEdges == null || !skippedEdges.GetBool(edge))
                    {
                        var eet = new EdgeRecord(edge, edgeDataMap);
                        Node node1 = SplitEdge(edge, newLayer, useOutEdges);
                        eet.SetBendNode(node1);
                        undirConnExists.Add(eet);
                    }
                }
            }
        }
        return undirConnExists;
    }

    private Node CreateBendNodeFor(ILayer layer, Edge edge, SwimlaneDescriptor laneDescriptor)
    {
        // When the edge leaves a group begin or end border node, the new node uses the group's
        // left lane (begin) or right lane (end) and ignores the lane passed in.
        INodeData nodeData = ((INodeData) nodeDataMap.Get(edge.Source));
        Node result;
        if (nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd)
        {
            Node n = nodeData.GroupNode;
            SwimlaneDescriptor groupLane = nodeData.Type == NodeDataType.GroupBegin ? groupHierarchy.GetLeftSwimlane(n) : groupHierarchy.GetRightSwimlane(n);
            result = CreateBendNode(layer, edge, groupLane);
        } else
        {
            result = CreateBendNode(layer, edge, laneDescriptor);
        }

        return result;
    }

    private Node SplitEdge(Edge edge, ILayer layer, bool useOutEdges)
    {
        // Chooses how to cut an edge according to which endpoints are already bend nodes. In every
        // case, the new node in the given layer becomes an endpoint of the original edge or of its
        // replacement pieces. The new node is returned.
        var sourceData = (INodeData) nodeDataMap.Get(edge.Source);
        var targetData = (INodeData) nodeDataMap.Get(edge.Target);
        bool sourceBend = sourceData.Type == NodeDataType.Bend;
        bool targetBend = targetData.Type == NodeDataType.Bend;

        Node retNode = null;
        // When both ends are bends, the edge keeps its source and is retargeted to the new node,
        // while a plain dummy edge carries on to the old target. The lane comes from the source
        // bend's associated edge.
        if (sourceBend && targetBend)
        {
            SwimlaneDescriptor laneDescriptor = LongEdgeRouter.GetDummySwimlane(sourceData.AssociatedEdge, graph, layoutData, layers);
            retNode = CreateBendNodeFor(layer, sourceData.AssociatedEdge, laneDescriptor);
            Node oldTarget = edge.Target;
            Edge before = edge.PrevOutEdge;
            // Reattaching next to the previous out-edge, or before the next one when there is no
            // previous edge, keeps the sorted order of the source's out-edges.
            if (before == null)
            {
                graph.ChangeEdge(edge, edge.Source, edge.NextOutEdge, GraphElementInsertion.Before, retNode, null, GraphElementInsertion.After);
            }
            else
            {
                graph.ChangeEdge(edge, edge.Source, before, GraphElementInsertion.After, retNode, null, GraphElementInsertion.After);
            }
            CreateDummyEdge(retNode, oldTarget, edge, false, false);
            AdoptSwimlane(retNode);
        }
        else if (sourceBend)
        {
            SwimlaneDescriptor laneDescriptor = LongEdgeRouter.GetDummySwimlane(sourceData.AssociatedEdge, graph, layoutData, layers);
            retNode = CreateBendNodeFor(layer, sourceData.AssociatedEdge, laneDescriptor);
            Node oldSource = edge.Source;
            Edge before = edge.PrevInEdge;
            if (before == null)
            {
                graph.ChangeEdge(edge, retNode, null, GraphElementInsertion.After, edge.Target, edge.NextInEdge, GraphElementInsertion.Before);
            }
            else
            {
                graph.ChangeEdge(edge, retNode, null, GraphElementInsertion.After, edge.Target, before, GraphElementInsertion.After);
            }
            CreateDummyEdge(oldSource, retNode, edge, false, false);
            AdoptSwimlane(retNode);
        }
        else if (targetBend)
        {
            SwimlaneDescriptor laneDescriptor = LongEdgeRouter.GetDummySwimlane(targetData.AssociatedEdge, graph, layoutData, layers);
            retNode = CreateBendNodeFor(layer, targetData.AssociatedEdge, laneDescriptor);
            Node oldTarget = edge.Target;
            Edge before = edge.PrevOutEdge;
            if (before == null)
            {
                graph.ChangeEdge(edge, edge.Source, edge.NextOutEdge, GraphElementInsertion.Before, retNode, null, GraphElementInsertion.After);

            } else
            {
                graph.ChangeEdge(edge, edge.Source, before, GraphElementInsertion.After, retNode, null, GraphElementInsertion.After);
            }
            CreateDummyEdge(retNode, oldTarget, edge, false, false);
            AdoptSwimlane(retNode);
        }
        else
        {
            Edge before = null;
            // A group border edge is replaced by a group border node and two fresh border edges.
            // The node is added to the layer here because CreateGroupBorderNode does not add it.
            if (((IEdgeData) edgeDataMap.Get(edge)).Type == zaldaNia.Layout.Hierarchic.EdgeDataType.BorderEdge)
            {
                retNode = CreateGroupBorderNode(sourceData.GroupNode, layer, sourceData.Type);
                layer.Add(retNode);
                CreateGroupBorderEdge(edge.Source, retNode);
                CreateGroupBorderEdge(retNode, edge.Target);
            }
            else
            {
                SwimlaneDescriptor laneDescriptor = LongEdgeRouter.GetDummySwimlane(edge, graph, layoutData, layers);
                retNode = CreateBendNodeFor(layer, edge, laneDescriptor);
                // The first piece inherits the source port and the second inherits the target
                // port. Moving the first piece right after the original in the source's out-edge
                // list keeps the edge order once the original is removed.
                before = CreateDummyEdge(edge.Source, retNode, edge, true, false);
                graph.ChangeEdge(before, before.Source, edge, GraphElementInsertion.After, before.Target, null, GraphElementInsertion.Before);
                CreateDummyEdge(retNode, edge.Target, edge, false, true);
                AdoptSwimlane(retNode);
            }
            graph.RemoveEdge(edge);
        }

        return retNode;
    }

    private void AdoptSwimlane(Node node)
    {
        // Only acts when the node has a predecessor with data and its own data is writable. If
        // that first predecessor has no lane, the node's lane is set to that null value. Otherwise
        // the node keeps the lane it was created with.
        if (node.InDegree != 0 && layoutData.GetNodeData(node.FirstInEdge.Source) != null)
        {
            if (layoutData.GetNodeData(node) is INodeDataWriter)
            {
                SwimlaneDescriptor laneDescriptor = layoutData.GetNodeData(node.FirstInEdge.Source).SwimLaneDescriptor;
                if (laneDescriptor == null)
                {
                    ((INodeDataWriter) layoutData.GetNodeData(node)).SetSwimlane(laneDescriptor);
                }
            }
        }
    }

    #region IItemFactory - IEdgeData creation
    /// <inheritdoc/>
    public IEdgeData CreateSelfLoopEdgeData(Edge edge)
    {
        // This factory does not build self-loop edge data, and every call throws.
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public IEdgeData CreateSameLayerEdgeData(Edge edge)
    {
        // This factory does not build same-layer edge data, and every call throws.
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public INodeData CreateBendNodeData(Node node, Edge edge, SwimlaneDescriptor laneDescriptor = null)
    {
        INodeData data;
        // Without an explicit lane, the bend takes the lane of the edge's target, or of its source
        // when the edge data is marked reversed. The edge must already have data.
        if (laneDescriptor == null)
        {
            IEdgeData edgeData = layoutData.GetEdgeData(edge);
            laneDescriptor = layoutData.GetNodeData(edgeData.Reversed ? edge.Source : edge.Target).SwimLaneDescriptor;
        }
        data = new NodeDataTypes.BendNodeData(edge, laneDescriptor);
        nodeDataMap.Set(node, data);
        return data;
    }

    /// <inheritdoc/>
    public IEdgeData CreateRecursiveSameLayerEdgeData(Edge edge, IEdgeData originalEdgeData, bool isUpper)
    {
        // Wraps the original data in an upper/lower override and also sets the fallback flag to
        // the same value.
        IEdgeData data = new EdgeDataAdapters.UpperSameLayerOverrideData(originalEdgeData, isUpper);
        data.FallbackUpperSameLayerEdge = isUpper;
        edgeDataMap.Set(edge, data);
        return data;
    }

    /// <inheritdoc/>
    public INodeData CreateRecursiveEdgeNodeData(Node node, Edge edge, SwimlaneDescriptor laneDescriptor)
    {
        // Stores recursive-edge dummy data for the node and returns it.
        INodeData data = new NodeDataTypes.RecursiveEdgeDummyNodeData(edge, laneDescriptor);
        nodeDataMap.Set(node, data);
        return data;
    }

    /// <inheritdoc/>
    public IEdgeData CreateNormalEdgeData(Edge edge)
    {
        // Each attribute is read only when its provider exists. Otherwise it stays null, or takes
        // a default for thickness, cost and priority.
        PortConstraint sourcePort = null;
        if (sourcePortConstraints != null)
        {
            sourcePort = (PortConstraint) sourcePortConstraints.Get(edge);
        }
        PortConstraint targetPort = null;
        if (targetPortConstraints != null)
        {
            targetPort = (PortConstraint) targetPortConstraints.Get(edge);
        }
        ICollection<object> sourcePorts = null;
        if (sourcePortCandidates != null)
        {
            // Candidate collections are copied into new lists, so filtering below never changes
            // the provider's collection.
            IEnumerable list = ReadOnlyCollections.AsEnumerable(sourcePortCandidates.Get(edge));
            if (list != null)
            {
                sourcePorts = new ObjectArrayList(list);
            }
        }
        ICollection<object> targetPorts = null;
        if (targetPortCandidates != null)
        {
            IEnumerable list = ReadOnlyCollections.AsEnumerable(targetPortCandidates.Get(edge));
            if (list != null)
            {
                targetPorts = new ObjectArrayList(list);
            }
        }
        object sourceGroupId = null;
        if (sourceGroupIds != null)
        {
            sourceGroupId = sourceGroupIds.Get(edge);
        }
        object targetGroupId = null;
        if (targetGroupIds != null)
        {
            targetGroupId = targetGroupIds.Get(edge);
        }
        object sourcePortGroupId = null;
        if (sourcePortGroupIds != null)
        {
            sourcePortGroupId = sourcePortGroupIds.Get(edge);
        }
        object targetPortGroupId = null;
        if (targetPortGroupIds != null)
        {
            targetPortGroupId = targetPortGroupIds.Get(edge);
        }
        // Candidates at an end that is a group node are passed through Filter.
        IDataProvider isGroupNode = graph.GetDataProvider(GroupingKeys.GroupDpKey);
        if (isGroupNode != null)
        {
            if (isGroupNode.GetBool(edge.Source))
            {
                sourcePorts = Filter(sourcePorts);
            }
            if (isGroupNode.GetBool(edge.Target))
            {
                targetPorts = Filter(targetPorts);
            }
        }

        EdgeLayoutDescriptor ed = null;
        if (edgeLayoutDescriptors != null)
        {
            object edo = edgeLayoutDescriptors.Get(edge);
            if (edo is EdgeLayoutDescriptor)
            {
                ed = (EdgeLayoutDescriptor) edo;
            }
        }

        double thickness = edgeThicknesses == null ? 0.0 : edgeThicknesses.GetDouble(edge);

        double crossingCost = GetCrossingCost(edge);
        int criticalPriority = GetCriticalPriority(edge);

        IEdgeData eData;
        // One of four data classes is picked from two questions: does the edge have any port
        // constraint or candidate, and does it have any source or target group id. For example, an
        // edge with only a source group id gets GroupedEdgeData.
        if (sourcePort == null && targetPort == null && sourcePorts == null && targetPorts == null)
        {
            if (sourceGroupId == null && targetGroupId == null)
            {
                eData = new EdgeDataAdapters.EdgeDataBase(ed, thickness, sourcePortGroupId, targetPortGroupId, crossingCost, criticalPriority);
            }
            else
            {
                eData = new EdgeDataAdapters.GroupedEdgeData(ed, sourceGroupId, targetGroupId, sourcePortGroupId, targetPortGroupId, thickness, crossingCost, criticalPriority);
            }
        }
        else
        {
            if (sourceGroupId == null && targetGroupId == null)
            {
                eData = new EdgeDataAdapters.PortConstrainedEdgeData(edge, ed, sourcePort, sourcePorts, targetPort, targetPorts, sourcePortGroupId, targetPortGroupId, thickness, crossingCost, criticalPriority);
            }
            else
            {
                eData = new EdgeDataAdapters.GroupedPortEdgeData(edge, ed, sourceGroupId, targetGroupId, sourcePort, sourcePorts, targetPort, targetPorts, sourcePortGroupId, targetPortGroupId, thickness, crossingCost, criticalPriority);
            }
        }
        // Replaces any edge data already stored for this edge.
        edgeDataMap.Set(edge, eData);
        return eData;
    }

    /// <summary>
    /// Returns the provider's value only when it is zero or more. A missing provider or a negative
    /// value, such as −1, gives the default 1.0.
    /// </summary>
    private double GetCrossingCost(Edge edge)
    {
        if (edgeCrossingCosts != null)
        {
            double result = edgeCrossingCosts.GetDouble(edge);
            if (result >= 0.0)
            {
                return result;
            }
        }
        return 1.0;
    }

    private double GetGroupBorderCrossingCost(Node groupNode)
    {
        // Same rule as GetCrossingCost, but the default is 5.0.
        if (groupBorderCrossingCosts != null)
        {
            double result = groupBorderCrossingCosts.GetDouble(groupNode);
            if (result >= 0.0)
            {
                return result;
            }
        }
        return 5.0;
    }

    private int GetCriticalPriority(Edge edge)
    {
        // A negative or missing priority becomes 0.
        if (criticalEdgePriorities != null)
        {
            int result = criticalEdgePriorities.GetInt(edge);
            if (result >= 0)
            {
                return result;
            }
        }
        return 0;
    }

    private static ICollection<object> Filter(ICollection<object> candidates)
    {
        // Fixed candidates are replaced by new candidates with the same direction and cost, and
        // free candidates are kept unchanged. Converted ones come first, followed by the free
        // ones: [fixed A, free B, fixed C] becomes [A', C', B].
        YList list = null;
        YList list2 = null;
        if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
        {
            IToggleable it = CollectionExtensions.AsIterator<object>(candidates);
            while (it.IsEnabled())
            {
                PortCandidate pc = (PortCandidate) it.GetValue();
                if (pc.Fixed)
                {
                    if (list == null)
                    {
                        list = new YList();
                    }
                    list.Add(PortCandidate.CreateCandidate(pc.Direction, pc.Cost));
                }
                else
                {
                    if (list2 == null)
                    {
                        list2 = new YList();
                    }
                    list2.Add(pc);
                }
            }
        }
        if (list != null)
        {
            if (list2 != null)
            {
                list.Splice(list2);
            }
            return list;
        }
        // A null, empty or fully free collection is returned as the same instance.
        return candidates;
    }
    #endregion

    #region IItemFactory - INodeData creation
    /// <inheritdoc/>
    public INodeData CreateNormalNodeData(Node node)
    {
        // Each provider value is used only when it has the expected type, so a wrong type acts
        // like a missing value. Missing values stay null, except the halo, which falls back to
        // NodeHalo.ZeroHalo.
        NodeLayoutDescriptor nld = null;
        if (nodeLayoutDescriptors != null)
        {
            object o = nodeLayoutDescriptors.Get(node);
            if (o is NodeLayoutDescriptor)
            {
                nld = (NodeLayoutDescriptor) o;
            }
        }
        SwimlaneDescriptor laneDescriptor = null;
        if (swimlanes != null)
        {
            object o = swimlanes.Get(node);
            if (o is SwimlaneDescriptor)
            {
                laneDescriptor = (SwimlaneDescriptor) o;
            }
        }
        HierarchicLayoutCore.IncrementalHint nrpd = null;
        if (incrementalHints != null)
        {
            object o = incrementalHints.Get(node);
            if (o is HierarchicLayoutCore.IncrementalHint)
            {
                nrpd = (HierarchicLayoutCore.IncrementalHint) o;
            }
        }
        NodeHalo halo = NodeHalo.ZeroHalo;
        if (nodeHalos != null)
        {
            object o = nodeHalos.Get(node);
            if (o is NodeHalo)
            {
                halo = (NodeHalo) o;
            }
        }
        INodeData data = new NodeDataTypes.NormalNodeData(nld, laneDescriptor, nrpd, halo);
        nodeDataMap.Set(node, data);
        return data;
    }

    /// <summary>
    /// The recorded x and y are the node's starting location. DestroyDistanceNode measures how far
    /// the node moved from this point.
    /// </summary>
    public INodeData RegisterDistanceNodeData(Node node, double x, double y, Edge[] edges)
    {
        INodeData data = new NodeDataTypes.BusNodeData(x, y, edges, null);
        nodeDataMap.Set(node, data);
        return data;
    }

    /// <inheritdoc/>
    public INodeData CreateProxyNodeData(Node proxyNode, Node realNode, Edge edge)
    {
        // Same as RegisterProxyNodeData but without a lane.
        return RegisterProxyNodeData(proxyNode, realNode, edge, null);
    }

    public INodeData RegisterProxyNodeData(Node proxyNode, Node realNode, Edge edge, SwimlaneDescriptor laneDescriptor)
    {
        // Stores side proxy data for the proxy node, bound to the real node and the edge, and
        // returns it.
        INodeData data = new NodeDataTypes.SideProxyNodeData(realNode, edge, laneDescriptor);
        nodeDataMap.Set(proxyNode, data);
        return data;
    }

    public INodeData RegisterSideProxyData(Node proxyNode, Node realNode, Edge edge, SwimlaneDescriptor laneDescriptor)
    {
        // The proxy belongs to the real node's group. When the real node is a group border or a
        // proxy at a group, it belongs to the parent of that group instead.
        INodeDataWriter data = new NodeDataTypes.SameLayerSideProxyNodeData(realNode, edge, laneDescriptor);
        NodeDataType realType = ((INodeData) nodeDataMap.Get(realNode)).Type;
        if (realType == NodeDataType.GroupBegin || realType == NodeDataType.GroupEnd || realType == NodeDataType.ProxyForEdgeAtGroup)
        {
            data.SetNode(groupHierarchy.GetParentGroup(layoutData.GetNodeData(realNode).GroupNode));
        }
        else
        {
            data.SetNode(layoutData.GetNodeData(realNode).GroupNode);
        }
        nodeDataMap.Set(proxyNode, data);
        return data;
    }

    public INodeData RegisterSameLayerProxyData(bool forSource, Node proxyNode, Edge edge, Node realNode)
    {
        INodeData data;
        // Each back-loop proxy takes the lane of the opposite end. A source-side proxy uses the
        // target's lane, and a target-side proxy uses the source's lane.
        if (forSource)
        {
            data = new NodeDataTypes.SourceBackLoopNodeData(edge, realNode,
                layoutData.GetNodeData(edge.Target).SwimLaneDescriptor);
        }
        else
        {
            data = new NodeDataTypes.TargetBackLoopNodeData(edge, realNode,
                layoutData.GetNodeData(edge.Source).SwimLaneDescriptor);
        }

        nodeDataMap.Set(proxyNode, data);
        return data;
    }
    #endregion

    #region IItemFactory - Group node and edge handling
    /// <inheritdoc/>
    public Node CreateGroupBorderNode(Node groupNode, ILayer layer, NodeDataType type)
    {
        // Border nodes are 1×1 and get the group's left lane for GroupBegin, the right lane for
        // GroupEnd, and no lane for any other type. They are registered as members of the group
        // but not added to a layer.
        Node borderNode = graph.CreateNode();
        graph.SetSize(borderNode, 1.0, 1.0);
        SwimlaneDescriptor laneDescriptor = null;
        switch (type)
        {
            case NodeDataType.GroupEnd:
                laneDescriptor = groupHierarchy.GetRightSwimlane(groupNode);
                break;
            case NodeDataType.GroupBegin:
                laneDescriptor = groupHierarchy.GetLeftSwimlane(groupNode);
                break;
        }
        var data = new NodeDataTypes.TypedGroupNodeData(laneDescriptor, groupNode, layer, (sbyte) type);
        nodeDataMap.Set(borderNode, data);
        groupHierarchy.GetGroupInfo(groupNode).AddMember(borderNode);

        return borderNode;
    }

    /// <inheritdoc/>
    public Node CreateGroupLayerDummyNode()
    {
        // The dummy is 1×1, has no lane or group, and is not placed in any layer.
        Node dummyNode = graph.CreateNode();
        graph.SetSize(dummyNode, 1.0, 1.0);
        INodeData data = new NodeDataTypes.TypedNodeData((sbyte) NodeDataType.GroupLayerDummy, null, null, null);
        nodeDataMap.Set(dummyNode, data);
        return dummyNode;
    }

    /// <inheritdoc/>
    public Node CreateEdgeGroupNode(ILayer layer, object groupId)
    {
        Node groupNode = graph.CreateNode();
        graph.SetSize(groupNode, 1.0, 1.0);
        // Only a layer of type SourceGroupNodes yields source group data. Every other layer type
        // yields target group data.
        CreateEdgeGroupNodeData(groupNode, groupId, layer.Type == LayerType.SourceGroupNodes);
        layer.Add(groupNode);
        return groupNode;
    }

    /// <inheritdoc/>
    public INodeData CreateEdgeGroupNodeData(Node node, object groupId, bool source)
    {
        INodeData data;
        if (source)
        {
            data = new NodeDataTypes.SourceGroupNodeData(groupId, null);
        }
        else
        {
            data = new NodeDataTypes.TargetGroupNodeData(groupId, null);
        }
        nodeDataMap.Set(node, data);
        return data;
    }

    public INodeData RegisterSwitchProxyData(Node proxyNode, Edge edge)
    {
        // The switch proxy takes the lane of the edge's source.
        INodeData data = new NodeDataTypes.SameLayerCenterNodeData(edge, layoutData.GetNodeData(edge.Source).SwimLaneDescriptor);
        nodeDataMap.Set(proxyNode, data);
        return data;
    }

    public INodeData WrapAsLabelNodeData(Node node)
    {
        // Wraps the node's current data in a label decorator and stores the wrapper in its place.
        INodeData data = new NodeDataTypes.LabelNodeDataDecorator((INodeData) nodeDataMap.Get(node));
        nodeDataMap.Set(node, data);
        return data;
    }

    /// <inheritdoc/>
    public Edge CreateGroupBorderEdge(Node source, Node target)
    {
        Edge result = graph.CreateEdge(source, target);
        // The border crossing cost is looked up for the group of the source node.
        Node g = layoutData.GetNodeData(source).GroupNode;
        IEdgeData data = new EdgeDataAdapters.BorderEdgeData(GetGroupBorderCrossingCost(g));
        edgeDataMap.Set(result, data);
        return result;
    }

    /// <inheritdoc/>
    public Node CreateConnectorProxyForGroup(Node groupNode, object groupId, ILayer layer, Edge edge)
    {
        // The proxy's lane starts as the lane of the edge's other end, read from its node data
        // when present and otherwise from the swimlane provider.
        Node nonGroup = edge.Opposite(groupNode);
        SwimlaneDescriptor laneDescriptor = null;
        if (nodeDataMap.Get(nonGroup) is INodeData)
        {
            laneDescriptor = ((INodeData) nodeDataMap.Get(nonGroup)).SwimLaneDescriptor;
        } else if (swimlanes.Get(nonGroup) is SwimlaneDescriptor)
            {
            laneDescriptor = (SwimlaneDescriptor) swimlanes.Get(nonGroup);
        }

        // if the group node is also in a swimlane -> restrict the position of proxy
        // node additionaly
        var groupSwimlaneDesc = groupHierarchy.GetLeftSwimlane(groupNode);
        var groupSwimlaneDesc2 = groupHierarchy.GetRightSwimlane(groupNode);
        // The lane is clamped into the group's span. For a group spanning lanes 2..4, an end in
        // lane 6 gives 4, lane 1 gives 2, and no lane gives 2. If the group lacks either bound,
        // the proxy gets no lane at all.
        if (groupSwimlaneDesc != null && groupSwimlaneDesc2 != null)
        {
            if (laneDescriptor != null)
            {
                if (groupSwimlaneDesc.CompareTo(laneDescriptor) > 0)
                {
                    laneDescriptor = groupSwimlaneDesc;
                }
                if (groupSwimlaneDesc2.CompareTo(laneDescriptor) < 0)
                {
                    laneDescriptor = groupSwimlaneDesc2;
                }
            } else
            {
                laneDescriptor = groupSwimlaneDesc;
            }
        } else
        {
            laneDescriptor = null;
        }

        Node conNode = graph.CreateNode();
        graph.SetSize(conNode, 0.0, 0.0);
        INodeData data = new NodeDataTypes.EdgeDummyNodeData(laneDescriptor, groupNode, layer, edge);
        nodeDataMap.Set(conNode, data);
        layer.Add(conNode);
        return conNode;
    }

    /// <inheritdoc/>
    public Node CreateContentConnectorProxyForGroup(Node groupNode, object groupId, ILayer layer, Edge edge)
    {
        Node connectorNode = CreateConnectorProxyForGroup(groupNode, groupId, layer, edge);
        ((NodeDataTypes.EdgeDummyNodeData) nodeDataMap.Get(connectorNode)).MarkAsSideDummy();
        return connectorNode;
    }

    /// <inheritdoc/>
    public Node CreateBusDummyNode(ILayer layer, Node groupNode, SwimlaneDescriptor laneDescriptor)
    {
        Node busNode = graph.CreateNode();
        // Bus nodes are 4×4. They are added to the group's members only when grouping is enabled.
        graph.SetSize(busNode, 4.0, 4.0);
        CreateBusDummyNodeData(busNode, groupNode, laneDescriptor);
        if (groupHierarchy.IsGroupingEnabled())
        {
            groupHierarchy.GetGroupInfo(groupNode).AddMember(busNode);
        }
        layer.Add(busNode);
        return busNode;
    }

    /// <inheritdoc/>
    public INodeData CreateBusDummyNodeData(Node busDummyNode, Node groupNode, SwimlaneDescriptor laneDescriptor)
    {
        // Stores bus structure data for the node, tied to the group node and lane, and returns it.
        INodeData data = new NodeDataTypes.BusStructureNodeData(groupNode, laneDescriptor);
        nodeDataMap.Set(busDummyNode, data);
        return data;
    }

    /// <inheritdoc/>
    public Edge CreateBusDummyEdge(Node sourceBusNode, Node targetBusNode, EdgeLayoutDescriptor edgeLayoutDescriptor, object groupingId,
        bool groupingAtSource)
    {
        // Creates the edge between the two bus nodes and gives it grouped data built by
        // CreateBusDummyEdgeData.
        Edge result = graph.CreateEdge(sourceBusNode, targetBusNode);
        CreateBusDummyEdgeData(result, edgeLayoutDescriptor, groupingId, groupingAtSource);
        return result;
    }

    /// <inheritdoc/>
    public IEdgeData CreateBusDummyEdgeData(Edge busDummyEdge, EdgeLayoutDescriptor edgeLayoutDescriptor, object groupingId,
        bool groupingAtSource)
    {
        // The grouping id goes to the source slot when groupingAtSource is true, and to the target
        // slot otherwise. The other slot is null.
        IEdgeData data = new EdgeDataAdapters.DefaultGroupedEdgeData(edgeLayoutDescriptor, groupingAtSource ? groupingId : null,
                groupingAtSource ? null : groupingId);

        edgeDataMap.Set(busDummyEdge, data);
        return data;
    }

    /// <inheritdoc/>
    public Edge CreateDummyEdge(Node newSource, Node newTarget, Edge oldEdge, bool sourceEnd, bool targetEnd)
    {
        // A piece that keeps the original source end inherits its port point and source port data,
        // and a target-end piece does the same for the target. If both flags are true, only the
        // source branch runs. Middle pieces just delegate to the old edge data.
        Edge ret = graph.CreateEdge(newSource, newTarget);
        IEdgeData edata;
        IEdgeData oldEdata = layoutData.GetEdgeData(oldEdge);
        if (sourceEnd)
        {
            edata = new EdgeDataAdapters.SourcePortEdgeData(oldEdge, oldEdata);
            graph.SetSourcePointRel(ret, graph.GetSourcePointRel(oldEdge));
        }
        else if (targetEnd)
        {
            edata = new EdgeDataAdapters.TargetPortEdgeData(oldEdge, oldEdata);
            graph.SetTargetPointRel(ret, graph.GetTargetPointRel(oldEdge));
        }
        else
        {
            edata = new EdgeDataAdapters.DelegatingEdgeData(oldEdge, oldEdata);
        }

        edgeDataMap.Set(ret, edata);
        return ret;
    }

    /// <inheritdoc/>
    public Edge CreateReverseDummyEdge(Node newSource, Node newTarget, Edge oldEdge, bool sourceEnd, bool targetEnd)
    {
        // The piece runs opposite to the old edge, so a source-end piece takes the old target port
        // point and a target-end piece takes the old source port point. A middle piece is marked
        // reversed.
        Edge ret = graph.CreateEdge(newSource, newTarget);
        IEdgeData edata;
        IEdgeData oldEdata = layoutData.GetEdgeData(oldEdge);
        if (sourceEnd)
        {
            edata = new EdgeDataAdapters.SwappedSourceEdgeData(oldEdge, oldEdata);
            graph.SetSourcePointRel(ret, graph.GetTargetPointRel(oldEdge));
        }
        else if (targetEnd)
        {
            edata = new EdgeDataAdapters.SwappedTargetEdgeData(oldEdge, oldEdata);
            graph.SetTargetPointRel(ret, graph.GetSourcePointRel(oldEdge));
        }
        else
        {
            var tempData = new EdgeDataAdapters.DelegatingEdgeData(oldEdge, oldEdata);
            tempData.SetReversed(true);
            edata = tempData;
        }

        edgeDataMap.Set(ret, edata);
        return ret;
    }

    /// <inheritdoc/>
    public Edge CreateRecursiveDummyEdge(Node newSource, Node newTarget, Edge oldEdge, bool sourceEnd, bool targetEnd)
    {
        // Follows the same port rules as CreateDummyEdge, but uses reversible wrappers at the ends
        // and copied data in the middle.
        Edge ret = graph.CreateEdge(newSource, newTarget);
        IEdgeData edata;
        IEdgeData oldEdata = layoutData.GetEdgeData(oldEdge);
        if (sourceEnd)
        {
            edata = new EdgeDataAdapters.ReversibleSourceEdgeData(oldEdge, oldEdata);
            graph.SetSourcePointRel(ret, graph.GetSourcePointRel(oldEdge));
        }
        else if (targetEnd)
        {
            edata = new EdgeDataAdapters.ReversibleTargetEdgeData(oldEdge, oldEdata);
            graph.SetTargetPointRel(ret, graph.GetTargetPointRel(oldEdge));
        }
        else
        {
            edata = new EdgeDataAdapters.CopiedEdgeData(oldEdge, oldEdata);
        }
        edgeDataMap.Set(ret, edata);
        return ret;
    }

    /// <inheritdoc/>
    public Edge CreateRedirectedGroupEdge(Node newSource, Node newTarget, Edge groupEdge)
    {
        // The new edge runs against the group edge, so the two relative port points are swapped.
        Edge ret = graph.CreateEdge(newSource, newTarget);
        graph.SetSourcePointRel(ret, graph.GetTargetPointRel(groupEdge));
        graph.SetTargetPointRel(ret, graph.GetSourcePointRel(groupEdge));
        IEdgeData oldEdata = layoutData.GetEdgeData(groupEdge);
        IEdgeData edata = new EdgeDataAdapters.RedirectedGroupEdgeData(groupEdge, oldEdata);
        edgeDataMap.Set(ret, edata);
        return ret;
    }

    /// <inheritdoc/>
    public Edge CreateGroupNodeConnectorEdge(Node groupNode1, Node groupNode2, Edge representative)
    {
        // Group ids come from both end nodes. Every other attribute comes from the representative
        // edge's data. Without it, port groups and descriptor are null, thickness is 0, cost is
        // 1.0 and priority is 0, matching the defaults used for normal edges.
        Edge result = graph.CreateEdge(groupNode1, groupNode2);
        var data1 = (INodeData) nodeDataMap.Get(groupNode1);
        var data2 = (INodeData) nodeDataMap.Get(groupNode2);
        IEdgeData representativeEdgeData = representative == null ? null : layoutData.GetEdgeData(representative);
        IEdgeData data = new EdgeDataAdapters.GroupNodeConnectorData(data1.GroupId, data2.GroupId, representativeEdgeData != null ? representativeEdgeData.SourcePortGroup : null, representativeEdgeData != null ? representativeEdgeData.TargetPortGroup : null,
                representative, representativeEdgeData != null ? representativeEdgeData.EdgeLayoutDescriptor : null, representativeEdgeData != null ? representativeEdgeData.Thickness : 0.0,
                representativeEdgeData != null ? representativeEdgeData.CrossingCost : 1.0, representativeEdgeData != null ? representativeEdgeData.CriticalEdgePriority : 0);
        edgeDataMap.Set(result, data);
        return result;
    }

    /// <inheritdoc/>
    public void RegisterSameLayerEdge(Edge edge)
    {
        ((INodeDataWriter) nodeDataMap.Get(edge.Source)).GetCell(edge);
        // GetCell is invoked on the data of both endpoints before the edge is added to the layer
        // of the target's data.
        INodeDataWriter data = (INodeDataWriter) nodeDataMap.Get(edge.Target);
        data.GetCell(edge);
        layers.GetLayer(data.Layer).AddSameLayerEdge(edge);
    }

    /// <inheritdoc/>
    public Edge CreateSameLayerProxy(ILayer layer, Edge edge, Node toProxy)
    {
        // The original edge's end moves to a new zero-size proxy, and a new edge links the real
        // node and the proxy. The new edge takes over the port offset, and the original's end is
        // reset to the origin.
        bool forSource = edge.Source == toProxy;
        Node proxyNode = graph.CreateNode();
        graph.SetSize(proxyNode, 0.0, 0.0);
        Edge proxyEdge;
        IEdgeData data;
        if (forSource)
        {
            proxyEdge = graph.CreateEdge(toProxy, proxyNode);
            graph.SetSourcePointRel(proxyEdge, graph.GetSourcePointRel(edge));
            graph.SetSourcePointRel(edge, YPoint.Origin);
            graph.ChangeEdge(edge, proxyNode, edge.Target);
            data = new EdgeDataAdapters.SourcePortEdgeData(edge, layoutData.GetEdgeData(edge));
        }
        else
        {
            proxyEdge = graph.CreateEdge(proxyNode, toProxy);
            graph.SetTargetPointRel(proxyEdge, graph.GetTargetPointRel(edge));
            graph.SetTargetPointRel(edge, YPoint.Origin);
            graph.ChangeEdge(edge, edge.Source, proxyNode);
            data = new EdgeDataAdapters.TargetPortEdgeData(edge, layoutData.GetEdgeData(edge));
        }
        // The stored data wraps the original edge's data, so the new piece reports the original
        // port settings for its end.
        edgeDataMap.Set(proxyEdge, data);
        RegisterSameLayerProxyData(forSource, proxyNode, edge, toProxy);
        layer.Add(proxyNode);
        return proxyEdge;
    }

    /// <inheritdoc/>
    public Edge DestroySameLayerProxy(Edge edge)
    {
        IEdgeLayout el = graph.GetEdgeLayout(edge);
        // The branch is chosen by where the associated edge now starts. If its source is this
        // edge's target, the given edge runs from the real node into the proxy.
        if (layoutData.GetEdgeData(edge).AssociatedEdge.Source == edge.Target)
        {
            Node proxyNode = edge.Target;
            Node newSource = edge.Source;
            IEdgeLayout toTarget = graph.GetEdgeLayout(proxyNode.FirstOutEdge);
            YPoint targetPos = graph.GetTargetPointAbs(edge);
            // This edge's points plus its end point are prepended to the original edge's points.
            // With points [p1], end t and original [q1, q2], placeholders give [q1, q2, 0, 0], the
            // shift gives [q1, q2, q1, q2], and the copy gives [p1, t, q1, q2].
            el.AddPoint(targetPos.X, targetPos.Y);

            graph.SetSourcePointRel(proxyNode.FirstOutEdge, graph.GetSourcePointRel(edge));

            for (int i = 0; i < el.PointCount(); i++)
            {
                toTarget.AddPoint(0, 0);
            }

            for (int i = toTarget.PointCount() - 1; i >= el.PointCount(); i--)
            {
                YPoint p = toTarget.GetPoint(i - el.PointCount());
                toTarget.SetPoint(i, p.X, p.Y);
            }

            for (int i = 0; i < el.PointCount(); i++)
            {
                YPoint p = el.GetPoint(i);
                toTarget.SetPoint(i, p.X, p.Y);
            }
            // The original edge is reattached to the real node. Removing the proxy also removes
            // the short proxy edge, and the original edge is returned.
            graph.ChangeEdge(edge = proxyNode.FirstOutEdge, newSource, proxyNode.FirstOutEdge.Target);
            graph.RemoveNode(proxyNode);
        }
        else
        {
            Node proxyNode = edge.Source;
            Node newTarget = edge.Target;
            IEdgeLayout toSource = graph.GetEdgeLayout(proxyNode.FirstInEdge);
            YPoint sourcePos = graph.GetSourcePointAbs(edge);
            // Mirror case: the start point and this edge's points are appended to the incoming
            // original edge, which is then reattached to the real target.
            toSource.AddPoint(sourcePos.X, sourcePos.Y);

            graph.SetTargetPointRel(proxyNode.FirstInEdge, graph.GetTargetPointRel(edge));

            for (int i = 0; i < el.PointCount(); i++)
            {
                YPoint p = el.GetPoint(i);
                toSource.AddPoint(p.X, p.Y);
            }
            graph.ChangeEdge(edge = proxyNode.FirstInEdge, proxyNode.FirstInEdge.Source, newTarget);
            graph.RemoveNode(proxyNode);
        }
        return edge;
    }

    /// <inheritdoc/>
    public Node CreateSameLayerSwitchProxy(ILayer layer, Edge edge)
    {
        Node proxy = graph.CreateNode();
        graph.SetSize(proxy, 0.0, 0.0);

        ObjectArrayList sourceLabels = new ObjectArrayList();
        ObjectArrayList targetLabels = new ObjectArrayList();

        // Labels marked as placed at the target go to the lower piece, and all other labels go to
        // the upper piece.
        if (labelLayoutProvider != null)
        {
            LabelLayoutData[] ldata = (LabelLayoutData[]) labelLayoutProvider.Get(edge);
            if (ldata != null)
            {
                for (int i = 0; i < ldata.Length; i++)
                {
                    LabelLayoutData lld = ldata[i];
                    if (lld.PreferredPlacementDescriptor.IsAtTarget)
                    {
                        targetLabels.Add(lld);
                    }
                    else
                    {
                        sourceLabels.Add(lld);
                    }
                }
            }
        }

        // The edge is split into source→proxy and proxy→target, which keep the original source and
        // target ports respectively.
        Edge toProxy = graph.CreateEdge(edge.Source, proxy);
        graph.SetSourcePointRel(toProxy, graph.GetSourcePointRel(edge));
        IEdgeData idata = new EdgeDataAdapters.SourcePortEdgeData(edge, layoutData.GetEdgeData(edge));
        if (edgeLabelLayouts != null)
        {
            edgeLabelLayouts.Set(toProxy, sourceLabels.ToArray(new LabelLayoutData[sourceLabels.Count]));
        }
        edgeDataMap.Set(toProxy, idata);

        Edge toTarget = graph.CreateEdge(proxy, edge.Target);
        graph.SetTargetPointRel(toTarget, graph.GetTargetPointRel(edge));
        idata = new EdgeDataAdapters.TargetPortEdgeData(edge, layoutData.GetEdgeData(edge));
        if (edgeLabelLayouts != null)
        {
            edgeLabelLayouts.Set(toTarget, targetLabels.ToArray(new LabelLayoutData[targetLabels.Count]));
        }
        edgeDataMap.Set(toTarget, idata);

        RegisterSwitchProxyData(proxy, edge);

        layer.Add(proxy);

        // The original edge is removed only after both pieces have copied its ports and data.
        // DestroySameLayerSwitchProxy reinserts it.
        graph.RemoveEdge(edge);

        return proxy;
    }

    /// <inheritdoc/>
    public Edge DestroySameLayerSwitchProxy(Node node)
    {
        Edge originalSameLayerEdge = layoutData.GetNodeData(node).AssociatedEdge;
        // An endpoint that is no longer in the graph is reinserted and centered on the node at the
        // matching end of the proxy's pieces.
        if(originalSameLayerEdge.Source.Graph == null)
        {
            graph.ReInsertNode(originalSameLayerEdge.Source);
            graph.SetCenter(originalSameLayerEdge.Source, graph.GetCenter(node.FirstInEdge.Source));
        }
        if(originalSameLayerEdge.Target.Graph == null)
        {
            graph.ReInsertNode(originalSameLayerEdge.Target);
            graph.SetCenter(originalSameLayerEdge.Target, graph.GetCenter(node.FirstOutEdge.Target));
        }
        // The original edge is reinserted before its route is rebuilt.
        graph.ReInsertEdge(originalSameLayerEdge);
        IEdgeLayout el = graph.GetEdgeLayout(originalSameLayerEdge);
        // The route is rebuilt as upper bends, then the proxy center, then lower bends, with the
        // ports of the outer pieces. The restored edge is returned once the proxy is removed with
        // its edges.
        el.ClearPoints();
        Edge upper = node.FirstInEdge;
        graph.SetSourcePointRel(originalSameLayerEdge, graph.GetSourcePointRel(upper));
        IEdgeLayout upperLayout = graph.GetEdgeLayout(upper);
        for(int i = 0;i < upperLayout.PointCount(); ++i)
        {
            YPoint p = upperLayout.GetPoint(i);
            el.AddPoint(p.X, p.Y);
        }

        YPoint pos = graph.GetCenter(node);
        el.AddPoint(pos.X, pos.Y);
        
        Edge lower = node.FirstOutEdge;
        IEdgeLayout lowerLayout = graph.GetEdgeLayout(lower);
        for(int i = 0;i < lowerLayout.PointCount(); ++i)
        {
            YPoint p = lowerLayout.GetPoint(i);
            el.AddPoint(p.X, p.Y);
        }

        graph.SetTargetPointRel(originalSameLayerEdge, graph.GetTargetPointRel(lower));
        graph.RemoveNode(node);
        return originalSameLayerEdge;
    }

    /// <inheritdoc/>
    public IEdgeData SetTemporaryPortConstraint(Edge edge, bool source, PortConstraint portConstraint)
    {
        // Mutable data builds its own variant. Other data is copied into grouped port data with
        // only the chosen side's constraint replaced.
        IEdgeData data = (IEdgeData) edgeDataMap.Get(edge);
        if (data is IMutableEdgeData)
        {
            data = ((IMutableEdgeData) data).WithPortConstraint(source, portConstraint);
        } else if (data != null)
        {
            data = new EdgeDataAdapters.GroupedPortEdgeData(edge, data.EdgeLayoutDescriptor, data.SourceGroup, data.TargetGroup, source ? portConstraint : data.SourcePortConstraint,
                data.SourcePortCandidates, source ? data.TargetPortConstraint : portConstraint, data.TargetPortCandidates, data.SourcePortGroup,
                data.TargetPortGroup, data.Thickness, data.CrossingCost, data.CriticalEdgePriority);
        }
        else
        {
            // With no data at all, new port data is built from the providers, with one constraint
            // set and no candidates. A fresh EdgeLayoutDescriptor is used when none is provided.
            double thickness = edgeThicknesses == null ? 0.0 : edgeThicknesses.GetDouble(edge);
            object sourcePortGroupId = sourcePortGroupIds == null ? null : sourcePortGroupIds.Get(edge);
            object targetPortGroupId = targetPortGroupIds == null ? null : targetPortGroupIds.Get(edge);
            if (edgeLayoutDescriptors != null && edgeLayoutDescriptors.Get(edge) is EdgeLayoutDescriptor)
            {
                data = new EdgeDataAdapters.PortConstrainedEdgeData(edge, (EdgeLayoutDescriptor) edgeLayoutDescriptors.Get(edge),
                    source ? portConstraint : null, null,
                    source ? null : portConstraint, null,
                    sourcePortGroupId, targetPortGroupId, thickness,
                    GetCrossingCost(edge), GetCriticalPriority(edge));
            } else
            {
                data = new EdgeDataAdapters.PortConstrainedEdgeData(edge, new EdgeLayoutDescriptor(),
                    source ? portConstraint : null, null,
                    source ? null : portConstraint, null,
                    sourcePortGroupId, targetPortGroupId, thickness,
                    GetCrossingCost(edge), GetCriticalPriority(edge));
            }
        }

        edgeDataMap.Set(edge, data);
        return data;
    }

    /// <inheritdoc/>
    public IEdgeData SetTemporaryEdgeThickness(Edge edge, double thickness)
    {
        // Wraps the current data rather than changing it. Repeated calls stack wrappers, and the
        // outermost value is the one stored.
        IEdgeData data = (IEdgeData) edgeDataMap.Get(edge);
        data = new EdgeDataAdapters.ThicknessEdgeData(data, thickness);
        edgeDataMap.Set(edge, data);
        return data;
    }

    /// <inheritdoc/>
    public IEdgeData SetTemporaryCrossingCost(Edge edge, double crossingCost)
    {
        // Wraps the current data with the new crossing cost and stores the wrapper. The same
        // stacking applies.
        IEdgeData data = (IEdgeData) edgeDataMap.Get(edge);
        data = new EdgeDataAdapters.CrossingCostEdgeData(data, crossingCost);
        edgeDataMap.Set(edge, data);
        return data;
    }

    /// <inheritdoc/>
    public IEdgeData SetTemporaryCriticalEdgePriority(Edge edge, int priority)
    {
        // Wraps the current data with the new priority and stores the wrapper. The same stacking
        // applies.
        IEdgeData data = (IEdgeData) edgeDataMap.Get(edge);
        data = new EdgeDataAdapters.PriorityEdgeData(data, priority);
        edgeDataMap.Set(edge, data);
        return data;
    }
    /// <inheritdoc/>
    public IEdgeData SetTemporaryEdgeGroups(Edge edge, object sgId, object tgId)
    {
        // The given group ids replace the old ones. Descriptor, thickness, cost and priority are
        // copied from the old data.
        IEdgeData oldData = (IEdgeData) edgeDataMap.Get(edge);
        // When the old data is reversed, source and target constraints, candidates and port groups
        // are swapped before they are passed on, together with the reversed flag.
        PortConstraint source = oldData.Reversed ? oldData.TargetPortConstraint : oldData.SourcePortConstraint;
        PortConstraint target = oldData.Reversed ? oldData.SourcePortConstraint : oldData.TargetPortConstraint;
        ICollection<object> sourcePorts = oldData.Reversed ? oldData.TargetPortCandidates : oldData.SourcePortCandidates;
        ICollection<object> targetPorts = oldData.Reversed ? oldData.SourcePortCandidates : oldData.TargetPortCandidates;
        EdgeDataAdapters.GroupedPortEdgeData data = new EdgeDataAdapters.GroupedPortEdgeData(edge, oldData.EdgeLayoutDescriptor, sgId, tgId, source, sourcePorts, target, targetPorts, 
            oldData.Reversed ? oldData.TargetPortGroup : oldData.SourcePortGroup, oldData.Reversed ? oldData.SourcePortGroup : oldData.TargetPortGroup, oldData.Thickness, oldData.CrossingCost, oldData.CriticalEdgePriority, false, oldData.Reversed);
        edgeDataMap.Set(edge, data);
        return data;
    }
    #endregion

    /// <inheritdoc/>
    public Node CreateDistanceNode(ILayer layer, Rectangle2D size, Edge[] edges)
    {
        // The node takes the rectangle's size and top-left position, and that position is recorded
        // in its data as the reference point.
        Node node = graph.CreateNode();
        graph.SetSize(node, size.width, size.height);
        graph.SetLocation(node, size.left, size.top);
        RegisterDistanceNodeData(node, size.left, size.top, edges);
        layer.Add(node);
        return node;
    }

    /// <inheritdoc/>
    public void DestroyDistanceNode(Node distanceNode)
    {
        // The node's movement since creation is applied to every bend of the listed edges.
        // Recorded (10, 20) and current (35, 20) give dx = 25 and dy = 0, so each bend shifts 25
        // to the right. Port points are not moved.
        NodeDataTypes.BusNodeData nd = (NodeDataTypes.BusNodeData) nodeDataMap.Get(distanceNode);
        ILayer currentLayer = layers.GetLayer(nd.Layer);
        INodeLayout dl = graph.GetNodeLayout(distanceNode);
        double dx = dl.X - nd.firstOffset;
        double dy = dl.Y - nd.secondOffset;
        for (int i = 0; i < nd.edges.Length; i++)
        {
            Edge edge = nd.edges[i];
            IEdgeLayout el = graph.GetEdgeLayout(edge);
            for (int j = 0; j < el.PointCount(); j++)
            {
                YPoint p = el.GetPoint(j);
                el.SetPoint(j, p.X + dx, p.Y + dy);
            }
        }
        currentLayer.Remove(distanceNode);
        graph.RemoveNode(distanceNode);
    }

    /// <inheritdoc/>
    public void SetDirectlyConnectSameLayerEdge(Edge sameLayerEdge)
    {
        // The cast requires the current data to be mutable. The direct-connection wrapper is
        // stored over it.
        IMutableEdgeData data = (IMutableEdgeData) edgeDataMap.Get(sameLayerEdge);
        data = new EdgeDataAdapters.DirectSameLayerEdgeData(data);
        edgeDataMap.Set(sameLayerEdge, data);
    }

    /// <inheritdoc/>
    public Node CreateRecursiveEdgeDummy(ILayer layer, Edge edge, SwimlaneDescriptor laneDescriptor)
    {
        // A zero-size node with recursive-edge dummy data is placed in the given layer.
        Node bend = graph.CreateNode();
        graph.SetSize(bend, 0.0, 0.0);
        CreateRecursiveEdgeNodeData(bend, edge, laneDescriptor);
        layer.Add(bend);
        return bend;
    }

    /// <summary>
    /// Snapshot of an edge taken before it is split. The data and both endpoints are read when the
    /// record is created, so later changes to the map or to the edge do not affect it. The bend
    /// node is filled in after the split.
    /// </summary>
    internal class EdgeRecord
    {
        private readonly Edge edge;
        private readonly IEdgeData edgeData;
        private readonly IEdgeMap edgeMap;
        private readonly Node sourceNode;
        private readonly Node targetNode;
        private Node bendNode;

        internal EdgeRecord(Edge edge, IEdgeMap edgeMap)
        {
            this.edge = edge;
            edgeData = (IEdgeData) edgeMap.Get(edge);
            this.edgeMap = edgeMap;
            sourceNode = edge.Source;
            targetNode = edge.Target;
        }

        internal void SetBendNode(Node node)
        {
            bendNode = node;
        }

        public virtual IEdgeMap GetEdgeMap()
        {
            return edgeMap;
        }

        public virtual Edge GetEdge()
        {
            return edge;
        }

        public virtual IEdgeData GetEdgeData()
        {
            return edgeData;
        }

        public virtual Node GetSourceNode()
        {
            return sourceNode;
        }

        public virtual Node GetTargetNode()
        {
            return targetNode;
        }

        public virtual Node GetBendNode()
        {
            return bendNode;
        }
    }
}
