using System;
namespace A
{
	/// <summary>
	/// This class provides utilities for selecting elements close to a given point
	/// and computation of the distance between geometric objects (such as lines and rectangles).
	/// </summary>
	sealed class UPS
	{
		private UPS()
		{
		}

		/// <summary>
		/// Tolerance passed to the edge hit tests, so a rectangle or point within this margin
		/// counts as touching a non-orthogonal edge.
		/// </summary>
		const double acu = 0.001;

		/// <summary>
		/// Returns whether the edge is horizontal or vertical
		/// </summary>
		private static bool IsOrthogonal(TY edge)
		{
			// Only the four axis unit directions count; a diagonal or zero direction falls through
			// to false and is measured by path segments instead.
			if (edge.OE == 0d)
			{
				return edge.GE == -1d || edge.GE == 1d;
			}
			if (edge.OE == -1d || edge.OE == 1d)
			{
				return edge.GE == 0d;
			}
			return false;
		}

		/// <summary>
		/// Returns the bounding box of the passed edge, or <c>null</c> if the edge is not orthogonal
		/// </summary>
		private static AY GetBounds(TY edge)
		{
			double x;
			double y;
			double width;
			double height;
			// Each branch places the box so its anchor corner lies on the matching side of the
			// direction; with direction (0,-1) the box spans upward from the anchor by its height.
			if (edge.OE == 0d && edge.GE == -1d)
			{
				x = edge.QE;
				y = edge.ME - edge.UE;
				width = edge.HE;
				height = edge.UE;
			}
			else if (edge.OE == 0d && edge.GE == 1d)
			{
				x = edge.QE - edge.HE;
				y = edge.ME;
				width = edge.HE;
				height = edge.UE;
			}
			else if (edge.OE == 1d && edge.GE == 0d)
			{
				x = edge.QE;
				y = edge.ME;
				width = edge.UE;
				height = edge.HE;
			}
			else if (edge.OE == -1d && edge.GE == 0d)
			{
				x = edge.QE - edge.UE;
				y = edge.ME - edge.HE;
				width = edge.UE;
				height = edge.HE;
			}
			else
			{
				return null;
			}
			return new AY(x, y, width, height);
		}

		/// <summary>
		/// Computes the minimum distance between the given rectangle and the given edge.
		/// </summary>
		internal static double S(AY rectangle, TY edge)
		{
			if (IsOrthogonal(edge))
			{
				// GetBounds cannot return null here because IsOrthogonal has already accepted one
				// of its four cases.
				return S(rectangle, GetBounds(edge));
			}
			if (TY.LE(edge, rectangle, acu))
			{
				return 0;
			}
			// The path is treated as closed, so the segment from the last point back to the first
			// is also measured.
			return GetPathDistance(rectangle, TY.EC(edge));
		}

		/// <summary>
		/// Computes the minimum distance between the two given rectangles
		/// </summary>
		internal static double S(AY first, AY second)
		{
			if(AY.LE(first, second))
			{
				return 0;
			}
			double dy = GetAxisDistance(first, second, false);
			double dx = GetAxisDistance(first, second, true);
			// Euclidean gap between the boxes; boxes 3 apart on x and 4 apart on y give 5, and
			// overlap on one axis reduces it to the other axis gap.
			return System.Math.Sqrt(dy*dy + dx*dx);
		}
		private static double GetAxisDistance(AY first, AY second, bool xAxis)
		{
			double f = xAxis ? first.KS : first.FS;
			double f2 = xAxis ? (first.KS + first.HE) : (first.FS + first.UE);
			double f3 = xAxis ? second.KS : second.FS;
			double f4 = xAxis ? (second.KS + second.HE) : (second.FS + second.UE);
			return GetIntervalDistance(f, f2, f3, f4);
		}

		/// <summary>
		/// Returns the gap between the two passed projected intervals, or 0 if they overlap.
		/// </summary>
		private static double GetIntervalDistance(double min1, double max1, double min2, double max2)
		{
			// When the second interval lies before the first, this difference is negative, but
			// squaring in the caller hides the sign.
			if(max2 < min1)
			{
				return max2 - min1;
			}
			if(max1 < min2)
			{
				return min2 - max1;
			}
			return 0;
		}

		/// <summary>
		/// Returns the minimal distance between the two given segments
		/// </summary>
		internal static double S(CY first, CY second)
		{
			// Crossing segments are at distance zero; otherwise the minimum between two segments
			// always lies at one of the four endpoints.
			if (CY.BC(first, second) != null)
			{
				return 0;
			}

			double r = S(first, second.W);            
			r = System.Math.Min(r, S(first, second.BE));
			r = System.Math.Min(r, S(second, first.W));
			r = System.Math.Min(r, S(second, first.BE));
			return r;
		}

