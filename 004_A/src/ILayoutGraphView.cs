using zaldaNia.Algorithms;
using zaldaNia.Layout;

/// <summary>
/// The state of a running force-directed layout over a layout graph: a view per node and per edge,
/// and statistics over all nodes.
/// </summary>
/// <remarks>
/// <see cref="OrganicLayoutState"/> implements it.
/// </remarks>
internal interface ILayoutGraphView
{
    /// <summary>Returns the graph that is laid out.</summary>
    LayoutGraph GetLayoutGraph();

    /// <summary>Returns the view of the given node.</summary>
    INodeView GetNodeView(Node node);

    /// <summary>Returns the view of the given edge.</summary>
    IEdgeView GetEdgeView(Edge edge);

    /// <summary>Returns the average node weight.</summary>
    double GetAverageWeight();

    /// <summary>Returns the standard deviation of the node weights.</summary>
    double GetWeightDeviation();

    /// <summary>Returns the mean position of the nodes.</summary>
    ISegmentMetrics GetMeanPosition();

    /// <summary>Returns the standard deviation of the nodes' x coordinates.</summary>
    double GetXDeviation();

    /// <summary>Returns the standard deviation of the nodes' y coordinates.</summary>
    double GetYDeviation();
}
