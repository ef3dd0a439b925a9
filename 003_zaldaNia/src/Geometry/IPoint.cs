namespace zaldaNia.Geometry
{
  /// <summary>
  /// A point in the plane, read only.
  /// </summary>
  public interface IPoint
  {
    /// <summary>Gets the x coordinate.</summary>
    double X { get; }

    /// <summary>Gets the y coordinate.</summary>
    double Y { get; }
  }

  /// <summary>
  /// A point whose coordinates can be changed.
  /// </summary>
  public interface IMutablePoint : IPoint
  {
    /// <summary>Gets or sets the x coordinate.</summary>
    new double X { get; set; }

    /// <summary>Gets or sets the y coordinate.</summary>
    new double Y { get; set; }
  }

  /// <summary>
  /// An extent, read only.
  /// </summary>
  public interface ISize
  {
    /// <summary>Gets the width.</summary>
    double Width { get; }

    /// <summary>Gets the height.</summary>
    double Height { get; }
  }

  /// <summary>
  /// An extent that can be changed.
  /// </summary>
  public interface IMutableSize : ISize
  {
    /// <summary>Gets or sets the width.</summary>
    new double Width { get; set; }

    /// <summary>Gets or sets the height.</summary>
    new double Height { get; set; }
  }

  /// <summary>
  /// An axis-parallel rectangle: <see cref="IPoint.X"/> and <see cref="IPoint.Y"/> give its upper
  /// left corner (y grows downwards), <see cref="ISize"/> its extent. A rectangle with a negative
  /// width or height is empty.
  /// </summary>
  public interface IRectangle : IPoint, ISize
  {
  }

  /// <summary>
  /// A rectangle whose location and size can be changed.
  /// </summary>
  public interface IMutableRectangle : IRectangle, IMutablePoint, IMutableSize
  {
    /// <summary>
    /// Sets location and size at once.
    /// </summary>
    void Reshape(double x, double y, double width, double height);
  }

  /// <summary>
  /// A rectangle that may be rotated.
  /// </summary>
  /// <remarks>
  /// The anchor is the corner that is the lower left one when the rectangle stands upright. The up
  /// vector (a unit vector) points from the anchor along the left side to the upper left corner;
  /// the width extends to the right of it, in direction (-UpY, UpX). Upright, the up vector is (0, -1).
  /// </remarks>
  public interface IOrientedRectangle : ISize
  {
    /// <summary>Gets the x coordinate of the anchor.</summary>
    double AnchorX { get; }

    /// <summary>Gets the y coordinate of the anchor.</summary>
    double AnchorY { get; }

    /// <summary>Gets the x component of the up vector.</summary>
    double UpX { get; }

    /// <summary>Gets the y component of the up vector.</summary>
    double UpY { get; }
  }
}
