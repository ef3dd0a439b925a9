using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;

namespace zaldaNia.jalsaTro.Algorithms.Util
{
  /// <summary>
  /// Represents a planar embedding in which edge crossings are modelled by
  /// dummy nodes.
  /// </summary>
  /// <remarks>
  /// Edges of the original graph may be split into segments. This class keeps
  /// track of the segments that belong to an original edge and allows the
  /// original edges to be restored later on.
  /// </remarks>
  internal class PlaneSubgraph : PlanarEmbedding
  {
    private IEdgeMap edgeSegments;

    private IEdgeMap originalEdges;

    private INodeMap nodeInfos;

    private ArrayList listeners;

    private EdgeList splitEdges;

    /// <summary>
    /// Every edge present here is flagged original, so later HideOrRemove hides these edges instead
    /// of deleting them, and Reinsert can bring them back.
    /// </summary>
    public PlaneSubgraph(Graph g)
      : base(g)
    {
      nodeInfos = g.CreateNodeMap();
      edgeSegments = g.CreateEdgeMap();
      originalEdges = g.CreateEdgeMap();
      listeners = new ArrayList();
      splitEdges = new EdgeList();

      // All edges present at construction time are original edges.
      for (IEdgeCursor ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
      {
        GetEdgeInfo(ec.Edge).SetOriginal(true);
      }
    }

    public override void Dispose()
    {
      // The base embedding is disposed before the maps of this class are handed back to the graph.
      base.Dispose();

      Graph.DisposeEdgeMap(edgeSegments);
      Graph.DisposeEdgeMap(originalEdges);
      Graph.DisposeNodeMap(nodeInfos);
      splitEdges.Clear();
    }

    /// <summary>
    /// Sets the kind of the given node.
    /// </summary>
    public virtual void SetNodeType(Node node, int type)
    {
      // The info is created on first access, so a node that was never typed reports kind 0, which
      // IsOriginal treats as an original node.
      GetNodeInfo(node).SetKind(type);
    }

    /// <summary>
    /// Gets the kind of the given node.
    /// </summary>
    public virtual int GetNodeType(Node node)
    {
      return GetNodeInfo(node).GetKind();
    }

    /// <summary>
    /// Determines whether the node is a crossing node.
    /// </summary>
    public virtual bool IsCrossing(Node node)
    {
      // Node kinds used here are 0 for original, 1 for crossing and 2 for dummy; other values pass
      // none of the three tests.
      return GetNodeType(node) == 1;
    }

    /// <summary>
    /// Marks the node as being a crossing node.
    /// </summary>
    public virtual void MarkAsCrossing(Node node)
    {
      SetNodeType(node, 1);
    }

    /// <summary>
    /// Marks the node as being a dummy node created by splitting an edge.
    /// </summary>
    public virtual void MarkAsDummy(Node node)
    {
      SetNodeType(node, 2);
    }

    /// <summary>
    /// Determines whether the node is a dummy node created by splitting an edge.
    /// </summary>
    public virtual bool IsDummy(Node node)
    {
      return GetNodeType(node) == 2;
    }

    /// <summary>
    /// Determines whether the node is an original node.
    /// </summary>
    public virtual bool IsOriginal(Node node)
    {
      return GetNodeType(node) == 0;
    }

    /// <summary>
    /// Marks the node as being an original node.
    /// </summary>
    public virtual void MarkAsOriginal(Node node)
    {
      SetNodeType(node, 0);
    }

    /// <summary>
    /// Returns the number of crossing nodes in the graph.
    /// </summary>
    public virtual int GetCrossingCount()
    {
      // This walks every node of the graph, so it costs linear time in the node count.
      int count = 0;

      for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
      {
        if (IsCrossing(nc.Node))
        {
          count++;
        }
      }

      return count;
    }

    /// <summary>
    /// Inserts the edge into the given face and thereby splits it into two faces.
    /// </summary>
    /// <returns>The two faces that replace the given face.</returns>
    public virtual Face[] SplitFace(Face face, Edge edge)
    {
      Face[] result = SplitFace(face, edge, null, null);
      return result;
    }

    /// <summary>
    /// Inserts the edge into the given face and thereby splits it into two faces.
    /// </summary>
    /// <param name="face">The face to split.</param>
    /// <param name="edge">The edge to insert.</param>
    /// <param name="sourceEdge">
    /// The face edge ending at the source of the new edge, or <code>null</code>
    /// to determine it.
    /// </param>
    /// <param name="targetEdge">
    /// The face edge ending at the target of the new edge, or <code>null</code>
    /// to determine it.
    /// </param>
    /// <returns>The two faces that replace the given face.</returns>
    public virtual Face[] SplitFace(Face face, Edge edge, Edge sourceEdge, Edge targetEdge)
    {
      // A supplied face edge must already lie on the face being split, otherwise the split would
      // mix edges of two faces.
      if (sourceEdge != null && GetFace(sourceEdge) != face)
      {
        throw new Exception("Fatal Error in edge to face assignment!");
      }
      if (targetEdge != null && GetFace(targetEdge) != face)
      {
        throw new Exception("Fatal Error in edge to face assignment!");
      }

      // Dummy nodes that get an additional edge become crossings.
      if (IsDummy(edge.Source))
      {
        MarkAsCrossing(edge.Source);
      }
      if (IsDummy(edge.Target))
      {
        MarkAsCrossing(edge.Target);
      }

      // The old face is taken out of the face list first, and the two new faces are added in its
      // place further down.
      faces.Remove(face);
      IEdgeCursor ec = face.Edges();

      // With no source edge given, the cursor stops at the first face edge that ends at the new
      // edge's source. The target search then continues from that position rather than from the
      // start.
      if (sourceEdge == null)
      {
        while (ec.Ok && ec.Edge.Target != edge.Source)
        {
          ec.CyclicNext();
        }
        sourceEdge = ec.Edge;
      }

      if (targetEdge == null)
      {
        while (ec.Ok && ec.Edge.Target != edge.Target)
        {
          ec.CyclicNext();
        }
        targetEdge = ec.Edge;
      }

      // The reverse edge is created here. Whichever of the pair closes the first face depends on
      // whether the source edge already ends at the new edge's target.
      Edge reverse = CreateReverse(edge);
      Face[] result = new Face[2];
      Face firstFace = new Face();
      Face secondFace = new Face();
      Edge first;
      Edge second;

      if (sourceEdge.Target != edge.Target)
      {
        first = reverse;
        second = edge;
      }
      else
      {
        first = edge;
        second = reverse;
      }

      GetEdgeInfo(first).SetFace(firstFace);
      GetEdgeInfo(second).SetFace(secondFace);

      // Both new faces are collected in cyclic order starting just after the source edge. The
      // first face runs up to and including the target edge, the second runs on up to and
      // including the source edge.
      ec.ToFirst();
      while (ec.Ok && ec.Edge != sourceEdge)
      {
        ec.CyclicNext();
      }
      ec.CyclicNext();

      // Collect the edges between the source edge and the target edge.
      while (ec.Ok && ec.Edge != targetEdge)
      {
        GetEdgeInfo(ec.Edge).SetFace(firstFace);
        firstFace.Add(ec.Edge);
        ec.CyclicNext();
      }

      GetEdgeInfo(targetEdge).SetFace(firstFace);
      firstFace.Add(targetEdge);
      firstFace.Add(first);
      faces.Add(firstFace);
      result[0] = firstFace;
      ec.CyclicNext();

      // Collect the edges between the target edge and the source edge.
      while (ec.Ok && ec.Edge != sourceEdge)
      {
        GetEdgeInfo(ec.Edge).SetFace(secondFace);
        secondFace.Add(ec.Edge);
        ec.CyclicNext();
      }

      GetEdgeInfo(sourceEdge).SetFace(secondFace);
      secondFace.Add(sourceEdge);
      secondFace.Add(second);
      faces.Add(secondFace);
      result[1] = secondFace;

      // If the outer face was split, the outer face becomes whichever part has more edges. On a
      // tie the second face is chosen.
      if (GetOuterFace() == face)
      {
        SetOuterFace(LargerFace(firstFace, secondFace));
      }

      // Each new edge is moved in the adjacency order so it comes right after the reverse of the
      // face edge it follows, which keeps the rotation system consistent with the faces.
      Graph.ChangeEdge(first, GetReverse(targetEdge), null,
                       GraphElementInsertion.After, GraphElementInsertion.Before);
      Graph.ChangeEdge(second, GetReverse(sourceEdge), null,
                       GraphElementInsertion.After, GraphElementInsertion.Before);

      Face[] oldFaces = new Face[1];
      oldFaces[0] = face;
      Face[] newFaces = new Face[2];
      newFaces[0] = firstFace;
      newFaces[1] = secondFace;

      // An original edge inserted again as a whole is no longer split, so it is taken out of the
      // split list and GetSegments returns the edge itself for it.
      if (GetEdgeInfo(edge).IsOriginal())
      {
        ListCell cell = splitEdges.FindCell(edge);
        if (cell != null)
        {
          splitEdges.RemoveCell(cell);
        }
      }

      FireEdgeInserted(edge, oldFaces, newFaces);
      return result;
    }

    /// <summary>
    /// Faces are compared by their number of edges, not by geometric area.
    /// </summary>
    private static Face LargerFace(Face first, Face second)
    {
      Face result;
      if (first.Edges().Size <= second.Edges().Size)
      {
        result = second;
      }
      else
      {
        result = first;
      }
      return result;
    }

    /// <summary>
    /// Inserts the edge into the embedding.
    /// </summary>
    public virtual Face InsertEdge(Edge edge)
    {
      Face face = InsertEdge(edge, null, null);
      return face;
    }

    /// <summary>
    /// Removes the edge and its reverse edge from the embedding and merges the
    /// adjacent faces.
    /// </summary>
    public virtual void RemoveEdge(Edge edge)
    {
      Edge reverse = GetReverse(edge);
      Face[] oldFaces;
      Face[] newFaces;

      // When both directions of the edge lie on one face, the edge is a bridge and its removal
      // separates the boundary walk into two pieces.
      if (GetFace(edge) == GetFace(reverse))
      {
        // Both directions lie in the same face, which falls apart in two.
        Face face = GetFace(edge);
        Face firstFace = new Face();
        Face secondFace = new Face();
        oldFaces = new Face[1];
        newFaces = new Face[2];
        newFaces[0] = firstFace;
        newFaces[1] = secondFace;
        oldFaces[0] = face;
        faces.Remove(face);

        IEdgeCursor ec = face.Edges();
        // The boundary is read from just after the edge up to its reverse, then from just after
        // the reverse back to the edge. Each part may come out empty, for example when an endpoint
        // has degree one.
        while (ec.Edge != edge)
        {
          ec.CyclicNext();
        }
        ec.CyclicNext();

        while (ec.Edge != reverse)
        {
          firstFace.Add(ec.Edge);
          GetEdgeInfo(ec.Edge).SetFace(firstFace);
          ec.CyclicNext();
        }
        ec.CyclicNext();

        while (ec.Edge != edge)
        {
          secondFace.Add(ec.Edge);
          GetEdgeInfo(ec.Edge).SetFace(secondFace);
          ec.CyclicNext();
        }

        // Only non-empty parts are kept as faces. When the old face was the outer face and both
        // parts are non-empty, the second part ends up as the outer face.
        if (firstFace.Edges().Size > 0)
        {
          if (face == GetOuterFace())
          {
            SetOuterFace(firstFace);
          }
          faces.Add(firstFace);
        }

        if (secondFace.Edges().Size > 0)
        {
          if (face == GetOuterFace())
          {
            SetOuterFace(secondFace);
          }
          faces.Add(secondFace);
        }

        // When both parts are empty the edge was the only edge on its face; if that was the outer
        // face, the first remaining face becomes the outer face.
        if (firstFace.Edges().Size == 0 && secondFace.Edges().Size == 0 && face == GetOuterFace())
        {
          SetOuterFace(GetFaces().First());
        }

        HideOrRemove(edge);
        HideOrRemove(reverse);
      }
      else
      {
        // The two adjacent faces are merged into one.
        Face face = GetFace(edge);
        Face reverseFace = GetFace(reverse);
        Face mergedFace = new Face();
        oldFaces = new Face[2];
        newFaces = new Face[1];
        oldFaces[0] = face;
        oldFaces[1] = reverseFace;
        newFaces[0] = mergedFace;

        IEdgeCursor ec = face.Edges();
        IEdgeCursor rc = reverseFace.Edges();
        faces.Remove(face);
        faces.Remove(reverseFace);

        // The merged face keeps the order of the first face. At the removed edge, the boundary of
        // the reverse face is spliced in, starting after the reverse and running cyclically up to
        // it.
        for (; ec.Ok; ec.Next())
        {
          Edge current = ec.Edge;
          if (current == edge)
          {
            while (rc.Edge != reverse)
            {
              rc.CyclicNext();
            }
            rc.CyclicNext();

            while (rc.Edge != reverse)
            {
              mergedFace.Add(rc.Edge);
              GetEdgeInfo(rc.Edge).SetFace(mergedFace);
              rc.CyclicNext();
            }
          }
          else
          {
            mergedFace.Add(current);
            GetEdgeInfo(current).SetFace(mergedFace);
          }
        }

        HideOrRemove(edge);
        HideOrRemove(reverse);
        faces.Add(mergedFace);

        // If either merged face was the outer face, the merged face takes over that role.
        if (face == GetOuterFace() || reverseFace == GetOuterFace())
        {
          SetOuterFace(mergedFace);
        }
      }

      FireEdgeRemoved(edge, oldFaces, newFaces);
    }

    /// <summary>
    /// Adds the edge and a newly created reverse edge to the given face.
    /// </summary>
    public virtual void InsertEdgeIntoFace(Edge edge, Node node, Face face)
    {
      // Which of the pair comes first on the face depends on whether the edge points into the
      // given node.
      Edge reverse = CreateReverse(edge);
      if (edge.Target == node)
      {
        face.Replace(edge, reverse);
      }
      else
      {
        face.Replace(reverse, edge);
      }
      GetEdgeInfo(edge).SetFace(face);
      GetEdgeInfo(reverse).SetFace(face);
    }

    /// <summary>
    /// Splits the edge and its reverse edge by a new dummy node.
    /// </summary>
    /// <returns>The new dummy node.</returns>
    public virtual Node SplitEdge(Edge edge)
    {
      // The original edge and its reverse are replaced by two segments each, all meeting in one
      // new dummy node.
      Edge reverse = GetReverse(edge);
      Node source = edge.Source;
      Node target = edge.Target;
      Node splitNode = Graph.CreateNode();
      MarkAsDummy(splitNode);

      Edge first = Graph.CreateEdge(source, edge, splitNode, null,
                                    GraphElementInsertion.Before, GraphElementInsertion.After);
      // The segments that follow the edge's direction are flagged not reversed, and those that
      // follow the reverse's direction are flagged reversed.
      GetEdgeInfo(first).SetReversed(false);
      Edge second = Graph.CreateEdge(splitNode, null, target, edge,
                                     GraphElementInsertion.After, GraphElementInsertion.Before);
      GetEdgeInfo(second).SetReversed(false);
      Edge reverseFirst = Graph.CreateEdge(target, reverse, splitNode, null,
                                           GraphElementInsertion.Before, GraphElementInsertion.After);
      GetEdgeInfo(reverseFirst).SetReversed(true);
      Edge reverseSecond = Graph.CreateEdge(splitNode, null, source, reverse,
                                            GraphElementInsertion.After, GraphElementInsertion.Before);
      GetEdgeInfo(reverseSecond).SetReversed(true);

      EdgeList segments = new EdgeList();
      segments.Add(first);
      segments.Add(second);
      UpdateSegments(edge, segments, SegmentUpdate.Split);

      Face face = GetFace(edge);
      Face reverseFace = GetFace(reverse);
      GetEdgeInfo(first).SetFace(face);
      GetEdgeInfo(second).SetFace(face);
      GetEdgeInfo(reverseFirst).SetFace(reverseFace);
      GetEdgeInfo(reverseSecond).SetFace(reverseFace);
      face.Split(edge, first, second);
      reverseFace.Split(reverse, reverseFirst, reverseSecond);
      // Reverse pairs are crossed over: the first segment (source to dummy) pairs with dummy to
      // source, and the second segment (dummy to target) pairs with target to dummy.
      SetReverse(first, reverseSecond);
      SetReverse(second, reverseFirst);

      // Listeners are told before the old edge and its reverse are hidden or removed, so both are
      // still in the graph during the callback.
      FireEdgeSplit(edge, segments.ToEdgeArray());
      HideOrRemove(edge);
      HideOrRemove(reverse);
      return splitNode;
    }

    /// <summary>
    /// Splits the edge and its reverse edge by the given number of new dummy
    /// nodes.
    /// </summary>
    /// <returns>The segments that replace the edge.</returns>
    public virtual EdgeList SplitEdge(Edge edge, int count)
    {
      Edge reverse = GetReverse(edge);
      Node source = edge.Source;
      Node target = edge.Target;
      Face face = GetFace(edge);
      Face reverseFace = GetFace(reverse);
      // The count must be at least one, since the first and last dummies are always used. Example
      // for count 2: the path is source, d0, d1, target. The segments are source-d0, d0-d1 and
      // d1-target. The reverse segments, built with AddFirst, are target-d1, d1-d0 and d0-source.
      Node[] dummies = new Node[count];
      Node[] path = new Node[count + 2];
      bool reversed = IsReversed(edge);
      path[0] = source;
      path[count + 1] = target;

      for (int i = 0; i < count; i++)
      {
        dummies[i] = Graph.CreateNode();
        path[i + 1] = dummies[i];
        MarkAsDummy(dummies[i]);
      }

      EdgeList segments = new EdgeList();
      EdgeList reverseSegments = new EdgeList();

      Edge first = Graph.CreateEdge(source, edge, dummies[0], null,
                                    GraphElementInsertion.Before, GraphElementInsertion.After);
      segments.AddLast(first);
      Edge reverseFirst = Graph.CreateEdge(dummies[0], null, source, reverse,
                                           GraphElementInsertion.After, GraphElementInsertion.Before);
      reverseSegments.AddFirst(reverseFirst);
      SetReverse(first, reverseFirst);

      for (int i = 1; i < count; i++)
      {
        Edge segment = Graph.CreateEdge(path[i], path[i + 1]);
        Edge reverseSegment = Graph.CreateEdge(path[i + 1], path[i]);
        segments.AddLast(segment);
        reverseSegments.AddFirst(reverseSegment);
        SetReverse(segment, reverseSegment);
      }

      Edge last = Graph.CreateEdge(dummies[count - 1], null, target, edge,
                                   GraphElementInsertion.After, GraphElementInsertion.Before);
      segments.AddLast(last);
      Edge reverseLast = Graph.CreateEdge(target, reverse, dummies[count - 1], null,
                                          GraphElementInsertion.Before, GraphElementInsertion.After);
      reverseSegments.AddFirst(reverseLast);
      SetReverse(last, reverseLast);

      // Bookkeeping is recorded against the edge that is not reversed, so the segment list always
      // runs in the direction of the original edge.
      if (!reversed)
      {
        UpdateSegments(edge, segments, SegmentUpdate.Split);
      }
      else
      {
        UpdateSegments(reverse, reverseSegments, SegmentUpdate.Split);
      }

      FireEdgeSplit(edge, segments.ToEdgeArray());
      HideOrRemove(edge);
      HideOrRemove(reverse);

      // Face and reversed flags are set only after the old edges are gone. Segments on the edge's
      // face take the edge's reversed flag, and those on the reverse face take the opposite flag.
      for (IEdgeCursor ec = segments.Edges(); ec.Ok; ec.Next())
      {
        Edge segment = ec.Edge;
        GetEdgeInfo(segment).SetFace(face);
        GetEdgeInfo(segment).SetReversed(reversed);
      }

      for (IEdgeCursor ec = reverseSegments.Edges(); ec.Ok; ec.Next())
      {
        Edge segment = ec.Edge;
        GetEdgeInfo(segment).SetFace(reverseFace);
        GetEdgeInfo(segment).SetReversed(!reversed);
      }

      face.Replace(edge, segments);
      reverseFace.Replace(reverse, reverseSegments);
      return segments;
    }

    /// <summary>
    /// Removes a dummy node of degree four and joins the edges running through
    /// it.
    /// </summary>
    /// <returns>The edge that replaces the two joined segments.</returns>
    public virtual Edge RemoveCrossing(Node node)
    {
      Edge firstIn, secondIn, firstOut, secondOut;
      Edge inEdge, otherIn, outEdge, otherOut;
      Edge joined, reverse;
      EdgeList segments = new EdgeList();

      // Only a node with exactly two incoming and two outgoing edges can be resolved; these are
      // the two directions of the two paths through it.
      if (node.InDegree != 2 || node.OutDegree != 2)
      {
        throw new Exception("Node is not a crossing");
      }

      IEdgeCursor ec = node.InEdges();
      firstIn = ec.Edge;
      ec.Next();
      secondIn = ec.Edge;
      ec = node.OutEdges();
      firstOut = ec.Edge;
      ec.Next();
      secondOut = ec.Edge;

      // The incoming segment that is not reversed is the one that continues forward. The outgoing
      // segment that is not its reverse carries the same path onward.
      if (!IsReversed(firstIn))
      {
        inEdge = firstIn;
        otherIn = secondIn;
      }
      else
      {
        inEdge = secondIn;
        otherIn = firstIn;
      }

      if (firstOut == GetReverse(inEdge))
      {
        outEdge = secondOut;
        otherOut = firstOut;
      }
      else
      {
        outEdge = firstOut;
        otherOut = secondOut;
      }

      // If the joined endpoints match the original edge, the hidden original is unhidden and
      // reused instead of creating a new edge.
      Edge original = (Edge)originalEdges.Get(inEdge);
      if (inEdge.Source == original.Source && outEdge.Target == original.Target)
      {
        Reinsert(original);
        joined = original;
      }
      else
      {
        joined = Graph.CreateEdge(inEdge.Source, outEdge.Target);
      }

      reverse = CreateReverse(joined);
      // The second path must run exactly opposite to the joined edge, otherwise its segments
      // cannot serve as the reverse.
      if (otherIn.Source != reverse.Source || otherOut.Target != reverse.Target)
      {
        throw new Exception("Reverse Edge Restauration failed!");
      }

      Face face = GetFace(inEdge);
      face.Merge(inEdge, outEdge, joined);
      GetEdgeInfo(joined).SetFace(face);
      Face reverseFace = GetFace(otherIn);
      reverseFace.Merge(otherIn, otherOut, reverse);
      GetEdgeInfo(reverse).SetFace(reverseFace);

      // The node and its segments leave the graph before the bookkeeping update, but the segment
      // objects are still used as keys in UpdateSegments.
      RemoveNodeWithEdges(node);
      segments.AddFirst(outEdge);
      segments.AddFirst(inEdge);
      UpdateSegments(joined, segments, SegmentUpdate.Join);
      FireEdgesJoined(segments.ToEdgeArray(), joined);
      return joined;
    }

    public virtual void AddListener(IPlaneSubgraphListener listener)
    {
      listeners.Add(listener);
    }

    public virtual void RemoveListener(IPlaneSubgraphListener listener)
    {
      // Only the first registration of a listener is removed; a listener added twice stays
      // registered once.
      int index = listeners.IndexOf(listener);
      if (index >= 0)
      {
        listeners.RemoveAt(index);
      }
    }

    protected internal virtual void FireEdgeSplit(Edge edge, Edge[] segments)
    {
      // Listeners are called in the order they were added.
      for (int i = 0; i < listeners.Count; i++)
      {
        IPlaneSubgraphListener listener = (IPlaneSubgraphListener)listeners[i];
        listener.OnEdgeSplit(edge, segments);
      }
    }

    protected virtual void FireEdgesJoined(Edge[] segments, Edge edge)
    {
      for (int i = 0; i < listeners.Count; i++)
      {
        IPlaneSubgraphListener listener = (IPlaneSubgraphListener)listeners[i];
        listener.OnEdgesJoined(segments, edge);
      }
    }

    protected virtual void FireEdgeInserted(Edge edge, Face[] oldFaces, Face[] newFaces)
    {
      for (int i = 0; i < listeners.Count; i++)
      {
        IPlaneSubgraphListener listener = (IPlaneSubgraphListener)listeners[i];
        listener.OnEdgeInserted(edge, oldFaces, newFaces);
      }
    }

    protected virtual void FireEdgeRemoved(Edge edge, Face[] oldFaces, Face[] newFaces)
    {
      for (int i = 0; i < listeners.Count; i++)
      {
        IPlaneSubgraphListener listener = (IPlaneSubgraphListener)listeners[i];
        listener.OnEdgeRemoved(edge, oldFaces, newFaces);
      }
    }

    /// <summary>
    /// Returns the segments the given edge has been split into, or the edge
    /// itself if it has not been split.
    /// </summary>
    public virtual IEdgeCursor GetSegments(Edge edge)
    {
      // An edge that is not in the split list is returned as a single-element list of itself.
      ListCell cell = splitEdges.FindCell(edge);
      EdgeList single;
      if (cell == null)
      {
        single = new EdgeList();
        single.Add(edge);
        return single.Edges();
      }
      EdgeList segments = (EdgeList)edgeSegments.Get(edge);
      return segments.Edges();
    }

    /// <summary>
    /// Returns the original edge a segment belongs to, or the edge itself.
    /// </summary>
    public virtual Edge GetOriginalEdge(Edge edge)
    {
      Edge original = (Edge)originalEdges.Get(edge);
      if (original == null)
      {
        original = edge;
      }
      return original;
    }

    /// <summary>
    /// Updates the segment bookkeeping after an edge has been split into
    /// segments or segments have been joined into an edge.
    /// </summary>
    public virtual void UpdateSegments(Edge edge, EdgeList segments, SegmentUpdate update)
    {
      if (update == SegmentUpdate.Split)
      {
        // For an original edge, the given list becomes the segment list shared by the edge and all
        // of its segments. Every segment maps back to the edge.
        if (GetEdgeInfo(edge).IsOriginal())
        {
          ListCell cell = splitEdges.FindCell(edge);
          if (cell == null)
          {
            splitEdges.Add(edge);
          }

          edgeSegments.Set(edge, segments);
          for (IEdgeCursor ec = segments.Edges(); ec.Ok; ec.Next())
          {
            Edge segment = ec.Edge;
            originalEdges.Set(segment, edge);
            edgeSegments.Set(segment, segments);
          }
          return;
        }

        // A segment is split further: replace it in the segment list of its
        // original edge.
        EdgeList segmentList = (EdgeList)edgeSegments.Get(edge);
        // A segment that is split again is replaced in place by its pieces, keeping the order
        // along the original edge. All remaining entries then point to the same list again.
        ListCell edgeCell = segmentList.FindCell(edge);
        Edge original = (Edge)originalEdges.Get(edgeCell.Info);
        ListCell current = edgeCell;

        for (IEdgeCursor ec = segments.Edges(); ec.Ok; ec.Next())
        {
          Edge segment = ec.Edge;
          originalEdges.Set(segment, original);
          segmentList.InsertAfter(segment, current);
          current = segmentList.SuccCell(current);
        }

        segmentList.RemoveCell(edgeCell);
        for (IEdgeCursor ec = segmentList.Edges(); ec.Ok; ec.Next())
        {
          edgeSegments.Set(ec.Edge, segmentList);
        }
      }
      else if (update == SegmentUpdate.Join)
      {
        // The joined segments must appear consecutively and in the same order in the stored list.
        // The joined edge is inserted before the first of them, and each of them is then removed.
        IEdgeCursor sc = segments.Edges();
        edgeSegments.Set(edge, edgeSegments.Get(sc.Edge));
        originalEdges.Set(edge, originalEdges.Get(sc.Edge));
        EdgeList segmentList = (EdgeList)edgeSegments.Get(edge);
        ListCell cell = segmentList.FindCell(sc.Edge);
        segmentList.InsertBefore(edge, cell);

        for (; sc.Ok; sc.Next())
        {
          if (sc.Edge != segmentList.GetInfo(cell))
          {
            throw new Exception("WRONG SEGMENTS IN EDGE RECOVERY");
          }
          ListCell next = segmentList.SuccCell(cell);
          segmentList.RemoveCell(cell);
          cell = next;
        }

        // A single remaining entry means the joined edge spans the whole original edge, so the
        // original is no longer split.
        if (segmentList.Count == 1)
        {
          splitEdges.Remove(edge);
          MarkAsOriginal(edge);
        }
      }
      else
      {
        throw new Exception("UNSPECIFIED EDGE RECOVERY");
      }
    }

    /// <summary>
    /// Restores all split original edges, using the positions of their segments
    /// and dummy nodes as bends, and removes all crossing and dummy nodes.
    /// </summary>
    public virtual void RestoreOriginalEdges()
    {
      // The graph must be a LayoutGraph, since the bends are read from and written to its point
      // lists.
      LayoutGraph layoutGraph = (LayoutGraph)Graph;
      YList points = new YList();

      for (IEdgeCursor ec = splitEdges.Edges(); ec.Ok; ec.Next())
      {
        points.Clear();
        Edge edge = ec.Edge;
        Reinsert(edge);
        IEdgeCursor sc = ((EdgeList)edgeSegments.Get(edge)).Edges();

        if (sc != null && sc.Ok)
        {
          // The bends of the restored edge are the bends of each segment in order, plus the center
          // of every dummy node between two segments. Crossing nodes are not added as bends.
          for (; sc.Ok; sc.Next())
          {
            YList segmentPoints = layoutGraph.GetPointList(sc.Edge);
            points.AddAll(segmentPoints);
            if (IsDummy(sc.Edge.Target))
            {
              points.Add(layoutGraph.GetCenter(sc.Edge.Target));
            }
          }

          layoutGraph.SetPoints(edge, points);
          // The end points of the restored edge are taken from the first segment at the source and
          // from the last segment at the target.
          sc.ToFirst();
          layoutGraph.SetSourcePointRel(edge, layoutGraph.GetSourcePointRel(sc.Edge));
          sc.ToLast();
          layoutGraph.SetTargetPointRel(edge, layoutGraph.GetTargetPointRel(sc.Edge));
        }

        edgeSegments.Set(ec.Edge, null);
      }

      splitEdges.Clear();

      // Crossing and dummy nodes are removed only after every original edge has been rebuilt,
      // since the loop above still reads their centers.
      for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
      {
        if (IsCrossing(nc.Node) || IsDummy(nc.Node))
        {
          RemoveNodeWithEdges(nc.Node);
        }
      }
    }

    /// <summary>
    /// Removes the given edges. Split edges are removed segment by segment and
    /// the crossings they ran through are resolved.
    /// </summary>
    public virtual void RemoveEdges(EdgeList edges)
    {
      for (IEdgeCursor ec = edges.Edges(); ec.Ok; ec.Next())
      {
        ListCell cell = splitEdges.FindCell(ec.Edge);
        if (cell == null)
        {
          RemoveEdge(ec.Edge);
          continue;
        }

        // Every segment target other than the edge's final target is an interior node of the path.
        // These nodes are resolved only after all segments of the edge have been removed.
        NodeList crossings = new NodeList();
        EdgeList segments = (EdgeList)edgeSegments.Get(ec.Edge);
        splitEdges.RemoveCell(cell);

        for (IEdgeCursor sc = segments.Edges(); sc.Ok; sc.Next())
        {
          Edge segment = sc.Edge;
          RemoveEdge(segment);
          if (segment.Target != ec.Edge.Target)
          {
            crossings.Add(segment.Target);
          }
        }

        for (INodeCursor nc = crossings.Nodes(); nc.Ok; nc.Next())
        {
          RemoveCrossing(nc.Node);
        }
      }
    }

    /// <summary>
    /// Marks the edge as being an original edge.
    /// </summary>
    public virtual void MarkAsOriginal(Edge edge)
    {
      GetEdgeInfo(edge).SetOriginal(true);
    }

    /// <summary>
    /// Node infos are created lazily, so nodes added after construction need no setup.
    /// </summary>
    protected virtual NodeInfo GetNodeInfo(Node node)
    {
      NodeInfo info = (NodeInfo)nodeInfos.Get(node);
      if (info == null)
      {
        info = CreateNodeInfo();
        nodeInfos.Set(node, info);
      }
      return info;
    }

    protected virtual NodeInfo CreateNodeInfo()
    {
      return new NodeInfo();
    }

    protected virtual PlanarEdgeInfo GetEdgeInfo(Edge edge)
    {
      return (PlanarEdgeInfo)GetInfo(edge);
    }

    protected virtual PlanarEdgeInfo CreatePlanarEdgeInfo()
    {
      return new PlanarEdgeInfo();
    }

    protected override PlanarEmbedding.EdgeInfo CreateEdgeInfo()
    {
      return CreatePlanarEdgeInfo();
    }

    /// <summary>
    /// Original edges are only hidden so they can be unhidden later; all other edges are deleted
    /// from the graph.
    /// </summary>
    private void HideOrRemove(Edge edge)
    {
      if (GetEdgeInfo(edge).IsOriginal())
      {
        Graph.Hide(edge);
        return;
      }
      Graph.RemoveEdge(edge);
    }

    /// <summary>
    /// Only a hidden original edge can be brought back.
    /// </summary>
    private void Reinsert(Edge edge)
    {
      if (GetEdgeInfo(edge).IsOriginal())
      {
        Graph.Unhide(edge);
        return;
      }
      throw new Exception("Tried to reinsert non-original edge !");
    }

    private void RemoveNodeWithEdges(Node node)
    {
      // Incident original edges are hidden, not deleted, before the node itself is removed.
      for (IEdgeCursor ec = node.Edges(); ec.Ok; ec.Next())
      {
        HideOrRemove(ec.Edge);
      }
      Graph.RemoveNode(node);
    }

    /// <summary>
    /// Writes the bookkeeping of split edges to the debug output.
    /// </summary>
    public virtual void PrintEdgeRecoveryInfo(bool verbose)
    {
      IEdgeCursor ec = splitEdges.Edges();
      DebugLog.Print(0, "Edge recovery info:");

      if (verbose)
      {
        for (; ec.Ok; ec.Next())
        {
          Edge edge = ec.Edge;
          for (IEdgeCursor sc = ((EdgeList)edgeSegments.Get(edge)).Edges(); sc.Ok; sc.Next())
          {
            DebugLog.Print(0, string.Concat("    segment: ", sc.Edge, " org. Edge: ",
                                            (Edge)originalEdges.Get(sc.Edge)));
          }
        }
      }
      else
      {
        for (; ec.Ok; ec.Next())
        {
          Edge edge = ec.Edge;
          EdgeList segments = (EdgeList)edgeSegments.Get(edge);
          DebugLog.Print(0, string.Concat("edge: ", edge, " segments: ", segments));
        }
      }
    }

    /// <summary>
    /// Edge information that also records whether an edge is an original edge.
    /// </summary>
    public class PlanarEdgeInfo : PlanarEmbedding.EdgeInfo
    {
      private bool original;

      internal virtual bool IsOriginal()
      {
        return original;
      }

      internal virtual void SetOriginal(bool original)
      {
        this.original = original;
      }

      public PlanarEdgeInfo()
      {
      }
    }

    /// <summary>
    /// Node information holding the kind of a node.
    /// </summary>
    public sealed class NodeInfo
    {
      private int kind;

      internal int GetKind()
      {
        return kind;
      }

      internal void SetKind(int kind)
      {
        this.kind = kind;
      }

      public NodeInfo()
      {
      }
    }
  }
}
