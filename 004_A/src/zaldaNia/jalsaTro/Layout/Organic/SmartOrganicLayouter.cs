/*
 * Configures and runs an organic (force-directed) layout on a LayoutGraph, limiting it to a scope
 * of nodes and honouring per-group modes that freeze a group's contents or its bounds. DoLayout
 * registers temporary data providers, lets the base multi-stage pipeline run, then removes them
 * and shifts the whole drawing so that one out-of-scope node keeps its position. The settings held
 * here are turned into engine, initial-layouter and core-layouter parameters, with most time and
 * iteration budgets scaled by QualityTimeRatio. PrepareGroupNodeModes sets groupNodeMode, which
 * IsFixedContentsGroup, IsFixedBoundsGroup, NeedsOverlapRemoval and CreateEngine read, until
 * CleanupGroupNodeModes resets it. The nested classes are small data providers and group-bounds
 * calculators used by these steps.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace zaldaNia.jalsaTro.Layout.Organic
{
public partial class SmartOrganicLayouter : MultiStageLayouter
{
    /// <summary>
    /// Internal group-node modes held in groupNodeMode; PrepareGroupNodeModes picks one per layout
    /// run and CleanupGroupNodeModes sets it back to GroupModeNormal.
    /// </summary>
    private const short GroupModeNormal = 1;
    private const short GroupModeFixContents = 2;
    private const short GroupModeFixBounds = 3;

    /// <summary>
    /// Set by StartTimer and compared against maximumDuration by IsTimeExceeded, so StartTimer must
    /// run first.
    /// </summary>
    private long startTime;
    private Scope scope;
    private double preferredMinimalNodeDistance;
    private bool nodeOverlapsAllowed;
    private bool deterministic;
    private double minimalNodeDistance;
    private bool clusterAsGroupNodeAllowed;
    private IGroupBoundsCalculator groupBoundsCalculator;
    private OutputRestriction outputRestriction;
    private bool nodeEdgeOverlapAvoided;
    private bool autoClusteringEnabled;
    private double nodeScaleFactor;
    private bool smartComponentLayout;
    private bool considerNodeLabels;
    /// <summary>
    /// Original sizes of nodes enlarged by EnlargeNodesByLabels; only non-group nodes get an entry,
    /// and RestoreNodeSizes disposes the map.
    /// </summary>
    private INodeMap originalNodeSizes;

    /// <summary>
    /// The gravity factor in the range [0, 1] that is used when it is not derived from the compactness.
    /// </summary>
    public virtual double GravityFactor
    {
        get
        {
            return gravityFactor;
        }
        set
        {
            // Both bounds are inclusive, so 0 and 1 are accepted.
            if ((value < 0) || (value > 1))
            {
                throw new ArgumentException(value + " not in [0,1]");
            }
            gravityFactor = value;
        }
    }

    /// <summary>
    /// Whether the gravity factor is derived from the compactness.
    /// </summary>
    public virtual bool AutomaticGravityFactor
    {
        get
        {
            return automaticGravityFactor;
        }
        set
        {
            automaticGravityFactor = value;
        }
    }

    public virtual bool SmartComponentLayout
    {
        get
        {
            return smartComponentLayout;
        }
        set
        {
            smartComponentLayout = value;
        }
    }

    public virtual double ClusteringQuality
    {
        get
        {
            return clusteringQuality;
        }
        set
        {
            // Inclusive range check; 0 and 1 are both valid.
            if (value < 0 || value > 1)
            {
                throw new ArgumentException("Quality must be within [0,1]");
            }
            clusteringQuality = value;
        }
    }

    /// <summary>
    /// If enabled, node labels are taken into account during layout.
    /// </summary>
    public virtual bool ConsiderNodeLabels
    {
        get
        {
            return considerNodeLabels;
        }
        set
        {
            considerNodeLabels = value;
        }
    }

    /// <summary>
    /// Share of the time budget and iteration effort spent on quality; several derived values scale
    /// with it, e.g. the default 0.6 gives the engine and core layouter 30000 * 0.6 * 0.8 = 14400
    /// ms.
    /// </summary>
    private double qualityTimeRatio = 0.6;
    /// <summary>
    /// Overall time limit in milliseconds, used by IsTimeExceeded and, scaled down, by the engine
    /// and core layouter.
    /// </summary>
    private long maximumDuration = 30000L;
    private double compactness = 0.5;
    private double gravityFactor = 0.4;
    private double preferredEdgeLength = 40;
    /// <summary>
    /// Starts as normal; PrepareGroupNodeModes may switch it to fix-bounds or fix-contents for one
    /// run.
    /// </summary>
    private short groupNodeMode = GroupModeNormal;
    private double clusteringQuality = 0.5;
    private bool automaticGravityFactor = true;

    /// <summary>
    /// Creates a new SmartOrganicLayouter instance with default settings.
    /// </summary>
    public SmartOrganicLayouter()
    {
        // Field initializers run before this body, so this copies the default edge length of 40.
        preferredMinimalNodeDistance = preferredEdgeLength;
        groupBoundsCalculator = new InsetsGroupBoundsCalculator();
        outputRestriction = OutputRestriction.None;
        // The cast needs the base ComponentStage to be a ComponentLayouter; otherwise it throws
        // InvalidCastException.
        OrientationStageEnabled = false;
        ((ComponentLayouter) ComponentStage).Style = ComponentArrangementStyles.None;
    }

    public virtual IGroupBoundsCalculator GroupBoundsCalculator
    {
        get
        {
            return groupBoundsCalculator;
        }
        set
        {
            // A null calculator is rejected because ConfigureCoreLayouter wraps it and calls it
            // without any null check.
            if (value == null)
            {
                throw new System.ArgumentNullException();
            }
            groupBoundsCalculator = value;
        }
    }

    public virtual bool AutoClusteringEnabled
    {
        get
        {
            return autoClusteringEnabled;
        }
        set
        {
            autoClusteringEnabled = value;
        }
    }

    public virtual bool NodeEdgeOverlapAvoided
    {
        get
        {
            return nodeEdgeOverlapAvoided;
        }
        set
        {
            nodeEdgeOverlapAvoided = value;
        }
    }

    /// <summary>
    /// Lays out the graph and afterwards moves it so that the first node outside the scope keeps its center.
    /// </summary>
    public override void DoLayout(LayoutGraph graph)
    {
        // Both maps are filled by DetermineScope, owned by this method, and disposed in the
        // finally block.
        IEdgeMap scopeEdges = graph.CreateEdgeMap();
        INodeMap scopeNodes = graph.CreateNodeMap();
        DetermineScope(graph, scopeEdges, scopeNodes, (int) Scope);
        Node anchor = null;
        YPoint anchorCenter = null;
        // Remembers the first node outside the scope and its centre, so the finished drawing can
        // be moved back to that node; if every node is in scope, anchor stays null and nothing is
        // shifted.
        for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
        {
            Node node = nc.Node;
            if (!scopeNodes.GetBool(node))
            {
                anchor = node;
                anchorCenter = graph.GetCenter(node);
                break;
            }
        }
        NodeHider hider = null;
        // Hides nodes based on scopeNodes; the same flag is checked again in the finally block
        // before Restore.
        if (smartComponentLayout)
        {
            hider = new NodeHider(this, graph);
            hider.Hide(scopeNodes);
        }
        LabelLayoutTranslator labelStage = null;
        // Label-stage changes are only made, and later undone, when the stage is a
        // LabelLayoutTranslator.
        if (LabelStage is LabelLayoutTranslator)
        {
            labelStage = (LabelLayoutTranslator) LabelStage;
            ConfigureLabelStage(graph, labelStage);
        }
        IDataProvider addedEdgeScope = null;
        if (ParallelEdgeStageEnabled && ParallelEdgeStage is ParallelEdgeLayouter)
        {
            // Only registers the scope if the caller did not supply one; addedEdgeScope records
            // this so that only a provider added here is removed afterwards.
            if (graph.GetDataProvider(ParallelEdgeLayouter.ScopeDpKey) == null)
            {
                graph.AddDataProvider(ParallelEdgeLayouter.ScopeDpKey, scopeEdges);
                addedEdgeScope = scopeEdges;
            }
        }
        DataProviderAdapter fixedComponents = null;
        if (ComponentStageEnabled && ComponentStage is ComponentLayouter)
        {
            // Same pattern: a caller-supplied fixed-component provider is left alone, and only the
            // one added here is removed in finally.
            if (graph.GetDataProvider(ComponentLayouter.FixedComponentDpKey) == null)
            {
                fixedComponents = new FixedComponentProvider(scopeNodes);
                graph.AddDataProvider(ComponentLayouter.FixedComponentDpKey, fixedComponents);
            }
        }
        // Cleanup runs in finally, so providers, maps and hidden nodes are restored even when the
        // base layout throws.
        try
        {
            base.DoLayout(graph);
        }
        finally
        {
            if (labelStage != null)
            {
                RestoreLabelStage(graph, labelStage);
            }
            if (addedEdgeScope != null)
            {
                graph.RemoveDataProvider(ParallelEdgeLayouter.ScopeDpKey);
            }
            if (fixedComponents != null)
            {
                graph.RemoveDataProvider(ComponentLayouter.FixedComponentDpKey);
            }
            // The maps are disposed after the providers that wrap them are removed, so the graph
            // holds no provider backed by a disposed map.
            graph.DisposeEdgeMap(scopeEdges);
            graph.DisposeNodeMap(scopeNodes);
            if (smartComponentLayout)
            {
                // Restoring comes before the anchor shift, so the shift also covers nodes brought
                // back by the hider.
                hider.Restore();
            }
            if (anchor != null)
            {
                // Moves every node by the anchor's displacement; e.g. an anchor centred at (100,
                // 50) before and (130, 20) after gives dx = -30 and dy = 30.
                double dx = anchorCenter.X - graph.GetCenterX(anchor);
                double dy = anchorCenter.Y - graph.GetCenterY(anchor);
                if (dx != 0 || dy != 0)
                {
                    LayoutTool.MoveNodes(graph, graph.GetNodeCursor(), dx, dy);
                }
            }
        }
    }

    /// <summary>
    /// Checks whether the specified graph can be handled by this layouter.
    /// </summary>
    public override bool CanLayoutCore(LayoutGraph graph)
    {
        // Any non-null graph is accepted.
        return graph != null;
    }

    /// <summary>
    /// When labels are considered, grows each non-group node around its unchanged centre until it
    /// covers its own box and all its label boxes. Example: centre (50, 50), node box (30, 40, 40,
    /// 20), one label at (30, 60, 40, 10); the union is (30, 40, 40, 30), halfWidth = ceil(20 +
    /// 1e-05) = 21, halfHeight = ceil(20 + 1e-05) = 21, so the node becomes 42 x 42. The 1e-05
    /// makes whole-number extents round up by one unit. Must come before RestoreNodeSizes, which
    /// reads and disposes originalNodeSizes.
    /// </summary>
    private void EnlargeNodesByLabels(LayoutGraph graph)
    {
        if (considerNodeLabels)
        {
            GraphGrouping grouping = new GraphGrouping(graph);
            originalNodeSizes = graph.CreateNodeMap();
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                // Group nodes are skipped and get no entry in originalNodeSizes; RestoreNodeSizes
                // relies on this by checking for null.
                if (grouping.IsGroupNode(node))
                {
                    continue;
                }
                YRectangle box = graph.GetBoundingBox(node);
                INodeLabelLayout[] labels = graph.GetLabelLayouts(node);
                for (int i = 0; i < labels.Length; i++)
                {
                    box = Union(box, labels[i].BoundingBox);
                }
                originalNodeSizes.Set(node, graph.GetSize(node));
                YPoint center = graph.GetCenter(node);
                double halfWidth = Math.Ceiling(Math.Max(center.X - box.X, box.X + box.Width - center.X) + 1e-05);
                double halfHeight = Math.Ceiling(Math.Max(center.Y - box.Y, box.Y + box.Height - center.Y) + 1e-05);
                graph.SetSize(node, 2d * halfWidth, 2d * halfHeight);
                // SetSize does not keep the centre in place, so the centre saved before resizing
                // is set again.
                graph.SetCenter(node, center);
            }
            grouping.Dispose();
        }
    }

    /// <summary>
    /// Reverses EnlargeNodesByLabels: each recorded node gets its old size back around its current
    /// centre, so any movement during layout is kept.
    /// </summary>
    private void RestoreNodeSizes(LayoutGraph graph)
    {
        if (considerNodeLabels)
        {
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (originalNodeSizes.Get(node) != null)
                {
                    YPoint center = graph.GetCenter(node);
                    graph.SetSize(node, (YDimension) originalNodeSizes.Get(node));
                    graph.SetCenter(node, center);
                }
            }
            graph.DisposeNodeMap(originalNodeSizes);
        }
    }

    /// <summary>
    /// Smallest rectangle that holds both inputs; a null side returns the other, and two nulls give
    /// null.
    /// </summary>
    private YRectangle Union(YRectangle first, YRectangle second)
    {
        if (first == null)
        {
            return second;
        }
        if (second == null)
        {
            return first;
        }
        double minX = Math.Min(first.X, second.X);
        double maxX = Math.Max(first.X + first.Width, second.X + second.Width);
        double minY = Math.Min(first.Y, second.Y);
        double maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
        return new YRectangle(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Builds a node map that starts as a copy of subset and then marks every descendant of a
    /// fixed-contents group as outside the scope. The group node itself keeps its subset value.
    /// subset must not be null. Nodes already marked in handled (descendants of an earlier group)
    /// are not walked again, so nested fixed-contents groups are not processed twice.
    /// </summary>
    private IDataProvider CreateScopeMap(LayoutGraph graph, IDataProvider subset)
    {
        GraphGrouping grouping = new GraphGrouping(graph);
        INodeMap handled = Maps.CreateHashedNodeMap();
        INodeMap result = Maps.CreateHashedNodeMap();
        for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
        {
            Node node = nc.Node;
            result.SetBool(node, subset.GetBool(node));
        }
        IDataProvider groupModes = graph.GetDataProvider(GROUP_NODE_MODE_DATA);
        for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
        {
            Node node = nc.Node;
            if (grouping.IsGroupNode(node) && IsFixedContentsGroup(node, groupModes) && !handled.GetBool(node))
            {
                NodeList descendants = grouping.GetDescendants(node);
                for (INodeCursor dc = descendants.Nodes(); dc.Ok; dc.Next())
                {
                    Node descendant = dc.Node;
                    result.SetBool(descendant, false);
                    handled.SetBool(descendant, true);
                }
            }
        }
        grouping.Dispose();
        return result;
    }

    /// <summary>
    /// When the whole run is in fix-contents mode this returns true for any node, group or not;
    /// otherwise it reads the per-node mode, and a missing provider means not fixed.
    /// </summary>
    internal bool IsFixedContentsGroup(Node node, IDataProvider groupModes)
    {
        if (groupNodeMode != GroupModeFixContents)
        {
            if (groupModes == null)
            {
                return false;
            }
            // The operands are typed object, so == compares references; providers have to return
            // the static GROUP_NODE_MODE_* fields for this to match, and a string built at runtime
            // with the same text would not.
            return groupModes.Get(node) == GROUP_NODE_MODE_FIX_CONTENTS;
        }
        return true;
    }

    internal bool IsFixedBoundsGroup(Node node, IDataProvider groupModes, LayoutGraph graph)
    {
        // In fix-bounds mode the provider registered by PrepareGroupNodeModes decides; without
        // that provider every node counts as fixed-bounds.
        if (groupNodeMode == GroupModeFixBounds)
        {
            IDataProvider fixedGroups = graph.GetDataProvider(FixedGroupBoundsForce.FixedGroupsDpKey);
            if (fixedGroups == null)
            {
                return true;
            }
            return fixedGroups.GetBool(node);
        }
        if (groupModes == null)
        {
            return false;
        }
        return groupModes.Get(node) == GROUP_NODE_MODE_FIX_BOUNDS;
    }

    /// <summary>
    /// Removes the provider PrepareGroupNodeModes registered for the current mode and resets the
    /// mode to normal, so it has to run before groupNodeMode is changed again.
    /// </summary>
    private void CleanupGroupNodeModes(LayoutGraph graph)
    {
        switch (groupNodeMode)
        {
            case GroupModeFixContents:
                graph.RemoveDataProvider(CoreOrganicLayouter.FixedGroupContentsDpKey);
                break;
            case GroupModeFixBounds:
                graph.RemoveDataProvider(FixedGroupBoundsForce.FixedGroupsDpKey);
                break;
            case GroupModeNormal:
                break;
        }
        groupNodeMode = GroupModeNormal;
    }

    /// <summary>
    /// Counts group nodes by their requested mode and chooses one mode for the whole run: any
    /// fix-bounds group wins over fix-contents groups. Fix-bounds groups are counted whether or not
    /// they are in scope, fix-contents groups only when in scope. Example: one out-of-scope
    /// fix-bounds group plus one in-scope fix-contents group gives fix-bounds mode, and only the
    /// first group is marked. Nothing is registered when neither provider exists or the graph is
    /// not grouped.
    /// </summary>
    private void PrepareGroupNodeModes(LayoutGraph graph)
    {
        groupNodeMode = GroupModeNormal;
        IDataProvider subset = graph.GetDataProvider(NODE_SUBSET_DATA);
        IDataProvider groupModes = graph.GetDataProvider(GROUP_NODE_MODE_DATA);
        if ((groupModes != null || subset != null) && GraphGrouping.IsGrouped(graph))
        {
            GraphGrouping grouping = new GraphGrouping(graph);
            try
            {
                int fixContentsCount = 0;
                int fixBoundsCount = 0;
                for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    if (!grouping.IsGroupNode(node))
                    {
                        continue;
                    }
                    // A group is in scope when the scope is All, when no subset is given, or when
                    // the subset marks it.
                    bool inScope = scope == Scope.All || subset == null || subset.GetBool(node);
                    object mode = groupModes != null ? groupModes.Get(node) : null;
                    if (mode == null)
                    {
                        mode = GROUP_NODE_MODE_NORMAL;
                    }
                    if (mode == GROUP_NODE_MODE_FIX_CONTENTS && inScope)
                    {
                        fixContentsCount++;
                    }
                    if (mode == GROUP_NODE_MODE_FIX_BOUNDS)
                    {
                        fixBoundsCount++;
                    }
                }
                // A count above zero can only happen when groupModes is non-null, so the
                // groupModes.Get calls below never run on null.
                if (fixBoundsCount > 0)
                {
                    INodeMap fixedBounds = Maps.CreateHashedNodeMap();
                    groupNodeMode = GroupModeFixBounds;
                    for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                    {
                        Node node = nc.Node;
                        if (grouping.IsGroupNode(node) && groupModes.Get(node) == GROUP_NODE_MODE_FIX_BOUNDS)
                        {
                            fixedBounds.SetBool(node, true);
                        }
                    }
                    graph.AddDataProvider(FixedGroupBoundsForce.FixedGroupsDpKey, fixedBounds);
                }
                else if (fixContentsCount > 0)
                {
                    groupNodeMode = GroupModeFixContents;
                    INodeMap fixedContents = Maps.CreateHashedNodeMap();
                    for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                    {
                        Node node = nc.Node;
                        if (!grouping.IsGroupNode(node))
                        {
                            continue;
                        }
                        if (scope == Scope.All || subset == null || subset.GetBool(node))
                        {
                            if (groupModes.Get(node) == GROUP_NODE_MODE_FIX_CONTENTS)
                            {
                                fixedContents.SetBool(node, true);
                            }
                        }
                    }
                    graph.AddDataProvider(CoreOrganicLayouter.FixedGroupContentsDpKey, fixedContents);
                }
            }
            finally
            {
                grouping.Dispose();
            }
        }
    }

    /// <summary>
    /// Precedence: any output restriction or fix-bounds mode needs overlap removal, fix-contents
    /// mode never does, and otherwise nodeEdgeOverlapAvoided decides.
    /// </summary>
    private bool NeedsOverlapRemoval()
    {
        bool restricted = outputRestriction != OutputRestriction.None;
        if (restricted)
        {
            return true;
        }
        if (groupNodeMode == GroupModeFixBounds)
        {
            return true;
        }
        if (groupNodeMode == GroupModeFixContents)
        {
            return false;
        }
        return nodeEdgeOverlapAvoided;
    }

    /// <summary>
    /// Creates a node-size-aware overlap remover that keeps preferredMinimalNodeDistance and wraps
    /// it in a stage whose mode and minimal distance are set again after construction; CreateEngine
    /// then replaces the distance with the force model's minimal distance.
    /// </summary>
    private OverlapRemovalStage CreateOverlapRemoval()
    {
        NodeOverlapRemover remover = new NodeOverlapRemover();
        remover.SetNodeSizeAware(true);
        remover.SetMinimalNodeDistance(preferredMinimalNodeDistance);
        OverlapRemovalStage stage = new OverlapRemovalStage(remover, OverlapRemovalStage.DefaultMode, 0d, 50d);
        stage.SetMode(OverlapRemovalStage.DefaultMode);
        stage.SetMinimalDistance(0d);
        return stage;
    }

    /// <summary>
    /// Builds the force engine: a grouped force model for grouped graphs (plus a fixed-bounds force
    /// in fix-bounds mode), compactness, edge lengths and a scheduler whose time and cooling
    /// factors depend on qualityTimeRatio.
    /// </summary>
    private OrganicLayoutEngine CreateEngine(LayoutGraph graph)
    {
        OrganicLayoutEngine engine = new OrganicLayoutEngine(false);
        engine.Reset();
        // For a partial scope, the handler gives full inertia to nodes outside the subset.
        if (scope != Scope.All)
        {
            IOrganicHandler handler = new SubsetInertiaHandler();
            engine.AddHandler(handler);
        }
        ForceModel forces;
        if (GraphGrouping.IsFlat(graph))
        {
            forces = new ForceModel();
        }
        else
        {
            forces = new GroupedForceModel();
            if (groupNodeMode == GroupModeFixBounds)
            {
                engine.AddForce(new FixedGroupBoundsForce());
            }
        }
        forces.SetCompactness(compactness);
        engine.AddForce(forces);
        // Reads the virtual property, so an override of PreferredEdgeLength affects the engine,
        // while the configure methods read the field.
        engine.SetPreferredEdgeLength(PreferredEdgeLength);
        engine.SetInitialEdgeLength(PreferredEdgeLength);
        engine.SetDeterministic(deterministic);
        Scheduler scheduler = (Scheduler) engine.GetScheduler();
        // Example: the defaults of 30000 ms and ratio 0.6 give 30000 * 0.6 * 0.8 = 14400 ms.
        scheduler.SetMaximumDuration(SystemHelper.RoundToLong(maximumDuration * qualityTimeRatio * 0.8));
        double ratio = qualityTimeRatio;
        if (nodeEdgeOverlapAvoided)
        {
            // With ratio 0.6 the start and end factors are 0.258 and 0.126, against 0.249 and
            // 0.123 in the branch below; repulsion is also multiplied by ten here.
            scheduler.SetStartFactor(0.6 - 0.57 * ratio);
            scheduler.SetEndFactor(0.3 - 0.29 * ratio);
            forces.SetRepulsionFactor(forces.GetRepulsionFactor() * 10d);
        }
        else
        {
            scheduler.SetStartFactor(0.6 - 0.585 * ratio);
            scheduler.SetEndFactor(0.3 - 0.295 * ratio);
        }
        // The configured output restriction changes the engine before the optional overlap
        // post-processor is added.
        outputRestriction.Apply(engine);
        if (nodeEdgeOverlapAvoided)
        {
            OverlapRemovalStage stage = CreateOverlapRemoval();
            stage.SetMinimalDistance(forces.GetMinimalDistance());
            engine.AddPostProcessor(stage);
        }
        return engine;
    }

    private void StartTimer()
    {
        startTime = SystemHelper.CurrentTimeMillis();
    }

    /// <summary>
    /// True once more than maximumDuration milliseconds have passed since StartTimer.
    /// </summary>
    private bool IsTimeExceeded()
    {
        return SystemHelper.CurrentTimeMillis() - startTime > maximumDuration;
    }

    /// <summary>
    /// Returns null for any scope other than All, so callers have to handle a missing initial
    /// layouter.
    /// </summary>
    private InitialOrganicLayouter CreateInitialLayouter()
    {
        if (scope != Scope.All)
        {
            return null;
        }
        InitialOrganicLayouter layouter = new InitialOrganicLayouter();
        layouter.Deterministic = deterministic;
        return layouter;
    }

    private CoreOrganicLayouter CreateCoreLayouter()
    {
        return new CoreOrganicLayouter();
    }

    /// <summary>
    /// Sets up the initial layouter; iteration counts rise with qualityTimeRatio, with a separate
    /// formula at or below 0.1. Examples: ratio 0.6 gives 2 + 5 = 7 minimum and 8 + 13 = 21 maximum
    /// iterations; ratio 0.05 gives 2 + 14 = 16 and 25 + 46 = 71; ratio 0 gives 2 and 25 and turns
    /// iteration off.
    /// </summary>
    private void ConfigureInitialLayouter(InitialOrganicLayouter layouter)
    {
        layouter.Reset();
        if (!LabelStageEnabled)
        {
            layouter.IgnoreLabels = true;
        }
        layouter.SetInitialPlacer(new RandomPlacer());
        layouter.Iterative = qualityTimeRatio > 0d;
        // The edge length is rounded to an integer, e.g. 40.6 becomes 41.
        layouter.PreferredEdgeLength = SystemHelper.RoundToInt(preferredEdgeLength);
        layouter.Deterministic = deterministic;
        layouter.NodeOverlapsAllowed = nodeOverlapsAllowed;
        if (qualityTimeRatio > 0.1)
        {
            layouter.MinimumIterations = 2 + SystemHelper.RoundToInt(qualityTimeRatio * 8d);
            layouter.MaximumIterations = 8 + SystemHelper.RoundToInt(qualityTimeRatio * 22d);
            layouter.InitialTemperature = 15;
        }
        else
        {
            layouter.MinimumIterations = 2 + SystemHelper.RoundToInt(28d * qualityTimeRatio / 0.1);
            layouter.MaximumIterations = 25 + SystemHelper.RoundToInt(92d * qualityTimeRatio / 0.1);
            layouter.InitialTemperature = 15;
        }
    }

    /// <summary>
    /// Sets up the core layouter: it keeps the existing placement, uses the configured scope and
    /// sets forces from a compactness table. Time is budgeted from qualityTimeRatio, and the group
    /// bounds calculator is wrapped so that fixed groups and empty groups are handled.
    /// </summary>
    private void ConfigureCoreLayouter(CoreOrganicLayouter layouter, IDataProvider fixedNodes)
    {
        layouter.Reset();
        layouter.PreferredEdgeLength = SystemHelper.RoundToInt(preferredEdgeLength);
        layouter.InitialPlacement = InitialPlacement.AsIs;
        layouter.Scope = OrganicLayouterScope.All;
        layouter.ActivateTreeBeautifier = false;
        layouter.Deterministic = deterministic;
        // This second Scope assignment overrides the All set above; the cast maps this class's
        // Scope onto OrganicLayouterScope by underlying value.
        layouter.Scope = (OrganicLayouterScope) scope;
        // Compactness picks a row of compaction, attraction, repulsion and gravity; the default
        // 0.5 falls into the below-0.6 row and gives 0, 2, 1 and 0.4, and only exactly 1 reaches
        // the last row.
        if (compactness == 0d)
        {
            SetForces(layouter, 0d, 0, 0, 0d);
        }
        else if (compactness < 0.2)
        {
            SetForces(layouter, 0d, 1, 0, 0.1);
        }
        else if (compactness < 0.4)
        {
            SetForces(layouter, 0d, 1, 1, 0.2);
        }
        else if (compactness < 0.5)
        {
            SetForces(layouter, 0d, 1, 1, 0.3);
        }
        else if (compactness < 0.6)
        {
            SetForces(layouter, 0d, 2, 1, 0.4);
        }
        else if (compactness < 0.7)
        {
            SetForces(layouter, 0d, 2, 2, 0.8);
        }
        else if (compactness < 0.8)
        {
            SetForces(layouter, 0.1, 2, 2, 1d);
        }
        else if (compactness < 0.9)
        {
            SetForces(layouter, 0.3, 2, 2, 1d);
        }
        else if (compactness < 1d)
        {
            SetForces(layouter, 0.6, 2, 2, 1d);
        }
        else
        {
            SetForces(layouter, 4d, 2, 2, 1d);
        }
        // A gravity factor set by the user replaces the one from the table only when automatic
        // gravity is off.
        if (!AutomaticGravityFactor)
        {
            layouter.GravityFactor = GravityFactor;
        }
        // Overlaps are also allowed whenever node labels are considered.
        layouter.NodeOverlapsAllowed = nodeOverlapsAllowed || considerNodeLabels;
        layouter.MaximumDuration = SystemHelper.RoundToLong(maximumDuration * qualityTimeRatio * 0.8);
        // With ratio 0.6 this gives an iteration factor of 1.4 and a quality factor of 1 + 0.36 *
        // 100 = 37.
        layouter.IterationFactor = 2d - qualityTimeRatio;
        layouter.QualityFactor = 1d + qualityTimeRatio * qualityTimeRatio * 100d;
        // Calculator chain: empty groups are centred first, then fixed groups keep their current
        // frame, and all other groups use the user's calculator.
        layouter.GroupBoundsCalculator = new EmptyGroupCenteringCalculator(new FixedGroupBoundsCalculator(GroupBoundsCalculator, fixedNodes));
    }

    private static void SetForces(CoreOrganicLayouter layouter, double compactionFactor, int attraction, int repulsion, double gravityFactor)
    {
        layouter.CompactionFactor = compactionFactor;
        layouter.Attraction = attraction;
        layouter.Repulsion = repulsion;
        layouter.GravityFactor = gravityFactor;
    }

    public virtual double QualityTimeRatio
    {
        get
        {
            return qualityTimeRatio;
        }
        set
        {
            if (value < 0 || value > 1)
            {
                throw new ArgumentException("Ratio must lie within [0,1]");
            }
            qualityTimeRatio = value;
        }
    }

    public virtual long MaximumDuration
    {
        get
        {
            return maximumDuration;
        }
        set
        {
            // Zero is accepted and gives the engine and core layouter a zero time budget.
            if (value < 0L)
            {
                throw new ArgumentException("Maximum duration must be non-negative.");
            }
            maximumDuration = value;
        }
    }

    public virtual Scope Scope
    {
        get
        {
            return scope;
        }
        set
        {
            scope = value;
        }
    }

    public virtual double Compactness
    {
        get
        {
            return compactness;
        }
        set
        {
            if (value < 0 || value > 1)
            {
                throw new ArgumentException("Compactness must lie within [0,1]");
            }
            compactness = value;
        }
    }

    public virtual double PreferredEdgeLength
    {
        get
        {
            return preferredEdgeLength;
        }
        set
        {
            preferredEdgeLength = value;
        }
    }

    public virtual double PreferredMinimalNodeDistance
    {
        get
        {
            return preferredMinimalNodeDistance;
        }
        set
        {
            preferredMinimalNodeDistance = value;
        }
    }

    public virtual bool NodeOverlapsAllowed
    {
        get
        {
            return nodeOverlapsAllowed;
        }
        set
        {
            nodeOverlapsAllowed = value;
        }
    }

    public virtual bool Deterministic
    {
        get
        {
            return deterministic;
        }
        set
        {
            deterministic = value;
        }
    }

    public virtual double MinimalNodeDistance
    {
        get
        {
            return minimalNodeDistance;
        }
        set
        {
            minimalNodeDistance = value;
        }
    }

    public virtual bool ClusterAsGroupNodeAllowed
    {
        get
        {
            return clusterAsGroupNodeAllowed;
        }
        set
        {
            clusterAsGroupNodeAllowed = value;
        }
    }

    public virtual OutputRestriction OutputRestriction
    {
        get
        {
            return outputRestriction;
        }
        set
        {
            outputRestriction = value;
        }
    }

    /// <summary>
    /// Shares its key with the core layouter, so one subset provider on the graph is read by this
    /// class, the inertia handler and the core layouter.
    /// </summary>
    public static readonly object NODE_SUBSET_DATA = CoreOrganicLayouter.NodeSubsetDpKey;

    /// <summary>
    /// Key for a per-node provider that returns one of the GROUP_NODE_MODE_* values below; matching
    /// is done by reference.
    /// </summary>
    public static readonly object GROUP_NODE_MODE_DATA = "y.layout.organic.SmartOrganicLayouter.GROUP_NODE_MODE_DATA";

    public static readonly object GROUP_NODE_MODE_NORMAL = "GROUP_NODE_MODE_NORMAL";

    public static readonly object GROUP_NODE_MODE_FIX_BOUNDS = "GROUP_NODE_MODE_FIX_BOUNDS";

    public static readonly object GROUP_NODE_MODE_FIX_CONTENTS = "GROUP_NODE_MODE_FIX_CONTENTS";

    /// <summary>
    /// Shares its key with the core layouter, so per-edge preferred lengths are passed straight
    /// through.
    /// </summary>
    public static readonly object PREFERRED_EDGE_LENGTH_DATA = CoreOrganicLayouter.PreferredEdgeLengthDpKey;

    internal sealed class EmptyGroupCenteringCalculator : IGroupBoundsCalculator
    {
        private readonly IGroupBoundsCalculator inner;
        public EmptyGroupCenteringCalculator(IGroupBoundsCalculator inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// For a group without children, keeps the size from the inner calculator but centres the
        /// frame on the group's current centre; groups with children are delegated unchanged.
        /// </summary>
        public Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
        {
            if (children.IsEmpty)
            {
                Rectangle2D bounds = inner.CalculateBounds(graph, groupNode, children);
                double centerX = graph.GetCenterX(groupNode);
                double centerY = graph.GetCenterY(groupNode);
                bounds.SetFrame(centerX - bounds.Width * 0.5, centerY - bounds.Height * 0.5, bounds.Width, bounds.Height);
                return bounds;
            }
            return inner.CalculateBounds(graph, groupNode, children);
        }
    }

    private sealed class NonFixedMarker : DataProviderAdapter
    {
        private readonly IDataProvider fixedNodes;
        public NonFixedMarker(IDataProvider fixedNodes)
        {
            this.fixedNodes = fixedNodes;
        }

        /// <summary>
        /// Returns a non-null marker for every node the wrapped provider does not mark as fixed,
        /// and null for fixed ones.
        /// </summary>
        public override object Get(object dataHolder)
        {
            if (!fixedNodes.GetBool(dataHolder))
            {
                return "nonfixed";
            }
            return null;
        }
    }

    internal sealed partial class NodeHider
    {
        /// <summary>
        /// Holds what Hide removed or hid so that Restore can undo it on the same graph.
        /// </summary>
        private LayoutGraph graph;
        private GraphTool.Hider hider;
        private Node[] removedNodes;
        private readonly SmartOrganicLayouter owner;
        public NodeHider(SmartOrganicLayouter owner, LayoutGraph graph)
        {
            this.owner = owner;
            hider = null;
            removedNodes = null;
            this.graph = graph;
        }

        /// <summary>
        /// Reinserts removed nodes first and then unhides everything held by the hider; either step
        /// is skipped when nothing was recorded.
        /// </summary>
        public void Restore()
        {
            if (removedNodes != null)
            {
                for (int i = 0; i < removedNodes.Length; i++)
                {
                    graph.ReinsertNode(removedNodes[i]);
                }
            }
            if (hider != null)
            {
                hider.UnhideAll();
            }
        }

        private sealed class IdentityProvider : DataProviderAdapter
        {
            public IdentityProvider()
            {
            }

            /// <summary>
            /// Maps each item to itself.
            /// </summary>
            public override object Get(object dataHolder)
            {
                return dataHolder;
            }
        }
    }

    private sealed class FixedComponentProvider : DataProviderAdapter
    {
        private readonly INodeMap scopeNodes;
        public FixedComponentProvider(INodeMap scopeNodes)
        {
            this.scopeNodes = scopeNodes;
        }

        /// <summary>
        /// A component counts as fixed when its first node is outside the scope, so that node
        /// stands for the whole component; items that are not components are never fixed.
        /// </summary>
        public override bool GetBool(object dataHolder)
        {
            if (dataHolder is Component)
            {
                Component component = (Component) dataHolder;
                return !scopeNodes.GetBool(component.FirstNode);
            }
            return false;
        }
    }

    private sealed class CollectionValueProvider : DataProviderAdapter
    {
        private readonly YList members;
        private readonly OrganicLayoutEngine value;
        public CollectionValueProvider(YList members, OrganicLayoutEngine value)
        {
            this.members = members;
            this.value = value;
        }

        /// <summary>
        /// Returns the shared engine for items in the member list and null for everything else.
        /// </summary>
        public override object Get(object dataHolder)
        {
            if (members.Contains(dataHolder))
            {
                return value;
            }
            return null;
        }
    }

    private sealed class CurrentLayoutBoundsCalculator : IGroupBoundsCalculator
    {
        public CurrentLayoutBoundsCalculator()
        {
        }

        /// <summary>
        /// Ignores the children and returns the group's current frame, so the group keeps its
        /// present bounds.
        /// </summary>
        public Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
        {
            INodeLayout layout = graph.GetLayout(groupNode);
            return new Rectangle2D.Double(layout.X, layout.Y, layout.Width, layout.Height);
        }
    }

    private sealed class NegatedProvider : DataProviderAdapter
    {
        private readonly IDataProvider provider;
        public NegatedProvider(IDataProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Boolean inverse of the wrapped provider.
        /// </summary>
        public override bool GetBool(object dataHolder)
        {
            return !this.provider.GetBool(dataHolder);
        }
    }

    private sealed class SubsetInertiaHandler : IOrganicHandler
    {
        public SubsetInertiaHandler()
        {
        }

        /// <summary>
        /// Runs only when a subset provider is on the graph; every node outside it gets inertia 1,
        /// and nodes inside keep their inertia.
        /// </summary>
        public void Handle(OrganicEngineContext context, OrganicLayoutData data)
        {
            LayoutGraph graph = data.GetGraph();
            IDataProvider subset = graph.GetDataProvider(SmartOrganicLayouter.NODE_SUBSET_DATA);
            if (subset != null)
            {
                for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    if (!subset.GetBool(node))
                    {
                        data.GetNodeData(node).SetInertia(1d);
                    }
                }
            }
        }
    }

    internal sealed class FixedNodeProvider : DataProviderAdapter
    {
        private IDataProvider groupModes;
        private IDataProvider subset;
        private LayoutGraph graph;
        private readonly SmartOrganicLayouter owner;
        internal FixedNodeProvider(SmartOrganicLayouter owner, LayoutGraph graph)
        {
            this.owner = owner;
            this.graph = graph;
            // Both providers are read once here, so providers added or replaced later are not seen
            // by GetBool.
            groupModes = graph.GetDataProvider(SmartOrganicLayouter.GROUP_NODE_MODE_DATA);
            subset = graph.GetDataProvider(SmartOrganicLayouter.NODE_SUBSET_DATA);
        }

        /// <summary>
        /// A node counts as fixed when it is a fixed-bounds or fixed-contents group under the
        /// owner's current mode, or when a subset exists and leaves it out; in fix-contents mode
        /// the owner's check returns true for every node.
        /// </summary>
        public override bool GetBool(object dataHolder)
        {
            Node node = (Node) dataHolder;
            if (owner.IsFixedBoundsGroup(node, groupModes, graph) || owner.IsFixedContentsGroup(node, groupModes))
            {
                return true;
            }
            if (subset == null)
            {
                return false;
            }
            return !subset.GetBool(node);
        }
    }

    internal sealed class FixedGroupBoundsCalculator : IGroupBoundsCalculator
    {
        private readonly IGroupBoundsCalculator inner;
        private IDataProvider fixedNodes;
        public FixedGroupBoundsCalculator(IGroupBoundsCalculator inner, IDataProvider fixedNodes)
        {
            this.fixedNodes = fixedNodes;
            this.inner = inner;
        }

        /// <summary>
        /// Unfixed groups use the inner calculator. A fixed group with children gets the union of
        /// the inner bounds and its current frame, so it can grow but not shrink; e.g. frame (0, 0,
        /// 100, 80) and child bounds (10, -20, 50, 50) give (0, -20, 100, 100).
        /// </summary>
        public Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
        {
            if (fixedNodes == null || !fixedNodes.GetBool(groupNode))
            {
                return inner.CalculateBounds(graph, groupNode, children);
            }
            if (children.IsEmpty)
            {
                INodeLayout layout = graph.GetNodeLayout(groupNode);
                // An empty fixed group with zero width or height takes the inner calculator's
                // size, and this also writes that size into the group's layout.
                if (layout.Width == 0 || layout.Height == 0)
                {
                    Rectangle2D computed = inner.CalculateBounds(graph, groupNode, children);
                    layout.SetSize(computed.Width, computed.Height);
                }
                return new Rectangle2D.Double(layout.X, layout.Y, layout.Width, layout.Height);
            }
            Rectangle2D bounds = inner.CalculateBounds(graph, groupNode, children);
            INodeLayout groupLayout = graph.GetNodeLayout(groupNode);
            double minX = Math.Min(bounds.X, groupLayout.X);
            double minY = Math.Min(bounds.Y, groupLayout.Y);
            double maxX = Math.Max(bounds.MaxX, groupLayout.X + groupLayout.Width);
            double maxY = Math.Max(bounds.MaxY, groupLayout.Y + groupLayout.Height);
            bounds.SetFrame(minX, minY, maxX - minX, maxY - minY);
            return bounds;
        }
    }
}
}
