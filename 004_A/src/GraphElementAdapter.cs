/// <summary>
/// Maps graph elements to their state records: CreateLayerEdge expects a Node and returns its node
/// data, and CreateLayerNode expects an Edge and returns its edge data. Any other item type makes
/// the cast throw InvalidCastException.
/// </summary>
internal class GraphElementAdapter : ChangeRecorder
{
    public override OrganicLayoutState.NodeData CreateLayerEdge(OrganicLayoutState state, object item)
    {
        return state.GetNodeData((zaldaNia.Algorithms.Node)item);
    }

    public override OrganicLayoutState.EdgeData CreateLayerNode(OrganicLayoutState state, object item)
    {
        return state.GetEdgeData((zaldaNia.Algorithms.Edge)item);
    }
}
