/*
 * Assigns routing costs to edges that leave a hub node, and splits orthogonal routing segments
 * around a blocked span while keeping the routing graph consistent. Segments and graph nodes are
 * linked in both directions through nodeSegments and segmentNodeMap. Edge costs live in edgeData,
 * and each segment's side buckets in edgeFlags hold nodes whose own buckets in nodeAdjacencies
 * hold segments. A split first moves edge coordinate entries, side buckets and graph edges onto
 * the new segment, then shrinks the original, then links the lower and upper pieces to their
 * neighbours, and finally calls PruneNonIntersectingEdges on the original segment's node. Both
 * cost methods write a base value first and add port candidate costs last.
 */
using System;
using System.Collections.Generic;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

internal partial class OrthogonalEdgeRouter : LayoutStageBase
{
    /// <summary>
    /// Sorts the edges into four groups by the segment at each edge's far end, then picks in each
    /// group the one edge best aligned with the node centre. The chosen edge gets baseCost and
    /// every other edge in its group gets baseCost + offsetCost. For example, with baseCost 1 and
    /// offsetCost 3 the chosen edge costs 1 and its group mates cost 4, before port costs are
    /// added.
    /// </summary>
    private void DistributeEdgeOffsets(EdgeList edges, Node node, Node hubNode, Edge routedEdge, double baseCost, double offsetCost)
    {
        YPoint center = layoutGraph.GetCenter(node);
        // Index 0 is vertical with centre Y below center.Y, 1 is vertical at or past it, 2 is
        // horizontal with centre X below center.X, and 3 is horizontal at or past it. A segment
        // centred exactly on the node falls in group 1 or 3.
        var list = new EdgeList[4];
        for (var l = 0; l < 4; l++) list[l] = new EdgeList();
        for (var edgeCursor = edges.Edges(); edgeCursor.Ok; edgeCursor.Next())
        {
            Edge edge = edgeCursor.Edge;
            // Each edge must lead from hubNode to a node that maps to a RoutingPatch in nodeSegments,
            // or the cast and the IsVertical call below fail.
            var segment = (RoutingPatch)nodeSegments.Get(edge.Opposite(hubNode));
            if (segment.IsVertical())
            {
                if (segment.GetCenterY() < center.Y)
                    list[0].Add(edge);
                else
                    list[1].Add(edge);
            }
            else if (segment.GetCenterX() < center.X)
                list[2].Add(edge);
            else
                list[3].Add(edge);
        }

        // Holds the chosen edge for each group; it stays null for a group with no edges.
        var array = new Edge[4];
        for (var i = 0; i < 4; i++)
        {
            // Smallest endpoint distance seen so far in this group. Starting at infinity makes the
            // first candidate that does not span the centre win at once, and the strict
            // comparisons keep the earlier edge on a tie.
            var num = double.PositiveInfinity;
            for (var edgeCursor2 = list[i].Edges(); edgeCursor2.Ok; edgeCursor2.Next())
            {
                Edge edge2 = edgeCursor2.Edge;
                var candidate = (RoutingPatch)nodeSegments.Get(edge2.Opposite(hubNode));
                if (candidate.IsVertical())
                {
                    // A vertical segment whose X range contains center.X, with both ends
                    // inclusive, is a perfect match: it is taken, the scan of the group stops, and
                    // any pick made earlier by distance is replaced.
                    if (center.X >= candidate.startPoint.X && !(center.X > candidate.endPoint.X))
                    {
                        array[i] = edge2;
                        break;
                    }

                    // Otherwise the score is the smaller gap from center.X to either X end.
                    // Example: with center.X 50, a segment spanning X 10 to 30 gives gaps of 40
                    // and 20 and scores 20; a later segment spanning 55 to 70 scores 5 and
                    // replaces it.
                    var val = Math.Abs(center.X - candidate.startPoint.X);
                    var val2 = Math.Abs(center.X - candidate.endPoint.X);
                    if (val < num)
                    {
                        array[i] = edge2;
                        num = val;
                    }

                    if (val2 < num)
                    {
                        array[i] = edge2;
                        num = val2;
                    }
                }
                else
                {
                    // Same test for horizontal segments, comparing their Y range with center.Y.
                    if (center.Y >= candidate.startPoint.Y && !(center.Y > candidate.endPoint.Y))
                    {
                        array[i] = edge2;
                        break;
                    }

                    var val3 = Math.Abs(center.Y - candidate.startPoint.Y);
                    var val4 = Math.Abs(center.Y - candidate.endPoint.Y);
                    if (val3 < num)
                    {
                        array[i] = edge2;
                        num = val3;
                    }

                    if (val4 < num)
                    {
                        array[i] = edge2;
                        num = val4;
                    }
                }
            }

            // Every edge of the group gets a cost; only the chosen edge avoids the offset.
            for (var edgeCursor3 = list[i].Edges(); edgeCursor3.Ok; edgeCursor3.Next())
            {
                Edge edge3 = edgeCursor3.Edge;
                if (edge3 == array[i])
                    edgeData.SetDouble(edge3, baseCost);
                else
                    edgeData.SetDouble(edge3, baseCost + offsetCost);
            }
        }

        // When HasEdgeDataKey(node) holds, edges whose far segment is selected are overridden.
        // They get 0.0 if the routed edge ends at node (checked first, so a self-loop gets 0.0)
        // and 0.5 if it starts there. If node is neither end, they keep their group cost.
        if (HasEdgeDataKey(node))
            for (var edgeCursor4 = edges.Edges(); edgeCursor4.Ok; edgeCursor4.Next())
            {
                Edge edge4 = edgeCursor4.Edge;
                if (((RoutingPatch)nodeSegments.Get(edge4.Opposite(hubNode))).isSelected)
                {
                    if (routedEdge.Target == node)
                        edgeData.SetDouble(edge4, 0.0);
                    else if (routedEdge.Source == node)
                        edgeData.SetDouble(edge4, 0.5);
                }
            }

        // Runs last, so port candidate costs are added on top of the group costs and the overrides
        // alike.
        AddPortCosts(edges);
    }

