/*
 * Orders edges around the node S by the shape of their paths near S. For each edge it reads the
 * path points starting from the end at S and notes whether the first leg is steep. For paths of
 * more than two points it also notes whether the path turns toward lower values at the second
 * point. Straight two-point paths are ranked by a start coordinate, and turning paths come before
 * non-turning ones. Ties among bending paths are broken by the distance of their second point from
 * S.
 */
using System;
using System.Collections;
namespace A
{
	
	/// <summary> Compares two edges based on their geometry.
	/// 
	/// </summary>
	internal class VUL:IComparer
	{
		const double Epsilon = 1E-07;
		
		internal JCR L;
		internal VAR S;
		
		public VUL(JCR graph, VAR node)
		{
			this.L = graph;
			S = node;
		}
		
		public virtual int Compare(System.Object o1, System.Object o2)
		{
			OXR first = (OXR) o1, second = (OXR) o2;
			bool firstStartsHere = S == first.Q;
			bool secondStartsHere = S == second.Q;
			FXR firstPath = L.OS(first);
			int firstCount = firstPath.Count;
			bool firstIsLine = (firstCount == 2);
			// Starts at index 0 when the edge's Q is S and at the last point otherwise, stepping
			// inward either way.
			int index = firstStartsHere?0:firstCount - 1;
			IP firstStart = (IP) firstPath.UR(index);
			index += firstStartsHere?1:- 1;
			IP firstNext = (IP) firstPath.UR(index);
			bool firstSteep = IsSteep(firstStart, firstNext);
			bool firstTurn = false;
			if (!firstIsLine)
			{
				index += firstStartsHere?1:- 1;
				firstTurn = TurnsToLower(firstStart, firstNext, (IP) firstPath.UR(index));
			}
			FXR secondPath = L.OS(second);
			int secondCount = secondPath.Count;
			bool secondIsLine = (secondCount == 2);
			index = secondStartsHere?0:secondCount - 1;
			IP secondStart = (IP) secondPath.UR(index);
			index += secondStartsHere?1:- 1;
			IP secondNext = (IP) secondPath.UR(index);
			bool secondSteep = IsSteep(secondStart, secondNext);
			bool secondTurn = false;
			if (!secondIsLine)
			{
				index += secondStartsHere?1:- 1;
				secondTurn = TurnsToLower(secondStart, secondNext, (IP) secondPath.UR(index));
			}
			if (firstIsLine && secondIsLine)
			{
				// Two straight edges of different steepness compare as equal.
				if (firstSteep != secondSteep)
					return 0;
				double firstValue = firstSteep?firstStart.R:firstStart.L;
				double secondValue = secondSteep?secondStart.R:secondStart.L;
				if (firstValue < secondValue)
					return - 1;
				else if (firstValue > secondValue)
					return 1;
				else
					return 0;
			}
			else if (firstIsLine)
			{
				// e1 is a line
				if (!secondTurn)
					return - 1;
				// Reached only when the second edge turns, so the straight first edge sorts after
				// it.
				return 1;
			}
			else if (secondIsLine)
			{
				// e2 is a line
				if (!firstTurn)
					return 1;
				// Reached only when the first edge turns, so it sorts before the straight second
				// edge.
				return - 1;
			}
			// neither line
			if (firstTurn && !secondTurn)
			{
				return - 1;
			}
			else if (!firstTurn && secondTurn)
			{
				return 1;
			}
			else
			{
				// Turning edges sort by increasing distance of their second point from S, and
				// non-turning ones by decreasing distance.
				double firstDistance = DistanceToNode(firstNext, firstSteep);
				double secondDistance = DistanceToNode(secondNext, secondSteep);
				if (firstTurn)
				{
					if (firstDistance < secondDistance)
						return - 1;
					else if (firstDistance > secondDistance)
						return 1;
					else
						return 0;
				}
				else if (secondDistance < firstDistance)
					return - 1;
				else if (secondDistance > firstDistance)
					return 1;
				else
					return 0;
			}
		}

		private double DistanceToNode(IP point, bool steep)
		{
			if (steep)
			{
				// Steep legs measure along L against BL of S, and the others measure along R
				// against PL of S.
				return System.Math.Abs(point.L - this.L.BL(S));
			}
			else
			{
				return System.Math.Abs(point.R - this.L.PL(S));
			}
		}

		private bool TurnsToLower(IP first, IP second, IP third)
		{
			// On a steep first leg the third point must not exceed the second in R; on other legs
			// it must not exceed it in L.
			if (System.Math.Abs(first.R - second.R) < System.Math.Abs(first.L - second.L))
			{
				return third.R <= second.R;
			}
			else
				return third.L <= second.L;
		}

		/// <summary>
		/// A leg is steep when its R change is smaller than its L change. For example, from (R 0, L
		/// 0) to (R 1, L 5), 1 &lt; 5.
		/// </summary>
		private bool IsSteep(IP first, IP second)
		{
			return System.Math.Abs(first.R - second.R) < System.Math.Abs(first.L - second.L);
		}
	}
}
