using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms
{
    /// <summary>
    /// Collection of methods to perform ranking to graphs.
    /// In a rank assignment every node is assigned an integer value to a certain dimension.
    /// The results of the methods are beeing stored in a <see cref="zaldaNia.Algorithms.INodeMap"/>.
    /// </summary>
    public static class RankAssignments
    {
        /// <summary>
        /// Performs a network-simplex ranking procedure on the given graph. </summary>
        /// <param name="graph">The graph to be ranked.    </param>
        /// <param name="layer">Node map to store the ranks in.</param>
        /// <param name="weight">Data provider to determine the weight of the edges. </param>
        /// <param name="minLength">minLength Data provider to determine the minimal lenght (distance between ranks) of the edges. </param>
        /// <param name="maximalDuration">timelimit in milliseconds</param>
        /// <returns>an error code</returns>
        /// <seealso cref="zaldaNia.Algorithms.RankAssignments.Simplex(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.INodeMap,zaldaNia.Algorithms.IDataProvider,zaldaNia.Algorithms.IDataProvider,zaldaNia.Algorithms.IEdgeMap,zaldaNia.Algorithms.Node,bool,long)"/>
        public static int Simplex(Graph graph, INodeMap layer, IDataProvider weight, IDataProvider minLength, long maximalDuration = long.MaxValue)
        {
            // With no tree, no root and validRanking false, the ranker must build its own starting
            // solution.
            return Simplex(graph, layer, weight, minLength, null, null, false, maximalDuration);
        }

        /// <summary>
        /// Performs a network-simplex ranking procedure on the given graph.
        /// </summary>
        /// <param name="graph">The graph to be ranked.    </param>
        /// <param name="layer">Node map to store the ranks in.</param>
        /// <param name="weight">Data provider to determine the weight of the edges. </param>
        /// <param name="minLength">Data provider to determine the minimal lenght (distance between ranks) of the edges. </param>
        /// <param name="tree">tree containing a feasible spanning tree or null</param>
        /// <param name="_root">root node of the spanning tree to generate or null in case no tree is given</param>
        /// <param name="validRanking">Controls whether the given ranking is valid. Use <see keyword="true" /> in this case for a slight <see cref="Simplex(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.INodeMap,zaldaNia.Algorithms.IDataProvider,zaldaNia.Algorithms.IDataProvider,long)">performance boost.</see>
        /// and a more stable layout in the case of layout changes. This does not affect the quality of the ranking.</param>
        /// <param name="maximalDuration">timelimit in milliseconds</param>
        /// <returns>an error code</returns>
        public static int Simplex(Graph graph, INodeMap layer, IDataProvider weight, IDataProvider minLength, IEdgeMap tree, Node _root, bool validRanking, long maximalDuration = long.MaxValue)
        {
            // A new ranker is created on every call, so no state is kept between rankings.
            return new NetworkSimplexRanker().Rank(graph, layer, weight, minLength, tree, _root, validRanking, maximalDuration);            
        }

        /// <summary>
        /// This procedure implements the algorithm proposed by Gansner et al.
        /// for ranking a directed graph so that every edge is as short as possible.
        /// </summary>
        /// <param name="graph">the graph to perform the ranking procedure for</param>
        /// <param name="rank">a mapping from nodes to integer that indicates their ranks</param>
        /// <param name="minLength">the minimal distance between adjacent ranks.</param>
        /// <param name="maximalDuration">timelimit in milliseconds</param>
        /// <returns>error code if rankign was not successful</returns>
        /// <remarks>
        /// The problem is transformed into a drawing problem
        /// where each node is a vertex that will be placed on a horizontal line at a different
        /// height. The heights are the ranks. Each edge becomes a vertical line between the ranks and will have an associated weight that determines how
        /// expensive it is that its end-points are at ranks with a distance greater than 1. The algorithms implemented in this class solve
        /// the corresponding network simplex problem.
        /// </remarks>
        public static int Simple([NotNull] Graph graph, [NotNull] INodeMap rank, [NotNull] IEdgeMap minLength, long maximalDuration = long.MaxValue) {
            var rankAlgorithm = new NodeRankAssigner();
            // The ranks are copied into an array indexed by node index, so node indices must run
            // densely from 0 to NodeCount - 1. The values in rank are passed to the algorithm as
            // its starting ranks.
            var intRank = new int[graph.NodeCount];

            for (var nc = graph.GetNodeCursor(); nc.Ok; nc.Next()) {
                var node = nc.Node;
                intRank[node.Index] = rank.GetInt(node);
            }

            // Minimal lengths are copied the same way by edge index, and edge indices must run
            // densely from 0 to EdgeCount - 1.
            var minLengths = new int[graph.EdgeCount];
            for (var ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
                var edge = ec.Edge;

                minLengths[edge.Index] = minLength.GetInt(edge);

            }

            // The error code is only returned to the caller and never checked here. The ranks are
            // copied back even when the call reports an error or hits the time limit.
            var errorCode = rankAlgorithm.ComputeRanksWithinTime(graph, intRank, minLengths, maximalDuration);
            
            // Writing back overwrites every node's entry in rank, so the map holds the results
            // whatever they were before.
            for (var nc = graph.GetNodeCursor(); nc.Ok; nc.Next()) {
                var node1 = nc.Node;
                rank.SetInt(node1, intRank[node1.Index]);
            }
            return errorCode;
        }

        /// <summary>
        /// This procedure implements the algorithm proposed by Gansner et al.
        /// for ranking a directed graph so that every edge is as short as possible.
        /// </summary>
        /// <param name="graph">the graph to perform the ranking procedure for</param>
        /// <param name="rank">a mapping from nodes to integer that indicates their ranks</param>
        /// <param name="minLength">the minimal distance between adjacent ranks.</param>
        /// <param name="maximalDuration">timelimit in milliseconds</param>
        /// <returns>error code if rankign was not successful</returns>
        /// <remarks>
        /// The problem is transformed into a drawing problem
        /// where each node is a vertex that will be placed on a horizontal line at a different
        /// height. The heights are the ranks. Each edge becomes a vertical line between the ranks and will have an associated weight that determines how
        /// expensive it is that its end-points are at ranks with a distance greater than 1. The algorithms implemented in this class solve
        /// the corresponding network simplex problem.
        /// </remarks>
        public static int Simple([NotNull] Graph graph, [NotNull] int[] rank, [NotNull] int[] minLength, long maximalDuration = long.MaxValue)
        {
            // This overload works on the caller's arrays directly, so rank is updated in place.
            return new NodeRankAssigner().ComputeRanksWithinTime(graph, rank, minLength, maximalDuration);
        }
    }
}
