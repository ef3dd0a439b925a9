/// <summary>
/// Keeps a face list for a graph whose edges are linked in twin pairs, and traces each face by
/// following an edge-successor rule. Per-edge twin, flag and face live in an edge map that is
/// filled on first access. The default successor takes an edge's twin and then the next out-edge in
/// cyclic order around that twin's source. CreateMirrorEdge adds flagged reverse edges, and
/// RemoveFlaggedEdges later deletes every flagged edge and disposes the edge map, so it belongs
/// after all edge-data use. IsValid checks the traced faces against the twin links, the node order
/// and Euler's formula.
/// </summary>
internal class PlanarEmbedding
{
    /// <summary>
    /// Routes IEdgeMapper calls to the protected GetFaceSuccessor, so TraceFaces uses the default
    /// twin-then-next-out-edge rule.
    /// </summary>
    private readonly IEdgeMapper successorResolver;

    protected zaldaNia.Algorithms.Graph InputGraph;

    public zaldaNia.Algorithms.YList Faces;

    /// <summary>
    /// Null until OuterFace(face) is called, and reset to null each time faces are retraced.
    /// </summary>
    protected Face OuterFaceBacking;

    /// <summary>
    /// Created in the constructor and filled lazily by GetEdgeData. RemoveFlaggedEdges disposes it.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap edgeDataMap;

    public PlanarEmbedding(zaldaNia.Algorithms.Graph graph)
    {
        successorResolver = new SuccessorResolver(this);

        InputGraph = graph;
        edgeDataMap = graph.CreateEdgeMap();
        Faces = new zaldaNia.Algorithms.YList();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual zaldaNia.Algorithms.Graph Graph() => InputGraph;

    /// <summary>
    /// The reverse edge is twinned with the original in both directions and flagged, so
    /// RemoveFlaggedEdges deletes it later while the original stays unflagged.
    /// </summary>
    public virtual zaldaNia.Algorithms.Edge CreateMirrorEdge(zaldaNia.Algorithms.Edge original)
    {
        zaldaNia.Algorithms.Edge edge = InputGraph.CreateEdge(original.Target, original.Source);
        LinkEdges(original, edge);
        GetEdgeData(edge).SetFlagged(true);
        return edge;
    }

    /// <summary>
    /// Overwrites any earlier twin of either edge without clearing the old partner's link back.
    /// </summary>
    public virtual void LinkEdges(zaldaNia.Algorithms.Edge first, zaldaNia.Algorithms.Edge second)
    {
        GetEdgeData(first).SetTwin(second);
        GetEdgeData(second).SetTwin(first);
    }

    /// <summary>
    /// Returns null for an edge never passed to LinkEdges, since fresh EdgeData starts with no
    /// twin.
    /// </summary>
    public virtual zaldaNia.Algorithms.Edge GetLinkedEdge(zaldaNia.Algorithms.Edge edge) => GetEdgeData(edge).GetTwin();

    public virtual IBendCursor GetFaceCursor() => new FaceCursor(Faces);

    [System.Runtime.CompilerServices.SpecialName]
    public virtual Face OuterFace() => OuterFaceBacking;

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void OuterFace(Face face) => OuterFaceBacking = face;

    public virtual int CountFaces() => Faces.Count;

    public virtual Face GetFace(zaldaNia.Algorithms.Edge edge) => GetEdgeData(edge).GetFace();

    public virtual void SetFace(zaldaNia.Algorithms.Edge edge, Face face)
    => GetEdgeData(edge).SetFace(face);

    /// <summary>
    /// DualEmbedding receives this embedding. Its two steps run in the order shown.
    /// </summary>
    public virtual void Triangulate()
    {
        var triangulator = new DualEmbedding(this);
        triangulator.SortNodeEdges();
        triangulator.RemoveFlaggedEdges();
    }

    public virtual void TraceFaces() => TraceFacesWith(successorResolver);

    public virtual void TraceFacesWith(IEdgeMapper mapper)
    {
        // The list is replaced before the empty-graph check, so a graph with no edges ends with
        // zero faces.
        Faces = new zaldaNia.Algorithms.YList();
        if (InputGraph.EdgeCount == 0) return;

        // Indexed by edge.Index, which relies on edge indices staying below EdgeCount.
        var bools = new bool[InputGraph.EdgeCount];
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = InputGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            // Each edge not yet reached by an earlier walk starts a new face, so each edge lands
            // in one face unless TraceFace throws.
            if (!bools[edge.Index])
            {
                TraceFace(edge, mapper, bools);
            }
            edgeCursor.Next();
        }

        // Earlier faces were discarded, so the old outer face no longer belongs to the list and
        // must be set again by the caller.
        OuterFace(null);
    }

