/*
 * Orders edges at node W by how their point paths from g.cb leave W. For each edge it reads the
 * first two or three points, walking forward when the edge's m is W and backward otherwise. From
 * these it finds whether the first leg counts as vertical and whether a bent path turns back.
 * Straight two-point edges compare by a coordinate of their first point. Bent ones are ranked by
 * turning back and then by the distance of their second point. Each path needs at least two
 * points.
 */
using System;
using System.Collections;
using zaldaNia.Algorithms;

namespace E
{
	internal sealed class AMk : IComparer
	{
		internal hY g;

		internal YG W;

		public AMk(hY g, YG W)
		{
			this.g = g;
			this.W = W;
		}

		public int Compare(object obj, object obj2)
		{
			Az edge = (Az)obj;
			Az edge2 = (Az)obj2;
			bool startsAtNode = this.W == edge.m;
			bool startsAtNode2 = this.W == edge2.m;
			AI points = this.g.cb(edge);
			int count = points.m;
			bool straight = count == 2;
			// When W is not the edge's m, reading starts at the last point, so for a count of 5
			// the points used are indexes 4, 3 and 2.
			int index = (!startsAtNode) ? count - 1 : 0;
			Ah first = (Ah)points.I(index);
			index += ((!startsAtNode) ? -1 : 1);
			Ah second = (Ah)points.I(index);
			bool vertical = this.IsVertical(first, second);
			bool turnsBack = false;
			if (!straight)
			{
				index += ((!startsAtNode) ? -1 : 1);
				Ah third = (Ah)points.I(index);
				turnsBack = this.IsTurningBack(first, second, third);
			}
			AI points2 = this.g.cb(edge2);
			int count2 = points2.m;
			bool straight2 = count2 == 2;
			index = ((!startsAtNode2) ? (count2 - 1) : 0);
			Ah first2 = (Ah)points2.I(index);
			index += ((!startsAtNode2) ? -1 : 1);
			Ah second2 = (Ah)points2.I(index);
			bool vertical2 = this.IsVertical(first2, second2);
			bool turnsBack2 = false;
			if (!straight2)
			{
				index += ((!startsAtNode2) ? -1 : 1);
				Ah third2 = (Ah)points2.I(index);
				turnsBack2 = this.IsTurningBack(first2, second2, third2);
			}
			// Two straight edges of different orientation compare as equal. Otherwise they order
			// by n if vertical, or by U.
			if (straight && straight2)
			{
				if (vertical != vertical2)
				{
					return 0;
				}
				double coordinate = vertical ? first.n : first.U;
				double coordinate2 = vertical2 ? first2.n : first2.U;
				if (coordinate < coordinate2)
				{
					return -1;
				}
				if (coordinate > coordinate2)
				{
					return 1;
				}
				return 0;
			}
			// A straight edge goes before a bent edge that does not turn back, and after one that
			// does. The next block mirrors this for the second edge.
			if (straight)
			{
				if (!turnsBack2)
				{
					return -1;
				}
				return 1;
			}
			if (straight2)
			{
				if (!turnsBack)
				{
					return 1;
				}
				return -1;
			}
			if (turnsBack && !turnsBack2)
			{
				return -1;
			}
			if (!turnsBack && turnsBack2)
			{
				return 1;
			}
			// Turning-back edges sort by ascending distance and others by descending distance.
			// With distances 3 and 7 and no turn back, the edge at 7 comes first.
			double distance = this.GetDistance(second, vertical);
			double distance2 = this.GetDistance(second2, vertical2);
			if (turnsBack)
			{
				if (distance < distance2)
				{
					return -1;
				}
				if (distance > distance2)
				{
					return 1;
				}
				return 0;
			}
			else
			{
				if (distance2 < distance)
				{
					return -1;
				}
				if (distance2 > distance)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// When vertical, the distance is Bz.V of U minus g.j(W). Otherwise it is the absolute gap
		/// between n and g.c(W).
		/// </summary>
		private double GetDistance(Ah ah, bool vertical)
		{
			if (vertical)
			{
				return Bz.V(ah.U - this.g.j(this.W), 1012, 932);
			}
			return Math.Abs(ah.n - this.g.c(this.W));
		}

		/// <summary>
		/// Whichever of the Bz.V n-gap and U-gap is larger picks the axis tested. The third point
		/// turns back when its coordinate on that axis is at most the second point's.
		/// </summary>
		private bool IsTurningBack(Ah ah, Ah ah2, Ah ah3)
		{
			if (Bz.V(ah.n - ah2.n, 249, 169) < Bz.V(ah.U - ah2.U, 806, 886))
			{
				return ah3.n <= ah2.n;
			}
			return ah3.U <= ah2.U;
		}

		private bool IsVertical(Ah ah, Ah ah2)
		{
			return Bz.V(ah.n - ah2.n, 195, 147) < Math.Abs(ah.U - ah2.U);
		}

		/// <summary>
		/// A state machine whose path depends on the arguments and on entries of two external byte
		/// tables. Result is null, type.MakeArrayType() or typeof(Aht).
		/// </summary>
		internal static Type U<T>(T type, short first, short second) where T : Type
		{
			Type result = null;
			int counter = 0;
			int dividend = 0;
			int subtrahend = 0;
			byte[] table = xY.SJD.cL;
			byte[] otherTable = QI.HR.YQ;
			int state = 4;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 8:
					state = otherTable[316] - 23;
					break;
				case 1:
					state = (97 < dividend / 4 - subtrahend) ? 5 : 2;
					break;
				case 2:
					return result;
				case 4:
					counter = 0;
					state = 5;
					break;
				case 5:
					if ((((second ^ first) - 121) ^ counter) == 0)
					{
						state = otherTable[50] - otherTable[42];
					}
					else
					{
						state = table[127] - 157;
					}
					break;
				// Here dividend / 4 - subtrahend gives 388 / 4 - 29 = 68. That is not above 97, so
				// the machine goes to state 2 and returns the current result.
				case 6:
				case 9:
					counter++;
					dividend = 388;
					subtrahend = 29;
					state = (97 < dividend / 4 - subtrahend) ? 5 : 2;
					break;
				case 7:
					result = type.MakeArrayType();
					state = 9;
					break;
				case 10:
					result = typeof(Aht);
					state = 9;
					break;
				default:
					state = 4;
					break;
				}
			}
		}
	}
}
