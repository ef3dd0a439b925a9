/// <summary>
/// Solves minimum-cost flow with lower and upper edge capacities and node supplies, using capacity
/// scaling with successive shortest paths. ComputeMinCostFlow loads the inputs through Initialize
/// and adds temporary high-cost helper edges between the first node and every other node. It then
/// reverses negative-cost edges, and for halving thresholds delta pushes flow from surplus nodes to
/// deficit nodes along paths found by FindAugmentingPath, which also updates the node potentials.
/// Afterwards it restores the graph, writes the flows and optional duals, and can verify optimality
/// with CheckNoNegativeCycle. The two wrapper methods build the lower-capacity or supply map and
/// delegate to it.
/// </summary>
internal class MinCostFlowSolver
{
	private zaldaNia.Algorithms.Graph currentGraph;

	/// <summary>
	/// Per-edge inputs copied in Initialize and indexed by edge index. They are sized to the edge
	/// count before the helper edges are added.
	/// </summary>
	private int[] lowerCapacities;

	private int[] upperCapacities;

	private int[] costs;

	private int[] supplies;

	/// <summary>
	/// Scratch distances shared by FindAugmentingPath and CheckNoNegativeCycle. int.MaxValue means
	/// the node has not been reached.
	/// </summary>
	private int[] distances;

	/// <summary>
	/// Node potentials kept across the augmentations of one run. The reduced cost of an edge is its
	/// cost plus the source potential minus the target potential.
	/// </summary>
	private int[] potentials;

	/// <summary>
	/// Flow per working edge, helper edges included. Reversed edges hold their flow in the reversed
	/// direction until the end of the run.
	/// </summary>
	private int[] flows;

	/// <summary>
	/// Re-read after the helper edges are added, so the arrays allocated from then on cover those
	/// edges too.
	/// </summary>
	private int edgeCount;

	private int nodeCount;

	private int infiniteCapacity;

	private MinCostFlowSolver.MinCostFlowStatistics statistics;

	private bool checkResults;

	private INodeStack queue;

	/// <summary>
	/// When true, Initialize builds a fresh NodePriorityQueue on every run. PriorityQueue switches
	/// to the queue it is given.
	/// </summary>
	private bool useDefaultQueue;

