/// <summary>
/// The movement model of a force-directed layout run: moves one node by the force summed up for
/// it in the current iteration.
/// </summary>
internal interface ILayerHandler
{
    /// <summary>
    /// Moves the node by the force held in its data; <paramref name="target"/> is scratch space for
    /// the displacement.
    /// </summary>
    void Apply(OrganicLayoutState.NodeData nodeData, OrganicLayoutContext context, ILayoutTarget target);
}
