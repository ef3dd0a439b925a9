using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.SeriesParallel;
using IComparer_ = System.Collections.Generic.IComparer<object>;

internal abstract class SeriesParallelRouter : INodeLocator
{
  internal const double Tolerance = 0.01;

  private const sbyte OrthogonalStyle = 0;
  private const sbyte OctilinearStyle = 1;
  private const sbyte PolylineStyle = 2;

  public abstract EdgeGroupBounds LocateNode(Node node, SeriesParallelContext context);

  /// <summary>
  /// Assigns the ports of the given node. The in-edges and out-edges of the node
  /// are ordered by the given end points. Edges that stand for other edges
  /// are hidden meanwhile and get the ports of the edges they stand for afterwards.
  /// </summary>
  /// <param name="node"> The <tt>Node</tt> to assign ports for.</param>
  /// <param name="inEdgeBounds"> The bounds holding the end points of the incoming edges.</param>
  /// <param name="outEdgeBounds"> The bounds holding the end points of the outgoing edges.</param>
  /// <param name="context"> The layout context.</param>
  public static void AssignPortsAndRestore(Node node, EdgeGroupBounds inEdgeBounds, EdgeGroupBounds outEdgeBounds, SeriesParallelContext context)
  {
    LayoutGraph graph = context.Graph();
    IEdgeMap edgeInfos = context.EdgeInfos();
    IEdgeMap edgeRoutes = context.EdgeRoutes();
    LayoutGraphHider graphHider = new LayoutGraphHider(graph);

    // hide constraining paths
    IEdgeCursor edgeCursor = node.GetEdgeCursor();
    while (edgeCursor.Ok) {
      Edge key = edgeCursor.Edge;
      // hide constraining edges
      if (edgeInfos.Get(key) is SeriesParallelLayout.EdgePair) {
        // Edges whose info is an EdgePair are hidden so that the sorting and port assignment below
        // see only the edges they stand for.
        graphHider.Hide(key);
      }
      edgeCursor.Next();
    }

    // sort edges of node
    if (node.InDegree > 0) {
      // In-edges are ordered by the x of their target end points, which makes the port order
      // follow the left-to-right order of the end points.
      node.SortInEdges(CreateOrderComparer(inEdgeBounds.TargetEndPoints(), edgeRoutes));
    }
    if (node.OutDegree > 0) {
      node.SortOutEdges(CreateOrderComparer(outEdgeBounds.SourceEndPoints(), edgeRoutes));
    }

    // assign port constraint to node
    GroupNodeExpander expander = context.RoutingContext();
    IPortAssignment portAssignment;
    if (!expander.IsOutDummy(node) && !expander.IsInDummy(node)) {
      portAssignment = context.GetPortAssignment(node);
    } else {
      // In and out dummy nodes get center ports at ratio 0.5 instead of the node's own assignment.
      portAssignment = new DefaultPortAssignment(PortAssignmentMode.Center, 0.5);
    }

    bool setConnectors;
    if (portAssignment is DefaultPortAssignment) {
      // Connectors are only passed to the assignment when the context uses a fork at this node.
      setConnectors = context.IsForkAtNode((DefaultPortAssignment) portAssignment);
      if (setConnectors) {
        DefaultPortAssignment defaultPortAssignment = (DefaultPortAssignment) portAssignment;
        if (node.InDegree > 0) {
          defaultPortAssignment.SetTopConnectors(inEdgeBounds.TargetEndPoints());
        }
        if (node.OutDegree > 0) {
          defaultPortAssignment.SetBottomConnectors(outEdgeBounds.SourceEndPoints());
        }
      }
    } else {
      setConnectors = false;
    }

    // This must run after the edges are sorted and the connectors are set, because the ports
    // follow the current edge order.
    portAssignment.AssignPorts(graph, node);

    if (setConnectors) {
      DefaultPortAssignment defaultPortAssignment = (DefaultPortAssignment) portAssignment;
      if (node.InDegree > 0) {
        // The connectors are cleared after use so that later AssignPorts calls do not reuse these
        // end points.
        defaultPortAssignment.SetTopConnectors(null);
      }
      if (node.OutDegree > 0) {
        defaultPortAssignment.SetBottomConnectors(null);
      }
    }

    // add again path constraining edges
    IEdgeCursor edgeCursor1 = graphHider.GetHiddenEdgeCursor();
    while (edgeCursor1.Ok) {
      Edge key = edgeCursor1.Edge;
      // unhide constraining edges again
      graphHider.UnhideEdge(key);
      // take over the ports of the edges they stand for
      object obj = edgeInfos.Get(key);
      if (obj is SeriesParallelLayout.EdgePair) {
        SeriesParallelLayout.EdgePair edgePair = (SeriesParallelLayout.EdgePair) obj;
        // The hidden edge takes the source port of the pair edge selected with true and the target
        // port of the one selected with false.
        graph.SetSourcePointRel(key, graph.GetSourcePointRel(edgePair.SelectEdge(true)));
        graph.SetTargetPointRel(key, graph.GetTargetPointRel(edgePair.SelectEdge(false)));
      }
      edgeCursor1.Next();
    }
  }

