/*
 * Groups a set of nodes xm and edges xn, along with one node xo, and moves them into and out of a
 * graph as a unit: S(graph) passes each edge and then each node to graph.YE, and P(graph) passes
 * each node and then each edge to graph.OE. S() is true when the group has exactly one more edge
 * than nodes, such as three nodes and four edges.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	internal class PCS {
		internal VSE xm;
		internal UBE xn;
		internal KSE xo;
		internal PCS() {
			xm = new VSE();
			xn = new UBE();
		}
		internal virtual void P(KSE node) {
			xo = node;
		}
		internal virtual KSE P() {
			return xo;
		}
		internal virtual void S(KSE node) {
			xm.I(node);
		}
		internal virtual void S(ABE edge) {
			xn.I(edge);
		}
		/// <summary>
		/// Edges are hidden before nodes. P puts the nodes back first and the edges after.
		/// </summary>
		internal virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			YBE edgeCursor = xn.DS();
			while (edgeCursor.O) {
				ABE edge = edgeCursor.PE;
				graph.YE(edge);
				edgeCursor.G();
			}
			REE nodeCursor = xm.OS();
			while (nodeCursor.O) {
				KSE node = nodeCursor.RE;
				graph.YE(node);
				nodeCursor.G();
			}
		}
		internal virtual void P(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			REE nodeCursor = xm.OS();
			while (nodeCursor.O) {
				KSE node = nodeCursor.RE;
				graph.OE(node);
				nodeCursor.G();
			}
			YBE edgeCursor = xn.DS();
			while (edgeCursor.O) {
				ABE edge = edgeCursor.PE;
				graph.OE(edge);
				edgeCursor.G();
			}
		}
		internal virtual bool S() {
			return xm.Count + 1 == xn.Count;
		}
		/// <summary>
		/// Records this group in target for every edge that has at least one endpoint flagged in
		/// marked.
		/// </summary>
		internal virtual void S(IEE marked, XBE target) {
			YBE edgeCursor = xn.DS();
			while (edgeCursor.O) {
				ABE edge = edgeCursor.PE;
				if (marked.M(edge.O) || marked.M(edge.G)) {
					target.H(edge, this);
				}
				edgeCursor.G();
			}
		}
		internal virtual YBE L() {
			return xn.DS();
		}
	}
}
