using System;
using zaldaNia.Annotations;

namespace zaldaNia.Geometry
{
  /// <summary>
  /// Queries that every implementation of the geometry interfaces gets.
  /// </summary>
  public static class GeometryExtensions
  {
    /// <summary>
    /// Returns the center of the rectangle.
    /// </summary>
    public static PointD GetCenter([NotNull] this IRectangle rectangle)
    {
      return new PointD(rectangle.X + rectangle.Width * 0.5, rectangle.Y + rectangle.Height * 0.5);
    }

    /// <summary>
    /// Returns the upper left corner of the rectangle.
    /// </summary>
    public static PointD GetTopLeft([NotNull] this IRectangle rectangle)
    {
      return new PointD(rectangle.X, rectangle.Y);
    }

    /// <summary>
    /// Returns the current geometry of the rectangle as an immutable <see cref="RectD"/>.
    /// </summary>
    public static RectD ToRectD([NotNull] this IRectangle rectangle)
    {
      return new RectD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    /// <summary>
    /// Returns the current location of the point as an immutable <see cref="PointD"/>.
    /// </summary>
    public static PointD ToPointD([NotNull] this IPoint point)
    {
      return new PointD(point.X, point.Y);
    }

    /// <summary>
    /// Returns the smallest axis-parallel rectangle that holds the oriented rectangle.
    /// </summary>
    public static RectD GetBounds([NotNull] this IOrientedRectangle rectangle)
    {
      double ax = rectangle.AnchorX;
      double ay = rectangle.AnchorY;
      // the up vector runs along the height, the width runs to its right: (-upY, upX)
      double hx = rectangle.UpX * rectangle.Height;
      double hy = rectangle.UpY * rectangle.Height;
      double wx = -rectangle.UpY * rectangle.Width;
      double wy = rectangle.UpX * rectangle.Width;
      double minX = Math.Min(Math.Min(ax, ax + hx), Math.Min(ax + wx, ax + wx + hx));
      double maxX = Math.Max(Math.Max(ax, ax + hx), Math.Max(ax + wx, ax + wx + hx));
      double minY = Math.Min(Math.Min(ay, ay + hy), Math.Min(ay + wy, ay + wy + hy));
      double maxY = Math.Max(Math.Max(ay, ay + hy), Math.Max(ay + wy, ay + wy + hy));
      return new RectD(minX, minY, maxX - minX, maxY - minY);
    }
  }
}
