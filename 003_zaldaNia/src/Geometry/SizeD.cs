using System;
using System.Globalization;

namespace zaldaNia.Geometry
{
  /// <summary>
  /// An immutable extent.
  /// </summary>
  public struct SizeD : ISize, IEquatable<SizeD>
  {
    private readonly double width;
    private readonly double height;

    /// <summary>
    /// Creates a size with the given width and height.
    /// </summary>
    public SizeD(double width, double height)
    {
      this.width = width;
      this.height = height;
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

    /// <inheritdoc/>
    public bool Equals(SizeD other)
    {
      return width.Equals(other.width) && height.Equals(other.height);
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      return obj is SizeD && Equals((SizeD) obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      return width.GetHashCode() * 397 ^ height.GetHashCode();
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "[{0} x {1}]", width, height);
    }
  }
}
