/*
 * Solves minimum-cost flow with lower and upper capacities, costs and node supplies by capacity
 * scaling with successive shortest paths. J loads the inputs through Initialize and adds
 * artificial edges both ways between each other node and the graph's G node. It moves lower bounds
 * into node excess and reverses negative-cost edges. Then, for halving deltas, it repairs edges
 * that break reduced-cost optimality and routes excess along FindPath's Dijkstra paths, which use
 * the Heap and update node potentials. Afterwards it restores the graph, writes flows and
 * normalized potentials, and can check for negative cycles.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace B
{
	
	internal sealed class Djx
	{
		/// <summary>
		/// A heap entry for one node: position is its current slot, so DecreaseKey and Remove need
		/// no search, and index is the node's e value.
		/// </summary>
		internal sealed class HeapNode
		{
			internal int key;
			
			internal wG node;
			
			internal int index;
			
			internal int position;
			
			
			internal HeapNode(wG node, int index)
			{
				this.node = node;
				this.index = index;
			}
		}
		
		/// <summary>
		/// A binary min-heap filled from slot 1. Slot 0 is a sentinel for SiftUp, and SiftDown
		/// writes one slot past the last entry, so the array has capacity plus two slots. Every
		/// move rewrites the moved entry's position.
		/// </summary>
		internal sealed class Heap
		{
			private HeapNode[] items;
			
			private int count;
			
			
			internal Heap(int capacity)
			{
				this.items = new HeapNode[capacity + 2];
				this.count = 0;
			}
			
			
			public void Insert(int key, HeapNode item)
			{
				this.count++;
				item.key = key;
				item.position = this.count;
				this.SiftUp(this.count, item);
			}
			
			
			public void Clear()
			{
				for (int i = 1; i <= this.count; i++)
				{
					this.items[i] = null;
				}
				this.count = 0;
			}
			
			
			public void SiftUp(int position, HeapNode item)
			{
				// With the item in slot 0, the loop stops at the root without a bounds check,
				// because at parent 0 the key is the item's own. Example: key 2 at slot 2 under a
				// parent with key 5 moves the 5 down to slot 2 and puts the 2 in slot 1.
				this.items[0] = item;
				int parent = position / 2;
				for (HeapNode current = this.items[parent]; current.key > item.key; current = this.items[parent])
				{
					this.items[position] = current;
					current.position = position;
					position = parent;
					parent >>= 1;
				}
				this.items[position] = item;
				item.position = position;
			}
			
			
			public void SiftDown(int position, HeapNode item)
			{
				int child = position << 1;
				this.items[this.count + 1] = this.items[this.count];
				while (child <= this.count)
				{
					HeapNode current = this.items[child];
					if (child < this.count && this.items[child + 1].key < current.key)
					{
						child++;
						current = this.items[child];
					}
					// Ties stop the descent, so equal keys are not swapped.
					if (item.key <= current.key)
					{
						break;
					}
					this.items[position] = current;
					current.position = position;
					position = child;
					child <<= 1;
				}
				this.items[position] = item;
				item.position = position;
			}
			
			
			public void Remove(HeapNode item)
			{
				// The last entry fills the removed slot. It moves up if its key is at most the
				// removed key and down otherwise. Removing the last entry only shrinks the heap.
				HeapNode last = this.items[this.count];
				this.items[this.count] = null;
				this.count--;
				if (item != last)
				{
					if (last.key <= item.key)
					{
						this.SiftUp(item.position, last);
					}
					else
					{
						this.SiftDown(item.position, last);
					}
				}
			}
			
			
			public void DecreaseKey(HeapNode item, int key)
			{
				// This only sifts up, so the new key must not exceed the old one.
				item.key = key;
				this.SiftUp(item.position, item);
			}
			
			
			public HeapNode Min()
			{
				// Valid only when the heap is not empty.
				return this.items[1];
			}
			
			
			public bool IsEmpty()
			{
				return this.count == 0;
			}
			
			
			public int Size()
			{
				return this.count;
			}
		}
		
		/// <summary>
		/// Counters for ToString: scaling phases, path searches begun (including failed ones) and
		/// heap extractions. Reset sets time to "0", and Stop replaces it.
		/// </summary>
		private sealed class Statistics
		{
			private DO timer;
			
			internal int augmentations;
			
			internal int extractMins;
			
			internal int scalings;
			
			private string time;
			
			
			internal Statistics()
			{
				this.timer = new DO();
			}
			
			
			public void Reset()
			{
				this.scalings = 0;
				this.augmentations = 0;
				this.extractMins = 0;
				this.time = "0";
				this.timer.E();
				this.timer.CB();
			}
			
			
			public void Stop()
			{
				this.time = Ui.L<object>(this.timer, 298, 'Ţ');
			}
			
			
			public override string ToString()
			{
				object[] parts = new object[]
				{
					"\nMinCostFlow-Statistics:\n   Time: ",
					this.time,
					"\n   Scalings: ",
					this.scalings,
					"\n   Augmentations : ",
					this.augmentations,
					"\n   ExtractMins: ",
					this.extractMins
				};
				return jK.p(parts, 308, 'Ħ');
			}
		}
		
		private Statistics statistics;
		
		private Graph graph;
		
		private int[] lowerCapacity;
		
		private int[] upperCapacity;
		
		private int[] cost;
		
		private int[] supply;
		
		private int[] distance;
		
		private int[] potential;
		
		private int[] flow;
		
		private int edgeCount;
		
		private int nodeCount;
		
		/// <summary>
		/// One plus the sum of positive supplies, used in place of an int.MaxValue upper capacity.
		/// Example: supplies 3, -2 and -1 give 4.
		/// </summary>
		private int infiniteCapacity;
		
		
		private Heap heap;
		
		/// <summary>
		/// One reusable heap entry per node, indexed by e and created in Initialize.
		/// </summary>
		private HeapNode[] heapNodes;
		
		/// <summary>
		/// Node indexes in the order FindPath takes them from the heap; the first visitedCount
		/// entries are valid.
		/// </summary>
		private int[] visited;
		
		private int visitedCount;
		
		private bool checkOptimality;
		
		private bool defaultOutput;
		
		
		public Djx()
		{
			this.statistics = new Statistics();
			this.checkOptimality = false;
			this.defaultOutput = true;
		}
		
		
		public string a()
		{
			return Ui.L<object>(this.statistics, 476, 'Ɣ');
		}
		
		
		public void a(bool value)
		{
			this.checkOptimality = value;
		}
		
		
		public void a(Lx output)
		{
			this.defaultOutput = false;
		}
		
		
		public int J(Graph graph, DS lowerCapacities, DS upperCapacities, DS costs, DS supplies, wM flowMap, wV potentialMap)
		{
			this.statistics.Reset();
			this.Initialize(graph, lowerCapacities, upperCapacities, costs, supplies);
			int maxCost = 0;
			int maxCapacity = 0;
			for (wD edgeCursor = this.graph.OI(); edgeCursor.C; edgeCursor.T())
			{
				Dz edge = edgeCursor.b;
				int index = edge.G;
				int value = UE.FX.i(this.cost[index], 'λ', 'ϑ');
				if (value > maxCost)
				{
					maxCost = value;
				}
				if (this.upperCapacity[index] > maxCapacity)
				{
					maxCapacity = this.upperCapacity[index];
				}
			}
			// The artificial edge cost is maxCost times the node count and must fit in an int. A
			// zero result becomes 1.
			if (int.MaxValue / this.nodeCount < maxCost)
			{
				throw new Exception("Internal error: maxPathCost overflow!");
			}
			maxCost *= this.nodeCount;
			if (maxCost == 0)
				maxCost = 1;
			// Unbounded edges to and from G let any excess reach any deficit. Flow left on them at
			// the end means there is no feasible flow.
			wL artificialEdges = new wL();
			wG root = this.graph.G;
			for (wU nodeCursor = this.graph.OT(); nodeCursor.C; nodeCursor.T())
			{
				wG node = nodeCursor.f;
				if (node != root)
				{
					artificialEdges.Add(this.graph.u(node, root));
					artificialEdges.Add(this.graph.u(root, node));
				}
			}
			// The count is taken again after adding the artificial edges, so the arrays below also
			// cover their indexes.
			this.edgeCount = this.graph.b;
			this.potential = new int[this.nodeCount];
			this.flow = new int[this.edgeCount];
			int[] excess = new int[this.nodeCount];
			Dz[] predecessors = new Dz[this.nodeCount];
			int[] capacity = new int[this.edgeCount];
			int[] edgeCosts = new int[this.edgeCount];
			int[] residual = new int[this.edgeCount];
			for (wU nodeCursor = this.graph.OT(); nodeCursor.C; nodeCursor.T())
			{
				int index = nodeCursor.f.e;
				int nodeSupply = this.supply[index];
				int value = UE.FX.i(nodeSupply, '·', 'ϭ');
				if (value > maxCapacity)
				{
					maxCapacity = value;
				}
				excess[index] = nodeSupply;
			}
			for (wD edgeCursor = artificialEdges.h(); edgeCursor.C; edgeCursor.T())
			{
				int index = edgeCursor.b.G;
				// The int.MaxValue capacity marks an artificial edge, and the next loop uses it to
				// skip them.
				capacity[index] = int.MaxValue;
				edgeCosts[index] = maxCost;
				residual[index] = int.MaxValue;
			}
			wL reversedEdges = new wL();
			for (wD edgeCursor = this.graph.OI(); edgeCursor.C; edgeCursor.T())
			{
				Dz edge = edgeCursor.b;
				int index = edge.G;
				int tail = edge.M.e;
				int head = edge.H.e;
				if (capacity[index] != int.MaxValue)
				{
					capacity[index] = this.upperCapacity[index];
					edgeCosts[index] = this.cost[index];
					int lower = this.lowerCapacity[index];
					// Lower bounds are sent in advance. Example: lower 2 and upper 5 leave
					// capacity 3 and move 2 units of excess from tail to head; the 2 is added back
					// to the flow at the end.
					if (lower != 0)
					{
						excess[tail] -= lower;
						excess[head] += lower;
						capacity[index] -= lower;
					}
					residual[index] = capacity[index];
					// A negative-cost edge is taken as saturated and then reversed, so every cost
					// the search sees is nonnegative. Example: cost -4 and capacity 3 move 3 units
					// of excess from tail to head, and the edge runs head to tail at cost 4.
					if (edgeCosts[index] < 0)
					{
						reversedEdges.Add(edge);
						excess[tail] -= capacity[index];
						excess[head] += capacity[index];
						edgeCosts[index] = -edgeCosts[index];
						this.graph.TK(edge);
					}
				}
			}
			// delta becomes the smallest power of two above maxCapacity times edgeCount over the
			// node count squared. Example: 10 * 20 / 25 = 8 gives 16.
			int delta = 1;
			maxCapacity = maxCapacity * this.edgeCount / (this.nodeCount * this.nodeCount);
			while (maxCapacity >= delta)
			{
				delta *= 2;
			}
			while (delta > 0)
			{
				this.statistics.scalings++;
				// Each phase saturates arcs with at least delta residual and negative reduced
				// cost, and empties arcs carrying at least delta with positive reduced cost. Every
				// arc usable in the phase then has a nonnegative reduced cost, as Dijkstra needs,
				// and endpoint excess absorbs the change.
				for (wD edgeCursor = this.graph.OI(); edgeCursor.C; edgeCursor.T())
				{
					Dz edge = edgeCursor.b;
					int index = edge.G;
					int tail = edge.M.e;
					int head = edge.H.e;
					int reducedCost = edgeCosts[index] + this.potential[tail] - this.potential[head];
					if (residual[index] >= delta && reducedCost < 0)
					{
						excess[head] += residual[index];
						excess[tail] -= residual[index];
						this.flow[index] = capacity[index];
						residual[index] = 0;
					}
					else if (this.flow[index] >= delta && reducedCost > 0)
					{
						excess[tail] += this.flow[index];
						excess[head] -= this.flow[index];
						this.flow[index] = 0;
						residual[index] = capacity[index];
					}
				}
				for (wU nodeCursor = this.graph.OT(); nodeCursor.C; nodeCursor.T())
				{
					wG source = nodeCursor.f;
					int sourceIndex = source.e;
					// A node sends flow while its excess is at least delta; a failed search ends
					// its turn in this phase.
					while (excess[sourceIndex] >= delta)
					{
						this.statistics.augmentations++;
						wG target = this.FindPath(source, delta, edgeCosts, residual, this.flow, excess, predecessors);
						if (target == null)
						{
							break;
						}
						int targetIndex = target.e;
						// The amount is the source's excess, cut to the smallest residual or flow
						// on the path and then to the target's deficit. Example: excess 7, path
						// limits 5 and 9, and target excess -4 give 4.
						int amount = excess[sourceIndex];
						wG node = target;
						while (node != source)
						{
							Dz edge = predecessors[node.e];
							int index = edge.G;
							int available;
							// Reaching a node through the edge's head means the edge was used
							// forward and its residual limits the amount; otherwise it was used
							// backward and its flow limits it.
							if (node == edge.H)
							{
								available = residual[index];
								node = edge.M;
							}
							else
							{
								available = this.flow[index];
								node = edge.H;
							}
							if (available < amount)
							{
								amount = available;
							}
						}
						if (amount > -excess[targetIndex])
						{
							amount = -excess[targetIndex];
						}
						// This second walk applies the amount: forward arcs gain flow and lose
						// residual, and backward arcs do the reverse.
						node = target;
						while (node != source)
						{
							Dz edge = predecessors[node.e];
							int index = edge.G;
							if (node == edge.H)
							{
								this.flow[index] += amount;
								residual[index] -= amount;
								node = edge.M;
							}
							else
							{
								this.flow[index] -= amount;
								residual[index] += amount;
								node = edge.H;
							}
						}
						excess[sourceIndex] -= amount;
						excess[targetIndex] += amount;
					}
				}
				delta /= 2;
			}
			for (wD edgeCursor = reversedEdges.h(); edgeCursor.C; edgeCursor.T())
			{
				Dz edge = edgeCursor.b;
				int index = edge.G;
				// The true flow of a reversed edge is its capacity minus the flow on the reversed
				// copy. TK then turns the edge back.
				this.flow[index] = capacity[index] - this.flow[index];
				this.graph.TK(edge);
			}
			bool feasible = true;
			for (wD edgeCursor = artificialEdges.h(); edgeCursor.C; edgeCursor.T())
			{
				if (this.flow[edgeCursor.b.G] != 0)
				{
					feasible = false;
				}
			}
			// S removes the artificial edges before the feasibility exception, so they leave the
			// graph on both paths.
			for (wD edgeCursor = artificialEdges.h(); edgeCursor.C; edgeCursor.T())
			{
				this.graph.S(edgeCursor.b);
			}
			if (!feasible)
			{
				throw new Exception("Internal error: no feasible flow found!");
			}
			int totalCost = 0;
			for (wD edgeCursor = this.graph.OI(); edgeCursor.C; edgeCursor.T())
			{
				Dz edge = edgeCursor.b;
				int index = edge.G;
				// The lower bound is added back, and the cost uses the original signed cost.
				this.flow[index] += this.lowerCapacity[index];
				totalCost += this.flow[index] * this.cost[index];
				flowMap.q(edge, this.flow[index]);
			}
			// Potentials are shifted so the smallest is 0: [-3, 0, 2] becomes [0, 3, 5].
			int minPotential = int.MaxValue;
			for (int i = 0; i < this.nodeCount; i++)
			{
				if (this.potential[i] < minPotential)
				{
					minPotential = this.potential[i];
				}
			}
			if (potentialMap != null)
			{
				for (wU nodeCursor = this.graph.OT(); nodeCursor.C; nodeCursor.T())
				{
					wG node = nodeCursor.f;
					potentialMap.q(node, this.potential[node.e] - minPotential);
				}
			}
			if (this.checkOptimality)
			{
				int[] reached = new int[this.nodeCount];
				for (int i = 0; i < this.nodeCount; i++)
				{
					// reached is shared across calls, so a new run starts only from a node that no
					// earlier run reached.
					if (reached[i] == 0 && !this.HasNoNegativeCycle(i, reached))
					{
						throw new Exception("Internal error: negative cost cycle found!");
					}
				}
			}
			this.statistics.Stop();
			return totalCost;
		}
		
		private wG FindPath(wG source, int delta, int[] edgeCosts, int[] residual, int[] flows, int[] excess, Dz[] predecessors)
		{
			// Dijkstra from source over arcs with at least delta capacity, using costs reduced by
			// the potentials. It stops at the first extracted node with excess at most -delta, and
			// predecessors records the arc into each node. It returns null if no such node is
			// reached.
			for (int i = 0; i < this.nodeCount; i++)
			{
				this.distance[i] = int.MaxValue;
			}
			wG target = null;
			int sourceIndex = source.e;
			this.distance[sourceIndex] = 0;
			this.heap.Clear();
			this.heap.Insert(0, this.heapNodes[sourceIndex]);
			this.visitedCount = 0;
			while (!this.heap.IsEmpty())
			{
				this.statistics.extractMins++;
				HeapNode min = this.heap.Min();
				this.heap.Remove(min);
				wG node = min.node;
				int index = min.index;
				this.visited[this.visitedCount++] = index;
				if (excess[index] <= -delta)
				{
					target = node;
					break;
				}
				// reach minus the other end's potential plus the edge cost equals this node's
				// distance plus the arc's reduced cost.
				int reach = this.distance[index] + this.potential[index];
				// Edges walked through n and w have this node as tail and serve as forward arcs
				// limited by residual.
				for (Dz edge = node.n; edge != null; edge = edge.w)
				{
					int edgeIndex = edge.G;
					if (residual[edgeIndex] < delta)
					{
						continue;
					}
					int other = edge.H.e;
					int length = reach - this.potential[other] + edgeCosts[edgeIndex];
					if (length >= this.distance[other])
					{
						continue;
					}
					// A finite distance means the node was inserted before, so its key is lowered
					// rather than inserted again.
					if (this.distance[other] != int.MaxValue)
					{
						this.heap.DecreaseKey(this.heapNodes[other], length);
					}
					else
					{
						this.heap.Insert(length, this.heapNodes[other]);
					}
					this.distance[other] = length;
					predecessors[other] = edge;
				}
				// Edges walked through S and B have this node as head; those carrying at least
				// delta serve as backward arcs to the tail at negated cost.
				for (Dz edge = node.S; edge != null; edge = edge.B)
				{
					int edgeIndex = edge.G;
					if (flows[edgeIndex] < delta)
					{
						continue;
					}
					int other = edge.M.e;
					int length = reach - this.potential[other] - edgeCosts[edgeIndex];
					if (length >= this.distance[other])
					{
						continue;
					}
					if (this.distance[other] != int.MaxValue)
					{
						this.heap.DecreaseKey(this.heapNodes[other], length);
					}
					else
					{
						this.heap.Insert(length, this.heapNodes[other]);
					}
					this.distance[other] = length;
					predecessors[other] = edge;
				}
			}
			if (target != null)
			{
				int targetDistance = this.distance[target.e];
				// Each visited node's potential changes by its distance minus the target's. Nodes
				// leave the heap in distance order, so the change is at most 0, and reduced costs
				// stay nonnegative for the next search.
				for (int i = this.visitedCount - 1; i >= 0; i--)
				{
					int visitedIndex = this.visited[i];
					this.potential[visitedIndex] += this.distance[visitedIndex] - targetDistance;
				}
			}
			return target;
		}
		
		private void Initialize(Graph graph, DS lowerCapacities, DS upperCapacities, DS costs, DS supplies)
		{
			this.graph = graph;
			this.edgeCount = this.graph.b;
			this.nodeCount = this.graph.y;
			this.lowerCapacity = new int[this.edgeCount];
			this.upperCapacity = new int[this.edgeCount];
			this.cost = new int[this.edgeCount];
			this.supply = new int[this.nodeCount];
			this.distance = new int[this.nodeCount];
			this.heap = new Heap(this.nodeCount);
			this.heapNodes = new HeapNode[this.nodeCount];
			this.visited = new int[this.nodeCount];
			int totalSupply = 0;
			this.infiniteCapacity = 1;
			for (wU nodeCursor = this.graph.OT(); nodeCursor.C; nodeCursor.T())
			{
				wG node = nodeCursor.f;
				int index = node.e;
				this.heapNodes[index] = new HeapNode(node, index);
				this.supply[index] = supplies.q(node);
				totalSupply += this.supply[index];
				if (this.supply[index] > 0)
				{
					this.infiniteCapacity += this.supply[index];
				}
			}
			// Unbalanced supply only writes a warning, and the solve continues.
			if (totalSupply != 0)
			{
				UH.i<System.IO.TextWriter, string>(jC.pk.N('ͳ', 836), "Warning: supply constraint broken!", 955, 953);
			}
			for (wD edgeCursor = this.graph.OI(); edgeCursor.C; edgeCursor.T())
			{
				Dz edge = edgeCursor.b;
				int index = edge.G;
				this.cost[index] = costs.q(edge);
				// A null lower-capacity map leaves every lower bound 0.
				if (lowerCapacities != null)
				{
					this.lowerCapacity[index] = lowerCapacities.q(edge);
				}
				this.upperCapacity[index] = upperCapacities.q(edge);
				if (this.lowerCapacity[index] < 0 || this.upperCapacity[index] < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}
				if (this.lowerCapacity[index] > this.upperCapacity[index])
				{
					throw new InvalidGraphStructureException("found lCap > uCap");
				}
				// An int.MaxValue upper bound becomes infiniteCapacity. A lower bound can equal
				// int.MaxValue only when the upper bound does too, and that case throws.
				if (this.upperCapacity[index] == int.MaxValue)
				{
					this.upperCapacity[index] = this.infiniteCapacity;
					if (this.lowerCapacity[index] == int.MaxValue)
					{
						throw new InvalidGraphStructureException("found infinite lCap");
					}
				}
			}
		}
		
		/// <summary>
		/// Bellman-Ford over the residual network: forward where flow is below upper capacity,
		/// backward at negated cost where flow is above the lower capacity. If an arc still
		/// relaxes after the rounds, it returns false.
		/// </summary>
		private bool HasNoNegativeCycle(int source, int[] reached)
		{
			for (int i = 0; i < this.nodeCount; i++)
			{
				this.distance[i] = int.MaxValue;
			}
			this.distance[source] = 0;
			// reached marks each node this run gives a finite distance.
			reached[source] = 1;
			for (int round = 0; round <= this.graph.y - 1; round++)
			{
				for (wD edgeCursor = this.graph.OI(); edgeCursor.C; edgeCursor.T())
				{
					Dz edge = edgeCursor.b;
					int index = edge.G;
					int tail = edge.M.e;
					int head = edge.H.e;
					if (this.flow[index] < this.upperCapacity[index] && this.distance[tail] != int.MaxValue)
					{
						int length = this.distance[tail] + this.cost[index];
						if (this.distance[head] > length)
						{
							this.distance[head] = length;
							reached[head] = 1;
						}
					}
					if (this.flow[index] > this.lowerCapacity[index] && this.distance[head] != int.MaxValue)
					{
						int length = this.distance[head] - this.cost[index];
						if (this.distance[tail] > length)
						{
							this.distance[tail] = length;
							reached[tail] = 1;
						}
					}
				}
			}
			for (wD edgeCursor = this.graph.OI(); edgeCursor.C; edgeCursor.T())
			{
				Dz edge = edgeCursor.b;
				int index = edge.G;
				int tail = edge.M.e;
				int head = edge.H.e;
				if (this.distance[tail] != int.MaxValue && this.flow[index] < this.upperCapacity[index] && this.distance[head] > this.distance[tail] + this.cost[index])
				{
					return false;
				}
				if (this.distance[head] != int.MaxValue && this.flow[index] > this.lowerCapacity[index] && this.distance[tail] > this.distance[head] - this.cost[index])
				{
					return false;
				}
			}
			return true;
		}
		
		public int g(Graph graph, DS upperCapacities, DS costs, DS supplies, wM flowMap, wV potentialMap)
		{
			// Solves with the map from graph.OE() as the lower capacities.
			wM lowerCapacities = graph.OE();
			return this.J(graph, lowerCapacities, upperCapacities, costs, supplies, flowMap, potentialMap);
		}
		
		
		public int J(Graph graph, wG source, wG sink, DS upperCapacities, DS costs, wM flowMap, wV potentialMap)
		{
			// ER.M's result becomes the supply at source and its negation the supply at sink, in
			// the map from graph.OQ(). The cost solve then writes every original edge's flow into
			// flowMap.
			int maxFlow = ER.M(graph, source, sink, upperCapacities, flowMap);
			wV supplies = graph.OQ();
			supplies.q(source, maxFlow);
			supplies.q(sink, -maxFlow);
			return this.g(graph, upperCapacities, costs, supplies, flowMap, potentialMap);
		}
	}
	
}
