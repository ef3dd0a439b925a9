/*
 * Computes distances between axis-aligned rectangles, oriented rectangles, line segments and
 * points. Oriented rectangles whose up vector is exactly one of the four axis directions are
 * converted to a YRectangle and measured with axis-gap arithmetic. Other oriented rectangles are
 * first tested for overlap with an Epsilon tolerance, and otherwise measured edge by edge over the
 * four corners from CalcPoints. Every edge-based measure ends in PointSegmentDistance, taking the
 * smallest of several endpoint-to-segment distances.
 */
using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

#pragma warning disable 1591
internal static class OrientedRectangleDistances
{
    private const double Epsilon = 1E-3;

    /// <summary>
    /// Uses exact comparisons, so an up vector such as (1e-12, -1) falls through to the general
    /// oriented path.
    /// </summary>
    private static bool IsAxisParallel(YOrientedRectangle rectangle)
    {
        if (rectangle.UpX == 0.0 && rectangle.UpY == -1.0 || rectangle.UpX == 0.0 && rectangle.UpY == 1.0 || rectangle.UpX == -1.0 && rectangle.UpY == 0.0)
        {
            return true;
        }

        return rectangle.UpX == 1.0 && rectangle.UpY == 0.0;
    }

    /// <summary>
    /// Returns null for any orientation other than the four axis directions, so callers check
    /// IsAxisParallel first.
    /// </summary>
    private static YRectangle ToRectangle(YOrientedRectangle rectangle)
    {
        if (rectangle.UpX == 0.0 && rectangle.UpY == -1.0)
        {
            // The anchor is the bottom-left corner for up (0,-1). Example: anchor (10,20), width
            // 4, height 3 gives the box (10,17,4,3).
            double x = rectangle.AnchorX;
            double y = rectangle.AnchorY - rectangle.Height;
            double height = rectangle.Height;
            double width = rectangle.Width;
            return new YRectangle(x, y, width, height);
        }

        if (rectangle.UpX == 0.0 && rectangle.UpY == 1.0)
        {
            double x = rectangle.AnchorX - rectangle.Width;
            double y = rectangle.AnchorY;
            double height = rectangle.Height;
            double width = rectangle.Width;
            return new YRectangle(x, y, width, height);
        }

        if (rectangle.UpX == 1.0 && rectangle.UpY == 0.0)
        {
            double x = rectangle.AnchorX;
            double y = rectangle.AnchorY;
            // A quarter turn swaps the extents: the oriented height runs along x and the width
            // along y.
            double height = rectangle.Width;
            double width = rectangle.Height;
            return new YRectangle(x, y, width, height);
        }

        if (rectangle.UpX == -1.0 && rectangle.UpY == 0.0)
        {
            double x = rectangle.AnchorX - rectangle.Height;
            double y = rectangle.AnchorY - rectangle.Width;
            double height = rectangle.Width;
            double width = rectangle.Height;
            return new YRectangle(x, y, width, height);
        }

        return null;
    }

    internal static double OrientedRectangleDistance(YRectangle rectangle, YOrientedRectangle orientedRectangle)
    {
        if (IsAxisParallel(orientedRectangle))
        {
            return RectangleDistance(rectangle, ToRectangle(orientedRectangle));
        }

        if (YOrientedRectangle.Intersects(orientedRectangle, rectangle, Epsilon))
        {
            return 0.0;
        }

        // Reached only after intersection was ruled out, so distances from edge endpoints to the
        // other edges are enough.
        return PolygonDistance(rectangle, YOrientedRectangle.CalcPoints(orientedRectangle));
    }

    internal static double RectangleDistance(YRectangle first, YRectangle second)
    {
        if (YRectangle.Intersects(first, second))
        {
            return 0.0;
        }

        // The sign of the gap does not matter once squared. Example: x intervals [0,10] and
        // [13,20] give 3, y intervals [0,5] and [9,12] give -4, so the distance is 5.
        double gapY = AxisGap(first, second, false);
        double gapX = AxisGap(first, second, true);
        return Math.Sqrt(gapY * gapY + gapX * gapX);
    }

