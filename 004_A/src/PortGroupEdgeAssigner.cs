/*
 * Groups free edge ends into temporary port groups, bundling greedily at whichever node still has
 * the most ungroupable ends of one kind. First each node's layer index is recorded. Then, for
 * every node, the free out-ends and in-ends are counted, split into forward and backward. The
 * counts are stored negated in four indexed queues, so the minimum key belongs to the largest
 * count. The loop pops the node with the largest count, tags its qualifying ends with an id made
 * of the kind and the node index, and updates the nodes at the other ends in the opposite queue.
 * The groups then go to the item factory, and optional test keys receive copies.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class PortGroupEdgeAssigner
{
  private static readonly EdgeDpKey<object> TestSourceGroupIdDpKey = new EdgeDpKey<object>(typeof (PortGroupEdgeAssigner), "TestSourceGroupIdDpKey");
  private static readonly EdgeDpKey<object> TestTargetGroupIdDpKey = new EdgeDpKey<object>(typeof (PortGroupEdgeAssigner), "TestTargetGroupIdDpKey");

  /// <summary>
  /// Ends that already have a user group id are left alone.
  /// </summary>
  private static bool HasGroupId(Edge edge, IDataProvider groupIdProvider)
  {
    if (groupIdProvider != null)
      return groupIdProvider.Get(edge) != null;
    return false;
  }

  /// <summary>
  /// An end is free only when its node has no port candidate set, it has no constraint tied to a
  /// side, and it has no non-empty candidate list. Missing edge data counts as free.
  /// </summary>
  private static bool IsFreeEnd(Edge edge, ILayoutDataProvider layoutData, bool source, IDataProvider candidateSetProvider)
  {
    if (source)
    {
      if (candidateSetProvider != null && candidateSetProvider.Get(edge.Source) != null)
        return false;
      IEdgeData edgeData = layoutData.GetEdgeData(edge);
      if (edgeData != null)
      {
        if (edgeData.SourcePortConstraint != null && !edgeData.SourcePortConstraint.AtAnySide)
          return false;
        if (edgeData.SourcePortCandidates != null && !CollectionExtensions.IsEmptyCollection<object>(edgeData.SourcePortCandidates))
          return false;
      }
      return true;
    }
    if (candidateSetProvider != null && candidateSetProvider.Get(edge.Target) != null)
      return false;
    IEdgeData targetEdgeData = layoutData.GetEdgeData(edge);
    if (targetEdgeData != null)
    {
      if (targetEdgeData.TargetPortConstraint != null && !targetEdgeData.TargetPortConstraint.AtAnySide)
        return false;
      if (targetEdgeData.TargetPortCandidates != null && !CollectionExtensions.IsEmptyCollection<object>(targetEdgeData.TargetPortCandidates))
        return false;
    }
    return true;
  }

  internal static void AssignEdgeGroups(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData, IItemFactory itemFactory)
  {
    RecursiveEdgeStage recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
    IDataProvider candidateSetProvider = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
    INodeMap layerIndices = Maps.CreateHashedNodeMap();
    for (int index = 0; index < layers.Size(); ++index)
    {
      INodeCursor nodes = layers.GetLayer(index).List.Nodes();
      while (nodes.Ok)
      {
        Node node = nodes.Node;
        layerIndices.SetInt(node, index);
        nodes.Next();
      }
    }
    IEdgeMap sourceGroups = Maps.CreateHashedEdgeMap();
    IEdgeMap targetGroups = Maps.CreateHashedEdgeMap();
    NodeIndexedQueue outForwardQueue = new NodeIndexedQueue(graph);
    NodeIndexedQueue inForwardQueue = new NodeIndexedQueue(graph);
    NodeIndexedQueue outBackwardQueue = new NodeIndexedQueue(graph);
    NodeIndexedQueue inBackwardQueue = new NodeIndexedQueue(graph);
    IDataProvider sourceGroupIdProvider = graph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
    IDataProvider targetGroupIdProvider = graph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
    INodeCursor nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      int forwardCount = 0;
      int backwardCount = 0;
      IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
      while (outEdgeCursor.Ok)
      {
        Edge edge = outEdgeCursor.Edge;
        // Self-loops, fixed ends, ends already grouped and recursive dummy edges are excluded. The
        // loop below repeats this same filter.
        if (!edge.SelfLoop && PortGroupEdgeAssigner.IsFreeEnd(edge, layoutData, true, candidateSetProvider) && (!PortGroupEdgeAssigner.HasGroupId(edge, sourceGroupIdProvider) && !PortGroupEdgeAssigner.IsRecursiveEdge(recursiveEdgeStage, edge)))
        {
          if (PortGroupEdgeAssigner.IsBackward(edge, layerIndices))
            ++backwardCount;
          else
            ++forwardCount;
        }
        outEdgeCursor.Next();
      }
      // The keys are stored negated. Example: counts 3 and 5 become -3 and -5, so MinKey returns
      // -5, the node with five ends.
      outForwardQueue.Assign(node, -forwardCount);
      outBackwardQueue.Assign(node, -backwardCount);
      int inForwardCount = 0;
      int inBackwardCount = 0;
      IEdgeCursor inEdgeCursor = node.GetInEdgeCursor();
      while (inEdgeCursor.Ok)
      {
        Edge edge = inEdgeCursor.Edge;
        if (!edge.SelfLoop && PortGroupEdgeAssigner.IsFreeEnd(edge, layoutData, false, candidateSetProvider) && (!PortGroupEdgeAssigner.HasGroupId(edge, targetGroupIdProvider) && !PortGroupEdgeAssigner.IsRecursiveEdge(recursiveEdgeStage, edge)))
        {
          if (PortGroupEdgeAssigner.IsBackward(edge, layerIndices))
            ++inBackwardCount;
          else
            ++inForwardCount;
        }
        inEdgeCursor.Next();
      }
      inForwardQueue.Assign(node, -inForwardCount);
      inBackwardQueue.Assign(node, -inBackwardCount);
      nodeCursor.Next();
    }
    // The loop runs until both out-queues or both in-queues report ready, or until no count is
    // above 1.
    while ((!outForwardQueue.IsReady() || !outBackwardQueue.IsReady()) && !(inForwardQueue.IsReady() && inBackwardQueue.IsReady()))
    {
      int maxOut = 0;
      bool inBackwardFirst = false;
      int maxIn = 0;
      bool outBackwardFirst = false;
      if (!outForwardQueue.IsReady())
        maxOut = -outForwardQueue.MinKey();
      // The >= makes backward win a tie with forward.
      if (!outBackwardQueue.IsReady() && -outBackwardQueue.MinKey() >= maxOut)
      {
        maxOut = -outBackwardQueue.MinKey();
        outBackwardFirst = true;
      }
      if (!inForwardQueue.IsReady())
        maxIn = -inForwardQueue.MinKey();
      if (!inBackwardQueue.IsReady() && -inBackwardQueue.MinKey() >= maxIn)
      {
        maxIn = -inBackwardQueue.MinKey();
        inBackwardFirst = true;
      }
      // A group needs at least two ends, so a largest count of 1 or 0 ends the grouping.
      if (maxIn > 1 || maxOut > 1)
      {
        // The in side is chosen only when its count is strictly larger; a tie goes to the out
        // side.
        if (maxIn > maxOut)
        {
          if (inBackwardFirst)
          {
            Node node = inBackwardQueue.Pop();
            IEdgeCursor inEdgeCursor = node.GetInEdgeCursor();
            while (inEdgeCursor.Ok)
            {
              Edge edge = inEdgeCursor.Edge;
              // An edge whose source end is already grouped is skipped here, and the out branches
              // skip edges with a target group. So no edge is grouped at both ends.
              if (sourceGroups.Get(edge) == null && !edge.SelfLoop && (PortGroupEdgeAssigner.IsFreeEnd(edge, layoutData, false, candidateSetProvider) && !PortGroupEdgeAssigner.HasGroupId(edge, targetGroupIdProvider)) && (PortGroupEdgeAssigner.IsBackward(edge, layerIndices) && !PortGroupEdgeAssigner.IsRecursiveEdge(recursiveEdgeStage, edge)))
              {
                // Adding the node index makes each id unique per node and kind; edges with equal
                // ids share a port group.
                object groupId = "inbackward" + (object) node.Index;
                targetGroups.Set(edge, groupId);
                // This edge's source end can no longer be grouped, so the source's entry in the
                // out-backward queue is changed via ChangeKey with IndexOf plus one.
                if (outBackwardQueue.Contains(edge.Source))
                  outBackwardQueue.ChangeKey(edge.Source, outBackwardQueue.IndexOf(edge.Source) + 1);
              }
              inEdgeCursor.Next();
            }
            // After each popped node the loop condition is tested again and the maxima are
            // recomputed.
            continue;
          }
          Node inForwardNode = inForwardQueue.Pop();
          IEdgeCursor inForwardCursor = inForwardNode.GetInEdgeCursor();
          while (inForwardCursor.Ok)
          {
            Edge edge = inForwardCursor.Edge;
            if (sourceGroups.Get(edge) == null && !edge.SelfLoop && (PortGroupEdgeAssigner.IsFreeEnd(edge, layoutData, false, candidateSetProvider) && !PortGroupEdgeAssigner.HasGroupId(edge, targetGroupIdProvider)) && (!PortGroupEdgeAssigner.IsBackward(edge, layerIndices) && !PortGroupEdgeAssigner.IsRecursiveEdge(recursiveEdgeStage, edge)))
            {
              object groupId = "inforward" + (object) inForwardNode.Index;
              targetGroups.Set(edge, groupId);
              if (outForwardQueue.Contains(edge.Source))
                outForwardQueue.ChangeKey(edge.Source, outForwardQueue.IndexOf(edge.Source) + 1);
            }
            inForwardCursor.Next();
          }
          continue;
        }
        if (outBackwardFirst)
        {
          Node node = outBackwardQueue.Pop();
          IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
          while (outEdgeCursor.Ok)
          {
            Edge edge = outEdgeCursor.Edge;
            if (targetGroups.Get(edge) == null && !edge.SelfLoop && (PortGroupEdgeAssigner.IsFreeEnd(edge, layoutData, true, candidateSetProvider) && !PortGroupEdgeAssigner.HasGroupId(edge, sourceGroupIdProvider)) && (PortGroupEdgeAssigner.IsBackward(edge, layerIndices) && !PortGroupEdgeAssigner.IsRecursiveEdge(recursiveEdgeStage, edge)))
            {
              object groupId = "outbackward" + (object) node.Index;
              sourceGroups.Set(edge, groupId);
              if (inBackwardQueue.Contains(edge.Target))
                inBackwardQueue.ChangeKey(edge.Target, inBackwardQueue.IndexOf(edge.Target) + 1);
            }
            outEdgeCursor.Next();
          }
          continue;
        }
        Node outForwardNode = outForwardQueue.Pop();
        IEdgeCursor outForwardCursor = outForwardNode.GetOutEdgeCursor();
        while (outForwardCursor.Ok)
        {
          Edge edge = outForwardCursor.Edge;
          if (targetGroups.Get(edge) == null && !edge.SelfLoop && (PortGroupEdgeAssigner.IsFreeEnd(edge, layoutData, true, candidateSetProvider) && !PortGroupEdgeAssigner.HasGroupId(edge, sourceGroupIdProvider)) && (!PortGroupEdgeAssigner.IsBackward(edge, layerIndices) && !PortGroupEdgeAssigner.IsRecursiveEdge(recursiveEdgeStage, edge)))
          {
            object groupId = "outforward" + (object) outForwardNode.Index;
            sourceGroups.Set(edge, groupId);
            if (inForwardQueue.Contains(edge.Target))
              inForwardQueue.ChangeKey(edge.Target, inForwardQueue.IndexOf(edge.Target) + 1);
          }
          outForwardCursor.Next();
        }
      }
      else
        break;
    }
    // Every non-recursive edge is passed on, with null for an end that was not grouped.
    IEdgeCursor edgeCursor = graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      if (!PortGroupEdgeAssigner.IsRecursiveEdge(recursiveEdgeStage, edge))
      {
        object sourceGroupId = sourceGroups.Get(edge);
        object targetGroupId = targetGroups.Get(edge);
        itemFactory.SetTemporaryEdgeGroups(edge, sourceGroupId, targetGroupId);
      }
      edgeCursor.Next();
    }
    // If an acceptor is registered under a test key, the raw group maps are copied to it,
    // recursive edges included.
    if (graph.GetDataProvider(TestSourceGroupIdDpKey) is IDataAcceptor)
    {
      IDataAcceptor dataAcceptor = (IDataAcceptor) graph.GetDataProvider(TestSourceGroupIdDpKey);
      IEdgeCursor sourceCursor = graph.GetEdgeCursor();
      while (sourceCursor.Ok)
      {
        Edge edge = sourceCursor.Edge;
        dataAcceptor.Set(edge, sourceGroups.Get(edge));
        sourceCursor.Next();
      }
    }
    if (!(graph.GetDataProvider(TestTargetGroupIdDpKey) is IDataAcceptor))
      return;
    IDataAcceptor targetAcceptor = (IDataAcceptor) graph.GetDataProvider(TestTargetGroupIdDpKey);
    IEdgeCursor targetCursor = graph.GetEdgeCursor();
    while (targetCursor.Ok)
    {
      Edge edge = targetCursor.Edge;
      targetAcceptor.Set(edge, targetGroups.Get(edge));
      targetCursor.Next();
    }
  }

  private static bool IsRecursiveEdge(RecursiveEdgeStage recursiveEdgeStage, Edge edge)
  {
    if (recursiveEdgeStage != null)
      return recursiveEdgeStage.IsRecursiveDummyEdge(edge);
    return false;
  }

  private static bool IsBackward(Edge edge, INodeMap layerIndices)
  {
    // An edge is backward when its source layer index is greater than its target's; an equal index
    // counts as forward.
    return layerIndices.GetInt(edge.Source) > layerIndices.GetInt(edge.Target);
  }
}
