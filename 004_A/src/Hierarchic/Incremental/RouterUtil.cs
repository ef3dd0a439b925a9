/*
 * Computes distances between axis-aligned rectangles, oriented rectangles, line segments and
 * points, returning 0 when the shapes meet. An oriented rectangle whose up vector is a unit axis
 * vector is converted to an axis-aligned rectangle first. Any other oriented rectangle is treated
 * as the corner polygon from OrientedRectangle.CalcPoints. Every non-touching case comes down to
 * segment-to-point distance, which the last method computes by projection.
 */
using System;

namespace Hierarchic.Incremental
{
	/// <summary>
	/// Distance computations between rectangles, oriented rectangles, line segments and points.
	/// </summary>
	internal sealed class RouterUtil
	{
		private RouterUtil()
		{
		}

		private static bool isOrthogonal(OrientedRectangle rect)
		{
			// Only exact unit up vectors count; an up vector such as (0.001, -1) takes the polygon
			// path.
			return (rect.UpX == 0 && rect.UpY == -1) || (rect.UpX == 0 && rect.UpY == 1) ||
				(rect.UpX == -1 && rect.UpY == 0) || (rect.UpX == 1 && rect.UpY == 0);
		}

		private static YRectangle toRectangle(OrientedRectangle rect)
		{
			double x;
			double y;
			double width;
			double height;
			// Up (0, -1) is upright with the anchor at the bottom-left. Example: anchor (10, 50),
			// width 30 and height 20 give x 10, y 30, size 30 by 20.
			if (rect.UpX == 0 && rect.UpY == -1)
			{
				x = rect.AnchorX;
				y = rect.AnchorY - rect.Height;
				width = rect.Width;
				height = rect.Height;
			}
			else if (rect.UpX == 0 && rect.UpY == 1)
			{
				x = rect.AnchorX - rect.Width;
				y = rect.AnchorY;
				width = rect.Width;
				height = rect.Height;
			}
			else if (rect.UpX == 1 && rect.UpY == 0)
			{
				x = rect.AnchorX;
				y = rect.AnchorY;
				// A sideways up vector swaps width and height in the resulting box.
				width = rect.Height;
				height = rect.Width;
			}
			else if (rect.UpX == -1 && rect.UpY == 0)
			{
				x = rect.AnchorX - rect.Height;
				y = rect.AnchorY - rect.Width;
				width = rect.Height;
				height = rect.Width;
			}
			else
			{
				// Any other up vector yields null; callers check isOrthogonal first.
				return null;
			}
			return new YRectangle(x, y, width, height);
		}

		internal static double distance(YRectangle rect, OrientedRectangle oriented)
		{
			if (isOrthogonal(oriented))
			{
				return distance(rect, toRectangle(oriented));
			}
			// Overlap is tested with a tolerance of 0.001 before any measuring.
			if (OrientedRectangle.Intersects(oriented, rect, 0.001))
			{
				return 0;
			}
			return distance(rect, OrientedRectangle.CalcPoints(oriented));
		}

		internal static double distance(YRectangle first, YRectangle second)
		{
			if (YRectangle.Intersects(first, second))
			{
				return 0;
			}
			// Gap along each axis, 0 where the intervals overlap. Example: x ranges [0, 10] and
			// [15, 20] give 5, y ranges [0, 10] and [13, 20] give 3, and the result is the square
			// root of 34, about 5.83.
			double vertical = axisDistance(first, second, false);
			double horizontal = axisDistance(first, second, true);
			return Node.Arithmetic.Sqrt(vertical * vertical + horizontal * horizontal, 968, 'Ϭ');
		}

		private static double axisDistance(YRectangle first, YRectangle second, bool horizontal)
		{
			double min1 = horizontal ? first.X : first.Y;
			double max1 = horizontal ? first.X + ((YDimension)first).Width : first.Y + ((YDimension)first).Height;
			double min2 = horizontal ? second.X : second.Y;
			double max2 = horizontal ? second.X + ((YDimension)second).Width : second.Y + ((YDimension)second).Height;
			return intervalDistance(min1, max1, min2, max2);
		}

		private static double intervalDistance(double min1, double max1, double min2, double max2)
		{
			if (max2 < min1)
			{
				// This gap is negative, which does not matter because distance squares it.
				return max2 - min1;
			}
			if (max1 < min2)
			{
				return min2 - max1;
			}
			return 0;
		}

		private static double distance(LineSegment first, LineSegment second)
		{
			if (LineSegment.GetIntersection(first, second) != null)
			{
				return 0;
			}
			// Segments that do not cross always have their closest pair at an endpoint, so the
			// four endpoint-to-segment distances cover every case.
			double result = distance(first, second.First);
			result = NumberUtil.Min(result, distance(first, second.Second), 'ǈ', 'ƭ');
			result = NumberUtil.Min(result, distance(second, first.First), 'ƙ', 'Ǽ');
			result = Math.Min(result, distance(second, first.Second));
			return result;
		}

