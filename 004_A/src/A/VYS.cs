/*
 * Undoes segment splits of edges where a reroute is accepted. L sorts the edges by main.R, and for
 * each edge with main.M false and R at least 1 whose reroute NYS.S accepts, it dissolves the
 * current segments through S(ABE) and then reroutes the edge with NYS.P. S(ABE) detaches a segment
 * and its opposite from both end nodes and removes them. Merge joins the two pieces left at a
 * degree-two node into one edge, or restores the original edge when only two segments remain.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Searches for sequences of edges that intersect.
	/// Searches for as less crossings (cut-edges) as possible.
	/// </summary>
	internal class VYS {
		
		/// <summary>
		/// Das Hauptlaufmodul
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
		
		/// <summary>
		/// Current checked edge.
		/// </summary>
		private ABE current;
		
		/// <summary>
		/// Constructor. Instanziates the class.
		/// </summary>
		public VYS(GUS main) {
			current = null;
			this.main = main;
			graph = main.T();
			edgeMap = main.R();
		}
		
		/// <summary>
		/// Search for possible disjunction.
		/// </summary>
		public virtual void L(UBE kanten) {
			Sort(kanten);
			
			YBE it = kanten.DS();
			while (it.O) {
				
				current = it.PE;
				if (!main.M(current) && main.R(current) >= 1) {
					
					UBE copy = main.D(current);
					
					if (copy != null && NYS.S(main, current)) {
						P(copy);
						NYS.P(main, current);
					}
				}
				
				it.G();
			}
		}
		
		
		public virtual void P(UBE p_kanten) {
			
			YBE it = p_kanten.DS();
			while (it.O) {
				ABE kante = it.PE;
				
				this.S(kante);
				
				it.G();
			}
		}
		
		/// <summary>
		/// Verarbeitet eine Kante und vereinigt anschliessend die Segmente
		/// an ihren Endknoten.
		/// </summary>
		/// <param name="p_kante">Kante</param>
		public virtual void S(ABE p_kante) {
			ABE previous = main.Q(p_kante);
			main.U(p_kante);
			main.O(p_kante);
			
			KSE O = p_kante.O;
			KSE G = p_kante.G;
			
			XYS Opos = edgeMap.S(O);
			XYS Gpos = edgeMap.S(G);
			
			// When O's position is the T() neighbour of G's, O is detached with main.S and G with
			// main.P, and the mirror case swaps them; otherwise both use main.P.
			if (Opos == Gpos.T()) {
				main.S(O, p_kante);
				main.P(G, previous);
				graph.ME(p_kante);
				graph.ME(previous);
				
				if (main.V(G)) {
					Merge(G);
				}
			} else if (Gpos == Opos.T()) {
				main.S(G, previous);
				main.P(O, p_kante);
				graph.ME(p_kante);
				graph.ME(previous);
				
				if (main.V(O)) {
					Merge(O);
				}
			} else {
				main.P(G, previous);
				main.P(O, p_kante);
				graph.ME(p_kante);
				graph.ME(previous);
				
				if (main.V(O)) {
					Merge(O);
				}
				
				if (main.V(G)) {
					Merge(G);
				}
			}
		}
		
		/// <summary>
		/// Joint two edges that are associated in the edge-list.
		/// </summary>
		private void Merge(KSE nachbarn) {
			// Only a node with exactly two incident edges is merged.
			if (nachbarn.VE != 2) {
				return;
			}
			
			ABE second = main.K(nachbarn).JS();
			ABE first;
			ABE secondReverse;
			// Orders the two edges so that first precedes second along the original, with
			// secondReverse as second's opposite.
			if (main.I(second)) {
				first = main.Q(second);
				second = main.O(first);
				secondReverse = main.Q(second);
			} else {
				secondReverse = main.Q(second);
				first = main.U(second);
				main.Q(first);
			}
			
			ABE original = main.J(first);
			UBE lst = main.H(first);
			main.L(original);
			
			ABE neueKante;
			ABE neueKanteReverse;
			// With two segments the whole original is restored: it and its opposite are put back
			// with graph.OE, the opposite made by main.W if none exists. With segments a, b, c
			// merged at the node between a and b, a new edge takes a's list position, and the list
			// becomes the new edge and c.
			if (lst.Count == 2) {
				neueKante = original;
				neueKanteReverse = main.Q(neueKante);
				graph.OE(neueKante);
				if (neueKanteReverse == null) {
					neueKanteReverse = main.W(neueKante);
				} else {
					graph.OE(neueKanteReverse);
				}
				main.S(neueKante, false);
			} else {
				ABE before = main.U(first);
				ABE after = main.O(second);
				
				neueKante = graph.ZE(first.O, second.G);
				neueKanteReverse = main.W(neueKante);
				
				QEE listItem = lst.J(neueKante, main.G(first));
				main.S(neueKante, listItem);
				
				lst.Remove(first);
				lst.Remove(second);
				
				// Neighbours whose main.K partner was first or second are relinked to the new edge
				// in both directions.
				if (before != null) {
					if (main.K(first) == before) {
						main.S(neueKante, before);
					}
					if (main.K(before) == first) {
						main.S(before, neueKante);
					}
				}
				
				if (after != null) {
					if (main.K(second) == after) {
						main.S(neueKante, after);
					}
					if (main.K(after) == second) {
						main.S(after, neueKante);
					}
				}
				
				main.L(neueKante, original);
			}
			
			KSE quelle = neueKante.O;
			KSE ziel = neueKante.G;
			XYS quellePos = edgeMap.S(quelle);
			XYS zielPos = edgeMap.S(ziel);
			
			// Attachment at the end nodes follows the same position test as S(ABE).
			if (zielPos == quellePos.T()) {
				main.S(quelle, first, neueKante);
				main.L(ziel, secondReverse, neueKanteReverse);
			} else if (quellePos == zielPos.T()) {
				main.L(quelle, first, neueKante);
				main.S(ziel, secondReverse, neueKanteReverse);
			} else {
				main.S(quelle, first, neueKante);
				main.S(ziel, secondReverse, neueKanteReverse);
			}
			
			// Finally the node's position is removed from the edge map and the node from the
			// graph.
			main.L(current);
			BOS position = edgeMap.S(nachbarn);
			((OYS) edgeMap).P(position);
			graph.QE(nachbarn);
		}
		
		/// <summary>
		/// Sortiert eine Liste von Kanten.
		/// </summary>
		/// <param name="kanten">Liste mit Kanten</param>
		private void Sort(UBE kanten) {
			kanten.XE(new A.VYS.FYS(this));
		}
		
		internal class FYS : System.Collections.IComparer {
			private readonly VYS owner;
			
			internal FYS(VYS owner) {
				this.owner = owner;
			}
			
			public virtual int Compare(object o1, object o2) {
				ABE e1 = (ABE) o1;
				ABE e2 = (ABE) o2;
				// Arguments are passed as e2, e1, reversing the comparison of the main.R values.
				return TLE.I(owner.main.R(e2), owner.main.R(e1));
			}
		}
	}
}
