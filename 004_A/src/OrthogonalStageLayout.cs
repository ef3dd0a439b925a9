/*
 * Runs an orthogonal layout as a fixed sequence of stages over a planarized embedding of the input
 * graph. Optional stages that hide trees, chains, cycles or bundled edges are undone and redone
 * around label installation. A primary router prepares the embedding, a secondary router yields an
 * orthogonal shape graph, and a tertiary router works on that shape graph with the grid spacing.
 * Between these steps the shape graph is edited: parallel paths at convex nodes are spread and
 * joined by temporary edges, straight edges may gain a detour, and minimum lengths in grid units
 * are stored as edge tags. One time limit is shared by the three routers, and the stages are reset
 * at the end, roughly in reverse setup order.
 */
using System;

/// <summary>
/// Settings are read only inside ApplyLayoutCore, so routers and optional stages must be assigned
/// before a run. The secondary and tertiary routers are used on every run that passes the early
/// exit; the primary router is needed unless the routing graph is reused.
/// </summary>
internal class OrthogonalStageLayout : zaldaNia.Layout.MultiStageLayout
{
    /// <summary>
    /// Follows an edge through its bend nodes and records the resulting shape code.
    /// </summary>
    private class EdgePath
    {
        /// <summary>
        /// Read directly by CanConnect to test the end node against the excluded node set.
        /// </summary>
        internal readonly zaldaNia.Algorithms.Node endNode;

        /// <summary>
        /// Concatenation of the shape codes of each edge walked from the source edge to the first
        /// non-bend node, in walking order.
        /// </summary>
        private string pathCode;

        /// <summary>
        /// True when the end node has degree 2 and the code has fewer than three symbols, or
        /// exactly three with equal first and last symbols.
        /// </summary>
        private readonly bool isSimple;

        /// <summary>
        /// Parsed from the last symbol of the path code.
        /// </summary>
        private readonly OrthogonalDirection endSide;

        /// <summary>
        /// Parsed from the first symbol of the path code.
        /// </summary>
        private readonly OrthogonalDirection startSide;

        private readonly zaldaNia.Algorithms.Edge sourceEdge;

        /// <summary>
        /// Example: shapes "&lt;" then "^&lt;" give path code "&lt;^&lt;"; it has three symbols
        /// with equal ends, so the path counts as simple if its end node has degree 2.
        /// </summary>
        internal EdgePath(zaldaNia.Algorithms.Edge edge, OrthogonalShapeGraph shapeGraph)
        {
            sourceEdge = edge;
            pathCode = shapeGraph.GetEdgeShape(edge);
            zaldaNia.Algorithms.Edge current = edge;
            // At each bend the next edge is whichever of the bend's first and last out-edges is
            // not the dual of the edge just arrived by. This treats a bend as having those two
            // out-edges, and the walk stops at the first target that is not a bend.
            while (shapeGraph.IsBend(current.Target))
            {
                zaldaNia.Algorithms.Edge dual = shapeGraph.GetDualEdge(current);
                current = current.Target.FirstOutEdge == dual ? current.Target.LastOutEdge : current.Target.FirstOutEdge;
                pathCode += shapeGraph.GetEdgeShape(current);
            }

            endNode = current.Target;
            isSimple = endNode.Degree == 2 && (pathCode.Length < 3 || pathCode.Length == 3 && pathCode[0] == pathCode[2]);
            startSide = OrthogonalDirection.FromSymbol(pathCode[0]);
            endSide = OrthogonalDirection.FromSymbol(pathCode[pathCode.Length - 1]);
        }

        public virtual zaldaNia.Algorithms.Edge SourceEdge
        {
            get { return sourceEdge; }
        }

        public virtual OrthogonalDirection StartSide
        {
            get { return startSide; }
        }

        public virtual OrthogonalDirection EndSide
        {
            get { return endSide; }
        }

        public virtual bool IsSimple
        {
            get { return isSimple; }
        }

        public virtual string PathCode
        {
            get { return pathCode; }
        }

        public virtual zaldaNia.Algorithms.Node EndNode
        {
            get { return endNode; }
        }
    }

    /// <summary>
    /// Embedding set through RoutingGraph; it replaces a fresh embedding only when reuseGraph is
    /// true, so it must be set before such a run.
    /// </summary>
    protected PlanarizedEmbedding cachedGraph;

    /// <summary>
    /// When true, the cached embedding is kept and the run skips tree, chain and cycle preparation,
    /// the primary router, the stage layout calls after shape computation and self-loop handling.
    /// At the end, bends are removed from the shape graph instead.
    /// </summary>
    protected bool reuseGraph;

    /// <summary>
    /// Gates the calls into labelLayouter; when true, a label layouter must be assigned through
    /// LabelLayouter before the run.
    /// </summary>
    protected bool labelsEnabled;

    protected bool postProcessingEnabled;

    /// <summary>
    /// Enables MergeParallelPaths after the secondary router, unless the tree stage has reversed
    /// edges and the integrated style.
    /// </summary>
    private bool parallelEdgeMerging;

    /// <summary>
    /// Divisor that turns lengths into grid units for the edge tags; also passed to the label
    /// installer, box builder, preprocessor and tertiary router.
    /// </summary>
    protected int gridSpacing;

    /// <summary>
    /// SetTarget and Start run before the shape graph exists; Finish runs only after coordinates
    /// exist and the temporary edges are merged.
    /// </summary>
    protected IResettable primaryRouter;

    /// <summary>
    /// Owned by the shape graph. The fixed-edge map is registered on the graph only while Detach
    /// runs, and that map is then handed to MergeParallelPaths.
    /// </summary>
    protected IOwnedItem secondaryRouter;

    /// <summary>
    /// Its time budget is at least 30 percent of the total limit, even when less than that remains.
    /// </summary>
    protected IPropertyHolder tertiaryRouter;

    /// <summary>
    /// Optional; when set, the embedding used from then on is the one returned by GetFirst, and
    /// Trim is called near the end of the run.
    /// </summary>
    protected IItemCollection preprocessor;

    protected BendHandler labelLayouter;

