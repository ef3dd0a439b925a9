using System.Collections.Generic;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// Computes the convex hull of a set of points with Graham's scan (<see cref="Geom.CalcConvexHull"/>).
	/// </summary>
	internal static class GrahamScanHull
	{
		/// <summary>
		/// The corners of the convex hull of the given <see cref="YPoint"/>s, counterclockwise in
		/// the sense of <see cref="Geom.Orientation(YPoint, YPoint, YPoint)"/>, starting with the
		/// point of least y (of least x among those). Points inside the hull, on its sides or given
		/// twice are left out. Fewer than three distinct points are returned as they are.
		/// </summary>
		internal static YList ComputeConvexHull(YList points)
		{
			List<YPoint> distinct = new List<YPoint>();
			HashSet<YPoint> seen = new HashSet<YPoint>();
			for (ICursor cursor = points.Cursor(); cursor.Ok; cursor.Next())
			{
				YPoint point = (YPoint)cursor.Current;
				if (seen.Add(point))
				{
					distinct.Add(point);
				}
			}
			YList hull = new YList();
			if (distinct.Count < 3)
			{
				foreach (YPoint point in distinct)
				{
					hull.Add(point);
				}
				return hull;
			}

			YPoint pivot = distinct[0];
			foreach (YPoint point in distinct)
			{
				if (point.Y < pivot.Y || (point.Y == pivot.Y && point.X < pivot.X))
				{
					pivot = point;
				}
			}
			distinct.Remove(pivot);
			// Every other point lies on the pivot's side of the horizontal line through it, so the
			// orientation test orders them by angle; on a common ray the nearer point comes first.
			distinct.Sort(delegate(YPoint first, YPoint second)
			{
				int orientation = Geom.Orientation(pivot, first, second);
				if (orientation != 0)
				{
					return orientation > 0 ? -1 : 1;
				}
				return YPoint.Distance(pivot, first).CompareTo(YPoint.Distance(pivot, second));
			});

			List<YPoint> stack = new List<YPoint>();
			stack.Add(pivot);
			foreach (YPoint point in distinct)
			{
				while (stack.Count >= 2 && Geom.Orientation(stack[stack.Count - 2], stack[stack.Count - 1], point) <= 0)
				{
					stack.RemoveAt(stack.Count - 1);
				}
				stack.Add(point);
			}
			foreach (YPoint point in stack)
			{
				hull.Add(point);
			}
			return hull;
		}
	}
}
