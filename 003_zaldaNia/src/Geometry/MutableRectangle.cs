using System;

namespace zaldaNia.Geometry
{
  /// <summary>
  /// A rectangle whose location and size can be changed, e.g. the layout of a node.
  /// </summary>
  /// <remarks>
  /// A rectangle with a negative width or height is empty; <see cref="MutableRectangle()"/> starts
  /// empty, so that <see cref="Add(IRectangle)"/> and its overloads can collect a bounding box.
  /// </remarks>
  public class MutableRectangle : IMutableRectangle
  {
    /// <summary>
    /// Creates an empty rectangle: at the origin, with width and height -1.
    /// </summary>
    public MutableRectangle() : this(0, 0, -1, -1)
    {
    }

    /// <summary>
    /// Creates a rectangle with the given upper left corner and size.
    /// </summary>
    public MutableRectangle(double x, double y, double width, double height)
    {
      Reshape(x, y, width, height);
    }

    /// <summary>
    /// Creates a rectangle with the location and size of <paramref name="rectangle"/>.
    /// </summary>
    public MutableRectangle(RectD rectangle) : this(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height)
    {
    }

    /// <inheritdoc/>
    public double X { get; set; }

    /// <inheritdoc/>
    public double Y { get; set; }

    /// <inheritdoc/>
    public double Width { get; set; }

    /// <inheritdoc/>
    public double Height { get; set; }

    /// <summary>
    /// Gets whether the width or the height is negative.
    /// </summary>
    public bool IsEmpty
    {
      get { return Width < 0 || Height < 0; }
    }

    /// <inheritdoc/>
    public void Reshape(double x, double y, double width, double height)
    {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }

    /// <summary>
    /// Takes the location and size of <paramref name="rectangle"/>.
    /// </summary>
    public void Reshape(IRectangle rectangle)
    {
      Reshape(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    /// <summary>
    /// Grows this rectangle to hold <paramref name="rectangle"/> as well; an empty rectangle adds
    /// nothing, and an empty one here takes the added one.
    /// </summary>
    public void Add(IRectangle rectangle)
    {
      if (rectangle.Width < 0 || rectangle.Height < 0)
      {
        return;
      }
      if (IsEmpty)
      {
        Reshape(rectangle);
        return;
      }
      Union(rectangle.X, rectangle.Y, rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height);
    }

    /// <summary>
    /// Grows this rectangle to hold <paramref name="point"/>; an empty one becomes the point with
    /// size 0.
    /// </summary>
    public void Add(IPoint point)
    {
      Add(new PointD(point.X, point.Y));
    }

    /// <summary>
    /// Grows this rectangle to hold <paramref name="point"/>; an empty one becomes the point with
    /// size 0.
    /// </summary>
    public void Add(PointD point)
    {
      if (IsEmpty)
      {
        Reshape(point.X, point.Y, 0, 0);
        return;
      }
      Union(point.X, point.Y, point.X, point.Y);
    }

    /// <summary>
    /// Returns the current geometry as an immutable rectangle.
    /// </summary>
    public RectD ToRectD()
    {
      return new RectD(X, Y, Width, Height);
    }

    private void Union(double minX, double minY, double maxX, double maxY)
    {
      double x1 = Math.Min(X, minX);
      double y1 = Math.Min(Y, minY);
      double x2 = Math.Max(X + Width, maxX);
      double y2 = Math.Max(Y + Height, maxY);
      Reshape(x1, y1, x2 - x1, y2 - y1);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return ToRectD().ToString();
    }
  }
}
