/*
 * Routes groups of edges that share a BusDescriptor (buses) as orthogonal backbones with connector
 * edges, on top of an orthogonal edge router that also holds most of the spacing and grid
 * settings. ApplyLayout first straightens fixed edges for the time of the run, then builds buses
 * and splits any whose fixed edges form separate pieces. It hides every movable edge, sorts each
 * bus into simple routing or full backbone routing, and then unhides everything. Last, it removes
 * collinear bends and restores the original paths of the straightened edges. TrackSettings reads
 * the router's grid and distance settings to place port candidates along node sides before a bus's
 * backbone is routed.
 */
namespace zaldaNia.Layout.Router
{
    /// <summary>
    /// Most public settings are forwarded to the inner orthogonal router, the bus segment router or
    /// the backbone layout instead of being stored here.
    /// </summary>
    public class BusRouter : LayoutStageBase
    {
        /// <summary>
        /// Per-edge BusDescriptor with bus id, fixed flag and group ids; if no provider is
        /// registered under this key, no edge is straightened and no bus is split.
        /// </summary>
        public static readonly zaldaNia.Algorithms.EdgeDpKey<BusDescriptor> EdgeDescriptorDpKey = new zaldaNia.Algorithms.EdgeDpKey<BusDescriptor>(typeof(BusRouter), "EdgeDescriptorDpKey");
        /// <summary>
        /// Used as the affected-edges key until AffectedEdgesDpKey is set to another key.
        /// </summary>
        public static readonly zaldaNia.Algorithms.EdgeDpKey<bool> DefaultAffectedEdgesDpKey = new zaldaNia.Algorithms.EdgeDpKey<bool>(typeof(BusRouter), "DefaultAffectedEdgesDpKey");
        /// <summary>
        /// Registered only while RouteSimpleEdges or RerouteEdges runs the routing stage, so the
        /// orthogonal router routes just the marked edges; it is removed right after that run.
        /// </summary>
        private static readonly zaldaNia.Algorithms.EdgeDpKey<bool> SimpleRoutingEdgeDpKey = new zaldaNia.Algorithms.EdgeDpKey<bool>(typeof(BusRouter), "SimpleRoutingEdgeDpKey");
        /// <summary>
        /// Matched by index with the sides returned by GetNodeSides; each entry is tested against a
        /// direction bit mask and cast to PortDirections for the candidates on that side.
        /// </summary>
        private static readonly int[] SideDirections = new int[]{1, 4, 2, 8};
        /// <summary>
        /// Supplies backbone segments, either routed from bus nodes or extracted from fixed-edge
        /// paths, and holds the segment count and minimum length settings.
        /// </summary>
        private readonly BusRouterBase busSegmentRouter;
        /// <summary>
        /// Both the routing engine and the store for grid, spacing, cost and enable settings
        /// exposed by the public properties.
        /// </summary>
        private readonly OrthogonalEdgeRouter orthogonalRouter;
        /// <summary>
        /// The stage that is actually run; it wraps orthogonalRouter, so option changes on the
        /// router take effect on the next run of this stage.
        /// </summary>
        private readonly ILayoutStage routingStage;
        private readonly BackboneSubgraphLayout backboneLayout;
        /// <summary>
        /// Holds the port-candidate tuning values and reads this router's grid and distance
        /// settings through its back reference.
        /// </summary>
        internal readonly BusRouter.TrackSettings trackSettings;
        private bool removeCollinearBends;
        /// <summary>
        /// Stored as sbyte; the Scope setter accepts only 0 and 1.
        /// </summary>
        private sbyte scope;
        /// <summary>
        /// Key under which CreateBuses and IsAffected look up the per-edge affected flag.
        /// </summary>
        private object affectedEdgesDpKey;
        /// <summary>
        /// When true, RouteBus keeps a buffer around fixed-edge paths; set through SetProperty with
        /// "EFB".
        /// </summary>
        private bool useFixedEdgeBuffer;
        /// <summary>
        /// When true, RouteBus throws after rerouting edges whose bus connection was invalid; set
        /// through SetProperty.
        /// </summary>
        private bool reportAllErrors;
        
        /// <summary>
        /// Construction order matters: the orthogonal router must exist before routingStage wraps
        /// it, and busSegmentRouter must exist before its minimum segment length is copied into the
        /// backbone layout.
        /// </summary>
        public BusRouter() : base(null)
        {
            this.removeCollinearBends = true;
            this.scope = 0;
            this.affectedEdgesDpKey = BusRouter.DefaultAffectedEdgesDpKey;
            // A virtual call from the constructor, so an override runs before any field
            // initializers or constructor body of a derived class.
            this.orthogonalRouter = this.CreateOrthogonalEdgeRouter();
            // Three adapter layers wrap the same router instance that the properties below
            // configure.
            this.routingStage = new PatternRouterAdapter(new RegionRoutingStage(new PartitionedEdgeRoutingStage(this.orthogonalRouter)));
            this.busSegmentRouter = new BusRouterAdapter(this, 100.0, 2);
            this.backboneLayout = new BackboneSubgraphLayout(this.routingStage);
            this.backboneLayout.SetBendPenalty(150.0);
            // This value is what MinimumBusConnectionsCount reports until it is changed; RouteBus
            // lowers it to 1 for the duration of a bus with fixed edges.
            this.backboneLayout.SetMinBackboneCount(3);
            // Keeps the backbone source penalty equal to the minimum segment length; the
            // MinimumBackboneSegmentLength setter keeps the two in step.
            this.backboneLayout.SetSourcePenalty(this.busSegmentRouter.GetMinimumSegmentLength());
            // Created last because it keeps a reference to this router.
            this.trackSettings = new BusRouter.TrackSettings(this);
            this.useFixedEdgeBuffer = true;
            this.reportAllErrors = false;
        }
        
        /// <summary>
        /// Builds the aligned router with the defaults the public properties report at first: grid
        /// off with width 10, segment spacing 10, bend cost 1 and Enabled false.
        /// </summary>
        internal virtual OrthogonalEdgeRouter CreateOrthogonalEdgeRouter()
        {
            BusRouter.AlignedEdgeRouter router = new BusRouter.AlignedEdgeRouter();
            // Rig modification is off by default; RouteSimpleEdges turns it on only for the length
            // of its own routing run.
            router.TrySetOption("AllowRigModification", (object)false);
            router.PortAssignmentStyle = LevelSetting.High;
            router.AllowNodeOverlap = false;
            router.SegmentSpacing = 10;
            router.MinimumDistance = 5;
            router.KeepsOrthogonalBends = false;
            router.Enabled = false;
            router.BendCost = 1.0;
            router.UseGrid = false;
            router.SetGridOrigin(0, 0);
            router.GridWidth = 10;
            return router;
        }

