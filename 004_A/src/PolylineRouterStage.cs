/*
 * Routes the edges marked for rerouting with an EdgeRouter. Configure sets fixed spacing and the
 * routing style; ConfigureWithData then runs the router. In incremental mode it first installs
 * temporary edge layout descriptors and port constraint providers, routes, then puts the graph's
 * original providers back. This steers directed edges between vertically separated nodes to leave
 * and enter them through the facing sides.
 */
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;

internal class PolylineRouterStage : ILayoutRunner
{
  /// <summary>
  /// Reads the edges to route from the partial layout's route-edge key; with the scope set later,
  /// only those edges are routed.
  /// </summary>
  private readonly EdgeRouter router;

  internal PolylineRouterStage() => this.router = new EdgeRouter()
  {
    AffectedEdgesDpKey = zaldaNia.Layout.Partial.PartialLayout.RouteEdgeDpKey
  };

  public virtual void Configure(PartialRoutingContext context)
  {
    this.router.MinimumNodeToEdgeDistance = 4.0;
    // Mode 0 turns polyline routing off and mode 4 turns it on; other modes leave the router's
    // setting unchanged.
    if (context.Mode() == 0)
      this.router.PolylineRouting = false;
    else if (context.Mode() == 4)
      this.router.PolylineRouting = true;
    EdgeLayoutDescriptor defaultEdgeLayoutDescriptor = this.router.DefaultEdgeLayoutDescriptor;
    defaultEdgeLayoutDescriptor.MinimumEdgeToEdgeDistance = 5.0;
    // Incremental runs default to vertical monotonic paths; ConfigureWithData refines this per
    // edge.
    defaultEdgeLayoutDescriptor.MonotonicPathRestriction = context.IsIncremental() ? MonotonicPathRestriction.Vertical : MonotonicPathRestriction.None;
  }

  public virtual ILayoutAlgorithm CreateAlgorithm() => this.router;

