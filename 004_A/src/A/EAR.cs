using System;
using zaldaNia.jalsaTro.Algorithms;
using Array=System.Array;

namespace A
{
	
	/// <summary> Shortest path algorithms on graphs. Node arrays are indexed by node index,
	/// edge arrays by edge index.
	/// </summary>
	public class EAR
	{
		private EAR()
		{
		}

		/// <summary> Computes the number of edges on the shortest paths from <CODE>s</CODE> to all
		/// nodes by a breadth first search. Unreachable nodes get an infinite distance.
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="s">the start node.</param>
		/// <param name="directed">whether edges are only followed in their direction.</param>
		/// <param name="dist">receives the distance of each node.</param>
		public static void  R(Graph graph, VAR s, bool directed, double[] dist)
		{
			R(graph, s, directed, dist, new OXR[graph.XA]);
		}
		
		/// <summary> Computes the number of edges on the shortest paths from <CODE>s</CODE> to all
		/// nodes by a breadth first search. <CODE>pred</CODE> receives for each node the edge by
		/// which it was reached, or <CODE>null</CODE> for <CODE>s</CODE> and unreachable nodes.
		/// </summary>
		public static void  R(Graph graph, VAR s, bool directed, double[] dist, OXR[] pred)
		{
			int m = graph.XA;
			// Capacity m + 1 suffices because a node is added only when its pred entry is first
			// set.
			ZLA k = new ZLA(m + 1);
			for (int i = 0; i < m; ++i)
			{
				pred[i] = null;
				dist[i] = System.Double.PositiveInfinity;
			}
			dist[s.Z] = 0;
			// pred doubles as the visited flag; giving s an entry keeps it from being found again,
			// and the entry is cleared after the search.
			pred[s.Z] = graph.VA;
			k.L(s);
			while (!k.L())
			{
				VAR node1 = (VAR)k.W();
				// In breadth-first order the first time a node is found is along a shortest path,
				// so later edges to it are ignored.
				double da = dist[node1.Z] + 1;
				for (OXR edge = node1.OR; edge != null; edge = edge.AR)
				{
					VAR node2 = edge.P;
					int id2 = node2.Z;
					if (pred[id2] == null)
					{
						pred[id2] = edge;
						dist[id2] = da;
						k.L((object) node2);
					}
				}
				if (!directed)
				{
					for (OXR edge = node1.KR; edge != null; edge = edge.LR)
					{
						VAR node2 = edge.Q;
						int id2 = node2.Z;
						if (pred[id2] == null)
						{
							pred[id2] = edge;
							dist[id2] = da;
							k.L((object) node2);
						}
					}
				}
			}
			pred[s.Z] = null;
		}
		
		/// <summary> Breadth first shortest paths from <CODE>s</CODE>, with the results stored in node maps.
		/// </summary>
		public static void  R(Graph graph, VAR s, bool directed, KRR dist, KRR pred)
		{
			double[] tmp1 = CreateNodeDistances(graph);
			OXR[] tmp2 = CreateNodePreds(graph);
			R(graph, s, directed, tmp1, tmp2);
			StoreNodeValues(graph, tmp1, dist);
			StoreNodeValues(graph, tmp2, pred);
		}
		
		/// <summary> Computes the shortest distances from <CODE>s</CODE> in a directed acyclic graph.
		/// </summary>
		/// <returns> <CODE>false</CODE> if the graph is not acyclic, <CODE>true</CODE> otherwise.
		/// </returns>
		public static bool  L(Graph graph, VAR s, double[] cost, double[] dist)
		{
			return L(graph, s, cost, dist, new OXR[graph.XA]);
		}
		
		/// <summary> Computes the shortest distances from <CODE>s</CODE> in a directed acyclic graph
		/// by relaxing the edges in topological order. <CODE>pred</CODE> receives for each node the
		/// last edge on its shortest path.
		/// </summary>
		/// <returns> <CODE>false</CODE> if the graph is not acyclic, <CODE>true</CODE> otherwise.
		/// </returns>
		public static bool  L(Graph graph, VAR s, double[] cost, double[] dist, OXR[] pred)
		{
			int n = graph.XA;
			int[] nodeIndex = new int[n];
			// nodeIndex receives each node's position in topological order.
			if (!KAR.R(graph, nodeIndex))
			{
				return false;
			}
			VAR[] nodesWithIndex = new VAR[n];
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR help = nodes.IR;
				nodesWithIndex[nodeIndex[help.Z]] = help;
				nodes.P();
			}
			
			for (int i = 0; i < n; ++i)
			{
				dist[i] = System.Double.PositiveInfinity;
				pred[i] = null;
			}
			dist[s.Z] = 0;
			// pred doubles as the reached flag, so s needs an entry to be expanded; the entry is
			// cleared after the loop.
			pred[s.Z] = (graph.AA == 0)?null:graph.VA;
			for (int index = 0; index < n; ++index)
			{
				VAR node1 = nodesWithIndex[index];
				int id1 = node1.Z;
				// Nodes without a pred entry were not reached from s and keep an infinite
				// distance; topological order guarantees every edge into a node was relaxed before
				// that node is expanded.
				if (pred[id1] == null)
					continue;
				double d1 = dist[id1];
				for (OXR edge = node1.OR; edge != null; edge = edge.AR)
				{
					VAR node2 = edge.P;
					int id2 = node2.Z;
					// Only a strictly shorter distance replaces an existing entry, so among equal
					// paths the first relaxed edge is kept.
					if (pred[id2] != null && d1 + cost[edge.Z] >= dist[id2])
						continue;
					pred[id2] = edge;
					dist[id2] = d1 + cost[edge.Z];
				}
			}
			pred[s.Z] = null;
			return true;
		}

