/*
 * Reroutes edges that share a group at a node through small extra nodes, and later rebuilds the
 * original edges' bend lists from the pieces that stood in for them. transformGroupsAndPorts
 * copies the group values for each edge and sorts each node's edges into GroupInfo buckets. It
 * then adds extra nodes for qualifying buckets, replaces each affected edge, and records in a
 * Tuple per original edge the up to three edges that stand for it, notifying the registered LkP
 * objects as it goes. markGroupEdges reads the group maps and dummyNodeGroupMap_, so it must run
 * after the transform. restoreGroupsAndPorts reads the Tuples, and disposeDataMaps releases the
 * edge maps. All of this runs through instance fields, so one instance serves one transform at a
 * time.
 */
using System;
using System.Collections;
using p;
using zaldaNia.jalsaTro.Algorithms;

namespace y.layout.orthogonal.mixed
{
  /// <summary>
  /// Utility class for grouping.
  /// </summary>
  internal sealed class GroupingManager
  {
    /// <summary>
    /// The same key is given to graph.X when the transform registers dummyNodeGroupMap_ and to
    /// graph.RI during restore, so both calls must use this one object.
    /// </summary>
    public static readonly object DUMMY_NODE_TRACE_KEY_ =
        "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";

    /// <summary>
    /// Passed to graph.l for every extra node the transform adds, whichever kind of group it
    /// serves.
    /// </summary>
    protected static readonly LW DUMMY_NODE_SIZE_ = new LW(2d, 2d);

    /// <summary>
    /// When true, an in or out bucket only takes the edges that share the most frequent last or
    /// first bend, and replacements keep the remaining bends. When false, every edge of the bucket
    /// is rerouted and no bends are copied.
    /// </summary>
    private bool groupingTransformationEnabled_;
    /// <summary>
    /// Edge to group at the edge's b end; filled from the provider, then extended for the new
    /// edges, and read again by markGroupEdges.
    /// </summary>
    private nT sourceGroupMap_;
    private nT targetGroupMap_;
    /// <summary>
    /// The original edges that were replaced and handed to graph.nL; restore walks them in this
    /// order, and a null value makes restore return at once.
    /// </summary>
    private nk transformedEdges_;
    /// <summary>
    /// Edges created between an owner node and one of its extra nodes.
    /// </summary>
    private nk dummyEdges_;
    /// <summary>
    /// Holds one Tuple for each edge that existed when the transform started; replaced edges look
    /// up their pieces here during restore.
    /// </summary>
    private nT edgeTraceMap_;
    /// <summary>
    /// Every edge created by the transform maps to true, both owner-to-extra-node edges and
    /// replacements; exposed through DummyEdgeDP.
    /// </summary>
    private nT dummyEdgeMap_;
    /// <summary>
    /// Extra node to the GroupInfo it serves; markGroupEdges casts these values to read each extra
    /// node's group.
    /// </summary>
    private ny dummyNodeGroupMap_;
    /// <summary>
    /// LkP objects, called in registration order by both fire methods.
    /// </summary>
    private nx preprocessors_;

    public GroupingManager()
    {
      sourceGroupMap_ = null;
      targetGroupMap_ = null;
      transformedEdges_ = null;
      dummyEdges_ = null;
      edgeTraceMap_ = null;
      dummyEdgeMap_ = null;
      dummyNodeGroupMap_ = null;
      preprocessors_ = new nx();
    }
    
    public nT DummyEdgeDP
    {
      get { return dummyEdgeMap_; }
    }
    
    public bool GroupingTransformationEnabled
    {
      get { return groupingTransformationEnabled_; }
      set { groupingTransformationEnabled_ = value; }
    }
    
    /// <summary>
    /// Duplicates are allowed, so an object registered twice is called twice per edge.
    /// </summary>
    public void registerPreprocessor(LkP processor)
    {
      preprocessors_.Add(processor);
    }
    
    public void unregisterPreprocessor(LkP processor)
    {
      // Does nothing when IndexOf returns a negative index, so unregistering an unknown object is
      // harmless.
      int index = preprocessors_.IndexOf(processor);
      if (index >= 0)
      {
        preprocessors_.Remove(index);
      }
    }
    
