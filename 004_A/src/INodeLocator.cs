using zaldaNia.Algorithms;

/// <summary>
/// Places a node of the series-parallel decomposition and returns the bounds it takes, with the
/// groups of edges at its sides.
/// </summary>
internal interface INodeLocator
{
    EdgeGroupBounds LocateNode(Node node, SeriesParallelContext context);
}