    /// <summary>
    /// Walks successors from the start edge, adding each edge to the face, pointing its data at the
    /// face and marking it visited. The walk ends on reaching a visited edge. That edge must be the
    /// start edge; reaching any other visited edge means the walk ran into an earlier cycle, and it
    /// throws.
    /// </summary>
    public virtual Face TraceFace(zaldaNia.Algorithms.Edge current, IEdgeMapper mapper, bool[] visited)
    {
        var face = new Face();
        zaldaNia.Algorithms.Edge edge = current;
        bool flag = true;
        while (flag)
        {
            face.AddEdge(current);
            GetEdgeData(current).SetFace(face);
            visited[current.Index] = true;
            // With the default mapper, from u→v this takes twin v→u and returns the out-edge of v
            // that follows v→u cyclically.
            zaldaNia.Algorithms.Edge edge1 = mapper.MapEdge(current);
            if (visited[edge1.Index])
            {
                if (edge1 != edge)
                    throw new System.Exception("Graph is not Planar !");
                flag = false;
            }
            current = edge1;
        }
        // The face is listed only once its cycle closes. After a throw, the edges already walked
        // keep a face reference that is not in Faces.
        Faces.Add(face);
        return face;
    }

    public virtual IBendDataProvider CreateTraversalState() => new ObjectDataProvider();

    public virtual void ReleaseTraversalState(IBendDataProvider state) => ((ObjectDataProvider)state).Clear();

    /// <summary>
    /// The order wraps around: with out-edges a, b, c at a node, next(c) is a.
    /// </summary>
    public virtual zaldaNia.Algorithms.Edge GetNextEdgeAroundNode(zaldaNia.Algorithms.Edge edge)
    {
        zaldaNia.Algorithms.Edge nextOutEdge = edge.NextOutEdge;
        if (nextOutEdge != null) return nextOutEdge;
        else return edge.Source.FirstOutEdge;
    }

    /// <summary>
    /// Mirrors GetNextEdgeAroundNode: with out-edges a, b, c, prev(a) is c.
    /// </summary>
    public virtual zaldaNia.Algorithms.Edge GetPrevEdgeAroundNode(zaldaNia.Algorithms.Edge edge)
    {
        zaldaNia.Algorithms.Edge prevOutEdge = edge.PrevOutEdge;
        if (prevOutEdge != null) return prevOutEdge;
        else return edge.Source.LastOutEdge;
    }

