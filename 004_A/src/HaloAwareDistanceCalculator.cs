using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class HaloAwareDistanceCalculator : IDrawingDistanceCalculator
{
  private bool enabled;
  private EdgeLabelPlacer labelPlacer;

  public virtual bool Enabled
  {
    get { return this.enabled; }
    set { this.enabled = value; }
  }

  public virtual double GetMinDistance(LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayer layer, ILayoutDataProvider layoutDataProvider, zaldaNia.Algorithms.Node pred, zaldaNia.Algorithms.Node succ)
  {
    // With both nodes present, the two border lines are compared with each other. With only one
    // node present, the code further down uses that node alone.
    if (pred != null && succ != null)
    {
      INodeData nodeData1 = layoutDataProvider.GetNodeData(succ);
      INodeLayout nodeLayout1 = graph.GetNodeLayout(succ);
      INodeData nodeData2 = layoutDataProvider.GetNodeData(pred);
      INodeLayout nodeLayout2 = graph.GetNodeLayout(pred);
      BorderLine normalizedBorderLine1 = nodeData1.GetNormalizedBorderLine(3);
      BorderLine normalizedBorderLine2 = nodeData2.GetNormalizedBorderLine(1);
      // The shared-layer result is returned as is and can be double.MinValue.
      if (LayerSpacingHelper.CanShareLayer(graph, layoutDataProvider, pred, succ, this.enabled, this.labelPlacer))
        return this.GetSharedLayerDistance(pred, succ, graph, layoutDataProvider);
      double num = 0.0;
      if (normalizedBorderLine1 != null)
      {
        double y1 = nodeLayout1.Y;
        double x1 = nodeLayout1.X;
        // A normalized line is relative to the node's X, so a negative MinValue is how far the
        // successor's line reaches left of its box. Example: MinValue -4 gives 4.
        num = Math.Max(num, -normalizedBorderLine1.MinValue);
        if (normalizedBorderLine2 != null)
        {
          // Both lines are shifted into absolute coordinates so that GetDistanceTo compares them
          // at the nodes' real positions. The shifts are undone afterwards, in reverse order, so
          // the lines are left as they were read.
          normalizedBorderLine1.AddOffset(y1);
          normalizedBorderLine1.AddValueOffset(x1);
          double x2 = nodeLayout2.X;
          double y2 = nodeLayout2.Y;
          // This is how far the predecessor's line reaches beyond the right edge of its box.
          num = Math.Max(num, normalizedBorderLine2.MaxValue - nodeLayout2.Width);
          normalizedBorderLine2.AddOffset(y2);
          normalizedBorderLine2.AddValueOffset(x2);
          double distanceTo = normalizedBorderLine2.GetDistanceTo(normalizedBorderLine1);
          // double.MaxValue from GetDistanceTo is skipped and does not enter the result.
          if (distanceTo != double.MaxValue)
          {
            double d = nodeLayout1.X - (nodeLayout2.X + nodeLayout2.Width);
            num = Math.Max(num, d - distanceTo);
          }
          normalizedBorderLine2.AddValueOffset(-x2);
          normalizedBorderLine2.AddOffset(-y2);
          normalizedBorderLine1.AddValueOffset(-x1);
          normalizedBorderLine1.AddOffset(-y1);
        }
      }
      else if (normalizedBorderLine2 != null)
        num = Math.Max(num, normalizedBorderLine2.MaxValue - nodeLayout2.Width);
      return num;
    }
    // With one node missing, the result is the largest of 0, that node's descriptor
    // MinimumDistance and its line's overhang.
    double val1 = 0.0;
    if (succ != null)
    {
      INodeData nodeData = layoutDataProvider.GetNodeData(succ);
      INodeLayout nodeLayout = graph.GetNodeLayout(succ);
      BorderLine normalizedBorderLine = nodeData.GetNormalizedBorderLine(3);
      if (nodeData.NodeLayoutDescriptor != null)
        val1 = Math.Max(val1, nodeData.NodeLayoutDescriptor.MinimumDistance);
      if (normalizedBorderLine != null)
        val1 = Math.Max(val1, -normalizedBorderLine.MinValue);
    }
    if (pred != null)
    {
      INodeData nodeData = layoutDataProvider.GetNodeData(pred);
      INodeLayout nodeLayout = graph.GetNodeLayout(pred);
      BorderLine normalizedBorderLine = nodeData.GetNormalizedBorderLine(1);
      if (nodeData.NodeLayoutDescriptor != null)
        val1 = Math.Max(val1, nodeData.NodeLayoutDescriptor.MinimumDistance);
      if (normalizedBorderLine != null)
        val1 = Math.Max(val1, normalizedBorderLine.MaxValue - nodeLayout.Width);
    }
    return val1;
  }

  /// <summary>
  /// Works on copies, so the border lines in the node data are not shifted. A node without a line
  /// gets a flat line over its height at the box edge that faces the other node.
  /// </summary>
  private double GetSharedLayerDistance(zaldaNia.Algorithms.Node pred, zaldaNia.Algorithms.Node succ, LayoutGraph graph, ILayoutDataProvider layoutDataProvider)
  {
    INodeLayout nodeLayout1 = graph.GetNodeLayout(pred);
    INodeLayout nodeLayout2 = graph.GetNodeLayout(succ);
    INodeData nodeData1 = layoutDataProvider.GetNodeData(succ);
    BorderLine normalizedBorderLine1 = nodeData1.GetNormalizedBorderLine(3);
    BorderLine borderLine1;
    if (normalizedBorderLine1 != null)
    {
      borderLine1 = normalizedBorderLine1.CreateCopy(false, false);
      borderLine1.AddOffset(nodeLayout2.Y);
      borderLine1.AddValueOffset(nodeLayout2.X);
    }
    else
      borderLine1 = new BorderLine(nodeLayout2.Y, nodeLayout2.Y + nodeLayout2.Height, nodeLayout2.X);
    INodeData nodeData2 = layoutDataProvider.GetNodeData(pred);
    BorderLine normalizedBorderLine2 = nodeData2.GetNormalizedBorderLine(1);
    BorderLine borderLine2;
    if (normalizedBorderLine2 != null)
    {
      borderLine2 = normalizedBorderLine2.CreateCopy(false, false);
      borderLine2.AddOffset(nodeLayout1.Y);
      borderLine2.AddValueOffset(nodeLayout1.X);
    }
    else
      borderLine2 = new BorderLine(nodeLayout1.Y, nodeLayout1.Y + nodeLayout1.Height, nodeLayout1.X + nodeLayout1.Width);
    zaldaNia.Layout.NodeHalo nodeHalo1 = HaloAwareDistanceCalculator.GetHalo(nodeData1);
    double min1 = nodeLayout2.X - nodeHalo1.left;
    // The halos stretch each line vertically by the top and bottom halo and set its value at the
    // box edge plus the side halo.
    borderLine1.SetMinValue(nodeLayout2.Y - nodeHalo1.Top, nodeLayout2.Y + nodeLayout2.Height + nodeHalo1.bottom, min1);
    zaldaNia.Layout.NodeHalo nodeHalo2 = HaloAwareDistanceCalculator.GetHalo(nodeData2);
    double num1 = nodeLayout1.X + nodeLayout1.Width + nodeHalo2.right;
    borderLine2.SetMaxValue(nodeLayout1.Y - nodeHalo2.Top, nodeLayout1.Y + nodeLayout1.Height + nodeHalo2.bottom, num1);
    // num2 and num3 are the combined vertical span of both lines. Where that span reaches past a
    // node's box, that node's line is extended using GetExtremeEdgeX, offset by the node's centre
    // X.
    double num2 = Math.Min(borderLine2.Min, borderLine1.Min);
    double num3 = Math.Max(borderLine2.Max, borderLine1.Max);
    double num4 = nodeLayout2.X + nodeLayout2.Width / 2.0;
    if (nodeLayout2.Y > num2)
    {
      double k = LayerSpacingHelper.GetExtremeEdgeX(succ, graph, true, layoutDataProvider, true) + num4;
      borderLine1.SetMinValue(num2, nodeLayout2.Y, k);
    }
    if (num3 > nodeLayout2.Y + nodeLayout2.Height)
    {
      double k = LayerSpacingHelper.GetExtremeEdgeX(succ, graph, false, layoutDataProvider, true) + num4;
      borderLine1.SetMinValue(nodeLayout2.Y + nodeLayout2.Height, num3, k);
    }
    double num5 = nodeLayout1.X + nodeLayout1.Width / 2.0;
    if (num3 > nodeLayout1.Y + nodeLayout1.Height)
    {
      double k = LayerSpacingHelper.GetExtremeEdgeX(pred, graph, false, layoutDataProvider, false) + num5;
      borderLine2.SetMaxValue(nodeLayout1.Y + nodeLayout1.Height, num3, k);
    }
    if (num2 < nodeLayout1.Y)
    {
      double k = LayerSpacingHelper.GetExtremeEdgeX(pred, graph, true, layoutDataProvider, false) + num5;
      borderLine2.SetMaxValue(num2, nodeLayout1.Y, k);
    }
    double distanceTo = borderLine2.GetDistanceTo(borderLine1);
    // The result is the box gap minus the line distance, or double.MinValue when GetDistanceTo
    // returns double.MaxValue.
    if (distanceTo != double.MaxValue)
      return nodeLayout2.X - (nodeLayout1.X + nodeLayout1.Width) - distanceTo;
    return double.MinValue;
  }

  private static zaldaNia.Layout.NodeHalo GetHalo(INodeData nodeData)
  {
    // The cast to INodeDataWriter throws InvalidCastException if the node data does not implement
    // it.
    return ((INodeDataWriter) nodeData).Halo();
  }

  public virtual void Dispose(LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, ILayoutDataProvider layoutDataProvider)
  {
  }

  public virtual void Initialize(LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, ILayoutDataProvider layoutDataProvider)
  {
    // CanShareLayer needs this placer on every GetMinDistance call, so it is fetched once here.
    this.labelPlacer = EdgeLabelPlacer.GetInstance(graph);
  }
}
