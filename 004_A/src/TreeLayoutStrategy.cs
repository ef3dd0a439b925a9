/// <summary>
/// Sizes a node's subtree by running a full tree layout on a separate two-level graph. That graph
/// has a root sized like the node and one copy per child, sized by its layout size or else its
/// scaled size. The normalized bounding box, capped just below the scaled subtree size, is clipped
/// into the buffers and stored as the node's layout size.
/// </summary>
internal class TreeLayoutStrategy : SegmentPlacer {
    private TreeLayoutContext context;
    private zaldaNia.Layout.Tree.INodePlacer nodePlacer;
    public virtual zaldaNia.Layout.Tree.INodePlacer NodePlacer {
        get {
            return nodePlacer;
        }
        set {
            nodePlacer = value;
        }
    }
    public override void PlaceNode(zaldaNia.Algorithms.Node node, IntBuffer primaryBuffer, IntBuffer secondaryBuffer, IntBuffer[] slotBuffers, TreeLayoutContext layoutContext) {
        context = layoutContext;
        zaldaNia.Layout.LayoutGraph graph = new zaldaNia.Layout.DefaultLayoutGraph();
        zaldaNia.Algorithms.Node root = graph.CreateNode();
        zaldaNia.Algorithms.Geometry.YDimension rootSize = layoutContext.GetScaledSize(node);
        graph.SetSize(root, layoutContext.DenormalizeSize(rootSize));
        // Sorting comes first, so the copies are created, and laid out, in the sorted child order.
        SortChildEdges(node);
        foreach (zaldaNia.Algorithms.Node child in new zaldaNia.Algorithms.NodeList(node.GetSuccessorCursor()).ToNodeArray()) {
            zaldaNia.Algorithms.Geometry.YDimension childSize = layoutContext.GetLayoutSize(child);
            // Children without a layout size yet fall back to their scaled size.
            if (childSize == null) {
                childSize = layoutContext.GetScaledSize(child);
            }
            zaldaNia.Algorithms.Node childCopy = graph.CreateNode();
            graph.SetSize(childCopy, layoutContext.DenormalizeSize(childSize));
            graph.CreateEdge(root, childCopy);
        }
        zaldaNia.Layout.Tree.TreeLayout layout = new zaldaNia.Layout.Tree.TreeLayout();
        zaldaNia.Layout.Tree.INodePlacer placer;
        if (nodePlacer != null) {
            placer = nodePlacer;
        } else {
            placer = new zaldaNia.Layout.Tree.DefaultNodePlacer();
        }
        layout.DefaultNodePlacer = placer;
        layout.ApplyLayout(graph);
        zaldaNia.Algorithms.Geometry.YDimension bounds = layoutContext.NormalizeNodeSize(graph.GetBoundingBoxInternal());
        int limit = layoutContext.GetScaledSubtreeSize(node);
        // With limit 50 and a normalized box of 80 by 30, the height is 30 and the width is capped
        // at 49.
        int height = LangSupport.TruncateToInt(System.Math.Min(limit - 1, bounds.HeightValue));
        int width = LangSupport.TruncateToInt(System.Math.Min(limit - 1, bounds.WidthValue));
        ClipRanges(height, width, secondaryBuffer, primaryBuffer, slotBuffers);
        layoutContext.SetLayoutSize(node, new zaldaNia.Algorithms.Geometry.YDimension(width, height));
    }
    private void SortChildEdges(zaldaNia.Algorithms.Node node) {
        zaldaNia.Algorithms.IDataProvider comparerProvider = context.GetLayoutGraph().GetDataProvider(zaldaNia.Layout.Tree.TreeLayout.OutEdgeComparerDpKey);
        // A comparer supplied for this node wins. Otherwise, when Enabled is true the order is
        // left unchanged, and only when it is false is the context's comparer used.
        if (comparerProvider != null && comparerProvider.Get(node) != null) {
            node.SortOutEdges((System.Collections.Generic.IComparer<object>)comparerProvider.Get(node));
            return;
        }
        if (Enabled) {
            return;
        }
        if (context.GetOutEdgeComparer() != null) {
            node.SortOutEdges(context.GetOutEdgeComparer());
        }
    }
    public override void ApplyDimension(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YDimension dimension, TreeLayoutContext layoutContext) {
        // The node kind is the same constant that ComputeOffset returns.
        layoutContext.SetNodeKind(node, ComputeOffset());
    }
    public override int ComputeOffset() {
        return 6;
    }
    public TreeLayoutStrategy() {
    }
}
