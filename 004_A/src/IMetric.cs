/// <summary>
/// Rates one node in a running force-directed layout, e.g. how far its movement should be damped.
/// </summary>
internal interface IMetric
{
    /// <summary>
    /// Returns the rating of the node that the view stands for.
    /// </summary>
    double Evaluate(INodeView view, OrganicLayoutContext context);
}
