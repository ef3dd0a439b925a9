/*
 * Ranks a label box's segments with network simplex on the box's constraint graph, using each
 * edge's minimum length and weight, and writes the solved ranks back as layers. Edges that join a
 * separation constraint's owner and partner get a heavy weight. Unless RunCompaction is set,
 * CompactionRanker supplies the starting layers first. With it set, the layers already on the
 * segments are the start.
 */
using zaldaNia.Algorithms;

internal class SimplexRanker : ILabelAligner
{
  private bool runCompaction;

  public virtual void AlignLabel(OrthogonalShapeGraph shapeGraph, LabelBox horizontalBox, LabelBox verticalBox)
  {
    this.AssignRanks(horizontalBox);
    this.AssignRanks(verticalBox);
  }

  public virtual bool RunCompaction
  {
    set
    {
      this.runCompaction = value;
    }
  }

  public virtual void AssignRanks(LabelBox box)
  {
    Graph graph = box.GetConstraintGraph();
    IEdgeMap weights = graph.CreateEdgeMap();
    IEdgeMap minLengths = graph.CreateEdgeMap();
    INodeMap ranks = graph.CreateNodeMap();
    INodeMap edgeLists = graph.CreateNodeMap();
    INodeCursor nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      edgeLists.Set(nodeCursor.Node, new EdgeList());
      nodeCursor.Next();
    }
    IEdgeCursor edgeCursor = graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      // Minimum lengths are truncated to int, so any fractional part is dropped.
      minLengths.SetInt(edgeCursor.Edge, LangSupport.TruncateToInt((double) box.GetMinLength(edgeCursor.Edge)));
      weights.SetInt(edgeCursor.Edge, box.GetWeight(edgeCursor.Edge));
      edgeCursor.Next();
    }
    if (!this.runCompaction)
      new CompactionRanker().Compact(box);
    INodeCursor rankCursor = graph.GetNodeCursor();
    while (rankCursor.Ok)
    {
      ranks.SetInt(rankCursor.Node, box.GetSegmentOfConstraintNode(rankCursor.Node).Layer);
      rankCursor.Next();
    }
    INodeCursor constraintCursor = graph.GetNodeCursor();
    while (constraintCursor.Ok)
    {
      Node node = constraintCursor.Node;
      ShapeSegment segment = box.GetSegmentOfConstraintNode(node);
      SeparationConstraint constraint = box.GetSeparationConstraint(segment);
      if (constraint != null && (object) constraint.OwnerSegment == (object) segment)
      {
        Edge edgeTo = node.GetEdgeTo(constraint.PartnerSegment.SourceNode);
        // Weight 20000 replaces the box's weight on the edge from the owner's node to its
        // partner's node, so the solver strongly favours a short gap there.
        weights.SetInt(edgeTo, 20000);
      }
      constraintCursor.Next();
    }
    RankAssignments.Simplex(graph, ranks, weights, minLengths, long.MaxValue);
    INodeCursor resultCursor = graph.GetNodeCursor();
    while (resultCursor.Ok)
    {
      box.GetSegmentOfConstraintNode(resultCursor.Node).Layer = ranks.GetInt(resultCursor.Node);
      resultCursor.Next();
    }
    // All four maps are released before returning.
    graph.DisposeNodeMap(ranks);
    graph.DisposeNodeMap(edgeLists);
    graph.DisposeEdgeMap(weights);
    graph.DisposeEdgeMap(minLengths);
  }
}