		/// <summary> Shortest distances from <CODE>s</CODE> in a directed acyclic graph, with the costs
		/// taken from a data provider and the results stored in node maps.
		/// </summary>
		/// <returns> <CODE>false</CODE> if the graph is not acyclic, <CODE>true</CODE> otherwise.
		/// </returns>
		public static bool  L(Graph graph, VAR s, BXR cost, KRR dist, KRR pred)
		{
			double[] tmp1 = GetEdgeCosts(graph, cost);
			double[] tmp2 = CreateNodeDistances(graph);
			OXR[] tmp3 = CreateNodePreds(graph);
			bool tmp = L(graph, s, tmp1, tmp2, tmp3);
			StoreNodeValues(graph, tmp2, dist);
			StoreNodeValues(graph, tmp3, pred);
			return tmp;
		}

		/// <summary> Computes the shortest distances from <CODE>s</CODE> for nonnegative edge costs
		/// using a priority queue.
		/// </summary>
		public static void  S(Graph graph, VAR s, bool directed, double[] cost, double[] dist)
		{
			S(graph, s, directed, cost, dist, new OXR[graph.XA]);
		}
		
		/// <summary> Computes the shortest distances from <CODE>s</CODE> for nonnegative edge costs
		/// using a priority queue. <CODE>pred</CODE> receives for each node the last edge on its
		/// shortest path.
		/// </summary>
		public static void  S(Graph graph, VAR s, bool directed, double[] cost, double[] dist, OXR[] pred)
		{
			KFL fiboQueue = new CFL(graph);
			int n = graph.XA;
			for (int i = 0; i < n; ++i)
			{
				pred[i] = null;
				dist[i] = System.Double.PositiveInfinity;
			}
			dist[s.Z] = 0;
			fiboQueue.M(s, 0);
			while (!fiboQueue.U)
			{
				VAR node1 = fiboQueue.I();
				int id1 = node1.Z;
				double wa = dist[id1];
				for (OXR edge = node1.OR; edge != null; edge = edge.AR)
				{
					VAR node2 = edge.P;
					int id2 = node2.Z;
					double di = wa + cost[edge.Z];
					// The s test is needed because s has no pred entry but must not be inserted
					// into the queue again.
					if (pred[id2] == null && node2 != s)
					{
						dist[id2] = di;
						fiboQueue.M(node2, di);
						pred[id2] = edge;
					}
					else if (di < dist[id2])
					{
						dist[id2] = di;
						fiboQueue.J(node2, di);
						pred[id2] = edge;
					}
				}
				if (!directed)
				{
					for (OXR edge = node1.KR; edge != null; edge = edge.LR)
					{
						VAR node2 = edge.Q;
						int id2 = node2.Z;
						double di = wa + cost[edge.Z];
						if (pred[id2] == null && node2 != s)
						{
							dist[id2] = di;
							fiboQueue.M(node2, di);
							pred[id2] = edge;
						}
						else if (di < dist[id2])
						{
							dist[id2] = di;
							fiboQueue.J(node2, di);
							pred[id2] = edge;
						}
					}
				}
			}
		}

		/// <summary> Shortest distances from <CODE>s</CODE> for nonnegative edge costs, with the costs
		/// taken from a data provider and the results stored in node maps.
		/// </summary>
		public static void  S(Graph graph, VAR s, bool directed, BXR cost, KRR dist, KRR pred)
		{
			double[] tmp1 = GetEdgeCosts(graph, cost);
			double[] tmp2 = CreateNodeDistances(graph);
			OXR[] tmp3 = CreateNodePreds(graph);
			S(graph, s, directed, tmp1, tmp2, tmp3);
			StoreNodeValues(graph, tmp2, dist);
			StoreNodeValues(graph, tmp3, pred);
		}

		/// <summary> Computes a shortest path between <CODE>s</CODE> and <CODE>t</CODE> by a
		/// bidirectional search. <CODE>pred</CODE> receives for each node on the path the edge
		/// that leads to it.
		/// </summary>
		/// <returns> the length of the shortest path, or infinity if there is none.
		/// </returns>
		public static double  U(Graph graph, VAR s, VAR t, bool directed, double[] cost, OXR[] pred)
		{
			return BidirectionalSearch(graph, s, t, directed, cost, pred);
		}
		
		/// <summary> Computes a shortest path between <CODE>s</CODE> and <CODE>t</CODE> by a
		/// bidirectional search.
		/// </summary>
		/// <returns> the edges of the path, or an empty list if there is none.
		/// </returns>
		public static YXR U(Graph graph, VAR s, VAR t, bool directed, double[] cost)
		{
			OXR[] pred = new OXR[graph.XA];
			if (U(graph, s, t, directed, cost, pred) == System.Double.PositiveInfinity)
				return new YXR();
			else
				return F(s, t, pred);
		}
		
		/// <summary> Computes a shortest path between <CODE>s</CODE> and <CODE>t</CODE> by a
		/// bidirectional search, with the costs taken from a data provider.
		/// </summary>
		public static YXR U(Graph graph, VAR s, VAR t, bool directed, BXR cost)
		{
			double[] tmp1 = GetEdgeCosts(graph, cost);
			return U(graph, s, t, directed, tmp1);
		}
		
