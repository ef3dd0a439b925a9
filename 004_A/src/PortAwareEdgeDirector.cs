using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

/// <summary>
/// The shape step that the port-aware steps of the orthogonal layout run inside their own: it
/// computes the bends of every edge with the min-cost flow of <see cref="OrthogonalEdgeDirector"/>
/// and writes the shape strings into the result map instead of assigning them to the shape graph,
/// so the caller chooses the orientation. Without a result map it assigns them itself, upwards
/// from the first edge, as the director does. Bends of an edge cost its weight from the weight map.
/// </summary>
/// <remarks>
/// Subclasses prepare the weights in <see cref="ApplyEdgePriorities"/> before calling the base
/// method. The group node map gives per node a list of <see cref="PortSegment"/>s: the angles of
/// each segment's edges after its first add up to its side plus one, and every quarter turn more
/// or less costs its spacing. The shapes already in the shape graph (one direction per split
/// segment, as the edge shape assigner leaves them) are held: a bend on such an edge costs
/// <see cref="HeldBendCost"/> more, unless the flexible edge map flags it and the orientation is
/// not kept. Edges that leave a node to the same side (a segment of side -1) take their zero angles
/// from the bends of their shapes, so those angles need no bend of the flow and those edges stay
/// held.
/// </remarks>
internal class PortAwareEdgeDirector : OrthogonalEdgeDirector
{
  private IEdgeMap resultMap;
  private IEdgeMap weightMap;
  private IEdgeMap flexibleEdgeMap;
  private INodeMap groupNodeMap;
  private bool keepOrientation;
  private IEdgeMap zeroAngleEdges;

  /// <summary>The extra cost of a bend on an edge whose shape is held.</summary>
  private const int HeldBendCost = 50000;

  /// <summary>The shape graph the step is attached to.</summary>
  protected OrthogonalShapeGraph ShapeGraph
  {
    get { return RoutingState; }
  }

  /// <summary>The layout graph of the shape graph.</summary>
  protected LayoutGraph LayoutGraph
  {
    get { return (LayoutGraph) graph; }
  }

  /// <summary>The min-cost-flow solver of the chains; without one the director's own is kept.</summary>
  public virtual void SetSettings(IEdgeLayoutAlgorithm value)
  {
    if (value != null)
    {
      RoutingStrategy(value);
    }
  }

  public virtual void SetWeightMap(IEdgeMap value)
  {
    weightMap = value;
  }

  public virtual void SetGroupNodeMap(INodeMap value)
  {
    groupNodeMap = value;
  }

  public virtual void SetFlexibleEdgeMap(IEdgeMap value)
  {
    flexibleEdgeMap = value;
  }

  public virtual void SetKeepOrientation(bool value)
  {
    keepOrientation = value;
  }

  /// <summary>The map that receives one shape string per edge.</summary>
  public virtual void SetResultMap(IEdgeMap value)
  {
    resultMap = value;
  }

  /// <summary>
  /// SetOwner must have run; without a result map the shapes go to the shape graph. GetIndex
  /// reports the number of bends afterwards.
  /// </summary>
  public override void Detach()
  {
    StartTime = LangSupport.GetFixedTimeMillis();
    AbortMonitor = AbortHandler.GetFromGraph(graph);
    CrossingCount = 0;
    ApplyEdgePriorities();
  }

  /// <summary>
  /// Computes the shapes into the result map with the current weights. Without a result map the
  /// shapes go to the shape graph, and are compacted when compaction is on; the compactor reads
  /// the fixed paths that a subclass flags for this call.
  /// </summary>
  public virtual void ApplyEdgePriorities()
  {
    if (resultMap != null)
    {
      RunRoutingPass(resultMap);
      return;
    }
    IEdgeMap shapes = graph.CreateEdgeMap();
    RunRoutingPass(shapes);
    RoutingState.AssignShapes(shapes, graph.GetEdgeCursor().Edge, OrthogonalDirection.Up);
    if (IsCompactionEnabled() && IsWithinTimeLimit(graph))
    {
      PathCompactor.Compact(RoutingState);
    }
    graph.DisposeEdgeMap(shapes);
  }

  /// <summary>
  /// The director's network, with the angles of every segment of the group node map bound to its
  /// side.
  /// </summary>
  protected override int BuildFlowNetwork(Graph flowGraph, IEdgeMap costs, ObjectArrayList chains, Node[] terminals, INodeMap nodeLabels, ObjectArrayList nodeChains)
  {
    YList segments = new YList();
    if (groupNodeMap != null)
    {
      for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
      {
        YList nodeSegments = (YList) groupNodeMap.Get(nodeCursor.Node);
        if (nodeSegments != null)
        {
          foreach (object segment in nodeSegments)
          {
            segments.Add(segment);
          }
        }
      }
    }
    // The edges of segments of side -1 are known before the director prices the bends.
    zeroAngleEdges = Maps.CreateHashedEdgeMap();
    foreach (PortSegment segment in segments)
    {
      if (segment.GetSide() < 0)
      {
        for (IEdgeCursor edgeCursor = segment.GetEdges(); edgeCursor.Ok; edgeCursor.Next())
        {
          zeroAngleEdges.SetBool(edgeCursor.Edge, true);
          zeroAngleEdges.SetBool(RoutingState.GetDualEdge(edgeCursor.Edge), true);
        }
      }
    }
    int supply = base.BuildFlowNetwork(flowGraph, costs, chains, terminals, nodeLabels, nodeChains);
    foreach (PortSegment segment in segments)
    {
      supply += BindSegment(flowGraph, costs, chains, terminals, segment);
    }
    return supply;
  }

