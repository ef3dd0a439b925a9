namespace m {
	internal sealed class eTK : eWN {
		eeN algo;

		public eTK(eeN algorithm) {
			this.algo = algorithm;
		}

		/// <summary>
		/// Returns the graph of the algorithm.
		/// </summary>
		public fD a() {
			eWz graph = algo.ac();
			if (graph == null) {
				return null;
			}
			// Returns null while the algorithm has no current graph, so every lookup below must
			// tolerate a null graph.
			return (fD)(object)graph.@do();
		}

		/// <summary>
		/// Returns the corresponding node in the algorithm's graph. Must not be null.
		/// </summary>
		public WC IQ(object node) {
			if (node == null) {
				throw new System.ArgumentNullException("Node must not be null");
			}
			fD graph = a();
			if (graph == null) {
				return null;
			}
			return graph.Rq(node);
		}

		public Wv m(object edge) {
			if (edge == null) {
				throw new System.ArgumentNullException("Edge must not be null");
			}
			fD graph = a();
			if (graph == null) {
				return null;
			}
			return graph.RX(edge);
		}

		public eeJ IQ(WC node) {
			WC sourceNode = IQ((object)node);
			// Only nodes already attached to a graph are looked up; a detached node yields null
			// instead of a layout record.
			if (sourceNode != null && sourceNode.p != null) {
				eWz graph = algo.ac();
				try {
					return graph.ag(sourceNode);
				} catch (System.NullReferenceException) {
					return null;
				}
			}
			return null;
		}

		public eTe IQ(Wv edge) {
			Wv rl = this.m(edge);
			if (rl != null && rl.L != null) {
				eWz graph = algo.ac();
				try {
					return graph.ah(rl);
				} catch (System.NullReferenceException) {
					return null;
				}
			}
			return null;
		}

		public override eeC.RFN Re(eeC graph, object edge) {
			Wv edge2;
			// An edge that already belongs to the algorithm's graph is used directly; any other
			// edge is first mapped to its counterpart.
			if ((edge is Wv) && ((object)((Wv)edge).L == (object)this.a())) {
				edge2 = (Wv)edge;
			} else {
				edge2 = this.m(edge);
			}
			if (edge2 == null) {
				return null;
			}
			return graph.aO(edge2);
		}

		public override eeC.RFp Rt(eeC graph, object node) {
			WC node2;
			if ((node is WC) && ((object)((WC)node).p == (object)this.a())) {
				node2 = (WC)node;
			} else {
				node2 = this.IQ(node);
			}
			// As on the edge path, a node without a counterpart returns null rather than being
			// passed on.
			if (node2 == null) {
				return null;
			}
			return graph.aO(node2);
		}
	}
}
