using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Puts the band around every node that edges should keep clear of into the partition: an
  /// obstacle with the node's bounds grown on every side by the minimum node to edge distance and
  /// the node's halo. The partition's cells then end where the bands end, and every new cell gets
  /// the nodes whose band covers it under <see cref="PartitionCellKeys.NodesInNodeToEdgeDistanceKey" />.
  /// </summary>
  internal class ObstacleChangeListener : GraphPartitionExtensionAdapter
  {
    public override void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
    {
      base.PreparePartition(configuration, graphPartition);
      LayoutGraph graph = configuration.Graph;
      double distance = configuration.EdgeRouter.MinimumNodeToEdgeDistance;
      for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
      {
        Node node = nc.Node;
        DistanceBand band = new DistanceBand(node);
        // A band registered before (e.g. by a second instance of this listener) is kept.
        if (graphPartition.GetObstacle(band) != null)
        {
          continue;
        }
        YRectangle box = graph.GetBoundingBox(node);
        NodeHalo halo = NodeHalo.GetHalo(graph, node);
        double top = distance + halo.Top, left = distance + halo.left, bottom = distance + halo.bottom, right = distance + halo.right;
        graphPartition.CreateObstacle(new YRectangle(box.X - left, box.Y - top, box.Width + left + right, box.Height + top + bottom), band);
      }
    }

    public override void OnCellCreated(PartitionCell createdCell)
    {
      ObjectArrayList nodes = new ObjectArrayList();
      IObstaclePartition partition = createdCell.Partition as IObstaclePartition;
      if (partition != null)
      {
        IList<object> obstacles = partition.GetObstacles(createdCell);
        for (int i = 0; i < obstacles.Count; i++)
        {
          DistanceBand band = ((Obstacle)obstacles[i]).Data as DistanceBand;
          if (band != null && !nodes.Contains(band.Node))
          {
            nodes.Add(band.Node);
          }
        }
      }
      createdCell.PutData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey, nodes);
    }

    /// <summary>The data of the band obstacle of a node; bands of the same node are equal.</summary>
    internal sealed class DistanceBand
    {
      internal readonly Node Node;

      internal DistanceBand(Node node)
      {
        Node = node;
      }

      public override bool Equals(object obj)
      {
        DistanceBand other = obj as DistanceBand;
        return other != null && other.Node == Node;
      }

      public override int GetHashCode()
      {
        return Node.GetHashCode();
      }
    }
  }
}
