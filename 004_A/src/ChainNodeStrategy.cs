/// <summary>
/// Places a node's children in a chain using only the profiles of the first child. PlaceNode stores
/// the parent and context, then lists the successors. It clips the buffers for each depth whose
/// computed offsets fit inside the depth limits, and then switches the context to compact mode.
/// ApplyDimension later derives the width, kind and height from the slot and left profiles.
/// </summary>
internal class ChainNodeStrategy : SegmentPlacer {
    private zaldaNia.Algorithms.Node parentNode;
    private TreeLayoutContext context;
    public override void PlaceNode(zaldaNia.Algorithms.Node node, IntBuffer primaryBuffer, IntBuffer secondaryBuffer, IntBuffer[] slotBuffers, TreeLayoutContext layoutContext) {
        parentNode = node;
        context = layoutContext;
        zaldaNia.Algorithms.Node[] children = new zaldaNia.Algorithms.NodeList(node.GetSuccessorCursor()).ToNodeArray();
        PlaceChildren(children, primaryBuffer, secondaryBuffer, slotBuffers);
        layoutContext.SetCompactMode(true);
    }
    private void PlaceChildren(zaldaNia.Algorithms.Node[] children, IntBuffer primaryBuffer, IntBuffer secondaryBuffer, IntBuffer[] slotBuffers) {
        IntBuffer[] extentProfiles = new IntBuffer[children.Length];
        IntBuffer[] offsetProfiles = new IntBuffer[children.Length];
        // The children array must be non-empty, because only index 0 of the filled profiles is
        // read below.
        context.GetProfiles(children, offsetProfiles, extentProfiles);
        zaldaNia.Algorithms.Geometry.YDimension parentSize = context.GetScaledSize(parentNode);
        int width = LangSupport.TruncateToInt(parentSize.Width);
        int height = LangSupport.TruncateToInt(parentSize.Height);
        IntBuffer extents = extentProfiles[0];
        IntBuffer offsets = offsetProfiles[0];
        // If the start exceeds the end bound computed below, the loop runs zero times and nothing
        // is clipped.
        int start = System.Math.Max(width, extents.GetValue(extents.GetLength() - 1));
        int firstValue = FirstFiniteValue(extents);
        for (int end = System.Math.Max(width, firstValue) + 1, depth = start; depth < end; depth++) {
            int offsetY = height;
            int offsetX = width;
            int offset = context.GetRightOffset(children[0], depth, offsets);
            offsetY += offset;
            if (offsetY < context.GetRightDepthLimit()) {
                offsetX = System.Math.Max(offsetX, extents.GetValue(offset));
            }
            // Clipping also requires offsetX to be no larger than the current depth, so depths
            // narrower than the chain are skipped.
            if (offsetY < context.GetRightDepthLimit() && offsetX < context.GetLeftDepthLimit() && offsetX <= depth) {
                ClipRanges(offsetY, offsetX, secondaryBuffer, primaryBuffer, slotBuffers);
            }
        }
    }
    /// <summary>
    /// Returns the first entry that is not int.MaxValue, raised to at least 0, or 0 if every entry
    /// is int.MaxValue. For example, MaxValue, 12, 5 gives 12.
    /// </summary>
    private static int FirstFiniteValue(IntBuffer buffer) {
        int result = 0;
        for (int index = 0; index < buffer.GetLength(); index++) {
            if (buffer.GetValue(index) != int.MaxValue) {
                result = System.Math.Max(result, buffer.GetValue(index));
                return result;
            }
        }
        return result;
    }
    public override void ApplyDimension(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YDimension dimension, TreeLayoutContext layoutContext) {
        IntBuffer[] slots = layoutContext.GetProfileSlots(node);
        IntBuffer leftProfile = layoutContext.GetLeftProfile(node);
        // Needs a predecessor, since the width is the larger of the given width and the parent's
        // scaled width; 30 against a parent of 45 gives 45.
        zaldaNia.Algorithms.Geometry.YDimension parentSize = layoutContext.GetScaledSize(node.GetPredecessorCursor().Node);
        int width = LangSupport.TruncateToInt(System.Math.Max(dimension.Width, parentSize.Width));
        int kind = slots[FirstSlot].GetValue(width);
        if (kind == 3) {
            zaldaNia.Algorithms.INodeMap childMap = layoutContext.GetChildMap(width, node);
            zaldaNia.Algorithms.INodeCursor cursor = node.GetSuccessorCursor();
            while (cursor.Ok) {
                zaldaNia.Algorithms.Node child = cursor.Node;
                layoutContext.SetRank(child, childMap.GetInt(child));
                cursor.Next();
            }
        }
        layoutContext.SetNodeKind(node, kind);
        layoutContext.SetLayoutSize(node, new zaldaNia.Algorithms.Geometry.YDimension(width, leftProfile.GetValue(width)));
    }
    public override int ComputeOffset() {
        return 5;
    }
    public ChainNodeStrategy() {
    }
}
