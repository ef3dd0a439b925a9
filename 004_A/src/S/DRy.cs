/*
 * Prepares balance and node-dart maps for the Iz base. In p, it runs N between two terminals and
 * turns the resulting flows into a text label per dart and a value stored through bwk.em. Unless
 * a(Db) replaces it, B weighs every dart 1. For nodes where bwk.CC holds, the flow of assigned
 * darts is then moved onto the node dart, and labels are merged into the neighbouring dart. The
 * temporary maps go to DQ at the end.
 */
using System.Text;
#pragma warning disable 109
namespace S {
    internal class DRy:Iz {
        public DRy() {
            this.B = new DRy.ConstantOneMap();
        }
        public virtual
        void a(eL e) {
            this.balances=e;
        }
        public virtual void b(eL e) {
            this.bounds=e;
        }
        public virtual void a(Db e) {
            this.B = e;
        }
        //------------------------------------------------------------------------------
        public virtual void a(eX e) {
            this.R = e;
        }
        public virtual void a(bool e) {
            this.C = e;
        }
        //------------------------------------------------------------------------------
        public override void wy() {
            c(false);
            this.nodeDarts = bwj.pN();
            // Caller balances are used when set; otherwise a new map is filled by bwk.F for the
            // first dart of bwj.pj() and passed to DQ once c has it.
            if (this.balances != null) {
                c(this.balances);
            } else {
                eL defaultBalances = bwj.pb();
                c(defaultBalances);
                bwk.F(defaultBalances, bwj.pj().h, DRs.A);
                bwj.DQ(defaultBalances);
            }
            bwj.DX(this.nodeDarts);
        }
        //------------------------------------------------------------------------------
        protected override
        double p(zaldaNia.jalsaTro.Algorithms.Graph network, int flowAmount, eL costMap,
                 eP[] terminals, KD edgeGroups, KD groupSets, eL labelMap, eX nodeMap) {
            DG timer = new DG();
            eL flowMap = network.pb();
            double result=-1d;
            result = N.p(network, terminals[0], terminals[1], costMap, flowMap, flowAmount, edgeGroups, groupSets, X, P);
            timer.U();
            for (eD edges = bwj.pj();edges.L;((Df) edges).h()) {
                Dz edge = edges.h;
                Dz reverse = bwk.Cd(edges.h);
                StringBuilder label = new StringBuilder();
                object upper = K.u(edge);
                object lower = D.u(edge);
                // A dart with no entry in K or D counts as zero flow.
                int upperFlow = upper == null ? 0 : flowMap.m(upper);
                int lowerFlow = lower == null ? 0 : flowMap.m(lower);
                // The label order is lower '<', upper '>', reverse '>', edge '<', then reverse
                // upper '<' and reverse lower '>'.
                Iz.E(label, lowerFlow, '<');
                Iz.E(label, upperFlow, '>');
                int edgeFlow = flowMap.m(bwl.u(edge));
                int reverseFlow = flowMap.m(bwl.u(reverse));
                Iz.E(label, reverseFlow, '>');
                Iz.E(label, edgeFlow, '<');
                upper = K.u(reverse);
                lower = D.u(reverse);
                int reverseUpperFlow = upper == null ? 0 : flowMap.m(upper);
                int reverseLowerFlow = lower == null ? 0 : flowMap.m(lower);
                Iz.E(label, reverseUpperFlow, '<');
                Iz.E(label, reverseLowerFlow, '>');
                // Each label adds its DPv.G value to A, which is halved after both loops.
                A += DPv.G<StringBuilder>(label, 'ɼ', 521);
                labelMap.h(edge, Kw.BL.F<object>(label, 374, 275));
                int total = flowMap.m(bwm.u(edge));
                int correction = 0;
                if (!this.IsSpecialNode(edge.c)) {
                    correction = flowMap.m(u.u(edge));
                }
                // The stored value is total minus correction plus one; for example, total 4 and
                // correction 1 give 4. correction stays 0 when edge.c is a node for which Cf or CC
                // holds.
                bwk.em(edge, total - correction + 1);
            }
            for (eR nodes = bwj.pL();nodes.L;nodes.h()) {
                eP node = nodes.A;
                // Only nodes for which bwk.CC holds are processed; bounds must have been set
                // through b(eL), because it is read without a null check.
                if (!bwk.CC(node)) {continue;}
                for (eD darts = node.I();darts.L;((Df) darts).h()) {
                    Dz dart = bwk.Cd(darts.h);
                    if (!this.bounds.q(dart)) {continue;}
                    Dz nodeDart = (Dz) this.nodeDarts.u(node);
                    Dz assigned = (Dz) this.dartAssignment.u(dart);
                    if (assigned == null) {continue;}
                    int amount = flowMap.m(assigned);
                    // Darts with no assignment or no positive flow are skipped; the others add
                    // their flow to the node dart's value read by Cb.
                    if (amount <= 0) {continue;}
                    bwk.em(nodeDart, bwk.Cb(nodeDart) + amount);
                    Dz reverse = bwk.Cd(dart);
                    string dartLabel = (string) labelMap.u(dart);
                    string reverseLabel = (string) labelMap.u(reverse);
                    // The cursor from node.H(reverse) is advanced once by Ob to reach the
                    // neighbouring dart, whose labels take in this dart's labels before this
                    // dart's labels are cleared.
                    eD adjacent = node.H(reverse);
                    adjacent.Ob();
                    Dz next = adjacent.h;
                    Dz nextReverse = bwk.Cd(adjacent.h);
                    string nextLabel = (string) labelMap.u(next);
                    string nextReverseLabel = (string) labelMap.u(nextReverse);
                    labelMap.h(next, Dus.N<string, string>(dartLabel, nextLabel, 384, 'Ʈ'));
                    labelMap.h(nextReverse, Dus.N<string, string>(nextReverseLabel, reverseLabel, 259, 'ĭ'));
                    labelMap.h(dart, string.Empty);
                    labelMap.h(reverse, string.Empty);
                }
            }
            A /= 2;
            // The temporary maps go to bwj.DQ, and the flow map goes to network.DQ.
            bwj.DQ(bwm);
            bwj.DQ(u);
            bwj.DQ(bwl);
            bwj.DQ(D);
            bwj.DQ(K);
            bwj.DQ(this.dartAssignment);
            network.DQ(flowMap);

            return result;
        }
        private bool IsSpecialNode(eP node) {
            return bwk.Cf(node) || bwk.CC(node);
        }
        //------------------------------------------------------------------------------
        protected eX R;
        protected Db B;
        protected bool C;
        private eL dartAssignment;
        private eX nodeDarts;
        private eL balances;
        private eL bounds;
        protected static readonly int? d = 2;
        /// <summary>
        /// The default weight map: m returns 1 for any key.
        /// </summary>
        private sealed class ConstantOneMap: KO {
            public ConstantOneMap() {
            }
            override public
            int m(object e) {
                return 1;
            }
        }
    }
}
