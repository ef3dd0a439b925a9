/*
 * Assigns a layer to each segment of a label box by a longest-path pass over the box's constraint
 * graph, one box at a time. Compact visits constraint nodes in topological order. It pushes each
 * node's position to its out-neighbours, adding the edge's minimum length, and stores the
 * truncated position as the segment's layer. A separation constraint can raise the partner node,
 * and the walk then continues from the partner's place in the order.
 */
using System;
using zaldaNia.Algorithms;

internal class CompactionRanker : ILabelAligner
{
  public virtual void AlignLabel(OrthogonalShapeGraph shapeGraph, LabelBox horizontalBox, LabelBox verticalBox)
  {
    this.Compact(horizontalBox);
    this.Compact(verticalBox);
  }

  public virtual void Compact(LabelBox box)
  {
    Graph graph = box.GetConstraintGraph();
    INodeMap positions = graph.CreateNodeMap();
    int[] topologicalOrder = new int[graph.N];
    NodeOrders.Topological(graph, topologicalOrder);
    Node[] orderedNodes = new Node[graph.NodeCount];
    INodeCursor nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      positions.SetDouble(node, 0.0);
      orderedNodes[topologicalOrder[node.Index]] = node;
      nodeCursor.Next();
    }
    int index = 0;
    while (index < orderedNodes.Length)
    {
      Node node = orderedNodes[index];
      double position = positions.GetDouble(node);
      // Positions only grow, so a node visited again after a jump overwrites its layer with the
      // larger value.
      box.GetSegmentOfConstraintNode(node).Layer = LangSupport.TruncateToInt(position);
      // A position past 100000 is treated as raises that keep feeding each other without settling.
      if (position > 100000.0)
        throw new Exception("Compaction did not terminate ...");
      ShapeSegment segment = box.GetSegmentOfConstraintNode(node);
      SeparationConstraint constraint = box.GetSeparationConstraint(segment);
      if (constraint != null && (object) constraint.GetOwner() == (object) segment)
      {
        Node partnerNode = constraint.GetPartner().SourceNode;
        // Raises the partner to this position minus the distance. At position 5 with distance 2, a
        // partner at 1 moves to 3; a partner already at 3 or more stays put.
        if (positions.GetDouble(partnerNode) < position - (double) constraint.GetDistance())
        {
          positions.SetDouble(partnerNode, position - (double) constraint.GetDistance());
          // The walk resumes at the partner's topological index so the raised value reaches the
          // partner's successors. This node's out-edges are not pushed on this visit.
          index = topologicalOrder[partnerNode.Index];
          continue;
        }
      }
      IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
      while (outEdgeCursor.Ok)
      {
        Edge edge = outEdgeCursor.Edge;
        double candidate = position + box.GetMinLength(edge);
        if (candidate > positions.GetDouble(edge.Target))
          positions.SetDouble(edge.Target, candidate);
        outEdgeCursor.Next();
      }
      ++index;
    }
    graph.DisposeNodeMap(positions);
  }

  /// <summary>
  /// Applies the same 100000 limit that Compact checks.
  /// </summary>
  public virtual void SetMinimumPosition(LabelBox box, INodeMap positions, Node node, double position)
  {
    positions.SetDouble(node, position);
    if (position > 100000.0)
      throw new Exception("Compaction did not terminate ...");
  }
}
