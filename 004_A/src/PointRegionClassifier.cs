/*
 * Classifies a point against a polygon as boundary, interior or exterior, and reports it as a
 * signed side. The constructor stores the vertices and one SegmentPair per edge, reversing the
 * order when asked to drop a winding sign of 1. It also keeps the x and y extreme vertices for a
 * quick bounding test. RegionOf tries that bounding test first, then the segments for the
 * boundary, then an even-odd crossing count. SideOf maps the region to 0, 1 or -1, with the sign
 * set by WindingSign.
 */
using System;

using System.Collections.Generic;

internal class PointRegionClassifier
{
    /// <summary>
    /// RegionOf returns BoundaryRegion, InteriorRegion or the literal 2 for exterior. The side
    /// constants share the values 0, 1 and 2, but SideOf returns 0, 1 and -1.
    /// </summary>
    public const int BoundaryRegion = 0;

    public const int InteriorRegion = 1;

    public const int ZeroSide = 0;

    public const int PositiveSide = 1;

    public const int NegativeSide = 2;

    /// <summary>
    /// The polygon must hold at least one point, since polygon[0] seeds the extremes. With
    /// keepOrientation true, WindingSign is the computed sign; otherwise it is 0, and a sign of 1
    /// makes the stored polygon reversed.
    /// </summary>
    public PointRegionClassifier(HomogeneousPoint[] polygon, bool keepOrientation, IPointGeometry geometry)
    {
        this.geometry = geometry;
        bool reverse = false;
        int sign = this.ComputeWindingSign(polygon);
        if (keepOrientation)
        {
            this.WindingSign = sign;
        }
        else
        {
            this.WindingSign = 0;
            if (sign == 1)
            {
                reverse = true;
            }
        }
        int count = polygon.Length;
        this.points = new HomogeneousPoint[count];
        this.segments = new SegmentPair[count];
        // Bounding points are the x and y extremes, tracked with GetXComparer and GetYComparer.
        IComparer<object> primaryComparer = this.geometry.GetXComparer();
        IComparer<object> secondaryComparer = this.geometry.GetYComparer();
        this.minPrimary = polygon[0];
        this.maxPrimary = polygon[0];
        this.minSecondary = polygon[0];
        this.maxSecondary = polygon[0];
        for (int i = 0; i < count; i++)
        {
            HomogeneousPoint point = polygon[i];
            if (reverse)
            {
                // Reversal keeps each segment running from points[k] to points[k+1]. For three
                // points, points[0] is polygon[2] and segments[0] runs polygon[2] to polygon[1].
                this.points[count - i - 1] = point;
                this.segments[count - i - 1] = this.geometry.GetSegment(point, polygon[(i - 1 + count)%count]);
            }
            else
            {
                this.points[i] = point;
                this.segments[i] = this.geometry.GetSegment(point, polygon[(i + 1)%count]);
            }
            // Strict comparisons keep the first vertex seen among equals as the extreme.
            if (primaryComparer.Compare(point, this.minPrimary) < 0)
            {
                this.minPrimary = point;
            }
            if (primaryComparer.Compare(point, this.maxPrimary) > 0)
            {
                this.maxPrimary = point;
            }
            if (secondaryComparer.Compare(point, this.minSecondary) < 0)
            {
                this.minSecondary = point;
            }
            if (secondaryComparer.Compare(point, this.maxSecondary) > 0)
            {
                this.maxSecondary = point;
            }
        }
    }

