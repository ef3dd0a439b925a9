/*
 * Places port labels for a node's children in mode B and reports qi.B as the direction for every
 * node. LS merges each child's rectangle into the node's rectangle, and ConfigurePortGrid then
 * sets grid flags from the direction and the node's first in-edge value. QA hands out a
 * SubtreeVisitor that walks every descendant of a subtree root depth first and passes each one,
 * with this placer, to the consumer. The static C is a table-driven state machine whose result is
 * either the smaller of two ints or 10.
 */
using s;
using r;
using o;
using zaldaNia.Algorithms.Styles;
using p;
using w;
namespace r
{
	public class YwM : YCK
	{
		public YwM() : base(YCK.qTJ.B)
		{
		}
		
		protected override qi yk(tK currentNode)
		{
			return qi.B;
		}
		
		protected override YCd LS(tK currentNode, qi direction)
		{
			YCd portLabelRect = this.r(currentNode);
			// Leaves skip this loop. Each child's grid info gets yP(0), and its rectangle is
			// refreshed with tn before l() is called.
			if (currentNode.I != 0)
			{
				tY it = currentNode.SI();
				while (it.I)
				{
					Yz child = it.C;
					tK childNode = child.S;
					YCd childPortLabelRect = j(childNode);
					portLabelRect.yL(childPortLabelRect);
					YCN.qTs childGridInfo = D(child, childPortLabelRect);
					childGridInfo.yP(0);
					childPortLabelRect.tn();
					childGridInfo.l();
					it.X();
				}
			}
			this.ConfigurePortGrid(currentNode, unchecked((sbyte)direction), portLabelRect);
			return portLabelRect;
		}
		
		private void ConfigurePortGrid(tK currentNode, sbyte direction, YCd portLabelRect)
		{
			// Without an o edge the method returns before the final tn, so the rectangle stays as
			// LS left it.
			if (currentNode.o == null)
			{
				return;
			}
			Nj firstInEdge = q(currentNode);
			YCN.qTM gridInfo = i(currentNode, portLabelRect);
			switch (direction)
			{
				case 0:
				{
					switch (unchecked((sbyte)firstInEdge.I))
					{
						case 2:
							gridInfo.TK(0, true);
							gridInfo.j(0, true);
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
						case 1:
							gridInfo.z(1, true);
							break;
						case 2:
							gridInfo.TK(0, true);
							break;
						case 8:
							gridInfo.j(0, true);
							gridInfo.z(1, true);
							break;
					}
					gridInfo.Ab(1);
					break;
				}
				
				case 2:
				{
					switch (unchecked((sbyte)firstInEdge.I))
					{
						case 1:
							gridInfo.z(0, true);
							gridInfo.j(1, true);
							break;
						case 4:
							gridInfo.H(0, true);
							break;
						case 8:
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
							break;
						case 4:
							gridInfo.H(0, true);
							gridInfo.z(1, true);
							break;
					}
					gridInfo.AZ(1);
					break;
				}
			}
			portLabelRect.tn();
		}
		
		public override qw QA(qP graphHelper, tx layoutData, tK subTreeRoot)
		{
			return new YwM.SubtreeVisitor(this, subTreeRoot);
		}
		
		internal static int C(int left, int right, short c, short d)
		{
			int result = 0;
			int counter = 0;
			int dividend;
			int subtrahend;
			int state = 0;
			int[] k = YRz.K;
			int[] hQ = YLK.hQ;
			char[] chars = qz.E;
			// The transitions out of states 0, 4 and 8/9 come from entries of shared static
			// tables. State 3/6 computes 1580 / 4 - 350 = 45, which is not above 395, so it always
			// moves to state 7 and returns the current result.
			while (true)
			{
				switch (state)
				{
					case 0:
						if ((((d ^ c) - 89) ^ counter) == 0)
						{
							state = 4;
						}
						else
						{
							state = k[92] - 35852;
						}
						break;
					case 1:
					case 10:
						counter = 0;
						state = 0;
						break;
					case 3:
					case 6:
						counter++;
						dividend = 1580;
						subtrahend = 350;
						if (395 < dividend / 4 - subtrahend)
						{
							state = 0;
						}
						else
						{
							state = 7;
						}
						break;
					case 4:
						result = System.Math.Min(left, right);
						state = chars[186] - 17398;
						break;
					case 5:
						state = 0;
						break;
					case 7:
						return result;
					case 8:
					case 9:
						result = 10;
						state = hQ[443] - 21771;
						break;
					default:
						state = 1;
						break;
				}
			}
		}
		
		private sealed class SubtreeVisitor : qw
		{
			private readonly tK root;
			
			private readonly YwM owner;
			
			public SubtreeVisitor(YwM placer, tK subTreeRoot)
			{
				owner = placer;
				root = subTreeRoot;
			}
			
			public void Qy(tz consumer, tz secondConsumer, tz thirdConsumer)
			{
				Visit(root, consumer);
			}
			
			internal void Visit(tK node, tz consumer)
			{
				// This is a preorder walk over the W/t in-edge list: each child is reported before
				// its own children, and the root itself is never passed to the consumer.
				for (Yz inEdge = node.W ; inEdge != null ; inEdge = inEdge.t)
				{
					((EY)consumer).g(inEdge.S, owner);
					Visit(inEdge.S, consumer);
				}
			}
			
			public void Oy()
			{
			}
		}
	}
}