  /// <summary>
  /// Arranges the first node above and the second node below the given bounds
  /// and routes the edges between them and the bounds.
  /// </summary>
  /// <param name="port_constraints">
  /// The bounds holding the end points of the edges to the two nodes.
  /// </param>
  /// <param name="node1">
  /// The node to be arranged at the upper position.
  /// </param>
  /// <param name="node2">
  /// The node to be arranged at the lower position.
  /// </param>
  /// <param name="context">
  /// The layout context to be queried for diverse layout
  /// option values.
  /// </param>
  public virtual void RouteBetweenNodes(EdgeGroupBounds port_constraints, Node node1, Node node2, SeriesParallelContext context)
  {
    LayoutGraph graph = context.Graph();

    bool integratedLabeling = context.IsIntegratedEdgeLabeling();
    double spacing;
    EdgeGroupBounds info1 = context.CreateNodeLayout(node1);
    // transfer settings
    info1.AddNode(node1, graph);
    // center both parts
    info1.Translate(port_constraints.Bounds().CenterX() - info1.Bounds().CenterX(), 0d);
    // change constraining edges
    AssignPortsAndRestore(node1, null, port_constraints, context);
    // place edge labels
    if (integratedLabeling)
    {
      SeriesParallelEdgeLabelPlacer labelPlacer = new SeriesParallelEdgeLabelPlacer(node1, graph, context.NodeInfoMap(), context.EdgeInfos());
      labelPlacer.ArrangeEdgeLabels(info1, context, port_constraints.SourceEndPoints(), null);
    }
    // compute desired edge length
    spacing = ComputeSpacing(port_constraints.SourceEndPoints(), graph, true, context, info1);
    double topClearance = GetTopClearance(port_constraints, spacing, context);
    // move first instance above the bounds
    info1.Translate(0d, port_constraints.MinY() - topClearance - info1.MaxY());
    port_constraints.AddNode(node1, graph);
    // The merge comes before node2 is laid out, so node2 is centered on the combined bounds.
    port_constraints.MergeWith(info1, false);
    // lay out second instance
    EdgeGroupBounds info2 = context.CreateNodeLayout(node2);
    info2.AddNode(node2, graph);
    info2.Translate(port_constraints.Bounds().CenterX() - info2.Bounds().CenterX(), 0d);
    AssignPortsAndRestore(node2, port_constraints, null, context);
    if (integratedLabeling)
    {
      SeriesParallelEdgeLabelPlacer labelPlacer = new SeriesParallelEdgeLabelPlacer(node2, graph, context.NodeInfoMap(), context.EdgeInfos());
      labelPlacer.ArrangeEdgeLabels(info2, context, null, port_constraints.TargetEndPoints());
    }
    // compute desired edge length
    spacing = ComputeSpacing(port_constraints.TargetEndPoints(), graph, false, context, info2);
    double bottomClearance = GetBottomClearance(port_constraints, spacing, context);
    // move second instance below the bounds
    info2.Translate(0d, port_constraints.MaxY() + bottomClearance - info2.MinY());
    port_constraints.AddNode(node2, graph);
    port_constraints.MergeWith(info2, false);
    // lay out edges
    RouteBottomSegments(info1, port_constraints, port_constraints, context);
    // lay out edge
    RouteTopSegments(info2, port_constraints, port_constraints, context);
  }