    /// <summary>
    /// Created in the constructor and installed as the component layout; GridSpacing forwards to
    /// it.
    /// </summary>
    protected zaldaNia.Layout.ComponentLayout layoutComponent;

    /// <summary>
    /// Passed to CollectLabels only when a preprocessor is set and the label layouter is an
    /// EdgeLabelCollector.
    /// </summary>
    private EdgeContext labelContext;

    /// <summary>
    /// Fallback returned by GetDescriptor; each edge receives its own copy of it, so shared
    /// settings are not changed per edge.
    /// </summary>
    private zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor defaultEdgeDescriptor;

    /// <summary>
    /// The tree, chain, cycle and bundle stages below are all optional, and each is checked for
    /// null before every use.
    /// </summary>
    private TreeLayoutBase treeLayouter;

    private bool edgeStraighteningEnabled;

    private ChainContractor groupLayouter;

    private CycleLayoutStage portLayouter;

    private OrthogonalParallelEdgeRouter pathRefiner;

    /// <summary>
    /// Controls hiding self-loops before the primary router and reinserting them after the stage
    /// layouts.
    /// </summary>
    protected bool isSmoothing = true;

    /// <summary>
    /// Milliseconds; long.MaxValue means no limit and is passed unchanged to each time-limited
    /// router instead of being scaled.
    /// </summary>
    private long timeLimit = long.MaxValue;

    /// <summary>
    /// Turns off the base class's parallel-edge and self-loop routers and its labeling, and
    /// installs a component layout with no core layout. The label layouter stays unassigned until
    /// LabelLayouter is set.
    /// </summary>
    public OrthogonalStageLayout()
    {
        cachedGraph = null;
        layoutComponent = null;
        defaultEdgeDescriptor = new zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor();
        ParallelEdgeRouterEnabled = false;
        SelfLoopRouterEnabled = false;
        layoutComponent = new zaldaNia.Layout.ComponentLayout(null);
        ComponentLayout = layoutComponent;
        ComponentLayoutEnabled = true;
        if (labelsEnabled)
        {
            labelLayouter = new BendHandler();
        }

        LabelingEnabled = false;
    }

    public virtual long TimeLimit
    {
        get { return timeLimit; }
        set { timeLimit = value; }
    }

    /// <summary>
    /// The descriptor used for all edges that have no individual descriptor.
    /// </summary>
    public virtual zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor DefaultEdgeDescriptor
    {
        set { defaultEdgeDescriptor = value; }
    }

    public virtual PlanarizedEmbedding RoutingGraph
    {
        set { cachedGraph = value; }
    }

    public virtual bool EdgeStraighteningEnabled
    {
        get { return edgeStraighteningEnabled; }
        set { edgeStraighteningEnabled = value; }
    }

    public virtual EdgeContext LabelContext
    {
        set { labelContext = value; }
    }

    public virtual int GridSpacing
    {
        get { return gridSpacing; }
        // Also updates the component layout, so both use the same spacing.
        set
        {
            layoutComponent.GridSpacing = value;
            gridSpacing = value;
        }
    }

    public virtual bool ParallelEdgeMerging
    {
        get { return parallelEdgeMerging; }
        set { parallelEdgeMerging = value; }
    }

    public virtual bool IsSmoothing
    {
        get { return isSmoothing; }
        set { isSmoothing = value; }
    }

    /// <summary>
    /// A boolean value indicating whether edge labeling is enabled or not.
    /// </summary>
    public virtual bool LabelsEnabled
    {
        get { return labelsEnabled; }
        set { labelsEnabled = value; }
    }

    public virtual bool PostProcessingEnabled
    {
        get { return postProcessingEnabled; }
        set { postProcessingEnabled = value; }
    }

    public virtual IResettable PrimaryRouter
    {
        get { return primaryRouter; }
        set { primaryRouter = value; }
    }

    public virtual IOwnedItem SecondaryRouter
    {
        get { return secondaryRouter; }
        set { secondaryRouter = value; }
    }

    public virtual IPropertyHolder TertiaryRouter
    {
        get { return tertiaryRouter; }
        set { tertiaryRouter = value; }
    }

    public virtual IItemCollection Preprocessor
    {
        get { return preprocessor; }
        set { preprocessor = value; }
    }

    public virtual BendHandler LabelLayouter
    {
        get { return labelLayouter; }
        set { labelLayouter = value; }
    }

    /// <summary>
    /// True only when the tertiary router is a BoxAssignmentStage in mode 0. It is evaluated twice
    /// per run, once to build boxes and once to apply them, so the router must not change in
    /// between.
    /// </summary>
    private bool UsesBoxAssignment()
    {
        bool result = false;
        if (TertiaryRouter is BoxAssignmentStage && ((BoxAssignmentStage) TertiaryRouter).GetMode() == 0)
        {
            result = true;
        }

        return result;
    }

    protected virtual void CheckNodeSize(zaldaNia.Layout.LayoutGraph graph)
    {
    }

    /// <summary>
    /// Maps a shape-graph edge back to its input edge through the linked edge when the edge is
    /// flagged. The per-edge descriptor from the graph's data provider is preferred; the default is
    /// returned when there is no input edge, the edge has no graph, or no descriptor is stored.
    /// </summary>
    private zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor GetDescriptor(zaldaNia.Algorithms.Edge edge, OrthogonalShapeGraph shapeGraph)
    {
        PlanarizedEmbedding embedding = (PlanarizedEmbedding) shapeGraph.GetBaseGraph();
        zaldaNia.Algorithms.Edge original = embedding.IsEdgeFlagged(edge)
            ? embedding.GetOriginalEdge(embedding.GetLinkedEdge(edge))
            : embedding.GetOriginalEdge(edge);
        if (original != null && edge.Graph != null)
        {
            zaldaNia.Algorithms.IDataProvider provider =
                edge.Graph.GetDataProvider(zaldaNia.Layout.Orthogonal.OrthogonalLayout.EdgeLayoutDescriptorDpKey);
            if (provider != null && provider.Get(original) != null)
            {
                return (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor) provider.Get(original);
            }
        }

        return defaultEdgeDescriptor;
    }

