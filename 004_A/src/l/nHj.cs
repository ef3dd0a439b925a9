/*
 * Orders the edges at node F by the shape of their point lists from t. For each edge the first
 * segment leaving F is classed as vertical or not and, if the edge bends, as reversed or not.
 * Reversed bent edges sort first, then straight ones, then non-reversed bent ones.
 */
using System;
namespace l
{
	internal sealed class nHj : System.Collections.IComparer
	{
		internal pn t;
		internal zaldaNia.jalsaTro.Algorithms.DH F;
		public nHj(pn context, zaldaNia.jalsaTro.Algorithms.DH node)
		{
			this.t = context;
			this.F = node;
		}
		public int Compare(object first, object second)
		{
			zaldaNia.jalsaTro.Algorithms.Dp firstEdge = (zaldaNia.jalsaTro.Algorithms.Dp)first;
			zaldaNia.jalsaTro.Algorithms.Dp secondEdge = (zaldaNia.jalsaTro.Algorithms.Dp)second;
			// When F is d the points are read forward from index 0, otherwise backward from the
			// last, so index always steps away from F.
			bool firstAtNode = this.F == firstEdge.d;
			bool secondAtNode = this.F == secondEdge.d;
			nH firstPoints = this.t.Z(firstEdge);
			int firstCount = firstPoints.i;
			// Exactly two points means a single segment with no third point to read; every point
			// list needs at least two.
			bool firstStraight = firstCount == 2;
			int index = firstAtNode ? 0 : (firstCount - 1);
			ni firstStart = (ni)firstPoints.y(index);
			index += (firstAtNode ? 1 : -1);
			ni firstNext = (ni)firstPoints.y(index);
			bool firstVertical = this.IsVertical(firstStart, firstNext);
			bool firstReversed = false;
			if (!firstStraight)
			{
				index += (firstAtNode ? 1 : -1);
				ni firstThird = (ni)firstPoints.y(index);
				firstReversed = this.IsReversed(firstStart, firstNext, firstThird);
			}
			nH secondPoints = this.t.Z(secondEdge);
			int secondCount = secondPoints.i;
			bool secondStraight = secondCount == 2;
			index = (secondAtNode ? 0 : (secondCount - 1));
			ni secondStart = (ni)secondPoints.y(index);
			index += (secondAtNode ? 1 : -1);
			ni secondNext = (ni)secondPoints.y(index);
			bool secondVertical = this.IsVertical(secondStart, secondNext);
			bool secondReversed = false;
			if (!secondStraight)
			{
				index += (secondAtNode ? 1 : -1);
				ni secondThird = (ni)secondPoints.y(index);
				secondReversed = this.IsReversed(secondStart, secondNext, secondThird);
			}
			// Straight edges of different orientation tie. Otherwise they compare start bc if
			// vertical, bd if not, so vertical starts at bc 10 and 4 give 1.
			if (firstStraight && secondStraight)
			{
				if (firstVertical != secondVertical)
				{
					return 0;
				}
				double firstValue = firstVertical ? firstStart.bc : firstStart.bd;
				double secondValue = secondVertical ? secondStart.bc : secondStart.bd;
				if (firstValue < secondValue)
				{
					return -1;
				}
				if (firstValue > secondValue)
				{
					return 1;
				}
				return 0;
			}
			else
			{
				// A straight edge goes before a bent edge unless the bent edge is reversed.
				if (firstStraight)
				{
					if (!secondReversed)
					{
						return -1;
					}
					return 1;
				}
				else
				{
					if (secondStraight)
					{
						if (firstReversed)
						{
							return -1;
						}
						return 1;
					}
					else
					{
						if (firstReversed && !secondReversed)
						{
							return -1;
						}
						if (!firstReversed && secondReversed)
						{
							return 1;
						}
						// Two reversed edges put the nearer second point first. Two non-reversed
						// edges put the farther first, so distances 5 and 2 return -1.
						double firstDistance = this.GetDistance(firstNext, firstVertical);
						double secondDistance = this.GetDistance(secondNext, secondVertical);
						if (firstReversed)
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
						else
						{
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
					}
				}
			}
		}
		/// <summary>
		/// Vertical segments use the E value of the second point's bd offset from t.r(F). Other
		/// segments use the absolute bc offset from t.k(F).
		/// </summary>
		private double GetDistance(ni point, bool vertical)
		{
			if (vertical)
			{
				return nfX.ATh.E(point.bd - this.t.r(this.F), 'Ļ', 364);
			}
			return Math.Abs(point.bc - this.t.k(this.F));
		}
		/// <summary>
		/// When the E value of the bc difference is below that of bd, the bend is judged on bc,
		/// otherwise on bd. It counts as reversed when the third point's value is at most next's,
		/// ties included.
		/// </summary>
		private bool IsReversed(ni start, ni next, ni third)
		{
			if (nfX.ATh.E(start.bc - next.bc, '£', 244) < nfX.ATh.E(start.bd - next.bd, 'ǚ', 397))
			{
				return third.bc <= next.bc;
			}
			return third.bd <= next.bd;
		}
		/// <summary>
		/// True only when the bc difference's E value is strictly below the absolute bd difference;
		/// equal values count as not vertical.
		/// </summary>
		private bool IsVertical(ni start, ni next)
		{
			return nfX.ATh.E(start.bc - next.bc, 'ƥ', 498) < Math.Abs(start.bd - next.bd);
		}
	}
}
