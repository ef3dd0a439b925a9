/*
 * Collects per-item and global settings for a hierarchic layout run and registers them with a
 * LayoutGraphAdapter when Apply is called. Almost every property has a backing field that stays
 * null until its getter is first read or its setter is called; the getter then creates and stores
 * an empty mapping or collection. In most steps Apply reads these fields rather than the getters,
 * so a setting nobody touched is passed on as null. Apply also builds an edge crossing cost
 * mapping from critical priorities, and prefers the constraint data objects over the obsolete
 * constraint factories. A private HierarchicLayout, created on demand, supplies the factories that
 * some settings need.
 */
namespace zaldaNia.Layout.Hierarchic
{
	using zaldaNia.Algorithms;
	using zaldaNia.Annotations;
	using zaldaNia.Geometry;
	using zaldaNia.Graph;
	using zaldaNia.Layout;
	using zaldaNia.Layout.Grid;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

    ///<summary>
    /// Specifies custom data for the <see cref="HierarchicLayout"/>.
    ///</summary>
    public class HierarchicLayoutData : LayoutData
	{
        /// <summary>
        /// Created only by the Layout property. It is used here only to create the layer
        /// constraint, sequence constraint and incremental hints factories; this class never runs
        /// it.
        /// </summary>
        private HierarchicLayout _hierarchicLayout;
        /// <summary>
        /// Backing fields for the lazily created properties below. A field is still null if its
        /// getter was never read and its setter was never called, and most Apply steps test or pass
        /// on these fields directly.
        /// </summary>
        private ItemMapping<IEdge, IEnumerable<IPoint>> alternativeEdgePaths;
        private ItemMapping<INode, IRectangle> alternativeGroupBounds;
        private ItemMapping<IEdge, int> criticalEdgePriorities;
        private ItemCollection<INode> folderNodes;
        private ItemMapping<IEdge, EdgeLayoutDescriptor> edgeLayoutDescriptors;
        private ItemMapping<INode, NodeLayoutDescriptor> nodeLayoutDescriptors;
        private ItemMapping<INode, NodeHalo> nodeHalos;
        private ItemCollectionMapping<INode, ILayoutAlgorithm> subComponents;
        private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
        private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
        private ItemMapping<IEdge, ICollection<PortCandidate>> sourcePortCandidates;
        private ItemMapping<IEdge, ICollection<PortCandidate>> targetPortCandidates;
        private ItemMapping<INode, PortCandidateSet> nodePortCandidateSets;
        private ItemMapping<IEdge, object> sourceGroupIds;
        private ItemMapping<IEdge, object> sourcePortGroupIds;
        private ItemMapping<IEdge, object> targetGroupIds;
        private ItemMapping<IEdge, object> targetPortGroupIds;
        private ItemCollectionMapping<IEdge, BusDescriptor> busDescriptors;
        private ItemMapping<INode, int> busRootOffsets;
        private ItemCollection<INode> nodesBeforeBus;
        /// <summary>
        /// If both the constraint data and the obsolete factory are non-null, Apply uses only the
        /// data object (layerConstraints over layerConstraintFactory, sequenceConstraints over
        /// sequenceConstraintFactory).
        /// </summary>
        private LayerConstraintData layerConstraints;
        private SequenceConstraintData sequenceConstraints;
        private ILayerConstraintFactory layerConstraintFactory;
        private ISequenceConstraintFactory sequenceConstraintFactory;
        private IncrementalHintItemMapping incrementalHintItemMapping;
        private AbortHandler abortHandler;
        private PartitionGridData partitionGridData;
        private SelfLoopCalculatorData selfLoopCalculatorData;
        private ItemMapping<IEdge, int> constraintIncrementalLayererAdditionalEdgeWeights;
        private ItemCollection<INode> bfsLayererCoreNodes;
        private ItemMapping<INode, int> givenLayersLayererIds;
        private ItemMapping<IEdge, double> edgeDirectedness;
        private ItemMapping<IEdge, double> edgeThickness;
        private ItemMapping<IEdge, double> edgeCrossingCosts;
        private ItemMapping<INode, double> groupBorderCrossingCosts;
        private ItemMapping<ILabel, PreferredPlacementDescriptor> edgeLabelPreferredPlacement;
        private ItemCollection<INode> uniformPortAssignmentGroups;
        /// <summary>
        /// Plain flag with no lazy creation. It defaults to false, and only Apply reads it.
        /// </summary>
        private bool reduceCriticalEdgeCrossings;

