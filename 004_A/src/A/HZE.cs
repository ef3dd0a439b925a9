namespace A{
    /// <summary>
    /// Represents a path that connects a list of half edges one after the other
    /// and finally leads to a given successor.
    /// </summary>
    public class HZE:YCE {
        /// <returns> a list of half edges
        /// </returns>
        /// <summary> Returns the list of half edges to be connected. Changes to this list affect
        /// later routing.
        /// </summary>
        virtual public DBE DG {
            // The same list instance is returned, so edits made through it show up in the links
            // that RF and PF rebuild on every call.
            get {
                return halfEdges;
            }
            
        }
        private DBE halfEdges;
        private YCE successor;
        public HZE(EZE first, YCE successor) {
            halfEdges = new IES();
            // The list never starts empty, so RF and PF always have a first and a last half edge
            // unless entries are removed through DG.
            AK(first);
            this.successor = successor;
        }

        /// <summary> Inserts <paramref name="halfEdge"/> as the first half edge in the list of half
        /// edges to be connected.
        /// </summary>
        /// <param name="halfEdge">the first half edge
        /// </param>
        public virtual void AK(EZE halfEdge) {
            halfEdges.M(0, halfEdge);
        }

        /// <summary>  Appends <paramref name="halfEdge"/> as the last half edge in the list of
        /// half edges to be connected.
        /// </summary>
        /// <param name="halfEdge">
        /// the last half edge
        /// </param>
        public virtual void IK(EZE halfEdge) {
            halfEdges.M(halfEdge);
        }

        /// <summary> Chains the half edges one after the other, lets the last one
        /// lead to the successor and routes starting at the first half edge.
        /// </summary>
        public virtual bool RF(FZE graph) {
            // Links half edge i to half edge i + 1; with n half edges this sets n - 1 links and
            // none when n is 1.
            for (int i = 0; i < halfEdges.Count - 1; i++) {
                HalfEdgeAt(i).AV = HalfEdgeAt(i + 1);
            }
            // The last half edge leads to the successor. When the list holds a single half edge,
            // this is the only link set.
            HalfEdgeAt(halfEdges.Count - 1).AV = successor;
            // Only the first half edge is routed directly; the others are reached through the
            // links set above.
            return HalfEdgeAt(0).RF(graph);
        }

        /// <summary> Chains the half edges one after the other, lets the last one
        /// lead to the successor and routes starting at the first half edge.
        /// </summary>
        public virtual void PF(FZE graph) {
            for (int i = 0; i < halfEdges.Count - 1; i++) {
                HalfEdgeAt(i).AV = HalfEdgeAt(i + 1);
            }
            HalfEdgeAt(halfEdges.Count - 1).AV = successor;
            HalfEdgeAt(0).PF(graph);
        }

        private EZE HalfEdgeAt(int index) {
            return (EZE) halfEdges.NS(index);
        }
    }
}
