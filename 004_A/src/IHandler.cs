/// <summary>
/// A feature that installs itself into a force-directed layouter, such as a stage or a force.
/// </summary>
/// <remarks>
/// <see cref="LayoutFeature"/> implements it.
/// </remarks>
internal interface IHandler
{
    /// <summary>
    /// Installs this feature into the layouter.
    /// </summary>
    void Handle(OrganicLayouter layouter);
}
