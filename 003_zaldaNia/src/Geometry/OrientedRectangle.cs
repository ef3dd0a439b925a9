using zaldaNia.Annotations;

namespace zaldaNia.Geometry
{
  /// <summary>
  /// Creates rectangles that may be rotated (see <see cref="IOrientedRectangle"/>).
  /// </summary>
  public static class OrientedRectangle
  {
    /// <summary>
    /// Returns an immutable oriented rectangle with the given anchor, size and up vector.
    /// </summary>
    [NotNull]
    public static IOrientedRectangle CreateImmutable(double anchorX, double anchorY, double width, double height, double upX, double upY)
    {
      return new ImmutableOrientedRectangle(anchorX, anchorY, width, height, upX, upY);
    }

    private sealed class ImmutableOrientedRectangle : IOrientedRectangle
    {
      private readonly double anchorX;
      private readonly double anchorY;
      private readonly double width;
      private readonly double height;
      private readonly double upX;
      private readonly double upY;

      public ImmutableOrientedRectangle(double anchorX, double anchorY, double width, double height, double upX, double upY)
      {
        this.anchorX = anchorX;
        this.anchorY = anchorY;
        this.width = width;
        this.height = height;
        this.upX = upX;
        this.upY = upY;
      }

      public double AnchorX
      {
        get { return anchorX; }
      }

      public double AnchorY
      {
        get { return anchorY; }
      }

      public double Width
      {
        get { return width; }
      }

      public double Height
      {
        get { return height; }
      }

      public double UpX
      {
        get { return upX; }
      }

      public double UpY
      {
        get { return upY; }
      }
    }
  }
}
