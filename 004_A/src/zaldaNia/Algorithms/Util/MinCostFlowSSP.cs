/*
 * Solves a minimum cost flow problem with lower and upper edge bounds, edge costs and node
 * balances, writes each edge's flow and each node's dual value to the given maps, and returns the
 * total cost. calcMinCostFlow first copies the inputs through initialize. It then temporarily adds
 * two artificial edges between every node and the first node and reverses negative-cost edges, and
 * undoes both before writing results. Capacity-scaling phases follow, in which findSCP runs
 * Dijkstra on reduced costs using the shared arrays dist, pi, toI and vArray with the HBin heap,
 * and the caller augments along the returned path. An optional Bellman-Ford check in
 * noNegativeCycle runs on the final flow.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace zaldaNia.Algorithms.Util
{
	/// <summary>
	/// This class provides an implementation of the Successive Shortest Path
	/// algorithm with capacity scaling to solve the Minimum Cost Flow problem.
	/// Every node is connected with a hub node by artificial edges of high cost,
	/// so that a feasible start solution always exists. Negative cost edges are
	/// saturated and reversed in a pre-processing phase.
	/// We work with potential based augmentations, there will be no negative cost
	/// residual edges and therefore we may compute shortest paths with Dijkstra's
	/// algorithm.
	/// </summary>
	internal sealed class MinCostFlowSSP
	{
		//*********************STATISTICS******************************
		private Stat stat;

		/// <summary>
		/// Graph being solved; it is modified during calcMinCostFlow, and all per-edge and per-node
		/// arrays are indexed by Edge.Index and Node.Index.
		/// </summary>
		private Graph g;

		/// <summary>
		/// Per-edge input copies filled by initialize; cap holds supply instead of int.MaxValue for
		/// unbounded edges, so noNegativeCycle compares against finite bounds.
		/// </summary>
		private int[] minCap;

		private int[] cap;

		private int[] cost;

		/// <summary>
		/// Node balances from nodeBalances; positive values become excess and negative values
		/// deficit in calcMinCostFlow.
		/// </summary>
		private int[] aid;

		/// <summary>
		/// Scratch distances shared by findSCP and noNegativeCycle; int.MaxValue marks an unreached
		/// node.
		/// </summary>
		private int[] dist;

		/// <summary>
		/// Node potentials; rCost[e] + pi[source] - pi[target] is the reduced cost that Dijkstra
		/// relaxes.
		/// </summary>
		private int[] pi;

		/// <summary>
		/// Flow on each edge of the transformed graph, counted above the lower bound and, for
		/// reversed edges, in the reversed direction until both are undone at the end.
		/// </summary>
		private int[] flow;

		private int m;

		private int n;

		/// <summary>
		/// One plus the sum of positive balances; used as the finite bound for edges with capacity
		/// int.MaxValue.
		/// </summary>
		private int supply;

		private HBin hBin;

		private bool debug = false;

		//printMCF-Values
		private bool printMCF = true;

		/// <summary>
		/// One heap entry per node, reused in every Dijkstra run so that an entry's heap position
		/// stays tied to its node.
		/// </summary>
		private Duo[] vArray;

		/// <summary>
		/// Nodes in the order findSCP settles them; iToIndex counts them, so the potential update
		/// touches only settled nodes.
		/// </summary>
		private int[] toI;

		private int iToIndex;


		public MinCostFlowSSP()
		{
			stat = new Stat();
		}

		public string Statistics
		{
			get { return stat.ToString(); }
		}

		public bool Debug
		{
			set { debug = value; }
		}

		/// <summary>
		/// Any assigned value turns the printMCF flag off.
		/// </summary>
		public OutputMode OffMCF
		{
			set { printMCF = false; }
		}

		/// <summary>
		/// Throws if the artificial cost would overflow, or if any artificial edge still carries
		/// flow at the end, meaning the balances could not be met within the capacities.
		/// </summary>
		public int calcMinCostFlow(Graph graph, IDataProvider minCapacities, IDataProvider capacities, IDataProvider edgeCosts, IDataProvider nodeBalances, IEdgeMap flowsSetter, INodeMap dualsSetter)
		{
			stat.init();

			initialize(graph, minCapacities, capacities, edgeCosts, nodeBalances);

			int maxCost = 0;
			int maxValue = 0;
			for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				int index = ec.Edge.Index;
				int absCost = Math.Abs(cost[index]);
				if (absCost > maxCost)
					maxCost = absCost;
				if (cap[index] > maxValue)
					maxValue = cap[index];
			}

			// The artificial edge cost is the largest absolute cost times n, more than any simple
			// path of real edges can cost. For example, costs up to 7 in a 10-node graph give 70.
			// A value of 0 is raised to 1 so artificial edges stay dearer than zero-cost edges.
			if (int.MaxValue / n < maxCost)
				throw new Exception("Internal error: maxPathCost overflow!");
			maxCost *= n;
			if (maxCost == 0)
				maxCost = 1;

			// connect every node with the hub node by artificial edges of high cost
			EdgeList artificialEdges = new EdgeList();
			// The first node serves as hub; each other node gets one edge to it and one from it,
			// so every node can reach every other.
			Node hub = g.FirstNode;
			for (INodeCursor nc = g.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node u = nc.Node;
				if (u != hub)
				{
					artificialEdges.Add(g.CreateEdge(u, hub));
					artificialEdges.Add(g.CreateEdge(hub, u));
				}
			}

			m = g.EdgeCount;
			pi = new int[n];
			flow = new int[m];
			int[] excess = new int[n];
			Edge[] pre_Arc = new Edge[n];
			int[] capacity = new int[m];
			int[] rCost = new int[m];
			int[] residual = new int[m];

			for (INodeCursor nc = g.GetNodeCursor(); nc.Ok; nc.Next())
			{
				int index = nc.Node.Index;
				int balance = aid[index];
				int absBalance = Math.Abs(balance);
				if (absBalance > maxValue)
					maxValue = absBalance;
				excess[index] = balance;
			}

			// Artificial edges get capacity int.MaxValue, which also marks them so the next loop
			// skips them; real edges still have capacity 0 at this point.
			for (IEdgeCursor ec = artificialEdges.Edges(); ec.Ok; ec.Next())
			{
				int index = ec.Edge.Index;
				capacity[index] = int.MaxValue;
				rCost[index] = maxCost;
				residual[index] = int.MaxValue;
			}

			EdgeList reversedEdges = new EdgeList();
			for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge e = ec.Edge;
				int index = e.Index;
				int source = e.Source.Index;
				int target = e.Target.Index;
				if (capacity[index] == int.MaxValue)
					continue;

				capacity[index] = cap[index];
				rCost[index] = cost[index];
				int lower = minCap[index];
				// A lower bound is sent at once: it moves from source to target in excess and is
				// removed from the capacity, so flow counts only the part above the bound.
				if (lower != 0)
				{
					excess[source] -= lower;
					excess[target] += lower;
					capacity[index] -= lower;
				}
				residual[index] = capacity[index];

				// saturate negative cost edges and reverse them
				if (rCost[index] < 0)
				{
					// Saturating moves the whole capacity from source to target. After reversal
					// the edge costs -c, and flow f in the new direction stands for capacity - f
					// in the old one.
					reversedEdges.Add(e);
					excess[source] -= capacity[index];
					excess[target] += capacity[index];
					rCost[index] = -rCost[index];
					g.ReverseEdge(e);
				}
			}

			int cap_shift = 1;
			// The starting scale is the smallest power of two above the largest capacity or
			// balance times m / (n*n). Example: largest value 100, m = 20 and n = 5 give 80, so
			// cap_shift starts at 128 and halves down to 1.
			maxValue = maxValue * m / (n * n);
			while (maxValue >= cap_shift)
				cap_shift *= 2;

			for (; cap_shift > 0; cap_shift /= 2)
			{
				stat.scaling++;

				// Arcs with at least cap_shift residual and negative reduced cost are saturated,
				// and arcs with at least cap_shift flow and positive reduced cost are emptied.
				// This happens before augmenting, so Dijkstra meets no negative arc at this scale.
				for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge e = ec.Edge;
					int index = e.Index;
					int source = e.Source.Index;
					int target = e.Target.Index;
					int reducedCost = rCost[index] + pi[source] - pi[target];
					if (residual[index] >= cap_shift && reducedCost < 0)
					{
						excess[target] += residual[index];
						excess[source] -= residual[index];
						flow[index] = capacity[index];
						residual[index] = 0;
					}
					else if (flow[index] >= cap_shift && reducedCost > 0)
					{
						excess[source] += flow[index];
						excess[target] -= flow[index];
						flow[index] = 0;
						residual[index] = capacity[index];
					}
				}

				for (INodeCursor nc = g.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node s = nc.Node;
					int sIndex = s.Index;
					// Each node with excess of at least cap_shift is routed to the nearest node
					// with a deficit of at least cap_shift. A null result means no such node is
					// reachable through arcs of at least cap_shift, and the node keeps its excess
					// for a smaller scale.
					while (excess[sIndex] >= cap_shift)
					{
						stat.augmentation++;
						Node t = findSCP(s, cap_shift, rCost, residual, flow, excess, pre_Arc);
						if (t == null)
							break;

						int tIndex = t.Index;
						int incr = excess[sIndex];
						// Walk back from t via pre_Arc. If v is the source of its arc, the arc was
						// used backward and its flow limits the amount; otherwise its residual
						// does. The amount is also capped by the excess at s and the deficit at t.
						for (Node v = t; v != s; )
						{
							Edge e = pre_Arc[v.Index];
							int r;
							if (v != e.Target)
							{
								r = flow[e.Index];
								v = e.Target;
							}
							else
							{
								r = residual[e.Index];
								v = e.Source;
							}
							if (r < incr)
								incr = r;
						}
						if (incr > -excess[tIndex])
							incr = -excess[tIndex];

						// Second walk applies incr: backward arcs lose flow and gain residual,
						// forward arcs the reverse.
						for (Node v = t; v != s; )
						{
							Edge e = pre_Arc[v.Index];
							if (v != e.Target)
							{
								flow[e.Index] -= incr;
								residual[e.Index] += incr;
								v = e.Target;
							}
							else
							{
								flow[e.Index] += incr;
								residual[e.Index] -= incr;
								v = e.Source;
							}
						}
						excess[sIndex] -= incr;
						excess[tIndex] += incr;
					}
				}
			}

			// Undo the reversal of negative-cost edges; flow f on the reversed edge becomes
			// capacity - f on the original one.
			for (IEdgeCursor ec = reversedEdges.Edges(); ec.Ok; ec.Next())
			{
				Edge e = ec.Edge;
				int index = e.Index;
				flow[index] = capacity[index] - flow[index];
				g.ReverseEdge(e);
			}

			bool feasible = true;
			for (IEdgeCursor ec = artificialEdges.Edges(); ec.Ok; ec.Next())
			{
				if (flow[ec.Edge.Index] != 0)
					feasible = false;
			}
			// Artificial edges are removed before the feasibility exception, so the graph keeps
			// only its own edges either way.
			for (IEdgeCursor ec = artificialEdges.Edges(); ec.Ok; ec.Next())
				g.RemoveEdge(ec.Edge);
			if (!feasible)
				throw new Exception("Internal error: no feasible flow found!");

			//The flow on an edge is shifted back by the lower flow bound, finally
			int cFlow = 0;
			for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge e = ec.Edge;
				int index = e.Index;
				// Adding back the lower bound gives the real flow; the cost uses the original
				// cost, so a reversed edge contributes its negative cost.
				flow[index] += minCap[index];
				cFlow += flow[index] * cost[index];
				flowsSetter.SetInt(e, flow[index]);
			}

			// Potentials are shifted so the smallest dual is 0; a common shift leaves every
			// reduced cost unchanged.
			int minPot = int.MaxValue;
			for (int i = 0; i < n; i++)
			{
				if (pi[i] < minPot)
					minPot = pi[i];
			}

			if (dualsSetter != null)
			{
				for (INodeCursor nc = g.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node u = nc.Node;
					dualsSetter.SetInt(u, pi[u.Index] - minPot);
				}
			}

			//check for optimality, search for negative cycles
			if (debug)
			{
				// reached records nodes covered by an earlier Bellman-Ford run, so each later run
				// starts only from a node that no run has reached.
				int[] reached = new int[n];
				for (int i = 0; i < n; i++)
				{
					if (reached[i] == 0 && !noNegativeCycle(i, reached))
						throw new Exception("Internal error: negative cost cycle found!");
				}
			}

			stat.stop();
			return cFlow;
		}

		public int calcMinCostFlow(Graph graph, IDataProvider capacities, IDataProvider edgeCosts, IDataProvider nodeBalances, IEdgeMap flowsSetter, INodeMap dualsSetter)
		{
			// Delegates with a newly created edge map as the lower bounds.
			IEdgeMap minCapacities = graph.CreateEdgeMap();
			return calcMinCostFlow(graph, minCapacities, capacities, edgeCosts, nodeBalances, flowsSetter, dualsSetter);
		}

		public int calcMinCostFlow(Graph graph, Node source, Node sink, IDataProvider capacities, IDataProvider edgeCosts, IEdgeMap flowsSetter, INodeMap dualsSetter)
		{
			// The max-flow value from source to sink becomes their balances, so the result is a
			// cheapest flow of that value; flowsSetter is first filled by MaxFlow and then
			// overwritten.
			int maxFlow = MaxFlow.Calculate(graph, source, sink, capacities, flowsSetter);
			INodeMap nodeBalances = graph.CreateNodeMap();
			nodeBalances.SetInt(source, maxFlow);
			nodeBalances.SetInt(sink, -maxFlow);
			return calcMinCostFlow(graph, capacities, edgeCosts, nodeBalances, flowsSetter, dualsSetter);
		}

		/// <summary>
		/// Copies balances and bounds into arrays and sizes the scratch arrays for n nodes. A null
		/// minCapacities leaves all lower bounds at 0. A nonzero balance sum only prints a warning.
		/// </summary>
		private void initialize(Graph graph, IDataProvider minCapacities, IDataProvider capacities, IDataProvider edgeCosts, IDataProvider nodeBalances)
		{
			g = graph;
			m = g.EdgeCount;
			n = g.NodeCount;
			minCap = new int[m];
			cap = new int[m];
			cost = new int[m];
			aid = new int[n];
			dist = new int[n];

			hBin = new HBin(n);

			vArray = new Duo[n];

			toI = new int[n];

			int balanceSum = 0;
			supply = 1;
			for (INodeCursor nc = g.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node u = nc.Node;
				int index = u.Index;
				vArray[index] = new Duo(u, index);
				aid[index] = nodeBalances.GetInt(u);
				balanceSum += aid[index];
				if (aid[index] > 0)
					supply += aid[index];
			}

			if (balanceSum != 0)
				Console.Out.WriteLine("Warning: supply constraint broken!");

			for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge e = ec.Edge;
				int index = e.Index;
				cost[index] = edgeCosts.GetInt(e);
				if (minCapacities != null)
					minCap[index] = minCapacities.GetInt(e);
				cap[index] = capacities.GetInt(e);

				if (minCap[index] < 0)
					throw new InvalidGraphStructureException("found negative capacity");

				if (cap[index] < 0)
					throw new InvalidGraphStructureException("found negative capacity");

				if (minCap[index] > cap[index])
					throw new InvalidGraphStructureException("found lCap > uCap");

				// Unbounded edges are capped at supply. The infinite lower bound check is needed
				// only here, because minCap <= cap was already checked.
				if (cap[index] == int.MaxValue)
				{
					cap[index] = supply;
					if (minCap[index] == int.MaxValue)
						throw new InvalidGraphStructureException("found infinite lCap");
				}
			}
		}

		// Dijkstra on the reduced costs of the residual graph; returns the first
		// reached node with a deficit of at least cap_shift and updates the potentials
		private Node findSCP(Node s, int cap_shift, int[] rCost, int[] residual, int[] flow,
							int[] excess, Edge[] pre_Arc)
		{
			for (int i = 0; i < n; i++)
			{
				dist[i] = int.MaxValue;
			}

			Node t = null;
			int sIndex = s.Index;
			dist[sIndex] = 0;
			hBin.clear();
			hBin.insert(0, vArray[sIndex]);
			iToIndex = 0;

			while (!hBin.IsEmpty)
			{
				stat.extractMin++;
				Duo min = hBin.min();
				hBin.remove(min);
				Node u = min.obj;
				int uIndex = min.val;
				toI[iToIndex++] = uIndex;

				if (excess[uIndex] <= -cap_shift)
				{
					t = u;
					break;
				}

				// Distances are reduced: a forward arc gives dist[u] + rCost + pi[u] - pi[w], and
				// a backward arc along an edge with flow gives dist[u] - rCost + pi[u] - pi[w].
				int uDist = dist[uIndex] + pi[uIndex];
				for (Edge e = u.FirstOutEdge; e != null; e = e.NextOutEdge)
				{
					int index = e.Index;
					if (residual[index] < cap_shift)
						continue;
					int w = e.Target.Index;
					int d = uDist - pi[w] + rCost[index];
					if (d < dist[w])
					{
						// A finite dist means w is already in the heap, so its key is lowered
						// instead of inserted again.
						if (dist[w] != int.MaxValue)
							hBin.decreaseKey(vArray[w], d);
						else
							hBin.insert(d, vArray[w]);
						dist[w] = d;
						pre_Arc[w] = e;
					}
				}

				for (Edge e = u.FirstInEdge; e != null; e = e.NextInEdge)
				{
					int index = e.Index;
					if (flow[index] < cap_shift)
						continue;
					int w = e.Source.Index;
					int d = uDist - pi[w] - rCost[index];
					if (d < dist[w])
					{
						if (dist[w] != int.MaxValue)
							hBin.decreaseKey(vArray[w], d);
						else
							hBin.insert(d, vArray[w]);
						dist[w] = d;
						pre_Arc[w] = e;
					}
				}
			}

			// Each settled node v gets pi[v] += dist[v] - tDist, and t's own potential stays
			// unchanged. Example: dist[v] = 3 and tDist = 5 lower pi[v] by 2.
			if (t != null)
			{
				int tDist = dist[t.Index];
				for (int i = iToIndex - 1; i >= 0; i--)
				{
					int v = toI[i];
					pi[v] += dist[v] - tDist;
				}
			}
			return t;
		}

		// Bellman-Ford on the residual graph starting at node s;
		// returns false if a negative cost cycle is reachable
		private bool noNegativeCycle(int s, int[] reached)
		{
			for (int i = 0; i < n; i++)
			{
				dist[i] = int.MaxValue;
			}
			dist[s] = 0;
			reached[s] = 1;

			// There are n rounds of relaxation over residual arcs: forward arcs while flow is
			// below cap, and backward arcs while flow is above minCap.
			for (int round = 0; round <= g.NodeCount - 1; round++)
			{
				for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge e = ec.Edge;
					int index = e.Index;
					int source = e.Source.Index;
					int target = e.Target.Index;
					if (flow[index] < cap[index] && dist[source] != int.MaxValue)
					{
						int d = dist[source] + cost[index];
						if (dist[target] > d)
						{
							dist[target] = d;
							reached[target] = 1;
						}
					}
					if (flow[index] > minCap[index] && dist[target] != int.MaxValue)
					{
						int d = dist[target] - cost[index];
						if (dist[source] > d)
						{
							dist[source] = d;
							reached[source] = 1;
						}
					}
				}
			}

			// After n rounds the distances are final unless a negative cycle is reachable, so any
			// arc that can still be relaxed proves such a cycle.
			for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge e = ec.Edge;
				int index = e.Index;
				int source = e.Source.Index;
				int target = e.Target.Index;
				if (dist[source] != int.MaxValue && flow[index] < cap[index]
					&& dist[target] > dist[source] + cost[index])
					return false;
				if (dist[target] != int.MaxValue && flow[index] > minCap[index]
					&& dist[source] > dist[target] - cost[index])
					return false;
			}
			return true;
		}

		#region internal sub-classes
		// an entry of the binary heap
		internal sealed class Duo
		{
			/// <summary>
			/// priority is the heap key, obj and val the node and its index, and position the slot
			/// in HBin's array where remove and decreaseKey start.
			/// </summary>
			internal int priority;
			internal Node obj;
			internal int val;
			internal int position;

			internal Duo(Node A, int B)
			{
				obj = A;
				val = B;
			}
		}

		// a binary min heap of Duo entries
		internal sealed class HBin
		{
			/// <summary>
			/// Slots 1..size hold entries with the parent of slot i at i/2; slot 0 is a sentinel
			/// and slot size+1 is written by siftDown, hence capacity + 2.
			/// </summary>
			private Duo[] heap;
			private int size;

			internal HBin(int capacity)
			{
				heap = new Duo[capacity + 2];
				size = 0;
			}

			public void insert(int priority, Duo entry)
			{
				size++;
				entry.priority = priority;
				entry.position = size;
				siftUp(size, entry);
			}

			public void clear()
			{
				for (int i = 1; i <= size; i++)
				{
					heap[i] = null;
				}
				size = 0;
			}

			public void siftUp(int position, Duo entry)
			{
				// Placing entry in slot 0 stops the loop at the root, since parent then becomes 0
				// and the comparison fails.
				heap[0] = entry;
				int parent = position / 2;
				Duo parentEntry = heap[parent];
				while (parentEntry.priority > entry.priority)
				{
					heap[position] = parentEntry;
					parentEntry.position = position;
					position = parent;
					parent >>= 1;
					parentEntry = heap[parent];
				}
				heap[position] = entry;
				entry.position = position;
			}

			public void siftDown(int position, Duo entry)
			{
				int child = position << 1;
				heap[size + 1] = heap[size];
				while (child <= size)
				{
					Duo childEntry = heap[child];
					if (child < size && heap[child + 1].priority < childEntry.priority)
					{
						child++;
						childEntry = heap[child];
					}
					if (entry.priority <= childEntry.priority)
						break;
					heap[position] = childEntry;
					childEntry.position = position;
					position = child;
					child <<= 1;
				}
				heap[position] = entry;
				entry.position = position;
			}

			/// <summary>
			/// The last entry fills the removed slot and moves up or down depending on whether its
			/// key is at most the removed one.
			/// </summary>
			public void remove(Duo entry)
			{
				Duo last = heap[size];
				heap[size] = null;
				size--;
				if (entry != last)
				{
					if (last.priority <= entry.priority)
						siftUp(entry.position, last);
					else
						siftDown(entry.position, last);
				}
			}

			/// <summary>
			/// Only moves the entry up, so the new priority must not exceed the old one.
			/// </summary>
			public void decreaseKey(Duo entry, int priority)
			{
				entry.priority = priority;
				siftUp(entry.position, entry);
			}

			public Duo min()
			{
				return heap[1];
			}

			public bool IsEmpty
			{
				get { return size == 0; }
			}

			public int count()
			{
				return size;
			}
		}

		private sealed class Stat
		{
			/// <summary>
			/// Elapsed time text, set to "0" by init and taken from the timer's text by stop.
			/// </summary>
			private string time;

			private Timer timer;

			internal int scaling;
			internal int augmentation;
			internal int extractMin;

			internal Stat()
			{
				timer = new Timer();
			}

			public void init()
			{
				scaling       = 0;
				augmentation  = 0;
				extractMin    = 0;
				time = "0";

				timer.Reset();
				timer.Start();
			}

			public void stop()
			{
				time = timer.ToString();
			}

			public override string ToString()
			{
				return "\nMinCostFlow-Statistics:\n"
					+"   Time: "+time+"\n"
					+"   Scalings: "+scaling+"\n"
					+"   Augmentations : "+augmentation+"\n"
					+"   ExtractMins: "+extractMin;
			}
		}
		#endregion
	}
}