        /// <summary>
        /// Creates the HierarchicLayout on first access and returns the same instance afterwards.
        /// The first access comes from the obsolete factory getters, or from Apply when incremental
        /// hints are present.
        /// </summary>
        private HierarchicLayout Layout
        {
            get { return _hierarchicLayout ?? (_hierarchicLayout = new HierarchicLayout()); }
        }

        [NotNullAttribute]
        public ItemMapping<IEdge, IEnumerable<IPoint>> AlternativeEdgePaths
        {
            get
            {
                // Reading this getter stores the new mapping, so the field is non-null from then
                // on and Apply treats the property as supplied. Apply turns each point sequence
                // into a path with ToYPointPath before registering it under
                // AlternativeEdgePathDpKey.
                return alternativeEdgePaths ??
                       (alternativeEdgePaths = new ItemMapping<IEdge, IEnumerable<IPoint>>());
            }
            set { alternativeEdgePaths = value; }
        }

        [NotNullAttribute]
        public ItemMapping<INode, IRectangle> AlternativeGroupBounds
        {
            // Apply turns each mapped rectangle into a layout rectangle with ToYRectangle before
            // registering it under AlternativeGroupBoundsDpKey.
            get { return alternativeGroupBounds ?? (alternativeGroupBounds = new ItemMapping<INode, IRectangle>()); }
            set { alternativeGroupBounds = value; }
        }


        /// <summary>
        /// Provides a {@link Mapper} for edge critical priority associations.
        /// <seealso cref="HierarchicLayout.ReduceCriticalEdgeCrossings"/>
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, int> CriticalEdgePriorities
        {
            // Apply always registers this under CriticalEdgePriorityDpKey. It also feeds the
            // derived crossing costs, but only when ReduceCriticalEdgeCrossings is true and this
            // field is non-null. Reading this getter once is enough to make the field non-null.
            get { return criticalEdgePriorities ?? (criticalEdgePriorities = new ItemMapping<IEdge, int>()); }
            set { criticalEdgePriorities = value; }
        }

        /// <summary>
        /// Gets or sets whether the crossing costs of edges are raised according to their critical priorities.
        /// </summary>
        public bool ReduceCriticalEdgeCrossings
        {
            // When true and critical priorities exist, Apply registers a derived mapping instead
            // of EdgeCrossingCosts. In that mapping each edge's cost is at least its priority plus
            // one.
            get { return reduceCriticalEdgeCrossings; }
            set { reduceCriticalEdgeCrossings = value; }
        }

        /// <summary>
        /// Provides the collection of folder nodes.
        /// </summary>
        [NotNullAttribute]
        public ItemCollection<INode> FolderNodes
        {
            // Registered under HierarchicLayout.FolderNodesDpKey.
            get { return folderNodes ?? (folderNodes = new ItemCollection<INode>()); }
            set { folderNodes = value; }
        }

        /// <summary>
        /// Provides a {@link Mapper} for edge <see cref="EdgeLayoutDescriptor"/> associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, EdgeLayoutDescriptor> EdgeLayoutDescriptors
        {
            // Registered under HierarchicLayoutCore.EdgeLayoutDescriptorDpKey.
            get { return edgeLayoutDescriptors ?? (edgeLayoutDescriptors = new ItemMapping<IEdge, EdgeLayoutDescriptor>()); }
            set { edgeLayoutDescriptors = value; }
        }
        ///<summary>
        /// Provides a {@link Mapper} for node <see cref="NodeLayoutDescriptor"/> associations.
        ///</summary>
        [NotNullAttribute]
        public ItemMapping<INode, NodeLayoutDescriptor> NodeLayoutDescriptors
        {
            // Registered under HierarchicLayoutCore.NodeLayoutDescriptorDpKey.
            get { return nodeLayoutDescriptors ?? (nodeLayoutDescriptors = new ItemMapping<INode, NodeLayoutDescriptor>()); }
            set { nodeLayoutDescriptors = value; }
        }

