/// <summary>
/// The stop criterion of a force-directed layout run: it tells when the layout has converged and
/// how far it has got.
/// </summary>
/// <remarks>
/// <see cref="ConvergenceCriteria"/> and <see cref="ConvergenceCriterion"/> implement it.
/// </remarks>
internal interface ILayerTester
{
    /// <summary>Returns <c>true</c> once the run may stop.</summary>
    bool IsLayerValid(LayoutContext2 context);

    /// <summary>Returns the progress of the run, from 0 to 1.</summary>
    double GetLayerWeight(LayoutContext2 context);
}
