/*
 * Finds a vertical placement for a group of nodes inside an existing layout and turns it into
 * horizontal segments. ComputeSequence asks ComputeAnchoredRectangle for a band three graph widths
 * wide around an anchor point. It then either passes the band to the alignment line builder or
 * returns a single segment at the anchor's Y. The node spacing feeds every gap computed and
 * defaults to 30.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Partial;

internal class VerticalOffsetCalculator {
  private const double DefaultNodeSpacing = 30d;

  private double nodeSpacing;

  public VerticalOffsetCalculator() {
    this.nodeSpacing = DefaultNodeSpacing;
  }

  [SpecialName]
  public virtual void SetNodeSpacing(double nodeSpacing) {
    this.nodeSpacing = nodeSpacing;
  }

  [SpecialName]
  public virtual double NodeSpacing() {
    return this.nodeSpacing;
  }

  /// <summary>
  /// Returns segments sorted by the prioritized segment order. Without alignment lines the set
  /// holds one segment with priority 0 at the anchor Y. It runs from one graph width left of the
  /// bounding box to one width right of it, so X from 0 to 100 gives -100 to 200.
  /// </summary>
  public virtual IOrderedObjectSet ComputeSequence(LayoutGraph graph, NodeGroupInfo groupInfo, NodeList nodes, INodeMap markedNodes, YPoint origin, bool useAlignmentLines, INodeMap groupNodeMap, INodeMap sizeMap) {
    EdgeList outEdges = groupInfo.GetOutEdges();
    VerticalOffsetCalculator.AnchoredRectangle rectangle = this.ComputeAnchoredRectangle(graph, groupInfo, markedNodes, outEdges, origin, groupNodeMap, sizeMap);
    IOrderedObjectSet segments;
    if (useAlignmentLines) {
      segments = AlignmentLineBuilder.BuildAlignmentLines(graph, nodes, groupInfo, rectangle, origin, true, this.nodeSpacing);
    } else {
      System.Collections.Generic.IComparer<object> comparer = PartialGridNodePlacer.PrioritizedSegment.OrderComparer;
      segments = new SortedObjectSet(comparer);
      IntRectangle boundingBoxInternal = graph.GetBoundingBoxInternal();
      double minX = boundingBoxInternal.MinX;
      double maxX = boundingBoxInternal.MaxX;
      PartialGridNodePlacer.PrioritizedSegment segment = new PartialGridNodePlacer.PrioritizedSegment(new YPoint(minX - (maxX - minX), rectangle.Anchor().Y), new YPoint(maxX + (maxX - minX), rectangle.Anchor().Y), 0);
      segments.TryAdd(segment);
    }
    return segments;
  }

  /// <summary>
  /// Handles two cases. If the group's first node is flagged in the group map, that node is
  /// stretched and centred between its directed neighbours. Otherwise the group's top is placed to
  /// satisfy as many directed out-edges of the group as possible.
  /// </summary>
  private VerticalOffsetCalculator.AnchoredRectangle ComputeAnchoredRectangle(LayoutGraph graph, NodeGroupInfo groupInfo, INodeMap markedNodes, EdgeList outEdges, YPoint origin, INodeMap groupNodeMap, INodeMap sizeMap) {
    IntRectangle boundingBoxInternal = graph.GetBoundingBoxInternal();
    double minX = boundingBoxInternal.MinX;
    double maxX = boundingBoxInternal.MaxX;
    double minY = boundingBoxInternal.MinY;
    double maxY = boundingBoxInternal.MaxY;
    double graphHeight = maxY - minY;
    Rectangle2D groupBounds = LayoutGraphUtilities.GetBoundingBox(graph, groupInfo.GetNodes().Nodes());
    double groupMinY = groupBounds.MinY;
    IDataProvider directedEdges = graph.GetDataProvider(PartialLayout.DirectedEdgesDpKey);
    if (groupNodeMap.GetBool(groupInfo.GetNodes().FirstNode())) {
      GroupingSupport groupingSupport = new GroupingSupport(graph);
      Node node = groupInfo.GetNodes().FirstNode();
      // Group edge lists may come back null. When both lists are empty, the node's direct in and
      // out edges are used instead.
      EdgeList edgesGoingIn = groupingSupport.GetEdgesGoingIn(node) ?? new EdgeList();
      EdgeList edgesGoingOut = groupingSupport.GetEdgesGoingOut(node) ?? new EdgeList();
      if (edgesGoingIn.Count == 0) {
        if (edgesGoingOut.Count == 0) {
          edgesGoingIn.AddAll(node.GetInEdgeCursor(null));
          edgesGoingOut.AddAll(node.GetOutEdgeCursor(null));
        }
      }
      // The lower bound becomes the largest source centre Y among directed incoming edges,
      // starting at the graph's minimum Y. The upper bound mirrors this with the smallest target
      // centre Y of directed outgoing edges, starting at the maximum Y.
      double lowerBound = minY;
      bool hasDirectedInEdge = false;
      IEdgeCursor edgeCursor = edgesGoingIn.Edges();
      while (edgeCursor.Ok) {
        Edge edge = edgeCursor.Edge;
        if (directedEdges != null && directedEdges.GetBool(edge) && graph.GetCenterY(edge.Source) > lowerBound)
        {
          lowerBound = graph.GetCenterY(edge.Source);
          hasDirectedInEdge = true;
        }
        edgeCursor.Next();
      }
      double upperBound = maxY;
      bool hasDirectedOutEdge = false;
      IEdgeCursor cursor = edgesGoingOut.Edges();
      while (cursor.Ok)
      {
        Edge edge = cursor.Edge;
        if (directedEdges != null && directedEdges.GetBool(edge) && graph.GetCenterY(edge.Target) < upperBound)
        {
          upperBound = graph.GetCenterY(edge.Target);
          hasDirectedOutEdge = true;
        }
        cursor.Next();
      }
      double span = 0.0;
      YDimension dim = (YDimension) sizeMap.Get(node);
      double height = dim.Height;
      // The node grows to fill the gap only when it is bounded on both sides. For example, bounds
      // 100 and 300 with height 50 give a new height of 200, centred at 200.
      if (hasDirectedInEdge && hasDirectedOutEdge)
      {
        span = upperBound - lowerBound;
      }
      else
      {
        span = height;
      }
      double newHeight = Math.Max(height, span);
      YDimension yDimension = new YDimension(dim.Width, newHeight);
      sizeMap.Set(node, yDimension);
      graph.SetSize(node, yDimension);
      double anchorY = 0.0;
      Insets insets = LangSupport.ToInsets(graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey).Get(node));
      // With bounds on both sides the node is centred between them. With one bound it sits one
      // spacing plus the matching inset past that bound, and with none the anchor stays at 0.
      if (hasDirectedInEdge && hasDirectedOutEdge)
        anchorY = lowerBound + (upperBound - lowerBound) / 2.0;
      else if (hasDirectedInEdge && !hasDirectedOutEdge)
        anchorY = lowerBound + yDimension.Height / 2.0 + this.nodeSpacing + insets.Top;
      else if (!hasDirectedInEdge && hasDirectedOutEdge)
        anchorY = upperBound - yDimension.Height / 2.0 - this.nodeSpacing - insets.bottom;
      double rectX = minX - (maxX - minX);
      double rectY = anchorY - newHeight / 2.0;
      double rectWidth = (maxX - minX) * 3.0;
      double rectHeight = newHeight;
      groupingSupport.Dispose();
      return new VerticalOffsetCalculator.AnchoredRectangle(rectX, rectY, rectWidth, rectHeight, new YPoint(origin.X, anchorY));
    }
    INodeMap nodeMap = graph.CreateNodeMap();
    INodeCursor nodeCursor = groupInfo.GetNodes().Nodes();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      // Stores each node's offset from the group's top, so a candidate group top can be derived
      // from one member's required position.
      double relativeY = graph.GetLocation(node).Y - groupMinY;
      nodeMap.SetDouble(node, relativeY);
      nodeCursor.Next();
    }
    VerticalOffsetCalculator.EdgeOffset[] offsets = new VerticalOffsetCalculator.EdgeOffset[outEdges.Count];
    int edgeIndex = 0;
    IEdgeCursor outEdgeCursor = outEdges.Edges();
    while (outEdgeCursor.Ok)
    {
      Edge edge = outEdgeCursor.Edge;
      // Without a directed-edge provider every out-edge counts. A marked source gives a minimum
      // group top that puts the target's top one spacing past the source's bottom edge. A marked
      // target gives a maximum group top that puts the source's bottom one spacing before the
      // target's top. When both ends are marked the target case overwrites, and when neither is
      // marked the slot stays null.
      if (directedEdges == null || directedEdges.GetBool(edge))
      {
        if (markedNodes.GetBool(edge.Source))
        {
          double position = graph.GetCenterY(edge.Source) + graph.GetHeight(edge.Source) / 2.0 + this.nodeSpacing - nodeMap.GetDouble(edge.Target);
          offsets[edgeIndex] = new VerticalOffsetCalculator.EdgeOffset(position, 0);
        }
        if (markedNodes.GetBool(edge.Target))
        {
          double height = graph.GetHeight(edge.Source);
          double position = graph.GetCenterY(edge.Target) - graph.GetHeight(edge.Target) / 2.0 - this.nodeSpacing - height - nodeMap.GetDouble(edge.Source);
          offsets[edgeIndex] = new VerticalOffsetCalculator.EdgeOffset(position, 1);
        }
      }
      ++edgeIndex;
      outEdgeCursor.Next();
    }
    graph.DisposeNodeMap(nodeMap);
    // Scores each candidate by how many constraints it meets: maxima at or past it and minima at
    // or before it. The nearest of these become the free gaps on each side. Only a strictly higher
    // count wins, so ties keep the first candidate. With no candidates the position stays 0 and
    // both gaps equal the graph height.
    int bestCount = 0;
    double bestPosition = 0.0;
    double bestGapBelow = graphHeight;
    double bestGapAbove = graphHeight;
    for (int i = 0; i < offsets.Length; ++i) {
      if (offsets[i] != null) {
        double position = offsets[i].Position();
        int count = 0;
        double gapBelow = graphHeight;
        double gapAbove = graphHeight;
        for (int j = 0; j < offsets.Length; ++j) {
          if (offsets[j] != null) {
            if (offsets[j].Position() >= position && offsets[j].Side() == 1) {
              double distance = offsets[j].Position() - position;
              if (distance < gapBelow) {
                gapBelow = distance;
              }
              ++count;
            }
            if (offsets[j].Position() <= position && offsets[j].Side() == 0) {
              double distance = position - offsets[j].Position();
              if (distance < gapAbove) {
                gapAbove = distance;
              }
              ++count;
            }
          }
        }
        if (count > bestCount) {
          bestCount = count;
          bestPosition = position;
          bestGapAbove = gapAbove;
          bestGapBelow = gapBelow;
        }
      }
    }
    // For example, a minimum at 100 and a maximum at 140 both score 2, so 100 wins with gaps 0 and
    // 40. With a group height of 20 the anchor is 110 and the band covers 110 to 150.
    double anchorPosition = bestPosition + groupBounds.Height / 2.0;
    double bandX = minX - (maxX - minX);
    double bandWidth = (maxX - minX) * 3.0;
    double bandY = anchorPosition - bestGapAbove;
    double bandHeight = bestGapAbove + bestGapBelow;
    return new VerticalOffsetCalculator.AnchoredRectangle(bandX, bandY, bandWidth, bandHeight, new YPoint(origin.X, anchorPosition));
  }

  /// <summary>
  /// Rectangle carrying an extra anchor point, whose Y is used by ComputeSequence for its fallback
  /// segment.
  /// </summary>
  public class AnchoredRectangle : YRectangle {
    private YPoint anchor;

    public AnchoredRectangle(double x, double y, double width, double height, YPoint anchor) : base(x, y, width, height) {
      this.anchor = anchor;
    }

    [SpecialName]
    public virtual YPoint Anchor() {
      return this.anchor;
    }

    [SpecialName]
    public virtual void SetAnchor(YPoint anchor) {
      this.anchor = anchor;
    }
  }

  /// <summary>
  /// One constraint on the group's top Y taken from an out-edge. Side 0 marks a minimum and side 1
  /// a maximum.
  /// </summary>
  internal class EdgeOffset {
    private double position;

    private sbyte side;

    public const sbyte Upward = 0;

    public const sbyte Downward = 1;

    [SpecialName]
    public virtual sbyte Side() {
      return this.side;
    }

    [SpecialName]
    public virtual void SetSide(sbyte side) {
      this.side = side;
    }

    [SpecialName]
    public virtual double Position() {
      return this.position;
    }

    [SpecialName]
    public virtual void SetPosition(double position) {
      this.position = position;
    }

    internal EdgeOffset(double position, sbyte side) {
      this.side = side;
      this.position = position;
    }
  }
}
