/*
 * Drives an embedding pass over a graph: al stores the graph, then aB or W attach an niK
 * embedding, run a check on it, build the result through P, q, F and J, and set an outer face on
 * the embedding. Vertices live in S, while the per-side lists in n, U and removedEdges hold
 * per-run state that G resets. Y and l join two endpoints with a shared nHV link, and A moves
 * edges into removedEdges, whose P values h returns.
 */
namespace l {
    internal partial class nHp : nHy {
        internal niK cil;
        internal zaldaNia.jalsaTro.Algorithms.Graph Q;
        internal nHa[] S;
        /// <summary>
        /// One list per side, indexed 0 and 1 everywhere below.
        /// </summary>
        protected nHU[] n;
        protected nHU U;
        /// <summary>
        /// Gathers every edge list passed to A; h reads it back.
        /// </summary>
        private nHU removedEdges;
        internal nHH X;
        public nHp() : this(new nHB()) {
        }
        internal nHp(nHH factory) {
            n = new nHU[2];
            U = new nHU();
            removedEdges = new nHU();
            n[0] = new nHU();
            n[1] = new nHU();
            X = factory;
        }
        public override string ToString() {
            // S is null until set elsewhere, so this guards a call made before then.
            if (S == null) {
                return "nodes not initialized yet";
            }
            string text = string.Empty;
            for (int index = 0; index < S.Length; index++) {
                text = nsT.Avg.t<string, string, string>(text, gO.v<object>(S[index], 'İ', 367), "\n", 480, 'Ƣ');
            }
            return text;
        }
        protected virtual void G() {
            for (int side = 0; side < 2; side++) {
                n[side].I();
            }
            removedEdges.I();
            U.I();
        }
        private bool o(Dp edge) {
            // Returns false when no embedding is attached, so it can be called before aB or W.
            if (cil == null) {
                return false;
            }
            return cil.IH(cil.TB(edge));
        }
        protected static nHQ l(nHe first, nHe second, int firstSide, int secondSide, int kind) {
            if (second.F()) {
                return Y(first, second, firstSide, secondSide, kind);
            }
            return second.I();
        }
        protected internal static nHQ Y(nHe first, nHe second, int firstSide, int secondSide, int kind) {
            // Endpoints that already share the same link at the given sides reuse it rather than
            // getting a second one.
            if (object.ReferenceEquals(first.m(firstSide), second.m(secondSide))) {
                return first.m(firstSide);
            }
            nHV link;
            // The endpoint with the smaller OQ goes first: OQ values 5 and 3 give nHV(second,
            // first, 1).
            if (first.OQ() < second.OQ()) {
                link = new nHV(first, second, 1);
            } else {
                link = new nHV(second, first, 1);
            }
            nHQ result = link;
            // For each endpoint, a nonzero side attaches through gf and side 0 through gn.
            if (firstSide != 0) {
                first.gf(result);
            } else {
                first.gn(result);
            }
            if (secondSide != 0) {
                second.gf(result);
            } else {
                second.gn(result);
            }
            return result;
        }
        protected virtual void Dj(nHa vertex, int side, int index) {
            while (vertex.gf(index)) {
                // side ^ 1 is the opposite side, turning 0 into 1 and 1 into 0.
                vertex.Dz(vertex.x().L(), side ^ 1, side);
            }
        }
        private void A(nHU edges, nHa vertex) {
            DV cursor = edges.N();
            while (cursor.J) {
                nHQ edge = (nHQ)cursor.i();
                // The given vertex is skipped, so gD is called only on the edge's other end.
                if (!object.ReferenceEquals(edge.m(), vertex)) {
                    edge.m().gD(edge);
                }
                edge.RR();
            }
            removedEdges.gp(edges);
        }
        protected virtual void q() {
            for (int index = 0; index < S.Length; index++) {
                S[index].W();
            }
        }
        private bool TestEmbedding(niK embedding) {
            if (embedding == null) {
                // On null input cil keeps its earlier value.
                return false;
            }
            cil = embedding;
            return this.aR(embedding.k());
        }
        private bool CollectConflicts(niK embedding) {
            if (embedding == null) {
                return false;
            }
            cil = embedding;
            return m(embedding.k());
        }
        private void BuildEmbedding() {
            // BuildEmbedding runs the four steps in this fixed order after the check has set cil.
            P();
            q();
            F();
            J();
        }
        public virtual bool aB(niK embedding) {
            if (!TestEmbedding(embedding)) {
                return false;
            }
            BuildEmbedding();
            embedding.S();
            nsz faces = embedding.t();
            // Outer face selection runs only when the embedding reports at least one face.
            if (faces.r) {
                nif outerFace = null;
                int maxSize = 0;
                for (nsz cursor = embedding.t(); cursor.r; cursor.e()) {
                    int size = cursor.hd().r().V;
                    // Strict > keeps the first of equal sizes: sizes 3, 5, 5 pick the first
                    // 5-sized face, and if every size is 0 outerFace stays null.
                    if (size > maxSize) {
                        maxSize = size;
                        outerFace = cursor.hd();
                    }
                }
                embedding.d(outerFace);
                if (!embedding.p()) {
                    throw new System.Exception("Constructed planar embedding was corrupt!");
                }
            }
            return true;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual De h() {
            De result = new De();
            DV cursor = removedEdges.N();
            while (cursor.J) {
                // Each removed edge contributes its P value, cast to Dy.
                result.f((Dy)((nHQ)cursor.i()).P());
            }
            return result;
        }
        public virtual bool W(niK embedding) {
            // Unlike aB, the embedding is built whatever the check returns, and the first face
            // from t() becomes the outer face without comparing sizes.
            bool planar = CollectConflicts(embedding);
            BuildEmbedding();
            embedding.S();
            nif outerFace = embedding.t().hd();
            embedding.d(outerFace);
            return planar;
        }
        internal virtual void al(zaldaNia.jalsaTro.Algorithms.Graph graph) {
            Q = graph;
            // Q must be set before OC runs.
            OC();
        }
    }
}