        /// <summary>
        /// For each affected edge whose descriptor is fixed and whose path is not already straight,
        /// tries to replace the path with an orthogonal straight line. On success, the old path is
        /// stored in originalPaths and the edge is returned so ApplyLayout can restore it later. If
        /// no valid route exists or the orthogonal path is not straight, the edge is hidden through
        /// the given hider instead. Edges that are already straight are left as they are and are
        /// not returned. With no descriptor provider, nothing is touched.
        /// </summary>
        private zaldaNia.Algorithms.EdgeList StraightenFixedEdges(LayoutGraph graph, zaldaNia.Algorithms.Util.LayoutGraphHider hider, zaldaNia.Algorithms.IEdgeMap originalPaths)
        {
            zaldaNia.Algorithms.EdgeList straightened = new zaldaNia.Algorithms.EdgeList();
            zaldaNia.Algorithms.IDataProvider descriptors = graph.GetDataProvider(BusRouter.EdgeDescriptorDpKey);
            if (descriptors == null)
            {
                return straightened;
            }
            
            zaldaNia.Algorithms.IDataProvider affected = graph.GetDataProvider(this.AffectedEdgesDpKey);
            zaldaNia.Algorithms.IEdgeCursor cursor = graph.GetEdgeCursor();
            while (cursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge = cursor.Edge;
                BusDescriptor descriptor = (BusDescriptor) descriptors.Get(edge);
                if (descriptor != null && descriptor.Fixed && this.IsAffected(edge, affected))
                {
                    zaldaNia.Algorithms.YList path = graph.GetPathList(edge);
                    if (!OrthogonalRouting.IsStraightLine(path))
                    {
                        if (OrthogonalRouting.HasValidRoute(edge, graph))
                        {
                            zaldaNia.Algorithms.YList orthogonalPath = OrthogonalRouting.ToOrthogonalPath(edge, graph);
                            if (orthogonalPath != null && OrthogonalRouting.IsStraightLine(orthogonalPath))
                            {
                                // The original path must be saved before SetPath overwrites it,
                                // because ApplyLayout restores it from this map after routing.
                                originalPaths.Set(edge, path);
                                graph.SetPath(edge, orthogonalPath);
                                straightened.Add(edge);
                            }
                            else
                            {
                                // Hidden edges stay out of the graph for the rest of ApplyLayout,
                                // until fixedHider.UnhideAll at its end.
                                hider.Hide(edge);
                            }
                        }
                        else
                        {
                            hider.Hide(edge);
                        }
                    }
                }
                cursor.Next();
            }
            
            return straightened;
        }

        /// <summary>
        /// Under RouteAllEdges every edge counts as affected; otherwise an edge counts only if a
        /// provider exists and returns true, so a missing provider makes no edge affected.
        /// </summary>
        private bool IsAffected(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.IDataProvider affected)
        {
            return this.scope == (sbyte) Scope.RouteAllEdges || affected != null && affected.GetBool(edge);
        }
        
        /// <summary>
        /// ApplyLayoutCore runs before any bus work. Fixed edges are straightened and hidden
        /// through their own hider so they can be restored independently at the very end. Buses are
        /// built after straightening, so splitting sees the straightened geometry.
        /// </summary>
        public override void ApplyLayout(LayoutGraph graph)
        {
            this.ApplyLayoutCore(graph);
            // Kept separate from the hider below, so edges hidden for straightening remain hidden
            // through the routing and cleanup steps.
            zaldaNia.Algorithms.Util.LayoutGraphHider fixedHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            zaldaNia.Algorithms.IEdgeMap originalPaths = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
            zaldaNia.Algorithms.EdgeList straightened = this.StraightenFixedEdges(graph, fixedHider, originalPaths);

            // Bus creation reads the descriptor provider again; with no provider,
            // SplitDisconnectedBuses returns the buses unchanged.
            OrthogonalRouting.EdgeBus[] buses = BusRouter.SplitDisconnectedBuses(this.CreateBuses(graph), graph.GetDataProvider(BusRouter.EdgeDescriptorDpKey));
            
            zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            
            zaldaNia.Algorithms.EdgeList simpleEdges;
            // Every movable edge of every bus is hidden before any bus is routed, so each bus is
            // routed without other buses' unrouted connections in the graph.
            zaldaNia.Algorithms.EdgeList movableEdges = new zaldaNia.Algorithms.EdgeList();
            for (int i = 0; i < buses.Length; ++i)
            {
                movableEdges.AddAll(buses[i].GetMovableEdgeCursor());
            }
            
            hider.Hide(movableEdges);
            simpleEdges = new zaldaNia.Algorithms.EdgeList();
            int index;
            OrthogonalRouting.EdgeBus bus;

            for (index = 0; index < buses.Length; ++index)
            {
                bus = buses[index];
                // Buses with no movable anchors have nothing to route and are skipped entirely.
                if (bus.GetMovableAnchorCollection().Count != 0)
                {
                    // A bus with a single edge is not given a backbone; that edge is routed with
                    // the simple edges, and only if it is movable.
                    if (bus.GetEdgeCursor().Size == 1)
                    {
                        if (bus.GetMovableEdgeCursor().Size == 1)
                        {
                            simpleEdges.Add(bus.GetEdgeCursor().Edge);
                        }
                    }
                    else if (bus.GetNodeCursor().Size == 1)
                    {
                        if (bus.GetMovableEdgeCursor().Size > 0)
                        {
                            simpleEdges.AddAll(bus.GetMovableEdgeCursor());
                        }
                    }
                    else
                    {
                        // Port candidates are set on the bus before RouteBus, so the candidates
                        // already belong to the bus while its backbone is laid out and its edges
                        // are reconnected.
                        this.trackSettings.AssignPortCandidates(bus);
                        this.RouteBus(bus, hider);
                    }
                }
            }

            // Runs after all backbones are done; RouteBus has already unhidden its own bus edges,
            // so routed buses are in the graph when the simple edges are routed.
            this.RouteSimpleEdges(graph, simpleEdges, hider);
            
            // Brings back any movable edges still hidden, such as those of skipped buses.
            hider.UnhideAll();
            // Collinear bends are removed before the original paths are restored, so the restored
            // fixed-edge paths keep their bends.
            this.CleanUpBends(graph);
            zaldaNia.Algorithms.IEdgeCursor restoreCursor = straightened.Edges();
            while (restoreCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge = restoreCursor.Edge;
                zaldaNia.Algorithms.YList path = (zaldaNia.Algorithms.YList) originalPaths.Get(edge);
                graph.SetPath(edge, path);
                restoreCursor.Next();
            }
            
            // Fixed edges that could not be straightened come back last and were never part of any
            // routing.
            fixedHider.UnhideAll();
        }

        /// <summary>
        /// Only buses that have both fixed and movable edges are passed to SplitBus; all others are
        /// copied as they are. If no bus was split, the original array is returned. With a null
        /// descriptor provider the input is returned at once.
        /// </summary>
        private static OrthogonalRouting.EdgeBus[] SplitDisconnectedBuses(OrthogonalRouting.EdgeBus[] buses, zaldaNia.Algorithms.IDataProvider descriptors)
        {
            if (descriptors == null)
            {
                return buses;
            }
            
            System.Collections.Generic.IList<object> result = new ObjectArrayList();
            bool split = false;
            for (int i = 0; i < buses.Length; ++i)
            {
                OrthogonalRouting.EdgeBus bus = buses[i];
                if (bus.fixedEdges.Count > 0 && bus.movableEdges.Count > 0)
                {
                    CollectionExtensions.TryAddRange<object>(result, BusRouter.SplitBus(bus, descriptors));
                    split = true;
                }
                else
                {
                    result.Add(bus);
                }
            }
            
            if (split)
            {
                // The collected list holds EdgeBus objects only, so the copy into a typed array is
                // a valid cast.
                return (OrthogonalRouting.EdgeBus[]) (object) CollectionExtensions.CopyToArray<object>(result, new OrthogonalRouting.EdgeBus[result.Count]);
            }
            else
            {
                return buses;
            }
        }

