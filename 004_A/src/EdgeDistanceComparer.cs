/*
 * Orders edges by how close the routing segment stored for each edge's far endpoint lies to a
 * reference point. SetNode must be called before sorting, because the constructor leaves the node
 * unset and Compare uses it to pick each edge's opposite endpoint.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal class EdgeDistanceComparer : IComparer<object>
{
  private YPoint point;
  private Node node;
  private IDataProvider segmentProvider;

  public EdgeDistanceComparer(YPoint point, IDataProvider segmentProvider)
  {
    this.point = point;
    this.segmentProvider = segmentProvider;
  }

  public virtual void SetPoint(YPoint point)
  {
    this.point = point;
  }

  public virtual void SetNode(Node node)
  {
    this.node = node;
  }

  public virtual void SetSegmentProvider(IDataProvider segmentProvider)
  {
    this.segmentProvider = segmentProvider;
  }

  public virtual int Compare(object edge1, object edge2)
  {
    Edge firstEdge = (Edge) edge1;
    Edge secondEdge = (Edge) edge2;
    RoutingPatch segment1 = (RoutingPatch) this.segmentProvider.Get(firstEdge.Opposite(this.node));
    RoutingPatch segment2 = (RoutingPatch) this.segmentProvider.Get(secondEdge.Opposite(this.node));
    // Edges with no stored segment sort before all others, and two such edges compare equal.
    if (segment1 == null && segment2 == null)
      return 0;
    if (segment1 == null)
      return -1;
    if (segment2 == null)
      return 1;
    // A vertical segment is measured by X offset and any other by Y offset; a vertical segment
    // centered at X 30 against point X 10 gives 20.
    double distance1 = !segment1.IsVertical() ? Math.Abs(segment1.GetCenterY() - this.point.Y) : Math.Abs(segment1.GetCenterX() - this.point.X);
    double distance2 = !segment2.IsVertical() ? Math.Abs(segment2.GetCenterY() - this.point.Y) : Math.Abs(segment2.GetCenterX() - this.point.X);
    if (distance1 < distance2)
      return -1;
    return distance1 > distance2 ? 1 : 0;
  }
}
