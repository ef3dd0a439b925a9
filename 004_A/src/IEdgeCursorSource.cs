using zaldaNia.Algorithms;

/// <summary>
/// A cursor over the pairs of consecutive edges of a face: each step moves one edge on.
/// </summary>
internal interface IEdgeCursorSource : ICursor
{
	/// <summary>Writes the current edge and the edge after it into the first two slots of the array.</summary>
	void SetEdges(Edge[] edges);
}
