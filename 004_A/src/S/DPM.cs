/*
 * Hands out enumerators for an ordering: Gm walks the edges from a node's a() cursor, and dG walks
 * the nodes from the pL() cursor of the graph held in L. Each enumerator reads the cursor's
 * current element and then advances it, and removing through w() always throws.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using S;

namespace S{
	internal class DPM:DPD{
		internal DPM(){
			
		}
		internal DPM(Graph graph):base(graph){
			
		}

		protected override void dy(){
			
		}

		
		internal override ez Gm(eP node){
			return new  EdgeEnumerator (node);
		}

		internal override ez dG(){
			return new DPM. NodeEnumerator (this);
		}

		private sealed class EdgeEnumerator:ez {
		    internal eD edges;
		    private readonly eP node;

		    public EdgeEnumerator(eP owner) {
			node = owner;
			edges = owner.a();
		    }

		    public bool L {
		    	get { return HasNext; }
		    }

		    public bool HasNext {
				get {
					return edges.L;
				}
			}

		    /// <summary>
		    /// Reads the current edge before advancing, so the returned edge is the one L last
		    /// reported as available.
		    /// </summary>
		    public object e(){
				Dz edge=edges.h;
				((Df)edges).h();
				return edge;
		    }

		    /// <summary>
		    /// Removal is refused because the enumerator only reads the ordering.
		    /// </summary>
		    public void w(){
				throw new System.NotSupportedException(((String) ("You cannot remove an element from a tree ordering!")));
			}

		}

		private sealed class NodeEnumerator:ez {
		    internal eR nodes;
		    private readonly DPM ordering;

		    public NodeEnumerator(DPM owner) {
              ordering = owner;
              nodes = owner.L.pL();
		    }

		    public bool L {
		    	get { return HasNext; }
		    }

		    public bool HasNext {
				get {
				    return nodes.L;
				}
			}

		    public object e(){
				eP node = nodes.A;
				nodes.h();
				return node;
			}
			public void w(){
					throw new System.NotSupportedException(((String) ("You cannot remove an element from a tree ordering!")));
				}

		}

		
	}
}
