/// <summary>
/// Resizes the qualifying nodes of an orthogonal shape graph and turns their direction counts into
/// fixed grid values. SetOwner must run first: it stores the graph, walks every node with a cursor,
/// and gives each node that passes IsConvex a square size of 1.5 times nodeSize. While doing so it
/// records the largest weighted direction count across those nodes. GetWeight, GetRank and GetDepth
/// then report that shared maximum, and both degree queries return 2. HasNext always returns false
/// and MoveNext does nothing, so there is only a single step.
/// </summary>
internal class NodeSizeAdjuster : IGridStrategy {
    private OrthogonalShapeGraph owner;
    private int degree;
    private int nodeSize;
    private readonly OrthogonalParallelEdgeRouter router;
    private int maxSideCount;
    public NodeSizeAdjuster(int nodeSize, OrthogonalParallelEdgeRouter router) {
        this.nodeSize = nodeSize;
        this.router = router;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool HasNext() {
        return false;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOwner(OrthogonalShapeGraph graph) {
        owner = graph;
        // Starting at 1 keeps the weight, rank and depth at least 1 when no node qualifies or all
        // counts are zero.
        maxSideCount = 1;
        zaldaNia.Layout.LayoutGraph layoutGraph = (zaldaNia.Layout.LayoutGraph)(object)graph.GetGraph();
        zaldaNia.Algorithms.INodeCursor cursor = graph.GetGraph().GetNodeCursor();
        while (cursor.Ok) {
            zaldaNia.Algorithms.Node node = cursor.Node;
            if (graph.IsConvex(node)) {
                // For example, a nodeSize of 20 gives a 30 by 30 node.
                layoutGraph.SetSize(cursor.Node, nodeSize * 1.5, nodeSize * 1.5);
                int[][] counts = graph.CountWeightedDirections(node, router);
                // Only columns 0 and 2 of the four rows are compared. For example, if the largest
                // of those eight values is 4, maxSideCount becomes 4.
                maxSideCount = System.Math.Max(maxSideCount, counts[0][0]);
                maxSideCount = System.Math.Max(maxSideCount, counts[1][0]);
                maxSideCount = System.Math.Max(maxSideCount, counts[2][0]);
                maxSideCount = System.Math.Max(maxSideCount, counts[3][0]);
                maxSideCount = System.Math.Max(maxSideCount, counts[0][2]);
                maxSideCount = System.Math.Max(maxSideCount, counts[1][2]);
                maxSideCount = System.Math.Max(maxSideCount, counts[2][2]);
                maxSideCount = System.Math.Max(maxSideCount, counts[3][2]);
            }
            cursor.Next();
        }
        // Until this line runs, both degree queries return 0.
        degree = 2;
    }
    public virtual bool IsAdjacent(zaldaNia.Algorithms.Node node) {
        // Because owner is only set by SetOwner, calling this earlier throws a
        // NullReferenceException.
        return owner.IsConvex(node);
    }
    public virtual int GetInDegree(zaldaNia.Algorithms.Node node) {
        return degree;
    }
    public virtual int GetOutDegree(zaldaNia.Algorithms.Node node) {
        return degree;
    }
    public virtual bool IsConnected(zaldaNia.Algorithms.Node node) {
        return IsAdjacent(node);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double GetWeight() {
        // For example, a maxSideCount of 4 gives a weight of 8.
        return 2 * maxSideCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetPosition() {
        return 2;
    }
    public virtual bool IsValid() {
        return true;
    }
    public virtual int GetRank(zaldaNia.Algorithms.Node node) {
        return maxSideCount;
    }
    public virtual int GetDepth(zaldaNia.Algorithms.Node node) {
        return maxSideCount;
    }
    public virtual void MoveNext() {
    }
}
