using zaldaNia.Algorithms;

/// <summary>
/// The constraint graph of an orthogonal shape graph for one direction. Each of its nodes stands
/// for a <see cref="ShapeSegment"/>: a chain of shape nodes joined by edges across that direction, which
/// therefore share one coordinate. Each of its edges is a minimum distance between two segments.
/// </summary>
/// <remarks>
/// The horizontal box chains nodes along vertical edges and orders the chains from left to right;
/// the vertical box chains them along horizontal edges and orders them from top to bottom. The
/// layer of a segment is the coordinate that the compaction steps assign to it.
/// </remarks>
internal class LabelBox
{
  public const short Horizontal = 0;
  public const short Vertical = 1;

  private int type;
  private OrthogonalShapeGraph shapeGraph;
  private Graph graph;
  private IEdgeMap minLengths;
  private IEdgeMap weights;
  private INodeMap segmentOfConstraintNode;
  private INodeMap separationConstraints;
  private INodeMap segmentOfNode;
  private YList segments;

  /// <summary>
  /// Builds the segments of the given direction and the minimum distances and separation
  /// constraints between them.
  /// </summary>
  public LabelBox(int type, OrthogonalShapeGraph shapeGraph)
  {
    this.type = type;
    this.shapeGraph = shapeGraph;
    this.BuildSegments();
    this.BuildMinLengths();
    this.BuildSeparationConstraints();
  }

  /// <summary>
  /// Drops all minimum distances and builds them again from the shape graph; the segments and the
  /// separation constraints stay.
  /// </summary>
  public virtual void ResetConstraints()
  {
    this.BuildMinLengths();
  }

  /// <summary>
  /// Releases the map from shape nodes to segments; lookups by shape node fail afterwards.
  /// </summary>
  public virtual void Dispose()
  {
    this.shapeGraph.GetGraph().DisposeNodeMap(this.segmentOfNode);
    this.graph = null;
    this.segments = null;
  }

  public virtual Graph GetConstraintGraph()
  {
    return this.graph;
  }

  /// <summary>
  /// A cursor over all segments, in the order they were built.
  /// </summary>
  public virtual ICursor GetSegmentCursor()
  {
    return this.segments.Cursor();
  }

  /// <summary>
  /// The segment that the given node of the shape graph belongs to.
  /// </summary>
  public virtual ShapeSegment GetNodeSegment(Node node)
  {
    return (ShapeSegment) this.segmentOfNode.Get(node);
  }

  /// <summary>
  /// The segment of the given edge's source node.
  /// </summary>
  public virtual ShapeSegment GetEdgeSegment(Edge edge)
  {
    return this.GetNodeSegment(edge.Source);
  }

  /// <summary>
  /// The segment that the given node of the constraint graph stands for.
  /// </summary>
  public virtual ShapeSegment GetSegmentOfConstraintNode(Node node)
  {
    return (ShapeSegment) this.segmentOfConstraintNode.Get(node);
  }

  /// <summary>
  /// The minimum distance that the given constraint edge requires.
  /// </summary>
  public virtual double GetMinLength(Edge edge)
  {
    return this.minLengths.GetDouble(edge);
  }

  /// <summary>
  /// The weight of the given constraint edge; edges without a weight count as 0.
  /// </summary>
  public virtual int GetWeight(Edge edge)
  {
    if (this.weights.Get(edge) == null)
      return 0;
    return this.weights.GetInt(edge);
  }

  private void SetWeight(Edge edge, int weight)
  {
    this.weights.SetInt(edge, weight);
  }

