/*
 * Orders Fz edges that meet at node coh by the shape of their routed paths, which v.l supplies as
 * Ft lists of Fc points. Each path is read from the end that touches coh: forward from index 0
 * when coh is the edge's u, otherwise backward from the last point. Two-point straight paths are
 * ordered by the position of their end point. Bent paths are ordered first by which side the third
 * point lies on and then by how far the second point is from coh.
 */
using System;
using System.Collections;

namespace l
{
	internal sealed class Fvh:IComparer
	{
		
		internal uM v;
		
		internal uA coh;
		
		public Fvh(uM a, uA b)
		{
			v = a;
			coh = b;
		}
		
		public int Compare(object first, object second)
		{
			int firstCount, secondCount, index;
			double firstDistance, secondDistance;
			
			Fz firstEdge = (Fz) first;
			Fz secondEdge = (Fz) second;
			
			bool firstAtSource = (coh == firstEdge.u);
			bool secondAtSource = (coh == secondEdge.u);
			
			Ft firstPath = (Ft) v.l(firstEdge);
			firstCount = firstPath.l;
			
			bool firstStraight = (firstCount == 2);
			
			// Every path needs at least two points; a third point is read only when the path is
			// not straight.
			index = firstAtSource?0:firstCount - 1;
			
			Fc firstEnd = (Fc) firstPath.W(index);
			
			index += firstAtSource?1:-1;
			
			Fc firstNext = (Fc) firstPath.W(index);
			
			bool firstVertical = IsVertical(firstEnd, firstNext);
			
			bool firstTurnsLow = false;
			
			if (!firstStraight)
			{
				index += firstAtSource?1:-1;
				Fc firstAfter = (Fc) firstPath.W(index);
				
				firstTurnsLow = TurnsToLowerSide(firstEnd, firstNext, firstAfter);
			}
			
			Ft secondPath = (Ft) v.l(secondEdge);
			secondCount = secondPath.l;
			
			bool secondStraight = (secondCount == 2);
			
			index = secondAtSource?0:secondCount - 1;
			
			Fc secondEnd = (Fc) secondPath.W(index);
			
			index += secondAtSource?1:-1;
			
			Fc secondNext = (Fc) secondPath.W(index);
			
			bool secondVertical = IsVertical(secondEnd, secondNext);
			
			bool secondTurnsLow = false;
			
			if (!secondStraight)
			{
				index += secondAtSource?1:-1;
				Fc secondAfter = (Fc) secondPath.W(index);
				
				secondTurnsLow = TurnsToLowerSide(secondEnd, secondNext, secondAfter);
			}
			
			if (firstStraight)
			{
				if (secondStraight)
				{
					// Two straight paths of different orientation compare as equal.
					if (firstVertical != secondVertical)
					{
						return 0;
					}
					double firstPosition = firstVertical?firstEnd.az:firstEnd.ba;
					double secondPosition = secondVertical?secondEnd.az:secondEnd.ba;
					if (firstPosition < secondPosition)
					{
						return -1;
					}
					if (firstPosition > secondPosition)
					{
						return 1;
					}
					return 0;
				}
			}
			
			// A straight path sorts before a bent path that does not turn low and after one that
			// does; the next block handles the mirror case.
			if (firstStraight)
			{
				if (!secondTurnsLow)
				{
					return -1;
				}
				
				return 1;
			}
			
			if (secondStraight)
			{
				if (!firstTurnsLow)
				{
					return 1;
				}
				
				return -1;
			}
			if (firstTurnsLow && !secondTurnsLow)
			{
				return -1;
			}
			if (!firstTurnsLow)
			{
				if (secondTurnsLow)
				{
					return 1;
				}
			}
			
			firstDistance = Distance(firstNext, firstVertical);
			
			secondDistance = Distance(secondNext, secondVertical);
			
			// If both turn low, the nearer second point comes first. If neither does, the farther
			// one comes first; for example, distances 2 and 5 put the path at 5 first.
			if (firstTurnsLow)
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
		
		private double Distance(Fc point, bool vertical)
		{
			if (vertical)
			{
				return FYd.Q(point.ba - v.E(coh), 495, 'Ɩ');
			}
			
			return System.Math.Abs(point.az - v.J(coh));
		}
		
		private bool TurnsToLowerSide(Fc start, Fc bend, Fc end)
		{
			// Compares the az and ba offsets of start from bend through FYd.Q. When the az measure
			// is smaller, end counts as low if its az is at most the bend's; otherwise its ba is
			// tested the same way.
			if (FYd.Q(start.az - bend.az, 178, 'Ë') < FYd.Q(start.ba - bend.ba, 871, '̞'))
			{
				return end.az <= bend.az;
			}
			
			return end.ba <= bend.ba;
		}
		
		private bool IsVertical(Fc start, Fc end)
		{
			return FYd.Q(start.az - end.az, 384, 'ǹ') < System.Math.Abs(start.ba - end.ba);
		}
	}
}
