/*
 * Walks the groups that FJY.J yields for the layout data T, after a single Q.Av call. Groups
 * flagged by ix are skipped, and groups flagged by iw only have their node released through Q.TA.
 * Every other group's node has v and then P run on it when Q.TM reports a non-zero count, and Q.TA
 * is called for it in either case. N is the one-shot entry: it builds a handler for the context
 * and runs f.
 */
namespace l
{
    internal sealed partial class FJK {
        private FJF Q;

        private zaldaNia.jalsaTro.Algorithms.Graph J;

        private FJu T;

        /// <summary>
        /// Graph and layout are read from the context once, here, and are then used by f and by the
        /// Tyd callback.
        /// </summary>
        public FJK(FJF context) {
            Q = context;
            J = Q.d();
            T = Q.e();
        }

        public static void N(FJF context) {
            FJK handler = new FJK(context);
            handler.f();
        }

        public void f() {
            Q.Av();
            FJY.J(new FJK.Tyd(this), T);
        }

        private sealed class Tyd : FWs {
            private readonly FJK owner;

            public void oV(FWz item) {
                FJg group = (FJg)(object)item;
                uA node = group.a();
                // For an ix group nothing happens at all, not even the Q.TA release that the other
                // branches end with.
                if (group.ix()) {
                    return;
                }
                uW edges = owner.Q.TM(node);
                // Q.TM has already been called for the node at this point, even though an iw group
                // ignores the result and is only released.
                if (group.iw()) {
                    owner.Q.TA(node);
                    return;
                }
                // v always runs before P, and both run only when TM's result has a non-zero l.
                if (edges.l != 0) {
                    owner.v(node);
                    owner.P(node);
                }
                owner.Q.TA(node);
            }

            internal Tyd(FJK owner) {
                this.owner = owner;
            }
        }
    }
}
