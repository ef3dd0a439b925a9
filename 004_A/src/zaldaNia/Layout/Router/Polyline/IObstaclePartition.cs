using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Interface for a <see cref="IPartition" /> that discerns different <see cref="Obstacle" />s.
  /// </summary>
  public interface IObstaclePartition : IPartition
  {
    /// <summary>
    /// Initializes an obstacle partition with the given obstacles attached to nodes in a given rectangle.
    /// </summary>
    /// <param name="obstacles">List containing one <see cref="Obstacle" /> for each node.</param>
    /// <param name="bounds">The area to grid (node bounds plus decomposition insets).</param>
    void Init(IList<object> obstacles, YRectangle bounds);

    /// <summary>
    /// Returns all obstacles that overlap the given region.
    /// </summary>
    /// <param name="cell">The region to retrieve the obstacles for.</param>
    /// <returns>A list where each entry is an <see cref="Obstacle" />.</returns>
    IList<object> GetObstacles(PartitionCell cell);

    /// <summary>
    /// Returns all partition cells that overlap the given obstacle.
    /// </summary>
    IList<object> GetCells(Obstacle obstacle);

    /// <summary>
    /// Clears all additional data like obstacle to cell mappings.
    /// </summary>
    void Clear();
  }
}
