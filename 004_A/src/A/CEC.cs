using System;
using zaldaNia.jalsaTro.Algorithms;


namespace A
{
	///	<summary>
	///	Computes a minimum cost flow by successive shortest paths with capacity scaling.
	///	</summary>
	///	<remarks>
	///	Edges carry a cost, a lower and an upper capacity; nodes carry a supply
	///	(positive) or a demand (negative).
	///	</remarks>
	internal class CEC
	{
		Graph graph;
		int[] lowerCaps;  // lower capacity per edge
		int[] upperCaps;  // upper capacity per edge
		int[] costs;      // cost per unit of flow per edge
		int[] supplies;   // supply per node
		int[] distances;  // distance of each node from the start
		int[] potentials; // valid node potential
		int[] flows;      // flow per edge
		int edgeCount, nodeCount, infiniteCapacity;

		Statistics statistics;
		bool debug, heuristicEnabled;

		NodeHeap heap;
		HeapNode[] heapNodes;
		int[] visitedNodes;
		int visitedCount;

		public CEC ()
		{
			statistics = new Statistics();
			debug = false;
			heuristicEnabled = true;
		}

		///	<summary>
		///	Get some runtime statistics of this algorithm as string.
		///	</summary>
		public virtual string S ()
		{
			return statistics.ToString();
		}


		///	<summary>
		///	Specify whether or not debugging the algorithm.
		///	<br/>
		///	If debugging is set to <code>true</code> then the algorithm checks the
		///	resulting flow for negative cost cycles.
		///	</summary>
		///	<param name="enabled">indicates whether the check should be performed</param>
		///	
		public virtual void S (bool enabled)
		{
			debug = enabled;
		}


		public virtual void S (KMC value)
		{
			heuristicEnabled = false;
		}


		///	<summary>
		///	Computes a minimum cost flow.
		///	</summary>
		///	<param name="graph">the graph</param>
		///	<param name="lCap">maps each edge to its minimum flow value (may be null)</param>
		///	<param name="uCap">maps each edge to its maximum flow value</param>
		///	<param name="cost">the cost per unit flow of edges (each cost is permitted to be negative)</param>
		///	<param name="supply">maps nodes to their supply or demand</param>
		///	<param name="flow">receives the resulting flow value of each edge</param>
		///	<param name="dual">receives the node potentials (may be null)</param>
		///	<returns>the total cost</returns>
		///	<exception cref="InvalidGraphStructureException">if a capacity is negative, lCap(e) > uCap(e)
		///	or a lower capacity is infinite</exception>
		///	
		public virtual int S (Graph graph, OBE lCap, OBE uCap, OBE cost, OBE supply, XBE flow, IEE dual)
		{
			statistics.Reset();
			Prepare(graph, lCap, uCap, cost, supply);

			// compute maximum absolute cost and maximum capacity
			int maxCost = 0;
			int maxCapacity = 0;
			for (YBE ec = graph.ZS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				int id = edge.U;
				int absCost = Math.Abs(costs[id]);
				if (absCost > maxCost)
				{
					maxCost = absCost;
				}
				if (upperCaps[id] > maxCapacity)
				{
					maxCapacity = upperCaps[id];
				}
			}

			// Guards the multiplication below: maxCost becomes the cost of one artificial edge,
			// which must exceed any path of real edges (at most nodeCount edges). Example: maxCost
			// 1000 and 50 nodes give 50000. An empty graph (nodeCount 0) would divide by zero
			// here.
			if (int.MaxValue / nodeCount < maxCost)
			{
				throw new Exception("Internal error: maxPathCost overflow!");
			}
			maxCost *= nodeCount;
			if (maxCost == 0)
				maxCost = 1;

			// connect every node to an additional node by expensive edges of unlimited capacity
			UBE artificialEdges = new UBE();
			// The hub is one of the existing nodes, not an added one; every other node gets a pair
			// of edges to and from it. These edges keep the problem solvable when supplies cannot
			// be routed over real edges, and their high cost makes them the last choice.
			KSE hub = graph.TS;
			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				KSE node = nc.RE;
				if (node != hub)
				{
					artificialEdges.M(graph.ZE(node, hub));
					artificialEdges.M(graph.ZE(hub, node));
				}
			}

