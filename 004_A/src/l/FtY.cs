/*
 * Builds two edge lists with an FJh hierarchy. w starts as every graph edge, and j gathers edges
 * that TyL collects per hierarchy item. After gathering, each edge in j that TT maps to a
 * replacement is swapped for it, and w.x is then called with j. v must run before c or e are read,
 * and R later releases the hierarchy through H.
 */
namespace l
{
    internal sealed partial class FtY {
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        private FJu layout;

        private FJh hierarchy;

        public FtY(zaldaNia.jalsaTro.Algorithms.Graph graph, FJu layout) {
            this.graph = graph;
            this.layout = layout;
            hierarchy = new FJh(this.graph, this.layout);
            j = new uW();
            w = new uW();
        }

        public void R() {
            hierarchy.H();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uW c() {
            return w;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uW e() {
            return j;
        }

        public void v() {
            j.Clear();
            w.Clear();
            w.p((Fp)graph.Oi());
            hierarchy.P();
            hierarchy.N();
            m();
            // An edge without a TT replacement stays in j; one with a replacement is removed after
            // the replacement is added through P.
            uF cursor = j.Q();
            cursor.T();
            for (; cursor.l; cursor.S()) {
                Fz edge = cursor.W;
                Fz replacement = hierarchy.TT(edge);
                if (replacement != null) {
                    j.P(replacement);
                    j.Remove((object)edge);
                }
            }
            w.x((un)j);
            hierarchy.X();
        }

        /// <summary>
        /// hierarchy.w runs before the walk over items and hierarchy.m after it.
        /// </summary>
        private void m() {
            hierarchy.w();
            FJY.v(new FtY.TyL(this), hierarchy);
            hierarchy.m();
        }

        private sealed partial class TyL : FWs {
            internal FJn R;

            private readonly FtY owner;

            /// <summary>
            /// For each item not flagged iw, To is applied to the graph, the edges of YO.f(graph)
            /// are appended to j, and a is applied to the graph, so f reads the graph between To
            /// and a.
            /// </summary>
            public void oV(FWz item) {
                R = (FJn)(object)item;
                if (R.iw()) {
                    return;
                }
                R.To(owner.graph);
                P = YO.f(owner.graph);
                owner.j.p((Fp)P.Q());
                R.a(owner.graph);
            }

            internal TyL(FtY owner) {
                this.owner = owner;
            }
        }
    }
}