    /// <summary>
    /// Called once per replaced edge, while the original edge is still in the graph, with its
    /// pieces in source, replacement, target order.
    /// </summary>
    protected void fireTransformPostProcessor(LZ e, LZ[] backup)
    {
      for (int i = 0; i < preprocessors_.Count; ++i)
      {
        LkP post = (LkP) preprocessors_.x(i);
        post.cm(e, backup);
      }
    }

    /// <summary>
    /// Called during restore right after graph.nw for the original edge and before any bend list is
    /// rebuilt.
    /// </summary>
    protected void fireBackTransformPostProcessor(LZ[] backup, LZ e)
    {
      for (int i = 0; i < preprocessors_.Count; ++i)
      {
        LkP post = (LkP) preprocessors_.x(i);
        post.cD(backup, e);
      }
    }

    /// <summary>
    /// Runs in three phases: copy group values, add extra nodes per node and group, then swap each
    /// affected edge for a replacement. nodeTypeDP and dummyNodeDP must be non-null whenever an
    /// extra node gets created.
    /// </summary>
    public void transformGroupsAndPorts(aq graph, ny dummyNodeDP, Lc sourceGroupDP, Lc targetGroupDP, ny nodeTypeDP)
    {
      // Registered before anything else so the map is available under DUMMY_NODE_TRACE_KEY_ for
      // the rest of the layout.
      dummyNodeGroupMap_ = graph.gn();
      graph.X(DUMMY_NODE_TRACE_KEY_, dummyNodeGroupMap_);

      sourceGroupMap_ = graph.gx();
      // With a null provider no values are copied for that side, so the group lookups below find
      // nothing stored for these edges.
      if (sourceGroupDP != null)
      {
        for (nL ec = graph.gD(); ec.u; ec.s())
        {
          LZ edge = ec.X;
          sourceGroupMap_.n((object) edge, sourceGroupDP.n(edge));
        }
      }
      targetGroupMap_ = graph.gx();
      if (targetGroupDP != null)
      {
        for (nL ec = graph.gD(); ec.u; ec.s())
        {
          LZ edge = ec.X;
          targetGroupMap_.n((object) edge, targetGroupDP.n(edge));
        }
      }

      // Snapshots are taken before any node or edge is added, so the loops below visit only
      // original elements.
      nD[] nodes = graph.gH();
      LZ[] edges = graph.ge();
      dummyEdges_ = new nk();
      gT groupInfos = new gT();
      nT newSourceMap = graph.gx();
      nT newTargetMap = graph.gx();
      dummyEdgeMap_ = graph.gx();
      edgeTraceMap_ = graph.gx();
      // Every original edge gets a Tuple here, so the later casts of edgeTraceMap_ lookups for
      // original edges always find one.
      for (nL ec = graph.gD(); ec.u; ec.s())
      {
        edgeTraceMap_.n((object) ec.X, (object) new Tuple());
      }

      //
      // collect the edge groups at each node and insert dummy nodes for them
      //
      for (int i = 0; i < nodes.Length; i++)
      {
        nD node = nodes[i];
        // One table is reused for all nodes and cleared per node; the groups list keeps first-seen
        // order, which fixes the order in which extra nodes are created.
        groupInfos.rr();
        Lr groups = new Lr();
        for (nL ec = node.z(); ec.u; ec.s())
        {
          LZ edge = ec.X;
          cD group;
          // The group is read from the map for the end that touches this node: the b-side map when
          // node is edge.b, else the w-side map.
          if (edge.b == node)
          {
            group = (cD) sourceGroupMap_.n((object) edge);
          }
          else
          {
            group = (cD) targetGroupMap_.n((object) edge);
          }

          GroupInfo info;
          if (!groupInfos.na(group))
          {
            info = new GroupInfo(this, node, group);
            groupInfos.I(group, info);
            groups.Add(group);
          }
          else
          {
            info = (GroupInfo) groupInfos.rK((object) group);
          }

          // An edge whose w end is not this node counts as outgoing here, matching the b-side
          // lookup above.
          if (edge.w != node)
          {
            info.AddOutEdge(edge);
          }
          else
          {
            info.AddInEdge(edge);
          }
        }

        for (LU gc = groups.s(); gc.u; gc.s())
        {
          GroupInfo info = (GroupInfo) groupInfos.rK(gc.K);
          cD group = info.Group;
          // Reset for each group; it only changes when findCommonBend runs, so extra nodes of
          // non-p groups are always placed at Ly.e.
          Ly center = Ly.e;
          // Null groups and groups whose e() is false never get an extra node.
          if (group == null || !group.e())
          {
            continue;
          }

          // With p() true the in and out sides are handled separately and may get one extra node
          // each; otherwise a single extra node serves all edges of the group.
          if (group.p())
          {
            // Example: three in edges whose last bends are (10,0), (10,0) and (20,0).
            // findCommonBend returns (10,0) with two edges, so one extra node is placed at (10,0)
            // for those two, and the third edge keeps its end at node.
            if (info.InEdgeCount() > 1)
            {
              nk inEdges;
              if (groupingTransformationEnabled_)
              {
                inEdges = new nk();
                center = findCommonBend(graph, info, inEdges, false);
                connectOverlappingSources(graph, info);
              }
              else
              {
                inEdges = info.inEdges_;
              }

              // When no bend is shared by two or more edges, no extra node is made for this side.
              if (inEdges.A > 1)
              {
                nD inDummy = graph.U();
                graph.l(inDummy, DUMMY_NODE_SIZE_);
                nodeTypeDP.J((object) inDummy, 1);
                graph.N(inDummy, center);
                dummyNodeDP.L((object) inDummy, true);
                dummyNodeGroupMap_.n((object) inDummy, (object) info);
                // This edge runs from the extra node to node and gets the group as its w-side
                // group, so later lookups treat it like the grouped edges.
                LZ dummyEdge = graph.t(inDummy, node);
                dummyEdges_.Add(dummyEdge);
                dummyEdgeMap_.L((object) dummyEdge, true);
                targetGroupMap_.n((object) dummyEdge, (object) group);
                for (nL ec = inEdges.e(); ec.u; ec.s())
                {
                  LZ edge = ec.X;
                  Tuple trace = (Tuple) edgeTraceMap_.n((object) edge);
                  // Only the new end is recorded here. Replacement waits until every node is
                  // processed, so an edge can receive new ends at both sides.
                  newTargetMap.n((object) edge, (object) inDummy);
                  trace.TargetDelegate = dummyEdge;
                }
              }
            }

            if (info.OutEdgeCount() > 1)
            {
              nk outEdges;
              if (groupingTransformationEnabled_)
              {
                outEdges = new nk();
                center = findCommonBend(graph, info, outEdges, true);
                connectOverlappingSources(graph, info);
              }
              else
              {
                outEdges = info.outEdges_;
              }

              if (outEdges.A > 1)
              {
                nD outDummy = graph.U();
                dummyNodeDP.L((object) outDummy, true);
                dummyNodeGroupMap_.n((object) outDummy, (object) info);
                graph.l(outDummy, DUMMY_NODE_SIZE_);
                nodeTypeDP.J((object) outDummy, 1);
                graph.N(outDummy, center);
                // Direction is reversed for the out side: node to outDummy, with the group stored
                // on the b side.
                LZ dummyEdge = graph.t(node, outDummy);
                dummyEdges_.Add(dummyEdge);
                dummyEdgeMap_.L((object) dummyEdge, true);
                sourceGroupMap_.n((object) dummyEdge, (object) group);
                // The new edges come from outEdges, as incoming edges use inEdges.
                for (nL ec = outEdges.e(); ec.u; ec.s())
                {
                  LZ edge = ec.X;
                  Tuple trace = (Tuple) edgeTraceMap_.n((object) edge);
                  newSourceMap.n((object) edge, (object) outDummy);
                  trace.SourceDelegate = dummyEdge;
                }
              }
            }
          }
          else if (info.EdgeCount() > 1)
          {
            nk allEdges = info.AllEdges;
            if (allEdges.A > 1)
            {
              nD dummy = graph.U();
              graph.l(dummy, DUMMY_NODE_SIZE_);
              nodeTypeDP.J((object) dummy, 1);
              graph.N(dummy, center);
              dummyNodeDP.L((object) dummy, true);
              dummyNodeGroupMap_.n((object) dummy, (object) info);
              LZ dummyEdge = graph.t(dummy, node);
              dummyEdges_.Add(dummyEdge);
              dummyEdgeMap_.L((object) dummyEdge, true);
              targetGroupMap_.n((object) dummyEdge, (object) group);
              for (nL ec = allEdges.e(); ec.u; ec.s())
              {
                LZ edge = ec.X;
                Tuple trace = (Tuple) edgeTraceMap_.n((object) edge);
                if (edge.w != node)
                {
                  newSourceMap.n((object) edge, (object) dummy);
                  trace.SourceDelegate = dummyEdge;
                }
                else
                {
                  newTargetMap.n((object) edge, (object) dummy);
                  trace.TargetDelegate = dummyEdge;
                }
              }
            }
          }
        }
      }

      //
      // replace the original edges by edges between the new end nodes
      //
      transformedEdges_ = new nk();
      // Read through the kM.h key; when present, each replacement inherits its original edge's id
      // value.
      nT edgeIdMap = (nT) (object) graph.nh(kM.h);
      for (int i = 0; i < edges.Length; i++)
      {
        LZ edge = edges[i];
        cD sourceGroup = (cD) sourceGroupMap_.n((object) edge);
        cD targetGroup = (cD) targetGroupMap_.n((object) edge);
        nD newSource = (nD) newSourceMap.n((object) edge);
        nD newTarget = (nD) newTargetMap.n((object) edge);
        // Edges with no new end keep their place and never enter transformedEdges_ or the post
        // processors.
        if (newSource == null && newTarget == null)
        {
          continue;
        }

        LZ replacement = null;
        // Both ends moved: the replacement joins the two extra nodes and carries over both group
        // values.
        if (newSource != null && newTarget != null)
        {
          replacement = graph.t(newSource, newTarget);
          sourceGroupMap_.n((object) replacement, (object) sourceGroup);
          targetGroupMap_.n((object) replacement, (object) targetGroup);
        }
        else if (newSource != null)
        {
          replacement = graph.t(newSource, edge.w);
          sourceGroupMap_.n((object) replacement, (object) sourceGroup);
          // Example: bends [c, p1, p2], where c is the shared first bend and outDummy sits at c.
          // The loop reads indexes count-1 down to 1, giving p2, p1 and dropping c. It skips any
          // point equal to the last kept one, starting from graph.ac(edge). Reversing then yields
          // [p1, p2].
          if (groupingTransformationEnabled_)
          {
            yP points = graph.ny(edge);
            nx path = new nx();
            Ly last = graph.ac(edge);
            int count = points.rs();
            for (int k = 1; k < count; k++)
            {
              Ly point = points.rP(count - k);
              if (!Equals(point, last))
              {
                path.Add(point);
                last = point;
              }
            }
            graph.I(replacement, graph.ac(edge));
            graph.S(replacement, Ly.e);
            nv reversed = new nv((nQ) path);
            graph.P(replacement, reversed.ii());
            yx.ua(graph, replacement);
          }
        }
        else
        {
          replacement = graph.t(edge.b, newTarget);
          targetGroupMap_.n((object) replacement, (object) targetGroup);
          // Mirror case: bends [p1, p2, c], where c is the shared last bend. The loop keeps
          // indexes 0 to count-2, so c is dropped, with repeats skipped starting from
          // graph.aX(edge). The order already runs forward, so no reversal is needed.
          if (groupingTransformationEnabled_)
          {
            yP points = graph.ny(edge);
            nx path = new nx();
            Ly last = graph.aX(edge);
            for (int k = 0; k < points.rs() - 1; k++)
            {
              Ly point = points.rP(k);
              if (!Equals(point, last))
              {
                path.Add(point);
                last = point;
              }
            }
            graph.o(replacement, graph.aX(edge));
            graph.e(replacement, Ly.e);
            graph.P(replacement, new nv((nQ) path));
            yx.ua(graph, replacement);
          }
        }

        // The replacement becomes the middle piece; the trace now lists up to three edges for this
        // original edge.
        Tuple edgeTrace = (Tuple) edgeTraceMap_.n((object) edge);
        edgeTrace.DummyNodeDelegate = replacement;
        if (edgeIdMap != null)
        {
          edgeIdMap.n((object) replacement, edgeIdMap.n((object) edge));
        }
        dummyEdgeMap_.L((object) replacement, true);
        // Processors see the original edge before graph.nL is applied to it.
        fireTransformPostProcessor(edge, edgeTrace.toArray());
        graph.nL(edge);
        transformedEdges_.Add(edge);
      }
      // The new-end maps are only needed inside this method.
      graph.RY(newSourceMap);
      graph.RY(newTargetMap);
    }

