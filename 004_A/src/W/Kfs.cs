namespace W;


internal sealed partial class Kfs {
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    private KYK options;
    private KYr structure;

    public Kfs(zaldaNia.jalsaTro.Algorithms.Graph graph, KYK options) {
        this.graph = graph;
        this.options = options;
        structure = new KYr(this.graph, this.options);
        I = new se();
        v = new se();
    }

    public void J() {
        structure.M();
    }

    public se c() {
        return v;
    }

    public se e() {
        return I;
    }

    public void N() {
        I.Clear();
        v.Clear();
        v.W((KB)graph.A());
        structure.P();
        structure.t();
        Decompose();
        sK cursor = I.d();
        for (cursor.T(); cursor.W; cursor.i()) {
            Kz edge = cursor.D;
            Kz replacement = structure.kk(edge);
            if (replacement != null) {
                I.h((object)replacement);
                I.Remove((object)edge);
            }
        }
        v.H((sr)I);
        structure.K();
    }

    private void Decompose() {
        structure.o();
        KYs.M(new Kfs.OhM(this), structure);
        structure.w();
    }

    private sealed partial class OhM : Kwv {
        internal KYB component;
        private readonly Kfs owner;

        public void iU(Kwg a) {
            component = (KYB)(object)a;
            // Components for which iw holds are skipped and add nothing to owner.I.
            if (component.iw()) {
                return;
            }
            component.ki(owner.graph);
            I = ca.h(owner.graph);
            owner.I.W((KB)I.d());
            component.a(owner.graph);
        }

        internal OhM(Kfs owner) {
            this.owner = owner;
        }
    }
}
