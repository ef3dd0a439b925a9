/// <summary>
/// The movement model of a force-directed layout: it turns the state of a node into the step the
/// node takes.
/// </summary>
/// <remarks>
/// <see cref="SquareRootForceModel"/> implements it.
/// </remarks>
internal interface ILayerHandler
{
    /// <summary>
    /// Writes the movement of the node into the target.
    /// </summary>
    void Apply(OrganicLayoutState.NodeData nodeData, LayoutContext2 context, ILayoutTarget target);
}
