/*
 * Puts the nodes of a layered hierarchic layout into swimlane order, and aligns its layers with
 * the rows of a partition grid. ComputeSwimlanes must run first: it gives each swimlane descriptor
 * a dense lane index and sets the flag that OrderNodesByLane checks. OrderNodesByLane then sorts
 * each unsorted layer by lane. Before that, AssignGroupLanes uses GroupLaneRange bounds to give
 * group begin/end markers that have no lane a lane between their laned neighbours. The static
 * partition-grid helpers build a small helper graph that links row boundaries and layers, then
 * split layers apart or give each layer a row.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Holds the lane state that ComputeSwimlanes fills in and that OrderNodesByLane and GetSwimlane
/// read later; the static helpers do not touch this state.
/// </summary>
class SwimlaneLayerAssigner
{
    /// <summary>
    /// Becomes true only when ComputeSwimlanes finds at least one descriptor; while it is false,
    /// OrderNodesByLane does nothing.
    /// </summary>
    private bool hasSwimlanes;
    /// <summary>
    /// Distinct descriptors in lane order, so that slot i holds the descriptor whose computed lane
    /// index is i.
    /// </summary>
    private SwimlaneDescriptor[] swimlanes;

    public SwimlaneLayerAssigner()
    {
        this.hasSwimlanes = false;
        this.swimlanes = null;
    }

    /// <summary>
    /// Reorders the nodes inside each layer so that lane indices do not decrease from first to
    /// last, leaving layers that are already in order untouched.
    /// </summary>
    public virtual void OrderNodesByLane(
      LayoutGraph layoutGraph,
      ILayers layers,
      ILayoutDataProvider dataProvider)
    {
      if (!this.hasSwimlanes)
        return;
      // Indexed by node.Index; -1 marks a node without a swimlane until AssignGroupLanes or the
      // inheritance step below gives it a lane.
      int[] laneIndices = new int[layoutGraph.N];
      IComparer<object> comparer = new SwimlaneLayerAssigner.LaneIndexComparer(laneIndices);
      INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
      while (nodeCursor.Ok)
      {
        Node node = nodeCursor.Node;
        SwimlaneDescriptor swimLaneDescriptor = dataProvider.GetNodeData(node).SwimLaneDescriptor;
        laneIndices[node.Index] = swimLaneDescriptor == null ? -1 : swimLaneDescriptor.ComputedLaneIndex;
        nodeCursor.Next();
      }
      // Shared buffer reused across layers and grown only when a longer layer comes along, which
      // is why the sort below is limited to count entries.
      Node[] wrkNodes = null;
      // Must run before the check below so that group begin/end markers without their own
      // descriptor already carry a lane.
      this.AssignGroupLanes(layers, dataProvider, laneIndices);
      for (int index1 = 0; index1 < layers.Size(); ++index1)
      {
        ILayer layer = layers.GetLayer(index1);
        // Only nodes with a lane of 0 or more are compared, so a layer with lanes 0, -1, 1, 1
        // counts as sorted, while 2, -1, 0 does not.
        bool sorted = true;
        int lastLane = -1;
        for (ListCell firstCell = layer.List.FirstCell; firstCell != null; firstCell = firstCell.Succ())
        {
          int index2 = ((Node) firstCell.Info).Index;
          if (laneIndices[index2] >= 0)
          {
            if (laneIndices[index2] < lastLane)
            {
              sorted = false;
              break;
            }
            lastLane = laneIndices[index2];
          }
        }
        if (!sorted)
        {
          // Each node without a lane takes the running lane of the laned nodes before it. A
          // GroupBegin resets that lane to its own, and other nodes raise it to the maximum. For
          // lanes 2, -1, 0, the running lane becomes 2, the -1 node gets 2, and 0 leaves it at
          // max(2, 0) = 2.
          int currentLane = -1;
          if (wrkNodes == null || wrkNodes.Length < layer.List.Count)
            wrkNodes = new Node[layer.List.Count];
          int count = 0;
          for (ListCell firstCell = layer.List.FirstCell; firstCell != null; firstCell = firstCell.Succ())
          {
            Node node = (Node) firstCell.Info;
            int nodeIndex = node.Index;
            int lane = laneIndices[nodeIndex];
            INodeData nodeData = dataProvider.GetNodeData(node);
            if (lane < 0)
              laneIndices[nodeIndex] = currentLane;
            else if (nodeData.Type == NodeDataType.GroupBegin)
              currentLane = lane;
            else
              currentLane = Math.Max(currentLane, lane);
            wrkNodes[count] = node;
            ++count;
          }
          // After inheritance every node has a key. For the example above, the node with lane 0
          // moves to the front, and the two nodes with lane 2 follow.
          ArrayUtilities.SortArrayRange(wrkNodes, 0, count, comparer);
          int index4 = 0;
          // The layer's own list cells are refilled in sorted order, so the list keeps its length
          // and cell objects and only their contents change.
          for (ListCell firstCell = layer.List.FirstCell; firstCell != null; firstCell = firstCell.Succ())
          {
            firstCell.Info = wrkNodes[index4];
            ++index4;
          }
          layer.SetNodeOrder(layer.List);
        }
      }
    }

    /// <summary>
    /// Picks a lane for every group begin/end marker that has no lane. While scanning each layer,
    /// it narrows a lower and upper bound per group from the laned nodes on either side of the
    /// markers; once every layer is scanned, each group's members receive one common lane.
    /// </summary>
    private void AssignGroupLanes(
      ILayers layers,
      ILayoutDataProvider dataProvider,
      int[] laneIndices)
    {
      // Keyed by group node and shared across all layers, so the bounds of one group build up from
      // its markers in every layer.
      HashMap ranges = new HashMap();
      for (int index1 = 0; index1 < layers.Size(); ++index1)
      {
        ILayer layer = layers.GetLayer(index1);
        // Groups whose end marker has been seen in this layer but which have no laned node after
        // it yet; these lists start fresh in each layer.
        NodeList openGroups = new NodeList();
        NodeList openGroupEnds = new NodeList();
        // Start at -1 so that a begin marker before any laned node raises nothing, because lower
        // bounds already start at 0.
        int lastLane = -1;
        int lastGroupLane = -1;
        for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
        {
          Node node = (Node) cell.Info;
          INodeData nodeData = dataProvider.GetNodeData(node);
          int nodeIndex = node.Index;
          NodeDataType type = nodeData.Type;
          // A laned node caps the upper bound of every group end that came before it and now
          // closes those groups. A laned node that is itself a group marker also caps the
          // group-level bounds.
          if (laneIndices[nodeIndex] >= 0)
          {
            lastLane = laneIndices[nodeIndex];
            SwimlaneLayerAssigner.LowerUpperBounds(openGroups, ranges, lastLane);
            openGroups.Clear();
            if (type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd)
            {
              lastGroupLane = lastLane;
              SwimlaneLayerAssigner.LowerGroupUpperBounds(openGroupEnds, ranges, lastGroupLane);
              openGroupEnds.Clear();
            }
          }
          else if (type == NodeDataType.GroupBegin || type == NodeDataType.GroupEnd)
          {
            Node groupNode = nodeData.GroupNode;
            SwimlaneLayerAssigner.GroupLaneRange range = SwimlaneLayerAssigner.GetOrCreateRange(groupNode, ranges);
            range.AddMember(node);
            if (type == NodeDataType.GroupBegin)
            {
              range.RaiseLowerBound(lastLane);
              range.RaiseGroupLowerBound(lastGroupLane);
            }
            else
            {
              openGroups.Add(groupNode);
              openGroupEnds.Add(groupNode);
            }
          }
        }
      }
      // Only after every layer is scanned are the bounds final; each range then writes its chosen
      // lane into laneIndices for all its members.
      IToggleable iterator = CollectionExtensions.AsIterator<object>(ranges.Values);
      while (iterator.IsEnabled())
        ((SwimlaneLayerAssigner.GroupLaneRange) iterator.GetValue()).ApplyLane(laneIndices);
    }

    /// <summary>
    /// Relies on the lookup returning null the first time a group is seen, so each group node ends
    /// up with exactly one range.
    /// </summary>
    private static SwimlaneLayerAssigner.GroupLaneRange GetOrCreateRange(Node groupNode, IDictionary<object, object> ranges)
    {
      SwimlaneLayerAssigner.GroupLaneRange obj = (SwimlaneLayerAssigner.GroupLaneRange) ranges[groupNode];
      if (obj != null)
        return obj;
      SwimlaneLayerAssigner.GroupLaneRange range = new SwimlaneLayerAssigner.GroupLaneRange();
      ranges[groupNode] = range;
      return range;
    }

    /// <summary>
    /// Caps only the plain upper bound of each listed group at the given lane.
    /// </summary>
    private static void LowerUpperBounds(NodeList groups, IDictionary<object, object> ranges, int lane)
    {
      INodeCursor inodeCursor = groups.Nodes();
      while (inodeCursor.Ok)
      {
        ((SwimlaneLayerAssigner.GroupLaneRange) ranges[inodeCursor.Node]).LowerUpperBound(lane);
        inodeCursor.Next();
      }
    }

    /// <summary>
    /// Caps both the group-level and plain upper bounds, since LowerGroupUpperBound also calls
    /// LowerUpperBound.
    /// </summary>
    private static void LowerGroupUpperBounds(NodeList groups, IDictionary<object, object> ranges, int lane)
    {
      INodeCursor inodeCursor = groups.Nodes();
      while (inodeCursor.Ok)
      {
        ((SwimlaneLayerAssigner.GroupLaneRange) ranges[inodeCursor.Node]).LowerGroupUpperBound(lane);
        inodeCursor.Next();
      }
    }

    /// <summary>
    /// Gathers the descriptors of the nodes in every layer, sorts them, and numbers them densely.
    /// Descriptors that compare equal share one lane index, and the distinct ones are kept in
    /// swimlanes.
    /// </summary>
    public virtual void ComputeSwimlanes(ILayers layers, ILayoutDataProvider dataProvider)
    {
      // A descriptor shared by many nodes is added once per node; the numbering below gives every
      // copy the same index.
      IList<object> list = new ObjectArrayList();
      for (int index = 0; index < layers.Size(); ++index)
      {
        for (ListCell listCell = layers.GetLayer(index).List.FirstCell; listCell != null; listCell = listCell.Succ())
        {
          Node node = (Node) listCell.Info;
          SwimlaneDescriptor swimLaneDescriptor = dataProvider.GetNodeData(node).SwimLaneDescriptor;
          if (swimLaneDescriptor != null)
            list.Add(swimLaneDescriptor);
        }
      }
      // With no descriptors, hasSwimlanes stays false and swimlanes keeps its previous value.
      if (list.Count <= 0)
        return;
      SwimlaneDescriptor[] swimlaneDescriptorArray = new SwimlaneDescriptor[list.Count];
      this.hasSwimlanes = true;
      // The numbering loop depends on this ordering, which places equal descriptors next to each
      // other.
      ListUtilities.SortWithComparer(list, null);
      int index1 = 0;
      SwimlaneDescriptor swimlaneDescriptor1 = (SwimlaneDescriptor) list[0];
      swimlaneDescriptorArray[0] = swimlaneDescriptor1;
      swimlaneDescriptor1.SetComputedLaneIndex(0);
      for (int index2 = 1; index2 < list.Count; ++index2)
      {
        SwimlaneDescriptor swimlaneDescriptor2 = (SwimlaneDescriptor) list[index2];
        // The index moves up only on a strictly greater descriptor. For sorted descriptors A, A,
        // B, C the indices are 0, 0, 1, 2, and the array receives A, B and C.
        if (swimlaneDescriptor2.CompareTo(swimlaneDescriptor1) > 0)
        {
          ++index1;
          swimlaneDescriptorArray[index1] = swimlaneDescriptor2;
        }
        swimlaneDescriptor2.SetComputedLaneIndex(index1);
        swimlaneDescriptor1 = swimlaneDescriptor2;
      }
      // Cuts the array down to the distinct count, 3 in the example, leaving out the unused slots
      // sized for every node.
      this.swimlanes = new SwimlaneDescriptor[index1 + 1];
      Array.Copy(swimlaneDescriptorArray, 0, this.swimlanes, 0, this.swimlanes.Length);
    }

    /// <summary>
    /// Returns null for an out-of-range index or before any lanes are computed, instead of
    /// throwing.
    /// </summary>
    internal virtual SwimlaneDescriptor GetSwimlane(int laneIndex)
    {
      if (this.swimlanes != null && laneIndex >= 0 && laneIndex < this.swimlanes.Length)
        return this.swimlanes[laneIndex];
      return null;
    }

    /// <summary>
    /// Returns null when no swimlane provider is given. If any of the three grouping providers is
    /// missing, the input provider is returned as it is. Otherwise the result is a new map in which
    /// nodes without their own swimlane take the one of their nearest ancestor group that has one.
    /// </summary>
    internal virtual IDataProvider CreateGroupAwareSwimlaneMap(
      LayoutGraph layoutGraph,
      IDataProvider swimlaneProvider)
    {
      if (swimlaneProvider != null)
      {
        IDataProvider dataProvider1 = layoutGraph.GetDataProvider(GroupingKeys.NodeIdDpKey);
        IDataProvider dataProvider2 = layoutGraph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
        IDataProvider dataProvider3 = layoutGraph.GetDataProvider(GroupingKeys.GroupDpKey);
        if (dataProvider1 != null && dataProvider2 != null && dataProvider3 != null)
        {
          SwimlaneLayerAssigner.SwimlaneGroupPropagator propagator = new SwimlaneLayerAssigner.SwimlaneGroupPropagator(layoutGraph, swimlaneProvider, dataProvider3);
          propagator.Initialize(layoutGraph, dataProvider1, dataProvider2);
          INodeCursor inodeCursor = propagator.GetRootNodes();
          while (inodeCursor.Ok)
          {
            Node node = inodeCursor.Node;
            // The root group's own descriptor, which may be null, becomes the inherited default
            // for its subtree.
            propagator.PropagateSwimlane(node, propagator.GetSwimlane(node));
            inodeCursor.Next();
          }
          // The child lists live in a node map of the layout graph, so they are released here;
          // only swimlaneResult is handed back.
          propagator.DisposeChildMaps(layoutGraph);
          return propagator.swimlaneResult;
        }
        return swimlaneProvider;
      }
      return null;
    }

    /// <summary>
    /// Checks whether the current layering conflicts with the partition grid rows. If it does, the
    /// method rebuilds the layers so that nodes are grouped by row first and by old layer second.
    /// It does nothing when the grid has one row or fewer.
    /// </summary>
    internal static void ApplyPartitionGridLayers(LayoutGraph layoutGraph, ILayers layers)
    {
      if (!PartitionGrid.HasMultipleRows(layoutGraph))
        return;
      PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(layoutGraph);
      zaldaNia.Algorithms.Graph graph = new zaldaNia.Algorithms.Graph();
      // One boundary node per row plus one past the last row; boundary i comes before row i, and
      // boundary i+1 comes after it.
      Node[] rowNodes = new Node[partitionGrid.GetRowsInternal().Count + 1];
      int index1;
      for (index1 = 0; index1 < rowNodes.Length; ++index1)
      {
        rowNodes[index1] = graph.CreateNode();
        if (index1 > 0)
          graph.CreateEdge(rowNodes[index1 - 1], rowNodes[index1]);
      }
      // The layer nodes form a second chain that keeps the existing layer order.
      Node[] layerNodes = new Node[layers.Size()];
      for (int index2 = 0; index2 < layerNodes.Length; ++index2)
      {
        layerNodes[index2] = graph.CreateNode();
        if (index2 > 0)
          graph.CreateEdge(layerNodes[index2 - 1], layerNodes[index2]);
      }
      IDataProvider inodeData = layoutGraph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
      INodeMap inodeMap = Maps.CreateHashedNodeMap();
      int[] averageRows = new int[layers.Size()];
      int averageRow = 0;
      for (int index2 = 0; index2 < layers.Size(); ++index2)
      {
        ILayer layer = layers.GetLayer(index2);
        int cellCount = 0;
        int rowSum = 0;
        for (INodeCursor inodeCursor = layer.List.Nodes(); inodeCursor.Ok; inodeCursor.Next())
        {
          Node node = inodeCursor.Node;
          RowRange rowRange = RowRange.GetRowRange(node, layoutGraph);
          // Each node forces its layer to lie after the boundary before its first row and before
          // the boundary after its last row. A cycle therefore means some layer would need to be
          // both above and below a row.
          graph.CreateEdge(rowNodes[rowRange.GetMin()], layerNodes[index2]);
          graph.CreateEdge(layerNodes[index2], rowNodes[rowRange.GetMax() + 1]);
          inodeMap.SetInt(node, index2);
          // Only nodes with a cell id count toward the average. In a layer with such nodes in rows
          // 1 and 2, the integer average is (1 + 2) / 2 = 1. A layer without such nodes keeps the
          // previous layer's average, or 0 for the first layer.
          if (inodeData.Get(node) != null)
          {
            rowSum += rowRange.GetMin();
            ++cellCount;
          }
        }
        if (cellCount > 0)
          averageRow = rowSum / cellCount;
        averageRows[index2] = averageRow;
      }
      // An acyclic helper graph means rows and layers already fit together, and the layers stay as
      // they are.
      if (GraphChecker.IsAcyclic(graph))
        return;
      // Every layer is removed and rebuilt from scratch, so the node lists of the old layers are
      // no longer used.
      while (layers.Size() > 0)
        layers.Remove(0);
      Node[] sortedNodes = layoutGraph.GetNodeArray();
      // Sorts by row first and old layer index second. Nodes without a cell id use the average row
      // of their old layer.
      SwimlaneLayerAssigner.PartitionCellComparer comparer = new SwimlaneLayerAssigner.PartitionCellComparer(inodeData, inodeMap, averageRows);
      ArrayUtilities.SortArrayWithComparer(sortedNodes, comparer);
      int layerIndex = 0;
      ILayer layer1 = layers.Insert(LayerType.Normal, 0);
      for (int index2 = 0; index2 < sortedNodes.Length; ++index2)
      {
        Node node = sortedNodes[index2];
        // A new layer starts each time the key (row, old layer) changes. For example, nodes at
        // (row 0, layer 1) and (row 1, layer 0) end up in two layers, with the row 0 node first.
        if (index2 > 0 && comparer.Compare(sortedNodes[index2 - 1], node) != 0)
        {
          ++layerIndex;
          layer1 = layers.Insert(LayerType.Normal, layerIndex);
        }
        layer1.Add(node);
      }
    }

    /// <summary>
    /// Gives each layer the partition grid row it falls in. Layers and row boundaries are ordered
    /// together in one topological order, and each layer takes the row of the last row boundary
    /// that comes before it.
    /// </summary>
    internal static void ApplyPartitionGridRows(LayoutGraph layoutGraph, ILayers layers)
    {
      PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(layoutGraph);
      if (partitionGrid == null)
        return;
      zaldaNia.Algorithms.Graph graph = new zaldaNia.Algorithms.Graph();
      INodeMap inodeMap = Maps.CreateHashedNodeMap();
      Node[] layerNodes = new Node[layers.Size()];
      for (int index = 0; index < layerNodes.Length; ++index)
      {
        layerNodes[index] = graph.CreateNode();
        inodeMap.Set(layerNodes[index], new SwimlaneLayerAssigner.LayerTarget(layers.GetLayer(index)));
        if (index > 0)
          graph.CreateEdge(layerNodes[index - 1], layerNodes[index]);
      }
      RowDescriptor[] rowDescriptorArray = new RowDescriptor[partitionGrid.GetRowsInternal().Count];
      IToggleable iterator = partitionGrid.GetRowsInternal().GetForwardIterator();
      while (iterator.IsEnabled())
      {
        RowDescriptor rowDescriptor = (RowDescriptor) iterator.GetValue();
        // Rows are placed by their Index, not by the order in which they are iterated, so that
        // boundary i lines up with row i.
        rowDescriptorArray[rowDescriptor.Index] = rowDescriptor;
      }
      Node[] rowNodes = new Node[rowDescriptorArray.Length + 1];
      for (int index = 0; index < rowNodes.Length; ++index)
      {
        rowNodes[index] = graph.CreateNode();
        // The extra boundary after the last row carries a null row, so a layer reached after it
        // gets a null row.
        RowDescriptor rowDescriptor = index < rowDescriptorArray.Length ? rowDescriptorArray[index] : null;
        inodeMap.Set(rowNodes[index], new SwimlaneLayerAssigner.RowTarget(rowDescriptor));
        if (index > 0)
          graph.CreateEdge(rowNodes[index - 1], rowNodes[index]);
      }
      for (int index = 0; index < layers.Size(); ++index)
      {
        for (INodeCursor inodeCursor = layers.GetLayer(index).List.Nodes(); inodeCursor.Ok; inodeCursor.Next())
        {
          RowRange rowRange = RowRange.GetRowRange(inodeCursor.Node, layoutGraph);
          graph.CreateEdge(rowNodes[rowRange.GetMin()], layerNodes[index]);
          graph.CreateEdge(layerNodes[index], rowNodes[rowRange.GetMax() + 1]);
        }
      }
      // The topological order combines both chains with the node-range edges. A layer placed
      // before any row boundary keeps currentRow at null.
      NodeList nodeList = NodeOrders.Topological(graph);
      RowDescriptor currentRow = null;
      INodeCursor inodeCursor1 = nodeList.Nodes();
      while (inodeCursor1.Ok)
      {
        Node node = inodeCursor1.Node;
        SwimlaneLayerAssigner.GridTarget target = (SwimlaneLayerAssigner.GridTarget) inodeMap.Get(node);
        // Row boundaries only move the current row forward; layer targets receive it through
        // LayerTarget.SetRow, which also writes it into the layer.
        if (target.IsRowTarget())
          currentRow = target.GetRow();
        else
          target.SetRow(currentRow);
        inodeCursor1.Next();
      }
    }

    /// <summary>
    /// Walks the groups from the deepest up. Groups whose children all lie in one row get that cell
    /// as an override, and their spanning children are narrowed to a single cell. Groups spread
    /// over several rows are hidden, and their children are flagged in childrenOfHidden.
    /// </summary>
    internal static void HideUniformGroups(
      LayoutGraph layoutGraph,
      PartitionGrid partitionGrid,
      LayoutGraphHider hider,
      INodeMap childrenOfHidden,
      INodeMap cellOverrides)
    {
      if (partitionGrid == null || !GroupingSupport.IsGrouped(layoutGraph))
        return;
      GroupingSupport groupingSupport = new GroupingSupport(layoutGraph);
      NodeList hiddenGroups = new NodeList();
      INodeMap multiRowGroups = Maps.CreateHashedNodeMap();
      // Children come before their parents in this list, so a nested group's multi-row flag and
      // cell override are set before its parent looks at them.
      NodeList groupNodes = SwimlaneLayerAssigner.GetGroupNodesBottomUp(groupingSupport);
      IDataProvider dataProvider = layoutGraph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
      for (INodeCursor inodeCursor = groupNodes.Nodes(); inodeCursor.Ok; inodeCursor.Next())
      {
        Node node = inodeCursor.Node;
        PartitionCellId commonCell = null;
        INodeCursor nodes = groupingSupport.GetChildren(node).Nodes();
        while (nodes.Ok)
        {
          Node key = nodes.Node;
          // A nested group's override, set in an earlier pass, takes precedence over its provider
          // cell.
          PartitionCellId childCell = (PartitionCellId) (cellOverrides.Get(key) != null ? cellOverrides.Get(key) : dataProvider.Get(key));
          // A parent that contains a multi-row group is itself multi-row.
          if (multiRowGroups.GetBool(key))
          {
            multiRowGroups.SetBool(node, true);
            break;
          }
          if (childCell != null)
          {
            if (commonCell == null)
              commonCell = childCell;
            else if ((object) commonCell.Row != (object) childCell.Row)
            {
              multiRowGroups.SetBool(node, true);
              break;
            }
          }
          nodes.Next();
        }
        if (multiRowGroups.GetBool(node))
        {
          for (INodeCursor inodeCursor1 = groupingSupport.GetChildren(node).Nodes(); inodeCursor1.Ok; inodeCursor1.Next())
            childrenOfHidden.SetBool(inodeCursor1.Node, true);
          hiddenGroups.Add(node);
        }
        else
        {
          // If no child has a cell, the override stored here is null.
          cellOverrides.Set(node, commonCell);
          for (INodeCursor inodeCursor1 = groupingSupport.GetChildren(node).Nodes(); inodeCursor1.Ok; inodeCursor1.Next())
          {
            Node key = inodeCursor1.Node;
            PartitionCellId childCell = (PartitionCellId) dataProvider.Get(key);
            // A spanning child cell is replaced by a single cell with its own Row and Column
            // values.
            if (childCell != null && childCell.IsSpanning)
              cellOverrides.Set(key, partitionGrid.CreateCellId(childCell.Row, childCell.Column));
          }
        }
      }
      // Every multi-row group is hidden in one call, and only after the loop, so that parents can
      // still read their children's flags during the walk.
      hider.Hide(hiddenGroups);
      groupingSupport.Dispose();
    }

    /// <summary>
    /// Visits groups breadth-first from the root and puts each one at the front of the result. The
    /// order is reversed that way, so every group comes after all of its descendant groups.
    /// </summary>
    private static NodeList GetGroupNodesBottomUp(GroupingSupport groupingSupport)
    {
      NodeList nodeList1 = new NodeList();
      NodeList nodeList2 = groupingSupport.GetChildren(groupingSupport.Root);
      while (!nodeList2.IsEmpty())
      {
        Node n = nodeList2.PopNode();
        if (groupingSupport.IsGroupNode(n))
        {
          nodeList1.AddFirst(n);
          nodeList2.AddAll(groupingSupport.GetChildren(n));
        }
      }
      return nodeList1;
    }

    /// <summary>
    /// Orders nodes by their entry in the shared laneIndices array. The array is read at compare
    /// time, so later changes to it affect the result.
    /// </summary>
    private sealed class LaneIndexComparer : IComparer<object>
    {
        private readonly int[] laneIndices;

        public LaneIndexComparer(int[] laneIndices)
        {
            this.laneIndices = laneIndices;
        }

        public int Compare(object edge1, object edge2)
        {
            return Comparers.CompareInts(laneIndices[((Node)edge1).Index], laneIndices[((Node)edge2).Index]);
        }
    }

    /// <summary>
    /// Bounds for one group's marker nodes: a plain range from laned neighbours of any kind, and a
    /// group range from laned neighbours that are themselves group markers.
    /// </summary>
    private class GroupLaneRange
    {
        private int lowerBound;
        /// <summary>
        /// The upper bounds start at int.MaxValue so that they count as unbounded until a laned
        /// node after an end marker caps them.
        /// </summary>
        private int upperBound = int.MaxValue;
        private int groupLowerBound;
        private int groupUpperBound = int.MaxValue;
        private NodeList members;

        internal virtual void AddMember(Node node)
        {
            members.Add(node);
        }

        /// <summary>
        /// A raise that would push the lower bound above the upper bound is ignored, which keeps
        /// lowerBound &lt;= upperBound.
        /// </summary>
        internal virtual void RaiseLowerBound(int lane)
        {
            if (this.upperBound >= lane)
                this.lowerBound = Math.Max(this.lowerBound, lane);
        }

        /// <summary>
        /// A cap below the lower bound is ignored, which keeps the range non-empty in the same way.
        /// </summary>
        internal virtual void LowerUpperBound(int lane)
        {
            if (this.lowerBound <= lane)
                this.upperBound = Math.Min(this.upperBound, lane);
        }

        /// <summary>
        /// A group marker's lane restricts both ranges, so this also raises the plain lower bound.
        /// </summary>
        internal virtual void RaiseGroupLowerBound(int lane)
        {
            this.RaiseLowerBound(lane);
            if (this.groupUpperBound >= lane)
                this.groupLowerBound = Math.Max(this.groupLowerBound, lane);
        }

        internal virtual void LowerGroupUpperBound(int lane)
        {
            this.LowerUpperBound(lane);
            if (this.groupLowerBound <= lane)
                this.groupUpperBound = Math.Min(this.groupUpperBound, lane);
        }

        /// <summary>
        /// Clamps lowerBound into the group range and gives the result to every member. With group
        /// range [1, 2], a lowerBound of 3 gives lane 2, and a lowerBound of 0 gives lane 1.
        /// </summary>
        internal virtual void ApplyLane(int[] laneIndices)
        {
            // Stops with an exception rather than choosing a lane from an empty group range.
            if (groupUpperBound < groupLowerBound)
                throw new InvalidOperationException();
            int lane;
            if (groupLowerBound <= lowerBound && lowerBound <= groupUpperBound)
                lane = lowerBound;
            else if (lowerBound > groupUpperBound)
                lane = groupUpperBound;
            else
                lane = groupLowerBound;
            foreach (Node node in members)
                laneIndices[node.Index] = lane;
        }

        public GroupLaneRange()
        {
            this.members = new NodeList();
        }
    }

    /// <summary>
    /// Builds the group tree from node ids and parent ids, then pushes swimlanes down it from the
    /// root groups into swimlaneResult.
    /// </summary>
    private sealed class SwimlaneGroupPropagator
    {
        private readonly IDataProvider swimlaneProvider;

        /// <summary>
        /// The map returned to callers; the provider passed in is only read, never changed.
        /// </summary>
        internal readonly INodeMap swimlaneResult;

        private readonly IDataProvider groupProvider;

        private readonly NodeList rootNodes;

        /// <summary>
        /// Maps each group node to the list of its child nodes; filled by Initialize and needed
        /// before GetChildNodes or PropagateSwimlane runs.
        /// </summary>
        private readonly INodeMap childMap;

        internal SwimlaneGroupPropagator(LayoutGraph layoutGraph, IDataProvider swimlaneProvider, IDataProvider groupProvider)
        {
            this.swimlaneProvider = swimlaneProvider;
            this.swimlaneResult = Maps.CreateHashedNodeMap();
            this.groupProvider = groupProvider;
            this.rootNodes = new NodeList();
            this.childMap = layoutGraph.CreateNodeMap();
        }

        internal SwimlaneDescriptor GetSwimlane(Node node)
        {
            return (SwimlaneDescriptor)this.swimlaneProvider.Get(node);
        }

        internal void SetSwimlane(Node node, SwimlaneDescriptor swimlane)
        {
            this.swimlaneResult.Set(node, swimlane);
        }

        internal INodeCursor GetRootNodes()
        {
            return this.rootNodes.Nodes();
        }

        internal INodeCursor GetChildNodes(Node node)
        {
            return ((NodeList)this.childMap.Get(node)).Nodes();
        }

        internal bool IsGroupNode(Node node)
        {
            return this.groupProvider.GetBool(node);
        }

        /// <summary>
        /// The first pass maps ids to nodes. The second pass links each node to its parent,
        /// collects the group nodes without a parent as roots, and copies the swimlanes of
        /// non-group nodes.
        /// </summary>
        internal void Initialize(LayoutGraph layoutGraph, IDataProvider idProvider, IDataProvider parentIdProvider)
        {
            IDictionary<object, object> dictionary = new HashMap();
            for (INodeCursor inodeCursor = layoutGraph.GetNodeCursor(); inodeCursor.Ok; inodeCursor.Next())
                dictionary[idProvider.Get(inodeCursor.Node)] = inodeCursor.Node;
            for (INodeCursor inodeCursor = layoutGraph.GetNodeCursor(); inodeCursor.Ok; inodeCursor.Next())
            {
                // A parent id with no matching node gives null, so the node is treated as having
                // no parent.
                Node key = (Node)dictionary[parentIdProvider.Get(inodeCursor.Node)];
                if (key != null)
                {
                    NodeList nodeList = (NodeList)this.childMap.Get(key);
                    if (nodeList == null)
                    {
                        nodeList = new NodeList();
                        this.childMap.Set(key, nodeList);
                    }
                    nodeList.Add(inodeCursor.Node);
                }
                else if (this.IsGroupNode(inodeCursor.Node))
                    this.rootNodes.Add(inodeCursor.Node);
                if (!this.IsGroupNode(inodeCursor.Node))
                    this.swimlaneResult.Set(inodeCursor.Node, this.swimlaneProvider.Get(inodeCursor.Node));
                else if (this.childMap.Get(inodeCursor.Node) == null)
                    this.childMap.Set(inodeCursor.Node, new NodeList());
            }
        }

        internal void DisposeChildMaps(LayoutGraph layoutGraph)
        {
            layoutGraph.DisposeNodeMap(this.childMap);
        }

        /// <summary>
        /// Each child keeps its own descriptor when it has one and otherwise inherits the one
        /// passed in. A group with children gets no entry of its own; a group with no children
        /// stores the inherited descriptor.
        /// </summary>
        internal void PropagateSwimlane(Node groupNode, SwimlaneDescriptor swimlane)
        {
            INodeCursor inodeCursor = this.GetChildNodes(groupNode);
            if (inodeCursor.Size == 0)
            {
                this.SetSwimlane(groupNode, swimlane);
                return;
            }
            for (; inodeCursor.Ok; inodeCursor.Next())
            {
                Node node = inodeCursor.Node;
                SwimlaneDescriptor swimlaneDescriptor = this.GetSwimlane(node);
                if (swimlaneDescriptor == null)
                    swimlaneDescriptor = swimlane;
                if (this.IsGroupNode(node))
                    this.PropagateSwimlane(node, swimlaneDescriptor);
                else
                    this.SetSwimlane(node, swimlaneDescriptor);
            }
        }
    }

    /// <summary>
    /// Orders nodes by row and then by old layer index. Rows come from the node's cell id, or from
    /// the average row of its layer when it has none.
    /// </summary>
    private class PartitionCellComparer : IComparer<object>
    {
        private IDataProvider cellIds;
        private IDataProvider layerIndices;
        private int[] averageRows;

        internal PartitionCellComparer(IDataProvider cellIds, IDataProvider layerIndices, int[] averageRows)
        {
            this.cellIds = cellIds;
            this.layerIndices = layerIndices;
            this.averageRows = averageRows;
        }

        public virtual int Compare(object edge1, object edge2)
        {
            int layer1 = this.layerIndices.GetInt(edge1);
            int layer2 = this.layerIndices.GetInt(edge2);
            PartitionCellId partitionCellId1 = (PartitionCellId)this.cellIds.Get(edge1);
            PartitionCellId partitionCellId2 = (PartitionCellId)this.cellIds.Get(edge2);
            // Nodes without a cell id share the average row of their layer, so they sort together
            // with the cell nodes near that row.
            int row1 = partitionCellId1 != null ? partitionCellId1.Row.Index : this.averageRows[layer1];
            int row2 = partitionCellId2 != null ? partitionCellId2.Row.Index : this.averageRows[layer2];
            int num = Comparers.CompareInts(row1, row2);
            if (num != 0)
                return num;
            return Comparers.CompareInts(layer1, layer2);
        }
    }

    /// <summary>
    /// The payload of a node in the helper graph: either a row boundary or a layer that is waiting
    /// for a row.
    /// </summary>
    private abstract class GridTarget
    {
        private RowDescriptor row;

        public abstract bool IsRowTarget();

        public virtual RowDescriptor GetRow()
        {
            return this.row;
        }

        public virtual void SetRow(RowDescriptor row)
        {
            this.row = row;
        }
    }

    /// <summary>
    /// A row boundary whose row is fixed when it is created; it is never changed by the walk.
    /// </summary>
    private class RowTarget : SwimlaneLayerAssigner.GridTarget
    {
        internal RowTarget(RowDescriptor row)
        {
            this.SetRow(row);
        }

        public override bool IsRowTarget()
        {
            return true;
        }
    }

    /// <summary>
    /// A layer slot: setting its row also writes that row into the ILayer itself, which is how
    /// ApplyPartitionGridRows delivers its result.
    /// </summary>
    private class LayerTarget : SwimlaneLayerAssigner.GridTarget
    {
        private ILayer layer;

        internal LayerTarget(ILayer layer)
        {
            this.layer = layer;
        }

        public override bool IsRowTarget()
        {
            return false;
        }

        public override void SetRow(RowDescriptor row)
        {
            base.SetRow(row);
            this.layer.Row = row;
        }
    }
}
