/*
 * Builds a tree of UJB entries that wrap graph nodes and keeps a JHM lookup from each wrapped node
 * to its entry. Entries created through G(parent, children, node) are registered automatically
 * when a node is given. M(null) installs a root entry that wraps no node, so that root can never
 * be found through the lookup.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A {
    internal class IJB : YJB {
        protected Graph bat;
        protected JHM bau;

        public IJB() {
            // Only this constructor creates the node-to-entry map, and the graph constructor
            // chains to it, so every instance has one.
            bau = new TSM();
        }


        public IJB(zaldaNia.jalsaTro.Algorithms.Graph graph) : this() {
            this.G(graph);
        }


        public virtual void I() {}

        public virtual UJB G(UJB parent, DBC node) {
            return this.G(parent, null, node);
        }

        public virtual UJB G(UJB parent, TGC children, DBC node) {
            UJB entry = new UJB(parent, children, node);
            // Null nodes are not registered, so placeholder entries cannot be found through
            // G(DBC).
            if (node != null) {
                this.G(node, entry);
            }

            return entry;
        }

        public virtual void P() {
            // Only the root reference is dropped; the node-to-entry mappings in bau stay in place.
            bas = null;
        }

        public virtual void G() {}

        public virtual void G(zaldaNia.jalsaTro.Algorithms.Graph graph) {
            bat = graph;
        }

        public virtual void M(UJB root) {
            if (root == null) {
                bas = this.G(null, null, null);
                return;
            }

            bas = root;
        }


        public virtual void G(DBC node, UJB entry) {
            bau.O(node, entry);
        }

        public virtual UJB G(DBC node) {
            return (UJB) bau.K(node);
        }

        public virtual DBC G(UJB entry) {
            return entry.G();
        }


        public override string ToString() {
            return LJB.P(this);
        }

        public virtual void M() {
            // Removes through the key iterator every mapped node whose T is null.
            QQ keys = bau.J().ZC();
            while (keys.S) {
                DBC node = (DBC) keys.D();
                if (node.T == null) {
                    keys.F();
                }
            }
        }
    }
}
