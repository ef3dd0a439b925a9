/*
 * Builds the tree of groups for a hierarchic layout and decides which group each layout node
 * belongs to, including dummy nodes such as bends, back-loop proxies, same-layer centers and
 * group-edge nodes. The constructor reads the grouping data providers, creates a GroupNodeInfo for
 * every group node with children, links each one to its parent and writes each node's parent group
 * node into its layout node data. Later passes work from the layer span of each group, which
 * AssignLayers computes. They pick a group for each dummy node, write it with SetGroupNode, add
 * the node to that group's items and clamp its swimlane with ApplySwimlane. Every group lookup
 * goes through GetParentGroup, which reads the GroupNode field of a node's data, so these passes
 * depend on that field being kept current.
 */
using Algorithms = zaldaNia.Algorithms;
using Layout = zaldaNia.Layout;

/// <summary>
/// The root of the group tree has a null GroupNode, owns the registry of all group infos and is the
/// parent used for any node whose parent id maps to nothing.
/// </summary>
internal class HierarchyRoot : GroupNodeInfo
{
  /// <summary>
  /// The graph whose node and edge cursors every pass walks.
  /// </summary>
  internal Layout.LayoutGraph LayoutGraph;

  /// <summary>
  /// Supplies the INodeData for each node; its GroupNode field is what GetParentGroup reads, so
  /// rewriting it moves a node to another group.
  /// </summary>
  internal Layout.Hierarchic.ILayoutDataProvider DataProvider;

  /// <summary>
  /// Maps each non-empty group node to its GroupNodeInfo, with the null key mapping to this root;
  /// it stays null when grouping data is missing.
  /// </summary>
  internal Algorithms.INodeMap NodeMap;

  /// <summary>
  /// Holds this root first, then one info per non-empty group in node cursor order;
  /// RebuildLayerLists casts every entry to GroupNodeInfo.
  /// </summary>
  internal ObjectArrayList ItemRegistry;

  /// <summary>
  /// Set to false when grouping data is missing or when no group with children exists.
  /// </summary>
  internal bool NeedsLayout = true;

