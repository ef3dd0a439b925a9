namespace zaldaNia.Algorithms
{
	/// <summary>
	/// How hierarchical clustering measures the distance between two clusters from the distances
	/// of their nodes.
	/// </summary>
	/// <seealso cref="Groups.HierarchicalClustering(Graph, INodeDistanceProvider, Linkage)"/>
	public enum Linkage
	{
		/// <summary>The largest distance between a node of one cluster and a node of the other.</summary>
		Complete = 0,

		/// <summary>The smallest distance between a node of one cluster and a node of the other.</summary>
		Single = 1,

		/// <summary>The mean of the distances between the nodes of one cluster and those of the other.</summary>
		Average = 2
	}
}
