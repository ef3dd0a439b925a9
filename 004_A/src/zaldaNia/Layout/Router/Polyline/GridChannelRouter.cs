using System;
using System.Collections.Generic;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// The quick way to place the segments of a channel, used when the time for the channel routing
  /// is (nearly) spent: the segments are taken in the order of their preferred locations and each
  /// is put at the lowest location of its range that keeps the channel's minimal distance to the
  /// segment placed before it (snapped to the grid, if any), without any optimisation.
  /// </summary>
  internal class GridChannelRouter
  {
    private readonly Grid grid;

    internal GridChannelRouter(PathSearchResult pathSearchResult, Grid grid)
    {
      this.grid = grid;
    }

    internal virtual void Route(Channel channel)
    {
      ObjectArrayList segments = new ObjectArrayList(channel.GetSegments());
      ListUtilities.SortWithComparer(segments, new PreferredLocationComparer());
      double spacing = channel.minimalDistance;
      double last = double.NegativeInfinity;
      for (int i = 0; i < segments.Count; i++)
      {
        SegmentInfo segment = (SegmentInfo)segments[i];
        double location;
        if (segment.Fixed)
        {
          location = segment.Location;
        }
        else
        {
          Interval range = segment.LocationRange;
          // The lowest free place in the range, or the range's end if the channel is too crowded.
          location = Math.Min(range.Max, Math.Max(range.Min, last + spacing));
          location = Snap(location, range, channel.Vertical);
        }
        channel.SetCurrentLocation(segment, location);
        last = Math.Max(last, location);
      }
    }

    /// <summary>Moves the location up to the next grid line if that line still lies in the range, else down to the previous one if that does.</summary>
    private double Snap(double location, Interval range, bool vertical)
    {
      // A vertical channel places x coordinates, so the grid's x origin applies.
      double snapped = CellSegmentManager.SnapUp(location, vertical, grid);
      if (snapped <= range.Max)
      {
        return snapped;
      }
      snapped = CellSegmentManager.SnapDown(location, vertical, grid);
      return snapped >= range.Min ? snapped : location;
    }

    private sealed class PreferredLocationComparer : IComparer<object>
    {
      public int Compare(object x, object y)
      {
        Interval r1 = ((SegmentInfo)x).LocationRange;
        Interval r2 = ((SegmentInfo)y).LocationRange;
        int c = r1.Min.CompareTo(r2.Min);
        return c != 0 ? c : r1.Max.CompareTo(r2.Max);
      }
    }
  }
}
