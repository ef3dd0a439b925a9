using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Tree;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Node placer that arranges two sequences of child nodes in two lines or columns dependent on the orientation.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A <see cref="DoubleLineNodePlacer"/> arranges the child subtrees of a node in two columns
	/// below their parent, alternating between the columns.
	/// </para>
	/// <para>
	/// The modification matrix is used to determine the orientation of the tree.
	/// </para>
	/// </remarks>
	public class DoubleLineNodePlacer : RotatableNodePlacerBase
	{
		/// <summary>
		/// Uses the default modification matrix, so the tree is laid out in its unrotated
		/// orientation.
		/// </summary>
		public DoubleLineNodePlacer() : this(RotatableNodePlacerBase.Matrix.Default)
		{
		}

		/// <summary>
		/// The root is centred over its children unless RootAlignment is set to something else
		/// later.
		/// </summary>
		public DoubleLineNodePlacer(RotatableNodePlacerBase.Matrix modificationMatrix) : base(modificationMatrix)
		{
			rootAlignment = RotatableNodePlacerBase.RootAlignment.Center;
		}

		/// <summary>
		/// Every child is entered from the north, whichever column it ends up in.
		/// </summary>
		protected override ParentConnectorDirection DetermineChildConnector(Node child)
		{
			
			return ParentConnectorDirection.North;
		}

		/// <summary>
		/// Places the subtree with the siblings alternating at two columns.
		/// </summary>
		/// <remarks>
		/// The subtree shape of the root node with the parent connector added is returned.
		/// </remarks>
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

			// create borderlines that we will use to approach the shapes
			BorderLine topLine = new BorderLine(0.0);
			BorderLine col1RightLine = new BorderLine(0.0);
			// Starts at the top line's current maximum, which is still zero here because nothing
			// has been placed yet.
			BorderLine col2RightLine = new BorderLine(topLine.MaxValue);

			// place the node above all following shapes.
			nodeShape.ApproachSouth(topLine, 0.0);
			// The root's shape is fixed here, before any child moves, so children are measured
			// against this position.
			nodeShape.UpdateOriginalShape();
			

			// the minimum and maximum outgoing coordinate for the whole subtree
			double minX = System.Double.MaxValue;
			double maxX = System.Double.MinValue;
			double outgoingY;

			// place first children in column 1
			// note: this loop is only entered if node has at least one child!
			Edge child = localRoot.FirstOutEdge;
			// The first child always goes to the first column; the caller has already returned for
			// leaves, so FirstOutEdge is not null here.
			RotatedSubtreeShape childShape = GetSubtreeShape(child.Target);
			childShape.UpdateConnectorShape();
			// the children have to be placed under the node (under all siblings respectively)
			childShape.ApproachNorth(topLine, spacing);
			// update the boundary of the space that can not be used by unrelated children
			childShape.ApproachWest(col1RightLine, spacing / 2.0);
			// create and place the edge
			RoutingBoundCollection.EdgeRoutingBounds firstEdgeRouter = CreateChildEdgeRouter(child, childShape);
			firstEdgeRouter.AddMinYTarget(0);
			firstEdgeRouter.AppendTargetPointsToEdge();

			// minX and maxX collect every child connector x so the shared outgoing connector line
			// can span all of them.
			minX = System.Math.Min(minX, childShape.GetConnectorX());
			maxX = System.Math.Max(maxX, childShape.GetConnectorX());
			// get the outgoing y-coordinate for the edge
			// this will be the parent connector of the parent node later on
			outgoingY = firstEdgeRouter.GetAnchorPoint().Y;

			// combine the child node and the edge into a shape
			childShape.UpdateConnectorShape();

			// move child to the right and down until there is no node in between it and any node
			// of the already placed subtrees (left) or the top line (right)
			childShape.MergeToEast(col1RightLine);
			// The south merge raises the second column's boundary by this child's extent, so later
			// second-column children are placed below it.
			childShape.MergeToSouth(col2RightLine);

			// remember this as the left subgraph
			RotatedSubtreeShape leftSubGraph = childShape;

			// loop over all nodes of the first child layer
			double lineSpacing1 = spacing * DoubleLineSpacingRatio;
			Edge left = localRoot.FirstOutEdge;
			// Each pass consumes two edges. "right" goes to the first column and "rightmost" goes
			// beside it. An odd remaining child ends the loop, and so does the case where "right"
			// is null.
			while (left != null)
			{
				Edge right = left.NextOutEdge;
				if (right == null)
					break;
				Edge rightmost = right.NextOutEdge;

				RotatedSubtreeShape leftShape = GetSubtreeShape(right.Target);
				RotatedSubtreeShape rightShape = null;
				if (rightmost != null)
				{
					rightShape = GetSubtreeShape(rightmost.Target);
				}

				// store where the resulting subtree will be finished
				BorderLine topLine2;

				if (rightShape != null)
				{
					rightShape.ApproachNorth(topLine, spacing);
					// we have two subtrees to place under one of different size
					// keep the bottom line of the lower subtree
					topLine2 = new BorderLine(System.Math.Max(leftSubGraph.GetMaxY(), rightShape.GetMaxY()));
				}
				else
				{
					topLine2 = new BorderLine(leftSubGraph.GetMaxY());
				}

				leftShape.ApproachNorth(topLine2, lineSpacing1);

				// update the relative position of the bounding lines for the first column
				double boundingLine1DistanceToLeft = col1RightLine.GetDistanceTo(leftShape.GetBorderLine(3));
				// The column boundary is also compared with a vertical strip at this child's
				// connector. The move therefore clears both the subtree outline and the stem
				// running down to the connector.
				double boundingLine2DistanceToLeft = col1RightLine.GetDistanceTo(new BorderLine(topLine.MaxValue, topLine2.MaxValue, leftShape.GetConnectorX()));

				// The smaller of the two distances, minus half the spacing, is the largest shift
				// west that still overlaps nothing.
				leftShape.MoveWest(System.Math.Min(boundingLine1DistanceToLeft,boundingLine2DistanceToLeft) - spacing / 2.0);
				// The first column's boundary is widened to this child's connector x, over the y
				// range it now occupies.
				col1RightLine.SetMaxValue(topLine.MaxValue, topLine2.MaxValue, leftShape.GetConnectorX());

				if (rightShape != null)
				{
					// place it beside the son node with the other son node as a separator
					// then route the edge to the node
					rightShape.ApproachWest(col1RightLine, spacing / 2.0);
					RoutingBoundCollection.EdgeRoutingBounds nodeEdgeRouter = CreateChildEdgeRouter(rightmost, rightShape);
					nodeEdgeRouter.AddMinYTarget(0);
					nodeEdgeRouter.AppendTargetPointsToEdge();
					minX = System.Math.Min( minX, rightShape.GetConnectorX());
					maxX = System.Math.Max( maxX, rightShape.GetConnectorX());

					rightShape.UpdateConnectorShape();
					// pull it left and up as far as possible
					rightShape.MergeToEast(col1RightLine);
					rightShape.MergeToSouth(col2RightLine);

					// Merge all subgraphs into one shape
					childShape.MergeWith(rightShape);
				}

				// place node edge left and place the edge
				RoutingBoundCollection.EdgeRoutingBounds leftEdgeRouter = CreateChildEdgeRouter(right, leftShape);
				leftEdgeRouter.AddMinYTarget(0);
				leftEdgeRouter.AppendTargetPointsToEdge();

				minX = System.Math.Min(minX, leftShape.GetConnectorX());
				maxX = System.Math.Max(maxX, leftShape.GetConnectorX());

				// update bounding shape
				leftShape.UpdateConnectorShape();
				leftShape.MergeToSouth(col2RightLine);
				leftShape.MergeToEast(col1RightLine);
				childShape.MergeWith(leftShape);

				left = rightmost; // go on
				// This becomes null when the pass had no second child. That is safe only because
				// "left" is null at the same moment, so the loop ends before leftSubGraph is read
				// again.
				leftSubGraph = rightShape;
			}

			// now the subgraph is finished, move the root in appropriate place
			if (TreeLayout.HasCriticalOutEdge(localRoot, graph))
			{
				// When a critical out-edge is present, this alignment and the full spacing
				// override the configured rootAlignment.
				RotatableNodePlacerBase.RootAlignment.CriticalAlignment.PerformAlignment(nodeShape, createdChildren, spacing);
			}
			else
			{
				rootAlignment.PerformAlignment(nodeShape, createdChildren, spacing / 2.0);
			}

			// The root's own extent is included, so the connector line is never narrower than the
			// root.
			minX = System.Math.Min(minX, nodeShape.GetMinX());
			maxX = System.Math.Max(maxX, nodeShape.GetMaxX());

			// now that layout calculation is complete:
			// we set the outgoing connector point for the two most outer child subtrees
			// to be in between of these two child node centers
			BorderLine connectorLine = new BorderLine(minX,maxX, outgoingY);

			// Attach it to the root
			nodeShape.MergeWithNorth(connectorLine);
			// The root shape is merged with the children only after the connector line has been
			// attached, so the returned shape contains both.
			nodeShape.MergeWith(childShape);

			// Create the parent router and update the edge path and the shape of the parent connector
			// for the edge to the parent node
			CreateParentRouter(localRoot, parentConnectorDirection, nodeShape);

			return nodeShape;
		}

		private void CreateParentRouter(Node node, ParentConnectorDirection direction, RotatedSubtreeShape shape)
		{
			RoutingBoundCollection.SubtreeRoutingBounds router = CreateTargetRouter(node, shape);
			shape.UpdateConnectorShape();
			// A local root without an incoming edge has no parent to route to. Its connector shape
			// is still updated before returning.
			if (node.FirstInEdge == null)
			{
				return;
			}
			// Index 0 targets shape the approach to the port side, and index 1 sets the final
			// approach from the parent direction. Each port side therefore adds its detours before
			// the closing target.
			PortConstraint portConstraint = GetPortConstraint(node);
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
							router.AddMaxXTargetExpanded(0, true);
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
							router.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.South:
							router.AddMaxYTargetExpanded(0, true);
							router.AddMaxXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.North:
						default:
							router.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.East:
							router.AddMaxXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							break;
					}
					router.AddMaxXTarget(1);
					break;
				case ParentConnectorDirection.South:
					switch (portConstraint.Side)
					{
						case PortSide.West:
							router.AddMinXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							router.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.South:
							router.AddMaxYTargetExpanded(0, true);
							router.AddMaxXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							router.AddMaxXTargetExpanded(1, true);
							break;
						case PortSide.North:
						default:
							router.AddMinYTargetExpanded(0, true);
							router.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.East:
							router.AddMaxXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							router.AddMaxXTargetExpanded(1, true);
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
							router.AddMinXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.West:
						default:
							router.AddMinXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.East:
							router.AddMaxXTargetExpanded(0, true);
							router.AddMinYTargetExpanded(0, true);
							break;
					}
					router.AddMinXTarget(1);
					break;
			}
			// Refreshed again after the routing targets are added, so the returned shape includes
			// the parent connector.
			shape.UpdateConnectorShape();
		}

		public virtual RotatableNodePlacerBase.RootAlignment RootAlignment
		{
			get
			{
				return rootAlignment;
			}
			set
			{
				rootAlignment = value;
			}
		}

		/// <summary>
		/// A negative ratio would place the second column above the first, and no range check
		/// rejects it.
		/// </summary>
		private double doubleLineSpacingRatio = 0.33;
		private RotatableNodePlacerBase.RootAlignment rootAlignment;

		public virtual double DoubleLineSpacingRatio
		{
			get
			{
				return doubleLineSpacingRatio;
			}
			set
			{
				doubleLineSpacingRatio = value;
			}
		}
	}
}