  /// <summary>
  /// The base call passes a null group node, which is what lets GetParentGroup and
  /// GetEnclosingGroup stop at the root.
  /// </summary>
  internal HierarchyRoot(GroupHierarchy hierarchy, Layout.LayoutGraph graph, Layout.Hierarchic.ILayoutDataProvider dataProvider) : base(hierarchy, null)
  {
    this.LayoutGraph = graph;
    this.DataProvider = dataProvider;
    this.ItemRegistry = new ObjectArrayList();
    // All three grouping providers are needed; if any one is missing, no tree is built and
    // NeedsLayout becomes false.
    Algorithms.IDataProvider dataProvider1 = graph.GetDataProvider(Layout.Grouping.GroupingKeys.GroupDpKey);
    Algorithms.IDataProvider dataProvider2 = graph.GetDataProvider(Layout.Grouping.GroupingKeys.NodeIdDpKey);
    Algorithms.IDataProvider dataProvider3 = graph.GetDataProvider(Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
    if (dataProvider1 != null && dataProvider2 != null && dataProvider3 != null)
    {
      this.NodeMap = Algorithms.Util.Maps.CreateHashedNodeMap();
      Layout.Grouping.GroupingSupport groupingSupport = new Layout.Grouping.GroupingSupport(graph);
      // Maps each node id either to a new GroupNodeInfo (group with children) or to the plain
      // Node, so a group node without children is treated like an ordinary node.
      HashMap itemsById = new HashMap();
      // The root goes into the registry and the map before any group, so it always has index 0.
      this.ItemRegistry.Add(this);
      this.NodeMap.Set(null, this);
      Algorithms.INodeCursor nodeCursor1 = graph.GetNodeCursor();
      while (nodeCursor1.Ok)
      {
        Algorithms.Node node = nodeCursor1.Node;
        System.Object key1 = dataProvider2.Get(node);
        if (groupingSupport.IsGroupNode(node) && !groupingSupport.GetChildren(node).IsEmpty())
        {
          GroupNodeInfo groupInfo = new GroupNodeInfo(hierarchy, node);
          itemsById[key1] = groupInfo;
          this.ItemRegistry.Add(groupInfo);
          this.NodeMap.Set(node, groupInfo);
        }
        else
          itemsById[key1] = node;
        nodeCursor1.Next();
      }
      // A second pass is needed because a child may come before its parent in cursor order, so
      // every id must be mapped before parents are resolved.
      Algorithms.INodeCursor nodeCursor2 = graph.GetNodeCursor();
      while (nodeCursor2.Ok)
      {
        Algorithms.Node node = nodeCursor2.Node;
        System.Object key1 = dataProvider2.Get(node);
        System.Object key2 = dataProvider3.Get(node);
        System.Object obj1 = itemsById[key1];
        System.Object obj2 = itemsById[key2];
        // A parent id that yields null from the map falls back to this root, so top-level nodes
        // and groups hang under it.
        GroupNodeInfo parentGroup = obj2 == null ? this : (GroupNodeInfo) obj2;
        if (obj1 is GroupNodeInfo)
        {
          GroupNodeInfo groupInfo = (GroupNodeInfo) obj1;
          groupInfo.Parent = parentGroup;
        }
        ((INodeDataWriter) (System.Object) dataProvider.GetNodeData(node)).SetNode(parentGroup.GroupNode);
        this.AddItemToGroup(obj1, parentGroup);
        nodeCursor2.Next();
      }
      // Only the root is registered when no group node has children, for example a graph whose
      // group nodes are all empty, so no grouped layout is needed.
      if (this.ItemRegistry.Count <= 1)
        this.NeedsLayout = false;
      // Released only after both passes, because IsGroupNode and GetChildren are needed in the
      // first pass.
      groupingSupport.Dispose();
    }
    else
      this.NeedsLayout = false;
  }

  /// <summary>
  /// Hands the node list of each layer, from its first cell, to CreateItems with this root as the
  /// starting group.
  /// </summary>
  internal virtual void CreateLayerItems(Layout.Hierarchic.ILayers layers, Layout.Hierarchic.IItemFactory itemFactory)
  {
    for (int index = 0; index < layers.Size(); ++index)
    {
      Layout.Hierarchic.ILayer layer = layers.GetLayer(index);
      Algorithms.NodeList nodeList = layer.List;
      this.CreateItems(layer, nodeList.FirstCell, itemFactory, this);
    }
  }

  /// <summary>
  /// Sets each group's FirstLayer, LastLayer, FirstNormalLayer and LastNormalLayer by scanning
  /// layers in index order. Only the group that directly holds a node is updated, and nodes marked
  /// in ignoredNodes are skipped. For example, if a group's nodes lie in layer 2
  /// (SourceGroupNodes), layer 3 and layer 5, the result is First 2, FirstNormal 3, LastNormal 5,
  /// Last 5. UpdateLayerRange runs after every node has been seen.
  /// </summary>
  internal virtual void AssignLayers(Layout.Hierarchic.ILayers layers, Algorithms.INodeMap ignoredNodes)
  {
    IToggleable enumerator = this.ItemRegistry.GetIterator();
    while (enumerator.IsEnabled())
    {
      GroupNodeInfo parent = (GroupNodeInfo) enumerator.GetValue();
      // The bounds start null so that the first node met in the scan sets the first-layer bounds.
      parent.FirstLayer = null;
      parent.LastLayer = null;
      parent.FirstNormalLayer = null;
      parent.LastNormalLayer = null;
    }
    for (int index = 0; index < layers.Size(); ++index)
    {
      Layout.Hierarchic.ILayer layer = layers.GetLayer(index);
      for (Algorithms.ListCell listCell = layer.List.FirstCell; listCell != null; listCell = listCell.Succ())
      {
        Algorithms.Node node = (Algorithms.Node) listCell.Info;
        if (ignoredNodes == null || !ignoredNodes.GetBool(node))
        {
          GroupNodeInfo parent = this.GetParentGroup(node);
          if (parent == null)
          {
            Layout.Hierarchic.INodeData nodeData = this.DataProvider.GetNodeData(node);
            parent = this.Hierarchy.GetGroupInfo(nodeData.GroupNode);
          }
          // Only the first node seen sets the first bounds, while the last bounds are overwritten
          // by each later node, so the span runs from the lowest to the highest layer index.
          if (parent.FirstLayer == null)
            parent.FirstLayer = layer;
          // Layers that hold only source or target group nodes count toward the full span but not
          // toward the normal span.
          if (parent.FirstNormalLayer == null && layer.Type != Layout.Hierarchic.LayerType.SourceGroupNodes && layer.Type != Layout.Hierarchic.LayerType.TargetGroupNodes)
            parent.FirstNormalLayer = layer;
          if (layer.Type != Layout.Hierarchic.LayerType.SourceGroupNodes && layer.Type != Layout.Hierarchic.LayerType.TargetGroupNodes)
            parent.LastNormalLayer = layer;
          parent.LastLayer = layer;
        }
      }
    }
    this.UpdateLayerRange();
  }

  /// <summary>
  /// Moves a bend or target-group node that has exactly one out-edge into the group of that edge's
  /// target. This happens when the target lies in a different group that starts on this node's
  /// layer and that starting layer is not of type Normal. The node is taken out of its old group's
  /// layer list and items and put into the new group's, so both kinds of membership stay in step.
  /// </summary>
  internal virtual void MoveBendsToNeighbor(Layout.Hierarchic.ILayoutDataProvider dataProvider)
  {
    bool flag = this.Hierarchy.HasSwimlaneData();
    Algorithms.INodeCursor nodeCursor = this.LayoutGraph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Algorithms.Node node = nodeCursor.Node;
      INodeDataWriter nodeData = (INodeDataWriter) (System.Object) dataProvider.GetNodeData(node);
      if (node.OutDegree == 1 && (nodeData.Type == Layout.Hierarchic.NodeDataType.Bend || nodeData.Type == Layout.Hierarchic.NodeDataType.TargetGroupNode))
      {
        Algorithms.Edge firstOutEdge = node.FirstOutEdge;
        Algorithms.Node groupNode1 = ((INodeDataWriter) (System.Object) dataProvider.GetNodeData(firstOutEdge.Target)).GroupNode;
        if (groupNode1 != null && groupNode1 != nodeData.GroupNode)
        {
          int layer = nodeData.Layer;
          GroupNodeInfo parent1 = this.Hierarchy.GetGroupInfo(groupNode1);
          if (parent1.FirstLayer.Index == layer && parent1.FirstLayer.Type != Layout.Hierarchic.LayerType.Normal)
          {
            // The old group has to be read before SetGroupNode, which overwrites
            // nodeData.GroupNode.
            GroupNodeInfo parent2 = this.Hierarchy.GetGroupInfo(nodeData.GroupNode);
            parent2.GetLayerList(layer).Remove(node);
            parent2.RemoveItem(node);
            this.SetGroupNode(node, parent1);
            parent1.AddItem(node);
            parent1.GetLayerList(layer).Add(node);
            // Runs after SetGroupNode, so the swimlane is clamped to the new group's lanes.
            if (flag)
              this.ApplySwimlane(nodeData.GroupNode, nodeData);
          }
        }
      }
      nodeCursor.Next();
    }
  }

