/*
 * Replaces qualifying leaf nodes of a tree by rings of new nodes, then builds a BSy embedding over
 * the changed graph. The constructor always attaches a border-info map to the graph, and adds an
 * insets map when the graph has data under Sv.U; the two maps are registered under the string keys
 * B and D. Ft splits the nodes and builds the embedding, then attaches listeners that carry map
 * values onto edges the embedding replaces or merges; u returns that embedding. Fw assumes Ft has
 * run, because embedding is only assigned there.
 */
namespace M {
	using zaldaNia.jalsaTro.Algorithms;

	internal sealed class BGO : Hn {
		private BSK representation;

		private Graph graph;

		private BSn tree;

		private BSy embedding;

		private Bx insetsProvider;

		private ra insetsMap;

		private ra borderInfoMap;

		private BFK insetsListener;
		private BFK borderInfoListener;

		public void s(BSy value) {
		}

		public void t(int value) {
		}

		public BGO(BSK source, rK list) {
			representation = source;
			l = list;
			graph = source.d();
			// The insets map and its listener exist only when the graph carries data under Sv.U,
			// and every later use checks insetsMap, insetsListener or insetsProvider for null.
			insetsProvider = graph.gJ(Sv.U);
			if (insetsProvider != null) {
				insetsMap = graph.MN();
				graph.D(D, insetsMap);
			}
			// BGv reads this map back through the same key B to group ring edges by the node they
			// replaced.
			borderInfoMap = graph.MN();
			graph.D(B, borderInfoMap);
			tree = source.e();
		}

		public void Ft() {
			BSI.x(representation, l);
			representation.N();
			// Splitting happens before the embedding is created from representation.d(), so the
			// embedding is built over the graph as the visitor left it.
			BSM.h(new BGO.SplitVisitor(this), tree);
			representation.Z();
			embedding = new BSy(representation.d());
			rB edgeCursor = representation.d().Me();
			while (edgeCursor.I) {
				Bz edge = edgeCursor.x;
				Bz reverse = representation.Y(edge);
				embedding.S(edge, reverse);
				if (representation.Q(edge)) {
					embedding.O(edge);
				}
				edgeCursor.X();
			}
			rG nodeCursor = graph.Mg();
			while (nodeCursor.I) {
				rF node = nodeCursor.a;
				if (representation.AB(node) || representation.AM(node)) {
					embedding.At(node);
				}
				nodeCursor.X();
			}
			((zv)embedding).x();
			if (insetsMap != null) {
				insetsListener = new BGO.Wqu(insetsMap);
				embedding.b(insetsListener);
			}
			borderInfoListener = new BGO.Wqe(borderInfoMap);
			embedding.b(borderInfoListener);
			// The cast assumes the first element from tree.gy().it() is a BSF; any other type
			// throws InvalidCastException.
			BSF leaf = (BSF)tree.gy().it().t;
			Bz firstEdge = representation.kz(leaf.a()).m().x;
			embedding.d(embedding.C(firstEdge));
		}

		public BSy u() {
			return embedding;
		}

		/// <summary>
		/// Undoes Ft: removes the maps and the listeners, releases the embedding, and hands
		/// the representation back through BFj.
		/// </summary>
		public void Fw() {
			// Ft attaches insetsListener only when insetsMap exists, so the two are null together
			// when the graph had no Sv.U data.
			if (insetsMap != null) {
				graph.NV(insetsMap);
			}
			if (insetsListener != null) {
				embedding.a(insetsListener);
			}
			if (borderInfoListener != null) {
				embedding.a(borderInfoListener);
			}
			graph.NV(borderInfoMap);
			embedding.N();
			BFj.x(representation, l);
		}

		public static readonly string D = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";

		public static readonly string B = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		/// <summary>
		/// For one BSF leaf, puts a new node between each edge of the leaf node's Ao list and the
		/// edge kz gives for it, then links those new nodes into a ring.
		/// </summary>
		private sealed class SplitVisitor : BSG {
			private readonly BGO owner;

			internal SplitVisitor(BGO owner) {
				this.owner = owner;
			}

