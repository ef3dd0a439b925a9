using Graph=zaldaNia.jalsaTro.Algorithms.Graph;
namespace m {
	sealed class eWH {
		private eWH() {}
		
		/// <summary> Returns a copy of the positions registered for the given edge.
		/// </summary>
		/// <param name="graph">graph the Graph to work with
		/// </param>
		/// <param name="n">n the edge to investigate
		/// </param>
		/// <param name="forward">forward true for the first kind of positions, else the second kind
		/// </param>
		/// <returns> a copy of the positions or <code>null</code> if there are none
		/// </returns>
		public static WG v(Graph graph,Wv n,bool forward) {
			object key = forward ? DL.E : DL.jv;
			WH positions = graph.Pt(key);
			WG ret = null;
			if (positions != null) {
				ret = (WG) positions.U(n);
				if (ret != null) {
					// The stored list is copied so that changes by the caller do not reach the
					// graph's data.
					ret = new Wz(ret);
				}
			}
			return ret;
		}
		
		/// <summary> Replaces both given collections by a single position each, such
		/// that the directions of the two positions don't overlap.
		/// </summary>
		/// <param name="graph">the graph
		/// </param>
		/// <param name="n">the edge
		/// </param>
		/// <param name="north">the first collection of positions
		/// </param>
		/// <param name="south">the second collection of positions
		/// </param>
		public static void q(TK graph,Wv n,WG north,WG south) {
			// Edges for which n.m is false are left untouched.
			if (!n.m) {
				return ;
			}
			if (north == null) {
				north = new Wz(1);
			}
			DL fromNorth = north.k ? DL.w(De.k) : (DL) north.g().y();
			if (south == null) {
				south = new Wz(1);
			}
			DL fromSouth = south.k ? DL.w(De.k) : (DL) south.g().y();
			// When the two ends share a direction, the shared ones are removed from the side that
			// has more of them.
			if (shareDirection(fromNorth, fromSouth)) {
				bool[] ns = decode((int) fromNorth.V);
				bool[] we = decode((int) fromSouth.V);
				if (countSet(ns) <= countSet(we)) {
					// remove shared directions from the larger group
					for (int i = 0; i < ns.Length; i++) {
						if (ns[i] && we[i]) {
							we[i] = false;
						}
					}
					// If the larger side lost every direction, it takes the neighbour of the first
					// remaining one from the other side, so each side keeps at least one.
					if (countSet(we) == 0) {
						for (int i = 0; i < ns.Length; i++) {
							if (ns[i]) {
								int next = (i + 1) % ns.Length;
								we[next] = true;
								ns[next] = false;
								break;
							}
						}
					}
				} else {
					for (int i = 0; i < we.Length; i++) {
						if (ns[i] && we[i]) {
							ns[i] = false;
						}
					}
					if (countSet(ns) == 0) {
						for (int i = 0; i < we.Length; i++) {
							if (we[i]) {
								int previous = (we.Length + i - 1) % we.Length;
								ns[previous] = true;
								we[previous] = false;
								break;
							}
						}
					}
				}
				fromNorth = withDirections(fromNorth, encode(ns));
				fromSouth = withDirections(fromSouth, encode(we));
			}
			north.Clear();
			north.Add(fromNorth);
			south.Clear();
			south.Add(fromSouth);
		}
		
		/// <summary>
		/// Slot order 0..3 maps to bits 1, 4, 2, 8; encode and decode must stay the exact inverse
		/// of each other.
		/// </summary>
		private static int encode(bool[] ns) {
			int ret = 0;
			if (ns[0]) {
				ret |= 1;
			}
			if (ns[1]) {
				ret |= 4;
			}
			if (ns[2]) {
				ret |= 2;
			}
			if (ns[3]) {
				ret |= 8;
			}
			return ret;
		}
		
		private static bool[] decode(int i) {
			bool[] ns = new bool[4];
			if ((i & 1) != 0) {
				ns[0] = true;
			}
			if ((i & 4) != 0) {
				ns[1] = true;
			}
			if ((i & 2) != 0) {
				ns[2] = true;
			}
			if ((i & 8) != 0) {
				ns[3] = true;
			}
			return ns;
		}
		
		private static int countSet(bool[] ns) {
			int ret = 0;
			for (int j = 0; j < ns.Length; j++) {
				if (ns[j]) {
					ret++;
				}
			}
			return ret;
		}
		
		private static bool shareDirection(DL newPos,DL other) {
			if (newPos.q(De.u) && other.q(De.u)) {
				return true;
			}
			if (newPos.q(De.E) && other.q(De.E)) {
				return true;
			}
			if (newPos.q(De.V) && other.q(De.V)) {
				return true;
			}
			if (!newPos.q(De.B)) {
				return false;
			}
			return other.q(De.B);
		}
		
		private static DL withDirections(DL orig,int dirs) {
			if (orig.L) {
				return DL.H(orig.y, orig.w, (De)dirs, orig.H);
			}
			else {
				return DL.c((De)dirs, orig.H);
			}
		}
		
		/// <summary> Adds the position of the given edge at one of its ends to pos.</summary>
		public static WG T(TK graph,Wv n,WG pos,bool positiveDirection) {
			xW dir;
			ex p3d;
			if (positiveDirection) {
				dir = xW.q(graph, n);
				p3d = graph.PK(n).T;
			} else {
				dir = xW.N(graph, n);
				p3d = graph.PK(n).g;
			}
			if (dir == null) {
				return pos;
			}
			DL dlpos = DL.p(dir);
			// Only for this kind of direction is the end point's location carried into the
			// position.
			if (dir.G) {
				p3d = positiveDirection ? graph.PK(n).T : graph.PK(n).g;
				dlpos = DL.H(p3d.y, p3d.w, dlpos.V);
			}
			if (pos == null) {
				pos = new Wz(1);
			}
			pos.Add(dlpos);
			return pos;
		}
	}
}