        /// <summary>
        /// Builds a helper graph with one node per fixed edge. Each fixed path is clipped at its
        /// end-node bounds with no distance, rounded and cut into line segments tagged with that
        /// node. The intersection pass links the nodes of touching segments, so connected
        /// components are groups of fixed edges that meet. For example, fixed edges A, B and C,
        /// where only A crosses B, give the components {A,B} and {C}. One component returns the
        /// original bus. Otherwise each component becomes a new bus, and the first one keeps the
        /// old bus id and receives all movable edges.
        /// </summary>
        private static System.Collections.Generic.IList<object> SplitBus(OrthogonalRouting.EdgeBus bus, zaldaNia.Algorithms.IDataProvider descriptors)
        {
            zaldaNia.Algorithms.YList planeSegments = new zaldaNia.Algorithms.YList();
            zaldaNia.Algorithms.Graph connections = new zaldaNia.Algorithms.Graph();
            zaldaNia.Algorithms.INodeMap nodeToEdge = connections.CreateNodeMap();
            LayoutGraph graph = bus.GetLayoutGraph();
            zaldaNia.Algorithms.IEdgeCursor fixedCursor = bus.GetFixedEdgeCursor();
            while (fixedCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge = fixedCursor.Edge;
                zaldaNia.Algorithms.Node node = connections.CreateNode();
                nodeToEdge.Set(node, edge);
                zaldaNia.Algorithms.Geometry.YPoint[] points = OrthogonalRouting.RoundPoints(LayoutGraphUtilities.ClipEdgePathOnBounds(graph.GetEdgeLayout(edge), graph.GetNodeLayout(edge.Source), graph.GetNodeLayout(edge.Target), 0.0).ToArray());
                for (int i = 1; i < points.Length; ++i)
                {
                    zaldaNia.Algorithms.Geometry.LineSegment segment = new zaldaNia.Algorithms.Geometry.LineSegment(points[i - 1], points[i]);
                    planeSegments.Add(new BusRouter.PlaneSegment(segment, node));
                }
                
                fixedCursor.Next();
            }
            
            zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.Intersect(planeSegments, new BusRouter.IntersectionHandler(connections));
            System.Collections.Generic.IList<object> result = new ObjectArrayList();
            zaldaNia.Algorithms.NodeList[] components = zaldaNia.Algorithms.GraphConnectivity.ConnectedComponents(connections);
            if (components.Length > 1)
            {
                int componentIndex;
                for (componentIndex = 0; componentIndex < components.Length; ++componentIndex)
                {
                    zaldaNia.Algorithms.NodeList component = components[componentIndex];
                    // Components after the first take a helper node as their bus id, which makes
                    // that id differ from the original one and from each other.
                    object busId = componentIndex == 0 ? bus.GetBusId() : component.FirstNode();
                    OrthogonalRouting.EdgeBus newBus = new OrthogonalRouting.EdgeBus(graph, busId);
                    result.Add(newBus);
                    zaldaNia.Algorithms.INodeCursor nodeCursor = component.Nodes();
                    while (nodeCursor.Ok)
                    {
                        zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge) nodeToEdge.Get(nodeCursor.Node);
                        BusDescriptor descriptor = (BusDescriptor) descriptors.Get(edge);
                        // Each edge gets a new descriptor carrying the new bus id and keeping the
                        // fixed flag and both group ids.
                        BusDescriptor newDescriptor = new BusDescriptor(busId, descriptor.Fixed, descriptor.SourceGroupId, descriptor.TargetGroupId);
                        newBus.AddEdge(edge, newDescriptor);
                        nodeCursor.Next();
                    }
                    
                    // Movable edges go only to the first component's bus; the other new buses hold
                    // fixed edges alone.
                    if (componentIndex == 0)
                    {
                        zaldaNia.Algorithms.IEdgeCursor movableCursor = bus.GetMovableEdgeCursor();
                        while (movableCursor.Ok)
                        {
                            zaldaNia.Algorithms.Edge movableEdge = movableCursor.Edge;
                            BusDescriptor movableDescriptor = (BusDescriptor) descriptors.Get(movableEdge);
                            newBus.AddEdge(movableEdge, movableDescriptor);
                            movableCursor.Next();
                        }
                    }
                }
            }
            else
            {
                result.Add(bus);
            }
            
            // Only the node map is disposed; the helper graph is left to be collected.
            connections.DisposeNodeMap(nodeToEdge);
            return result;
        }

