using System;
using zaldaNia.Annotations;
using zaldaNia.Graph;
namespace zaldaNia.Layout.SeriesParallel
{
	/// <summary>
	/// Instances of this class can be used to configure the <see cref="SeriesParallelLayout"/>.
	/// </summary>
	/// <seealso cref="SeriesParallelLayout"/>
	public class SeriesParallelLayoutData : LayoutData
	{
		ItemMapping<IEdge, EdgeLayoutDescriptor> itemMapping_0;
		ItemMapping<INode, IPortAssignment> itemMapping_1;
		/// <summary>
		/// Comparers are keyed by node but compare edges, so the edges they receive must be
		/// translated back to graph edges.
		/// </summary>
		ItemMapping<INode, Comparison<IEdge>> itemMapping_2;
		ItemMapping<IEdge, object> itemMapping_3;
		ItemMapping<IEdge, object> itemMapping_4;
		zaldaNia.Algorithms.AbortHandler abortHandler_0;
		ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor> itemMapping_5;

		/// <summary>
		/// Gets a mapping of edges to <see cref="EdgeLayoutDescriptor"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="SeriesParallelLayout.EdgeLayoutDescriptorDpKey">
		/// </seealso>
		[NotNull]
		public ItemMapping<IEdge, EdgeLayoutDescriptor> EdgeLayoutDescriptors
		{
			get { return itemMapping_0 ?? (itemMapping_0 = new ItemMapping<IEdge, EdgeLayoutDescriptor>()); }
			set { itemMapping_0 = value; }
		}

		/// <summary>
		/// Gets a mapping of nodes to <see cref="IPortAssignment"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="SeriesParallelLayout.PortAssignmentDpKey"/>
		[NotNull]
		public ItemMapping<INode, IPortAssignment> PortAssignments
		{
			get { return itemMapping_1 ?? (itemMapping_1 = new ItemMapping<INode, IPortAssignment>()); }
			set { itemMapping_1 = value; }
		}

		/// <summary>
		/// Gets a mapping of nodes to edge comparers.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="SeriesParallelLayout.OutEdgeComparerDpKey"/>
		[NotNull]
		public ItemMapping<INode, Comparison<IEdge>> OutEdgeComparers
		{
			get { return itemMapping_2 ?? (itemMapping_2 = new ItemMapping<INode, Comparison<IEdge>>()); }
			set { itemMapping_2 = value; }
		}

		/// <summary>
		/// Gets a mapping of edges to their source group ids.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="PortConstraintKeys.SourceGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, object> SourceGroupIds
		{
			get { return itemMapping_3 ?? (itemMapping_3 = new ItemMapping<IEdge, object>()); }
			set { itemMapping_3 = value; }
		}

		/// <summary>
		/// Gets a mapping of edges to their target group ids.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="PortConstraintKeys.TargetGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, object> TargetGroupIds
		{
			get { return itemMapping_4 ?? (itemMapping_4 = new ItemMapping<IEdge, object>()); }
			set { itemMapping_4 = value; }
		}

		/// <summary>
		/// Specifies an abort handler to gain means for aborting the layout
		/// process and receiving information on the algorithm's ongoing progress.
		/// </summary>
		/// <value>default: zaldaNia.Algorithms.AbortHandler</value>
		/// <seealso cref="zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey"></seealso>
		[CanBeNull]
		public zaldaNia.Algorithms.AbortHandler AbortHandler
		{
			get { return abortHandler_0 ?? (abortHandler_0 = new zaldaNia.Algorithms.AbortHandler()); }
			set { abortHandler_0 = value; }
		}

		/// <summary>
		/// Describes the preferred placement of an edge label.
		/// </summary>
		/// <value>default: an empty mapping</value>
		[NotNull]
		public ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor> EdgeLabelPreferredPlacement
		{
			get { return itemMapping_5 ?? (itemMapping_5 = new ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor>()); }
			set { itemMapping_5 = value; }
		}

		/// <summary>
		/// Registers the series-parallel settings with the adapter; only values created through the
		/// getters or assigned are non-null here.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, SeriesParallelLayout.EdgeLayoutDescriptorDpKey, itemMapping_0);
			SetupItemMapping(adapter, layout, SeriesParallelLayout.PortAssignmentDpKey, itemMapping_1);
			// The layout calls these comparers with layout-graph edges; the delegate maps each one
			// back to its original IEdge so a comparer written against IEdge can be used. The "as"
			// cast yields null for a non-edge argument.
			SetupComparerMapping<INode, IEdge>(adapter, layout, SeriesParallelLayout.OutEdgeComparerDpKey, itemMapping_2, delegate(object o) { return (IEdge)layoutGraph.GetOriginalEdge(o as zaldaNia.Algorithms.Edge); });
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, itemMapping_3);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, itemMapping_4);
			SetupConstant(adapter, zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey, abortHandler_0);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, itemMapping_5);
		}
	}
}
