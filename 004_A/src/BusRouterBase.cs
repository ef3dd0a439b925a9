using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

internal abstract class BusRouterBase {
    private const sbyte NORTH = 0;
    private const sbyte EAST = 1;
    private const sbyte SOUTH = 2;
    private const sbyte WEST = 3;
    private const sbyte NONE = 4;

    private const double FRACTION = 0.4;

    private bool allSides;
    private bool cleanup = true;

    private double mindist;
    private int numberOfSegments;

    private Rectangle2D graphBounds;
    private Rectangle2D graphBBox;

    internal abstract YPoint GetPivotPoint();

    internal abstract bool UsesGridRouting();

    internal abstract double GetGridSpacing();

    /// <summary>
    /// Returns the minimum distance from a router grid line to an edge of a node. </summary>
    /// <returns> The minimum distance </returns>
    internal abstract double GetNodeDistance();

    /// <summary>
    /// Returns the minimum distance from a router grid line to another edge. </summary>
    /// <returns> The minimum distance </returns>
    internal abstract double GetEdgeDistance();

    internal virtual bool IsRoutingEnabled() {
        return cleanup;
    }

    internal virtual void SetRoutingEnabled(bool value) {
        cleanup = value;
    }

    internal virtual int GetMaxPathCount() {
        return numberOfSegments;
    }

    internal virtual void SetMaxPathCount(int value) {
        numberOfSegments = value;
    }

    internal virtual double GetMinimumSegmentLength() {
        return mindist;
    }

    internal virtual void SetMinimumSegmentLength(double value) {
        mindist = value;
    }

    /// <summary>
    /// Computes the line segments representing the free space for the given graph. </summary>
    /// <param name="graph"> The graph to compute the line segments for. </param>
    /// <param name="nodeCursor"> Specifies the nodes for which the free space has to be rated </param>
    /// <returns> the line segments representing the given free space </returns>
    internal virtual IList<object> RouteBusSegments(LayoutGraph graph, INodeCursor nodeCursor) {
        CalcBounds(graph, nodeCursor);

        bool[] vert = {true, false};

        IList<object>[] innerSegments = {
                                  new YList(), new YList()
                              };        // generatedLineSegments container

        GenerateSegments(graph, vert[0], innerSegments[0]);
        GenerateSegments(graph, vert[1], innerSegments[1]);


        IList<object>[] connected = {
                                  new YList(), new YList()
                              };       // lists for connected lineSegments

        ConnectSegments(innerSegments[0], connected[0], vert[0], UsesGridRouting());
        ConnectSegments(innerSegments[1], connected[1], vert[1], UsesGridRouting());

        // if free space is missing in one direction and grid routing is used,
        // search again without the grid.
        if(AreAllEmpty(connected) && UsesGridRouting()) {
            connected[0].Clear();
            connected[1].Clear();
            ConnectSegments(innerSegments[0], connected[0], vert[0], false);
            ConnectSegments(innerSegments[1], connected[1], vert[1], false);
        }

        // if free space is still missing, add a short segment at the center of the bounds
        if(AreAllEmpty(connected)) {
            DirectedSegment l = new DirectedSegment(graphBounds.CenterX - 10,
                graphBounds.CenterY, graphBounds.CenterX + 10,
                    graphBounds.CenterY);
            connected[0].Add(new BackboneSegment(l, true, graphBounds));
        }

        return CreateInitialSegments(graph, connected, nodeCursor);
    }


