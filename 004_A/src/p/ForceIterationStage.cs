/*
 * Runs one pass of force updates over a cached node order on each VU call. The order is collected
 * from the graph again after qf, or when graphInfo.de() differs from the recorded value. Nodes
 * whose h9() equals 1 skip the forces and only receive a new value from X.qe. Other nodes receive
 * every force in B, a value from X.qe and a t.XS pass, and the cached order is then reshuffled
 * around them.
 */
namespace p {
    sealed class ForceIterationStage : Gck {
        private Wc[] nodes;
        /// <summary>
        /// qf clears nodes and sets this to -1, so the next VU always collects the nodes again.
        /// </summary>
        private int graphVersion;
        private bool heatOrdering;
        /// <summary>
        /// Set in CollectNodes as B / 3 + 1 of the graph cast to Graph; a B of 30 gives 11.
        /// </summary>
        private int stride;
        private GQW inertia;
        private GQW forceResult;

        internal ForceIterationStage() : this(false) {
        }

        private double heatTolerance = 0.25;

        internal ForceIterationStage(bool heatOrdering) {
            this.inertia = new GQi();
            this.forceResult = new GQi();
            this.heatOrdering = heatOrdering;
        }

        public double HeatTolerance {
            get {
                return this.heatTolerance;
            }
            set {
                this.heatTolerance = value;
            }
        }

        public bool HeatOrdering {
            get {
                return this.heatOrdering;
            }
            set {
                this.heatOrdering = value;
            }
        }

        public override void qf() {
            this.nodes = null;
            this.graphVersion = -1;
        }

        public override void VU(GuO context) {
            Gut graphInfo = context.x();

            if (this.nodes == null || this.graphVersion != graphInfo.de()) {
                this.nodes = this.CollectNodes(graphInfo);
            } 

            // Reorder swaps entries of nodes while this loop walks the array, so which node sits
            // at each later index depends on those swaps.
            for (int index = 0; index < this.nodes.Length; index++) {
                Gut.jvC nodeInfo = graphInfo.WK(this.nodes[index]);

                if (nodeInfo.h9() != 1d) {
                    this.ApplyForces(nodeInfo, context);
                    this.Reorder(index, nodeInfo, context);
                } else {
                    nodeInfo.v();
                    nodeInfo.e(X.qe(nodeInfo, context));
                }
            }
        }

        private void Reorder(int index, GQG nodeInfo, GuO context) {
            double averageHeat = context.d().dp();
            double heat = nodeInfo.h6();

            if (!this.heatOrdering) {
                this.Swap(index, context.j().XS(index + 1));
                return;
            } 

            // With the default tolerance of 0.25 the threshold is 1.75 times averageHeat. A node
            // above it trades places with the entry stride + 1 positions ahead, wrapping around:
            // index 5, stride 11 and 30 nodes give index 17.
            if (heat > averageHeat * (2d - this.heatTolerance)) {
                this.Swap(index, (index + this.stride + 1) % this.nodes.Length);
            } 

            // Arrays of two or fewer nodes skip the extra swap. When R(0, 2) returns 1, two
            // positions drawn separately from R(index + 1, index + stride), each taken modulo the
            // length, are swapped; Swap ignores a pair of equal positions.
            if (this.nodes.Length <= 2) {
                return;
            } 

            if (context.j().R(0, 2) == 1) {
                this.Swap(context.j().R(index + 1, index + this.stride) % this.nodes.Length, context.j().R(index + 1, index + this.stride) % this.nodes.Length);
            } 
        }

        protected void ApplyForces(Gut.jvC nodeInfo, GuO context) {
            nodeInfo.v();

            // forceResult is one shared GQW that every force receives, cleared with qH before each
            // call, and nodeInfo.d gets each force's return value in turn. BeforeForce and
            // AfterForce are empty hooks.
            for (int index = 0; index < B.w; index++) {
                GQl currentForce = (GQl) B.H(index);
                this.forceResult.qH();
                this.BeforeForce(nodeInfo);
                nodeInfo.d(currentForce.XX(nodeInfo, context, this.forceResult));
                this.AfterForce(currentForce);
            }

            nodeInfo.e(X.qe(nodeInfo, context));
            // inertia is likewise reused across nodes and is cleared before t.XS receives it.
            this.inertia.qH();
            t.XS(nodeInfo, context, this.inertia);
        }

        private Wc[] CollectNodes(Gut graphInfo) {
            this.graphVersion = graphInfo.de();
            this.stride = ((zaldaNia.jalsaTro.Algorithms.Graph) graphInfo.@do()).B / 3 + 1;
            return graphInfo.@do().Ub();
        }

        protected void BeforeForce(Gut.jvC nodeInfo) {
        }

        protected void AfterForce(GQl force) {
        }

        private void Swap(int first, int second) {
            if (first != second) {
                Wc node = this.nodes[second];
                this.nodes[second] = this.nodes[first];
                this.nodes[first] = node;
            } 
        }
    }
}
