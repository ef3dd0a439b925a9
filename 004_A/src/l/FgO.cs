namespace l {

    using System.Text;

    internal sealed partial class FgO : FgA {

        /**
         * The graph of the orthogonal representation.
         */
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        /**
         * The orthogonal representation.
         */
        protected FWF representation;

        /// <summary>
        /// Maps an edge to its bend arc in the network. The flow on that arc is the edge's bend
        /// count.
        /// </summary>
        private ug bends;
        private ug lengthArcs;
        private int totalBendCount = 0;
        /**
         * Precision factor for lengths represented by double.
         */
        private static double precision = 0.001;
        private bool infoPrint;
        public FgO() {
        }
        /**
         * Returns the number of bends.
         *
         * @return the number of bends.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public int b1() {
            return totalBendCount;
        }
        /**
         * Sets the orthogonal representation on which this algorithm works.
         * @param representation the orthogonal representation on which this algorithm works.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void b0(FWF representation) {
            this.representation = representation;
            this.graph = this.representation.p();
        }
        /**
         * Builds a network from this graph, solves it
         * and embeds the solution into the orthogonal representation.
         */
        public void eT() {
            ut.I(this, 1, "------->>> Entering Layout Phase");
            
            Fl overallTime = new Fl();
            Fl time = new Fl();

            zaldaNia.jalsaTro.Algorithms.Graph net = new zaldaNia.jalsaTro.Algorithms.Graph();
            uc graphToNet = net.OK();
            ug edgeCostsNet = net.Ot();
            ug lowerBoundNet = net.Ot();
            v(net, graphToNet, edgeCostsNet, lowerBoundNet);

            ut.I(this, 3, "Prof: ---> Constructing network took " + time);
            ug embedding = this.graph.Ot();
            // The embedding has to be filled before it is handed to the representation. The
            // network maps are released only after that handoff.
            N(net, graphToNet, edgeCostsNet, lowerBoundNet, embedding);

            // This debug printout shows only edges that have bends or a labelled endpoint, as
            // chosen by EdgeFilter.
            if (infoPrint) {
                FiF printer = new FiF();
                Fs vLabels = this.graph.xB(Fig.u);
                Fuv pairing = this.representation.o();
                printer.f(this.representation, new EdgeFilter(embedding, vLabels, pairing));
            }

            this.representation.P(embedding, this.graph.Oi().W, FWx.E);
            this.graph.wt(embedding);
            net.ww(graphToNet);
            net.wt(edgeCostsNet);
            net.wt(lowerBoundNet);
            ut.I(this, 1, "Prof: -> Total running time of layout Phase: " + overallTime);
            ut.I(this, 1, "<<<------- Leaving Layout Phase");
        }

        /**
         * Solves the network and embeds the solution
         * into the orthogonal representation.
         */
        protected void N(zaldaNia.jalsaTro.Algorithms.Graph n, uc map, ug edgeCosts, ug lowerBounds, ug embedding) {
            Fl time = new Fl();
            // Reset so that repeated runs do not add to an earlier count.
            totalBendCount = 0;

            ug flow = n.Ot();
            Fev worker = new Fev();
            worker.x(n, (Fs)null, lowerBounds, edgeCosts, map, flow, (uc)null);

            ut.I(this, 3, "Prof: ---> Solving Network took " + time);
            time.s();
            ut.I(this, 5, "Bends of edges: ");
            uF cursor = this.graph.Oi();
            while (cursor.l) {
                Fz edge = cursor.W;
                // encode bends in String
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int forward = flow.V(bends.U(edge));
                // The twin edge's bend arc carries the bends in the opposite direction, so its
                // flow is written with '>'.
                int backward = flow.V(bends.U(representation.oB(edge)));

                appendRepeated(sb, backward, '>');
                appendRepeated(sb, forward, '<');

                totalBendCount += Ah.bh.Q<System.Text.StringBuilder>(sb, 110, '\u000C');

                embedding.S(edge, FYl.M<object>(sb, 881, 778));
                // Edges whose source node has a value of 4 or more here get no length arc and use
                // the minimum length of 1.
                if (edge.u.w >= 4) {
                    representation.MV(edge, 1);
                } else {
                    int length = flow.V(lengthArcs.U(edge));
                    representation.MV(edge, length + 1);
                }
                cursor.D();
            }
            // Each bend was counted once from the edge and once from its twin.
            totalBendCount = totalBendCount / 2;
            ut.I(this, 1, "Stat: Number of bends: " + totalBendCount);
            ut.I(this, 3, "Prof: ---> Parsing ILP solution took " + time);
        }

        /**
         * Encodes a number of bends in <code>v</code>.
         *
         * @param v the string encoding
         * @param cost the number of bends
         * @param c the type of bend, &lt; or &gt;.
         */
        private static void appendRepeated(StringBuilder v, double cost, char c) {
            int count = ui.wf(FWi.j(cost + precision, 'Ø', 169));
            for (int i = 0; i < count; i++) {
                np.l<StringBuilder>(v, c, 'ͭ', 845);
            }
        }
        /**
         * Returns <code>true</code> if information concerning Profiling and status should be printed.
         * By default, infoPrint is switched off.
         *
         * @return <code>true</code> if information concerning Profiling and status should be printed.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return this.infoPrint;
        }

        /**
         * Set <code>infoPrint</code> to <code>true</code> if information concerning Profiling and
         * status should be printed. By default, infoPrint is switched off.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool infoPrint) {
            this.infoPrint = infoPrint;
        }
        private static readonly System.Nullable<int> Zero = new System.Nullable<int>(0);
        private static readonly System.Nullable<int> One = new System.Nullable<int>(1);
        private static readonly System.Nullable<int> Three = new System.Nullable<int>(3);
        /// <summary>
        /// Lets through edges that have a non-empty bend string, or whose pair partner or whose
        /// partner's partner is labelled.
        /// </summary>
        private sealed class EdgeFilter : Yu {
            private readonly ug bends;
            private readonly Fs vLabel;
            private readonly Fuv equality;
            public EdgeFilter(ug bends, Fs labels, Fuv pairing) {
                this.bends = bends;
                vLabel = labels;
                equality = pairing;
            }
            public override bool r(object o) {
                Fz edge = (Fz)o;
                if (Fcz.L<string>((string)bends.U(edge), 'ȸ', 572) > 0) {
                    // edge with bends
                    return true;
                }
                return vLabel.r(equality.P(edge)) || vLabel.r(equality.P(equality.H(edge)));
            }
        }
    }
}
