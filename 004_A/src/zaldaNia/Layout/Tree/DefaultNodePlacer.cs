using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// The node placer TreeLayout uses by default: the children of a local root are placed in one
	/// row (or column) at <see cref="VerticalDistance"/> from the root, neighbouring subtrees
	/// <see cref="HorizontalDistance"/> apart; the root is aligned with them as
	/// <see cref="RootAlignment"/> says and the edges to the children are routed as
	/// <see cref="RoutingStyle"/> says.
	/// </summary>
	/// <remarks>
	/// The placement is computed for children below the root and turned into the
	/// <see cref="ChildPlacement"/> direction with the matching modification matrix; the
	/// vertical placements stack the children from top to bottom.
	/// </remarks>
	public class DefaultNodePlacer : INodePlacer, IFromSketchNodePlacer
	{
		private ChildPlacement childPlacement;
		private RootAlignment rootAlignment;
		private RoutingStyle routingStyle;
		private double verticalDistance;
		private double horizontalDistance;
		private double minimumFirstSegmentLength;
		private double minimumLastSegmentLength;
		private double minimumSlope;
		private double minimumSlopeHeight;
		private double verticalAlignment = 0.5;
		private double minimumChannelSegmentDistance;

		public DefaultNodePlacer() : this(ChildPlacement.HorizontalDownward, RootAlignment.Center, RoutingStyle.Fork, 40.0, 40.0)
		{
		}

		public DefaultNodePlacer(ChildPlacement childPlacement, RootAlignment rootAlignment, RoutingStyle routingStyle, double verticalDistance, double horizontalDistance)
			: this(childPlacement, rootAlignment, routingStyle, verticalDistance, horizontalDistance, 10.0, 10.0, 0.3, 20.0)
		{
		}

		public DefaultNodePlacer(ChildPlacement childPlacement, RootAlignment rootAlignment, RoutingStyle routingStyle, double verticalDistance, double horizontalDistance, double minimumFirstSegmentLength, double minimumLastSegmentLength, double minimumSlope, double minimumSlopeHeight)
		{
			ChildPlacement = childPlacement;
			RootAlignment = rootAlignment;
			RoutingStyle = routingStyle;
			VerticalDistance = verticalDistance;
			HorizontalDistance = horizontalDistance;
			MinimumFirstSegmentLength = minimumFirstSegmentLength;
			MinimumLastSegmentLength = minimumLastSegmentLength;
			MinimumSlope = minimumSlope;
			MinimumSlopeHeight = minimumSlopeHeight;
		}

		public virtual ChildPlacement ChildPlacement
		{
			get { return childPlacement; }
			set
			{
				if (value < ChildPlacement.HorizontalDownward || value > ChildPlacement.VerticalToRight)
				{
					throw new ArgumentException("Unknown child placement: " + value);
				}
				childPlacement = value;
			}
		}

		public virtual RootAlignment RootAlignment
		{
			get { return rootAlignment; }
			set
			{
				if (value < RootAlignment.LeadingOffset || value > RootAlignment.LeadingOnBus)
				{
					throw new ArgumentException("Unknown root alignment: " + value);
				}
				rootAlignment = value;
			}
		}

		public virtual RoutingStyle RoutingStyle
		{
			get { return routingStyle; }
			set
			{
				if (value < RoutingStyle.Fork || value > RoutingStyle.Polyline)
				{
					throw new ArgumentException("Unknown routing style: " + value);
				}
				routingStyle = value;
			}
		}

		/// <summary>The distance between the root and its children; must not be negative.</summary>
		public virtual double VerticalDistance
		{
			get { return verticalDistance; }
			set { verticalDistance = CheckNotNegative(value); }
		}

		/// <summary>The distance between neighbouring subtrees; must not be negative.</summary>
		public virtual double HorizontalDistance
		{
			get { return horizontalDistance; }
			set { horizontalDistance = CheckNotNegative(value); }
		}

		/// <summary>The length of the first segment of a fork edge at the root.</summary>
		public virtual double MinimumFirstSegmentLength
		{
			get { return minimumFirstSegmentLength; }
			set { minimumFirstSegmentLength = CheckNotNegative(value); }
		}

		/// <summary>The length of the last segment of a fork edge at the child.</summary>
		public virtual double MinimumLastSegmentLength
		{
			get { return minimumLastSegmentLength; }
			set { minimumLastSegmentLength = CheckNotNegative(value); }
		}

		public virtual double MinimumSlope
		{
			get { return minimumSlope; }
			set { minimumSlope = value; }
		}

		public virtual double MinimumSlopeHeight
		{
			get { return minimumSlopeHeight; }
			set { minimumSlopeHeight = value; }
		}

		/// <summary>
		/// Where the children are aligned with each other: 0 aligns their tops, 0.5 their centers,
		/// 1 their bottoms (in the direction away from the root); a value outside [0,1] aligns
		/// the tops of their subtrees.
		/// </summary>
		public virtual double VerticalAlignment
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; }
		}

		/// <summary>
		/// With a positive value and the Fork style, the horizontal segments of the edges get
		/// their own levels this far apart (the farther a child lies to the side, the nearer to
		/// the root its level), so that the edges do not overlap; 0 routes all edges on one bus.
		/// </summary>
		public virtual double MinimumChannelSegmentDistance
		{
			get { return minimumChannelSegmentDistance; }
			set { minimumChannelSegmentDistance = CheckNotNegative(value); }
		}

		private static double CheckNotNegative(double value)
		{
			if (value < 0)
			{
				throw new ArgumentException("Negative value: " + value);
			}
			return value;
		}

		/// <summary>
		/// The matrix that turns the placement with children below the root into the child
		/// placement.
		/// </summary>
		internal virtual RotatableNodePlacerBase.Matrix GetModificationMatrix()
		{
			switch (childPlacement)
			{
				case ChildPlacement.VerticalToLeft:
					return RotatableNodePlacerBase.Matrix.Rot270;
				case ChildPlacement.HorizontalUpward:
					return RotatableNodePlacerBase.Matrix.MirHor;
				case ChildPlacement.VerticalToRight:
					return RotatableNodePlacerBase.Matrix.MirVertRot90;
				default:
					return RotatableNodePlacerBase.Matrix.Default;
			}
		}

		private Placer CreatePlacer()
		{
			return new Placer(this, GetModificationMatrix());
		}

		public virtual IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			return null;
		}

		public virtual void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			CreatePlacer().DetermineChildConnectors(localRoot, connectorMap);
		}

		public virtual TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			return CreatePlacer().PlaceSubtree(nodeShapeProvider, subtreeShapeProvider, graph, localRoot, parentConnectorDirection);
		}

		/// <summary>
		/// Orders the out-edges by the position of their targets along the row of children.
		/// </summary>
		public virtual IComparer<object> CreateComparer()
		{
			return CreatePlacer().CreateComparer();
		}

		public virtual IComparer<object> CreateFromSketchComparer()
		{
			return CreateComparer();
		}

		/// <summary>
		/// Orders edges by the center of their targets: by x when horizontal, else by y.
		/// </summary>
		public class SketchOrderComparer : IComparer<object>
		{
			private readonly bool horizontal;

			public SketchOrderComparer(bool horizontal)
			{
				this.horizontal = horizontal;
			}

			public virtual int Compare(object o1, object o2)
			{
				Node target1 = ((Edge)o1).Target;
				Node target2 = ((Edge)o2).Target;
				LayoutGraph graph = (LayoutGraph)target1.Graph;
				double c1 = horizontal ? graph.GetCenterX(target1) : graph.GetCenterY(target1);
				double c2 = horizontal ? graph.GetCenterX(target2) : graph.GetCenterY(target2);
				return c1.CompareTo(c2);
			}
		}

		/// <summary>
		/// The placement in model coordinates: children in one row below the root.
		/// </summary>
		private sealed class Placer : RotatableNodePlacerBase
		{
			private readonly DefaultNodePlacer owner;

			internal Placer(DefaultNodePlacer owner, Matrix matrix) : base(matrix)
			{
				this.owner = owner;
				Spacing = owner.horizontalDistance;
			}

			protected override ParentConnectorDirection DetermineChildConnector(Node child)
			{
				return ParentConnectorDirection.North;
			}

			protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
			{
				RotatedSubtreeShape rootShape = GetNodeShape(localRoot);
				if (localRoot.OutDegree == 0)
				{
					RouteParentEdge(localRoot, parentConnectorDirection, rootShape);
					return rootShape;
				}
				double rootBottom = rootShape.GetMaxY();
				double childrenTop = rootBottom + owner.verticalDistance;
				bool alignNodes = owner.verticalAlignment >= 0 && owner.verticalAlignment <= 1;
				// The largest node of the children sets the row, so that the alignment line lies
				// at the given fraction of it.
				double maxHeight = 0;
				if (alignNodes)
				{
					for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						TreeLayout.SubtreeShape.ShapeExtent extent = new RotatedSubtreeShape(modificationMatrix, (TreeLayout.SubtreeShape)subtreeShapeProvider.Get(edge.Target)).GetNodeAlignmentBounds();
						maxHeight = Math.Max(maxHeight, extent.GetHeight());
					}
				}
				BorderLine eastProfile = null;
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					RotatedSubtreeShape childShape = GetSubtreeShape(edge.Target);
					TreeLayout.SubtreeShape.ShapeExtent extent = childShape.GetNodeAlignmentBounds();
					double nodeTop = alignNodes ? childrenTop + (maxHeight - extent.GetHeight()) * owner.verticalAlignment : childrenTop;
					double top = alignNodes ? extent.GetMinY() : childShape.GetMinY();
					childShape.MoveY(nodeTop - top);
					if (eastProfile == null)
					{
						eastProfile = childShape.GetBorderLine(RotatableNodePlacerBase.ApproachResult.East);
						childShape.MoveX(-childShape.GetMinX());
					}
					else
					{
						// The child moves west until it keeps the horizontal distance to the
						// profile of its left siblings.
						BorderLine spaced = eastProfile.CreateCopy(false, false);
						spaced.Grow(owner.horizontalDistance, owner.horizontalDistance, true);
						childShape.ApproachWest(spaced, owner.horizontalDistance);
						childShape.MergeToEast(eastProfile);
					}
					childShape.UpdateOriginalShape();
				}
				if (TreeLayout.HasCriticalOutEdge(localRoot, graph))
				{
					RootAlignment.CriticalAlignment.PerformAlignment(rootShape, createdChildren, owner.horizontalDistance);
				}
				else
				{
					GetAlignment(owner.rootAlignment).PerformAlignment(rootShape, createdChildren, owner.horizontalDistance);
				}
				rootShape.UpdateOriginalShape();
				RouteChildEdges(localRoot, rootBottom, childrenTop);
				rootShape.MergeWith(createdChildren);
				RouteParentEdge(localRoot, parentConnectorDirection, rootShape);
				return rootShape;
			}

			/// <summary>
			/// Fork: all edges leave the root at its port and bend onto a bus between root and
			/// children; ForkAtRoot puts the bus right below the root; Polyline bends once above
			/// each child; Straight runs straight from the root's port to the child.
			/// </summary>
			private void RouteChildEdges(Node localRoot, double rootBottom, double childrenTop)
			{
				double busY;
				if (owner.routingStyle == RoutingStyle.ForkAtRoot)
				{
					busY = rootBottom + Math.Min(owner.minimumFirstSegmentLength, owner.verticalDistance);
				}
				else if (owner.routingStyle == RoutingStyle.Fork)
				{
					busY = Math.Max(rootBottom + Math.Min(owner.minimumFirstSegmentLength, owner.verticalDistance * 0.5), childrenTop - Math.Max(owner.minimumLastSegmentLength, owner.verticalDistance * 0.5));
				}
				else
				{
					busY = childrenTop - Math.Min(owner.minimumLastSegmentLength, owner.verticalDistance);
				}
				// The channel levels: the children right of the root's port in edge order, those
				// left of it in reverse order, each side counted from the outermost child.
				Dictionary<Edge, int> levels = new Dictionary<Edge, int>();
				double channel = owner.routingStyle == RoutingStyle.Fork ? owner.minimumChannelSegmentDistance : 0;
				if (channel > 0)
				{
					List<Edge> left = new List<Edge>();
					List<Edge> right = new List<Edge>();
					for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						RotatedSubtreeShape childShape = new RotatedSubtreeShape(modificationMatrix, (TreeLayout.SubtreeShape)subtreeShapeProvider.Get(edge.Target));
						(GetSourcePointAbs(edge).X < childShape.GetConnectorX() ? right : left).Add(edge);
					}
					right.Reverse();
					for (int i = 0; i < right.Count; i++)
					{
						levels[right[i]] = i;
					}
					for (int i = 0; i < left.Count; i++)
					{
						levels[left[i]] = i;
					}
					int count = Math.Max(left.Count, right.Count);
					// The levels are centered on the bus, but never above the root's bottom.
					busY = Math.Max(rootBottom, busY - (count - 1) * channel * 0.5);
				}
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					RotatedSubtreeShape childShape = new RotatedSubtreeShape(modificationMatrix, (TreeLayout.SubtreeShape)subtreeShapeProvider.Get(edge.Target));
					RoutingBoundCollection.EdgeRoutingBounds router = CreateChildEdgeRouter(edge, childShape);
					if (owner.routingStyle != RoutingStyle.Straight)
					{
						int level;
						double y = levels.TryGetValue(edge, out level) ? busY + level * channel : busY;
						router.AddBound(new RoutingBoundCollection.RoutingBound(new YPoint(0, y)));
						router.AddMinYTarget(1);
						if (owner.routingStyle != RoutingStyle.Polyline)
						{
							router.AddMinXTarget(0);
						}
					}
					router.FinishEdgeRouting();
				}
			}

			/// <summary>
			/// The parent edge enters the subtree on the side the connector direction names.
			/// </summary>
			private void RouteParentEdge(Node node, ParentConnectorDirection direction, RotatedSubtreeShape shape)
			{
				if (node.FirstInEdge == null)
				{
					return;
				}
				RoutingBoundCollection.SubtreeRoutingBounds router = CreateTargetRouter(node, shape);
				switch (direction)
				{
					case ParentConnectorDirection.East:
						router.AddMaxXTarget(1);
						break;
					case ParentConnectorDirection.South:
						router.AddMaxYTarget(1);
						break;
					case ParentConnectorDirection.West:
						router.AddMinXTarget(1);
						break;
					case ParentConnectorDirection.North:
						router.AddMinYTarget(1);
						break;
				}
				shape.UpdateConnectorShape();
			}

			private static RotatableNodePlacerBase.RootAlignment GetAlignment(global::zaldaNia.Layout.Tree.RootAlignment alignment)
			{
				switch (alignment)
				{
					case global::zaldaNia.Layout.Tree.RootAlignment.LeadingOffset:
						return RotatableNodePlacerBase.RootAlignment.LeadingOffset;
					case global::zaldaNia.Layout.Tree.RootAlignment.Leading:
					case global::zaldaNia.Layout.Tree.RootAlignment.LeadingOnBus:
						return RotatableNodePlacerBase.RootAlignment.Leading;
					case global::zaldaNia.Layout.Tree.RootAlignment.Median:
						return RotatableNodePlacerBase.RootAlignment.Median;
					case global::zaldaNia.Layout.Tree.RootAlignment.Trailing:
					case global::zaldaNia.Layout.Tree.RootAlignment.TrailingOnBus:
						return RotatableNodePlacerBase.RootAlignment.Trailing;
					case global::zaldaNia.Layout.Tree.RootAlignment.TrailingOffset:
						return RotatableNodePlacerBase.RootAlignment.TrailingOffset;
					default:
						return RotatableNodePlacerBase.RootAlignment.Center;
				}
			}
		}
	}
}
