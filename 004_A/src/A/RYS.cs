/*
 * Builds a node order by repeatedly taking a node of lowest remaining degree, preferring
 * neighbours of the node just taken. Z must run first to size the arrays and lists to the graph. Q
 * then counts degrees with M and seeds from the whole node set. After each pick, J lowers the
 * degrees of unvisited neighbours and collects them in queue, and D takes the next candidates from
 * there before falling back to remaining.
 */
namespace A {
	using System;
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Topologische Sortierung eines gerichteten Graph. LinearOrderAlgorithm.
	/// </summary>
	internal class RYS {
		/// <summary>
		/// Berechneter Graph
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		// zufaellige Auswahl unter gleichwertigen Knoten
		protected bool useRandom;
		
		protected int[] degrees;
		protected bool[] visited;
		protected DBE remaining;
		protected DBE queue;
		protected DBE candidates;
		/* random number generator */
		protected JJC random;
		
		/// <summary>
		/// Fixed seed, so each Z call restarts random from the same value.
		/// </summary>
		protected long seed = 1306737L;
		
		public RYS() {
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void Z(zaldaNia.jalsaTro.Algorithms.Graph p_graph) {
			graph = p_graph;
			degrees = new int[p_graph.BS];
			visited = new bool[p_graph.BS];
			remaining = new IES(p_graph.BS);
			queue = new IES(p_graph.BS);
			candidates = new IES(p_graph.BS);
			random = new JJC(seed);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(bool boolean) {
			useRandom = boolean;
		}
		
		public virtual void Q(VSE p_reihenfolge) {
			M();
			p_reihenfolge.Clear();
			remaining.Clear();
			
			REE node_it = graph.IS();
			while (node_it.O) {
				remaining.M(node_it.RE);
				node_it.G();
			}
			
			// A graph with no nodes gives an empty order.
			if (remaining.G) {
				return;
			}
			D(remaining, candidates);
			if (candidates.G) {
				throw new System.Exception("Graph consists only of directed circles");
			}
			J(remaining, candidates, queue, p_reihenfolge);
			
			// Each round first tries the neighbours queued by the last pick, so the order grows
			// along edges, and restarts from all remaining nodes only when that queue is empty.
			while (!remaining.G) {
				D(queue, candidates);
				if (candidates.G) {
					D(remaining, candidates);
				}
				if (candidates.G) {
					throw new System.Exception("Graph contains a directed circle");
				}
				J(remaining, candidates, queue, p_reihenfolge);
			}
		}
		
		protected virtual void M() {
			int i;
			i = 0;
			// Each edge adds one to both end nodes' counts, so direction is ignored and a
			// self-loop adds two.
			while (i < graph.XE) {
				degrees[i] = 0;
				visited[i] = false;
				++i;
			}
			YBE edge_it = graph.ZS();
			while (edge_it.O) {
				ABE edge = edge_it.PE;
				
				degrees[edge.G.U]++;
				degrees[edge.O.U]++;
				
				edge_it.G();
			}
		}
		
		/// <summary>
		/// Collects every node of p_gesamt with the smallest degree; for degrees 3, 1, 2, 1 the
		/// minimum drops from Int32.MaxValue to 3 and then to 1, giving the second and fourth node.
		/// </summary>
		protected virtual void D(DBE p_gesamt, DBE p_ecig) {
			p_ecig.Clear();
			int i = Int32.MaxValue;
			int j = 0;
			
			while (j < p_gesamt.Count) {
				
				KSE node = (KSE) p_gesamt.NS(j);
				int l = degrees[node.U];
				
				if (l == i) {
					p_ecig.M(node);
					j++;
					continue;
				}
				if (l < i) {
					i = l;
					p_ecig.Clear();
					p_ecig.M(node);
				}
				j++;
			}
		}
		
		public virtual void J(DBE p_gesamt, DBE p_ecig, DBE p_queue, VSE p_reihenfolge) {
			KSE knoten;
			if (useRandom) {
				knoten = this.S(p_ecig);
			} else {
				knoten = (KSE) p_ecig.NS(0);
			}
			
			int index = p_gesamt.IndexOf(knoten);
			if (index >= 0) {
				p_gesamt.CS(index);
			}
			
			p_reihenfolge.M(knoten);
			p_queue.Clear();
			
			// Marked visited so later picks no longer lower its degree or queue it again.
			visited[knoten.U] = true;
			
			YBE edge_it = knoten.ME();
			while (edge_it.O) {
				ABE edge = edge_it.PE;
				
				KSE nachbar = edge.W(knoten);
				
				int nachbarIndex = nachbar.U;
				
				if (!visited[nachbarIndex]) {
					degrees[nachbarIndex]--;
					
					p_queue.M(nachbar);
				}
				
				edge_it.G();
			}
		}
		
		protected virtual KSE S(DBE p_queue) {
			if (p_queue.Count == 0) {
				throw new System.Exception("Given an empty list!");
			}
			
			int i = random.L(p_queue.Count);
			return (KSE) p_queue.NS(i);
		}
	}
}
