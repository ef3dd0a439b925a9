using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// Exact geometric predicates over homogeneous points: orientation tests, comparers for sweep
/// lines and the conversion from and to plain points.
/// </summary>
/// <remarks>
/// <see cref="GeometryPredicates"/> implements it.
/// </remarks>
internal interface IPointGeometry
{
    /// <summary>Returns the homogeneous point with the given coordinates.</summary>
    HomogeneousPoint CreatePoint(double x, double y);

    /// <summary>Returns the homogeneous point at the given point.</summary>
    HomogeneousPoint CreatePointFromYPoint(YPoint point);

    /// <summary>Returns the point, rounded to doubles, that the homogeneous point stands for.</summary>
    YPoint GetPoint(HomogeneousPoint point);

    /// <summary>Returns the x coordinate of the point, rounded to a double.</summary>
    double GetX(HomogeneousPoint point);

    /// <summary>Returns the y coordinate of the point, rounded to a double.</summary>
    double GetY(HomogeneousPoint point);

    /// <summary>Returns the segment from source to target.</summary>
    SegmentPair GetSegment(HomogeneousPoint source, HomogeneousPoint target);

    /// <summary>Tells on which side of the segment the point lies: negative, zero or positive.</summary>
    int CompareSegment(SegmentPair segment, HomogeneousPoint point);

    /// <summary>Returns the orientation of the three points: negative, zero or positive.</summary>
    int CompareTriple(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r);

    /// <summary>Returns <c>true</c> if p, q, r make a left turn.</summary>
    bool IsLeftTurn(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r);

    /// <summary>Returns <c>true</c> if p, q, r make a right turn.</summary>
    bool IsRightTurn(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r);

    /// <summary>Returns <c>true</c> if the point lies strictly inside the polygon.</summary>
    bool ContainsPoint(HomogeneousPoint[] polygon, HomogeneousPoint point);

    /// <summary>Returns the lexicographic comparer of points.</summary>
    IComparer<object> GetLexicographicComparer();

    /// <summary>Returns the comparer of points by their x coordinate.</summary>
    IComparer<object> GetXComparer();

    /// <summary>Returns the comparer of points by their y coordinate.</summary>
    IComparer<object> GetYComparer();

    /// <summary>Returns the comparer of segments along a sweep line.</summary>
    IComparer<object> GetSegmentComparer();
}
