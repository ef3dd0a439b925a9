/*
 * Routes edges that run between a group node and its own content so that their paths stay inside
 * the group, and splits off connector segments for fixed ports that sit inside a group.
 * FindDirectContentEdges picks these edges and records the anchoring group in a ContentEdgeInfo.
 * InsertContentEdgeObstacles then fixes port candidates on each segment request, inserts small
 * port obstacles into a DynamicObstacleDecomposition and adds connector requests. During path
 * search, InitializeCurrentPathRequest replaces the anchor end's cells with cells at or beside the
 * port, and CalculateCosts penalizes leaving the anchor's cells. isDirectContent and contentCells
 * are per-request state, set at initialization and read until the request ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;

class DirectContentPathSearchExtension : PathSearchExtension {
  private const double Epsilon = 1e-06;
  private const int PenaltyCost = 10000;
  private const double UnitSize = 1d;
  /// <summary>
  /// True while the current request is a direct content request; CalculateCosts and both cleanup
  /// methods check it before touching contentCells.
  /// </summary>
  private bool isDirectContent;
  /// <summary>
  /// Cells covered by the anchor group of the current direct content request; set to null once that
  /// request is finalized or cancelled.
  /// </summary>
  private HashSet contentCells;

  /// <summary>
  /// Rebuilds the anchor end's cells for a direct content request. A fixed, unforced candidate
  /// keeps only the cells touching the port point. Otherwise the cells bordering the group's cells
  /// are used, filtered by the candidate's direction when there is a candidate.
  /// </summary>
  protected internal override void InitializeCurrentPathRequest(PathSearchContext context) {
    base.InitializeCurrentPathRequest(context);
    PathRequest request = Context.CurrentRequest;
    isDirectContent = request.IsDirectContent();
    if (isDirectContent) {
      bool atSource = request.IsDirectContentAtSource();
      ContentEdgeInfo contentEdgeInfo = request.GetContentEdgeInfo();
      IList<object> groupCells = Configuration.EdgeRouter.Partition.GetCells(contentEdgeInfo.GetAnchorNode());
      contentCells = new HashSet(groupCells);
      // The anchor's usual cells are cleared so the path must start or end at the cells added
      // below.
      if (atSource) {
        context.ClearSourceCells();
      }
      else {
        context.ClearTargetCells();
      }
      GraphPartition partition = Configuration.EdgeRouter.Partition;
      PortCandidate portCandidate = contentEdgeInfo.GetPortCandidate();
      if (portCandidate != null && portCandidate.Fixed && !contentEdgeInfo.IsForced()) {
        YRectangle bounds = (atSource ? request.Source : request.Target).Bounds;
        // Port point is the center of the bounds plus the offsets; bounds (0,0,40,20) with offsets
        // (5,-10) give (25,0).
        YPoint portLocation = new YPoint(((bounds.X + (bounds.Width/2d)) + portCandidate.XOffset), ((bounds.Y + (bounds.Height/2d)) + portCandidate.YOffset));
        // A box 2e-6 wide around the point picks up every cell touching it, so a point on a cell
        // border yields the cells on both sides.
        YRectangle portBox = new YRectangle((portLocation.X - 1E-06), (portLocation.Y - 1E-06), 2E-06, 2E-06);
        for (IEnumerator enumerator = partition.GetCells(portBox).GetEnumerator(); enumerator.MoveNext(); ) {
          PartitionCell partitionCell = (PartitionCell)enumerator.Current;
          if (atSource) {
            context.AddSourceCell(partitionCell);
          }
          else {
            context.AddTargetCell(partitionCell);
          }
        }
      }
      else {
        // Seeding the set with the group cells keeps them out, and TryAdd fails for a neighbor
        // already added, so each bordering cell is added once.
        HashSet visitedCells = new HashSet(groupCells);
        for (IEnumerator enumerator2 = groupCells.GetEnumerator(); enumerator2.MoveNext(); ) {
          PartitionCell partitionCell = (PartitionCell)enumerator2.Current;
          for (IEnumerator enumerator3 = partition.GetNeighbors(partitionCell).GetEnumerator(); enumerator3.MoveNext(); ) {
            PartitionCell partitionCell2 = (PartitionCell)enumerator3.Current;
            // Stepping from the group cell into the neighbor must go in a direction the candidate
            // allows; with no candidate, any neighbor counts.
            if (visitedCells.TryAdd(partitionCell2) && (portCandidate == null || portCandidate.IsInDirection((PortDirections)GetPortDirection(partitionCell, partitionCell2)))) {
              if (atSource) {
                context.AddSourceCell(partitionCell2);
              }
              else {
                context.AddTargetCell(partitionCell2);
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Adds a flat 10000 for entering any cell outside the anchor group unless it is a target cell,
  /// so paths of direct content requests stay inside the group where they can. Other requests cost
  /// nothing here.
  /// </summary>
  protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts) {
    if (isDirectContent && !Context.IsTargetCell(enteredCell) && !contentCells.Contains(enteredCell)) {
      AddCostToAllVisualizationData("Direct Content Edge penalty", 10000d, false);
      return 10000d;
    }
    return 0d;
  }

  /// <summary>
  /// Drops the per-request cell set when the request ends without a path.
  /// </summary>
  protected internal override void CancelCurrentPathRequest(PathSearchContext context) {
    if (isDirectContent) {
      contentCells = null;
    }
  }

  /// <summary>
  /// Drops the per-request cell set once the path is finalized.
  /// </summary>
  protected internal override void FinalizePath(Path path) {
    if (isDirectContent) {
      contentCells = null;
    }
  }

  /// <summary>
  /// Maps the enter direction between two adjacent cells to the int codes that the caller casts to
  /// PortDirections; GetRelativeDirection returns the same codes. Any other direction throws.
  /// </summary>
  private int GetPortDirection(PartitionCell fromCell, PartitionCell toCell) {
    zaldaNia.Layout.Direction direction = PathSearch.GetEnterDirection(fromCell, toCell);
    if (Direction.Up == direction) {
      return 1;
    }
    if (Direction.Down == direction) {
      return 2;
    }
    if (Direction.Left == direction) {
      return 8;
    }
    if (Direction.Right == direction) {
      return 4;
    }
    throw new InvalidOperationException("Illegal direction");
  }

  /// <summary>
  /// Returns null when there are no custom descriptors and the default descriptor does not enable
  /// direct group content routing. Otherwise it maps each qualifying edge to a ContentEdgeInfo
  /// anchored at the group node whose descendants include the other end.
  /// </summary>
  internal static IEdgeMap FindDirectContentEdges(LayoutGraph graph, EdgeRouter edgeRouter, PolylineRoutingContext routingContext) {
    EdgeLayoutDescriptor defaultDescriptor = edgeRouter.DefaultEdgeLayoutDescriptor;
    if (!routingContext.HasCustomDescriptors() && !defaultDescriptor.DirectGroupContentEdgeRouting) {
      return null;
    }
    // Each group node's descendant set is built once and reused for every edge that touches that
    // group.
    HashMap descendantsCache = new HashMap();
    IEdgeMap contentEdges = Maps.CreateHashedEdgeMap();
    GroupingSupport groupingSupport = new GroupingSupport(graph);
    for (IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
      Edge edge = edgeCursor.Edge;
      EdgeLayoutDescriptor descriptor = edgeRouter.GetEdgeLayoutDescriptor(edge);
      // Edges whose end nodes carry node port candidate sets are left to normal routing.
      if (descriptor.DirectGroupContentEdgeRouting && !HasNodePortCandidateSets(graph, edge)) {
        Node source = edge.Source;
        Node target = edge.Target;
        PortAssignment portAssignment = routingContext.GetEdgeData(edge);
        // The source end is tried first, and the continue means an edge that qualifies at both
        // ends is anchored at its source.
        if (groupingSupport.IsGroupNode(source) && !HasOutsidePortCandidate(graph, portAssignment, edge, true) && !HasRoutingPointOutside(graph, source, descriptor)) {
          HashSet sourceDescendants = (HashSet)descendantsCache[source];
          if (sourceDescendants == null) {
            sourceDescendants = new HashSet(groupingSupport.GetDescendants(source));
            descendantsCache[source] = sourceDescendants;
          }
          if (sourceDescendants.Contains(target)) {
            contentEdges.Set(edge, new ContentEdgeInfo(source));
            continue;
          }
        }
        if (groupingSupport.IsGroupNode(target) && !HasOutsidePortCandidate(graph, portAssignment, edge, false) && !HasRoutingPointOutside(graph, target, descriptor)) {
          HashSet targetDescendants = (HashSet)descendantsCache[target];
          if (targetDescendants == null) {
            targetDescendants = new HashSet(groupingSupport.GetDescendants(target));
            descendantsCache[target] = targetDescendants;
          }
          if (targetDescendants.Contains(source)) {
            contentEdges.Set(edge, new ContentEdgeInfo(target));
          }
        }
      }
    }
    groupingSupport.Dispose();
    return contentEdges;
  }

  /// <summary>
  /// True when any intermediate routing point lies outside the group's bounding box; a null or
  /// empty list yields false.
  /// </summary>
  private static bool HasRoutingPointOutside(LayoutGraph graph, Node groupNode, EdgeLayoutDescriptor descriptor) {
    IList<object> routingPoints = descriptor.IntermediateRoutingPoints;
    if (routingPoints != null && !CollectionExtensions.IsEmptyCollection<object>(routingPoints)) {
      YRectangle groupBounds = graph.GetBoundingBox(groupNode);
      for (IEnumerator enumerator = routingPoints.GetEnumerator(); enumerator.MoveNext(); ) {
        YPoint point = (YPoint)enumerator.Current;
        if (!groupBounds.Contains(point)) {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Returns one candidate with direction Any and the same cost, keeping the offsets only when the
  /// given candidate is fixed.
  /// </summary>
  private static ObjectArrayList CreateAnyDirectionCandidates(PortCandidate portCandidate) {
    ObjectArrayList candidates = new ObjectArrayList();
    PortCandidate anyCandidate;
    if (portCandidate.Fixed) {
      anyCandidate = PortCandidate.CreateCandidate(portCandidate.XOffset, portCandidate.YOffset, PortDirections.Any, portCandidate.Cost);
    }
    else {
      anyCandidate = PortCandidate.CreateCandidate(PortDirections.Any, portCandidate.Cost);
    }
    candidates.Add(anyCandidate);
    return candidates;
  }

  /// <summary>
  /// One candidate at offset (0,0) with the given direction and cost 0, used at the port-obstacle
  /// end of a connector.
  /// </summary>
  private static ObjectArrayList CreateCenterCandidates(PortCandidate portCandidate) {
    ObjectArrayList candidates = new ObjectArrayList();
    candidates.Add(PortCandidate.CreateCandidate(0d, 0d, portCandidate.Direction, 0d));
    return candidates;
  }

  /// <summary>
  /// Moves a candidate onto the obstacle's border on the side its direction names and keeps the
  /// offset along that side. For a 100 by 60 obstacle, North with x offset 10 gives (10,-30), and
  /// West gives (-50, y offset). Any direction other than North, South and West takes the right
  /// side.
  /// </summary>
  private static PortCandidate CreateBorderCandidate(Obstacle obstacle, PortCandidate portCandidate) {
    double xOffset;
    double yOffset;
    int direction = (int)portCandidate.Direction;
    YRectangle bounds = obstacle.Bounds;
    switch (direction) {
      case (int) PortDirections.North:
      case (int) PortDirections.South: {
        xOffset = portCandidate.XOffset;
        yOffset = ((direction == (int) PortDirections.North) ? (-bounds.Height * 0.5d) : (bounds.Height * 0.5d));
        break;
      }

      case (int) PortDirections.West: {
        xOffset = -bounds.Width * 0.5d;
        yOffset = portCandidate.YOffset;
        break;
      }

      default: {
        xOffset = bounds.Width * 0.5d;
        yOffset = portCandidate.YOffset;
        break;
      }
    }
    return PortCandidate.CreateCandidate(xOffset, yOffset, (PortDirections)direction, 0d);
  }

  /// <summary>
  /// Stores the cheapest candidate at the given end in the info; an empty list leaves the info
  /// unchanged. With &lt;=, a tie goes to the later candidate. A fixed winner lying on the anchor's
  /// border marks the info forced.
  /// </summary>
  private static void AssignContentPortCandidate(LayoutGraph graph, ContentEdgeInfo contentEdgeInfo, PortAssignment portAssignment, bool atSource) {
    IList<object> candidates = portAssignment.GetCandidates(atSource);
    if (CollectionExtensions.IsEmptyCollection<object>(candidates)) {
      return;
    }
    PortCandidate bestCandidate = null;
    if (candidates.Count == 1) {
      bestCandidate = (PortCandidate)candidates[0];
    }
    else {
      double minCost = double.MaxValue;
      for (IEnumerator enumerator = candidates.GetEnumerator(); enumerator.MoveNext(); ) {
        PortCandidate candidate = (PortCandidate)enumerator.Current;
        if (candidate.Cost <= minCost) {
          minCost = candidate.Cost;
          bestCandidate = candidate;
        }
      }
    }
    if (bestCandidate == null) {
      throw new InvalidOperationException("Did not find PortCandidate");
    }
    if (bestCandidate.Fixed && IsOnBorder(graph.GetBoundingBox(contentEdgeInfo.GetAnchorNode()), portAssignment, bestCandidate, atSource)) {
      contentEdgeInfo.SetForced(true);
    }
    contentEdgeInfo.SetPortCandidate(bestCandidate);
  }

  /// <summary>
  /// True when the port point is within 1e-6 of a vertical side and between top and bottom, or
  /// within 1e-6 of a horizontal side and between left and right. For rectangle (0,0,100,50),
  /// (100,20) is on the border, while (100,70) and (50,25) are not.
  /// </summary>
  private static bool IsOnBorder(YRectangle rectangle, PortAssignment portAssignment, PortCandidate portCandidate, bool atSource) {
    YPoint portPoint = portAssignment.GetPortPoint(portCandidate, atSource);
    if (Math.Abs(rectangle.X - portPoint.X) >= 1E-06 && Math.Abs((rectangle.X + rectangle.Width) - portPoint.X) >= 1E-06) {
      if (Math.Abs(rectangle.Y - portPoint.Y) >= 1E-06 && Math.Abs((rectangle.Y + rectangle.Height) - portPoint.Y) >= 1E-06) {
        return false;
      }
      if (portPoint.X < rectangle.X || portPoint.X > rectangle.X + rectangle.Width) {
        return false;
      }
    }
    else if (portPoint.Y < rectangle.Y || portPoint.Y > rectangle.Y + rectangle.Height) {
      return false;
    }
    return true;
  }

  /// <summary>
  /// True if any fixed candidate at the chosen end lies outside that end's node.
  /// </summary>
  private static bool HasOutsidePortCandidate(LayoutGraph graph, PortAssignment portAssignment, Edge edge, bool atSource) {
    for (IEnumerator enumerator = portAssignment.GetFixedCandidates(atSource).GetEnumerator(); enumerator.MoveNext(); ) {
      PortCandidate candidate = (PortCandidate)enumerator.Current;
      Node node = atSource ? edge.Source : edge.Target;
      if (PortObstacleAdapter.IsPortOutsideNode(graph, node, candidate)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// True when the node port candidate set provider exists and has a value for either end node.
  /// </summary>
  private static bool HasNodePortCandidateSets(LayoutGraph graph, Edge edge) {
    IDataProvider dataProvider = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
    return dataProvider != null && (dataProvider.Get(edge.Source) != null || dataProvider.Get(edge.Target) != null);
  }

  /// <summary>
  /// Fits port candidates to the segment requests of each flagged edge. A content edge gets a
  /// content port candidate on each segment where the anchor encloses the other end, plus a 1 by 1
  /// marker obstacle for a fixed unforced one. For other edges, group ends whose fixed candidates
  /// lie inside the group get connector segments; this requires a dynamic decomposition.
  /// </summary>
  internal static void InsertContentEdgeObstacles(LayoutGraph graph, GroupingSupport groupingSupport, EdgeRouter edgeRouter, PolylineRoutingContext routingContext, IEdgeMap contentEdges) {
    GraphPartition partition = edgeRouter.Partition;
    // Null when the partition is not dynamic, and then no obstacle is inserted.
    DynamicObstacleDecomposition decomposition = partition.Partition as DynamicObstacleDecomposition;
    for (IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
      Edge edge = edgeCursor.Edge;
      if (routingContext.IsEdgeFlagged(edge)) {
        SegmentedPathRequest segmentedRequest = routingContext.GetEdgeInfo(edge, partition);
        ContentEdgeInfo contentEdgeInfo = contentEdges == null ? null : (ContentEdgeInfo)contentEdges.Get(edge);
        if (contentEdgeInfo != null) {
          for (IEnumerator enumerator = segmentedRequest.GetSegmentRequests().GetEnumerator(); enumerator.MoveNext(); ) {
            PathRequest request = (PathRequest)enumerator.Current;
            PortCandidate sourceCandidate;
            PortCandidate targetCandidate;
            // Only segments whose anchor end encloses the other end are content segments; the
            // continue skips all others.
            if (request.Source.Data == contentEdgeInfo.GetAnchorNode() && request.Source.Bounds.Contains(request.Target.Bounds)) {
              AssignContentPortCandidate(graph, contentEdgeInfo, request.GetPortCandidateInfo(), true);
              sourceCandidate = contentEdgeInfo.GetPortCandidate();
              if (sourceCandidate != null) {
                // Widening the candidate to direction Any lets the path leave the port in any
                // direction while keeping a fixed offset.
                SetPortCandidates(request, segmentedRequest, CreateAnyDirectionCandidates(sourceCandidate), true);
              }
            }
            else if (request.Target.Data == contentEdgeInfo.GetAnchorNode() && request.Target.Bounds.Contains(request.Source.Bounds)) {
              AssignContentPortCandidate(graph, contentEdgeInfo, request.GetPortCandidateInfo(), false);
              targetCandidate = contentEdgeInfo.GetPortCandidate();
              if (targetCandidate != null) {
                SetPortCandidates(request, segmentedRequest, CreateAnyDirectionCandidates(targetCandidate), false);
              }
            }
            else {
              continue;
            }
            request.SetContentEdgeInfo(contentEdgeInfo);
            PortCandidate contentCandidate = contentEdgeInfo.GetPortCandidate();
            // A forced candidate lies on the anchor border, so only fixed candidates off the
            // border get a port obstacle.
            if (contentCandidate != null && contentCandidate.Fixed && !contentEdgeInfo.IsForced() && decomposition != null) {
              YPoint portLocation = GetPortLocation(request.Source.Data == contentEdgeInfo.GetAnchorNode() ? request.Source : request.Target, contentCandidate);
              YRectangle portBox = new YRectangle((portLocation.X - 0.5), (portLocation.Y - 0.5), 1d, 1d);
              decomposition.InsertObstacle(partition.CreateObstacle(portBox, new DirectContentPathSearchExtension.ContentEdgeMarker()), partition.GetPadding());
            }
          }
        }
        else if (decomposition != null) {
          // Candidates are collected for all segments before any connector is inserted, so the
          // scan sees only the original segments. FindOutsidePortCandidate may also narrow a
          // segment's candidates in this pass.
          HashMap sourceCandidates = new HashMap();
          HashMap targetCandidates = new HashMap();
          IList<object> requests = segmentedRequest.GetSegmentRequests();
          for (int i = 0; i < requests.Count; ++i) {
            PathRequest request = (PathRequest)requests[i];
            PortCandidate sourceCandidate = FindOutsidePortCandidate(segmentedRequest, request, groupingSupport, true);
            if (sourceCandidate != null) {
              sourceCandidates[request] = sourceCandidate;
            }
            PortCandidate targetCandidate = FindOutsidePortCandidate(segmentedRequest, request, groupingSupport, false);
            if (targetCandidate != null) {
              targetCandidates[request] = targetCandidate;
            }
          }
          // Inserting at i puts the source connector before the request, and ++i steps back onto
          // the request. The target connector goes at i + 1 and ++i steps past it. For one segment
          // R the result is source connector, R, target connector.
          for (int i = 0; i < requests.Count; ++i) {
            PathRequest request = (PathRequest)requests[i];
            PortCandidate sourceCandidate = (PortCandidate)sourceCandidates[request];
            if (sourceCandidate != null) {
              PathRequest sourceRequest = CreateConnectorRequest(request, partition, decomposition, sourceCandidate, edge, true);
              segmentedRequest.InsertSegment(i, sourceRequest);
              ++i;
            }
            PortCandidate targetCandidate = (PortCandidate)targetCandidates[request];
            if (targetCandidate != null) {
              PathRequest targetRequest = CreateConnectorRequest(request, partition, decomposition, targetCandidate, edge, false);
              segmentedRequest.InsertSegment(i + 1, targetRequest);
              ++i;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Writes the candidates to the whole segmented request when the segment's end is the overall
  /// end, and otherwise to that segment only.
  /// </summary>
  private static void SetPortCandidates(PathRequest request, SegmentedPathRequest segmentedRequest, ICollection<object> candidates, bool atSource) {
    if (atSource) {
      if (segmentedRequest.Source == request.Source) {
        segmentedRequest.SetSourcePortCandidates(candidates);
      }
      else {
        request.SetSourcePortCandidates(candidates);
      }
    }
    else if (segmentedRequest.Target == request.Target) {
      segmentedRequest.SetTargetPortCandidates(candidates);
    }
    else {
      request.SetTargetPortCandidates(candidates);
    }
  }

  /// <summary>
  /// Splits off a group end with an inside fixed port. It inserts a 1 by 1 obstacle at the port,
  /// builds a connector request between that obstacle and the group obstacle, and reroutes the
  /// original request through a border candidate. The connector carries a forced ContentEdgeInfo
  /// anchored at the edge's end node, so its search uses neighbors of that node's cells.
  /// </summary>
  private static PathRequest CreateConnectorRequest(PathRequest request, GraphPartition partition, DynamicObstacleDecomposition decomposition, PortCandidate portCandidate, Edge edge, bool atSource) {
    Obstacle groupObstacle = atSource ? request.Source : request.Target;
    YPoint portLocation = GetPortLocation(groupObstacle, portCandidate);
    Obstacle portObstacle = partition.CreateObstacle(new YRectangle((portLocation.X - 0.5), (portLocation.Y - 0.5), 1d, 1d), new DirectContentPathSearchExtension.ContentEdgeMarker());
    decomposition.InsertObstacle(portObstacle, partition.GetPadding());
    PathRequest connectorRequest;
    if (atSource) {
      // At the source end the connector runs from the port obstacle's center to the group obstacle
      // in any direction; the target case mirrors this.
      ObjectArrayList connectorSourceCandidates = CreateCenterCandidates(portCandidate);
      ObjectArrayList connectorTargetCandidates = CreateAnyDirectionCandidates(portCandidate);
      connectorRequest = new PathRequest(portObstacle, groupObstacle, edge.Source, edge.Target, request.Descriptor.CreateCopy(), connectorSourceCandidates, connectorTargetCandidates);
    }
    else {
      ObjectArrayList connectorSourceCandidates = CreateAnyDirectionCandidates(portCandidate);
      ObjectArrayList connectorTargetCandidates = CreateCenterCandidates(portCandidate);
      connectorRequest = new PathRequest(groupObstacle, portObstacle, edge.Source, edge.Target, request.Descriptor.CreateCopy(), connectorSourceCandidates, connectorTargetCandidates);
    }
    ContentEdgeInfo contentEdgeInfo = new ContentEdgeInfo(atSource ? edge.Source : edge.Target);
    PortCandidate borderCandidate = CreateBorderCandidate(groupObstacle, portCandidate);
    contentEdgeInfo.SetPortCandidate(borderCandidate);
    contentEdgeInfo.SetForced(true);
    connectorRequest.SetContentEdgeInfo(contentEdgeInfo);
    // The original request now starts or ends at the border point instead of at the inside port.
    if (atSource) {
      ObjectArrayList sourceCandidates = new ObjectArrayList();
      sourceCandidates.Add(borderCandidate);
      request.SetSourcePortCandidates(sourceCandidates);
    }
    else {
      ObjectArrayList targetCandidates = new ObjectArrayList();
      targetCandidates.Add(borderCandidate);
      request.SetTargetPortCandidates(targetCandidates);
    }
    return connectorRequest;
  }

  /// <summary>
  /// Returns the fixed candidate a connector should start from, or null. It returns null when the
  /// request does not touch the node end, the end is not a group, no fixed candidate exists or the
  /// group encloses the other end. If any candidate fails IsPortCandidateOutside, those candidates
  /// become the segment's candidates and null is returned.
  /// </summary>
  private static PortCandidate FindOutsidePortCandidate(SegmentedPathRequest segmentedRequest, PathRequest request, GroupingSupport groupingSupport, bool atSource) {
    if (atSource && !request.IsAtSourceNode() || !atSource && !request.IsAtTargetNode()) {
      return null;
    }
    Obstacle obstacle = atSource ? request.Source : request.Target;
    if (!groupingSupport.IsGroupNode((Node)obstacle.Data)) {
      return null;
    }
    PortAssignment portAssignment = request.GetPortCandidateInfo();
    if (CollectionExtensions.IsEmptyCollection<object>(portAssignment.GetFixedCandidates(atSource))) {
      return null;
    }
    YRectangle groupBounds = obstacle.Bounds;
    YRectangle otherBounds = (atSource ? request.Target : request.Source).Bounds;
    if (groupBounds.Contains(otherBounds)) {
      return null;
    }
    ObjectArrayList outsideCandidates = new ObjectArrayList();
    ObjectArrayList otherCandidates = new ObjectArrayList();
    for (IEnumerator enumerator = portAssignment.GetCandidates(atSource).GetEnumerator(); enumerator.MoveNext(); ) {
      PortCandidate candidate = (PortCandidate)enumerator.Current;
      if (IsPortCandidateOutside(groupBounds, portAssignment, candidate, atSource)) {
        outsideCandidates.Add(candidate);
      }
      else {
        otherCandidates.Add(candidate);
      }
    }
    if (outsideCandidates.IsEmpty()) {
      return null;
    }
    if (!otherCandidates.IsEmpty()) {
      SetPortCandidates(request, segmentedRequest, otherCandidates, atSource);
      return null;
    }
    // Cheapest wins; with strict >, a tie keeps the earlier candidate.
    PortCandidate bestCandidate = (PortCandidate)outsideCandidates[0];
    for (int i = 1; i < outsideCandidates.Count; ++i) {
      PortCandidate candidate = (PortCandidate)outsideCandidates[i];
      if (bestCandidate.Cost > candidate.Cost) {
        bestCandidate = candidate;
      }
    }
    // Direction Any is replaced by the side facing the other end, retrying with margins 10, 5 and
    // 0 until one side clears.
    if (bestCandidate.Direction == PortDirections.Any) {
      int direction = GetRelativeDirection(groupBounds, otherBounds, 10);
      if (direction == -1) {
        direction = GetRelativeDirection(groupBounds, otherBounds, 5);
      }
      if (direction == -1) {
        direction = GetRelativeDirection(groupBounds, otherBounds, 0);
      }
      bestCandidate = PortCandidate.CreateCandidate(bestCandidate.XOffset, bestCandidate.YOffset, (PortDirections)direction, bestCandidate.Cost);
    }
    ObjectArrayList chosenCandidates = new ObjectArrayList();
    chosenCandidates.Add(bestCandidate);
    SetPortCandidates(request, segmentedRequest, chosenCandidates, atSource);
    return bestCandidate;
  }

  /// <summary>
  /// True only for a fixed candidate that is neither outside the rectangle nor on its border.
  /// </summary>
  internal static bool IsPortCandidateOutside(YRectangle rectangle, PortAssignment portAssignment, PortCandidate portCandidate, bool atSource) {
    return portCandidate.Fixed && !PortObstacleAdapter.IsPortOutsideRectangle(rectangle, portCandidate) && !IsOnBorder(rectangle, portAssignment, portCandidate, atSource);
  }

  /// <summary>
  /// Center of the obstacle bounds plus the candidate offsets.
  /// </summary>
  private static YPoint GetPortLocation(Obstacle obstacle, PortCandidate portCandidate) {
    YRectangle bounds = obstacle.Bounds;
    double centerX = bounds.X + bounds.Width * 0.5d;
    double centerY = bounds.Y + bounds.Height * 0.5d;
    return new YPoint(centerX + portCandidate.XOffset, centerY + portCandidate.YOffset);
  }

  /// <summary>
  /// Returns a side code when the other rectangle lies beyond the group by more than margin,
  /// testing smaller Y, larger X, larger Y and smaller X in that order; otherwise it returns -1.
  /// With group (0,0,100,100) and other (105,20,20,10), margins 10 and 5 give -1 and margin 0 gives
  /// 4.
  /// </summary>
  private static int GetRelativeDirection(YRectangle groupBounds, YRectangle otherBounds, int margin) {
    if (otherBounds.Y + otherBounds.Height < groupBounds.Y - margin) {
      return 1;
    }
    if (otherBounds.X > groupBounds.X + groupBounds.Width + margin) {
      return 4;
    }
    if (otherBounds.Y > groupBounds.Y + groupBounds.Height + margin) {
      return 2;
    }
    if (otherBounds.X + otherBounds.Width < groupBounds.X - margin) {
      return 8;
    }
    return -1;
  }

  /// <summary>
  /// Empty type whose instances tag the port obstacles inserted here.
  /// </summary>
  internal class ContentEdgeMarker {
  }
}
