/*
 * Works on a min-cost flow network built from interval lists, with per-node arrays indexed by each
 * node's a value. M scans each interval list for nodes carrying inflow. Where exactly four
 * bottleneck pairs appear around a cycle, M raises to 10000 the cost of the nodes between the
 * paired bottlenecks. getStartTourNode maps a node to the other end of its interval arc, and
 * StatsInfo keeps timing and counter text.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YNl : YxG
	{
		private Graph graph;

		private int[] dist;

		private int[] cost;

		private int[] pred;

		private int[] predArc;

		private int[] inFlow;

		private YxA[] intervals2arc;

		private int maxFlow;

		private int maxSearchDistance;

		private YNl.StatsInfo stat;

		private GJ transportToGraphNodeMap;

		private fA transportToGraphEdgeMap;

		private vv startPointsForExtractMins;

		private vv intervalLists;

		private YZ[] switchNode;

		private YZ[] connectionNodes;

		private YZ[][] bestBottleNeck2Nodes;

		private YZ[][] otherBottleNeck2Nodes;

		public YNl()
		{
			stat = new YNl.StatsInfo();
		}

		public string a()
		{
			return Bm.D<object>(stat, 509, 384);
		}

		public void a(fA map)
		{
			transportToGraphEdgeMap = map;
		}

		public void M()
		{
			for (int listIndex = 0; listIndex < intervalLists.get_Count(); listIndex++)
			{
				vv intervals = (vv)intervalLists.H(listIndex);
				if (intervals.get_Count() == 0)
				{
					continue;
				}
				YxA firstArc = (YxA)intervals.H(0);
				YZ current = firstArc.d().k;
				YZ start = null;
				YZ lastWithFlow = null;
				int steps = 0;
				// Steps along switchNode from the first arc's node for at most the list size plus
				// 3 steps. It looks for a node whose arc partner carries flow once some node with
				// flow has been passed; lists where none turns up are skipped.
				do
				{
					if (inFlow[current.a] > 0)
					{
						lastWithFlow = current;
					}
					if (lastWithFlow != null && inFlow[getStartTourNode(current).a] > 0)
					{
						start = getStartTourNode(current);
					}
					current = switchNode[current.a];
					steps++;
				}
				while (start == null && steps < intervals.get_Count() + 3);
				if (start == null)
				{
					continue;
				}
				int bottleneckCount = 0;
				bestBottleNeck2Nodes[0][0] = start;
				otherBottleNeck2Nodes[0][0] = start;
				int side = 0;
				current = connectionNodes[start.a];
				// While walking connectionNodes back to start, side flips at each to-node carrying
				// flow, and bottleneckCount grows only on a flip from side 1 to side 0. Six or
				// seven such nodes give 3, and an eighth throws.
				while (current != start)
				{
					YZ from;
					YZ to;
					if (side != 0)
					{
						to = current;
						from = getStartTourNode(current);
					}
					else
					{
						from = current;
						to = getStartTourNode(current);
					}
					if (inFlow[from.a] > 0)
					{
						otherBottleNeck2Nodes[side][bottleneckCount] = from;
					}
					if (inFlow[to.a] > 0)
					{
						bottleneckCount += side;
						if (bottleneckCount > 3)
						{
							throw new Exception("Too many intervals !!!!");
						}
						side = 1 - side;
						bestBottleNeck2Nodes[side][bottleneckCount] = to;
						otherBottleNeck2Nodes[side][bottleneckCount] = to;
					}
					current = connectionNodes[current.a];
				}
				if (bottleneckCount != 3)
				{
					continue;
				}
				// For each of the four pairs, the side-0 stretch is followed through
				// connectionNodes and the side-1 stretch through switchNode. The cost is set on
				// each visited node's arc partner.
				for (int n = 0; n < 4; n++)
				{
					YZ h = bestBottleNeck2Nodes[0][n];
					while (h != otherBottleNeck2Nodes[0][n])
					{
						cost[getStartTourNode(h).a] = 10000;
						h = connectionNodes[h.a];
					}
					YZ o = otherBottleNeck2Nodes[1][n];
					while (o != bestBottleNeck2Nodes[1][n])
					{
						cost[getStartTourNode(o).a] = 10000;
						o = switchNode[o.a];
					}
				}
			}
		}

		/// <summary>
		/// Returns whichever end of v's interval arc is not v; if both ends are v, v itself is
		/// returned.
		/// </summary>
		private YZ getStartTourNode(YZ v)
		{
			YZ[] arcArray = intervals2arc[v.a].a();
			if (arcArray[0] != v)
			{
				return arcArray[0];
			}
			return arcArray[1];
		}

		private sealed class StatsInfo
		{
			private string timeStr;

			private Ys timer;

			internal int augmentations;

			internal int extractMins;

			internal StatsInfo()
			{
				timer = new Ys();
			}

			/// <summary>
			/// Zeroes both counters and sets the time text to "0" before calling O and i on the
			/// timer; Y later stores the timer as text.
			/// </summary>
			public void k()
			{
				augmentations = 0;
				extractMins = 0;
				timeStr = "0";
				timer.O();
				timer.i();
			}

			public void Y()
			{
				timeStr = Bm.D<object>(timer, 899, 1022);
			}

			public override string ToString()
			{
				return OJ.m(new object[] { "\nMinCostFlow-Statistics:\n   Time: ", timeStr, "\n   Augmentations : ", augmentations, "\n   ExtractMins: ", extractMins }, 766, 710);
			}
		}
	}
}
