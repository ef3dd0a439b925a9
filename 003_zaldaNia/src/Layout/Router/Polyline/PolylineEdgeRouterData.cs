using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using Object = System.Object;
namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// Specifies custom data for the polyline <see cref="EdgeRouter"/>.
	/// </summary>
	/// <seealso cref="zaldaNia.Layout.Grid.PartitionGridData"/>
	public class PolylineEdgeRouterData : LayoutData
	{
		/// <summary>
		/// Each field stays null until its property getter first runs, and Apply reads the fields
		/// directly, so a setting never touched through its property is not registered with the
		/// layout at all.
		/// </summary>
		DpKeyItemCollection<IEdge> affectedEdges;
		DpKeyItemCollection<INode> affectedNodes;
		ItemCollection<ILabel> ignoredLabels;
		ItemMapping<IEdge, EdgeLayoutDescriptor> edgeLayoutDescriptors;
		ItemMapping<ILabel, double> labelCrossingPenaltyFactors;
		ItemMapping<INode, NodeHalo> nodeHalos;
		ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		ItemMapping<IEdge, System.Collections.Generic.ICollection<zaldaNia.Layout.PortCandidate>> sourcePortCandidates;
		ItemMapping<IEdge, System.Collections.Generic.ICollection<zaldaNia.Layout.PortCandidate>> targetPortCandidates;
		ItemMapping<INode, PortCandidateSet> nodePortCandidateSets;
		ItemMapping<IEdge, Object> sourceGroupIds;
		ItemMapping<IEdge, Object> sourcePortGroupIds;
		ItemMapping<IEdge, Object> targetGroupIds;
		ItemMapping<IEdge, Object> targetPortGroupIds;
		ItemCollectionMapping<IEdge, zaldaNia.Layout.Router.Polyline.BusDescriptor> buses;
		zaldaNia.Algorithms.AbortHandler abortHandler;
		zaldaNia.Layout.Grid.PartitionGridData partitionGridData;
		ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor> edgeLabelPreferredPlacement;

		/// <summary>
		/// Gets a set of items that should be considered for layout calculation.
		/// </summary>
		/// <value>default: an empty collection</value>
		/// <seealso cref="zaldaNia.Layout.LayoutKeys.AffectedEdgesDpKey"/>
		[NotNull]
		public DpKeyItemCollection<IEdge> AffectedEdges
		{
			// The lazily created collection is bound to the affected-edges key; assigning a
			// replacement through the setter keeps whatever key that replacement carries.
			get { return affectedEdges ?? (affectedEdges = new DpKeyItemCollection<IEdge>() { DpKey = LayoutKeys.AffectedEdgesDpKey }); }
			set { affectedEdges = value; }
		}

		/// <summary>
		/// Gets a set of items that should be considered for layout calculation.
		/// </summary>
		/// <value>default: an empty collection</value>
		/// <seealso cref="zaldaNia.Layout.LayoutKeys.AffectedNodesDpKey"/>
		[NotNull]
		public DpKeyItemCollection<INode> AffectedNodes
		{
			get { return affectedNodes ?? (affectedNodes = new DpKeyItemCollection<INode>() { DpKey = LayoutKeys.AffectedNodesDpKey }); }
			set { affectedNodes = value; }
		}

		/// <summary>
		/// Gets a collection of ignored edge labels that will not be considered by the layout.
		/// </summary>
		/// <value>default: an empty collection</value>
		/// <seealso cref="LabelLayoutKeys.IgnoredLabelsDpKey"/>
		[NotNull]
		public ItemCollection<ILabel> IgnoredLabels
		{
			get { return ignoredLabels ?? (ignoredLabels = new ItemCollection<ILabel>()); }
			set { ignoredLabels = value; }
		}

		/// <summary>
		/// Gets a mapping of edges to their <see cref="EdgeLayoutDescriptor"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="EdgeRouter.EdgeLayoutDescriptorDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, EdgeLayoutDescriptor> EdgeLayoutDescriptors
		{
			get { return edgeLayoutDescriptors ?? (edgeLayoutDescriptors = new ItemMapping<IEdge, EdgeLayoutDescriptor>()); }
			set { edgeLayoutDescriptors = value; }
		}

		/// <summary>
		/// Allows to give different penalties for polylines crossing a given edge label.
		/// </summary>
		/// <value>default: an empty mapping</value>
		[NotNull]
		public ItemMapping<ILabel, double> LabelCrossingPenaltyFactors
		{
			get { return labelCrossingPenaltyFactors ?? (labelCrossingPenaltyFactors = new ItemMapping<ILabel, double>()); }
			set { labelCrossingPenaltyFactors = value; }
		}

		/// <summary>
		/// Space reserved for representing a node or a node label.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="NodeHalo.NodeHaloDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get { return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>()); }
			set { nodeHalos = value; }
		}

		/// <seealso cref="PortConstraintKeys.SourcePortConstraintDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
		{
			get { return sourcePortConstraints ?? (sourcePortConstraints = new ItemMapping<IEdge, PortConstraint>()); }
			set { sourcePortConstraints = value; }
		}

		/// <seealso cref="PortConstraintKeys.TargetPortConstraintDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
		{
			get { return targetPortConstraints ?? (targetPortConstraints = new ItemMapping<IEdge, PortConstraint>()); }
			set { targetPortConstraints = value; }
		}

		/// <seealso cref="PortCandidate.SourcePortCandidateCollectionDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>> SourcePortCandidates
		{
			get { return sourcePortCandidates ?? (sourcePortCandidates = new ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>>()); }
			set { sourcePortCandidates = value; }
		}

		/// <seealso cref="PortCandidate.TargetPortCandidateCollectionDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>> TargetPortCandidates
		{
			get { return targetPortCandidates ?? (targetPortCandidates = new ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>>()); }
			set { targetPortCandidates = value; }
		}

		/// <seealso cref="PortCandidateSet.NodePortCandidateSetDpKey"/>
		[NotNull]
		public ItemMapping<INode, PortCandidateSet> NodePortCandidateSets
		{
			get { return nodePortCandidateSets ?? (nodePortCandidateSets = new ItemMapping<INode, PortCandidateSet>()); }
			set { nodePortCandidateSets = value; }
		}

		/// <seealso cref="PortConstraintKeys.SourceGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> SourceGroupIds
		{
			get { return sourceGroupIds ?? (sourceGroupIds = new ItemMapping<IEdge, Object>()); }
			set { sourceGroupIds = value; }
		}

		/// <seealso cref="PortConstraintKeys.SourcePortGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> SourcePortGroupIds
		{
			get { return sourcePortGroupIds ?? (sourcePortGroupIds = new ItemMapping<IEdge, Object>()); }
			set { sourcePortGroupIds = value; }
		}

		/// <seealso cref="PortConstraintKeys.TargetGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> TargetGroupIds
		{
			get { return targetGroupIds ?? (targetGroupIds = new ItemMapping<IEdge, Object>()); }
			set { targetGroupIds = value; }
		}

		/// <seealso cref="PortConstraintKeys.TargetPortGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> TargetPortGroupIds
		{
			get { return targetPortGroupIds ?? (targetPortGroupIds = new ItemMapping<IEdge, Object>()); }
			set { targetPortGroupIds = value; }
		}

		/// <summary>
		/// Stores information about bundled edges.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="EdgeRouter.BusDescriptorDpKey"/>
		[NotNull]
		public ItemCollectionMapping<IEdge, zaldaNia.Layout.Router.Polyline.BusDescriptor> Buses
		{
			get { return buses ?? (buses = new ItemCollectionMapping<IEdge, zaldaNia.Layout.Router.Polyline.BusDescriptor>()); }
			set { buses = value; }
		}

		/// <summary>
		/// Specifies an abort handler to gain means for aborting the layout
		/// process and receiving information on the algorithm's ongoing progress.
		/// </summary>
		/// <value>default: zaldaNia.Algorithms.AbortHandler</value>
		/// <seealso cref="zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey">
		/// </seealso>
		[CanBeNull]
		public zaldaNia.Algorithms.AbortHandler AbortHandler
		{
			// The getter creates a handler on first read, so reading AbortHandler is enough to
			// have one registered in Apply; setting it to null leaves the field null until the
			// next read recreates it.
			get { return abortHandler ?? (abortHandler = new zaldaNia.Algorithms.AbortHandler()); }
			set { abortHandler = value; }
		}

		/// <summary>
		/// Gets the settings for a layout on a partition grid.
		/// </summary>
		/// <value>default: a new instance of <see cref="zaldaNia.Layout.Grid.PartitionGridData"/></value>
		[NotNull]
		public zaldaNia.Layout.Grid.PartitionGridData PartitionGridData
		{
			// The nested grid data is created lazily like the mappings, so its own Apply runs only
			// if this getter was read or a value was assigned.
			get { return partitionGridData ?? (partitionGridData = new zaldaNia.Layout.Grid.PartitionGridData()); }
			set { partitionGridData = value; }
		}

		/// <summary>
		/// Describes the preferred placement of an edge label.
		/// </summary>
		/// <value>default: an empty mapping</value>
		[NotNull]
		public ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor> EdgeLabelPreferredPlacement
		{
			get { return edgeLabelPreferredPlacement ?? (edgeLabelPreferredPlacement = new ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor>()); }
			set { edgeLabelPreferredPlacement = value; }
		}

		/// <summary>
		/// Pushes every configured setting to the adapter under the key the router reads. Fields
		/// that are still null are passed as they are.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, LayoutKeys.AffectedEdgesDpKey, affectedEdges);
			SetupItemMapping(adapter, layout, LayoutKeys.AffectedNodesDpKey, affectedNodes);
			SetupItemMapping(adapter, layout, LabelLayoutKeys.IgnoredLabelsDpKey, ignoredLabels);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.Router.Polyline.EdgeRouter.EdgeLayoutDescriptorDpKey, edgeLayoutDescriptors);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.Router.Polyline.EdgeRouter.LabelCrossingPenaltyFactorDpKey, labelCrossingPenaltyFactors);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidates);
			SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidates);
			SetupItemMapping(adapter, layout, PortCandidateSet.NodePortCandidateSetDpKey, nodePortCandidateSets);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
			// Target group ids are registered before the source port group ids, which differs from
			// the field order; each call writes its own key, so the order only matters if
			// AddItemMapping has side effects beyond the key.
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortGroupIdDpKey, sourcePortGroupIds);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortGroupIdDpKey, targetPortGroupIds);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, edgeLabelPreferredPlacement);
			// Buses are registered through the mapping object itself rather than AddItemMapping,
			// so a null check is needed here to skip a bus mapping that was never created.
			if (buses != null)
			{
				buses.Apply(adapter, layout, null, zaldaNia.Layout.Router.Polyline.EdgeRouter.BusDescriptorDpKey);
			}
			// The abort handler goes in as a single graph-wide value under its key, not as a
			// per-item mapping.
			SetupConstant(adapter, zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey, abortHandler);
			// Partition grid settings are applied by the nested data object against the same
			// adapter and copied layout graph, after all item mappings of this object.
			if (partitionGridData != null)
			{
				partitionGridData.Apply(adapter, layout, layoutGraph);
			}
		}
	}
}
