/*
 * Tests a graph for planarity and builds an embedding for it. It runs a depth-first search, then
 * adds each non-tree edge as a path onto a partial embedding held in SearchNode, Arc and
 * MergedEdge objects. InitializeNodes sets aside self-loops and calls BuildSearchTree, which
 * numbers nodes in visit order and prepares back links, lowest indices and arc lists.
 * AcceptsGraph, or the removal variant, then embeds the stored links from the highest-numbered
 * node down, through TryEmbedPath or EmbedPathRemovingConflicts. ApplyEmbedding writes the result
 * back: it flips node edge lists by accumulated sign, adds mirror edges, and makes the graph's
 * edges visible again in the order of each node's edge list. FaceSizeNodeOrdering can supply start
 * nodes ordered by the largest face each borders, largest first.
 */
using System;

/// <summary>
/// Holds the working state of one embedding run; the fields are reused between runs, and
/// AcceptsGraph and EmbedGraphWithEdgeRemoval rebuild them through ClearLists and InitializeNodes.
/// </summary>
internal class PlanarEmbedder : IGraphFilter {
    /// <summary>
    /// Set by AcceptsEmbedding or EmbedWithEdgeRemoval; while it is null, IsFlagged reports false
    /// and GetMirrorEdge returns null.
    /// </summary>
    internal PlanarizedEmbedding embedding;
    internal zaldaNia.Algorithms.Graph graph;
    /// <summary>
    /// Indexed by graph node Index when InitializeNodes allocates it, then replaced by visit order
    /// at the end of BuildSearchTree, after which later code treats nodes[i] as the node numbered
    /// i.
    /// </summary>
    internal SearchNode[] nodes;
    /// <summary>
    /// Open links picked up while walking direction 0 and direction 1 in one round of path
    /// embedding; both are reset after every round.
    /// </summary>
    protected ElementList[] pathEdges;
    /// <summary>
    /// Links that join the target arc once a path reaches the root's level; each path starts with
    /// the link being embedded.
    /// </summary>
    protected ElementList currentEdges;
    /// <summary>
    /// Links discarded by EmbedPathRemovingConflicts; Edges reads their original edges.
    /// </summary>
    private ElementList removedEdges;
    /// <summary>
    /// Supplies both the order of start nodes and the order of each node's edges to
    /// BuildSearchTree.
    /// </summary>
    internal GraphProcessor ordering;
#region C-O-N-S-T-R-U-C-T-O-R-S
    public PlanarEmbedder() : this(new TreeOrdering()) { }

    /// <summary>
    /// Allocates the four working lists once; later runs reset them instead of allocating new ones.
    /// </summary>
    internal PlanarEmbedder(GraphProcessor processor) {
        pathEdges = new ElementList[2];
        currentEdges = new ElementList();
        removedEdges = new ElementList();
        pathEdges[0] = new ElementList();
        pathEdges[1] = new ElementList();
        ordering = processor;
    }
#endregion

#region internal methods
    /// <summary>
    /// Gives one node per line in the current order of nodes, which is visit order once a tree has
    /// been built.
    /// </summary>
    public override string ToString() {
        string s = String.Empty;
        if (nodes != null) {
            for (int i = 0; i < nodes.Length; ++i) {
                s = s + nodes[i].ToString() + "\n";
            }
        }
        else {
            s = "nodes not initialized yet";
        }
        return s;
    }

    /// <summary>
    /// Empties all working lists so links from an earlier run cannot leak into removedEdges or the
    /// path lists.
    /// </summary>
    protected virtual void ClearLists() {
        for (int i = 0; i < 2; ++i) {
            pathEdges[i].Reset();
        }
        removedEdges.Reset();
        currentEdges.Reset();
    }

    /// <summary>
    /// Creates one SearchNode per graph node with -1, which BuildSearchTree reads through GetDegree
    /// as not yet reached. It then hides unflagged self-loops, builds the search tree and brings
    /// the self-loops back. Always returns true.
    /// </summary>
    internal virtual bool InitializeNodes() {
        nodes = new SearchNode[graph.NodeCount];

        // nodes is filled by node Index here, so the array of size NodeCount expects indices from
        // 0 to NodeCount - 1.
        for (zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next()) {
            int index = nc.Node.Index;

            nodes[index] = new SearchNode(nc.Node, -1, null);

            for (zaldaNia.Algorithms.IEdgeCursor ec = nc.Node.GetOutEdgeCursor(null); ec.Ok; ec.Next()) {
                // An unflagged self-loop is stored on its node through AddOriginalEdge and hidden;
                // BuildSearchTree skips self-loops and flagged edges in any case.
                if (ec.Edge.Target == ec.Edge.Source && !IsFlagged(ec.Edge)) {
                    nodes[index].AddOriginalEdge(ec.Edge);
                    graph.Hide(ec.Edge);
                }
            }
        }

        // The ordering is bound to the graph before the search because BuildSearchTree reads start
        // nodes and node edges from it.
        ordering.SetGraph(graph);
        BuildSearchTree(ordering);

        // Self-loops stay recorded on their nodes, where ResolveOriginalEdges and RestoreEdges
        // deal with them later.
        UnhideSelfLoops();
        return true;
    }
#endregion

#region private methods
    /// <summary>
    /// Unhides the self-loops bundled in nodes.
    /// </summary>
    private void UnhideSelfLoops() {
        for (int i = 0; i < nodes.Length; ++i) {
            if (nodes[i].GetOriginalEdges() != null) {
                // The loop has no step clause; it ends only because GetValue moves the iterator
                // on, as NodeEnumerator.GetValue does, and the other iterator loops here rely on
                // the same behavior.
                for (IToggleable mI = nodes[i].GetOriginalEdges().GetForwardIterator(); mI.IsEnabled();) {
                    graph.Unhide((zaldaNia.Algorithms.Edge)mI.GetValue());
                }
            }
        }
    }

    /// <summary>
    /// Returns the embedding's edge linked to original if there is one, otherwise asks the
    /// embedding to create a mirror edge; without an embedding it returns null.
    /// </summary>
    private zaldaNia.Algorithms.Edge GetMirrorEdge(zaldaNia.Algorithms.Edge original) {
        if (embedding != null) {
            zaldaNia.Algorithms.Edge edge = embedding.GetLinkedEdge(original);
            if (edge != null) {
                return edge;
            }
            return embedding.CreateMirrorEdge(original);
        }
        return null;
    }

