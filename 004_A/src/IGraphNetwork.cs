using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// Lays out the ordered edges at one side of a node on evenly spaced slots, e.g. the ports of a
/// collapsed node side or the self-loops at a side.
/// </summary>
/// <remarks>
/// <see cref="GridLayoutBase"/> implements it.
/// </remarks>
internal interface IGraphNetwork
{
    /// <summary>Adds an edge at the end of the order.</summary>
    void AddEdge(Edge edge);

    /// <summary>Removes an edge from the order.</summary>
    void RemoveEdge(Edge edge);

    /// <summary>Returns the edges in their order.</summary>
    EdgeList Edges();

    /// <summary>Returns the number of edges.</summary>
    int NodeCount();

    /// <summary>Returns the next y slot and moves on.</summary>
    double Weight();

    /// <summary>Returns the next x slot and moves on.</summary>
    double Cost();

    /// <summary>Returns the bottom of the slots, including the bottom margin.</summary>
    double Damping();

    void LeftMargin(double value);

    void BottomMargin(double value);

    /// <summary>Returns the point at the given slot coordinates.</summary>
    YPoint PointAt(double first, double second);

    /// <summary>Returns the point that the given coordinates map to on this side.</summary>
    YPoint ProjectPoint(double first, double second);
}
