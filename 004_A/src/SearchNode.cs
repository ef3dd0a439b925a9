/// <summary>
/// Holds the search state for one graph node: an index with two running minimums, the parent link,
/// an ArcList of arcs, lazily created pending arcs and original edges, and lists of outgoing and
/// open links. Connect merges an arc's edges into this node's edges and gets a new connection from
/// PlanarEmbedder.CreateConnection. The index queries at the end combine lowIndex, the first and
/// last arcs and the last open link to decide whether a given index is safe.
/// </summary>
internal class SearchNode : Vertex {
    private zaldaNia.Algorithms.Node graphNode;
    private ArcList arcs;
    private zaldaNia.Algorithms.YList pendingArcs;
    private MergedEdge parentLink;
    private zaldaNia.Algorithms.YList outgoingLinks;
    private zaldaNia.Algorithms.YList openLinks;
    private zaldaNia.Algorithms.YList originalEdges;
    private int index = -1;
    private int lowIndex = 2147483647;
    private int lowestIndex = 2147483647;
    internal SearchNode(zaldaNia.Algorithms.Node node, int startIndex, MergedEdge parent) {
        graphNode = null;
        arcs = new ArcList();
        outgoingLinks = new zaldaNia.Algorithms.YList();
        openLinks = new zaldaNia.Algorithms.YList();
        originalEdges = null;
        graphNode = node;
        index = startIndex;
        lowestIndex = startIndex;
        lowIndex = startIndex;
        parentLink = parent;
    }
    public override string ToString() {
        if (edges != null) {
            return System.Convert.ToString(GetDegree()) + ": " + edges.ToString();
        }
        return System.Convert.ToString(GetDegree());
    }
    internal override string GetLabel() {
        return System.Convert.ToString(GetDegree());
    }
    internal override SearchNode GetContractedVertex() {
        return this;
    }
    internal virtual ListEntry AppendArc(Arc arc) {
        return arcs.AppendArcEntry(arc);
    }
    internal virtual ListEntry PrependArc(Arc arc) {
        return arcs.PrependArcEntry(arc);
    }
    internal virtual ArcList GetArcs() {
        return arcs;
    }
    internal virtual zaldaNia.Algorithms.YList GetOutgoingLinks() {
        return outgoingLinks;
    }
    /// <summary>
    /// Joins the far end of the arc's edge on arcSide with the far end of this node's edge on side,
    /// weighting the connection with the sum of both edges. Sides are 0 or 1 and ^ 1 flips them, so
    /// with arcSide 1 and side 0 the arc end is read at endpoint 0 and the neighbour at endpoint 1.
    /// </summary>
    internal virtual MergedEdge Connect(Arc arc, int arcSide, int side) {
        MergedEdge arcEdge = arc.GetEdgeAt(arcSide);
        Vertex arcEnd = arcEdge.GetOtherEnd(arc);
        int arcEndIndex = arcEnd.GetEndpointIndex(arcEdge, arcSide ^ 1);
        MergedEdge ownEdge = GetEdgeAt(side);
        Vertex neighbor = ownEdge.GetOtherEnd(this);
        MergedEdge adjacent = neighbor.GetAdjacentEdge();
        int neighborIndex = neighbor.GetEndpointIndex(ownEdge, side ^ 1);
        MergedEdge connection = PlanarEmbedder.CreateConnection(arcEnd, neighbor, arcEndIndex, neighborIndex, arcEdge.GetWeight() + ownEdge.GetWeight());
        // The neighbour's adjacent edge, if any, goes to GetElementAtStart for endpoint 0 or
        // GetElement for endpoint 1; any other endpoint value does nothing.
        if (adjacent != null) {
            if (neighborIndex == 0) {
                neighbor.GetElementAtStart(adjacent);
            } else if (neighborIndex == 1) {
                neighbor.GetElement(adjacent);
            }
        }
        // The arc is detached before its edges move here; when both sides match, ReleaseFromTarget
        // also swaps the arc's edges and reverses the target's parent link.
        arc.Detach();
        if (arcSide == side) {
            arc.ReleaseFromTarget();
        }
        // Side 0 puts the arc's edges in front of this node's edges; any other side puts them at
        // the end.
        if (side == 0) {
            edges.PrependList(arc.GetEdges());
            return connection;
        }
        edges.AppendList(arc.GetEdges());
        return connection;
    }
    internal virtual void AddPendingArc(Arc arc) {
        if (pendingArcs == null) {
            pendingArcs = new zaldaNia.Algorithms.YList();
        }
        pendingArcs.Add(arc);
    }
    /// <summary>
    /// Appends each pending arc's edges in list order and detaches the arc; the pending list itself
    /// is left as it is.
    /// </summary>
    internal virtual void FlushPendingArcs() {
        if (pendingArcs != null) {
            IToggleable cursor = pendingArcs.GetForwardIterator();
            while (cursor.IsEnabled()) {
                Arc arc = (Arc)cursor.GetValue();
                edges.AppendList(arc.GetEdges());
                arc.Detach();
            }
        }
    }
    internal virtual zaldaNia.Algorithms.YList GetPendingArcs() {
        return pendingArcs;
    }
    internal override int GetDegree() {
        return index;
    }
    internal virtual void Reset(int newIndex, MergedEdge parent) {
        index = newIndex;
        lowIndex = newIndex;
        lowestIndex = newIndex;
        parentLink = parent;
    }
    internal virtual zaldaNia.Algorithms.Node GetGraphNode() {
        return graphNode;
    }
    internal virtual MergedEdge GetParentLink() {
        return parentLink;
    }
    internal virtual int GetParentIndex() {
        if (parentLink == null) {
            return -1;
        }
        return parentLink.GetOtherEnd(this).GetDegree();
    }
    /// <summary>
    /// lowestIndex never ends above lowIndex: starting from 5 and 3, a value of 4 gives 4 and 3,
    /// and a further 2 gives 2 and 2.
    /// </summary>
    internal virtual void UpdateLowIndex(int value) {
        lowIndex = System.Math.Min(lowIndex, value);
        lowestIndex = System.Math.Min(lowIndex, lowestIndex);
    }
    internal virtual void UpdateLowestIndex(int value) {
        lowestIndex = System.Math.Min(lowestIndex, value);
    }
    internal virtual int GetLowestIndex() {
        return lowestIndex;
    }
    internal virtual void AddOutgoingLink(MergedEdge link) {
        outgoingLinks.AddLast(link);
    }
    internal virtual zaldaNia.Algorithms.YList GetOpenLinks() {
        return openLinks;
    }
    internal virtual MergedEdge GetLastOutgoingLink() {
        return (MergedEdge)outgoingLinks.Last;
    }
    internal virtual void AddOpenLink(MergedEdge link) {
        openLinks.AddLast(link);
    }
    /// <summary>
    /// Returns -1 when no link is open, so the equality test in IsBlockingIndex can then match only
    /// -1.
    /// </summary>
    internal virtual int GetLastOpenIndex() {
        if (openLinks.IsEmpty()) {
            return -1;
        }
        return ((MergedEdge)openLinks.Last).GetSource().GetDegree();
    }
    internal virtual int GetFirstOpenIndex() {
        if (openLinks.IsEmpty()) {
            return int.MaxValue;
        }
        return ((MergedEdge)openLinks.First).GetSource().GetDegree();
    }
    internal virtual MergedEdge PopOpenLink() {
        if (openLinks.IsEmpty()) {
            return null;
        }
        return (MergedEdge)openLinks.PopLast();
    }
    internal virtual MergedEdge PeekOpenLink() {
        if (openLinks.IsEmpty()) {
            return null;
        }
        return (MergedEdge)openLinks.Last;
    }
    /// <summary>
    /// PeekFirst's null result for an empty arc list skips the arc test; otherwise the first arc
    /// counts when its target's lowest index is below value.
    /// </summary>
    internal virtual bool IsReachableBelow(int value) {
        return lowIndex < value || arcs.PeekFirst() != null && arcs.PeekFirst().EndsBefore(value);
    }
    internal virtual bool IsParentArc(Arc arc) {
        return (object)arcs.PeekFirst() == (object)arc;
    }
    internal virtual bool HasIncomingArcAt(int value) {
        return arcs.PeekLast() != null && arcs.PeekLast().EndsAt(value);
    }
    internal virtual bool IsBlockingIndex(int value) {
        return HasIncomingArcAt(value) || GetLastOpenIndex() == value;
    }
    /// <summary>
    /// With value 4, lowIndex 6, a first arc ending at 5, a last arc ending at 3 and last open
    /// index 2, nothing blocks or reaches below 4, so 4 is safe.
    /// </summary>
    internal virtual bool IsSafeIndex(int value) {
        return !IsBlockingIndex(value) && !IsReachableBelow(value);
    }
    internal virtual void AddOriginalEdge(zaldaNia.Algorithms.Edge edge) {
        if (originalEdges == null) {
            originalEdges = new zaldaNia.Algorithms.YList();
        }
        originalEdges.Add(edge);
    }
    internal virtual zaldaNia.Algorithms.YList GetOriginalEdges() {
        return originalEdges;
    }
    internal virtual void SetOriginalEdges(zaldaNia.Algorithms.YList list) {
        originalEdges = list;
    }
}
