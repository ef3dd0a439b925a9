using System;
using System.Collections;

namespace r
{
	/**
	 * Determines exactly, by means of the predicates of a <code>YYP</code>,
	 * whether a point lies inside, outside or on the boundary of a convex
	 * polygon.
	 *
	 * @see YYi
	 * @see YYw
	 * @see YYP
	 * @see YYC
	 */
	internal sealed class YYV
	{
		/**
		 * The predicate calculation engine.
		 */
		private YYP predicates;

		/**
		 * The set of convex vertices this object will be describing.
		 */
		private YYi[] vertices;

		/**
		 * The lines through the edges of the polygon.
		 */
		private YYC[] edges;

		/**
		 * The vertex with the smallest x-coordinate.
		 */
		private YYi minX;

		/**
		 * The vertex with the largest x-coordinate.
		 */
		private YYi maxX;

		/**
		 * The vertex with the smallest y-coordinate.
		 */
		private YYi minY;

		/**
		 * The vertex with the largest y-coordinate.
		 */
		private YYi maxY;

		/**
		 * The orientation recorded when this object was created.
		 */
		internal int B;

		/**
		 * Creates a <code>YYV</code> object that allows
		 * precise determination if a vertex is inside or outside the polygon using
		 * <code>predicates</code> computed by a YYw object.
		 *
		 * @param points the vertices of the polygon.
		 * @param keepOrientation whether the orientation of the vertices is kept
		 * as given.
		 * @param engine the predicate calculation engine used to determine
		 * orientationOf
		 */
		public YYV(YYi[] points, bool keepOrientation, YYP engine)
		{
			predicates = engine;
			bool reverse = false;
			// Orientation is computed on the points as given, before any reversal.
			int val = Orientation(points);

			if (keepOrientation)
			{
				B = val;
			}
			else
			{
				B = 0;
				// Without keepOrientation a negative-turn polygon is stored reversed, so that the
				// stored order always has a non-negative turn and B is 0.
				if (val == 1)
				{
					reverse = true;
				}
			}

			YYi thisInst;
			int length = points.Length;
			vertices = new YYi[length];
			edges = new YYC[length];
			IComparer xOrder = predicates.au();
			IComparer yOrder = predicates.av();
			minX = points[0]; // extreme points
			maxX = points[0]; // extreme points
			minY = points[0]; // extreme points
			maxY = points[0]; // extreme points
			for (int i = 0; i < length; i++)
			{
				thisInst = points[i];
				if (reverse) // reverse the order of the vertices
				{
					vertices[length - i - 1] = thisInst;
					// When reversing, each edge runs from a vertex back to its predecessor and is
					// stored at the mirrored index, keeping edges[k] starting at vertices[k].
					edges[length - i - 1] = predicates.Oy(thisInst, points[(i - 1 + length) % length]);
				}
				else
				{
					vertices[i] = thisInst;
					edges[i] = predicates.Oy(thisInst, points[(i + 1) % length]);
				}
				if (xOrder.Compare(thisInst, minX) < 0)
				{
					minX = thisInst;
				}
				if (xOrder.Compare(thisInst, maxX) > 0)
				{
					maxX = thisInst;
				}
				if (yOrder.Compare(thisInst, minY) < 0)
				{
					minY = thisInst;
				}
				if (yOrder.Compare(thisInst, maxY) > 0)
				{
					maxY = thisInst;
				}
			}
		}

		/**
		 * Determines the region of the point: 2 if it lies outside the polygon,
		 * 1 if it lies inside and 0 if it lies on an edge.
		 */
		public int nR(YYi point)
		{
			IComparer xOrder = predicates.au();
			IComparer yOrder = predicates.av();
			// Bounding-box rejection: a point outside the extreme coordinates is outside without
			// testing any edge.
			if (xOrder.Compare(point, minX) < 0 || xOrder.Compare(point, maxX) > 0
				|| yOrder.Compare(point, minY) < 0 || yOrder.Compare(point, maxY) > 0)
			{
				return 2;
			}

			// Points on an edge are reported before the crossing count, which cannot classify
			// boundary points reliably.
			for (int i = 0; i < edges.Length; i++)
			{
				if (edges[i].nE(point))
				{
					return 0;
				}
			}

			IComparer order = predicates.au();
			int crossings = 0;
			for (int i = 0; i < edges.Length; i++)
			{
				YYC current = edges[i];
				YYi start = current.d();
				YYi end = current.b();
				int loxoOrder = order.Compare(start, end);
				// Edges whose endpoints share an x-coordinate are skipped, as they never span a
				// half-open x interval.
				if (loxoOrder == 0)
				{
					continue;
				}
				if (loxoOrder > 0)
				{
					YYi temp = start;
					start = end;
					end = temp;
				}
				// Half-open x range [start, end) counts a shared vertex for only one of its two
				// edges; a crossing counts only when the point lies on the negative-turn side.
				if (order.Compare(start, point) <= 0 && order.Compare(point, end) < 0
					&& predicates.kd(start, end, point) < 0)
				{
					crossings++;
				}
			}

			// An odd number of crossings means inside.
			if (crossings % 2 == 0)
			{
				return 2;
			}
			return 1;
		}

		/**
		 * Determines on which side of the polygon the point lies. Returns 0 if
		 * it lies on an edge; otherwise the sign depends on the orientation
		 * recorded when this object was created.
		 */
		public int r(YYi point)
		{
			int outputRegion = nR(point);
			if (outputRegion == 2)
			{
				// With B equal to 0, outside maps to -1 and inside to 1; any other B reverses both
				// signs.
				if (B == 0)
				{
					return -1;
				}
				return 1;
			}
			else if (outputRegion == 1)
			{
				if (B == 0)
				{
					return 1;
				}
				return -1;
			}
			else if (outputRegion == 0)
			{
				return 0;
			}
			else
			{
				throw new Exception("Illegal return value of regionOf: " + outputRegion);
			}
		}

		/**
		 * Collects the intersections of the line with the edges of this polygon.
		 */
		public YYi[] nR(YYC line)
		{
			tB points = new tB();
			for (int i = 0; i < edges.Length; i++)
			{
				YYi point;
				if ((point = line.r(edges[i])) != null)
				{
					points.Add(point);
				}
			}

			return (YYi[])points.n(new YYi[points.get_Count()]);
		}

		/**
		 * Gets the orientation recorded when this object was created.
		 */
		public int t()
		{
			return B;
		}

		/**
		 * Determines the turn of the polygon at its smallest vertex in x/y order:
		 * 1 if the turn is negative, 0 otherwise.
		 */
		protected int Orientation(YYi[] points)
		{
			int length = points.Length;
			YYi corner = points[0];
			int cornerIndex = 0;
			IComparer loxo = predicates.at();
			for (int j = 1; j < length; j++)
			{
				YYi candidate = points[j];
				if (loxo.Compare(candidate, corner) < 0)
				{
					corner = candidate;
					cornerIndex = j;
				}
			}
			// Predecessor of the x/y-smallest vertex, wrapping to the last point when the corner
			// is at index 0.
			YYi previous = points[cornerIndex > 0 ? cornerIndex - 1 : length - 1];
			int turn;
			YYi next;
			do
			{
				// Starts with next equal to the corner itself and advances while the turn is zero,
				// skipping collinear neighbours; the loop ends once it reaches the predecessor.
				next = points[cornerIndex++ % length];
				turn = predicates.kd(previous, corner, next);
			}
			while (turn == 0 && !object.ReferenceEquals(next, previous));
			if (turn < 0)
			{
				return 1;
			}
			return 0;
		}
	}
}
