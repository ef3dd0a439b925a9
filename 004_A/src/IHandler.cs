/// <summary>
/// A feature that configures an <see cref="OrganicLayouter"/> when it is added to it.
/// </summary>
internal interface IHandler
{
    /// <summary>
    /// Applies this feature to the layouter.
    /// </summary>
    void Handle(OrganicLayouter layouter);
}