        /// <summary>
        /// With fixed edges, their paths are clipped short of the end nodes and turned into bus
        /// paths, from which backbone segments are extracted; without them, segments are routed
        /// from the bus nodes. The backbone layout then connects the bus, ReconnectBusEdges
        /// reattaches the bus edges while avoiding the obstacle segments, and all temporary segment
        /// and backbone nodes are removed. Edges left invalid are rerouted by the orthogonal
        /// router.
        /// </summary>
        private void RouteBus(OrthogonalRouting.EdgeBus bus, zaldaNia.Algorithms.Util.LayoutGraphHider hider)
        {
            LayoutGraph graph = bus.GetLayoutGraph();
            bool hasFixedEdges = bus.fixedEdges.Count > 0;
            System.Collections.Generic.IList<object>[] busPaths = new System.Collections.Generic.IList<object>[0];
            System.Collections.Generic.IList<object> segments;
            if (hasFixedEdges)
            {
                // With the buffer on, it is half of MinimumDistanceToEdge but at least 2.5: a
                // distance of 10 gives 5, and 4 gives 2.5. With MinimumDistanceToNode 10 and a
                // buffer of 2.5, paths are clipped 12.5 from the node bounds.
                double buffer = this.useFixedEdgeBuffer ? System.Math.Max(0.5 * (double) this.MinimumDistanceToEdge, 2.5) : 0.0;
                double clipDistance = (double) this.MinimumDistanceToNode + buffer;
                System.Collections.Generic.IList<object> paths = new ObjectArrayList();
                zaldaNia.Algorithms.IEdgeCursor fixedCursor = bus.GetFixedEdgeCursor();
                while (fixedCursor.Ok)
                {
                    zaldaNia.Algorithms.Edge edge = fixedCursor.Edge;
                    zaldaNia.Algorithms.Geometry.YPoint[] points = LayoutGraphUtilities.ClipEdgePathOnBounds(graph.GetEdgeLayout(edge), graph.GetNodeLayout(edge.Source), graph.GetNodeLayout(edge.Target), clipDistance).ToArray();
                    paths.Add(points);
                    fixedCursor.Next();
                }
                
                busPaths = OrthogonalRouting.GetBusPaths(paths, buffer);
                // If the first two bus path lists are both empty, the fixed edges give nothing to
                // build on: anchors are reset and the bus is routed as if it had no fixed edges.
                if (CollectionExtensions.IsEmptyCollection<object>(busPaths[0]) && CollectionExtensions.IsEmptyCollection<object>(busPaths[1]))
                {
                    bus.ResetAnchors();
                    hasFixedEdges = false;
                    busPaths = new System.Collections.Generic.IList<object>[0];
                }
            }
            
            // Collects the full rounded fixed-edge paths and the extracted backbone segments; they
            // are passed to ReconnectBusEdges as segments to avoid.
            System.Collections.Generic.ICollection<object> obstacles = new zaldaNia.Algorithms.YList();
            
            zaldaNia.Algorithms.NodeList backboneNodes;
            if (hasFixedEdges)
            {
                segments = this.busSegmentRouter.ExtractSegments(graph, busPaths);
                zaldaNia.Algorithms.IEdgeCursor fixedCursor = bus.GetFixedEdgeCursor();
                while (fixedCursor.Ok)
                {
                    zaldaNia.Algorithms.Edge edge = fixedCursor.Edge;
                    zaldaNia.Algorithms.Geometry.YPoint[] points = OrthogonalRouting.RoundPoints(graph.GetPath(edge).ToArray());
                    for (int i = 1; i < points.Length; ++i)
                    {
                        obstacles.Add(new zaldaNia.Algorithms.Geometry.LineSegment(points[i - 1], points[i]));
                    }
                    
                    fixedCursor.Next();
                }
                
                IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(segments);
                while (segmentIterator.IsEnabled())
                {
                    DirectedSegment segment = ((BackboneSegment) segmentIterator.GetValue()).GetSegment();
                    obstacles.Add(new zaldaNia.Algorithms.Geometry.LineSegment(new zaldaNia.Algorithms.Geometry.YPoint(segment.StartX(), segment.StartY()), new zaldaNia.Algorithms.Geometry.YPoint(segment.EndX(), segment.EndY())));
                }
            }
            else
            {
                segments = this.busSegmentRouter.RouteBusSegments(graph, bus.GetNodeCursor());
            }
            
            // Fixed edges are hidden while the backbone is laid out and come back with the other
            // bus edges before reconnection.
            hider.Hide(bus.GetFixedEdgeCursor());
            if (hasFixedEdges)
            {
                // With fixed edges the minimum backbone count is set to 1 for this call only, and
                // the configured value is put back for the buses that follow.
                int previousCount = this.backboneLayout.GetMinBackboneCount();
                this.backboneLayout.SetMinBackboneCount(1);
                backboneNodes = this.backboneLayout.RouteBackbone(bus, segments);
                this.backboneLayout.SetMinBackboneCount(previousCount);
            }
            else
            {
                backboneNodes = this.backboneLayout.RouteBackbone(bus, segments);
            }
            
            // The out-edges of the backbone nodes are the candidate connections that
            // ReconnectBusEdges maps onto the real bus edges.
            zaldaNia.Algorithms.EdgeList backboneEdges = new zaldaNia.Algorithms.EdgeList();
            zaldaNia.Algorithms.INodeCursor nodeCursor = backboneNodes.Nodes();
            while (nodeCursor.Ok)
            {
                for (zaldaNia.Algorithms.Edge edge = nodeCursor.Node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                {
                    backboneEdges.Add(edge);
                }
                
                nodeCursor.Next();
            }
            
            // Unhides all edges of this bus, both the fixed ones hidden above and the movable ones
            // hidden by ApplyLayout, so they can be reconnected.
            hider.UnhideEdges(new zaldaNia.Algorithms.EdgeList(bus.GetEdgeCursor()));
            // Returns the bus edges that could not be connected validly.
            zaldaNia.Algorithms.EdgeList invalidEdges = BusRepresentations.ReconnectBusEdges(bus, backboneEdges, obstacles);
            // Segment nodes and backbone nodes are temporary graph nodes and are removed once
            // reconnection is done.
            IToggleable removeIterator = CollectionExtensions.AsIterator<object>(segments);
            while (removeIterator.IsEnabled())
            {
                graph.RemoveNode(((BackboneSegment) removeIterator.GetValue()).GetNode());
            }
            
            zaldaNia.Algorithms.INodeCursor removeCursor = backboneNodes.Nodes();
            while (removeCursor.Ok)
            {
                graph.RemoveNode(removeCursor.Node);
                removeCursor.Next();
            }
            
            // Invalid edges are rerouted first; only then, if reportAllErrors is set, the
            // exception is thrown, naming just the first invalid edge.
            if (!invalidEdges.IsEmpty())
            {
                this.RerouteEdges(bus, invalidEdges);
                if (this.reportAllErrors)
                {
                    throw new System.InvalidOperationException("Invalid port for edge " + invalidEdges.FirstEdge()?.ToString());
                }
            }
        }
        
        /// <summary>
        /// An empty list returns before any router option is touched. Otherwise the edges are
        /// unhidden and marked, the router is limited to those marks with rig modification allowed,
        /// and the routing stage runs once. The temporary provider and the rig option are then
        /// reset, while RoutingScope and the affected key keep the values set here.
        /// </summary>
        private void RouteSimpleEdges(LayoutGraph graph, zaldaNia.Algorithms.EdgeList edges, zaldaNia.Algorithms.Util.LayoutGraphHider hider)
        {
            if (edges.IsEmpty())
            {
                return;
            }
            
            hider.UnhideEdges(edges);
            // The mark map is disposed only after the provider under SimpleRoutingEdgeDpKey has
            // been removed, so the graph never holds a provider backed by a disposed map.
            zaldaNia.Algorithms.IEdgeMap marks = graph.CreateEdgeMap();
            OrthogonalRouting.MarkEdges(marks, edges);
            this.orthogonalRouter.TrySetOption("AllowRigModification", (object)true);
            this.orthogonalRouter.RoutingScope = zaldaNia.Layout.Router.Scope.RouteAffectedEdges;
            this.orthogonalRouter.SetAffectedEdgesKey(BusRouter.SimpleRoutingEdgeDpKey);
            graph.AddDataProvider(BusRouter.SimpleRoutingEdgeDpKey, marks);
            this.routingStage.ApplyLayout(graph);
            graph.RemoveDataProvider(BusRouter.SimpleRoutingEdgeDpKey);
            this.orthogonalRouter.TrySetOption("AllowRigModification", (object)false);
            graph.DisposeEdgeMap(marks);
        }

        /// <summary>
        /// Hides the whole bus and unhides only the given edges, so the other edges of this bus are
        /// kept out of this routing run. Runs with rig modification left off and its own hider,
        /// whose UnhideAll brings the rest of the bus back.
        /// </summary>
        private void RerouteEdges(OrthogonalRouting.EdgeBus bus, zaldaNia.Algorithms.EdgeList edges)
        {
            LayoutGraph graph = bus.GetLayoutGraph();
            zaldaNia.Algorithms.IEdgeMap marks = graph.CreateEdgeMap();
            OrthogonalRouting.MarkEdges(marks, edges);
            zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            hider.Hide(bus.GetEdgeCursor());
            hider.UnhideEdges(edges);
            this.orthogonalRouter.RoutingScope = zaldaNia.Layout.Router.Scope.RouteAffectedEdges;
            this.orthogonalRouter.SetAffectedEdgesKey(BusRouter.SimpleRoutingEdgeDpKey);
            graph.AddDataProvider(BusRouter.SimpleRoutingEdgeDpKey, marks);
            this.routingStage.ApplyLayout(graph);
            graph.RemoveDataProvider(BusRouter.SimpleRoutingEdgeDpKey);
            hider.UnhideAll();
            graph.DisposeEdgeMap(marks);
        }
        
        /// <summary>
        /// Does nothing when RemoveCollinearBends is off. Self-loops are hidden so the
        /// straight-only bend removal does not touch them, and they are unhidden afterwards.
        /// </summary>
        private void CleanUpBends(LayoutGraph graph)
        {
            if (!this.removeCollinearBends)
            {
                return;
            }
            
            zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            hider.HideSelfLoops();
            new RemoveCollinearBendsStage()
            {
                RemoveStraightOnly = true
            }.ApplyLayout(graph);
            hider.UnhideAll();
        }
        
        /// <summary>
        /// Exposes the same router instance that the properties configure.
        /// </summary>
        internal virtual OrthogonalEdgeRouter GetEdgeRouter()
        {
            return this.orthogonalRouter;
        }

        /// <summary>
        /// RouteAllEdges passes every edge. RouteAffectedEdges passes the edges flagged by the
        /// affected provider, or none if no provider is registered, which gives an empty bus set.
        /// Any other stored value throws, although the Scope setter does not accept one.
        /// </summary>
        private OrthogonalRouting.EdgeBus[] CreateBuses(LayoutGraph graph)
        {
            if (this.scope == (sbyte) Scope.RouteAllEdges)
            {
                return OrthogonalRouting.CreateBuses(graph, graph.GetEdgeCursor(), graph.GetDataProvider(BusRouter.EdgeDescriptorDpKey));
            }
            zaldaNia.Algorithms.EdgeList selected;
            if ((sbyte) Scope.RouteAffectedEdges == this.scope)
            {
                zaldaNia.Algorithms.IDataProvider affected = graph.GetDataProvider(this.AffectedEdgesDpKey);
                zaldaNia.Algorithms.EdgeList affectedEdges;
                if (affected != null)
                {
                    affectedEdges = new zaldaNia.Algorithms.EdgeList(graph.GetEdgeCursor(), affected);
                }
                else
                {
                    affectedEdges = new zaldaNia.Algorithms.EdgeList();
                }
                
                selected = affectedEdges;
            }
            else
            {
                string s = "Scope is not valid: ";
                throw new System.InvalidOperationException(s + this.scope.ToString());
            }
            
            return OrthogonalRouting.CreateBuses(graph, selected.Edges(), graph.GetDataProvider(BusRouter.EdgeDescriptorDpKey));
        }
        
        /// <summary>
        /// Forwards to the orthogonal router's grid width; TrackSettings also reads it to snap port
        /// candidates when grid routing is on.
        /// </summary>
        public virtual int GridSpacing
        {
            get
            {
                return orthogonalRouter.GridWidth;
            }
            set
            {
                orthogonalRouter.GridWidth = value;
            }
        }
        
        public virtual bool GridRouting
        {
            get
            {
                return orthogonalRouter.UseGrid;
            }
            set
            {
                orthogonalRouter.UseGrid = value;
            }
        }
        
        /// <summary>
        /// Stored as the orthogonal router's segment spacing; RouteBus uses it as the base clip
        /// distance for fixed-edge paths.
        /// </summary>
        public virtual int MinimumDistanceToNode
        {
            get
            {
                return orthogonalRouter.SegmentSpacing;
            }
            set
            {
                orthogonalRouter.SegmentSpacing = value;
            }
        }
        
        /// <summary>
        /// The getter reads MinimumDistanceUnits while the setter writes MinimumDistance.
        /// TrackSettings uses this value as track spacing and as the clearance around obstacles.
        /// </summary>
        public virtual int MinimumDistanceToEdge
        {
            get
            {
                return orthogonalRouter.MinimumDistanceUnits;
            }
            set
            {
                orthogonalRouter.MinimumDistance = value;
            }
        }
        
        /// <summary>
        /// Stored as the orthogonal router's bend cost; negative values throw and leave the old
        /// value.
        /// </summary>
        public virtual double CrossingCost
        {
            get
            {
                return orthogonalRouter.BendCost;
            }
            set
            {
                if (value < 0.0)
                {
                    throw new System.ArgumentException("Negative crossing cost value: " + value.ToString());
                }
                else
                {
                    orthogonalRouter.BendCost = value;
                }
            }
        }
        
        /// <summary>
        /// Forwards to the router's Enabled flag, which starts as false.
        /// </summary>
        public virtual bool Rerouting
        {
            get
            {
                return orthogonalRouter.Enabled;
            }
            set
            {
                orthogonalRouter.Enabled = value;
            }
        }
        
        /// <summary>
        /// Values below 1 throw; otherwise stored as the segment router's maximum path count.
        /// </summary>
        public virtual int PreferredBackboneSegmentCount
        {
            get
            {
                return busSegmentRouter.GetMaxPathCount();
            }
            set
            {
                if (value < 1)
                {
                    throw new System.ArgumentException("Invalid preferred backbone segment count: " + value.ToString());
                }
                else
                {
                    busSegmentRouter.SetMaxPathCount(value);
                }
            }
        }

        /// <summary>
        /// Values below 1 throw. The source penalty is then copied from the stored length read
        /// back, to stay equal to it as the constructor set it.
        /// </summary>
        public virtual double MinimumBackboneSegmentLength
        {
            get
            {
                return busSegmentRouter.GetMinimumSegmentLength();
            }
            set
            {
                if (value < 1.0)
                {
                    throw new System.ArgumentException("Invalid minimum backbone segment length: " + value.ToString());
                }
                else
                {
                    busSegmentRouter.SetMinimumSegmentLength(value);
                    backboneLayout.SetSourcePenalty(busSegmentRouter.GetMinimumSegmentLength());
                }
            }
        }
        
        /// <summary>
        /// Values below 1 throw; this is the backbone layout's minimum count that RouteBus briefly
        /// overrides.
        /// </summary>
        public virtual int MinimumBusConnectionsCount
        {
            get
            {
                return backboneLayout.GetMinBackboneCount();
            }
            set
            {
                if (value < 1)
                {
                    throw new System.ArgumentException("Invalid minimum bus connection count: " + value.ToString());
                }
                else
                {
                    backboneLayout.SetMinBackboneCount(value);
                }
            }
        }
        
        public virtual bool RemoveCollinearBends
        {
            get
            {
                return removeCollinearBends;
            }
            set
            {
                removeCollinearBends = value;
            }
        }
        
        /// <summary>
        /// Null throws; any other object is accepted as a data provider key.
        /// </summary>
        public virtual object AffectedEdgesDpKey
        {
            get
            {
                return affectedEdgesDpKey;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentException("null");
                }
                else
                {
                    affectedEdgesDpKey = value;
                }
            }
        }
        
