using zaldaNia.Algorithms;

/// <summary>
/// A step of the orthogonal layout that picks edges of a planar embedding, such as the edges to
/// remove for planarity or the back edges of a search.
/// </summary>
internal interface IEdgeSource
{
    /// <summary>Sets the embedding the step works on.</summary>
    void Attach(PlanarizedEmbedding embedding);

    /// <summary>Returns the edges the step picked.</summary>
    EdgeList GetEdges();
}
