/// <summary>
/// The stop criterion of a force-directed layout run.
/// </summary>
internal interface ILayerTester
{
    /// <summary>
    /// Returns how far the run has come, from 0 (start) to 1 (done).
    /// </summary>
    double GetLayerWeight(OrganicLayoutContext context);

    /// <summary>
    /// Returns whether the run has converged and should stop.
    /// </summary>
    bool IsLayerValid(OrganicLayoutContext context);
}
