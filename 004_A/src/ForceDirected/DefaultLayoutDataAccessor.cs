/*
 * Looks up per-node and per-edge layout data by casting the opaque node or edge object to
 * GraphNode or GraphEdge, so any other type fails the cast.
 */
namespace ForceDirected
{
  internal sealed class DefaultLayoutDataAccessor : LayoutDataAccessorBase
  {
    public DefaultLayoutDataAccessor()
    {
    }

    public override LayoutData.NodeData GetNodeData(LayoutData data, object node)
    {
      return data.GetData((GraphNode)node);
    }

    public override LayoutData.EdgeData GetEdgeData(LayoutData data, object edge)
    {
      return data.GetData((GraphEdge)edge);
    }
  }
}
