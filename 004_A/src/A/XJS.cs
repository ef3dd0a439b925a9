/*
 * Builds neighbour pairs for a YJS from node positions. S sorts the infos by x and then y, and
 * nudges equal points upward so no two coincide. It then sweeps the sorted points into a
 * triangulated hull whose edges are paired with their twins in a reverse map. Interior diagonals
 * are flipped wherever an in-circle test is positive. Each undirected edge finally becomes one
 * pair in infos, after the old pairs are cleared.
 */
using System.Collections;

namespace A
{
	internal class XJS
	{
		/// <summary>
		/// The comparer orders infos by x ascending and breaks ties by y ascending; equal points
		/// compare as 0.
		/// </summary>
		private sealed class WJS:IComparer
		{
			public WJS()
			{
			}

			public int Compare(object o1, object o2)
			{
				OJS first = (OJS) o1;
				OJS second = (OJS) o2;
				if ((first.T() < second.T()) || (first.T() == second.T() && first.L() < second.L()))
				{
					return -1;
				}
				else if ((first.T() > second.T()) || (first.T() == second.T() && first.L() > second.L()))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		private XJS()
		{
		}

		public static void S(YJS infos)
		{
			OJS[] sorted = infos.L();
            JVC.S(sorted, new WJS());
			double lastX = double.MinValue;
			double lastY = double.MinValue;
			for (int i = 0; i < sorted.Length; i++)
			{
				OJS info = sorted[i];
				double x = info.T();
				double y = info.L();
				// Equal x with a y at or below the last one is raised by 0.1 above it. For
				// example, y values 5, 5 and 5.05 at the same x become 5, 5.1 and 5.2. OJS.S
				// ignores a value at or below the info's minY.
				if (lastX == x && y <= lastY)
				{
					y = lastY + 0.1;
					info.S(y);
				}
				lastX = x;
				lastY = y;
			}
			FZE graph = infos.F();
			XBE reversed = graph.BC();
			// The hull sweep returns null with fewer than two infos, and the flip pass is then
			// skipped.
			ABE outerEdge = XJS.S(infos, sorted, reversed);
			if (outerEdge != null)
			{
				XJS.S(infos, reversed, outerEdge);
			}
			graph.SC(reversed);
			infos.T();
			ABE[] edges = graph.AS();
			for (int j = 0; j < edges.Length; j++)
			{
				ABE edge = edges[j];
				// Every edge has a twin, so only the direction from the lower to the higher node
				// index registers a pair. Each neighbour pair is therefore added once.
				if (edge.O.U < edge.G.U)
				{
					OJS source = infos.P(edge.O);
					OJS target = infos.P(edge.G);
					infos.S(source, target);
				}
				graph.ME(edge);
			}
		}

		/// <summary>
		/// With three or fewer nodes there are no interior diagonals to flip, so the method
		/// returns.
		/// </summary>
		private static void S(YJS infos, XBE reversed, ABE outerEdge)
		{
			if (infos.S() <= 3)
			{
				return;
			}
			FZE graph = infos.F();
			// The hull is marked by following next-edge steps from outerEdge until the walk
			// returns to it; hull edges and their twins are never flipped.
			bool[] onHull = new bool[graph.SS];
			ABE edge = outerEdge;
			do
			{
				onHull[edge.U] = true;
				edge = XJS.S(edge, reversed);
			}
			while (outerEdge != edge);
			// pending acts as a stack seeded with every edge; each flip pushes the four edges
			// around the quadrilateral so they are checked again.
			IES pending = new IES(graph.XE * 6);
			YBE cursor = graph.ZS();
			while (cursor.O)
			{
				pending.M(cursor.PE);
				cursor.G();
			}
			while (!pending.G)
			{
				ABE candidate = (ABE) pending.CS(pending.Count - 1);
				ABE twin = (ABE) reversed.Q(candidate);
				if (onHull[candidate.U] || onHull[twin.U])
				{
					continue;
				}
				ABE twinNext = XJS.S(twin, reversed);
				ABE candidateNext = XJS.S(candidate, reversed);
				OJS first = infos.P(twinNext.O);
				OJS second = infos.P(twinNext.G);
				OJS third = infos.P(candidateNext.O);
				OJS fourth = infos.P(candidateNext.G);
				// Both orientation tests require the quadrilateral around the diagonal to be
				// convex before a flip is allowed.
				if (!XJS.S(fourth, first, second))
				{
					continue;
				}
				if (!XJS.S(second, third, fourth))
				{
					continue;
				}
				// A flip happens only when the determinant is strictly positive, so cocircular
				// points are left as they are.
				if (XJS.S(first, second, third, fourth) <= 0)
				{
					continue;
				}
				ABE twinNextNext = XJS.S(twinNext, reversed);
				ABE candidateNextNext = XJS.S(candidateNext, reversed);
				pending.M(twinNext);
				pending.M(twinNextNext);
				pending.M(candidateNext);
				pending.M(candidateNextNext);
				// This flips the diagonal: the candidate and its twin are re-attached next to the
				// neighbouring edges so they join the other two corners.
				graph.HE(candidate, twinNextNext, candidateNext, EEE.P, EEE.P);
				graph.HE(twin, candidateNextNext, twinNext, EEE.P, EEE.P);
			}
		}

		/// <summary>
		/// Returns the sign of the in-circle determinant of the fourth point against the first
		/// three, with the first as origin. For (0,0), (1,0), (0,1) and (1,1) the minors are 1, 1
		/// and -1, the fourth squared length is 2, and the determinant is 1 + 1 - 2 = 0, so the
		/// result is 0.
		/// </summary>
		private static int S(OJS first, OJS second, OJS third, OJS fourth)
		{
			double originX = first.T();
			double originY = first.L();
			double secondX = second.T() - originX;
			double secondY = second.L() - originY;
			double secondSq = secondX * secondX + secondY * secondY;
			double thirdX = third.T() - originX;
			double thirdY = third.L() - originY;
			double thirdSq = thirdX * thirdX + thirdY * thirdY;
			double minorX = thirdY * secondSq - secondY * thirdSq;
			double minorY = secondX * thirdSq - thirdX * secondSq;
			double minorSq = secondY * thirdX - secondX * thirdY;
			double fourthX = fourth.T() - originX;
			double fourthY = fourth.L() - originY;
			double fourthSq = fourthX * fourthX + fourthY * fourthY;
			double determinant = minorX * fourthX + minorY * fourthY + minorSq * fourthSq;
			if (determinant != 0)
			{
				if (determinant > 0)
				{
					return 1;
				}
				return -1;
			}
			return 0;
		}

		private static ABE S(YJS infos, OJS[] sorted, XBE reversed)
		{
			if (sorted.Length < 2)
			{
				return null;
			}
			FZE graph = infos.F();
			OJS first = sorted[0];
			OJS current = sorted[1];
			// The first two points start the hull as a twin pair of edges, both stored in
			// reversed.
			ABE forward = graph.ZE(first.Z(), current.Z());
			ABE backward = graph.ZE(current.Z(), first.Z());
			reversed.H(forward, backward);
			reversed.H(backward, forward);
			for (int i = 2; i < sorted.Length; i++)
			{
				ABE hullEdge = current.Z().ZE;
				current = sorted[i];
				// Steps backward along the hull from the last point's first edge while the new
				// point lies on the positive side of the hull edge.
				do
				{
					hullEdge = XJS.P(hullEdge, reversed);
				}
				while (XJS.S(current, hullEdge, infos));
				// Steps forward and joins the new point to each hull node it can see, storing each
				// new twin pair in reversed.
				do
				{
					ABE next = XJS.S(hullEdge, reversed);
					ABE inEdge = graph.ZE(next.O, next, current.Z(), (ABE) null, EEE.P, EEE.P);
					ABE outEdge = graph.ZE(current.Z(), next.O);
					reversed.H(inEdge, outEdge);
					reversed.H(outEdge, inEdge);
					hullEdge = next;
				}
				while (XJS.S(current, hullEdge, infos));
			}
			return graph.FS;
		}

		/// <summary>
		/// Returns the twin of the edge before this one at its source, wrapping to the source's
		/// last edge when there is none.
		/// </summary>
		private static ABE P(ABE edge, OBE reverseMap)
		{
			ABE previous = edge.SE;
			if (previous == null)
			{
				previous = edge.O.AE;
			}
			return (ABE) reverseMap.Q(previous);
		}

		/// <summary>
		/// Returns the edge after this edge's twin at the twin's source, wrapping to that node's
		/// first edge.
		/// </summary>
		private static ABE S(ABE edge, OBE reverseMap)
		{
			ABE twin = (ABE) reverseMap.Q(edge);
			ABE next = twin.NE;
			if (next != null)
			{
				return next;
			}
			return twin.O.ZE;
		}

		/// <summary>
		/// True only when MU.S reports a strictly positive orientation of the point against start
		/// to end; collinear points give false.
		/// </summary>
		private static bool S(OJS point, OJS start, OJS end)
		{
			double x = point.T();
			double y = point.L();
			int orientation = MU.S(x, y, start.T(), start.L(), end.T(), end.L());
			return orientation > 0;
		}

		private static bool S(OJS point, ABE edge, YJS infos)
		{
			OJS start = infos.P(edge.O);
			OJS end = infos.P(edge.G);
			double x = point.T();
			int orientation = MU.S(x, point.L(), start.T(), start.L(), end.T(), end.L());
			return orientation > 0;
		}
	}
}
