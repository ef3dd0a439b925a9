using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>Interface for a partition of the plane.</summary>
  public interface IPartition
  {
    /// <summary>
    /// Returns the neighbors of a region within this partition.
    /// </summary>
    IList<object> GetNeighbors(PartitionCell cell);

    /// <summary>Returns the cells that overlap the given rectangle.</summary>
    IList<object> GetCells(YRectangle rect);

    /// <summary>Gets the bounds of this partition.</summary>
    YRectangle Bounds { get; }
  }
}