	public MinCostFlowSolver()
	{
        statistics = new MinCostFlowStatistics();
		checkResults = false;
		useDefaultQueue = true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual string StatisticsReport()
	{
		return statistics.ToString();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void CheckResults(bool enabled)
	{
		checkResults = enabled;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void PriorityQueue(INodeStack nodeQueue)
	{
		useDefaultQueue = false;
		queue = nodeQueue;
	}

	public virtual int ComputeMinCostFlow(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.IDataProvider lowerCapacity, zaldaNia.Algorithms.IDataProvider upperCapacity, zaldaNia.Algorithms.IDataProvider cost, zaldaNia.Algorithms.IDataProvider supply, zaldaNia.Algorithms.IEdgeMap flowMap, zaldaNia.Algorithms.INodeMap dualsMap)
	{
		statistics.Reset();
		Initialize(graph, lowerCapacity, upperCapacity, cost, supply);
		zaldaNia.Algorithms.Edge edge;
		int edgeIndex;
		int maxPathCost = 0;
		int maxCapacity = 0;
		int absCost;
		zaldaNia.Algorithms.EdgeList artificialEdges;
		zaldaNia.Algorithms.Node root;
		zaldaNia.Algorithms.Node other;
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = currentGraph.GetEdgeCursor();
		// Finds the largest absolute cost and the largest upper capacity over the original edges.
		while (edgeCursor.Ok)
		{
			edge = edgeCursor.Edge;
			edgeIndex = edge.Index;
			absCost = System.Math.Abs(costs[edgeIndex]);
			if (absCost > maxPathCost)
			{
				maxPathCost = absCost;
			}
			if (upperCapacities[edgeIndex] > maxCapacity)
			{
				maxCapacity = upperCapacities[edgeIndex];
			}
            edgeCursor.Next();
		}
		// Each helper edge costs the largest absolute cost times the node count, e.g. 7 × 5 = 35,
		// which exceeds the cost of any simple path of original edges. The division test rejects
		// products above int.MaxValue, and all-zero costs give 1 so that helpers still cost more.
		if (2147483647 / nodeCount < maxPathCost)
		{
			throw new System.Exception("MinCostFlow Error: maxPathCost overflow!");
		}
		maxPathCost *= nodeCount;
		if (maxPathCost == 0)
		{
			maxPathCost = 1;
		}
		// A pair of helper edges per node guarantees a path between any surplus node and any
		// deficit node.
		artificialEdges = new zaldaNia.Algorithms.EdgeList();
		root = currentGraph.FirstNode;

		zaldaNia.Algorithms.INodeCursor nodeCursor = currentGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
            other = nodeCursor.Node;
			if (other != root)
			{
				artificialEdges.Add(currentGraph.CreateEdge(other, root));
				artificialEdges.Add(currentGraph.CreateEdge(root, other));
			}
            nodeCursor.Next();
		}
		edgeCount = currentGraph.EdgeCount;
		potentials = new int[nodeCount];
		flows = new int[edgeCount];
		int[] excess = new int[nodeCount];
		zaldaNia.Algorithms.Edge[] predecessors = new zaldaNia.Algorithms.Edge[nodeCount];
		int[] capacities = new int[edgeCount];
		int[] edgeCosts = new int[edgeCount];
		int[] residuals = new int[edgeCount];

		nodeCursor = currentGraph.GetNodeCursor();
		// Excess starts as the node's supply. Absolute supplies also raise maxCapacity, which sets
		// the starting scale.
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			int nodeIndex = node.Index;
			int nodeSupply = supplies[nodeIndex];
			int absSupply = System.Math.Abs(nodeSupply);
			if (absSupply > maxCapacity)
			{
				maxCapacity = absSupply;
			}
			excess[nodeIndex] = nodeSupply;
            nodeCursor.Next();
		}
		zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = artificialEdges.Edges();
		// Helper edges get unbounded capacity and residual, plus the large path cost.
		while (edgeCursor2.Ok)
		{
			edge = edgeCursor2.Edge;
			edgeIndex = edge.Index;
			capacities[edgeIndex] = 2147483647;
			edgeCosts[edgeIndex] = maxPathCost;
			residuals[edgeIndex] = 2147483647;
            edgeCursor2.Next();
		}
		zaldaNia.Algorithms.EdgeList reversedEdges = new zaldaNia.Algorithms.EdgeList();

		edgeCursor2 = currentGraph.GetEdgeCursor();
		while (edgeCursor2.Ok)
		{
			edge = edgeCursor2.Edge;
			edgeIndex = edge.Index;
			int sourceIndex = edge.Source.Index;
			int targetIndex = edge.Target.Index;
			// At this point helper edges already hold int.MaxValue capacity while original edges
			// still hold 0, so only original edges are set up below.
			if (capacities[edgeIndex] != 2147483647)
			{
				capacities[edgeIndex] = upperCapacities[edgeIndex];
				edgeCosts[edgeIndex] = costs[edgeIndex];
				int lowerBound = lowerCapacities[edgeIndex];
				// A lower bound is sent up front: the amount moves between the endpoints' excesses
				// and is removed from the capacity. It is added back to the flow at the end.
				if (lowerBound != 0)
				{
					excess[sourceIndex] -= lowerBound;
					excess[targetIndex] += lowerBound;
					capacities[edgeIndex] -= lowerBound;
				}
				residuals[edgeIndex] = capacities[edgeIndex];
				// A negative-cost edge is treated as saturated and reversed with a positive cost,
				// so every working cost is non-negative. Example: u→v with capacity 5 and cost -3
				// moves 5 units of excess from u to v and becomes v→u with cost 3; a final flow of
				// 2 on it means 3 units flow u→v.
				if (edgeCosts[edgeIndex] < 0)
				{
					reversedEdges.Add(edge);
					excess[sourceIndex] -= capacities[edgeIndex];
					excess[targetIndex] += capacities[edgeIndex];
					edgeCosts[edgeIndex] = -edgeCosts[edgeIndex];
					currentGraph.ReverseEdge(edge);
				}
			}
            edgeCursor2.Next();
		}
		// delta starts at the smallest power of two above maxCapacity·edgeCount/nodeCount². For
		// example, 10·12/16 = 7 gives 8, so phases run with 8, 4, 2 and 1.
		int delta = 1;
		maxCapacity = maxCapacity * edgeCount / (nodeCount * nodeCount);
		while (delta <= maxCapacity)
		{
			delta *= 2;
		}
		zaldaNia.Algorithms.AbortHandler abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
		for (; delta > 0; delta /= 2)
		{
			statistics.scalings++;
			// Each phase first saturates arcs with at least delta residual and negative reduced
			// cost, and empties arcs with at least delta flow and positive reduced cost. After
			// this, no arc of the delta residual network has a negative reduced cost when shortest
			// paths are searched.
			edgeCursor = currentGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				edge = edgeCursor.Edge;
				edgeIndex = edge.Index;
				int sourceIndex = edge.Source.Index;
				int targetIndex = edge.Target.Index;
				int reducedCost = edgeCosts[edgeIndex] + potentials[sourceIndex] - potentials[targetIndex];
				if (residuals[edgeIndex] >= delta && reducedCost < 0)
				{
					excess[targetIndex] += residuals[edgeIndex];
					excess[sourceIndex] -= residuals[edgeIndex];
					flows[edgeIndex] = capacities[edgeIndex];
					residuals[edgeIndex] = 0;
				}
				else if (flows[edgeIndex] >= delta && reducedCost > 0)
				{
					excess[sourceIndex] += flows[edgeIndex];
					excess[targetIndex] -= flows[edgeIndex];
					flows[edgeIndex] = 0;
					residuals[edgeIndex] = capacities[edgeIndex];
				}
                edgeCursor.Next();
			}
			nodeCursor = currentGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				int nodeIndex = node.Index;
				// A node keeps augmenting while its surplus is at least delta. If no deficit node
				// short by at least delta is reachable, the node is left for a smaller delta.
				while (excess[nodeIndex] >= delta)
				{
					abortHandler.Check();
					statistics.augmentations++;
					zaldaNia.Algorithms.Node sink = FindAugmentingPath(node, delta, edgeCosts, residuals, flows, excess, predecessors);
					if (sink == null)
					{
						break;
					}
					int sinkIndex = sink.Index;
					// The amount starts at the node's whole surplus and is cut to the smallest
					// residual along the path, which is walked back from the sink through
					// predecessors. An edge entered at its target was used forward and is limited
					// by its residual; otherwise it was used backward and is limited by its flow.
					int amount = excess[nodeIndex];
					zaldaNia.Algorithms.Node current = sink;
					while (current != node)
					{
						edge = predecessors[current.Index];
						edgeIndex = edge.Index;
						int edgeResidual;
						if (current == edge.Target)
						{
							edgeResidual = residuals[edgeIndex];
							current = edge.Source;
						}
						else
						{
							edgeResidual = flows[edgeIndex];
							current = edge.Target;
						}
						if (edgeResidual < amount)
						{
							amount = edgeResidual;
						}
					}
					// The amount is also capped at the sink's shortage, so the sink's excess never
					// turns positive.
					if (amount > -excess[sinkIndex])
					{
						amount = -excess[sinkIndex];
					}
					// A second walk applies the amount: forward arcs gain flow and backward arcs
					// give it back.
					current = sink;
					while (current != node)
					{
						edge = predecessors[current.Index];
						edgeIndex = edge.Index;
						if (current == edge.Target)
						{
							flows[edgeIndex] += amount;
							residuals[edgeIndex] -= amount;
							current = edge.Source;
						}
						else
						{
							flows[edgeIndex] -= amount;
							residuals[edgeIndex] += amount;
							current = edge.Target;
						}
					}
					excess[nodeIndex] -= amount;
					excess[sinkIndex] += amount;
				}
                nodeCursor.Next();
			}
		}
		// Reversed edges are turned back, and their flow is converted to the original direction as
		// capacity minus flow.
		edgeCursor2 = reversedEdges.Edges();
		while (edgeCursor2.Ok)
		{
			edge = edgeCursor2.Edge;
			edgeIndex = edge.Index;
			flows[edgeIndex] = capacities[edgeIndex] - flows[edgeIndex];
			currentGraph.ReverseEdge(edge);
            edgeCursor2.Next();
		}

