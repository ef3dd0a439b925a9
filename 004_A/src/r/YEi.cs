/*
 * Computes distances between rectangles, rotated shapes, segments and points, and returns 0 where
 * the inputs meet. A shape whose (S, n) vector is one of the four axis units is first turned into
 * an axis-aligned Yq. Any other shape falls back to its corner polygon from ti.at and the smallest
 * edge-to-edge or edge-to-point distance.
 */
using System;
using y.geom;
namespace r
{
	internal sealed class YEi
	{
		internal static char[] OL;
		private YEi()
		{
		}
		private static bool IsAxisParallel(ti shape)
		{
			// True only for the exact vectors (0, ±1) and (±1, 0), so a nearly axis-aligned vector
			// takes the polygon path.
			return shape.S == 0.0 && shape.n == -1.0 || shape.S == 0.0 && shape.n == 1.0 || (shape.S == -1.0 && shape.n == 0.0 || (shape.S == 1.0 && shape.n == 0.0));
		}
		private static Yq ToRectangle(ti shape)
		{
			// Each orientation anchors the box differently at (g, B): o and H swap roles for the
			// horizontal vectors, and every case except (1, 0) shifts the anchor back by one
			// extent.
			if (shape.S == 0.0 && shape.n == -1.0)
			{
				double x = shape.g;
				double y = shape.B - shape.H;
				double width = shape.o;
				double height = shape.H;
				return new Yq(x, y, width, height);
			}
			if (shape.S == 0.0 && shape.n == 1.0)
			{
				double x = shape.g - shape.o;
				double y = shape.B;
				double width = shape.o;
				double height = shape.H;
				return new Yq(x, y, width, height);
			}
			if (shape.S == -1.0 && shape.n == 0.0)
			{
				double x = shape.g - shape.H;
				double y = shape.B - shape.o;
				double width = shape.H;
				double height = shape.o;
				return new Yq(x, y, width, height);
			}
			if (shape.S == 1.0 && shape.n == 0.0)
			{
				double x = shape.g;
				double y = shape.B;
				double width = shape.H;
				double height = shape.o;
				return new Yq(x, y, width, height);
			}
			return null;
		}
		internal static double Y(Yq rectangle, ti shape)
		{
			if (YEi.IsAxisParallel(shape))
			{
				return YEi.j(rectangle, YEi.ToRectangle(shape));
			}
			// Edge-to-edge distances alone would not give 0 for a shape lying wholly inside the
			// rectangle, so the ti.N test at tolerance 0.001 runs first.
			if (ti.N(shape, rectangle, 0.001))
			{
				return 0.0;
			}
			return YEi.RectanglePolygonDistance(rectangle, ti.at(shape));
		}
		internal static double j(Yq first, Yq second)
		{
			if (Yq.t(first, second))
			{
				return 0.0;
			}
			// A gap may be negative, but it is squared before Vf.g, so only its size counts.
			double dx = YEi.GapOnAxis(first, second, false);
			double dy = YEi.GapOnAxis(first, second, true);
			return Vf.g(dx * dx + dy * dy, 1014, 896);
		}
		private static double GapOnAxis(Yq first, Yq second, bool vertical)
		{
			double firstStart;
			if (vertical)
			{
				firstStart = first.M;
			}
			else
			{
				firstStart = first.W;
			}
			double firstEnd;
			if (vertical)
			{
				firstEnd = first.M + first.k;
			}
			else
			{
				firstEnd = first.W + ((Ya)first).B;
			}
			double secondStart;
			if (vertical)
			{
				secondStart = second.M;
			}
			else
			{
				secondStart = second.W;
			}
			double secondEnd;
			if (vertical)
			{
				secondEnd = second.M + second.k;
			}
			else
			{
				secondEnd = second.W + ((Ya)second).B;
			}
			return YEi.Gap(firstStart, firstEnd, secondStart, secondEnd);
		}
		private static double Gap(double firstStart, double firstEnd, double secondStart, double secondEnd)
		{
			// Signed gap between two intervals, which is 0 when they overlap or touch. First [0,
			// 10] with second [15, 20] gives 5; with second [-8, -3] it gives -3.
			if (secondEnd < firstStart)
			{
				return secondEnd - firstStart;
			}
			if (firstEnd < secondStart)
			{
				return secondStart - firstEnd;
			}
			return 0.0;
		}
		private static double SegmentDistance(Yf first, Yf second)
		{
			// For segments that do not cross, the closest pair of points always includes an
			// endpoint, so four endpoint-to-segment distances suffice.
			if (Yf.I(first, second) != null)
			{
				return 0.0;
			}
			double distance = YEi.o(first, second.g);
			distance = sq.d(distance, YEi.o(first, second.w), 664, 721);
			distance = sq.d(distance, YEi.o(second, first.g), 837, 780);
			distance = Math.Min(distance, YEi.o(second, first.w));
			return distance;
		}
		private static double RectanglePolygonDistance(Yq rectangle, YN[] polygon)
		{
			YN corner = rectangle.J;
			YN lowerLeft = new YN(corner.be, corner.T + ((Ya)rectangle).B);
			YN lowerRight = new YN(lowerLeft.be + rectangle.k, lowerLeft.T);
			YN upperRight = new YN(lowerRight.be, corner.T);
			Yf[] sides = new Yf[]
			{
				new Yf(corner, lowerLeft),
				new Yf(upperRight, lowerRight),
				new Yf(corner, upperRight),
				new Yf(lowerLeft, lowerRight)
			};
			checked
			{
				// Starts at double.MaxValue, which is also the result for an empty polygon. The
				// modulo closes the polygon by pairing the last corner with the first.
				double result = unchecked(1.7976931348623157E+308);
				int index = 0;
				while (index < polygon.Length)
				{
					Yf edge = new Yf(polygon[index], polygon[(index + 1) % polygon.Length]);
					int sideIndex = 0;
					while (sideIndex < sides.Length)
					{
						result = sq.d(result, YEi.SegmentDistance(edge, sides[sideIndex]), 505, 432);
						sideIndex++;
					}
					index++;
				}
				return result;
			}
		}
		internal static double G(ti shape, YN point)
		{
			if (YEi.IsAxisParallel(shape))
			{
				return YEi.RectanglePointDistance(YEi.ToRectangle(shape), point);
			}
			// Without this test, a point inside the shape would get its distance to the nearest
			// border edge.
			if (ti.J(shape, point, 0.001))
			{
				return 0.0;
			}
			YN[] corners = ti.at(shape);
			checked
			{
				double result = unchecked(1.7976931348623157E+308);
				int index = 0;
				while (index < corners.Length)
				{
					Yf edge = new Yf(corners[index], corners[(index + 1) % corners.Length]);
					result = sq.d(result, YEi.o(edge, point), 465, 408);
					index++;
				}
				return result;
			}
		}
		private static double RectanglePointDistance(Yq rectangle, YN point)
		{
			if (rectangle.QE(point))
			{
				return 0.0;
			}
			YN corner = rectangle.J;
			YN lowerLeft = new YN(corner.be, corner.T + ((Ya)rectangle).B);
			YN lowerRight = new YN(lowerLeft.be + rectangle.k, lowerLeft.T);
			YN upperRight = new YN(lowerRight.be, corner.T);
			double distance = 1.7976931348623157E+308;
			Yf leftSide = new Yf(corner, lowerLeft);
			distance = sq.d(distance, YEi.o(leftSide, point), 210, 155);
			Yf rightSide = new Yf(upperRight, lowerRight);
			distance = sq.d(distance, YEi.o(rightSide, point), 796, 853);
			Yf topSide = new Yf(corner, upperRight);
			distance = sq.d(distance, YEi.o(topSide, point), 969, 896);
			Yf bottomSide = new Yf(lowerLeft, lowerRight);
			return Math.Min(distance, YEi.o(bottomSide, point));
		}
		internal static double o(Yf segment, YN point)
		{
			double startX = segment.g.be;
			double endX = segment.w.be;
			double startY = segment.g.T;
			double endY = segment.w.T;
			double px = point.V;
			double py = point.S;
			// Coordinates are taken relative to the start. A dot of 0 or less means the point is
			// not past the start, so the projection stays 0 and the distance is to the start. A
			// second dot against the end vector catches points past the end the same way.
			endX -= startX;
			endY -= startY;
			px -= startX;
			py -= startY;
			double projection = 0.0;
			double dot = px * endX + py * endY;
			if (dot > 0.0)
			{
				px = endX - px;
				py = endY - py;
				dot = px * endX + py * endY;
				if (dot <= 0.0)
				{
					projection = 0.0;
				}
				else
				{
					// The squared perpendicular distance is |end - point|² minus the squared
					// projection. Segment (0,0)-(10,0) and point (4,3) give 36 + 9 - 3600/100 = 9.
					// A zero-length segment never reaches this division, since its first dot is 0.
					projection = dot * dot / (endX * endX + endY * endY);
				}
			}
			double distanceSquared = px * px + py * py - projection;
			// Rounding can leave the difference slightly negative, so it is clamped to 0.
			if (distanceSquared < 0.0)
			{
				return 0.0;
			}
			return Vf.g(distanceSquared, 373, 259);
		}
	}
}
