/*
 * Implements the abstract graph's per-element storage as maps keyed by node or edge. These maps
 * hold layout objects, label arrays, and two reverse maps, J and H, through which UC finds a
 * label's owner. JC and HC create and store a default entry on first access, so later changes made
 * through the returned object persist. EP keeps the reverse maps in step whenever labels are
 * replaced.
 */
namespace A {
    public class VZE : FZE {
        private IEE nodeLayouts;
        private XBE edgeLayouts;
        protected IEE M;
        protected XBE D;
        protected IVC J;
        protected IVC H;
        public VZE() {
            J= new VAC();
            H= new VAC();
            nodeLayouts= XS();
            M= XS();
            edgeLayouts= BC();
            D= BC();
        }
        public VZE(FZE S):this(S, (JU)S.IS()) {
        }
        /// <summary>
        /// These fields are assigned from XS and BC after the base copy runs, not taken from S's
        /// own maps.
        /// </summary>
        public VZE(FZE S, JU P):base(S, P) {
            J= new VAC();
            H= new VAC();
            nodeLayouts= XS();
            edgeLayouts= BC();
            M= XS();
            D= BC();
        }
        public VZE(VZE S, JU P):this((FZE)S, P) {
        }
        protected override RBE.BBE VE() {
            return new ODE.YDE();
        }
        /// <summary>
        /// Creates a default with CP on the first request and stores it, so every later call for S
        /// returns that same object.
        /// </summary>
        public override FQE JC(KSE S) {
            FQE layout= (FQE)nodeLayouts.Q(S);
            if (layout==null) {
                layout= CP();
                nodeLayouts.H(S, layout);
            }
            return layout;
        }
        public virtual void BP(KSE S, FQE P) {
            nodeLayouts.H(S, P);
        }
        public virtual void BP(ABE S, NQE P) {
            edgeLayouts.H(S, P);
        }
        public override NQE JC(ABE S) {
            NQE layout= (NQE)edgeLayouts.Q(S);
            if (layout==null) {
                layout= SP();
                edgeLayouts.H(S, layout);
            }
            return layout;
        }
        public override RQE[] HC(KSE S) {
            RQE[] labels= (RQE[])M.Q(S);
            if (labels==null) {
                labels= new RQE[0];
                M.H(S, labels);
            }
            return labels;
        }
        public virtual void EP(KSE S, RQE P) {
            RQE[] labels= new RQE[1];
            labels[0]= P;
            EP(S, labels);
        }
        /// <summary>
        /// Old labels of S are passed to J.J before the new array is stored. Each new label is then
        /// passed to J.D with S, so UC's lookup through J.M follows the current labels. An empty P
        /// leaves S with an empty label array.
        /// </summary>
        public virtual void EP(KSE S, RQE[] P) {
            object previous= M.Q(S);
            if (previous is RQE[]) {
                RQE[] oldLabels= (RQE[])previous;
                for (int i= 0; i < oldLabels.Length; ++i) {
                    RQE label= oldLabels[i];
                    J.J(label);
                }
            }
            M.H(S, P);
            for (int i= 0; i < P.Length; ++i) {
                RQE label= P[i];
                J.D(label, S);
            }
        }
        /// <summary>
        /// Same replacement order as the node version, using D and H.
        /// </summary>
        public virtual void EP(ABE S, UQE[] P) {
            object previous= D.Q(S);
            if (previous is UQE[]) {
                UQE[] oldLabels= (UQE[])previous;
                for (int i= 0; i < oldLabels.Length; ++i) {
                    UQE label= oldLabels[i];
                    H.J(label);
                }
            }
            D.H(S, P);
            for (int i= 0; i < P.Length; ++i) {
                H.D(P[i], S);
            }
        }
        public override UQE[] HC(ABE S) {
            UQE[] labels= (UQE[])D.Q(S);
            if (labels==null) {
                labels= new UQE[0];
                D.H(S, labels);
            }
            return labels;
        }
        public override KSE UC(RQE S) {
            return (KSE)J.M(S);
        }
        public override ABE UC(UQE S) {
            return (ABE)H.M(S);
        }
        protected virtual NQE SP() {
            return new PQE();
        }
        protected virtual FQE CP() {
            return new VQE();
        }
    }
}
