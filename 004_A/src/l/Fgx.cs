/*
 * Derives bend strings and edge lengths for an orthogonal representation from the flow a network
 * solver finds. eT allocates an embedding map; c builds the network through e, which returns the
 * supply and fills the two terminals, then p solves it, turns the arc flows of each edge into a
 * string of '<' and '>' characters plus a length, and drops the arc maps. If reverseEdges is set,
 * N runs next. eT then passes the embedding, the graph's first edge and FWx.E to ortho.P and
 * disposes of the embedding.
 */
namespace l {
    using System.Text;

    internal partial class Fgx : FgA {

        /**
         * The graph of the orthogonal representation.
         */
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        /**
         * The orthogonal representation.
         */
        protected FWF ortho;
        /// <summary>
        /// Edge-to-arc maps read by p; p disposes of each of them at its end, so they must be
        /// filled again before p can run again.
        /// </summary>
        protected ug faceArcs;
        protected ug nodeArcs;
        protected ug reverseNodeArcs;
        protected ug lengthArcs;
        protected ug reverseLengthArcs;
        protected ug arcCosts;
        protected ug arcBounds;
        protected int totalBendCount;
        protected bool useBounds;
        protected FWn networkSolver;
        private bool reverseEdges;

        public Fgx() {
            // FWh is the default solver; a(FWn) replaces it before eT runs.
            networkSolver = new FWh();
        }

        /**
         * Sets the orthogonal representation to work on.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void b0(FWF representation) {
            ortho = representation;
            graph = representation.p();
        }

        /**
         * @return a boolean indicating whether to use lower and upper bounds on the flow
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool c() {
            return useBounds;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void b(bool use) {
            useBounds = use;
        }

        /**
         * @return a boolean indicating whether to reverse edges
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool b() {
            return reverseEdges;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void c(bool reverse) {
            reverseEdges = reverse;
        }

        /**
         * Sets the network solver.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(FWn solver) {
            networkSolver = solver;
        }

        /**
         * @return the number of edge bends
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int b1() {
            return totalBendCount;
        }

        /**
         * Builds a network from this graph, solves it
         * and embeds the solution into the orthogonal representation.
         */
        public virtual void eT() {
            ug embedding = graph.Ot();
            c(embedding);
            ortho.P(embedding, graph.Oi().W, FWx.E);
            graph.wt(embedding);
        }

        public virtual void c(ug embedding) {
            zaldaNia.jalsaTro.Algorithms.Graph net = new zaldaNia.jalsaTro.Algorithms.Graph();
            ug nodeMapping = net.Ot();
            uh edgeMapping = new uh();
            uh faceMapping = new uh();

            uA[] terminals = new uA[2];
            uc lowerBounds = net.OK();
            int supply = e(net, nodeMapping, edgeMapping, terminals, lowerBounds, faceMapping);
            p(net, supply, nodeMapping, terminals, edgeMapping, faceMapping, embedding, lowerBounds);
            // Edge reversal runs after p, so N sees the finished bend strings in embedding.
            if (reverseEdges) {
                N(ortho, embedding);
            }
            net.wt(nodeMapping);
            // nodeMapping and lowerBounds were created on net and are released through it here.
            net.ww(lowerBounds);
        }

        protected virtual double p(zaldaNia.jalsaTro.Algorithms.Graph net, int supply, ug nodeMapping, uA[] terminals, uh edgeMapping, uh faceMapping, ug embedding, uc lowerBounds) {
            Fl timer = new Fl();

            // flow on the arcs of the network
            ug flow = net.Ot();
            double cost = -1d;
            cost = networkSolver.p(net, terminals[0], terminals[1], nodeMapping, flow, supply, edgeMapping, faceMapping, arcCosts, arcBounds);
            ut.U(this, "---> Solving Network took " + timer);
            timer.s();
            totalBendCount = 0;
            // One builder with capacity 12 is shared by every edge of the loop.
            StringBuilder bends = new StringBuilder(12);
            uF cursor = graph.Oi();
            while (cursor.l) {
                Fz edge = cursor.W;
                Fz twin = ortho.oB(cursor.W);
                YO.T<StringBuilder>(bends, 0, 'ǋ', 'Ǥ');

                // Node and length arcs may be missing and then count as zero flow, whereas
                // faceArcs must map every edge and its twin, since those lookups are not
                // null-checked.
                object arc = reverseNodeArcs.U(edge);
                int sourceReverseFlow = arc != null ? flow.V(arc) : 0;
                arc = nodeArcs.U(edge);
                int sourceFlow = arc != null ? flow.V(arc) : 0;
                // Characters follow the edge from source-side flows to face flows to target-side
                // flows; e.g. sourceFlow 1 and faceFlow 2 with all others 0 yield <<<.
                l(bends, sourceFlow, '<');
                l(bends, sourceReverseFlow, '>');

                int faceFlow = flow.V(faceArcs.U(edge));
                int twinFaceFlow = flow.V(faceArcs.U(twin));
                l(bends, twinFaceFlow, '>');
                l(bends, faceFlow, '<');

                arc = reverseNodeArcs.U(twin);
                int targetReverseFlow = arc != null ? flow.V(arc) : 0;
                arc = nodeArcs.U(twin);
                int targetFlow = arc != null ? flow.V(arc) : 0;
                l(bends, targetReverseFlow, '<');
                l(bends, targetFlow, '>');

                totalBendCount += Ah.bh.Q<StringBuilder>(bends, 964, 'Φ');

                // store the bend string of the edge
                embedding.S(edge, FYl.M<object>(bends, 97, 26));

                arc = lengthArcs.U(edge);
                int lengthFlow = arc != null ? flow.V(arc) : 0;
                arc = reverseLengthArcs.U(edge);
                int reverseLengthFlow = arc != null ? flow.V(arc) : 0;
                // Length is the net length flow plus one: lengthFlow 3 and reverseLengthFlow 1
                // give 3, and no length arcs give 1.
                ortho.MV(edge, lengthFlow - reverseLengthFlow + 1);
                cursor.D();
            }
            ut.I(this, 1, "Number of bends: " + (totalBendCount / 2));
            // The running sum is halved with integer division, so an odd total like 7 becomes 3;
            // the log line above prints the same halved value.
            totalBendCount /= 2;
            ut.I(this, 3, "---> Parsing Network solution took " + timer);

            // get rid of attributes
            graph.wt(lengthArcs);
            graph.wt(reverseLengthArcs);
            graph.wt(faceArcs);
            graph.wt(nodeArcs);
            graph.wt(reverseNodeArcs);
            // Returns the cost reported by the solver; the -1 initial value is overwritten by the
            // solver call.
            return cost;
        }

        /// <summary>
        /// Appends c exactly cost times; a zero or negative cost appends nothing.
        /// </summary>
        protected static void l(StringBuilder v, int cost, char c) {
            for (int i = 0; i < cost; i++) {
                np.l<StringBuilder>(v, c, '6', 22);
            }
        }
        protected static readonly System.Nullable<int> Zero = new System.Nullable<int>(0);
        protected static readonly System.Nullable<int> One = new System.Nullable<int>(1);
        protected static readonly System.Nullable<int> Three = new System.Nullable<int>(3);
    }
}