			// Re-read after the artificial edges were added, so the arrays below also cover them;
			// their ids are at or above the original edge count.
			edgeCount = graph.SS;
			potentials = new int[nodeCount]; // valid node potential
			flows = new int[edgeCount];
			int[] excess = new int[nodeCount]; // excesses
			ABE[] predecessor = new ABE[nodeCount]; // predecessor arc tree
			int[] capacity = new int[edgeCount];
			int[] edgeCost = new int[edgeCount];
			int[] residual = new int[edgeCount]; // residual arc capacities

			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				int id = nc.RE.U;
				int nodeSupply = supplies[id];
				int absSupply = Math.Abs(nodeSupply);
				if (absSupply > maxCapacity)
				{
					maxCapacity = absSupply;
				}
				excess[id] = nodeSupply;
			}

			for (YBE ec = artificialEdges.DS(); ec.O; ec.G())
			{
				int id = ec.PE.U;
				// Capacity int.MaxValue marks an edge as artificial in the loop below, so real
				// edges must never carry this value; Prepare replaces infinite upper capacities
				// with infiniteCapacity for that reason.
				capacity[id] = int.MaxValue;
				edgeCost[id] = maxCost;
				residual[id] = int.MaxValue;
			}

			// remove lower capacities; saturate and reverse edges with negative cost
			UBE reversedEdges = new UBE();
			for (YBE ec = graph.ZS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				int id = edge.U;
				int source = edge.O.U;
				int target = edge.G.U;
				if (capacity[id] != int.MaxValue)
				{
					capacity[id] = upperCaps[id];
					edgeCost[id] = costs[id];
					int lower = lowerCaps[id];
					// Sending the lower bound up front moves it out of the supplies. Example:
					// lower 3, upper 10 gives capacity 7 and shifts 3 units of excess from source
					// to target. The 3 units are added back when the total cost is computed.
					if (lower != 0)
					{
						excess[source] -= lower;
						excess[target] += lower;
						capacity[id] -= lower;
					}
					residual[id] = capacity[id];
					// A negative-cost edge is treated as fully used and then reversed, so the
					// residual network holds only non-negative costs. Its flow starts at 0 in the
					// reversed direction, which is full capacity in the original one. Orientation
					// is restored after the scaling loop.
					if (edgeCost[id] < 0)
					{
						reversedEdges.M(edge);
						excess[source] -= capacity[id];
						excess[target] += capacity[id];
						edgeCost[id] = -edgeCost[id];
						graph.UE(edge);
					}
				}
			}

			// set delta for scaling loop
			int delta = 1;
			// The start value for delta is scaled by the edge density. Example: maxCapacity 100,
			// 20 edges and 10 nodes give 100*20/100 = 20, so delta starts at 32. The product
			// maxCapacity * edgeCount can overflow for large capacities.
			maxCapacity = maxCapacity * edgeCount / (nodeCount * nodeCount);
			while (maxCapacity >= delta)
			{
				delta *= 2;
			}

			// scaling loop
			while (delta > 0)
			{
				statistics.Scalings++;

				// restore reduced cost optimality for arcs with residual capacity of at least delta
				for (YBE ec = graph.ZS(); ec.O; ec.G())
				{
					ABE edge = ec.PE;
					int id = edge.U;
					int source = edge.O.U;
					int target = edge.G.U;
					// Reduced cost with respect to the current potentials. Arcs of at least delta
					// that violate optimality are saturated or emptied, which may create new
					// excesses that the augmentation step below removes.
					int reducedCost = edgeCost[id] + potentials[source] - potentials[target];
					if (residual[id] >= delta && reducedCost < 0)
					{
						excess[target] += residual[id];
						excess[source] -= residual[id];
						flows[id] = capacity[id];
						residual[id] = 0;
					}
					else if (flows[id] >= delta && reducedCost > 0)
					{
						excess[source] += flows[id];
						excess[target] -= flows[id];
						flows[id] = 0;
						residual[id] = capacity[id];
					}
				}

				// augment along shortest paths from nodes with excess of at least delta
				for (REE nc = graph.IS(); nc.O; nc.G())
				{
					KSE source = nc.RE;
					int sourceId = source.U;
					while (excess[sourceId] >= delta)
					{
						statistics.Augmentations++;
						// The search also updates the potentials, so reduced costs stay
						// non-negative on arcs of at least delta.
						KSE sink = ShortestPath(source, delta, edgeCost, residual, flows, excess, predecessor);
						if (sink == null)
						{
							// No node with a deficit of at least delta can be reached from this
							// source; the remaining excess carries over into later, smaller
							// phases.
							break;
						}
						int sinkId = sink.U;

						// find the amount of flow that can be sent along the path
						int amount = excess[sourceId];
						KSE node = sink;
						while (node != source)
						{
							ABE edge = predecessor[node.U];
							int id = edge.U;
							int available;
							// The path may use an edge forwards (bounded by its residual) or
							// backwards (bounded by its current flow); the node's side of the edge
							// decides which.
							if (node == edge.G)
							{
								available = residual[id];
								node = edge.O;
							}
							else
							{
								available = flows[id];
								node = edge.G;
							}
							if (available < amount)
							{
								amount = available;
							}
						}
						// Never push more than the sink's deficit, so the sink's excess cannot
						// become positive.
						if (amount > -excess[sinkId])
						{
							amount = -excess[sinkId];
						}

						// push the flow
						node = sink;
						while (node != source)
						{
							ABE edge = predecessor[node.U];
							int id = edge.U;
							if (node == edge.G)
							{
								flows[id] += amount;
								residual[id] -= amount;
								node = edge.O;
							}
							else
							{
								flows[id] -= amount;
								residual[id] += amount;
								node = edge.G;
							}
						}
						excess[sourceId] -= amount;
						excess[sinkId] += amount;
					}
				}

				delta /= 2;
			}

