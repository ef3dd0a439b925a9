using zaldaNia.Algorithms;

/// <summary>
/// A min-cost flow solver of the orthogonal layout that also respects chains of edges which must
/// carry their flow together.
/// </summary>
/// <remarks>
/// <see cref="ChainConflictMinCostFlowSolver"/>, <see cref="ChainReducingMinCostFlowSolver"/> and
/// <see cref="FallbackMinCostFlowSolver"/> implement it.
/// </remarks>
internal interface IEdgeLayoutAlgorithm
{
    /// <summary>
    /// Sends up to <paramref name="supply"/> units of flow from source to sink at minimum cost and
    /// writes each edge's flow into the flow map.
    /// </summary>
    /// <returns>the amount of flow sent</returns>
    int ComputeEdgePath(Graph graph, Node source, Node sink, IEdgeMap costMap, IEdgeMap flowMap, int supply, ObjectArrayList chains, ObjectArrayList chainGroups, IEdgeMap nextEdgeMap, IEdgeMap previousEdgeMap);
}
