/*
 * Stores a polygon's vertices, edges and extreme points, and classifies points against it. The
 * constructor takes the turn at the smallest vertex from CheckOrientation and either records it or
 * stores the vertices in reverse order. jZ locates a point by a bounding-box test, a border test
 * and a crossing count. Dp turns that location into a sign using the recorded orientation. All
 * geometric decisions go through the kernel passed in.
 */
using System;
using System.Collections;

namespace l
{
	// a polygon that answers point location queries
	internal sealed class PolygonRegion
	{
		private Fuc kernel;
		private FuA[] vertices;
		private FuW[] edges;
		private FuA minX;
		private FuA maxX;
		private FuA minY;
		private FuA maxY;
		/// <summary>
		/// Set to 0 whenever keepOrientation is false; Dp flips its inside and outside signs when
		/// it is 1.
		/// </summary>
		internal int orientation;

		// initialization
		public PolygonRegion(FuA[] points, bool keepOrientation, Fuc kernel)
		{
			this.kernel = kernel;
			bool reversed = false;
			int turn = CheckOrientation(points);
			if (keepOrientation)
			{
				orientation = turn;
			}
			else
			{
				orientation = 0;
				// With a turn of 1 the points are stored reversed, so a region built without
				// keepOrientation always behaves as orientation 0.
				if (turn == 1)
				{
					reversed = true;
				}
			}
			int count = points.Length;
			vertices = new FuA[count];
			edges = new FuW[count];
			IComparer xComparer = kernel.au;
			IComparer yComparer = kernel.av;
			minX = points[0];
			maxX = points[0];
			minY = points[0];
			maxY = points[0];
			for (int i = 0; i < count; i++)
			{
				FuA point = points[i];
				if (!reversed)
				{
					vertices[i] = point;
					edges[i] = kernel.eW(point, points[(i + 1) % count]);
				}
				else
				{
					// Point i goes to slot count-i-1, and its edge runs back to its predecessor;
					// with 4 points, point 0 lands in slot 3 with the edge p0→p3.
					vertices[count - i - 1] = point;
					edges[count - i - 1] = kernel.eW(point, points[(i - 1 + count) % count]);
				}
				// keep track of the extremal points
				if (xComparer.Compare(point, minX) < 0)
				{
					minX = point;
				}
				if (xComparer.Compare(point, maxX) > 0)
				{
					maxX = point;
				}
				if (yComparer.Compare(point, minY) < 0)
				{
					minY = point;
				}
				if (yComparer.Compare(point, maxY) > 0)
				{
					maxY = point;
				}
			}
		}

		// 0: on the border, 1: inside, 2: outside
		public int jZ(FuA point)
		{
			IComparer comparer = kernel.au;
			IComparer yComparer = kernel.av;
			int toMinX = comparer.Compare(point, minX);
			int toMaxX = comparer.Compare(point, maxX);
			int toMinY = yComparer.Compare(point, minY);
			int toMaxY = yComparer.Compare(point, maxY);
			// A point beyond any extreme point is outside without testing any edges.
			if (toMinX < 0 || toMaxX > 0 || toMinY < 0 || toMaxY > 0)
			{
				return 2;
			}
			// Border hits are answered first, so points on an edge never reach the parity count.
			for (int i = 0; i < edges.Length; i++)
			{
				if (edges[i].jr(point))
				{
					return 0;
				}
			}
			IComparer xComparer = kernel.au;
			int crossings = 0;
			for (int i = 0; i < edges.Length; i++)
			{
				FuW edge = edges[i];
				FuA start = edge.d();
				FuA end = edge.b();
				int order = xComparer.Compare(start, end);
				// Edges whose ends share the same x are skipped; after the swap, start has the
				// smaller x.
				if (order == 0)
				{
					continue;
				}
				if (order > 0)
				{
					FuA swap = start;
					start = end;
					end = swap;
				}
				if (xComparer.Compare(start, point) > 0)
				{
					continue;
				}
				// The half-open range start ≤ x < end keeps a vertex shared by two edges from
				// being counted by both when the edges extend to opposite sides in x.
				if (xComparer.Compare(point, end) >= 0)
				{
					continue;
				}
				if (kernel.YS(start, end, point) < 0)
				{
					crossings++;
				}
			}
			// An odd number of edges with the point on their negative side means inside.
			if (crossings % 2 == 0)
			{
				return 2;
			}
			return 1;
		}

		public int Dp(FuA point)
		{
			int region = jZ(point);
			// With orientation 0, inside gives 1 and outside gives -1; orientation 1 swaps these,
			// and a border point always gives 0.
			switch (region)
			{
				case 2:
					if (orientation == 0)
					{
						return -1;
					}
					return 1;
				case 1:
					if (orientation == 0)
					{
						return 1;
					}
					return -1;
				case 0:
					return 0;
				default:
					throw new Exception(zA.I<object, object>("Illegal return value of regionOf: ", region, 138, 130));
			}
		}

		// returns the intersections of the given edge with the polygon's edges
		public FuA[] jZ(FuW edge)
		{
			// Collects every non-null result of edge.Q against the polygon's edges, in edge order.
			uh intersections = new uh();
			for (int i = 0; i < edges.Length; i++)
			{
				FuA intersection = edge.Q(edges[i]);
				if (intersection != null)
				{
					intersections.Add(intersection);
				}
			}
			return (FuA[])intersections.M(new FuA[intersections.Count]);
		}

		public int Q()
		{
			return orientation;
		}

		// checks the turn at the smallest point of the polygon
		protected int CheckOrientation(FuA[] points)
		{
			int count = points.Length;
			FuA min = points[0];
			int minIndex = 0;
			// Only a strictly smaller point replaces min, so the first of several equal smallest
			// points is kept.
			IComparer comparer = kernel.at;
			for (int i = 1; i < count; i++)
			{
				FuA point = points[i];
				if (comparer.Compare(point, min) < 0)
				{
					min = point;
					minIndex = i;
				}
			}
			int previousIndex = minIndex > 0 ? minIndex - 1 : points.Length - 1;
			FuA previous = points[previousIndex];
			int turn;
			FuA next;
			// Steps forward from the smallest vertex until a non-zero turn appears, or until the
			// previous vertex comes round again by reference; a zero or positive turn gives 0, and
			// a negative turn gives 1.
			do
			{
				next = points[minIndex++ % count];
				turn = kernel.YS(previous, min, next);
			}
			while (turn == 0 && next != previous);
			if (turn >= 0)
			{
				return 0;
			}
			return 1;
		}
	}
}