    /// <summary>
    /// Connects the source nodes of neighboring incoming edges of the given group
    /// whose boxes overlap.
    /// </summary>
    internal void connectOverlappingSources(aq graph, GroupInfo info)
    {
      // Only runs for groups with g() true and at least two in edges, so the first cursor read
      // below always has an edge.
      if (info.Group.g() && info.InEdgeCount() > 1)
      {
        nk edges = new nk(info.InEdges);

        // First pass: after sorting by the b nodes' V values, each adjacent pair is tested for
        // overlap on the dn and t values of their aV boxes.
        edges.ym(new SourceXComparator(graph));
        nL ec = edges.e();
        LZ prev = ec.X;
        LM prevBox = graph.aV(prev.b);
        ec.s();
        while (ec.u)
        {
          LZ edge = ec.X;
          LM box = graph.aV(edge.b);
          // Half-open interval test: starts 0 with size 10 and 5 with size 10 give 0 < 15 and 5 <
          // 10, so they overlap. Starts 0 and 10 with size 10 give 10 < 10 false, so they don't.
          // The yt check means a pair is only joined when yt returns null.
          if (prevBox.dn < box.dn + ((LW) box).t && box.dn < prevBox.dn + ((LW) prevBox).t
              && prev.b.yt(edge.b) == null)
          {
            graph.t(prev.b, edge.b);
          }
          prev = edge;
          prevBox = box;
          ec.s();
        }

        // Second pass repeats the test on the X values after sorting by the b nodes' i values.
        edges.ym(new SourceYComparator(graph));
        ec = edges.e();
        prev = ec.X;
        prevBox = graph.aV(prev.b);
        ec.s();
        while (ec.u)
        {
          LZ edge = ec.X;
          LM box = graph.aV(edge.b);
          if (prevBox.X < box.X + ((LW) box).X && box.X < prevBox.X + ((LW) prevBox).X
              && prev.b.yt(edge.b) == null)
          {
            graph.t(prev.b, edge.b);
          }
          prev = edge;
          prevBox = box;
          ec.s();
        }
      }
    }

