using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Tree
{
    /// <summary>
	/// Places the children of a node in a gridlike manner below the node.
    /// </summary>
    public class GridNodePlacer:RotatableNodePlacerBase 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GridNodePlacer"/> class.
		/// </summary>
		public GridNodePlacer() : this(RotatableNodePlacerBase.Matrix.Default) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="GridNodePlacer"/> class.
		/// </summary>
		public GridNodePlacer(Matrix modificationMatrix) : this(modificationMatrix,BusAligned) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="GridNodePlacer"/> class.
		/// </summary>
		public GridNodePlacer(Matrix modificationMatrix, RootAlignment rootAlignment)
			: base(modificationMatrix)
		{
			this.rootAlignment = rootAlignment;
		}

		/// <summary>The indices for the placement of the bus elements.</summary>
		public static readonly NodeDpKey<int> RowIndexDpKey = new NodeDpKey<int>(typeof(GridNodePlacer), "RowIndexDpKey");

		/// <summary>
		/// The position of the bus: leading, trailing or in the center of the children of a row.
		/// </summary>
		private BusPlacement busPlacement;

		/// <summary>Gets or sets position of the bus.</summary>
		/// <value>One of <see cref="BusPlacement.Leading"/>, <see cref="BusPlacement.Trailing"/>, <see cref="BusPlacement.Center"/>.</value>
		///<exception cref="ArgumentException">If a value outside the allowed range is specified.</exception> 
		public virtual BusPlacement BusPlacement
		{
			get { return busPlacement; }
			set
			{
				if (value != BusPlacement.Leading && value != BusPlacement.Trailing && value != BusPlacement.Center)
				{
					throw new ArgumentException("Unknown bus placement setting.");
				}
				busPlacement = value;
			}
		}

		/// <summary>
		/// If automatic rows are assigned the indizes can be ignored.
		/// </summary>
		private bool automaticRowAssignment;

		/// <summary>
		/// Gets or sets whether to assign the rows of the grid automatically.
		/// </summary>
		/// <value>
		/// If set to <code>true</code> the grid will be arranged in a quadratic manner.
		/// </value>
		public virtual bool AutomaticRowAssignment
		{
			get { return automaticRowAssignment; }
			set { automaticRowAssignment = value; }
		}

		/// <summary>
		/// The horizontal distance between the nodes of a row, if positive.
		/// </summary>
		private double horizontalSpacing;

		internal virtual double GetHorizontalSpacing()
		{
			return horizontalSpacing;
		}

		internal virtual void SetHorizontalSpacing(double horizontalSpacing)
		{
			this.horizontalSpacing = horizontalSpacing;
		}

		internal const sbyte RowIndexMode = 0;
		internal const sbyte NoRowMode = 1;
		internal const sbyte SuccessorOrderMode = 2;
		/// <summary>
		/// The sort mode. Possible values  <see cref="RowIndexMode"/>, <see cref="NoRowMode"/>, <see cref="SuccessorOrderMode"/>.
		/// </summary>
		private sbyte mode;

		internal virtual sbyte GetMode()
		{
			return mode;
		}

		internal virtual void SetMode(sbyte mode)
		{
			this.mode = mode;
		}

		/// <summary>
		/// Variable for decoupling the start of a child from its parents center
		/// </summary>
		private double minimumFirstSegmentLength;

		internal virtual double GetMinimumFirstSegmentLength()
		{
			return minimumFirstSegmentLength;
		}

		internal virtual void SetMinimumFirstSegmentLength(double minimumFirstSegmentLength)
		{
			this.minimumFirstSegmentLength = minimumFirstSegmentLength;
		}

		private double minimumLastSegmentLength;

		/// <summary>
		/// Variable for decoupling the target of a child from the child
		/// </summary>
		internal virtual double GetMinimumLastSegmentLength()
		{
			return minimumLastSegmentLength;
		}

		internal virtual void SetMinimumLastSegmentLength(double minimumLastSegmentLength)
		{
			this.minimumLastSegmentLength = minimumLastSegmentLength;
		}

		/// <summary>
		/// Flag that indicates whether the subtree is simply centered instead of
		/// being placed by the root alignment.
		/// </summary>
		private bool compactModeEnabled;

		internal virtual bool IsCompactModeEnabled()
		{
			return compactModeEnabled;
		}

		internal virtual void SetCompactModeEnabled(bool compactModeEnabled)
		{
			this.compactModeEnabled = compactModeEnabled;
		}

		/// <summary>
		/// Determines how the whole grid is placed below the parent (i.e. the gridLines are centered under the parent
		/// or the gridLines are placed to the left, center or right side of the parent)
		/// </summary>
		private RootAlignment rootAlignment;

        /// <summary>
		/// Gets or sets how the parent is aligned with the grid of its children.
		/// </summary>
		public virtual RootAlignment RootAlignment
		{
			get { return rootAlignment; }
			set { rootAlignment = value; }
		}
        
		private IDataProvider GetSortDP(Node node)
		{
			IDataProvider rows = node.Graph.GetDataProvider(RowIndexDpKey);
			IDataProvider sortDP;
			if (mode != NoRowMode && rows != null)
			{
				if (mode == SuccessorOrderMode)
				{
					// use the current order of the successors instead of the row indices
					INodeMap sDP = Maps.CreateHashedNodeMap();
					int i = 0;
					for (INodeCursor c = node.GetSuccessorCursor(); c.Ok; c.Next())
					{
						sDP.SetInt(c.Node, i++);
					} 
					sortDP = sDP;
				}
				else
				{
					sortDP = rows;
				}
			}
			else
			{
				sortDP = new ZeroDataProvider();
			}
			return sortDP;
		}

		/// <summary>
		/// An data provider implementation that returns 0 for all nodes. This ensures
		/// that the original ordering of the children is maintained.
		/// </summary>
		private sealed class ZeroDataProvider : DataProviderAdapter
		{
			public override int GetInt(object dataHolder)
			{
				return 0;
			}
		}

		/// <summary>
		/// The default setting for the mode how children groups are arranged.
		/// </summary>
		public static readonly RootAlignment BusAligned = new ParentCenteredRootAlignment();

		/// <summary>
		/// Centers the parent above the bounds of its subtree.
		/// </summary>
		private sealed class ParentCenteredRootAlignment : RootAlignment
		{
            protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
            {
				TreeLayout.SubtreeShape.ShapeBounds box = rootShape.GetPlainSubTreeBounds();
				rootShape.MoveX(-box.GetMinX() - box.GetWidth() * 0.5);
			}
		}

		/// <summary>
		/// Comparator for sorting children by the index of their target nodes.
		/// </summary>
		private sealed class TargetIndexComparer : IComparer<object>
		{
			public TargetIndexComparer(IDataProvider dp)
			{
				this.dp = dp;
			}

			public int Compare(object edge1, object edge2)
			{
				Node s1 = ((Edge) edge1).Target;
				Node s2 = ((Edge) edge2).Target;

				int i1 = dp.GetInt(s1);
				int i2 = dp.GetInt(s2);
				if (i1 == i2)
				{
					return 0;
				}
				return (i1 < i2) ? -1 : 1;
			}

			private readonly IDataProvider dp;
		}

		/// <summary>
		/// Returns the direction the children should be connector with.
		/// </summary>
		/// <param name="child">The child of the local root</param>
		/// <returns>ParentConnectorDirection</returns>
		protected override ParentConnectorDirection DetermineChildConnector(Node child)
		{
			return ParentConnectorDirection.North;
		}

		/// <summary>
		/// Places the subtree rooted at localRoot.
		/// </summary>
		/// <param name="localRoot">The node to place.</param>
		/// <param name="parentConnectorDirection">The connector direction to which is used by the parent.</param>
		/// <returns>The shape of the placed tree.</returns>
		protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			RotatedSubtreeShape subtreeShape = GetNodeShape(localRoot);
			if (localRoot.OutDegree == 0)
			{
				SetParentSps(localRoot, (sbyte) parentConnectorDirection, subtreeShape);
				return subtreeShape;
			}

			IDataProvider row;

			if (automaticRowAssignment)
			{
				// better estimate than this would be a packing ... that's too heavy
				int cCount=localRoot.OutDegree;
				// The row width is the rounded-up square root of the child count, so the grid
				// comes out roughly square; for example 10 children give 4 per row, filling rows
				// of 4, 4 and 2.
				int maxNumberOfRowsInGrid=(int)Math.Ceiling(Math.Sqrt(cCount)); // width of page in node

				INodeMap rowMap = Maps.CreateHashedNodeMap();
				row = rowMap;
				int rowCount=0;
				int columnCount=0;
				for (IEdgeCursor ec = localRoot.GetOutEdgeCursor(); ec.Ok; ec.Next()) 
				{
					Node n = ec.Edge.Target;

					// Starts a new row once the current one holds the computed number of children,
					// so row indices increase with the out-edge order.
					if(columnCount>=maxNumberOfRowsInGrid)
					{
						rowCount++;
						columnCount=0;
					}
					rowMap.SetInt(n, rowCount);
					columnCount++;
				}
			} 
			else
			{
				row = GetSortDP(localRoot);
				// Sorting the out-edges by row index is required because CalcNodesPerGridSpot
				// starts a new row only when the index grows and never goes back to an earlier
				// row.
				localRoot.SortOutEdges(new TargetIndexComparer(row));
			}

			// Shifts the root upward so its bottom edge sits at least the larger of Spacing and
			// the minimum first segment length above y = 0, the level where the first grid row
			// begins.
			subtreeShape.MoveY(-subtreeShape.GetMaxY() - Math.Max(Spacing, minimumFirstSegmentLength));

			double minGridPos = System.Double.MinValue; //upper node border of node placement

			//2-d-list, with node indexes sorted per grid line: nodesInGrid
			ObjectArrayList nodesInGrid = CalcNodesPerGridSpot(localRoot, row);
			for (int rowCounter = 0; rowCounter < nodesInGrid.Count; rowCounter++)
			{
				Node[] thisgrid=(Node[]) nodesInGrid[rowCounter];
				double maxLowestBorderPos = CalcVerticalOffset(thisgrid);
				
				// calculate where the bus shall be placed:
				BorderLine arcBorder = CreateBorderLine(rowCounter == 0 ? 0.0 : minGridPos + Spacing);
				BorderLine prevWest = CreateBorderLine(0);
				BorderLine prevEast = CreateBorderLine(0);
				bool eastDone = false;
				bool westDone = false;
				// With centered bus placement the first half of the reordered row goes to the west
				// and the rest to the east; for example 5 children give switchToEast = 3, so
				// indices 0 to 2 go west.
				int switchToEast = thisgrid.Length - thisgrid.Length / 2;
					
					
				for (int j = 0; j < thisgrid.Length; j++)
				{
					Node child = thisgrid[j];

					//decide if busplacement is to the east or to the west
					bool direction;
					if (busPlacement == BusPlacement.Leading)
					{
						direction = false;
					} 
					else if(busPlacement == BusPlacement.Trailing)
					{
						direction = true;
					} 
					else
					{
						direction = j >= switchToEast;
					}
					RotatedSubtreeShape subtreeShape2 = GetSubtreeShape(child);
					bool ignoreSpacing;
					if (direction)
					{
						// The first subtree placed on each side uses half the spacing, so the gap
						// between the first west and the first east subtree adds up to one full
						// spacing across the bus.
						ignoreSpacing = !eastDone;
					} 
					else
					{
						ignoreSpacing = !westDone;
					}

					PlaceSubtree(maxLowestBorderPos, arcBorder, direction ? prevEast : prevWest, subtreeShape2, direction, ignoreSpacing);
					// Tracks the lowest border reached so far, and the next row's bus is derived
					// from it.
					minGridPos = Math.Max(minGridPos, subtreeShape2.GetMaxY());
					
					if (direction)
					{
						eastDone = true;
					} 
					else
					{
						westDone = true;
					}
				}
			}

			// Compact mode centers the whole subtree on x = 0 and ignores the root alignment.
			if (compactModeEnabled)
			{
				subtreeShape.MoveX(-subtreeShape.GetPlainSubTreeBounds().GetCenterX());
			}
			else
			{
				rootAlignment.Call(subtreeShape, createdChildren, Spacing);
			}
			// The connector geometry must be recomputed after the horizontal shift, before the
			// edge routing below reads positions from it.
			subtreeShape.UpdateOriginalShape();

			BorderLine parentConnector = CreateBorderLine(0.0);
			// Reset so that the routing pass rebuilds the per-row bus levels in the same way the
			// placement pass did.
			minGridPos = System.Double.MinValue;

			double paddingTop = CalculatePaddingTop(subtreeShape, false);
			double paddingBottom = CalculatePaddingTop(subtreeShape, true);
			double padding = subtreeShape.GetHeight()-paddingBottom-paddingTop;

			// The first bend sits above the children's top, derived from the paddings of the
			// root's own shape and the first segment spacing.
			YPoint p = new YPoint(0.0, parentConnector.MaxValue - padding * 0.5 - paddingTop - Math.Max(Spacing, minimumFirstSegmentLength));
			RoutingBoundCollection.RoutingBound firstSegment = new RoutingBoundCollection.RoutingBound(p);
			RoutingBoundCollection.RoutingBound lastSegment = new RoutingBoundCollection.RoutingBound(YPoint.Origin);

			for (int rowCounter = 0; rowCounter < nodesInGrid.Count; rowCounter++)
			{
				Node[] nodes=(Node[]) nodesInGrid[rowCounter];
				// Each row's bus level has to match the arcBorder used for that row in the
				// placement loop; otherwise the edges would miss the bus.
				RoutingBoundCollection.RoutingBound x = new RoutingBoundCollection.RoutingBound(new YPoint(0.0, rowCounter == 0 ? 0.0 : parentConnector.MaxValue + minGridPos + Spacing));
				for (int j = 0; j < nodes.Length; j++)
				{
					Node child = nodes[j];
					Edge targetEdge = child.FirstInEdge;
					RotatedSubtreeShape subtreeShape2 = GetSubtreeShape(child);

					RoutingBoundCollection.EdgeRoutingBounds edgeRouter = CreateChildEdgeRouter(targetEdge, subtreeShape2);
					edgeRouter.AddBound(x);
					edgeRouter.AddBound(lastSegment);
					edgeRouter.AddBound(firstSegment);
					// Bound indices refer to the order of the AddBound calls: 1 is lastSegment, 2
					// is firstSegment and 3 is the row bus x.
					edgeRouter.AddMinYTarget(1);
					edgeRouter.AddMinXTarget(2);
					edgeRouter.AddMinYTarget(3);
					edgeRouter.FinishEdgeRouting();

					minGridPos = Math.Max(minGridPos, subtreeShape2.GetMaxY());
				}
			}
			subtreeShape.MergeWith(createdChildren);
			SetParentSps(localRoot, (sbyte) parentConnectorDirection, subtreeShape);
			return subtreeShape;
		}

		/// <summary>
		/// Helper method that places a complete subtree to the west or east of the bus.
		/// </summary>
		private void PlaceSubtree(double maxLowestBorderPos, BorderLine arcBorder, BorderLine prevBorder, RotatedSubtreeShape subtreeShape2, bool direction, bool ignoreSpacing)
		{
			// Moves the subtree below the bus and aligns it by the row's largest top padding, so
			// all connectors in a row start at the same height.
			subtreeShape2.ApproachNorth(arcBorder, Math.Max(Spacing, minimumLastSegmentLength) + (maxLowestBorderPos - CalculatePaddingTop(subtreeShape2, true)));

			BorderLine lastpart = prevBorder.CreateCopy(false, false);
			// The previous border is grown by Spacing away from the bus side, which keeps
			// neighbouring subtrees from touching.
			lastpart.Grow(Spacing, Spacing, !direction);
			double approachWithSpacing = horizontalSpacing > 0 ? horizontalSpacing : Spacing;

			if (direction)
			{
				// Clears the border on the bus side at the connector's position so that the bus
				// line does not block the approach.
				subtreeShape2.GetBorderLine(1).SetMaxValue(0.0, subtreeShape2.GetConnectorY(),subtreeShape2.GetConnectorX());
				subtreeShape2.ApproachEast(lastpart, ignoreSpacing?(approachWithSpacing * 0.5):approachWithSpacing);
				// Records the placed subtree in the running border that the next subtree on this
				// side will approach.
				prevBorder.SetMinValue(0.0, subtreeShape2.GetConnectorY(), subtreeShape2.GetConnectorX());
				subtreeShape2.MergeToWest(prevBorder);
			} 
			else
			{
				subtreeShape2.GetBorderLine(3).SetMinValue(0.0, subtreeShape2.GetConnectorY(), subtreeShape2.GetConnectorX());
				subtreeShape2.ApproachWest(lastpart, ignoreSpacing?(approachWithSpacing * 0.5):approachWithSpacing);
				prevBorder.SetMaxValue(0.0, subtreeShape2.GetConnectorY(), subtreeShape2.GetConnectorX());
				subtreeShape2.MergeToEast(prevBorder);
			}

			subtreeShape2.UpdateOriginalShape();
		}

		private ObjectArrayList CalcNodesPerGridSpot(Node localRoot, IDataProvider rows)
		{
			ObjectArrayList nodesInGrid = new ObjectArrayList();
			// Reads FirstOutEdge without a null check; PlaceSubtree calls this only when OutDegree
			// is greater than 0.
			int curRow= rows.GetInt(localRoot.FirstOutEdge.Target);
			//Node row
			Edge last = localRoot.LastOutEdge;
			NodeList childrenInGridSpot=new NodeList();
			for (IEdgeCursor ec2 = localRoot.GetOutEdgeCursor(); ec2.Ok; ec2.Next()) 
			{
				Edge edge = ec2.Edge;
				Node child = edge.Target;

				// lookup the row of the child
				int ind= rows.GetInt(child);

				// if the row of the child is changed store last row index,
				// create a new array of node indexes for the new row index
				if (ind > curRow)
				{
					nodesInGrid.Add(childrenInGridSpot.ToNodeArray());
					curRow = ind;
					childrenInGridSpot = new NodeList();
				}
				childrenInGridSpot.Add(child);
				// The final row is never closed by an index change, so it is stored once the last
				// edge has been handled.
				if (last == edge)
				{
					//store indexes of last row
					nodesInGrid.Add(childrenInGridSpot.ToNodeArray());
				}
			}
			if (busPlacement == BusPlacement.Center)
			{
				//    2 d list is now calculated, resort every grid spot, sort spot  first n/2 nodes, decreasing
				//                                                        second n/2 nodes, increasing
				//    this is done to reorder the indexes within a grid spot in a way that the bus will be "centered"

				for (int i = 0; i < nodesInGrid.Count; i++)
				{
					Node[] line = (Node[]) nodesInGrid[i];
					Node[] a = new Node[line.Length];
					// Reorders each row so the middle node comes first, then the nodes after it,
					// then the earlier half in reverse; for example [a,b,c,d,e] becomes
					// [c,d,e,b,a].
					int m = line.Length / 2;
					int k = 0;
					//order start at middle, go to the end
					for (int j = m; j < line.Length; j++)
					{
						a[k] = line[j];
						k++;
					}
					//order start until middle, order backwards:
					for (int j = (m - 1); j >= 0; j--)
					{
						a[k] = line[j];
						k++;
					}
					nodesInGrid[i] = a;
				} 
			}
			return nodesInGrid;
		}

		private double CalcVerticalOffset(Node[] nodeList)
		{
			double maxLowestBorderPos = 0.0;
			for (int i = 0; i < nodeList.Length; i++)
			{
				Node l = nodeList[i];
				RotatedSubtreeShape connectorGeometry = new RotatedSubtreeShape(matrix,(TreeLayout.SubtreeShape)subtreeShapeProvider.Get(l));
				// Uses the largest bottom padding found among the row's subtrees;
				// CalculatePaddingTop with top set to true yields top padding by its code.
				maxLowestBorderPos = Math.Max(maxLowestBorderPos, CalculatePaddingTop(connectorGeometry, true));
			}
			return maxLowestBorderPos;
		}

		/// <summary>
		/// Calculates the padding of a shape. If top is false then the padding of the bottom border
		/// is calculated.
		/// </summary>
		/// <param name="connectorGeometry">The shape to use</param>
		/// <param name="top">Whether to calculate the top padding.</param>
		private double CalculatePaddingTop(RotatedSubtreeShape connectorGeometry, bool top)
		{
			if (top)
			{
				// Core bounds exclude connector space, so the difference gives the padding that
				// lies above the core.
				return connectorGeometry.GetCoreBounds().MinY - connectorGeometry.GetMinY();
			}
			else
			{
				return connectorGeometry.GetMaxY() - connectorGeometry.GetCoreBounds().MaxY;
			}
		}

		/// <summary>
		/// Helper method that creates and returns a border line.
		/// </summary>
		/// <param name="borderValue">The border level.</param>
		/// <returns>A border line.</returns>
		private BorderLine CreateBorderLine(double borderValue)
		{
			return new BorderLine(System.Double.MinValue, System.Double.MaxValue, borderValue);
		}

		/// <summary>
		/// Creates a comparer that orders the children by their row index and, within a row, by their position.
		/// </summary>
		/// <returns>The comparator.</returns>
		public override IComparer<object> CreateFromSketchComparer()
		{
			return new SketchOrderComparer(this);
		}

		/// <summary>
		/// Adds the routing targets for the edge to the parent of the given node, depending on
		/// the direction of the parent connector and the side of the port constraint.
		/// </summary>
		private void SetParentSps(Node node, sbyte direction, RotatedSubtreeShape shape)
		{
			if (node.FirstInEdge == null)
			{
				return;
			}
			PortConstraint portConstraint = GetPortConstraint(node);
			RoutingBoundCollection.SubtreeRoutingBounds targetRouter = CreateTargetRouter(node, shape);
			// The direction values 0 to 3 follow the numeric values of ParentConnectorDirection
			// cast in the callers.
			switch (direction)
			{
				case 0:
					switch (portConstraint.Side)
					{
						case PortSide.West:
							targetRouter.AddMinXTargetExpanded(0, true);
							targetRouter.AddMinYTargetExpanded(1, true);
							break;
						case PortSide.North:
							targetRouter.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.South:
							targetRouter.AddMaxYTargetExpanded(0, true);
							break;
					}
					break;
				case 1:
					switch (portConstraint.Side)
					{
						case PortSide.West:
							targetRouter.AddMinXTargetExpanded(0, true);
							break;
						case PortSide.South:
							targetRouter.AddMaxYTargetExpanded(0, true);
							targetRouter.AddMaxXTargetExpanded(0, true);
							break;
						case PortSide.East:
							targetRouter.AddMaxXTargetExpanded(0, true);
							break;
					}
					break;
				case 2:
					switch (portConstraint.Side)
					{
						case PortSide.West:
							targetRouter.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.North:
							targetRouter.AddMinYTargetExpanded(0, true);
							targetRouter.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.South:
							targetRouter.AddMaxYTargetExpanded(0, true);
							targetRouter.AddMaxXTargetExpanded(1, true);
							break;
						default:
							targetRouter.AddMaxXTargetExpanded(1, true);
							break;
					}
					break;
				case 3:
					switch (portConstraint.Side)
					{
						case PortSide.North:
							targetRouter.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.South:
							targetRouter.AddMaxYTargetExpanded(0, true);
							break;
						case PortSide.East:
							targetRouter.AddMaxXTargetExpanded(0, true);
							targetRouter.AddMinYTargetExpanded(0, true);
							break;
					}
					break;
			}
			shape.UpdateConnectorShape();
		}

		private sealed class SketchOrderComparer : IComparer<object>
		{
			public SketchOrderComparer(GridNodePlacer gridNodePlacer)
			{
				this.gridNodePlacer = gridNodePlacer;
			}

			public int Compare(object edge1, object edge2)
			{
				// With automatic row assignment the sketch order is ignored, and all children
				// compare as equal.
				if (gridNodePlacer.automaticRowAssignment)
				{
					return 0;
				}
				
				Node s1 = ((Edge) edge1).Target;
				Node s2 = ((Edge) edge2).Target;

				Graph graph = s1.Graph;
				IDataProvider rd = graph.GetDataProvider(GridNodePlacer.RowIndexDpKey) ?? new ZeroDataProvider();

				int i1 = rd.GetInt(s1);
				int i2 = rd.GetInt(s2);

				int result;
				if (i1 == i2)
				{
					LayoutGraph g = (LayoutGraph) graph;
					YPoint center1 = RotatableNodePlacerBase.TranslatePoint(gridNodePlacer.matrix, new YPoint(g.GetX(s1), g.GetY(s1)));
					YPoint center2 = RotatableNodePlacerBase.TranslatePoint(gridNodePlacer.matrix, new YPoint(g.GetX(s2), g.GetY(s2)));
					// Children in the same row are ordered by their x coordinate after rotation;
					// equal x yields 0.
					result = center1.X < center2.X?-1:(center1.X > center2.X?1:0);
				}
				else
				{
					result = i1 < i2?-1:1;
				}
				if (gridNodePlacer.BusPlacement != BusPlacement.Trailing)
				{
					return result; //for BusPlacement.Leading and BusPlacement.Center ascending order
				}
				else
				{
					// Trailing bus placement reverses the order, because it builds the rows from
					// the opposite side.
					return -result; //for BusPlacement.Trailing descending order
				}
			}

			private readonly GridNodePlacer gridNodePlacer;
		}
	}
}