			// restore the original orientation of reversed edges
			for (YBE ec = reversedEdges.DS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				int id = edge.U;
				// Flow on the reversed edge is the unused part of the original edge.
				flows[id] = capacity[id] - flows[id];
				graph.UE(edge);
			}

			// a flow is feasible if no flow is sent over the additional edges
			bool feasible = true;
			for (YBE ec = artificialEdges.DS(); ec.O; ec.G())
			{
				if (flows[ec.PE.U] != 0)
				{
					feasible = false;
				}
			}
			// The artificial edges are removed before the feasibility check can throw, so the
			// graph returns to its input shape either way.
			for (YBE ec = artificialEdges.DS(); ec.O; ec.G())
			{
				graph.ME(ec.PE);
			}
			if (!feasible)
			{
				throw new Exception("Internal error: no feasible flow found!");
			}

			// compute the total cost
			int totalCost = 0;
			for (YBE ec = graph.ZS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				int id = edge.U;
				// Adds back the lower bound taken out before the scaling loop. totalCost is
				// computed in int without overflow checks.
				flows[id] += lowerCaps[id];
				totalCost += flows[id] * costs[id];
				flow.G(edge, flows[id]);
			}

			int minPotential = int.MaxValue;
			for (int i = 0; i < nodeCount; i++)
			{
				if (potentials[i] < minPotential)
				{
					minPotential = potentials[i];
				}
			}
			if (dual != null)
			{
				for (REE nc = graph.IS(); nc.O; nc.G())
				{
					KSE node = nc.RE;
					// Potentials are shifted so the smallest one is 0; differences between nodes,
					// and with them the reduced costs, stay unchanged.
					dual.G(node, potentials[node.U] - minPotential);
				}
			}

			if (debug)
			{
				int[] reached = new int[nodeCount];
				for (int i = 0; i < nodeCount; i++)
				{
					if (reached[i] == 0 && !CheckNoNegativeCycle(i, reached))
					{
						throw new Exception("Internal error: negative cost cycle found!");
					}
				}
			}

