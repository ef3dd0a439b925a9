/// <summary>
/// Holds the per-run state and settings of a series-parallel layout over one `LayoutGraph`. The
/// constructor copies spacing, routing and labeling values from the layout object and creates node
/// and edge maps on the graph. It wraps any existing source and target port constraint providers.
/// It also registers its own edge layout descriptor provider in place of the existing one.
/// Per-element lookups for port assignment, edge descriptor and out-edge comparer read the graph's
/// data providers on each call and fall back to the layout's defaults. `Cleanup` must run once
/// after the layout: it resets the routing context, disposes the wrappers and maps, and restores or
/// removes the descriptor provider.
/// </summary>
internal class SeriesParallelContext {
    /// <summary>
    /// Bounds stored per node by `SetNodeLayout` and returned first by `GetNodeLayout`; disposed in
    /// `Cleanup`.
    /// </summary>
    private readonly zaldaNia.Algorithms.INodeMap nodeLayouts;
    private readonly DataProviderWrapper sourcePortConstraintWrapper;
    private readonly DataProviderWrapper targetPortConstraintWrapper;
    private readonly zaldaNia.Layout.LayoutGraph graph;
    private readonly zaldaNia.Algorithms.INodeMap nodeInfoMap;
    private readonly zaldaNia.Algorithms.IEdgeMap edgeInfos;
    private readonly zaldaNia.Layout.SeriesParallel.IPortAssignment defaultPortAssignment;
    private readonly System.Collections.Generic.IComparer<object> defaultOutEdgeComparer;
    private readonly zaldaNia.Layout.EdgeLabelOrientationSupport labelOrientationSupport;
    private readonly double baseSpacing;
    private readonly zaldaNia.Algorithms.IEdgeMap edgeRoutes;
    private readonly zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor defaultEdgeLayoutDescriptor;
    private readonly double minimumNodeToNodeDistance;
    private readonly double minimumNodeToEdgeDistance;
    private readonly double minimumEdgeToEdgeDistance;
    private readonly bool integratedEdgeLabeling;
    private readonly double verticalAlignment;
    /// <summary>
    /// Created with a reference back to this context; `GetRoutedEdge` and `AdjustSegmentLengths`
    /// ask it to map edges and classify dummy nodes, and `Cleanup` resets it.
    /// </summary>
    private readonly GroupNodeExpander routingContext;
    private readonly bool considerNodeLabels;
    /// <summary>
    /// Stored as the layout's routing style cast to `sbyte`; `HasSimpleRoutingStyle` compares it
    /// with 1.
    /// </summary>
    private readonly sbyte routingStyle;
    private readonly double minimumPolylineSegmentLength;
    private readonly double preferredOctilinearSegmentLength;
    private readonly double minimumSlope;
    /// <summary>
    /// The descriptor provider registered before this context replaced it; null if there was none.
    /// </summary>
    private readonly zaldaNia.Algorithms.IDataProvider originalEdgeLayoutDescriptorProvider;
    /// <summary>
    /// Descriptors set during the run through `SetEdgeLayoutDescriptor`; read by
    /// `EdgeLayoutDescriptorProvider` when the original provider gives nothing for an edge.
    /// </summary>
    private readonly zaldaNia.Algorithms.IEdgeMap edgeLayoutDescriptors;
    /// <summary>
    /// The only non-readonly field; written and read only through the internal accessors below.
    /// </summary>
    private zaldaNia.Algorithms.IDataProvider extraDataProvider;

