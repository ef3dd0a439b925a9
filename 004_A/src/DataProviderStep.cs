/// <summary>
/// Supplies ChildCollectionStep's calculators from a per-node data provider that subclasses build
/// for the layout graph. A null provider or a null entry for the node yields the empty list, so the
/// base step then adds nothing.
/// </summary>
internal abstract class DataProviderStep : ChildCollectionStep
{
    protected override System.Collections.Generic.IList<object> GetItems(INodeView nodeView, OrganicLayoutContext context)
    {
        var graph = context.GetGraphInterface().GetLayoutGraph();
        var dataProvider = CreateDataProvider(graph);
        if (dataProvider == null)
        {
            return ListUtilities.EmptyList;
        }
        // The stored value must be an IList<object>; any other non-null type makes this cast throw
        // InvalidCastException.
        System.Collections.Generic.IList<object> list = (System.Collections.Generic.IList<object>)dataProvider.Get(nodeView.GetNode());
        if (list == null)
        {
            return ListUtilities.EmptyList;
        }
        return list;
    }

    protected abstract zaldaNia.Algorithms.IDataProvider CreateDataProvider(zaldaNia.Layout.LayoutGraph graph);
}
