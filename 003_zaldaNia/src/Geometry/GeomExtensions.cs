using zaldaNia.Annotations;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Geometry
{
    /// <summary>
    /// Convenience class that provides conversions between Algorithms Classes and diagram Geometry classes:
    /// <list type="">
    ///  <item>
    ///   <term>zaldaNia.Algorithms.Geometry.Rectangle2D ToRectD();</term>
    ///   <description>Converts a Rectangle2D to a RectD</description>
    ///  </item>
    ///  <item>
    ///   <term>zaldaNia.Algorithms.Geometry.YRectangle ToRectD();</term>
    ///   <description>Converts a YRectangle to a RectD</description>
    ///  </item>
    ///  <item>
    ///   <term>zaldaNia.Algorithms.Geometry.Insets ToInsetsD();</term>
    ///   <description>Converts a Insets to a InsetsD</description>
    ///  </item>
    ///  <item>
    ///   <term>zaldaNia.Algorithms.Geometry.YDimension ToSizeD();</term>
    ///   <description>Converts a YDimension to a SizeD</description>
    ///  </item>
    ///  <item>
    ///   <term>zaldaNia.Algorithms.Geometry.Point2D ToPointD();</term>
    ///   <description>Converts a Point2D to a PointD</description>
    ///  </item>
    ///  <item>
    ///   <term>zaldaNia.Algorithms.Geometry.YVector ToPointD();</term>
    ///   <description>Converts a YVector to a PointD</description>
    ///  </item>
    ///  <item>
    ///   <term>RectD ToRectangle2D();</term>
    ///   <description>Converts RectD to a Rectangle2D</description>
    ///  </item>
    ///  <item>
    ///   <term>RectD ToYRectangle;</term>
    ///   <description>Converts RectD to a YRectangle</description>
    ///  </item>
    ///  <item>
    ///   <term>SizeD ToYDimension;</term>
    ///   <description>Converts a SizeD to a YDimension</description>
    ///  </item>
    ///  <item>
    ///   <term>InsetsD ToInsets;</term>
    ///   <description>Converts a InsetsD to a Insets</description>
    ///  </item>
    ///  <item>
    ///   <term>PointD ToYPoint;</term>
    ///   <description>Converts a PointD to a YPoint</description>
    ///  </item>
    ///  <item>
    ///   <term>PointD ToPoint2D;</term>
    ///   <description>Converts a PointD to a Point2D</description>
    ///  </item>
    /// </list>
    /// </summary>
    public static class GeomExtensions
    {
        /// <summary>
        /// Converts an arbitrary Rectangle2D to diagrams native <see cref="RectD"/> structure.
        /// </summary>
        /// <param name="rect">
        /// The rectangle that should be converted.
        /// </param>
        /// <returns>
        /// A <see cref="RectD"/> structure representing the same area.
        /// </returns>
        public static RectD ToRectD([NotNull] this Rectangle2D rect)
        {
            // The fields map one to one: X and Y are the upper left corner, followed by width and
            // height.
            return new RectD(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Converts an arbitrary YRectangle to diagrams native <see cref="RectD"/> structure.
        /// </summary>
        /// <param name="rect">
        /// The rectangle that should be converted.
        /// </param>
        /// <returns>
        /// A <see cref="RectD"/> structure representing the same area.
        /// </returns>
        public static RectD ToRectD([NotNull] this YRectangle rect)
        {
            return new RectD(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Converts an arbitrary <see cref="Insets"/> instance to diagrams native <see cref="InsetsD"/> structure.
        /// </summary>
        /// <param name="insets">
        /// The instance that should be converted.
        /// </param>
        /// <returns>
        /// A <see cref="InsetsD"/> structure representing the same amounts.
        /// </returns>
        public static InsetsD ToInsetsD([NotNull] this Insets insets)
        {
            // Insets fields are read in the order left, top, right, bottom, which matches the
            // InsetsD constructor parameters.
            return new InsetsD(insets.left, insets.top, insets.right, insets.bottom);
        }

		/// <summary>
		/// Converts a <see cref="YDimension"/> instance to diagrams native <see cref="SizeD"/> structure.
		/// </summary>
		/// <param name="dimension">
		/// The instance that should be converted.
		/// </param>
		/// <returns>
		/// A <see cref="SizeD"/> structure representing the same size.
		/// </returns>
        public static SizeD ToSizeD([NotNull] this YDimension dimension)
        {
            // Only the width and height are carried over; a dimension has no position.
            return new SizeD(dimension.Width, dimension.Height);
        }

        
        /// <summary>
        /// Converts an arbitrary <see cref="Point2D"/> instance to diagrams native <see cref="PointD"/> structure.
        /// </summary>
        /// <param name="point">
        /// The instance that should be converted.
        /// </param>
        /// <returns>
        /// A <see cref="PointD"/> structure representing the same point.
        /// </returns>
        public static PointD ToPointD([NotNull] this Point2D point)
        {
            return new PointD(point.X, point.Y);
        }

        /// <summary>
        /// Converts an arbitrary <see cref="YPoint"/> instance to diagrams native <see cref="PointD"/> structure.
        /// </summary>
        /// <param name="point">
        /// The instance that should be converted.
        /// </param>
        /// <returns>
        /// A <see cref="PointD"/> structure representing the same point.
        /// </returns>
        public static PointD ToPointD([NotNull] this YPoint point)
        {
            return new PointD(point.X, point.Y);
        }

        /// <summary>
        /// Converts an arbitrary <see cref="YVector"/> instance to diagrams native <see cref="PointD"/> structure.
        /// </summary>
        /// <param name="point">
        /// The instance that should be converted.
        /// </param>
        /// <returns>
        /// A <see cref="PointD"/> structure representing the same point.
        /// </returns>
        public static PointD ToPointD([NotNull] this YVector point)
        {
            // A vector's X and Y components become the coordinates of a point. Direction and
            // length are not normalized.
            return new PointD(point.X, point.Y);
        }

        
		/// <summary>
		/// Converts a <see cref="RectD"/> structure to a <see cref="Rectangle2D"/>.
		/// </summary>
		/// <param name="rectangle">
		/// The instance that should be converted.
		/// </param>
		/// <returns>
		/// A <see cref="Rectangle2D"/> representing the same rectangle.
		/// </returns>
		[NotNull]
        public static Rectangle2D ToRectangle2D(this RectD rectangle)
        {
            // RectD is a value type, so the conversion allocates a new engine rectangle on every
            // call.
            return new Rectangle2D(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
        
        /// <summary>
        /// Converts an arbitrary <see cref="IOrientedRectangle"/> instance to a <see cref="YOrientedRectangle"/>.
        /// </summary>
        /// <param name="rect">
        /// The instance that should be converted.
        /// </param>
        /// <returns>
        /// A <see cref="YOrientedRectangle"/> representing the same rectangle.
        /// </returns>
        [NotNull]
        public static YOrientedRectangle ToOrientedRectangle([NotNull] this IOrientedRectangle rect)
        {
            // The anchor, the size and the up vector are copied, so the orientation survives the
            // conversion. An up vector of (0, -1) keeps the rectangle axis-aligned.
            return new YOrientedRectangle(rect.AnchorX, rect.AnchorY, rect.Width, rect.Height, rect.UpX, rect.UpY);
        }

		/// <summary>
		/// Converts an arbitrary <see cref="YOrientedRectangle"/> instance to a an immutable instance of
		/// the <see cref="IOrientedRectangle"/> interface.
		/// </summary>
		/// <param name="rect">
		/// The instance that should be converted.
		/// </param>
		/// <returns>
		/// An implementation of <see cref="IOrientedRectangle"/> representing the same rectangle.
		/// </returns>
		[NotNull]
		public static IOrientedRectangle ToImmutableOrientedRectangle([NotNull] this YOrientedRectangle rect)
		{
			// This produces an immutable instance, so later changes to the source rectangle do not
			// show through.
			return OrientedRectangle.CreateImmutable(rect.AnchorX, rect.AnchorY, rect.Width, rect.Height, rect.UpX, rect.UpY);
		}

		/// <summary>
		/// Converts a <see cref="RectD"/> structure to a <see cref="YRectangle"/>.
		/// </summary>
		/// <param name="rectangle">
		/// The instance that should be converted.
		/// </param>
		/// <returns>
		/// A <see cref="YRectangle"/> representing the same rectangle.
		/// </returns>
		[NotNull]
        public static YRectangle ToYRectangle(this RectD rectangle)
        {
            return new YRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

		/// <summary>
		/// Converts a <see cref="SizeD"/> structure to a <see cref="YDimension"/>.
		/// </summary>
		/// <param name="size">
		/// The instance that should be converted.
		/// </param>
		/// <returns>
		/// A <see cref="YDimension"/> representing the same extent.
		/// </returns>
		[NotNull]
        public static YDimension ToYDimension(this SizeD size)
        {
            // A new dimension is created on every call; width and height keep their values
            // unchanged.
            return new YDimension(size.Width, size.Height);
        }

		/// <summary>
		/// Converts a <see cref="InsetsD"/> structure to a <see cref="Insets"/>.
		/// </summary>
		/// <param name="insets">
		/// The instance to initialize from.
		/// </param>
		/// <returns>
		/// An <see cref="Insets"/> instance representing the same amount per side.
		/// </returns>
		[NotNull]
		public static Insets ToInsets(this InsetsD insets)
		{
			// The Insets constructor takes top, left, bottom, right in that order. This differs
			// from InsetsD, so swapping the arguments would exchange the sides.
			return new Insets(insets.Top, insets.Left, insets.Bottom, insets.Right);
		}

		/// <summary>
		/// Converts a <see cref="PointD"/> structure to a <see cref="YPoint"/>.
		/// </summary>
		/// <param name="point">
		/// The instance to initialize from.
		/// </param>
		/// <returns>
		/// A <see cref="YPoint"/> instance representing the same point.
		/// </returns>
		[NotNull]
        public static YPoint ToYPoint(this PointD point)
        {
            return new YPoint(point.X, point.Y);
        }

		/// <summary>
		/// Converts a <see cref="PointD"/> structure to a <see cref="Point2D"/>.
		/// </summary>
		/// <param name="point">
		/// The instance to initialize from.
		/// </param>
		/// <returns>
		/// A <see cref="Point2D"/> instance representing the same point.
		/// </returns>
		[NotNull]
		public static Point2D ToPoint2D(this PointD point)
        {
            return new Point2D(point.X, point.Y);
        }

		/// <summary>
		/// Converts a <see cref="PointD"/> structure to a <see cref="YVector"/>.
		/// </summary>
		/// <param name="point">
		/// The instance to initialize from.
		/// </param>
		/// <returns>
		/// A <see cref="YVector"/> instance representing the same point.
		/// </returns>
		[NotNull]
		public static YVector ToYVector(this PointD point)
        {
            // The point's coordinates become the vector's components, so a point at (3, 4) yields
            // a vector of length 5.
            return new YVector(point.X, point.Y);
        }
    }
}
