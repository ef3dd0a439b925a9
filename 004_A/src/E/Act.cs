namespace E {
	using zaldaNia.jalsaTro.Algorithms;
	
	using ArrayList = System.Collections.ArrayList;
	
	/// <summary> Collects nodes and edges that are hidden from and restored to a graph.</summary> 
	internal sealed partial class Act {
		// the current node 
		internal YG r;
		
		internal Act() {
			bwt = new YM();
			Q = new YW();
		}
		
		/// <summary> Sets the current node.</summary> 
		internal void  pS(YG p_current) {
			r = p_current;
		}
		
		/// <summary> Returns the current node.</summary> 
		internal YG X() {
			return r;
		}
		
		/// <summary> Adds a node to the collected nodes.</summary> 
		internal void  pa(YG p_node) {
			bwt.m((object) p_node);
		}
		
		/// <summary> Adds an edge to the collected edges.</summary> 
		internal void  pa(Az p_edge) {
			Q.m((object) p_edge);
		}
		
		/// <summary> Hides the collected edges and then the collected nodes in the graph.</summary> 
		internal void  pa(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			// Edges are hidden before their nodes so that no collected edge is left referring to a
			// node already hidden.
			Yo edges = Q.s();
			while (edges.r) {
				graph.d(edges.l);
				edges.v();
			}
			
			Yu nodes = bwt.r();
			while (nodes.r) {
				graph.d(nodes.y);
				nodes.v();
			}
		}
		
		/// <summary> Restores the collected nodes and then the collected edges in the graph.</summary> 
		internal void  pS(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			// Nodes come back before edges, the reverse of hiding, so every restored edge finds
			// its end nodes present.
			Yu nodes = bwt.r();
			while (nodes.r) {
				graph.Mw(nodes.y);
				nodes.v();
			}
			
			Yo edges = Q.s();
			while (edges.r) {
				graph.Mw(edges.l);
				edges.v();
			}
		}
		
		/// <summary> Returns true if there is exactly one more edge than nodes.</summary> 
		internal bool B() {
			// For example 4 nodes and 5 edges gives true; 4 nodes and 4 edges gives false.
			return bwt.m + 1 == Q.m;
		}
		
		/// <summary> Passes every collected edge with a marked end node to the factory.</summary> 
		internal void  o(Yv p_visited, Yj factory) {
			Yo edgeit = Q.s();
			while (edgeit.r) {
				Az edge = edgeit.l;
				// An edge is passed once even when both end nodes are marked.
				if (p_visited.Z(edge.m) || p_visited.Z(edge.N)) {
					factory.v(edge, this);
				}
				edgeit.v();
			}
		}
		
		/// <summary> Returns a cursor over the collected edges.</summary> 
		internal Yo U() {
			return Q.s();
		}
	}
}
