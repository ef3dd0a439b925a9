/*
 * Stores an edge's route as a source point, a target point and an ordered list of bend points
 * between them, all held as YPoint values.
 */
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class EdgeLayout : IEdgeLayout
{
  private ObjectArrayList points;

  private YPoint sourcePoint;

  private YPoint targetPoint;

  public EdgeLayout()
  {
    sourcePoint = YPoint.Origin;
    targetPoint = YPoint.Origin;
    // Both end points start at the origin and the bend list starts empty.
    points = new ObjectArrayList(5);
  }

  /// <summary>
  /// Copies the other layout's bends in order into this layout's own new list, then copies its end
  /// points.
  /// </summary>
  public EdgeLayout(IEdgeLayout el)
          : this()
  {
    for (int i = 0; i < el.PointCount(); i++)
    {
      points.Add(el.GetPoint(i));
    }
    sourcePoint = el.SourcePoint;
    targetPoint = el.TargetPoint;
  }


  public virtual int PointCount()
  {
    return points.Count;
  }

  public virtual YPoint GetPoint(int index)
  {
    return (YPoint)points[index];
  }

  /// <summary>
  /// Replaces an existing bend, so the index must be between 0 and PointCount() - 1. New bends are
  /// added through AddPoint.
  /// </summary>
  public virtual void SetPoint(int index, double x, double y)
  {
    points[index] = new YPoint(x, y);
  }

  public virtual void AddPoint(double x, double y)
  {
    points.Add(new YPoint(x, y));
  }

  /// <summary>
  /// Removes only the bends. The source and target points keep their values.
  /// </summary>
  public virtual void ClearPoints()
  {
    points.Clear();
  }

  public virtual YPoint SourcePoint
  {
    get
    {
      return sourcePoint;
    }
    set
    {
      sourcePoint = value;
    }
  }

  public virtual YPoint TargetPoint
  {
    get
    {
      return targetPoint;
    }
    set
    {
      targetPoint = value;
    }
  }
}
