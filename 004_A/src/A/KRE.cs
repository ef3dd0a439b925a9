namespace A {
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	
	internal class KRE : ZVE {
		
		/// <summary> Gets the edges that have been collected by the <code>GU</code> method.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual UB FU() {
			return edges;
		}
		
		/// <summary><p>The edges collected from the converted graph.</p></summary>
		private UB edges;
		
		/// <summary><p>The currently processed graph.</p></summary>
		private Graph graph;
		
		public KRE():base() {
			edges = new UB();
		}
		
		/// <summary>
		/// Converts the graph through a new converter, removes every collected edge from the graph,
		/// then passes each edge of the converter's result back to the graphs object; the converter
		/// is released last because the loops still read its edges.
		/// </summary>
		public virtual void  GU(WRE graphs) {
			
			graph = graphs.Q();
			// Clearing first keeps edges from an earlier call out of the result.
			edges.Clear();
			NVE converter = new NVE(graphs.Q(), graphs.W());
			converter.Q();
			edges.F((LBU) converter.O());
			EB edgeCursor = edges.NE();
			while (edgeCursor.M) {
				graph.PU(edgeCursor.WU);
				edgeCursor.L();
			}
			for (EB convertedEdgeCursor = converter.W().NE(); convertedEdgeCursor.M; convertedEdgeCursor.L()) {
				graphs.Z(convertedEdgeCursor.WU);
			}
			converter.U();
		}
	}
}
