using System;
using System.Collections;
namespace n
{
	/// <summary>
	/// Data structure that locates points relative to a polygon given by
	/// rational points.
	/// <p>
	/// The test counts the polygon edges that are crossed by a vertical ray
	/// starting at the query point, so it also works for polygons with
	/// self-intersections.
	/// </p>
	/// </summary>
	sealed internal class FGF
	{
		/// <summary>
		/// The orientation flag of the polygon, see <see cref="Y"/>.
		/// </summary>
		internal int T;
		
		private zx operations;
		private zL[] points;
		private zz[] edges;
		private zL minX;
		private zL maxX;
		private zL minY;
		private zL maxY;
		/// <summary>
		/// Constructs the region structure for the polygon defined by the
		/// given points.
		/// If <c>keepOrder</c> is true, the orientation of the points is
		/// stored. Otherwise the points are reversed if they are in
		/// clockwise order.
		/// </summary>
		/// <param name="pts"> the points that define the polygon</param>
		/// <param name="keepOrder">
		/// a flag that indicates whether the order of the points is kept
		/// </param>
		/// <param name="creator">
		/// the <c>zx</c> instance that created this instance.
		/// </param>
		public FGF(zL[] pts, bool keepOrder, zx creator)
		{
			operations = creator;
			bool reverse = false;
			// The orientation is needed both for the flag and to decide reversal, so it is
			// computed before any point is copied.
			int orientation = ComputeOrientation(pts);
			if (keepOrder)
			{
				T = orientation;
			}
			else
			{
				T = 0;
				if (orientation == 1)
					reverse = true;
			}

			int noOfPoints = pts.Length;
			points = new zL[noOfPoints];
			edges = new zz[noOfPoints];
			System.Collections.IComparer comparer = operations.au();
			System.Collections.IComparer reverseComparer = operations.av();
			minX = pts[0];
			maxX = pts[0];
			minY = pts[0];
			maxY = pts[0];
			for (int i = 0; i < noOfPoints; i++)
			{
				zL curPt = pts[i];

				if (reverse)
				{
					// Reversed storage walks the input backwards, so each edge runs from a point
					// to its input predecessor and the polygon is stored counterclockwise.
					points[noOfPoints - i - 1] = curPt;
					edges[noOfPoints - i - 1] = operations.tR(curPt, pts[(i - 1 + noOfPoints) % noOfPoints]);
				}
				else
				{
					points[i] = curPt;
					edges[i] = operations.tR(curPt, pts[(i + 1) % noOfPoints]);
				}
				// The else-if is fine because a point that lowers the minimum cannot also raise
				// the maximum once both start at the first point.
				if (comparer.Compare(curPt, minX) < 0)
				{
					minX = curPt;
				}
				else if (comparer.Compare(curPt, maxX) > 0)
				{
					maxX = curPt;
				}
				if (reverseComparer.Compare(curPt, minY) < 0)
				{
					minY = curPt;
				}
				else if (reverseComparer.Compare(curPt, maxY) > 0)
				{
					maxY = curPt;
				}
			}
		}