        /// <summary>
        /// Provides a {@link Mapper} for node halo associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<INode, NodeHalo> NodeHalos
        {
            get { return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>()); }
            set { nodeHalos = value; }
        }
		
		/// <summary>
        /// Provides a {@link Mapper} associating layout algorithms a sets of nodes that should be layed out together.
        /// </summary>
        [NotNullAttribute]
        public ItemCollectionMapping<INode, ILayoutAlgorithm> SubComponents
        {
            // Unlike the plain item mappings, this applies itself in Apply and supplies both
            // SubComponentIdDpKey and SubComponentLayoutAlgorithmDpKey.
            get { return subComponents ?? (subComponents = new ItemCollectionMapping<INode, ILayoutAlgorithm>()); }
            set { subComponents = value; }
        }
		
		/// <summary>
        /// Provides a {@link Mapper} for edge source port constraint associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
        {
            get
            {
                // Registered under PortConstraintKeys.SourcePortConstraintDpKey; the target
                // counterpart below goes under TargetPortConstraintDpKey.
                return sourcePortConstraints ??
                       (sourcePortConstraints = new ItemMapping<IEdge, PortConstraint>());
            }
            set { sourcePortConstraints = value; }
        }

        /// <summary>
        /// Provides a {@link Mapper} for edge target port constraint associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
        {
            get
            {
                return targetPortConstraints ??
                       (targetPortConstraints = new ItemMapping<IEdge, PortConstraint>());
            }
            set { targetPortConstraints = value; }
        }