    public override void ApplyLayoutCore(zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.AbortHandler handler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
        // Reference point for the elapsed time used in every budget below.
        long startTime = LangSupport.GetFixedTimeMillis();
        // With no edges and nothing hidden by the optional stages, the method only centers the
        // first node at the origin. Hidden elements force the full run even when the visible graph
        // has no edges.
        if (graph.EdgeCount == 0 && !HasHiddenElements())
        {
            graph.SetCenter(graph.GetNodeCursor().Node, 0.0D, 0.0D);
            return;
        }

        // Snapshot of the input edges taken before any stage changes the graph; used only for
        // label collection.
        zaldaNia.Algorithms.EdgeList allEdges = new zaldaNia.Algorithms.EdgeList(graph.GetEdgeCursor());
        OrthogonalShapeGraph shapeGraph = null;
        PlanarizedEmbedding embedding = reuseGraph ? cachedGraph : new PlanarizedEmbedding(graph);
        OrthogonalEdgeCosts costs = new OrthogonalEdgeCosts(graph, embedding);
        embedding.SetCostModel(costs);
        // Labels must be installed on the full graph. The stages are undone in the order cycles,
        // chains, tree, bundles; the labels are installed; then the stages are redone in the
        // reverse order.
        if (LabelsEnabled)
        {
            zaldaNia.Algorithms.IDataProvider ldp = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
            if (ldp != null)
            {
                if (portLayouter != null)
                {
                    portLayouter.RestoreAllNodes();
                }

                if (groupLayouter != null)
                {
                    groupLayouter.UnhideChains();
                }

                if (treeLayouter != null)
                {
                    treeLayouter.RestoreHiddenElements();
                }

                if (pathRefiner != null)
                {
                    pathRefiner.RestoreEdges(graph);
                }

                labelLayouter.Install(embedding, ldp, this.gridSpacing);

                if (pathRefiner != null)
                {
                    pathRefiner.Route(graph);
                }

                if (treeLayouter != null)
                {
                    treeLayouter.PrepareLayout(graph);
                }

                if (groupLayouter != null)
                {
                    groupLayouter.RestoreChainNodes();
                }

                if (portLayouter != null)
                {
                    portLayouter.HideOtherCycleNodes();
                }
            }
        }

        if (pathRefiner != null)
        {
            // From here on, the path refiner receives the embedding's notifications.
            embedding.AddListener(pathRefiner);
        }

        handler.Check();
        if (!reuseGraph)
        {
            // Bundled edges are restored only when the tree stage is not mirrored, and are routed
            // again after the tree test only in that case.
            if (treeLayouter != null)
            {
                bool subgraphBuilt = false;
                if (pathRefiner != null && !treeLayouter.IsMirrored)
                {
                    pathRefiner.RestoreEdges(graph);
                    subgraphBuilt = true;
                }

                // A tree-shaped graph is finished by the tree stage alone. Flagged edges are
                // removed and labels are finalised and uninstalled, then the method returns before
                // any router runs.
                if (treeLayouter.IsTreeShape(graph))
                {
                    treeLayouter.ResetGraph(graph);
                    embedding.RemoveFlaggedEdges();
                    if (LabelsEnabled)
                    {
                        labelLayouter.PostProcessLabels();
                        labelLayouter.ResetOrientation();
                        labelLayouter.Uninstall();
                    }

                    return;
                }

                if (subgraphBuilt)
                {
                    pathRefiner.Route(graph);
                }

                // Tree edges drop their edge-label flags when the tree stage is a TreeRouter.
                if (treeLayouter is TreeRouter && labelLayouter != null)
                {
                    labelLayouter.ClearEdgeLabelFlags(((TreeRouter) treeLayouter).GetTreeEdges());
                }
            }

            // Chains are ensured before cycles; at the end they are reset in the order chains,
            // tree, cycles.
            if (groupLayouter != null)
            {
                groupLayouter.EnsureChains(graph);
            }

            if (portLayouter != null)
            {
                portLayouter.EnsureCycles(graph);
            }
        }

        // Created on every run but used only when smoothing is on and the graph is not reused.
        OrthogonalSelfLoopRouter selfLoopRouter = new OrthogonalSelfLoopRouter();
        handler.Check();

        if (pathRefiner != null)
        {
            // Runs even when the graph is reused, unlike the other bundle steps before the shape
            // graph.
            pathRefiner.LayoutBundles(defaultEdgeDescriptor);
        }

        if (!reuseGraph)
        {
            if (isSmoothing)
            {
                selfLoopRouter.HideSelfLoops(graph);
            }

            primaryRouter.SetTarget(embedding);
            // The graph can have no edges here when only hidden elements triggered the run or when
            // hiding self-loops removed them all.
            if (graph.EdgeCount != 0)
            {
                if (primaryRouter is ITimeLimitedStep)
                {
                    // The primary router gets 30 percent of the total: a 10000 ms limit gives 3000
                    // ms.
                    long timeToFinish = timeLimit == long.MaxValue
                        ? long.MaxValue
                        : LangSupport.TruncateToLong(timeLimit * 0.3);
                    ((ITimeLimitedStep) this.primaryRouter).SetTimeLimit(timeToFinish);
                }

                primaryRouter.Start();
            }
        }

        handler.Check();

        // When the label layouter is an EdgeLabelCollector, labels are collected after the
        // preprocessor, and later flat-bend removal and intersection computation do not use the
        // bundles.
        bool collectsLabels = labelLayouter is EdgeLabelCollector;
        if (preprocessor != null)
        {
            preprocessor.SetCapacity(gridSpacing);
            preprocessor.AddItem(embedding);
            preprocessor.AddRange(pathRefiner);
            preprocessor.Clear();
            // The preprocessor's result replaces the embedding for the rest of the run, including
            // the face merges at the end.
            embedding = preprocessor.GetFirst();
            if (collectsLabels)
            {
                zaldaNia.Algorithms.IDataProvider ldp2 = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
                if (ldp2 != null)
                {
                    ((EdgeLabelCollector) labelLayouter).CollectLabels(labelContext, embedding, ldp2, allEdges);
                }
            }

            shapeGraph = new OrthogonalShapeGraph(embedding);
        }
        else
        {
            shapeGraph = new OrthogonalShapeGraph(embedding);
        }

        secondaryRouter.SetOwner(shapeGraph);

        zaldaNia.Algorithms.EdgeList edgeFlips = new zaldaNia.Algorithms.EdgeList();
        if (graph.EdgeCount != 0)
        {
            // An empty hashed map is registered under the fixed-edge key only around Detach.
            zaldaNia.Algorithms.IEdgeMap iSolved = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
            graph.AddDataProvider(FixedEdgeKeys.FixedEdgesKey, iSolved);
            if (secondaryRouter is ITimeLimitedStep)
            {
                long time = LangSupport.GetFixedTimeMillis();
                long elapsed = time - startTime;
                long remaining = timeLimit - elapsed;
                // The secondary router gets the larger of half the remaining time and 40 percent
                // of the total. With 10000 ms and 4000 ms elapsed, remaining is 6000, so it gets
                // max(3000, 4000) = 4000.
                long timeToFinish = timeLimit == long.MaxValue
                    ? long.MaxValue
                    : LangSupport.TruncateToLong(Math.Max(remaining * 0.5,
                        Math.Floor(timeLimit * 0.4)));
                ((ITimeLimitedStep) this.secondaryRouter).SetTimeLimit(timeToFinish);
            }

            secondaryRouter.Detach();
            graph.RemoveDataProvider(FixedEdgeKeys.FixedEdgesKey);
            bool isIntegratedTreeStyle = treeLayouter != null && treeLayouter.EdgesReversed &&
                                         treeLayouter.TreeStyle == zaldaNia.Layout.Orthogonal.TreeLayoutStyle.Integrated;
            if (ParallelEdgeMerging && !isIntegratedTreeStyle)
            {
                // Nodes from the tree items, cycle nodes and chain nodes are excluded, so no path
                // ending at them is joined.
                IObjectSet hFlips = new HashSet();
                if (treeLayouter != null)
                {
                    CollectionExtensions.TryAddRange<object>(hFlips, treeLayouter.LayoutItems);
                }

                if (portLayouter != null)
                {
                    CollectionExtensions.TryAddRange<object>(hFlips, portLayouter.GetCycleNodes());
                }

                if (groupLayouter != null)
                {
                    CollectionExtensions.TryAddRange<object>(hFlips, groupLayouter.GetChainNodes());
                }

                // The connecting edges are kept so their faces can be merged back after
                // coordinates exist.
                edgeFlips.Splice(MergeParallelPaths(shapeGraph, iSolved, hFlips));
            }
        }

        if (!reuseGraph)
        {
            // Stage layouts run on the finished shape graph in the order cycles, chains, tree,
            // bundles, and self-loops are reinserted last.
            if (portLayouter != null)
            {
                portLayouter.ApplyRouting(shapeGraph, embedding);
            }

            if (groupLayouter != null)
            {
                groupLayouter.ApplyChainLayout(shapeGraph, embedding);
            }

            if (treeLayouter != null)
            {
                treeLayouter.ApplyLayout(graph, shapeGraph, embedding);
            }

            if (pathRefiner != null)
            {
                pathRefiner.PrepareBundles(graph, shapeGraph, embedding, labelLayouter, edgeStraighteningEnabled);
            }

            if (isSmoothing)
            {
                selfLoopRouter.SetAngleData(shapeGraph);
                selfLoopRouter.ReinsertSelfLoops();
            }
        }

        if (edgeStraighteningEnabled)
        {
            AdjustSingleSegmentEdges(graph, shapeGraph);
        }

        handler.Check();

        // Boxes are only built, and later applied, when box assignment is in use.
        NodeBoundsBuilder config = new NodeBoundsBuilder();

        if (UsesBoxAssignment())
        {
            config.BuildBoxes(graph, this.gridSpacing);
        }

        foreach (zaldaNia.Algorithms.Edge edge in shapeGraph.GetGraph().GetEdgeArray())
        {
            // Each edge not inserted by the shape graph is split before descriptors and length
            // tags are computed.
            if (!shapeGraph.IsInserted(edge))
            {
                shapeGraph.SplitShapeEdge(edge);
            }
        }

        zaldaNia.Layout.LayoutGraph graph2 = (zaldaNia.Layout.LayoutGraph)shapeGraph.GetGraph();

        // Each original edge gets its own descriptor copy, keyed by shape-graph edge, for the
        // label code and the length pass below.
        zaldaNia.Algorithms.IEdgeMap descriptors = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        {
            zaldaNia.Algorithms.IEdgeCursor ec4 = graph2.GetEdgeCursor();
            while (ec4.Ok)
            {
                zaldaNia.Algorithms.Edge edge = ec4.Edge;
                if (!shapeGraph.IsInserted(edge))
                {
                    zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor descriptor =
                        GetDescriptor(edge, shapeGraph);
                    if (descriptor != null)
                    {
                        descriptors.Set(edge, descriptor.CreateCopy());
                    }
                }

                ec4.Next();
            }
        }

        if (LabelsEnabled)
        {
            if (pathRefiner != null)
            {
                // Labels held by the bundle stage are handed over before the descriptors and edge
                // info are given to the label layouter.
                pathRefiner.TransferLabels(labelLayouter);
            }

            labelLayouter.SetEdgeLayoutDescriptors(descriptors);
            labelLayouter.SetEdgeInfo(shapeGraph);
            labelLayouter.CommitEdgeLabels();
        }

        zaldaNia.Algorithms.IEdgeCursor ec = graph2.GetEdgeCursor();
        while (ec.Ok)
        {
            zaldaNia.Algorithms.Edge edge = ec.Edge;
            if (!shapeGraph.IsInserted(edge))
            {
                zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor descriptor =
                    (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor) descriptors.Get(edge);
                if (descriptor != null)
                {
                    // Extent of convex neighbours at bend ends, added to each minimum length
                    // before converting to grid units.
                    int length =
                        ComputeAdjacentExtent(edge, graph2, shapeGraph);
                    // Example: extent 20, minimum segment length 10, grid 10 gives ceil(30 / 10) =
                    // 3 grid units.
                    int mlCandidate =
                        LangSupport.TruncateToInt(Math.Ceiling((length + descriptor.MinimumSegmentLength) /
                                           (gridSpacing)));
                    int mfsCandidate =
                        LangSupport.TruncateToInt(Math.Ceiling((length + descriptor.MinimumFirstSegmentLength) /
                                           (gridSpacing)));
                    int mlsCandidate =
                        LangSupport.TruncateToInt(Math.Ceiling((length + descriptor.MinimumLastSegmentLength) /
                                           (gridSpacing)));
                    int mfls = Math.Max(mfsCandidate, mlsCandidate);
                    // The existing tag is a lower bound, so this pass only lengthens edges.
                    int ml = Math.Max(mlCandidate, shapeGraph.GetEdgeTag(edge));

                    bool source = IsFixedEndpoint(edge.Source, shapeGraph);
                    bool target = IsFixedEndpoint(edge.Target, shapeGraph);

                    // Only the first matching branch applies. Example: first 3, last 5, ml 2 gives
                    // 5 when both ends are fixed, 3 when only the source is fixed and 5 when only
                    // the target is fixed.
                    if (source && target && ml < mfls)
                        ml = mfls;
                    else if (source && ml < mfsCandidate)
                        ml = mfsCandidate;
                    else if (target && ml < mlsCandidate)
                        ml = mlsCandidate;

                    // Written to the edge and its dual, so either direction reads the same
                    // minimum.
                    shapeGraph.SetEdgeTag(edge, ml);
                    shapeGraph.SetEdgeTag(shapeGraph.GetDualEdge(edge), ml);
                }
            }

            ec.Next();
        }

        handler.Check();

        zaldaNia.Layout.LayoutGraphUtilities.ResetPaths(graph, true);
        if (tertiaryRouter is ITimeLimitedStep)
        {
            long time = LangSupport.GetFixedTimeMillis();
            long elapsed = time - startTime;
            long remaining = timeLimit - elapsed;
            // The tertiary router gets the larger of the remaining time and 30 percent of the
            // total. With 10000 ms and 9000 ms elapsed, remaining is 1000, so it gets 3000.
            long timeToFinish = timeLimit == long.MaxValue
                ? long.MaxValue
                : LangSupport.TruncateToLong(Math.Max(remaining, Math.Floor(timeLimit * 0.3)));
            ((ITimeLimitedStep) this.tertiaryRouter).SetTimeLimit(timeToFinish);
        }

        // Count, owner and then Reset, in that order, after tags and labels are in place.
        tertiaryRouter.SetCount(this.gridSpacing);
        tertiaryRouter.SetOwner(shapeGraph);
        tertiaryRouter.Reset();
        if (LabelsEnabled)
        {
            this.labelLayouter.ArrangeNodeLabels(config);
            // The label layouter is passed to flat-bend removal only when labels were not
            // collected and bundled edges exist.
            if (!collectsLabels && pathRefiner != null && !pathRefiner.BundledEdges.IsEmpty())
            {
                shapeGraph.RemoveFlatBends(this.labelLayouter);
            }
            else
            {
                shapeGraph.RemoveFlatBends(null);
            }
        }

        if (!collectsLabels && pathRefiner != null)
        {
            long remaining = timeLimit - (LangSupport.GetFixedTimeMillis() - startTime);
            // Intersections are computed only when the run was not aborted and, with a finite
            // limit, time remains.
            if (!handler.Check())
            {
                if (timeLimit == long.MaxValue || remaining > 0)
                {
                    pathRefiner.ComputeIntersections(graph2);
                }
            }
        }

        {
            zaldaNia.Algorithms.IEdgeCursor ec2 = edgeFlips.Edges();
            while (ec2.Ok)
            {
                zaldaNia.Algorithms.Edge edgeFlip = ec2.Edge;
                // Undoes each face split made by ConnectPathPair for the temporary connecting
                // edges.
                embedding.MergeFacesAcrossEdge(edgeFlip);
                ec2.Next();
            }
        }
        if (preprocessor != null)
        {
            preprocessor.Trim();
        }
        if (reuseGraph)
        {
            // A reused graph skips the primary router, so its bends are removed here instead of
            // calling Finish.
            shapeGraph.RemoveBends();
        }

        if (!reuseGraph)
        {
            primaryRouter.Finish();
        }

        if (treeLayouter != null)
        {
            treeLayouter.PrepareEdges(graph, shapeGraph);
        }

        if (pathRefiner != null)
        {
            pathRefiner.ApplyOrthogonalLayout(graph, defaultEdgeDescriptor);
        }

        if (LabelsEnabled)
        {
            labelLayouter.PostProcessLabels();
            labelLayouter.ResetOrientation();
        }

        if (labelsEnabled)
        {
            labelLayouter.Uninstall();
        }

        // Disposed before the chain and tree stages reset on graph2, the shape graph's own graph
        // taken earlier.
        shapeGraph.Dispose();

        if (groupLayouter != null)
        {
            groupLayouter.Reset(graph2);
        }

        if (treeLayouter != null)
        {
            treeLayouter.ResetGraph(graph2);
        }

        if (portLayouter != null)
        {
            portLayouter.Reset();
        }

        if (UsesBoxAssignment())
        {
            config.ApplyBoxes();
        }
    }

