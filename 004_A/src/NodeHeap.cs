using zaldaNia.Algorithms;

/// <summary>
/// A priority queue of the nodes of a graph with double priorities, smallest first: the
/// <see cref="DistancePriorityQueue"/> under the names that shortest path and cycle searches use.
/// </summary>
internal class NodeHeap : DistancePriorityQueue
{
	internal NodeHeap(Graph graph) : base(graph)
	{
	}

	/// <summary>Adds the node, which is not in the queue yet, with the given priority.</summary>
	internal void Insert(Node node, double priority) => Add(node, priority);

	/// <summary>Removes the node with the smallest priority and returns it.</summary>
	internal Node ExtractMin() => RemoveMin();

	/// <summary>Lowers the priority of a node in the queue.</summary>
	internal void Decrease(Node node, double priority) => DecreasePriority(node, priority);
}
