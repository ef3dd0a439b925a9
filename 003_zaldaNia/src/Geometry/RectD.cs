using System;
using System.Globalization;

namespace zaldaNia.Geometry
{
  /// <summary>
  /// An immutable axis-parallel rectangle; (X, Y) is its upper left corner.
  /// </summary>
  /// <remarks>
  /// A rectangle with a negative width or height is empty, like <see cref="Empty"/>.
  /// </remarks>
  public struct RectD : IRectangle, IEquatable<RectD>
  {
    /// <summary>
    /// The empty rectangle: at the origin, with width and height -1.
    /// </summary>
    public static readonly RectD Empty = new RectD(0, 0, -1, -1);

    private readonly double x;
    private readonly double y;
    private readonly double width;
    private readonly double height;

    /// <summary>
    /// Creates a rectangle with the given upper left corner and size.
    /// </summary>
    public RectD(double x, double y, double width, double height)
    {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    /// <summary>
    /// Creates a rectangle with the given upper left corner and size.
    /// </summary>
    public RectD(PointD location, SizeD size) : this(location.X, location.Y, size.Width, size.Height)
    {
    }

    /// <inheritdoc/>
    public double X
    {
      get { return x; }
    }

    /// <inheritdoc/>
    public double Y
    {
      get { return y; }
    }

    /// <inheritdoc/>
    public double Width
    {
      get { return width; }
    }

    /// <inheritdoc/>
    public double Height
    {
      get { return height; }
    }

    /// <summary>
    /// Gets whether the width or the height is negative.
    /// </summary>
    public bool IsEmpty
    {
      get { return width < 0 || height < 0; }
    }

    /// <summary>
    /// Gets the upper left corner.
    /// </summary>
    public PointD TopLeft
    {
      get { return new PointD(x, y); }
    }

    /// <summary>
    /// Returns the center of the rectangle.
    /// </summary>
    public PointD GetCenter()
    {
      return new PointD(x + width * 0.5, y + height * 0.5);
    }

    /// <summary>
    /// Returns the smallest rectangle that holds this one and <paramref name="other"/>; an empty
    /// rectangle adds nothing.
    /// </summary>
    public RectD Add(RectD other)
    {
      if (other.IsEmpty)
      {
        return this;
      }
      if (IsEmpty)
      {
        return other;
      }
      double minX = Math.Min(x, other.x);
      double minY = Math.Min(y, other.y);
      double maxX = Math.Max(x + width, other.x + other.width);
      double maxY = Math.Max(y + height, other.y + other.height);
      return new RectD(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Returns whether <paramref name="point"/> lies inside or on the border of this rectangle.
    /// </summary>
    public bool Contains(PointD point)
    {
      return !IsEmpty && point.X >= x && point.Y >= y && point.X <= x + width && point.Y <= y + height;
    }

    /// <inheritdoc/>
    public bool Equals(RectD other)
    {
      return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      return obj is RectD && Equals((RectD) obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      unchecked
      {
        int hash = x.GetHashCode();
        hash = hash * 397 ^ y.GetHashCode();
        hash = hash * 397 ^ width.GetHashCode();
        return hash * 397 ^ height.GetHashCode();
      }
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "[{0}, {1}; {2} x {3}]", x, y, width, height);
    }
  }
}