    /// <summary>
    /// Creates backbone segments from the longest of the given line segments. </summary>
    public virtual IList<object> ExtractSegments(LayoutGraph graph, IList<object>[] initSegments) {
        // The capacity covers up to numberOfSegments per direction for both directions.
        IList<object> tracks = new ObjectArrayList(2 * numberOfSegments);
        bool[] b = {true, false};
        for(int i = 0; i < b.Length; i++) {
            if(!CollectionExtensions.IsEmptyCollection<object>(initSegments[i])) {
                ListUtilities.SortWithComparer(initSegments[i], new EdgeLengthComparer());
                int delSegments = 0;

                IToggleable cursor = CollectionExtensions.AsIterator<object>(initSegments[i]);
                while(cursor.IsEnabled()) {
                    LineSegment segment = (LineSegment) cursor.GetValue();
                    // The first segment of each direction is always taken, even if shorter than
                    // the minimum length; after that the loop stops at the first short segment or
                    // once the count limit is reached, which the descending length order makes
                    // valid.
                    if((delSegments > 0) && ((segment.Length() < mindist) || (delSegments >= numberOfSegments))) {
                        break;
                    }
                    YPoint s = segment.FirstEndPoint;
                    YPoint t = segment.SecondEndPoint;
                    BackboneSegment line = new BackboneSegment(new DirectedSegment(s.X, s.Y, t.X, t.Y));
                    line.CreateNode(graph);
                    tracks.Add(line);
                    delSegments++;
                }
            }
        }
        return tracks;
    }

    /// <summary>
    /// Calculates the graph bounds and bounding box </summary>
    private void CalcBounds(LayoutGraph graph, INodeCursor nodeCursor) {
        graphBBox = LayoutGraphUtilities.GetBoundingBox(graph,nodeCursor);

        // The larger of the two distances is truncated to an int first, so fractional settings
        // lose their fractional part.
        int d = Math.Max(LangSupport.TruncateToInt(GetNodeDistance()), LangSupport.TruncateToInt(GetEdgeDistance()));

        // With grid routing the margin is one distance plus one grid step, otherwise twice the
        // distance; for d = 10 and spacing 5 that is 15 versus 20 on every side.
        double b = UsesGridRouting() ? d + GetGridSpacing() : 2 * d;
        graphBounds = new Rectangle2D(graphBBox.X - b, graphBBox.Y - b, graphBBox.Width + 2 * b,
            graphBBox.Height + 2 * b);
    }

    /// <summary>
    /// Collects the rectangles of free space within the graph bounds for the given sweep direction.
    /// </summary>
    private void GenerateSegments(LayoutGraph graph, bool vertical, IList<object> l) {
        RectangleCollector sweeper = new RectangleCollector(this, l);
        sweeper.ComputeFreeSpace(graph, vertical, graphBounds, graph.GetNodeCursor(), graph.GetEdgeCursor());
    }

    /// <summary>
    /// Creates a segment through each free space rectangle </summary>
    private void ConnectSegments(ICollection<object> segments, IList<object> restSegments, bool vert, bool grid) {
        IToggleable it = CollectionExtensions.AsIterator<object>(segments);
        while(it.IsEnabled()) {
            Rectangle2D gridrect = (Rectangle2D) it.GetValue();
            DirectedSegment segm = CreateSideSegment(gridrect, 0, vert, grid, GetPivotPoint(), GetGridSpacing());
            if(segm != null) {
                // A rectangle that does not touch the bounding box of the nodes lies entirely in
                // the margin and marks the segment as outer.
                bool outer = !graphBBox.Intersects(gridrect);
                restSegments.Add(new BackboneSegment(segm, outer, gridrect));
            }
        }
    }

    private IList<object> CreateInitialSegments(LayoutGraph graph, IList<object>[] segments,
        INodeCursor nodeCursor) {
        INodeMap map = graph.CreateNodeMap();

        ObjectArrayList list = new ObjectArrayList(2 * numberOfSegments);

        for(int i = 0; i < segments.Length; i++) {
            IList<object> dedges = segments[i];
            if(dedges.Count == 0) {
                continue;
            }

            ObjectArrayList anotherList = GetSideSegment(dedges);
            SortStrongestCrossings(graph, anotherList, nodeCursor, map);
            int segs = 0;

            for(int j = 0; j < anotherList.Count; j++) {
                BackboneSegment lSeg = (BackboneSegment) anotherList[j];
                // A segment is dropped once this direction has reached the count limit or when it
                // lies too close to an already chosen parallel segment; its helper node is removed
                // from the graph, so only kept segments keep a node.
                if(!((segs < numberOfSegments) && !AreConnected(list, lSeg))) {
                    graph.RemoveNode(lSeg.GetNode());
                    continue;
                }

                list.Add(lSeg);
                segs++;
            }

            // If every segment was rejected, the best rated one is kept anyway so each non-empty
            // direction contributes at least one segment; its node is already removed at this
            // point.
            if(segs == 0) {
                list.Add(anotherList[0]);
            }
        }

        // The final list mixes both directions and is ordered by rating, so the ratings in the map
        // must stay valid until this sort finishes and the map is disposed afterwards.
        ListUtilities.SortWithComparer(list, Comparator(map));
        graph.DisposeNodeMap(map);
        return list;
    }

