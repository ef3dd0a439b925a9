namespace zaldaNia.Layout.Tree
{
	using System;
	using System.Collections;

	using Edge = zaldaNia.Algorithms.Edge;
	using EdgeList = zaldaNia.Algorithms.EdgeList;
	using IDataMap = zaldaNia.Algorithms.IDataMap;
	using IDataProvider = zaldaNia.Algorithms.IDataProvider;
	using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;
	using Node = zaldaNia.Algorithms.Node;
	using YList = zaldaNia.Algorithms.YList;
	using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
	using DataProviderAdapter = zaldaNia.Algorithms.Util.DataProviderAdapter;
	using BorderLine = zaldaNia.Algorithms.Geometry.BorderLine;
	using IComparer = System.Collections.Generic.IComparer<object>;
    using System.Collections.Generic;

    /// <summary>
	/// A node placing strategy for left and right children that can generate
	/// balloon like layouts.
	/// </summary>
	/// <remarks> The <see cref="RotatableNodePlacerBase.Matrix"/> given in the constructor allows to
	/// apply rotations to the subtrees that are created by this <see cref="IDelegatingNodePlacer"/>.
	/// <p>
	/// All derived node placers that do not use special <see cref="RotatableNodePlacerBase.Matrix"/> will place
	/// the subtree with its root to the left of the children. Thus, this matrix must be given as a parameter
	/// to the constructor. Additionally, the respective <see cref="RotatableNodePlacerBase"/> of the respective
	/// parent node placer has to adapt the matrix with which this <see cref="IDelegatingNodePlacer"/>
	/// is constructed using <see cref="RotatableNodePlacerBase.ToRight(RotatableNodePlacerBase.Matrix)"/> or
	/// <see cref="RotatableNodePlacerBase.ToLeft(RotatableNodePlacerBase.Matrix)"/>.
	/// </p>
	/// </remarks>
	public class LeftRightNodePlacer : RotatableNodePlacerBase
	{
		/// <summary>
		/// The default property key to mark the users preferred orientation. </summary>
		public static readonly zaldaNia.Algorithms.NodeDpKey<bool> LeftRightDpKey = new zaldaNia.Algorithms.NodeDpKey<bool>(typeof(LeftRightNodePlacer),"LeftRightDpKey");
        double minFirstSegmentLength = 0;
        double minLastSegmentLength = 0;
        private bool placeLastOnBottom = true;
        private double horizontalDistance = 20;
        private double verticalDistance = 20;
        private int branchCount = 1;
        private bool placeAllToTheRight = false;
        private HashSet branchRoots;

        /// <summary>
        /// Creates a ready-to-use <c>LeftRightNodePlacer</c>
        /// instance.
        /// </summary>
        public LeftRightNodePlacer() : this(RotatableNodePlacerBase.Matrix.Default) { }

        /// <summary>
        /// Creates a <c>LeftRightNodePlacer</c> instance that uses
        /// the specified matrix to transform the tree.
        /// </summary>
        /// <param name="modificationMatrix"> matrix to transform the tree </param>
        /// <seealso cref="IDelegatingNodePlacer.Decorator"/>
        public LeftRightNodePlacer(RotatableNodePlacerBase.Matrix modificationMatrix) : base(modificationMatrix) { }

		/// <summary>
		/// Gets or sets the horizontal distance between the mid point of the line
		/// in and out of edge of the root to the parent node.
		/// </summary>
		public virtual double HorizontalDistance
		{
			get
			{
				return horizontalDistance;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				horizontalDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical distance between the mid point of the line
		/// in and out of edge of the root to the parent node.
		/// </summary>
		public virtual double VerticalDistance
		{
			get
			{
				return verticalDistance;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				verticalDistance = value;
			}
		}

		/// <summary>
		/// Sets a generic spacing for all properties in horizontal and vertical directions that affect the spacing between edges and nodes. </summary>
		/// <seealso cref="RotatableNodePlacerBase.Spacing" />
		/// <seealso cref="EdgeRouterBase.MinimumFirstSegmentLength" />
		/// <seealso cref="EdgeRouterBase.MinimumLastSegmentLength" />
		/// <seealso cref="HorizontalDistance" />
		/// <seealso cref="VerticalDistance" />
		public override double Spacing
		{
			set
			{
				base.Spacing = value;
				HorizontalDistance = value;
				VerticalDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of branches into which the children of a root are distributed.
		/// </summary>
		/// <remarks>
		/// The value must not be smaller than 1.
		/// </remarks>
		public virtual int BranchCount
		{
			get
			{
				return branchCount;
			}
			set
			{
				if (value < 1)
				{
					throw new System.ArgumentException("Branch count must not be smaller than 1.");
				}
				branchCount = value;
			}
		}

		/// <summary>
		/// Sets the average length of the first straight line segment of all outgoing edges of the root. If this is
		/// smaller than the vertical distance it's ignored.
		/// </summary>
		internal virtual void SetMinFirstSegmentLength(double minFirstSegmentLength)
		{
			this.minFirstSegmentLength = minFirstSegmentLength;
		}

		/// <summary>
		/// Sets the minimum length of the last straight line segment of all outgoing edges of the root in the placement process.
		/// </summary>
		internal virtual void SetMinLastSegmentLength(double minLastSegmentLength)
		{
			this.minLastSegmentLength = minLastSegmentLength;
		}

		/// <summary>
		/// Determines the <see cref="ParentConnectorDirection">direction</see> of the parent connector of all
		/// children of the given local root node, i.e.
		/// determine whether an edge from the parent to a child should route at the
		/// bottom, at left, or at the right side of the nodes.
		/// </summary>
		/// <remarks>
		/// The <see cref="TreeLayout">layout</see> framework will call this method for every
		/// node in the layout tree, i.e. children, grand children, etc. of the
		/// root node, as well as for already placed children if the strategy is
		/// <em>delegating</em> <see cref="IsDelegating"/>. Therefore this method can and
		/// also should determine the parent connector direction of every node for
		/// which a previously registered <see cref="zaldaNia.Algorithms.Comparer">comparator</see> defines
		/// the child order (see <see cref="CreateComparer()"/>). This method may
		/// ignore any other node and any modifications to them will have no effect
		/// in the layout result. In particular, modifying unrelated nodes will <em>have
		/// an undefined effect</em> and may lead to inconsistencies in the layout
		/// results.
		/// </remarks>
		/// <param name="localRoot">the parent of the subtrees for which the children
		/// connectors should be determined</param>
		/// <param name="connectorMap">a map where the parent connector direction of
		/// child(ren) of the given local root are stored and retrieved by
		/// calling <c>connectorMap.setInt(child, ParentConnectorDirection.XXX)</c>
		/// in this implementation.</param>
		/// <seealso cref="RotatableNodePlacerBase.DetermineChildConnector(Node)"/>
		/// <seealso cref="HandlesConnectorDecoration"/>
		/// <seealso cref="IDelegatingNodePlacer.Decorator"/>
		/// <seealso cref="DefaultNodePlacer"/>
		/// <seealso cref="ParentConnectorDirection"/>
		/// <seealso cref="zaldaNia.Algorithms.Comparer"/>
		public override void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			graph = (LayoutGraph) localRoot.Graph;
			try
			{
				// The last out-edge has index OutDegree - 1; with no children this is -1, so no
				// child ever matches it.
				int childsize = localRoot.OutDegree - 1;
				int childIndex = 0;
				// Sides alternate starting on the right unless everything goes right, in which
				// case right stays false after every toggle.
				bool right = !placeAllToTheRight;
				IDataProvider rightLeftInfo = graph.GetDataProvider(LeftRightNodePlacer.LeftRightDpKey);
				for (Edge edg = localRoot.FirstOutEdge;edg != null; edg = edg.NextOutEdge)
				{
					Node child = edg.Target;
					/* gather user information */
					if (rightLeftInfo != null && !placeAllToTheRight)
					{
						// A data provider under LeftRightDpKey overrides the alternation per
						// child, but only while children are not all forced right.
						right = rightLeftInfo.GetBool(child);
					}
					/* set the parent connector*/
					ParentConnectorDirection connector;
					// The bottom slot wins over the left/right choice, so the last child never
					// gets East or West while this flag is set.
					if (placeLastOnBottom && childIndex == childsize)
					{
						connector = ParentConnectorDirection.North;
					}
					else if (right)
					{
						connector = ParentConnectorDirection.East;
					}
					else
					{
						connector = ParentConnectorDirection.West;
					}
					// Toggling after the user value was read means a child without its own entry
					// still takes the opposite side of its predecessor.
					right = (!placeAllToTheRight) && (!right);
					// Directions are computed in the unrotated frame and translated through the
					// matrix before storing.
					connectorMap.SetInt(child, TranslateDirectionToReal(connector));
					childIndex++;
				}
			}
			finally
			{
				// The graph field is cleared even when the loop throws, so no stale graph
				// reference outlives the call.
				graph = null;
			}
		}

		/// <summary>
		/// Determines the direction to which the given child node should be placed
		/// relatively to its parent(viz. the local root node - which must be the
		/// parent of the given node), i.e. to which the edge from the parent to the
		/// child should route.
		/// </summary>
		/// <remarks>
		/// No matter which parent connector is returned this class can handle the
		/// connection to the specified child correctly concerning port assignment
		/// and edge decoration, i.e. the <see cref="RotatableNodePlacerBase"/> or the decorator
		/// of the user, i.e. the delegating and calling parent of this object, should
		/// be able to deal with the returned parent connector direction correctly.
		/// </remarks>
		/// <param name="child">the node for which to determine the connector direction</param>
		/// <returns> the direction of the parent connector of the edge to the specified child </returns>
		/// <seealso cref="DetermineChildConnectors(Node, IDataMap)"/>
		/// <seealso cref="HandlesConnectorDecoration"/>
		/// <seealso cref="RotatableNodePlacerBase.PortConstraint"/>
		/// <seealso cref="ParentConnectorDirection"/>
		protected override ParentConnectorDirection DetermineChildConnector(Node child)
		{
			// Connectors are only set in bulk by DetermineChildConnectors, so the per-child hook
			// must never be reached.
			throw new System.InvalidOperationException("Should not be called");
		}

		/// <summary>
		/// Computes the bounding box of the subtree starting at the <see cref="Node">node</see>
		/// given as first argument and sets the location of the node.
		/// </summary>
		protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			// Branch roots, which are marked by CreateProcessor, are laid out by a separate
			// routine that stacks their branch nodes.
			if (branchRoots != null && branchRoots.Contains(localRoot))
			{
				return PlaceBranches(localRoot, parentConnectorDirection);
			}
			RotatedSubtreeShape result = GetNodeShape(localRoot);
			RotatedSubtreeShape childrenShape = GetNodeShape(localRoot);
			// A leaf still gets its incoming port adapted before its own shape is returned.
			if (localRoot.OutDegree == 0)
			{
				AdaptPortConstraint(localRoot, parentConnectorDirection, result);
				return result;
			}
			// True for children of a branch root; their first child on each side is pulled closer,
			// as set below.
			bool placeLast = localRoot.InDegree > 0 && branchRoots != null && branchRoots.Contains(localRoot.FirstInEdge.Source);
			Edge outEdge = localRoot.FirstOutEdge;
			if (outEdge == null)
			{
				return result;
			}
			IDataProvider rotationInfo = graph.GetDataProvider(LeftRightNodePlacer.LeftRightDpKey);
			// Despite its name this tracks the largest connector Y among children; it becomes the
			// bottom of the added bounds.
			double mostRightPoint = System.Double.NegativeInfinity;
			double mostUpperPoint = System.Double.PositiveInfinity;
			double minX = System.Double.PositiveInfinity;
			double maxX = System.Double.NegativeInfinity;
			// init variables corridors
			for (Edge edge = outEdge;edge != null;edge = edge.NextOutEdge)
			{
				YPoint ys = GetSourcePointAbs(edge);
				if (mostUpperPoint > ys.Y)
				{
					mostUpperPoint = ys.Y;
				}
				if (minX > ys.X)
				{
					minX = ys.X;
				}
				if (maxX < ys.X)
				{
					maxX = ys.X;
				}
			}
			// Only the part of the minimum first segment beyond verticalDistance adds extra room,
			// e.g. 30 and 20 give 10; otherwise 0.
			double spaceBetweenMiddlePoints = (minFirstSegmentLength > verticalDistance)?minFirstSegmentLength - verticalDistance:0.0;
			// West and east corridors start at the root's bottom edge and grow downward as
			// children are merged into them.
			BorderLine westCorridor = new BorderLine(System.Double.MinValue, System.Double.MaxValue, childrenShape.GetMaxY() + spaceBetweenMiddlePoints);
			BorderLine eastCorridor = new BorderLine(System.Double.MinValue, System.Double.MaxValue, childrenShape.GetMaxY() + spaceBetweenMiddlePoints);
			BorderLine northCorridor = new BorderLine(System.Double.MinValue, System.Double.MaxValue, minX);
			BorderLine southCorridor = new BorderLine(System.Double.MinValue, System.Double.MaxValue, maxX);
			int countEast = 0;
			int countWest = 0;
			bool right = true;
			int lastIndex = localRoot.OutDegree - 1;
			int index = 0;
			IEdgeCursor childList = localRoot.GetOutEdgeCursor(null);
			while (childList.Ok)
			{
				Edge edg = childList.Edge;
				Node child = edg.Target;
				/* gather user information */
				if (rotationInfo != null)
				{
					right = rotationInfo.GetBool(child);
				}
				RotatedSubtreeShape childShape = GetSubtreeShape(child);
				double furthestDistance = verticalDistance;
				// The bottom child is centred under the parent's source point, then lifted as far
				// as both side corridors allow.
				if (placeLastOnBottom && index == lastIndex && !placeAllToTheRight)
				{
					/* connect the child at the same horizontal position as its */
					/* parent. */
					double dx = GetSourcePointAbs(edg).X - childShape.GetConnectorX();
					childShape.MoveX(dx);
					if (placeLast && index == 0)
					{
						// Halving the gap, e.g. 20 becomes 9.5, matches the half distance
						// PlaceBranches puts between a branch root and its branch nodes.
						furthestDistance = furthestDistance * 0.5 - 0.5;
					}
					/* if there is enough vertical place between the childShape */
					/* and the corridor, move it up */
					BorderLine southCorridorGrown = eastCorridor.CreateCopy(false,false);
					southCorridorGrown.Grow(horizontalDistance, horizontalDistance, true);
					BorderLine northCorridorGrown = westCorridor.CreateCopy(false,false);
					northCorridorGrown.Grow(horizontalDistance, horizontalDistance, true);
					
					double westSpace = childShape.GetDistance(0, northCorridorGrown);
					double eastSpace = childShape.GetDistance(0, southCorridorGrown);
					// The smaller of the two free distances decides the lift, so the bottom child
					// never overlaps either side column.
					double minSpace = System.Math.Min(westSpace, eastSpace) - furthestDistance;
					childShape.MoveNorth(minSpace);
					RoutingBoundCollection.EdgeRoutingBounds childRouter = CreateChildEdgeRouter(edg,childShape);
					childShape.UpdateConnectorShape();
					childRouter.AppendTargetPointsToEdge();
				}
				else if (right && !placeAllToTheRight)
				{
					double firstHorizontalSegmentLength = System.Math.Max(horizontalDistance, minLastSegmentLength);
					// The horizontal gap is never shorter than minLastSegmentLength, e.g. distance
					// 20 and minimum 35 give 35.
					childShape.ApproachEast(northCorridor, firstHorizontalSegmentLength);
					RoutingBoundCollection.EdgeRoutingBounds childRouter = CreateChildEdgeRouter(edg,childShape);
					childRouter.AddMaxXTarget(0);
					if (placeLast && countEast == 0)
					{
						furthestDistance = furthestDistance * 0.5 - 0.5;
					}
					childShape.UpdateConnectorShape();
					BorderLine southCorridorGrown = westCorridor.CreateCopy(false,false);
					southCorridorGrown.Grow(horizontalDistance, horizontalDistance, true);
					childShape.ApproachNorth(southCorridorGrown, furthestDistance);
					childRouter.AppendTargetPointsToEdge();
					// A right child is merged into the west corridor, which the next right child
					// approaches from below, so right children stack.
					childShape.MergeToSouth(westCorridor);
					// The side flips only when no provider is set; a provider value read at the
					// top of the loop replaces it.
					right = !right;
					countEast++;
				}
				else
				{
					double firstHorizontalSegmentLength = System.Math.Max(horizontalDistance, minLastSegmentLength);
					childShape.ApproachWest(southCorridor, firstHorizontalSegmentLength);
					RoutingBoundCollection.EdgeRoutingBounds childRouter = CreateChildEdgeRouter(edg,childShape);
					childRouter.AddMinXTarget(0);
					if (placeLast && countWest == 0)
					{
						furthestDistance = furthestDistance * 0.5 - 0.5;
					}
					childShape.UpdateConnectorShape();
					BorderLine northCorridorGrown = eastCorridor.CreateCopy(false,false);
					northCorridorGrown.Grow(horizontalDistance, horizontalDistance, true);
					childShape.ApproachNorth(northCorridorGrown , furthestDistance);
					childRouter.AppendTargetPointsToEdge();
					// Left children stack against the east corridor, which mirrors the right-hand
					// branch.
					childShape.MergeToSouth(eastCorridor);
					right = !right;
					countWest++;
				}
				mostRightPoint = System.Math.Max(mostRightPoint, childShape.GetConnectorY());
				result.MergeWith(childShape);
				index++;
				childList.Next();
			}
			// The source points' extent is added so the shape covers the root's outgoing
			// connectors even if children are narrow.
			result.AddBoundsToShape(minX, mostUpperPoint, maxX - minX, mostRightPoint - mostUpperPoint);
			/* adapt port constraints of the local root */
			AdaptPortConstraint(localRoot, parentConnectorDirection, result);
			return result;
		}

		private RotatedSubtreeShape PlaceBranches(Node node, ParentConnectorDirection direction)
		{
			RotatedSubtreeShape rootShape = GetNodeShape(node);
			// The root moves up by its own height plus half the vertical distance, so the branch
			// nodes sit just below it.
			rootShape.MoveY(-rootShape.GetMaxY() - verticalDistance * 0.5 - 0.5);
			BorderLine border = new BorderLine(System.Double.MinValue, System.Double.MaxValue, 0);
			BorderLine corridor = new BorderLine(System.Double.MinValue, System.Double.MaxValue, 0);
			IEdgeCursor childList = node.GetOutEdgeCursor(null);
			while (childList.Ok)
			{
				RotatedSubtreeShape childSubtreeShape = GetSubtreeShape(childList.Edge.Target);
				childSubtreeShape.ApproachNorth(corridor);
				// Each branch is kept from extending above its own connector level along the left
				// side.
				childSubtreeShape.GetBorderLine(3).SetMinValue(0.0, childSubtreeShape.GetConnectorY(), childSubtreeShape.GetConnectorX());
				BorderLine borderGrown = border.CreateCopy(false,false);
				borderGrown.Grow(spacing, spacing, true);
				childSubtreeShape.ApproachWest(borderGrown, spacing);
				// The border records each placed branch's right edge so the next one is put to its
				// right with the spacing between them.
				border.SetMaxValue(0.0, childSubtreeShape.GetConnectorY(), childSubtreeShape.GetConnectorX());
				childSubtreeShape.MergeToEast(border);
				childSubtreeShape.UpdateOriginalShape();
				childList.Next();
			}
			// The root is centred over all branches after they are placed, so alignment needs the
			// final branch positions.
			RootAlignment.CenterOverChildren.DoAlign(rootShape, createdChildren, spacing);
			rootShape.UpdateOriginalShape();
			corridor.SetValue(System.Double.MinValue, System.Double.MaxValue, 0.0);
			RoutingBoundCollection.RoutingBound allChildrenPointOfView = new RoutingBoundCollection.RoutingBound(new YPoint(0.0, corridor.MaxValue));
			IEdgeCursor childEdges = node.GetOutEdgeCursor(null);
			while (childEdges.Ok)
			{
				Edge childEdge = childEdges.Edge;
				RotatedSubtreeShape childSubtreeShape = GetSubtreeShape(childEdge.Target);
				RoutingBoundCollection.EdgeRoutingBounds edgeRouter = CreateChildEdgeRouter(childEdge,childSubtreeShape);
				edgeRouter.AddBound(allChildrenPointOfView);
				// Each edge first runs down to the shared level at corridor.MaxValue and then
				// across to its branch.
				edgeRouter.AddMinYTarget(1);
				edgeRouter.AddMinXTarget(0);
				edgeRouter.FinishEdgeRouting();
				childEdges.Next();
			}
			rootShape.MergeWith(createdChildren);
			AdaptPortConstraint(node, direction, rootShape);
			return rootShape;
		}
		
		private void AdaptPortConstraint(Node node, ParentConnectorDirection direction, RotatedSubtreeShape shape)
		{
			// A root has no incoming edge, so there is no port to adapt.
			if (node.FirstInEdge == null)
			{
				return;
			}
			PortConstraint constraint = GetPortConstraint(node);
			RoutingBoundCollection.SubtreeRoutingBounds targetRouter = CreateTargetRouter(node,shape);
			// For each incoming direction, extra routing targets make the edge reach the requested
			// port side when it differs from the natural one.
			switch (direction)
			{
				case ParentConnectorDirection.North :
				{
					switch (constraint.Side)
					{
						case PortSide.North :
							break;
						case PortSide.West :
							targetRouter.AddMinXTargetExpanded(0, true);
							break;
						case PortSide.South :
							targetRouter.AddMaxYTargetExpanded(0, true);
							targetRouter.AddMaxXTargetExpanded(0, true);
							break;
						case PortSide.East :
							targetRouter.AddMaxXTargetExpanded(0, true);
							break;
					}
					break;
				}
				case ParentConnectorDirection.East :
				{
					switch (constraint.Side)
					{
						case PortSide.East :
							break;
						case PortSide.West :
							targetRouter.AddMinXTargetExpanded(0, true);
							targetRouter.AddMinYTargetExpanded(1, true);
							break;
						case PortSide.North :
							targetRouter.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.South :
							targetRouter.AddMaxYTargetExpanded(0, true);
							break;
					}
					break;
				}
				case ParentConnectorDirection.South :
				{
					switch (constraint.Side)
					{
						case PortSide.West :
							targetRouter.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.North :
							targetRouter.AddMinYTargetExpanded(0, true);
							targetRouter.AddMinXTargetExpanded(1, true);
							break;
						case PortSide.South :
							targetRouter.AddMaxYTargetExpanded(0, true);
							targetRouter.AddMaxXTargetExpanded(1, true);
							break;
						case PortSide.East :
						// An unknown side under a South connector is handled like East.
						default :
							targetRouter.AddMaxXTargetExpanded(1, true);
							break;
					}
					break;
				}
				case ParentConnectorDirection.West :
				{
					switch (constraint.Side)
					{
						case PortSide.North :
							targetRouter.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.South :
							targetRouter.AddMaxYTargetExpanded(0, true);
							break;
						case PortSide.East :
							targetRouter.AddMaxXTargetExpanded(0, true);
							targetRouter.AddMinYTargetExpanded(0, true);
							break;
						case PortSide.West :
							break;
					}
					break;
				}
			}
			shape.UpdateConnectorShape();
		}

		/// <summary>
		/// Gets or sets whether the last child of a node should always get its subtree placed at the bottom.
		/// Note that this leads to only or mixed rectangular layouts.
		/// </summary>
		public virtual bool PlaceLastOnBottom
		{
			set
			{
				placeLastOnBottom = value;
			}
			get
			{
				return placeLastOnBottom;
			}
		}

		/// <summary>
		/// Creates and returns a standard comparator that can be used to order the children
		/// of the nodes specified in the comparators <code>compare</code> method, i.e.
		/// the order of the children is consistent with this comparator.
		/// </summary>
		/// <returns> a <see cref="IComparer"/> </returns>
		/// <seealso cref="DefaultNodePlacer.CreateComparer"/>
		public override IComparer CreateComparer()
		{
            return new LeftRightNodePlacer.ChildOrderComparer(this);
		}

		public override IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			// The set is created lazily and is shared by every root this placer lays out.
			if (branchRoots == null)
			{
				branchRoots = new HashSet();
			}
			else if (currentRoot.InDegree > 0 && branchRoots.Contains(currentRoot.FirstInEdge.Source))
			{
				return null;
			}
			// No more branches than children, e.g. BranchCount 3 with 2 children gives 2; one
			// branch means no splitting.
			int numClones = System.Math.Min(BranchCount, currentRoot.OutDegree);
			if (numClones > 1)
			{
				branchRoots.TryAdd(currentRoot);
				return new LeftRightNodePlacer.BranchProcessor(this, graph, currentRoot, numClones, layouter.DefaultOutEdgeComparer);
			}
			return null;
		}

		internal virtual void SetPlaceAllToTheRight(bool placeAllToTheRight)
		{
			this.placeAllToTheRight = placeAllToTheRight;
		}

		internal virtual bool IsPlaceAllToTheRight()
		{
			return placeAllToTheRight;
		}

		/// <summary>
		/// Returns an <see cref="IDataProvider"/> that calculates the LeftRightDpKey depending on the nodePlacerMap.
		/// </summary>
		public static IDataProvider CreateLeftRightDataProvider(IDataProvider nodePlacerMap)
		{
			return new LeftRightDataProvider(nodePlacerMap);
		}
		private sealed class ChildOrderComparer : IComparer<object>
		{
            private readonly LeftRightNodePlacer placer;

            public ChildOrderComparer(LeftRightNodePlacer placer)
			{
				this.placer = placer;
			}

			public int Compare(object edge1, object edge2)
			{
				Node child1 = ((Edge) edge1).Target;
				Node child2 = ((Edge) edge2).Target;
				LayoutGraph graph = (LayoutGraph) child1.Graph;
				// The vector from the first child to the second, after the rotation matrix,
				// decides the order by its Y component.
				zaldaNia.Algorithms.Geometry.YPoint direction = new zaldaNia.Algorithms.Geometry.YPoint(graph.GetCenterX(child2) - graph.GetCenterX(child1), graph.GetCenterY(child2) - graph.GetCenterY(child1));
				direction = RotatableNodePlacerBase.TranslatePoint(placer.matrix, direction);
				if (direction.Y == 0.0)
				{
					return 0;
				}
				if (direction.Y > 0.0)
				{
					// A second child lower in the rotated frame sorts the first child before it;
					// equal Y counts as equal.
					return - 1;
				}
				return 1;
			}
		}

		private sealed class LeftRightDataProvider : DataProviderAdapter
		{
			private IDataProvider nodePlacerMap;

			public LeftRightDataProvider(IDataProvider nodePlacerMap)
			{
				this.nodePlacerMap = nodePlacerMap;
			}

			public override bool GetBool(object dataHolder)
			{
				Node node = (Node) dataHolder;
				// Assumes the node has an incoming edge; it throws for a root.
				Node parent = node.FirstInEdge.Source;
				LayoutGraph graph = (LayoutGraph) node.Graph;
				INodeLayout childLayout = graph.GetNodeLayout(node);
				INodeLayout parentLayout = graph.GetNodeLayout(parent);
				zaldaNia.Algorithms.Geometry.YPoint direction = new zaldaNia.Algorithms.Geometry.YPoint(parentLayout.X - childLayout.X, parentLayout.Y - childLayout.Y);
				object obj = nodePlacerMap.Get(parent);
				if (obj is RotatableNodePlacerBase)
				{
					direction = RotatableNodePlacerBase.TranslatePoint(((RotatableNodePlacerBase) obj).ModificationMatrix,direction);
					// The child counts as right when, in the parent placer's rotated frame, the
					// parent lies at a larger X.
					return direction.X > 0;
				}
				return false;
			}
		}

		private class BranchProcessor : IProcessor
		{
			private readonly LayoutGraph graph;

			private readonly Node root;

			private readonly int branchCount;

			private readonly IComparer defaultComparer;
            private readonly LeftRightNodePlacer placer;

            internal BranchProcessor(LeftRightNodePlacer placer, LayoutGraph graph, Node root, int branchCount, IComparer defaultComparer)
			{
				this.placer = placer;
				this.graph = graph;
				this.root = root;
				this.branchCount = branchCount;
				this.defaultComparer = defaultComparer;
			}

			public virtual void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider)
			{
				int[] children = new int[branchCount];
				int next = 0;
				for (int i = 0; i < root.OutDegree; i++)
				{
					// Children are dealt round-robin over branches, e.g. 7 children into 3
					// branches give 3, 2 and 2.
					children[next]++;
					next = (next + 1) % branchCount;
				}
				EdgeList childEdges = new EdgeList(root.GetOutEdgeCursor(null));
				// A per-root comparer takes precedence over the layout default, so branches keep
				// the sibling order the root would use.
				IComparer cmp = childComparatorProvider.Get(root) != null?(IComparer) childComparatorProvider.Get(root):defaultComparer;
				if (cmp != null)
				{
					childEdges.Sort(cmp);
				}
				IEdgeCursor child = childEdges.Edges();
				for (int i = 0; i < branchCount; i++)
				{
					Node clone = graph.CreateNode();
					// Branch nodes are 1 by 1 so they barely affect spacing, and they are removed
					// again in PostProcess.
					graph.SetSize(clone, 1.0, 1.0);
					graph.CreateEdge(root, clone);
					for (int j = 0; j < children[i]; j++)
					{
						Edge edge = child.Edge;
						graph.ChangeEdge(edge, clone, edge.Target);
						// Each branch node inherits the root's placer, port assignment and
						// comparer so its children are laid out as the root's would be.
						nodePlacerDataProvider.Set(clone, nodePlacerDataProvider.Get(root));
						portAssignmentDataProvider.Set(clone, portAssignmentDataProvider.Get(root));
						childComparatorProvider.Set(clone, childComparatorProvider.Get(root));
						child.Next();
					}
				}
			}

			public virtual void PostProcess()
			{
				// The root is dropped from the shared set once its branches are resolved.
				placer.branchRoots.Remove(root);
				if (placer.branchRoots.IsFixedSize())
				{
					placer.branchRoots = null;
				}
				// Edges are copied into a list first because reattaching and removing nodes
				// changes the live adjacency during iteration.
				IEdgeCursor children = (new EdgeList(root.GetOutEdgeCursor(null))).Edges();
				while (children.Ok)
				{
					Edge childEdge = children.Edge;
					Node child = childEdge.Target;
					YList parentBends = graph.GetPathList(childEdge);
					IEdgeCursor grandChildren = (new EdgeList(child.GetOutEdgeCursor(null))).Edges();
					while (grandChildren.Ok)
					{
						Edge grandChildEdge = grandChildren.Edge;
						YList bends = new YList(parentBends);
						YList grandChildBends = graph.GetPathList(grandChildEdge);
						// The grandchild path's first point is the branch node itself and is
						// dropped before joining it to the root-to-branch bends.
						grandChildBends.Pop();
						bends.Splice(grandChildBends);
						// Grandchildren are reattached to the root with the combined bend path, so
						// removing the branch node keeps the routing.
						graph.ChangeEdge(grandChildEdge,root, grandChildEdge.Target);
						graph.SetPath(grandChildEdge, bends);
						grandChildren.Next();
					}
					graph.RemoveNode(child);
					children.Next();
				}
			}
		}
	}
}
