/*
 * Post-processes edge paths after an optional core layout. For every edge not flagged under
 * IgnoredEdgesKey, it repeatedly cuts out the loop between the two crossing segments that lie
 * farthest apart on the path. If enabled, it then replaces one small detour per edge by a single
 * bend. RemoveCrossing clips the path to the part outside the source and target boxes and trims
 * the first and last segments by the descriptor's minimum lengths plus node halos. It then runs
 * the intersection algorithm with an IntersectionFinder and splices a new path around the chosen
 * crossing. Each step reads the path the previous step stored with SetPath.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// A layout stage that removes self-crossings from the paths of the edges after the core layout has been applied.
/// </summary>
internal class CrossingRemovalStage : LayoutStageBase
{
    /// <summary>
    /// Key for the <see cref="EdgeLayoutDescriptor"/>s that define the minimum first and last segment lengths.
    /// </summary>
    public static readonly EdgeDpKey<EdgeLayoutDescriptor> LayoutDescriptorKey =
        new EdgeDpKey<EdgeLayoutDescriptor>(typeof(CrossingRemovalStage), "LayoutDescriptorDpKey");

    /// <summary>
    /// Key that marks the edges which should not be processed.
    /// </summary>
    public static readonly EdgeDpKey<bool> IgnoredEdgesKey =
        new EdgeDpKey<bool>(typeof(CrossingRemovalStage), "IgnoredEdgesDpKey");

    /// <summary>
    /// Set at construction; when true, ApplyLayout runs ShortenDetour once per processed edge after
    /// its crossings are removed.
    /// </summary>
    private readonly bool shortenDetours;

    /// <summary>
    /// The base receives null, and ApplyLayout tolerates a null CoreLayout by working on the paths
    /// already in the graph.
    /// </summary>
    internal CrossingRemovalStage(bool shortenDetours) : base(null)
    {
        this.shortenDetours = shortenDetours;
    }

    public override void ApplyLayout(LayoutGraph graph)
    {
        // The core layout must run first because crossing removal works on the paths it produces.
        if (CoreLayout != null)
        {
            CoreLayout.ApplyLayout(graph);
        }

        // When no provider is registered under IgnoredEdgesKey, every edge is processed.
        IDataProvider ignoredEdges = graph.GetDataProvider(IgnoredEdgesKey);
        for (IEdgeCursor cursor = graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
        {
            Edge edge = cursor.Edge;
            if (ignoredEdges == null || !ignoredEdges.GetBool(edge))
            {
                // RemoveCrossing returns true while it still saw more than one crossing, so this
                // empty loop keeps running passes on the updated path until a pass sees at most
                // one crossing (which that pass already removed) or none.
                while (RemoveCrossing(edge, graph))
                {
                }
                // Detours are shortened only after the crossings of this edge are gone, on the
                // path the last RemoveCrossing pass stored.
                if (shortenDetours)
                {
                    ShortenDetour(edge, graph);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the first detour formed by a vertical and a horizontal segment that cross each other
    /// by a single bend at their crossing point.
    /// </summary>
    private void ShortenDetour(Edge edge, LayoutGraph graph)
    {
        // Each window of four consecutive points pairs segment i→i+1 with segment i+2→i+3 and
        // skips the segment between them. Example: (0,0),(0,10),(5,5),(-5,5) gives a vertical at
        // x=0 spanning y 0..10 and a horizontal at y=5 spanning x -5..5. They cross at (0,5), so
        // the path becomes (0,0),(0,5),(-5,5).
        YPoint[] points = graph.GetPath(edge).ToArray();
        // A path with fewer than four points gives no window and is left unchanged.
        for (int i = 0; i <= points.Length - 4; i++)
        {
            LineSegment first = new LineSegment(points[i], points[i + 1]);
            LineSegment second = new LineSegment(points[i + 2], points[i + 3]);
            // Either segment of the pair may be the vertical one; if no vertical or no horizontal
            // segment is found in the pair, the window is skipped.
            LineSegment vertical = EdgeRouter.IsVerticalSegment(first) ? first : EdgeRouter.IsVerticalSegment(second) ? second : null;
            LineSegment horizontal = EdgeRouter.IsHorizontalSegment(first) ? first : EdgeRouter.IsHorizontalSegment(second) ? second : null;
            if (vertical != null && horizontal != null)
            {
                double minY = Math.Min(vertical.FirstEndPoint.Y, vertical.SecondEndPoint.Y);
                double maxY = Math.Max(vertical.FirstEndPoint.Y, vertical.SecondEndPoint.Y);
                // The candidate crossing is the vertical segment's x combined with the horizontal
                // segment's y, each read from its first end point.
                double x = vertical.FirstEndPoint.X;
                double minX = Math.Min(horizontal.FirstEndPoint.X, horizontal.SecondEndPoint.X);
                double maxX = Math.Max(horizontal.FirstEndPoint.X, horizontal.SecondEndPoint.X);
                double y = horizontal.FirstEndPoint.Y;
                // The comparisons are strict. The crossing must lie strictly inside both the vertical
                // span and the horizontal span, and touching at an end does not count.
                if (minY < y && maxY > y && minX < x && maxX > x)
                {
                    // Points 0..i are kept and points i+1 and i+2 are dropped; the crossing takes
                    // their place before the points from i+3 on.
                    YList path = new YList();
                    for (int j = 0; j <= i; j++)
                    {
                        path.Add(points[j]);
                    }
                    path.Add(new YPoint(x, y));
                    for (int j = i + 3; j < points.Length; j++)
                    {
                        path.Add(points[j]);
                    }
                    graph.SetPath(edge, path);
                    // Only the first matching window per call is replaced, because the loop
                    // indexes the original array and later indices would no longer match the
                    // stored path.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Removes the loop between the two crossing segments that lie farthest apart on the path.
    /// </summary>
    /// <returns><c>true</c> if more than one crossing was found, i.e. another pass may be necessary.</returns>
    private bool RemoveCrossing(Edge edge, LayoutGraph graph)
    {
        // The full path list, including points inside the end nodes, is kept so those points can
        // be copied back unchanged around the rebuilt middle part.
        object[] points = graph.GetPathList(edge).ToArray();
        // Fewer than five points means fewer than four segments, and the pass returns false
        // without touching the path.
        if (points.Length < 5)
        {
            return false;
        }

        // first and last end up as the indices of the first and last points outside the source and
        // target boxes; only points first..last take part in the crossing search.
        int first = 0;
        int last = points.Length - 1;
        YPoint sourceBorderPoint = null;
        YPoint targetBorderPoint = null;
        YPoint previous = null;

        YRectangle sourceBox = graph.GetBoundingBox(edge.Source);
        YPoint sourceTopLeft = sourceBox.Location;
        YPoint sourceTopRight = new YPoint(sourceBox.X + sourceBox.Width, sourceBox.Y);
        YPoint sourceBottomLeft = new YPoint(sourceBox.X, sourceBox.Y + sourceBox.Height);
        YPoint sourceBottomRight = new YPoint(sourceBox.X + sourceBox.Width, sourceBox.Y + sourceBox.Height);
        // Scans forward until a point leaves the source box; previous holds the last point inside,
        // so the segment previous→point is where the path crosses the box border.
        for (; first < points.Length; first++)
        {
            YPoint point = (YPoint) points[first];
            if (!sourceBox.Contains(point))
            {
                YPoint borderPoint = GetBorderIntersection(previous, point, sourceTopLeft, sourceTopRight, sourceBottomLeft, sourceBottomRight);
                // The border point is kept only when it lies more than 1e-06 from the outside
                // point; if the very first point is already outside, previous is null and no
                // border point is computed.
                if (borderPoint != null && point.DistanceTo(borderPoint) > 1e-06)
                {
                    sourceBorderPoint = borderPoint;
                }
                break;
            }
            previous = point;
        }

        YRectangle targetBox = graph.GetBoundingBox(edge.Target);
        YPoint targetTopLeft = targetBox.Location;
        YPoint targetTopRight = new YPoint(targetBox.X + targetBox.Width, targetBox.Y);
        YPoint targetBottomLeft = new YPoint(targetBox.X, targetBox.Y + targetBox.Height);
        YPoint targetBottomRight = new YPoint(targetBox.X + targetBox.Width, targetBox.Y + targetBox.Height);
        previous = null;
        // The backward scan stops at first so the two scans never overlap; if every point lay
        // inside the source box, first equals the point count, this loop does not run and the
        // inner path is empty.
        for (; last >= first; last--)
        {
            YPoint point = (YPoint) points[last];
            if (!targetBox.Contains(point))
            {
                YPoint borderPoint = GetBorderIntersection(previous, point, targetTopLeft, targetTopRight, targetBottomLeft, targetBottomRight);
                if (borderPoint != null && point.DistanceTo(borderPoint) > 1e-06)
                {
                    targetBorderPoint = borderPoint;
                }
                break;
            }
            previous = point;
        }

        // The inner path is the part outside both boxes, bounded by the border crossings when
        // found, so the search covers the path from one node border to the other.
        YList innerPoints = new YList();
        if (sourceBorderPoint != null)
        {
            innerPoints.Add(sourceBorderPoint);
        }
        for (int i = first; i <= last; i++)
        {
            innerPoints.Add(points[i]);
        }
        if (targetBorderPoint != null)
        {
            innerPoints.Add(targetBorderPoint);
        }

        YPointPath path = new YPointPath(innerPoints);
        // Fewer than four inner segments are not tested, and the pass returns false.
        int segmentCount = path.Length() - 1;
        if (segmentCount < 4)
        {
            return false;
        }

        IDataProvider descriptorProvider = graph.GetDataProvider(LayoutDescriptorKey);
        // Without a descriptor, the first and last segments are tested at full length.
        EdgeLayoutDescriptor descriptor = descriptorProvider == null ? null : (EdgeLayoutDescriptor) descriptorProvider.Get(edge);
        YList segments = new YList();
        // Segments are numbered from 1, so segment k runs from inner point k-1 to inner point k;
        // the splice below relies on this numbering.
        int index = 1;
        for (ILineSegmentCursor cursor = path.LineSegments(); cursor.Ok; cursor.Next())
        {
            LineSegment segment = cursor.LineSegment;
            // The minimum first length is extended by the source halo on the side the segment
            // leaves toward: rightward uses right, leftward uses left, downward uses bottom, and
            // anything else, including upward, uses Top.
            if (index == 1 && descriptor != null)
            {
                double minLength = descriptor.MinimumFirstSegmentLength;
                NodeHalo halo = NodeHalo.GetHalo(graph, edge.Source);
                if (segment.DeltaX > 1e-06)
                {
                    minLength += halo.right;
                }
                else if (segment.DeltaX < -1e-06)
                {
                    minLength += halo.left;
                }
                else if (segment.DeltaY > 1e-06)
                {
                    minLength += halo.bottom;
                }
                else
                {
                    minLength += halo.Top;
                }
                // A first segment not longer than minLength is never added, so it is not tested; a
                // zero minLength keeps it whole; otherwise the offset is normalized, scaled to
                // minLength and added to its first end point to give the tested start.
                if (minLength < segment.Length())
                {
                    if (minLength == 0d)
                    {
                        segments.Add(new IndexedSegment(segment, index));
                    }
                    else
                    {
                        YVector offset = segment.ToYVector();
                        offset.Norm();
                        offset.Scale(minLength);
                        YPoint start = YVector.Add(segment.FirstEndPoint, offset);
                        segments.Add(new IndexedSegment(start, segment.SecondEndPoint, index));
                    }
                }
            }
            else if (index == segmentCount && descriptor != null)
            {
                // Mirrors the first segment for the target using the side the segment enters:
                // rightward adds the left halo, leftward the right, downward Top, and anything
                // else bottom.
                double minLength = descriptor.MinimumLastSegmentLength;
                NodeHalo halo = NodeHalo.GetHalo(graph, edge.Target);
                if (segment.DeltaX > 1e-06)
                {
                    minLength += halo.left;
                }
                else if (segment.DeltaX < -1e-06)
                {
                    minLength += halo.right;
                }
                else if (segment.DeltaY > 1e-06)
                {
                    minLength += halo.Top;
                }
                else
                {
                    minLength += halo.bottom;
                }
                // As with the first segment, a last segment not longer than minLength is not
                // tested; otherwise its end point is moved by the scaled offset, and its index
                // stays the same.
                if (minLength < segment.Length())
                {
                    if (minLength == 0d)
                    {
                        segments.Add(new IndexedSegment(segment, index));
                    }
                    else
                    {
                        YVector offset = new YVector(segment.FirstEndPoint, segment.SecondEndPoint);
                        offset.Norm();
                        offset.Scale(minLength);
                        YPoint end = YVector.Add(segment.SecondEndPoint, offset);
                        segments.Add(new IndexedSegment(segment.FirstEndPoint, end, index));
                    }
                }
            }
            else
            {
                // Middle segments are always tested whole.
                segments.Add(new IndexedSegment(segment, index));
            }
            index++;
        }

        // Over every pair the algorithm reports, the finder keeps the crossing with the largest
        // index span and notes whether more than one crossing was seen.
        IntersectionFinder finder = new IntersectionFinder();
        IntersectionAlgorithm.Intersect(segments, finder);
        IntersectionResult best = finder.BestIntersection;
        if (best != null)
        {
            YPoint[] pathPoints = path.ToArray();
            YList newPath = new YList();
            // Rebuilds the path from five parts: the original points inside the source box, the
            // inner points up to the start of the earlier crossing segment, the crossing, the
            // inner points from the later segment's end on, and the original points inside the
            // target box. Example: segments 2 and 5 keep inner points 0 and 1, add the crossing,
            // then continue at inner point 5, dropping the loop through points 2 to 4.
            for (int i = 0; i < first; i++)
            {
                newPath.Add(points[i]);
            }
            for (int i = 0; i < best.GetMinIndex(); i++)
            {
                // A source border point inserted only for the search is left out, so the stored
                // path gains no extra point at the node border.
                if (i != 0 || sourceBorderPoint == null || !sourceBorderPoint.Equals(pathPoints[i]))
                {
                    newPath.Add(pathPoints[i]);
                }
            }
            newPath.Add(best.Point);
            for (int i = best.GetMaxIndex(); i < pathPoints.Length; i++)
            {
                // Likewise, an inserted target border point at the end is dropped.
                if (i != pathPoints.Length - 1 || targetBorderPoint == null || !targetBorderPoint.Equals(pathPoints[i]))
                {
                    newPath.Add(pathPoints[i]);
                }
            }
            for (int i = last + 1; i < points.Length; i++)
            {
                newPath.Add(points[i]);
            }
            graph.SetPath(edge, newPath);
        }
        // False means the path had at most one crossing, and any such crossing has already been
        // removed; true asks ApplyLayout for another pass.
        return finder.MultipleFound;
    }

    /// <summary>
    /// Returns the point where the segment from <paramref name="from"/> to <paramref name="to"/> crosses
    /// the border of the box given by its corners, or <c>null</c> if there is none.
    /// </summary>
    private YPoint GetBorderIntersection(YPoint from, YPoint to, YPoint topLeft, YPoint topRight,
        YPoint bottomLeft, YPoint bottomRight)
    {
        // With no previous point there is no segment to test. Otherwise the sides are tried top,
        // right, bottom, left, and the first crossing found is returned.
        if (from != null && to != null)
        {
            YPoint intersection = GetIntersection(from, to, topLeft, topRight);
            if (intersection == null)
            {
                intersection = GetIntersection(from, to, topRight, bottomRight);
            }
            if (intersection == null)
            {
                intersection = GetIntersection(from, to, bottomRight, bottomLeft);
            }
            if (intersection == null)
            {
                intersection = GetIntersection(from, to, bottomLeft, topLeft);
            }
            return intersection;
        }
        return null;
    }

    private static YPoint GetIntersection(YPoint start1, YPoint end1, YPoint start2, YPoint end2)
    {
        // LineSegment.GetIntersection tests spans strictly with a small tolerance, so a hit at a
        // segment end, such as a box corner, is not reported, and parallel segments give null.
        return LineSegment.GetIntersection(new LineSegment(start1, end1), new LineSegment(start2, end2));
    }

    /// <summary>
    /// Remembers the crossing of the two segments that lie farthest apart on the path.
    /// </summary>
    private class IntersectionFinder : IntersectionAlgorithm.IIntersectionHandler
    {
        /// <summary>
        /// Stays null when no pair crosses; RemoveCrossing then leaves the path unchanged.
        /// </summary>
        internal IntersectionResult BestIntersection;
        /// <summary>
        /// Set from the second reported crossing onward, whether or not that crossing replaces the
        /// best one.
        /// </summary>
        internal bool MultipleFound;

        internal IntersectionFinder()
        {
            BestIntersection = null;
            MultipleFound = false;
        }

        public virtual void CheckIntersection(object first, object second)
        {
            IndexedSegment firstSegment = (IndexedSegment) first;
            IndexedSegment secondSegment = (IndexedSegment) second;
            YPoint intersection = LineSegment.GetIntersection(firstSegment, secondSegment);
            if (intersection != null)
            {
                // Segments 2 and 5 give a span of 3; on a tie the crossing reported first is kept
                // because the comparison is strict.
                int indexSpan = Math.Abs(secondSegment.Index - firstSegment.Index);
                if (BestIntersection != null)
                {
                    MultipleFound = true;
                }
                if (BestIntersection == null || indexSpan > BestIntersection.IndexSpan)
                {
                    BestIntersection = new IntersectionResult(firstSegment, secondSegment, intersection, indexSpan);
                }
            }
        }
    }

    /// <summary>
    /// A line segment that knows its position on the path.
    /// </summary>
    private class IndexedSegment : LineSegment
    {
        /// <summary>
        /// 1-based position on the inner path; a trimmed first or last segment keeps the index of
        /// the full segment.
        /// </summary>
        internal readonly int Index;

        internal IndexedSegment(LineSegment segment, int index) : this(segment.FirstEndPoint, segment.SecondEndPoint, index)
        {
        }

        internal IndexedSegment(YPoint start, YPoint end, int index) : base(start, end)
        {
            Index = index;
        }
    }

    private class IntersectionResult
    {
        internal readonly IndexedSegment First;
        internal readonly IndexedSegment Second;
        internal readonly YPoint Point;
        internal readonly int IndexSpan;

        internal IntersectionResult(IndexedSegment first, IndexedSegment second, YPoint point, int indexSpan)
        {
            First = first;
            Second = second;
            Point = point;
            IndexSpan = indexSpan;
        }

        /// <summary>
        /// The handler may receive the pair in either order, so min and max restore path order for
        /// the splice.
        /// </summary>
        public virtual int GetMinIndex()
        {
            return Math.Min(First.Index, Second.Index);
        }

        public virtual int GetMaxIndex()
        {
            return Math.Max(First.Index, Second.Index);
        }
    }
}
