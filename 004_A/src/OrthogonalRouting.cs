/*
 * Turns edge paths into axis-parallel point lists and checks existing routes for allowed bends. It
 * groups edges into buses, each holding anchors at the edge end nodes. It also runs a sweep that
 * merges axis-parallel segments into a graph of points and segments. Static helpers read paths
 * through LayoutGraph and compare coordinates with the shared tolerances Epsilon and
 * AngleTolerance. EdgeBus builds a BusAnchor per node and group key and tracks movable anchors in
 * an OrderedAnchorSet. OrthogonalSweep collects SweepEvents per line, turns each line into edges,
 * splits them at crossings through EdgeSegment, and can prune the result to an oriented tree using
 * ScaledDataMap weights.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;

/// <summary>
/// Utility methods for coping with geometries and various data objects.
/// </summary>
sealed class OrthogonalRouting
{
    internal const bool DebugEnabled = false;
    /// <summary>
    /// CoarseDigits sets the precision of the FloorToGrid, CeilToGrid and RoundToGrid helpers: one
    /// decimal place. FineDigits sets the precision of RoundCoordinate and every point rounding:
    /// three decimal places. Points used as dictionary or set keys are normalised this way before
    /// being compared with Equals.
    /// </summary>
    private const int CoarseDigits = 1;
    private const int FineDigits = 3;
    /// <summary>
    /// ThreeQuarterPi, HalfPi and Pi are the only turn angles HasValidRoute accepts. AngleTolerance
    /// is the band in radians around each of them. HasValidRoute also uses AngleTolerance as a
    /// coordinate tolerance when it decides whether a segment has any length.
    /// </summary>
    private const double ThreeQuarterPi = 2.356194490192345;
    private const double HalfPi = 1.5707963267948966;
    private const double Pi = 3.141592653589793;
    private const double AngleTolerance = 0.01;
    /// <summary>
    /// GetLevel reads the integer stored under "LEVEL" from the data provider registered on a graph
    /// under this key.
    /// </summary>
    internal static readonly TypedDpKey<object> DebugInfoKey = new TypedDpKey<object>(typeof(OrthogonalRouting), "DebugInfoDpKey");
    /// <summary>
    /// Epsilon is 0.1^4, that is 0.0001. It is the coordinate tolerance used by AlmostEqual,
    /// IsVertical, IsHorizontal, AreAxisAligned, IsStraightLine, HasOrthogonalPaths and the
    /// de-duplication in GetDistinctPoints.
    /// </summary>
    internal static readonly double Epsilon = System.Math.Pow(0.1, 4);

    /// <summary>
    /// The constructor is private, so the class is only used through its static members and nested
    /// types.
    /// </summary>
    private OrthogonalRouting()
    {
    }

    /// <summary>
    /// Builds an axis-parallel point list from the edge's current path. It walks the path segments
    /// while tracking the start point of the current run (point1) and whether that run is vertical
    /// (flag). A segment that turns against the run, or a diagonal segment, closes the run at a
    /// computed corner point. Segments that continue in the run's orientation add nothing, so
    /// collinear intermediate points disappear. Returns null when the path has fewer than two
    /// distinct points.
    /// </summary>
    public static zaldaNia.Algorithms.YList ToOrthogonalPath(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.YList list = new zaldaNia.Algorithms.YList();
        bool flag = false;
        zaldaNia.Algorithms.Geometry.YPoint point1 = null;
        zaldaNia.Algorithms.Geometry.LineSegment lineSegment1 = null;
        // Consecutive equal points are removed first, so zero-length segments from repeated bends
        // never reach the loop.
        zaldaNia.Algorithms.Geometry.LineSegment[] lineSegments = GetLineSegments(edge, graph);
        if (lineSegments.Length == 0)
        {
            return null;
        }
        for (int index = 0; index < lineSegments.Length; ++index)
        {
            lineSegment1 = lineSegments[index];
            // The first segment only seeds the run: its first end point starts the list and its
            // verticality sets the orientation. Even when the first segment is diagonal, it is not
            // bent.
            if (point1 == null)
            {
                point1 = lineSegment1.FirstEndPoint;
                flag = IsVertical(lineSegment1);
            }
            else if (IsVertical(lineSegment1) && !flag || IsHorizontal(lineSegment1) && flag)
            {
                // The segment turns against the current run. The corner keeps the run's fixed
                // coordinate and takes the other coordinate from the segment's first end point.
                // Example: path (0,0),(0,10),(20,10). The first segment is vertical, so
                // point1=(0,0) and flag=true. The second is horizontal, so the corner is (0,10).
                // The result is (0,0),(0,10),(20,10).
                zaldaNia.Algorithms.Geometry.YPoint point3;
                if (flag)
                {
                    point3 = new zaldaNia.Algorithms.Geometry.YPoint(point1.X, lineSegment1.FirstEndPoint.Y);
                }
                else
                {
                    point3 = new zaldaNia.Algorithms.Geometry.YPoint(lineSegment1.FirstEndPoint.X, point1.Y);
                }
                // The finished run's start is emitted, the corner becomes the start of the next
                // run, and the orientation flips so the next run is perpendicular.
                list.Add(point1);
                point1 = point3;
                flag = !flag;
            }
            else if (!IsAxisParallel(lineSegment1))
            {
                // This is a diagonal segment (neither horizontal nor vertical). It is replaced by
                // a bend, and where the bend goes depends on the segment that follows it.
                zaldaNia.Algorithms.Geometry.LineSegment lineSegment2 = index + 1 < lineSegments.Length ? lineSegments[index + 1] : null;
                // flag2 is true when a next segment exists and its verticality differs from the
                // current run's. A horizontal or diagonal next segment after a vertical run gives
                // true, for example.
                bool flag2 = lineSegment2 != null && !(IsVertical(lineSegment2) == flag);
                zaldaNia.Algorithms.Geometry.YPoint secondEndPoint = lineSegment1.SecondEndPoint;
                zaldaNia.Algorithms.Geometry.YPoint point2;
                if (flag2)
                {
                    // The next segment changes direction anyway, so the bend is placed at the
                    // diagonal's second end point coordinate. The following segment then continues
                    // from there.
                    point2 = flag ? new zaldaNia.Algorithms.Geometry.YPoint(point1.X, secondEndPoint.Y) : new zaldaNia.Algorithms.Geometry.YPoint(secondEndPoint.X, point1.Y);
                }
                else
                {
                    // Otherwise, when there is no next segment or it keeps the orientation, the
                    // bend is placed half of the diagonal's DeltaY or DeltaX back from its second
                    // end point.
                    point2 = flag ? new zaldaNia.Algorithms.Geometry.YPoint(point1.X, secondEndPoint.Y - lineSegment1.DeltaY / 2.0) : new zaldaNia.Algorithms.Geometry.YPoint(secondEndPoint.X - lineSegment1.DeltaX / 2.0, point1.Y);
                }
                list.Add(point1);
                point1 = point2;
                flag = !flag;
            }
        }

        // The last open run is closed. Its start point is added, then the final end point of the
        // last segment. lineSegment1 is non-null here because the array was checked to be
        // non-empty.
        list.Add(point1);
        list.Add(lineSegment1.SecondEndPoint);
        return list;
    }

    /// <summary>
    /// Converts the edge path to an array of LineSegments in path order, after removing consecutive
    /// duplicate points. A path that collapses to at most one point yields an empty array, and
    /// ToOrthogonalPath turns that into null.
    /// </summary>
    private static zaldaNia.Algorithms.Geometry.LineSegment[] GetLineSegments(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.Geometry.LineSegment[] lineSegmentArray;
        zaldaNia.Algorithms.Geometry.YPointPath yPointPath = RemoveDuplicatePoints(graph.GetPath(edge));
        if (yPointPath.Length() <= 1)
        {
            lineSegmentArray = new zaldaNia.Algorithms.Geometry.LineSegment[0];
        }
        else
        {
            zaldaNia.Algorithms.Geometry.ILineSegmentCursor lineSegmentCursor = yPointPath.LineSegments();
            // The array is sized from the cursor's Size and filled in cursor order. The index num
            // advances in step with the cursor.
            lineSegmentArray = new zaldaNia.Algorithms.Geometry.LineSegment[lineSegmentCursor.Size];
            int num = 0;
            while (lineSegmentCursor.Ok)
            {
                lineSegmentArray[num] = lineSegmentCursor.LineSegment;
                lineSegmentCursor.Next();
                ++num;
            }
        }
        return lineSegmentArray;
    }

    /// <summary>
    /// Drops every point that Equals its immediate predecessor. Non-adjacent repeats stay, so
    /// A,A,B,A becomes A,B,A. A null path or a path with at most one point is returned as the same
    /// instance. Otherwise a new YPointPath is built.
    /// </summary>
    private static zaldaNia.Algorithms.Geometry.YPointPath RemoveDuplicatePoints(zaldaNia.Algorithms.Geometry.YPointPath path)
    {
        if (path != null && path.Length() > 1)
        {
            ObjectArrayList list = new ObjectArrayList(path.Length());
            zaldaNia.Algorithms.Geometry.YPoint point1 = null;
            zaldaNia.Algorithms.Geometry.IPointCursor pointCursor = path.Points();
            while (pointCursor.Ok)
            {
                zaldaNia.Algorithms.Geometry.YPoint point2 = pointCursor.Point;
                if (point1 == null || !point1.Equals(point2))
                {
                    list.Add(point2);
                }

                // The predecessor is updated for every point, kept or not. Each comparison is
                // therefore against the raw previous point.
                point1 = point2;
                pointCursor.Next();
            }

            return new zaldaNia.Algorithms.Geometry.YPointPath(list);
        }
        return path;
    }

    /// <summary>
    /// Checks |DeltaX| &lt; 0.0001. A zero-length segment counts as both vertical and horizontal.
    /// </summary>
    private static bool IsVertical(zaldaNia.Algorithms.Geometry.LineSegment lineSegment)
    {
        return System.Math.Abs(lineSegment.DeltaX) < Epsilon;
    }

    private static bool IsHorizontal(zaldaNia.Algorithms.Geometry.LineSegment lineSegment)
    {
        return System.Math.Abs(lineSegment.DeltaY) < Epsilon;
    }

    private static bool IsAxisParallel(zaldaNia.Algorithms.Geometry.LineSegment lineSegment)
    {
        return IsHorizontal(lineSegment) || IsVertical(lineSegment);
    }

    /// <summary>
    /// Returns false as soon as two consecutive points differ by more than Epsilon in both X and Y.
    /// In effect it checks that every step is axis-parallel. Example: (0,0),(0,5),(3,5) gives true,
    /// (0,0),(3,5) gives false. An empty or single-point list gives true. Every element must be a
    /// YPoint, because of the cast.
    /// </summary>
    internal static bool IsStraightLine(zaldaNia.Algorithms.YList list)
    {
        zaldaNia.Algorithms.Geometry.YPoint point = null;
        zaldaNia.Algorithms.ICursor cursor = list.Cursor();
        while (cursor.Ok)
        {
            zaldaNia.Algorithms.Geometry.YPoint point2 = (zaldaNia.Algorithms.Geometry.YPoint)cursor.Current;
            if (point != null && System.Math.Abs(point.X - point2.X) > Epsilon && System.Math.Abs(point.Y - point2.Y) > Epsilon)
            {
                return false;
            }

            point = point2;
            cursor.Next();
        }

        return true;
    }

    /// <summary>
    /// Accepts a route when its first and last segments are axis-parallel and every interior bend
    /// is a right angle, a 45 degree bend (turn angle 3π/4) or straight. Segments must be
    /// horizontal, vertical or exactly diagonal within AngleTolerance. Points closer than Epsilon
    /// to their predecessor are ignored first.
    /// </summary>
    internal static bool HasValidRoute(zaldaNia.Algorithms.Edge edge, LayoutGraph graph)
    {
        zaldaNia.Algorithms.Geometry.YPoint[] points = GetDistinctPoints(edge, graph);
        // Fewer than two distinct points fails. With exactly two points the loop below does not
        // run, so one axis-parallel segment is accepted.
        if (points.Length >= 2 && AreAxisAligned(points[0], points[1]) && AreAxisAligned(points[points.Length - 2], points[points.Length - 1]))
        {
            // All vectors are built the same way, from the later point and the earlier point, so
            // GetTurnAngle compares consistent directions. The orientation is seeded from the
            // first segment.
            zaldaNia.Algorithms.Geometry.YVector orientation = new zaldaNia.Algorithms.Geometry.YVector(points[1], points[0]);
            for (int index = 1; index < points.Length - 1; ++index)
            {
                double num2 = System.Math.Abs(points[index].X - points[index + 1].X);
                double num3 = System.Math.Abs(points[index].Y - points[index + 1].Y);
                // A segment shorter than AngleTolerance on both axes is skipped entirely and does
                // not update the orientation.
                if (num2 > AngleTolerance || num3 > AngleTolerance)
                {
                    // Both components are larger than the tolerance and they differ, so the
                    // segment is neither axis-parallel nor at 45 degrees. Example: dx=5, dy=5
                    // passes this test; dx=5, dy=3 rejects the route.
                    if (num2 > AngleTolerance && num3 > AngleTolerance && System.Math.Abs(num2 - num3) > AngleTolerance)
                    {
                        return false;
                    }

                    zaldaNia.Algorithms.Geometry.YVector yVector2 = new zaldaNia.Algorithms.Geometry.YVector(points[index + 1], points[index]);
                    // A turn angle of π means the route continues straight, π/2 means a
                    // right-angle bend, and 3π/4 means a 45 degree bend. Example: a horizontal
                    // segment followed by a vertical one gives π/2.
                    double num4 = GetTurnAngle(orientation, yVector2);
                    if (!IsRightAngle(num4) && !IsThreeQuarterAngle(num4) && !IsStraightAngle(num4))
                    {
                        return false;
                    }

                    // The orientation only advances over segments that were actually checked, so
                    // skipped tiny segments do not break the chain of comparisons.
                    orientation = yVector2;
                }
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the path points, dropping each point within Epsilon of its immediate predecessor in
    /// path order. Because point1 follows every raw point, a run of many tiny steps loses all its
    /// intermediate points even if their total drift exceeds Epsilon.
    /// </summary>
    private static zaldaNia.Algorithms.Geometry.YPoint[] GetDistinctPoints(zaldaNia.Algorithms.Edge edge, LayoutGraph graph)
    {
        ObjectArrayList list = new ObjectArrayList();
        zaldaNia.Algorithms.Geometry.YPoint point1 = null;
        zaldaNia.Algorithms.Geometry.IPointCursor pointCursor = graph.GetPath(edge).Points();
        while (pointCursor.Ok)
        {
            zaldaNia.Algorithms.Geometry.YPoint point2 = pointCursor.Point;
            if (point1 == null || zaldaNia.Algorithms.Geometry.YPoint.Distance(point1, point2) > Epsilon)
            {
                list.Add(point2);
            }

            point1 = point2;
            pointCursor.Next();
        }

        return (zaldaNia.Algorithms.Geometry.YPoint[])list.ToArray(new zaldaNia.Algorithms.Geometry.YPoint[list.Count]);
    }

    /// <summary>
    /// True when the two points share X or Y within Epsilon. Identical points count as aligned.
    /// </summary>
    internal static bool AreAxisAligned(zaldaNia.Algorithms.Geometry.YPoint point1, zaldaNia.Algorithms.Geometry.YPoint point2)
    {
        return System.Math.Abs(point1.X - point2.X) < Epsilon || System.Math.Abs(point1.Y - point2.Y) < Epsilon;
    }

    /// <summary>
    /// Measures the angle between the next direction and the reversed previous direction, so
    /// continuing straight gives π. Results above π are mirrored to 2π minus the value, so a left
    /// and a right turn of the same size compare equal. Example: 3π/2 becomes π/2.
    /// </summary>
    private static double GetTurnAngle(zaldaNia.Algorithms.Geometry.YVector previous, zaldaNia.Algorithms.Geometry.YVector next)
    {
        double num = zaldaNia.Algorithms.Geometry.YVector.Angle(next, new zaldaNia.Algorithms.Geometry.YVector(-previous.X, -previous.Y));
        if (num > Pi)
        {
            return 6.2831853071795862 - num;
        }

        return num;
    }

    /// <summary>
    /// The angle is a right angle when it lies in the open interval (π/2 − 0.01, π/2 + 0.01).
    /// IsThreeQuarterAngle and IsStraightAngle use the same band around 3π/4 and π.
    /// </summary>
    private static bool IsRightAngle(double angle)
    {
        return angle - AngleTolerance < HalfPi && angle + AngleTolerance > HalfPi;
    }

    private static bool IsThreeQuarterAngle(double angle)
    {
        return angle - AngleTolerance < ThreeQuarterPi && angle + AngleTolerance > ThreeQuarterPi;
    }

    private static bool IsStraightAngle(double angle)
    {
        return angle - AngleTolerance < Pi && angle + AngleTolerance > Pi;
    }

    /// <summary>
    /// Groups the cursor's edges into EdgeBus instances by their descriptor's BusId and returns
    /// them sorted. The dictionary maps each id to its bus, and the list keeps first-seen order
    /// until the final sort.
    /// </summary>
    internal static EdgeBus[] CreateBuses(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IEdgeCursor edgeCursor, zaldaNia.Algorithms.IDataProvider descriptorProvider)
    {
        HashMap dictionary = new HashMap();
        ObjectArrayList list = new ObjectArrayList();
        // The cursor is rewound first, so a partly consumed cursor still yields every edge. It is
        // left at its end afterwards.
        edgeCursor.ToFirst();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge current = edgeCursor.Edge;
            // Without a provider or a stored descriptor, the edge gets a new BusDescriptor whose
            // id is a fresh object. That id equals no other id, so the edge ends up alone in its
            // own bus.
            BusDescriptor descriptor = descriptorProvider == null || descriptorProvider.Get(current) == null ? new BusDescriptor(new object()) : (BusDescriptor)descriptorProvider.Get(current);
            EdgeBus bus;
            // Edges whose BusIds are equal as dictionary keys share one bus. Each edge is still
            // added to the bus with its own descriptor.
            if (dictionary.ContainsKey(descriptor.BusId))
            {
                bus = (EdgeBus)dictionary[descriptor.BusId];
            }
            else
            {
                bus = new EdgeBus(graph, descriptor.BusId);
                dictionary[descriptor.BusId] = bus;
                list.Add(bus);
            }

            bus.AddEdge(current, descriptor);
            edgeCursor.Next();
        }

        // The sort uses EdgeBus.CompareTo: buses with more nodes come first, and ties are ordered
        // by the node position checksum.
        ListUtilities.Sort(list);
        return (EdgeBus[])list.ToArray(new EdgeBus[list.Count]);
    }

    /// <summary>
    /// Returns 0 when the graph has no provider under DebugInfoKey. Otherwise it returns that
    /// provider's integer for the "LEVEL" key.
    /// </summary>
    internal static int GetLevel(zaldaNia.Algorithms.Graph graph)
    {
        if (graph.GetDataProvider(DebugInfoKey) == null)
        {
            return 0;
        }
        return graph.GetDataProvider(DebugInfoKey).GetInt("LEVEL");
    }

    /// <summary>
    /// A null sources array adds nothing. Otherwise each source collection's elements are appended
    /// to target in array order through TryAddRange.
    /// </summary>
    internal static void AddAllCollections(ICollection<object> target, ICollection<object>[] sources)
    {
        if (sources != null)
        {
            for (int index = 0; index < sources.Length; index++)
            {
                CollectionExtensions.TryAddRange<object>(target, sources[index]);
            }
        }
    }

    /// <summary>
    /// Sets the boolean value true for every element of the list. Map entries for other keys are
    /// left unchanged, so callers test membership with GetBool.
    /// </summary>
    internal static void MarkEdges(zaldaNia.Algorithms.IDataMap map, zaldaNia.Algorithms.YList list)
    {
        zaldaNia.Algorithms.ICursor cursor = list.Cursor();
        while (cursor.Ok)
        {
            map.SetBool(cursor.Current, true);
            cursor.Next();
        }
    }

    /// <summary>
    /// Returns a new array in reverse order. The input array is not modified.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.YPoint[] ReversePoints(zaldaNia.Algorithms.Geometry.YPoint[] points)
    {
        zaldaNia.Algorithms.Geometry.YPoint[] result = new zaldaNia.Algorithms.Geometry.YPoint[points.Length];
        for (int index = 0; index < points.Length; index++)
        {
            result[points.Length - 1 - index] = points[index];
        }
        return result;
    }

    /// <summary>
    /// Checks every edge of the graph. It returns false at the first consecutive pair of path
    /// points that differs in both X and Y beyond Epsilon. A path with a single point passes.
    /// </summary>
    internal static bool HasOrthogonalPaths(zaldaNia.Layout.LayoutGraph graph)
    {
        zaldaNia.Algorithms.IEdgeCursor cursor = graph.GetEdgeCursor();
        while (cursor.Ok)
        {
            zaldaNia.Algorithms.Geometry.YPoint[] path = graph.GetPath(cursor.Edge).ToArray();
            for (int index = 1; index < path.Length; index++)
            {
                zaldaNia.Algorithms.Geometry.YPoint previous = path[index - 1];
                zaldaNia.Algorithms.Geometry.YPoint current = path[index];
                if (!AlmostEqual(previous.X, current.X) && !AlmostEqual(previous.Y, current.Y))
                {
                    return false;
                }
            }
            cursor.Next();
        }
        return true;
    }

    /// <summary>
    /// Uses a strict comparison against 0.0001. Example: 1.00005 and 1 are almost equal; 1.001 and
    /// 1 are not.
    /// </summary>
    internal static bool AlmostEqual(double value1, double value2)
    {
        return System.Math.Abs(value1 - value2) < Epsilon;
    }

    /// <summary>
    /// Delegates to double.CompareTo, which gives a total order with NaN sorting below every
    /// number.
    /// </summary>
    internal static int CompareValues(double value1, double value2)
    {
        return value1.CompareTo(value2);
    }

    /// <summary>
    /// Associates a node and a group key with the bus edges that connect to that node through this key.
    /// </summary>
    internal class BusAnchor
    {
        /// <summary>
        /// busId holds whatever key the constructor receives. EdgeBus.CreateAnchor passes the
        /// descriptor's source or target group id, so one node can have several anchors in one bus.
        /// </summary>
        private readonly zaldaNia.Algorithms.Node node;
        private readonly object busId;

        // all edges of the bus that end at this anchor
        internal readonly zaldaNia.Algorithms.EdgeList allEdges;

        // port candidates of the anchor
        internal System.Collections.Generic.ICollection<object> bends;

        // fixed location of the anchor, if any
        internal zaldaNia.Algorithms.Geometry.YPoint anchorPoint;

        /// <summary>
        /// horizontalEdges and fixedEdges are filled only through AddEdgeCell and are independent
        /// of allEdges. horizontalEdges only grows, while fixedEdges can lose entries through
        /// RemoveEdgeCell.
        /// </summary>
        private readonly zaldaNia.Algorithms.EdgeList horizontalEdges;

        private readonly zaldaNia.Algorithms.EdgeList fixedEdges;
        internal BusAnchor(zaldaNia.Algorithms.Node anchorNode, object id)
        {
            node = anchorNode;
            busId = id;
            allEdges = new zaldaNia.Algorithms.EdgeList();
            bends = null;
            anchorPoint = null;
            horizontalEdges = new zaldaNia.Algorithms.EdgeList();
            fixedEdges = new zaldaNia.Algorithms.EdgeList();
        }

        internal virtual object GetBusId()
        {
            return busId;
        }

        internal virtual zaldaNia.Algorithms.Node GetNode()
        {
            return node;
        }

        internal virtual zaldaNia.Algorithms.EdgeList GetAllEdges()
        {
            return allEdges;
        }

        internal virtual System.Collections.Generic.ICollection<object> GetBends()
        {
            return bends;
        }

        internal virtual zaldaNia.Algorithms.Geometry.YPoint GetAnchorPoint()
        {
            return anchorPoint;
        }

        // The name the bus representations read the anchor point by.
        internal virtual zaldaNia.Algorithms.Geometry.YPoint GetLocation() => anchorPoint;

        internal virtual void SetAnchorPoint(zaldaNia.Algorithms.Geometry.YPoint point)
        {
            anchorPoint = point;
        }

        internal virtual zaldaNia.Algorithms.IEdgeCursor GetHorizontalEdgeCursor()
        {
            return horizontalEdges.Edges();
        }

        internal virtual zaldaNia.Algorithms.IEdgeCursor GetFixedEdgeCursor()
        {
            return fixedEdges.Edges();
        }

        internal virtual zaldaNia.Algorithms.EdgeList GetFixedEdgeList()
        {
            return fixedEdges;
        }

        internal virtual zaldaNia.Algorithms.Edge GetFirstFixedEdge()
        {
            return fixedEdges.FirstEdge();
        }

        /// <summary>
        /// Sorts both edge lists of this anchor with the given comparer.
        /// </summary>
        /// <param name="comparer">the comparer defining the list order.</param>
        internal virtual void SortEdges(System.Collections.Generic.IComparer<object> comparer)
        {
            horizontalEdges.Sort(comparer);
            fixedEdges.Sort(comparer);
        }

        /// <summary>
        /// Appends the edge to both lists. The returned cell belongs to fixedEdges and is the
        /// handle RemoveEdgeCell expects later. The edge stays in horizontalEdges after that
        /// removal.
        /// </summary>
        internal virtual zaldaNia.Algorithms.ListCell AddEdgeCell(zaldaNia.Algorithms.Edge edge)
        {
            horizontalEdges.Add(edge);
            return fixedEdges.AddLast(edge);
        }

        /// <summary>
        /// The cell must come from this anchor's AddEdgeCell, because RemoveCell acts on fixedEdges
        /// directly.
        /// </summary>
        internal virtual void RemoveEdgeCell(zaldaNia.Algorithms.ListCell cell)
        {
            fixedEdges.RemoveCell(cell);
        }

        /// <summary>
        /// Checks whether all edges connect to this anchor using the same target point.
        /// </summary>
        /// <returns> {@code true} if all edges end at the same point; {@code false} otherwise.</returns>
        internal virtual bool HasSameTargetPoint()
        {
            // The reference point is the target point of the first edge in horizontalEdges, and
            // each edge's target point is compared against it. The node's graph is cast to
            // LayoutGraph to read the points. Points are rounded to three decimals, so differences
            // below that precision do not count. The target point is used whichever end this
            // anchor is.
            zaldaNia.Layout.LayoutGraph lgraph = (zaldaNia.Layout.LayoutGraph)node.Graph;
            zaldaNia.Algorithms.Geometry.YPoint anchor = OrthogonalRouting.RoundPoint(lgraph.GetTargetPointAbs(horizontalEdges.FirstEdge()));
            zaldaNia.Algorithms.IEdgeCursor cursor = horizontalEdges.Edges();
            while (cursor.Ok)
            {
                zaldaNia.Algorithms.Geometry.YPoint check = OrthogonalRouting.RoundPoint(lgraph.GetTargetPointAbs(cursor.Edge));
                if (!anchor.Equals(check))
                {
                    return false;
                }

                cursor.Next();
            }

            return true;
        }

        /// <summary>
        /// Prints the node and the key passed to the constructor.
        /// </summary>
        public override string ToString()
        {
            return "[node=" + node + " id=" + busId + "]";
        }
    }

    /// <summary>
    /// This class wraps a bus identifier and provides additional
    /// functionality for the grouping of bus edges.
    /// 
    /// Bus edges with distinct identifiers are put into different buses.
    /// </summary>
    internal class EdgeBus : System.IComparable
    {
        /// <summary>
        /// layoutGraph must contain every node added to the bus; AddNode enforces this.
        /// </summary>
        private readonly zaldaNia.Layout.LayoutGraph layoutGraph;
        private readonly object busId;
        /// <summary>
        /// positionChecksum is the sum of truncated X and Y node locations, accumulated once per
        /// distinct node. CompareTo uses it only to order buses with equal node counts.
        /// </summary>
        private long positionChecksum;
        /// <summary>
        /// edges holds all edges of the bus. fixedEdges and movableEdges partition them according
        /// to the descriptor's Fixed flag at the time the edge was added.
        /// </summary>
        internal readonly zaldaNia.Algorithms.EdgeList edges;
        internal readonly zaldaNia.Algorithms.EdgeList fixedEdges;
        internal readonly zaldaNia.Algorithms.EdgeList movableEdges;
        internal readonly zaldaNia.Algorithms.NodeList nodes;
        /// <summary>
        /// anchorsByNode maps each bus node to a HashMap from group key to BusAnchor. A node is
        /// considered part of the bus exactly when it has such a map.
        /// </summary>
        private readonly zaldaNia.Algorithms.INodeMap anchorsByNode;
        /// <summary>
        /// portCandidatesByNode is written only by SetPortCandidates and is exposed as a whole by
        /// GetPortCandidates.
        /// </summary>
        private readonly zaldaNia.Algorithms.INodeMap portCandidatesByNode;
        /// <summary>
        /// sourceAnchors and targetAnchors map each added edge to the anchor at its source and at
        /// its target.
        /// </summary>
        private readonly zaldaNia.Algorithms.IEdgeMap sourceAnchors;
        private readonly zaldaNia.Algorithms.IEdgeMap targetAnchors;

        // all anchors of this bus
        private readonly zaldaNia.Algorithms.YList anchors;

        // anchors without a fixed location
        private readonly OrthogonalRouting.OrderedAnchorSet movableAnchors;
        internal EdgeBus(zaldaNia.Layout.LayoutGraph graph, object id)
        {
            layoutGraph = graph;
            busId = id;
            positionChecksum = 0;
            edges = new zaldaNia.Algorithms.EdgeList();
            fixedEdges = new zaldaNia.Algorithms.EdgeList();
            movableEdges = new zaldaNia.Algorithms.EdgeList();
            nodes = new zaldaNia.Algorithms.NodeList();
            anchorsByNode = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            portCandidatesByNode = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            sourceAnchors = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
            targetAnchors = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
            movableAnchors = new OrderedAnchorSet();
            anchors = new zaldaNia.Algorithms.YList();
        }
        
        /// <summary>
        /// Adds the edge to the bus, sorts it into the fixed or movable list, and creates or
        /// extends the anchors at both of its ends.
        /// </summary>
        internal virtual void AddEdge(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.Router.BusDescriptor descriptor)
        {
            // Membership is decided through sourceAnchors, which CreateAnchor fills for every
            // added edge. Adding the same edge twice throws an ArgumentException.
            if (ContainsEdge(edge))
            {
                throw new System.ArgumentException("Edge is already part of this bus: " + edge);
            }

            edges.Add(edge);
            if (descriptor.Fixed)
            {
                fixedEdges.Add(edge);
            }
            else
            {
                movableEdges.Add(edge);
            }

            CreateAnchor(edge, descriptor, true);
            CreateAnchor(edge, descriptor, false);
        }

        /// <summary>
        /// Finds or creates the anchor for the given end of the edge, keyed by node and group id.
        /// It pins the anchor when the edge is fixed, records the anchor for the edge, and copies
        /// port candidates onto it.
        /// </summary>
        private void CreateAnchor(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.Router.BusDescriptor descriptor, bool atSource)
        {
            zaldaNia.Algorithms.Node node = atSource ? edge.Source : edge.Target;
            object key = atSource ? descriptor.SourceGroupId : descriptor.TargetGroupId;
            // AddNode runs first so that the per-node map exists before FindAnchor casts and
            // indexes it.
            AddNode(node);
            BusAnchor adjacencyInfo = FindAnchor(node, key);
            if (adjacencyInfo == null)
            {
                // A new anchor is registered in three places: the node's key map, the anchors list
                // and the movable set. It starts out movable.
                adjacencyInfo = new BusAnchor(node, key);
                ((IDictionary<object, object>)anchorsByNode.Get(node))[key] = adjacencyInfo;
                anchors.Add(adjacencyInfo);
                movableAnchors.AddAnchor(adjacencyInfo);
            }

            if (descriptor.Fixed)
            {
                // A fixed edge pins its anchor. The anchor leaves the movable set and takes the
                // edge's rounded source or target point. A later fixed edge overwrites that point.
                // A later non-fixed edge does not make the anchor movable again.
                movableAnchors.RemoveAnchor(adjacencyInfo);
                adjacencyInfo.anchorPoint = atSource ? OrthogonalRouting.RoundPoint(layoutGraph.GetSourcePointAbs(edge)) : OrthogonalRouting.RoundPoint(layoutGraph.GetTargetPointAbs(edge));
            }

            (atSource ? sourceAnchors : targetAnchors).Set(edge, adjacencyInfo);
            // allEdges collects every bus edge ending at this anchor, fixed or not.
            adjacencyInfo.allEdges.Add(edge);
            // The candidate list may be extended with a candidate derived from the edge's port
            // constraint. Only a non-null, non-empty result replaces bends, so an edge without
            // candidates keeps those of earlier edges.
            ICollection<object> opposites = PortCandidateHelper.GetPortCandidateList(layoutGraph, edge, atSource);
            opposites = PortCandidateHelper.AddPortConstraintCandidate(layoutGraph, edge, opposites, atSource);
            if (opposites != null && !CollectionExtensions.IsEmptyCollection<object>(opposites))
            {
                adjacencyInfo.bends = opposites;
            }
        }

        /// <summary>
        /// Throws when the layout graph does not contain the node. A node already in the bus is
        /// ignored, so the checksum counts each node once.
        /// </summary>
        internal virtual void AddNode(zaldaNia.Algorithms.Node node)
        {
            if (!layoutGraph.Contains(node))
            {
                throw new System.ArgumentException("This graph does not contain the node " + node.ToString());
            }
            if (!ContainsNode(node))
            {
                nodes.Add(node);
                anchorsByNode.Set(node, new HashMap());
                // The location is read from the node's own graph. Example: a node at (12.7, 40.2)
                // adds 12 + 40 = 52 to the checksum.
                var nodeLocation = ((zaldaNia.Layout.LayoutGraph)node.Graph).GetLocation(node);
                positionChecksum += LangSupport.TruncateToLong(nodeLocation.X) + LangSupport.TruncateToLong(nodeLocation.Y);
            }

        }

        /// <summary>
        /// Puts the bus back into a fully movable state. Every fixed edge is appended to
        /// movableEdges, fixedEdges is emptied, every anchor point is cleared and every anchor
        /// returns to the movable set. AddAnchor ignores anchors that are still in the set, and
        /// re-added anchors go to its front.
        /// </summary>
        internal virtual void ResetAnchors()
        {
            movableEdges.AddAll(fixedEdges);
            fixedEdges.Clear();
            zaldaNia.Algorithms.ICursor cursor = anchors.Cursor();
            while (cursor.Ok)
            {
                BusAnchor dataInfo = (BusAnchor)cursor.Current;
                dataInfo.SetAnchorPoint(null);
                movableAnchors.AddAnchor(dataInfo);
                cursor.Next();
            }
        }

        internal virtual void SetPortCandidates(zaldaNia.Algorithms.Node node, zaldaNia.Layout.PortCandidateSet candidates)
        {
            portCandidatesByNode.Set(node, candidates);
        }

        internal virtual zaldaNia.Algorithms.INodeMap GetPortCandidates()
        {
            return portCandidatesByNode;
        }

        /// <summary>
        /// Every added edge has a source anchor, so a null lookup means the edge is not in this
        /// bus.
        /// </summary>
        internal virtual bool ContainsEdge(zaldaNia.Algorithms.Edge edge)
        {
            return sourceAnchors.Get(edge) != null;
        }

        internal virtual bool ContainsNode(zaldaNia.Algorithms.Node node)
        {
            return anchorsByNode.Get(node) != null;
        }

        /// <summary>
        /// The node must belong to the bus, because the per-node map is cast and read directly. The
        /// result is the live value collection of that map.
        /// </summary>
        internal virtual ICollection<object> GetAnchorsOfNode(zaldaNia.Algorithms.Node node)
        {
            return ((IDictionary<object, object>)anchorsByNode.Get(node)).Values;
        }

        /// <summary>
        /// The node must belong to the bus. Keys are compared by the HashMap, so equal group ids
        /// share one anchor.
        /// </summary>
        internal virtual BusAnchor FindAnchor(zaldaNia.Algorithms.Node node, object key)
        {
            return (BusAnchor)((IDictionary<object, object>)anchorsByNode.Get(node))[key];
        }

        internal virtual BusAnchor GetSourceAnchor(zaldaNia.Algorithms.Edge edge)
        {
            return (BusAnchor)sourceAnchors.Get(edge);
        }

        internal virtual BusAnchor GetTargetAnchor(zaldaNia.Algorithms.Edge edge)
        {
            return (BusAnchor)targetAnchors.Get(edge);
        }

        internal virtual object GetBusId()
        {
            return busId;
        }

        internal virtual zaldaNia.Layout.LayoutGraph GetLayoutGraph()
        {
            return layoutGraph;
        }

        internal virtual zaldaNia.Algorithms.IEdgeCursor GetEdgeCursor()
        {
            return edges.Edges();
        }

        internal virtual zaldaNia.Algorithms.IEdgeCursor GetFixedEdgeCursor()
        {
            return fixedEdges.Edges();
        }

        internal virtual zaldaNia.Algorithms.IEdgeCursor GetMovableEdgeCursor()
        {
            return movableEdges.Edges();
        }

        internal virtual zaldaNia.Algorithms.INodeCursor GetNodeCursor()
        {
            return nodes.Nodes();
        }

        /// <summary>
        /// Returns a read-only view over the anchors list, in creation order.
        /// </summary>
        internal virtual ICollection<object> GetAnchorCollection()
        {
            return ListUtilities.AsUnmodifiableCollection(anchors);
        }

        /// <summary>
        /// Returns a read-only view of the movable anchors, with the most recently added anchor
        /// first because AddAnchor inserts at the front.
        /// </summary>
        internal virtual ICollection<object> GetMovableAnchorCollection()
        {
            return ListUtilities.AsUnmodifiableCollection(movableAnchors.anchorCells);
        }

        /// <summary>
        /// The node counts are passed in swapped order, so the bus with more nodes sorts first.
        /// Example: a bus with 5 nodes against one with 3 compares as CompareInts(3, 5), which is
        /// negative. With equal counts, the smaller checksum comes first, and equal checksums
        /// compare as 0.
        /// </summary>
        public virtual int CompareTo(object target)
        {
            EdgeBus bus = (EdgeBus)target;
            int cmpBySize = zaldaNia.Algorithms.Util.Comparers.CompareInts(bus.nodes.Count, nodes.Count);
            if (cmpBySize != 0)
            {
                return cmpBySize;
            }

            return positionChecksum != bus.positionChecksum ? (positionChecksum < bus.positionChecksum ? -1 : 1) : 0;
        }

        /// <summary>
        /// Shows the node count, the edge count and the number of movable anchors.
        /// </summary>
        public override string ToString()
        {
            return "[n=" + nodes.Count + " e=" + edges.Count + " movable=" + movableAnchors.GetAnchorCount() + "]";
        }
    }

    /// <summary>
    /// Encapsulates a collection of anchors with amortized constant time <em>add</em>, <em>remove</em> and <em>contains</em> methods.
    /// </summary>
    private class OrderedAnchorSet
    {
        /// <summary>
        /// cellByAnchor maps each anchor to its cell in anchorCells, so RemoveAnchor can unlink the
        /// cell without searching the list. Both collections must change together; ClearAll clears
        /// both.
        /// </summary>
        internal readonly System.Collections.Generic.IDictionary<object, object> cellByAnchor;
        internal readonly zaldaNia.Algorithms.YList anchorCells;
        internal OrderedAnchorSet()
        {
            cellByAnchor = new HashMap();
            anchorCells = new zaldaNia.Algorithms.YList();
        }

        internal virtual void ClearAll()
        {
            cellByAnchor.Clear();
            anchorCells.Clear();
        }

        /// <summary>
        /// New anchors are inserted at the front, so the newest anchor comes first. An anchor
        /// already present is ignored and keeps its position.
        /// </summary>
        internal virtual void AddAnchor(object anchor)
        {
            if (!cellByAnchor.ContainsKey(anchor))
            {
                zaldaNia.Algorithms.ListCell cell = anchorCells.AddFirst(anchor);
                cellByAnchor[anchor] = cell;
            }
        }

        /// <summary>
        /// TakeValue removes the dictionary entry and returns its cell, which is then unlinked from
        /// the list. An anchor that is not present is a no-op.
        /// </summary>
        internal virtual void RemoveAnchor(object anchor)
        {
            if (cellByAnchor.ContainsKey(anchor))
            {
                zaldaNia.Algorithms.ListCell cell = (zaldaNia.Algorithms.ListCell)CollectionExtensions.TakeValue(cellByAnchor, anchor);
                anchorCells.RemoveCell(cell);
            }
        }

        /// <summary>
        /// Iterates anchorCells from front to back, that is, newest anchor first.
        /// </summary>
        internal virtual IToggleable GetAnchorEnumerator()
        {
            return this.anchorCells.GetForwardIterator();
        }

        /// <summary>
        /// The dictionary size equals the list length as long as both are only changed through this
        /// class.
        /// </summary>
        internal virtual int GetAnchorCount()
        {
            return cellByAnchor.Count;
        }
    }

    /// <summary>
    /// A chain of edges whose end nodes are aligned on one axis, starting at a given node.
    /// </summary>
    internal class BusChain
    {
        /// <summary>
        /// first and last are null and length is negative infinity for the empty chain. Otherwise
        /// they are the start node, the end node and the distance between their centers.
        /// </summary>
        private readonly zaldaNia.Algorithms.Node first;
        private readonly zaldaNia.Algorithms.Node last;
        private readonly double length;
        private readonly zaldaNia.Algorithms.EdgeList edges;
        /// <summary>
        /// Follows aligned edges from startNode in the increasing X direction (horizontal) or the
        /// increasing Y direction (vertical) until no aligned edge is left. Each step strictly
        /// increases that coordinate, so the walk ends on a finite graph.
        /// </summary>
        internal static OrthogonalRouting.BusChain CreateChain(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node startNode, bool horizontal)
        {
            zaldaNia.Algorithms.EdgeList list = new zaldaNia.Algorithms.EdgeList();
            zaldaNia.Algorithms.Node start = startNode;
            zaldaNia.Algorithms.Edge congruentEdge = FindAlignedEdge(graph, start, horizontal);
            while (congruentEdge != null)
            {
                // Edge direction is ignored; Opposite moves to the other end of the edge from the
                // current node.
                start = congruentEdge.Opposite(start);
                list.Add(congruentEdge);
                congruentEdge = FindAlignedEdge(graph, start, horizontal);
            }

            if (list.IsEmpty())
            {
                // No aligned edge at the start gives the empty chain, with length negative
                // infinity.
                return new BusChain();
            }
            // Example: aligned horizontal centers (0,0), (10,0) and (25,0) give a chain of two
            // edges with length 25.
            return new BusChain(list, startNode, start, graph.GetCenter(startNode).DistanceTo(graph.GetCenter(start)));
        }

        /// <summary>
        /// Returns the first edge in the node's edge order whose opposite node has the same Y
        /// (horizontal) or the same X (vertical) within Epsilon and lies strictly further along the
        /// axis. Null means the chain ends at this node.
        /// </summary>
        private static zaldaNia.Algorithms.Edge FindAlignedEdge(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node node, bool horizontal)
        {
            zaldaNia.Algorithms.Geometry.YPoint point = graph.GetCenter(node);
            zaldaNia.Algorithms.IEdgeCursor cursor = node.GetEdgeCursor();
            while (cursor.Ok)
            {
                zaldaNia.Algorithms.Geometry.YPoint point2 = graph.GetCenter(cursor.Edge.Opposite(node));
                if (horizontal && OrthogonalRouting.AlmostEqual(point.Y, point2.Y) && point.X < point2.X || !horizontal && OrthogonalRouting.AlmostEqual(point.X, point2.X) && point.Y < point2.Y)
                {
                    return cursor.Edge;
                }
                cursor.Next();
            }
            return null;
        }

        /// <summary>
        /// The empty chain has no nodes and an empty edge list. Its negative infinite length sets
        /// it apart from any real chain.
        /// </summary>
        private BusChain()
        {
            edges = new zaldaNia.Algorithms.EdgeList();
            first = null;
            last = null;
            length = double.NegativeInfinity;
        }

        private BusChain(zaldaNia.Algorithms.EdgeList chainEdges, zaldaNia.Algorithms.Node firstNode, zaldaNia.Algorithms.Node lastNode, double chainLength)
        {
            edges = chainEdges;
            first = firstNode;
            last = lastNode;
            length = chainLength;
        }

        internal virtual zaldaNia.Algorithms.EdgeList GetEdges()
        {
            return edges;
        }

        internal virtual zaldaNia.Algorithms.Node GetFirstNode()
        {
            return first;
        }

        internal virtual zaldaNia.Algorithms.Node GetLastNode()
        {
            return last;
        }

        internal virtual double GetLength()
        {
            return length;
        }

        public override string ToString()
        {
            return "[first=" + first + " last=" + last + " length=" + length + "]";
        }
    }

    /// <summary>
    /// Builds a graph of orthogonal segments with a sweep line and derives chains of aligned segments from it.
    /// </summary>
    internal class OrthogonalSweep
    {
        /// <summary>
        /// layoutGraph is a private DefaultLayoutGraph in which each node stands for a point and
        /// each edge for an axis-parallel segment piece between two points.
        /// </summary>
        internal readonly zaldaNia.Layout.LayoutGraph layoutGraph;
        /// <summary>
        /// nodesByPoint maps a point to its node, so segments meeting at equal points share one
        /// node.
        /// </summary>
        internal readonly System.Collections.Generic.IDictionary<object, object> nodesByPoint;
        /// <summary>
        /// horizontalSegments holds one event list per Y value, and verticalSegments one per X
        /// value. The keys are the boxed coordinates.
        /// </summary>
        internal readonly System.Collections.Generic.IDictionary<object, object> horizontalSegments;
        internal readonly System.Collections.Generic.IDictionary<object, object> verticalSegments;
        /// <summary>
        /// movableEdges holds a boolean per segment-graph edge. ProcessEvents sets it true when a
        /// fixed segment was open at the edge's start point, and SplitAtIntersections copies it to
        /// the split pieces. CreateWeightMap gives such edges a NaN weight.
        /// </summary>
        internal readonly zaldaNia.Algorithms.IEdgeMap movableEdges;

        // points that must not be removed from the graph
        internal readonly IObjectSet fixedPoints;
        /// <summary>
        /// Each instance starts with an empty graph and empty event lists. Segments and fixed
        /// points must be added before PrepareSweep or Run.
        /// </summary>
        internal OrthogonalSweep()
        {
            layoutGraph = new zaldaNia.Layout.DefaultLayoutGraph();
            horizontalSegments = new HashMap();
            verticalSegments = new HashMap();
            nodesByPoint = new HashMap();
            movableEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
            fixedPoints = new HashSet();
        }

        /// <summary>
        /// Processes all collected events and builds the segment graph.
        /// </summary>
        internal virtual void PrepareSweep()
        {
            // Horizontal lines are processed first, then vertical ones. Each line's event list is
            // handled on its own and adds its edges to the shared graph.
            IToggleable iterator1 = CollectionExtensions.AsIterator(horizontalSegments.Values);
            while (iterator1.IsEnabled())
            {
                ProcessEvents((System.Collections.Generic.IList<object>)iterator1.GetValue());
            }

            IToggleable iterator2 = CollectionExtensions.AsIterator(verticalSegments.Values);
            while (iterator2.IsEnabled())
            {
                ProcessEvents((System.Collections.Generic.IList<object>)iterator2.GetValue());
            }

            // Crossings are split only after every line has produced its edges. Collinear
            // degree-two nodes are merged afterwards, so splitting does not leave needless
            // interior nodes.
            SplitAtIntersections();
            RemoveCollinearNodes();
        }

        /// <summary>
        /// Builds the segment graph and reduces it to an oriented tree.
        /// </summary>
        internal virtual void Run()
        {
            // PrepareSweep builds the segment graph. Pruning to a minimum spanning tree removes
            // cycles, and leftover isolated nodes are dropped. The single-edge case then gains a
            // middle node so that a node of degree two exists. Dangling non-fixed nodes are peeled
            // off, and finally every edge is oriented away from an inner root.
            PrepareSweep();
            RemoveNonTreeEdges();
            RemoveIsolatedNodes();
            HandleSingleEdge();
            RemoveDanglingNodes();
            OrientFromRoot(1, null);
        }

        /// <summary>
        /// Returns the layout graph with the fixed segments.
        /// </summary>
        internal virtual zaldaNia.Layout.LayoutGraph GetLayoutGraph()
        {
            return layoutGraph;
        }

        /// <summary>
        /// Processes one fixed node.
        /// </summary>
        /// <param name="point"> the fixed node location.</param>
        internal virtual void AddFixedPoint(zaldaNia.Algorithms.Geometry.YPoint point)
        {
            // Fixed points are protected from merging, peeling and pruning, and FindInnerNode
            // never picks them as root. Lookups use YPoint equality, so the point must equal the
            // node center exactly.
            fixedPoints.TryAdd(point);
        }

        /// <summary>
        /// Processes the segments of a polyline given as consecutive points.
        /// </summary>
        /// <param name="points"> the points of the polyline.</param>
        internal virtual void AddSegmentPoints(zaldaNia.Algorithms.Geometry.YPoint[] points)
        {
            // An empty array is ignored. A single point passes the check but creates no segment,
            // because the loop starts at the second point.
            if (points.Length < 1)
            {
                return;
            }
            zaldaNia.Algorithms.Geometry.YPoint point = points[0];
            for (int index = 1; index < points.Length; ++index)
            {
                zaldaNia.Algorithms.Geometry.YPoint to = points[index];
                AddSegment(point, to);
                point = points[index];
            }
        }

        /// <summary>
        /// Processes one segment.
        /// </summary>
        /// <param name="start"> the start point.</param>
        /// <param name="end"> the end point.</param>
        internal virtual void AddSegment(zaldaNia.Algorithms.Geometry.YPoint start, zaldaNia.Algorithms.Geometry.YPoint end)
        {
            // Segments added here are never fixed. Only AddOrthogonalSegment with isFixed true
            // creates fixed ones.
            AddOrthogonalSegment(start, end, false);
        }

        /// <summary>
        /// Processes one orthogonal segment.
        /// </summary>
        /// <param name="start"> the start point.</param>
        /// <param name="end"> the end point.</param>
        /// <param name="isFixed">the flag stored with the segment's start and end events.</param>
        internal virtual void AddOrthogonalSegment(zaldaNia.Algorithms.Geometry.YPoint start, zaldaNia.Algorithms.Geometry.YPoint end, bool isFixed)
        {
            // A segment is horizontal when both ends share Y within Epsilon. If X is shared as
            // well, the segment has zero length and is dropped. If neither coordinate is shared,
            // the segment is diagonal and an InvalidOperationException is thrown.
            bool horizontal = OrthogonalRouting.AlmostEqual(start.Y, end.Y);
            if (horizontal && OrthogonalRouting.AlmostEqual(start.X, end.X))
            {
                return; // zero length lines have no effect
            }
            else if (!horizontal && !OrthogonalRouting.AlmostEqual(start.X, end.X))
            {
                throw new System.InvalidOperationException("Segment is not orthogonal: " + start + " " + end);
            }

            // The points are ordered by their coordinate along the segment, so START lands on the
            // lower coordinate and END on the higher one.
            zaldaNia.Algorithms.Geometry.YPoint[] points = OrthogonalRouting.OrderPoints(start, end, horizontal);
            // A POINT event is placed on the perpendicular line through each end point. A segment
            // running along that line past this point then gets a node there, so T-junctions and
            // corners connect.
            AddEvent(new SweepEvent(points[0], !horizontal));
            AddEvent(new SweepEvent(points[1], !horizontal));
            // Only START (kind 0) and END (kind 2) carry the fixed flag and the opposite point.
            // POINT events never count as fixed.
            AddEvent(new SweepEvent(points[0], points[1], 0, horizontal, isFixed));
            AddEvent(new SweepEvent(points[1], points[0], 2, horizontal, isFixed));
        }

        /// <summary>
        /// Adds a single {@link SweepEvent} to the event list of its line.
        /// </summary>
        private void AddEvent(SweepEvent sweepEvent)
        {
            // The line key is Y for horizontal events and X for vertical events, compared as exact
            // boxed values. Events join one line only when their coordinates are exactly equal,
            // which is why GetBusPaths rounds its input to three decimals first.
            double? value = sweepEvent.IsHorizontalEvent() ? sweepEvent.GetPoint().Y : sweepEvent.GetPoint().X;
            System.Collections.Generic.IList<object> list;
            if (sweepEvent.IsHorizontalEvent())
            {
                if (!horizontalSegments.ContainsKey(value))
                {
                    list = new zaldaNia.Algorithms.YList();
                    horizontalSegments[value] = list;
                }
                else
                {
                    list = (System.Collections.Generic.IList<object>)horizontalSegments[value];
                }
            }
            else if (!verticalSegments.ContainsKey(value))
            {
                list = new zaldaNia.Algorithms.YList();
                verticalSegments[value] = list;
            }
            else
            {
                list = (System.Collections.Generic.IList<object>)verticalSegments[value];
            }

            list.Add(sweepEvent);
        }

        /// <summary>
        /// Returns the horizontal chains followed by the vertical chains of the current graph.
        /// </summary>
        private System.Collections.Generic.IList<object> CollectAllBuses()
        {
            zaldaNia.Algorithms.YList list = new zaldaNia.Algorithms.YList();
            CollectionExtensions.TryAddRange<object>(list, GetBuses(true));
            CollectionExtensions.TryAddRange<object>(list, GetBuses(false));
            return list;
        }

        /// <summary>
        /// Partitions the segment graph into maximal aligned chains of one orientation. Node
        /// centers are sorted, and each node not yet covered starts a chain in increasing X or Y
        /// direction.
        /// </summary>
        internal virtual System.Collections.Generic.IList<object> GetBuses(bool horizontal)
        {
            System.Collections.Generic.IList<object> result = new zaldaNia.Algorithms.YList();
            System.Collections.Generic.IList<object> list2;
            zaldaNia.Algorithms.INodeMap map;
            zaldaNia.Algorithms.INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                // Sorting the centers by the points' natural order makes the choice of start nodes
                // independent of the node order in the graph.
                result.Add(layoutGraph.GetCenter(nodeCursor.Node));
                nodeCursor.Next();
            }

            ListUtilities.Sort(result);
            list2 = new zaldaNia.Algorithms.YList();
            map = layoutGraph.CreateNodeMap();
            IToggleable iterator = CollectionExtensions.AsIterator(result);
            while (iterator.IsEnabled())
            {
                // Only the start node is checked against the visited map. A chain started here may
                // still run through nodes that an earlier chain already covered.
                zaldaNia.Algorithms.Node node = GetOrCreateNode((zaldaNia.Algorithms.Geometry.YPoint)iterator.GetValue());
                if (!map.GetBool(node))
                {
                    BusChain edits = BusChain.CreateChain(layoutGraph, node, horizontal);
                    if (!edits.GetEdges().IsEmpty())
                    {
                        list2.Add(edits);
                        zaldaNia.Algorithms.IEdgeCursor edgeCursor = edits.GetEdges().Edges();
                        while (edgeCursor.Ok)
                        {
                            map.SetBool(edgeCursor.Edge.Source, true);
                            map.SetBool(edgeCursor.Edge.Target, true);
                            edgeCursor.Next();
                        }
                    }
                }
            }

            // The temporary node map is released before returning.
            layoutGraph.DisposeNodeMap(map);
            return list2;
        }

        /// <summary>
        /// Creates one edge between each pair of consecutive distinct nodes of the point list,
        /// reusing nodes for known points. Example: points A, A, B, C give edges A→B and B→C. Fewer
        /// than two points give an empty array.
        /// </summary>
        private zaldaNia.Algorithms.Edge[] CreateChainEdges(System.Collections.Generic.IList<object> points)
        {
            if (points.Count < 2)
            {
                return new zaldaNia.Algorithms.Edge[0];
            }
            zaldaNia.Algorithms.Node node = null;
            System.Collections.Generic.IList<object> list = new zaldaNia.Algorithms.YList();
            IToggleable iterator = CollectionExtensions.AsIterator(points);
            while (iterator.IsEnabled())
            {
                zaldaNia.Algorithms.Node node2 = GetOrCreateNode((zaldaNia.Algorithms.Geometry.YPoint)iterator.GetValue());
                if (node != null && !node2.Equals(node))
                {
                    list.Add(layoutGraph.CreateEdge(node, node2));
                }

                if (node == null || !node2.Equals(node))
                {
                    node = node2;
                }
            }

            return (zaldaNia.Algorithms.Edge[])CollectionExtensions.CopyToArray(list, new zaldaNia.Algorithms.Edge[list.Count]);
        }

        /// <summary>
        /// A new node is given a size of 10 by 10 and centered on the point. Lookup uses the point
        /// as a dictionary key, so only equal points share a node.
        /// </summary>
        private zaldaNia.Algorithms.Node GetOrCreateNode(zaldaNia.Algorithms.Geometry.YPoint point)
        {
            if (nodesByPoint.ContainsKey(point))
            {
                return (zaldaNia.Algorithms.Node)nodesByPoint[point];
            }
            zaldaNia.Algorithms.Node node = layoutGraph.CreateNode();
            layoutGraph.SetSize(node, 10, 10);
            layoutGraph.SetCenter(node, point.X, point.Y);
            nodesByPoint[point] = node;
            return node;
        }

        /// <summary>
        /// Processes all events of one line and creates the edges of the segments found.
        /// 
        /// This method basically applies one iteration of the sweepline algorithm. 
        /// </summary>
        /// <param name="events"> unsorted collection of {@link SweepEvent} instances that lie on the same line.</param>
        private void ProcessEvents(System.Collections.Generic.IList<object> events)
        {
            // Sorting orders events along the line, and at equal coordinates START comes before
            // POINT and POINT before END. That order lets touching segments merge: for S(0), S(5),
            // E(10), E(20) the open count never reaches zero before 20, so one run 0, 5, 10, 20 is
            // produced.
            ListUtilities.Sort(events);

            // number of open segments
            int activeState = 0;

            // number of open fixed segments
            int bigncount = 0;

            // points of the current segment
            zaldaNia.Algorithms.YList points = new zaldaNia.Algorithms.YList();

            // for each point, whether a fixed segment is open there
            zaldaNia.Algorithms.YList bigns = new zaldaNia.Algorithms.YList();

            IToggleable iterator = CollectionExtensions.AsIterator(events);
            while (iterator.IsEnabled())
            {
                SweepEvent sweepEvent = (SweepEvent)iterator.GetValue();
                switch (sweepEvent.GetKind())
                {
                    // START: a fixed segment raises the fixed counter before its point is
                    // recorded, so the point is marked as lying under a fixed segment.
                    case 0:
                        if (sweepEvent.IsFixed())
                        {
                            bigncount++;
                        }
                        // A start at the point just recorded adds no new point. It only ORs the
                        // fixed state into that point's flag.
                        if (!points.IsEmpty() && sweepEvent.GetPoint().Equals(points.Last))
                        {
                            bool? _bignLast = (bool?)(bigns.Last);
                            zaldaNia.Algorithms.ListCell _bignLastCell = bigns.LastCell;
                            _bignLastCell.Info = (LangSupport.ConvertToBoolean(_bignLast) || bigncount > 0);
                        }
                        else
                        {
                            points.Add(sweepEvent.GetPoint());
                            bigns.Add(bigncount > 0);
                        }
                        activeState++;
                        break;

                    // POINT: splits the current run at an interior point. Outside an open run the
                    // points list is empty and the event is ignored.
                    case 1:
                    default:
                        if (!points.IsEmpty())
                        {
                            if (!sweepEvent.GetPoint().Equals(points.Last))
                            {
                                points.Add(sweepEvent.GetPoint());
                                bigns.Add(bigncount > 0);
                            }
                        }
                        break;

                    // END: records the end point unless it repeats the previous point, then closes
                    // one open segment.
                    case 2:
                        if (points.IsEmpty() || !sweepEvent.GetPoint().Equals(points.Last))
                        {
                            points.Add(sweepEvent.GetPoint());
                            bigns.Add(bigncount > 0);
                        }
                        activeState--;
                        // The open count reached zero, so the whole run of points is converted
                        // into edges in one step.
                        if (activeState == 0)
                        {
                            // a segment completed here
                            zaldaNia.Algorithms.Edge[] motions = CreateChainEdges(points);
                            // Flag i belongs to the point where edge i starts. The loop stops
                            // after the last edge, so the final point's flag is never used.
                            int counter = 0;
                            zaldaNia.Algorithms.ICursor bignCursor = bigns.Cursor();
                            while (bignCursor.Ok)
                            {
                                if (counter >= motions.Length)
                                {
                                    break;
                                }
                                bool? bign = (bool?)bignCursor.Current;
                                movableEdges.SetBool(motions[counter], LangSupport.ConvertToBoolean(bign));
                                bignCursor.Next();
                                counter++;
                            }

                            points.Clear();
                            bigns.Clear();
                        }
                        else if (activeState < 0)
                        {
                            // More END events than START events on one line throw an
                            // InvalidOperationException.
                            throw new System.InvalidOperationException("Event list contains too many end events.");
                        }
                        // The fixed counter drops only after the end point was recorded, so the
                        // flag at an end point still counts the fixed segment that closes there.
                        if (sweepEvent.IsFixed())
                        {
                            bigncount--;
                        }
                        break;
                }
            }

            // A run still open after the last event means a start without a matching end, which
            // also throws.
            if (activeState > 0)
            {
                throw new System.InvalidOperationException("Event list contains too many start events.");
            }
        }

        /// <summary>
        /// Computes intersection points and splits the edges there.
        /// </summary>
        private void SplitAtIntersections()
        {
            // Wraps every edge of the graph as an EdgeSegment. The intersection algorithm reports
            // candidate pairs to the handler, which records their crossing points on both
            // segments.
            zaldaNia.Algorithms.YList lineSegments = new zaldaNia.Algorithms.YList();
            zaldaNia.Algorithms.IEdgeCursor cursor = layoutGraph.GetEdgeCursor();
            while (cursor.Ok)
            {
                lineSegments.Add(new EdgeSegment(cursor.Edge));
                cursor.Next();
            }

            zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.Intersect(lineSegments, new IntersectionHandler());
            zaldaNia.Algorithms.ICursor cursor2 = lineSegments.Cursor();
            while (cursor2.Ok)
            {
                EdgeSegment lineSegment = (EdgeSegment)cursor2.Current;
                zaldaNia.Algorithms.YList relPoints = lineSegment.GetFreePoints();
                // The free points always include both end points. More than two means there is at
                // least one extra crossing, and the edge must be split there.
                if (relPoints.Count > 2)
                {
                    // Edges are created between all consecutive sorted points, reusing existing
                    // nodes. The first new edge covers the same piece as the first part of the
                    // original.
                    zaldaNia.Algorithms.Edge[] newEditSegments = CreateChainEdges(relPoints);
                    // The original's flag is copied to every piece, so splitting does not lose the
                    // marking.
                    if (movableEdges.GetBool(lineSegment.GetEdge()))
                    {
                        for (int index = 0; index < newEditSegments.Length; ++index)
                        {
                            movableEdges.SetBool(newEditSegments[index], true);
                        }
                    }
                    // The original edge is moved onto the first piece and that duplicate piece is
                    // removed. The original edge object, with its map entries, survives as the
                    // first part.
                    layoutGraph.ChangeEdge(lineSegment.GetEdge(), newEditSegments[0].Source, newEditSegments[0].Target);
                    layoutGraph.RemoveEdge(newEditSegments[0]);
                }
                cursor2.Next();
            }
        }

        /// <summary>
        /// Removes nodes of degree two that lie on a straight line.
        /// </summary>
        private void RemoveCollinearNodes()
        {
            // Iterates over a snapshot of the nodes, so nodes can be removed while walking.
            zaldaNia.Algorithms.INodeCursor cursor = (new zaldaNia.Algorithms.NodeList(layoutGraph.GetNodeCursor())).Nodes();
            while (cursor.Ok)
            {
                zaldaNia.Algorithms.Node v = cursor.Node;
                // Only non-fixed nodes of degree two can be merged. Nodes where segments join or
                // end are kept.
                if (v.Degree == 2 && !fixedPoints.Contains(layoutGraph.GetCenter(v)))
                {
                    zaldaNia.Algorithms.EdgeList edges = new zaldaNia.Algorithms.EdgeList(v.GetEdgeCursor());
                    zaldaNia.Algorithms.Edge e1 = edges.FirstEdge();
                    zaldaNia.Algorithms.Edge e2 = edges.LastEdge();
                    // A corner node is not collinear with its two neighbours, so bends survive.
                    // Only nodes in the middle of a straight run are merged.
                    if (zaldaNia.Algorithms.Geometry.Geom.Collinear(layoutGraph.GetCenter(e1.Opposite(v)), layoutGraph.GetCenter(e2.Opposite(v)), layoutGraph.GetCenter(v)))
                    {
                        // e1 keeps its direction: its end at v is replaced by e2's far node, so e1
                        // bridges the gap and e2 becomes redundant.
                        if (e1.Source.Equals(v))
                        {
                            layoutGraph.ChangeEdge(e1, edges.LastEdge().Opposite(v), e1.Target);
                        }
                        else
                        {
                            layoutGraph.ChangeEdge(e1, e1.Source, edges.LastEdge().Opposite(v));
                        }

                        // e2 and v are removed, and the point-to-node entry for v's rounded center
                        // is dropped.
                        layoutGraph.RemoveEdge(e2);
                        layoutGraph.RemoveNode(v);
                        nodesByPoint.Remove(OrthogonalRouting.RoundPoint(layoutGraph.GetCenter(v)));
                    }
                }
                cursor.Next();
            }
        }

        /// <summary>
        /// Removes <em>lonely</em> nodes.
        /// </summary>
        private void RemoveIsolatedNodes()
        {
            // Nodes of degree zero are collected from a snapshot first and removed afterwards.
            zaldaNia.Algorithms.NodeList lonelies = new zaldaNia.Algorithms.NodeList();
            zaldaNia.Algorithms.INodeCursor cursor = (new zaldaNia.Algorithms.NodeList(layoutGraph.GetNodeCursor())).Nodes();
            while (cursor.Ok)
            {
                if (cursor.Node.Degree == 0)
                {
                    lonelies.Add(cursor.Node);
                }

                cursor.Next();
            }

            zaldaNia.Algorithms.INodeCursor deleter = lonelies.Nodes();
            while (deleter.Ok)
            {
                layoutGraph.RemoveNode(deleter.Node);
                deleter.Next();
            }
        }

        /// <summary>
        /// Special case: a graph with at most one edge is split at the edge's midpoint.
        /// </summary>
        private void HandleSingleEdge()
        {
            // Only a graph with exactly one edge is changed; any other edge count returns at once.
            if (layoutGraph.E != 1)
            {
                return;
            }
            // Exactly one edge is left here, so FirstEdge returns it.
            zaldaNia.Algorithms.Edge singleEdge = layoutGraph.FirstEdge;
            // The edge is replaced by two edges from a new middle node to its ends, giving
            // FindInnerNode a node of degree two. Example: ends at (0,0) and (10,0) give a middle
            // node at (5,0). The new node gets no size and no nodesByPoint entry.
            layoutGraph.RemoveEdge(singleEdge);
            zaldaNia.Algorithms.Node middleNode = layoutGraph.CreateNode();
            layoutGraph.SetCenter(middleNode, zaldaNia.Algorithms.Geometry.YPoint.MidPoint(layoutGraph.GetCenter(singleEdge.Source), layoutGraph.GetCenter(singleEdge.Target)));
            layoutGraph.CreateEdge(middleNode, singleEdge.Source);
            layoutGraph.CreateEdge(middleNode, singleEdge.Target);
        }

        /// <summary>
        /// Remove all unnecessary nodes in the graph
        /// </summary>
        private void RemoveDanglingNodes()
        {
            // Peels the graph from its leaves. Non-fixed nodes are queued with their degree as
            // key. While the smallest key is at most one, that node is popped and its queued
            // neighbours' keys are lowered by one. Example: fixed F–a–b. b is popped with key 1, a
            // drops to 1 and is popped, and only F remains.
            NodeIndexedQueue outgoingSortedNodes = new NodeIndexedQueue(layoutGraph);
            zaldaNia.Algorithms.INodeCursor cursor = layoutGraph.GetNodeCursor();
            while (cursor.Ok)
            {
                zaldaNia.Algorithms.Node node = cursor.Node;
                // Fixed points never enter the queue, so they are never removed and peeling stops
                // at them.
                if (!fixedPoints.Contains(OrthogonalRouting.RoundPoint(layoutGraph.GetCenter(node))))
                {
                    outgoingSortedNodes.Assign(node, node.Degree);
                }

                cursor.Next();
            }

            zaldaNia.Algorithms.NodeList garbage = new zaldaNia.Algorithms.NodeList();
            while (!outgoingSortedNodes.IsReady())
            {
                if (outgoingSortedNodes.MinKey() > 1)
                {
                    break; // the element with minimal degree is no dangling node
                }

                zaldaNia.Algorithms.Node minimum = outgoingSortedNodes.Pop();
                zaldaNia.Algorithms.INodeCursor outCursor = minimum.GetNeighborCursor();
                while (outCursor.Ok)
                {
                    zaldaNia.Algorithms.Node v = outCursor.Node;
                    if (outgoingSortedNodes.Contains(v))
                    {
                        // The neighbour is re-queued with its stored key minus one, because the
                        // popped node no longer counts towards its degree.
                        outgoingSortedNodes.Push(v, outgoingSortedNodes.IndexOf(v) - 1);
                    }

                    outCursor.Next();
                }

                // Nodes are only collected while the queue runs. They are removed after it
                // empties, so graph degrees do not change during peeling.
                garbage.Add(minimum);
            }

            zaldaNia.Algorithms.INodeCursor garbageCursor = garbage.Nodes();
            while (garbageCursor.Ok)
            {
                zaldaNia.Algorithms.Node v = garbageCursor.Node;
                layoutGraph.RemoveNode(v);
                garbageCursor.Next();
            }
        }

        /// <summary>
        /// Computes the edge weights used for the minimum spanning tree of the segment graph.
        /// </summary>
        private OrthogonalRouting.ScaledDataMap CreateWeightMap(bool skipFixed)
        {
            // Every edge that lies in a horizontal or vertical chain gets a weight. The
            // ScaledDataMap turns the stored lengths into weights, with a minimum of one.
            OrthogonalRouting.ScaledDataMap modifier = new OrthogonalRouting.ScaledDataMap(layoutGraph.CreateEdgeMap(), 1);
            IToggleable iterator = CollectionExtensions.AsIterator(CollectAllBuses());
            while (iterator.IsEnabled())
            {
                BusChain edits = (BusChain)iterator.GetValue();
                zaldaNia.Algorithms.IEdgeCursor edgeCursor = edits.GetEdges().Edges();
                while (edgeCursor.Ok)
                {
                    // With skipFixed, edges flagged in movableEdges store NaN, which the map reads
                    // as weight zero. These edges are the cheapest and are preferred by the
                    // spanning tree.
                    if (skipFixed && movableEdges.GetBool(edgeCursor.Edge))
                    {
                        modifier.SetDouble(edgeCursor.Edge, double.NaN);
                    }
                    else
                    {
                        // Each edge gets its whole chain's length, so edges of longer chains end
                        // up with smaller weights. Example: chains of length 100 and 40 give
                        // weights 1 and 61.
                        modifier.SetDouble(edgeCursor.Edge, edits.GetLength()); // set the weight of the edge
                    }
                    edgeCursor.Next();
                }
            }
            return modifier;
        }

        private void RemoveNonTreeEdges()
        {
            // Keeps a minimum spanning tree under the chain-based weights and removes every other
            // edge, together with any non-fixed branch that becomes dangling.
            OrthogonalRouting.ScaledDataMap lengthMap = CreateWeightMap(true);
            zaldaNia.Algorithms.EdgeList spanningTreeEdges = zaldaNia.Algorithms.SpanningTrees.Minimum(layoutGraph, lengthMap);
            zaldaNia.Algorithms.IEdgeMap spanningTreeEdgeMap = layoutGraph.CreateEdgeMap();
            OrthogonalRouting.MarkEdges(spanningTreeEdgeMap, spanningTreeEdges);
            zaldaNia.Algorithms.EdgeList garbageEdges = new zaldaNia.Algorithms.EdgeList();
            zaldaNia.Algorithms.IEdgeCursor cursor = layoutGraph.GetEdgeCursor();
            while (cursor.Ok)
            {
                if (!spanningTreeEdgeMap.GetBool(cursor.Edge))
                {
                    garbageEdges.Add(cursor.Edge);
                }

                cursor.Next();
            }

            // Removing an edge can leave an end node of degree one. If that node is not fixed, its
            // remaining edge is queued as well, so dead branches are peeled back until a junction
            // or a fixed point is reached.
            while (!garbageEdges.IsEmpty())
            {
                zaldaNia.Algorithms.Edge curEdge = garbageEdges.PopEdge();

                // nodes that become dangling after removing an edge are removed via their remaining edge
                layoutGraph.RemoveEdge(curEdge);
                foreach (zaldaNia.Algorithms.Node node in new zaldaNia.Algorithms.Node[] { curEdge.Source, curEdge.Target })
                {
                    if (node.Degree == 1 && !fixedPoints.Contains(layoutGraph.GetCenter(node)))
                    {
                        zaldaNia.Algorithms.Edge missingEdge = node.FirstInEdge != null ? node.FirstInEdge : node.FirstOutEdge;
                        garbageEdges.AddLast(missingEdge);
                    }
                }
            }
            // Only the weight map's inner edge map is released here.
            layoutGraph.DisposeEdgeMap((zaldaNia.Algorithms.IEdgeMap)lengthMap.GetInnerMap());
        }

        /// <param name="depth"> the recursion depth</param>
        private void OrientFromRoot(int depth, zaldaNia.Algorithms.Edge edge)
        {
            // Starting from an inner node, or from the target of the entering edge, reverses every
            // other incoming edge so it points away, then recurses over the outgoing edges. On a
            // tree this orients all edges away from the root. The recursion depth grows with the
            // tree height.
            zaldaNia.Algorithms.Node w = edge == null ? FindInnerNode() : edge.Target;
            // No inner node means no root, so the graph is left unoriented.
            if (w == null)
            {
                return;
            }
            // The incoming edges are copied first because ReverseEdge changes the node's in-edge
            // list while it is being iterated.
            zaldaNia.Algorithms.EdgeList incomingEdges = new zaldaNia.Algorithms.EdgeList(w.GetInEdgeCursor(null)); // "copy" intended

            zaldaNia.Algorithms.IEdgeCursor incomingEdgesCursor = incomingEdges.Edges();

            // reverse all incoming edges
            while (incomingEdgesCursor.Ok)
            {
                // The edge through which w was reached stays incoming. Reversing it would send the
                // walk back up the tree.
                if (!incomingEdgesCursor.Edge.Equals(edge))
                {
                    layoutGraph.ReverseEdge(incomingEdgesCursor.Edge);
                }

                incomingEdgesCursor.Next();
            }
            // The outgoing edges now include the ones just reversed, so every neighbour except the
            // parent is visited.
            zaldaNia.Algorithms.IEdgeCursor outgoingEdgesCursor = w.GetOutEdgeCursor(null);
            while (outgoingEdgesCursor.Ok)
            {
                OrientFromRoot(depth + 1, outgoingEdgesCursor.Edge);
                outgoingEdgesCursor.Next();
            }
        }

        /// <summary>
        /// Returns the last node in cursor order that has degree above one and is not a fixed
        /// point, or null if there is none.
        /// </summary>
        private zaldaNia.Algorithms.Node FindInnerNode()
        {
            zaldaNia.Algorithms.Node result = null;
            zaldaNia.Algorithms.INodeCursor cursor = layoutGraph.GetNodeCursor();
            while (cursor.Ok)
            {
                zaldaNia.Algorithms.Node v = cursor.Node;
                if (v.Degree > 1 && !fixedPoints.Contains(layoutGraph.GetCenter(v)))
                {
                    result = v;
                }
                cursor.Next();
            }
            return result;
        }

        private sealed class IntersectionHandler : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler
        {
            public IntersectionHandler()
            {
            }

            public void CheckIntersection(object a, object b)
            {
                EdgeSegment ha = (EdgeSegment)a;
                EdgeSegment hb = (EdgeSegment)b;
                // force is true, so crossings at segment end points count too. Segments that meet
                // in a T-junction or at a corner also receive a shared node.
                zaldaNia.Algorithms.Geometry.Point2D p = OrthogonalRouting.IntersectSegments(ha.GetSegment(), hb.GetSegment(), true);
                if (p != null)
                {
                    zaldaNia.Algorithms.Geometry.YPoint point = new zaldaNia.Algorithms.Geometry.YPoint(p.X, p.Y);
                    ha.AddFixedPoint(point);
                    hb.AddFixedPoint(point);
                }
            }
        }
    }

    /// <summary>
    /// An event of the sweep along one line: the start, a point or the end of a segment.
    /// Events are ordered by their coordinate along the line and then by their kind.
    /// </summary>
    private sealed class SweepEvent : System.IComparable
    {
        /// <summary>
        /// The kind values decide the order at equal coordinates: START (0), then POINT (1), then
        /// END (2).
        /// </summary>
        internal const int StartKind = 0;
        internal const int PointKind = 1;
        internal const int EndKind = 2;
        private readonly int kind;
        private readonly zaldaNia.Algorithms.Geometry.YPoint point;
        private readonly zaldaNia.Algorithms.Geometry.YPoint opposite;
        private readonly bool horizontal;
        private readonly bool isFixed;
        /// <summary>
        /// Creates a POINT event, which has no opposite point and is never fixed.
        /// </summary>
        internal SweepEvent(zaldaNia.Algorithms.Geometry.YPoint eventPoint, bool isHorizontal) : this(eventPoint, null, 1, isHorizontal, false)
        {
        }

        internal SweepEvent(zaldaNia.Algorithms.Geometry.YPoint eventPoint, zaldaNia.Algorithms.Geometry.YPoint oppositePoint, int eventKind, bool isHorizontal, bool fixedFlag)
        {
            opposite = oppositePoint;
            kind = eventKind;
            point = eventPoint;
            horizontal = isHorizontal;
            isFixed = fixedFlag;
        }

        internal int GetKind()
        {
            return kind;
        }

        /// <summary>
        /// Returns the coordinate along the event's line: X for horizontal events, Y for vertical
        /// ones.
        /// </summary>
        private double GetSweepCoordinate()
        {
            return OrthogonalRouting.GetCoordinate(point, horizontal);
        }

        internal zaldaNia.Algorithms.Geometry.YPoint GetPoint()
        {
            return point;
        }

        internal bool IsHorizontalEvent()
        {
            return horizontal;
        }

        public bool IsFixed()
        {
            return isFixed;
        }

        /// <summary>
        /// Compares first by the coordinate along the line, then by kind. An end at 5 therefore
        /// sorts after a start at 5.
        /// </summary>
        public int CompareTo(object target)
        {
            SweepEvent sweepEvent = (SweepEvent)target;
            int compByValue = OrthogonalRouting.CompareValues(GetSweepCoordinate(), sweepEvent.GetSweepCoordinate());
            if (compByValue == 0)
            {
                // events at the same coordinate are ordered by their kind
                return zaldaNia.Algorithms.Util.Comparers.CompareInts(GetKind(), sweepEvent.GetKind());
            }
            return compByValue;
        }

        public override string ToString()
        {
            return "SweepEvent [" + KindToString(kind) + ", horizontal=" + horizontal + ", fixed=" + isFixed + ", " + point + "]";
        }

        private static string KindToString(int eventKind)
        {
            switch (eventKind)
            {
                case 0: return "START";
                case 1: return "POINT";
                case 2: return "END";
            }
            return "NONE";
        }
    }

    /// <summary>
    /// Wraps a two-point edge so that it can be used in the intersection algorithm and collects its crossing points.
    /// </summary>
    private class EdgeSegment : zaldaNia.Algorithms.Geometry.IPlaneObject
    {
        /// <summary>
        /// segment and boundingBox are built from the edge's two rounded path points, ordered by
        /// ArrayUtilities.SortArray. crossingPoints gathers the points reported by the intersection
        /// handler.
        /// </summary>
        private readonly zaldaNia.Algorithms.Edge edge;
        private readonly DirectedSegment segment;
        private readonly zaldaNia.Algorithms.Geometry.YRectangle boundingBox;
        private readonly IObjectSet crossingPoints;
        internal EdgeSegment(zaldaNia.Algorithms.Edge wrappedEdge)
        {
            // The path points returned by ToArray are rounded to three decimals. Only two-point
            // edges, as created by the sweep, are accepted; any other count throws an
            // ArgumentException.
            zaldaNia.Algorithms.Geometry.YPoint[] copiedPath = OrthogonalRouting.RoundPoints(((zaldaNia.Layout.LayoutGraph)wrappedEdge.Graph).GetPath(wrappedEdge).ToArray());
            if (copiedPath.Length != 2)
            {
                throw new System.ArgumentException("Edge path length must be equal to 2.");
            }
            // Sorting makes the segment and its box independent of the edge's direction.
            ArrayUtilities.SortArray(copiedPath);
            edge = wrappedEdge;
            segment = new DirectedSegment(copiedPath[0].X, copiedPath[0].Y, copiedPath[1].X, copiedPath[1].Y);
            boundingBox = new zaldaNia.Algorithms.Geometry.YRectangle(copiedPath[0].X, copiedPath[0].Y, copiedPath[1].X - copiedPath[0].X, copiedPath[1].Y - copiedPath[0].Y);
            crossingPoints = new HashSet();
        }

        public virtual zaldaNia.Algorithms.Geometry.YRectangle BoundingBox
        {
            get
            {
                return boundingBox;
            }
        }

        internal virtual DirectedSegment GetSegment()
        {
            return segment;
        }

        internal virtual zaldaNia.Algorithms.Edge GetEdge()
        {
            return edge;
        }

        /// <summary>
        /// The set keeps each crossing point once, even when several pairs report it.
        /// </summary>
        internal virtual void AddFixedPoint(zaldaNia.Algorithms.Geometry.YPoint point)
        {
            crossingPoints.TryAdd(point);
        }

        /// <summary>
        /// Returns the crossing points plus the edge's rounded end points, sorted by the points'
        /// natural order. Example: an edge from (0,0) to (10,0) crossed at (4,0) gives (0,0),
        /// (4,0), (10,0).
        /// </summary>
        internal virtual zaldaNia.Algorithms.YList GetFreePoints()
        {
            zaldaNia.Algorithms.YList result = new zaldaNia.Algorithms.YList(crossingPoints);
            zaldaNia.Algorithms.Geometry.YPoint[] polyline = OrthogonalRouting.RoundPoints(((zaldaNia.Layout.LayoutGraph)edge.Graph).GetPath(edge).ToArray());
            if (!crossingPoints.Contains(polyline[0]))
            {
                result.Add(polyline[0]);
            }

            if (!crossingPoints.Contains(polyline[polyline.Length - 1]))
            {
                result.Add(polyline[polyline.Length - 1]);
            }
            ListUtilities.Sort(result);
            return result;
        }
    }

    /// <summary>
    /// Wraps a data map and provides weights that are inverted relative to the maximum stored value.
    /// </summary>
    private class ScaledDataMap : zaldaNia.Algorithms.IDataMap, zaldaNia.Algorithms.IDataProvider, zaldaNia.Algorithms.IDataAcceptor
    {
        // the maximum of all finite values stored so far
        private double maxValue;
        private readonly zaldaNia.Algorithms.IDataMap innerMap;

        // the minimal value to return
        private readonly double minValue;
        /// <summary>
        /// maxValue starts at double.MinValue, so the first finite value written becomes the
        /// maximum.
        /// </summary>
        internal ScaledDataMap(zaldaNia.Algorithms.IDataMap map, double minimum)
        {
            innerMap = map;
            minValue = minimum;
            maxValue = double.MinValue;
        }

        public virtual zaldaNia.Algorithms.IDataMap GetInnerMap()
        {
            return innerMap;
        }

        /// <summary>
        /// Only boxed double values are stored. Values of any other type are ignored without error.
        /// </summary>
        public virtual void Set(object dataHolder, object value)
        {
            if (value is double?)
            {
                SetDouble(dataHolder, LangSupport.ConvertToDouble((double?)value));
            }
        }

        // Updates the maximum, if necessary.
        public virtual void SetDouble(object dataHolder, double value)
        {
            // The raw value always goes to the inner map, but NaN and infinite values never raise
            // the maximum.
            innerMap.SetDouble(dataHolder, value);
            if (!double.IsInfinity(value) && !double.IsNaN(value) && value > maxValue)
            {
                maxValue = value;
            }
        }

        public virtual object Get(object dataHolder)
        {
            return GetDouble(dataHolder);
        }

        // Returns the minimal value plus the distance of the stored value to the maximum; NaN and infinite values yield zero.
        public virtual double GetDouble(object dataHolder)
        {
            // The result depends on the maximum at read time, so all values must be written before
            // any weight is read. Example: with a maximum of 100 and a minimum of 1, a stored 40
            // reads as 61 and a stored 100 reads as 1.
            double value = innerMap.GetDouble(dataHolder);
            if (!double.IsNaN(value) && !double.IsInfinity(value))
            {
                return minValue + System.Math.Max(maxValue - value, 0);
            }
            return 0;
        }

        /// <summary>
        /// Returns the value as stored, without scaling.
        /// </summary>
        public virtual object GetInnerObject(object dataHolder)
        {
            return innerMap.Get(dataHolder);
        }

        public virtual double GetInnerDouble(object dataHolder)
        {
            return innerMap.GetDouble(dataHolder);
        }

        /// <summary>
        /// The map only handles doubles; int and bool access throws NotSupportedException.
        /// </summary>
        public virtual void SetInt(object dataHolder, int value)
        {
            throw new System.NotSupportedException();
        }

        public virtual void SetBool(object dataHolder, bool value)
        {
            throw new System.NotSupportedException();
        }

        public virtual int GetInt(object dataHolder)
        {
            throw new System.NotSupportedException();
        }

        public virtual bool GetBool(object dataHolder)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Floors to one decimal place through DecimalRounding. CeilToGrid and RoundToGrid work the
    /// same way with ceiling and rounding; for example, RoundToGrid(3.14159) gives 3.1.
    /// </summary>
    internal static double FloorToGrid(double value)
    {
        return DecimalRounding.FloorToDecimals(value, CoarseDigits);
    }

    internal static double CeilToGrid(double value)
    {
        return DecimalRounding.CeilingToDecimals(value, CoarseDigits);
    }

    internal static double RoundToGrid(double value)
    {
        return DecimalRounding.RoundToDecimals(value, CoarseDigits);
    }

    /// <summary>
    /// Rounds to three decimal places; for example, 3.14159 becomes 3.142. All point keys used by
    /// the sweep and the anchors pass through this rounding.
    /// </summary>
    internal static double RoundCoordinate(double value)
    {
        return DecimalRounding.RoundToDecimals(value, FineDigits);
    }

    internal static zaldaNia.Algorithms.Geometry.YPoint RoundPoint(zaldaNia.Algorithms.Geometry.YPoint point)
    {
        return new zaldaNia.Algorithms.Geometry.YPoint(OrthogonalRouting.RoundCoordinate(point.X), OrthogonalRouting.RoundCoordinate(point.Y));
    }

    internal static zaldaNia.Algorithms.Geometry.YDimension RoundDimension(zaldaNia.Algorithms.Geometry.YDimension dimension)
    {
        return new zaldaNia.Algorithms.Geometry.YDimension(OrthogonalRouting.RoundCoordinate(dimension.Width), OrthogonalRouting.RoundCoordinate(dimension.Height));
    }

    /// <summary>
    /// Rounds every entry in place and returns the same array, so the caller's array changes. Null
    /// gives null.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.YPoint[] RoundPoints(zaldaNia.Algorithms.Geometry.YPoint[] points)
    {
        if (points == null)
        {
            return null;
        }
        for (int index = 0; index < points.Length; index++)
        {
            points[index] = OrthogonalRouting.RoundPoint(points[index]);
        }

        return points;
    }

    /// <summary>
    /// Returns a new segment with all four coordinates rounded to three decimals.
    /// </summary>
    internal static DirectedSegment RoundSegment(DirectedSegment segment)
    {
        return new DirectedSegment(OrthogonalRouting.RoundCoordinate(segment.StartX()), OrthogonalRouting.RoundCoordinate(segment.StartY()), OrthogonalRouting.RoundCoordinate(segment.EndX()), OrthogonalRouting.RoundCoordinate(segment.EndY()));
    }

    /// <summary>
    /// Builds the first or the last segment of the point list, starting at the end point and
    /// running towards its neighbour. It returns null when that segment is diagonal by exact
    /// comparison. The list needs at least two points.
    /// </summary>
    internal static DirectedSegment CreateAxisSegment(zaldaNia.Algorithms.Geometry.YPoint[] points, bool atStart)
    {
        zaldaNia.Algorithms.Geometry.YPoint p;
        zaldaNia.Algorithms.Geometry.YPoint q;
        if (atStart)
        {
            p = new zaldaNia.Algorithms.Geometry.YPoint(points[0].X, points[0].Y);
            q = new zaldaNia.Algorithms.Geometry.YPoint(points[1].X, points[1].Y);
        }
        else
        {
            p = new zaldaNia.Algorithms.Geometry.YPoint(points[points.Length - 1].X, points[points.Length - 1].Y);
            q = new zaldaNia.Algorithms.Geometry.YPoint(points[points.Length - 2].X, points[points.Length - 2].Y);
        }
        if (p.X != q.X && p.Y != q.Y)
        {
            return null;
        }
        return new DirectedSegment(p, q);
    }

    /// <summary>
    /// Returns the segment's bounding box grown by the margin on every side. Example: (0,0) to
    /// (10,0) with margin 2 gives x -2, y -2, width 14, height 4.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.Rectangle2D GetSegmentBounds(DirectedSegment segment, double margin)
    {
        return new zaldaNia.Algorithms.Geometry.Rectangle2D(System.Math.Min(segment.StartX(), segment.EndX()) - margin, System.Math.Min(segment.StartY(), segment.EndY()) - margin, System.Math.Abs(segment.EndX() - segment.StartX()) + 2 * margin, System.Math.Abs(segment.EndY() - segment.StartY()) + 2 * margin);
    }

    /// <summary>
    /// Grows the given box by the margin on every side, so width and height each gain twice the
    /// margin.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.Rectangle2D CreateBounds(double x, double y, double width, double height, double margin)
    {
        return new zaldaNia.Algorithms.Geometry.Rectangle2D(x - margin, y - margin, width + 2 * margin, height + 2 * margin);
    }

    /// <summary>
    /// Lengthens an axis-parallel segment by halo at both ends and orders it from the lower to the
    /// higher coordinate. Segments not horizontal within Epsilon are treated as vertical at
    /// start.X. Example: (10,5) to (0,5) with halo 2 gives (-2,5) to (12,5). A halo of about zero
    /// returns the points unchanged.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.LineSegment CreateEnlargedSegment(zaldaNia.Algorithms.Geometry.YPoint start, zaldaNia.Algorithms.Geometry.YPoint end, double halo)
    {
        if (OrthogonalRouting.AlmostEqual(halo, 0))
        {
            return new zaldaNia.Algorithms.Geometry.LineSegment(start, end);
        }
        double low;
        double high;
        if (OrthogonalRouting.AlmostEqual(start.Y, end.Y))
        {
            low = System.Math.Min(start.X, end.X);
            high = System.Math.Max(start.X, end.X);
            return new zaldaNia.Algorithms.Geometry.LineSegment(new zaldaNia.Algorithms.Geometry.YPoint(low - halo, start.Y), new zaldaNia.Algorithms.Geometry.YPoint(high + halo, start.Y));
        }
        else
        {
            low = System.Math.Min(start.Y, end.Y);
            high = System.Math.Max(start.Y, end.Y);
            return new zaldaNia.Algorithms.Geometry.LineSegment(new zaldaNia.Algorithms.Geometry.YPoint(start.X, low - halo), new zaldaNia.Algorithms.Geometry.YPoint(start.X, high + halo));
        }
    }

    /// <summary>
    /// Solves for the parameter t of the crossing on the first segment using the 2D cross product.
    /// Example: (0,0)→(10,0) and (4,-5)→(4,5) give denominator -100 and t = -40 / -100 = 0.4, so
    /// the point is (4,0).
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.Point2D IntersectSegments(DirectedSegment segment1, DirectedSegment segment2, bool force)
    {
        if (!segment1.Intersects(segment2))
        {
            return null;
        }
        double x = segment1.EndX() - segment1.StartX();
        double y = segment1.EndY() - segment1.StartY();
        double x1 = segment2.EndX() - segment2.StartX();
        double y1 = segment2.EndY() - segment2.StartY();
        double denominator = x1 * y - y1 * x;
        // A zero cross product means the segments are parallel or collinear, so there is no single
        // crossing point.
        if (denominator == 0) // parallel
        {
            return null;
        }

        // parameter t of the intersection on the first segment
        double t = (x1 * (segment2.StartY() - segment1.StartY()) + y1 * (segment1.StartX() - segment2.StartX())) / denominator;
        if (!force) // if not forced, intersections at the end points of the first segment are ignored
        {
            if (OrthogonalRouting.AlmostEqual(t, 0) || OrthogonalRouting.AlmostEqual(t, 1))
            {
                return null;
            }
        }

        // t=0 is the start point, t=1 the end point of the first segment
        return new zaldaNia.Algorithms.Geometry.Point2D(segment1.StartX() + t * x, segment1.StartY() + t * y);
    }

    /// <summary>
    /// Returns the positions along an axis-parallel segment where perpendicular axis-parallel
    /// segments from the collection cross it. Positions are X values for a horizontal segment and Y
    /// values for a vertical one. A diagonal segment returns an empty array. A zero-length segment
    /// counts as both orientations, so it excludes every candidate.
    /// </summary>
    internal static double[] GetPerpendicularIntersections(DirectedSegment segment, System.Collections.Generic.ICollection<object> segments)
    {
        bool flag = segment.StartY() == segment.EndY();
        bool flag2 = segment.StartX() == segment.EndX();
        if (!flag && !flag2)
        {
            return new double[0];
        }
        ObjectArrayList list = new ObjectArrayList();
        IToggleable iterator = CollectionExtensions.AsIterator(segments);
        while (iterator.IsEnabled())
        {
            DirectedSegment other = (DirectedSegment)iterator.GetValue();
            bool flag3 = other.StartY() == other.EndY();
            bool flag4 = other.StartX() == other.EndX();
            // Candidates must be axis-parallel and of the other orientation. Parallel ones would
            // make IntersectSegments return null anyway.
            if ((flag3 || flag4) && !(flag && flag3) && !(flag2 && flag4))
            {
                zaldaNia.Algorithms.Geometry.Point2D point = OrthogonalRouting.IntersectSegments(other, segment, true);
                if (point != null)
                {
                    list.Add(OrthogonalRouting.GetCoordinate2D(point, flag));
                }
            }
        }
        return OrthogonalRouting.ToDoubleArray(list);
    }

    /// <summary>
    /// Returns the four sides of the node's box: the side at Y, the side at X+Width, the side at
    /// Y+Height and the side at X. Each is directed towards increasing X or Y.
    /// </summary>
    internal static DirectedSegment[] GetNodeSides(zaldaNia.Layout.INodeLayout nodeLayout)
    {
        zaldaNia.Algorithms.Geometry.YPoint a = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X, nodeLayout.Y);
        zaldaNia.Algorithms.Geometry.YPoint b = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X + nodeLayout.Width, nodeLayout.Y);
        zaldaNia.Algorithms.Geometry.YPoint c = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X + nodeLayout.Width, nodeLayout.Y + nodeLayout.Height);
        zaldaNia.Algorithms.Geometry.YPoint d = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X, nodeLayout.Y + nodeLayout.Height);
        return new DirectedSegment[] { new DirectedSegment(a, b), new DirectedSegment(b, c), new DirectedSegment(d, c), new DirectedSegment(a, d) };
    }

    /// <summary>
    /// Returns to when the two points are no farther apart than distance. Otherwise it adds to `to`
    /// the vector built from from and to, scaled to length (length − distance). Example: a length
    /// of 10 and a distance of 3 scale the vector to length 7.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.YPoint ShortenPoint(zaldaNia.Algorithms.Geometry.YPoint from, zaldaNia.Algorithms.Geometry.YPoint to, double distance)
    {
        zaldaNia.Algorithms.Geometry.YVector point = new zaldaNia.Algorithms.Geometry.YVector(from, to);
        if (point.Length() <= distance)
        {
            return to;
        }

        point.Scale((point.Length() - distance) / point.Length());
        return zaldaNia.Algorithms.Geometry.YVector.Add(to, point);
    }

    internal static double RoundToStep(double value, int offset, double step)
    {
        return OrthogonalRouting.RoundToStepInternal(value, offset, step, default(System.Nullable<bool>));
    }

    internal static double RoundToStepWithBias(double value, int offset, double step, bool roundUp)
    {
        return OrthogonalRouting.RoundToStepInternal(value, offset, step, new System.Nullable<bool>(roundUp));
    }

    /// <summary>
    /// Finds the grid point at or below value, on the grid offset + k·step, rounded to an integer.
    /// A value already on that point is returned as is. Otherwise the bias picks the upper or the
    /// lower neighbour, and without a bias the nearer one wins, with exact halves going up.
    /// Example: step 10, offset 0, value 23 gives 20, while 27 gives 30. With offset 5, value 23
    /// gives 25.
    /// </summary>
    private static double RoundToStepInternal(double value, int offset, double step, System.Nullable<bool> roundUp)
    {
        double num = offset;
        double num2 = System.Math.Floor((value - num) / step);
        double num3 = System.Math.Floor(0.5 + num2 * step + num);
        if (OrthogonalRouting.AlmostEqual(value, num3))
        {
            return num3;
        }
        if (roundUp.HasValue)
        {
            if (LangSupport.ConvertToBoolean(roundUp))
            {
                return num3 + step;
            }
            return num3;
        }

        if (System.Math.Abs(value - num3) >= 0.5 * step)
        {
            return num3 + step;
        }
        return num3;
    }

    /// <summary>
    /// Rounds to the grid and then moves one step inward if the result leaves [min, max]. NaN means
    /// no grid point fits. Example: step 10, value 3, min 5, max 12 rounds to 0, then moves up to
    /// 10. With max 8 the value moves back down to 0, which is below min, so NaN is returned.
    /// </summary>
    internal static double RoundWithinRange(double value, int offset, double step, double min, double max)
    {
        double num = OrthogonalRouting.RoundToStep(value, offset, step);
        if (num < min)
        {
            num = num + step;
        }
        if (num > max)
        {
            num = num - step;
        }
        if (num < min)
        {
            return double.NaN;
        }
        return num;
    }

    /// <summary>
    /// Returns the coordinate along the orientation: X when horizontal, Y otherwise. GetCoordinate
    /// does the same for YPoint.
    /// </summary>
    internal static double GetCoordinate2D(zaldaNia.Algorithms.Geometry.Point2D point, bool horizontal)
    {
        if (!horizontal)
        {
            return point.Y;
        }
        return point.X;
    }

    internal static double GetCoordinate(zaldaNia.Algorithms.Geometry.YPoint point, bool horizontal)
    {
        if (!horizontal)
        {
            return point.Y;
        }
        return point.X;
    }

    /// <summary>
    /// Every element must be a boxed double, because each is unboxed through double?. The order
    /// follows the collection's iterator.
    /// </summary>
    internal static double[] ToDoubleArray(System.Collections.Generic.ICollection<object> values)
    {
        double[] result = new double[values.Count];
        int resultPos = 0;
        IToggleable iterator = CollectionExtensions.AsIterator(values);
        while (iterator.IsEnabled())
        {
            result[resultPos] = LangSupport.ConvertToDouble((double?)iterator.GetValue());
            resultPos++;
        }
        return result;
    }

    /// <summary>
    /// Merges the polylines' axis-parallel segments into maximal horizontal and vertical chains.
    /// Each chain is returned as one LineSegment from its first to its last node center, lengthened
    /// by halo. Index 0 of the result holds the horizontal chains and index 1 the vertical ones.
    /// </summary>
    public static System.Collections.Generic.IList<object>[] GetBusPaths(System.Collections.Generic.IList<object> polylines, double halo)
    {
        OrthogonalSweep generator = new OrthogonalSweep();
        IToggleable iterator = CollectionExtensions.AsIterator(polylines);
        while (iterator.IsEnabled())
        {
            zaldaNia.Algorithms.Geometry.YPoint[] bigPolyline = (zaldaNia.Algorithms.Geometry.YPoint[])iterator.GetValue();
            // The caller's arrays are rounded in place before they are added. Diagonal steps throw
            // in AddOrthogonalSegment.
            generator.AddSegmentPoints(OrthogonalRouting.RoundPoints(bigPolyline));
        }
        // Only PrepareSweep runs here, not the tree pruning of Run, so every merged segment,
        // including ones on cycles, appears in the chains.
        generator.PrepareSweep();
        bool[] lanes = new bool[] { true, false };

        // result set
        System.Collections.Generic.IList<object>[] result = new System.Collections.Generic.IList<object>[lanes.Length];
        for (int i = 0; i < lanes.Length; i++)
        {
            System.Collections.Generic.IList<object> edits = generator.GetBuses(lanes[i]);
            result[i] = new ObjectArrayList(edits.Count);
            IToggleable cursor = CollectionExtensions.AsIterator(edits);
            while (cursor.IsEnabled())
            {
                BusChain seg = (BusChain)cursor.GetValue();
                zaldaNia.Algorithms.Geometry.YPoint source = generator.GetLayoutGraph().GetCenter(seg.GetFirstNode());
                zaldaNia.Algorithms.Geometry.YPoint target = generator.GetLayoutGraph().GetCenter(seg.GetLastNode());
                // Only the chain's end nodes are used; interior junction nodes do not split the
                // returned segment.
                result[i].Add(OrthogonalRouting.CreateEnlargedSegment(source, target, halo));
            }
        }

        return result;
    }

    /// <summary>
    /// Orders the two points by their coordinate along the orientation, lower first. On equal
    /// coordinates point2 comes first.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.YPoint[] OrderPoints(zaldaNia.Algorithms.Geometry.YPoint point1, zaldaNia.Algorithms.Geometry.YPoint point2, bool horizontal)
    {
        double num = OrthogonalRouting.GetCoordinate(point1, horizontal);
        double num2 = OrthogonalRouting.GetCoordinate(point2, horizontal);
        if (num < num2)
        {
            return new zaldaNia.Algorithms.Geometry.YPoint[] { point1, point2 };
        }
        return new zaldaNia.Algorithms.Geometry.YPoint[] { point2, point1 };
    }
}
