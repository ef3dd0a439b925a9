/// <summary> Places the labels of the incoming edges of a node and adds
///           node label and node halo extents to a subtree shape.
/// </summary>
class ParentEdgeLabelPlacer
{
	/// <summary> Applies label preferred placement to the labels of the first incoming edge
	/// of the node.
	/// </summary>
	internal virtual void  PlaceEdgeLabels(zaldaNia.Layout.Tree.TreeLayout.SubtreeShape shape, sbyte side, double minDist, double avoidOverlapOffset, zaldaNia.Layout.EdgeLabelOrientationSupport supportHelper, zaldaNia.Algorithms.IDataProvider labelLayoutData, zaldaNia.Algorithms.IEdgeMap edgeReversalMap)
	{
		zaldaNia.Algorithms.Edge edge = node.FirstInEdge;
		
		// With no incoming edge there is no edge whose labels could be placed, so the node is left
		// unchanged.
		if (edge == null)
		{
			return ;
		}
		
		if (labelLayoutData == null)
		{
			return ;
		}
		
		zaldaNia.Layout.LabelLayoutData[] lld = (zaldaNia.Layout.LabelLayoutData[]) labelLayoutData.Get(edge);
		if (lld == null)
		{
			return ;
		}
		
		if (lld.Length == 0)
		{
			return ;
		}
		
		// A single label of zero width takes no space, so nothing is placed and the shape is not
		// extended.
		if (lld.Length == 1 && lld[0].Width == 0)
		{
			return ;
		}
		
		// A negative side means "derive from the port constraint": West gives 3, East 1, South 2,
		// and anything else, including no constraint, gives 0.
		if (side < 0)
		{
			zaldaNia.Layout.PortConstraint pc = zaldaNia.Layout.PortConstraint.GetTPC(graph, edge);
			if (pc == null)
			{
				// With no port constraint, a default Any constraint is used instead. It matches
				// none of the West, East or South checks below, so the side becomes 0.
				pc = zaldaNia.Layout.PortConstraint.Create(zaldaNia.Layout.PortSide.Any, false);
			}
			
			if (pc.Side == zaldaNia.Layout.PortSide.West)
				side = 3;
			else if (pc.Side == zaldaNia.Layout.PortSide.East)
				side = 1;
			else if (pc.Side == zaldaNia.Layout.PortSide.South)
				side = 2;
			else
				side = 0;
		}
		// The connector point is where the incoming edge meets the subtree shape. px and py keep
		// this start point for the line segment added at the end, while x and y move outward as
		// labels are stacked.
		double x = shape.ConnectorX;
		double y = shape.ConnectorY;
		
		double px = x, py = y;
		
		zaldaNia.Layout.INodeLayout parentLayout = graph.GetNodeLayout(node);
		
		// The direction depends both on the side and on whether the edge is reversed.
		// getLabelCandidate uses it to interpret side-relative preferences.
		zaldaNia.Layout.Direction sideDirection = getDirection(edge, side, edgeReversalMap);
		
		zaldaNia.Algorithms.YList edges = new zaldaNia.Algorithms.YList();
		
		// Each label is preprocessed for the edge direction. Only labels whose bounds have
		// positive width and height are kept for placement; the others keep whatever location they
		// had.
		for (int j = 0; j < lld.Length; j++)
		{
			zaldaNia.Layout.LabelLayoutData label = lld[j];
			supportHelper.PreProcessLabel(graph, label, sideDirection);
			if (label.Bounds.Width > 0 && label.Bounds.Height > 0)
				edges.Add(new LabelSortKey(label, j, edgeReversalMap.GetBool(edge)));
		}
		// The sort orders labels by their placement along the edge, as defined in
		// LabelSortKey.CompareTo.
		edges.Sort();
		IToggleable eo = edges.GetForwardIterator();
		while (eo.IsEnabled())
		{
			zaldaNia.Layout.LabelLayoutData label = ((LabelSortKey) eo.GetValue()).LabelData;
			// avoidOverlap is read from the iterator's state and decides whether the label box is
			// also added shifted by minDist.
			bool avoidOverlap = !eo.IsEnabled();
			double labelWidth = label.Width;
			double labelHeight = label.Height;
			// A negative distance to the edge is clamped to zero, so a label is never pulled
			// across the edge line.
			double distToTarget = System.Math.Max(0, label.PreferredPlacementDescriptor.DistanceToEdge);
			
			// calculate the preferred placement candidate of the label
			// to be used to resolve conflicts
			int preferredCandidate = getLabelCandidate(label, sideDirection);
			double labelX, labelY;
			switch (side)
			{
				
				case 0:  {
					// label above the parent
					labelY = shape.MinY - labelHeight - minDist;
					// default min x
					if (preferredCandidate == 3)
						labelX = x - labelWidth - distToTarget;
					else if (preferredCandidate == 2)
						labelX = x + distToTarget;
					else
						labelX = x - labelWidth * 0.5;
					
					// The edge end is moved past the label, plus the extra avoidOverlapOffset, and
					// marked as a target point. For example, with MinY 100, labelHeight 20,
					// minDist 5 and offset 3, the label top is at 75 and y becomes 72.
					y = shape.MinY - labelHeight - minDist - avoidOverlapOffset;
					shape.AddTargetPoint(x, y);
					break;
				}
				
				case 1:  {
					// label right to parent
					labelX = shape.MaxX + minDist;
					if (preferredCandidate == 0)
						labelY = y - labelHeight - distToTarget;
					else if (preferredCandidate == 1)
						labelY = y + distToTarget;
					else
						labelY = y - labelHeight * 0.5;
					
					// On the right side the edge end moves past the shape's right border by the
					// label width, minDist and the offset, while y keeps the connector height.
					x = shape.MaxX + labelWidth + minDist + avoidOverlapOffset;
					shape.AddTargetPoint(x, y);
					break;
				}
				
				case 2:  {
					// label below the parent
					labelY = shape.MaxY + minDist;
					if (preferredCandidate == 2)
						labelX = x + distToTarget;
					else if (preferredCandidate == 3)
						labelX = x - labelWidth - distToTarget;
					else
						labelX = x - labelWidth * 0.5;
					// On the bottom side the edge end moves below the label: MaxY plus the label
					// height, minDist and the offset.
					y = shape.MaxY + labelHeight + minDist + avoidOverlapOffset;
					shape.AddTargetPoint(x, y);
					break;
				}
				
				case 3:  {
					// label left to parent
					labelX = shape.MinX - labelWidth - minDist;
					if (preferredCandidate == 1)
						labelY = y + distToTarget;
					else if (preferredCandidate == 0)
						labelY = y - labelHeight - distToTarget;
					else
						labelY = y - labelHeight * 0.5;
					
					// On the left side the edge end moves to the left of the label: MinX minus the
					// label width, minDist and the offset.
					x = shape.MinX - labelWidth - minDist - avoidOverlapOffset;
					shape.AddTargetPoint(x, y);
					break;
				}
				
				default:  {
					// side is always 0 to 3 at this point: negative values were mapped above, and
					// getDirection already throws for any other value.
					throw new System.InvalidOperationException("Should not reach");
				}
				
			}
			
			// Label locations are stored relative to the parent node layout's X and Y, so the
			// absolute position is converted back.
			label.SetLocation(labelX - parentLayout.X, labelY - parentLayout.Y);
			
			// The label's oriented box is turned back into absolute coordinates before being
			// added. This way the subtree shape covers the label even when the label is rotated.
			zaldaNia.Algorithms.Geometry.YOrientedRectangle rect = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(label.Bounds);
			rect.MoveBy(parentLayout.X, parentLayout.Y);
			shape.AddRotatedRectangle(rect);
			
			// A second copy of the box, shifted by minDist away from the parent, is also added.
			// This reserves a clear gap beyond the label, and the edge end is pushed outward by
			// the same amount.
			if (avoidOverlap)
			{
				// calculate the stretch to avoid overlaps
				double stretchX = 0, stretchY = 0;
				switch (side)
				{
					
					case 0:  {
						stretchY = - minDist;
						break;
					}
					
					case 1:  {
						stretchX = minDist;
						break;
					}
					
					case 2:  {
						stretchY = minDist;
						break;
					}
					
					case 3:  {
						stretchX = - minDist;
						break;
					}
					
				}
				
				rect.MoveBy(stretchX, stretchY);
				shape.AddRotatedRectangle(rect);
				// elongate the edge
				x += stretchX;
				y += stretchY;
			}
		}
		// A single segment from the original connector to the final, possibly shifted, end point,
		// so the shape also covers the edge line through all the labels.
		shape.AddLineSegment(px, py, x, y);
	}
	/// <summary> Applies label preferred placement to the labels of all incoming edges
	/// of the node.
	/// 
	/// </summary>
	/// <param name="addTargetPoint">if set to <c>true</c> the end point of the incoming edge line segment
	/// is additionally marked with a target point.
	/// </param>
	internal virtual void  PlaceIncomingLabels(zaldaNia.Layout.Tree.TreeLayout.SubtreeShape shape, sbyte side, double minDist, zaldaNia.Layout.EdgeLabelOrientationSupport supportHelper, bool addTargetPoint, zaldaNia.Algorithms.IDataProvider labelLayoutData, zaldaNia.Algorithms.IEdgeMap edgeReversalMap)
	{
		// As in PlaceEdgeLabels, this first in-edge decides the port constraint and the reversal
		// flag. Its side and direction are applied to the labels of every incoming edge.
		zaldaNia.Algorithms.Edge edge = node.FirstInEdge;
		if (edge == null)
		{
			return ;
		}
		
		if (labelLayoutData == null)
		{
			return ;
		}
		
		ObjectArrayList lldList = new ObjectArrayList();
		
		// The labels of all incoming edges are collected into one list, and edges without label
		// data are skipped. Label indices passed to LabelSortKey refer to positions in this
		// combined list.
		zaldaNia.Algorithms.IEdgeCursor ieoc = node.GetInEdgeCursor();
		while (ieoc.Ok)
		{
			zaldaNia.Algorithms.Edge inEdge = ieoc.Edge;
			zaldaNia.Layout.LabelLayoutData[] lld = (zaldaNia.Layout.LabelLayoutData[]) labelLayoutData.Get(inEdge);
			if (lld != null)
				lldList.AddAll(ArrayUtilities.AsList(lld));
			ieoc.Next();
		}
		
		if (lldList.IsEmpty())
		{
			return ;
		}
		
		// As with a single edge, one zero-width label is treated as having no labels.
		if (lldList.Count == 1 && ((zaldaNia.Layout.LabelLayoutData) lldList[0]).Width == 0)
		{
			return ;
		}
		
		if (side < 0)
		{
			zaldaNia.Layout.PortConstraint pc = zaldaNia.Layout.PortConstraint.GetTPC(graph, edge);
			if (pc == null)
			{
				pc = zaldaNia.Layout.PortConstraint.Create(zaldaNia.Layout.PortSide.Any, false);
			}
			
			if (pc.Side == zaldaNia.Layout.PortSide.West)
				side = 3;
			else if (pc.Side == zaldaNia.Layout.PortSide.East)
				side = 1;
			else if (pc.Side == zaldaNia.Layout.PortSide.South)
				side = 2;
			else
				side = 0;
		}
		
		double x = shape.ConnectorX;
		double y = shape.ConnectorY;
		double px = x, py = y;
		
		
		zaldaNia.Layout.INodeLayout parentLayout = graph.GetNodeLayout(node);
		
		zaldaNia.Layout.Direction sideDirection = getDirection(edge, side, edgeReversalMap);
		
		zaldaNia.Algorithms.YList edges = new zaldaNia.Algorithms.YList();
		for (int j = 0; j < lldList.Count; ++j)
		{
			zaldaNia.Layout.LabelLayoutData label = (zaldaNia.Layout.LabelLayoutData) lldList[j];
			supportHelper.PreProcessLabel(graph, label, sideDirection);
			if (label.Bounds.Width > 0 && label.Bounds.Height > 0)
				edges.Add(new LabelSortKey(label, j, edgeReversalMap.GetBool(edge)));
		}
		edges.Sort();
		IToggleable eo = edges.GetForwardIterator();
		while (eo.IsEnabled())
		{
			zaldaNia.Layout.LabelLayoutData label = ((LabelSortKey) eo.GetValue()).LabelData;
			bool avoidOverlap = !eo.IsEnabled();
			double labelWidth = label.Width;
			double labelHeight = label.Height;
			double distToTarget = System.Math.Max(0, label.PreferredPlacementDescriptor.DistanceToEdge);
			
			// calculate the preferred placement candidate of the label
			// to be used to resolve conflicts
			int preferredCandidate = getLabelCandidate(label, sideDirection);
			double labelX, labelY;
			switch (side)
			{
				
				case 0:  {
					// label above the parent
					labelY = shape.MinY - labelHeight - minDist;
					// default min x
					if (preferredCandidate == 3)
						labelX = x - labelWidth - distToTarget;
					else if (preferredCandidate == 2)
						labelX = x + distToTarget;
					else
						labelX = x - labelWidth * 0.5;
					
					// Unlike PlaceEdgeLabels, no avoidOverlapOffset is added and no target point
					// is set per label. Only the edge end coordinate moves beyond the label.
					y = shape.MinY - labelHeight - minDist;
					break;
				}
				
				case 1:  {
					// label right to parent
					labelX = shape.MaxX + minDist;
					if (preferredCandidate == 0)
						labelY = y - labelHeight - distToTarget;
					else if (preferredCandidate == 1)
						labelY = y + distToTarget;
					else
						labelY = y - labelHeight * 0.5;
					
					x = shape.MaxX + labelWidth + minDist;
					break;
				}
				
				case 2:  {
					// label below the parent
					labelY = shape.MaxY + minDist;
					if (preferredCandidate == 2)
						labelX = x + distToTarget;
					else if (preferredCandidate == 3)
						labelX = x - labelWidth - distToTarget;
					else
						labelX = x - labelWidth * 0.5;
					y = shape.MaxY + labelHeight + minDist;
					break;
				}
				
				case 3:  {
					// label left to parent
					labelX = shape.MinX - labelWidth - minDist;
					if (preferredCandidate == 1)
						labelY = y + distToTarget;
					else if (preferredCandidate == 0)
						labelY = y - labelHeight - distToTarget;
					else
						labelY = y - labelHeight * 0.5;
					
					x = shape.MinX - labelWidth - minDist;
					break;
				}
				
				default:  {
					throw new System.InvalidOperationException("Should not reach");
				}
				
			}
			
			label.SetLocation(labelX - parentLayout.X, labelY - parentLayout.Y);
			
			zaldaNia.Algorithms.Geometry.YOrientedRectangle box = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(label.Bounds);
			box.MoveBy(parentLayout.X, parentLayout.Y);
			
			shape.AddRotatedRectangle(box);
			
			if (avoidOverlap)
			{
				// calculate the stretch to avoid overlaps
				double boxShiftX = 0, boxShiftY = 0;
				switch (side)
				{
					
					case 0:  {
						boxShiftY = - minDist;
						break;
					}
					
					case 1:  {
						boxShiftX = minDist;
						break;
					}
					
					case 2:  {
						boxShiftY = minDist;
						break;
					}
					
					case 3:  {
						boxShiftX = - minDist;
						break;
					}
					
				}
				
				box.MoveBy(boxShiftX, boxShiftY);
				shape.AddRotatedRectangle(box);
				
				// shift target point and edge end
				x += boxShiftX;
				y += boxShiftY;
			}
		}
		// The target point and the line segment from the connector are added only on request, and
		// only once, at the final end point after all labels.
		if (addTargetPoint)
		{
			shape.AddTargetPoint(x, y);
			shape.AddLineSegment(px, py, x, y);
		}
	}
	// simple classification of direction dependent label placement
	// returns the direction that is used to produce direction dependent
	// label placements
	private zaldaNia.Layout.Direction getDirection(zaldaNia.Algorithms.Edge edge, sbyte side, zaldaNia.Algorithms.IEdgeMap edgeReversalMap)
	{
		// The side names where the label sits relative to the parent, and the direction is the
		// edge flow for that side. For example, side 0 (above) gives Down, or Up if the edge is
		// reversed.
		bool reversed = edgeReversalMap.GetBool(edge);
		switch (side)
		{
			
			case 0:  {
				if (!reversed)
					return zaldaNia.Layout.Direction.Down;
				else
					return zaldaNia.Layout.Direction.Up;
			}
			
			case 1:  {
				if (!reversed)
					return zaldaNia.Layout.Direction.Left;
				else
					return zaldaNia.Layout.Direction.Right;
			}
			
			case 2:  {
				if (!reversed)
					return zaldaNia.Layout.Direction.Up;
				else
					return zaldaNia.Layout.Direction.Down;
			}
			
			case 3:  {
				if (!reversed)
					return zaldaNia.Layout.Direction.Right;
				else
					return zaldaNia.Layout.Direction.Left;
			}
			
			default:  {
				throw new System.InvalidOperationException("Unknown node placer direction " + side);
			}
			
		}
	}
	// simple classification of preferred placement of a label
	// this classification is used to place labels with direction dependent preferred placements
	private int getLabelCandidate(zaldaNia.Layout.LabelLayoutData ll, zaldaNia.Layout.Direction dir)
	{
		zaldaNia.Layout.PreferredPlacementDescriptor candidate = ll.PreferredPlacementDescriptor;
		
		// Labels placed on the edge itself get 4, the value that falls through to centered
		// placement in every switch case.
		if (candidate.IsOnEdge)
		{
			return 4;
		}
		
		bool dirLeftRight = (dir == zaldaNia.Layout.Direction.Left || dir == zaldaNia.Layout.Direction.Right)?true:false;
		bool dirUpDown = (dir == zaldaNia.Layout.Direction.Up || dir == zaldaNia.Layout.Direction.Down)?true:false;
		// The result is an absolute side code: 3 left, 2 right, 0 top, 1 bottom, 4 none. Left and
		// right only arise for vertical directions, and top and bottom only for horizontal ones. A
		// side relative to the edge flow flips with direction; for example, left of an Up edge
		// gives 3 but left of a Down edge gives 2.
		if (candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Up) && candidate.IsLeftOfEdge ||
			(candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Down) && candidate.IsRightOfEdge) ||
			(candidate.IsSideAbsoluteWithLeftInNorth && dirUpDown && candidate.IsLeftOfEdge) ||
			(candidate.IsSideAbsoluteWithRightInNorth && dirUpDown && candidate.IsLeftOfEdge))
		{
			return 3; // must be left
		}
		else if (candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Up) && candidate.IsRightOfEdge ||
			(candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Down) && candidate.IsLeftOfEdge) ||
			(candidate.IsSideAbsoluteWithLeftInNorth && dirUpDown && candidate.IsRightOfEdge) ||
			(candidate.IsSideAbsoluteWithRightInNorth && dirUpDown && candidate.IsRightOfEdge))
		{
			return 2; // must be right
		}
		else if (candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Left) && candidate.IsRightOfEdge ||
			(candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Right) && candidate.IsLeftOfEdge) ||
			(candidate.IsSideAbsoluteWithLeftInNorth && dirLeftRight && candidate.IsLeftOfEdge) ||
			(candidate.IsSideAbsoluteWithRightInNorth && dirLeftRight && candidate.IsRightOfEdge))
		{
			return 0; // must be top
		}
		else if (candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Left) && candidate.IsLeftOfEdge ||
			(candidate.IsSideRelativeToEdgeFlow && (dir == zaldaNia.Layout.Direction.Right) && candidate.IsRightOfEdge) ||
			(candidate.IsSideAbsoluteWithLeftInNorth && dirLeftRight && candidate.IsRightOfEdge) ||
			(candidate.IsSideAbsoluteWithRightInNorth && dirLeftRight && candidate.IsLeftOfEdge))
		{
			return 1; // must be bottom
		}
		else
		{
			return 4; // no preferences
		}
	}
	
	internal virtual void  AddNodeLabelBounds(zaldaNia.Layout.Tree.TreeLayout.SubtreeShape shape, zaldaNia.Algorithms.IDataProvider labelLayoutData)
	{
		zaldaNia.Layout.INodeLayout nodeLayout = graph.GetNodeLayout(node);
		
		if (labelLayoutData != null)
		{
			zaldaNia.Layout.LabelLayoutData[] nodeLabels = (zaldaNia.Layout.LabelLayoutData[]) labelLayoutData.Get(node);
			if (nodeLabels != null)
			{
				// label bounds are relative to the node center
				double nodeCenterX = nodeLayout.X + nodeLayout.Width / 2.0d;
				double nodeCenterY = nodeLayout.Y + nodeLayout.Height / 2.0d;
				
				for (int j = 0; j < nodeLabels.Length; j++)
				{
					zaldaNia.Layout.LabelLayoutData label = nodeLabels[j];
					// Labels without positive width and height add nothing to the shape.
					if (label.Bounds.Width > 0 && label.Bounds.Height > 0)
					{
						zaldaNia.Algorithms.Geometry.YRectangle box = label.Bounds.BoundingBox;
						shape.AddBoundsToShape(box.X + nodeCenterX, box.Y + nodeCenterY, box.Width, box.Height);
					}
				}
			}
		}
	}
	/// <summary> Applies the node halo to the specified subtree shape.
	/// If the specified provider has no <code>NodeHalo</code> instance for the node,
	/// an empty halo is used.
	/// 
	/// </summary>
	/// <param name="shape">the node subtree shape to apply the node halo extents</param>
	/// <param name="nodeHaloData">a data provider that may provide a NodeHalo instance for a specific node.
	/// </param>
	internal virtual void  AddNodeHaloBounds(zaldaNia.Layout.Tree.TreeLayout.SubtreeShape shape, zaldaNia.Algorithms.IDataProvider nodeHaloData)
	{
		// getNodeHalo falls back to NodeHalo.ZeroHalo, so without halo data the node's bounding
		// box is added unchanged.
		zaldaNia.Layout.NodeHalo halo = getNodeHalo(nodeHaloData);
		if (halo != null)
		{
			zaldaNia.Algorithms.Geometry.YRectangle box = graph.GetBoundingBox(node);
			// The box grows by the halo on each side. For example, box (10, 20, 40, 30) with left
			// and right 5, top and bottom 2 becomes (5, 18, 50, 34).
			shape.AddBoundsToShape(box.X - halo.left, box.Y - halo.Top, box.Width + halo.left + halo.right, box.Height + halo.Top + halo.bottom);
		}
	}
    
    private zaldaNia.Layout.NodeHalo getNodeHalo(zaldaNia.Algorithms.IDataProvider nodeHaloData)
    {
        if (nodeHaloData != null)
        {
            zaldaNia.Layout.NodeHalo halo = (zaldaNia.Layout.NodeHalo) nodeHaloData.Get(node);
            if (halo != null)
            {
                return halo;
            }
        }
        return zaldaNia.Layout.NodeHalo.ZeroHalo;
    }

    
    private const int NORTH = 0;

    private const int SOUTH = 2;

    private const int EAST = 1;

    private const int WEST = 3;

    private const int UNDEFINED = 4;

    private zaldaNia.Algorithms.Node node;
    private zaldaNia.Layout.LayoutGraph graph;
    
    internal ParentEdgeLabelPlacer(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph)
    {
        this.node = node;
        this.graph = graph;
    }
    /// <summary>
    /// Sort key that orders labels by where they sit along the edge. Index records the label's
    /// position in the source list.
    /// </summary>
    private sealed class LabelSortKey : System.IComparable
    {
        internal zaldaNia.Layout.LabelLayoutData LabelData;
        internal int Index;
        private bool reversed;
        internal LabelSortKey(zaldaNia.Layout.LabelLayoutData labelLayoutData, int position, bool reversed)
        {
            this.LabelData = labelLayoutData;
            this.Index = position;
            this.reversed = reversed;
        }

        public int CompareTo(System.Object target)
        {
            LabelSortKey rl2 = (LabelSortKey) target;
            zaldaNia.Layout.PreferredPlacementDescriptor lpd1 = LabelData.PreferredPlacementDescriptor;
            zaldaNia.Layout.PreferredPlacementDescriptor lpd2 = rl2.LabelData.PreferredPlacementDescriptor;

            // increasing: at target, at center, at source
            int t = lpd1.IsAtTarget?- 1:lpd1.IsAtCenter?0:1;
            if (reversed)
                t *= - 1;
            
            int t2 = lpd2.IsAtTarget?- 1:lpd2.IsAtCenter?0:1;
            if (reversed)
                t2 *= - 1;
            
            // The difference of two ranks lies in -2..2, so the subtraction cannot overflow. Equal
            // ranks compare as 0, and their relative order is left to the sort.
            return t - t2;
        }
    }
}