		private static double distance(YRectangle rect, YPoint[] points)
		{
			YPoint topLeft = rect.Location;
			YPoint bottomLeft = new YPoint(topLeft.x, topLeft.y + ((YDimension)rect).Height);
			YPoint bottomRight = new YPoint(bottomLeft.x + ((YDimension)rect).Width, bottomLeft.y);
			YPoint topRight = new YPoint(bottomRight.x, topLeft.y);
			LineSegment[] sides = new LineSegment[]
			{
				new LineSegment(topLeft, bottomLeft),
				new LineSegment(topRight, bottomRight),
				new LineSegment(topLeft, topRight),
				new LineSegment(bottomLeft, bottomRight)
			};
			double result = double.MaxValue;
			for (int i = 0; i < points.Length; i++)
			{
				// The polygon's edges wrap from the last point back to the first; with no points
				// the result stays double.MaxValue.
				LineSegment segment = new LineSegment(points[i], points[(i + 1) % points.Length]);
				for (int j = 0; j < sides.Length; j++)
				{
					result = NumberUtil.Min(result, distance(segment, sides[j]), 'Ϩ', '\u038D');
				}
			}
			return result;
		}

		internal static double distance(OrientedRectangle rect, YPoint point)
		{
			if (isOrthogonal(rect))
			{
				return distance(toRectangle(rect), point);
			}
			if (OrientedRectangle.Contains(rect, point, 0.001))
			{
				return 0;
			}
			YPoint[] corners = OrientedRectangle.CalcPoints(rect);
			double result = double.MaxValue;
			for (int i = 0; i < corners.Length; i++)
			{
				LineSegment segment = new LineSegment(corners[i], corners[(i + 1) % corners.Length]);
				result = NumberUtil.Min(result, distance(segment, point), 'ƅ', 'Ǡ');
			}
			return result;
		}

		private static double distance(YRectangle rect, YPoint point)
		{
			if (rect.Contains(point))
			{
				return 0;
			}
			// Outside the rectangle, the result is the smallest of the distances to its four
			// sides.
			YPoint topLeft = rect.Location;
			YPoint bottomLeft = new YPoint(topLeft.x, topLeft.y + ((YDimension)rect).Height);
			YPoint bottomRight = new YPoint(bottomLeft.x + ((YDimension)rect).Width, bottomLeft.y);
			YPoint topRight = new YPoint(bottomRight.x, topLeft.y);
			double result = double.MaxValue;
			result = NumberUtil.Min(result, distance(new LineSegment(topLeft, bottomLeft), point), 'ɯ', 'Ȋ');
			result = NumberUtil.Min(result, distance(new LineSegment(topRight, bottomRight), point), 'ɽ', 'Ș');
			result = NumberUtil.Min(result, distance(new LineSegment(topLeft, topRight), point), 'ǅ', 'Ơ');
			result = Math.Min(result, distance(new LineSegment(bottomLeft, bottomRight), point));
			return result;
		}

		internal static double distance(LineSegment segment, YPoint point)
		{
			double x1 = segment.First.x;
			double x2 = segment.Second.x;
			double y1 = segment.First.y;
			double y2 = segment.Second.y;
			double px = point.X;
			double py = point.Y;
			// Shifts everything so the segment starts at the origin: x2, y2 become the segment
			// vector and px, py the point's offset.
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			double projection = 0;
			double dot = px * x2 + py * y2;
			// If the point projects before the start, projection stays 0 and the result is the
			// distance to the first endpoint. Otherwise the offset is flipped to run from the
			// point to the end; a nonpositive dot then means the point lies past the end, and the
			// result is its distance to that end.
			if (dot > 0)
			{
				px = x2 - px;
				py = y2 - py;
				dot = px * x2 + py * y2;
				if (dot <= 0)
				{
					projection = 0;
				}
				else
				{
					// Squared length of the projection onto the segment, subtracted below to leave
					// the squared perpendicular distance. Example: segment (0,0)-(10,0) and point
					// (4,3) give dot 40, flipped offset (6,-3), dot 60, projection 3600 / 100 =
					// 36, squared 36 + 9 - 36 = 9, distance 3.
					projection = dot * dot / (x2 * x2 + y2 * y2);
				}
			}
			double squared = px * px + py * py - projection;
			// Rounding can make the difference slightly negative, so it is clamped to 0. A
			// zero-length segment never reaches the division, because its first dot is 0.
			if (squared < 0)
			{
				return 0;
			}
			return Node.Arithmetic.Sqrt(squared, 749, 'ˉ');
		}
	}
}
