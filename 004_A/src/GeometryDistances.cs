/*
 * Measures shortest Euclidean distances between axis-aligned rectangles, oriented boxes, points
 * and line segments. Boxes whose up vector is one of the four unit axis directions are turned into
 * plain rectangles so the cheaper rectangle formulas apply. Tilted boxes are first tested for
 * overlap or containment with a small tolerance, then measured edge by edge through their four
 * corner points. Every edge-based result comes down to PointToLineDistance, which gives a point's
 * distance to a finite segment.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal static class GeometryDistances
{
	/// <summary>
	/// Tolerance passed to the oriented-box overlap and containment tests.
	/// </summary>
	private const double Epsilon = 0.001;

	/// <summary>
	/// Uses exact floating-point comparison, so an up vector of (0.0001, -1) counts as tilted.
	/// </summary>
	private static bool IsAxisParallel(YOrientedRectangle box)
	{
		if ((box.UpX == 0.0 && box.UpY == -1.0) || (box.UpX == 0.0 && box.UpY == 1.0) || (box.UpX == -1.0 && box.UpY == 0.0))
		{
			return true;
		}
		return box.UpX == 1.0 && box.UpY == 0.0;
	}

	/// <summary>
	/// Returns null for a tilted box, so callers check IsAxisParallel first. For up (0,-1) the
	/// anchor is the lower-left corner and the box spans AnchorY - Height to AnchorY. For the
	/// sideways up vectors (±1,0) width and height trade places.
	/// </summary>
	private static YRectangle ToRectangle(YOrientedRectangle box)
	{
		double x;
		double y;
		double height;
		double width;
		if (box.UpX == 0.0 && box.UpY == -1.0)
		{
			x = box.AnchorX;
			y = box.AnchorY - box.Height;
			height = box.Height;
			width = box.Width;
		}
		else if (box.UpX == 0.0 && box.UpY == 1.0)
		{
			x = box.AnchorX - box.Width;
			y = box.AnchorY;
			height = box.Height;
			width = box.Width;
		}
		else if (box.UpX == 1.0 && box.UpY == 0.0)
		{
			x = box.AnchorX;
			y = box.AnchorY;
			height = box.Width;
			width = box.Height;
		}
		else
		{
			if (box.UpX != -1.0 || box.UpY != 0.0)
			{
				return null;
			}
			x = box.AnchorX - box.Height;
			y = box.AnchorY - box.Width;
			height = box.Width;
			width = box.Height;
		}
		return new YRectangle(x, y, width, height);
	}

	/// <summary>
	/// Overlap is settled before the edge walk because DistanceToPolygon compares only edges and
	/// would report a positive distance for a rectangle lying wholly inside the box.
	/// </summary>
	internal static double DistanceToOrientedRectangle(YRectangle rect, YOrientedRectangle box)
	{
		if (IsAxisParallel(box))
		{
			return DistanceBetweenRectangles(rect, ToRectangle(box));
		}
		if (YOrientedRectangle.Intersects(box, rect, Epsilon))
		{
			return 0.0;
		}
		return DistanceToPolygon(rect, YOrientedRectangle.CalcPoints(box));
	}

	/// <summary>
	/// Combines the per-axis gaps, each zero when the intervals overlap. Example: [0,10]x[0,10] and
	/// [13,20]x[14,20] give dx 3 and dy 4, so the result is 5.
	/// </summary>
	internal static double DistanceBetweenRectangles(YRectangle first, YRectangle second)
	{
		if (YRectangle.Intersects(first, second))
		{
			return 0.0;
		}
		double dy = AxisGap(first, second, horizontal: false);
		double dx = AxisGap(first, second, horizontal: true);
		return Math.Sqrt(dy * dy + dx * dx);
	}

	/// <summary>
	/// Takes the minimum over the box's four edges. This relies on CalcPoints returning exactly
	/// four corners in edge order.
	/// </summary>
	internal static double DistanceToSegment(YOrientedRectangle box, LineSegment segment)
	{
		YPoint[] array = YOrientedRectangle.CalcPoints(box);
		return Math.Min(Math.Min(Math.Min(DistanceBetweenSegments(new LineSegment(array[0], array[1]), segment), DistanceBetweenSegments(new LineSegment(array[1], array[2]), segment)), DistanceBetweenSegments(new LineSegment(array[2], array[3]), segment)), DistanceBetweenSegments(new LineSegment(array[3], array[0]), segment));
	}

	private static double AxisGap(YRectangle first, YRectangle second, bool horizontal)
	{
		double min = (horizontal ? first.X : first.Y);
		double bound = (horizontal ? (first.X + first.Width) : (first.Y + first.Height));
		double min2 = (horizontal ? second.X : second.Y);
		double bound2 = (horizontal ? (second.X + second.Width) : (second.Y + second.Height));
		return IntervalGap(min, bound, min2, bound2);
	}

	/// <summary>
	/// The first branch yields a negative gap. That is harmless here because callers only square
	/// the result.
	/// </summary>
	private static double IntervalGap(double min1, double max1, double min2, double max2)
	{
		if (max2 < min1)
		{
			return max2 - min1;
		}
		if (max1 < min2)
		{
			return min2 - max1;
		}
		return 0.0;
	}

	/// <summary>
	/// Minimum of the four endpoint-to-other-segment distances. It does not test for crossing, so
	/// crossing segments still report a positive value.
	/// </summary>
	private static double SegmentsDistance(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
	{
		return Math.Min(Math.Min(Math.Min(PointToLineDistance(x1, x2, y1, y2, x3, y3), PointToLineDistance(x1, x2, y1, y2, x4, y4)), PointToLineDistance(x3, x4, y3, y4, x1, y1)), PointToLineDistance(x3, x4, y3, y4, x2, y2));
	}

	private static double DistanceBetweenSegments(LineSegment first, LineSegment second)
	{
		if (LineSegment.GetIntersection(first, second) != null)
		{
			return 0.0;
		}
		return Math.Min(Math.Min(Math.Min(SegmentPointDistance(first, second.FirstEndPoint), SegmentPointDistance(first, second.SecondEndPoint)), SegmentPointDistance(second, first.FirstEndPoint)), SegmentPointDistance(second, first.SecondEndPoint));
	}

	/// <summary>
	/// Compares every polygon edge, with the last point wrapping back to the first, against the
	/// rectangle's left, right, top and bottom sides.
	/// </summary>
	private static double DistanceToPolygon(YRectangle rect, YPoint[] points)
	{
		double x = rect.X;
		double y = rect.Y;
		double right = rect.X + rect.Width;
		double bottom = rect.Y + rect.Height;
		double min = double.MaxValue;
		for (int i = 0; i < points.Length; i++)
		{
			YPoint yPoint = points[i];
			YPoint yPoint2 = points[(i + 1) % points.Length];
			min = Math.Min(min, SegmentsDistance(yPoint.X, yPoint.Y, yPoint2.X, yPoint2.Y, x, y, x, bottom));
			min = Math.Min(min, SegmentsDistance(yPoint.X, yPoint.Y, yPoint2.X, yPoint2.Y, right, y, right, bottom));
			min = Math.Min(min, SegmentsDistance(yPoint.X, yPoint.Y, yPoint2.X, yPoint2.Y, x, y, right, y));
			min = Math.Min(min, SegmentsDistance(yPoint.X, yPoint.Y, yPoint2.X, yPoint2.Y, x, bottom, right, bottom));
		}
		return min;
	}

	internal static double DistanceToPoint(YOrientedRectangle box, YPoint point)
	{
		if (IsAxisParallel(box))
		{
			return RectanglePointDistance(ToRectangle(box), point);
		}
		if (YOrientedRectangle.Contains(box, point, Epsilon))
		{
			return 0.0;
		}
		YPoint[] array = YOrientedRectangle.CalcPoints(box);
		double min = double.MaxValue;
		for (int i = 0; i < array.Length; i++)
		{
			YPoint yPoint = array[i];
			YPoint yPoint2 = array[(i + 1) % array.Length];
			min = Math.Min(min, PointToLineDistance(yPoint.X, yPoint2.X, yPoint.Y, yPoint2.Y, point.X, point.Y));
		}
		return min;
	}

	/// <summary>
	/// The leading double.MaxValue is only the seed of the minimum over the four sides.
	/// </summary>
	private static double RectanglePointDistance(YRectangle rect, YPoint point)
	{
		if (rect.Contains(point))
		{
			return 0.0;
		}
		return Math.Min(Math.Min(Math.Min(Math.Min(double.MaxValue, PointToLineDistance(rect.X, rect.X, rect.Y, rect.Y + rect.Height, point.X, point.Y)), PointToLineDistance(rect.X + rect.Width, rect.X + rect.Width, rect.Y, rect.Y + rect.Height, point.X, point.Y)), PointToLineDistance(rect.X, rect.X + rect.Width, rect.Y, rect.Y, point.X, point.Y)), PointToLineDistance(rect.X, rect.X + rect.Width, rect.Y + rect.Height, rect.Y + rect.Height, point.X, point.Y));
	}

	/// <summary>
	/// Note the argument order: both x values come first, then both y values. After shifting to
	/// x1,y1, a non-positive dot product means the point lies before the start, so the result is
	/// its distance to the start. Otherwise it re-projects from the far end and subtracts the
	/// squared projection. Example: segment (0,0)-(10,0) and point (5,3) give 25+9-25, so 3; point
	/// (12,0) falls past the end and gives 2.
	/// </summary>
	internal static double PointToLineDistance(double x1, double x2, double y1, double y2, double px, double py)
	{
		x2 -= x1;
		y2 -= y1;
		px -= x1;
		py -= y1;
		double projected = 0.0;
		double dot = px * x2 + py * y2;
		if (dot > 0.0)
		{
			px = x2 - px;
			py = y2 - py;
			dot = px * x2 + py * y2;
			projected = ((!(dot > 0.0)) ? 0.0 : (dot * dot / (x2 * x2 + y2 * y2)));
		}
		double val = px * px + py * py - projected;
		// Guards against rounding driving the squared distance slightly negative before Sqrt.
		if (val < 0.0)
		{
			return 0.0;
		}
		return Math.Sqrt(val);
	}

	internal static double SegmentPointDistance(LineSegment segment, YPoint point)
	{
		double x1 = segment.FirstEndPoint.X;
		double x2 = segment.SecondEndPoint.X;
		double y1 = segment.FirstEndPoint.Y;
		double y2 = segment.SecondEndPoint.Y;
		double px = point.X;
		double py = point.Y;
		return PointToLineDistance(x1, x2, y1, y2, px, py);
	}
}
