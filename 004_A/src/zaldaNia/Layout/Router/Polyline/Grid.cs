using System;
using ygm = zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
/// <summary>
/// Immutable helper class to facilitate mapping between continuous and avaialble
/// values and the interval of available values. 
/// Grid has a slightly different semantic than the methods of the <see cref="Interval"/>
/// class: While the methods of the latter class consider a value as contained,
/// if it's within the numeric interval, this class only accepts values as contained,
/// if they match an available coordinate exactly (disregarding double fp
/// arithmetic imprecisions). 
/// </summary>
public sealed class Grid
  {
    /// <summary>
    /// Tolerance for floating point imprecision in all grid comparisons.
    /// </summary>
    private const double DELTA = 0.000001;
    private const double MINGRID_SPACING = 1.0;

    private readonly double offX;
    private readonly double offY;
    private readonly double gridSpacing;

    /// <summary>
    /// Condtructs a new grid.
    /// </summary>
    public Grid(double originX, double originY, double spacing)
    {
      offX = originX;
      offY = originY;
      // Spacing is clamped to at least 1, so a zero or negative spacing gives a grid with spacing
      // 1.
      gridSpacing = Math.Max(MINGRID_SPACING, spacing);
    }

    /// <summary>
    /// Returns the origin x coordinate of this grid 
    /// </summary>
    public double OriginX => offX;

    /// <summary>
    /// Returns the origin y coordinate of this grid 
    /// </summary>
    public double OriginY => offY;

    /// <summary>
    /// Returns the spacing between two consecutive coordinates of this grid 
    /// </summary>
    public double Spacing => gridSpacing;

    /// <summary>
    /// Determines whether or not the given interval is covered by this grid.
    /// The coordinates defining the interval must match coordinates of this grid.
    /// If one or both coordinates are not matched, this method will return
    /// <tt>false</tt>. 
    /// </summary>
    /// <param name="interval">the interval to check</param>
    /// <param name="xCoordinate">
    /// <tt>true</tt> if the coordinates are x coordinates,
    /// <tt>false</tt> if they are y coordinates
    /// </param>
    /// <returns>
    /// <tt>true</tt> if all points of the given interval are coordinates
    /// of this grid, <tt>false</tt>, otherwise
    /// </returns>
    internal bool CanFitSpacing(Interval interval, bool xCoordinate)
    {
      // Intervals bounded by double.MinValue or double.MaxValue count as unbounded and are always
      // accepted.
      if (interval.Min != double.MinValue && interval.Max != double.MaxValue)
      {
        // The first grid coordinate above Min is the floor coordinate plus one spacing; it has to
        // lie within Max (allowing DELTA).
        int grid = FloorIndex(interval.Min, xCoordinate);
        double second = GridCoordinate(grid, xCoordinate) + gridSpacing;
        return second <= interval.Max + DELTA;
      }
      return true;
    }

    /// <summary>
    /// Binary searches an appropriate interval location.<br/>
    /// Check if first is a valid location for given interval; returns first location where fits.  
    /// </summary>
    /// <returns>-1 if first or second is not a valid grid location.</returns>
    internal int FindFittingIndex(Interval interval, bool isX, int searchIterations)
    {
      // Example: origin 0, spacing 10, interval [3, 7]: lower 0 and higher 10 do not fit, the
      // midpoint 5 becomes higher, and 5 lies within the interval, so 1 is returned.
      if (interval.Min != double.MinValue && interval.Max != double.MaxValue)
      {
        int grid = FloorIndex(interval.Min, isX);
        double lower = GridCoordinate(grid, isX);
        double higher = lower + gridSpacing;

        // Each pass halves the step between lower and higher, so index i means the grid refined i
        // times has a coordinate in the interval; -1 means none after searchIterations passes.
        for (int i = 0; i <= searchIterations; i++)
        {
          if (higher <= interval.Max + DELTA)
          {
            return i;
          }
          double newnumber = (lower + higher) / 2.0;
          if (newnumber < interval.Min - DELTA)
          {
            lower = newnumber;
          }
          else
          {
            higher = newnumber;
          }
        }
        return -1;
      }

      // Unbounded intervals fit on the unrefined grid.
      return 0;
    }

    internal bool CanFitOrthogonalInterval(OrthogonalInterval orthogonalInterval)
    {
      // A vertical segment's range holds y values, so the x flag is the negation of Vertical.
      return CanFitSpacing(orthogonalInterval.Range, !orthogonalInterval.Vertical); // 'range' contains coordinates that are perpendicular to 'orthogonalInterval'
    }

    internal double GridCoordinate(int gridNumber, bool xCoordinate)
    {
      return (gridNumber*gridSpacing) + (xCoordinate ? offX : offY);
    }

    /// <summary>
    /// Returns the grid coordinate <b>smaller</b> than <tt>real</tt>.
    /// </summary>
    internal int FloorIndex(double real, bool xCoordinate)
    {
      double o = xCoordinate ? offX : offY;

      // delta is subtracted from the double in order to disguise fp
      // imprecisions that might arise e.g. from subtractions or
      // additions.
      double ret = Math.Floor((real - o) / gridSpacing - DELTA);
      double recalc = GridCoordinate(LangSupport.TruncateToInt(ret), xCoordinate);
      // Moves down one index when the rounded result still lands on or above real.
      if (recalc >= real)
      {
        ret--;
      }
      return LangSupport.TruncateToInt(ret);
    }

    /// <summary>
    /// Returns the grid coordinate <b>larger</b> than <tt>real</tt>.
    /// </summary>
    internal int CeilingIndex(double real, bool xCoordinate)
    {
      double o = xCoordinate ? offX : offY;

      // delta is added to the double in order to disguise fp
      // imprecisions that might arise e.g. from subtractions or
      // additions.
      double ret = Math.Ceiling((real - o) / gridSpacing + DELTA);
      double recalc = GridCoordinate(LangSupport.TruncateToInt(ret), xCoordinate);
      // Moves up one index when the rounded result still lands on or below real.
      if (recalc <= real)
      {
        ret++;
      }
      return LangSupport.TruncateToInt(ret);
    }

    /// <summary>
    /// Converts <tt>interval</tt> into largest interval of grid locations contained in <tt>interval</tt>.
    /// </summary>
    internal OrthogonalInterval GetAlignedOrthogonalInterval(OrthogonalInterval orthogonalInterval)
    {
      Interval gridInterval = GetAlignedRange(orthogonalInterval.Range,
                                              !orthogonalInterval.Vertical); // orthogonalInterval.range contains coordinates perpendicular to orthogonalInterval
      return gridInterval != null ? new OrthogonalInterval(gridInterval, orthogonalInterval.Location, orthogonalInterval.Vertical) : null;
    }

    internal Interval GetAlignedRange(Interval range, bool xCoordinate)
    {
      // Since the floor and ceiling indexes lie strictly outside, stepping one inward gives the
      // outermost grid coordinates inside the range. Example: origin 0, spacing 10, range [5, 30]
      // gives [10, 30].
      int iCoord1 = FloorIndex(range.Min, xCoordinate) + 1;
      int iCoord2 = CeilingIndex(range.Max, xCoordinate) - 1;
      // No grid coordinate lies within the range, so null is returned.
      if (iCoord2 >= iCoord1)
      {
        return new Interval(GridCoordinate(iCoord1, xCoordinate), GridCoordinate(iCoord2, xCoordinate));
      }
      return null;
    }

    /// <summary>
    /// Returns an appropriate grid location. This method first checks whether or not <tt>value</tt> 
    /// is already a valid grid location. If this is the case, <tt>value</tt> is returned. 
    /// If not, the grid location closest to <tt>value</tt> which is contained in <tt>interval</tt> is returned.
    /// <br/>
    /// This method returns <tt>Double.POSITIVE_INFINITY</tt> if <tt>value</tt> is no grid location, 
    /// and if no grid location in <tt>interval</tt> exists.
    /// </summary>
    internal double SnapToGrid(double value, Interval interval, bool xCoordinate)
    {
      return SnapToGridWithin(value, interval, xCoordinate, 0);
    }

    /// <summary>
    /// Returns an appropriate grid location. This method first checks whether or not <tt>value</tt> 
    /// is already a valid grid location. If this is the case, <tt>value</tt> is returned. 
    /// If not, the grid location closest to <tt>value</tt> which is contained in <tt>interval</tt> is returned.<br/>
    /// This method returns <tt>Double.POSITIVE_INFINITY</tt> if <tt>value</tt> is no grid location, 
    /// and if no grid location in <tt>interval</tt> exists.
    /// </summary>
    internal double SnapToGridWithin(double value, Interval interval, bool xCoordinate, int searchIterations)
    {
      if (FindFittingIndex(interval, xCoordinate, searchIterations) < 0)
      {
        return double.PositiveInfinity;
      }

      // now calculate the closest grid line
      double cutVal = interval.GetClosest(value);
      int smaller = FloorIndex(cutVal, xCoordinate);

      // now find closest of the two grid lines 2^-n times closer to cutVal:
      double location1 = GridCoordinate(smaller, xCoordinate);
      double location2 = location1 + gridSpacing;

      // Halves the spacing searchIterations times while keeping cutVal between the two candidates.
      for (int i = 0; i < searchIterations; i++)
      {
        double middle = (location1 + location2)/2.0;
        if (middle >= cutVal)
        {
          location2 = middle;
        }
        else
        {
          location1 = middle;
        }
      }

      bool chooseFirst = Math.Abs(location1 - value) <= Math.Abs(location2 - value);
      double dist1 = interval.DistanceTo(location1);
      double dist2 = interval.DistanceTo(location2);
      // location1 wins if it is nearer to value and inside the interval, or if location2 is
      // outside and location1 is closer to the interval.
      return chooseFirst && dist1 < DELTA || (dist2 > DELTA && dist1 < dist2) ? location1 : location2;
    }

    internal double SnapOrthogonalToGrid(double value, OrthogonalInterval orthogonalInterval)
    {
      return SnapToGrid(value, orthogonalInterval.Range, !orthogonalInterval.Vertical);
    }

    /// <summary>
    /// <p> Returns a description of this grid:<pre>
    /// Grid[(originX;originY); gridSpacing]
    /// </pre> </p>
    /// </summary>
    public override string ToString()
    {
      return "Grid[(" + offX + ";" + offY + "); " + gridSpacing + "]";
    }

    internal double DistanceToGrid(double value, OrthogonalInterval restrictingInterval)
    {
      double appropriate = SnapOrthogonalToGrid(value, restrictingInterval);

      // Passes on positive infinity when no grid location exists within the interval.
      return (appropriate != double.PositiveInfinity) ? Math.Abs(value - appropriate) : double.PositiveInfinity;
    }
  }
}