    /// <summary>
    /// Arriving at a node along edge u→v, the twin v→u leaves that node, and the next out-edge
    /// after it continues the same face.
    /// </summary>
    protected virtual zaldaNia.Algorithms.Edge GetFaceSuccessor(zaldaNia.Algorithms.Edge edge) => GetNextEdgeAroundNode(GetLinkedEdge(edge));

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool IsValid()
    {
        zaldaNia.Algorithms.Graph graph = Graph();
        var bools = new bool[graph.EdgeCount];
        for (int i = 0; i < graph.EdgeCount; i++)
        {
            bools[i] = false;
        }
        // No edge may appear twice, whether within one face or across two faces.
        IBendCursor faceCursor = GetFaceCursor();
        while (faceCursor.Ok)
        {
            zaldaNia.Algorithms.IEdgeCursor edgeCursor = faceCursor.GetBend().GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                if (bools[edge.Index])
                {
                    return false;
                }
                bools[edge.Index] = true;
                edgeCursor.Next();
            }
            faceCursor.Next();
        }
        // Every graph edge must belong to some traced face.
        zaldaNia.Algorithms.IEdgeCursor edgeCursor1 = InputGraph.GetEdgeCursor();
        while (edgeCursor1.Ok)
        {
            if (!bools[edgeCursor1.Edge.Index])
            {
                return false;
            }
            edgeCursor1.Next();
        }
        // Within each face, every consecutive pair must chain, so the first edge's target is the
        // second edge's source.
        IBendCursor faceCursor1 = GetFaceCursor();
        while (faceCursor1.Ok)
        {
            var edges = new zaldaNia.Algorithms.Edge[2];
            IEdgeCursorSource pairCursor = faceCursor1.GetBend().GetPairCursor();
            while (pairCursor.Ok)
            {
                pairCursor.SetEdges(edges);
                if (edges[0].Target != edges[1].Source)
                {
                    return false;
                }
                pairCursor.Next();
            }
            faceCursor1.Next();
        }
        // Each edge's stored face must be the face that lists it, compared by reference.
        IBendCursor faceCursor2 = GetFaceCursor();
        while (faceCursor2.Ok)
        {
            Face face = faceCursor2.GetBend();
            zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = face.GetEdgeCursor();
            while (edgeCursor2.Ok)
            {
                if (GetFace(edgeCursor2.Edge) != face)
                {
                    return false;
                }
                edgeCursor2.Next();
            }
            faceCursor2.Next();
        }
        // Each face edge must be the successor of its cyclic predecessor. CyclicPrev and then
        // CyclicNext restore the cursor before Next advances it.
        IBendCursor faceCursor3 = GetFaceCursor();
        while (faceCursor3.Ok)
        {
            zaldaNia.Algorithms.IEdgeCursor edgeCursor3 = faceCursor3.GetBend().GetEdgeCursor();
            while (edgeCursor3.Ok)
            {
                zaldaNia.Algorithms.Edge edge1 = edgeCursor3.Edge;
                edgeCursor3.CyclicPrev();
                zaldaNia.Algorithms.Edge edge2 = edgeCursor3.Edge;
                edgeCursor3.CyclicNext();
                zaldaNia.Algorithms.Edge edge3 = GetLinkedEdge(edge2);
                if (GetNextEdgeAroundNode(edge3) != edge1)
                {
                    return false;
                }
                edgeCursor3.Next();
            }
            faceCursor3.Next();
        }

