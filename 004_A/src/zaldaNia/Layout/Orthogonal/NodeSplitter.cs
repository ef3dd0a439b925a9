/*
 * Splits the nodes of a cluster hierarchy into a YdU split graph and keeps per-edge insets and
 * border info attached as edges are split or merged. The constructor registers the maps under
 * InsetsKey and BorderInfoKey on the hierarchy's graph; ClusterInsetsStage later reads them under
 * those keys. hP builds splitGraph and attaches the copy listeners. hQ detaches them, removes the
 * maps and restores the hierarchy edges, so hP must run before hQ.
 */
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed partial class NodeSplitter : zw {

		public static readonly string InsetsKey = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		public static readonly string BorderInfoKey = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		private Ydd hierarchy;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private Yds decomposition;
		private YdU splitGraph;
		private Yo insetsSource;
		private tL insetsMap;
		private tL borderInfoMap;
		private Ysd insetsListener;
		private Ysd borderInfoListener;

		public NodeSplitter(Ydd hierarchy, td edges) {
			this.hierarchy = hierarchy;
			bzh = edges;
			graph = hierarchy.d();
			insetsSource = graph.QA(NB.h);
			// The insets map exists only when the graph has an NB.h provider, which is why later
			// code checks insetsMap for null; the border-info map is always created.
			if (insetsSource != null) {
				insetsMap = graph.xY();
				graph.r(InsetsKey, (Yo)insetsMap);
			}
			borderInfoMap = graph.xY();
			graph.r(BorderInfoKey, (Yo)borderInfoMap);
			decomposition = hierarchy.e();
		}

		public YdU SplitGraph {
			get { return splitGraph; }
			set { }
		}

		public int Mode {
			set { }
		}

		public void hP() {
			YdV.Y(hierarchy, bzh);
			hierarchy.pR();
			YdR.r(new SplitVisitor(this), decomposition);
			hierarchy.pD();
			splitGraph = new YdU(hierarchy.d());

			// Each edge of the split graph is paired with its hierarchy.vS original, and edges
			// that satisfy hierarchy.vi are passed to uD.
			for (tY cursor = hierarchy.d().xP(); cursor.I; cursor.X()) {
				Yz edge = cursor.C;
				Yz original = hierarchy.vS(edge);
				splitGraph.H(edge, original);
				if (hierarchy.vi(edge)) splitGraph.uD(edge);
			}

			for (tE cursor = graph.xh(); cursor.I; cursor.X()) {
				tK node = cursor.J;
				if (hierarchy.vy(node) || hierarchy.vd(node)) splitGraph.vb(node);
			}

			splitGraph.CC();
			// The listeners are registered after splitGraph.CC(), so only later edge splits and
			// merges are copied.
			if (insetsMap != null) {
				insetsListener = new InsetsCopier(insetsMap);
				splitGraph.b(insetsListener);
			}
			borderInfoListener = new BorderInfoCopier(borderInfoMap);
			splitGraph.b(borderInfoListener);

			// Needs the decomposition's first entry to be a YdK whose node has at least one edge
			// in hierarchy.vR; otherwise the cast or the cursor read fails.
			YdK root = (YdK)decomposition.gy().it().D;
			Yz firstEdge = hierarchy.vR(root.a()).t().C;
			splitGraph.d(splitGraph.uu(firstEdge));
		}

		/// <summary>
		/// Undoes hP: removes the maps and listeners before YsM.i restores the hierarchy edges.
		/// </summary>
		public void hQ() {
			if (insetsMap != null) graph.PE(insetsMap);
			if (insetsListener != null) splitGraph.a(insetsListener);
			if (borderInfoListener != null) splitGraph.a(borderInfoListener);
			// Removed without a check because the constructor always creates it.
			graph.PE(borderInfoMap);
			splitGraph.K();
			YsM.i(hierarchy, bzh);
		}

		private sealed class SplitVisitor : YdE {
			private readonly NodeSplitter owner;

			internal SplitVisitor(NodeSplitter owner) {
				this.owner = owner;
			}
		}

		internal sealed class InsetsCopier : Ysd {
			internal tL map;

			internal InsetsCopier(tL map) {
				this.map = map;
			}

			/// <summary>
			/// On a split, every part gets the whole edge's inset value; for example, splitting e
			/// into p1 and p2 gives both of them e's value.
			/// </summary>
			public void OT(Yz edge, Yz[] parts) {
				for (int i = 0; i < parts.Length; i++) {
					map.g(parts[i], map.g(edge));
				}
			}

			/// <summary>
			/// On merge, copies the first part's value to the merged edge.
			/// </summary>
			public void OO(Yz[] parts, Yz edge) {
				map.g(edge, map.g(parts[0]));
			}

			/// <summary>
			/// Face events are received but change nothing.
			/// </summary>
			public void kh(Yz edge, Face[] first, Face[] second) {
			}

			public void kL(Yz edge, Face[] first, Face[] second) {
			}
		}

		internal sealed class BorderInfoCopier : Ysd {
			internal tL map;

			internal BorderInfoCopier(tL map) {
				this.map = map;
			}

			/// <summary>
			/// Does the same as InsetsCopier, but on the border-info map.
			/// </summary>
			public void OT(Yz edge, Yz[] parts) {
				for (int i = 0; i < parts.Length; i++) {
					map.g(parts[i], map.g(edge));
				}
			}

			/// <summary>
			/// Only parts[0]'s value survives a merge; the other parts' values are not consulted.
			/// </summary>
			public void OO(Yz[] parts, Yz edge) {
				map.g(edge, map.g(parts[0]));
			}

			public void kh(Yz edge, Face[] first, Face[] second) {
			}

			public void kL(Yz edge, Face[] first, Face[] second) {
			}
		}
	}
}
