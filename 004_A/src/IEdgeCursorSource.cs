using zaldaNia.Algorithms;

/// <summary>
/// A cursor over the pairs of consecutive edges around a face.
/// </summary>
/// <remarks>
/// <see cref="EdgePairCursor"/> implements it.
/// </remarks>
internal interface IEdgeCursorSource : ICursor
{
    /// <summary>
    /// Writes the pair the cursor points to into the first two slots of the array.
    /// </summary>
    void SetEdges(Edge[] edges);
}
