using System;
using zaldaNia.jalsaTro.Algorithms;
using Graph=zaldaNia.jalsaTro.Algorithms.Graph;

namespace Algorithms
{
	/// <summary>
	/// Computes a minimum cost feasible flow in a network using capacity scaling
	/// with successive shortest augmenting paths.
	///
	/// <p>
	/// Artificial arcs of high cost connect every node with a hub node, so a flow
	/// that meets all supplies always exists. If one of these arcs still carries
	/// flow at the end, the network has no feasible flow.
	/// </p>
	///
	/// <p>
	/// The data structure used is a binary heap based priority queue
	/// (TDQueue).
	/// </p>
	/// </summary>
	internal sealed partial class MinCostFlow
	{
		/// <summary>
		/// The used graph.
		/// </summary>
		private Graph graph;

		/// <summary>
		/// Lower and upper bounds of all arcs.
		/// </summary>
		private int[] lCap;
		private int[] uCap;

		/// <summary>
		/// The cost (distance) for all arcs
		/// </summary>
		private int[] cost;

		/// <summary>
		/// The supply or demand of all nodes
		/// </summary>
		private int[] supply;

		/// <summary>
		/// The present distance for each node.
		/// </summary>
		private int[] dist;

		/// <summary>
		/// The potential for each node.
		/// </summary>
		private int[] potential;

		/// <summary>
		/// The present flow (result) for each arc.
		/// </summary>
		private int[] flow;

		private int edgeCount;
		private int nodeCount;

		/// <summary>
		/// One more than the sum of all positive supplies, used as capacity of unbounded arcs.
		/// </summary>
		private int wholeDemand;

		/// <summary>
		/// Helper class for gathering internal statistics.
		/// </summary>
		private sealed class Statistic 
		{
			private string executionTime;
			private Timer timer;
			internal int scalingCount;
			internal int augmentingCount;
			internal int extractCount;

			internal Statistic()
			{
				timer = new Timer();
			}

			/// <summary>
			/// Resets all counters.
			/// </summary>
			public void Reset()
			{
				this.scalingCount = 0;
				augmentingCount = 0;
				extractCount = 0;
				executionTime = "0";
				timer.Reset();
				timer.Start();
			}


			public void Stop()
			{
				executionTime = timer.ToString();
			}

			public override string ToString()
			{
				return "\nMinCostFlow-Statistics:\n   Time: "+
					executionTime +
					"\n   Scalings: " +
					scalingCount +
					"\n   Augmentations : "+
					augmentingCount +
					"\n   ExtractMins: "+
					extractCount;
			}
		}
		private Statistic stats = new Statistic();

		/// <summary>
		/// Flag whether to check after a run that the residual network
		/// contains no negative cost cycle.
		/// </summary>
		private bool checkOptimality = false;

		/// <summary>
		/// Flag whether the node depth is computed internally.
		/// </summary>
		private bool useInternalDepth = true;

		private TDQueue queue;
		private ODNode[] odNodes;
		private int[] last;
		private int scanCount;

		/// <summary>
		/// Inner helper class.
		/// 
		/// A special kind of priority queue additionaly allowing to efficiently
		/// increase the priority of elements.
		/// </summary>
		internal sealed class TDQueue 
		{
			private ODNode[] ODNodeArray;
			// no of defined nodes
			private int nDefNodes;

			/// <summary>
			/// Creates a new queue for a given number of elements.
			/// </summary>
			/// <param name="size">The maximum number of elements.</param>
			internal TDQueue(int size)
			{
				// The array has size + 2 slots: slot 0 is the sentinel, slots 1 to size hold the
				// heap, and one more slot is used by decrease_queue.
				ODNodeArray = new ODNode[size + 2];
				nDefNodes = 0;
			}

			/// <summary>
			/// Inserts a node into the structure together with key.
			/// </summary>
			/// <param name="node">The node to be inserted.</param>
			/// <param name="key">The key of node u.</param>
			public void insert(int key, ODNode node)
			{
				nDefNodes = nDefNodes + 1;
				node.key = key;
				node.position = nDefNodes;
				increase_queue(nDefNodes, node);
			}

			/// <summary>
			/// Clears the Data Structure.
			/// </summary>
			public void clear()
			{
				for(int pt = 1; pt <= nDefNodes; pt++)
				{
					ODNodeArray[pt] = null;
				}
				nDefNodes = 0;
			}

