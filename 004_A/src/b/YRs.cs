/*
 * Locates points against a polygon. The constructor builds one edge per vertex and records the x
 * and y extremes for a quick bounding test. It stores in W the orientation kR(YRE[]) finds; for a
 * non-convex call W is 0 and a ring of orientation 1 is stored reversed. kR(YRE) then returns 0 on
 * an edge, 1 inside or 2 outside, and H maps that to a sign W may flip.
 */
using System;
using System.Collections;
using zaldaNia.Utils;

namespace b
{
	sealed class YRs
	{
		private YRk geometry;

		private YRE[] points;

		private YRt[] edges;

		private YRE minX;

		private YRE maxX;

		private YRE minY;

		private YRE maxY;

		internal int W;

		public YRs(YRE[] polygon, bool convex, YRk e)
		{
			geometry = e;
			bool reversed = false;
			int orientation = this.kR(polygon);
			if (convex)
			{
				W = orientation;
			}
			else
			{
				W = 0;
				if (orientation == 1)
				{
					reversed = true;
				}
			}
			int count = polygon.Length;
			points = new YRE[count];
			edges = new YRt[count];
			IComparer xOrder = geometry.au();
			IComparer yOrder = geometry.av();
			minX = polygon[0];
			maxX = polygon[0];
			minY = polygon[0];
			maxY = polygon[0];
			for (int i = 0; i < count; i++)
			{
				YRE point = polygon[i];
				if (reversed)
				{
					points[count - i - 1] = point;
					// Reversed storage pairs each point with its predecessor from the end, so for
					// three points edges 0, 1, 2 run p2→p1, p1→p0, p0→p2.
					edges[count - i - 1] = geometry.sh(point, polygon[(i + count - 1) % count]);
				}
				else
				{
					points[i] = point;
					edges[i] = geometry.sh(point, polygon[(i + 1) % count]);
				}
				if (xOrder.Compare(point, minX) < 0)
				{
					minX = point;
				}
				if (xOrder.Compare(point, maxX) > 0)
				{
					maxX = point;
				}
				if (yOrder.Compare(point, minY) < 0)
				{
					minY = point;
				}
				if (yOrder.Compare(point, maxY) > 0)
				{
					maxY = point;
				}
			}
		}

		public int kR(YRE point)
		{
			IComparer order = geometry.au();
			IComparer yOrder = geometry.av();
			int compareMinX = order.Compare(point, minX);
			int compareMaxX = order.Compare(point, maxX);
			int compareMinY = yOrder.Compare(point, minY);
			int compareMaxY = yOrder.Compare(point, maxY);
			if (compareMinX < 0 || compareMaxX > 0 || compareMinY < 0 || compareMaxY > 0)
			{
				return 2;
			}
			for (int i = 0; i < edges.Length; i++)
			{
				if (edges[i].ks(point))
				{
					return 0;
				}
			}
			IComparer xOrder = geometry.au();
			int crossings = 0;
			for (int i = 0; i < edges.Length; i++)
			{
				YRt edge = edges[i];
				YRE start = edge.d();
				YRE end = edge.b();
				int compare = xOrder.Compare(start, end);
				if (compare == 0)
				{
					continue;
				}
				if (compare > 0)
				{
					YRE swap = start;
					start = end;
					end = swap;
				}
				// Counts non-vertical edges whose x span holds the point, closed at the left end
				// and open at the right so a shared vertex counts once, with bf < 0, which for
				// positive weights puts the edge above the point.
				if (xOrder.Compare(start, point) > 0 || xOrder.Compare(point, end) >= 0 || geometry.bf(start, end, point) >= 0)
				{
					continue;
				}
				crossings++;
			}
			return crossings % 2 == 0 ? 2 : 1;
		}

		public int H(YRE point)
		{
			int region = kR(point);
			switch (region)
			{
			// With W of 1 the signs swap: outside gives 1 and inside −1.
			case 2:
				if (W == 0)
				{
					return -1;
				}
				break;
			case 1:
				if (W == 0)
				{
					return 1;
				}
				return -1;
			case 0:
				return 0;
			default:
				throw new Exception("Illegal return value of regionOf: " + region);
			}
			return 1;
		}

		public YRE[] kR(YRt edge)
		{
			Rt val = new Rt();
			for (int i = 0; i < edges.Length; i++)
			{
				YRE yRE = edge.kR(edges[i]);
				if (yRE != null)
				{
					val.Add(yRE);
				}
			}
			return (YRE[])val.R(new YRE[val.Count]);
		}

		public int t()
		{
			return W;
		}

		protected int kR(YRE[] polygon)
		{
			int count = polygon.Length;
			YRE min = polygon[0];
			int minIndex = 0;
			IComparer order = geometry.at();
			for (int i = 1; i < count; i++)
			{
				YRE point = polygon[i];
				if (order.Compare(point, min) < 0)
				{
					min = point;
					minIndex = i;
				}
			}
			// The walk starts at min itself, a triple with zero determinant, and skips collinear
			// successors until a turn appears or it reaches previous.
			int previousIndex = minIndex > 0 ? minIndex - 1 : polygon.Length - 1;
			YRE previous = polygon[previousIndex];
			YRE next;
			int orientation;
			do
			{
				next = polygon[minIndex++ % count];
				orientation = geometry.bf(previous, min, next);
			}
			while (orientation == 0 && (object)next != (object)previous);
			// 0 covers a left turn and the all-collinear case.
			if (orientation >= 0)
			{
				return 0;
			}
			return 1;
		}
	}
}
