/// <summary>
/// A stage of a force-directed layout run: the layouter runs its setup, pre, iteration and final
/// stages in turn, each on the run's context and layout state.
/// </summary>
internal interface ILayerAssigner
{
    /// <summary>
    /// Runs this stage on the layout state.
    /// </summary>
    void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state);
}
