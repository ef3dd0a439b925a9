/*
 * Supplies a node's force list from a data map that the subclass picks for the graph, keyed by the
 * node; a missing map or missing entry yields an empty list, so the node gets no force from this
 * collection.
 */
namespace ForceDirected
{
  internal abstract class MappedForceCollection : ForceCollection
  {
    protected abstract IDataMap GetForceMap(LayoutGraph graph);

    protected override IItemList GetForces(INodeInfo info, ILayoutContext context)
    {
      LayoutGraph graph = context.State.Graph;
      IDataMap map = GetForceMap(graph);
      if (map == null)
      {
        return ItemLists.Empty;
      }
      IItemList forces = (IItemList)map.Get(info.Node);
      if (forces == null)
      {
        return ItemLists.Empty;
      }
      return forces;
    }

    protected MappedForceCollection()
    {
    }
  }
}
