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
		ItemMapping<IEdge, EdgeLayoutDescriptor> edgeLayoutDescriptors;
		ItemMapping<INode, IPortAssignment> portAssignments;
		/// <summary>
		/// Comparers are keyed by node but compare edges, so the edges they receive must be
		/// translated back to graph edges.
		/// </summary>
		ItemMapping<INode, Comparison<IEdge>> outEdgeComparers;
		ItemMapping<IEdge, object> sourceGroupIds;
		ItemMapping<IEdge, object> targetGroupIds;
		zaldaNia.Algorithms.AbortHandler abortHandler;
		ItemMapping<ILabel, zaldaNia.Layout.PreferredPlacementDescriptor> edgeLabelPreferredPlacement;

		/// <summary>
		/// Gets a mapping of edges to <see cref="EdgeLayoutDescriptor"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="SeriesParallelLayout.EdgeLayoutDescriptorDpKey">
		/// </seealso>
		[NotNull]
		public ItemMapping<IEdge, EdgeLayoutDescriptor> EdgeLayoutDescriptors
		{
			get { return edgeLayoutDescriptors ?? (edgeLayoutDescriptors = new ItemMapping<IEdge, EdgeLayoutDescriptor>()); }
			set { edgeLayoutDescriptors = value; }
		}

		/// <summary>
		/// Gets a mapping of nodes to <see cref="IPortAssignment"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="SeriesParallelLayout.PortAssignmentDpKey"/>
		[NotNull]
		public ItemMapping<INode, IPortAssignment> PortAssignments
		{
			get { return portAssignments ?? (portAssignments = new ItemMapping<INode, IPortAssignment>()); }
			set { portAssignments = value; }
		}

		/// <summary>
		/// Gets a mapping of nodes to edge comparers.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="SeriesParallelLayout.OutEdgeComparerDpKey"/>
		[NotNull]
		public ItemMapping<INode, Comparison<IEdge>> OutEdgeComparers
		{
			get { return outEdgeComparers ?? (outEdgeComparers = new ItemMapping<INode, Comparison<IEdge>>()); }
			set { outEdgeComparers = value; }
		}

		/// <summary>
		/// Gets a mapping of edges to their source group ids.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="PortConstraintKeys.SourceGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, object> SourceGroupIds
		{
			get { return sourceGroupIds ?? (sourceGroupIds = new ItemMapping<IEdge, object>()); }
			set { sourceGroupIds = value; }
		}

		/// <summary>
		/// Gets a mapping of edges to their target group ids.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="PortConstraintKeys.TargetGroupIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, object> TargetGroupIds
		{
			get { return targetGroupIds ?? (targetGroupIds = new ItemMapping<IEdge, object>()); }
			set { targetGroupIds = value; }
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
			get { return abortHandler ?? (abortHandler = new zaldaNia.Algorithms.AbortHandler()); }
			set { abortHandler = value; }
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
		/// Registers the series-parallel settings with the adapter; only values created through the
		/// getters or assigned are non-null here.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, SeriesParallelLayout.EdgeLayoutDescriptorDpKey, edgeLayoutDescriptors);
			SetupItemMapping(adapter, layout, SeriesParallelLayout.PortAssignmentDpKey, portAssignments);
			// The layout calls these comparers with layout-graph edges; the delegate maps each one
			// back to its original IEdge so a comparer written against IEdge can be used. The "as"
			// cast yields null for a non-edge argument.
			SetupComparerMapping<INode, IEdge>(adapter, layout, SeriesParallelLayout.OutEdgeComparerDpKey, outEdgeComparers, delegate(object o) { return (IEdge)layoutGraph.GetOriginalEdge(o as zaldaNia.Algorithms.Edge); });
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
			SetupConstant(adapter, zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey, abortHandler);
			SetupItemMapping(adapter, layout, zaldaNia.Layout.LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, edgeLabelPreferredPlacement);
		}
	}
}