  /// <summary>
  /// Computes the distance between the given bounds and the part placed
  /// above them, that the edges leaving the bounds at their source side need.
  /// </summary>
  /// <param name="port_constraints">
  /// The bounds holding the end points of the edges.
  /// </param>
  /// <param name="allowedTerminalToHelperDist">
  /// the additional spacing needed by the edges
  /// </param>
  /// <param name="context">The layout context.</param>
  /// <returns>
  /// The desired distance. The double value shall be positive or zero.
  /// </returns>
  public virtual double GetTopClearance(EdgeGroupBounds port_constraints, double allowedTerminalToHelperDist, SeriesParallelContext context)
  {
    // get incoming edges constraints info
    IList<object> incomingEdgePortCandidates = port_constraints.SourceEndPoints();
    // handle special cases here
    // no edges? should not happen at all!
    if (incomingEdgePortCandidates.Count <= 1)
    {
      // This single-edge path applies only when the edge's source point already has the end
      // point's x, so the edge is straight.
      EdgeGroupBounds.EdgeEndPoint edgePortCandidate = (EdgeGroupBounds.EdgeEndPoint) incomingEdgePortCandidates [0];
      if (context.Graph().GetSourcePointAbs(edgePortCandidate.Edge()).X == edgePortCandidate.GetX()) {
        Edge edge = edgePortCandidate.Edge();
        EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);
        EdgeGroupBounds.NodeBox nodeBox = port_constraints.Bounds();
        // The offset is the gap between the top of the bounds and the top of their node box, which
        // already counts toward the clearance. For example, a required 20 with an offset of 5
        // returns 15, and the result is never below 0.
        double offset = nodeBox != null ? nodeBox.GetMinY() - port_constraints.MinY() : 0d;
        return Math.Max(0d, Math.Max(context.MinimumNodeToNodeDistance(), Math.Max(edgeLayoutDescriptor.MinimumLength, Math.Max(edgeLayoutDescriptor.MinimumFirstSegmentLength, edgeLayoutDescriptor.MinimumLastSegmentLength))) - offset);
      }
    }

    // determine maximum of minimum lengths of sequence
    LayoutGraph graph = context.Graph();
    double minFirstSegmentLength = 0d;
    double minLastSegmentLength = 0d;
    double minLength = 0d;
    IToggleable iterator = CollectionExtensions.AsIterator<object>(incomingEdgePortCandidates);
    while (iterator.IsEnabled())
    {
      EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
      Edge edge = port_candidate.Edge();
      EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);

      minFirstSegmentLength = Math.Max(minFirstSegmentLength, edgeLayoutDescriptor.MinimumFirstSegmentLength);
      // horizontal distance between the source port and the end point
      double horizontalLength = Math.Abs(port_candidate.GetX() - graph.GetSourcePointAbs(edge).X);

      // forecast length of last segment of edge
      double targetOffset = graph.GetHeight(edge.Target) * 0.5 + graph.GetTargetPointRel(edge).Y;
      // This forecasts how far the target port sits below the top of the bounds. That length
      // already counts toward the edge's minimum length.
      double lastSegmentLength = port_candidate.GetY() - targetOffset - port_constraints.MinY();

