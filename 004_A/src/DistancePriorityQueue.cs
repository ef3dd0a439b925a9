using zaldaNia.Algorithms;

/// <summary>
/// A priority queue of the nodes of a graph keyed by their distance, as a shortest path or
/// spanning tree search uses it: the node of smallest distance leaves first.
/// </summary>
/// <seealso cref="NodeHeap"/>
internal class DistancePriorityQueue : NodeHeap
{
	internal DistancePriorityQueue(Graph graph) : base(graph)
	{
	}
}
