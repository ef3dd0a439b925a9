using System;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// A rectangle that may be rotated in the plane, e.g. the box of a label.
	/// </summary>
	/// <remarks>
	/// The rectangle is given by its anchor, its size and its up vector. The anchor is the lower
	/// left corner of the rectangle as it reads; the up vector, of length 1, points from there to
	/// the upper left corner, and the width runs at right angles to it, from (0,-1) towards (1,0).
	/// With the default up vector (0,-1) the rectangle is axis-parallel: anchor (x,y+h) and size
	/// (w,h) give the rectangle at (x,y). Coordinates are screen coordinates (y grows downwards).
	/// </remarks>
	public class YOrientedRectangle : IPlaneObject
	{
		private double anchorX;

		private double anchorY;

		private double width;

		private double height;

		private double upX;

		private double upY;

		/// <summary>Creates an empty axis-parallel rectangle at the origin.</summary>
		public YOrientedRectangle() : this(0d, 0d, 0d, 0d, 0d, -1d)
		{
		}

		/// <summary>Creates a copy of the given rectangle.</summary>
		public YOrientedRectangle(YOrientedRectangle rectangle) : this(rectangle.anchorX, rectangle.anchorY, rectangle.width, rectangle.height, rectangle.upX, rectangle.upY)
		{
		}

		/// <summary>Creates the axis-parallel rectangle that covers the given rectangle.</summary>
		public YOrientedRectangle(YRectangle rectangle) : this(rectangle.X, rectangle.Y + rectangle.Height, rectangle.Width, rectangle.Height, 0d, -1d)
		{
		}

		/// <summary>Creates an axis-parallel rectangle with the given anchor (lower left corner) and size.</summary>
		public YOrientedRectangle(YPoint anchor, YDimension size) : this(anchor.X, anchor.Y, size.Width, size.Height, 0d, -1d)
		{
		}

		/// <summary>Creates a rectangle with the given anchor, size and up vector.</summary>
		public YOrientedRectangle(YPoint anchor, YDimension size, YVector up) : this(anchor.X, anchor.Y, size.Width, size.Height, up.X, up.Y)
		{
		}

		/// <summary>Creates an axis-parallel rectangle with the given anchor (lower left corner) and size.</summary>
		public YOrientedRectangle(double anchorX, double anchorY, double width, double height) : this(anchorX, anchorY, width, height, 0d, -1d)
		{
		}

		/// <summary>Creates a rectangle with the given anchor, size and up vector; the up vector is scaled to length 1.</summary>
		public YOrientedRectangle(double anchorX, double anchorY, double width, double height, double upX, double upY)
		{
			this.anchorX = anchorX;
			this.anchorY = anchorY;
			this.width = width;
			this.height = height;
			this.SetUpVector(upX, upY);
		}

		/// <summary>The width: the extent at right angles to the up vector.</summary>
		public double Width
		{
			get { return this.width; }
		}

		/// <summary>The height: the extent along the up vector.</summary>
		public double Height
		{
			get { return this.height; }
		}

		/// <summary>The size of this rectangle.</summary>
		public YDimension Size
		{
			get { return new YDimension(this.width, this.height); }
		}

		/// <summary>The x coordinate of the anchor.</summary>
		public double AnchorX
		{
			get { return this.anchorX; }
		}

		/// <summary>The y coordinate of the anchor.</summary>
		public double AnchorY
		{
			get { return this.anchorY; }
		}

		/// <summary>The anchor: the lower left corner of the rectangle as it reads.</summary>
		public YPoint Anchor
		{
			get { return new YPoint(this.anchorX, this.anchorY); }
			set { this.SetAnchor(value.X, value.Y); }
		}

		/// <summary>The x component of the up vector.</summary>
		public double UpX
		{
			get { return this.upX; }
		}

		/// <summary>The y component of the up vector.</summary>
		public double UpY
		{
			get { return this.upY; }
		}

		/// <summary>
		/// The rotation in radians, in [0, 2π), counter-clockwise as seen on the screen: 0 for the
		/// up vector (0,-1), π/2 for (-1,0). Setting it sets the up vector; anchor and size stay.
		/// </summary>
		public double Angle
		{
			get
			{
				double angle = Math.Atan2(-this.upX, -this.upY);
				// Atan2 gives -0 for the default up vector; 0 is returned instead.
				return angle < 0d ? angle + 2d * Math.PI : (angle == 0d ? 0d : angle);
			}
			set
			{
				this.SetUpVector(-Math.Sin(value), -Math.Cos(value));
			}
		}

		/// <summary>The center of this rectangle; setting it moves the rectangle.</summary>
		public YPoint Center
		{
			get { return new YPoint(this.CenterX, this.CenterY); }
			set { this.SetCenter(value.X, value.Y); }
		}

		/// <summary>The x coordinate of the center.</summary>
		public double CenterX
		{
			get { return this.anchorX + this.upX * this.height * 0.5d - this.upY * this.width * 0.5d; }
		}

		/// <summary>The y coordinate of the center.</summary>
		public double CenterY
		{
			get { return this.anchorY + this.upY * this.height * 0.5d + this.upX * this.width * 0.5d; }
		}

		/// <summary>The smallest axis-parallel rectangle that contains this rectangle.</summary>
		public virtual YRectangle BoundingBox
		{
			get
			{
				double[] corners = YOrientedRectangle.CalcPointsInDouble(this);
				double minX = corners[0];
				double maxX = corners[0];
				double minY = corners[1];
				double maxY = corners[1];
				for (int i = 2; i < 8; i += 2)
				{
					minX = Math.Min(minX, corners[i]);
					maxX = Math.Max(maxX, corners[i]);
					minY = Math.Min(minY, corners[i + 1]);
					maxY = Math.Max(maxY, corners[i + 1]);
				}
				return new YRectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}

		/// <summary>Sets the up vector; it is scaled to length 1. A zero vector is ignored.</summary>
		public virtual void SetUpVector(double upX, double upY)
		{
			double length = Math.Sqrt(upX * upX + upY * upY);
			if (length > 0d)
			{
				this.upX = upX / length;
				this.upY = upY / length;
			}
			else if (this.upX == 0d && this.upY == 0d)
			{
				this.upX = 0d;
				this.upY = -1d;
			}
		}

		/// <summary>Moves the anchor to the given location.</summary>
		public virtual void SetAnchor(double x, double y)
		{
			this.anchorX = x;
			this.anchorY = y;
		}

		/// <summary>Moves the anchor to the given location.</summary>
		public virtual void SetAnchor(YPoint anchor)
		{
			this.SetAnchor(anchor.X, anchor.Y);
		}

		/// <summary>Sets the size; the anchor stays.</summary>
		public virtual void SetSize(double width, double height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Sets the size; the anchor stays.</summary>
		public virtual void SetSize(YDimension size)
		{
			this.SetSize(size.Width, size.Height);
		}

		/// <summary>Moves this rectangle so that its center lies at (x,y).</summary>
		public virtual void SetCenter(double x, double y)
		{
			this.MoveBy(x - this.CenterX, y - this.CenterY);
		}

		/// <summary>Moves this rectangle so that its center lies at the given point.</summary>
		public virtual void SetCenter(YPoint center)
		{
			this.SetCenter(center.X, center.Y);
		}

		/// <summary>Moves this rectangle by the given offsets.</summary>
		public virtual void MoveBy(double dx, double dy)
		{
			this.anchorX += dx;
			this.anchorY += dy;
		}

		/// <summary>A copy of this rectangle moved by the given offsets; this rectangle stays.</summary>
		public virtual YOrientedRectangle GetMovedInstance(double dx, double dy)
		{
			YOrientedRectangle moved = new YOrientedRectangle(this);
			moved.MoveBy(dx, dy);
			return moved;
		}

		/// <summary>Takes over anchor, size and up vector of the given rectangle.</summary>
		public virtual void AdoptValues(YOrientedRectangle other)
		{
			this.anchorX = other.anchorX;
			this.anchorY = other.anchorY;
			this.width = other.width;
			this.height = other.height;
			this.upX = other.upX;
			this.upY = other.upY;
		}

		/// <summary>Whether the point (x,y) lies in this rectangle.</summary>
		public virtual bool Contains(double x, double y)
		{
			return YOrientedRectangle.Contains(this, x, y, 0d);
		}

		/// <summary>
		/// The four corners, going round: the anchor (lower left), the upper left, the upper right
		/// and the lower right corner.
		/// </summary>
		public static YPoint[] CalcPoints(YOrientedRectangle rectangle)
		{
			double[] corners = YOrientedRectangle.CalcPointsInDouble(rectangle);
			return new YPoint[]
			{
				new YPoint(corners[0], corners[1]),
				new YPoint(corners[2], corners[3]),
				new YPoint(corners[4], corners[5]),
				new YPoint(corners[6], corners[7])
			};
		}

		/// <summary>
		/// The four corners in the order of <see cref="CalcPoints"/>, as x and y coordinates one
		/// after the other: x0, y0, x1, y1, x2, y2, x3, y3.
		/// </summary>
		public static double[] CalcPointsInDouble(YOrientedRectangle rectangle)
		{
			// The width runs along (-upY, upX): for up (0,-1) that is (1,0).
			double hx = rectangle.upX * rectangle.height;
			double hy = rectangle.upY * rectangle.height;
			double wx = -rectangle.upY * rectangle.width;
			double wy = rectangle.upX * rectangle.width;
			double x = rectangle.anchorX;
			double y = rectangle.anchorY;
			return new double[] { x, y, x + hx, y + hy, x + hx + wx, y + hy + wy, x + wx, y + wy };
		}

		/// <summary>
		/// Whether the point (x,y) lies in the rectangle grown by <paramref name="epsilon"/> on each
		/// side (shrunk, for a negative epsilon).
		/// </summary>
		public static bool Contains(YOrientedRectangle rectangle, double x, double y, double epsilon)
		{
			double dx = x - rectangle.anchorX;
			double dy = y - rectangle.anchorY;
			double along = -dx * rectangle.upY + dy * rectangle.upX;
			double up = dx * rectangle.upX + dy * rectangle.upY;
			return along >= -epsilon && along <= rectangle.width + epsilon && up >= -epsilon && up <= rectangle.height + epsilon;
		}

		/// <summary>Whether the point lies in the rectangle grown by <paramref name="epsilon"/> on each side.</summary>
		public static bool Contains(YOrientedRectangle rectangle, YPoint point, double epsilon)
		{
			return YOrientedRectangle.Contains(rectangle, point.X, point.Y, epsilon);
		}

		/// <summary>Whether the inner rectangle lies in the outer one grown by <paramref name="epsilon"/> on each side.</summary>
		public static bool Contains(YOrientedRectangle outer, YOrientedRectangle inner, double epsilon)
		{
			double[] corners = YOrientedRectangle.CalcPointsInDouble(inner);
			for (int i = 0; i < 8; i += 2)
			{
				if (!YOrientedRectangle.Contains(outer, corners[i], corners[i + 1], epsilon))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Whether the two rectangles intersect: they do unless a gap wider than
		/// <paramref name="epsilon"/> separates them (for a negative epsilon they must overlap by
		/// more than -epsilon).
		/// </summary>
		public static bool Intersects(YOrientedRectangle first, YOrientedRectangle second, double epsilon)
		{
			double[] firstCorners = YOrientedRectangle.CalcPointsInDouble(first);
			double[] secondCorners = YOrientedRectangle.CalcPointsInDouble(second);
			// Separating axes: the two edge directions of each rectangle.
			return !YOrientedRectangle.Separated(firstCorners, secondCorners, first.upX, first.upY, epsilon)
				&& !YOrientedRectangle.Separated(firstCorners, secondCorners, -first.upY, first.upX, epsilon)
				&& !YOrientedRectangle.Separated(firstCorners, secondCorners, second.upX, second.upY, epsilon)
				&& !YOrientedRectangle.Separated(firstCorners, secondCorners, -second.upY, second.upX, epsilon);
		}

		/// <summary>Whether the oriented rectangle and the axis-parallel rectangle intersect; see <see cref="Intersects(YOrientedRectangle, YOrientedRectangle, double)"/>.</summary>
		public static bool Intersects(YOrientedRectangle first, YRectangle second, double epsilon)
		{
			return YOrientedRectangle.Intersects(first, new YOrientedRectangle(second), epsilon);
		}

		/// <summary>Whether the segment meets the rectangle grown by <paramref name="epsilon"/> on each side.</summary>
		public static bool Intersects(YOrientedRectangle rectangle, LineSegment segment, double epsilon)
		{
			double[] range = YOrientedRectangle.ClipRange(rectangle, segment, epsilon);
			return range != null;
		}

		/// <summary>
		/// The first point, going from the segment's first to its second end point, where the
		/// segment crosses the border of the rectangle grown by <paramref name="epsilon"/> on each
		/// side; <c>null</c> if it does not cross it.
		/// </summary>
		public static YPoint IntersectionPoint(YOrientedRectangle rectangle, LineSegment segment, double epsilon)
		{
			double[] range = YOrientedRectangle.ClipRange(rectangle, segment, epsilon);
			if (range == null)
			{
				return null;
			}
			double t;
			if (range[0] > 0d)
			{
				t = range[0];
			}
			else if (range[1] < 1d)
			{
				t = range[1];
			}
			else
			{
				return null;
			}
			YPoint start = segment.FirstEndPoint;
			YPoint end = segment.SecondEndPoint;
			return new YPoint(start.X + t * (end.X - start.X), start.Y + t * (end.Y - start.Y));
		}

		// The parameter range [t0,t1] within [0,1] of the part of the segment inside the grown
		// rectangle, or null if no part lies inside (Liang-Barsky clipping in the rectangle's frame).
		private static double[] ClipRange(YOrientedRectangle rectangle, LineSegment segment, double epsilon)
		{
			YPoint start = segment.FirstEndPoint;
			YPoint end = segment.SecondEndPoint;
			double sx = start.X - rectangle.anchorX;
			double sy = start.Y - rectangle.anchorY;
			double ex = end.X - rectangle.anchorX;
			double ey = end.Y - rectangle.anchorY;
			double along0 = -sx * rectangle.upY + sy * rectangle.upX;
			double up0 = sx * rectangle.upX + sy * rectangle.upY;
			double along1 = -ex * rectangle.upY + ey * rectangle.upX;
			double up1 = ex * rectangle.upX + ey * rectangle.upY;
			double[] range = new double[] { 0d, 1d };
			if (!YOrientedRectangle.Clip(-(along1 - along0), along0 + epsilon, range)
				|| !YOrientedRectangle.Clip(along1 - along0, rectangle.width + epsilon - along0, range)
				|| !YOrientedRectangle.Clip(-(up1 - up0), up0 + epsilon, range)
				|| !YOrientedRectangle.Clip(up1 - up0, rectangle.height + epsilon - up0, range))
			{
				return null;
			}
			return range;
		}

		// One Liang-Barsky step for the half plane p*t <= q.
		private static bool Clip(double p, double q, double[] range)
		{
			if (p == 0d)
			{
				return q >= 0d;
			}
			double t = q / p;
			if (p < 0d)
			{
				if (t > range[1])
				{
					return false;
				}
				if (t > range[0])
				{
					range[0] = t;
				}
			}
			else
			{
				if (t < range[0])
				{
					return false;
				}
				if (t < range[1])
				{
					range[1] = t;
				}
			}
			return true;
		}

		// Whether the corner sets are apart by more than epsilon along the given axis.
		private static bool Separated(double[] first, double[] second, double axisX, double axisY, double epsilon)
		{
			double min1 = double.MaxValue;
			double max1 = -double.MaxValue;
			double min2 = double.MaxValue;
			double max2 = -double.MaxValue;
			for (int i = 0; i < 8; i += 2)
			{
				double p1 = first[i] * axisX + first[i + 1] * axisY;
				double p2 = second[i] * axisX + second[i + 1] * axisY;
				min1 = Math.Min(min1, p1);
				max1 = Math.Max(max1, p1);
				min2 = Math.Min(min2, p2);
				max2 = Math.Max(max2, p2);
			}
			return min2 - max1 > epsilon || min1 - max2 > epsilon;
		}

		public override bool Equals(object other)
		{
			if ((object)this == other)
			{
				return true;
			}
			YOrientedRectangle rectangle = other as YOrientedRectangle;
			return rectangle != null && this.anchorX == rectangle.anchorX && this.anchorY == rectangle.anchorY
				&& this.width == rectangle.width && this.height == rectangle.height
				&& this.upX == rectangle.upX && this.upY == rectangle.upY;
		}

		public override int GetHashCode()
		{
			long bits = LangSupport.DoubleToLongBits(this.anchorX) ^ LangSupport.DoubleToLongBits(this.anchorY) * 31L
				^ LangSupport.DoubleToLongBits(this.width) * 17L ^ LangSupport.DoubleToLongBits(this.height) * 13L
				^ LangSupport.DoubleToLongBits(this.upX) * 7L ^ LangSupport.DoubleToLongBits(this.upY) * 3L;
			return (int)(bits ^ (bits >> 32));
		}

		public override string ToString()
		{
			return "YOrientedRectangle(anchor: " + this.anchorX.ToString() + "," + this.anchorY.ToString() + " size: " + this.width.ToString() + "x" + this.height.ToString() + " up: " + this.upX.ToString() + "," + this.upY.ToString() + ")";
		}
	}
}
