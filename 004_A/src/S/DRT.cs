/*
 * Runs the DRy computation with weights that make darts around the tree's nodes expensive. Every
 * dart of bwk.p() weighs 1, and the dart bwk.Cd returns for each collected dart weighs 50000. Both
 * a overloads must be called before wy, because CollectDarts reads the face darts and the tree.
 */
#pragma warning disable 109
namespace S {
    internal sealed partial class DRT:DRy {
        private DuL faceDarts;
        private DuD tree;
        public void a(DuL e) {
            this.faceDarts=e;
        }
        public void a(DuD e) {
            this.tree=e;
        }
        public override void wy() {
            eL weights = bwk.p().pb();
            for (eD dr = bwk.p().pj();dr.L;((Df) dr).h()) {
                Dz y=dr.h;
                weights.G(y, 1);
            }
            for (eD dr = this.CollectDarts().c();dr.L;((Df) dr).h()) {
                weights.G(bwk.Cd(dr.h), 50000);
            }
            this.a((Db) weights);
            // The weights become B, and the map goes to DQ only after base.wy has used it.
            base.wy();
            bwk.p().DQ(weights);
        }
        private
        eM CollectDarts() {
            DRT.NHt collector = new DRT.NHt(this);
            Due.D(collector, this.tree);
            return collector.O;
        }
        private sealed partial class NHt: DRI {
            private readonly DRT owner;
            public
            void Cm(DRb e) {
                // Nodes for which ix or iw is true add nothing; every other node is a DRz whose
                // node's face darts are appended to O.
                if (e.ix()) {
                    return;
                }
                if (e.iw()) {
                    return;
                }
                DRz treeNode = (DRz) e;
                eP node=treeNode.a();

                for (eD dr = this.owner.faceDarts.yd(node).c();dr.L;((Df) dr).h()) {
                    this.O.Add(dr.h);
                }
            }
            public NHt(DRT e) {
                this.owner = e;
                this.O = new eM();
            }
        }
    }
}
