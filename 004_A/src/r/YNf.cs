/*
 * Fills in edge lengths before a layout. Each edge whose al() is 0.0 or 50.0 gets layouter.q(),
 * unless the YtG.Y provider holds a positive value for that edge, in which case that value is
 * used.
 */
using zaldaNia.jalsaTro.Layout;
using zaldaNia.jalsaTro.Algorithms;

namespace r {
    sealed class YNf : Yts {
        private YtG layouter;

        internal YNf(YtG layouter) {
            this.layouter = layouter;
        }

        public void OP(YtR context, YtP model) {
            Yo lengths = model.@do().QA(YtG.Y);
            tY edges = model.@do().xP();
            while (edges.I) {
                Yz edge = edges.C;
                YtP.qfq edgeData = (YtP.qfq) model.dL(edge);
                if (edgeData.al() == 0.0 || edgeData.al() == 50.0) {
                    double length = layouter.q();
                    if (lengths != null) {
                        int preferred = lengths.K(edge);
                        // A provider value of 0 or below, or no provider at all, keeps the
                        // layouter's default length.
                        if (preferred > 0) {
                            length = preferred;
                        }
                    }
                    edgeData.a(length);
                }
                edges.X();
            }
        }
    }
}
