/// <summary>
/// Lays out a graph orthogonally by running OrientationLayoutAlgorithm inside an inner
/// OrientationLayout, with optional helper stages around it. ApplyLayoutCore gives each edge its
/// own layout descriptor and, if enabled, bundles parallel edges. It then tries a tree layout, and
/// if that layout accepts the graph it finishes the whole job and the method returns early.
/// Otherwise it sets up the chain and cycle stages and the per-edge source and target group data,
/// then runs the core algorithm. When PreferTargetGroups returns false, every edge is reversed with
/// its path, its label placement descriptors, its segment lengths and the port group providers
/// before the run, and all of this is reversed back afterwards. Providers that the user registered
/// under the descriptor and directedness keys are replaced during the run and registered again at
/// each exit.
/// </summary>
internal class CompositeOrthogonalLayout : zaldaNia.Layout.MultiStageLayout
{
    /// <summary>
    /// When set, ApplyLayoutCore creates no parallel-edge router, tree layout, ChainContractor or
    /// CycleLayoutStage, and the flag is also passed to SetUseEdgeGroups.
    /// </summary>
    private bool disableAdvancedStages;

    /// <summary>
    /// Requested edge-labeling flag. The EdgeLabelingEnabled getter reports the translator's state
    /// instead, while ApplyLayoutCore reads this field directly to decide whether to call
    /// PostProcessEdgeLabels on the tree path.
    /// </summary>
    private bool edgeLabelingEnabled;

    /// <summary>
    /// Requested node-labeling flag, combined with edgeLabelingEnabled each time the
    /// EdgeLabelingEnabled setter rebuilds the translator settings.
    /// </summary>
    private bool nodeLabelingEnabled;

    /// <summary>
    /// Read through SimplifyBends; when false, ApplyLayoutCore creates no
    /// OrthogonalParallelEdgeRouter.
    /// </summary>
    private bool simplifyBends = true;

    /// <summary>
    /// Selects group mode 2 for the core algorithm; when false, or when the time limit check turns
    /// it off for a run, group mode 3 is used.
    /// </summary>
    private bool preferFastRouting = true;

    /// <summary>
    /// Created once in the constructor and installed as the base Labeling stage whenever either
    /// labeling flag is on, so the same translator object and its flags are reused across toggles.
    /// </summary>
    private zaldaNia.Layout.ILayoutStage labelLayoutTranslator;

    /// <summary>
    /// Holds each edge label's placement descriptor from before PrepareEdgeLabels replaced it. It
    /// is null until PrepareEdgeLabels first runs, and RestoreEdgeLabelPlacements writes the
    /// entries back and empties it.
    /// </summary>
    private System.Collections.Generic.IDictionary<object, object> originalPlacements;

    /// <summary>
    /// Grid spacing given both to the component layout in ApplyLayout and to the core algorithm;
    /// the setter keeps it at 1 or more.
    /// </summary>
    private int gridSize = 20;

    /// <summary>
    /// Passed to the tree layout as MinimumGroupSize; the setter rejects values below 3.
    /// </summary>
    private int minimumSubtreeSize = 3;

    /// <summary>
    /// Passed to ChainContractor and to the tree layout as MinimumNodeCount; the setter rejects
    /// values below 2.
    /// </summary>
    private int chainSize = 4;

    /// <summary>
    /// Used as the minimum cycle length by both ChainContractor and CycleLayoutStage; the setter
    /// rejects values below 4.
    /// </summary>
    private int minimumCycleSize = 4;

    /// <summary>
    /// Time limit passed to the core algorithm. The default long.MaxValue is the only value that
    /// skips the speed check at the start of ApplyLayoutCore.
    /// </summary>
    private long maximumDuration = long.MaxValue;

    /// <summary>
    /// The tree, chain and cycle styles and the substructure orientation are stored as sbyte and
    /// cast back to their enums by their properties, whose setters accept only the members they
    /// list.
    /// </summary>
    private sbyte treeStyle;

    private sbyte substructureOrientation = 4;

    private sbyte chainStyle;

    private sbyte cycleStyle;

    /// <summary>
    /// Created lazily by the DefaultEdgeLayout getter. It is the fallback for edges without their
    /// own descriptor and is also handed to the core algorithm and to the tree layout.
    /// </summary>
    private zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor defaultEdgeLayout;

    /// <summary>
    /// Its only use is as the starting value of adjustPorts in ApplyLayoutCore, where a tight time
    /// limit can still turn port adjustment off for that run.
    /// </summary>
    private bool preserveLabelPositions;

    /// <summary>
    /// Passed to the core algorithm through SetPreserveLabels.
    /// </summary>
    private bool forceEdgeRouting;

    /// <summary>
    /// These keys are the same objects as the matching OrthogonalLayout keys, so data registered
    /// for that layout is picked up here as well.
    /// </summary>
    public static readonly zaldaNia.Algorithms.EdgeDpKey<zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor> EdgeLayoutDescriptorKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeLayoutDescriptorDpKey;

    public static readonly zaldaNia.Algorithms.EdgeDpKey<double> EdgeDirectednessKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeDirectednessDpKey;

    public static readonly zaldaNia.Algorithms.EdgeDpKey<double> EdgeCrossingCostKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeCrossingCostDpKey;

    public static readonly zaldaNia.Algorithms.EdgeDpKey<double> EdgeBendCostKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeBendCostDpKey;

    public static readonly zaldaNia.Algorithms.EdgeDpKey<bool> DirectedEdgeKey = zaldaNia.Layout.Orthogonal.OrthogonalLayout.DirectedEdgeDpKey;

    /// <summary>
    /// Replaces the inherited defaults. The base parallel-edge and self-loop routers are turned
    /// off. Empty group nodes stay visible when the hide-groups stage has the expected type. The
    /// default orientation stage is replaced by one that ignores edge labels.
    /// </summary>
    public CompositeOrthogonalLayout()
    {
        labelLayoutTranslator = new zaldaNia.Layout.LabelLayoutTranslator();
        ParallelEdgeRouterEnabled = false;
        SelfLoopRouterEnabled = false;
        zaldaNia.Layout.Grouping.HideGroupsStage hideGroupsStage = HideGroupsStage as zaldaNia.Layout.Grouping.HideGroupsStage;
        if (hideGroupsStage != null)
        {
            hideGroupsStage.HidingEmptyGroupNodes = false;
        }
        zaldaNia.Layout.OrientationLayout orientationLayout = new zaldaNia.Layout.OrientationLayout();
        orientationLayout.ConsiderEdgeLabels = false;
        OrientationLayout = orientationLayout;
    }

    /// <summary>
    /// Negative values are rejected. Zero is accepted and makes ApplyLayoutCore turn off both fast
    /// routing and port adjustment for the run.
    /// </summary>
    public virtual long MaximumDuration
    {
        get
        {
            return maximumDuration;
        }
        set
        {
            if (value < 0L)
            {
                throw new System.ArgumentException("Negative maximum duration");
            }
            maximumDuration = value;
        }
    }

    public virtual bool ForceEdgeRouting
    {
        get
        {
            return forceEdgeRouting;
        }
        set
        {
            forceEdgeRouting = value;
        }
    }

