/*
 * Calls B and then settles chains of groups whose two nodes both have nodeFlow 1: it zeroes
 * capacities along one side of each such group and calls B again, repeating until a pass finds no
 * such group. Compute fills the per-node arrays from the group list and from the predecessor and
 * successor maps, and the Reset methods walk those maps. At the end, every node's final nodeFlow
 * is written to resultMap. p wraps Compute and hands the same arguments to YNl when
 * UnknownPredecessorException is thrown.
 */
namespace T
{
	/// <summary>
	/// Resolves capacity conflicts along chains of node groups, falling back to a simpler solver on failure.
	/// </summary>
	internal sealed partial class ChainCapacitySolver : YxG
	{
		protected CapacityGroup[] groups;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private int[] capacities;
		private int[] nodeValues;
		private int[] edgeValues;
		private int[] edgeMarks;
		private int[] nodeFlow;
		private int nodeCount;
		private int edgeCount;
		private YNm edgeBuffer;
		private vv edgeList;
		private YZ[] nextNodes;
		private YZ[] previousNodes;
		private int[] nodeMarks;
		internal object[] edgeData;
		internal int limit;
		internal fU sourceEdge;
		internal fU sinkEdge;
		internal fY costs;
		internal YNw[] edgeInfos;

		public int p(zaldaNia.jalsaTro.Algorithms.Graph inputGraph, fU source, fU sink, fY costMap, fY resultMap, int limit, vv groupList, vv chainList, fY predecessorMap, fY successorMap)
		{
			try
			{
				return Compute(inputGraph, source, sink, costMap, resultMap, limit, groupList, chainList, predecessorMap, successorMap);
			}
			catch (UnknownPredecessorException)
			{
				YNl fallback = new YNl();
				return fallback.p(inputGraph, source, sink, costMap, resultMap, limit, groupList, chainList, predecessorMap, successorMap);
			}
		}

		/// <summary>
		/// Every array is indexed by node.a or edge.v and sized from inputGraph.v or inputGraph.Y,
		/// so those indices must stay below these values.
		/// </summary>
		protected int Compute(zaldaNia.jalsaTro.Algorithms.Graph inputGraph, fU source, fU sink, fY costMap, fY resultMap, int limit, vv groupList, vv chainList, fY predecessorMap, fY successorMap)
		{
			this.limit = limit;
			sourceEdge = source;
			sinkEdge = sink;
			nodeCount = inputGraph.v;
			edgeCount = inputGraph.Y;
			graph = inputGraph;
			capacities = new int[nodeCount];
			nodeValues = new int[nodeCount];
			edgeValues = new int[edgeCount];
			edgeMarks = new int[edgeCount];
			nodeFlow = new int[nodeCount];
			edgeData = new object[edgeCount];
			nodeMarks = new int[nodeCount];
			nextNodes = new YZ[nodeCount];
			previousNodes = new YZ[nodeCount];
			costs = costMap;
			groups = new CapacityGroup[nodeCount];
			edgeList = new vv(inputGraph.Y);
			edgeBuffer = new YNm(edgeCount);

			// A node listed in more than one group keeps the last group and capacity seen. A
			// negative capacity throws InvalidGraphStructureException, which p does not catch.
			for (int i = 0; i < groupList.Count; i++)
			{
				CapacityGroup group = (CapacityGroup)groupList.H(i);
				for (fp nodeCursor = group.NodeCursor; nodeCursor.X; nodeCursor.v())
				{
					YZ node = nodeCursor.k;
					int index = node.a;
					groups[node.a] = group;
					capacities[index] = group.Capacity;
					if (capacities[index] < 0)
					{
						throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
					}
				}
			}

			for (fp nodeCursor = graph.xx(); nodeCursor.X; nodeCursor.v())
			{
				YZ node = nodeCursor.k;
				nextNodes[node.a] = (YZ)successorMap.S(node);
				previousNodes[node.a] = (YZ)predecessorMap.S(node);
			}

			edgeInfos = new YNw[edgeCount];
			for (fN edgeCursor = inputGraph.xG(); edgeCursor.X; edgeCursor.v())
			{
				fU edge = edgeCursor.T;
				edgeInfos[edge.v] = new YNw(edge, edge.v);
			}

			int result;
			int resolved;
			// result holds the value of the last B call, which comes after the final round of
			// capacity resets.
			do
			{
				result = B();
				resolved = 0;
				for (int chainIndex = 0; chainIndex < chainList.Count; chainIndex++)
				{
					vv chain = (vv)chainList.H(chainIndex);
					bool reset = false;
					int firstTotal = 0;
					int secondTotal = 0;
					for (int i = 0; i < chain.Count; i++)
					{
						CapacityGroup group = (CapacityGroup)chain.H(i);
						if (nodeFlow[group.nodes[0].a] != 1 || nodeFlow[group.nodes[1].a] != 1)
						{
							continue;
						}
						resolved++;
						// Walks back through previousNodes from the predecessor of nodes[0] while
						// nodeFlow is 1, adding costMap.T of each visited node's group partner. It
						// then also adds the partner of the first node reached whose flow is not
						// 1. The same walk is done from nodes[1].
						YZ current = previousNodes[group.nodes[0].a];
						int firstLength = 0;
						while (nodeFlow[current.a] == 1)
						{
							firstLength += costMap.T(groups[current.a].GetOpposite(current));
							current = previousNodes[current.a];
						}
						firstLength += costMap.T(groups[current.a].GetOpposite(current));
						int secondLength = 0;
						current = previousNodes[group.nodes[1].a];
						while (nodeFlow[current.a] == 1)
						{
							secondLength += costMap.T(groups[current.a].GetOpposite(current));
							current = previousNodes[current.a];
						}
						secondLength += costMap.T(groups[current.a].GetOpposite(current));
						// If either side exceeds 400, the longer side is reset at once, with ties
						// going to ResetSecond. For example, first 450 and second 120 calls
						// ResetFirst.
						if (secondLength > 400 || firstLength > 400)
						{
							if (secondLength >= firstLength)
							{
								ResetSecond(group);
							}
							else
							{
								ResetFirst(group);
							}
							reset = true;
						}
						secondTotal += secondLength;
						firstTotal += firstLength;
					}
					// When no group in the chain went past 400, every group with both nodes at
					// flow 1 is reset on the same side, chosen from the chain-wide totals. For
					// example, totals of 300 and 300 pick ResetSecond.
					if (!reset)
					{
						for (int i = 0; i < chain.Count; i++)
						{
							CapacityGroup group = (CapacityGroup)chain.H(i);
							if (nodeFlow[group.nodes[0].a] != 1 || nodeFlow[group.nodes[1].a] != 1)
							{
								continue;
							}
							if (secondTotal >= firstTotal)
							{
								ResetSecond(group);
							}
							else
							{
								ResetFirst(group);
							}
						}
					}
				}
			}
			while (resolved > 0);

			// Every node's final nodeFlow value is stored in resultMap.
			for (fp nodeCursor = graph.xx(); nodeCursor.X; nodeCursor.v())
			{
				YZ node = nodeCursor.k;
				int index = node.a;
				resultMap.I(node, nodeFlow[index]);
			}
			return result;
		}

