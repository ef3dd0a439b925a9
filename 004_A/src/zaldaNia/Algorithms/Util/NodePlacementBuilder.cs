/*
 * Computes, for each root's tree, per-node profiles and a chosen size and kind for compact
 * arrangements, and publishes child ranks as a row index data provider. BuildLayout runs the steps
 * in a fixed order: it gives every inner node a list of segment placers, seeds one-entry profiles
 * for leaves, fills inner-node profiles bottom-up, then picks kinds and sizes top-down. A profile
 * is an IntBuffer indexed by one extent that holds the other extent, with int.MaxValue marking an
 * empty entry. The two slot buffers give, per index, the kind that is read back once a size is
 * chosen.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;

/// <summary>
/// Assigns placement strategies to the nodes of a tree and computes, from the leaves upward,
/// the profiles and the subtree sizes used for compact arrangements.
/// </summary>
internal class NodePlacementBuilder {
  private const int DefaultMode = 0;

  private const int AlternateMode = 1;

  internal const int StrategyLeft = 0;

  internal const int StrategyRight = 1;

  internal const int StrategyCenter = 2;

  internal const int StrategyCompact = 3;

  internal const int StrategyRoot = 4;

  internal const int StrategyLeaf = 5;

  /// <summary>
  /// Created anew by each BuildLayout call and returned from it; profiles, sizes, kinds and ranks
  /// are all stored here, and RowIndexDataProvider reads ranks from it when queried.
  /// </summary>
  private TreeLayoutContext context;

  /// <summary>
  /// Maps each inner node to its list of SegmentPlacer objects; filled by AssignStrategies and read
  /// by RunStrategies and ApplyParentStrategy, so it must be complete before either runs.
  /// </summary>
  private INodeMap strategyMap;

  private TreeLayout treeLayout;

  /// <summary>
  /// The call order matters: RunStrategies needs the strategy map, leaf profiles must exist before
  /// their parents' profiles are computed, and the row index provider exposes the ranks that
  /// ComputeProfiles assigns.
  /// </summary>
  internal virtual TreeLayoutContext BuildLayout(LayoutGraph graph, NodeList roots, IDataProvider dataProvider, IDataProvider strategyProvider, TreeLayout layout) {
    context = new TreeLayoutContext(graph, dataProvider, layout);
    treeLayout = layout;
    strategyMap = Maps.CreateHashedNodeMap();
    AssignStrategies(graph, strategyProvider);
    InitializeLeafProfiles(graph);
    ComputeProfiles(roots);
    // The key is also recorded in the context's attachedDataProviders list alongside the
    // registration on the graph.
    context.GetLayoutGraph().AddDataProvider(GridNodePlacer.RowIndexDpKey, new RowIndexDataProvider(this));
    context.attachedDataProviders.Add(GridNodePlacer.RowIndexDpKey);
    return context;
  }

  /// <summary>
  /// Leaves get no strategy list; only nodes with outgoing edges are visited. A memento stored on
  /// the graph can override the kind-based default list.
  /// </summary>
  private void AssignStrategies(LayoutGraph graph, IDataProvider strategyProvider) {
    IDataProvider mementoProvider = graph.GetDataProvider(CompactNodePlacer.StrategyMementoDpKey);
    IList<object>[] defaultLists = CreateDefaultStrategyLists();
    INodeCursor cursor = graph.GetNodeCursor();
    while (cursor.Ok) {
      Node node = cursor.Node;
      if (node.OutDegree != 0) {
        CompactNodePlacer.StrategyHolder memento = (mementoProvider == null ? null : ((CompactNodePlacer.StrategyHolder) mementoProvider.Get(node)));
        // Ordinary nodes (not flagged, not compact) get a single TreeLayoutStrategy that wraps the
        // node placer originally configured for them.
        if (!context.HasFlag(node) && !IsCompactNode(node)) {
          TreeLayoutStrategy strategy = new TreeLayoutStrategy();
          strategy.NodePlacer = treeLayout.GetOrigNodePlacer(node);
          strategyMap.Set(node, CreateSingletonList(strategy));
        }
        else {
          // The provider's value indexes defaultLists, so it must lie in 0..5. Kind 1 always takes
          // the default list and ignores any memento.
          int kind = strategyProvider.GetInt(node);
          if (kind == 1) {
            strategyMap.Set(node, defaultLists[1]);
          }
          else if (memento != null && memento.Value != 4 && PlacerFactory.IsModeApplicable(node, memento.Value)) {
            strategyMap.Set(node, CreateCompactStrategyList(memento.Value));
          }
          else {
            // Default lists are created once per AssignStrategies call, so all nodes of the same
            // kind share one list instance.
            strategyMap.Set(node, defaultLists[kind]);
          }
        }
      }
      cursor.Next();
    }
  }

  private static IList<object> CreateSingletonList(SegmentPlacer placer) {
    ObjectArrayList list = new ObjectArrayList();
    ((ICollection<object>) list).Add(placer);
    return list;
  }

  /// <summary>
  /// Mode 3 yields three placers, for modes 3, 0 and 1 in that order; any other mode yields one.
  /// Every placer here is enabled, whereas the default lists leave Enabled as the factory set it.
  /// </summary>
  private static IList<object> CreateCompactStrategyList(int mode) {
    SegmentPlacer placer = PlacerFactory.CreateStrategy(mode);
    placer.Enabled = true;
    IList<object> list = CreateSingletonList(placer);
    if (mode == 3) {
      SegmentPlacer firstPlacer = PlacerFactory.CreateStrategy(0);
      firstPlacer.Enabled = true;
      list.Add(firstPlacer);
      SegmentPlacer secondPlacer = PlacerFactory.CreateStrategy(1);
      secondPlacer.Enabled = true;
      list.Add(secondPlacer);
    }
    return list;
  }

  /// <summary>
  /// Index is the kind from the strategy provider, and entries are PlacerFactory modes. For
  /// example, kind 0 gets modes 1, 0 and 3, and kind 3 gets mode 5 alone.
  /// </summary>
  private IList<object>[] CreateDefaultStrategyLists() {
    IList<object>[] lists = new IList<object>[6];
    IList<object> rightList = new ObjectArrayList();
    rightList.Add(PlacerFactory.CreateStrategy(4));
    lists[1] = rightList;
    IList<object> leftList = new ObjectArrayList();
    leftList.Add(PlacerFactory.CreateStrategy(1));
    leftList.Add(PlacerFactory.CreateStrategy(0));
    leftList.Add(PlacerFactory.CreateStrategy(3));
    lists[0] = leftList;
    IList<object> rootList = new ObjectArrayList();
    rootList.Add(PlacerFactory.CreateStrategy(1));
    rootList.Add(PlacerFactory.CreateStrategy(0));
    lists[4] = rootList;
    IList<object> centerList = new ObjectArrayList();
    centerList.Add(PlacerFactory.CreateStrategy(1));
    centerList.Add(PlacerFactory.CreateStrategy(0));
    centerList.Add(PlacerFactory.CreateStrategy(3));
    centerList.Add(PlacerFactory.CreateStrategy(2));
    lists[2] = centerList;
    IList<object> leafList = new ObjectArrayList();
    leafList.Add(PlacerFactory.CreateStrategy(1));
    leafList.Add(PlacerFactory.CreateStrategy(0));
    leafList.Add(PlacerFactory.CreateStrategy(2));
    lists[5] = leafList;
    IList<object> compactList = new ObjectArrayList();
    compactList.Add(PlacerFactory.CreateStrategy(5));
    lists[3] = compactList;
    return lists;
  }

  /// <summary>
  /// Works top-down: the root's kind and size are chosen first, and each later node in subtreeNodes
  /// is handled after its parent, because CollectSubtreeNodes adds a node only after popping its
  /// parent.
  /// </summary>
  private void AssignNodeKinds(Node root, Node[] subtreeNodes) {
    int kind = ComputeBestLayoutSize(root);
    YDimension size = context.GetLayoutSize(root);
    context.SetNodeKind(root, kind);
    // Child ranks are set only for kind 3, taken from the child map built for the chosen width.
    if (kind == 3) {
      INodeMap childMap = context.GetChildMap(LangSupport.TruncateToInt(size.Width), root);
      INodeCursor cursor = root.GetSuccessorCursor();
      while (cursor.Ok) {
        Node child = cursor.Node;
        context.SetRank(child, childMap.GetInt(child));
        cursor.Next();
      }
    }
    // Index 0 is the root, which was handled above.
    for (int i = 1; i < subtreeNodes.Length; i++) {
      Node node = subtreeNodes[i];
      Node parent = node.GetPredecessorCursor().Node;
      if (node.OutDegree > 0) {
        ApplyParentStrategy(node);
      }
      else {
        // Leaves have no strategy list, so they simply inherit the parent's kind.
        context.SetNodeKind(node, context.GetNodeKind(parent));
      }
    }
  }

  /// <summary>
  /// With a nonzero preferred aspect ratio, compares the best width-indexed and height-indexed
  /// candidates and keeps the one closer to the ratio. With ratio 0 it takes the entry with the
  /// smallest diagonal. The kind is read from the slot buffer at the chosen extent; GetValue clamps
  /// an index past the end to the last entry.
  /// </summary>
  private int ComputeBestLayoutSize(Node node) {
    IntBuffer leftProfile = context.GetLeftProfile(node);
    IntBuffer rightProfile = context.GetRightProfile(node);
    IntBuffer[] slots = context.GetProfileSlots(node);
    IntBuffer firstSlots = slots[0];
    IntBuffer secondSlots = slots[1];
    double aspectRatio = CompactNodePlacer.GetLayouter(context.GetLayoutGraph()).GetCompactNodePlacerProcessor(node).GetPreferredAspectRatio();
    int kind;
    YDimension bestSize;
    if (!(aspectRatio == 0.0)) {
      YDimension heightBased = FindBestDimensionByHeight(rightProfile, aspectRatio);
      YDimension widthBased = FindBestDimensionByWidth(leftProfile, aspectRatio);
      double widthDeviation = AspectRatioDeviation(LangSupport.TruncateToInt(widthBased.Width), LangSupport.TruncateToInt(widthBased.Height), aspectRatio);
      double heightDeviation = AspectRatioDeviation(LangSupport.TruncateToInt(heightBased.Width), LangSupport.TruncateToInt(heightBased.Height), aspectRatio);
      // Ties go to the height-based candidate.
      if (widthDeviation < heightDeviation) {
        bestSize = widthBased;
        kind = firstSlots.GetValue(LangSupport.TruncateToInt(widthBased.Width));
      }
      else {
        bestSize = heightBased;
        kind = secondSlots.GetValue(LangSupport.TruncateToInt(heightBased.Height));
      }
    }
    else {
      YDimension smallest = FindSmallestDiagonalDimension(leftProfile);
      kind = firstSlots.GetValue(LangSupport.TruncateToInt(smallest.Width));
      bestSize = smallest;
    }
    context.SetLayoutSize(node, bestSize);
    return kind;
  }

  /// <summary>
  /// Finds, in the parent's strategy list, the placer whose ComputeOffset matches the parent's
  /// kind, and applies the parent's chosen size to this node through it.
  /// </summary>
  private void ApplyParentStrategy(Node node) {
    Node parent = node.GetPredecessorCursor().Node;
    YDimension size = context.GetLayoutSize(parent);
    int kind = context.GetNodeKind(parent);
    IToggleable iterator = CollectionExtensions.AsIterator<object>((IList<object>) strategyMap.Get(parent));
    SegmentPlacer placer = null;
    while (iterator.IsEnabled()) {
      SegmentPlacer candidate = (SegmentPlacer) iterator.GetValue();
      if (candidate.ComputeOffset() == kind) {
        placer = candidate;
        break;
      }
    }
    // Reached when no placer in the parent's list reports the parent's kind.
    if (placer == null) {
      throw new System.InvalidOperationException("Invalid strategy id " + kind + "!");
    }
    placer.ApplyDimension(node, size, context);
  }

  /// <summary>
  /// Handles roots one at a time. subtreeNodes lists parents before children, so walking it
  /// backwards computes each inner node after its descendants; AssignNodeKinds then walks it
  /// forwards.
  /// </summary>
  private void ComputeProfiles(NodeList roots) {
    AbortHandler abortHandler = AbortHandler.GetFromGraph(context.GetLayoutGraph());
    INodeCursor cursor = roots.Nodes();
    while (cursor.Ok) {
      Node root = cursor.Node;
      Node[] subtreeNodes = CollectSubtreeNodes(root);
      for (int i = subtreeNodes.Length - 1; i >= 0; i--) {
        Node node = subtreeNodes[i];
        if (node.OutDegree > 0) {
          abortHandler.Check();
          // Buffer length is the node's scaled subtree size, so one entry exists per possible
          // extent index.
          int length = context.GetScaledSubtreeSize(node);
          IntBuffer rightProfile = new IntBuffer(length);
          IntBuffer leftProfile = new IntBuffer(length);
          IntBuffer[] slots = new IntBuffer[2];
          InitializeBuffers(rightProfile, leftProfile, slots);
          RunStrategies(node, rightProfile, leftProfile, slots);
          context.SetLeftProfile(node, leftProfile);
          context.SetRightProfile(node, rightProfile);
          context.SetProfileSlots(node, slots);
        }
      }
      AssignNodeKinds(root, subtreeNodes);
      cursor.Next();
    }
  }

  /// <summary>
  /// Fills both profiles and both slot buffers with int.MaxValue, the empty marker that the Find
  /// methods skip.
  /// </summary>
  private static void InitializeBuffers(IntBuffer rightProfile, IntBuffer leftProfile, IntBuffer[] slots) {
    int i;
    for (i = 0; i < rightProfile.GetLength(); i++) {
      rightProfile.SetValue(i, int.MaxValue);
    }
    for (int j = 0; j < leftProfile.GetLength(); j++) {
      leftProfile.SetValue(j, int.MaxValue);
    }
    IntBuffer firstSlots = new IntBuffer(leftProfile.GetLength());
    IntBuffer secondSlots = new IntBuffer(rightProfile.GetLength());
    for (int k = 0; k < firstSlots.GetLength(); k++) {
      firstSlots.SetValue(k, int.MaxValue);
    }
    for (int m = 0; m < secondSlots.GetLength(); m++) {
      secondSlots.SetValue(m, int.MaxValue);
    }
    slots[0] = firstSlots;
    slots[1] = secondSlots;
  }

  /// <summary>
  /// Every placer in the node's list receives the same buffers, so later placers see whatever
  /// earlier ones wrote.
  /// </summary>
  private void RunStrategies(Node node, IntBuffer rightProfile, IntBuffer leftProfile, IntBuffer[] slots) {
    IToggleable iterator = CollectionExtensions.AsIterator<object>((IList<object>) strategyMap.Get(node));
    while (iterator.IsEnabled()) {
      SegmentPlacer placer = (SegmentPlacer) iterator.GetValue();
      placer.PlaceNode(node, rightProfile, leftProfile, slots, context);
    }
  }

  /// <summary>
  /// Index is height and value is width. An entry is a candidate only if it is not empty and is
  /// smaller than the entry just before it. Ties go to the larger height, and 1x1 is returned if
  /// nothing qualifies. Example, ratio 1, profile [Max, 10, 6, 6, 3]: height 1 gives deviation 9,
  /// height 2 gives 2, height 3 is skipped (6 is not below 6), height 4 gives 0.25, so the result
  /// is 3x4.
  /// </summary>
  private static YDimension FindBestDimensionByHeight(IntBuffer profile, double aspectRatio) {
    int bestWidth = 1;
    int bestHeight = 1;
    double bestDeviation = double.MaxValue;
    int previous = int.MaxValue;
    for (int height = 0; height < profile.GetLength(); height++) {
      int width = profile.GetValue(height);
      // Height 0 gives an infinite ratio, so it never beats the initial double.MaxValue.
      if (width != int.MaxValue && width < previous) {
        double deviation = AspectRatioDeviation(width, height, aspectRatio);
        if (deviation <= bestDeviation) {
          bestDeviation = deviation;
          bestWidth = width;
          bestHeight = height;
        }
      }
      previous = width;
    }
    return new YDimension(bestWidth, bestHeight);
  }

  /// <summary>
  /// Same scan with index as width and value as height; width 0 is skipped.
  /// </summary>
  private static YDimension FindBestDimensionByWidth(IntBuffer profile, double aspectRatio) {
    int bestWidth = 1;
    int bestHeight = 1;
    double bestDeviation = double.MaxValue;
    int previous = int.MaxValue;
    for (int width = 1; width < profile.GetLength(); width++) {
      int height = profile.GetValue(width);
      if (height != int.MaxValue && height < previous) {
        double deviation = AspectRatioDeviation(width, height, aspectRatio);
        if (deviation <= bestDeviation) {
          bestDeviation = deviation;
          bestWidth = width;
          bestHeight = height;
        }
      }
      previous = height;
    }
    return new YDimension(bestWidth, bestHeight);
  }

  /// <summary>
  /// Minimises h²+w² over non-empty entries, with ties going to the larger width. Example, profile
  /// [Max, 5, 3, 2]: width 1 gives 26, width 2 gives 13, width 3 gives 13, so the result is 3x2.
  /// </summary>
  private static YDimension FindSmallestDiagonalDimension(IntBuffer profile) {
    int bestWidth = 1;
    int bestHeight = 1;
    double bestDiagonal = double.MaxValue;
    for (int width = 0; width < profile.GetLength(); width++) {
      if (profile.GetValue(width) != int.MaxValue) {
        double diagonal = profile.GetValue(width) * profile.GetValue(width) + width * width;
        if (diagonal <= bestDiagonal) {
          bestDiagonal = diagonal;
          bestHeight = profile.GetValue(width);
          bestWidth = width;
        }
      }
    }
    return new YDimension(bestWidth, bestHeight);
  }

  /// <summary>
  /// Each leaf gets one-entry profiles holding its scaled width (right) and height (left), and slot
  /// value 1. Because GetValue clamps, the leaf's profile returns that same value at any index.
  /// </summary>
  private void InitializeLeafProfiles(LayoutGraph graph) {
    IntBuffer[] slots = new IntBuffer[2];
    INodeCursor cursor = graph.GetNodeCursor();
    while (cursor.Ok) {
      Node node = cursor.Node;
      if (node.OutDegree == 0) {
        IntBuffer rightProfile = new IntBuffer(1);
        IntBuffer leftProfile = new IntBuffer(1);
        IntBuffer secondSlots = new IntBuffer(1);
        IntBuffer firstSlots = new IntBuffer(1);
        YDimension size = context.GetScaledSize(node);
        int width = LangSupport.TruncateToInt(size.Width);
        int height = LangSupport.TruncateToInt(size.Height);
        for (int i = 0; i < rightProfile.GetLength(); i++) {
          rightProfile.SetValue(i, width);
        }
        for (int j = 0; j < leftProfile.GetLength(); j++) {
          leftProfile.SetValue(j, height);
        }
        for (int k = 0; k < secondSlots.GetLength(); k++) {
          secondSlots.SetValue(k, 1);
        }
        for (int m = 0; m < firstSlots.GetLength(); m++) {
          firstSlots.SetValue(m, 1);
        }
        context.SetLeftProfile(node, leftProfile);
        context.SetRightProfile(node, rightProfile);
        slots[0] = firstSlots;
        slots[1] = secondSlots;
        context.SetProfileSlots(node, slots);
      }
      cursor.Next();
    }
  }

  /// <summary>
  /// A node counts as compact when the layout has a compact node placer processor for it.
  /// </summary>
  internal virtual bool IsCompactNode(Node node) {
    return treeLayout.GetCompactNodePlacerProcessor(node) != null;
  }

  /// <summary>
  /// Starts from root and appends each node when it is popped, so every node follows its parent.
  /// </summary>
  private Node[] CollectSubtreeNodes(Node root) {
    NodeList result = new NodeList();
    NodeList pending = new NodeList(root);
    while (!pending.IsEmpty()) {
      Node node = pending.PopNode();
      result.Add(node);
      // Below an ordinary node, flagged or compact children are left out. Below a flagged or
      // compact node, all successors are collected.
      if (!context.HasFlag(node) && !IsCompactNode(node)) {
        INodeCursor cursor = node.GetSuccessorCursor();
        while (cursor.Ok) {
          Node child = cursor.Node;
          if (!context.HasFlag(child) && !IsCompactNode(child)) {
            pending.Add(child);
          }
          cursor.Next();
        }
      }
      else {
        pending.AddAll(node.GetSuccessorCursor());
      }
    }
    return result.ToNodeArray();
  }

  /// <summary>
  /// Returns the absolute difference between the wanted ratio and width/height. For example, 3, 4
  /// and 1 give 0.25; a height of 0 gives infinity.
  /// </summary>
  private static double AspectRatioDeviation(int width, int height, double aspectRatio) {
    double ratio = ((double) width) / ((double) height);
    return System.Math.Sqrt((aspectRatio - ratio) * (aspectRatio - ratio));
  }

  /// <summary>
  /// Answers GetInt with the rank stored in the builder's current context, so it reflects the ranks
  /// that AssignNodeKinds assigned.
  /// </summary>
  private sealed class RowIndexDataProvider : DataProviderAdapter {
    private readonly NodePlacementBuilder builder;

    public RowIndexDataProvider(NodePlacementBuilder builder) {
      this.builder = builder;
    }

    public override int GetInt(object dataHolder) {
      return builder.context.GetRank((Node) dataHolder);
    }
  }
}
