/*
 * Builds a planar embedding of a laid-out graph from its current drawing, then puts back the parts
 * it left out. Start first hides the selected nodes and the flagged edges. EmbedDrawing then turns
 * the rest of the drawing into the target embedding: it splits edges at their crossings into dummy
 * nodes and hides the edges it cannot use. Start next reinserts the hidden nodes and edges with a
 * FaceEdgeEditor, or, when no edges remain, embeds the whole graph with a PlanarSolver. It then
 * triangulates and flags every segment of a reinserted edge in the removed-edge map. SetTarget
 * must be called before Start, and Finish restores the layout and drops flagged edges afterwards.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

/// <summary>
/// Configuration lives in fields that are set before Start. The removed-edge map is read by Start
/// as input and also written as output, with the pieces of every edge that had to be reinserted.
/// </summary>
internal class EdgeCostProvider : IResettable, ITimeLimitedStep {
    /// <summary>
    /// Target embedding; its Graph() is cast to LayoutGraph, and Start returns at once while this
    /// is null.
    /// </summary>
    private PlanarizedEmbedding embedding;
    /// <summary>
    /// When true, EmbedDrawing folds crossing-marked dummies inside a node's enlarged box back into
    /// the edge and keeps their points as ports; when false it removes every crossing-marked dummy.
    /// </summary>
    private bool keepPorts;
    /// <summary>
    /// Read in Start to choose which edges to hide, then written with true for every segment and
    /// linked twin that comes from a hidden edge; may be null.
    /// </summary>
    private IEdgeMap removedEdges;
    /// <summary>
    /// Nodes flagged true here are hidden with all their edges before embedding and reinserted one
    /// at a time; null skips that stage.
    /// </summary>
    private INodeMap selectedNodes;
    public virtual long TimeLimit {
        get {
            return timeLimit;
        }
    }
    /// <summary>
    /// Budget in milliseconds for a whole Start call: the edge editor gets what is left after
    /// embedding, and the PlanarSolver gets it unchanged.
    /// </summary>
    public virtual void SetTimeLimit(long value) {
        timeLimit = value;
    }
    /// <summary>
    /// Must be called before Start and Finish, since Finish uses the target directly.
    /// </summary>
    public virtual void SetTarget(PlanarizedEmbedding target) {
        embedding = target;
    }
    public virtual IEdgeMap RemovedEdges {
        set {
            removedEdges = value;
        }
    }
    public virtual INodeMap SelectedNodes {
        set {
            selectedNodes = value;
        }
    }
    public virtual bool KeepPorts {
        get {
            return keepPorts;
        }
        set {
            keepPorts = value;
        }
    }
    // The names OrthogonalLayout uses: the incremental edges are the ones removed and reinserted,
    // the incremental nodes the selected ones, and the grid is kept by keeping the ports.
    public virtual void SetIncrementalEdges(IEdgeMap edges) => RemovedEdges = edges;
    public virtual void SetIncrementalNodes(INodeMap nodes) => SelectedNodes = nodes;
    public virtual void SetKeepGrid(bool keepGrid) => KeepPorts = keepGrid;
    /// <summary>
    /// Works in stages on the embedding's graph: hide selected nodes and flagged edges, embed what
    /// remains, reinsert, triangulate, then report reinserted pieces through the removed-edge map.
    /// Later stages read back the hidden-node list and the per-node edge lists built in the first
    /// stage.
    /// </summary>
    public virtual void Start() {
        if (embedding == null) {
            return;
        }
        // With the start time, the editor later gets only the part of the time limit that
        // EmbedDrawing did not use.
        long startTime = LangSupport.GetFixedTimeMillis();
        LayoutGraph graph = (LayoutGraph)embedding.Graph();
        NodeList hiddenNodes = new NodeList();
        // For each hidden node, the edges it still had when it was hidden; reinsertion and the
        // final flagging read these lists instead of the node's cursor.
        INodeMap hiddenNodeEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        if (selectedNodes != null) {
            // Each selected node gets the key edgeCount minus the number of its edges that lead
            // outside the selection, counted once per edge. For example, with 10 edges in the
            // graph, a node with 3 unselected neighbours gets 7.
            INodeStack queue = new NodeIndexedQueue(graph);
            int edgeCount = graph.EdgeCount;
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok) {
                Node node = nodeCursor.Node;
                if (selectedNodes.GetBool(node)) {
                    int outsideNeighbors = 0;
                    IEdgeCursor edgeCursor = node.GetEdgeCursor();
                    while (edgeCursor.Ok) {
                        Node neighbor = edgeCursor.Edge.Opposite(node);
                        if (!selectedNodes.GetBool(neighbor)) {
                            outsideNeighbors++;
                        }
                        edgeCursor.Next();
                    }
                    queue.Assign(node, edgeCount - outsideNeighbors);
                }
                nodeCursor.Next();
            }
            // Nodes leave the queue in the order it yields them. After each pop, every
            // still-queued neighbour has its key lowered by one per connecting edge, so the order
            // reacts to which neighbours are already gone. hiddenNodes records this order.
            while (!queue.IsReady()) {
                Node node = queue.Pop();
                hiddenNodes.Add(node);
                IEdgeCursor edgeCursor = node.GetEdgeCursor();
                while (edgeCursor.Ok) {
                    Node neighbor = edgeCursor.Edge.Opposite(node);
                    if (queue.Contains(neighbor)) {
                        int key = queue.IndexOf(neighbor);
                        queue.Push(neighbor, key - 1);
                    }
                    edgeCursor.Next();
                }
            }
            // Hiding runs from the last popped node back to the first. The reinsertion loop walks
            // hiddenNodes forward, so it brings nodes back in the reverse of the order they were
            // hidden.
            for (ListCell cell = hiddenNodes.LastCell; cell != null; cell = cell.Pred()) {
                Node node = (Node)cell.Info;
                // The node's edge list is copied before any of its edges are hidden here.
                hiddenNodeEdges.Set(node, new EdgeList(node.GetEdgeCursor()));
                IEdgeCursor edgeCursor = node.GetEdgeCursor();
                while (edgeCursor.Ok) {
                    Edge edge = edgeCursor.Edge;
                    // Only edges still in the graph are hidden and flagged, so an edge shared with
                    // a node hidden earlier in this loop is handled once.
                    if (graph.Contains(edge)) {
                        graph.Hide(edge);
                        // The caller's map now shows these edges as removed. They do not reach
                        // removedEdgeList below, because they are no longer in the graph when that
                        // loop checks Contains.
                        if (removedEdges != null) {
                            removedEdges.SetBool(edge, true);
                        }
                    }
                    edgeCursor.Next();
                }
                graph.Hide(node);
            }
        }
        // Edges that the final Compact reinserts; EmbedDrawing appends to this list the edges it
        // cannot take from the drawing.
        EdgeList removedEdgeList = new EdgeList();
        if (removedEdges != null) {
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok) {
                Edge edge = edgeCursor.Edge;
                if (removedEdges.GetBool(edge) && graph.Contains(edge)) {
                    graph.Hide(edge);
                    removedEdgeList.Add(edge);
                }
                edgeCursor.Next();
            }
        }
        // EmbedDrawing runs only when some edge is left; with none, the solver branch below embeds
        // everything.
        if (graph.EdgeCount > 0) {
            EmbedDrawing(graph, removedEdgeList);
        }
        // Tested again because EmbedDrawing may hide every remaining edge, and then the solver
        // branch runs instead of the editor.
        if (graph.EdgeCount > 0) {
            FaceEdgeEditor editor = new FaceEdgeEditor(embedding);
            long now = LangSupport.GetFixedTimeMillis();
            // Elapsed time is taken off the limit; with the default of long.MaxValue the result
            // stays positive.
            long remaining = timeLimit - (now - startTime);
            editor.Limit = remaining;
            // Nodes come back in the order they were popped, the reverse of hiding.
            INodeCursor hiddenCursor = hiddenNodes.Nodes();
            while (hiddenCursor.Ok) {
                Node node = hiddenCursor.Node;
                graph.Unhide(node);
                EdgeList nodeEdges = (EdgeList)hiddenNodeEdges.Get(node);
                // A node with no recorded edges is only unhidden and gets no connector.
                if (!nodeEdges.IsEmpty()) {
                    Edge bestEdge = null;
                    int bestCount = int.MaxValue;
                    // The faces are copied into a list first, because each probe below splits and
                    // re-merges faces while this loop runs.
                    YList faces = new YList(embedding.GetFaceCursor());
                    ICursor faceCursor = faces.Cursor();
                    while (faceCursor.Ok) {
                        Face face = (Face)faceCursor.Current;
                        Edge anchor = null;
                        IEdgeCursor faceEdges = face.GetEdgeCursor();
                        // The anchor is the first face edge whose target is unmarked in the
                        // embedding; a face with no such edge is skipped.
                        while (faceEdges.Ok) {
                            Edge faceEdge = faceEdges.Edge;
                            if (embedding.IsUnmarked(faceEdge.Target)) {
                                anchor = faceEdge;
                                break;
                            }
                            faceEdges.Next();
                        }
                        if (anchor != null) {
                            // A temporary edge from the anchor's target to the node puts the node
                            // inside this face; GetEdgeCount then gives the cost of routing all
                            // the node's recorded edges from there.
                            Edge probe = graph.CreateEdge(anchor.Target, node);
                            embedding.CreateBridgeFace(probe, anchor, null);
                            int count = editor.GetEdgeCount(nodeEdges);
                            // The lowest count wins, and on a tie the placement wins if the probe
                            // lies on the outer face. Example: a count of 3 in an inner face, then
                            // 3 in the outer face, keeps the outer face's anchor.
                            if (count < bestCount || count == bestCount && (object)embedding.GetFace(probe) == (object)embedding.OuterFace()) {
                                bestCount = count;
                                bestEdge = anchor;
                            }
                            // Undoes the probe so the next face is tried on an unchanged
                            // embedding: the faces are merged back, and both the probe and its
                            // linked twin are removed from the graph.
                            embedding.MergeFacesAcrossEdge(probe);
                            graph.Unhide(probe);
                            graph.RemoveEdge(probe);
                            graph.Unhide(embedding.GetLinkedEdge(probe));
                            graph.RemoveEdge(embedding.GetLinkedEdge(probe));
                        }
                        faceCursor.Next();
                    }
                    // The node is placed in the best face found and its edges are inserted by
                    // Compact while the connector holds it there. The connector is then taken out
                    // the same way as a probe.
                    Edge connector = graph.CreateEdge(bestEdge.Target, node);
                    embedding.CreateBridgeFace(connector, bestEdge, null);
                    editor.Compact(nodeEdges);
                    embedding.MergeFacesAcrossEdge(connector);
                    graph.Unhide(connector);
                    graph.RemoveEdge(connector);
                    graph.Unhide(embedding.GetLinkedEdge(connector));
                    graph.RemoveEdge(embedding.GetLinkedEdge(connector));
                }
                hiddenCursor.Next();
            }
            // Edges hidden at the start or by EmbedDrawing are inserted last, after all nodes are
            // back.
            editor.Compact(removedEdgeList);
        } else {
            // With no edges left from the drawing, everything hidden is put back and the solver
            // builds the embedding of the whole graph.
            PlanarSolver solver = new PlanarSolver();
            solver.SetTimeLimit(timeLimit);
            IEdgeCursor removedCursor = removedEdgeList.Edges();
            while (removedCursor.Ok) {
                graph.Unhide(removedCursor.Edge);
                removedCursor.Next();
            }
            INodeCursor hiddenCursor = hiddenNodes.Nodes();
            while (hiddenCursor.Ok) {
                Node node = hiddenCursor.Node;
                graph.Unhide(node);
                IEdgeCursor nodeEdgeCursor = ((EdgeList)hiddenNodeEdges.Get(node)).Edges();
                while (nodeEdgeCursor.Ok) {
                    Edge edge = nodeEdgeCursor.Edge;
                    // Edges already back in the graph are not unhidden a second time.
                    if (!graph.Contains(edge)) {
                        graph.Unhide(edge);
                    }
                    nodeEdgeCursor.Next();
                }
                hiddenCursor.Next();
            }
            solver.SetTarget(embedding);
            solver.Start();
        }
        // When no outer face is listed, the face of the graph's first edge is taken, so at least
        // one edge must exist here.
        if (!embedding.IsOuterFaceListed()) {
            embedding.OuterFace(embedding.GetFace(graph.GetEdgeCursor().Edge));
        }
        embedding.Triangulate();
        // The caller's map ends up flagging every segment, and its linked twin, that the embedding
        // made from a reinserted edge. For example, an edge crossed twice gives three segments and
        // six flags.
        if (removedEdges != null) {
            IEdgeCursor removedCursor = removedEdgeList.Edges();
            while (removedCursor.Ok) {
                Edge edge = removedCursor.Edge;
                IEdgeCursor segmentCursor = embedding.GetSegments(edge);
                while (segmentCursor.Ok) {
                    Edge segment = segmentCursor.Edge;
                    removedEdges.SetBool(segment, true);
                    removedEdges.SetBool(embedding.GetLinkedEdge(segment), true);
                    segmentCursor.Next();
                }
                removedCursor.Next();
            }
        }
        // The edges of reinserted nodes are flagged the same way, from the lists recorded when
        // those nodes were hidden.
        if (removedEdges != null) {
            INodeCursor hiddenCursor = hiddenNodes.Nodes();
            while (hiddenCursor.Ok) {
                Node node = hiddenCursor.Node;
                IEdgeCursor nodeEdgeCursor = ((EdgeList)hiddenNodeEdges.Get(node)).Edges();
                while (nodeEdgeCursor.Ok) {
                    IEdgeCursor segmentCursor = embedding.GetSegments(nodeEdgeCursor.Edge);
                    while (segmentCursor.Ok) {
                        Edge segment = segmentCursor.Edge;
                        removedEdges.SetBool(segment, true);
                        removedEdges.SetBool(embedding.GetLinkedEdge(segment), true);
                        segmentCursor.Next();
                    }
                    nodeEdgeCursor.Next();
                }
                hiddenCursor.Next();
            }
        }
    }
    /// <summary>
    /// True when the port at the chosen end lies exactly on one of the four lines through the node
    /// box's sides. The test uses exact equality, so a port at x = 10.0000001 beside a box at x =
    /// 10 fails.
    /// </summary>
    private static bool IsOnNodeBorder(Edge edge, bool atSource, LayoutGraph graph) {
        INodeLayout layout = atSource ? graph.GetNodeLayout(edge.Source) : graph.GetNodeLayout(edge.Target);
        YPoint port = atSource ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge);
        return port.Y == layout.Y || port.X == layout.X || port.X == layout.X + layout.Width || port.Y == layout.Y + layout.Height;
    }
    /// <summary>
    /// Every edge becomes a polyline from node centre to node centre, and CrossingResolver splits
    /// these polylines where they intersect. Intersection and bend points become dummy nodes, and
    /// edges whose geometry does not fit are appended to hiddenEdges and hidden. An original edge
    /// that crosses others is replaced by a chain through the dummies, and the embedding is told it
    /// was split.
    /// </summary>
    private void EmbedDrawing(LayoutGraph graph, EdgeList hiddenEdges) {
        // Clipping puts each edge's end points on its node bounds before the border test below
        // checks them.
        LayoutGraphUtilities.ClipEdgesOnBounds(graph);
        IPointGeometry geometry = GeometryPredicates.Instance();
        INodeMap nodeBoxes = graph.CreateNodeMap();
        INodeMap nodeCenters = graph.CreateNodeMap();
        IEdgeMap edgeSegments = graph.CreateEdgeMap();
        // Groups nodes by centre point; the key is the point, so nodes whose centres are equal
        // points share one group.
        HashMap nodesByCenter = new HashMap();
        INodeCursor centerCursor = graph.GetNodeCursor();
        while (centerCursor.Ok) {
            Node node = centerCursor.Node;
            double centerX = graph.GetCenterX(node);
            double centerY = graph.GetCenterY(node);
            object center = CreatePoint(centerX, centerY, geometry);
            nodeCenters.Set(node, center);
            ObjectArrayList sameCenter = (ObjectArrayList)nodesByCenter[center];
            if (sameCenter == null) {
                sameCenter = new ObjectArrayList();
                nodesByCenter[center] = sameCenter;
            }
            sameCenter.Add(node);
            centerCursor.Next();
        }
        // Boxes use floored coordinates and reach one margin to the left and top but twice the
        // margin past the width and height. For x = 10.7 and width 20, the box spans x from 9 to
        // 32. They are read only in the keepPorts pass.
        double margin = 1d;
        INodeCursor boxCursor = graph.GetNodeCursor();
        while (boxCursor.Ok) {
            Node node = boxCursor.Node;
            double x = System.Math.Floor(graph.GetX(node));
            double y = System.Math.Floor(graph.GetY(node));
            double width = System.Math.Floor(graph.GetWidth(node));
            double height = System.Math.Floor(graph.GetHeight(node));
            HomogeneousPoint[] box = new HomogeneousPoint[4];
            box[0] = CreatePoint(x - margin, y - margin, geometry);
            box[1] = CreatePoint(x + width + 2d * margin, y - margin, geometry);
            box[2] = CreatePoint(x + width + 2d * margin, y + height + 2d * margin, geometry);
            box[3] = CreatePoint(x - margin, y + height + 2d * margin, geometry);
            nodeBoxes.Set(node, box);
            boxCursor.Next();
        }
        INodeMap duplicates = graph.CreateNodeMap();
        HashMap uniqueByCenter = new HashMap(nodesByCenter.Count);
        IToggleable keys = CollectionExtensions.AsIterator<object>(nodesByCenter.Keys);
        while (keys.IsEnabled()) {
            object key = keys.GetValue();
            ObjectArrayList group = (ObjectArrayList)nodesByCenter[key];
            // Every node after the first in a group is a duplicate, and the first is the one kept
            // for that centre.
            for (int i = 1; i < group.Count; i++) {
                Node duplicate = (Node)group[i];
                duplicates.SetBool(duplicate, true);
            }
            uniqueByCenter[key] = group[0];
        }
        // From here on nodesByCenter maps a centre point to a single node; this is how planar
        // points are recognised as node centres below.
        nodesByCenter = uniqueByCenter;
        IEdgeCursor borderCursor = graph.GetEdgeCursor();
        while (borderCursor.Ok) {
            Edge edge = borderCursor.Edge;
            // Edges at a duplicate node, or with either port off its node's border lines, are not
            // embedded from the drawing. They go to hiddenEdges and are reinserted later by Start.
            if (duplicates.GetBool(edge.Source) || duplicates.GetBool(edge.Target) || !IsOnNodeBorder(edge, true, graph) || !IsOnNodeBorder(edge, false, graph)) {
                hiddenEdges.Add(edge);
                graph.Hide(edge);
            }
            borderCursor.Next();
        }
        NodeList duplicateNodes = new NodeList();
        INodeCursor duplicateCursor = graph.GetNodeCursor();
        while (duplicateCursor.Ok) {
            Node node = duplicateCursor.Node;
            if (duplicates.GetBool(node)) {
                duplicateNodes.Add(node);
                // Duplicate nodes stay hidden while the drawing is embedded and are unhidden near
                // the end of this method.
                graph.Hide(node);
            }
            duplicateCursor.Next();
        }
        graph.DisposeNodeMap(duplicates);
        // Ports are first moved off node corners, then edges sharing a port point get end points
        // spaced along the side, over at most 1 unit.
        PortSpreader spreader = new PortSpreader(graph, geometry, 1d);
        spreader.SpreadNodeCorners();
        spreader.SpreadPorts();
        YList segments = new YList();
        IDictionary<object, object> edgeBySegment = new HashMap();
        // Each edge becomes segments from the source centre through every path point to the target
        // centre, skipping any point equal to the one before. A path made of source port, one bend
        // and target port gives up to four segments.
        IEdgeCursor segmentCursor = graph.GetEdgeCursor();
        while (segmentCursor.Ok) {
            Edge edge = segmentCursor.Edge;
            ObjectArrayList points = new ObjectArrayList();
            HomogeneousPoint sourceCenter = (HomogeneousPoint)nodeCenters.Get(edge.Source);
            HomogeneousPoint targetCenter = (HomogeneousPoint)nodeCenters.Get(edge.Target);
            points.Add(sourceCenter);
            HomogeneousPoint previous = sourceCenter;
            IPointCursor pathCursor = graph.GetPath(edge).Points();
            while (pathCursor.Ok) {
                YPoint pathPoint = pathCursor.Point;
                double pointX = pathPoint.X;
                double pointY = pathPoint.Y;
                HomogeneousPoint point = CreatePoint(pointX, pointY, geometry);
                if (!point.Equals(previous)) {
                    points.Add(point);
                }
                previous = point;
                pathCursor.Next();
            }
            if (!targetCenter.Equals(previous)) {
                points.Add(targetCenter);
            }
            ObjectArrayList edgePieces = new ObjectArrayList(points.Count - 1);
            for (int i = 1; i < points.Count; i++) {
                SegmentPair segment = geometry.GetSegment((HomogeneousPoint)points[i - 1], (HomogeneousPoint)points[i]);
                segments.Add(segment);
                edgePieces.Add(segment);
                // ObjectKey makes this lookup go by segment identity, so equal-looking segments
                // from different edges stay apart.
                edgeBySegment[ObjectKey.Create(segment)] = edge;
            }
            edgeSegments.Set(edge, edgePieces);
            segmentCursor.Next();
        }
        Graph planarGraph = new Graph();
        PlanarEmbedding planar = new PlanarEmbedding(planarGraph);
        INodeMap planarPoints = planarGraph.CreateNodeMap();
        IEdgeMap planarSegments = planarGraph.CreateEdgeMap();
        // RebuildEdges fills planarPoints for each planar node and planarSegments for each planar
        // edge. The segment stored for a planar edge is what links it back to an original edge
        // below.
        new CrossingResolver().RebuildEdges(geometry, segments, planar, planarPoints, planarSegments);
        IEdgeMap originalEdges = planarGraph.CreateEdgeMap();
        INodeMap originalNodes = planarGraph.CreateNodeMap();
        IEdgeCursor originalCursor = planarGraph.GetEdgeCursor();
        while (originalCursor.Ok) {
            Edge planarEdge = originalCursor.Edge;
            object segment = planarSegments.Get(planarEdge);
            Edge original = (Edge)edgeBySegment[ObjectKey.Create(segment)];
            originalEdges.Set(planarEdge, original);
            // A planar edge and its linked twin map to the same original, so either direction can
            // be traced back.
            originalEdges.Set(planar.GetLinkedEdge(planarEdge), original);
            originalCursor.Next();
        }
        IEdgeMap invalidEdges = graph.CreateEdgeMap();
        // Stores each planar edge's position among its source's out-edges; the graph edges later
        // copy this index, so their out-edges can be sorted into the same order.
        IEdgeMap outEdgeIndex = planarGraph.CreateEdgeMap();
        INodeCursor planarNodeCursor = planarGraph.GetNodeCursor();
        while (planarNodeCursor.Ok) {
            Node planarNode = planarNodeCursor.Node;
            int index = 0;
            IEdgeCursor indexCursor = planarNode.GetOutEdgeCursor(null);
            while (indexCursor.Ok) {
                outEdgeIndex.SetInt(indexCursor.Edge, index++);
                indexCursor.Next();
            }
            object point = planarPoints.Get(planarNode);
            // A point that is not a kept node centre has to pass the checks below. The variable
            // isCrossing means the point is acceptable; it stays true unless a check sets it
            // false.
            Node original = (Node)nodesByCenter[point];
            if (original == null) {
                bool isCrossing = true;
                Edge[] outEdges = new Edge[planarNode.OutDegree];
                Edge[] inEdges = new Edge[planarNode.InDegree];
                int outIndex = 0;
                IEdgeCursor outCursor = planarNode.GetOutEdgeCursor(null);
                while (outCursor.Ok) {
                    outEdges[outIndex++] = outCursor.Edge;
                    outCursor.Next();
                }
                int inIndex = 0;
                IEdgeCursor inCursor = planarNode.GetInEdgeCursor(null);
                while (inCursor.Ok) {
                    inEdges[inIndex++] = inCursor.Edge;
                    inCursor.Next();
                }
                // With two in-edges and two out-edges, the point is acceptable only if both pairs
                // belong to one original edge, as at a bend of that edge. Two different edges
                // touching here make the point unacceptable.
                if (planarNode.OutDegree == 2 && planarNode.InDegree == 2) {
                    if (originalEdges.Get(outEdges[0]) != originalEdges.Get(outEdges[1]) || originalEdges.Get(inEdges[0]) != originalEdges.Get(inEdges[1])) {
                        isCrossing = false;
                    }
                } else if (planarNode.OutDegree == 4 && planarNode.InDegree == 4) {
                    // With four in-edges and four out-edges, the point is acceptable only when
                    // out-edges 0 and 2 share one original and 1 and 3 share another. The two
                    // edges then alternate around the point and truly cross rather than touch.
                    if (originalEdges.Get(outEdges[0]) == originalEdges.Get(outEdges[2]) && originalEdges.Get(outEdges[1]) == originalEdges.Get(outEdges[3]) && originalEdges.Get(outEdges[0]) != originalEdges.Get(outEdges[1])) {
                        isCrossing = true;
                    } else {
                        isCrossing = false;
                    }
                } else {
                    // Any other degree, such as three edges meeting at one point, invalidates
                    // every original edge through the point.
                    IEdgeCursor invalidCursor = planarNode.GetOutEdgeCursor(null);
                    while (invalidCursor.Ok) {
                        Edge originalEdge = (Edge)originalEdges.Get(invalidCursor.Edge);
                        invalidEdges.SetBool(originalEdge, true);
                        invalidCursor.Next();
                    }
                }
                if (!isCrossing) {
                    IEdgeCursor invalidCursor = planarNode.GetOutEdgeCursor(null);
                    while (invalidCursor.Ok) {
                        Edge originalEdge = (Edge)originalEdges.Get(invalidCursor.Edge);
                        invalidEdges.SetBool(originalEdge, true);
                        invalidCursor.Next();
                    }
                }
            } else {
                // At a node centre, each out-edge must be the first segment of an edge leaving
                // this node or the last segment of an edge entering it. Otherwise the edge runs
                // through the node and is invalid.
                IEdgeCursor portCursor = planarNode.GetOutEdgeCursor(null);
                while (portCursor.Ok) {
                    // The planar point is recorded as this node only when it has at least one
                    // out-edge.
                    originalNodes.Set(planarNode, original);
                    Edge planarEdge = portCursor.Edge;
                    object segment = planarSegments.Get(planarEdge);
                    Edge originalEdge = (Edge)originalEdges.Get(planarEdge);
                    ObjectArrayList pieces = (ObjectArrayList)edgeSegments.Get(originalEdge);
                    object first = pieces[0];
                    object last = pieces[pieces.Count - 1];
                    bool startsHere = (object)originalEdge.Source == (object)original && segment == first;
                    bool endsHere = (object)originalEdge.Target == (object)original && segment == last;
                    if (!startsHere && !endsHere) {
                        invalidEdges.SetBool(originalEdge, true);
                    }
                    portCursor.Next();
                }
            }
            planarNodeCursor.Next();
        }
        // Invalidating edges changes the valid counts at other points, so the pass repeats until
        // nothing changes. A non-node point survives only with 2 or 4 valid out-edges. For
        // example, a crossing between a valid and an invalidated edge drops from 4 to 2 and is
        // kept, while a point with 3 is removed and invalidates all its edges.
        bool changed = true;
        while (changed) {
            changed = false;
            INodeCursor pruneCursor = planarGraph.GetNodeCursor();
            while (pruneCursor.Ok) {
                Node planarNode = pruneCursor.Node;
                if (originalNodes.Get(planarNode) == null) {
                    int validCount = 0;
                    IEdgeCursor countCursor = planarNode.GetOutEdgeCursor(null);
                    while (countCursor.Ok) {
                        Edge originalEdge = (Edge)originalEdges.Get(countCursor.Edge);
                        if (!invalidEdges.GetBool(originalEdge)) {
                            validCount++;
                        }
                        countCursor.Next();
                    }
                    if (validCount != 4 && validCount != 2) {
                        IEdgeCursor invalidCursor = planarNode.GetOutEdgeCursor(null);
                        while (invalidCursor.Ok) {
                            Edge originalEdge = (Edge)originalEdges.Get(invalidCursor.Edge);
                            invalidEdges.SetBool(originalEdge, true);
                            invalidCursor.Next();
                        }
                        planarGraph.RemoveNode(planarNode);
                        changed = true;
                    }
                }
                pruneCursor.Next();
            }
        }
        // Planar edges of invalid originals are dropped here; the originals themselves are hidden
        // in the graph further down.
        IEdgeCursor removeCursor = planarGraph.GetEdgeCursor();
        while (removeCursor.Ok) {
            Edge planarEdge = removeCursor.Edge;
            if (invalidEdges.GetBool(originalEdges.Get(planarEdge))) {
                planarGraph.RemoveEdge(planarEdge);
            }
            removeCursor.Next();
        }
        // Every remaining point that is not a node centre gets a zero-size dummy node in the graph
        // at that point. A point with four out-edges is passed to Mark, one with two to
        // MarkCrossing.
        INodeCursor createCursor = planarGraph.GetNodeCursor();
        while (createCursor.Ok) {
            Node planarNode = createCursor.Node;
            if (originalNodes.Get(planarNode) == null) {
                Node dummy = graph.CreateNode();
                graph.SetSize(dummy, 0d, 0d);
                nodeCenters.Set(dummy, planarPoints.Get(planarNode));
                graph.SetCenter(dummy, geometry.GetPoint((HomogeneousPoint)planarPoints.Get(planarNode)));
                originalNodes.Set(planarNode, dummy);
                if (planarNode.OutDegree == 4) {
                    embedding.Mark(dummy);
                } else if (planarNode.OutDegree == 2) {
                    embedding.MarkCrossing(dummy);
                }
            }
            createCursor.Next();
        }
        // The outer face is the first face whose corner points get a winding sign of zero from
        // PointRegionClassifier; if no face does, the first face is taken.
        planar.TraceFaces();
        IBendCursor faceCursor = planar.GetFaceCursor();
        while (faceCursor.Ok) {
            Face face = faceCursor.GetBend();
            YList facePoints = new YList();
            IEdgeCursor faceEdges = face.GetEdgeCursor();
            while (faceEdges.Ok) {
                facePoints.Add(planarPoints.Get(faceEdges.Edge.Source));
                faceEdges.Next();
            }
            if (new PointRegionClassifier((HomogeneousPoint[])facePoints.ToArray(new HomogeneousPoint[0]), true, geometry).GetWindingSign() == 0) {
                planar.OuterFace(face);
                break;
            }
            faceCursor.Next();
        }
        if (planar.OuterFace() == null && planar.CountFaces() > 0) {
            planar.OuterFace(planar.GetFaceCursor().GetBend());
        }
        IEdgeCursor hideCursor = graph.GetEdgeCursor();
        while (hideCursor.Ok) {
            Edge edge = hideCursor.Edge;
            if (invalidEdges.GetBool(edge)) {
                hiddenEdges.Add(edge);
                graph.Hide(edge);
            }
            hideCursor.Next();
        }
        graph.DisposeEdgeMap(invalidEdges);
        IEdgeMap planarByEdge = graph.CreateEdgeMap();
        IEdgeMap edgeOrder = graph.CreateEdgeMap();
        IEdgeMap edgeByPlanar = planarGraph.CreateEdgeMap();
        // Two passes: non-flagged planar edges get graph edges first. That way the flagged twins
        // in the second pass can be linked, through edgeByPlanar, to a partner that already
        // exists.
        IEdgeCursor copyCursor = planarGraph.GetEdgeCursor();
        while (copyCursor.Ok) {
            Edge planarEdge = copyCursor.Edge;
            Node source = (Node)originalNodes.Get(planarEdge.Source);
            Node target = (Node)originalNodes.Get(planarEdge.Target);
            Edge copy = null;
            if (!planar.IsEdgeFlagged(planarEdge)) {
                // A segment between two unmarked nodes is the whole original edge and is reused; a
                // segment touching a dummy needs a new edge.
                if (embedding.IsUnmarked(source) && embedding.IsUnmarked(target)) {
                    copy = (Edge)originalEdges.Get(planarEdge);
                } else {
                    copy = graph.CreateEdge(source, target);
                }
                planarByEdge.Set(copy, planarEdge);
                edgeByPlanar.Set(planarEdge, copy);
                edgeOrder.SetInt(copy, outEdgeIndex.GetInt(planarEdge));
            }
            copyCursor.Next();
        }
        IEdgeCursor mirrorCursor = planarGraph.GetEdgeCursor();
        while (mirrorCursor.Ok) {
            Edge planarEdge = mirrorCursor.Edge;
            Node source = (Node)originalNodes.Get(planarEdge.Source);
            Node target = (Node)originalNodes.Get(planarEdge.Target);
            Edge mirror = null;
            if (planar.IsEdgeFlagged(planarEdge)) {
                // Each flagged planar edge becomes a new graph edge, marked with MarkEdge and
                // linked to the copy of its planar twin.
                mirror = graph.CreateEdge(source, target);
                embedding.MarkEdge(mirror);
                embedding.LinkEdges(mirror, (Edge)edgeByPlanar.Get(planar.GetLinkedEdge(planarEdge)));
                planarByEdge.Set(mirror, planarEdge);
                edgeByPlanar.Set(planarEdge, mirror);
                edgeOrder.SetInt(mirror, outEdgeIndex.GetInt(planarEdge));
            }
            mirrorCursor.Next();
        }
        // Graph edges with no planar counterpart are hidden, such as an original edge now replaced
        // by new edges through dummies.
        EdgeList unmappedEdges = new EdgeList();
        IEdgeCursor unmappedCursor = graph.GetEdgeCursor();
        while (unmappedCursor.Ok) {
            Edge edge = unmappedCursor.Edge;
            if (planarByEdge.Get(edge) == null) {
                unmappedEdges.Add(edge);
                graph.Hide(edge);
            }
            unmappedCursor.Next();
        }
        // For each out-edge from an unmarked node into a dummy, the chain is followed through the
        // dummies to the next unmarked node. At each dummy it takes the first out-edge with the
        // same original. For example, an edge crossing one other edge gives a chain of two edges,
        // which the embedding is told replaces the original.
        INodeCursor splitCursor = graph.GetNodeCursor();
        while (splitCursor.Ok) {
            Node node = splitCursor.Node;
            if (embedding.IsUnmarked(node)) {
                IEdgeCursor outCursor = node.GetOutEdgeCursor(null);
                while (outCursor.Ok) {
                    Edge edge = outCursor.Edge;
                    if (!embedding.IsEdgeFlagged(edge) && !embedding.IsUnmarked(edge.Target)) {
                        EdgeList chain = new EdgeList();
                        Edge original = (Edge)originalEdges.Get(planarByEdge.Get(edge));
                        while (!embedding.IsUnmarked(edge.Target)) {
                            Node crossing = edge.Target;
                            chain.Add(edge);
                            IEdgeCursor nextCursor = crossing.GetOutEdgeCursor(null);
                            while (nextCursor.Ok) {
                                edge = nextCursor.Edge;
                                if (originalEdges.Get(planarByEdge.Get(edge)) == (object)original) {
                                    break;
                                }
                                nextCursor.Next();
                            }
                        }
                        chain.Add(edge);
                        embedding.NotifyEdgeSplit(original, chain.ToEdgeArray());
                        embedding.RecoverEdge(original, chain, ToggleSetting.Disabled);
                    }
                    outCursor.Next();
                }
            }
            splitCursor.Next();
        }
        // Sorting by the stored indices gives every node the out-edge order of its planar
        // counterpart before the faces are traced.
        IComparer<object> orderComparer = new EdgeIndexComparer(edgeOrder);
        INodeCursor sortCursor = graph.GetNodeCursor();
        while (sortCursor.Ok) {
            sortCursor.Node.SortOutEdges(orderComparer);
            sortCursor.Next();
        }
        // The outer face is carried over from the planar embedding through the copy of one of its
        // edges.
        if (planar.OuterFace() != null) {
            embedding.TraceFaces();
            Edge outerEdge = planar.OuterFace().GetEdgeCursor().Edge;
            embedding.OuterFace(embedding.GetFace((Edge)edgeByPlanar.Get(outerEdge)));
        }
        // For each out-edge of an unmarked node, crossing-marked dummies met in a row are removed
        // while their points lie inside the node's enlarged box. The last removed point becomes
        // the edge's source port, and the target port is the source point of the other in-edge at
        // that dummy. Both are mirrored onto the linked twin.
        if (keepPorts) {
            INodeCursor keepCursor = graph.GetNodeCursor();
            while (keepCursor.Ok) {
                Node node = keepCursor.Node;
                if (embedding.IsUnmarked(node)) {
                    EdgeList outEdgeList = new EdgeList(node.GetOutEdgeCursor(null));
                    IEdgeCursor outCursor = outEdgeList.Edges();
                    while (outCursor.Ok) {
                        Edge edge = outCursor.Edge;
                        YPoint sourcePoint = null;
                        YPoint targetPoint = null;
                        HomogeneousPoint[] box = (HomogeneousPoint[])nodeBoxes.Get(node);
                        while (embedding.IsCrossing(edge.Target)) {
                            Node crossing = edge.Target;
                            HomogeneousPoint crossingPoint = (HomogeneousPoint)nodeCenters.Get(crossing);
                            if (!geometry.ContainsPoint(box, crossingPoint)) {
                                break;
                            }
                            // Of the dummy's two in-edges, the other one is whichever is not the
                            // edge being followed.
                            Edge other = (object)edge == (object)crossing.FirstInEdge ? crossing.LastInEdge : crossing.FirstInEdge;
                            targetPoint = graph.GetSourcePointAbs(other);
                            edge = embedding.RemoveCrossing(crossing);
                            // The merged edge from RemoveCrossing is replaced by its linked twin
                            // when it does not start at this node.
                            if ((object)edge.Source != (object)node) {
                                edge = embedding.GetLinkedEdge(edge);
                            }
                            sourcePoint = geometry.GetPoint(crossingPoint);
                        }
                        if (sourcePoint != null) {
                            graph.SetSourcePointAbs(edge, sourcePoint);
                            graph.SetTargetPointAbs(embedding.GetLinkedEdge(edge), sourcePoint);
                        }
                        if (targetPoint != null) {
                            graph.SetTargetPointAbs(edge, targetPoint);
                            graph.SetSourcePointAbs(embedding.GetLinkedEdge(edge), targetPoint);
                        }
                        outCursor.Next();
                    }
                }
                keepCursor.Next();
            }
        } else {
            // Without keepPorts, every crossing-marked dummy is removed again.
            INodeCursor crossingCursor = graph.GetNodeCursor();
            while (crossingCursor.Ok) {
                Node node = crossingCursor.Node;
                if (embedding.IsCrossing(node)) {
                    embedding.RemoveCrossing(node);
                }
                crossingCursor.Next();
            }
        }
        // The planar maps and node maps are released here. The remaining three edge maps are
        // disposed while the hidden edges are back in the graph; those edges are hidden again
        // afterwards, so Start still finds them outside the embedding.
        planarGraph.DisposeNodeMap(planarPoints);
        planarGraph.DisposeNodeMap(originalNodes);
        planarGraph.DisposeEdgeMap(planarSegments);
        planarGraph.DisposeEdgeMap(originalEdges);
        planarGraph.DisposeEdgeMap(outEdgeIndex);
        planarGraph.DisposeEdgeMap(edgeByPlanar);
        graph.DisposeNodeMap(nodeCenters);
        graph.DisposeNodeMap(nodeBoxes);
        // Duplicate nodes return to the graph, while the edges at them stay in hiddenEdges.
        INodeCursor restoreCursor = duplicateNodes.Nodes();
        while (restoreCursor.Ok) {
            graph.Unhide(restoreCursor.Node);
            restoreCursor.Next();
        }
        IEdgeCursor unhideCursor = hiddenEdges.Edges();
        while (unhideCursor.Ok) {
            graph.Unhide(unhideCursor.Edge);
            unhideCursor.Next();
        }
        graph.DisposeEdgeMap(edgeSegments);
        graph.DisposeEdgeMap(edgeOrder);
        graph.DisposeEdgeMap(planarByEdge);
        IEdgeCursor rehideCursor = hiddenEdges.Edges();
        while (rehideCursor.Ok) {
            graph.Hide(rehideCursor.Edge);
            rehideCursor.Next();
        }
        // Flagged edges of the temporary planar embedding are removed before this method returns.
        planar.RemoveFlaggedEdges();
    }
    /// <summary>
    /// Call after Start; the layout is restored before flagged edges are removed from the
    /// embedding.
    /// </summary>
    public virtual void Finish() {
        embedding.RestoreLayout();
        embedding.RemoveFlaggedEdges();
    }
    /// <summary>
    /// Centres, path points and box corners all go through this one geometry, so they compare as
    /// equal points.
    /// </summary>
    private static HomogeneousPoint CreatePoint(double x, double y, IPointGeometry geometry) {
        return geometry.CreatePoint(x, y);
    }
    /// <summary>
    /// This is long.MaxValue, so unless SetTimeLimit is called the budget never runs out, and
    /// subtracting elapsed time cannot overflow.
    /// </summary>
    private long timeLimit = 9223372036854775807L;
    /// <summary>
    /// Equals compares the wrapped values by reference, while the hash code is the wrapped value's
    /// own. Two distinct segments with equal coordinates therefore give keys that are not equal.
    /// </summary>
    private class ObjectKey {
        private readonly object value;
        private ObjectKey(object value) {
            this.value = value;
        }
        public static ObjectKey Create(object value) {
            return new ObjectKey(value);
        }
        public override bool Equals(object other) {
            if ((object)this == other) {
                return true;
            }
            if (other != null && !(GetType() != other.GetType())) {
                ObjectKey key = (ObjectKey)other;
                if (value != key.value) {
                    return false;
                }
                return true;
            }
            return false;
        }
        public override int GetHashCode() {
            return value.GetHashCode();
        }
    }
    /// <summary>
    /// Changes edge end points in the layout graph. SpreadNodeCorners moves ports off node corners,
    /// and SpreadPorts fans out edges that share one end point along the node side, over at most
    /// maxSpread.
    /// </summary>
    private class PortSpreader {
        /// <summary>
        /// Distance by which a port on a corner is moved along a side.
        /// </summary>
        private const double CornerOffset = 0.1;
        private LayoutGraph graph;
        private IPointGeometry geometry;
        private double maxSpread;
        internal PortSpreader(LayoutGraph graph, IPointGeometry geometry, double maxSpread) {
            this.graph = graph;
            this.geometry = geometry;
            this.maxSpread = maxSpread;
        }
        internal virtual void SpreadPorts() {
            IToggleable entries = CollectionExtensions.GetEntryIterator<object, object>(GroupEdgesByPort());
            while (entries.IsEnabled()) {
                IKeyValuePair entry = (IKeyValuePair)entries.GetValue();
                YPoint port = (YPoint)entry.Key();
                EdgeList edges = (EdgeList)entry.Value();
                // Only ports shared by two or more edges are spread. The node is the first edge's
                // source when its source point equals the port, otherwise its target.
                if (edges.Count >= 2) {
                    Edge firstEdge = edges.Edges().Edge;
                    Node node = graph.GetSourcePointAbs(firstEdge).Equals(port) ? firstEdge.Source : firstEdge.Target;
                    INodeLayout layout = graph.GetNodeLayout(node);
                    int side = GetSide(layout, port);
                    edges.Sort(new EdgeOrderComparer(this, port, side));
                    // The fan is at most maxSpread wide and never wider than the side: the width
                    // for top and bottom (0 and 1), the height otherwise.
                    double spread = System.Math.Min(maxSpread, side < 2 ? layout.Width : layout.Height);
                    // Edges are spaced evenly. If one has no bends, it keeps offset 0 and the
                    // others are placed around it; otherwise the fan is centred on the port. With
                    // three edges and spread 1, step is 0.5 and offsets are -0.5, 0, 0.5; with the
                    // straight edge at index 2 they are -1, -0.5, 0.
                    double step = spread / (edges.Count - 1);
                    int straightIndex = IndexOfStraightEdge(graph, edges);
                    double offset = straightIndex < 0 ? -spread / 2d : -straightIndex * step;
                    IEdgeCursor edgeCursor = edges.Edges();
                    while (edgeCursor.Ok) {
                        Edge edge = edgeCursor.Edge;
                        int bendIndex = -1;
                        bool atSource = edge.Source.Equals(node);
                        YPoint endPoint = atSource ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge);
                        YPoint moved = Shift(side, offset, endPoint);
                        int pointCount = graph.GetEdgeLayout(edge).PointCount();
                        if (atSource) {
                            if (pointCount > 0) {
                                bendIndex = 0;
                            }
                            graph.SetSourcePointAbs(edge, moved);
                        } else {
                            if (pointCount > 0) {
                                bendIndex = pointCount - 1;
                            }
                            graph.SetTargetPointAbs(edge, moved);
                        }
                        // The bend next to the moved end shifts by the same offset, so the first
                        // or last segment keeps its direction.
                        if (bendIndex != -1) {
                            YPoint bend = graph.GetEdgeLayout(edge).GetPoint(bendIndex);
                            bend = Shift(side, offset, bend);
                            graph.GetEdgeLayout(edge).SetPoint(bendIndex, bend.X, bend.Y);
                        }
                        offset += step;
                        edgeCursor.Next();
                    }
                }
            }
        }
        /// <summary>
        /// Index of the first edge without bends in the sorted list, or -1 if every edge has bends.
        /// </summary>
        private static int IndexOfStraightEdge(LayoutGraph graph, EdgeList edges) {
            int index = 0;
            IEdgeCursor edgeCursor = edges.Edges();
            while (edgeCursor.Ok) {
                if (graph.GetEdgeLayout(edgeCursor.Edge).PointCount() == 0) {
                    return index;
                }
                edgeCursor.Next();
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Side codes are those from GetSide: 0 top, 1 bottom, 2 right, 4 left. A positive offset
        /// moves +x on top, -x on the bottom, +y on the right and -y on the left. Any other code, 3
        /// included, throws.
        /// </summary>
        private static YPoint Shift(int side, double offset, YPoint point) {
            switch (side) {
            case 0:
                return new YPoint(point.X + offset, point.Y);
            case 1:
                return new YPoint(point.X - offset, point.Y);
            case 2:
                return new YPoint(point.X, point.Y + offset);
            default:
                throw new System.ArgumentException("Illegal value for pos: " + side.ToString());
            case 4:
                return new YPoint(point.X, point.Y - offset);
            }
        }
        /// <summary>
        /// Orders two edges at the same port by the direction to their next path point, then by how
        /// each turns at its first bend, then by the length of the first segment.
        /// </summary>
        private int CompareEdges(Edge edge1, Edge edge2, YPoint port, int side) {
            bool firstAtSource = graph.GetSourcePointAbs(edge1).Equals(port);
            bool secondAtSource = graph.GetSourcePointAbs(edge2).Equals(port);
            // Paths include both end points, so index 1 and Length - 2 are the points next to the
            // port.
            YPoint[] firstPath = graph.GetPath(edge1).ToArray();
            YPoint[] secondPath = graph.GetPath(edge2).ToArray();
            YPoint firstNext = firstAtSource ? firstPath[1] : firstPath[firstPath.Length - 2];
            YPoint secondNext = secondAtSource ? secondPath[1] : secondPath[secondPath.Length - 2];
            double dx1 = firstNext.X - port.X;
            double dy1 = firstNext.Y - port.Y;
            double dx2 = secondNext.X - port.X;
            double dy2 = secondNext.Y - port.Y;
            int result = side == 0 || side == 1 ? CompareHorizontalSide(dx1, dy1, dx2, dy2) : CompareVerticalSide(side, dx1, dy1, dx2, dy2);
            if (result != 0) {
                return result;
            }
            HomogeneousPoint[] firstEnd = GetEndPoints(firstAtSource, firstPath);
            HomogeneousPoint[] secondEnd = GetEndPoints(secondAtSource, secondPath);
            int turn = CompareTurns(firstEnd, secondEnd);
            // Results -2 and 2 mean both edges turn the same way; length then decides, shorter
            // first for two left turns and longer first otherwise.
            if (turn > -2 && turn < 2) {
                return turn;
            }
            return CompareByLength(dx1, dy1, dx2, dy2, turn == -2);
        }
        /// <summary>
        /// Compares squared lengths; with shorterFirst false, the arguments are swapped so the
        /// longer segment sorts first.
        /// </summary>
        private static int CompareByLength(double dx1, double dy1, double dx2, double dy2, bool shorterFirst) {
            if (!shorterFirst) {
                return zaldaNia.Algorithms.Util.Comparers.Compare(dx2 * dx2 + dy2 * dy2, dx1 * dx1 + dy1 * dy1);
            }
            return zaldaNia.Algorithms.Util.Comparers.Compare(dx1 * dx1 + dy1 * dy1, dx2 * dx2 + dy2 * dy2);
        }
        /// <summary>
        /// For top and bottom sides. Two vertical directions tie, and a vertical one sorts before a
        /// sloped one unless that slope is positive. Of two slopes with opposite signs, the
        /// non-negative one comes first; otherwise the smaller slope comes first. Example: slopes 2
        /// and -1 return -1, so the slope-2 edge comes first.
        /// </summary>
        private static int CompareHorizontalSide(double dx1, double dy1, double dx2, double dy2) {
            if (dx1 == 0d && dx2 == 0d) {
                return 0;
            }
            if (dx1 == 0d) {
                if (!(dy2 / dx2 > 0d)) {
                    return -1;
                }
                return 1;
            }
            if (dx2 == 0d) {
                if (!(dy1 / dx1 > 0d)) {
                    return 1;
                }
                return -1;
            }
            double slope1 = dy1 / dx1;
            double slope2 = dy2 / dx2;
            if (!(slope1 * slope2 >= 0d)) {
                if (!(slope1 < 0d)) {
                    return -1;
                }
                return 1;
            }
            return zaldaNia.Algorithms.Util.Comparers.Compare(slope1, slope2);
        }
        /// <summary>
        /// For the right side, with sign reversing the order on the left (4). Two vertical
        /// directions tie unless one goes up and the other down; then the one with negative dy
        /// comes first on the right. A vertical direction with dy &gt;= 0 sorts after a sloped one
        /// on the right, with dy &lt; 0 before it; otherwise dy/dx values are compared.
        /// </summary>
        private static int CompareVerticalSide(int side, double dx1, double dy1, double dx2, double dy2) {
            int sign = side == 4 ? -1 : 1;
            if (dx1 == 0d && dx2 == 0d) {
                if (!(dy1 * dy2 >= 0d)) {
                    return (dy1 < 0d ? -1 : 1) * sign;
                }
                return 0;
            }
            if (dx1 == 0d) {
                if (!(dy1 < 0d)) {
                    return sign;
                }
                return -sign;
            }
            if (dx2 == 0d) {
                if (!(dy2 < 0d)) {
                    return -sign;
                }
                return sign;
            }
            return zaldaNia.Algorithms.Util.Comparers.Compare(dy1 / dx1, dy2 / dx2);
        }
        /// <summary>
        /// Two-point arrays are straight ends. Returns 0 when both are straight, and -1 or 1 for a
        /// straight end against a bent one, decided by how the bent end turns. Returns -2 when both
        /// turn left, 2 when the first does not turn left and the second turns right, and -1 or 1
        /// for the mixed cases.
        /// </summary>
        private int CompareTurns(HomogeneousPoint[] first, HomogeneousPoint[] second) {
            if (first.Length < 3 && second.Length < 3) {
                return 0;
            }
            if (first.Length < 3) {
                if (!geometry.IsRightTurn(second[0], second[1], second[2])) {
                    return 1;
                }
                return -1;
            }
            if (second.Length < 3) {
                if (!geometry.IsLeftTurn(first[0], first[1], first[2])) {
                    return 1;
                }
                return -1;
            }
            if (geometry.IsLeftTurn(first[0], first[1], first[2])) {
                if (!geometry.IsLeftTurn(second[0], second[1], second[2])) {
                    return -1;
                }
                return -2;
            }
            if (!geometry.IsRightTurn(second[0], second[1], second[2])) {
                return 1;
            }
            return 2;
        }
        /// <summary>
        /// Returns the port point followed by the next one or two path points, walking from the end
        /// at the port; there are three points only when the path has more than two.
        /// </summary>
        private HomogeneousPoint[] GetEndPoints(bool atSource, YPoint[] path) {
            HomogeneousPoint[] result;
            if (atSource) {
                if (path.Length > 2) {
                    result = new HomogeneousPoint[]{geometry.CreatePointFromYPoint(path[0]), geometry.CreatePointFromYPoint(path[1]), geometry.CreatePointFromYPoint(path[2])};
                } else {
                    result = new HomogeneousPoint[]{geometry.CreatePointFromYPoint(path[0]), geometry.CreatePointFromYPoint(path[1])};
                }
            } else if (path.Length > 2) {
                result = new HomogeneousPoint[]{geometry.CreatePointFromYPoint(path[path.Length - 1]), geometry.CreatePointFromYPoint(path[path.Length - 2]), geometry.CreatePointFromYPoint(path[path.Length - 3])};
            } else {
                result = new HomogeneousPoint[]{geometry.CreatePointFromYPoint(path[path.Length - 1]), geometry.CreatePointFromYPoint(path[path.Length - 2])};
            }
            return result;
        }
        /// <summary>
        /// Exact hits are checked in the order top, right, bottom, left, so a point on the
        /// top-right corner gets 0. Otherwise the nearest side line wins, and a tie goes to the
        /// earlier side in that order: a point 2 above the top line and 2 right of the right line
        /// gets 0.
        /// </summary>
        private static int GetSide(INodeLayout layout, YPoint point) {
            double left = layout.X;
            double right = layout.X + layout.Width;
            double top = layout.Y;
            double bottom = layout.Y + layout.Height;
            if (point.Y == top) {
                return 0;
            }
            if (point.X == right) {
                return 2;
            }
            if (point.Y == bottom) {
                return 1;
            }
            if (point.X == left) {
                return 4;
            }
            int side = 0;
            double minDistance = System.Math.Abs(top - point.Y);
            double rightDistance = System.Math.Abs(right - point.X);
            if (rightDistance < minDistance) {
                minDistance = rightDistance;
                side = 2;
            }
            double bottomDistance = System.Math.Abs(bottom - point.Y);
            if (bottomDistance < minDistance) {
                minDistance = bottomDistance;
                side = 1;
            }
            double leftDistance = System.Math.Abs(left - point.X);
            if (leftDistance < minDistance) {
                minDistance = leftDistance;
                side = 4;
            }
            return side;
        }
        /// <summary>
        /// Keys are YPoint values, so edges whose end points are equal share one list. Every edge
        /// is added once under its source point and once under its target point.
        /// </summary>
        private IDictionary<object, object> GroupEdgesByPort() {
            IDictionary<object, object> edgesByPort = new HashMap();
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok) {
                Edge edge = edgeCursor.Edge;
                YPoint sourcePoint = graph.GetSourcePointAbs(edge);
                YPoint targetPoint = graph.GetTargetPointAbs(edge);
                EdgeList sourceEdges = (EdgeList)edgesByPort[sourcePoint];
                if (sourceEdges == null) {
                    sourceEdges = new EdgeList();
                    edgesByPort[sourcePoint] = sourceEdges;
                }
                EdgeList targetEdges = (EdgeList)edgesByPort[targetPoint];
                if (targetEdges == null) {
                    targetEdges = new EdgeList();
                    edgesByPort[targetPoint] = targetEdges;
                }
                sourceEdges.Add(edge);
                targetEdges.Add(edge);
                edgeCursor.Next();
            }
            return edgesByPort;
        }
        internal virtual void SpreadNodeCorners() {
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok) {
                MoveOffCorners(nodeCursor.Node);
                nodeCursor.Next();
            }
        }
        /// <summary>
        /// Corners are indexed 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left, and an end
        /// on none of them is left alone. At corner 0, an edge heading up and not more to the left
        /// than up slides right along the top; any other slides down the left side. Example:
        /// direction (0, -5) moves the end 0.1 right, and (-5, -1) moves it 0.1 down.
        /// </summary>
        private void MoveOffCorners(Node node) {
            double offset = CornerOffset;
            YPoint[] corners = GetCorners(graph.GetNodeLayout(node));
            IEdgeCursor edgeCursor = node.GetEdgeCursor();
            while (edgeCursor.Ok) {
                Edge edge = edgeCursor.Edge;
                bool atSource = edge.Source.Equals(node);
                YPoint[] path = graph.GetPath(edge).ToArray();
                YPoint end = atSource ? path[0] : path[path.Length - 1];
                YPoint next = atSource ? path[1] : path[path.Length - 2];
                YPoint direction = new YPoint(next.X - end.X, next.Y - end.Y);
                switch (IndexOfCorner(corners, end)) {
                case 0:
                    if (!(direction.Y >= 0d)) {
                        if (!(direction.X < 0d) || direction.X >= direction.Y) {
                            SetEndPoint(graph, edge, atSource, new YPoint(end.X + offset, end.Y));
                            break;
                        }
                    }
                    SetEndPoint(graph, edge, atSource, new YPoint(end.X, end.Y + offset));
                    break;
                // The other corners mirror the rule for corner 0. The end stays on the horizontal
                // side when the edge leaves vertically outward and its sideways part is no larger,
                // otherwise it moves onto the vertical side.
                case 1:
                    if (!(direction.Y >= 0d)) {
                        if (!(direction.X > 0d) || direction.X <= -direction.Y) {
                            SetEndPoint(graph, edge, atSource, new YPoint(end.X - offset, end.Y));
                            break;
                        }
                    }
                    SetEndPoint(graph, edge, atSource, new YPoint(end.X, end.Y + offset));
                    break;
                case 2:
                    if (!(direction.Y <= 0d)) {
                        if (!(direction.X > 0d) || direction.X <= direction.Y) {
                            SetEndPoint(graph, edge, atSource, new YPoint(end.X - offset, end.Y));
                            break;
                        }
                    }
                    SetEndPoint(graph, edge, atSource, new YPoint(end.X, end.Y - offset));
                    break;
                case 3:
                    if (!(direction.Y <= 0d)) {
                        if (!(direction.X < 0d) || direction.X >= -direction.Y) {
                            SetEndPoint(graph, edge, atSource, new YPoint(end.X + offset, end.Y));
                            break;
                        }
                    }
                    SetEndPoint(graph, edge, atSource, new YPoint(end.X, end.Y - offset));
                    break;
                }
                edgeCursor.Next();
            }
        }
        private static void SetEndPoint(LayoutGraph graph, Edge edge, bool atSource, YPoint point) {
            if (atSource) {
                graph.SetSourcePointAbs(edge, point);
                return;
            }
            graph.SetTargetPointAbs(edge, point);
        }
        /// <summary>
        /// Uses exact point equality; returns -1 when the point is not a corner.
        /// </summary>
        private static int IndexOfCorner(YPoint[] corners, YPoint point) {
            for (int index = 0; index < corners.Length; index++) {
                if (corners[index].Equals(point)) {
                    return index;
                }
            }
            return -1;
        }
        private static YPoint[] GetCorners(INodeLayout layout) {
            double bottom = layout.Y + layout.Height;
            double right = layout.X + layout.Width;
            return new YPoint[]{new YPoint(layout.X, layout.Y), new YPoint(right, layout.Y), new YPoint(right, bottom), new YPoint(layout.X, bottom)};
        }
        /// <summary>
        /// Fixes port and side for one group so that sorting the edge list can call CompareEdges.
        /// </summary>
        private sealed class EdgeOrderComparer : IComparer<object> {
            private readonly YPoint port;
            private readonly int side;
            private readonly PortSpreader spreader;
            public EdgeOrderComparer(PortSpreader spreader, YPoint port, int side) {
                this.spreader = spreader;
                this.port = port;
                this.side = side;
            }
            public int Compare(object edge1, object edge2) {
                return spreader.CompareEdges((Edge)edge1, (Edge)edge2, port, side);
            }
        }
    }
    /// <summary>
    /// Orders edges by the int each has in the given map, ascending. EmbedDrawing uses it to sort
    /// out-edges into the planar out-edge order.
    /// </summary>
    internal class EdgeIndexComparer : IComparer<object> {
        private IEdgeMap indices;
        internal EdgeIndexComparer(IEdgeMap indices) {
            this.indices = indices;
        }
        public virtual int Compare(object edge1, object edge2) {
            return zaldaNia.Algorithms.Util.Comparers.CompareInts(indices.GetInt(edge1), indices.GetInt(edge2));
        }
    }
}
