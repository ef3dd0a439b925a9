/*
 * Holds the per-group bookkeeping that a hierarchic layout needs when nodes are nested in groups:
 * the group's members, its span of layers, and one row per spanned layer listing the direct
 * members found there. Nearly every operation walks those rows and recurses into child groups, so
 * a child group acts as one item in its parent's row while its own rows hold its contents. Spans
 * are widened from children first and rows are filled afterwards. Reachability between sibling
 * groups is derived from their left-to-right order across rows. Reachability, weights and
 * swimlanes drive how rows are reordered; the result is written back into flat layer lists, framed
 * by begin and end nodes, and turned into vertical packing constraints for the border layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// The members list mixes graph nodes with child GroupNodeInfo instances; after PopulateLayerRows a
/// child appears once in every row of its parent whose layer lies inside the child's span, so the
/// rows form a tree that mirrors the nesting.
/// </summary>
internal class GroupNodeInfo
{
	/// <summary>
	/// Enclosing group; AddEdgeGroupConstraints reads it to order an edge against the parent of a
	/// common group span.
	/// </summary>
	internal GroupNodeInfo Parent;
	/// <summary>
	/// The graph node of this group, or null when constructed without one; it keys the swimlane
	/// dictionaries and is handed to the item factory when border nodes are made.
	/// </summary>
	internal Node RepresentativeNode;
	/// <summary>
	/// Members in insertion order, nodes and child groups alike; MemberSet holds the same items so
	/// AddMember and RemoveMember can test membership without walking the list.
	/// </summary>
	private YList members;
	/// <summary>
	/// First and last layer of the span; a null in either means the group has no span, and then no
	/// rows are built and most row operations do nothing.
	/// </summary>
	internal ILayer FirstLayer;
	internal ILayer LastLayer;
	/// <summary>
	/// These sums and counts are reset and refilled by ComputeWeights for one layer at a time, so
	/// they describe only the layer passed to its latest call.
	/// </summary>
	internal float ConnectedWeightSum;
	internal float UnconnectedWeightSum;
	internal int ConnectedCount;
	internal int UnconnectedCount;
	internal float TotalWeightSum;
	internal int TotalCount;
	/// <summary>
	/// One row per spanned layer, indexed by layer index minus FirstLayer.Index;
	/// ComputeLayerHeights stores the tallest height of a row in its score.
	/// </summary>
	internal ScoredList[] LayerRows;
	/// <summary>
	/// Sort key for this group inside its parent's row, written by ComputeWeights and read by
	/// PositionComparer.
	/// </summary>
	private float averageWeight;
	/// <summary>
	/// Position among the sibling groups of a row, counted from zero over groups only, so nodes in
	/// the row take no number. AssignLayerIndices sets it to -1 when asked about a layer outside
	/// the span.
	/// </summary>
	internal int OrderInLayer;
	internal ListCell CellInLayer;
	/// <summary>
	/// Bits indexed by sibling TopologicalIndex for the groups ordered after (successor) or before
	/// (predecessor) this one, filled by the parent's ComputeReachability; the HashSets below hold
	/// the same groups as objects.
	/// </summary>
	internal BitVector SuccessorBits;
	internal BitVector PredecessorBits;
	internal HashSet SuccessorGroups;
	internal HashSet PredecessorGroups;
	/// <summary>
	/// Working copies of the direct reachability, reset by ComputeCumulativeReachability and
	/// widened in SortMembersInLayer with the reachability of neighbouring groups in a row.
	/// </summary>
	internal BitVector CumulativeSuccessorBits;
	internal BitVector CumulativePredecessorBits;
	internal HashSet CumulativeSuccessorGroups;
	internal HashSet CumulativePredecessorGroups;
	/// <summary>
	/// Set by the parent's ComputeReachability in order of first appearance, scanning rows top to
	/// bottom and each row left to right; it is unique only among siblings and is the bit position
	/// in the sibling bit vectors.
	/// </summary>
	internal int TopologicalIndex;
	internal int Depth;
	/// <summary>
	/// Per-pass flag of SortMembersInLayer marking groups whose place in the current row is
	/// settled.
	/// </summary>
	internal bool Placed;
	internal Rectangle2D LayoutBounds;
	internal double LayerHeight;
	internal double Padding;
	/// <summary>
	/// Either the rectangle supplied through the alternative group bounds data provider or a copy
	/// of the group node's own layout, as chosen in the constructor.
	/// </summary>
	public YRectangle AlternativeBounds;
	/// <summary>
	/// Top and bottom border layers; AddLayerConstraints emits items and constraints only when the
	/// packed layer equals one of these, and PropagateLayerRange widens them from children.
	/// </summary>
	public ILayer FirstEdgeLayer;
	public ILayer LastEdgeLayer;
	internal GroupHierarchy Context;
	internal HashSet MemberSet;
	private const int GroupConstraint = 2;
	private const int EdgeConstraint = 1;
	private const int NodeConstraint = 1;
	/// <summary>
	/// Compared with node data types cast to int: nodes of these two types are kept at the front
	/// and back of a row by SortRecursively and still count in ComputeWeights for groups with
	/// alternative bounds.
	/// </summary>
	private const int LeadingDummyType = 12;
	private const int TrailingDummyType = 13;
	/// <summary>
	/// Base vertical position of the group; AddLayerConstraints uses it, plus any minimum node
	/// height, as the start value for the bottom border item's minBound.
	/// </summary>
	internal double BaseGroupHeight;
	internal double ExtraSpace;
	/// <summary>
	/// Set only in the constructor when alternative bounds exist; it makes ComputeWeights ignore
	/// child sums and most node members.
	/// </summary>
	internal bool HasAlternativeBounds;
	/// <summary>
	/// The node's layout at construction time, kept only when alternative bounds replace it.
	/// </summary>
	internal YRectangle NodeBounds;
	/// <summary>
	/// Signed sort keys for proxies in OrderProxiesInLayer, cleared at the first proxy of each
	/// call.
	/// </summary>
	internal HashMap OffsetByNode;
	/// <summary>
	/// Index in HierarchyRoot.ItemRegistry, set by GroupHierarchy before it fills its per-group
	/// position arrays.
	/// </summary>
	internal int Id;
	/// <summary>
	/// Space above the top border node and below the bottom border node, and the packed position of
	/// the bottom border; written by GroupHierarchy when it packs the border layers.
	/// </summary>
	internal double TopSpace;
	internal double BottomSpace;
	internal double BottomPosition;

	// The names other files use for the members above.
	internal Node GroupNode => RepresentativeNode;
	internal Node groupNode => RepresentativeNode;
	internal GroupHierarchy Hierarchy => Context;
	internal ILayer TopLayer => FirstLayer;
	internal ILayer BottomLayer => LastLayer;
	/// <summary>
	/// FirstNormalLayer and TopBorderLayer both read FirstEdgeLayer, so setting FirstNormalLayer
	/// also moves the top border layer; the bottom pair behaves the same way.
	/// </summary>
	internal ILayer FirstNormalLayer { get => FirstEdgeLayer; set => FirstEdgeLayer = value; }
	internal ILayer LastNormalLayer { get => LastEdgeLayer; set => LastEdgeLayer = value; }
	internal ILayer TopBorderLayer => FirstEdgeLayer;
	internal ILayer BottomBorderLayer => LastEdgeLayer;
	internal int OrderIndex { get => OrderInLayer; set => OrderInLayer = value; }
	/// <summary>
	/// TopPosition and BaseGroupHeight are one value, so writing it changes the minBound base used
	/// for the bottom border.
	/// </summary>
	internal double TopPosition { get => BaseGroupHeight; set => BaseGroupHeight = value; }
	internal Rectangle2D Bounds { get => LayoutBounds; set => LayoutBounds = value; }
	internal YRectangle ClipBounds => AlternativeBounds;
	/// <summary>A group with alternative bounds keeps them, so its border nodes are not incremental.</summary>
	internal bool IsFixed => HasAlternativeBounds;
	/// <summary>
	/// Both go through AddMember, so adding an item twice keeps a single entry.
	/// </summary>
	internal void AddItem(object item) => AddMember(item);
	internal void AddNode(object item) => AddMember(item);
	internal void RemoveItem(object item) => RemoveMember(item);
	internal ScoredList GetLayerList(int layerIndex) => GetLayerRow(layerIndex);
	internal ScoredList GetLayerItems(int layerIndex) => GetLayerRow(layerIndex);
	internal ScoredList GetLayerNodes(int layerIndex) => GetLayerRow(layerIndex);
	/// <summary>
	/// Returns the members list itself, so callers see later changes and any change they make
	/// reaches this group.
	/// </summary>
	internal System.Collections.Generic.ICollection<object> GetChildren() => GetMemberCollection();
	internal void UpdateLayerRange() => PropagateLayerRange();
	internal void SetDepth(int layerIndex) => AssignLayerIndices(layerIndex);
	/// <summary>
	/// Only resets cumulative reachability to the direct values; nothing is recomputed.
	/// </summary>
	internal void PrepareLayerRange(int firstIndex, int lastIndex) => ComputeCumulativeReachability(firstIndex, lastIndex);
	/// <summary>
	/// The weight-based sort; the overload below orders child groups by reachability and swimlanes
	/// instead.
	/// </summary>
	internal void AssignLayerPositions(int layerIndex, float[] weights, IDataProvider connectedNodes, ILayoutDataProvider dataProvider, bool topDown) => SortLayer(layerIndex, weights, connectedNodes, dataProvider, topDown);
	internal void SortLayer(int layerIndex, bool topDown, IDictionary<object, object> swimlanes, IDictionary<object, object> inheritedSwimlanes) => SortMembersInLayer(layerIndex, topDown, swimlanes, inheritedSwimlanes);
	internal ListCell ApplyLayerOrder(int layerIndex, ListCell targetCell) => FlattenNodesInLayer(layerIndex, targetCell);
	internal ListCell CreateItems(ILayer layer, ListCell insertionCell, IItemFactory itemFactory, HierarchyRoot root) => InsertGroupBorders(layer, insertionCell, itemFactory, root);
	internal void ArrangeLayer(ILayers layers, int layerIndex, ILayoutDataProvider dataProvider) => OrderProxiesInLayer(layers, layerIndex, dataProvider);
	internal void RemoveBorderNodes(ILayoutDataProvider dataProvider) => RemoveGroupBorders(dataProvider);
	internal void ReserveSpace(FrontierPacker packer, ILayer layer, bool topSide, double offset) => AddLayerConstraints(packer, layer, topSide, offset);
	internal void UpdateBorderNodeSizes(ILayer layer, LayoutGraph layoutGraph) => ComputeLayerHeights(layer, layoutGraph);
	internal void UpdateLayerSpans(ILayers layers, ILayoutDataProvider dataProvider, HierarchyRoot root) => PopulateLayerRows(layers, dataProvider, root);
	/// <summary>Checks the order of the direct child groups after the rows were reordered.</summary>
	internal void Refresh() => CheckGroupingConsistency();

	/// <summary>
	/// Empty rows for the current layer span; a group without a span has none.
	/// </summary>
	internal void ClearLayerLists()
	{
		if (FirstLayer != null && LastLayer != null)
		{
			// A new array replaces the old one, so every previous row and its contents are
			// dropped.
			AllocateLayerRows();
		}
		else
		{
			LayerRows = null;
		}
	}

	/// <summary>
	/// Reads the group's geometry from the node's LayoutGraph: when the alternative group bounds
	/// provider returns a rectangle for the node, that rectangle becomes AlternativeBounds and the
	/// node's current box is kept in NodeBounds; otherwise AlternativeBounds copies the node box.
	/// With a null node the representative node and both rectangles stay unset, but the member
	/// structures are still created.
	/// </summary>
	internal GroupNodeInfo(GroupHierarchy context, Node node)
	{
		OffsetByNode = new HashMap();
		Context = context;
		if (node != null)
		{
			RepresentativeNode = node;
			// The cast requires the node to live in a LayoutGraph.
			LayoutGraph layoutGraph = (LayoutGraph) node.Graph;
			IDataProvider dataProvider = layoutGraph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			INodeLayout nodeLayout = layoutGraph.GetNodeLayout(node);
			if (dataProvider != null && dataProvider.Get(node) != null)
			{
				HasAlternativeBounds = true;
				AlternativeBounds = (YRectangle) dataProvider.Get(node);
				NodeBounds = new YRectangle(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
			}
			else
			{
				AlternativeBounds = new YRectangle(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
			}
		}
		members = new YList();
		MemberSet = new HashSet();
	}

	/// <summary>
	/// Appends only unseen items, so members keeps first-insertion order without duplicates and
	/// stays in step with MemberSet.
	/// </summary>
	internal virtual void AddMember(object item)
	{
		if (!MemberSet.Contains(item))
		{
			members.AddLast(item);
			MemberSet.TryAdd(item);
		}
	}

	/// <summary>
	/// Removes from both structures only when MemberSet knows the item, so the two stay equal;
	/// unknown items are ignored.
	/// </summary>
	internal virtual void RemoveMember(object item)
	{
		if (MemberSet.Contains(item))
		{
			members.Remove(item);
			MemberSet.Remove(item);
		}
	}

	/// <summary>
	/// Moves proxy nodes that have same-layer edges toward the row end nearer to the nodes they
	/// connect to. Each such proxy is taken out of the row, its opposite endpoints' positions are
	/// averaged, and it joins the left list keyed by the average or the right list keyed by the
	/// negated average. Child groups are handled recursively for the same layer. The row's first
	/// and last entries are cast to Node to read the reference positions, so the row must begin and
	/// end with nodes.
	/// </summary>
	public virtual void OrderProxiesInLayer(ILayers layers, int layerIndex, ILayoutDataProvider dataProvider)
	{
		if (FirstLayer != null && LastLayer != null && FirstLayer.Index <= layerIndex && LastLayer.Index >= layerIndex)
		{
			bool hasProxies = false;
			ScoredList row = GetLayerRow(layerIndex);
			NodeList leftProxies = null, rightProxies = null;
			int firstPosition = dataProvider.GetNodeData((Node) row.First).Position;
			int lastPosition = dataProvider.GetNodeData((Node) row.Last).Position;
			for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
			{
				if (cell.Info is Node)
				{
					Node node = (Node) cell.Info;
					INodeData nodeData = dataProvider.GetNodeData(node);
					if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup)
					{
						if (!hasProxies)
						{
							OffsetByNode.Clear();
							leftProxies = new NodeList();
							rightProxies = new NodeList();
						}
						hasProxies = true;
						// Proxies without same-layer edges stay where they are and get no key.
						if (nodeData.SameLayerEdgeCount() > 0)
						{
							double positionSum = 0.0;
							for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
							{
								Edge edge = (Edge) edgeCell.Info;
								INodeData oppositeData = dataProvider.GetNodeData(edge.Opposite(node));
								positionSum += oppositeData.Position;
							}
							double averagePosition = positionSum / nodeData.SameLayerEdgeCount();
							// Example: first position 10, last 20, opposite positions 12 and 16
							// give an average of 14; |14-10| = 4 is below |20-14| = 6, so the
							// proxy goes left with key 14. An exact tie goes right.
							if (Math.Abs(averagePosition - firstPosition) < Math.Abs(lastPosition - averagePosition))
							{
								leftProxies.Add(node);
								OffsetByNode[node] = averagePosition;
							}
							else
							{
								rightProxies.Add(node);
								OffsetByNode[node] = -averagePosition;
							}
							row.RemoveCell(cell);
						}
					}
				}
				else
				{
					((GroupNodeInfo) cell.Info).OrderProxiesInLayer(layers, layerIndex, dataProvider);
				}
			}
			if (hasProxies)
			{
				// Left proxies sort by ascending average; right proxies, keyed by the negated
				// average, sort by descending average.
				IComparer<object> comparer = Comparers.CreateDoubleDataComparer(Maps.CreateNodeMap(OffsetByNode));
				leftProxies.Sort(comparer);
				rightProxies.Sort(comparer);
				// Each popped proxy is inserted right after the first cell, so later pops end up
				// closer to it; the right side mirrors this before the last cell, and the row's
				// end entries stay in place.
				while (!leftProxies.IsEmpty())
				{
					row.InsertAfter(leftProxies.Pop(), row.FirstCell);
				}
				while (!rightProxies.IsEmpty())
				{
					row.InsertBefore(rightProxies.Pop(), row.LastCell);
				}
			}
		}
	}

	/// <summary>
	/// Stores in the row's score the largest height among its nodes and its child groups' rows for
	/// this layer, computing children first. Each child's first and last row entries, expected to
	/// be its border nodes, are resized to the child's height so the borders cover the tallest
	/// content. Example: nodes of height 30 and 40 plus a child whose row holds a node of height 50
	/// give the child a score of 50, resize its two border nodes to 50 and leave this row at 50.
	/// </summary>
	internal virtual void ComputeLayerHeights(ILayer layer, LayoutGraph layoutGraph)
	{
		int index = layer.Index;
		ScoredList row = GetLayerRow(index);
		// The row keeps its score between calls, so it must start from zero here.
		row.score = 0.0;
		for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
		{
			if (cell.Info is Node)
			{
				INodeLayout nodeLayout = layoutGraph.GetNodeLayout(cell.Info);
				row.score = Math.Max(row.score, nodeLayout.Height);
			}
			else
			{
				GroupNodeInfo child = (GroupNodeInfo) cell.Info;
				child.ComputeLayerHeights(layer, layoutGraph);
				ScoredList childRow = child.GetLayerRow(index);
				INodeLayout firstLayout = layoutGraph.GetNodeLayout(childRow.First);
				firstLayout.SetSize(firstLayout.Width, childRow.score);
				INodeLayout lastLayout = layoutGraph.GetNodeLayout(childRow.Last);
				lastLayout.SetSize(lastLayout.Width, childRow.score);
				row.score = Math.Max(row.score, childRow.score);
			}
		}
	}

	/// <summary>
	/// Numbers the child groups of one row from zero in row order and recurses into each; nodes in
	/// the row are skipped and take no number. Both span layers must be set. Called for a layer
	/// outside the span, the group only marks itself with -1.
	/// </summary>
	internal virtual void AssignLayerIndices(int layerIndex)
	{
		if (FirstLayer.Index <= layerIndex && LastLayer.Index >= layerIndex)
		{
			ScoredList row = GetLayerRow(layerIndex);
			int order = 0;
			for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
			{
				if (cell.Info is GroupNodeInfo)
				{
					GroupNodeInfo child = (GroupNodeInfo) cell.Info;
					child.OrderInLayer = order++;
					child.AssignLayerIndices(layerIndex);
				}
			}
		}
		else
		{
			OrderInLayer = -1;
		}
	}

	/// <summary>
	/// Checks that the direct child groups appear in compatible orders across the rows: a graph
	/// gets one node per child group and an edge from each group to the next group in the same row,
	/// ignoring nodes between them. A pair seen in both orders throws with both groups named; a
	/// longer cycle, such as rows A B, B C and C A, throws from the cyclicity test. Nested groups
	/// are not checked here. Example: rows A B then B A create A to B first; B to A then finds the
	/// reverse edge and throws "B &lt;-- A".
	/// </summary>
	internal virtual void CheckGroupingConsistency()
	{
		Graph graph = new Graph();
		INodeMap groupMap = graph.CreateNodeMap();
		if (FirstLayer != null && LastLayer != null)
		{
			int firstIndex = FirstLayer.Index;
			int lastIndex = LastLayer.Index;
			HashMap nodeByGroup = new HashMap();
			for (int i = firstIndex; i <= lastIndex; i++)
			{
				ScoredList row = GetLayerRow(i);
				Node previousNode = null;
				GroupNodeInfo previousGroup = null;
				for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
				{
					object info = cell.Info;
					if (info is GroupNodeInfo)
					{
						GroupNodeInfo group = (GroupNodeInfo) info;
						Node groupNode = (Node) nodeByGroup[group];
						if (groupNode == null)
						{
							groupNode = graph.CreateNode();
							nodeByGroup[group] = groupNode;
							groupMap.Set(groupNode, group);
						}
						// An existing edge is reused, so neighbours repeated in several rows add a
						// single edge.
						if (previousNode != null && previousNode.GetEdgeTo(groupNode) == null)
						{
							if (groupNode.GetEdgeTo(previousNode) != null)
							{
								throw new InvalidOperationException("grouping inconsistent " + previousGroup + " <-- " + group);
							}
							graph.CreateEdge(previousNode, groupNode);
						}
						previousNode = groupNode;
						previousGroup = group;
					}
				}
			}
			if (GraphChecker.IsCyclic(graph))
			{
				throw new InvalidOperationException("grouping inconsistent");
			}
		}
	}

	/// <summary>
	/// Writes the row's nodes, descending into child groups in place, into consecutive cells
	/// starting at targetCell by overwriting their Info, and returns the cell after the last one
	/// written. The caller's list needs a cell for every node reached, or Succ runs out and the
	/// next write fails. Example: row n1, G, n3 with G's row b, n2, e fills five cells with n1, b,
	/// n2, e, n3.
	/// </summary>
	internal virtual ListCell FlattenNodesInLayer(int layerIndex, ListCell targetCell)
	{
		for (ListCell cell = GetLayerRow(layerIndex).FirstCell; cell != null; cell = cell.Succ())
		{
			Object info = cell.Info;
			if (info is GroupNodeInfo)
			{
				targetCell = ((GroupNodeInfo) info).FlattenNodesInLayer(layerIndex, targetCell);
			}
			else
			{
				targetCell.Info = info;
				targetCell = targetCell.Succ();
			}
		}
		return targetCell;
	}

	/// <summary>
	/// Derives the order between direct child groups from the rows. Each row adds an edge from a
	/// group to the next group in that row. The transitive closure then links each group to every
	/// group ordered after it through any chain, and the out and in edges become the successor and
	/// predecessor bits and sets. Example: rows A B and B C give A to B and B to C; the closure
	/// adds A to C, so A's successors are B and C. Each child repeats this for its own children.
	/// </summary>
	internal virtual void ComputeReachability()
	{
		if (FirstLayer != null && LastLayer != null)
		{
			Graph graph = new Graph();
			INodeMap groupMap = graph.CreateNodeMap();
			int firstIndex = FirstLayer.Index;
			int lastIndex = LastLayer.Index;
			int topologicalIndex = 0;
			HashMap nodeByGroup = new HashMap();
			for (int i = firstIndex; i <= lastIndex; i++)
			{
				ScoredList row = GetLayerRow(i);
				Node previousNode = null;
				ListCell cell = row.FirstCell;
				while (cell != null)
				{
					object info = cell.Info;
					if (info is GroupNodeInfo)
					{
						GroupNodeInfo group = (GroupNodeInfo) info;
						Node groupNode = (Node) nodeByGroup[group];
						if (groupNode == null)
						{
							groupNode = graph.CreateNode();
							nodeByGroup[group] = groupNode;
							groupMap.Set(groupNode, group);
							// Fresh sets and an index are created only on first sight, so a group
							// spanning several rows keeps one set and one index.
							group.SuccessorGroups = new HashSet();
							group.PredecessorGroups = new HashSet();
							group.TopologicalIndex = topologicalIndex++;
						}
						if (previousNode != null && previousNode.GetEdgeTo(groupNode) == null)
						{
							graph.CreateEdge(previousNode, groupNode);
						}
						previousNode = groupNode;
					}
					cell = cell.Succ();
				}
			}
			Transitivity.TransitiveClosure(graph, null);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node groupNode = nodeCursor.Node;
				GroupNodeInfo group = (GroupNodeInfo) groupMap.Get(groupNode);
				// Vectors have one bit per child group of this parent, so a TopologicalIndex means
				// something only among siblings.
				group.SuccessorBits = new BitVector(graph.N);
				Edge edge = groupNode.FirstOutEdge;
				while (edge != null)
				{
					GroupNodeInfo successor = (GroupNodeInfo) groupMap.Get(edge.Target);
					group.SuccessorBits.Set(successor.TopologicalIndex);
					group.SuccessorGroups.TryAdd(successor);
					edge = edge.NextOutEdge;
				}
				group.PredecessorBits = new BitVector(graph.N);
				edge = groupNode.FirstInEdge;
				while (edge != null)
				{
					GroupNodeInfo predecessor = (GroupNodeInfo) groupMap.Get(edge.Source);
					group.PredecessorBits.Set(predecessor.TopologicalIndex);
					group.PredecessorGroups.TryAdd(predecessor);
					edge = edge.NextInEdge;
				}
				group.ComputeReachability();
				nodeCursor.Next();
			}
			// Runs after every child has its direct bits, because it copies them.
			ComputeCumulativeReachability(firstIndex, lastIndex);
		}
	}

	/// <summary>
	/// Orders two groups by the computed lane index of their left lane, then of their right lane;
	/// if either group lacks a complete lane pair, even through inheritance, they count as equal.
	/// Example: lanes 2 to 3 against 2 to 5 tie on the left, and 3 - 5 = -2 puts the first group
	/// first.
	/// </summary>
	private int CompareSwimlanes(GroupNodeInfo first, GroupNodeInfo second, IDictionary<object, object> swimlanes, IDictionary<object, object> inheritedSwimlanes)
	{
		SwimlaneDescriptor[] source = GetSwimlanes(first, swimlanes, inheritedSwimlanes);
		SwimlaneDescriptor[] target = GetSwimlanes(second, swimlanes, inheritedSwimlanes);
		if (source != null && target != null)
		{
			int difference = GetLeftLaneIndex(source) - GetLeftLaneIndex(target);
			if (difference != 0)
			{
				return difference;
			}
			return GetRightLaneIndex(source) - GetRightLaneIndex(target);
		}
		return 0;
	}

	private static int GetLeftLaneIndex(SwimlaneDescriptor[] lanes)
	{
		return lanes[0].ComputedLaneIndex;
	}

	private static int GetRightLaneIndex(SwimlaneDescriptor[] lanes)
	{
		return lanes[1].ComputedLaneIndex;
	}

	/// <summary>
	/// Prefers the group's own entry, then an inherited one, accepting an entry only when both its
	/// left and right descriptors are set; null means no usable lanes.
	/// </summary>
	private static SwimlaneDescriptor[] GetSwimlanes(GroupNodeInfo group, IDictionary<object, object> swimlanes, IDictionary<object, object> inheritedSwimlanes)
	{
		SwimlaneDescriptor[] swimlaneDescriptors = (SwimlaneDescriptor[])swimlanes[group.RepresentativeNode];
		if (HasBothLanes(swimlaneDescriptors))
		{
			return swimlaneDescriptors;
		}
		if (inheritedSwimlanes == null)
		{
			return null;
		}

		SwimlaneDescriptor[] inheritedDescriptors = (SwimlaneDescriptor[])inheritedSwimlanes[group.RepresentativeNode];
		if (!HasBothLanes(inheritedDescriptors))
		{
			return null;
		}

		return inheritedDescriptors;
	}

	private static bool HasBothLanes(SwimlaneDescriptor[] lanes)
	{
		return lanes != null && lanes[0] != null && lanes[1] != null;
	}

	/// <summary>
	/// With topDown, true when the group starts in an earlier layer; otherwise true when it ends in
	/// a later layer. The order helpers below use such a group's OrderInLayer directly.
	/// </summary>
	private static bool ExtendsBeyondLayer(GroupNodeInfo group, int layerIndex, bool topDown)
	{
		if (topDown && group.FirstLayer.Index < layerIndex)
		{
			return true;
		}
		return !topDown && group.LastLayer.Index > layerIndex;
	}

	/// <summary>
	/// Resets each child group met in the given rows to copies of its direct reachability; the
	/// visited set keeps a group spanning several rows from being copied more than once.
	/// SortMembersInLayer widens these copies in place, so this must run before reachability is
	/// used afresh. A group without direct bits keeps its earlier cumulative values.
	/// </summary>
	internal virtual void ComputeCumulativeReachability(int firstIndex, int lastIndex)
	{
		HashSet visited = new HashSet();
		for (int i = firstIndex; i <= lastIndex; i++)
		{
			for (ListCell cell = GetLayerRow(i).FirstCell; cell != null; cell = cell.Succ())
			{
				Object info = cell.Info;
				if (info is GroupNodeInfo && visited.TryAdd(info))
				{
					GroupNodeInfo group = (GroupNodeInfo) info;
					if (group.PredecessorBits != null)
					{
						group.CumulativePredecessorBits = (BitVector) group.PredecessorBits.Clone();
						group.CumulativePredecessorGroups = new HashSet(group.PredecessorGroups);
					}
					if (group.SuccessorBits != null)
					{
						group.CumulativeSuccessorBits = (BitVector) group.SuccessorBits.Clone();
						group.CumulativeSuccessorGroups = new HashSet(group.SuccessorGroups);
					}
				}
			}
		}
	}

	/// <summary>
	/// Settles the order of child groups in one row, then recurses into them for the same layer.
	/// Groups with unconnected members in the last weight pass count as placed. An unplaced group
	/// scans left over placed groups, compared by reachability then swimlanes, remembering the
	/// furthest one it must precede and stopping at the first it must follow, and moves before the
	/// remembered one; failing that, a rightward scan moves it after the furthest group it must
	/// follow. Unplaced neighbours compare as zero. Lanes are then inherited, cumulative
	/// reachability spreads along the row, and groups are numbered.
	/// </summary>
	internal virtual void SortMembersInLayer(int layerIndex, bool topDown, IDictionary<object, object> swimlanes, IDictionary<object, object> inheritedSwimlanes)
	{
		YList row = GetLayerRow(layerIndex);

		for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
		{
			object info = cell.Info;
			if (info is GroupNodeInfo)
			{
				GroupNodeInfo group = (GroupNodeInfo) info;
				group.Placed = group.UnconnectedCount > 0;
			}
		}

		SwimlaneDescriptor[] lastLanes = null;
		int order = 0;
		for (ListCell cell = row.FirstCell; cell != null;)
		{
			object info = cell.Info;
			if (info is GroupNodeInfo)
			{
				GroupNodeInfo group = (GroupNodeInfo) info;
				if (!group.Placed)
				{
					ListCell anchor = null;
					for (ListCell other = cell.Pred(); other != null; other = other.Pred())
					{
						if (other.Info is GroupNodeInfo)
						{
							GroupNodeInfo otherGroup = (GroupNodeInfo) other.Info;
							// Example: row A, B, C with A and B placed, C unplaced, C before A and
							// level with B; the left scan passes B, records A, reaches the start
							// and moves C in front of A, giving C, A, B.
							int comparison = otherGroup.Placed ? group.CompareGroupOrder(otherGroup, layerIndex, topDown) : 0;
							if (comparison == 0)
							{
								comparison = otherGroup.Placed ? CompareSwimlanes(group, otherGroup, swimlanes, inheritedSwimlanes) : 0;
							}
							if (comparison == 0)
							{
								continue;
							}
							if (comparison < 0)
							{
								anchor = other;
								continue;
							}
							if (comparison > 0)
							{
								break;
							}
						}
					}
					if (anchor != null)
					{
						// The successor is taken before the move so the scan resumes where the old
						// position was; a group moved to the right is met again but skipped
						// because it is now placed.
						ListCell next = cell.Succ();
						row.RemoveCell(cell);
						row.InsertCellBefore(cell, anchor);
						cell = next;
						group.Placed = true;
						continue;
					}
					for (ListCell other = cell.Succ(); other != null; other = other.Succ())
					{
						if (other.Info is GroupNodeInfo)
						{
							GroupNodeInfo otherGroup = (GroupNodeInfo) other.Info;
							int comparison = otherGroup.Placed ? group.CompareGroupOrder(otherGroup, layerIndex, topDown) : 0;
							if (comparison == 0)
							{
								comparison = otherGroup.Placed ? CompareSwimlanes(group, otherGroup, swimlanes, inheritedSwimlanes) : 0;
							}
							if (comparison == 0)
							{
								continue;
							}
							if (comparison > 0)
							{
								anchor = other;
								continue;
							}
							if (comparison < 0)
							{
								break;
							}
						}
					}
					if (anchor != null)
					{
						ListCell next = cell.Succ();
						row.RemoveCell(cell);
						row.InsertCellAfter(cell, anchor);
						cell = next;
						group.Placed = true;
						continue;
					}
					group.Placed = true;
				}
			}
			cell = cell.Succ();
		}
		NodeList nodesWithoutLanes = new NodeList();
		YList groups = new YList();
		// Groups without lanes inherit those of the nearest group to their left that has lanes;
		// groups before the first such group wait in nodesWithoutLanes and take the first lanes
		// found. The entries go into inheritedSwimlanes, which GetSwimlanes consults later.
		for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
		{
			if (cell.Info is GroupNodeInfo)
			{
				GroupNodeInfo group = (GroupNodeInfo) cell.Info;
				groups.Add(group);
				SwimlaneDescriptor[] lanes = GetSwimlanes(group, swimlanes, inheritedSwimlanes);
				if (lanes == null)
				{
					if (lastLanes != null)
					{
						inheritedSwimlanes[group.RepresentativeNode] = lastLanes;
					}
					else
					{
						nodesWithoutLanes.Add(group.RepresentativeNode);
					}
				}
				else
				{
					lastLanes = lanes;
					if (!nodesWithoutLanes.IsEmpty())
					{
						INodeCursor cursor = nodesWithoutLanes.Nodes();
						while (cursor.Ok)
						{
							inheritedSwimlanes[cursor.Node] = lastLanes;
							cursor.Next();
						}
						nodesWithoutLanes.Clear();
					}
				}
			}
		}
		if (groups.Count > 1)
		{
			// Cumulative predecessors flow left to right, each group absorbing its left
			// neighbour's set, so a group ends with the predecessors of every group before it in
			// the row. Example: A with X, B with none, C with Y yield B with X and C with X and Y.
			// Successors flow right to left below in the same way.
			for (ListCell cell = groups.FirstCell.Succ(); cell != null; cell = cell.Succ())
			{
				GroupNodeInfo current = (GroupNodeInfo) cell.Info;
				GroupNodeInfo previous = (GroupNodeInfo) cell.Pred().Info;
				if (previous.CumulativePredecessorBits != null)
				{
					if (current.CumulativePredecessorBits == null)
					{
						current.CumulativePredecessorBits = (BitVector) previous.CumulativePredecessorBits.Clone();
						current.CumulativePredecessorGroups = new HashSet(previous.CumulativePredecessorGroups);
					}
					else
					{
						current.CumulativePredecessorBits.Or(previous.CumulativePredecessorBits);
						current.CumulativePredecessorGroups.AddAll(previous.CumulativePredecessorGroups);
					}
				}
			}
			for (ListCell cell = groups.LastCell; cell != null; cell = cell.Pred())
			{
				if (cell.Pred() == null)
				{
					break;
				}
				GroupNodeInfo previous = (GroupNodeInfo) cell.Pred().Info;
				GroupNodeInfo current = (GroupNodeInfo) cell.Info;
				if (current.CumulativeSuccessorBits != null)
				{
					if (previous.CumulativeSuccessorBits == null)
					{
						previous.CumulativeSuccessorBits = (BitVector) current.CumulativeSuccessorBits.Clone();
						previous.CumulativeSuccessorGroups = new HashSet(current.CumulativeSuccessorGroups);
					}
					else
					{
						previous.CumulativeSuccessorBits.Or(current.CumulativeSuccessorBits);
						previous.CumulativeSuccessorGroups.AddAll(current.CumulativeSuccessorGroups);
					}
				}
			}
		}
		// Numbering happens after all moves so OrderInLayer matches the final row order before
		// children are sorted.
		for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
		{
			object info = cell.Info;
			if (info is GroupNodeInfo)
			{
				GroupNodeInfo group = (GroupNodeInfo) info;
				group.OrderInLayer = order++;
				group.SortMembersInLayer(layerIndex, topDown, swimlanes, inheritedSwimlanes);
			}
		}
	}

	/// <summary>
	/// Returns -1 when this group must come first, 1 when the other must, and 0 when undecided.
	/// Cumulative reachability, indexed by sibling TopologicalIndex, is checked first, successor
	/// bits before predecessor bits. Failing that, groups extending beyond the layer decide: if
	/// this group's smallest successor order lies below the other's largest predecessor order, this
	/// goes first, and the mirror case gives 1. Example: a successor at order 2 against a
	/// predecessor at order 5 gives -1. The defaults -1 and Int32.MaxValue never win, so groups
	/// without such neighbours stay undecided.
	/// </summary>
	internal virtual int CompareGroupOrder(GroupNodeInfo other, int layerIndex, bool topDown)
	{
		if (CumulativeSuccessorBits != null && CumulativeSuccessorBits.Get(other.TopologicalIndex))
		{
			return -1;
		}
		if (other.CumulativeSuccessorBits != null && other.CumulativeSuccessorBits.Get(TopologicalIndex))
		{
			return 1;
		}
		if (CumulativePredecessorBits != null && CumulativePredecessorBits.Get(other.TopologicalIndex))
		{
			return 1;
		}
		if (other.CumulativePredecessorBits != null && other.CumulativePredecessorBits.Get(TopologicalIndex))
		{
			return -1;
		}
		int maxPredecessor = GetMaxPredecessorOrder(this, layerIndex, topDown);
		int otherMaxPredecessor = GetMaxPredecessorOrder(other, layerIndex, topDown);
		int minSuccessor = GetMinSuccessorOrder(this, layerIndex, topDown);
		int otherMinSuccessor = GetMinSuccessorOrder(other, layerIndex, topDown);

		if (minSuccessor < otherMaxPredecessor)
		{
			return -1;
		}
		else if (otherMinSuccessor < maxPredecessor)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// A group that itself extends beyond the layer answers with its own OrderInLayer; otherwise
	/// the largest order among its cumulative predecessors that extend beyond the layer, or -1 if
	/// none does.
	/// </summary>
	private static int GetMaxPredecessorOrder(GroupNodeInfo group, int layerIndex, bool topDown)
	{
		if (ExtendsBeyondLayer(group, layerIndex, topDown))
		{
			return group.OrderInLayer;
		}
		int maxOrder = -1;
		if (group.CumulativePredecessorGroups != null)
		{
			IToggleable iterator = group.CumulativePredecessorGroups.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				GroupNodeInfo predecessor = (GroupNodeInfo) iterator.GetValue();
				if (ExtendsBeyondLayer(predecessor, layerIndex, topDown))
				{
					maxOrder = Math.Max(maxOrder, predecessor.OrderInLayer);
				}
			}
		}
		return maxOrder;
	}

	/// <summary>
	/// Mirrors the predecessor helper: its own order if it extends beyond the layer, otherwise the
	/// smallest order among qualifying cumulative successors, or Int32.MaxValue if none.
	/// </summary>
	private static int GetMinSuccessorOrder(GroupNodeInfo group, int layerIndex, bool topDown)
	{
		if (ExtendsBeyondLayer(group, layerIndex, topDown))
		{
			return group.OrderInLayer;
		}
		int minOrder = Int32.MaxValue;
		if (group.CumulativeSuccessorGroups != null)
		{
			IToggleable iterator = group.CumulativeSuccessorGroups.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				GroupNodeInfo successor = (GroupNodeInfo) iterator.GetValue();
				if (ExtendsBeyondLayer(successor, layerIndex, topDown))
				{
					minOrder = Math.Min(minOrder, successor.OrderInLayer);
				}
			}
		}
		return minOrder;
	}

	/// <summary>
	/// Widens this group's layer span and border layers to cover those of every child group,
	/// working bottom-up so each child is widened before it is read. Spans only grow, a null on
	/// either side counts as unset, and node members leave the span unchanged here. This keeps
	/// every child span within its parent's, which PopulateLayerRows relies on when it indexes the
	/// parent's rows with child layers.
	/// </summary>
	internal virtual void PropagateLayerRange()
	{
		IToggleable iterator = members.GetForwardIterator();
		while (iterator.IsEnabled())
		{
			Object info = iterator.GetValue();
			if (info is GroupNodeInfo)
			{
				GroupNodeInfo child = (GroupNodeInfo) info;
				child.PropagateLayerRange();
				if (child.FirstLayer != null && (FirstLayer == null || child.FirstLayer.Index < FirstLayer.Index))
				{
					FirstLayer = child.FirstLayer;
				}
				if (child.FirstEdgeLayer != null && (FirstEdgeLayer == null || child.FirstEdgeLayer.Index < FirstEdgeLayer.Index))
				{
					FirstEdgeLayer = child.FirstEdgeLayer;
				}
				if (child.LastLayer != null && (LastLayer == null || child.LastLayer.Index > LastLayer.Index))
				{
					LastLayer = child.LastLayer;
				}
				if (child.LastEdgeLayer != null && (LastEdgeLayer == null || child.LastEdgeLayer.Index > LastEdgeLayer.Index))
				{
					LastEdgeLayer = child.LastEdgeLayer;
				}
			}
		}
	}

	/// <summary>
	/// Requires both span layers. Example: FirstLayer 3 and LastLayer 5 give three empty rows, with
	/// layer 4 at slot 1.
	/// </summary>
	internal virtual void AllocateLayerRows()
	{
		int firstIndex = FirstLayer.Index;
		int lastIndex = LastLayer.Index;
		LayerRows = new ScoredList[lastIndex - firstIndex + 1];
		for (int i = firstIndex; i <= lastIndex; i++)
		{
			LayerRows[i - firstIndex] = new ScoredList();
		}
	}

	/// <summary>
	/// Rebuilds the rows from the members in member order. A node is added to the row of its layer
	/// if it still belongs to a graph, the root names this group as its parent, and its layer lies
	/// in the span; other nodes are left out silently. A child group with a span is populated first
	/// and then added to every row of its span; a child without a span is omitted.
	/// </summary>
	internal virtual void PopulateLayerRows(ILayers layers, ILayoutDataProvider dataProvider, HierarchyRoot root)
	{
		if (FirstLayer != null && LastLayer != null)
		{
			int firstIndex = FirstLayer.Index;
			int lastIndex = LastLayer.Index;
			LayerRows = new ScoredList[lastIndex - firstIndex + 1];
			for (int j = firstIndex; j <= lastIndex; j++)
			{
				LayerRows[j - firstIndex] = new ScoredList();
			}

			IToggleable iterator = members.GetForwardIterator();
			while (iterator.IsEnabled())
			{
				object info = iterator.GetValue();
				if (info is Node)
				{
					Node node = (Node)info;
					if (node.Graph != null && root.GetParentGroup(node) == this)
					{
						int layer = dataProvider.GetNodeData(node).Layer;
						if (FirstLayer.Index <= layer && LastLayer.Index >= layer)
						{
							GetLayerRow(layer).Add(node);
						}
					}
				}
				else
				{
					GroupNodeInfo child = (GroupNodeInfo) info;
					if (child.FirstLayer != null && child.LastLayer != null)
					{
						child.PopulateLayerRows(layers, dataProvider, root);
						int childFirstIndex = child.FirstLayer.Index;
						int childLastIndex = child.LastLayer.Index;
						for (int i = childFirstIndex; i <= childLastIndex; i++)
						{
							GetLayerRow(i).Add(child);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Weights must be computed before sorting because PositionComparer reads each group's
	/// averageWeight; both weights and the comparer's lookups index by node.Index.
	/// </summary>
	internal virtual void SortLayer(int layerIndex, float[] weights, IDataProvider connectedNodes, ILayoutDataProvider dataProvider, bool topDown)
	{
		ComputeWeights(layerIndex, weights, connectedNodes, topDown);
		IComparer<object> comparer = new PositionComparer(weights);
		SortRecursively(layerIndex, comparer, dataProvider);
	}

	/// <summary>
	/// Sorts the row and each child group's row by the comparer, then moves the last node found of
	/// the leading dummy type to the front and the last found of the trailing type to the back, so
	/// those nodes frame the row whatever their weights.
	/// </summary>
	private void SortRecursively(int layerIndex, IComparer<object> comparer, ILayoutDataProvider dataProvider)
	{
		YList row = GetLayerRow(layerIndex);
		row.Sort(comparer);
		ListCell leadingCell = null, trailingCell = null;
		ListCell cell = row.FirstCell;
		while (cell != null)
		{
			if (cell.Info is GroupNodeInfo)
			{
				((GroupNodeInfo) cell.Info).SortRecursively(layerIndex, comparer, dataProvider);
			}
			else
			{
				Node node = (Node) cell.Info;
				int type = (int) dataProvider.GetNodeData(node).Type;
				if (type == LeadingDummyType)
				{
					leadingCell = cell;
				}
				else if (type == TrailingDummyType)
				{
					trailingCell = cell;
				}
			}
			cell = cell.Succ();
		}
		if (leadingCell != null && (object)leadingCell != (object)row.FirstCell)
		{
			row.RemoveCell(leadingCell);
			row.InsertCellBefore(leadingCell, row.FirstCell);
		}
		if (trailingCell != null && (object)trailingCell != (object)row.LastCell)
		{
			row.RemoveCell(trailingCell);
			row.InsertCellAfter(trailingCell, row.LastCell);
		}
	}

	/// <summary>
	/// No range check: a layer outside the span throws, and a group without rows fails on null.
	/// Example: with FirstLayer 3, layer 5 maps to LayerRows[2].
	/// </summary>
	internal virtual ScoredList GetLayerRow(int layerIndex)
	{
		return LayerRows[layerIndex - FirstLayer.Index];
	}

	/// <summary>
	/// Refills the sums and counts for one layer and derives averageWeight. Children are computed
	/// first, which also readies their own averageWeight for sorting; their sums are added unless
	/// this group has alternative bounds, in which case only leading and trailing dummy nodes
	/// count. A node flagged false by connectedNodes is unconnected; others add to the total and,
	/// with in-edges in topDown mode or out-edges otherwise, to the connected sums. A null
	/// connectedNodes treats every node as connected.
	/// </summary>
	private void ComputeWeights(int layerIndex, float[] weights, IDataProvider connectedNodes, bool topDown)
	{
		TotalWeightSum = 0f;
		UnconnectedWeightSum = 0f;
		ConnectedWeightSum = 0f;
		TotalCount = 0;
		UnconnectedCount = 0;
		ConnectedCount = 0;
		IToggleable iterator = GetLayerRow(layerIndex).GetForwardIterator();
		while (iterator.IsEnabled())
		{
			object info = iterator.GetValue();
			if (info is GroupNodeInfo)
			{
				GroupNodeInfo child = (GroupNodeInfo) info;
				child.ComputeWeights(layerIndex, weights, connectedNodes, topDown);
				if (HasAlternativeBounds)
				{
					continue;
				}
				ConnectedWeightSum += child.ConnectedWeightSum;
				ConnectedCount += child.ConnectedCount;
				UnconnectedWeightSum += child.UnconnectedWeightSum;
				UnconnectedCount += child.UnconnectedCount;
				TotalWeightSum += child.TotalWeightSum;
				TotalCount += child.TotalCount;
			}
			else
			{
				Node node = (Node) info;
				int type = (int) Context.layoutDataProvider.GetNodeData(node).Type;
				if (!HasAlternativeBounds || type == LeadingDummyType || type == TrailingDummyType)
				{
					if (connectedNodes != null && !connectedNodes.GetBool(node))
					{
						UnconnectedCount++;
						UnconnectedWeightSum += weights[node.Index];
					}
					else
					{
						if (topDown && node.InDegree > 0 || !topDown && node.OutDegree > 0)
						{
							ConnectedCount++;
							ConnectedWeightSum += weights[node.Index];
						}
						TotalCount++;
						TotalWeightSum += weights[node.Index];
					}
				}
			}
		}
		// The average prefers unconnected members, then connected, then all. Example: unconnected
		// weights 2 and 4 give 3 whatever the connected weights are; with nothing counted the
		// average is 0.
		if (UnconnectedCount > 0)
		{
			averageWeight = UnconnectedWeightSum / UnconnectedCount;
		}
		else if (ConnectedCount > 0)
		{
			averageWeight = ConnectedWeightSum / ConnectedCount;
		}
		else if (TotalCount > 0)
		{
			averageWeight = TotalWeightSum / TotalCount;
		}
		else
		{
			averageWeight = 0.0f;
		}
	}

	/// <summary>
	/// Inserts a GroupBegin node before and a GroupEnd node after each child group's content in the
	/// flat layer list, and at both ends of the child's row. insertionCell walks the layer list in
	/// step with the row: a node member advances it, border nodes go in before it, and the cell
	/// after this group's content is returned. Example: list n1, n2, n3 with row n1, G, n3 and G
	/// holding n2 becomes n1, b, n2, e, n3 and returns null. Layers outside the span return
	/// insertionCell unchanged.
	/// </summary>
	internal virtual ListCell InsertGroupBorders(ILayer layer, ListCell insertionCell, IItemFactory itemFactory, HierarchyRoot root)
	{
		if (FirstLayer != null && FirstLayer.Index <= layer.Index && LastLayer != null && LastLayer.Index >= layer.Index)
		{
			YList layerList = layer.List;
			YList row = GetLayerRow(layer.Index);
			bool needsBorders = true;
			// When this row already starts with a GroupBegin and ends with a GroupEnd node, no new
			// border nodes are made for the children; the recursion only advances insertionCell.
			if (row.Count > 1 && row.First is Node && row.Last is Node)
			{
				INodeData firstData = root.DataProvider.GetNodeData((Node) row.First);
				INodeData lastData = root.DataProvider.GetNodeData((Node) row.Last);
				if (firstData.Type == NodeDataType.GroupBegin && lastData.Type == NodeDataType.GroupEnd)
				{
					needsBorders = false;
				}
			}
			for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
			{
				Object info = cell.Info;
				if (info is GroupNodeInfo)
				{
					GroupNodeInfo child = (GroupNodeInfo) info;
					if (needsBorders)
					{
						Node beginNode = itemFactory.CreateGroupBorderNode(child.RepresentativeNode, layer, NodeDataType.GroupBegin);
						layerList.InsertBefore(beginNode, insertionCell);
						insertionCell = child.InsertGroupBorders(layer, insertionCell, itemFactory, root);
						Node endNode = itemFactory.CreateGroupBorderNode(child.RepresentativeNode, layer, NodeDataType.GroupEnd);
						// A null cell means the content ran to the end of the layer list, so the
						// end node is appended.
						if (insertionCell != null)
						{
							layerList.InsertBefore(endNode, insertionCell);
						}
						else
						{
							layerList.AddLast(endNode);
						}
						// Added to the child's row only after its recursion, so the child's own
						// check above still saw its row without them.
						child.GetLayerRow(layer.Index).AddFirst(beginNode);
						child.GetLayerRow(layer.Index).AddLast(endNode);
						root.SetGroupNode(beginNode, child);
						root.SetGroupNode(endNode, child);
					}
					else
					{
						insertionCell = child.InsertGroupBorders(layer, insertionCell, itemFactory, root);
					}
				}
				else
				{
					insertionCell = insertionCell.Succ();
				}
			}
			return insertionCell;
		}
		return insertionCell;
	}

	/// <summary>
	/// Drops GroupBegin and GroupEnd nodes from the members, from MemberSet and from every row,
	/// recursing into child groups. The flat layer lists and the root's group registrations are not
	/// changed here.
	/// </summary>
	public virtual void RemoveGroupBorders(ILayoutDataProvider dataProvider)
	{
		IToggleable iterator = members.GetForwardIterator();
		while (iterator.IsEnabled())
		{
			Object info = iterator.GetValue();
			if (info is Node)
			{
				Node node = (Node) info;
				INodeData nodeData = dataProvider.GetNodeData(node);
				if (nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd)
				{
					iterator.Toggle();
					MemberSet.Remove(info);
				}
			}
			else
			{
				((GroupNodeInfo) info).RemoveGroupBorders(dataProvider);
			}
		}
		if (LayerRows != null)
		{
			for (int i = 0; i < LayerRows.Length; i++)
			{
				YList row = LayerRows[i];
				for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
				{
					if (cell.Info is Node)
					{
						Node node = (Node) cell.Info;
						INodeData nodeData = dataProvider.GetNodeData(node);
						if (nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd)
						{
							row.RemoveCell(cell);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds this group's border to the packer when layer is its top border layer and topSide is
	/// set, or its bottom border layer and it is not. Child groups come first so their items exist;
	/// each is constrained against this group with weight 2 and its item kept for the bounds below.
	/// The begin node is remembered, the end node creates the item between the two, and proxies
	/// record weight 1 constraints for same-layer edges, as do recursive edge dummies, centre and
	/// normal nodes when recursive edges exist. The begin node must precede the end node.
	/// </summary>
	public virtual void AddLayerConstraints(FrontierPacker packer, ILayer layer, bool topSide, double offset)
	{
		ILayoutDataProvider dataProvider = Context.layoutDataProvider;
		LayoutGraph graph = Context.layoutGraph;
		bool hasHalos = NodeHalo.HasHalos(graph);
		ScoredList row = GetLayerRow(layer.Index);
		Node beginNode = null;
		YList childItems = new YList();
		for (ListCell cell = row.FirstCell; cell != null; cell = cell.Succ())
		{
			Object info = cell.Info;
			if (info is GroupNodeInfo)
			{
				GroupNodeInfo child = (GroupNodeInfo) info;
				child.AddLayerConstraints(packer, layer, topSide, offset);
				if (topSide && FirstEdgeLayer == layer)
				{
					packer.RecordConstraint(this, child, 2);
					childItems.Add(packer.GetItem(child));
				}
				else if (!topSide && LastEdgeLayer == layer)
				{
					packer.RecordConstraint(child, this, 2);
					childItems.Add(packer.GetItem(child));
				}
			}
			else
			{
				Node node = (Node) info;
				INodeData nodeData = dataProvider.GetNodeData(node);
				RecursiveEdgeStage recursiveStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
				bool hasRecursiveEdges = recursiveStage != null && recursiveStage.HasRecursiveEdges();
				if (topSide && FirstEdgeLayer == layer)
				{
					if (nodeData.Type == NodeDataType.GroupBegin)
					{
						beginNode = node;
						if (hasRecursiveEdges)
						{
							for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
							{
								Edge edge = (Edge) edgeCell.Info;
								IEdgeData edgeData = dataProvider.GetEdgeData(edge);
								Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
								if (recursiveStage.IsRecursiveDummyEdge(originalEdge) && !IsInSameGroup(edge.Source, edge.Target, dataProvider))
								{
									GroupNodeInfo span = recursiveStage.GetCommonGroupSpan(edge, edge.Source == node, dataProvider);
									packer.RecordConstraint(edge, span, 1);
								}
							}
						}
					}
					else if (nodeData.Type == NodeDataType.GroupEnd)
					{
						// The item spans horizontally from the right edge of the begin node to the
						// left side of the end node, widened by the halo when halos are in use.
						double left = graph.GetX(beginNode) + graph.GetWidth(beginNode);
						double right = graph.GetX(node);
						Node groupNode = nodeData.AssociatedNode;
						Insets insets = Context.GetGroupInsets(groupNode);
						double distance = ComputeBorderDistance(groupNode, dataProvider, topSide);
						NodeHalo halo = GroupHierarchy.GetGroupNodeHalo(nodeData, dataProvider);
						FrontierPacker.LabelItem item =
							hasHalos ?
							packer.AddItemCore(this, 0.0, distance, insets.Top, halo.Top, 0.0, left - halo.left, !topSide, right + halo.right, !topSide, false, 0.0) :
							packer.AddItemFixed(this, 0.0, distance, insets.Top, left, !topSide, right, !topSide);
						// maxBound becomes the lowest of the border nodes' y plus offset, the top
						// border line over the span minus the top inset, and each child's maxBound
						// minus the larger of its leftSpacing and the inset. Example: y 100 and
						// offset 5 give 105, a line value of 90 with inset 10 gives 80, a child at
						// 70 with spacing 15 gives 55, so maxBound is 55.
						item.maxBound = Math.Min(graph.GetY(beginNode), graph.GetY(node)) + offset;
						item.maxBound = Math.Min(item.maxBound, packer.TopBorderLine().GetMinValue(left, right) - insets.Top);
						for (ListCell itemCell = childItems.FirstCell; itemCell != null; itemCell = itemCell.Succ())
						{
							FrontierPacker.LabelItem childItem = (FrontierPacker.LabelItem) itemCell.Info;
							double bound = childItem.maxBound - Math.Max(childItem.leftSpacing, insets.Top);
							item.maxBound = Math.Min(item.maxBound, bound);
						}
						if (hasRecursiveEdges)
						{
							for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
							{
								Edge edge = (Edge) edgeCell.Info;
								IEdgeData edgeData = dataProvider.GetEdgeData(edge);
								Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
								if (recursiveStage.IsRecursiveDummyEdge(originalEdge) && !IsInSameGroup(edge.Source, edge.Target, dataProvider))
								{
									GroupNodeInfo span = recursiveStage.GetCommonGroupSpan(edge, edge.Source == node, dataProvider);
									packer.RecordConstraint(edge, span, 1);
								}
							}
						}
					}
					else if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup || nodeData.Type == NodeDataType.ProxyForContentEdgeAtGroup)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							IEdgeData edgeData = dataProvider.GetEdgeData(edge);
							Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
							if (hasRecursiveEdges && recursiveStage.IsRecursiveDummyEdge(originalEdge))
							{
								if (!IsInSameGroup(edge.Source, edge.Target, dataProvider))
								{
									GroupNodeInfo span = recursiveStage.GetCommonGroupSpan(edge, edge.Source == node, dataProvider);
									packer.RecordConstraint(edge, span, 1);
								}
							}
							else
							{
								packer.RecordConstraint(edge, this, 1);
							}
						}
					}
					else if (nodeData.Type == NodeDataType.RecursiveEdgeDummy && hasRecursiveEdges)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							Node opposite = edge.Opposite(node);
							INodeData oppositeData = dataProvider.GetNodeData(opposite);
							IEdgeData edgeData = dataProvider.GetEdgeData(edge);
							Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
							if (recursiveStage.IsRecursiveDummyEdge(originalEdge))
							{
								// Reads as (style not 4 and opposite not Normal) or opposite in
								// another group: such edges get group constraints; otherwise, with
								// style 4, the edge is ordered against the opposite node's group.
								if (recursiveStage.GetEdgeStyle(originalEdge) != 4 && oppositeData.Type != NodeDataType.Normal || oppositeData.GroupNode != nodeData.GroupNode)
								{
									AddEdgeGroupConstraints(packer, dataProvider, recursiveStage, edge, true);
								}
								else if (recursiveStage.GetEdgeStyle(originalEdge) == 4)
								{
									GroupNodeInfo oppositeGroup = Context.GetGroupInfo(oppositeData.GroupNode);
									packer.RecordConstraint(oppositeGroup, edge, 1);
								}
							}
						}
					}
					else if (nodeData.Type == NodeDataType.SameLayerCenterNode && hasRecursiveEdges)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							Node opposite = edge.Opposite(node);
							if (dataProvider.GetNodeData(opposite).Type == NodeDataType.RecursiveEdgeDummy)
							{
								AddEdgeGroupConstraints(packer, dataProvider, recursiveStage, edge, true);
							}
						}
					}
					else if (nodeData.Type == NodeDataType.Normal && hasRecursiveEdges)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							IEdgeData edgeData = dataProvider.GetEdgeData(edge);
							Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
							if (recursiveStage.IsRecursiveDummyEdge(originalEdge))
							{
								Node opposite = edge.Opposite(node);
								INodeData oppositeData = dataProvider.GetNodeData(opposite);
								if (oppositeData.Type != NodeDataType.RecursiveEdgeDummy || oppositeData.GroupNode != nodeData.GroupNode)
								{
									AddEdgeGroupConstraints(packer, dataProvider, recursiveStage, edge, true);
								}
							}
						}
					}
				}
				else if (!topSide && LastEdgeLayer == layer)
				{
					// The bottom side mirrors the top side with the argument order of each
					// RecordConstraint reversed and minBound in place of maxBound.
					if (nodeData.Type == NodeDataType.GroupBegin)
					{
						beginNode = node;
						if (hasRecursiveEdges)
						{
							for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
							{
								Edge edge = (Edge) edgeCell.Info;
								IEdgeData edgeData = dataProvider.GetEdgeData(edge);
								Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
								if (recursiveStage.IsRecursiveDummyEdge(originalEdge) && !IsInSameGroup(edge.Source, edge.Target, dataProvider))
								{
									GroupNodeInfo span = recursiveStage.GetCommonGroupSpan(edge, edge.Source == node, dataProvider);
									packer.RecordConstraint(span, edge, 1);
								}
							}
						}
					}
					else if (nodeData.Type == NodeDataType.GroupEnd)
					{
						double left = graph.GetX(beginNode) + graph.GetWidth(beginNode);
						double right = graph.GetX(node);
						Node groupNode = nodeData.AssociatedNode;
						Insets insets = Context.GetGroupInsets(groupNode);
						double distance = ComputeBorderDistance(groupNode, dataProvider, topSide);
						NodeHalo halo = GroupHierarchy.GetGroupNodeHalo(nodeData, dataProvider);
						FrontierPacker.LabelItem item = hasHalos ? packer.AddItemCore(this, 0.0, insets.bottom, distance, 0.0, halo.bottom, left - halo.left, !topSide, right + halo.right, !topSide, false, 0.0) : packer.AddItemFixed(this, 0.0, insets.bottom, distance, left, !topSide, right, !topSide);
						IDataProvider minimumSizeProvider = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
						if (minimumSizeProvider != null)
						{
							YDimension minimumSize = (YDimension) minimumSizeProvider.Get(RepresentativeNode);
							if (minimumSize != null)
							{
								// Example: BaseGroupHeight 200 with minimum height 50 gives 250; a
								// bottom line of 260 plus inset 10 raises it to 270; a child at
								// 240 plus max(spacing 5, inset 10) gives 250, so minBound stays
								// 270.
								item.minBound = BaseGroupHeight + minimumSize.HeightValue;
							}
							else
							{
								item.minBound = BaseGroupHeight;
							}
						}
						else
						{
							item.minBound = BaseGroupHeight;
						}
						item.minBound = Math.Max(item.minBound, packer.BottomBorderLine().GetMaxValue(left, right) + insets.bottom);
						for (ListCell itemCell = childItems.FirstCell; itemCell != null; itemCell = itemCell.Succ())
						{
							FrontierPacker.LabelItem childItem = (FrontierPacker.LabelItem) itemCell.Info;
							double bound = childItem.minBound + Math.Max(childItem.rightSpacing, insets.bottom);
							item.minBound = Math.Max(item.minBound, bound);
						}
						if (hasRecursiveEdges)
						{
							for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
							{
								Edge edge = (Edge) edgeCell.Info;
								IEdgeData edgeData = dataProvider.GetEdgeData(edge);
								Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
								if (recursiveStage.IsRecursiveDummyEdge(originalEdge) && !IsInSameGroup(edge.Source, edge.Target, dataProvider))
								{
									GroupNodeInfo span = recursiveStage.GetCommonGroupSpan(edge, edge.Source == node, dataProvider);
									packer.RecordConstraint(span, edge, 1);
								}
							}
						}
					}
					else if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup || nodeData.Type == NodeDataType.ProxyForContentEdgeAtGroup)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							IEdgeData edgeData = dataProvider.GetEdgeData(edge);
							Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
							if (hasRecursiveEdges && recursiveStage.IsRecursiveDummyEdge(originalEdge))
							{
								if (!IsInSameGroup(edge.Source, edge.Target, dataProvider))
								{
									GroupNodeInfo span = recursiveStage.GetCommonGroupSpan(edge, edge.Source == node, dataProvider);
									packer.RecordConstraint(span, edge, 1);
								}
							}
							else
							{
								packer.RecordConstraint(this, edge, 1);
							}
						}
					}
					else if (nodeData.Type == NodeDataType.RecursiveEdgeDummy && hasRecursiveEdges)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							Node opposite = edge.Opposite(node);
							INodeData oppositeData = dataProvider.GetNodeData(opposite);
							IEdgeData edgeData = dataProvider.GetEdgeData(edge);
							Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
							if (recursiveStage.IsRecursiveDummyEdge(originalEdge))
							{
								if (recursiveStage.GetEdgeStyle(originalEdge) != 4 && oppositeData.Type != NodeDataType.Normal || oppositeData.GroupNode != nodeData.GroupNode)
								{
									AddEdgeGroupConstraints(packer, dataProvider, recursiveStage, edge, false);
								}
								else if (recursiveStage.GetEdgeStyle(originalEdge) == 4)
								{
									GroupNodeInfo oppositeGroup = Context.GetGroupInfo(oppositeData.GroupNode);
									packer.RecordConstraint(edge, oppositeGroup, 1);
								}
							}
						}
					}
					else if (nodeData.Type == NodeDataType.SameLayerCenterNode && hasRecursiveEdges)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							Node opposite = edge.Opposite(node);
							if (dataProvider.GetNodeData(opposite).Type == NodeDataType.RecursiveEdgeDummy)
							{
								AddEdgeGroupConstraints(packer, dataProvider, recursiveStage, edge, false);
							}
						}
					}
					else if (nodeData.Type == NodeDataType.Normal && hasRecursiveEdges)
					{
						for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
						{
							Edge edge = (Edge) edgeCell.Info;
							IEdgeData edgeData = dataProvider.GetEdgeData(edge);
							Edge originalEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
							if (recursiveStage.IsRecursiveDummyEdge(originalEdge))
							{
								Node opposite = edge.Opposite(node);
								INodeData oppositeData = dataProvider.GetNodeData(opposite);
								if (oppositeData.Type != NodeDataType.RecursiveEdgeDummy || oppositeData.GroupNode != nodeData.GroupNode)
								{
									AddEdgeGroupConstraints(packer, dataProvider, recursiveStage, edge, false);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// For an edge whose ends lie in different groups, orders the edge against the common group
	/// spans of both ends and, the other way round, against each span's parent; topSide picks which
	/// side of each pair the edge takes. Edges within one group record nothing.
	/// </summary>
	private void AddEdgeGroupConstraints(FrontierPacker packer, ILayoutDataProvider dataProvider, RecursiveEdgeStage recursiveStage, Edge edge, bool topSide)
	{
		if (!IsInSameGroup(edge.Source, edge.Target, dataProvider))
		{
			GroupNodeInfo sourceSpan = recursiveStage.GetCommonGroupSpan(edge, true, dataProvider);
			GroupNodeInfo targetSpan = recursiveStage.GetCommonGroupSpan(edge, false, dataProvider);
			if (topSide)
			{
				packer.RecordConstraint(edge, sourceSpan, 1);
				packer.RecordConstraint(edge, targetSpan, 1);
			}
			else
			{
				packer.RecordConstraint(sourceSpan, edge, 1);
				packer.RecordConstraint(targetSpan, edge, 1);
			}
			if (sourceSpan != null)
			{
				GroupNodeInfo sourceParent = sourceSpan.Parent;
				if (topSide)
				{
					packer.RecordConstraint(sourceParent, edge, 1);
				}
				else
				{
					packer.RecordConstraint(edge, sourceParent, 1);
				}
			}
			if (targetSpan != null)
			{
				GroupNodeInfo targetParent = targetSpan.Parent;
				if (topSide)
				{
					packer.RecordConstraint(targetParent, edge, 1);
				}
				else
				{
					packer.RecordConstraint(edge, targetParent, 1);
				}
			}
		}
	}

	/// <summary>
	/// Two ends count as different when one is a proxy or border node of a group that contains the
	/// other; otherwise the groups of both ends' GroupNode are compared. GroupNodeInfo does not
	/// override Equals, so this compares references.
	/// </summary>
	private bool IsInSameGroup(Node source, Node target, ILayoutDataProvider dataProvider)
	{
		INodeData sourceData = dataProvider.GetNodeData(source);
		if (sourceData.Type == NodeDataType.ProxyForEdgeAtGroup || sourceData.Type == NodeDataType.GroupBegin || sourceData.Type == NodeDataType.GroupEnd)
		{
			if (Context.IsDescendantOf(target, sourceData.GroupNode))
			{
				return false;
			}
		}
		INodeData targetData = dataProvider.GetNodeData(target);
		if (targetData.Type == NodeDataType.ProxyForEdgeAtGroup || targetData.Type == NodeDataType.GroupBegin || targetData.Type == NodeDataType.GroupEnd)
		{
			if (Context.IsDescendantOf(source, targetData.GroupNode))
			{
				return false;
			}
		}
		GroupNodeInfo sourceGroup = Context.GetGroupInfo(dataProvider.GetNodeData(source).GroupNode);
		GroupNodeInfo targetGroup = Context.GetGroupInfo(dataProvider.GetNodeData(target).GroupNode);
		return sourceGroup.Equals(targetGroup);
	}

	/// <summary>
	/// Returns the larger of the group descriptor's minimum distance, 0 without a descriptor, and
	/// the context's minimum distance. With group order kept, it is raised to the minimum segment
	/// lengths of same-layer edges at proxies in the border row of the requested side: the first
	/// segment when the proxy is the source of an unreversed edge or the target of a reversed one,
	/// else the last. Example: descriptor 5, context 10 and a first segment of 15 give 15.
	/// </summary>
	private double ComputeBorderDistance(Node groupNode, ILayoutDataProvider dataProvider, bool topSide)
	{
		NodeLayoutDescriptor descriptor = dataProvider.GetNodeData(groupNode).NodeLayoutDescriptor;
		double distance = Math.Max((descriptor != null) ? descriptor.MinimumDistance : 0.0, Context.GetMinimumDistance());
		double extraDistance;
		if (Context.GetKeepGroupOrder())
		{
			extraDistance = 0.0;
			IToggleable iterator = GetLayerRow(topSide ? FirstEdgeLayer.Index : LastEdgeLayer.Index).GetForwardIterator();
			while (iterator.IsEnabled())
			{
				object info = iterator.GetValue();
				if (info is Node)
				{
					Node node = (Node) info;
					INodeData nodeData = dataProvider.GetNodeData(node);
					if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup)
					{
						ListCell cell = nodeData.FirstSameLayerEdgeCell;
						while (cell != null)
						{
							Edge edge = (Edge) cell.Info;
							IEdgeData edgeData = dataProvider.GetEdgeData(edge);
							EdgeLayoutDescriptor edgeDescriptor = edgeData.EdgeLayoutDescriptor;
							// Only edges on the requested side count: upper edges for the top
							// border, lower ones for the bottom.
							if (edgeData.UpperSameLayerEdge == topSide)
							{
								if (node == edge.Source != edgeData.Reversed)
								{
									distance = Math.Max(distance, edgeDescriptor.MinimumFirstSegmentLength);
								}
								else
								{
									distance = Math.Max(distance, edgeDescriptor.MinimumLastSegmentLength);
								}
							}
							cell = cell.Succ();
						}
					}
				}
			}
		}
		else
		{
			extraDistance = 0.0;
		}
		return Math.Max(distance, extraDistance);
	}

	public virtual System.Collections.Generic.ICollection<object> GetMemberCollection()
	{
		return members;
	}

	/// <summary>
	/// Orders nodes by weights[node.Index] and groups by the averageWeight from their last
	/// ComputeWeights, ascending; equal keys compare as 0.
	/// </summary>
	private sealed class PositionComparer : IComparer<object>
	{
		private readonly float[] weights;

		public PositionComparer(float[] weights)
		{
			this.weights = weights;
		}

		public int Compare(object edge1, object edge2)
		{
			float first = ((edge1 is GroupNodeInfo) ? ((GroupNodeInfo) edge1).averageWeight : this.weights[((Node) edge1).Index]);
			float second = ((edge2 is GroupNodeInfo) ? ((GroupNodeInfo) edge2).averageWeight : this.weights[((Node) edge2).Index]);
			if (first < second)
			{
				return -1;
			}
			if (first > second)
			{
				return 1;
			}
			return 0;
		}
	}
}
