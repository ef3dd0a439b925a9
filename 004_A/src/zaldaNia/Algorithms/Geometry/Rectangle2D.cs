using System;
using Point2D = zaldaNia.Algorithms.Geometry.Point2D;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// This class represents a simple rectangle with double precision valued position and bounds.
	/// <para>
	/// Simple rectangles are used, e.g., to represent bounding boxes used in the framework.
	/// </para>
	/// </summary>
	public class Rectangle2D : ICloneable
	{
		/// <summary>
		/// the x-coordinate of the upper left bounding rectangle corner
		/// </summary>
		internal double left;
		
		/// <summary>
		/// the y- coordinate of the upper left bounding rectangle corner
		/// </summary>
		internal double top;
		
		/// <summary>
		/// This field stores the width of a bounding rectangle.
		/// </summary>
		internal double width;
		
		/// <summary>
		/// This field stores the height of a bounding rectangle.
		/// </summary>
		internal double height;

		/// <summary>
		/// Default constructor with no initialization.
		/// </summary>
		public Rectangle2D()
		{
		}

		/// <summary>
		/// Constructor with given rectangle bounds.
		/// </summary>
		/// <param name="x">the x coordinate of the rectangle's block</param>
		/// <param name="y">the y coordinate of the rectangle's block</param>
		/// <param name="width">the width of the rectangle</param>
		/// <param name="height">the height of the rectangle</param>
		public Rectangle2D(double x, double y, double width, double height)
		{
			this.left = x;
			this.top = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Set/gets the frame rectangle for this instance.
		/// </summary>
		/// <returns>
		/// a rectangle covering the same bounds as this
		/// instance
		/// </returns>
		public virtual Rectangle2D Frame
		{
			set
			{
				// Goes through the virtual SetRect, so subclasses that round or store values
				// differently still get them.
				SetRect(value.X, value.Y, value.Width, value.Height);
			}
			
			get
			{
				return new Rectangle2D(X, Y, Width, Height);
			}
			
		}
		/// <summary>
		/// Sets a frame of this instance based on the
		/// the frame diagonal.  
		/// <para>
		/// Be aware thatit is the developer's responsibility to create a well 
		/// formed or non-empty framework.
		/// </para>
		/// </summary>
		/// <param name="x1">the x-coordinate of the frame's first corner</param>
		/// <param name="y1">the y-coordinate of the frame's first corner</param>
		/// <param name="x2">the x-coordinate of the frame's second corner</param>
		/// <param name="y2">the x-coordinate of the frame's second corner</param>
		public virtual void  SetFrameFromDiagonal(double x1, double y1, double x2, double y2)
		{
			// The corners may come in any order; the width and height are always zero or more.
			double minx = System.Math.Min(x1, x2);
			double miny = System.Math.Min(y1, y2);
			SetRect(minx, miny, System.Math.Max(x1, x2) - minx, System.Math.Max(y1, y2) - miny);
		}

		/// <summary>
		/// Sets a frame of this instance based on the frame diagonal.
		/// <para>
		/// Be aware thatit is the developer's responsibility to create a well 
		/// formed or non-empty framework.
		/// </para>
		/// </summary>
		/// <param name="p1">the first corner of the rectangle</param>
		/// <param name="p2">the second corner of the rectangle</param>
		public virtual void  SetFrameFromDiagonal(Point2D p1, Point2D p2)
		{
			SetFrameFromDiagonal(p1.X, p1.Y, p2.X, p2.Y);
		}

		/// <summary>
		/// Sets the Framework of this instance based on a center an one corner.
		/// </summary>
		public virtual void  SetFrameFromCenter(double centerX, double centerY, double cornerX, double cornerY)
		{
			// The full size is twice the distance from center to corner.
			double w = (centerX - cornerX) * 2;
			double h = (centerY - cornerY) * 2;
			double x;
			if (w < 0)
			{
				w = - w;
				// When the corner is left of the center, x is moved so the rectangle still starts
				// at its left edge.
				x = cornerX - w;
			}
			else
			{
				x = cornerX;
			}
			double y;
			if (h < 0)
			{
				h = - h;
				y = cornerY - h;
			}
			else
			{
				y = cornerY;
			}
			SetRect(x, y, w, h);
		}

		/// <summary>
		/// Sets the Framework of this instance based on a center an one corner.
		/// </summary>
		/// <param name="center">the center of the rectangle</param>
		/// <param name="corner">one corner of the rectangle</param>
		public virtual void  SetFrameFromCenter(Point2D center, Point2D corner)
		{
			SetFrameFromCenter(center.X, center.Y, corner.X, corner.Y);
		}

		/// <summary>
		/// Set the framework of this instance based on its new position.
		/// </summary>
		public virtual void  SetFrame(double x, double y, double width, double height)
		{
			SetRect(x, y, width, height);
		}

		/// <summary>
		/// Sets the empty rectangle bounds.
		/// </summary>
		public virtual Rectangle2D Rect
		{
			set
			{
				SetRect(value.X, value.Y, value.Width, value.Height);
			}
			
		}

		/// <summary>
		/// Updates the empty rectangle's bounds.
		/// </summary>
		/// <param name="x">the x coordinate of the rectangle</param>
		/// <param name="y">the y coordinate of the rectangle</param>
		/// <param name="width">the width of the rectangle</param>
		/// <param name="height">the height of the rectangle</param>
		public virtual void  SetRect(double x, double y, double width, double height)
		{
			this.left = x;
			this.top = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Gets a copy of the intersection of this rectangle with the argument.
		/// </summary>
		/// <returns>
		/// A new rectangle holding the intersection
		/// </returns>
		public virtual Rectangle2D CreateIntersection(Rectangle2D rectangle)
		{
			Rectangle2D temp_rectangle = new Rectangle2D();
			Intersect(this, rectangle, temp_rectangle);
			return temp_rectangle;
		}

		/// <summary>
		/// Gets a copy of the union of this rectangle with the argument.
		/// </summary>
		/// <returns>
		/// A new rectangle holding the union
		/// </returns>
		public virtual Rectangle2D CreateUnion(Rectangle2D rectangle)
		{
			Rectangle2D temp_rectangle = new Rectangle2D();
			Union(this, rectangle, temp_rectangle);
			return temp_rectangle;
		}


		
		
		/// <summary>
		/// Calculates the intersection of two rectangles. 
		/// </summary>
		/// <param name="src1">Rectangle 1</param>
		/// <param name="src2">Rectangle 2</param>
		/// <param name="rectangle">Returns the intersection</param>
		public static  void  Intersect(Rectangle2D src1, Rectangle2D src2, Rectangle2D rectangle)
		{
			double l1 = System.Math.Max(src1.X, src2.X);
			double t1 = System.Math.Max(src1.Y, src2.Y);
			double r1 = System.Math.Min(src1.MaxX, src2.MaxX);
			double b1 = System.Math.Min(src1.MaxY, src2.MaxY);
			// Disjoint inputs give a negative width or height, which Empty treats as no
			// intersection.
			rectangle.SetFrame(l1, t1, r1 - l1, b1 - t1);
		}

		/// <summary>
		/// Calculates the union of two rectangles.
		/// </summary>
		public static  void  Union(Rectangle2D src1, Rectangle2D src2, Rectangle2D rectangle)
		{
			// An empty side is ignored so its position does not stretch the union; if both are
			// empty, src2 is copied.
			if (src1.Empty)
			{
				rectangle.SetFrame(src2.X, src2.Y, src2.Width, src2.Height);
				return ;
			}
			else if (src2.Empty)
			{
				rectangle.SetFrame(src1.X, src1.Y, src1.Width, src1.Height);
				return ;
			}
			
			double minx = System.Math.Min(src1.X, src2.X);
			double miny = System.Math.Min(src1.Y, src2.Y);
			double maxx = System.Math.Max(src1.MaxX, src2.MaxX);
			double maxy = System.Math.Max(src1.MaxY, src2.MaxY);
			// The target may be one of the sources; all bounds are read before SetFrame writes.
			rectangle.SetFrame(minx, miny, maxx - minx, maxy - miny);
		}

		/// <summary>
		/// Convenience method to find out if a line
		/// interesects some part of the bounding rectangle.
		/// </summary>
		/// <param name="x1">the x-coordinate of the start point of the line</param>
		/// <param name="y1">the y-coordinate of the start point of the line</param>
		/// <param name="x2">the x-coordinate of the end point of the line</param>
		/// <param name="y2">the x-coordinate of the end point of the line</param>
		/// <returns>indicates whether the specified segment intersects some part of the bounding
		/// rectangle
		/// </returns>
		public virtual bool IntersectsLine(double x1, double y1, double x2, double y2)
		{
			if (Empty)
				return false;
			double rectX0 = X;
			double rectY0 = Y;
			double rectX1 = MaxX;
			double rectY1 = MaxY;
			return ClipLineSegment(rectX0, rectY0, rectX1, rectY1,
					x1, y1, x2, y2);
		}

		/// <summary>
		/// Cohen-Sutherland clipping: an endpoint inside means a hit, a shared outside side means a
		/// miss, and otherwise the first endpoint is moved onto a border and tested again.
		/// </summary>
		internal static  bool ClipLineSegment(double rectX0, double rectY0, double rectX1, double rectY1, double lineX0, double lineY0, double lineX1, double lineY1)
		{
			int lineOutcode0 = GetOutCode(rectX0, rectY0, rectX1, rectY1,
					lineX0, lineY0);
			if (lineOutcode0 == 0)
				return true;
			int lineOutcode1 = GetOutCode(rectX0, rectY0, rectX1, rectY1,
					lineX1, lineY1);
			if (lineOutcode1 == 0)
				return true;
			while (true)
			{
				// Both endpoints beyond the same side means the segment cannot cross the
				// rectangle.
				if ((lineOutcode0 & lineOutcode1) != 0)
				{
					return false;
				}
				// Moves the endpoint to the left or right border first, then fixes y from the
				// slope of the segment.
				if ((lineOutcode0 & 0x3) != 0)
				{
					double tmp = rectX0;
					if ((lineOutcode0 & 0x2) != 0)
					{
						tmp = rectX1 ;
					}
					// The division is safe here, because the endpoints lie on different sides in
					// x, so lineX1 differs from lineX0.
					lineY0 += (tmp - lineX0) * (lineY1 - lineY0) / (lineX1 - lineX0);
					lineX0 = tmp;
				}
				else
				{
					double tmp = rectY0;
					if ((lineOutcode0 & 0x8) != 0)
					{
						tmp = rectY1;
					}
					lineX0 += (tmp - lineY0) * (lineX1 - lineX0) / (lineY1 - lineY0);
					lineY0 = tmp;
				}
				lineOutcode0 = GetOutCode(rectX0, rectY0, rectX1, rectY1,
										lineX0, lineY0);
				if (lineOutcode0 == 0)
				{
					return true;
				}
			}
		}

		internal static  int GetOutCode(double rectX0, double rectY0, double rectX1, double rectY1, double lineX0, double lineY0)
		{
			int lineOutcode;
			// A point exactly on a border counts as inside.
			if (lineX0 < rectX0)
			{
				lineOutcode = 0x1; // OUT_LEFT
			}
			else if (lineX0 > rectX1)
			{
				lineOutcode = 0x2; // OUT_RIGHT
			}
			else
			{
				lineOutcode = 0x0; // INSIDE
			}
			if (lineY0 < rectY0)
			{
				lineOutcode |= 0x4; // OUT_TOP
			}
			else if (lineY0 > rectY1)
			{
				lineOutcode |= 0x8; // OUT_BOTTOM
			}
			return lineOutcode;
		}

		/// <summary>
		/// Determines whether its bounding rectangle bounds the specified point.
		/// </summary>
		public virtual bool Contains(double x, double y)
		{
			// Half-open: the left and top edges are inside, the right and bottom are not; an empty
			// rectangle contains nothing.
			return !Empty &&
					x >= MinX &&
					x < MaxX &&
					y >= MinY &&
					y < MaxY;
		}

		/// <summary>
		/// Determines whether its bounding rectangle intersects the specified rectangle.
		/// </summary>
		public virtual bool Intersects(double x, double y, double width, double height)
		{
			// Rectangles that only touch at an edge do not intersect.
			return (!Empty) && width > 0 && height > 0 &&
					 X < x + width &&
					 x < MaxX &&
					 Y < y + height &&
					 y < MaxY;
		}

		/// <summary>
		/// Determines whether this rectangle bounds the specified rectangle.
		/// </summary>
		public virtual bool Contains(double x, double y, double width, double height)
		{
			return (!Empty) && width > 0 && height > 0 &&
					X <= x &&
					x + width <= MaxX &&
					Y <= y &&
					y + height <= MaxY;
		}

		/// <summary>
		/// Adds a coordinate to this rectangle.
		/// </summary>
		public virtual void Add(double newx, double newy)
		{
			double t_x = System.Math.Min(X, newx);
			double t_y = System.Math.Min(Y, newy);
			// Unlike Union, this does not check for an empty rectangle, so a zero-size rectangle
			// at the origin still includes the origin.
			SetFrame(t_x, t_y, System.Math.Max(MaxX, newx) - t_x, System.Math.Max(MaxY, newy) - t_y);
		}

		/// <summary>
		/// Add a rectangle with its bounds to this rectangle.
		/// </summary>
		public virtual void Add(Rectangle2D another)
		{
			Union(this, another, this);
		}

		/// <summary>
		/// Computes the <c>hashCode</c> for this instance.
		/// </summary>
		/// <returns>
		/// the hash code value for the current instance
		/// </returns>
		override public int GetHashCode()
		{
			int hash = 23;
			// 851 equals 37 * 23, so this matches the seed-times-prime pattern.
			hash = 851 + Point2D.DoubleHash(X);
			hash = 37 * hash + Point2D.DoubleHash(Y);
			hash = 37 * hash + Point2D.DoubleHash(Width);
			hash = 37 * hash + Point2D.DoubleHash(Height);
			return hash;
		}

		/// <summary>
		/// Compares this instance to another <c>Object</c>.
		/// <para>
		/// This instance is equal to
		/// an <c>Object</c> if the other object is a <c>Rectangle2D</c>
		/// and if their coordinates and dimensions are the same.
		/// </para>
		/// </summary>
		/// <param name="other">the <c>object</c> to compare to this instance</param>
		/// <returns>true, if the other object is a <c>Rectangle2D</c>
		/// and their coordinates and dimensions are the same.</returns>
		override public bool Equals(System.Object other)
		{
			if (other == this)
			{
				return true;
			}
			
			if (!(other is Rectangle2D))
			{
				return false;
			}
			
			Rectangle2D rectangle = (Rectangle2D) other;
			// Compares through the virtual properties, so an IntRectangle can equal a Rectangle2D
			// with the same whole-number bounds.
			return rectangle.X == X && rectangle.Y == Y && rectangle.Width == Width && rectangle.Height == Height;
		}

		/// <summary>
		/// Cheks whether the specified rectangle is fully inside this rectangle.
		/// </summary>
		/// <param name="rect">A rectangle.</param>
		/// <returns>true, iff none of the specified rectangle is outside this rectangle.</returns>
		public virtual bool Contains(Rectangle2D rect)
		{
			return !rect.Empty && Contains(rect.X, rect.Y, rect.Width, rect.Height);
		}

		/// <summary>
		/// Cheks whether the specified rectangle intersects this rectangle.
		/// </summary>
		/// <param name="rect">A rectangle.</param>
		/// <returns>true, iff parts of the specified rectangle are inside this rectangle.</returns>
		public virtual bool Intersects(Rectangle2D rect)
		{
			return !rect.Empty && Intersects(rect.X, rect.Y, rect.Width, rect.Height);
		}
		public virtual double X
		{
			get
			{
				return left;
			}
		}
		public virtual double Y
		{
			get
			{
				return top;
			}
		}
		public virtual double Height
		{
			get
			{
				return height;
			}
		}
		public virtual double Width
		{
			get
			{
				return width;
			}
		}
		public virtual bool Empty
		{
			get
			{
				return (Width <= 0) || (Height <= 0);
			}
		}
		public virtual double MinX
		{
			get
			{
				return X;
			}
		}
		public virtual double MinY
		{
			get
			{
				return Y;
			}
		}
		public virtual double MaxX
		{
			get
			{
				return X + Width;
			}
		}
		public virtual double MaxY
		{
			get
			{
				return Y + Height;
			}
		}
		public virtual double CenterX
		{
			get
			{
				return (MinX + MaxX) * 0.5;
			}
		}
		public virtual double CenterY
		{
			get
			{
				return (MinY + MaxY) * 0.5;
			}
		}

		/// <summary>
		/// Formats a String for this instance.
		/// </summary>
		/// <returns>
		/// a String for this instance.
		/// </returns>
		override public System.String ToString()
		{
			return GetType().FullName + "[x=" + X + ",y=" + Y + ",width=" + Width + ",height=" + Height + "]";
		}
		
		/// <summary>
		/// Gets the bounds of this rectangle.
		/// </summary>
		/// <returns>
		/// a new rectangle with the stored bounds.
		/// </returns>
		virtual public Rectangle2D Bounds2D
		{
			get
			{
				return new Rectangle2D(left, top, width, height);
			}
		}
		
		/// <summary> 
		/// Clones this instance.
		/// </summary>
		/// <returns>
		/// a new instance of this.
		/// </returns>
		virtual public System.Object Clone()
		{
			return new Rectangle2D(left, top, width, height);
		}
	}
}
