using zaldaNia.Algorithms;

/// <summary>
/// Works out the bounds of a node and the edge groups at it in a series-parallel layout.
/// </summary>
/// <remarks>
/// <see cref="DefaultNodeLayoutProvider"/>, <see cref="HaloNodeLayoutProvider"/> and
/// <see cref="SeriesParallelRouter"/> implement it.
/// </remarks>
internal interface INodeLocator
{
    /// <summary>
    /// Returns the bounds of the node with its edge groups.
    /// </summary>
    EdgeGroupBounds LocateNode(Node node, SeriesParallelContext context);
}