    /// <summary>
    /// Collects the edges of the group that share the most frequent first
    /// (outgoing) or last (incoming) bend and returns that bend.
    /// </summary>
    internal Ly findCommonBend(aq graph, GroupInfo info, nk result, bool outgoing)
    {
      // Returns Ly.e and leaves result untouched when none of the edges has a bend.
      Ly best = Ly.e;
      Lr points = new Lr();
      gT edgesAtPoint = new gT();
      nL ec = outgoing ? info.OutEdges : info.InEdges;
      while (ec.u)
      {
        LZ edge = ec.X;
        yP path = graph.ny(edge);
        // Edges without bends are skipped and can never join the shared group.
        if (path.rs() > 0)
        {
          Ly point = outgoing ? path.rP(0) : path.rP(path.rs() - 1);
          // Edges are bucketed by point value; points keeps first-seen order, which decides ties
          // below.
          nx list = (nx) edgesAtPoint.rK(point);
          if (list != null)
          {
            list.Add(edge);
          }
          else
          {
            list = new nx();
            list.Add(edge);
            edgesAtPoint.I(point, list);
            points.Add(point);
          }
        }
        ec.s();
      }

      // Example: buckets A with 2, B with 2, C with 1, found in that order. A wins because only a
      // strictly larger count replaces the current best.
      int max = 0;
      nx bestList = null;
      for (LU pc = points.s(); pc.u; pc.s())
      {
        Ly point = (Ly) pc.K;
        nx list = (nx) edgesAtPoint.rK((object) point);
        int count = list.Count;
        // Ties go to the point found first. Only the largest group's edges are added to result.
        if (count > max)
        {
          best = point;
          max = count;
          bestList = list;
        }
      }
      if (bestList != null)
      {
        result.K((nP) bestList);
      }
      return best;
    }