        // Euler check: E/2 counts each twin pair once. Example triangle with twins: V=3, E=6, C=1,
        // I=0, F=2 gives 3+2-3-0-2 = 0. Each isolated node adds 1 to V, 2 to 2C and 1 to I, which
        // nets to 0.
        int nodeCount = graph.NodeCount;
        int edgeCount = graph.EdgeCount;
        int frameEndCount = GetFaceCursor().Size;
        int connectedRegions = zaldaNia.Algorithms.GraphConnectivity.ConnectedComponents(graph).Length;
        int isolatedNodeCount = 0;
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            if (nodeCursor.Node.Degree == 0)
            {
                isolatedNodeCount++;
            }
            nodeCursor.Next();
        }

        int eulerNumber = ((edgeCount / 2 + 2 * connectedRegions) - nodeCount) - isolatedNodeCount - frameEndCount;
        // Integer division lets results from -1 through 1 pass.
        if ((eulerNumber / 2) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deletes flagged edges such as mirror edges and then disposes the edge map, so twin, face and
    /// flag lookups should come before this call.
    /// </summary>
    public virtual void RemoveFlaggedEdges()
    {
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = InputGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            if (IsEdgeFlagged(edge))
            {
                InputGraph.RemoveEdge(edge);
            }
            edgeCursor.Next();
        }
        InputGraph.DisposeEdgeMap(edgeDataMap);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool IsOuterFaceListed()
    {
        if (OuterFace() == null)
        {
            return false;
        }
        Face outerFace = OuterFace();
        bool flag = false;
        IBendCursor faceCursor = GetFaceCursor();
        while (faceCursor.Ok)
        {
            Face face = faceCursor.GetBend();
            if (outerFace == face)
            {
                flag = true;
            }
            faceCursor.Next();
        }
        return flag;
    }

    public override string ToString()
    {
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append("Facelist:\n");
        IBendCursor faceCursor = GetFaceCursor();
        while (faceCursor.Ok)
        {
            Face face = faceCursor.GetBend();
            stringBuilder.Append("Face :");
            // Marks the outer face by reference comparison.
            if (face == OuterFaceBacking)
            {
                stringBuilder.Append("  --> Outer-Face <---");
            }
            stringBuilder.Append("\n");
            stringBuilder.Append(face);
            stringBuilder.Append("\n");
            faceCursor.Next();
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// A marked edge is deleted by RemoveFlaggedEdges.
    /// </summary>
    public virtual void MarkEdge(zaldaNia.Algorithms.Edge edge) => SetEdgeFlag(edge, true);

    public virtual void SetEdgeFlag(zaldaNia.Algorithms.Edge edge, bool flagged)
    => GetEdgeData(edge).SetFlagged(flagged);

    public virtual bool IsEdgeFlagged(zaldaNia.Algorithms.Edge edge) => GetEdgeData(edge).IsFlagged();

    /// <summary>
    /// Prints each node's out-edges in stored order, which is the cyclic order that
    /// GetNextEdgeAroundNode walks.
    /// </summary>
    public virtual void DumpOuterEdgeOrder()
    {
        Logger.WriteLineError("CIRCULAR OUTEDGE ORDER");
        zaldaNia.Algorithms.INodeCursor nodeCursor = InputGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Logger.WriteLineError("Node: " + (nodeCursor.Node)?.ToString());
            zaldaNia.Algorithms.IEdgeCursor edgeCursor = nodeCursor.Node.GetOutEdgeCursor(null);
            while (edgeCursor.Ok)
            {
                Logger.WriteLineError("  edge: " + (edgeCursor.Edge)?.ToString());
                edgeCursor.Next();
            }
            nodeCursor.Next();
        }
    }

    public virtual void DumpFaces()
    {
        Logger.WriteLineError("SHOWING FACES");
        IBendCursor faceCursor = GetFaceCursor();
        while (faceCursor.Ok)
        {
            Logger.WriteLineError("Face: " + (faceCursor.GetBend())?.ToString());
            faceCursor.Next();
        }
    }

    /// <summary>
    /// An edge's first access stores new EdgeData, so unlinked, unflagged edges with no face return
    /// null or false instead of failing.
    /// </summary>
    protected virtual EdgeData GetEdgeData(zaldaNia.Algorithms.Edge edge)
    {
        var data = (EdgeData)edgeDataMap.Get(edge);
        if (data == null)
        {
            data = CreateEdgeData();
            edgeDataMap.Set(edge, data);
        }
        return data;
    }

    /// <summary>
    /// Subclasses can override this to store a richer EdgeData.
    /// </summary>
    protected virtual EdgeData CreateEdgeData() => new EdgeData();
    /// <summary>
    /// The twin, flag and face kept for one edge. All three start unset.
    /// </summary>
    public class EdgeData
    {
        private zaldaNia.Algorithms.Edge twin;
        private bool flagged;
        private Face face;
        internal virtual void SetTwin(zaldaNia.Algorithms.Edge edge) => twin = edge;
        internal virtual zaldaNia.Algorithms.Edge GetTwin() => twin;
        internal virtual bool IsFlagged() => flagged;
        internal virtual void SetFlagged(bool value) => flagged = value;
        internal virtual Face GetFace() => face;
        internal virtual void SetFace(Face value) => face = value;
    }

    private sealed class SuccessorResolver : IEdgeMapper
    {
        private readonly PlanarEmbedding embedding;
        public SuccessorResolver(PlanarEmbedding owner) => embedding = owner;

        public zaldaNia.Algorithms.Edge MapEdge(zaldaNia.Algorithms.Edge edge) => (embedding).GetFaceSuccessor(edge);
    }
}
