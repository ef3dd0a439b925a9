using zaldaNia.Algorithms;

/// <summary>
/// Collects edges of the orthogonal layout, one edge context at a time, and hands them out as a
/// list.
/// </summary>
internal interface IEdgeGroup
{
    /// <summary>Adds the edges of the given context.</summary>
    void AddEdge(EdgeContext context);

    /// <summary>Returns the collected edges.</summary>
    EdgeList GetEdgeList();
}
