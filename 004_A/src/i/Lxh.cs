/*
 * Lxh forwards each call to one Lxr it creates: Fh(Graph) runs GZ, Fh(LwY) runs GT, a returns the
 * lists gathered by h, and U runs fx. Lxz stores its graph in E through l, which then calls the
 * subclass's IR, so IR can rely on E being set.
 */
namespace i {
    using zaldaNia.jalsaTro.Algorithms;

    /// <summary>
    /// Planarity test and planar embedder for a given graph.
    /// </summary>
    internal sealed class Lxh {
        internal Lxr m;

        public Lxh() {
            m = new Lxr();
        }

        public bool Fh(Graph b) {
            return m.GZ(b);
        }

        public bool Fh(LwY b) {
            return m.GT(b);
        }

        public NY a() {
            return m.h();
        }

        public bool U(LwY b) {
            return m.fx(b);
        }
    }
}

namespace i {
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

    internal abstract class Lxz {
        internal Graph E;

        protected abstract void IR();

        internal abstract BB FP(NF p0);

        internal abstract BB Ic();

        internal Lxz() {
        }

        internal Lxz(Graph a) {
            l(a);
        }

        internal virtual void l(Graph a) {
            E = a;
            IR();
        }
    }
}
