/*
 * Orders edges that share the node root, using the first points of each edge's point list in
 * layout, read from the root end. A list of exactly two points is treated as a special case,
 * compared by the first point's coordinate. Longer lists are ranked by whether their third point
 * lies on or before the second (CrossesSecond). Remaining ties are broken by the second point's
 * distance from root.
 */
using System;
using System.Collections;
namespace H
{
	internal sealed class CVR:System.Collections.IComparer
	{
		internal Ys layout;
		internal Ya root;
		public CVR(Ys layout, Ya root)
		{
			this.layout = layout;
			this.root = root;
		}
		public int Compare(object obj1, object obj2)
		{
			int c1;
			int c2;
			double d1, d2;
			// Both arguments must be YC edges and the cast throws otherwise; each list needs at
			// least two points, and at least three unless it has exactly two.
			YC e1 = (YC) obj1;
			YC e2 = (YC) obj2;
			bool s1FirstStacked = root == e1.J;
			bool s2FirstStacked = root == e2.J;
			Cf stackForS1 = layout.f(e1);
			c1 = stackForS1.o;
			bool stackWithCrossingS1 = c1 == 2;
			// Walks from the root end: if root is e1.J it reads indices 0, 1, 2 forward; otherwise
			// with c1 = 4 it reads I(3), I(2), then best from I(1).
			int choice = s1FirstStacked ? 0 : c1 - 1;
			CG pos11 = (CG) stackForS1.I(choice);
			choice += s1FirstStacked ? 1 : -1;
			CG pos12 = (CG) stackForS1.I(choice);
			bool orderSwitched1 = IsOrderSwitched(pos11, pos12);
			bool bestCrossesSecond1 = false;
			if (!stackWithCrossingS1)
			{
				choice += s1FirstStacked ? 1 : -1;
				CG best1 = (CG) stackForS1.I(choice);
				bestCrossesSecond1 = CrossesSecond(pos11, pos12, best1);
			}
			Cf stackForS2 = layout.f(e2);
			c2 = stackForS2.o;
			bool stackWithCrossingS2 = c2 == 2;
			choice = s2FirstStacked ? 0 : c2 - 1;
			CG pos21 = (CG) stackForS2.I(choice);
			choice += s2FirstStacked ? 1 : -1;
			CG pos22 = (CG) stackForS2.I(choice);
			bool orderSwitched2 = IsOrderSwitched(pos21, pos22);
			bool bestCrossesSecond2 = false;
			if (!stackWithCrossingS2)
			{
				choice += s2FirstStacked ? 1 : -1;
				CG best2 = (CG) stackForS2.I(choice);
				bestCrossesSecond2 = CrossesSecond(pos21, pos22, best2);
			}
			// When both lists have exactly two points, this block always returns, so the later
			// checks see at most one such edge.
			if (stackWithCrossingS1)
			{
				if (stackWithCrossingS2)
				{
					// Edges whose first two points lean in different directions are treated as
					// equal, and only like-oriented ones are compared by coordinate.
					if (orderSwitched1 != orderSwitched2)
					{
						return 0;
					}
					else
					{
						double xP1 = orderSwitched1 ? pos11.ar : pos11.at;
						double xP2 = orderSwitched2 ? pos21.ar : pos21.at;
						if (xP1 < xP2)
						{
							return -1;
						}
						else
						{
							if (xP1 > xP2)
							{
								return 1;
							}
							else
							{
								return 0;
							}
						}
					}
				}
			}
			// A two-point edge sorts before an edge whose best point does not cross its second
			// point, and after one whose best point does.
			if (stackWithCrossingS1)
			{
				if (!bestCrossesSecond2)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			if (stackWithCrossingS2)
			{
				if (!bestCrossesSecond1)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			if (bestCrossesSecond1 && !bestCrossesSecond2)
			{
				return -1;
			}
			else
			{
				if (!bestCrossesSecond1)
				{
					if (bestCrossesSecond2)
					{
						return 1;
					}
				}
			}
			// Distance is taken along at when the order is switched and along ar otherwise.
			d1 = DistanceToRoot(pos12, orderSwitched1);
			d2 = DistanceToRoot(pos22, orderSwitched2);
			// The distance order flips with bestCrossesSecond1: nearer first when it crosses,
			// farther first when it does not.
			if (bestCrossesSecond1)
			{
				if (d1 < d2)
				{
					return -1;
				}
				else
				{
					if (d1 > d2)
					{
						return 1;
					}
					else
					{
						return 0;
					}
				}
			}
			else
			{
				if (d2 < d1)
				{
					return -1;
				}
				else
				{
					if (d2 > d1)
					{
						return 1;
					}
					else
					{
						return 0;
					}
				}
			}
		}
		private double DistanceToRoot(CG point, bool xDirection)
		{
			if (xDirection)
			{
				return PK.ri.M(point.at - layout.E(root),630,'ȉ');
			}
			else
			{
				return System.Math.Abs(point.ar - layout.R(root));
			}
		}
		/// <summary>
		/// The axis is chosen by comparing the values derived from the two coordinate differences;
		/// the test is non-strict, so best lying exactly on pos2 counts as crossing.
		/// </summary>
		private bool CrossesSecond(CG pos1, CG pos2, CG best)
		{
			if (PK.ri.M(pos1.ar - pos2.ar,635,'Ȅ')
				< PK.ri.M(pos1.at - pos2.at,384,'ǿ'))
			{
				return best.ar <= pos2.ar;
			}
			else
			{
				return best.at <= pos2.at;
			}
		}
		private bool IsOrderSwitched(CG pos1, CG pos2)
		{
			return PK.ri.M(pos1.ar - pos2.ar,576,'ȿ') < System.Math.Abs(pos1.at - pos2.at);
		}
	}
}
