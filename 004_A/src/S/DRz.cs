#pragma warning disable 109
namespace S {
    /// <summary>
    /// A tree node that carries a graph node on top of the parent and container handled by Duu. The
    /// parameterless constructor passes null for all three, and ToString prints the node and the
    /// depth A.
    /// </summary>
    internal sealed class DRz:Duu {
        protected eP node;
        public
        DRz() : this(null, null, null) {
        }
        public
        DRz(DRz parent,DX container,eP node):base(parent,container) {
            this.node = node;
        }
        public eP a() {
            return this.node;
        }
        public void a(eP e) {
            this.node = e;
        }
        //------------------------------------------------------------------------------
        public override string ToString() {
            return "\n\nNode: "+this.node+"\nDepth: "+this.A;
        }
    }
}
