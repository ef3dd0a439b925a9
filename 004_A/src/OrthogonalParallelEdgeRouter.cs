/*
 * Finds groups of two or more parallel edges between the same two nodes, keeps one leading edge of
 * each group visible during layout and hides the rest, then puts the hidden edges back next to the
 * leading edge's route. Route builds the groups. PrepareBundles then either inserts the hidden
 * edges into the orthogonal shape graph and planarized embedding with jog or detour shapes, or
 * leaves a group inactive so that ApplyBundles can later copy the leading edge's straight or
 * one-bend path with offsets. ComputeIntersections turns the inserted jogs and detours into sweep
 * rectangles and flags those that overlap pending labels. ApplyOrthogonalLayout uses these
 * rectangles to shorten edges outward from each group's reference edge. The shape graph, embedding
 * and bend handler stored by PrepareBundles are read by these later steps, so PrepareBundles has
 * to run before them.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Orthogonal;

internal class OrthogonalParallelEdgeRouter : IEdgeRouter {
    /// <summary>
    /// Maps the leading edge of each group, and any edge later registered through RouteToEdges or
    /// RouteFromEdges, to its ParallelEdgeGroup. A non-null map also tells Route that grouping has
    /// already been done.
    /// </summary>
    private IEdgeMap bundleMap;
    /// <summary>
    /// Every group created by Route, in creation order. The later passes walk this list rather than
    /// the map.
    /// </summary>
    private ObjectArrayList bundles;
    /// <summary>
    /// Set as soon as some node pair yields two or more eligible edges. Most public passes do
    /// nothing while it is false.
    /// </summary>
    private bool hasBundles;
    /// <summary>
    /// When true, SelectLeadingEdge picks the leading edge among the edges that the DirectedEdgeKey
    /// provider marks.
    /// </summary>
    private bool preferMarkedEdge;
    /// <summary>
    /// Passed to each group's MergeSegmentLengths in LayoutBundles.
    /// </summary>
    private IEdgeMap edgeOrder;
    /// <summary>
    /// Stored by PrepareBundles together with the embedding. Read later by the rerouting, segment
    /// collection and label transfer steps.
    /// </summary>
    private OrthogonalShapeGraph shapeGraph;
    private PlanarizedEmbedding embedding;
    /// <summary>
    /// Kept only when the handler has at least one label layout. Otherwise it stays null, and every
    /// label check in this class is skipped.
    /// </summary>
    private BendHandler bendHandler;
    /// <summary>
    /// Filled by ComputeIntersections with each group mapped to its list of non-plain sweep
    /// segments. Read by ApplyOrthogonalLayout.
    /// </summary>
    private HashMap sweepSegments;
    /// <summary>
    /// Maps label layout data to a saved center point. LabelCenterHandler reads it to undo a label
    /// position that ends up on another edge's segment.
    /// </summary>
    private HashMap labelPositions;

    public OrthogonalParallelEdgeRouter() {
        labelPositions = new HashMap();
    }

    /// <summary>
    /// Returns the live map itself, so entries a caller adds here are the ones ResolveLabelOverlaps
    /// restores from.
    /// </summary>
    public virtual IDictionary<object, object> LabelPositions {
        get {
            return labelPositions;
        }
    }

    public virtual bool PreferMarkedEdge {
        get {
            return preferMarkedEdge;
        }
        set {
            preferMarkedEdge = value;
        }
    }

    public virtual IEdgeMap EdgeOrder {
        get {
            return edgeOrder;
        }
        set {
            edgeOrder = value;
        }
    }

    /// <summary>
    /// True when either port group provider holds a non-null id for the edge. Such edges never join
    /// a group.
    /// </summary>
    private static bool HasPortGroup(Edge edge, IDataProvider sourceGroupIds, IDataProvider targetGroupIds) {
        if (sourceGroupIds != null && sourceGroupIds.Get(edge) != null) {
            return true;
        }
        return targetGroupIds != null && targetGroupIds.Get(edge) != null;
    }

    /// <summary>
    /// True when the two endpoints have different parent ids. Without a grouping provider, no edge
    /// counts as crossing.
    /// </summary>
    private static bool CrossesGroupBoundary(Edge edge, IDataProvider parentIds) {
        return parentIds != null && !(parentIds.Get(edge.Source) == parentIds.Get(edge.Target));
    }

    /// <summary>
    /// Considers every edge of the graph for grouping.
    /// </summary>
    public virtual void Route(LayoutGraph graph) {
        Route(graph, null);
    }

    /// <summary>
    /// Builds the groups on the first call. Each node's eligible incident edges are bucketed by
    /// opposite node in nodeMap. A bucket with more than one edge becomes a group: its leading edge
    /// stays in the graph and the others are hidden. An edge is eligible when it is in edgeSubset
    /// (or edgeSubset is null), is not a self-loop, carries no port group id and keeps both ends
    /// under the same parent.
    /// </summary>
    public virtual void Route(LayoutGraph graph, IObjectSet edgeSubset) {
        INodeMap nodeMap = null;
        IDataProvider dataProvider = null;
        IDataProvider dataProvider2 = null;
        IDataProvider dataProvider3 = null;
        IEdgeCursor edgeCursor;
        // A repeated call does not regroup. It only hides the known bundled edges again, for
        // example after RestoreEdges has unhidden them.
        if (bundleMap != null) {
            edgeCursor = BundledEdges.Edges();
            while (edgeCursor.Ok) {
                graph.Hide(edgeCursor.Edge);
                edgeCursor.Next();
            }
            return;
        }
        bundleMap = Maps.CreateHashedEdgeMap();
        bundles = new ObjectArrayList();
        nodeMap = graph.CreateNodeMap();
        dataProvider = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
        dataProvider2 = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
        dataProvider3 = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            Node node = nodeCursor.Node;
            NodeList nodeList = new NodeList();
            IEdgeCursor edgeCursor2 = node.GetEdgeCursor();
            while (edgeCursor2.Ok) {
                Edge edge = edgeCursor2.Edge;
                if ((edgeSubset == null) || edgeSubset.Contains(edge)) {
                    if (!edge.SelfLoop && !HasPortGroup(edge, dataProvider, dataProvider2) && !CrossesGroupBoundary(edge, dataProvider3)) {
                        Node opposite = edge.Opposite(node);
                        // The first edge to a neighbour creates that neighbour's bucket and
                        // records the neighbour once in nodeList. Buckets are therefore visited in
                        // discovery order.
                        if (nodeMap.Get(opposite) == null) {
                            nodeMap.Set(opposite, new EdgeList(edge));
                            nodeList.Add(opposite);
                        }
                        else {
                            ((EdgeList) nodeMap.Get(opposite)).Add(edge);
                        }
                    }
                }
                edgeCursor2.Next();
            }
            // Each bucket of this node is examined and then reset to null, so the shared nodeMap
            // is empty again before the next node starts. Buckets holding a single edge are
            // dropped.
            INodeCursor neighborCursor = nodeList.Nodes();
            while (neighborCursor.Ok) {
                Node neighbor = neighborCursor.Node;
                EdgeList list = (EdgeList) nodeMap.Get(neighbor);
                if ((list != null) && (list.Count > 1)) {
                    hasBundles = true;
                    // SelectLeadingEdge removes the chosen edge from list, so list keeps only the
                    // other parallel edges.
                    Edge leading = SelectLeadingEdge(graph, list);
                    ParallelEdgeGroup bundle = new ParallelEdgeGroup(leading.Source, leading.Target, leading, list);
                    bundles.Add(bundle);
                    bundleMap.Set(leading, bundle);
                    // These edges are hidden before the opposite node is reached. When that node
                    // is processed, only the leading edge of this pair is still present, so the
                    // same group is not built a second time.
                    HideBundleEdges(graph, bundle);
                }
                nodeMap.Set(neighbor, null);
                neighborCursor.Next();
            }
            nodeCursor.Next();
        }
        // Releases the temporary node map once every node has been processed.
        graph.DisposeNodeMap(nodeMap);
    }

    /// <summary>
    /// Lays out the groups that PrepareBundles left inactive by copying the leading edge's route
    /// with offsets. The leading edge is put at the front of the group's edge list for the duration
    /// and removed again by PopEdge. Only straight leading routes and routes with exactly one bend
    /// are handled. For other routes the hidden edges are left as they are.
    /// </summary>
    public virtual void ApplyBundles(LayoutGraph graph) {
        if (hasBundles) {
            IToggleable iterator = bundles.GetIterator();
            while (iterator.IsEnabled()) {
                ParallelEdgeGroup bundle = (ParallelEdgeGroup) iterator.GetValue();
                if (!bundle.GetIsActive()) {
                    // The position range is divided into count steps. The list walked below also
                    // holds the leading edge at its front.
                    int count = bundle.GetEdgeCount();
                    Edge leading = bundle.GetGroupedEdges().FirstEdge();
                    EdgeList list = bundle.GetEdges();
                    list.AddFirst(leading);
                    int pointCount = graph.GetEdgeLayout(leading).PointCount();
                    if (pointCount == 0) {
                        YPoint sourcePointAbs = graph.GetSourcePointAbs(leading);
                        YPoint targetPointAbs = graph.GetTargetPointAbs(leading);
                        // A straight leading edge whose end points share a Y coordinate is
                        // horizontal, so the copies are stacked by Y. Otherwise they are spread by
                        // X.
                        if (sourcePointAbs.Y == targetPointAbs.Y) {
                            // Worked example: source Y is 100, the Max term is 10 and the Min term
                            // is 30, with count 2 and three edges in the list. start is 110 and
                            // step is (130 − 110) / 2 = 10. The edges get Y values 110, 120 and
                            // 130, so the last one lands on source Y plus the Min term.
                            double start = sourcePointAbs.Y + System.Math.Max(bundle.GetMinimumFirstSegment(), bundle.GetMinimumSegment());
                            double step = ((sourcePointAbs.Y + System.Math.Min(bundle.GetMinimumLastSegment(), bundle.GetSpacing())) - start) / ((double) count);
                            double y = start;
                            IEdgeCursor cursor = list.Edges();
                            while (cursor.Ok) {
                                Edge edge = cursor.Edge;
                                // Hidden edges are brought back before their path is reset and
                                // their end points are set.
                                if (!graph.Contains(edge)) {
                                    graph.Unhide(edge);
                                }
                                LayoutGraphUtilities.ResetPath(graph, edge, false);
                                // An edge that points the other way gets the leading edge's end
                                // points swapped. All copies then run between the same two X
                                // positions, whatever their direction.
                                if (edge.Source == leading.Source) {
                                    graph.SetSourcePointAbs(edge, new YPoint(sourcePointAbs.X, y));
                                    graph.SetTargetPointAbs(edge, new YPoint(targetPointAbs.X, y));
                                }
                                else {
                                    graph.SetSourcePointAbs(edge, new YPoint(targetPointAbs.X, y));
                                    graph.SetTargetPointAbs(edge, new YPoint(sourcePointAbs.X, y));
                                }
                                y += step;
                                cursor.Next();
                            }
                        }
                        else {
                            // Same spreading as the horizontal case, but along X for a vertical
                            // leading edge.
                            double start = sourcePointAbs.X + System.Math.Max(bundle.GetMinimumFirstSegment(), bundle.GetMinimumSegment());
                            double step = ((sourcePointAbs.X + System.Math.Min(bundle.GetMinimumLastSegment(), bundle.GetSpacing())) - start) / ((double) count);
                            double x = start;
                            IEdgeCursor cursor = list.Edges();
                            while (cursor.Ok) {
                                Edge edge = cursor.Edge;
                                if (!graph.Contains(edge)) {
                                    graph.Unhide(edge);
                                }
                                LayoutGraphUtilities.ResetPath(graph, edge, false);
                                if (edge.Source == leading.Source) {
                                    graph.SetSourcePointAbs(edge, new YPoint(x, sourcePointAbs.Y));
                                    graph.SetTargetPointAbs(edge, new YPoint(x, targetPointAbs.Y));
                                }
                                else {
                                    graph.SetSourcePointAbs(edge, new YPoint(x, targetPointAbs.Y));
                                    graph.SetTargetPointAbs(edge, new YPoint(x, sourcePointAbs.Y));
                                }
                                x += step;
                                cursor.Next();
                            }
                        }
                    }
                    else if (pointCount == 1) {
                        YPointPath path = graph.GetPath(leading);
                        LineSegment firstSegment = path.GetLineSegment(0);
                        LineSegment secondSegment = path.GetLineSegment(1);
                        LineSegment verticalSegment = firstSegment.IsVertical ? firstSegment : secondSegment;
                        LineSegment horizontalSegment = firstSegment.IsHorizontal ? firstSegment : secondSegment;
                        // isVertical tells whether the route leaves its source vertically. It
                        // decides which end node gives the Y base and which gives the X base, and
                        // which group values serve as start offset and as end of the range.
                        bool isVertical = firstSegment.IsVertical;
                        YPoint yCenter = isVertical ? graph.GetCenter(leading.Target) : graph.GetCenter(leading.Source);
                        double yStart = yCenter.Y + (isVertical ? bundle.GetMinimumSegment() : bundle.GetMinimumFirstSegment());
                        double yStep = ((yCenter.Y + (isVertical ? bundle.GetSpacing() : bundle.GetMinimumLastSegment())) - yStart) / ((double) count);
                        YPoint xCenter = isVertical ? graph.GetCenter(leading.Source) : graph.GetCenter(leading.Target);
                        double xStart = xCenter.X + (isVertical ? bundle.GetMinimumFirstSegment() : bundle.GetMinimumSegment());
                        double xStep = ((xCenter.X + (isVertical ? bundle.GetMinimumLastSegment() : bundle.GetSpacing())) - xStart) / ((double) count);
                        // verticalEnd is the node at the vertical leg. endY and endX hold the leg
                        // end coordinates taken from the leading edge, so each copy keeps the
                        // leading edge's end points on both node sides.
                        Node verticalEnd = isVertical ? leading.Source : leading.Target;
                        double endY = isVertical ? graph.GetSourcePointAbs(leading).Y : graph.GetTargetPointAbs(leading).Y;
                        double endX = isVertical ? graph.GetTargetPointAbs(leading).X : graph.GetSourcePointAbs(leading).X;
                        // The direction of each leg decides whether the copies are numbered
                        // forwards or backwards along each axis. Example with total 3, a downward
                        // vertical leg and a rightward horizontal leg: index 0 gets X slot 2 and Y
                        // slot 0, and index 2 gets X slot 0 and Y slot 2.
                        bool downward = verticalSegment.DeltaY > 0.0;
                        bool rightward = horizontalSegment.DeltaX > 0.0;
                        int total = list.Count;
                        int index = 0;
                        IEdgeCursor cursor = list.Edges();
                        while (cursor.Ok) {
                            Edge edge = cursor.Edge;
                            if (!graph.Contains(edge)) {
                                graph.Unhide(edge);
                            }
                            YList points = new YList();
                            double x = xStart + (downward ? ((total - index) - 1) : index) * xStep;
                            double y = yStart + (rightward ? index : ((total - index) - 1)) * yStep;
                            // The three points go from the vertical leg end to the corner and then
                            // to the horizontal leg end. Reversing them gives an edge that starts
                            // at the other node the same geometry in its own direction.
                            points.Add(new YPoint(x, endY));
                            points.Add(new YPoint(x, y));
                            points.Add(new YPoint(endX, y));
                            if (edge.Source != verticalEnd) {
                                points.Reverse();
                            }
                            graph.SetPath(edge, points);
                            index++;
                            cursor.Next();
                        }
                    }
                    // Removes the leading edge that was added at the front, so the group's list is
                    // back to its hidden edges.
                    list.PopEdge();
                }
            }
        }
    }

    /// <summary>
    /// Returns the group's edge count for an edge that is a group key, and 0 for any other edge.
    /// </summary>
    public virtual int GetBundleSize(Edge edge) {
        ParallelEdgeGroup bundle = this.GetBundle(edge);
        if (bundle != null) {
            return bundle.GetEdgeCount();
        }
        return 0;
    }

    /// <summary>
    /// Only keys resolve to a group: leading edges and registered replacement edges. Hidden
    /// non-leading edges return null.
    /// </summary>
    public virtual ParallelEdgeGroup GetBundle(Edge edge) {
        if (hasBundles && (bundleMap != null)) {
            return (ParallelEdgeGroup) bundleMap.Get(edge);
        }
        return null;
    }

    /// <summary>
    /// Collects the non-leading edges of all groups into a new list. The leading edges are not
    /// included.
    /// </summary>
    public virtual EdgeList BundledEdges {
        get {
            EdgeList list = new EdgeList();
            if (hasBundles) {
                IToggleable iterator = bundles.GetIterator();
                while (iterator.IsEnabled()) {
                    ParallelEdgeGroup bundle = (ParallelEdgeGroup) iterator.GetValue();
                    list.AddAll(bundle.GetEdges());
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Unhides every non-leading edge. A later call of Route hides them again.
    /// </summary>
    public virtual void RestoreEdges(LayoutGraph graph) {
        if (hasBundles) {
            IEdgeCursor cursor = this.BundledEdges.Edges();
            while (cursor.Ok) {
                graph.Unhide(cursor.Edge);
                cursor.Next();
            }
        }
    }

    /// <summary>
    /// Chooses the leading edge and removes it from edges, leaving the rest of the group in the
    /// list.
    /// </summary>
    private Edge SelectLeadingEdge(LayoutGraph graph, EdgeList edges) {
        IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
        EdgeList labeled = new EdgeList();
        EdgeList unlabeled = new EdgeList();
        if (labelProvider != null) {
            IEdgeCursor cursor = edges.Edges();
            while (cursor.Ok) {
                Edge edge = cursor.Edge;
                LabelLayoutData[] labels = (LabelLayoutData[]) labelProvider.Get(edge);
                if (((labels != null) ? labels.Length : 0) > 0) {
                    labeled.Add(edge);
                }
                else {
                    unlabeled.Add(edge);
                }
                cursor.Next();
            }
        }
        // When a group mixes labeled and unlabeled edges, the list is rebuilt: the unlabeled edges
        // in their order, with the labeled ones placed alternately at the front and the back.
        // Example: unlabeled U1, U2 and labeled L1, L2, L3 give L3, L1, U1, U2, L2.
        if ((labeled.Count > 0) && (unlabeled.Count > 0)) {
            edges.Clear();
            IEdgeCursor unlabeledCursor = unlabeled.Edges();
            while (unlabeledCursor.Ok) {
                edges.Add(unlabeledCursor.Edge);
                unlabeledCursor.Next();
            }
            bool atFront = true;
            IEdgeCursor labeledCursor = labeled.Edges();
            while (labeledCursor.Ok) {
                if (atFront) {
                    edges.AddFirst(labeledCursor.Edge);
                }
                else {
                    edges.AddLast(labeledCursor.Edge);
                }
                labeledCursor.Next();
                atFront = !atFront;
            }
        }
        // With marking preferred, the last marked edge in list order is chosen, unless a marked
        // edge with labels comes first, in which case that edge is taken at once.
        if (preferMarkedEdge) {
            IDataProvider markedProvider = graph.GetDataProvider(CompositeOrthogonalLayout.DirectedEdgeKey);
            if (markedProvider != null) {
                ListCell selected = null;
                for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ()) {
                    Edge edge = (Edge) cell.Info;
                    if (markedProvider.GetBool(edge)) {
                        selected = cell;
                        if (labelProvider != null) {
                            LabelLayoutData[] labels = (LabelLayoutData[]) labelProvider.Get(edge);
                            if (labels != null && labels.Length != 0) {
                                break;
                            }
                        }
                    }
                }
                if (selected != null) {
                    Edge result = (Edge) selected.Info;
                    edges.RemoveCell(selected);
                    return result;
                }
            }
        }
        // Without a marked choice, a group with more than one labeled edge takes the last edge,
        // which is a labeled one after the reordering above. Otherwise the first edge is taken.
        if (labeled.Count > 1) {
            return (Edge) edges.PopLast();
        }
        return edges.PopEdge();
    }

    private static void HideBundleEdges(LayoutGraph graph, ParallelEdgeGroup bundle) {
        IEdgeCursor cursor = bundle.GetEdges().Edges();
        while (cursor.Ok) {
            graph.Hide(cursor.Edge);
            cursor.Next();
        }
    }

    /// <summary>
    /// Counts bends along a chain of shape-graph edges. Each shape is a string of direction
    /// symbols, one per straight run, so a shape of length n adds n − 1 bends. One more bend is
    /// counted where an edge starts in a different direction than the previous edge ended. Example:
    /// shapes of lengths 2, 1 and 1 where only the last joint turns give 1 + 0 + 1 = 2.
    /// </summary>
    private int CountBends(EdgeList path, OrthogonalShapeGraph shapes) {
        OrthogonalDirection previous = null;
        int bends = 0;
        IEdgeCursor cursor = path.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            string shape = shapes.GetEdgeShape(edge);
            OrthogonalDirection first = OrthogonalDirection.FromSymbol(shape[0]);
            if ((previous != null) && !previous.IsSameDirection(first)) {
                bends++;
            }
            bends += shape.Length - 1;
            previous = OrthogonalDirection.FromSymbol(shape[shape.Length - 1]);
            cursor.Next();
        }
        return bends;
    }

    /// <summary>
    /// Decides for each group whether its hidden edges are routed into the shape graph now. A group
    /// becomes active when its leading path has more than one bend, when force is set, or when any
    /// edge of the group or path has labels. Inactive groups are left for ApplyBundles. Active
    /// groups are rerouted through flat nodes if the path passes one, and otherwise handled by
    /// RouteBundleEdges.
    /// </summary>
    public virtual void PrepareBundles(LayoutGraph graph, OrthogonalShapeGraph shapes, PlanarizedEmbedding planarEmbedding, BendHandler handler, bool force) {
        if (hasBundles) {
            shapeGraph = shapes;
            embedding = planarEmbedding;
            if (((handler != null) && (handler.LabelLayouts != null)) && (handler.LabelLayouts.Count > 0)) {
                bendHandler = handler;
            }
            IToggleable iterator = bundles.GetIterator();
            while (iterator.IsEnabled()) {
                ParallelEdgeGroup bundle = (ParallelEdgeGroup) iterator.GetValue();
                EdgeList path = this.CollectPath(bundle);
                int bends = this.CountBends(path, shapes);
                // The bend count of the leading path is stored on the group through SetIndex.
                bundle.SetIndex(bends);
                if (((bends > 1) || force) || this.HasLabels(path, bundle.GetEdges())) {
                    bundle.SetIsActive(true);
                    if (HasFlatNode(path, shapes)) {
                        this.RerouteThroughFlatNodes(path, bundle);
                    }
                    else {
                        this.RouteBundleEdges(graph, path, bundle);
                    }
                }
            }
            // The shapes are checked once, after every group has been changed.
            shapes.CheckShapes();
        }
    }

    /// <summary>
    /// Checks the target of every path edge except the last one, whose target is the bundle's
    /// target node.
    /// </summary>
    private static bool HasFlatNode(EdgeList path, OrthogonalShapeGraph shapes) {
        IEdgeCursor cursor = path.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            if (shapes.IsFlat(edge.Target) && (edge != path.LastEdge())) {
                return true;
            }
            cursor.Next();
        }
        return false;
    }

    /// <summary>
    /// Picks the first grouped edge that still belongs to a graph and starts at the group's source
    /// node. Throws InvalidOperationException when there is none.
    /// </summary>
    private static Edge FindMasterEdge(EdgeList edges, Node source) {
        IEdgeCursor cursor = edges.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            if ((edge.Graph != null) && (edge.Source == source)) {
                return edge;
            }
            cursor.Next();
        }
        throw new InvalidOperationException("No master edge found.");
    }

    /// <summary>
    /// Rebuilds the leading edge's route as a chain of pieces. Starting from the master edge, it
    /// repeatedly follows an unused out edge of the current node that is keyed to the same group.
    /// It stops when the group's target node is reached. Such a chain must exist, because the loop
    /// ends only at that target.
    /// </summary>
    private EdgeList CollectPath(ParallelEdgeGroup bundle) {
        Edge master = FindMasterEdge(bundle.GetGroupedEdges(), bundle.GetSourceNode());
        EdgeList path = new EdgeList();
        HashSet visited = new HashSet();
        path.Add(master);
        visited.TryAdd(master);
        Node target = master.Target;
        while (target != bundle.GetTargetNode()) {
            IEdgeCursor cursor = target.GetOutEdgeCursor(null);
            while (cursor.Ok) {
                Edge edge = cursor.Edge;
                if ((GetBundle(edge) != bundle) || visited.Contains(edge)) {
                    cursor.Next();
                    continue;
                }
                target = edge.Target;
                path.Add(edge);
                visited.TryAdd(edge);
                break;
            }
        }
        return path;
    }

    private void RerouteThroughFlatNodes(EdgeList path, ParallelEdgeGroup bundle) {
        HashSet flatNodes = new HashSet();
        EdgeList branches = new EdgeList();
        // One slot per joint of the path: a path of n edges has n − 1 interior nodes.
        string[] branchShapes = new string[path.Count - 1];
        int[] branchAngles = new int[path.Count - 1];
        int index = 0;
        IEdgeCursor cursor = path.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            if (shapeGraph.IsFlat(edge.Target) && (edge != path.LastEdge())) {
                Edge dual = shapeGraph.GetDualEdge(edge);
                // The branch at a flat node is the edge that follows the path edge's dual around
                // the node in the embedding. Its linked edge is stored as the branch.
                Edge next = embedding.GetNextEdgeAroundNode(dual);
                branches.Add(embedding.GetLinkedEdge(next));
                branchShapes[index] = shapeGraph.GetEdgeShape(next);
                branchAngles[index] = shapeGraph.GetEdgeAngle(shapeGraph.GetDualEdge(next));
                flatNodes.TryAdd(edge.Target);
            }
            cursor.Next();
            index++;
        }
        bool reversed = false;
        EmbeddingEdgeRerouter rerouter = new EmbeddingEdgeRerouter(embedding);
        int position = 0;
        EdgeList bundleEdges = bundle.GetEdges();
        // middle is the position of the edge that stays straight at a single-symbol end: (count −
        // 1) / 2, for example 1 for 4 edges and 2 for 5.
        int middle = (bundleEdges.Count - 1) / 2;
        EdgeList previousPath = null;
        IEdgeCursor bundleCursor = bundleEdges.Edges();
        while (bundleCursor.Ok) {
            bool isReversed;
            Edge bundleEdge = bundleCursor.Edge;
            embedding.MarkAsOriginal(bundleEdge);
            // Edges that start at the group's target are routed in reverse. The branch list is
            // reversed only when the direction differs from the previous edge's, so it always
            // matches the direction being routed.
            if ((isReversed = bundleEdge.Source != bundle.GetSourceNode()) != reversed) {
                branches.Reverse();
                reversed = isReversed;
            }
            Edge master;
            Edge reference;
            // The reroute is bounded by the first and last edges of the leading path, or of the
            // previous edge's new route once one exists. In reverse, master and reference swap
            // roles and the last edge becomes the master.
            if (isReversed) {
                master = (previousPath == null) ? path.LastEdge() : previousPath.LastEdge();
                Edge first = (previousPath == null) ? path.FirstEdge() : previousPath.FirstEdge();
                reference = embedding.GetLinkedEdge(embedding.GetPrevEdgeAroundNode(first));
            }
            else {
                Edge first = (previousPath == null) ? path.FirstEdge() : previousPath.FirstEdge();
                master = embedding.GetLinkedEdge(embedding.GetPrevEdgeAroundNode(first));
                reference = (previousPath == null) ? path.LastEdge() : previousPath.LastEdge();
            }
            EdgeList newPath = rerouter.RerouteEdgeAcrossFaces(branches, master, reference, bundleEdge);
            HashSet pathEdges = new HashSet();
            IEdgeCursor newPathCursor = newPath.Edges();
            while (newPathCursor.Ok) {
                Edge newEdge = newPathCursor.Edge;
                pathEdges.TryAdd(newEdge);
                pathEdges.TryAdd(shapeGraph.GetDualEdge(newEdge));
                newPathCursor.Next();
            }
            branches = new EdgeList();
            // index starts at the first or last path slot and then moves with pathCursor, so
            // branchShapes and branchAngles stay aligned with the original path edge being
            // matched.
            index = isReversed ? (branchShapes.Length - 1) : 0;
            IEdgeCursor pathCursor = path.Edges();
            if (isReversed) {
                pathCursor.ToLast();
            }
            IEdgeCursor segmentCursor = newPath.Edges();
            while (segmentCursor.Ok) {
                Edge newEdge = segmentCursor.Edge;
                // Each segment of the new route is matched to an original path edge. While that
                // edge ends at a bend node, the following path edges are appended, so the segment
                // takes the shape of the whole run up to the next real node.
                Edge original = isReversed ? shapeGraph.GetDualEdge(pathCursor.Edge) : pathCursor.Edge;
                string shape = shapeGraph.GetEdgeShape(original);
                Edge last = original;
                while (shapeGraph.IsBend(last.Target)) {
                    if (isReversed) {
                        pathCursor.Prev();
                        index--;
                    }
                    else {
                        pathCursor.Next();
                        index++;
                    }
                    last = isReversed ? shapeGraph.GetDualEdge(pathCursor.Edge) : pathCursor.Edge;
                    shape = shape + shapeGraph.GetEdgeShape(last);
                }
                // A flat node reached by the new route, other than its final target, joins the
                // set. Later out edges that point at it are then treated as links between flat
                // nodes.
                Node flatNode = (shapeGraph.IsFlat(newEdge.Target) && (newEdge != newPath.LastEdge())) ? newEdge.Target : null;
                if (flatNode != null) {
                    flatNodes.TryAdd(flatNode);
                }
                bool isFirst = newEdge == newPath.FirstEdge();
                bool isLast = newEdge == newPath.LastEdge();
                // A single-direction segment at either end of the new route gets a jog from
                // AssignEndShape instead of the plain symbol. The bundle edge at the middle
                // position becomes the reference edge. The group is marked fixed when this end is
                // at the source and preferred when it is at the target.
                if ((shape.Length == 1) && (isFirst || isLast)) {
                    bool atSource = isReversed ? isLast : isFirst;
                    this.AssignEndShape(newEdge, original, position, bundleEdges.Count, middle, atSource);
                    if (position == middle) {
                        bundle.SetReferenceEdge(bundleEdge);
                    }
                    if (atSource) {
                        bundle.MarkFixed();
                    }
                    else {
                        bundle.MarkPreferred();
                    }
                }
                else {
                    shapeGraph.SetEdgeShape(newEdge, shape);
                }
                shapeGraph.ReverseEdgeShape(newEdge);
                // At the group's source end, the turning angle moves onto the new segment: the
                // last bundle edge takes the original's angle and sets the original's to 0, while
                // earlier edges get 0. At the far end, the angle on the matching side is set to 0.
                if ((isFirst && !isReversed) || (isLast && isReversed)) {
                    Edge angleEdge = isReversed ? shapeGraph.GetDualEdge(newEdge) : newEdge;
                    if (bundleEdge == bundleEdges.LastEdge()) {
                        Edge angleSource = isReversed ? shapeGraph.GetDualEdge(last) : original;
                        shapeGraph.SetEdgeAngle(angleEdge, shapeGraph.GetEdgeAngle(angleSource));
                        shapeGraph.SetEdgeAngle(angleSource, 0);
                    }
                    else {
                        shapeGraph.SetEdgeAngle(angleEdge, 0);
                    }
                }
                else if ((isLast && !isReversed) || (isFirst && isReversed)) {
                    if (isReversed) {
                        shapeGraph.SetEdgeAngle(newEdge, 0);
                    }
                    else {
                        shapeGraph.SetEdgeAngle(shapeGraph.GetDualEdge(newEdge), 0);
                    }
                }
                // At a flat node, out edges that are not on the new route are reshaped. An edge to
                // another flat node gets the single symbol opposite to the branch's first
                // direction, and its dual gets angle 1. Any other edge becomes a branch for the
                // next bundle edge, with the recorded shape and angle. All out edges then get
                // angle 1.
                if (flatNode != null) {
                    string branchShape = branchShapes[index];
                    IEdgeCursor outCursor = flatNode.GetOutEdgeCursor(null);
                    while (outCursor.Ok) {
                        Edge outEdge = outCursor.Edge;
                        if (!pathEdges.Contains(outEdge)) {
                            if (flatNodes.Contains(outEdge.Target)) {
                                shapeGraph.SetEdgeShape(outEdge, OrthogonalDirection.FromSymbol(branchShape[0]).Opposite().ToString());
                                shapeGraph.SetEdgeAngle(shapeGraph.GetDualEdge(outEdge), 1);
                            }
                            else {
                                branches.Add(outEdge);
                                shapeGraph.SetEdgeShape(outEdge, branchShape);
                                shapeGraph.SetEdgeAngle(shapeGraph.GetDualEdge(outEdge), branchAngles[index]);
                            }
                            shapeGraph.ReverseEdgeShape(outEdge);
                        }
                        shapeGraph.SetEdgeAngle(outEdge, 1);
                        outCursor.Next();
                    }
                }
                if (isReversed) {
                    pathCursor.Prev();
                    index--;
                }
                else {
                    pathCursor.Next();
                    index++;
                }
                segmentCursor.Next();
            }
            // The embedding is triangulated again before the next bundle edge is rerouted.
            embedding.Triangulate();
            // The new route becomes the bound for the next edge. A reversed route is rebuilt from
            // its linked edges in reverse order, so previousPath keeps the orientation of a
            // forward route.
            if (position < (bundleEdges.Count - 1)) {
                if (isReversed) {
                    previousPath = new EdgeList();
                    ListCell cell = newPath.LastCell;
                    while (cell != null) {
                        previousPath.Add(embedding.GetLinkedEdge((Edge) cell.Info));
                        cell = cell.Pred();
                    }
                }
                else {
                    previousPath = newPath;
                }
            }
            bundleCursor.Next();
            position++;
        }
    }

    /// <summary>
    /// Gives a segment at a route end its shape from the original edge's direction. The middle
    /// position keeps the straight symbol, earlier positions get the first jog from CreateEndShapes
    /// and later positions the second. At the last position, the original edge also gets the first
    /// jog.
    /// </summary>
    private void AssignEndShape(Edge newEdge, Edge original, int position, int count, int middle, bool atSource) {
        OrthogonalDirection direction = shapeGraph.GetEdgeDirectionSymbol(original);
        string[] endShapes = this.CreateEndShapes(direction, atSource);
        if (position == middle) {
            shapeGraph.SetEdgeShapeSymbol(newEdge, direction);
        }
        else if (position < middle) {
            shapeGraph.SetEdgeShape(newEdge, endShapes[0]);
        }
        else {
            shapeGraph.SetEdgeShape(newEdge, endShapes[1]);
        }
        if (position == (count - 1)) {
            shapeGraph.SetEdgeShape(original, endShapes[0]);
            shapeGraph.ReverseEdgeShape(original);
        }
    }

    /// <summary>
    /// Inserts a group's hidden edges as new embedding edges running beside the leading path, and
    /// gives them shapes. A straight single-symbol path gets detours to both sides, with one
    /// straight middle edge. A path with exactly one bend gives each edge that two-symbol shape
    /// written twice. A longer path is copied as it is. Afterwards the faces are traced again and
    /// the outer face is restored.
    /// </summary>
    private void RouteBundleEdges(LayoutGraph graph, EdgeList path, ParallelEdgeGroup bundle) {
        IObjectSet pathEdges = new HashSet();
        IEdgeCursor edges = path.Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            Edge dual = shapeGraph.GetDualEdge(edge);
            pathEdges.TryAdd(edge);
            pathEdges.TryAdd(dual);
            edges.Next();
        }
        // An outer-face edge that is not on the path is kept, so the outer face can be found again
        // after TraceFaces rebuilds the faces.
        Edge outerEdge = shapeGraph.GetOuterFace().GetEdgeCursor().Edge;
        if (pathEdges.Contains(outerEdge)) {
            IEdgeCursor outerCursor = shapeGraph.GetOuterFace().GetEdgeCursor();
            while (outerCursor.Ok) {
                Edge candidate = outerCursor.Edge;
                if (!pathEdges.Contains(candidate)) {
                    outerEdge = candidate;
                    break;
                }
                outerCursor.Next();
            }
        }
        EdgeList bundleEdges = bundle.GetEdges();
        string pathShape = string.Empty;
        IEdgeCursor shapeCursor = path.Edges();
        while (shapeCursor.Ok) {
            pathShape = pathShape + shapeGraph.GetEdgeShape(shapeCursor.Edge);
            shapeCursor.Next();
        }
        string[] shapes = null;
        Edge firstEdge = path.FirstEdge();
        Edge lastEdge = path.LastEdge();
        int middle = -1;
        // Example with three hidden edges: middle is 1, so the shapes in list order are lower
        // detour, straight symbol, upper detour. The middle edge becomes the reference edge, and
        // the leading path edge itself gets the upper detour.
        if (pathShape.Length == 1) {
            OrthogonalDirection direction = shapeGraph.GetEdgeDirectionSymbol(firstEdge);
            string[] detours = CreateDetourShapes(direction);
            string upperShape = detours[0];
            string lowerShape = detours[1];
            middle = bundleEdges.Count / 2;
            shapes = new string[bundleEdges.Count];
            for (int i = 0; i < shapes.Length; i++) {
                if (i > middle) {
                    shapes[i] = upperShape;
                }
                else if (i < middle) {
                    shapes[i] = lowerShape;
                }
                else {
                    shapes[i] = direction.ToString();
                }
            }
            bundle.MarkReversed();
            shapeGraph.SetEdgeShape(firstEdge, upperShape);
            shapeGraph.ReverseEdgeShape(firstEdge);
        }
        else if (pathShape.Length == 2) {
            if (path.Count > 1) {
                shapeGraph.SetEdgeShape(firstEdge, pathShape);
                shapeGraph.ReverseEdgeShape(firstEdge);
                shapeGraph.SetEdgeShape(lastEdge, pathShape);
                shapeGraph.ReverseEdgeShape(lastEdge);
                shapeGraph.AssignAngles(lastEdge.Source);
            }
            pathShape = pathShape + pathShape;
            if (path.Count <= 1) {
                shapeGraph.SetEdgeShape(firstEdge, pathShape);
                shapeGraph.ReverseEdgeShape(firstEdge);
            }
        }
        int index = 0;
        Edge firstBundleEdge = null;
        Edge lastDual = shapeGraph.GetDualEdge(lastEdge);
        IEdgeCursor bundleCursor = bundleEdges.Edges();
        while (bundleCursor.Ok) {
            Edge edge = bundleCursor.Edge;
            graph.Unhide(edge);
            embedding.MarkAsOriginal(edge);
            embedding.CreateMirrorEdge(edge);
            // forward is the edge of the pair that runs from the path's source. For an edge
            // pointing the other way, its linked counterpart in the embedding is used, and
            // backward is always the other edge of the pair.
            Edge forward = (edge.Source == firstEdge.Source) ? edge : embedding.GetLinkedEdge(edge);
            if (firstBundleEdge == null) {
                firstBundleEdge = forward;
            }
            Edge backward = (edge.Source == firstEdge.Source) ? embedding.GetLinkedEdge(edge) : edge;
            // Each new pair is placed in the out-edge order at both path ends: relative to the
            // first path edge at the source, and to the dual of the last path edge at the target.
            TreeLayoutBase.OrderOutEdges(firstEdge.Source, forward, firstEdge, false);
            TreeLayoutBase.OrderOutEdges(lastEdge.Target, backward, lastDual, true);
            if (shapes != null) {
                if (index == middle) {
                    bundle.SetReferenceEdge(edge);
                }
                shapeGraph.SetEdgeShape(forward, shapes[index++]);
            }
            else {
                shapeGraph.SetEdgeShape(forward, pathShape);
            }
            shapeGraph.ReverseEdgeShape(forward);
            bundleCursor.Next();
        }
        // The first path edge's angle is handed to the first bundle edge, and its own angle is set
        // to 0.
        int angle = shapeGraph.GetEdgeAngle(firstEdge);
        shapeGraph.SetEdgeAngle(firstEdge, 0);
        shapeGraph.SetEdgeAngle(firstBundleEdge, angle);
        embedding.TraceFaces();
        embedding.OuterFace(embedding.GetFace(outerEdge));
    }

    /// <summary>
    /// Builds two five-symbol detours from direction d. The first is d, d turned clockwise, d, the
    /// opposite of that turn, d. The second uses a counterclockwise turn, so the two detours leave
    /// to opposite sides and come back.
    /// </summary>
    private static string[] CreateDetourShapes(OrthogonalDirection direction) {
        string[] shapes = new string[2];
        string symbol = direction.ToString();
        shapes[0] = symbol + direction.RotateClockwise().ToString() + symbol + direction.RotateClockwise().Opposite().ToString() + symbol;
        shapes[1] = symbol + direction.RotateCounterclockwise().ToString() + symbol + direction.RotateCounterclockwise().Opposite().ToString() + symbol;
        return shapes;
    }

    /// <summary>
    /// Builds three-symbol jogs: d, a turn, d. At the source end the turn is d rotated clockwise or
    /// counterclockwise. At the target end it is the opposite of that rotation.
    /// </summary>
    private string[] CreateEndShapes(OrthogonalDirection direction, bool atSource) {
        string[] shapes = new string[2];
        string symbol = direction.ToString();
        if (atSource) {
            shapes[0] = symbol + direction.RotateClockwise().ToString() + symbol;
        }
        else {
            shapes[0] = symbol + direction.RotateClockwise().Opposite().ToString() + symbol;
        }
        if (atSource) {
            shapes[1] = symbol + direction.RotateCounterclockwise().ToString() + symbol;
        }
        else {
            shapes[1] = symbol + direction.RotateCounterclockwise().Opposite().ToString() + symbol;
        }
        return shapes;
    }

    /// <summary>
    /// Builds sweep rectangles for the parts of routed groups that may be shortened. Detour groups
    /// add detour segments. Fixed or preferred groups try detours first and fall back to bend
    /// segments, read forward when fixed and backward when preferred. Pending label boxes are added
    /// as plain obstacles. The sweep flags each non-plain rectangle that meets a plain one, and the
    /// non-plain rectangles are then grouped by group in sweepSegments.
    /// </summary>
    public virtual void ComputeIntersections(LayoutGraph graph) {
        if (hasBundles) {
            YList segments = new YList();
            IToggleable iterator = bundles.GetIterator();
            while (iterator.IsEnabled()) {
                ParallelEdgeGroup bundle = (ParallelEdgeGroup) iterator.GetValue();
                if (bundle.IsReversed()) {
                    this.CollectDetourSegments(graph, segments, bundle);
                    continue;
                }
                if ((bundle.IsFixed() || bundle.IsPreferred()) && !this.CollectDetourSegments(graph, segments, bundle)) {
                    if (bundle.IsFixed()) {
                        this.CollectBendSegments(graph, segments, bundle, true);
                    }
                    if (bundle.IsPreferred()) {
                        this.CollectBendSegments(graph, segments, bundle, false);
                    }
                }
            }
            this.AddLabelObstacles(graph, segments);
            // Only a pair made of one plain and one non-plain rectangle raises a conflict.
            // Overlaps between two group rectangles are ignored.
            IntersectionAlgorithm.Intersect(segments, new SegmentCollisionHandler());
            sweepSegments = new HashMap();
            IToggleable segmentIterator = segments.GetForwardIterator();
            while (segmentIterator.IsEnabled()) {
                SweepSegment segment = (SweepSegment) segmentIterator.GetValue();
                if (segment.kind != SweepSegment.KindPlain) {
                    if (!sweepSegments.ContainsKey(segment.bundle)) {
                        sweepSegments[segment.bundle] = new ObjectArrayList();
                    }
                    ((ObjectArrayList) sweepSegments[segment.bundle]).Add(segment);
                }
            }
        }
    }

    /// <summary>
    /// Each pending label's bounding box becomes a plain rectangle, which only acts as an obstacle
    /// in the sweep.
    /// </summary>
    private void AddLabelObstacles(LayoutGraph graph, YList segments) {
        if ((bendHandler != null) && !CollectionExtensions.IsEmptyCollection<object>(bendHandler.LabelLayouts)) {
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok) {
                Edge edge = edgeCursor.Edge;
                IList<object> labels = bendHandler.GetPendingLabels(edge);
                if (labels != null) {
                    IToggleable iterator = CollectionExtensions.AsIterator<object>(labels);
                    while (iterator.IsEnabled()) {
                        LabelLayoutData layoutData = (LabelLayoutData) iterator.GetValue();
                        segments.Add(new SweepSegment(layoutData.Bounds.BoundingBox));
                    }
                }
                edgeCursor.Next();
            }
        }
    }

    /// <summary>
    /// For each group with sweep segments, splits them into a primary map (label kind or forward)
    /// and a secondary map (the rest), and straightens the primary side first. When the group is
    /// both fixed and preferred, the secondary corner points are shifted by the primary offsets
    /// before the secondary side is straightened. The edge maps are disposed at the end.
    /// </summary>
    public virtual void ApplyOrthogonalLayout(LayoutGraph graph, EdgeLayoutDescriptor defaultDescriptor) {
        if (((hasBundles && (sweepSegments != null)) && (!sweepSegments.IsEmpty()))) {
            IDataProvider descriptorProvider = graph.GetDataProvider(OrthogonalLayout.EdgeLayoutDescriptorDpKey);
            IToggleable iterator = bundles.GetIterator();
            while (iterator.IsEnabled()) {
                ParallelEdgeGroup bundle = (ParallelEdgeGroup) iterator.GetValue();
                IList<object> segments = (IList<object>) sweepSegments[bundle];
                if (segments != null) {
                    IEdgeMap primaryMap = null;
                    IEdgeMap secondaryMap = null;
                    IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(segments);
                    while (segmentIterator.IsEnabled()) {
                        SweepSegment segment = (SweepSegment) segmentIterator.GetValue();
                        // Label-kind segments go to the primary map whatever their isForward flag.
                        if ((segment.kind == SweepSegment.KindLabel) || segment.isForward) {
                            if (primaryMap == null) {
                                primaryMap = graph.CreateEdgeMap();
                            }
                            primaryMap.Set(segment.edge, segment);
                        }
                        else {
                            if (secondaryMap == null) {
                                secondaryMap = graph.CreateEdgeMap();
                            }
                            secondaryMap.Set(segment.edge, segment);
                        }
                    }
                    if (primaryMap != null) {
                        this.StraightenBundle(graph, defaultDescriptor, descriptorProvider, bundle, primaryMap);
                    }
                    if (secondaryMap != null) {
                        // Corner points are adjusted only after the primary side has been applied,
                        // and only for groups marked at both ends.
                        if (((primaryMap != null) && bundle.IsPreferred()) && bundle.IsFixed()) {
                            this.AdjustCornerPoints(graph, bundle, primaryMap, secondaryMap);
                        }
                        this.StraightenBundle(graph, defaultDescriptor, descriptorProvider, bundle, secondaryMap);
                        graph.DisposeEdgeMap(secondaryMap);
                    }
                    if (primaryMap != null) {
                        graph.DisposeEdgeMap(primaryMap);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the group's edges outward from the reference edge in both directions and straightens
    /// each edge that has a segment in segmentMap. In each direction it stops at the first
    /// conflicted segment or failed straightening, leaving the edges further out unchanged.
    /// Reversed groups are ordered first to last, other groups last to first, and the leading edge
    /// is always last.
    /// </summary>
    private void StraightenBundle(LayoutGraph graph, EdgeLayoutDescriptor defaultDescriptor, IDataProvider descriptorProvider, ParallelEdgeGroup bundle, IEdgeMap segmentMap) {
        Edge leading = bundle.GetGroupedEdges().FirstEdge();
        int count = bundle.GetEdgeCount() + 1;
        Edge[] ordered = new Edge[count];
        EdgeList list = bundle.GetEdges();
        int referenceIndex;
        if (bundle.IsReversed()) {
            int slot = 0;
            ListCell firstCell = list.FirstCell;
            while (firstCell != null) {
                ordered[slot] = (Edge) firstCell.Info;
                firstCell = firstCell.Succ();
                slot++;
            }
        }
        else {
            int slot = 0;
            ListCell lastCell = list.LastCell;
            while (lastCell != null) {
                ordered[slot] = (Edge) lastCell.Info;
                lastCell = lastCell.Pred();
                slot++;
            }
        }
        ordered[count - 1] = leading;
        referenceIndex = -1;
        for (int i = 0; i < ordered.Length; i++) {
            if (ordered[i] == bundle.GetReferenceEdge()) {
                referenceIndex = i;
            }
        }
        // Throws when the reference edge is neither among the group's edges nor the leading edge.
        if (referenceIndex == -1) {
            throw new InvalidOperationException("No straight-shaped edge found!");
        }
        // Example: for ordered e2, e1, e0, leading with the reference at 1, e2 is tried on the
        // before side, then e0 and the leading edge on the after side.
        int after = referenceIndex + 1;
        int before = referenceIndex - 1;
        bool proceedBefore = true;
        int k = before;
        while (proceedBefore && (k >= 0)) {
            SweepSegment segment = (SweepSegment) segmentMap.Get(ordered[k]);
            if (segment != null) {
                proceedBefore = !segment.hasConflict && this.Straighten(graph, defaultDescriptor, descriptorProvider, segment);
            }
            k--;
        }
        bool proceedAfter = true;
        int m = after;
        while (proceedAfter && (m < count)) {
            SweepSegment segment = (SweepSegment) segmentMap.Get(ordered[m]);
            if (segment != null) {
                proceedAfter = !segment.hasConflict && this.Straighten(graph, defaultDescriptor, descriptorProvider, segment);
            }
            m++;
        }
    }

    /// <summary>
    /// Straight segments are always shortcut and count as success. Detour and bend segments are
    /// shortened. If that worked and labels belong to the segment, the labels are moved and false
    /// is returned, which stops further straightening on that side.
    /// </summary>
    private bool Straighten(LayoutGraph graph, EdgeLayoutDescriptor defaultDescriptor, IDataProvider descriptorProvider, SweepSegment segment) {
        if ((segment.kind != SweepSegment.KindLabel) && (segment.kind != SweepSegment.KindBend)) {
            if (segment.kind != SweepSegment.KindStraight) {
                throw new InvalidOperationException("Unexpected object type");
            }
            this.ShortcutPath(graph, segment);
            return true;
        }
        bool shortened = this.ShortenPath(graph, segment, descriptorProvider, defaultDescriptor);
        IList<object> labels = segment.labelDatas;
        if ((shortened && (labels != null)) && !CollectionExtensions.IsEmptyCollection<object>(labels)) {
            this.MoveLabels(segment, labels);
            shortened = false;
        }
        return shortened;
    }

    /// <summary>
    /// For edges with three layout points and segments in both maps, the secondary corner point is
    /// shifted by the primary offset. The shift is along X when the primary is on the left side and
    /// along Y otherwise, and it is negated unless the primary is reversed. The leading edge is
    /// appended for the walk and removed again by PopLast.
    /// </summary>
    private void AdjustCornerPoints(LayoutGraph graph, ParallelEdgeGroup bundle, IEdgeMap primaryMap, IEdgeMap secondaryMap) {
        Edge leading = bundle.GetGroupedEdges().FirstEdge();
        EdgeList list = bundle.GetEdges();
        list.Add(leading);
        IEdgeCursor cursor = list.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            if (((graph.GetEdgeLayout(edge).PointCount() == 3) && (primaryMap.Get(edge) != null)) && (secondaryMap.Get(edge) != null)) {
                SweepSegment primary = (SweepSegment) primaryMap.Get(edge);
                SweepSegment secondary = (SweepSegment) secondaryMap.Get(edge);
                YPoint corner = secondary.cornerPoint;
                double offset = primary.isReversed ? primary.offset : (primary.offset * -1.0);
                if (primary.isLeftSide) {
                    secondary.cornerPoint = new YPoint(corner.X + offset, corner.Y);
                }
                else {
                    secondary.cornerPoint = new YPoint(corner.X, corner.Y + offset);
                }
            }
            cursor.Next();
        }
        list.PopLast();
    }

    private double GetMinimumSegmentLength(Edge edge, IDataProvider descriptorProvider, EdgeLayoutDescriptor defaultDescriptor) {
        return this.GetDescriptor(edge, descriptorProvider, defaultDescriptor).MinimumSegmentLength;
    }

    private EdgeLayoutDescriptor GetDescriptor(Edge edge, IDataProvider descriptorProvider, EdgeLayoutDescriptor defaultDescriptor) {
        if (descriptorProvider != null) {
            EdgeLayoutDescriptor descriptor = (EdgeLayoutDescriptor) descriptorProvider.Get(edge);
            if (descriptor != null) {
                return descriptor;
            }
        }
        return defaultDescriptor;
    }

    /// <summary>
    /// bendHandler is kept only when it has label layouts, so without it every group counts as
    /// unlabeled.
    /// </summary>
    private bool HasLabels(EdgeList path, EdgeList bundleEdges) {
        return ((bendHandler != null) && (bendHandler.AnyEdgeHasLabels(bundleEdges) || bendHandler.AnyEdgeHasLabels(path)));
    }

    /// <summary>
    /// Finds the group edges, including the leading edge appended for the walk, whose planarized
    /// pieces form an exact detour: run p, turn to d, back to p, turn to the opposite of d, then p
    /// again. Runs are cut where the piece direction changes, and any other turn or a fifth turn
    /// drops the edge. A matching edge becomes a label-kind sweep segment built from its first four
    /// runs. Returns whether any edge matched.
    /// </summary>
    private bool CollectDetourSegments(LayoutGraph graph, YList segments, ParallelEdgeGroup bundle) {
        bool found = false;
        EdgeList list = bundle.GetEdges();
        list.Add(bundle.GetGroupedEdges().FirstEdge());
        IEdgeCursor edges = list.Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            LineSegment[] lineSegments = new LineSegment[4];
            OrthogonalDirection[] expected = new OrthogonalDirection[3];
            OrthogonalDirection previous = null;
            int index = 0;
            YPoint start = null;
            ObjectArrayList labels = null;
            bool labelsMovable = true;
            IEdgeCursor pieces = embedding.GetSegments(edge);
            while (pieces.Ok) {
                Edge piece = pieces.Edge;
                OrthogonalDirection direction = shapeGraph.GetEdgeDirectionSymbol(piece);
                if (previous != null) {
                    if (direction != previous) {
                        if (lineSegments[3] != null) {
                            lineSegments = null;
                            break;
                        }
                        YPoint end = graph.GetSourcePointAbs(piece);
                        LineSegment segment = new LineSegment(start, end);
                        if (index == 0) {
                            // At the first turn, d is previous turned one way, and turning d back
                            // the other way gives previous again. So expected[0] and expected[2]
                            // both equal the starting direction, and expected[1] is the opposite
                            // of d.
                            bool clockwise = direction == previous.RotateClockwise();
                            expected[0] = clockwise ? direction.RotateCounterclockwise() : direction.RotateClockwise();
                            expected[1] = direction.Opposite();
                            expected[2] = previous;
                        }
                        else if (((index == 1) && (direction != expected[0])) || ((index == 2) && (direction != expected[1]))) {
                            lineSegments = null;
                            break;
                        }
                        else if ((index == 3) && (direction != expected[2])) {
                            lineSegments = null;
                            break;
                        }
                        lineSegments[index++] = segment;
                        start = end;
                    }
                }
                else {
                    start = graph.GetSourcePointAbs(piece);
                }
                // Pending labels on the two sideways runs (index 1 and 3) cannot move and mark the
                // segment as conflicted. Labels on the middle run (index 2) are collected so they
                // can move with it.
                if (bendHandler != null) {
                    IList<object> pending = bendHandler.GetPendingLabels(piece);
                    if (pending != null) {
                        switch (index) {
                            case 1:
                            case 3:
                                labelsMovable = false;
                                break;

                            case 2:
                                if (labels == null) {
                                    labels = new ObjectArrayList();
                                }
                                labels.AddAll(pending);
                                break;
                        }
                    }
                }
                previous = direction;
                pieces.Next();
            }
            // Only an edge with all four runs recorded counts. With three or fewer turns, slot 3
            // stays empty and the edge is skipped.
            if ((lineSegments != null) && (lineSegments[3] != null)) {
                SweepSegment sweepSegment = new SweepSegment(edge, bundle, lineSegments, labels, SweepSegment.KindLabel);
                sweepSegment.hasConflict = !labelsMovable;
                segments.Add(sweepSegment);
                found = true;
            }
            edges.Next();
        }
        list.PopLast();
        return found;
    }

    /// <summary>
    /// Records up to four runs of the route for every group edge except the reference edge. Runs
    /// are read from the group's source side when forward and from its target side otherwise, using
    /// linked pieces when reading against an edge's direction. If fewer than four turns occur, the
    /// remaining run up to the last piece's target fills slot 3.
    /// </summary>
    private void CollectBendSegments(LayoutGraph graph, YList segments, ParallelEdgeGroup bundle, bool forward) {
        EdgeList list = bundle.GetEdges();
        list.Add(bundle.GetGroupedEdges().FirstEdge());
        IEdgeCursor cursor = list.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            if (edge != bundle.GetReferenceEdge()) {
                LineSegment[] lineSegments = new LineSegment[4];
                int index = 0;
                YPoint start = null;
                bool labelFree = true;
                IEdgeCursor pieces = embedding.GetSegments(edge);
                bool inOrder;
                // inOrder is true when forward is set and the edge starts at the group's source,
                // or when forward is not set and the edge starts elsewhere.
                if (!(inOrder = forward ^ (edge.Source != bundle.GetSourceNode()))) {
                    pieces.ToLast();
                }
                Edge previous = null;
                while (pieces.Ok) {
                    Edge piece = inOrder ? pieces.Edge : embedding.GetLinkedEdge(pieces.Edge);
                    OrthogonalDirection direction = shapeGraph.GetEdgeDirectionSymbol(piece);
                    if ((previous != null) && (index < lineSegments.Length)) {
                        if (direction != shapeGraph.GetEdgeDirectionSymbol(previous)) {
                            YPoint end = graph.GetSourcePointAbs(piece);
                            lineSegments[index++] = new LineSegment(start, end);
                            start = end;
                        }
                    }
                    else {
                        start = graph.GetSourcePointAbs(piece);
                    }
                    // Pending labels on runs 1 to 3 make the segment conflicted, so straightening
                    // stops at it.
                    if (((bendHandler != null) && (bendHandler.GetPendingLabels(piece) != null)) && ((index == 1) || (index == 2) || (index == 3))) {
                        labelFree = false;
                    }
                    previous = piece;
                    if (inOrder) {
                        pieces.Next();
                    }
                    else {
                        pieces.Prev();
                    }
                }
                if ((lineSegments[3] == null) && (start != null)) {
                    lineSegments[3] = new LineSegment(start, graph.GetTargetPointAbs(previous));
                }
                // The segment is a bend kind when runs 1 and 3 point different ways, and a
                // straight kind when they point the same way.
                int kind = GetSegmentDirection(lineSegments[1]) != GetSegmentDirection(lineSegments[3]) ? SweepSegment.KindBend : SweepSegment.KindStraight;
                SweepSegment sweepSegment = new SweepSegment(edge, bundle, lineSegments, null, kind);
                sweepSegment.hasConflict = !labelFree;
                sweepSegment.isForward = forward;
                segments.Add(sweepSegment);
            }
            cursor.Next();
        }
        list.PopLast();
    }

    /// <summary>
    /// Cuts the detour or bend out of the edge's path, working on points ordered from the side the
    /// segment was collected from. Without a corner point, points 1 to 3 are dropped and the result
    /// always counts. With a corner point, the dropped points are replaced by it, and the new leg
    /// must reach the edge's minimum segment length, or the path is left unchanged.
    /// </summary>
    private bool ShortenPath(LayoutGraph graph, SweepSegment segment, IDataProvider descriptorProvider, EdgeLayoutDescriptor defaultDescriptor) {
        bool shortened = false;
        YPoint corner = segment.cornerPoint;
        Edge edge = segment.edge;
        YList points = graph.GetPathList(edge);
        YList newPath = new YList();
        // Label-kind segments are always read in path order. The other kinds follow the same
        // orientation rule as CollectBendSegments.
        bool inOrder = ((segment.kind == SweepSegment.KindLabel) || (segment.isForward ^ (edge.Source != segment.bundle.GetSourceNode()))) ? true : false;
        if (!inOrder) {
            points.Reverse();
        }
        if (corner == null) {
            // Example: points p0 to p6 without a corner point become p0, p4, p5, p6.
            int index = 0;
            IToggleable iterator = points.GetForwardIterator();
            while (iterator.IsEnabled()) {
                YPoint point = (YPoint) iterator.GetValue();
                if ((index > 3) || (index == 0)) {
                    newPath.Add(point);
                }
                index++;
            }
            shortened = true;
        }
        else {
            int index = 0;
            double distance = -1.0;
            // Upward keeps points 0 and 1, adds the corner and drops points 2 to 4, measuring from
            // point 1. Otherwise it keeps point 0, adds the corner and drops points 1 to 3,
            // measuring from point 4.
            if (segment.isUpward) {
                IToggleable iterator = points.GetForwardIterator();
                while (iterator.IsEnabled()) {
                    YPoint point = (YPoint) iterator.GetValue();
                    if (index == 1) {
                        newPath.Add(point);
                        newPath.Add(corner);
                        distance = point.DistanceTo(corner);
                    }
                    else if ((index > 4) || (index < 1)) {
                        newPath.Add(point);
                    }
                    index++;
                }
            }
            else {
                IToggleable iterator = points.GetForwardIterator();
                while (iterator.IsEnabled()) {
                    YPoint point = (YPoint) iterator.GetValue();
                    if (index == 0) {
                        newPath.Add(point);
                        newPath.Add(corner);
                    }
                    else if (index > 3) {
                        newPath.Add(point);
                        if (index == 4) {
                            distance = point.DistanceTo(corner);
                        }
                    }
                    index++;
                }
            }
            shortened = distance >= this.GetMinimumSegmentLength(edge, descriptorProvider, defaultDescriptor);
        }
        if (!inOrder) {
            newPath.Reverse();
        }
        if (shortened) {
            graph.SetPath(edge, newPath);
        }
        return shortened;
    }

    /// <summary>
    /// Replaces points 1 to 3 with the corner point, so p0 to p5 become p0, corner, p4, p5. The
    /// orientation test matches ShortenPath, written with the negation moved.
    /// </summary>
    private void ShortcutPath(LayoutGraph graph, SweepSegment segment) {
        Edge edge = segment.edge;
        YList points = graph.GetPathList(edge);
        YList newPath = new YList();
        bool inOrder = !segment.isForward ^ (edge.Source == segment.bundle.GetSourceNode());
        if (!inOrder) {
            points.Reverse();
        }
        int index = 0;
        IToggleable iterator = points.GetForwardIterator();
        while (iterator.IsEnabled()) {
            YPoint point = (YPoint) iterator.GetValue();
            if (index == 0) {
                newPath.Add(point);
                newPath.Add(segment.cornerPoint);
            }
            else if (index > 3) {
                newPath.Add(point);
            }
            index++;
        }
        if (!inOrder) {
            newPath.Reverse();
        }
        graph.SetPath(edge, newPath);
    }

    /// <summary>
    /// Shifts each label by the segment offset, along X for left-side segments and along Y
    /// otherwise, negated unless the segment is reversed. This is the same sign rule
    /// AdjustCornerPoints uses.
    /// </summary>
    private void MoveLabels(SweepSegment segment, IList<object> labels) {
        double offset = segment.offset;
        IToggleable iterator = CollectionExtensions.AsIterator<object>(labels);
        while (iterator.IsEnabled()) {
            LabelLayoutData current = (LabelLayoutData) iterator.GetValue();
            double dx = segment.isLeftSide ? offset : 0.0;
            double dy = segment.isLeftSide ? 0.0 : offset;
            if (!segment.isReversed) {
                dx *= -1.0;
                dy *= -1.0;
            }
            current.SetLocation(current.X + dx, current.Y + dy);
        }
    }

    /// <summary>
    /// For detour groups, gathers the labels of all planarized pieces of the leading edge, and of
    /// each hidden edge, onto that edge's third piece.
    /// </summary>
    public virtual void TransferLabels(BendHandler handler) {
        IToggleable iterator = bundles.GetIterator();
        while (iterator.IsEnabled()) {
            ParallelEdgeGroup bundle = (ParallelEdgeGroup) iterator.GetValue();
            if (bundle.IsReversed()) {
                MergeLabels(handler, bundle.GetGroupedEdges().FirstEdge(), embedding);
                IEdgeCursor cursor = bundle.GetEdges().Edges();
                while (cursor.Ok) {
                    MergeLabels(handler, cursor.Edge, embedding);
                    cursor.Next();
                }
            }
        }
    }

    /// <summary>
    /// Collects the labels of all pieces of the edge. If the edge has at least three pieces and any
    /// labels, the third piece gets the whole list and every other piece's entry is cleared.
    /// Otherwise the map is left unchanged.
    /// </summary>
    private static void MergeLabels(BendHandler handler, Edge edge, PlanarizedEmbedding planarEmbedding) {
        IEdgeCursor cursor = planarEmbedding.GetSegments(edge);
        int index = 0;
        Edge target = null;
        ObjectArrayList labels = null;
        while (cursor.Ok) {
            Edge piece = cursor.Edge;
            IList<object> pieceLabels = (IList<object>) handler.EdgeLabelMap.Get(piece);
            if (pieceLabels != null) {
                if (labels == null) {
                    labels = new ObjectArrayList();
                }
                labels.AddAll(pieceLabels);
            }
            if (index == 2) {
                target = piece;
            }
            cursor.Next();
            index++;
        }
        if ((target != null) && (labels != null)) {
            cursor.ToFirst();
            while (cursor.Ok) {
                Edge piece = cursor.Edge;
                if (piece == target) {
                    handler.EdgeLabelMap.Set(piece, labels);
                }
                else {
                    handler.EdgeLabelMap.Set(piece, null);
                }
                cursor.Next();
            }
        }
    }

    /// <summary>
    /// Puts label boxes and the path segment boxes of inactive groups into one sweep. A label that
    /// overlaps a segment of a different edge is moved back to the center saved in labelPositions.
    /// Overlaps between two labels or between two segments are ignored.
    /// </summary>
    public virtual void ResolveLabelOverlaps(LayoutGraph graph) {
        IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
        if ((labelProvider != null) && (labelPositions != null)) {
            YList items = new YList();
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok) {
                Edge edge = edgeCursor.Edge;
                ParallelEdgeGroup bundle = this.GetBundle(edge);
                // Only group key edges return a group, so segment boxes are added when a key edge
                // is visited, covering the key edge and the group's hidden edges.
                if ((bundle != null) && (!bundle.GetIsActive())) {
                    AddSegmentObstacles(graph, items, edge);
                    IEdgeCursor bundleCursor = bundle.GetEdges().Edges();
                    while (bundleCursor.Ok) {
                        AddSegmentObstacles(graph, items, bundleCursor.Edge);
                        bundleCursor.Next();
                    }
                }
                LabelLayoutData[] labels = (LabelLayoutData[]) labelProvider.Get(edge);
                if (labels != null) {
                    for (int i = 0; i < labels.Length; i++) {
                        LabelLayoutData data = labels[i];
                        items.Add(new LabelPlaneItem(data.Bounds.BoundingBox, data, edge));
                    }
                }
                edgeCursor.Next();
            }
            IntersectionAlgorithm.Intersect(items, new LabelCenterHandler(labelPositions));
        }
    }

    /// <summary>
    /// Adds one obstacle per path segment, tagged with its edge, so a label never conflicts with
    /// its own edge.
    /// </summary>
    private static void AddSegmentObstacles(LayoutGraph graph, YList items, Edge edge) {
        ILineSegmentCursor cursor = graph.GetPath(edge).LineSegments();
        while (cursor.Ok) {
            LineSegment segment = cursor.LineSegment;
            items.Add(new LabelPlaneItem(segment.BoundingBox, edge));
            cursor.Next();
        }
    }

    internal virtual void LayoutBundles(EdgeLayoutDescriptor defaultDescriptor) {
        IToggleable iterator = bundles.GetIterator();
        while (iterator.IsEnabled()) {
            ((ParallelEdgeGroup) iterator.GetValue()).MergeSegmentLengths(edgeOrder, defaultDescriptor);
        }
    }

    /// <summary>
    /// Y grows downward, so an increasing Y means Down. A segment that is not horizontal is treated
    /// as vertical.
    /// </summary>
    internal static OrthogonalDirection GetSegmentDirection(LineSegment segment) {
        YPoint firstEndPoint = segment.FirstEndPoint;
        YPoint secondEndPoint = segment.SecondEndPoint;
        if (segment.IsHorizontal) {
            if (firstEndPoint.X < secondEndPoint.X) {
                return OrthogonalDirection.Right;
            }
            return OrthogonalDirection.Left;
        }
        if (firstEndPoint.Y < secondEndPoint.Y) {
            return OrthogonalDirection.Down;
        }
        return OrthogonalDirection.Up;
    }

    /// <summary>
    /// Throws for a segment that is neither horizontal nor vertical.
    /// </summary>
    internal static double GetSegmentLength(LineSegment segment) {
        if (segment.IsHorizontal) {
            return System.Math.Abs(segment.DeltaX);
        }
        if (!segment.IsVertical) {
            throw new InvalidOperationException("Non-orthogonal segment found.");
        }
        return System.Math.Abs(segment.DeltaY);
    }

    /// <summary>
    /// When a group key edge is replaced by several edges, each replacement becomes a key of the
    /// same group and is added to its grouped edges, which CollectPath later follows.
    /// </summary>
    public virtual void RouteToEdges(Edge edge, Edge[] replacements) {
        ParallelEdgeGroup bundle = this.GetBundle(edge);
        if (bundle != null) {
            for (int i = 0; i < replacements.Length; i++) {
                this.bundleMap.Set(replacements[i], bundle);
                bundle.AddGroupedEdge(replacements[i]);
            }
        }
    }

    /// <summary>
    /// When several edges are merged into one, the replacement joins the group of the first input
    /// edge that has one, unless it already maps to a group. At most one group is assigned.
    /// </summary>
    public virtual void RouteFromEdges(Edge[] edges, Edge replacement) {
        for (int i = 0; i < edges.Length; i++) {
            Edge edge = edges[i];
            ParallelEdgeGroup bundle = this.GetBundle(edge);
            if ((bundle != null) && (this.bundleMap.Get(replacement) == null)) {
                this.bundleMap.Set(replacement, bundle);
                bundle.AddGroupedEdge(replacement);
                return;
            }
        }
    }

    public virtual void ApplyBends(Edge edge, Face[] sourceFaces, Face[] targetFaces) {
    }

    public virtual void ApplyPorts(Edge edge, Face[] sourceFaces, Face[] targetFaces) {
    }

    /// <summary>
    /// Restores a label's saved center when the sweep reports that it overlaps a segment of another
    /// edge.
    /// </summary>
    private class LabelCenterHandler : IntersectionAlgorithm.IIntersectionHandler {
        private HashMap positions;

        internal LabelCenterHandler(HashMap positions) {
            this.positions = positions;
        }

        public virtual void CheckIntersection(object first, object second) {
            OrthogonalParallelEdgeRouter.LabelPlaneItem firstItem = (OrthogonalParallelEdgeRouter.LabelPlaneItem) first;
            OrthogonalParallelEdgeRouter.LabelPlaneItem secondItem = (OrthogonalParallelEdgeRouter.LabelPlaneItem) second;
            if (firstItem.IsLabel != secondItem.IsLabel) {
                OrthogonalParallelEdgeRouter.LabelPlaneItem label = firstItem.IsLabel ? firstItem : secondItem;
                OrthogonalParallelEdgeRouter.LabelPlaneItem segment = firstItem.IsLabel ? secondItem : firstItem;
                // A label that touches its own edge's segments is not moved.
                if (label.edge != segment.edge) {
                    this.RestoreCenter(label.labelData);
                }
            }
        }

        private void RestoreCenter(LabelLayoutData labelData) {
            // Labels without a saved center are left where they are.
            YPoint center = (this.positions == null) ? null : ((YPoint) this.positions[labelData]);
            if (center != null) {
                labelData.Bounds.Center = center;
            }
        }
    }

    /// <summary>
    /// Sweep item for ResolveLabelOverlaps: either a path segment box without label data, or a
    /// label box. Both are tagged with their edge.
    /// </summary>
    internal class LabelPlaneItem : IPlaneObject {
        internal const sbyte KindEdge = 0;
        internal const sbyte KindLabel = 1;
        private readonly YRectangle bounds;
        internal readonly LabelLayoutData labelData;
        internal readonly Edge edge;
        private readonly sbyte kind;

        internal LabelPlaneItem(YRectangle bounds, Edge edge) {
            this.bounds = bounds;
            this.labelData = null;
            this.edge = edge;
            this.kind = KindEdge;
        }

        internal LabelPlaneItem(YRectangle bounds, LabelLayoutData labelData, Edge edge) {
            this.bounds = bounds;
            this.labelData = labelData;
            this.edge = edge;
            this.kind = KindLabel;
        }

        public virtual YRectangle BoundingBox {
            get {
                return this.bounds;
            }
        }

        public virtual bool IsLabel {
            get {
                return (this.kind == KindLabel);
            }
        }
    }

    /// <summary>
    /// Marks a non-plain sweep segment as conflicted when it meets a plain obstacle. Pairs of two
    /// plain or two non-plain segments change nothing.
    /// </summary>
    private class SegmentCollisionHandler : IntersectionAlgorithm.IIntersectionHandler {
        public virtual void CheckIntersection(object first, object second) {
            OrthogonalParallelEdgeRouter.SweepSegment firstSegment = (OrthogonalParallelEdgeRouter.SweepSegment) first;
            OrthogonalParallelEdgeRouter.SweepSegment secondSegment = (OrthogonalParallelEdgeRouter.SweepSegment) second;
            int firstKind = firstSegment.kind;
            int secondKind = secondSegment.kind;
            if ((firstKind != SweepSegment.KindPlain) && (secondKind == SweepSegment.KindPlain)) {
                firstSegment.hasConflict = true;
            }
            if ((secondKind != SweepSegment.KindPlain) && (firstKind == SweepSegment.KindPlain)) {
                secondSegment.hasConflict = true;
            }
        }
    }

    /// <summary>
    /// A sweep rectangle. Plain rectangles come from label boxes and only act as obstacles. Label,
    /// straight and bend rectangles describe a group edge's jog or detour, and carry the geometry
    /// used later to shorten it: offset, side, reversed flag, corner point and upward flag.
    /// </summary>
    private class SweepSegment : IPlaneObject {
        internal const int KindPlain = 0;
        internal const int KindLabel = 1;
        internal const int KindStraight = 2;
        internal const int KindBend = 3;
        internal readonly int kind;
        private readonly YRectangle bounds;
        internal Edge edge;
        internal ParallelEdgeGroup bundle;
        internal IList<object> labelDatas;
        internal bool hasConflict;
        internal double offset;
        internal bool isLeftSide;
        internal bool isReversed;
        internal YPoint cornerPoint;
        internal bool isUpward;
        /// <summary>
        /// Only CollectBendSegments sets this to false. Detour segments keep true.
        /// </summary>
        internal bool isForward = true;

        /// <summary>
        /// The straight kind uses ComputeStraightBounds, and the label and bend kinds use
        /// ComputeDetourBounds. Any other kind throws ArgumentException.
        /// </summary>
        internal SweepSegment(Edge edge, ParallelEdgeGroup bundle, LineSegment[] lineSegments, IList<object> labelDatas, int kind) {
            this.kind = kind;
            this.edge = edge;
            this.bundle = bundle;
            this.labelDatas = labelDatas;
            if ((kind != KindLabel) && (kind != KindBend)) {
                if (kind != KindStraight) {
                    throw new ArgumentException("Unexpected sweep-line object type.");
                }
                this.bounds = this.ComputeStraightBounds(lineSegments);
            }
            else {
                this.bounds = this.ComputeDetourBounds(lineSegments);
            }
        }

        internal SweepSegment(YRectangle bounds) {
            this.kind = KindPlain;
            this.bounds = bounds;
        }

        /// <summary>
        /// When runs 1 and 3 point the same way, the four runs form a staircase. The rectangle
        /// spans the lengths of runs 1 and 2, and its anchor depends on the first and middle
        /// directions. The corner point takes run 1's start on one axis and run 3's start on the
        /// other, and offset is run 1's length. Any other shape falls back to the detour bounds.
        /// </summary>
        private YRectangle ComputeStraightBounds(LineSegment[] lineSegments) {
            YPoint point;
            double width;
            double height;
            OrthogonalDirection middleDirection = OrthogonalParallelEdgeRouter.GetSegmentDirection(lineSegments[1]);
            OrthogonalDirection lastDirection = OrthogonalParallelEdgeRouter.GetSegmentDirection(lineSegments[3]);
            if (middleDirection == lastDirection) {
                OrthogonalDirection firstDirection = OrthogonalParallelEdgeRouter.GetSegmentDirection(lineSegments[0]);
                if (OrthogonalDirection.Up == firstDirection) {
                    if (OrthogonalDirection.Right == middleDirection) {
                        point = new YPoint(lineSegments[1].FirstEndPoint.X, lineSegments[3].FirstEndPoint.Y);
                        this.isReversed = false;
                    }
                    else {
                        point = lineSegments[3].FirstEndPoint;
                        this.isReversed = true;
                    }
                    this.isLeftSide = true;
                }
                else if (OrthogonalDirection.Down == firstDirection) {
                    if (OrthogonalDirection.Right == middleDirection) {
                        point = lineSegments[1].FirstEndPoint;
                        this.isReversed = false;
                    }
                    else {
                        point = lineSegments[2].FirstEndPoint;
                        this.isReversed = true;
                    }
                    this.isLeftSide = true;
                }
                else if (OrthogonalDirection.Right == firstDirection) {
                    if (OrthogonalDirection.Down == middleDirection) {
                        point = lineSegments[1].FirstEndPoint;
                        this.isReversed = false;
                    }
                    else {
                        point = lineSegments[2].FirstEndPoint;
                        this.isReversed = true;
                    }
                    this.isLeftSide = false;
                }
                else {
                    if (OrthogonalDirection.Down == middleDirection) {
                        point = new YPoint(lineSegments[3].FirstEndPoint.X, lineSegments[1].FirstEndPoint.Y);
                        this.isReversed = false;
                    }
                    else {
                        point = lineSegments[3].FirstEndPoint;
                        this.isReversed = true;
                    }
                    this.isLeftSide = false;
                }
                if (firstDirection.IsVertical()) {
                    width = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[1]);
                    height = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[2]);
                    this.cornerPoint = new YPoint(lineSegments[1].FirstEndPoint.X, lineSegments[3].FirstEndPoint.Y);
                }
                else {
                    width = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[2]);
                    height = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[1]);
                    this.cornerPoint = new YPoint(lineSegments[3].FirstEndPoint.X, lineSegments[1].FirstEndPoint.Y);
                }
                this.offset = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[1]);
                return new YRectangle(point, new YDimension(width, height));
            }
            return this.ComputeDetourBounds(lineSegments);
        }

        /// <summary>
        /// For a detour, the size across the bump is the shorter of the two sideways runs, and the
        /// other size is the middle run's length. offset is that shorter length. A corner point is
        /// set only when the sideways runs differ, and isUpward records that the first is longer.
        /// Example: with a vertical first run and sideways runs of 20 and 12, the width is 12,
        /// offset is 12 and isUpward is true.
        /// </summary>
        private YRectangle ComputeDetourBounds(LineSegment[] lineSegments) {
            YPoint point;
            double firstLength = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[1]);
            double lastLength = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[3]);
            bool sameLength = firstLength == lastLength;
            bool firstLonger = firstLength > lastLength;
            OrthogonalDirection firstDirection = OrthogonalParallelEdgeRouter.GetSegmentDirection(lineSegments[0]);
            if (OrthogonalDirection.Up == firstDirection) {
                if (lineSegments[1].FirstEndPoint.X < lineSegments[1].SecondEndPoint.X) {
                    point = firstLonger ? lineSegments[3].SecondEndPoint : new YPoint(lineSegments[1].FirstEndPoint.X, lineSegments[3].SecondEndPoint.Y);
                    this.isReversed = false;
                }
                else {
                    point = lineSegments[3].FirstEndPoint;
                    this.isReversed = true;
                }
                this.isLeftSide = true;
            }
            else if (OrthogonalDirection.Down == firstDirection) {
                if (lineSegments[1].FirstEndPoint.X < lineSegments[1].SecondEndPoint.X) {
                    point = firstLonger ? new YPoint(lineSegments[3].SecondEndPoint.X, lineSegments[1].FirstEndPoint.Y) : lineSegments[1].FirstEndPoint;
                    this.isReversed = false;
                }
                else {
                    point = lineSegments[1].SecondEndPoint;
                    this.isReversed = true;
                }
                this.isLeftSide = true;
            }
            else if (OrthogonalDirection.Right == firstDirection) {
                if (lineSegments[1].SecondEndPoint.Y > lineSegments[1].FirstEndPoint.Y) {
                    point = firstLonger ? new YPoint(lineSegments[1].FirstEndPoint.X, lineSegments[3].SecondEndPoint.Y) : lineSegments[1].FirstEndPoint;
                    this.isReversed = false;
                }
                else {
                    point = lineSegments[1].SecondEndPoint;
                    this.isReversed = true;
                }
                this.isLeftSide = false;
            }
            else {
                if (lineSegments[1].SecondEndPoint.Y > lineSegments[1].FirstEndPoint.Y) {
                    point = firstLonger ? lineSegments[3].SecondEndPoint : new YPoint(lineSegments[3].SecondEndPoint.X, lineSegments[1].FirstEndPoint.Y);
                    this.isReversed = false;
                }
                else {
                    point = lineSegments[3].FirstEndPoint;
                    this.isReversed = true;
                }
                this.isLeftSide = false;
            }
            double width;
            double height;
            if (firstDirection.IsVertical()) {
                width = System.Math.Min(firstLength, lastLength);
                height = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[2]);
                if (!sameLength) {
                    this.cornerPoint = firstLonger ? new YPoint(lineSegments[3].SecondEndPoint.X, lineSegments[1].SecondEndPoint.Y) : new YPoint(lineSegments[1].FirstEndPoint.X, lineSegments[3].FirstEndPoint.Y);
                }
                this.offset = width;
            }
            else {
                width = OrthogonalParallelEdgeRouter.GetSegmentLength(lineSegments[2]);
                height = System.Math.Min(firstLength, lastLength);
                if (!sameLength) {
                    this.cornerPoint = firstLonger ? new YPoint(lineSegments[1].FirstEndPoint.X, lineSegments[3].SecondEndPoint.Y) : new YPoint(lineSegments[3].FirstEndPoint.X, lineSegments[1].FirstEndPoint.Y);
                }
                this.offset = height;
            }
            this.isUpward = firstLonger;
            return new YRectangle(point, new YDimension(width, height));
        }

        public virtual YRectangle BoundingBox {
            get {
                return this.bounds;
            }
        }
    }
}
