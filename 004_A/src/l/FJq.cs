/*
 * Reroutes candidate edges in order of their Tj value. The list is first sorted with TyE. Each
 * edge that has TM false, a Tj of at least 1, a segment list from R and FJd.X's approval then has
 * N run on its segments and is routed by FJd.K. cir holds the edge currently visited.
 */
namespace l
{
    internal sealed partial class FJq {
        private FJF X;

        private zaldaNia.jalsaTro.Algorithms.Graph h;

        private FJu f;

        private Fz cir;

        public FJq(FJF context) {
            cir = null;
            X = context;
            h = X.d();
            f = X.e();
        }

        public void K(uW edges) {
            E(edges);
            for (uF cursor = edges.Q(); cursor.l; cursor.D()) {
                cir = cursor.W;
                // An edge is skipped when TM holds for it or its Tj is below 1.
                if (X.TM(cir) || X.Tj(cir) < 1) {
                    continue;
                }
                uW segments = X.R(cir);
                if (segments != null && FJd.X(X, cir)) {
                    H(segments);
                    FJd.K(X, cir);
                }
            }
        }

        public void H(uW edges) {
            uF cursor = edges.Q();
            while (true) {
                if (!cursor.l) {
                    break;
                }
                N(cursor.W);
                cursor.D();
            }
        }

        private void E(uW edges) {
            edges.e(new FJq.TyE(this));
        }

        internal sealed class TyE : System.Collections.IComparer {
            private readonly FJq owner;

            public int Compare(object first, object second) {
                Fz firstEdge = (Fz)first;
                Fz secondEdge = (Fz)second;
                // Operands reach Fr.j as (second, first), which reverses Fr.j's order, so larger
                // Tj values come first when Fr.j ranks ascending.
                return Fr.j(this.owner.X.Tj(secondEdge), this.owner.X.Tj(firstEdge));
            }

            internal TyE(FJq owner) {
                this.owner = owner;
            }
        }
    }
}
