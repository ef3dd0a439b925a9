/*
 * Arranges the port-label rectangles of a node's children, in mode B by default, and reports qi.L
 * as the direction for every node. LS places the first child alone and the rest in left/right
 * pairs around a shared center shape. After each left rectangle it updates a side shape, and the
 * next left rectangle is measured against that shape. All child rectangles are merged into the
 * first child's rectangle, which joins the node's rectangle after portPlacement and the computed
 * bounds have been applied. The static K is a table-driven state machine.
 */
using s;
using r;
using q;
using zaldaNia.Algorithms.Styles;
using p;
using w;
namespace r
{
	public class Ywa : YCK
	{
		/// <summary>
		/// Starts as qTI.Y and is exposed through C; LS calls its e method for every node with
		/// children.
		/// </summary>
		private YCK.qTI portPlacement;
		
		public Ywa() : this(YCK.qTJ.B)
		{
		}
		
		public Ywa(YCK.qTJ mode) : base(mode)
		{
			portPlacement = YCK.qTI.Y;
		}
		
		protected override qi yk(tK currentNode)
		{
			return qi.L;
		}
		
		protected override YCd LS(tK currentNode, qi direction)
		{
			YCd portLabelRect = this.r(currentNode);
			if (currentNode.I == 0)
			{
				this.ConfigurePortGrid(currentNode, unchecked((sbyte)direction), portLabelRect);
				return portLabelRect;
			}
			Yd center = new Yd(0);
			Yd sideOffset = new Yd(0);
			Yd adjustedCenter = new Yd(center.P);
			portLabelRect.o(center, cfa);
			portLabelRect.tg();
			// Both offsets start at the extreme doubles. They are folded with the r() of each
			// placed rectangle, and finally with the node rectangle's tv() and z(), to form the
			// bounds.
			double offsetForLeftLabel = double.MaxValue;
			double offsetForRightLabel = double.MinValue;
			Yz firstEdge = currentNode.W;
			YCd firstPortLabelRect = j(firstEdge.S);
			firstPortLabelRect.tn();
			firstPortLabelRect.D(center, cfa * 0.5);
			firstPortLabelRect.j(sideOffset, cfa * 0.5);
			YCN.qTs firstGridInfo = D(firstEdge, firstPortLabelRect);
			firstGridInfo.yP(0);
			firstGridInfo.l();
			offsetForLeftLabel = sq.d(offsetForLeftLabel, firstPortLabelRect.r(), 369, 312);
			offsetForRightLabel = Vf.d(offsetForRightLabel, firstPortLabelRect.r(), 386, 500);
			double width = firstGridInfo.w().S;
			firstPortLabelRect.tn();
			firstPortLabelRect.tw(sideOffset);
			firstPortLabelRect.tD(adjustedCenter);
			YCd previousRect = firstPortLabelRect;
			// Children after the first are taken two at a time. With five children, c1 is placed
			// alone, the pairs are (c2, c3) and (c4, c5), and the loop breaks when c5 has no next
			// edge. With four children the last pass has c4 as left and no right, so its anchor
			// comes from c3's rectangle.
			Yz e = currentNode.W;
			while (e != null)
			{
				Yz leftEdge = e.t;
				if (leftEdge == null)
				{
					break;
				}
				Yz rightEdge = leftEdge.t;
				YCd leftRect = j(leftEdge.S);
				YCd rightRect = null;
				if (rightEdge != null)
				{
					rightRect = j(rightEdge.S);
				}
				Yd anchor;
				if (rightRect == null)
				{
					anchor = new Yd(previousRect.l());
				}
				else
				{
					rightRect.D(center, cfa * 0.5);
					anchor = new Yd(Vf.d(previousRect.l(), rightRect.l(), 371, 261));
				}
				leftRect.D(anchor, cfa * 0.5);
				double shapeDistance = sideOffset.El(leftRect.yh(3));
				double lineDistance = sideOffset.El(new Yd(center.P, anchor.P, leftRect.r()));
				// The left rectangle moves by the sq.d result of two distances, to the side shape
				// and to the line through center, anchor and its own r(), minus half of cfa.
				// sideOffset is then extended along that line for the next pair.
				leftRect.ty(sq.d(shapeDistance, lineDistance, 1, 72) - cfa * 0.5);
				sideOffset.j(center.P, anchor.P, leftRect.r());
				if (rightRect != null)
				{
					rightRect.j(sideOffset, cfa * 0.5);
					YCN.qTs rightGridInfo = D(rightEdge, rightRect);
					rightGridInfo.yP(0);
					rightGridInfo.l();
					offsetForLeftLabel = sq.d(offsetForLeftLabel, rightRect.r(), 1003, 930);
					offsetForRightLabel = Vf.d(offsetForRightLabel, rightRect.r(), 173, 219);
					rightRect.tn();
					rightRect.tw(sideOffset);
					rightRect.tD(adjustedCenter);
					firstPortLabelRect.yL(rightRect);
				}
				YCN.qTs leftGridInfo = D(leftEdge, leftRect);
				leftGridInfo.yP(0);
				leftGridInfo.l();
				offsetForLeftLabel = sq.d(offsetForLeftLabel, leftRect.r(), 610, 555);
				offsetForRightLabel = Vf.d(offsetForRightLabel, leftRect.r(), 743, 657);
				leftRect.tn();
				leftRect.tD(adjustedCenter);
				leftRect.tw(sideOffset);
				firstPortLabelRect.yL(leftRect);
				e = rightEdge;
				previousRect = rightRect;
			}
			portPlacement.e(portLabelRect, cff, cfa * 0.5);
			offsetForLeftLabel = sq.d(offsetForLeftLabel, portLabelRect.tv(), 59, 114);
			offsetForRightLabel = System.Math.Max(offsetForRightLabel, portLabelRect.z());
			Yd bounds = new Yd(offsetForLeftLabel, offsetForRightLabel, width);
			portLabelRect.ti(bounds);
			portLabelRect.yL(firstPortLabelRect);
			this.ConfigurePortGrid(currentNode, unchecked((sbyte)direction), portLabelRect);
			return portLabelRect;
		}
		
