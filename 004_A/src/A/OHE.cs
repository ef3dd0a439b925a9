using zaldaNia.jalsaTro.Algorithms;

namespace A {
    public class OHE : JG {
        internal object md;
        internal UBE me;
        internal VSE L;

        /// <summary>
        /// Instantiates a new instance that uses the given core algorithm.
        /// </summary>
        /// <param name="algorithm">core algorithm to use</param>
        public OHE(YCE algorithm) : this() {
            AV = algorithm;
        }

        /// <summary>
        /// Instantiates a new instance without a core algorithm.
        /// </summary>
        public OHE() {
            md = ADE.L;
            me = new UBE();
            L = new VSE();
        }

        /// <summary>
        /// Gets or sets the key of the data provider that selects the nodes
        /// handed over to the core algorithm.
        /// </summary>
        public virtual object BBE
        {
            get { return this.md; }
            set {
                // A null key is rejected; HideUnselected relies on a key being present.
                if (value == null) {
                    throw new System.ArgumentException("null");
                }

                this.md = value;
            }
        }

        /// <inheritdoc/>
        public override void PF(FZE graph) {
            if (AV != null) {
                // Hide, run the core, restore, in that order, so the core only sees selected nodes
                // and the edges between them.
                this.HideUnselected(graph);
                this.TK(graph);
                this.Restore(graph);
            }
        }

        /// <inheritdoc/>
        public override bool RF(FZE graph) {
            if (AV != null) {
                this.HideUnselected(graph);
                bool a = AV.RF(graph);
                this.Restore(graph);
                return a;
            }
            else {
                return true;
            }
        }

        /// <summary>
        /// Hides all nodes that are not selected and all edges with an unselected end.
        /// </summary>
        /// <param name="graph">the graph to be prepared</param>
        private void HideUnselected(zaldaNia.jalsaTro.Algorithms.Graph graph) {
            OBE selection = graph.RE(this.BBE);
            if (selection != null) {
                // Edges are hidden first and recorded separately, so every edge touching an
                // unselected node is kept for restoring.
                for (YBE edges = graph.ZS(); edges.O; edges.G()) {
                    ABE edge = edges.PE;
                    if (!selection.M(edge.O) || !selection.M(edge.G)) {
                        this.me.EE(edge);
                        graph.YE(edge);
                    }
                }

                // If no provider is registered under the key, nothing is hidden and the core sees
                // the whole graph.
                for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
                    if (!selection.M(nodes.RE)) {
                        this.L.EE(nodes.RE);
                        graph.YE(nodes.RE);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the nodes and edges hidden by <see cref="HideUnselected"/>.
        /// </summary>
        /// <param name="graph">the graph that has been prepared</param>
        private void Restore(zaldaNia.jalsaTro.Algorithms.Graph graph) {
            // Nodes are restored before edges, so every edge has both ends back in the graph when
            // it is reinserted.
            while (!this.L.@G) {
                graph.OE(this.L.XS());
            }

            while (!this.me.@G) {
                graph.OE(this.me.US());
            }
        }
    }
}
