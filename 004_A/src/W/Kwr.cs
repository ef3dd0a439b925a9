/*
 * Computes a min-cost flow of a fixed amount between two nodes, then breaks up pairs of edges that
 * both carry flow. H calls Solve and reruns the problem with KXe if a path walk meets a
 * predecessor that is not an edge. Solve loads capacities from the groups and chain links from the
 * next and previous maps. It then alternates MinCostFlow with blocking, which zeroes capacities
 * along one chain of each split pair. All working state sits in arrays indexed by edge l and node
 * X that Solve rebuilds on each call.
 */
using System;
using System.Threading;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed partial class Kwr : KwB
	{
		/// <summary>
		/// The edge group of each edge.
		/// </summary>
		protected KwJ[] edgeGroups;

		private Graph network;

		/// <summary>
		/// The capacity of each edge.
		/// </summary>
		private int[] capacity;

		/// <summary>
		/// The cost of each edge.
		/// </summary>
		private int[] cost;

		private int[] nodeIndex;

		private int[] nodeState;

		/// <summary>
		/// The flow on each edge.
		/// </summary>
		private int[] flow;

		private int edgeCount;

		private int nodeCount;

		private KXi stack;

		private su queue;

		/// <summary>
		/// The predecessor of each edge in its chain.
		/// </summary>
		private Kz[] predecessors;

		/// <summary>
		/// The successor of each edge in its chain.
		/// </summary>
		private Kz[] successors;

		/// <summary>
		/// The remaining capacity of each edge.
		/// </summary>
		private int[] residual;

		/// <summary>
		/// Per node index, read by MinCostFlow as the edge leading into that node on the path back
		/// from X to cfz.
		/// </summary>
		internal object[] cfx;

		internal int cfy;

		internal sH cfz;

		internal sH X;

		internal sp R;

		internal KXH[] A;

		public int H(Graph graph, sH source, sH sink, sp costs, sp result, int amount, su groups, su pairs, sp next, sp previous)
		{
			try
			{
				return Solve(graph, source, sink, costs, result, amount, groups, pairs, next, previous);
			}
			catch (Kwr.a)
			{
				KXe fallback = new KXe();
				return fallback.H(graph, source, sink, costs, result, amount, groups, pairs, next, previous);
			}
		}

		protected int Solve(Graph graph, sH source, sH sink, sp costs, sp result, int amount, su groups, su pairs, sp next, sp previous)
		{
			cfy = amount;
			cfz = source;
			X = sink;
			edgeCount = graph.M;
			nodeCount = graph.J;
			network = graph;
			capacity = new int[edgeCount];
			cost = new int[edgeCount];
			nodeIndex = new int[nodeCount];
			nodeState = new int[nodeCount];
			flow = new int[edgeCount];
			cfx = new object[nodeCount];
			residual = new int[edgeCount];
			predecessors = new Kz[edgeCount];
			successors = new Kz[edgeCount];
			R = costs;
			edgeGroups = new KwJ[edgeCount];
			queue = new su(graph.J);
			stack = new KXi(nodeCount);
			// Each edge of a group gets the group's capacity; an edge in several groups keeps the
			// last one, and a negative capacity aborts.
			for (int i = 0; i < groups.Count; i++)
			{
				KwJ group = (KwJ)groups.s(i);
				sK groupEdges = group.d();
				while (groupEdges.W)
				{
					Kz edge = groupEdges.D;
					int index = edge.l;
					edgeGroups[edge.l] = group;
					capacity[index] = group.b();
					if (capacity[index] < 0)
					{
						throw new InvalidGraphStructureException("found negative capacity");
					}
					groupEdges.V();
				}
			}
			sK edgeCursor = network.A();
			while (edgeCursor.W)
			{
				Kz edge = edgeCursor.D;
				predecessors[edge.l] = (Kz)previous.D(edge);
				successors[edge.l] = (Kz)next.D(edge);
				edgeCursor.V();
			}
			A = new KXH[nodeCount];
			sc nodeCursor = graph.S();
			while (nodeCursor.W)
			{
				sH node = nodeCursor.I;
				A[node.X] = new KXH(node, node.X);
				nodeCursor.V();
			}
			int totalCost;
			int splitCount;
			// Zeroed capacities persist across rounds because MinCostFlow rebuilds residuals from
			// capacity. The loop ends once a round finds no pair with flow 1 on both edges.
			do
			{
				totalCost = MinCostFlow();
				splitCount = 0;
				for (int i = 0; i < pairs.Count; i++)
				{
					su pairGroup = (su)pairs.s(i);
					bool decided = false;
					int firstTotal = 0;
					int secondTotal = 0;
					for (int j = 0; j < pairGroup.Count; j++)
					{
						KwJ pair = (KwJ)pairGroup.s(j);
						if (flow[pair.Q[0].l] != 1 || flow[pair.Q[1].l] != 1)
						{
							continue;
						}
						splitCount++;
						// A chain's cost sums the partner costs of the successor edges that carry
						// flow 1, plus that of the first successor that does not. For example,
						// partner costs of 150, 200 and 100 give 450.
						Kz current = successors[pair.Q[0].l];
						int firstCost = 0;
						while (flow[current.l] == 1)
						{
							firstCost += costs.U(edgeGroups[current.l].a(current));
							current = successors[current.l];
						}
						firstCost += costs.U(edgeGroups[current.l].a(current));
						int secondCost = 0;
						current = successors[pair.Q[1].l];
						while (flow[current.l] == 1)
						{
							secondCost += costs.U(edgeGroups[current.l].a(current));
							current = successors[current.l];
						}
						secondCost += costs.U(edgeGroups[current.l].a(current));
						// Above 400 on either side, the pair is settled alone: the costlier chain
						// is blocked, and the second on a tie, so first 450 and second 120 blocks
						// the first. This skips the group-total rule for the whole group in this
						// round.
						if (secondCost > 400 || firstCost > 400)
						{
							if (secondCost >= firstCost)
							{
								BlockSecond(pair);
							}
							else
							{
								BlockFirst(pair);
							}
							decided = true;
						}
						secondTotal += secondCost;
						firstTotal += firstCost;
					}
					if (!decided)
					{
						for (int k = 0; k < pairGroup.Count; k++)
						{
							KwJ pair = (KwJ)pairGroup.s(k);
							if (flow[pair.Q[0].l] == 1 && flow[pair.Q[1].l] == 1)
							{
								if (secondTotal >= firstTotal)
								{
									BlockSecond(pair);
								}
								else
								{
									BlockFirst(pair);
								}
							}
						}
					}
				}
			}
			while (splitCount > 0);
			sK resultCursor = network.A();
			while (resultCursor.W)
			{
				Kz edge = resultCursor.D;
				int index = edge.l;
				result.T(edge, flow[index]);
				resultCursor.V();
			}
			return totalCost;
		}

		/// <summary>
		/// Zeroes partner capacities along the chain from Q[0] while it carries flow 1, and along
		/// the chain after Q[1].
		/// </summary>
		protected void BlockChain(KwJ pair)
		{
			Kz current = pair.Q[0];
			while (flow[current.l] == 1)
			{
				capacity[edgeGroups[current.l].a(current).l] = 0;
				current = successors[current.l];
			}
			current = successors[pair.Q[1].l];
			while (flow[current.l] == 1)
			{
				capacity[edgeGroups[current.l].a(current).l] = 0;
				current = successors[current.l];
			}
		}

		/// <summary>
		/// Blocks Q[0]'s chain both ways: forward while the edge itself carries flow 1, and
		/// backward from its predecessor while the partner carries flow 1.
		/// </summary>
		protected void BlockFirst(KwJ pair)
		{
			Kz current = pair.Q[0];
			while (flow[current.l] == 1)
			{
				capacity[edgeGroups[current.l].a(current).l] = 0;
				current = successors[current.l];
			}
			current = predecessors[pair.Q[0].l];
			while (flow[edgeGroups[current.l].a(current).l] == 1)
			{
				capacity[edgeGroups[current.l].a(current).l] = 0;
				current = predecessors[current.l];
			}
		}

		protected void BlockSecond(KwJ pair)
		{
			Kz current = pair.Q[1];
			while (flow[current.l] == 1)
			{
				capacity[edgeGroups[current.l].a(current).l] = 0;
				current = successors[current.l];
			}
			current = predecessors[pair.Q[1].l];
			while (flow[edgeGroups[current.l].a(current).l] == 1)
			{
				capacity[edgeGroups[current.l].a(current).l] = 0;
				current = predecessors[current.l];
			}
		}

		protected int MinCostFlow()
		{
			// Each call restarts from zero flow with residual equal to capacity, so capacities
			// zeroed by blocking take effect.
			int remaining = cfy;
			sK edgeCursor = network.A();
			while (edgeCursor.W)
			{
				Kz edge = edgeCursor.D;
				int index = edge.l;
				cost[index] = R.U(edge);
				residual[index] = capacity[index];
				flow[index] = 0;
				edgeCursor.V();
			}
			int i = 0;
			while (i < nodeCount)
			{
				nodeState[i] = 0;
				i++;
			}
			while (remaining >= 1)
			{
				w(cfz, X, cost, residual, flow, cfx);
				int amount = remaining;
				sH node = X;
				// Walking back from X, an edge reached at its j end was used forward and is
				// limited by its residual; one reached at its F end was used backward and is
				// limited by its flow. For example, residuals 3 and 1 with 5 remaining give an
				// amount of 1, leaving 4.
				while ((object)node != (object)cfz)
				{
					object predecessor = cfx[node.X];
					if (!(predecessor is Kz))
					{
						throw new Kwr.a();
					}
					Kz edge = (Kz)predecessor;
					int index = edge.l;
					int available;
					if ((object)node != (object)edge.j)
					{
						available = flow[index];
						node = edge.j;
					}
					else
					{
						available = residual[index];
						node = edge.F;
					}
					if (available < amount)
					{
						amount = available;
					}
				}
				node = X;
				// Applies the bottleneck with the same direction rule, so flow plus residual stays
				// equal to capacity on every edge.
				while ((object)node != (object)cfz)
				{
					Kz edge = (Kz)cfx[node.X];
					int index = edge.l;
					if ((object)node != (object)edge.j)
					{
						flow[index] -= amount;
						residual[index] += amount;
						node = edge.j;
					}
					else
					{
						flow[index] += amount;
						residual[index] -= amount;
						node = edge.F;
					}
				}
				remaining -= amount;
			}
			int total = 0;
			sK costCursor = network.A();
			while (costCursor.W)
			{
				Kz edge = costCursor.D;
				int index = edge.l;
				total += flow[index] * cost[index];
				costCursor.V();
			}
			return total;
		}

		/// <summary>
		/// Waits on target's monitor and returns Monitor.Wait's result; the caller must hold
		/// target's lock, and both char arguments go unread.
		/// </summary>
		internal static bool d<T>(T target, char first, char second)
		{
			return Monitor.Wait((object)target);
		}

		/// <summary>
		/// Raised when cfx holds no edge for a node on the path; H catches it and switches to KXe.
		/// </summary>
		[Serializable]
		internal sealed class a : Exception
		{
			internal a() : base("Unknown predecessor type !")
			{
			}
		}
	}
}
