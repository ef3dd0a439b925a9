/*
 * Replaces cluster nodes by chains of split nodes while the orthogonal structure is built. The
 * constructor registers a border-info edge map under K and, when NH.s insets exist, an insets map
 * under p; HaH reads both. ob must run before u and od: it splits nodes through pOh, builds the
 * HNu structure and attaches listeners that keep both maps filled as edges change. od removes maps
 * and listeners and calls HWW.E.
 */
using zaldaNia.Layout;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Orthogonal
{
	/**
	* Splits cluster nodes while the orthogonal representation is built and restores them afterwards.
	*/
	internal sealed class Hao : kT {
		public static readonly string p = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		public static readonly string K = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		private Haj layout;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private Had tree;
		private HNu structure;
		private HF insets;
		private SB splitInsets;
		private SB borderInfo;
		private HNj insetsListener;
		private HNj borderInfoListener;

		public Hao(Haj layout, SW clusterNodes) {
			this.layout = layout;
			D = clusterNodes;

			graph = layout.d();
			insets = graph.gJ(NH.s);
			if (insets != null) {
				// save insets, needed for split edges, because two edges to the same cluster node can now have different insets
				splitInsets = graph.Rf();
				graph.Q(p, splitInsets);

			}
			borderInfo = graph.Rf();
			graph.Q(K, borderInfo);

			tree = layout.e();
		}

		public void s(HNu value) {
		}

		public void t(int value) {
		}

		public void ob() {
			HaF.j(layout, D);
			layout.XX();
			HaX.D(new Hao.pOh(this), tree);
			layout.Xd();
			structure = new HNu(layout.d());

			// Each edge is paired with layout.EM(e); edges for which layout.D holds are also
			// passed to Hn.
			for (SH it = layout.d().RC(); it.m; it.J()) {
				HZ e = it.s;
				HZ reverse = layout.EM(e);
				structure.x(e, reverse);
				if (layout.D(e)) {
					structure.Hn(e);
				}
			}

			for (So nodes = graph.Rt(); nodes.m; nodes.J()) {
				SN node = nodes.w;
				if (layout.JW(node) || layout.Jv(node)) {
					structure.Jl(node);
				}
			}

			structure.ji();
			if (splitInsets != null) {
				insetsListener = new pOS(splitInsets);
				structure.b(insetsListener);
			}

			borderInfoListener = new pOT(borderInfo);
			structure.b(borderInfoListener);

			// structure.d receives the Ht value of the first edge listed for the node wrapped by
			// the tree's G entry.
			Hay eind = (Hay)tree.gy().it().G;
			HZ last = layout.Jq(eind.a()).u().s;
			structure.d(structure.Ht(last));
		}

		public HNu u() {
			return structure;
		}

		public void od() {

			// Delete dependent data structures
			if (splitInsets != null) {
				graph.oX(splitInsets);
			}
			if (insetsListener != null) {
				structure.a(insetsListener);
			}
			if (borderInfoListener != null) {
				structure.a(borderInfoListener);
			}
			graph.oX(borderInfo);

			structure.D();
			HWW.E(layout, D);
		}

		internal sealed class pOS : HNj {
			internal SB map;
			internal pOS (SB values) : base() {
				map = values;
			}

			/// <summary>
			/// When one edge becomes several, each new edge inherits the old edge's value; when
			/// several become one (oM), the result takes the value of edges[0].
			/// </summary>
			public void oI(HZ edge, HZ[] edges) {
				for (int y = 0; y < edges.Length; y++) {
					map.q(edges[y], map.q(edge));
				}
			}
			public void oM(HZ[] edges, HZ edge) {
				map.q(edge, map.q(edges[0]));
			}
			public void HF(HZ edge, HaC[] first, HaC[] second) {}
			public void HI(HZ edge, HaC[] first, HaC[] second) {}
		}
		internal sealed class pOT : HNj {
			internal SB map;
			internal pOT (SB values) : base() {
				map = values;
			}

			public void oI(HZ edge, HZ[] edges) {
				for (int y = 0; y < edges.Length; y++) {
					map.q(edges[y], map.q(edge));
				}
			}
			public void oM(HZ[] edges, HZ edge) {
				map.q(edge, map.q(edges[0]));
			}
			public void HF(HZ edge, HaC[] first, HaC[] second) {}
			public void HI(HZ edge, HaC[] first, HaC[] second) {}
		}

		private sealed class pOh : HaI {
			private readonly Hao splitter;
			public void JF(Hav mhw) {
				// Entries where ix or iw holds are skipped, and so is a cluster with no inner
				// edges.
				if (mhw.ix() || mhw.iw()) {
					return;
				}
				Hay clusterNode = (Hay) (object)mhw;
				SN node = clusterNode.a();
				SW innerEdges = splitter.layout.JR(node);
				if (innerEdges.i == 0) {
					return;
				}

				SS splitNodes = new SS();

				SH it = innerEdges.u();
				it.X();

				while (it.m) {
					HZ edge = it.s;
					HZ edgeReverse = splitter.layout.EM(edge);
					HZ next = splitter.layout.Jq(edge);
					HZ nextReverse;
					// If next ends at node, next and its EM counterpart swap roles before
					// rewiring.
					if (next.L != node) {
						nextReverse = splitter.layout.EM(next);
					} else {
						nextReverse = next;
						next = splitter.layout.EM(next);
					}

					// Each inner edge gets its own split node; edge and next keep their L end,
					// their counterparts keep their j end, and edge and next are added to the
					// split node's list.
					SN splitNode = splitter.graph.i();
					splitter.layout.Jy(splitNode);
					splitter.graph.O(edge, splitNode, edge.L);
					splitter.graph.O(next, splitNode, next.L);
					splitter.graph.O(edgeReverse, edgeReverse.j, splitNode);
					splitter.graph.O(nextReverse, nextReverse.j, splitNode);
					SW splitEdges = splitter.layout.Jq(splitNode);
					splitEdges.X(edge);
					splitEdges.X(next);
					splitNodes.X(splitNode);
					it.R();
				}

				Sl nodeInsets = null;
				if (splitter.insets != null) {
					nodeInsets = SC.ET(splitter.insets.q(node));
				}

				SW chain = new SW();
				SN previous = splitNodes.h();
				// Consecutive split nodes are joined by link edges, starting from splitNodes.h().
				// Each link and its reverse get the cluster's insets, if any, and map back to node
				// in border info, which is how HaH groups them.
				for (So nodes = splitNodes.D(); nodes.m; nodes.J()) {
					SN current = nodes.w;
					HZ link = splitter.graph.X(previous, current);
					if (splitter.insets != null) {
						splitter.splitInsets.q(link, nodeInsets);
					}
					splitter.layout.EJ(link);
					splitter.borderInfo.q(link, node);
					HZ linkReverse = splitter.layout.Eg(link);
					splitter.layout.EJ(linkReverse);
					splitter.borderInfo.q(linkReverse, node);
					splitter.layout.l().Hn(linkReverse);
					chain.X(link);
					SW previousEdges = splitter.layout.Jq(previous);
					splitter.layout.G(previous, previousEdges.B(), link);
					SW currentEdges = splitter.layout.Jq(current);
					splitter.layout.G(current, currentEdges.h(), linkReverse);
					previous = current;
				}

				splitter.layout.IH(node, chain);
				splitter.graph.gI(node);
			}
			internal pOh (Hao owner) {
				splitter = owner;
			}
		}
	}
}
