/// <summary>
/// A preprocessing step of the orthogonal layout (<see cref="OrthogonalStageLayout.Preprocessor"/>)
/// that replaces the planar embedding by one the later steps can handle better, and afterwards
/// carries the layout found for it back to the original graph: <see cref="DegreeReducer"/>,
/// <see cref="FixedSizeDegreeReducer"/> and <see cref="GroupFlattener"/>.
/// </summary>
/// <remarks>
/// The steps are called in this order: <see cref="SetCapacity"/>, <see cref="AddItem"/>,
/// <see cref="AddRange"/>, <see cref="Clear"/> builds the replacement, <see cref="GetFirst"/>
/// returns it, and after the layout <see cref="Trim"/> transfers the result back.
/// </remarks>
internal interface IItemCollection
{
    /// <summary>Sets the grid spacing the replacement is built for.</summary>
    void SetCapacity(int capacity);

    /// <summary>Sets the planar embedding of the graph to be laid out.</summary>
    void AddItem(PlanarizedEmbedding embedding);

    /// <summary>Sets the router of parallel edges used by the layout, or <c>null</c>.</summary>
    void AddRange(OrthogonalParallelEdgeRouter router);

    /// <summary>Builds the replacement embedding.</summary>
    void Clear();

    /// <summary>Returns the embedding the later steps work on.</summary>
    PlanarizedEmbedding GetFirst();

    /// <summary>Transfers the layout of the replacement back to the original graph.</summary>
    void Trim();
}
