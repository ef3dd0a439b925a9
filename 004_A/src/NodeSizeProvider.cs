/// <summary>
/// Sizes every node the shape graph reports as convex from how many edges it has in each of four
/// directions, storing a grid-unit size and setting the matching layout size. SetOwner must run
/// first: it fills the node map that GetInDegree and GetOutDegree read, and MoveNext disposes that
/// map. The other members return fixed values.
/// </summary>
internal class NodeSizeProvider : IGridStrategy {
    private OrthogonalShapeGraph owner;
    private zaldaNia.Algorithms.INodeMap nodeSizes;
    private int gridSpacing;
    public NodeSizeProvider(int gridSpacing) {
        this.gridSpacing = gridSpacing;
    }
    public virtual void SetOwner(OrthogonalShapeGraph shapeGraph) {
        owner = shapeGraph;
        zaldaNia.Layout.LayoutGraph layoutGraph = (zaldaNia.Layout.LayoutGraph)shapeGraph.GetGraph();
        nodeSizes = shapeGraph.GetGraph().CreateNodeMap();
        zaldaNia.Algorithms.INodeCursor nodes = shapeGraph.GetGraph().GetNodeCursor();
        while (nodes.Ok) {
            zaldaNia.Algorithms.Node node = nodes.Node;
            if (shapeGraph.IsConvex(node)) {
                IntSize size = null;
                int[] directions = shapeGraph.CountEdgeDirections(node);
                // A node with at most one edge per direction gets size 0 by 0.
                if (directions[0] <= 1 && directions[1] <= 1 && directions[2] <= 1 && directions[3] <= 1) {
                    size = new IntSize(0, 0);
                } else {
                    // Takes the larger count of directions 1 and 3 and of 0 and 2, each lowered by
                    // one. For example, counts {3,1,0,2} give horizontal 2 and vertical 1.
                    int vertical = directions[1] > directions[3] ? directions[1] : directions[3];
                    int horizontal = directions[0] > directions[2] ? directions[0] : directions[2];
                    if (vertical > 0) {
                        vertical--;
                    }
                    if (horizontal > 0) {
                        horizontal--;
                    }
                    size = new IntSize(horizontal, vertical);
                }
                nodeSizes.Set(node, size);
                // Grid units times spacing plus half a spacing, using integer division. With
                // spacing 10, width 2 and height 1 give 25 by 15.
                layoutGraph.SetSize(node, (double)(size.Width() * gridSpacing + gridSpacing / 2), (double)(size.Height() * gridSpacing + gridSpacing / 2));
            }
            nodes.Next();
        }
    }
    public virtual bool HasNext() {
        return false;
    }
    public virtual bool IsAdjacent(zaldaNia.Algorithms.Node node) {
        return owner.IsConvex(node);
    }
    public virtual int GetInDegree(zaldaNia.Algorithms.Node node) {
        // Only nodes found convex in SetOwner have a stored size.
        return ((IntSize)nodeSizes.Get(node)).Width();
    }
    public virtual int GetOutDegree(zaldaNia.Algorithms.Node node) {
        return ((IntSize)nodeSizes.Get(node)).Height();
    }
    public virtual bool IsConnected(zaldaNia.Algorithms.Node node) {
        return IsAdjacent(node);
    }
    public virtual double GetWeight() {
        return 1d;
    }
    public virtual int GetPosition() {
        return 1;
    }
    public virtual bool IsValid() {
        return false;
    }
    public virtual int GetRank(zaldaNia.Algorithms.Node node) {
        return 0;
    }
    public virtual int GetDepth(zaldaNia.Algorithms.Node node) {
        return 0;
    }
    /// <summary>
    /// Disposes the size map, so the size getters must not be called afterwards.
    /// </summary>
    public virtual void MoveNext() {
        owner.GetGraph().DisposeNodeMap(nodeSizes);
    }
}
