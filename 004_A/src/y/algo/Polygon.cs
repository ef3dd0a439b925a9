using System;
using System.Collections;

namespace y.algo
{
	/// <summary>
	/// A polygon over exact points that can locate points relative to its
	/// boundary and intersect segments with its edges.
	/// </summary>
	internal class Polygon
	{
		public const int POSITIVE_ORIENTATION = 0;

		public const int NEGATIVE_ORIENTATION = 1;

		public const int ON_BOUNDARY = 0;

		public const int INSIDE = 1;

		public const int OUTSIDE = 2;

		private GeometryKernel kernel;

		private HomogeneousPoint[] vertices;

		private Segment[] edges;

		private HomogeneousPoint minX;

		private HomogeneousPoint maxX;

		private HomogeneousPoint minY;

		private HomogeneousPoint maxY;

		internal int orientation;

		/// <summary>
		/// Creates the polygon from the given points.
		/// </summary>
		/// <param name="points">the vertices of the polygon</param>
		/// <param name="keepOrientation">keep the orientation of the points or normalize it</param>
		/// <param name="kernel">the geometry kernel</param>
		public Polygon(HomogeneousPoint[] points, bool keepOrientation, GeometryKernel kernel)
		{
			this.kernel = kernel;
			bool reverse = false;
			// Only a normalized polygon keeps its points unreversed if they run negative. When
			// keepOrientation is false, orientation is always POSITIVE_ORIENTATION.
			int computedOrientation = CalculateOrientation(points);
			if (keepOrientation)
			{
				orientation = computedOrientation;
			}
			else
			{
				orientation = POSITIVE_ORIENTATION;
				if (computedOrientation == NEGATIVE_ORIENTATION)
				{
					reverse = true;
				}
			}
			int count = points.Length;
			vertices = new HomogeneousPoint[count];
			edges = new Segment[count];
			IComparer xComparer = kernel.XComparer();
			IComparer yComparer = kernel.YComparer();
			// At least one point is required; an empty array throws here.
			minX = points[0];
			maxX = points[0];
			minY = points[0];
			maxY = points[0];
			for (int i = 0; i < count; i++)
			{
				HomogeneousPoint point = points[i];
				if (!reverse)
				{
					vertices[i] = point;
					edges[i] = kernel.CreateSegment(point, points[(i + 1) % count]);
				}
				else
				{
					// When reversing, vertex i goes to slot count-i-1 and its edge runs back to
					// point i-1. This keeps edge k running from vertex k to vertex k+1 in the new
					// order.
					vertices[count - i - 1] = point;
					edges[count - i - 1] = kernel.CreateSegment(point, points[(i - 1 + count) % count]);
				}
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

		/// <summary>
		/// Determines whether the point lies on the boundary, inside or outside of the polygon.
		/// </summary>
		public virtual int RegionOf(HomogeneousPoint point)
		{
			IComparer comparer = kernel.XComparer();
			IComparer yComparer = kernel.YComparer();
			int compareMinX = comparer.Compare(point, minX);
			int compareMaxX = comparer.Compare(point, maxX);
			int compareMinY = yComparer.Compare(point, minY);
			int compareMaxY = yComparer.Compare(point, maxY);
			// Quick rejection outside the extreme points, under the orders that found them.
			if (compareMinX < 0 || compareMaxX > 0 || compareMinY < 0 || compareMaxY > 0)
			{
				return OUTSIDE;
			}
			// Boundary points are tested first, so the crossing count below never has to deal with
			// points on an edge.
			for (int i = 0; i < edges.Length; i++)
			{
				if (edges[i].Contains(point))
				{
					return ON_BOUNDARY;
				}
			}
			IComparer xComparer = kernel.XComparer();
			int crossings = 0;
			for (int i = 0; i < edges.Length; i++)
			{
				Segment edge = edges[i];
				HomogeneousPoint start = edge.Source;
				HomogeneousPoint end = edge.Target;
				int order = xComparer.Compare(start, end);
				// Vertical edges are skipped; with a half-open x range they would never count
				// anyway.
				if (order == 0)
				{
					continue;
				}
				if (order > 0)
				{
					HomogeneousPoint swap = start;
					start = end;
					end = swap;
				}
				if (xComparer.Compare(start, point) > 0)
				{
					continue;
				}
				// The half-open range [start.x, end.x) counts a vertex shared by two edges only
				// once, e.g. a ray through a peak vertex crosses both edges or neither.
				if (xComparer.Compare(point, end) >= 0)
				{
					continue;
				}
				if (kernel.Orientation(start, end, point) < 0)
				{
					crossings++;
				}
			}
			if (crossings % 2 == 0)
			{
				return OUTSIDE;
			}
			return INSIDE;
		}

		/// <summary>
		/// Returns 0 for points on the boundary and otherwise the side of the point
		/// with respect to the orientation of the polygon.
		/// </summary>
		public virtual int SideOf(HomogeneousPoint point)
		{
			int region = RegionOf(point);
			switch (region)
			{
				case OUTSIDE:
					// For a positively oriented polygon the inside counts as side +1; a negative
					// orientation flips both signs.
					return orientation == POSITIVE_ORIENTATION ? -1 : 1;
				case INSIDE:
					return orientation == POSITIVE_ORIENTATION ? 1 : -1;
				case ON_BOUNDARY:
					return 0;
				default:
					throw new Exception("Illegal return value of regionOf: " + region);
			}
		}

		/// <summary>
		/// Returns the intersection points of the segment with the edges of the polygon.
		/// </summary>
		public virtual HomogeneousPoint[] Intersections(Segment segment)
		{
			ObjectVector list = new ObjectVector();
			for (int i = 0; i < edges.Length; i++)
			{
				HomogeneousPoint intersection = segment.Intersection(edges[i]);
				if (intersection != null)
				{
					list.AddElement(intersection);
				}
			}
			// One edge can give the same point as a neighbouring edge at their shared vertex, so
			// duplicates can appear.
			return (HomogeneousPoint[]) list.ToArray(new HomogeneousPoint[list.Count]);
		}

		public virtual int GetOrientation()
		{
			return orientation;
		}

		/// <summary>
		/// Calculates the orientation of the points at the smallest point.
		/// </summary>
		protected virtual int CalculateOrientation(HomogeneousPoint[] points)
		{
			int count = points.Length;
			HomogeneousPoint smallest = points[0];
			int index = 0;
			IComparer comparer = kernel.PointComparer();
			for (int i = 1; i < count; i++)
			{
				HomogeneousPoint point = points[i];
				if (comparer.Compare(point, smallest) < 0)
				{
					smallest = point;
					index = i;
				}
			}
			// The lexicographically smallest point is a convex vertex, so the turn previous ->
			// smallest -> next gives the orientation.
			int previousIndex = index > 0 ? index - 1 : points.Length - 1;
			HomogeneousPoint previous = points[previousIndex];
			int turn;
			HomogeneousPoint next;
			do
			{
				// Collinear successors are skipped until a point turns. The loop also stops if it
				// wraps back to previous, and a fully collinear input then counts as positive.
				next = points[index++ % count];
				turn = kernel.Orientation(previous, smallest, next);
			}
			while (turn == 0 && !ReferenceEquals(next, previous));
			if (turn >= 0)
			{
				return POSITIVE_ORIENTATION;
			}
			return NEGATIVE_ORIENTATION;
		}
	}
}
