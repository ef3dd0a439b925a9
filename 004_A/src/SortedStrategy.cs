/// <summary>
/// Segment placer that first orders a node's out-edges, then scans candidate depths against the
/// children's profiles and clips ranges whenever a fit is found. PlaceNode stores the layout
/// context in a field before sorting, because the fallback comparer reads child values through it.
/// ApplyDimension later reads the node's right, left and slot profiles in a chained lookup. That
/// lookup sets the node's kind and size and, for kind 3, its children's ranks. ComputeOffset always
/// returns 0.
/// </summary>
internal class SortedStrategy : SegmentPlacer
{
  /// <summary>
  /// Set on each PlaceNode call and read by SortChildren and TargetSlotComparer, so neither works
  /// before PlaceNode has run.
  /// </summary>
  private TreeLayoutContext context;

  public override void PlaceNode(zaldaNia.Algorithms.Node node, IntBuffer firstProfile, IntBuffer secondProfile, IntBuffer[] profileSlots, TreeLayoutContext layoutContext)
  {
    this.context = layoutContext;
    this.SortChildren(node);
    zaldaNia.Algorithms.Geometry.YDimension ydimension = layoutContext.GetScaledSize(node);
    int width = LangSupport.TruncateToInt(ydimension.Width);
    int height = LangSupport.TruncateToInt(ydimension.Height);
    zaldaNia.Algorithms.Node[] children = new zaldaNia.Algorithms.NodeList(node.GetSuccessorCursor()).ToNodeArray();
    IntBuffer[] offsetProfiles = new IntBuffer[children.Length];
    IntBuffer[] depthProfiles = new IntBuffer[children.Length];
    layoutContext.GetProfiles(children, depthProfiles, offsetProfiles);
    // Each depth is tried, starting just past the node's scaled height and running up to the right
    // limit. The children's left offsets are summed into a running width, and a child's depth
    // profile counts only while that running width stays below the left limit.
    for (int depth = height + 1; depth < layoutContext.GetRightDepthLimit(); depth++)
    {
      int totalWidth = 0;
      int maxDepth = height;
      for (int k = 0; k < children.Length; k++)
      {
        zaldaNia.Algorithms.Node child = children[k];
        int offset = layoutContext.GetLeftOffset(child, depth - height, offsetProfiles[k]);
        totalWidth += offset;
        if (totalWidth < layoutContext.GetLeftDepthLimit())
        {
          maxDepth = System.Math.Max(depthProfiles[k].GetValue(offset) + height, maxDepth);
        }
      }

      totalWidth = System.Math.Max(totalWidth, width);
      // Ranges are clipped only when three checks pass. The total width, never less than the
      // node's own width, must stay under the left limit. The deepest child must also stay below
      // the right limit and reach no further than the current depth.
      if (totalWidth < layoutContext.GetLeftDepthLimit() && maxDepth < layoutContext.GetRightDepthLimit() && maxDepth <= depth)
      {
        this.ClipRanges(maxDepth, totalWidth, secondProfile, firstProfile, profileSlots);
      }
    }
  }

  /// <summary>
  /// Precedence: first a per-node comparer from the OutEdgeComparerDpKey provider, then, only when
  /// Enabled is false, the context's comparer, and finally TargetSlotComparer. When Enabled is true
  /// and there is no per-node comparer, the edges keep their order.
  /// </summary>
  private void SortChildren(zaldaNia.Algorithms.Node node)
  {
    zaldaNia.Algorithms.IDataProvider dataProvider = this.context.GetLayoutGraph().GetDataProvider(zaldaNia.Layout.Tree.TreeLayout.OutEdgeComparerDpKey);
    if (dataProvider != null && dataProvider.Get(node) != null)
    {
      node.SortOutEdges((System.Collections.Generic.IComparer<object>) dataProvider.Get(node));
    }
    else if (!this.Enabled)
    {
      if (this.context.GetOutEdgeComparer() != null)
      {
        node.SortOutEdges(this.context.GetOutEdgeComparer());
      }
      else
      {
        node.SortOutEdges(new SortedStrategy.TargetSlotComparer(this));
      }
    }
  }

  public override void ApplyDimension(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YDimension size, TreeLayoutContext layoutContext)
  {
    IntBuffer rightProfile = layoutContext.GetRightProfile(node);
    IntBuffer leftProfile = layoutContext.GetLeftProfile(node);
    IntBuffer[] slots = layoutContext.GetProfileSlots(node);
    zaldaNia.Algorithms.Geometry.YDimension parentSize = layoutContext.GetScaledSize(node.GetPredecessorCursor().Node);
    // Each lookup feeds the next: the height difference to the parent indexes the right profile,
    // and that value becomes the width. The width indexes the left profile to give the height,
    // which indexes the SecondSlot profile to give the kind.
    int depth = LangSupport.TruncateToInt(size.Height - parentSize.Height);
    int width = rightProfile.GetValue(depth);
    int height = leftProfile.GetValue(width);
    int kind = slots[SecondSlot].GetValue(height);
    if (kind == 3)
    {
      zaldaNia.Algorithms.INodeMap childMap = layoutContext.GetChildMap(width, node);
      zaldaNia.Algorithms.INodeCursor successorCursor = node.GetSuccessorCursor();
      while (successorCursor.Ok)
      {
        zaldaNia.Algorithms.Node child = successorCursor.Node;
        layoutContext.SetRank(child, childMap.GetInt(child));
        successorCursor.Next();
      }
    }

    layoutContext.SetNodeKind(node, kind);
    layoutContext.SetLayoutSize(node, new zaldaNia.Algorithms.Geometry.YDimension((double) width, height));
  }

  public override int ComputeOffset()
  {
    return 0;
  }

  private sealed class TargetSlotComparer : System.Collections.Generic.IComparer<object>
  {
    private readonly SortedStrategy owner;

    public TargetSlotComparer(SortedStrategy owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// The arguments are reversed, so edges sort by descending first left value of their targets:
    /// for values 3 and 7, the edge to 7 comes first.
    /// </summary>
    public int Compare(object edge1, object edge2)
    {
      zaldaNia.Algorithms.Edge first = (zaldaNia.Algorithms.Edge) edge1;
      zaldaNia.Algorithms.Edge second = (zaldaNia.Algorithms.Edge) edge2;
      zaldaNia.Algorithms.Node target = first.Target;
      zaldaNia.Algorithms.Node target2 = second.Target;
      return zaldaNia.Algorithms.Util.Comparers.CompareInts(this.owner.context.GetFirstLeftValue(target2), this.owner.context.GetFirstLeftValue(target));
    }
  }
}
