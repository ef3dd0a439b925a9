/// <summary>
/// One force or step of a force-directed layout: it works out the displacement of one node.
/// </summary>
/// <remarks>
/// Spring, repulsion, region and perturbation forces implement it; weighting and scaling
/// calculators wrap others. An implementation writes its vector into the given target, which lets
/// callers reuse one instance instead of allocating, and returns it.
/// </remarks>
internal interface IPathCalculator
{
    /// <summary>
    /// Computes the displacement of the node that the view stands for.
    /// </summary>
    /// <param name="view">the view of the node to move</param>
    /// <param name="context">the state of the running layout</param>
    /// <param name="target">the vector to write the result into</param>
    /// <returns>the displacement, usually <paramref name="target"/> itself</returns>
    ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target);
}
