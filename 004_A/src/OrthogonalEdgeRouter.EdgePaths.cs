/*
 * Routes edges orthogonally through chains of rectangular routing segments, each tied to a node of
 * a working graph through nodeSegments and segmentNodeMap. RouteEdgePath picks the source and
 * target points and walks the segment list, placing one bend where the path enters each later
 * segment. Each bend comes from grid snapping, a clearance offset or the nearest free track. It
 * then splits each traversed segment between its entry and exit points, stores the path, releases
 * reserved port coordinates and widens segment extremes. CreateVerticalSplit and
 * CreateHorizontalSplit carve a new segment off one end of an existing one and give it
 * working-graph edges to the overlapping neighbours. currentEdge and dirtyFlag are set during
 * routing and read by SelectGridLine and AdjustGridLineForEdge, so those helpers only give
 * meaningful results while an edge is being routed.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal partial class OrthogonalEdgeRouter : LayoutStageBase
{
    /// <summary>
    /// Removes each edge at this node whose opposite node's segment rectangle does not intersect
    /// this node's segment rectangle. Nothing happens for a null node or a node without a segment.
    /// Edges to neighbours that have no segment are kept.
    /// </summary>
    internal virtual void PruneNonIntersectingEdges(Node node)
    {
        if (node == null)
        {
            return;
        }
        RoutingPatch segment = (RoutingPatch)nodeSegments.Get(node);
        if (segment != null)
        {
            // Width and height are end minus start, so startPoint is treated as the minimum corner
            // of the segment.
            Rectangle2D bounds = new Rectangle2D(segment.startPoint.X, segment.startPoint.Y, segment.endPoint.X - segment.startPoint.X, segment.endPoint.Y - segment.startPoint.Y);
            IEdgeCursor edgeCursor = node.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Node opposite = edgeCursor.Edge.Opposite(node);
                RoutingPatch neighbor = (RoutingPatch)nodeSegments.Get(opposite);
                if (neighbor != null && !bounds.Intersects(neighbor.startPoint.X, neighbor.startPoint.Y, neighbor.endPoint.X - neighbor.startPoint.X, neighbor.endPoint.Y - neighbor.startPoint.Y))
                {
                    node.Graph.RemoveEdge(edgeCursor.Edge);
                }
                edgeCursor.Next();
            }
        }
    }

    /// <summary>
    /// Creates the piece of a segment lying between entries 0 and 1 of the coordinate array along
    /// the split axis: y when vertical, x otherwise. With y = {0, 10, 20, 30} and vertical, the
    /// piece spans y 0 to 10 and x from xCoordinates[1] to [2]. If that range is empty or inverted,
    /// nothing is created and null is returned. The direction code is passed on to
    /// RedirectMatchingSegmentEdges and TransferSegmentLists. The original segment's own edges are
    /// left in place.
    /// </summary>
    private RoutingPatch CreateVerticalSplit(RoutingPatch segment, double[] xCoordinates, double[] yCoordinates, bool vertical)
    {
        double[] bounds = new double[4];
        double[] neighborRange = new double[2];
        sbyte direction = 0;
        RoutingPatch newSegment = null;
        if (vertical)
        {
            bounds[0] = yCoordinates[0];
            bounds[1] = yCoordinates[1];
            direction = 1;
        }
        else
        {
            bounds[0] = xCoordinates[0];
            bounds[1] = xCoordinates[1];
            direction = 8;
        }
        // The strict comparison means a zero-length range such as 10 to 10 yields no segment.
        if (bounds[1] > bounds[0])
        {
            if (vertical)
            {
                newSegment = new OrthogonalSegment(xCoordinates[1], yCoordinates[0], xCoordinates[2], yCoordinates[1], true);
                RedirectMatchingSegmentEdges(segment, newSegment, direction);
            }
            else
            {
                newSegment = new OrthogonalSegment(xCoordinates[0], yCoordinates[1], xCoordinates[1], yCoordinates[2], false);
                RedirectMatchingSegmentEdges(segment, newSegment, direction);
            }
            // The new segment gets its own working node, registered in both maps so that lookups
            // work in either direction.
            Node newNode = workingGraph.CreateNode();
            nodeSegments.Set(newNode, newSegment);
            segmentNodeMap.SetValue(newSegment, newNode);
            Node segmentNode = (Node)segmentNodeMap.Get(segment);
            IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                Node neighborNode = edge.Opposite(segmentNode);
                RoutingPatch neighborSegment = (RoutingPatch)nodeSegments.Get(neighborNode);
                if (neighborSegment != null)
                {
                    if (vertical)
                    {
                        neighborRange[0] = neighborSegment.startPoint.Y;
                        neighborRange[1] = neighborSegment.endPoint.Y;
                    }
                    else
                    {
                        neighborRange[0] = neighborSegment.startPoint.X;
                        neighborRange[1] = neighborSegment.endPoint.X;
                    }
                    // Only neighbours overlapping the open interval get an edge, and the original
                    // edge's data is copied onto it. Touching does not count: for a piece from 0
                    // to 10, a neighbour from 10 to 25 fails 10 < 10 and gets no edge.
                    if (neighborRange[0] < bounds[1] && neighborRange[1] > bounds[0])
                    {
                        Edge newEdge = workingGraph.CreateEdge(newNode, neighborNode);
                        edgeData.Set(newEdge, edgeData.Get(edge));
                    }
                }
                edgeCursor.Next();
            }
            TransferSegmentLists(segment, newSegment, direction);
        }
        return newSegment;
    }

    /// <summary>
    /// Mirrors CreateVerticalSplit for the far end of the segment, using entries 2 and 3 of the
    /// coordinate array. With y = {0, 10, 20, 30} and vertical, the piece spans y 20 to 30. It
    /// returns null when that range is empty.
    /// </summary>
    private RoutingPatch CreateHorizontalSplit(RoutingPatch segment, double[] xCoordinates, double[] yCoordinates, bool vertical)
    {
        double[] bounds = new double[4];
        double[] neighborRange = new double[2];
        sbyte direction = 0;
        RoutingPatch newSegment = null;
        if (vertical)
        {
            bounds[2] = yCoordinates[2];
            bounds[3] = yCoordinates[3];
            direction = 2;
        }
        else
        {
            bounds[2] = xCoordinates[2];
            bounds[3] = xCoordinates[3];
            direction = 4;
        }
        Node segmentNode = (Node)segmentNodeMap.Get(segment);
        if (bounds[2] < bounds[3])
        {
            if (vertical)
            {
                newSegment = new OrthogonalSegment(xCoordinates[1], yCoordinates[2], xCoordinates[2], yCoordinates[3], true);
                RedirectMatchingSegmentEdges(segment, newSegment, direction);
            }
            else
            {
                newSegment = new OrthogonalSegment(xCoordinates[2], yCoordinates[1], xCoordinates[3], yCoordinates[2], false);
                RedirectMatchingSegmentEdges(segment, newSegment, direction);
            }
            Node newNode = workingGraph.CreateNode();
            nodeSegments.Set(newNode, newSegment);
            segmentNodeMap.SetValue(newSegment, newNode);
            IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                Node neighborNode = edge.Opposite(segmentNode);
                RoutingPatch neighborSegment = (RoutingPatch)nodeSegments.Get(neighborNode);
                if (neighborSegment != null)
                {
                    if (vertical)
                    {
                        neighborRange[0] = neighborSegment.startPoint.Y;
                        neighborRange[1] = neighborSegment.endPoint.Y;
                    }
                    else
                    {
                        neighborRange[0] = neighborSegment.startPoint.X;
                        neighborRange[1] = neighborSegment.endPoint.X;
                    }
                    // Same open-interval overlap test as in CreateVerticalSplit, applied to the
                    // far range between entries 2 and 3.
                    if (neighborRange[0] < bounds[3] && neighborRange[1] > bounds[2])
                    {
                        Edge newEdge = workingGraph.CreateEdge(newNode, neighborNode);
                        edgeData.Set(newEdge, edgeData.Get(edge));
                    }
                }
                edgeCursor.Next();
            }
            TransferSegmentLists(segment, newSegment, direction);
        }
        return newSegment;
    }

    /// <summary>
    /// Hands the entry and exit points to the orientation-specific splitter.
    /// </summary>
    private void RouteSegmentPoints(RoutingPatch segment, YPoint from, YPoint to)
    {
        if (segment.IsVertical())
        {
            SplitVerticalSegment(segment, from, to);
            return;
        }
        SplitHorizontalSegment(segment, from, to);
    }

    /// <summary>
    /// Builds a path that leaves the only segment and comes back to it, for an edge whose two fixed
    /// endpoints cannot be joined in one straight run. The neighbour chosen is the one whose centre
    /// along the segment's length is closest to the segment's own centre: Y for a vertical segment,
    /// X otherwise. Ties keep the earlier neighbour. Neighbours without a segment are skipped. If
    /// none qualifies, an InvalidOperationException is thrown.
    /// </summary>
    private YList CreateSpecialCaseDetour(YList segments)
    {
        double coordinate = 0.0;
        double neighborCoordinate = 0.0;
        RoutingPatch nearest = null;
        RoutingPatch first = (RoutingPatch)segments.First;
        bool vertical;
        coordinate = ((!(vertical = first.IsVertical())) ? first.GetCenterX() : first.GetCenterY());
        Node node = (Node)segmentNodeMap.Get(first);
        double minDistance = double.MaxValue;
        INodeCursor neighborCursor = node.GetNeighborCursor();
        while (neighborCursor.Ok)
        {
            RoutingPatch neighbor = (RoutingPatch)nodeSegments.Get(neighborCursor.Node);
            if (neighbor != null)
            {
                neighborCoordinate = (vertical ? neighbor.GetCenterY() : neighbor.GetCenterX());
                if (System.Math.Abs(coordinate - neighborCoordinate) < minDistance)
                {
                    nearest = neighbor;
                    minDistance = System.Math.Abs(coordinate - neighborCoordinate);
                }
            }
            neighborCursor.Next();
        }
        if (nearest == null)
        {
            throw new System.InvalidOperationException("Sightpatch missing for special case treatment");
        }
        // The resulting list holds first, nearest, first, so RouteEdgePath places a bend into the
        // neighbour and another back into the original segment.
        return new YList { first, nearest, first };
    }

    private void RouteEdgeWithSegments(Edge edge, YList segments)
    {
        RouteEdgePath(edge, segments, true);
    }

    /// <summary>
    /// Computes the bend points of one edge, writes them to layoutGraph and, when splitSegments is
    /// true, splits every non-selected segment along the way. For each end, GetSecondaryFlag tells
    /// whether the current layout point is kept as is. GetPrimaryFlag tells whether a candidate
    /// computed in the single-segment branch is used instead.
    /// </summary>
    private void RouteEdgePath(Edge edge, YList segments, bool splitSegments)
    {
        YList path = new YList();
        EdgeRouteInfo routeInfo = (EdgeRouteInfo)edgeInfoMap.Get(edge);
        // The middle of the gap between the two node boxes is used below to pick which side of a
        // segment the path hugs.
        YPoint gapCenter = GetNodeGapCenter(edge);
        // Read by SelectGridLine and AdjustGridLineForEdge to find coordinates already recorded
        // for this edge.
        currentEdge = edge;
        YPoint sourceCandidate = null;
        YPoint targetCandidate = null;
        // When both ends lie on one segment, anchors are computed for both ends. dirtyFlag is true
        // for the source-side call and false for the target-side one, and the grid helpers in this
        // file compare it with an entry's isSourceEnd.
        if (segments.Count == 1)
        {
            RoutingPatch segment = (RoutingPatch)segments.First;
            dirtyFlag = true;
            YPoint sourceAnchor = GetSegmentAnchorPoint(edge.Source, segment, gapCenter);
            dirtyFlag = false;
            YPoint targetAnchor = GetSegmentAnchorPoint(edge.Target, segment, gapCenter);
            // When only the source is fixed, the target is aligned with the source's coordinate
            // across the segment so the run needs no bend. The target's primary flag is set so
            // that this candidate is used below. The next branch does the same with the roles
            // swapped.
            if (routeInfo.GetSecondaryFlag(true) && !routeInfo.GetSecondaryFlag(false))
            {
                sourceCandidate = sourceAnchor;
                targetCandidate = (segment.IsVertical() ? new YPoint(layoutGraph.GetSourcePointAbs(edge).X, targetAnchor.Y) : new YPoint(targetAnchor.X, layoutGraph.GetSourcePointAbs(edge).Y));
                routeInfo.SetPrimaryFlag(false, true);
            }
            else if (!routeInfo.GetSecondaryFlag(true) && routeInfo.GetSecondaryFlag(false))
            {
                sourceCandidate = (segment.IsVertical() ? new YPoint(layoutGraph.GetTargetPointAbs(edge).X, sourceAnchor.Y) : new YPoint(sourceAnchor.X, layoutGraph.GetTargetPointAbs(edge).Y));
                targetCandidate = targetAnchor;
                routeInfo.SetPrimaryFlag(true, true);
            }
            else
            {
                sourceCandidate = sourceAnchor;
                targetCandidate = targetAnchor;
            }
            if (routeInfo.GetSecondaryFlag(true) && routeInfo.GetSecondaryFlag(false))
            {
                // When both ends are fixed but do not share the crossing coordinate (X for a
                // vertical segment), one straight run is impossible, so the list is replaced by a
                // three-entry detour.
                if (!(segment.IsVertical() ? (layoutGraph.GetSourcePointAbs(edge).X == layoutGraph.GetTargetPointAbs(edge).X) : (layoutGraph.GetSourcePointAbs(edge).Y == layoutGraph.GetTargetPointAbs(edge).Y)))
                {
                    segments = CreateSpecialCaseDetour(segments);
                }
            }
        }
        else
        {
            sourceCandidate = null;
            targetCandidate = null;
        }
        RoutingPatch current = (RoutingPatch)segments.First;
        YPoint sourcePoint;
        // The source point is chosen in this order: the fixed layout point, then the candidate,
        // else a point computed from the first segment.
        if (routeInfo.GetSecondaryFlag(true))
        {
            sourcePoint = layoutGraph.GetSourcePointAbs(edge);
        }
        else if (routeInfo.GetPrimaryFlag(true))
        {
            sourcePoint = sourceCandidate;
        }
        else
        {
            dirtyFlag = true;
            if (segments.Count == 1)
            {
                sourcePoint = ChooseEndpointPoint(edge.Source, edge.Target, current, gapCenter);
            }
            else
            {
                sourcePoint = GetSegmentAnchorPoint(edge.Source, current, gapCenter);
            }
        }
        RoutingPatch previous = current;
        // The source point is stored before the loop because later bends are derived from its
        // coordinates.
        layoutGraph.SetSourcePointAbs(edge, sourcePoint);
        path.Add(sourcePoint);
        // x and y are the running coordinates of the path. Each bend changes only one of them,
        // which keeps every leg horizontal or vertical.
        double x = sourcePoint.X;
        double y = sourcePoint.Y;
        RoutingPatch last = (RoutingPatch)segments.Last;
        YPoint targetPoint;
        if (routeInfo.GetSecondaryFlag(false))
        {
            targetPoint = layoutGraph.GetTargetPointAbs(edge);
        }
        else if (routeInfo.GetPrimaryFlag(false))
        {
            targetPoint = targetCandidate;
        }
        else
        {
            dirtyFlag = false;
            YPoint targetAnchor = GetSegmentAnchorPoint(edge.Target, last, gapCenter);
            // A computed target normally takes the anchor on the last segment. It is instead
            // aligned with the running x (vertical) or y when there is a single segment and
            // avoidBends is set, or isStyleConstant1 is set together with alignToNodeCenter, or
            // isStyleConstant3 is set. In that case the run has no bend.
            targetPoint = (!(segments.Count != 1 || ((!avoidBends) && ((!isStyleConstant1 || !alignToNodeCenter) && !isStyleConstant3))) ? (last.IsVertical() ? new YPoint(x, targetAnchor.Y) : new YPoint(targetAnchor.X, y)) : targetAnchor);
        }
        YPoint point = sourcePoint;
        // The first segment contributes no bend. Each later segment adds the point where the path
        // crosses into it.
        for (ListCell cell = segments.FirstCell.Succ(); cell != null; cell = cell.Succ())
        {
            previous = current;
            YPoint previousPoint = point;
            current = (RoutingPatch)cell.Info;
            bool offsetNeeded = IsOffsetNeeded(cell, sourcePoint, targetPoint);
            if (cell.Succ() == null)
            {
                // Entering the last segment, the crossing coordinate is taken from the target so
                // the final leg runs straight to it.
                point = (current.IsVertical() ? new YPoint(targetPoint.X, y) : new YPoint(x, targetPoint.Y));
            }
            else if (current.IsVertical())
            {
                // In grid mode, a plain case snaps to the first grid line inside the segment from
                // its start, or with bend avoidance or an isStyleConstant3 segment without offset
                // takes the line nearest the centre. When isStyleConstant1 is set, or
                // isStyleConstant3 with an offset needed, the path snaps from whichever side lies
                // closer to the gap centre, with ties going to the start.
                if (isGridRouting)
                {
                    if (!isStyleConstant1 && !(isStyleConstant3 && offsetNeeded))
                    {
                        if (!avoidBends && (!isStyleConstant3 || offsetNeeded))
                        {
                            x = SnapToGridLine(current, true, true);
                        }
                        else
                        {
                            x = GetGridLineForSegment(current);
                        }
                    }
                    else if (System.Math.Abs(current.startPoint.X - gapCenter.X) <= System.Math.Abs(current.endPoint.X - gapCenter.X))
                    {
                        x = SnapToGridLine(current, true, true);
                    }
                    else
                    {
                        x = SnapToGridLine(current, true, false);
                    }
                    point = new YPoint(x, y);
                }
                else if (!isStyleConstant1 && !(isStyleConstant3 && offsetNeeded))
                {
                    // Without grid the same choices apply: start plus clearance, the nearest
                    // track, or clearance inward from whichever side is closer to the gap centre.
                    if (!avoidBends && (!isStyleConstant3 || offsetNeeded))
                    {
                        point = new YPoint(x = current.startPoint.X + clearance, y);
                    }
                    else
                    {
                        point = new YPoint(x = GetNearestGridCoordinate(current), y);
                    }
                }
                else if (System.Math.Abs(current.startPoint.X - gapCenter.X) <= System.Math.Abs(current.endPoint.X - gapCenter.X))
                {
                    point = new YPoint(x = current.startPoint.X + clearance, y);
                }
                else
                {
                    point = new YPoint(x = current.endPoint.X - clearance, y);
                }
            }
            else if (isGridRouting)
            {
                if (!isStyleConstant1 && !(isStyleConstant3 && offsetNeeded))
                {
                    if (!avoidBends && (!isStyleConstant3 || offsetNeeded))
                    {
                        y = SnapToGridLine(current, false, true);
                    }
                    else
                    {
                        y = GetGridLineForSegment(current);
                    }
                }
                else if (System.Math.Abs(current.startPoint.Y - gapCenter.Y) <= System.Math.Abs(current.endPoint.Y - gapCenter.Y))
                {
                    y = SnapToGridLine(current, false, true);
                }
                else
                {
                    y = SnapToGridLine(current, false, false);
                }
                point = new YPoint(x, y);
            }
            else if (!isStyleConstant1 && !(isStyleConstant3 && offsetNeeded))
            {
                if (!avoidBends && (!isStyleConstant3 || offsetNeeded))
                {
                    point = new YPoint(x, y = current.startPoint.Y + clearance);
                }
                else
                {
                    point = new YPoint(x, y = GetNearestGridCoordinate(current));
                }
            }
            else if (System.Math.Abs(current.startPoint.Y - gapCenter.Y) <= System.Math.Abs(current.endPoint.Y - gapCenter.Y))
            {
                point = new YPoint(x, y = current.startPoint.Y + clearance);
            }
            else
            {
                point = new YPoint(x, y = current.endPoint.Y - clearance);
            }
            path.Add(point);
            // A selected segment's exit point is pushed past the target by 2 × separation + 1, on
            // the side of the previous point. With separation 5, target X 100 and previous X 40, X
            // becomes 89. The path already holds the unshifted point, so the shift only affects
            // the split below and the next previousPoint.
            if (current.isSelected)
            {
                if (current.IsVertical())
                {
                    point = ((!(previousPoint.X < targetPoint.X)) ? new YPoint(targetPoint.X + 2.0 * GetSeparation() + 1.0, y) : new YPoint(targetPoint.X - 2.0 * GetSeparation() - 1.0, y));
                }
                else
                {
                    point = ((!(previousPoint.Y < targetPoint.Y)) ? new YPoint(x, targetPoint.Y + 2.0 * GetSeparation() + 1.0) : new YPoint(x, targetPoint.Y - 2.0 * GetSeparation() - 1.0));
                }
            }
            // The segment just left is split between its entry and exit points. Locked segments
            // have their overlaps resolved first, and selected segments are never split.
            if (splitSegments && !previous.isSelected)
            {
                if (((OrthogonalSegment)previous).GetIsLocked())
                {
                    ResolveSegmentOverlaps(previous);
                }
                RouteSegmentPoints(previous, previousPoint, point);
            }
        }
        layoutGraph.SetTargetPointAbs(edge, targetPoint);
        path.Add(targetPoint);
        // This can only be true with two or more segments, since otherwise previous and last are
        // the same. The last entry point is moved 2 × separation + 1 toward the target along the
        // crossing axis.
        if (previous.isSelected && !last.isSelected)
        {
            point = ((!previous.IsVertical()) ? new YPoint(point.X, (!(point.Y > targetPoint.Y)) ? (point.Y + 2.0 * GetSeparation() + 1.0) : (point.Y - 2.0 * GetSeparation() - 1.0)) : ((!(point.X > targetPoint.X)) ? new YPoint(point.X + 2.0 * GetSeparation() + 1.0, point.Y) : new YPoint(point.X - 2.0 * GetSeparation() - 1.0, point.Y)));
        }
        if (splitSegments && !last.isSelected)
        {
            if (((OrthogonalSegment)last).GetIsLocked())
            {
                ResolveSegmentOverlaps(last);
            }
            RouteSegmentPoints(last, point, targetPoint);
        }
        layoutGraph.SetPath(edge, path);
        // For a fixed endpoint, each segment bound through a port binding drops this edge's
        // reserved coordinate: X on vertical segments, Y on horizontal ones.
        if (routeInfo.GetSecondaryFlag(true))
        {
            YPoint sourcePointAbs = layoutGraph.GetSourcePointAbs(edge);
            ICursor cursor = routeInfo.GetPoints(true).Cursor();
            while (cursor.Ok)
            {
                OrthogonalSegment boundSegment = (OrthogonalSegment)((EdgeRouteInfo.PortBinding)cursor.Current).owner;
                double coordinate = (boundSegment.IsVertical() ? sourcePointAbs.X : sourcePointAbs.Y);
                boundSegment.RemoveEdgeCoordinate(edge, coordinate, true);
                cursor.Next();
            }
        }
        if (routeInfo.GetSecondaryFlag(false))
        {
            YPoint targetPointAbs = layoutGraph.GetTargetPointAbs(edge);
            ICursor cursor = routeInfo.GetPoints(false).Cursor();
            while (cursor.Ok)
            {
                OrthogonalSegment boundSegment = (OrthogonalSegment)((EdgeRouteInfo.PortBinding)cursor.Current).owner;
                double coordinate = (boundSegment.IsVertical() ? targetPointAbs.X : targetPointAbs.Y);
                boundSegment.RemoveEdgeCoordinate(edge, coordinate, false);
                cursor.Next();
            }
        }
        UpdateSegmentExtremes(edge, segments);
    }

    /// <summary>
    /// Reports whether a middle segment is entered and left from the same side of its centre across
    /// its axis, which makes a U-turn. The references are the segment two cells back and two cells
    /// ahead, or the source or target point where no such cell exists. With a centre of 50, sides
    /// at 30 and 20 give true, while 30 and 70 give false. A value equal to the centre gives false,
    /// and the first and last cells always give false.
    /// </summary>
    private bool IsOffsetNeeded(ListCell cell, YPoint sourcePoint, YPoint targetPoint)
    {
        RoutingPatch segment = (RoutingPatch)cell.Info;
        bool vertical;
        double thresh = ((!(vertical = segment.IsVertical())) ? segment.GetCenterY() : segment.GetCenterX());
        if (cell.Succ() != null && cell.Pred() != null)
        {
            ListCell previousCell = cell.Pred().Pred();
            double fromCoordinate;
            if (previousCell == null)
            {
                fromCoordinate = (vertical ? sourcePoint.X : sourcePoint.Y);
            }
            else
            {
                RoutingPatch previousSegment = (RoutingPatch)previousCell.Info;
                fromCoordinate = (vertical ? previousSegment.GetCenterX() : previousSegment.GetCenterY());
            }
            ListCell nextCell = cell.Succ().Succ();
            double toCoordinate;
            if (nextCell == null)
            {
                toCoordinate = (vertical ? targetPoint.X : targetPoint.Y);
            }
            else
            {
                RoutingPatch nextSegment = (RoutingPatch)nextCell.Info;
                toCoordinate = (vertical ? nextSegment.GetCenterX() : nextSegment.GetCenterY());
            }
            if (fromCoordinate > thresh && toCoordinate > thresh)
            {
                return true;
            }
            if (fromCoordinate < thresh && toCoordinate < thresh)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Widens the lowest and highest coordinates along a selected end segment to cover its end
    /// point and the next path point. The source end is used when it has an edge data key;
    /// otherwise the target end is used if it has one, and otherwise nothing changes. With lowest
    /// 10, highest 40 on a vertical segment and points at y 5 and 20, the range becomes 5 to 40.
    /// Values are stored as float.
    /// </summary>
    internal virtual void UpdateSegmentExtremes(Edge edge, YList segments)
    {
        RoutingPatch segment = null;
        YPoint endPoint = null;
        YPoint nextPoint = null;
        if (HasEdgeDataKey(edge.Source))
        {
            segment = (RoutingPatch)segments.First;
            YList pathList = layoutGraph.GetPathList(edge);
            endPoint = (YPoint)pathList[0];
            nextPoint = (YPoint)pathList[1];
        }
        else
        {
            if (!HasEdgeDataKey(edge.Target))
            {
                return;
            }
            segment = (RoutingPatch)segments.Last;
            YList pathList = layoutGraph.GetPathList(edge);
            endPoint = (YPoint)pathList[pathList.Count - 1];
            nextPoint = (YPoint)pathList[pathList.Count - 2];
        }
        if (segment.isSelected)
        {
            double coordinate = (segment.IsVertical() ? endPoint.Y : endPoint.X);
            segment.highestCoordinate = System.Math.Max(segment.highestCoordinate, (float)coordinate);
            segment.lowestCoordinate = System.Math.Min(segment.lowestCoordinate, (float)coordinate);
            coordinate = (segment.IsVertical() ? nextPoint.Y : nextPoint.X);
            segment.highestCoordinate = System.Math.Max(segment.highestCoordinate, (float)coordinate);
            segment.lowestCoordinate = System.Math.Min(segment.lowestCoordinate, (float)coordinate);
        }
    }

    /// <summary>
    /// Half the grid spacing in grid mode, otherwise the clearance. With spacing 10 it is 5, so
    /// shifted points move by 2 × 5 + 1 = 11.
    /// </summary>
    private double GetSeparation()
    {
        if (isGridRouting)
        {
            return (double)gridSpacing / 2.0;
        }
        return clearance;
    }

    /// <summary>
    /// Without bend avoidance or a style flag together with alignToNodeCenter, the node's own
    /// anchor is returned. Otherwise both nodes' anchors are compared, and the one whose crossing
    /// coordinate lies nearer its own node centre sets that coordinate. Ties favour the opposite
    /// node.
    /// </summary>
    private YPoint ChooseEndpointPoint(Node node, Node oppositeNode, RoutingPatch segment, YPoint reference)
    {
        YPoint point = GetSegmentAnchorPoint(node, segment, reference);
        if ((avoidBends || isStyleConstant1 || isStyleConstant3) && alignToNodeCenter)
        {
            YPoint oppositePoint = GetSegmentAnchorPoint(oppositeNode, segment, reference);
            if (segment.IsVertical())
            {
                if (System.Math.Abs(point.X - layoutGraph.GetCenterX(node)) < System.Math.Abs(oppositePoint.X - layoutGraph.GetCenterX(oppositeNode)))
                {
                    return point;
                }
                return new YPoint(oppositePoint.X, point.Y);
            }
            if (System.Math.Abs(point.Y - layoutGraph.GetCenterY(node)) < System.Math.Abs(oppositePoint.Y - layoutGraph.GetCenterY(oppositeNode)))
            {
                return point;
            }
            return new YPoint(point.X, oppositePoint.Y);
        }
        return point;
    }

    /// <summary>
    /// Sorting the four x edges and the four y edges puts the inner pair of each in the middle.
    /// Boxes at x 0 to 10 and 30 to 50 sort to 0, 10, 30, 50, giving 20. Overlapping boxes at 0 to
    /// 40 and 20 to 60 give 30, the middle of the overlap.
    /// </summary>
    private YPoint GetNodeGapCenter(Edge edge)
    {
        double[] xs = new double[4];
        double[] ys = new double[4];
        Node source = edge.Source;
        Node target = edge.Target;
        double sourceLeft = layoutGraph.GetX(source);
        double sourceRight = sourceLeft + layoutGraph.GetWidth(source);
        double sourceTop = layoutGraph.GetY(source);
        double sourceBottom = sourceTop + layoutGraph.GetHeight(source);
        double targetLeft = layoutGraph.GetX(target);
        double targetRight = targetLeft + layoutGraph.GetWidth(target);
        double targetTop = layoutGraph.GetY(target);
        double targetBottom = targetTop + layoutGraph.GetHeight(target);
        xs[0] = sourceLeft;
        xs[1] = sourceRight;
        xs[2] = targetLeft;
        xs[3] = targetRight;
        ys[0] = sourceTop;
        ys[1] = sourceBottom;
        ys[2] = targetTop;
        ys[3] = targetBottom;
        ArrayUtilities.SortDoubles(xs);
        ArrayUtilities.SortDoubles(ys);
        return new YPoint((xs[1] + xs[2]) / 2.0, (ys[1] + ys[2]) / 2.0);
    }

    /// <summary>
    /// With fromStart, returns the smallest grid line at or after the segment start; otherwise
    /// returns the largest grid line strictly before its end. With origin 0 and spacing 10, a start
    /// of 23 floors to 20, which is below 23, so 30 is returned. An end of 40 gives 40, which is
    /// not before 40, so 30 is returned.
    /// </summary>
    private double SnapToGridLine(RoutingPatch segment, bool vertical, bool fromStart)
    {
        double coordinate;
        if (vertical)
        {
            if (fromStart)
            {
                coordinate = LangSupport.TruncateToInt(System.Math.Floor((segment.startPoint.X - gridOrigin.X) / (double)gridSpacing)) * (double)gridSpacing + gridOrigin.X;
                if (coordinate < segment.startPoint.X)
                {
                    coordinate += gridSpacing;
                }
            }
            else
            {
                coordinate = LangSupport.TruncateToInt(System.Math.Floor((segment.endPoint.X - gridOrigin.X) / (double)gridSpacing)) * (double)gridSpacing + gridOrigin.X;
                if (coordinate >= segment.endPoint.X)
                {
                    coordinate -= (double)gridSpacing;
                }
            }
        }
        else if (fromStart)
        {
            coordinate = LangSupport.TruncateToInt(System.Math.Floor((segment.startPoint.Y - gridOrigin.Y) / (double)gridSpacing)) * (double)gridSpacing + gridOrigin.Y;
            if (coordinate < segment.startPoint.Y)
            {
                coordinate += gridSpacing;
            }
        }
        else
        {
            coordinate = LangSupport.TruncateToInt(System.Math.Floor((segment.endPoint.Y - gridOrigin.Y) / (double)gridSpacing)) * (double)gridSpacing + gridOrigin.Y;
            if (coordinate >= segment.endPoint.Y)
            {
                coordinate -= (double)gridSpacing;
            }
        }
        // A segment that already carries edge coordinates may move the line one step to avoid a
        // taken value.
        if (((OrthogonalSegment)segment).HasEdgeCoordinates())
        {
            coordinate = AdjustGridLineForEdge(coordinate, segment, fromStart);
        }
        return coordinate;
    }

    private double GetNearestGridCoordinate(RoutingPatch segment)
    {
        double center = (segment.IsVertical() ? segment.GetCenterX() : segment.GetCenterY());
        return FindNearestGridTrack(segment, center);
    }

    /// <summary>
    /// Candidate tracks lie at start + clearance and then every 2 × clearance up to the end,
    /// inclusive. The one nearest the target is returned, with ties keeping the earlier track. With
    /// start 0, end 30, clearance 5 and target 18, the tracks are 5, 15 and 25, and 15 is returned.
    /// If no track fits, start + clearance is returned anyway.
    /// </summary>
    private double FindNearestGridTrack(RoutingPatch segment, double target)
    {
        YList tracks = new YList();
        double first = (segment.IsVertical() ? segment.startPoint.X : segment.startPoint.Y) + clearance;
        double best = first;
        double limit = (segment.IsVertical() ? segment.endPoint.X : segment.endPoint.Y);
        for (double track = first; track <= limit; track += 2.0 * clearance)
        {
            tracks.Add(track);
        }
        double bestDistance = System.Math.Abs(target - best);
        ICursor cursor = tracks.Cursor();
        while (cursor.Ok)
        {
            double value = LangSupport.ConvertToDouble((System.IConvertible)cursor.Current);
            if (System.Math.Abs(target - value) < bestDistance)
            {
                bestDistance = System.Math.Abs(target - value);
                best = value;
            }
            cursor.Next();
        }
        return best;
    }

    private double GetGridLineForSegment(RoutingPatch segment)
    {
        double center = (segment.IsVertical() ? segment.GetCenterX() : segment.GetCenterY());
        return SelectGridLine(segment, center);
    }

    /// <summary>
    /// Prefers a coordinate already recorded for currentEdge on this segment. A single entry is
    /// reused directly; with several, the one whose isSourceEnd matches dirtyFlag is reused.
    /// Otherwise every grid line within 0.5 of any recorded coordinate is dropped, and the
    /// remaining line nearest the target wins, with ties keeping the earlier line. An
    /// InvalidOperationException is thrown if no grid lines are available or none are left after
    /// filtering.
    /// </summary>
    private double SelectGridLine(RoutingPatch segment, double target)
    {
        OrthogonalSegment orthogonal = (OrthogonalSegment)segment;
        YList gridLines = GetGridPositionsFor(segment);
        if (gridLines == null)
        {
            throw new System.InvalidOperationException("No grid lines available.");
        }
        double coordinate = target;
        double best;
        if (orthogonal.HasEdgeCoordinates())
        {
            ICursor cursor = orthogonal.GetEdgeCoordinates().Cursor();
            bool found = false;
            YList ownEntries = new YList();
            while (cursor.Ok)
            {
                if (found)
                {
                    break;
                }
                OrthogonalSegment.EdgeCoordinateEntry entry = (OrthogonalSegment.EdgeCoordinateEntry)cursor.Current;
                if (entry.edge == currentEdge)
                {
                    ownEntries.Add(entry);
                }
                cursor.Next();
            }
            if (ownEntries.Count == 1)
            {
                OrthogonalSegment.EdgeCoordinateEntry entry = (OrthogonalSegment.EdgeCoordinateEntry)ownEntries.First;
                if (entry.edge == currentEdge)
                {
                    found = true;
                    coordinate = entry.coordinate;
                }
            }
            else
            {
                ICursor entryCursor = ownEntries.Cursor();
                while (entryCursor.Ok)
                {
                    if (found)
                    {
                        break;
                    }
                    OrthogonalSegment.EdgeCoordinateEntry entry = (OrthogonalSegment.EdgeCoordinateEntry)entryCursor.Current;
                    if (entry.edge == currentEdge && entry.isSourceEnd == dirtyFlag)
                    {
                        found = true;
                        coordinate = entry.coordinate;
                    }
                    entryCursor.Next();
                }
            }
            if (found)
            {
                return coordinate;
            }
            cursor.ToFirst();
            while (cursor.Ok)
            {
                if (gridLines.IsEmpty())
                {
                    break;
                }
                double used = ((OrthogonalSegment.EdgeCoordinateEntry)cursor.Current).coordinate;
                ICursor lineCursor = gridLines.Cursor();
                while (lineCursor.Ok)
                {
                    double line = LangSupport.ConvertToDouble((System.IConvertible)lineCursor.Current);
                    // Lines within half a unit of a used coordinate count as occupied, by this
                    // edge or any other.
                    if (System.Math.Abs(used - line) <= 0.5)
                    {
                        gridLines.RemoveAt(lineCursor);
                    }
                    lineCursor.Next();
                }
                cursor.Next();
            }
        }
        if (gridLines.IsEmpty())
        {
            throw new System.InvalidOperationException("All grid lines removed.");
        }
        double bestDistance = double.PositiveInfinity;
        best = target;
        ICursor gridCursor = gridLines.Cursor();
        while (gridCursor.Ok)
        {
            double line = LangSupport.ConvertToDouble((System.IConvertible)gridCursor.Current);
            if (System.Math.Abs(line - target) < bestDistance)
            {
                bestDistance = System.Math.Abs(line - target);
                best = line;
            }
            gridCursor.Next();
        }

        return best;
    }

    /// <summary>
    /// Keeps the coordinate if this edge already holds exactly that value for the same end.
    /// Otherwise, if another entry uses the value, it moves one grid step forward or back. If the
    /// moved value falls outside [start, end), the original is restored. With spacing 10,
    /// coordinate 30 taken and range 20 to 60 moving forward, the result is 40; with an end of 40
    /// it stays 30.
    /// </summary>
    private double AdjustGridLineForEdge(double coordinate, RoutingPatch segment, bool forward)
    {
        double min = segment.GetStartCoordinate();
        double max = segment.GetEndCoordinate();
        YList entries = ((OrthogonalSegment)segment).GetEdgeCoordinates();
        bool found = false;
        ICursor cursor = entries.Cursor();
        while (cursor.Ok)
        {
            if (found)
            {
                break;
            }
            OrthogonalSegment.EdgeCoordinateEntry entry = (OrthogonalSegment.EdgeCoordinateEntry)cursor.Current;
            if (entry.edge == currentEdge && entry.coordinate == coordinate && entry.isSourceEnd == dirtyFlag)
            {
                found = true;
            }
            cursor.Next();
        }
        if (found)
        {
            return coordinate;
        }
        double original = coordinate;
        cursor.ToFirst();
        while (cursor.Ok)
        {
            if (found)
            {
                break;
            }
            if (((OrthogonalSegment.EdgeCoordinateEntry)cursor.Current).coordinate == coordinate)
            {
                // Only one step is tried; the new value is not checked against the other entries.
                coordinate += (forward ? ((double)gridSpacing) : ((double)(-gridSpacing)));
                if (coordinate < min || coordinate >= max)
                {
                    coordinate = original;
                }
                found = true;
            }
            cursor.Next();
        }
        return coordinate;
    }
}