  /// <summary>
  /// Moves the angle and hub arcs of the segment's edges after its first from their vertex to a
  /// node of the segment, which must take from the vertex the side minus the edge gap (each angle
  /// is one plus its angle flow minus its hub flow); every unit more or less costs the segment's
  /// spacing. A vertex of degree above 4 gets the angle arcs the director leaves out, so that the
  /// segment can open its angles. Returns the supply added.
  /// </summary>
  private int BindSegment(Graph flowGraph, IEdgeMap costs, ObjectArrayList chains, Node[] terminals, PortSegment segment)
  {
    Node segmentNode = flowGraph.CreateNode();
    Node vertexNode = null;
    IEdgeCursor edgeCursor = segment.GetEdges();
    for (edgeCursor.Next(); edgeCursor.Ok; edgeCursor.Next())
    {
      Edge edge = edgeCursor.Edge;
      Edge angleEdge = (Edge) SourceFlowEdges.Get(edge);
      Edge hubEdge = (Edge) TargetFlowEdges.Get(edge);
      // The face node of the edge is the source of its bend arc.
      Node faceNode = ((Edge) OriginalToCopyEdges.Get(edge)).Source;
      if (angleEdge == null && hubEdge != null)
      {
        angleEdge = AddArc(flowGraph, costs, chains, hubEdge.Target, faceNode, 3, 0);
        SourceFlowEdges.Set(edge, angleEdge);
      }
      if (angleEdge != null)
      {
        vertexNode = angleEdge.Source;
        flowGraph.ChangeEdge(angleEdge, segmentNode, faceNode);
      }
      if (hubEdge != null)
      {
        vertexNode = hubEdge.Target;
        flowGraph.ChangeEdge(hubEdge, hubEdge.Source, segmentNode);
        // A zero angle of a given shape draws its unit from its own face instead of a bend.
        if (segment.GetSide() < 0 && RoutingState.GetEdgeShape(edge) != null)
        {
          AddArc(flowGraph, costs, chains, faceNode, hubEdge.Source, 1, 0);
        }
      }
    }
    if (vertexNode == null)
    {
      flowGraph.RemoveNode(segmentNode);
      return 0;
    }
    int flow = segment.GetSide() - segment.GetEdgeGap();
    if (flow > 0)
    {
      AddArc(flowGraph, costs, chains, terminals[0], segmentNode, flow, 0);
      AddArc(flowGraph, costs, chains, vertexNode, terminals[1], flow, 0);
    }
    else if (flow < 0)
    {
      AddArc(flowGraph, costs, chains, terminals[0], vertexNode, -flow, 0);
      AddArc(flowGraph, costs, chains, segmentNode, terminals[1], -flow, 0);
    }
    int spacing = segment.GetSpacing().GetValueOrDefault();
    int deviation = 4 * (segment.GetEdgeGap() + 1);
    AddArc(flowGraph, costs, chains, vertexNode, segmentNode, deviation, spacing);
    AddArc(flowGraph, costs, chains, segmentNode, vertexNode, deviation, spacing);
    return System.Math.Abs(flow);
  }

  private static Edge AddArc(Graph flowGraph, IEdgeMap costs, ObjectArrayList chains, Node source, Node target, int capacity, int cost)
  {
    Edge arc = flowGraph.CreateEdge(source, target);
    costs.SetInt(arc, cost);
    chains.Add(new FlowEdgeChain(arc, capacity));
    return arc;
  }

  /// <summary>
  /// The weight of the edge when a weight map is set, the director's cost otherwise, and
  /// <see cref="HeldBendCost"/> more when its shape is held.
  /// </summary>
  protected override int GetEdgeCost(Edge edge)
  {
    int cost = weightMap == null ? base.GetEdgeCost(edge) : weightMap.GetInt(edge);
    return IsHeld(edge) ? cost + HeldBendCost : cost;
  }

  private bool IsHeld(Edge edge)
  {
    if (RoutingState.GetEdgeShape(edge) == null)
    {
      return false;
    }
    Edge dualEdge = RoutingState.GetDualEdge(edge);
    bool flexible = flexibleEdgeMap != null && (flexibleEdgeMap.GetBool(edge) || flexibleEdgeMap.GetBool(dualEdge));
    return keepOrientation || !flexible || zeroAngleEdges != null && zeroAngleEdges.GetBool(edge);
  }
}