    public SeriesParallelContext(zaldaNia.Layout.LayoutGraph layoutGraph, zaldaNia.Layout.SeriesParallel.SeriesParallelLayout layout) {
        graph = layoutGraph;
        edgeRoutes = layoutGraph.CreateEdgeMap();
        nodeLayouts = layoutGraph.CreateNodeMap();
        nodeInfoMap = layoutGraph.CreateNodeMap();
        edgeInfos = layoutGraph.CreateEdgeMap();
        // Fixed at 2 and not taken from the layout settings.
        baseSpacing = 2d;
        labelOrientationSupport = new SeriesParallelContext.PortAwareLabelOrientationSupport();
        routingContext = new GroupNodeExpander(layoutGraph, this);
        defaultPortAssignment = layout.DefaultPortAssignment;
        defaultOutEdgeComparer = layout.DefaultOutEdgeComparer;
        routingStyle = (sbyte)layout.RoutingStyle;
        minimumPolylineSegmentLength = layout.MinimumPolylineSegmentLength;
        minimumSlope = layout.MinimumSlope;
        preferredOctilinearSegmentLength = layout.PreferredOctilinearSegmentLength;
        // A wrapper is created only when the graph already has a provider under this key;
        // otherwise the field stays null and `SourcePortConstraintMap` returns null.
        if (layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey) != null) {
            sourcePortConstraintWrapper = DataProviderWrapper.CreateForEdges(layoutGraph, zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey);
        } else {
            sourcePortConstraintWrapper = null;
        }
        if (layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey) != null) {
            targetPortConstraintWrapper = DataProviderWrapper.CreateForEdges(layoutGraph, zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey);
        } else {
            targetPortConstraintWrapper = null;
        }
        // Must be read before the `AddDataProvider` call below; read afterwards, it would return
        // this context's own provider, and its `Get` would then call itself.
        originalEdgeLayoutDescriptorProvider = layoutGraph.GetDataProvider(zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.EdgeLayoutDescriptorDpKey);
        edgeLayoutDescriptors = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        // From here until `Cleanup`, every lookup under this key on the graph goes through the
        // wrapping provider.
        layoutGraph.AddDataProvider(zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.EdgeLayoutDescriptorDpKey, new SeriesParallelContext.EdgeLayoutDescriptorProvider(this));
        defaultEdgeLayoutDescriptor = layout.DefaultEdgeLayoutDescriptor;
        minimumNodeToNodeDistance = layout.MinimumNodeToNodeDistance;
        minimumNodeToEdgeDistance = layout.MinimumNodeToEdgeDistance;
        minimumEdgeToEdgeDistance = layout.MinimumEdgeToEdgeDistance;
        verticalAlignment = layout.VerticalAlignment;
        considerNodeLabels = layout.ConsiderNodeLabels;
        integratedEdgeLabeling = layout.IntegratedEdgeLabeling;
    }

    public virtual zaldaNia.Algorithms.Edge GetRoutedEdge(zaldaNia.Algorithms.Edge edge) {
        return RoutingContext().GetOriginalEdge(edge);
    }

    /// <summary>
    /// Starts from the node's bounding box. It widens the box with label bounds only when node
    /// labels are considered, and with halo bounds only when the graph has halos. The result is not
    /// stored; `SetNodeLayout` must be called to keep it.
    /// </summary>
    public virtual EdgeGroupBounds CreateNodeLayout(zaldaNia.Algorithms.Node node) {
        zaldaNia.Layout.LayoutGraph layoutGraph = Graph();
        EdgeGroupBounds bounds = new EdgeGroupBounds();
        bounds.SetBounds(layoutGraph.GetBoundingBox(node));
        SeriesParallelEdgeLabelPlacer labelPlacer = new SeriesParallelEdgeLabelPlacer(node, layoutGraph, NodeInfoMap(), EdgeInfos());
        if (ConsiderNodeLabels()) {
            labelPlacer.CollectNodeLabelBounds(bounds);
        }
        if (zaldaNia.Layout.NodeHalo.HasHalos(layoutGraph)) {
            labelPlacer.CollectNodeHaloBounds(bounds);
        }
        return bounds;
    }

    /// <summary>
    /// Returns stored bounds when present. Otherwise it reads the node's decomposition relation
    /// from the node's own graph. For kind 0 it builds bounds from the edge between the relation's
    /// source and target. Any other kind yields empty bounds. Computed results are not cached.
    /// </summary>
    public virtual EdgeGroupBounds GetNodeLayout(zaldaNia.Algorithms.Node node) {
        EdgeGroupBounds bounds = (EdgeGroupBounds)nodeLayouts.Get(node);
        if (bounds != null) {
            return bounds;
        }
        NodeRelation relation = (NodeRelation)node.Graph.GetDataProvider(SeriesParallelDecomposer.DecompositionNodesKey).Get(node);
        if (relation.Kind() == 0) {
            zaldaNia.Algorithms.Edge edge = relation.Source().GetEdge(relation.Target());
            return new EdgeGroupBounds(Graph(), edge);
        }
        return new EdgeGroupBounds();
    }
    
    public virtual void SetNodeLayout(zaldaNia.Algorithms.Node node, EdgeGroupBounds bounds) {
        nodeLayouts.Set(node, bounds);
    }

    /// <summary>
    /// After this call the maps are disposed and the descriptor key no longer points at this
    /// context, so no other method that reads them should be used.
    /// </summary>
    public virtual void Cleanup() {
        routingContext.Reset();
        if (sourcePortConstraintWrapper != null) {
            sourcePortConstraintWrapper.Dispose();
        }
        if (targetPortConstraintWrapper != null) {
            targetPortConstraintWrapper.Dispose();
        }
        // Puts back the provider that was registered before the run; if there was none, the key is
        // removed so the graph ends without one, as it started.
        if (originalEdgeLayoutDescriptorProvider != null) {
            graph.AddDataProvider(zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.EdgeLayoutDescriptorDpKey, originalEdgeLayoutDescriptorProvider);
        } else {
            graph.RemoveDataProvider(zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.EdgeLayoutDescriptorDpKey);
        }
        graph.DisposeNodeMap(nodeLayouts);
        graph.DisposeNodeMap(nodeInfoMap);
        graph.DisposeEdgeMap(edgeInfos);
        graph.DisposeEdgeMap(edgeRoutes);
    }

    public virtual zaldaNia.Layout.LayoutGraph Graph() {
        return graph;
    }

    public virtual zaldaNia.Algorithms.INodeMap NodeInfoMap() {
        return nodeInfoMap;
    }

    public virtual zaldaNia.Algorithms.IEdgeMap EdgeInfos() {
        return edgeInfos;
    }
    
    /// <summary>
    /// A non-null value from the graph's provider for this node wins; when the provider is missing
    /// or gives null for this node, the layout's default port assignment is returned.
    /// </summary>
    public virtual zaldaNia.Layout.SeriesParallel.IPortAssignment GetPortAssignment(zaldaNia.Algorithms.Node node) {
        zaldaNia.Algorithms.IDataProvider provider = graph.GetDataProvider(zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.PortAssignmentDpKey);
        if (provider != null && provider.Get(node) != null) {
            return (zaldaNia.Layout.SeriesParallel.IPortAssignment)provider.Get(node);
        }
        return defaultPortAssignment;
    }

    public virtual zaldaNia.Layout.EdgeLabelOrientationSupport LabelOrientationSupport() {
        return labelOrientationSupport;
    }

    public virtual double BaseSpacing() {
        return baseSpacing;
    }
    
    /// <summary>
    /// Casts the wrapped provider to `IDataMap` and exposes it as an acceptor, so callers can write
    /// port constraints for edges during the run.
    /// </summary>
    public virtual zaldaNia.Algorithms.IDataAcceptor SourcePortConstraintMap {
        get {
            if (sourcePortConstraintWrapper == null) {
                return null;
            }
            return (zaldaNia.Algorithms.IDataMap)sourcePortConstraintWrapper.WrappedProvider;
        }
    }
    
    public virtual zaldaNia.Algorithms.IDataAcceptor TargetPortConstraintMap {
        get {
            if (targetPortConstraintWrapper == null) {
                return null;
            }
            return (zaldaNia.Algorithms.IDataMap)targetPortConstraintWrapper.WrappedProvider;
        }
    }

    public virtual zaldaNia.Algorithms.IEdgeMap EdgeRoutes() {
        return edgeRoutes;
    }
    
    /// <summary>
    /// While the run lasts, the provider found here is `EdgeLayoutDescriptorProvider`. The lookup
    /// order is therefore the original provider's value, then any descriptor set through
    /// `SetEdgeLayoutDescriptor`, then the layout's default.
    /// </summary>
    public virtual zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor GetEdgeLayoutDescriptor(zaldaNia.Algorithms.Edge edge) {
        zaldaNia.Algorithms.IDataProvider provider = graph.GetDataProvider(zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.EdgeLayoutDescriptorDpKey);
        if (provider != null && provider.Get(edge) != null) {
            return (zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor)provider.Get(edge);
        }
        return defaultEdgeLayoutDescriptor;
    }
    
    /// <summary>
    /// Writes only to the local map, so the descriptor is seen by `GetEdgeLayoutDescriptor` only if
    /// the original provider returns null for this edge.
    /// </summary>
    public virtual void SetEdgeLayoutDescriptor(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor descriptor) {
        edgeLayoutDescriptors.Set(edge, descriptor);
    }
    
    /// <summary>
    /// Same fallback rule as `GetPortAssignment`: a per-node comparer from the graph, else the
    /// layout's default.
    /// </summary>
    public virtual System.Collections.Generic.IComparer<object> GetOutEdgeComparer(zaldaNia.Algorithms.Node node) {
        zaldaNia.Algorithms.IDataProvider provider = graph.GetDataProvider(zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.OutEdgeComparerDpKey);
        if (provider != null && provider.Get(node) != null) {
            return (System.Collections.Generic.IComparer<object>)provider.Get(node);
        }
        return defaultOutEdgeComparer;
    }

    public virtual double MinimumNodeToNodeDistance() {
        return minimumNodeToNodeDistance;
    }

    public virtual double MinimumNodeToEdgeDistance() {
        return minimumNodeToEdgeDistance;
    }

    public virtual double MinimumEdgeToEdgeDistance() {
        return minimumEdgeToEdgeDistance;
    }

    public virtual bool IsIntegratedEdgeLabeling() {
        return integratedEdgeLabeling;
    }

    public virtual double VerticalAlignment {
        get { return verticalAlignment; }
    }

    public virtual GroupNodeExpander RoutingContext() {
        return routingContext;
    }

    public virtual bool ConsiderNodeLabels() {
        return considerNodeLabels;
    }
    
    public virtual sbyte RoutingStyle() {
        return routingStyle;
    }

    public virtual double MinimumPolylineSegmentLength() {
        return minimumPolylineSegmentLength;
    }

    /// <summary>
    /// Half the preferred octilinear segment length times the square root of two; for example, a
    /// preferred length of 10 gives 5 × 1.414 ≈ 7.07.
    /// </summary>
    public virtual double OctilinearDiagonalOffset() {
        return preferredOctilinearSegmentLength / 2d * Sqrt2;
    }

    public virtual double MinimumSlope() {
        return minimumSlope;
    }
    
    /// <summary>
    /// True for any port assignment that is not a `DefaultPortAssignment`, and for a
    /// `DefaultPortAssignment` only when its mode is `Distributed`.
    /// </summary>
    public virtual bool IsPortDistributed(zaldaNia.Algorithms.Node node) {
        zaldaNia.Layout.SeriesParallel.IPortAssignment portAssignment = GetPortAssignment(node);
        return !(portAssignment is zaldaNia.Layout.SeriesParallel.DefaultPortAssignment) || ((zaldaNia.Layout.SeriesParallel.DefaultPortAssignment)portAssignment).Mode == zaldaNia.Layout.SeriesParallel.PortAssignmentMode.Distributed;
    }
    
    /// <summary>
    /// False for every assignment that is not a `DefaultPortAssignment`, whatever its fork
    /// behavior.
    /// </summary>
    public virtual bool UsesForkAtNode(zaldaNia.Algorithms.Node node) {
        zaldaNia.Layout.SeriesParallel.IPortAssignment portAssignment = GetPortAssignment(node);
        return portAssignment is zaldaNia.Layout.SeriesParallel.DefaultPortAssignment && IsForkAtNode((zaldaNia.Layout.SeriesParallel.DefaultPortAssignment)portAssignment);
    }
    
    public virtual bool IsForkAtNode(zaldaNia.Layout.SeriesParallel.DefaultPortAssignment portAssignment) {
        return portAssignment.ForkStyle == zaldaNia.Layout.SeriesParallel.ForkStyle.AtNode;
    }
    
    public virtual bool HasSimpleRoutingStyle() {
        return RoutingStyle() == 1;
    }

    internal virtual void SetExtraDataProvider(zaldaNia.Algorithms.IDataProvider provider) {
        extraDataProvider = provider;
    }

    internal virtual zaldaNia.Algorithms.IDataProvider GetExtraDataProvider() {
        return extraDataProvider;
    }
    
    /// <summary>
    /// Looks up the descriptor once for the original edge, then gives each edge in the list its own
    /// adjusted copy. An empty list changes nothing.
    /// </summary>
    public virtual void ApplyDescriptorToEdges(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.EdgeList edges) {
        zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor descriptor = GetEdgeLayoutDescriptor(edge);
        zaldaNia.Algorithms.IEdgeCursor cursor = edges.Edges();
        while (cursor.Ok) {
            zaldaNia.Algorithms.Edge current = cursor.Edge;
            AdjustSegmentLengths(edge, descriptor, current);
            cursor.Next();
        }
    }
    
    /// <summary>
    /// Keeps the descriptor's minimum first-segment length only where this edge starts at the
    /// original edge's source, or at an out-dummy with in-degree 2. Otherwise that minimum is 0.
    /// The last segment follows the same rule with the target, in-dummies and out-degree 2. For
    /// example, with minimums 20 and 15, an edge from the original source to a node that meets
    /// neither target condition gets 20 and 0.
    /// </summary>
    public virtual void AdjustSegmentLengths(zaldaNia.Algorithms.Edge originalEdge, zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor descriptor, zaldaNia.Algorithms.Edge edge) {
        double firstSegmentLength, lastSegmentLength;
        zaldaNia.Algorithms.Node source = edge.Source;
        zaldaNia.Algorithms.Node target = edge.Target;
        if (source.Equals(originalEdge.Source) || (routingContext.IsOutDummy(source) && source.InDegree == 2)) {
            firstSegmentLength = descriptor.MinimumFirstSegmentLength;
        } else {
            firstSegmentLength = 0d;
        }
        if (target.Equals(originalEdge.Target) || (routingContext.IsInDummy(target) && target.OutDegree == 2)) {
            lastSegmentLength = descriptor.MinimumLastSegmentLength;
        } else {
            lastSegmentLength = 0d;
        }
        // A copy is changed so the shared descriptor, which may be the default or a user's
        // descriptor, keeps its own values.
        zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor copy = descriptor.CreateCopy();
        copy.MinimumFirstSegmentLength = firstSegmentLength;
        copy.MinimumLastSegmentLength = lastSegmentLength;
        SetEdgeLayoutDescriptor(edge, copy);
    }

    private static readonly double Sqrt2 = System.Math.Sqrt(2d);

    /// <summary>
    /// Answers descriptor lookups by preferring a non-null value from the original provider and
    /// otherwise reading this context's map. It may therefore return null for edges known to
    /// neither.
    /// </summary>
    private sealed class EdgeLayoutDescriptorProvider : zaldaNia.Algorithms.Util.DataProviderAdapter {
        private readonly SeriesParallelContext context;
        
        public EdgeLayoutDescriptorProvider(SeriesParallelContext context) {
            this.context = context;
        }
        
        public override object Get(object dataHolder) {
            // Calls the original provider twice: once to test for null and once to return the
            // value.
            if (context.originalEdgeLayoutDescriptorProvider != null && context.originalEdgeLayoutDescriptorProvider.Get(dataHolder) != null) {
                return context.originalEdgeLayoutDescriptorProvider.Get(dataHolder);
            }
            return context.edgeLayoutDescriptors.Get(dataHolder);
        }
    }

    /// <summary>
    /// After the base class resolves an ambiguous placement, labels placed at the source or target
    /// port are also forced to sit at the source or target along the edge. Every other placement is
    /// returned unchanged.
    /// </summary>
    private class PortAwareLabelOrientationSupport : zaldaNia.Layout.EdgeLabelOrientationSupport {
        protected override zaldaNia.Layout.PreferredPlacementDescriptor CreateNonAmbiguous(zaldaNia.Layout.PreferredPlacementDescriptor ambiguous) {
            zaldaNia.Layout.PreferredPlacementDescriptor descriptor = base.CreateNonAmbiguous(ambiguous);
            if (descriptor.IsAtSourcePort) {
                descriptor.PlaceAlongEdge = zaldaNia.Layout.LabelPlacements.AtSource;
            } else if (descriptor.IsAtTargetPort) {
                descriptor.PlaceAlongEdge = zaldaNia.Layout.LabelPlacements.AtTarget;
            }
            return descriptor;
        }
    }
}
