/// <summary>
/// Places a node's children when some are flagged by the data provider registered under the
/// assistant key. PlaceNode first moves every edge to an unflagged child onto a temporary 1x1 node
/// hung under the parent. It then scans depths using the profiles of that node's first successor
/// and clips ranges into the buffers. Finally it moves those edges back and deletes the temporary
/// node. The fields hold state set at the start of PlaceNode, so the private helpers work only
/// during that call.
/// </summary>
internal class AssistantNodeStrategy : SegmentPlacer {
    private zaldaNia.Algorithms.Node dummyNode;
    private zaldaNia.Algorithms.Node parentNode;
    private TreeLayoutContext context;
    private zaldaNia.Algorithms.IDataProvider assistantProvider;
    /// <summary>
    /// Returns false without touching the graph when no provider is set. Otherwise it collects the
    /// edges to unflagged children first and moves them afterwards, so the successor cursor is not
    /// walked while the edges change. With no unflagged children, the temporary node is still
    /// created and linked, just with no successors.
    /// </summary>
    private bool InsertDummyNode(zaldaNia.Algorithms.INodeCursor cursor) {
        zaldaNia.Algorithms.EdgeList movedEdges = new zaldaNia.Algorithms.EdgeList();
        if (assistantProvider == null) {
            return false;
        }
        while (cursor.Ok) {
            zaldaNia.Algorithms.Node child = cursor.Node;
            if (!assistantProvider.GetBool(child)) {
                movedEdges.Add(child.GetEdgeFrom(parentNode));
            }
            cursor.Next();
        }
        zaldaNia.Algorithms.Edge[] edges = movedEdges.ToEdgeArray();
        dummyNode = context.GetLayoutGraph().CreateNode();
        zaldaNia.Layout.INodeLayout dummyLayout = context.GetLayoutGraph().GetLayout(dummyNode);
        dummyLayout.SetSize(1d, 1d);
        dummyLayout.SetLocation(0d, 0d);
        for (int i = 0; i < edges.Length; i++) {
            context.GetLayoutGraph().ChangeEdge(edges[i], dummyNode, edges[i].Target);
        }
        // This edge is created last, so the dummy becomes one more successor of the parent beside
        // the flagged children.
        context.GetLayoutGraph().CreateEdge(parentNode, dummyNode);
        return true;
    }
    /// <summary>
    /// The shared fields are set first because InsertDummyNode and the profile helpers read them.
    /// When no provider exists, nothing is placed and the buffers stay as they were.
    /// </summary>
    public override void PlaceNode(zaldaNia.Algorithms.Node node, IntBuffer primaryBuffer, IntBuffer secondaryBuffer, IntBuffer[] slotBuffers, TreeLayoutContext layoutContext) {
        context = layoutContext;
        parentNode = node;
        assistantProvider = layoutContext.GetLayoutGraph().GetDataProvider(zaldaNia.Layout.Tree.AssistantNodePlacer.AssistantNodeDpKey);
        if (InsertDummyNode(node.GetSuccessorCursor())) {
            // OutDegree is read after insertion, so the array holds the flagged children plus the
            // dummy. For example, three children with one flagged give two entries.
            zaldaNia.Algorithms.Node[] children = new zaldaNia.Algorithms.Node[node.OutDegree];
            int index = 0;
            zaldaNia.Algorithms.INodeCursor cursor = node.GetSuccessorCursor();
            while (cursor.Ok) {
                zaldaNia.Algorithms.Node child = cursor.Node;
                children[index] = child;
                cursor.Next();
                index++;
            }
            PlaceChildren(children, primaryBuffer, secondaryBuffer, slotBuffers);
            // The graph is restored only after placement, because PlaceChildren reads profiles
            // through the dummy's successor.
            RemoveDummyNode();
        }
    }
    /// <summary>
    /// Walks depths from the smallest right-profile value of the dummy's successor up to the left
    /// depth limit. At each depth whose offset and extent stay inside both limits, it clips the
    /// buffers to them.
    /// </summary>
    private void PlaceChildren(zaldaNia.Algorithms.Node[] children, IntBuffer primaryBuffer, IntBuffer secondaryBuffer, IntBuffer[] slotBuffers) {
        int start = GetMinRightProfileValue();
        zaldaNia.Algorithms.Geometry.YDimension parentSize = context.GetScaledSize(parentNode);
        for (int depth = start; depth < context.GetLeftDepthLimit(); depth++) {
            int offset = GetLeftProfileValue(depth);
            if (offset <= context.GetRightDepthLimit()) {
                // A zero left value is replaced by the parent's truncated height, so a parent of
                // height 30.7 gives offset 30.
                if (offset == 0) {
                    offset = LangSupport.TruncateToInt(parentSize.Height);
                }
                int extent = GetRightProfileValue(offset);
                if (extent < context.GetRightDepthLimit()) {
                    for (int i = 0; i < children.Length; i++) {
                        zaldaNia.Algorithms.Node child = children[i];
                        if (child != dummyNode) {
                            IntBuffer rightProfile = context.GetRightProfile(child);
                            // Offsets accumulate across the non-dummy children, so each child's
                            // right offset shifts the position read for the next one.
                            offset += context.GetRightOffset(child, depth, null);
                            if (offset < context.GetLeftDepthLimit()) {
                                extent = LangSupport.TruncateToInt(System.Math.Max(extent, rightProfile.GetValue(offset) + parentSize.Width));
                            }
                        }
                    }
                    if (offset < context.GetLeftDepthLimit() && extent < context.GetRightDepthLimit()) {
                        ClipRanges(offset, extent, secondaryBuffer, primaryBuffer, slotBuffers);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Chains three lookups. The truncated width indexes the left profile to give a height, the
    /// height indexes the right profile to give the result width, and that width indexes the first
    /// slot to give the kind. Children are ranked from the child map only when the kind is 3.
    /// </summary>
    public override void ApplyDimension(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YDimension dimension, TreeLayoutContext layoutContext) {
        IntBuffer leftProfile = layoutContext.GetLeftProfile(node);
        IntBuffer rightProfile = layoutContext.GetRightProfile(node);
        int width = LangSupport.TruncateToInt(dimension.Width);
        int height = leftProfile.GetValue(width);
        int resultWidth = rightProfile.GetValue(height);
        int kind = layoutContext.GetProfileSlots(node)[FirstSlot].GetValue(resultWidth);
        layoutContext.SetNodeKind(node, kind);
        layoutContext.SetLayoutSize(node, new zaldaNia.Algorithms.Geometry.YDimension(resultWidth, height));
        if (kind == 3) {
            zaldaNia.Algorithms.INodeMap childMap = layoutContext.GetChildMap(resultWidth, node);
            zaldaNia.Algorithms.INodeCursor cursor = node.GetSuccessorCursor();
            while (cursor.Ok) {
                zaldaNia.Algorithms.Node child = cursor.Node;
                layoutContext.SetRank(child, childMap.GetInt(child));
                cursor.Next();
            }
        }
    }
    public override int ComputeOffset() {
        return 4;
    }
    /// <summary>
    /// An int.MaxValue entry becomes the right depth limit, so callers compare against a finite
    /// bound. The value is 0 when the dummy has no successor.
    /// </summary>
    private int GetLeftProfileValue(int index) {
        int value = 0;
        if (dummyNode.GetSuccessorCursor().Ok) {
            zaldaNia.Algorithms.Node child = dummyNode.GetSuccessorCursor().Node;
            value = context.GetLeftProfile(child).GetValue(index);
        }
        if (value == int.MaxValue) {
            return context.GetRightDepthLimit();
        }
        return value;
    }
    private void RemoveDummyNode() {
        if (dummyNode == null) {
            return;
        }
        zaldaNia.Algorithms.Edge dummyEdge;
        // Out-edges are copied into an array first, so moving them back to the parent does not
        // alter the sequence being walked.
        zaldaNia.Algorithms.Edge[] edges = new zaldaNia.Algorithms.EdgeList(dummyNode.GetOutEdgeCursor(null)).ToEdgeArray();
        for (int i = 0; i < edges.Length; i++) {
            context.GetLayoutGraph().ChangeEdge(edges[i], parentNode, edges[i].Target);
        }
        dummyEdge = parentNode.GetEdge(dummyNode);
        context.GetLayoutGraph().RemoveEdge(dummyEdge);
        context.GetLayoutGraph().RemoveNode(dummyNode);
    }
    /// <summary>
    /// Takes the minimum over the whole right profile, so values 5, 3, 7 give 3. It returns 0 when
    /// the dummy has no successor.
    /// </summary>
    private int GetMinRightProfileValue() {
        int min = int.MaxValue;
        if (dummyNode.GetSuccessorCursor().Ok) {
            zaldaNia.Algorithms.Node child = dummyNode.GetSuccessorCursor().Node;
            IntBuffer rightProfile = context.GetRightProfile(child);
            for (int i = 0; i < rightProfile.GetLength(); i++) {
                min = System.Math.Min(min, rightProfile.GetValue(i));
            }
            return min;
        }
        return 0;
    }
    private int GetRightProfileValue(int index) {
        if (dummyNode.GetSuccessorCursor().Ok) {
            int value;
            zaldaNia.Algorithms.Node child = dummyNode.GetSuccessorCursor().Node;
            value = context.GetRightProfile(child).GetValue(index);
            return value;
        }
        return 0;
    }
    public virtual zaldaNia.Algorithms.Node ParentNode {
        set {
            parentNode = value;
        }
    }
    public virtual zaldaNia.Algorithms.IDataProvider AssistantDataProvider {
        set {
            assistantProvider = value;
        }
    }
    public AssistantNodeStrategy() {
    }
}
