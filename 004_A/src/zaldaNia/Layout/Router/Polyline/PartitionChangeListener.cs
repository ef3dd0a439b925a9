using System.Collections.Generic;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Puts the node obstacles into the partition (as <see cref="NodeObstacleAdapter" /> does) and stores with every
  /// new cell of the partition the nodes whose obstacles lie in it, under
  /// <see cref="PartitionCellKeys.NodesKey" />.
  /// </summary>
  internal class PartitionChangeListener : NodeObstacleAdapter
  {
    public override void OnCellCreated(PartitionCell createdCell)
    {
      ObjectArrayList nodes = new ObjectArrayList();
      IObstaclePartition partition = createdCell.Partition as IObstaclePartition;
      if (partition != null)
      {
        IList<object> obstacles = partition.GetObstacles(createdCell);
        for (int i = 0; i < obstacles.Count; i++)
        {
          object data = ((Obstacle)obstacles[i]).Data;
          if (data is Node && !nodes.Contains(data))
          {
            nodes.Add(data);
          }
        }
      }
      createdCell.PutData(PartitionCellKeys.NodesKey, nodes);
    }
  }
}
