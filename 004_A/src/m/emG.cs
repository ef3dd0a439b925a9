/*
 * Wraps another algorithm j. When KK.Rv accepts the graph, each node gets a temporary edge to the
 * node whose Dz.w value equals its own Dz.c value, j runs on that augmented graph, and then
 * exactly those edges are removed. gd and gR follow the same steps, differing only in which method
 * of j they call and whether a result comes back. Graphs that KK.Rv rejects are simply forwarded
 * to j.
 */
namespace m {
    public class emG : Tq {
        public emG() {
        }

        #region Tq implementation

        public override bool gd(TK graph) {
            bool result = true;
            if (KK.Rv(graph)) {
                Dv algorithm = j;
                // With no inner algorithm the graph is left untouched and gd reports true.
                if (algorithm == null) {
                    return result;
                }
                WH idProvider = graph.Pt(Dz.w);
                WH partnerIdProvider = graph.Pt(Dz.c);
                // Nodes are indexed by their Dz.w value so each partner id resolves with one
                // lookup.
                TH nodesById = new TO();
                for (WB nodes = graph.VD(); nodes.Q; nodes.L()) {
                    nodesById.V(idProvider.U(nodes.f), nodes.f);
                }
                // Edges created below are recorded so that only they, and not edges the graph
                // already had, are removed afterwards.
                Wz addedEdges = new Wz(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A);
                for (WB nodes = graph.VD(); nodes.Q; nodes.L()) {
                    WC node = nodes.f;
                    object partnerId = partnerIdProvider.U(node);
                    // Nodes with no partner id, or with an id that matches no node, get no edge.
                    // Two nodes naming each other get two edges, one from each node's lookup.
                    if (partnerId != null) {
                        WC partner = (WC)nodesById.Pz(partnerId);
                        if (partner != null) {
                            addedEdges.Add(graph.x(node, partner));
                        }
                    }
                }
                // The inner algorithm sees the partner edges as ordinary edges.
                result &= algorithm.gd(graph);
                // Removing every recorded edge leaves the graph with its original edge set.
                for (int index = 0; index < addedEdges.Count; index++) {
                    graph.rq((Wv)addedEdges.I(index));
                }
                return result;
            }
            if (this.j != null) {
                result = j.gd(graph);
            }
            return result;
        }

        /// <summary>
        /// Uses the same temporary partner edges as gd, around j.gR, and returns nothing.
        /// </summary>
        public override void gR(TK graph) {
            if (KK.Rv(graph)) {
                Dv algorithm = j;
                if (algorithm == null) {
                    return;
                }
                WH idProvider = graph.Pt(Dz.w);
                WH partnerIdProvider = graph.Pt(Dz.c);
                TH nodesById = new TO();
                for (WB nodes = graph.VD(); nodes.Q; nodes.L()) {
                    nodesById.V(idProvider.U(nodes.f), nodes.f);
                }
                Wz addedEdges = new Wz(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A);
                for (WB nodes = graph.VD(); nodes.Q; nodes.L()) {
                    WC node = nodes.f;
                    object partnerId = partnerIdProvider.U(node);
                    if (partnerId != null) {
                        WC partner = (WC)nodesById.Pz(partnerId);
                        if (partner != null) {
                            addedEdges.Add(graph.x(node, partner));
                        }
                    }
                }
                algorithm.gR(graph);
                for (int index = 0; index < addedEdges.Count; index++) {
                    graph.rq((Wv)addedEdges.I(index));
                }
            } else if (this.j != null) {
                j.gR(graph);
            }
        }

        #endregion
    }
}
