namespace W {
    /// <summary>
    /// Convenience class that makes it easier to handle the different tree structures.
    /// </summary>
    internal sealed class KKa {
        /// <summary>the backing group tree</summary>
        internal sv n;
        internal sH J;
        public KKa(sv tree) {
            n = tree;
            FindRoot();
        }
        /// <summary>
        /// Returns the 'father' of the child node where the 'father'
        /// is the node that preceeds the child on the path to the root.
        /// If the child is the root this method will return null. 
        /// In any other case the returned node cannot be null.
        /// </summary>
        /// <param name="child">the pivot node from which to go up in the tree</param>
        /// <returns> null (if child is a root) or the direct supernode of child</returns>
        public sH u(sH child) {
            Kz edge = L(child);
            if (edge != null) {
                return edge.F;
            }
            return null;
        }
        /// <summary>
        /// Returns the edge that connects the child node to the rest of the tree.
        /// If the child is the root this method will return null. 
        /// In any other case the returned node cannot be null.
        /// </summary>
        /// <param name="child">the child node to start from</param>
        /// <returns>null (if root) or the edge leading to the child node</returns>
        public Kz L(sH child) {
            // Relies on the root having no such edge, so that D is null for it.
            return child.Jl().D;
        }
        /// <summary>
        /// Returns whether or not the given node is the artificial root.
        /// </summary>
        /// <param name="node"> the node to test</param> <returns>whether or not the given node is the artificial root.</returns>
        public bool o(sH node) {
            return J == node;
        }
        /// <summary>
        /// Returns the artificial root node of the group tree.
        /// </summary>
        /// <returns> the artificial root node of the group tree.</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public sH b() {
            // If the constructor found no root, the search is tried again here.
            if (J == null) {
                FindRoot();
            }
            return J;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int c() {
            // -1 means that no root exists.
            if (J == null) {
                return -1;
            }
            return Measure(J);
        }
        /// <summary>
        /// Counts levels in nodes, so a lone leaf gives 1 and a root with only leaves below gives
        /// 2. Children are combined by Hz.Xf.f. The recursion depth equals the tree's height.
        /// </summary>
        private int Measure(sH node) {
            int result = 0;
            sc children = node.Jt();
            while (children.W) {
                result = Hz.Xf.f(result, Measure(children.I), 688, 659);
                children.V();
            }
            return result + 1;
        }
        private void FindRoot() {
            sc nodes = n.S();
            while (nodes.W) {
                if (nodes.I.I == 0) {
                    J = nodes.I;
                    return;
                }
                nodes.V();
            }
        }
    }
}
