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

/// <summary>
/// The edge view's preferred length under the names that some callers use.
/// </summary>
internal static class EdgeViewExtensions
{
    public static double Length(this IEdgeView view)
    {
        return view.GetPreferredLength();
    }

    public static double GetLength(this IEdgeView view)
    {
        return view.GetPreferredLength();
    }
}