    /// <summary>
    /// Checks the flag on the embedding's original edge for edge rather than on edge itself; with
    /// no embedding, no edge counts as flagged.
    /// </summary>
    private bool IsFlagged(zaldaNia.Algorithms.Edge edge) {
        if (embedding == null) {
            return false;
        }
        return embedding.IsEdgeFlagged(embedding.GetOriginalEdge(edge));
    }

    /// <summary>
    /// Runs an iterative depth-first search from each unreached node, numbering nodes in visit
    /// order and turning each tree edge into an Arc-backed link. Each non-tree edge becomes either
    /// an extra original on a tree link or a back link. The method then groups back links per
    /// descendant, spreads lowest indices up the tree, sorts child arcs by lowest index, and
    /// registers each open link as an outgoing link on its ancestor. Always returns true.
    /// </summary>
    private bool BuildSearchTree(GraphProcessor processor) {
        // queue1 is used as a stack of (parent, node) pairs and queue2 as the matching stack of
        // edges that led there; both are popped from the end.
        ObjectArrayList queue1 = new ObjectArrayList();
        ObjectArrayList queue2 = new ObjectArrayList();

        SearchNode[] orderedNodes = new SearchNode[nodes.Length];
        int count = 0;
        // backLinks[k] gathers back links whose upper end is the node numbered k.
        zaldaNia.Algorithms.YList[] backLinks = new zaldaNia.Algorithms.YList[nodes.Length];
        for (int i = 0; i < backLinks.Length; ++i) {
            backLinks[i] = new zaldaNia.Algorithms.YList();
        }

        for (IToggleable mI = processor.GetElements(); mI.IsEnabled();) {
            zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node)mI.GetValue();
            // Nodes numbered by an earlier tree are skipped, so each tree starts from the first
            // unreached node that the ordering yields.
            if (nodes[node.Index].GetDegree() != -1) {
                continue;
            }
            // A start entry is a null parent, the node and a null edge; the pushes must stay in
            // step with the three pops below.
            queue1.Add(null);
            queue1.Add(nodes[node.Index]);
            queue2.Add(null);

            while (!queue1.IsEmpty()) {
                SearchNode current = (SearchNode)queue1.RemoveAt(queue1.Count - 1);
                SearchNode parent = (SearchNode)queue1.RemoveAt(queue1.Count - 1);
                zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)queue2.RemoveAt(queue2.Count - 1);

                // The first pop of an unreached node makes the edge that pushed it its tree edge,
                // or makes the node a root when no parent exists.
                if (current.GetDegree() == -1) {
                    if (parent != null) {
                        Arc arc = new Arc(parent, current);
                        MergedEdge link = new MergedEdge(arc, current, edge);
                        arc.GetElement(link);
                        current.GetElement(link);
                        current.Reset(count, link);
                        // Marking the tree link as removed makes IsRemoved true for it, so
                        // AcceptsGraph skips it and OrientEdges and RestoreEdges treat it as
                        // placed.
                        link.MarkRemoved();
                    }
                    else {
                        current.Reset(count, null);
                    }
                    orderedNodes[count] = current;
                    count++;
                    // Edges come in the ordering's sequence for this node; because queue1 is a
                    // stack, the neighbor pushed last is visited first.
                    for (IToggleable mI1 = processor.GetNodeElements(current.GetGraphNode()); mI1.IsEnabled();) {
                        zaldaNia.Algorithms.Edge edge1 = (zaldaNia.Algorithms.Edge)mI1.GetValue();
                        if (IsFlagged(edge1)) continue;

                        if (edge1.Source == edge1.Target) continue;

                        SearchNode neighbor = nodes[edge1.Opposite(current.GetGraphNode()).Index];
                        // Edges to the tree parent are not pushed from the child, so an extra
                        // parallel edge to the parent is only seen from the parent's side.
                        if (neighbor != parent) {
                            queue1.Add(current);
                            queue1.Add(neighbor);
                            queue2.Add(edge1);
                        }
                    }
                }
                else if ((parent != null) && (parent.GetDegree() < current.GetDegree())) {
                    // When the parent's number equals the node's parent index, the edge runs
                    // parallel to the tree edge, so it is merged into the parent link instead of
                    // becoming a back link.
                    if (parent.GetDegree() == current.GetParentIndex()) {
                        current.GetParentLink().AddOriginalEdge(edge);
                    }
                    else {
                        // A back link can lower the descendant's low index to the ancestor's
                        // number, and it waits in the ancestor's bucket.
                        current.UpdateLowIndex(parent.GetDegree());
                        MergedEdge backLink = new MergedEdge(parent, current, edge);
                        backLinks[parent.GetDegree()].Add(backLink);
                    }
                }
            }
        }
        // Each node stored at orderedNodes[count] was Reset with count, so position and number
        // agree from here on.
        nodes = orderedNodes;
        // Buckets are drained by ascending ancestor number, so for one descendant all links from
        // the same ancestor arrive back to back. That is why comparing only with PeekOpenLink is
        // enough to merge parallel back edges into one link.
        for (int i = 0; i < backLinks.Length; ++i) {
            while (!backLinks[i].IsEmpty()) {
                MergedEdge pending = (MergedEdge)backLinks[i].Pop();

                // Both ends are mapped to their contracted vertices before comparing, so grouping
                // is by contracted vertex.
                SearchNode target = pending.GetTarget().GetContractedVertex();
                SearchNode source = pending.GetSource().GetContractedVertex();

                MergedEdge openLink = target.PeekOpenLink();
                if (openLink != null) {
                    if ((SearchNode)openLink.GetSource() == source) {
                        openLink.AddOriginalEdge(pending.GetFirstOriginalEdge());
                    }
                    else {
                        target.AddOpenLink(pending);
                    }
                }
                else {
                    target.AddOpenLink(pending);
                }
            }
        }

        // Going from the highest number down handles every child before its parent, so a child's
        // lowest index already covers its subtree when it is passed up.
        for (int i = nodes.Length - 1; i >= 0; i--) {
            SearchNode node = nodes[i];
            if (node.GetParentLink() != null) {
                node.GetParentLink().GetSource().GetContractedVertex().UpdateLowestIndex(node.GetLowestIndex());
            }
        }
        // Bucket sort of tree arcs by their child's lowest index. Buckets fill from high node
        // numbers to low and are read from low lowest index to high, so an arc whose child has
        // lowest 0 is placed before one with lowest 2.
        zaldaNia.Algorithms.YList[] arcsByLowest = new zaldaNia.Algorithms.YList[nodes.Length];
        for (int i = nodes.Length - 1; i >= 0; --i) {
            SearchNode node = nodes[i];

            int lowest = node.GetLowestIndex();
            // A bucket is created for every node's lowest index, roots included, even though a
            // root contributes no arc.
            if (arcsByLowest[lowest] == null) {
                arcsByLowest[lowest] = new zaldaNia.Algorithms.YList();
            }
            if (node.GetParentLink() != null) {
                arcsByLowest[lowest].AddLast((Arc)node.GetParentLink().GetSource());
            }
        }
        for (int i = 0; i < arcsByLowest.Length; ++i) {
            if (arcsByLowest[i] != null) {
                for (IToggleable mI2 = arcsByLowest[i].GetForwardIterator(); mI2.IsEnabled();) {
                    Arc arc = (Arc)mI2.GetValue();

                    {
                        // An arc whose child's lowest index differs both from the child's own
                        // number and from the arc's GetDegree is appended to its contracted
                        // vertex's arcs and keeps the list entry. Any other arc gets a null entry
                        // and goes to the pending arcs.
                        if ((arc.GetTarget().GetLowestIndex() != arc.GetTarget().GetDegree()) && (arc.GetTarget().GetLowestIndex() != arc.GetDegree())) {
                            arc.SetListEntry(arc.GetContractedVertex().AppendArc(arc));
                        }
                        else {
                            arc.SetListEntry(null);
                            arc.GetContractedVertex().AddPendingArc(arc);
                        }
                    }
                }
            }
        }

        // A second walk down each tree from its root registers every open link on its source's
        // contracted vertex; queue1 is empty after the search and is reused as a stack.
        for (int i = 0; i < nodes.Length; ++i) {
            if (nodes[i].GetParentLink() == null) {
                queue1.Add(nodes[i]);
            }
            while (!queue1.IsEmpty()) {
                SearchNode current = (SearchNode)queue1.RemoveAt(queue1.Count - 1);
                for (IToggleable mI3 = current.GetOpenLinks().GetForwardIterator(); mI3.IsEnabled();) {
                    MergedEdge openLink = (MergedEdge)mI3.GetValue();
                    openLink.GetSource().GetContractedVertex().AddOutgoingLink(openLink);
                }
                for (IToggleable mI4 = current.GetArcs().GetCursor(); mI4.IsEnabled();) {
                    queue1.Add(((Arc)mI4.GetValue()).GetTarget());
                }
                // Pending arcs are followed too, since arcs placed there do not appear in GetArcs.
                if (current.GetPendingArcs() != null) {
                    for (IToggleable mI5 = current.GetPendingArcs().GetForwardIterator(); mI5.IsEnabled();) {
                        queue1.Add(((Arc)mI5.GetValue()).GetTarget());
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// When to reports edges, CreateConnection joins from and to at the given sides; otherwise
    /// nothing is added and to's first edge is returned.
    /// </summary>
    protected static MergedEdge ConnectEdge(Vertex from, Vertex to, int fromSide, int toSide, int weight) {
        if (to.HasEdges()) {
            return CreateConnection(from, to, fromSide, toSide, weight);
        }
        return to.GetFirstEdge();
    }

    /// <summary>
    /// If the edge at fromSide of from is already the edge at toSide of to, that edge is returned
    /// and no duplicate is made. Otherwise a WeightedLink of weight 1 runs from the vertex with the
    /// smaller GetDegree to the other, with ties going from to. It is inserted at the start of a
    /// vertex's list for side 0 and at the end for side 1.
    /// </summary>
    protected internal static MergedEdge CreateConnection(Vertex from, Vertex to, int fromSide, int toSide, int weight) {
        MergedEdge link;
        if (from.GetEdgeAt(fromSide) != to.GetEdgeAt(toSide)) {
            if (from.GetDegree() < to.GetDegree()) {
                link = new WeightedLink(from, to, 1);
            }
            else {
                link = new WeightedLink(to, from, 1);
            }
            if (fromSide == 0) {
                from.GetElementAtStart(link);
            }
            else {
                from.GetElement(link);
            }
            if (toSide == 0) {
                to.GetElementAtStart(link);
                return link;
            }
            to.GetElement(link);
            return link;
        }
        return from.GetEdgeAt(fromSide);
    }

    /// <summary>
    /// Keeps connecting node's first arc with sides side ^ 1 and side, for example 0 and 1 when
    /// side is 1, until HasIncomingArcAt(index) turns false; it ends only if each Connect changes
    /// that answer.
    /// </summary>
    protected virtual void MoveEdgesToSide(SearchNode node, int side, int index) {
        while (node.HasIncomingArcAt(index)) {
            node.Connect(node.GetArcs().PeekFirst(), side ^ 1, side);
        }
    }

    /// <summary>
    /// Tries to add the path that link opens from child up to root's level. Each round walks the
    /// boundary around node in direction 0 and direction 1, ending a direction at an Arc or at a
    /// node reachable below label, and takes open links from blocking nodes on the way. A round
    /// ending at an arc whose GetDegree equals label places the gathered links and returns true.
    /// Otherwise the walk climbs to that arc's contracted vertex. Two blocked directions in one
    /// round return false.
    /// </summary>
    protected virtual bool TryEmbedPath(SearchNode root, SearchNode child, MergedEdge link) {
        int label = root.GetDegree();
        bool embedded = false;
        // Counts directions that ended at a node reachable below label in the current round; at 2
        // the walk stops with false, and climbing resets it to 0.
        int blockedCount = 0;
        bool[] dirChosen = new bool[2];
        SearchNode node = child;
        Arc prevArc = null;
        // prevArc and dir remember the arc climbed through in the last round and its endpoint
        // side; the next round merges that arc's edges into node.
        int dir = 0;
        Vertex start = node;
        int startDir = 0;
        pathEdges[0].Reset();
        pathEdges[1].Reset();
        currentEdges.Reset();
        currentEdges.AddLast(link);
        int side = 0;
        // reachedBelow stays true once set, either by a node reachable below label or by touched,
        // which records that a walk already joined such a node.
        bool reachedBelow = false;
        bool touched = false;
        while (!embedded) {
            Vertex current;
            MergedEdge edge;
            Arc lastArc;
            int lastDir;
            if (blockedCount >= 2) {
                break;
            }
            reachedBelow = reachedBelow || touched || node.IsReachableBelow(label);
            // A node without edges has direction 0 marked as done before walking.
            dirChosen[0] = !node.HasEdges();
            dirChosen[1] = false;
            current = null;
            edge = null;
            lastArc = null;
            lastDir = 0;
            if (!reachedBelow && node.HasIncomingArcAt(label)) {
                MoveEdgesToSide(node, 1, label);
            }
            for (int i = 0; i < 2; ++i) {
                if (!dirChosen[i]) {
                    start = node;
                    startDir = i;
                    // On a climbed node with nothing below seen yet, direction 1 starts at node
                    // itself with side 1 and the edge at side 0, so the first step inspects node.
                    if ((i == 1) && (!reachedBelow && (prevArc != null))) {
                        current = node;
                        side = i;
                        edge = node.GetEdgeAt(i ^ 1);
                    }
                    else {
                        edge = node.GetEdgeAt(i);
                        current = edge.GetOtherEnd(node);
                    }
                    bool done = false;
                    while (!done) {
                        if (dirChosen[i]) {
                            break;
                        }
                        if (current is Arc) {
                            Arc arc = (Arc)current;
                            done = true;
                            // Direction 0 could only stay open by ending at an Arc, so lastArc
                            // still holds that arc here, and node is joined to it before direction
                            // 0 is closed.
                            if (reachedBelow) {
                                if ((i == 1) && !dirChosen[0]) {
                                    ConnectEdge(node, lastArc, 0, lastDir, 1);
                                    dirChosen[0] = true;
                                }
                            }
                            else if (i == 1) {
                                dirChosen[0] = true;
                            }
                            else {
                                // In direction 0 with nothing below, start is linked straight to
                                // the arc and the new link becomes edge, so lastDir is read from
                                // it.
                                edge = ConnectEdge(start, arc, startDir, arc.GetEndpointIndex(edge, i ^ 1), 1);
                            }
                            lastArc = arc;
                            lastDir = arc.GetEndpointIndex(edge, i ^ 1);
                        }
                        else if (current is SearchNode) {
                            SearchNode searchNode = (SearchNode)current;
                            // A node reachable below label blocks this direction: it is joined to
                            // start, counted in blockedCount, and touched makes later rounds treat
                            // the path as having reached below.
                            if (searchNode.IsReachableBelow(label)) {
                                blockedCount++;
                                dirChosen[i] = true;
                                ConnectEdge(start, current, startDir, searchNode.GetEndpointIndex(edge, 1 ^ side), 1);
                                touched = true;
                                done = !dirChosen[0];
                            }
                            else {
                                // A blocking node is crossed. side is set to the flipped endpoint
                                // index of edge at that node, its arcs at label move to that side,
                                // and one open link, if any, is popped, attached there and
                                // recorded in pathEdges[i] as the new start.
                                if (searchNode.IsBlockingIndex(label)) {
                                    side = searchNode.GetEndpointIndex(edge, side ^ 1) ^ 1;
                                    if (searchNode.HasIncomingArcAt(label)) {
                                        MoveEdgesToSide(searchNode, side, label);
                                    }
                                    if (!searchNode.GetOpenLinks().IsEmpty()) {
                                        MergedEdge openLink = searchNode.PopOpenLink();
                                        startDir = side;
                                        start = searchNode;
                                        if (startDir == 1) {
                                            searchNode.GetElementAtStart(openLink);
                                        }
                                        else {
                                            searchNode.GetElement(openLink);
                                        }
                                        edge = openLink;
                                        pathEdges[i].AddLast(openLink);
                                        // Once below has been reached, taking an open link also
                                        // closes the other direction and counts it as blocked if
                                        // it was still open.
                                        if (reachedBelow) {
                                            if ((i == 1) && !dirChosen[0]) {
                                                ConnectEdge(node, lastArc, 0, lastDir, 1);
                                            }
                                            if (!dirChosen[i ^ 1]) {
                                                blockedCount++;
                                            }
                                            dirChosen[i ^ 1] = true;
                                        }
                                    }
                                }
                                // Steps to the edge across current and on to its far end; this is
                                // the only advance of the inner walk.
                                edge = current.GetOppositeEdge(edge);
                                current = edge.GetOtherEnd(current);
                            }
                        }
                    }
                }
            }
            // Unless both directions are blocked, index is the surviving direction: 0 if direction
            // 0 stayed open, otherwise 1.
            if (blockedCount < 2) {
                int index = !dirChosen[0] ? 0 : 1;
                // On a climbed node, prevArc's edge list is spliced into node's list at the start
                // for index 0 or at the end for 1. In the first round, link itself is placed on
                // child and child's open link is popped.
                if (prevArc != null) {
                    if (dir == index) {
                        prevArc.ReleaseFromTarget();
                    }
                    if (index == 0) {
                        node.GetEdges().PrependList(prevArc.GetEdges());
                    }
                    else {
                        node.GetEdges().AppendList(prevArc.GetEdges());
                    }
                }
                else {
                    if (index == 0) {
                        node.GetElementAtStart(link);
                    }
                    else {
                        node.GetElement(link);
                    }
                    node.PopOpenLink();
                }
                // The chosen direction's links follow link. If nothing below was met, the other
                // direction's links are swapped and put in front, so both sides join one path.
                currentEdges.AppendList(pathEdges[index]);
                if (!reachedBelow) {
                    currentEdges.SwapAndPrepend(pathEdges[index ^ 1]);
                }
                // An arc numbered label belongs to root's level: every gathered link is re-sourced
                // to it, marked as placed, and merged into its edges, at the start for lastDir 0
                // and swapped at the end otherwise.
                if (lastArc.GetDegree() == label) {
                    embedded = true;
                    for (IToggleable mI = currentEdges.GetEnumerator(); mI.IsEnabled();) {
                        MergedEdge pathEdge = (MergedEdge)mI.GetValue();
                        pathEdge.SetSource(lastArc);
                        pathEdge.MarkRemoved();
                    }
                    if (lastDir == 0) {
                        lastArc.GetEdges().PrependList(currentEdges);
                    }
                    else {
                        lastArc.GetEdges().SwapAndAppend(currentEdges);
                    }
                    currentEdges.Reset();
                }
                else {
                    // Otherwise the arc is detached and the walk climbs to its contracted vertex
                    // with a fresh blocked count while currentEdges keeps growing.
                    lastArc.Detach();
                    prevArc = lastArc;
                    dir = lastDir;
                    node = lastArc.GetContractedVertex();
                    blockedCount = 0;
                }
                pathEdges[0].Reset();
                pathEdges[1].Reset();
            }
        }
        return embedded;
    }

    /// <summary>
    /// Takes each link out of its target's list unless the target is root, which callers pass as
    /// the child being embedded from. Each link is marked, and the list is appended to removedEdges
    /// for Edges to report.
    /// </summary>
    private void RemovePathEdges(ElementList edges, SearchNode root) {
        for (IToggleable mI = edges.GetEnumerator(); mI.IsEnabled();) {
            MergedEdge edge = (MergedEdge)mI.GetValue();
            if (edge.GetTarget() != root) {
                edge.GetTarget().RemoveEdge(edge);
            }
            edge.MarkRemoved();
        }
        removedEdges.AppendList(edges);
    }

    /// <summary>
    /// Runs the same walk as TryEmbedPath but drops links instead of failing. child's open link is
    /// popped at the start, and link is placed on child only at the end, on side firstDir. When a
    /// node below is hit after below was already reached, that direction's links are removed and
    /// node is joined to the node directly. A round with two blocked directions removes every
    /// gathered link, may park prevArc as a pending arc, and returns false.
    /// </summary>
    private bool EmbedPathRemovingConflicts(SearchNode root, SearchNode child, MergedEdge link) {
        int label = root.GetDegree();
        bool isFaceChosen = false;
        int blockedCount = 0;
        bool[] dirChosen = new bool[2];
        int firstDir = -1;
        SearchNode node = child;
        Arc prevArc = null;
        int dir = 0;
        Vertex start = node;
        int startDir = 0;
        pathEdges[0].Reset();
        pathEdges[1].Reset();
        currentEdges.Reset();
        currentEdges.AddLast(link);
        int side = 0;
        bool reachedBelow = false;
        bool touched = false;
        node.PopOpenLink();
        while (!isFaceChosen) {
            if (blockedCount >= 2) {
                break;
            }
            reachedBelow = reachedBelow || touched || node.IsReachableBelow(label);
            dirChosen[0] = !node.HasEdges();
            dirChosen[1] = false;
            Vertex current = null;
            MergedEdge edge = null;
            Arc lastArc = null;
            int lastDir = 0;
            if (!reachedBelow && node.HasIncomingArcAt(label)) {
                MoveEdgesToSide(node, 1, label);
            }
            for (int i = 0; i < 2; ++i) {
                if (!dirChosen[i]) {
                    start = node;
                    startDir = i;
                    if ((i == 1) && (!reachedBelow && (prevArc != null))) {
                        current = node;
                        side = i;
                        edge = node.GetEdgeAt(i ^ 1);
                    }
                    else {
                        edge = node.GetEdgeAt(i);
                        current = edge.GetOtherEnd(node);
                    }
                    bool done = false;
                    while (!done) {
                        if (dirChosen[i]) {
                            break;
                        }
                        if (current is Arc) {
                            Arc arc = (Arc)current;
                            done = true;
                            if (reachedBelow) {
                                if ((i == 1) && !dirChosen[0]) {
                                    ConnectEdge(node, lastArc, 0, lastDir, 1);
                                    dirChosen[0] = true;
                                }
                            }
                            else if (i == 1) {
                                dirChosen[0] = true;
                            }
                            else {
                                edge = ConnectEdge(start, arc, startDir, arc.GetEndpointIndex(edge, i ^ 1), 1);
                            }
                            lastArc = arc;
                            lastDir = arc.GetEndpointIndex(edge, i ^ 1);
                        }
                        else if (current is SearchNode) {
                            SearchNode searchNode = (SearchNode)current;
                            if (searchNode.IsReachableBelow(label)) {
                                blockedCount++;
                                dirChosen[i] = true;
                                if (!reachedBelow) {
                                    ConnectEdge(start, current, startDir, searchNode.GetEndpointIndex(edge, 1 ^ side), 1);
                                }
                                else {
                                    RemovePathEdges(pathEdges[i], child);
                                    // Dropping direction 0's links undoes the block that direction
                                    // 1 may have received through an open link, so direction 1 is
                                    // walked again in this round.
                                    if ((i == 0) && dirChosen[1]) {
                                        dirChosen[1] = false;
                                        blockedCount--;
                                    }
                                    // node, not start, is joined on side i because the links
                                    // between them were discarded.
                                    ConnectEdge(node, current, i, searchNode.GetEndpointIndex(edge, 1 ^ side), 1);
                                }
                                touched = true;
                                done = !dirChosen[0];
                            }
                            else {
                                if (searchNode.IsBlockingIndex(label)) {
                                    side = searchNode.GetEndpointIndex(edge, side ^ 1) ^ 1;
                                    if (searchNode.HasIncomingArcAt(label)) {
                                        MoveEdgesToSide(searchNode, side, label);
                                    }
                                    if (!searchNode.GetOpenLinks().IsEmpty()) {
                                        MergedEdge openLink = searchNode.PopOpenLink();
                                        startDir = side;
                                        start = searchNode;
                                        if (startDir == 1) {
                                            searchNode.GetElementAtStart(openLink);
                                        }
                                        else {
                                            searchNode.GetElement(openLink);
                                        }
                                        edge = openLink;
                                        pathEdges[i].AddLast(openLink);
                                        if (reachedBelow) {
                                            if ((i == 1) && !dirChosen[0]) {
                                                ConnectEdge(node, lastArc, 0, lastDir, 1);
                                            }
                                            if (!dirChosen[i ^ 1]) {
                                                blockedCount++;
                                            }
                                            dirChosen[i ^ 1] = true;
                                        }
                                    }
                                }
                                edge = current.GetOppositeEdge(edge);
                                current = edge.GetOtherEnd(current);
                            }
                        }
                    }
                }
            }
            if (blockedCount < 2) {
                int index = !dirChosen[0] ? 0 : 1;
                // Unlike TryEmbedPath, the climbed arc is reattached and connected to node instead
                // of having its edges spliced in.
                if (prevArc != null) {
                    prevArc.Attach();
                    node.Connect(prevArc, dir, index);
                }
                else {
                    // firstDir records on which side of child link goes once the root level is
                    // reached.
                    firstDir = index;
                }
                currentEdges.AppendList(pathEdges[index]);
                if (!reachedBelow) {
                    currentEdges.SwapAndPrepend(pathEdges[index ^ 1]);
                }
                if (lastArc.GetDegree() == label) {
                    isFaceChosen = true;
                    if (firstDir == 0) {
                        child.GetElementAtStart(link);
                    }
                    else {
                        child.GetElement(link);
                    }
                    for (IToggleable mI = currentEdges.GetEnumerator(); mI.IsEnabled();) {
                        MergedEdge pathEdge = (MergedEdge)mI.GetValue();
                        pathEdge.SetSource(lastArc);
                        pathEdge.MarkRemoved();
                    }
                    if (lastDir == 0) {
                        lastArc.GetEdges().PrependList(currentEdges);
                    }
                    else {
                        lastArc.GetEdges().SwapAndAppend(currentEdges);
                    }
                    currentEdges.Reset();
                }
                else {
                    prevArc = lastArc;
                    dir = lastDir;
                    node = lastArc.GetContractedVertex();
                    // An arc for which EndsBefore(label) holds stays attached while the walk
                    // climbs past it.
                    if (!prevArc.EndsBefore(label)) {
                        lastArc.Detach();
                    }
                    blockedCount = 0;
                }
                pathEdges[0].Reset();
                pathEdges[1].Reset();
            }
            else {
                // Both directions blocked: this round's links and the path so far go to
                // removedEdges, and the loop then ends with false.
                RemovePathEdges(pathEdges[0], child);
                RemovePathEdges(pathEdges[1], child);
                RemovePathEdges(currentEdges, child);
                // prevArc returns to node's pending arcs unless it ends before label;
                // ResetNodeFlags flushes pending arcs later.
                if ((prevArc != null) && !prevArc.EndsBefore(label)) {
                    node.AddPendingArc(prevArc);
                }
            }
        }
        return isFaceChosen;
    }

    /// <summary>
    /// Flushes pending arcs on every node; ApplyEmbedding calls this between OrientEdges and
    /// ResolveOriginalEdges.
    /// </summary>
    protected virtual void ResetNodeFlags() {
        for (int i = 0; i < nodes.Length; ++i) {
            nodes[i].FlushPendingArcs();
        }
    }

    /// <summary>
    /// Gives each node a sign, the product of GetDirection along tree links from where its walk
    /// started, and reverses the edge list of every node with a negative sign. For example, a start
    /// at +1 with a link of -1 gives the child -1, so its list is swapped, and a further link of -1
    /// gives the grandchild +1, so its list is kept.
    /// </summary>
    private void OrientEdges() {
        ObjectArrayList queue = new ObjectArrayList();
        // orientation is indexed by node number; 0 means not yet signed, and any unsigned node
        // starts a new walk at +1.
        int[] orientation = new int[nodes.Length];
        for (int i = 0; i < nodes.Length; ++i) {
            if (orientation[nodes[i].GetDegree()] == 0) {
                orientation[nodes[i].GetDegree()] = 1;
                queue.Add(nodes[i]);
                while (!queue.IsEmpty()) {
                    SearchNode node = (SearchNode)queue.RemoveAt(queue.Count - 1);
                    int sign = orientation[node.GetDegree()];
                    if (sign < 0) {
                        node.GetEdges().Swap();
                    }
                    for (IToggleable mI = node.GetEdges().GetEnumerator(); mI.IsEnabled();) {
                        MergedEdge edge = (MergedEdge)mI.GetValue();
                        if ((edge.GetOriginalEdges() != null) && edge.IsRemoved()) {
                            SearchNode child = edge.GetOtherEnd(node).GetContractedVertex();

                            if (child.GetParentLink() == edge) {
                                queue.Add(child);
                                orientation[child.GetDegree()] = sign * edge.GetDirection();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides every graph edge, then unhides them node by node in number order and in each node's
    /// edge-list order. First come the originals of placed merged links whose source is that node,
    /// then the node's self-loops. Originals of links not marked as placed stay hidden. The source
    /// check unhides an original once even when its link sits in both ends' lists.
    /// </summary>
    private void RestoreEdges() {
        for (zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next()) {
            graph.Hide(ec.Edge);
        }
        for (int i = 0; i < nodes.Length; ++i) {
            SearchNode node = nodes[i];
            for (IToggleable mI = node.GetEdges().GetEnumerator(); mI.IsEnabled();) {
                MergedEdge merged = (MergedEdge)mI.GetValue();
                if ((merged.GetOriginalEdges() != null) && merged.IsRemoved()) {
                    for (IToggleable mI1 = merged.GetOriginalEdges().GetForwardIterator(); mI1.IsEnabled();) {
                        zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)mI1.GetValue();
                        if (edge.Source == node.GetGraphNode()) {
                            graph.Unhide(edge);
                        }
                    }
                }
            }
            if (node.GetOriginalEdges() != null) {
                for (IToggleable mI2 = node.GetOriginalEdges().GetForwardIterator(); mI2.IsEnabled();) {
                    graph.Unhide((zaldaNia.Algorithms.Edge)mI2.GetValue());
                }
            }
        }
    }

    /// <summary>
    /// Handles each merged link once, from its lower-numbered end. A placed link gets one mirror
    /// edge per original added to its originals; AddFirst reverses them, so originals [a, b] give
    /// the list [mirror(b), mirror(a)]. An unplaced link has its originals hidden. Each node's
    /// self-loop list is rebuilt as pairs of self-loop and mirror.
    /// </summary>
    private void ResolveOriginalEdges() {
        zaldaNia.Algorithms.YList list = new zaldaNia.Algorithms.YList();
        for (int i = 0; i < nodes.Length; ++i) {
            for (IToggleable mI = nodes[i].GetEdges().GetEnumerator(); mI.IsEnabled();) {
                MergedEdge merged = (MergedEdge)mI.GetValue();
                if ((merged.GetOriginalEdges() != null) && (merged.GetOtherEnd(nodes[i]).GetDegree() > i)) {
                    if (merged.IsRemoved()) {
                        list.Clear();
                        for (IToggleable mI1 = merged.GetOriginalEdges().GetForwardIterator(); mI1.IsEnabled();) {
                            list.AddFirst(GetMirrorEdge((zaldaNia.Algorithms.Edge)mI1.GetValue()));
                        }
                        merged.GetOriginalEdges().AddAll(list);
                    }
                    else {
                        for (IToggleable mI2 = merged.GetOriginalEdges().GetForwardIterator(); mI2.IsEnabled();) {
                            graph.Hide((zaldaNia.Algorithms.Edge)mI2.GetValue());
                        }
                    }
                }
            }
            if (nodes[i].GetOriginalEdges() != null) {
                zaldaNia.Algorithms.YList list2 = new zaldaNia.Algorithms.YList();
                for (IToggleable mI3 = nodes[i].GetOriginalEdges().GetForwardIterator(); mI3.IsEnabled();) {
                    zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)mI3.GetValue();
                    list2.AddLast(edge);
                    list2.AddLast(GetMirrorEdge(edge));
                }
                nodes[i].SetOriginalEdges(list2);
            }
        }
    }
#endregion

#region embedding tools
    /// <summary>
    /// Stores the embedding before the run so that IsFlagged and GetMirrorEdge use it throughout.
    /// </summary>
    private bool AcceptsEmbedding(PlanarizedEmbedding planarEmbedding) {
        if (planarEmbedding == null) {
            return false;
        }
        embedding = planarEmbedding;
        return this.AcceptsGraph(planarEmbedding.Graph());
    }

    /// <summary>
    /// Rebuilds all state for newGraph and embeds every unplaced outgoing link, from the
    /// highest-numbered node down. It returns false at the first path TryEmbedPath cannot add,
    /// leaving the state part-built.
    /// </summary>
    public virtual bool AcceptsGraph(zaldaNia.Algorithms.Graph newGraph) {
        graph = newGraph;
        ClearLists();
        InitializeNodes();
        for (int i = nodes.Length - 1; i >= 0; --i) {
            for (IToggleable mI = nodes[i].GetOutgoingLinks().GetForwardIterator(); mI.IsEnabled();) {
                MergedEdge merged = (MergedEdge)mI.GetValue();
                if (!merged.IsRemoved() && !TryEmbedPath(nodes[i], merged.GetOtherEnd(nodes[i]).GetContractedVertex(), merged)) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Same as AcceptsEmbedding but continues through conflicts with EmbedGraphWithEdgeRemoval.
    /// </summary>
    private bool EmbedWithEdgeRemoval(PlanarizedEmbedding planarEmbedding) {
        if (planarEmbedding == null) {
            return false;
        }
        embedding = planarEmbedding;
        return EmbedGraphWithEdgeRemoval(planarEmbedding.Graph());
    }

    /// <summary>
    /// Like AcceptsGraph but through EmbedPathRemovingConflicts: every link is tried, and the
    /// result is false if any of those calls returned false.
    /// </summary>
    private bool EmbedGraphWithEdgeRemoval(zaldaNia.Algorithms.Graph newGraph) {
        graph = newGraph;
        ClearLists();
        InitializeNodes();
        bool flag = true;
        for (int i = nodes.Length - 1; i >= 0; --i) {
            for (IToggleable mI = nodes[i].GetOutgoingLinks().GetForwardIterator(); mI.IsEnabled();) {
                MergedEdge merged = mI.GetValue() as MergedEdge;
                if (!merged.IsRemoved() && !this.EmbedPathRemovingConflicts(nodes[i], merged.GetOtherEnd(nodes[i]).GetContractedVertex(), merged)) {
                    flag = false;
                }
            }
        }
        return flag;
    }
#endregion

    /// <summary>
    /// Runs OrientEdges, then ResetNodeFlags, then ResolveOriginalEdges, then RestoreEdges, which
    /// comes last and decides which edges end up visible.
    /// </summary>
    private void ApplyEmbedding() {
        OrientEdges();
        ResetNodeFlags();
        ResolveOriginalEdges();
        RestoreEdges();
    }

    /// <summary>
    /// Counts a face's edges by stepping its cursor once per edge.
    /// </summary>
    private int CountFaceEdges(Face face) {
        int num = 0;
        for (zaldaNia.Algorithms.IEdgeCursor ec = face.GetEdgeCursor(); ec.Ok; ec.Next()) {
            ++num;
        }
        return num;
    }

    /// <summary>
    /// Tests if the graph of the given embedding is planar and, if it is, stores a planar
    /// combinatorial embedding in it, using the largest face as outer face.
    /// </summary>
    /// <returns>true if the graph is planar</returns>
    public virtual bool AcceptsItem(PlanarizedEmbedding planarEmbedding) {
        // A false result from AcceptsEmbedding, meaning a null input or a path that could not be
        // embedded, is the only way this method returns false.
        if (this.AcceptsEmbedding(planarEmbedding)) {
            ApplyEmbedding();
            planarEmbedding.TraceFaces();
            IBendCursor faceCursor = planarEmbedding.GetFaceCursor();
            // No faces after tracing leaves nothing to choose, so the method returns true.
            if (!faceCursor.Ok) {
                return true;
            }
            Face node = faceCursor.GetBend();
            node = null;
            int size = 0;
            // Keeps the face with the most edges; the strict comparison keeps the first of several
            // equal sizes.
            for (IBendCursor cursor = planarEmbedding.GetFaceCursor(); cursor.Ok; cursor.Next()) {
                int faceSize = cursor.GetBend().GetEdgeCursor().Size;
                if (faceSize > size) {
                    size = faceSize;
                    node = cursor.GetBend();
                }
            }
            planarEmbedding.OuterFace(node);
            // A failed IsValid check throws rather than returning false.
            if (planarEmbedding.IsValid()) {
                return true;
            }
            throw new Exception("Constructed planar embedding was corrupt!");
        }
        return false;
    }

#region Properties
    /// <summary>
    /// Collects the original edges of every link dropped by the last removal run; after ClearLists
    /// the list is empty.
    /// </summary>
    public virtual zaldaNia.Algorithms.EdgeList Edges() {
        zaldaNia.Algorithms.EdgeList list = new zaldaNia.Algorithms.EdgeList();
        for (IToggleable mI = removedEdges.GetEnumerator(); mI.IsEnabled();) {
            list.AddAll(((MergedEdge)mI.GetValue()).GetOriginalEdges());
        }
        return list;
    }

    /// <summary>
    /// Always builds an embedding, dropping edges where needed, and returns what
    /// EmbedWithEdgeRemoval reported. An edgeless graph only clears the lists. The outer face is
    /// the first face from the cursor, not the largest one as in AcceptsItem.
    /// </summary>
    public virtual bool TryEmbed(PlanarizedEmbedding planarEmbedding) {
        if (planarEmbedding.Graph().EdgeCount == 0) {
            ClearLists();
            return true;
        }
        bool flag = EmbedWithEdgeRemoval(planarEmbedding);
        ApplyEmbedding();
        planarEmbedding.TraceFaces();
        Face face = planarEmbedding.GetFaceCursor().GetBend();
        planarEmbedding.OuterFace(face);
        return flag;
    }

#endregion
///<summary>
///Replaces the current graph and rebuilds the search nodes.
///</summary>
internal virtual void Initialize(zaldaNia.Algorithms.Graph newGraph) {
    // Unlike AcceptsGraph, this keeps the working lists and the embedding as they were.
    graph = newGraph;
    InitializeNodes();
}
}
/// <summary>
/// A TreeOrdering whose node order can be fixed from an embedding's faces; without that order,
/// GetElements falls back to the base class.
/// </summary>
internal class FaceSizeNodeOrdering : TreeOrdering {
    internal PlanarizedEmbedding embedding;
    /// <summary>
    /// The nodes sorted by the size of the largest face along their outgoing edges, largest first.
    /// </summary>
    internal zaldaNia.Algorithms.Node[] nodeOrder;

    /// <summary>
    /// nodeOrder stays null, so GetElements uses the base ordering.
    /// </summary>
    public FaceSizeNodeOrdering() {
        this.nodeOrder = null;
    }

    /// <summary>
    /// For each face, every edge's source node keeps the largest face size seen so far, so a node's
    /// value is the biggest face it leaves by an edge; nodes without such an edge keep 0.
    /// </summary>
    public FaceSizeNodeOrdering(PlanarizedEmbedding planarEmbedding) : base(planarEmbedding.Graph()) {
        this.nodeOrder = null;
        if (targetGraph.EdgeCount > 0) {
            int[] faceSizes = new int[targetGraph.NodeCount];
            IBendCursor iNode = planarEmbedding.GetFaceCursor();
            while (iNode.Ok) {
                Face face = iNode.GetBend();
                int max = face.GetEdgeCursor().Size;
                zaldaNia.Algorithms.IEdgeCursor iEdge1 = face.GetEdgeCursor();
                while (iEdge1.Ok) {
                    zaldaNia.Algorithms.Edge edge = iEdge1.Edge;
                    faceSizes[edge.Source.Index] = Math.Max(faceSizes[edge.Source.Index], max);
                    iEdge1.Next();
                }
                iNode.Next();
            }
            this.nodeOrder = targetGraph.GetNodeArray();
            // Bucket sort by face size: buckets are read from small to large while nodeOrder is
            // filled from the back, which puts the largest first. Sizes A=3, B=5, C=0 at positions
            // 0, 1, 2 put C at 2, A at 1 and B at 0.
            zaldaNia.Algorithms.YList[] buckets = new zaldaNia.Algorithms.YList[targetGraph.EdgeCount * 2];
            for (int i = 0; i < faceSizes.Length; ++i) {
                // faceSizes is filled by node Index but read here by position in nodeOrder, so the
                // two must line up.
                if (buckets[faceSizes[i]] == null) {
                    buckets[faceSizes[i]] = new zaldaNia.Algorithms.YList();
                }
                buckets[faceSizes[i]].Add(this.nodeOrder[i]);
            }
            int index = this.nodeOrder.Length - 1;
            for (int i = 0; i < buckets.Length; ++i) {
                if (buckets[i] != null) {
                    for (IToggleable mI = buckets[i].GetForwardIterator(); mI.IsEnabled();) {
                        this.nodeOrder[index] = (zaldaNia.Algorithms.Node)mI.GetValue();
                        --index;
                    }
                }
            }
        }
    }

    public FaceSizeNodeOrdering(zaldaNia.Algorithms.Graph graph) : base(graph) {
        this.nodeOrder = null;
    }

    /// <summary>
    /// Does nothing; the order is built entirely in the constructor.
    /// </summary>
    protected override void Initialize() {
    }

    /// <summary>
    /// With an order built, nodes come from nodeOrder through NodeEnumerator; otherwise they come
    /// from the base ordering.
    /// </summary>
    internal override IToggleable GetElements() {
        if (this.nodeOrder == null) {
            return base.GetElements();
        }
        return new NodeEnumerator(this);
    }
    /// <summary>
    /// Walks owner's nodeOrder by position and reads the array at each step rather than a copy.
    /// </summary>
    private class NodeEnumerator : IToggleable {
        internal int index;
        private FaceSizeNodeOrdering owner;

        public NodeEnumerator(FaceSizeNodeOrdering ordering) {
            this.owner = ordering;
            this.index = 0;
        }

        public bool IsEnabled() {
            return (this.index < this.owner.nodeOrder.Length);
        }

        /// <summary>
        /// Reading the value is what advances: index moves first and the element before it is
        /// returned, so callers' loops need no step clause. Call it only while IsEnabled is true.
        /// </summary>
        public object GetValue() {
            ++this.index;
            return this.owner.nodeOrder[this.index - 1];
        }

        /// <summary>
        /// Toggle has no effect on this enumerator.
        /// </summary>
        public void Toggle() {
        }
    }
}