    /// <summary>
    /// Only edges with a single-symbol shape, not inserted and joining two non-bend nodes, are
    /// considered. At each end, neighbours sharing the edge's angle slot are counted before and
    /// after it. An imbalance at either end replaces the straight shape with three symbols: the
    /// original, a rotated one, then the original again.
    /// </summary>
    private void AdjustSingleSegmentEdges(zaldaNia.Layout.LayoutGraph graph, OrthogonalShapeGraph shapeGraph)
    {
        zaldaNia.Algorithms.IEdgeCursor ec2 = graph.GetEdgeCursor();
        while (ec2.Ok)
        {
            zaldaNia.Algorithms.Edge edge = ec2.Edge;
            string config = shapeGraph.GetEdgeShape(edge);
            if (!shapeGraph.IsInserted(edge) && config.Length == 1 && !shapeGraph.IsBend(edge.Source) &&
                !shapeGraph.IsBend(edge.Target))
            {
                zaldaNia.Algorithms.Edge counterPart = shapeGraph.GetDualEdge(edge);
                int out1 = CountSidesAfter(edge, shapeGraph);
                int in1 = CountSidesBefore(edge, shapeGraph);
                int out2 = CountSidesAfter(counterPart, shapeGraph);
                int in2 = CountSidesBefore(counterPart, shapeGraph);
                // Imbalance at the source end; db is the same for the target end, taken through
                // the dual edge.
                int da = out1 - in1;
                int db = out2 - in2;
                if (da != 0 || db != 0)
                {
                    OrthogonalDirection firstDirection = OrthogonalDirection.FromSymbol(config[0]);
                    // Example: da = -2 rotates clockwise; da = 0 and db = -1 also rotate
                    // clockwise; da = 1 rotates counterclockwise.
                    OrthogonalDirection secondDirection = da < 0 || (da == 0 && db < 0)
                        ? firstDirection.RotateClockwise()
                        : firstDirection.RotateCounterclockwise();
                    string bendConfig = firstDirection.ToString() + secondDirection + firstDirection;
                    shapeGraph.SetEdgeShape(edge, bendConfig);
                    shapeGraph.ReverseEdgeShape(edge);
                }
            }

            ec2.Next();
        }
    }

