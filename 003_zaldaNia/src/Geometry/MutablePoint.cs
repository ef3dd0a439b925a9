namespace zaldaNia.Geometry
{
  /// <summary>
  /// A point whose coordinates can be changed, e.g. the location of a bend.
  /// </summary>
  public class MutablePoint : IMutablePoint
  {
    /// <summary>
    /// Creates a point at the origin.
    /// </summary>
    public MutablePoint()
    {
    }

    /// <summary>
    /// Creates a point at the given coordinates.
    /// </summary>
    public MutablePoint(double x, double y)
    {
      X = x;
      Y = y;
    }

    /// <inheritdoc/>
    public double X { get; set; }

    /// <inheritdoc/>
    public double Y { get; set; }

    /// <summary>
    /// Moves this point to the given coordinates.
    /// </summary>
    public void Relocate(double x, double y)
    {
      X = x;
      Y = y;
    }

    /// <summary>
    /// Returns the current location as an immutable point.
    /// </summary>
    public PointD ToPointD()
    {
      return new PointD(X, Y);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return ToPointD().ToString();
    }
  }
}