  /// <summary>
  /// Gives each bend node the innermost group that suits the edge it belongs to, then adds every
  /// bend to its final group. The first pass handles whole bend chains, one chain at a time.
  /// </summary>
  internal virtual void AssignBendLayers(Layout.Hierarchic.ILayoutDataProvider dataProvider, BusStructureSupport busSupport)
  {
    Algorithms.INodeMap nodeMap = Algorithms.Util.Maps.CreateIndexNodeMap(new bool[this.LayoutGraph.N]);
    Algorithms.INodeCursor nodeCursor1 = this.LayoutGraph.GetNodeCursor();
    while (nodeCursor1.Ok)
    {
      Algorithms.Node node1 = nodeCursor1.Node;
      INodeDataWriter nodeData1 = (INodeDataWriter) (System.Object) dataProvider.GetNodeData(node1);
      if (nodeData1.Type == Layout.Hierarchic.NodeDataType.Bend)
      {
        Algorithms.Edge associatedEdge = nodeData1.AssociatedEdge;
        // Only the head of a chain passes this test, because later bends have a bend as their
        // in-edge source rather than the edge's source.
        if (!nodeMap.GetBool(node1) && node1.FirstInEdge.Source == associatedEdge.Source)
        {
          nodeMap.SetBool(node1, true);
          while (nodeData1.Type == Layout.Hierarchic.NodeDataType.Bend)
          {
            Algorithms.Node node2 = associatedEdge.Source;
            Algorithms.Node target = associatedEdge.Target;
            // Both chains list groups from the innermost outward, so they share a common tail.
            Algorithms.YList ylist1 = this.GetGroupChain(node2);
            Algorithms.YList ylist2 = this.GetGroupChain(target);
            GroupNodeInfo commonGroup = this;
            // Pops the shared outer groups, leaving commonGroup as the innermost group shared by
            // both ends. For example, the chains [A, B, R] and [C, B, R] pop R, then B, so
            // commonGroup is B, leaving [A] and [C].
            while (!ylist1.IsEmpty())
            {
              if (ylist2.IsEmpty() || ylist1.Last != ylist2.Last)
                break;
              commonGroup = (GroupNodeInfo) ylist1.PopLast();
              ylist2.PopLast();
            }
            nodeData1.SetNode(commonGroup.GroupNode);
            int layer = nodeData1.Layer;
            // On the source side, the innermost leftover group with no bus that still reaches the
            // bend's layer (LastLayer at or after it) replaces commonGroup.
            for (Algorithms.ListCell listCell = ylist1.FirstCell; listCell != null; listCell = listCell.Succ())
            {
              GroupNodeInfo child = (GroupNodeInfo) listCell.Info;
              if (!busSupport.HasBusFor(child.GroupNode) && child.LastLayer.Index >= layer)
              {
                nodeData1.SetNode(child.GroupNode);
                break;
              }
            }
            // This runs after the source side, so a matching target-side group wins. For example,
            // with a bend at layer 4, source group A spanning 1..3 and target group C spanning
            // 4..6, A is skipped and C is chosen.
            for (Algorithms.ListCell listCell = ylist2.FirstCell; listCell != null; listCell = listCell.Succ())
            {
              GroupNodeInfo child = (GroupNodeInfo) listCell.Info;
              if (!busSupport.HasBusFor(child.GroupNode) && child.FirstLayer.Index <= layer)
              {
                nodeData1.SetNode(child.GroupNode);
                break;
              }
            }
            // Moves along the chain by its single out-edge; the loop ends at the first node that
            // is not a bend, which is the edge's target side.
            node1 = node1.FirstOutEdge.Target;
            nodeData1 = (INodeDataWriter) (System.Object) dataProvider.GetNodeData(node1);
          }
        }
      }
      nodeCursor1.Next();
    }
    // Items are added only after every chain is settled, so each bend joins its final group once.
    bool flag = this.Hierarchy.HasSwimlaneData();
    Algorithms.INodeCursor nodeCursor2 = this.LayoutGraph.GetNodeCursor();
    while (nodeCursor2.Ok)
    {
      Algorithms.Node node = nodeCursor2.Node;
      Layout.Hierarchic.INodeData nodeData = dataProvider.GetNodeData(node);
      if (nodeData.Type == Layout.Hierarchic.NodeDataType.Bend)
      {
        this.GetParentGroup(node).AddItem(node);
        if (flag)
          this.ApplySwimlane(nodeData.GroupNode, (INodeDataWriter) (System.Object) nodeData);
      }
      nodeCursor2.Next();
    }
  }