    /// <summary>
    /// Walks backwards around the source, starting with the edge itself, while the edge angle is 0.
    /// The edge is counted when its own angle is 0, a source with one out-edge returns 0, and the
    /// walk ends only at an edge with non-zero angle.
    /// </summary>
    private static int CountSidesBefore(zaldaNia.Algorithms.Edge edge, OrthogonalShapeGraph shapeGraph)
    {
        if (edge.Source.OutDegree == 1)
        {
            return 0;
        }

        PlanarEmbedding subgraphFinder = shapeGraph.GetBaseGraph();
        int access = 0;
        zaldaNia.Algorithms.Edge current = edge;
        while (shapeGraph.GetEdgeAngle(current) == 0)
        {
            ++access;
            current = subgraphFinder.GetPrevEdgeAroundNode(current);
        }

        return access;
    }

    /// <summary>
    /// Like CountSidesBefore but walks forwards and starts at the next edge, so the edge itself is
    /// never counted. Example: next edges with angles 0, 0, 1 give 2.
    /// </summary>
    private static int CountSidesAfter(zaldaNia.Algorithms.Edge edge, OrthogonalShapeGraph shapeGraph)
    {
        if (edge.Source.OutDegree == 1)
        {
            return 0;
        }

        PlanarEmbedding subgraphFinder = shapeGraph.GetBaseGraph();
        int access = 0;
        zaldaNia.Algorithms.Edge current = subgraphFinder.GetNextEdgeAroundNode(edge);
        while (shapeGraph.GetEdgeAngle(current) == 0)
        {
            ++access;
            current = subgraphFinder.GetNextEdgeAroundNode(current);
        }

        return access;
    }