        /// <summary>
        /// The cast to uint turns negative sbyte values into large numbers, so -1 is rejected
        /// together with 2 and above; only 0 and 1 are stored.
        /// </summary>
        public virtual Scope Scope
        {
            get
            {
                return (Scope) scope;
            }
            set
            {
                sbyte newScope = (sbyte) value;
                if ((uint) newScope <= 1U)
                {
                    scope = (sbyte) value;
                    return;
                }
                
                string s = "Unknown scope: ";
                int num = (int) value;
                throw new System.ArgumentException(s + (object) (sbyte) num);
            }
        }
        
        /// <summary>
        /// Accepts a small set of named options; the boxed value must be a bool or int of the
        /// matching type, else nothing changes. Returns true only when a value was stored; unknown
        /// names or wrong types return false.
        /// </summary>
        internal virtual bool SetProperty(string name, object value)
        {
            bool handled = false;
            if ("CenterPC".Equals(name))
            {
                if (value is System.Nullable<bool>)
                {
                    trackSettings.CenterPc = (bool) (System.Nullable<bool>) value;
                    handled = true;
                }
            }
            else
            {
                if ("EFB".Equals(name))
                {
                    if (value is System.Nullable<bool>)
                    {
                        useFixedEdgeBuffer = (bool) (System.Nullable<bool>) value;
                        handled = true;
                    }
                }
                else
                {
                    if ("MinTLCount".Equals(name))
                    {
                        if (value is System.Nullable<int>)
                        {
                            trackSettings.MinTlCount = (int) (System.Nullable<int>) value;
                            handled = true;
                        }
                    }
                    else
                    {
                        if ("ReportAllErrors".Equals(name))
                        {
                            if (value is System.Nullable<bool>)
                            {
                                reportAllErrors = (bool) (System.Nullable<bool>) value;
                                handled = true;
                            }
                        }
                        else if ("TLMultiplicity".Equals(name) && value is System.Nullable<int>)
                        {
                            trackSettings.TlMultiplicity = (int) (System.Nullable<int>) value;
                            handled = true;
                        }
                    }
                }
            }
            
            return handled;
        }

