using zaldaNia.Algorithms;

/// <summary>
/// Assigns the segment layers of both boxes by a minimum-cost flow: the layers are the node
/// potentials of the flow that is dual to "keep every minimum distance, minimise the weighted
/// total length".
/// </summary>
internal class SimplePlacer : ILabelAligner
{
  public virtual void AlignLabel(OrthogonalShapeGraph shapeGraph, LabelBox horizontalBox, LabelBox verticalBox)
  {
    this.AssignLayers(horizontalBox);
    this.AssignLayers(verticalBox);
  }

  /// <summary>
  /// Minimising the sum of weight times (layer of target - layer of source) under the minimum
  /// lengths is dual to a maximum-cost flow whose balance at each node is its weighted in-degree
  /// minus its weighted out-degree. Each flow is written as capacity minus a reversed flow with the
  /// minimum length as cost, which turns it into a minimum-cost flow; the capacity, total weight
  /// plus 1, is above any flow the dual can need. A separation constraint adds an edge from its
  /// first to its second segment whose cost is its distance; that edge is not reversed, so its
  /// potentials bound how far the second lies after the first.
  /// </summary>
  public virtual void AssignLayers(LabelBox box)
  {
    Graph graph = box.GetConstraintGraph();
    IEdgeMap costs = graph.CreateEdgeMap();
    IEdgeMap capacities = graph.CreateEdgeMap();
    IEdgeMap flows = graph.CreateEdgeMap();
    INodeMap supplies = graph.CreateNodeMap();
    INodeMap potentials = graph.CreateNodeMap();
    int[] supply = new int[graph.N];
    int total = 0;
    IEdgeCursor edgeCursor = graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      costs.SetInt(edge, LangSupport.TruncateToInt(box.GetMinLength(edge)));
      int weight = box.GetWeight(edge);
      supply[edge.Source.Index] -= weight;
      supply[edge.Target.Index] += weight;
      total += weight;
      edgeCursor.Next();
    }
    int capacity = total + 1;
    // The reversal of each edge moves its capacity from the target's balance to the source's.
    INodeCursor nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      supply[node.Index] += capacity * node.OutDegree - capacity * node.InDegree;
      nodeCursor.Next();
    }
    // Separation edges are added only after the balances, and removed again after the flow.
    EdgeList separationEdges = new EdgeList();
    nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      ShapeSegment segment = box.GetSegmentOfConstraintNode(node);
      SeparationConstraint constraint = box.GetSeparationConstraint(segment);
      if (constraint != null && (object) constraint.OwnerSegment == (object) segment)
      {
        Edge edge = graph.CreateEdge(segment.SourceNode, constraint.PartnerSegment.SourceNode);
        costs.SetInt(edge, LangSupport.TruncateToInt(constraint.GetDistance()));
        separationEdges.Add(edge);
      }
      nodeCursor.Next();
    }
    edgeCursor = graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      capacities.SetInt(edgeCursor.Edge, capacity);
      edgeCursor.Next();
    }
    nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      supplies.SetInt(nodeCursor.Node, supply[nodeCursor.Node.Index]);
      nodeCursor.Next();
    }
    NetworkFlows.MinCostFlow(graph, capacities, costs, supplies, flows, potentials);
    nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      box.GetSegmentOfConstraintNode(nodeCursor.Node).Layer = potentials.GetInt(nodeCursor.Node);
      nodeCursor.Next();
    }
    IEdgeCursor separationCursor = separationEdges.Edges();
    while (separationCursor.Ok)
    {
      graph.RemoveEdge(separationCursor.Edge);
      separationCursor.Next();
    }
    graph.DisposeEdgeMap(costs);
    graph.DisposeEdgeMap(capacities);
    graph.DisposeEdgeMap(flows);
    graph.DisposeNodeMap(supplies);
    graph.DisposeNodeMap(potentials);
  }
}
