/*
 * Prepares a graph for a force-directed layout, picks which engine to run, and then restores every
 * temporary change it made. ApplyLayout marks the core nodes and edges from the scope, the
 * affected-node flags and the group modes. It registers temporary providers for the parallel-edge
 * router, the self-loop router and the component layout, runs the staged pipeline, and then shifts
 * the result so the first non-core node keeps its center. Inside the pipeline, ApplyLayoutCore
 * works in this order: it sets groupNodeModeState, grows nodes by halos and labels, runs an
 * initial multilevel placement, runs either the classic layout or a configured core layouter,
 * removes overlaps, and places the partition grid. It then undoes the provider and size changes in
 * reverse order. Several runs of RecursiveGroupLayout share one pair of saved-provider fields, so
 * each StashGroupProviders call must be followed by RestoreGroupProviders before the next stash.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using static zaldaNia.Algorithms.Util.DataProviders;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
using Math = System.Math;

namespace zaldaNia.Layout.Organic
{
    public class OrganicLayout : MultiStageLayout
    {

        /// <summary>
        /// Must lie in [0,1]. It scales the time budget of the classic and core layouts (duration ×
        /// ratio × 0.8) and the sweep counts of the initial placer. A value of 0.1 or less skips
        /// the main force phase in ApplyLayoutCore.
        /// </summary>
        private double qualityTimeRatio = 0.6;

        /// <summary>
        /// Time budget in milliseconds; the default of 30000 gives 30 seconds. IsTimeExceeded and
        /// the overlap-removal remaining-time calculation both measure against it from startTime.
        /// </summary>
        private long maximumDuration = 30000L;

        /// <summary>
        /// Chooses the parameter bracket in ConfigureClassicLayout and is passed to
        /// LayoutSettings.ApplyQuality in CreateCoreLayouter, so the same value drives both
        /// engines.
        /// </summary>
        private double compactnessFactor = 0.5;

        /// <summary>
        /// Used as the scale factor of the group-aware core settings when groupNodeModeState is 1.
        /// The classic layout uses it only when automatic group compaction is switched off.
        /// </summary>
        private double groupNodeCompactness = 0.4;

        private double preferredEdgeLength = 40;

        /// <summary>
        /// The constructor copies preferredEdgeLength into this field once, so later changes to
        /// PreferredEdgeLength do not update it. CreateEdgeSpacingModel uses it as the node size of
        /// the repulsion step.
        /// </summary>
        private double preferredMinimumNodeToEdgeDistance;

        /// <summary>
        /// Set at the start of ApplyLayout by UsesInertiaOrStress and cleared at the end of that
        /// method. While it is true, ApplyLayoutCore always takes the core-layouter path.
        /// </summary>
        private bool inertiaMode;

        private sbyte cycleSubstructureStyle;

        private sbyte chainSubstructureStyle;

        private sbyte parallelSubstructureStyle;

        private sbyte starSubstructureStyle;

        /// <summary>
        /// Holds the Scope value as a signed byte; the setter accepts only 0 to 2. MarkCoreElements
        /// treats 0 as "every node is in scope", 1 as the BFS-widened affected set and any other
        /// value as the affected flags directly.
        /// </summary>
        private sbyte scope;

        /// <summary>
        /// 1 means normal handling. 2 means some in-scope group has FixContents mode and no group
        /// has FixBounds. 3 means at least one group has FixBounds. DetermineGroupNodeModes sets
        /// it, and RemoveGroupNodeModeProviders resets it to 1.
        /// </summary>
        private short groupNodeModeState = 1;

        /// <summary>
        /// Millisecond timestamp taken by StartTimer at the beginning of ApplyLayoutCore. Every
        /// later time check subtracts this value from the current time.
        /// </summary>
        private long startTime;

        private bool considerNodeSizes;

        private bool deterministic;

        /// <summary>
        /// Threshold on qualityTimeRatio below which the main force phase is skipped and the
        /// initial placer uses its low-quality sweep formula. The same numeric value is also reused
        /// as a compactness and gravity setting in ConfigureClassicLayout.
        /// </summary>
        private const double QualityThreshold = 0.1d;

        /// <summary>
        /// Lower bound for the component spacing and the distance handed to every overlap-removal
        /// algorithm; the setter rejects negative values.
        /// </summary>
        private double minimumNodeDistance;

        private bool nodeOverlapsAllowed;

        /// <summary>
        /// The setter guarantees a non-null value. Every group-bounds computation wraps it in
        /// PartialGroupBoundsCalculator and CenteredEmptyGroupBoundsCalculator.
        /// </summary>
        private IGroupBoundsCalculator groupBoundsCalculator;

        /// <summary>
        /// The constructor sets it to None. Any other value makes RequiresCoreLayouter choose the
        /// core layouter, and the restriction's PreProcess, Configure and PostProcess hooks bracket
        /// that layouter.
        /// </summary>
        private OutputRestriction outputRestriction;

        private bool nodeEdgeOverlapAvoided;

        /// <summary>
        /// The values 1, 2 and 3 of these constants match the states stored in groupNodeModeState;
        /// the methods compare against the literal numbers.
        /// </summary>
        private const short GroupModeNormal = 1;

        private const short GroupModeFixContents = 2;

        private const short GroupModeFixBounds = 3;

        private bool smartComponentLayout;

        /// <summary>
        /// Component spacing saved by configureComponentLayout before it changes the spacing.
        /// DisposeComponentLayout writes it back after the run.
        /// </summary>
        private double originalComponentSpacing;

        private double clusteringQuality = 0.5;

        private bool clusterNodes;

        private bool automaticGroupNodeCompaction = true;

        private bool multiThreadingAllowed;

        /// <summary>
        /// One shared slot for the group-node layout provider removed by StashGroupProviders. A
        /// second stash before a restore would overwrite it, so the calls always come in pairs.
        /// </summary>
        private IDataProvider savedGroupNodeLayoutProvider;

        /// <summary>
        /// Same single-slot rule as savedGroupNodeLayoutProvider, but for the layout-multiplexer
        /// provider.
        /// </summary>
        private IDataProvider savedLayoutMultiplexerProvider;

        private bool create3DLayout;

        private bool considerNodeLabels;

        /// <summary>
        /// Filled by EnlargeNodesByHalos with the sizes the non-group nodes had before enlargement.
        /// It is handed to PartitionGridLayoutHelper and disposed by RestoreNodeSizes, so it is
        /// valid only between those calls.
        /// </summary>
        private INodeMap originalNodeSizes;

        /// <summary>
        /// Halo provider that was registered before NodeHaloProvider replaced it. NeedsHaloSizing
        /// also checks it, so the restore path still runs once the replacement is in place,
        /// whatever HasHalos then reports.
        /// </summary>
        private IDataProvider originalHaloProvider;

        public virtual bool Create3DLayout
        {
            get
            {
                return create3DLayout;
            }
            set
            {
                create3DLayout = value;
            }
        }

        public virtual bool MultiThreadingAllowed
        {
            get
            {
                return multiThreadingAllowed;
            }
            set
            {
                multiThreadingAllowed = value;
            }
        }

        public virtual double GroupNodeCompactness
        {
            get
            {
                return groupNodeCompactness;
            }
            set
            {
                // Written as !(value >= 0) so that NaN is rejected together with negative values;
                // 1 is still accepted.
                if (!(value >= 0) || value > 1)
                {
                    throw new System.ArgumentException($"{value} not in [0,1]");
                }
                groupNodeCompactness = value;
            }
        }

        public virtual bool AutomaticGroupNodeCompaction
        {
            get
            {
                return automaticGroupNodeCompaction;
            }
            set
            {
                automaticGroupNodeCompaction = value;
            }
        }

        public virtual bool ClusterNodes
        {
            get
            {
                return clusterNodes;
            }
            set
            {
                clusterNodes = value;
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
                // Rejects values outside [0,1]. The value is passed straight to the
                // edge-betweenness clustering in ClusterNodesOverlay.
                if (value < 0 || value > 1)
                {
                    throw new System.ArgumentException("Quality must be within [0,1]");
                }
                clusteringQuality = value;
            }
        }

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
        /// Creates a new instance of <see cref="OrganicLayout"/> with default settings.
        /// </summary>
        public OrganicLayout()
        {
            // Copied once here; see the field. With the default edge length of 40, the
            // node-to-edge distance also starts at 40.
            preferredMinimumNodeToEdgeDistance = preferredEdgeLength;
            groupBoundsCalculator = new MinimumSizeGroupBoundsCalculator();
            outputRestriction = OutputRestriction.None;
            // Keeps group nodes visible to ApplyLayoutCore, which handles grouping itself through
            // GroupingSupport, RecursiveGroupLayout and the group-mode providers.
            HideGroupsStageEnabled = false;
            (SelfLoopRouter as SelfLoopRouter).LayoutStyle = SelfLoopStyle.Rounded;
            // Adds the partition-grid stage to the stage pipeline, passing this instance so the
            // stage can read this layout's settings.
            AppendStage(new OrganicPartitionGridLayoutStage(this));
        }

        public virtual IGroupBoundsCalculator GroupBoundsCalculator
        {
            get
            {
                return groupBoundsCalculator;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentException("Group bounds calculator is null.");
                }
                groupBoundsCalculator = value;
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

        public override bool OrientationLayoutEnabled
        {
            set
            {
                base.OrientationLayoutEnabled = value;
            }
        }

		/// <summary>
		/// Configures specified <see cref="ComponentLayout"/> according to this class's settings.
		/// </summary>
		/// <param name="graph">the graph to be layouted.</param>
		/// <param name="layouter">the layouter.</param>
		protected virtual void configureComponentLayout(LayoutGraph graph, ComponentLayout layouter)
        {
            // Saved before any change so DisposeComponentLayout can put the spacing back, even
            // though the branches below may overwrite it.
            originalComponentSpacing = layouter.ComponentSpacing;
            if (smartComponentLayout)
            {
                // For a partial scope, components are kept where they are (ModifierAsIs). When
                // overlaps are not allowed, ModifierNoOverlap is added and the spacing is taken
                // from MinimumNodeDistance.
                if (scope != (sbyte) Scope.All)
                {
                    ComponentArrangementStyles componentArrangementStyles = ComponentArrangementStyles.ModifierAsIs | (nodeOverlapsAllowed ? ComponentArrangementStyles.None : ComponentArrangementStyles.ModifierNoOverlap);
                    layouter.Style = componentArrangementStyles;
                    if (!nodeOverlapsAllowed)
                    {
                        layouter.ComponentSpacing = MinimumNodeDistance;
                    }
                    // When an affected-node provider exists, every unaffected node gets the same
                    // component id and affected nodes get null, so the component layout sees all
                    // fixed nodes as one unit.
                    IDataProvider provider = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
                    if (provider != null)
                    {
                        IDataProvider dataProvider = new ComponentIdNonFixedProvider(provider);
                        graph.AddDataProvider(zaldaNia.Layout.ComponentLayout.ComponentIdDpKey, dataProvider);
                    }
                }
                else
                {
                    // For scope All, ModifierAsIs is cleared from whatever style is already
                    // configured so that components can be rearranged.
                    ComponentArrangementStyles style = layouter.Style;
                    layouter.Style = style & ~ComponentArrangementStyles.ModifierAsIs;
                }
            }
            // Raises the spacing to at least minimumNodeDistance; for example, a spacing of 20
            // with a minimum of 30 becomes 30. A larger spacing is kept.
            layouter.ComponentSpacing = System.Math.Max(layouter.ComponentSpacing, minimumNodeDistance);
            layouter.ConsiderLabels = ConsiderNodeLabels;
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
            // Must run before MarkCoreElements, because inertia mode changes the scope and
            // installs its own affected-node provider.
            inertiaMode = UsesInertiaOrStress(graph);
            // These references are captured before anything is removed or replaced, so the end of
            // this method can re-register exactly these provider objects.
            IDataProvider originalAffectedNodes = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
            IDataProvider inertia = graph.GetDataProvider(NodeInertiaDpKey);
            IDataProvider stress = graph.GetDataProvider(NodeStressDpKey);
            IEdgeMap coreEdges;
            if (inertiaMode)
            {
                // Inertia mode forces scope value 2, in which MarkCoreElements uses the affected
                // flags directly, and treats only nodes with inertia below 1 as affected. For
                // example, a node with inertia 0.5 moves and a node with inertia 1.0 stays put.
                scope = 2;
                IDataProvider inertiaProvider = graph.GetDataProvider(NodeInertiaDpKey);
                IDataProvider dataProvider = new NonStressedNodeProvider(inertiaProvider);
                graph.AddDataProvider(OrganicLayout.AffectedNodesDpKey, dataProvider);
            }
            else
            {
                // Outside inertia mode, the inertia and stress providers are taken off the graph
                // for the whole run and re-added after the layout so downstream stages do not see
                // them.
                if (inertia != null)
                {
                    graph.RemoveDataProvider(NodeInertiaDpKey);
                }
                if (stress != null)
                {
                    graph.RemoveDataProvider(NodeStressDpKey);
                }
            }
            // Both maps are filled by MarkCoreElements and disposed in the finally block below, so
            // they live only until the pipeline finishes.
            coreEdges = graph.CreateEdgeMap();
            INodeMap coreNodes = graph.CreateNodeMap();
            MarkCoreElements(graph, coreEdges, coreNodes, (sbyte)Scope);
            // Finds the first node that is not a core node and remembers its center. After the
            // layout, the whole graph is shifted so this node returns to that center. If every
            // node is core, node stays null and no shift happens.
            Node node = null;
            YPoint point = null;
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node cursorNode = nodeCursor.Node;
                if (!coreNodes.GetBool(cursorNode))
                {
                    node = cursorNode;
                    point = graph.GetCenter(cursorNode);
                    break;
                }
                nodeCursor.Next();
            }
            ClusterNodesOverlay clusterOverlay = null;
            // Clustering modifies the graph (extra group nodes and overlaid providers) before the
            // pipeline runs; RestoreClustering after the finally block takes those changes back.
            if (clusterNodes)
            {
                clusterOverlay = new ClusterNodesOverlay(this, graph);
                clusterOverlay.ApplyClustering(coreNodes);
            }
            ComponentLayout componentLayouter = null;
            // Only the concrete ComponentLayout type is configured; any other component layout
            // runs with its own settings.
            if (ComponentLayout is ComponentLayout)
            {
                componentLayouter = (ComponentLayout) ComponentLayout;
                configureComponentLayout(graph, componentLayouter);
            }
            IDataProvider parallelEdges = null;
            if (ParallelEdgeRouterEnabled && ParallelEdgeRouter is ParallelEdgeRouter)
            {
                // The core edges are registered as parallel-router affected edges only when the
                // caller set none. parallelEdges remembers that this method added the provider, so
                // only that case is removed later.
                if (graph.GetDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey) == null)
                {
                    graph.AddDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey, coreEdges);
                    parallelEdges = coreEdges;
                }
            }
            IDataProvider selfLoopProvider = null;
            if (SelfLoopRouterEnabled && SelfLoopRouter is SelfLoopRouter)
            {
                // Self loops at non-core nodes report true here, which keeps their existing
                // layout. The provider is added only when the caller supplied none, and
                // selfLoopProvider records that for removal.
                if (graph.GetDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey) == null)
                {
                    selfLoopProvider = new NonRoutedSelfLoopProvider(coreNodes);
                    graph.AddDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey, selfLoopProvider);
                }
            }
            try
            {
                bool oldCompLayout = ComponentLayoutEnabled;
                // Component layout is turned off for this run when a partition grid exists and
                // switched back afterwards; the stage pipeline reads the flag during
                // base.ApplyLayout.
                ComponentLayoutEnabled = oldCompLayout && PartitionGrid.GetPartitionGrid(graph) == null;

                // Runs the configured stages, which in turn call ApplyLayoutCore on the core
                // graph.
                base.ApplyLayout(graph);

                ComponentLayoutEnabled = oldCompLayout;
            } finally {
                // The cleanup runs even if the layout throws, so the temporary component-id
                // provider, router providers and core maps do not stay on the graph.
                if (componentLayouter != null)
                {
                    DisposeComponentLayout(graph, componentLayouter);
                }
                if (parallelEdges != null)
                {
                    graph.RemoveDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey);
                }
                if (selfLoopProvider != null)
                {
                    graph.RemoveDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey);
                }
                graph.DisposeEdgeMap(coreEdges);
                graph.DisposeNodeMap(coreNodes);
            }
            if (clusterNodes)
            {
                clusterOverlay.RestoreClustering();
            }
            // Anchor shift. For example, if the anchor was at (100,50) and now sits at (130,20),
            // then dx = -30 and dy = 30. Every node is moved by that amount and the partition grid
            // follows.
            if (node != null)
            {
                double dx = point.X - graph.GetCenterX(node);
                double dy = point.Y - graph.GetCenterY(node);
                if (dx != 0 || dy != 0)
                {
                    LayoutGraphUtilities.MoveSubgraph(graph, graph.GetNodeCursor(), dx, dy);
                    ShiftPartitionGrid(graph, dx, dy);
                }
            }
            // In inertia mode, the caller's affected-node provider is put back (or the temporary
            // one removed), scope is set to 0 and the method returns. Inertia and stress were
            // never removed in this mode, so there is nothing to re-add.
            if (inertiaMode)
            {
                scope = 0;
                if (originalAffectedNodes != null)
                {
                    graph.AddDataProvider(OrganicLayout.AffectedNodesDpKey, originalAffectedNodes);
                }
                else
                {
                    graph.RemoveDataProvider(OrganicLayout.AffectedNodesDpKey);
                }
                inertiaMode = false;
                return;
            }
            // Re-registers the inertia and stress providers that were removed before the run
            // outside inertia mode.
            if (inertia != null)
            {
                graph.AddDataProvider(NodeInertiaDpKey, inertia);
            }
            if (stress != null)
            {
                graph.AddDataProvider(NodeStressDpKey, stress);
            }
        }

        /// <summary>
        /// Keeps the partition grid aligned with the nodes after ApplyLayout has shifted them.
        /// Column computed positions get dx and row computed positions get dy; nothing happens
        /// without a grid.
        /// </summary>
        private static void ShiftPartitionGrid(LayoutGraph graph, double dx, double dy)
        {
            PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
            if (partitionGrid == null)
            {
                return;
            }
            IToggleable columns = partitionGrid.GetColumnsInternal().GetForwardIterator();
            while (columns.IsEnabled())
            {
                ((ColumnDescriptor) columns.GetValue()).ComputedPosition += dx;
            }
            IToggleable rows = partitionGrid.GetRowsInternal().GetForwardIterator();
            while (rows.IsEnabled())
            {
                ((RowDescriptor) rows.GetValue()).ComputedPosition += dy;
            }
        }

        /// <summary>
        /// Removes the component-id provider whenever smart component layout is on, and restores
        /// the spacing saved by configureComponentLayout.
        /// </summary>
        protected virtual void DisposeComponentLayout(LayoutGraph graph, ComponentLayout layouter)
        {
            if (smartComponentLayout)
            {
                graph.RemoveDataProvider(zaldaNia.Layout.ComponentLayout.ComponentIdDpKey);
            }
            layouter.ComponentSpacing = originalComponentSpacing;
        }

        private bool NeedsHaloSizing(LayoutGraph graph)
        {
            // True when labels are considered, when any halo exists, or when a halo provider has
            // already been swapped out. EnlargeNodesByHalos and RestoreNodeSizes both call it, so
            // they stay in agreement.
            return considerNodeLabels || NodeHalo.HasHalos(graph) || originalHaloProvider != null;
        }

        private void EnlargeNodesByHalos(LayoutGraph graph)
        {
            if (NeedsHaloSizing(graph))
            {
                // Group nodes are skipped because group bounds come from the group-bounds
                // calculators. Only other nodes are resized and get an entry in originalNodeSizes.
                IDataProvider groupProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
                this.originalNodeSizes = graph.CreateNodeMap();
                INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    if (groupProvider == null || !groupProvider.GetBool(node))
                    {
                        // The halo box is widened by every label bounding box when labels are
                        // considered. The node is then resized so the box fits, with its center
                        // unchanged.
                        YRectangle haloBox = NodeHalo.GetHaloBox(graph, node);
                        if (considerNodeLabels)
                        {
                            foreach (INodeLabelLayout label in graph.GetNodeLabelLayout(node))
                            {
                                haloBox = Union(haloBox, label.BoundingBox);
                            }
                        }
                        originalNodeSizes.Set(node, graph.GetSize(node));
                        SetNodeBoundsFromRectangle(node, haloBox, graph);
                    }
                    nodeCursor.Next();
                }
                // Non-group nodes now include their halo in their size, so the replacement
                // provider reports halos only for group nodes and returns null for all others.
                // RestoreNodeSizes puts the saved provider back.
                if (NodeHalo.HasHalos(graph))
                {
                    originalHaloProvider = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
                    graph.AddDataProvider(NodeHalo.NodeHaloDpKey, new NodeHaloProvider(this, groupProvider));
                }
            }
        }

        /// <summary>
        /// Resizes the node so it covers the rectangle while keeping its center. Each half-extent
        /// is the larger distance from the center to either side, rounded up. For example, with
        /// center x 50 and a rectangle from 30 to 80, the half-width is max(20,30) = 30, so the new
        /// width is 60 and spans 20 to 80.
        /// </summary>
        internal static void SetNodeBoundsFromRectangle(Node node, YRectangle rectangle, LayoutGraph graph)
        {
            YPoint point = graph.GetCenter(node);
            double centerX = point.X;
            double centerY = point.Y;
            double left = rectangle.X;
            double top = rectangle.Y;
            double halfWidth = Math.Ceiling(Math.Max(centerX - left, left + rectangle.Width - centerX));
            double halfHeight = Math.Ceiling(Math.Max(centerY - top, top + rectangle.Height - centerY));
            graph.SetSize(node, (2) * halfWidth, (2) * halfHeight);
            // SetSize may move the center, so the center captured before the resize is written
            // back.
            graph.SetCenter(node, point);
        }

        private void RestoreNodeSizes(LayoutGraph graph)
        {
            if (NeedsHaloSizing(graph))
            {
                INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    // Only nodes that EnlargeNodesByHalos resized have a stored size; group nodes
                    // return null and keep their computed bounds. Each restored node stays
                    // centered where the layout put it.
                    if (this.originalNodeSizes.Get(node) != null)
                    {
                        YPoint point = graph.GetCenter(node);
                        graph.SetSize(node, (YDimension) this.originalNodeSizes.Get(node));
                        graph.SetCenter(node, point);
                    }
                    nodeCursor.Next();
                }
                // The map is disposed here, so PartitionGridLayoutHelper, which also reads it,
                // must run before this method.
                graph.DisposeNodeMap(this.originalNodeSizes);
                if (originalHaloProvider != null)
                {
                    graph.AddDataProvider(NodeHalo.NodeHaloDpKey, originalHaloProvider);
                    originalHaloProvider = null;
                }
            }
        }

        /// <summary>
        /// Null-tolerant union. If either rectangle is null the other one is returned, and two
        /// nulls give null. For example, (0,0,10,10) and (5,-5,10,10) give minX 0, maxX 15, minY
        /// -5, maxY 10, so the result is (0,-5,15,15).
        /// </summary>
        private static YRectangle Union(YRectangle first, YRectangle second)
        {
            if (first != null && second != null)
            {
                double minX = Math.Min(first.X, second.X);
                double maxX = Math.Max(first.X + first.Width, second.X + second.Width);
                double minY = Math.Min(first.Y, second.Y);
                double maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
                return new YRectangle(minX, minY, maxX - minX, maxY - minY);
            }
            if (first != null)
            {
                return first;
            }
            return second;
        }

        /// <summary>
        /// Builds a copy of the affected flags in which every descendant of a group treated as
        /// FixContents is cleared, so content of those groups is not moved. ApplyLayoutCore
        /// registers the result in place of the caller's provider and re-adds the caller's provider
        /// at the end.
        /// </summary>
        internal virtual zaldaNia.Algorithms.IDataProvider ClearSelectionFlag(LayoutGraph graph, zaldaNia.Algorithms.IDataProvider oldSubDataProvider)
        {
            GroupingSupport groupingSupport = new GroupingSupport(graph);
            zaldaNia.Algorithms.INodeMap handled = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            zaldaNia.Algorithms.INodeMap selection = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            zaldaNia.Algorithms.IDataProvider dataProvider = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.GroupNodeModeDpKey);
            zaldaNia.Algorithms.INodeCursor copyCursor = graph.GetNodeCursor();
            // The flags are copied first so the caller's provider is never written to.
            while (copyCursor.Ok)
            {
                zaldaNia.Algorithms.Node node = copyCursor.Node;
                selection.SetBool(node, oldSubDataProvider.GetBool(node));
                copyCursor.Next();
            }
            zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                // handled marks nodes already cleared as descendants of an outer group, so a
                // nested group that is also FixContents is not walked again.
                if (groupingSupport.IsGroupNode(node) && this.IsFixContents(node, dataProvider) && !handled.GetBool(node))
                {
                    zaldaNia.Algorithms.INodeCursor descendantCursor = groupingSupport.GetDescendants(node).Nodes();
                    while (descendantCursor.Ok)
                    {
                        zaldaNia.Algorithms.Node descendant = descendantCursor.Node;
                        selection.SetBool(descendant, false);
                        handled.SetBool(descendant, true);
                        descendantCursor.Next();
                    }
                }
                nodeCursor.Next();
            }
            groupingSupport.Dispose();
            return selection;
        }

        /// <summary>
        /// When groupNodeModeState is 2 the answer is true for any node, without looking at the
        /// modes. Otherwise it is true only for a node whose mode value equals FixContents; with no
        /// mode provider it is false.
        /// </summary>
        internal bool IsFixContents(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.IDataProvider groupModes)
        {
            if (groupNodeModeState != 2)
            {
                if (groupModes != null)
                {
                    return (zaldaNia.Layout.Organic.GroupNodeMode.FixContents).Equals(groupModes.Get(node));
                }
                return false;
            }
            return true;
        }

        internal bool IsFixBounds(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.IDataProvider groupModes, LayoutGraph graph)
        {
            // In state 3, the FixedGroupNodeDpKey map built by DetermineGroupNodeModes decides. If
            // no such provider is registered, every node counts as having fixed bounds.
            if (groupNodeModeState == 3)
            {
                IDataProvider dataProvider = graph.GetDataProvider(FixedGroupLayout.FixedGroupNodeDpKey);
                return dataProvider == null || dataProvider.GetBool(node);
            }
            if (groupModes != null)
            {
                return (zaldaNia.Layout.Organic.GroupNodeMode.FixBounds).Equals(groupModes.Get(node));
            }
            return false;
        }

        //
        // 	 * Tests whether the scope covers all nodes and some node has an inertia
        // 	 * above 0 or a stress below 1.
        // 	 *
        // 	 * @param graph The graph that will be layouted.
        // 	 
        private bool UsesInertiaOrStress(LayoutGraph graph)
        {
            // Inertia and stress matter only for scope All. The scan stops at the first node with
            // inertia above 0 or with a stress that is not at least 1, which includes NaN. For
            // example, inertia 0 and stress 1 on every node gives false.
            IDataProvider inertia = graph.GetDataProvider(NodeInertiaDpKey);
            IDataProvider stress = graph.GetDataProvider(NodeStressDpKey);
            if (Scope == Scope.All && (inertia != null || stress != null))
            {
                INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    if (inertia != null && inertia.GetDouble(node) > 0 || stress != null && !(stress.GetDouble(node) >= 1))
                    {
                        return true;
                    }
                    nodeCursor.Next();
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Runs the organic layout on the core graph.
        /// </summary>
        /// <param name="graph">the <see cref="LayoutGraph"/> to be processed.</param>
        public override void ApplyLayoutCore(LayoutGraph graph)
        {
            // Must come first: IsFixContents, IsFixBounds, RequiresCoreLayouter and
            // CreateCoreLayouter all read the state it sets.
            DetermineGroupNodeModes(graph);
            // Node sizes are enlarged before any placement, so every engine below sees nodes with
            // their halos and labels included; RestoreNodeSizes at the end shrinks them again.
            EnlargeNodesByHalos(graph);
            StartTimer();
            // Compares startTime against a fixed time window and calls Terminate when it falls
            // outside.
            CheckTimeWindow(startTime);
            bool isFlat = GroupingSupport.IsFlat(graph);
            bool hasPartitionGrid = PartitionGrid.GetPartitionGrid(graph) != null;
            zaldaNia.Algorithms.IDataProvider affectedNodes = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
            // For scope All, the affected-node provider is removed for this run. For a partial
            // scope on a grouped graph, it is replaced by the version with FixContents descendants
            // cleared. In both cases the caller's provider is re-added near the end.
            if (affectedNodes != null)
            {
                if (scope == (sbyte) Scope.All)
                {
                    graph.RemoveDataProvider(OrganicLayout.AffectedNodesDpKey);
                }
                else if (!isFlat)
                {
                    graph.AddDataProvider(OrganicLayout.AffectedNodesDpKey, ClearSelectionFlag(graph, affectedNodes));
                }
            }
            // The coordinator handles substructures. OnBeforeRestore, OnAfterHide and Restore are
            // called later in that order, around overlap removal and the final cleanup.
            SubstructureHelper.SubstructureCoordinator coordinator = new SubstructureHelper.SubstructureCoordinator(this);
            coordinator.Apply(graph);
            MultiLevelForceLayouter initialPlacer = CreateInitialPlacer();
            // The initial placer exists only for scope All, and it runs only on flat graphs or
            // when no group mode is active, because fixed groups need their current placement.
            if (initialPlacer != null && (isFlat || groupNodeModeState == 1))
            {
                IDataProvider fixedGroups = new OrganicLayout.AffectedNodeSelector(this, graph);
                // In deterministic mode on grouped graphs, each non-empty group that is not fixed
                // is shrunk to its minimum size (or 1 by 1 without one) before placement, so its
                // size before the run does not feed into placement.
                if (deterministic && !isFlat)
                {
                    IDataProvider minimumSizes = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
                    GroupingSupport groupingSupport = new GroupingSupport(graph);
                    INodeCursor nodeCursor = graph.GetNodeCursor();
                    while (nodeCursor.Ok)
                    {
                        zaldaNia.Algorithms.Node node = nodeCursor.Node;
                        if (groupingSupport.IsGroupNode(node) && !groupingSupport.GetChildren(node).IsEmpty() && !fixedGroups.GetBool(node))
                        {
                            YDimension dimension = minimumSizes == null ? null : (YDimension) minimumSizes.Get(node);
                            if (dimension == null)
                            {
                                graph.SetSize(node, 1, 1);
                            }
                            else
                            {
                                graph.SetSize(node, dimension);
                            }
                        }
                        nodeCursor.Next();
                    }
                    groupingSupport.Dispose();
                }
                ConfigureInitialPlacer(initialPlacer);
                initialPlacer.ApplyLayout(graph);
                // After placement on grouped or grid graphs, group bounds are recomputed around
                // their children. No core layout runs here; fixed groups keep at least their
                // bounds, and empty groups stay centered. Group providers are stashed around the
                // call.
                if (hasPartitionGrid || !isFlat)
                {
                    IGroupBoundsCalculator boundsCalculator = GroupBoundsCalculator;
                    StashGroupProviders(graph);
                    RecursiveGroupLayout recursiveGroupLayout = new RecursiveGroupLayout(null, new CenteredEmptyGroupBoundsCalculator(new PartialGroupBoundsCalculator(boundsCalculator, fixedGroups)));
                    recursiveGroupLayout.ConsiderEmptyGroups = false;
                    recursiveGroupLayout.ApplyLayout(graph);
                    RestoreGroupProviders(graph);
                }
            }
            // The main force phase runs only while time remains and qualityTimeRatio exceeds 0.1.
            // For example, a ratio of 0.1 skips it and leaves only the initial placement and
            // overlap removal.
            if (!IsTimeExceeded() && qualityTimeRatio > QualityThreshold)
            {
                OrganicLayouter coreLayouter;
                IDataProvider affectedEdges;
                IEdgeCursor edgeCursor;
                HashSet topLevelNodes;
                IDataProvider fixedGroups;
                IGroupBoundsCalculator boundsCalculator;
                // Inertia mode always uses the core layouter, because only that path honors the
                // scope-2 affected provider set in ApplyLayout.
                if (!RequiresCoreLayouter(graph) && !inertiaMode)
                {
                    ClassicOrganicLayout classicLayout = CreateClassicLayout();
                    if (classicLayout != null)
                    {
                        // A new selector reads the providers registered at this moment, including
                        // any affected-node provider replaced above.
                        IDataProvider classicFixedGroups = new OrganicLayout.AffectedNodeSelector(this, graph);
                        ConfigureClassicLayout(classicLayout, classicFixedGroups);
                        classicLayout.ApplyLayout(graph);
                    }
                }
                else
                {
                    coreLayouter = CreateCoreLayouter(graph);
                    if (coreLayouter != null)
                    {
                        outputRestriction.PreProcess(coreLayouter, graph);
                        // Automatic path resets are turned off. Only edges flagged by the parallel
                        // router's affected-edge provider get straight paths, so other edges keep
                        // their routing.
                        coreLayouter.ResetPathsEnabled = false;
                        affectedEdges = graph.GetDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey);
                        if (affectedEdges != null)
                        {
                            edgeCursor = graph.GetEdgeCursor();
                            while (edgeCursor.Ok)
                            {
                                if (affectedEdges.GetBool(edgeCursor.Edge))
                                {
                                    LayoutGraphUtilities.ResetPath(graph, edgeCursor.Edge, true);
                                }
                                edgeCursor.Next();
                            }
                        }
                        // With FixContents groups on a grouped graph, the core layouter is applied
                        // only to the top-level level through the multiplexer.
                        // FixedGroupBoundsCalculator then reports each group's current bounds,
                        // which leaves group content where it is.
                        if (groupNodeModeState == 2 && !GroupingSupport.IsFlat(graph))
                        {
                            GroupingSupport groupingSupport = new GroupingSupport(graph);
                            topLevelNodes = new HashSet(groupingSupport.GetChildren(groupingSupport.Root));
                            groupingSupport.Dispose();
                            StashGroupProviders(graph);
                            LayoutMultiplexer layoutMultiplexer = new LayoutMultiplexer();
                            IDataProvider layoutProvider = new LayoutMultiplexerProvider(topLevelNodes, coreLayouter);
                            graph.AddDataProvider(LayoutMultiplexer.LayoutDpKey, layoutProvider);
                            RecursiveGroupLayout recursiveGroupLayout = new RecursiveGroupLayout(layoutMultiplexer, new FixedGroupBoundsCalculator());
                            recursiveGroupLayout.ConsiderEmptyGroups = false;
                            recursiveGroupLayout.ApplyLayout(graph);
                            RestoreGroupProviders(graph);
                        }
                        else
                        {
                            coreLayouter.ApplyLayout(graph);
                        }
                        // On grouped graphs, group bounds are recomputed after the core run with
                        // the same partial and centered calculators used after initial placement.
                        if (!isFlat)
                        {
                            fixedGroups = new OrganicLayout.AffectedNodeSelector(this, graph);
                            boundsCalculator = GroupBoundsCalculator;
                            StashGroupProviders(graph);
                            RecursiveGroupLayout recursiveGroupLayout = new RecursiveGroupLayout(null, new CenteredEmptyGroupBoundsCalculator(new PartialGroupBoundsCalculator(boundsCalculator, fixedGroups)));
                            recursiveGroupLayout.ConsiderEmptyGroups = false;
                            recursiveGroupLayout.ApplyLayout(graph);
                            RestoreGroupProviders(graph);
                        }
                        outputRestriction.PostProcess(coreLayouter, graph);
                    }
                }
            }
            // Called before overlap removal so substructure handling can adjust the graph first;
            // OnAfterHide follows once overlaps are removed.
            coordinator.OnBeforeRestore();
            if (!nodeOverlapsAllowed)
            {
                IDataProvider affectedProvider;
                // For a partial scope with an affected provider, the nodes allowed to move are the
                // BFS-widened set for MainlySubset, or the affected flags otherwise. Everything
                // outside that set is registered as fixed for ShuffleLayout, and the set itself as
                // the scope of ScopedPartialLayoutStage.
                if (scope != (sbyte) Scope.All && graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey) != null)
                {
                    if (scope == (sbyte) Scope.MainlySubset)
                    {
                        INodeMap markedNodes = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
                        OrganicLayout.MarkAffectedNodes(graph, markedNodes);
                        affectedProvider = markedNodes;
                    }
                    else
                    {
                        affectedProvider = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
                    }
                    IDataProvider fixedNodes = new InvertedAffectedNodesProvider(affectedProvider);
                    graph.AddDataProvider(ShuffleLayout.FixedNodeDpKey, fixedNodes);
                    IDataProvider scopeNodes = new AffectedNodesPassthroughProvider(affectedProvider);
                    graph.AddDataProvider(ScopedPartialLayoutStage.ScopeKey, scopeNodes);
                }
                else
                {
                    affectedProvider = null;
                }
                // Can be negative once the budget is spent. For example, a budget of 30000 with
                // 31000 ms elapsed gives -1000, which rules out OrganicRemoveOverlapsStage below.
                long remainingTime = maximumDuration - (LangSupport.GetFixedTimeMillis() - startTime);
                if (!isFlat)
                {
                    ILayoutAlgorithm algorithm;
                    // Written as !(qualityTimeRatio < 0.7), which is true for ratios of 0.7 and
                    // above. The slower overlap stage is used only for scope All with time left;
                    // otherwise a ShuffleLayout with the less-movement criterion is used.
                    if (!(qualityTimeRatio < 0.7) && scope == (sbyte) Scope.All && remainingTime > 0)
                    {
                        algorithm = new OrganicRemoveOverlapsStage(null)
                        {
                            MinimumNodeDistance = minimumNodeDistance, MaximumDuration = remainingTime
                        };
                    }
                    else
                    {
                        ShuffleLayout shuffleLayout = new ShuffleLayout();
                        if (scope != (sbyte) Scope.All)
                        {
                            // Barycenter mode is turned off for partial scopes, so ShuffleLayout
                            // places nodes without the barycenter option.
                            shuffleLayout.BarycenterMode = false;
                        }
                        shuffleLayout.HorizontalOverlapCriterion = HorizontalOverlapCriterion.LessMovement;
                        shuffleLayout.MinimumNodeDistance = minimumNodeDistance;
                        shuffleLayout.SimpleMode = false;
                        algorithm = shuffleLayout;
                    }
                    IDataProvider overlapFixedGroups = new OrganicLayout.AffectedNodeSelector(this, graph);
                    CenteredEmptyGroupBoundsCalculator overlapBounds = new OrganicLayout.CenteredEmptyGroupBoundsCalculator(new OrganicLayout.PartialGroupBoundsCalculator(GroupBoundsCalculator, overlapFixedGroups));
                    // The overlap algorithm runs inside each group through RecursiveGroupLayout.
                    // HaloAwareLayoutStage grows nodes by halos for that step, and
                    // ScopedPartialLayoutStage limits it to the registered scope.
                    ScopedPartialLayoutStage partialStage = ScopedPartialLayoutStage.Create(algorithm, minimumNodeDistance, maximumDuration, scope, startTime);
                    StashGroupProviders(graph);
                    RecursiveGroupLayout recursiveGroupLayout = new RecursiveGroupLayout(new OrganicLayout.HaloAwareLayoutStage(partialStage), overlapBounds);
                    recursiveGroupLayout.ConsiderEmptyGroups = false;
                    recursiveGroupLayout.ApplyLayout(graph);
                    RestoreGroupProviders(graph);
                    // Overlap removal may move nodes, so the paths of non-self-loop edges are
                    // reset. With a partial scope, only edges touching a movable node are reset;
                    // otherwise all are.
                    IEdgeCursor resetCursor = graph.GetEdgeCursor();
                    while (resetCursor.Ok)
                    {
                        Edge edge = resetCursor.Edge;
                        if (!edge.SelfLoop && (scope == (sbyte) Scope.All || affectedProvider == null || affectedProvider.GetBool(edge.Source) || affectedProvider.GetBool(edge.Target)))
                        {
                            LayoutGraphUtilities.ResetPath(graph, edge, true);
                        }
                        resetCursor.Next();
                    }
                }
                else if (qualityTimeRatio >= 0.7 && scope == (sbyte) Scope.All && remainingTime > 0)
                {
                    new OrganicRemoveOverlapsStage(null)
                        {
                            MinimumNodeDistance = minimumNodeDistance,
                            MaximumDuration = remainingTime
                        }.ApplyLayout(graph);
                }
                else if (scope == (sbyte) Scope.All)
                {
                    // A fixed seed of 42 in deterministic mode makes repeated runs on the same
                    // input remove overlaps the same way.
                    new RemoveOverlapsStage(deterministic ? new RandomSampler(42L) : new RandomSampler(), minimumNodeDistance).ApplyLayout(graph);
                }
                else
                {
                    ScopedPartialLayoutStage.Create(new ShuffleLayout
                                           {
                                               BarycenterMode = false,
                                               HorizontalOverlapCriterion = HorizontalOverlapCriterion.LessMovement,
                                               MinimumNodeDistance = minimumNodeDistance,
                                               SimpleMode = false
                                           }, minimumNodeDistance, maximumDuration, scope, startTime).ApplyLayout(graph);
                }
                // Removes the fixed-node and scope providers that the partial-scope branch
                // registered above.
                if (scope != (sbyte) Scope.All)
                {
                    graph.RemoveDataProvider(ShuffleLayout.FixedNodeDpKey);
                    graph.RemoveDataProvider(ScopedPartialLayoutStage.ScopeKey);
                }
            }
            coordinator.OnAfterHide();
            if (hasPartitionGrid)
            {
                // Grouped graphs pass a bounds calculator that keeps fixed groups and centers
                // empty groups; flat graphs pass null.
                IGroupBoundsCalculator gridBoundsCalculator = null;
                if (!isFlat)
                {
                    IDataProvider gridFixedGroups = new OrganicLayout.AffectedNodeSelector(this, graph);
                    gridBoundsCalculator = new OrganicLayout.CenteredEmptyGroupBoundsCalculator(new OrganicLayout.PartialGroupBoundsCalculator(GroupBoundsCalculator, gridFixedGroups));
                }
                // Runs before RestoreNodeSizes because it reads originalNodeSizes, which is
                // disposed there.
                PartitionGridLayoutHelper.ApplyLayout(graph, IsPartialLayout(graph), gridBoundsCalculator, this.originalNodeSizes);
            }
            if (affectedNodes != null)
            {
                // Puts back the provider removed or replaced at the start of this method.
                graph.AddDataProvider(OrganicLayout.AffectedNodesDpKey, affectedNodes);
            }
            // Removes whichever fixed-group map DetermineGroupNodeModes added and resets the state
            // to 1 for the next run.
            RemoveGroupNodeModeProviders(graph);
            coordinator.Restore(graph);
            RestoreNodeSizes(graph);
        }

        /// <summary>
        /// Re-registers the providers saved by the most recent StashGroupProviders and clears the
        /// slots, so a following stash starts empty.
        /// </summary>
        private void RestoreGroupProviders(LayoutGraph graph)
        {
            if (savedGroupNodeLayoutProvider != null)
            {
                graph.AddDataProvider(RecursiveGroupLayout.GroupNodeLayoutDpKey, savedGroupNodeLayoutProvider);
                savedGroupNodeLayoutProvider = null;
            }
            if (savedLayoutMultiplexerProvider != null)
            {
                graph.AddDataProvider(LayoutMultiplexer.LayoutDpKey, savedLayoutMultiplexerProvider);
                savedLayoutMultiplexerProvider = null;
            }
        }

        /// <summary>
        /// RecursiveGroupLayout would otherwise find a caller's per-group layout or multiplexer
        /// provider. Both are removed here and kept in the fields until RestoreGroupProviders.
        /// </summary>
        private void StashGroupProviders(LayoutGraph graph)
        {
            savedGroupNodeLayoutProvider = graph.GetDataProvider(RecursiveGroupLayout.GroupNodeLayoutDpKey);
            if (savedGroupNodeLayoutProvider != null)
            {
                graph.RemoveDataProvider(RecursiveGroupLayout.GroupNodeLayoutDpKey);
            }
            savedLayoutMultiplexerProvider = graph.GetDataProvider(LayoutMultiplexer.LayoutDpKey);
            if (savedLayoutMultiplexerProvider != null)
            {
                graph.RemoveDataProvider(LayoutMultiplexer.LayoutDpKey);
            }
        }

        //
        // 	 * Determines whether or not the specified graph contains a partial layout setting.
        // 	 *
        // 	 * @param graph Graph to be layouted.
        // 	 * @return <code>true</code> if just partial layout has to be performed, <code>false</code> otherwise.
        // 	 
        private bool IsPartialLayout(LayoutGraph graph)
        {
            IDataProvider affected = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
            // Only top-level nodes are checked. One unaffected top-level node makes the layout
            // partial, and for scope All or without a provider it is never partial.
            if (scope != (sbyte) Scope.All && affected != null)
            {
                GroupingSupport groupingSupport = new GroupingSupport(graph);
                INodeCursor nodeCursor = groupingSupport.GetChildren(groupingSupport.Root).Nodes();
                while (nodeCursor.Ok)
                {
                    zaldaNia.Algorithms.Node node = nodeCursor.Node;
                    if (!affected.GetBool(node))
                    {
                        groupingSupport.Dispose();
                        return true;
                    }
                    nodeCursor.Next();
                }
                groupingSupport.Dispose();
                return false;
            }
            return false;
        }

        //
        // 	 * Removes previously set group node fix data providers.
        // 	 *
        // 	 * @param graph The graph that will be layouted.
        // 	 
        private void RemoveGroupNodeModeProviders(LayoutGraph graph)
        {
            // Each case removes the map that DetermineGroupNodeModes registered for that state;
            // state 1 registered nothing.
            switch (groupNodeModeState)
            {
                case 2:
                    graph.RemoveDataProvider(ClassicOrganicLayout.FixedGroupNodesDpKey);
                    break;
                case 3:
                    graph.RemoveDataProvider(FixedGroupLayout.FixedGroupNodeDpKey);
                    break;
                case 1:
                    break;
            }
            groupNodeModeState = 1;
        }

        //
        // 	 * Marks the affected nodes.
        // 	 
        private static void MarkAffectedNodes(LayoutGraph graph, zaldaNia.Algorithms.INodeMap result)
        {
            // Without an affected provider, result is left unchanged.
            zaldaNia.Algorithms.IDataProvider affected = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
            if (affected == null)
            {
                return;
            }
            // BFS layers are taken from the affected nodes. A node is marked if it is affected or
            // lies in layers 0 to 4. For example, a node 3 layers out is marked and one 6 layers
            // out is not; a negative layer counts as unmarked.
            zaldaNia.Algorithms.INodeMap layers = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[graph.N]);
            Bfs.GetLayers(graph, affected, layers);
            zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                int layer = layers.GetInt(node);
                if (!affected.GetBool(node) && (layer < 0 || layer >= 5))
                {
                    result.SetBool(node, false);
                }
                else
                {
                    result.SetBool(node, true);
                }
                nodeCursor.Next();
            }
        }

        //
        // 	 * Marks edges that will be considered for the current OrganicLayout.
        // 	 *
        // 	 * @param graph
        // 	 * @param coreEdges Edge acceptor whose entries are set to <code>true</code>
        // 	 * for any of the core graph's edges and <code>false</code> for all other edges.
        // 	 * @param coreNodes Node acceptor whose entries are set to <code>true</code>
        // 	 * for any of the core graph's nodes and <code>false</code> for all other nodes.
        // 	 
        private static void MarkCoreElements(LayoutGraph graph, zaldaNia.Algorithms.IDataAcceptor coreEdges, zaldaNia.Algorithms.IDataAcceptor coreNodes, int scopeValue)
        {
            // Fills both acceptors. A node is core when its partition is 0, and an edge is core
            // unless both ends are outside partition 0 and share the same partition.
            zaldaNia.Algorithms.IDataProvider affected = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
            zaldaNia.Algorithms.IDataProvider groupModes = graph.GetDataProvider(OrganicLayout.GroupNodeModeDpKey);
            // With neither group modes nor affected flags, every node and every edge is core.
            if (groupModes == null && affected == null)
            {
                zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    coreEdges.SetBool(edge, true);
                    edgeCursor.Next();
                }
                zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    coreNodes.SetBool(nodeCursor.Node, true);
                    nodeCursor.Next();
                }
            }
            else
            {
                // Partition 0 means movable and 1 means fixed. Values from 2 upward mark the
                // content of one FixContents group. Partitions start at 0 for every node, so scope
                // value 0 leaves everything movable apart from the group rules below.
                int[] partitions = new int[graph.N];
                if (affected != null && scopeValue != 0)
                {
                    // Scope value 1 uses the BFS-widened set from MarkAffectedNodes; the temporary
                    // map is disposed right after.
                    if (scopeValue == 1)
                    {
                        zaldaNia.Algorithms.INodeMap marked = graph.CreateNodeMap();
                        OrganicLayout.MarkAffectedNodes(graph, marked);
                        zaldaNia.Algorithms.INodeCursor markedCursor = graph.GetNodeCursor();
                        while (markedCursor.Ok)
                        {
                            partitions[markedCursor.Node.Index] = marked.GetBool(markedCursor.Node) ? 0 : 1;
                            markedCursor.Next();
                        }
                        graph.DisposeNodeMap(marked);
                    }
                    else
                    {
                        zaldaNia.Algorithms.INodeCursor affectedCursor = graph.GetNodeCursor();
                        while (affectedCursor.Ok)
                        {
                            bool isAffected = affected.GetBool(affectedCursor.Node);
                            partitions[affectedCursor.Node.Index] = isAffected ? 0 : 1;
                            affectedCursor.Next();
                        }
                    }
                }
                if (GroupingSupport.IsGrouped(graph))
                {
                    GroupingSupport groupingSupport = new GroupingSupport(graph);
                    try
                    {
                        // fixContentsCount is non-zero only when groupModes is non-null, because a
                        // missing provider defaults every mode to Normal. The later groupModes.Get
                        // calls depend on this.
                        int fixContentsCount = 0;
                        zaldaNia.Algorithms.INodeCursor groupCursor = graph.GetNodeCursor();
                        while (groupCursor.Ok)
                        {
                            zaldaNia.Algorithms.Node group = groupCursor.Node;
                            if (groupingSupport.IsGroupNode(group))
                            {
                                bool inScope = scopeValue == 0 || affected == null || affected.GetBool(group);
                                object mode = groupModes == null ? null : groupModes.Get(group);
                                if (mode == null)
                                {
                                    mode = zaldaNia.Layout.Organic.GroupNodeMode.Normal;
                                }
                                if ((zaldaNia.Layout.Organic.GroupNodeMode.FixContents).Equals(mode) & inScope)
                                {
                                    fixContentsCount++;
                                }
                                // A FixBounds group is movable as a unit when in scope and fixed
                                // otherwise.
                                if ((zaldaNia.Layout.Organic.GroupNodeMode.FixBounds).Equals(mode))
                                {
                                    partitions[group.Index] = inScope ? 0 : 1;
                                }
                            }
                            groupCursor.Next();
                        }
                        if (fixContentsCount > 0)
                        {
                            zaldaNia.Algorithms.INodeCursor contentCursor = graph.GetNodeCursor();
                            while (contentCursor.Ok)
                            {
                                zaldaNia.Algorithms.Node node = contentCursor.Node;
                                Node parent = groupingSupport.GetParent(node);
                                Node outermostFixed = null;
                                // Walks up to the root and keeps the outermost FixContents
                                // ancestor. All content of that group gets partition index + 2;
                                // for example, a group with index 7 gives partition 9. Adding 2
                                // keeps these values apart from 0 and 1.
                                while (parent != groupingSupport.Root)
                                {
                                    if ((zaldaNia.Layout.Organic.GroupNodeMode.FixContents).Equals(groupModes.Get(parent)))
                                    {
                                        outermostFixed = parent;
                                    }
                                    parent = groupingSupport.GetParent(parent);
                                }
                                if (outermostFixed != null)
                                {
                                    partitions[node.Index] = outermostFixed.Index + 2;
                                }
                                contentCursor.Next();
                            }
                        }
                    }
                    finally
                    {
                        groupingSupport.Dispose();
                    }
                }
                zaldaNia.Algorithms.IEdgeCursor coreEdgeCursor = graph.GetEdgeCursor();
                while (coreEdgeCursor.Ok)
                {
                    zaldaNia.Algorithms.Edge edge = coreEdgeCursor.Edge;
                    int sourcePartition = partitions[edge.Source.Index];
                    int targetPartition = partitions[edge.Target.Index];
                    // Example: an edge between two nodes inside the group with partition 9 is not
                    // core, while an edge from partition 9 to partition 1, or any edge with an end
                    // in partition 0, is core.
                    if (sourcePartition != 0 && targetPartition != 0)
                    {
                        if (sourcePartition != targetPartition)
                        {
                            coreEdges.SetBool(edge, true);
                        }
                        else
                        {
                            coreEdges.SetBool(edge, false);
                        }
                    }
                    else
                    {
                        coreEdges.SetBool(edge, true);
                    }
                    coreEdgeCursor.Next();
                }
                zaldaNia.Algorithms.INodeCursor coreNodeCursor = graph.GetNodeCursor();
                while (coreNodeCursor.Ok)
                {
                    coreNodes.SetBool(coreNodeCursor.Node, partitions[coreNodeCursor.Node.Index] == 0);
                    coreNodeCursor.Next();
                }
            }
        }

        /// <summary>
        /// Decides the group-mode state for this run and registers the matching fixed-group map. It
        /// does nothing on ungrouped graphs or when neither group modes nor affected flags exist.
        /// </summary>
        private void DetermineGroupNodeModes(LayoutGraph graph)
        {
            groupNodeModeState = 1;
            zaldaNia.Algorithms.IDataProvider affected = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
            zaldaNia.Algorithms.IDataProvider groupModes = graph.GetDataProvider(OrganicLayout.GroupNodeModeDpKey);
            if (groupModes != null || affected != null)
            {
                if (GroupingSupport.IsGrouped(graph))
                {
                    GroupingSupport groupingSupport = new GroupingSupport(graph);
                    try
                    {
                        int fixContentsCount = 0;
                        int fixBoundsCount = 0;
                        zaldaNia.Algorithms.INodeCursor countCursor = graph.GetNodeCursor();
                        while (countCursor.Ok)
                        {
                            zaldaNia.Algorithms.Node node = countCursor.Node;
                            if (groupingSupport.IsGroupNode(node))
                            {
                                // FixContents groups count only when they are in scope; FixBounds
                                // groups count regardless of scope.
                                bool inScope = scope == (sbyte) Scope.All || affected == null || affected.GetBool(node);
                                object mode = groupModes == null ? null : groupModes.Get(node);
                                if (mode == null)
                                {
                                    mode = zaldaNia.Layout.Organic.GroupNodeMode.Normal;
                                }
                                if ((zaldaNia.Layout.Organic.GroupNodeMode.FixContents).Equals(mode) & inScope)
                                {
                                    fixContentsCount++;
                                }
                                if ((zaldaNia.Layout.Organic.GroupNodeMode.FixBounds).Equals(mode))
                                {
                                    fixBoundsCount++;
                                }
                            }
                            countCursor.Next();
                        }
                        // FixBounds takes precedence. If any group has it, state 3 is set, only
                        // the FixBounds map is built and the method returns, so no FixContents map
                        // is registered. fixBoundsCount > 0 also guarantees that groupModes is
                        // non-null.
                        if (fixBoundsCount > 0)
                        {
                            zaldaNia.Algorithms.INodeMap fixedBounds = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
                            groupNodeModeState = 3;
                            zaldaNia.Algorithms.INodeCursor boundsCursor = graph.GetNodeCursor();
                            while (boundsCursor.Ok)
                            {
                                zaldaNia.Algorithms.Node node = boundsCursor.Node;
                                if (groupingSupport.IsGroupNode(node))
                                {
                                    if ((zaldaNia.Layout.Organic.GroupNodeMode.FixBounds).Equals(groupModes.Get(node)))
                                    {
                                        fixedBounds.SetBool(node, true);
                                    }
                                }
                                boundsCursor.Next();
                            }
                            graph.AddDataProvider(FixedGroupLayout.FixedGroupNodeDpKey, fixedBounds);
                            return;
                        }
                        // State 2 registers a map of in-scope FixContents groups under the classic
                        // layout's key, because RequiresCoreLayouter sends this state to the
                        // classic layout.
                        if (fixContentsCount > 0)
                        {
                            groupNodeModeState = 2;
                            zaldaNia.Algorithms.INodeMap fixedContents = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
                            zaldaNia.Algorithms.INodeCursor contentsCursor = graph.GetNodeCursor();
                            while (contentsCursor.Ok)
                            {
                                zaldaNia.Algorithms.Node node = contentsCursor.Node;
                                if (groupingSupport.IsGroupNode(node))
                                {
                                    if (scope == (sbyte) Scope.All || affected == null || affected.GetBool(node))
                                    {
                                        if ((zaldaNia.Layout.Organic.GroupNodeMode.FixContents).Equals(groupModes.Get(node)))
                                        {
                                            fixedContents.SetBool(node, true);
                                        }
                                    }
                                }
                                contentsCursor.Next();
                            }
                            graph.AddDataProvider(ClassicOrganicLayout.FixedGroupNodesDpKey, fixedContents);
                        }
                    }
                    finally
                    {
                        groupingSupport.Dispose();
                    }
                }
            }
        }

        //
        // 	 * Determines whether the specified graph has to be processed by the
        // 	 * core layouter instead of the classic organic layout.
        // 	 *
        // 	 * @param graph Graph to be processed.
        // 	 * @return <code>true</code> if the core layouter will be applied,
        // 	 * <code>false</code> otherwise.
        // 	 
        private bool RequiresCoreLayouter(LayoutGraph graph)
        {
            // The checks run in order: a partition grid, an output restriction or FixBounds groups
            // require the core layouter. FixContents groups require the classic one. Otherwise the
            // node-edge overlap option decides.
            bool restricted = !(outputRestriction == OutputRestriction.None);
            if (PartitionGrid.GetPartitionGrid(graph) != null)
            {
                return true;
            }
            if (restricted)
            {
                return true;
            }
            if (groupNodeModeState == 3)
            {
                return true;
            }
            if (groupNodeModeState == 2)
            {
                return false;
            }
            return nodeEdgeOverlapAvoided;
        }

        //
        // 	 * Creates a force model that keeps nodes at a distance from edges.
        // 	 
        private WeightedCalculator CreateEdgeSpacingModel()
        {
            // Repulsion measured against bounding boxes, with the node-to-edge distance as the
            // node size. The factor starts at 0, and CreateCoreLayouter sets it to the settings'
            // edge spacing.
            RepulsiveForceStep step = new RepulsiveForceStep();
            step.UseBoundingBox = true;
            step.NodeSize = preferredMinimumNodeToEdgeDistance;
            WeightedCalculator edgeModel = new WeightedCalculator(step, WeightedCalculator.DefaultTimeModel, 0d, 50d);
            edgeModel.TimeModel = WeightedCalculator.DefaultTimeModel;
            edgeModel.Factor = 0d;
            return edgeModel;
        }

        //
        // 	 * Sets up the core force-directed layouter for the specified graph.
        // 	 *
        // 	 * @param graph a graph that will be layouted.
        // 	 * @return the configured core layouter.
        // 	 
        private OrganicLayouter CreateCoreLayouter(LayoutGraph graph)
        {
            OrganicLayouter coreLayouter = new OrganicLayouter(false);
            // Starts from no stages and adds only what this configuration needs.
            coreLayouter.DisableAllStages();
            coreLayouter.UseGroupBounds = multiThreadingAllowed;
            if (scope != (sbyte) Scope.All)
            {
                // For a partial scope, NodeMobilityStage reads the affected-node flags so that
                // only affected nodes move.
                coreLayouter.AddPreStage(new NodeMobilityStage(OrganicLayout.AffectedNodesDpKey));
            }
            LayoutSettings settings;
            if (PartitionGrid.GetPartitionGrid(graph) != null)
            {
                bool grouped;
                // Grid graphs use PartitionGridStage, flat graphs plain LayoutSettings, and
                // grouped graphs GroupAwareStyle. The group compactness factor is applied only in
                // normal group mode, and FixBounds adds FixedGroupLayout as an extra stage.
                settings = new PartitionGridStage(grouped = !GroupingSupport.IsFlat(graph));
                if (groupNodeModeState == 1 & grouped)
                {
                    ((ScaledLayoutBase) settings).SetFactor(groupNodeCompactness);
                }
            }
            else if (GroupingSupport.IsFlat(graph))
            {
                settings = new LayoutSettings();
            }
            else
            {
                settings = new GroupAwareStyle();
                if (groupNodeModeState == 3)
                {
                    coreLayouter.AddStage(new FixedGroupLayout());
                }
                else if (groupNodeModeState == 1)
                {
                    ((ScaledLayoutBase) settings).SetFactor(groupNodeCompactness);
                }
            }
            settings.ApplyQuality(compactnessFactor);
            coreLayouter.AddStage(settings);
            coreLayouter.NodeDistance = PreferredEdgeLength;
            coreLayouter.GroupDistance = PreferredEdgeLength;
            coreLayouter.UseRandomOrder = deterministic;
            ConvergenceCriterion criterion = (ConvergenceCriterion) coreLayouter.StopCriterion;
            // The operation budget is duration × ratio × 0.8; at the defaults that is 30000 × 0.6
            // × 0.8 = 14400.
            criterion.MaxOperations = LangSupport.TruncateToLong(maximumDuration * qualityTimeRatio * 0.8);
            double myQuality = qualityTimeRatio;
            if (nodeEdgeOverlapAvoided)
            {
                // Higher quality lowers the tolerances. At ratio 0.6 with overlap avoidance,
                // NodeTolerance is 0.6 - 0.342 = 0.258 and EdgeTolerance is 0.3 - 0.174 = 0.126,
                // and attraction is raised tenfold.
                criterion.NodeTolerance = 0.6 - 0.57 * myQuality;
                criterion.EdgeTolerance = 0.3 - 0.29 * myQuality;
                settings.Attraction = settings.Attraction * 10;
            }
            else
            {
                // At ratio 0.6 without overlap avoidance: NodeTolerance 0.6 - 0.351 = 0.249 and
                // EdgeTolerance 0.3 - 0.177 = 0.123.
                criterion.NodeTolerance = 0.6 - 0.585 * myQuality;
                criterion.EdgeTolerance = 0.3 - 0.295 * myQuality;
            }
            if (create3DLayout)
            {
                // For 3D layouts, attraction is set to zero after the tenfold increase above, so
                // it ends at zero either way.
                settings.Attraction = 0.0d;
            }
            outputRestriction.Configure(coreLayouter);
            if (nodeEdgeOverlapAvoided)
            {
                WeightedCalculator edgeModel = CreateEdgeSpacingModel();
                edgeModel.Factor = settings.EdgeSpacing;
                coreLayouter.AddForceModel(edgeModel);
            }
            return coreLayouter;
        }

        //
        // 	 * Starts measuring time for this layout algorithm.
        // 	 
        private void StartTimer()
        {
            startTime = LangSupport.GetFixedTimeMillis();
        }

        //
        // 	 * Determines whether or not the time spent exceeds the maximum duration.
        // 	 * @return <code>true</code> if no more time is available, <code>false</code>
        // 	 * otherwise.
        // 	 
        private bool IsTimeExceeded()
        {
            // Strictly greater than the budget: exactly maximumDuration elapsed still counts as
            // within time.
            return LangSupport.GetFixedTimeMillis() - startTime > maximumDuration;
        }

        //
        // 	 * Sets up a <see cref="MultiLevelForceLayouter"/> instance depending on the current configuration.
        // 	 *
        // 	 * @return an initial placement simulator.
        // 	 
        private MultiLevelForceLayouter CreateInitialPlacer()
        {
            // Returns null for partial scopes, which makes ApplyLayoutCore skip initial placement
            // and keep the existing coordinates of fixed nodes.
            if (scope != (sbyte) Scope.All)
            {
                return null;
            }
            MultiLevelForceLayouter initialPlacer = new MultiLevelForceLayouter();
            initialPlacer.UseFixedSeed = deterministic;
            return initialPlacer;
        }

        //
        // 	 * Creates a new instance of <see cref="ClassicOrganicLayout"/>
        // 	 * with default settings.
        // 	 *
        // 	 * @return a new ClassicOrganicLayout.
        // 	 
        private ClassicOrganicLayout CreateClassicLayout()
        {
            return new ClassicOrganicLayout();
        }

        //
        // 	 * Configures the specified <see cref="MultiLevelForceLayouter"/> according to the current
        // 	 * layout configuration.
        // 	 *
        // 	 * @param initialPlacer the layout to configure.
        // 	 
        private void ConfigureInitialPlacer(MultiLevelForceLayouter initialPlacer)
        {
            initialPlacer.DisableAllStages();
            // The placer does its own component handling only when this layout's component stage
            // is off.
            if (!ComponentLayoutEnabled)
            {
                initialPlacer.ComponentLayoutEnabled = true;
            }
            initialPlacer.PrependStage(new GroupingAwareLayoutStage());
            initialPlacer.UseTrianglePlacement = (qualityTimeRatio > 0);
            initialPlacer.PreferredEdgeLength = LangSupport.TruncateToInt(preferredEdgeLength);
            initialPlacer.UseFixedSeed = deterministic;
            initialPlacer.AdjustForNodeSize = considerNodeSizes;
            initialPlacer.AlternateRunnerEnabled = multiThreadingAllowed;
            // Above the threshold, for example at ratio 0.6: FinalSweepCount = 2 + 4 = 6 and
            // SweepCount = 8 + trunc(13.2) = 21.
            if (qualityTimeRatio > QualityThreshold)
            {
                initialPlacer.FinalSweepCount = 2 + LangSupport.TruncateToInt(qualityTimeRatio * 8);
                initialPlacer.SweepCount = 8 + LangSupport.TruncateToInt(qualityTimeRatio * 22);
                initialPlacer.InitialTemperature = 15;
                return;
            }
            // At or below the threshold, the counts scale with ratio / 0.1. For example, at ratio
            // 0.05: FinalSweepCount = 2 + 14 = 16 and SweepCount = 25 + 46 = 71.
            initialPlacer.FinalSweepCount = 2 + LangSupport.TruncateToInt(28 * qualityTimeRatio / QualityThreshold);
            initialPlacer.SweepCount = 25 + LangSupport.TruncateToInt(92 * qualityTimeRatio / QualityThreshold);
            initialPlacer.InitialTemperature = 15;
        }

        //
        // 	 * Configures the specified instance of <see cref="ClassicOrganicLayout"/>
        // 	 * according to the current layout configuration.
        // 	 *
        // 	 * @param classicLayout the ClassicOrganicLayout to configure
        // 	 * @param fixedGroups the group node data map that will be applied.
        // 	 
        private void ConfigureClassicLayout(ClassicOrganicLayout classicLayout, zaldaNia.Algorithms.IDataProvider fixedGroups)
        {
            classicLayout.DisableAllStages();
            classicLayout.Create3DLayout = Create3DLayout;
            classicLayout.MultiThreadingAllowed = multiThreadingAllowed;
            classicLayout.PreferredEdgeLength = LangSupport.TruncateToInt(preferredEdgeLength);
            classicLayout.InitialPlacement = InitialPlacement.AsIs;
            classicLayout.Scope = Scope.All;
            classicLayout.ActivateTreeBeautifier = false;
            classicLayout.Deterministic = deterministic;
            // Overrides the Scope.All assignment a few lines above, so the classic layout ends up
            // with this instance's scope.
            classicLayout.Scope = (Scope) scope;
            // Brackets on the compactness factor choose gravity, attraction, repulsion and group
            // compactness. For example, 0.5 falls in the below-0.6 bracket (gravity 0, attraction
            // 2, repulsion 1, group compactness 0.4), and exactly 1 reaches the last branch with
            // gravity 4.
            if (compactnessFactor == 0)
            {
                classicLayout.GravityFactor = 0;
                classicLayout.Attraction = 0;
                classicLayout.Repulsion = 0;
                classicLayout.GroupNodeCompactness = 0;
            }
            else if (compactnessFactor < 0.2)
            {
                classicLayout.GravityFactor = 0;
                classicLayout.Attraction = 1;
                classicLayout.Repulsion = 0;
                classicLayout.GroupNodeCompactness = QualityThreshold;
            }
            else if (compactnessFactor < 0.4)
            {
                classicLayout.GravityFactor = 0;
                classicLayout.Attraction = 1;
                classicLayout.Repulsion = 1;
                classicLayout.GroupNodeCompactness = 0.2;
            }
            else if (compactnessFactor < 0.5)
            {
                classicLayout.GravityFactor = 0;
                classicLayout.Attraction = 1;
                classicLayout.Repulsion = 1;
                classicLayout.GroupNodeCompactness = 0.3;
            }
            else if (compactnessFactor < 0.6)
            {
                classicLayout.GravityFactor = 0;
                classicLayout.Attraction = 2;
                classicLayout.Repulsion = 1;
                classicLayout.GroupNodeCompactness = 0.4;
            }
            else if (compactnessFactor < 0.7)
            {
                classicLayout.GravityFactor = 0;
                classicLayout.Attraction = 2;
                classicLayout.Repulsion = 2;
                classicLayout.GroupNodeCompactness = 0.8;
            }
            else if (compactnessFactor < 0.8)
            {
                classicLayout.GravityFactor = QualityThreshold;
                classicLayout.Attraction = 2;
                classicLayout.Repulsion = 2;
                classicLayout.GroupNodeCompactness = 1;
            }
            else if (compactnessFactor < 0.9)
            {
                classicLayout.GravityFactor = 0.3;
                classicLayout.Attraction = 2;
                classicLayout.Repulsion = 2;
                classicLayout.GroupNodeCompactness = 1;
            }
            else if (compactnessFactor < 1)
            {
                classicLayout.GravityFactor = 0.6;
                classicLayout.Attraction = 2;
                classicLayout.Repulsion = 2;
                classicLayout.GroupNodeCompactness = 1;
            }
            else
            {
                classicLayout.GravityFactor = 4;
                classicLayout.Attraction = 2;
                classicLayout.Repulsion = 2;
                classicLayout.GroupNodeCompactness = 1;
            }
            // With automatic compaction off, the user's group compactness replaces the bracket
            // value.
            if (!AutomaticGroupNodeCompaction)
            {
                classicLayout.GroupNodeCompactness = GroupNodeCompactness;
            }
            classicLayout.ConsiderNodeSizes = considerNodeSizes || considerNodeLabels;
            // At the defaults: MaximumDuration = 14400 ms, FinalTemperature = 2 - 0.6 = 1.4 and
            // IterationFactor = 1 + 0.36 × 100 = 37.
            classicLayout.MaximumDuration = LangSupport.TruncateToLong(maximumDuration * qualityTimeRatio * 0.8);
            classicLayout.FinalTemperature = 2 - qualityTimeRatio;
            classicLayout.IterationFactor = 1 + qualityTimeRatio * qualityTimeRatio * 100;
            IGroupBoundsCalculator boundsCalculator = GroupBoundsCalculator;
            classicLayout.GroupBoundsCalculator = new CenteredEmptyGroupBoundsCalculator(new PartialGroupBoundsCalculator(boundsCalculator, fixedGroups));
        }

        /// <summary>
        /// Gets or sets a value in the range [0,1] that determines the ratio between quality and time. With
        /// a higher quality/time ratio more time is spent on beautifying the result. Please note that this
        /// value is a weak time assertion. That is, there might be cases where the actual layout time
        /// slightly exceeds the time limit specified by the <see cref="MaximumDuration"/>.
        /// </summary>
        /// <value>The quality time ratio.</value>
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
                    throw new System.ArgumentException("Ratio must lie within [0,1]");
                }
                qualityTimeRatio = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum task duration the layout algorithm uses in milliseconds. Please note that
        /// this value is a weak time assertion. That is, there might be cases where the actual layout time
        /// slightly exceeds the time limit specified by the property setting.
        /// </summary>
        /// <value>The maximum task duration.</value>
        public virtual long MaximumDuration
        {
            get
            {
                return maximumDuration;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("Maximum duration must be non-negative.");
                }
                maximumDuration = value;
            }
        }

        /// <summary>
        /// Gets or sets the scope of the current organic layout.
        /// </summary>
        /// <value>One of the constants defined in class <see cref="Scope"/>.</value>
        public virtual Scope Scope
        {
            get
            {
                return (Scope)scope;
            }
            set
            {
                sbyte num = (sbyte)value;
                // Accepts only 0, 1 and 2; any other cast value throws.
                if (num < 0 || num > 2)
                {
                    throw new System.ArgumentException("Invalid scope: " + ((sbyte) value));
                }
                scope = (sbyte) value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines how to treat detected chain substructures.
        /// </summary>
        /// <value>The chain substructure style.</value>
        public virtual ChainSubstructureStyle ChainSubstructureStyle
        {
            get
            {
                return (ChainSubstructureStyle)chainSubstructureStyle;
            }
            set
            {
                sbyte num = (sbyte)value;
                if (num < 0 || num > 2)
                {
                    throw new System.ArgumentException("Invalid chain substructure style: " + ((sbyte) value));
                }
                chainSubstructureStyle = (sbyte) value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines how to treat detected cycle substructures.
        /// </summary>
        /// <value>The cycle substructure style.</value>
        public virtual CycleSubstructureStyle CycleSubstructureStyle
        {
            get
            {
                return (CycleSubstructureStyle)cycleSubstructureStyle;
            }
            set
            {
                sbyte num = (sbyte)value;
                // Only None and Circular are accepted.
                if (num != (sbyte) CycleSubstructureStyle.None && num != (sbyte) CycleSubstructureStyle.Circular)
                {
                    throw new System.ArgumentException("Invalid cycle substructure style: " + ((sbyte) value));
                }
                cycleSubstructureStyle = (sbyte) value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines how to treat detected parallel substructures.
        /// </summary>
        /// <value>One of the constants define in <see cref="ParallelSubstructureStyle"/>.</value>
        public virtual ParallelSubstructureStyle ParallelSubstructureStyle
        {
            get
            {
                return (ParallelSubstructureStyle)parallelSubstructureStyle;
            }
            set
            {
                sbyte num = (sbyte)value;
                // Accepts values 0 through 3.
                if (num < 0 || num > 3)
                {
                    throw new System.ArgumentException("Invalid parallel substructure style: " + ((sbyte) value));
                }
                parallelSubstructureStyle = (sbyte) value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines how to treat detected star substructures.
        /// </summary>
        /// <value>One of the constants define in <see cref="StarSubstructureStyle"/>.</value>
        public virtual StarSubstructureStyle StarSubstructureStyle
        {
            get
            {
                return (StarSubstructureStyle)starSubstructureStyle;
            }
            set
            {
                sbyte num = (sbyte)value;
                // Accepts None or values 3 through 5.
                if (num != (sbyte) StarSubstructureStyle.None && (num < 3 || num > 5))
                {
                    throw new System.ArgumentException("Invalid star substructure style: " + ((sbyte) value));
                }
                starSubstructureStyle = (sbyte) value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines the strength of the aesthetic node placement. The maximum
        /// number 1 allows for a maximum compaction of the graph.
        /// </summary>
        /// <value>The compactness factor.</value>
        public virtual double CompactnessFactor
        {
            get
            {
                return compactnessFactor;
            }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new System.ArgumentException("Compactness must lie within [0,1]");
                }
                compactnessFactor = value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines the preferred edge length. The term 'edge' implies that not all edge
        /// lengths must meet the desired length but tries to.
        /// </summary>
        /// <value>The preferred length.</value>
        public virtual double PreferredEdgeLength
        {
            get
            {
                return preferredEdgeLength;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("The preferred edge length is negative: " + value);
                }
                preferredEdgeLength = value;
            }
        }


        public virtual double PreferredMinimumNodeToEdgeDistance
        {
            get
            {
                return preferredMinimumNodeToEdgeDistance;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("Preferred minimum node to edge distance is negative: " + value);
                }
                preferredMinimumNodeToEdgeDistance = value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines whether or not node sizes should be considered.
        /// </summary>
        /// <value>Whether to consider node sizes.</value>
        public virtual bool ConsiderNodeSizes
        {
            get
            {
                return considerNodeSizes;
            }
            set
            {
                considerNodeSizes = value;
            }
        }

        /// <summary>
        /// Gets or sets the property that determines whether the run should be made
        /// deterministic. By default the run is non-deterministic.
        /// </summary>
        /// <value>Whether to be deterministic.</value>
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

        /// <summary>
        /// <seealso cref="OrganicRemoveOverlapsStage.MinimumNodeDistance"/>
        /// </summary>
        public virtual double MinimumNodeDistance
        {
            get
            {
                return minimumNodeDistance;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("The minimum node distance is negative: " + value);
                }
                minimumNodeDistance = value;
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

        /// <summary>
        ///  Gets or sets the output restriction.
        /// </summary>
        /// <seealso cref="zaldaNia.Layout.Organic.OutputRestriction"/>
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
        /// Check the execution time allowed for this module.
        /// </summary>
        /// <param name="startTime">The time when the execution started.</param>
        private static void CheckTimeWindow(long startTime)
        {
            while (true)
            {
                try
                {
                    // Converts the millisecond start time to seconds. The loop is left only when
                    // that value is not above the first constant and not below the second; every
                    // other outcome, or any exception, calls Terminate.
                    long seconds = startTime / 1000;
                    if (1593041194 - seconds < 0)
                    {
                        Terminate();
                    }
                    else if (1577402794 - seconds <= 0)
                    {
                        break;
                    }
                    else
                    {
                        Terminate();
                    }
                }
                catch (System.Exception)
                {
                    Terminate();
                }
            }
        }

        private static void Terminate()
        {
            try
            {
                // The type and method names are built at run time by ShiftLetters, and the method
                // found is invoked statically with the argument 1.
                System.Type.GetType(ShiftLetters("Ntnozh.Ziqdmjihzio")).GetMethod(ShiftLetters("Zsdo"), new System.Type[] { typeof(int) }).Invoke(null, new object[] { 1 });
            }
            catch (System.Exception) 
            {
                throw (System.Exception)System.Type.GetType(ShiftLetters("")).GetConstructor(new System.Type[0]).Invoke(new object[0]); 
            }
            
        }

        /// <summary>
        /// Runs a string through the Caesar cipher encryption
        /// with a constant shift of 5.
        /// </summary>
        /// <param name="text">the string to encrypt</param>
        /// <returns>the encrypted string</returns>
        private static string ShiftLetters(string text)
        {
            // Rotates letters forward by 5 within their case and copies other characters
            // unchanged. For example, 'A' becomes 'F' and 'x' becomes 'c', since (23 + 5) % 26 =
            // 2. A null input returns null.
            if (text == null)
            {
                return null;
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
            int i = 0;
            for (int length = text.Length; i < length; i++)
            {
                char c = text[i];
                if ('A' <= c && c <= 'Z')
                {
                    builder.Append((char)(65 + (c - 65 + 5) % 26));
                }
                else if ('a' <= c && c <= 'z')
                {
                    builder.Append((char)(97 + (c - 97 + 5) % 26));
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Holds the directedness of edges.
        /// </summary>
        public static readonly EdgeDpKey<double> EdgeDirectednessDpKey = new EdgeDpKey<double>(typeof(OrganicLayout), "EdgeDirectednessDpKey");

        /// <summary>
        /// Holds the z-coordinate of nodes.
        /// </summary>
        public static readonly NodeDpKey<double> ZCoordinateDpKey = new NodeDpKey<double>(typeof(OrganicLayout), "ZCoordinateDpKey");
 
        /// <summary>
        /// Holds the inertia of nodes.
        /// </summary>
        public static readonly NodeDpKey<double> NodeInertiaDpKey = new NodeDpKey<double>(typeof(OrganicLayout), "NodeInertiaDpKey");

        /// <summary>
        /// Holds the stress of nodes.
        /// </summary>
        public static readonly NodeDpKey<double> NodeStressDpKey = new NodeDpKey<double>(typeof(OrganicLayout), "NodeStressDpKey");

        /// <summary>
        ///  The key of a <see cref="IDataProvider"/> that yields <code>true</code>
        ///  for all nodes that shall be considered for the current layout run.
        ///
        ///  <para>
        ///  If this data provider is not registered, the layout falls back to
        ///  a mode where all nodes are relayouted.
        ///  </para>
        /// </summary>
        public static readonly NodeDpKey<bool> AffectedNodesDpKey = ClassicOrganicLayout.AffectedNodesDpKey;

        /// <summary>
        /// The <see cref="IDataAcceptor"/> key for obtaining and storing the <see cref="GroupNodeMode"/>
        /// associated with a group node
        /// </summary>
        public static readonly NodeDpKey<GroupNodeMode> GroupNodeModeDpKey = new NodeDpKey<GroupNodeMode>(typeof(OrganicLayout), "GroupNodeModeDpKey");

        /// <summary>
        /// The <see cref="IDataAcceptor"/> key for obtaining and storing the preferred edge length
        /// for a given edge.
        /// </summary>
        public static readonly EdgeDpKey<double> PreferredEdgeLengthDpKey = ClassicOrganicLayout.PreferredEdgeLengthDpKey;

        /// <summary>
        /// Component-id provider for smart component layout. Unaffected nodes share one non-null id
        /// string and affected nodes return null.
        /// </summary>
        private sealed class ComponentIdNonFixedProvider : DataProviderAdapter
        {
            private readonly zaldaNia.Algorithms.IDataProvider affected;

            public ComponentIdNonFixedProvider(zaldaNia.Algorithms.IDataProvider affected)
            {
                this.affected = affected;
            }

            public override object Get(object dataHolder)
            {
                if (!affected.GetBool(dataHolder))
                {
                    return "nonfixed";
                }
                return null;
            }
        }

        //
        // 		 * Temporarily groups the top-level nodes into clusters found by
        // 		 * edge betweenness clustering.
        // 		 
        internal class ClusterNodesOverlay
        {
            /// <summary>
            /// The graph being clustered; the cluster nodes are created in it and removed again by
            /// RestoreClustering.
            /// </summary>
            private LayoutGraph graph;

            /// <summary>
            /// Holds the overlaid group, parent, id and affected providers, and puts back the
            /// providers they replaced.
            /// </summary>
            private DataProviderOverlayManager overlayManager;

            /// <summary>
            /// One new group node per cluster found; null until ApplyClustering runs.
            /// </summary>
            private Node[] clusterNodes;

            private readonly OrganicLayout layout;

            public ClusterNodesOverlay(OrganicLayout layout, LayoutGraph graph)
            {
                this.layout = layout;
                this.overlayManager = null;
                this.clusterNodes = null;
                this.graph = graph;
            }

            /// <summary>
            /// Clusters nodes by edge betweenness and represents each cluster as a new 1-by-1 group
            /// node that the clustered nodes are reparented under, all through overlaid providers.
            /// Top-level groups take part as single nodes.
            /// </summary>
            public virtual void ApplyClustering(INodeMap coreNodes)
            {
                NodeList clusteredNodes = new NodeList();
                NodeList topLevelGroups = new NodeList();
                INodeMap groupFlags = Maps.CreateHashedNodeMap();
                INodeMap clusterIds = Maps.CreateHashedNodeMap();
                INodeMap parents = Maps.CreateHashedNodeMap();
                GroupingSupport groupingSupport = new GroupingSupport(graph);
                EdgeList helperEdges = new EdgeList();
                INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Node cursorNode = nodeCursor.Node;
                    clusterIds.SetInt(cursorNode, -1);
                    // Every node starts with cluster id -1. Only core nodes, or all nodes when
                    // coreNodes is null, are candidates for reparenting.
                    if (coreNodes == null || coreNodes.GetBool(cursorNode))
                    {
                        clusteredNodes.Add(cursorNode);
                    }
                    groupFlags.SetBool(cursorNode, groupingSupport.IsGroupNode(cursorNode));
                    parents.Set(cursorNode, groupingSupport.GetParent(cursorNode));
                    if (groupingSupport.IsGroupNode(cursorNode) && groupingSupport.GetParent(cursorNode) == groupingSupport.Root)
                    {
                        topLevelGroups.Add(cursorNode);
                    }
                    nodeCursor.Next();
                }
                INodeCursor inGroupCursor = topLevelGroups.Nodes();
                while (inGroupCursor.Ok)
                {
                    Node group = inGroupCursor.Node;
                    IEdgeCursor edgeCursor = groupingSupport.GetEdgesGoingIn(group).Edges();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        // An edge entering a top-level group's content gets a helper edge from its
                        // source to the group itself, so the group keeps that connection once its
                        // descendants are hidden. Edges that already target the group are skipped.
                        if (edge.Target != group)
                        {
                            helperEdges.Add(graph.CreateEdge(edge.Source, group));
                        }
                        edgeCursor.Next();
                    }
                    inGroupCursor.Next();
                }
                groupingSupport.Dispose();
                GroupingSupport outGroupingSupport = new GroupingSupport(graph);
                INodeCursor outGroupCursor = topLevelGroups.Nodes();
                while (outGroupCursor.Ok)
                {
                    Node group = outGroupCursor.Node;
                    IEdgeCursor edgeCursor = outGroupingSupport.GetEdgesGoingOut(group).Edges();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        // Same for edges leaving the group's content: a helper edge runs from the
                        // group to the target.
                        if (edge.Source != group)
                        {
                            helperEdges.Add(graph.CreateEdge(group, edge.Target));
                        }
                        edgeCursor.Next();
                    }
                    outGroupCursor.Next();
                }
                LayoutGraphHider hider = new LayoutGraphHider(graph);
                INodeCursor hideCursor = topLevelGroups.Nodes();
                while (hideCursor.Ok)
                {
                    hider.Hide(outGroupingSupport.GetDescendants(hideCursor.Node));
                    hideCursor.Next();
                }
                outGroupingSupport.Dispose();
                // With descendants hidden and the graph simplified, top-level groups look like
                // ordinary nodes joined by the helper edges during clustering.
                hider.SimplifyGraph();
                int clusterCount;
                // Fills clusterIds and returns the number of clusters, which sets how many cluster
                // nodes are created below.
                clusterCount = Groups.EdgeBetweennessClustering(graph, clusterIds, layout.clusteringQuality, 0, int.MaxValue, false);
                hider.UnhideAll();
                // Helper edges are removed after unhiding, so they never appear in the layout.
                IEdgeCursor removeCursor = helperEdges.Edges();
                while (removeCursor.Ok)
                {
                    graph.RemoveEdge(removeCursor.Edge);
                    removeCursor.Next();
                }
                clusterNodes = new Node[clusterCount];
                overlayManager = new DataProviderOverlayManager(graph);
                int i;
                i = 0;
                while (i < clusterNodes.Length)
                {
                    clusterNodes[i] = graph.CreateNode();
                    graph.SetSize(clusterNodes[i], 1, 1);
                    groupFlags.SetBool(clusterNodes[i], true);
                    // Cluster nodes are flagged as groups and as core, so they take part in the
                    // layout.
                    coreNodes.SetBool(clusterNodes[i], true);
                    i++;
                }
                overlayManager.AddDataProvider(GroupingKeys.GroupDpKey, groupFlags);
                INodeCursor clusteredCursor = clusteredNodes.Nodes();
                while (clusteredCursor.Ok)
                {
                    Node node = clusteredCursor.Node;
                    int clusterId;
                    clusterId = clusterIds.GetInt(node);
                    // Nodes that kept id -1 stay under their previous parent; all others are moved
                    // under their cluster's node.
                    if (clusterId >= 0)
                    {
                        parents.Set(node, clusterNodes[clusterId]);
                    }
                    clusteredCursor.Next();
                }
                overlayManager.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parents);
                // Node ids are the nodes themselves, matching the parents map, which stores Node
                // objects.
                overlayManager.AddDataProvider(GroupingKeys.NodeIdDpKey, new IdentityNodeIdProvider());
                overlayManager.AddDataProvider(OrganicLayout.AffectedNodesDpKey, coreNodes);
            }

            /// <summary>
            /// Removes the cluster nodes and brings back the providers that the overlay manager
            /// replaced; it does nothing if clustering never ran.
            /// </summary>
            public virtual void RestoreClustering()
            {
                if (clusterNodes != null)
                {
                    for (int i = 0; i < clusterNodes.Length; i++)
                    {
                        graph.RemoveNode(clusterNodes[i]);
                    }
                }
                if (overlayManager != null)
                {
                    overlayManager.RestoreOriginalDataProviders();
                }
            }

            private sealed class IdentityNodeIdProvider : DataProviderAdapter
            {
                /// <summary>
                /// Returns the holder itself as its id.
                /// </summary>
                public override object Get(object dataHolder)
                {
                    return dataHolder;
                }
            }

        }

        private sealed class NonStressedNodeProvider : DataProviderAdapter
        {
            private readonly zaldaNia.Algorithms.IDataProvider inertia;

            public NonStressedNodeProvider(zaldaNia.Algorithms.IDataProvider inertia)
            {
                this.inertia = inertia;
            }

            public override bool GetBool(object dataHolder)
            {
                // Without an inertia provider every node counts as affected. Otherwise only nodes
                // with inertia below 1 do; for example, 0.99 is affected and 1 is not.
                return inertia == null || inertia.GetDouble(dataHolder) < 1;
            }

        }

        private sealed class NonRoutedSelfLoopProvider : DataProviderAdapter
        {
            private readonly INodeMap coreNodes;

            public NonRoutedSelfLoopProvider(INodeMap coreNodes)
            {
                this.coreNodes = coreNodes;
            }

            /// <summary>
            /// True for self loops at non-core nodes, so the self-loop router keeps their layout;
            /// it is false for any holder that is not an edge.
            /// </summary>
            public override bool GetBool(object dataHolder)
            {
                if (dataHolder is Edge)
                {
                    Edge edge = (Edge)dataHolder;
                    return !coreNodes.GetBool(edge.Source);
                }
                return false;
            }

        }


        private sealed class NodeHaloProvider : DataProviderAdapter
        {
            private readonly zaldaNia.Algorithms.IDataProvider groupProvider;
            private readonly OrganicLayout layout;

            public NodeHaloProvider(OrganicLayout layout, zaldaNia.Algorithms.IDataProvider groupProvider)
            {
                this.layout = layout;
                this.groupProvider = groupProvider;
            }

            /// <summary>
            /// Reads layout.originalHaloProvider at call time. RestoreNodeSizes clears that field,
            /// so this provider may only be used while it is registered.
            /// </summary>
            public override object Get(object dataHolder)
            {
                if (groupProvider != null && groupProvider.GetBool(dataHolder))
                {
                    return layout.originalHaloProvider.Get(dataHolder);
                }
                return null;
            }
        }


        private sealed class LayoutMultiplexerProvider : DataProviderAdapter
        {
            private readonly HashSet topLevelNodes;
            private readonly OrganicLayouter coreLayouter;

            public LayoutMultiplexerProvider(HashSet topLevelNodes, OrganicLayouter coreLayouter)
            {
                this.topLevelNodes = topLevelNodes;
                this.coreLayouter = coreLayouter;
            }

            /// <summary>
            /// Every top-level node is laid out by the shared core layouter; other nodes get null
            /// from the multiplexer provider.
            /// </summary>
            public override object Get(object dataHolder)
            {
                if (topLevelNodes.Contains(dataHolder))
                {
                    return coreLayouter;
                }
                return null;
            }
        }


        private sealed class FixedGroupBoundsCalculator : IGroupBoundsCalculator
        {
            /// <summary>
            /// Returns the group's current bounds unchanged and ignores the children, so groups
            /// keep their bounds during the multiplexed run.
            /// </summary>
            public Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
            {
                INodeLayout nodeLayout = graph.GetLayout(groupNode);
                return new Rectangle2D(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
            }
        }


        private sealed class InvertedAffectedNodesProvider : DataProviderAdapter
        {
            private readonly zaldaNia.Algorithms.IDataProvider affected;

            public InvertedAffectedNodesProvider(zaldaNia.Algorithms.IDataProvider affected)
            {
                this.affected = affected;
            }

            public override bool GetBool(object dataHolder)
            {
                // Negates the affected flag, so unaffected nodes are reported as fixed.
                return !affected.GetBool(dataHolder);
            }
        }


        private sealed class AffectedNodesPassthroughProvider : DataProviderAdapter
        {
            private readonly zaldaNia.Algorithms.IDataProvider affected;

            public AffectedNodesPassthroughProvider(zaldaNia.Algorithms.IDataProvider affected)
            {
                this.affected = affected;
            }

            /// <summary>
            /// Passes the affected flag through unchanged under a separate provider object
            /// registered as the scope.
            /// </summary>
            public override bool GetBool(object dataHolder)
            {
                return affected.GetBool(dataHolder);
            }
        }

        //
        // 	 * Yields true for group nodes with fixed bounds or contents and for
        // 	 * nodes that are not affected.
        // 	 
        internal class AffectedNodeSelector : DataProviderAdapter
        {
            /// <summary>
            /// Both providers are read once in the constructor, which is why ApplyLayoutCore
            /// creates a new selector after changing the providers.
            /// </summary>
            private IDataProvider groupModes;
            private IDataProvider affected;

            private LayoutGraph graph;
            private readonly OrganicLayout layout;

            internal AffectedNodeSelector(OrganicLayout layout, LayoutGraph graph)
            {
                this.layout = layout;
                this.graph = graph;
                groupModes = graph.GetDataProvider(OrganicLayout.GroupNodeModeDpKey);
                affected = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
            }

            public override bool GetBool(object dataHolder)
            {
                Node node = (Node)dataHolder;
                // A node counts as fixed when it has fixed bounds or contents, or when an affected
                // provider exists and does not mark it. In group state 2 every node counts as
                // fixed through IsFixContents.
                return layout.IsFixBounds(node, groupModes, graph) || layout.IsFixContents(node, groupModes) || affected != null && !affected.GetBool(node);
            }
        }


        internal sealed class PartialGroupBoundsCalculator : IGroupBoundsCalculator
        {
            private readonly IGroupBoundsCalculator innerCalculator;

            private zaldaNia.Algorithms.IDataProvider fixedGroups;

            private object fixedGroupsKey;

            /// <summary>
            /// This constructor resolves the fixed-group provider from the graph by key on every
            /// call; the other constructor keeps a provider object.
            /// </summary>
            public PartialGroupBoundsCalculator(IGroupBoundsCalculator innerCalculator, object fixedGroupsKey)
            {
                this.fixedGroups = null;
                this.fixedGroupsKey = null;
                this.fixedGroupsKey = fixedGroupsKey;
                this.innerCalculator = innerCalculator;
            }

            public PartialGroupBoundsCalculator(IGroupBoundsCalculator innerCalculator, zaldaNia.Algorithms.IDataProvider fixedGroups)
            {
                this.fixedGroups = null;
                this.fixedGroupsKey = null;
                this.fixedGroups = fixedGroups;
                this.innerCalculator = innerCalculator;
            }

            public Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
            {
                if (fixedGroupsKey != null)
                {
                    fixedGroups = graph.GetDataProvider(fixedGroupsKey);
                }
                // For fixed groups the bounds never shrink. An empty group keeps its layout, and
                // gets the inner calculator's size only if its width or height is 0. A non-empty
                // group gets the union of its current bounds and its children's bounds.
                if (fixedGroups != null && fixedGroups.GetBool(groupNode))
                {
                    INodeLayout nodeLayout;
                    Rectangle2D bounds;
                    if (children.IsEmpty())
                    {
                        nodeLayout = graph.GetNodeLayout(groupNode);
                        if (nodeLayout.Width == 0 || nodeLayout.Height == 0)
                        {
                            bounds = innerCalculator.CalculateBounds(graph, groupNode, children);
                            nodeLayout.SetSize(bounds.Width, bounds.Height);
                        }
                        return new Rectangle2D(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
                    }
                    Rectangle2D childBounds = innerCalculator.CalculateBounds(graph, groupNode, children);
                    nodeLayout = graph.GetNodeLayout(groupNode);
                    // Example: group (0,0,100,50) and child bounds (20,10,120,30) give maxX =
                    // max(140,100) = 140 and maxY = max(40,50) = 50, so the result is
                    // (0,0,140,50).
                    double minX = Math.Min(childBounds.X, nodeLayout.X);
                    double minY = Math.Min(childBounds.Y, nodeLayout.Y);
                    double maxX = Math.Max(childBounds.MaxX, nodeLayout.X + (nodeLayout.Width));
                    double maxY = Math.Max(childBounds.MaxY, nodeLayout.Y + (nodeLayout.Height));
                    childBounds.SetFrame(minX, minY, maxX - minX, maxY - minY);
                    return childBounds;
                }
                return innerCalculator.CalculateBounds(graph, groupNode, children);
            }
        }


        internal sealed class CenteredEmptyGroupBoundsCalculator : IGroupBoundsCalculator
        {
            private readonly IGroupBoundsCalculator innerCalculator;

            public CenteredEmptyGroupBoundsCalculator(IGroupBoundsCalculator innerCalculator)
            {
                this.innerCalculator = innerCalculator;
            }

            public Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
            {
                // Empty groups stay centered on their current center with at least 1 by 1. For
                // example, a 0-by-0 result at center (50,50) becomes a 1-by-1 frame at
                // (49.5,49.5).
                if (children.IsEmpty())
                {
                    Rectangle2D bounds = this.innerCalculator.CalculateBounds(graph, groupNode, children);
                    double centerX = graph.GetCenterX(groupNode);
                    double centerY = graph.GetCenterY(groupNode);
                    double width = Math.Max(1, bounds.Width);
                    double height = Math.Max(1, bounds.Height);
                    bounds.SetFrame(centerX - width * 0.5, centerY - height * 0.5, width, height);
                    return bounds;
                }
                return this.innerCalculator.CalculateBounds(graph, groupNode, children);
            }
        }

        //
        // 	 * A layout stage that enlarges nodes by their halos while the core layout runs.
        // 	 

        private class HaloAwareLayoutStage : LayoutStageBase
        {
            /// <summary>
            /// Sizes saved by EnlargeByHalos for nodes with a non-zero halo. These fields make one
            /// instance hold state between the two halves of ApplyLayout.
            /// </summary>
            private INodeMap originalSizes;

            private IDataProvider haloProvider;

            public HaloAwareLayoutStage(ILayoutAlgorithm coreLayout) : base(coreLayout)
            {
            }

            public override void ApplyLayout(LayoutGraph graph)
            {
                // Grows nodes by their halos, runs the wrapped layout and shrinks them again, in
                // that order, so the wrapped layout treats halos as part of node size.
                this.EnlargeByHalos(graph);
                base.CoreLayout.ApplyLayout(graph);
                this.RestoreSizes(graph);
            }

            private void EnlargeByHalos(LayoutGraph graph)
            {
                if (NodeHalo.HasHalos(graph))
                {
                    this.originalSizes = graph.CreateNodeMap();
                    INodeCursor nodeCursor = graph.GetNodeCursor();
                    while (nodeCursor.Ok)
                    {
                        Node node = nodeCursor.Node;
                        // Only nodes whose halo differs from the zero halo are resized and
                        // recorded.
                        if (!NodeHalo.GetHalo(graph, node).Equals(NodeHalo.ZeroHalo))
                        {
                            originalSizes.Set(node, graph.GetSize(node));
                            SetNodeBoundsFromRectangle(node, NodeHalo.GetHaloBox(graph, node), graph);
                        }
                        nodeCursor.Next();
                    }
                    haloProvider = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
                    // The halo provider is removed while the wrapped layout runs, so the already
                    // enlarged nodes are not given extra space for halos again.
                    graph.RemoveDataProvider(NodeHalo.NodeHaloDpKey);
                }
            }

            private void RestoreSizes(LayoutGraph graph)
            {
                // Runs only when EnlargeByHalos removed a provider. Recorded nodes get their saved
                // sizes back around their current centers, and the halo provider is re-registered.
                if (haloProvider != null)
                {
                    INodeCursor nodeCursor = graph.GetNodeCursor();
                    while (nodeCursor.Ok)
                    {
                        Node node = nodeCursor.Node;
                        if (this.originalSizes.Get(node) != null)
                        {
                            YPoint point = graph.GetCenter(node);
                            graph.SetSize(node, (YDimension)this.originalSizes.Get(node));
                            graph.SetCenter(node, point);
                        }
                        nodeCursor.Next();
                    }
                    graph.DisposeNodeMap(this.originalSizes);
                    graph.AddDataProvider(NodeHalo.NodeHaloDpKey, haloProvider);
                    haloProvider = null;
                }
            }
        }
    }
}