    /// <summary>
    /// Releases the four edge maps; dummyNodeGroupMap_ is released by restore instead. Call this
    /// after restore, which still reads edgeTraceMap_.
    /// </summary>
    public void disposeDataMaps(Graph graph)
    {
      graph.RY(edgeTraceMap_);
      graph.RY(dummyEdgeMap_);
      graph.RY(sourceGroupMap_);
      graph.RY(targetGroupMap_);
    }

    public void restoreGroupsAndPorts(aq graph, ny dummyNodeDP)
    {
      // A manager whose transform never ran has nothing to restore.
      if (transformedEdges_ == null)
      {
        return;
      }

      // Each original edge is passed to graph.nw first, then the processors get its pieces.
      nL ec = transformedEdges_.e();
      while (ec.u)
      {
        LZ edge = ec.X;
        graph.nw(edge);
        Tuple trace = (Tuple) edgeTraceMap_.n((object) edge);
        fireBackTransformPostProcessor(trace.toArray(), edge);
        ec.s();
      }

      // Paths are rebuilt while the extra nodes and replacement edges still exist, because
      // appendPath reads their positions and bends.
      restoreEdgePaths(graph);

      // Only afterwards is every node flagged in dummyNodeDP passed to Graph.p.
      ng nc = graph.gp();
      while (((LU) nc).u)
      {
        nD node = nc.u;
        if (dummyNodeDP.L((object) node))
        {
          ((Graph) graph).p(node);
        }
        nc.s();
      }
      graph.RI(DUMMY_NODE_TRACE_KEY_);
      graph.RS(dummyNodeGroupMap_);
    }

