/*
 * Gives every edge of gridGraph a shape string made of the characters ^, >, _, < and +, and a
 * length weight, then passes both to a THS run that fills an integer coordinate map and reports a
 * bend count. CE must be called before NE, because it sets both gridGraph and underlyingGraph; the
 * incoming, outgoing, reverse_edge, bounds, nodes and e_components maps are read during NE and
 * should also be set first. NE creates its working maps from underlyingGraph, fills them through
 * AssignShapes and AssignEdgeLengths, runs THS, passes the coordinates to gridGraph and returns
 * the maps to underlyingGraph at the end.
 */
namespace A {
	using System;
	using System.Text;
	
	internal class DBC : NHS {
		/// <summary>
		/// Length weights used by AssignEdgeLengths: blm (700), bln (500), blo (5) and bll (1),
		/// checked in that order.
		/// </summary>
		public const int bll = 1;
		public const int blm = 700;
		public const int bln = 500;
		public const int blo = 5;
		public const int blp = 500;
		public const int blq = 5000;
		public const int F = 0;
		public const int V = 1;
		
		protected FZE underlyingGraph;
		protected KGS gridGraph;
		protected OBE bounds;
		protected bool use_reverse_edges;
		
		private ABC e_components;
		private XBE incoming, outgoing, reverse_edge;
		private IEE nodes;
		private SGS edge_bend_order;
		private int numberOfBends;
		
		internal XBE edgeBackEsterPx;
		
		protected DGS directedEdgeMinimizer;
		
		private bool upside_down;
		
