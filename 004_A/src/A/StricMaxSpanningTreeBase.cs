/*
 * Provides union-find over the nodes of a graph. SCS creates one NCS.CCS element per node, stores
 * it in xk at the node's index, and turns node calls into NCS calls, returning the node held as
 * the root's data. NCS keeps each set as a parent-linked tree whose root holds the set size in P,
 * attaches the smaller tree under the larger, and compresses paths on lookup.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	internal class SCS {
		internal NCS.CCS[] xk;
		internal NCS xl;
		public SCS(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			xk = new NCS.CCS[graph.XE];
			xl = new NCS();
			REE cursor = graph.IS();
			while (cursor.O) {
				KSE node = cursor.RE;
				int index = node.U;
				xk[index] = xl.S(node);
				cursor.G();
			}
		}
		public virtual void P(KSE first, KSE second) {
			xl.S( this.S(first), this.S(second));
		}
		public virtual KSE P(KSE node) {
			return this.S(xl.S(this.S(node)));
		}
		public virtual bool S(KSE first, KSE second) {
			return this.P(first) == this.P(second);
		}
		private NCS.CCS S(KSE node) {
			return xk[node.U];
		}
		private KSE S(NCS.CCS element) {
			if (element != null) return (KSE)xl.L(element);
			return null;
		}
	}
	internal class NCS {
		public NCS() {
		}
		public virtual NCS.CCS S(object data) {
			NCS.CCS element = new NCS.CCS(data);
			return element;
		}
		/// <summary>
		/// The first loop finds the root, and the second points every node on the path directly at
		/// it. For a chain a to b to c to root d, a and b are relinked to d, and c already points
		/// there.
		/// </summary>
		public virtual NCS.CCS S(NCS.CCS element) {
			NCS.CCS parent = element.S;
			if (parent != null) {
				NCS.CCS root = element;
				while (root.S != null) {
					root = root.S;
				}
				while (parent != root) {
					element.S = root;
					element = parent;
					parent = element.S;
				}
				return root;
			} else {
				return element;
			}
		}
		public virtual bool P(NCS.CCS first, NCS.CCS second) {
			return this.S(first) == this.S(second);
		}
		public virtual void S(NCS.CCS first, NCS.CCS second) {
			first = this.S(first);
			second = this.S(second);
			if (first != second) {
				// On equal sizes, the first set is attached under the second.
				if (first.P <= second.P) {
					first.S = second;
					second.P += first.P;
				} else {
					second.S = first;
					first.P += second.P;
				}
			}
		}
		/// <summary>
		/// Detaches element from its parent and sets that parent's size to 1; the element's own
		/// size is left unchanged.
		/// </summary>
		internal virtual void P(NCS.CCS element) {
			NCS.CCS parent = element.S;
			if (parent != null) {
				parent.P = 1;
				element.S = null;
			}
		}
		public virtual void S(DES elements) {
			HG cursor = elements.HE();
			while (cursor.I) {
				NCS.CCS element = (NCS.CCS)cursor.Z();
				this.P(element);
			}
		}
		public virtual object L(NCS.CCS element) {
			return element.L;
		}
		internal class CCS {
			internal NCS.CCS S;
			internal int P;
			internal object L;
			internal CCS(object data) {
				P = 1;
				this.S = null;
				L = data;
			}
		}
	}
}