  /// <summary>
  /// Keeps the node's lane within the lanes of the given group. For example, a node in lane 1
  /// inside a group whose left lane is 3 and right lane is 5 is moved to lane 3, and one in lane 7
  /// is moved to lane 5. Both checks compare against the node's original index. If the group has
  /// neither a left nor a right lane, the lane is cleared to null. A node with no lane is left
  /// unchanged.
  /// </summary>
  internal virtual void ApplySwimlane(Algorithms.Node node, INodeDataWriter nodeData)
  {
    Layout.Hierarchic.SwimlaneDescriptor swimLaneDescriptor = nodeData.SwimLaneDescriptor;
    Layout.Hierarchic.SwimlaneDescriptor laneDescriptor1 = this.Hierarchy.GetLeftSwimlane(node);
    Layout.Hierarchic.SwimlaneDescriptor laneDescriptor2 = this.Hierarchy.GetRightSwimlane(node);
    if (swimLaneDescriptor == null)
      return;
    int laneIndex = swimLaneDescriptor.ComputedLaneIndex;
    if (laneDescriptor1 != null && laneDescriptor1.ComputedLaneIndex > laneIndex)
      nodeData.SetSwimlane(laneDescriptor1);
    if (laneDescriptor2 != null && laneDescriptor2.ComputedLaneIndex < laneIndex)
      nodeData.SetSwimlane(laneDescriptor2);
    if (laneDescriptor1 != null || laneDescriptor2 != null)
      return;
    nodeData.SetSwimlane(null);
  }

  /// <summary>
  /// Starts at GetEnclosingGroup and climbs with GetParentGroup until that returns null at the
  /// root, so the list runs from the innermost group outward.
  /// </summary>
  private Algorithms.YList GetGroupChain(Algorithms.Node node)
  {
    Algorithms.YList ylist = new Algorithms.YList();
    GroupNodeInfo group = this.GetEnclosingGroup(node);
    while (group != null)
    {
      ylist.Add(group);
      group = this.GetParentGroup(group);
    }
    return ylist;
  }

  /// <summary>
  /// Unlike GetParentGroup, this treats GroupBegin, GroupEnd and ProxyForEdgeAtGroup nodes as lying
  /// in the parent of the group their data names. It throws when the item is neither a node nor a
  /// group info, or when no info is found.
  /// </summary>
  private GroupNodeInfo GetEnclosingGroup(System.Object item)
  {
    if (item is GroupNodeInfo)
    {
      item = ((GroupNodeInfo)item).GroupNode;
      // The root has no group node, so it has no enclosing group, and a chain stops there.
      if (item == null)
        return null;
    }
    if (item is Algorithms.Node)
    {
      System.Object parent;
      Layout.Hierarchic.INodeData nodeData = this.DataProvider.GetNodeData((Algorithms.Node) item);
      Algorithms.Node groupNode = nodeData.GroupNode;
      if (groupNode != null)
      {
        parent = nodeData.Type == Layout.Hierarchic.NodeDataType.GroupBegin || nodeData.Type == Layout.Hierarchic.NodeDataType.GroupEnd || nodeData.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup ? this.Hierarchy.GetGroupInfo(this.Hierarchy.GetParentGroup(groupNode)) : this.Hierarchy.GetGroupInfo(groupNode);
      }
      else
        parent = this.Hierarchy.GetGroupInfo(null);
      if (parent != null)
        return (GroupNodeInfo) parent;
    }
    throw new System.InvalidOperationException("Item has no parent");
  }

  /// <summary>
  /// Like GetGroupChain but starts from GetParentGroup, so a border node such as GroupBegin lists
  /// its own group first.
  /// </summary>
  internal virtual Algorithms.YList GetAncestorList(Algorithms.Node node)
  {
    Algorithms.YList ylist = new Algorithms.YList();
    GroupNodeInfo group = this.GetParentGroup(node);
    while (group != null)
    {
      ylist.Add(group);
      group = this.GetParentGroup(group);
    }
    return ylist;
  }

  /// <summary>
  /// Rewrites only the node data; callers must also call AddItem, and where needed update the layer
  /// lists, to keep membership consistent.
  /// </summary>
  internal virtual void SetGroupNode(Algorithms.Node node, GroupNodeInfo group)
  {
    ((INodeDataWriter) (System.Object) this.DataProvider.GetNodeData(node)).SetNode(group.GroupNode);
  }

  /// <summary>
  /// For a group info, the parent is found from the node data of its group node, which the
  /// constructor filled in. It returns null only for a group info whose GroupNode is null, that is
  /// the root, and otherwise throws when no info is found.
  /// </summary>
  internal virtual GroupNodeInfo GetParentGroup(System.Object item)
  {
    if (item is GroupNodeInfo)
    {
      item = ((GroupNodeInfo)item).GroupNode;
      if (item == null)
        return null;
    }
    if (item is Algorithms.Node)
    {
      Algorithms.Node groupNode = this.DataProvider.GetNodeData((Algorithms.Node) item).GroupNode;
      GroupNodeInfo parent = this.Hierarchy.GetGroupInfo(groupNode);
      if (parent != null)
        return parent;
    }
    throw new System.InvalidOperationException("Item has no parent");
  }

  internal virtual void AddItemToGroup(System.Object item, GroupNodeInfo group) => group.AddItem(item);

  public virtual bool IsLayoutNeeded() => this.NeedsLayout;