    /// <summary>
    /// Returns the segments sorted by descending length. Segments that are not longer than the minimum
    /// length are left out, but at least one segment is kept. </summary>
    private ObjectArrayList GetSideSegment(IList<object> edges) {
        //sort edges according to their length
        ListUtilities.SortWithComparer(edges, new ConnectionLengthComparer());

        ObjectArrayList list = new ObjectArrayList(edges.Count);

        IToggleable it = CollectionExtensions.AsIterator<object>(edges);
        while(it.IsEnabled()) {
            BackboneSegment lSeg = (BackboneSegment) it.GetValue();

            //break if edge length is not larger than min length, but add at least one segment
            if((lSeg.GetLength() > mindist) || list.IsEmpty()) {
                list.Add(lSeg);
            } else {
                break;
            }
        }

        return list;
    }

    /// <summary>
    /// Rates each segment by its distance to the nodes and sorts the segments by that rating </summary>
    private void SortStrongestCrossings(LayoutGraph graph, IList<object> dedges, INodeCursor nodeCursor, INodeMap info) {
        if(CollectionExtensions.IsEmptyCollection<object>(dedges)) {
            return;
        }

        INodeMap map = graph.CreateNodeMap();
        // The node rectangles are cached once because the inner loop visits every node for every
        // segment.
        nodeCursor.ToFirst();
        while(nodeCursor.Ok) {
            map.Set(nodeCursor.Node, ToRectangle(graph.GetNodeLayout(nodeCursor.Node)));
            nodeCursor.Next();
        }

        // Each per-axis distance is capped at 40 percent of the bounds size, so far nodes cannot
        // outweigh near ones; with a width of 500 no node adds more than 200 along x.
        double gridx = 0.4 * graphBounds.Width;
        double gridy = 0.4 * graphBounds.Height;

        IToggleable iteratorResult1 = CollectionExtensions.AsIterator<object>(dedges);
        while(iteratorResult1.IsEnabled()) {
            BackboneSegment segment = (BackboneSegment) iteratorResult1.GetValue();
            // The segment gets a graph node here so the rating can be kept in a node map and read
            // by the comparer.
            segment.CreateNode(graph);

            double value = 0;

            nodeCursor.ToFirst();
            while(nodeCursor.Ok) {
                Rectangle2D rect = (Rectangle2D) map.Get(nodeCursor.Node);

                value += Math.Min(Math.Abs(FromTo(segment.GetBoundingBox(), rect, true)), gridx);
                value += Math.Min(Math.Abs(FromTo(segment.GetBoundingBox(), rect, false)), gridy);

                nodeCursor.Next();
            }
            // Rounding to the nearest whole number lets segments with nearly equal ratings compare
            // as equal and fall through to the later comparer criteria.
            info.SetDouble(segment.GetNode(), Math.Floor(value + 0.5));
        }
        graph.DisposeNodeMap(map);


        IComparer<object> comparator = Comparator(info);
        ListUtilities.SortWithComparer(dedges, comparator);
    }

