using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms 
{ 

	/**
	 * Provides algorithms that work with flows in a graph.<br>
	 */
	public	static class	NetworkFlows	{
	
		 /// <summary>
         /// Calculates for a digraph with edge capacities constraints a feasible minimum-cost flow.
         /// The costs and the constraints are provided by the corresponding provider.
         /// </summary>
         /// <param name="graph">the graph</param>
         /// <param name="lCapDP">data provider returning the lower capacity constraints per edge</param>
         /// <param name="uCapDP">data provider returning the upper capacity constraints per edge</param>
         /// <param name="cost0DP">data provider returning the cost for 0-flow per edge</param>
         /// <param name="supplyDP">data provider that returns for each node the supply of the node</param>
         /// <param name="flowEM">edge map in which the calculated flow is stored as result</param>
         /// <param name="dualsNM">node map in which the calculated dual cost is stored as result</param>
		public static int MinCostFlow(
						Graph graph,
						IDataProvider lCapDP,
						IDataProvider uCapDP, 
						IDataProvider cost0DP,
						IDataProvider supplyDP,
						IEdgeMap flowEM,
						INodeMap dualsNM
						) {
			// A new solver is created on every call, so no state is shared between calls. The
			// returned int is whatever the solver reports.
			return new MinCostFlowSolver().ComputeMinCostFlow(
				graph, lCapDP, uCapDP, cost0DP, supplyDP, flowEM, dualsNM);
		}

        /// <summary>
        /// Calculates for a digraph with edge capacities constraints a feasible minimum-cost flow.
        /// The costs and the constraints are provided by the corresponding provider.
        /// This method is overloaded convenience version that assumes no lower capacity constraints
        /// and thus calls the base method with a lower capacity constraint data provider that
        /// returns 0 for each edge.
        /// </summary>
        public static int MinCostFlow(
                        Graph graph, 
                        IDataProvider uCapDP, 
                        IDataProvider cost0DP,
                        IDataProvider supplyDP,
                        IEdgeMap flowEM,
                        INodeMap dualsNM
                        ) 
        {
            // A freshly created edge map stands in as the lower-capacity provider. The summary
            // states it yields 0 for every edge, so no edge has a lower bound.
            IEdgeMap lcEM = graph.CreateEdgeMap();
            int c = MinCostFlow(graph, lcEM, uCapDP, cost0DP, supplyDP, flowEM, dualsNM);
            // The temporary map is disposed only after the solver returns. If the solver throws,
            // the map is not disposed.
            graph.DisposeEdgeMap(lcEM);
            return c;
        }

        /// <summary>
        /// Calculates for a digraph with edge capacities, a feasible minimum-cost flow that
        /// corresponds to a maximum-flow from a specified source to a specified sink.
        /// </summary>
        /// <remarks>
        /// The capacities and the costs of each edge are provided by the corresponding
        /// data providers.
        /// </remarks>
        public static int MinCostFlow(
                [NotNull] Graph graph,
                [NotNull] Node source,
                [NotNull] Node sink,
                IDataProvider uCapDP, 
                IDataProvider cost0DP,
                IEdgeMap flowEM,
                INodeMap dualsNM 
                )
        {
            // The source and sink take the place of per-node supplies. No supply provider is
            // passed in this overload.
            return new MinCostFlowSolver()
                .ComputeMinCostFlowBetweenNodes(graph, source, sink, uCapDP, cost0DP, flowEM, dualsNM);
        }

        /// <summary>
        /// Computes a maximum flow in a capacity constrained graph.
        /// </summary>
        public static int CalcMaxFlow(
                Graph graph,
                Node source,
                Node sink,
                IDataProvider eCapDP,
                IEdgeMap flowEM
                )
        {
            // The flow is written into flowEM, and the method returns the total flow value.
            return new MaxFlowSolver().ComputeMaxFlow(graph, source, sink, eCapDP, flowEM);
        }
        
        /// <summary>
        /// Computes a maximum flow in a capacity constrained graph and 
        /// additionally delivers the corresponding minimum source-sink cut.
        /// </summary>
        /// <remarks>
        /// USES RECURSIVE DFS, CANNOT BE USED FOR LARGE GRAPHS.
        /// </remarks>
        public static int CalcMaxFlowMinCut(
                Graph graph,
                Node source,
                Node sink,
                IDataProvider eCapDP,
                IEdgeMap flowEM, 
                INodeMap sourceCutNM
                )
        {
            // The cut search reads flowEM, so it must run after the max flow has been stored.
            int result = CalcMaxFlow(graph, source, sink, eCapDP, flowEM);
            // Nodes not reached stay at the map's existing value, so the caller's map should start
            // out all false.
            FindMinCutSet(source, eCapDP, flowEM, sourceCutNM);
            return result;
        }

        /// <summary>
        /// Marks the set of nodes of a minimum cut with respect to the given
        /// flow and maximum flow. The marked set includes the source node but
        /// excludes the sink node. 
        /// </summary>
        /// <remarks>
        /// USES RECURSIVE DFS, CANNOT BE USED FOR LARGE GRAPHS.
        /// </remarks>
        private static void FindMinCutSet(Node source, IDataProvider eCapDP, IDataProvider flowEM, INodeMap selectedNM) 
        {
            // The node is marked before its edges are scanned. This stops the recursion from
            // re-entering it through a cycle.
            selectedNM.SetBool(source, true);
            for (Edge edge = source.FirstOutEdge; edge != null; edge = edge.NextOutEdge) 
            {
                if (!selectedNM.GetBool(edge.Target))
                {
                    // A forward edge belongs to the residual graph only while it has spare
                    // capacity. Example: capacity 5 with flow 5 is saturated and blocks the
                    // search.
                    if (eCapDP.GetInt(edge) - flowEM.GetInt(edge) > 0)
                    {
                        FindMinCutSet(edge.Target, eCapDP, flowEM, selectedNM);
                    }
                }
            }
            // A backward residual edge exists wherever an incoming edge carries positive flow,
            // because that flow could be pushed back.
            for (Edge edge = source.FirstInEdge; edge != null; edge = edge.NextInEdge) 
            {
                if (!selectedNM.GetBool(edge.Source))
                {
                    if (flowEM.GetInt(edge) > 0)
                    {
                        FindMinCutSet(edge.Source, eCapDP, flowEM, selectedNM);
                    }
                }
            }
        }
    } 
}
