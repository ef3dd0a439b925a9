internal partial class OrthogonalEdgeRouter : zaldaNia.Layout.LayoutStageBase {
    /// <summary>
    /// Picks the affected edges with the most crossings for rerouting. A crossing is charged only
    /// to the edge whose route info has the lower Index, the one routed first, so edges with equal
    /// Index never count against each other. Returns an empty list when no affected edge has a
    /// crossing.
    /// </summary>
    internal virtual zaldaNia.Algorithms.EdgeList SelectEdgesToReroute() {
        // Counts are indexed by Edge.Index across the whole graph, so every unaffected edge keeps
        // a count of zero.
        int[] crossingCounts = new int[layoutGraph.E];
        zaldaNia.Algorithms.IDataProvider affected = layoutGraph.GetDataProvider(AffectedEdgesKey());
        // The array is filled from its last slot backward, one slot per affected edge, so every
        // slot is set only when the graph holds exactly candidateEdges.Count affected edges. The
        // later sort reorders the whole array.
        int slot = candidateEdges.Count;
        zaldaNia.Algorithms.Edge[] edges = new zaldaNia.Algorithms.Edge[slot];
        System.Collections.Generic.IList<object> verticalSpans, horizontalSpans;
        System.Collections.Generic.IComparer<object> spanComparer;
        OrthogonalEdgeRouter.EdgeSpan lowerKey, upperKey;
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            if (affected.GetBool(edgeCursor.Edge)) {
                slot = slot - 1;
                edges[slot] = edgeCursor.Edge;
            }
            edgeCursor.Next();
        }
        // Both lists take the edge count as initial capacity. They hold one entry per path piece,
        // so they can grow beyond it.
        verticalSpans = new ObjectArrayList(layoutGraph.E);
        horizontalSpans = new ObjectArrayList(layoutGraph.E);
        for (int i = 0; i < edges.Length; i++) {
            zaldaNia.Algorithms.Edge edge = edges[i];
            // The point list is used up below. The last point is popped, adjusted and put back.
            // The first point is popped and replaced by the adjusted source end. The span loop
            // then walks every piece from source to target.
            zaldaNia.Algorithms.YList path = layoutGraph.GetPathList(edge);
            // The target end is moved onto the border of the target node's box, on the side from
            // which the point before it arrives. Example: a box at X=100 with Width 40 and a
            // previous point at X=80 moves the end to (100, Y). The tests run left, right, above,
            // below, and the first match wins. If the previous point lies within the box's X and Y
            // ranges, the end is left as it is.
            zaldaNia.Algorithms.Geometry.YPoint current = (zaldaNia.Algorithms.Geometry.YPoint)path.PopLast();
            zaldaNia.Algorithms.Geometry.YPoint next = (zaldaNia.Algorithms.Geometry.YPoint)path.Last;
            zaldaNia.Layout.INodeLayout nodeLayout = layoutGraph.GetLayout(edge.Target);
            if (next.X < nodeLayout.X) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X, current.Y);
            } else if (next.X > nodeLayout.X + nodeLayout.Width) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X + nodeLayout.Width, current.Y);
            } else if (next.Y < nodeLayout.Y) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(current.X, nodeLayout.Y);
            } else if (next.Y > nodeLayout.Y + nodeLayout.Height) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(current.X, nodeLayout.Y + nodeLayout.Height);
            }
            // Re-adding makes the clipped end the last point again, so the span loop reaches it
            // last.
            path.Add(current);
            // The source end gets the same clipping, judged by the path's next point. The clipped
            // point is not put back into the list; it becomes the start of the first span.
            current = (zaldaNia.Algorithms.Geometry.YPoint)path.Pop();
            next = (zaldaNia.Algorithms.Geometry.YPoint)path.First;
            nodeLayout = layoutGraph.GetLayout(edge.Source);
            if (next.X < nodeLayout.X) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X, current.Y);
            } else if (next.X > nodeLayout.X + nodeLayout.Width) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X + nodeLayout.Width, current.Y);
            } else if (next.Y < nodeLayout.Y) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(current.X, nodeLayout.Y);
            } else if (next.Y > nodeLayout.Y + nodeLayout.Height) {
                current = new zaldaNia.Algorithms.Geometry.YPoint(current.X, nodeLayout.Y + nodeLayout.Height);
            }
            // Each pass turns two consecutive points into one span and shortens the list, so n
            // points left after the pop give n spans counted from the clipped source.
            while (!path.IsEmpty()) {
                next = (zaldaNia.Algorithms.Geometry.YPoint)path.Pop();
                OrthogonalEdgeRouter.EdgeSpan span = new OrthogonalEdgeRouter.EdgeSpan(current, next, edge);
                // A span counts as vertical only when its X values differ by less than
                // MinGapTolerance. Every other span, sloped ones included, goes to the horizontal
                // list.
                if (System.Math.Abs(current.X - next.X) < MinGapTolerance) {
                    verticalSpans.Add(span);
                } else {
                    horizontalSpans.Add(span);
                }
                current = next;
            }
        }
        // Only the horizontal spans are sorted, because each vertical span is tested against a
        // slice of them found by binary search with this same comparer.
        spanComparer = new OrthogonalEdgeRouter.SpanStartComparer();
        ListUtilities.SortWithComparer(horizontalSpans, spanComparer);
        // These two search keys are reused for every vertical span. Only their start is set below,
        // to the vertical span's lower and upper end points.
        lowerKey = new OrthogonalEdgeRouter.EdgeSpan(null, null, null);
        upperKey = new OrthogonalEdgeRouter.EdgeSpan(null, null, null);
        zaldaNia.Algorithms.EdgeList result;
        double maxCount;
        for (int v = 0; v < verticalSpans.Count; v++) {
            OrthogonalEdgeRouter.EdgeSpan vertical = (OrthogonalEdgeRouter.EdgeSpan)verticalSpans[v];
            // The route index of the vertical span's edge decides below which of two crossing
            // edges is charged.
            int verticalIndex = ((EdgeRouteInfo)edgeInfoMap.Get(vertical.edge)).Index;
            double x = vertical.start.X;
            double minY, maxY;
            // The ends are put in ascending Y order. That way lowerKey and upperKey frame the span
            // from its smaller to its larger Y, whichever way the path ran.
            if (vertical.start.Y < vertical.end.Y) {
                minY = vertical.start.Y;
                maxY = vertical.end.Y;
                lowerKey.start = vertical.start;
                upperKey.start = vertical.end;
            } else {
                minY = vertical.end.Y;
                maxY = vertical.start.Y;
                lowerKey.start = vertical.end;
                upperKey.start = vertical.start;
            }
            // A negative result encodes the insertion point as -(point)-1, the usual binary search
            // convention. Example: -3 becomes index 2.
            int from = ListUtilities.BinarySearch(horizontalSpans, lowerKey, spanComparer);
            if (from < 0) {
                from = -from - 1;
            }
            int to = ListUtilities.BinarySearch(horizontalSpans, upperKey, spanComparer);
            if (to < 0) {
                to = -to - 1;
            }
            // The slice [from, to) only narrows the candidates. The checks inside still test the Y
            // and X ranges themselves.
            for (int h = from; h < to; h++) {
                OrthogonalEdgeRouter.EdgeSpan horizontal = (OrthogonalEdgeRouter.EdgeSpan)horizontalSpans[h];
                // Both tests are strict. A horizontal span lying exactly at minY or maxY, such as
                // one meeting the vertical span at a corner, is not counted.
                if (!(horizontal.start.Y <= minY) && !(horizontal.start.Y >= maxY)) {
                    double minX = horizontal.start.X;
                    double maxX = horizontal.end.X;
                    // The swap gives minX ≤ maxX for spans that run right to left.
                    if (minX > maxX) {
                        maxX = horizontal.start.X;
                        minX = horizontal.end.X;
                    }
                    // The X test is strict as well, so a horizontal span that merely ends on the
                    // vertical line is not a crossing.
                    if (minX < x && maxX > x) {
                        int horizontalIndex = ((EdgeRouteInfo)edgeInfoMap.Get(horizontal.edge)).Index;
                        // Only the edge with the smaller route index is charged. When both indices
                        // are equal, nothing is counted.
                        if (verticalIndex > horizontalIndex) {
                            // Example: a vertical span with Index 3 and a horizontal span with
                            // Index 1 charge the horizontal span's edge.
                            crossingCounts[horizontal.edge.Index]++;
                        } else if (verticalIndex < horizontalIndex) {
                            crossingCounts[vertical.edge.Index]++;
                        }
                    }
                }
            }
        }
        // The loop below stops at the first edge with no crossings. It therefore relies on this
        // order placing edges with counts above zero ahead of those with zero.
        ArrayUtilities.SortArrayWithComparer(edges, new OrthogonalEdgeRouter.CrossingCountComparer(crossingCounts));
        result = new zaldaNia.Algorithms.EdgeList();
        // Example: 200 edges give a cap of 20, and 30 edges give the floor value of 5.
        maxCount = System.Math.Max(0.1 * layoutGraph.E, 5d);
        for (int i = 0; i < edges.Length; i++) {
            zaldaNia.Algorithms.Edge edge = edges[i];
            // The cap is checked before each add, so up to floor(maxCount)+1 edges are taken. With
            // a cap of 5 the loop still adds at Count 5 and stops at Count 6.
            if (crossingCounts[edge.Index] == 0 || result.Count > maxCount) {
                break;
            }
            result.Add(edge);
        }
        return result;
    }
    /// <summary>
    /// Returns the largest extent among the routing patches of the node's neighbors. The extent is
    /// measured along Y when the node's own patch is vertical and along X otherwise. Neighbors
    /// reached through out-edges and in-edges are both scanned, and self loops and neighbors
    /// without a patch are skipped. The result is 0 when nothing qualifies or every extent is
    /// negative, since the maximum starts at 0.
    /// </summary>
    private double GetMaxNeighborExtent(zaldaNia.Algorithms.Node node) {
        double maxExtent = 0d;
        // The node's own patch is read without a null check, so any node passed here needs an
        // entry in nodeSegments.
        bool vertical = ((RoutingPatch)nodeSegments.Get(node)).IsVertical();
        double extent;
        for (zaldaNia.Algorithms.Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge) {
            if (!outEdge.SelfLoop) {
                RoutingPatch neighbor = (RoutingPatch)nodeSegments.Get(outEdge.Opposite(node));
                if (neighbor != null) {
                    extent = vertical ? neighbor.endPoint.Y - neighbor.startPoint.Y : neighbor.endPoint.X - neighbor.startPoint.X;
                    if (extent > maxExtent) {
                        maxExtent = extent;
                    }
                }
            }
        }
        for (zaldaNia.Algorithms.Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge) {
            if (!inEdge.SelfLoop) {
                RoutingPatch neighbor = (RoutingPatch)nodeSegments.Get(inEdge.Opposite(node));
                if (neighbor != null) {
                    extent = vertical ? neighbor.endPoint.Y - neighbor.startPoint.Y : neighbor.endPoint.X - neighbor.startPoint.X;
                    if (extent > maxExtent) {
                        maxExtent = extent;
                    }
                }
            }
        }
        return maxExtent;
    }
    /// <summary>
    /// Builds the edge sequence from start through middle to end out of two chains. edgeOfNodeMap
    /// gives, for each node, the edge leading back toward start. nodeEdgeAfter gives the edge
    /// leading on toward end. Each chain has to lead to its end node.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList CollectPathEdges(zaldaNia.Algorithms.Node start, zaldaNia.Algorithms.Node middle, zaldaNia.Algorithms.Node end) {
        zaldaNia.Algorithms.Node current;
        zaldaNia.Algorithms.Edge edge;
        zaldaNia.Algorithms.EdgeList path = new zaldaNia.Algorithms.EdgeList();
        current = middle;
        while (current != start) {
            edge = (zaldaNia.Algorithms.Edge)edgeOfNodeMap.Get(current);
            path.Add(edge);
            current = edge.Opposite(current);
        }
        // The backward walk collects edges from middle toward start. Reversing them gives
        // start-to-middle order before the forward part is appended. When middle is start, this
        // part is empty.
        path.Reverse();
        current = middle;
        while (current != end) {
            edge = (zaldaNia.Algorithms.Edge)nodeEdgeAfter.Get(current);
            path.Add(edge);
            current = edge.Opposite(current);
        }
        return path;
    }
    /// <summary>
    /// Replaces the edge's path with a simple orthogonal route between its absolute port points and
    /// stores it with SetPath.
    /// </summary>
    private void RouteEdgePath(zaldaNia.Algorithms.Edge edge) {
        zaldaNia.Algorithms.Node source = edge.Source;
        zaldaNia.Algorithms.Node target = edge.Target;
        zaldaNia.Algorithms.YList points = new zaldaNia.Algorithms.YList();
        zaldaNia.Algorithms.Geometry.YPoint sourcePoint = layoutGraph.GetSourcePointAbs(edge);
        zaldaNia.Algorithms.Geometry.YPoint targetPoint = layoutGraph.GetTargetPointAbs(edge);
        points.Add(sourcePoint);
        // A self loop leaves the port vertically and comes back horizontally, staying at least 10
        // units away from the box. It runs below the box when the source port lies below the
        // node's center, else above. It runs right of the box when the target port lies right of
        // center, else left. Example: a box at Y=0 with Height 40, a source port at Y=40 and a
        // distance of 10 give y=50.
        if (edge.SelfLoop) {
            double distance = System.Math.Max(10d, baseDistance);
            zaldaNia.Layout.INodeLayout nodeLayout = layoutGraph.GetLayout(source);
            double y = sourcePoint.Y > layoutGraph.GetCenterY(source) ? nodeLayout.Y + nodeLayout.Height + distance : nodeLayout.Y - distance;
            nodeLayout = layoutGraph.GetLayout(target);
            double x = targetPoint.X > layoutGraph.GetCenterX(target) ? nodeLayout.X + nodeLayout.Width + distance : nodeLayout.X - distance;
            points.Add(new zaldaNia.Algorithms.Geometry.YPoint(sourcePoint.X, y));
            points.Add(new zaldaNia.Algorithms.Geometry.YPoint(x, y));
            points.Add(new zaldaNia.Algorithms.Geometry.YPoint(x, targetPoint.Y));
        } else if (sourcePoint.X != targetPoint.X && sourcePoint.Y != targetPoint.Y) {
            points.Add(new zaldaNia.Algorithms.Geometry.YPoint(sourcePoint.X, targetPoint.Y));
        }
        points.Add(targetPoint);
        layoutGraph.SetPath(edge, points);
    }
    /// <summary>
    /// Finds the routing patch on a given side of a node whose range holds the coordinate. The side
    /// code picks both the bucket lists and the node coordinate used: 8 and 4 read the west and
    /// east lists with the node's X, and 1 and 2 read the north and south lists with its Y.
    /// </summary>
    private RoutingPatch FindSegmentAt(zaldaNia.Algorithms.Node node, double coordinate, sbyte side) {
        zaldaNia.Algorithms.YList nearSegments, distantSegments;
        double nodeCoordinate, bestDistance;
        bool found = false;
        RoutingPatch candidate;
        RoutingPatch result = null;
        PortSideBuckets buckets = (PortSideBuckets)nodeAdjacencies.Get(node);
        nearSegments = null;
        distantSegments = null;
        nodeCoordinate = 0d;
        bestDistance = 0d;
        switch (side) {
        case 8:
            nearSegments = buckets.west;
            distantSegments = buckets.westDistant;
            nodeCoordinate = layoutGraph.GetX(node);
            break;
        case 1:
            nearSegments = buckets.north;
            distantSegments = buckets.northDistant;
            nodeCoordinate = layoutGraph.GetY(node);
            break;
        case 2:
            nearSegments = buckets.south;
            distantSegments = buckets.southDistant;
            nodeCoordinate = layoutGraph.GetY(node);
            break;
        case 4:
            nearSegments = buckets.east;
            distantSegments = buckets.eastDistant;
            nodeCoordinate = layoutGraph.GetX(node);
            break;
        case 3:
            break;
        }
        // In the near list, the first patch whose range contains the coordinate, ends included,
        // wins. The found flag ends the scan on the next pass.
        zaldaNia.Algorithms.ICursor nearCursor = nearSegments.Cursor();
        while (nearCursor.Ok) {
            if (found) {
                break;
            }
            candidate = (RoutingPatch)nearCursor.Current;
            if (coordinate >= candidate.GetStartCoordinate() && coordinate <= candidate.GetEndCoordinate()) {
                result = candidate;
                found = true;
            }
            nearCursor.Next();
        }
        // Starting at the largest value means the first fitting distant patch is always accepted.
        bestDistance = double.MaxValue;
        // Only when no near patch fits is the distant list searched. It looks for the fitting
        // patch whose cross start lies closest to the node's coordinate, and because the test uses
        // ≤, a tie goes to the later patch. The result stays null if no patch contains the
        // coordinate.
        if (!found) {
            zaldaNia.Algorithms.ICursor distantCursor = distantSegments.Cursor();
            while (distantCursor.Ok) {
                candidate = (RoutingPatch)distantCursor.Current;
                if (coordinate >= candidate.GetStartCoordinate() && coordinate <= candidate.GetEndCoordinate() && System.Math.Abs(nodeCoordinate - candidate.GetCrossStartCoordinate()) <= bestDistance) {
                    bestDistance = System.Math.Abs(nodeCoordinate - candidate.GetCrossStartCoordinate());
                    result = candidate;
                }
                distantCursor.Next();
            }
        }
        return result;
    }
    /// <summary>
    /// Returns the grid lines in [start, end), offset by the grid origin's X when vertical is true
    /// and by its Y otherwise. Example with origin 0, spacing 10, start 15 and end 40: first rounds
    /// down to 10 and is raised to 20, and last rounds down to 40 and, not being below end, drops
    /// to 30, giving 20 and 30. For start 12 and end 18, first is 20 and last is 10, so the list
    /// comes back empty.
    /// </summary>
    private zaldaNia.Algorithms.YList GetGridPositions(double start, double end, bool vertical) {
        zaldaNia.Algorithms.YList positions = null;
        double origin = vertical ? gridOrigin.X : gridOrigin.Y;
        double first = LangSupport.TruncateToInt(System.Math.Floor((start - origin) / gridSpacing)) * gridSpacing + origin;
        if (first < start) {
            first += gridSpacing;
        }
        double last = LangSupport.TruncateToInt(System.Math.Floor((end - origin) / gridSpacing)) * gridSpacing + origin;
        if (last >= end) {
            last -= gridSpacing;
        }
        if (first >= start && last < end) {
            positions = new zaldaNia.Algorithms.YList();
            double position = first;
            while (position <= last) {
                positions.Add(position);
                position += gridSpacing;
            }
        }
        return positions;
    }
    private zaldaNia.Algorithms.YList GetGridPositionsFor(RoutingPatch segment) {
        return GetGridPositions(segment.GetStartCoordinate(), segment.GetEndCoordinate(), segment.IsVertical());
    }
    /// <summary>
    /// Counts the grid positions of the segment that already hold an edge. A position within 0.5 of
    /// a recorded edge coordinate counts and is removed from the list, so it is counted once even
    /// when several edge coordinates lie near it. Returns 0 when the segment records no edge
    /// coordinates.
    /// </summary>
    private int CountCoveredPositions(RoutingPatch segment) {
        int covered = 0;
        // The cast requires the patch to be an OrthogonalSegment.
        OrthogonalSegment orthogonal = (OrthogonalSegment)segment;
        if (orthogonal.HasEdgeCoordinates()) {
            zaldaNia.Algorithms.YList positions = GetGridPositionsFor(orthogonal);
            if (positions != null) {
                zaldaNia.Algorithms.ICursor entryCursor = orthogonal.GetEdgeCoordinates().Cursor();
                while (entryCursor.Ok) {
                    // Once every position is taken, further edge coordinates cannot raise the
                    // count, so the scan stops early.
                    if (positions.IsEmpty()) {
                        break;
                    }
                    double edgeCoordinate = ((OrthogonalSegment.EdgeCoordinateEntry)entryCursor.Current).coordinate;
                    zaldaNia.Algorithms.ICursor positionCursor = positions.Cursor();
                    while (positionCursor.Ok) {
                        double position = LangSupport.ConvertToDouble((System.IConvertible)positionCursor.Current);
                        if (System.Math.Abs(edgeCoordinate - position) <= 0.5) {
                            positions.RemoveAt(positionCursor);
                            covered++;
                        }
                        positionCursor.Next();
                    }
                    entryCursor.Next();
                }
            }
        }
        return covered;
    }
    /// <summary>
    /// Counts multiples of gridSpacing in [start, end), with the grid anchored at 0 rather than at
    /// gridOrigin. Example with spacing 10: start 15 and end 40 give cells 1 and 4, the exact end
    /// takes 1 away, and the result is 2 (20 and 30). Start 20 and end 35 give 3 − 2 plus 1 for the
    /// exact start, which is again 2 (20 and 30).
    /// </summary>
    private int CountGridCells(double start, double end) {
        int correction = 0;
        double startCell = start / gridSpacing;
        startCell = System.Math.Floor(startCell);
        // The exact-hit tests compare doubles with ==, so a start or end that only nearly sits on
        // a grid line is not treated as on it.
        if (start - startCell * gridSpacing == 0d) {
            correction++;
        }
        double endCell = end / gridSpacing;
        endCell = System.Math.Floor(endCell);
        if (end - endCell * gridSpacing == 0d) {
            correction--;
        }
        return LangSupport.TruncateToInt(endCell - startCell) + correction;
    }
    /// <summary>
    /// Checks each segment in the list for room for another route. For each one without room, it
    /// raises every edge at its segment node to ForcedWeight and, when allowMultipleDistances is
    /// set, marks that node in nodeBends. Returns false for an empty list or when any segment
    /// fails, and true otherwise.
    /// </summary>
    private bool MarkOverlappingSegments(zaldaNia.Algorithms.YList segments, bool skipFirst, bool skipLast) {
        if (segments.IsEmpty()) {
            return false;
        }
        zaldaNia.Algorithms.Node segmentNode;
        // A selected first or last segment is always left out, whatever skipFirst or skipLast say.
        RoutingPatch segment = (RoutingPatch)segments.First;
        if (segment.isSelected) {
            skipFirst = true;
        }
        segment = (RoutingPatch)segments.Last;
        if (segment.isSelected) {
            skipLast = true;
        }
        int index, end;
        bool allFit = true;
        if (isGridRouting) {
            // The range [index, end) drops the first and/or last element as requested. Null
            // entries are passed over.
            index = skipFirst ? 1 : 0;
            end = segments.Count - (skipLast ? 1 : 0);
            for (; index < end; index++) {
                segment = (RoutingPatch)segments.ElementAt(index);
                if (segment != null) {
                    segmentNode = (zaldaNia.Algorithms.Node)segmentNodeMap.Get(segment);
                    // In grid mode a segment fits when at least one of its grid lines is still
                    // free. The lines in its range minus those already taken by edges must come to
                    // at least 1.
                    if (CountGridCells(segment.GetStartCoordinate(), segment.GetEndCoordinate()) - CountCoveredPositions(segment) < 1) {
                        zaldaNia.Algorithms.IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
                        while (edgeCursor.Ok) {
                            edgeData.SetDouble(edgeCursor.Edge, ForcedWeight);
                            edgeCursor.Next();
                        }
                        if (allowMultipleDistances) {
                            nodeBends.SetBool(segmentNode, true);
                        }
                        allFit = false;
                    }
                }
            }
        } else {
            // Outside grid mode a segment needs a length of 2 × clearance. Example with clearance
            // 10: a length of 8 is below 11 and fails at once, a length of 15 gets a
            // TryShiftSegment for the missing 5, and 20 or more passes.
            double requiredLength = 2d * clearance;
            index = skipFirst ? 1 : 0;
            end = segments.Count - (skipLast ? 1 : 0);
            for (; index < end; index++) {
                segment = (RoutingPatch)segments.ElementAt(index);
                if (segment != null) {
                    segmentNode = (zaldaNia.Algorithms.Node)segmentNodeMap.Get(segment);
                    if (segment.GetLength() < requiredLength) {
                        if (segment.GetLength() < clearance + 1d) {
                            zaldaNia.Algorithms.IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
                            while (edgeCursor.Ok) {
                                edgeData.SetDouble(edgeCursor.Edge, ForcedWeight);
                                edgeCursor.Next();
                            }
                            if (allowMultipleDistances) {
                                nodeBends.SetBool(segmentNode, true);
                            }
                            allFit = false;
                        } else if (!TryShiftSegment(segments, requiredLength, index)) {
                            zaldaNia.Algorithms.IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
                            while (edgeCursor.Ok) {
                                edgeData.SetDouble(edgeCursor.Edge, ForcedWeight);
                                edgeCursor.Next();
                            }
                            if (allowMultipleDistances) {
                                nodeBends.SetBool(segmentNode, true);
                            }
                            allFit = false;
                        }
                    }
                }
            }
        }
        return allFit;
    }
    /// <summary>
    /// Tries to let the segment grow to requiredLength by moving its ends into the neighbor
    /// segments at its start and end. On success it locks the segment, stores the range as start
    /// and end cost, and sets lower and upper bounds widened by the missing length. On failure it
    /// unlocks the segment and returns false.
    /// </summary>
    private bool TryShiftSegment(zaldaNia.Algorithms.YList segments, double requiredLength, int index) {
        double lower, upper;
        bool sourceBefore = false;
        bool targetBefore = false;
        OrthogonalSegment previous = null;
        OrthogonalSegment next = null;
        OrthogonalSegment segment = (OrthogonalSegment)segments.ElementAt(index);
        // At either end of the list there is no list neighbor on that side. Instead, the source or
        // target node's center is compared with the segment's center along the segment's axis to
        // tell which side that node lies on.
        if (index > 0) {
            previous = (OrthogonalSegment)segments.ElementAt(index - 1);
        } else if (segment.IsVertical()) {
            sourceBefore = layoutGraph.GetCenterY(sourceNode) < segment.GetCenterY();
        } else {
            sourceBefore = layoutGraph.GetCenterX(sourceNode) < segment.GetCenterX();
        }
        if (index < segments.Count - 1) {
            next = (OrthogonalSegment)segments.ElementAt(index + 1);
        } else if (segment.IsVertical()) {
            targetBefore = layoutGraph.GetCenterY(targetNode) < segment.GetCenterY();
        } else {
            targetBefore = layoutGraph.GetCenterX(targetNode) < segment.GetCenterX();
        }
        // With no list neighbors, the allowed range is the segment's own extent.
        if (previous == null && next == null) {
            if (segment.IsVertical()) {
                lower = segment.startPoint.Y;
                upper = segment.endPoint.Y;
            } else {
                lower = segment.startPoint.X;
                upper = segment.endPoint.X;
            }
        } else if (previous == null) {
            if (sourceBefore) {
                lower = segment.IsVertical() ? segment.startPoint.Y : segment.startPoint.X;
                if (next.IsVertical()) {
                    upper = System.Math.Max(next.startPoint.X, next.endPoint.X);
                } else {
                    upper = System.Math.Max(next.startPoint.Y, next.endPoint.Y);
                }
            } else {
                upper = segment.IsVertical() ? segment.endPoint.Y : segment.endPoint.X;
                if (next.IsVertical()) {
                    lower = System.Math.Min(next.startPoint.X, next.endPoint.X);
                } else {
                    lower = System.Math.Min(next.startPoint.Y, next.endPoint.Y);
                }
            }
        } else if (next == null) {
            if (targetBefore) {
                lower = segment.IsVertical() ? segment.startPoint.Y : segment.startPoint.X;
                if (previous.IsVertical()) {
                    upper = System.Math.Max(previous.startPoint.X, previous.endPoint.X);
                } else {
                    upper = System.Math.Max(previous.startPoint.Y, previous.endPoint.Y);
                }
            } else {
                upper = segment.IsVertical() ? segment.endPoint.Y : segment.endPoint.X;
                if (previous.IsVertical()) {
                    lower = System.Math.Min(previous.startPoint.X, previous.endPoint.X);
                } else {
                    lower = System.Math.Min(previous.startPoint.Y, previous.endPoint.Y);
                }
            }
        } else if (segment.IsVertical()) {
            lower = System.Math.Min(previous.startPoint.Y, next.startPoint.Y);
            upper = System.Math.Max(previous.endPoint.Y, next.endPoint.Y);
        } else {
            lower = System.Math.Min(previous.startPoint.X, next.startPoint.X);
            upper = System.Math.Max(previous.endPoint.X, next.endPoint.X);
        }
        // Example: a requiredLength of 20 and a length of 15 leave 5 to gain.
        double missing = requiredLength - segment.GetLength();
        double[] bounds = new double[2];
        bounds[0] = lower;
        bounds[1] = upper;
        zaldaNia.Algorithms.YList startNeighbors = new zaldaNia.Algorithms.YList();
        // A side offers slack only when its neighbors cover the whole range without a gap. The
        // slack is then the length of the shortest of those neighbors, and 0 otherwise.
        bool startFree = CollectFreeIntervals(segment, true, bounds, startNeighbors);
        double startSlack = 0d;
        if (startFree) {
            startSlack = GetMinimumLength(startNeighbors);
        }
        bounds[0] = lower;
        bounds[1] = upper;
        zaldaNia.Algorithms.YList endNeighbors = new zaldaNia.Algorithms.YList();
        bool endFree = CollectFreeIntervals(segment, false, bounds, endNeighbors);
        double endSlack = 0d;
        if (endFree) {
            endSlack = GetMinimumLength(endNeighbors);
        }
        // Both sides together must supply at least the missing length.
        if (startSlack + endSlack < missing) {
            segment.SetIsLocked(false);
            return false;
        }
        segment.SetIsLocked(true);
        segment.SetStartCost(bounds[0]);
        segment.SetEndCost(bounds[1]);
        // If neither side is enough alone, the side with less slack gives all of its slack and the
        // other side gives the rest. Example: missing 5, start slack 2, end slack 4 give a lower
        // bound of start − 2 and an upper bound of end + 3. The neighbors of both sides are
        // recorded.
        if (startSlack < missing && endSlack < missing) {
            if (startSlack < endSlack) {
                segment.SetLowerBound(segment.GetStartCoordinate() - startSlack);
                segment.SetUpperBound(segment.GetEndCoordinate() + (missing - startSlack));
            } else {
                segment.SetLowerBound(segment.GetStartCoordinate() - (missing - endSlack));
                segment.SetUpperBound(segment.GetEndCoordinate() + endSlack);
            }
            segment.SetStartNeighbors(startNeighbors);
            segment.SetEndNeighbors(endNeighbors);
        } else if (startSlack < missing) {
            segment.SetLowerBound(segment.GetStartCoordinate() - startSlack);
            segment.SetUpperBound(segment.GetEndCoordinate() + (missing - startSlack));
            segment.SetStartNeighbors(startNeighbors);
            segment.SetEndNeighbors(endNeighbors);
        } else if (endSlack < missing) {
            segment.SetLowerBound(segment.GetStartCoordinate() - (missing - endSlack));
            segment.SetUpperBound(segment.GetEndCoordinate() + endSlack);
            segment.SetStartNeighbors(startNeighbors);
            segment.SetEndNeighbors(endNeighbors);
        } else if (startSlack < endSlack) {
            segment.SetLowerBound(segment.GetStartCoordinate() - missing);
            segment.SetUpperBound(segment.GetEndCoordinate());
            segment.SetStartNeighbors(startNeighbors);
        } else {
            segment.SetLowerBound(segment.GetStartCoordinate());
            segment.SetUpperBound(segment.GetEndCoordinate() + missing);
            segment.SetEndNeighbors(endNeighbors);
        }
        return true;
    }
    /// <summary>
    /// Collects into neighbors the adjacent segments at the chosen end whose cross range overlaps
    /// the open interval (bounds[0], bounds[1]). Returns true only if they reach from bounds[0] or
    /// lower to bounds[1] or higher and their summed lengths are not less than that reach. Example
    /// with bounds [0, 10]: neighbors [0, 4] and [4, 10] give true, while [0, 4] and [6, 10] sum to
    /// 8 &lt; 10 and give false. The bounds array is only read.
    /// </summary>
    private bool CollectFreeIntervals(OrthogonalSegment segment, bool atStart, double[] bounds, zaldaNia.Algorithms.YList neighbors) {
        zaldaNia.Algorithms.YList adjacent = atStart ? segment.startSegments : segment.endSegments;
        double covered = 0d;
        // The starting values are inverted so that any overlapping neighbor replaces them. With no
        // neighbor, minStart stays at bounds[1], which fails the first test whenever bounds[1] >
        // bounds[0].
        double minStart = bounds[1];
        double maxEnd = bounds[0];
        zaldaNia.Algorithms.ICursor cursor = adjacent.Cursor();
        while (cursor.Ok) {
            OrthogonalSegment neighbor = (OrthogonalSegment)cursor.Current;
            double neighborStart = neighbor.GetCrossStartCoordinate();
            double neighborEnd = neighbor.GetCrossEndCoordinate();
            if (!(neighborEnd <= bounds[0]) && !(neighborStart >= bounds[1])) {
                // Overlapping neighbors are added whether or not the side turns out to be free.
                neighbors.Add(neighbor);
                if (neighborStart < minStart) {
                    minStart = neighborStart;
                }
                if (neighborEnd > maxEnd) {
                    maxEnd = neighborEnd;
                }
                covered += neighborEnd - neighborStart;
            }
            cursor.Next();
        }
        return !(minStart > bounds[0]) && maxEnd >= bounds[1] && !(covered < System.Math.Abs(maxEnd - minStart));
    }
    /// <summary>
    /// Returns the shortest length among the segments, or 0 for an empty list.
    /// </summary>
    private double GetMinimumLength(zaldaNia.Algorithms.YList segments) {
        if (segments.IsEmpty()) {
            return 0d;
        }
        double minimum = double.PositiveInfinity;
        zaldaNia.Algorithms.ICursor cursor = segments.Cursor();
        while (cursor.Ok) {
            double length = ((OrthogonalSegment)cursor.Current).GetLength();
            if (length < minimum) {
                minimum = length;
            }
            cursor.Next();
        }
        return minimum;
    }
    /// <summary>
    /// Checks one side recursively. A neighbor longer than requiredLength counts when its cross
    /// range overlaps the open interval of bounds. A shorter neighbor counts only if it, in turn,
    /// passes this test within its own cross range for the length still missing. The result is true
    /// when the counted ranges leave a gap, meaning their summed length is less than the distance
    /// from the smallest counted start to the largest counted end. Example: [0, 4] and [6, 10] sum
    /// to 8 &lt; 10.
    /// </summary>
    private bool HasFreeInterval(OrthogonalSegment segment, bool atStart, double[] bounds, double requiredLength) {
        zaldaNia.Algorithms.YList adjacent = atStart ? segment.startSegments : segment.endSegments;
        double covered = 0d;
        double minStart = segment.GetCrossEndCoordinate();
        double maxEnd = segment.GetCrossStartCoordinate();
        zaldaNia.Algorithms.ICursor cursor = adjacent.Cursor();
        while (cursor.Ok) {
            OrthogonalSegment neighbor = (OrthogonalSegment)cursor.Current;
            double neighborStart = neighbor.GetCrossStartCoordinate();
            double neighborEnd = neighbor.GetCrossEndCoordinate();
            if (neighbor.GetLength() > requiredLength) {
                if (!(neighborEnd <= bounds[0]) && !(neighborStart >= bounds[1])) {
                    if (neighborStart < minStart) {
                        minStart = neighborStart;
                    }
                    if (neighborEnd > maxEnd) {
                        maxEnd = neighborEnd;
                    }
                    covered += neighborEnd - neighborStart;
                }
            } else {
                double[] neighborBounds = new double[2];
                neighborBounds[0] = neighborStart;
                neighborBounds[1] = neighborEnd;
                // Example: a requiredLength of 20 and a neighbor of length 12 ask that neighbor's
                // own neighbors for 8.
                double remaining = requiredLength - neighbor.GetLength();
                if (HasFreeInterval(neighbor, atStart, neighborBounds, remaining)) {
                    if (neighborStart < minStart) {
                        minStart = neighborStart;
                    }
                    if (neighborEnd > maxEnd) {
                        maxEnd = neighborEnd;
                    }
                    covered += neighborEnd - neighborStart;
                }
            }
            cursor.Next();
        }
        return covered < maxEnd - minStart;
    }
    /// <summary>
    /// Works like MarkOverlappingSegments, but on every segment in the list with no ends skipped.
    /// In grid mode a segment fails only when its range holds no grid line at all; lines already
    /// taken by edges are not subtracted. Returns false for an empty list or when any segment
    /// fails.
    /// </summary>
    private bool MarkCrowdedSegments(zaldaNia.Algorithms.YList segments) {
        if (segments.IsEmpty()) {
            return false;
        }
        zaldaNia.Algorithms.Node segmentNode;
        RoutingPatch segment;
        bool allFit = true;
        if (isGridRouting) {
            zaldaNia.Algorithms.ICursor cursor = segments.Cursor();
            while (cursor.Ok) {
                segment = (RoutingPatch)cursor.Current;
                if (segment != null) {
                    segmentNode = (zaldaNia.Algorithms.Node)segmentNodeMap.Get(segment);
                    if (CountGridCells(segment.GetStartCoordinate(), segment.GetEndCoordinate()) < 1) {
                        zaldaNia.Algorithms.IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
                        while (edgeCursor.Ok) {
                            edgeData.SetDouble(edgeCursor.Edge, ForcedWeight);
                            edgeCursor.Next();
                        }
                        if (allowMultipleDistances) {
                            nodeBends.SetBool(segmentNode, true);
                        }
                        allFit = false;
                    }
                }
                cursor.Next();
            }
        } else {
            // Uses the same thresholds as the non-grid branch of MarkOverlappingSegments.
            // TryShiftSegment gets this same list and index, so it finds the segment's neighbors
            // by position in the list.
            double requiredLength = 2d * clearance;
            for (int index = 0; index < segments.Count; index++) {
                segment = (RoutingPatch)segments.ElementAt(index);
                if (segment != null) {
                    segmentNode = (zaldaNia.Algorithms.Node)segmentNodeMap.Get(segment);
                    if (segment.GetLength() < requiredLength) {
                        if (segment.GetLength() < clearance + 1d) {
                            zaldaNia.Algorithms.IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
                            while (edgeCursor.Ok) {
                                edgeData.SetDouble(edgeCursor.Edge, ForcedWeight);
                                edgeCursor.Next();
                            }
                            if (allowMultipleDistances) {
                                nodeBends.SetBool(segmentNode, true);
                            }
                            allFit = false;
                        } else if (!TryShiftSegment(segments, requiredLength, index)) {
                            zaldaNia.Algorithms.IEdgeCursor edgeCursor = segmentNode.GetEdgeCursor();
                            while (edgeCursor.Ok) {
                                edgeData.SetDouble(edgeCursor.Edge, ForcedWeight);
                                edgeCursor.Next();
                            }
                            if (allowMultipleDistances) {
                                nodeBends.SetBool(segmentNode, true);
                            }
                            allFit = false;
                        }
                    }
                }
            }
        }
        return allFit;
    }
    /// <summary>
    /// Sets 1 as the default edge weight. It then raises each working-graph edge whose source or
    /// target patch is too small and, with allowMultipleDistances, marks that node. Every node of
    /// workingGraph needs a patch in nodeSegments.
    /// </summary>
    private void MarkConflictingEdges() {
        edgeData.SetDefault(1d);
        zaldaNia.Algorithms.Edge edge;
        RoutingPatch sourceSegment, targetSegment;
        zaldaNia.Algorithms.IEdgeCursor edgeCursor;
        int targetCells;
        if (isGridRouting) {
            edgeCursor = workingGraph.GetEdgeCursor();
            while (edgeCursor.Ok) {
                edge = edgeCursor.Edge;
                sourceSegment = (RoutingPatch)nodeSegments.Get(edge.Source);
                targetSegment = (RoutingPatch)nodeSegments.Get(edge.Target);
                int sourceCells = CountGridCells(sourceSegment.GetStartCoordinate(), sourceSegment.GetEndCoordinate());
                targetCells = CountGridCells(targetSegment.GetStartCoordinate(), targetSegment.GetEndCoordinate());
                // The source is tested first. If both patches are too small, the edge is raised
                // once and only the source node is marked.
                if (sourceCells < 1) {
                    edgeData.SetDouble(edge, ForcedWeight);
                    if (allowMultipleDistances) {
                        nodeBends.SetBool(edge.Source, true);
                    }
                } else if (targetCells < 1) {
                    edgeData.SetDouble(edge, ForcedWeight);
                    if (allowMultipleDistances) {
                        nodeBends.SetBool(edge.Target, true);
                    }
                }
                edgeCursor.Next();
            }
            return;
        }
        // Outside grid mode a patch is too small below clearance + 1, and a selected patch never
        // counts as too small. Grid mode does not look at selection.
        double minLength = clearance + 1d;
        zaldaNia.Algorithms.IEdgeCursor cursor = workingGraph.GetEdgeCursor();
        while (cursor.Ok) {
            edge = cursor.Edge;
            sourceSegment = (RoutingPatch)nodeSegments.Get(edge.Source);
            targetSegment = (RoutingPatch)nodeSegments.Get(edge.Target);
            if (sourceSegment.GetLength() < minLength && !sourceSegment.isSelected) {
                edgeData.SetDouble(edge, ForcedWeight);
                if (allowMultipleDistances) {
                    nodeBends.SetBool(edge.Source, true);
                }
            } else if (targetSegment.GetLength() < minLength && !targetSegment.isSelected) {
                edgeData.SetDouble(edge, ForcedWeight);
                if (allowMultipleDistances) {
                    nodeBends.SetBool(edge.Target, true);
                }
            }
            cursor.Next();
        }
    }
    /// <summary>
    /// Undoes the raise for marked nodes whose segment now fits again: their edges go back to
    /// weight 1 and the mark is cleared. Outside grid mode, a node stays marked only while its
    /// segment is too short and not selected.
    /// </summary>
    private void ResetMarkedNodeEdges() {
        zaldaNia.Algorithms.INodeCursor nodeCursor;
        zaldaNia.Algorithms.Node node;
        RoutingPatch segment;
        zaldaNia.Algorithms.IEdgeCursor edgeCursor;
        zaldaNia.Algorithms.Edge edge;
        // In grid mode a marked node is released once its patch holds at least one grid line, the
        // reverse of the test in MarkConflictingEdges.
        if (isGridRouting) {
            nodeCursor = workingGraph.GetNodeCursor();
            while (nodeCursor.Ok) {
                node = nodeCursor.Node;
                if (nodeBends.GetBool(node)) {
                    segment = (RoutingPatch)nodeSegments.Get(node);
                    if (CountGridCells(segment.GetStartCoordinate(), segment.GetEndCoordinate()) >= 1) {
                        // Every edge at the node goes back to weight 1, whichever endpoint caused
                        // the raise.
                        edgeCursor = node.GetEdgeCursor();
                        while (edgeCursor.Ok) {
                            edge = edgeCursor.Edge;
                            edgeData.SetDouble(edge, 1d);
                            edgeCursor.Next();
                        }
                        nodeBends.SetBool(node, false);
                    }
                }
                nodeCursor.Next();
            }
            return;
        }
        double minLength = clearance + 1d;
        zaldaNia.Algorithms.INodeCursor cursor = workingGraph.GetNodeCursor();
        while (cursor.Ok) {
            zaldaNia.Algorithms.Node current = cursor.Node;
            if (nodeBends.GetBool(current)) {
                RoutingPatch currentSegment = (RoutingPatch)nodeSegments.Get(current);
                // The node is released when its patch is at least clearance + 1 long or is
                // selected, the reverse of the non-grid test in MarkConflictingEdges.
                if (!(currentSegment.GetLength() < minLength) || currentSegment.isSelected) {
                    zaldaNia.Algorithms.IEdgeCursor currentEdges = current.GetEdgeCursor();
                    while (currentEdges.Ok) {
                        zaldaNia.Algorithms.Edge currentEdge = currentEdges.Edge;
                        edgeData.SetDouble(currentEdge, 1d);
                        currentEdges.Next();
                    }
                    nodeBends.SetBool(current, false);
                }
            }
            cursor.Next();
        }
    }
}