		/// <summary>
		/// Zeroes partner capacities along the backward walk from nodes[0] itself and from the
		/// predecessor of nodes[1], with no forward walk.
		/// </summary>
		protected void ResetAlongPredecessors(CapacityGroup group)
		{
			YZ current = group.nodes[0];
			while (nodeFlow[current.a] == 1)
			{
				capacities[groups[current.a].GetOpposite(current).a] = 0;
				current = previousNodes[current.a];
			}
			current = previousNodes[group.nodes[1].a];
			while (nodeFlow[current.a] == 1)
			{
				capacities[groups[current.a].GetOpposite(current).a] = 0;
				current = previousNodes[current.a];
			}
		}

		/// <summary>
		/// Starts at nodes[0] itself, which has flow 1 on every call from Compute, and zeroes the
		/// partner capacity of each node on the backward walk while flow stays 1. It then walks
		/// forward through nextNodes from the successor of nodes[0], zeroing partners while the
		/// partner's own flow is 1. Note that this forward loop tests the partner, not the visited
		/// node.
		/// </summary>
		protected void ResetFirst(CapacityGroup group)
		{
			YZ current = group.nodes[0];
			while (nodeFlow[current.a] == 1)
			{
				capacities[groups[current.a].GetOpposite(current).a] = 0;
				current = previousNodes[current.a];
			}
			current = nextNodes[group.nodes[0].a];
			while (nodeFlow[groups[current.a].GetOpposite(current).a] == 1)
			{
				capacities[groups[current.a].GetOpposite(current).a] = 0;
				current = nextNodes[current.a];
			}
		}

		/// <summary>
		/// Performs the same two walks as ResetFirst, starting from nodes[1].
		/// </summary>
		protected void ResetSecond(CapacityGroup group)
		{
			YZ current = group.nodes[1];
			while (nodeFlow[current.a] == 1)
			{
				capacities[groups[current.a].GetOpposite(current).a] = 0;
				current = previousNodes[current.a];
			}
			current = nextNodes[group.nodes[1].a];
			while (nodeFlow[groups[current.a].GetOpposite(current).a] == 1)
			{
				capacities[groups[current.a].GetOpposite(current).a] = 0;
				current = nextNodes[current.a];
			}
		}

		[System.Serializable]
		internal sealed class UnknownPredecessorException : System.Exception
		{
			internal UnknownPredecessorException() : base("Unknown predecessor type !")
			{
			}
		}
	}
}
