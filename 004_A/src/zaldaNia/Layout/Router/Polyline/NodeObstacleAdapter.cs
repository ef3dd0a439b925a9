using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Puts every node of the graph into the partition as an obstacle with the node's bounds and the
  /// node as its data, so the partition can find a node's cells and the path search the nodes in a
  /// cell.
  /// </summary>
  internal class NodeObstacleAdapter : GraphPartitionExtensionAdapter
  {
    public override void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
    {
      base.PreparePartition(configuration, graphPartition);
      LayoutGraph graph = configuration.Graph;
      for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
      {
        Node node = nc.Node;
        // A node with an obstacle already (e.g. put in by PartitionChangeListener, which derives from this class) keeps it.
        if (graphPartition.GetObstacle(node) == null)
        {
          graphPartition.CreateObstacle(graph.GetBoundingBox(node), node);
        }
      }
    }
  }
}