    public virtual int RegionOf(HomogeneousPoint point)
    {
        IComparer<object> comparer = this.geometry.GetXComparer();
        IComparer<object> secondaryComparer = this.geometry.GetYComparer();
        int num = comparer.Compare(point, this.minPrimary);
        int num2 = comparer.Compare(point, this.maxPrimary);
        int num3 = secondaryComparer.Compare(point, this.minSecondary);
        int num4 = secondaryComparer.Compare(point, this.maxSecondary);
        // A point outside the x or y range of the extremes is exterior without testing any
        // segment.
        if (num >= 0 && num2 <= 0 && num3 >= 0 && num4 <= 0)
        {
            // Boundary is checked before the crossing count, so a point on an edge is classified 0
            // and never counted as interior or exterior.
            for (int i = 0; i < this.segments.Length; i++)
            {
                if (this.segments[i].ContainsPoint(point))
                {
                    return 0;
                }
            }
            IComparer<object> primaryComparer = this.geometry.GetXComparer();
            int crossings = 0;
            for (int j = 0; j < this.segments.Length; j++)
            {
                SegmentPair segment = this.segments[j];
                HomogeneousPoint start = segment.Source();
                HomogeneousPoint end = segment.Target();
                int order = primaryComparer.Compare(start, end);
                // A segment whose ends compare equal in x is skipped, because no ray position can
                // satisfy the start <= point < end test against it.
                if (order != 0)
                {
                    if (order > 0)
                    {
                        HomogeneousPoint swap = start;
                        start = end;
                        end = swap;
                    }
                    // The half-open x range counts a vertex shared by two non-vertical segments
                    // for only one of them when both extend to the same side, so passing through a
                    // vertex is not counted twice.
                    if (primaryComparer.Compare(start, point) <= 0 && primaryComparer.Compare(point, end) < 0 && this.geometry.CompareTriple(start, end, point) < 0)
                    {
                        crossings++;
                    }
                }
            }
            // An odd count of segments on the negative side of the point gives interior (1); an
            // even count gives exterior (2).
            if (crossings%2 != 0)
            {
                return 1;
            }
            return 2;
        }
        return 2;
    }

    public virtual int SideOf(HomogeneousPoint point)
    {
        // This class's RegionOf returns only 0, 1 or 2, so the default branch is reached only
        // through an override that returns something else.
        int region = this.RegionOf(point);
        switch (region)
        {
            default:
                throw new Exception("Illegal return value of regionOf: " + region);
            case 0:
                return 0;
            case 1:
                if (this.WindingSign != 0)
                {
                    return -1;
                }
                // With WindingSign 0, interior is 1 and exterior is -1; a WindingSign of 1 swaps
                // them.
                return 1;
            case 2:
                if (this.WindingSign != 0)
                {
                    return 1;
                }
                return -1;
        }
    }

    public virtual HomogeneousPoint[] IntersectionsWith(SegmentPair segment)
    {
        List<HomogeneousPoint> list = new List<HomogeneousPoint>();
        for (int i = 0; i < this.segments.Length; i++)
        {
            // A crossing exactly at a vertex can be returned once for each segment that contains
            // it, so the array may hold duplicate points.
            HomogeneousPoint intersection = segment.IntersectionWith(this.segments[i]);
            if (intersection != null)
            {
                list.Add(intersection);
            }
        }
        return list.ToArray();
    }

    public virtual int GetWindingSign()
    {
        return this.WindingSign;
    }

    /// <summary>
    /// Picks the extreme point under GetLexicographicComparer, then finds the turn at it using the previous point
    /// and the following ones, skipping collinear points.
    /// </summary>
    protected virtual int ComputeWindingSign(HomogeneousPoint[] polygon)
    {
        int count = polygon.Length;
        HomogeneousPoint lowest = polygon[0];
        int i = 0;
        IComparer<object> comparer = this.geometry.GetLexicographicComparer();
        for (int j = 1; j < count; j++)
        {
            HomogeneousPoint candidate = polygon[j];
            if (comparer.Compare(candidate, lowest) < 0)
            {
                lowest = candidate;
                i = j;
            }
        }
        // The predecessor wraps to the last vertex when the extreme point is first.
        int previousIndex = (i > 0) ? (i - 1) : (polygon.Length - 1);
        HomogeneousPoint previous = polygon[previousIndex];
        HomogeneousPoint current;
        int orientation;
        // The first pass reads the extreme point itself as current. The loop then advances until
        // CompareTriple is non-zero or current is the same object as previous, which stops an
        // all-collinear polygon after one lap.
        do
        {
            current = polygon[i++%count];
            orientation = this.geometry.CompareTriple(previous, lowest, current);
            if (current != previous)
            {
                continue;
            }
            break;
        } while (orientation == 0);
        // A negative turn gives 1; a positive turn, or zero after a full lap, gives 0.
        if (orientation < 0)
        {
            return 1;
        }
        return 0;
    }

    private IPointGeometry geometry;

    private HomogeneousPoint[] points;

    private SegmentPair[] segments;

    private HomogeneousPoint minPrimary;

    private HomogeneousPoint maxPrimary;

    private HomogeneousPoint minSecondary;

    private HomogeneousPoint maxSecondary;

    internal int WindingSign;
}
