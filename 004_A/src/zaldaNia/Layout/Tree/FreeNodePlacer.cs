/*
 * Places each child subtree at the position its shape already has, with no move calls, and routes
 * every child edge. It then routes the edge to the parent using the connector direction and the
 * port side. PlaceSubtree merges all child shapes into the root's node shape before calling
 * CreateParentRouter, so the parent route is built around the whole subtree. The processor made
 * for a subtree root writes this same placer into the node placer map for every descendant, so the
 * whole subtree is placed this way.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout.Tree;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Arranges all child subtrees of a node in free space without any layout restrictions.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A FreeNodePlacer keeps the child subtrees of a node where they are and only routes the edges
	/// to them. The placer is also assigned to all descendants of the subtree root.
	/// </para>
	/// </remarks>
	public class FreeNodePlacer : RotatableNodePlacerBase
	{
		public FreeNodePlacer() : base(Matrix.Default)
		{
		}

		protected override ParentConnectorDirection DetermineChildConnector(Node child)
		{
			// None matches no case of the direction switch in CreateParentRouter. A child then
			// gets only UpdateConnectorShape and no extra targets.
			return ParentConnectorDirection.None;
		}

		/// <summary>
		/// Places the subtree freely.
		/// </summary>
		protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			RotatedSubtreeShape nodeShape = GetNodeShape(localRoot);

			// ignore leaf nodes
			if (localRoot.OutDegree == 0)
			{
				// update the edge path and the shape of the parent connector
				// for the edge to the parent node
				CreateParentRouter(localRoot, parentConnectorDirection, nodeShape);
				return nodeShape;
			}

			// The cursor walks the out-edges in the order the graph stores them. Shape merging
			// does not depend on that order.
			IEdgeCursor childEdgeCursor = localRoot.GetOutEdgeCursor(null);
			while (childEdgeCursor.Ok)
			{
				Edge childEdge = childEdgeCursor.Edge;
				Node child = childEdge.Target;

				RotatedSubtreeShape childSubtreeShape = GetSubtreeShape(child);

				// union shape
				nodeShape.MergeWith(childSubtreeShape);

				// Place child
				RoutingBoundCollection.EdgeRoutingBounds router = CreateChildEdgeRouter(childEdge, childSubtreeShape);
				// Target 0 makes the edge approach the child from its minimum y side. The
				// connector shape is refreshed before the points are appended to the edge.
				router.AddMinYTarget(0);
				childSubtreeShape.UpdateConnectorShape();
				router.AppendTargetPointsToEdge();

				//next child
				childEdgeCursor.Next();
			}

			// create the target port approach
			CreateParentRouter(localRoot, parentConnectorDirection, nodeShape);
			return nodeShape;
		}

		private void CreateParentRouter(Node node, ParentConnectorDirection direction, RotatedSubtreeShape shape)
		{
			// A node without an in-edge, such as the layout root, has no parent edge to route.
			// UpdateConnectorShape is also skipped in that case.
			if (node.FirstInEdge == null)
			{
				return;
			}
			PortConstraint portConstraint = GetPortConstraint(node);
			RoutingBoundCollection.SubtreeRoutingBounds router = CreateTargetRouter(node, shape);
			// Port side targets use index 0 and the direction's own side uses index 1. For
			// example, North with a South port adds max y, then min x, then min y.
			switch (direction)
			{
				case ParentConnectorDirection.North:
					switch (portConstraint.Side)
					{
						case PortSide.West:
							router.AddMinXTargetExpanded(0, true);
							break;
						case PortSide.South:
							router.AddMaxYTargetExpanded(0, true);
							router.AddMinXTargetExpanded(0, true);
							break;
						case PortSide.East:
							router.AddMaxXTargetExpanded(0, true);
							break;
						case PortSide.North:
							break;
					}
					router.AddMinYTarget(1);
					break;
				case ParentConnectorDirection.East:
					switch (portConstraint.Side)
					{
						case PortSide.West:
							router.AddMinXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(1, true);
							break;
						case PortSide.North:
							router.AddMinYTargetExpanded(1, true);
							break;
						case PortSide.South:
							router.AddMaxYTargetExpanded(0, true);
							break;
						case PortSide.East:
							break;
					}
					router.AddMaxXTarget(1);
					break;
				case ParentConnectorDirection.South:
					switch (portConstraint.Side)
					{
						case PortSide.West:
							router.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.North:
							router.AddMinYTargetExpanded(0, true);
							router.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.East:
							router.AddMaxXTargetExpanded(0, true);
							break;
						case PortSide.South:
							break;
					}
					router.AddMaxYTarget(1);
					break;
				case ParentConnectorDirection.West:
					switch (portConstraint.Side)
					{
						case PortSide.North:
							router.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.South:
							router.AddMaxYTargetExpanded(0, true);
							break;
						case PortSide.East:
							router.AddMaxXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(1, true);
							break;
						case PortSide.West:
							break;
					}
					router.AddMinXTarget(1);
					break;
			}
			shape.UpdateConnectorShape();
		}

		public override IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			return new SubtreePlacerProcessor(this, currentRoot);
		}

		private sealed class SubtreePlacerProcessor : IProcessor
		{
			private readonly Node root;
			private readonly FreeNodePlacer placer;

			public SubtreePlacerProcessor(FreeNodePlacer placer, Node root)
			{
				this.placer = placer;
				this.root = root;
			}

			public void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider)
			{
				// Only the node placer map is written; the port and comparator maps are not
				// touched.
				SetPlacerForDescendants(root, nodePlacerDataProvider);
			}

			internal void SetPlacerForDescendants(Node node, IDataMap nodePlacerMap)
			{
				// The recursion goes as deep as the subtree is tall. The subtree root itself is
				// never reassigned.
				for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					nodePlacerMap.Set(edge.Target, placer);
					SetPlacerForDescendants(edge.Target, nodePlacerMap);
				}
			}

			/// <summary>
			/// Preprocessing changes nothing else, so there is nothing to restore afterwards.
			/// </summary>
			public void PostProcess()
			{
			}
		}
	}
}