    /// <summary>
    /// Appends the path of the given replacement edge to the path of the original edge.
    /// </summary>
    private void appendPath(aq graph, LZ edge, LZ part)
    {
      if (part == null)
      {
        return;
      }

      nv partPath = graph.aw(part);
      yP path = graph.ny(edge);
      // Part starts at edge's b node: it supplies the path's K value, then its bends, then the V
      // and i values of its other end.
      if (part.b == edge.b)
      {
        Ly[] points = partPath.iF();
        path.K = graph.ny(part).K;
        for (int i = 0; i < points.Length; i++)
        {
          path.nn(points[i].u, points[i].E);
        }
        path.nn(graph.V(part.w), graph.i(part.w));
      }
      else if (part.w == edge.w)
      {
        Ly[] points = partPath.iF();
        Ly last = path.rP(path.rs() - 1);
        // Skips adding part.b's point when the path already ends on graph.p(part.b), which avoids
        // a duplicate point where two pieces meet.
        if (!Equals(last, graph.p(part.b)))
        {
          path.nn(graph.V(part.b), graph.i(part.b));
        }
        for (int i = 0; i < points.Length; i++)
        {
          path.nn(points[i].u, points[i].E);
        }
        path.n = graph.ny(part).n;
      }
      else if (part.b == edge.w)
      {
        Ly[] points = partPath.ii().iF();
        Ly first = path.rP(0);
        // Same duplicate check as above, against the first point of the path.
        if (!Equals(first, graph.p(part.w)))
        {
          path.nn(graph.V(part.w), graph.i(part.w));
        }
        for (int i = 0; i < points.Length; i++)
        {
          path.nn(points[i].u, points[i].E);
        }
        path.n = graph.ny(part).K;
      }
      else if (part.w == edge.b)
      {
        Ly[] points = partPath.ii().iF();
        path.K = graph.ny(part).n;
        for (int i = 0; i < points.Length; i++)
        {
          path.nn(points[i].u, points[i].E);
        }
        path.nn(graph.V(part.b), graph.i(part.b));
      }
      else
      {
        path.nn(graph.V(part.b), graph.i(part.b));
        Ly[] points = partPath.iF();
        for (int i = 0; i < points.Length; i++)
        {
          path.nn(points[i].u, points[i].E);
        }
        path.nn(graph.V(part.w), graph.i(part.w));
      }
    }

    private void restoreEdgePaths(aq graph)
    {
      nL ec = transformedEdges_.e();
      while (ec.u)
      {
        LZ edge = ec.X;
        yP path = graph.ny(edge);
        // The three pieces are appended in source, middle, target order, so the points follow the
        // original edge's direction.
        path.rh();
        Tuple trace = (Tuple) edgeTraceMap_.n((object) edge);
        appendPath(graph, edge, trace.SourceDelegate);
        appendPath(graph, edge, trace.DummyNodeDelegate);
        appendPath(graph, edge, trace.TargetDelegate);
        ec.s();
      }
    }

