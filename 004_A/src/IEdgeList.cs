using zaldaNia.Algorithms;

/// <summary>
/// A step of the orthogonal layout that orients the edges of a planar embedding between a first
/// and a last node (an st-orientation) and reports the edges it oriented.
/// </summary>
internal interface IEdgeList : IEdgeSource
{
    /// <summary>Sets the tracker whose end points the orientation starts and ends at.</summary>
    void SetEndPoint(EmbeddingTracker tracker);

    /// <summary>Sets the map that tells the kind of each edge.</summary>
    void SetEdgeMap(IEdgeMap edgeMap);

    /// <summary>Returns the oriented edges in the order of the orientation.</summary>
    EdgeList GetEdgeList();

    /// <summary>Returns a cursor over the oriented edges.</summary>
    IEdgeCursor GetEdgeCursor();

    /// <summary>The source of the orientation.</summary>
    Node GetFirstNode();

    /// <summary>The sink of the orientation.</summary>
    Node GetLastNode();
}
