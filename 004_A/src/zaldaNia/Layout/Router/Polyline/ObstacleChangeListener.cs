using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Stores with every new cell of the partition the nodes that lie within the minimum node to
  /// edge distance of it, under <see cref="PartitionCellKeys.NodesInNodeToEdgeDistanceKey" />: the
  /// nodes whose bounds, grown by that distance (and by their halo) on every side, overlap the cell.
  /// </summary>
  internal class ObstacleChangeListener : GraphPartitionExtensionAdapter
  {
    private ObjectArrayList nodes;
    private ObjectArrayList boxes;

    public override void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
    {
      base.PreparePartition(configuration, graphPartition);
      LayoutGraph graph = configuration.Graph;
      double distance = configuration.EdgeRouter.MinimumNodeToEdgeDistance;
      IDataProvider halos = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
      nodes = new ObjectArrayList();
      boxes = new ObjectArrayList();
      for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
      {
        Node node = nc.Node;
        YRectangle box = graph.GetBoundingBox(node);
        double top = distance, left = distance, bottom = distance, right = distance;
        NodeHalo halo = halos != null ? (NodeHalo)halos.Get(node) : null;
        if (halo != null)
        {
          top += halo.Top;
          left += halo.left;
          bottom += halo.bottom;
          right += halo.right;
        }
        nodes.Add(node);
        boxes.Add(new YRectangle(box.X - left, box.Y - top, box.Width + left + right, box.Height + top + bottom));
      }
    }

    public override void CleanUp()
    {
      base.CleanUp();
      nodes = null;
      boxes = null;
    }

    public override void OnCellCreated(PartitionCell createdCell)
    {
      ObjectArrayList result = new ObjectArrayList();
      if (nodes != null)
      {
        YRectangle cell = createdCell.Bounds;
        for (int i = 0; i < nodes.Count; i++)
        {
          YRectangle box = (YRectangle)boxes[i];
          // Overlapping with some area, not only touching a border.
          if (box.X < cell.X + cell.Width && cell.X < box.X + box.Width
              && box.Y < cell.Y + cell.Height && cell.Y < box.Y + box.Height)
          {
            result.Add(nodes[i]);
          }
        }
      }
      createdCell.PutData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey, result);
    }
  }
}