  /// <summary>
  /// Handles a back-loop edge where one end is a proxy whose associated node is a
  /// ProxyForEdgeAtGroup, and the other end (or that end's associated node) lies inside that
  /// proxy's group. In that case both proxies move to the parent of that group and true is
  /// returned. Otherwise it returns false and AssignBackLoopEdges uses its general rules.
  /// </summary>
  internal virtual bool TryRouteBackLoop(Algorithms.Edge edge, Layout.Hierarchic.ILayoutDataProvider dataProvider)
  {
    Algorithms.Node source = edge.Source;
    Algorithms.Node target = edge.Target;
    Layout.Hierarchic.INodeData nodeData1 = dataProvider.GetNodeData(source);
    Layout.Hierarchic.INodeData nodeData2 = dataProvider.GetNodeData(target);
    GroupNodeInfo child = null;
    if (nodeData2.Type == Layout.Hierarchic.NodeDataType.TargetBackLoopProxy)
    {
      Algorithms.Node associatedNode1 = nodeData2.AssociatedNode;
      if (dataProvider.GetNodeData(associatedNode1).Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
      {
        // The associated node's data names the group it borders, so this yields that group and not
        // its parent.
        GroupNodeInfo parent = this.GetParentGroup(associatedNode1);
        Algorithms.Node inner = source;
        if (nodeData1.Type == Layout.Hierarchic.NodeDataType.SourceBackLoopProxy)
          inner = nodeData1.AssociatedNode;
        if (this.Hierarchy.IsDescendantOf(inner, parent.GroupNode))
          child = this.GetParentGroup(parent);
      }
    }
    // The source side is tried only when the target side found no group.
    if (child == null && nodeData1.Type == Layout.Hierarchic.NodeDataType.SourceBackLoopProxy)
    {
      Algorithms.Node associatedNode2 = nodeData1.AssociatedNode;
      if (dataProvider.GetNodeData(associatedNode2).Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
      {
        GroupNodeInfo parent = this.GetParentGroup(associatedNode2);
        Algorithms.Node inner = target;
        if (nodeData2.Type == Layout.Hierarchic.NodeDataType.TargetBackLoopProxy)
          inner = nodeData2.AssociatedNode;
        if (this.Hierarchy.IsDescendantOf(inner, parent.GroupNode))
          child = this.GetParentGroup(parent);
      }
    }
    if (child != null)
    {
      if (nodeData2.Type == Layout.Hierarchic.NodeDataType.TargetBackLoopProxy)
      {
        this.SetGroupNode(target, child);
        child.AddItem(target);
        this.ApplySwimlane(child.GroupNode, (INodeDataWriter) (System.Object) nodeData2);
      }
      if (nodeData1.Type == Layout.Hierarchic.NodeDataType.SourceBackLoopProxy)
      {
        this.SetGroupNode(source, child);
        child.AddItem(source);
        this.ApplySwimlane(child.GroupNode, (INodeDataWriter) (System.Object) nodeData1);
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Places the two proxies of every back-loop edge that TryRouteBackLoop leaves unhandled. Each
  /// proxy goes to the innermost group around its real end, then climbs outward until the group's
  /// layer span covers the proxy's layer. Both AssignLayers spans and current group nodes must be
  /// in place before this runs.
  /// </summary>
  public virtual void AssignBackLoopEdges(Layout.Hierarchic.ILayers layers, Layout.Hierarchic.ILayoutDataProvider dataProvider)
  {
    Algorithms.IEdgeCursor edgeCursor = this.LayoutGraph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Algorithms.Edge edge = edgeCursor.Edge;
      if (!this.TryRouteBackLoop(edge, dataProvider))
      {
        Algorithms.Node source = edge.Source;
        Algorithms.Node target = edge.Target;
        Layout.Hierarchic.INodeData nodeData1 = dataProvider.GetNodeData(source);
        Layout.Hierarchic.INodeData nodeData2 = dataProvider.GetNodeData(target);
        if (nodeData2.Type == Layout.Hierarchic.NodeDataType.TargetBackLoopProxy)
        {
          Algorithms.Node associatedNode = nodeData2.AssociatedNode;
          Layout.Hierarchic.INodeData nodeData3 = dataProvider.GetNodeData(associatedNode);
          // Climbs twice because the associated node's parent is the group it borders, and the
          // proxy belongs outside that group.
          GroupNodeInfo parent = this.GetParentGroup(this.GetParentGroup(associatedNode));
          // When the source proxy's layer lies within the outer group's span, both proxies share
          // that group.
          if (nodeData3.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup && nodeData1.Type == Layout.Hierarchic.NodeDataType.SourceBackLoopProxy && (nodeData1.Layer >= parent.FirstLayer.Index && nodeData1.Layer <= parent.LastLayer.Index))
          {
            this.SetGroupNode(target, parent);
            this.SetGroupNode(source, parent);
            parent.AddItem(target);
            this.ApplySwimlane(parent.GroupNode, (INodeDataWriter) (System.Object) nodeData1);
            parent.AddItem(source);
            this.ApplySwimlane(parent.GroupNode, (INodeDataWriter) (System.Object) nodeData2);
          }
          else
          {
            GroupNodeInfo child;
            if (nodeData1.Type == Layout.Hierarchic.NodeDataType.SourceBackLoopProxy)
            {
              Algorithms.Node associatedNode1 = nodeData1.AssociatedNode;
              // A source proxy takes the group of its associated node, one level further out when
              // that node is a group-edge proxy.
              child = dataProvider.GetNodeData(associatedNode1).Type != Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup ? this.GetParentGroup(nodeData1.AssociatedNode) : this.GetParentGroup(this.GetParentGroup(associatedNode1));
              this.SetGroupNode(source, child);
              child.AddItem(source);
              this.ApplySwimlane(child.GroupNode, (INodeDataWriter) (System.Object) nodeData1);
            }
            else
              child = nodeData1.Type != Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup ? this.GetParentGroup(source) : this.GetParentGroup(this.GetParentGroup(source));
            int layer = nodeData2.Layer;
            GroupNodeInfo group = child;
            // Climbs until a group's last layer reaches the target proxy's layer, stopping at the
            // root. For example, with the target at layer 6, a group spanning 2..4 and its parent
            // spanning 1..7, the proxy lands in the parent.
            while (group != this && group.LastLayer.Index < layer)
              group = this.GetParentGroup(group);
            this.SetGroupNode(target, group);
            group.AddItem(target);
            this.ApplySwimlane(group.GroupNode, (INodeDataWriter) (System.Object) nodeData2);
          }
        }
        else if (nodeData1.Type == Layout.Hierarchic.NodeDataType.SourceBackLoopProxy)
        {
          GroupNodeInfo child;
          if (nodeData2.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
            child = this.GetParentGroup(this.GetParentGroup(target));
          else
            child = this.GetParentGroup(target);
          int layer = nodeData1.Layer;
          GroupNodeInfo group = child;
          // Mirrors the target case, climbing until a group's first layer is at or before the
          // source proxy's layer.
          while (group != this && group.FirstLayer.Index > layer)
            group = this.GetParentGroup(group);
          this.SetGroupNode(source, group);
          group.AddItem(source);
          this.ApplySwimlane(group.GroupNode, (INodeDataWriter) (System.Object) nodeData1);
        }
      }
      edgeCursor.Next();
    }
  }

  /// <summary>
  /// Picks a group for each same-layer center node from its single in-neighbor and out-neighbor,
  /// defaulting to the in-neighbor's group. The node must have at least one in-edge and one
  /// out-edge.
  /// </summary>
  public virtual void AssignSameLayerCenters(Layout.Hierarchic.ILayers layers, Layout.Hierarchic.ILayoutDataProvider dataProvider)
  {
    Algorithms.INodeCursor nodeCursor = this.LayoutGraph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Algorithms.Node node = nodeCursor.Node;
      Layout.Hierarchic.INodeData nodeData = dataProvider.GetNodeData(node);
      if (nodeData.Type == Layout.Hierarchic.NodeDataType.SameLayerCenterNode)
      {
        Algorithms.Node source = node.FirstInEdge.Source;
        Layout.Hierarchic.INodeData nodeData1 = dataProvider.GetNodeData(source);
        Algorithms.Node target = node.FirstOutEdge.Target;
        Layout.Hierarchic.INodeData nodeData2 = dataProvider.GetNodeData(target);
        GroupNodeInfo parent = this.GetParentGroup(source);
        // When both neighbors are group-edge proxies, the node goes outside the outer of the two
        // groups, or outside the shared group. Unrelated groups keep the default.
        if (nodeData1.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup && nodeData2.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
        {
          if (this.Hierarchy.IsDescendantOf(nodeData1.GroupNode, nodeData2.GroupNode))
            parent = this.GetParentGroup(nodeData2.GroupNode);
          else if (this.Hierarchy.IsDescendantOf(nodeData2.GroupNode, nodeData1.GroupNode))
            parent = this.GetParentGroup(nodeData1.GroupNode);
          else if (nodeData2.GroupNode == nodeData1.GroupNode)
            parent = this.GetParentGroup(nodeData1.GroupNode);
        }
        else if (nodeData1.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
          parent = this.GetParentGroup(nodeData1.GroupNode);
        else if (nodeData2.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
          parent = this.GetParentGroup(nodeData2.GroupNode);
        else if (nodeData1.Type == Layout.Hierarchic.NodeDataType.RecursiveEdgeDummy)
          parent = nodeData2.Type != Layout.Hierarchic.NodeDataType.Normal ? this.Hierarchy.FindCommonGroup(source, target) : this.GetParentGroup(target);
        else if (nodeData2.Type == Layout.Hierarchic.NodeDataType.RecursiveEdgeDummy)
          parent = nodeData1.Type != Layout.Hierarchic.NodeDataType.Normal ? this.Hierarchy.FindCommonGroup(source, target) : this.GetParentGroup(source);
        this.SetGroupNode(node, parent);
        parent.AddItem(node);
        this.ApplySwimlane(parent.GroupNode, (INodeDataWriter) (System.Object) nodeData);
      }
      nodeCursor.Next();
    }
  }

  /// <summary>
  /// Walks this root's per-layer lists and calls ArrangeLayer on each group info found there; plain
  /// nodes in the lists are skipped. RebuildLayerLists fills these lists.
  /// </summary>
  public virtual void ArrangeGroupLayers(Layout.Hierarchic.ILayers layers, Layout.Hierarchic.ILayoutDataProvider dataProvider)
  {
    for (int index = 0; index < layers.Size(); ++index)
    {
      Algorithms.YList ylist = this.GetLayerList(index);
      for (Algorithms.ListCell listCell = ylist.FirstCell; listCell != null; listCell = listCell.Succ())
      {
        if (listCell.Info is GroupNodeInfo)
          ((GroupNodeInfo) listCell.Info).ArrangeLayer(layers, index, dataProvider);
      }
    }
  }

  /// <summary>
  /// Chooses the group for a SourceGroupNode (incoming true) or a TargetGroupNode. The layer window
  /// lets a candidate end one layer early when incoming, or start one layer late when outgoing. For
  /// example, an incoming node at layer 5 accepts a group spanning 2..4 (4 + 1 &gt;= 5) but not one
  /// spanning 6..8. It returns null when no group is found.
  /// </summary>
  private GroupNodeInfo FindGroupForGroupNode(int layerIndex, Algorithms.Node node, bool incoming)
  {
    int num = incoming ? 0 : 1;
    int index1 = incoming ? 1 : 0;
    HashMap depthByGroup = new HashMap();
    HashSet visited = new HashSet();
    // A proxy for an edge at a group on the near side decides at once: the node goes to the parent
    // of that proxy's group.
    if (incoming)
    {
      Layout.Hierarchic.INodeData sourceData = this.DataProvider.GetNodeData(node.FirstInEdge.Source);
      if (sourceData.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
        return this.GetParentGroup(this.Hierarchy.GetGroupInfo(sourceData.GroupNode));
    }
    else
    {
      Layout.Hierarchic.INodeData targetData = this.DataProvider.GetNodeData(node.FirstOutEdge.Target);
      if (targetData.Type == Layout.Hierarchic.NodeDataType.ProxyForEdgeAtGroup)
        return this.GetParentGroup(this.Hierarchy.GetGroupInfo(targetData.GroupNode));
    }
    // Counts the near-side neighbors' direct parents and collects candidate ancestors in the
    // window. Depth counts down from the innermost ancestor, so for ancestors [A, B, R], A gets 3,
    // B gets 2 and R gets 1.
    Algorithms.NodeList nodeList1 = this.CollectNeighbors(node, true);
    HashMap countByParent = new HashMap();
    Algorithms.YList ylist1 = new Algorithms.YList();
    Algorithms.INodeCursor cursor1 = nodeList1.Nodes();
    while (cursor1.Ok)
    {
      Algorithms.Node nodeData = cursor1.Node;
      GroupNodeInfo parent1 = this.GetParentGroup(nodeData);
      if (parent1 != null)
      {
        if (countByParent.ContainsKey(parent1))
        {
          int index2 = (int) countByParent[parent1];
          countByParent[parent1] = (System.Object) (index2 + 1);
        }
        else
          countByParent[parent1] = (System.Object) 1;
      }
      Algorithms.YList ylist2 = this.GetAncestorList(nodeData);
      int index3 = ylist2.Count;
      for (Algorithms.ListCell firstCell = ylist2.FirstCell; firstCell != null; firstCell = firstCell.Succ())
      {
        GroupNodeInfo child = (GroupNodeInfo) firstCell.Info;
        if (child.LastLayer.Index + index1 >= layerIndex && child.FirstLayer.Index - num <= layerIndex && !visited.Contains(child))
        {
          ylist1.Add(child);
          visited.TryAdd(child);
          depthByGroup[child] = (System.Object) index3;
        }
        --index3;
      }
      cursor1.Next();
    }
    // When several near-side neighbors share one candidate as their direct parent, that candidate
    // is returned at once.
    if (incoming && nodeList1.Count > 1)
    {
      Algorithms.ICursor cursor2 = ylist1.Cursor();
      while (cursor2.Ok)
      {
        GroupNodeInfo current = (GroupNodeInfo) cursor2.Current;
        if (countByParent.ContainsKey(current) && LangSupport.ConvertToInt32((System.IConvertible) countByParent[current]) == nodeList1.Count)
          return current;
        cursor2.Next();
      }
    }
    Algorithms.NodeList nodeList2 = this.CollectNeighbors(node, false);
    Algorithms.YList ylist3 = new Algorithms.YList();
    Algorithms.YList ylist4 = new Algorithms.YList();
    // Only visited and the counts are reset; depthByGroup is kept so that groups already seen on
    // the near side can be recognised.
    visited.Clear();
    countByParent.Clear();
    Algorithms.INodeCursor cursor3 = nodeList2.Nodes();
    while (cursor3.Ok)
    {
      Algorithms.Node nodeData = cursor3.Node;
      GroupNodeInfo parent2 = this.GetParentGroup(nodeData);
      if (parent2 != null)
      {
        if (countByParent.ContainsKey(parent2))
        {
          int index4 = (int) countByParent[parent2];
          countByParent[parent2] = (System.Object) (index4 + 1);
        }
        else
          countByParent[parent2] = (System.Object) 1;
      }
      Algorithms.YList ylist5 = this.GetAncestorList(nodeData);
      int index5 = ylist5.Count;
      for (Algorithms.ListCell firstCell = ylist5.FirstCell; firstCell != null; firstCell = firstCell.Succ())
      {
        GroupNodeInfo child = (GroupNodeInfo) firstCell.Info;
        if (child.LastLayer.Index + index1 >= layerIndex && child.FirstLayer.Index - num <= layerIndex)
        {
          if (!visited.Contains(child))
          {
            ylist3.Add(child);
            visited.TryAdd(child);
            // A far-side candidate already known from the near side goes into the shared list; new
            // ones join the general list with their depth.
            if (depthByGroup.ContainsKey(child))
              ylist4.Add(child);
            else
            {
              ylist1.Add(child);
              depthByGroup[child] = (System.Object) index5;
            }
          }
        }
        --index5;
      }
      cursor3.Next();
    }
    // For outgoing nodes the far-side search is the near side, so the same shared-parent shortcut
    // applies here.
    if (!incoming && nodeList2.Count > 1)
    {
      Algorithms.ICursor cursor2 = ylist3.Cursor();
      while (cursor2.Ok)
      {
        GroupNodeInfo current = (GroupNodeInfo) cursor2.Current;
        if (countByParent.ContainsKey(current) && LangSupport.ConvertToInt32((System.IConvertible) countByParent[current]) == nodeList2.Count)
          return current;
        cursor2.Next();
      }
    }
    // Groups found on both sides are preferred. Among the chosen list the deepest wins, and on a
    // tie the one listed first wins.
    Algorithms.YList ylist6 = ylist4.IsEmpty() ? ylist1 : ylist4;
    if (ylist6.IsEmpty())
      return null;
    GroupNodeInfo child1 = (GroupNodeInfo) ylist6.First;
    int maxDepth = LangSupport.ConvertToInt32((System.IConvertible) depthByGroup[child1]);
    for (Algorithms.ICursor cursor2 = ylist6.Cursor(); cursor2.Ok; cursor2.Next())
    {
      GroupNodeInfo current = (GroupNodeInfo) cursor2.Current;
      int depth = LangSupport.ConvertToInt32((System.IConvertible) depthByGroup[current]);
      if (maxDepth < depth)
      {
        child1 = current;
        maxDepth = depth;
      }
    }
    return child1;
  }

  /// <summary>
  /// Returns the first neighbors in one direction that are not source or target group nodes,
  /// passing through chains of such group nodes to reach them.
  /// </summary>
  private Algorithms.NodeList CollectNeighbors(Algorithms.Node node, bool incoming)
  {
    Algorithms.NodeList nodeList1 = new Algorithms.NodeList();
    Algorithms.NodeList nodeList2 = new Algorithms.NodeList();
    if (incoming)
      nodeList2.AddAll(node.GetPredecessorCursor());
    else
      nodeList2.AddAll(node.GetSuccessorCursor());
    while (!nodeList2.IsEmpty())
    {
      Algorithms.Node node1 = nodeList2.PopNode();
      if (this.DataProvider.GetNodeData(node1).Type != Layout.Hierarchic.NodeDataType.SourceGroupNode && this.DataProvider.GetNodeData(node1).Type != Layout.Hierarchic.NodeDataType.TargetGroupNode)
        nodeList1.Add(node1);
      else if (incoming)
        nodeList2.AddAll(node1.GetPredecessorCursor());
      else
        nodeList2.AddAll(node1.GetSuccessorCursor());
    }
    return nodeList1;
  }

  /// <summary>
  /// Assigns each source or target group node, in layer order, to the group chosen by
  /// FindGroupForGroupNode, and clamps its swimlane. This relies on the layer spans being current.
  /// </summary>
  internal virtual void AssignGroupEdgeNodes(Layout.Hierarchic.ILayers layers)
  {
    for (int index = 0; index < layers.Size(); ++index)
    {
      Algorithms.YList list = layers.GetLayer(index).List;
      for (Algorithms.ListCell listCell = list.FirstCell; listCell != null; listCell = listCell.Succ())
      {
        Algorithms.Node node = (Algorithms.Node) listCell.Info;
        Layout.Hierarchic.INodeData nodeData = this.DataProvider.GetNodeData(node);
        if (nodeData.Type == Layout.Hierarchic.NodeDataType.SourceGroupNode)
        {
          GroupNodeInfo group = this.FindGroupForGroupNode(index, node, true);
          ((INodeDataWriter) (System.Object) nodeData).SetNode(group.GroupNode);
          this.AddItemToGroup(node, group);
          this.ApplySwimlane(group.GroupNode, (INodeDataWriter) (System.Object) nodeData);
        }
        else if (nodeData.Type == Layout.Hierarchic.NodeDataType.TargetGroupNode)
        {
          GroupNodeInfo group = this.FindGroupForGroupNode(index, node, false);
          ((INodeDataWriter) (System.Object) nodeData).SetNode(group.GroupNode);
          this.AddItemToGroup(node, group);
          this.ApplySwimlane(group.GroupNode, (INodeDataWriter) (System.Object) nodeData);
        }
      }
    }
  }

  /// <summary>
  /// Clears every registered group's per-layer lists and refills them from the layers. Each node
  /// joins its parent group's list at its layer. A GroupBegin node also adds its group info to the
  /// enclosing group's list, so nested groups appear as items in the layer where they begin.
  /// </summary>
  public virtual void RebuildLayerLists(Layout.Hierarchic.ILayers layers, Layout.Hierarchic.ILayoutDataProvider dataProvider)
  {
    for (int index = 0; index < this.ItemRegistry.Count; ++index)
      ((GroupNodeInfo) this.ItemRegistry[index]).ClearLayerLists();
    for (int index1 = 0; index1 < layers.Size(); ++index1)
    {
      for (Algorithms.ListCell listCell = layers.GetLayer(index1).List.FirstCell; listCell != null; listCell = listCell.Succ())
      {
        Algorithms.Node node = (Algorithms.Node) listCell.Info;
        GroupNodeInfo parent = this.GetParentGroup(node);
        parent.GetLayerList(index1).Add(node);
        if (dataProvider.GetNodeData(node).Type == Layout.Hierarchic.NodeDataType.GroupBegin)
          this.GetParentGroup(parent).GetLayerList(index1).Add(parent);
      }
    }
  }

  /// <summary>
  /// Records the left-to-right order of the groups, for every level of the tree, from the current
  /// rows. GroupHierarchy runs it after each reordering and before incremental items come back.
  /// </summary>
  internal new void Refresh() => this.ComputeReachability();

  /// <summary>
  /// Runs the same ComputeReachability call as Refresh.
  /// </summary>
  internal void ClearState() => this.ComputeReachability();
}
