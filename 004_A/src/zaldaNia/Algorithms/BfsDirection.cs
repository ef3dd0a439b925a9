namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Which edges a breadth first search follows from a node.
	/// </summary>
	/// <seealso cref="Bfs.GetLayers(Graph, NodeList, BfsDirection, INodeMap, int)"/>
	public enum BfsDirection
	{
		/// <summary>Follow outgoing edges only: the successors of a node.</summary>
		POSITIVE,

		/// <summary>Follow incoming edges only: the predecessors of a node.</summary>
		NEGATIVE,

		/// <summary>Follow all edges: every neighbour of a node.</summary>
		BOTH,

		// The same directions under the names that 003 uses.
		Successor = POSITIVE,
		Predecessor = NEGATIVE,
		Both = BOTH
	}
}