    internal static double OrientedRectangleSegmentDistance(YOrientedRectangle orientedRectangle, LineSegment segment)
    {
        YPoint[] corners = YOrientedRectangle.CalcPoints(orientedRectangle);
        // Corners are used in CalcPoints order, so consecutive indices, including 3 back to 0,
        // form the four sides; each side is measured with SegmentDistance.
        return Math.Min(Math.Min(Math.Min(SegmentDistance(new LineSegment(corners[0], corners[1]), segment), SegmentDistance(new LineSegment(corners[1], corners[2]), segment)), SegmentDistance(new LineSegment(corners[2], corners[3]), segment)), SegmentDistance(new LineSegment(corners[3], corners[0]), segment));
    }

    private static double AxisGap(YRectangle first, YRectangle second, bool horizontal)
    {
        double min1 = horizontal ? first.X : first.Y;
        double max1 = horizontal ? first.X + first.Width : first.Y + first.Height;
        double min2 = horizontal ? second.X : second.Y;
        double max2 = horizontal ? second.X + second.Width : second.Y + second.Height;
        return IntervalGap(min1, max1, min2, max2);
    }

    /// <summary>
    /// Returns a signed gap: negative when the second interval lies wholly before the first,
    /// positive when after, and zero when they overlap or touch.
    /// </summary>
    private static double IntervalGap(double min1, double max1, double min2, double max2)
    {
        if (max2 < min1)
        {
            return max2 - min1;
        }

        if (max1 < min2)
        {
            return min2 - max1;
        }

        return 0.0;
    }

