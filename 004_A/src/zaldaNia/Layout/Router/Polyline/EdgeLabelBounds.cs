using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Puts the labels of the edges that keep their routes into the partition as obstacles when the
  /// router considers edge labels, so the path search can charge the edge label crossing penalty
  /// for routes through them. The labels in the provider registered under <see cref="IgnoredLabelsDpKey" />
  /// (the router's copy of the ignored labels) are left out.
  /// </summary>
  internal class EdgeLabelBounds : GraphPartitionExtensionAdapter
  {
    /// <summary>The key under which the router registers the ignored labels while it routes.</summary>
    internal static readonly object IgnoredLabelsDpKey = "zaldaNia.Layout.Router.Polyline.EdgeLabelBounds.IgnoredLabelsDpKey";

    public override void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
    {
      base.PreparePartition(configuration, graphPartition);
      EdgeRouter router = configuration.EdgeRouter;
      if (!router.ConsiderEdgeLabels)
      {
        return;
      }
      LayoutGraph graph = configuration.Graph;
      PolylineRoutingContext context = configuration.GetLayoutDataProvider();
      IDataProvider ignored = graph.GetDataProvider(IgnoredLabelsDpKey);
      IDataProvider factors = graph.GetDataProvider(EdgeRouter.LabelCrossingPenaltyFactorDpKey);
      for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
      {
        Edge edge = ec.Edge;
        // The labels of routed edges move with their edges, so only fixed edges' labels block.
        if (context.IsEdgeFlagged(edge))
        {
          continue;
        }
        IEdgeLabelLayout[] labels = graph.GetEdgeLabelLayout(edge);
        if (labels == null)
        {
          continue;
        }
        IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
        INodeLayout sourceLayout = graph.GetNodeLayout(edge.Source);
        INodeLayout targetLayout = graph.GetNodeLayout(edge.Target);
        for (int i = 0; i < labels.Length; i++)
        {
          IEdgeLabelLayout label = labels[i];
          if (ignored != null && ignored.GetBool(label))
          {
            continue;
          }
          double factor = GetFactor(factors, label);
          YRectangle bounds = CalculateLabelBounds(label, edgeLayout, sourceLayout, targetLayout, 0);
          graphPartition.CreateObstacle(bounds, new EdgeLabelData(factor));
        }
      }
    }

    private static double GetFactor(IDataProvider factors, object label)
    {
      return factors != null && factors.Get(label) != null ? factors.GetDouble(label) : 1.0;
    }

    /// <summary>The box of the label where its model puts it at the edge.</summary>
    internal static YOrientedRectangle CalculateLabelBox(IEdgeLabelLayout label, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout)
    {
      return label.LabelModel.GetLabelPlacement(label.OrientedBox.Size, edgeLayout, sourceLayout, targetLayout, label.ModelParameter);
    }

    /// <summary>The bounding box of the label's box, grown by the margin on every side.</summary>
    internal static YRectangle CalculateLabelBounds(IEdgeLabelLayout label, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout, double margin)
    {
      YRectangle box = CalculateLabelBox(label, edgeLayout, sourceLayout, targetLayout).BoundingBox;
      if (margin == 0)
      {
        return box;
      }
      return new YRectangle(box.X - margin, box.Y - margin, box.Width + 2 * margin, box.Height + 2 * margin);
    }

    /// <summary>
    /// The data of the obstacle of a bundle of labels that the integrated labeling placed; the
    /// penalty factor is the largest of its labels'.
    /// </summary>
    internal static EdgeLabelData CreateLabelData(PolylineEdgeLabelPlacer.LabelBundle bundle, IDataProvider factors)
    {
      IList<object> labels = bundle.Labels;
      double factor = labels.Count == 0 ? 1.0 : 0.0;
      for (int i = 0; i < labels.Count; i++)
      {
        factor = System.Math.Max(factor, GetFactor(factors, labels[i]));
      }
      return new EdgeLabelData(factor);
    }

    /// <summary>The data of an edge label obstacle.</summary>
    internal class EdgeLabelData
    {
      private readonly double penaltyFactor;

      internal EdgeLabelData(double penaltyFactor)
      {
        this.penaltyFactor = penaltyFactor;
      }

      /// <summary>The factor the edge label crossing penalty is multiplied with for these labels.</summary>
      internal virtual double GetPenaltyFactor()
      {
        return penaltyFactor;
      }
    }
  }
}
