/*
 * Cleans a graph by moving edges into E, then builds segment data over what is left. First N takes
 * out every edge whose j flag is set. Then J takes out every second or later edge between the same
 * pair of nodes. The FJb segment graph is created before both removals, and the Ftt in x
 * afterwards. After Tn, each graph edge that the segment graph's R accepts is flagged through
 * context.BY, has eU(edge, false) applied and gets the edge from H recorded through context.BA.
 * The result of g() is appended to E, and Mx then releases the segment graph. E is cleared on each
 * TV call, so g2 shows only the latest run.
 */
namespace l
{
    internal sealed partial class FJM : FtA, FJl {
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        public FJM() {
            E = new uW();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uW g2() {
            return E;
        }

        public void TV(FJF context) {
            graph = context.d();
            FJb segmentGraph = new FJb(graph);
            E.Clear();
            N();
            J();
            x = new Ftt(context.d(), context.e());
            Tn(segmentGraph);
            for (uF edges = graph.Oi(); edges.l; edges.D()) {
                Fz edge = edges.W;
                if (segmentGraph.R(edge)) {
                    context.BY(edge, true);
                    ((Fuv)segmentGraph).eU(edge, false);
                    Fz original = segmentGraph.H(edge);
                    context.BA(edge, original);
                }
            }
            E.p((un)g());
            segmentGraph.Mx();
        }

        /// <summary>
        /// Each flagged edge is added to E before Z takes it out of the graph.
        /// </summary>
        private void N() {
            for (uF edges = graph.Oi(); edges.l; edges.D()) {
                if (edges.W.j) {
                    E.F((object)edges.W);
                    graph.Z(edges.W);
                }
            }
        }

        /// <summary>
        /// Keeps one edge per neighbouring node. edgeByNeighbor maps an opposite node to the first
        /// edge seen to it, and any later edge to the same neighbour goes to E and is removed.
        /// Example: edges a and b both join u and v. Visiting u stores a under v, then b finds a
        /// there and is removed.
        /// </summary>
        private void J() {
            uc edgeByNeighbor = graph.OK();
            for (uY nodes = graph.OF(); nodes.l; nodes.D()) {
                uA node = nodes.t;
                for (uF edges = node.g(); edges.l; edges.D()) {
                    Fz edge = edges.W;
                    uA opposite = edge.Q(node);
                    Fz known = (Fz)edgeByNeighbor.U(opposite);
                    if (known == edge) {
                        continue;
                    }
                    if (known != null) {
                        E.F((object)edge);
                        graph.Z(edge);
                    } else {
                        edgeByNeighbor.S(opposite, edge);
                    }
                }
                // This second pass resets every neighbour entry to null so the map starts empty
                // for the next node. It has to come after the first pass has finished with all of
                // this node's edges.
                for (uF edges = node.g(); edges.l; edges.D()) {
                    Fz edge = edges.W;
                    uA opposite = edge.Q(node);
                    edgeByNeighbor.S(opposite, null);
                }
            }
            // The map is handed back to the graph through ww once every node has been visited.
            graph.ww(edgeByNeighbor);
        }
    }
}
