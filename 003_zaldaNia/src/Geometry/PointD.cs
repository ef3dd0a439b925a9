using System;
using zaldaNia.Annotations;

namespace zaldaNia.Geometry
{
  /// <summary>
  /// An immutable point, or a vector, in the plane.
  /// </summary>
  public struct PointD : IPoint, IEquatable<PointD>
  {
    /// <summary>
    /// The point (0, 0).
    /// </summary>
    public static readonly PointD Origin = new PointD(0, 0);

    private readonly double x;
    private readonly double y;

    /// <summary>
    /// Creates a point with the given coordinates.
    /// </summary>
    public PointD(double x, double y)
    {
      this.x = x;
      this.y = y;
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

    /// <summary>
    /// Gets the squared length of this point seen as a vector from the origin.
    /// </summary>
    public double SquaredVectorLength
    {
      get { return x * x + y * y; }
    }

    /// <summary>
    /// Gets the length of this point seen as a vector from the origin.
    /// </summary>
    public double VectorLength
    {
      get { return Math.Sqrt(SquaredVectorLength); }
    }

    /// <summary>
    /// Returns the euclidean distance between this point and <paramref name="other"/>.
    /// </summary>
    public double DistanceTo(PointD other)
    {
      return (other - this).VectorLength;
    }

    /// <summary>
    /// Returns a new mutable point at this location.
    /// </summary>
    [NotNull]
    public MutablePoint ToMutablePoint()
    {
      return new MutablePoint(x, y);
    }

    /// <summary>Adds two vectors.</summary>
    public static PointD operator +(PointD p1, PointD p2)
    {
      return new PointD(p1.x + p2.x, p1.y + p2.y);
    }

    /// <summary>Subtracts the vector <paramref name="p2"/> from <paramref name="p1"/>.</summary>
    public static PointD operator -(PointD p1, PointD p2)
    {
      return new PointD(p1.x - p2.x, p1.y - p2.y);
    }

    /// <summary>Scales a vector.</summary>
    public static PointD operator *(PointD p, double factor)
    {
      return new PointD(p.x * factor, p.y * factor);
    }

    /// <summary>Compares the coordinates exactly.</summary>
    public static bool operator ==(PointD p1, PointD p2)
    {
      return p1.x == p2.x && p1.y == p2.y;
    }

    /// <summary>Compares the coordinates exactly.</summary>
    public static bool operator !=(PointD p1, PointD p2)
    {
      return !(p1 == p2);
    }

    /// <inheritdoc/>
    public bool Equals(PointD other)
    {
      return x.Equals(other.x) && y.Equals(other.y);
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      return obj is PointD && Equals((PointD) obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      return x.GetHashCode() * 397 ^ y.GetHashCode();
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1})", x, y);
    }
  }
}
