/*
 * Static entry points for flow computations, each creating a fresh MinCostFlowSolver or
 * MaxFlowSolver and returning that solver's result. One min-cost overload builds a new edge map
 * for the lower capacities and disposes it after solving, so callers need not supply one. The
 * max-flow-min-cut variant first stores a maximum flow in flowEM and then walks the residual
 * network from the source to mark the source side of a cut in sourceCutNM. The marking reads the
 * same flowEM the solver wrote, so the two steps must run in this order.
 */
namespace zaldaNia.jalsaTro.Algorithms {
    /// <summary>
    ///Provides maximum flow, minimum cut and minimum cost flow computations.
    /// </summary>
    public class NetworkFlows {
        public NetworkFlows() {
        }

        public static int MinCostFlow(Graph graph, IDataProvider lCapDP, IDataProvider uCapDP, IDataProvider cost0DP, IDataProvider supplyDP, IEdgeMap flowEM, INodeMap dualsNM) {
            MinCostFlowSolver solver = new MinCostFlowSolver();
            return solver.Solve(graph, lCapDP, uCapDP, cost0DP, supplyDP, flowEM, dualsNM);
        }

        public static int MinCostFlow(Graph graph, IDataProvider uCapDP, IDataProvider cost0DP, IDataProvider supplyDP, IEdgeMap flowEM, INodeMap dualsNM) {
            // A freshly created edge map is passed as the lower capacities and is disposed once
            // the solve returns; only flowEM and dualsNM carry results out.
            IEdgeMap lCapEM = graph.CreateEdgeMap();
            int result = MinCostFlow(graph, lCapEM, uCapDP, cost0DP, supplyDP, flowEM, dualsNM);
            graph.DisposeEdgeMap(lCapEM);
            return result;
        }

        public static int MinCostFlow(Graph graph, Node s, Node t, IDataProvider uCapDP, IDataProvider cost0DP, IEdgeMap flowEM, INodeMap dualsNM) {
            MinCostFlowSolver solver = new MinCostFlowSolver();
            return solver.Solve(graph, s, t, uCapDP, cost0DP, flowEM, dualsNM);
        }

        public static int CalcMaxFlow(Graph graph, Node source, Node sink, IDataProvider eCapDP, IEdgeMap flowEM) {
            MaxFlowSolver solver = new MaxFlowSolver();
            return solver.Solve(graph, source, sink, eCapDP, flowEM);
        }

        public static int CalcMaxFlowMinCut(Graph graph, Node source, Node sink, IDataProvider eCapDP, IEdgeMap flowEM, INodeMap sourceCutNM) {
            int maxFlow = CalcMaxFlow(graph, source, sink, eCapDP, flowEM);
            // Only nodes reachable from the source are set to true here; other entries of
            // sourceCutNM keep whatever the map held before.
            MarkSourceCut(source, eCapDP, flowEM, sourceCutNM);
            return maxFlow;
        }

        // marks all nodes that are reachable from v in the residual network
        private static void MarkSourceCut(Node v, IDataProvider capacity, IDataProvider flow, INodeMap sourceCut) {
            // Marking v before recursing keeps each node from being entered twice; the recursion
            // can go as deep as the number of reachable nodes.
            sourceCut.SetBool(v, true);
            for (Edge e = v.FirstOutEdge; e != null; e = e.NextOutEdge) {
                // Forward residual arc: an out edge still has room while capacity exceeds flow,
                // e.g. capacity 5 with flow 3 leaves 2, so its target is reachable.
                if (!sourceCut.GetBool(e.Target) && capacity.GetInt(e) - flow.GetInt(e) > 0) {
                    MarkSourceCut(e.Target, capacity, flow, sourceCut);
                }
            }
            for (Edge e = v.FirstInEdge; e != null; e = e.NextInEdge) {
                // Backward residual arc: positive flow on an in edge could be cancelled, so its
                // source counts as reachable even though the edge points into v.
                if (!sourceCut.GetBool(e.Source) && flow.GetInt(e) > 0) {
                    MarkSourceCut(e.Source, capacity, flow, sourceCut);
                }
            }
        }
    }
}
