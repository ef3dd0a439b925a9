/*
 * Tree entry that carries one graph node on top of EJB's parent and children links.
 */
namespace A {
    internal class UJB : EJB {
        protected DBC bax;

        public UJB() : this(null, null, null) {}

        public UJB(UJB parent, TGC children, DBC node) : base(parent, children) {
            bax = node;
        }


        public virtual DBC G() {
            return bax;
        }

        public virtual void G(DBC node) {
            bax = node;
        }

        public override string ToString() {
            // Starts with two newlines, which separate entries when LJB's printer concatenates
            // them.
            return "\n\nNode: " + bax + "\nDepth: " + I;
        }
    }
}