		/// <summary>
		/// Gets the zone of point "point".
		/// Return value:
		/// 0 = on the boundary, 1 = inside, 2 = outside
		/// </summary>
		public int Fp(zL point)
		{
			System.Collections.IComparer comparer = operations.au();
			int temp0 = comparer.Compare(point, minX);
			int temp1 = comparer.Compare(point, maxX);
			System.Collections.IComparer reverseComparer = operations.av();
			int temp2 = reverseComparer.Compare(point, minY);
			int temp3 = reverseComparer.Compare(point, maxY);
			// The box check uses exact comparisons, so points outside are rejected without
			// visiting any edge.
			if (temp0 < 0 || temp1 > 0 || temp2 < 0 || temp3 > 0)
			{
				// outside the bounding box
				return 2;
			}
			// Boundary points are caught first; the crossing count below cannot tell boundary from
			// interior.
			for (int i = 0; i < edges.Length; i++)
			{
				if (edges[i].FQ(point))
				{
					return 0;
				}
			}
			int crossings = 0;
			for (int highIndex = 0; highIndex < edges.Length; highIndex++)
			{
				zz tmp = edges[highIndex];
				zL q1 = tmp.d();
				zL q2 = tmp.b();
				int idx = comparer.Compare(q1, q2);
				if (idx == 0)
				{
					// vertical edges are never crossed
					continue;
				}
				if (idx > 0)
				{
					// let q1 be the minimum x-coordinate
					zL swp = q1;
					q1 = q2;
					q2 = swp;
				}
				// The half-open x-interval counts a shared vertex for only one of its two edges,
				// so a ray through a vertex is not counted twice.
				if (comparer.Compare(q1, point) > 0 || comparer.Compare(point, q2) >= 0)
				{
					continue;
				}
				// After the swap q1 is left of q2, so a negative orientation means the point is
				// below the edge and the upward ray crosses it.
				if (operations.Bx(q1, q2, point) < 0)
				{
					crossings++;
				}
			}
			if (crossings % 2 == 0)
			{
				return 2;
			}
			return 1;
		}

		/// <summary>
		/// Determines the position of a point relative to the polygon.
		/// </summary>
		/// <param name="point"> the point to query</param>
		/// <returns>
		/// 0 if the point lies on the boundary. Otherwise 1 if it lies inside
		/// and -1 if it lies outside; both values are negated if the orientation
		/// flag is not 0.
		/// </returns>
		public int r(zL point)
		{
			int zone = Fp(point);
			switch (zone)
			{
				case 2:
					if (T == 0)
						return -1;
					return 1;
				case 1:
					if (T == 0)
						return 1;
					return -1;
				case 0:
					return 0;
			}
			// Fp only returns 0, 1 or 2, so this is reached only if that contract changes.
			throw new Exception("Illegal return value of regionOf: " + zone);
		}

		/// <summary>
		/// Returns the points that the given edge yields together with the
		/// edges of this polygon.
		/// </summary>
		/// <param name="tri">
		/// the edge to consider
		/// </param>
		public zL[] Fp(zz tri)
		{
			BR result = new BR();
			for (int i = 0; i < edges.Length; i++)
			{
				zL candidate = tri.E(edges[i]);
				if (candidate != null)
				{
					result.Add(candidate);
				}
			}
			return (zL[]) result.p(new zL[result.get_Count()]);
		}

		/// <summary>
		/// Returns the orientation flag of this structure.
		/// </summary>
		public int Y()
		{
			return T;
		}

		/// <summary>
		/// Determines the orientation of the polygon at its lexicographically
		/// smallest point.
		/// </summary>
		/// <param name="points">the points of the polygon</param>
		/// <returns><c>1</c> if the polygon is in clockwise order, <c>0</c> otherwise</returns>
		private int ComputeOrientation(zL[] points)
		{
			int numPts = points.Length;
			zL current = points[0];
			int beginIndex = 0;
			// find the lexicographically smallest point
			System.Collections.IComparer comparer = operations.at();
			for (int i = 1; i < numPts; i++)
			{
				zL thePoint = points[i];
				if (comparer.Compare(thePoint, current) < 0)
				{
					current = thePoint;
					beginIndex = i;
				}
			}
			// The predecessor of the smallest point wraps to the last point when the smallest is
			// first.
			int index = beginIndex > 0 ? beginIndex - 1 : points.Length - 1;
			zL lastPoint = points[index];
			int idx;
			zL nextPoint;
			// skip the points that are collinear with the predecessor and the smallest point
			do
			{
				nextPoint = points[beginIndex++ % numPts];
				idx = operations.Bx(lastPoint, current, nextPoint);
			}
			while (idx == 0 && !ReferenceEquals(nextPoint, lastPoint));
			if (idx < 0)
			{
				return 1;
			}
			return 0;
		}
	}
}