		/// <summary> Computes a shortest path between <CODE>s</CODE> and <CODE>t</CODE> by a
		/// bidirectional search, with the costs taken from a data provider and the path edges
		/// stored in a node map.
		/// </summary>
		/// <returns> the length of the shortest path, or infinity if there is none.
		/// </returns>
		public static double U(Graph graph, VAR s, VAR t, bool directed, BXR cost, KRR pred)
		{
			double[] dist = GetEdgeCosts(graph, cost);
			OXR[] p0 = CreateNodePreds(graph);
			double length = BidirectionalSearch(graph, s, t, directed, dist, p0);
			StoreNodeValues(graph, p0, pred);
			return length;
		}
		
		private static double BidirectionalSearch(Graph graph, VAR s, VAR t, bool directed, double[] cost, OXR[] pred)
		{
			VAR[] sides = new VAR[2];
			sides[0] = s;
			sides[1] = t;
			double[][] dists = (double[][]) (System.Array) DOL.R(typeof(double), 2, graph.XA);
			OXR[][] preds = (OXR[][]) (System.Array) DOL.R(typeof(OXR), 2, graph.XA);
			KFL[] queues = new KFL[2];
			queues[0] = new CFL(graph);
			queues[1] = new CFL(graph);
			queues[0].M(sides[0], 0.0d);
			queues[1].M(sides[1], 0.0d);
			// When s and t are the same node, 0 is already a valid best length and no candidate
			// has to be found first.
			bool noPathYet = s != t;
			double best = 0.0d;
			while (!queues[0].U || !queues[1].U)
			{
				for (int side = 0; side < 2; ++side)
				{
					if (queues[side].U)
						continue;
					VAR node = queues[side].I();
					int id = node.Z;
					// Stop only when this node has been labelled from both sides, is no longer
					// pending on the other side, and its combined distance equals the best
					// candidate seen so far.
					if ((node == sides[1 - side] || preds[1 - side][id] != null)
						&& !queues[1 - side].W(node)
						&& dists[0][id] + dists[1][id] == best)
					{
						VAR v = node;
						int vid = v.Z;
						while (v != s)
						{
							// Copies side 0's edges from the meeting node back to s into pred.
							pred[vid] = preds[0][vid];
							v = pred[vid].H(v);
							vid = v.Z;
						}
						v = node;
						vid = v.Z;
						OXR back;
						// Walks side 1's edges from the meeting node towards t, storing each edge
						// at the node it leads to, so pred reads as one chain from s to t.
						while ((back = preds[1][vid]) != null)
						{
							v = back.H(v);
							vid = v.Z;
							pred[vid] = back;
						}
						return best;
					}
					
					bool incoming = false;
					OXR edge;
					// In a directed search, side 1 starts from t and so walks the second edge list
					// while side 0 walks the first.
					if (directed)
					{
						if (side != 0)
						{
							edge = node.KR;
							incoming = true;
						}
						else
						{
							edge = node.OR;
						}
					}
					else
					{
						// Undirected: start with the first list, or with the second if the first
						// is empty; the switch below moves to the second list once the first runs
						// out.
						edge = node.OR;
						if (edge == null)
						{
							edge = node.KR;
							incoming = true;
						}
					}
					while (edge != null)
					{
						VAR other = edge.H(node);
						int otherId = other.Z;
						double d = dists[side][id] + cost[edge.Z];
						bool changed = false;
						if (preds[side][otherId] == null && other != sides[side])
						{
							dists[side][otherId] = d;
							queues[side].M(other, d);
							changed = true;
						}
						else if (d < dists[side][otherId])
						{
							queues[side].J(other, d);
							dists[side][otherId] = d;
							changed = true;
						}
						if (changed)
						{
							preds[side][otherId] = edge;
							// A node labelled from both sides yields a candidate length; best only
							// ever decreases after the first one.
							if (other == sides[1 - side] || preds[1 - side][otherId] != null)
							{
								double total = dists[0][otherId] + dists[1][otherId];
								if (noPathYet || total < best)
								{
									noPathYet = false;
									best = total;
								}
							}
						}
						edge = incoming ? edge.LR : edge.AR;
						if (edge == null && !directed && !incoming)
						{
							edge = node.KR;
							incoming = true;
						}
					}
				}
			}
			// Reached only when both queues are empty without a meeting.
			pred[t.Z] = null;
			return System.Double.PositiveInfinity;
		}
		
		/// <summary> Computes the shortest distances from <CODE>s</CODE> for arbitrary edge costs by a
		/// queue based label correcting search.
		/// </summary>
		/// <returns> <CODE>true</CODE> if no negative cycle is reachable from <CODE>s</CODE>, <CODE>false</CODE> otherwise.
		/// </returns>
		public static bool  M(Graph graph, VAR s, bool directed, double[] cost, double[] dist)
		{
			return M(graph, s, directed, cost, dist, new OXR[graph.XA]);
		}