			/// <summary>
			/// Increases the queue starting from a given gap.
			/// This is used if a new mimimum was inserted, and following
			/// elements must be moved down the queue.
			/// </summary>
			/// <param name="gap">The gap to start from.</param>
			/// <param name="shifting">The last node to move down.</param>
			public void increase_queue(int gap, ODNode shifting)
			{
				// Slot 0 holds the node being moved as a sentinel. The father of slot 1 is slot 0,
				// so the loop stops at the root without a bounds test.
				ODNodeArray[0] = shifting;
				int father = gap / 2;
				ODNode restless = ODNodeArray[father];
				while(restless.key > shifting.key)
				{
					ODNodeArray[gap] = restless;
					restless.position = gap;
					gap = father;
					father = father >> 1;
					restless = ODNodeArray[father];
				}
				ODNodeArray[gap] = shifting;
				shifting.position = gap;
			}

			/// <summary>
			/// Decreases the queue by shifting the gap down.
			/// </summary>
			/// <param name="gap"> marks the location where the heap must be shifted</param>
			/// <param name="shifting">The node to place into the gap.</param> 
			public void decrease_queue(int gap, ODNode shifting)
			{
				int left = gap << 1;
				// The last element is copied one slot further, so that comparing left + 1 never
				// reads an empty slot.
				ODNodeArray[nDefNodes + 1] = ODNodeArray[nDefNodes];
				while (left <= nDefNodes)
				{
					ODNode temp = ODNodeArray[left];

					if (left < nDefNodes && ODNodeArray[left + 1].key < temp.key)
					{
						left = left + 1;
						temp = ODNodeArray[left];
					}

					if (shifting.key <= temp.key)
						break;

					ODNodeArray[gap] = temp;
					temp.position = gap;
					gap = left;
					left <<= 1;
				}
				ODNodeArray[gap] = shifting;
				shifting.position = gap;
			}

			/// <summary>
			/// Removes the given node from the queue.
			/// </summary>
			/// <param name="node">The node to remove.</param>
			public void remove(ODNode node)
			{
				ODNode lastNode = ODNodeArray[nDefNodes];
				ODNodeArray[nDefNodes] = null;
				nDefNodes--;
				if (node != lastNode)
				{
					// The moved last node goes up or down depending on its key compared with the
					// removed node's key, and this keeps the heap order.
					if (lastNode.key <= node.key)
					{
						increase_queue(node.position, lastNode);
					}
					else
					{
						decrease_queue(node.position, lastNode);
					}
				}
			}

			/// <summary>
			/// Decreases the key of a node u to a smaller value.
			/// </summary>
			/// <param name="node"></param>
			/// <param name="key"></param>
			public void decrease_key(ODNode node, int key)
			{
				// The new key must not be larger than the old one, because the node is only moved
				// up.
				node.key = key;
				increase_queue(node.position, node);
			}

			/// <summary>
			/// The top of the Queue.
			/// </summary>
			/// <returns>ODNode</returns>
			public ODNode first()
			{
				return ODNodeArray[1];
			}

			/// <summary>
			/// Is Queue empty ?
			/// </summary>
			public bool IsEmpty
			{
				get { return nDefNodes == 0; }
			}

			/// <summary>
			/// The number of elements in the queue.
			/// </summary>
			/// <returns></returns>
			public int size()
			{
				return nDefNodes;
			}
		}

		/// <summary>
		/// Helper class that represents a node for the queue in TDQueue class.
		/// </summary>
		internal sealed class ODNode 
		{
			// key value
			internal int key;

			// corresponding node in the graph
			internal Node erg;

			// index of the node
			internal int index;

			// Position in the queue ODNodeArray
			internal int position;

			internal ODNode(Node node, int index)
			{
				erg = node;
				this.index = index;
			}
		}


		public MinCostFlow()
		{
		}


		/// <summary>
		/// The statistics of the last run as a string.
		/// </summary>
		public string Statistics
		{
			get { return stats.ToString(); }
		}


		/// <summary>
		/// Whether to check after a run that the residual network
		/// contains no negative cost cycle.
		/// </summary>
		public bool CheckOptimality
		{
			set { checkOptimality = value; }
		}

