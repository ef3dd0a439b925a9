/*
 * Rebuilds per-node edge lists over the edge map. S() calls main.P and hands the edge map to LOS.L
 * with LYS as callback. For a position whose node has a non-empty main.M list, S(KSE) collects the
 * edges leaving the node by walking main.P, P(KSE) reorders main.K's list, and main.CE is then
 * called for the node.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Searches for edge-crossings.
	/// </summary>
	internal class TYS {
		private GUS main;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private GYS edgeMap;
		
		
		public TYS(GUS main) {
			this.main = main;
			graph = main.T();
			edgeMap = main.R();
		}
		
		public static void S(GUS p_main) {
			TYS umkreisFinder = new TYS(p_main);
			umkreisFinder.S();
		}
		
		/// <summary>
		/// Löscht alle Dummykanten.
		/// </summary>
		public virtual void S() {
			main.P();
			LOS.L(new A.TYS.LYS(this), edgeMap);
		}
		
		public virtual void S(KSE p_knoten) {
			UBE list = main.M(p_knoten);
			
			UBE copy = new UBE();
			
			ABE lid = (ABE) list.W;
			ABE vid = main.P(lid);
			copy.V(lid);
			// The walk ends on returning to the first edge; an edge ending at the node is swapped
			// via main.Q instead of advancing, and only edges starting at the node are copied.
			while (lid != vid) {
				
				if (vid.G == p_knoten) {
					vid = main.Q(vid);
				} else {
					if (vid.O == p_knoten) {
						copy.V(vid);
					}
					vid = main.P(vid);
				}
			}
			main.S(p_knoten, copy);
		}
		
		public virtual void P(KSE p_knoten) {
			UBE list = main.M(p_knoten);
			UBE norderList = main.K(p_knoten);
			
			UBE list2 = new UBE();
			
			YBE iter = list.DS();
			while (iter.O) {
				ABE kante = iter.PE;
				ABE vEdge = main.K(kante);
				
				if (p_knoten == vEdge.G) {
					vEdge = main.Q(vEdge);
				}
				
				list2.V(vEdge);
				norderList.Remove(vEdge);
				iter.G();
			}
			
			// Partners of the main.M edges come first, in that order, followed by the rest of
			// main.K's list unchanged.
			list2.D(norderList);
			
			main.P(p_knoten, list2);
		}
		
		private class LYS : FHS {
			private readonly TYS owner;
			
			internal LYS(TYS owner) {
				this.owner = owner;
			}
			
			public virtual void T(IHS p_cursor) {
				BOS cursor = (BOS) p_cursor;
				KSE knoten = cursor.S();
				if (cursor.K()) {
					return;
				}
				
				UBE kanten = owner.main.M(knoten);
				if (cursor.F()) {
					owner.main.CE(knoten);
					return;
				}
				
				if (kanten.Count != 0) {
					owner.S(knoten);
					owner.P(knoten);
				}
				owner.main.CE(knoten);
			}
		}
	}
}
