/*
 * Computes a maximum flow between two nodes of a graph with integer capacities, using a two-phase
 * push-relabel preflow method. The private setup overload copies capacities into arrays indexed by
 * edge id and replaces infinite capacities with a large finite value. It then saturates the
 * source's edges and labels nodes with L. The main loop takes active nodes from the buckets,
 * pushes excess to lower-labelled neighbours, relabels, and periodically recomputes all labels.
 * Once no node can reach the sink, P gives the remaining nodes source-side labels so their excess
 * flows back. Finally the flow is checked, written to the flow map, and the sink's excess is
 * returned.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> highestLabelPreflow implementation of IMaxFlow.
	/// </summary>
	class WSS
	{
		/// <summary>
		/// Counters for one run: Reset clears them at the start of each run, and Stop captures the
		/// timer text that ToString reports.
		/// </summary>
		internal class Statistics
		{
			private string time;
			private PNS timer;
			internal int Relabels;
			internal int Pushes;
			internal int Inspections;
			internal int GlobalRelabels;
			internal int Gaps;
			internal Statistics()
			{
				timer = new PNS();
			}
			/// <summary>
			/// Zeroes every counter and sets the time text to "0" until Stop is called.
			/// </summary>
			public virtual void  Reset()
			{
				Relabels = 0;
				Pushes = 0;
				Inspections = 0;
				GlobalRelabels = 0;
				Gaps = 0;
				time = "0";
				timer.P();
				timer.V();
			}
			public virtual void  Stop()
			{
				time = timer.ToString();
			}
			public override System.String ToString()
			{
				return "\nMaxFlow-Statistics:\n   Time: " + time + "\n   Pushes: " + Pushes + "\n   Inspections: " + Inspections + "\n   Relabels: " + Relabels + "\n   GlobalRelabels: " + GlobalRelabels + "\n   Gaps: " + Gaps;
			}
		}
		/// <summary>
		/// Marks an infinite capacity on input and output; the field infinity holds the finite
		/// value used for it during the run.
		/// </summary>
		private const int Infinity = System.Int32.MaxValue;
		
		// all nodes
		private KSE[] nodes;
		
		// all edges
		private ABE[] edges;
		
		// distance function d(nodeID)
		private int[] dist;
		
		// current excess e(u) of node u
		private int[] excess;
		
		// flow through the edges
		private int[] flow;
		
		// capacity of the edges
		private int[] capacity;
		
		// labelCounts for gaps
		private int[] labelCount;
		
		/// <summary>
		/// Also used as a label: in phase 1 a node labelled nodeCount is treated as cut off from
		/// the sink, and labels below it come from the search from the sink.
		/// </summary>
		private int nodeCount;
		private int edgeCount;
		private KSE source;
		private KSE sink;
		private Graph graph;
		
		// phase 1 sends flow towards the sink, phase 2 returns excess to the source
		private int phase;
		
		// label of nodes that can reach neither sink nor source
		private int unreachableLabel;
		
		// largest finite capacity, later the value used for infinite capacities
		private int infinity;
		
		// buckets with active nodes
		private DBS buckets;
		/// <summary>
		/// Cleared when a bucket structure is supplied, so setup keeps that one instead of creating
		/// a ZSS.
		/// </summary>
		private bool createBuckets;
		
		// nodes that are cut off from the sink
		private VSE buffer;
		
		// queue for breadth first searches
		private VSE queue;
		
		// communication class for various statistics values
		private WSS.Statistics statistics;
		
		// flag for edges with infinite capacity
		private bool hasInfiniteCapacity;

		// number of inspections between global relabelings
		private int globalRelabelFrequency;
		/// <summary>
		/// Inspections per edge between global relabelings; the default is 5.
		/// </summary>
		private int globalRelabelFactor;
		
		// number of inspections at which the next global relabeling happens
		private int nextGlobalRelabel;
		
		
		public WSS()
		{
			globalRelabelFactor = 5;
			statistics = new WSS.Statistics();
			createBuckets = true;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.String T()
		{
			return statistics.ToString();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int R()
		{
			return globalRelabelFactor;
		}
		
		/// <summary>
		/// Takes effect at the next run, because setup derives globalRelabelFrequency from it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  S(int factor)
		{
			this.globalRelabelFactor = factor;
		}
		
		/// <summary>
		/// Must be called before the run to have effect; the supplied buckets are then reused by
		/// every later run.
		/// </summary>
		internal virtual void  S(DBS buckets)
		{
			createBuckets = false;
			this.buckets = buckets;
		}
		
		/// <summary>
		/// Returns the flow value reaching sink, or Int32.MaxValue when it reaches the scaled
		/// infinity; per-edge flows go to flows.
		/// </summary>
		public virtual int S(Graph graph, KSE source, KSE sink, OBE capacities, XBE flows)
		{
			statistics.Reset();
			
			// Casting to object forces a reference comparison even if the node type overloads ==.
			if ((System.Object) sink == (System.Object) source)
			{
				throw new InvalidGraphStructureException("source == sink");
			}
			
			// Returns 0 without setup when source.VE or sink.FE is zero; flows is left untouched
			// in that case.
			if (source.VE == 0 || sink.FE == 0)
			{
				statistics.Stop();
				return 0;
			}
			
			this.S(graph, source, sink, capacities);
			
			while (true)
			{
				// A null result means no active node is left, which ends phase 1 or the whole run.
				KSE node = buckets.T();
				if (node == null)
				{
					if (phase == 2)
					{
						break;
					}
					// no more active nodes towards the sink, switch to phase 2
					for (int i = 0; i < nodeCount; i++)
					{
						dist[i] = nodeCount;
					}
					// After L, nodes still at nodeCount cannot reach the sink; they are buffered
					// with unreachableLabel so that P can give them labels above nodeCount.
					this.L();
					for (int i = 0; i < nodeCount; i++)
					{
						if (dist[i] == nodeCount)
						{
							buffer.M(nodes[i]);
							dist[i] = unreachableLabel;
						}
					}
					phase = 2;
					this.P();
					continue;
				}
				
				int id = node.U;
				// The sink is inserted like any node that receives excess, but it never pushes.
				if ((System.Object) node == (System.Object) this.sink)
				{
					continue;
				}
				// In phase 1, cut-off nodes keep their excess until phase 2.
				if (dist[id] == nodeCount && phase == 1)
				{
					continue;
				}
				
				int nodeExcess = excess[id];
				int label = dist[id];
				int minLabel = int.MaxValue;
				
				// Nodes labelled nodeCount or higher push only along incoming edges, which returns
				// their excess towards the source.
				if (dist[id] < nodeCount)
				{
					// push along outgoing edges with residual capacity
					YBE outEdges = node.JE();
					while (outEdges.O)
					{
						statistics.Inspections++;
						ABE edge = outEdges.PE;
						int edgeId = edge.U;
						int residual = capacity[edgeId] - flow[edgeId];
						if (residual != 0)
						{
							KSE target = edge.G;
							int targetId = target.U;
							int targetLabel = dist[targetId];
							// Any lower label is admissible, not only label minus one; minLabel
							// collects the lowest label among neighbours that cannot accept flow.
							if (targetLabel >= label)
							{
								if (targetLabel < minLabel)
								{
									minLabel = targetLabel;
								}
							}
							else
							{
								statistics.Pushes++;
								// A node is inserted only when it goes from zero to positive
								// excess, so an already active node is not inserted twice.
								if (excess[targetId] == 0)
								{
									buckets.V(target, targetLabel);
								}
								// Example: with excess 7 and residual 4, 4 is pushed and the scan
								// goes on with 3; with excess 3 and residual 4, all 3 are pushed
								// and the scan stops.
								if (nodeExcess > residual)
								{
									excess[targetId] += residual;
									flow[edgeId] += residual;
									nodeExcess -= residual;
								}
								else
								{
									excess[targetId] += nodeExcess;
									flow[edgeId] += nodeExcess;
									nodeExcess = 0;
									break;
								}
							}
						}
						outEdges.G();
					}
				}
				
				if (nodeExcess > 0)
				{
					// push back along incoming edges carrying flow
					YBE inEdges = node.DE();
					while (inEdges.O)
					{
						statistics.Inspections++;
						ABE edge = inEdges.PE;
						int edgeId = edge.U;
						// Flow on an incoming edge is residual capacity back to its tail, which is
						// cancelled to push excess there.
						if (flow[edgeId] != 0)
						{
							KSE other = edge.O;
							int otherId = other.U;
							int otherLabel = dist[otherId];
							if (otherLabel >= label)
							{
								if (otherLabel < minLabel)
								{
									minLabel = otherLabel;
								}
							}
							else
							{
								statistics.Pushes++;
								if (excess[otherId] == 0)
								{
									buckets.V(other, otherLabel);
								}
								if (nodeExcess > flow[edgeId])
								{
									excess[otherId] += flow[edgeId];
									nodeExcess -= flow[edgeId];
									flow[edgeId] = 0;
								}
								else
								{
									flow[edgeId] -= nodeExcess;
									excess[otherId] += nodeExcess;
									nodeExcess = 0;
									break;
								}
							}
						}
						inEdges.G();
					}
				}
				
				// The remaining excess is stored before deciding whether the node needs a global
				// relabel or a new label.
				excess[id] = nodeExcess;
				if (nodeExcess <= 0)
				{
					continue;
				}
				
				// periodic global relabeling
				if (statistics.Inspections > nextGlobalRelabel)
				{
					nextGlobalRelabel += globalRelabelFrequency;
					statistics.GlobalRelabels++;
					buckets.K();
					// The node with excess is not reinserted here; L or P reinserts every labelled
					// node that still has excess.
					if (phase == 1)
					{
						for (int i = 0; i < nodeCount; i++)
						{
							dist[i] = nodeCount;
						}
						this.L();
						// When buckets.R() reports true, the same switch to phase 2 as on an empty
						// bucket structure is done.
						if (buckets.R())
						{
							for (int i = 0; i < nodeCount; i++)
							{
								if (dist[i] == nodeCount)
								{
									buffer.M(nodes[i]);
									dist[i] = unreachableLabel;
								}
							}
							phase = 2;
							this.P();
						}
					}
					else
					{
						// In phase 2, buffered nodes are reset to unreachableLabel, because P only
						// labels nodes that carry that value.
						REE cursor = buffer.OS();
						while (cursor.O)
						{
							dist[cursor.RE.U] = unreachableLabel;
							cursor.G();
						}
						this.P();
					}
					continue;
				}
				
				// relabel
				statistics.Relabels++;
				// Phase 2 keeps no label counts and has no gap handling.
				if (phase != 1)
				{
					dist[id] = ++minLabel;
					buckets.F(node, minLabel);
					continue;
				}
				
				// The decrement always runs, since it is the left operand; a successful relabel
				// then counts the node under its new label.
				if (--labelCount[label] != 0 && minLabel < nodeCount - 1)
				{
					dist[id] = ++minLabel;
					labelCount[minLabel]++;
					buckets.F(node, minLabel);
					continue;
				}
				
				// gap or no admissible neighbour: node is cut off from the sink
				dist[id] = nodeCount;
				// If no neighbour had a label below nodeCount, the node alone is cut off and no
				// search is needed.
				if (minLabel >= nodeCount)
				{
					continue;
				}
				// Nodes reachable from this node over residual edges cannot reach the sink either,
				// so they are set to nodeCount and removed from their label counts.
				queue.M(node);
				while (!queue.G)
				{
					KSE current = queue.XS();
					// Counts every node taken from the queue, including the starting node.
					statistics.Gaps++;
					YBE outEdges = current.JE();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						int edgeId = edge.U;
						KSE target = edge.G;
						int targetId = target.U;
						if (flow[edgeId] < capacity[edgeId] && dist[targetId] < nodeCount)
						{
							queue.M(target);
							labelCount[dist[targetId]]--;
							dist[targetId] = nodeCount;
						}
						outEdges.G();
					}
					YBE inEdges = current.DE();
					while (inEdges.O)
					{
						ABE edge = inEdges.PE;
						int edgeId = edge.U;
						KSE other = edge.O;
						int otherId = other.U;
						if (flow[edgeId] > 0 && dist[otherId] < nodeCount)
						{
							queue.M(other);
							labelCount[dist[otherId]]--;
							dist[otherId] = nodeCount;
						}
						inEdges.G();
					}
				}
			}
			
			// A failed check is only reported on the error stream; the flows are still written and
			// returned.
			if (!this.S())
			{
				Console.Error.WriteLine("checkMaxFlow failed !");
			}
			
			for (int i = 0; i < edgeCount; i++)
			{
				// Flow equal to the scaled infinity is reported back as Int32.MaxValue.
				if (hasInfiniteCapacity && flow[i] == infinity)
				{
					flows.G(edges[i], Infinity);
				}
				else
				{
					flows.G(edges[i], flow[i]);
				}
			}
			
			statistics.Stop();
			int sinkId = this.sink.U;
			if (hasInfiniteCapacity && excess[sinkId] >= infinity)
			{
				return Infinity;
			}
			return excess[sinkId];
		}
		
		/// <summary>
		/// Prepares all arrays for one run, saturates the source's edges, and sets the first
		/// labels.
		/// </summary>
		private void  S(Graph graph, KSE source, KSE sink, OBE capacities)
		{
			this.graph = graph;
			this.source = source;
			this.sink = sink;
			
			nodeCount = this.graph.BS;
			edgeCount = this.graph.SS;
			// Lies above every label P can assign, since its labels start at nodeCount plus one.
			unreachableLabel = 2 * nodeCount - 1;
			phase = 1;
			
			nodes = this.graph.VS();
			
			edges = new ABE[edgeCount];
			
			dist = new int[nodeCount];
			excess = new int[nodeCount];
			flow = new int[edgeCount];
			capacity = new int[edgeCount];
			
			if (createBuckets)
			{
				buckets = new ZSS(unreachableLabel);
			}
			
			queue = new VSE();
			buffer = new VSE();
			
			globalRelabelFrequency = globalRelabelFactor * edgeCount;
			nextGlobalRelabel = globalRelabelFrequency;
			
			infinity = 0;
			
			hasInfiniteCapacity = false;
			
			YBE edgeCursor = this.graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				int edgeId = edge.U;
				int value = capacities.J(edge);
				if (value < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}
				// Infinite capacities are left out of the maximum so that they cannot affect the
				// scaled value.
				if (value == Infinity)
				{
					hasInfiniteCapacity = true;
				}
				else if (value > infinity)
				{
					infinity = value;
				}
				edges[edgeId] = edge;
				capacity[edgeId] = value;
				edgeCursor.G();
			}
			
			// determine infinity scaling
			if (hasInfiniteCapacity)
			{
				// Example: with a largest finite capacity of 10 and 5 edges, infinity becomes 51,
				// more than the 50 that all finite capacities could carry together.
				infinity = infinity * edgeCount + 1;
				if (infinity < 0)
				{
					throw new System.Exception("MaxFlow Error:  Integer-Overflow by infinity scaling!");
				}
				for (int i = 0; i < edgeCount; i++)
				{
					if (capacity[i] == Infinity)
					{
						capacity[i] = infinity;
					}
				}
			}
			// source.VE is nonzero here because of the early return; this only warns and does not
			// stop.
			if (int.MaxValue / this.source.VE < infinity)
			{
				Console.Error.WriteLine("Warning: Integer-Overflow possible!");
			}
			
			// saturate all edges leaving the source
			YBE sourceEdges = this.source.JE();
			while (sourceEdges.O)
			{
				ABE edge = sourceEdges.PE;
				int edgeId = edge.U;
				int value = capacity[edgeId];
				// Each saturated edge makes the source's excess negative by the amount sent.
				if (value != 0)
				{
					flow[edgeId] = value;
					excess[edge.G.U] += value;
					excess[this.source.U] -= value;
				}
				sourceEdges.G();
			}
			
			// L assigns a label only to nodes carrying nodeCount or more, so all labels are reset
			// first.
			for (int i = 0; i < nodeCount; i++)
			{
				dist[i] = nodeCount;
			}
			this.L();
		}
		
		/// <summary>
		/// Breadth first search backwards from the sink: each node gets its residual distance to
		/// the sink and is counted in labelCount, and nodes with excess are inserted into the
		/// buckets.
		/// </summary>
		private void  L()
		{
			// reverse breadth first search in the residual graph starting from the sink
			queue.M(sink);
			dist[sink.U] = 0;
			// A new array on every call, so the counts from earlier searches are dropped.
			labelCount = new int[nodeCount];
			labelCount[0] = 1;
			while (!queue.G)
			{
				KSE node = queue.XS();
				int id = node.U;
				int label = dist[id] + 1;
				YBE outEdges = node.JE();
				while (outEdges.O)
				{
					ABE edge = outEdges.PE;
					int edgeId = edge.U;
					// Flow on an edge from node to target lets target send flow back to node, so
					// target is one step further from the sink.
					if (flow[edgeId] != 0)
					{
						KSE target = edge.G;
						int targetId = target.U;
						if (dist[targetId] >= nodeCount)
						{
							dist[targetId] = label;
							queue.M(target);
							labelCount[label]++;
							if (excess[targetId] > 0)
							{
								buckets.F(target, label);
							}
						}
					}
					outEdges.G();
				}
				YBE inEdges = node.DE();
				while (inEdges.O)
				{
					ABE edge = inEdges.PE;
					int edgeId = edge.U;
					if (capacity[edgeId] != flow[edgeId])
					{
						KSE other = edge.O;
						int otherId = other.U;
						if (dist[otherId] >= nodeCount)
						{
							dist[otherId] = label;
							queue.M(other);
							labelCount[label]++;
							if (excess[otherId] > 0)
							{
								buckets.F(other, label);
							}
						}
					}
					inEdges.G();
				}
			}
		}
		
		/// <summary>
		/// Gives nodes carrying unreachableLabel a label equal to nodeCount plus their breadth
		/// first distance from the source over edges carrying flow, so their excess can return
		/// along those edges.
		/// </summary>
		private void  P()
		{
			// breadth first search from the source over edges carrying flow
			queue.M(source);
			dist[source.U] = nodeCount;
			while (!queue.G)
			{
				KSE node = queue.XS();
				int id = node.U;
				int label = dist[id] + 1;
				YBE outEdges = node.JE();
				while (outEdges.O)
				{
					ABE edge = outEdges.PE;
					int edgeId = edge.U;
					if (flow[edgeId] != 0)
					{
						KSE target = edge.G;
						int targetId = target.U;
						// Nodes that still reach the sink keep their phase-1 labels and are not
						// visited.
						if (dist[targetId] == unreachableLabel)
						{
							dist[targetId] = label;
							if (excess[targetId] > 0)
							{
								buckets.F(target, label);
							}
							queue.M(target);
						}
					}
					outEdges.G();
				}
			}
		}
		
		/// <summary>
		/// Balances are rebuilt from the flow array alone, independently of the excess array kept
		/// during the run.
		/// </summary>
		private bool S()
		{
			// Checks if maxflow is given
			//
			// 1. Flow values must be within the capacities.
			// 2. Excess must be 0 in all nodes except source and sink.
			// 3. The sink must not be reachable from the source in the residual graph.
			
			int[] balance = new int[nodeCount];
			for (int i = 0; i < edgeCount; i++)
			{
				if (flow[i] < 0)
				{
					Console.Error.WriteLine("checkMaxFlow: found wrong flow value!");
					return false;
				}
				if (flow[i] > capacity[i])
				{
					Console.Error.WriteLine("checkMaxFlow: found wrong flow value!");
					return false;
				}
				int from = edges[i].O.U;
				int to = edges[i].G.U;
				balance[from] -= flow[i];
				balance[to] += flow[i];
			}
			
			for (int i = 0; i < nodeCount; i++)
			{
				if ((System.Object) nodes[i] == (System.Object) source)
					continue;
				
				if ((System.Object) nodes[i] == (System.Object) sink || balance[i] == 0)
					continue;
				
				Console.Error.WriteLine("checkMaxFlow: found wrong excess!");
				return false;
			}
			
			// Searches forward from the source over residual edges: unfilled edges forward and
			// edges carrying flow backward.
			bool[] reached = new bool[nodeCount];
			VSE q = new VSE();
			q.M(source);
			reached[source.U] = true;
			while (!q.G)
			{
				KSE u = q.XS();
				YBE outEdges = u.JE();
				while (outEdges.O)
				{
					ABE edge = outEdges.PE;
					int edgeId = edge.U;
					KSE v = edge.G;
					int vId = v.U;
					if (flow[edgeId] < capacity[edgeId] && !reached[vId])
					{
						reached[vId] = true;
						q.M(v);
					}
					outEdges.G();
				}
				YBE inEdges = u.DE();
				while (inEdges.O)
				{
					ABE edge = inEdges.PE;
					int edgeId = edge.U;
					KSE v = edge.O;
					int vId = v.U;
					if (flow[edgeId] > 0 && !reached[vId])
					{
						reached[vId] = true;
						q.M(v);
					}
					inEdges.G();
				}
			}
			
			if (reached[sink.U])
			{
				Console.Error.WriteLine("checkMaxFlow: t reachable from s!");
				return false;
			}
			
			return true;
		}
	}
}
