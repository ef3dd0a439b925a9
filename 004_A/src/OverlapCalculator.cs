/*
 * Scores how much two oriented rectangles, or a rectangle and a line segment, overlap. A rectangle
 * pair scores 0 when the two are apart and 1 when one contains the other or they are equal. A
 * rectangle whose up vector is exactly one of the four axis directions is first turned into a
 * plain box in the shared static bounds, so box arithmetic applies. Other rectangles go through an
 * intersection polygon whose area comes from the shoelace formula. Segment scores clip the segment
 * to the rectangle at its boundary crossings, then blend the piece's closeness to the center with
 * its length. Each call overwrites the static bounds and cornerBuffer, so any value read from them
 * must be copied before the next fill.
 */
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;
using System;
using System.Collections;
using System.Collections.Generic;
using Math = System.Math;

internal class OverlapCalculator
{
	/// <summary>
	/// Orders points by their angle around the centroid of the whole array, which puts the vertices
	/// of a convex polygon in boundary order for the area sum.
	/// </summary>
	private class PolygonAngleComparer : IComparer<object>
	{
		private YPoint center;

		internal PolygonAngleComparer(YPoint[] points)
		{
			double sumX = 0.0;
			double sumY = 0.0;
			for (int i = 0; i < points.Length; i++)
			{
				sumX += points[i].X;
				sumY += points[i].Y;
			}
			center = new YPoint(sumX / (double)points.Length, sumY / (double)points.Length);
		}

		public virtual int Compare(object edge1, object edge2)
		{
			YPoint firstPoint = (YPoint)edge1;
			YPoint secondPoint = (YPoint)edge2;
			double dx1 = center.X - firstPoint.X;
			double dy1 = center.Y - firstPoint.Y;
			double dx2 = center.X - secondPoint.X;
			double dy2 = center.Y - secondPoint.Y;
			// The cosine is taken between the vector from the point to the centroid and (0, -1).
			// Acos gives 0 to π, and when that vector's x is not positive the angle becomes 2π
			// minus it, covering a full turn. Example: a point 5 left of the centroid gives (5, 0)
			// and π/2; a point 5 right gives (-5, 0), first π/2, then 3π/2.
			double cos1 = (0.0 - dy1) / Math.Sqrt(dx1 * dx1 + dy1 * dy1);
			double cos2 = (0.0 - dy2) / Math.Sqrt(dx2 * dx2 + dy2 * dy2);
			double angle1 = Math.Acos(cos1);
			double angle2 = Math.Acos(cos2);
			if (!OverlapCalculator.IsLeftOf(0.0, -1.0, dx1, dy1))
			{
				angle1 = 6.283185307179586 - angle1;
			}
			if (!OverlapCalculator.IsLeftOf(0.0, -1.0, dx2, dy2))
			{
				angle2 = 6.283185307179586 - angle2;
			}
			if (angle1 < angle2)
			{
				return -1;
			}
			if (angle1 > angle2)
			{
				return 1;
			}
			return 0;
		}
	}

	private sealed class RectangleBounds
	{
		internal double X;

		internal double Y;

		internal double Width;

		internal double Height;

