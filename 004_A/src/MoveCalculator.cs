/// <summary>
/// Computes the offset of a node relative to the center of the whole layout.
/// </summary>
internal class MoveCalculator : IPathCalculator
{
	public virtual ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget result)
	{
		// The result holds the difference between the layout's mean position and this node's
		// position; the passed vector is filled and returned.
		context.GetGraphInterface().GetMeanPosition().Combine(view.GetTarget(), result);
		return result;
	}

	public MoveCalculator()
	{
	}
}