    /// <summary>
    /// None turns the tree stage off in ApplyLayoutCore, and Integrated makes CreateTreeLayout
    /// build a TreeRouter instead of an OrientedTreeLayout.
    /// </summary>
    public virtual zaldaNia.Layout.Orthogonal.TreeLayoutStyle TreeStyle
    {
        get
        {
            return (zaldaNia.Layout.Orthogonal.TreeLayoutStyle)treeStyle;
        }
        set
        {
            if (value != zaldaNia.Layout.Orthogonal.TreeLayoutStyle.None
                && value != zaldaNia.Layout.Orthogonal.TreeLayoutStyle.Default
                && value != zaldaNia.Layout.Orthogonal.TreeLayoutStyle.Integrated
                && value != zaldaNia.Layout.Orthogonal.TreeLayoutStyle.Compact
                && value != zaldaNia.Layout.Orthogonal.TreeLayoutStyle.AspectRatio)
            {
                throw new System.ArgumentException("Unknown tree style specified");
            }
            treeStyle = (sbyte)value;
        }
    }

    public virtual int MinimumSubtreeSize
    {
        get
        {
            return minimumSubtreeSize;
        }
        set
        {
            if (value < 3)
            {
                throw new System.ArgumentException("Minimum subtree size must be at least 3");
            }
            minimumSubtreeSize = value;
        }
    }

    /// <summary>
    /// AutoDetect makes CreateTreeLayout pass the layout orientation in place of this value, so the
    /// tree orientation depends only on keepDirection.
    /// </summary>
    public virtual zaldaNia.Layout.Orthogonal.SubstructureOrientation SubstructureLayoutOrientation
    {
        get
        {
            return (zaldaNia.Layout.Orthogonal.SubstructureOrientation)substructureOrientation;
        }
        set
        {
            if (value != zaldaNia.Layout.Orthogonal.SubstructureOrientation.TopToBottom
                && value != zaldaNia.Layout.Orthogonal.SubstructureOrientation.BottomToTop
                && value != zaldaNia.Layout.Orthogonal.SubstructureOrientation.LeftToRight
                && value != zaldaNia.Layout.Orthogonal.SubstructureOrientation.RightToLeft
                && value != zaldaNia.Layout.Orthogonal.SubstructureOrientation.AutoDetect)
            {
                throw new System.ArgumentException("Illegal tree layout orientation.");
            }
            substructureOrientation = (sbyte)value;
        }
    }

    /// <summary>
    /// None turns ChainContractor off in ApplyLayoutCore; any other style is also copied to the
    /// tree layout.
    /// </summary>
    public virtual zaldaNia.Layout.Orthogonal.ChainLayoutStyle ChainStyle
    {
        get
        {
            return (zaldaNia.Layout.Orthogonal.ChainLayoutStyle)chainStyle;
        }
        set
        {
            if (value != zaldaNia.Layout.Orthogonal.ChainLayoutStyle.Straight
                && value != zaldaNia.Layout.Orthogonal.ChainLayoutStyle.WrappedWithNodesAtTurns
                && value != zaldaNia.Layout.Orthogonal.ChainLayoutStyle.WrappedWithBendsAtTurns
                && value != zaldaNia.Layout.Orthogonal.ChainLayoutStyle.None)
            {
                throw new System.ArgumentException("Unknown chain style");
            }
            chainStyle = (sbyte)value;
        }
    }

    public virtual int ChainSize
    {
        get
        {
            return chainSize;
        }
        set
        {
            if (value < 2)
            {
                throw new System.ArgumentException("Chain size (number of nodes) must at least be 2");
            }
            chainSize = value;
        }
    }

    /// <summary>
    /// None turns CycleLayoutStage off; the style also reaches ChainContractor as its cycle layout
    /// style.
    /// </summary>
    public virtual zaldaNia.Layout.Orthogonal.CycleLayoutStyle CycleStyle
    {
        get
        {
            return (zaldaNia.Layout.Orthogonal.CycleLayoutStyle)cycleStyle;
        }
        set
        {
            if (value != zaldaNia.Layout.Orthogonal.CycleLayoutStyle.None
                && value != zaldaNia.Layout.Orthogonal.CycleLayoutStyle.CircularWithBendsAtCorners
                && value != zaldaNia.Layout.Orthogonal.CycleLayoutStyle.CircularWithNodesAtCorners)
            {
                throw new System.ArgumentException("Unknown cycle style specified");
            }
            cycleStyle = (sbyte)value;
        }
    }

    public virtual int MinimumCycleSize
    {
        get
        {
            return minimumCycleSize;
        }
        set
        {
            if (value < 4)
            {
                throw new System.ArgumentException("Minimum cycle size must be at least 4");
            }
            minimumCycleSize = value;
        }
    }

    /// <summary>
    /// Switching this off removes the parallel-edge router from the run, including its bundling,
    /// its port constraints and its final label-overlap pass.
    /// </summary>
    public virtual bool SimplifyBends
    {
        get
        {
            return simplifyBends;
        }
        set
        {
            simplifyBends = value;
        }
    }

    /// <summary>
    /// Factory hook for the fallback descriptor; an override changes what DefaultEdgeLayout creates
    /// on its first read.
    /// </summary>
    protected virtual zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor CreateEdgeLayoutDescriptor()
    {
        return new zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor();
    }

    /// <summary>
    /// The getter creates the descriptor on first read, so an override of
    /// CreateEdgeLayoutDescriptor takes effect. The setter rejects null, so GetEdgeLayoutDescriptor
    /// never returns null and ApplyLayoutCore can call CreateCopy on its result without a check.
    /// </summary>
    public virtual zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor DefaultEdgeLayout
    {
        get
        {
            if (defaultEdgeLayout == null)
            {
                defaultEdgeLayout = CreateEdgeLayoutDescriptor();
            }
            return defaultEdgeLayout;
        }
        set
        {
            if (value == null)
            {
                throw new System.ArgumentException();
            }
            defaultEdgeLayout = value;
        }
    }

    /// <summary>
    /// Reports the installed translator's TranslateNodeLabels rather than the stored flag. If the
    /// flag is set but Labeling has been replaced by something that is not a LabelLayoutTranslator,
    /// it throws instead of returning a value.
    /// </summary>
    public virtual bool NodeLabelingEnabled
    {
        get
        {
            if (!LabelingEnabled)
            {
                return false;
            }
            zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
            if (translator != null)
            {
                return translator.TranslateNodeLabels;
            }
            if (nodeLabelingEnabled)
            {
                throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
            }
            return false;
        }
        set
        {
            nodeLabelingEnabled = value;
            // Running the edge setter again with the stored edge flag pushes both flags into the
            // translator and switches base labeling on or off to match.
            EdgeLabelingEnabled = edgeLabelingEnabled;
        }
    }

    public virtual bool PreserveLabelPositions
    {
        get
        {
            return preserveLabelPositions;
        }
        set
        {
            preserveLabelPositions = value;
        }
    }

