/*
 * Computes shortest distances between Lk rectangles, NQ shapes, LO points and LT segments. An NQ
 * whose (t, L) direction is a unit axis vector becomes an Lk and is measured with interval gaps.
 * Any other NQ is treated as the corner polygon from NQ.B and measured edge by edge through o, the
 * point-to-segment distance. Each path returns 0 early when its overlap test (Lk.s, NQ.G, NQ.s,
 * Lk.a or LT.o) reports a hit.
 */
using System;
using OL;

namespace i
{
	internal sealed class LBN
	{
		private LBN ()
		{
		}

		/// <summary>
		/// True only for the directions (0,-1), (0,1), (-1,0) and (1,0).
		/// </summary>
		static bool IsAxisParallel (NQ shape)
		{
			return shape.t == 0 && shape.L == -1 || shape.t == 0 && shape.L == 1 || shape.t == -1 && shape.L == 0 || shape.t == 1 && shape.L == 0;
		}

		/// <summary>
		/// N is the extent along the direction and a the extent across it, and (y, u) is moved to
		/// the top-left corner: t=0, L=-1 with y=10, u=50, a=20, N=30 gives (10, 20, 20, 30). Other
		/// directions give null, so callers test IsAxisParallel first.
		/// </summary>
		static Lk ToRectangle (NQ shape)
		{
			if (shape.t == 0 && shape.L == -1)
			{
				double x = shape.y;
				double y = shape.u - shape.N;
				double width = shape.a;
				double height = shape.N;
				return new Lk(x, y, width, height);
			}
			if (shape.t == 0 && shape.L == 1)
			{
				double x = shape.y - shape.a;
				double y = shape.u;
				double width = shape.a;
				double height = shape.N;
				return new Lk(x, y, width, height);
			}
			if (shape.t == 1 && shape.L == 0)
			{
				double x = shape.y;
				double y = shape.u;
				double width = shape.N;
				double height = shape.a;
				return new Lk(x, y, width, height);
			}
			if (shape.t == -1 && shape.L == 0)
			{
				double x = shape.y - shape.N;
				double y = shape.u - shape.a;
				double width = shape.N;
				double height = shape.a;
				return new Lk(x, y, width, height);
			}
			return null;
		}

		internal static double f (Lk rectangle, NQ shape)
		{
			if (IsAxisParallel(shape))
			{
				return r(rectangle, ToRectangle(shape));
			}
			if (NQ.G(shape, rectangle, 0.001))
			{
				return 0;
			}
			return PolygonDistance(rectangle, NQ.B(shape));
		}

		/// <summary>
		/// Otherwise eT.i receives the sum of the squared axis gaps; gaps 3 and 4 give eT.i(25).
		/// </summary>
		internal static double r (Lk first, Lk second)
		{
			if (Lk.s(first, second))
			{
				return 0;
			}
			double verticalGap = AxisGap(first, second, false);
			double horizontalGap = AxisGap(first, second, true);
			return eT.i(verticalGap * verticalGap + horizontalGap * horizontalGap, 'ʤ', 761);
		}

		static double AxisGap (Lk first, Lk second, bool horizontal)
		{
			double firstStart;
			if (horizontal)
			{
				firstStart = first.m;
			}
			else
			{
				firstStart = first.R;
			}
			double firstEnd;
			if (horizontal)
			{
				firstEnd = first.m + ((LP) first).r;
			}
			else
			{
				firstEnd = first.R + first.d;
			}
			double secondStart;
			if (horizontal)
			{
				secondStart = second.m;
			}
			else
			{
				secondStart = second.R;
			}
			double secondEnd;
			if (horizontal)
			{
				secondEnd = second.m + ((LP) second).r;
			}
			else
			{
				secondEnd = second.R + second.d;
			}
			double gap = IntervalGap(firstStart, firstEnd, secondStart, secondEnd);
			return gap;
		}

		/// <summary>
		/// [0,10] and [15,20] give 5, [0,10] and [-8,-3] give -3, and touching or overlapping
		/// intervals give 0. The sign is lost when r squares the value.
		/// </summary>
		static double IntervalGap (double firstStart, double firstEnd, double secondStart, double secondEnd)
		{
			if (secondEnd < firstStart)
			{
				return secondEnd - firstStart;
			}
			if (firstEnd < secondStart)
			{
				return secondStart - firstEnd;
			}
			return 0;
		}

