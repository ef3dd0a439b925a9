using zaldaNia.Algorithms;

/// <summary>
/// Tells which edge follows a given one when the faces of a planar embedding are traced.
/// </summary>
internal interface IEdgeMapper
{
    /// <summary>Returns the edge that follows the given one on its face.</summary>
    Edge MapEdge(Edge edge);
}