		// Any flow left on a helper edge means the supplies could not be balanced with original
		// edges alone.
		bool feasible = true;
		edgeCursor2 = artificialEdges.Edges();
		while (edgeCursor2.Ok)
		{
			if (flows[edgeCursor2.Edge.Index] != 0)
			{
				feasible = false;
			}
            edgeCursor2.Next();
		}

		// Helper edges are removed before the possible exception, so the caller's graph loses them
		// in either case.
		edgeCursor2 = artificialEdges.Edges();
		while (edgeCursor2.Ok)
		{
			currentGraph.RemoveEdge(edgeCursor2.Edge);
            edgeCursor2.Next();
		}
		if (!feasible)
		{
			throw new System.Exception("MinCostFlow Error: no feasible flow found!");
		}

		int totalCost = 0;

		// Lower bounds are added back to each flow, and the cost is summed with the original
		// signed costs, e.g. 3 units at cost -2 add -6.
		edgeCursor = currentGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			edge = edgeCursor.Edge;
			edgeIndex = edge.Index;
			flows[edgeIndex] += lowerCapacities[edgeIndex];
			totalCost += flows[edgeIndex] * costs[edgeIndex];
            flowMap.SetInt(edge, flows[edgeIndex]);
            edgeCursor.Next();
		}
		// Duals are the potentials shifted so that the smallest is 0, e.g. -5, -2, 0 become 0, 3,
		// 5.
		int minPotential = 2147483647;
		for (int i = 0; i < nodeCount; i++)
		{
			if (potentials[i] < minPotential)
			{
				minPotential = potentials[i];
			}
		}
		if (dualsMap != null)
		{
			nodeCursor = currentGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				other = nodeCursor.Node;
				dualsMap.SetInt(other, potentials[other.Index] - minPotential);
				nodeCursor.Next();
			}
		}
		// With checkResults on, each node not reached by an earlier check starts a Bellman-Ford
		// search for a negative residual cycle.
		if (checkResults)
		{
			int[] visited = new int[nodeCount];
			for (int j = 0; j < nodeCount; j++)
			{
				if (visited[j] == 0 && !CheckNoNegativeCycle(j, visited))
				{
					throw new System.Exception("MinCostFlow check Error: found negative cost cycle!");
				}
			}
		}
		// Elapsed time is recorded only on a successful run. After an exception the report keeps
		// the value set by Reset.
		statistics.RecordElapsed();
		return totalCost;
	}

	public virtual int ComputeMinCostFlowWithNewEdgeMap(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.IDataProvider upperCapacity, zaldaNia.Algorithms.IDataProvider cost, zaldaNia.Algorithms.IDataProvider supply, zaldaNia.Algorithms.IEdgeMap flowMap, zaldaNia.Algorithms.INodeMap dualsMap)
	{
        // A freshly created edge map is passed as the lower capacities and disposed after the run.
        var lowerCapacityMap = graph.CreateEdgeMap();
		int result = ComputeMinCostFlow(graph, lowerCapacityMap, upperCapacity, cost, supply, flowMap, dualsMap);
        graph.DisposeEdgeMap(lowerCapacityMap);
		return result;
	}

	public virtual int ComputeMinCostFlowBetweenNodes(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node sink, zaldaNia.Algorithms.IDataProvider capacity, zaldaNia.Algorithms.IDataProvider cost, zaldaNia.Algorithms.IEdgeMap flowMap, zaldaNia.Algorithms.INodeMap dualsMap)
	{
        // First finds the maximum flow value from source to sink. It then asks for the cheapest
        // flow of that value by giving the source that supply and the sink the matching demand.
        // The min-cost run rewrites flowMap.
        int maxFlow = new MaxFlowSolver().ComputeMaxFlow(graph, source, sink, capacity, flowMap);
		zaldaNia.Algorithms.INodeMap supplyMap = graph.CreateNodeMap();
		supplyMap.SetInt(source, maxFlow);
		supplyMap.SetInt(sink, -maxFlow);
		int result = ComputeMinCostFlowWithNewEdgeMap(graph, capacity, cost, supplyMap, flowMap, dualsMap);
        graph.DisposeNodeMap(supplyMap);
		return result;
	}

	private void Initialize(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.IDataProvider lowerCapacity, zaldaNia.Algorithms.IDataProvider upperCapacity, zaldaNia.Algorithms.IDataProvider cost, zaldaNia.Algorithms.IDataProvider supply)
	{
        currentGraph = graph;
		edgeCount = currentGraph.EdgeCount;
		nodeCount = currentGraph.NodeCount;
		lowerCapacities = new int[edgeCount];
		upperCapacities = new int[edgeCount];
		costs = new int[edgeCount];
		supplies = new int[nodeCount];
		distances = new int[nodeCount];
		// Unless a queue was set through PriorityQueue, a new NodePriorityQueue is built for this
		// graph on each run.
		if (useDefaultQueue)
		{
			queue = new NodePriorityQueue(currentGraph);
		}
		zaldaNia.Algorithms.Node node;
		int index;
		// infiniteCapacity becomes 1 plus all positive supplies, e.g. supplies 4, 3 and -7 give 8.
		// It replaces int.MaxValue upper capacities below.
		infiniteCapacity = 1;

		zaldaNia.Algorithms.INodeCursor nodeCursor = currentGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
            node = nodeCursor.Node;
			index = node.Index;
			supplies[index] = supply.GetInt(node);
			if (supplies[index] > 0)
			{
				infiniteCapacity += supplies[index];
			}
            nodeCursor.Next();
		}

		zaldaNia.Algorithms.Edge edge;
		int edgeIndex;
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = currentGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			edge = edgeCursor.Edge;
			edgeIndex = edge.Index;
			costs[edgeIndex] = cost.GetInt(edge);
			// Without a lower-capacity provider, lower bounds stay 0.
			if (lowerCapacity != null)
			{
				lowerCapacities[edgeIndex] = lowerCapacity.GetInt(edge);
			}
			upperCapacities[edgeIndex] = upperCapacity.GetInt(edge);
			// Capacities must be non-negative, and the lower bound must not exceed the upper.
			// Otherwise InvalidGraphStructureException is thrown.
			if (lowerCapacities[edgeIndex] < 0 || upperCapacities[edgeIndex] < 0)
			{
				throw new zaldaNia.Algorithms.InvalidGraphStructureException("found negative capacity");
			}
			if (lowerCapacities[edgeIndex] > upperCapacities[edgeIndex])
			{
				throw new zaldaNia.Algorithms.InvalidGraphStructureException("found lCap > uCap");
			}
			if (upperCapacities[edgeIndex] == int.MaxValue)
			{
				upperCapacities[edgeIndex] = infiniteCapacity;
				if (lowerCapacities[edgeIndex] == int.MaxValue)
				{
					throw new zaldaNia.Algorithms.InvalidGraphStructureException("found infinite lCap");
				}
			}
            edgeCursor.Next();
		}
	}

	private zaldaNia.Algorithms.Node FindAugmentingPath(zaldaNia.Algorithms.Node start, int delta, int[] edgeCosts, int[] residuals, int[] currentFlows, int[] excess, zaldaNia.Algorithms.Edge[] predecessors)
	{
		// Runs a Dijkstra search on reduced costs over arcs with at least delta to spare. Forward
		// arcs with residual of at least delta cost the edge cost, and backward arcs with flow of
		// at least delta cost its negation, each adjusted by the endpoint potentials.
		queue.Flush();
		zaldaNia.Algorithms.Node sink = null;
		for (int i = 0; i < nodeCount; i++)
		{
			distances[i] = 2147483647;
		}
		sink = null;

		int[] nodePotentials = potentials;
		// Popped nodes are collected so that only they receive new potentials.
		ObjectArrayList visited = new ObjectArrayList(200);

		distances[start.Index] = 0;
		queue.Assign(start, 0);
		// Assign is used for a node reached for the first time and Push for one whose distance
		// drops. The search stops at the first popped node short by at least delta.
		while (!queue.IsReady())
		{
			statistics.extractMins++;
			zaldaNia.Algorithms.Node node = queue.Pop();
			int index = node.Index;
			visited.Add(node);
			if (excess[index] <= -delta)
			{
				sink = node;
				break;
			}
			// distance holds the popped node's distance plus its potential. Adding the edge cost
			// and subtracting the neighbour's potential then gives the reduced-cost distance.
			int distance = distances[index] + nodePotentials[index];
			zaldaNia.Algorithms.Edge edge = node.FirstOutEdge;
			while (edge != null)
			{
				int edgeIndex = edge.Index;
				if (residuals[edgeIndex] >= delta)
				{
					zaldaNia.Algorithms.Node target = edge.Target;
					int targetIndex = target.Index;
					int newDistance = distance - nodePotentials[targetIndex] + edgeCosts[edgeIndex];
					if (newDistance < distances[targetIndex])
					{
						if (distances[targetIndex] == 2147483647)
						{
							queue.Assign(target, newDistance);
						}
						else
						{
							queue.Push(target, newDistance);
						}
						distances[targetIndex] = newDistance;
						predecessors[targetIndex] = edge;
					}
				}
				edge = edge.NextOutEdge;
			}
			edge = node.FirstInEdge;
			while (edge != null)
			{
				int edgeIndex = edge.Index;
				if (currentFlows[edgeIndex] >= delta)
				{
					zaldaNia.Algorithms.Node source = edge.Source;
					int sourceIndex = source.Index;
					int newDistance = distance - nodePotentials[sourceIndex] - edgeCosts[edgeIndex];
					if (newDistance < distances[sourceIndex])
					{
						if (distances[sourceIndex] == 2147483647)
						{
							queue.Assign(source, newDistance);
						}
						else
						{
							queue.Push(source, newDistance);
						}
						distances[sourceIndex] = newDistance;
						predecessors[sourceIndex] = edge;
					}
				}
				edge = edge.NextInEdge;
			}
		}
		// Each popped node's potential changes by its distance minus the sink's, e.g. with a sink
		// distance of 6 a node at distance 2 drops by 4. The potentials field is updated directly
		// through nodePotentials.
		if (sink != null)
		{
			int pathDistance = distances[sink.Index];
			for (int j = 0; j < visited.Count; j++)
			{
				zaldaNia.Algorithms.Node visitedNode = (zaldaNia.Algorithms.Node)visited[j];
				int index;
				nodePotentials[index = visitedNode.Index] += distances[index] - pathDistance;
			}
		}
		return sink;
	}

	private bool CheckNoNegativeCycle(int startIndex, int[] visited)
	{
		// Runs Bellman-Ford from startIndex over the final residual graph, with nodeCount rounds
		// of relaxing every edge. Reached nodes are marked in visited so that the caller skips
		// them as later starts.
		for (int i = 0; i < nodeCount; i++)
		{
			distances[i] = 2147483647;
		}
		distances[startIndex] = 0;
		visited[startIndex] = 1;
		for (int j = 0; j <= currentGraph.NodeCount - 1; j++)
		{
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = currentGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				int index = edge.Index;
				int sourceIndex = edge.Source.Index;
				int targetIndex = edge.Target.Index;
				// A forward residual arc exists while the flow is below capacity, and a backward
				// arc exists while the flow is above its lower capacity.
				if (flows[index] < upperCapacities[index])
				{
					if (distances[sourceIndex] != 2147483647)
					{
						// Forward arcs add the cost and backward arcs subtract it.
						int distance = distances[sourceIndex] + costs[index];
						if (distances[targetIndex] > distance)
						{
							distances[targetIndex] = distance;
							visited[targetIndex] = 1;
						}
					}
				}
				if (flows[index] > lowerCapacities[index])
				{
					if (distances[targetIndex] != 2147483647)
					{
						int distance = distances[targetIndex] - costs[index];
						if (distances[sourceIndex] > distance)
						{
							distances[sourceIndex] = distance;
							visited[sourceIndex] = 1;
						}
					}
				}
				edgeCursor.Next();
			}
		}

		// Any arc that still relaxes after all the rounds shows a negative cycle, and false is
		// returned.
		zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = currentGraph.GetEdgeCursor();
		while (edgeCursor2.Ok)
		{
			zaldaNia.Algorithms.Edge edge2 = edgeCursor2.Edge;
			int index = edge2.Index;
			int sourceIndex = edge2.Source.Index;
			int targetIndex = edge2.Target.Index;
			if (flows[index] < upperCapacities[index] && distances[sourceIndex] != 2147483647)
			{
				if (distances[targetIndex] > distances[sourceIndex] + costs[index])
				{
					return false;
				}
			}
			if (flows[index] > lowerCapacities[index] && distances[targetIndex] != 2147483647)
			{
				if (distances[sourceIndex] > distances[targetIndex] - costs[index])
				{
					return false;
				}
			}
            edgeCursor2.Next();
		}
		return true;
	}

	/// <summary>
	/// Holds counters for scaling phases, augmentations and queue extractions, plus the elapsed
	/// time, reported through StatisticsReport.
	/// </summary>
	private class MinCostFlowStatistics
	{
		private string time;

		private ElapsedTimer timer;

		internal int scalings;

		internal int augmentations;

		internal int extractMins;

		internal MinCostFlowStatistics()
		{
            timer = new ElapsedTimer();
		}

		/// <summary>
		/// Clears the counters and restarts the timer at the start of each run.
		/// </summary>
		public virtual void Reset()
		{
			scalings = 0;
			augmentations = 0;
			extractMins = 0;
			time = "0";
            timer.Start();
            timer.Reset();
		}

		public virtual void RecordElapsed()
		{
			time = timer.ToString();
		}

		public override string ToString()
		{
			return "\nMinCostFlow-Statistics:\n   Time: " + time + "\n   Scalings: " + scalings + "\n   Augmentations : " + augmentations + "\n   ExtractMins: " + extractMins;
		}
	}
}
