namespace A {
	using System;
	
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	
	internal class FRE {
		
		/// <summary>The graph to sort.</summary>
		protected Graph azx;
		
		/// <summary>
		/// Determines whether the next node is chosen randomly among the
		/// candidates instead of taking the first one.
		/// </summary>
		/// <seealso cref="T(bool)"/>
		protected bool azy;
		
		/// <summary>
		/// Stores the current degree of each node.
		/// </summary>
		protected int[] azz;
		
		/// <summary>
		/// Stores the visited-status of each node for the sorting algorithm.
		/// </summary>
		protected bool[] baa;
		
		/// <summary>
		/// Stores the nodes that have not been sorted yet.
		/// </summary>
		protected LH bab;
		
		/// <summary>
		/// Stores the unvisited neighbors of the last sorted node.
		/// </summary>
		protected LH bac;
		
		/// <summary>
		/// Stores the candidate nodes of minimal degree.
		/// </summary>
		protected LH bad;
		
		/// <summary>Random number generator to be used.</summary>
		protected MSO bae;
		
		/// <summary>Seed that is set for the random number generator before any sorting.</summary>
		protected long baf = 1306737L;
		
		public FRE() {
		}
		
		/// <summary>Specifies the graph.</summary>
		/// <param name="graph">The graph.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  V(Graph graph) {
			azx = graph;
			// Arrays are sized by node count and indexed by node index, so V must be called again
			// after the graph changes.
			azz = new int[graph.TE];
			baa = new bool[graph.TE];
			bab = new BBU(graph.TE);
			bac = new BBU(graph.TE);
			bad = new BBU(graph.TE);
			// The generator is re-created with a fixed seed, so random tie-breaking repeats the
			// same order for the same graph.
			bae = new MSO(baf);
		}
		
		/// <summary>Specifies whether the method <see cref="R(XP)"/> chooses the next
		/// node randomly among the candidates.</summary>
		/// <param name="random">Whether the next node is chosen randomly.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  T(bool random) {
			azy = random;
		}
		
		/// <summary>
		/// Sorts all nodes of the graph and stores the result in the given list.
		/// </summary>
		/// <param name="nodeList">List assigned to the computed nodes.</param>
		public virtual void  R(XP nodeList) {
			// Degrees are recomputed on every call, because H decrements them while sorting.
			G();
			nodeList.Clear();
			bab.Clear();
			
			GB ec = azx.VE();
			while (ec.M) {
				bab.G(ec.JU);
				ec.L();
			}
			if (bab.L) {
				return;
			}
			// The first node is one of minimal degree over all nodes; an empty candidate list ends
			// with an exception.
			F(bab, bad);
			if (bad.L) {
				throw new System.Exception("Graph consists only of directed circles");
			}
			this.H(bab, bad, bac, nodeList);
			while (!bab.L) {
				// Prefers minimal-degree neighbors of the last sorted node and falls back to all
				// unsorted nodes when none remain.
				this.F(bac, bad);
				if (bad.L) {
					this.F(bab, bad);
				}
				if (bad.L) {
					throw new System.Exception("Graph contains a directed circle");
				}
				this.H(bab, bad, bac, nodeList);
			}
		}
		
		/// <summary>
		/// Resets the degrees and the visited status of all nodes and
		/// counts the degree of each node.
		/// </summary>
		protected virtual void  G() {
			for (int i = 0; i < azx.ZU; i++) {
				azz[i] = 0;
				baa[i] = false;
			}
			EB ec = azx.RE();
			for (; ec.M; ec.L()) {
				HH e = ec.WU;
				// Both end nodes count, so a self-loop adds two to one node's degree.
				++azz[e.L.I];
				++azz[e.M.I];
			}
		}
		
		/// <summary>
		/// Stores the nodes of the first list that have minimal degree
		/// into the second list.
		/// </summary>
		protected virtual void  F(LH candidates, LH result) {
			result.Clear();
			
			// Starting at the int maximum means the first candidate always sets the minimum; an
			// empty input leaves the result empty.
			int mini = System.Int32.MaxValue;
			for (int i = 0; i < candidates.Count; i++) {
				FP u = (FP) candidates.QE(i);
				int d = azz[u.I];
				if (d < mini) {
					mini = d;
					// A smaller degree discards earlier ties, so only nodes of the final minimum
					// remain.
					result.Clear();
				}
				if (d == mini) {
					result.G(u);
				}
			}
		}
		
		/// <summary>
		/// Chooses the next node among the candidates, removes it from the
		/// unsorted nodes, appends it to the result and collects its
		/// unvisited neighbors.
		/// </summary>
		public virtual void  H(LH unsorted, LH candidates, LH neighbors, XP result) {
			FP node;
			if (azy) {
				node = this.T(candidates);
			}
			else {
				node = (FP) candidates.QE(0);
			}
			int node_index = unsorted.IndexOf(node);
			// The chosen node may come from the neighbor list and may already be absent from the
			// unsorted list.
			if (node_index >= 0) {
				unsorted.OE(node_index);
			}
			result.G(node);
			
			neighbors.Clear();
			baa[node.I] = true;
			EB ec = node.FU();
			for (; ec.M; ) {
				HH e = ec.WU;
				FP endNode = e.Z(node);
				int endNode_index = endNode.I;
				// Only unvisited neighbors lose a degree, so the count holds edges to unsorted
				// nodes only.
				if (!baa[endNode_index]) {
					--azz[endNode_index];
					neighbors.G(endNode);
				}
				ec.L();
			}
		}
		
		/// <summary>
		/// Selects a random element in the given list and returns it.
		/// </summary>
		/// <param name="list">The list to select a element from.</param>
		/// <returns>The selected element.</returns>
		protected virtual FP T(LH list) {
			if (list.Count == 0)
				throw new System.Exception("Given an empty list!");
			// Picks an index from zero up to one less than the count.
			int random = bae.O(list.Count);
			return (FP) list.QE(random);
		}
	}
}
