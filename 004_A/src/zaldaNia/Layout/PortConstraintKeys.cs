using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using YOrientedRectangle = zaldaNia.Algorithms.Geometry.YOrientedRectangle;
using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
using YRectangle = zaldaNia.Algorithms.Geometry.YRectangle;
using YInsets = zaldaNia.Algorithms.Geometry.Insets;
using YList = zaldaNia.Algorithms.YList;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using NodeList = zaldaNia.Algorithms.NodeList;
using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;
using IEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	using Edge = zaldaNia.Algorithms.Edge;
	/// <summary>
	/// Key for all port constraint related DataProviders.
	/// </summary>
	public static class PortConstraintKeys
	{
		/// <summary>
		/// Key for an edge data provider which indicates the <see cref="PortConstraint"/> assigned to an edge's source.
		/// </summary>
		public static readonly EdgeDpKey<PortConstraint> SourcePortConstraintDpKey = new EdgeDpKey<PortConstraint>(typeof (PortConstraintKeys), "SourcePortConstraintDpKey");

		/// <summary>
		/// Key for an edge data provider which indicates the <see cref="PortConstraint"/> assigned to an edge's target.
		/// </summary>
		public static readonly EdgeDpKey<PortConstraint> TargetPortConstraintDpKey = new EdgeDpKey<PortConstraint>(typeof (PortConstraintKeys), "TargetPortConstraintDpKey");

		/// <summary>
		/// Key for an edge data provider which encodes the <em>source node</em>
		/// constraint ID of edges for marking an edge with the information
		/// that it must start from the same node side as all other edges with the
		/// same source node group ID.
		/// The DataProvider is expected to return an <see cref="int"/> or <see cref="string"/> value.
		/// </summary>
		public static readonly EdgeDpKey<object> SourceGroupIdDpKey = new EdgeDpKey<object>(typeof (PortConstraintKeys), "SourceGroupIdDpKey");

		/// <summary>
		/// Key for an edge data provider which encodes the <em>target node</em>
		/// constraint ID of edges for marking an edge with the information
		/// that it must end at the same node side as all other edges with the
		/// same target node group ID.
		/// The DataProvider is expected to return an <see cref="int"/> or <see cref="string"/> value.
		/// </summary>
		public static readonly EdgeDpKey<object> TargetGroupIdDpKey = new EdgeDpKey<object>(typeof (PortConstraintKeys), "TargetGroupIdDpKey");

		/// <summary>
		/// Key for an edge data provider which encodes the <em>source node
		/// port</em> group ID of edges for marking an edge with the information
		/// that it must leave the port of its source node as all other edges with the
		/// same source node port group ID.
		/// The DataProvider is expected to return an <see cref="int"/> or <see cref="string"/> value.
		/// </summary>
		public static readonly EdgeDpKey<object> SourcePortGroupIdDpKey = new EdgeDpKey<object>(typeof (PortConstraintKeys), "SourcePortGroupIdDpKey");

		/// <summary>
		/// Key for an edge data provider which encodes the <em>target node
		/// port</em> group ID of edges for marking an edge with the information
		/// that it must arrive at the port of its target node as all other edges with the
		/// same target node port group ID.
		/// The DataProvider is expected to return an <see cref="int"/> or <see cref="string"/> value.
		/// </summary>
		public static readonly EdgeDpKey<object> TargetPortGroupIdDpKey = new EdgeDpKey<object>(typeof (PortConstraintKeys), "TargetPortGroupIdDpKey");
	}
}
