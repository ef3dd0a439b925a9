/*
 * Decides whether two nodes can be placed in the same layer, and measures how far a node's edge
 * ports reach sideways. CanShareLayer admits a node that the label placer maps as a label node, or
 * a normal node when allowNormalNodes is set, and then rejects the pair if their vertical extents
 * overlap. OverlapVertically widens each node by its halo and pads the first node by the minimum
 * distance from GetMinimumDistance.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Holds only static helpers that read node and edge data through the supplied data provider.
/// </summary>
internal class LayerSpacingHelper
{
  private const double DefaultMinimumDistance = 10.0;

  internal static double GetExtremeEdgeX(
    Node node,
    LayoutGraph graph,
    bool upperSide,
    ILayoutDataProvider provider,
    bool useMinimum)
  {
    // Seeding with 0 means the result never exceeds 0 with useMinimum and is never below 0 without
    // it. For example, offsets 3 and 7 with useMinimum still give 0, while -5 and 3 give -5.
    double ac = 0.0;
    for (ListCell firstSameLayerEdgeCell = provider.GetNodeData(node).FirstSameLayerEdgeCell; firstSameLayerEdgeCell != null; firstSameLayerEdgeCell = firstSameLayerEdgeCell.Succ())
    {
      Edge info = (Edge) firstSameLayerEdgeCell.Info;
      bool flag = info.Source == node;
      YPoint yPoint = flag ? graph.GetSourcePointRel(info) : graph.GetTargetPointRel(info);
      IEdgeData edgeData = provider.GetEdgeData(info);
      PortConstraint portConstraint = flag ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
      bool flag2;
      // A north or south port constraint decides the side. Without one, a negative relative y
      // counts as the upper side.
      if ((flag2 = portConstraint != null && (portConstraint.AtNorth || portConstraint.AtSouth)) && (portConstraint.AtNorth & upperSide || portConstraint.AtSouth && !upperSide) || !flag2 && yPoint.Y < 0.0 == upperSide)
        ac = useMinimum ? System.Math.Min(ac, yPoint.X) : System.Math.Max(ac, yPoint.X);
    }
    // The upper side also takes incoming edges at their target ports, and the lower side takes
    // outgoing edges at their source ports.
    IEdgeCursor edgeCursor = upperSide ? node.GetInEdgeCursor(null) : node.GetOutEdgeCursor(null);
    while (edgeCursor.Ok)
    {
      double num1 = upperSide ? graph.GetTargetPointRel(edgeCursor.Edge).X : graph.GetSourcePointRel(edgeCursor.Edge).X;
      ac = useMinimum ? System.Math.Min(ac, num1) : System.Math.Max(ac, num1);
      edgeCursor.Next();
    }
    return ac;
  }

  internal static bool CanShareLayer(
    LayoutGraph graph,
    ILayoutDataProvider provider,
    Node firstNode,
    Node secondNode,
    bool allowNormalNodes,
    EdgeLabelPlacer labelPlacer)
  {
    if (firstNode == null || secondNode == null)
      return false;
    // labelPlacer is dereferenced here, so it must not be null, even though GetMinimumDistance
    // tolerates null.
    IDataProvider idataProvider = labelPlacer.GetLabelNodeMap();
    // Any node found in the label-node map is allowed whatever allowNormalNodes says.
    bool firstAllowed = idataProvider == null || idataProvider.Get(firstNode) == null ? allowNormalNodes && LayerSpacingHelper.IsNormalNode(firstNode, provider) : true;
    bool secondAllowed = idataProvider == null || idataProvider.Get(secondNode) == null ? allowNormalNodes && LayerSpacingHelper.IsNormalNode(secondNode, provider) : true;
    return firstAllowed & secondAllowed && !LayerSpacingHelper.OverlapVertically(graph, provider, firstNode, secondNode, labelPlacer);
  }

  private static bool OverlapVertically(
    LayoutGraph graph,
    ILayoutDataProvider provider,
    Node firstNode,
    Node secondNode,
    EdgeLabelPlacer labelPlacer)
  {
    if (firstNode == null || secondNode == null)
      return false;
    double num1 = LayerSpacingHelper.GetMinimumDistance(firstNode, secondNode, provider, labelPlacer);
    NodeHalo nodeHalo1 = LayerSpacingHelper.GetHalo(firstNode, provider);
    NodeHalo nodeHalo2 = LayerSpacingHelper.GetHalo(secondNode, provider);
    // Only the first node's interval is padded by the minimum distance, so the gap is counted
    // once.
    double num2 = graph.GetY(firstNode) - nodeHalo1.Top - num1;
    double num3 = graph.GetY(secondNode) - nodeHalo2.Top;
    double num4 = graph.GetY(firstNode) + graph.GetHeight(firstNode) + nodeHalo1.Bottom + num1;
    double num5 = graph.GetY(secondNode) + graph.GetHeight(secondNode) + nodeHalo2.Bottom;
    // Half-open intervals: with the first node at y 0, height 20, no halo and distance 10, its
    // span is [-10,30). A second node at y 30 does not overlap it, but one at y 29 does.
    return num2 <= num3 && num3 < num4 || num3 <= num2 && num2 < num5;
  }

  private static NodeHalo GetHalo(Node node, ILayoutDataProvider provider)
  {
    return ((INodeDataWriter) provider.GetNodeData(node)).Halo();
  }

  private static double GetMinimumDistance(
    Node firstNode,
    Node secondNode,
    ILayoutDataProvider provider,
    EdgeLabelPlacer labelPlacer)
  {
    INodeData nodeData1 = provider.GetNodeData(firstNode);
    INodeData nodeData2 = provider.GetNodeData(secondNode);
    // Two normal nodes use the larger of their two distances, and a single normal node uses its
    // own. Two non-normal nodes use the label spacing, or 0 when there is no placer.
    if (nodeData1.Type == NodeDataType.Normal && nodeData2.Type == NodeDataType.Normal)
      return System.Math.Max(LayerSpacingHelper.GetDescriptorDistance(nodeData1.NodeLayoutDescriptor), LayerSpacingHelper.GetDescriptorDistance(nodeData2.NodeLayoutDescriptor));
    if (nodeData1.Type == NodeDataType.Normal)
      return LayerSpacingHelper.GetDescriptorDistance(nodeData1.NodeLayoutDescriptor);
    if (nodeData2.Type == NodeDataType.Normal)
      return LayerSpacingHelper.GetDescriptorDistance(nodeData2.NodeLayoutDescriptor);
    return labelPlacer == null ? 0.0 : labelPlacer.GetLabelSpacing();
  }

  private static bool IsNormalNode(Node node, ILayoutDataProvider provider)
  {
    INodeData nodeData = provider.GetNodeData(node);
    return nodeData != null && nodeData.Type == NodeDataType.Normal;
  }

  private static double GetDescriptorDistance(
    NodeLayoutDescriptor descriptor)
  {
    // A missing descriptor falls back to 10.
    return descriptor == null ? DefaultMinimumDistance : descriptor.MinimumDistance;
  }
}
