/*
 * Sets up edge and node maps, solves through bvd.p and derives per-edge lengths and text labels.
 * Maps taken from the graph during a run are released at the end of p.
 */
using System.Text;

namespace l{
	internal class FWr : Fgx{
		protected uc chn;
		protected Fs D;
		protected bool f;
		private ug edgeMapping;
		private uc nodeEdges;
		private ug customMap;
		private ug selectedEdges;

		public FWr(){
			D=new UnitCost();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(ug b){
			customMap=b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void b(ug b){
			selectedEdges=b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(Fs b){
			D=b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(uc b){
			chn=b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(bool b){
			f=b;
		}

		/// <summary>
		/// Without customMap, a temporary edge map is built, passed to c and v.P, and released
		/// within this call. A supplied customMap is passed to c unchanged and is not released
		/// here.
		/// </summary>
		public override void eT(){
			c(false);

			nodeEdges = u.OK();
			if(customMap == null){
				ug map = u.Ot();
				c(map);
				v.P(map, u.Oi().W, FWx.E);
				u.wt(map);
			} 
			else {
				c(customMap);
			}
			
			u.ww(nodeEdges);
		}

		/// <summary>
		/// Returns the bvd.p result unchanged. The loops that follow only rewrite labels and
		/// per-edge values.
		/// </summary>
		protected override double p(zaldaNia.jalsaTro.Algorithms.Graph graph, int count, ug costs, uA[] ends, uh sourceSide, uh targetSide, ug labels, uc marks){
			Fl timer = new Fl();
			ug lengths = graph.Ot();
			double result = -1;
			result = bvd.p(graph, ends[0], ends[1], costs, lengths, count, sourceSide, targetSide, w, X);
			timer.s();
			uF edges = u.Oi();
			while(edges.l){
				Fz edge = edges.W;
				Fz reverse = v.oB(edges.W);
				// The label is built from six lengths in fixed order: two for the edge's bva and E
				// entries, two for the C entries of reverse and edge, and two for reverse's bva
				// and E entries. A missing entry counts as 0.
				StringBuilder text = new StringBuilder();

				object first = bva.U(edge);
				object second = E.U(edge);
				int firstLength = first == null ? 0 : lengths.V(first);
				int secondLength = second == null ? 0 : lengths.V(second);
				Fgx.l(text, secondLength, '<');
				Fgx.l(text, firstLength, '>');

				int edgeLength = lengths.V(C.U(edge));
				int reverseLength = lengths.V(C.U(reverse));
				Fgx.l(text, reverseLength, '>');
				Fgx.l(text, edgeLength, '<');

				first = bva.U(reverse);
				second = E.U(reverse);
				firstLength = first == null ? 0 : lengths.V(first);
				secondLength = second == null ? 0 : lengths.V(second);
				Fgx.l(text, firstLength, '<');
				Fgx.l(text, secondLength, '>');

				bvb += Ah.bh.Q<StringBuilder>(text, 212, '\u00b6');
				labels.S(edge, FYl.M<object>(text, 465, 426));

				int total = lengths.V(K.U(edge));
				int offset = 0;
				if(!IsTerminal(edge.u)){
					offset = lengths.V(O.U(edge));
				}
				// Value is total minus offset plus one, for example 7 - 3 + 1 = 5. When the edge's
				// source is terminal, offset stays 0 and the value is 8.
				v.MV(edge, total - offset + 1);
				edges.D();
			}

			uY nodes = u.OF();
			while(nodes.l){
				uA node = nodes.t;
				if(v.oo(node)){
					uF outEdges = node.l();
					while(outEdges.l){
						Fz edge = v.oB(outEdges.W);
						if(selectedEdges.r(edge)){
							Fz nodeEdge = (Fz)nodeEdges.U(node);
							Fz mapped = (Fz)edgeMapping.U(edge);
							if(mapped != null){
								int extra = lengths.V(mapped);
								// A positive mapped length is added to the node's edge, and the
								// labels of edge and reverse are merged into the last adjacent
								// edge and its reverse, then set to empty.
								if(extra > 0){
									v.MV(nodeEdge, v.oj(nodeEdge) + extra);
									Fz reverse = v.oB(edge);
									string edgeText = (string)labels.U(edge);
									string reverseText = (string)labels.U(reverse);
									uF adjacent = node.H(reverse);
									adjacent.xj();
									Fz last = adjacent.W;
									Fz lastReverse = v.oB(adjacent.W);
									string lastText = (string)labels.U(last);
									string lastReverseText = (string)labels.U(lastReverse);
									labels.S(last, FWW.r<string,string>(edgeText, lastText, 915, 1018));
									labels.S(lastReverse, FWW.r<string,string>(lastReverseText, reverseText, 194, 171));
									labels.S(edge, string.Empty);
									labels.S(reverse, string.Empty);
								}
							}
						}
						outEdges.D();
					}
				}
				nodes.D();
			}

			bvb /= 2;
			u.wt(K);
			u.wt(O);
			u.wt(C);
			u.wt(E);
			u.wt(bva);
			u.wt(edgeMapping);
			graph.wt(lengths);
			return result;
		}

		/// <summary>
		/// True when v.oI or v.oo holds for the node.
		/// </summary>
		private bool IsTerminal(uA d){
			return v.oI(d) ||
			v.oo(d);
		}

		protected static readonly int? t = new int?(2);
			
		private sealed class UnitCost : Yu{
			public UnitCost(){
			}

			/// <summary>
			/// Charges 1 for every key; this is the default cost D until a(Fs) replaces it.
			/// </summary>
			public override int V(object c){
				return 1;
			}
		}
	}
}
