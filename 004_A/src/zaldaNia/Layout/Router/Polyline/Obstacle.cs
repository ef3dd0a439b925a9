using ygm = zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// A rectangular obstacle of the partition with optionally attached data.
  /// </summary>
  public class Obstacle
  {
    /// <summary>
    /// Bounds and data are fixed for the obstacle's lifetime.
    /// </summary>
    internal readonly ygm.YRectangle bounds;
    internal readonly object data;

    /// <summary>
    /// Crates a new obstacle with the given bounds.
    /// </summary>
    /// <param name="bounds">the bounds for this obstacle</param>
    /// <param name="data">
    /// some additional data to be used by implementors of
    /// <see cref="IDynamicDecomposition"/>
    /// </param>
    public Obstacle(ygm.YRectangle bounds, object data)
    {
      this.bounds = bounds;
      this.data = data;
    }

    /// <summary>
    /// Returns the bounds of this obstacle
    /// </summary>
    public virtual ygm.YRectangle Bounds => bounds;

    /// <summary>
    /// Returns the data object that was attached to this obstacle during creation.
    /// </summary>
    public virtual object Data => data;
  }
}
