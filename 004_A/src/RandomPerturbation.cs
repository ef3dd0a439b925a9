/// <summary>
/// Fills the given target with three components, each drawn by NextDoubleInRange(-1.0, 1.0) from
/// the context's generator, and returns that same target.
/// </summary>
internal class RandomPerturbation : IPathCalculator
{
    public virtual ISegmentMetrics CalculatePath(INodeView node, OrganicLayoutContext context, ILayoutTarget target)
    {
        target.SetPosition(context.GetRandom().NextDoubleInRange(-1.0, 1.0), context.GetRandom().NextDoubleInRange(-1.0, 1.0), context.GetRandom().NextDoubleInRange(-1.0, 1.0));
        return target;
    }
}