    /// <summary>
    /// True when any optional stage holds a non-empty set of cycle groups, hidden elements or
    /// chains; the early exit in ApplyLayoutCore relies on this.
    /// </summary>
    private bool HasHiddenElements()
    {
        if (portLayouter != null && portLayouter.GetCycleGroups() != null &&
            !CollectionExtensions.IsEmptyCollection<object>(portLayouter.GetCycleGroups()))
        {
            return true;
        }

        if (treeLayouter != null && treeLayouter.GetHiddenElements() != null &&
            !CollectionExtensions.IsEmptyCollection<object>(treeLayouter.GetHiddenElements()))
        {
            return true;
        }

        if (groupLayouter != null && groupLayouter.GetChains() != null &&
            !CollectionExtensions.IsEmptyCollection<object>(groupLayouter.GetChains()))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// For each convex node of degree at least 4, out-edges are grouped by angle change. Each group
    /// without fixed edges has its bends spread, then all groups of that node are joined end to end
    /// and neighbouring paths are connected. Returns every connecting edge created.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList MergeParallelPaths(OrthogonalShapeGraph shapeGraph,
        zaldaNia.Algorithms.IDataProvider fixedEdges, IObjectSet excludedNodes)
    {
        zaldaNia.Algorithms.YList edgeLists = new zaldaNia.Algorithms.YList();
        zaldaNia.Algorithms.EdgeList answer;
        zaldaNia.Algorithms.INodeCursor nc = shapeGraph.GetGraph().GetNodeCursor();
        while (nc.Ok)
        {
            zaldaNia.Algorithms.Node node = nc.Node;
            if (shapeGraph.IsConvex(node) && node.Degree >= 4)
            {
                edgeLists.Add(GroupOutEdges(node, shapeGraph));
            }

            nc.Next();
        }

        answer = new zaldaNia.Algorithms.EdgeList();
        zaldaNia.Algorithms.ICursor ic = edgeLists.Cursor();
        while (ic.Ok)
        {
            zaldaNia.Algorithms.EdgeList[] el = (zaldaNia.Algorithms.EdgeList[]) ic.Current;
            zaldaNia.Algorithms.EdgeList hFlipCounterparts = new zaldaNia.Algorithms.EdgeList();
            for (int i = 0; i < el.Length; ++i)
            {
                // Groups containing a fixed edge keep their shapes but still take part in
                // connecting.
                if (!AnyFixed(el[i], fixedEdges))
                {
                    SpreadEdgeBends(el[i], shapeGraph);
                }

                hFlipCounterparts.Splice(el[i]);
            }

            zaldaNia.Algorithms.EdgeList flips = ConnectPaths(hFlipCounterparts, shapeGraph, excludedNodes);
            answer.Splice(flips);
            ic.Next();
        }

        return answer;
    }