  /// <summary>
  /// Requires <paramref name="second"/> to lie at least <paramref name="distance"/> after
  /// <paramref name="first"/>. The edge is created when missing; otherwise it keeps the larger
  /// distance.
  /// </summary>
  public virtual Edge AddConstraint(ShapeSegment first, ShapeSegment second, int distance)
  {
    Node source = first.SourceNode;
    Node target = second.SourceNode;
    Edge edge = source.GetEdgeTo(target);
    if (edge == null)
    {
      edge = this.graph.CreateEdge(source, target);
      this.minLengths.SetDouble(edge, (double) distance);
      this.SetWeight(edge, 0);
      return edge;
    }
    if (this.minLengths.GetDouble(edge) < (double) distance)
      this.minLengths.SetDouble(edge, (double) distance);
    return edge;
  }

  /// <summary>
  /// Like <see cref="AddConstraint"/>, but the distance is measured between the segments' extents:
  /// the right cost of the first and the left cost of the second are added, so a gap of 1 with
  /// costs 2 and 3 requires 6.
  /// </summary>
  public virtual Edge AddExtentConstraint(ShapeSegment first, ShapeSegment second, int distance)
  {
    return this.AddConstraint(first, second, distance + first.RightCost + second.LeftCost);
  }

  /// <summary>
  /// The separation constraint that the given segment takes part in, or null.
  /// </summary>
  public virtual SeparationConstraint GetSeparationConstraint(ShapeSegment segment)
  {
    return (SeparationConstraint) this.separationConstraints.Get(segment.SourceNode);
  }

  private void GetDirections(bool forChains, out OrthogonalDirection forward, out OrthogonalDirection backward)
  {
    // Chains of the horizontal box run along vertical edges, its distances along horizontal ones;
    // the vertical box is the other way round.
    if ((this.type == Horizontal) == forChains)
    {
      forward = OrthogonalDirection.Down;
      backward = OrthogonalDirection.Up;
    }
    else
    {
      forward = OrthogonalDirection.Right;
      backward = OrthogonalDirection.Left;
    }
  }

