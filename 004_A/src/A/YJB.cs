/*
 * Holds a tree through its root EJB and creates SJB value attachments for it. U gives an empty
 * attachment, G(YTB) gives one filled by walking the tree with the factory, and G(SJB) clears an
 * attachment's values.
 */
namespace A {
    internal class YJB : ITB {
        protected EJB bas;

        public YJB() {
        }


        public YJB(EJB root) {
            bas = root;
        }


        public virtual ZWB L() {
            return bas;
        }

        public virtual void G(EJB root) {
            bas = root;
        }

        public virtual void M(EJB node) {
            node.M();
        }

        public virtual SJB U() {
            return new SJB(this);
        }

        public virtual SJB G(YTB factory) {
            SJB attachment = new SJB(this);
            attachment.G(factory);
            return attachment;
        }

        public virtual void G(SJB attachment) {
            attachment.G();
        }
    }
}
