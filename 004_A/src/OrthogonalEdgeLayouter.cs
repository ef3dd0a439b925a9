/*
 * Runs a phased edge placement over a PlanarizedEmbedding: callers set the embedding, the
 * EmbeddingTracker and the edge and node maps through the setters, call Start, and later call
 * Finish. Start handles edgeless graphs and trees directly. Otherwise it hides pendant chains,
 * collapses parallel edges, computes an UpwardOrientation, routes the pending oriented edges with
 * EdgeRouteBuilder, reinserts the hidden leaves, and routes the plain edges with a BudgetedRouter
 * given the time left. A fixedEdges map marks orientation edges across these phases. The tracker's
 * side values (0, 1, 2) and its per-node first incoming and first outgoing edges are rewritten at
 * several steps. Finish restores the layout and removes the edges Start created.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using Comparers = zaldaNia.Algorithms.Util.Comparers;
using Maps = zaldaNia.Algorithms.Util.Maps;
using Trees = zaldaNia.Algorithms.Trees;

/// <summary>
/// Start fills the phase durations, reinsertCount and insertedEdgeCount, which the getters expose
/// afterwards.
/// </summary>
internal class OrthogonalEdgeLayouter : IResettable, ITimeLimitedStep, IStartable
{
    public virtual long GetTimeLimitTicks()
    {
        return timeLimit;
    }

    public virtual void SetTimeLimit(long value)
    {
        this.timeLimit = value;
    }

    public virtual void SetTarget(PlanarizedEmbedding embedding)
    {
        this.embedding = embedding;
    }

    public virtual void SetUseFallbackSwap(bool useFallbackSwap)
    {
        this.useFallbackSwap = useFallbackSwap;
    }

    public virtual int GetMaxPasses()
    {
        return this.maxPasses;
    }

    public virtual void SetMaxPasses(int maxPasses)
    {
        this.maxPasses = maxPasses;
    }

    public virtual bool GetEnforceBudget()
    {
        return this.enforceBudget;
    }

    public virtual void SetEnforceBudget(bool enforceBudget)
    {
        this.enforceBudget = enforceBudget;
    }

    public virtual int GetIterationLimit()
    {
        return this.iterationLimit;
    }

    public virtual void SetIterationLimit(int iterationLimit)
    {
        this.iterationLimit = iterationLimit;
    }

    /// <summary>
    /// Start uses the tracker without a null check, so this must be called before Start.
    /// </summary>
    public virtual void SetStartPoint(EmbeddingTracker tracker)
    {
        this.tracker = tracker;
    }

    public virtual void SetEdgeKindMap(IEdgeMap edgeKindMap)
    {
        this.edgeKindMap = edgeKindMap;
    }

    public virtual void SetNodeRankMap(INodeMap nodeRankMap)
    {
        this.nodeRankMap = nodeRankMap;
    }

    public virtual void SetFlowEdgeMap(IEdgeMap flowEdgeMap)
    {
        this.flowEdgeMap = flowEdgeMap;
    }

    public virtual void SetEdgeMarkMap(IEdgeMap edgeMarkMap)
    {
        this.edgeMarkMap = edgeMarkMap;
    }

    public virtual void SetEdgeLinkMap(IEdgeMap edgeLinkMap)
    {
        this.edgeLinkMap = edgeLinkMap;
    }

    public virtual int GetPhaseOneDuration()
    {
        return this.phaseOneDuration;
    }

    public virtual int GetPhaseTwoDuration()
    {
        return this.phaseTwoDuration;
    }

    public virtual int GetPhaseThreeDuration()
    {
        return this.phaseThreeDuration;
    }

    public virtual int GetReinsertCount()
    {
        return this.reinsertCount;
    }

    public virtual int GetInsertedEdgeCount()
    {
        return this.insertedEdgeCount;
    }

    public virtual void Start()
    {
        // Only the embedding is checked; the tracker and the maps are used as they were set.
        if (this.embedding == null)
        {
            throw new System.Exception("Forgot to set PlanarInformation!");
        }

        this.tracker.SetOwnerEmbedding(this.embedding);

        Graph graph = this.embedding.Graph();
        // The start time feeds HasTimeLeft and the remaining budget handed to the BudgetedRouter.
        this.startTime = LangSupport.GetFixedTimeMillis();

        this.abortHandler = AbortHandler.GetFromGraph(graph);
        // Shared "fixed" flags for orientation edges; every return path below disposes this map.
        IEdgeMap fixedEdges = graph.CreateEdgeMap();
        IDataProvider sideProvider = this.tracker.GetSideProvider();
        LayoutSession session = new LayoutSession(this.embedding);
        session.Begin();
        EdgeList unassignedEdges = new EdgeList();
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        // Side-0 edges are captured before any step changes sides; they are used only by the
        // optional ImproveRoutes pass.
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;

            if (this.tracker.GetSide(edge) == 0)
            {
                unassignedEdges.Add(edge);
            }

            edgeCursor.Next();
        }

        // With no edges there is nothing to orient, so the first face from the face cursor becomes
        // the outer face.
        if (graph.EdgeCount == 0)
        {
            session.End();
            this.embedding.OuterFace(this.embedding.GetFaceCursor().Face());
            graph.DisposeEdgeMap(fixedEdges);
            return;
        }

        // Trees skip orientation and routing and get their first edges from LayoutTree alone.
        if (Trees.IsTree(graph))
        {
            this.LayoutTree(graph, this.tracker);
            session.End();
            graph.DisposeEdgeMap(fixedEdges);
            return;
        }

        LayoutGraphHider hider = new LayoutGraphHider(graph);

        NodeList leaves = OrthogonalEdgeLayouter.CollectLeaves(graph);

        // Only leaves whose single edge has side 1 are hidden; other leaves are popped and stay in
        // the graph. A neighbor whose degree drops to 1 is queued, so a side-1 chain a-b-c hanging
        // off the core is peeled one node at a time: a, then b, then c.
        NodeList hiddenLeaves = new NodeList();
        while (!leaves.IsEmpty())
        {
            Node leaf = leaves.PopNode();

            Edge leafEdge = leaf.GetEdgeCursor().Edge;

            if (this.tracker.GetSide(leafEdge) == 1)
            {
                hiddenLeaves.Add(leaf);

                Node neighbor = leafEdge.Opposite(leaf);

                hider.Hide(leaf);

                if (neighbor.Degree == 1)
                {
                    leaves.Add(neighbor);
                }
            }
        }

        // Parallel edges are collapsed before orientation; the same collapser later receives the
        // oriented edges split into plain and pending lists.
        EdgeCollapser collapser = new EdgeCollapser(graph, sideProvider, this.edgeKindMap);
        collapser.CollapseParallelEdges();

        this.timer.Reset();

        IEdgeList orientation;

        // Both branches build an UpwardOrientation; only with time left do enforceBudget and
        // iterationLimit apply, otherwise randomization is turned off and the default iteration
        // count is kept.
        if (this.HasTimeLeft(graph))
        {
            orientation = new UpwardOrientation();
            ((UpwardOrientation)orientation).Randomized = this.enforceBudget;
            ((UpwardOrientation)orientation).Iterations = this.iterationLimit;
        }
        else
        {
            orientation = new UpwardOrientation();
            ((UpwardOrientation)orientation).Randomized = false;
        }

        orientation.SetEndPoint(this.tracker);
        orientation.SetEdgeMap(this.edgeKindMap);
        orientation.Attach(this.embedding);

        // The timer was reset just before, so phase one measures the orientation alone.
        this.phaseOneDuration = (int)this.timer.Elapsed();

        // Oriented edges whose side-provider value is 0 go to the plain list for the
        // BudgetedRouter; all others are pending and go through EdgeRouteBuilder.
        EdgeList plainEdges = new EdgeList();
        EdgeList pendingEdges = new EdgeList();
        IEdgeCursor orientedCursor = orientation.GetEdges().Edges();
        while (orientedCursor.Ok)
        {
            Edge orientedEdge = orientedCursor.Edge;

            if (sideProvider.GetInt(orientedEdge) == 0)
            {
                plainEdges.Add(orientedEdge);
            }
            else
            {
                pendingEdges.Add(orientedEdge);
            }

            orientedCursor.Next();
        }

        collapser.SplitEdges(this.embedding, plainEdges, pendingEdges);
        collapser.ReleaseEdgeMap();

        // Each orientation edge and its linked edge are flagged, so both directions count as
        // fixed.
        EdgeList orientationEdges = orientation.GetEdgeList();
        IEdgeCursor fixedCursor = orientationEdges.Edges();
        while (fixedCursor.Ok)
        {
            fixedEdges.SetBool(fixedCursor.Edge, true);
            fixedEdges.SetBool(this.embedding.GetLinkedEdge(fixedCursor.Edge), true);
            fixedCursor.Next();
        }

        // The listener stays registered for the rest of Start and is removed at its end.
        IEdgeRouter router = new EdgeFlagCopier(this.embedding, this.edgeKindMap, this.edgeMarkMap, fixedEdges, this.flowEdgeMap, this.edgeLinkMap);
        this.embedding.AddListener(router);

        Node lastNode = orientation.GetLastNode();
        Node firstNode = orientation.GetFirstNode();

        // Phase two runs from here through budgeted routing, covering route building, leaf
        // reinsertion and triple creation.
        this.timer.Reset();

        EdgeRouteBuilder routeBuilder = new EdgeRouteBuilder(this.embedding, this.tracker, firstNode, lastNode);
        routeBuilder.SetHeavyEdges(this.edgeKindMap);
        routeBuilder.SetFixedEdges(fixedEdges);

        // The count is taken before routing begins.
        this.reinsertCount = pendingEdges.Count;

        while (!pendingEdges.IsEmpty())
        {
            // The abort handler is checked before each pending edge is routed.
            this.abortHandler.Check();
            Edge pendingEdge = (Edge)pendingEdges.Pop();
            routeBuilder.RouteEdge(pendingEdge, pendingEdges, orientationEdges);
        }

        // First edges are fixed up before the leaves return; ReinsertLeaves then sets first
        // pointers for the leaf edges itself.
        OrientNodeEdges(this.tracker, fixedEdges, firstNode, lastNode);
        this.ReinsertLeaves(hiddenLeaves, hider);
        TripleEdgeBuilder tripleBuilder = new TripleEdgeBuilder(this.nodeRankMap, this.tracker, this.flowEdgeMap);
        tripleBuilder.CollectTriples(this.embedding);

        session.End();

        // After the session ends, sides of the orientation edges and their segments are cleared,
        // and each node's first pointers are searched again.
        this.ResetFirstEdges(orientation.GetEdgeCursor());

        this.createdEdges = tripleBuilder.CreateMissingEdges(this.embedding);

        long now = LangSupport.GetFixedTimeMillis();
        // With the default limit of long.MaxValue, elapsed time is subtracted from it. With a 5000
        // ms limit and 1200 ms elapsed, 3800 ms go to the router; the value is negative once the
        // limit is exceeded.
        long remaining = (this.timeLimit - (now - this.startTime));

        BudgetedRouter budgetedRouter = new BudgetedRouter(this.embedding, remaining);
        IEdgeMap costMap = new EdgeCostMap(fixedEdges, this.embedding);
        budgetedRouter.SetCostMap(costMap);
        budgetedRouter.RouteEdges(plainEdges);

        this.insertedEdgeCount = plainEdges.Count;
        this.phaseTwoDuration = (int)this.timer.Elapsed();

        this.timer.Reset();

        // Phase three runs only when time remains and the fallback swap is enabled.
        if (this.HasTimeLeft(graph) && this.useFallbackSwap)
        {
            budgetedRouter.ImproveRoutes(this.maxPasses, unassignedEdges);
        }

        this.phaseThreeDuration = (int)this.timer.Elapsed();

        this.embedding.Triangulate();

        // Orientation edges are restored after triangulation, before the fixed map is disposed.
        this.RestoreRoutedEdges(orientationEdges, fixedEdges);
        graph.DisposeEdgeMap(fixedEdges);
        this.embedding.RemoveListener(router);
    }

    private void ReinsertLeaves(NodeList leaves, LayoutGraphHider hider)
    {
        // Leaves were hidden outward-in along each chain, so reversing restores nodes nearest the
        // core first; each node's neighbor is then already back in the graph when the node is
        // unhidden.
        leaves.Reverse();
        INodeCursor nodeCursor = leaves.Nodes();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;

            hider.UnhideNode(node, true);

            Edge edge = node.GetEdgeCursor().Edge;
            // A restored leaf has exactly one edge; its direction decides which side of the
            // neighbor it joins.
            bool outgoing = edge.Source == node;
            Node neighbor = outgoing ? edge.Target : edge.Source;

            if (outgoing)
            {
                this.tracker.SetFirstOutgoing(node, edge);

                Edge firstIncoming = this.tracker.GetFirstIncoming(neighbor);
                Edge firstOutgoing = this.tracker.GetFirstOutgoing(neighbor);

                // The bridge face is attached next to the neighbor's first incoming edge. Failing
                // that, it goes after the edge preceding its first outgoing edge, or into a new
                // face when the neighbor has neither. In the last two cases the new edge becomes
                // the neighbor's first incoming.
                if (firstIncoming != null)
                {
                    this.embedding.CreateBridgeFace(edge, null, this.embedding.GetLinkedEdge(firstIncoming));
                }
                else if (firstOutgoing != null)
                {
                    Edge previous = this.embedding.GetPrevEdgeAroundNode(firstOutgoing);
                    this.embedding.CreateBridgeFace(edge, null, this.embedding.GetLinkedEdge(previous));
                    this.tracker.SetFirstIncoming(neighbor, this.embedding.GetLinkedEdge(edge));
                }
                else
                {
                    this.embedding.CreateFaceForEdge(edge);
                    this.tracker.SetFirstIncoming(neighbor, this.embedding.GetLinkedEdge(edge));
                }
            }
            else
            {
                Edge firstOutgoing = this.tracker.GetFirstOutgoing(neighbor);
                Edge firstIncoming = this.tracker.GetFirstIncoming(neighbor);

                // Mirror of the outgoing case: anchor on the neighbor's first outgoing edge, else
                // the edge before its first incoming, else a new face, setting the neighbor's
                // first outgoing where it was missing.
                if (firstOutgoing != null)
                {
                    this.embedding.CreateBridgeFace(edge, this.embedding.GetLinkedEdge(firstOutgoing), null);
                }
                else if (firstIncoming != null)
                {
                    Edge previous = this.embedding.GetPrevEdgeAroundNode(firstIncoming);
                    this.embedding.CreateBridgeFace(edge, this.embedding.GetLinkedEdge(previous), null);
                    this.tracker.SetFirstOutgoing(neighbor, edge);
                }
                else
                {
                    this.embedding.CreateFaceForEdge(edge);
                    this.tracker.SetFirstOutgoing(neighbor, edge);
                }

                this.tracker.SetFirstIncoming(node, this.embedding.GetLinkedEdge(edge));
            }

            // The linked (reverse) edge of every reinserted leaf edge is marked with side 2.
            this.tracker.SetSide(this.embedding.GetLinkedEdge(edge), 2);

            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Returns every node of degree 1 in node-cursor order; an empty list if there are none.
    /// </summary>
    private static NodeList CollectLeaves(Graph graph)
    {
        NodeList nodeList = new NodeList();
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;

            if (node.Degree == 1)
            {
                nodeList.Add(node);
            }

            nodeCursor.Next();
        }

        return nodeList;
    }

    private bool HasTimeLeft(Graph graph)
    {
        // An abort request counts as no time left.
        if (this.abortHandler.Check())
        {
            return false;
        }

        // Graphs with fewer than 20 edges are never time-limited. The long.MaxValue limit means
        // unlimited and skips the clock read.
        if (graph.EdgeCount >= 20)
        {
            if (this.timeLimit == 9223372036854775807L)
            {
                return true;
            }

            long now = LangSupport.GetFixedTimeMillis();
            return this.timeLimit > (now - this.startTime);
        }

        return true;
    }

    /// <summary>
    /// Maps side 1 to 0, side 0 to 1 and any other side to 2, so sorting puts side-1 edges first,
    /// then side-0 edges, then the rest.
    /// </summary>
    private static int GetSortRank(Edge edge, EmbeddingTracker sideTracker)
    {
        int side = sideTracker.GetSide(edge);
        if (side == 0)
        {
            return 1;
        }

        if (side == 1)
        {
            return 0;
        }

        return 2;
    }

    private void LayoutTree(Graph graph, EmbeddingTracker sideTracker)
    {
        PlanarizedEmbedding ownerEmbedding = sideTracker.GetOwnerEmbedding();

        // Each tree edge gets a mirror edge whose side is the flip of the original's.
        foreach (Edge edge in graph.GetEdgeArray())
        {
            Edge mirror = ownerEmbedding.CreateMirrorEdge(edge);
            int side = sideTracker.GetSide(edge);
            sideTracker.SetSide(mirror, EmbeddingTracker.FlipSide(side));
        }

        IEdgeMap ranks = Maps.CreateHashedEdgeMap();
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;

            IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
            while (outEdgeCursor.Ok)
            {
                Edge edge = outEdgeCursor.Edge;
                ranks.SetInt(edge, OrthogonalEdgeLayouter.GetSortRank(edge, sideTracker));
                outEdgeCursor.Next();
            }

            // Out edges are stable-ordered by rank. The first rank-0 edge becomes the first
            // outgoing edge, and the first rank-2 edge becomes the first incoming edge and ends
            // the scan.
            node.SortOutEdges(new OrthogonalEdgeLayouter.EdgeRankComparer(ranks));

            bool outgoingSet = false;

            IEdgeCursor sortedCursor = node.GetOutEdgeCursor(null);
            while (sortedCursor.Ok)
            {
                Edge sortedEdge = sortedCursor.Edge;

                if (ranks.GetInt(sortedEdge) == 0 && !outgoingSet)
                {
                    sideTracker.SetFirstOutgoing(node, sortedEdge);
                    outgoingSet = true;
                }
                else if (ranks.GetInt(sortedEdge) == 2)
                {
                    sideTracker.SetFirstIncoming(node, sortedEdge);
                    break;
                }

                sortedCursor.Next();
            }

            nodeCursor.Next();
        }

        // Faces are traced only after all nodes are sorted; the first face becomes the outer face.
        ownerEmbedding.TraceFaces();
        ownerEmbedding.OuterFace(ownerEmbedding.GetFaceCursor().Face());
    }

    /// <summary>
    /// Skips firstNode and lastNode for the boundary search. For other nodes it cycles past side-0
    /// edges to the first sided edge, then to the first edge of the opposite side, then back to the
    /// first side. With cyclic sides [1,1,2,2] starting at index 0, firstSide is 1: index 2 becomes
    /// first incoming and index 0 becomes first outgoing. So each pointer marks where its run
    /// starts.
    /// </summary>
    public virtual void OrientNodeEdges(EmbeddingTracker sideTracker, IEdgeMap fixedEdges, Node firstNode, Node lastNode)
    {
        Graph graph = this.embedding.Graph();
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;

            if (!firstNode.Equals(node) && !lastNode.Equals(node))
            {
                IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
                while (outEdgeCursor.Ok)
                {
                    if (sideTracker.GetSide(outEdgeCursor.Edge) != 0)
                    {
                        break;
                    }

                    outEdgeCursor.CyclicNext();
                }

                int firstSide = sideTracker.GetSide(outEdgeCursor.Edge);
                int otherSide;
                // Any first side other than 2 is treated as the outgoing side, making 2 the side
                // to look for next.
                if (firstSide == 2)
                {
                    otherSide = 1;
                }
                else
                {
                    otherSide = 2;
                }

                while (outEdgeCursor.Ok)
                {
                    if (sideTracker.GetSide(outEdgeCursor.Edge) == otherSide)
                    {
                        break;
                    }

                    outEdgeCursor.CyclicNext();
                }

                if (sideTracker.GetSide(outEdgeCursor.Edge) == 2)
                {
                    sideTracker.SetFirstIncoming(nodeCursor.Node, outEdgeCursor.Edge);
                }
                else
                {
                    sideTracker.SetFirstOutgoing(nodeCursor.Node, outEdgeCursor.Edge);
                }

                while (outEdgeCursor.Ok)
                {
                    if (sideTracker.GetSide(outEdgeCursor.Edge) == firstSide)
                    {
                        break;
                    }

                    outEdgeCursor.CyclicNext();
                }

                if (sideTracker.GetSide(outEdgeCursor.Edge) == 2)
                {
                    sideTracker.SetFirstIncoming(nodeCursor.Node, outEdgeCursor.Edge);
                }
                else
                {
                    sideTracker.SetFirstOutgoing(nodeCursor.Node, outEdgeCursor.Edge);
                }
            }

            // This part reads the tracker field; in Start that is the same object as sideTracker.
            Edge firstOutgoing = tracker.GetFirstOutgoing(node);
            if (firstOutgoing != null)
            {
                tracker.SetFirstOutgoing(node, null);

                IEdgeCursor outgoingCursor = node.GetOutEdgeCursor(firstOutgoing);
                while (outgoingCursor.Ok)
                {
                    Edge candidate = outgoingCursor.Edge;
                    if (tracker.GetSide(candidate) != 1)
                    {
                        break;
                    }

                    if (!fixedEdges.GetBool(candidate))
                    {
                        tracker.SetFirstOutgoing(node, candidate);
                        break;
                    }

                    outgoingCursor.CyclicNext();

                    if (outgoingCursor.Edge == firstOutgoing)
                    {
                        break;
                    }
                }
            }

            Edge firstIncoming = tracker.GetFirstIncoming(node);
            // Same search for first incoming, using side 2.
            if (firstIncoming != null)
            {
                tracker.SetFirstIncoming(node, null);

                IEdgeCursor incomingCursor = node.GetOutEdgeCursor(firstIncoming);
                while (incomingCursor.Ok)
                {
                    Edge candidate = incomingCursor.Edge;
                    if (tracker.GetSide(candidate) != 2)
                    {
                        break;
                    }

                    if (!fixedEdges.GetBool(candidate))
                    {
                        tracker.SetFirstIncoming(node, candidate);
                        break;
                    }

                    incomingCursor.CyclicNext();

                    if (incomingCursor.Edge == firstIncoming)
                    {
                        break;
                    }
                }
            }

            nodeCursor.Next();
        }

        // Fixed edges are reset to side 0 only after all pointers are chosen, since the searches
        // above rely on their old sides.
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            if (fixedEdges.GetBool(edge))
            {
                tracker.SetSide(edge, 0);
            }

            edgeCursor.Next();
        }
    }

    private void RestoreRoutedEdges(EdgeList edges, IEdgeMap fixedEdges)
    {
        // An empty list leaves the embedding untouched. Otherwise every edge's fixed flag is
        // cleared after restoring, and the embedding is triangulated again.
        if (!edges.IsEmpty())
        {
            this.embedding.RestoreEdges(edges);
            IEdgeCursor edgeCursor = this.embedding.Graph().GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                fixedEdges.SetBool(edgeCursor.Edge, false);
                edgeCursor.Next();
            }
            this.embedding.Triangulate();
        }
    }

    private void ResetFirstEdges(IEdgeCursor edges)
    {
        // Orientation edges, each of their segments, and each segment's linked edge all get side
        // 0.
        while (edges.Ok)
        {
            Edge edge = edges.Edge;

            this.tracker.SetSide(edge, 0);
            IEdgeCursor segmentCursor = this.embedding.GetSegments(edge);
            while (segmentCursor.Ok)
            {
                this.tracker.SetSide(segmentCursor.Edge, 0);
                this.tracker.SetSide(this.embedding.GetLinkedEdge(segmentCursor.Edge), 0);
                segmentCursor.Next();
            }

            edges.Next();
        }

        INodeCursor nodeCursor = this.embedding.Graph().GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;

            Edge oldIncoming = this.tracker.GetFirstIncoming(node);
            Edge newIncoming = null;

            // Starting at the old first incoming edge itself, the do-while takes the first side-2
            // edge found around the node and stops after one full cycle. The pointer becomes null
            // if none is found or there was no old pointer.
            if (oldIncoming != null)
            {
                IEdgeCursor incomingCursor = node.GetOutEdgeCursor(oldIncoming);
                do
                {
                    Edge candidate = incomingCursor.Edge;
                    if (this.tracker.GetSide(candidate) == 2)
                    {
                        newIncoming = candidate;
                    }

                    incomingCursor.CyclicNext();
                }
                while (incomingCursor.Edge != oldIncoming && newIncoming == null);
            }

            this.tracker.SetFirstIncoming(node, newIncoming);

            Edge oldOutgoing = this.tracker.GetFirstOutgoing(node);
            Edge newOutgoing = null;
            // Same search for first outgoing, using side 1.
            if (oldOutgoing != null)
            {
                IEdgeCursor outgoingCursor = node.GetOutEdgeCursor(oldOutgoing);
                do
                {
                    Edge candidate = outgoingCursor.Edge;
                    if (this.tracker.GetSide(candidate) == 1)
                    {
                        newOutgoing = candidate;
                    }

                    outgoingCursor.CyclicNext();
                }
                while (outgoingCursor.Edge != oldOutgoing && newOutgoing == null);
            }

            this.tracker.SetFirstOutgoing(node, newOutgoing);

            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Restores the layout and removes flagged edges, then deletes the edges CreateMissingEdges
    /// added that are still in the graph.
    /// </summary>
    public virtual void Finish()
    {
        this.embedding.RestoreLayout();
        this.embedding.RemoveFlaggedEdges();

        Graph graph = this.embedding.Graph();

        if (graph != null && this.createdEdges != null)
        {
            IEdgeCursor edgeCursor = this.createdEdges.Edges();

            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;

                if (graph.Contains(edge))
                {
                    graph.RemoveEdge(edge);
                }

                edgeCursor.Next();
            }
        }
    }

    private PlanarizedEmbedding embedding;

    private EmbeddingTracker tracker;

    private IEdgeMap flowEdgeMap;

    private IEdgeMap edgeKindMap;

    private IEdgeMap edgeMarkMap;

    private INodeMap nodeRankMap;

    private IEdgeMap edgeLinkMap;

    /// <summary>
    /// Edges added by TripleEdgeBuilder during Start; Finish removes them.
    /// </summary>
    private EdgeList createdEdges;

    private bool enforceBudget;

    private bool useFallbackSwap;

    private ElapsedTimer timer;

    /// <summary>
    /// Passed unchanged to ImproveRoutes.
    /// </summary>
    private int maxPasses = -1;

    /// <summary>
    /// Used as the UpwardOrientation iteration count only when time remains at orientation.
    /// </summary>
    private int iterationLimit = 50;

    private int phaseOneDuration;

    private int phaseTwoDuration;

    private int phaseThreeDuration;

    private int reinsertCount;

    private int insertedEdgeCount;

    private long startTime;

    /// <summary>
    /// long.MaxValue is read by HasTimeLeft as no limit.
    /// </summary>
    private long timeLimit = 9223372036854775807L;

    private AbortHandler abortHandler;

    /// <summary>
    /// The maps stay null until set; only the timer is created here.
    /// </summary>
    public OrthogonalEdgeLayouter()
    {
        this.tracker = null;
        this.flowEdgeMap = null;
        this.edgeKindMap = null;
        this.edgeMarkMap = null;
        this.nodeRankMap = null;
        this.edgeLinkMap = null;
        this.timer = new ElapsedTimer();
    }

    private sealed class EdgeRankComparer : IComparer<object>
    {
        public EdgeRankComparer(IEdgeMap ranks)
        {
            this.ranks = ranks;
        }

        /// <summary>
        /// Orders edges by the integer ranks stored in the map.
        /// </summary>
        public int Compare(object edge1, object edge2)
        {
            int rank1 = this.ranks.GetInt(edge1);
            int rank2 = this.ranks.GetInt(edge2);
            return Comparers.CompareInts(rank1, rank2);
        }

        private readonly IEdgeMap ranks;
    }

    internal class EdgeCostMap : EdgeMapBase
    {
        public EdgeCostMap(IEdgeMap fixedEdges, PlanarizedEmbedding embedding)
        {
            this.fixedEdges = fixedEdges;
            this.embedding = embedding;
        }

        /// <summary>
        /// Fixed edges cost 1; any other edge costs 10 plus the embedding's source cost, so a
        /// source cost of 3 gives 13.
        /// </summary>
        public override int GetInt(object edge)
        {
            Edge graphEdge = (Edge)edge;

            if (this.fixedEdges.GetBool(graphEdge))
            {
                return 1;
            }

            int cost = this.embedding.SourceCost(graphEdge);
            return 10 + cost;
        }

        private readonly IEdgeMap fixedEdges;

        private readonly PlanarizedEmbedding embedding;
    }
}
