/// <summary>
/// Runs each path calculator that GetItems returns for a node. Each one computes into a scratch
/// point that is reset before every call, and its result is passed to target.SetParent. When the
/// list is null or empty, the target is returned untouched.
/// </summary>
internal abstract class ChildCollectionStep : IPathCalculator
{
    public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target)
    {
        System.Collections.Generic.IList<object> list = GetItems(nodeView, context);
        if (list != null && !CollectionExtensions.IsEmptyCollection<object>(list))
        {
            ILayoutTarget scratch = new Point3F();
            for (var i = 0; i < list.Count; i++)
            {
                IPathCalculator calculator = (IPathCalculator)list[i];
                scratch.Reset();
                target.SetParent(calculator.CalculatePath(nodeView, context, scratch));
            }
            return target;
        }
        return target;
    }

    protected abstract System.Collections.Generic.IList<object> GetItems(INodeView nodeView, OrganicLayoutContext context);
}