		/// <summary> Computes the shortest distances from <CODE>s</CODE> for arbitrary edge costs by a
		/// queue based label correcting search. <CODE>pred</CODE> receives for each node the last
		/// edge on its shortest path.
		/// </summary>
		/// <returns> <CODE>true</CODE> if no negative cycle is reachable from <CODE>s</CODE>, <CODE>false</CODE> otherwise.
		/// </returns>
		public static bool  M(Graph graph, VAR s, bool directed, double[] cost, double[] dist, OXR[] pred)
		{
			int n = graph.XA;
			int phase = 0;
			ZLA queue = new ZLA(n + 1);
			bool[] inQueue = new bool[n];
			for (int i = 0; i < n; ++i)
			{
				pred[i] = null;
				dist[i] = System.Double.PositiveInfinity;
			}
			dist[s.Z] = 0;
			queue.L(s);
			inQueue[s.Z] = true;
			queue.L((object) null);
			
			// Each null marker closes one phase; if the queue is still not empty after n phases,
			// labels keep improving and the method goes on to report a negative cycle.
			while (phase < n)
			{
				VAR node1 = (VAR) queue.W();
				if (node1 == null)
				{
					// a phase ends at the marker
					phase++;
					// An empty queue right after a marker means no label changed in the last
					// phase, so all distances are final.
					if (queue.L())
						return true;
					queue.L((object) null);
					continue;
				}
				int id1 = node1.Z;
				inQueue[id1] = false;
				double wa = dist[id1];
				for (OXR edge = node1.OR; edge != null; edge = edge.AR)
				{
					VAR node2 = edge.P;
					int id2 = node2.Z;
					double dd = wa + cost[edge.Z];
					// pred doubles as the reached flag; s is excluded from the first clause so it
					// is never taken as unreached, and it only gets a pred entry if its distance
					// drops below 0.
					if ((pred[id2] == null && node2 != s) || dd < dist[id2])
					{
						dist[id2] = dd;
						pred[id2] = edge;
						if (!inQueue[id2])
						{
							queue.L(node2);
							inQueue[id2] = true;
						}
					}
				}
				if (directed)
					continue;
				for (OXR edge = node1.KR; edge != null; edge = edge.LR)
				{
					VAR node2 = edge.Q;
					int id2 = node2.Z;
					double dd = wa + cost[edge.Z];
					if ((pred[id2] == null && node2 != s) || dd < dist[id2])
					{
						dist[id2] = dd;
						pred[id2] = edge;
						if (!inQueue[id2])
						{
							queue.L(node2);
							inQueue[id2] = true;
						}
					}
				}
			}
			
			// A pred entry on s means some path back to s had negative total cost.
			if (pred[s.Z] != null)
			{
				return false;
			}
			bool[] marked = new bool[graph.XA];
			bool[] nonTreeEdges = new bool[graph.AA];
			PXR edges = graph.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				if (edge != pred[edge.P.Z])
					nonTreeEdges[edge.Z] = true;
				edges.P();
			}
			if (!directed)
			{
				edges = graph.GA();
				while (edges.Q)
				{
					OXR edge = edges.UR;
					if (edge != pred[edge.Q.Z])
						nonTreeEdges[edge.Z] = true;
					edges.P();
				}
			}
			URR.T(graph, s, directed, nonTreeEdges, marked);
			bool[] visited = new bool[graph.XA];
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				int id = node.Z;
				// Nodes still marked as queued were still improving when the phases ran out; from
				// each, MarkReachable overwrites the pred entry of every reached marked node.
				if (inQueue[id] && !visited[id])
				{
					MarkReachable(graph, node, directed, marked, visited, pred);
				}
				nodes.P();
			}
			return false;
		}

		/// <summary> Label correcting shortest paths from <CODE>s</CODE>, with the costs taken from a
		/// data provider and the results stored in node maps.
		/// </summary>
		public static bool  M(Graph graph, VAR s, bool directed, BXR cost, KRR dist, KRR pred)
		{
			double[] tmp1 = GetEdgeCosts(graph, cost);
			double[] tmp2 = CreateNodeDistances(graph);
			OXR[] tmp3 = CreateNodePreds(graph);
			bool tmp = M(graph, s, directed, tmp1, tmp2, tmp3);
			StoreNodeValues(graph, tmp2, dist);
			StoreNodeValues(graph, tmp3, pred);
			return tmp;
		}

		/// <summary>
		/// Depth-first and recursive, so the recursion depth grows with the length of the walked
		/// path.
		/// </summary>
		private static void MarkReachable(Graph graph, VAR node, bool directed, bool[] marked, bool[] visited, OXR[] pred)
		{
			visited[node.Z] = true;
			for (OXR edge = node.OR; edge != null; edge = edge.AR)
			{
				VAR other = edge.P;
				int id = other.Z;
				if (visited[id])
					continue;
				if (marked[id])
					pred[id] = edge;
				MarkReachable(graph, other, directed, marked, visited, pred);
			}
			if (directed)
				return;
			for (OXR edge = node.KR; edge != null; edge = edge.LR)
			{
				VAR other = edge.Q;
				int id = other.Z;
				if (visited[id])
					continue;
				if (marked[id])
					pred[id] = edge;
				MarkReachable(graph, other, directed, marked, visited, pred);
			}
		}
		
		/// <summary> Computes the shortest distances from <CODE>s</CODE>, choosing the acyclic, the
		/// priority queue or the label correcting algorithm depending on the graph and the costs.
		/// </summary>
		/// <returns> <CODE>true</CODE> if no negative cycle is reachable from <CODE>s</CODE>, <CODE>false</CODE> otherwise.
		/// </returns>
		public static bool  I(Graph graph, VAR s, bool directed, double[] cost, double[] dist)
		{
			return I(graph, s, directed, cost, dist, new OXR[graph.XA]);
		}

		/// <summary> Computes the shortest distances from <CODE>s</CODE>, choosing the acyclic, the
		/// priority queue or the label correcting algorithm depending on the graph and the costs.
		/// <CODE>pred</CODE> receives for each node the last edge on its shortest path.
		/// </summary>
		/// <returns> <CODE>true</CODE> if no negative cycle is reachable from <CODE>s</CODE>, <CODE>false</CODE> otherwise.
		/// </returns>
		public static bool  I(Graph graph, VAR s, bool directed, double[] cost, double[] dist, OXR[] pred)
		{
			// L returns false before writing dist or pred when the graph has a cycle, so the
			// searches below start from clean arrays.
			if (directed && L(graph, s, cost, dist, pred))
			{
				return true;
			}
			bool nonNegative = true;
			PXR edges = graph.GA();
			while (edges.Q)
			{
				// A single negative cost forces the label-correcting search, since the
				// priority-queue search is documented for nonnegative costs only.
				if (cost[edges.UR.Z] < 0)
				{
					nonNegative = false;
					break;
				}
				edges.P();
			}
			if (nonNegative)
			{
				S(graph, s, directed, cost, dist, pred);
				return true;
			}
			return M(graph, s, directed, cost, dist, pred);
		}

		/// <summary> Shortest paths from <CODE>s</CODE> with an automatically chosen algorithm, with the
		/// costs taken from a data provider and the results stored in node maps.
		/// </summary>
		public static bool  I(Graph graph, VAR s, bool directed, BXR cost, KRR dist, KRR pred)
		{
			double[] tmp1 = GetEdgeCosts(graph, cost);
			double[] tmp2 = CreateNodeDistances(graph);
			OXR[] tmp3 = CreateNodePreds(graph);
			bool tmp = I(graph, s, directed, tmp1, tmp2, tmp3);
			StoreNodeValues(graph, tmp2, dist);
			StoreNodeValues(graph, tmp3, pred);
			return tmp;
		}
		
		/// <summary> Computes the shortest distances between all pairs of nodes. A temporary node
		/// connected to all nodes yields potentials that make all edge costs nonnegative, then a
		/// priority queue search is run from every node.
		/// </summary>
		/// <param name="dist">receives in <CODE>dist[u][v]</CODE> the distance from node <CODE>u</CODE> to node <CODE>v</CODE>.</param>
		/// <returns> <CODE>false</CODE> if the graph contains a negative cycle, <CODE>true</CODE> otherwise.
		/// </returns>
		public static bool  V(Graph graph, bool directed, double[] cost, double[][] dist)
		{
			int m = graph.AA;
			VAR src = graph.KR();
			YXR path = new YXR();
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR help = nodes.IR;
				if (help != src)
				{
					path.RR(graph.GR(src, help));
				}
				nodes.P();
			}
			double[] reducedCost = new double[graph.AA];
			double[] potential = new double[graph.XA];
			OXR[] pred = new OXR[graph.XA];
			// Only the first m entries are copied; entries beyond m keep the default 0.
			Array.Copy(cost, 0, reducedCost, 0, m);
			bool negativeCycle = !M(graph, src, directed, reducedCost, potential, pred);
			// The temporary edges and node are removed before the negative-cycle result is
			// checked, so the graph is restored on both outcomes.
			while (!path.P)
			{
				graph.DR(path.PA());
			}
			graph.FR(src);
			if (negativeCycle)
			{
				return false;
			}
			PXR edges = graph.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				int id = edge.Z;
				// Reduced cost is the potential at one end plus the cost minus the potential at
				// the other, e.g. -3 + 2 - (-1) = 0; these costs feed the priority-queue search,
				// which is documented for nonnegative costs.
				reducedCost[id] = potential[edge.Q.Z] + cost[id] - potential[edge.P.Z];
				edges.P();
			}
			nodes = graph.CA();
			while (nodes.Q)
			{
				// pred is only scratch here; each search overwrites it and only the distances are
				// kept.
				S(graph, nodes.IR, directed, reducedCost, dist[nodes.IR.Z], pred);
				nodes.P();
			}
			// The Min bounds stop the loop at whichever is shorter, the node count or the rows
			// supplied in dist.
			int min = System.Math.Min(graph.XA, dist.Length);
			for (int j = 0; j < min; ++j)
			{
				double dist_help = potential[j];
				int min2 = System.Math.Min(graph.XA, potential.Length);
				for (int k = 0; k < min2; ++k)
				{
					// This undoes the potentials: a reduced distance 4 with potential[j] = -2 and
					// potential[k] = -5 becomes 4 + (-5) - (-2) = 1.
					dist[j][k] += (potential[k] - dist_help);
				}
			}
			return true;
		}
		
		/// <summary> Marks all edges that lie on some shortest path (by number of edges) from
		/// <CODE>s</CODE> to <CODE>t</CODE>.
		/// </summary>
		public static void  J(Graph graph, VAR s, VAR t, bool directed, NXR pathMarker)
		{
			KRR intDists = UZL.R(new int[graph.XA]);
			KRR visiteds = UZL.R(new bool[graph.XA]);
			TAR[] layers = FN.R(graph, new TAR(s), directed, intDists);
			// t's layer index; the loop below walks the layers between t and s backwards, skipping
			// layer 0, which holds only s.
			int noPreds = intDists.F(t);
			OXR edge2 = t.KR;
			while (edge2 != null)
			{
				if (intDists.F(edge2.Q) + 1 == intDists.F(edge2.P))
				{
					pathMarker.Z(edge2, true);
					visiteds.Z(edge2.Q, true);
				}
				edge2 = edge2.LR;
			}
			OXR e1;
			if (!directed)
			{
				for (e1 = t.OR; e1 != null; e1 = e1.AR)
				{
					if (intDists.F(e1.P) + 1 == intDists.F(e1.Q))
					{
						pathMarker.Z(e1, true);
						visiteds.Z(e1.P, true);
					}
				}
			}
			for (int j = noPreds - 1; j > 0; j--)
			{
				IRR nodes = layers[j].EA();
				while (nodes.Q)
				{
					VAR node = nodes.IR;
					// Only nodes on an already marked edge are expanded, so only edges leading
					// towards t are marked.
					if (visiteds.K(node))
					{
						for (OXR e2 = node.KR; e2 != null; e2 = e2.LR)
						{
							if (intDists.F(e2.Q) + 1 == intDists.F(e2.P))
							{
								pathMarker.Z(e2, true);
								visiteds.Z(e2.Q, true);
							}
						}
						if (!directed)
						{
							for (OXR e11 = node.OR; e11 != null; e11 = e11.AR)
							{
								if (intDists.F(e11.P) + 1 == intDists.F(e11.Q))
								{
									pathMarker.Z(e11, true);
									visiteds.Z(e11.P, true);
								}
							}
						}
					}
					nodes.P();
				}
			}
		}
		
		public static FXR T(Graph graph, BXR cost, VAR s, VAR t, int k)
		{
			return new PAA().R(graph, cost, s, t, k);
		}
		
		public static ZY O(Graph graph, BXR cost, VAR s, VAR t, int k)
		{
			return new PAA().L(graph, cost, s, t, k);
		}
		
		/// <summary> Returns an edge cost array with cost 1 for every edge.
		/// </summary>
		public static double[] K(Graph graph)
		{
			double[] result = new double [graph.AA];
			for (int i = 0; i < graph.AA; ++i)
			{
				result[i] = 1;
			}
			return result;
		}
		
		/// <summary> Returns the nodes of the path from <CODE>s</CODE> to <CODE>t</CODE> given by the
		/// predecessor edges, or an empty list if <CODE>t</CODE> has no predecessor.
		/// </summary>
		public static TAR G(VAR s, VAR t, OXR[] pred)
		{
			return G(s, t, MDL.L(pred));
		}
		
		/// <summary> Returns the nodes of the path from <CODE>s</CODE> to <CODE>t</CODE> given by the
		/// predecessor edges, or an empty list if <CODE>t</CODE> has no predecessor.
		/// </summary>
		public static TAR G(VAR s, VAR t, BXR pred)
		{
			TAR retVal = new TAR();

			OXR edge = (OXR) (pred.O(t));
			if (edge != null)
			{
				retVal.RR(t);
				while (true)
				{
					// The walk stops at the first node without a pred entry; s itself is never
					// compared, so pred of s must be null.
					if (edge == null)
					{
						break;
					}
					t = edge.H(t);
					retVal.RR(t);
					edge = (OXR) (pred.O(t));
				}
			}
			return retVal;
		}
		
		/// <summary> Returns the edges of the path from <CODE>s</CODE> to <CODE>t</CODE> given by the
		/// predecessor edges.
		/// </summary>
		public static YXR F(VAR s, VAR t, OXR[] pred)
		{
			return F(s, t, MDL.L(pred));
		}
		
		/// <summary> Returns the edges of the path from <CODE>s</CODE> to <CODE>t</CODE> given by the
		/// predecessor edges.
		/// </summary>
		public static YXR F(VAR s, VAR t, BXR pred)
		{
			YXR retVal = new YXR();
			OXR edge = (OXR) (pred.O(t));
			
			while (true)
			{
				// Stops at the first node without a pred entry, which must be s for the list to be
				// the whole path.
				if (edge == null)
				{
					break;
				}
				retVal.RR(edge);
				t = edge.H(t);
				edge = (OXR) (pred.O(t));
			}
			return retVal;
		}
		private static double[] GetEdgeCosts(Graph graph, BXR provider)
		{
			double[] a = new double[graph.AA];
			PXR edges = graph.GA();
			while (true)
			{
				if (!edges.Q)
				{
					break;
				}
				OXR edge = edges.UR;
				a[edge.Z] = provider.G(edge);
				edges.P();
			}
			return a;
		}
		private static double[] GetNodeValues(Graph graph, BXR provider)
		{
			double[] a = new double[graph.XA];
			IRR nodes = graph.CA();
			while (true)
			{
				if (!nodes.Q)
				{
					break;
				}
				VAR node = nodes.IR;
				a[node.Z] = provider.G(node);
				nodes.P();
			}
			return a;
		}
		private static double[] CreateNodeDistances(Graph graph)
		{
			return new double[graph.XA];
		}
		private static OXR[] CreateNodePreds(Graph graph)
		{
			return new OXR[graph.XA];
		}
		private static void  StoreNodeValues(Graph graph, double[] values, KRR map)
		{
			IRR nodes = graph.CA();
			while (true)
			{
				if (!nodes.Q)
				{
					break;
				}
				VAR node = nodes.IR;
				map.Q(node, values[node.Z]);
				nodes.P();
			}
		}
		private static void  StoreNodeValues(Graph graph, OXR[] values, KRR map)
		{
			IRR nodes = graph.CA();
			while (true)
			{
				if (!nodes.Q)
				{
					break;
				}
				VAR node = nodes.IR;
				map.D(node, values[node.Z]);
				nodes.P();
			}
		}
		
		/// <summary> Breadth first search from <CODE>s</CODE> up to the given depth. <CODE>nodes</CODE>
		/// receives the reached nodes and <CODE>edges</CODE> the edges between consecutive levels.
		/// If <CODE>targets</CODE> is given, both lists are then restricted to the nodes and edges
		/// on shortest paths from <CODE>s</CODE> to the reached nodes accepted by <CODE>targets</CODE>.
		/// </summary>
		public static void  J(Graph graph, VAR s, BXR targets, bool directed, int maxDepth, YXR edges, TAR nodes)
		{
			if (s == null || maxDepth < 1)
				return;
			if (edges == null && nodes == null)
				return;
			if (nodes != null)
				nodes.Clear();
			if (edges != null)
				edges.Clear();

			TAR nodeStackS = (nodes != null) ? nodes : new TAR();
			KRR nodesDepths = UZL.R(new int[graph.XA]);
			ZLA queue = new ZLA(graph.XA + 1);
			System.Object levelEnd = new System.Object();
			queue.R(s);
			queue.R(levelEnd);
			// Depths are stored one higher than the edge count, so s has 1, its neighbours 2, and
			// 0 means not yet reached.
			nodesDepths.P(s, 1);
			nodeStackS.K(s);
			int depth_s = 2;
			while (queue.M() > 1)
			{
				if (queue.R() == levelEnd)
				{
					// The level marker is moved to the back so the next level stays separated from
					// the one after it.
					queue.R(queue.U());
					if (depth_s > maxDepth)
						break;
					depth_s++;
				}
				VAR help = (VAR) (queue.U());
				for (OXR edge = help.OR; edge != null; edge = edge.AR)
				{
					VAR node = edge.P;
					int nodeDepth = nodesDepths.F(node);
					if (nodeDepth == 0)
					{
						queue.R(node);
						nodesDepths.P(node, depth_s);
						if (edges != null)
							edges.K(edge);
						nodeStackS.K(node);
					}
					else if (nodeDepth == depth_s && edges != null)
					{
						edges.K(edge);
					}
				}
				if (!directed)
				{
					for (OXR e2 = help.KR; e2 != null; e2 = e2.LR)
					{
						VAR node = e2.Q;
						int nodeDepth = nodesDepths.F(node);
						if (nodeDepth == 0)
						{
							queue.R(node);
							nodesDepths.P(node, depth_s);
							if (edges != null)
								edges.K(e2);
							nodeStackS.K(node);
						}
						else if (nodeDepth == depth_s && edges != null)
						{
							edges.K(e2);
						}
					}
				}
			}
			
			if (targets == null)
				return;
			queue.I();
			IRR reached = nodeStackS.EA();
			while (reached.Q)
			{
				VAR node = reached.IR;
				if (targets.K(node))
				{
					// A negative depth marks a node as kept for the backward walk while keeping
					// its level.
					nodesDepths.P(node, -nodesDepths.F(node));
					queue.R(node);
				}
				reached.P();
			}
			if (nodes != null)
				nodes.Clear();
			if (edges != null)
				edges.Clear();
			
			// walk back towards s along edges that lose one level per step
			while (!queue.L())
			{
				VAR help = (VAR) (queue.U());
				int level = -nodesDepths.F(help);
				if (nodes != null)
					nodes.K(help);
				for (OXR edge = help.KR; edge != null; edge = edge.LR)
				{
					VAR node = edge.Q;
					int nodeDepth = nodesDepths.F(node);
					// Nodes already kept only contribute the edge; unkept nodes exactly one level
					// lower are kept and queued, so each node is queued at most once.
					if (nodeDepth < 0)
					{
						if (-nodeDepth + 1 == level && edges != null)
							edges.K(edge);
					}
					else if (nodeDepth > 0 && nodeDepth + 1 == level)
					{
						if (edges != null)
							edges.K(edge);
						queue.R(node);
						nodesDepths.P(node, -nodeDepth);
					}
				}
				if (directed)
					continue;
				for (OXR edge = help.OR; edge != null; edge = edge.AR)
				{
					VAR node = edge.P;
					int nodeDepth = nodesDepths.F(node);
					if (nodeDepth < 0)
					{
						if (-nodeDepth + 1 == level && edges != null)
							edges.K(edge);
					}
					else if (nodeDepth > 0 && nodeDepth + 1 == level)
					{
						if (edges != null)
							edges.K(edge);
						queue.R(node);
						nodesDepths.P(node, -nodeDepth);
					}
				}
			}
		}
		
		/// <summary> Computes two edge disjoint paths from <CODE>s</CODE> to <CODE>t</CODE> with
		/// minimum total cost.
		/// </summary>
		/// <returns> the two paths, or <CODE>null</CODE> if <CODE>t</CODE> cannot be reached.
		/// </returns>
		public static YXR[] Z(Graph graph, VAR s, VAR t, bool directed, BXR cost)
		{
			MXA simpleP = new MXA(graph);
			NXR bak = UZL.W();
			simpleP.L((ZY) simpleP.GA(), cost, (HXR) bak);
			
			YXR[] tmpPaths = FindEdgeDisjointPaths((Graph) simpleP, simpleP.L(s), simpleP.L(t), directed, bak);
			if (tmpPaths != null)
			{
				YXR[] paths = new YXR[2];
				paths[0] = simpleP.R(tmpPaths[0]);
				paths[1] = simpleP.R(tmpPaths[1]);
				tmpPaths = paths;
			}
			return tmpPaths;
		}

		private static YXR[] FindEdgeDisjointPaths(Graph graph, VAR s, VAR t, bool directed, BXR cost)
		{
			YXR addedEdges = new YXR();
			NXR reducedCost = UZL.W();
			NXR original = null;
			if (!directed)
			{
				// add a reversed copy of every edge
				original = UZL.W();
				// ms is read before any copy is added, and the loop takes exactly that many steps.
				int ms = graph.LA;
				PXR e = graph.GA();
				while (ms > 0)
				{
					OXR act = e.UR;
					reducedCost.Q(act, cost.G(act));
					OXR anti = graph.GR(act.P, act.Q);
					original.D(anti, act);
					addedEdges.K(anti);
					reducedCost.Q(anti, cost.G(act));
					e.P();
					ms--;
				}
				cost = reducedCost;
				reducedCost = UZL.W();
			}
			
			KRR dist0 = UZL.S();
			KRR pred0 = UZL.S();
			I(graph, s, true, cost, dist0, pred0);
			// If t is unreachable, the added copies must be deleted before returning so the graph
			// is left with its own edges only.
			if (pred0.O(t) == null)
			{
				PXR added = addedEdges.ZA();
				while (added.Q)
				{
					graph.DR(added.UR);
					added.P();
				}
				return null;
			}
			
			VDL hider = new VDL(graph);
			PXR edges = graph.GA();
			while (edges.Q)
			{
				OXR act = edges.UR;
				double ds = dist0.G(act.Q);
				double dt = dist0.G(act.P);
				// The cost is shifted by the first-search distances of the edge's two ends, so the
				// second search runs on costs adjusted by those potentials.
				reducedCost.Q(act, cost.G(act) - dt + ds);
				if (act.P == s)
					hider.F(act);
				edges.P();
			}
			
			NXR wasUsed = UZL.W();
			YXR firstPath = F(s, t, (BXR) pred0);
			PXR pathEdges = firstPath.ZA();
			while (pathEdges.Q)
			{
				OXR edge = pathEdges.UR;
				graph.PR(edge);
				wasUsed.P(edge, 1);
				pathEdges.P();
			}
			
			KRR dist1 = UZL.S();
			KRR pred1 = UZL.S();
			I(graph, s, true, (BXR) reducedCost, dist1, pred1);
			YXR[] result = null;
			if (pred1.O(t) != null)
			{
				YXR secondPath = F(s, t, (BXR) pred1);
				PXR e2 = secondPath.ZA();
				while (e2.Q)
				{
					OXR act = e2.UR;
					// Edges of the first path that the second path also uses get 2; edges only on
					// the first path keep 1, and edges never on the first path stay 0.
					if (wasUsed.F(act) == 1)
						wasUsed.P(act, 2);
					e2.P();
				}
				YXR[] tmpPaths = new YXR[2];
				tmpPaths[0] = BuildPath(graph, s, t, pred1, pred0, wasUsed, original);
				tmpPaths[1] = BuildPath(graph, s, t, pred0, pred1, wasUsed, original);
				result = tmpPaths;
			}
			
			// Restoring order matters: hidden edges come back first, then graph.PR is applied
			// again to every edge with a nonzero wasUsed entry, which is exactly the first path's
			// edges it was applied to before the second search, and only then are the added
			// reverse copies deleted.
			hider.O();
			PXR all = graph.GA();
			while (all.Q)
			{
				OXR act = all.UR;
				if (wasUsed.F(act) != 0)
					graph.PR(act);
				all.P();
			}
			PXR addedAfter = addedEdges.ZA();
			while (addedAfter.Q)
			{
				graph.DR(addedAfter.UR);
				addedAfter.P();
			}
			return result;
		}

		private static YXR BuildPath(Graph graph, VAR s, VAR t, KRR pred, KRR otherPred, BXR usage, BXR original)
		{
			YXR path = new YXR();
			OXR edge1 = (OXR) (pred.O(t));
			path.RR(ResolveEdge(edge1, original));
			VAR node2 = edge1.H(t);
			while (node2 != s)
			{
				edge1 = (OXR) (pred.O(node2));
				// A usage of 2 means both searches took this edge, so the two uses cancel; the
				// walk switches to the other predecessor tree at this node and keeps going from
				// there.
				if (usage.F(edge1) == 2)
				{
					// the edge was used by both paths, continue on the other tree
					KRR tempRR = pred;
					pred = otherPred;
					otherPred = tempRR;
					edge1 = (OXR) (pred.O(node2));
				}
				path.RR(ResolveEdge(edge1, original));
				node2 = edge1.H(node2);
			}
			return path;
		}
		
		private static OXR ResolveEdge(OXR edge, BXR original)
		{
			if (original != null)
			{
				// Added reverse copies map to the edge they were made from, so returned paths
				// contain only edges of the caller's graph.
				OXR temp = (OXR) (original.O(edge));
				if (temp != null)
				{
					return temp;
				}
			}
			return edge;
		}
	}
}
