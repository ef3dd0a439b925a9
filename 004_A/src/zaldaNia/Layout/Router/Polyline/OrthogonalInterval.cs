using System;
using ygm = zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Description of a straight orthogonal interval, that is, a horizontal
  /// or vertical line segment.
  /// </summary>
  public class OrthogonalInterval
  {
    private readonly Interval interval;
    private readonly double location;
    private readonly bool isVertical;

    internal OrthogonalInterval(double x1, double y1, double x2, double y2)
    {
      // An orientation cannot be derived when both extents are equal, which includes a zero-length
      // segment.
      if (Math.Abs(y2 - y1) == Math.Abs(x1 - x2))
      {
        throw new InvalidOperationException("Not able to calculate the orientation.");
      }
      // The larger extent decides the orientation; the location comes from the first point.
      isVertical = Math.Abs(x1 - x2) < Math.Abs(y1 - y2);
      interval = isVertical ? new Interval(y1, y2) : new Interval(x1, x2);
      location = isVertical ? x1 : y1;
    }

    /// <summary>
    /// Creates a new orthogonal interval along lines that are parallel to the y-axis
    /// if isVertical is true, and parallel to the x-axis, otherwise.
    /// </summary>
    /// <param name="from">the y coordinate of the orthogonal interval's start point</param>
    /// <param name="to">the y coordinate of the orthogonal interval's end point</param>
    /// <param name="location">the x coordinate of this orthogonal interval</param>
    /// <param name="isVertical">
    /// <code>true</code> if this orthogonal interval is parallel to the y-axis,
    /// <code>false</code> if this orthogonal interval is parallel to the x-axis
    /// </param>
    public OrthogonalInterval(double from, double to, double location, bool isVertical)
      : this(new Interval(from, to), location, isVertical)
    {
    }

    public OrthogonalInterval(Interval range, double location, bool isVertical)
    {
      if (range == null)
      {
        // Every other member dereferences the range, so it is required.
        throw new ArgumentException("range must not be null");
      }
      this.interval = range;
      this.location = location;
      this.isVertical = isVertical;
    }

    /// <summary>
    /// Returns whether this orthogonal interval is vertical (i.e. parallel to the y-axis).
    /// </summary>
    public virtual bool Vertical => isVertical;

    /// <summary>
    /// Returns the minimum value of this orthogonal interval along the
    /// variable axis.
    /// </summary>
    public virtual double Min => interval.Min;

    /// <summary>
    /// Returns the maximum value of this orthogonal interval along the
    /// variable axis.
    /// </summary>
    public virtual double Max => interval.Max;

    /// <summary>
    /// Returns the size of this orthogonal interval along the variable axis.
    /// </summary>
    public virtual double Size => interval.Max - interval.Min;

    /// <summary>
    /// Returns the underlying range as an <see cref="Interval"/> defined by 
    /// <see cref="OrthogonalInterval.Min"/> and <see cref="OrthogonalInterval.Max"/>.
    /// </summary>
    public virtual Interval Range => interval;

    /// <summary>
    /// Returns the position of this orthogonal interval along the non-variable axis. 
    /// </summary>
    public virtual double Location => location;

    /// <summary>
    /// Returns the center of this orthogonal interval.
    /// </summary>
    public virtual ygm.YPoint Center
    {
      get
      {
        double point = interval.Center;
        return isVertical ? new ygm.YPoint(location, point) : new ygm.YPoint(point, location);
      }
    }

    /// <summary>
    /// Returns true if this orthogonal interval <b>crosses</b> <code>other</code>. 
    /// </summary>
    public virtual bool Crosses(OrthogonalInterval other)
    {
      if (isVertical == other.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have same orientation");
      }
      // Both ends are inclusive, so touching at an endpoint counts as crossing.
      return interval.Contains(other.location) && other.interval.Contains(location);
    }

    /// <summary>
    /// Returns the minimum distance between the provided orthogonal
    /// intervals.
    /// </summary>
    public virtual double DistanceTo(OrthogonalInterval other)
    {
      if (isVertical != other.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have different orientation");
      }
      return Range.DistanceTo(other.Range);
    }

    /// <summary>
    /// Returns the minimum manhattan distance between the provided orthogonal
    /// intervals.
    /// </summary>
    public virtual double ManhattanDistanceTo(OrthogonalInterval other)
    {
      // For perpendicular intervals, this is the gap from each interval's range to the other's
      // location.
      if (isVertical != other.isVertical)
      {
        return Range.DistanceTo(other.Location) + other.Range.DistanceTo(Location);
      }
      return Range.DistanceTo(other.Range) + Math.Abs(Location - other.Location);
    }

    internal virtual double LocationDistanceTo(OrthogonalInterval other)
    {
      if (isVertical != other.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have different orientation");
      }
      return Math.Abs(location - other.location);
    }

    /// <summary>
    /// Returns true if this orthogonal interval <b>intersects</b> <code>other</code>. 
    /// </summary>
    public virtual bool Intersects(OrthogonalInterval other, double minIntersection = 0)
    {
      if (isVertical != other.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have different orientation");
      }
      return interval.Intersects(other.interval, minIntersection);
    }

    public virtual bool CoveredBy(OrthogonalInterval other)
    {
      if (isVertical != other.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have different orientation");
      }
      return interval.CoveredBy(other.interval);
    }

    public virtual bool HasSameRange(OrthogonalInterval other)
    {
      if (isVertical != other.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have different orientation");
      }
      return interval.HasSameRange(other.interval);
    }

    /// <summary>
    /// Returns the intervall built by the intersection of 
    /// the two provided orthogonal intervalls. <code>null</code> is returned
    /// if no such intersection exists.
    /// </summary>
    public static OrthogonalInterval CalculateIntersection(OrthogonalInterval interval1, OrthogonalInterval interval2)
    {
      if (interval1.isVertical != interval2.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have different orientation");
      }
      Interval intersection = Interval.CalculateIntersection(interval1.interval, interval2.interval);
      // The result takes interval2's location; interval1's location is ignored.
      return (intersection != null) ? new OrthogonalInterval(intersection.Min, intersection.Max, interval2.location, interval2.Vertical) : null;
    }


    /// <summary>
    /// Returns the intervall built by the union of 
    /// the two provided orthogonal intervalls.
    /// </summary>
    public static OrthogonalInterval CalculateUnion(OrthogonalInterval interval1, OrthogonalInterval interval2)
    {
      if (interval1.isVertical != interval2.isVertical)
      {
        throw new ArgumentException("orthogonal intervals have different orientation");
      }

      Interval union = Interval.CalculateUnion(interval1.interval, interval2.interval);
      // As with the intersection, the location of interval2 is kept.
      return new OrthogonalInterval(union.Min, union.Max, interval2.location, interval2.Vertical);
    }

    public override string ToString()
    {
      return "OrthogonalInterval{range=" + interval + ", location=" + location + ", isVertical=" + isVertical + "}";
    }

    /// <summary>
    /// From and to are the max and min ends, respectively, of the segment in point form.
    /// </summary>
    private double FromX()
    {
      return isVertical ? location : Max;
    }

    private double ToX()
    {
      return isVertical ? location : Min;
    }

    private double FromY()
    {
      return isVertical ? Max : location;
    }

    private double ToY()
    {
      return isVertical ? Min : location;
    }

    internal static bool IsEndpointInside(ygm.YRectangle bounds, OrthogonalInterval orthogonalInterval)
    {
      double toX = orthogonalInterval.ToX();
      double toY = orthogonalInterval.ToY();
      double fromX = orthogonalInterval.FromX();
      double fromY = orthogonalInterval.FromY();
      return bounds.Contains(toX, toY) || bounds.Contains(fromX, fromY);
    }

    internal static bool AreEndpointsInside(ygm.YRectangle bounds, OrthogonalInterval orthogonalInterval)
    {
      double toX = orthogonalInterval.ToX();
      double toY = orthogonalInterval.ToY();
      double fromX = orthogonalInterval.FromX();
      double fromY = orthogonalInterval.FromY();
      return bounds.Contains(toX, toY) && bounds.Contains(fromX, fromY);
    }
  }
}