        /// <summary>
        /// Runs normal orthogonal routing, then goes through every edge in its scope and replaces
        /// any point that makes a segment neither horizontal nor vertical. Every edge counts under
        /// RouteAllEdges; otherwise only edges the affected provider flags true.
        /// </summary>
        private class AlignedEdgeRouter : OrthogonalEdgeRouter
        {
            public override void ApplyLayout(LayoutGraph graph)
            {
                base.ApplyLayout(graph);
                zaldaNia.Algorithms.IDataProvider affected = graph.GetDataProvider(this.AffectedEdgesKey());
                zaldaNia.Algorithms.IEdgeCursor cursor = graph.GetEdgeCursor();
                while (cursor.Ok)
                {
                    zaldaNia.Algorithms.Edge edge = cursor.Edge;
                    if (this.RoutingScope == Scope.RouteAllEdges || affected != null && affected.GetBool(edge))
                    {
                        BusRouter.AlignedEdgeRouter.AlignPath(graph, edge);
                    }
                    cursor.Next();
                }
            }

            /// <summary>
            /// Uses exact equality, so points that differ by any small fraction count as not
            /// aligned.
            /// </summary>
            private static bool AreAxisAligned(zaldaNia.Algorithms.Geometry.YPoint first, zaldaNia.Algorithms.Geometry.YPoint second)
            {
                return (double) first.X == (double) second.X || (double) first.Y == (double) second.Y;
            }

            /// <summary>
            /// Walks the path pair by pair and, for a slanted pair, replaces the second point with
            /// a corner; the following pair is then checked from the moved point. SetPath is called
            /// only if something changed.
            /// </summary>
            private static void AlignPath(LayoutGraph graph, zaldaNia.Algorithms.Edge edge)
            {
                zaldaNia.Algorithms.YList path = graph.GetPathList(edge);
                bool changed = false;
                for (zaldaNia.Algorithms.ListCell cell = path.FirstCell; cell.Succ() != null; cell = cell.Succ())
                {
                    zaldaNia.Algorithms.Geometry.YPoint current = (zaldaNia.Algorithms.Geometry.YPoint) cell.Info;
                    zaldaNia.Algorithms.Geometry.YPoint next = (zaldaNia.Algorithms.Geometry.YPoint) cell.Succ().Info;
                    if (!BusRouter.AlignedEdgeRouter.AreAxisAligned(current, next))
                    {
                        zaldaNia.Algorithms.Geometry.YPoint aligned = BusRouter.AlignedEdgeRouter.CreateCorner(current, next);
                        path.SetInfo(cell.Succ(), aligned);
                        changed = true;
                    }
                }
                
                if (changed)
                {
                    graph.SetPath(edge, path);
                }
            }
            
            /// <summary>
            /// Keeps the longer move. For (0,0) to (10,3), 10 is not less than 3, so the corner is
            /// (10,0). For (0,0) to (3,10) it is (0,10). When both differences are equal, the X
            /// move wins.
            /// </summary>
            private static zaldaNia.Algorithms.Geometry.YPoint CreateCorner(zaldaNia.Algorithms.Geometry.YPoint first, zaldaNia.Algorithms.Geometry.YPoint second)
            {
                if (!((double) System.Math.Abs(first.X - second.X) < (double) System.Math.Abs(first.Y - second.Y)))
                {
                    return new zaldaNia.Algorithms.Geometry.YPoint(second.X, first.Y);
                }
                
                return new zaldaNia.Algorithms.Geometry.YPoint(first.X, second.Y);
            }
        }

        /// <summary>
        /// Links the helper nodes of two intersecting segments; pairs from the same fixed edge are
        /// ignored. The same pair can add more than one edge, which does not change the connected
        /// components.
        /// </summary>
        private sealed class IntersectionHandler : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler
        {
            private readonly zaldaNia.Algorithms.Graph graph;

            public IntersectionHandler(zaldaNia.Algorithms.Graph graph)
            {
                this.graph = graph;
            }

            public void CheckIntersection(object first, object second)
            {
                BusRouter.PlaneSegment firstSegment = (BusRouter.PlaneSegment) first;
                BusRouter.PlaneSegment secondSegment = (BusRouter.PlaneSegment) second;
                if ((object) firstSegment.GetNode() != (object) secondSegment.GetNode())
                {
                    this.graph.CreateEdge(firstSegment.GetNode(), secondSegment.GetNode());
                }
            }
        }

        /// <summary>
        /// Pairs a line segment with the helper node of its fixed edge, so the intersection pass
        /// can tell which edge each segment came from.
        /// </summary>
        private class PlaneSegment : zaldaNia.Algorithms.Geometry.IPlaneObject
        {
            private readonly zaldaNia.Algorithms.Geometry.LineSegment segment;
            private readonly zaldaNia.Algorithms.Node node;
            
            internal PlaneSegment(zaldaNia.Algorithms.Geometry.LineSegment segment, zaldaNia.Algorithms.Node node)
            {
                this.segment = segment;
                this.node = node;
            }
            
