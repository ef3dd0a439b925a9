using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Puts the node labels into the partition as obstacles when the router considers node labels,
  /// so the path search can charge the node label crossing penalty for routes through them. The
  /// labels in the graph's ignored-labels provider are left out.
  /// </summary>
  internal class LabelHolder : GraphPartitionExtensionAdapter
  {
    public override void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
    {
      base.PreparePartition(configuration, graphPartition);
      if (!configuration.EdgeRouter.ConsiderNodeLabels)
      {
        return;
      }
      LayoutGraph graph = configuration.Graph;
      IDataProvider ignored = graph.GetDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey);
      IDataProvider factors = graph.GetDataProvider(EdgeRouter.LabelCrossingPenaltyFactorDpKey);
      for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
      {
        Node node = nc.Node;
        INodeLabelLayout[] labels = graph.GetNodeLabelLayout(node);
        if (labels == null)
        {
          continue;
        }
        INodeLayout nodeLayout = graph.GetNodeLayout(node);
        for (int i = 0; i < labels.Length; i++)
        {
          INodeLabelLayout label = labels[i];
          if (ignored != null && ignored.GetBool(label))
          {
            continue;
          }
          double factor = factors != null && factors.Get(label) != null ? factors.GetDouble(label) : 1.0;
          graphPartition.CreateObstacle(CalculateNodeLabelBounds(label, nodeLayout), new LabelData(label, factor));
        }
      }
    }

    /// <summary>The bounding box of the label where its model puts it at the node.</summary>
    internal static YRectangle CalculateNodeLabelBounds(INodeLabelLayout label, INodeLayout nodeLayout)
    {
      YOrientedRectangle box = label.LabelModel.GetLabelPlacement(label.OrientedBox.Size, nodeLayout, label.ModelParameter);
      return box.BoundingBox;
    }

    /// <summary>The data of a node label obstacle.</summary>
    internal class LabelData
    {
      private readonly INodeLabelLayout labelLayout;
      private readonly double penaltyFactor;

      internal LabelData(INodeLabelLayout labelLayout, double penaltyFactor)
      {
        this.labelLayout = labelLayout;
        this.penaltyFactor = penaltyFactor;
      }

      internal virtual INodeLabelLayout GetLabelLayout()
      {
        return labelLayout;
      }

      /// <summary>The factor the node label crossing penalty is multiplied with for this label.</summary>
      internal virtual double GetPenaltyFactor()
      {
        return penaltyFactor;
      }
    }
  }
}
