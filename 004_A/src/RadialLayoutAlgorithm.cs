/*
 * Places a graph's nodes on a circle around a center. It builds candidate points on a circle of
 * radius plus nodeSpacing, halving the angular gap at each level. Each candidate in turn claims
 * the unplaced node with the smallest angle-weighted distance penalty. The radius is the farthest
 * node's distance from the center, or a preset default. When evenly spaced is off, nodes move to
 * their candidates, are sorted by angle and redistributed at equal angles on the circle of the
 * plain radius; otherwise only placedNodes and the optional order map are filled.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class RadialLayoutAlgorithm : ILayoutAlgorithm
{
  private INodeMap nodeOrderMap;
  private YPoint center;
  internal bool useAutoRadius = true;
  internal bool evenlySpaced;
  internal double nodeSpacing;
  private double defaultRadius;
  private NodeList placedNodes;
  internal double radius;
  private const double MaxPenalty = 65537d;

  public RadialLayoutAlgorithm()
  {
    this.center = new YPoint();
  }

  public virtual YPoint GetCenter()
  {
    return this.center;
  }

  public virtual void SetCenter(YPoint value)
  {
    this.center = value;
  }

  internal virtual bool IsAutoRadius()
  {
    return this.useAutoRadius;
  }

  internal virtual void SetAutoRadius(bool value)
  {
    this.useAutoRadius = value;
  }

  public virtual double GetNodeSpacing()
  {
    return this.nodeSpacing;
  }

  public virtual void SetNodeSpacing(double value)
  {
    this.nodeSpacing = value;
  }

  internal virtual void SetDefaultRadius(double value)
  {
    this.defaultRadius = value;
  }

  public virtual NodeList GetPlacedNodes()
  {
    return this.placedNodes;
  }

  /// <summary>
  /// Angles are 0, then π·k/step for odd k below 2·step with step = 1, 2, 4, … while step &lt; 2n.
  /// Each level fills the midpoints of the previous gaps. Example with 3 nodes: 0, π, π/2, 3π/2,
  /// then four odd quarters, eight points in all, never fewer than the node count.
  /// </summary>
  private YList CreateCandidatePositions(LayoutGraph graph, double circleRadius, double centerX, double centerY)
  {
    YList ypointList = new YList();
    ypointList.Add(this.PointOnCircle(centerX, centerY, circleRadius, 0, 0));
    Node[] nodeArray = graph.GetNodeArray();
    for (int index1 = 1; index1 < 2 * nodeArray.Length; index1 <<= 1)
    {
      for (int index2 = 1; index2 < 2 * index1; index2 += 2)
      {
        YPoint ypoint = this.PointOnCircle(centerX, centerY, circleRadius, index2, index1);
        ypointList.Add(ypoint);
      }
    }
    return ypointList;
  }

  /// <summary>
  /// Cosine of the angle at the origin point between the two rays. When either point coincides with
  /// the origin the denominator is zero and the result is NaN.
  /// </summary>
  private double CosineOfAngle(double originX, double originY, double x1, double y1, double x2, double y2)
  {
    return ((x1 - originX) * (x2 - originX) + (y1 - originY) * (y2 - originY)) / (Math.Sqrt((x1 - originX) * (x1 - originX) + (y1 - originY) * (y1 - originY)) * Math.Sqrt((x2 - originX) * (x2 - originX) + (y2 - originY) * (y2 - originY)));
  }

  /// <summary>
  /// Scans the nodes that the placed map does not mark as placed.
  /// </summary>
  private Node FindBestNode(YPoint position, LayoutGraph graph, Node[] nodes, INodeMap placedMap, double centerX, double centerY)
  {
    Node node = null;
    double num = double.MaxValue;
    for (int index = 0; index < nodes.Length; ++index)
    {
      Node node1 = nodes[index];
      double nodeCenterX = graph.GetCenterX(node1);
      double nodeCenterY = graph.GetCenterY(node1);
      double cosine = this.CosineOfAngle(position.X, position.Y, nodeCenterX, nodeCenterY, centerX, centerY);
      double distance = this.PenaltyForDistance(position.X, position.Y, nodeCenterX, nodeCenterY, cosine);
      if (!placedMap.GetBool(node1) && distance < num)
      {
        num = distance;
        node = node1;
      }
    }
    return node;
  }

  /// <summary>
  /// Scales the plain distance by 1 + (4 / (100·cosine))^8. cosine 0.04 doubles it, 0.02 multiplies
  /// it by 257, 0.4 leaves it almost unchanged. The even power treats negative cosines like
  /// positive ones. Exactly perpendicular gets the flat MaxPenalty, and a zero distance stays zero.
  /// </summary>
  internal virtual double PenaltyForDistance(double x1, double y1, double x2, double y2, double cosine)
  {
    double num = YPoint.Distance(x1, y1, x2, y2);
    if (num == 0.0)
      return num;
    if (cosine == 0.0)
      return MaxPenalty;
    if (cosine != 1.0 && cosine != -1.0)
      return num * (1.0 + Math.Pow(4.0 / (cosine * 100.0), 8.0));
    return num;
  }

  private YPoint PointOnCircle(double centerX, double centerY, double circleRadius, int numerator, int denominator)
  {
    // Numerator 0 gives angle 0 directly. Otherwise the angle is numerator/denominator half turns.
    double num = numerator == 0 ? 0.0 : Math.PI * (double) numerator / (double) denominator;
    double x = Math.Cos(num) * circleRadius;
    double y = Math.Sin(num) * circleRadius;
    return new YPoint(centerX + x, centerY + y);
  }

  public virtual double GetRadius()
  {
    return this.radius;
  }

  public virtual bool IsEvenlySpaced()
  {
    return this.evenlySpaced;
  }

  public virtual void SetEvenlySpaced(bool value)
  {
    this.evenlySpaced = value;
  }

  public virtual void ApplyLayout(LayoutGraph graph)
  {
    double x = this.center.X;
    double y = this.center.Y;
    if (this.useAutoRadius)
      this.radius = this.ComputeAutoRadius(graph, x, y);
    else
      this.radius = this.defaultRadius;
    // Candidates lie on radius + nodeSpacing, while the final redistribution below uses radius
    // alone.
    YList ypointList = this.CreateCandidatePositions(graph, this.radius + this.nodeSpacing, x, y);
    INodeMap nodeMap1 = graph.CreateNodeMap();
    INodeMap nodeMap2 = graph.CreateNodeMap();
    Node[] nodeArray = graph.GetNodeArray();
    int num1 = 0;
    this.placedNodes = new NodeList();
    AbortHandler fromGraph = AbortHandler.GetFromGraph(graph);
    ICursor icursor = ypointList.Cursor();
    while (icursor.Ok)
    {
      fromGraph.Check();
      // Each candidate takes the best node not yet placed. Nodes that never win a candidate keep
      // their old center.
      if (num1 <= nodeArray.Length)
      {
        YPoint position = (YPoint) icursor.Current;
        // Cosines are measured at the candidate, between the node and the layout center, so nodes
        // nearly in line with the candidate and the center are favoured.
        Node node = this.FindBestNode(position, graph, nodeArray, nodeMap1, x, y);
        // A candidate places the node it picks; it picks none once no unplaced node is left.
        if (node != null)
        {
          nodeMap2.Set(node, position);
          this.placedNodes.Add(node);
          // The external order map is only set to true for placed nodes, never cleared here.
          if (this.nodeOrderMap != null)
            this.nodeOrderMap.SetBool(node, true);
          ++num1;
          nodeMap1.SetBool(node, true);
        }
        icursor.Next();
      }
      else
        break;
    }
    // The count check keeps FirstNode below from returning null on an empty placement.
    if (!this.evenlySpaced && this.placedNodes.Count > 0)
    {
      INodeCursor nodeCursor = graph.GetNodeCursor();
      while (nodeCursor.Ok)
      {
        Node node = nodeCursor.Node;
        YPoint ypoint = (YPoint) nodeMap2.Get(node);
        if (ypoint != null)
          graph.SetCenter(node, ypoint);
        nodeCursor.Next();
      }
      // Reference is the candidate at angle π. Nodes with Y at most the center's Y come first,
      // nearest first, then the rest, farthest first. For points on one circle this follows
      // increasing angle, the same direction the loop below advances.
      this.placedNodes.Sort(new RadialLayoutAlgorithm.NodeDistanceComparer(nodeMap2, x - (this.radius + this.nodeSpacing), y));
      Node node1 = this.placedNodes.FirstNode();
      INodeCursor nodes = this.placedNodes.Nodes();
      double a = Math.Atan2(graph.GetCenterY(node1) - y, graph.GetCenterX(node1) - x);
      // Equal angular step, starting at the first sorted node's angle; 4 nodes are 90° apart.
      double radians = Geom.ToRadians(360.0 / (double) nodes.Size);
      double num2 = a;
      nodes.ToFirst();
      while (nodes.Ok)
      {
        double num3 = Math.Cos(num2) * this.radius;
        double num4 = Math.Sin(num2) * this.radius;
        graph.SetCenter(nodes.Node, x + num3, y + num4);
        num2 += radians;
        nodes.Next();
      }
    }
    graph.DisposeNodeMap(nodeMap2);
    graph.DisposeNodeMap(nodeMap1);
  }

  /// <summary>
  /// Largest node-center distance from the layout center; 0 for an empty graph or when all nodes
  /// sit on the center.
  /// </summary>
  private double ComputeAutoRadius(LayoutGraph graph, double centerX, double centerY)
  {
    double a = 0.0;
    INodeCursor nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      YPoint nodeCenter = graph.GetCenter(nodeCursor.Node);
      a = Math.Max(a, nodeCenter.DistanceTo(centerX, centerY));
      nodeCursor.Next();
    }
    return a;
  }

  public virtual void SetNodeMap(INodeMap value)
  {
    this.nodeOrderMap = value;
  }

  private class NodeDistanceComparer : IComparer<object>
  {
    private readonly double referenceX;
    private readonly double referenceY;
    private INodeMap positions;

    public NodeDistanceComparer(INodeMap positions, double referenceX, double referenceY)
    {
      this.positions = positions;
      this.referenceX = referenceX;
      this.referenceY = referenceY;
    }

    private YPoint GetPosition(object item)
    {
      return (YPoint) this.positions.Get(item);
    }

    public virtual int Compare(object edge1, object edge2)
    {
      YPoint ypoint1 = this.GetPosition(edge1);
      YPoint ypoint2 = this.GetPosition(edge2);
      // Points at or below referenceY in Y always sort before points above it.
      if (ypoint1.Y <= this.referenceY && ypoint2.Y > this.referenceY)
        return -1;
      if (ypoint1.Y > this.referenceY && ypoint2.Y <= this.referenceY)
        return 1;
      double num1 = YPoint.Distance(ypoint1.X, ypoint1.Y, this.referenceX, this.referenceY);
      double num2 = YPoint.Distance(ypoint2.X, ypoint2.Y, this.referenceX, this.referenceY);
      // Above referenceY the order is by descending distance, below it by ascending distance;
      // equal distances compare as 0.
      if (ypoint1.Y > this.referenceY && ypoint2.Y > this.referenceY)
      {
        if (num1 <= num2)
          return num1 < num2 ? 1 : 0;
        return -1;
      }
      if (num1 <= num2)
        return num1 < num2 ? -1 : 0;
      return 1;
    }
  }
}