    /// <summary>
    /// Returns true only when labeling is on and the translator has both TranslateEdgeLabels and
    /// WriteBackEdgeLabels set. Like the node getter, it throws when the stored flag is set but no
    /// translator is registered.
    /// </summary>
    public virtual bool EdgeLabelingEnabled
    {
        get
        {
            if (!LabelingEnabled)
            {
                return false;
            }
            zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
            if (translator != null)
            {
                return translator.TranslateEdgeLabels && translator.WriteBackEdgeLabels;
            }
            if (edgeLabelingEnabled)
            {
                throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
            }
            return false;
        }
        set
        {
            edgeLabelingEnabled = value;
            // With both flags off, base labeling is turned off, but the translator keeps its old
            // settings until the next time a flag is turned on.
            if (!edgeLabelingEnabled && !nodeLabelingEnabled)
            {
                LabelingEnabled = false;
                return;
            }
            // Example: edge true and node false installs the translator with edge translation and
            // write-back on and node translation off, then turns labeling on.
            Labeling = labelLayoutTranslator;
            zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
            if (translator != null)
            {
                translator.TranslateEdgeLabels = edgeLabelingEnabled;
                translator.WriteBackEdgeLabels = edgeLabelingEnabled;
                translator.TranslateNodeLabels = nodeLabelingEnabled;
            }
            LabelingEnabled = true;
        }
    }

    public virtual int GridSize
    {
        get
        {
            return gridSize;
        }
        set
        {
            if (value < 1)
            {
                throw new System.ArgumentException("Illegal value for grid size: " + value.ToString());
            }
            gridSize = value;
        }
    }

    public virtual bool DisableAdvancedStages
    {
        get
        {
            return disableAdvancedStages;
        }
        set
        {
            disableAdvancedStages = value;
        }
    }

    public virtual bool PreferFastRouting
    {
        get
        {
            return preferFastRouting;
        }
        set
        {
            preferFastRouting = value;
        }
    }

    /// <summary>
    /// Setter-only override: the getter is inherited, and the value is passed straight to the base.
    /// </summary>
    public override bool ComponentLayoutEnabled
    {
        set
        {
            base.ComponentLayoutEnabled = value;
        }
    }

    /// <summary>
    /// Setter-only override that passes the value straight to the base; the getter is inherited.
    /// </summary>
    public override bool HideGroupsStageEnabled
    {
        set
        {
            base.HideGroupsStageEnabled = value;
        }
    }

    /// <summary>
    /// Copies GridSize into the component layout before the base pipeline runs. The direct cast
    /// needs ComponentLayout to still hold a ComponentLayout instance and throws otherwise.
    /// </summary>
    public override void ApplyLayout(zaldaNia.Layout.LayoutGraph graph)
    {
        ((zaldaNia.Layout.ComponentLayout)ComponentLayout).GridSpacing = GridSize;
        base.ApplyLayout(graph);
    }

    /// <summary>
    /// Uses the provider's value when there is one and falls back to DefaultEdgeLayout when the
    /// provider is null or has no entry for the edge.
    /// </summary>
    private zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor GetEdgeLayoutDescriptor(zaldaNia.Algorithms.IDataProvider descriptorProvider, zaldaNia.Algorithms.Edge edge)
    {
        if (descriptorProvider != null && descriptorProvider.Get(edge) != null)
        {
            return (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor)descriptorProvider.Get(edge);
        }
        return DefaultEdgeLayout;
    }

    /// <summary>
    /// Each stage is prepared on the graph in a fixed order: descriptors, parallel-edge bundling,
    /// the tree attempt, chains, cycles, optional reversal, and edge groups. The core algorithm
    /// then runs once through innerOrientation, and the preparation steps are undone in reverse
    /// order.
    /// </summary>
    public override void ApplyLayoutCore(zaldaNia.Layout.LayoutGraph graph)
    {
        bool preferFast = preferFastRouting;
        bool adjustPorts = preserveLabelPositions;
        // Example: with 1500 edges and a limit of 5000, both fast routing and port adjustment are
        // turned off. With 800 edges and the same limit both stay as configured, because only a
        // limit of zero or an edge count above 1000 with a limit under 10000 triggers this.
        if (maximumDuration < long.MaxValue)
        {
            if (maximumDuration == 0L || graph.EdgeCount > 1000 && maximumDuration < 10000L)
            {
                preferFast = false;
                adjustPorts = false;
            }
        }

        // Kept so the user's own provider can be registered again, or the key removed, at both
        // exits.
        zaldaNia.Algorithms.IDataProvider userDescriptors = graph.GetDataProvider(EdgeLayoutDescriptorKey);
        bool targetGroupsPreferred = PreferTargetGroups(graph);
        // The inner direction depends on which side groups are placed on: BottomToTop when target
        // groups are preferred, TopToBottom when the edges will be reversed.
        zaldaNia.Layout.OrientationLayout innerOrientation = new zaldaNia.Layout.OrientationLayout(targetGroupsPreferred ? zaldaNia.Layout.LayoutOrientation.BottomToTop : zaldaNia.Layout.LayoutOrientation.TopToBottom);
        innerOrientation.ConsiderEdgeLabels = false;
        zaldaNia.Layout.OrientationLayout userOrientation = (zaldaNia.Layout.OrientationLayout)OrientationLayout;
        // Composes the inner direction with the user's OrientationLayout. The result configures
        // the core algorithm and the tree layout, while the run itself goes through
        // innerOrientation.
        zaldaNia.Layout.OrientationLayout combinedOrientation = CombineOrientationLayouts(innerOrientation, userOrientation);
        OrientationLayoutAlgorithm algorithm = new OrientationLayoutAlgorithm(combinedOrientation);
        algorithm.SetTimeLimit(maximumDuration);

        // Each edge gets the object that CreateCopy returns for its own or the default descriptor.
        // This map then stands in for the user's provider during the run, which matters because
        // ReverseEdges swaps segment lengths on whatever the key currently returns.
        zaldaNia.Algorithms.IEdgeMap descriptors = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            descriptors.Set(edge, GetEdgeLayoutDescriptor(userDescriptors, edge).CreateCopy());
        }
        graph.AddDataProvider(EdgeLayoutDescriptorKey, descriptors);

