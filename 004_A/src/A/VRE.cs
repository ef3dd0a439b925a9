namespace A {
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	
	internal class VRE {
		
		private WRE source;
		
		private Graph graph;
		
		private WGE tree;
		
		public VRE(WRE data) {
			source = data;
			graph = source.Q();
			tree = source.W();
		}
		
		/// <summary> Returns the edges of the given graph for which a circle
		/// has been found.
		/// </summary>
		public static UB T(WRE data) {
			VRE c = new VRE(data);
			return c.T();
		}
		
		/// <summary> Returns the edges of the graph for which a circle
		/// has been found.
		/// </summary>
		public virtual UB T() {
			// Collects every edge for which a circle was built; source.U and source.O bracket the
			// whole pass.
			UB retval = new UB();
			source.U();
			HH[] edges = graph.YE();
			for (int i = 0; i < edges.Length; i++) {
				if (this.T(edges[i]) != null)
					retval.G(edges[i]);
			}
			source.O();
			return retval;
		}
		
		/// <summary> Determines a circle that closes the given edge. Returns null if
		/// no such circle can be found.
		/// </summary>
		public virtual UB T(HH edge) {
			// Edges already removed from the graph are skipped, so an edge and its reverse are
			// handled only once.
			if (!graph.WE(edge)) {
				return null;
			}
			if (source.S(edge)) {
				edge = source.R(edge);
			}
			HH reverse = source.R(edge);
			JGE min = tree.T(edge.M);
			JGE omin = tree.T(edge.L);
			// End nodes that are siblings under one tree parent yield no circle.
			if (KGE.U(min, omin)) {
				return null;
			}
			MH toDo = new MH();
			UB circle = new UB();
			source.T(edge, circle);
			// Lifts the deeper node until both sides are at equal depth, remembering the nodes on
			// its path.
			while (omin.K() > min.K()) {
				toDo.UU(omin);
				omin = (JGE) omin.Q();
			}
			HH previous = null;
			HH last = null;
			// Walks both sides up to the common parent, adding edges on the min side in order and
			// pushing the other side's nodes so they can be added later in reverse.
			while (!KGE.U(min, omin)) {
				JGE parent = (JGE) min.Q();
				HH created = graph.RU(min.T(), parent.T());
				source.Z(created);
				IB faceData = circle.S(created);
				source.T(created, faceData);
				source.O(created, edge);
				if (previous != null)
					source.T(previous, created);
				if (min.K() == omin.K()) {
					toDo.UU(omin);
					omin = (JGE) omin.Q();
				}
				previous = created;
				min = parent;
			}
			// The stacked nodes are popped so the second half of the circle runs back down to the
			// original target.
			toDo.UU(omin);
			while (!toDo.L) {
				omin = (JGE) toDo.TU();
				HH created = graph.RU(min.T(), omin.T());
				source.Z(created);
				IB faceData = circle.S(created);
				source.T(created, faceData);
				source.O(created, edge);
				source.T(created, last);
				if (previous != null && last == null)
					source.T(previous, created);
				last = created;
				previous = created;
				min = omin;
			}
			source.T(edge.M, edge, circle.XE());
			source.T(edge.L, reverse, source.R(circle.HE()));
			// The edge and its reverse are removed once the circle replaces them.
			graph.PU(edge);
			graph.PU(reverse);
			return circle;
		}
	}
}
