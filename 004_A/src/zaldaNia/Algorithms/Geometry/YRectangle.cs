namespace zaldaNia.Algorithms.Geometry
{
	using zaldaNia.Utils.Annotations;

	/// <summary>
	/// A very simple rectangle class. 
	/// </summary>
	public class YRectangle : YDimension, IPlaneObject
	{
		internal readonly double OriginX;

		internal readonly double OriginY;

		private YPoint location;

		public YRectangle() : base(0d, 0d)
		{
			this.OriginY = 0d;
			this.OriginX = 0d;
		}

		/// <summary>
		/// The location point is kept as given, so Location returns this same instance rather than
		/// a new one.
		/// </summary>
		public YRectangle(YPoint location, YDimension size) : base(size.WidthValue, size.HeightValue)
		{
			this.OriginX = location.XValue;
			this.OriginY = location.YValue;
			this.location = location;
		}

		public YRectangle(double x, double y, double width, double height) : base(width, height)
		{
			this.OriginX = x;
			this.OriginY = y;
		}

		/// <summary>
		/// Calculates the manhattan distance of the two rectangles. This is 0 if the rectangles intersect!
		/// </summary>
		/// <returns> the manhatten distance of the two rectangles </returns>
		public virtual double GetManhattanDistance(YRectangle other)
		{
			// The gaps are never negative, so the sum is 0 when the rectangles touch or overlap on
			// both axes.
			YVector yvector = YRectangle.ComputeDistanceVector(this, other);
			return yvector.X + yvector.Y;
		}

		/// <summary>
		/// Calculates the horizontal and vertical gaps between the two rectangles. The sum of the two
		/// coordinates of this vector is the manhattan distance of the two rectangles. If the rectangles intersect in any way 
		/// the returned vector has zero length
		/// </summary>
		private static YVector ComputeDistanceVector(YRectangle first, YRectangle second)
		{
			YPoint firstMin = new YPoint(first.X, first.Y);
			YPoint firstMax = new YPoint(first.X + first.Width, first.Y + first.Height);
			YPoint secondMin = new YPoint(second.X, second.Y);
			YPoint secondMax = new YPoint(second.X + second.Width, second.Y + second.Height);
			double dx = 0d;
			// Only one branch can apply per axis; overlapping or touching spans leave the gap at
			// 0. For x spans 0..10 and 15..20 the gap is 5.
			if (firstMax.X < secondMin.X)
			{
				dx += System.Math.Abs(secondMin.X - firstMax.X);
			}
			else if (firstMin.X > secondMax.X)
			{
				dx += System.Math.Abs(secondMax.X - firstMin.X);
			}
			double dy = 0d;
			if (firstMax.Y < secondMin.Y)
			{
				dy += System.Math.Abs(secondMin.Y - firstMax.Y);
			}
			else if (firstMin.Y > secondMax.Y)
			{
				dy += System.Math.Abs(secondMax.Y - firstMin.Y);
			}
			return new YVector(dx, dy);
		}

		/// <summary>
		/// Calculates the euclidean distance of the two rectangles. This is 0 if the rectangles intersect!
		/// </summary>
		/// <returns> the euclidean distance of the two rectangles </returns>
		public virtual double GetEuclideanDistance(YRectangle other)
		{
			// Intersects is strict, so rectangles that only share an edge fall through and still
			// yield a zero-length vector.
			if (!YRectangle.Intersects(this, other))
			{
				YVector yvector = YRectangle.ComputeDistanceVector(this, other);
				return yvector.Length();
			}
			return 0d;
		}

		/// <summary>
		/// Returns the x coordinate of the upper-left corner of the bounding box of this rectangle.
		/// </summary>
		public double X
		{
			get
			{
				return this.OriginX;
			}
		}

		/// <summary>
		/// Returns the y coordinate of the upper-left corner of the bounding box of this rectangle.
		/// </summary>
		public double Y
		{
			get
			{
				return this.OriginY;
			}
		}

		/// <summary>
		/// Convenience method returning a new YPoint at this rectangle's <see cref="P:zaldaNia.Algorithms.Geometry.YRectangle.X" /> and <see cref="P:zaldaNia.Algorithms.Geometry.YRectangle.Y" />.
		/// </summary>
		/// <returns> this rectangle's location </returns>
		public YPoint Location
		{
			get
			{
				// Built lazily for the x/y/width/height constructors and cached afterwards, so
				// repeated calls return the same instance.
				if (this.location == null)
				{
					this.location = new YPoint(this.OriginX, this.OriginY);
				}
				return this.location;
			}
		}

		/// <summary>
		/// A rectangle is its own bounding box; no copy is made.
		/// </summary>
		public virtual YRectangle BoundingBox
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Computes whether this rectangle contains the specified coordinate.
		/// </summary>
		/// <param name="x"> the x coordinate </param>
		/// <param name="y"> the y coordinate </param>
		/// <returns> true if this rectangle contains the coordinate; false otherwise </returns>
		public virtual bool Contains(double x, double y)
		{
			return YRectangle.Contains(this.OriginX, this.OriginY, base.WidthValue, base.HeightValue, x, y, false);
		}

		/// <summary>
		/// Computes whether the specified point lies within the specified rectangle. </summary>
		/// <param name="rectX">      the x coordinate of the rectangle's upper-left corner </param>
		/// <param name="rectY">      the y coordinate of the rectangle's upper-left corner </param>
		/// <param name="rectWidth">  the width of the rectangle </param>
		/// <param name="rectHeight"> the height of the rectangle </param>
		/// <param name="pointX">     the x coordinate of the point </param>
		/// <param name="pointY">     the y coordinate of the point </param>
		/// <param name="closed">     whether the right and bottom borders count as inside </param>
		/// <returns> true if the point is within the rectangle;
		/// false otherwise. </returns>
		public static bool Contains(double rectX, double rectY, double rectWidth, double rectHeight, double pointX, double pointY, bool closed = false)
		{
			// Differences are compared against the size instead of computing the far edge, so the
			// open form excludes the right and bottom borders. With x 0 and width 10, point 10 is
			// inside only when closed.
			if (closed)
			{
				return (pointX >= rectX) && (pointX - rectX <= rectWidth) && pointY >= rectY && (pointY - rectY <= rectHeight);
			}
			return (pointX >= rectX) && (pointX - rectX < rectWidth) && pointY >= rectY && (pointY - rectY < rectHeight);
		}

		/// <summary>
		/// Tests whether the specified point is inside the boundary of this <code>YRectangle</code>.
		/// </summary>
		/// <param name="point"> the specified <see cref="YPoint"/> to be tested </param>
		/// <returns> <code>true</code> if the point lies within the bounds of this
		/// <code>YRectangle</code>, <code>false</code> otherwise. </returns>
		public virtual bool Contains([NotNull] YPoint point)
		{
			return this.Contains(point.XValue, point.YValue);
		}

		/// <summary>
		/// Tests whether the specified rectangle is inside the boundary of this
		/// <code>YRectangle</code>.
		/// </summary>
		/// <param name="rectangle"> the specified <see cref="YRectangle"/> to be tested </param>
		/// <returns> <code>true</code> if the rectangle is inside the <code>YRectangle</code>;
		/// <code>false</code> otherwise. </returns>
		public virtual bool Contains([NotNull] YRectangle rectangle)
		{
			return this.Contains(rectangle.OriginX, rectangle.OriginY, rectangle.WidthValue, rectangle.HeightValue);
		}

		/// <summary>
		/// Tests whether the specified rectangle-like region is inside the boundary of this
		/// <code>YRectangle</code>, i.e. whether both its upper-left and its lower-right corner
		/// are contained in this rectangle.
		/// <para>
		/// Note that the various subclasses may need to override
		/// this method in order to provide their own notion of
		/// whether or not a particular point or rectangle
		/// is considered to be inside of the <code>YRectangle</code>.
		/// </para>
		/// </summary>
		/// <param name="x"> the specified X coordinate </param>
		/// <param name="y"> the specified Y coordinate </param>
		/// <param name="width"> the width of the specified rectangle dimension </param>
		/// <param name="height"> the height of the specified rectangle dimension </param>
		/// <returns> <code>true</code> if the specified rectangle region is inside this
		/// <code>YRectangle</code>; <code>false</code> otherwise. </returns>
		public virtual bool Contains(double x, double y, double width, double height)
		{
			// This uses the open point test, so a rectangle whose lower-right corner lies on this
			// rectangle's right or bottom border is not contained, and neither is an identical
			// rectangle.
			return this.Contains(x, y) && this.Contains(x + width, y + height);
		}

		/// <summary>
		/// Determines whether the two specified <code>YRectangle</code>s intersect.
		/// </summary>
		/// <param name="first"> The first <code>YRectangle</code>. </param>
		/// <param name="second"> The second <code>YRectangle</code>. </param>
		/// <returns>    <code>true</code> if the two <code>YRectangle</code>s
		/// intersect; <code>false</code> otherwise. </returns>
		public static bool Intersects(YRectangle first, YRectangle second)
		{
			// Strict comparisons: rectangles that only touch along an edge or corner do not
			// intersect, and a zero-sized rectangle never intersects anything.
			return (first.OriginX + first.WidthValue > second.OriginX) && (first.OriginY + first.HeightValue > second.OriginY) && (first.OriginX < second.OriginX + second.WidthValue) && (first.OriginY < second.OriginY + second.HeightValue);
		}

		public override string ToString()
		{
			return "[" + this.OriginX.ToString() + "," + this.OriginY.ToString() + "," + base.WidthValue.ToString() + "," + base.HeightValue.ToString() + "]";
		}

		public override int GetHashCode()
		{
			// Mixes the raw bits of both origin coordinates and folds the 64-bit value into 32
			// bits, matching Equals, which compares origin and size.
			long bits = LangSupport.DoubleToLongBits(this.OriginX) >> 1 ^ LangSupport.DoubleToLongBits(this.OriginY);
			return base.GetHashCode() << 1 ^ (int)(bits ^ bits >> 32);
		}

		public override bool Equals(object other)
		{
			if ((object)this == other)
			{
				return true;
			}
			YRectangle rectangle = other as YRectangle;
			return rectangle != null && this.OriginX == rectangle.OriginX && this.OriginY == rectangle.OriginY && base.WidthValue == rectangle.WidthValue && base.HeightValue == rectangle.HeightValue;
		}

		public override int CompareTo(object target)
		{
			// Throws if the target is not a YRectangle. Orders by x, then y, then by the size
			// comparison of the base type.
			YRectangle rectangle = (YRectangle)target;
			if (this.OriginX < rectangle.OriginX)
			{
				return -1;
			}
			if (this.OriginX > rectangle.OriginX)
			{
				return 1;
			}
			if (this.OriginY < rectangle.OriginY)
			{
				return -1;
			}
			if (this.OriginY > rectangle.OriginY)
			{
				return 1;
			}
			return base.CompareTo(target);
		}
	}
}
