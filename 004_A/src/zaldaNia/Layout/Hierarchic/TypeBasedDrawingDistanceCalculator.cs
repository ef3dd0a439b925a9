/*
 * Computes the minimum horizontal gap a hierarchical layout keeps between two neighbouring nodes
 * of one layer, where those nodes may be real nodes or layout helpers such as bends, side proxies,
 * labels and group borders. GetMinDistance first handles open layer ends, pairs that may share
 * space compactly and proxies of one port group. It then maps each node's type to a small kind
 * number, gathering halo insets, node offsets and segment lengths along the way, and picks a rule
 * from the pair of kinds. Initialize must run for the graph before distances are queried, because
 * it caches the edge label placer that the compact check uses.
 */
using System;
using ILayoutDataProvider = zaldaNia.Layout.Hierarchic.ILayoutDataProvider;
using Node = zaldaNia.Algorithms.Node;
namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	///   Calculates the minimum distance between two neighboring nodes on the same layer
	///   based on the types of both nodes.
	///   <para>
	///     Distances between nodes, between nodes and edges, and between edges are derived from
	///     <see cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.NodeToNodeDistance" />,
	///     <see cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.NodeToEdgeDistance" />, and
	///     <see cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.EdgeToEdgeDistance" />.
	///     Group borders additionally consider the group's insets, minimum size and minimum distance.
	///   </para>
	/// </summary>
	public class TypeBasedDrawingDistanceCalculator : IDrawingDistanceCalculator
	{
		private double m_nodeDist;
		private double m_node2EdgeDist;
		private double m_edge2EdgeDist;
		private double m_firstSegmentLength;
		private bool compact;
		/// <summary>
		/// Cached per graph by Initialize; it stays null until then and is passed to
		/// LayerSpacingHelper.CanShareLayer on every GetMinDistance call.
		/// </summary>
		private EdgeLabelPlacer edgeLabelPlacer;
		/// <summary>
		///   Creates a new instance of TypeBasedDrawingDistanceCalculator which receives its distances from the properties
		///   <see cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.EdgeToEdgeDistance" />
		///   ,
		///   <see cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.NodeToEdgeDistance" />
		///   , and
		///   <see cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.NodeToNodeDistance" />
		/// </summary>
		public TypeBasedDrawingDistanceCalculator() : base()
		{
			this.m_nodeDist = 30d;
			this.m_node2EdgeDist = 15d;
			this.m_edge2EdgeDist = 10d;
			this.m_firstSegmentLength = 15d;
		}
		/// <summary>
		/// Gap for a pair that CanShareLayer accepted: a base gap plus the larger of two overhang
		/// terms built from halos, half widths and the values of
		/// LayerSpacingHelper.GetExtremeEdgeX. Example with both nodes Bend and EdgeToEdgeDistance
		/// 10: first halo right 5, second width 20, num2 0 gives -5; second halo left 0, first
		/// width 10, num 2 gives -3; result 10 + (-3) = 7.
		/// </summary>
		private double GetCompactDistance(Node first, Node second, LayoutGraph graph, ILayoutDataProvider provider)
		{
			// True when first lies above second; the two GetExtremeEdgeX calls get opposite
			// direction flags from it.
			bool flag = graph.GetY(first) < graph.GetY(second);
			double num = LayerSpacingHelper.GetExtremeEdgeX(first, graph, !flag, provider, false);
			double num2 = LayerSpacingHelper.GetExtremeEdgeX(second, graph, flag, provider, true);
			INodeData nodeData = provider.GetNodeData(first);
			INodeData nodeData2 = provider.GetNodeData(second);
			NodeHalo halo = TypeBasedDrawingDistanceCalculator.GetHalo(nodeData);
			NodeHalo halo2 = TypeBasedDrawingDistanceCalculator.GetHalo(nodeData2);
			// The base gap is the edge-to-edge distance only when both nodes are Bend, and the
			// node-to-edge distance otherwise.
			return ((nodeData.Type == NodeDataType.Bend && nodeData2.Type == NodeDataType.Bend) ? this.m_edge2EdgeDist : this.m_node2EdgeDist) + Math.Max(halo.right - graph.GetWidth(second) / 2d - num2, halo2.left - graph.GetWidth(first) / 2d + num);
		}
		/// <summary>
		///   Returns the minimum distance for two nodes that are in the same layer.
		///   The implementation is based on the types of both nodes.
		/// </summary>
		/// <param name="graph">the input graph</param>
		/// <param name="layer">the layer that contains left and right</param>
		/// <param name="provider">the data provider of the hierarchical layout</param>
		/// <param name="left">the left node, or <see langword="null"/></param>
		/// <param name="right">the right node, or <see langword="null"/></param>
		/// <returns>the minimal distance in the drawing calculated using the types of both nodes.</returns>
		public virtual double GetMinDistance(LayoutGraph graph, ILayer layer, ILayoutDataProvider provider, Node left, Node right)
		{
			// A null neighbour marks a layer end, so only the existing node's halo on the open
			// side is returned, or 0 if both are null.
			if (left == null && right == null)
			{
				return 0d;
			}
			if (left == null)
			{
				return TypeBasedDrawingDistanceCalculator.GetHalo(provider.GetNodeData(right)).left;
			}
			if (right == null)
			{
				return TypeBasedDrawingDistanceCalculator.GetHalo(provider.GetNodeData(left)).right;
			}
			// When the pair passes the compact check, the type rules below are skipped entirely.
			if (LayerSpacingHelper.CanShareLayer(graph, provider, left, right, this.compact, this.edgeLabelPlacer))
			{
				return this.GetCompactDistance(left, right, graph, provider);
			}
			INodeData nodeData = provider.GetNodeData(left);
			INodeData nodeData2 = provider.GetNodeData(right);
			// Side proxies of the same node that share a port group get distance 0.
			if (TypeBasedDrawingDistanceCalculator.IsSamePortGroup(left, nodeData, right, nodeData2, provider))
			{
				return 0d;
			}
			sbyte leftType = (sbyte)nodeData.Type;
			sbyte rightType = (sbyte)nodeData2.Type;
			double leftInset = 0d;
			double rightInset = 0d;
			double leftLabelDist = 0d;
			double rightLabelDist = 0d;
			// Kind codes: 0 ordinary node, 1 edge-like helper, 2 label, 3 distance node, 4 and 5
			// group borders, 6 and 7 the two group edge proxies. Left GroupBegin and right
			// GroupEnd both become 4, while left GroupEnd and right GroupBegin both become 5.
			sbyte leftKind;
			// Shared by both switches, so when both sides set it, the right side's value wins.
			double firstSegmentSpace = 0d;
			zaldaNia.Algorithms.Edge associatedEdge = null;
			switch (leftType)
			{
			case (sbyte) NodeDataType.SideProxy:
				associatedEdge = nodeData.AssociatedEdge;
				if (nodeData.AssociatedNode == right)
				{
					if (provider.GetEdgeData(associatedEdge).EdgeLayoutDescriptor != null)
					{
						// Parsed as (InDegree == 0) != Reversed: the first-segment minimum is used
						// when the proxy has no incoming edges, unless the edge is reversed, which
						// flips the choice.
						if (left.InDegree == 0 != provider.GetEdgeData(associatedEdge).Reversed)
						{
							firstSegmentSpace = provider.GetEdgeData(associatedEdge).EdgeLayoutDescriptor.MinimumFirstSegmentLength;
						}
						else
						{
							firstSegmentSpace = provider.GetEdgeData(associatedEdge).EdgeLayoutDescriptor.MinimumLastSegmentLength;
						}
					}
				}
				// Reached for every SideProxy, whether or not it sits next to its own node; only
				// firstSegmentSpace depends on that.
				leftKind = 1;
				leftLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(left, nodeData, provider);
				break;
			case (sbyte) NodeDataType.Bend:
			case (sbyte) NodeDataType.SameLayerSideProxy:
			case (sbyte) NodeDataType.SourceBackLoopProxy:
			case (sbyte) NodeDataType.TargetBackLoopProxy:
			case (sbyte) NodeDataType.SameLayerCenterNode:
				associatedEdge = nodeData.AssociatedEdge;
				if (leftType == (sbyte) NodeDataType.SameLayerSideProxy)
				{
					EdgeLayoutDescriptor edgeLayoutDescriptor2 = provider.GetEdgeData(associatedEdge).EdgeLayoutDescriptor;
					if (edgeLayoutDescriptor2 != null && nodeData.AssociatedNode == right)
					{
						// Parsed as (Source == right) ^ Reversed, so a reversed edge swaps first-
						// and last-segment minimums.
						if (associatedEdge.Source == right ^ provider.GetEdgeData(associatedEdge).Reversed)
						{
							firstSegmentSpace = edgeLayoutDescriptor2.MinimumFirstSegmentLength;
						}
						else
						{
							firstSegmentSpace = edgeLayoutDescriptor2.MinimumLastSegmentLength;
						}
					}
				}
				leftKind = 1;
				leftLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(left, nodeData, provider);
				break;
			case (sbyte) NodeDataType.Label:
				leftKind = 2;
				break;
			case (sbyte) NodeDataType.DistanceNode:
				leftKind = 3;
				break;
			case (sbyte) NodeDataType.GroupBegin:
				leftKind = 4;
				break;
			case (sbyte) NodeDataType.GroupEnd:
				// A closing border on the left takes the owning group node's right halo as its
				// inset.
				leftInset = TypeBasedDrawingDistanceCalculator.GetHalo(provider.GetNodeData(nodeData.GroupNode)).right;
				leftKind = 5;
				break;
			case (sbyte) NodeDataType.ProxyForEdgeAtGroup:
				leftKind = 6;
				leftLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(left, nodeData, provider);
				break;
			case (sbyte) NodeDataType.ProxyForContentEdgeAtGroup:
				leftKind = 7;
				leftLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(left, nodeData, provider);
				break;
			// The position of this label among the cases does not matter; it covers every type not
			// listed, and such nodes contribute their halo on the facing side.
			default:
				leftInset = TypeBasedDrawingDistanceCalculator.GetHalo(nodeData).right;
				leftKind = 0;
				break;
			case (sbyte) NodeDataType.SourceGroupNode:
			case (sbyte) NodeDataType.TargetGroupNode:
			case (sbyte) NodeDataType.BusStructureDummy:
				leftKind = 1;
				leftLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(left, nodeData, provider);
				break;
			}
			sbyte rightKind;
			zaldaNia.Algorithms.Edge associatedEdge2 = null;
			switch (rightType)
			{
			case (sbyte) NodeDataType.SideProxy:
				associatedEdge2 = nodeData2.AssociatedEdge;
				if (nodeData2.AssociatedNode == left)
				{
					if (provider.GetEdgeData(associatedEdge2).EdgeLayoutDescriptor != null)
					{
						if (right.InDegree == 0 != provider.GetEdgeData(associatedEdge2).Reversed)
						{
							firstSegmentSpace = provider.GetEdgeData(associatedEdge2).EdgeLayoutDescriptor.MinimumFirstSegmentLength;
						}
						else
						{
							firstSegmentSpace = provider.GetEdgeData(associatedEdge2).EdgeLayoutDescriptor.MinimumLastSegmentLength;
						}
					}
				}
				rightKind = 1;
				rightLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(right, nodeData2, provider);
				break;
			case (sbyte) NodeDataType.Bend:
			case (sbyte) NodeDataType.SameLayerSideProxy:
			case (sbyte) NodeDataType.SourceBackLoopProxy:
			case (sbyte) NodeDataType.TargetBackLoopProxy:
			case (sbyte) NodeDataType.SameLayerCenterNode:
				associatedEdge2 = nodeData2.AssociatedEdge;
				if (rightType == (sbyte) NodeDataType.SameLayerSideProxy)
				{
					EdgeLayoutDescriptor edgeLayoutDescriptor4 = provider.GetEdgeData(associatedEdge2).EdgeLayoutDescriptor;
					if (edgeLayoutDescriptor4 != null && nodeData2.AssociatedNode == left)
					{
						if (associatedEdge2.Source == left ^ provider.GetEdgeData(associatedEdge2).Reversed)
						{
							firstSegmentSpace = edgeLayoutDescriptor4.MinimumFirstSegmentLength;
						}
						else
						{
							firstSegmentSpace = edgeLayoutDescriptor4.MinimumLastSegmentLength;
						}
					}
				}
				rightKind = 1;
				rightLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(right, nodeData2, provider);
				break;
			case (sbyte) NodeDataType.Label:
				rightKind = 2;
				break;
			case (sbyte) NodeDataType.DistanceNode:
				rightKind = 3;
				break;
			case (sbyte) NodeDataType.GroupBegin:
				// Mirror of the left GroupEnd case: an opening border on the right uses the group
				// node's left halo.
				rightInset = TypeBasedDrawingDistanceCalculator.GetHalo(provider.GetNodeData(nodeData2.GroupNode)).left;
				rightKind = 5;
				break;
			case (sbyte) NodeDataType.GroupEnd:
				rightKind = 4;
				break;
			case (sbyte) NodeDataType.ProxyForEdgeAtGroup:
				rightKind = 6;
				rightLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(right, nodeData2, provider);
				break;
			case (sbyte) NodeDataType.ProxyForContentEdgeAtGroup:
				rightKind = 7;
				rightLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(right, nodeData2, provider);
				break;
			default:
				rightInset = TypeBasedDrawingDistanceCalculator.GetHalo(nodeData2).left;
				rightKind = 0;
				break;
			case (sbyte) NodeDataType.SourceGroupNode:
			case (sbyte) NodeDataType.TargetGroupNode:
			case (sbyte) NodeDataType.BusStructureDummy:
				rightKind = 1;
				rightLabelDist = TypeBasedDrawingDistanceCalculator.GetNodeOffset(right, nodeData2, provider);
				break;
			}
			// Both kinds are 4 only for a left GroupBegin next to a right GroupEnd. Their gap
			// reserves the group's minimum width or insets, using the left node's group.
			if (leftKind == 4 && rightKind == 4)
			{
				zaldaNia.Algorithms.IDataProvider dataProvider = graph.GetDataProvider(Grouping.GroupingKeys.MinimumNodeSizeDpKey);
				zaldaNia.Algorithms.IDataProvider dataProvider2 = graph.GetDataProvider(Grouping.GroupingKeys.GroupNodeInsetsDpKey);
				zaldaNia.Algorithms.Geometry.YDimension yDimension = null;
				if (dataProvider != null)
				{
					yDimension = (zaldaNia.Algorithms.Geometry.YDimension)dataProvider.Get(nodeData.GroupNode);
				}
				zaldaNia.Algorithms.Geometry.Insets insets = null;
				if (dataProvider2 != null)
				{
					insets = LangSupport.ToInsets(dataProvider2.Get(nodeData.GroupNode));
				}
				// Example: minimum size width 50 and insets 10 + 10 give max(50, 20) = 50; equal
				// border widths remove nothing, so 50. With neither provider present the result is
				// max(0, NodeToNodeDistance) = 30 by default.
				double num5 = Math.Max((yDimension != null) ? yDimension.WidthValue : 0d, (insets != null) ? (insets.left + insets.right) : this.m_nodeDist) - 0.5 * (graph.GetWidth(left) - graph.GetWidth(right));
				return (num5 > 0d) ? num5 : 0d;
			}
			// With no insets provider registered, this block returns nothing and the pair falls
			// through to the later rules.
			if (leftKind == 4 || rightKind == 4)
			{
				zaldaNia.Algorithms.IDataProvider dataProvider3 = graph.GetDataProvider(Grouping.GroupingKeys.GroupNodeInsetsDpKey);
				if (dataProvider3 != null)
				{
					if (leftKind == 4)
					{
						zaldaNia.Algorithms.Geometry.Insets insets2 = LangSupport.ToInsets(dataProvider3.Get(nodeData.GroupNode));
						// The border's own width is subtracted, and the result is clamped at 0, so
						// a wide border can absorb the inset.
						return Math.Max(0d, rightInset + ((insets2 != null) ? insets2.left : 0d) - graph.GetWidth(left));
					}
					if (rightKind == 4)
					{
						zaldaNia.Algorithms.Geometry.Insets insets3 = LangSupport.ToInsets(dataProvider3.Get(nodeData2.GroupNode));
						return Math.Max(0d, leftInset + ((insets3 != null) ? insets3.right : 0d) - graph.GetWidth(right));
					}
				}
			}
			// The group node's MinimumDistance can only raise the base gaps below. Pairs that are
			// neither edge-like nor ordinary nor a right label fall through.
			if (leftKind == 5 || rightKind == 5)
			{
				NodeLayoutDescriptor nodeLayoutDescriptor = (leftKind == 5) ? provider.GetNodeData(nodeData.GroupNode).NodeLayoutDescriptor : provider.GetNodeData(nodeData2.GroupNode).NodeLayoutDescriptor;
				double num7 = (nodeLayoutDescriptor != null) ? nodeLayoutDescriptor.MinimumDistance : 0d;
				if (rightKind == 1 || leftKind == 1)
				{
					// The first-segment minimum competes with the gap plus node offsets rather
					// than adding to them.
					return leftInset + rightInset + Math.Max(Math.Max(this.m_node2EdgeDist, num7) + rightLabelDist + leftLabelDist, firstSegmentSpace);
				}
				if (rightKind == 2 || rightKind == 0 || leftKind == 0)
				{
					return leftInset + rightInset + Math.Max(this.m_nodeDist, num7);
				}
			}
			// Beside this proxy, insets are ignored; the edge-to-edge base applies unless one side
			// is an ordinary node.
			if (leftKind == 6 || rightKind == 6)
			{
				if (leftKind != 0 && rightKind != 0)
				{
					return this.m_edge2EdgeDist + rightLabelDist + leftLabelDist;
				}
				return this.m_node2EdgeDist + rightLabelDist + leftLabelDist;
			}
			// Unlike kind 6, an ordinary node or an outward group border here switches to the
			// node-to-edge base and also adds insets.
			if (leftKind == 7 || rightKind == 7)
			{
				if (leftKind != 0 && rightKind != 0 && leftKind != 5 && rightKind != 5)
				{
					return this.m_edge2EdgeDist + rightLabelDist + leftLabelDist;
				}
				return this.m_node2EdgeDist + leftInset + rightInset + rightLabelDist + leftLabelDist;
			}
			if (leftKind == rightKind)
			{
				switch (leftKind)
				{
				// Example: EdgeToEdgeDistance 10 and edge minimum distances 12 and 0 give 12; a
				// first-segment minimum of 15 raises it to 15, then both node offsets are added.
				case 1:
				{
					double num9 = this.m_edge2EdgeDist;
					num9 = TypeBasedDrawingDistanceCalculator.ApplyEdgeMinimumDistance(num9, associatedEdge, provider);
					num9 = TypeBasedDrawingDistanceCalculator.ApplyEdgeMinimumDistance(num9, associatedEdge2, provider);
					return Math.Max(firstSegmentSpace, num9) + rightLabelDist + leftLabelDist;
				}
				case 2:
				// Two labels, or two distance nodes, may touch.
				case 3:
					return 0d;
				// Covers two ordinary nodes and two kind-5 borders, such as the end of one group
				// next to the start of another.
				default:
					return leftInset + rightInset + this.m_nodeDist;
				}
			}
			// A label next to any different kind takes no extra space.
			if (leftKind == 2 || rightKind == 2)
			{
				return 0d;
			}
			// A distance node removes the node-to-edge base, but edge minimum distances and the
			// first-segment minimum still apply.
			double num10 = (leftKind == 3 || rightKind == 3) ? 0d : this.m_node2EdgeDist;
			num10 = TypeBasedDrawingDistanceCalculator.ApplyEdgeMinimumDistance(num10, associatedEdge, provider);
			num10 = TypeBasedDrawingDistanceCalculator.ApplyEdgeMinimumDistance(num10, associatedEdge2, provider);
			return leftInset + rightInset + Math.Max(firstSegmentSpace, num10) + rightLabelDist + leftLabelDist;
		}
		/// <summary>
		/// Only ever raises the distance; a null edge, edge data or descriptor leaves it unchanged.
		/// </summary>
		private static double ApplyEdgeMinimumDistance(double distance, zaldaNia.Algorithms.Edge edge, ILayoutDataProvider provider)
		{
			if (edge != null)
			{
				IEdgeData edgeData = provider.GetEdgeData(edge);
				if (edgeData != null)
				{
					EdgeLayoutDescriptor edgeLayoutDescriptor = edgeData.EdgeLayoutDescriptor;
					if (edgeLayoutDescriptor != null)
					{
						distance = Math.Max(distance, edgeLayoutDescriptor.MinimumDistance);
					}
				}
			}
			return distance;
		}
		/// <summary>
		/// Both nodes must be side proxies of either type and belong to one node.
		/// </summary>
		private static bool IsSamePortGroup(Node first, INodeData firstData, Node second, INodeData secondData, ILayoutDataProvider provider)
		{
			if (firstData.Type == NodeDataType.SideProxy || firstData.Type == NodeDataType.SameLayerSideProxy)
			{
				if (secondData.Type == NodeDataType.SideProxy || secondData.Type == NodeDataType.SameLayerSideProxy)
				{
					if (firstData.AssociatedNode == secondData.AssociatedNode)
					{
						object obj = TypeBasedDrawingDistanceCalculator.GetPortGroup(first, firstData, provider);
						if (obj != null)
						{
							// A null port group on the first proxy yields false, so proxies
							// without a group never count as sharing one.
							return obj.Equals(TypeBasedDrawingDistanceCalculator.GetPortGroup(second, secondData, provider));
						}
					}
				}
			}
			return false;
		}
		private static object GetPortGroup(Node node, INodeData nodeData, ILayoutDataProvider provider)
		{
			// A proxy with neither incoming nor outgoing edges also takes this branch and reads
			// the target port group.
			if (node.OutDegree == 0)
			{
				return provider.GetEdgeData(HierarchicLayout.GetOriginalEdge(nodeData.AssociatedEdge, provider)).TargetPortGroup;
			}
			if (node.InDegree != 0)
			{
				// A side proxy is expected to have edges on one side only; having both throws.
				throw new InvalidOperationException("Side proxy with indegree and outdegree > 0");
			}
			return provider.GetEdgeData(HierarchicLayout.GetOriginalEdge(nodeData.AssociatedEdge, provider)).SourcePortGroup;
		}
		internal static double GetNodeOffset(Node node, INodeData nodeData, ILayoutDataProvider provider)
		{
			// The result is added as leftLabelDist or rightLabelDist in GetMinDistance. It is
			// internal so other classes can use the same thickness.
			return HierarchicLayoutCore.GetNodeThickness(node, nodeData, provider);
		}
		private static NodeHalo GetHalo(INodeData nodeData)
		{
			// The cast throws InvalidCastException if the provider's node data does not implement
			// INodeDataWriter.
			return ((INodeDataWriter)nodeData).Halo();
		}
		/// <summary>
		///   Gets or sets whether the distance calculation should be based on compact row extents.
		///   Defaults to <see langword="false"/>.
		/// </summary>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.NodeToNodeDistance"/>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.NodeToEdgeDistance"/>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.TypeBasedDrawingDistanceCalculator.EdgeToEdgeDistance"/>
		public virtual bool Compaction
		{
			get
			{
				return this.compact;
			}
			set
			{
				this.compact = value;
			}
		}
		/// <summary>
		///   Returns the distance between two nodes on the same layer. Defaults to 30.
		/// </summary>
		/// <value>the minimal distance between two nodes on the same layer.</value>
		public virtual double NodeToNodeDistance
		{
			get
			{
				return this.m_nodeDist;
			}
			set
			{
				// Only negative values throw; NaN passes, because any comparison with NaN is
				// false.
				if (value < 0d)
				{
					throw new ArgumentException("Minimum distance should be non-negative: " + value);
				}
				this.m_nodeDist = value;
			}
		}
		/// <summary>
		///   Returns the distance between a node and an edge on the same layer. Defaults to 15.
		/// </summary>
		/// <value>the minimal distance between a node and an edge on the same layer.</value>
		public virtual double NodeToEdgeDistance
		{
			get
			{
				return this.m_node2EdgeDist;
			}
			set
			{
				if (value < 0d)
				{
					throw new ArgumentException("Minimum distance should be non-negative: " + value);
				}
				this.m_node2EdgeDist = value;
			}
		}
		/// <summary>
		///   Returns the distance between two edges on the same layer. Defaults to 10.
		/// </summary>
		/// <value>the minimal distance between two edges on the same layer.</value>
		public virtual double EdgeToEdgeDistance
		{
			get
			{
				return this.m_edge2EdgeDist;
			}
			set
			{
				if (value < 0d)
				{
					throw new ArgumentException("Minimum distance should be non-negative: " + value);
				}
				this.m_edge2EdgeDist = value;
			}
		}
		/// <summary>
		///   Called after the distances have been calculated. This implementation does nothing.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		/// <param name="layers">the Layers instance created during layout</param>
		/// <param name="provider">the data provider of the hierarchical layout</param>
		public virtual void Dispose(LayoutGraph graph, ILayers layers, ILayoutDataProvider provider)
		{
		}
		/// <summary>
		///   Prepares this instance for calculating distances in the given graph.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		/// <param name="layers">the Layers instance created during layout</param>
		/// <param name="provider">the data provider of the hierarchical layout</param>
		public virtual void Initialize(LayoutGraph graph, ILayers layers, ILayoutDataProvider provider)
		{
			// Must run before GetMinDistance for the graph, since the compact check needs this
			// placer.
			this.edgeLabelPlacer = EdgeLabelPlacer.GetInstance(graph);
		}
		/// <summary>
		///   Gets or sets the minimum length of the first and last edge segments. Defaults to 15.
		/// </summary>
		/// <value>The minimum length of the first and last edge segments.</value>
		public virtual double MinimumFirstSegmentLength
		{
			get
			{
				return this.m_firstSegmentLength;
			}
			set
			{
				if (value < 0d)
				{
					throw new ArgumentException("Minimum first segment length must be non-negative: " + value);
				}
				this.m_firstSegmentLength = value;
			}
		}
	}
}