    /// <summary>
    /// Gives every edge the same cost and then adds any port candidate cost, so these edges differ
    /// only by their port candidates.
    /// </summary>
    private void SetUniformEdgeOffsets(EdgeList edges, double cost)
    {
        for (var edgeCursor = edges.Edges(); edgeCursor.Ok; edgeCursor.Next())
        {
            Edge edge = edgeCursor.Edge;
            edgeData.SetDouble(edge, cost);
        }

        AddPortCosts(edges);
    }

    /// <summary>
    /// Adds each edge's PortCandidate.Cost to the double already stored in edgeData, and edges
    /// without a candidate keep their value. Because it reads the stored value, it belongs after
    /// the base cost is written, and calling it twice on the same edges adds the port cost twice.
    /// </summary>
    private void AddPortCosts(EdgeList edges)
    {
        for (var edgeCursor = edges.Edges(); edgeCursor.Ok; edgeCursor.Next())
        {
            Edge edge = edgeCursor.Edge;
            var portCandidate = (PortCandidate)edgePortCandidates[edge];
            if (portCandidate != null)
                edgeData.SetDouble(edge, edgeData.GetDouble(edge) + portCandidate.Cost);
        }
    }

    /// <summary>
    /// Registers segment with every node in list by appending it to one of that node's
    /// PortSideBuckets from nodeAdjacencies. The side code picks the bucket: 1 north, 2 south, 4
    /// east, 8 west, and 10, 20, 40 and 80 the matching Distant buckets. Code 3 and any other value
    /// add nothing. Each list item must be a Node with buckets registered for the Add to succeed.
    /// </summary>
    private void AddToSegmentList(YList list, RoutingPatch segment, sbyte side)
    {
        ICursor cursor = list.Cursor();
        while (cursor.Ok)
        {
            var node = (Node)cursor.Current;
            var buckets = (PortSideBuckets)nodeAdjacencies.Get(node);
            switch (side)
            {
                case 3:
                    break;
                case 10:
                    buckets.northDistant.Add(segment);
                    break;
                case 80:
                    buckets.westDistant.Add(segment);
                    break;
                case 8:
                    buckets.west.Add(segment);
                    break;
                case 40:
                    buckets.eastDistant.Add(segment);
                    break;
                case 1:
                    buckets.north.Add(segment);
                    break;
                case 2:
                    buckets.south.Add(segment);
                    break;
                case 20:
                    buckets.southDistant.Add(segment);
                    break;
                default:
                    // Side 4 is matched here; any other unmatched code falls through without
                    // effect.
                    if (side == 4) buckets.east.Add(segment);

                    break;
            }

            cursor.Next();
        }
    }

    /// <summary>
    /// Gives newSegment a fresh bucket set that carries only the old segment's lists for one side
    /// (8 west, 1 north, 2 south, 4 east). Each node in those lists gets newSegment in its
    /// opposite-side bucket, so nodes in the west lists see it in their east bucket. The lists are
    /// shared by reference, not copied, so later changes to a list show for both segments. Any
    /// other side code stores a bucket set with none of the old lists.
    /// </summary>
    private void TransferSegmentLists(RoutingPatch oldSegment, RoutingPatch newSegment, sbyte side)
    {
        var buckets = (PortSideBuckets)edgeFlags.Get(oldSegment);
        // If the old segment has no bucket set, newSegment gets none either.
        if (buckets == null) return;

        var newBuckets = new PortSideBuckets();
        switch (side)
        {
            case 8:
                newBuckets.west = buckets.west;
                newBuckets.westDistant = buckets.westDistant;
                AddToSegmentList(buckets.west, newSegment, 4);
                AddToSegmentList(buckets.westDistant, newSegment, 40);
                break;
            case 1:
                newBuckets.north = buckets.north;
                newBuckets.northDistant = buckets.northDistant;
                AddToSegmentList(buckets.north, newSegment, 2);
                AddToSegmentList(buckets.northDistant, newSegment, 20);
                break;
            case 2:
                newBuckets.south = buckets.south;
                newBuckets.southDistant = buckets.southDistant;
                AddToSegmentList(buckets.south, newSegment, 1);
                AddToSegmentList(buckets.southDistant, newSegment, 10);
                break;
            case 4:
                newBuckets.east = buckets.east;
                newBuckets.eastDistant = buckets.eastDistant;
                AddToSegmentList(buckets.east, newSegment, 8);
                AddToSegmentList(buckets.eastDistant, newSegment, 80);
                break;
        }

        ((RouteSegmentDataProvider)edgeFlags).SetValue(newSegment, newBuckets);
    }

