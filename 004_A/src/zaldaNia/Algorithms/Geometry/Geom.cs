using System;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// Utility class implementing several static methods useful for geometric processing.
	/// </summary>
	public static class Geom
	{
		/// <overloads>Calculates the orientation of up to three points.</overloads>
		/// <summary>
		/// Calculates the orientation of the triangle defined by the specified points.
		/// </summary>
		/// <returns>
		/// Returns 1 if the corner points are oriented counterclockwise, -1 if they are oriented clockwise
		/// and 0 if they are collinear.
		/// </returns>
		public static int Orientation(YPoint p1, YPoint p2, YPoint p3) 
		{
			return Orientation(p1.x, p1.y, p2.x, p2.y, p3.x, p3.y);
		}

		/// <summary>
		/// Calculates the orientation of the triangle defined by the specified points.
		/// </summary>
		/// <returns>
		/// Returns 1 if the corner points are oriented counterclockwise, -1 if they are oriented clockwise
		/// and 0 if they are collinear.
		/// </returns>
		public static int 	Orientation(double x0,
			double y0,
			double x1,
			double y1,
			double x2,
			double y2)
		{
			double tx1, ty1, tx2, ty2;
			double cp;

			tx1 = x1 - x0;
			ty1 = y1 - y0;
			tx2 = x2 - x0;
			ty2 = y2 - y0;

			//The orientation is computed as the cross product of vector ( x1-x0 , y1-y0) and vector ( x2-x0 , y2-y0).
			cp = tx2*ty1-ty2*tx1;

			// Negative cross product means counterclockwise here; e.g. (0,0),(1,0),(0,1) gives cp
			// = 1*0 - 1*1 = -1, so 1 is returned.
			if (cp < 0.0)
				return 1;
			if (cp > 0)
				return -1;
			else
				return 0;
		}

		/// <overloads>Tests whether the specified points form a left/right turn or are collinear.</overloads>
		/// <summary>
		/// Checks whether the specified three points are oriented counterclockwise.
		/// </summary>
		public static bool LeftTurn(YPoint p1, YPoint p2, YPoint p3) 
		{
			return Orientation(p1, p2, p3) > 0;
		}
		
		/// <summary>
		/// Checks whether the specified three points are oriented clockwise.
		/// </summary>
		public static bool RightTurn(YPoint p1, YPoint p2, YPoint p3) 
		{
			return Orientation(p1, p2, p3) < 0;
		}
		
		/// <summary>
		/// Checks whether the specified three points are collinear.
		/// </summary>
		public static bool Collinear(YPoint p1, YPoint p2, YPoint p3) 
		{
			return Orientation(p1, p2, p3) == 0;
		}

		
		/// <summary>
		///  Tests whether the specified circle is to the left or to the right of the specified point.
		/// </summary>
		/// <param name="p1">first point of circumference</param>
		/// <param name="p2">second point of circumference</param>
		/// <param name="p3">third point of circumference</param>
		/// <param name="p4">point to test</param>
		/// <returns>1, if p4 is inside the circle, -1 if p4 is outside the circle, 0 if p4 is on the circle.
		/// </returns>
		public static int SideOfCircle(YPoint p1, YPoint p2, YPoint p3, YPoint p4) 
		{
			
			// All vectors are taken relative to p1, so the in-circle test reduces to a 3x3
			// determinant over lifted coordinates (x, y, x²+y²).
			double tx1 = p1.x;
			double ty1 = p1.y;
			
			double x11 = p2.x - tx1;
			double y11 = p2.y - ty1;
			double h1 = x11 * x11 + y11 * y11;

			double x21 = p3.x - tx1;
			double y21 = p3.y - ty1;
			double h2 = x21 * x21 +y21 * y21;

			double h3 = y21 * h1 - y11 * h2;
			double h4 = x11 * h2 - x21 * h1;
			double h5 = y11 * x21 - x11 * y21;
			
			double x31 = p4.x - tx1;
			double y31 = p4.y - ty1;
			double h6=x31 * x31 + y31 * y31;

			// The sign of res depends on the orientation of p1, p2, p3; the documented
			// inside/outside meaning holds only for one orientation, and callers pair it with a
			// turn test.
			double res = h3 * x31 + h4 * y31 + h5 * h6;

			// An exact zero is treated as on the circle; no tolerance is applied, so rounding can
			// put near-cocircular points either side.
			if(res != 0) 
				return (res>0) ? 1 : -1;
			
			return 0;
		}
		
		/**
		 * <summary>
		 * Computes the convex hull for the specified list of YPoints.
		 * </summary>
		 */  
		public static YList CalcConvexHull(YList points) 
		{
			return GrahamScanHull.ComputeConvexHull(points);
		}
		
		/// <overloads>Converts between radians and degrees.</overloads>
		/// <summary>
		/// Converts an angle from degree value into its radian representation.
		/// </summary>
		/// <param name="angdeg">angle in degrees</param>
		/// <returns>angle in radians.</returns>
		public static double ToRadians(double angdeg) 
		{
			return angdeg / 180.0 * System.Math.PI;
		}

		/// <summary>
		/// Converts an angle from radian value into its degree representation.
		/// </summary>
		/// <param name="angrad">angle in radians</param>
		/// <returns>angle in degrees.</returns>
		public static double ToDegrees(double angrad) 
		{
			return angrad * 180.0 / System.Math.PI;
		}
	  
		
		/// <overloads>
		/// Supports the calculation of the point of intersection of two lines defined by points and vectors or points.
		/// </overloads>
		/// <summary>
		/// Calculates the point of intersection if the specified line and the specified vector are not parallel.
		/// </summary>
		/// <returns>
		/// The point of intersection between the
		/// specified line defined by a point and a vector
		/// and the specified vector, defined by a point and another vector, respectively.
		/// Returns <c>null</c> if the specified vectors are parallel.
		/// </returns>
		public static YPoint 	CalcIntersection(
			[NotNull] YPoint p1,
			[NotNull] YVector dir1,
			[NotNull] YPoint p2,
			[NotNull] YVector dir2) 
		{
			double px1 = p1.X;
			double py1 = p1.Y;
			double px2 = p2.X;
			double py2 = p2.Y;
			
			return CalcIntersection(px1, py1, px1 + dir1.X, py1 + dir1.Y, px2, py2, px2 + dir2.X, py2 + dir2.Y);
		}

		/// <summary> 
		/// Calculates the point of intersection from the specified line and the specified vector
		/// that are not parallel.
		/// </summary>
		/// <returns>
		/// Returns the point of intersection between the specified line defined by two points 
		/// and the specified vector defined by two points. If the specified vectors are parallel,
		/// <c>null</c> will be returned.
		/// </returns>
		public static YPoint CalcIntersection(
			[NotNull] YPoint p1,
			[NotNull] YPoint p2,
			[NotNull] YPoint p3,
			[NotNull] YPoint p4) 
		{
			return CalcIntersection(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y, p4.X, p4.Y);
		}

		/// <summary> 
		/// Calculates the point of intersection from the specified line and the specified vector
		/// that are not parallel.
		/// </summary>
		/// <returns>
		/// Returns the point of intersection between the specified line defined by two points 
		/// and the specified vector defined by two points. If the specified vectors are parallel,
		/// <c>null</c> will be returned.
		/// </returns>
		public static YPoint CalcIntersection(
			double ax,
			double ay,
			double bx,
			double by,
			double cx,
			double cy,
			double dx,
			double dy) 
		{
			// Each line is written as a*x + b*y = c; det is zero when the directions are parallel,
			// including when either line has two identical defining points.
			double a = (by - ay);
			double b = (ax - bx);
			double e = (dy - cy);
			double f = (cx - dx);
			double det = a * f - e * b;
			if (det == 0) 
			{ /* this means the 2 lines are parallel, so there's
			   * no intersection at all
			   */
				return null;
			}
			// Cramer's rule; e.g. lines (0,0)-(2,2) and (0,2)-(2,0) give det=-8 and the point
			// (1,1).
			double pc = a*ax+b*ay;
			double pd = e*cx+f*cy;
			double x = (f*pc-b*pd)/det;
			double y = (a*pd-e*pc)/det;
			return new YPoint(x,y);
		}
		
		/**
		 * <summary>
		 * Tests if the specified line segments intersect.
		 * </summary>
		 */  
		public static bool 	LinesIntersect(double ax,
			double ay,
			double bx,
			double by,
			double cx,
			double cy,
			double dx,
			double dy) 
		{
			// Each segment's endpoints must lie on opposite sides of (or touch) the other
			// segment's line; a product of 0 counts as intersecting, so shared endpoints and
			// touching count.
			return (LineSquare(ax, ay, bx, by, cx, cy) * LineSquare(ax, ay, bx, by, dx, dy) <= 0) &&
				(LineSquare(cx, cy, dx, dy, ax, ay) * LineSquare(cx, cy, dx, dy, bx, by) <= 0);
		}
	 
		internal static int 	LineSquare(double ax, double ay, double bx, double by,
			double cx, double cy) 
		{
			bx -= ax; by -= ay;
			cx -= ax; cy -= ay;
			double area2 = cx * by - cy * bx;
			// For collinear points the result becomes the position of c along a-b: -1 before a, 0
			// within the segment, 1 beyond b, so collinear overlap still reports contact.
			if (area2 == 0.0) 
			{ /* collinear */
				area2 = cx * bx + cy * by;
				if (area2 > 0.0) 
				{
					// c is re-measured from b; a negative dot product means c lies between a and
					// b.
					cx -= bx; cy -= by;
					area2 = cx * bx + cy * by;
					if (area2 < 0.0) 
					{
						area2 = 0;
					}
				}
			}
			return (area2 < 0.0) ? -1 : ((area2 > 0.0) ? 1 : 0);
		}

		
		/// <summary>
		/// Yields the point nearest to a certain point from the 
		/// line.
		/// </summary>
		/// <remarks>
		/// Note that the result may be one of the line's endpoints if
		/// the projection comes to lie beyond the delimiting lines.
		/// </remarks>
		public static YPoint 	Projection(double pointX, double pointY, 
			double lineX1, double lineY1, 
			double lineX2, double lineY2) 
		{
			double flatX = lineX2 - lineX1;
			double flatY = lineY2 - lineY1;
			
			// calculate relative position of the projected point
			// on the line
			double d = flatX * flatX + flatY * flatY;
			double rx = 0;
			// A zero-length segment leaves rx at 0, so the projection is the first endpoint.
			if (d != 0) 
			{
				rx = ((pointX - lineX1) * flatX + (pointY - lineY1) * flatY) / d;
				
				// Clamping to [0,1] keeps the result on the segment; e.g. point (3,0) on segment
				// (0,0)-(2,0) gives rx=1.5 clamped to 1, i.e. (2,0).
				rx = Math.Min(1, Math.Max(0, rx));
			}
			return new YPoint(lineX1 * (1 - rx) + lineX2 * rx, 
				lineY1 * (1 - rx) + lineY2 * rx);
		}

		/// <summary>
		/// Returns the distance of the nearest point from the given point
		/// and the specified line segment.
		/// </summary>
		public static double DistanceToLineSegment(
			double pointX, double pointY, 
			double lineX1, double lineY1, 
			double lineX2, double lineY2) 
		{
			return Projection(pointX, pointY, 
				lineX1, lineY1, lineX2, lineY2).DistanceTo(pointX, pointY);
		}

		public static Rectangle2D CalcUnion(Rectangle2D r0, Rectangle2D r1, Rectangle2D dest) 
		{
			if(dest == null) 
			{
				dest = new Rectangle2D();
			}
			// When dest is r1 itself, r1 must not be overwritten by r0 first, so r0 is merged into
			// dest instead.
			if(dest != r1) 
			{
				dest.Rect = r0;
				
				// A negative width or height marks an empty rectangle; empty inputs are skipped so
				// they do not stretch the union.
				if (dest.Width >= 0 && dest.Height >= 0
					&& r1.Width >= 0 && r1.Height >= 0) {
					dest.Add(r1);
				}
				else if (!(dest.Width >= 0 && dest.Height >= 0)) {
					dest.Rect = r1;
				}
			} 
			else 
			{
				if(dest.Width >= 0 && dest.Height >= 0
					&& r0.Width >= 0 && r0.Height >= 0) {
					dest.Add(r0);
				}
				else if (!(dest.Width >= 0 && dest.Height >= 0)) {
					dest.Rect = r0;
				}
			}
			return dest;
		}

		public static Rectangle2D CalcIntersection(Rectangle2D r0, Rectangle2D r1, Rectangle2D dest) 
		{
			if(dest == null) 
			{
				// Width and height -1 mark an empty rectangle.
				dest = new Rectangle2D(0,0,-1,-1);
			}
			
			double x0 = r0.X;
			double x1 = r1.X;
			double y0 = r0.Y;
			double y1 = r1.Y;
			double w0 = r0.Width;
			double w1 = r1.Width;
			double h0 = r0.Height;
			double h1 = r1.Height;
			
			if (w0 >= 0 && h0 >= 0 && w1 >= 0 && h1 >= 0) 
			{
				double x = Math.Max(x0, x1);
				double y = Math.Max(y0, y1);
				double rx = Math.Min(x0 + w0, x1 + w1);
				double by = Math.Min(y0 + h0, y1 + h1);
				// Non-overlapping inputs yield a negative width or height here, which reads as
				// empty.
				dest.SetRect(x, y, rx-x,by-y);
			} 
			else 
			{
				// If either input is empty the result is the empty marker.
				dest.SetRect(0, 0, -1, -1);
			}
			return dest;
		}

		static internal Rectangle2D CalcTransformedBounds(double x1, double y1, double x2, double y2, AffineTransform m, Rectangle2D dest) 
		{
			// Holds the four corners as x,y pairs; x2 and y2 are width and height, not a second
			// corner.
			double[] coords = new double[8];
			
			coords[0] =  x1;
			coords[1] =  y1;
			coords[2] =  x1 + x2;
			coords[3] =  y1;
			coords[4] =  x1;
			coords[5] =  y1 + y2;
			coords[6] =  coords[2];
			coords[7] =  coords[5];
			
			
			// All four corners are transformed in place, since rotation or shear can move any
			// corner to the extreme.
			m.TransformPoints(coords,0,coords,0,coords.Length/2);
			
			if(dest == null) 
			{
				dest = new Rectangle2D(coords[0],coords[1],0,0);
			} 
			else 
			{
				dest.SetRect(coords[0], coords[1],0,0);
			}
			
			// Starts at the second corner because the first one seeded dest.
			for (int i = 2, len = coords.Length - 1; i < len; i+= 2)
			{
				dest.Add(coords[i], coords[i+1]);
			}

			// adjust Rect to include at least one additional layer of raster in all directions	
			dest.SetRect(Math.Floor(dest.X - 2), Math.Floor(dest.Y - 2),
				Math.Ceiling(dest.Width + 4), Math.Ceiling(dest.Height + 4));
			
			return dest;
		}
	}
}