  private void BuildSegments()
  {
    Graph original = this.shapeGraph.GetGraph();
    OrthogonalDirection forward;
    OrthogonalDirection backward;
    this.GetDirections(true, out forward, out backward);
    short kind = this.type == Horizontal ? ShapeSegment.KindForward : ShapeSegment.KindBackward;
    this.graph = new Graph();
    AbortHandler.CopyHandler(original, this.graph);
    this.segmentOfConstraintNode = this.graph.CreateNodeMap();
    this.separationConstraints = this.graph.CreateNodeMap();
    this.segmentOfNode = original.CreateNodeMap();
    this.segments = new YList();
    int count = 0;
    INodeCursor nodeCursor = original.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      nodeCursor.Next();
      // A node with an edge in the backward direction is inside a chain; it is picked up when the
      // chain is walked from its first node.
      if (this.FindEdge(node, backward) != null)
        continue;
      Node constraintNode = this.graph.CreateNode();
      ShapeSegment segment = new ShapeSegment(constraintNode, count++, kind);
      this.segments.Add(segment);
      this.segmentOfConstraintNode.Set(constraintNode, segment);
      this.segmentOfNode.Set(node, segment);
      segment.AddNode(node);
      Edge edge = this.FindEdge(node, forward);
      while (edge != null)
      {
        node = edge.Target;
        segment.AddNode(node);
        this.segmentOfNode.Set(node, segment);
        // The extents of a segment are the largest ones over the edges of its chain.
        segment.LeftCost = System.Math.Max(this.shapeGraph.GetSourceIndex(edge), segment.LeftCost);
        segment.RightCost = System.Math.Max(this.shapeGraph.GetTargetIndex(edge), segment.RightCost);
        edge = this.FindEdge(node, forward);
      }
    }
    this.minLengths = this.graph.CreateEdgeMap();
    this.weights = this.graph.CreateEdgeMap();
  }

  private void BuildMinLengths()
  {
    OrthogonalDirection forward;
    OrthogonalDirection backward;
    this.GetDirections(false, out forward, out backward);
    // All constraint edges go; only the segment nodes survive a rebuild.
    while (this.graph.FirstEdge != null)
      this.graph.RemoveEdge(this.graph.FirstEdge);
    IEdgeCursor edgeCursor = this.shapeGraph.GetGraph().GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      edgeCursor.Next();
      if (!this.shapeGraph.HasEdgeTag(edge))
        continue;
      ShapeSegment source = null;
      ShapeSegment target = null;
      OrthogonalDirection direction = this.shapeGraph.GetEdgeDirectionSymbol(edge);
      if (direction.IsSameDirection(forward))
      {
        source = this.GetNodeSegment(edge.Source);
        target = this.GetNodeSegment(edge.Target);
      }
      if (direction.IsSameDirection(backward))
      {
        source = this.GetNodeSegment(edge.Target);
        target = this.GetNodeSegment(edge.Source);
      }
      if (source == null || target == null)
        continue;
      Edge constraint = this.AddExtentConstraint(source, target, this.shapeGraph.GetEdgeTag(edge));
      // A constraint merged from several edges keeps the highest weight among them.
      int weight = LangSupport.TruncateToInt(this.shapeGraph.GetEdgeWeight(edge));
      if (this.GetWeight(constraint) < weight)
        this.SetWeight(constraint, weight);
    }
    ICursor connections = this.shapeGraph.GetShapeCursor();
    while (connections.Ok)
    {
      PortConnection connection = (PortConnection) connections.Current;
      connections.Next();
      // Connections of kind PortTarget only separate; the others also give a minimum distance.
      if (connection.TargetIndex() == PortConnection.PortTarget)
        continue;
      ShapeSegment source;
      ShapeSegment target;
      if (this.GetConnectionSegments(connection, forward, backward, out source, out target))
        this.AddExtentConstraint(source, target, connection.SourceIndex());
    }
  }

  private void BuildSeparationConstraints()
  {
    OrthogonalDirection forward;
    OrthogonalDirection backward;
    this.GetDirections(false, out forward, out backward);
    ICursor connections = this.shapeGraph.GetShapeCursor();
    while (connections.Ok)
    {
      PortConnection connection = (PortConnection) connections.Current;
      connections.Next();
      // Connections of kind PortSource are minimum distances only.
      if (connection.TargetIndex() == PortConnection.PortSource)
        continue;
      ShapeSegment first;
      ShapeSegment second;
      if (this.GetConnectionSegments(connection, forward, backward, out first, out second))
      {
        // The constraint is stored under both segments, so a segment in several of them keeps
        // only the last one.
        SeparationConstraint constraint = new SeparationConstraint(first, second, (double) connection.SourceIndex());
        this.separationConstraints.Set(first.SourceNode, constraint);
        this.separationConstraints.Set(second.SourceNode, constraint);
      }
    }
  }

  private bool GetConnectionSegments(PortConnection connection, OrthogonalDirection forward, OrthogonalDirection backward, out ShapeSegment first, out ShapeSegment second)
  {
    first = null;
    second = null;
    // Connections whose end nodes are missing (a face without a side) give nothing.
    if (connection.SourceNode() == null || connection.TargetNode() == null)
      return false;
    if (connection.Direction().IsSameDirection(forward))
    {
      first = this.GetNodeSegment(connection.SourceNode());
      second = this.GetNodeSegment(connection.TargetNode());
    }
    if (connection.Direction().IsSameDirection(backward))
    {
      first = this.GetNodeSegment(connection.TargetNode());
      second = this.GetNodeSegment(connection.SourceNode());
    }
    return first != null && second != null;
  }

  /// <summary>
  /// The first outgoing edge of the node whose direction is the given one, or null.
  /// </summary>
  private Edge FindEdge(Node node, OrthogonalDirection direction)
  {
    IEdgeCursor outEdges = node.GetOutEdgeCursor(null);
    while (outEdges.Ok)
    {
      Edge edge = outEdges.Edge;
      if (this.shapeGraph.GetEdgeDirectionSymbol(edge).IsSameDirection(direction))
        return edge;
      outEdges.Next();
    }
    return null;
  }
}