		/// <summary>
		/// Returns the distance to the Path given as a sequence of points.
		/// </summary>
		private static double GetPathDistance(AY rectangle, RY[] points)
		{
			RY pos = rectangle.RS;

			//the rectangle consists of 4 Edges
			RY p1 = new RY(pos.S, pos.P + rectangle.UE);
			RY p2 = new RY(p1.S + rectangle.HE, p1.P);
			RY p3 = new RY(p2.S, pos.P);
			CY[] rectEdges = new CY[]{new CY(pos, p1),new CY(p3, p2),new CY(pos, p3),new CY(p1, p2)};

			double min = double.MaxValue;
			for (int i = 0; i < points.Length; i++)
			{
				// The modulo wraps the last index to 0, closing the path; a single point yields
				// one zero-length segment, and an empty array leaves double.MaxValue.
				CY pathEdge = new CY(points[i],points[(i+1) % points.Length]);
				for (int j = 0; j < rectEdges.Length; j++)//compute distance to each Edge          
				{
					min = System.Math.Min(min, S(pathEdge, rectEdges[j]));
				}
			}
			return min;
		}

		/// <summary>
		/// Computes the minimal distance between the given edge and the given point.
		/// </summary>
		/// <remarks>
		/// Orthogonal edges are measured by their bounding box, other edges
		/// by the segments of their path.
		/// </remarks>
		internal static double S(TY edge, RY point)
		{
			if(IsOrthogonal(edge))
			{
				return GetPointDistance(GetBounds(edge), point);
			}
			if(TY.TE(edge, point, acu))
			{
				return 0;
			}

			RY[] points = TY.EC(edge);
			double result = double.MaxValue;
			for (int i = 0; i < points.Length; i++)
			{
				CY currentL = new CY(points[i],points[(i+1) % points.Length]);
				result = System.Math.Min(result, S(currentL, point));
			}
			return result;
		}

		/// <summary>
		/// Computes the minimal distance between the given rectangle and the given point.
		/// </summary>
		private static double GetPointDistance(AY rectangle, RY point)
		{
			// Points inside the rectangle are at distance zero; only outside points are measured
			// to the four sides.
			if(rectangle.TE(point))
			{
				return 0;
			}
			RY pos = rectangle.RS;
			RY p1 = new RY(pos.S, pos.P + rectangle.UE);
			RY p2 = new RY(p1.S + rectangle.HE, p1.P);
			RY p3 = new RY(p2.S, pos.P);
			double result = double.MaxValue;
			CY edge = new CY(pos, p1);
			result = System.Math.Min(result, S(edge, point));
			edge = new CY(p3, p2);
			result = System.Math.Min(result, S(edge, point));
			edge = new CY(pos, p3);
			result = System.Math.Min(result, S(edge, point));
			edge = new CY(p1, p2);
			result = System.Math.Min(result, S(edge, point));
			return result;
		}

		/// <summary>
		/// Computes the distance between a segment and a point
		/// </summary>
		internal static double S(CY segment, RY point)
		{
			double x1 = segment.W.S;
			double y1 = segment.W.P;
			double x2 = segment.BE.S;
			double y2 = segment.BE.P;
			// The point is read through T and R while the segment ends use S and P.
			double rx = point.T;
			double ry = point.R;

			rx -= x1;
			ry -= y1;
			x2 -= x1;
			y2 -= y1;

			double dsq = 0;
			// m is the dot product of the point offset with the segment direction; m <= 0 means
			// the point lies before the start, so the plain start distance is used.
			double m = rx * x2 + ry * y2;
			// If it is not within 0..1 on the line, translate to the closer
			// end, and recalculate
			if (m > 0)
			{
				// Re-basing on the far end: if the projection is still positive the foot lies
				// inside the segment, and dsq removes the along-segment part leaving the
				// perpendicular distance squared.
				rx = x2 - rx;
				ry = y2 - ry;
				m = rx * x2 + ry * y2;
				if (m > 0)            
					dsq = m*m / (x2 * x2 + y2 * y2);
			} 

			double total = rx * rx + ry * ry - dsq;
			// Rounding can make the difference slightly negative, which would make Sqrt return
			// NaN.
			if (total < 0)
				return 0d;
			return System.Math.Sqrt(total);
		}
	}
}
