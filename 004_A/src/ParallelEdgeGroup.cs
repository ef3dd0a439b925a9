using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Orthogonal;

/// <summary>
/// A bundle of parallel edges between two nodes, built by OrthogonalParallelEdgeRouter. The leading edge
/// stays visible and is routed for the whole bundle; the other edges are hidden and kept in
/// GetEdges in their offset order. GetGroupedEdges starts with the leading edge and also holds
/// the edges that later replace it. The four segment values are offsets measured at the two ends
/// (first/last at the source end, segment/spacing at the target end); ApplyBundles spreads the
/// hidden edges over the band both ends allow.
/// </summary>
internal class ParallelEdgeGroup {
    private Node sourceNode;
    private Node targetNode;
    private readonly EdgeList groupedEdges;
    private readonly EdgeList edges;
    private bool isActive;
    private bool isFixed;
    private bool isPreferred;
    private bool isReversed;
    private int index;
    private Edge referenceEdge;
    private Edge leadingEdge;
    private Edge trailingEdge;
    private double minimumFirstSegment;
    private double minimumLastSegment;
    private double minimumSegment;
    private double spacing;

    public ParallelEdgeGroup(Node source, Node target, Edge leading, EdgeList edges) {
        this.sourceNode = source;
        this.targetNode = target;
        this.groupedEdges = new EdgeList(leading);
        this.edges = edges;
    }

    public virtual Node GetSourceNode() {
        return sourceNode;
    }

    public virtual Node GetTargetNode() {
        return targetNode;
    }

    /// <summary>
    /// The leading edge first, then the edges that replaced it.
    /// </summary>
    public virtual EdgeList GetGroupedEdges() {
        return groupedEdges;
    }

    public virtual void AddGroupedEdge(Edge edge) {
        groupedEdges.Add(edge);
    }

    /// <summary>
    /// The hidden edges of the bundle, without the leading edge. This is the bundle's own list;
    /// callers that add to it remove their additions again.
    /// </summary>
    public virtual EdgeList GetEdges() {
        return edges;
    }

    /// <summary>
    /// Number of hidden edges, not counting the leading edge.
    /// </summary>
    public virtual int GetEdgeCount() {
        return edges.Count;
    }

    public virtual bool GetIsActive() {
        return isActive;
    }

    public virtual void SetIsActive(bool active) {
        this.isActive = active;
    }

    public virtual int GetIndex() {
        return index;
    }

    public virtual void SetIndex(int index) {
        this.index = index;
    }

    public virtual bool IsFixed() {
        return isFixed;
    }

    public virtual void MarkFixed() {
        isFixed = true;
    }

    public virtual bool IsPreferred() {
        return isPreferred;
    }

    public virtual void MarkPreferred() {
        isPreferred = true;
    }

    public virtual bool IsReversed() {
        return isReversed;
    }

    public virtual void MarkReversed() {
        isReversed = true;
    }

    public virtual Edge GetReferenceEdge() {
        return referenceEdge;
    }

    public virtual void SetReferenceEdge(Edge edge) {
        this.referenceEdge = edge;
    }

    /// <summary>
    /// The master edge at the source end.
    /// </summary>
    public virtual Edge GetLeadingEdge() {
        return leadingEdge;
    }

    public virtual void SetLeadingEdge(Edge edge) {
        this.leadingEdge = edge;
    }

    /// <summary>
    /// The master edge at the target end.
    /// </summary>
    public virtual Edge GetTrailingEdge() {
        return trailingEdge;
    }

    public virtual void SetTrailingEdge(Edge edge) {
        this.trailingEdge = edge;
    }

    public virtual double GetMinimumFirstSegment() {
        return minimumFirstSegment;
    }

    public virtual void SetMinimumFirstSegment(double value) {
        this.minimumFirstSegment = value;
    }

    public virtual double GetMinimumLastSegment() {
        return minimumLastSegment;
    }

    public virtual void SetMinimumLastSegment(double value) {
        this.minimumLastSegment = value;
    }

    public virtual double GetMinimumSegment() {
        return minimumSegment;
    }

    public virtual void SetMinimumSegment(double value) {
        this.minimumSegment = value;
    }

    public virtual double GetSpacing() {
        return spacing;
    }

    public virtual void SetSpacing(double value) {
        this.spacing = value;
    }

    /// <summary>
    /// The edges were reversed: source and target change places, and with them the values kept
    /// for each end.
    /// </summary>
    public virtual void SwapEndpoints() {
        Node node = sourceNode;
        sourceNode = targetNode;
        targetNode = node;
        Edge edge = leadingEdge;
        leadingEdge = trailingEdge;
        trailingEdge = edge;
        double first = minimumFirstSegment;
        double last = minimumLastSegment;
        minimumFirstSegment = minimumSegment;
        minimumLastSegment = spacing;
        minimumSegment = first;
        spacing = last;
    }

    /// <summary>
    /// The leading edge is routed for the whole bundle, so its descriptor takes the largest
    /// segment lengths of all bundle edges. First and last are taken in the leader's direction:
    /// for an edge running the other way its first segment is the leader's last. Edges without a
    /// descriptor count with defaultDescriptor. Nothing is done without a descriptor map.
    /// </summary>
    internal virtual void MergeSegmentLengths(IEdgeMap descriptorMap, EdgeLayoutDescriptor defaultDescriptor) {
        if (descriptorMap == null) {
            return;
        }
        Edge leading = groupedEdges.FirstEdge();
        EdgeLayoutDescriptor leadingDescriptor = (EdgeLayoutDescriptor) descriptorMap.Get(leading);
        if (leadingDescriptor == null) {
            if (defaultDescriptor == null) {
                return;
            }
            leadingDescriptor = defaultDescriptor.CreateCopy();
        }
        double first = leadingDescriptor.MinimumFirstSegmentLength;
        double last = leadingDescriptor.MinimumLastSegmentLength;
        double segment = leadingDescriptor.MinimumSegmentLength;
        IEdgeCursor cursor = edges.Edges();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            EdgeLayoutDescriptor descriptor = (EdgeLayoutDescriptor) descriptorMap.Get(edge);
            if (descriptor == null) {
                descriptor = defaultDescriptor;
            }
            if (descriptor != null) {
                bool sameDirection = edge.Source == leading.Source;
                first = Math.Max(first, sameDirection ? descriptor.MinimumFirstSegmentLength : descriptor.MinimumLastSegmentLength);
                last = Math.Max(last, sameDirection ? descriptor.MinimumLastSegmentLength : descriptor.MinimumFirstSegmentLength);
                segment = Math.Max(segment, descriptor.MinimumSegmentLength);
            }
            cursor.Next();
        }
        leadingDescriptor.MinimumFirstSegmentLength = first;
        leadingDescriptor.MinimumLastSegmentLength = last;
        leadingDescriptor.MinimumSegmentLength = segment;
        descriptorMap.Set(leading, leadingDescriptor);
    }
}
