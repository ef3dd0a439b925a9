using zaldaNia.Algorithms;

/// <summary>
/// Maps an edge to another edge, for example the next edge around a face of a planar embedding.
/// </summary>
internal interface IEdgeMapper
{
	/// <summary>The edge that the given edge maps to.</summary>
	Edge MapEdge(Edge edge);
}
