/*
 * Walks a tree of FWz nodes and calls the visitor once per node. N and P use one loop and differ
 * only in adding children through Ft.P or Ft.j. X recurses and visits a node after all of its
 * children. v and J run P and X from tree.gy().
 */
namespace l{
	internal sealed class FJY{
        public static void N(FWs visitor,FWz root) { 
			Ft queue=new Ft();
			queue.P(root);
			while (!queue.t) {
				FWz current = (FWz) queue.Q();
				visitor.oV(current);
				Fp children = current.it();
				while (children.l) {
					queue.P((FWz)children.C);
					children.D();
				}
			}
		}

        public static void v(FWs visitor,FJc tree) {
			P(visitor,tree.gy());
		}

        public static void P(FWs visitor, FWz root){ 
			Ft stack=new Ft();
			stack.j(root);
			while (!stack.t) {
				FWz current = (FWz) stack.Q();
				visitor.oV(current);
				Fp children = current.it();
				while (children.l) {
					stack.j((FWz)children.C);
					children.D();
				}
			}
		}

        /// <summary>
        /// Post-order: for a root with children a and b, the visits are a's subtree, b's subtree,
        /// then the root.
        /// </summary>
        public static void X(FWs visitor, FWz root) {
			Fp children=root.it();
			while (children.l) {
				FWz child=(FWz)children.C;
				X(visitor,child);
				children.D();
			}
			visitor.oV(root);
		}

        public static void J(FWs visitor, FJc tree){
			X(visitor,tree.gy());
		}
	}
}
