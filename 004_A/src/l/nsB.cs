/*
 * Replaces each cluster node of a planar graph with a ring of new split nodes, then builds a niK
 * result over the changed graph. The constructor adds per-edge maps under G (only when an sB.Y
 * provider exists) and r. sg then splits clusters through the Avm visitor, fills those maps for
 * the ring edges, and attaches listeners that keep the maps filled when result splits or merges
 * edges. sw must follow sg and undoes this setup.
 */
namespace l {
	internal sealed class nsB : Ka {
		public static readonly string G = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		public static readonly string r = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";
		private niC planar;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private niH tree;
		private niK result;
		private DD insetsProvider;
		private Ds insetsMap, ownerMap;
		private nOC insetsListener;
		private nOC ownerListener;
		/// <summary>
		/// insetsMap stays null unless the graph carries an sB.Y provider, and every later insets
		/// step checks for that; the owner map under r is always created.
		/// </summary>
		public nsB(niC planarGraph, De edges) {
			planar = planarGraph;
			S = edges;
			graph = planarGraph.d();
			insetsProvider = graph.nO(sB.Y);
			if (insetsProvider != null) {
				insetsMap = graph.EM();
				graph.X(G, insetsMap);
			}
			ownerMap = graph.EM();
			graph.X(r, ownerMap);
			tree = planarGraph.e();
		}
		public void s(niK value) {
		}
		public void t(int value) {
		}
		/// <summary>
		/// result is built only after the tree walk, so it is made from the graph that has split
		/// nodes in place of clusters. Each edge is paired with planar.J(edge).
		/// </summary>
		public void sg() {
			nig.u(planar, S);
			planar.I();
			nie.k(new Avm(this), tree);
			planar.Z();
			result = new niK(planar.d());
			Di edges = planar.d().EC();
			while (edges.r) {
				Dp edge = edges.T;
				Dp reverse = planar.J(edge);
				result.v(edge, reverse);
				if (planar.G(edge)) {
					result.S(edge);
				}
				edges.e();
			}
			DM nodes = graph.Eu();
			while (nodes.r) {
				DH node = nodes.c;
				if (planar.TM(node) || planar.TD(node)) {
					result.Tg(node);
				}
				nodes.e();
			}
			result.S();
			if (insetsMap != null) {
				insetsListener = new Avb(insetsMap);
				result.b(insetsListener);
			}
			ownerListener = new Avw(ownerMap);
			result.b(ownerListener);
			// result.d starts from the first adjacent edge of the node held by the tree's root
			// component.
			niM root = (niM) tree.gy().it().t;
			Dp first = planar.Qz(root.a()).u().T;
			result.d(result.Y(first));
		}
		public niK u() {
			return result;
		}
		/// <summary>
		/// Needs sg to have run first, since it calls result.G() and removes listeners from result.
		/// </summary>
		public void sw() {
			if (insetsMap != null) {
				graph.nr(insetsMap);
			}
			if (insetsListener != null) {
				result.a(insetsListener);
			}
			if (ownerListener != null) {
				result.a(ownerListener);
			}
			graph.nr(ownerMap);
			result.G();
			nOj.P(planar, S);
		}
		private sealed class Avm : nii {
			private readonly nsB owner;
			internal Avm(nsB splitter) {
				owner = splitter;
			}
			/// <summary>
			/// Leaves the graph unchanged for tree nodes where ix() or iw() holds and for clusters
			/// with no edges in planar.Ti.
			/// </summary>
			public void QR(niO treeNode) {
				if (treeNode.ix()) {
					return;
				}
				if (treeNode.iw()) {
					return;
				}
				niM component = (niM) treeNode;
				DH cluster = component.a();
				De clusterEdges = owner.planar.Ti(cluster);
				if (clusterEdges.i == 0) {
					return;
				}
				DO ringNodes = new DO();
				Di cursor = clusterEdges.u();
				((ng) cursor).T();
				// next is swapped if needed so that its A end is not the cluster, with nextReverse
				// as its partner. All four edges then move from the cluster to a new split node:
				// edge and next start there, and reverse and nextReverse end there.
				while (cursor.r) {
					Dp edge = cursor.T;
					Dp reverse = owner.planar.J(edge);
					Dp next = owner.planar.Qz(edge);
					Dp nextReverse;
					if (next.A != cluster) {
						nextReverse = owner.planar.J(next);
					} else {
						nextReverse = next;
						next = owner.planar.J(next);
					}
					DH splitNode = owner.graph.F();
					owner.planar.TC(splitNode);
					owner.graph.f(edge, splitNode, edge.A);
					owner.graph.f(next, splitNode, next.A);
					owner.graph.f(reverse, reverse.d, splitNode);
					owner.graph.f(nextReverse, nextReverse.d, splitNode);
					De splitEdges = owner.planar.Qz(splitNode);
					splitEdges.U(edge);
					splitEdges.U(next);
					ringNodes.U(splitNode);
					cursor.U();
				}
				Dg clusterInsets = null;
				if (owner.insetsProvider != null) {
					clusterInsets = DT.aT(owner.insetsProvider.l(cluster));
				}
				// Each ring node is joined from the one before it, starting from ringNodes.m().
				// Each ring edge and its planar.Od reverse are owned by the cluster and get its
				// insets when a provider exists. Example: three split nodes give three ring edges
				// plus three reverses.
				De ringEdges = new De();
				DH previous = ringNodes.m();
				DM ring = ringNodes.P();
				while (ring.r) {
					DH current = ring.c;
					Dp ringEdge = owner.graph.U(previous, current);
					if (owner.insetsProvider != null) {
						owner.insetsMap.U(ringEdge, clusterInsets);
					}
					owner.planar.Oc(ringEdge);
					owner.ownerMap.U(ringEdge, cluster);
					Dp reverseEdge = owner.planar.Od(ringEdge);
					owner.planar.Oc(reverseEdge);
					owner.ownerMap.U(reverseEdge, cluster);
					owner.planar.l().S(reverseEdge);
					ringEdges.U(ringEdge);
					De adjacent = owner.planar.Qz(previous);
					owner.planar.E(previous, adjacent.m(), ringEdge);
					adjacent = owner.planar.Qz(current);
					owner.planar.E(current, adjacent.P(), reverseEdge);
					previous = current;
					ring.e();
				}
				owner.planar.OD(cluster, ringEdges);
				owner.graph.z(cluster);
			}
		}
		internal sealed class Avb : nOC {
			internal Ds W;
			internal Avb(Ds map) {
				W = map;
			}
			/// <summary>
			/// Edge parts produced by a split copy the original's mapped value. A merged edge takes
			/// the first part's mapped value.
			/// </summary>
			public void sO(Dp original, Dp[] parts) {
				for (int index = 0; index < parts.Length; index++) {
					W.U(parts[index], W.l(original));
				}
			}
			public void sM(Dp[] parts, Dp merged) {
				W.U(merged, W.l(parts[0]));
			}
			public void Di(Dp edge, nif[] first, nif[] second) {
			}
			public void DO(Dp edge, nif[] first, nif[] second) {
			}
		}
		/// <summary>
		/// Copies values the same way Avb does, but on the owner map, so the parts of a split ring
		/// edge keep their cluster.
		/// </summary>
		internal sealed class Avw : nOC {
			internal Ds S;
			internal Avw(Ds map) {
				S = map;
			}
			public void sO(Dp original, Dp[] parts) {
				for (int index = 0; index < parts.Length; index++) {
					S.U(parts[index], S.l(original));
				}
			}
			public void sM(Dp[] parts, Dp merged) {
				S.U(merged, S.l(parts[0]));
			}
			public void Di(Dp edge, nif[] first, nif[] second) {
			}
			public void DO(Dp edge, nif[] first, nif[] second) {
			}
		}
	}
}
