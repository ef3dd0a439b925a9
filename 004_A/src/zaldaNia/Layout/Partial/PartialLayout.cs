/*
 * Lays out only the nodes and edges marked as affected, while fixed nodes keep their coordinates.
 * ApplyLayout runs the core layout on the whole graph when no affected marks exist. Otherwise it
 * records an anchor node, picks an orientation, runs ApplyPartialLayout inside an orientation
 * wrapper and shifts the graph back to the anchor. ApplyPartialLayout fills the shared fields in a
 * set order: nodes are split into fixed and partial, partial nodes form components that a
 * constraint queue sorts, the core layout arranges each component, and the grid node placer puts
 * it into a free region near its neighbors. Finally groups are resized and connecting edges are
 * routed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Partial {
 
	/// <summary>
	/// Arranges the graph partially.
	/// </summary>
	public class PartialLayout : LayoutStageBase {
		/// <summary>
		/// GetInsets returns this when a group has no insets entry, so callers can add insets
		/// without checking for null.
		/// </summary>
		private static readonly Insets ZeroInsets = new Insets(0, 0, 0, 0);
	  /// <summary>
	  /// Boolean per node: true marks a partial node that may be moved, and nodes without the mark
	  /// stay fixed. When neither this provider nor the affected-edges provider is registered,
	  /// ApplyLayout runs the core layout on the whole graph instead of the partial algorithm.
	  /// </summary>
	  public static readonly NodeDpKey<bool> AffectedNodesDpKey = new NodeDpKey<bool>(typeof(PartialLayout), "AffectedNodesDpKey");
        /// <summary>
        /// Boolean per edge, read by IsDownward and IsDirectedComponent. When it is not registered,
        /// every edge counts as directed, so IsDirectedComponent reports every component as
        /// directed and IsDownward checks all edges of a component.
        /// </summary>
        public static readonly EdgeDpKey<bool> DirectedEdgesDpKey = new EdgeDpKey<bool>(typeof(PartialLayout), "DirectedEdgesDpKey");
      /// <summary>
      /// Boolean per edge marking edges that are routed again. Affected edges whose two end nodes
      /// are both fixed are routed before any component is laid out, while all partial nodes are
      /// hidden.
      /// </summary>
      public static readonly EdgeDpKey<bool> AffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(PartialLayout), "AffectedEdgesDpKey");
        /// <summary>
        /// RouteEdges registers the set of edges to route under this key only for the duration of
        /// one router call. A provider already present under the key is saved and put back
        /// afterwards.
        /// </summary>
        public static readonly EdgeDpKey<bool> RouteEdgeDpKey = new EdgeDpKey<bool>(typeof(PartialLayout), "RouteEdgeDpKey");
        /// <summary>
        /// Object per node, read only by the customized branch of AssignComponents. Non-group
        /// partial nodes with the same parent and equal ids, where two null ids count as equal, end
        /// up in one component.
        /// </summary>
        public static readonly NodeDpKey<object> ComponentIdDpKey = new NodeDpKey<object>(typeof(PartialLayout), "ComponentIdDpKey");
        /// <summary>
        /// Applied to the estimated content size in ComputeGroupSize and to the minimum node
        /// distance when deriving preferredDistance. For example, a content estimate of 100 by 40
        /// becomes 150 by 60.
        /// </summary>
        private const double GroupSizeFactor = 1.5;
        /// <summary>
        /// Fraction used by GetPortLocation to find the midpoint of a node side.
        /// </summary>
        private const double Half = 0.5;
        private ILayoutAlgorithm coreLayout;
        /// <summary>
        /// The constructor replaces this default with 15 through the MinimumNodeDistance property,
        /// which also updates preferredDistance from it.
        /// </summary>
        private int minimumNodeDistance = 10;
        /// <summary>
        /// CollectNodes fills both lists in graph order. Partial nodes carry the affected mark, and
        /// fixedNodes holds every other node.
        /// </summary>
        private NodeList partialNodes;
        private NodeList fixedNodes;
        /// <summary>
        /// Edges at partial nodes whose end nodes map to different components, including edges to
        /// fixed nodes, whose component is null. InitDataStructures clears their paths. They are
        /// routed after placement, or per component when routing immediately.
        /// </summary>
        private EdgeList interEdges;
        /// <summary>
        /// Affected edges with no partial end node. ApplyPartialLayout routes them before any
        /// component is laid out.
        /// </summary>
        private EdgeList partialEdgesBetweenFixed;
        /// <summary>
        /// AssignComponents creates this array of components. SortComponents then replaces it with
        /// the placement order that LayoutComponents, PlaceComponents and OptimizeMirroring follow.
        /// </summary>
        private NodeGroupInfo[] components;
        /// <summary>
        /// Maps each partial group to the size it gets when it is placed. groupContentBounds maps
        /// it to the union of its placed content. InitGroupSizes rebuilds both maps at the start of
        /// every placement pass.
        /// </summary>
        private INodeMap groupSizes;
        private INodeMap groupContentBounds;
        private bool resizeFixedGroups;
        /// <summary>
        /// CreateConstraintGraph collects the group nodes that are not partial. CreateRegion reads
        /// this list to block other fixed groups, so regions can only be built after SortComponents
        /// has run.
        /// </summary>
        private NodeList fixedGroupNodes;
        /// <summary>
        /// Set only when the orientation is known and every partial node forms its own component.
        /// Otherwise it is null, which disables layer bands in CreateRegion and makes GetSortKey
        /// use a constant factor of 1.
        /// </summary>
        private LayerBandPlacer layerBandPlacer;
        /// <summary>
        /// Start of the run in milliseconds. PlaceComponentList subtracts the elapsed time from
        /// maximumDuration to give the node placer its remaining budget.
        /// </summary>
        private long startTime;
        /// <summary>
        /// The value 0x7fffffff means no limit. PlaceComponentList passes it to the node placer
        /// unchanged instead of reducing it by the elapsed time.
        /// </summary>
        private long maximumDuration = 0x7fffffff;
        /// <summary>
        /// The three strategy fields store enum values as raw numbers. The property setters reject
        /// any value outside the accepted sets.
        /// </summary>
        private sbyte edgeRoutingStrategy;
        private sbyte componentAssignmentStrategy;
        private sbyte subgraphPlacement;
        /// <summary>
        /// Maps a group node to a YList of the components whose first node is its direct child.
        /// When fixed groups may grow, CreateConstraintGraph pops the lists of fixed groups while
        /// walking their contents. Later only the lists of partial groups are read, by
        /// UpdateGroupSize.
        /// </summary>
        private INodeMap componentsByParent;
        /// <summary>
        /// Maps each partial node to its NodeGroupInfo. Fixed nodes map to null, which
        /// AssignComponents, SortComponents and the inner-edge map use to tell fixed ends from
        /// partial ends.
        /// </summary>
        private INodeMap componentOfNode;
        private sbyte layoutOrientation;
        /// <summary>
        /// Orientation code set by DetermineOrientation: 0 top-to-bottom, 1 left-to-right, 2
        /// bottom-to-top, 3 right-to-left. ApplyLayout casts it for the wrapper, and it also
        /// decides how partition rows and columns are measured.
        /// </summary>
        private sbyte effectiveOrientation;
        /// <summary>
        /// True when an explicit direction was set or auto detection found a flow. It enables layer
        /// bands and ReplaceMisorientedComponents, and it limits OptimizeMirroring to horizontal
        /// flips.
        /// </summary>
        private bool orientationKnown;
        /// <summary>
        /// Marks partial nodes that are groups. CollectNodes replaces this map on every run.
        /// </summary>
        private INodeMap partialGroupNodes = Maps.CreateHashedNodeMap();
        private bool componentCompaction = true;
        private GroupingSupport grouping;
        /// <summary>
        /// RestoreAnchorPosition shifts the whole graph so that this node's center returns to where
        /// it was before the layout.
        /// </summary>
        private Node anchorNode;
        private PartialGridNodePlacer nodePlacer;
        private bool considerNodeAlignment;
        /// <summary>
        /// The MinimumNodeDistance setter derives this larger spacing. It is used for the core
        /// layout spacing and as the node spacing for boundary lines in ComputePosition.
        /// </summary>
        private double preferredDistance;
        /// <summary>
        /// The router that RouteEdges uses. Setting EdgeRoutingStrategy or EdgeRouter replaces it,
        /// so whichever of the two is assigned later takes effect.
        /// </summary>
        private ILayoutRunner edgeRouterStep;
        /// <summary>
        /// InitDataStructures builds this from the graph, the strategy value and the known
        /// orientation. The router step receives it on every RouteEdges call.
        /// </summary>
        private PartialRoutingContext routingContext;
        /// <summary>
        /// Last computed component position. CollectNodes seeds it with the location of the first
        /// fixed node, but only while it is still null. ComputePosition falls back to it when no
        /// placed node can be reached from a component.
        /// </summary>
        private YPoint lastPosition;
        private bool optimizeOrientation;
        private bool allowMirroring;
        private bool routeInterEdgesImmediately;

        /// <summary>
        /// Constructs a PartialLayout with sane defaults.
        /// </summary>
        /// <param name="subgraphLayouter">Used to arrange the individual components</param>
        public PartialLayout(ILayoutAlgorithm subgraphLayouter = null) : base(null) {
            this.coreLayout = null;
            this.subgraphPlacement = 2;
            this.componentAssignmentStrategy = 0;
            this.layoutOrientation = -1;
            // Assigned through the property, so preferredDistance becomes max(15 * 1.5, 20) =
            // 22.5.
            this.MinimumNodeDistance = 15;
            this.nodePlacer = new PartialGridNodePlacer();
            this.orientationKnown = false;
            this.allowMirroring = false;
            this.optimizeOrientation = false;
            // The setter also creates the matching edgeRouterStep, and CreateEdgeRouterStep never
            // returns null, so RouteEdges always has a router after construction.
            this.EdgeRoutingStrategy = zaldaNia.Layout.Partial.EdgeRoutingStrategy.Straightline;
            // May be null. ApplyLayout then does nothing for a graph without affected marks, and
            // LayoutComponents skips the per-component layout.
            this.coreLayout = subgraphLayouter;
        }

        /// <summary>
        /// Gets or sets the layout algorithm used to layout the subgraphs.
        /// </summary>
        public override ILayoutAlgorithm CoreLayout
        {
            get
            {
                return coreLayout;
            }

            set
            {
                coreLayout = value;
            }

        }

        /// <summary>
        /// Returns or sets the maximum time the algorithm should run.
        /// </summary>
        public virtual long MaximumDuration
        {
            get
            {
                return maximumDuration;
            }

            set
            {
                // Zero is accepted. The node placer receives this value minus the elapsed time,
                // except for 0x7fffffff, which is passed unchanged.
                if (value < 0)
                {
                    throw new ArgumentException("Negative Maximum Duration");
                }
                maximumDuration = value;
            }

        }

        /// <summary>
        /// Returns or sets whether inter edges should be routed immediately after laying out a component.
        /// </summary>
        public virtual bool RouteInterEdgesImmediately
        {
            // When true, PlaceComponentList routes the crossing edges of each component right
            // after placing it, with unplaced nodes hidden. PlaceComponents then routes only the
            // edges at partial groups.
            get
            {
                return routeInterEdgesImmediately;
            }
            set
            {
                routeInterEdgesImmediately = value;
            }
        }

        /// <summary>
        /// Returns or sets whether the placed components should be compacted.
        /// </summary>
        public virtual bool ComponentCompaction
        {
            get
            {
                return componentCompaction;
            }

            set
            {
                // ConfigureNodePlacer passes this to the node placer as ShrinkBounds.
                componentCompaction = value;
            }

        }

        /// <summary>
        /// Returns or sets whether groups that contain no partial elements may be resized.
        /// Groups containing partial elements are always
        /// resized.
        /// </summary>
        public virtual bool ResizeFixedGroups
        {
            get
            {
                return resizeFixedGroups;
            }

            set
            {
                // Read by ResizeGroup, CreateRegion, PlaceComponentList and CreateConstraintGraph.
                // When true, fixed groups may be refitted or enlarged around placed content, and
                // constraint edges order their contents.
                resizeFixedGroups = value;
            }

        }

        /// <summary>
        /// Gets or sets where the partial area will be placed.
        /// </summary>
        public virtual SubgraphPlacement SubgraphPlacement
        {
            get
            {
                return (SubgraphPlacement) subgraphPlacement;
            }

            set
            {
                // Only Barycenter and FromSketch are accepted; these are the only two values
                // PlaceComponents handles.
                if (value != SubgraphPlacement.Barycenter && value != SubgraphPlacement.FromSketch)
                {
                    throw new ArgumentException("Unknown positioning strategy: " + (sbyte) value);
                }
                subgraphPlacement = (sbyte) value;
            }

        }

        /// <summary>
        /// Gets or sets the minimum distance that should be maintained between nodes.
        /// </summary>
        public virtual int MinimumNodeDistance
        {
            get
            {
                return minimumNodeDistance;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Negative minimum node distance: " + value);
                }
                this.minimumNodeDistance = value;
                // For example, 10 gives max(15, 20) = 20 and 30 gives max(45, 20) = 45, so
                // preferredDistance is never below 20.
                this.preferredDistance = Math.Max(value * GroupSizeFactor, 20);
            }

        }

        /// <summary>
        /// Gets or sets whether node alignment is considered when placing the components.
        /// </summary>
        public virtual bool ConsiderNodeAlignment
        {
            get
            {
                return considerNodeAlignment;
            }
            set
            {
                // When true, non-group components keep their grid assignments in the node placer.
                // Without layer bands, their boundary comes from alignment lines built around
                // placed nodes.
                considerNodeAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the first stage component assignment strategy.
        /// </summary>
        public virtual zaldaNia.Layout.Partial.ComponentAssignmentStrategy ComponentAssignmentStrategy
        {
            get
            {
                return (ComponentAssignmentStrategy) componentAssignmentStrategy;
            }

            set
            {
                // The four accepted values match the four branches of AssignComponents. The last
                // branch there handles whatever is not Single, Connected or Clustering.
                if (value != zaldaNia.Layout.Partial.ComponentAssignmentStrategy.Clustering && value != zaldaNia.Layout.Partial.ComponentAssignmentStrategy.Connected && value != zaldaNia.Layout.Partial.ComponentAssignmentStrategy.Customized && value != zaldaNia.Layout.Partial.ComponentAssignmentStrategy.Single)
                {
                    throw new ArgumentException("Invalid component assignment strategy: " + (sbyte) value);
                }
                componentAssignmentStrategy = (sbyte) value;
            }

        }

        /// <summary>
        /// Gets or sets whether the orientation of the placed components should be optimized.
        /// </summary>
        public virtual bool OptimizeOrientation
        {
            get
            {
                return optimizeOrientation;
            }
            set
            {
                // Takes effect only with a known orientation. PlaceAllComponents then places again
                // each top-level component that has a directed edge not pointing downward.
                optimizeOrientation = value;
            }
        }

        /// <summary>
        /// Gets or sets the edge routing algorithm that is used.
        /// </summary>
        public virtual ILayoutAlgorithm EdgeRouter
        {
            get
            {
                // Each read calls CreateAlgorithm on the current step. RouteEdges requests its own
                // algorithm the same way.
                if (this.edgeRouterStep != null) {
                    return this.edgeRouterStep.CreateAlgorithm();
                }
                return null;
            }
            set
            {
                // Wraps the given algorithm and replaces the router chosen by EdgeRoutingStrategy.
                // The stored strategy value stays as it was and still reaches
                // PartialRoutingContext.
                this.edgeRouterStep = new AlgorithmLayoutStep(value);
            }

        }

        /// <summary>
        /// Gets or sets the edge routing strategy to use.
        /// </summary>
        public virtual zaldaNia.Layout.Partial.EdgeRoutingStrategy EdgeRoutingStrategy
        {
            get
            {
                return (EdgeRoutingStrategy) edgeRoutingStrategy;
            }

            set
            {
                // Five values are accepted. CreateEdgeRouterStep maps their raw numbers to router
                // steps.
                switch (value)
                {
                    case zaldaNia.Layout.Partial.EdgeRoutingStrategy.Automatic:
                    case zaldaNia.Layout.Partial.EdgeRoutingStrategy.Octilinear:
                    case zaldaNia.Layout.Partial.EdgeRoutingStrategy.Orthogonal:
                    case zaldaNia.Layout.Partial.EdgeRoutingStrategy.Organic:
                    case zaldaNia.Layout.Partial.EdgeRoutingStrategy.Straightline:
                        break;
                    default:
                        throw new ArgumentException("Invalid edge routing strategy: " + (sbyte) value);
                }

                this.edgeRoutingStrategy = (sbyte) value;
                // Replaces any router that was assigned through EdgeRouter.
                this.edgeRouterStep = CreateEdgeRouterStep(this.edgeRoutingStrategy);
            }

        }

        /// <summary>
        /// Gets or sets the orientation of the resulting layout.
        /// </summary>
        public virtual zaldaNia.Layout.LayoutOrientation LayoutOrientation
        {
            get
            {
                return (LayoutOrientation) layoutOrientation;
            }

            set
            {
                // Besides the four directions, AutoDetect and None are accepted.
                // DetermineOrientation treats None like any unmatched value: the orientation stays
                // unknown.
                if (value != zaldaNia.Layout.LayoutOrientation.AutoDetect && value != zaldaNia.Layout.LayoutOrientation.BottomToTop && value != zaldaNia.Layout.LayoutOrientation.LeftToRight && value != zaldaNia.Layout.LayoutOrientation.RightToLeft && value != zaldaNia.Layout.LayoutOrientation.TopToBottom && value != zaldaNia.Layout.LayoutOrientation.None)
                {
                    throw new ArgumentException("Invalid layout orientation: " + (sbyte) value);
                }
                layoutOrientation = (sbyte) value;
            }

        }

        /// <summary>
        /// Gets or sets whether mirroring may be applied to the resulting layout.
        /// </summary>
        public virtual bool AllowMirroring
        {
            get
            {
                return allowMirroring;
            }
            set
            {
                allowMirroring = value;
            }
        }

        /// <summary>
        /// Determines the target layout orientation.
        /// </summary>
        private void DetermineOrientation(LayoutGraph graph)
        {
            // An explicit direction maps straight to a known orientation code without looking at
            // the graph.
            if (layoutOrientation == (sbyte) LayoutOrientation.TopToBottom) {
                orientationKnown = true;
                effectiveOrientation = 0;
                return;
            }
            else if (layoutOrientation == (sbyte) LayoutOrientation.BottomToTop) {
                orientationKnown = true;
                effectiveOrientation = 2;
                return;
            }
            else if (layoutOrientation == (sbyte) LayoutOrientation.LeftToRight) {
                orientationKnown = true;
                effectiveOrientation = 1;
                return;
            }
            else if (layoutOrientation == (sbyte) LayoutOrientation.RightToLeft) {
                orientationKnown = true;
                effectiveOrientation = 3;
                return;
            }
            else if (layoutOrientation == (sbyte) LayoutOrientation.AutoDetect) {               
                // Auto detection looks only at edges that touch no affected node and are not
                // affected themselves. This way the detected flow comes from the part of the
                // drawing that stays in place.
                IDataProvider affectedNodes = graph.GetDataProvider(AffectedNodesDpKey);
                IDataProvider affectedEdges = graph.GetDataProvider(AffectedEdgesDpKey);
                IDataProvider unaffectedEdges = new UnaffectedEdgeProvider(affectedNodes, affectedEdges);
                sbyte flowDirection = (sbyte) LayoutGraphUtilities.DetermineEdgeFlowDirection(graph, unaffectedEdges);
                if (flowDirection == (sbyte) EdgeFlow.BottomToTop) {
                    orientationKnown = true;
                    effectiveOrientation = 2;
                    return;
                }
                else if (flowDirection == (sbyte) EdgeFlow.LeftToRight) {
                    orientationKnown = true;
                    effectiveOrientation = 1;
                    return;
                }
                else if (flowDirection == (sbyte) EdgeFlow.RightToLeft) {
                    orientationKnown = true;
                    effectiveOrientation = 3;
                    return;
                }
                else if (flowDirection == (sbyte) EdgeFlow.TopToBottom) {
                    orientationKnown = true;
                    effectiveOrientation = 0;
                    return;
                }
                else {
                    orientationKnown = false;
                    effectiveOrientation = 0;
                    return;
                }
            }
            else
          {
            // None and any other value end here with an unknown orientation.
            orientationKnown = false;
            effectiveOrientation = 0;
            return;
          }
        }

        /// <summary>
        /// Runs the partial layout on the graph.
        /// </summary>
        public override void ApplyLayout(LayoutGraph graph)
        {
            // A null or empty graph is left untouched.
            if (graph != null && graph.NodeCount > 0)
            {
                // Without any affected marks nothing is partial, so the core layout, when set,
                // arranges the whole graph directly.
                if (graph.GetDataProvider(AffectedNodesDpKey) == null && graph.GetDataProvider(AffectedEdgesDpKey) == null)
                {
                    if(this.coreLayout != null)
                    {
                        this.coreLayout.ApplyLayout(graph);
                    }
                }
                else
                {
                    // Recorded before any work, so the time budget given to the node placer covers
                    // the whole run.
                    this.startTime = LangSupport.GetFixedTimeMillis();
                    // Checks the start time against fixed bounds before the layout goes on; see
                    // CheckEvaluationPeriod.
                    PartialLayout.CheckEvaluationPeriod(this.startTime);
                    // Each column and row gets its computed position and size reset to the values
                    // given in the input grid, so GetPartitionCellBounds reads the grid as given.
                    PartitionGrid gridInfo = PartitionGrid.GetPartitionGrid(graph);          
                    if(gridInfo != null) {
                        ICursor columns = gridInfo.GetColumnsInternal().Cursor();
                        while (columns.Ok) {
                            ColumnDescriptor columnDescriptor = (ColumnDescriptor) columns.Current;
                            columnDescriptor.ComputedPosition = columnDescriptor.OriginalPosition;
                            columnDescriptor.ComputedWidth = columnDescriptor.OriginalWidth;
                            columns.Next();
                        }

                        ICursor rows = gridInfo.GetRowsInternal().Cursor();
                        while (rows.Ok) {
                            RowDescriptor rowDescriptor = (RowDescriptor) rows.Current;
                            rowDescriptor.ComputedPosition = rowDescriptor.OriginalPosition;
                            rowDescriptor.ComputedHeight = rowDescriptor.OriginalHeight;
                            rows.Next();
                        }
                    }               

                    // Taken before any node moves, as the reference point for
                    // RestoreAnchorPosition.
                    YPoint anchorCenter = this.DetermineAnchorCenter(graph);
                    // Must run before the wrapper is set up, because it decides
                    // effectiveOrientation and orientationKnown. InitDataStructures also reads
                    // these values.
                    DetermineOrientation(graph);

                    // PartialOrientationLayout gets this instance as its core but overrides
                    // ApplyLayoutCore to call ApplyPartialLayout. The wrapper's orientation thus
                    // applies around the partial layout, with mirroring switched off.
                    OrientationLayout orientationLayout = new PartialOrientationLayout(this, this);
                    orientationLayout.Orientation=(zaldaNia.Layout.LayoutOrientation)effectiveOrientation;
                    orientationLayout.MirrorMode = MirrorModes.None;
                    orientationLayout.ApplyLayout(graph);
                    this.RestoreAnchorPosition(graph, anchorCenter);
                }
            }
        }

        private void ConfigureNodePlacer(bool fromSketch)
        {
            // The node placer options are set anew before every placement: margin from the minimum
            // distance, alignment retention, adaptive cells, compaction, edge alignment and no
            // span limit. The search radius is 200 for sketch placement and 500 for barycenter
            // placement.
            this.nodePlacer.NodeMargin(this.minimumNodeDistance);
            this.nodePlacer.RetainAssignments(this.considerNodeAlignment);
            this.nodePlacer.AdaptiveCellSize(true);
            this.nodePlacer.ShrinkBounds(this.componentCompaction);
            this.nodePlacer.AlignToEdges(true);
            this.nodePlacer.MaxSpan(int.MaxValue);
            if (fromSketch)
            {
                this.nodePlacer.SearchRadius(200);
            }
            else
            {
                this.nodePlacer.SearchRadius(500);
            }

        }

        /// <summary>
        /// Remembers the first fixed node (or the first node) and returns its center, so the
        /// graph can be moved back to that position afterwards.
        /// </summary>
        private YPoint DetermineAnchorCenter(LayoutGraph graph)
        {
            // The first node in graph order without the affected mark becomes the anchor. When
            // there is no provider, that is simply the first node.
            this.anchorNode = null;
            IDataProvider affectedNodes = graph.GetDataProvider(AffectedNodesDpKey);
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (affectedNodes != null && affectedNodes.GetBool(node))
                {
                    nodeCursor.Next();
                }
                else
                {
                    this.anchorNode = node;
                    break;
                }

            }

            // Every node is affected, so the first node serves as anchor.
            if (this.anchorNode == null && graph.FirstNode != null)
            {
                this.anchorNode = graph.FirstNode;
            }

            if (this.anchorNode != null)
            {
                return graph.GetCenter(this.anchorNode);
            }
            else
            {
                // Reached only for an empty graph; RestoreAnchorPosition then does nothing.
                return null;
            }

        }

      /// <summary>
      /// The common implementation code for all different variations of the algorithm.
      /// </summary>
        internal virtual void ApplyPartialLayout(LayoutGraph graph)
        {
            IDataProvider idataProvider = null;
            // With grouping, the group provider is swapped for a map that marks a node as a group
            // only if it actually has children, so empty group nodes behave like normal nodes
            // during the run. The previous provider is put back at the end.
            if (zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(graph))
            {
                idataProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
                INodeMap nodeMap = Maps.CreateHashedNodeMap();
                graph.AddDataProvider(GroupingKeys.GroupDpKey, nodeMap);
                GroupingSupport groupingSupport = new GroupingSupport(graph);
                INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    nodeMap.SetBool(node, groupingSupport.HasChildren(node));
                    nodeCursor.Next();
                }

                // This temporary support only feeds the swapped map. InitDataStructures builds the
                // support used for the layout after the swap, so it sees the new marks.
                groupingSupport.Dispose();
            }

            this.InitDataStructures(graph);

            // Affected edges between fixed nodes are routed while every partial node is hidden, so
            // these routes see only the fixed part of the drawing.
            if (!this.partialEdgesBetweenFixed.IsEmpty())
            {
                LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                layoutGraphHider.Hide(this.partialNodes);
                this.RouteEdgesBetweenFixedElements(graph, this.partialEdgesBetweenFixed);
                layoutGraphHider.UnhideAll();
            }

            // Each component is first laid out on its own and centered on its old barycenter.
            // Placement then moves the component as a whole.
            LayoutComponents(graph);

            this.PlaceSubgraphs(graph, PartialLayout.ToNodeLists(this.components));
            // The grouping support from InitDataStructures is released here, after its last use in
            // placement and routing.
            this.grouping.Dispose();

            if (idataProvider != null)
            {
                graph.AddDataProvider(GroupingKeys.GroupDpKey, idataProvider);
            }

        }

      /// <summary>
      /// Node lists in component order, as PlaceSubgraphs expects.
      /// </summary>
      private static NodeList[] ToNodeLists(NodeGroupInfo[] componentInfos)
        {
            NodeList[] nodeListArray = new NodeList[componentInfos.Length];
            for (int i = 0; i < nodeListArray.Length; ++i)
            {
                nodeListArray[i] = componentInfos[i].GetNodes();
            }
            return nodeListArray;
        }

        private void InitLayerBands(LayoutGraph graph)
        {
            // Layer bands are built only when the orientation is known and each partial node forms
            // its own component. Otherwise the placer field is cleared, so a band from an earlier
            // run is not reused.
            if (orientationKnown && componentAssignmentStrategy == (sbyte) ComponentAssignmentStrategy.Single)
            {
                this.layerBandPlacer = new LayerBandPlacer(minimumNodeDistance);
                this.layerBandPlacer.AssignLayerBands(graph, this.grouping);
            }
            else
            {
                this.layerBandPlacer = null;
                return;
            }

        }

        /// <summary>
        /// Assign the data structures to the algorithm.
        /// </summary>
        private void InitDataStructures(LayoutGraph graph)
        {
            // The order matters. CollectNodes needs grouping, GetSortKey inside AssignComponents
            // needs the layer bands, and CollectInterEdges needs componentOfNode from
            // AssignComponents.
            this.grouping = new GroupingSupport(graph);
            this.routingContext = new PartialRoutingContext(graph, edgeRoutingStrategy, orientationKnown);
            this.CollectNodes(graph);
            this.InitLayerBands(graph);
            this.AssignComponents(graph);
            this.CollectInterEdges(graph);
            this.CollectPartialEdgesBetweenFixed(graph);
            // Inter edges lose their bends. Each end without a port constraint gets its relative
            // port reset to the node center before the nodes move. These edges are routed again
            // after placement.
            IEdgeCursor edgeCursor = this.interEdges.Edges();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                LayoutGraphUtilities.ResetPath(graph, edge, false);
                if (!PortConstraint.HasSPC(graph, edge))
                {
                    graph.SetSourcePointRel(edge, YPoint.Origin);
                }

                if (!PortConstraint.HasTPC(graph, edge))
                {
                    graph.SetTargetPointRel(edge, YPoint.Origin);
                }

                edgeCursor.Next();
            }

        }

      /// <summary>
      /// Splits nodes by the affected mark; without the provider every node is fixed. grouping must
      /// already exist, because partial group nodes are recorded here.
      /// </summary>
      private void CollectNodes(LayoutGraph graph)
        {
            this.partialNodes = new NodeList();
            this.fixedNodes = new NodeList();
            this.partialGroupNodes = Maps.CreateHashedNodeMap();
            IDataProvider affectedNodes = graph.GetDataProvider(AffectedNodesDpKey);
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (affectedNodes != null && affectedNodes.GetBool(node))
                {
                    this.partialNodes.Add(node);
                    if(this.grouping.IsGroupNode(node))
                    	this.partialGroupNodes.SetBool(node, true);
                }
                else
                {
                    this.fixedNodes.Add(node);
                    if (this.lastPosition == null)
                    {
                        this.lastPosition = graph.GetLocation(node);
                    }
                }

                nodeCursor.Next();
            }

        }

      /// <summary>
      /// Collects the edges of the partial nodes that connect different components.
      /// </summary>
		private void CollectInterEdges(zaldaNia.Algorithms.Graph graph)
        {
            // Visits the edges at each partial node and keeps those whose end nodes map to
            // different components. A fixed end maps to null, so every edge between a partial node
            // and a fixed node is kept.
            this.interEdges = new EdgeList();
            if (this.partialNodes != null && !this.partialNodes.IsEmpty())
            {
                INodeCursor nodeCursor = this.partialNodes.Nodes();
                while (nodeCursor.Ok)
                {
                    IEdgeCursor edgeCursor = nodeCursor.Node.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        if (this.componentOfNode.Get(edge.Source) != this.componentOfNode.Get(edge.Target))
                        {
                            this.interEdges.Add(edge);
                        }

                        edgeCursor.Next();
                    }

                    nodeCursor.Next();
                }

            }

        }

      /// <summary>
      /// Collects the affected edges whose end nodes are both fixed.
      /// </summary>
		private void CollectPartialEdgesBetweenFixed(zaldaNia.Algorithms.Graph graph)
        {
            // An affected edge qualifies when neither end node is affected. Without an
            // affected-node provider every node is fixed, so each affected edge qualifies.
            this.partialEdgesBetweenFixed = new EdgeList();
            IDataProvider affectedEdges = graph.GetDataProvider(AffectedEdgesDpKey);
            if (affectedEdges != null)
            {
                IDataProvider affectedNodes = graph.GetDataProvider(AffectedNodesDpKey);
                IEdgeCursor edgeCursor = graph.GetEdgeCursor();

                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    if (affectedEdges.GetBool(edge))
                    {
                        if (affectedNodes == null || (!affectedNodes.GetBool(edge.Source) && !affectedNodes.GetBool(edge.Target)))
                        {
                            this.partialEdgesBetweenFixed.Add(edge);
                        }

                    }

                    edgeCursor.Next();
                }

            }

        }

      /// <summary>
      /// Wraps each node list in a NodeGroupInfo, keeping the order of the lists.
      /// </summary>
      private static NodeGroupInfo[] ToComponents(NodeList[] nodeLists)
        {
            NodeGroupInfo[] componentArray = new NodeGroupInfo[nodeLists.Length];           
            for (int i = 0; i < componentArray.Length; i++)
            {
                componentArray[i] = new NodeGroupInfo(nodeLists[i]);
            }

            return componentArray;
        }

      /// <summary>
      /// Partitions the partial nodes into components according to the component assignment strategy
      /// and collects the neighborhood information of each component.
      /// </summary>
        private void AssignComponents(LayoutGraph graph)
        {
            // Single: every partial node becomes its own component, in the order of partialNodes.
            if (componentAssignmentStrategy == (sbyte) ComponentAssignmentStrategy.Single)
            {
                NodeGroupInfo[] componentArray = new NodeGroupInfo[ partialNodes.Count];
                int index = 0;
                INodeCursor nodeCursor = partialNodes.Nodes();

                while (nodeCursor.Ok)
                {
                    componentArray[index++] = new NodeGroupInfo(nodeCursor.Node);
                    nodeCursor.Next();
                }

                this.components = componentArray;
            }
            else if (componentAssignmentStrategy == (sbyte) ComponentAssignmentStrategy.Connected)
            {
                // Connected: hides group-related edges, edges across partition cells and all fixed
                // nodes. Components are then the connected parts of the remaining partial nodes.
                // Group nodes lose all their edges, so each one stands alone.
                LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                this.HideGroupEdges(graph, layoutGraphHider);
                this.HideInterCellEdges(graph, layoutGraphHider);
                layoutGraphHider.Hide(this.fixedNodes);
                this.components = ToComponents(zaldaNia.Algorithms.GraphConnectivity.ConnectedComponents(graph));
                layoutGraphHider.UnhideAll();
            }
            else if (componentAssignmentStrategy == (sbyte) ComponentAssignmentStrategy.Clustering)
            {
                // Clustering: hides the same edges, but fixed nodes stay visible. Cluster
                // therefore sees the surrounding structure, yet returns only partial nodes.
                LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                this.HideGroupEdges(graph, layoutGraphHider);
                this.HideInterCellEdges(graph, layoutGraphHider);
                this.components = ToComponents(Cluster(graph, this.partialNodes));
                layoutGraphHider.UnhideAll();
            }
            else
            {
                // Customized: all fixed nodes and every edge are hidden. Each non-group node is
                // joined by a helper edge to the first node seen with the same parent and
                // component id. Three nodes a, b, c under one group with id 7 give helper edges
                // a-b and a-c and form one component, while a node with id 8 stays alone. Group
                // nodes get no helper edge.
                LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                layoutGraphHider.Hide(fixedNodes);
                layoutGraphHider.HideEdges();
                IDataProvider componentIds = graph.GetDataProvider(ComponentIdDpKey);
                EdgeList helperEdges = new EdgeList();
                HashMap representatives = new HashMap();
                INodeCursor nodeCursor = graph.GetNodeCursor();

                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    if (!grouping.IsGroupNode(node))
                    {
                        object componentId = componentIds != null ? componentIds.Get(node) : null;
                        object parent = this.grouping.GetParent(node);
                        ComponentKey key = new ComponentKey(this, parent, componentId);
                        if (representatives.ContainsKey(key))
                        {
                            Edge edge = graph.CreateEdge((Node) representatives[key], node);
                            helperEdges.Add(edge);
                        }
                        else
                        {
                            representatives[key] = node;
                        }

                    }

                    nodeCursor.Next();
                }

                // Components are read while the helper edges exist. The helper edges are then
                // removed before the hidden elements come back.
                this.components = ToComponents(GraphConnectivity.ConnectedComponents(graph));
                IEdgeCursor edgeCursor = helperEdges.Edges();
                while (edgeCursor.Ok)
                {
                    graph.RemoveEdge(edgeCursor.Edge);
                    edgeCursor.Next();
                }

                layoutGraphHider.UnhideAll();
            }

            // Both maps are rebuilt from the final component array. A component is filed under the
            // parent of its first node, and components whose first node has no parent are not
            // filed.
            this.componentOfNode = Maps.CreateHashedNodeMap();
            this.componentsByParent = Maps.CreateHashedNodeMap();

            int i = 0;
            for (; i < components.Length; ++i)
            {
                NodeGroupInfo component = components[i];
                INodeCursor nodeCursor = component.GetNodes().Nodes();
                while (nodeCursor.Ok)
                {
                    this.componentOfNode.Set(nodeCursor.Node, component);
                    nodeCursor.Next();
                }

                Node parent = this.grouping.GetParent(component.GetNodes().FirstNode());
                if (parent != null)
                {
                    YList siblings = (YList) this.componentsByParent.Get(parent);
                    if (siblings != null)
                    {
                        siblings.Add(component);
                    }
                    else
                    {
                        siblings = new YList();
                        siblings.Add(component);
                        this.componentsByParent.Set(parent, siblings);
                    }

                }

            }

            i = 0;
            for (; i < components.Length; ++i)
            {
                NodeGroupInfo component = components[i];
                // For each component, edges to fixed nodes and the fixed nodes at their far ends
                // become its in-edges and sub nodes. Edges to any other component or to a fixed
                // node become out-edges. Edges inside the component become cross edges.
                NodeList fixedNeighbors = new NodeList();
                EdgeList fixedEdges = new EdgeList();
                EdgeList outerEdges = new EdgeList();
                EdgeList innerEdges = new EdgeList();
                INodeCursor nodeCursor = component.GetNodes().Nodes();
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    IEdgeCursor edgeCursor = node.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        Node opposite = edge.Opposite(node);
                        NodeGroupInfo oppositeComponent = (NodeGroupInfo) this.componentOfNode.Get(opposite);
                        if (oppositeComponent == null)
                        {
                            fixedNeighbors.Add(opposite);
                            fixedEdges.Add(edge);
                        }

                        // A fixed neighbor has a null component, which also differs from this
                        // component, so its edge is recorded as an out-edge as well.
                        if (!object.ReferenceEquals(oppositeComponent, component))
                        {
                            outerEdges.Add(edge);
                        }
                        else if (object.ReferenceEquals(edge.Source, node))
                        {
                            innerEdges.Add(edge);
                        }

                        edgeCursor.Next();
                    }

                    nodeCursor.Next();
                }

                component.SetInEdges(fixedEdges);
                component.SetSubNodes(fixedNeighbors);
                component.SetOutEdges(outerEdges);
                component.SetCrossEdges(innerEdges);
            }

            // SortComponents reorders the array and extends sub nodes and in-edges as neighbors
            // get placed, so the lists built above must already be there.
            this.SortComponents(graph);
        }

      private static ILayoutRunner CreateEdgeRouterStep(sbyte strategy)
        {

            // Raw strategy values 0 and 4 give PolylineRouterStage, 1 gives
            // StraightLineRouterStage, 2 gives LayoutAlgorithmSelector and 3 gives
            // OrganicRoutingStep. Any other value gets a step that does nothing.
            if (strategy != 4 && strategy != 0)
            {
                if (strategy == 1)
                {
                  return new StraightLineRouterStage();
                }

                if (strategy == 2)
                {
                  return new LayoutAlgorithmSelector();
                }

                if (strategy == 3)
                {
                  return new OrganicRoutingStep();
                }

                return new NoOpAlgorithmStep();
            }
            else
            {
                return new PolylineRouterStage();
            }

        }

      private static IConfigurable CreateSpacingConfigurator(ILayoutAlgorithm algorithm)
        {


            // Chooses a spacing adapter by the runtime type of the core layout. Hierarchic,
            // organic and orthogonal layouts each get their own step, and any other algorithm gets
            // a step that ignores the spacing.
            if (algorithm is zaldaNia.Layout.Hierarchic.HierarchicLayout)
            {

                return new HierarchicSpacingStep((zaldaNia.Layout.Hierarchic.HierarchicLayout) algorithm);
            }

            if (algorithm is zaldaNia.Layout.Organic.OrganicLayout)
            {

                return new OrganicLayoutConfigurator((zaldaNia.Layout.Organic.OrganicLayout) algorithm);
            }

            if (algorithm is zaldaNia.Layout.Orthogonal.OrthogonalLayout)
            {

                return new OrthogonalSpacingStep((zaldaNia.Layout.Orthogonal.OrthogonalLayout) algorithm);
            }

            return new NoOpSpacingStep();
        }

        /// <summary>
        /// Lays out the different components of the graph using the core layout.
        /// Each component is laid out on its own and then moved back so that its center
        /// matches its former barycenter.
        /// </summary>
        private void LayoutComponents(LayoutGraph graph)
        {
            if (this.CoreLayout != null && this.components != null)
            {
                // The spacing is applied to the core layout once, before the loop, so every
                // component uses the same distances.
                CreateSpacingConfigurator(this.CoreLayout).Apply(new LayoutSpacing(minimumNodeDistance, this.preferredDistance));
                int componentCount = this.components.Length;
                LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);

                for (int i = 0; i < componentCount; i++)
                {
                    // Lets a cancel request stop the run between components.
                    abortHandler.Check();
                    NodeGroupInfo component = this.components[i];
                    // Taken before the layout, because the core layout moves the nodes and the
                    // component is to end up centered where its nodes were.
                    YPoint barycenter = this.GetBarycenter(graph, component);
                    // Hides everything, then shows only this component's nodes, so the core layout
                    // sees just this component.
                    layoutGraphHider.HideAll();
                    layoutGraphHider.UnhideNodes(component.GetNodes(), true);

                    this.LayoutSubgraph(graph);

                    // Example: a barycenter of (100,50) and laid-out bounds from (0,0) sized 40 by
                    // 20 give a center of (20,10). The component is moved by (80,40).
                    Rectangle2D bounds = this.GetBounds(graph, component);
                    YPoint center = new YPoint(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
                    LayoutGraphUtilities.MoveSubgraph(graph, component.GetNodes().Nodes(), barycenter.XValue - center.XValue, barycenter.YValue - center.YValue);

                    layoutGraphHider.UnhideAll();
                }
            }

        }

        /// <summary>
        /// Lays out the subgraph induced by the specified components. 
        /// </summary>
        /// <param name="subGraph">The subgraph</param>
        protected virtual void LayoutSubgraph(LayoutGraph subGraph)
        {
            // Runs the core layout wrapped in BufferedLayout on whatever is visible, which
            // LayoutComponents limits to one component. Subclasses may override this to change how
            // a component is arranged.
            new BufferedLayout(coreLayout).ApplyLayout(subGraph);
        }

        /// <summary>
        /// Returns the barycenter of the node centers of the specified component.
        /// </summary>
        private YPoint GetBarycenter(LayoutGraph graph, NodeGroupInfo component)
        {
            // Averages the node centers: nodes centered at (0,0), (10,0) and (20,30) give (10,10).
            // A component without nodes would divide zero by zero and give NaN coordinates.
            double sumX = 0;
            double sumY = 0;
            INodeCursor nodeCursor = component.GetNodes().Nodes();

            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                sumX += graph.GetCenterX(node);
                sumY += graph.GetCenterY(node);
                nodeCursor.Next();
            }

            return new YPoint(sumX / component.GetNodeCount(), sumY / component.GetNodeCount());
        }

      /// <summary>
      /// Arrange the node list components. The placement strategy depends on the graph type and strategy.
      /// </summary>
      /// <param name="graph">The graph.</param>
      /// <param name="subgraphComponents">The node list components.</param>
      protected virtual void PlaceSubgraphs(LayoutGraph graph, NodeList[] subgraphComponents)
      {
        // Places the components in the order that SortComponents stored in the field.
        PlaceComponents(graph, components);
      }

        private void PlaceComponents(LayoutGraph graph, NodeGroupInfo[] componentInfos)
        {
            // The node placer is configured before any placement, with the smaller search radius
            // for sketch placement.
            this.ConfigureNodePlacer(this.subgraphPlacement == (sbyte) SubgraphPlacement.FromSketch);
            if (this.subgraphPlacement == (sbyte) SubgraphPlacement.Barycenter)
            {
                // Barycenter placement is followed by a pass that refits group nodes around their
                // final children.
                this.PlaceAllComponents(graph, componentInfos, false);
                this.ResizeGroups(graph);
                // With mirroring allowed and no cancel request, the components are flipped where
                // this shortens their out-edges. Everything is then placed and resized again from
                // the flipped shapes.
                if (!AbortHandler.Check(graph) && this.allowMirroring)
                {
                    this.OptimizeMirroring(graph);
                    this.PlaceAllComponents(graph, componentInfos, false);
                    this.ResizeGroups(graph);
                }

            }
            else if (this.subgraphPlacement == (sbyte) SubgraphPlacement.FromSketch)
            {
                // Sketch placement runs once and keeps the group sizes it started with.
                this.PlaceAllComponents(graph, componentInfos, true);
            }

            // Edges at partial group nodes are always routed at the end, because a group's edges
            // only get final ends once the group is placed and sized.
            EdgeList groupEdges = new EdgeList();
            INodeCursor nodeCursor = graph.GetNodeCursor();

            Node node;
            while (nodeCursor.Ok)
            {
                node = nodeCursor.Node;
                if (this.partialGroupNodes.GetBool(node))
                {
                    groupEdges.AddAll(node.GetEdgeCursor());
                }

                nodeCursor.Next();
            }

            // With immediate routing the inter edges were already routed per component, so only
            // the group edges remain. Otherwise the group edges and all inter edges are routed
            // together.
            if (routeInterEdgesImmediately)
            {
                RouteInterEdges(graph, groupEdges);
            }
            else
            {
                EdgeList edgesToRoute = groupEdges;
                edgesToRoute.AddAll(interEdges);
                RouteInterEdges(graph, edgesToRoute);
            }

        }

      /// <summary>
      /// Calculates the size of a partial group node from the extent of its content.
      /// </summary>
      private YDimension ComputeGroupSize(Node group, YRectangle contentBounds, double width, double height, LayoutGraph graph)
        {
            // Example: an estimate of 100 by 40 grows to 150 by 60. Content bounds of 180 by 50
            // raise this to 180 by 60. Insets of 10 on each side give 200 by 80, and a minimum
            // size of 250 by 70 gives 250 by 80.
            double groupWidth = width * GroupSizeFactor;
            double groupHeight = height * GroupSizeFactor;
            if (contentBounds != null)
            {
                groupWidth = Math.Max(groupWidth, contentBounds.WidthValue);
                groupHeight = Math.Max(groupHeight, contentBounds.HeightValue);
            }

            Insets insets = this.GetInsets(group, graph);
            groupWidth += insets.left + insets.right;
            groupHeight += insets.Top + insets.bottom;
            IDataProvider minimumSizes = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
            if (minimumSizes != null)
            {
                YDimension minimumSize = (YDimension) minimumSizes.Get(group);
                if (minimumSize != null)
                {
                    groupWidth = Math.Max(groupWidth, minimumSize.WidthValue);
                    groupHeight = Math.Max(groupHeight, minimumSize.HeightValue);
                }
            }
            return new YDimension(groupWidth, groupHeight);
        }

        private YRectangle GetUnion(YList rectangles)
        {
            // Null or empty input gives null. ComputeGroupSize and PlaceComponentList treat that
            // as no content. For (0,0) sized 10 by 10 and (20,5) sized 10 by 10 the union is (0,0)
            // sized 30 by 15.
            if (rectangles != null && !rectangles.IsEmpty())
            {
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                double minY = double.MaxValue;
                double maxY = double.MinValue;
                ICursor cursor = rectangles.Cursor();
                while(cursor.Ok)
                {
                    YRectangle rectangle = (YRectangle) cursor.Current;
                    minX = Math.Min(minX, rectangle.X);
                    maxX = Math.Max(maxX, rectangle.X + rectangle.Width);
                    minY = Math.Min(minY, rectangle.Y);
                    maxY = Math.Max(maxY, rectangle.Y + rectangle.Height);
                    cursor.Next();
             
                }
                return new YRectangle(minX, minY, maxX - minX, maxY - minY);
            }

            return null;
        }

        private static YRectangle Intersect(YRectangle first, YRectangle second)
        {
            // A null rectangle means no bound, so the other one is returned unchanged.
            if (first == null)
            {
                return second;
            }
            
            if (second == null)
            {
                return first;
            }

            // (0,0) sized 100 by 100 and (50,80) sized 100 by 100 give (50,80) sized 50 by 20.
            // Disjoint rectangles give a negative width or height, which CreateRegion checks
            // before using a layer band.
            double minX = Math.Max(first.X, second.X);
            double minY = Math.Max(first.Y, second.Y);
            double maxX = Math.Min(first.X + first.Width, second.X + second.Width);
            double maxY = Math.Min(first.Y + first.Height, second.Y + second.Height);
            return new YRectangle(minX, minY, maxX - minX, maxY - minY);
        }

      /// <summary>
      /// Resizes the group nodes so that they fit their child nodes again.
      /// </summary>
      private void ResizeGroups(LayoutGraph graph)
        {
            // Walks the descendant list backwards. When that list names a parent before its
            // contents, inner groups are refitted before the groups around them read their size.
            NodeList descendants = this.grouping.GetDescendants(this.grouping.Root);
            descendants.Reverse();
            INodeCursor nodeCursor = descendants.Nodes();

            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (grouping.IsGroupNode(node))
                {
                    ResizeGroup(node, graph);
                }

                nodeCursor.Next();
            }

        }

        private void ResizeGroup(Node group, LayoutGraph graph)
        {
            // Only partial groups are refitted, unless ResizeFixedGroups allows fixed ones too. A
            // group without children keeps its size.
            if (partialGroupNodes.GetBool(group) || ResizeFixedGroups)
            {
                // x holds the left edge, y the right edge, z the top and w the bottom of the
                // children's union. Example: children at (0,0) sized 50 by 20 and (80,40) sized 30
                // by 30 give x=0, y=110, z=0, w=70.
                double x = double.MaxValue;
                double y = double.MinValue;
                double z = double.MaxValue;
                double w = double.MinValue;
                NodeList children = grouping.GetChildren(group);
                if (children.Count > 0)
                {
                    INodeCursor cursor = children.Nodes();
                    while (cursor.Ok)
                    {
                        YRectangle rect = graph.GetBoundingBox(cursor.Node);
                        x = Math.Min(x, rect.X);
                        y = Math.Max(y, rect.X + rect.Width);
                        z = Math.Min(z, rect.Y);
                        w = Math.Max(w, rect.Y + rect.Height);
                        cursor.Next();
                    }

                    // Insets widen the box on each side. In the example, insets of 5 give x=-5,
                    // y=115, z=-5, w=75.
                    IDataProvider insetsDp = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
                    if (insetsDp != null)
                    {
                        Insets insets = LangSupport.ToInsets(insetsDp.Get(group));
                        if (insets != null)
                        {
                            x -= insets.left;
                            y += insets.right;
                            z -= insets.Top;
                            w += insets.bottom;
                        }
                    }

                    IDataProvider minSizeDp = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
                    if (minSizeDp != null)
                    {
                        YDimension minSize = (YDimension)(minSizeDp.Get(group));
                        if (minSize != null)
                        {
                            // A minimum size larger than the box is split evenly on both sides. A
                            // minimum of 150 by 60 against the 120 by 80 box gives dx=30 and
                            // dy=-20, so x becomes -20 and y 130, while the height stays 80.
                            double dx = minSize.WidthValue - y + x;
                            double dy = minSize.HeightValue - w + z;
                            if (dx > 0)
                            {
                                x -= dx * 0.5;
                                y += dx * 0.5;
                            }
                            if (dy > 0)
                            {
                                z -= dy * 0.5;
                                w += dy * 0.5;
                            }
                        }
                    }
                   
                    graph.SetSize(group, y - x, w - z);
                    graph.SetLocation(group, x, z);
                }
            }
        }

        /// <summary>
        /// Expands a group so that it wraps its placed children and fixed child groups.
        /// Returns whether the bounds of the group have changed.
        /// </summary>
        private bool EnlargeGroup(Node group, LayoutGraph graph, INodeMap placedNodes)
        {
            // Unlike ResizeGroup this only grows, because the result is united with the old
            // bounds. If no child qualifies, the bounds stay the same and the method returns
            // false.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            INodeCursor childCursor = grouping.GetChildren(group).Nodes();
            while (childCursor.Ok)
            {
                Node child = childCursor.Node;
                // Placed children count, and so do child groups that are not partial; partial
                // child groups still waiting are ignored.
                if (placedNodes.GetBool(child) || (this.grouping.IsGroupNode(child) && !partialGroupNodes.GetBool(child)))
                {
                    YRectangle childBounds = graph.GetBoundingBox(childCursor.Node);
                    minX = Math.Min(minX, childBounds.X);
                    maxX = Math.Max(maxX, childBounds.X + childBounds.Width);
                    minY = Math.Min(minY, childBounds.Y);
                    maxY = Math.Max(maxY, childBounds.Y + childBounds.Height);
                }

                childCursor.Next();
            }

            IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            if (insetsProvider != null)
            {
                Insets insets = LangSupport.ToInsets(insetsProvider.Get(group));
                if (insets != null)
                {
                    minX -= insets.left;
                    maxX += insets.right;
                    minY -= insets.Top;
                    maxY += insets.bottom;
                }
            }

            YRectangle oldBounds = graph.GetBoundingBox(group);
            minX = Math.Min(minX, oldBounds.OriginX);
            minY = Math.Min(minY, oldBounds.OriginY);
            maxX = Math.Max(maxX, oldBounds.OriginX + oldBounds.WidthValue);
            maxY = Math.Max(maxY, oldBounds.OriginY + oldBounds.HeightValue);
            graph.SetSize(group, maxX - minX, maxY - minY);
            graph.SetLocation(group, minX, minY);
            // The change flag lets PlaceComponentList propagate growth upward only while some
            // group actually changed.
            return !graph.GetBoundingBox(group).Equals(oldBounds);
        }

        private Insets GetInsets(Node group, zaldaNia.Algorithms.Graph graph)
        {
            // Insets from the group provider, or ZeroInsets when the provider or the entry is
            // absent.
            IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            if (insetsProvider != null)
            {
                Insets insets = LangSupport.ToInsets(insetsProvider.Get(group));
                if (insets != null)
                {
                    return insets;
                }
            }

            return ZeroInsets;
        }

        /// <summary>
        /// Hooks for subclasses. With these defaults no component has a cage, blocked regions or
        /// grid spacing, so the cage branches in CreateRegion and ComputePosition stay inactive.
        /// </summary>
        internal virtual YRectangle GetCage(NodeList componentNodes)
        {
            return null;
        }

        internal virtual System.Collections.Generic.IList<object> GetBlockedRegions(NodeList componentNodes)
        {
            return null;
        }

        internal virtual double GetSpacing(NodeList componentNodes)
        {
            return 0;
        }

        /// <summary>
        /// Default direction for the cage grid lines in ComputePosition: horizontal lines.
        /// </summary>
        internal virtual bool HasHorizontalOrientation(NodeList componentNodes)
        {
            return true;
        }

        /// <summary>
        /// Calculates the available area for the placement of the component and the regions that are blocked.
        /// </summary>
        /// <param name="component">The component for which the placement area should be computed.</param>
        /// <param name="graph">The graph.</param>
        /// <param name="placedNodes">Protocols if a node has already been placed.</param>
        /// <param name="area">An additional bound for the area.</param>
        /// <param name="useLayerBands">Whether the layer band of the component restricts the area.</param>
        private RegionFinder CreateRegion(NodeGroupInfo component, LayoutGraph graph, INodeMap placedNodes, YRectangle area, bool useLayerBands)
        {
            RegionFinder region = new RegionFinder();
            YRectangle cage = this.GetCage(component.GetNodes());
            System.Collections.Generic.IList<object> blockedRegions = this.GetBlockedRegions(component.GetNodes());
            // A cage replaces all other rules: the region is exactly the cage, any blocked regions
            // become outer regions, and nothing else is checked.
            if (cage != null)
            {
                region.GrabNodes = true;
                region.Region = cage;
                if (blockedRegions != null)
                {
                    for (int i = 0; i < blockedRegions.Count; i++)
                    {
                        region.OuterRegion.Add(blockedRegions[i]);
                    }
                }
                return region;
            }
            Node firstNode = component.GetNodes().FirstNode();
            Node parent = this.grouping.GetParent(firstNode);
            // Inside a group, the region is the group's interior, its bounds reduced by its
            // insets.
            if (parent != null)
            {
                YRectangle parentBounds = graph.GetBoundingBox(parent);
                Insets insets = this.GetInsets(parent, graph);
                region.Region = new YRectangle(parentBounds.OriginX + insets.left, parentBounds.OriginY + insets.Top, parentBounds.WidthValue - insets.left - insets.right, parentBounds.HeightValue - insets.Top - insets.bottom);
                // When the parent is partial or fixed groups may not grow, the region follows the
                // placer's PreserveLayout setting. A fixed parent that may grow always gives a
                // restricted region.
                region.Restricted = (this.partialGroupNodes.GetBool(parent) || !this.resizeFixedGroups) ? this.nodePlacer.PreserveLayout() : true;
            }

            // An extra bound from the caller, such as the area around a group's old content,
            // narrows the region further.
            if (area != null)
            {
                region.Region = Intersect(region.Region, area);
            }

            // In a restricted region, each fixed group other than the parent that neither contains
            // nor lies inside the first node's box is blocked, with a margin of
            // minimumNodeDistance. A group at (100,100) sized 50 by 40 with a distance of 15
            // blocks (85,85) sized 80 by 70.
            if (region.Restricted)
            {
                YRectangle firstBounds = graph.GetBoundingBox(firstNode);
                INodeCursor groupCursor = fixedGroupNodes.Nodes();

                while (groupCursor.Ok)
                {
                    Node fixedGroup = groupCursor.Node;
                    YRectangle groupBounds = graph.GetBoundingBox(fixedGroup);
                    if (fixedGroup != parent && !groupBounds.Contains(firstBounds) && !firstBounds.Contains(groupBounds))
                    {
                        YRectangle blocked = new YRectangle(groupBounds.OriginX - minimumNodeDistance, groupBounds.OriginY - minimumNodeDistance, groupBounds.Width + 2 * minimumNodeDistance, groupBounds.Height + 2 * minimumNodeDistance);
                        region.OuterRegion.Add(blocked);
                    }

                    groupCursor.Next();
                }

            }

            INodeCursor siblingCursor = this.grouping.GetChildren(parent).Nodes();

            while (siblingCursor.Ok)
            {
                Node sibling = siblingCursor.Node;
                if (this.grouping.IsGroupNode(sibling))
                {
                    // Sibling groups are blocked with the same margin when they are fixed or
                    // already placed. Partial groups that still wait for placement do not block.
                    if (placedNodes.GetBool(sibling) || !this.partialGroupNodes.GetBool(sibling))
                    {
                        YRectangle siblingBounds = graph.GetBoundingBox(sibling);
                        YRectangle blocked = new YRectangle(siblingBounds.OriginX - minimumNodeDistance, siblingBounds.OriginY - minimumNodeDistance, siblingBounds.Width + 2 * minimumNodeDistance, siblingBounds.Height + 2 * minimumNodeDistance);
                        region.OuterRegion.Add(blocked);
                    }

                }

                siblingCursor.Next();
            }

            // A node assigned to partition cells may only move inside the union of those cells.
            YRectangle cellBounds = this.GetPartitionCellBounds(graph, firstNode);
            if (cellBounds != null)
            {
                region.Region = Intersect(region.Region, cellBounds);
            }

            if (useLayerBands && layerBandPlacer != null)
            {
                YRectangle layerBounds = this.layerBandPlacer.GetLayerBounds(firstNode, graph, placedNodes);
                if (layerBounds != null)
                {
                    YRectangle restricted = Intersect(region.Region, layerBounds);
                    // A layer band that does not overlap the region is ignored, so the region
                    // never becomes empty here.
                    if (restricted.WidthValue > 0 && restricted.HeightValue > 0)
                    {
                        region.Region = restricted;
                    }

                }

            }
            return region;
        }

      /// <summary>
      /// Returns the size of the nearest enclosing group that is not a partial group.
      /// </summary>
      private YDimension GetEnclosingFixedGroupSize(LayoutGraph graph, Node node)
        {
            // Climbs past partial groups to the nearest fixed ancestor and returns its bounds.
            // When there is none, it returns 0 by 0, which UpdateGroupSize then uses as the
            // available size.
            Node parent = grouping.GetParent(node);

            while (parent != null)
            {
                if (!partialGroupNodes.GetBool(parent))
                    break;

                parent = grouping.GetParent(parent);
            }

            return parent != null ? graph.GetBoundingBox(parent) : new YDimension(0, 0);
        }

      /// <summary>
      /// Returns the left border x-coordinate of the column
      /// </summary>
      private double GetColumnLeft(ColumnDescriptor column)
        {

            // For codes 2 and 3 the stored position is the column's far border, so the width is
            // subtracted: position 200 and width 50 give a left border of 150. Codes 0 and 1 use
            // the position as it is.
            if (effectiveOrientation == 2)
            {
                return column.ComputedPosition - column.ComputedWidth;
            }

            if (effectiveOrientation == 1)
            {
                return column.ComputedPosition;
            }

            if (effectiveOrientation == 3)
            {
                return column.ComputedPosition - column.ComputedWidth;
            }
            else
            {
                return column.ComputedPosition;
            }

        }

      /// <summary>
      /// Returns the y-coordinate of the top border of a row.
      /// </summary>
      private double GetRowTop(RowDescriptor row)
        {

            // Rows are measured from their far border for codes 1 and 2; position 300 and height
            // 80 then give a top of 220.
            if (effectiveOrientation == 2 || effectiveOrientation == 1)
            {
                return row.ComputedPosition - row.ComputedHeight;
            }
            else
            {
                return row.ComputedPosition;
            }

        }

      /// <summary>
      /// Returns the bounds of the partition grid cells the node is assigned to or <c>null</c>.
      /// </summary>
      private YRectangle GetPartitionCellBounds(LayoutGraph graph, Node node)
        {
            IDataProvider cellIds = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
            if (cellIds != null && cellIds.Get(node) != null)
            {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                // Unites the inner areas of all cells listed for the node, with cell insets
                // removed. Two columns at 0 and 100, each 100 wide with insets of 5, give an x
                // range from 5 to 195.
                IToggleable cells = CollectionExtensions.AsObjectIterator(((PartitionCellId)cellIds.Get(node)).Cells);
                while (cells.IsEnabled())
                {
                    PartitionCellId.Cell cell = (PartitionCellId.Cell)cells.GetValue();
                    ColumnDescriptor column = cell.Column;
                    minX = Math.Min(minX, this.GetColumnLeft(column) + column.LeftInset);
                    maxX = Math.Max(maxX, this.GetColumnLeft(column) + column.ComputedWidth - column.RightInset);
                    RowDescriptor row = cell.Row;
                    minY = Math.Min(minY, this.GetRowTop(row) + row.TopInset);
                    maxY = Math.Max(maxY, this.GetRowTop(row) + row.ComputedHeight - row.BottomInset);
                }

                // For codes 1 and 3 the x and y extents are swapped when building the rectangle.
                if (effectiveOrientation == 1 || effectiveOrientation == 3)
                {
                    return new YRectangle(minY, minX, maxY - minY, maxX - minX);
                }

                return new YRectangle(minX, minY, maxX - minX, maxY - minY);
            }

            return null;
        }

      /// <summary>
      /// Updates the stored size and content bounds of a partial group.
      /// Returns whether the stored size has changed.
      /// </summary>
      private bool UpdateGroupSize(LayoutGraph graph, Node group, bool keepSize, INodeMap placedNodes)
        {

            // The spacing between estimated blocks is the minimum distance plus 5.
            double spacing = 5 + minimumNodeDistance;
            YList contentRectangles = new YList();

            // The available space is the size of the nearest fixed enclosing group, or 0 by 0 at
            // top level. Within a partition grid it is capped by the node's cells.
            YDimension enclosingSize = this.GetEnclosingFixedGroupSize(graph, group);

            YDimension cellBounds = this.GetPartitionCellBounds(graph, group);
            YDimension available;
            if (cellBounds != null)
            {
                available = new YDimension(Math.Min(enclosingSize.WidthValue, cellBounds.WidthValue), Math.Min(enclosingSize.HeightValue, cellBounds.HeightValue));
            }
            else
            {
                available = enclosingSize;
            }

            double width = 0;
            double height = 0;

            INodeCursor childCursor = grouping.GetChildren(group).Nodes();
            while (childCursor.Ok)
            {
                Node child = childCursor.Node;
                if (placedNodes.GetBool(child))
                {
                    contentRectangles.Add(graph.GetBoundingBox(child));
                    // Each placed child joins a rough packing estimate. It goes below the earlier
                    // content when more height than width would remain, and beside it otherwise.
                    // With 300 by 200 available, spacing 15 and a first child of 40 by 30, a
                    // remaining height of 170 does not exceed a remaining width of 260, so the
                    // width becomes 55 and the height 30.
                    if ((available.Height - (height + graph.GetHeight(child))) > (available.Width - (width + graph.GetWidth(child))))
                    {
                        height += graph.GetHeight(child) + spacing;
                        width = Math.Max(width, graph.GetWidth(child));
                    }
                    else
                    {
                        height = Math.Max(height, graph.GetHeight(child));
                        width += graph.GetWidth(child) + spacing;
                    }
                }

                childCursor.Next();
            }

            // Child components are added the same way. Group components use their stored size from
            // groupSizes, and other components use their current bounds.
            YList childComponents = (YList) this.componentsByParent.Get(group);
            if (childComponents != null)
            {
                ICursor cursor = childComponents.Cursor();
                while (cursor.Ok)
                {
                    NodeGroupInfo component = (NodeGroupInfo) cursor.Current;
                    Node firstNode = component.GetNodes().FirstNode();
                    if (grouping.IsGroupNode(firstNode))
                    {
                        YDimension childSize = (YDimension) this.groupSizes.Get(firstNode);
                        if ((available.Height - (height + childSize.Height)) > (available.Width - (width + childSize.Width)))
                        {
                            height += childSize.Height + spacing;
                            width = Math.Max(width, childSize.Width);
                        }
                        else
                        {
                            height = Math.Max(height, childSize.Height);
                            width += childSize.Width + spacing;
                        }

                        // A child group's content bounds, widened by that group's insets, count as
                        // content of this group.
                        YRectangle childContent = (YRectangle) groupContentBounds.Get(firstNode);
                        if (childContent != null)
                        {
                            Insets insets = this.GetInsets(firstNode, graph);
                            contentRectangles.Add(new YRectangle(childContent.OriginX - insets.left, childContent.OriginY - insets.Top, childContent.WidthValue + insets.left + insets.right, childContent.HeightValue + insets.Top + insets.bottom));
                        }

                    }
                    else
                    {
                        Rectangle2D rect = GetBounds(graph, component);
                        if ((available.Height - (height + rect.Height)) > (available.Width - (width + rect.Width)))
                        {
                            height += rect.Height + spacing;
                            width = Math.Max(width, rect.Width);
                        }
                        else
                        {
                            height = Math.Max(height, rect.Height);
                            width += rect.Width + spacing;
                        }

                    }

                    cursor.Next();
                }

            }

            YRectangle contentBounds = this.GetUnion(contentRectangles);
            this.groupContentBounds.Set(group, contentBounds);
            // When sizes are kept, as in sketch placement, only the content bounds are refreshed.
            // The stored size becomes the group's current bounds, and no change is reported.
            if (keepSize)
            {
                this.groupSizes.Set(group, graph.GetBoundingBox(group));
                return false;
            }

            // A group without children keeps its current bounds as its stored size.
            if (grouping.GetChildren(group).Count > 0)
            {
                YDimension oldSize = (YDimension) this.groupSizes.Get(group);
                YDimension newSize = this.ComputeGroupSize(group, contentBounds, width, height, graph);
                this.groupSizes.Set(group, newSize);
                // A change is reported only when a size was stored before, so the first
                // computation after InitGroupSizes returns false.
                return oldSize != null && !oldSize.Equals(newSize);
            }
            else
            {
                this.groupSizes.Set(group, graph.GetBoundingBox(group));
                return false;
            }

        }

        private void InitGroupSizes(LayoutGraph graph, bool keepSize, INodeMap placedNodes)
        {
            // Both maps are rebuilt on every pass. Walking the descendants backwards sizes nested
            // groups before their parents when the list names parents first.
            this.groupSizes = Maps.CreateHashedNodeMap();
            this.groupContentBounds = Maps.CreateHashedNodeMap();
            NodeList descendants = this.grouping.GetDescendants(this.grouping.Root);
            descendants.Reverse();
            INodeCursor nodeCursor = descendants.Nodes();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (this.partialGroupNodes.GetBool(node))
                {
                    this.UpdateGroupSize(graph, node, keepSize, placedNodes);
                }

                nodeCursor.Next();
            }
        }

        /// <summary>
        /// This implements the different placement strategies for the components.
        /// </summary>
        private void PlaceAllComponents(LayoutGraph graph, NodeGroupInfo[] componentInfos, bool fromSketch)
        {
            INodeMap placedNodes = Maps.CreateHashedNodeMap();
            INodeMap sizedNodes = Maps.CreateHashedNodeMap();
            // Fixed nodes count as placed from the start. placedNodes grows as components are
            // placed, while sizedNodes is never changed later. UpdateGroupSize therefore counts
            // only fixed children as placed content.
            INodeCursor nodeCursor = fixedNodes.Nodes();
            while (nodeCursor.Ok)
            {
                placedNodes.SetBool(nodeCursor.Node, true);
                sizedNodes.SetBool(nodeCursor.Node, true);
                nodeCursor.Next();
            }

            // Live view over placedNodes that leaves out group nodes. It reflects every later mark
            // set on placedNodes.
            IDataProvider placedNonGroupNodes = new NonGroupNodeProvider(this, placedNodes);
            // An edge is inner when both ends map to the same component, which includes edges
            // between two fixed nodes, since both map to null. The node placer receives this map,
            // and immediate routing later marks routed edges as inner too.
            IEdgeMap innerEdges = Maps.CreateHashedEdgeMap();
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                innerEdges.SetBool(edge, this.componentOfNode.Get(edge.Source) == this.componentOfNode.Get(edge.Target));
                edgeCursor.Next();
            }
            // With a sketch placement the groups keep their current sizes.
            this.InitGroupSizes(graph, fromSketch, sizedNodes);
       

            PlaceComponentList(graph, componentInfos, fixedNodes, fromSketch, placedNodes, sizedNodes, innerEdges, placedNonGroupNodes);

            // The downward check runs only when the orientation is known, optimization is
            // requested and the run has not been cancelled.
            if (!AbortHandler.Check(graph) && this.orientationKnown && this.optimizeOrientation)
            {
                ReplaceMisorientedComponents(graph, fromSketch, placedNodes, sizedNodes, innerEdges, placedNonGroupNodes);
            }

        }

        /// <summary>
        /// Returns whether all directed edges of the component point downwards.
        /// </summary>
        private static bool IsDownward(NodeGroupInfo component, LayoutGraph graph)
        {

            IDataProvider directedEdges = graph.GetDataProvider(DirectedEdgesDpKey);
            INodeCursor nodeCursor = component.GetNodes().Nodes();
            while (nodeCursor.Ok)
            {
                IEdgeCursor edgeCursor = nodeCursor.Node.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    // Fails as soon as a directed edge at a component node has a target center
                    // that is not strictly below its source center. Edges to other components
                    // count too, and without direction data every edge counts as directed.
                    if ((directedEdges == null || directedEdges.GetBool(edge)) && !(graph.GetCenterY(edge.Target) > graph.GetCenterY(edge.Source)))
                    {
                        return false;
                    }
                    else
                    {
                        edgeCursor.Next();
                    }

                }

                nodeCursor.Next();
            }

            return true;
        }

      /// <summary>
      /// Places the top level components again whose edges do not point downwards.
      /// </summary>
      private void ReplaceMisorientedComponents(LayoutGraph graph, bool fromSketch, INodeMap placedNodes, INodeMap sizedNodes, IEdgeMap innerEdges, IDataProvider placedNonGroupNodes)
        {
            // All graph nodes go into a list, with each list cell stored. A misoriented component
            // can then be taken out and appended again cheaply, while the remaining nodes serve as
            // already placed nodes.
            NodeList nodeList = new NodeList();
            INodeMap cells = Maps.CreateHashedNodeMap();
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                ListCell cell = nodeList.AddLast(node);
                cells.Set(node, cell);
                nodeCursor.Next();
            }

            for (int i = 0; i < this.components.Length; i++)
            {
                NodeGroupInfo component = this.components[i];
                // Only components at the top level of the grouping hierarchy are checked.
                if (this.grouping.GetParent(component.GetNodes().FirstNode()) == this.grouping.Root && !PartialLayout.IsDownward(component, graph))
                {
                    INodeCursor componentCursor = component.GetNodes().Nodes();
                    while (componentCursor.Ok)
                    {
                        Node node = componentCursor.Node;
                        ListCell cell = (ListCell) cells.Get(node);
                        nodeList.RemoveCell(cell);
                        placedNodes.SetBool(node, false);
                        componentCursor.Next();
                    }

                    // Its out-edges are no longer marked inner while it is placed again alone;
                    // they are not set back afterwards.
                    EdgeList outEdges = component.GetOutEdges();
                    IEdgeCursor edgeCursor;
                    if (outEdges != null)
                    {
                        edgeCursor = outEdges.Edges();
                        while (edgeCursor.Ok)
                        {
                            innerEdges.SetBool(edgeCursor.Edge, false);
                            edgeCursor.Next();
                        }

                    }

                    NodeGroupInfo[] single = new NodeGroupInfo[]{component};
                    // Passed as a one-element array, so PlaceComponentList uses nodeList directly
                    // instead of copying it.
                    PlaceComponentList(graph, single, nodeList, fromSketch, placedNodes, sizedNodes, innerEdges, placedNonGroupNodes);
                    INodeCursor placedCursor = component.GetNodes().Nodes();
                    while (placedCursor.Ok)
                    {
                        Node node = placedCursor.Node;
                        ListCell cell = nodeList.AddLast(node);
                        cells.Set(node, cell);
                        placedCursor.Next();
                    }

                }

            }

        }

        private static bool AllDescendantsMarked(Node group, GroupingSupport groupingSupport, IDataProvider marks)
        {

            // A group without descendants counts as fully marked.
            INodeCursor nodeCursor = groupingSupport.GetDescendants(group).Nodes();
            while (nodeCursor.Ok)
            {

                if (!marks.GetBool(nodeCursor.Node))
                {
                    return false;
                }
                else
                {
                    nodeCursor.Next();
                }

            }

            return true;
        }

        private void PlaceComponentList(LayoutGraph graph, NodeGroupInfo[] componentInfos, NodeList placedNodeList, bool fromSketch, INodeMap placedNodes, INodeMap sizedNodes, IEdgeMap innerEdges, IDataProvider placedNonGroupNodes)
        {

            // With several components the caller's list is copied, because placed nodes are
            // appended to it. With a single component nothing is appended, so the caller's list is
            // used as it is.
            NodeList placedList = componentInfos.Length > 1 ? new NodeList(placedNodeList) : placedNodeList;
            AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
            for (int i = 0; i < componentInfos.Length; ++i)
            {
                abortHandler.Check();
                NodeGroupInfo component = componentInfos[i];
                if (component != null && component.GetNodeCount() > 0)
                {
                    // Layer bands are used only with a known orientation and for components that
                    // count as directed.
                    bool useLayerBands = this.orientationKnown && this.IsDirectedComponent(component, graph);

                    Node parent;
                    // A component whose first node is a partial group is placed as a whole group.
                    // It gets its stored size and a center from ComputePosition, and the node
                    // placer then arranges it against the placed non-group nodes outside the
                    // group.
                    if (this.partialGroupNodes.GetBool(component.GetNodes().FirstNode()))
                    {
                        Node group = component.GetNodes().FirstNode();
                        NodeList neighbors = component.GetSubNodes();
                        // Placed nodes at the far ends of edges entering or leaving the group are
                        // appended to the component's own sub node list, which ComputePosition
                        // averages. The added entries stay in that list.
                        IEdgeCursor inCursor = this.grouping.GetEdgesGoingIn(group).Edges();
                        while (inCursor.Ok)
                        {
                            Edge edge = inCursor.Edge;
                            if (placedNodes.GetBool(edge.Source))
                            {
                                neighbors.Add(edge.Source);
                            }

                            inCursor.Next();
                        }

                        IEdgeCursor outCursor = this.grouping.GetEdgesGoingOut(group).Edges();
                        while (outCursor.Ok)
                        {
                            Edge edge = outCursor.Edge;
                            if (placedNodes.GetBool(edge.Target))
                            {
                                neighbors.Add(edge.Target);
                            }

                            outCursor.Next();
                        }

                        YDimension groupSize = (YDimension) this.groupSizes.Get(group);
                        graph.SetSize(group, groupSize);
                        YRectangle area = null;
                        YRectangle contentBounds = (YRectangle) this.groupContentBounds.Get(group);
                        if (contentBounds != null)
                        {
                            // The allowed area extends the old content bounds by the free size on
                            // each side. Size 200 by 100 and content at (10,10) sized 150 by 80
                            // give dx 50, dy 20 and the area (-40,-10) sized 250 by 120.
                            double dx = groupSize.WidthValue - contentBounds.WidthValue;
                            double dy = groupSize.HeightValue - contentBounds.HeightValue;
                            area = new YRectangle(contentBounds.OriginX - dx, contentBounds.OriginY - dy, contentBounds.WidthValue + 2 * dx, contentBounds.HeightValue + 2 * dy);
                        }

                        RegionFinder region = this.CreateRegion(component, graph, placedNodes, area, useLayerBands);
                        YPoint position = this.ComputePosition(graph, placedList, placedNodes, component, region, !fromSketch, this.groupSizes, useLayerBands);
                        graph.SetCenter(group, position);
                        // Group contents are placed without retaining assignments, whatever
                        // ConsiderNodeAlignment says.
                        this.nodePlacer.RetainAssignments(false);

                        // The remaining budget is the maximum minus the elapsed time: a maximum of
                        // 5000 with 1200 ms elapsed gives 3800.
                        this.nodePlacer.TimeBudget(this.maximumDuration == 0x7fffffff ? 0x7fffffff : this.maximumDuration - LangSupport.GetFixedTimeMillis() + this.startTime);
                        IDataProvider placedOutsideGroup = new ComponentNodeProvider(this, group, placedNonGroupNodes);
                        this.nodePlacer.PlaceNodes(graph, placedOutsideGroup, innerEdges, component, region, useLayerBands);
                        // Only the group node itself is marked as placed here.
                        placedNodes.SetBool(group, true);
                    }
                    else
                    {

                        // Other components keep the shape from LayoutComponents. They are shifted
                        // as a whole so their bounding-box center lands on the computed position
                        // before the node placer refines them.
                        RegionFinder region = this.CreateRegion(component, graph, placedNodes, null, useLayerBands);
                        YPoint position = this.ComputePosition(graph, placedList, placedNodes, component, region, !fromSketch, this.groupSizes, useLayerBands);
                        Rectangle2D boundingBox = this.GetBounds(graph, component);
                        double offsetX = -(boundingBox.CenterX - position.XValue);
                        double offsetY = -(boundingBox.CenterY - position.YValue);
                        LayoutGraphUtilities.MoveSubgraph(graph, component.GetNodes().Nodes(), offsetX, offsetY);

                        // Retention is set back from ConsiderNodeAlignment, because an earlier
                        // group placement may have switched it off.
                        this.nodePlacer.RetainAssignments(this.ConsiderNodeAlignment);
                        this.nodePlacer.TimeBudget(this.maximumDuration == 0x7fffffff ? 0x7fffffff : this.maximumDuration - LangSupport.GetFixedTimeMillis() + this.startTime);
                        this.nodePlacer.PlaceNodes(graph, placedNonGroupNodes, innerEdges, component, region, useLayerBands);
                        INodeCursor componentCursor = component.GetNodes().Nodes();
                        while (componentCursor.Ok)
                        {
                            Node node = componentCursor.Node;
                            placedNodes.SetBool(node, true);
                            componentCursor.Next();
                        }

                        // placedList grows only when it is a private copy.
                        if (componentInfos.Length > 1)
                        {
                            placedList.AddAll(component.GetNodes());
                        }

                        // Walks up from the parent and refits each ancestor whose descendants are
                        // all placed. The walk stops at the first ancestor that still has an
                        // unplaced descendant.
                        Node ancestor = grouping.GetParent(component.GetNodes().FirstNode());
                        while (ancestor != null)
                        {
                            if (!AllDescendantsMarked(ancestor, this.grouping, placedNodes))
                                break;

                            this.ResizeGroup(ancestor, graph);
                            ancestor = grouping.GetParent(ancestor);
                        }

                    }

                    parent = grouping.GetParent(component.GetNodes().FirstNode());
                    // When groups may grow or the placer preserves the layout, the parent is
                    // updated. Partial groups recompute their stored size, and fixed groups are
                    // enlarged.
                    if (resizeFixedGroups || this.nodePlacer.PreserveLayout())
                    {
                        if (parent != null)
                        {
                            bool changed;
                            if (partialGroupNodes.GetBool(parent))
                            {
                                changed = this.UpdateGroupSize(graph, parent, fromSketch, sizedNodes);
                            }
                            else
                            {
                                changed = this.EnlargeGroup(parent, graph, placedNodes);
                            }

                            // Ancestors are updated only as long as the previous step reported a
                            // change.
                            Node ancestor = grouping.GetParent(parent);
                            while (changed)
                            {
                                if (ancestor == null)
                                {
                                    break;
                                }

                                if (partialGroupNodes.GetBool(ancestor))
                                {
                                    changed = this.UpdateGroupSize(graph, ancestor, fromSketch, sizedNodes);
                                }
                                else
                                {
                                    changed = this.EnlargeGroup(ancestor, graph, placedNodes);
                                }

                                ancestor = this.grouping.GetParent(ancestor);
                            }

                        }

                    }

                    // Immediate routing hides every unplaced node and routes this component's
                    // edges whose ends lie in different components, fixed ends included. Those
                    // edges are then marked inner in the map the node placer receives for later
                    // components.
                    if (routeInterEdgesImmediately)
                    {
                        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                        INodeCursor graphNodeCursor = graph.GetNodeCursor();
                        Node node;
                        while (graphNodeCursor.Ok)
                        {
                            node = graphNodeCursor.Node;
                            if (!placedNodes.GetBool(node))
                            {
                                layoutGraphHider.Hide(node);
                            }

                            graphNodeCursor.Next();
                        }

                        EdgeList ring = new EdgeList();
                        INodeCursor componentCursor = component.GetNodes().Nodes();
                        while (componentCursor.Ok)
                        {
                            IEdgeCursor edgeCursor = componentCursor.Node.GetEdgeCursor();
                            while (edgeCursor.Ok)
                            {
                                Edge connected = edgeCursor.Edge;
                                if (!object.ReferenceEquals(componentOfNode.Get(connected.Source), componentOfNode.Get(connected.Target)))
                                {
                                    ring.Add(connected);
                                }
                                edgeCursor.Next();
                            }
                            componentCursor.Next();
                        }

                        if (!ring.IsEmpty())
                        {
                            RouteInterEdges(graph, ring);
                            IEdgeCursor edgeCursor = ring.Edges();
                            while (edgeCursor.Ok)
                            {
                                innerEdges.SetBool(edgeCursor.Edge, true);
                                edgeCursor.Next();
                            }
                        }

                        layoutGraphHider.UnhideAll();
                    }

                }

            }

        }

      /// <summary>
      /// Returns whether an inner edge of the component has a port constraint or a restricting port candidate.
      /// </summary>
      private bool HasPortConstraints(NodeGroupInfo component, LayoutGraph graph)
        {
            // Only cross edges, those inside the component, are checked. With none of the four
            // port providers registered, the answer is false without looking at any edge.
            EdgeList edges = component.GetCrossEdges();
            if (edges != null && !edges.IsEmpty())
            {
                IDataProvider sourcePortConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
                IDataProvider targetPortConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
                IDataProvider sourcePortCandidates = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
                IDataProvider targetPortCandidates = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
                if (sourcePortConstraints == null && targetPortConstraints == null && sourcePortCandidates == null && targetPortCandidates == null)
                {
                    return false;
                }

                IEdgeCursor edgeCursor = edges.Edges();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    if (PartialLayout.HasStrongPortConstraint(edge, sourcePortConstraints) || PartialLayout.HasStrongPortConstraint(edge, targetPortConstraints) || PartialLayout.HasFreePortCandidates(edge, sourcePortCandidates) || PartialLayout.HasFreePortCandidates(edge, targetPortCandidates))
                    {
                        return true;
                    }

                    edgeCursor.Next();
                }

                return false;
            }

            return false;
        }

      internal static bool HasFreePortCandidates(Edge edge, IDataProvider portCandidates)
        {

            // True as soon as a candidate is fixed or has a direction other than Any. It is false
            // without a provider or candidate collection.
            System.Collections.Generic.ICollection<object> candidates = portCandidates == null ? null : ReadOnlyCollections.AsReadOnlyCollection(portCandidates.Get(edge));
            if (candidates == null)
            {
                return false;
            }

            IToggleable enumerator = CollectionExtensions.AsIterator<object>(candidates);
            while (enumerator.IsEnabled())
            {

                PortCandidate candidate = (PortCandidate) enumerator.GetValue();
                if (candidate.Fixed)
                {
                    return true;
                }
                else if (candidate.Direction != PortDirections.Any)
                {
                    return true;
                }

            }

            return false;
        }

      internal static bool HasStrongPortConstraint(Edge edge, IDataProvider portConstraints)
        {

            // True for a constraint that names a side or is strong. A weak constraint with side
            // Any does not count.
            PortConstraint portConstraint = portConstraints == null ? null : (PortConstraint) portConstraints.Get(edge);
            return portConstraint != null && (portConstraint.Side != PortSide.Any || portConstraint.Strong);
        }

      /// <summary>
      /// Mirrors each component in the way that minimizes the length of its outer edges.
      /// </summary>
      private void OptimizeMirroring(LayoutGraph graph)
        {

            for (int i = 0; i < components.Length; i++)
            {

                NodeGroupInfo component = components[i];
                // Components with port constraints on their inner edges are never flipped.
                if (!HasPortConstraints(component, graph))
                {

                    // The out-edge length sum is measured in the current state and again after a
                    // horizontal flip.
                    double bestCost = this.GetEdgeLengthSum(graph, component);
                    sbyte bestMirror = 0;
                    Mirror(graph, component, true);

                    double cost = this.GetEdgeLengthSum(graph, component);
                    if (cost < bestCost)
                    {
                        bestCost = cost;
                        bestMirror = 1;
                    }

                    // With an unknown orientation, two more states are measured: both flips, then
                    // a vertical flip alone. A last vertical flip then brings the component back
                    // to its start.
                    if (!orientationKnown)
                    {

                        Mirror(graph, component, false);
                        cost = GetEdgeLengthSum(graph, component);
                        if (cost < bestCost)
                        {
                            bestCost = cost;
                            bestMirror = 2;
                        }

                        Mirror(graph, component, true);
                        cost = GetEdgeLengthSum(graph, component);
                        if (cost < bestCost)
                        {
                            bestCost = cost;
                            bestMirror = 3;
                        }

                        Mirror(graph, component, false);

                    }
                    else
                    {
                        // With a known orientation only the horizontal flip is tried, and it is
                        // undone here.
                        Mirror(graph, component, true);
                    }

                    // The component is back in its start state here. A best value of 1 applies a
                    // horizontal flip and 2 applies both. A value of 3 falls through to a
                    // horizontal, vertical, horizontal sequence, which amounts to a vertical flip
                    // alone. Ties keep the earlier state, because only strictly lower costs win.
                    switch (bestMirror)
                    {
                        case 0:

                            continue;
                        case 1:

                            Mirror(graph, component, true);
                            continue;
                        case 2:

                            Mirror(graph, component, true);
                            Mirror(graph, component, false);

                            continue;
                        case 3:

                            break;
                        default:

                            continue;
                    }

                    Mirror(graph, component, true);
                    Mirror(graph, component, false);
                    Mirror(graph, component, true);

                }

            }
        }

      /// <summary>
      /// Returns the sum of the node distances along the outer edges of the component.
      /// </summary>
      private double GetEdgeLengthSum(LayoutGraph graph, NodeGroupInfo component)
        {
            // Sums the node distances across the component's out-edges, which is the cost
            // OptimizeMirroring compares. Distances inside the component stay the same under a
            // flip and are not counted.
            double sum = 0;
            IEdgeCursor edgeCursor = component.GetOutEdges().Edges();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                sum += LayoutGraphUtilities.GetNodeDistance(graph, edge.Source, edge.Target);
                edgeCursor.Next();
            }

            return sum;
        }

      /// <summary>
      /// Mirrors the component at its center, horizontally or vertically.
      /// </summary>
      private void Mirror(LayoutGraph graph, NodeGroupInfo component, bool horizontally)
        {
            EdgeList edges = component.GetCrossEdges();
            Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, component.GetNodes().Nodes());

            // The component is moved so its bounding-box center sits at the origin, flipped by
            // negating one coordinate, then moved back. Example: a center of (100,50) and a node
            // at (120,60) give (20,10), then (-20,10) for a horizontal flip, then (80,60).
            double dx = 0 - boundingBox.CenterX;
            double dy = 0 - boundingBox.CenterY;
            LayoutGraphUtilities.MoveSubgraph(graph, component.GetNodes().Nodes(), dx, dy);

            if (horizontally)
            {

                INodeCursor nodeCursor = component.GetNodes().Nodes();
                while (nodeCursor.Ok)
                {

                    Node node = nodeCursor.Node;
                    graph.SetCenter(node, -(graph.GetCenterX(node)), graph.GetCenterY(node));
                    nodeCursor.Next();

                }

                IEdgeCursor edgeCursor = edges.Edges();
                while (edgeCursor.Ok)
                {

                    Edge edge = edgeCursor.Edge;
                    // Bends of the cross edges are negated in the same axis as the node centers,
                    // and so are the relative port offsets at both ends.
                    YPointPath path = graph.GetPoints(edge);
                    ObjectArrayList points = new ObjectArrayList();
                    IPointCursor pointCursor = path.Points();
                    while (pointCursor.Ok)
                    {

                        YPoint point = pointCursor.Point;
                        points.Add(new YPoint(-point.X, point.Y));
                        pointCursor.Next();

                    }

                    YPointPath mirroredPath = new YPointPath(points);
                    graph.SetPoints(edge, mirroredPath);

                    YPoint sourcePoint = graph.GetSourcePointRel(edge);
                    YPoint mirroredSource = new YPoint(-sourcePoint.X, sourcePoint.Y);
                    graph.SetSourcePointRel(edge, mirroredSource);

                    YPoint targetPoint = graph.GetTargetPointRel(edge);
                    YPoint mirroredTarget = new YPoint(-targetPoint.X, targetPoint.Y);
                    graph.SetTargetPointRel(edge, mirroredTarget);

                    edgeCursor.Next();

                }

            }
            else
            {

                INodeCursor nodeCursor = component.GetNodes().Nodes();
                while (nodeCursor.Ok)
                {

                    Node node = nodeCursor.Node;
                    graph.SetCenter(node, graph.GetCenterX(node), -(graph.GetCenterY(node)));
                    nodeCursor.Next();

                }

                IEdgeCursor edgeCursor = edges.Edges();
                while (edgeCursor.Ok)
                {

                    Edge edge = edgeCursor.Edge;
                    YPointPath path = graph.GetPoints(edge);
                    ObjectArrayList points = new ObjectArrayList();
                    IPointCursor pointCursor = path.Points();
                    while (pointCursor.Ok)
                    {

                        YPoint point = pointCursor.Point;
                        points.Add(new YPoint(point.X, -point.Y));
                        pointCursor.Next();

                    }

                    YPointPath mirroredPath = new YPointPath(points);
                    graph.SetPoints(edge, mirroredPath);

                    YPoint sourcePoint = graph.GetSourcePointRel(edge);
                    YPoint mirroredSource = new YPoint(sourcePoint.X, -sourcePoint.Y);
                    graph.SetSourcePointRel(edge, mirroredSource);

                    YPoint targetPoint = graph.GetTargetPointRel(edge);
                    YPoint mirroredTarget = new YPoint(targetPoint.X, -targetPoint.Y);
                    graph.SetTargetPointRel(edge, mirroredTarget);

                    edgeCursor.Next();

                }

            }

            // Moving back by the old center works, because a flip keeps a box centered at the
            // origin centered there.
            dx = boundingBox.CenterX;
            dy = boundingBox.CenterY;
            LayoutGraphUtilities.MoveSubgraph(graph, component.GetNodes().Nodes(), dx, dy);

        }

        /// <summary>
        /// Marks each group that has a fixed or already marked child.
        /// </summary>
        private void MarkGroupsWithFixedContent(INodeMap marked)
        {
            // Fixed nodes are copied into a map first, so membership can be checked per child.
            INodeMap fixedMap = Maps.CreateHashedNodeMap();
            INodeCursor fixedCursor = fixedNodes.Nodes();
            while (fixedCursor.Ok)
            {
                fixedMap.SetBool(fixedCursor.Node, true);
                fixedCursor.Next();
            }

            // Reversed descendant order lets a group see marks set on its child groups earlier in
            // the same pass when the list names parents first. With a fixed node in group B, and B
            // inside group A, B is marked and then A.
            NodeList descendants = grouping.GetDescendants(grouping.Root);
            descendants.Reverse();
            INodeCursor groupCursor = descendants.Nodes();
            while (groupCursor.Ok)
            {
                Node group = groupCursor.Node;
                if (grouping.IsGroupNode(group))
                {
                    bool hasFixedChild = false;
                    INodeCursor childCursor = grouping.GetChildren(group).Nodes();
                    while (childCursor.Ok)
                    {
                        Node child = childCursor.Node;
                        if (fixedMap.GetBool(child) || marked.GetBool(child))
                        {
                            hasFixedChild = true;
                            break;
                        }
                        childCursor.Next();
                    }

                    if (hasFixedChild)
                    {
                        marked.SetBool(group, true);
                    }
                }

                groupCursor.Next();
            }

        }

        private static NodeList GetSortedChildren(Node node, GroupingSupport groupingSupport, IDataProvider sortKeys)
        {
            // Children sorted with ReverseLevelComparer, so larger keys come first.
            NodeList children = node == groupingSupport.Root ? groupingSupport.GetChildren(groupingSupport.Root) : groupingSupport.GetChildren(node);
            children.Sort(new ReverseLevelComparer(sortKeys));
            return children;
        }

        /// <summary>
        /// A group seen for the first time is pushed back with its children on top, so all its
        /// children get indices before the group itself. A second visit, or any non-group node,
        /// takes the next index. For a group G holding leaves a and b, G gets a larger index than
        /// both.
        /// </summary>
        private static int AssignGroupOrder(GroupingSupport groupingSupport, INodeMap orderMap, IDataProvider sortKeys)
        {
            int index = 0;
            HashSet expanded = new HashSet();
            NodeList stack = new NodeList(GetSortedChildren(groupingSupport.Root, groupingSupport, sortKeys));
            while (!stack.IsEmpty())
            {
                Node node = stack.PopNode();
                if (groupingSupport.IsGroupNode(node) && expanded.TryAdd(node))
                {
                    stack.Push(node);
                    INodeCursor childCursor = PartialLayout.GetSortedChildren(node, groupingSupport, orderMap).Nodes();
                    while (childCursor.Ok)
                    {
                        stack.Push(childCursor.Node);
                        childCursor.Next();
                    }

                }
                else
                {
                    orderMap.SetInt(node, index++);
                }

            }

            // Returns the highest index given. SortComponents uses that value plus one for
            // components at the top level.
            return index - 1;
        }

        /// <summary>
        /// Builds the graph of ordering constraints between the components and the groups.
        /// </summary>
        private zaldaNia.Algorithms.Graph CreateConstraintGraph(LayoutGraph graph, INodeMap constraintNodes, NodeList extraNodes)
        {

            // Builds the graph that ComponentQueue consumes. An edge into a node blocks that node
            // until every source of such an edge has been removed.
            zaldaNia.Algorithms.Graph constraintGraph = new zaldaNia.Algorithms.Graph();
            INodeMap groupEntryNodes = Maps.CreateHashedNodeMap();
            this.fixedGroupNodes = new NodeList();
            INodeCursor nodeCursor = graph.GetNodeCursor();

            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                // Each group gets a constraint node and an entry node. Entry nodes and the nodes
                // of fixed groups are bookkeeping nodes kept in extraNodes, which ComponentQueue
                // removes once nothing blocks them. This loop also fills fixedGroupNodes.
                if (this.grouping.IsGroupNode(node))
                {
                    Node innerGroupNode = constraintGraph.CreateNode();
                    constraintNodes.Set(node, innerGroupNode);
                    if (!this.partialGroupNodes.GetBool(node))
                    {
                        extraNodes.Add(innerGroupNode);
                        this.fixedGroupNodes.Add(node);
                    }

                    Node entryNode = constraintGraph.CreateNode();
                    extraNodes.Add(entryNode);
                    groupEntryNodes.Set(node, entryNode);
                }

                nodeCursor.Next();
            }
            
            // The root node and root entry node play the same roles for components without a
            // parent.
            Node rootNode = constraintGraph.CreateNode();
            extraNodes.Add(rootNode);
            Node rootEntryNode = constraintGraph.CreateNode();
            extraNodes.Add(rootEntryNode);

            // Each component's node is blocked by its parent's node, so a partial group is placed
            // before the components inside it. A group component reuses its group's node, and
            // other components get a new node keyed by their first node.
            int i = 0;
            for (; i < this.components.Length; ++i)
            {
                Node node = this.components[i].GetNodes().FirstNode();
                Node parentNode = this.grouping.GetParent(node);
                Node innerParentNode = (parentNode != null) ?
                    (Node)constraintNodes.Get(parentNode) : rootNode;

                Node innerNode;
                if (this.grouping.IsGroupNode(node))
                {
                  innerNode = (Node)constraintNodes.Get(node);
                }
                else
                {
                    innerNode = constraintGraph.CreateNode();
                    constraintNodes.Set(node, innerNode);
                }

                constraintGraph.CreateEdge(innerParentNode, innerNode);
            }

            // When fixed groups can grow, each fixed group and every component inside it block the
            // nearest fixed ancestor, or the root. This includes components nested in partial
            // groups, which are gathered by draining and extending the child list. Components
            // directly inside that ancestor therefore wait for the fixed group's contents.
            if (resizeFixedGroups || this.nodePlacer.PreserveLayout())
            {
                INodeCursor groupCursor = this.fixedGroupNodes.Nodes();
                while (groupCursor.Ok)
                {
                    Node fixedGroup = groupCursor.Node;
                    Node innerGroupNode = (Node) constraintNodes.Get(fixedGroup);
                    Node ancestor = grouping.GetParent(fixedGroup);

                    while (ancestor != null)
                    {
                        if (!this.partialGroupNodes.GetBool(ancestor))
                            break;

                        ancestor = grouping.GetParent(ancestor);
                    }

                    Node innerAncestor = ancestor != null ? (Node)constraintNodes.Get(ancestor) : rootNode;
                    constraintGraph.CreateEdge(innerGroupNode, innerAncestor);
                    YList childComponents = (YList)componentsByParent.Get(fixedGroup);
                    if (childComponents != null)
                    {
                        while (!childComponents.IsEmpty())
                        {
                            Node childFirst = ((NodeGroupInfo)childComponents.Pop()).GetNodes().FirstNode();
                            Node innerChild = (Node)constraintNodes.Get(childFirst);
                            constraintGraph.CreateEdge(innerChild, innerAncestor);
                            if (this.partialGroupNodes.GetBool(childFirst) && componentsByParent.Get(childFirst) != null)
                            {
                                childComponents.AddAll((YList)componentsByParent.Get(childFirst));
                            }
                        }
                    }

                    groupCursor.Next();
                }
            }

            INodeMap fixedContentGroups = Maps.CreateHashedNodeMap();
            this.MarkGroupsWithFixedContent(fixedContentGroups);

            i = 0;
            for (; i < this.components.Length; ++i)
            {

                Node firstNode = this.components[i].GetNodes().FirstNode();
                Node innerNode = (Node) constraintNodes.Get(firstNode);
                Node parent = this.grouping.GetParent(firstNode);
                Node entryNode = parent != null ? (Node) groupEntryNodes.Get(parent) : rootEntryNode;
                // Components whose first node is a group with fixed content block their parent's
                // entry node, and every other component is blocked by it. Within one parent these
                // groups are therefore placed first.
                if (fixedContentGroups.GetBool(firstNode))
                {
                    constraintGraph.CreateEdge(innerNode, entryNode);
                }
                else
                {
                    constraintGraph.CreateEdge(entryNode, innerNode);
                }

            }

            // A cycle would leave some component blocked forever, so it is reported at once.
            if (zaldaNia.Algorithms.GraphChecker.IsCyclic(constraintGraph))
            {
                throw new Exception("constraint graph is cyclic!");
            }

            return constraintGraph;
        }

      /// <summary>
      /// Create a topological ordering of the components of the component tree.
      /// </summary>
      private void SortComponents(LayoutGraph graph)
        {
            // Each component first gets a base key from its layer and its known placed neighbors.
            // maxKey is the largest base key, used to spread the parent orders apart.
            INodeMap sortKeys = Maps.CreateHashedNodeMap();
            int subgraphcomponentCount = this.components.Length;
            int maxKey = 0;
            for (int i = 0; i < subgraphcomponentCount; i++)
            {
                NodeGroupInfo component = this.components[i];
                Node firstNode = component.GetNodes().FirstNode();
                NodeList neighbors = component.GetSubNodes();
                int key = this.GetSortKey(firstNode, graph, neighbors);
                maxKey = Math.Max(maxKey, key);
                sortKeys.SetInt(firstNode, key);
            }

            INodeMap groupOrder = Maps.CreateHashedNodeMap();
            int maxGroupOrder = PartialLayout.AssignGroupOrder(this.grouping, groupOrder, sortKeys);

            for (int i = 0; i < subgraphcomponentCount; i++)
            {
                Node firstNode = this.components[i].GetNodes().FirstNode();
                Node parent = this.grouping.GetParent(firstNode);
                int parentOrder = parent == null ? maxGroupOrder + 1 : groupOrder.GetInt(parent);
                int key = sortKeys.GetInt(firstNode);
                // With maxKey 20, a parent order of 3 and a base key of 17, the combined key is 3
                // * 2 * 20 + 17 = 137. Components are therefore ordered by parent first and by
                // their own key second.
                int combinedKey = parentOrder * 2 * maxKey + key;
                sortKeys.SetInt(firstNode, combinedKey);
            }

            INodeMap constraintNodes = Maps.CreateHashedNodeMap();
            NodeList nodeList  = new NodeList();
            zaldaNia.Algorithms.Graph constraintGraph = CreateConstraintGraph(graph, constraintNodes, nodeList);
            // Building the queue sorts the bookkeeping nodes topologically. It throws if the
            // constraint graph has a cycle.
            ComponentQueue queue = new ComponentQueue(graph, constraintGraph, constraintNodes, nodeList);            

            for (int i = 0; i < subgraphcomponentCount; i++)
            {
                Node node = this.components[i].GetNodes().FirstNode();
                queue.Add(node, sortKeys.GetInt(node));
            }

            HashSet handled = new HashSet();
            // null is marked as handled, so fixed neighbors, whose component is null, are skipped
            // below.
            handled.TryAdd(null);
            NodeGroupInfo[] array = new NodeGroupInfo[subgraphcomponentCount];
            int subgraphComponentResultCount = 0;
            // Each popped component becomes a placed neighbor of the adjacent components still
            // queued. Its node and edge are appended to their sub nodes and in-edges, and their
            // keys are recomputed, so components next to placed ones move forward.
            while (!queue.IsDone())
            {
                Node node = queue.PopNext();
                NodeGroupInfo component = (NodeGroupInfo) componentOfNode.Get(node);
                array[subgraphComponentResultCount] = component;
                subgraphComponentResultCount++;
                handled.TryAdd(component);
                INodeCursor nodeCursor = component.GetNodes().Nodes();
                while (nodeCursor.Ok)
                {
                    Node componentNode = nodeCursor.Node;
                    IEdgeCursor edgeCursor = componentNode.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        Node opposite = edge.Opposite(componentNode);
                        NodeGroupInfo oppositeComponent = (NodeGroupInfo) componentOfNode.Get(opposite);
                        if (!handled.Contains(oppositeComponent) && queue.Contains(oppositeComponent.GetNodes().FirstNode()))
                        {
                            NodeList neighbors = oppositeComponent.GetSubNodes();
                            neighbors.Add(componentNode);
                            oppositeComponent.GetInEdges().Add(edge);
                            int key = this.GetSortKey(oppositeComponent.GetNodes().FirstNode(), graph, neighbors);
                            Node parent = grouping.GetParent(oppositeComponent.GetNodes().FirstNode());
                            int combinedKey = ((parent == null ? maxGroupOrder + 1 : groupOrder.GetInt(parent)) * 2 * maxKey) + key;
                            queue.SetPriority(oppositeComponent.GetNodes().FirstNode(), combinedKey);
                        }

                        edgeCursor.Next();

                    }

                    nodeCursor.Next();
                }

            }

            this.components = array;
        }

      /// <summary>
      /// Determines the initial sorting key for the given node.
      /// </summary>
      private int GetSortKey(Node node, LayoutGraph graph, NodeList neighbors)
        {
            // Lower keys are placed first. Without layer bands the key is the edge count minus the
            // number of known placed neighbors, so 20 edges and 3 neighbors give 17. With bands,
            // layer index i gives (i + 2) times the edge count minus the neighbors, so earlier
            // layers come first.
            return (((this.layerBandPlacer == null) ? 1 : (this.layerBandPlacer.GetLayerIndex(node) + 2)) * graph.EdgeCount) - neighbors.Count;
        }

      /// <summary>
      /// Translate a point so that a rectangle of the given size centered at it fits into the given area.
      /// The point is moved as little as possible.
      /// </summary>
      private YPoint MoveIntoArea(double x, double y, Rectangle2D size, YRectangle area)
        {
            // The center may range over the area shrunk by half the size on each side, and a point
            // outside is clamped to the nearest point of that range. For an area at (0,0) sized
            // 100 by 100 and a size of 20 by 10, the range is (10,5) sized 80 by 90. So (-5,50)
            // becomes (10,50) and (120,-3) becomes (90,5).
            YRectangle allowed = new YRectangle(area.X + size.Width / 2, area.Y + size.Height / 2, area.Width - size.Width, area.Height - size.Height);
            double minX = allowed.X;
            double minY = allowed.Y;
            double width = allowed.Width;
            double height = allowed.Height;
            if (!allowed.Contains(x, y))
            {
                if (x <= minX)
                {
                    if (y <= minY)
                    {
                        x = minX;
                        y = minY;
                    }
                    else if (y <= minY + height)
                    {
                        x = minX;
                    }
                    else if (y > minY + height)
                    {
                        x = minX;
                        y = minY + height;
                    }

                }
                else if (x <= minX + width)
                {
                    if (y <= minY)
                    {
                        y = minY;
                    }
                    else if (y <= minY + height)
                    {
                    }
                    else if (y > minY + height)
                    {
                        y = minY + height;
                    }

                }
                else if (x > minX + width)
                {
                    if (y <= minY)
                    {
                        x = minX + width;
                        y = minY;
                    }
                    else if (y <= minY + height)
                    {
                        x = minX + width;
                    }
                    else if (y > minY + height)
                    {
                        x = minX + width;
                        y = minY + height;
                    }

                }

            }

            return new YPoint(x, y);
        }

      /// <summary>
      /// Returns the marked nodes of the nearest BFS layer around the component.
      /// </summary>
      private static NodeList FindNearestMarkedNodes(LayoutGraph graph, NodeGroupInfo component, INodeMap marked)
        {
            NodeList result = new NodeList();
            // BFS layer 0 holds the component itself. The loop returns the marked nodes of the
            // first later layer that has any, or an empty list when no marked node can be reached.
            NodeList[] layers = zaldaNia.Algorithms.Bfs.GetLayers(graph, component.GetNodes());

            for (int i = 1; i < layers.Length; i++)
            {

                if (!result.IsEmpty())
                {
                    break;
                }

                INodeCursor nodeCursor = layers[i].Nodes();
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    if (marked.GetBool(node))
                    {
                        result.Add(node);
                    }

                    nodeCursor.Next();
                }
            }

            return result;
        }

      /// <summary>
      /// Determines the preferred <see cref="PortCandidate">PortCandidate</see> for the given
      /// edge at the given side.
      /// </summary>
      private static PortCandidate GetPreferredPortCandidate(Edge edge, bool atSource, LayoutGraph graph)
        {

            IDataProvider candidateProvider = atSource ? graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey) : graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
            if (candidateProvider == null)
            {
                return null;
            }

            System.Collections.IEnumerable candidates = ReadOnlyCollections.AsEnumerable(candidateProvider.Get(edge));
            if (candidates != null && !CollectionExtensions.IsEmptyEnumerable(candidates))
            {

                IToggleable enumerator = CollectionExtensions.AsObjectIterator(candidates);
                PortCandidate best = (PortCandidate) enumerator.GetValue();
                double bestCost = best.Cost;

                while (enumerator.IsEnabled())
                {

                    PortCandidate candidate = (PortCandidate) enumerator.GetValue();
                    double cost = candidate.Cost;
                    // The lowest cost wins. On equal cost, a non-fixed candidate replaces a fixed
                    // one, and a candidate open to any direction replaces a directed one.
                    if (cost < bestCost || cost == bestCost && best.Fixed && !candidate.Fixed || cost == bestCost && !best.IsInDirection(PortDirections.Any) && candidate.IsInDirection(PortDirections.Any))
                    {
                        best = candidate;
                        bestCost = cost;
                    }

                }

                // A best candidate that is neither fixed nor directed says nothing about the port
                // position. null is returned, and GetPortLocation falls back to the node center.
                if (best.IsInDirection(PortDirections.Any) && !best.Fixed)
                {
                    return null;
                }

                return best;
            }

            return null;
        }

      /// <summary>
      /// Get the best fitting port point of the specified edge's source or target node for a straightline connection.
      /// </summary>
      /// <param name="edge">The edge.</param>
      /// <param name="atSource">Specifies whether to return the source port point.</param>
      /// <param name="graph">The layout graph holding the edge and nodes.</param>
      private static YPoint GetPortLocation(Edge edge, bool atSource, LayoutGraph graph)
        {

            Node node = atSource ? edge.Source : edge.Target;
            PortConstraint portConstraint = atSource ? PortConstraint.GetSPC(graph, edge) : PortConstraint.GetTPC(graph, edge);

            if (portConstraint != null)
            {

                // A strong constraint keeps the edge's current absolute port point.
                if (portConstraint.Strong)
                {

                    if (!atSource)
                    {
                        return graph.GetTargetPointAbs(edge);
                    }
                    else
                    {
                        return graph.GetSourcePointAbs(edge);
                    }

                }
                else if (!portConstraint.AtAnySide)
                {

                    // A side constraint maps to the midpoint of that side. For a box at (10,20)
                    // sized 40 by 30, north gives (30,20) and east gives (50,35).
                    YRectangle boundingBox = graph.GetBoundingBox(node);
                    if (portConstraint.AtNorth)
                    {
                        return new YPoint(boundingBox.X + boundingBox.Width * Half, boundingBox.Y);
                    }

                    if (portConstraint.AtSouth)
                    {
                        return new YPoint(boundingBox.X + boundingBox.Width * Half, boundingBox.Y + boundingBox.Height);
                    }

                    if (portConstraint.AtWest)
                    {
                        return new YPoint(boundingBox.X, boundingBox.Y + boundingBox.Height * Half);
                    }

                    if (portConstraint.AtEast)
                    {
                        return new YPoint(boundingBox.X + boundingBox.Width, boundingBox.Y + boundingBox.Height * Half);
                    }

                }

            }

            PortCandidate portCandidate = GetPreferredPortCandidate(edge, atSource, graph);
            if (portCandidate != null)
            {

                // A fixed candidate lies at its offset from the node center, and a directed one at
                // the midpoint of its side.
                if (portCandidate.Fixed)
                {

                    YPoint center = graph.GetCenter(node);
                    return new YPoint(center.X + portCandidate.XOffset, center.Y + portCandidate.YOffset);
                }

                if (!portCandidate.IsInDirection(PortDirections.Any))
                {

                    YRectangle boundingBox2 = graph.GetBoundingBox(node);
                    if (portCandidate.Direction == PortDirections.North)
                    {
                        return new YPoint(boundingBox2.X + boundingBox2.Width * Half, boundingBox2.Y);
                    }

                    if (portCandidate.Direction == PortDirections.South)
                    {
                        return new YPoint(boundingBox2.X + boundingBox2.Width * Half, boundingBox2.Y + boundingBox2.Height);
                    }

                    if (portCandidate.Direction == PortDirections.West)
                    {
                        return new YPoint(boundingBox2.X, boundingBox2.Y + boundingBox2.Height * Half);
                    }

                    if (portCandidate.Direction == PortDirections.East)
                    {
                        return new YPoint(boundingBox2.X + boundingBox2.Width, boundingBox2.Y + boundingBox2.Height * Half);
                    }

                }

            }

            // The node center is used when nothing restricts the port.
            return graph.GetCenter(node);
        }

      /// <summary>
      /// Get the position for the component derived from the port points of the specified edges.
      /// </summary>
      /// <param name="component">The component.</param>
      /// <param name="edges">The edges connecting the component.</param>
      /// <param name="componentCenter">The current center of the component.</param>
      /// <param name="graph">The layout graph holding the component and edges.</param>
      private YPoint GetPortBarycenter(NodeGroupInfo component, EdgeList edges, YPoint componentCenter, LayoutGraph graph)
        {
            // Each edge proposes the component center shifted by the vector from the component's
            // port to the port at the far end. With a center of (100,100), a component port at
            // (110,100) and a far port at (300,150), the proposal is (290,150). The result is the
            // average of all proposals.
            double sumX = 0;
            double sumY = 0;
            IEdgeCursor edgeCursor = edges.Edges();

            while (edgeCursor.Ok)
            {

                Edge edge = edgeCursor.Edge;
                YPoint sourcePoint = PartialLayout.GetPortLocation(edge, true, graph);
                YPoint targetPoint = PartialLayout.GetPortLocation(edge, false, graph);
                bool isSource = componentOfNode.Get(edge.Source) == component;
                double dx = isSource ? targetPoint.XValue - sourcePoint.XValue : sourcePoint.XValue - targetPoint.XValue;
                double dy = isSource ? targetPoint.YValue - sourcePoint.YValue : sourcePoint.YValue - targetPoint.YValue;
                sumX += componentCenter.X + dx;
                sumY += componentCenter.Y + dy;
                edgeCursor.Next();

            }

            // ComputePosition calls this only when the component has sub nodes, and those are
            // always added together with in-edges, so the count is not zero there.
            int count = edges.Count;
            return new YPoint(sumX / count, sumY / count);
        }

      /// <summary>
      /// Returns whether the component has a directed outer edge or no edge directions are given.
      /// </summary>
      private bool IsDirectedComponent(NodeGroupInfo component, LayoutGraph graph)
        {
            // Without the provider every component counts as directed. Otherwise at least one
            // out-edge must be marked, so a component without out-edges counts as undirected.
            IDataProvider directedEdges = graph.GetDataProvider(PartialLayout.DirectedEdgesDpKey);
            if (directedEdges == null)
            {
                return true;
            }

            EdgeList outEdges = component.GetOutEdges();
            if (outEdges != null)
            {

                IEdgeCursor edgeCursor = outEdges.Edges();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;

                    if (directedEdges.GetBool(edge))
                    {
                        return true;
                    }
                    else
                    {
                        edgeCursor.Next();
                    }

                }

            }

            return false;
        }

      /// <summary>
      /// Computes the position of a component within its assigned region. Optionally a barycenter of its
      /// neighbors is used, and the boundary lines used for the placement are assigned to the component.
      /// </summary>
      private YPoint ComputePosition(LayoutGraph graph, NodeList placedNodeList, INodeMap placedNodes, NodeGroupInfo component, RegionFinder region, bool useBarycenter, INodeMap groupSizeMap, bool useLayerBands)
        {
            NodeList neighbors = component.GetSubNodes();
            Rectangle2D bounds = this.GetBounds(graph, component);
            YPoint center = new YPoint(bounds.CenterX, bounds.CenterY);
            double x = 0;
            double y = 0;
            // Barycenter placement aims at placed neighbors. Sketch placement keeps the
            // component's current bounding-box center.
            if (useBarycenter)
            {

                if (neighbors.Count > 0)
                {


                    // For a partial group the target is the plain average of the neighbor centers.
                    // For other components it is the port-based barycenter of the in-edges.
                    if (partialGroupNodes.GetBool(component.GetNodes().FirstNode()))
                    {
                        INodeCursor nodeCursor = neighbors.Nodes();
                        while (nodeCursor.Ok)
                        {
                            Node node = nodeCursor.Node;
                            x += graph.GetCenterX(node);
                            y += graph.GetCenterY(node);
                            nodeCursor.Next();
                        }

                        x /= neighbors.Count;
                        y /= neighbors.Count;
                    }
                    else
                    {
                        EdgeList inEdges = component.GetInEdges();
                        YPoint ps = GetPortBarycenter(component, inEdges, center, graph);
                        x = ps.X;
                        y = ps.Y;
                    }

                }
                else
                {

                    // Without known neighbors, the nearest placed nodes found by BFS are averaged.
                    // If none can be reached, the last computed position is used, or the origin
                    // before any position exists.
                    NodeList nearest = PartialLayout.FindNearestMarkedNodes(graph, component, placedNodes);
                    if (nearest.IsEmpty())
                    {

                        x = lastPosition != null ? lastPosition.XValue : 0;
                        y = lastPosition != null ? lastPosition.YValue : 0;

                    }
                    else
                    {
                        INodeCursor nodeCursor = nearest.Nodes();
                        while (nodeCursor.Ok)
                        {
                            Node node = nodeCursor.Node;
                            x += graph.GetCenterX(node);
                            y += graph.GetCenterY(node);
                            nodeCursor.Next();
                        }

                        x /= nearest.Count;
                        y /= nearest.Count;
                    }

                }

            }
            else
            {
                x = bounds.CenterX;
                y = bounds.CenterY;
            }

            // The target is clamped so that the component's bounds fit inside the region.
            if (region != null && region.Region != null)
            {
                YPoint ypoint = this.MoveIntoArea(x, y, bounds, region.Region);
                x = ypoint.X;
                y = ypoint.Y;
            }

            // With layer bands, VerticalOffsetCalculator produces ordered segments that become the
            // component's boundary. The first segment's y replaces the target y, clamped so the
            // bounds stay vertically inside the region, while x is kept.
            if (useLayerBands)
            {
                VerticalOffsetCalculator calculator = new VerticalOffsetCalculator();
                calculator.SetNodeSpacing(Math.Max((double)minimumNodeDistance, preferredDistance));
                IOrderedObjectSet sequence = calculator.ComputeSequence(graph, component, placedNodeList, placedNodes, new YPoint(x, y), ConsiderNodeAlignment, partialGroupNodes, groupSizeMap);
                component.SetBoundary(sequence);
                if (sequence.Count > 0)
                {
                    LineSegment firstSegment = (LineSegment)CollectionExtensions.AsIterator<object>(sequence).GetValue();
                    if (firstSegment != null)
                    {
                        y = firstSegment.FirstEndPoint.Y;
                        if (region != null && region.Region != null)
                        {
                            double minY = region.Region.OriginY + bounds.Height / 2;
                            double maxY = region.Region.OriginY + region.Region.HeightValue - bounds.Height / 2;
                            if (minY > y)
                            {
                                y = minY;
                            }
                            else if (maxY < y)
                            {
                                y = maxY;
                            }
                        }
                    }
                }
            }
            else if (ConsiderNodeAlignment)
            {

                // Alignment lines need an anchored area. Without a region, a square from -10000 to
                // 20000 on both axes is used.
                YPoint position = new YPoint(x, y);

                VerticalOffsetCalculator.AnchoredRectangle anchoredArea = null;
                if (region != null && region.Region != null)
                {
                    anchoredArea = new VerticalOffsetCalculator.AnchoredRectangle(region.Region.X, region.Region.Y, region.Region.Width, region.Region.Height, position);
                }
                else
                {
                    anchoredArea = new VerticalOffsetCalculator.AnchoredRectangle(-10000.0, -10000.0, 30000.0, 30000.0, position);
                }

                IOrderedObjectSet alignmentLines = AlignmentLineBuilder.BuildAlignmentLines(graph, placedNodeList, component, anchoredArea, position, false, Math.Max((double)minimumNodeDistance, preferredDistance));
                component.SetBoundary(alignmentLines);

            }
            else
            {

                // Only subclasses that supply a cage and a positive spacing reach the grid-line
                // branch, since the defaults give no cage and spacing 0.
                double spacing = GetSpacing(component.GetNodes());
                YRectangle cage = GetCage(component.GetNodes());
                if (spacing > 0 && cage != null)
                {

                    int maxLines = 100;

                    IOrderedObjectSet segments = new SortedObjectSet(PartialGridNodePlacer.PrioritizedSegment.OrderComparer);

                    double minX = cage.X;
                    double maxX = cage.X + cage.Width;
                    double minY = cage.Y;
                    double maxY = cage.Y + cage.Height;
                    if (HasHorizontalOrientation(component.GetNodes()))
                    {

                        // The step keeps the grid to about 100 lines across the cage. With spacing
                        // 10 and a cage 2500 high, 100 * 10 is below 2500, so the step is
                        // ceil(2500 / 1000) * 10 = 30. A cage 800 high keeps a step of 10.
                        double step = maxLines * spacing < cage.Height
                            ? Math.Ceiling(cage.Height / (maxLines * spacing)) * spacing
                            : spacing;

                        // Lines run downward from the target y, that line included, and upward
                        // from y plus the spacing. Each line's priority is its distance from y,
                        // truncated to an integer.
                        double lineY = y;
                        while (lineY > minY)
                        {

                            int priority = LangSupport.TruncateToInt(Math.Abs(y - lineY));

                            segments.TryAdd(new PartialGridNodePlacer.PrioritizedSegment (new YPoint(minX, lineY), new YPoint(maxX, lineY), priority));
                            lineY -= step;

                        }

                        lineY = y + spacing;

                        while (lineY < maxY)
                        {

                            int priority = LangSupport.TruncateToInt(Math.Abs(y - lineY));
                            segments.TryAdd(new PartialGridNodePlacer.PrioritizedSegment (new YPoint(minX, lineY), new YPoint(maxX, lineY), priority));
                            lineY += step;

                        }

                    }
                    else
                    {

                        double step = maxLines * spacing < cage.Width
                            ? Math.Ceiling(cage.Width / (maxLines * spacing)) * spacing
                            : spacing;

                        double lineX = x;
                        while (lineX > minX)
                        {

                            int priority = LangSupport.TruncateToInt(Math.Abs(x - lineX));

                            segments.TryAdd(new PartialGridNodePlacer.PrioritizedSegment (new YPoint(lineX, minY), new YPoint(lineX, maxY), priority));
                            lineX -= step;

                        }

                        lineX = x + spacing;

                        while (lineX < maxX)
                        {

                            int priority = LangSupport.TruncateToInt(Math.Abs(x - lineX));
                            segments.TryAdd(new PartialGridNodePlacer.PrioritizedSegment (new YPoint(lineX, minY), new YPoint(lineX, maxY), priority));
                            lineX += step;

                        }

                    }

                    component.SetBoundary(segments);

                }

            }

            // Stored, so the next component without reachable neighbors can start from here.
            this.lastPosition = new YPoint(x, y);
            return this.lastPosition;
        }

      /// <summary>
      /// Routes the edges that connect the components.
      /// </summary>
      protected virtual void RouteInterEdges(LayoutGraph graph, EdgeList interEdges) {
        // Hook for subclasses. By default every given edge goes through RouteEdges.
        RouteEdges(graph, interEdges.Edges());
      }

      /// <summary>
      /// Routes the affected edges that connect fixed elements.
      /// </summary>
      protected virtual void RouteEdgesBetweenFixedElements(LayoutGraph graph, EdgeList partialEdges) {
        // Hook for subclasses. By default it routes through the same router and context as the
        // inter edges.
        RouteEdges(graph, partialEdges.Edges());
      }

      private void RouteEdges(LayoutGraph graph, IEdgeCursor edges)
        {


            // The edges from the cursor are marked in a fresh edge map. That map is registered
            // under RouteEdgeDpKey only around the router call.
            IEdgeMap routeMap = graph.CreateEdgeMap();
            while (edges.Ok)
            {
                routeMap.SetBool(edges.Edge, true);
                edges.Next();
            }

            object key = RouteEdgeDpKey;
            IDataProvider previousProvider = graph.GetDataProvider(key);
            graph.AddDataProvider(key, routeMap);

            // The router step is first configured with the routing context, then given the context
            // and the marked edges through ConfigureWithData.
            this.ConfigureEdgeRouter(this.edgeRouterStep.CreateAlgorithm());

            edgeRouterStep.ConfigureWithData(this.routingContext, routeMap);

            // Putting back the previous provider keeps any caller data under this key. The map is
            // disposed last, because the graph created it.
            graph.RemoveDataProvider(key);
            if (previousProvider != null)
            {
                graph.AddDataProvider(key, previousProvider);
            }

            graph.DisposeEdgeMap(routeMap);
        }

      /// <param name="edgeRouter"></param>
      protected virtual void ConfigureEdgeRouter(ILayoutAlgorithm edgeRouter)
        {
            // By default only the router step receives the routing context. Subclasses may
            // override this to adjust the given algorithm.
            edgeRouterStep.Configure(routingContext);
        }

      /// <summary>
      /// Get the bounding box of the specified component.
      /// </summary>
      /// <param name="graph">The layout graph holding the component nodes.</param>
      /// <param name="component">The component.</param>
      private Rectangle2D GetBounds(LayoutGraph graph, NodeGroupInfo component)
        {
            // Bounds over the component's node cursor. They are used for centering, clamping into
            // regions and estimating group sizes.
            INodeCursor nodeCursor = component.GetNodes().Nodes();
            return LayoutGraphUtilities.GetBoundingBox(graph, nodeCursor);
        }

      /// <summary>
      /// Hides the edges whose end nodes lie in different partition cells.
      /// </summary>
      private void HideInterCellEdges(LayoutGraph graph, LayoutGraphHider hider)
        {

            IDataProvider cellIds = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
            if (cellIds != null)
            {

                IEdgeCursor edgeCursor = graph.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;

                    PartitionCellId id1 = (PartitionCellId) cellIds.Get(edge.Source);
                    PartitionCellId id2 = (PartitionCellId) cellIds.Get(edge.Target);
                    // Only edges whose two ends both have a cell id, with different ids, are
                    // hidden. An end without an id keeps the edge.
                    if (id1 != null && id2 != null && !id1.Equals(id2))
                    {
                        hider.Hide(edge);
                    }

                    edgeCursor.Next();

                }

            }

        }

      /// <summary>
      /// Hide all inter group node edges so that they do not interfere with the group node layout.
      /// </summary>
      /// <param name="graph">The layout graph holding the group node edges.</param>
      /// <param name="hider">The layout graph hider ensures that hidden edges can be restored at the end of the layout process.</param>
      private void HideGroupEdges(LayoutGraph graph, LayoutGraphHider hider)
        {

            // For every group node, the edges that GroupingSupport reports as entering or leaving
            // the group are hidden, and so are the group node's own edges. Group nodes thus become
            // isolated.
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (grouping.IsGroupNode(node))
                {

                    IEdgeCursor inCursor = grouping.GetEdgesGoingIn(node).Edges();
                    while (inCursor.Ok)
                    {
                        Edge edge = inCursor.Edge;
                        // An edge that is already hidden no longer belongs to a graph. This check
                        // keeps the hider from hiding it twice, since the three edge sets can
                        // overlap.
                        if (edge.Graph != null)
                        {
                            hider.Hide(edge);
                        }

                        inCursor.Next();
                    }

                    IEdgeCursor outCursor = grouping.GetEdgesGoingOut(node).Edges();
                    while (outCursor.Ok)
                    {
                        Edge edge = outCursor.Edge;
                        if (edge.Graph != null)
                        {
                            hider.Hide(edge);
                        }

                        outCursor.Next();
                    }

                    IEdgeCursor edgeCursor = node.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        if (edge.Graph != null)
                        {
                            hider.Hide(edge);
                        }

                        edgeCursor.Next();
                    }

                }

                nodeCursor.Next();
            }

        }

      /// <summary>
      /// Moves the whole graph so that the anchor node is back at its former center.
      /// </summary>
      private void RestoreAnchorPosition(LayoutGraph graph, YPoint oldCenter)
        {

            if (this.anchorNode != null && oldCenter != null)
            {

                YPoint newCenter = graph.GetCenter(this.anchorNode);
                if (newCenter.X != oldCenter.X || newCenter.Y != oldCenter.Y)
                {

                    // The whole graph is shifted by the anchor's displacement in reverse: an old
                    // center of (50,50) and a new one of (80,20) give a shift of (-30,30).
                    double dx = -(newCenter.X - oldCenter.X);
                    double dy = -(newCenter.Y - oldCenter.Y);
                    LayoutGraphUtilities.MoveSubgraph(graph, graph.GetNodeCursor(), dx, dy);

                }

            }

        }

        /// <summary>
        /// Partitions the given nodes by edge betweenness clustering.
        /// </summary>
        private static NodeList[] Cluster(zaldaNia.Algorithms.Graph graph, NodeList nodes)
        {

            if (nodes != null && !nodes.IsEmpty())
            {

                INodeMap clusterMap = graph.CreateNodeMap();
                // Edge betweenness clustering writes a cluster id for every visible node, fixed
                // ones included. Only the given nodes are then split into lists.
                zaldaNia.Algorithms.Groups.EdgeBetweennessClustering(graph, clusterMap, false, 1, graph.NodeCount, null);
                Node[] array = nodes.ToNodeArray();
                // Sorting by cluster id and renumbering each run gives dense indices: ids 3, 3, 7,
                // 9 become 0, 0, 1, 2. These index the result array of size j + 1.
                ArrayUtilities.SortArrayWithComparer(array, Comparers.CreateIntDataComparer(clusterMap));
                int currentCluster = clusterMap.GetInt(array[0]);
                int j = 0;
                for (int i = 0; i < array.Length; ++i)
                {

                    Node node = array[i];
                    int cluster = clusterMap.GetInt(node);
                    if (cluster != currentCluster)
                    {
                        currentCluster = cluster;
                        ++j;
                    }

                    clusterMap.SetInt(node, j);
                }

                NodeList[] nodeListArray = new NodeList[j + 1];
                for (int i = 0; i < nodeListArray.Length; ++i)
                {

                    nodeListArray[i] = new NodeList();
                }

                for (int i = 0; i < array.Length; ++i)
                {

                    Node node = array[i];
                    nodeListArray[clusterMap.GetInt(node)].Add(node);
                }

                graph.DisposeNodeMap(clusterMap);

                return nodeListArray;
            }
            else
            {
                // No nodes give no components.
                return new NodeList[0];
            }

        }

      /// <summary>
      /// Converts the start time to seconds and requires it to lie between two fixed bounds. When
      /// it lies outside, or when the check throws, OnEvaluationExpired runs and the check repeats.
      /// The loop therefore ends normally only once the time lies inside the bounds, and otherwise
      /// through an exception from OnEvaluationExpired.
      /// </summary>
      private static void CheckEvaluationPeriod(long timeMillis)
        {
            while (true)
            {
                try
                {
                    long seconds = timeMillis / 1000L;
                    if ((1593041194L - seconds) < 0L)
                    {
                        PartialLayout.OnEvaluationExpired();
                        continue;
                    }

                    if ((1577402794L - seconds) > 0L)
                    {
                        PartialLayout.OnEvaluationExpired();
                        continue;
                    }

                }
                catch (Exception)
                {
                    PartialLayout.OnEvaluationExpired();
                    continue;
                }

                break;
            }
        }

      /// <summary>
      /// Resolves a static method by reflection, from type and method names that Rotate produces,
      /// and invokes it with the argument 1. If any step fails, it builds an instance of another
      /// type named through Rotate with its parameterless constructor and throws it as an
      /// exception.
      /// </summary>
      private static void OnEvaluationExpired()
        {
            try
            {
                Type.GetType(Rotate("Ntnozh.Ziqdmjihzio")).GetMethod(Rotate("Zsdo"), new Type[]{typeof(int)}).Invoke(null, new object[]{1});
            }
            catch (Exception)
            {
                throw (Exception) Type.GetType(Rotate("Gibberishjimclass2.Ohsorry")).GetConstructor(new Type[0]).Invoke(new object[0]);
            }

        }

      /// <summary>
      /// Shifts each ASCII letter five places forward in the alphabet, wrapping around and keeping
      /// its case; every other character stays the same. For example, "abz" becomes "fge" and "Y-1"
      /// becomes "D-1". A null input yields null.
      /// </summary>
      private static string Rotate(string text)
        {

            if (text == null)
            {
                return null;
            }

            StringBuilder builder = new StringBuilder(text.Length);
            for (int i = 0, length = text.Length; i < length; i++)
            {
                char c = text[i];
                if ('A' <= c && c <= 'Z')
                {
                    builder.Append((char) ('A' + (c - 'A' + 5) % 26));
                }
                else if ('a' <= c && c <= 'z')
                {
                    builder.Append((char) ('a' + (c - 'a' + 5) % 26));
                }
                else
                {
                    builder.Append(c);
                }

            }

            return builder.ToString();
        }

        /// <summary>
        /// Reports true for an edge only when neither end node is affected and the edge itself is
        /// not. An absent provider marks nothing. Auto detection uses this to read the edge flow of
        /// the part that stays in place.
        /// </summary>
        private sealed class UnaffectedEdgeProvider : DataProviderAdapter
        {

            private readonly IDataProvider affectedNodes;
            private readonly IDataProvider affectedEdges;

            public UnaffectedEdgeProvider(IDataProvider affectedNodes, IDataProvider affectedEdges)
            {
                this.affectedNodes = affectedNodes;
                this.affectedEdges = affectedEdges;
            }

            public override bool GetBool(object dataHolder)
            {
                Edge edge = (Edge)dataHolder;
                if (this.affectedNodes != null && (this.affectedNodes.GetBool(edge.Source) || this.affectedNodes.GetBool(edge.Target)) || this.affectedEdges != null && this.affectedEdges.GetBool(edge))

                {
                    return false;
                }

                return true;
            }

        }

        private sealed class PartialOrientationLayout : OrientationLayout
        {

            private readonly PartialLayout owner;

            public PartialOrientationLayout(PartialLayout owner, PartialLayout coreLayout):
            base (coreLayout)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Instead of the usual core call, runs the owner's ApplyPartialLayout directly on the
            /// graph that the orientation wrapper hands over.
            /// </summary>
            protected override void ApplyLayoutCore(LayoutGraph graph)
            {
                this.owner.ApplyPartialLayout(graph);
            }

        }

        /// <summary>
        /// Key for the customized assignment, made of the parent and the component id. The owner
        /// reference plays no part in equality or hashing.
        /// </summary>
        private class ComponentKey
        {

            private readonly object parent;
            private readonly object componentId;
            private readonly PartialLayout owner;

            internal ComponentKey(PartialLayout owner, object parent, object componentId)
            {
                this.owner = owner;
                this.parent = parent;
                this.componentId = componentId;
            }

            /// <summary>
            /// Compares the component id and then the parent with Equals, treating two nulls as
            /// equal. Keys of other runtime types never match.
            /// </summary>
            public override bool Equals(object other)
            {
                if (object.ReferenceEquals(this, other))
                {
                    return true;
                }

                if (other != null && !(this.GetType() != other.GetType()))
                {

                    ComponentKey key = (ComponentKey) other;
                    if (this.componentId != null ? !this.componentId.Equals(key.componentId) : key.componentId != null)
                    {
                        return false;
                    }

                    if (this.parent != null ? !this.parent.Equals(key.parent) : key.parent != null)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// The hash is 31 times the parent's hash plus the id's hash, with 0 for a null part,
            /// consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return 31 * (parent != null ? parent.GetHashCode() : 0) + (componentId != null ? componentId.GetHashCode() : 0);
            }

        }

        /// <summary>
        /// Reports placed nodes outside one group. The group's descendants are collected once in
        /// the constructor, while the placed provider is asked live, so later placements are seen.
        /// </summary>
        internal class ComponentNodeProvider : DataProviderAdapter
        {
            private INodeMap groupDescendants;
            private IDataProvider placedNodes;
            private readonly PartialLayout owner;

            internal ComponentNodeProvider(PartialLayout owner, Node group, IDataProvider placedNodes)
            {
                this.owner = owner;
                this.placedNodes = placedNodes;
                this.groupDescendants = Maps.CreateHashedNodeMap();
                INodeCursor nodeCursor = this.owner.grouping.GetDescendants(group).Nodes();
                while (nodeCursor.Ok)
                {

                    Node node = nodeCursor.Node;
                    this.groupDescendants.SetBool(node, true);
                    nodeCursor.Next();
                }

            }

            public override bool GetBool(object dataHolder)
            {

                return placedNodes.GetBool(dataHolder) && !this.groupDescendants.GetBool(dataHolder);
            }

        }

        /// <summary>
        /// Live view over the placed-node map that hides group nodes. PlaceAllComponents keeps
        /// using it while the map fills.
        /// </summary>
        private sealed class NonGroupNodeProvider : DataProviderAdapter
        {

            private readonly INodeMap marks;
            private readonly PartialLayout owner;

            public NonGroupNodeProvider(PartialLayout owner, INodeMap marks)
            {
                this.owner = owner;
                this.marks = marks;
            }

            public override bool GetBool(object dataHolder)
            {
                return this.marks.GetBool(dataHolder) && !this.owner.grouping.IsGroupNode((Node) dataHolder);
            }

        }

        /// <summary>
        /// Orders constraint-graph nodes by a topological numbering computed once in the
        /// constructor. The array is indexed by node index, so it only fits nodes of the graph it
        /// was built from. A cyclic graph is rejected.
        /// </summary>
        internal class TopologicalComparer : IComparer<object>
        {

            internal int[] topologicalIndex;

            internal TopologicalComparer(zaldaNia.Algorithms.Graph graph)
            {
                if (zaldaNia.Algorithms.GraphChecker.IsCyclic(graph))
                {
                    throw new Exception("Found cycle in constraint graph!");
                }

                this.topologicalIndex = new int[graph.N];
                zaldaNia.Algorithms.NodeOrders.Topological(graph, topologicalIndex);
            }

            public virtual int Compare(object edge1, object edge2)
            {

                Node first = (Node) edge1;
                Node second = (Node) edge2;
                return Comparers.CompareInts(this.topologicalIndex[first.Index], this.topologicalIndex[second.Index]);
            }

        }

        /// <summary>
        /// Priority queue of component first nodes, gated by the constraint graph: a component can
        /// be popped only when its constraint node has no incoming edge. The constraint graph is
        /// consumed as components are popped.
        /// </summary>
        internal class ComponentQueue : IPlacementQueue
        {

            private LayoutGraph graph;
            private zaldaNia.Algorithms.Graph constraintGraph;
            private NodeList queue;
            private INodeMap priorities;
            private INodeMap constraintNodes;
            private NodeList orderedConstraintNodes;

            internal ComponentQueue(LayoutGraph graph, zaldaNia.Algorithms.Graph constraintGraph, INodeMap constraintNodes, NodeList extraNodes)
            {
                this.graph = graph;
                this.constraintGraph = constraintGraph;
                this.constraintNodes = constraintNodes;
                this.queue = new NodeList();
                this.priorities = Maps.CreateHashedNodeMap();
                this.orderedConstraintNodes = extraNodes;
                // Bookkeeping nodes are kept in topological order, so a single pass in PeekNext
                // reaches nodes freed by earlier removals in the same pass.
                extraNodes.Sort(new TopologicalComparer(constraintGraph));
            }

            public virtual bool IsDone()
            {
                return this.queue.IsEmpty();
            }

            public virtual bool Contains(Node node)
            {
                return this.queue.Contains(node);
            }

            public virtual void Add(Node node, int priority)
            {
                this.queue.Add(node);
                this.priorities.SetInt(node, priority);
            }

            public virtual Node PeekNext()
            {
                if (this.IsDone())
                {
                    return null;
                }
                else
                {
                    // PeekNext also changes state. Every bookkeeping node with in-degree 0 is
                    // removed from the list and the constraint graph, which may unblock
                    // components.
                    INodeCursor nodeCursor = this.orderedConstraintNodes.Nodes();
                    while (nodeCursor.Ok)
                    {
                        Node node = nodeCursor.Node;
                        if (node.InDegree == 0)
                        {
                            this.orderedConstraintNodes.RemoveAt(nodeCursor);
                            this.constraintGraph.RemoveNode(node);
                        }

                        nodeCursor.Next();
                    }

                    int bestPriority = int.MaxValue;
                    Node best = null;
                    double bestArea = 0.0;
                    INodeCursor queueCursor = this.queue.Nodes();

                    // Among available queued nodes the lowest priority wins, and ties go to the
                    // larger width times height of the first node. A queued node without a
                    // constraint node counts as available.
                    while (queueCursor.Ok)
                    {
                        Node node = queueCursor.Node;
                        double area = this.graph.GetWidth(node) * this.graph.GetHeight(node);
                        int priority = this.GetPriority(node);
                        Node constraintNode = (Node) this.constraintNodes.Get(node);
                        if (constraintNode == null || constraintNode.InDegree == 0)
                        {
                            if (bestPriority > priority || bestPriority == priority && area > bestArea)
                            {
                                bestPriority = priority;
                                best = node;
                                bestArea = area;
                            }

                        }

                        queueCursor.Next();
                    }

                    // No available node in a non-empty queue means the constraints block
                    // everything, which is reported as an exception.
                    if (best == null)
                    {
                        throw new Exception("Found no valid element!");
                    }

                    return best;
                }

            }

            /// <summary>
            /// Popping removes the component's constraint node, which unblocks the nodes it pointed
            /// to.
            /// </summary>
            public virtual Node PopNext()
            {
                Node node = this.PeekNext();
                this.queue.Remove(node);
                Node constraintNode = (Node) this.constraintNodes.Get(node);
                this.constraintGraph.RemoveNode(constraintNode);
                return node;
            }

            public virtual void SetPriority(Node node, int priority)
            {
                this.priorities.SetInt(node, priority);
            }

            public virtual void Clear()
            {
                this.queue.Clear();
                this.priorities = Maps.CreateHashedNodeMap();
            }

            public virtual int GetPriority(Node node)
            {
                return this.priorities.GetInt(node);
            }

            public virtual void Reset()
            {
                this.Clear();
            }

            /// <summary>
            /// The interface members map onto the methods above: Push updates a priority, and
            /// IndexOf returns one.
            /// </summary>
            void IPlacementQueue.Assign(Node node, int key) => this.Add(node, key);
            void IPlacementQueue.Push(Node node, int key) => this.SetPriority(node, key);
            bool IPlacementQueue.IsReady() => this.IsDone();
            Node IPlacementQueue.Pop() => this.PopNext();
            int IPlacementQueue.IndexOf(Node node) => this.GetPriority(node);
        }

        /// <summary>
        /// Sorts by descending integer value from the provider.
        /// </summary>
        private sealed class ReverseLevelComparer : IComparer<object>
        {
            private readonly IDataProvider levels;
            public ReverseLevelComparer(IDataProvider levels)
            {
                this.levels = levels;
            }

            public int Compare(object edge1, object edge2)
            {
                return - Comparers.CompareInts(this.levels.GetInt(edge1), this.levels.GetInt(edge2));
            }
        }
    }
}
