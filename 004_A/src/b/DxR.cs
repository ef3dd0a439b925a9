/*
 * Orders the edges meeting node g by the shape of their paths from C.oa, each read from the end
 * that lies at g. For each edge it takes the first two path points, plus a third when the path has
 * more than two, to learn whether the path is a single segment, which axis its first segment leans
 * to, and whether it turns back. Two straight paths are compared by coordinate, a straight path
 * against a bent one by the turn flag, and two bent paths by how far their second point lies from
 * g.
 */
using System;
using System.Collections;

namespace B{
#pragma warning disable
	internal sealed class DxR : IComparer
	{
		internal wa C;
		internal wG g;
		
		public DxR(wa graph, wG node)
		{
			C = graph;
			g = node;
		}
		
		public int Compare(Object x, Object y)
		{
			Dz first = (Dz) x;
			Dz second = (Dz) y;
			// An edge counts as starting at g only when g is its M end; otherwise its path is read
			// backwards from the last point.
			bool firstAtNode = g == first.M;
			bool secondAtNode = g == second.M;
			Dx firstPath = C.oa(first);
			Dx secondPath = C.oa(second);
			
			int firstCount = firstPath.C;
			bool firstStraight = firstCount == 2;
			
			int index = firstAtNode?0:firstCount - 1;
			DV firstStart = (DV) firstPath.aa(index);
			index += firstAtNode?1:-1;
			DV firstNext = (DV) firstPath.aa(index);
			bool firstVertical = IsMainlyVertical(firstStart, firstNext);
			DV firstThird;
			bool firstTurn = false;
			if (!firstStraight)
			{
				index += firstAtNode?1:-1;
				firstThird = (DV) firstPath.aa(index);
				firstTurn = TurnsBack(firstStart, firstNext, firstThird);
			}
			
			int secondCount = secondPath.C;
			bool secondStraight = secondCount == 2;
			
			index = secondAtNode?0:secondCount - 1;
			DV secondStart = (DV) secondPath.aa(index);
			index += secondAtNode?1:-1;
			DV secondNext = (DV) secondPath.aa(index);
			bool secondVertical = IsMainlyVertical(secondStart, secondNext);
			bool secondTurn = false;
			if (!secondStraight)
			{
				index += secondAtNode?1:-1;
				DV secondThird = (DV) secondPath.aa(index);
				secondTurn = TurnsBack(secondStart, secondNext, secondThird);
			}
			
			if (firstStraight && secondStraight)
			{
				if (firstVertical != secondVertical)
				{
					// Two straight segments that lean to different axes compare equal.
					return 0;
				}
				double firstCoordinate = firstVertical?firstStart.bd:firstStart.r;
				double secondCoordinate = secondVertical?secondStart.bd:secondStart.r;
				if (firstCoordinate < secondCoordinate)
				{
					return -1;
				}
				if (firstCoordinate > secondCoordinate)
				{
					return 1;
				}
				return 0;
			}
			
			// For example, a straight first path against a second path that turns back gives 1, so
			// the straight edge sorts after it; if the second path does not turn, the result is
			// -1.
			if (firstStraight)
			{
				if (!secondTurn)
				{
					return -1;
				}
				return 1;
			}
			
			if (secondStraight)
			{
				if (!firstTurn)
				{
					return 1;
				}
				return -1;
			}
			
			if (firstTurn && !secondTurn)
			{
				return -1;
			}

			if (!firstTurn && secondTurn)
			{
				return 1;
			}
			
			double firstDistance = DistanceToNode(firstNext, firstVertical);
			double secondDistance = DistanceToNode(secondNext, secondVertical);
			
			// When both paths turn back, the nearer second point comes first; when neither turns,
			// the order is reversed and the farther point comes first.
			if (firstTurn)
			{
				if (firstDistance < secondDistance)
				{
					return -1;
				}
				if (firstDistance > secondDistance)
				{
					return 1;
				}
				return 0;
			}
			if (secondDistance < firstDistance)
			{
				return -1;
			}
			if (secondDistance > firstDistance)
			{
				return 1;
			}
			return 0;
		}
		
		private double DistanceToNode(DV point, bool vertical)
		{
			if (vertical)
			{
				return Ux.Ch.Ci.s(point.r - C.U(g), '˙', 651);
			}
			return Math.Abs(point.bd - C.P(g));
		}
		
		private bool TurnsBack(DV start, DV next, DV third)
		{
			if (Ux.Ch.Ci.s(start.bd - next.bd, 'ß', 141) < Ux.Ch.Ci.s(start.r - next.r, 'l', 62))
			{
				return third.bd <= next.bd;
			}
			else
			{
				return third.r <= next.r;
			}
		}
		
		private bool IsMainlyVertical(DV start, DV next)
		{
			return Ux.Ch.Ci.s(start.bd - next.bd, 'Ƙ', 458) < Math.Abs(start.r - next.r);
		}
	}
}
