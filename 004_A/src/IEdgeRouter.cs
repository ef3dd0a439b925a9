using zaldaNia.Algorithms;

/// <summary>
/// Listens to the edge and face splits and merges of a planar embedding of the orthogonal layout,
/// and carries the data kept per edge (flags, descriptors, labels) over to the edges that replace
/// others.
/// </summary>
internal interface IEdgeRouter
{
    /// <summary>Called when an edge has been split into the given edges.</summary>
    void RouteToEdges(Edge edge, Edge[] edges);

    /// <summary>Called when the given edges have been merged into one edge.</summary>
    void RouteFromEdges(Edge[] edges, Edge edge);

    /// <summary>Called when inserting the edge has split the old faces into the new ones.</summary>
    void ApplyBends(Edge edge, Face[] oldFaces, Face[] newFaces);

    /// <summary>Called when removing the edge has merged the old faces into the new ones.</summary>
    void ApplyPorts(Edge edge, Face[] oldFaces, Face[] newFaces);
}