        /// <summary>
        /// Provides a {@link Mapper} for edge source port candidate associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, ICollection<PortCandidate>> SourcePortCandidates
        {
            get
            {
                // Each edge maps to a collection of candidates. Apply registers it under
                // PortCandidate.SourcePortCandidateCollectionDpKey.
                return sourcePortCandidates ??
                       (sourcePortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
            }
            set { sourcePortCandidates = value; }
        }

        /// <summary>
        /// Provides a {@link Mapper} for edge target port candidate associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, ICollection<PortCandidate>> TargetPortCandidates
        {
            get
            {
                return targetPortCandidates ??
                       (targetPortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
            }
            set { targetPortCandidates = value; }
        }

        /// <summary>
        /// Provides a {@link Mapper} for node port candidate set associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<INode, PortCandidateSet> NodePortCandidateSets
        {
            get
            {
                return nodePortCandidateSets ??
                       (nodePortCandidateSets = new ItemMapping<INode, PortCandidateSet>());
            }
            set { nodePortCandidateSets = value; }
        }
		/// <summary>
        /// Provides a <see cref="DataProvider"/> for source group id associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, object> SourceGroupIds
        {
            get
            {
                // Source and target group ids are registered during the first block of Apply. The
                // port group ids are registered near its end, under separate keys.
                return sourceGroupIds ??
                       (sourceGroupIds = new ItemMapping<IEdge, object>());
            }
            set { sourceGroupIds = value; }
        }

        /// <summary>
        /// Provides a <see cref="DataProvider"/> for source port group id associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, object> SourcePortGroupIds
        {
            get { return sourcePortGroupIds ?? (sourcePortGroupIds = new ItemMapping<IEdge, object>()); }
            set { sourcePortGroupIds = value; }
        }

        /// <summary>
        /// Provides a DataProvider for target group id associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, object> TargetGroupIds
        {
            get { return targetGroupIds ?? (targetGroupIds = new ItemMapping<IEdge, object>()); }
            set { targetGroupIds = value; }
        }

        /// <summary>
        /// Provides a <see cref="DataProvider"/> for target port group id associations.
        /// </summary>
        [NotNullAttribute]
        public ItemMapping<IEdge, object> TargetPortGroupIds
        {
            get { return targetPortGroupIds ?? (targetPortGroupIds = new ItemMapping<IEdge, object>()); }
            set { targetPortGroupIds = value; }
        }

        /// <summary>
        /// Provides a {@link Mapper} for bus descriptor associations.
        /// </summary>
        [NotNullAttribute]
        public ItemCollectionMapping<IEdge, BusDescriptor> Buses
        {
            // Backed by busDescriptors. Apply passes null as the id key, so only
            // BusDescriptorDpKey is supplied.
            get { return busDescriptors ?? (busDescriptors = new ItemCollectionMapping<IEdge, BusDescriptor>()); }
            set { busDescriptors = value; }
        }

        [NotNullAttribute]
        public ItemMapping<INode, int> BusRootOffsets
        {
            // Apply reads this through the property rather than the field, so the mapping is
            // always created and registered under BusDescriptor.RootOffsetDpKey.
            get { return busRootOffsets ?? (busRootOffsets = new ItemMapping<INode, int>()); }
            set { busRootOffsets = value; }
        }

        [NotNullAttribute]
        public ItemCollection<INode> NodesBeforeBus
        {
            // Also read through the property in Apply, so it is always created and registered
            // under BusDescriptor.PlaceBeforeBusDpKey.
            get { return nodesBeforeBus ?? (nodesBeforeBus = new ItemCollection<INode>()); }
            set { nodesBeforeBus = value; }
        }


	    public HierarchicLayoutData() {}

		[NotNull]
        public LayerConstraintData LayerConstraints
        {
            // Once this getter has been read, the field is non-null and Apply no longer registers
            // the obsolete LayerConstraintFactory memento.
            get { return layerConstraints ?? (layerConstraints = new LayerConstraintData()); }
            set { layerConstraints = value; }
        }

        [NotNull]
        public SequenceConstraintData SequenceConstraints
        {
            get { return sequenceConstraints ?? (sequenceConstraints = new SequenceConstraintData()); }
            set { sequenceConstraints = value; }
        }

        [NotNull, Obsolete("Use LayerConstraints instead")]
        public ILayerConstraintFactory LayerConstraintFactory
        {
            // Creates the factory through the private HierarchicLayout, passing null. Apply uses
            // the factory's Memento only while layerConstraints is still null.
            get { return layerConstraintFactory ?? (layerConstraintFactory = Layout.CreateLayerConstraintFactory(null)); }
            set { layerConstraintFactory = value; }
        }

        [NotNull, Obsolete("Use SequenceConstraints instead")]
        public ISequenceConstraintFactory SequenceConstraintFactory
        {
            // Same pattern as LayerConstraintFactory. Its Memento is registered only while
            // sequenceConstraints is null.
            get { return sequenceConstraintFactory ?? (sequenceConstraintFactory = Layout.CreateSequenceConstraintFactory(null)); }
            set { sequenceConstraintFactory = value; }
        }

        /// <summary>
        /// Provides the incremental hints for the graph elements.
        /// The mapped values are created with the {@link IIncrementalHintsFactory} of the layout.
        /// </summary>
        /// <seealso cref="HierarchicLayout.CreateIncrementalHintsFactory()"/>
        [NotNull]
        public IncrementalHintItemMapping IncrementalHints
        {
            // Apply registers this together with a fresh factory from
            // Layout.CreateIncrementalHintsFactory(). The factory is created only when this field
            // is non-null.
            get { return incrementalHintItemMapping ?? (incrementalHintItemMapping = new IncrementalHintItemMapping()); }
            set { incrementalHintItemMapping = value; }
        }

        /// <summary>
        /// Provides the calculated integral layer indices for the nodes of the
        /// layouted graph.
        /// Return null if the information should not be available after the layout run.
        /// </summary>
        [CanBeNull]
        public IMapper<INode, int> LayerIndices { get; set; }

        /// <summary>
        /// Provides the calculated integral sequence indices for the nodes of the layouted graph.
        /// Return null if the information should not be available after the layout run.
        /// </summary>
        [CanBeNull]
        public IMapper<INode, int> SequenceIndices { get; set; }

        /// <summary>
        /// Gets or sets the object that may be used to cancel the layout run.
        ///<seealso cref="HierarchicLayout.AbortHandler"/>
        /// </summary>
        [CanBeNull]
        public AbortHandler AbortHandler
        {
            // The getter never returns null. Assigning null only makes the next read create a new
            // handler. Apply passes the field itself, so a handler reaches the adapter only after
            // this getter is read or a value is assigned.
            get { return abortHandler ?? (abortHandler = new AbortHandler()); }
            set {abortHandler = value;}
        }

        [NotNull]
        public PartitionGridData PartitionGridData
        {
            // Applies itself in Apply when the field is non-null; it receives the copied layout
            // graph as well.
            get { return partitionGridData ?? (partitionGridData = new PartitionGridData()); }
            set { partitionGridData = value;}
        }


        [NotNull]
        public SelfLoopCalculatorData SelfLoopCalculatorData
        {
            // Applies itself in Apply when the field is non-null, like PartitionGridData.
            get { return selfLoopCalculatorData ?? (selfLoopCalculatorData = new SelfLoopCalculatorData()); }
            set { selfLoopCalculatorData = value; }
        }

        [NotNull]
        public ItemMapping<IEdge, int> ConstraintIncrementalLayererAdditionalEdgeWeights
        {
            get
            {
                // Registered under ConstraintIncrementalLayerer.AdditionalEdgeWeightDpKey.
                return constraintIncrementalLayererAdditionalEdgeWeights ??
                       (constraintIncrementalLayererAdditionalEdgeWeights = new ItemMapping<IEdge, int>());
            }
            set { constraintIncrementalLayererAdditionalEdgeWeights = value; }
        }

        [NotNull]
        public ItemCollection<INode> BfsLayererCoreNodes
        {
            // Registered under BFSLayerer.CoreNodesDpKey.
            get { return bfsLayererCoreNodes ?? (bfsLayererCoreNodes = new ItemCollection<INode>()); }
            set { bfsLayererCoreNodes = value; }
        }

        [NotNull]
        public ItemMapping<INode, int> GivenLayersLayererIds
        {
            get
            {
                // Registered under GivenLayersLayerer.LayerIdDpKey.
                return givenLayersLayererIds ??
                       (givenLayersLayererIds = new ItemMapping<INode, int>());
            }
            set { givenLayersLayererIds = value; }
        }

        /// <summary>
        /// Provides a <see cref="DataProvider"/> for edge directedness associations.
        /// Use this instance provide explicit edge directedness information for edges.
        /// </summary>
        [NotNull]
        public ItemMapping<IEdge, double> EdgeDirectedness
        {
            // Registered under HierarchicLayout.EdgeDirectednessDpKey.
            get { return edgeDirectedness ?? (edgeDirectedness = new ItemMapping<IEdge, double>()); }
            set { edgeDirectedness = value; }
        }

        /// <summary>
        /// Provides a <see cref="DataProvider"/> for edge thickness associations.
        /// Use this instance to provide a thickness to the edges.
        /// </summary>
        [NotNull]
        public ItemMapping<IEdge, double> EdgeThickness
        {
            // Registered under HierarchicLayout.EdgeThicknessDpKey.
            get { return edgeThickness ?? (edgeThickness = new ItemMapping<IEdge, double>()); }
            set { edgeThickness = value; }
        }

        [NotNull]
        public ItemMapping<IEdge, double> EdgeCrossingCosts
        {
            // DefaultValue 1 is set only on the lazily created instance; a mapping assigned
            // through the setter keeps its own default. When the field is null, Apply's
            // critical-priority step uses the same base cost of 1.
            get { return edgeCrossingCosts ?? (edgeCrossingCosts = new ItemMapping<IEdge, double>{DefaultValue = 1}); }
            set { edgeCrossingCosts = value; }
        }

        [NotNull]
        public ItemMapping<INode, double> GroupBorderCrossingCosts
        {
            get
            {
                // DefaultValue 5 is set only on the lazily created instance. Apply registers this
                // under GroupBorderCrossingCostDpKey.
                return groupBorderCrossingCosts ??
                       (groupBorderCrossingCosts = new ItemMapping<INode, double> {DefaultValue = 5});
            }
            set { groupBorderCrossingCosts = value; }
        }

        [NotNull]
        public ItemMapping<ILabel, PreferredPlacementDescriptor> EdgeLabelPreferredPlacement
        {
            get
            {
                // Keyed by label rather than edge. Apply registers it under
                // LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey.
                return edgeLabelPreferredPlacement ??
                       (edgeLabelPreferredPlacement = new ItemMapping<ILabel, PreferredPlacementDescriptor>());
            }
            set { edgeLabelPreferredPlacement = value; }
        }

        [NotNull] 
        public ItemCollection<INode> UniformPortAssignmentGroups
        {
            get
            {
                // Registered under HierarchicLayout.UniformPortAssignmentGroupsDpKey.
                return uniformPortAssignmentGroups ??
                       (uniformPortAssignmentGroups = new ItemCollection<INode>());
            }
            set { uniformPortAssignmentGroups = value; }
        }

        /// <summary>
        /// Transfers every setting to the adapter in one pass. It first registers the plain item
        /// mappings, then the crossing costs, then the constraint, hint, sub-component, bus and
        /// index data, and finally the remaining layerer, edge and port-group mappings. Most steps
        /// pass fields as they are, so untouched settings are handed on as null.
        /// </summary>
        internal protected override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
        {
            // The last argument converts each mapped value before registration. Point sequences
            // become paths, and rectangles become layout rectangles.
            SetupMappedItemMapping(adapter, layout, HierarchicLayout.AlternativeEdgePathDpKey, alternativeEdgePaths, points => points.ToYPointPath());
            SetupMappedItemMapping(adapter, layout, HierarchicLayout.AlternativeGroupBoundsDpKey, alternativeGroupBounds, rect => rect.ToYRectangle());
            SetupItemMapping(adapter, layout, HierarchicLayout.FolderNodesDpKey, folderNodes);
            SetupItemMapping(adapter, layout, HierarchicLayout.CriticalEdgePriorityDpKey, criticalEdgePriorities);
            SetupItemMapping(adapter, layout, HierarchicLayout.GroupBorderCrossingCostDpKey, groupBorderCrossingCosts);
            SetupItemMapping(adapter, layout, HierarchicLayoutCore.EdgeLayoutDescriptorDpKey, edgeLayoutDescriptors);
            SetupItemMapping(adapter, layout, HierarchicLayoutCore.NodeLayoutDescriptorDpKey, nodeLayoutDescriptors);
            SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
            SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
            SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
            SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidates);
            SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidates);
            SetupItemMapping(adapter, layout, PortCandidateSet.NodePortCandidateSetDpKey, nodePortCandidateSets);
            SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
            SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
            
            // Both conditions are needed. With the flag off, or with no priorities at all, the
            // caller's EdgeCrossingCosts mapping is registered unchanged in the else branch.
            if (ReduceCriticalEdgeCrossings && criticalEdgePriorities != null)
            {
                // The combined costs go into a new dictionary-backed mapping, so the caller's
                // EdgeCrossingCosts mapping is not modified.
                var edgeCrossingCostMapping = new ItemMapping<IEdge, double> {Mapper = new DictionaryMapper<IEdge, double>()};
                var criticalEdgeMapper = criticalEdgePriorities.ProvideMapper(adapter, layout);
                // When no cost mapping was ever created, each edge's previous cost is taken as 1.
                var edgeCostMapper = edgeCrossingCosts != null ? edgeCrossingCosts.ProvideMapper(adapter, layout) : null;
                // Only edges of the adapted graph receive an entry in the combined mapping.
                foreach (var edge in adapter.AdaptedGraph.Edges)
                {
                    // A null priority mapper counts as priority 0, which gives every edge a cost
                    // of at least 1.
                    int criticalPriority = criticalEdgeMapper != null ? criticalEdgeMapper[edge] : 0;
                    double oldCost = edgeCostMapper != null ? edgeCostMapper[edge] : 1;
                    // The cost is the larger of priority plus one and the previous cost. For
                    // example, priority 3 with cost 1 gives max(4, 1) = 4. Priority 0 with cost
                    // 2.5 gives max(1, 2.5) = 2.5, so a high user cost is never lowered.
                    edgeCrossingCostMapping.Mapper[edge] = Math.Max(criticalPriority + 1, oldCost);
                }
                // Registered under the same key as EdgeCrossingCosts, so the caller's own mapping
                // contributes only through the previous costs read above.
                SetupItemMapping(adapter, layout, HierarchicLayout.EdgeCrossingCostDpKey, edgeCrossingCostMapping);
            } else
            {
                SetupItemMapping(adapter, layout, HierarchicLayout.EdgeCrossingCostDpKey, edgeCrossingCosts);
            }

            // Constraint data takes precedence. The obsolete factory's memento is used only when
            // layerConstraints was never read or assigned.
            if (layerConstraints != null)
            {
                layerConstraints.Apply(adapter, layout, layoutGraph);
            } else if (layerConstraintFactory != null)
            {
                // The memento is registered as one constant for the whole graph, not per item.
                SetupConstant(adapter, HierarchicLayout.LayerConstraintsMementoDpKey, layerConstraintFactory.Memento);
            }
            // Same precedence as for layer constraints: sequenceConstraints first, then the
            // factory memento.
            if (sequenceConstraints != null) {
                sequenceConstraints.Apply(adapter, layout, layoutGraph);
            } else if (sequenceConstraintFactory != null)
            {
                SetupConstant(adapter, HierarchicLayout.SequenceConstraintsMementoDpKey, sequenceConstraintFactory.Memento);
            }
            if (incrementalHintItemMapping != null)
            {
                // The hints factory comes from the lazily created HierarchicLayout, so this line
                // may be the first to create it.
                SetupMappedContextItemMapping(adapter, layout, HierarchicLayout.IncrementalHintsDpKey, incrementalHintItemMapping, Layout.CreateIncrementalHintsFactory());
            }

            if (subComponents != null)
            {
                subComponents.Apply(adapter, layout, HierarchicLayout.SubComponentIdDpKey, HierarchicLayout.SubComponentLayoutAlgorithmDpKey);
            }

            if (busDescriptors != null) {
                // A null id key is passed, so only the bus descriptor key is supplied.
                busDescriptors.Apply(adapter, layout, null, HierarchicLayout.BusDescriptorDpKey);
            }
            // These two read the properties, not the fields, so empty mappings are created and
            // registered even when the caller never set them.
            SetupItemMapping(adapter, layout, BusDescriptor.PlaceBeforeBusDpKey, NodesBeforeBus);
            SetupItemMapping(adapter, layout, BusDescriptor.RootOffsetDpKey, BusRootOffsets);
            // LayerIndices and SequenceIndices are auto-properties with no lazy creation; whatever
            // mapper the caller assigned, including null, is passed on as is.
            SetupProvider(adapter, HierarchicLayout.LayerIndexDpKey, LayerIndices);
            SetupProvider(adapter, HierarchicLayout.SequenceIndexDpKey, SequenceIndices);
            // Uses the field, not the property, so this call does not create an AbortHandler.
            SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
            // Partition grid data receives the copied layout graph along with the adapter and
            // layout.
            if (partitionGridData != null) {
                partitionGridData.Apply(adapter, layout, layoutGraph);
            }

            if (selfLoopCalculatorData != null) {
                selfLoopCalculatorData.Apply(adapter, layout, layoutGraph);
            }

            // The layerer-specific mappings below are registered whether or not that layerer is in
            // use.
            SetupItemMapping(adapter, layout, ConstraintIncrementalLayerer.AdditionalEdgeWeightDpKey, constraintIncrementalLayererAdditionalEdgeWeights);

            SetupItemMapping(adapter, layout, BFSLayerer.CoreNodesDpKey, bfsLayererCoreNodes);

            SetupItemMapping(adapter, layout, GivenLayersLayerer.LayerIdDpKey, givenLayersLayererIds);

            SetupItemMapping(adapter, layout, HierarchicLayout.EdgeDirectednessDpKey, edgeDirectedness);
            SetupItemMapping(adapter, layout, HierarchicLayout.EdgeThicknessDpKey, edgeThickness);

            // Port group ids are registered under keys separate from the source and target group
            // ids above.
            SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortGroupIdDpKey, sourcePortGroupIds);
            SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortGroupIdDpKey, targetPortGroupIds);

            // Preferred placements are keyed by edge label.
            SetupItemMapping(adapter, layout, LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, edgeLabelPreferredPlacement);

            SetupItemMapping(adapter, layout, HierarchicLayout.UniformPortAssignmentGroupsDpKey, uniformPortAssignmentGroups);
        }


	}
}