        zaldaNia.Algorithms.IDataProvider directedEdges = graph.GetDataProvider(DirectedEdgeKey);
        // The router is made only when advanced stages are on and SimplifyBends is true. Every
        // later use checks it for null.
        OrthogonalParallelEdgeRouter edgeRouter = disableAdvancedStages || !SimplifyBends ? null : new OrthogonalParallelEdgeRouter();
        if (edgeRouter != null)
        {
            edgeRouter.PreferMarkedEdge = true;
            edgeRouter.EdgeOrder = descriptors;
            // Routing here also uses the descriptor map as the edge order, and prefers marked
            // edges.
            edgeRouter.Route(graph);
            // If the user gave directedness data, a copy is registered in its place with every
            // bundled edge marked undirected. The original provider is registered again at both
            // exits.
            if (directedEdges != null)
            {
                zaldaNia.Algorithms.IEdgeMap directedCopy = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
                graph.AddDataProvider(DirectedEdgeKey, directedCopy);
                for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    zaldaNia.Algorithms.Edge edge = ec.Edge;
                    directedCopy.SetBool(edge, directedEdges.GetBool(edge));
                }
                for (zaldaNia.Algorithms.IEdgeCursor ec = edgeRouter.BundledEdges.Edges(); ec.Ok; ec.Next())
                {
                    directedCopy.SetBool(ec.Edge, false);
                }
            }
        }
        // Called even when edgeRouter is null, which happens when advanced stages or bend
        // simplification are off.
        algorithm.SetPortConstraints(edgeRouter);

        ChainContractor chainContractor = null;
        if (!disableAdvancedStages && ChainStyle != zaldaNia.Layout.Orthogonal.ChainLayoutStyle.None)
        {
            // The contractor shares the descriptor map and the cycle settings, so chain and cycle
            // handling use the same per-edge descriptors as the other stages.
            chainContractor = new ChainContractor(ChainStyle, ChainSize);
            chainContractor.EdgeLayoutMap = descriptors;
            chainContractor.CycleLayoutStyle = CycleStyle;
            chainContractor.CycleMinLength = MinimumCycleSize;
        }

        TreeLayoutBase treeLayout = null;
        if (!disableAdvancedStages && TreeStyle != zaldaNia.Layout.Orthogonal.TreeLayoutStyle.None)
        {
            // The bundles are undone before the tree layout inspects the graph, so the tree layout
            // works on the edges as they were.
            if (edgeRouter != null)
            {
                edgeRouter.RestoreEdges(graph);
            }
            treeLayout = CreateTreeLayout(!targetGroupsPreferred, combinedOrientation, innerOrientation, chainContractor);
            treeLayout.ChainEdgesEnabled = false;
            treeLayout.EdgeWeights = descriptors;
            // When the tree layout accepts the graph it has already done the layout. The method
            // then only post-processes edge labels if requested, resets the tree layout, puts the
            // user's providers back and returns, skipping the core run and the final bend cleanup.
            if (treeLayout.CanLayout(graph))
            {
                if (edgeLabelingEnabled)
                {
                    PostProcessEdgeLabels(graph);
                }
                treeLayout.ResetGraph(graph);
                if (userDescriptors != null)
                {
                    graph.AddDataProvider(EdgeLayoutDescriptorKey, userDescriptors);
                }
                else
                {
                    graph.RemoveDataProvider(EdgeLayoutDescriptorKey);
                }
                if (directedEdges != null)
                {
                    graph.AddDataProvider(DirectedEdgeKey, directedEdges);
                }
                return;
            }
            // The tree layout declined the graph, so the bundles undone above are formed again
            // before the remaining stages run.
            if (edgeRouter != null)
            {
                edgeRouter.Route(graph);
            }
        }

        if (chainContractor != null)
        {
            // Chain detection runs after the tree attempt, so a graph handled entirely by the tree
            // layout never reaches it.
            chainContractor.FindChains(graph);
        }

        CycleLayoutStage cycleStage = null;
        if (!disableAdvancedStages && CycleStyle != zaldaNia.Layout.Orthogonal.CycleLayoutStyle.None)
        {
            cycleStage = new CycleLayoutStage(CycleStyle, MinimumCycleSize);
            cycleStage.ComputeCycles(graph);
        }

        // Temporary maps filled by AssignEdgeGroups and the two reduce passes; they are removed
        // and disposed right after the core run.
        zaldaNia.Algorithms.IEdgeMap sourceGroups = graph.CreateEdgeMap();
        zaldaNia.Algorithms.IEdgeMap targetGroups = graph.CreateEdgeMap();
        zaldaNia.Algorithms.EdgeList reversedEdges = null;
        // Reversal branch: label placements are mirrored first, then every edge is reversed. The
        // reversed edges are recorded so exactly the same edges can be turned back after the run.
        if (!targetGroupsPreferred)
        {
            if (chainContractor != null)
            {
                // Reversed chain edges are hidden for this block and come back before group
                // assignment. The hide and unhide calls must stay paired around the reversal.
                chainContractor.HideReversedEdges(graph);
            }
            PrepareEdgeLabels(graph);
            ReverseEdges(graph, graph.GetEdgeCursor());
            reversedEdges = new zaldaNia.Algorithms.EdgeList(graph.GetEdgeCursor());
            if (edgeRouter != null)
            {
                for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    // Each bundle's endpoints are swapped so the router's bookkeeping matches the
                    // reversed edges.
                    ParallelEdgeGroup bundle = edgeRouter.GetBundle(ec.Edge);
                    if (bundle != null)
                    {
                        bundle.SwapEndpoints();
                    }
                }
            }
            if (chainContractor != null)
            {
                chainContractor.UnhideReversedEdges(graph);
            }
        }

        // Group infos are assigned first, then reduced by DFS completion order, then reduced by
        // target. Both reduce passes rely on the shared info objects that AssignEdgeGroups
        // created.
        AssignEdgeGroups(graph, sourceGroups, targetGroups, chainContractor);
        ReduceEdgeDescriptors(graph, sourceGroups, targetGroups);
        ReduceEdgeDescriptorsByTarget(graph, sourceGroups, targetGroups);
        graph.AddDataProvider(EdgeGroupInfo.SourceGroupDpKey, sourceGroups);
        graph.AddDataProvider(EdgeGroupInfo.TargetGroupDpKey, targetGroups);

        algorithm.SetEdgeDescriptor(DefaultEdgeLayout);
        algorithm.SetPreserveLabels(ForceEdgeRouting);
        // Compact edges are turned on when node label layout data is present, and routing of all
        // edges when edge label layout data is present.
        algorithm.SetCompactEdges(graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.NodeLabelLayoutDpKey) != null);
        algorithm.SetRouteAllEdges(graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey) != null);
        algorithm.SetRightPadding(0);
        // preferFast already includes the time-limit downgrade computed at the top of the method.
        if (preferFast)
        {
            algorithm.SetGroupMode(2);
        }
        else
        {
            algorithm.SetGroupMode(3);
        }
        algorithm.SetAdjustPorts(adjustPorts);
        algorithm.SetAllowBends(true);
        algorithm.SetUseEdgeGroups(DisableAdvancedStages);
        algorithm.SetGridSpacing(GridSize);
        // The null-capable stages are handed over as they are, so a disabled stage is passed as
        // null.
        algorithm.SetPreprocessor(treeLayout);
        algorithm.SetCompactor(chainContractor);
        algorithm.SetNodePlacer(cycleStage);

        // Restore calls run in reverse order of setup (cycles, then chains, then the tree) and
        // before the core run.
        if (cycleStage != null)
        {
            cycleStage.RestoreAllNodes();
        }
        if (chainContractor != null)
        {
            chainContractor.UnhideChains();
        }
        if (treeLayout != null)
        {
            treeLayout.RestoreHiddenElements();
        }

        // Only innerOrientation is applied; the user's OrientationLayout is not run here, because
        // its direction is already part of the combined orientation given to the algorithm.
        innerOrientation.CoreLayout = algorithm;
        innerOrientation.ApplyLayout(graph);

        graph.RemoveDataProvider(EdgeGroupInfo.SourceGroupDpKey);
        graph.DisposeEdgeMap(sourceGroups);
        graph.RemoveDataProvider(EdgeGroupInfo.TargetGroupDpKey);
        graph.DisposeEdgeMap(targetGroups);

        // Labels get their original descriptors back before the edges are reversed again. The
        // second ReverseEdges call also swaps the port group providers and segment lengths back,
        // so a double swap leaves them as they were.
        if (!targetGroupsPreferred)
        {
            RestoreEdgeLabelPlacements(graph);
            ReverseEdges(graph, reversedEdges.Edges());
        }
        if (directedEdges != null)
        {
            graph.AddDataProvider(DirectedEdgeKey, directedEdges);
        }
        // This runs after the reversal above, so the segment-length swaps have acted on the copied
        // descriptors and not on the user's.
        if (userDescriptors != null)
        {
            graph.AddDataProvider(EdgeLayoutDescriptorKey, userDescriptors);
        }
        else
        {
            graph.RemoveDataProvider(EdgeLayoutDescriptorKey);
        }

        // Bend cleanup and label-overlap resolution run last, on the final geometry with the edges
        // in their original direction.
        new zaldaNia.Layout.RemoveCollinearBendsStage().ApplyLayout(graph);
        if (edgeRouter != null)
        {
            edgeRouter.ResolveLabelOverlaps(graph);
        }
    }

    /// <summary>
    /// Builds either a TreeRouter or an OrientedTreeLayout and copies the style, size, orientation
    /// and descriptor settings into it. It also shares the ChainContractor with it so that chain
    /// contraction and tree handling work together.
    /// </summary>
    private TreeLayoutBase CreateTreeLayout(bool keepDirection, zaldaNia.Layout.OrientationLayout combinedOrientation, zaldaNia.Layout.OrientationLayout innerOrientation, ChainContractor chainContractor)
    {
        TreeLayoutBase treeLayout;
        sbyte orientation;
        if (SubstructureLayoutOrientation == zaldaNia.Layout.Orthogonal.SubstructureOrientation.AutoDetect)
        {
            // With AutoDetect, the layout orientation is passed as both arguments, and
            // GetTreeOrientation then returns 0 when keepDirection is true and 2 otherwise.
            orientation = GetTreeOrientation((sbyte)LayoutOrientation, (sbyte)LayoutOrientation, keepDirection);
        }
        else
        {
            orientation = GetTreeOrientation((sbyte)LayoutOrientation, (sbyte)SubstructureLayoutOrientation, keepDirection);
        }

        if (TreeStyle == zaldaNia.Layout.Orthogonal.TreeLayoutStyle.Integrated)
        {
            // When a contractor exists, the router also becomes the contractor's Settings, linking
            // the two stages.
            TreeRouter router = new TreeRouter(orientation == 4 ? (sbyte)0 : orientation, chainContractor);
            if (chainContractor != null)
            {
                chainContractor.Settings = router;
            }
            treeLayout = router;
        }
        else
        {
            // The mirror state comes from the combined orientation, so the oriented tree layout
            // sees the same mirroring as the core run.
            bool mirrored = combinedOrientation.IsOrientationMirrored(combinedOrientation.Orientation);
            treeLayout = new OrientedTreeLayout(NodeLabelingEnabled, EdgeLabelingEnabled, gridSize, (sbyte)LayoutOrientation, mirrored, innerOrientation, chainContractor, keepDirection);
        }

        treeLayout.TreeOrientation = orientation;
        treeLayout.TreeStyle = TreeStyle;
        treeLayout.MinimumGroupSize = MinimumSubtreeSize;
        treeLayout.ChainStyle = ChainStyle;
        treeLayout.MinimumNodeCount = ChainSize;
        // Edge directions are kept only when the installed translator has AutoFlipping set;
        // otherwise the tree layout's default is left in place.
        zaldaNia.Layout.LabelLayoutTranslator translator = Labeling as zaldaNia.Layout.LabelLayoutTranslator;
        if (translator != null)
        {
            treeLayout.KeepEdgeDirections = translator.AutoFlipping;
        }
        treeLayout.DefaultEdgeLayout = DefaultEdgeLayout;
        return treeLayout;
    }

    /// <summary>
    /// Builds one OrientationLayout equal to applying inner and then outer. The orientation indexes
    /// are added modulo 4, and the result is mirrored when exactly one side is mirrored. Example:
    /// inner 2 and outer 3 give orientation 1; if both are mirrored, the mirrors cancel and the
    /// mirror mode is 0.
    /// </summary>
    private zaldaNia.Layout.OrientationLayout CombineOrientationLayouts(zaldaNia.Layout.OrientationLayout inner, zaldaNia.Layout.OrientationLayout outer)
    {
        sbyte innerOrientation = (sbyte)inner.Orientation;
        sbyte outerOrientation = (sbyte)outer.Orientation;
        sbyte combinedOrientation = CombineOrientations(innerOrientation, outerOrientation);
        bool innerMirrored = inner.IsOrientationMirrored((zaldaNia.Layout.LayoutOrientation)innerOrientation);
        bool outerMirrored = outer.IsOrientationMirrored((zaldaNia.Layout.LayoutOrientation)outerOrientation);
        bool mirrored = innerMirrored ^ outerMirrored;
        int mirrorMode = GetMirrorMode(combinedOrientation, mirrored);
        return new zaldaNia.Layout.OrientationLayout((zaldaNia.Layout.LayoutOrientation)combinedOrientation)
        {
            MirrorMode = (zaldaNia.Layout.MirrorModes)mirrorMode,
            ConsiderEdgeLabels = false
        };
    }

    /// <summary>
    /// Returns 0 when there is no mirroring. Otherwise each orientation 0 to 3 maps to its own
    /// mirror-mode value, and any other orientation throws.
    /// </summary>
    private int GetMirrorMode(sbyte orientation, bool mirrored)
    {
        if (!mirrored)
        {
            return 0;
        }
        switch (orientation)
        {
            case 0:
                return 1;
            case 1:
                return 8;
            case 2:
                return 4;
            case 3:
                return 2;
            default:
                throw new System.ArgumentException(System.Convert.ToString(orientation));
        }
    }

    /// <summary>
    /// Both inputs must be within 0 to 3. Example: 3 and 2 give (3 + 2) % 4 = 1.
    /// </summary>
    private sbyte CombineOrientations(sbyte first, sbyte second)
    {
        if (first < 0 || first > 3)
        {
            throw new System.ArgumentException(System.Convert.ToString(first));
        }
        if (second < 0 || second > 3)
        {
            throw new System.ArgumentException(System.Convert.ToString(second));
        }
        return (sbyte)((first + second) % 4);
    }

    /// <summary>
    /// For a layout and a substructure on the same axis (0 and 2, or 1 and 3), keepDirection
    /// chooses between 0 and 2. For crossed axes the result is 1 or 3 whatever keepDirection is.
    /// Example: layout 0, substructure 0 and keepDirection false return 2; layout 1 and
    /// substructure 0 return 3. Any layout value outside 0 to 2 uses the last block.
    /// </summary>
    private static sbyte GetTreeOrientation(sbyte layoutOrientation, sbyte substructureOrientation, bool keepDirection)
    {
        if (layoutOrientation == 0)
        {
            if (substructureOrientation == 0)
            {
                return keepDirection ? (sbyte)0 : (sbyte)2;
            }
            if (substructureOrientation == 2)
            {
                return keepDirection ? (sbyte)2 : (sbyte)0;
            }
            if (substructureOrientation == 1)
            {
                return 1;
            }
            return 3;
        }
        if (layoutOrientation == 2)
        {
            if (substructureOrientation == 0)
            {
                return keepDirection ? (sbyte)2 : (sbyte)0;
            }
            if (substructureOrientation == 2)
            {
                return keepDirection ? (sbyte)0 : (sbyte)2;
            }
            if (substructureOrientation == 1)
            {
                return 1;
            }
            return 3;
        }
        if (layoutOrientation == 1)
        {
            if (substructureOrientation == 0)
            {
                return 3;
            }
            if (substructureOrientation == 2)
            {
                return 1;
            }
            if (substructureOrientation == 1)
            {
                return keepDirection ? (sbyte)0 : (sbyte)2;
            }
            return keepDirection ? (sbyte)2 : (sbyte)0;
        }
        if (substructureOrientation == 0)
        {
            return 1;
        }
        if (substructureOrientation == 2)
        {
            return 3;
        }
        if (substructureOrientation == 1)
        {
            return keepDirection ? (sbyte)2 : (sbyte)0;
        }
        return keepDirection ? (sbyte)0 : (sbyte)2;
    }

    /// <summary>
    /// Before the edges are reversed, each label's descriptor is saved and replaced by a mirrored,
    /// normalized copy, so the label keeps its intended side, angle and end after the reversal. A
    /// new map is created on every call.
    /// </summary>
    internal virtual void PrepareEdgeLabels(zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.IDataProvider labelProvider = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
        originalPlacements = new HashMap();
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            if (labelProvider == null)
            {
                continue;
            }
            zaldaNia.Layout.LabelLayoutData[] labels = (zaldaNia.Layout.LabelLayoutData[])labelProvider.Get(ec.Edge);
            if (labels == null)
            {
                continue;
            }
            for (int i = 0; i < labels.Length; i++)
            {
                zaldaNia.Layout.LabelLayoutData label = labels[i];
                zaldaNia.Layout.PreferredPlacementDescriptor original = label.PreferredPlacementDescriptor;
                originalPlacements[label] = original;
                zaldaNia.Layout.PreferredPlacementDescriptor normalized = NormalizeDescriptor(original);
                zaldaNia.Layout.PreferredPlacementDescriptor reversed = new zaldaNia.Layout.PreferredPlacementDescriptor(normalized);
                label.PreferredPlacementDescriptor = reversed;
                // Only sides relative to edge flow are swapped. Absolute sides and on-edge labels
                // keep their side.
                if (normalized.IsSideRelativeToEdgeFlow)
                {
                    if (normalized.IsLeftOfEdge)
                    {
                        reversed.SideOfEdge = zaldaNia.Layout.LabelPlacements.RightOfEdge;
                        reversed.AngleRotationOnRightSide = zaldaNia.Layout.LabelAngleOnRightSideRotations.Clockwise;
                        reversed.AngleOffsetOnRightSide = zaldaNia.Layout.LabelAngleOnRightSideOffsets.None;
                    }
                    else if (normalized.IsRightOfEdge)
                    {
                        reversed.SideOfEdge = zaldaNia.Layout.LabelPlacements.LeftOfEdge;
                        double angle = normalized.Angle;
                        // Example: a right-side label with angle 0.5, counter-rotating, with a 180
                        // degree offset, becomes a left-side label with angle -0.5 + pi, about
                        // 2.64.
                        if (normalized.IsAngleOnRightSideCounterRotating)
                        {
                            angle = -angle;
                        }
                        if (normalized.IsAngleOffsetOnRightSide180)
                        {
                            angle += System.Math.PI;
                        }
                        reversed.Angle = angle;
                    }
                }
                // This is applied after the side swap, so an angle set above is also turned by pi
                // when the angle follows the edge flow.
                if (normalized.IsAngleRelativeToEdgeFlow)
                {
                    reversed.Angle = reversed.Angle + System.Math.PI;
                }
                // Source and target placements are exchanged. Center placement, the only other
                // value normalization produces, stays as it is.
                if (normalized.IsAtSource)
                {
                    reversed.PlaceAlongEdge = zaldaNia.Layout.LabelPlacements.AtTarget;
                }
                else if (normalized.IsAtTarget)
                {
                    reversed.PlaceAlongEdge = zaldaNia.Layout.LabelPlacements.AtSource;
                }
            }
        }
    }

    /// <summary>
    /// Used only on the tree path when edge labeling is requested. It passes every label of every
    /// edge through EdgeLabelOrientationSupport and does nothing if there is no edge label data.
    /// </summary>
    private void PostProcessEdgeLabels(zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.IDataProvider labelProvider = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
        if (labelProvider == null)
        {
            return;
        }
        zaldaNia.Layout.EdgeLabelOrientationSupport orientationSupport = new zaldaNia.Layout.EdgeLabelOrientationSupport();
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Layout.LabelLayoutData[] labels = (zaldaNia.Layout.LabelLayoutData[])labelProvider.Get(ec.Edge);
            if (labels == null)
            {
                continue;
            }
            for (int i = 0; i < labels.Length; i++)
            {
                orientationSupport.PostProcessLabel(graph, labels[i]);
            }
        }
    }

    /// <summary>
    /// Puts back only the labels recorded by PrepareEdgeLabels and then empties the map. It assumes
    /// PrepareEdgeLabels ran earlier in the same run, which ApplyLayoutCore ensures by calling both
    /// under the same condition.
    /// </summary>
    private void RestoreEdgeLabelPlacements(zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.IDataProvider labelProvider = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            if (labelProvider == null)
            {
                continue;
            }
            zaldaNia.Layout.LabelLayoutData[] labels = (zaldaNia.Layout.LabelLayoutData[])labelProvider.Get(ec.Edge);
            if (labels == null)
            {
                continue;
            }
            for (int i = 0; i < labels.Length; i++)
            {
                zaldaNia.Layout.LabelLayoutData label = labels[i];
                if (originalPlacements.ContainsKey(label))
                {
                    label.PreferredPlacementDescriptor = (zaldaNia.Layout.PreferredPlacementDescriptor)originalPlacements[label];
                }
            }
        }
        originalPlacements.Clear();
    }

    /// <summary>
    /// Reverses each edge and its bend path, so the geometry stays in place while the direction
    /// flips. The cursor is walked twice, with ToFirst rewinding it for the descriptor pass.
    /// </summary>
    private void ReverseEdges(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IEdgeCursor edges)
    {
        for (; edges.Ok; edges.Next())
        {
            zaldaNia.Algorithms.Edge edge = edges.Edge;
            zaldaNia.Algorithms.YList path = graph.GetPathList(edge);
            graph.ReverseEdge(edge);
            path.Reverse();
            graph.SetPath(edge, path);
        }

        // Source and target group id providers are exchanged, so after the reversal each edge's
        // group id stays with the same node. If a side has no provider, its key is removed.
        zaldaNia.Algorithms.IDataProvider sourceGroupIds = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
        zaldaNia.Algorithms.IDataProvider targetGroupIds = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
        if (targetGroupIds != null)
        {
            graph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey, targetGroupIds);
        }
        else
        {
            graph.RemoveDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
        }
        if (sourceGroupIds != null)
        {
            graph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey, sourceGroupIds);
        }
        else
        {
            graph.RemoveDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
        }

        // The descriptor provider is expected to be the per-run copy map, since its Get result is
        // used without a null check on the provider.
        edges.ToFirst();
        zaldaNia.Algorithms.IDataProvider descriptors = graph.GetDataProvider(EdgeLayoutDescriptorKey);
        for (; edges.Ok; edges.Next())
        {
            zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor descriptor = (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor)descriptors.Get(edges.Edge);
            if (descriptor != null)
            {
                SwapSegmentLengths(descriptor);
            }
        }
    }

    /// <summary>
    /// Exchanges the minimum first and last segment lengths so they still apply to the same
    /// physical ends after a reversal.
    /// </summary>
    private static void SwapSegmentLengths(zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor descriptor)
    {
        double firstSegmentLength = descriptor.MinimumFirstSegmentLength;
        descriptor.MinimumFirstSegmentLength = descriptor.MinimumLastSegmentLength;
        descriptor.MinimumLastSegmentLength = firstSegmentLength;
    }

    /// <summary>
    /// Replaces some shared group infos with fresh infos built from fixed values. Edges where
    /// neither info is a target-side end are hidden first and restored with UnhideAll at the end,
    /// so the method leaves the graph with the edges it started with.
    /// </summary>
    internal virtual void ReduceEdgeDescriptors(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IEdgeMap sourceGroups, zaldaNia.Algorithms.IEdgeMap targetGroups)
    {
        zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            EdgeGroupInfo sourceInfo = (EdgeGroupInfo)sourceGroups.Get(ec.Edge);
            EdgeGroupInfo targetInfo = (EdgeGroupInfo)targetGroups.Get(ec.Edge);
            if (!sourceInfo.IsTargetSideEnd && !targetInfo.IsTargetSideEnd)
            {
                hider.Hide(ec.Edge);
            }
        }

        // DFS completion numbers are indexed by node index. An edge whose source finishes before
        // its target, for example source 2 and target 5, is the kind whose infos get replaced.
        int[] completionOrder = new int[graph.N];
        zaldaNia.Algorithms.NodeOrders.DfsCompletion(graph, completionOrder);

        System.Collections.Generic.IDictionary<object, object> replacements = new HashMap();
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            if (completionOrder[edge.Source.Index] < completionOrder[edge.Target.Index])
            {
                EdgeGroupInfo sourceInfo = (EdgeGroupInfo)sourceGroups.Get(edge);
                // Replacements are keyed by info object, so all edges sharing one info, such as a
                // port group or the single object that AssignEdgeGroups puts in both maps, receive
                // the same replacement.
                EdgeGroupInfo replacement = (EdgeGroupInfo)replacements[sourceInfo];
                if (replacement == null && sourceInfo.IsTargetSideEnd)
                {
                    replacement = new EdgeGroupInfo(sourceInfo.SourceGroupKind, sourceInfo.SourceSide, 1, false, 1);
                    replacements[sourceInfo] = replacement;
                }
                EdgeGroupInfo targetInfo = (EdgeGroupInfo)targetGroups.Get(edge);
                replacement = (EdgeGroupInfo)replacements[targetInfo];
                if (replacement == null && targetInfo.IsTargetSideEnd)
                {
                    replacement = new EdgeGroupInfo(targetInfo.SourceGroupKind, targetInfo.SourceSide, 1, false, 1);
                    replacements[targetInfo] = replacement;
                }
            }
        }

        // The replacement is written in a separate pass, so every edge holding a replaced info is
        // updated, not only the edges that triggered the replacement.
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            EdgeGroupInfo sourceInfo = (EdgeGroupInfo)sourceGroups.Get(edge);
            if (sourceInfo != null && replacements.ContainsKey(sourceInfo))
            {
                sourceGroups.Set(edge, replacements[sourceInfo]);
            }
            EdgeGroupInfo targetInfo = (EdgeGroupInfo)targetGroups.Get(edge);
            if (targetInfo != null && replacements.ContainsKey(targetInfo))
            {
                targetGroups.Set(edge, replacements[targetInfo]);
            }
        }
        hider.UnhideAll();
    }

    /// <summary>
    /// Works like ReduceEdgeDescriptors, but the trigger is an edge that is not the first edge seen
    /// entering its target. Only edges with at least one oriented info take part; the others are
    /// hidden for the duration.
    /// </summary>
    internal virtual void ReduceEdgeDescriptorsByTarget(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IEdgeMap sourceGroups, zaldaNia.Algorithms.IEdgeMap targetGroups)
    {
        zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            EdgeGroupInfo sourceInfo = (EdgeGroupInfo)sourceGroups.Get(ec.Edge);
            EdgeGroupInfo targetInfo = (EdgeGroupInfo)targetGroups.Get(ec.Edge);
            if (!sourceInfo.IsOriented && !targetInfo.IsOriented)
            {
                hider.Hide(ec.Edge);
            }
        }

        // In cursor order, the first edge to reach each target node is marked. Example: with edges
        // a to x, b to x and c to x in that order, a is marked, and b and c have their oriented
        // infos replaced.
        zaldaNia.Algorithms.IEdgeMap firstIncomingEdges = zaldaNia.Algorithms.Util.Maps.CreateIndexEdgeMap(new bool[graph.EdgeCount]);
        zaldaNia.Algorithms.INodeMap reachedTargets = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new bool[graph.NodeCount]);
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            if (!reachedTargets.GetBool(edge.Target))
            {
                firstIncomingEdges.SetBool(edge, true);
                reachedTargets.SetBool(edge.Target, true);
            }
        }

        System.Collections.Generic.IDictionary<object, object> replacements = new HashMap();
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            if (!firstIncomingEdges.GetBool(edge))
            {
                EdgeGroupInfo sourceInfo = (EdgeGroupInfo)sourceGroups.Get(edge);
                EdgeGroupInfo replacement = (EdgeGroupInfo)replacements[sourceInfo];
                if (replacement == null && sourceInfo.IsOriented)
                {
                    // Unlike the first reduction, the replacement keeps the original target side
                    // and changes only the remaining fields.
                    replacement = new EdgeGroupInfo(sourceInfo.SourceGroupKind, sourceInfo.SourceSide, sourceInfo.TargetSide, false, 1);
                    replacements[sourceInfo] = replacement;
                }
                EdgeGroupInfo targetInfo = (EdgeGroupInfo)targetGroups.Get(edge);
                replacement = (EdgeGroupInfo)replacements[targetInfo];
                if (replacement == null && targetInfo.IsOriented)
                {
                    replacement = new EdgeGroupInfo(targetInfo.SourceGroupKind, targetInfo.SourceSide, targetInfo.TargetSide, false, 1);
                    replacements[targetInfo] = replacement;
                }
            }
        }

        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            EdgeGroupInfo sourceInfo = (EdgeGroupInfo)sourceGroups.Get(edge);
            if (sourceInfo != null && replacements.ContainsKey(sourceInfo))
            {
                sourceGroups.Set(edge, replacements[sourceInfo]);
            }
            EdgeGroupInfo targetInfo = (EdgeGroupInfo)targetGroups.Get(edge);
            if (targetInfo != null && replacements.ContainsKey(targetInfo))
            {
                targetGroups.Set(edge, replacements[targetInfo]);
            }
        }
        hider.UnhideAll();
    }

    /// <summary>
    /// Every edge first gets one info object shared by both maps: a directed one if the
    /// directedness data says so, otherwise an undirected one. Port groups then overwrite the
    /// source map and the target map separately.
    /// </summary>
    private void AssignEdgeGroups(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IEdgeMap sourceGroups, zaldaNia.Algorithms.IEdgeMap targetGroups, ChainContractor chainContractor)
    {
        zaldaNia.Algorithms.IDataProvider directedEdges = graph.GetDataProvider(DirectedEdgeKey);
        zaldaNia.Algorithms.IDataProvider sourceGroupIds = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
        zaldaNia.Algorithms.IDataProvider targetGroupIds = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            if (directedEdges != null && directedEdges.GetBool(edge))
            {
                EdgeGroupInfo directedInfo = new EdgeGroupInfo(1, 2, 2, false, 1);
                sourceGroups.Set(edge, directedInfo);
                targetGroups.Set(edge, directedInfo);
            }
            else
            {
                EdgeGroupInfo undirectedInfo = new EdgeGroupInfo(0, 2, 1, false, 1);
                sourceGroups.Set(edge, undirectedInfo);
                targetGroups.Set(edge, undirectedInfo);
            }
        }
        CreatePortGroups(graph, sourceGroupIds, true, directedEdges, sourceGroups, chainContractor);
        CreatePortGroups(graph, targetGroupIds, false, directedEdges, targetGroups, chainContractor);
    }

    /// <summary>
    /// No source group ids means target groups win. Target ids missing while source ids exist means
    /// source groups win. Otherwise the edges with an id are counted on each side, and a tie
    /// favours targets. Example: 3 source ids and 3 target ids return true; 4 and 2 return false.
    /// </summary>
    private bool PreferTargetGroups(zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.IDataProvider sourceGroupIds = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
        zaldaNia.Algorithms.IDataProvider targetGroupIds = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
        if (sourceGroupIds == null)
        {
            return true;
        }
        if (targetGroupIds == null)
        {
            return false;
        }
        int targetGroupCount = 0;
        int sourceGroupCount = 0;
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            if (sourceGroupIds.Get(edge) != null)
            {
                sourceGroupCount++;
            }
            if (targetGroupIds.Get(edge) != null)
            {
                targetGroupCount++;
            }
        }
        return targetGroupCount >= sourceGroupCount;
    }

    /// <summary>
    /// Groups edges by the pair of group id and end node: the source node when atSource is true,
    /// the target node otherwise. Edges without an id and reversed chain edges are skipped. Groups
    /// of two or more edges share one new info, which is directed if any member is directed.
    /// Example: three edges leaving node n with the same id get one shared info, while an id used
    /// by only one edge leaves that edge's earlier info unchanged.
    /// </summary>
    private void CreatePortGroups(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.IDataProvider groupIds, bool atSource, zaldaNia.Algorithms.IDataProvider directedEdges, zaldaNia.Algorithms.IEdgeMap groupInfos, ChainContractor chainContractor)
    {
        if (groupIds == null)
        {
            return;
        }
        zaldaNia.Algorithms.YList groups = new zaldaNia.Algorithms.YList();
        System.Collections.Generic.IDictionary<object, object> groupsByKey = new HashMap();
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            if (groupIds.Get(edge) == null)
            {
                continue;
            }
            if (chainContractor != null && chainContractor.IsReversedChainEdge(edge))
            {
                continue;
            }
            object key = new ObjectPair(groupIds.Get(edge), atSource ? edge.Source : edge.Target);
            zaldaNia.Algorithms.EdgeList group = (zaldaNia.Algorithms.EdgeList)groupsByKey[key];
            if (group == null)
            {
                group = new zaldaNia.Algorithms.EdgeList(edge);
                groupsByKey[key] = group;
                groups.Add(group);
            }
            else
            {
                group.Add(edge);
            }
        }

        for (zaldaNia.Algorithms.ICursor cursor = groups.Cursor(); cursor.Ok; cursor.Next())
        {
            zaldaNia.Algorithms.EdgeList group = (zaldaNia.Algorithms.EdgeList)cursor.Current;
            if (group.Count <= 1)
            {
                continue;
            }
            bool directed = false;
            for (zaldaNia.Algorithms.IEdgeCursor ec = group.Edges(); ec.Ok; ec.Next())
            {
                if (directedEdges != null && directedEdges.GetBool(ec.Edge))
                {
                    directed = true;
                    break;
                }
            }
            EdgeGroupInfo info = new EdgeGroupInfo(directed ? (short)1 : (short)0, 1, directed ? (short)2 : (short)1, !atSource, 1);
            for (zaldaNia.Algorithms.IEdgeCursor ec = group.Edges(); ec.Ok; ec.Next())
            {
                groupInfos.Set(ec.Edge, info);
            }
        }
    }

    /// <summary>
    /// Returns a copy with each aspect reduced to one canonical value, so PrepareEdgeLabels can
    /// test a fixed set of cases. A source-port placement becomes AtSource, and any placement that
    /// is not center or source becomes AtTarget. Any side other than on-edge or left becomes right,
    /// and angle settings keep only the distinctions shown here.
    /// </summary>
    private zaldaNia.Layout.PreferredPlacementDescriptor NormalizeDescriptor(zaldaNia.Layout.PreferredPlacementDescriptor descriptor)
    {
        zaldaNia.Layout.PreferredPlacementDescriptor normalized = new zaldaNia.Layout.PreferredPlacementDescriptor(descriptor);
        if (descriptor.IsAtCenter)
        {
            normalized.PlaceAlongEdge = zaldaNia.Layout.LabelPlacements.AtCenter;
        }
        else if (!descriptor.IsAtSource && !descriptor.IsAtSourcePort)
        {
            normalized.PlaceAlongEdge = zaldaNia.Layout.LabelPlacements.AtTarget;
        }
        else
        {
            normalized.PlaceAlongEdge = zaldaNia.Layout.LabelPlacements.AtSource;
        }

        if (descriptor.IsOnEdge)
        {
            normalized.SideOfEdge = zaldaNia.Layout.LabelPlacements.OnEdge;
        }
        else if (descriptor.IsLeftOfEdge)
        {
            normalized.SideOfEdge = zaldaNia.Layout.LabelPlacements.LeftOfEdge;
        }
        else
        {
            normalized.SideOfEdge = zaldaNia.Layout.LabelPlacements.RightOfEdge;
        }

        if (descriptor.IsSideRelativeToEdgeFlow)
        {
            normalized.SideReference = zaldaNia.Layout.LabelSideReferences.RelativeToEdgeFlow;
        }
        else if (descriptor.IsSideAbsoluteWithLeftInNorth)
        {
            normalized.SideReference = zaldaNia.Layout.LabelSideReferences.AbsoluteWithLeftInNorth;
        }
        else
        {
            normalized.SideReference = zaldaNia.Layout.LabelSideReferences.AbsoluteWithRightInNorth;
        }

        if (descriptor.IsAngleRelativeToEdgeFlow)
        {
            normalized.AngleReference = zaldaNia.Layout.LabelAngleReferences.RelativeToEdgeFlow;
        }
        else
        {
            normalized.AngleReference = zaldaNia.Layout.LabelAngleReferences.Absolute;
        }

        if (descriptor.IsAngleOnRightSideCoRotating)
        {
            normalized.AngleRotationOnRightSide = zaldaNia.Layout.LabelAngleOnRightSideRotations.Clockwise;
        }
        else
        {
            normalized.AngleRotationOnRightSide = zaldaNia.Layout.LabelAngleOnRightSideRotations.CounterClockwise;
        }

        if (descriptor.IsAngleOffsetOnRightSideZero)
        {
            normalized.AngleOffsetOnRightSide = zaldaNia.Layout.LabelAngleOnRightSideOffsets.None;
        }
        else
        {
            normalized.AngleOffsetOnRightSide = zaldaNia.Layout.LabelAngleOnRightSideOffsets.Semi;
        }
        return normalized;
    }
}
