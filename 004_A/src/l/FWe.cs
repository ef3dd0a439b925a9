/*
 * Compacts the horizontal and then the vertical network by solving for node ranks with px.l over
 * the network's graph. Minimum lengths and weights are taken from the network; pairs of segments
 * linked by Gx get a weight of 20000. After an optional FWi refinement pass, the result is written
 * back to each node's segment. The temporary graph maps are released at the end.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed class FWe : FWA
    {
        bool skipRefinement;
        public void YL(FWF layout, Ftb horizontal, Ftb vertical)
        {
            ut.I(this, 3, "Simplex Compaction");
            this.a(horizontal);
            this.a(vertical);
        }
        public void a(bool skip)
        {
            this.skipRefinement = skip;
        }
        /// <summary>
        /// Minimum lengths and weights are read before FWi runs, so the refinement pass does not
        /// change them; the starting ranks are read after it does.
        /// </summary>
        public void a(Ftb network)
        {
            Graph graph = network.c();
            ug weights = graph.Ot();
            ug minLengths = graph.Ot();
            uc ranks = graph.OK();
            uc nodeLists = graph.OK();
            for (uY nodes = graph.OF(); nodes.l; nodes.D())
            {
                nodeLists.S(nodes.t, new uW());
            }
            for (uF edges = graph.Oi(); edges.l; edges.D())
            {
                // GY(edge) is converted to an int through ui.wf and used as the edge's minimum
                // length.
                minLengths.G(edges.W, ui.wf(network.GY(edges.W)));
                weights.G(edges.W, network.w(edges.W));
            }
            if (!this.skipRefinement)
            {
                new FWi().u(network);
            }
            for (uY nodes = graph.OF(); nodes.l; nodes.D())
            {
                ranks.G(nodes.t, network.GY(nodes.t).k());
            }
            for (uY nodes = graph.OF(); nodes.l; nodes.D())
            {
                uA node = nodes.t;
                Ftd segment = network.GY(node);
                Ftr partner = network.Gx(segment);
                if (partner == null)
                {
                    continue;
                }
                // Only a node whose segment is partner.u gets the override, which replaces the
                // network.w weight already stored for the edge from node to partner.l.f().
                if (partner.u == segment)
                {
                    Fz edge = node.f(partner.l.f());
                    weights.G(edge, 20000);
                }
            }
            // ranks goes in holding each segment's current k() and comes out holding the solved
            // values, which the next loop stores with segment.c.
            px.l(graph, ranks, weights, minLengths);
            for (uY nodes = graph.OF(); nodes.l; nodes.D())
            {
                Ftd segment = network.GY(nodes.t);
                segment.c(ranks.V(nodes.t));
            }
            graph.ww(ranks);
            graph.ww(nodeLists);
            graph.wt(weights);
            graph.wt(minLengths);
        }
    }
}