      // Only the part of the minimum length that the horizontal run and the forecast last segment
      // do not cover is still needed.
      minLength = Math.Max(minLength, Math.Max(0d, edgeLayoutDescriptor.MinimumLength - horizontalLength - lastSegmentLength));
      minLastSegmentLength = Math.Max(minLastSegmentLength, Math.Max(0d, edgeLayoutDescriptor.MinimumLastSegmentLength - lastSegmentLength));
    }

    // The result is the first-segment need plus the given spacing plus the last-segment need, each
    // at least the node-to-edge distance, and never below the node-to-node distance. For example,
    // with segments of 10 and 5, a node-to-edge distance of 8 and a spacing of 4, the result is 10
    // + 4 + 8 = 22.
    return Math.Max(context.MinimumNodeToNodeDistance(), Math.Max(minLength, Math.Max(minFirstSegmentLength, context.MinimumNodeToEdgeDistance()) + allowedTerminalToHelperDist + Math.Max(minLastSegmentLength, context.MinimumNodeToEdgeDistance())));
  }

  /// <summary>
  /// Computes the distance between the given bounds and the part placed
  /// below them, that the edges leaving the bounds at their target side need.
  /// </summary>
  /// <param name="port_constraints">
  /// The bounds holding the end points of the edges.
  /// </param>
  /// <param name="allowedTerminalToHelperDist">
  /// the additional spacing needed by the edges
  /// </param>
  /// <param name="context">The layout context.</param>
  /// <returns>
  /// The desired distance. The double value shall be positive or zero.
  /// </returns>
  public virtual double GetBottomClearance(EdgeGroupBounds port_constraints, double allowedTerminalToHelperDist, SeriesParallelContext context)
  {
    // get out_going candidate lists
    IList<object> outgoingEdgePortCandidates = port_constraints.TargetEndPoints();
    // handle special cases here
    // no edges? should not happen at all
    if (outgoingEdgePortCandidates.Count <= 1)
    {
      EdgeGroupBounds.EdgeEndPoint edgePortCandidate = (EdgeGroupBounds.EdgeEndPoint) outgoingEdgePortCandidates [0];
      if (context.Graph().GetTargetPointAbs (edgePortCandidate.Edge()).X == edgePortCandidate.GetX())
      {
        Edge edge = edgePortCandidate.Edge();
        EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);
        EdgeGroupBounds.NodeBox nodeBox = port_constraints.Bounds();
        // This mirrors the top case, using the gap between the bottom of the bounds and the bottom
        // of the node box.
        double offset = port_constraints.Bounds() != null ? port_constraints.MaxY() - nodeBox.GetMaxY() : 0d;
        return Math.Max(0d, Math.Max(context.MinimumNodeToNodeDistance(), Math.Max(edgeLayoutDescriptor.MinimumLength, Math.Max(edgeLayoutDescriptor.MinimumFirstSegmentLength, edgeLayoutDescriptor.MinimumLastSegmentLength))) - offset);
      }
    }

    // determine maximum of minimum lengths of sequence
    double minLastSegmentLength = 0d;
    double minFirstSegmentLength = 0d;
    double minLength = 0d;
    IToggleable iterator = CollectionExtensions.AsIterator<object>(outgoingEdgePortCandidates);
    while (iterator.IsEnabled())
    {
      EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
      Edge edge = port_candidate.Edge();
      Node t = edge.Source;
      EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);

      minLastSegmentLength = Math.Max(minLastSegmentLength, edgeLayoutDescriptor.MinimumLastSegmentLength);

      // horizontal distance between the target port and the end point
      double horizontalLength = Math.Abs(context.Graph().GetTargetPointAbs(edge).X - port_candidate.GetX());

      // forecast length of first segment of edge
      double sourceOffset = context.Graph().GetHeight(t) * 0.5 - context.Graph().GetSourcePointRel(edge).Y;
      // This forecasts the length of the first segment from the source port down to the bottom of
      // the bounds.
      double firstSegmentLength = port_constraints.MaxY() - (port_candidate.GetY() + sourceOffset);

      minLength = Math.Max(minLength, Math.Max(0d, edgeLayoutDescriptor.MinimumLength - horizontalLength - firstSegmentLength));
      minFirstSegmentLength = Math.Max(minFirstSegmentLength, Math.Max(0d, edgeLayoutDescriptor.MinimumFirstSegmentLength - firstSegmentLength));
    }

    return Math.Max(context.MinimumNodeToNodeDistance(), Math.Max(minLength, Math.Max(minFirstSegmentLength, context.MinimumNodeToEdgeDistance()) + allowedTerminalToHelperDist + Math.Max(minLastSegmentLength, context.MinimumNodeToEdgeDistance())));
  }

  /// <summary>
  /// Routes the edges ending at the target end points of the given bounds
  /// according to the routing style of the context.
  /// </summary>
  /// <param name="partBounds">The bounds of the part the edges lead to.</param>
  /// <param name="bounds">The bounds holding the end points of the edges; the routed edges are added to them.</param>
  /// <param name="segmentBounds">The bounds the edge segments are added to.</param>
  /// <param name="context">The layout context.</param>
  public static void RouteTopSegments(EdgeGroupBounds partBounds, EdgeGroupBounds bounds, EdgeGroupBounds segmentBounds, SeriesParallelContext context)
  {
    BottomEdgeRouter router = new BottomEdgeRouter(bounds.TargetEndPoints(), partBounds, context);
    // Style values 0, 1 and 2 come from the constants above. Any other value is routed
    // orthogonally.
    switch (context.RoutingStyle())
    {
      case OctilinearStyle:
        RouteOctilinearEdges(bounds, segmentBounds, router, context);
        break;
      case PolylineStyle:
        RoutePolylineEdges(bounds, segmentBounds, router, context);
        break;
      default:
        RouteOrthogonalEdges(bounds, segmentBounds, router, context);
        break;
    }
  }

  /// <summary>
  /// Routes the edges starting at the source end points of the given bounds
  /// according to the routing style of the context.
  /// </summary>
  /// <param name="partBounds">The bounds of the part the edges come from.</param>
  /// <param name="bounds">The bounds holding the end points of the edges; the routed edges are added to them.</param>
  /// <param name="segmentBounds">The bounds the edge segments are added to.</param>
  /// <param name="context">The layout context.</param>
  public static void RouteBottomSegments(EdgeGroupBounds partBounds, EdgeGroupBounds bounds, EdgeGroupBounds segmentBounds, SeriesParallelContext context)
  {
    TopEdgeRouter router = new TopEdgeRouter(bounds.SourceEndPoints(), partBounds, context);
    switch (context.RoutingStyle())
    {
      case OctilinearStyle:
        RouteOctilinearEdges(bounds, segmentBounds, router, context);
        break;
      case PolylineStyle:
        RoutePolylineEdges(bounds, segmentBounds, router, context);
        break;
      default:
        RouteOrthogonalEdges(bounds, segmentBounds, router, context);
        break;
    }
  }

  /// <summary>
  /// Routes the candidate edges of the given router orthogonally.
  /// </summary>
  private static void RouteOrthogonalEdges(EdgeGroupBounds bounds, EdgeGroupBounds segmentBounds, IEdgeCostModel router, SeriesParallelContext context)
  {
    LayoutGraph graph = context.Graph();
    GroupNodeExpander expander = context.RoutingContext();
    IToggleable iterator = CollectionExtensions.AsIterator<object>(router.GetCandidates());
    while (iterator.IsEnabled())
    {
      EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
      Edge edge = port_candidate.Edge();
      IEdgeLayout edgeLayout1 = graph.GetEdgeLayout(edge);
      // get both connectors of the edge
      YPoint connector1 = router.BendPoint(graph, port_candidate);
      YPoint connector2 = router.ReferencePoint(graph, port_candidate);
      double x1 = connector1.X;
      double x2 = connector2.X;
      double bendY = router.EdgeCost(connector1, connector2, edge);
      EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);

      Node t = router.GetTargetNode(edge);
      if (context.UsesForkAtNode(t))
      {
        if (!expander.IsInDummy(t) && !expander.IsOutDummy(t) && router.CanRoute(x1, x2, edgeLayoutDescriptor))
        {
          IList<object> list = router.BuildBends(x1, x2, bendY, edgeLayoutDescriptor);
          // The fork branch skips edges whose connectors share a column, because they need no
          // bends.
          AddBends(segmentBounds, connector1, connector2, edgeLayout1, list);
        }
        else if (Math.Abs(x2 - x1) > Tolerance)
        {
          IList<object> list = router.SampleBends(x1, x2, bendY);
          AddBends(segmentBounds, connector1, connector2, edgeLayout1, list);
        }
      }
      else
      {// normal case
        ObjectArrayList list = new ObjectArrayList();
        // No bends are added when the connectors lie within Tolerance of the same column, so the
        // edge stays straight.
        if (Math.Abs(connector1.X - connector2.X) > Tolerance) {
          list.Add(new YPoint(connector1.X, bendY));
          list.Add(new YPoint( connector2.X, bendY ));
        }
        AddBends(segmentBounds, connector1, connector2, edgeLayout1, list );
      }

      bounds.AddEdge(edge);
    }
  }

  /// <summary>
  /// Routes the candidate edges of the given router octilinearly.
  /// </summary>
  private static void RouteOctilinearEdges(EdgeGroupBounds bounds, EdgeGroupBounds segmentBounds, IEdgeCostModel router, SeriesParallelContext context)
  {
    LayoutGraph graph = context.Graph();
    IList<object> candidates = router.GetCandidates();
    double diagonalOffset = context.OctilinearDiagonalOffset();
    GroupNodeExpander expander = context.RoutingContext();
    IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
    while (iterator.IsEnabled())
    {
      EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
      Edge edge = port_candidate.Edge();
      IEdgeLayout edgeLayout1 = graph.GetEdgeLayout(edge);
      // get both connectors of the edge
      YPoint connector1 = router.BendPoint(graph, port_candidate);
      YPoint connector2 = router.ReferencePoint(graph, port_candidate);
      double x1 = connector1.X;
      double y1 = connector1.Y;
      double x2 = connector2.X;
      double y2 = connector2.Y;
      double bendY = router.EdgeCost(connector1, connector2, edge);
      double dx = Math.Abs(x1 - x2);
      Node t = router.GetTargetNode(edge);
      // case that both connectors are in the same column
      if (dx < Tolerance)
      {
        // Connectors in the same column get a single straight segment and no bends.
        segmentBounds.AddSegment(x1, y1, x2, y2);
      }
      else if (context.UsesForkAtNode(t))
      {
        EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);

        if (!expander.IsInDummy(t) && !expander.IsOutDummy(t) && router.CanRoute(x1, x2, edgeLayoutDescriptor))
        {
          IList<object> list = router.BuildBends(x1, x2, bendY, edgeLayoutDescriptor);
          AddBends(segmentBounds, connector1, connector2, edgeLayout1, list);
        }
        else if (Math.Abs(x2 - x1) > Tolerance)
        {
          IList<object> list = router.SampleBends(x1, x2, bendY);
          AddBends(segmentBounds, connector1, connector2, edgeLayout1, list);
        }
      }
      else if (dx < diagonalOffset * 2 + 1)
      { // very flat curve
        double halfOffset = Math.Min(diagonalOffset, dx * 0.5);
        double y3 = bendY - halfOffset;
        double y4 = bendY + halfOffset;
        ObjectArrayList list = new ObjectArrayList();
        list.Add(new YPoint(x1, y3));
        list.Add(new YPoint(x2, y4));
        AddBends(segmentBounds, connector1, connector2, edgeLayout1, list);
      }
      else
      {// normal case
        ObjectArrayList list = new ObjectArrayList();
        // The two diagonals each span diagonalOffset in x and y. For x1 0, x2 50 and an offset of
        // 10, the bends are (0,bendY-10), (10,bendY), (40,bendY) and (50,bendY+10).
        list.Add(new YPoint(x1, bendY - diagonalOffset));
        if (x1 < x2) {
          list.Add(new YPoint(x1 + diagonalOffset, bendY));
          list.Add(new YPoint(x2 - diagonalOffset, bendY));
        }
        else
        {
          list.Add(new YPoint(x1 - diagonalOffset, bendY));
          list.Add(new YPoint(x2 + diagonalOffset, bendY));
        }
        list.Add(new YPoint(x2, bendY + diagonalOffset));
        AddBends(segmentBounds, connector1, connector2, edgeLayout1, list);
      }

      bounds.AddEdge(edge);
    }
  }

  /// <summary>
  /// Routes the candidate edges of the given router as polylines.
  /// </summary>
  private static void RoutePolylineEdges(EdgeGroupBounds bounds, EdgeGroupBounds segmentBounds, IEdgeCostModel router, SeriesParallelContext context)
  {
    LayoutGraph graph = context.Graph();
    IToggleable iterator = CollectionExtensions.AsIterator<object>(router.GetCandidates());
    while (iterator.IsEnabled()) {
      EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
      Edge edge = port_candidate.Edge();
      // get both connectors of the edge
      YPoint connector1 = router.BendPoint(graph, port_candidate);
      YPoint connector2 = router.ReferencePoint(graph, port_candidate);
      // In polyline style, the router alone decides the bends.
      IList<object> list = router.RouteEdge(edge, connector1.X, connector2.X);
      AddBends(segmentBounds, connector1, connector2, graph.GetEdgeLayout(edge), list );

      bounds.AddEdge(edge);
    }
  }

  /// <summary>
  /// Adds the given bends to the edge layout and the resulting segments to the bounds.
  /// </summary>
  /// <param name="bounds">The bounds the segments are added to.</param>
  /// <param name="start">The first connector of the edge.
  /// </param>
  /// <param name="end">The second connector of the edge.
  /// </param>
  /// <param name="edgeLayout">The layout of the edge being arranged.
  /// </param>
  /// <param name="bends">The bend points to be used.
  /// </param>
  private static void AddBends(EdgeGroupBounds bounds, YPoint start, YPoint end, IEdgeLayout edgeLayout, IList<object> bends)
  {
    YPoint point = start;
    IToggleable iterator = CollectionExtensions.AsIterator<object>(bends);
    while (iterator.IsEnabled())
    {
      YPoint bend = (YPoint) iterator.GetValue();
      edgeLayout.AddPoint(bend.X, bend.Y);
      // Each bend is added both to the edge layout and as a segment from the previous point, which
      // keeps the bounds matched to the path.
      bounds.AddSegment(point.X, point.Y, bend.X, bend.Y);
      point = bend;
    }
    // The closing segment always goes to end, so an empty bend list gives one straight segment
    // from start to end.
    bounds.AddSegment(point.X, point.Y, end.X, end.Y);
  }

  /// <summary>
  /// Computes the maximal minimum length of the first segment of
  /// the edges given by their end points.
  /// </summary>
  /// <param name="endPoints"> The end points of the edges.</param>
  /// <param name="context">
  /// The layout context to be queried for minimum edge lengths.</param>
  /// <returns>
  /// The maximal length of the first segment or zero.
  /// </returns>
  internal static double MaxFirstSegmentLength(IList<object> endPoints, SeriesParallelContext context)
  {
    double maxLength = 0d;
    IToggleable iterator = CollectionExtensions.AsIterator<object>(endPoints);
    while (iterator.IsEnabled())
    {
      Edge edge = ((EdgeGroupBounds.EdgeEndPoint) iterator.GetValue()).Edge();
      EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);
      maxLength = Math.Max(maxLength, edgeLayoutDescriptor.MinimumFirstSegmentLength);
    }
    return maxLength;
  }

  /// <summary>
  /// Computes the maximal minimum length of the last segment of
  /// the edges given by their end points.
  /// </summary>
  /// <param name="endPoints"> The end points of the edges.</param>
  /// <param name="context">
  /// The layout context to be queried for minimum edge lengths.</param>
  /// <returns>
  /// The maximal length of the last segment or zero.
  /// </returns>
  internal static double MaxLastSegmentLength(IList<object> endPoints, SeriesParallelContext context)
  {
    double maxLength = 0d;
    IToggleable iterator = CollectionExtensions.AsIterator<object>(endPoints);
    while (iterator.IsEnabled())
    {
      Edge edge = ((EdgeGroupBounds.EdgeEndPoint) iterator.GetValue()).Edge();
      EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edge);
      maxLength = Math.Max(maxLength, edgeLayoutDescriptor.MinimumLastSegmentLength);
    }
    return maxLength;
  }

  /// <summary>
  /// Computes the vertical offset that the polyline edges given by their
  /// end points need to respect the minimum polyline segment length and
  /// the minimum slope.
  /// </summary>
  /// <param name="endPoints"> The end points of the edges.</param>
  /// <param name="atSource"> True for the source side, false for the target side of the edges.</param>
  /// <param name="context"> The layout context.</param>
  /// <returns>
  /// The maximal offset or zero.
  /// </returns>
  internal static double MaxSideOffset(IList<object> endPoints, bool atSource, SeriesParallelContext context)
  {
    LayoutGraph graph = context.Graph();
    double maxOffset = 0d;

    IToggleable iterator = CollectionExtensions.AsIterator<object>(endPoints);
    while (iterator.IsEnabled())
    {
      EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
      Edge edge  = port_candidate.Edge();

      double startX = atSource ? graph.GetSourcePointAbs(edge).X : port_candidate.GetX();
      double endX = atSource ? port_candidate.GetX() : graph.GetTargetPointAbs(edge).X;

      // the horizontal difference between the connectors
      double dx = Math.Abs(startX - endX);

      // the minimal length of a polyline segment
      double minSegmentLength = context.MinimumPolylineSegmentLength();
      // The vertical offset makes a segment with horizontal run dx reach minSegmentLength. For
      // example, a minimum of 10 and dx of 6 give sqrt(100 - 36) = 8.
      double offset = dx < minSegmentLength ? Math.Sqrt(Math.Pow(minSegmentLength, 2d) - Math.Pow(dx, 2d)) : 0d;
      // The offset is also kept at least MinimumSlope * dx, so flat segments get steeper.
      maxOffset = Math.Max(maxOffset, Math.Max(offset, context.MinimumSlope() * dx));
    }

    return maxOffset;
  }

  /// <summary>
  /// Computes the spacing that the edges given by their end points need
  /// at the source or target side, depending on the routing style.
  /// </summary>
  /// <param name="endPoints">The end points of the edges.</param>
  /// <param name="graph">The graph to get the edges from.
  /// </param>
  /// <param name="atSource">True for the source side, false for the target side of the edges.
  /// </param>
  /// <param name="context">The layout context.
  /// </param>
  /// <param name="bounds">The bounds of the part the edges belong to.</param>
  /// <returns>
  /// The needed spacing.
  /// </returns>
  public static double ComputeSpacing(IList<object> endPoints, LayoutGraph graph, bool atSource, SeriesParallelContext context, EdgeGroupBounds bounds)
  {
    sbyte style = context.RoutingStyle();

    // case polyline style
    if (style == PolylineStyle)
    {
      return MaxSideOffset(endPoints, atSource, context);
    }

    // get sequence's node
    Edge firstEdge = ((EdgeGroupBounds.EdgeEndPoint) endPoints [0]).Edge();
    Node node = atSource ? firstEdge.Source : firstEdge.Target;
    double diagonalOffset = context.OctilinearDiagonalOffset();
    double offset = style == OctilinearStyle ? diagonalOffset : 0d;

    bool forkAtNode = context.UsesForkAtNode(node);
    bool portDistributed = context.IsPortDistributed(node);

    double spacing = 0d;
    double leftCount = 0d;
    double rightCount = 0d;

    // for each connector...
    EdgeGroupBounds.NodeBox nodeBox = bounds.Bounds();
    IToggleable iterator = CollectionExtensions.AsIterator<object>(endPoints);
    while (iterator.IsEnabled())
    {
      EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
      Edge edge = port_candidate.Edge();

      double startX = atSource ? graph.GetSourcePointAbs(edge).X : port_candidate.GetX();
      double endX = atSource ? port_candidate.GetX() : graph.GetTargetPointAbs(edge).X;

      EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(port_candidate.Edge());
      double minX = nodeBox.GetMinX();
      double maxX = nodeBox.GetMaxX();
      // decide whether a degenerated edge will occur
      // first just determine whether source and target are in the same column
      // if so check further...
      bool degenerated;
      if (Math.Abs(startX - endX) > Tolerance)
      {
        // check if the node is in the way or the first/last segment
        // would be shorter than its minimal length
        if (atSource)
        {
          // An edge counts as degenerated when the node's box spans its end x, or when the
          // horizontal gap to the box side is shorter than the minimum first segment plus the
          // diagonal offset.
          degenerated = (minX < endX && maxX > endX) || !(Math.Abs(endX - (endX > startX ? maxX : minX)) >= edgeLayoutDescriptor.MinimumFirstSegmentLength + offset);
        }
        else if (minX < startX && !(maxX <= startX))
        {
          degenerated = true;
        }
        else
        {
          // This is the target-side counterpart, using the minimum last segment.
          degenerated = Math.Abs(startX - (endX > startX ? minX : maxX)) < edgeLayoutDescriptor.MinimumLastSegmentLength + offset;
        }
      }
      else
      {
        degenerated = false;
      }

      if (portDistributed && !forkAtNode) {
        if (startX < endX) {
          rightCount += 1;
        }
        else if (startX > endX) {
          leftCount += 1;
        }
      }

      // check case orthogonal style
      if (style == OrthogonalStyle)
      {
        if (forkAtNode && degenerated) {
          spacing = Math.Max(spacing, context.MinimumNodeToEdgeDistance());
        }
      }
      // check case octilinear style
      else if (style == OctilinearStyle)
      {
        if (forkAtNode)
        {
          if (degenerated) {
            // A degenerated octilinear edge at a fork reserves three diagonal offsets.
            spacing = Math.Max(spacing, 3 * offset);
          }
          else {
            spacing = Math.Max(spacing, offset);
          }
        }
        else if (Math.Abs(endX - startX) > 2 * offset + 1) {
          spacing = Math.Max(spacing, 2 * offset);
        }
        else {
          // When the edge is too flat for two diagonals, the spacing follows its horizontal run,
          // but is at least one offset.
          spacing = Math.Max(spacing, Math.Max(Math.Abs(endX - startX), offset));
        }
      }
    }

    if (portDistributed && !forkAtNode) {
      double edgeDistance = context.MinimumEdgeToEdgeDistance();
      // Edges going the same way need spacing between them. For example, three edges going right
      // with an edge distance of 5 add 10.
      return spacing + Math.Max(0d, Math.Max((leftCount - 1) * edgeDistance, (rightCount - 1) * edgeDistance));
    }
    return spacing;
  }

  public static IComparer_ CreateOrderComparer(IList<object> endPoints, IEdgeMap edgeMap) {
    return new EdgeXOrderComparer(endPoints, edgeMap);
  }

  private class  EdgeXOrderComparer  : IComparer_  {
    private readonly IEdgeMap edgePositions;
    public EdgeXOrderComparer (IList<object> endPoints, IEdgeMap edgeMap) {
      IToggleable iterator = CollectionExtensions.AsIterator<object>(endPoints);
      while (iterator.IsEnabled()) {
        EdgeGroupBounds.EdgeEndPoint port_candidate = (EdgeGroupBounds.EdgeEndPoint) iterator.GetValue();
        // Positions are written into the given map, so the caller's map holds these points after
        // this constructor runs.
        edgeMap.Set(port_candidate.Edge(), port_candidate.Point ());
      }
      this.edgePositions = edgeMap;
    }
    public virtual int Compare(object edge1, object edge2) {
      Edge first = (Edge) edge1;
      Edge second = (Edge) edge2;
      // An edge with no stored position compares as equal to every other edge.
      if (edgePositions.Get(first) != null && edgePositions.Get(second) != null) {
        double x1 = ((YPoint) edgePositions.Get (first)).X;
        double x2 = ((YPoint) edgePositions.Get (second)).X;
        return Comparers.Compare(x1, x2);
      }
      return 0;
    }
  }
}
