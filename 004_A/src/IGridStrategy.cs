using zaldaNia.Algorithms;

/// <summary>
/// The grid strategy of the orthogonal shape graph: the size, offset and weight it gives each node
/// on the grid, and which nodes it treats as adjacent and connected.
/// </summary>
/// <remarks>
/// <see cref="DefaultGridStrategy"/>, <see cref="CompactGridStrategy"/>,
/// <see cref="DefaultNodeProvider"/> and <see cref="NodeSizeAdjuster"/> implement it.
/// </remarks>
internal interface IGridStrategy
{
    /// <summary>Attaches the strategy to the shape graph it serves.</summary>
    void SetOwner(OrthogonalShapeGraph owner);

    bool HasNext();

    bool IsValid();

    /// <summary>Returns the grid weight.</summary>
    double GetWeight();

    bool IsAdjacent(Node node);

    bool IsConnected(Node node);

    int GetInDegree(Node node);

    int GetOutDegree(Node node);

    int GetRank(Node node);

    int GetDepth(Node node);

    /// <summary>Lets the strategy take its next step.</summary>
    void MoveNext();
}