    /// <summary>
    /// True as soon as one edge is marked in the map; an empty list gives false.
    /// </summary>
    private static bool AnyFixed(zaldaNia.Algorithms.EdgeList edges, zaldaNia.Algorithms.IDataProvider fixedEdges)
    {
        zaldaNia.Algorithms.IEdgeCursor ic = edges.Edges();
        while (ic.Ok)
        {
            if (fixedEdges.GetBool(ic.Edge))
            {
                return true;
            }

            ic.Next();
        }

        return false;
    }

    /// <summary>
    /// Neighbouring paths are tested in list order and the last is tested with the first. With
    /// three edges, the pairs are (1,2), (2,3) and (3,1); fewer than two edges give an empty list.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList ConnectPaths(zaldaNia.Algorithms.EdgeList edges, OrthogonalShapeGraph shapeGraph,
        IObjectSet excludedNodes)
    {
        zaldaNia.Algorithms.EdgeList answer = new zaldaNia.Algorithms.EdgeList();
        if (edges.Count < 2)
        {
            return answer;
        }

        OrthogonalStageLayout.EdgePath f1 = null;
        OrthogonalStageLayout.EdgePath f0 = null;

        zaldaNia.Algorithms.IEdgeCursor ec = edges.Edges();
        while (ec.Ok)
        {
            OrthogonalStageLayout.EdgePath f2 = new OrthogonalStageLayout.EdgePath(ec.Edge, shapeGraph);
            if (f1 == null)
            {
                f0 = f2;
            }
            else
            {
                if (CanConnect(f1, f2, shapeGraph, excludedNodes))
                {
                    answer.Add(ConnectPathPair(f1, f2, shapeGraph));
                }
            }

            f1 = f2;
            ec.Next();
        }

        // With exactly two paths, this wrap-around test checks the pair in the opposite order.
        if (CanConnect(f1, f0, shapeGraph, excludedNodes))
        {
            answer.Add(ConnectPathPair(f1, f0, shapeGraph));
        }

        return answer;
    }

    /// <summary>
    /// Both paths must be simple, end on the same side and not end at excluded nodes, and the
    /// second path's first edge must have angle at most 1.
    /// </summary>
    private static bool CanConnect(OrthogonalStageLayout.EdgePath first, OrthogonalStageLayout.EdgePath second,
        OrthogonalShapeGraph shapeGraph, IObjectSet excludedNodes)
    {
        return first.IsSimple && second.IsSimple && shapeGraph.GetEdgeAngle(second.SourceEdge) <= 1 &&
               second.EndSide.IsSameDirection(first.EndSide) && !excludedNodes.Contains(first.endNode) &&
               !excludedNodes.Contains(second.endNode);
    }

    /// <summary>
    /// Creates an edge from the second path's end node to the first's and inserts it into the face
    /// of the second path's source edge. It gets a one-symbol shape chosen by the shared end side,
    /// and angles are recomputed at both end nodes because their edge sets changed.
    /// </summary>
    private static zaldaNia.Algorithms.Edge ConnectPathPair(OrthogonalStageLayout.EdgePath first, OrthogonalStageLayout.EdgePath second,
        OrthogonalShapeGraph shapeGraph)
    {
        zaldaNia.Algorithms.Edge answer = shapeGraph.GetGraph().CreateEdge(second.EndNode, first.EndNode);
        PlanarizedEmbedding subgraphFinder = (PlanarizedEmbedding) shapeGraph.GetBaseGraph();
        subgraphFinder.SplitFace(subgraphFinder.GetFace(second.SourceEdge), answer);

        OrthogonalDirection turn = second.EndSide;
        if (OrthogonalDirection.Up.IsSameDirection(turn))
        {
            shapeGraph.SetEdgeShape(answer, "<");
        }
        else if (OrthogonalDirection.Down.IsSameDirection(turn))
        {
            shapeGraph.SetEdgeShape(answer, ">");
        }
        else if (OrthogonalDirection.Right.IsSameDirection(turn))
        {
            shapeGraph.SetEdgeShape(answer, "^");
        }
        else if (OrthogonalDirection.Left.IsSameDirection(turn))
        {
            shapeGraph.SetEdgeShape(answer, "_");
        }

        shapeGraph.ReverseEdgeShape(answer);

        shapeGraph.AssignAngles(answer.Source);
        shapeGraph.AssignAngles(answer.Target);
        return answer;
    }

    /// <summary>
    /// Needs at least three edges, each with a convex degree-2 target and a shape of at most two
    /// symbols; otherwise nothing changes. Each edge then gets a shape from its offset to the
    /// middle.
    /// </summary>
    private void SpreadEdgeBends(zaldaNia.Algorithms.EdgeList edges, OrthogonalShapeGraph shapeGraph)
    {
        if (edges.Count < 3)
        {
            return;
        }

        bool valid = true;

        zaldaNia.Algorithms.IEdgeCursor ic = edges.Edges();
        while (ic.Ok)
        {
            zaldaNia.Algorithms.Edge hFlip = ic.Edge;
            if (!shapeGraph.IsConvex(hFlip.Target) || shapeGraph.GetEdgeShape(hFlip).Length > 2 ||
                hFlip.Target.Degree != 2)
            {
                valid = false;
                break;
            }

            ic.Next();
        }

        if (valid)
        {
            int length = edges.Count;
            int counter = 0;
            // Example: 5 edges give offsets -2, -1, 0, 1, 2; 4 edges give -2, -1, 0, 1, so only
            // the offset-0 edge stays straight.
            int middle = length / 2;
            zaldaNia.Algorithms.IEdgeCursor ic2 = edges.Edges();
            while (ic2.Ok)
            {
                zaldaNia.Algorithms.Edge hFlip = ic2.Edge;
                string config = ComputeShape(hFlip, counter - middle, shapeGraph);
                shapeGraph.SetEdgeShape(hFlip, config);
                shapeGraph.ReverseEdgeShape(hFlip);
                ic2.Next();
                counter++;
            }
        }
    }

    /// <summary>
    /// Tests whether the node is convex or already handled by the primary router.
    /// </summary>
    private bool IsFixedEndpoint(zaldaNia.Algorithms.Node node, OrthogonalShapeGraph shapeGraph)
    {
        if (shapeGraph.IsConvex(node))
        {
            return true;
        }

        // A non-convex node counts as fixed only when the primary router is an
        // OrthogonalEdgeSplitter that has finished the node.
        return PrimaryRouter is OrthogonalEdgeSplitter &&
               ((OrthogonalEdgeSplitter) PrimaryRouter).EdgeLayout().IsNodeDone(node);
    }

    /// <summary>
    /// Computes the sum of half widths and half heights of convex nodes adjacent to the
    /// bend nodes at the ends of the given edge.
    /// </summary>
    private int ComputeAdjacentExtent(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.LayoutGraph graph, OrthogonalShapeGraph shapeGraph)
    {
        int answer = 0;
        if (shapeGraph.IsBend(edge.Source))
        {
            zaldaNia.Algorithms.IEdgeCursor ec = edge.Source.GetOutEdgeCursor(null);
            while (ec.Ok)
            {
                zaldaNia.Algorithms.Edge e = ec.Edge;
                zaldaNia.Algorithms.Node node = e.Target;
                if (e != edge && shapeGraph.IsConvex(node))
                {
                    OrthogonalDirection turn =
                        shapeGraph.GetEdgeDirectionSymbol(e);
                    bool side = OrthogonalDirection.Up.IsSameDirection(turn) ||
                                OrthogonalDirection.Down.IsSameDirection(turn);
                    // Example: a convex neighbour of width 30 adds 15; for a height of 25, the
                    // cast truncates 12.5 to 12.
                    answer = (int) (answer + (side ? graph.GetWidth(node) * 0.5 : graph.GetHeight(node) * 0.5));
                }

                ec.Next();
            }
        }

        if (shapeGraph.IsBend(edge.Target))
        {
            zaldaNia.Algorithms.IEdgeCursor ec = edge.Target.GetInEdgeCursor(null);
            while (ec.Ok)
            {
                zaldaNia.Algorithms.Edge e = ec.Edge;
                zaldaNia.Algorithms.Node node = e.Source;
                if (e != edge && shapeGraph.IsConvex(node))
                {
                    OrthogonalDirection turn =
                        shapeGraph.GetEdgeDirectionSymbol(e);
                    bool side = OrthogonalDirection.Up.IsSameDirection(turn) ||
                                OrthogonalDirection.Down.IsSameDirection(turn);
                    answer = (int) (answer + (side ? graph.GetWidth(node) * 0.5 : graph.GetHeight(node) * 0.5));
                }

                ec.Next();
            }
        }

        return answer;
    }

    public virtual TreeLayoutBase TreeLayouter
    {
        get { return treeLayouter; }
        set { treeLayouter = value; }
    }

    public virtual ChainContractor GroupLayouter
    {
        get { return groupLayouter; }
        set { groupLayouter = value; }
    }

    public virtual CycleLayoutStage PortLayouter
    {
        get { return portLayouter; }
        set { portLayouter = value; }
    }

    public virtual OrthogonalParallelEdgeRouter PathRefiner
    {
        get { return pathRefiner; }
        set { pathRefiner = value; }
    }

    /// <summary>
    /// Computes a new shape for the given edge whose second segment turns towards or away
    /// from the middle depending on the sign of the given offset.
    /// </summary>
    private static string ComputeShape(zaldaNia.Algorithms.Edge edge, int offset, OrthogonalShapeGraph shapeGraph)
    {
        // Only the first symbol is kept; offset 0 returns it alone, and otherwise one symbol
        // chosen by the first symbol and the offset's sign is appended.
        string answer = LangSupport.SubstringBetween(shapeGraph.GetEdgeShape(edge), 0, 1);
        if (offset == 0)
        {
            return answer;
        }

        if ("<".Equals(answer))
        {
            return answer + (offset < 0 ? "_" : "^");
        }

        if (">".Equals(answer))
        {
            return answer + (offset < 0 ? "^" : "_");
        }

        if ("^".Equals(answer))
        {
            return answer + (offset < 0 ? "<" : ">");
        }

        // Any first symbol other than the three tested above takes this branch.
        return answer + (offset < 0 ? ">" : "<");
    }

    /// <summary>
    /// Splits the node's out-edges into at most four lists, cycling from the first bent edge and
    /// starting a new list at each later edge with non-zero angle.
    /// </summary>
    private static zaldaNia.Algorithms.EdgeList[] GroupOutEdges(zaldaNia.Algorithms.Node node, OrthogonalShapeGraph shapeGraph)
    {
        zaldaNia.Algorithms.EdgeList[] answer = new zaldaNia.Algorithms.EdgeList[4];
        for (int i = 0; i < answer.Length; ++i)
        {
            answer[i] = new zaldaNia.Algorithms.EdgeList();
        }

        int counter = 0;
        zaldaNia.Algorithms.Edge outFlip = FindFirstBentEdge(node, shapeGraph);
        zaldaNia.Algorithms.IEdgeCursor ic2 = node.GetOutEdgeCursor(outFlip);
        for (int i = 0; i < node.OutDegree; ++i)
        {
            zaldaNia.Algorithms.Edge e2 = ic2.Edge;
            // Example: angles 1, 0, 0, 1, 1 in cycle order give lists [e0, e1, e2], [e3], [e4].
            if (i > 0 && shapeGraph.GetEdgeAngle(e2) != 0)
            {
                counter++;
            }

            answer[counter].Add(e2);
            ic2.CyclicNext();
        }

        return answer;
    }

    /// <summary>
    /// Returns the first out-edge in cursor order with a positive angle, or null when there is
    /// none.
    /// </summary>
    private static zaldaNia.Algorithms.Edge FindFirstBentEdge(zaldaNia.Algorithms.Node node, OrthogonalShapeGraph shapeGraph)
    {
        zaldaNia.Algorithms.IEdgeCursor ic = node.GetOutEdgeCursor(null);
        while (ic.Ok)
        {
            zaldaNia.Algorithms.Edge flip = ic.Edge;
            if (shapeGraph.GetEdgeAngle(flip) > 0)
            {
                return flip;
            }

            ic.Next();
        }

        return null;
    }
}