		/// <summary>
		/// Non-crossing segments are nearest at an endpoint of one of them, so the four
		/// endpoint-to-segment distances suffice.
		/// </summary>
		static double SegmentDistance (LT first, LT second)
		{
			if (LT.o(first, second) != null)
			{
				return 0;
			}
			double distance = o(first, second.E);
			distance = wi.P(distance, o(first, second.n), 39, 119);
			distance = wi.P(distance, o(second, first.E), 870, 822);
			distance = Math.Min(distance, o(second, first.n));
			return distance;
		}

		/// <summary>
		/// The bottom corners add the height d to k's second coordinate. Each polygon edge, closed
		/// by the modulo wrap, is tested against all four sides; an empty polygon returns
		/// Double.MaxValue.
		/// </summary>
		static double PolygonDistance (Lk rectangle, LO[] polygon)
		{
			LO topLeft = rectangle.k;
			LO bottomLeft = new LO(topLeft.bc, topLeft.bi + rectangle.d);
			LO bottomRight = new LO(bottomLeft.bc + ((LP) rectangle).r, bottomLeft.bi);
			LO topRight = new LO(bottomRight.bc, topLeft.bi);
			LT[] sides = new LT[4]
			{
				new LT(topLeft, bottomLeft),
				new LT(topRight, bottomRight),
				new LT(topLeft, topRight),
				new LT(bottomLeft, bottomRight)
			};
			double distance = Double.MaxValue;
			for (int j = 0; j < polygon.Length; j++)
			{
				LT edge = new LT(polygon[j], polygon[(j + 1) % polygon.Length]);
				for (int i = 0; i < sides.Length; i++)
				{
					distance = wi.P(distance, SegmentDistance(edge, sides[i]), 51, 99);
				}
			}
			return distance;
		}

		internal static double d (NQ shape, LO point)
		{
			if (IsAxisParallel(shape))
			{
				return RectanglePointDistance(ToRectangle(shape), point);
			}
			if (NQ.s(shape, point, 0.001))
			{
				return 0;
			}
			LO[] corners = NQ.B(shape);
			double distance = Double.MaxValue;
			for (int i = 0; i < corners.Length; i++)
			{
				LT side = new LT(corners[i], corners[(i + 1) % corners.Length]);
				distance = wi.P(distance, o(side, point), 451, 403);
			}
			return distance;
		}

		static double RectanglePointDistance (Lk rectangle, LO point)
		{
			if (rectangle.a(point))
			{
				return 0;
			}
			LO topLeft = rectangle.k;
			LO bottomLeft = new LO(topLeft.bc, topLeft.bi + rectangle.d);
			LO bottomRight = new LO(bottomLeft.bc + ((LP) rectangle).r, bottomLeft.bi);
			LO topRight = new LO(bottomRight.bc, topLeft.bi);
			double distance = Double.MaxValue;
			LT left = new LT(topLeft, bottomLeft);
			distance = wi.P(distance, o(left, point), 703, 751);
			LT right = new LT(topRight, bottomRight);
			distance = wi.P(distance, o(right, point), 313, 361);
			LT top = new LT(topLeft, topRight);
			distance = wi.P(distance, o(top, point), 330, 282);
			LT bottom = new LT(bottomLeft, bottomRight);
			distance = Math.Min(distance, o(bottom, point));
			return distance;
		}

		/// <summary>
		/// Shifts so the segment starts at the origin, with (endX, endY) the segment vector v and
		/// (pointX, pointY) the point p. When dot &lt;= 0 the point lies behind the start, so the
		/// squared length of p is used. Otherwise p becomes v - p; a second dot &lt;= 0 means the
		/// point lies past the end, else the squared projection is subtracted. Example: segment
		/// (0,0)-(10,0) and point (4,3) give dot 40, then (6,-3), dot 60, projection 36, squared 9.
		/// </summary>
		internal static double o (LT segment, LO point)
		{
			double startX = segment.E.bc;
			double endX = segment.n.bc;
			double startY = segment.E.bi;
			double endY = segment.n.bi;
			double pointX = point.m;
			double pointY = point.R;
			endX -= startX;
			endY -= startY;
			pointX -= startX;
			pointY -= startY;
			double projection = 0;
			double dot = pointX * endX + pointY * endY;
			if (dot > 0)
			{
				pointX = endX - pointX;
				pointY = endY - pointY;
				dot = pointX * endX + pointY * endY;
				if (dot <= 0)
				{
					projection = 0;
				}
				else
				{
					projection = dot * dot / (endX * endX + endY * endY);
				}
			}
			double squared = pointX * pointX + pointY * pointY - projection;
			if (squared < 0)
			{
				return 0;
			}
			return eT.i(squared, 'ǁ', 412);
		}
	}
}
