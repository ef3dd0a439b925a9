/// <summary>
/// Runs an orthogonal layout for grouped graphs by setting up a wrapped GroupedOrthogonalLayout and
/// running it as the core step of the multi-stage pipeline. Most public properties either keep a
/// field that ApplyLayoutCore copies onto the core layout right before each run, or read and write
/// the core layout directly. The two labeling flags share one LabelLayoutTranslator, and setting
/// either one reconfigures it and turns labeling on or off. ApplyLayout hides self-loops at group
/// nodes before the base stages run, then routes and labels them afterwards with a SelfLoopRouter
/// and GenericLabeling.
/// </summary>
internal class OrthogonalLayoutPipeline : zaldaNia.Layout.MultiStageLayout {
    private GroupedOrthogonalLayout coreLayout;
    private double quality;
    private bool integratedEdgeLabeling;
    private bool considerNodeLabels;
    /// <summary>
    /// Created once in the constructor and installed again as Labeling whenever a labeling flag is
    /// set, so both flags always configure this same instance.
    /// </summary>
    private zaldaNia.Layout.ILayoutStage labelLayoutTranslator;
    private zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor edgeDescriptor;
    private bool alignDegreeOneNodes;
    private bool preferParallelRoutes = true;
    /// <summary>
    /// Defaults to long.MaxValue and is passed on as the core layout's StepLimit, or as the
    /// single-node layout's MaximumDuration.
    /// </summary>
    private long maximumDuration = long.MaxValue;
    public OrthogonalLayoutPipeline() {
        coreLayout = new GroupedOrthogonalLayout();
        labelLayoutTranslator = new zaldaNia.Layout.LabelLayoutTranslator();
        HideGroupsStageEnabled = false;
        SelfLoopRouterEnabled = false;
        // The pipeline adopts the core layout's parallel-edge and component settings and shares
        // its ComponentLayout instance, so the spacing changes made in ApplyLayout reach the
        // object the core layout uses.
        ParallelEdgeRouterEnabled = coreLayout.ParallelEdgeRouterEnabled;
        ComponentLayout = coreLayout.ComponentLayout;
        ComponentLayoutEnabled = coreLayout.ComponentLayoutEnabled;
        // Set through the property, so a new pipeline starts with BalanceSegments and
        // CompactComponents both on.
        Quality = 1d;
        zaldaNia.Layout.OrientationLayout orientationLayout = new zaldaNia.Layout.OrientationLayout();
        OrientationLayout = orientationLayout;
        orientationLayout.ConsiderEdgeLabels = false;
    }
    public virtual long MaximumDuration {
        get {
            return maximumDuration;
        }
        set {
            // Zero is accepted; only negative values throw.
            if (value < 0L) {
                throw new System.ArgumentException("Negative maximum duration");
            }
            maximumDuration = value;
        }
    }
    public virtual bool AlignDegreeOneNodes {
        get {
            return alignDegreeOneNodes;
        }
        set {
            alignDegreeOneNodes = value;
        }
    }
    public virtual bool EdgeLengthReduction {
        get {
            return coreLayout.OptimizeEdgeLabels;
        }
        set {
            coreLayout.OptimizeEdgeLabels = value;
        }
    }
    public virtual bool OptimizePerceivedBends {
        get {
            return coreLayout.PreferStraightEdges;
        }
        set {
            coreLayout.PreferStraightEdges = value;
        }
    }
    protected virtual zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor CreateEdgeDescriptor() {
        return new zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor();
    }
    /// <summary>
    /// Created on first read through the overridable CreateEdgeDescriptor, so a subclass can supply
    /// its own descriptor; null cannot be assigned.
    /// </summary>
    public virtual zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor EdgeDescriptor {
        get {
            if (edgeDescriptor == null) {
                edgeDescriptor = CreateEdgeDescriptor();
            }
            return edgeDescriptor;
        }
        set {
            if (value == null) {
                throw new System.ArgumentException();
            }
            edgeDescriptor = value;
        }
    }
    /// <summary>
    /// Reports the translator's setting rather than the field, so replacing Labeling changes the
    /// result. If labeling is on, Labeling is not a LabelLayoutTranslator and the flag is set, this
    /// throws instead of returning false.
    /// </summary>
    public virtual bool ConsiderNodeLabels {
        get {
            if (!LabelingEnabled) {
                return false;
            }
            zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
            if (translator != null) {
                return translator.TranslateNodeLabels;
            }
            if (considerNodeLabels) {
                throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
            }
            return false;
        }
        set {
            // Re-running the edge-labeling setter with its current value pushes the new node flag
            // to the translator and enables or disables labeling.
            considerNodeLabels = value;
            IntegratedEdgeLabeling = integratedEdgeLabeling;
        }
    }
    public virtual bool IntegratedEdgeLabeling {
        get {
            if (!LabelingEnabled) {
                return false;
            }
            zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
            if (translator != null) {
                return translator.TranslateEdgeLabels && translator.WriteBackEdgeLabels;
            }
            if (integratedEdgeLabeling) {
                throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
            }
            return false;
        }
        set {
            integratedEdgeLabeling = value;
            // Labeling stays on while either flag is set. For example, node labels true and edge
            // labels false leave the translator translating node labels only, with edge
            // translation and write-back off.
            if (!integratedEdgeLabeling && !considerNodeLabels) {
                LabelingEnabled = false;
                return;
            }
            Labeling = labelLayoutTranslator;
            zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
            if (translator != null) {
                translator.TranslateEdgeLabels = integratedEdgeLabeling;
                translator.WriteBackEdgeLabels = integratedEdgeLabeling;
                translator.TranslateNodeLabels = considerNodeLabels;
            }
            LabelingEnabled = true;
        }
    }
    public virtual bool PreferParallelRoutes {
        get {
            return preferParallelRoutes;
        }
        set {
            preferParallelRoutes = value;
        }
    }
    public virtual double Quality {
        get {
            return quality;
        }
        set {
            // The negated upper test also rejects NaN, because NaN <= 1 is false. For example, 0.3
            // turns CompactComponents on (>= 0.2) but not BalanceSegments (>= 0.5), and 0.1 turns
            // both off.
            if (value < 0d || !(value <= 1d)) {
                throw new System.ArgumentException("Illegal value for quality value: " + value.ToString());
            }
            coreLayout.BalanceSegments = value >= 0.5;
            coreLayout.CompactComponents = value >= 0.2;
            quality = value;
        }
    }
    public virtual int GridSpacing {
        get {
            return coreLayout.MaximumIterations;
        }
        set {
            // Values below 1 throw. ApplyLayout also uses this value for the component grid and
            // the component spacing.
            if (value < 1) {
                throw new System.ArgumentException("Illegal value for grid size: " + value.ToString());
            }
            coreLayout.MaximumIterations = value;
        }
    }
    public override zaldaNia.Layout.ILayoutStage ComponentLayout {
        get {
            return base.ComponentLayout;
        }
        set {
            base.ComponentLayout = value;
        }
    }
    public override bool ComponentLayoutEnabled {
        set {
            base.ComponentLayoutEnabled = value;
        }
    }
    public override bool OrientationLayoutEnabled {
        set {
            base.OrientationLayoutEnabled = value;
        }
    }
    public override void ApplyLayoutCore(zaldaNia.Layout.LayoutGraph graph) {
        // A graph without edges is only centred on its first node; a graph without nodes needs
        // no layout.
        if (graph.EdgeCount == 0) {
            if (graph.NodeCount > 0) {
                graph.SetCenter(graph.GetNodeCursor().Node, 0d, 0d);
            }
            return;
        }
        // With at least one edge and only one node, every edge is a self-loop, so this case goes
        // to a new OrthogonalLayout built from this pipeline's settings instead of the core
        // layout.
        if (graph.NodeCount == 1) {
            new zaldaNia.Layout.Orthogonal.OrthogonalLayout(){IntegratedEdgeLabeling = IntegratedEdgeLabeling, MaximumDuration = maximumDuration, GridSpacing = GridSpacing, OptimizePerceivedBends = OptimizePerceivedBends, EdgeLengthReduction = EdgeLengthReduction, AlignDegreeOneNodes = AlignDegreeOneNodes, ConsiderNodeLabels = ConsiderNodeLabels, PreferParallelRoutes = PreferParallelRoutes}.ApplyLayout(graph);
            return;
        }
        // The core layout is reconfigured on every run from the pipeline's current values, so
        // property changes take effect at the next layout. Reading EdgeDescriptor here creates the
        // default descriptor if none was set.
        coreLayout.StepLimit = maximumDuration;
        coreLayout.EdgeLayoutDescriptor = EdgeDescriptor;
        coreLayout.ComponentLayout = ComponentLayout;
        coreLayout.PreserveBends = AlignDegreeOneNodes;
        coreLayout.CompactEdges = PreferParallelRoutes;
        coreLayout.ApplyLayoutCore(graph);
    }
    public override void ApplyLayout(zaldaNia.Layout.LayoutGraph graph) {
        zaldaNia.Algorithms.EdgeList selfLoops = new zaldaNia.Algorithms.EdgeList();
        zaldaNia.Algorithms.IEdgeMap selfLoopMap = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
        // When the pipeline's own self-loop router is off, self-loops at group nodes are hidden so
        // the base stages and the core layout never see them. They are routed after the layout.
        if (!SelfLoopRouterEnabled) {
            zaldaNia.Layout.Grouping.GroupingSupport grouping = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
            zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok) {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                if (edge.SelfLoop && grouping.IsGroupNode(edge.Source)) {
                    selfLoops.Add(edge);
                    selfLoopMap.SetBool(edge, true);
                    hider.Hide(edge);
                }
                edgeCursor.Next();
            }
            grouping.Dispose();
        }
        // Only a concrete ComponentLayout is adjusted: both spacings follow GridSpacing, and
        // labels count when either labeling flag reports true. Either getter can throw if Labeling
        // was replaced.
        zaldaNia.Layout.ComponentLayout componentLayout = ComponentLayout as zaldaNia.Layout.ComponentLayout;
        if (componentLayout != null) {
            componentLayout.GridSpacing = GridSpacing;
            componentLayout.ComponentSpacing = GridSpacing;
            componentLayout.ConsiderLabels = ConsiderNodeLabels || IntegratedEdgeLabeling;
        }
        base.ApplyLayout(graph);
        // An empty list means nothing was hidden, so there is nothing to restore or route.
        if (!selfLoops.IsEmpty()) {
            hider.UnhideAll();
            // The negated map gives false for the hidden self-loops and true for every other edge,
            // so the router keeps existing edge paths and routes only the restored loops. Any
            // provider already registered under the key is put back afterwards.
            zaldaNia.Algorithms.IDataProvider previousKeepProvider = graph.GetDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey);
            graph.AddDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateNegatedDataProvider(selfLoopMap));
            new zaldaNia.Layout.SelfLoopRouter(null).ApplyLayout(graph);
            graph.RemoveDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey);
            if (previousKeepProvider != null) {
                graph.AddDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey, previousKeepProvider);
            }
            zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
            // The restored loops' labels are placed only when the translator writes edge labels
            // back. GenericLabeling receives an empty node-label list, so it places just these
            // edge labels.
            if (LabelingEnabled && translator != null && translator.WriteBackEdgeLabels) {
                zaldaNia.Algorithms.YList labels = new zaldaNia.Algorithms.YList();
                zaldaNia.Algorithms.IEdgeCursor selfLoopCursor = selfLoops.Edges();
                while (selfLoopCursor.Ok) {
                    zaldaNia.Layout.IEdgeLabelLayout[] labelLayouts = graph.GetEdgeLabelLayout(selfLoopCursor.Edge);
                    for (int i = 0; i < labelLayouts.Length; i++) {
                        labels.Add(labelLayouts[i]);
                    }
                    selfLoopCursor.Next();
                }
                new zaldaNia.Layout.Labeling.GenericLabeling(){MaximumDuration = 0L}.Label(graph, new zaldaNia.Algorithms.YList(), labels);
            }
        }
    }
    /// <summary>
    /// These fields alias the OrthogonalLayout keys, so data registered under either name uses the
    /// same key objects.
    /// </summary>
    public static readonly zaldaNia.Algorithms.EdgeDpKey<zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor> EdgeDescriptorKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeLayoutDescriptorDpKey;
    public static readonly zaldaNia.Algorithms.EdgeDpKey<double> EdgeCrossingCostKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeCrossingCostDpKey;
    public static readonly zaldaNia.Algorithms.EdgeDpKey<double> EdgeBendCostKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeBendCostDpKey;
}
