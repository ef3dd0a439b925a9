/*
 * Bundles the edges that carry the same group or port group id at a node. Either all flagged edges
 * of a bundle share one resolved port candidate, or the bundle becomes a routing block that may
 * get a virtual hub node, and a single hub edge from the owner then carries the common route.
 * Before routing, CollectEdgeBundles and AssignSharedPortCandidates build the blocks and hubs in
 * the routing context. During the search, the extension hooks fix the hub edge's candidates, offer
 * entrances of already routed block edges as start points, set hub-end candidates from the hub
 * edge's final direction and partition shared segments. Afterwards RemoveBundleHubNodes merges
 * each hub back into its owner.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;

internal class SharedPortPathSearchExtension : PathSearchExtension {
    /// <summary>
    /// Tolerance used by AreClose when GetCommonPrefix decides whether two route points coincide.
    /// </summary>
    private const double Epsilon = 1e-06d;
    /// <summary>
    /// Set by Initialize from the routing context. When false, every search hook returns at once
    /// and the entrance collections are never allocated.
    /// </summary>
    private bool hasBlocks;
    /// <summary>
    /// Block of the edge being searched. It is kept between edges so the collected entrances are
    /// rebuilt only when the block changes. It is null whenever the current edge has no block with
    /// a hub, and then AppendStartEntrances and FinalizeCurrentEdge do nothing.
    /// </summary>
    private NodeRoutingState currentState;
    /// <summary>
    /// The set rejects entrances that were already collected, while collectedEntrances keeps them
    /// in the order they were found. Both are cleared together when the block changes.
    /// </summary>
    private IObjectSet collectedEntranceSet;
    private IList<object> collectedEntrances;
    /// <summary>
    /// False for self-loops, which then receive no extra start entrances in AppendStartEntrances.
    /// </summary>
    private bool isRegularEdge;
    /// <summary>
    /// Runs at search setup. When blocks exist it allocates the entrance collections and prepares
    /// the hub edge of each block that already has a hub node, so those port candidates are fixed
    /// before any edge is searched.
    /// </summary>
    protected internal override void Initialize(PathSearchConfiguration configuration) {
        base.Initialize(configuration);
        PolylineRoutingContext routingContext = configuration.GetLayoutDataProvider();
        hasBlocks = routingContext.HasBlocks();
        if (hasBlocks) {
            collectedEntranceSet = new HashSet();
            collectedEntrances = new ObjectArrayList();
            IToggleable blocks = CollectionExtensions.AsIterator<object>(routingContext.GetBlocks());
            while (blocks.IsEnabled()) {
                NodeRoutingState state = (NodeRoutingState)blocks.GetValue();
                // Blocks without a pending node have no hub edge to prepare and are skipped.
                if (state.HasPendingNode()) {
                    PreparePendingEdge(configuration, routingContext, state);
                }
            }
        }
    }
    /// <summary>
    /// Called before each edge is searched. When the edge belongs to a block with a hub, it gathers
    /// entrances from the block's unflagged edges that leave the owner node, so the edge can later
    /// start its search along their route instead of only at the hub.
    /// </summary>
    protected internal override void InitializeCurrentEdge(PathSearchContext context) {
        if (!hasBlocks) {
            return;
        }
        PolylineRoutingContext routingContext = Configuration.GetLayoutDataProvider();
        NodeRoutingState state = routingContext.GetEdgeBlock(context.CurrentEdge);
        if (state != null && state.HasPendingNode()) {
            isRegularEdge = !context.CurrentEdge.SelfLoop;
            // The collections are rebuilt only on a block switch. Consecutive edges of the same
            // block keep adding to the same lists through FinalizeCurrentEdge.
            if (state != currentState) {
                currentState = state;
                collectedEntrances.Clear();
                collectedEntranceSet.Clear();
                if (currentState != null) {
                    // A secondary block keeps the lists that were just cleared, so no entrance is
                    // offered to its edges.
                    if (currentState.IsSecondary()) {
                        return;
                    }
                    IEdgeCursor edges = state.Edges().Edges();
                    while (edges.Ok) {
                        Edge edge = edges.Edge;
                        // Only unflagged edges are read here. Their route comes from the block
                        // state first and from the current search result otherwise.
                        if (!routingContext.IsEdgeFlagged(edge)) {
                            Path path = null;
                            if (state.GetPath(edge) != null) {
                                path = state.GetPath(edge);
                            } else {
                                EdgeInfo edgeInfo = context.PathSearchResult.GetEdgeInfo(edge);
                                if (edgeInfo != null) {
                                    path = edgeInfo.path;
                                }
                            }
                            // Only paths that leave the owner node contribute, so each path's
                            // entrances run from the owner outward.
                            if (path != null && edge.Source == state.OwnerNode()) {
                                ObjectArrayList entrances = path.GetEntrances();
                                for (int i = 0; i < entrances.Count; i++) {
                                    CellEntrance entrance = (CellEntrance)entrances[i];
                                    PartitionCell cell = entrance.Cell;
                                    // Each entrance is disabled as a target and reset to zero cost
                                    // before it may serve as a start entrance.
                                    entrance.SetTargetActive(false);
                                    entrance.Costs = 0.0d;
                                    // An entrance is kept only when all of these hold: its cell
                                    // holds the edge's target neither in its node list nor in its
                                    // distance list, it has an enter interval, it is not the first
                                    // entrance of its path, and the set has not seen it before.
                                    if (!ContainsNode(cell, edge.Target) && entrance.EnterInterval != null && entrance.PreviousEntrance != null && CollectionExtensions.TryAdd<object>(collectedEntranceSet, entrance)) {
                                        collectedEntrances.Add(entrance);
                                    }
                                }
                            }
                        }
                        edges.Next();
                    }
                }
            }
            return;
        }
        // Edges outside a hub block clear the cached block, so the other hooks skip them.
        currentState = null;
    }
    /// <summary>
    /// Checks both node lists that the cell stores under PartitionCellKeys. A missing list counts
    /// as not containing the node.
    /// </summary>
    private bool ContainsNode(PartitionCell cell, Node node) {
        IList<object> list = GetCellNodes(cell);
        if (list != null && list.Contains(node)) {
            return true;
        }
        IList<object> list2 = GetDistanceNodes(cell);
        return list2 != null && list2.Contains(node);
    }
    /// <summary>
    /// Returns the cell's data under the key, cast to a list, or null when nothing is stored there.
    /// </summary>
    private IList<object> GetDistanceNodes(PartitionCell cell) {
        return (IList<object>)cell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey);
    }
    private IList<object> GetCellNodes(PartitionCell cell) {
        return (IList<object>)cell.GetData(PartitionCellKeys.NodesKey);
    }
    /// <summary>
    /// Gives the hub edge a free Any-direction candidate at its hub end. It then moves the port
    /// candidates of every block edge's hub or owner end into one pool, clearing them and their
    /// constraints on those edges. Finally it picks one candidate from the pool for the owner end
    /// of the hub edge.
    /// </summary>
    private static void PreparePendingEdge(PathSearchConfiguration configuration, PolylineRoutingContext routingContext, NodeRoutingState state) {
        Edge pendingEdge = state.PendingEdge();
        routingContext.SetPortCandidates(pendingEdge, CreateAnyDirectionCandidates(), false);
        ObjectArrayList candidates = new ObjectArrayList();
        IEdgeCursor edges = state.Edges().Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            PortAssignment assignment = configuration.GetPortCandidateInfo(edge);
            // The end at the hub or at the owner is the shared end. From now on only the hub edge
            // carries candidates there.
            bool atSource = edge.Source == state.PendingNode() || edge.Source == state.OwnerNode();
            candidates.AddAll(assignment.GetCandidates(atSource));
            routingContext.SetPortCandidates(edge, null, atSource);
            routingContext.SetPortConstraint(edge, null, atSource);
            edges.Next();
        }
        // A fixed candidate with a real direction wins at once. Otherwise the last non-fixed
        // directional candidate seen is used, and Any candidates serve only as fallback: a fixed
        // Any replaces an earlier one, and a non-fixed Any is kept only if none was seen before.
        // Example: non-fixed North, fixed Any, non-fixed East gives East, and a fixed South
        // appended after them gives South.
        if (!candidates.IsEmpty()) {
            PortCandidate chosenCandidate = null;
            PortCandidate anyCandidate = null;
            IToggleable iterator = candidates.GetIterator();
            while (iterator.IsEnabled()) {
                PortCandidate candidate = (PortCandidate)iterator.GetValue();
                bool isAny = candidate.Direction == PortDirections.Any;
                if (candidate.Fixed && !isAny) {
                    chosenCandidate = candidate;
                    break;
                }
                if (isAny) {
                    if (candidate.Fixed || anyCandidate == null) {
                        anyCandidate = candidate;
                    }
                    continue;
                }
                chosenCandidate = candidate;
            }
            if (chosenCandidate == null) {
                chosenCandidate = anyCandidate;
            }
            if (chosenCandidate != null) {
                ObjectArrayList chosenCandidates = new ObjectArrayList(1);
                chosenCandidates.Add(chosenCandidate);
                // The chosen candidate goes on the source end of the hub edge, which is the owner
                // side.
                routingContext.SetPortCandidates(pendingEdge, chosenCandidates, true);
            }
        }
    }
    /// <summary>
    /// Adds the entrances collected for the current block as extra start points. A branch edge can
    /// then begin its search in a cell that an earlier route of its block already crossed, rather
    /// than only at the hub node.
    /// </summary>
    protected internal override void AppendStartEntrances(IList<object> allStartEntrances) {
        if (hasBlocks && currentState != null) {
            if (isRegularEdge) {
                PathSearchContext context = Context;
                // Only a request that starts at the block's hub node gets the extra entrances.
                if (currentState.PendingNode() != context.CurrentRequest.Source.Data) {
                    return;
                }
                bool directContentRouting = context.CurrentRequest.Descriptor.DirectGroupContentEdgeRouting;
                // With direct group content routing, only primary blocks get extra entrances.
                if (!currentState.IsPrimary() & directContentRouting) {
                    return;
                }
                IToggleable iterator = CollectionExtensions.AsIterator<object>(collectedEntrances);
                while (iterator.IsEnabled()) {
                    CellEntrance entrance = (CellEntrance)iterator.GetValue();
                    PartitionCell cell = entrance.Cell;
                    bool isSourceCell = context.IsSourceCell(cell);
                    bool isTargetCell = context.IsTargetCell(cell);
                    // An entrance qualifies when its cell is neither a source nor a target cell of
                    // this request. With direct content routing, it already qualifies when the
                    // cell is not both at once. Example: a cell that is only a source cell is
                    // skipped normally but is added under direct content routing.
                    if (!isSourceCell && !isTargetCell
                        || directContentRouting && (!isSourceCell || !isTargetCell)) {
                        // Target state and cost are reset again at the moment the entrance is
                        // handed to the search.
                        entrance.SetTargetActive(false);
                        entrance.Costs = 0.0d;
                        allStartEntrances.Add(entrance);
                    }
                }
            }
            return;
        }
    }
    /// <summary>
    /// Drops the per-search state. hasBlocks keeps its value until the next Initialize recomputes
    /// it.
    /// </summary>
    protected internal override void CleanUp() {
        base.CleanUp();
        currentState = null;
        collectedEntrances = null;
        collectedEntranceSet = null;
    }
    /// <summary>
    /// Groups a block's routed edges whose paths start at the same entrance, or in the same cell
    /// with the same enter direction and interval range. Each group of two or more edges goes
    /// through SegmentPartitioner, so the stretch they share at their start is divided between
    /// them.
    /// </summary>
    internal static void PartitionSharedSegments(PathSearchContext context, NodeRoutingState state) {
        Grid grid = context.Configuration.EdgeRouter.Grid;
        ObjectArrayList pairs = new ObjectArrayList(context.Edges.Size);
        IEdgeCursor edges = state.Edges().Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            // The finalized path is preferred, with the search result's path as fallback. Edges
            // that have neither are left out.
            Path path = context.PathSearch.GetFinalizedPath(edge);
            if (path == null) {
                path = context.PathSearchResult.GetPath(edge);
            }
            if (path != null) {
                pairs.Add(new EdgePathPair(edge, path));
            }
            edges.Next();
        }
        // Each round takes the first remaining pair as reference. That pair always lands in
        // matchingPairs, so every round removes at least one pair and the loop ends. Example: A
        // and C start at the same entrance and B elsewhere, so round one partitions A with C, and
        // round two finds B alone and clears the list.
        while (!pairs.IsEmpty()) {
            CellEntrance firstEntrance = null;
            ObjectArrayList edgeInfos = new ObjectArrayList(pairs.Count);
            ObjectArrayList matchingPairs = new ObjectArrayList(pairs.Count);
            for (int i = 0; i < pairs.Count; i++) {
                EdgePathPair pair = (EdgePathPair)pairs[i];
                CellEntrance entrance = pair.PairedPath.GetEntrance(0);
                if (firstEntrance == null) {
                    firstEntrance = entrance;
                    matchingPairs.Add(pair);
                    edgeInfos.Add(context.PathSearchResult.GetEdgeInfo(pair.PairedEdge));
                    continue;
                }
                // Entrances match when they are equal, or when they share cell and enter direction
                // and either that direction is null or the two enter intervals have the same
                // range.
                if (firstEntrance.Equals(entrance)
                    || (firstEntrance.Cell.Equals(entrance.Cell)
                        && firstEntrance.EnterDirection == entrance.EnterDirection
                        && (firstEntrance.EnterDirection == null || firstEntrance.EnterInterval.HasSameRange(entrance.EnterInterval)))) {
                    edgeInfos.Add(context.PathSearchResult.GetEdgeInfo(pair.PairedEdge));
                    matchingPairs.Add(pair);
                }
            }
            if (edgeInfos.Count > 1) {
                YList pending = new YList();
                pending.Add(new SegmentPartitioner(edgeInfos, 0, grid));
                // Partitioning works as a queue. Each partitioner taken from the front may return
                // sub-partitioners, which are spliced back into the queue until none remain.
                while (!pending.IsEmpty()) {
                    SegmentPartitioner partitioner = (SegmentPartitioner)pending.RemoveCellAt(0);
                    YList parts = partitioner.Partition();
                    if (parts.Count > 0) {
                        pending.Splice(parts);
                    }
                }
            }
            // When every pair matched the reference, clearing the list ends the loop without a
            // RemoveAll.
            if (pairs.Count == matchingPairs.Count) {
                pairs.Clear();
                continue;
            }
            pairs.RemoveAll(matchingPairs);
        }
    }
    /// <summary>
    /// Runs once all edges of a search are routed and partitions shared segments of each
    /// non-secondary hub block. handledStates makes sure a block with several edges in the search
    /// is partitioned only once.
    /// </summary>
    protected internal override void FinalizeEdges(PathSearchContext context) {
        if (!hasBlocks) {
            return;
        }
        PolylineRoutingContext routingContext = Configuration.GetLayoutDataProvider();
        HashSet handledStates = new HashSet();
        IEdgeCursor edges = context.Edges;
        while (edges.Ok) {
            Edge edge = edges.Edge;
            NodeRoutingState state = routingContext.GetEdgeBlock(edge);
            if (state != null && state.HasPendingNode() && !state.IsSecondary() && handledStates.TryAdd(state)) {
                PartitionSharedSegments(context, state);
            }
            edges.Next();
        }
    }
    /// <summary>
    /// Runs after an edge of a hub block gets its final path, and does nothing when the edge has no
    /// finalized path.
    /// </summary>
    protected internal override void FinalizeCurrentEdge(PathSearchContext context) {
        if (hasBlocks && currentState != null) {
            Edge currentEdge = context.CurrentEdge;
            Path path = context.PathSearch.GetFinalizedPath(currentEdge);
            if (path == null) {
                return;
            }
            Direction enterDirection;
            IEdgeCursor edges;
            Edge edge;
            bool atSource;
            IList<object> candidates;
            SegmentedPathRequest request;
            // For the hub edge, the direction in which its path enters its last cell decides the
            // port candidates at the hub end of every block edge. They are set on the requests, so
            // they apply to block edges routed after the hub edge.
            if (currentState.PendingEdge() == currentEdge) {
                enterDirection = path.GetEntrance(path.Length() - 1).EnterDirection;
                edges = currentState.Edges().Edges();
                while (edges.Ok) {
                    edge = edges.Edge;
                    // The hub end is the source when the edge leaves the hub node and the target
                    // otherwise.
                    atSource = edge.Source == currentState.PendingNode();
                    candidates = CreateDirectionalCandidates(edge, enterDirection);
                    request = context.GetEdgePathRequest(edge);
                    if (atSource) {
                        request.SetSourcePortCandidates(candidates);
                    }
                    else {
                        request.SetTargetPortCandidates(candidates);
                    }
                    edges.Next();
                }
                return;
            }
            // For any other block edge, the entrances of its finalized path join the collected
            // entrances. They pass the same cell rule as in AppendStartEntrances, plus the enter
            // interval, predecessor and duplicate checks used in InitializeCurrentEdge.
            bool directContentRouting = context.CurrentEdgeLayoutDescriptor.DirectGroupContentEdgeRouting;
            IToggleable iterator = path.GetEntrances().GetIterator();
            while (iterator.IsEnabled()) {
                CellEntrance entrance = (CellEntrance)iterator.GetValue();
                PartitionCell cell = entrance.Cell;
                entrance.SetTargetActive(false);
                entrance.Costs = 0.0d;
                bool isSourceCell = context.IsSourceCell(cell);
                bool isTargetCell = context.IsTargetCell(cell);
                if ((!isSourceCell && !isTargetCell || directContentRouting && (!isSourceCell || !isTargetCell)) && entrance.EnterInterval != null && entrance.PreviousEntrance != null && CollectionExtensions.TryAdd<object>(collectedEntranceSet, entrance)) {
                    collectedEntrances.Add(entrance);
                }
            }
            return;
        }
    }
    /// <summary>
    /// Builds three candidates at offset (0,0): one straight in the given direction at no cost, and
    /// the two perpendicular ones costing the edge's bend penalty. Example: Right with bend penalty
    /// 3 gives East at 0, North at 3 and South at 3. A direction outside the four handled yields an
    /// empty list.
    /// </summary>
    private IList<object> CreateDirectionalCandidates(Edge edge, Direction direction) {
        IList<object> result = new ObjectArrayList();
        double bendPenalty = Configuration.GetLayoutDataProvider().GetEdgeLayoutDescriptor(edge).PenaltySettings.BendPenalty;
        if (direction == Direction.Up) {
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.North, 0.0d));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.East, bendPenalty));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.West, bendPenalty));
        }
        else if (direction == Direction.Right) {
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.East, 0.0d));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.North, bendPenalty));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.South, bendPenalty));
        }
        else if (direction == Direction.Down) {
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.South, 0.0d));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.East, bendPenalty));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.West, bendPenalty));
        }
        else if (direction == Direction.Left) {
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.West, 0.0d));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.North, bendPenalty));
            result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.South, bendPenalty));
        }
        return result;
    }
    /// <summary>
    /// A single candidate at offset (0,0) with Any direction and zero cost.
    /// </summary>
    private static IList<object> CreateAnyDirectionCandidates() {
        ObjectArrayList result = new ObjectArrayList();
        result.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, PortDirections.Any, 0.0d));
        return result;
    }
    /// <summary>
    /// For each node, bundles the incident edges by the group id at that node's end. Each id found
    /// on at least two edge ends is either turned into a port group, when all its regular edges are
    /// short, or made into routing blocks. Blocks that need a hub then get one, and the other
    /// blocks are reversed where needed so their edges leave the owner.
    /// </summary>
    internal static void CollectEdgeBundles(LayoutGraph graph, GroupingSupport groupingSupport, EdgeRouter edgeRouter, PolylineRoutingContext routingContext, IEdgeMap contentEdgeMap) {
        ObjectArrayList createdStates = new ObjectArrayList();
        ObjectArrayList hubStates;
        foreach (Node node in graph.GetNodeArray()) {
            // groupIds keeps the ids in first-seen order, bundles maps each id to its edges, and
            // sharedIds holds the ids met on more than one edge end at this node.
            ObjectArrayList groupIds = new ObjectArrayList();
            HashMap bundles = new HashMap();
            IObjectSet sharedIds = new HashSet();
            IEdgeCursor outEdges = node.GetOutEdgeCursor(null);
            while (outEdges.Ok) {
                Edge edge = outEdges.Edge;
                object sourceId = routingContext.GetGroupId(edge, true);
                if (sourceId != null) {
                    if (!bundles.ContainsKey(sourceId)) {
                        bundles[sourceId] = new EdgeList();
                        groupIds.Add(sourceId);
                    }
                    else {
                        // A second edge with the same id marks the id as shared.
                        sharedIds.TryAdd(sourceId);
                    }
                    ((EdgeList)bundles[sourceId]).Add(edge);
                }
                outEdges.Next();
            }
            IEdgeCursor inEdges = node.GetInEdgeCursor(null);
            while (inEdges.Ok) {
                Edge edge = inEdges.Edge;
                object targetId = routingContext.GetGroupId(edge, false);
                if (targetId != null) {
                    // A self-loop whose two ends carry the same id was already bundled as an
                    // out-edge. Here it only marks the id as shared and is not added twice.
                    if (edge.SelfLoop && targetId.Equals(routingContext.GetGroupId(edge, true))) {
                        sharedIds.TryAdd(targetId);
                    }
                    else {
                        if (!bundles.ContainsKey(targetId)) {
                            bundles[targetId] = new EdgeList();
                            groupIds.Add(targetId);
                        }
                        else {
                            sharedIds.TryAdd(targetId);
                        }
                        ((EdgeList)bundles[targetId]).Add(edge);
                    }
                }
                inEdges.Next();
            }
            IToggleable idIterator = groupIds.GetIterator();
            while (idIterator.IsEnabled()) {
                object groupId = idIterator.GetValue();
                if (sharedIds.Contains(groupId)) {
                    EdgeList bundle = (EdgeList)bundles[groupId];
                    EdgeList regularEdges = new EdgeList();
                    EdgeList contentEdges = new EdgeList();
                    IEdgeCursor bundleCursor = bundle.Edges();
                    while (bundleCursor.Ok) {
                        Edge edge = bundleCursor.Edge;
                        ContentEdgeInfo contentInfo = contentEdgeMap != null ? (ContentEdgeInfo)contentEdgeMap.Get(edge) : null;
                        // Edges whose content info is anchored at this node count as content edges
                        // and form a block of their own, apart from the regular edges with the
                        // same id.
                        if (contentInfo != null && contentInfo.GetAnchorNode() == node) {
                            contentEdges.Add(edge);
                        }
                        else {
                            regularEdges.Add(edge);
                        }
                        bundleCursor.Next();
                    }
                    // Only two or more regular edges are handled. A single regular edge left after
                    // the content edges are split off stays unbundled.
                    if (regularEdges.Count > 1) {
                        // When all ends are close, the group id at each matching end moves to the
                        // port group id. AssignSharedPortCandidates then treats the bundle as a
                        // port group instead of a block.
                        if (AreEndsClose(regularEdges, graph, routingContext)) {
                            IEdgeCursor regularCursor = regularEdges.Edges();
                            while (regularCursor.Ok) {
                                Edge edge = regularCursor.Edge;
                                object sourceId = routingContext.GetGroupId(edge, true);
                                if (groupId.Equals(sourceId)) {
                                    routingContext.SetGroupId(edge, null, true);
                                    routingContext.SetPortGroupId(edge, sourceId, true);
                                }
                                object targetId = routingContext.GetGroupId(edge, false);
                                if (groupId.Equals(targetId)) {
                                    routingContext.SetGroupId(edge, null, false);
                                    routingContext.SetPortGroupId(edge, targetId, false);
                                }
                                regularCursor.Next();
                            }
                        }
                        else {
                            // Regular edges with distant ends become a block keyed by group id,
                            // not by port group.
                            NodeRoutingState regularState = CreateBlock(routingContext, node, regularEdges, false, false, groupId);
                            if (regularState != null) {
                                createdStates.Add(regularState);
                            }
                        }
                    }
                    if (contentEdges.Count > 1) {
                        NodeRoutingState contentState = CreateBlock(routingContext, node, contentEdges, true, false, groupId);
                        if (contentState != null) {
                            createdStates.Add(contentState);
                        }
                    }
                }
            }
        }
        // Hub insertion waits until all nodes are scanned. A block that needs no hub but whose
        // first edge ends at the owner is reversed, so the owner becomes the source of its edges.
        hubStates = new ObjectArrayList();
        IToggleable stateIterator = createdStates.GetIterator();
        while (stateIterator.IsEnabled()) {
            NodeRoutingState state = (NodeRoutingState)stateIterator.GetValue();
            if (NeedsHubNode(state, routingContext, groupingSupport, graph, contentEdgeMap)) {
                hubStates.Add(state);
            }
            else if (IsTarget(state.Edges().FirstEdge(), state.OwnerNode())) {
                ReverseBlock(state, routingContext);
            }
        }
        if (!hubStates.IsEmpty()) {
            // One planner serves every hub insertion, and its node map is released once all of
            // them are done.
            NodeRoutePlanner planner = new NodeRoutePlanner(graph, groupingSupport, edgeRouter);
            IToggleable hubIterator = hubStates.GetIterator();
            while (hubIterator.IsEnabled()) {
                NodeRoutingState state = (NodeRoutingState)hubIterator.GetValue();
                InsertHubNode(graph, edgeRouter, routingContext, state, planner, contentEdgeMap);
            }
            planner.ReleaseNodeMap(graph);
        }
    }
    /// <summary>
    /// True only if, for every edge, the Manhattan distance between the halo boxes of its two ends,
    /// minus the minimum first and last segment lengths, is at most 150. Example: distance 200 with
    /// minimums 30 and 30 gives 140 and passes, while a single edge over the limit fails the whole
    /// bundle. A NaN distance also fails because the comparison is negated.
    /// </summary>
    private static bool AreEndsClose(EdgeList edges, LayoutGraph graph, PolylineRoutingContext routingContext) {
        double maxDistance = 150f;
        IEdgeCursor cursor = edges.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            YRectangle sourceBox = NodeHalo.GetHaloBox(graph, edge.Source);
            YRectangle targetBox = NodeHalo.GetHaloBox(graph, edge.Target);
            double distance = sourceBox.GetManhattanDistance(targetBox);
            EdgeLayoutDescriptor descriptor = routingContext.GetEdgeLayoutDescriptor(edge);
            if (descriptor != null) {
                distance -= descriptor.MinimumFirstSegmentLength;
                distance -= descriptor.MinimumLastSegmentLength;
            }
            if (!(distance <= maxDistance)) {
                return false;
            }
            cursor.Next();
        }
        return true;
    }
    /// <summary>
    /// Reverses each block edge and installs a descriptor copy that matches the new direction. The
    /// copy is taken before the reversal, so ReverseBlockEdge still reads the original values.
    /// </summary>
    private static void ReverseBlock(NodeRoutingState state, PolylineRoutingContext routingContext) {
        IEdgeCursor edges = state.Edges().Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            EdgeLayoutDescriptor descriptorCopy = routingContext.GetEdgeLayoutDescriptor(edge).CreateCopy();
            ReverseBlockEdge(edge, state, descriptorCopy, routingContext);
            routingContext.SetEdgeLayoutDescriptor(edge, descriptorCopy);
            edges.Next();
        }
    }
    /// <summary>
    /// Flips the edge in the routing context, swaps its end marks in its block and in any secondary
    /// block, and exchanges the minimum first and last segment lengths in the copy. It also stores
    /// the intermediate routing points in reverse: P1, P2, P3 become P3, P2, P1, because each point
    /// is added at the front.
    /// </summary>
    private static void ReverseBlockEdge(Edge edge, NodeRoutingState state, EdgeLayoutDescriptor descriptorCopy, PolylineRoutingContext routingContext) {
        routingContext.ReverseEdge(edge);
        state.SwapMarks(edge);
        NodeRoutingState secondaryState = routingContext.GetSecondaryEdgeBlock(edge);
        if (secondaryState != null) {
            secondaryState.SwapMarks(edge);
        }
        EdgeLayoutDescriptor descriptor = routingContext.GetEdgeLayoutDescriptor(edge);
        descriptorCopy.MinimumLastSegmentLength = descriptor.MinimumFirstSegmentLength;
        descriptorCopy.MinimumFirstSegmentLength = descriptor.MinimumLastSegmentLength;
        IList<object> routingPoints = descriptor.IntermediateRoutingPoints;
        if (routingPoints != null && !CollectionExtensions.IsEmptyCollection<object>(routingPoints)) {
            YList reversedPoints = new YList();
            IToggleable iterator = CollectionExtensions.AsIterator<object>(routingPoints);
            while (iterator.IsEnabled()) {
                reversedPoints.AddFirst(iterator.GetValue());
            }
            descriptorCopy.IntermediateRoutingPoints = reversedPoints;
        }
    }
    /// <summary>
    /// A primary block always needs a hub. Otherwise a hub is needed when a group owner has an edge
    /// whose fixed candidates all lie outside the owner's box, or when any edge is a content edge,
    /// is unflagged, repeats a neighbour, meets the owner at the other end than the first edge
    /// does, or belongs to another block. Only flagged edges to distinct neighbours, all on the
    /// same side and all in this block, do without one.
    /// </summary>
    private static bool NeedsHubNode(NodeRoutingState state, PolylineRoutingContext routingContext, GroupingSupport groupingSupport, LayoutGraph graph, IEdgeMap contentEdgeMap) {
        if (state.IsPrimary()) {
            return true;
        }
        Node owner = state.OwnerNode();
        if (groupingSupport.IsGroupNode(owner)) {
            IEdgeCursor groupEdges = state.Edges().Edges();
            while (groupEdges.Ok) {
                if (HasOnlyOutsideFixedCandidates(groupEdges.Edge, owner, graph.GetBoundingBox(owner), routingContext)) {
                    return true;
                }
                groupEdges.Next();
            }
        }
        // The first edge decides whether the owner is expected at the source or at the target of
        // every edge.
        bool atSource = IsSource(state.Edges().FirstEdge(), owner);
        HashSet opposites = new HashSet();
        IEdgeCursor edges = state.Edges().Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            if ((contentEdgeMap != null) && (contentEdgeMap.Get(edge) != null)) {
                return true;
            }
            if (!routingContext.IsEdgeFlagged(edge)) {
                return true;
            }
            Node opposite = edge.Opposite(owner);
            if (!opposites.TryAdd(opposite)) {
                return true;
            }
            if (atSource && !IsSource(edge, owner) || !atSource && !IsTarget(edge, owner)) {
                return true;
            }
            if (routingContext.GetEdgeBlock(edge) != state) {
                return true;
            }
            edges.Next();
        }
        return false;
    }
    /// <summary>
    /// Looks at the fixed candidates at the end of the edge that meets the node. It returns false
    /// when there are none, and true only when DirectContentPathSearchExtension reports every one
    /// of them as outside the bounds.
    /// </summary>
    private static bool HasOnlyOutsideFixedCandidates(Edge edge, Node node, YRectangle bounds, PolylineRoutingContext routingContext) {
        PortAssignment assignment = routingContext.GetEdgeData(edge);
        bool atSource = IsSource(edge, node);
        IList<object> fixedCandidates = assignment.GetFixedCandidates(atSource);
        if (fixedCandidates != null && !CollectionExtensions.IsEmptyCollection<object>(fixedCandidates)) {
            IToggleable iterator = CollectionExtensions.AsIterator<object>(fixedCandidates);
            while (iterator.IsEnabled()) {
                PortCandidate candidate = (PortCandidate)iterator.GetValue();
                if (!DirectContentPathSearchExtension.IsPortCandidateOutside(bounds, assignment, candidate, atSource)) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    private static bool IsSource(Edge edge, Node node) {
        return (edge.Source == node);
    }
    private static bool IsTarget(Edge edge, Node node) {
        return (edge.Target == node);
    }
    /// <summary>
    /// Treats the step as horizontal when the x difference is strictly larger in magnitude, and as
    /// vertical otherwise. It returns 4 for increasing x and 8 for any other horizontal step, 2 for
    /// increasing y and 1 for any other vertical step. Example: (0,0) to (10,3) returns 4, and
    /// (0,0) to (3,3) is a tie that returns 2. The result becomes the hub candidate's direction.
    /// </summary>
    private static sbyte GetDirection(YPoint from, YPoint to) {
        if (Math.Abs((double)(from.Y - to.Y)) < Math.Abs((double)(from.X - to.X))) {
            if (!(from.X < to.X)) {
                return 8;
            }
            return 4;
        }
        if (!(from.Y < to.Y)) {
            return 1;
        }
        return 2;
    }
    /// <summary>
    /// Bundles edges per node by port group id in the same way CollectEdgeBundles does by group id.
    /// For each shared id, the resolver first looks for one candidate that all flagged edges of the
    /// bundle can share. Only when it finds none does the bundle become one or two blocks with a
    /// hub.
    /// </summary>
    internal static void AssignSharedPortCandidates(LayoutGraph graph, GroupingSupport groupingSupport, EdgeRouter edgeRouter, PolylineRoutingContext routingContext, IEdgeMap contentEdgeMap) {
        IDataProvider nodeCandidateSets = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
        PortCandidateResolver resolver = new PortCandidateResolver(edgeRouter, nodeCandidateSets);
        ObjectArrayList hubStates = new ObjectArrayList();
        foreach (Node node in graph.GetNodeArray()) {
            ObjectArrayList groupIds = new ObjectArrayList();
            HashMap bundles = new HashMap();
            IObjectSet sharedIds = new HashSet();
            IEdgeCursor outEdges = node.GetOutEdgeCursor(null);
            while (outEdges.Ok) {
                Edge edge = outEdges.Edge;
                object sourceId = routingContext.GetPortGroupId(edge, true);
                if (sourceId != null) {
                    if (!bundles.ContainsKey(sourceId)) {
                        bundles[sourceId] = new EdgeList();
                        groupIds.Add(sourceId);
                    }
                    else {
                        sharedIds.TryAdd(sourceId);
                    }
                    ((EdgeList)bundles[sourceId]).Add(edge);
                }
                outEdges.Next();
            }
            IEdgeCursor inEdges = node.GetInEdgeCursor(null);
            while (inEdges.Ok) {
                Edge edge = inEdges.Edge;
                object targetId = routingContext.GetPortGroupId(edge, false);
                if (targetId != null) {
                    if (edge.SelfLoop && targetId.Equals(routingContext.GetPortGroupId(edge, true))) {
                        sharedIds.TryAdd(targetId);
                    }
                    else {
                        if (!bundles.ContainsKey(targetId)) {
                            bundles[targetId] = new EdgeList();
                            groupIds.Add(targetId);
                        }
                        else {
                            sharedIds.TryAdd(targetId);
                        }
                        ((EdgeList)bundles[targetId]).Add(edge);
                    }
                }
                inEdges.Next();
            }
            IToggleable idIterator = groupIds.GetIterator();
            while (idIterator.IsEnabled()) {
                object groupId = idIterator.GetValue();
                if (sharedIds.Contains(groupId)) {
                    EdgeList bundle = (EdgeList)bundles[groupId];
                    // The same one-element collection goes to every flagged edge at its end in
                    // this bundle, after the port constraint there is cleared. A self-loop with
                    // the id at both ends gets the candidate at both ends.
                    PortCandidate sharedCandidate = resolver.ResolvePortCandidate(bundle, node, graph, routingContext, groupId);
                    if (sharedCandidate != null) {
                        ICollection<object> sharedCandidates = new YList();
                        sharedCandidates.Add(sharedCandidate);
                        IEdgeCursor bundleCursor = bundle.Edges();
                        while (bundleCursor.Ok) {
                            Edge edge = bundleCursor.Edge;
                            if (routingContext.IsEdgeFlagged(edge)) {
                                // The source end is used only when the edge leaves this node and
                                // its source port group id is this id; in every other case the
                                // target end is used.
                                bool atSource = edge.Source == node && groupId.Equals(routingContext.GetPortGroupId(edge, true));
                                routingContext.SetPortConstraint(edge, null, atSource);
                                routingContext.SetPortCandidates(edge, sharedCandidates, atSource);
                                if (atSource && edge.Target == node && groupId.Equals(routingContext.GetPortGroupId(edge, false))) {
                                    routingContext.SetPortConstraint(edge, null, false);
                                    routingContext.SetPortCandidates(edge, sharedCandidates, false);
                                }
                            }
                            bundleCursor.Next();
                        }
                        continue;
                    }
                    EdgeList regularEdges = new EdgeList();
                    EdgeList contentEdges = new EdgeList();
                    IEdgeCursor splitCursor = bundle.Edges();
                    while (splitCursor.Ok) {
                        Edge edge = splitCursor.Edge;
                        ContentEdgeInfo contentInfo = contentEdgeMap != null ? (ContentEdgeInfo)contentEdgeMap.Get(edge) : null;
                        if (contentInfo != null && contentInfo.GetAnchorNode() == node) {
                            contentEdges.Add(edge);
                        }
                        else {
                            regularEdges.Add(edge);
                        }
                        splitCursor.Next();
                    }
                    // CreateBlock registers a block even for a single edge, but only blocks of two
                    // or more edges are queued for a hub here.
                    NodeRoutingState regularState = CreateBlock(routingContext, node, regularEdges, false, true, groupId);
                    if (regularState != null && regularEdges.Count > 1) {
                        hubStates.Add(regularState);
                    }
                    NodeRoutingState contentState = CreateBlock(routingContext, node, contentEdges, true, true, groupId);
                    if (contentState != null && contentEdges.Count > 1) {
                        hubStates.Add(contentState);
                    }
                }
            }
        }
        if (!hubStates.IsEmpty()) {
            NodeRoutePlanner planner = new NodeRoutePlanner(graph, groupingSupport, edgeRouter);
            IToggleable hubIterator = hubStates.GetIterator();
            while (hubIterator.IsEnabled()) {
                NodeRoutingState state = (NodeRoutingState)hubIterator.GetValue();
                InsertHubNode(graph, edgeRouter, routingContext, state, planner, contentEdgeMap);
            }
            planner.ReleaseNodeMap(graph);
        }
    }
    /// <summary>
    /// Returns null for an empty list or a list without any flagged edge. Otherwise it creates the
    /// state and registers it in the routing context.
    /// </summary>
    private static NodeRoutingState CreateBlock(PolylineRoutingContext routingContext, Node node, EdgeList edges, bool forContentEdges, bool byPortGroup, object groupId) {
        if (edges.IsEmpty()) {
            return null;
        }
        bool hasFlaggedEdge = false;
        IEdgeCursor cursor = edges.Edges();
        while (cursor.Ok) {
            if (routingContext.IsEdgeFlagged(cursor.Edge)) {
                hasFlaggedEdge = true;
                break;
            }
            cursor.Next();
        }
        if (hasFlaggedEdge) {
            NodeRoutingState state = new NodeRoutingState(node, edges, forContentEdges, byPortGroup, groupId, routingContext);
            routingContext.AddBlock(state);
            return state;
        }
        return null;
    }
    /// <summary>
    /// Collects the block edges that are not flagged, in block order. InsertHubNode reads their
    /// existing paths to place the hub.
    /// </summary>
    private static EdgeList GetUnflaggedEdges(NodeRoutingState state, PolylineRoutingContext routingContext) {
        EdgeList result = new EdgeList();
        IEdgeCursor edges = state.Edges().Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            if (!routingContext.IsEdgeFlagged(edge)) {
                result.Add(edge);
            }
            edges.Next();
        }
        return result;
    }
    /// <summary>
    /// Adds a virtual hub node for a block, reconnects the block's flagged edges to the hub, and
    /// links owner and hub with a new hub edge that becomes the block's pending edge. The hub
    /// edge's route points come from the common route of the block's edges. The hub sits at the
    /// last of those points, or where the planner computes when there are none.
    /// </summary>
    private static void InsertHubNode(LayoutGraph graph, EdgeRouter edgeRouter, PolylineRoutingContext routingContext, NodeRoutingState state, NodeRoutePlanner planner, IEdgeMap contentEdgeMap) {
        EdgeList unflaggedEdges = GetUnflaggedEdges(state, routingContext);
        // When no edge is flagged there is nothing left to route and no hub is made.
        if (unflaggedEdges.Count == state.Edges().Count) {
            return;
        }
        IObstaclePartition obstaclePartition = edgeRouter.Partition.Partition;
        DynamicObstacleDecomposition decomposition = obstaclePartition is DynamicObstacleDecomposition ? (DynamicObstacleDecomposition)obstaclePartition : null;
        Node owner = state.OwnerNode();
        EdgeList blockEdges = state.Edges();
        // minSegmentLength becomes the largest minimum segment length over the marked ends of
        // flagged edges. Example: first lengths 10 and 25 at source-marked ends give 25.
        double minSegmentLength = 0.0d;
        IEdgeCursor edges = blockEdges.Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            if (routingContext.IsEdgeFlagged(edge)) {
                EdgeLayoutDescriptor descriptor = routingContext.GetEdgeLayoutDescriptor(edge);
                if (state.IsSourceMarked(edge)) {
                    minSegmentLength = Math.Max(minSegmentLength, descriptor.MinimumFirstSegmentLength);
                }
                if (state.IsTargetMarked(edge)) {
                    minSegmentLength = Math.Max(minSegmentLength, descriptor.MinimumLastSegmentLength);
                }
            }
            edges.Next();
        }
        // The initial code 255 stays unless the nearest-edge branch below sets a direction.
        int hubDirection = 255;
        IList<object> routePoints;
        // Without unflagged edges, the common prefix of the descriptors' intermediate routing
        // points is used. Otherwise the common prefix of the unflagged edges' current paths is
        // used.
        if (unflaggedEdges.IsEmpty()) {
            routePoints = GetCommonPrefix(state, new LayoutDescriptorRouteSource(routingContext));
        }
        else {
            routePoints = new ObjectArrayList();
            IList<object> commonPoints = GetCommonPrefix(state, new PathListRouteSource(graph, routingContext));
            YRectangle contentBounds = GetCommonContentBounds(state, graph, contentEdgeMap);
            // A common path of more than two points, whose first segment is long enough and with
            // no content bounds, is followed for at most min(4, count - 1) points. After two
            // points, it stops at the first point outside the owner box grown by 100 per side.
            // Example: owner (0,0,50,50) gives the search area (-100,-100,250,250).
            if (commonPoints.Count > 2 && !(GetFirstSegmentLength(commonPoints) < minSegmentLength) && contentBounds == null) {
                int maxPoints = Math.Min(4, commonPoints.Count - 1);
                double margin = 100.0d;
                YRectangle ownerBounds = graph.GetBoundingBox(owner);
                YRectangle searchArea = new YRectangle(ownerBounds.X - margin, ownerBounds.Y - margin, (ownerBounds.Width + (2.0d * margin)), (ownerBounds.Height + (2.0d * margin)));
                IToggleable pointIterator = CollectionExtensions.AsIterator<object>(commonPoints);
                while (pointIterator.IsEnabled()) {
                    if (routePoints.Count >= maxPoints) {
                        break;
                    }
                    YPoint point = (YPoint)pointIterator.GetValue();
                    if ((routePoints.Count >= 2 && !searchArea.Contains(point))) {
                        break;
                    }
                    routePoints.Add(point);
                }
            }
            else {
                // Otherwise the unflagged edge whose second point, clamped to the content bounds,
                // lies nearest its first point decides the route. Its first point plus either that
                // target or the midpoint form the route, and the step between them sets
                // hubDirection. The midpoint is used when the path has just two points or content
                // bounds exist.
                double bestDistance = 1.7976931348623157E+308d;
                IEdgeCursor unflaggedCursor = unflaggedEdges.Edges();
                while (unflaggedCursor.Ok) {
                    Edge edge = unflaggedCursor.Edge;
                    YPoint[] points = OrientPoints(edge, state, graph.GetPathList(edge));
                    YPoint target = ClampToRectangle(points[1], contentBounds);
                    double distance = YPoint.Distance(points[0], target);
                    if (distance < bestDistance) {
                        bestDistance = distance;
                        routePoints.Clear();
                        routePoints.Add(points[0]);
                        if (points.Length > 2 && contentBounds == null) {
                            routePoints.Add(target);
                        }
                        else {
                            routePoints.Add(YPoint.MidPoint(points[0], target));
                        }
                        hubDirection = GetDirection(points[0], target);
                    }
                    unflaggedCursor.Next();
                }
            }
        }
        YPoint hubLocation;
        if (CollectionExtensions.IsEmptyCollection<object>(routePoints)) {
            hubLocation = planner.ComputeRoutingPoint(state, graph, routingContext, minSegmentLength);
        }
        else {
            // The shared points are cut from the start of every flagged edge's intermediate
            // routing points before the hub takes the last route point.
            TrimIntermediatePoints(routingContext, state, routePoints);
            hubLocation = (YPoint)CollectionExtensions.TakeAt<object>(routePoints, routePoints.Count - 1);
        }
        Node hub = routingContext.CreateVirtualNode(hubLocation);
        planner.AddNodeObstacle(hub, graph, decomposition);
        state.SetPendingNode(hub);
        // This length is subtracted from each flagged edge's minimum segment at the hub end.
        // Example: a minimum of 30 with a first segment of 20 leaves 10 and attaches the hub
        // candidate, while a first segment of 35 leaves 0 and attaches none.
        double firstSegmentLength = GetFirstSegmentLength(routePoints);
        ICollection<object> hubCandidates = new YList();
        hubCandidates.Add(PortCandidate.CreateCandidate(0.0d, 0.0d, (PortDirections)hubDirection, 0.0d));
        IEdgeCursor blockCursor = blockEdges.Edges();
        while (blockCursor.Ok) {
            Edge edge = blockCursor.Edge;
            if (routingContext.IsEdgeFlagged(edge)) {
                EdgeLayoutDescriptor descriptor = routingContext.GetEdgeLayoutDescriptor(edge);
                EdgeLayoutDescriptor descriptorCopy = descriptor.CreateCopy();
                // Source-marked edges now start at the hub. A self-loop marked at both ends also
                // has its target moved to the hub.
                if (state.IsSourceMarked(edge)) {
                    graph.ChangeEdge(edge, hub, edge.Target);
                    double sourceLength = unflaggedEdges.IsEmpty() ? 0.0d : Math.Max(0.0d, (descriptor.MinimumFirstSegmentLength - firstSegmentLength));
                    descriptorCopy.MinimumFirstSegmentLength = sourceLength;
                    if (sourceLength > 0.0d) {
                        routingContext.SetPortCandidates(edge, (IList<object>)hubCandidates, true);
                    }
                    if (state.IsTargetMarked(edge)) {
                        graph.ChangeEdge(edge, edge.Source, hub);
                        double targetLength = unflaggedEdges.IsEmpty() ? 0.0d : Math.Max(0.0d, (descriptor.MinimumLastSegmentLength - firstSegmentLength));
                        descriptorCopy.MinimumLastSegmentLength = targetLength;
                        if (targetLength > 0.0d) {
                            routingContext.SetPortCandidates(edge, (IList<object>)hubCandidates, false);
                        }
                    }
                }
                else {
                    // A target-marked edge of this block is moved to end at the hub and then
                    // reversed so that it leaves the hub. Its reduced minimum therefore becomes
                    // the first segment length, and the candidate goes on the source end.
                    // Target-marked edges of another block keep their direction.
                    graph.ChangeEdge(edge, edge.Source, hub);
                    double targetLength = unflaggedEdges.IsEmpty() ? 0.0d : Math.Max(0.0d, (descriptor.MinimumLastSegmentLength - firstSegmentLength));
                    if (routingContext.GetEdgeBlock(edge) == state) {
                        ReverseBlockEdge(edge, state, descriptorCopy, routingContext);
                        descriptorCopy.MinimumFirstSegmentLength = targetLength;
                        if (targetLength > 0.0d) {
                            routingContext.SetPortCandidates(edge, (IList<object>)hubCandidates, true);
                        }
                    }
                    else {
                        descriptorCopy.MinimumLastSegmentLength = targetLength;
                        if (targetLength > 0.0d) {
                            routingContext.SetPortCandidates(edge, (IList<object>)hubCandidates, false);
                        }
                    }
                }
                routingContext.SetEdgeLayoutDescriptor(edge, descriptorCopy);
            }
            blockCursor.Next();
        }
        // The hub edge runs from owner to hub. Without unflagged edges it is flagged for routing
        // and gets a descriptor below. Otherwise it stays unflagged and takes the route points
        // plus the hub centre as its path.
        Edge hubEdge = routingContext.CreateEdge(owner, hub);
        if (unflaggedEdges.IsEmpty()) {
            routingContext.SetEdgeFlag(hubEdge, true);
        }
        else {
            routingContext.SetEdgeFlag(hubEdge, false);
            YList hubPath = new YList(routePoints);
            hubPath.Add(graph.GetCenter(hub));
            graph.SetPath(hubEdge, hubPath);
        }
        state.SetPendingEdge(hubEdge);
        routingContext.SetEdgeBlock(hubEdge, state);
        if (unflaggedEdges.IsEmpty()) {
            // The descriptor is copied from the first block edge, with minimum first segment
            // minSegmentLength and fixed penalties. It is restricted to monotonic paths in both
            // axes when there are no route points to follow.
            EdgeLayoutDescriptor hubDescriptor = edgeRouter.GetEdgeLayoutDescriptor(blockEdges.FirstEdge()).CreateCopy();
            hubDescriptor.MinimumFirstSegmentLength = minSegmentLength;
            hubDescriptor.DirectGroupContentEdgeRouting = state.IsPrimary();
            double bendPenalty = 10.0d;
            hubDescriptor.PenaltySettings.BendPenalty = bendPenalty;
            hubDescriptor.PenaltySettings.MinimumFirstLastSegmentLengthPenalty = 5f;
            if (CollectionExtensions.IsEmptyCollection<object>(routePoints)) {
                hubDescriptor.IntermediateRoutingPoints = null;
                hubDescriptor.MonotonicPathRestriction = MonotonicPathRestriction.Both;
            }
            else {
                hubDescriptor.IntermediateRoutingPoints = routePoints;
            }
            routingContext.SetEdgeLayoutDescriptor(hubEdge, hubDescriptor);
            // For a primary block, the hub edge takes over the content role, anchored at the
            // owner, and the block's own edges lose their content info.
            if (state.IsPrimary()) {
                contentEdgeMap.Set(hubEdge, new ContentEdgeInfo(owner));
                IEdgeCursor contentCursor = state.Edges().Edges();
                while (contentCursor.Ok) {
                    contentEdgeMap.Set(contentCursor.Edge, null);
                    contentCursor.Next();
                }
            }
        }
    }
    /// <summary>
    /// Distance between the first two points, or 0 when there are fewer than two.
    /// </summary>
    private static double GetFirstSegmentLength(IList<object> points) {
        if (points.Count < 2) {
            return 0.0d;
        }
        YPoint first = (YPoint)points[0];
        YPoint second = (YPoint)points[1];
        return YPoint.Distance(first, second);
    }
    /// <summary>
    /// Moves a point outside the rectangle onto the nearest border value in each axis. A null
    /// rectangle, or a point inside it, leaves the point as it is. Example: rectangle (0,0,10,10)
    /// and point (15,-3) give (10,0).
    /// </summary>
    private static YPoint ClampToRectangle(YPoint point, YRectangle rectangle) {
        if (rectangle != null && !rectangle.Contains(point)) {
            double x = point.X;
            if (x < rectangle.X) {
                x = rectangle.X;
            }
            else if (x > rectangle.X + rectangle.Width) {
                x = rectangle.X + rectangle.Width;
            }
            double y = point.Y;
            if (y < rectangle.Y) {
                y = rectangle.Y;
            }
            else if (y > rectangle.Y + rectangle.Height) {
                y = rectangle.Y + rectangle.Height;
            }
            return new YPoint(x, y);
        }
        return point;
    }
    /// <summary>
    /// Returns null when the graph has no provider for group node insets.
    /// </summary>
    private static Insets GetGroupInsets(Node node, LayoutGraph graph) {
        IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
        if (insetsProvider == null) {
            return null;
        }
        return (Insets)insetsProvider.Get(node);
    }
    /// <summary>
    /// Shrinks the bounding box by the group insets. Example: bounds (0,0,100,80) with insets left
    /// 5, top 20, right 5 and bottom 5 give (5,20,90,55).
    /// </summary>
    private static YRectangle GetInnerBounds(Node node, LayoutGraph graph) {
        YRectangle bounds = graph.GetBoundingBox(node);
        Insets insets = GetGroupInsets(node, graph);
        if (insets == null) {
            return bounds;
        }
        return new YRectangle(bounds.OriginX + insets.left, bounds.OriginY + insets.Top, (bounds.WidthValue - insets.left) - insets.right, (bounds.HeightValue - insets.Top) - insets.bottom);
    }
    /// <summary>
    /// For a non-primary block, intersects the inner bounds of the anchor nodes of all its content
    /// edges. It returns null for a primary block, without a provider, or with no content edge.
    /// Example: (0,0,100,100) and (50,20,100,100) intersect to (50,20,50,80).
    /// </summary>
    private static YRectangle GetCommonContentBounds(NodeRoutingState state, LayoutGraph graph, IDataProvider contentEdgeProvider) {
        if (!state.IsPrimary() && contentEdgeProvider != null) {
            double minX = double.MinValue;
            double maxX = double.MaxValue;
            double minY = double.MinValue;
            double maxY = double.MaxValue;
            IEdgeCursor edges = state.Edges().Edges();
            while (edges.Ok) {
                Edge edge = edges.Edge;
                ContentEdgeInfo contentInfo = (ContentEdgeInfo)contentEdgeProvider.Get(edge);
                if (contentInfo != null) {
                    YRectangle innerBounds = GetInnerBounds(contentInfo.GetAnchorNode(), graph);
                    minX = Math.Max(minX, innerBounds.X);
                    minY = Math.Max(minY, innerBounds.Y);
                    maxX = Math.Min(maxX, innerBounds.X + innerBounds.Width);
                    maxY = Math.Min(maxY, innerBounds.Y + innerBounds.Height);
                }
                edges.Next();
            }
            if (minX > double.MinValue) {
                return new YRectangle(minX, minY, (maxX - minX), (maxY - minY));
            }
            return null;
        }
        return null;
    }
    /// <summary>
    /// For each flagged edge with intermediate routing points, drops the first sharedPoints.Count
    /// points in owner-first order and stores the rest in a descriptor copy. Example: two shared
    /// points and five routing points leave three.
    /// </summary>
    private static void TrimIntermediatePoints(PolylineRoutingContext routingContext, NodeRoutingState state, IList<object> sharedPoints) {
        EdgeList blockEdges = state.Edges();
        IEdgeCursor edges = blockEdges.Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            if (routingContext.IsEdgeFlagged(edge)) {
                EdgeLayoutDescriptor descriptor = routingContext.GetEdgeLayoutDescriptor(edge);
                IList<object> routingPoints = descriptor.IntermediateRoutingPoints;
                if (routingPoints != null && !CollectionExtensions.IsEmptyCollection<object>(routingPoints)) {
                    YPoint[] points = OrientPoints(edge, state, routingPoints);
                    ObjectArrayList remainingPoints = new ObjectArrayList();
                    if (edge.Source == state.OwnerNode()) {
                        for (int i = sharedPoints.Count; i < points.Length; i++) {
                            remainingPoints.Add(points[i]);
                        }
                    }
                    else {
                        // For edges that do not leave the owner, the oriented array is read
                        // backwards, from its end down to the shared count.
                        for (int i = points.Length - 1; i >= sharedPoints.Count; i--) {
                            remainingPoints.Add(points[i]);
                        }
                    }
                    EdgeLayoutDescriptor descriptorCopy = descriptor.CreateCopy();
                    descriptorCopy.IntermediateRoutingPoints = remainingPoints;
                    routingContext.SetEdgeLayoutDescriptor(edge, descriptorCopy);
                }
            }
            edges.Next();
        }
    }
    /// <summary>
    /// Returns the longest run of points, counted from the owner end, that all accepted edges of
    /// the block share within Epsilon. An accepted edge without points, or a mismatch at the very
    /// first point, makes the result empty. Example: (0,0),(0,10),(5,10) and (0,0),(0,10),(8,10)
    /// share the first two points.
    /// </summary>
    private static IList<object> GetCommonPrefix(NodeRoutingState state, IEdgeRouteSource routeSource) {
        ObjectArrayList prefix = new ObjectArrayList();
        IEdgeCursor edges = state.Edges().Edges();
        while (edges.Ok) {
            Edge edge = edges.Edge;
            if (routeSource.Accepts(edge)) {
                IList<object> routingPoints = routeSource.GetRoutingPoints(edge);
                if (routingPoints != null && !CollectionExtensions.IsEmptyCollection<object>(routingPoints)) {
                    YPoint[] points = OrientPoints(edge, state, routingPoints);
                    if (prefix.IsEmpty()) {
                        for (int i = 0; i < points.Length; i++) {
                            prefix.Add(points[i]);
                        }
                    }
                    else {
                        // Positions from the first mismatch onward, or beyond this edge's length,
                        // are set to null, so later edges are compared only with the surviving
                        // head.
                        for (int i = 0; i < prefix.Count; i++) {
                            YPoint point = (YPoint)prefix[i];
                            if (point == null || (i <= points.Length - 1 && AreClose(point, points[i]))) {
                                continue;
                            }
                            for (int j = i; j < prefix.Count; j++) {
                                prefix[j] = null;
                            }
                            break;
                        }
                    }
                    if (!prefix.IsEmpty() && (prefix[0] == null)) {
                        prefix.Clear();
                        break;
                    }
                }
                else {
                    prefix.Clear();
                    break;
                }
            }
            edges.Next();
            continue;
        }
        // Each null slot left by the mismatch marking is passed to Toggle on the iterator before
        // the prefix is returned.
        if (!prefix.IsEmpty()) {
            IToggleable iterator = prefix.GetIterator();
            while (iterator.IsEnabled()) {
                if (iterator.GetValue() == null) {
                    iterator.Toggle();
                }
            }
        }
        return prefix;
    }
    /// <summary>
    /// Copies the points into an array, keeping their order when the block marks the edge's source
    /// and reversing it otherwise, so index 0 is at the marked end.
    /// </summary>
    private static YPoint[] OrientPoints(Edge edge, NodeRoutingState state, IList<object> points) {
        YPoint[] result = new YPoint[points.Count];
        bool forward;
        int index = (forward = state.IsSourceMarked(edge)) ? 0 : (points.Count - 1);
        IToggleable iterator = CollectionExtensions.AsIterator<object>(points);
        while (iterator.IsEnabled()) {
            result[index] = (YPoint)iterator.GetValue();
            if (forward) {
                index++;
                continue;
            }
            index--;
        }
        return result;
    }
    private static bool AreClose(YPoint first, YPoint second) {
        return ((Math.Abs((double)(first.X - second.X)) < Epsilon) && Math.Abs((double)(first.Y - second.Y)) < Epsilon);
    }
    /// <summary>
    /// After routing, folds each hub back into its owner. Every other edge at the hub gets the hub
    /// edge's path joined to its own and is reconnected to the owner, then the hub node is removed.
    /// </summary>
    internal static void RemoveBundleHubNodes(LayoutGraph graph, PolylineRoutingContext routingContext) {
        if (!routingContext.HasBlocks()) {
            return;
        }
        IToggleable blocks = CollectionExtensions.AsIterator<object>(routingContext.GetBlocks());
        while (blocks.IsEnabled()) {
            NodeRoutingState state = (NodeRoutingState)blocks.GetValue();
            if (state.HasPendingNode()) {
                Node owner = state.OwnerNode();
                Node hub = state.PendingNode();
                Edge hubEdge = state.PendingEdge();
                YList hubPath = graph.GetPathList(hubEdge);
                // The hub's edges are first copied into a new EdgeList, because ChangeEdge moves
                // them off the hub while the loop runs.
                IEdgeCursor hubEdges = new EdgeList(hub.GetEdgeCursor()).Edges();
                while (hubEdges.Ok) {
                    Edge edge = hubEdges.Edge;
                    if (edge != hubEdge) {
                        YList edgePath = graph.GetPathList(edge);
                        // An edge leaving the hub gets the hub path followed by its own path. An
                        // edge entering the hub gets the hub path appended in reverse, so its path
                        // ends at the owner.
                        if (edge.Source == hub) {
                            YList joinedPath = new YList(hubPath);
                            joinedPath.Splice(edgePath);
                            graph.ChangeEdge(edge, owner, edge.Target);
                            graph.SetPath(edge, joinedPath);
                        }
                        else {
                            for (ListCell cell = hubPath.LastCell; cell != null; cell = cell.Pred()) {
                                edgePath.Add(cell.Info);
                            }
                            graph.ChangeEdge(edge, edge.Source, owner);
                            graph.SetPath(edge, edgePath);
                        }
                    }
                    hubEdges.Next();
                }
                graph.RemoveNode(hub);
            }
        }
    }
    /// <summary>
    /// Reads each edge's intermediate routing points from its layout descriptor and accepts every
    /// edge. An edge without a descriptor yields null.
    /// </summary>
    private class LayoutDescriptorRouteSource : IEdgeRouteSource {
        private readonly PolylineRoutingContext routingContext;

        internal LayoutDescriptorRouteSource(PolylineRoutingContext routingContext) {
            this.routingContext = routingContext;
        }

        public virtual IList<object> GetRoutingPoints(Edge edge) {
            EdgeLayoutDescriptor descriptor = this.routingContext.GetEdgeLayoutDescriptor(edge);
            if (descriptor != null) {
                return descriptor.IntermediateRoutingPoints;
            }
            return null;
        }

        public virtual bool Accepts(Edge edge) {
            return true;
        }
    }

    /// <summary>
    /// Reads each edge's current path from the graph and accepts only unflagged edges.
    /// </summary>
    private class PathListRouteSource : IEdgeRouteSource {
        private readonly LayoutGraph graph;
        private readonly PolylineRoutingContext routingContext;

        internal PathListRouteSource(LayoutGraph graph, PolylineRoutingContext routingContext) {
            this.graph = graph;
            this.routingContext = routingContext;
        }

        public virtual IList<object> GetRoutingPoints(Edge edge) {
            return this.graph.GetPathList(edge);
        }

        public virtual bool Accepts(Edge edge) {
            return !this.routingContext.IsEdgeFlagged(edge);
        }
    }

    /// <summary>
    /// Pairs a block edge with its path while PartitionSharedSegments groups the edges.
    /// </summary>
    private class EdgePathPair {
        internal Edge PairedEdge;
        internal Path PairedPath;

        internal EdgePathPair(Edge edge, Path path) {
            this.PairedEdge = edge;
            this.PairedPath = path;
        }
    }

    /// <summary>
    /// Supplies the points that GetCommonPrefix compares and decides which edges take part.
    /// </summary>
    private interface IEdgeRouteSource {
        IList<object> GetRoutingPoints(Edge edge);

        bool Accepts(Edge edge);
    }
}
