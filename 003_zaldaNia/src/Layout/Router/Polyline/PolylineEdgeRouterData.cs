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
		DpKeyItemCollection<IEdge> dpKeyItemCollection_0;
		DpKeyItemCollection<INode> dpKeyItemCollection_1;
		ItemCollection<ILabel> itemCollection_0;
		ItemMapping<IEdge, EdgeLayoutDescriptor> itemMapping_0;
		ItemMapping<ILabel, double> itemMapping_1;
		ItemMapping<INode, NodeHalo> itemMapping_2;
		ItemMapping<IEdge, PortConstraint> itemMapping_3;
		ItemMapping<IEdge, PortConstraint> itemMapping_4;
		ItemMapping<IEdge, System.Collections.Generic.ICollection<zaldaNia.Layout.PortCandidate>> itemMapping_5;
		ItemMapping<IEdge, System.Collections.Generic.ICollection<zaldaNia.Layout.PortCandidate>> itemMapping_6;
		ItemMapping<INode, PortCandidateSet> itemMapping_7;
		ItemMapping<IEdge, Object> itemMapping_8;
		ItemMapping<IEdge, Object> itemMapping_9;
		ItemMapping<IEdge, Object> itemMapping_10;
		ItemMapping<IEdge, Object> itemMapping_11;
		ItemCollectionMapping<IEdge, zaldaNia.Layout.Router.Polyline.BusDescriptor> itemCollectionMapping_0;
		zaldaNia.Algorithms.AbortHandler abortHandler_0;
		zaldaNia.Layout.Grid.PartitionGridData partitionGridData_0;
		ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor> itemMapping_12;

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
			get { return dpKeyItemCollection_0 ?? (dpKeyItemCollection_0 = new DpKeyItemCollection<IEdge>() { DpKey = LayoutKeys.AffectedEdgesDpKey }); }
			set { dpKeyItemCollection_0 = value; }
		}

		/// <summary>
		/// Gets a set of items that should be considered for layout calculation.
		/// </summary>
		/// <value>default: an empty collection</value>
		/// <seealso cref="zaldaNia.Layout.LayoutKeys.AffectedNodesDpKey"/>
		[NotNull]
		public DpKeyItemCollection<INode> AffectedNodes
		{
			get { return dpKeyItemCollection_1 ?? (dpKeyItemCollection_1 = new DpKeyItemCollection<INode>() { DpKey = LayoutKeys.AffectedNodesDpKey }); }
			set { dpKeyItemCollection_1 = value; }
		}

		/// <summary>
		/// Gets a collection of ignored edge labels that will not be considered by the layout.
		/// </summary>
		/// <value>default: an empty collection</value>
		/// <seealso cref="LabelLayoutKeys.IgnoredLabelsDpKey"/>
		[NotNull]
		public ItemCollection<ILabel> IgnoredLabels
		{
			get { return itemCollection_0 ?? (itemCollection_0 = new ItemCollection<ILabel>()); }
			set { itemCollection_0 = value; }
		}

		/// <summary>
		/// Gets a mapping of edges to their <see cref="EdgeLayoutDescriptor"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="EdgeRouter.EdgeLayoutDescriptorDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, EdgeLayoutDescriptor> EdgeLayoutDescriptors
		{
			get { return itemMapping_0 ?? (itemMapping_0 = new ItemMapping<IEdge, EdgeLayoutDescriptor>()); }
			set { itemMapping_0 = value; }
		}

		/// <summary>
		/// Allows to give different penalties for polylines crossing a given edge label.
		/// </summary>
		/// <value>default: an empty mapping</value>
		[NotNull]
		public ItemMapping<ILabel, double> LabelCrossingPenaltyFactors
		{
			get { return itemMapping_1 ?? (itemMapping_1 = new ItemMapping<ILabel, double>()); }
			set { itemMapping_1 = value; }
		}

		/// <summary>
		/// Space reserved for representing a node or a node label.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="NodeHalo.NodeHaloDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get { return itemMapping_2 ?? (itemMapping_2 = new ItemMapping<INode, NodeHalo>()); }
			set { itemMapping_2 = value; }
		}

		/// <seealso cref="PortConstraintKeys.SourcePortConstraintDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
		{
			get { return itemMapping_3 ?? (itemMapping_3 = new ItemMapping<IEdge, PortConstraint>()); }
			set { itemMapping_3 = value; }
		}

		/// <seealso cref="PortConstraintKeys.TargetPortConstraintDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
		{
			get { return itemMapping_4 ?? (itemMapping_4 = new ItemMapping<IEdge, PortConstraint>()); }
			set { itemMapping_4 = value; }
		}

		/// <seealso cref="PortCandidate.SourcePortCandidateCollectionDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>> SourcePortCandidates
		{
			get { return itemMapping_5 ?? (itemMapping_5 = new ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>>()); }
			set { itemMapping_5 = value; }
		}

		/// <seealso cref="PortCandidate.TargetPortCandidateCollectionDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>> TargetPortCandidates
		{
			get { return itemMapping_6 ?? (itemMapping_6 = new ItemMapping<IEdge, ICollection<zaldaNia.Layout.PortCandidate>>()); }
			set { itemMapping_6 = value; }
		}

		/// <seealso cref="PortCandidateSet.NodePortCandidateSetDpKey"/>
		[NotNull]
		public ItemMapping<INode, PortCandidateSet> NodePortCandidateSets
		{
			get { return itemMapping_7 ?? (itemMapping_7 = new ItemMapping<INode, PortCandidateSet>()); }
			set { itemMapping_7 = value; }
		}

		/// <seealso cref="PortConstraintKeys.SourceGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> SourceGroupIds
		{
			get { return itemMapping_8 ?? (itemMapping_8 = new ItemMapping<IEdge, Object>()); }
			set { itemMapping_8 = value; }
		}

		/// <seealso cref="PortConstraintKeys.SourcePortGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> SourcePortGroupIds
		{
			get { return itemMapping_9 ?? (itemMapping_9 = new ItemMapping<IEdge, Object>()); }
			set { itemMapping_9 = value; }
		}

		/// <seealso cref="PortConstraintKeys.TargetGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> TargetGroupIds
		{
			get { return itemMapping_10 ?? (itemMapping_10 = new ItemMapping<IEdge, Object>()); }
			set { itemMapping_10 = value; }
		}

		/// <seealso cref="PortConstraintKeys.TargetPortGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, Object> TargetPortGroupIds
		{
			get { return itemMapping_11 ?? (itemMapping_11 = new ItemMapping<IEdge, Object>()); }
			set { itemMapping_11 = value; }
		}

		/// <summary>
		/// Stores information about bundled edges.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="EdgeRouter.BusDescriptorDpKey"/>
		[NotNull]
		public ItemCollectionMapping<IEdge, zaldaNia.Layout.Router.Polyline.BusDescriptor> Buses
		{
			get { return itemCollectionMapping_0 ?? (itemCollectionMapping_0 = new ItemCollectionMapping<IEdge, zaldaNia.Layout.Router.Polyline.BusDescriptor>()); }
			set { itemCollectionMapping_0 = value; }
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
			get { return abortHandler_0 ?? (abortHandler_0 = new zaldaNia.Algorithms.AbortHandler()); }
			set { abortHandler_0 = value; }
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
			get { return partitionGridData_0 ?? (partitionGridData_0 = new zaldaNia.Layout.Grid.PartitionGridData()); }
			set { partitionGridData_0 = value; }
		}

		/// <summary>
		/// Describes the preferred placement of an edge label.
		/// </summary>
		/// <value>default: an empty mapping</value>
		[NotNull]
		public ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor> EdgeLabelPreferredPlacement
		{
			get { return itemMapping_12 ?? (itemMapping_12 = new ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor>()); }
			set { itemMapping_12 = value; }
		}

		/// <summary>
		/// Pushes every configured setting to the adapter under the key the router reads. Fields
		/// that are still null are passed as they are.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, LayoutKeys.AffectedEdgesDpKey, dpKeyItemCollection_0);
			SetupItemMapping(adapter, layout, LayoutKeys.AffectedNodesDpKey, dpKeyItemCollection_1);
			SetupItemMapping(adapter, layout, LabelLayoutKeys.IgnoredLabelsDpKey, itemCollection_0);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.Router.Polyline.EdgeRouter.EdgeLayoutDescriptorDpKey, itemMapping_0);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.Router.Polyline.EdgeRouter.LabelCrossingPenaltyFactorDpKey, itemMapping_1);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, itemMapping_2);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, itemMapping_3);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, itemMapping_4);
			SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, itemMapping_5);
			SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, itemMapping_6);
			SetupItemMapping(adapter, layout, PortCandidateSet.NodePortCandidateSetDpKey, itemMapping_7);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, itemMapping_8);
			// Target group ids are registered before the source port group ids, which differs from
			// the field order; each call writes its own key, so the order only matters if
			// AddItemMapping has side effects beyond the key.
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, itemMapping_10);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortGroupIdDpKey, itemMapping_9);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortGroupIdDpKey, itemMapping_11);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, itemMapping_12);
			// Buses are registered through the mapping object itself rather than AddItemMapping,
			// so a null check is needed here to skip a bus mapping that was never created.
			if (itemCollectionMapping_0 != null)
			{
				itemCollectionMapping_0.Apply(adapter, layout, null, zaldaNia.Layout.Router.Polyline.EdgeRouter.BusDescriptorDpKey);
			}
			// The abort handler goes in as a single graph-wide value under its key, not as a
			// per-item mapping.
			SetupConstant(adapter, zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey, abortHandler_0);
			// Partition grid settings are applied by the nested data object against the same
			// adapter and copied layout graph, after all item mappings of this object.
			if (partitionGridData_0 != null)
			{
				partitionGridData_0.Apply(adapter, layout, layoutGraph);
			}
		}
	}
}
