/*
 * Attaches one value to each node of a YJB tree, stored in a JHM keyed by the tree's EJB nodes.
 * G(YTB) fills the map by walking the tree and asking the factory for a fresh value per node.
 * Values that are QWB also receive their node and this SJB.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A {
    internal class SJB : ITB {
        protected YJB bay;
        private JHM values;

        public SJB(YJB tree) {
            bay = tree;
            values = new TSM();
        }


        public virtual void G() {
            values.Z();
        }

        public virtual YJB M() {
            return bay;
        }

        public virtual ZWB L() {
            // Returns the value attached to the tree's root, not the root itself, so the root's
            // value must be a ZWB.
            EJB root = (EJB) bay.L();
            return (ZWB) G(root);
        }

        public virtual void G(YTB factory) {
            FJB.G(new HJB(this, factory), bay);
        }

        public virtual void G(EJB node, object value) {
            values.O(node, value);
        }

        public virtual object G(EJB node) {
            return values.K(node);
        }

        protected class HJB : NWB {
            private YTB factory;
            private readonly SJB owner;

            public HJB(SJB owner, YTB factory) {
                this.owner = owner;
                this.factory = factory;
            }

            public virtual void P(ZWB treeNode) {
                EJB node = (EJB) treeNode;
                object value = factory.R();
                owner.G(node, value);
                // The node is handed over first, then the owning attachment.
                if (value is QWB) {
                    ((QWB) value).G(node);
                    ((QWB) value).G(owner);
                }
            }
        }
    }
}
