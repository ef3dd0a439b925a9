/// <summary>
/// Collapses recognised substructures of a layout graph into single proxy nodes and expands them
/// again afterwards. The substructures are simple cycles, stars of leaves, chains of degree-two
/// nodes, and groups of nodes joined in parallel to the same two neighbours.
/// SubstructureCoordinator.Apply prepares data providers on the graph and then runs one provider
/// per enabled style in a fixed order. Each provider finds node sets and wraps each set in a
/// SubstructureBase subclass. That subclass lays the set out locally, reroutes or hides its outside
/// edges, sizes a proxy to the result and hides the members. SubstructureCoordinator.Restore later
/// expands the proxies in reverse provider order, moves members to where their proxy ended up, and
/// rotates or mirrors them.
/// </summary>
internal class SubstructureHelper {
    /// <summary>
    /// Gives the vector from the origin to point. The origin itself has no direction, so it maps to
    /// UpVector (0, -1) instead.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.YVector ToVector(zaldaNia.Algorithms.Geometry.YPoint point) {
        if (point.X == 0d && point.Y == 0d) {
            return UpVector;
        }
        return new zaldaNia.Algorithms.Geometry.YVector(point, null);
    }

    /// <summary>
    /// Gives the direction from first to second. Coincident points map to UpVector (0, -1), so
    /// callers that feed the result into YVector.Angle or YVector.OrthoNormal do not get a
    /// zero-length vector from this branch. For example, (3, 4) and (3, 4) yield (0, -1).
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.YVector VectorBetween(zaldaNia.Algorithms.Geometry.YPoint first, zaldaNia.Algorithms.Geometry.YPoint second) {
        if (first.X == second.X && first.Y == second.Y) {
            return UpVector;
        }
        return new zaldaNia.Algorithms.Geometry.YVector(first, second);
    }

    /// <summary>
    /// Builds a standalone graph holding a copy of every node in nodes, with the same size and
    /// location. It also copies each edge whose two ends are both in nodes, and records
    /// original-to-copy pairs in copies. Two passes are needed because an edge can only be created
    /// once both of its end copies exist.
    /// </summary>
    private static zaldaNia.Layout.DefaultLayoutGraph CopySubgraph(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.INodeMap copies) {
        zaldaNia.Layout.DefaultLayoutGraph copy = new zaldaNia.Layout.DefaultLayoutGraph();
        for (zaldaNia.Algorithms.INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            zaldaNia.Algorithms.Node copiedNode = copy.CreateNode();
            copy.SetSize(copiedNode, graph.GetSize(node));
            copy.SetLocation(copiedNode, graph.GetLocation(node));
            copies.Set(node, copiedNode);
        }
        // Walking only out-edges visits each edge once, from its source.
        for (zaldaNia.Algorithms.INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            zaldaNia.Algorithms.Node copiedSource = (zaldaNia.Algorithms.Node)copies.Get(node);
            for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null); edgeCursor.Ok; edgeCursor.Next()) {
                zaldaNia.Algorithms.Node copiedTarget = (zaldaNia.Algorithms.Node)copies.Get(edgeCursor.Edge.Target);
                // A target outside nodes has no entry in copies, so edges leaving the set are not
                // copied.
                if (copiedTarget != null) {
                    copy.CreateEdge(copiedSource, copiedTarget);
                }
            }
        }
        return copy;
    }

    /// <summary>
    /// Runs layout on an isolated copy of the node set, so nothing outside the set is moved or
    /// routed. It then writes back only the new node centers. Sizes and edge paths of the originals
    /// are not touched by this method, and the copy is dropped afterwards.
    /// </summary>
    internal static void ApplySubLayout(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.ILayoutAlgorithm layout) {
        zaldaNia.Algorithms.INodeMap copies = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        zaldaNia.Layout.DefaultLayoutGraph copy = CopySubgraph(nodes, graph, copies);
        layout.ApplyLayout(copy);
        for (zaldaNia.Algorithms.INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            zaldaNia.Algorithms.Node copiedNode = (zaldaNia.Algorithms.Node)copies.Get(node);
            // Only centers are transferred, so layouts that also compute edge routes have that
            // routing discarded here.
            graph.SetCenter(node, copy.GetCenter(copiedNode));
        }
    }

    /// <summary>
    /// Places nodes left to right in list order along y = 0, leaving spacing between their
    /// circumscribed circles. It then lifts the row so its top is at y = 0, and returns the row
    /// height. Example: nodes 30×40 and 60×80 with spacing 10 have half-diagonals 25 and 50. The
    /// centers land at x = 25 and x = 110, both rows move to y = 50, and the method returns 100.
    /// </summary>
    internal static double ArrangeNodesInRow(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.NodeList nodes, double spacing) {
        double x = 0d;
        double maxRadius = 0d;
        for (zaldaNia.Algorithms.INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            // GetNodeRadius returns the full diagonal, so it is halved to get the circle radius.
            double radius = GetNodeRadius(graph, node) * 0.5;
            maxRadius = System.Math.Max(maxRadius, radius);
            x += radius;
            graph.SetCenter(node, x, 0d);
            x += radius + spacing;
        }
        // A second pass is needed because maxRadius is only final after every node has been
        // measured.
        for (zaldaNia.Algorithms.INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            graph.SetCenter(node, graph.GetCenterX(node), maxRadius);
        }
        return 2d * maxRadius;
    }

    internal static void ArrangeNodesInGrid(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.NodeList nodes, double spacing) {
        // Chooses a near-square grid. For 5 nodes, columns = ceil(√5) = 3 and rows = ceil(5 / 3) =
        // 2, so row 0 holds three nodes and row 1 holds two.
        int columns = LangSupport.TruncateToInt(System.Math.Ceiling(System.Math.Sqrt((double)nodes.Count)));
        int rows = LangSupport.TruncateToInt(System.Math.Ceiling((double)nodes.Count / (double)columns));
        // Each entry receives the largest node diagonal found in that row, which serves as the row
        // height.
        double[] rowHeights = new double[rows];
        zaldaNia.Algorithms.INodeCursor cursor = nodes.Nodes();
        // This index-based map is sized to the graph's node count and caches each node's diagonal
        // between the two passes.
        zaldaNia.Algorithms.INodeMap diameters = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new double[graph.NodeCount]);
        // The first pass only measures nodes. It consumes the cursor in the same row-by-row order
        // that the placing pass uses.
        for (int row = 0; row < rows; row++) {
            double rowHeight = 0d;
            for (int column = 0; column < columns && cursor.Ok; column++) {
                double diameter = GetNodeRadius(graph, cursor.Node);
                diameters.SetDouble(cursor.Node, diameter);
                rowHeight = System.Math.Max(rowHeight, diameter);
                cursor.Next();
            }
            rowHeights[row] = rowHeight;
        }
        // Rewinding makes the placing pass see the nodes in exactly the order they were measured.
        cursor.ToFirst();
        // Starting at half the first node's diagonal puts the left end of its circle at x = 0.
        double x = diameters.GetDouble(cursor.Node) * 0.5;
        double y = 0d;
        bool leftToRight = true;
        // Rows are filled in snake order: even rows run left to right and odd rows right to left.
        // Consecutive list nodes therefore stay next to each other, including across a row change.
        for (int row = 0; row < rows; row++) {
            // Advancing by half the row height moves y to the center line of the current row.
            y += rowHeights[row] * 0.5;
            double previousDiameter = 0d;
            for (int column = 0; column < columns && cursor.Ok; column++) {
                zaldaNia.Algorithms.Node node = cursor.Node;
                double diameter = diameters.GetDouble(node);
                // The first node of a row keeps the x of the previous row's last node. The chain
                // therefore turns straight down into the next row instead of jumping back to the
                // left.
                if (column > 0) {
                    // The step is half the previous diagonal, plus spacing, plus half the current
                    // diagonal. With diagonals 50 and 100 and spacing 10, x moves by 25 + 10 + 50
                    // = 85.
                    double step = previousDiameter * 0.5 + spacing + diameter * 0.5;
                    if (leftToRight) {
                        x += step;
                    } else {
                        x -= step;
                    }
                }
                graph.SetCenter(node, x, y);
                previousDiameter = diameter;
                cursor.Next();
            }
            // Moving past the lower half of this row and the spacing gap puts y at the top of the
            // next row.
            y += rowHeights[row] * 0.5 + spacing;
            leftToRight = !leftToRight;
        }
    }

    /// <summary>
    /// Intersects the axis-aligned box spanned by the segment with bounds, and returns the
    /// intersection's width and height, clamped at 0 when they do not overlap. Example: segment
    /// (0,0)–(10,5) against bounds x = 4, y = 0, w = 20, h = 2 gives width 10 − 4 = 6 and height 2
    /// − 0 = 2.
    /// </summary>
    internal static zaldaNia.Algorithms.Geometry.YDimension GetOverlapDimension(zaldaNia.Algorithms.Geometry.LineSegment segment, zaldaNia.Algorithms.Geometry.Rectangle2D bounds) {
        double minX = System.Math.Min(segment.FirstEndPoint.X, segment.SecondEndPoint.X);
        double maxX = System.Math.Max(segment.FirstEndPoint.X, segment.SecondEndPoint.X);
        double left = System.Math.Max(minX, bounds.X);
        double right = System.Math.Min(maxX, bounds.X + bounds.Width);
        double minY = System.Math.Min(segment.FirstEndPoint.Y, segment.SecondEndPoint.Y);
        double maxY = System.Math.Max(segment.FirstEndPoint.Y, segment.SecondEndPoint.Y);
        double top = System.Math.Max(minY, bounds.Y);
        double bottom = System.Math.Min(maxY, bounds.Y + bounds.Height);
        return new zaldaNia.Algorithms.Geometry.YDimension(System.Math.Max(0d, right - left), System.Math.Max(0d, bottom - top));
    }

    /// <summary>
    /// Takes the larger of the layout's node-to-edge and node-to-node minimums as the one spacing
    /// used by the substructures.
    /// </summary>
    internal static double GetMinimumNodeSpacing(zaldaNia.Layout.Organic.OrganicLayout layout) {
        return System.Math.Max(layout.PreferredMinimumNodeToEdgeDistance, layout.MinimumNodeDistance);
    }

    /// <summary>
    /// Returns the diagonal length of the node's box, which is the diameter of its circumscribed
    /// circle despite the method name. A 30×40 node gives 50, and callers halve it where they need
    /// a radius.
    /// </summary>
    internal static double GetNodeRadius(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node node) {
        zaldaNia.Algorithms.Geometry.YDimension size = graph.GetSize(node);
        double width = size.Width;
        double height = size.Height;
        return System.Math.Sqrt(width * width + height * height);
    }

    /// <summary>
    /// Starts from the layout's global preferred length and raises it to the largest per-edge value
    /// set on any edge touching nodes. With innerEdgesOnly, only edges whose other end is also in
    /// nodes count. The result never falls below the global value. Example: global 40 and per-edge
    /// values 30 and 70 give 70.
    /// </summary>
    internal static double GetPreferredEdgeLength(zaldaNia.Layout.Organic.OrganicLayout layout, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.NodeList nodes, bool innerEdgesOnly) {
        double length = layout.PreferredEdgeLength;
        zaldaNia.Algorithms.IDataProvider lengths = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.PreferredEdgeLengthDpKey);
        if (lengths != null) {
            HashSet members = innerEdgesOnly ? new HashSet(nodes) : null;
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    // A null Get marks an edge without its own value. Such edges are skipped, so
                    // an unset entry is not read as a length of 0.
                    if (lengths.Get(edge) != null && (!innerEdgesOnly || members.Contains(edge.Opposite(node)))) {
                        length = System.Math.Max(length, lengths.GetDouble(edge));
                    }
                }
            }
        }
        return length;
    }

    /// <summary>
    /// Shared fallback direction for zero-length vectors.
    /// </summary>
    private static readonly zaldaNia.Algorithms.Geometry.YVector UpVector = new zaldaNia.Algorithms.Geometry.YVector(0d, -1d);

    /// <summary>
    /// Base for every collapsible substructure. LayoutSubstructure collapses it: it creates the
    /// proxy, reroutes boundary edges, lays out the members, sizes the proxy, moves the members so
    /// their box starts at the origin, and hides them. Restore reverses this after the proxy has
    /// been placed. Subclasses change the layout, the rerouting and the final orientation through
    /// the virtual steps.
    /// </summary>
    internal abstract class SubstructureBase {
        /// <summary>
        /// The member nodes. Some subclasses change this list: CycleSubstructure removes the star
        /// center, and the parallel substructures append their helper proxies.
        /// </summary>
        protected readonly zaldaNia.Algorithms.NodeList Nodes;

        protected readonly zaldaNia.Layout.LayoutGraph Graph;

        /// <summary>
        /// When true, subclasses create extra helper nodes whose centers become the single bend of
        /// each boundary edge after restore.
        /// </summary>
        protected bool HasPortGroups;

        /// <summary>
        /// When true, the proxy takes the members' bounding box size. Otherwise it is a square
        /// whose side is the box's diagonal.
        /// </summary>
        protected bool UseBoundingBox;

        /// <summary>
        /// Provider registered under MovableElementsKey by the coordinator. It is null unless the
        /// graph has affected nodes. Proxies are marked movable in it.
        /// </summary>
        protected SubstructureHelper.ProxyDataOverlay ProxyOverlay;

        /// <summary>
        /// Map registered under NewParentIdKey when the graph is grouped. It gives each proxy the
        /// group parent of a member.
        /// </summary>
        private zaldaNia.Algorithms.INodeMap newParentIds;

        private zaldaNia.Algorithms.IDataProvider parentIds;

        /// <summary>
        /// The single node that stands in for the hidden members during the outer layout.
        /// </summary>
        protected zaldaNia.Algorithms.Node ProxyNode;

        /// <summary>
        /// Edges with exactly one end among the members. CollectNodes fills this list, and it stays
        /// null when there are none.
        /// </summary>
        protected zaldaNia.Algorithms.EdgeList ProxyEdges;

        /// <summary>
        /// For each boundary edge, the member endpoint that was swapped for ProxyNode, so
        /// ReconnectEdges can put it back.
        /// </summary>
        protected zaldaNia.Algorithms.IEdgeMap OriginalEndpoints;

        /// <summary>
        /// For each edge, the helper node whose center becomes that edge's only bend point on
        /// restore.
        /// </summary>
        protected zaldaNia.Algorithms.IEdgeMap ProxyEdgeNodes;

        public abstract void ApplyLayout();

        /// <summary>
        /// Looks up the shared providers once, so a substructure must be created after
        /// SubstructureCoordinator.Apply has registered them. Any of the three lookups can be null.
        /// </summary>
        protected SubstructureBase(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph) {
            Nodes = nodes;
            Graph = graph;
            parentIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
            newParentIds = (zaldaNia.Algorithms.INodeMap)graph.GetDataProvider(SubstructureHelper.SubstructureCoordinator.NewParentIdKey);
            ProxyOverlay = (SubstructureHelper.ProxyDataOverlay)graph.GetDataProvider(SubstructureHelper.SubstructureCoordinator.MovableElementsKey);
        }

        /// <summary>
        /// Creates a 1×1 placeholder node. If grouping data exists, it copies the original member's
        /// parent id so the grouping code sees the proxy inside the same group. It also marks the
        /// proxy movable so later providers do not treat it as excluded.
        /// </summary>
        protected virtual zaldaNia.Algorithms.Node CreateProxyNode(zaldaNia.Algorithms.Node original) {
            zaldaNia.Algorithms.Node proxy = Graph.CreateNode();
            Graph.SetSize(proxy, 1d, 1d);
            if (original != null && parentIds != null && newParentIds != null) {
                newParentIds.Set(proxy, parentIds.Get(original));
            }
            if (ProxyOverlay != null) {
                ProxyOverlay.SetBool(proxy, true);
            }
            return proxy;
        }

        /// <summary>
        /// Collapses the members. The proxy is created first because RerouteEdgesToProxy attaches
        /// edges to it. The bounding box is taken after ApplyLayout, and the members are then
        /// shifted so the box's top-left is at the origin. MoveNodesToProxy later relies on that
        /// origin-relative placement. Example: a 60×80 box gives the proxy 100×100, or 60×80 with
        /// UseBoundingBox.
        /// </summary>
        public virtual void LayoutSubstructure(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            ProxyNode = CreateProxyNode(Nodes.FirstNode());
            RerouteEdgesToProxy();
            ApplyLayout();
            zaldaNia.Algorithms.Geometry.Rectangle2D bounds = zaldaNia.Layout.LayoutGraphUtilities.GetBoundingBox(Graph, Nodes.Nodes());
            double diagonal = System.Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height);
            if (UseBoundingBox) {
                Graph.SetSize(ProxyNode, bounds.Width, bounds.Height);
            } else {
                Graph.SetSize(ProxyNode, diagonal, diagonal);
            }
            // The proxy starts at the origin. Its final place comes from the outer layout before
            // Restore reads it.
            Graph.SetLocation(ProxyNode, 0d, 0d);
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                Graph.SetLocation(node, Graph.GetX(node) - bounds.X, Graph.GetY(node) - bounds.Y);
            }
            // Hiding is last, so the members' coordinates are final before they leave the graph.
            hider.Hide(Nodes);
        }

        /// <summary>
        /// Collects the boundary edges and swaps each edge's member end for ProxyNode, recording
        /// the replaced member. The outside end is kept. The proxy then carries all connections of
        /// the substructure.
        /// </summary>
        public virtual void RerouteEdgesToProxy() {
            HashSet members = CollectNodes();
            if (ProxyEdges != null) {
                OriginalEndpoints = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = ProxyEdges.Edges(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    // A boundary edge has exactly one member end. If the source is not a member,
                    // the target must be.
                    if (members.Contains(edge.Source)) {
                        OriginalEndpoints.Set(edge, edge.Source);
                        Graph.ChangeEdge(edge, ProxyNode, edge.Target);
                    } else {
                        OriginalEndpoints.Set(edge, edge.Target);
                        Graph.ChangeEdge(edge, edge.Source, ProxyNode);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the member set and appends every edge whose opposite end lies outside it to
        /// ProxyEdges. An edge is found only from its member end, so it is added once per call.
        /// </summary>
        public virtual HashSet CollectNodes() {
            HashSet members = new HashSet(Nodes);
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    if (!members.Contains(edge.Opposite(node))) {
                        if (ProxyEdges == null) {
                            ProxyEdges = new zaldaNia.Algorithms.EdgeList();
                        }
                        ProxyEdges.Add(edge);
                    }
                }
            }
            return members;
        }

        protected virtual void PostProcess(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
        }

        /// <summary>
        /// Reverses RerouteEdgesToProxy by replacing the proxy end of each boundary edge with the
        /// member recorded in OriginalEndpoints. It throws if an edge no longer touches the proxy
        /// at either end.
        /// </summary>
        public virtual void ReconnectEdges() {
            if (ProxyEdges != null) {
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = ProxyEdges.Edges(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    zaldaNia.Algorithms.Node original = (zaldaNia.Algorithms.Node)OriginalEndpoints.Get(edge);
                    if (edge.Source == ProxyNode) {
                        Graph.ChangeEdge(edge, original, edge.Target);
                    } else if (edge.Target == ProxyNode) {
                        Graph.ChangeEdge(edge, edge.Source, original);
                    } else {
                        throw new System.InvalidOperationException("Neither source nor target are equal to the proxy node");
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. Members must be visible again before edges can be reattached to them.
        /// The proxy's layout is read by MoveNodesToProxy before the proxy is deleted. PostProcess
        /// then orients members that are already in their final place.
        /// </summary>
        public virtual void Restore(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            hider.UnhideNodes(Nodes, true);
            ReconnectEdges();
            MoveNodesToProxy();
            Graph.RemoveNode(ProxyNode);
            PostProcess(hider);
        }

        /// <summary>
        /// Translates the origin-based members so the center of their box matches the center of the
        /// proxy. Example: a proxy at (200,100) sized 100×100 with a 60×80 member box gives centerX
        /// = 230, centerY = 140, dx = 20 and dy = 10. A member at (0,0) moves to (220,110).
        /// </summary>
        private void MoveNodesToProxy() {
            zaldaNia.Layout.INodeLayout proxyLayout = Graph.GetNodeLayout(ProxyNode);
            zaldaNia.Algorithms.Geometry.Rectangle2D bounds = zaldaNia.Layout.LayoutGraphUtilities.GetBoundingBox(Graph, Nodes.Nodes());
            // bounds supplies only width and height. Its position is taken as the origin set in
            // LayoutSubstructure.
            double centerX = proxyLayout.X + bounds.Width / 2d;
            double centerY = proxyLayout.Y + bounds.Height / 2d;
            double dx = proxyLayout.X + proxyLayout.Width / 2d - centerX;
            double dy = proxyLayout.Y + proxyLayout.Height / 2d - centerY;
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                zaldaNia.Algorithms.Geometry.YPoint location = Graph.GetLocation(node);
                Graph.SetLocation(node, proxyLayout.X + location.X + dx, proxyLayout.Y + location.Y + dy);
            }
        }

        /// <summary>
        /// Hook for OnBeforeRestore. It does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void ShowAtEdgeMidpoint(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
        }

        /// <summary>
        /// Hook for OnAfterHide. It does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void StoreOffsetAndHide(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
        }

        /// <summary>
        /// Hook for PostRestore. It does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void ShowWithOffset(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
        }
    }

    /// <summary>
    /// Lays a chain out as a straight row, then rotates it after restore. The rotation aims the
    /// line between the chain's end members along the line between the outside nodes they connect
    /// to.
    /// </summary>
    private class ChainSubstructure : SubstructureHelper.SubstructureBase {
        private readonly double spacing;

        /// <summary>
        /// Proxy center saved before base.Restore deletes the proxy. PostProcess uses it when both
        /// chain ends lead to the same outside node.
        /// </summary>
        private zaldaNia.Algorithms.Geometry.YPoint proxyCenter;

        public ChainSubstructure(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, double spacing) : base(nodes, graph) {
            this.spacing = spacing;
        }

        /// <summary>
        /// Returns nothing; the row height from ArrangeNodesInRow is not needed, because the proxy
        /// is sized from the bounding box afterwards.
        /// </summary>
        public override void ApplyLayout() {
            SubstructureHelper.ArrangeNodesInRow(Graph, Nodes, spacing);
        }

        public override void Restore(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            // Must run before base.Restore, which removes ProxyNode.
            proxyCenter = Graph.GetCenter(ProxyNode);
            base.Restore(hider);
        }

        /// <summary>
        /// Rotates the members by the angle from innerDirection to outerDirection. innerDirection
        /// runs from the first boundary edge's member to the last one's member. outerDirection runs
        /// from the first outside neighbour to the last. With nothing outside there are no boundary
        /// edges, and nothing is rotated.
        /// </summary>
        protected override void PostProcess(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            if (ProxyEdges == null) {
                return;
            }
            HashSet members = new HashSet(Nodes);
            // ProxyEdges keeps the order in which CollectNodes found the edges. The first and last
            // entries therefore decide which ends are compared.
            zaldaNia.Algorithms.Edge firstEdge = ProxyEdges.FirstEdge();
            zaldaNia.Algorithms.Node firstOuter = members.Contains(firstEdge.Source) ? firstEdge.Target : firstEdge.Source;
            zaldaNia.Algorithms.Edge lastEdge = ProxyEdges.LastEdge();
            zaldaNia.Algorithms.Node lastOuter = members.Contains(lastEdge.Source) ? lastEdge.Target : lastEdge.Source;
            // One boundary edge, or two edges to the same outside node, would give a zero
            // direction. In that case the saved proxy center is used as the second point of both
            // vectors.
            bool sameOuter = firstOuter == lastOuter;
            zaldaNia.Algorithms.Geometry.YVector outerDirection = SubstructureHelper.VectorBetween(Graph.GetCenter(firstOuter), sameOuter ? proxyCenter : Graph.GetCenter(lastOuter));
            zaldaNia.Algorithms.Geometry.YVector innerDirection = SubstructureHelper.VectorBetween(Graph.GetCenter(firstEdge.Opposite(firstOuter)), sameOuter ? proxyCenter : Graph.GetCenter(lastEdge.Opposite(lastOuter)));
            // The angle is in radians. GraphTransformer is given degrees through Geom.ToDegrees.
            double angle = zaldaNia.Algorithms.Geometry.YVector.Angle(innerDirection, outerDirection);
            zaldaNia.Layout.Transformer.GraphTransformer rotation = new zaldaNia.Layout.Transformer.GraphTransformer();
            rotation.Operation = zaldaNia.Layout.Transformer.OperationType.Rotate;
            rotation.RotationAngle = zaldaNia.Algorithms.Geometry.Geom.ToDegrees(angle);
            SubstructureHelper.ApplySubLayout(Graph, Nodes, rotation);
        }
    }

    /// <summary>
    /// Lays a chain out in the snake-shaped grid with straightened inner edges. After restore it
    /// mirrors the grid when the two boundary edges run across it.
    /// </summary>
    private class MirroredChainSubstructure : SubstructureHelper.SubstructureBase {
        private readonly double spacing;

        public MirroredChainSubstructure(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, double spacing) : base(nodes, graph) {
            this.spacing = spacing;
        }

        /// <summary>
        /// After the grid is placed, bends are cleared from edges with both ends in the chain.
        /// Walking out-edges only handles each such edge once.
        /// </summary>
        public override void ApplyLayout() {
            SubstructureHelper.ArrangeNodesInGrid(Graph, Nodes, spacing);
            HashSet members = new HashSet(Nodes);
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = nodeCursor.Node.GetOutEdgeCursor(null); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    if (members.Contains(edge.Source) && members.Contains(edge.Target)) {
                        zaldaNia.Layout.LayoutGraphUtilities.ResetPath(Graph, edge, true);
                    }
                }
            }
        }

        /// <summary>
        /// Measures how much of the grid's box the first segments of the first and last boundary
        /// edges cross. If their combined horizontal overlap exceeds the box width, the members are
        /// mirrored across the Y axis; the same test on height mirrors across the X axis. Example:
        /// width 100 with overlaps 60 and 50 gives 110 &gt; 100, so the grid is mirrored.
        /// </summary>
        protected override void PostProcess(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            if (ProxyEdges == null) {
                return;
            }
            zaldaNia.Algorithms.Geometry.Rectangle2D bounds = zaldaNia.Layout.LayoutGraphUtilities.GetBoundingBox(Graph, Nodes.Nodes());
            double centerX = bounds.CenterX;
            double centerY = bounds.CenterY;
            zaldaNia.Algorithms.Edge firstEdge = ProxyEdges.FirstEdge();
            // Only segment 0 of each edge path is tested, which is the segment leaving the edge's
            // source.
            zaldaNia.Algorithms.Geometry.YDimension firstOverlap = SubstructureHelper.GetOverlapDimension(Graph.GetPath(firstEdge).GetLineSegment(0), bounds);
            zaldaNia.Algorithms.Edge lastEdge = ProxyEdges.LastEdge();
            zaldaNia.Algorithms.Geometry.YDimension lastOverlap = SubstructureHelper.GetOverlapDimension(Graph.GetPath(lastEdge).GetLineSegment(0), bounds);
            // One transformer serves both tests. The second test overwrites Operation before its
            // own ApplySubLayout call.
            zaldaNia.Layout.Transformer.GraphTransformer mirror = new zaldaNia.Layout.Transformer.GraphTransformer();
            if (firstOverlap.Width + lastOverlap.Width > bounds.Width) {
                mirror.Operation = zaldaNia.Layout.Transformer.OperationType.MirrorYAxis;
                SubstructureHelper.ApplySubLayout(Graph, Nodes, mirror);
            }
            if (firstOverlap.Height + lastOverlap.Height > bounds.Height) {
                mirror.Operation = zaldaNia.Layout.Transformer.OperationType.MirrorXAxis;
                SubstructureHelper.ApplySubLayout(Graph, Nodes, mirror);
            }
            // A mirror can move the set, so its box center is measured again and compared with the
            // center taken before mirroring.
            zaldaNia.Algorithms.Geometry.Rectangle2D mirroredBounds = zaldaNia.Layout.LayoutGraphUtilities.GetBoundingBox(Graph, Nodes.Nodes());
            double mirroredCenterX = mirroredBounds.CenterX;
            double mirroredCenterY = mirroredBounds.CenterY;
            // The shift puts the box center back where it was, so mirroring changes only the
            // orientation.
            if (centerX != mirroredCenterX || centerY != mirroredCenterY) {
                zaldaNia.Layout.LayoutGraphUtilities.MoveSubgraph(Graph, Nodes.Nodes(), centerX - mirroredCenterX, centerY - mirroredCenterY);
            }
        }
    }

    /// <summary>
    /// Used for the separated radial star style. The star's center node is taken out of Nodes, so
    /// only the leaves are collapsed into a proxy. The center stays in the graph, joined to the
    /// proxy by one edge per leaf. The leaves are arranged with StarLayoutAlgorithm.
    /// </summary>
    private class CycleSubstructure : SubstructureHelper.SubstructureBase {
        /// <summary>
        /// Optional helper node linked to every leaf. The layout places it, and its center becomes
        /// the bend of each boundary edge.
        /// </summary>
        private zaldaNia.Algorithms.Node portGroupProxy;

        private readonly zaldaNia.Algorithms.Node centerNode;

        private readonly zaldaNia.Layout.Organic.OrganicLayout layout;

        /// <summary>
        /// FindCenterNode must run before the removal. The list from FindStars holds degree-one
        /// leaves followed by the center, so the center is the only node of degree above one.
        /// </summary>
        public CycleSubstructure(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Organic.OrganicLayout layout) : base(nodes, graph) {
            this.layout = layout;
            UseBoundingBox = true;
            centerNode = FindCenterNode();
            // Once the center is removed, each leaf's edge to the center becomes a boundary edge.
            nodes.Remove(centerNode);
            HasPortGroups = HasEdgeGroups();
        }

        /// <summary>
        /// Tests one edge for a port group at the center's end. GroupLeaves put leaves in one list
        /// only when that group value matched, so the first leaf's edge stands for all of them.
        /// </summary>
        private bool HasEdgeGroups() {
            zaldaNia.Algorithms.Edge edge = centerNode.GetEdge(Nodes.FirstNode());
            if (edge.Source == centerNode) {
                zaldaNia.Algorithms.IDataProvider sourceGroups = Graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
                return sourceGroups != null && sourceGroups.Get(edge) != null;
            }
            zaldaNia.Algorithms.IDataProvider targetGroups = Graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
            return targetGroups != null && targetGroups.Get(edge) != null;
        }

        /// <summary>
        /// Returns the first member with degree above 1, or null if there is none.
        /// </summary>
        private zaldaNia.Algorithms.Node FindCenterNode() {
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                if (nodeCursor.Node.Degree > 1) {
                    return nodeCursor.Node;
                }
            }
            return null;
        }

        /// <summary>
        /// portGroupProxy joins Nodes here, after rerouting. It is therefore placed by the star
        /// layout and included in the bounding box, the origin shift, hiding and MoveNodesToProxy.
        /// </summary>
        public override void ApplyLayout() {
            if (portGroupProxy != null) {
                Nodes.Add(portGroupProxy);
            }
            StarLayoutAlgorithm starLayout = new StarLayoutAlgorithm();
            starLayout.SetMinimumNodeDistance(SubstructureHelper.GetMinimumNodeSpacing(layout));
            SubstructureHelper.ApplySubLayout(Graph, Nodes, starLayout);
        }

        /// <summary>
        /// After the base rerouting, with port groups present, one helper node is created. An edge
        /// is added between it and each leaf, in the same direction the rerouted edge had at the
        /// leaf. Every boundary edge is also mapped to that helper for the bend set on restore.
        /// </summary>
        public override void RerouteEdgesToProxy() {
            base.RerouteEdgesToProxy();
            if (HasPortGroups && ProxyEdges != null) {
                portGroupProxy = CreateProxyNode(Nodes.FirstNode());
                ProxyEdgeNodes = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = ProxyEdges.Edges(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    ProxyEdgeNodes.Set(edge, portGroupProxy);
                    zaldaNia.Algorithms.Node original = (zaldaNia.Algorithms.Node)OriginalEndpoints.Get(edge);
                    if (edge.Source == ProxyNode) {
                        Graph.CreateEdge(original, portGroupProxy);
                    } else {
                        Graph.CreateEdge(portGroupProxy, original);
                    }
                }
            }
        }

        /// <summary>
        /// After members are back in place, each boundary edge gets the helper's center as its only
        /// bend. The helper is then deleted.
        /// </summary>
        public override void Restore(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            base.Restore(hider);
            if (ProxyEdgeNodes != null) {
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = ProxyEdges.Edges(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    zaldaNia.Algorithms.Node bendNode = (zaldaNia.Algorithms.Node)ProxyEdgeNodes.Get(edge);
                    if (bendNode != null) {
                        zaldaNia.Algorithms.YList points = new zaldaNia.Algorithms.YList();
                        points.Add(Graph.GetCenter(bendNode));
                        Graph.SetPoints(edge, points);
                    }
                }
                Graph.RemoveNode(portGroupProxy);
            }
        }
    }

    /// <summary>
    /// Arranges a star, meaning a center plus its leaves, with StarLayoutAlgorithm. The minimum
    /// radius comes from the preferred lengths of the star's inner edges.
    /// </summary>
    private class RadialStarSubstructure : SubstructureHelper.SubstructureBase {
        private readonly StarLayoutAlgorithm starLayout;

        private zaldaNia.Layout.Organic.OrganicLayout layout;

        public RadialStarSubstructure(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Organic.OrganicLayout layout) : base(nodes, graph) {
            this.layout = layout;
            starLayout = new StarLayoutAlgorithm();
        }

        public override void ApplyLayout() {
            // GetMinimumNodeSpacing already includes the node-to-edge distance, so the outer Max
            // here gives the same value.
            starLayout.SetMinimumNodeDistance(System.Math.Max(SubstructureHelper.GetMinimumNodeSpacing(layout), layout.PreferredMinimumNodeToEdgeDistance));
            starLayout.SetMinimumRadius(SubstructureHelper.GetPreferredEdgeLength(layout, Graph, Nodes, true));
            SubstructureHelper.ApplySubLayout(Graph, Nodes, starLayout);
        }
    }

    /// <summary>
    /// Puts the star's center at the origin and places the leaves with SingleCycleLayout, with a
    /// minimum radius that clears the center.
    /// </summary>
    private class CircularStarSubstructure : SubstructureHelper.SubstructureBase {
        private readonly zaldaNia.Layout.Circular.SingleCycleLayout cycleLayout;

        private zaldaNia.Layout.Organic.OrganicLayout layout;

        public CircularStarSubstructure(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Organic.OrganicLayout layout) : base(nodes, graph) {
            this.layout = layout;
            cycleLayout = new zaldaNia.Layout.Circular.SingleCycleLayout();
            // Component arrangement is switched off so the cycle layout does not rearrange the
            // isolated copy as separate components.
            cycleLayout.ComponentLayoutEnabled = false;
        }

        private zaldaNia.Algorithms.Node FindCenterNode() {
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                if (nodeCursor.Node.Degree > 1) {
                    return nodeCursor.Node;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the center so the cycle layout places only the leaves, then adds it back so the
        /// bounding box, origin shift and hiding include it. The minimum radius is the largest leaf
        /// half-diagonal plus the center's half-diagonal plus spacing. Example: a 30×40 leaf (25),
        /// a 60×80 center (50) and spacing 40 give 115.
        /// </summary>
        public override void ApplyLayout() {
            double spacing = System.Math.Max(SubstructureHelper.GetMinimumNodeSpacing(layout), SubstructureHelper.GetPreferredEdgeLength(layout, Graph, Nodes, true));
            zaldaNia.Algorithms.Node center = FindCenterNode();
            // After the removal, the center sits at the end of Nodes because Add appends it.
            Nodes.Remove(center);
            Graph.SetCenter(center, 0d, 0d);
            double maxLeafRadius = 0d;
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                maxLeafRadius = System.Math.Max(maxLeafRadius, GetHalfDiagonal(Graph, nodeCursor.Node));
            }
            cycleLayout.AutomaticRadius = true;
            // AutomaticRadius stays on, so this value is a lower bound and not a fixed radius.
            cycleLayout.MinimumRadius = maxLeafRadius + GetHalfDiagonal(Graph, center) + spacing;
            SubstructureHelper.ApplySubLayout(Graph, Nodes, cycleLayout);
            Nodes.Add(center);
        }

        /// <summary>
        /// Half the node's diagonal, which is the radius of its circumscribed circle.
        /// </summary>
        private static double GetHalfDiagonal(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node node) {
            return SubstructureHelper.GetNodeRadius(graph, node) * 0.5;
        }
    }

    /// <summary>
    /// Handles three or more degree-two nodes connected to the same SourceNode and TargetNode. They
    /// are arranged as a star or as compact rows. A temporary connectingEdge is created between the
    /// two outer nodes, and its preferred length is set so the outer layout keeps room for the
    /// proxy. After restore the group is rotated to face across the source–target line.
    /// </summary>
    private class ParallelPairSubstructure : SubstructureHelper.SubstructureBase {
        /// <summary>
        /// Vertical distance between the arrangement's box and the helper proxies placed above and
        /// below it.
        /// </summary>
        protected const double LabelOffset = 50d;

        protected readonly zaldaNia.Layout.Organic.OrganicLayout Layout;

        protected readonly zaldaNia.Algorithms.Node SourceNode;

        /// <summary>
        /// Bend helper for edges that run to SourceNode. BottomProxy serves every other edge of the
        /// members.
        /// </summary>
        protected zaldaNia.Algorithms.Node TopProxy;

        protected readonly zaldaNia.Algorithms.Node TargetNode;

        protected zaldaNia.Algorithms.Node BottomProxy;

        private bool useStarLayout;

        /// <summary>
        /// Shared map read by EdgeLengthOverride. It is null only if the caller passes null.
        /// </summary>
        private readonly zaldaNia.Algorithms.IEdgeMap edgeLengths;

        /// <summary>
        /// Edge that exists only while the group is collapsed. Restore removes it.
        /// </summary>
        private zaldaNia.Algorithms.Edge connectingEdge;

        public ParallelPairSubstructure(zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target, zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Organic.OrganicLayout layout, zaldaNia.Algorithms.IEdgeMap edgeLengths, bool hasPortGroups, bool useStarLayout) : base(nodes, graph) {
            SourceNode = source;
            TargetNode = target;
            Layout = layout;
            HasPortGroups = hasPortGroups;
            this.edgeLengths = edgeLengths;
            this.useStarLayout = useStarLayout;
        }

        public override void ApplyLayout() {
            zaldaNia.Layout.ILayoutAlgorithm arrangement;
            // This spacing drives both the star's node distance and the gap between components in
            // the row style.
            double spacing = SubstructureHelper.GetMinimumNodeSpacing(Layout);
            if (useStarLayout) {
                StarLayoutAlgorithm starLayout = new StarLayoutAlgorithm();
                starLayout.SetMinimumNodeDistance(spacing);
                arrangement = starLayout;
            } else {
                // The row style arranges each member as its own component, with MultiRowsCompact
                // style and spacing as the gap.
                arrangement = new zaldaNia.Layout.ComponentLayout(null) {
                    PreferredSize = new zaldaNia.Algorithms.Geometry.YDimension(10d, 8d),
                    Style = zaldaNia.Layout.ComponentArrangementStyles.MultiRowsCompact,
                    ComponentSpacing = spacing
                };
            }
            SubstructureHelper.ApplySubLayout(Graph, Nodes, arrangement);
            // Nodes also holds TopProxy and BottomProxy at this point, so this box covers them as
            // they were placed by the arrangement. They are then moved above and below it.
            // Example: box x 0–100 and y 0–60 puts TopProxy at (50, −50) and BottomProxy at (50,
            // 110).
            if (HasPortGroups) {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                    zaldaNia.Algorithms.Node node = nodeCursor.Node;
                    minX = System.Math.Min(minX, Graph.GetX(node));
                    maxX = System.Math.Max(maxX, Graph.GetX(node) + Graph.GetWidth(node));
                    minY = System.Math.Min(minY, Graph.GetY(node));
                    maxY = System.Math.Max(maxY, Graph.GetY(node) + Graph.GetHeight(node));
                }
                double centerX = (maxX + minX) / 2d;
                if (TopProxy != null) {
                    Graph.SetCenter(TopProxy, centerX, minY - LabelOffset);
                }
                if (BottomProxy != null) {
                    Graph.SetCenter(BottomProxy, centerX, maxY + LabelOffset);
                }
            }
            // Created last so the arrangement above never sees it. Its ends are outside the group
            // and stay visible while the members are hidden.
            connectingEdge = Graph.CreateEdge(SourceNode, TargetNode);
        }

        /// <summary>
        /// With port groups, two helper proxies are added to Nodes so they are collapsed and moved
        /// together with the members. Each member edge is mapped to TopProxy if it leads to
        /// SourceNode, and to BottomProxy otherwise. The base rerouting runs afterwards on the
        /// enlarged Nodes.
        /// </summary>
        public override void RerouteEdgesToProxy() {
            if (HasPortGroups) {
                TopProxy = CreateProxyNode(Nodes.FirstNode());
                BottomProxy = CreateProxyNode(Nodes.FirstNode());
                Nodes.Add(TopProxy);
                Nodes.Add(BottomProxy);
                ProxyEdgeNodes = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
                // The two new proxies are also visited, but they have no edges yet, so only member
                // edges get a mapping.
                for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                    zaldaNia.Algorithms.Node node = nodeCursor.Node;
                    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                        if (edge.Opposite(node) == SourceNode) {
                            ProxyEdgeNodes.Set(edge, TopProxy);
                        } else {
                            ProxyEdgeNodes.Set(edge, BottomProxy);
                        }
                    }
                }
            }
            base.RerouteEdgesToProxy();
        }

        public override void LayoutSubstructure(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            // Must be read before base.LayoutSubstructure, which moves the member edges onto the
            // proxy and hides the members.
            double preferredLength = SubstructureHelper.GetPreferredEdgeLength(Layout, Graph, Nodes, false);
            base.LayoutSubstructure(hider);
            if (edgeLengths != null) {
                // The connecting edge's preferred length is the proxy's diagonal plus twice the
                // larger of spacing and preferred length. Example: a 100×100 proxy (diagonal ≈
                // 141.4), spacing 20 and preferred 40 give ≈ 221.4.
                edgeLengths.SetDouble(connectingEdge, SubstructureHelper.GetNodeRadius(Graph, ProxyNode) + 2d * System.Math.Max(SubstructureHelper.GetMinimumNodeSpacing(Layout), preferredLength));
            }
        }

        public override void Restore(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            base.Restore(hider);
            // connectingEdge is only needed while collapsed, so it is deleted right after the
            // members return.
            Graph.RemoveEdge(connectingEdge);
            // Runs after base.Restore, whose PostProcess has already rotated the helper proxies
            // with the members. Each bend therefore uses the rotated helper centers.
            if (HasPortGroups) {
                for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = nodeCursor.Node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                        zaldaNia.Algorithms.Node bendNode = (zaldaNia.Algorithms.Node)ProxyEdgeNodes.Get(edge);
                        if (bendNode != null) {
                            zaldaNia.Algorithms.YList points = new zaldaNia.Algorithms.YList();
                            points.Add(Graph.GetCenter(bendNode));
                            Graph.SetPoints(edge, points);
                        }
                    }
                }
            }
            if (TopProxy != null) {
                Graph.RemoveNode(TopProxy);
            }
            if (BottomProxy != null) {
                Graph.RemoveNode(BottomProxy);
            }
        }

        /// <summary>
        /// Rotates Nodes, including the helper proxies that still exist at this point. The angle is
        /// measured from the x axis to a normal of the direction from SourceNode to TargetNode.
        /// </summary>
        protected override void PostProcess(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            zaldaNia.Algorithms.Geometry.YVector normal = zaldaNia.Algorithms.Geometry.YVector.OrthoNormal(SubstructureHelper.VectorBetween(Graph.GetCenter(SourceNode), Graph.GetCenter(TargetNode)));
            double angle = zaldaNia.Algorithms.Geometry.YVector.Angle(new zaldaNia.Algorithms.Geometry.YVector(1d, 0d), normal);
            zaldaNia.Layout.Transformer.GraphTransformer rotation = new zaldaNia.Layout.Transformer.GraphTransformer();
            rotation.Operation = zaldaNia.Layout.Transformer.OperationType.Rotate;
            rotation.RotationAngle = zaldaNia.Algorithms.Geometry.Geom.ToDegrees(angle);
            SubstructureHelper.ApplySubLayout(Graph, Nodes, rotation);
        }
    }

    /// <summary>
    /// Collapses a parallel group by hiding all member edges and linking SourceNode and TargetNode
    /// with one BridgeEdge. The proxy is also hidden during the outer layout and shown at the
    /// bridge's midpoint through the coordinator hooks. After restore the group is rotated across
    /// the bridge and its edges are straightened or bent at the helper proxies.
    /// </summary>
    private class ProxyEdgeSubstructure : SubstructureHelper.SubstructureBase {
        protected const double LabelOffset = 50d;

        protected readonly zaldaNia.Layout.Organic.OrganicLayout Layout;

        protected readonly zaldaNia.Algorithms.Node SourceNode;

        protected zaldaNia.Algorithms.Node TopProxy;

        protected readonly zaldaNia.Algorithms.Node TargetNode;

        protected zaldaNia.Algorithms.Node BottomProxy;

        protected zaldaNia.Algorithms.Edge BridgeEdge;

        /// <summary>
        /// Private hider that holds only the member edges. ReconnectEdges brings them back
        /// independently of the shared hider.
        /// </summary>
        private readonly zaldaNia.Algorithms.Util.LayoutGraphHider edgeHider;

        private readonly zaldaNia.Algorithms.IEdgeMap edgeLengths;

        /// <summary>
        /// Proxy center minus bridge midpoint, saved by StoreOffsetAndHide and reapplied by
        /// ShowWithOffset. The X component is stored here and the Y component in offsetY.
        /// </summary>
        private double offsetX;

        private double offsetY;

        public ProxyEdgeSubstructure(zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target, zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Organic.OrganicLayout layout, zaldaNia.Algorithms.IEdgeMap edgeLengths, bool hasPortGroups) : base(nodes, graph) {
            SourceNode = source;
            TargetNode = target;
            Layout = layout;
            this.edgeLengths = edgeLengths;
            edgeHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            HasPortGroups = hasPortGroups;
        }

        /// <summary>
        /// The preferred length is read before the edges are hidden. After the base collapse the
        /// proxy itself is hidden too, so only BridgeEdge represents the group. Its length is the
        /// proxy height plus twice the larger of spacing and preferred length. Example: a proxy
        /// side of ≈ 208.8, spacing 20 and preferred 30 give ≈ 268.8.
        /// </summary>
        public override void LayoutSubstructure(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            double preferredLength = SubstructureHelper.GetPreferredEdgeLength(Layout, Graph, Nodes, false);
            base.LayoutSubstructure(hider);
            hider.Hide(ProxyNode);
            if (edgeLengths != null) {
                edgeLengths.SetDouble(BridgeEdge, Graph.GetHeight(ProxyNode) + 2d * System.Math.Max(SubstructureHelper.GetMinimumNodeSpacing(Layout), preferredLength));
            }
        }

        public override void ApplyLayout() {
            double spacing = SubstructureHelper.GetMinimumNodeSpacing(Layout);
            // The row occupies y from 0 to rowHeight, which fixes where the helper proxies above
            // and below go.
            double rowHeight = SubstructureHelper.ArrangeNodesInRow(Graph, Nodes, spacing);
            zaldaNia.Layout.INodeLayout lastLayout = Graph.GetNodeLayout(Nodes.LastNode());
            // Half of the right side of Nodes' last entry. The row starts near x = 0, so this
            // lands about midway along it.
            double centerX = (lastLayout.X + lastLayout.Width) / 2d;
            if (TopProxy != null) {
                Graph.SetCenter(TopProxy, centerX, -LabelOffset);
            }
            if (BottomProxy != null) {
                Graph.SetCenter(BottomProxy, centerX, rowHeight + LabelOffset);
            }
            // BridgeEdge takes the place of the hidden member edges in the outer layout.
            BridgeEdge = Graph.CreateEdge(SourceNode, TargetNode);
        }

        /// <summary>
        /// No base rerouting happened, so ProxyEdges stays null. Reconnecting only unhides the
        /// member edges and removes the bridge.
        /// </summary>
        public override void ReconnectEdges() {
            edgeHider.UnhideAll();
            Graph.RemoveEdge(BridgeEdge);
        }

        /// <summary>
        /// Unlike the base, this override does not call base.RerouteEdgesToProxy. It hides every
        /// edge at each node in Nodes, so the proxy has no edges. The port-group mapping works the
        /// same way as in ParallelPairSubstructure.
        /// </summary>
        public override void RerouteEdgesToProxy() {
            if (HasPortGroups) {
                TopProxy = CreateProxyNode(Nodes.FirstNode());
                BottomProxy = CreateProxyNode(Nodes.FirstNode());
                Nodes.Add(TopProxy);
                Nodes.Add(BottomProxy);
                ProxyEdgeNodes = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
                for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                    zaldaNia.Algorithms.Node node = nodeCursor.Node;
                    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                        if (edge.Opposite(node) == SourceNode) {
                            ProxyEdgeNodes.Set(edge, TopProxy);
                        } else {
                            ProxyEdgeNodes.Set(edge, BottomProxy);
                        }
                    }
                }
            }
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                edgeHider.Hide(nodeCursor.Node.GetEdgeCursor());
            }
        }

        /// <summary>
        /// Runs through PostRestore, which the coordinator calls before the Restore pass. The proxy
        /// is therefore visible at its final spot when MoveNodesToProxy reads it.
        /// </summary>
        public override void ShowWithOffset(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            hider.UnhideNode(ProxyNode, true);
            zaldaNia.Algorithms.Geometry.YPoint midpoint = GetEdgeMidpoint(Graph, BridgeEdge);
            Graph.SetCenter(ProxyNode, midpoint.X + offsetX, midpoint.Y + offsetY);
        }

        /// <summary>
        /// base.Restore unhides members and edges, removes the bridge, moves the members and
        /// rotates them. All member edges are then reset to straight. With port groups, each edge's
        /// single bend is set afterwards at its helper proxy.
        /// </summary>
        public override void Restore(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            base.Restore(hider);
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = nodeCursor.Node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Layout.LayoutGraphUtilities.ResetPath(Graph, edgeCursor.Edge, true);
                }
            }
            if (HasPortGroups) {
                for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = nodeCursor.Node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                        zaldaNia.Algorithms.Node bendNode = (zaldaNia.Algorithms.Node)ProxyEdgeNodes.Get(edge);
                        if (bendNode != null) {
                            zaldaNia.Algorithms.YList points = new zaldaNia.Algorithms.YList();
                            points.Add(Graph.GetCenter(bendNode));
                            Graph.SetPoints(edge, points);
                        }
                    }
                }
            }
            if (TopProxy != null) {
                Graph.RemoveNode(TopProxy);
            }
            if (BottomProxy != null) {
                Graph.RemoveNode(BottomProxy);
            }
        }

        /// <summary>
        /// The proxy is shown only when both bridge ends are present in the graph. An end may
        /// currently be hidden inside another substructure.
        /// </summary>
        public override void ShowAtEdgeMidpoint(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            if (Graph.Contains(BridgeEdge.Source) && Graph.Contains(BridgeEdge.Target)) {
                hider.UnhideNode(ProxyNode, true);
                Graph.SetCenter(ProxyNode, GetEdgeMidpoint(Graph, BridgeEdge));
            }
        }

        /// <summary>
        /// Records where the outer layout left the proxy relative to the bridge midpoint, then
        /// hides the proxy again. The same test on the bridge ends applies as in
        /// ShowAtEdgeMidpoint.
        /// </summary>
        public override void StoreOffsetAndHide(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            if (Graph.Contains(BridgeEdge.Source) && Graph.Contains(BridgeEdge.Target)) {
                zaldaNia.Algorithms.Geometry.YPoint center = Graph.GetCenter(ProxyNode);
                zaldaNia.Algorithms.Geometry.YPoint midpoint = GetEdgeMidpoint(Graph, BridgeEdge);
                offsetX = center.X - midpoint.X;
                offsetY = center.Y - midpoint.Y;
                hider.Hide(ProxyNode);
            }
        }

        /// <summary>
        /// Rotates the row, which was laid out along the x axis. The angle runs from the x axis to
        /// a normal of the bridge's direction from its source point to its target point.
        /// </summary>
        protected override void PostProcess(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            zaldaNia.Algorithms.Geometry.YVector normal = zaldaNia.Algorithms.Geometry.YVector.OrthoNormal(SubstructureHelper.VectorBetween(Graph.GetSourcePointAbs(BridgeEdge), Graph.GetTargetPointAbs(BridgeEdge)));
            double angle = zaldaNia.Algorithms.Geometry.YVector.Angle(new zaldaNia.Algorithms.Geometry.YVector(1d, 0d), normal);
            zaldaNia.Layout.Transformer.GraphTransformer rotation = new zaldaNia.Layout.Transformer.GraphTransformer();
            rotation.Operation = zaldaNia.Layout.Transformer.OperationType.Rotate;
            rotation.RotationAngle = zaldaNia.Algorithms.Geometry.Geom.ToDegrees(angle);
            SubstructureHelper.ApplySubLayout(Graph, Nodes, rotation);
        }

        /// <summary>
        /// Midpoint of the straight line between the edge's absolute end points. A zero-length edge
        /// returns its source point. Example: (0,0) to (6,8) has length 10 and half 5, so x = 0 +
        /// 5·6/10 = 3 and y = 0 + 5·8/10 = 4.
        /// </summary>
        private static zaldaNia.Algorithms.Geometry.YPoint GetEdgeMidpoint(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Edge edge) {
            zaldaNia.Algorithms.Geometry.YPoint source = graph.GetSourcePointAbs(edge);
            zaldaNia.Algorithms.Geometry.YPoint target = graph.GetTargetPointAbs(edge);
            double sourceX = source.X;
            double targetX = target.X;
            double sourceY = source.Y;
            double targetY = target.Y;
            double length = System.Math.Sqrt((sourceX - targetX) * (sourceX - targetX) + (sourceY - targetY) * (sourceY - targetY));
            if (length == 0d) {
                return new zaldaNia.Algorithms.Geometry.YPoint(sourceX, sourceY);
            }
            double half = length / 2d;
            double x = sourceX + half * (targetX - sourceX) / length;
            double y = sourceY + half * (targetY - sourceY) / length;
            return new zaldaNia.Algorithms.Geometry.YPoint(x, y);
        }
    }

    /// <summary>
    /// Finds groups of degree-two nodes that share the same two neighbours and collapses each
    /// group. It also installs a preferred-edge-length provider, so the temporary connecting and
    /// bridge edges get computed lengths while existing per-edge values stay in force.
    /// </summary>
    public class ParallelSubstructureProvider : SubstructureHelper.SubstructureProvider {
        private zaldaNia.Layout.LayoutGraph graph;

        /// <summary>
        /// The provider that held preferred edge lengths before this class replaced it. Restore
        /// puts it back, or removes the key if it was null.
        /// </summary>
        private zaldaNia.Algorithms.IDataProvider originalEdgeLengths;

        private zaldaNia.Algorithms.IDataProvider directedness;

        private zaldaNia.Algorithms.IDataProvider sourceGroups;

        private zaldaNia.Algorithms.IDataProvider targetGroups;

        public ParallelSubstructureProvider(zaldaNia.Layout.Organic.OrganicLayout layout) : base(layout) {
        }

        /// <summary>
        /// Puts the original length provider back before the substructures are expanded by
        /// base.Restore.
        /// </summary>
        public override void Restore() {
            if (originalEdgeLengths != null) {
                graph.AddDataProvider(zaldaNia.Layout.Organic.OrganicLayout.PreferredEdgeLengthDpKey, originalEdgeLengths);
            } else {
                graph.RemoveDataProvider(zaldaNia.Layout.Organic.OrganicLayout.PreferredEdgeLengthDpKey);
            }
            base.Restore();
        }

        /// <summary>
        /// Reads the directedness and port-group providers that the coordinator may have overlaid.
        /// It swaps in EdgeLengthOverride and builds one substructure per group. Non-StraightLine
        /// styles with at least four nodes get ParallelPairSubstructure, using a star only for
        /// Radial. Every other group gets ProxyEdgeSubstructure. For example, a group of three
        /// always uses the bridge form.
        /// </summary>
        internal override global::System.Collections.Generic.IList<object> CreateSubstructures(zaldaNia.Layout.LayoutGraph graph) {
            this.graph = graph;
            sourceGroups = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
            targetGroups = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
            directedness = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.EdgeDirectednessDpKey);
            originalEdgeLengths = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.PreferredEdgeLengthDpKey);
            zaldaNia.Algorithms.IEdgeMap edgeLengths = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
            graph.AddDataProvider(zaldaNia.Layout.Organic.OrganicLayout.PreferredEdgeLengthDpKey, new SubstructureHelper.ParallelSubstructureProvider.EdgeLengthOverride(this, edgeLengths));
            ObjectArrayList substructures = new ObjectArrayList();
            zaldaNia.Algorithms.INodeMap groupKeys = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            // Groups need at least three members.
            zaldaNia.Algorithms.NodeList[] groups = FindParallelGroups(graph, 3, groupKeys);
            zaldaNia.Layout.Organic.ParallelSubstructureStyle style = OrganicLayout.ParallelSubstructureStyle;
            for (int i = 0; i < groups.Length; i++) {
                zaldaNia.Algorithms.NodeList group = groups[i];
                // Every node in a group shares one key, so the first node's key gives the outer
                // pair and the port-group flag.
                SubstructureHelper.ParallelGroupKey key = (SubstructureHelper.ParallelGroupKey)groupKeys.Get(group.FirstNode());
                SubstructureHelper.SubstructureBase substructure;
                if (style != zaldaNia.Layout.Organic.ParallelSubstructureStyle.StraightLine && group.Count >= 4) {
                    bool radial = style == zaldaNia.Layout.Organic.ParallelSubstructureStyle.Radial;
                    substructure = new SubstructureHelper.ParallelPairSubstructure(key.FirstNode, key.SecondNode, group, graph, OrganicLayout, edgeLengths, key.HasData(), radial);
                } else {
                    substructure = new SubstructureHelper.ProxyEdgeSubstructure(key.FirstNode, key.SecondNode, group, graph, OrganicLayout, edgeLengths, key.HasData());
                }
                substructures.Add(substructure);
            }
            return substructures;
        }

        /// <summary>
        /// Port group at the chosen end of edge, or null when that provider is missing.
        /// </summary>
        private object GetPortGroup(zaldaNia.Algorithms.Edge edge, bool atSource) {
            if (atSource) {
                return sourceGroups != null ? sourceGroups.Get(edge) : null;
            }
            return targetGroups != null ? targetGroups.Get(edge) : null;
        }

        /// <summary>
        /// Builds the key for a degree-two node from its two neighbours. It returns null in three
        /// cases: both edges lead to one neighbour, only one edge is directed, or two directed
        /// edges do not form a through path. Example: first→node→second gives key (first, second,
        /// directed).
        /// </summary>
        private SubstructureHelper.ParallelGroupKey CreateGroupKey(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second) {
            if (first == second) {
                return null;
            }
            zaldaNia.Algorithms.Edge firstEdge = node.GetEdge(first);
            bool firstDirected = directedness != null && directedness.GetDouble(firstEdge) != 0d;
            zaldaNia.Algorithms.Edge secondEdge = node.GetEdge(second);
            bool secondDirected = directedness != null && directedness.GetDouble(secondEdge) != 0d;
            if (!firstDirected && !secondDirected) {
                // The group is read at the neighbour's end of each edge, so parallel nodes are
                // matched by how they attach to the shared neighbours.
                object firstGroup = GetPortGroup(firstEdge, firstEdge.Source == first);
                object secondGroup = GetPortGroup(secondEdge, secondEdge.Source == second);
                return new SubstructureHelper.ParallelGroupKey(first, firstGroup, second, secondGroup, false);
            }
            if (firstDirected && secondDirected) {
                // A directed through path becomes a key oriented from its tail to its head,
                // whichever neighbour came first.
                if (firstEdge.Target == node && secondEdge.Source == node) {
                    return new SubstructureHelper.ParallelGroupKey(firstEdge.Source, GetPortGroup(firstEdge, true), secondEdge.Target, GetPortGroup(secondEdge, false), true);
                }
                if (firstEdge.Source == node && secondEdge.Target == node) {
                    return new SubstructureHelper.ParallelGroupKey(secondEdge.Source, GetPortGroup(secondEdge, true), firstEdge.Target, GetPortGroup(firstEdge, false), true);
                }
            }
            return null;
        }

        private zaldaNia.Algorithms.NodeList[] FindParallelGroups(zaldaNia.Layout.LayoutGraph graph, int minimumCount, zaldaNia.Algorithms.INodeMap groupKeys) {
            // Rejects a minimumCount below 1 before any work is done.
            if (minimumCount < 1) {
                throw new System.ArgumentException("Minimum element count must be greater than or equal to 1");
            }
            // Group nodes, and each node's parent, are needed to keep candidates inside the same
            // group as their neighbours.
            zaldaNia.Layout.Grouping.GroupingSupport grouping = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
            zaldaNia.Algorithms.YList keys = new zaldaNia.Algorithms.YList();
            HashMap groups = new HashMap();
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                // A candidate must be movable, have degree 2, have a first edge that is not a
                // self-loop, and not be a group node.
                if (!IsExcluded(node) && node.Degree == 2 && !node.GetEdgeCursor().Edge.SelfLoop && !grouping.IsGroupNode(node)) {
                    zaldaNia.Algorithms.NodeList neighbors = new zaldaNia.Algorithms.NodeList(node.GetNeighborCursor());
                    zaldaNia.Algorithms.Node first = neighbors.FirstNode();
                    zaldaNia.Algorithms.Node second = neighbors.LastNode();
                    zaldaNia.Algorithms.Node parent = grouping.GetParent(node);
                    SubstructureHelper.ParallelGroupKey key = CreateGroupKey(node, first, second);
                    // All three nodes must share one parent, so a group never crosses a group
                    // boundary.
                    if (key != null && parent == grouping.GetParent(first) && parent == grouping.GetParent(second)) {
                        // Equal keys collect nodes into one list. keys keeps the order in which
                        // each key was first seen.
                        if (groups.ContainsKey(key)) {
                            ((zaldaNia.Algorithms.NodeList)groups[key]).Add(node);
                        } else {
                            groups[key] = new zaldaNia.Algorithms.NodeList(node);
                            keys.Add(key);
                        }
                        // The key is recorded even for nodes whose group is later dropped for
                        // being too small.
                        groupKeys.Set(node, key);
                    }
                }
            }
            // Keys whose group has fewer than minimumCount nodes are toggled. The result array is
            // then sized from keys.Count.
            IToggleable filterIterator = keys.GetForwardIterator();
            while (filterIterator.IsEnabled()) {
                if (((zaldaNia.Algorithms.NodeList)groups[filterIterator.GetValue()]).Count < minimumCount) {
                    filterIterator.Toggle();
                }
            }
            zaldaNia.Algorithms.NodeList[] result = new zaldaNia.Algorithms.NodeList[keys.Count];
            int index = 0;
            IToggleable resultIterator = keys.GetForwardIterator();
            while (resultIterator.IsEnabled()) {
                result[index++] = (zaldaNia.Algorithms.NodeList)groups[resultIterator.GetValue()];
            }
            grouping.Dispose();
            return result;
        }

        /// <summary>
        /// Preferred-length provider that prefers an edge's original value. If the original
        /// provider has no value for the edge, it falls back to the lengths computed for connecting
        /// and bridge edges.
        /// </summary>
        private sealed class EdgeLengthOverride : zaldaNia.Algorithms.Util.DataProviderAdapter {
            private readonly zaldaNia.Algorithms.IEdgeMap edgeLengths;

            private readonly SubstructureHelper.ParallelSubstructureProvider owner;

            public EdgeLengthOverride(SubstructureHelper.ParallelSubstructureProvider owner, zaldaNia.Algorithms.IEdgeMap edgeLengths) {
                this.owner = owner;
                this.edgeLengths = edgeLengths;
            }

            public override double GetDouble(object dataHolder) {
                // The original value is used only when it is set, so an unset original does not
                // hide a computed value.
                if (owner.originalEdgeLengths != null && owner.originalEdgeLengths.Get(dataHolder) != null) {
                    return owner.originalEdgeLengths.GetDouble(dataHolder);
                }
                return edgeLengths.GetDouble(dataHolder);
            }

            /// <summary>
            /// Get gives null when neither source has a value, which keeps the null check in
            /// GetPreferredEdgeLength working.
            /// </summary>
            public override object Get(object dataHolder) {
                if (owner.originalEdgeLengths != null && owner.originalEdgeLengths.Get(dataHolder) != null) {
                    return owner.originalEdgeLengths.Get(dataHolder);
                }
                return edgeLengths.Get(dataHolder);
            }
        }
    }

    /// <summary>
    /// Base for the providers. ApplyToGraph finds and collapses substructures in list order. The
    /// four hooks forward coordinator calls to every substructure created.
    /// </summary>
    public abstract class SubstructureProvider {
        protected zaldaNia.Layout.Organic.OrganicLayout OrganicLayout;

        protected zaldaNia.Algorithms.Util.LayoutGraphHider GraphHider;

        protected global::System.Collections.Generic.IList<object> Substructures;

        /// <summary>
        /// Movable-elements provider read at apply time. When it is null, no node is excluded.
        /// </summary>
        private zaldaNia.Algorithms.IDataProvider movableElements;

        internal abstract global::System.Collections.Generic.IList<object> CreateSubstructures(zaldaNia.Layout.LayoutGraph graph);

        protected SubstructureProvider(zaldaNia.Layout.Organic.OrganicLayout layout) {
            OrganicLayout = layout;
        }

        /// <summary>
        /// The hider is created per call and shared by all substructures of this provider. Nodes
        /// hidden by earlier providers are no longer in the graph, while their proxies are. A later
        /// provider therefore sees collapsed groups as ordinary nodes.
        /// </summary>
        public virtual void ApplyToGraph(zaldaNia.Layout.LayoutGraph graph) {
            GraphHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            movableElements = graph.GetDataProvider(SubstructureHelper.SubstructureCoordinator.MovableElementsKey);
            Substructures = CreateSubstructures(graph);
            IToggleable iterator = CollectionExtensions.AsIterator<object>(Substructures);
            while (iterator.IsEnabled()) {
                ((SubstructureHelper.SubstructureBase)iterator.GetValue()).LayoutSubstructure(GraphHider);
            }
        }

        protected virtual bool IsExcluded(zaldaNia.Algorithms.Node node) {
            // A node is excluded only when movable data exists and reports false for it. Proxies
            // are marked true in ProxyDataOverlay, so later providers can include them.
            return movableElements != null && !movableElements.GetBool(node);
        }

        protected internal virtual void OnBeforeRestore() {
            IToggleable iterator = CollectionExtensions.AsIterator<object>(Substructures);
            while (iterator.IsEnabled()) {
                ((SubstructureHelper.SubstructureBase)iterator.GetValue()).ShowAtEdgeMidpoint(GraphHider);
            }
        }

        protected internal virtual void OnAfterHide() {
            IToggleable iterator = CollectionExtensions.AsIterator<object>(Substructures);
            while (iterator.IsEnabled()) {
                ((SubstructureHelper.SubstructureBase)iterator.GetValue()).StoreOffsetAndHide(GraphHider);
            }
        }

        public virtual void Restore() {
            IToggleable iterator = CollectionExtensions.AsIterator<object>(Substructures);
            while (iterator.IsEnabled()) {
                ((SubstructureHelper.SubstructureBase)iterator.GetValue()).Restore(GraphHider);
            }
        }

        public virtual void PostRestore() {
            IToggleable iterator = CollectionExtensions.AsIterator<object>(Substructures);
            while (iterator.IsEnabled()) {
                ((SubstructureHelper.SubstructureBase)iterator.GetValue()).ShowWithOffset(GraphHider);
            }
        }
    }

    /// <summary>
    /// HashMap key for a parallel group: the outer node pair, the port group at each, and whether
    /// the pair is a directed path. Equals and GetHashCode use the same five fields.
    /// </summary>
    private class ParallelGroupKey {
        internal readonly zaldaNia.Algorithms.Node FirstNode;

        internal readonly zaldaNia.Algorithms.Node SecondNode;

        private readonly object firstGroup;

        private readonly object secondGroup;

        private readonly bool directed;

        internal ParallelGroupKey(zaldaNia.Algorithms.Node first, object firstGroup, zaldaNia.Algorithms.Node second, object secondGroup, bool directed) {
            // Undirected keys are ordered by node index, so (a, b) and (b, a) become the same key.
            // Their groups are swapped along with them. Example: indices 7 and 3 give FirstNode =
            // the index-3 node. Directed keys keep tail-to-head order.
            bool keepOrder = directed || first.Index < second.Index;
            FirstNode = keepOrder ? first : second;
            this.firstGroup = keepOrder ? firstGroup : secondGroup;
            SecondNode = keepOrder ? second : first;
            this.secondGroup = keepOrder ? secondGroup : firstGroup;
            this.directed = directed;
        }

        public virtual bool HasData() {
            return firstGroup != null || secondGroup != null;
        }

        public override bool Equals(object other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }
            if (other == null || GetType() != other.GetType()) {
                return false;
            }
            SubstructureHelper.ParallelGroupKey key = (SubstructureHelper.ParallelGroupKey)other;
            // Port groups are compared with object.Equals, so two null groups count as equal.
            return directed == key.directed
                && FirstNode.Equals(key.FirstNode)
                && SecondNode.Equals(key.SecondNode)
                && object.Equals(firstGroup, key.firstGroup)
                && object.Equals(secondGroup, key.secondGroup);
        }

        public override int GetHashCode() {
            int hash = FirstNode.GetHashCode();
            // The fields are combined with multiplier 31 in the same order, so equal keys always
            // hash equally.
            hash = 31 * hash + SecondNode.GetHashCode();
            hash = 31 * hash + (firstGroup != null ? firstGroup.GetHashCode() : 0);
            hash = 31 * hash + (secondGroup != null ? secondGroup.GetHashCode() : 0);
            hash = 31 * hash + (directed ? 1 : 0);
            return hash;
        }
    }

    /// <summary>
    /// Key for grouping a center's leaves: the center, the port group at the center's end,
    /// directedness and, for directed edges, whether the center is the source.
    /// </summary>
    private class StarLeafKey {
        private readonly zaldaNia.Algorithms.Node center;

        private readonly object group;

        private readonly bool directed;

        private readonly bool outgoing;

        internal StarLeafKey(zaldaNia.Algorithms.Node center, zaldaNia.Algorithms.Edge edge, object group, bool directed) {
            this.center = center;
            this.group = group;
            this.directed = directed;
            // outgoing stays false for undirected edges, so those leaves group regardless of edge
            // direction.
            outgoing = directed && edge.Source == center;
        }

        public override bool Equals(object other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }
            if (other == null || GetType() != other.GetType()) {
                return false;
            }
            SubstructureHelper.StarLeafKey key = (SubstructureHelper.StarLeafKey)other;
            return directed == key.directed
                && outgoing == key.outgoing
                && center.Equals(key.center)
                && object.Equals(group, key.group);
        }

        public override int GetHashCode() {
            int hash = center.GetHashCode();
            hash = 31 * hash + (group != null ? group.GetHashCode() : 0);
            hash = 31 * hash + (directed ? 1 : 0);
            hash = 31 * hash + (outgoing ? 1 : 0);
            return hash;
        }
    }

    public class StarSubstructureProvider : SubstructureHelper.SubstructureProvider {
        private const int MinimumLeafCount = 3;

        private zaldaNia.Algorithms.IDataProvider directedness;

        private zaldaNia.Algorithms.IDataProvider sourceGroups;

        private zaldaNia.Algorithms.IDataProvider targetGroups;

        public StarSubstructureProvider(zaldaNia.Layout.Organic.OrganicLayout layout) : base(layout) {
        }

        internal override global::System.Collections.Generic.IList<object> CreateSubstructures(zaldaNia.Layout.LayoutGraph graph) {
            // The separated style alone splits leaves by direction and port group. For the other
            // styles the three providers stay null, so each center gives at most one leaf group.
            bool separated = OrganicLayout.StarSubstructureStyle == zaldaNia.Layout.Organic.StarSubstructureStyle.SeparatedRadial;
            directedness = separated ? graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.EdgeDirectednessDpKey) : null;
            sourceGroups = separated ? graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey) : null;
            targetGroups = separated ? graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey) : null;
            ObjectArrayList stars = FindStars(graph, MinimumLeafCount, separated);
            ObjectArrayList substructures = new ObjectArrayList();
            IToggleable iterator = stars.AsObjectCollection();
            while (iterator.IsEnabled()) {
                zaldaNia.Algorithms.NodeList star = (zaldaNia.Algorithms.NodeList)iterator.GetValue();
                SubstructureHelper.SubstructureBase substructure;
                // Separated stars use CycleSubstructure, the Radial style uses
                // RadialStarSubstructure, and any remaining style uses CircularStarSubstructure.
                if (separated) {
                    substructure = new SubstructureHelper.CycleSubstructure(star, graph, OrganicLayout);
                } else if (OrganicLayout.StarSubstructureStyle == zaldaNia.Layout.Organic.StarSubstructureStyle.Radial) {
                    substructure = new SubstructureHelper.RadialStarSubstructure(star, graph, OrganicLayout);
                } else {
                    substructure = new SubstructureHelper.CircularStarSubstructure(star, graph, OrganicLayout);
                }
                substructures.Add(substructure);
            }
            return substructures;
        }

        private ObjectArrayList FindStars(zaldaNia.Layout.LayoutGraph graph, int minimumLeafCount, bool separated) {
            // Rejects a minimumLeafCount below 2 before any work is done.
            if (minimumLeafCount < 2) {
                throw new System.ArgumentException("Minimum child count must be greater than or equal to 2");
            }
            zaldaNia.Layout.Grouping.GroupingSupport grouping = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
            ObjectArrayList stars = new ObjectArrayList();
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                // Because && binds tighter than ||, the separated style skips the exclusion and
                // group-node checks on the center. Leaves are checked in GroupLeaves in every
                // case.
                if (node.Degree >= minimumLeafCount && (separated || !IsExcluded(node) && !grouping.IsGroupNode(node))) {
                    zaldaNia.Algorithms.Node parent = grouping.GetParent(node);
                    zaldaNia.Algorithms.NodeList[] leafGroups = GroupLeaves(node, grouping, parent);
                    for (int i = 0; i < leafGroups.Length; i++) {
                        // In separated mode one center can produce several stars, one per leaf
                        // group that is large enough.
                        if (leafGroups[i].Count >= minimumLeafCount) {
                            // The center is appended after the leaves, which FindCenterNode and
                            // CircularStarSubstructure expect.
                            leafGroups[i].Add(node);
                            stars.Add(leafGroups[i]);
                        }
                    }
                }
            }
            grouping.Dispose();
            return stars;
        }

        private object GetPortGroup(zaldaNia.Algorithms.Edge edge, bool atSource) {
            if (atSource) {
                return sourceGroups != null ? sourceGroups.Get(edge) : null;
            }
            return targetGroups != null ? targetGroups.Get(edge) : null;
        }

        /// <summary>
        /// Collects the center's degree-one leaves that are not group nodes, share the center's
        /// parent and are not excluded. They are grouped by StarLeafKey, and the result follows the
        /// order in which each key was first seen.
        /// </summary>
        private zaldaNia.Algorithms.NodeList[] GroupLeaves(zaldaNia.Algorithms.Node center, zaldaNia.Layout.Grouping.GroupingSupport grouping, zaldaNia.Algorithms.Node parent) {
            zaldaNia.Algorithms.YList keys = new zaldaNia.Algorithms.YList();
            HashMap groups = new HashMap();
            for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = center.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                zaldaNia.Algorithms.Node leaf = edge.Opposite(center);
                if (leaf.Degree == 1 && !grouping.IsGroupNode(leaf) && grouping.GetParent(leaf) == parent && !IsExcluded(leaf)) {
                    bool directed = directedness != null && directedness.GetDouble(edge) != 0d;
                    // The port group is read at the center's end of the edge.
                    object group = GetPortGroup(edge, edge.Source == center);
                    SubstructureHelper.StarLeafKey key = new SubstructureHelper.StarLeafKey(center, edge, group, directed);
                    if (groups.ContainsKey(key)) {
                        ((zaldaNia.Algorithms.NodeList)groups[key]).Add(leaf);
                    } else {
                        groups[key] = new zaldaNia.Algorithms.NodeList(leaf);
                        keys.Add(key);
                    }
                }
            }
            zaldaNia.Algorithms.NodeList[] result = new zaldaNia.Algorithms.NodeList[keys.Count];
            int index = 0;
            IToggleable iterator = keys.GetForwardIterator();
            while (iterator.IsEnabled()) {
                result[index++] = (zaldaNia.Algorithms.NodeList)groups[iterator.GetValue()];
            }
            return result;
        }
    }

    public class ChainSubstructureProvider : SubstructureHelper.SubstructureProvider {
        private const int MinimumChainLength = 3;

        public ChainSubstructureProvider(zaldaNia.Layout.Organic.OrganicLayout layout) : base(layout) {
        }

        internal override global::System.Collections.Generic.IList<object> CreateSubstructures(zaldaNia.Layout.LayoutGraph graph) {
            zaldaNia.Algorithms.NodeList[] chains = FindChains(graph);
            ObjectArrayList substructures = new ObjectArrayList();
            // The rectangular style uses the snake grid with mirroring; any other style uses a
            // straight rotated row.
            bool rectangular = OrganicLayout.ChainSubstructureStyle == zaldaNia.Layout.Organic.ChainSubstructureStyle.Rectangular;
            for (int i = 0; i < chains.Length; i++) {
                // The spacing per chain is the larger of the minimum spacing and the longest
                // preferred length among the chain's inner edges.
                double spacing = System.Math.Max(SubstructureHelper.GetMinimumNodeSpacing(OrganicLayout), SubstructureHelper.GetPreferredEdgeLength(OrganicLayout, graph, chains[i], true));
                SubstructureHelper.SubstructureBase substructure;
                if (rectangular) {
                    substructure = new SubstructureHelper.MirroredChainSubstructure(chains[i], graph, spacing);
                } else {
                    substructure = new SubstructureHelper.ChainSubstructure(chains[i], graph, spacing);
                }
                substructures.Add(substructure);
            }
            return substructures;
        }

        /// <summary>
        /// Temporarily hides everything that cannot be part of a chain, so the remaining connected
        /// components are paths or cycles. Paths with more than three nodes are walked from one end
        /// to the other. The graph is unhidden before returning.
        /// </summary>
        private zaldaNia.Algorithms.NodeList[] FindChains(zaldaNia.Layout.LayoutGraph graph) {
            zaldaNia.Layout.Grouping.GroupingSupport grouping = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
            zaldaNia.Algorithms.NodeList blockers = new zaldaNia.Algorithms.NodeList();
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                // Nodes with degree above 2, group nodes and excluded nodes break chains.
                if (node.Degree > 2 || grouping.IsGroupNode(node) || IsExcluded(node)) {
                    blockers.Add(node);
                }
            }
            zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            hider.Hide(blockers);
            for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                // Edges between different groups are hidden so a chain stays within one parent.
                if (grouping.GetParent(edge.Source) != grouping.GetParent(edge.Target)) {
                    hider.Hide(edge);
                }
            }
            zaldaNia.Algorithms.IDataProvider directedness = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.EdgeDirectednessDpKey);
            if (directedness != null) {
                for (zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) {
                    zaldaNia.Algorithms.Node node = nodeCursor.Node;
                    // Degrees here count only edges that are still visible.
                    if (node.Degree == 2) {
                        zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor();
                        zaldaNia.Algorithms.Edge firstEdge = edgeCursor.Edge;
                        bool firstDirected = directedness.GetDouble(firstEdge) != 0d;
                        edgeCursor.Next();
                        zaldaNia.Algorithms.Edge secondEdge = edgeCursor.Edge;
                        bool secondDirected = directedness.GetDouble(secondEdge) != 0d;
                        // A self-loop appears twice in the cursor, so its node is hidden.
                        // Otherwise the second edge is hidden where directedness changes, or where
                        // two directed edges are not one in and one out. Either way the chain
                        // breaks at that node.
                        if (firstEdge == secondEdge) {
                            hider.Hide(node);
                        } else if (firstDirected != secondDirected || firstDirected && (node.OutDegree != 1 || node.InDegree != 1)) {
                            hider.Hide(secondEdge);
                        }
                    }
                }
            }
            zaldaNia.Algorithms.YList chains = new zaldaNia.Algorithms.YList();
            foreach (zaldaNia.Algorithms.NodeList component in zaldaNia.Algorithms.GraphConnectivity.ConnectedComponents(graph)) {
                // More than three nodes means at least four members.
                if (component.Count > MinimumChainLength) {
                    zaldaNia.Algorithms.Node start = null;
                    zaldaNia.Algorithms.Node end = null;
                    for (zaldaNia.Algorithms.INodeCursor nodeCursor = component.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                        zaldaNia.Algorithms.Node node = nodeCursor.Node;
                        // Every remaining node has degree at most 2, so a path component has
                        // exactly two ends. A component with no degree-one node is a cycle and is
                        // skipped.
                        if (node.Degree == 1) {
                            if (start == null) {
                                start = node;
                            } else if (end == null) {
                                end = node;
                            } else {
                                // Throws if a component has more than two degree-one nodes.
                                throw new System.InvalidOperationException("More than two terminal nodes for chain found!");
                            }
                        }
                    }
                    if (start != null && end != null) {
                        zaldaNia.Algorithms.NodeList chain = new zaldaNia.Algorithms.NodeList();
                        chain.Add(start);
                        zaldaNia.Algorithms.Node current = start;
                        zaldaNia.Algorithms.Edge edge = start.GetEdgeCursor().Edge;
                        // Walks from start through the other edge of each degree-two node and
                        // stops at the degree-one end, giving the members in path order.
                        while (edge != null) {
                            zaldaNia.Algorithms.Node next = edge.Opposite(current);
                            chain.Add(next);
                            current = next;
                            if (next.Degree == 2) {
                                zaldaNia.Algorithms.Edge nextEdge = null;
                                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = next.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                                    if (edgeCursor.Edge != edge) {
                                        nextEdge = edgeCursor.Edge;
                                        break;
                                    }
                                }
                                if (nextEdge != null) {
                                    edge = nextEdge;
                                }
                            } else {
                                // A node that is not degree 2 here is the far end, so the walk
                                // stops.
                                edge = null;
                            }
                        }
                        chains.Add(chain);
                    }
                }
            }
            zaldaNia.Algorithms.NodeList[] result = new zaldaNia.Algorithms.NodeList[chains.Count];
            int index = 0;
            // Empties chains with Pop while filling the array.
            while (!chains.IsEmpty()) {
                result[index++] = (zaldaNia.Algorithms.NodeList)chains.Pop();
            }
            // Everything hidden for the search is restored before the substructures start their
            // own hiding.
            hider.UnhideAll();
            grouping.Dispose();
            return result;
        }
    }

    /// <summary>
    /// Lays a simple cycle out with SingleCycleLayout. After restore it rotates the cycle based on
    /// where one outside neighbour lies.
    /// </summary>
    private class CircularChainSubstructure : SubstructureHelper.SubstructureBase {
        private readonly zaldaNia.Layout.Circular.SingleCycleLayout cycleLayout;

        /// <summary>
        /// Vector from the origin to the outside node's center, read right after the local layout.
        /// </summary>
        private zaldaNia.Algorithms.Geometry.YVector referenceVector;

        /// <summary>
        /// First boundary edge, used to find both the outside node and the member it attaches to.
        /// </summary>
        private zaldaNia.Algorithms.Edge firstExternalEdge;

        private zaldaNia.Algorithms.Node externalNode;

        private double spacing;

        public CircularChainSubstructure(zaldaNia.Algorithms.NodeList nodes, zaldaNia.Layout.LayoutGraph graph, double spacing) : base(nodes, graph) {
            this.spacing = spacing;
            cycleLayout = new zaldaNia.Layout.Circular.SingleCycleLayout();
            cycleLayout.ComponentLayoutEnabled = false;
        }

        public override void ApplyLayout() {
            cycleLayout.AutomaticRadius = true;
            // The spacing is truncated for the integer-valued setting. For example, 37.9 becomes
            // 37.
            cycleLayout.MinimumNodeDistance = LangSupport.TruncateToInt(spacing);
            SubstructureHelper.ApplySubLayout(Graph, Nodes, cycleLayout);
            // Boundary edges are already attached to the proxy at this point, so this straightens
            // the cycle's own edges.
            for (zaldaNia.Algorithms.INodeCursor nodeCursor = Nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = nodeCursor.Node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Layout.LayoutGraphUtilities.ResetPath(Graph, edgeCursor.Edge, true);
                }
            }
            // No boundary edges means no outside reference, so referenceVector stays null and
            // PostProcess does nothing.
            if (ProxyEdges != null) {
                referenceVector = SubstructureHelper.ToVector(Graph.GetCenter(externalNode));
            }
        }

        /// <summary>
        /// Extends the base collection by remembering the first boundary edge and its outside end.
        /// </summary>
        public override HashSet CollectNodes() {
            HashSet members = base.CollectNodes();
            if (ProxyEdges != null) {
                firstExternalEdge = ProxyEdges.FirstEdge();
                externalNode = members.Contains(firstExternalEdge.Source) ? firstExternalEdge.Target : firstExternalEdge.Source;
            }
            return members;
        }

        protected override void PostProcess(zaldaNia.Algorithms.Util.LayoutGraphHider hider) {
            if (referenceVector != null) {
                zaldaNia.Algorithms.Geometry.YPoint externalCenter = Graph.GetCenter(externalNode);
                // Subtracts the saved reference vector from the outside node's current center.
                zaldaNia.Algorithms.Geometry.YPoint shifted = new zaldaNia.Algorithms.Geometry.YPoint(externalCenter.X - referenceVector.X, externalCenter.Y - referenceVector.Y);
                // The direction runs from the member on the first boundary edge to that shifted
                // point. The rotation angle is then measured from referenceVector to this
                // direction.
                zaldaNia.Algorithms.Geometry.YVector currentDirection = SubstructureHelper.VectorBetween(Graph.GetCenter(firstExternalEdge.Opposite(externalNode)), shifted);
                double angle = zaldaNia.Algorithms.Geometry.YVector.Angle(referenceVector, currentDirection);
                zaldaNia.Layout.Transformer.GraphTransformer rotation = new zaldaNia.Layout.Transformer.GraphTransformer();
                rotation.Operation = zaldaNia.Layout.Transformer.OperationType.Rotate;
                rotation.RotationAngle = zaldaNia.Algorithms.Geometry.Geom.ToDegrees(angle);
                SubstructureHelper.ApplySubLayout(Graph, Nodes, rotation);
            }
        }
    }

    public class CycleSubstructureProvider : SubstructureHelper.SubstructureProvider {
        /// <summary>
        /// At least four edges per biconnected component.
        /// </summary>
        private const int MinimumCycleSize = 4;

        /// <summary>
        /// At most two edge ends in total may leave the cycle.
        /// </summary>
        private const int MaximumOuterDegree = 2;

        public CycleSubstructureProvider(zaldaNia.Layout.Organic.OrganicLayout layout) : base(layout) {
        }

        /// <summary>
        /// Searches biconnected components with group nodes hidden. A component becomes a cycle
        /// substructure when it has as many nodes as edges, all members share one parent, none is
        /// excluded or already used, the surplus degree is within MaximumOuterDegree, and the
        /// directedness fits. Example: a five-ring with one outside edge has degreeSum 11 and 11 −
        /// 10 = 1 ≤ 2.
        /// </summary>
        internal override global::System.Collections.Generic.IList<object> CreateSubstructures(zaldaNia.Layout.LayoutGraph graph) {
            zaldaNia.Layout.Grouping.GroupingSupport grouping = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
            zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
            if (zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(graph)) {
                for (zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next()) {
                    zaldaNia.Algorithms.Node node = nodeCursor.Node;
                    if (grouping.IsGroupNode(node)) {
                        hider.Hide(node);
                    }
                }
            }
            ObjectArrayList substructures = new ObjectArrayList();
            zaldaNia.Algorithms.EdgeList[] components = zaldaNia.Algorithms.GraphConnectivity.BiconnectedComponents(graph);
            // Per-node edge counters for the current component. They are reset after each
            // component, so the arrays are allocated only once.
            zaldaNia.Algorithms.INodeMap outCounts = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[graph.NodeCount]);
            zaldaNia.Algorithms.INodeMap inCounts = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[graph.NodeCount]);
            // Marks nodes already used by a cycle, so overlapping components cannot claim them
            // twice.
            zaldaNia.Algorithms.INodeMap assigned = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new bool[graph.NodeCount]);
            zaldaNia.Algorithms.IDataProvider directedness = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.EdgeDirectednessDpKey);
            for (int i = 0; i < components.Length; i++) {
                zaldaNia.Algorithms.EdgeList component = components[i];
                if (component.Count >= MinimumCycleSize) {
                    zaldaNia.Algorithms.NodeList cycle = new zaldaNia.Algorithms.NodeList();
                    int degreeSum = 0;
                    int directedCount = 0;
                    // The first edge's source sets the parent that every other member must share.
                    zaldaNia.Algorithms.Node parent = grouping.GetParent(component.FirstEdge().Source);
                    bool valid = true;
                    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = component.Edges(); edgeCursor.Ok; edgeCursor.Next()) {
                        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                        if (directedness != null && directedness.GetDouble(edge) != 0d) {
                            directedCount++;
                        }
                        zaldaNia.Algorithms.Node source = edge.Source;
                        // Zero counts mean the node is seen for the first time, so it is added and
                        // its full degree is counted once.
                        if (outCounts.GetInt(source) + inCounts.GetInt(source) == 0) {
                            cycle.Add(source);
                            degreeSum += source.Degree;
                            // Stopping early leaves some counters set. The reset loop below still
                            // clears them, because every counted node was added to cycle first.
                            if (grouping.GetParent(source) != parent || IsExcluded(source) || assigned.GetBool(source)) {
                                valid = false;
                                break;
                            }
                        }
                        outCounts.SetInt(source, outCounts.GetInt(source) + 1);
                        zaldaNia.Algorithms.Node target = edge.Target;
                        if (outCounts.GetInt(target) + inCounts.GetInt(target) == 0) {
                            cycle.Add(target);
                            degreeSum += target.Degree;
                            if (grouping.GetParent(target) != parent || IsExcluded(target) || assigned.GetBool(target)) {
                                valid = false;
                                break;
                            }
                        }
                        inCounts.SetInt(target, inCounts.GetInt(target) + 1);
                    }
                    // Equal node and edge counts make the component a single ring. degreeSum − 2·n
                    // counts the edge ends leaving it.
                    if (valid && cycle.Count == component.Count && degreeSum - 2 * cycle.Count <= MaximumOuterDegree) {
                        // Components that mix directed and undirected edges are skipped.
                        if (directedCount == 0 || directedCount == component.Count) {
                            bool isCycle = true;
                            for (zaldaNia.Algorithms.INodeCursor nodeCursor = cycle.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                                // An undirected ring needs exactly two edge ends per node. A
                                // directed ring needs one in-edge and one out-edge per node, so
                                // the direction runs consistently around.
                                if (directedCount == 0) {
                                    if (outCounts.GetInt(node) + inCounts.GetInt(node) != 2) {
                                        isCycle = false;
                                        break;
                                    }
                                } else if (outCounts.GetInt(node) != 1 || inCounts.GetInt(node) != 1) {
                                    isCycle = false;
                                    break;
                                }
                            }
                            if (isCycle) {
                                // The spacing is the larger of the minimum spacing and the longest
                                // preferred length among the ring's inner edges.
                                double spacing = System.Math.Max(SubstructureHelper.GetMinimumNodeSpacing(OrganicLayout), SubstructureHelper.GetPreferredEdgeLength(OrganicLayout, graph, cycle, true));
                                substructures.Add(new SubstructureHelper.CircularChainSubstructure(cycle, graph, spacing));
                                for (zaldaNia.Algorithms.INodeCursor nodeCursor = cycle.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                                    assigned.SetBool(nodeCursor.Node, true);
                                }
                            }
                        }
                    }
                    // Clears the counters for this component's nodes, whether or not it was
                    // accepted.
                    for (zaldaNia.Algorithms.INodeCursor nodeCursor = cycle.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                        outCounts.SetInt(nodeCursor.Node, 0);
                        inCounts.SetInt(nodeCursor.Node, 0);
                    }
                }
            }
            // Group nodes hidden for the search are brought back before the substructures run.
            hider.UnhideAll();
            grouping.Dispose();
            return substructures;
        }
    }

    /// <summary>
    /// Boolean-only node data that answers from overrides when a value was set there, and otherwise
    /// from fallback. Writes go only to overrides. Every other typed get or set throws
    /// NotSupportedException.
    /// </summary>
    internal class ProxyDataOverlay : zaldaNia.Algorithms.IDataMap, zaldaNia.Algorithms.IDataProvider, zaldaNia.Algorithms.IDataAcceptor {
        private readonly zaldaNia.Algorithms.IDataProvider fallback;

        private readonly zaldaNia.Algorithms.INodeMap overrides;

        public ProxyDataOverlay(zaldaNia.Algorithms.IDataProvider fallback, zaldaNia.Algorithms.INodeMap overrides) {
            this.fallback = fallback;
            this.overrides = overrides;
        }

        public virtual void Set(object dataHolder, object value) {
            throw new System.NotSupportedException();
        }

        public virtual void SetInt(object dataHolder, int value) {
            throw new System.NotSupportedException();
        }

        public virtual void SetDouble(object dataHolder, double value) {
            throw new System.NotSupportedException();
        }

        public virtual void SetBool(object dataHolder, bool value) {
            // CreateProxyNode writes here, so proxies are marked without touching the fallback
            // data.
            overrides.SetBool(dataHolder, value);
        }

        public virtual object Get(object dataHolder) {
            throw new System.NotSupportedException();
        }

        public virtual int GetInt(object dataHolder) {
            throw new System.NotSupportedException();
        }

        public virtual double GetDouble(object dataHolder) {
            throw new System.NotSupportedException();
        }

        public virtual bool GetBool(object dataHolder) {
            // A null Get means no override exists, so the fallback decides.
            if (overrides.Get(dataHolder) != null) {
                return overrides.GetBool(dataHolder);
            }
            return fallback.GetBool(dataHolder);
        }
    }

    /// <summary>
    /// Runs the whole collapse and expand cycle. Apply prepares the providers and data, then
    /// collapses with each provider in order. OnAfterHide and OnBeforeRestore forward to providers
    /// in reverse. Restore shows the proxies, expands in reverse, restores the data and re-reverses
    /// edges.
    /// </summary>
    internal class SubstructureCoordinator {
        /// <summary>
        /// Providers in fixed order: cycles, stars, chains, parallel groups. Each only exists when
        /// its style is enabled.
        /// </summary>
        private ObjectArrayList providers;

        /// <summary>
        /// Collects every overlaid provider so RestoreOriginalDataProviders can put the originals
        /// back.
        /// </summary>
        private zaldaNia.Algorithms.Util.DataProviders.DataProviderOverlayManager overlayManager;

        /// <summary>
        /// Edges reversed by Apply because their directedness was negative. Restore turns them
        /// back.
        /// </summary>
        private zaldaNia.Algorithms.EdgeList reversedEdges;

        /// <summary>
        /// Graph data key under which new parent ids for proxies are registered.
        /// </summary>
        internal static readonly object NewParentIdKey = "FilterManager.NEW_PARENT_ID_DPKEY";

        /// <summary>
        /// Graph data key under which the movable-elements overlay is registered.
        /// </summary>
        internal static readonly object MovableElementsKey = "FilterManager.MOVABLE_ELEMENTS_DPKEY";

        public SubstructureCoordinator(zaldaNia.Layout.Organic.OrganicLayout layout) {
            providers = CreateProviders(layout);
            reversedEdges = new zaldaNia.Algorithms.EdgeList();
        }

        /// <summary>
        /// The order matters because each provider sees the graph with earlier providers'
        /// substructures already collapsed.
        /// </summary>
        private static ObjectArrayList CreateProviders(zaldaNia.Layout.Organic.OrganicLayout layout) {
            ObjectArrayList providers = new ObjectArrayList();
            if (layout.CycleSubstructureStyle == zaldaNia.Layout.Organic.CycleSubstructureStyle.Circular) {
                providers.Add(new SubstructureHelper.CycleSubstructureProvider(layout));
            }
            if (layout.StarSubstructureStyle != zaldaNia.Layout.Organic.StarSubstructureStyle.None) {
                providers.Add(new SubstructureHelper.StarSubstructureProvider(layout));
            }
            if (layout.ChainSubstructureStyle != zaldaNia.Layout.Organic.ChainSubstructureStyle.None) {
                providers.Add(new SubstructureHelper.ChainSubstructureProvider(layout));
            }
            if (layout.ParallelSubstructureStyle != zaldaNia.Layout.Organic.ParallelSubstructureStyle.None) {
                providers.Add(new SubstructureHelper.ParallelSubstructureProvider(layout));
            }
            return providers;
        }

        private bool HasProviders() {
            return !providers.IsEmpty();
        }

        /// <summary>
        /// Does nothing when no style is enabled. Otherwise it prepares movable data, edge paths,
        /// grouping ids, directedness and port groups before running the providers. After they
        /// finish it swaps the affected-nodes data for an overlay, so proxies count as affected.
        /// </summary>
        public virtual void Apply(zaldaNia.Layout.LayoutGraph graph) {
            if (!HasProviders()) {
                return;
            }
            overlayManager = new zaldaNia.Algorithms.Util.DataProviders.DataProviderOverlayManager(graph);
            // affectedNodes controls both exclusion and which paths are reset.
            zaldaNia.Algorithms.IDataProvider affectedNodes = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.AffectedNodesDpKey);
            zaldaNia.Algorithms.INodeMap proxyMovable = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            if (affectedNodes != null) {
                graph.AddDataProvider(MovableElementsKey, new SubstructureHelper.ProxyDataOverlay(affectedNodes, proxyMovable));
            }
            // Without affected-node data every edge path is reset; otherwise only edges touching
            // an affected node are.
            if (affectedNodes == null) {
                zaldaNia.Layout.LayoutGraphUtilities.ResetPaths(graph, true);
            } else {
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    if (affectedNodes.GetBool(edge.Source) || affectedNodes.GetBool(edge.Target)) {
                        zaldaNia.Layout.LayoutGraphUtilities.ResetPath(graph, edge, true);
                    }
                }
            }
            // The overlays below are needed only when the graph has grouping data.
            if (zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(graph)) {
                zaldaNia.Algorithms.INodeMap newParentIds = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
                graph.AddDataProvider(NewParentIdKey, newParentIds);
                zaldaNia.Algorithms.IDataProvider parentIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
                // The overlay lets grouping lookups see the parent ids assigned to proxies.
                overlayManager.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, new SubstructureHelper.SubstructureCoordinator.ParentIdOverlay(newParentIds, parentIds));
                zaldaNia.Algorithms.IDataProvider nodeIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
                // The overlay falls back to the node object as its id, so proxies without an id
                // still get one.
                overlayManager.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey, new SubstructureHelper.SubstructureCoordinator.NodeIdOverlay(nodeIds));
            }
            zaldaNia.Algorithms.IDataProvider directedness = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.EdgeDirectednessDpKey);
            if (directedness != null) {
                zaldaNia.Algorithms.IEdgeMap reversed = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
                for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    // A negative value means the edge points against its direction. After
                    // reversing it, the overlay reports 1, so every directed edge runs from source
                    // to target. Example: −1 is reversed and then reads as 1.
                    if (directedness.GetDouble(edge) < 0d) {
                        graph.ReverseEdge(edge);
                        reversedEdges.Add(edge);
                        reversed.SetBool(edge, true);
                    }
                }
                overlayManager.AddDataProvider(zaldaNia.Layout.Organic.OrganicLayout.EdgeDirectednessDpKey, new SubstructureHelper.SubstructureCoordinator.DirectednessOverlay(directedness));
                if (!reversedEdges.IsEmpty()) {
                    zaldaNia.Algorithms.IDataProvider sourceGroups = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey);
                    zaldaNia.Algorithms.IDataProvider targetGroups = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
                    // Reversed edges have their ends swapped, so source and target port groups are
                    // swapped for them too.
                    if (sourceGroups != null || targetGroups != null) {
                        overlayManager.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey, new SubstructureHelper.SubstructureCoordinator.SourceGroupOverlay(reversed, targetGroups, sourceGroups));
                        overlayManager.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey, new SubstructureHelper.SubstructureCoordinator.TargetGroupOverlay(reversed, sourceGroups, targetGroups));
                    }
                }
            }
            IToggleable iterator = providers.AsObjectCollection();
            while (iterator.IsEnabled()) {
                ((SubstructureHelper.SubstructureProvider)iterator.GetValue()).ApplyToGraph(graph);
            }
            // The movable key is removed once collapsing is done. Affected-node lookups then also
            // report proxies marked in proxyMovable.
            if (affectedNodes != null) {
                graph.RemoveDataProvider(MovableElementsKey);
                overlayManager.AddDataProvider(zaldaNia.Layout.Organic.OrganicLayout.AffectedNodesDpKey, new SubstructureHelper.SubstructureCoordinator.AffectedNodesOverlay(proxyMovable, affectedNodes));
            }
        }

        public virtual void OnBeforeRestore() {
            if (!HasProviders()) {
                return;
            }
            // Runs in reverse provider order.
            for (int i = providers.Count - 1; i >= 0; i--) {
                ((SubstructureHelper.SubstructureProvider)providers[i]).OnBeforeRestore();
            }
        }

        public virtual void OnAfterHide() {
            if (!HasProviders()) {
                return;
            }
            // Runs in reverse provider order, like OnBeforeRestore.
            for (int i = providers.Count - 1; i >= 0; i--) {
                ((SubstructureHelper.SubstructureProvider)providers[i]).OnAfterHide();
            }
        }

        /// <summary>
        /// Proxies are first shown in provider order. Expansion then runs in reverse, so
        /// substructures created later, which may contain earlier proxies, open before the proxies
        /// they hold are expanded. After that the data providers, keys and reversed edges are
        /// restored.
        /// </summary>
        public virtual void Restore(zaldaNia.Layout.LayoutGraph graph) {
            if (!HasProviders()) {
                return;
            }
            for (int i = 0; i < providers.Count; i++) {
                ((SubstructureHelper.SubstructureProvider)providers[i]).PostRestore();
            }
            for (int i = providers.Count - 1; i >= 0; i--) {
                ((SubstructureHelper.SubstructureProvider)providers[i]).Restore();
            }
            // Puts back every provider replaced through the overlay manager.
            overlayManager.RestoreOriginalDataProviders();
            if (graph.GetDataProvider(NewParentIdKey) != null) {
                graph.RemoveDataProvider(NewParentIdKey);
            }
            if (graph.GetDataProvider(MovableElementsKey) != null) {
                graph.RemoveDataProvider(MovableElementsKey);
            }
            for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = reversedEdges.Edges(); edgeCursor.Ok; edgeCursor.Next()) {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                graph.ReverseEdge(edge);
                // The stored edge layout is reversed along with the edge, so its points match the
                // original direction.
                zaldaNia.Layout.LayoutGraphUtilities.ReverseEdgeLayout(graph.GetLayout(edge));
            }
            // Clearing lets a later Apply start with an empty list.
            reversedEdges.Clear();
        }

        private sealed class ParentIdOverlay : zaldaNia.Algorithms.Util.DataProviderAdapter {
            private readonly zaldaNia.Algorithms.INodeMap newParentIds;

            private readonly zaldaNia.Algorithms.IDataProvider parentIds;

            public ParentIdOverlay(zaldaNia.Algorithms.INodeMap newParentIds, zaldaNia.Algorithms.IDataProvider parentIds) {
                this.newParentIds = newParentIds;
                this.parentIds = parentIds;
            }

            /// <summary>
            /// A parent id set for a proxy wins; any other node falls back to the original
            /// provider.
            /// </summary>
            public override object Get(object node) {
                object parentId = newParentIds.Get(node);
                if (parentId == null) {
                    return parentIds.Get(node);
                }
                return parentId;
            }
        }

        private sealed class NodeIdOverlay : zaldaNia.Algorithms.Util.DataProviderAdapter {
            private readonly zaldaNia.Algorithms.IDataProvider nodeIds;

            public NodeIdOverlay(zaldaNia.Algorithms.IDataProvider nodeIds) {
                this.nodeIds = nodeIds;
            }

            /// <summary>
            /// A missing provider or a null id falls back to the node object itself.
            /// </summary>
            public override object Get(object node) {
                object id = nodeIds == null ? null : nodeIds.Get(node);
                if (id != null) {
                    return id;
                }
                return node;
            }
        }

        private sealed class DirectednessOverlay : zaldaNia.Algorithms.Util.DataProviderAdapter {
            private readonly zaldaNia.Algorithms.IDataProvider directedness;

            public DirectednessOverlay(zaldaNia.Algorithms.IDataProvider directedness) {
                this.directedness = directedness;
            }

            /// <summary>
            /// Any nonzero directedness reads as 1, since negative edges were reversed. Example:
            /// −0.5 becomes 1, and 0 stays 0.
            /// </summary>
            public override double GetDouble(object dataHolder) {
                return directedness.GetDouble(dataHolder) == 0d ? 0d : 1d;
            }
        }

        private sealed class SourceGroupOverlay : zaldaNia.Algorithms.Util.DataProviderAdapter {
            private readonly zaldaNia.Algorithms.IEdgeMap reversed;

            private readonly zaldaNia.Algorithms.IDataProvider reversedGroups;

            private readonly zaldaNia.Algorithms.IDataProvider originalGroups;

            public SourceGroupOverlay(zaldaNia.Algorithms.IEdgeMap reversed, zaldaNia.Algorithms.IDataProvider reversedGroups, zaldaNia.Algorithms.IDataProvider originalGroups) {
                this.reversed = reversed;
                this.reversedGroups = reversedGroups;
                this.originalGroups = originalGroups;
            }

            /// <summary>
            /// For a reversed edge, the source group is read from the provider passed as
            /// reversedGroups, which Apply sets to the target-group data. Other edges use the
            /// unchanged source groups.
            /// </summary>
            public override object Get(object dataHolder) {
                if (reversed.GetBool(dataHolder)) {
                    return reversedGroups != null ? reversedGroups.Get(dataHolder) : null;
                }
                return originalGroups != null ? originalGroups.Get(dataHolder) : null;
            }
        }

        private sealed class TargetGroupOverlay : zaldaNia.Algorithms.Util.DataProviderAdapter {
            private readonly zaldaNia.Algorithms.IEdgeMap reversed;

            private readonly zaldaNia.Algorithms.IDataProvider reversedGroups;

            private readonly zaldaNia.Algorithms.IDataProvider originalGroups;

            public TargetGroupOverlay(zaldaNia.Algorithms.IEdgeMap reversed, zaldaNia.Algorithms.IDataProvider reversedGroups, zaldaNia.Algorithms.IDataProvider originalGroups) {
                this.reversed = reversed;
                this.reversedGroups = reversedGroups;
                this.originalGroups = originalGroups;
            }

            /// <summary>
            /// Mirrors SourceGroupOverlay. A reversed edge reads its target group from the provider
            /// passed as reversedGroups, which Apply sets to the source-group data.
            /// </summary>
            public override object Get(object dataHolder) {
                if (reversed.GetBool(dataHolder)) {
                    return reversedGroups != null ? reversedGroups.Get(dataHolder) : null;
                }
                return originalGroups != null ? originalGroups.Get(dataHolder) : null;
            }
        }

        private sealed class AffectedNodesOverlay : zaldaNia.Algorithms.Util.DataProviderAdapter {
            private readonly zaldaNia.Algorithms.INodeMap proxyMovable;

            private readonly zaldaNia.Algorithms.IDataProvider affectedNodes;

            public AffectedNodesOverlay(zaldaNia.Algorithms.INodeMap proxyMovable, zaldaNia.Algorithms.IDataProvider affectedNodes) {
                this.proxyMovable = proxyMovable;
                this.affectedNodes = affectedNodes;
            }

            /// <summary>
            /// Proxy marks in proxyMovable win; any other node keeps its original affected-node
            /// value.
            /// </summary>
            public override bool GetBool(object dataHolder) {
                if (proxyMovable.Get(dataHolder) != null) {
                    return proxyMovable.GetBool(dataHolder);
                }
                return affectedNodes.GetBool(dataHolder);
            }
        }
    }
}
