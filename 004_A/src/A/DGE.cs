/*
 * Builds a tree from the graph: starting under a new root with the helper's V node, each node
 * taken out gets one child per neighbor the helper lists, and its parent is taken out in step.
 */
namespace A {
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal class DGE {
		
		public static WGE T(NCU graph) {
			QCO helper = new QCO(graph);
			WGE tree = new WGE((Graph) graph);
			MH pendingNodes = new MH();
			MH pendingParents = new MH();
			tree.U((JGE) null);
			pendingParents.UU(tree.J());
			pendingNodes.UU(helper.V);
			while (!pendingNodes.L) {
				FP node = (FP) pendingNodes.TU();
				JGE parent = (JGE) pendingParents.TU();
				GB cursor = helper.R(node).IE();
				while (cursor.M) {
					FP neighbor = cursor.JU;
					JGE child = tree.T(parent, (MH) null, neighbor);
					parent.T((CGE) child);
					// Only neighbors that the helper's F accepts are queued for expansion; the
					// others stay childless.
					if (helper.F(neighbor)) {
						pendingParents.UU(child);
						pendingNodes.UU(neighbor);
					}
					cursor.L();
				}
			}
			helper.Z();
			return tree;
		}
	}
}