			public void kc(BSS treeNode) {
				// Tree nodes for which ix() or iw() holds are left alone, as is a leaf whose node
				// has an empty Ao list.
				if (treeNode.ix()) {
					return;
				}
				if (treeNode.iw()) {
					return;
				}
				BSF leaf = (BSF)(object)treeNode;
				rF node = leaf.a();
				rK edges = owner.representation.Ao(node);
				if (edges.l == 0) {
					return;
				}
				rr splitNodes = new rr();
				rB edgeCursor = edges.m();
				edgeCursor.A();
				while (edgeCursor.I) {
					Bz edge = edgeCursor.x;
					Bz reverseEdge = owner.representation.Y(edge);
					Bz nextEdge = owner.representation.kz(edge);
					// When nextEdge's m end is not node, nextEdge is used as given. Otherwise its
					// Y-partner takes that role, and the original edge becomes nextReverseEdge.
					Bz nextReverseEdge;
					if (nextEdge.m != node) {
						nextReverseEdge = owner.representation.Y(nextEdge);
					} else {
						nextReverseEdge = nextEdge;
						nextEdge = owner.representation.Y(nextEdge);
					}
					rF splitNode = owner.graph.d();
					owner.representation.Aq(splitNode);
					// Each call passes splitNode for one end and the edge's current value for the
					// other. The first two calls keep the m end, and the last two keep the R end.
					owner.graph.B(edge, splitNode, edge.m);
					owner.graph.B(nextEdge, splitNode, nextEdge.m);
					owner.graph.B(reverseEdge, reverseEdge.R, splitNode);
					owner.graph.B(nextReverseEdge, nextReverseEdge.R, splitNode);
					rK splitEdges = owner.representation.kz(splitNode);
					splitEdges.x(edge);
					splitEdges.x(nextEdge);
					splitNodes.x(splitNode);
					edgeCursor.E();
				}
				rd insets = null;
				if (owner.insetsProvider != null) {
					insets = re.Jr(owner.insetsProvider.I(node));
				}
				// Starting previous at splitNodes.f() and advancing it to current chains the split
				// nodes in list order. Each ring edge and its V-partner are tagged with the
				// original node, and with its insets when a provider exists.
				rK ringEdges = new rK();
				rF previous = splitNodes.f();
				rG nodeCursor = splitNodes.R();
				while (nodeCursor.I) {
					rF current = nodeCursor.a;
					Bz ringEdge = owner.graph.W(previous, current);
					if (owner.insetsProvider != null) {
						owner.insetsMap.E(ringEdge, insets);
					}
					owner.representation.Qp(ringEdge);
					owner.borderInfoMap.E(ringEdge, node);
					Bz reverseRingEdge = owner.representation.V(ringEdge);
					owner.representation.Qp(reverseRingEdge);
					owner.borderInfoMap.E(reverseRingEdge, node);
					owner.representation.l().O(reverseRingEdge);
					ringEdges.x(ringEdge);
					rK adjacent = owner.representation.kz(previous);
					owner.representation.K(previous, adjacent.i(), ringEdge);
					adjacent = owner.representation.kz(current);
					owner.representation.K(current, adjacent.S(), reverseRingEdge);
					previous = current;
					nodeCursor.X();
				}
				owner.representation.JM(node, ringEdges);
				owner.graph.c(node);
			}
		}

		/// <summary>
		/// Keeps insetsMap in step with the embedding: each part passed to FJ receives the value of
		/// the edge it replaces. The face callbacks Mo and MJ do nothing.
		/// </summary>
		internal sealed class Wqu : BFK {
			internal ra M;

			internal Wqu(ra map) {
				M = map;
			}

			public void FJ(Bz edge, Bz[] parts) {
				for (int i = 0; i < parts.Length; i++) {
					M.E(parts[i], M.I(edge));
				}
			}

			/// <summary>
			/// On a merge, the merged edge gets the value stored for parts[0].
			/// </summary>
			public void FB(Bz[] parts, Bz edge) {
				M.E(edge, M.I(parts[0]));
			}

			public void Mo(Bz edge, BGx[] oldFaces, BGx[] newFaces) {
			}

			public void MJ(Bz edge, BGx[] oldFaces, BGx[] newFaces) {
			}
		}

		/// <summary>
		/// Applies the same copying rules as Wqu to borderInfoMap, so edges derived from a ring
		/// edge still map to the node it replaced.
		/// </summary>
		internal sealed class Wqe : BFK {
			internal ra k;

			internal Wqe(ra map) {
				k = map;
			}

			public void FJ(Bz edge, Bz[] parts) {
				for (int i = 0; i < parts.Length; i++) {
					k.E(parts[i], k.I(edge));
				}
			}

			public void FB(Bz[] parts, Bz edge) {
				k.E(edge, k.I(parts[0]));
			}

			public void Mo(Bz edge, BGx[] oldFaces, BGx[] newFaces) {
			}

			public void MJ(Bz edge, BGx[] oldFaces, BGx[] newFaces) {
			}
		}
	}
}
