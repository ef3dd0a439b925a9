using zaldaNia.Algorithms;

/// <summary>
/// Listens to the changes of a planar embedding: edges split into segments or merged back, and
/// faces split or merged by an edge. Listeners carry their own per-edge data across these changes.
/// </summary>
/// <seealso cref="PlanarizedEmbedding"/>
internal interface IEdgeRouter
{
	/// <summary>The edge was split into the given segments.</summary>
	void RouteToEdges(Edge edge, Edge[] segments);

	/// <summary>The given segments were merged into the edge.</summary>
	void RouteFromEdges(Edge[] segments, Edge edge);

	/// <summary>Inserting the edge split the old faces into the new faces.</summary>
	void ApplyBends(Edge edge, Face[] oldFaces, Face[] newFaces);

	/// <summary>Removing the edge merged the old faces into the new faces.</summary>
	void ApplyPorts(Edge edge, Face[] oldFaces, Face[] newFaces);
}