    /// <summary>
    /// Returns true if an already chosen segment with the same orientation lies closer than twice the edge distance </summary>
    /// <param name="rect"> reference segment </param>
    private bool AreConnected(ICollection<object> chosen, BackboneSegment rect) {
        IToggleable it = CollectionExtensions.AsIterator<object>(chosen);
        while(it.IsEnabled()) {
            BackboneSegment r = (BackboneSegment) it.GetValue();
            // Both bounds are strict: with an edge distance of 5, a coordinate exactly 10 away
            // from a chosen one is accepted, anything closer is rejected.
            if((r.IsHorizontal() == rect.IsHorizontal()) && (r.GetCoordinate() - (2 * GetEdgeDistance()) < rect.GetCoordinate()) &&
               (!(rect.GetCoordinate() >= r.GetCoordinate() + (2 * GetEdgeDistance())))) {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Returns a new comparer that sorts segments by their rating, then by their placement and then by
    /// descending length.
    /// </summary>
    private IComparer<object> Comparator(INodeMap info) {
        return new NodeMapComparer(info);
    }

    /// <summary>
    /// Creates a segment that crosses the given rectangle at its center or along one of its sides </summary>
    /// <param name="box"> the rectangle the line is cut against </param>
    /// <param name="c"> the position of the new segment within the rectangle </param>
    /// <param name="v"> true, if the new segment is to be horizontal </param>
    internal static DirectedSegment CreateSideSegment(Rectangle2D box, sbyte c, bool v, bool grid, YPoint center,
        double minDist) {
        double x;
        bool vert;
        // Only case NORTH (0) follows the direction argument and crosses the rectangle at its
        // center; the other values place the segment on a side with a fixed orientation, and
        // anything above 4 yields null.
        switch(c) {
            case NORTH:
                vert = v;
                x = v ? Math.Ceiling(box.CenterY) : Math.Ceiling(box.CenterX);
                break;
            case EAST:
                x = Math.Floor(box.MaxX);
                vert = false;
                break;
            case SOUTH:
                x = Math.Floor(box.MaxY);
                vert = true;
                break;
            case WEST:
                x = Math.Ceiling(box.MinX);
                vert = false;
                break;
            case NONE:
                x = Math.Ceiling(box.MinY);
                vert = true;
                break;
            default:
                return null;

        }
        // Start and end are rounded inwards so the segment stays inside the rectangle.
        double start = vert ? Math.Ceiling(box.MinX) : Math.Ceiling(box.MinY);
        double end = vert ? Math.Floor(box.MaxX) : Math.Floor(box.MaxY);

        // align the segment to the grid
        if(grid) {
            int icrave = LangSupport.TruncateToInt(vert ? center.X : center.Y);

            double minB = vert ? box.MinY : box.MinX;
            double maxB = vert ? box.MaxY : box.MaxX;

            x = OrthogonalRouting.RoundWithinRange(x, icrave, minDist, minB, maxB);

            start = OrthogonalRouting.RoundToStepWithBias(start, icrave, minDist, true);
            end = OrthogonalRouting.RoundToStepWithBias(end, icrave, minDist, false);

            // The rounding helpers signal that no grid position fits within the rectangle by NaN,
            // and that case gives no segment.
            if(Double.IsNaN(x)) return null;

            if(Double.IsNaN(start)) return null;
            if(Double.IsNaN(end)) return null;

            if(end < start) return null;
        }

        if(vert) {
            return new DirectedSegment(start, x, end, x);
        } else {
            return new DirectedSegment(x, start, x, end);
        }
    }

    /// <summary>
    /// Returns the bounds of the given node layout. </summary>
    internal static Rectangle2D ToRectangle(INodeLayout info) {
        return new Rectangle2D(info.X,info.Y,info.Width,info.Height);
    }

    /// <summary>
    /// Returns true if the array is null or holds an empty collection. </summary>
    internal static bool AreAllEmpty(ICollection<object>[] l) {
        // A null array counts as empty, and one empty direction is enough to return true.
        if(l == null) {
            return true;
        }
        for(int i = 0; i < l.Length; i++) {
            if(CollectionExtensions.IsEmptyCollection<object>(l[i])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Calculates the distance between the given rectangles along one axis
    /// </summary>
    /// <param name="test">the Rectangle2D that is queried </param>
    /// <param name="obstacle">the Rectangle2D that is queried against </param>
    /// <param name="left">specifies whether the distance is measured along the x-axis.</param>
    /// <returns> the offset between the given rectangles </returns>
    private static double FromTo(Rectangle2D test, Rectangle2D obstacle, bool left) {
        double x1 = left ? test.X : test.Y;
        double x2 = left ? (test.X + test.Width):(test.Y + test.Height);

        double y1 = left ? obstacle.X : obstacle.Y;
        double y2 = left ? (obstacle.X + obstacle.Width) : (obstacle.Y + obstacle.Height);
        return OffsetTo(x1, x2, y1, y2);
    }

    /// <summary>
    /// Returns the signed distance between two intervals, or 0 if they overlap.
    /// </summary>
    /// <returns>
    /// Shortest distance from wnd1 to wnd2
    /// </returns>
    private static double OffsetTo(double wnd1_1, double wnd1_2, double wnd2_1, double wnd2_2) {
        // Negative when the obstacle lies before the test interval and positive when it lies
        // after; touching or overlapping intervals give 0.
        if(wnd2_2 < wnd1_1) {
            return wnd2_2 - wnd1_1;
        } else if(wnd1_2 < wnd2_1) {
            return wnd2_1 - wnd1_2;
        } else {
            return 0;
        }
    }

    private sealed class EdgeLengthComparer : IComparer<object> {
        public int Compare(object edge1, object edge2) {
            return -OrthogonalRouting.CompareValues(((LineSegment) edge1).Length(), ((LineSegment) edge2).Length());
        }
    }

    private sealed class RectangleCollector : FreeSpaceSweeper {
        private readonly IList<object> _l;

        public RectangleCollector(BusRouterBase outerInstance, IList<object> l) : base(outerInstance) {
            this._l = l;
        }

        protected override void AddRectangle(double x, double y, double width, double height) {
            _l.Add(new Rectangle2D(x, y, width, height));
        }
    }

    /// <summary>
    /// Sweeps over the graph and reports the rectangles of free space between nodes and edges.
    /// </summary>
    private abstract class FreeSpaceSweeper {
        private Rectangle2D graphBounds;
        private ObjectArrayList tobe;
        private bool vert;

        private readonly BusRouterBase parent;

        protected abstract void AddRectangle(double x, double y, double width, double height);

        protected FreeSpaceSweeper(BusRouterBase parent) {
            this.parent = parent;
        }

        internal void ComputeFreeSpace(LayoutGraph graph, bool vert, Rectangle2D bounds,
            INodeCursor nodes, IEdgeCursor edges) {
            nodes.ToFirst();
            edges.ToFirst();
            // Without nodes and edges no events exist and no rectangles are reported.
            if((nodes.Size == 0) && (edges.Size == 0)) {
                return;
            }
            this.vert = vert;
            graphBounds = bounds;

            // Each node may add up to four side rectangles and each edge several segments; the
            // list grows as needed, this is only a starting size.
            tobe = new ObjectArrayList((2 * nodes.Size + edges.Size + 2) * 2);
            AddNodeBounds(graph, nodes);
            AddEdgeBounds(graph, edges);

            double dist = 1;

            // The two outermost events lie one unit outside the bounds and span their full width,
            // so free space up to the border is closed and reported.
            if(vert) {
                SweepEvent begin = new SweepEvent(bounds.MaxX + dist, bounds.MinY, bounds.MaxY);
                tobe.Add(begin);
                tobe.Add(new SweepEvent(bounds.MinX - dist, begin));
            }
            else {
                SweepEvent begin = new SweepEvent(bounds.MaxY + dist, bounds.MinX, bounds.MaxX);
                tobe.Add(begin);
                tobe.Add(new SweepEvent(bounds.MinY - dist, begin));
            }

            ListUtilities.Sort(tobe);
            SkipList tree = new SkipList();
            // The two sentinel entries guarantee that FindFloor always finds a node and NextNode
            // is never null inside the span.
            tree.Insert(new SweepEntry(double.MinValue, double.MinValue));
            tree.Insert(new SweepEntry(double.MaxValue, double.MinValue));

            HashSet yIntervals = new HashSet();

            AbortHandler handler = AbortHandler.GetFromGraph(graph);
            for(int j = 0, jj = tobe.Count; j < jj; j++) {
                handler.Check();
                SweepEvent sweepEvent = (SweepEvent) tobe[j];
                SweepEntry e = new SweepEntry(sweepEvent.minValue, sweepEvent.coordinate);
                SkipList.SkipNode ns = tree.FindFloor(e);

                SkipList.SkipNode ds = ns;
                if(sweepEvent.IsOpen()) {
                    // An opening event reports free space from each stored entry it overlaps, up
                    // to the next entry or its own upper end.
                    while((ds != null) && ((SweepEntry) ds.Value()).coordinate < sweepEvent.maxValue) {
                        SweepEntry value = (SweepEntry) ds.Value();
                        AddInterval(yIntervals, sweepEvent, value, Math.Min(sweepEvent.maxValue,
                            ((SweepEntry) ds.NextNode().Value()).coordinate));

                        ds = ds.NextNode();
                    }
                    // The interval is added only after its free space is reported, so it does not
                    // hide that space.
                    yIntervals.TryAdd(sweepEvent);
                }
                else {
                    yIntervals.Remove(sweepEvent.parent);
                    // On closing, the span is written back into the tree, the upper end keeping
                    // the previous value, so later free space is measured from this position.
                    ds = tree.FindFloor(new SweepEntry(sweepEvent.maxValue, double.NaN));

                    double value = ((SweepEntry) ds.Value()).value;
                    SkipList.SkipNode zs = tree.InsertAfter(ns, e);
                    // If both inserts share a floor node, the second must follow the newly
                    // inserted entry to keep the order.
                    if(ns.Equals(ds)) {
                        ds = zs;
                    }
                    SkipList.SkipNode cs = tree.InsertAfter(ds, new SweepEntry(sweepEvent.maxValue, value));

                    if(!zs.NextNode().Equals(cs)) {
                        tree.Exchange(zs.NextNode(), cs.PreviousNode());
                    }
                }
            }
        }

        ///<summary> Adds the free space between the given entry and the current sweep position for the
        ///specified interval, leaving out the parts covered by the open intervals.
        ///</summary>
        ///<param name="yIntervals"> The currently open intervals.
        ///</param>
        ///<param name="start"> The entry where the free space begins.
        ///</param>
        ///<param name="end"> The upper end of this interval.
        ///</param>
        private void AddInterval(HashSet yIntervals, SweepEvent pos, SweepEntry start, double end) {
            double cx = Math.Max(pos.minValue, start.coordinate);

            // dy is the sweep distance since that entry was written and dx the width across it;
            // slivers below epsilon are ignored.
            double dy = pos.coordinate - start.value;
            double dx = end - cx;

            if((dy > OrthogonalRouting.Epsilon) && (dx > OrthogonalRouting.Epsilon)) {
                ObjectArrayList window = new ObjectArrayList();
                SweepBoundary first = new SweepBoundary(cx, true);
                window.Add(first);
                SweepBoundary last = new SweepBoundary(end, false);
                window.Add(last);

                IToggleable window1 = yIntervals.AsObjectCollection();
                while(window1.IsEnabled()) {
                    SweepEvent value = (SweepEvent) window1.GetValue();
                    window.Add(new SweepBoundary(value.minValue, true));
                    window.Add(new SweepBoundary(value.maxValue, false));
                }

                ListUtilities.Sort(window);

                bool done = false;
                double x = double.NaN;
                int depth = 0;
                for(int i = 0, jj = window.Count; i < jj; i++) {
                    SweepBoundary entry = (SweepBoundary) window[i];
                    // depth counts open intervals covering the current position; free space is
                    // only reported where it is zero.
                    if(entry.Equals(first)) {
                        done = true;
                        x = cx;
                    } else if(entry.Equals(last)) {
                        if(depth == 0) {
                            AddFreeSpace(start.value, x, dy, end - x);
                        }
                        break;
                    } else {
                        if(entry.isOpening) {
                            if((depth == 0) && done) {
                                AddFreeSpace(start.value, x, dy, entry.coordinate - x);
                            }
                            depth++;
                        } else {
                            depth--;
                            if(depth == 0) {
                                x = entry.coordinate;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the areas occupied by the edges to the sweep events
        /// </summary>
        private void AddEdgeBounds(LayoutGraph graph, IEdgeCursor edges) {
            edges.ToFirst();
            while(edges.Ok) {
                YPoint[] bends = OrthogonalRouting.RoundPoints(graph.GetPath(edges.Edge).ToArray());
                for(int i = 1; i < bends.Length; i++) {
                    DirectedSegment curSeg = new DirectedSegment(bends[i - 1].X, bends[i - 1].Y, bends[i].X, bends[i].Y);
                    // With routing disabled every axis parallel segment is an obstacle; otherwise
                    // only segments parallel to the sweep line are.
                    if(!parent.cleanup && OrthogonalRouting.AreAxisAligned(curSeg.Start(), curSeg.End())) {
                        AddBounds(OrthogonalRouting.GetSegmentBounds(curSeg, parent.GetEdgeDistance()));
                    }
                    else if((vert && OrthogonalRouting.AlmostEqual(curSeg.StartY(), curSeg.EndY())) ||
                            (!vert && OrthogonalRouting.AlmostEqual(curSeg.StartX(), curSeg.EndX()))) {
                        AddBounds(OrthogonalRouting.GetSegmentBounds(curSeg, parent.GetEdgeDistance()));
                    }
                }
                edges.Next();
            }
        }

        /// <summary>
        /// Adds the areas occupied by the nodes to the sweep events
        /// </summary>
        private void AddNodeBounds(LayoutGraph graph, INodeCursor nodes) {
            double x = Math.Max(parent.GetNodeDistance(), parent.GetEdgeDistance());
            IDataProvider dataProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);

            nodes.ToFirst();
            while(nodes.Ok) {
                Node node = nodes.Node;
                INodeLayout nodeLayout = graph.GetNodeLayout(node);

                Rectangle2D r = OrthogonalRouting.CreateBounds(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height, x);

                // Group nodes block only their border lines, not their interior, so free space
                // inside groups can be found.
                if((dataProvider != null) && dataProvider.GetBool(node)) {
                    if(parent.allSides) {
                        DirectedSegment[] lSegs = OrthogonalRouting.GetNodeSides(nodeLayout);
                        foreach(DirectedSegment ls in lSegs) {
                            AddBounds(OrthogonalRouting.GetSegmentBounds(ls, parent.GetEdgeDistance()));
                        }
                    } else {
                        DirectedSegment[] lSegs = OrthogonalRouting.GetNodeSides(nodeLayout);
                        if(vert) {
                            AddBounds(OrthogonalRouting.GetSegmentBounds(lSegs[0], parent.GetEdgeDistance()));
                            AddBounds(OrthogonalRouting.GetSegmentBounds(lSegs[2], parent.GetEdgeDistance()));
                        } else {
                            AddBounds(OrthogonalRouting.GetSegmentBounds(lSegs[1], parent.GetEdgeDistance()));
                            AddBounds(OrthogonalRouting.GetSegmentBounds(lSegs[3], parent.GetEdgeDistance()));
                        }
                    }
                } else {
                    AddBounds(r);
                }

                nodes.Next();
            }
        }

        /// <summary>
        /// Adds the given area to the sweep events
        /// </summary>
        private void AddBounds(Rectangle2D b) {
            // Only the part within the graph bounds becomes an event pair; areas outside are
            // dropped.
            if(graphBounds.Intersects(b)) {
                Rectangle2D b1 = graphBounds.CreateIntersection(b);
                SweepEvent begin = vert ? new SweepEvent(b1.MinX, b1.MinY, b1.MaxY) :
                    new SweepEvent(b1.MinY, b1.MinX, b1.MaxX);
                tobe.Add(begin);
                tobe.Add(new SweepEvent(vert ? b1.MaxX : b1.MaxY, begin));
            }
        }

        /// <summary>
        /// Reports a rectangle of free space if it is large enough in both directions.
        /// </summary>
        private void AddFreeSpace(double c, double min, double length, double extent) {
            // Rectangles thinner than epsilon in either direction are not reported.
            if((length >= OrthogonalRouting.Epsilon) && (extent >= OrthogonalRouting.Epsilon)) {
                // For a vertical sweep the sweep coordinate is x, so the arguments are swapped
                // between the two orientations.
                if(vert) {
                    AddRectangle(c, min, length, extent);
                    return;
                }
                AddRectangle(min, c, extent, length);
            }
        }
    }

    private sealed class ConnectionLengthComparer : IComparer<object> {
        public int Compare(object edge1, object edge2) {
            return -OrthogonalRouting.CompareValues(((BackboneSegment) edge1).GetLength(), ((BackboneSegment) edge2).GetLength());
        }
    }

    private sealed class NodeMapComparer : IComparer<object> {
        private readonly INodeMap info;

        public NodeMapComparer(INodeMap info) {
            this.info = info;
        }

        public int Compare(object edge1, object edge2) {
            BackboneSegment e1 = (BackboneSegment) edge1;
            BackboneSegment e2 = (BackboneSegment) edge2;

            int b = OrthogonalRouting.CompareValues(info.GetDouble(e1.GetNode()), info.GetDouble(e2.GetNode()));
            if(b != 0) return b;

            // Between equally rated segments, the one that is not placed comes first.
            if(e1.IsPlaced() != e2.IsPlaced()) {
                return !e2.IsPlaced() ? 1 : -1;
            }

            return -OrthogonalRouting.CompareValues(e1.GetLength(), e2.GetLength());
        }
    }

    private class SweepBoundary : IComparable {
        internal readonly double coordinate;
        internal readonly bool isOpening;

        internal SweepBoundary(double coordinate, bool isOpening) {
            this.coordinate = coordinate;
            this.isOpening = isOpening;
        }

        public virtual int CompareTo(object target) {
            return Comparers.Compare(coordinate, ((SweepBoundary) target).coordinate);
        }
    }

    private class SweepEntry : IComparable {
        internal readonly double coordinate;
        internal readonly double value;

        internal SweepEntry(double c, double val) {
            coordinate = c;
            value = val;
        }

        public virtual int CompareTo(object target) {
            return Comparers.Compare(coordinate, ((SweepEntry) target).coordinate);
        }

        override public String ToString() {
            return "SweepEntry{coordinate=" + coordinate + ", value=" + value + "}";
        }
    }

    private class SweepEvent : IComparable {
        internal readonly SweepEvent parent;
        internal readonly double coordinate;
        internal readonly double minValue;
        internal readonly double maxValue;

        internal SweepEvent(double c, SweepEvent parent) {
            this.parent = parent;
            coordinate = c;
            minValue = parent.minValue;
            maxValue = parent.maxValue;
        }

        internal SweepEvent(double c, double min, double max) {
            parent = null;
            coordinate = c;
            minValue = min;
            maxValue = max;
        }

        internal bool IsOpen() {
            return (parent == null);
        }

        public virtual int CompareTo(object target) {
            SweepEvent s2 = (SweepEvent) target;

            int val = OrthogonalRouting.CompareValues(coordinate, s2.coordinate);
            if(val != 0) return val;

            if(IsOpen() != s2.IsOpen()) {
                // At the same coordinate closing events come before opening ones, so touching
                // obstacles leave no zero width gap.
                return !IsOpen() ? -1 : 1;
            }

            return 0;
        }

        override public String ToString() {
            return "SweepEvent{open=" + IsOpen() + ", c=" + coordinate + ", min=" + minValue + ", max=" + maxValue + "}";
        }
    }
}