    public void markGroupEdges(aq graph, LrD edgeMarks, nT portEdgeDP, ny dummyNodeDP, nT fixedEdgeDP)
    {
      // Every edge costs 5, but an edge touching a group whose d() is true costs 0 and is passed
      // to mP with 1; all others get 0.
      nT costs = graph.gx();
      nL ec = graph.gD();
      while (ec.u)
      {
        LZ edge = ec.X;
        costs.Q((object) edge, 5d);
        cD sourceGroup = (cD) sourceGroupMap_.n((object) edge);
        cD targetGroup = (cD) targetGroupMap_.n((object) edge);
        bool sourceFixed = sourceGroup != null ? sourceGroup.d() : false;
        bool targetFixed = targetGroup != null ? targetGroup.d() : false;
        if (sourceFixed || targetFixed)
        {
          edgeMarks.mP(edge, 1);
          costs.Q((object) edge, 0d);
        }
        else
        {
          edgeMarks.mP(edge, 0);
        }

        // The port flag depends only on the w-side group's g() value.
        if (targetGroup != null && targetGroup.g())
        {
          portEdgeDP.L((object) edge, true);
        }
        else
        {
          portEdgeDP.L((object) edge, false);
        }
        ec.s();
      }

      // The costs map is released right after gM.R returns the edge list called tree.
      nk tree = gM.R(graph, costs);
      graph.RY(costs);
      // Both arrays are indexed by edge.R and sized by Graph.P, so every edge's R must be below P.
      bool[] inTree = new bool[((Graph) graph).P];
      for (nL tc = tree.e(); tc.u; tc.s())
      {
        inTree[tc.X.R] = true;
      }

      bool[] visited = new bool[((Graph) graph).P];
      // Walks from each tree edge with a nonzero mark; markRequiredEdges clears inTree for
      // branches that lead to no marked edge.
      if (tree.A > 0)
      {
        for (nL tc = tree.e(); tc.u; tc.s())
        {
          LZ edge = tc.X;
          if (!visited[edge.R] && edgeMarks.a(edge) != 0)
          {
            markRequiredEdges(edge.b, inTree, visited, edgeMarks);
          }
        }
        // Tree edges still reached and kept that have mark 0 are raised to 1, because they lie on
        // a path between marked edges.
        for (nL tc = tree.e(); tc.u; tc.s())
        {
          LZ edge = tc.X;
          if (visited[edge.R] && inTree[edge.R] && edgeMarks.a(edge) == 0)
          {
            edgeMarks.mP(edge, 1);
          }
        }
      }

      // Every edge at an extra node whose group has d() true and mark 0 is raised to 1 and flagged
      // in fixedEdgeDP.
      ng nc = graph.gp();
      while (((LU) nc).u)
      {
        nD node = nc.u;
        if (dummyNodeDP.L((object) node))
        {
          // The cast assumes each flagged node has an entry in dummyNodeGroupMap_, which holds for
          // the nodes the transform added.
          cD group = ((GroupInfo) dummyNodeGroupMap_.n((object) node)).Group;
          if (group.d())
          {
            for (nL dc = node.z(); dc.u; dc.s())
            {
              LZ edge = dc.X;
              if (edgeMarks.a(edge) == 0)
              {
                edgeMarks.mP(edge, 1);
                fixedEdgeDP.L((object) edge, true);
              }
            }
          }
        }
        nc.s();
      }
    }

    /// <summary>
    /// Depth-first walk over unvisited tree edges; returns true when the subtree below node holds
    /// an edge with a nonzero mark. Example: chain A-B-C where only AB has mark 1. At C nothing is
    /// required, so BC is removed from inTree. B returns false, and A returns true because AB
    /// itself is marked.
    /// </summary>
    private bool markRequiredEdges(nD node, bool[] inTree, bool[] visited, LrD edgeMarks)
    {
      bool required = false;
      for (nL ec = node.z(); ec.u; ec.s())
      {
        LZ edge = ec.X;
        if (inTree[edge.R] && !visited[edge.R])
        {
          visited[edge.R] = true;
          if (markRequiredEdges(edge.nL(node), inTree, visited, edgeMarks))
          {
            required = true;
          }
          if (edgeMarks.a(edge) != 0)
          {
            required = true;
          }
        }
      }

      // An unrequired node drops its unmarked edges from inTree, so the caller's second pass skips
      // them.
      if (!required)
      {
        for (nL ec = node.z(); ec.u; ec.s())
        {
          LZ edge = ec.X;
          if (edgeMarks.a(edge) == 0)
          {
            inTree[edge.R] = false;
          }
        }
      }
      return required;
    }

