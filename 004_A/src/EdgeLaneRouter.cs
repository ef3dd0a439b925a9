/*
 * Routes orthogonal edge ends into separate parallel lanes. After an optional core layout, it
 * splits the free space around nodes into vertical and horizontal patches and assigns every path
 * segment to one of them. Then, for each node side, it matches the edge ends there to free track
 * positions and shifts the end segments onto them. Each edge gets an EdgeRouteInfo in edgeInfos,
 * and lineSegmentMap ties each path segment to its patch; both are read and rewritten throughout,
 * so the map must follow the new segment objects whenever a path point moves. Per side,
 * ArrangeSide builds a bipartite constraint graph of slot nodes and edge nodes, and
 * ResolveConstraints matches them with a length profile that keeps every remaining edge placeable.
 * Self-loops with enough points are split through a 1x1 dummy node before routing and rejoined at
 * the end, and the scope setting limits which nodes are rearranged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;

/// <summary>
/// Runs as a layout stage; the fields below hold state built during one ApplyLayout call, and
/// several of them are nulled again at its end.
/// </summary>
class EdgeLaneRouter:LayoutStageBase
{
  private LayoutGraph graph;
  /// <summary>
  /// Maps each routed path segment to the sweep that carries it; segment objects change when an end
  /// moves, so MoveEdgeEnd and RefreshSegments move the entry to the new object.
  /// </summary>
  private LineSegmentDataProvider lineSegmentMap;
  /// <summary>
  /// Matching marks on the constraint graph: a processed node is already matched, and a processed
  /// edge is a chosen slot-to-edge pair that the last pass of ResolveConstraints applies.
  /// </summary>
  private INodeMap processedNodes;
  private IEdgeMap processedEdges;
  /// <summary>
  /// Holds the NodeState of each constraint-graph node, which tells slot nodes from edge nodes.
  /// </summary>
  private INodeMap nodeStates;
  /// <summary>
  /// Bipartite graph for one node side at a time: slot nodes for free track positions, edge nodes
  /// for edge ends, and an edge wherever an end could use a slot; it is cleared after each
  /// ArrangeSide.
  /// </summary>
  private Graph constraintGraph;
  /// <summary>
  /// Edges left out of lane assignment, set by AssignEdgeToPatches when the first segment stays
  /// inside the source box or a segment finds no patch.
  /// </summary>
  private IEdgeMap ignoredEdges;
  /// <summary>
  /// EdgeRouteInfo per edge: end flags from port constraints, the marked state and the path
  /// segments in order.
  /// </summary>
  private IEdgeMap edgeInfos;
  private YList verticalPatches;
  private YList horizontalPatches;
  /// <summary>
  /// Per patch, PortSideBuckets listing the nodes at each end of the patch; the first node of a
  /// list is the one read.
  /// </summary>
  private IDataProvider patchNodes;
  /// <summary>
  /// Per node, PortSideBuckets holding the sweeps that touch each of its sides.
  /// </summary>
  private IDataProvider nodeInfos;
  /// <summary>
  /// Per patch, a YList of the patches the sweep reports as its neighbours.
  /// </summary>
  private IDataProvider patchNeighbors;
  /// <summary>
  /// Two-way map between patches and patch-graph nodes; a patch whose start and end coordinates are
  /// equal gets no node and no entry.
  /// </summary>
  private RouteSegmentDataProvider patchToNode;
  private INodeMap nodeToPatch;
  /// <summary>
  /// NodeSideSequence per graph node; it exists only inside the track assignment methods, which
  /// dispose it.
  /// </summary>
  private INodeMap sideSequences;
  /// <summary>
  /// Sorted length profile for the side that ResolveConstraints is currently matching.
  /// </summary>
  private YList profile;
  private const sbyte N = 1;
  private const sbyte NE = 10;
  private const sbyte E = 2;
  private const sbyte SE = 20;
  private const sbyte S = 8;
  private const sbyte SW = 80;
  private const sbyte W = 4;
  private const sbyte NW = 40;
  /// <summary>
  /// Tolerance for treating a segment as vertical or horizontal in GetSideIndex and
  /// NodeSideSequence.
  /// </summary>
  private const double EPSILON = 0.01;
  internal bool AddSpareTracks;
  internal bool TrackTiling;
  internal bool UseFixedSpacing;
  internal YPoint GridOrigin;
  internal int MinimumDistance;
  internal int GridSpacing;
  internal double TrackSpacing;
  /// <summary>
  /// Holds a Scope value cast to sbyte; it picks which data provider ApplyLayout demands and which
  /// track assignment method runs.
  /// </summary>
  internal sbyte RouteScope;
  /// <summary>
  /// Data provider keys for the affected scopes; the constructor sets the LayoutKeys defaults.
  /// </summary>
  internal object AffectedNodesKey;
  internal object AffectedEdgesKey;
  // The names OrthogonalEdgeRouter sets these by.
  internal bool AddSpacing { get => AddSpareTracks; set => AddSpareTracks = value; }
  internal int BaseSpacing { get => MinimumDistance; set => MinimumDistance = value; }
  /// <summary>
  /// Dummy nodes made by ConvertSelfLoops: the set keeps each dummy once, and the list keeps the
  /// order RestoreSelfLoops walks.
  /// </summary>
  internal IObjectSet SelfLoopNodeSet;
  internal IList<object> selfLoopNodes;

  /// <summary>
  /// Starts without a core layout; if one is set later through CoreLayout, ApplyLayout runs it
  /// first.
  /// </summary>
  public EdgeLaneRouter()
  : base(null)
  {
    AffectedNodesKey = LayoutKeys.AffectedNodesDpKey;
    AffectedEdgesKey = LayoutKeys.AffectedEdgesDpKey;
  }

  /// <summary>
  /// Steps run in a fixed order: edge records before port constraints and self-loop splitting,
  /// which both read them; patches before the patch graph, which uses their neighbour lists;
  /// segment placement before tracks; self-loops are rejoined only after their pieces got tracks.
  /// </summary>
  public override void ApplyLayout(LayoutGraph graph)
  {
    //check data provider for correctness
    if(RouteScope == (sbyte) Scope.RouteAffectedEdges)
    {
      // The check comes before any change, so a missing provider throws InvalidOperationException
      // with the graph untouched.
      object key = AffectedEdgesKey;

      if(graph.GetDataProvider(key) == null)
        throw new InvalidOperationException("No DataProvider " + key + " registered with graph!");
    }
    else if(RouteScope == (sbyte) Scope.RouteEdgesAtAffectedNodes)
    {
      object key = AffectedNodesKey;

      if(graph.GetDataProvider(key) == null)
        throw new InvalidOperationException("No DataProvider " + key + " registered with graph!");
    }
    ILayoutAlgorithm coreLayout = CoreLayout;

    if(coreLayout != null)
      coreLayout.ApplyLayout(graph);
    // Nothing to route without edges; the core layout has still been applied.
    if(graph.EdgeCount == 0)
      return;

    this.graph = graph;
    // Every edge gets a fresh record before anything reads or sets flags on it.
    edgeInfos = graph.CreateEdgeMap();
    {
      IEdgeCursor edgeCursor = graph.GetEdgeCursor();

      while(edgeCursor.Ok)
      {
        edgeInfos.Set(edgeCursor.Edge, new EdgeRouteInfo(edgeCursor.Edge));
        edgeCursor.Next();
      }
    }
    ApplyPortConstraints();
    // The maps below belong to the constraint graph, which is cleared per side but kept for the
    // whole call.
    constraintGraph = new Graph();
    nodeStates = constraintGraph.CreateNodeMap();
    processedNodes = constraintGraph.CreateNodeMap();
    processedEdges = constraintGraph.CreateEdgeMap();
    lineSegmentMap = new LineSegmentDataProvider();
    ignoredEdges = graph.CreateEdgeMap();
    // Runs before the sweep, so the patches are computed on the graph that already holds the dummy
    // nodes and the split edges.
    ConvertSelfLoops(graph);
    ComputePatches();
    BuildPatchGraph();
    RouteEdges();
    // Affected-edges scope rearranges only nodes touching an affected edge, affected-nodes scope
    // only flagged nodes, and any other value every node.
    if(RouteScope == (sbyte) Scope.RouteAffectedEdges)
      AssignSelectedNodeTracks();
    else if(RouteScope == (sbyte) Scope.RouteEdgesAtAffectedNodes)
      AssignFlaggedTracks();
    else
      AssignTracks();
    // Rejoins the split self-loops, then frees the edge maps made for this call.
    RestoreSelfLoops();
    graph.DisposeEdgeMap(ignoredEdges);
    graph.DisposeEdgeMap(edgeInfos);
    patchToNode = null;
    nodeInfos = null;
    patchNodes = null;
    patchNeighbors = null;
    nodeInfos = null;
    horizontalPatches = null;
    verticalPatches = null;
    nodeToPatch = null;
  }

  public virtual void SetRouteScope(Scope scope)
  {
    RouteScope = (sbyte)scope;
  }

  /// <summary>
  /// A strong port constraint at an end sets that end's secondary flag. Flagged ends are skipped by
  /// ArrangeSide and block their track in ComputeDirectionEntries.
  /// </summary>
  private void ApplyPortConstraints()
  {
    IEdgeCursor edgeCursor = graph.GetEdgeCursor();

    while(edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(edge);
      PortConstraint sourceConstraint = PortConstraint.GetSPC(graph, edge);
      PortConstraint targetConstraint = PortConstraint.GetTPC(graph, edge);

      if(sourceConstraint != null && sourceConstraint.Strong)
        info.SetSecondaryFlag(true, true);
      if(targetConstraint != null && targetConstraint.Strong)
        info.SetSecondaryFlag(false, true);
      // For an edge without bends and exactly one strong end, the other end gets the primary flag:
      // MoveEdgeEnd on a bendless edge also moves the opposite end point, so moving the free end
      // would drag the fixed one along.
      if(graph.GetPointList(edge).Count == 0 && info.GetSecondaryFlag(true) && !info.GetSecondaryFlag(false))
        info.SetPrimaryFlag(false, true);
      else if(graph.GetPointList(edge).Count == 0 && !info.GetSecondaryFlag(true) && info.GetSecondaryFlag(false))
        info.SetPrimaryFlag(true, true);

      edgeCursor.Next();
    }
  }

  /// <summary>
  /// Cycles the four side codes 1 to 4 to 2 to 8 and back to 1, so four calls return the input; any
  /// other code throws ArgumentException carrying the value.
  /// </summary>
  internal virtual sbyte RotateSide(sbyte side)
  {
    switch(side)
    {
      case 8:
        return 1;
      case 1:
        return 4;
      case 2:
        return 8;
      case 4:
        return 2;
      default:
        throw new ArgumentException(side.ToString());
    }
  }

  /// <summary>
  /// One node per patch whose start and end coordinates differ, horizontal patches first, then
  /// vertical ones. Edges are added only while walking vertical patches, to each listed neighbour
  /// whose rectangle intersects and which already has a node, so every non-degenerate horizontal
  /// neighbour qualifies but a vertical neighbour only if it came earlier in the list.
  /// </summary>
  private void BuildPatchGraph()
  {
    Graph patchGraph = new Graph();

    if(nodeToPatch != null)
      patchGraph.DisposeNodeMap(nodeToPatch);

    nodeToPatch = patchGraph.CreateNodeMap();
    patchToNode = new RouteSegmentDataProvider();

    {
      ICursor horizontalCursor = horizontalPatches.Cursor();

      while(horizontalCursor.Ok)
      {
        RoutingPatch patch = (RoutingPatch)horizontalCursor.Current;

        if(patch.GetStartCoordinate() != patch.GetEndCoordinate())
        {
          Node patchNode = patchGraph.CreateNode();

          patchToNode.SetValue(patch, patchNode);
          nodeToPatch.Set(patchNode, patch);
        }
        horizontalCursor.Next();
      }
    }
    {
      ICursor verticalCursor = verticalPatches.Cursor();

      while(verticalCursor.Ok)
      {
        RoutingPatch patch = (RoutingPatch)verticalCursor.Current;

        if(patch.GetStartCoordinate() != patch.GetEndCoordinate())
        {
          Node patchNode = patchGraph.CreateNode();

          patchToNode.SetValue(patch, patchNode);
          nodeToPatch.Set(patchNode, patch);

          // Width and height are the coordinate differences between end and start point, used only
          // for the intersection test below.
          Rectangle2D bounds = new Rectangle2D(patch.startPoint.X, patch.startPoint.Y,
                                               patch.endPoint.X - patch.startPoint.X, patch.endPoint.Y - patch.startPoint.Y);
          ICursor neighborCursor = ((YList)patchNeighbors.Get(patch)).Cursor();

          while(neighborCursor.Ok)
          {
            RoutingPatch neighbor = (RoutingPatch)neighborCursor.Current;

            if(neighbor.GetStartCoordinate() != neighbor.GetEndCoordinate())
            {
              Rectangle2D neighborBounds = new Rectangle2D(neighbor.startPoint.X, neighbor.startPoint.Y,
                                                           neighbor.endPoint.X - neighbor.startPoint.X, neighbor.endPoint.Y - neighbor.startPoint.Y);

              // A neighbour that has no node yet returns null here and is skipped.
              if((Node)patchToNode.Get(neighbor) != null && bounds.Intersects(neighborBounds))
                patchGraph.CreateEdge(patchNode, (Node)patchToNode.Get(neighbor));
            }
            neighborCursor.Next();
          }
        }
        verticalCursor.Next();
      }
    }
  }

  /// <summary>
  /// Runs the orthogonal sweep and keeps its patch lists and lookup tables. With fixed spacing the
  /// sweep gets a fixed halo of five times MinimumDistance, 50 for a distance of 10, and a halo of
  /// 0.5; otherwise the halo equals TrackSpacing.
  /// </summary>
  private void ComputePatches()
  {
    OrthogonalSweepline sweepline = new OrthogonalSweepline(graph, new EdgeList());

    if(UseFixedSpacing)
    {
      sweepline.FixedHalo = 5 * MinimumDistance;
      sweepline.Halo = 0.5;
    }
    else
      sweepline.Halo = TrackSpacing;
    sweepline.UseTurnPatches = true;
    sweepline.Mode = 8;
    sweepline.RunSweep();
    verticalPatches = sweepline.VerticalPatches;
    horizontalPatches = sweepline.HorizontalPatches;
    patchNodes = sweepline.PatchNodes;
    nodeInfos = sweepline.NodeInfos;
    patchNeighbors = sweepline.PatchNeighbors;
  }

  /// <summary>
  /// Accepts "TT" for TrackTiling and "addS" for AddSpareTracks; it returns true only for one of
  /// these keys with a boxed bool value, and otherwise changes nothing and returns false.
  /// </summary>
  internal virtual bool TrySetOption(string key, object val)
  {
    bool ret = false;

    if(key.Equals("TT"))
    {
      if(val is bool?)
      {
        TrackTiling = LangSupport.ConvertToBoolean(((bool?)val));
        ret = true;
      }
    }
    else if(key.Equals("addS"))
      if(val is bool?)
      {
        AddSpareTracks = LangSupport.ConvertToBoolean(((bool?)val));
        ret = true;
      }

    return ret;
  }

  /// <summary>
  /// Places each edge not already ignored into patches; edges that fail become ignored and track
  /// assignment then skips them.
  /// </summary>
  internal virtual void RouteEdges()
  {
    IEdgeCursor edgeCursor = graph.GetEdgeCursor();

    while(edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;

      if(!ignoredEdges.GetBool(edge))
        AssignEdgeToPatches(edge);
      edgeCursor.Next();
    }
  }

  /// <summary>
  /// Walks the path segment by segment: the first segment's patch comes from the sweeps on the
  /// source's side, each later one from the patch-graph neighbours of the previous patch. Each
  /// placed segment becomes an interval in its sweep and is recorded in lineSegmentMap and in the
  /// edge's segment list, which later code reads in path order.
  /// </summary>
  private void AssignEdgeToPatches(Edge edge)
  {
    Node source = edge.Source;
    EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(edge);

    // Edges without a record get one here so the lookups below never see null.
    if(info == null)
    {
      info = new EdgeRouteInfo(edge);
      edgeInfos.Set(edge, info);
    }

    ILineSegmentCursor segmentCursor = graph.GetPath(edge).LineSegments();
    LineSegment segment = segmentCursor.LineSegment;
    YPoint start = segment.FirstEndPoint;
    YPoint end = segment.SecondEndPoint;

    // A first segment with both ends inside the source box never leaves the node, so the edge is
    // left out.
    if(graph.GetBoundingBox(source).Contains(start) && graph.GetBoundingBox(source).Contains(end))
    {
      ignoredEdges.SetBool(edge, true);
      return;
    }

    SegmentSweep sweep = FindFirstPatch(edge, start, end, source);

    if(sweep == null)
    {
      ignoredEdges.SetBool(edge, true);
      return;
    }
    // A vertical sweep gets the track at start.X and the run from start.Y to end.Y; a horizontal
    // sweep gets the track at start.Y and the run along X.
    if(sweep.IsVertical())
      sweep.AddInterval(edge, start.X, start.Y, end.Y);
    else
      sweep.AddInterval(edge, start.Y, start.X, end.X);
    lineSegmentMap.SetValue(segment, sweep);
    info.AddSegment(segment);
    segmentCursor.Next();

    while(segmentCursor.Ok)
    {
      LineSegment nextSegment = segmentCursor.LineSegment;
      start = nextSegment.FirstEndPoint;
      end = nextSegment.SecondEndPoint;
      SegmentSweep nextSweep = FindNextPatch(edge, start, end, sweep);

      // One segment without a patch drops the whole edge from lane assignment.
      if(nextSweep == null)
      {
        ignoredEdges.SetBool(edge, true);
        return;
      }

      if(nextSweep.IsVertical())
        nextSweep.AddInterval(edge, start.X, start.Y, end.Y);
      else
        nextSweep.AddInterval(edge, start.Y, start.X, end.X);
      lineSegmentMap.SetValue(nextSegment, nextSweep);
      info.AddSegment(nextSegment);
      sweep = nextSweep;
      segmentCursor.Next();
    }
  }

  /// <summary>
  /// GetSideIndex picks the bucket through the codes 1, 2, 8, 4: index 0 north, 1 south, 2 west, 3
  /// east. North and south sweeps are matched on start.X, west and east on start.Y, and the first
  /// sweep whose range holds the coordinate wins, closed at its start and open at its end. Example:
  /// ranges 100 to 120 and 120 to 140 with start.X 120 give the second. Returns null for a segment
  /// that is not axis-parallel or if no range fits.
  /// </summary>
  private SegmentSweep FindFirstPatch(Edge edge, YPoint start, YPoint end, Node node)
  {
    sbyte[] sides = new sbyte[] { 1, 2, 8, 4 };
    SegmentSweep result = null;
    PortSideBuckets buckets = (PortSideBuckets)nodeInfos.Get(node);

    int sideIndex = GetSideIndex(node, start, end);
    if(sideIndex == -9)
      return null;

    YList candidates = null;
    double coordinate = 0;
    bool found;

    switch(sides[sideIndex])
    {
      case 8:
        candidates = buckets.west;
        coordinate = start.Y;
        break;
      case 1:
        candidates = buckets.north;
        coordinate = start.X;
        break;
      case 2:
        candidates = buckets.south;
        coordinate = start.X;
        break;
      case 4:
        candidates = buckets.east;
        coordinate = start.Y;
        break;
    }

    found = false;
    ICursor cursor = candidates.Cursor();

    while(cursor.Ok)
    {
      if(found)
        break;

      SegmentSweep candidate = (SegmentSweep)cursor.Current;

      if((coordinate >= candidate.GetStartCoordinate()) && (coordinate < candidate.GetEndCoordinate()))
      {
        found = true;
        result = candidate;
      }

      cursor.Next();
    }

    return result;
  }

  /// <summary>
  /// The next segment runs across the previous patch, so it is matched on start.Y after a vertical
  /// patch and start.X after a horizontal one; the first patch-graph neighbour whose half-open
  /// range holds the value is returned, or null.
  /// </summary>
  private SegmentSweep FindNextPatch(Edge edge, YPoint start, YPoint end, SegmentSweep previous)
  {
    SegmentSweep result = null;
    Node patchNode = (Node)patchToNode.Get(previous);
    double coordinate = previous.IsVertical() ? start.Y : start.X;
    bool found = false;
    IEdgeCursor edgeCursor = patchNode.GetEdgeCursor();

    while(edgeCursor.Ok)
    {
      if(found)
        break;

      SegmentSweep candidate = (SegmentSweep)nodeToPatch.Get(edgeCursor.Edge.Opposite(patchNode));

      if((coordinate >= candidate.GetStartCoordinate()) && (coordinate < candidate.GetEndCoordinate()))
      {
        found = true;
        result = candidate;
      }
      edgeCursor.Next();
    }

    return result;
  }

  // Returns -9 if there is no orthogonal direction.
  private int GetSideIndex(Node node, YPoint start, YPoint end)
  {
    int index;

    // Vertical within EPSILON: 0 if end.Y is at most the node's centre Y, else 1; horizontal: 2 if
    // end.X is at most the centre X, else 3. Example: node Y 100, height 40, centre 120; a
    // vertical segment ending at Y 60 gives 0.
    if(Math.Abs(start.X - end.X) < EPSILON)
    {
      double centerY = graph.GetY(node) + graph.GetHeight(node) / 2.0;
      index = end.Y <= centerY ? 0 : 1;
    }
    else if(Math.Abs(start.Y - end.Y) < EPSILON)
    {
      double centerX = graph.GetX(node) + graph.GetWidth(node) / 2.0;
      index = end.X <= centerX ? 2 : 3;
    }
    else
      index = -9;
    return index;
  }

  /// <summary>
  /// Handles node sides graph-wide: each node's NodeSideSequence orders its four sides by edge
  /// count, the queue key is the negated count of the current side, and after each ArrangeSide the
  /// node is re-keyed with its next side or popped once that side is empty or all four are done.
  /// Sides come in non-increasing count order, so an empty side means the rest are empty as well.
  /// </summary>
  internal virtual void AssignTracks()
  {
    Node node;
    NodeIndexedQueue queue = new NodeIndexedQueue(graph);
    sideSequences = graph.CreateNodeMap();
    int count;
    INodeCursor nodeCursor = graph.GetNodeCursor();

    while(nodeCursor.Ok)
    {
      node = nodeCursor.Node;
      NodeSideSequence sequence = new NodeSideSequence(this, node, null);
      sideSequences.Set(node, sequence);
      count = sequence.GetCurrentEdges().Count;
      if(count > 0)
        queue.Assign(node, -count);
      nodeCursor.Next();
    }
    while(!queue.IsReady())
    {
      node = queue.Head();
      NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
      ArrangeSide(node, sequence.GetCurrentEdges());
      // The constraint graph holds one side only; clearing it keeps slot and edge nodes of
      // different sides apart.
      constraintGraph.Clear();
      if(sequence.AdvanceSide())
      {
        count = sequence.GetCurrentEdges().Count;
        if(count > 0)
          queue.ChangeKey(node, -count);
        else
          queue.Pop();
      }
      else
        queue.Pop();
    }
    // Track tiling repeats the pass: each bucket's entries for the direction ArrangeSide uses on
    // that side are cleared, north and west descending, south and east ascending, and the
    // sequences restart so the second pass rebuilds slots from the routes the first pass produced.
    if(TrackTiling)
    {
      INodeCursor tilingCursor = graph.GetNodeCursor();

      while(tilingCursor.Ok)
      {
        node = tilingCursor.Node;
        PortSideBuckets buckets = (PortSideBuckets)nodeInfos.Get(node);
        ICursor cursor = buckets.north.Cursor();

        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(false);
          cursor.Next();
        }
        cursor = buckets.south.Cursor();
        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(true);
          cursor.Next();
        }
        cursor = buckets.west.Cursor();
        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(false);
          cursor.Next();
        }
        cursor = buckets.east.Cursor();
        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(true);
          cursor.Next();
        }
        NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
        sequence.ResetSideIndex();
        count = sequence.GetCurrentEdges().Count;
        if(count > 0)
          queue.Assign(node, -count);
        tilingCursor.Next();
      }
      while(!queue.IsReady())
      {
        node = queue.Head();
        NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
        ArrangeSide(node, sequence.GetCurrentEdges());
        constraintGraph.Clear();
        if(sequence.AdvanceSide())
        {
          count = sequence.GetCurrentEdges().Count;
          if(count > 0)
            queue.ChangeKey(node, -count);
          else
            queue.Pop();
        }
        else
          queue.Pop();
      }
    }
    // sideSequences is disposed here, so it is valid only within this call.
    graph.DisposeNodeMap(sideSequences);
    queue.Reset();
  }

  /// <summary>
  /// A self-loop whose point list holds at least five points is split where the list's first point
  /// stands after two Pop calls: a 1x1 dummy node is centred there, a new edge from the source to
  /// the dummy takes the two popped points plus that shared point, and the loop is reattached from
  /// the dummy to its target with the remaining points, which still begin at the shared point.
  /// </summary>
  internal virtual void ConvertSelfLoops(LayoutGraph layoutGraph)
  {
    SelfLoopNodeSet = new HashSet();
    selfLoopNodes = new ObjectArrayList();
    IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();

    while(edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;

      if(edge.SelfLoop)
      {
        YList path = layoutGraph.GetPathList(edge);

        if(path.Count >= 5)
        {
          YList tail = new YList();
          tail.Add(path.Pop());
          tail.Add(path.Pop());
          tail.Add(path.First);
          Node dummy = layoutGraph.CreateNode();
          layoutGraph.SetSize(dummy, 1d, 1d);
          layoutGraph.SetCenter(dummy, (YPoint)path.First);
          Edge dummyEdge = layoutGraph.CreateEdge(edge.Source, dummy);
          EdgeRouteInfo info = new EdgeRouteInfo(dummyEdge);

          // The new edge copies both end flags of the loop, so a port-constrained end keeps its
          // protection on the piece that now holds it.
          if(((EdgeRouteInfo)edgeInfos.Get(edge)).GetSecondaryFlag(true))
            info.SetSecondaryFlag(true, true);
          if(((EdgeRouteInfo)edgeInfos.Get(edge)).GetSecondaryFlag(false))
            info.SetSecondaryFlag(false, true);
          edgeInfos.Set(dummyEdge, info);
          layoutGraph.SetPath(dummyEdge, tail);
          layoutGraph.ChangeEdge(edge, dummy, edge.Target);
          layoutGraph.SetPath(edge, path);
          // The set keeps a dummy from being listed twice; the list keeps creation order for
          // RestoreSelfLoops.
          if(CollectionExtensions.TryAdd<object>(SelfLoopNodeSet, dummy))
            selfLoopNodes.Add(dummy);
        }
      }
      edgeCursor.Next();
    }
  }

  /// <summary>
  /// Undoes ConvertSelfLoops for each dummy: the in-edge's last point is the shared point that also
  /// starts the loop's own path, so it is dropped before the loop's points are appended; the loop
  /// then runs from the in-edge's source again, the helper edge and dummy go, and the joined list
  /// becomes the loop's path.
  /// </summary>
  internal virtual void RestoreSelfLoops()
  {
    IToggleable iterator = CollectionExtensions.AsIterator<object>(selfLoopNodes);

    while(iterator.IsEnabled())
    {
      Node dummy = (Node)iterator.GetValue();
      Edge outEdge = dummy.FirstOutEdge;
      Edge inEdge = dummy.FirstInEdge;
      YList outPath = graph.GetPathList(outEdge);
      YList inPath = graph.GetPathList(inEdge);

      inPath.PopLast();
      inPath.Splice(outPath);
      graph.RemoveEdge(inEdge);
      graph.ChangeEdge(outEdge, inEdge.Source, outEdge.Target);
      graph.RemoveNode(dummy);
      graph.SetPath(outEdge, inPath);
    }
    SelfLoopNodeSet = null;
    selfLoopNodes = null;
  }

  /// <summary>
  /// Same side-by-side pass as AssignTracks, limited to nodes the affected-nodes provider flags;
  /// other nodes get no sequence and are neither arranged nor tiled.
  /// </summary>
  internal virtual void AssignFlaggedTracks()
  {
    Node node;
    NodeIndexedQueue queue = new NodeIndexedQueue(graph);
    sideSequences = graph.CreateNodeMap();
    int count;
    IDataProvider affectedNodes = graph.GetDataProvider(AffectedNodesKey);
    INodeCursor nodeCursor = graph.GetNodeCursor();

    while(nodeCursor.Ok)
    {
      node = nodeCursor.Node;
      if(affectedNodes.GetBool(node))
      {
        NodeSideSequence sequence = new NodeSideSequence(this, node, null);
        sideSequences.Set(node, sequence);
        count = sequence.GetCurrentEdges().Count;
        if(count > 0)
          queue.Assign(node, -count);
      }
      nodeCursor.Next();
    }
    while(!queue.IsReady())
    {
      node = queue.Head();
      NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
      ArrangeSide(node, sequence.GetCurrentEdges());
      constraintGraph.Clear();
      if(sequence.AdvanceSide())
      {
        count = sequence.GetCurrentEdges().Count;
        if(count > 0)
          queue.ChangeKey(node, -count);
        else
          queue.Pop();
      }
      else
        queue.Pop();
    }
    if(TrackTiling)
    {
      INodeCursor tilingCursor = graph.GetNodeCursor();

      while(tilingCursor.Ok)
      {
        node = tilingCursor.Node;
        if(affectedNodes.GetBool(node))
        {
          PortSideBuckets buckets = (PortSideBuckets)nodeInfos.Get(node);
          ICursor cursor = buckets.north.Cursor();

          while(cursor.Ok)
          {
            ((SegmentSweep)cursor.Current).ClearDirection(false);
            cursor.Next();
          }
          cursor = buckets.south.Cursor();
          while(cursor.Ok)
          {
            ((SegmentSweep)cursor.Current).ClearDirection(true);
            cursor.Next();
          }
          cursor = buckets.west.Cursor();
          while(cursor.Ok)
          {
            ((SegmentSweep)cursor.Current).ClearDirection(false);
            cursor.Next();
          }
          cursor = buckets.east.Cursor();
          while(cursor.Ok)
          {
            ((SegmentSweep)cursor.Current).ClearDirection(true);
            cursor.Next();
          }
          NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
          sequence.ResetSideIndex();
          count = sequence.GetCurrentEdges().Count;
          if(count > 0)
            queue.Assign(node, -count);
        }
        tilingCursor.Next();
      }
      while(!queue.IsReady())
      {
        node = queue.Head();
        NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
        ArrangeSide(node, sequence.GetCurrentEdges());
        constraintGraph.Clear();
        if(sequence.AdvanceSide())
        {
          count = sequence.GetCurrentEdges().Count;
          if(count > 0)
            queue.ChangeKey(node, -count);
          else
            queue.Pop();
        }
        else
          queue.Pop();
      }
    }
    graph.DisposeNodeMap(sideSequences);
    queue.Reset();
  }

  /// <summary>
  /// Arranges only nodes incident to an affected edge that was not ignored. Their sequences use the
  /// affected-edges provider, so a side keeps all its edges only if at least one of them is
  /// affected, and the other sides are emptied.
  /// </summary>
  internal virtual void AssignSelectedNodeTracks()
  {
    NodeList selectedNodes = new NodeList();
    IDataProvider affectedEdges = graph.GetDataProvider(AffectedEdgesKey);
    INodeMap marked = graph.CreateNodeMap();
    INodeCursor selectionCursor = graph.GetNodeCursor();

    while(selectionCursor.Ok)
    {
      Node candidate = selectionCursor.Node;
      IEdgeCursor edgeCursor = candidate.GetEdgeCursor();

      while(edgeCursor.Ok)
      {
        Edge edge = edgeCursor.Edge;

        // The marked map stops a node from being collected twice, and the break ends its scan once
        // it qualifies.
        if(!ignoredEdges.GetBool(edge) && affectedEdges.GetBool(edge) && !marked.GetBool(candidate))
        {
          selectedNodes.Add(candidate);
          marked.SetBool(candidate, true);
          break;
        }
        edgeCursor.Next();
      }
      selectionCursor.Next();
    }
    graph.DisposeNodeMap(marked);

    Node node;
    NodeIndexedQueue queue = new NodeIndexedQueue(graph);
    sideSequences = graph.CreateNodeMap();
    int count;
    INodeCursor nodeCursor = selectedNodes.Nodes();

    while(nodeCursor.Ok)
    {
      node = nodeCursor.Node;
      NodeSideSequence sequence = new NodeSideSequence(this, node, affectedEdges);
      sideSequences.Set(node, sequence);
      count = sequence.GetCurrentEdges().Count;
      if(count > 0)
        queue.Assign(node, -count);
      nodeCursor.Next();
    }
    while(!queue.IsReady())
    {
      node = queue.Head();
      NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
      ArrangeSide(node, sequence.GetCurrentEdges());
      constraintGraph.Clear();
      if(sequence.AdvanceSide())
      {
        count = sequence.GetCurrentEdges().Count;
        if(count > 0)
          queue.ChangeKey(node, -count);
        else
          queue.Pop();
      }
      else
        queue.Pop();
    }
    if(TrackTiling)
    {
      INodeCursor tilingCursor = selectedNodes.Nodes();

      while(tilingCursor.Ok)
      {
        node = tilingCursor.Node;
        PortSideBuckets buckets = (PortSideBuckets)nodeInfos.Get(node);
        ICursor cursor = buckets.north.Cursor();

        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(false);
          cursor.Next();
        }
        cursor = buckets.south.Cursor();
        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(true);
          cursor.Next();
        }
        cursor = buckets.west.Cursor();
        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(false);
          cursor.Next();
        }
        cursor = buckets.east.Cursor();
        while(cursor.Ok)
        {
          ((SegmentSweep)cursor.Current).ClearDirection(true);
          cursor.Next();
        }
        NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
        sequence.ResetSideIndex();
        count = sequence.GetCurrentEdges().Count;
        if(count > 0)
          queue.Assign(node, -count);
        tilingCursor.Next();
      }
      while(!queue.IsReady())
      {
        node = queue.Head();
        NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
        ArrangeSide(node, sequence.GetCurrentEdges());
        constraintGraph.Clear();
        if(sequence.AdvanceSide())
        {
          count = sequence.GetCurrentEdges().Count;
          if(count > 0)
            queue.ChangeKey(node, -count);
          else
            queue.Pop();
        }
        else
          queue.Pop();
      }
    }
    graph.DisposeNodeMap(sideSequences);
    queue.Reset();
  }

  /// <summary>
  /// Builds the constraint graph for one side. Slot nodes come first: each direction entry of each
  /// sweep on the side becomes a node holding the sweep, the entry's track and its free length.
  /// Edge nodes follow, one per edge end without flags that is neither marked nor ignored, holding
  /// the length the end needs. Links join each edge node to slots it could take, and
  /// ResolveConstraints then matches them.
  /// </summary>
  private void ArrangeSide(Node node, EdgeList edges)
  {
    // A single edge has nothing to share a side with.
    if(edges.Count < 2)
      return;
    EdgeEndComparer endComparer = new EdgeEndComparer(graph, node);
    edges.Sort(endComparer);
    NodeSideSequence sequence = (NodeSideSequence)sideSequences.Get(node);
    sbyte[] sides = new sbyte[] { 1, 2, 8, 4 };
    PortSideBuckets buckets = (PortSideBuckets)nodeInfos.Get(node);
    YList sweeps = null;
    bool ascending = false;

    // West and north are handled descending, south and east ascending; the same flag selects the
    // sweeps' direction lists and which end of a run counts as the exit.
    switch(sides[sequence.GetCurrentSide()])
    {
      case 8:
        sweeps = buckets.west;
        ascending = false;
        break;
      case 1:
        sweeps = buckets.north;
        ascending = false;
        break;
      case 2:
        sweeps = buckets.south;
        ascending = true;
        break;
      case 4:
        sweeps = buckets.east;
        ascending = true;
        break;
    }
    PointDistanceComparer distanceComparer = new PointDistanceComparer(graph.GetLocation(node));
    // Sorting reorders the node's bucket list itself, with a comparer built from the node's
    // location; slot creation below follows that order.
    sweeps.Sort(distanceComparer);
    PrepareSweeps(sweeps, ascending);

    NodeState previous = null;
    ICursor sweepCursor = sweeps.Cursor();

    while(sweepCursor.Ok)
    {
      SegmentSweep sweep = (SegmentSweep)sweepCursor.Current;
      YList entries = sweep.GetDirectionList(ascending);

      if(entries != null)
      {
        ICursor entryCursor = entries.Cursor();

        while(entryCursor.Ok)
        {
          SegmentSweep.BoundEntry entry = (SegmentSweep.BoundEntry)entryCursor.Current;
          Node segmentNode = constraintGraph.CreateNode();

          entry.targetNode = segmentNode;
          // Each slot state's parent is the next slot node created, so a slot's parent chain lists
          // every slot made after it, across sweeps in sorted order.
          if(previous != null)
            previous.SetParent(segmentNode);
          NodeState state = new NodeState();
          state.IsSegment = true;
          state.SetEdge(new SegmentEntry(sweep, entry.Position));
          state.SetPosition(entry.Limit);
          nodeStates.Set(segmentNode, state);
          previous = state;
          entryCursor.Next();
        }
      }
      sweepCursor.Next();
    }
    // Edge nodes start their own chain in the same way.
    previous = null;
    IEdgeCursor edgeCursor = edges.Edges();

    while(edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      bool atSource = edge.Source == node;
      EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(edge);

      if(!info.GetSecondaryFlag(atSource) && !info.GetPrimaryFlag(atSource) && !info.IsMarked && !ignoredEdges.GetBool(edge))
      {
        Node edgeNode = constraintGraph.CreateNode();
        info.Node = edgeNode;
        if(previous != null)
          previous.SetParent(edgeNode);
        NodeState state = new NodeState();
        previous = state;
        state.IsSegment = false;
        state.SetEdge(edge);
        nodeStates.Set(edgeNode, state);

        ICursor segmentCursor = info.SegmentCursor;
        if(atSource)
          segmentCursor.ToFirst();
        else
          segmentCursor.ToLast();
        LineSegment segment = (LineSegment)segmentCursor.Current;
        SegmentSweep sweep = (SegmentSweep)lineSegmentMap.Get(segment);
        double exitSide = ascending ? sweep.GetCrossStartCoordinate() : sweep.GetCrossEndCoordinate();
        double minCoord, maxCoord, offset;

        if(sweep.IsVertical())
        {
          minCoord = Math.Min(segment.FirstEndPoint.Y, segment.SecondEndPoint.Y);
          maxCoord = Math.Max(segment.FirstEndPoint.Y, segment.SecondEndPoint.Y);
          offset = segment.FirstEndPoint.X;
        }
        else
        {
          minCoord = Math.Min(segment.FirstEndPoint.X, segment.SecondEndPoint.X);
          maxCoord = Math.Max(segment.FirstEndPoint.X, segment.SecondEndPoint.X);
          offset = segment.FirstEndPoint.Y;
        }
        // The needed length runs from the sweep's exit end to the far end of the end segment.
        // Example: ascending vertical sweep with cross start 200 and a segment from Y 200 to 260
        // gives 60. A one-segment edge needs the sweep's width instead.
        if(ascending)
          minCoord = exitSide;
        else
          maxCoord = exitSide;
        if(segmentCursor.Size == 1)
          state.Position = sweep.GetWidth();
        else
          state.Position = maxCoord - minCoord;
        // Links to slots on the edge's own sweep: its current track always, any other slot whose
        // free length reaches the needed length.
        LinkSegmentNode(edgeNode, sweep, state.Position, ascending, offset);
      }
      edgeCursor.Next();
    }

    YList candidates = null;
    INodeCursor nodeCursor = constraintGraph.GetNodeCursor();

    while(nodeCursor.Ok)
    {
      Node constraintNode = nodeCursor.Node;
      NodeState state = (NodeState)nodeStates.Get(constraintNode);

      if(!state.IsSegment)
      {
        Edge edge = (Edge)state.GetEdge();

        // A two-point path is a straight edge and may move to an equal-width lane between the same
        // two nodes; a bent edge may move to lanes that also neighbour the patch of its next
        // segment.
        if(graph.GetPathList(edge).Count == 2)
          candidates = FindParallelPatches(node, edge, sweeps);
        else
          candidates = FindAdjacentPatches(node, edge, sweeps);
        ICursor candidateCursor = candidates.Cursor();

        while(candidateCursor.Ok)
        {
          SegmentSweep candidate = (SegmentSweep)candidateCursor.Current;
          LinkEdgeNode(constraintNode, candidate, state.Position, ascending);
          candidateCursor.Next();
        }
      }
      nodeCursor.Next();
    }
    if(!constraintGraph.Empty)
      ResolveConstraints(node, edges, ascending);
  }

  /// <summary>
  /// Matches edge nodes to slot nodes so each matched edge gets a slot at least as long as it
  /// needs. In the profile, each key is a needed length, Count the unmatched edge ends needing
  /// exactly it and Below the slots whose free length reaches it. Slots are walked first to settle
  /// edges with a single option; then each remaining edge node picks a candidate slot that keeps
  /// the profile feasible and leaves room in later slots; the last pass moves matched edges onto
  /// their tracks.
  /// </summary>
  private void ResolveConstraints(Node node, EdgeList edges, bool ascending)
  {
    Node current;
    NodeState state = null;
    profile = new YList();
    INodeCursor cursor = constraintGraph.GetNodeCursor();
    NodeState first = (NodeState)nodeStates.Get(cursor.Node);

    // Slot nodes are created first, so an edge node in front means there are no slots and nothing
    // can move.
    if(!first.IsSegment)
      return;

    // limit is the farthest slot track taken so far; candidate scans may stop once they reach it.
    double limit = ((SegmentEntry)first.GetEdge()).Offset;

    // Edge nodes follow all slot nodes, so skipping slots leaves the cursor on the first edge
    // node, and from there every needed length enters the profile.
    while(cursor.Ok && ((NodeState)nodeStates.Get(cursor.Current)).IsSegment)
      cursor.Next();
    while(cursor.Ok)
    {
      current = cursor.Node;
      state = (NodeState)nodeStates.Get(current);
      AddProfileEntry(profile, state.GetPosition());
      cursor.Next();
    }
    cursor.ToFirst();

    bool done = false;

    while(cursor.Ok)
    {
      if(done)
        break;
      current = cursor.Node;
      state = (NodeState)nodeStates.Get(current);
      if(state.IsSegment)
      {
        // Each slot counts itself in Below for every length it can hold.
        IncrementProfileRange(profile, state.GetPosition());
        bool linked = false;
        IEdgeCursor edgeCursor = current.GetEdgeCursor();

        while(edgeCursor.Ok)
        {
          if(linked)
            break;
          Edge edge = edgeCursor.Edge;
          Node opposite = edge.Opposite(current);

          // An edge node with a single link has no other choice, so it is matched to this slot at
          // once.
          if(opposite.Degree == 1)
          {
            NodeState oppositeState = (NodeState)nodeStates.Get(opposite);
            RemoveProfileEntry(profile, state.GetPosition(), oppositeState.GetPosition());
            processedEdges.SetBool(edge, true);
            processedNodes.SetBool(opposite, true);
            linked = true;
          }
          edgeCursor.Next();
        }
        // The slot is taken, so its links to other edge nodes are removed.
        if(linked)
        {
          IEdgeCursor removeCursor = current.GetEdgeCursor();

          while(removeCursor.Ok)
          {
            Edge edge = removeCursor.Edge;
            if(!processedEdges.GetBool(edge))
              constraintGraph.RemoveEdge(edge);
            removeCursor.Next();
          }
          processedNodes.SetBool(current, true);
        }
        cursor.Next();
      }
      else
        done = true;
    }

    NodeList leaves = new NodeList();
    Node partner = null;
    NodeState partnerState = null;
    Edge chosen = null;

    while(cursor.Ok)
    {
      current = cursor.Node;
      state = (NodeState)nodeStates.Get(current);
      if(!processedNodes.GetBool(current))
      {
        EdgeList candidates = new EdgeList();
        // Candidate slots are sorted with OppositeValueComparer over the node states; the tracker
        // starts with the needed lengths of all later unprocessed edge nodes in the chain.
        OppositeValueComparer valueComparer = new OppositeValueComparer(current, nodeStates);
        EdgeList sorted = new EdgeList(current.GetEdgeCursor());
        sorted.Sort(valueComparer);
        bool removable = false;
        bool stop = false;
        ProfileTracker tracker = new ProfileTracker(this);
        tracker.AddChainOffsets(current);
        IEdgeCursor sortedCursor = sorted.Edges();

        while(sortedCursor.Ok)
        {
          if(stop)
            break;
          Edge candidate = sortedCursor.Edge;
          partner = candidate.Opposite(current);
          partnerState = (NodeState)nodeStates.Get(partner);
          double partnerOffset = ((SegmentEntry)partnerState.GetEdge()).Offset;

          // CanRemove tests whether taking this slot still lets every unmatched edge fit
          // somewhere.
          if(!processedNodes.GetBool(current) && CanRemove(profile, partnerState.GetPosition(), state.GetPosition()))
            candidates.Add(candidate);
          // The scan stops after the first slot at or beyond limit, but only once at least one
          // candidate has been found.
          if((stop = partnerOffset >= limit) && candidates.IsEmpty())
            stop = false;
          sortedCursor.Next();
        }
        chosen = null;
        // Candidates are tried from the last one added; each try adds the partner's later
        // unprocessed slots to the tracker, and the first slot for which the tracker stays
        // feasible is taken.
        while(!candidates.IsEmpty())
        {
          if(removable)
            break;
          chosen = (Edge)candidates.PopLast();
          partner = chosen.Opposite(current);
          removable = tracker.RemoveChainOffsets(partner);
          partnerState = (NodeState)nodeStates.Get(partner);
          limit = Math.Max(limit, ((SegmentEntry)partnerState.GetEdge()).Offset);
        }
        // No lane fits this edge, so the remaining edges on the side keep their current routes.
        // Matches made so far are still applied by the pass below.
        if(!removable)
          break;
        // Commits the match: the profile loses this edge and slot, and the slot's other links go.
        RemoveProfileEntry(profile, partnerState.GetPosition(), state.GetPosition());
        processedEdges.SetBool(chosen, true);
        processedNodes.SetBool(current, true);
        processedNodes.SetBool(partner, true);
        IEdgeCursor partnerCursor = partner.GetEdgeCursor();

        while(partnerCursor.Ok)
        {
          Edge other = partnerCursor.Edge;

          if(other != chosen)
          {
            Node otherNode = other.Opposite(partner);
            constraintGraph.RemoveEdge(other);
            // Losing a link can leave another edge node with one option, and ResolveLeaves matches
            // such nodes in turn.
            if(!processedNodes.GetBool(otherNode) && otherNode.Degree == 1)
            {
              leaves.Add(otherNode);
              ResolveLeaves(leaves);
            }
          }
          partnerCursor.Next();
        }
      }
      else
      {
        // This edge node was matched earlier while it had a single link; the track of the slot it
        // reaches can raise limit.
        partner = current.GetEdgeCursor().Edge.Opposite(current);
        partnerState = (NodeState)nodeStates.Get(partner);
        limit = Math.Max(limit, ((SegmentEntry)partnerState.GetEdge()).Offset);
      }
      cursor.Next();
    }

    // Applies the matches: for each slot with a chosen link, the matched edge's end interval moves
    // to the slot's sweep at its track, or only to the new track within the same sweep, and
    // MoveEdgeEnd makes the path follow.
    cursor.ToFirst();
    while(cursor.Ok)
    {
      current = cursor.Node;
      state = (NodeState)nodeStates.Get(current);
      chosen = null;
      if(state.IsSegment)
      {
        SegmentSweep target = ((SegmentEntry)state.GetEdge()).Segment;
        double offset = ((SegmentEntry)state.GetEdge()).Offset;
        bool found = false;
        IEdgeCursor stateCursor = current.GetEdgeCursor();

        while(stateCursor.Ok)
        {
          if(found)
            break;
          Edge assigned = stateCursor.Edge;
          if(processedEdges.GetBool(assigned))
          {
            chosen = assigned;
            found = true;
          }
          stateCursor.Next();
        }
        if(found)
        {
          partner = chosen.Opposite(current);
          partnerState = (NodeState)nodeStates.Get(partner);
          Edge routed = (Edge)partnerState.GetEdge();
          EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(routed);
          ICursor segmentCursor = info.SegmentCursor;
          bool atSource = node == routed.Source;

          if(atSource)
            segmentCursor.ToFirst();
          else
            segmentCursor.ToLast();
          SegmentSweep sweep = (SegmentSweep)lineSegmentMap.Get(segmentCursor.Current);
          SegmentSweep.EdgeInterval interval = sweep.FindInterval(routed, ascending);

          // A different sweep takes over the interval with the same run ends, at the slot's track.
          if(target != sweep && interval != null)
          {
            sweep.RemoveInterval(interval);
            target.AddInterval(routed, offset, interval.From, interval.To);
            MoveEdgeEnd(routed, atSource, offset, target);
          }
          else if(interval != null && offset != interval.Coordinate)
          {
            // Same sweep but another track: the interval shifts and the end segment moves with it.
            target.MoveInterval(interval, offset);
            MoveEdgeEnd(routed, atSource, offset, null);
          }
          // A one-segment edge is marked, so later sides and the tiling pass leave it alone.
          // Otherwise the moved end produced new segment objects, so the records are refreshed and
          // the interval of the segment next to the end is updated to its new endpoints.
          if(segmentCursor.Size == 1)
            info.IsMarked = true;
          else
          {
            RefreshSegments(routed);
            segmentCursor = info.SegmentCursor;
            if(atSource)
            {
              segmentCursor.ToFirst();
              segmentCursor.Next();
            }
            else
            {
              segmentCursor.ToLast();
              segmentCursor.Prev();
            }
            LineSegment next = (LineSegment)segmentCursor.Current;
            SegmentSweep nextSweep = (SegmentSweep)lineSegmentMap.Get(next);
            SegmentSweep.EdgeInterval last = nextSweep.FindLastInterval(routed);
            nextSweep.UpdateInterval(last, next.FirstEndPoint, next.SecondEndPoint);
          }
        }
      }
      cursor.Next();
    }
  }

  /// <summary>
  /// Replaces the stored segment objects with the edge's current ones, pairing them by position and
  /// moving each sweep mapping to the new object; the pairing relies on the path having as many
  /// segments as were stored.
  /// </summary>
  private void RefreshSegments(Edge edge)
  {
    EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(edge);
    ILineSegmentCursor pathCursor = graph.GetPath(edge).LineSegments();
    ICursor storedCursor = info.SegmentCursor;
    YList segments = new YList();

    while(storedCursor.Ok)
    {
      LineSegment oldSegment = (LineSegment)storedCursor.Current;
      LineSegment newSegment = (LineSegment)pathCursor.Current;
      SegmentSweep sweep = (SegmentSweep)lineSegmentMap.Get(oldSegment);

      lineSegmentMap.SetValue(oldSegment, null);
      lineSegmentMap.SetValue(newSegment, sweep);
      segments.Add(newSegment);
      storedCursor.Next();
      pathCursor.Next();
    }
    info.Segments = segments;
  }

  /// <summary>
  /// Moves one end onto the given track. For a vertical sweep the end point and its neighbour, the
  /// nearest bend or, without bends, the other end point, both get X equal to coordinate; for a
  /// horizontal sweep both get that Y. Example: vertical sweep, source point (100, 50), first bend
  /// (100, 120), coordinate 108 gives (108, 50) and (108, 120), so the end segment stays vertical.
  /// </summary>
  private void MoveEdgeEnd(Edge edge, bool atSource, double coordinate, SegmentSweep target)
  {
    EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(edge);
    ICursor segmentCursor = info.SegmentCursor;

    if(atSource)
      segmentCursor.ToFirst();
    else
      segmentCursor.ToLast();
    LineSegment oldSegment = (LineSegment)segmentCursor.Current;
    SegmentSweep sweep = (SegmentSweep)lineSegmentMap.Get(oldSegment);
    IEdgeLayout layout = graph.GetLayout(edge);
    YPoint endPoint = null;
    YPoint nextPoint = null;

    if(atSource)
    {
      if(sweep.IsVertical())
      {
        endPoint = new YPoint(coordinate, graph.GetSourcePointAbs(edge).Y);
        graph.SetSourcePointAbs(edge, endPoint);
        if(layout.PointCount() > 0)
        {
          nextPoint = new YPoint(coordinate, layout.GetPoint(0).Y);
          layout.SetPoint(0, nextPoint.X, nextPoint.Y);
        }
        else
        {
          nextPoint = new YPoint(coordinate, graph.GetTargetPointAbs(edge).Y);
          graph.SetTargetPointAbs(edge, nextPoint);
        }
      }
      else
      {
        endPoint = new YPoint(graph.GetSourcePointAbs(edge).X, coordinate);
        graph.SetSourcePointAbs(edge, endPoint);
        if(layout.PointCount() > 0)
        {
          nextPoint = new YPoint(layout.GetPoint(0).X, coordinate);
          layout.SetPoint(0, nextPoint.X, nextPoint.Y);
        }
        else
        {
          nextPoint = new YPoint(graph.GetTargetPointAbs(edge).X, coordinate);
          graph.SetTargetPointAbs(edge, nextPoint);
        }
      }
    }
    else if(sweep.IsVertical())
    {
      endPoint = new YPoint(coordinate, graph.GetTargetPointAbs(edge).Y);
      graph.SetTargetPointAbs(edge, endPoint);
      if(layout.PointCount() > 0)
      {
        nextPoint = new YPoint(coordinate, layout.GetPoint(layout.PointCount() - 1).Y);
        layout.SetPoint(layout.PointCount() - 1, nextPoint.X, nextPoint.Y);
      }
      else
      {
        nextPoint = new YPoint(coordinate, graph.GetSourcePointAbs(edge).Y);
        graph.SetSourcePointAbs(edge, nextPoint);
      }
    }
    else
    {
      endPoint = new YPoint(graph.GetTargetPointAbs(edge).X, coordinate);
      graph.SetTargetPointAbs(edge, endPoint);
      if(layout.PointCount() > 0)
      {
        nextPoint = new YPoint(layout.GetPoint(layout.PointCount() - 1).X, coordinate);
        layout.SetPoint(layout.PointCount() - 1, nextPoint.X, nextPoint.Y);
      }
      else
      {
        nextPoint = new YPoint(graph.GetSourcePointAbs(edge).X, coordinate);
        graph.SetSourcePointAbs(edge, nextPoint);
      }
    }
    // The new segment replaces the old in lineSegmentMap under target, or under the old sweep when
    // target is null.
    LineSegment newSegment = new LineSegment(endPoint, nextPoint);
    lineSegmentMap.SetValue(oldSegment, null);
    lineSegmentMap.SetValue(newSegment, target != null ? target : sweep);
    info.SetEndSegmentInfo(atSource, newSegment);
  }

  /// <summary>
  /// For a straight edge, finds other sweeps on this side with equal width whose ends touch the
  /// same first nodes as the edge's patch: north and south for a vertical patch, west and east for
  /// a horizontal one.
  /// </summary>
  private YList FindParallelPatches(Node node, Edge edge, YList sweeps)
  {
    YList result = new YList();
    ICursor segmentCursor = ((EdgeRouteInfo)edgeInfos.Get(edge)).SegmentCursor;
    segmentCursor.ToFirst();
    RoutingPatch patch = (RoutingPatch)lineSegmentMap.Get(segmentCursor.Current);
    double width = patch.GetWidth();
    PortSideBuckets buckets = (PortSideBuckets)patchNodes.Get(patch);
    Node firstEnd = null;
    Node secondEnd = null;
    YList firstList = patch.IsVertical() ? buckets.north : buckets.west;
    YList secondList = patch.IsVertical() ? buckets.south : buckets.east;

    // If the edge's patch lacks a node at either end, the result stays empty.
    if(!firstList.IsEmpty() && !secondList.IsEmpty())
    {
      firstEnd = (Node)firstList.First;
      secondEnd = (Node)secondList.First;
      ICursor cursor = sweeps.Cursor();

      while(cursor.Ok)
      {
        RoutingPatch other = (RoutingPatch)cursor.Current;

        if(other != patch && other.GetWidth() == width)
        {
          PortSideBuckets otherBuckets = (PortSideBuckets)patchNodes.Get(other);
          Node otherFirst, otherSecond;

          if(patch.IsVertical())
          {
            otherFirst = (Node)otherBuckets.north.First;
            otherSecond = (Node)otherBuckets.south.First;
          }
          else
          {
            otherFirst = (Node)otherBuckets.west.First;
            otherSecond = (Node)otherBuckets.east.First;
          }
          if(firstEnd == otherFirst && secondEnd == otherSecond)
            result.Add(other);
        }
        cursor.Next();
      }
    }
    return result;
  }

  /// <summary>
  /// Takes the end segment at this node and the segment next to it, and returns each other sweep on
  /// the side that is a patch-graph neighbour of the next segment's patch, so the edge could run
  /// there and still turn into the same patch.
  /// </summary>
  private YList FindAdjacentPatches(Node node, Edge edge, YList sweeps)
  {
    YList result = new YList();
    ICursor segmentCursor = ((EdgeRouteInfo)edgeInfos.Get(edge)).SegmentCursor;
    LineSegment nextSegment;
    RoutingPatch patch;

    if(node == edge.Source)
    {
      segmentCursor.ToFirst();
      patch = (RoutingPatch)lineSegmentMap.Get(segmentCursor.Current);
      segmentCursor.Next();
      nextSegment = (LineSegment)segmentCursor.Current;
    }
    else
    {
      segmentCursor.ToLast();
      patch = (RoutingPatch)lineSegmentMap.Get(segmentCursor.Current);
      segmentCursor.Prev();
      nextSegment = (LineSegment)segmentCursor.Current;
    }
    RoutingPatch nextPatch = (RoutingPatch)lineSegmentMap.Get(nextSegment);
    Node nextNode = (Node)patchToNode.Get(nextPatch);
    ICursor cursor = sweeps.Cursor();

    while(cursor.Ok)
    {
      RoutingPatch other = (RoutingPatch)cursor.Current;

      if(other != patch)
      {
        INodeCursor neighborCursor = ((Node)patchToNode.Get(other)).GetNeighborCursor();

        while(neighborCursor.Ok)
        {
          if(neighborCursor.Node == nextNode)
            result.Add(other);
          neighborCursor.Next();
        }
      }
      cursor.Next();
    }
    return result;
  }

  /// <summary>
  /// Computes each sweep's direction entries and then its overlaps.
  /// </summary>
  private void PrepareSweeps(YList sweeps, bool ascending)
  {
    if(sweeps.IsEmpty())
      return;

    ICursor cursor = sweeps.Cursor();

    while(cursor.Ok)
    {
      SegmentSweep sweep = (SegmentSweep)cursor.Current;
      ComputeDirectionEntries(sweep, ascending);
      CollectOverlaps(sweep);
      cursor.Next();
    }
  }

  /// <summary>
  /// Collects, from each patch-graph neighbour, the intervals whose run overlaps this sweep's track
  /// range by a positive length. Example: range 100 to 140; an interval from 90 to 100 only touches
  /// and is left out, one from 90 to 101 is added.
  /// </summary>
  private void CollectOverlaps(SegmentSweep sweep)
  {
    sweep.ClearOverlaps();

    INodeCursor neighborCursor = ((Node)patchToNode.Get(sweep)).GetNeighborCursor();

    while(neighborCursor.Ok)
    {
      SegmentSweep neighbor = (SegmentSweep)nodeToPatch.Get(neighborCursor.Node);

      if(neighbor != null)
      {
        ICursor intervalCursor = neighbor.GetCursor();

        if(intervalCursor != null)
          while(intervalCursor.Ok)
          {
            SegmentSweep.EdgeInterval interval = (SegmentSweep.EdgeInterval)intervalCursor.Current;

            if(!(interval.To <= sweep.GetStartCoordinate()) && !(interval.From >= sweep.GetEndCoordinate()))
              sweep.AddOverlap(interval);
            intervalCursor.Next();
          }
      }
      neighborCursor.Next();
    }
  }

  /// <summary>
  /// Builds the direction entries, the slots ArrangeSide turns into slot nodes, for one sweep and
  /// direction. Consecutive intervals on one track form a group, and each group becomes a forward
  /// entry spanning the full run unless one of its intervals blocks it. With AddSpareTracks, free
  /// tracks are added before the first and after the last used track, or across the whole sweep
  /// when it has no intervals.
  /// </summary>
  private void ComputeDirectionEntries(SegmentSweep sweep, bool ascending)
  {
    PortSideBuckets buckets = (PortSideBuckets)patchNodes.Get(sweep);
    YList nodes;

    if(sweep.IsVertical())
      nodes = ascending ? buckets.north : buckets.south;
    else
      nodes = ascending ? buckets.west : buckets.east;

    Node node = null;

    // The node is the one at the end the direction names: north or west when ascending, south or
    // east otherwise; without it the sweep gets no entries in this direction, spare tracks
    // included.
    if(!nodes.IsEmpty())
    {
      node = (Node)nodes.First;
      ICursor intervalCursor = sweep.GetCursor();

      if(intervalCursor != null && intervalCursor.Size > 0)
      {
        sweep.Active = true;

        double coordinate = ((SegmentSweep.EdgeInterval)intervalCursor.Current).Coordinate;
        SegmentSweep.EdgeInterval interval;
        double lower, upper;
        bool blocked, first;

        // Grid spare tracks run from the sweep start to just below the first used track.
        if(AddSpareTracks)
        {
          if(UseFixedSpacing)
          {
            YList gridCoordinates = GetGridCoordinates(sweep.GetStartCoordinate(), coordinate - 1d, sweep.IsVertical());

            if(gridCoordinates != null)
            {
              ICursor gridCursor = gridCoordinates.Cursor();

              while(gridCursor.Ok)
              {
                double gridCoordinate = LangSupport.ConvertToDouble((double?)gridCursor.Current);
                sweep.AddDirectionEntry(gridCoordinate, sweep.GetWidth(), ascending);
                gridCursor.Next();
              }
            }
          }
          else
          {
            // Spare tracks below the first used track are spaced 2 * TrackSpacing apart, counting
            // down from it and kept clear of the sweeps in startSegments. Example: start 100,
            // TrackSpacing 5, no neighbour maximum: bound 95, first allowed 105; a first track at
            // 130 gives floor(25 / 10) = 2 entries, at 120 and 110.
            YList startSegments = sweep.startSegments;
            double bound = sweep.GetStartCoordinate() - TrackSpacing;
            double maxCoordinate = bound - 1d;
            double firstTrack;
            int trackCount;
            ICursor segmentCursor = startSegments.Cursor();

            while(segmentCursor.Ok)
            {
              double neighborMax = ((SegmentSweep)segmentCursor.Current).MaxCoordinate;

              if(!double.IsNaN(neighborMax))
                maxCoordinate = Math.Max(bound, neighborMax);
              segmentCursor.Next();
            }
            // Example with a neighbour maximum of 96 above the bound of 95: the first allowed
            // track is 96 + 10 = 106.
            if(maxCoordinate > bound)
              firstTrack = maxCoordinate + 2d * TrackSpacing;
            else
              firstTrack = sweep.GetStartCoordinate() + TrackSpacing;
            trackCount = LangSupport.TruncateToInt(Math.Floor((coordinate - firstTrack) / (2d * TrackSpacing)));
            if(trackCount > 0)
            {
              for(int i = 1; i <= trackCount; i++)
                sweep.AddDirectionEntry(coordinate - i * 2 * TrackSpacing, sweep.GetWidth(), ascending);
            }
          }
        }

        interval = null;
        // Lowered by one so the first interval opens a new group.
        coordinate--;
        lower = 0d;
        upper = 0d;
        blocked = false;
        first = true;

        // find empty regions in the sweep
        while(intervalCursor.Ok)
        {
          interval = (SegmentSweep.EdgeInterval)intervalCursor.Current;
          // A new track begins: the previous one becomes a forward entry unless it was blocked,
          // and the bounds reset to the full run.
          if(interval.Coordinate > coordinate)
          {
            if(!first && !blocked)
              sweep.AddDirectionEntry(coordinate, upper - lower, ascending).isForward = true;
            coordinate = interval.Coordinate;
            lower = sweep.GetCrossStartCoordinate();
            upper = sweep.GetCrossEndCoordinate();
            blocked = false;
            first = false;
          }

          if(!blocked)
          {
            if(ascending)
            {
              // Ascending: an interval starting at the run's start blocks the track if that end of
              // its edge is flagged, or if the edge is marked and the interval spans the whole
              // run.
              if(interval.From == sweep.GetCrossStartCoordinate())
              {
                EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(interval.Edge);
                bool atSource = interval.Edge.Source == node;
                bool constrained = info.GetSecondaryFlag(atSource) || info.GetPrimaryFlag(atSource);
                blocked = constrained | (interval.To == sweep.GetCrossEndCoordinate() && info.IsMarked);
              }
              else
              {
                // An interval starting further along the run closes the track.
                double bound = interval.From;
                bound -= UseFixedSpacing ? MinimumDistance : 2d * TrackSpacing;
                upper = Math.Min(upper, bound);
                blocked = true;
              }
            }
            else if(interval.To == sweep.GetCrossEndCoordinate())
            {
              // Descending mirrors the case above using the run's end.
              EdgeRouteInfo info = (EdgeRouteInfo)edgeInfos.Get(interval.Edge);
              bool atSource = interval.Edge.Source == node;
              bool constrained = info.GetSecondaryFlag(atSource) || info.GetPrimaryFlag(atSource);
              blocked = constrained | (interval.From == sweep.GetCrossStartCoordinate() && info.IsMarked);
            }
            else
            {
              double bound = interval.To;
              bound += UseFixedSpacing ? MinimumDistance : 2d * TrackSpacing;
              lower = Math.Max(lower, bound);
              blocked = true;
            }
          }
          intervalCursor.Next();
        }

        // The last group is settled after the loop.
        if(!blocked)
          sweep.AddDirectionEntry(coordinate, upper - lower, ascending).isForward = true;

        if(AddSpareTracks)
        {
          if(UseFixedSpacing)
          {
            // Grid spare tracks run from just above the last used track to the sweep end.
            YList gridCoordinates = GetGridCoordinates(interval.Coordinate + 1d, sweep.GetEndCoordinate(), sweep.IsVertical());

            if(gridCoordinates != null)
            {
              ICursor gridCursor = gridCoordinates.Cursor();

              while(gridCursor.Ok)
              {
                double gridCoordinate = LangSupport.ConvertToDouble((double?)gridCursor.Current);
                sweep.AddDirectionEntry(gridCoordinate, sweep.GetWidth(), ascending);
                gridCursor.Next();
              }
            }
          }
          else
          {
            // Example: end 200, TrackSpacing 5, last used track 170, no neighbour minimum: last
            // allowed 195, floor(25 / 10) = 2 entries, at 180 and 190.
            YList endSegments = sweep.endSegments;
            double bound = sweep.GetEndCoordinate() + TrackSpacing;
            double minCoordinate = bound + 1d;
            double lastTrack;
            int trackCount;
            ICursor segmentCursor = endSegments.Cursor();

            while(segmentCursor.Ok)
            {
              double neighborMin = ((SegmentSweep)segmentCursor.Current).MinCoordinate;

              if(!double.IsNaN(neighborMin))
                minCoordinate = Math.Min(bound, neighborMin);
              segmentCursor.Next();
            }
            if(minCoordinate < bound)
              lastTrack = minCoordinate - 2d * TrackSpacing;
            else
              lastTrack = sweep.GetEndCoordinate() - TrackSpacing;
            trackCount = LangSupport.TruncateToInt(Math.Floor((lastTrack - interval.Coordinate) / (2d * TrackSpacing)));
            if(trackCount > 0)
            {
              for(int i = 1; i <= trackCount; i++)
                sweep.AddDirectionEntry(interval.Coordinate + i * 2 * TrackSpacing, sweep.GetWidth(), ascending);
            }
          }
        }
      }
      else if(AddSpareTracks)
      {
        // A sweep without intervals gets only spare tracks, over its whole range.
        if(UseFixedSpacing)
        {
          YList gridCoordinates = GetGridCoordinatesFor(sweep);

          if(gridCoordinates != null)
          {
            ICursor gridCursor = gridCoordinates.Cursor();

            while(gridCursor.Ok)
            {
              double gridCoordinate = LangSupport.ConvertToDouble((double?)gridCursor.Current);
              sweep.AddDirectionEntry(gridCoordinate, sweep.GetWidth(), ascending);
              gridCursor.Next();
            }
          }
        }
        else
        {
          YList startSegments = sweep.startSegments;
          double startBound = sweep.GetStartCoordinate() - TrackSpacing;
          double maxCoordinate = startBound - 1d;
          double firstTrack, endBound, minCoordinate;
          ICursor startCursor = startSegments.Cursor();

          while(startCursor.Ok)
          {
            double neighborMax = ((SegmentSweep)startCursor.Current).MaxCoordinate;

            if(!double.IsNaN(neighborMax))
              maxCoordinate = Math.Max(startBound, neighborMax);
            startCursor.Next();
          }
          if(maxCoordinate > startBound)
            firstTrack = maxCoordinate + 2d * TrackSpacing;
          else
            firstTrack = sweep.GetStartCoordinate() + TrackSpacing;

          YList endSegments = sweep.endSegments;
          endBound = sweep.GetEndCoordinate() + TrackSpacing;
          minCoordinate = endBound + 1d;
          double lastTrack;
          int trackCount;
          ICursor endCursor = endSegments.Cursor();

          while(endCursor.Ok)
          {
            double neighborMin = ((SegmentSweep)endCursor.Current).MinCoordinate;

            if(!double.IsNaN(neighborMin))
              minCoordinate = Math.Min(endBound, neighborMin);
            endCursor.Next();
          }
          if(minCoordinate < endBound)
            lastTrack = minCoordinate - 2d * TrackSpacing;
          else
            lastTrack = sweep.GetEndCoordinate() - TrackSpacing;
          // Example: range 100 to 140, TrackSpacing 5, no neighbours: first 105, last 135,
          // floor(30 / 10) = 3 entries at 105, 115 and 125.
          trackCount = LangSupport.TruncateToInt(Math.Floor((lastTrack - firstTrack) / (2d * TrackSpacing)));
          if(trackCount > 0)
          {
            for(int i = 0; i < trackCount; i++)
              sweep.AddDirectionEntry(firstTrack + i * 2 * TrackSpacing, sweep.GetWidth(), ascending);
          }
        }
      }
    }
  }

  /// <summary>
  /// Lists grid lines g with from &lt;= g &lt; to, where lines lie at the origin plus multiples of
  /// GridSpacing, on X for vertical sweeps and on Y otherwise. Example: origin 0, spacing 10, from
  /// 23, to 60: start rounds down to 20 and then up to 30; end 60 is not below to, so it becomes
  /// 50; the result is 30, 40, 50. Callers skip a null result.
  /// </summary>
  private YList GetGridCoordinates(double from, double to, bool vertical)
  {
    YList coordinates = null;
    double origin = vertical ? GridOrigin.X : GridOrigin.Y;
    double start = LangSupport.TruncateToInt(Math.Floor((from - origin) / GridSpacing)) * GridSpacing + origin;

    if(start < from)
      start += GridSpacing;
    double end = LangSupport.TruncateToInt(Math.Floor((to - origin) / GridSpacing)) * GridSpacing + origin;

    if(end >= to)
      end -= GridSpacing;

    if(start >= from && end < to)
    {
      coordinates = new YList();

      double current = start;

      while(current <= end)
      {
        coordinates.Add((object)current);
        current += GridSpacing;
      }
    }
    return coordinates;
  }

  private YList GetGridCoordinatesFor(RoutingPatch segment)
  {
    return GetGridCoordinates(segment.GetStartCoordinate(), segment.GetEndCoordinate(), segment.IsVertical());
  }

  /// <summary>
  /// Links an edge node to slots of its own sweep: the slot on its current track, and any slot
  /// whose free length reaches the needed length; both nodes must belong to the constraint graph.
  /// </summary>
  private void LinkSegmentNode(Node node, SegmentSweep sweep, double width, bool ascending, double offset)
  {
    YList entries = sweep.GetDirectionList(ascending);

    if(entries == null)
      return;

    ICursor cursor = entries.Cursor();

    while(cursor.Ok)
    {
      SegmentSweep.BoundEntry entry = (SegmentSweep.BoundEntry)cursor.Current;

      // Exact comparison: the slot lies on the track the edge already uses.
      if(entry.Position == offset && node.Graph == constraintGraph && entry.targetNode.Graph == constraintGraph)
        constraintGraph.CreateEdge(node, entry.targetNode);
      else if(entry.Limit >= width)
      {
        if(node.Graph == constraintGraph && entry.targetNode.Graph == constraintGraph)
          constraintGraph.CreateEdge(node, entry.targetNode);
      }
      cursor.Next();
    }
  }

  /// <summary>
  /// Links an edge node to slots of another sweep whose free length covers the needed length and
  /// which IsBlocked does not report as blocked for this edge.
  /// </summary>
  private void LinkEdgeNode(Node node, SegmentSweep sweep, double width, bool ascending)
  {
    YList entries = sweep.GetDirectionList(ascending);

    if(entries == null)
      return;

    ICursor cursor = entries.Cursor();

    while(cursor.Ok)
    {
      SegmentSweep.BoundEntry entry = (SegmentSweep.BoundEntry)cursor.Current;

      if(entry.Limit >= width)
      {
        // end lies the needed length in from the run's exit end: after cross start when ascending,
        // before cross end otherwise.
        double end = ascending ? sweep.GetCrossStartCoordinate() + width : sweep.GetCrossEndCoordinate() - width;
        NodeState state = (NodeState)nodeStates.Get(node);

        if(!sweep.IsBlocked(entry.Position, end, (Edge)state.GetEdge()) && node.Graph == constraintGraph && entry.targetNode.Graph == constraintGraph)
          constraintGraph.CreateEdge(node, entry.targetNode);
      }
      cursor.Next();
    }
  }

  /// <summary>
  /// Keeps entries sorted by key: a matching key raises Count, otherwise a new entry with Count 1
  /// and Below 0 goes before the first larger key or at the end. Example: keys 20 and 40; adding 30
  /// gives 20, 30, 40, and adding 40 again makes its Count 2.
  /// </summary>
  internal void AddProfileEntry(YList entries, double key)
  {
    ProfileEntry entry;
    bool done = false;
    ListCell cell = entries.FirstCell;

    while(cell != null)
    {
      if(done)
        break;
      entry = (ProfileEntry)cell.Info;
      double entryKey = entry.Key;

      if(entryKey < key)
        cell = entries.SuccCell(cell);
      else if(entryKey == key)
      {
        entry.Count++;
        done = true;
      }
      else
      {
        entry = new ProfileEntry(key, 0, 1);
        cell = entries.InsertBefore(entry, cell);
        done = true;
      }
    }
    if(!done)
    {
      entry = new ProfileEntry(key, 0, 1);
      entries.Add(entry);
    }
  }

  /// <summary>
  /// Adds one to Below for every entry whose key is at most key; the list is sorted, so the walk
  /// stops at the first larger key.
  /// </summary>
  internal void IncrementProfileRange(YList entries, double key)
  {
    bool done = false;
    ListCell cell = entries.FirstCell;

    while(cell != null)
    {
      if(done)
        break;
      ProfileEntry entry = (ProfileEntry)cell.Info;

      if(entry.Key <= key)
      {
        entry.Below++;
        cell = entries.SuccCell(cell);
      }
      else
        done = true;
    }
  }

  /// <summary>
  /// Lowers Below for keys below key, and at key itself lowers both Below and Count, then stops.
  /// </summary>
  private void DecrementProfileRange(YList entries, double key)
  {
    bool done = false;
    ListCell cell = entries.FirstCell;

    while(cell != null)
    {
      if(done)
        break;
      ProfileEntry entry = (ProfileEntry)cell.Info;
      double entryKey = entry.Key;

      if(entryKey < key)
      {
        entry.Below--;
        cell = entries.SuccCell(cell);
      }
      else if(entryKey == key)
      {
        entry.Below--;
        entry.Count--;
        done = true;
      }
      else
        done = true;
    }
  }

  /// <summary>
  /// Removes one matched pair: Below drops for keys up to rangeKey, the slot's free length; Count
  /// drops at key, the edge's needed length; any visited entry whose Count reaches zero is removed.
  /// The walk ends after the first key above rangeKey.
  /// </summary>
  private void RemoveProfileEntry(YList entries, double rangeKey, double key)
  {
    bool done = false;
    ICursor cursor = entries.Cursor();

    while(cursor.Ok)
    {
      if(done)
        break;
      ProfileEntry entry = (ProfileEntry)cursor.Current;

      if(entry.Key <= rangeKey)
        entry.Below--;
      if(entry.Key == key)
        entry.Count--;
      if(entry.Count == 0)
        entries.RemoveAt(cursor);
      done = entry.Key > rangeKey;
      cursor.Next();
    }
  }

  /// <summary>
  /// Tests the profile as if the pair were removed, from the largest key down: the running total
  /// counts edges needing at least the current key, and that many slots must reach it. Example:
  /// entries 30 (Count 1, Below 2) and 50 (Count 1, Below 1); pairing the 30 edge with a slot of 60
  /// leaves key 50 with Below 0 against a total of 1, so false; with a slot of 40, key 50 keeps
  /// Below 1 and the result is true.
  /// </summary>
  private bool CanRemove(YList entries, double rangeKey, double key)
  {
    bool feasible = true;
    int count, below;
    int total = 0;
    ICursor cursor = entries.Cursor();

    cursor.ToLast();
    while(cursor.Ok & feasible)
    {
      ProfileEntry entry = (ProfileEntry)cursor.Current;
      below = entry.Below;
      count = entry.Count;

      if(entry.Key <= rangeKey)
        below--;
      if(entry.Key == key)
        count--;
      total += count;
      if(count > 0 && below < total)
        feasible = false;
      if(below < count)
        feasible = false;
      cursor.Prev();
    }

    return feasible;
  }

  /// <summary>
  /// Matches each edge node left with a single link to its slot, removes the slot's other links,
  /// and appends any further edge node this leaves with a single link.
  /// </summary>
  private void ResolveLeaves(NodeList leaves)
  {
    INodeCursor leafCursor = leaves.Nodes();

    while(leafCursor.Ok)
    {
      Node leaf = leafCursor.Node;
      NodeState leafState = (NodeState)nodeStates.Get(leaf);
      Edge leafEdge = leaf.GetEdgeCursor().Edge;
      Node partner = leafEdge.Opposite(leaf);
      NodeState partnerState = (NodeState)nodeStates.Get(partner);

      RemoveProfileEntry(profile, partnerState.GetPosition(), leafState.GetPosition());
      processedEdges.SetBool(leafEdge, true);
      processedNodes.SetBool(leaf, true);
      processedNodes.SetBool(partner, true);
      leaves.RemoveAt(leafCursor);
      IEdgeCursor edgeCursor = partner.GetEdgeCursor();

      while(edgeCursor.Ok)
      {
        Edge other = edgeCursor.Edge;
        if(!processedEdges.GetBool(other))
        {
          Node otherNode = other.Opposite(partner);

          constraintGraph.RemoveEdge(other);
          if(!processedNodes.GetBool(otherNode) && otherNode.Degree == 1)
            leaves.Add(otherNode);
        }
        edgeCursor.Next();
      }
      leafCursor.Next();
    }
  }

  /// <summary>
  /// Factory methods for the nested helper types; each returns a new instance built from its
  /// arguments.
  /// </summary>
  internal virtual EdgeLaneRouter.NodeSideSequence CreateNodeState(Node node, IDataProvider flaggedEdges)
  {
    return new EdgeLaneRouter.NodeSideSequence(this, node, flaggedEdges);
  }

  internal virtual EdgeLaneRouter.NodeState CreateSegmentState()
  {
    return new EdgeLaneRouter.NodeState();
  }

  internal virtual EdgeLaneRouter.SegmentEntry CreateSegmentEntry(SegmentSweep segment, double offset)
  {
    return new EdgeLaneRouter.SegmentEntry(segment, offset);
  }

  internal virtual EdgeLaneRouter.ProfileTracker CreateProfileTracker()
  {
    return new EdgeLaneRouter.ProfileTracker(this);
  }

  internal virtual EdgeLaneRouter.ProfileEntry CreateProfileEntry(double key, int below, int count)
  {
    return new EdgeLaneRouter.ProfileEntry(key, below, count);
  }

  /// <summary>
  /// Sorts one node's edges into four side lists by the direction of their end segment at the node,
  /// with indices 0 north, 1 south, 2 west, 3 east as in GetSideIndex, and keeps an order of those
  /// sides plus a cursor over it.
  /// </summary>
  internal class NodeSideSequence
  {
    private EdgeList[] sideEdges;
    private int[] sideOrder;
    private int sideIndex;
    private Node node;
    private LayoutGraph graph;
    private readonly EdgeLaneRouter router;

    public NodeSideSequence(EdgeLaneRouter router, Node node, IDataProvider flaggedEdges)
    {
      this.router = router;
      sideEdges = new EdgeList[4];
      sideOrder = new int[4];

      for(int i = 0; i < 4; i++)
        sideEdges[i] = new EdgeList();
      this.node = node;
      graph = (LayoutGraph)this.node.Graph;
      // With a provider, only sides that hold at least one flagged edge keep their edges.
      if(flaggedEdges != null)
        CollectFlaggedEdges(flaggedEdges);
      else
        CollectEdges();

      ComputeSequence();
    }

    private void CollectFlaggedEdges(IDataProvider flaggedEdges)
    {
      bool[] flagged = new bool[4];

      {
        IEdgeCursor edgeCursor = node.GetEdgeCursor();

        while(edgeCursor.Ok)
        {
          Edge e = edgeCursor.Edge;

          // Unlike CollectEdges, ignored edges are skipped here.
          if(!router.ignoredEdges.GetBool(e))
          {
            bool nIsSource = node == e.Source;
            YList path = graph.GetPathList(e);
            YPoint p0, p1;
            int size = path.Count;

            // The end segment at this node: the first two path points at the source, the last two
            // at the target.
            if(nIsSource)
            {
              p0 = (YPoint)path.ElementAt(0);
              p1 = (YPoint)path.ElementAt(1);
            }
            else
            {
              p0 = (YPoint)path.ElementAt(size - 1);
              p1 = (YPoint)path.ElementAt(size - 2);
            }
            int direction = GetDirectionIndex(p0, p1);
            if(direction != -9)
            {
              sideEdges[direction].Add(e);
              if(flaggedEdges.GetBool(e))
                flagged[direction] = true;
            }
          }
          edgeCursor.Next();
        }
      }
      // Sides without a flagged edge are emptied, so the queue never picks them.
      for(int i = 0; i < 4; i++)
        if(!flagged[i])
          sideEdges[i].Clear();
    }

    private void CollectEdges()
    {
      IEdgeCursor edgeCursor = node.GetEdgeCursor();

      while(edgeCursor.Ok)
      {
        Edge e = edgeCursor.Edge;
        bool nIsSource = node == e.Source;
        YList path = graph.GetPathList(e);
        YPoint p0, p1;
        int size = path.Count;

        if(nIsSource)
        {
          p0 = (YPoint)path.ElementAt(0);
          p1 = (YPoint)path.ElementAt(1);
        }
        else
        {
          p0 = (YPoint)path.ElementAt(size - 1);
          p1 = (YPoint)path.ElementAt(size - 2);
        }
        int direction = GetDirectionIndex(p0, p1);
        if(direction != -9)
          sideEdges[direction].Add(e);
        edgeCursor.Next();
      }
    }

    /// <summary>
    /// Same test as the router's GetSideIndex, applied to this sequence's node.
    /// </summary>
    private int GetDirectionIndex(YPoint start, YPoint end)
    {
      int index;

      if(Math.Abs(start.X - end.X) < EPSILON)
      {
        double centerY = graph.GetY(node) + graph.GetHeight(node) / 2.0;
        index = end.Y <= centerY ? 0 : 1;
      }
      else if(Math.Abs(start.Y - end.Y) < EPSILON)
      {
        double centerX = graph.GetX(node) + graph.GetWidth(node) / 2.0;
        index = end.X <= centerX ? 2 : 3;
      }
      else
        index = -9;
      return index;
    }

    /// <summary>
    /// The first side with the most edges goes first and the last side with the fewest goes last;
    /// ties resolve to opposite ends, so these two always differ. The other two fill the middle,
    /// larger count first, the lower index winning a tie. Example: counts 3, 0, 5, 1 give the order
    /// 2, 0, 3, 1.
    /// </summary>
    private void ComputeSequence()
    {
      int maxCount = int.MinValue;
      int maxSide = -1;
      int minCount = int.MaxValue;
      int minSide = -1;

      for(int i = 0; i < 4; i++)
      {
        if(sideEdges[i].Count > maxCount)
        {
          maxSide = i;
          maxCount = sideEdges[i].Count;
        }
        if(sideEdges[i].Count <= minCount)
        {
          minSide = i;
          minCount = sideEdges[i].Count;
        }
      }
      sideOrder[0] = maxSide;
      sideOrder[3] = minSide;

      int[] middle = new int[2];

      for(int i = 0; i < 4; i++)
        if(i != minSide && i != maxSide)
        {
          middle[1] = middle[0];
          middle[0] = i;
        }

      if(sideEdges[middle[0]].Count > sideEdges[middle[1]].Count)
      {
        sideOrder[1] = middle[0];
        sideOrder[2] = middle[1];
      }
      else
      {
        sideOrder[1] = middle[1];
        sideOrder[2] = middle[0];
      }
    }

    public virtual void ResetSideIndex()
    {
      sideIndex = 0;
    }

    /// <summary>
    /// Returns false after the fourth side; GetCurrentEdges then indexes past the order array, so
    /// ResetSideIndex must come first.
    /// </summary>
    public virtual bool AdvanceSide()
    {
      sideIndex++;
      return sideIndex >= 0 && sideIndex < 4;
    }

    public virtual EdgeList GetCurrentEdges()
    {
      return sideEdges[sideOrder[sideIndex]];
    }

    public virtual int GetCurrentSide()
    {
      return sideOrder[sideIndex];
    }

    /// <summary>
    /// Maps side codes to lists: 1 north, 2 south, 8 west, 4 east, the same codes FindFirstPatch
    /// uses; any other code returns null.
    /// </summary>
    public virtual EdgeList GetEdgesOnSide(sbyte side)
    {
      EdgeList edges = null;

      switch(side)
      {
        case 8:
          edges = sideEdges[2];
          break;
        case 1:
          edges = sideEdges[0];
          break;
        case 2:
          edges = sideEdges[1];
          break;
        case 4:
          edges = sideEdges[3];
          break;
      }
      return edges;
    }

    /// <summary>
    /// Format: [n: node; sequence = (a, b, c, d); currIndex = i].
    /// </summary>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();

      builder.Append("[n: ").Append(node);
      builder.Append("; sequence = (");
      for(int i = 0; i < 3; i++)
        builder.Append(sideOrder[i]).Append(", ");
      builder.Append(sideOrder[3]).Append(")");
      builder.Append("; currIndex = ").Append(sideIndex).Append("]");
      return builder.ToString();
    }
  }

  /// <summary>
  /// State of one constraint-graph node. For a slot node IsSegment is true, the edge field holds a
  /// SegmentEntry and Position the free length; for an edge node the field holds the graph Edge and
  /// Position the needed length. The parent is the next node of the same kind created in
  /// ArrangeSide.
  /// </summary>
  internal class NodeState
  {
    public bool IsSegment;
    private object edge;
    private int remainingDegree;
    private int track;
    private object parent;
    private EdgeList childEdges;
    internal double Position;

    public virtual object GetEdge()
    {
      return edge;
    }

    public virtual void SetEdge(object value)
    {
      edge = value;
    }

    public virtual int GetRemainingDegree()
    {
      return remainingDegree;
    }

    public virtual void SetRemainingDegree(int value)
    {
      remainingDegree = value;
    }

    public virtual void ReduceDegree()
    {
      remainingDegree--;
    }

    public virtual int GetTrack()
    {
      return track;
    }

    public virtual void SetTrack(int value)
    {
      track = value;
    }

    public virtual object GetParent()
    {
      return parent;
    }

    public virtual void SetParent(object value)
    {
      parent = value;
    }

    public virtual void AddChildEdge(Edge childEdge)
    {
      if(childEdges == null)
        childEdges = new EdgeList();
      childEdges.Add(childEdge);
    }

    public virtual IEdgeCursor GetChildEdges()
    {
      if(childEdges != null)
        return childEdges.Edges();
      return null;
    }

    public virtual double GetPosition()
    {
      return Position;
    }

    public virtual void SetPosition(double value)
    {
      Position = value;
    }
  }

  /// <summary>
  /// Identifies a slot: the sweep and the track coordinate an edge would move to.
  /// </summary>
  internal class SegmentEntry
  {
    public readonly SegmentSweep Segment;
    public readonly double Offset;

    internal SegmentEntry(SegmentSweep segment, double offset)
    {
      Segment = segment;
      Offset = offset;
    }
  }

  /// <summary>
  /// Private profile for one matching decision, kept apart from the router's profile.
  /// </summary>
  internal class ProfileTracker
  {
    private YList entries;
    private readonly EdgeLaneRouter router;

    public ProfileTracker(EdgeLaneRouter router)
    {
      this.router = router;
      entries = new YList();
    }

    /// <summary>
    /// Loads the needed lengths of the unprocessed edge nodes after the given edge node in its
    /// chain; a slot node adds nothing.
    /// </summary>
    public virtual void AddChainOffsets(Node node)
    {
      NodeState state = (NodeState)router.nodeStates.Get(node);

      if(state.IsSegment)
        return;

      bool done = false;

      while(!done)
      {
        node = (Node)state.GetParent();
        if(node != null)
        {
          state = (NodeState)router.nodeStates.Get(node);
          if(!router.processedNodes.GetBool(node))
            router.AddProfileEntry(entries, state.Position);
        }
        else
          done = true;
      }
    }

    /// <summary>
    /// Adds the free lengths of the unprocessed slots after the given slot and reports whether
    /// every loaded length still fits; an edge node returns false at once. Increments build up over
    /// repeated calls on the same tracker.
    /// </summary>
    public virtual bool RemoveChainOffsets(Node node)
    {
      NodeState state = (NodeState)router.nodeStates.Get(node);

      if(!state.IsSegment)
        return false;

      bool done = false;

      while(!done)
      {
        node = (Node)state.GetParent();
        if(node != null)
        {
          state = (NodeState)router.nodeStates.Get(node);
          if(!router.processedNodes.GetBool(node))
            router.IncrementProfileRange(entries, state.Position);
        }
        else
          done = true;
      }

      return IsFeasible();
    }

    /// <summary>
    /// Same test as CanRemove, on the profile as it stands.
    /// </summary>
    private bool IsFeasible()
    {
      bool feasible = true;
      int total = 0;
      ICursor cursor = entries.Cursor();

      cursor.ToLast();
      while(cursor.Ok & feasible)
      {
        ProfileEntry entry = (ProfileEntry)cursor.Current;
        total += entry.Count;

        if(entry.Count > 0 && entry.Below < total)
          feasible = false;
        if(entry.Below < entry.Count)
          feasible = false;
        cursor.Prev();
      }

      return feasible;
    }
  }

  /// <summary>
  /// Key is a needed length, Count the edge ends needing exactly that length, Below the slots whose
  /// free length is at least it.
  /// </summary>
  internal class ProfileEntry
  {
    internal double Key;
    internal int Below;
    internal int Count;

    internal ProfileEntry(double key, int below, int count)
    {
      Key = key;
      Below = below;
      Count = count;
    }
  }
}