		public RectangleBounds(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	private const double ContainsEpsilon = 0.001;

	private const double IntersectionEpsilon = 1E-08;

	/// <summary>
	/// CenterWeight and LengthWeight match the 3 and 1 that the segment score writes as literals.
	/// </summary>
	private const int CenterWeight = 3;

	private const int LengthWeight = 1;

	/// <summary>
	/// Shared scratch box that SetAxisAlignedBounds fills and its callers read right afterwards.
	/// </summary>
	private static readonly RectangleBounds bounds = new RectangleBounds(0.0, 0.0, 0.0, 0.0);

	private static readonly double[] cornerBuffer = new double[8];

	private OverlapCalculator()
	{
	}

	/// <summary>
	/// Converts an axis-aligned oriented rectangle into a top-left box, swapping width and height
	/// when the up vector is horizontal. Example: anchor (10, 50), width 30, height 20 and up (0,
	/// -1) give a box at (10, 30) sized 30 by 20. Any other up vector leaves bounds unchanged, so
	/// callers check IsAxisAligned first.
	/// </summary>
	private static void SetAxisAlignedBounds(YOrientedRectangle rectangle)
	{
		if (rectangle.UpX == 0.0 && rectangle.UpY == -1.0)
		{
			bounds.X = rectangle.AnchorX;
			bounds.Y = rectangle.AnchorY - rectangle.Height;
			bounds.Height = rectangle.Height;
			bounds.Width = rectangle.Width;
		}
		else if (rectangle.UpX == 0.0 && rectangle.UpY == 1.0)
		{
			bounds.X = rectangle.AnchorX - rectangle.Width;
			bounds.Y = rectangle.AnchorY;
			bounds.Height = rectangle.Height;
			bounds.Width = rectangle.Width;
		}
		else if (rectangle.UpX == 1.0 && rectangle.UpY == 0.0)
		{
			bounds.X = rectangle.AnchorX;
			bounds.Y = rectangle.AnchorY;
			bounds.Height = rectangle.Width;
			bounds.Width = rectangle.Height;
		}
		else if (rectangle.UpX == -1.0 && rectangle.UpY == 0.0)
		{
			bounds.X = rectangle.AnchorX - rectangle.Height;
			bounds.Y = rectangle.AnchorY - rectangle.Width;
			bounds.Height = rectangle.Width;
			bounds.Width = rectangle.Height;
		}
	}

	private static bool IsAxisAligned(YOrientedRectangle rectangle)
	{
		// Only the exact up vectors (0, -1), (0, 1), (-1, 0) and (1, 0) count; a slightly rotated
		// vector falls through to the polygon path.
		if ((rectangle.UpX != 0.0 || rectangle.UpY != -1.0) && (rectangle.UpX != 0.0 || rectangle.UpY != 1.0) && (rectangle.UpX != -1.0 || rectangle.UpY != 0.0))
		{
			if (rectangle.UpX == 1.0)
			{
				return rectangle.UpY == 0.0;
			}
			return false;
		}
		return true;
	}

	internal static double ComputeOverlap(YOrientedRectangle first, YOrientedRectangle second)
	{
		if (IsAxisAligned(first) && IsAxisAligned(second))
		{
			SetAxisAlignedBounds(first);
			// The first box is copied to locals because the next SetAxisAlignedBounds call
			// overwrites the shared bounds.
			double x = bounds.X;
			double y = bounds.Y;
			double width = bounds.Width;
			double height = bounds.Height;
			SetAxisAlignedBounds(second);
			return ComputeRectangleOverlap(x, y, width, height, bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}
		// Containment either way within 0.001, or Equals, scores 1 before any polygon is built.
		if (!YOrientedRectangle.Contains(first, second, 0.001) && !YOrientedRectangle.Contains(second, first, 0.001) && !second.Equals(first))
		{
			YPoint[] polygon = ComputeIntersectionPolygon(first, second);
			if (polygon != null)
			{
				double area = 0.0;
				for (int i = 0; i < polygon.Length; i++)
				{
					int next = (i + 1) % polygon.Length;
					// Shoelace sum over consecutive sorted vertices, wrapping from the last vertex
					// back to the first. Halving and the absolute value make the area independent
					// of winding direction.
					area += (polygon[i].X + polygon[next].X) * (polygon[next].Y - polygon[i].Y);
				}
				area = Math.Abs(area * 0.5);
				double firstRatio = area / (first.Width * first.Height);
				double secondRatio = area / (second.Width * second.Height);
				// The shared area is divided by each rectangle's area and the larger ratio is
				// kept, so the smaller rectangle decides. Example: areas 100 and 400 sharing 50
				// give max(0.5, 0.125) = 0.5.
				return Math.Max(firstRatio, secondRatio);
			}
			return 0.0;
		}
		return 1.0;
	}

	internal static double ComputeOverlapWithRectangle(YOrientedRectangle orientedRectangle, YRectangle rectangle)
	{
		return ComputeOverlap(orientedRectangle, new YOrientedRectangle(rectangle));
	}

	private static double ComputeRectangleOverlap(double x1, double y1, double width1, double height1, double x2, double y2, double width2, double height2)
	{
		// Full containment means both opposite corners of one box lie in the other; identical
		// boxes also score 1.
		if (YRectangle.Contains(x1, y1, width1, height1, x2, y2, false) && YRectangle.Contains(x1, y1, width1, height1, x2 + width2, y2 + height2, false) || (YRectangle.Contains(x2, y2, width2, height2, x1, y1, false) && YRectangle.Contains(x2, y2, width2, height2, x1 + width1, y1 + height1, false)) || (x1 == x2 && y1 == y2 && width1 == width2 && height1 == height2))
		{
			return 1.0;
		}
		if (RectanglesIntersect(x1, y1, width1, height1, x2, y2, width2, height2))
		{
			// Example: boxes (0, 0, 10, 10) and (5, 5, 10, 10) share 5 by 5 = 25, giving max(0.25,
			// 0.25) = 0.25.
			double left = Math.Max(x1, x2);
			double top = Math.Max(y1, y2);
			double overlapWidth = Math.Min(x1 + width1, x2 + width2) - left;
			double overlapHeight = Math.Min(y1 + height1, y2 + height2) - top;
			double overlapArea = overlapWidth * overlapHeight;
			return Math.Max(overlapArea / (width1 * height1), overlapArea / (width2 * height2));
		}
		return 0.0;
	}

	private static bool RectanglesIntersect(double x1, double y1, double width1, double height1, double x2, double y2, double width2, double height2)
	{
		// The comparisons are strict, so boxes that only touch along an edge do not intersect and
		// score 0.
		if (x1 + width1 > x2 && y1 + height1 > y2 && x1 < x2 + width2)
		{
			return y1 < y2 + height2;
		}
		return false;
	}

	private static YPoint[] ComputeIntersectionPolygon(YOrientedRectangle first, YOrientedRectangle second)
	{
		// Corners arrive as eight doubles with x and y alternating. Stepping i through 0, 2, 4 and
		// 6 with the index wrapping modulo 8 walks the four edges, and the last edge closes back
		// to the first corner.
		double[] firstCorners = YOrientedRectangle.CalcPointsInDouble(first);
		double[] secondCorners = YOrientedRectangle.CalcPointsInDouble(second);
		YList points = new YList();
		for (int i = 0; i < 7; i += 2)
		{
			double startX = firstCorners[i];
			double startY = firstCorners[i + 1];
			double endX = firstCorners[(i + 2) % 8];
			double endY = firstCorners[(i + 3) % 8];
			for (int j = 0; j < 7; j += 2)
			{
				double otherStartX = secondCorners[j];
				double otherStartY = secondCorners[j + 1];
				double otherEndX = secondCorners[(j + 2) % 8];
				double otherEndY = secondCorners[(j + 3) % 8];
				YPoint intersection = IntersectSegments(startX, startY, endX, endY, otherStartX, otherStartY, otherEndX, otherEndY);
				if (intersection != null)
				{
					points.Add(intersection);
				}
			}
		}
		// Edge crossings exclude segment endpoints, so corners lying inside the other rectangle
		// within 0.001 are added separately. Together these points are the vertices of the convex
		// intersection.
		for (int k = 0; k < 7; k += 2)
		{
			if (YOrientedRectangle.Contains(first, secondCorners[k], secondCorners[k + 1], 0.001))
			{
				points.Add(new YPoint(secondCorners[k], secondCorners[k + 1]));
			}
			if (YOrientedRectangle.Contains(second, firstCorners[k], firstCorners[k + 1], 0.001))
			{
				points.Add(new YPoint(firstCorners[k], firstCorners[k + 1]));
			}
		}
		// With no crossings and no contained corners the rectangles are apart, and the caller
		// scores 0.
		if (points.IsEmpty())
		{
			return null;
		}
		YPoint[] polygon = new YPoint[points.Count];
		int index = 0;
		ICursor cursor = points.Cursor();
		while (cursor.Ok)
		{
			polygon[index++] = (YPoint)cursor.Current;
			cursor.Next();
		}
		ArrayUtilities.SortArrayWithComparer(polygon, new PolygonAngleComparer(polygon));
		return polygon;
	}

	public static bool IsLeftOf(double x1, double y1, double x2, double y2)
	{
		// Tests whether the z component of the cross product is positive: (1, 0) and (0, 1) give 1
		// > 0, which is true.
		return x1 * y2 - y1 * x2 > 0.0;
	}

	internal static double ComputeSegmentOverlap(YOrientedRectangle rectangle, LineSegment segment)
	{
		if (IsAxisAligned(rectangle))
		{
			SetAxisAlignedBounds(rectangle);
			return ComputeRectangleSegmentOverlap(bounds.X, bounds.Y, bounds.Width, bounds.Height, segment.FirstEndPoint.X, segment.FirstEndPoint.Y, segment.SecondEndPoint.X, segment.SecondEndPoint.Y);
		}
		// With no contact within 0.001 the score is 0, and a touched rectangle of zero width and
		// height scores 1.
		if (!YOrientedRectangle.Intersects(rectangle, segment, 0.001))
		{
			return 0.0;
		}
		double width = rectangle.Width;
		double height = rectangle.Height;
		if (width == 0.0 && height == 0.0)
		{
			return 1.0;
		}
		YPoint center = rectangle.Center;
		// The distance from the center to the anchor is half the diagonal, the farthest any point
		// of the rectangle can lie from its center.
		double halfDiagonal = Distance(center.X, center.Y, rectangle.AnchorX, rectangle.AnchorY);
		double diagonal = Math.Sqrt(width * width + height * height);
		double y1 = segment.FirstEndPoint.Y;
		double x1 = segment.FirstEndPoint.X;
		double x2 = segment.SecondEndPoint.X;
		double y2 = segment.SecondEndPoint.Y;
		FillCorners(rectangle, cornerBuffer);
		YPoint[] intersections = ComputeSegmentIntersections(cornerBuffer, x1, y1, x2, y2);
		double startX;
		double startY;
		double endX;
		double endY;
		// The segment is known to touch the rectangle, so no boundary crossing means it lies
		// inside and is used whole. One crossing gives a piece from the inside endpoint to that
		// crossing, and two crossings bound the clipped piece.
		if (intersections == null)
		{
			startX = x1;
			startY = y1;
			endX = x2;
			endY = y2;
		}
		else if (intersections.Length == 1)
		{
			bool firstInside = YOrientedRectangle.Contains(rectangle, x1, y1, 0.001);
			startX = ((!firstInside) ? x2 : x1);
			startY = ((!firstInside) ? y2 : y1);
			endX = intersections[0].X;
			endY = intersections[0].Y;
		}
		else
		{
			startX = intersections[0].X;
			startY = intersections[0].Y;
			endX = intersections[1].X;
			endY = intersections[1].Y;
		}
		double lengthRatio = Distance(startX, startY, endX, endY) / diagonal;
		double centerCloseness = 1.0 - OrientedRectangleDistances.PointSegmentDistance(startX, endX, startY, endY, center.X, center.Y) / halfDiagonal;
		// Weighted mean of 3 parts closeness to the center and 1 part clipped length over the
		// diagonal. Example: a piece through the center that is half the diagonal long scores (3 *
		// 1 + 1 * 0.5) / 4 = 0.875.
		return (3.0 * centerCloseness + 1.0 * lengthRatio) / 4.0;
	}

	/// <summary>
	/// The corners are the anchor, the anchor plus up times height, that point plus the
	/// perpendicular (-upY, upX) times width, and the anchor plus that perpendicular. This cyclic
	/// walk makes consecutive pairs form edges. Example: anchor (0, 10), up (0, -1), width 4 and
	/// height 2 give (0, 10), (0, 8), (4, 8), (4, 10).
	/// </summary>
	private static void FillCorners(YOrientedRectangle rectangle, double[] corners)
	{
		double upX = rectangle.UpX;
		double upY = rectangle.UpY;
		double height = rectangle.Height;
		double width = rectangle.Width;
		double anchorX = rectangle.AnchorX;
		double anchorY = rectangle.AnchorY;
		double topLeftX = anchorX + upX * height;
		double topLeftY = anchorY + upY * height;
		double topRightX = anchorX + upX * height - upY * width;
		double topRightY = anchorY + upY * height + upX * width;
		double bottomRightX = anchorX - upY * width;
		double bottomRightY = anchorY + upX * width;
		corners[0] = anchorX;
		corners[1] = anchorY;
		corners[2] = topLeftX;
		corners[3] = topLeftY;
		corners[4] = topRightX;
		corners[5] = topRightY;
		corners[6] = bottomRightX;
		corners[7] = bottomRightY;
	}

	/// <summary>
	/// Uses the same cyclic corner order as FillCorners, for a plain box, so
	/// ComputeSegmentIntersections treats both alike.
	/// </summary>
	private static void FillRectangleCorners(double x, double y, double width, double height, double[] corners)
	{
		corners[0] = x;
		corners[1] = y;
		corners[2] = x;
		corners[3] = y + height;
		corners[4] = x + width;
		corners[5] = y + height;
		corners[6] = x + width;
		corners[7] = y;
	}

	/// <summary>
	/// Box counterpart of the oriented branch in ComputeSegmentOverlap, with the same clipping and
	/// the same 3 to 1 scoring.
	/// </summary>
	private static double ComputeRectangleSegmentOverlap(double x, double y, double width, double height, double x1, double y1, double x2, double y2)
	{
		if (!LineSegment.BoxIntersectsSegment(x, y, x + width, y + height, x1, y1, x2, y2))
		{
			return 0.0;
		}
		if (height == 0.0 && width == 0.0)
		{
			return 1.0;
		}
		double centerX = x + width * 0.5;
		double centerY = y + height * 0.5;
		// The distance from the center to the box's origin corner is half the diagonal.
		double halfDiagonal = Distance(centerX, centerY, x, y);
		double diagonal = Math.Sqrt(width * width + height * height);
		FillRectangleCorners(x, y, width, height, cornerBuffer);
		YPoint[] intersections = ComputeSegmentIntersections(cornerBuffer, x1, y1, x2, y2);
		double startX;
		double startY;
		double endX;
		double endY;
		if (intersections == null)
		{
			startX = x1;
			startY = y1;
			endX = x2;
			endY = y2;
		}
		else if (intersections.Length == 1)
		{
			bool firstInside = YRectangle.Contains(x, y, width, height, x1, y1, false);
			startX = ((!firstInside) ? x2 : x1);
			startY = ((!firstInside) ? y2 : y1);
			endX = intersections[0].X;
			endY = intersections[0].Y;
		}
		else
		{
			startX = intersections[0].X;
			startY = intersections[0].Y;
			endX = intersections[1].X;
			endY = intersections[1].Y;
		}
		double lengthRatio = Distance(startX, startY, endX, endY) / diagonal;
		double centerCloseness = 1.0 - OrientedRectangleDistances.PointSegmentDistance(startX, endX, startY, endY, centerX, centerY) / halfDiagonal;
		return (3.0 * centerCloseness + 1.0 * lengthRatio) / 4.0;
	}

	private static double Distance(double x1, double y1, double x2, double y2)
	{
		double dx = x1 - x2;
		double dy = y1 - y2;
		return Math.Sqrt(dx * dx + dy * dy);
	}

	/// <summary>
	/// Collects up to two points where the segment meets the boundary, and returns null when there
	/// are none. Each edge is first tested for a proper crossing. Failing that, a segment passing
	/// through a 0.02-wide box around the edge's start corner adds that corner, which catches
	/// corner hits that IntersectSegments excludes. Every corner starts one edge, so all four
	/// corners get checked.
	/// </summary>
	private static YPoint[] ComputeSegmentIntersections(double[] corners, double x1, double y1, double x2, double y2)
	{
		YList points = new YList();
		double tolerance = 0.01;
		for (int i = 0; i < corners.Length; i += 2)
		{
			double cornerX = corners[i];
			double cornerY = corners[i + 1];
			int next = (i + 2) % corners.Length;
			double nextX = corners[next];
			double nextY = corners[next + 1];
			YPoint intersection = IntersectSegments(cornerX, cornerY, nextX, nextY, x1, y1, x2, y2);
			if (intersection != null)
			{
				points.Add(intersection);
			}
			else if (LineSegment.BoxIntersectsSegment(cornerX - tolerance, cornerY - tolerance, cornerX - tolerance + 2.0 * tolerance, cornerY - tolerance + 2.0 * tolerance, x1, y1, x2, y2))
			{
				points.Add(new YPoint(cornerX, cornerY));
			}
			if (points.Count == 2)
			{
				break;
			}
		}
		if (points.IsEmpty())
		{
			return null;
		}
		YPoint[] result = new YPoint[points.Count];
		int index = 0;
		ICursor cursor = points.Cursor();
		while (cursor.Ok)
		{
			result[index++] = (YPoint)cursor.Current;
			cursor.Next();
		}
		return result;
	}

	private static YPoint IntersectSegments(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
	{
		// Verticality is judged within 1e-8. If the second segment is vertical, the two segments
		// swap, so a vertical one always sits in x1 to y2.
		bool firstVertical = Math.Abs(x1 - x2) < IntersectionEpsilon;
		bool secondVertical = Math.Abs(x3 - x4) < IntersectionEpsilon;
		if (secondVertical)
		{
			double tempX1 = x1;
			x1 = x3;
			x3 = tempX1;
			double tempY1 = y1;
			y1 = y3;
			y3 = tempY1;
			double tempX2 = x2;
			x2 = x4;
			x4 = tempX2;
			double tempY2 = y2;
			y2 = y4;
			y4 = tempY2;
		}
		if (secondVertical || firstVertical)
		{
			// The vertical x must lie strictly inside the other segment's x range. For two
			// vertical segments that range is under 2e-8 wide, so nothing passes.
			if (!IsBetweenX(x3, x4, x1))
			{
				return null;
			}
			double slope = Slope(x3, y3, x4, y4);
			if (!double.IsInfinity(slope) && !double.IsNaN(slope))
			{
				double intercept = Intercept(x3, y3, x4, y4, slope);
				if (!double.IsInfinity(intercept) && !double.IsNaN(intercept))
				{
					// This is the y on the other line at x1, and it must fall strictly inside the
					// vertical segment's y span.
					double y = intercept + slope * x1;
					if (!IsBetweenY(y1, y2, y))
					{
						return null;
					}
					return new YPoint(x1, y);
				}
				return null;
			}
			return null;
		}
		double firstSlope = Slope(x1, y1, x2, y2);
		double secondSlope = Slope(x3, y3, x4, y4);
		// Exactly equal slopes, including those of collinear segments, give no point.
		if (firstSlope == secondSlope)
		{
			return null;
		}
		double firstIntercept = Intercept(x1, y1, x2, y2, firstSlope);
		// Solves m1 x + b1 = m2 x + b2. Example: segments (0, 0)-(4, 4) and (0, 4)-(4, 0) give x =
		// (4 - 0) / (1 + 1) = 2, and the point is (2, 2).
		double x = (Intercept(x3, y3, x4, y4, secondSlope) - firstIntercept) / (firstSlope - secondSlope);
		// The point lies on both lines, so checking that it falls strictly inside both x ranges is
		// enough.
		if (IsBetweenX(x1, x2, x) && IsBetweenX(x3, x4, x))
		{
			return new YPoint(x, x * firstSlope + firstIntercept);
		}
		return null;
	}

	private static bool IsBetweenX(double bound1, double bound2, double value)
	{
		// Strict, with a 1e-8 margin on each side, in either bound order. Bounds 0 and 10 reject 0
		// and 5e-9 but accept 1, and equal bounds accept nothing.
		if (!(bound1 < bound2))
		{
			return value > bound2 + IntersectionEpsilon && value < bound1 - IntersectionEpsilon;
		}
		return value > bound1 + IntersectionEpsilon && value < bound2 - IntersectionEpsilon;
	}

	private static bool IsBetweenY(double bound1, double bound2, double value)
	{
		if (!(bound1 < bound2))
		{
			return value > bound2 + IntersectionEpsilon && value < bound1 - IntersectionEpsilon;
		}
		return value > bound1 + IntersectionEpsilon && value < bound2 - IntersectionEpsilon;
	}

	private static double Slope(double x1, double y1, double x2, double y2)
	{
		// A vertical segment gets the largest finite double instead of an infinity: positive when
		// y rises and negative otherwise.
		if (x1 == x2)
		{
			if (!(y1 < y2))
			{
				return double.MinValue;
			}
			return double.MaxValue;
		}
		return (y2 - y1) / (x2 - x1);
	}

	private static double Intercept(double x1, double y1, double x2, double y2, double slope)
	{
		if (x1 == x2)
		{
			// A vertical segment has no intercept, so NaN is returned.
			return double.NaN;
		}
		return y1 - x1 * slope;
	}
}