            /// <summary>
            /// The intersection algorithm uses this box to find candidate pairs.
            /// </summary>
            public virtual zaldaNia.Algorithms.Geometry.YRectangle BoundingBox
            {
                get
                {
                    return this.segment.BoundingBox;
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool IsVertical()
            {
                return this.segment.IsVertical;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual zaldaNia.Algorithms.Geometry.LineSegment GetSegment()
            {
                return this.segment;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual zaldaNia.Algorithms.Node GetNode()
            {
                return this.node;
            }
        }

        /// <summary>
        /// Port candidate tuning: CenterPc starts a track at the middle of each range with pairs
        /// around it, MinTlCount caps the tracks per side, and TlMultiplicity scales the track
        /// count per anchor. All three can be changed through SetProperty.
        /// </summary>
        internal class TrackSettings
        {
            internal bool CenterPc;
            internal int MinTlCount;
            internal int TlMultiplicity;
            private readonly BusRouter router;

            internal TrackSettings(BusRouter router)
            {
                this.router = router;
                CenterPc = true;
                MinTlCount = 20;
                TlMultiplicity = 3;
            }
            
            /// <summary>
            /// For every node of the bus: fixed candidates, or any candidate when the node has at
            /// most one anchor, are copied with capacity 1. The directions of the other candidates
            /// are gathered into a bit mask. A node with no candidate set gets the mask 255. Nodes
            /// with several anchors then get generated candidates, and the result is set on the bus
            /// even if empty.
            /// </summary>
            internal virtual void AssignPortCandidates(OrthogonalRouting.EdgeBus bus)
            {
                zaldaNia.Algorithms.IDataProvider candidateSets = bus.GetLayoutGraph().GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
                zaldaNia.Algorithms.INodeCursor nodeCursor = bus.GetNodeCursor();

                while (nodeCursor.Ok)
                {
                    zaldaNia.Algorithms.Node node = nodeCursor.Node;
                    int anchorCount = bus.GetAnchorsOfNode(nodeCursor.Node).Count;
                    int freeDirections = 0;
                    PortCandidateSet candidates = new PortCandidateSet();

                    if (candidateSets != null && candidateSets.Get(node) != null)
                    {
                        IToggleable entries = ((PortCandidateSet) candidateSets.Get(node)).EntriesI;

                        while (entries.IsEnabled())
                        {
                            PortCandidate candidate = ((PortCandidateSet.IEntry) entries.GetValue()).PortCandidate;

                            if (!candidate.Fixed && anchorCount > 1)
                            {
                                freeDirections |= (int) candidate.Direction;
                            }
                            else
                            {
                                candidates.Add(candidate, 1);
                            }
                        }
                    }
                    else
                    {
                        freeDirections = 255;
                    }

                    if (anchorCount > 1)
                    {
                        // The track budget grows with the anchors: 4 anchors with TlMultiplicity 3
                        // ask for up to 12 tracks per side.
                        this.AddPortCandidates(bus.GetLayoutGraph(), node, anchorCount * TlMultiplicity, freeDirections, candidates);
                    }

                    bus.SetPortCandidates(node, candidates);
                    nodeCursor.Next();
                }
            }
            
            /// <summary>
            /// Collects an axis segment from each in- and out-edge path as obstacles. For each node
            /// side whose direction bit is in the mask, it distributes track positions between the
            /// obstacles it meets. Each position becomes a candidate relative to the node center,
            /// with the side's offset as the other coordinate.
            /// </summary>
            internal virtual void AddPortCandidates(LayoutGraph graph, zaldaNia.Algorithms.Node node, int maxTracks, int directions, PortCandidateSet candidates)
            {
                System.Collections.Generic.IList<object> edgeSegments = new ObjectArrayList();
                zaldaNia.Algorithms.Edge outEdge;
                for (outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
                {
                    DirectedSegment outSegment = OrthogonalRouting.CreateAxisSegment(graph.GetPath(outEdge).ToArray(), true);
                    if (outSegment != null)
                    {
                        edgeSegments.Add(OrthogonalRouting.RoundSegment(outSegment));
                    }
                }

                zaldaNia.Algorithms.Geometry.YPoint center;
                DirectedSegment[] sides;
                for (zaldaNia.Algorithms.Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
                {
                    DirectedSegment inSegment = OrthogonalRouting.CreateAxisSegment(graph.GetPath(inEdge).ToArray(), false);
                    if (inSegment != null)
                    {
                        edgeSegments.Add(OrthogonalRouting.RoundSegment(inSegment));
                    }
                }

                INodeLayout layout = graph.GetNodeLayout(node);
                center = graph.GetCenter(node);
                sides = OrthogonalRouting.GetNodeSides(layout);
                for (int i = 0; i < sides.Length; ++i)
                {
                    if ((BusRouter.SideDirections[i] & directions) != 0)
                    {
                        DirectedSegment side = OrthogonalRouting.RoundSegment(sides[i]);
                        // A side is horizontal when its end points share Y; offset is then the
                        // side's Y minus the center's Y, and positions run along X.
                        bool horizontal = (double) side.StartY() == (double) side.EndY();
                        double offset = OrthogonalRouting.GetCoordinate(side.Start(), !horizontal) - OrthogonalRouting.GetCoordinate(center, !horizontal);

                        double start = OrthogonalRouting.RoundCoordinate(OrthogonalRouting.GetCoordinate(side.Start(), horizontal));
                        double end = OrthogonalRouting.RoundCoordinate(OrthogonalRouting.GetCoordinate(side.End(), horizontal));
                        // The cost rises with distance from the center: cost is costFactor times
                        // the distance plus 0.2. For a side of length 100, costFactor is 0.002, so
                        // a position 40 from the center costs 0.28 and the middle costs 0.2.
                        double costFactor = 0.2 / (end - start);
                        double[] obstacles = OrthogonalRouting.GetPerpendicularIntersections(side, edgeSegments);
                        IToggleable positions = CollectionExtensions.AsIterator<object>(this.DistributeTracks(maxTracks, obstacles, start, end, horizontal));
                        while (positions.IsEnabled())
                        {
                            double position = (double) MathHelper.ConvertToDouble((System.IConvertible) (System.Nullable<double>) positions.GetValue()) - OrthogonalRouting.GetCoordinate(center, horizontal);
                            double cost = costFactor * System.Math.Abs(position) + 0.2;
                            if (horizontal)
                            {
                                candidates.Add(PortCandidate.CreateCandidate(position, offset, (PortDirections) BusRouter.SideDirections[i], cost), 1);
                            }
                            else
                                candidates.Add(PortCandidate.CreateCandidate(offset, position, (PortDirections) BusRouter.SideDirections[i], cost), 1);
                        }
                    }
                }
            }
            
            /// <summary>
            /// Splits the track budget among the gaps between obstacles in proportion to each gap's
            /// capacity. The budget is the smallest of the total capacity, MinTlCount and
            /// maxTracks. Each share is rounded up and, with CenterPc, made odd; the tracks
            /// actually placed are subtracted before the next gap. With counts [4,6] and budget 10,
            /// the first gap asks for 4, which becomes 5. If all 5 fit, the last gap is asked for
            /// the remaining 5.
            /// </summary>
            private ObjectArrayList DistributeTracks(int maxTracks, double[] obstacles, double start, double end, bool horizontal)
            {
                int[] counts = this.CountTracksPerGap(obstacles, start, end, horizontal);
                int total = 0;
                for (int i = 0; i < counts.Length; ++i)
                {
                    total += counts[i];
                }

                int remaining = System.Math.Min(total, System.Math.Min(this.MinTlCount, maxTracks));
                ObjectArrayList result = new ObjectArrayList(remaining);
                double current = start;
                for (int gap = 0; gap < obstacles.Length; ++gap)
                {
                    // Once the capacity still ahead is used up, later obstacle gaps are skipped,
                    // and the final call is made with whatever budget remains.
                    if (total <= 0)
                    {
                        break;
                    }
                    double obstacle = obstacles[gap];
                    int share = MathHelper.TruncateToInt(System.Math.Ceiling((double) (remaining * counts[gap]) / (double) total));
                    share = !this.CenterPc || (share & 1) != 0 ? share : share + 1;
                    System.Collections.Generic.ICollection<object> positions = this.ComputeTrackPositions(share, current, obstacle - (double) this.router.MinimumDistanceToEdge, horizontal);
                    result.AddAll(positions);
                    remaining -= positions.Count;
                    total -= counts[gap];
                    // The next gap starts MinimumDistanceToEdge past the obstacle, matching the
                    // clearance CountTracksPerGap used.
                    current = obstacle + (double) this.router.MinimumDistanceToEdge;
                }

                result.AddAll(this.ComputeTrackPositions(remaining, current, end, horizontal));
                return result;
            }
            
            /// <summary>
            /// Returns up to count positions in [start, end], or an empty list if the range is
            /// reversed or count is not positive. With grid routing, positions sit on grid steps of
            /// at least MinimumDistanceToEdge; otherwise they are spread by arithmetic and rounded.
            /// CenterPc places the middle first and then adds pairs outward; without it, positions
            /// run from one end. Fewer than count are returned when the range fills up.
            /// </summary>
            internal virtual ObjectArrayList ComputeTrackPositions(int count, double start, double end, bool horizontal)
            {
                if (!(end < start) && count > 0)
                {
                    ObjectArrayList result = new ObjectArrayList(count);
                    int gridOrigin;
                    double step;
                    double lower;
                    double upper;
                    int trackCount;
                    double center;
                    double distance;
                    int offsetIndex;
                    double below;
                    double above;
                    double spacing;
                    double position;
                    if (this.router.GridRouting)
                    {
                        gridOrigin = MathHelper.TruncateToInt(horizontal ? (double) this.router.orthogonalRouter.GridOrigin.X : (double) this.router.orthogonalRouter.GridOrigin.Y);
                        double[] bounds = this.GetGridBounds(start, end, horizontal);
                        step = bounds[0];
                        lower = bounds[1];
                        upper = bounds[2];
                        if (upper < lower)
                        {
                            return result;
                        }

                        trackCount = this.CountTracksInRange(start, end, horizontal);
                        if (this.CenterPc)
                        {
                            center = OrthogonalRouting.RoundWithinRange(0.5 * (start + end), gridOrigin, this.router.GridSpacing, lower, upper);
                            if (double.IsNaN(center))
                            {
                                return result;
                            }
                            result.Add((object)center);
                            // Spreads pairs over the free steps: with 11 grid tracks and count 5,
                            // floor(5) / ceil(2) = 2.5, floored to 2, so pairs sit 2 steps apart.
                            // A count of 1 uses a single step.
                            distance = count != 1 ? step * System.Math.Max(1.0, System.Math.Floor(System.Math.Floor(0.5 * (double) (trackCount - 1)) / System.Math.Ceiling(0.5 * (double) (count - 1)))) : step;
                            offsetIndex = 1;
                            while (result.Count < count)
                            {
                                below = center - distance * (double) offsetIndex;
                                if (start <= below)
                                {
                                    result.Add((object)System.Math.Floor(below + 0.5));
                                }
                                above = center + distance * (double) offsetIndex;
                                if (above <= end && result.Count < count)
                                {
                                    result.Add((object)System.Math.Floor(above + 0.5));
                                }
                                // Stops when both the lower and upper candidate fall outside the
                                // range, since larger offsets would too.
                                if (below < start && end < above)
                                {
                                    return result;
                                }
                                ++offsetIndex;
                            }

                            return result;
                        }
                        else
                        {
                            // With 11 grid tracks and count 3, floor(10 / 2) = 5, so positions are
                            // 5 steps apart from lower.
                            spacing = count != 1 ? step * System.Math.Max(1.0, System.Math.Floor((double) (trackCount - 1) / (double) (count - 1))) : step;
                            position = lower;
                            while (result.Count < count)
                            {
                                if (position > upper)
                                {
                                    return result;
                                }
                                result.Add((object)System.Math.Floor(position + 0.5));
                                position += spacing;
                            }

                            return result;
                        }
                    }

                    double first = OrthogonalRouting.CeilToGrid(start);
                    double last = OrthogonalRouting.FloorToGrid(end);
                    double middle;
                    double stepSize;
                    double halfRange;
                    double offset;
        
                    if (this.CenterPc)
                    {
                        middle = 0.5 * (first + last);
                        result.Add((object)OrthogonalRouting.RoundToGrid(middle));
                        // For a range of 0 to 100, count 4 and spacing 5: the step is 25 and the
                        // half range is 50. This gives 50, then 75 and 25, then 100, at which
                        // point the count is reached before 0.
                        stepSize = System.Math.Max(System.Math.Floor((last - first) / (double) count), (double) this.router.MinimumDistanceToEdge);
                        halfRange = 0.5 * (last - first);
                        offset = stepSize;
                        while (result.Count < count)
                        {
                            if (offset > halfRange)
                            {
                                break;
                            }

                            result.Add((object)OrthogonalRouting.RoundToGrid(middle + offset));
                            if (result.Count < count)
                            {
                                result.Add((object)OrthogonalRouting.RoundToGrid(middle - offset));
                            }

                            offset += stepSize;
                        }

                        return result;
                    }

                    // The gap is the range divided by count minus one, but never below
                    // MinimumDistanceToEdge. Half of the rounded remainder is added at the start
                    // so the leftover space is split between both ends.
                    double gap = count != 1 ? System.Math.Max(System.Math.Floor((last - first) / (double) (count - 1)), (double) this.router.MinimumDistanceToEdge) : (double) this.router.MinimumDistanceToEdge;
                    double remainder = OrthogonalRouting.RoundToGrid((last - first) % gap);
                    double current = first + 0.5 * remainder;

                    while (result.Count < count && current <= last)
                    {
                        result.Add((object)OrthogonalRouting.RoundToGrid(current));
                        current += gap;
                    }
                    return result;
                }
                else
                {
                    // Same result as an empty list: no positions.
                    return new ObjectArrayList(1);
                }
            }
            
            /// <summary>
            /// Returns one capacity per gap, obstacles.Length + 1 in all, with every obstacle's gap
            /// shrunk by max(MinimumDistanceToEdge, 1) on each side. For a side from 0 to 100 with
            /// an obstacle at 40 and distance 5, the ranges are [0,35] and [45,100].
            /// </summary>
            internal virtual int[] CountTracksPerGap(double[] obstacles, double start, double end, bool horizontal)
            {
                double distance = System.Math.Max((double) this.router.MinimumDistanceToEdge, 1.0);
                int[] counts = new int[obstacles.Length + 1];
                double current = start;
                for (int i = 0; i < obstacles.Length; ++i)
                {
                    double obstacle = obstacles[i];
                    counts[i] += this.CountTracksInRange(current, obstacle - distance, horizontal);
                    current = obstacle + distance;
                }

                counts[counts.Length - 1] += this.CountTracksInRange(current, end, horizontal);
                return counts;
            }
            
            /// <summary>
            /// Counts positions the same way ComputeTrackPositions places them, and returns 0 for a
            /// reversed range or when no grid step fits. Without a grid, spacing is
            /// MinimumDistanceToEdge: a length of 35 with spacing 5 gives 1 + 2 × 3 = 7 centered
            /// tracks, or 1 + 7 = 8 uncentered ones.
            /// </summary>
            internal virtual int CountTracksInRange(double start, double end, bool horizontal)
            {
                if (end < start)
                {
                    return 0;
                }

                if (this.router.GridRouting)
                {
                    double[] bounds = this.GetGridBounds(start, end, horizontal);
                    double step = bounds[0];
                    double lower = bounds[1];
                    double upper = bounds[2];
                    if (upper < lower)
                    {
                        return 0;
                    }

                    if (this.CenterPc)
                    {
                        int gridOrigin = MathHelper.TruncateToInt(horizontal ? (double) this.router.orthogonalRouter.GridOrigin.X : (double) this.router.orthogonalRouter.GridOrigin.Y);
                        double center = OrthogonalRouting.RoundWithinRange(0.5 * (start + end), gridOrigin, this.router.GridSpacing, lower, upper);
                        if (double.IsNaN(center))
                        {
                            return 0;
                        }

                        // One center track plus the whole steps that fit above and below it.
                        return 1 + MathHelper.TruncateToInt(System.Math.Floor((upper - center) / step)) + MathHelper.TruncateToInt(System.Math.Floor((center - lower) / step));
                    }
                    else
                    {
                        return 1 + MathHelper.TruncateToInt(System.Math.Floor((upper - lower) / step));
                    }
                }

                return this.CenterPc ? 1 + 2 * MathHelper.TruncateToInt(System.Math.Floor(0.5 * (end - start) / (double) this.router.MinimumDistanceToEdge)) : 1 + MathHelper.TruncateToInt(System.Math.Floor((end - start) / (double) this.router.MinimumDistanceToEdge));
            }
            
            /// <summary>
            /// Returns the step, then the lower and upper grid bounds. The step is
            /// MinimumDistanceToEdge rounded up to a multiple of GridSpacing, at least 1: distance
            /// 5 on grid 10 gives 10, and 15 gives 20. Start and end are snapped relative to the
            /// grid origin with opposite bias flags, and callers treat upper below lower as no
            /// room.
            /// </summary>
            private double[] GetGridBounds(double start, double end, bool horizontal)
            {
                int origin = MathHelper.TruncateToInt(horizontal ? (double) this.router.orthogonalRouter.GridOrigin.X : (double) this.router.orthogonalRouter.GridOrigin.Y);
                return new double[] { System.Math.Max(1.0, System.Math.Ceiling((double) this.router.MinimumDistanceToEdge / (double) this.router.GridSpacing) * (double) this.router.GridSpacing), OrthogonalRouting.RoundToStepWithBias(start, origin, this.router.GridSpacing, true), OrthogonalRouting.RoundToStepWithBias(end, origin, this.router.GridSpacing, false) };
            }
        }
    }
}