		public DBC():base() { //use directed edge minimizer as default
			edge_bend_order = SGS.bda;
			edgeBackEsterPx = null;
			directedEdgeMinimizer = new JGS();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(SGS p) {
			edge_bend_order = p;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool S(){
			return upside_down;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(bool b){
			upside_down = b;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void CE(KGS andOrthogonalGraph) {
			gridGraph = andOrthogonalGraph;
			// underlyingGraph is always taken from the same KGS through Q(), so the two fields
			// cannot point at different graphs.
			underlyingGraph = (FZE )andOrthogonalGraph.Q();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(ABC p){
			e_components = p;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void T(XBE p){
			incoming = p;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(IEE p){
			nodes  = p;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int PE(){
			return numberOfBends;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(OBE obe){
			bounds = obe;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(XBE p){
			outgoing = p;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(XBE p){
			reverse_edge = p;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(bool p){
			use_reverse_edges  = p;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DGS P() {
			return directedEdgeMinimizer;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(DGS p){
			directedEdgeMinimizer  = p;
		}
		
		/// <summary>
		/// Call order matters here: shapes are written before THS runs, first_node is chosen after
		/// THS has run, and the working maps are returned to underlyingGraph only after gridGraph
		/// has used int_coords.
		/// </summary>
		public virtual void NE(){
			XBE e_heights = underlyingGraph.BC();
			XBE e_lengths = underlyingGraph.BC();
			AGS gg = (AGS )gridGraph.M();
			EUS o = new ZXS (gg, incoming,outgoing,e_heights,e_lengths);
			// o is registered with gg for the whole run and removed by gg.S(o) below, after
			// gridGraph has finished with the coordinates.
			gg.P(o);
			// AssignShapes writes a true/false flag for each edge into e_heights through U and
			// stores shapes in gridGraph; algo later reads both.
			AssignShapes(e_heights);
			AssignEdgeLengths(e_lengths);
			MBC minFlowData = new MBC();
			minFlowData.S(gridGraph);
			minFlowData.S(e_components);
			IEE node_cursor = underlyingGraph.XS();
			minFlowData.S(node_cursor);
			
			THS algo = new THS();
			algo.L(upside_down);
			algo.CE(gridGraph);
			// e_lengths is the same map that AssignEdgeLengths filled, passed through its OBE
			// view.
			algo.S((OBE)e_lengths); 
			algo.S(node_cursor);
			algo.P(e_heights);
			
			algo.S( use_reverse_edges);
			((PHS)algo).S(directedEdgeMinimizer);
			XBE int_coords = underlyingGraph.BC();
			algo.S(int_coords);
			algo.NE();
			// Starts from underlyingGraph.RS and replaces it with the first edge that
			// IsStartCandidate accepts and whose shape after THS is exactly "^"; if no edge
			// matches, RS is kept.
			ABE first_node = underlyingGraph.RS;
			for (YBE ec = underlyingGraph.ZS(); ec.O; ec.G()) {
				ABE e = ec.PE;
				string shape = gridGraph.L(e);
				if (IsStartCandidate(e) && shape != null && shape.Equals("^")) {
					first_node = e;
					break;
				}
			}
			gridGraph.S(int_coords, first_node, edge_bend_order);
			gridGraph.T();
			// numberOfBends is only meaningful after NE has run; before that, PE returns 0.
			numberOfBends = algo.PE();
			gridGraph.D();
			gg.S(o);
			// The three edge maps and the node map were created from underlyingGraph at the start
			// of NE and are handed back only here, after their last use.
			underlyingGraph.SC(int_coords);
			underlyingGraph.SC(e_lengths);
			underlyingGraph.SC(e_heights);
			underlyingGraph.EC(node_cursor);
		}
		
		private bool IsStartCandidate(ABE e) {
			// An edge qualifies when outgoing does not hold for it and its e_components value is
			// non-zero, which means kind one, kind two or any other non-zero value.
			return (!outgoing.M(e)) && (e_components.S(e)!=0);
		}
		private bool IsKindOne(ABE e) {
			return (e_components.S(e)==1);
		}
		private bool IsKindTwo(ABE e) {
			return (e_components.S(e)==2);
		}
		private bool IsKindOneOrTwo(ABE e) {
			return (e_components.S(e)==1 || e_components.S(e)==2);
		}
		private bool IsIncoming(ABE e) {
			ABE r = gridGraph.D(e);
			// Checks both e and its gridGraph.D partner, so the answer is the same from either
			// side of the pair.
			return (incoming.M(e) || incoming.M(r));
		}
		private bool IsReversed(ABE e) {
			ABE r = gridGraph.D(e);
			return (reverse_edge.M(e) || reverse_edge.M(r));
		}
		
		/// <summary>
		/// Assigns the length weight of each edge.
		/// </summary>
		private void AssignEdgeLengths(XBE edge_lengths) {
			// The first matching rule wins: for example, an incoming edge that is also kind one
			// gets 700, not 500.
			for (YBE ec = underlyingGraph.ZS(); ec.O; ec.G()) {
				ABE e = ec.PE;
				if (IsIncoming(e)) {
					edge_lengths.G(e, blm);
				}
				else if (IsKindOneOrTwo(e)) {
					edge_lengths.G(e, bln);
				}
				else if (bounds.M(e) || bounds.M(gridGraph.D(e))) {
					edge_lengths.G(e, blo);
				}
				else {
					edge_lengths.G(e, bll);
				}
			}
		}
		
		/// <summary> 
		/// Assigns the shapes of the edges around nodes and crossings
		/// and marks the edges whose shape contains a bend.
		/// </summary>
		private void AssignShapes( XBE edge_shapes ) {
			
			// Both arrays are indexed by e.U. edge_shapes1 holds the shape written for an edge,
			// and edge_shapes2 holds KGS.S of that shape, stored at the index of the edge's
			// gridGraph.D partner.
			String[] edge_shapes1 = new String[underlyingGraph.ES];
			String[] edge_shapes2 = new String[underlyingGraph.ES];
			
			for (REE nc = underlyingGraph.IS(); nc.O; nc.G()) {
				KSE c = nc.RE;
				if (gridGraph.Z(c)) {
					continue;
				}
				
				// Upper side: edges are walked around c starting at e_components.P(c), and only
				// kind-one edges affect the count and the median.
				ABE first = e_components.P(c);
				if (first != null) {
					int upper_median = -1;
					IES upper_reversed = new IES();
					int upper_count = 0;
					YBE upper_edges = c.JE(first);
					for (int i = 0; i < upper_edges.CE; i++) {
						ABE e = upper_edges.PE;
						if (IsKindOne(e)) {
							// upper_count ends as the index of the last kind-one edge, so edges
							// between kind-one edges are counted too. If there is no kind-one
							// edge, the increment below makes it 1.
							upper_count = i;
							if (IsIncoming(e)) {
								upper_median = i;
							}
							if (IsReversed(e)) {
								upper_reversed.M(i);
							}
						}
						upper_edges.LE();
					}
					upper_count++;
					// The median is, in order of preference: the last incoming kind-one edge, then
					// the middle reversed one (the lower middle when the count is even), then
					// upper_count / 2. With no incoming or reversed edges, 4 edges give median 2
					// and 3 give median 1.
					if (upper_median < 0) {
						if (upper_reversed.Count > 0) {
							int index = (upper_reversed.Count - 1) / 2;
							upper_median = MAC.P((IConvertible)upper_reversed.NS(index));
						}
						else {
							upper_median = upper_count / 2;
						}
					}
					
					upper_edges = c.JE(first);
					for (int i = 0; i < upper_count; i++) {
						ABE e = upper_edges.PE;
						string shape = null;
						// Edges before the median bend left and edges after it bend right. When c
						// is in nodes, every edge except a median on an odd count bends, so an
						// even count has no straight median.
						if (i < upper_median) {
							if (nodes.M(c)) {
								shape = "<^";
							}
							else if (IsKindOne(e)) {
								shape = "^<^";
							}
							else {
								shape = "^<+";
							}
							edge_shapes.U(e, true);
						}
						else if (i == upper_median) {
							if (nodes.M(c) && upper_count % 2 != 1) {
								shape = "<^";
								edge_shapes.U(e, true);
							}
							else {
								shape = IsKindOne(e) ? "^" : "^+";
								edge_shapes.U(e, false);
							}
						}
						else {
							if (nodes.M(c)) {
								shape = ">^";
							}
							else if (IsKindOne(e)) {
								shape = "^>^";
							}
							else {
								shape = "^>+";
							}
							edge_shapes.U(e, true);
						}
						edge_shapes1[e.U] = shape;
						// The partner entry makes both ends of the pair agree, and the consistency
						// check below depends on this.
						edge_shapes2[gridGraph.D(e).U] = KGS.S(shape);
						upper_edges.LE();
					}
				}
				
				// The lower side mirrors the upper side, using kind-two edges, the _ characters
				// and swapped bend directions starting from e_components.S(c).
				ABE last = e_components.S(c);
				if (last == null) {
					continue;
				}
				
				int lower_median = -1;
				IES lower_reversed = new IES();
				int lower_count = 0;
				bool several_incoming = false;
				YBE lower_edges = c.JE(last);
				for (int i = 0; i < lower_edges.CE; i++) {
					ABE e = lower_edges.PE;
					if (IsKindTwo(e)) {
						lower_count = i;
						if (IsIncoming(e)) {
							// When more than one incoming edge is seen, the incoming choice is
							// dropped in favour of the middle position.
							if (lower_median != -1) {
								several_incoming = true;
							}
							lower_median = i;
						}
						if (IsReversed(e)) {
							lower_reversed.M(i);
						}
					}
					lower_edges.LE();
				}
				lower_count++;
				if (lower_median >= 0) {
					if (several_incoming) {
						lower_median = (lower_count - 1) / 2;
					}
				}
				else {
					// Unlike the upper side, the fallback is (lower_count - 1) / 2, so 4 edges
					// give median 1 here, compared with 2 above.
					lower_median = (lower_count - 1) / 2;
					if (lower_reversed.Count > 0) {
						int index = (lower_reversed.Count - 1) / 2;
						lower_median = MAC.P((IConvertible)lower_reversed.NS(index));
					}
				}
				
				lower_edges = c.JE(last);
				for (int i = 0; i < lower_count; i++) {
					ABE e = lower_edges.PE;
					string shape = null;
					if (i < lower_median) {
						if (nodes.M(c)) {
							shape = ">_";
						}
						else if (IsKindTwo(e)) {
							shape = "_>_";
						}
						else {
							shape = "_>+";
						}
						edge_shapes.U(e, true);
					}
					else if (i == lower_median) {
						if (nodes.M(c) && lower_count % 2 != 1) {
							shape = ">_";
							edge_shapes.U(e, true);
						}
						else {
							shape = IsKindTwo(e) ? "_" : "_+";
							edge_shapes.U(e, false);
						}
					}
					else {
						if (nodes.M(c)) {
							shape = "<_";
						}
						else if (IsKindTwo(e)) {
							shape = "_<_";
						}
						else {
							shape = "_<+";
						}
						edge_shapes.U(e, true);
					}
					edge_shapes1[e.U] = shape;
					edge_shapes2[gridGraph.D(e).U] = KGS.S(shape);
					lower_edges.LE();
				}
			}
			
			// shapes of the edges at crossings
			for (REE nc = underlyingGraph.IS(); nc.O; nc.G()) {
				KSE c = nc.RE;
				ABE first = e_components.P(c);
				// Only nodes where gridGraph.Z holds and that have a start edge get the fixed
				// four-edge pattern. Any other edge count throws an exception instead of producing
				// partial shapes.
				if (gridGraph.Z(c) && first != null) {
					YBE adjecent = c.JE(first);
					if (adjecent.CE != 4) {
						throw new System.Exception("Node "+c+" is not a crossing!!");
					}
					ABE e0 = adjecent.PE;
					edge_shapes.U(e0, false);
					adjecent.LE(); //goto next edge at the node
					ABE e1 = adjecent.PE;
					edge_shapes.U(e1, false);
					adjecent.LE();
					ABE e2 = adjecent.PE;
					edge_shapes.U(e2, false);
					adjecent.LE();
					ABE e3 = adjecent.PE;
					edge_shapes.U(e3, false);
					
					// If e1 is not kind one, only e0 and e2 get shapes, and e1 and e3 are left
					// unset. Otherwise whether e1 is incoming decides which pair bends, as in the
					// two patterns below.
					if (!IsKindOne(e1)) {
						edge_shapes1[ e0.U] = "^";
						edge_shapes1[ e2.U] = "_";
						edge_shapes2[gridGraph.D(e0).U] = KGS.S(edge_shapes1[ e0.U]);
						edge_shapes2[gridGraph.D(e2).U] = KGS.S(edge_shapes1[ e2.U]);
					}
					else {
						if (!IsIncoming(e1)) {
							edge_shapes1[ e0.U] = "^";
							edge_shapes1[ e1.U] = ">^";
							edge_shapes1[ e2.U] = "_";
							edge_shapes1[ e3.U] = "<_";
						}
						else {
							edge_shapes1[ e0.U] = "<^";
							edge_shapes1[ e1.U] = "^";
							edge_shapes1[ e2.U] = ">_";
							edge_shapes1[ e3.U] = "_";
						}
						edge_shapes2[gridGraph.D(e0).U] = KGS.S(edge_shapes1[ e0.U]);
						edge_shapes2[gridGraph.D(e1).U] = KGS.S(edge_shapes1[ e1.U]);
						edge_shapes2[gridGraph.D(e2).U] = KGS.S(edge_shapes1[ e2.U]);
						edge_shapes2[gridGraph.D(e3).U] = KGS.S(edge_shapes1[ e3.U]);
					}
				}
			}
			
			// combine the shapes given from both ends of each edge
			for (YBE ec = underlyingGraph.ZS(); ec.O; ec.G()) {
				ABE e = ec.PE;
				int n = e.U;
				// Each edge's final shape is its own entry followed by the entry written from its
				// partner's end. Edges with neither entry keep whatever shape gridGraph already
				// held.
				if (edge_shapes1[n] != null && edge_shapes2[n] != null) {
					gridGraph.S(e, edge_shapes1[n] + edge_shapes2[n]);
				}
				else if (edge_shapes1[n] != null) {
					gridGraph.S(e, edge_shapes1[n]);
				}
				else if (edge_shapes2[n] != null) {
					gridGraph.S(e, edge_shapes2[n]);
				}
			}
			
			// each shape must be the reverse of the shape of its reverse edge
			for (YBE ec = underlyingGraph.ZS(); ec.O; ec.G()) {
				ABE e = ec.PE;
				if (gridGraph.L(e) != null) {
					if (gridGraph.L(gridGraph.D(e)) == null) {
						throw new System.Exception("Reverse shape of "+e+" is null !");
					}
					if (!gridGraph.L(e).Equals(KGS.S(gridGraph.L(gridGraph.D(e))))) {
						throw new System.Exception("Reverse shape of "+e+" shape: "+gridGraph.L(e)+" = "+gridGraph.L(gridGraph.D(e)));
					}
				}
			}
			
			// Every shape stored in gridGraph is followed by gridGraph.T on the same edge, and the
			// later loops and helper S keep this pairing.
			for (YBE ec = underlyingGraph.ZS(); ec.O; ec.G()) {
				ABE e = ec.PE;
				string shape = gridGraph.L(e);
				if (shape != null) {
					shape = NormalizeShape(shape);
					gridGraph.S(e, shape);
					gridGraph.T(e);
				}
			}
			
			// straighten the edges at crossings where all four edges bend the same way
			for (REE nc = underlyingGraph.IS(); nc.O; nc.G()) {
				KSE c = nc.RE;
				if (gridGraph.Z(c)) {
					YBE around = c.JE();
					ABE e0 = around.PE;
					string s0 = gridGraph.L(e0);
					around.LE();
					ABE e1 = around.PE;
					string s1 = gridGraph.L(e1);
					around.LE();
					ABE e2 = around.PE;
					string s2 = gridGraph.L(e2);
					around.LE();
					ABE e3 = around.PE;
					string s3 = gridGraph.L(e3);
					// IsBent checks only the first two characters of each shape, so all four edges
					// must start with a turn in the same direction before each shape is rewritten
					// through MAC.S and its e_heights flag is cleared.
					if (AllBent(1, s0, s1, s2, s3) || AllBent(0, s0, s1, s2, s3)) {
						gridGraph.S(e0, MAC.S(s0, 1));
						gridGraph.T(e0);
						edge_shapes.U(e0, false);
						gridGraph.S(e1, MAC.S(s1, 1));
						gridGraph.T(e1);
						edge_shapes.U(e1, false);
						gridGraph.S(e2, MAC.S(s2, 1));
						gridGraph.T(e2);
						edge_shapes.U(e2, false);
						gridGraph.S(e3, MAC.S(s3, 1));
						gridGraph.T(e3);
						edge_shapes.U(e3, false);
					}
				}
			}
			
			// merge double bends depending on whether the ends are crossings
			for (YBE ec = underlyingGraph.ZS(); ec.O; ec.G()) {
				ABE e = ec.PE;
				string shape = gridGraph.L(e);
				if (shape == null) {
					continue;
				}
				// The patterns to merge depend on whether gridGraph.Z holds at e.O, e.G, both or
				// neither. Both S calls test the unchanged shape, and since a shape can match at
				// most one pattern, at most one replacement happens.
				if (gridGraph.Z(e.O) && gridGraph.Z(e.G)) {
					S(e, shape, "<_<", "<");
					S(e, shape, ">_>", ">");
				}
				else if (gridGraph.Z(e.O)) {
					S(e, shape, "<_<_", "<_");
					S(e, shape, ">_>_", ">_");
				}
				else if (gridGraph.Z(e.G)) {
					S(e, shape, "_<_<", "_<");
					S(e, shape, "_>_>", "_>");
				}
				else {
					S(e, shape, "_<_<_", "_<_");
					S(e, shape, "_>_>_", "_>_");
				}
			}
		}
		
		/// <summary>
		/// Replaces the shape only when it equals opShape exactly. Substrings are not matched, so
		/// "&lt;_&lt;_" does not match "&lt;_&lt;".
		/// </summary>
		protected virtual void S(ABE node, string shape1, string opShape, string newShape) {
			if (shape1.Equals(opShape)) {
				gridGraph.S(node, newShape);
				gridGraph.T(node);
			}
		}
		
		private bool AllBent(int dirX, string shape0, string shape1, string shape2, string shape3) {
			return IsBent(dirX, shape0) && IsBent(dirX, shape1) && IsBent(dirX, shape2) && IsBent(dirX, shape3);
		}
		
		/// <summary>
		/// Returns false for null, for strings shorter than two characters and for a leading '+'.
		/// </summary>
		private bool IsBent(int dirX, string E) {
			if (E != null){
				if (E.Length >= 2){
					
					char shape1 = E[0];
					char shape2 = E[1];
					if (shape1 == '+'){
						return false;
					}
					// The directions repeat twice so that IndexOf(shape2, index1) finds the next
					// occurrence at or after shape1 and wraps past '<'. For example, "<^" gives 3
					// and 4, a difference of 1, while "^<" gives 0 and 3, a difference of 3.
					string maps = "^>_<^>_<";
					int index1 = (maps.IndexOf(shape1));
					int index2 = maps.IndexOf(shape2, index1);
					
					// dirX 1 accepts a difference of 1, where the second character follows the
					// first in the order ^ > _ <. Any other dirX accepts a difference of 3, where
					// the second character comes just before the first.
					if (dirX == 1){
						return (index2 - index1) == 1;
					}
					return (index2 - index1) == (3);
				}
			}
			return false;
		}
		
		/// <summary> 
		/// Collapses repeated characters of a shape, keeping every '&lt;' and '&gt;'.
		/// </summary>
		private string NormalizeShape(string shape) {
			StringBuilder result = new StringBuilder();
			char last = ' ';
			for (int n = 0; n < shape.Length; n++) {
				char current = shape[ n ];
				// A character is dropped only when it repeats the one just before it and is
				// neither '<' nor '>'. For example, "^^<<__" becomes "^<<_".
				if (current == '>' || current == '<' || current != last){
					result.Append(current);
				}
				last = current;
			}
			return result.ToString();
		}
	}
}
