namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	
	
	/// <summary>
	/// Changes the route of edges.
	/// </summary>
	internal class PYS {
		
		/// <summary>
		/// Hauptlauf
		/// </summary>
		private GUS main;
		
		/// <summary>
		/// Graph
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		/// <summary>
		/// Kante - Knoten - Abbildung
		/// </summary>
		private GYS edgeMap;
		
		public PYS(GUS main) {
			this.main = main;
			graph = main.T();
			edgeMap = main.R();
		}
		
		public static UBE S(GUS p_hauptlauf) {
			PYS planarityAlgorithmus = new PYS(p_hauptlauf);
			return planarityAlgorithmus.S();
		}
		
		/// <summary>
		/// Reroutes edges.
		/// </summary>
		/// <returns>a list with all kante that have been rerouted</returns>
		public virtual UBE S() {
			// Edges for which rerouting returns null are left out of the result list.
			UBE erg = new UBE();
			main.P();
			ABE[] kanten = graph.AS();
			
			int i = 0;
			while (i < kanten.Length) {
				if (this.S(kanten[i]) == null) {
					++i;
					continue;
				} else {
					erg.M(kanten[i]);
				}
				
				++i;
			}
			main.L();
			
			return erg;
		}
		
		
		/// <summary>
		/// Changes the route of an edge along the positions of its end nodes.
		/// </summary>
		/// <param name="p_kante">kante to reroute</param>
		/// <returns>a list with the new segments of the edge, or null</returns>
		public virtual UBE S(ABE p_kante) {
			// Returns null when the edge fails graph.PS, or when both endpoints already sit at
			// positions that SOS.P accepts.
			if (!graph.PS(p_kante)) {
				return null;
			}
			
			if (main.I(p_kante)) {
				p_kante = main.Q(p_kante);
			}
			
			ABE reverse = main.Q(p_kante);
			UBE erg = null;
			
			BOS current = edgeMap.S(p_kante.O);
			BOS target = edgeMap.S(p_kante.G);
			
			if (SOS.P(current, target)) {
				return null;
			}
			
			MBE stack = new MBE();
			erg = new UBE();
			main.S(p_kante, erg);
			
			// Target positions are pushed onto the stack until target is no higher than current by
			// V. They are popped later so that the route climbs back up in order.
			while (target.V() > current.V()) {
				stack.EE(target);
				target = (BOS) target.T();
			}
			
			ABE previous = null;
			ABE last = null;
			
			while (!SOS.P(current, target)) {
				BOS next = (BOS) current.T();
				ABE segment = graph.ZE(current.S(), next.S());
				main.W(segment);
				QEE item = erg.I(segment);
				main.S(segment, item);
				main.L(segment, p_kante);
				
				if (previous != null) {
					main.S(previous, segment);
				}
				
				// When both sides reach the same level, the target side moves one step as well, so
				// the two walks meet.
				if (current.V() == target.V()) {
					stack.EE(target);
					target = (BOS) target.T();
				}
				
				previous = segment;
				current = next;
			}
			
			stack.EE(target);
			
			while (!stack.G) {
				target = (BOS) stack.BE();
				ABE segment = graph.ZE(current.S(), target.S());
				main.W(segment);
				QEE item = erg.I(segment);
				main.S(segment, item);
				main.L(segment, p_kante);
				main.S(segment, last);
				
				// Only the first segment taken from the stack links to the last segment of the
				// first phase; after that, each segment is chained through last.
				if (previous != null && last == null) {
					main.S(previous, segment);
				}
				
				last = segment;
				previous = segment;
				current = target;
			}
			
			main.S(p_kante.O, p_kante, erg.JS());
			main.S(p_kante.G, reverse, main.Q(erg.HS()));
			
			// The original edge and its reverse are removed only after the new segments have
			// replaced them at both endpoints.
			graph.YE(p_kante);
			graph.YE(reverse);
			
			return erg;
		}
	}
}
