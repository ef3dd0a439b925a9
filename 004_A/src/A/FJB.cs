/*
 * Walks a tree of ZWB nodes and hands each node to an NWB visitor's P. Two iterative walks use one
 * TGC as the work list and differ only in whether children are inserted with S or with H. A
 * recursive walk visits all children before their parent. Each walk has an overload that takes an
 * ITB and starts from its L root.
 */
namespace A {
    internal class FJB {
        public FJB() {
        }

        public static void G(NWB visitor, ZWB root) {
            TGC queue = new TGC();
            queue.S(root);
            while (!queue.Q) {
                ZWB node = (ZWB) queue.BC();
                visitor.P(node);
                JT children = node.U();
                while (children.J) {
                    // Children go in with S; M uses H instead, and that is the only difference
                    // between the two walks.
                    queue.S((ZWB) children.YC);
                    children.Q();
                }
            }
        }

        public static void G(NWB visitor, ITB tree) {
            // The tree overload of G runs M's H-based walk, and the tree overload of M runs G's
            // S-based walk.
            M(visitor, tree.L());
        }

        public static void M(NWB visitor, ZWB root) {
            TGC stack = new TGC();
            stack.H(root);
            while (!stack.Q) {
                ZWB node = (ZWB) stack.BC();
                visitor.P(node);
                JT children = node.U();
                while (children.J) {
                    stack.H((ZWB) children.YC);
                    children.Q();
                }
            }
        }

        public static void M(NWB visitor, ITB tree) {
            G(visitor, tree.L());
        }

        /// <summary>
        /// Post-order: every subtree is finished before its root is visited, and the recursion
        /// depth grows with tree height.
        /// </summary>
        public static void I(NWB visitor, ZWB root) {
            JT children = root.U();
            while (children.J) {
                ZWB child = (ZWB) children.YC;
                I(visitor, child);
                children.Q();
            }

            visitor.P(root);
        }

        public static void I(NWB visitor, ITB tree) {
            I(visitor, tree.L());
        }
    }
}
