/// <summary>
/// The state of one edge in a running force-directed layout.
/// </summary>
/// <remarks>
/// <see cref="OrganicLayoutState.EdgeData"/> implements it; <see cref="ILayoutGraphView"/> hands
/// it out per edge.
/// </remarks>
internal interface IEdgeView
{
    /// <summary>
    /// Returns the preferred length of the edge.
    /// </summary>
    double GetPreferredLength();
}

