/*
 * Keeps an FJW link in R, which gy returns, and creates FJp nodes bound to this object. One
 * overload also calls TS with an FJz edge on the new node. TD calls v on a link, and a(FJp) calls
 * l on a node.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    internal class Ftg : FJc {

        protected FJW R;

        public Ftg() {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual FWz gy() {
            return R;
        }

        public virtual void a(FJW link) {
            R = link;
        }

        public virtual void TD(FJW link) {
            link.v();
        }

        public virtual FJp c() {
            return new FJp(this);
        }

        public virtual FJp a(FJz edge) {
            FJp node = new FJp(this);
            node.TS(edge);
            return node;
        }

        public virtual void a(FJp node) {
            node.l();
        }
    }
}