		private void ConfigurePortGrid(tK currentNode, sbyte direction, YCd portLabelRect)
		{
			YCN.qTM gridInfo = i(currentNode, portLabelRect);
			// Unlike the same step in YwM, the grid is fetched and the rectangle refreshed before
			// the null check, so nodes without an o edge still get tn.
			portLabelRect.tn();
			if (currentNode.o == null)
			{
				return;
			}
			Nj firstInEdge = q(currentNode);
			// Directions 1 to 3 have a default branch, so port values without a case still set
			// z(0). For example, direction 1 with port value 1 sets z(0) and then calls Ab(1).
			switch (direction)
			{
				case 0:
				{
					switch (unchecked((sbyte)firstInEdge.I))
					{
						case 2:
							gridInfo.TK(0, true);
							gridInfo.H(0, true);
							break;
						case 4:
							gridInfo.H(0, true);
							break;
						case 8:
							gridInfo.j(0, true);
							break;
					}
					gridInfo.yP(1);
					break;
				}
				
				case 1:
				{
					switch (unchecked((sbyte)firstInEdge.I))
					{
						case 2:
							gridInfo.TK(0, true);
							gridInfo.H(0, true);
							gridInfo.z(0, true);
							break;
						case 4:
							gridInfo.H(0, true);
							gridInfo.z(0, true);
							break;
						case 8:
							gridInfo.j(0, true);
							gridInfo.z(0, true);
							break;
						default:
							gridInfo.z(0, true);
							break;
					}
					gridInfo.Ab(1);
					break;
				}
				
				case 2:
				{
					switch (unchecked((sbyte)firstInEdge.I))
					{
						case 2:
							gridInfo.TK(0, true);
							gridInfo.H(0, true);
							gridInfo.z(0, true);
							gridInfo.H(1, true);
							break;
						case 4:
							gridInfo.H(0, true);
							gridInfo.z(0, true);
							gridInfo.H(1, true);
							break;
						case 8:
							gridInfo.j(0, true);
							gridInfo.z(0, true);
							gridInfo.j(1, true);
							break;
						default:
							gridInfo.z(0, true);
							gridInfo.j(1, true);
							break;
					}
					gridInfo.Gw(1);
					break;
				}
				
				case 3:
				{
					switch (unchecked((sbyte)firstInEdge.I))
					{
						case 1:
							gridInfo.z(0, true);
							break;
						case 2:
							gridInfo.TK(0, true);
							gridInfo.j(0, true);
							gridInfo.z(0, true);
							break;
						case 4:
							gridInfo.H(0, true);
							gridInfo.z(0, true);
							break;
						default:
							gridInfo.j(0, true);
							gridInfo.z(0, true);
							break;
					}
					gridInfo.AZ(1);
					break;
				}
			}
			portLabelRect.tn();
		}
		
		public virtual YCK.qTI C
		{
			get
			{
				return portPlacement;
			}
			
			set
			{
				portPlacement = value;
			}
		}
		
		internal static bool K(double value, int first, short second)
		{
			bool result = false;
			int number = 0;
			int counter = 0;
			int state = 11;
			int[] aP = YYt.aP;
			byte[] bytes = YPB.Q;
			char[] chars = YEi.OL;
			byte[] hE = iV.DP.hE;
			// The machine starts in state 11 with counter 0. When (second ^ first) - 78 is zero it
			// sets result to double.IsNaN(value); for example, first 78 with second 0 takes this
			// branch. Any other pair goes to state 6, which sets result to true. Later transitions
			// come from shared table entries.
			while (true)
			{
				switch (state)
				{
					case 0:
						result = double.IsNaN(value);
						state = 7;
						break;
					case 1:
						return result;
					case 3:
					case 10:
						counter = 0;
						state = 11;
						break;
					case 4:
						state = bytes[90] - 88;
						break;
					case 5:
						state = 11;
						break;
					case 6:
						result = true;
						state = bytes[90] - 88;
						break;
					case 7:
					case 9:
						counter++;
						number = second * second;
						number = second + number;
						state = chars[149] - 48760;
						break;
					case 8:
						if (number % 2 != 0)
						{
							state = 11;
						}
						else
						{
							state = hE[261] - 145;
						}
						break;
					case 11:
						if ((((second ^ first) - 78) ^ counter) == 0)
						{
							state = 0;
						}
						else
						{
							state = 6;
						}
						break;
					default:
						state = aP[171] - 27123;
						break;
				}
			}
		}
	}
}
