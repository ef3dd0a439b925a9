using System;
using System.Globalization;

namespace zaldaNia.Geometry
{
  /// <summary>
  /// Immutable distances to the four sides of a rectangle.
  /// </summary>
  public struct InsetsD : IEquatable<InsetsD>
  {
    private readonly double left;
    private readonly double top;
    private readonly double right;
    private readonly double bottom;

    /// <summary>
    /// Creates insets with the same amount on every side.
    /// </summary>
    public InsetsD(double inset) : this(inset, inset, inset, inset)
    {
    }

    /// <summary>
    /// Creates insets with the given amount per side.
    /// </summary>
    public InsetsD(double left, double top, double right, double bottom)
    {
      this.left = left;
      this.top = top;
      this.right = right;
      this.bottom = bottom;
    }

    /// <summary>Gets the left inset.</summary>
    public double Left
    {
      get { return left; }
    }

    /// <summary>Gets the top inset.</summary>
    public double Top
    {
      get { return top; }
    }

    /// <summary>Gets the right inset.</summary>
    public double Right
    {
      get { return right; }
    }

    /// <summary>Gets the bottom inset.</summary>
    public double Bottom
    {
      get { return bottom; }
    }

    /// <summary>Gets the sum of the left and the right inset.</summary>
    public double HorizontalInsets
    {
      get { return left + right; }
    }

    /// <summary>Gets the sum of the top and the bottom inset.</summary>
    public double VerticalInsets
    {
      get { return top + bottom; }
    }

    /// <summary>
    /// Returns these insets grown by <paramref name="other"/>, side by side.
    /// </summary>
    public InsetsD GetEnlarged(InsetsD other)
    {
      return new InsetsD(left + other.left, top + other.top, right + other.right, bottom + other.bottom);
    }

    /// <inheritdoc/>
    public bool Equals(InsetsD other)
    {
      return left.Equals(other.left) && top.Equals(other.top) && right.Equals(other.right) && bottom.Equals(other.bottom);
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      return obj is InsetsD && Equals((InsetsD) obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      unchecked
      {
        int hash = left.GetHashCode();
        hash = hash * 397 ^ top.GetHashCode();
        hash = hash * 397 ^ right.GetHashCode();
        return hash * 397 ^ bottom.GetHashCode();
      }
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "[{0}, {1}, {2}, {3}]", left, top, right, bottom);
    }
  }
}
