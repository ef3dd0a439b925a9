using System;
using ygm = zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
/// <summary>
/// This class represents a closed, one-dimensional interval of real numbers.
/// Note that if the interval is the empty set, neither <code>getMin()</code> 
/// nor <code>getMax</code> will return a meaningful value.
/// </summary>
public class Interval
  {
    private readonly double min;
    private readonly double max;

    /// <summary>
    /// Creates a new closed interval of real numbers.
    /// Note that <code>bound1</code> and <code>bound2</code> do not have to be
    /// ordered.
    /// </summary>
    public Interval(double bound1, double bound2)
    {
      // Bounds are sorted, so min is never greater than max.
      min = Math.Min(bound1, bound2);
      max = Math.Max(bound1, bound2);
    }

    /// <summary>
    /// Returns the minimum bound of this interval 
    /// </summary>
    public virtual double Min => min;

    /// <summary>
    /// Returns the maximum bound of this interval 
    /// </summary>
    public virtual double Max => max;

    /// <summary>
    /// Returns the center of this interval.
    /// </summary>
    public virtual double Center => 0.5*(min + max);

    /// <summary>
    /// Returns <code>true</code>, if <code>value</code> is contained in this interval,
    /// <code>false</code> if not.
    /// </summary>
    public virtual bool Contains(double value)
    {
      return value >= min && value <= max;
    }

    /// <summary>
    /// Returns the size of this interval.
    /// </summary>
    public virtual double Size => max - min;

    /// <summary>
    /// Check if this interval intersects another.
    /// </summary>
    /// <param name="other">
    /// the interval which may intersect with this one.
    /// </param>
    /// <param name="minIntersection">
    /// the minimum size of the intersection, 0 by default
    /// </param>
    public virtual bool Intersects(Interval other, double minIntersection = 0)
    {
      // With minIntersection 0, intervals that only touch at one end still intersect.
      return min + minIntersection <= other.max && max - minIntersection >= other.min;
    }

    /// <summary>
    /// Returns the distance of a given value to this interval. The
    /// distance is 0.0 if value lies within this interval.
    /// </summary>
    public virtual double DistanceTo(double value)
    {
      if (value < min)
      {
        return min - value;
      }
      if (value > max)
      {
        return value - max;
      }
      return 0.0;
    }

    /// <summary>
    /// Returns the distance of the given other interval to this interval. The
    /// distance is 0.0 if otherInterval intersects this interval.
    /// </summary>
    public virtual double DistanceTo(Interval other)
    {
      if (max < other.min)
      {
        return other.min - max;
      }
      if (min > other.max)
      {
        return min - other.max;
      }
      return 0;
    }

    /// <summary>
    /// Returns <code>true</code> if this interval is fully contained in <code>other</code>.
    /// </summary>
    public virtual bool CoveredBy(Interval other, double delta = 0.000001)
    {
      // Accepts containment within delta on both ends.
      return other.min - delta <= min && other.max + delta >= max;
    }

    /// <summary>
    /// Truncates a value to a valid value within this interval.
    /// </summary>
    public virtual double GetClosest(double value)
    {
      if (value < min)
      {
        return min;
      }
      if (value > max)
      {
        return max;
      }
      return value;
    }

    /// <summary>
    /// Returns true if this interval strictly precedes <code>other</code>, and <code>false</code> if not.
    /// <code>null</code> is not comparable to an interval.
    /// </summary>
    public virtual bool IsLessThan(Interval other)
    {
      return max < other.min;
    }

    /// <summary>
    /// Returns <code>true</code>, if this interval follows strictly follows <code>other</code>,
    /// <code>false</code> if not. 
    /// </summary>
    public virtual bool IsGreaterThan(Interval other)
    {
      return min > other.max;
    }

    /// <summary>
    /// Returns &quot;[<code>min</code>, <code>max</code>]&quot; 
    /// </summary>
    public override string ToString()
    {
      return "[" + min + ", " + max + "]";
    }

    /// <summary>
    /// Compares the intervals but allows for fp-imprecisions.
    /// </summary>
    public virtual bool HasSameRange(Interval other, double delta = 0.000001)
    {
      return Math.Abs(min - other.min) < delta && Math.Abs(max - other.max) < delta;
    }

    /// <summary>
    /// Returns the intervall built by the intersection of 
    /// the two provided intervalls. <code>null</code> is returned
    /// if no such intersection exists.
    /// </summary>
    public static Interval CalculateIntersection(Interval interval1, Interval interval2)
    {
      if (!interval1.Intersects(interval2))
      {
        return null;
      }
      return new Interval(Math.Max(interval1.min, interval2.min), Math.Min(interval1.max, interval2.max));
    }

    /// <summary>
    /// Returns the intervall built by the union of 
    /// the two provided intervalls.
    /// </summary>
    public static Interval CalculateUnion(Interval interval1, Interval interval2)
    {
      return new Interval(Math.Min(interval1.min, interval2.min), Math.Max(interval1.max, interval2.max));
    }

    /// <summary>
    /// Creates a new interval which contains <code>interval</code>, <code>value</code>,
    /// and all values in between.
    /// </summary>
    public static Interval CalculateUnion(Interval interval, double value)
    {
      return new Interval(Math.Min(interval.min, value), Math.Max(interval.max, value));
    }

    /// <summary>
    /// Returns an interval between two other intervals (may have length 0),
    /// if such an interval exists, otherwise null is returned.
    /// </summary>
    public static Interval CalculateBridge(Interval interval1, Interval interval2)
    {
      // Takes the gap from the lower max to the higher min. Example: [0, 2] and [5, 8] give [2,
      // 5]; overlapping intervals give null unless they only touch, which gives a zero-length
      // interval.
      double newMin = Math.Min(interval1.max, interval2.max);
      double newMax = Math.Max(interval1.min, interval2.min);
      if (newMin > newMax)
      {
        return null;
      }
      else
      {
        return new Interval(newMin, newMax);
      }
    }

    /// <summary>
    /// Calculates a rectangle spanned by the two provided intervals.
    /// </summary>
    public static ygm.YRectangle CalculateSpanningRectangle(Interval horizontal, Interval vertical)
    {
      return new ygm.YRectangle(horizontal.min, vertical.min, horizontal.Size, vertical.Size);
    }

    public override bool Equals(object other)
    {
      if (this == other)
      {
        return true;
      }
      if ((other == null) || (GetType() != other.GetType()))
      {
        return false;
      }
      var o = (Interval)other;
      if (Compare(o.max, max) != 0)
      {
        return false;
      }
      if (Compare(o.min, min) != 0)
      {
        return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      int result;
      // Zero is mapped to 0 here, so +0.0 and -0.0 hash alike.
      long temp = (min != +0.0d) ? LangSupport.DoubleToLongBits(min) : 0L;
      // Folds the upper 32 bits into the lower ones.
      result = (int) (temp ^ ((long) ((ulong) temp >> 32)));
      temp = (max != +0.0d) ? LangSupport.DoubleToLongBits(max) : 0L;
      result = (31*result) + (int) (temp ^ ((long) ((ulong) temp >> 32)));
      return result;
    }

    private static int Compare(double d1, double d2)
    {
      return ArrayUtilities.CompareDoubles(d1, d2);
    }
  }
}