			statistics.Stop();
			return totalCost;
		}


		///	<summary>
		///	Computes a minimum cost flow for edges without lower capacities.
		///	</summary>
		///	<param name="graph">the graph</param>
		///	<param name="uCap">maps each edge to its maximum flow value</param>
		///	<param name="cost">the cost per unit flow of edges (each cost is permitted to be negative)</param>
		///	<param name="supply">maps nodes to their supply or demand</param>
		///	<param name="flow">receives the resulting flow value of each edge</param>
		///	<param name="dual">receives the node potentials (may be null)</param>
		///	<returns>the total cost</returns>
		///	
		public virtual int S (Graph graph, OBE uCap, OBE cost, OBE supply, XBE flow, IEE dual)
		{
			// An edge map that is never filled is passed as lCap, so each lower capacity it
			// returns is taken as the map's default value. The map is released afterwards.
			XBE lCap = graph.BC();
			int result = S(graph, lCap, uCap, cost, supply, flow, dual);
			graph.SC(lCap);
			return result;
		}

		///	<summary>
		///	Computes a maximum flow of minimum cost from a source to a sink.
		///	</summary>
		///	<param name="graph">the graph</param>
		///	<param name="source">the source node</param>
		///	<param name="sink">the sink node</param>
		///	<param name="uCap">maps each edge to its maximum flow value</param>
		///	<param name="cost">the cost per unit flow of edges</param>
		///	<param name="flow">receives the resulting flow value of each edge</param>
		///	<param name="dual">receives the node potentials (may be null)</param>
		///	<returns>the total cost</returns>
		///	
		public virtual int S (Graph graph, KSE source, KSE sink, OBE uCap, OBE cost, XBE flow, IEE dual)
		{
			// The maximum flow value first fixes the supply of the source and the demand of the
			// sink; the min-cost step then routes exactly that amount at least cost.
			int result = MEE.P(graph, source, sink, uCap, flow);
			IEE supply = graph.XS();
			supply.G(source, result);
			supply.G(sink, -result);
			int result2 = S(graph, uCap, cost, supply, flow, dual);
			graph.EC(supply);
			return result2;
		}

		///	<summary>
		///	Prepare the input objects to the right format.
		///	</summary>
		private void Prepare (Graph graph, OBE lCap, OBE uCap, OBE cost, OBE supply)
		{
			this.graph = graph;
			edgeCount = graph.SS;
			nodeCount = graph.BS;
			lowerCaps = new int[edgeCount];
			upperCaps = new int[edgeCount];
			costs = new int[edgeCount];
			supplies = new int[nodeCount];
			distances = new int[nodeCount];
			heap = new NodeHeap(nodeCount);
			heapNodes = new HeapNode[nodeCount];
			visitedNodes = new int[nodeCount];

			// read supplies; infinite capacities are replaced by the total positive supply plus one
			int supplySum = 0;
			infiniteCapacity = 1;
			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				KSE node = nc.RE;
				int id = node.U;
				heapNodes[id] = new HeapNode(node, id);
				supplies[id] = supply.J(node);
				supplySum += supplies[id];
				if (supplies[id] > 0)
				{
					infiniteCapacity += supplies[id];
				}
			}

			// Only a warning is printed. Unbalanced supplies are left for the artificial edges,
			// and the solve then fails as infeasible.
			if (supplySum != 0)
			{
				Console.Error.WriteLine("Warning: supply constraint broken!");
			}

			// read costs, capacities and lower limits
			for (YBE ec = graph.ZS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				int id = edge.U;
				costs[id] = cost.J(edge);
				if (lCap != null)
				{
					lowerCaps[id] = lCap.J(edge);
				}
				upperCaps[id] = uCap.J(edge);
				if (lowerCaps[id] < 0 || upperCaps[id] < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}
				if (lowerCaps[id] > upperCaps[id])
				{
					throw new InvalidGraphStructureException("found lCap > uCap");
				}
				if (upperCaps[id] == int.MaxValue)
				{
					upperCaps[id] = infiniteCapacity;
					if (lowerCaps[id] == int.MaxValue)
					{
						throw new InvalidGraphStructureException("found infinite lCap");
					}
				}
			}
		}

		/// <summary>
		/// Computes a shortest path with respect to the reduced costs from the source
		/// to a node whose excess is at most -delta, using only arcs with a residual
		/// capacity of at least delta. The potentials of all permanently labeled
		/// nodes are updated.
		/// </summary>
		/// <param name="source">the start node</param>
		/// <param name="delta">the current scaling value</param>
		/// <param name="edgeCost">cost per edge</param>
		/// <param name="residual">residual capacity of forward arcs</param>
		/// <param name="edgeFlow">flow per edge (capacity of reverse arcs)</param>
		/// <param name="excess">excess per node</param>
		/// <param name="predecessor">receives the predecessor arc of each node</param>
		/// <returns>the reached sink or <code>null</code> if there is none</returns>
		private KSE ShortestPath (KSE source, int delta, int[] edgeCost, int[] residual, int[] edgeFlow, int[] excess, ABE[] predecessor)
		{
			for (int i = 0; i < nodeCount; i++)
			{
				distances[i] = int.MaxValue;
			}

			KSE sink = null;
			int sourceId = source.U;
			distances[sourceId] = 0;
			heap.Clear();
			heap.Insert(0, heapNodes[sourceId]);
			visitedCount = 0;

			while (!heap.IsEmpty())
			{
				statistics.ExtractMins++;
				// get node with minimum distance
				HeapNode top = heap.Top();
				heap.Remove(top);
				KSE node = top.Node;
				int id = top.Index;
				visitedNodes[visitedCount++] = id;
				// The search stops at the first node removed from the heap whose deficit is at
				// least delta, so that node's distance is final.
				if (excess[id] <= -delta)
				{
					sink = node;
					break;
				}

				// Distance plus potential at this node; each arc then adds the reduced cost of its
				// edge. A reverse arc has the negated cost.
				int offset = distances[id] + potentials[id];

				// forward arcs
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					int edgeId = edge.U;
					if (residual[edgeId] >= delta)
					{
						int other = edge.G.U;
						int dist = offset - potentials[other] + edgeCost[edgeId];
						if (dist < distances[other])
						{
							if (distances[other] != int.MaxValue)
							{
								heap.DecreaseKey(heapNodes[other], dist);
							}
							else
							{
								heap.Insert(dist, heapNodes[other]);
							}
							distances[other] = dist;
							predecessor[other] = edge;
						}
					}
				}

				// reverse arcs
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					int edgeId = edge.U;
					if (edgeFlow[edgeId] >= delta)
					{
						int other = edge.O.U;
						int dist = offset - potentials[other] - edgeCost[edgeId];
						if (dist < distances[other])
						{
							if (distances[other] != int.MaxValue)
							{
								heap.DecreaseKey(heapNodes[other], dist);
							}
							else
							{
								heap.Insert(dist, heapNodes[other]);
							}
							distances[other] = dist;
							predecessor[other] = edge;
						}
					}
				}
			}

			if (sink != null)
			{
				int sinkDistance = distances[sink.U];
				// Only nodes removed from the heap are updated. Subtracting the sink distance
				// makes each of those nodes gain at most 0, which keeps reduced costs non-negative
				// on the arcs the search used.
				for (int i = visitedCount - 1; i >= 0; i--)
				{
					int visited = visitedNodes[i];
					potentials[visited] += distances[visited] - sinkDistance;
				}
			}
			return sink;
		}

		/// <summary>
		/// Checks whether the residual graph contains a negative cost cycle reachable
		/// from the given node.
		/// </summary>
		/// <param name="start">the index of the start node</param>
		/// <param name="reached">marks each reached node with 1</param>
		/// <returns><code>true</code> if no negative cost cycle was found</returns>
		private bool CheckNoNegativeCycle (int start, int[] reached)
		{
			for (int i = 0; i < nodeCount; i++)
			{
				distances[i] = int.MaxValue;
			}
			distances[start] = 0;
			reached[start] = 1;

			// Bellman-Ford relaxation over the residual graph for nodeCount rounds. Any edge that
			// can still be relaxed afterwards lies on a negative cycle.
			for (int round = 0; round < graph.BS; round++)
			{
				for (YBE ec = graph.ZS(); ec.O; ec.G())
				{
					ABE edge = ec.PE;
					int id = edge.U;
					int source = edge.O.U;
					int target = edge.G.U;
					if (flows[id] < upperCaps[id] && distances[source] != int.MaxValue)
					{
						int dist = distances[source] + costs[id];
						if (distances[target] > dist)
						{
							distances[target] = dist;
							reached[target] = 1;
						}
					}
					if (flows[id] > lowerCaps[id] && distances[target] != int.MaxValue)
					{
						int dist = distances[target] - costs[id];
						if (distances[source] > dist)
						{
							distances[source] = dist;
							reached[source] = 1;
						}
					}
				}
			}

			for (YBE ec = graph.ZS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				int id = edge.U;
				int source = edge.O.U;
				int target = edge.G.U;
				if (distances[source] != int.MaxValue && flows[id] < upperCaps[id]
					&& distances[target] > distances[source] + costs[id])
				{
					return false;
				}
				if (distances[target] != int.MaxValue && flows[id] > lowerCaps[id]
					&& distances[source] > distances[target] - costs[id])
				{
					return false;
				}
			}
			return true;
		}

		internal class HeapNode {
			internal int Key;
			internal KSE Node;
			internal int Index;
			internal int Position;

			internal HeapNode (KSE node, int index) {
				Node = node;
				Index = index;
			}
		}

		///	<summary>
		///	An efficient priority queue.
		///	</summary>
		internal class NodeHeap {
			private HeapNode[] items;
			private int size;
			internal NodeHeap (int capacity) {
				// Slot 0 holds a sentinel during SiftUp, and slot size+1 gets a copy during
				// SiftDown, hence the two extra slots.
				items = new HeapNode[capacity + 2];
				size = 0;
			}

			///	<summary>
			///	Inserts a node with a given key
			///	</summary>
			///	<param name="key">the key</param>
			///	<param name="node">the node</param>
			///	
			public virtual void Insert (int key, HeapNode node) {
				size++;

				node.Key = key;
				node.Position = size;
				SiftUp(size, node);
			}

			///	<summary>
			///	Initializes the queue.
			///	</summary>
			///	
			public virtual void Clear () {
				for (int i = 1; i <= size; i++) {
					items[i] = null;
				}
				size = 0;
			}

			///	<summary>
			///	Corrects the order of the nodes viewed form a given position
			///	to the top.
			///	<br/><br/>
			///	Needed when the key of a node was decreased.
			///	</summary>
			///	<param name="start">the index of the starting position</param>
			///	<param name="node">a reference to the node</param>
			///	
			public virtual void SiftUp (int start, HeapNode node) {
				// The node itself sits in slot 0 as a sentinel; its key is not greater than
				// itself, so the loop stops at the root without checking the index.
				items[0] = node;
				int parent = start/2;
				HeapNode current = items[parent];
				while (current.Key > node.Key) {
					items[start] = current;
					current.Position = start;
					start = parent;
					parent >>= 1;
					current = items[parent];
				}
				items[start] = node;
				node.Position = start;
			}

			///	<summary>
			///	Corrects the order of all nodes from a given position to the bottom.
			///	<br/><br/>
			///	Needed when the key of a node was increased.
			///	</summary>
			///	<param name="start">the index of the starting position</param>
			///	<param name="node">a reference to the node</param>
			///	
			public virtual void SiftDown (int start, HeapNode node) {
				int child = start << 1;
				// Gives the last child a right sibling whose key is equal, so the sibling
				// comparison needs no extra bounds check.
				items[size + 1] = items[size];
				while (child <= size) {
					HeapNode current = items[child];
					if ((child < size) && (items[child + 1].Key < current.Key)) {
						current = items[++child];
					}
					if (node.Key <= current.Key) {
						break;
					}
					items[start] = current;
					current.Position = start;
					start = child;
					child <<= 1;
				}
				items[start] = node;
				node.Position = start;
			}

			///	<summary>
			///	Remove the node from the queue.
			///	</summary>
			///	<param name="node">a reference to the node you want to remove</param>
			///	
			public virtual void Remove (HeapNode node) {
				HeapNode last = items[size];
				items[size] = null;
				size--;
				if (node != last) {
					// The last element fills the vacated slot and moves up or down depending on
					// its key compared with that of the removed node.
					if (last.Key <= node.Key) {
						SiftUp(node.Position, last);
					} else {
						SiftDown(node.Position, last);
					}
				}
			}

			///	<summary>
			///	Set the key of a node.
			///	</summary>
			///	<param name="node">a reference to the node</param>
			///	<param name="key">the new value of the key</param>
			///	
			public virtual void DecreaseKey (HeapNode node, int key) {
				// Only correct for keys that do not increase, since the node only moves upward.
				node.Key = key;
				SiftUp(node.Position, node);
			}

			///	<summary>
			///	Get the node with the smallest key value.
			///	</summary>
			///	<returns>the top element</returns>
			///	
			public virtual HeapNode Top () {
				return items[1];
			}

			///	<returns><code>true</code> when the queue is empty</returns>
			///	
			public virtual bool IsEmpty () {
				return size == 0;
			}

			///	<returns>the number of nodes in the queue</returns>
			///	
			public virtual int Size () {
				return size;
			}
		}

		private class Statistics {
			private string time;
			private PNS timer;

			internal int Scalings;
			internal int Augmentations;
			internal int ExtractMins;

			internal Statistics () {
				timer = new PNS();
			}

			public virtual void Reset () {
				Scalings = 0;
				Augmentations = 0;
				ExtractMins = 0;
				time = "0";

				timer.P();
				timer.V();
			}

			public virtual void Stop () {
				time = timer.ToString();
			}

			public override string ToString () {
				return "\n" + "MinCostFlow"+ "-Statistics:\n   " + "Time" + ": " + time + "\n   " + "Scalings"+ ": " + Scalings + "\n   " + "Augmentations"+" : " + Augmentations + "\n   " + "ExtractMins"+ ": " + ExtractMins;
			}
		}
	}
}
