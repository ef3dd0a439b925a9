/*
 * Steps nodes one at a time each round over a cached node array. IF rebuilds the array when
 * data.de() changes. For nodes whose h9() is 1 it only refreshes e from bta.RL; every other node
 * gets the summed result of each bsy handler, and the array is then reordered. The force and
 * partialForce instances are reused, with RK() called before each use.
 */
namespace m {
    internal sealed class eTz : eWq {
        private double tolerance = 0.25;
        private WC[] nodes;
        private int revision;
        private bool shuffle;
        private int jump;
        private eei force;
        private eei partialForce;

        internal eTz() : this(false) {
        }

        internal eTz(bool f) {
            this.force = new eWT();
            this.partialForce = new eWT();
            this.shuffle = f;
        }

        public double b() {
            return tolerance;
        }

        public void a(double d) {
            tolerance = d;
        }

        public bool a() {
            return shuffle;
        }

        public void a(bool b) {
            this.shuffle = b;
        }

        public override void Fh() {
            this.nodes = null;
            // revision -1 together with a null array makes the next IF call GetNodes.
            this.revision = -1;
        }

        public override void IF(eeR context) {
            eeC data = context.p();
            if (nodes == null || revision != data.de()) {
                nodes = GetNodes(data);
            }
            // Swaps in Reorder change the array during this loop, so the node swapped into slot i
            // is not visited again this round.
            for (int i = 0; i < nodes.Length; i++) {
                eeC.RFp info = data.aO(nodes[i]);
                if (info.h9() == 1) {
                    info.s();
                    info.e(bta.RL(info, context));
                }
                else {
                    ComputeForces(info, context);
                    Reorder(i, info, context);
                }
            }
        }

        private void Reorder(int index, eeJ info, eeR context) {
            double radius = context.d().dp();
            double distance = info.h6();
            if (!shuffle) {
                // Without shuffle, the current node trades places with whichever slot
                // context.j().hP(index + 1) returns.
                Swap(index, context.j().hP(index + 1));
                return;
            }
            // With radius 10 and tolerance 0.25 the threshold is 17.5. For 10 nodes, jump 4 and
            // index 7, the swap target is (7 + 4 + 1) % 10 = 2.
            if (distance > radius * (2 - tolerance)) {
                Swap(index, (index + jump + 1) % nodes.Length);
            }
            if (nodes.Length > 2 && context.j().D(0, 2) == 1) {
                Swap(context.j().D(index + 1, index + jump) % nodes.Length, context.j().D(index + 1, index + jump) % nodes.Length);
            }
        }

        protected void ComputeForces(eeC.RFp info, eeR context) {
            info.s();
            for (int i = 0; i < bsy.u; i++) {
                eWL c = (eWL) bsy.I(i);
                // partialForce gets RK() before each handler, and each gg result is added to the
                // node through info.d.
                partialForce.RK();
                BeforeForce(info);
                info.d(c.gg(info, context, partialForce));
                AfterForce(c);
            }
            info.e(bta.RL(info, context));
            force.RK();
            bsz.gW(info, context, force);
        }

        private WC[] GetNodes(eeC data) {
            revision = data.de();
            // Integer division, so A = 10 gives jump 4. The value is refreshed together with the
            // array and revision.
            jump = ((zaldaNia.jalsaTro.Algorithms.Graph) data.@do()).A / 3 + 1;
            return data.@do().Vk();
        }

        protected void BeforeForce(eeC.RFp info) {
        }

        protected void AfterForce(eWL handler) {
        }

        private void Swap(int first, int second) {
            if (first != second) {
                WC tmp = nodes[second];
                nodes[second] = nodes[first];
                nodes[first] = tmp;
            }
        }
    }
}
