/*
 * Orders routing segments by distance to a reference point with the edge comparer's metric: X
 * offset for vertical segments, Y offset otherwise.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;

internal class PointDistanceComparer : IComparer<object>
{
  private YPoint point;

  public PointDistanceComparer(YPoint point)
  {
    this.point = point;
  }

  public virtual void SetPoint(YPoint point)
  {
    this.point = point;
  }

  public virtual int Compare(object edge1, object edge2)
  {
    RoutingPatch segment1 = (RoutingPatch) edge1;
    RoutingPatch segment2 = (RoutingPatch) edge2;
    // Null segments sort first, and two nulls compare equal. SetPoint can change the point between
    // sorts.
    if (segment1 == null && segment2 == null)
      return 0;
    if (segment1 == null)
      return -1;
    if (segment2 == null)
      return 1;
    double distance1 = !segment1.IsVertical() ? Math.Abs(segment1.GetCenterY() - this.point.Y) : Math.Abs(segment1.GetCenterX() - this.point.X);
    double distance2 = !segment2.IsVertical() ? Math.Abs(segment2.GetCenterY() - this.point.Y) : Math.Abs(segment2.GetCenterX() - this.point.X);
    if (distance1 < distance2)
      return -1;
    return distance1 > distance2 ? 1 : 0;
  }
}
