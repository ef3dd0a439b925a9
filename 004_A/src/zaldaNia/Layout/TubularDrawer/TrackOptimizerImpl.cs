/*
 * Two orientation optimizers prepare the track cells before routing. PortObstacleOptimizer's Init
 * gathers each edge's port candidates from the first source that applies (port constraints,
 * per-edge candidates, or node candidate sets) and adds a tiny obstacle at every fixed candidate
 * lying outside its node. FixedEdgeSegmentOptimizer's Init collects orthogonal segments of edges
 * that are not being routed. OnCellCreated attaches them to the next created cell,
 * OnCellSubdivided splits them over the sub-cells, and OnCellFinalized turns them into segment
 * infos. The cell-to-groups map is the state these callbacks share, so Init must run first.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.TubularDrawer {
  /// <summary>
  /// Adds small obstacles at fixed port locations that lie outside the bounds of their node.
  /// </summary>
  internal class PortObstacleOptimizer : BasicOrientationOptimizer {
    private const double EXCESS_PENALTY = 1;
    /// <summary>
    /// This tolerance widens node bounds so that ports lying exactly on the border count as inside.
    /// </summary>
    private const double DELTA = 1e-6;

    public PortObstacleOptimizer() {
    }

    public override void Init(ILayoutContext context, TrackPartition partition) {
      base.Init(context, partition);
      IGraph graph = context.Graph;
      IDataProvider candidateSets = graph.GetDataProvider(PortCandidateSet.DpKey);
      IDataProvider sourceCandidates = graph.GetDataProvider(PortCandidate.SourceCandidatesKey);
      IDataProvider targetCandidates = graph.GetDataProvider(PortCandidate.TargetCandidatesKey);
      // If none of the five providers is registered, no obstacles are added.
      if (graph.GetDataProvider(PortConstraintKeys.SourceKey) == null
          && graph.GetDataProvider(PortConstraintKeys.TargetKey) == null
          && candidateSets == null && sourceCandidates == null && targetCandidates == null) {
        return;
      }

      for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
        Edge edge = ec.Edge;
        Node source = edge.Source;
        Node target = edge.Target;
        ItemList sourcePorts = new ItemList();
        ItemList targetPorts = new ItemList();

        // The sources take precedence in order: constraints, then edge candidates, then node sets.
        // Only the first source that applies is used for both ends, so a constraint at only one
        // end leaves the other end empty.
        if (HasPortConstraints(graph, edge)) {
          PortConstraint sourceConstraint = PortConstraint.GetSourcePortConstraint(graph, edge);
          if (sourceConstraint != null) {
            sourcePorts.Add(CreateCandidate(sourceConstraint, graph, edge, true));
          }
          PortConstraint targetConstraint = PortConstraint.GetTargetPortConstraint(graph, edge);
          if (targetConstraint != null) {
            targetPorts.Add(CreateCandidate(targetConstraint, graph, edge, false));
          }
        } else if (HasPortCandidates(graph, edge)) {
          if (sourceCandidates != null && sourceCandidates.Get(edge) != null) {
            ItemSequence candidates = CollectionUtil.ToCollection(sourceCandidates.Get(edge));
            if (!candidates.IsEmpty) {
              sourcePorts.AddAll(candidates);
            }
          }
          if (targetCandidates != null && targetCandidates.Get(edge) != null) {
            ItemSequence candidates = CollectionUtil.ToCollection(targetCandidates.Get(edge));
            if (!candidates.IsEmpty) {
              targetPorts.AddAll(candidates);
            }
          }
        } else if (HasPortCandidateSets(graph, edge)) {
          // Every entry of the node's set is taken, whichever edge the entry belongs to.
          if (candidateSets != null && candidateSets.Get(source) != null) {
            PortCandidateSet set = (PortCandidateSet) candidateSets.Get(source);
            for (IItemIterator it = set.Entries; it.HasNext; ) {
              sourcePorts.Add(((PortCandidateSet.Entry) it.Next()).Candidate);
            }
          }
          if (candidateSets != null && candidateSets.Get(target) != null) {
            PortCandidateSet set = (PortCandidateSet) candidateSets.Get(target);
            for (IItemIterator it = set.Entries; it.HasNext; ) {
              targetPorts.Add(((PortCandidateSet.Entry) it.Next()).Candidate);
            }
          }
        }

        AddPortObstacles(graph, source, sourcePorts);
        AddPortObstacles(graph, target, targetPorts);
      }
    }

    private void AddPortObstacles(IGraph graph, Node node, ItemList ports) {
      for (int i = 0; i < ports.Count; i++) {
        PortCandidate candidate = (PortCandidate) ports.Get(i);
        // Only fixed candidates that lie outside their node produce an obstacle.
        if (!candidate.IsFixed || !IsOutsideNode(graph, node, candidate)) {
          continue;
        }
        YPoint location = GetPortLocation(candidate, node);
        // The obstacle is a 1×1 square centred on the port, so a port at (10,20) gives a rectangle
        // from (9.5,19.5).
        YRectangle bounds = new YRectangle(location.X - 0.5, location.Y - 0.5, 1d, 1d);
        Obstacles.Add(bounds, new PortObstacle());
      }
    }

    private bool HasPortConstraints(IGraph graph, Edge edge) {
      return PortConstraint.HasPortConstraints(graph, edge);
    }

    /// <summary>
    /// Returns true if either end of the edge has a candidate collection.
    /// </summary>
    private bool HasPortCandidates(IGraph graph, Edge edge) {
      IDataProvider sourceCandidates = graph.GetDataProvider(PortCandidate.SourceCandidatesKey);
      IDataProvider targetCandidates = graph.GetDataProvider(PortCandidate.TargetCandidatesKey);
      if (sourceCandidates != null && sourceCandidates.Get(edge) != null) {
        return true;
      }
      if (targetCandidates == null) {
        return false;
      }
      return targetCandidates.Get(edge) != null;
    }

    private bool HasPortCandidateSets(IGraph graph, Edge edge) {
      IDataProvider candidateSets = graph.GetDataProvider(PortCandidateSet.DpKey);
      if (candidateSets == null) {
        return false;
      }
      if (candidateSets.Get(edge.Source) != null) {
        return true;
      }
      return candidateSets.Get(edge.Target) != null;
    }

    /// <summary>
    /// Candidate offsets are relative to the node's centre.
    /// </summary>
    internal static YPoint GetPortLocation(PortCandidate candidate, Node node) {
      IGraph graph = (IGraph) node.Graph;
      YPoint center = graph.GetCenter(node);
      double x = center.X + candidate.XOffset;
      double y = center.Y + candidate.YOffset;
      return new YPoint(x, y);
    }

    private bool IsOutsideNode(IGraph graph, Node node, PortCandidate candidate) {
      INodeLayout layout = graph.GetLayout(node);
      // Each side is extended by DELTA, so a node at (0,0) sized 40×30 is tested as (-1e-6,-1e-6)
      // sized 40+2e-6 × 30+2e-6.
      YRectangle bounds = new YRectangle(layout.X - DELTA, layout.Y - DELTA, layout.Width + 2 * DELTA, layout.Height + 2 * DELTA);
      YPoint center = graph.GetCenter(node);
      YPoint location = new YPoint(center.X + candidate.XOffset, center.Y + candidate.YOffset);
      return !YRectangle.Contains(bounds.X, bounds.Y, bounds.Width, bounds.Height, location.X, location.Y, true);
    }

    /// <summary>
    /// A strong constraint becomes a candidate at the edge's current relative port point, with the
    /// constraint's side cast to a direction. A weak constraint is converted directly.
    /// </summary>
    private PortCandidate CreateCandidate(PortConstraint constraint, IGraph graph, Edge edge, bool atSource) {
      YPoint offset = atSource ? graph.GetSourcePointRelative(edge) : graph.GetTargetPointRelative(edge);
      if (constraint.IsStrong) {
        return PortCandidate.Create(offset.X, offset.Y, (PortDirections) constraint.Side);
      }
      return PortCandidate.Create(constraint);
    }

    /// <summary>
    /// A marker object passed as obstacle data; it carries no state.
    /// </summary>
    private class PortObstacle {
      public PortObstacle() {
      }
    }
  }


  /// <summary>
  /// Registers the segments of edges that are not routed with the cells they cross, so that
  /// each finalized cell knows where these edges enter and leave it.
  /// </summary>
  internal class FixedEdgeSegmentOptimizer : BasicOrientationOptimizer {
    private const double DELTA = 1e-6;
    /// <summary>
    /// Maps each cell to the segment groups registered with it. A cell's entry is removed when that
    /// cell is subdivided.
    /// </summary>
    private ItemMap cellToSegmentGroups;
    /// <summary>
    /// Filled in Init and handed to the first cell created afterwards, then set to null.
    /// </summary>
    private IItemCollection pendingGroups;

    public FixedEdgeSegmentOptimizer() {
    }

    public override void Clean() {
      base.Clean();
      cellToSegmentGroups = null;
      pendingGroups = null;
    }

    /// <summary>
    /// Segments whose end stays in the current sub-cell are merged into one part. When the path
    /// leaves, the leaving segment ends that part and also starts the next one. For segments s0, s1
    /// and s2, with s0 and s1 ending in A and s2 in B, A gets s0..s2 and B gets s2.
    /// </summary>
    public override void OnCellSubdivided(TrackCell cell, IItemCollection subCells) {
      IItemCollection groups = (IItemCollection) cellToSegmentGroups.Get(cell);
      if (groups == null) {
        return;
      }

      for (IItemIterator it = groups.Iterator(); it.HasNext; ) {
        SegmentGroup group = (SegmentGroup) it.Next();
        Edge edge = group.Edge;
        TrackCell current = null;
        int first = 0;
        for (int i = 0; i < group.Segments.Length; i++) {
          LineSegment segment = group.Segments[i];
          if (current != null && current.Bounds.Contains(segment.SecondEndPoint)) {
            continue;
          }
          if (current != null) {
            AddSegmentGroup(current, CreatePart(edge, group, first, i - first + 1));
          }
          current = FindSubCell(subCells, segment, current, group.Index + i, edge);
          first = i;
          // If no sub-cell contains the segment's end, the rest of the group is dropped.
          if (current == null) {
            break;
          }
        }
        if (current != null) {
          AddSegmentGroup(current, CreatePart(edge, group, first, group.Segments.Length - first));
        }
      }
      // The groups now live on the sub-cells, so the parent's entry is removed.
      cellToSegmentGroups.Remove(cell);
    }

    /// <summary>
    /// Index keeps the position in the edge path, so a group with index 4 split at start 2 gives
    /// index 6.
    /// </summary>
    private SegmentGroup CreatePart(Edge edge, SegmentGroup group, int start, int count) {
      LineSegment[] segments = new LineSegment[count];
      Array.Copy(group.Segments, start, segments, 0, count);
      return new SegmentGroup(edge, segments, group.Index + start);
    }

    /// <summary>
    /// Returns the crossed cell that contains the segment's end, and the last such cell wins. Every
    /// other crossed cell, except previousCell, gets a one-segment group.
    /// </summary>
    private TrackCell FindSubCell(IItemCollection cells, LineSegment segment, TrackCell previousCell, int index, Edge edge) {
      TrackCell result = null;
      IItemCollection crossedCells = GetIntersectingCells(cells, segment);
      for (IItemIterator it = crossedCells.Iterator(); it.HasNext; ) {
        TrackCell cell = (TrackCell) it.Next();
        if (cell.Bounds.Contains(segment.SecondEndPoint)) {
          result = cell;
        } else if (!ReferenceEquals(cell, previousCell)) {
          AddSegmentGroup(cell, new SegmentGroup(edge, new LineSegment[] { segment }, index));
        }
      }
      return result;
    }

    private void AddSegmentGroup(TrackCell cell, SegmentGroup group) {
      IItemCollection groups = (IItemCollection) cellToSegmentGroups.Get(cell);
      if (groups == null) {
        groups = new ItemList();
        cellToSegmentGroups.Set(cell, groups);
      }
      groups.Add(group);
    }

    private IItemCollection GetIntersectingCells(IItemCollection cells, LineSegment segment) {
      ItemList result = new ItemList();
      for (IItemIterator it = cells.Iterator(); it.HasNext; ) {
        TrackCell cell = (TrackCell) it.Next();
        if (segment.Intersects(cell.Bounds)) {
          result.Add(cell);
        }
      }
      return result;
    }

    /// <summary>
    /// The start of the first segment and the end of the last segment give the enter and exit
    /// crossings recorded in the cell's segment infos.
    /// </summary>
    public override void OnCellFinalized(TrackCell cell) {
      IItemCollection groups = (IItemCollection) cellToSegmentGroups.Get(cell);
      if (groups == null || groups.Count <= 0) {
        return;
      }

      TrackCellInfoList infos = cell.GetSegmentInfos();
      for (IItemIterator it = groups.Iterator(); it.HasNext; ) {
        SegmentGroup group = (SegmentGroup) it.Next();
        YRectangle bounds = cell.Bounds;
        YPoint start = group.Segments[0].FirstEndPoint;
        YPoint end = group.Segments[group.Segments.Length - 1].SecondEndPoint;
        BorderCrossing enter = GetBorderCrossing(bounds, start, true);
        BorderCrossing exit = GetBorderCrossing(bounds, end, false);
        TrackCellInfo info = new TrackCellInfo(group.Edge, cell, enter.Interval, exit.Interval,
          enter.Direction, exit.Direction, group.Index);
        infos.Add(info);
      }
    }

    /// <summary>
    /// The left, right, top and bottom borders are tested in that order within DELTA, so a corner
    /// point counts as lying on a vertical border. isStart flips the direction: a start point on
    /// the left border enters moving Right, and an end point there leaves moving Left.
    /// </summary>
    private BorderCrossing GetBorderCrossing(YRectangle bounds, YPoint point, bool isStart) {
      double minX = bounds.X;
      double maxX = minX + bounds.Width;
      double minY = bounds.Y;
      double maxY = minY + bounds.Height;
      double x = point.X;
      double y = point.Y;

      if (x < minX + DELTA) {
        TrackDirection direction = isStart ? TrackDirection.Right : TrackDirection.Left;
        return new BorderCrossing(direction, new TrackInterval(y, y, minX, true));
      }
      if (x > maxX - DELTA) {
        TrackDirection direction = isStart ? TrackDirection.Left : TrackDirection.Right;
        return new BorderCrossing(direction, new TrackInterval(y, y, maxX, true));
      }
      if (y < minY + DELTA) {
        TrackDirection direction = isStart ? TrackDirection.Down : TrackDirection.Up;
        return new BorderCrossing(direction, new TrackInterval(x, x, minY, false));
      }
      if (y > maxY - DELTA) {
        TrackDirection direction = isStart ? TrackDirection.Up : TrackDirection.Down;
        return new BorderCrossing(direction, new TrackInterval(x, x, maxY, false));
      }
      // A point away from every border gives a null direction and a null interval.
      return new BorderCrossing(null, null);
    }

    public override void OnCellCreated(TrackCell cell) {
      if (pendingGroups != null) {
        cellToSegmentGroups.Set(cell, pendingGroups);
        pendingGroups = null;
      }
    }

    public override void Init(ILayoutContext context, TrackPartition partition) {
      base.Init(context, partition);
      IGraph graph = context.Graph;
      cellToSegmentGroups = new ItemMap();
      TrackRouter router = context.Router;
      IDataProvider affectedEdges = graph.GetDataProvider(router.AffectedEdgesKey);
      // Nothing is collected unless fixed edges are considered and the affected-edges provider
      // exists. Affected edges are skipped below.
      if (!router.ConsiderFixedEdges || affectedEdges == null) {
        return;
      }

      pendingGroups = new ItemList();
      for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
        Edge edge = ec.Edge;
        if (affectedEdges.GetBool(edge)) {
          continue;
        }

        ILineSegmentCursor segmentCursor = graph.GetPath(edge).GetLineSegments();
        // A fully orthogonal edge becomes a single group starting at index 0. Otherwise each
        // orthogonal segment becomes its own group with its index in the path, and other segments
        // are ignored.
        if (TrackRouter.IsOrthogonal(edge, graph)) {
          LineSegment[] segments = TrackRouter.GetSegments(edge, graph);
          pendingGroups.Add(new SegmentGroup(edge, segments, 0));
          continue;
        }

        for (int i = 0; segmentCursor.Ok; segmentCursor.Next(), i++) {
          LineSegment segment = segmentCursor.Segment;
          if (TrackRouter.IsOrthogonal(segment)) {
            pendingGroups.Add(new SegmentGroup(edge, new LineSegment[] { segment }, i));
          }
        }
      }
    }

    /// <summary>
    /// Index is the position of Segments[0] in the edge's path.
    /// </summary>
    private class SegmentGroup {
      internal readonly Edge Edge;
      internal readonly int Index;
      internal readonly LineSegment[] Segments;

      internal SegmentGroup(Edge edge, LineSegment[] segments, int index) {
        this.Edge = edge;
        this.Segments = segments;
        this.Index = index;
      }
    }

    /// <summary>
    /// Enter or exit data for one end of a group: the border direction and the point on the border
    /// as a zero-length interval.
    /// </summary>
    private class BorderCrossing {
      internal readonly TrackInterval Interval;
      internal readonly TrackDirection Direction;

      internal BorderCrossing(TrackDirection direction, TrackInterval interval) {
        this.Direction = direction;
        this.Interval = interval;
      }
    }
  }
}