    /// <summary>
    /// Takes endpoints as (x,y) pairs but passes them on in the x1,x2,y1,y2 order
    /// PointSegmentDistance expects. It does no intersection test, only the minimum of the four
    /// endpoint-to-segment distances.
    /// </summary>
    private static double SegmentsDistance(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
    {
        return Math.Min(Math.Min(Math.Min(PointSegmentDistance(x1, x2, y1, y2, x3, y3), PointSegmentDistance(x1, x2, y1, y2, x4, y4)), PointSegmentDistance(x3, x4, y3, y4, x1, y1)), PointSegmentDistance(x3, x4, y3, y4, x2, y2));
    }

    private static double SegmentDistance(LineSegment first, LineSegment second)
    {
        // Crossing or touching segments give 0; otherwise the closest pair always involves an
        // endpoint, so the four endpoint distances cover every case.
        if (LineSegment.GetIntersection(first, second) != null)
        {
            return 0.0;
        }

        return Math.Min(Math.Min(Math.Min(LineSegmentPointDistance(first, second.FirstEndPoint), LineSegmentPointDistance(first, second.SecondEndPoint)), LineSegmentPointDistance(second, first.FirstEndPoint)), LineSegmentPointDistance(second, first.SecondEndPoint));
    }

    private static double PolygonDistance(YRectangle rectangle, YPoint[] points)
    {
        // Each polygon edge, wrapping from the last corner to the first, is compared with the
        // rectangle sides at OriginX, maxX, OriginY and maxY.
        double maxX = rectangle.OriginX + rectangle.Width;
        double maxY = rectangle.OriginY + rectangle.Height;
        double distance = double.MaxValue;
        for (int i = 0; i < points.Length; i++)
        {
            YPoint start = points[i];
            YPoint end = points[(i + 1) % points.Length];
            distance = Math.Min(distance, SegmentsDistance(start.X, start.Y, end.X, end.Y, rectangle.OriginX, rectangle.OriginY, rectangle.OriginX, maxY));
            distance = Math.Min(distance, SegmentsDistance(start.X, start.Y, end.X, end.Y, maxX, rectangle.OriginY, maxX, maxY));
            distance = Math.Min(distance, SegmentsDistance(start.X, start.Y, end.X, end.Y, rectangle.OriginX, rectangle.OriginY, maxX, rectangle.OriginY));
            distance = Math.Min(distance, SegmentsDistance(start.X, start.Y, end.X, end.Y, rectangle.OriginX, maxY, maxX, maxY));
        }

        return distance;
    }

    internal static double OrientedRectanglePointDistance(YOrientedRectangle orientedRectangle, YPoint point)
    {
        if (IsAxisParallel(orientedRectangle))
        {
            return RectanglePointDistance(ToRectangle(orientedRectangle), point);
        }

        // The Epsilon tolerance counts points just outside the border as inside.
        if (YOrientedRectangle.Contains(orientedRectangle, point, Epsilon))
        {
            return 0.0;
        }

        YPoint[] corners = YOrientedRectangle.CalcPoints(orientedRectangle);
        double distance = double.MaxValue;
        for (int i = 0; i < corners.Length; i++)
        {
            YPoint start = corners[i];
            YPoint end = corners[(i + 1) % corners.Length];
            distance = Math.Min(distance, PointSegmentDistance(start.X, end.X, start.Y, end.Y, point.X, point.Y));
        }

        return distance;
    }

    private static double RectanglePointDistance(YRectangle rectangle, YPoint point)
    {
        if (rectangle.Contains(point))
        {
            return 0.0;
        }

        return Math.Min(Math.Min(Math.Min(Math.Min(double.MaxValue, PointSegmentDistance(rectangle.OriginX, rectangle.OriginX, rectangle.OriginY, rectangle.OriginY + rectangle.Height, point.X, point.Y)), PointSegmentDistance(rectangle.OriginX + rectangle.Width, rectangle.OriginX + rectangle.Width, rectangle.OriginY, rectangle.OriginY + rectangle.Height, point.X, point.Y)), PointSegmentDistance(rectangle.OriginX, rectangle.OriginX + rectangle.Width, rectangle.OriginY, rectangle.OriginY, point.X, point.Y)), PointSegmentDistance(rectangle.OriginX, rectangle.OriginX + rectangle.Width, rectangle.OriginY + rectangle.Height, rectangle.OriginY + rectangle.Height, point.X, point.Y));
    }

    /// <summary>
    /// Shifts the segment start to the origin and uses dot products to decide whether the nearest
    /// point is the start, the end or a point in between. Example: segment (0,0)-(4,0) and point
    /// (1,3): the first dot is 4 and the second is 12, the projection squared is 144/16=9, and the
    /// distance squared is 18-9=9, giving 3.
    /// </summary>
    internal static double PointSegmentDistance(double x1, double x2, double y1, double y2, double px, double py)
    {
        x2 -= x1;
        y2 -= y1;
        px -= x1;
        py -= y1;
        double projectionSquared = 0.0;
        double dot = px * x2 + py * y2;
        // A dot product of zero or less means the point lies behind the start, or the segment has
        // zero length. The distance is then to the start, and no division happens.
        if (dot > 0.0)
        {
            // From here p is the vector from the point to the segment end; a non-positive dot
            // means the point lies past the end, so the distance is to the end.
            px = x2 - px;
            py = y2 - py;
            dot = px * x2 + py * y2;
            if (dot <= 0.0)
            {
                projectionSquared = 0.0;
            }
            else
            {
                projectionSquared = dot * dot / (x2 * x2 + y2 * y2);
            }
        }

        double distanceSquared = px * px + py * py - projectionSquared;
        // Rounding can make the difference slightly negative for points on the segment, so it is
        // clamped before the square root.
        if (distanceSquared < 0.0)
        {
            return 0.0;
        }

        return Math.Sqrt(distanceSquared);
    }

    /// <summary>
    /// Unpacks the segment into the x1,x2,y1,y2 argument order of PointSegmentDistance.
    /// </summary>
    internal static double LineSegmentPointDistance(LineSegment segment, YPoint point)
    {
        double x1 = segment.FirstEndPoint.X;
        double x2 = segment.SecondEndPoint.X;
        double y1 = segment.FirstEndPoint.Y;
        double y2 = segment.SecondEndPoint.Y;
        double px = point.X;
        double py = point.Y;
        return PointSegmentDistance(x1, x2, y1, y2, px, py);
    }
}
#pragma warning restore 1591
