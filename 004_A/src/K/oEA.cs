/*
 * Copies data from a Jf helper built over the plane's constraint object onto each node's plane
 * record. A node gets a flag when its k entry is nonempty, and a link when its n value is not
 * ls.A.
 */
namespace K {
internal sealed class oEA : oEg {
    public oEA() : base() {
    }
    internal sealed class aUv : okE {
        public void rA(okw context, okf plane) {
            kJ lsConstraint = plane.@do();
            if (!Jf.fq(lsConstraint)) {
                return;
            }
            Jf ls = new Jf(lsConstraint);
            try {
                for (Yg icur = lsConstraint.wo(); icur.D; icur.h()) {
                    YM node = icur.x;
                    okf.alp pn = plane.jw(node);
                    if (ls.u(node) && ls.k(node).j > 0) {
                        pn.a(true);
                    }
                    if ((object)ls.n(node) != (object)ls.A) {
                        pn.a(plane.jr(ls.n(node)));
                    }
                }
            } finally {
                // Runs even if the loop throws.
                ls.k();
            }
        }
    }
}
}