    /// <summary>
    /// Internal structure for saving the replacement edges of an original edge:
    /// the one at the source side, the one replacing the edge itself and
    /// the one at the target side. Each of them might be null.
    /// </summary>
    internal sealed class Tuple
    {
      internal LZ sourceDelegate_;
      internal LZ targetDelegate_;
      internal LZ dummyNodeDelegate_;

      /// <summary>
      /// Keeps source, middle, target order and skips nulls; a trace with only a target piece gives
      /// a one-element array.
      /// </summary>
      internal LZ[] toArray()
      {
        nk tmp = new nk();
        if (sourceDelegate_ != null)
          tmp.Add(sourceDelegate_);
        if (dummyNodeDelegate_ != null)
          tmp.Add(dummyNodeDelegate_);
        if (targetDelegate_ != null) 
          tmp.Add(targetDelegate_);
        return tmp.N();
      }

      public LZ SourceDelegate
      {
        get { return sourceDelegate_; }
        set { sourceDelegate_ = value; }
      }

      public LZ TargetDelegate
      {
        get { return targetDelegate_; }
        set { targetDelegate_ = value; }
      }

      public LZ DummyNodeDelegate
      {
        get { return dummyNodeDelegate_; }
        set { dummyNodeDelegate_ = value; }
      }

      public override System.String ToString()
      {
        return "\nedge contains:\n  source trace: " + sourceDelegate_ + "\n  original trace: " + dummyNodeDelegate_ + "\n  target trace: " + targetDelegate_ + "\n";
      }
    }

    /// <summary>
    /// The edges of one group at a node, split into incoming and outgoing edges.
    /// </summary>
    public sealed class GroupInfo
    {
      internal cD group_;
      internal nD node_;
      internal nk inEdges_;
      internal nk outEdges_;
      private readonly GroupingManager owner_;

      public GroupInfo(GroupingManager owner, nD node, cD group)
      {
        owner_ = owner;
        inEdges_ = new nk();
        outEdges_ = new nk();
        group_ = group;
        node_ = node;
      }

      public cD Group
      {
        get { return group_; }
      }

      /// <summary>
      /// Builds a new list on each call, in edges first, then out edges.
      /// </summary>
      public nk AllEdges
      {
        get
        {
          nk list = new nk();
          list.K((LU) InEdges);
          list.K((LU) OutEdges);
          return list;
        }
      }

      public nD Node
      {
        get { return node_; }
      }

      /// <summary>
      /// Each call builds a fresh list through AllEdges before returning its cursor.
      /// </summary>
      public nL AllEdgesCursor
      {
        get { return AllEdges.e(); }
      }

      public nL InEdges
      {
        get { return inEdges_.e(); }
      }

      public nL OutEdges
      {
        get { return outEdges_.e(); }
      }

      public int EdgeCount()
      {
        return InEdgeCount() + OutEdgeCount();
      }

      public int InEdgeCount()
      {
        return inEdges_.A;
      }

      public int OutEdgeCount()
      {
        return outEdges_.A;
      }

      public void AddInEdge(LZ edge)
      {
        inEdges_.Add(edge);
      }

      public void AddOutEdge(LZ edge)
      {
        outEdges_.Add(edge);
      }
    }

    /// <summary>
    /// Orders edges by the V value of their b nodes, compared through LB.A; used by the first
    /// overlap pass.
    /// </summary>
    private sealed class SourceXComparator : IComparer
    {
      private readonly aq graph;
      public SourceXComparator(aq graph)
      {
        this.graph = graph;
      }
      public int Compare(object o1, object o2)
      {
        nD n1 = ((LZ) o1).b;
        nD n2 = ((LZ) o2).b;
        return LB.A(graph.V(n1), graph.V(n2));
      }
    }

    /// <summary>
    /// Orders edges by the i value of their b nodes, for the second overlap pass.
    /// </summary>
    private sealed class SourceYComparator : IComparer
    {
      private readonly aq graph;
      public SourceYComparator(aq graph)
      {
        this.graph = graph;
      }
      public int Compare(object o1, object o2)
      {
        nD n1 = ((LZ) o1).b;
        nD n2 = ((LZ) o2).b;
        return LB.A(graph.i(n1), graph.i(n2));
      }
    }
  }
}