		/// <summary>
		/// Sets an external distance for known purposes.
		///
		/// Intended only for external approaches to allow faster
		/// computation in sucessive shortest path approach.
		/// </summary>
		public IDataProvider ExternalNodeDepth
		{
			// The given value is not stored. Setting this property only turns off internal depth
			// computation.
			set { useInternalDepth = false; }
		}


		/// <summary>
		/// Computes a minimum cost flow and stores the flow of each arc.
		/// </summary>
		/// <param name="G">The graph to calculate the results.</param>
		/// <param name="lowerBound">The lower bounds of the arcs, may be null.</param>
		/// <param name="capacity">Capacity of the arcs.</param>
		/// <param name="costs">The cost of arcs.</param>
		/// <param name="supplyValues">Supply or demand for nodes.</param>
		/// <param name="flowMap">Receives the flow on the arcs.</param>
		/// <param name="potentialMap">Receives the node potentials, may be null.</param>
		/// <returns>The cost of the flow.</returns>
		public int calculate(Graph G, IDataProvider lowerBound, IDataProvider capacity,
			IDataProvider costs, IDataProvider supplyValues, IEdgeMap flowMap, 
			INodeMap potentialMap)
		{
			stats.Reset();

			initData(G, lowerBound, capacity, costs, supplyValues);

			Edge e;
			int edgeIndex;
			int maxCost = 0;
			int maxCapacity = 0;
			int absCost;

			// get the absolute maximum cost and the maximum capacity
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				e = ec.Edge;
				edgeIndex = e.Index;
				absCost = Math.Abs(cost[edgeIndex]);
				if (absCost > maxCost)
					maxCost = absCost;
				if (uCap[edgeIndex] > maxCapacity)
					maxCapacity = uCap[edgeIndex];
				ec.Next();
			}

			// The check runs before the multiplication below, so that multiplication cannot
			// overflow an int.
			if (int.MaxValue / nodeCount < maxCost)
			{
				// test whether this graph is too large
				throw new Exception("Internal error: maxPathCost overflow!");
			}
			// maxCost becomes nodeCount times the largest absolute arc cost (at least 1), so an
			// artificial arc costs more than any simple path of real arcs. For example, 10 nodes
			// with a largest cost of 7 give artificial arcs of cost 70.
			if (maxCost == 0)
				maxCost = 1;
			maxCost *= nodeCount;

			// connect every node with a hub node by expensive artificial arcs
			EdgeList artificialEdges = new EdgeList();
			// The last existing node serves as the hub. Every other node gets one artificial arc
			// to it and one from it.
			Node hub = graph.LastNode;
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				if (node != hub)
				{
					artificialEdges.Add(graph.CreateEdge(node, hub));
					artificialEdges.Add(graph.CreateEdge(hub, node));
				}
				nc.Next();
			}

			edgeCount = graph.EdgeCount;
			potential = new int[nodeCount];
			flow = new int[edgeCount];
			int[] excess = new int[nodeCount];
			Edge[] predecessor = new Edge[nodeCount];
			int[] capacities = new int[edgeCount];
			int[] edgeCosts = new int[edgeCount];
			int[] residual = new int[edgeCount];

			nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				int nodeIndex = nc.Node.Index;
				int nodeSupply = supply[nodeIndex];
				int absSupply = Math.Abs(nodeSupply);
				if (absSupply > maxCapacity)
					maxCapacity = absSupply;
				excess[nodeIndex] = nodeSupply;
				nc.Next();
			}

			ec = artificialEdges.Edges();
			while (ec.Ok)
			{
				edgeIndex = ec.Edge.Index;
				capacities[edgeIndex] = int.MaxValue;
				edgeCosts[edgeIndex] = maxCost;
				residual[edgeIndex] = int.MaxValue;
				ec.Next();
			}

			// shift lower bounds into the supplies and reverse arcs with negative cost
			EdgeList reversedEdges = new EdgeList();
			ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				e = ec.Edge;
				edgeIndex = e.Index;
				int sourceIndex = e.Source.Index;
				int targetIndex = e.Target.Index;
				// Artificial arcs were already marked with int.MaxValue capacity. Only real arcs
				// pass this test, so artificial arcs are never shifted or reversed.
				if (capacities[edgeIndex] != int.MaxValue)
				{
					capacities[edgeIndex] = uCap[edgeIndex];
					edgeCosts[edgeIndex] = cost[edgeIndex];
					int lower = lCap[edgeIndex];
					// A lower bound is treated as flow that is always sent: it moves supply from
					// source to target and is taken off the capacity. It is added back to the flow
					// before the result is summed.
					if (lower != 0)
					{
						excess[sourceIndex] -= lower;
						excess[targetIndex] += lower;
						capacities[edgeIndex] -= lower;
					}
					residual[edgeIndex] = capacities[edgeIndex];
					// A negative-cost arc is treated as if it were saturated and then reversed.
					// Its full capacity is moved as excess, and the reversed arc carries the
					// positive cost. The saturating flow is undone after scaling by flow =
					// capacity - flow.
					if (edgeCosts[edgeIndex] < 0)
					{
						reversedEdges.Add(e);
						excess[sourceIndex] -= capacities[edgeIndex];
						excess[targetIndex] += capacities[edgeIndex];
						edgeCosts[edgeIndex] = -edgeCosts[edgeIndex];
						graph.ReverseEdge(e);
					}
				}
				ec.Next();
			}

			int delta = 1;
			// The starting scale grows with the density edgeCount / nodeCount². For example,
			// maxCapacity 100, 30 arcs and 5 nodes give 100*30/25 = 120, so delta grows to 128.
			// The product maxCapacity * edgeCount is computed first and can itself overflow.
			maxCapacity = maxCapacity * edgeCount / (nodeCount * nodeCount);
			while (maxCapacity >= delta)
			{
				delta *= 2;
			}

			while (delta > 0)
			{
				stats.scalingCount++;

				// saturate or clear arcs whose reduced cost violates optimality
				ec = graph.GetEdgeCursor();
				while (ec.Ok)
				{
					e = ec.Edge;
					edgeIndex = e.Index;
					int sourceIndex = e.Source.Index;
					int targetIndex = e.Target.Index;
					// Reduced cost uses the node potentials. Within the current delta phase, arcs
					// that break complementary slackness are fully saturated or fully emptied, and
					// the excess is adjusted so that the node balances stay consistent.
					int reducedCost = edgeCosts[edgeIndex] + potential[sourceIndex] - potential[targetIndex];
					if (residual[edgeIndex] >= delta && reducedCost < 0)
					{
						excess[targetIndex] += residual[edgeIndex];
						excess[sourceIndex] -= residual[edgeIndex];
						flow[edgeIndex] = capacities[edgeIndex];
						residual[edgeIndex] = 0;
					}
					else if (flow[edgeIndex] >= delta && reducedCost > 0)
					{
						excess[sourceIndex] += flow[edgeIndex];
						excess[targetIndex] -= flow[edgeIndex];
						flow[edgeIndex] = 0;
						residual[edgeIndex] = capacities[edgeIndex];
					}
					ec.Next();
				}

				// augment along shortest paths from nodes with enough excess
				nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					Node start = nc.Node;
					int startIndex = start.Index;
					// Augment repeatedly while this node still has at least delta excess. A null
					// end means no deficit node can be reached, and the loop gives up on this node
					// for this phase.
					while (excess[startIndex] >= delta)
					{
						stats.augmentingCount++;
						Node end = findAugmentingPath(start, delta, edgeCosts, residual, flow, excess, predecessor);
						if (end == null)
							break;

						int endIndex = end.Index;
						// The augmentation starts from the whole excess of the start node and is
						// then limited by the bottleneck along the path.
						int amount = excess[startIndex];
						Node runner = end;
						while (runner != start)
						{
							e = predecessor[runner.Index];
							edgeIndex = e.Index;
							int available;
							// If the runner is not the arc's target, the arc was used backwards in
							// the residual network. Its usable amount is then the current flow,
							// and that flow is reduced. Otherwise the usable amount is the
							// residual capacity.
							if (runner != e.Target)
							{
								available = flow[edgeIndex];
								runner = e.Target;
							}
							else
							{
								available = residual[edgeIndex];
								runner = e.Source;
							}
							if (available < amount)
								amount = available;
						}
						// The amount is also capped by the deficit of the end node, so the end
						// node's excess never becomes positive.
						if (amount > -excess[endIndex])
							amount = -excess[endIndex];

						runner = end;
						while (runner != start)
						{
							e = predecessor[runner.Index];
							edgeIndex = e.Index;
							if (runner != e.Target)
							{
								flow[edgeIndex] -= amount;
								residual[edgeIndex] += amount;
								runner = e.Target;
							}
							else
							{
								flow[edgeIndex] += amount;
								residual[edgeIndex] -= amount;
								runner = e.Source;
							}
						}
						excess[startIndex] -= amount;
						excess[endIndex] += amount;
					}
					nc.Next();
				}

				delta /= 2;
			}

			// restore the reversed arcs
			ec = reversedEdges.Edges();
			while (ec.Ok)
			{
				e = ec.Edge;
				edgeIndex = e.Index;
				// The stored flow on a reversed arc is the amount pushed back. capacity - flow
				// converts it to the flow in the arc's original direction.
				flow[edgeIndex] = capacities[edgeIndex] - flow[edgeIndex];
				graph.ReverseEdge(e);
				ec.Next();
			}

			// a flow on an artificial arc means there is no feasible flow
			bool feasibleFlow = true;
			ec = artificialEdges.Edges();
			while (ec.Ok)
			{
				if (flow[ec.Edge.Index] != 0)
					feasibleFlow = false;
				ec.Next();
			}

			// Artificial arcs are removed before the feasibility exception is thrown, so the
			// caller's graph keeps its own arcs in both cases.
			ec = artificialEdges.Edges();
			while (ec.Ok)
			{
				graph.RemoveEdge(ec.Edge);
				ec.Next();
			}

			if (!feasibleFlow)
			{
				throw new Exception("Internal error: no feasible flow found!");
			}

			int result = 0;
			ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				e = ec.Edge;
				edgeIndex = e.Index;
				// Adding the lower bound back gives the real arc flow. The cost is then summed
				// with the original, possibly negative, arc cost.
				flow[edgeIndex] += lCap[edgeIndex];
				result += flow[edgeIndex] * cost[edgeIndex];
				flowMap.SetInt(e, flow[edgeIndex]);
				ec.Next();
			}

			int minPotential = int.MaxValue;
			for (int i = 0; i < nodeCount; i++)
			{
				if (potential[i] < minPotential)
					minPotential = potential[i];
			}

			if (potentialMap != null)
			{
				nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					Node node = nc.Node;
					// Potentials are shifted so that the smallest one is zero.
					potentialMap.SetInt(node, potential[node.Index] - minPotential);
					nc.Next();
				}
			}

			if (checkOptimality)
			{
				int[] reached = new int[nodeCount];
				for (int i = 0; i < nodeCount; i++)
				{
					// Each node not yet reached starts a Bellman-Ford run. Nodes reached earlier
					// share a run with an already checked start node and are skipped.
					if (reached[i] == 0 && !initShortestDistances(i, reached))
					{
						throw new Exception("Internal error: negative cost cycle found!");
					}
				}
			}

			stats.Stop();

			return result;
		}

		/// <summary>
		/// Computes a minimum cost flow where all lower bounds are zero.
		/// </summary>
		public int calculate(Graph G, IDataProvider capacity, IDataProvider costs, 
			IDataProvider supplyValues, IEdgeMap flowMap, 
			INodeMap potentialMap)
		{
			// This is a fresh edge map, so every lower bound reads as its default value.
			IEdgeMap lowerBound = G.CreateEdgeMap();
			return calculate(G, (IDataProvider)lowerBound, capacity, costs,
				supplyValues, flowMap, potentialMap);
		}

		/// <summary>
		/// Computes a minimum cost maximum flow from source to target.
		/// </summary>
		public int calculate(Graph G, Node source, Node target, IDataProvider capacity,
			IDataProvider costs, IEdgeMap flowMap, INodeMap potentialMap)
		{
			// The maximum flow value becomes the supply of the source and the matching demand of
			// the target. The flow written by the max-flow step is then overwritten by the
			// cost-optimal flow.
			int srcFlow = NetworkFlows.CalcMaxFlow(G, source, target, capacity, flowMap);

			INodeMap supplyMap = G.CreateNodeMap();
			supplyMap.SetInt(source, srcFlow);
			supplyMap.SetInt(target, -srcFlow);

			return calculate(G, capacity, costs, (IDataProvider)supplyMap,
				flowMap, potentialMap);
		}

		/// <summary>
		/// Inits the internal datastructures.
		/// </summary>
		private void initData(Graph G, IDataProvider lowerBound, IDataProvider capacity,
			IDataProvider costs, IDataProvider supplyValues)
		{
			graph = G;
			edgeCount = graph.EdgeCount;
			nodeCount = graph.NodeCount;
			
			lCap = new int[edgeCount];
			uCap = new int[edgeCount];
			cost = new int[edgeCount];
			supply = new int[nodeCount];
			dist = new int[nodeCount];
			queue = new TDQueue(nodeCount);
			odNodes = new ODNode[nodeCount];
			last = new int[nodeCount];

			int supplySum = 0;
			// wholeDemand starts at 1, so an unbounded arc's capacity stays strictly above the sum
			// of all positive supplies.
			wholeDemand = 1;
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				int nodeIndex = node.Index;
				odNodes[nodeIndex] = new ODNode(node, nodeIndex);
				supply[nodeIndex] = supplyValues.GetInt(node);
				supplySum += supply[nodeIndex];
				if (supply[nodeIndex] > 0)
					wholeDemand += supply[nodeIndex];
				nc.Next();
			}
			// Unbalanced supplies only produce a warning. The run goes on, and the artificial hub
			// arcs then have to absorb the difference.
			if (supplySum != 0)
			{
				Console.Error.WriteLine("Warning: supply constraint broken!");
			}

			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				int edgeIndex = e.Index;
				cost[edgeIndex] = costs.GetInt(e);
				if (lowerBound != null)
					lCap[edgeIndex] = lowerBound.GetInt(e);
				uCap[edgeIndex] = capacity.GetInt(e);

				if (lCap[edgeIndex] < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}
				if (uCap[edgeIndex] < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}

				// sanity check for inconsistent data
				if (lCap[edgeIndex] > uCap[edgeIndex])
				{
					throw new InvalidGraphStructureException("found lCap > uCap");
				}

				// unbounded arcs get a capacity larger than the whole supply
				if (uCap[edgeIndex] == int.MaxValue)
				{
					uCap[edgeIndex] = wholeDemand;
					if (lCap[edgeIndex] == int.MaxValue)
					{
						throw new InvalidGraphStructureException("found infinite lCap");
					}
				}

				ec.Next();
			}
		}


		/// <summary>
		/// Computes shortest distances in the residual network from the given node
		/// and marks all reached nodes.
		/// </summary>
		/// <param name="source">The index of the start node.</param>
		/// <param name="reached">Receives 1 for each reached node.</param>
		/// <returns>false if a negative cost cycle was found.</returns>
		private bool initShortestDistances(int source, int[] reached)
		{
			int i;

			for (i = 0; i < nodeCount; i++)
			{
				dist[i] = int.MaxValue;
			}

			dist[source] = 0;
			reached[source] = 1;

			// There are nodeCount relaxation rounds, one more than Bellman-Ford needs. The pass
			// that follows detects any distance that can still be improved, which means a negative
			// cycle.
			for (i = 0; i <= graph.NodeCount - 1; i++)
			{
				IEdgeCursor ec = graph.GetEdgeCursor();
				while (ec.Ok)
				{
					Edge e = ec.Edge;
					int edgeIndex = e.Index;
					int from = e.Source.Index;
					int to = e.Target.Index;

					if (flow[edgeIndex] < uCap[edgeIndex] && dist[from] != int.MaxValue)
					{
						int k = dist[from] + cost[edgeIndex];
						if (dist[to] > k)
						{
							dist[to] = k;
							reached[to] = 1;
						}
					}
					// This is the backward residual arc. It exists only while the arc carries
					// flow above its lower bound, and it has the negated cost.
					if (flow[edgeIndex] > lCap[edgeIndex] && dist[to] != int.MaxValue)
					{
						int k = dist[to] - cost[edgeIndex];
						if (dist[from] > k)
						{
							dist[from] = k;
							reached[from] = 1;
						}
					}
					ec.Next();
				}
			}

			IEdgeCursor cursor = graph.GetEdgeCursor();
			while (cursor.Ok)
			{
				Edge e = cursor.Edge;
				int edgeIndex = e.Index;
				int from = e.Source.Index;
				int to = e.Target.Index;

				if (dist[from] != int.MaxValue && flow[edgeIndex] < uCap[edgeIndex] &&
					dist[to] > dist[from] + cost[edgeIndex])
				{
					return false;
				}
				if (dist[to] != int.MaxValue && flow[edgeIndex] > lCap[edgeIndex] &&
					dist[from] > dist[to] - cost[edgeIndex])
				{
					return false;
				}
				cursor.Next();
			}

			return true;
		}
	}
}