    /// <summary>
    /// Creates a working-graph node for split, registers it in both nodeSegments and
    /// segmentNodeMap, and copies the edges of the original segment's node that still apply to the
    /// split. An edge to another segment's node is copied only when that segment's cross range
    /// overlaps the split's range with positive length. An edge to a node with no segment is always
    /// copied. Each copy keeps the original edge's edgeData value, and the original node keeps all
    /// of its edges.
    /// </summary>
    private void CreateSplitNode(RoutingPatch original, RoutingPatch split)
    {
        Node node = (Node)segmentNodeMap.Get(original);
        Node node2 = workingGraph.CreateNode();
        nodeSegments.Set(node2, split);
        segmentNodeMap.SetValue(split, node2);
        var num = split.GetStartCoordinate();
        var num2 = split.GetEndCoordinate();
        for (var edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
        {
            Edge edge = edgeCursor.Edge;
            Node node3 = edge.Opposite(node);
            var segment = (RoutingPatch)nodeSegments.Get(node3);
            if (segment != null)
            {
                // Open-interval overlap test. A split spanning 0 to 100 keeps a neighbour crossing
                // 50 to 150 but drops one crossing 100 to 150, because segments that only touch at
                // an end do not count.
                if (!(segment.GetCrossStartCoordinate() >= num2) && !(segment.GetCrossEndCoordinate() <= num))
                {
                    var edge2 = workingGraph.CreateEdge(node2, node3);
                    edgeData.Set(edge2, edgeData.Get(edge));
                }
            }
            else
            {
                var edge3 = workingGraph.CreateEdge(node2, node3);
                edgeData.Set(edge3, edgeData.Get(edge));
            }
        }
    }

    /// <summary>
    /// Works like TransferSegmentLists, but the side is chosen by axis and end. Vertical with
    /// lowerSide takes the north lists and vertical otherwise the south lists; horizontal with
    /// lowerSide takes the west lists and otherwise the east lists. Each node in the moved lists
    /// gets newSegment in its opposite-side bucket.
    /// </summary>
    private void TransferSegmentsToNode(RoutingPatch oldSegment, RoutingPatch newSegment, bool vertical, bool lowerSide)
    {
        var buckets = (PortSideBuckets)edgeFlags.Get(oldSegment);
        if (buckets == null) return;

        var newBuckets = new PortSideBuckets();
        if (vertical)
        {
            if (lowerSide)
            {
                newBuckets.north = buckets.north;
                newBuckets.northDistant = buckets.northDistant;
                AddToSegmentList(buckets.north, newSegment, 2);
                AddToSegmentList(buckets.northDistant, newSegment, 20);
            }
            else
            {
                newBuckets.south = buckets.south;
                newBuckets.southDistant = buckets.southDistant;
                AddToSegmentList(buckets.south, newSegment, 1);
                AddToSegmentList(buckets.southDistant, newSegment, 10);
            }
        }
        else if (lowerSide)
        {
            newBuckets.west = buckets.west;
            newBuckets.westDistant = buckets.westDistant;
            AddToSegmentList(buckets.west, newSegment, 4);
            AddToSegmentList(buckets.westDistant, newSegment, 40);
        }
        else
        {
            newBuckets.east = buckets.east;
            newBuckets.eastDistant = buckets.eastDistant;
            AddToSegmentList(buckets.east, newSegment, 8);
            AddToSegmentList(buckets.eastDistant, newSegment, 80);
        }

        ((RouteSegmentDataProvider)edgeFlags).SetValue(newSegment, newBuckets);
    }

    /// <summary>
    /// Moves both side pairs along one axis: north and south for a vertical segment, west and east
    /// otherwise. It uses the same shared lists and opposite-side registration as the other
    /// transfer methods. The split methods call it for the strip that keeps the old segment's full
    /// length.
    /// </summary>
    private void TransferSegmentListsByDirection(RoutingPatch oldSegment, RoutingPatch newSegment, bool vertical)
    {
        var buckets = (PortSideBuckets)edgeFlags.Get(oldSegment);
        if (buckets == null) return;

        var newBuckets = new PortSideBuckets();
        if (vertical)
        {
            newBuckets.north = buckets.north;
            newBuckets.northDistant = buckets.northDistant;
            AddToSegmentList(buckets.north, newSegment, 2);
            AddToSegmentList(buckets.northDistant, newSegment, 20);
            newBuckets.south = buckets.south;
            newBuckets.southDistant = buckets.southDistant;
            AddToSegmentList(buckets.south, newSegment, 1);
            AddToSegmentList(buckets.southDistant, newSegment, 10);
        }
        else
        {
            newBuckets.west = buckets.west;
            newBuckets.westDistant = buckets.westDistant;
            AddToSegmentList(buckets.west, newSegment, 4);
            AddToSegmentList(buckets.westDistant, newSegment, 40);
            newBuckets.east = buckets.east;
            newBuckets.eastDistant = buckets.eastDistant;
            AddToSegmentList(buckets.east, newSegment, 8);
            AddToSegmentList(buckets.eastDistant, newSegment, 80);
        }

        ((RouteSegmentDataProvider)edgeFlags).SetValue(newSegment, newBuckets);
    }

    /// <summary>
    /// Hands over to newSegment the edge coordinate entries of oldSegment whose coordinate lies in
    /// newSegment's half-open range [start, end). For each such entry, the edge's EdgeRouteInfo is
    /// read from edgeInfoMap and both of its point lists are scanned. Every port binding still
    /// owned by oldSegment is given to newSegment, and the entry moves across. Example: if
    /// newSegment spans 0 to 50, entries at 0 and 49.5 move and an entry at 50 stays.
    /// </summary>
    private void RedirectSegmentEdges(RoutingPatch oldSegment, RoutingPatch newSegment)
    {
        var orthogonal = (OrthogonalSegment)oldSegment;
        // A segment without edge coordinates has nothing to move.
        if (!orthogonal.HasEdgeCoordinates()) return;

        for (var cursor = orthogonal.GetEdgeCoordinates().Cursor(); cursor.Ok; cursor.Next())
        {
            var entry = (OrthogonalSegment.EdgeCoordinateEntry)cursor.Current;
            if (!(entry.coordinate >= newSegment.GetStartCoordinate()) || !(entry.coordinate < newSegment.GetEndCoordinate()))
                continue;

            var info = (EdgeRouteInfo)edgeInfoMap.Get(entry.edge);
            // The true and false point lists are handled the same way; either one may be null and
            // is then skipped.
            var list = info.GetPoints(true);
            if (list != null)
                for (var listCell = list.FirstCell; listCell != null; listCell = list.SuccCell(listCell))
                {
                    var binding = (EdgeRouteInfo.PortBinding)listCell.Info;
                    if (oldSegment != binding.owner) continue;
                    binding.owner = newSegment;
                    orthogonal.RemoveEdgeCoordinateEntry(entry);
                    ((OrthogonalSegment)newSegment).InsertEdgeCoordinate(entry);
                }

            list = info.GetPoints(false);
            if (list == null) continue;
            for (var listCell = list.FirstCell; listCell != null; listCell = list.SuccCell(listCell))
            {
                var binding2 = (EdgeRouteInfo.PortBinding)listCell.Info;
                if (oldSegment != binding2.owner) continue;
                binding2.owner = newSegment;
                orthogonal.RemoveEdgeCoordinateEntry(entry);
                ((OrthogonalSegment)newSegment).InsertEdgeCoordinate(entry);
            }
        }
    }

    /// <summary>
    /// Same as RedirectSegmentEdges, except that only entries whose side equals the given side code
    /// move; in-range entries on other sides stay with oldSegment.
    /// </summary>
    private void RedirectMatchingSegmentEdges(RoutingPatch oldSegment, RoutingPatch newSegment, sbyte side)
    {
        var orthogonal = (OrthogonalSegment)oldSegment;
        if (!orthogonal.HasEdgeCoordinates()) return;

        for (var cursor = orthogonal.GetEdgeCoordinates().Cursor(); cursor.Ok; cursor.Next())
        {
            var entry = (OrthogonalSegment.EdgeCoordinateEntry)cursor.Current;
            if (entry.side != side || !(entry.coordinate >= newSegment.GetStartCoordinate()) ||
                !(entry.coordinate < newSegment.GetEndCoordinate()))
                continue;

            var info = (EdgeRouteInfo)edgeInfoMap.Get(entry.edge);
            var list = info.GetPoints(true);
            if (list != null)
                for (var listCell = list.FirstCell; listCell != null; listCell = list.SuccCell(listCell))
                {
                    var binding = (EdgeRouteInfo.PortBinding)listCell.Info;
                    if (oldSegment != binding.owner) continue;
                    binding.owner = newSegment;
                    orthogonal.RemoveEdgeCoordinateEntry(entry);
                    ((OrthogonalSegment)newSegment).InsertEdgeCoordinate(entry);
                }

            list = info.GetPoints(false);
            if (list == null) continue;
            for (var listCell = list.FirstCell; listCell != null; listCell = list.SuccCell(listCell))
            {
                var binding2 = (EdgeRouteInfo.PortBinding)listCell.Info;
                if (oldSegment != binding2.owner) continue;
                binding2.owner = newSegment;
                orthogonal.RemoveEdgeCoordinateEntry(entry);
                ((OrthogonalSegment)newSegment).InsertEdgeCoordinate(entry);
            }
        }
    }

    /// <summary>
    /// Checks the lower piece of a split, the interval from bounds[0] to bounds[1]. It returns true
    /// and collapses the piece onto bounds[0] when the piece is empty or inverted. With checkSpace
    /// it does the same when the piece is too small: under one grid cell in grid routing, otherwise
    /// narrower than twice the clearance. Example: with clearance 5, bounds 0 and 8 give a width of
    /// 8, below 10, so bounds[1] becomes 0 and the result is true; bounds 0 and 12 return false
    /// unchanged.
    /// </summary>
    private bool ClampLowerInterval(double[] bounds, bool checkSpace)
    {
        if (bounds[1] <= bounds[0])
        {
            bounds[1] = bounds[0];
            return true;
        }

        if (!checkSpace) return false;

        if (isGridRouting)
        {
            if (CountGridCells(bounds[0], bounds[1]) < 1)
            {
                bounds[1] = bounds[0];
                return true;
            }
        }
        else if (bounds[1] - bounds[0] < 2.0 * clearance)
        {
            bounds[1] = bounds[0];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Mirror of ClampLowerInterval for the upper piece from bounds[2] to bounds[3]; collapsing
    /// moves bounds[2] up to bounds[3].
    /// </summary>
    private bool ClampUpperInterval(double[] bounds, bool checkSpace)
    {
        if (bounds[2] >= bounds[3])
        {
            bounds[2] = bounds[3];
            return true;
        }

        if (!checkSpace) return false;

        if (isGridRouting)
        {
            if (CountGridCells(bounds[2], bounds[3]) < 1)
            {
                bounds[2] = bounds[3];
                return true;
            }
        }
        else if (bounds[3] - bounds[2] < 2.0 * clearance)
        {
            bounds[2] = bounds[3];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Links segment, in both directions, to every segment in list whose cross range overlaps it
    /// with positive length. segment records the other on its atStart end, and the other records
    /// segment on its opposite end. Segments that only touch are not linked.
    /// </summary>
    private void LinkOverlappingSegments(OrthogonalSegment segment, YList list, bool atStart)
    {
        ICursor cursor = list.Cursor();
        while (cursor.Ok)
        {
            var other = (OrthogonalSegment)cursor.Current;
            if (!(other.GetCrossStartCoordinate() >= segment.GetCrossEndCoordinate()) && !(other.GetCrossEndCoordinate() <= segment.GetCrossStartCoordinate()))
            {
                segment.AddSegment(atStart, other);
                other.AddSegment(!atStart, segment);
            }

            cursor.Next();
        }
    }

    /// <summary>
    /// Closes the slack at both ends of a segment by moving its neighbours' facing ends into it.
    /// Each side is handled only when its slack is positive and neighbours are recorded there. For
    /// each neighbour, the links on its facing end are saved and cleared, and that end moves by the
    /// slack. Lower and upper pieces are split off where the neighbour's cross range reaches past
    /// this segment's GetStartCost or GetEndCost, and then relinked to the neighbour and to the
    /// saved links.
    /// </summary>
    private void ResolveSegmentOverlaps(RoutingPatch segment)
    {
        var orthogonal = (OrthogonalSegment)segment;
        // Example: a start coordinate of 40 and a lower bound of 30 give a lower slack of 10, so a
        // vertical segment's start neighbour has its end pulled back from X 100 to X 90.
        var num = orthogonal.GetStartCoordinate() - orthogonal.GetLowerBound();
        var num2 = orthogonal.GetUpperBound() - orthogonal.GetEndCoordinate();
        YList list = null;
        // array holds X values and array2 holds Y values, ordered lower outer, lower cut, upper
        // cut, upper outer; the clamp methods and split calls use the same layout.
        var array = new double[4];
        var array2 = new double[4];
        if (num > 0.0 && orthogonal.startNeighbors != null)
        {
            if (segment.IsVertical())
            {
                ICursor cursor = orthogonal.startNeighbors.Cursor();
                while (cursor.Ok)
                {
                    var neighbor = (OrthogonalSegment)cursor.Current;
                    // The neighbour's end links are copied before they are cleared, so the split
                    // pieces can be linked to them afterwards.
                    list = new YList(neighbor.endSegments);
                    neighbor.ReplaceSegment(false, null);
                    neighbor.ClearSegments(false);
                    var newEnd = new YPoint(neighbor.endPoint.X - num, neighbor.endPoint.Y);
                    array[0] = neighbor.startPoint.X;
                    array[1] = newEnd.X;
                    array[2] = neighbor.endPoint.X;
                    array[3] = neighbor.endPoint.X;
                    array2[0] = neighbor.startPoint.Y;
                    array2[1] = orthogonal.GetStartCost();
                    array2[2] = orthogonal.GetEndCost();
                    array2[3] = neighbor.endPoint.Y;
                    // A lower piece is split off only when the neighbour's cross range starts
                    // below this segment's GetStartCost value, and an upper piece only when it
                    // ends above GetEndCost. The neighbour and each piece are joined at the
                    // neighbour's end and the piece's start.
                    if (neighbor.GetCrossStartCoordinate() < orthogonal.GetStartCost())
                    {
                        var lowerSplit = (OrthogonalSegment)CreateVerticalSplit(neighbor, array, array2, true);
                        neighbor.AddSegment(false, lowerSplit);
                        lowerSplit.AddSegment(true, neighbor);
                        LinkOverlappingSegments(lowerSplit, list, false);
                    }

                    if (neighbor.GetCrossEndCoordinate() > orthogonal.GetEndCost())
                    {
                        var upperSplit = (OrthogonalSegment)CreateHorizontalSplit(neighbor, array, array2, true);
                        neighbor.AddSegment(false, upperSplit);
                        upperSplit.AddSegment(true, neighbor);
                        LinkOverlappingSegments(upperSplit, list, false);
                    }

                    // The new end is written only after the pieces are created, so the split calls
                    // still see the neighbour's old end point.
                    neighbor.endPoint = newEnd;
                    cursor.Next();
                }
            }
            else
            {
                // Horizontal case: the same steps with X and Y swapped. The end's Y moves back by
                // the slack, and false is passed to the split calls.
                ICursor cursor2 = orthogonal.startNeighbors.Cursor();
                while (cursor2.Ok)
                {
                    var neighbor2 = (OrthogonalSegment)cursor2.Current;
                    list = new YList(neighbor2.endSegments);
                    neighbor2.ReplaceSegment(false, null);
                    neighbor2.ClearSegments(false);
                    var newEnd2 = new YPoint(neighbor2.endPoint.X, neighbor2.endPoint.Y - num);
                    array2[0] = neighbor2.startPoint.Y;
                    array2[1] = newEnd2.Y;
                    array2[2] = neighbor2.endPoint.Y;
                    array2[3] = neighbor2.endPoint.Y;
                    array[0] = neighbor2.startPoint.X;
                    array[1] = orthogonal.GetStartCost();
                    array[2] = orthogonal.GetEndCost();
                    array[3] = neighbor2.endPoint.X;
                    if (neighbor2.GetCrossStartCoordinate() < orthogonal.GetStartCost())
                    {
                        var lowerSplit2 = (OrthogonalSegment)CreateVerticalSplit(neighbor2, array, array2, false);
                        neighbor2.AddSegment(false, lowerSplit2);
                        lowerSplit2.AddSegment(true, neighbor2);
                        LinkOverlappingSegments(lowerSplit2, list, false);
                    }

                    if (neighbor2.GetCrossEndCoordinate() > orthogonal.GetEndCost())
                    {
                        var upperSplit2 = (OrthogonalSegment)CreateHorizontalSplit(neighbor2, array, array2, false);
                        neighbor2.AddSegment(false, upperSplit2);
                        upperSplit2.AddSegment(true, neighbor2);
                        LinkOverlappingSegments(upperSplit2, list, false);
                    }

                    neighbor2.endPoint = newEnd2;
                    cursor2.Next();
                }
            }
        }

        // End side: neighbours past this segment have their start moved forward by the upper
        // slack, and their links are saved, cleared and rebuilt on their start end instead.
        if (num2 > 0.0 && orthogonal.endNeighbors != null)
        {
            if (segment.IsVertical())
            {
                ICursor cursor3 = orthogonal.endNeighbors.Cursor();
                while (cursor3.Ok)
                {
                    var neighbor3 = (OrthogonalSegment)cursor3.Current;
                    list = new YList(neighbor3.startSegments);
                    neighbor3.ReplaceSegment(true, null);
                    neighbor3.ClearSegments(true);
                    var newStart = new YPoint(neighbor3.startPoint.X + num2, neighbor3.startPoint.Y);
                    array[0] = neighbor3.startPoint.X;
                    array[1] = neighbor3.startPoint.X;
                    array[2] = newStart.X;
                    array[3] = neighbor3.endPoint.X;
                    array2[0] = neighbor3.startPoint.Y;
                    array2[1] = orthogonal.GetStartCost();
                    array2[2] = orthogonal.GetEndCost();
                    array2[3] = neighbor3.endPoint.Y;
                    if (neighbor3.GetCrossStartCoordinate() < orthogonal.GetStartCost())
                    {
                        var lowerSplit3 = (OrthogonalSegment)CreateVerticalSplit(neighbor3, array, array2, true);
                        neighbor3.AddSegment(true, lowerSplit3);
                        lowerSplit3.AddSegment(false, neighbor3);
                        LinkOverlappingSegments(lowerSplit3, list, true);
                    }

                    if (neighbor3.GetCrossEndCoordinate() > orthogonal.GetEndCost())
                    {
                        var upperSplit3 = (OrthogonalSegment)CreateHorizontalSplit(neighbor3, array, array2, true);
                        neighbor3.AddSegment(true, upperSplit3);
                        upperSplit3.AddSegment(false, neighbor3);
                        LinkOverlappingSegments(upperSplit3, list, true);
                    }

                    neighbor3.startPoint = newStart;
                    cursor3.Next();
                }
            }
            else
            {
                ICursor cursor4 = orthogonal.endNeighbors.Cursor();
                while (cursor4.Ok)
                {
                    var neighbor4 = (OrthogonalSegment)cursor4.Current;
                    list = new YList(neighbor4.startSegments);
                    neighbor4.ReplaceSegment(true, null);
                    neighbor4.ClearSegments(true);
                    var newStart2 = new YPoint(neighbor4.startPoint.X, neighbor4.startPoint.Y + num2);
                    array2[0] = neighbor4.startPoint.Y;
                    array2[1] = neighbor4.startPoint.Y;
                    array2[2] = newStart2.Y;
                    array2[3] = neighbor4.endPoint.Y;
                    array[0] = neighbor4.startPoint.X;
                    array[1] = orthogonal.GetStartCost();
                    array[2] = orthogonal.GetEndCost();
                    array[3] = neighbor4.endPoint.X;
                    if (neighbor4.GetCrossStartCoordinate() < orthogonal.GetStartCost())
                    {
                        var lowerSplit4 = (OrthogonalSegment)CreateVerticalSplit(neighbor4, array, array2, false);
                        neighbor4.AddSegment(true, lowerSplit4);
                        lowerSplit4.AddSegment(false, neighbor4);
                        LinkOverlappingSegments(lowerSplit4, list, true);
                    }

                    if (neighbor4.GetCrossEndCoordinate() > orthogonal.GetEndCost())
                    {
                        var upperSplit4 = (OrthogonalSegment)CreateHorizontalSplit(neighbor4, array, array2, false);
                        neighbor4.AddSegment(true, upperSplit4);
                        upperSplit4.AddSegment(false, neighbor4);
                        LinkOverlappingSegments(upperSplit4, list, true);
                    }

                    neighbor4.startPoint = newStart2;
                    cursor4.Next();
                }
            }
        }

        // Runs once every neighbour has been adjusted and relinked, on this segment's own node.
        PruneNonIntersectingEdges((Node)segmentNodeMap.Get(segment));
    }

    /// <summary>
    /// Cuts a vertical segment around the span from start to end, which must share one X. Along Y,
    /// the parts below min Y minus the separation and above max Y plus the separation become lower
    /// and upper pieces if they pass the space check. Across X, the strips on either side of
    /// start.X plus or minus the separation decide the shape. If both strips exist, a new segment
    /// takes the low-X strip at full height and the original keeps the high-X strip; if only one
    /// exists, the original shrinks to it.
    /// </summary>
    private void SplitVerticalSegment(RoutingPatch segment, YPoint start, YPoint end)
    {
        if (start.X != end.X)
            throw new ArgumentException("Segment is not vertical.");

        var array = new double[4];
        var array2 = new double[4];
        var node = (Node)segmentNodeMap.Get(segment);
        // Example: for a segment spanning X 0 to 100 and Y 0 to 200, a span from (50,80) to
        // (50,120) and a separation of 5, array2 becomes 0, 75, 125, 200 and array becomes 0, 45,
        // 55, 100, provided the space checks pass.
        var num = Math.Min(start.Y, end.Y);
        var num3 = Math.Max(start.Y, end.Y);
        var num2 = GetSeparation();
        array2[0] = segment.startPoint.Y;
        array2[1] = num - num2;
        // flag is true when no lower Y piece remains and flag2 when no upper one remains; both
        // apply the space check.
        var flag = ClampLowerInterval(array2, true);
        array2[2] = num3 + num2;
        array2[3] = segment.endPoint.Y;
        var flag2 = ClampUpperInterval(array2, true);
        array[0] = segment.startPoint.X;
        array[1] = start.X - num2;
        // The X strips are only tested for being empty, not for size: flag3 means there is no
        // low-X strip and flag4 that there is no high-X strip.
        var flag3 = ClampLowerInterval(array, false);
        array[2] = start.X + num2;
        array[3] = segment.endPoint.X;
        var flag4 = ClampUpperInterval(array, false);
        OrthogonalSegment split = null;
        YList list = null;
        // Both strips exist, so the new segment spans X array[0] to array[1] over the whole Y
        // range. Edge entries, side buckets and graph edges move to it first. The split then takes
        // over the original's start links, and the original's start moves to X array[2]. In the
        // example, the split covers X 0 to 45 and the original X 55 to 100.
        if (!flag3 && !flag4)
        {
            split = new OrthogonalSegment(array[0], array2[0], array[1], array2[3], true);
            RedirectSegmentEdges(segment, split);
            TransferSegmentListsByDirection(segment, split, true);
            CreateSplitNode(segment, split);
            var orthogonal = (OrthogonalSegment)segment;
            orthogonal.ReplaceSegment(true, split);
            split.SpliceSegments(true, orthogonal.startSegments);
            var newStart = new YPoint(array[2], array2[0]);
            segment.startPoint = newStart;
        }
        else if (flag3)
        {
            var orthogonal2 = (OrthogonalSegment)segment;
            list = new YList(orthogonal2.startSegments);
            orthogonal2.ReplaceSegment(true, null);
            orthogonal2.ClearSegments(true);
            var newStart2 = new YPoint(array[2], array2[0]);
            segment.startPoint = newStart2;
        }
        else
        {
            var orthogonal3 = (OrthogonalSegment)segment;
            list = new YList(orthogonal3.endSegments);
            orthogonal3.ReplaceSegment(false, null);
            orthogonal3.ClearSegments(false);
            var newEnd = new YPoint(array[1], array2[3]);
            segment.endPoint = newEnd;
        }

        // Creates the lower Y piece unless it was collapsed. If both strips exist, the piece is
        // linked between the split and the original. Otherwise it joins the original at the
        // trimmed end and records, one way only, the saved links whose cross range overlaps it.
        if (!flag)
        {
            var part = (OrthogonalSegment)CreateVerticalSplit(segment, array, array2, true);
            if (!flag3 && !flag4)
            {
                split.AddSegment(false, part);
                part.AddSegment(true, split);
                part.AddSegment(false, (OrthogonalSegment)segment);
                ((OrthogonalSegment)segment).AddSegment(true, part);
            }
            else if (!flag3)
            {
                ((OrthogonalSegment)segment).AddSegment(false, part);
                part.AddSegment(true, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, false);
            }
            else
            {
                ((OrthogonalSegment)segment).AddSegment(true, part);
                part.AddSegment(false, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, true);
            }
        }

        // The upper Y piece is linked by the same three rules as the lower piece.
        if (!flag2)
        {
            var part = (OrthogonalSegment)CreateHorizontalSplit(segment, array, array2, true);
            if (!flag3 && !flag4)
            {
                split.AddSegment(false, part);
                part.AddSegment(true, split);
                part.AddSegment(false, (OrthogonalSegment)segment);
                ((OrthogonalSegment)segment).AddSegment(true, part);
            }
            else if (!flag3)
            {
                ((OrthogonalSegment)segment).AddSegment(false, part);
                part.AddSegment(true, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, false);
            }
            else
            {
                ((OrthogonalSegment)segment).AddSegment(true, part);
                part.AddSegment(false, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, true);
            }
        }

        // Pruning comes last, once every piece is linked, on the original segment's node.
        PruneNonIntersectingEdges((Node)segmentNodeMap.Get(segment));
    }

    /// <summary>
    /// Like LinkOverlappingSegments but one way only: segment records the overlapping others on its
    /// atStart end, and their own links are left unchanged.
    /// </summary>
    private void LinkCrossingSegments(OrthogonalSegment segment, YList list, bool atStart)
    {
        ICursor cursor = list.Cursor();
        while (cursor.Ok)
        {
            var other = (OrthogonalSegment)cursor.Current;
            if (!(other.GetCrossStartCoordinate() >= segment.GetCrossEndCoordinate()) && !(other.GetCrossEndCoordinate() <= segment.GetCrossStartCoordinate()))
                segment.AddSegment(atStart, other);

            cursor.Next();
        }
    }

    /// <summary>
    /// Horizontal counterpart of SplitVerticalSegment with the axes swapped. The space-checked
    /// pieces lie left and right along X, and the strips lie below and above start.Y. When both
    /// strips exist, the new segment takes the low-Y strip at full width and the original keeps the
    /// high-Y strip.
    /// </summary>
    private void SplitHorizontalSegment(RoutingPatch segment, YPoint start, YPoint end)
    {
        if (start.Y != end.Y)
            throw new ArgumentException("Segment is not horizontal.");

        var array = new double[4];
        var array2 = new double[4];
        var node = (Node)segmentNodeMap.Get(segment);
        var num = Math.Min(start.X, end.X);
        var num3 = Math.Max(start.X, end.X);
        double num2;
        // The separation is half the grid spacing in grid routing and the clearance otherwise. For
        // example, a grid spacing of 10 leaves a gap of 5 on each side of the span.
        if (isGridRouting)
            num2 = gridSpacing / 2.0;
        else
            num2 = clearance;

        array[0] = segment.startPoint.X;
        array[1] = num - num2;
        var flag = ClampLowerInterval(array, true);
        array[2] = num3 + num2;
        array[3] = segment.endPoint.X;
        var flag2 = ClampUpperInterval(array, true);
        array2[0] = segment.startPoint.Y;
        array2[1] = start.Y - num2;
        var flag3 = ClampLowerInterval(array2, false);
        array2[2] = start.Y + num2;
        array2[3] = segment.endPoint.Y;
        var flag4 = ClampUpperInterval(array2, false);
        OrthogonalSegment split = null;
        YList list = null;
        if (!flag3 && !flag4)
        {
            // New segment from (array[0], array2[0]) to (array[3], array2[1]), covering the full X
            // range over the low-Y strip.
            split = new OrthogonalSegment(array[0], array2[0], array[3], array2[1], false);
            RedirectSegmentEdges(segment, split);
            TransferSegmentListsByDirection(segment, split, false);
            CreateSplitNode(segment, split);
            var orthogonal = (OrthogonalSegment)segment;
            orthogonal.ReplaceSegment(true, split);
            split.SpliceSegments(true, orthogonal.startSegments);
            var newStart = new YPoint(array[0], array2[2]);
            segment.startPoint = newStart;
        }
        else if (flag3)
        {
            var orthogonal2 = (OrthogonalSegment)segment;
            list = new YList(orthogonal2.startSegments);
            orthogonal2.ReplaceSegment(true, null);
            orthogonal2.ClearSegments(true);
            var newStart2 = new YPoint(array[0], array2[2]);
            segment.startPoint = newStart2;
        }
        else
        {
            var orthogonal3 = (OrthogonalSegment)segment;
            list = new YList(orthogonal3.endSegments);
            orthogonal3.ReplaceSegment(false, null);
            orthogonal3.ClearSegments(false);
            var newEnd = new YPoint(array[3], array2[1]);
            segment.endPoint = newEnd;
        }

        if (!flag)
        {
            var part = (OrthogonalSegment)CreateVerticalSplit(segment, array, array2, false);
            if (!flag3 && !flag4)
            {
                split.AddSegment(false, part);
                part.AddSegment(true, split);
                part.AddSegment(false, (OrthogonalSegment)segment);
                ((OrthogonalSegment)segment).AddSegment(true, part);
            }
            else if (!flag3)
            {
                ((OrthogonalSegment)segment).AddSegment(false, part);
                part.AddSegment(true, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, false);
            }
            else
            {
                ((OrthogonalSegment)segment).AddSegment(true, part);
                part.AddSegment(false, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, true);
            }
        }

        if (!flag2)
        {
            var part = (OrthogonalSegment)CreateHorizontalSplit(segment, array, array2, false);
            if (!flag3 && !flag4)
            {
                split.AddSegment(false, part);
                part.AddSegment(true, split);
                part.AddSegment(false, (OrthogonalSegment)segment);
                ((OrthogonalSegment)segment).AddSegment(true, part);
            }
            else if (!flag3)
            {
                ((OrthogonalSegment)segment).AddSegment(false, part);
                part.AddSegment(true, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, false);
            }
            else
            {
                ((OrthogonalSegment)segment).AddSegment(true, part);
                part.AddSegment(false, (OrthogonalSegment)segment);
                LinkCrossingSegments(part, list, true);
            }
        }

        PruneNonIntersectingEdges((Node)segmentNodeMap.Get(segment));
    }
}