  public virtual void ConfigureWithData(PartialRoutingContext context, IDataProvider routedEdges)
  {
    LayoutGraph graph = context.Graph();
    // The original providers are read before anything is replaced, so they can be restored after
    // routing.
    IDataProvider dataProvider1 = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
    IDataProvider dataProvider2 = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
    IDataProvider dataProvider3 = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
    IDataProvider dataProvider4 = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
    IDataProvider dataProvider5 = graph.GetDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey);
    if (context.IsIncremental())
    {
      IDataProvider dataProvider6 = graph.GetDataProvider(zaldaNia.Layout.Partial.PartialLayout.DirectedEdgesDpKey);
      // Two shared descriptors, vertical monotonic for directed edges and unrestricted for the
      // rest; both are copies, so the router's default stays untouched.
      EdgeLayoutDescriptor layoutDescriptor1 = this.router.DefaultEdgeLayoutDescriptor.CreateCopy();
      layoutDescriptor1.MonotonicPathRestriction = MonotonicPathRestriction.Vertical;
      EdgeLayoutDescriptor layoutDescriptor2 = layoutDescriptor1.CreateCopy();
      layoutDescriptor2.MonotonicPathRestriction = MonotonicPathRestriction.None;
      IEdgeMap data1 = Maps.CreateHashedEdgeMap();
      graph.AddDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey, data1);
      INodeMap data2 = Maps.CreateHashedNodeMap();
      INodeMap data3 = Maps.CreateHashedNodeMap();
      LayoutGraph layoutGraph = graph;
      EdgeDpKey<PortConstraint> sourcePortConstraintDpKey = PortConstraintKeys.SourcePortConstraintDpKey;
      IDataProvider dataProvider7;
      IDataProvider dataProvider8;
      // Each temporary constraint map is wrapped together with the existing provider when there is
      // one, otherwise used alone.
      if (dataProvider1 != null)
      {
        dataProvider7 = new DataProviderWrapper(data2, dataProvider1);
        dataProvider8 = dataProvider7;
      }
      else
      {
        dataProvider7 = data2;
        dataProvider8 = dataProvider7;
      }
      layoutGraph.AddDataProvider(sourcePortConstraintDpKey, dataProvider8);
      LayoutGraph layoutGraph2 = graph;
      EdgeDpKey<PortConstraint> constraintDpKey = PortConstraintKeys.TargetPortConstraintDpKey;
      IDataProvider dataProvider9;
      if (dataProvider2 != null)
      {
        dataProvider7 = new DataProviderWrapper(data3, dataProvider2);
        dataProvider9 = dataProvider7;
      }
      else
      {
        dataProvider7 = data3;
        dataProvider9 = dataProvider7;
      }
      layoutGraph2.AddDataProvider(constraintDpKey, dataProvider9);
      IEdgeCursor edgeCursor = graph.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
        // Without the directed-edges provider every edge counts as directed.
        bool flag = dataProvider6 == null || dataProvider6.GetBool(edge);
        EdgeLayoutDescriptor layoutDescriptor3;
        // An edge's own descriptor is copied before its restriction is changed, so the caller's
        // descriptor is not altered.
        if (dataProvider5 != null && dataProvider5.Get(edge) != null)
        {
          layoutDescriptor3 = ((EdgeLayoutDescriptor) dataProvider5.Get(edge)).CreateCopy();
          layoutDescriptor3.MonotonicPathRestriction = flag ? MonotonicPathRestriction.Vertical : MonotonicPathRestriction.None;
        }
        else
          layoutDescriptor3 = flag ? layoutDescriptor1 : layoutDescriptor2;
        data1.Set(edge, layoutDescriptor3);
        // Gap needed for vertical ports: both minimum segment lengths plus 5 plus the halos facing
        // each other. Example: lengths 10 and 10 and facing halos 5 and 5 need 35, so a vertical
        // gap of 40 qualifies.
        double requiredGap = layoutDescriptor3.MinimumFirstSegmentLength + layoutDescriptor3.MinimumLastSegmentLength + 5.0;
        NodeHalo halo1 = NodeHalo.GetHalo(graph, edge.Source);
        NodeHalo halo2 = NodeHalo.GetHalo(graph, edge.Target);
        if (graph.GetCenterY(edge.Source) < graph.GetCenterY(edge.Target))
          requiredGap += halo1.bottom + halo2.Top;
        else
          requiredGap += halo1.Top + halo2.bottom;
        // Only routed directed edges with enough room get weak constraints: south at the node with
        // the smaller center Y, north at the other, unless that end already has a strong
        // constraint or free port candidates.
        if (routedEdges.GetBool(edge) & flag && PolylineRouterStage.GetVerticalGap(edge, graph) >= requiredGap)
        {
          bool south = graph.GetCenterY(edge.Source) < graph.GetCenterY(edge.Target);
          if (!zaldaNia.Layout.Partial.PartialLayout.HasStrongPortConstraint(edge, dataProvider1) && !zaldaNia.Layout.Partial.PartialLayout.HasFreePortCandidates(edge, dataProvider3))
            data2.Set(edge, PortConstraint.Create(south ? PortSide.South : PortSide.North, false));
          if (!zaldaNia.Layout.Partial.PartialLayout.HasStrongPortConstraint(edge, dataProvider2) && !zaldaNia.Layout.Partial.PartialLayout.HasFreePortCandidates(edge, dataProvider4))
            data3.Set(edge, PortConstraint.Create(south ? PortSide.North : PortSide.South, false));
        }
        edgeCursor.Next();
      }
    }
    // Routes only the edges selected by the affected-edges key.
    this.router.Scope = Scope.RouteAffectedEdges;
    this.router.ApplyLayout(graph);
    if (!context.IsIncremental())
      return;
    // Removes the temporary providers and reinstates the originals, leaving no key registered
    // where none existed before.
    graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
    if (dataProvider1 != null)
      graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, dataProvider1);
    graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
    if (dataProvider2 != null)
      graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, dataProvider2);
    graph.RemoveDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey);
    if (dataProvider5 == null)
      return;
    graph.AddDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey, dataProvider5);
  }

  /// <summary>
  /// Clear vertical distance between the two nodes' boxes in either order, or 0 when they overlap
  /// vertically. Example: source at Y 0 with height 30 and target at Y 50 give 20.
  /// </summary>
  private static double GetVerticalGap(Edge edge, LayoutGraph graph)
  {
    YRectangle boundingBox1 = graph.GetBoundingBox(edge.Source);
    YRectangle boundingBox2 = graph.GetBoundingBox(edge.Target);
    if (boundingBox1.Y + boundingBox1.Height < boundingBox2.Y)
      return boundingBox2.Y - (boundingBox1.Y + boundingBox1.Height);
    return boundingBox2.Y + boundingBox2.Height < boundingBox1.Y ? boundingBox1.Y - (boundingBox2.Y + boundingBox2.Height) : 0.0;
  }
}
