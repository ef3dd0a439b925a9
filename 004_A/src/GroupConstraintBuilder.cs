/*
 * Turns the current drawing of selected groups into layer and sequence constraints, so that an
 * incremental hierarchic layout keeps the arrangement inside those groups. ApplyConstraints visits
 * every group that carries a group hint or alternative bounds. For each one, ConstrainGroup
 * collects the group's descendants and derives layers from their current vertical extents. It then
 * chains consecutive nodes with layer constraints and orders nodes and nested groups within each
 * layer with sequence edges. All constraints go through one SequenceConstraintFactory held in a
 * field, which reuses the graph's existing constraint providers or installs its own, and Unprepare
 * must run before ApplyConstraints can run again.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

internal class GroupConstraintBuilder
{
	/// <summary>
	/// These values are compared with IncrementalHint.HintType(); NoHintType marks a node without a
	/// usable hint.
	/// </summary>
	private const sbyte LayerHintType = 1;

	private const sbyte GroupHintType = 2;

	private const sbyte NoHintType = -1;

	/// <summary>
	/// Sizing settings are copied only from an AsIsLayerer. Otherwise the field defaults (scale 1,
	/// halo 0, minimum 0, no maximum) make GetTop and GetBottom return the node's own top and
	/// bottom.
	/// </summary>
	internal GroupConstraintBuilder(ILayerer layerer)
	{
		AsIsLayerer asIsLayerer = layerer as AsIsLayerer;
		if (asIsLayerer != null)
		{
			this.minimumNodeSize = asIsLayerer.MinimumNodeSize;
			this.maximumNodeSize = asIsLayerer.MaximumNodeSize;
			this.nodeHalo = asIsLayerer.NodeHalo;
			this.nodeScalingFactor = asIsLayerer.NodeScalingFactor;
		}
	}

	public virtual void ApplyConstraints(LayoutGraph graph, HierarchicLayoutCore.IncrementalHintProvider hints)
	{
		// Without hints or without groups nothing happens, so no factory exists and Unprepare has
		// nothing to release.
		if (hints != null && GroupingSupport.IsGrouped(graph))
		{
			// A second call without Unprepare in between throws rather than drop a factory whose
			// additions could then never be removed.
			if (this.constraintFactory != null)
			{
				throw new Exception("Found existing constraint factory. Call unprepare to dispose it");
			}
			this.constraintFactory = new GroupConstraintBuilder.SequenceConstraintFactory(graph);
			GroupingSupport groupingSupport = new GroupingSupport(graph);
			IDataProvider alternativeBounds = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				// A group is constrained when its own hint is a group hint or when alternative
				// bounds are set for it.
				if (groupingSupport.IsGroupNode(node) && (this.GetHintType(node, hints, groupingSupport) == GroupHintType || (alternativeBounds != null && alternativeBounds.Get(node) != null)))
				{
					this.ConstrainGroup(node, graph, groupingSupport, hints);
				}
				nodeCursor.Next();
			}
			groupingSupport.Dispose();
		}
	}

	public virtual void Unprepare()
	{
		if (this.constraintFactory != null)
		{
			this.constraintFactory.Release();
			this.constraintFactory = null;
		}
	}

	/// <summary>
	/// Values that are not an IncrementalHint count as no hint. A group hint found on a non-group
	/// node is demoted to NoHintType.
	/// </summary>
	private sbyte GetHintType(Node node, IDataProvider hints, GroupingSupport groupingSupport)
	{
		if (hints != null && hints.Get(node) is HierarchicLayoutCore.IncrementalHint)
		{
			sbyte hintType = (sbyte)((HierarchicLayoutCore.IncrementalHint)hints.Get(node)).HintType();
			if (hintType == GroupHintType && !groupingSupport.IsGroupNode(node))
			{
				hintType = NoHintType;
			}
			return hintType;
		}
		return NoHintType;
	}

	/// <summary>
	/// Groups are sorted first and get layer -1; non-groups are sorted by top and swept. A node
	/// opens a new layer only when its top lies below the running bottom of the current layer;
	/// otherwise it joins that layer and may extend the bottom. Example: extents [0,30], [10,40],
	/// [50,80] give layer 0 with bottom stretched to 40, then layer 1 for the third, and 2 is
	/// returned.
	/// </summary>
	private int AssignLayers(Node[] nodes, LayoutGraph graph, INodeMap layerMap, GroupingSupport groupingSupport)
	{
		ArrayUtilities.SortArrayWithComparer(nodes, new GroupConstraintBuilder.GroupFirstComparer(this, groupingSupport, graph));
		int firstNonGroup = GroupConstraintBuilder.FirstNonGroupIndex(nodes, groupingSupport);
		for (int i = 0; i < firstNonGroup; i++)
		{
			layerMap.SetInt(nodes[i], -1);
		}
		int layer = 0;
		// At least one non-group must be present; CollectDescendants ensures this by returning
		// null when it kept only groups.
		double layerBottom = this.GetBottom(graph, nodes[firstNonGroup]);
		layerMap.SetInt(nodes[firstNonGroup], 0);
		for (int j = firstNonGroup + 1; j < nodes.Length; j++)
		{
			Node node = nodes[j];
			double nodeTop = this.GetTop(graph, node);
			double nodeBottom = this.GetBottom(graph, node);
			if (nodeTop > layerBottom)
			{
				layer++;
				layerBottom = nodeBottom;
			}
			else if (nodeBottom > layerBottom)
			{
				layerBottom = nodeBottom;
			}
			layerMap.SetInt(node, layer);
		}
		return layer + 1;
	}

	/// <summary>
	/// The box height is twice the halo plus the scaled height, clamped to the minimum and maximum,
	/// and centered on the node's vertical center. Example: Y 100, height 40, halo 5, scale 1 give
	/// 50, so top 95 and, in GetBottom, bottom 145.
	/// </summary>
	private double GetTop(LayoutGraph graph, Node node)
	{
		INodeLayout nodeLayout = graph.GetNodeLayout(node);
		double size = Math.Max(this.minimumNodeSize, Math.Min(this.maximumNodeSize, this.nodeHalo * 2.0 + nodeLayout.Height * this.nodeScalingFactor));
		return nodeLayout.Y + 0.5 * (nodeLayout.Height - size);
	}

	private double GetBottom(LayoutGraph graph, Node node)
	{
		INodeLayout nodeLayout = graph.GetNodeLayout(node);
		double size = Math.Max(this.minimumNodeSize, Math.Min(this.maximumNodeSize, this.nodeHalo * 2.0 + nodeLayout.Height * this.nodeScalingFactor));
		return nodeLayout.Y + 0.5 * (nodeLayout.Height + size);
	}

	/// <summary>
	/// Falls back to the node itself when there is no id provider or no id for this node, so the
	/// same node always maps to the same key.
	/// </summary>
	private object GetId(Node node, IDataProvider ids)
	{
		if (ids != null && ids.Get(node) != null)
		{
			return ids.Get(node);
		}
		return node;
	}

	/// <summary>
	/// Walks everything below the group. Nested groups without a group hint are kept and entered;
	/// group-hinted ones are neither kept nor entered, since they are constrained on their own.
	/// Leaves are kept only with no hint or a layer hint. Returns null when no leaf was kept.
	/// </summary>
	private Node[] CollectDescendants(Node group, GroupingSupport groupingSupport, HierarchicLayoutCore.IncrementalHintProvider hints)
	{
		NodeList result = new NodeList();
		NodeList pending = new NodeList(groupingSupport.GetChildren(group));
		int groupCount = 0;
		while (!pending.IsEmpty())
		{
			Node node = pending.PopNode();
			sbyte hintType = this.GetHintType(node, hints, groupingSupport);
			if (groupingSupport.IsGroupNode(node))
			{
				if (hintType != GroupHintType)
				{
					pending.AddAll(groupingSupport.GetChildren(node));
					result.Add(node);
					groupCount++;
				}
			}
			else if (hintType == NoHintType || hintType == LayerHintType)
			{
				result.Add(node);
			}
		}
		if (result.Count == groupCount)
		{
			return null;
		}
		return result.ToNodeArray();
	}

	/// <summary>
	/// A null node on either side counts as a different layer.
	/// </summary>
	private bool IsSameLayer(Node first, Node second, IDataProvider layers)
	{
		return first != null && second != null && layers.GetInt(first) == layers.GetInt(second);
	}

	/// <summary>
	/// Expects groups sorted before non-groups; returns nodes.Length when there is no non-group.
	/// </summary>
	private static int FirstNonGroupIndex(Node[] nodes, GroupingSupport groupingSupport)
	{
		int i;
		for (i = 0; i < nodes.Length; i++)
		{
			if (!groupingSupport.IsGroupNode(nodes[i]))
			{
				return i;
			}
		}
		return nodes.Length;
	}

	private void ConstrainGroup(Node group, LayoutGraph graph, GroupingSupport groupingSupport, HierarchicLayoutCore.IncrementalHintProvider hints)
	{
		Node[] nodes = this.CollectDescendants(group, groupingSupport, hints);
		if (nodes != null && nodes.Length != 0)
		{
			INodeMap layerMap = Maps.CreateHashedNodeMap();
			int layerCount = this.AssignLayers(nodes, graph, layerMap, groupingSupport);
			IDataProvider ids = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			// Sorting by layer puts groups (layer -1) first again, then the non-groups layer by
			// layer, so firstNonGroup still splits the array correctly.
			ArrayUtilities.SortArrayWithComparer(nodes, new GroupConstraintBuilder.NodeIndexComparer(layerMap));
			int firstNonGroup = GroupConstraintBuilder.FirstNonGroupIndex(nodes, groupingSupport);
			// Each non-group is tied to its predecessor: AddAboveConstraint when the layer index
			// changes, AddBelowConstraint when both share a layer.
			for (int i = firstNonGroup + 1; i < nodes.Length; i++)
			{
				object nodeId = this.GetId(nodes[i], ids);
				if (!this.IsSameLayer(nodes[i - 1], nodes[i], layerMap))
				{
					this.constraintFactory.AddAboveConstraint(this.GetId(nodes[i - 1], ids), nodeId);
				}
				else
				{
					this.constraintFactory.AddBelowConstraint(this.GetId(nodes[i - 1], ids), nodeId);
				}
			}
			// Each collected nested group gets a range covering the layers and the smallest left x
			// of the leaves inside it.
			INodeMap groupRanges = Maps.CreateHashedNodeMap();
			for (int j = 0; j < firstNonGroup; j++)
			{
				groupRanges.Set(nodes[j], new GroupConstraintBuilder.GroupRange(nodes[j], this.GetId(nodes[j], ids)));
			}
			for (int k = firstNonGroup; k < nodes.Length; k++)
			{
				int layer = layerMap.GetInt(nodes[k]);
				double x = graph.GetX(nodes[k]);
				// Climbs from the leaf up to, but not including, the constrained group. Every
				// group passed was collected, because group-hinted groups are never entered, so
				// the range lookup always succeeds.
				for (Node parent = groupingSupport.GetParent(nodes[k]); parent != group; parent = groupingSupport.GetParent(parent))
				{
					GroupConstraintBuilder.GroupRange range = (GroupConstraintBuilder.GroupRange)groupRanges.Get(parent);
					range.AddIndex(layer);
					range.AddX(x);
				}
			}
			// Depths break ties in x so that an enclosing group sorts before its contents.
			INodeMap depths = Maps.CreateHashedNodeMap();
			GroupConstraintBuilder.AssignDepths(group, groupingSupport, depths);
			// Holds, per layer, the last node or group met in the left-to-right sweep below.
			Node[] lastInLayer = new Node[layerCount];
			// Leaves are ordered by center x and groups by the smallest left x of their leaves. A
			// nested group with no leaf keeps minimum index above maximum, so its layer loop below
			// is empty.
			ArrayUtilities.SortArrayWithComparer(nodes, new GroupConstraintBuilder.CenterXComparer(groupingSupport, groupRanges, graph, depths));
			for (int l = 0; l < nodes.Length; l++)
			{
				if (groupingSupport.IsGroupNode(nodes[l]))
				{
					GroupConstraintBuilder.GroupRange range = (GroupConstraintBuilder.GroupRange)groupRanges.Get(nodes[l]);
					// A group occupies every layer from its lowest to its highest leaf layer. In
					// each of them it follows the previous item unless one contains the other, and
					// then becomes the last item there, so later items in those layers come after
					// the whole group.
					for (int m = range.GetMinIndex(); m <= range.GetMaxIndex(); m++)
					{
						Node previous = lastInLayer[m];
						if (previous != null && !GroupConstraintBuilder.IsNested(previous, nodes[l], groupingSupport))
						{
							object previousId = this.GetId(previous, ids);
							this.constraintFactory.AddSequenceEdge(previousId, range.GetKey());
						}
						lastInLayer[m] = range.GetGroupNode();
					}
				}
				else if (this.GetHintType(nodes[l], hints, groupingSupport) != LayerHintType)
				{
					int layer = layerMap.GetInt(nodes[l]);
					Node previous = lastInLayer[layer];
					if (previous != null && !GroupConstraintBuilder.IsNested(previous, nodes[l], groupingSupport))
					{
						object nodeId = this.GetId(nodes[l], ids);
						object previousId = this.GetId(previous, ids);
						this.constraintFactory.AddSequenceEdge(previousId, nodeId);
					}
					lastInLayer[layer] = nodes[l];
				}
			}
			IDataProvider alternativeBounds = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			// Without alternative bounds, every leaf that lacks a layer hint receives one, fixing
			// the layers derived above.
			if (alternativeBounds == null || alternativeBounds.Get(group) == null)
			{
				for (int n = 0; n < nodes.Length; n++)
				{
					if (!groupingSupport.IsGroupNode(nodes[n]) && this.GetHintType(nodes[n], hints, groupingSupport) != LayerHintType)
					{
						hints.SetHint(nodes[n], HierarchicLayoutCore.IncrementalHint.LayerHint);
					}
				}
			}
		}
	}

	/// <summary>
	/// Pairs where one contains the other get no sequence edge, since a group cannot be ordered
	/// beside its own content.
	/// </summary>
	private static bool IsNested(Node first, Node second, GroupingSupport groupingSupport)
	{
		return GroupConstraintBuilder.IsAncestor(first, second, groupingSupport) || GroupConstraintBuilder.IsAncestor(second, first, groupingSupport);
	}

	/// <summary>
	/// Tests whether group lies on node's parent chain; a non-group is never an ancestor.
	/// </summary>
	private static bool IsAncestor(Node node, Node group, GroupingSupport groupingSupport)
	{
		if (!groupingSupport.IsGroupNode(group))
		{
			return false;
		}
		for (Node parent = groupingSupport.GetParent(node); parent != null; parent = groupingSupport.GetParent(parent))
		{
			if (parent == group)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gives the group depth 0 and each descendant one more than its parent. A parent's depth is
	/// always set before its children are pushed, so the lookup finds it.
	/// </summary>
	private static void AssignDepths(Node group, GroupingSupport groupingSupport, INodeMap depths)
	{
		depths.SetInt(group, 0);
		NodeList pending = new NodeList(groupingSupport.GetChildren(group));
		while (!pending.IsEmpty())
		{
			Node node = pending.PopNode();
			Node parent = groupingSupport.GetParent(node);
			depths.SetInt(node, depths.GetInt(parent) + 1);
			if (groupingSupport.IsGroupNode(node))
			{
				pending.AddAll(groupingSupport.GetChildren(node));
			}
		}
	}

	/// <summary>
	/// Non-null from an ApplyConstraints call on a grouped graph until Unprepare.
	/// </summary>
	private GroupConstraintBuilder.SequenceConstraintFactory constraintFactory;

	private double nodeScalingFactor = 1.0;

	private double minimumNodeSize;

	private double maximumNodeSize = double.MaxValue;

	private double nodeHalo;

	/// <summary>
	/// Groups come before non-groups, non-groups are ordered by top, and groups compare equal to
	/// each other.
	/// </summary>
	private sealed class GroupFirstComparer : IComparer<object>
	{
		public GroupFirstComparer(GroupConstraintBuilder builder, GroupingSupport groupingSupport, LayoutGraph graph)
		{
			this.builder = builder;
			this.groupingSupport = groupingSupport;
			this.graph = graph;
		}

		public int Compare(object edge1, object edge2)
		{
			bool firstIsGroup = this.groupingSupport.IsGroupNode((Node)edge1);
			bool secondIsGroup = this.groupingSupport.IsGroupNode((Node)edge2);
			if (firstIsGroup && !secondIsGroup)
			{
				return -1;
			}
			if (secondIsGroup && !firstIsGroup)
			{
				return 1;
			}
			if (!firstIsGroup)
			{
				return Comparers.Compare(this.builder.GetTop(this.graph, (Node)edge1), this.builder.GetTop(this.graph, (Node)edge2));
			}
			return 0;
		}

		private readonly GroupingSupport groupingSupport;

		private readonly LayoutGraph graph;

		private readonly GroupConstraintBuilder builder;
	}

	/// <summary>
	/// The index bounds start at the extremes, so the first AddIndex sets both; only the smallest x
	/// is tracked.
	/// </summary>
	private class GroupRange
	{
		internal GroupRange(Node groupNode, object key)
		{
			this.groupNode = groupNode;
			this.key = key;
		}

		internal virtual void AddIndex(int index)
		{
			this.minIndex = Math.Min(this.minIndex, index);
			this.maxIndex = Math.Max(this.maxIndex, index);
		}

		internal virtual void AddX(double x)
		{
			this.minX = Math.Min(this.minX, x);
		}

		public virtual double GetMinX()
		{
			return this.minX;
		}

		public virtual object GetKey()
		{
			return this.key;
		}

		public virtual Node GetGroupNode()
		{
			return this.groupNode;
		}

		public virtual int GetMinIndex()
		{
			return this.minIndex;
		}

		public virtual int GetMaxIndex()
		{
			return this.maxIndex;
		}

		private readonly Node groupNode;

		private readonly object key;

		private int minIndex = int.MaxValue;

		private int maxIndex = int.MinValue;

		private double minX = double.MaxValue;
	}

	/// <summary>
	/// Orders nodes by their int value in the map; groups stored as -1 sort first.
	/// </summary>
	private sealed class NodeIndexComparer : IComparer<object>
	{
		public NodeIndexComparer(INodeMap indices)
		{
			this.indices = indices;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(this.indices.GetInt(edge1), this.indices.GetInt(edge2));
		}

		private readonly INodeMap indices;
	}

	private sealed class CenterXComparer : IComparer<object>
	{
		public CenterXComparer(GroupingSupport groupingSupport, INodeMap groupRanges, LayoutGraph graph, INodeMap depths)
		{
			this.groupingSupport = groupingSupport;
			this.groupRanges = groupRanges;
			this.graph = graph;
			this.depths = depths;
		}

		public int Compare(object edge1, object edge2)
		{
			Node first = (Node)edge1;
			Node second = (Node)edge2;
			double firstX = this.groupingSupport.IsGroupNode(first) ? ((GroupConstraintBuilder.GroupRange)this.groupRanges.Get(first)).GetMinX() : this.graph.GetCenterX(first);
			double secondX = this.groupingSupport.IsGroupNode(second) ? ((GroupConstraintBuilder.GroupRange)this.groupRanges.Get(second)).GetMinX() : this.graph.GetCenterX(second);
			int result = Comparers.Compare(firstX, secondX);
			if (result != 0)
			{
				return result;
			}
			return Comparers.CompareInts(this.depths.GetInt(first), this.depths.GetInt(second));
		}

		private readonly GroupingSupport groupingSupport;

		private readonly INodeMap groupRanges;

		private readonly LayoutGraph graph;

		private readonly INodeMap depths;
	}

	/// <summary>
	/// Remembers one added constraint, so Release can remove exactly this factory's entries from a
	/// shared map.
	/// </summary>
	private class ConstraintEntry
	{
		internal ConstraintEntry(object target, LayerConstraint constraint)
		{
			this.target = target;
			this.constraint = constraint;
		}

		public virtual object GetTarget()
		{
			return this.target;
		}

		public virtual LayerConstraint GetConstraint()
		{
			return this.constraint;
		}

		private object target;

		private LayerConstraint constraint;
	}

	/// <summary>
	/// Adds layer constraints and sequence edges to the graph's memento providers. It records
	/// everything it creates so Release can undo it, or drops the whole provider when this instance
	/// installed it.
	/// </summary>
	private class SequenceConstraintFactory
	{
		internal SequenceConstraintFactory(Graph graph)
		{
			this.graph = graph;
			this.sequenceGraph = this.GetOrCreateSequenceGraph();
			// Expects an IdToNode map on the sequence graph, which GetOrCreateSequenceGraph
			// installs on graphs it creates.
			this.idToNode = (HashMap)this.sequenceGraph.GetDataProvider(SequenceConstraintKeys.IdToNodeKey).Get(this.sequenceGraph);
			this.createdEdges = new EdgeList();
			this.createdNodes = new NodeList();
			this.constraintMap = this.GetOrCreateConstraintMap();
			this.addedConstraints = new ObjectArrayList();
		}

		public virtual void AddAboveConstraint(object reference, object target)
		{
			LayerConstraint constraint = new LayerConstraint(1, reference, 1);
			this.AddConstraint(target, constraint);
		}

		public virtual void AddBelowConstraint(object reference, object target)
		{
			LayerConstraint constraint = new LayerConstraint(0, reference, 0);
			this.AddConstraint(target, constraint);
		}

		/// <summary>
		/// Reuses the map already stored under the key. Otherwise it installs a new one and records
		/// ownership, so Release removes the whole provider.
		/// </summary>
		private IDataMap GetOrCreateConstraintMap()
		{
			if (this.graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey) != null)
			{
				return (IDataMap)this.graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey).Get(this.graph);
			}
			IDataMap dataMap = Maps.CreateHashedDataMap();
			this.graph.AddDataProvider(LayerConstraintsKeys.LayerConstraintsKey, DataProviders.CreateConstantDataProvider(dataMap));
			this.ownsConstraintMap = true;
			return dataMap;
		}

		/// <summary>
		/// Constraints are kept per target id in a list created on first use, and each addition is
		/// logged for Release.
		/// </summary>
		private void AddConstraint(object target, LayerConstraint constraint)
		{
			YList constraints = (YList)this.constraintMap.Get(target);
			if (constraints == null)
			{
				constraints = new YList();
				this.constraintMap.Set(target, constraints);
			}
			constraints.Add(constraint);
			this.addedConstraints.Add(new GroupConstraintBuilder.ConstraintEntry(target, constraint));
		}

		/// <summary>
		/// An emptied list is replaced by null so the target no longer carries an entry.
		/// </summary>
		private void RemoveConstraint(GroupConstraintBuilder.ConstraintEntry entry)
		{
			YList constraints = (YList)this.constraintMap.Get(entry.GetTarget());
			if (constraints != null)
			{
				constraints.Remove(entry.GetConstraint());
				if (constraints.IsEmpty())
				{
					this.constraintMap.Set(entry.GetTarget(), null);
				}
			}
		}

		/// <summary>
		/// A null lookup counts as absent. Created ids are remembered so Release can clear them
		/// from the shared map.
		/// </summary>
		private Node GetOrCreateNode(object id)
		{
			Node node = (Node)this.idToNode[id];
			if (node == null)
			{
				node = this.sequenceGraph.CreateNode();
				this.createdNodes.Add(node);
				this.idToNode[id] = node;
				this.createdIds.Add(id);
			}
			return node;
		}

		/// <summary>
		/// Same ownership pattern as the constraint map; a new sequence graph also gets the
		/// IdToNode and HeadTail providers.
		/// </summary>
		private Graph GetOrCreateSequenceGraph()
		{
			if (this.graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey) != null)
			{
				return (Graph)this.graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey).Get(this.graph);
			}
			Graph sequenceGraph = new Graph();
			sequenceGraph.AddDataProvider(SequenceConstraintKeys.IdToNodeKey, DataProviders.CreateConstantDataProvider(new HashMap()));
			sequenceGraph.AddDataProvider(SequenceConstraintKeys.HeadTailKey, Maps.CreateHashedNodeMap());
			this.graph.AddDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey, DataProviders.CreateConstantDataProvider(sequenceGraph));
			this.ownsSequenceGraph = true;
			return sequenceGraph;
		}

		/// <summary>
		/// Creates a directed edge from reference's node to after's node, creating either node as
		/// needed. It throws after Release, which sets sequenceGraph to null.
		/// </summary>
		public virtual void AddSequenceEdge(object reference, object after)
		{
			if (reference == null)
			{
				throw new ArgumentException("reference == null");
			}
			if (after == null)
			{
				throw new ArgumentException("after == null");
			}
			if (this.sequenceGraph == null)
			{
				throw new InvalidOperationException("Method called after disposal!");
			}
			Edge edge = this.sequenceGraph.CreateEdge(this.GetOrCreateNode(reference), this.GetOrCreateNode(after));
			this.createdEdges.Add(edge);
		}

		/// <summary>
		/// What this factory installed is removed whole; otherwise only its own additions are
		/// undone.
		/// </summary>
		public virtual void Release()
		{
			if (this.ownsConstraintMap)
			{
				this.graph.RemoveDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
			}
			else
			{
				IToggleable iterator = this.addedConstraints.Iterator();
				while (iterator.IsEnabled())
				{
					this.RemoveConstraint((GroupConstraintBuilder.ConstraintEntry)iterator.GetValue());
				}
			}
			this.constraintMap = null;
			if (this.ownsSequenceGraph)
			{
				this.graph.RemoveDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
			}
			else
			{
				// Edges go before the nodes they connect.
				IEdgeCursor edgeCursor = this.createdEdges.Edges();
				while (edgeCursor.Ok)
				{
					this.sequenceGraph.RemoveEdge(edgeCursor.Edge);
					edgeCursor.Next();
				}
				INodeCursor nodeCursor = this.createdNodes.Nodes();
				while (nodeCursor.Ok)
				{
					this.sequenceGraph.RemoveNode(nodeCursor.Node);
					nodeCursor.Next();
				}
				// Clearing these ids keeps later lookups from returning removed nodes.
				foreach (object createdId in this.createdIds)
				{
					this.idToNode[createdId] = null;
				}
			}
			this.sequenceGraph = null;
		}

		private Graph graph;

		private bool ownsConstraintMap;

		private IDataMap constraintMap;

		private ObjectArrayList addedConstraints;

		private bool ownsSequenceGraph;

		private Graph sequenceGraph;

		private HashMap idToNode;

		private List<object> createdIds = new List<object>();

		private NodeList createdNodes;

		private EdgeList createdEdges;
	}
}
