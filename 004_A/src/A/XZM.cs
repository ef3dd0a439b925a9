/*
 * Turns a general graph into a tree for a core layout and then restores the edges set aside. YL
 * hides the edges marked under AU, adds temporary edges that join separate components and splits
 * inner nodes. It then determines the tree edges and hides every non-tree edge while ER runs, then
 * unhides them. Finally it selects all set-aside edges and lets an optional router handle them
 * through KLC. The temporary component edges are removed before routing, so they are absent from
 * the result.
 */
namespace A
{
	public class XZM:JQ
	{
		/// <summary>
		/// Optional stage run on the set-aside edges; when it is null, those edges are only
		/// selected.
		/// </summary>
		private VMC nonTreeEdgeRouter;
		/// <summary>
		/// Optional key under which the selection is registered on the graph while the router runs.
		/// </summary>
		private object nonTreeEdgeSelectionKey;
		public XZM() {
		}
		public static readonly object AU = (object) "TreeReductionStage#NON_TREE_EDGES_DPKEY";
		public override bool PL(OFC graph) {
			return true;
		}
		/// <summary>
		/// Walks the nodes reached from start, skipping those that tree.O marks, and joins every
		/// component it meets to the first component's root with a new edge. Writing root back into
		/// roots makes later nodes of an already joined component compare equal, so each component
		/// is joined at most once per call.
		/// </summary>
		private static XGC ConnectComponent(DBC start, IFM tree, GCC componentIds, DBC[] roots) {
			XGC result = new XGC();
			zaldaNia.jalsaTro.Algorithms.Graph baseGraph = tree.R;
			DBC root = null;
			SCC cursor = tree.K(start).XB();
			for (;cursor.J;cursor.Q()) {
				DBC node = cursor.LC;
				if (tree.O(node)) {
					continue;
				}
				int component = componentIds.W(node);
				DBC componentRoot = roots[component];
				if (root == null) {
					root = componentRoot;
				}
				else if (componentRoot != root) {
					result.K((object) baseGraph.KC(root, componentRoot));
					roots[component] = root;
				}
			}
			return result;
		}
		/// <summary>
		/// Works only when IFM.MC accepts the graph and RCC.P returns false. For each component the
		/// others are hidden with WOM so a root can be chosen, by RMC.F when RMC.L holds and
		/// otherwise graph.RB; hider.Q brings them back before the IFM walk.
		/// </summary>
		private static XGC CreateComponentEdges(OFC graph) {
			XGC result = new XGC();
			if (IFM.MC(graph)) {
				if (!RCC.P(graph)) {
					OCC componentIds = DNM.I();
					int componentCount = RCC.G(graph, componentIds);
					DBC[] roots = new DBC[componentCount];
					WOM hider = new WOM(graph, componentIds);
					for (int i = 0; i < componentCount; i++) {
						hider.F((object) i);
						DBC root;
						if (RMC.L(graph)) {
							root = RMC.F(graph);
						}
						else {
							root = graph.RB;
						}
						roots[i] = root;
					}
					hider.Q();
					IFM tree = new IFM(graph);
					SCC cursor = tree.F(tree.D).XB();
					while (cursor.J) {
						DBC node = cursor.LC;
						if (tree.O(node)) {
							result.BB(XZM.ConnectComponent(node, tree, (GCC) componentIds, roots));
						}
						cursor.Q();
					}
					tree.V();
				}
			}
			return result;
		}
		public override void YL(OFC graph) {
			// Marked edges are hidden first and kept aside, so the tree steps never see them.
			GCC marked = graph.LC(AU);
			XGC markedEdges = new XGC();
			if (marked != null) {
				for (VGC cursor = graph.KB(); cursor.J; cursor.Q()) {
					if (marked.K(cursor.EC)) {
						graph.QC(cursor.EC);
						markedEdges.K((object) cursor.EC);
					}
				}
			}
			XGC connectingEdges = CreateComponentEdges(graph);
			ABC innerNodes = CollectInnerNodes(graph);
			OOM splitter = null;
			if (!innerNodes.Q) {
				splitter = new OOM(graph);
				splitter.W(innerNodes);
			}
			XGC reversedEdges = RCC.M(graph);
			XGC treeEdges = YMC.U(graph);
			// The non-tree edges are all edges minus the tree edges found by YMC.U.
			XGC nonTreeEdges = new XGC(graph.KB());
			nonTreeEdges.KC(treeEdges);
			// The edges RCC.M added to connect the graph are removed before the edge lookup.
			for (VGC cursor = reversedEdges.WB(); cursor.J; cursor.Q()) {
				graph.NC(cursor.EC);
			}
			JSM edgeLookup = new JSM((VCB) nonTreeEdges);
			// After the splitter's F call, edges at inner nodes that the lookup recognises are
			// added again as non-tree edges.
			if (splitter != null) {
				splitter.F();
				for (SCC nodes = innerNodes.XB(); nodes.J; nodes.Q()) {
					for (VGC edges = nodes.LC.NC(); edges.J; edges.Q()) {
						KGC edge = edges.EC;
						if (edgeLookup.K(edge)) {
							nonTreeEdges.K((object) edge);
						}
					}
				}
			}
			// Non-tree edges are hidden only while ER runs, then unhidden together with the marked
			// edges.
			for (VGC cursor = nonTreeEdges.WB(); cursor.J; cursor.Q()) {
				graph.QC(cursor.EC);
			}
			ER(graph);
			for (VGC cursor = nonTreeEdges.WB(); cursor.J; cursor.Q()) {
				graph.XC(cursor.EC);
			}
			for (VGC cursor = markedEdges.WB(); cursor.J; cursor.Q()) {
				graph.XC(cursor.EC);
			}
			// The selection covers both the non-tree edges and the marked edges.
			nonTreeEdges.BB(markedEdges);
			MCC selection = graph.BM();
			for (VGC cursor = nonTreeEdges.WB(); cursor.J; cursor.Q()) {
				selection.Z(cursor.EC, true);
			}
			for (VGC cursor = connectingEdges.WB(); cursor.J; cursor.Q()) {
				graph.NC(cursor.EC);
			}
			KLC(graph, selection);
			graph.YM(selection);
		}
		/// <summary>
		/// Collects the nodes that tree.O marks and whose tree.F list is not empty; the result is
		/// empty when IFM.MC rejects the graph.
		/// </summary>
		private static ABC CollectInnerNodes(OFC graph) {
			ABC result = new ABC();
			if (IFM.MC(graph)) {
				IFM tree = new IFM(graph);
				for (SCC cursor = graph.AB(); cursor.J; cursor.Q()) {
					DBC node = cursor.LC;
					if (tree.O(node) && !tree.F(node).Q) {
						result.K((object) node);
					}
				}
				tree.V();
			}
			return result;
		}
		/// <summary>
		/// When a key is set, the selection is registered under it only for the router's run, and
		/// any earlier map under that key is put back afterwards.
		/// </summary>
		protected virtual void KLC(OFC graph, MCC selection) {
			if (nonTreeEdgeRouter != null) {
				GCC previous = null;
				if (nonTreeEdgeSelectionKey != null) {
					previous = graph.LC(nonTreeEdgeSelectionKey);
					graph.EM(nonTreeEdgeSelectionKey, selection);
				}
				if (nonTreeEdgeRouter is SelectedEdgeStage) {
					((SelectedEdgeStage) nonTreeEdgeRouter).Selection = selection;
				}
				nonTreeEdgeRouter.YL(graph);
				graph.UM(nonTreeEdgeSelectionKey);
				if (previous != null) {
					graph.EM(nonTreeEdgeSelectionKey, previous);
				}
			}
		}
		public virtual VMC OLC {
			get {
				return nonTreeEdgeRouter;
			}
			set {
				nonTreeEdgeRouter = value;
			}
		}
		public virtual object NLC {
			get {
				return nonTreeEdgeSelectionKey;
			}
			set {
				nonTreeEdgeSelectionKey = value;
			}
		}
		public virtual VMC WLC() {
			return new XZM.SelectedEdgeStage();
		}
		/// <summary>
		/// Default router: applies UNC.Q to every graph edge in Selection and does nothing when
		/// Selection is null. KLC fills Selection before running it.
		/// </summary>
		internal class SelectedEdgeStage:VMC {
			public SelectedEdgeStage() {
			}
			public virtual bool PL(OFC graph) {
				return true;
			}
			public virtual void YL(OFC graph) {
				if (this.Selection != null) {
					VGC cursor = graph.KB();
					while (cursor.J) {
						if (this.Selection.K(cursor.EC)) {
							UNC.Q(graph, cursor.EC);
						}
						cursor.Q();
					}
				}
			}
			internal GCC Selection;
		}
	}
}
