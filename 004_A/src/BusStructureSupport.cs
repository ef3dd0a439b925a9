/*
 * Turns groups of edges that share a bus descriptor, a root node, a side of that root and the
 * members' parent group into bus structures for a hierarchic layout, and later undoes them.
 * CreateBuses finds the groups, reverses member edges so they all leave (or all enter) the root,
 * and gives each bus a one-by-one dummy that the replaced grouping providers treat as the members'
 * group. HideBusEdges redirects the members' other edges to the root and hides the members while
 * the layerer runs. FinishLayering then splits members into levels with per-side capacities and
 * puts each level in its own layer next to the root. Later phases order the layers, build a chain
 * of bus dummies (BuildBusNodes), align members (AlignBusNodes), remove the dummies and undo the
 * reversals (RemoveBusDummies), and ReleaseResources restores the providers; most phases return at
 * once when no bus was found.
 */
using System;
using System.Collections;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

#pragma warning disable 1591

internal class BusStructureSupport
{
	/// <summary>
	/// State of one bus. Each level is a list of BusMember, and levelOffsets[k] counts how many
	/// members of level k lie on the left ("before") side. The count is only turned into a split
	/// point by GetLevelCells, after SortLevels has sorted the level by position.
	/// </summary>
	private class BusInfo
	{
		internal Node busNode;

		internal BusDescriptor descriptor;

		internal ObjectArrayList busEdges;

		internal ObjectArrayList unalignedEdges;

		internal ObjectArrayList alignedEdges;

		internal bool hasHiddenEdges;

		internal Node dummyNode;

		/// <summary>
		/// One dummy per level, filled by BuildBus. Slot 0 is only used when the bus has exactly
		/// one level; for longer chains it stays null.
		/// </summary>
		internal Node[] busDummies;

		/// <summary>
		/// True when the root is on the source side of the bus (the atSource flag of its
		/// BusGroupKey). It picks the direction of edge reversal, of level-to-layer mapping and of
		/// the dummy chain.
		/// </summary>
		private bool forward;

		/// <summary>
		/// Place-before provider; non-null only when sides come from that provider. When it is
		/// null, members are spread over the sides by AddToLevel's balancing rule.
		/// </summary>
		internal IDataProvider memberProvider;

		private ObjectArrayList levels;

		/// <summary>
		/// Kept at least as long as the level count by AddLevel, with spare slots, so a new level
		/// can be used without reallocating each time.
		/// </summary>
		internal int[] levelOffsets;

		/// <summary>
		/// Per-level side capacities used by HasCapacity and AddToLevel. They are set by
		/// AssignLevels or AssignLevelsFromOffsets before any member is added.
		/// </summary>
		internal int leftCapacity;

		internal int rightCapacity;

		/// <summary>
		/// Wraps every edge in a BusMember holding the node opposite the root; levels start empty,
		/// with room for five offsets.
		/// </summary>
		internal BusInfo(Node root, BusDescriptor busDescriptor, bool isForward, zaldaNia.Algorithms.EdgeList edges)
		{
			busNode = root;
			busEdges = new ObjectArrayList(edges.Count);
			descriptor = busDescriptor;
			IEdgeCursor edgeCursor = edges.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				Node opposite = edge.Opposite(root);
				BusStructureSupport.BusMember member = new BusStructureSupport.BusMember(edge, opposite);
				busEdges.Add(member);
				edgeCursor.Next();
			}
			forward = isForward;
			levels = new ObjectArrayList(5);
			levelOffsets = new int[5];
		}

		internal virtual void AddLevels(int count)
		{
			for (int i = 0; i < count; i++)
			{
				AddLevel();
			}
		}

		internal virtual int LevelCount()
		{
			return levels.Count;
		}

		internal virtual zaldaNia.Algorithms.YList GetLevel(int level)
		{
			return (zaldaNia.Algorithms.YList)levels[level];
		}

		internal virtual void AddLevel()
		{
			// Example: with five levels and an offset array of length 5, adding a sixth needs
			// length 6, so a length-11 array is made and the first five counts are copied into it.
			int requiredLength = LevelCount() + 1;
			levels.Add(new zaldaNia.Algorithms.YList());
			if (levelOffsets.Length < requiredLength)
			{
				int[] array = new int[requiredLength + 5];
				for (int i = 0; i < levelOffsets.Length; i++)
				{
					array[i] = levelOffsets[i];
				}
				levelOffsets = array;
			}
		}

		/// <summary>
		/// Returns {first right-side cell, last left-side cell}; an entry is null when its side is
		/// empty. Example: three members with offset 1 give cell 1 as the right start and cell 0 as
		/// the left end.
		/// </summary>
		internal virtual ListCell[] GetLevelCells(int level)
		{
			ListCell[] array = new ListCell[2];
			zaldaNia.Algorithms.YList yList = GetLevel(level);
			int leftCount = GetLeftCount(level);
			int rightCount = GetRightCount(level);
			ListCell rightStart = null;
			ListCell leftEnd = null;
			if (leftCount == 0)
			{
				rightStart = yList.FirstCell;
			}
			else if (rightCount == 0)
			{
				leftEnd = yList.LastCell;
			}
			else
			{
				rightStart = yList.GetCell(leftCount);
				leftEnd = rightStart.Pred();
			}
			array[0] = rightStart;
			array[1] = leftEnd;
			return array;
		}

		internal virtual int GetLeftCount(int level)
		{
			return levelOffsets[level];
		}

		internal virtual int GetRightCount(int level)
		{
			return GetLevel(level).Count - levelOffsets[level];
		}

		internal virtual bool IsForward()
		{
			return forward;
		}
	}

	/// <summary>
	/// A member of a bus: the bus edge and the node at its far end from the root. The level is
	/// written by the level assignment steps.
	/// </summary>
	private class BusMember
	{
		internal Edge edge;

		internal Node node;

		internal int level;

		internal BusMember(Edge memberEdge, Node memberNode)
		{
			edge = memberEdge;
			node = memberNode;
		}
	}

	/// <summary>
	/// Orders members by the position of their node within its layer, as stored in the node data.
	/// </summary>
	private class PositionComparer : IComparer<object>
	{
		private readonly ILayoutDataProvider layoutDataProvider;

		internal PositionComparer(ILayoutDataProvider provider)
		{
			layoutDataProvider = provider;
		}

		public virtual int Compare(object edge1, object edge2)
		{
			Node node1 = ((BusStructureSupport.BusMember)edge1).node;
			Node node2 = ((BusStructureSupport.BusMember)edge2).node;
			return Comparers.CompareInts(layoutDataProvider.GetNodeData(node1).Position, layoutDataProvider.GetNodeData(node2).Position);
		}
	}

	/// <summary>
	/// Orders members by the top of the scaled node box that GetNodeTop computes.
	/// </summary>
	private class CenterComparer : IComparer<object>
	{
		private readonly BusStructureSupport support;

		public virtual int Compare(object edge1, object edge2)
		{
			BusStructureSupport.BusMember member1 = (BusStructureSupport.BusMember)edge1;
			BusStructureSupport.BusMember member2 = (BusStructureSupport.BusMember)edge2;
			return Comparers.Compare(support.GetNodeTop(member1.node), support.GetNodeTop(member2.node));
		}

		internal CenterComparer(BusStructureSupport owner)
		{
			support = owner;
		}
	}

	/// <summary>
	/// Orders members by how far their farthest non-member neighbor lies from the root's layer, so
	/// members with close neighbors are placed into levels first.
	/// </summary>
	private class LayerDistanceComparer : IComparer<object>
	{
		private readonly int layer;

		private readonly HashSet busMembers;

		private readonly BusStructureSupport support;

		internal LayerDistanceComparer(BusStructureSupport owner, int rootLayer, HashSet members)
		{
			support = owner;
			layer = rootLayer;
			busMembers = members;
		}

		public virtual int Compare(object edge1, object edge2)
		{
			Node node1 = ((BusStructureSupport.BusMember)edge1).node;
			Node node2 = ((BusStructureSupport.BusMember)edge2).node;
			int distance2 = GetMaxLayerDistance(node2);
			int distance1 = GetMaxLayerDistance(node1);
			return Comparers.CompareInts(distance1, distance2);
		}

		private int GetMaxLayerDistance(Node node)
		{
			// A node with only the bus edge returns int.MaxValue, so these members sort last and
			// fill the levels that are left over.
			if (node.Degree == 1)
			{
				return int.MaxValue;
			}
			int maxDistance = 0;
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Node opposite = edgeCursor.Edge.Opposite(node);
				// Neighbors that are themselves bus members are ignored. The root counts too, but
				// it adds a distance of 0.
				if (!busMembers.Contains(opposite))
				{
					maxDistance = System.Math.Max(maxDistance, System.Math.Abs(support.layoutDataProvider.GetNodeData(opposite).Layer - layer));
				}
				edgeCursor.Next();
			}
			return maxDistance;
		}
	}

	/// <summary>
	/// Lower bound for the critical-edge priority that AlignBusNodes gives to the edges of the
	/// dummy chain.
	/// </summary>
	internal const int MinCriticalEdgePriority = 100;

	private readonly zaldaNia.Layout.LayoutGraph graph;

	private readonly ILayoutDataProvider layoutDataProvider;

	private readonly IEdgeReverser edgeReverser;

	private readonly bool incremental;

	/// <summary>
	/// The four node-size settings below are copied from an AsIsLayerer when one is given. With the
	/// defaults, GetNodeTop and GetNodeBottom return the node's real top and bottom.
	/// </summary>
	private double nodeScalingFactor = 1.0;

	private double nodeHalo = 0.0;

	private double maximumNodeSize = double.MaxValue;

	private double minimumNodeSize = 0.0;

	/// <summary>
	/// Edges reversed by CreateBuses; RemoveBusDummies reverses them again.
	/// </summary>
	private zaldaNia.Algorithms.EdgeList reversedEdges;

	private IEdgeMap originalLabelMap;

	/// <summary>
	/// Labels of the edges in reversedEdges; SplitLabels and IsEdgeReversedForLabel look them up.
	/// </summary>
	private HashSet reversedLabels;

	/// <summary>
	/// Labels of all bus member edges, collected in CreateBuses.
	/// </summary>
	private HashSet busLabels;

	private GroupHierarchy groupHierarchy;

	private ObjectArrayList buses;

	/// <summary>
	/// Maps each bus group dummy to its BusInfo; HasBusFor and GetBus use it to recognize bus
	/// groups in the layers.
	/// </summary>
	private HashMap busByDummy;

	/// <summary>
	/// Edges that HideBusEdges reconnected to a root. Before the ChangeEdge calls the two maps hold
	/// the new endpoints; afterwards they hold the old ones, which FinishLayering puts back.
	/// </summary>
	private zaldaNia.Algorithms.EdgeList redirectedEdges;

	private IEdgeMap redirectedSources;

	private IEdgeMap redirectedTargets;

	private zaldaNia.Algorithms.Util.LayoutGraphHider hider;

	/// <summary>
	/// Member node to its BusMember, filled in CreateBuses; a node that appears in more than one
	/// bus keeps the entry written last.
	/// </summary>
	private INodeMap memberMap;

	/// <summary>
	/// One flag per layer, true when the layer holds the begin node of a bus group; OrderLayerNodes
	/// skips unflagged layers.
	/// </summary>
	private bool[] busLayers;

	/// <summary>
	/// Set when CreateBuses registered the layer-id provider as root offsets, so ReleaseResources
	/// removes it again.
	/// </summary>
	private bool rootOffsetProviderAdded;

	/// <summary>
	/// Providers found before InstallGroupingProviders replaced them; the adapters fall back to
	/// them and ReleaseResources puts them back.
	/// </summary>
	private IDataProvider originalNodeIds;

	private IDataProvider originalGroups;

	private IDataProvider originalParentIds;

	/// <summary>
	/// Overlay maps read by GroupAdapter and ParentNodeIdAdapter: groupMap marks the bus dummies as
	/// groups, and parentIdMap makes the members children of their dummy.
	/// </summary>
	private INodeMap groupMap;

	private INodeMap parentIdMap;

	/// <summary>
	/// Nodes that ResolveOverlappingSides moved out of the "before" side; IsPlacedBefore answers
	/// false for them whatever the provider says.
	/// </summary>
	private HashSet notBeforeNodes;

	/// <summary>
	/// Key under which CreateBuses registers this instance, so that GetInstance can find it from
	/// the graph.
	/// </summary>
	private static readonly object InstanceDpKey = "y.layout.hierarchic.incremental.BusStructureSupport.INSTANCE_DPKEY";

	/// <summary>
	/// Node id provider that returns the original id when one exists and otherwise the node itself,
	/// so bus dummies and nodes without an id still get one.
	/// </summary>
	private sealed class NodeIdAdapter : DataProviderAdapter
	{
		private readonly BusStructureSupport support;

		public NodeIdAdapter(BusStructureSupport owner)
		{
			support = owner;
		}

		public override object Get(object dataHolder)
		{
			object obj = support.originalNodeIds != null ? support.originalNodeIds.Get(dataHolder) : null;
			if (obj != null)
			{
				return obj;
			}
			return dataHolder;
		}
	}

	private sealed class GroupAdapter : DataProviderAdapter
	{
		private readonly BusStructureSupport support;

		public GroupAdapter(BusStructureSupport owner)
		{
			support = owner;
		}

		/// <summary>
		/// A value in groupMap wins over the original provider; other nodes keep their original
		/// group flag.
		/// </summary>
		public override bool GetBool(object dataHolder)
		{
			if (support.originalGroups != null)
			{
				if (support.groupMap.Get(dataHolder) != null)
				{
					return support.groupMap.GetBool(dataHolder);
				}
				return support.originalGroups.GetBool(dataHolder);
			}
			return support.groupMap.GetBool(dataHolder);
		}
	}

	private sealed class ParentNodeIdAdapter : DataProviderAdapter
	{
		private readonly BusStructureSupport support;

		public ParentNodeIdAdapter(BusStructureSupport owner)
		{
			support = owner;
		}

		/// <summary>
		/// A parent id in parentIdMap wins over the original one, so members report their bus dummy
		/// as parent.
		/// </summary>
		public override object Get(object dataHolder)
		{
			if (support.originalParentIds != null)
			{
				object obj = support.parentIdMap.Get(dataHolder);
				if (obj != null)
				{
					return obj;
				}
				return support.originalParentIds.Get(dataHolder);
			}
			return support.parentIdMap.Get(dataHolder);
		}
	}

	/// <summary>
	/// Value key for grouping a root's edges: equal descriptors, the same side of the root and
	/// equal parent ids of the far node put edges into one bus.
	/// </summary>
	private class BusGroupKey
	{
		internal readonly BusDescriptor descriptor;

		internal readonly bool atSource;

		internal readonly object groupId;

		internal BusGroupKey(BusDescriptor busDescriptor, bool isAtSource, object group)
		{
			descriptor = busDescriptor;
			atSource = isAtSource;
			groupId = group;
		}

		public override bool Equals(object other)
		{
			if (this == other)
			{
				return true;
			}
			if (other != null && !(GetType() != other.GetType()))
			{
				BusGroupKey key = (BusGroupKey)other;
				if (atSource != key.atSource)
				{
					return false;
				}
				if (descriptor != null ? !descriptor.Equals(key.descriptor) : key.descriptor != null)
				{
					return false;
				}
				if (groupId != null ? !groupId.Equals(key.groupId) : key.groupId != null)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Combines the same three fields that Equals compares, so equal keys hash equally.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = ((descriptor != null) ? descriptor.GetHashCode() : 0);
			hash = 31 * hash + (atSource ? 1 : 0);
			return 31 * hash + ((groupId != null) ? groupId.GetHashCode() : 0);
		}
	}

	/// <summary>
	/// Compares two objects by the int that a data map holds for them; ImproveLevels uses it to
	/// sort candidate levels by distance.
	/// </summary>
	private sealed class EdgeIntComparer : IComparer<object>
	{
		private readonly IDataMap values;

		public EdgeIntComparer(IDataMap map)
		{
			values = map;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(values.GetInt(edge1), values.GetInt(edge2));
		}
	}

	internal BusStructureSupport(zaldaNia.Layout.LayoutGraph layoutGraph, ILayoutDataProvider provider, IEdgeReverser reverser, bool incrementalMode, ILayerer layerer)
	{
		graph = layoutGraph;
		layoutDataProvider = provider;
		edgeReverser = reverser;
		incremental = incrementalMode;
		// Only an AsIsLayerer supplies node-size settings; any other layerer keeps the defaults.
		if (layerer is AsIsLayerer)
		{
			AsIsLayerer asIsLayerer = (AsIsLayerer)layerer;
			minimumNodeSize = asIsLayerer.MinimumNodeSize;
			maximumNodeSize = asIsLayerer.MaximumNodeSize;
			nodeHalo = asIsLayerer.NodeHalo;
			nodeScalingFactor = asIsLayerer.NodeScalingFactor;
		}
	}

	internal virtual void SetLayeringContext(GroupHierarchy hierarchy)
	{
		groupHierarchy = hierarchy;
	}

	internal virtual GroupHierarchy GetLayeringContext()
	{
		return groupHierarchy;
	}

	/// <summary>
	/// True only for the group dummies made by CreateBusDummy.
	/// </summary>
	internal virtual bool HasBusFor(Node node)
	{
		if (busByDummy != null && busByDummy.ContainsKey(node))
		{
			return true;
		}
		return false;
	}

	private BusInfo GetBus(Node node)
	{
		return (BusInfo)busByDummy[node];
	}

	/// <summary>
	/// Entry point of the bus handling. It needs BusDescriptorDpKey data and does nothing without
	/// it. SetLayeringContext has to be called before the later phases, which use the group
	/// hierarchy.
	/// </summary>
	internal virtual void CreateBuses(zaldaNia.Layout.Hierarchic.IItemFactory itemFactory, HierarchicLayoutCore.IncrementalHintProvider hintProvider)
	{
		IDataProvider descriptorProvider = graph.GetDataProvider(HierarchicLayout.BusDescriptorDpKey);
		if (descriptorProvider == null)
		{
			return;
		}
		IDataProvider directednessProvider = graph.GetDataProvider(HierarchicLayout.EdgeDirectednessDpKey);
		IDataProvider groupProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
		HashSet busRoots = new HashSet();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			// Group nodes are never taken as bus roots.
			if (groupProvider == null || !groupProvider.GetBool(node))
			{
				if (CollectBuses(node, descriptorProvider, directednessProvider))
				{
					busRoots.TryAdd(node);
				}
			}
			nodeCursor.Next();
		}
		// Still null when no node had two compatible bus edges with the same key.
		if (buses == null)
		{
			return;
		}
		// Drops members that are roots themselves or already belong to an earlier bus, and buses
		// that fall below two members.
		RemoveDuplicateMembers(busRoots);
		if (buses.IsEmpty())
		{
			buses = null;
			return;
		}
		// Must come before CreateBusDummy, which writes into groupMap.
		InstallGroupingProviders();
		busByDummy = new HashMap();
		memberMap = Maps.CreateHashedNodeMap();
		IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		IDataProvider placeBeforeProvider = graph.GetDataProvider(BusDescriptor.PlaceBeforeBusDpKey);
		IDataProvider nodeIdProvider = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
		IDataProvider edgeIdProvider = graph.GetDataProvider(LayoutKeys.EdgeIdDpKey);
		// Registers this instance so GetInstance can find it from the graph.
		graph.AddDataProvider(InstanceDpKey, DataProviders.CreateConstantDataProvider(this));
		IDataProvider layerIdProvider = graph.GetDataProvider(GivenLayersLayerer.LayerIdDpKey);
		// Given layer ids act as root offsets unless explicit offsets exist. The flag makes
		// ReleaseResources remove this extra registration again.
		if (layerIdProvider != null && graph.GetDataProvider(BusDescriptor.RootOffsetDpKey) == null)
		{
			graph.AddDataProvider(BusDescriptor.RootOffsetDpKey, layerIdProvider);
			rootOffsetProviderAdded = true;
		}
		IToggleable busIterator = buses.GetIterator();
		while (busIterator.IsEnabled())
		{
			BusInfo bus = (BusInfo)busIterator.GetValue();
			Node root = bus.busNode;
			NodeList alignedNodes = SplitMembers(bus, hintProvider);
			// The place-before sides are only used when no sequence constraint ties together the
			// bus's edges or members.
			if (placeBeforeProvider != null && !HasSequenceConstraints(bus, nodeIdProvider, edgeIdProvider))
			{
				bus.memberProvider = placeBeforeProvider;
			}
			// Aligned members only exist in incremental mode. Their levels come from their current
			// vertical coordinates, and the overlap check runs when sides are given.
			if (!alignedNodes.IsEmpty())
			{
				int levelCount = AssignLevelsFromLayout(bus);
				bus.AddLevels(levelCount);
				if (bus.memberProvider != null)
				{
					ResolveOverlappingSides(bus, levelCount);
				}
			}
			Node dummy = CreateBusDummy(bus, itemFactory);
			bus.dummyNode = dummy;
			// Every member of a bus shares the parent id that was part of its key, so the first
			// member's parent becomes the dummy's parent.
			object parentId = null;
			if (originalParentIds != null)
			{
				parentId = originalParentIds.Get(((BusMember)bus.busEdges[0]).node);
			}
			if (parentId != null)
			{
				parentIdMap.Set(dummy, parentId);
			}
			IToggleable memberIterator = bus.busEdges.GetIterator();
			while (memberIterator.IsEnabled())
			{
				BusMember member = (BusMember)memberIterator.GetValue();
				Edge edge = member.edge;
				Node memberNode = member.node;
				memberMap.Set(memberNode, member);
				// Makes each member a child of the bus dummy through the parent-id overlay.
				parentIdMap.Set(memberNode, dummy);
				// When a provider under this key accepts data, each member node is mapped to its
				// bus root.
				IDataProvider testProvider = graph.GetDataProvider("BUS_STRUCTURE_SUPPORT_YTF_TEST_DPKEY");
				if (testProvider is IDataAcceptor)
				{
					((IDataAcceptor)testProvider).Set(memberNode, bus.busNode);
				}
				if (incremental && hintProvider != null)
				{
					hintProvider.SetHint(edge, HierarchicLayoutCore.IncrementalHint.SequenceHint);
				}
				LabelLayoutData[] labels = null;
				if (labelProvider != null)
				{
					labels = (LabelLayoutData[])labelProvider.Get(edge);
					if (labels != null)
					{
						if (busLabels == null)
						{
							busLabels = new HashSet();
						}
						for (int i = 0; i < labels.Length; i++)
						{
							busLabels.TryAdd(labels[i]);
						}
					}
				}
				// A forward bus needs the root as source and a backward bus needs it as target.
				// Example: in a forward bus, an edge member→root is reversed and recorded together
				// with its labels.
				if ((edge.Source != root && bus.IsForward()) || (edge.Target != root && !bus.IsForward()))
				{
					if (reversedEdges == null)
					{
						reversedEdges = new zaldaNia.Algorithms.EdgeList();
					}
					reversedEdges.Add(edge);
					edgeReverser.Reverse(graph, layoutDataProvider, edge);
					if (labels != null)
					{
						if (reversedLabels == null)
						{
							reversedLabels = new HashSet();
						}
						for (int j = 0; j < labels.Length; j++)
						{
							reversedLabels.TryAdd(labels[j]);
						}
					}
				}
			}
			// The dummy takes the bounding box of the aligned members, so the layerer sees the bus
			// where it was; otherwise it stays one by one.
			if (!alignedNodes.IsEmpty())
			{
				Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, alignedNodes.Nodes());
				graph.SetSize(dummy, boundingBox.Width, boundingBox.Height);
				graph.SetLocation(dummy, boundingBox.X, boundingBox.Y);
			}
		}
	}

	/// <summary>
	/// Per level, finds whether some "before" member's center x is at or right of some "after"
	/// member's. On such levels, before-members at or right of the smallest after-x are added to
	/// notBeforeNodes. Example: before at x 10 and 50, after at 30: 50 ≥ 30 overlaps, so the node
	/// at 50 is treated as "after".
	/// </summary>
	private void ResolveOverlappingSides(BusInfo bus, int levelCount)
	{
		double[] maxBeforeX = new double[levelCount];
		double[] minAfterX = new double[levelCount];
		bool[] hasBefore = new bool[levelCount];
		bool[] hasAfter = new bool[levelCount];
		bool[] overlapping = new bool[levelCount];
		bool anyOverlap = false;
		IToggleable iterator = bus.alignedEdges.GetIterator();
		while (iterator.IsEnabled())
		{
			BusMember member = (BusMember)iterator.GetValue();
			int level = member.level;
			Node node = member.node;
			double centerX = graph.GetCenterX(node);
			// IsPlacedBefore already honors notBeforeNodes from buses handled earlier.
			if (IsPlacedBefore(node, bus))
			{
				if (hasBefore[level])
				{
					maxBeforeX[level] = System.Math.Max(maxBeforeX[level], centerX);
				}
				else
				{
					maxBeforeX[level] = centerX;
					hasBefore[level] = true;
				}
				// The test runs after each update, so an overlap is found whichever side comes
				// first in the list.
				if (hasAfter[level] && minAfterX[level] <= maxBeforeX[level])
				{
					overlapping[level] = true;
					anyOverlap = true;
				}
			}
			else
			{
				if (hasAfter[level])
				{
					minAfterX[level] = System.Math.Min(minAfterX[level], centerX);
				}
				else
				{
					minAfterX[level] = centerX;
					hasAfter[level] = true;
				}
				if (hasBefore[level] && minAfterX[level] <= maxBeforeX[level])
				{
					overlapping[level] = true;
					anyOverlap = true;
				}
			}
		}
		if (!anyOverlap)
		{
			return;
		}
		if (notBeforeNodes == null)
		{
			notBeforeNodes = new HashSet();
		}
		IToggleable iterator2 = bus.alignedEdges.GetIterator();
		while (iterator2.IsEnabled())
		{
			BusMember member2 = (BusMember)iterator2.GetValue();
			int level2 = member2.level;
			if (overlapping[level2])
			{
				Node node2 = member2.node;
				if (IsPlacedBefore(node2, bus) && graph.GetCenterX(node2) >= minAfterX[level2])
				{
					notBeforeNodes.TryAdd(node2);
				}
			}
		}
	}

	/// <summary>
	/// Maps the bus's edges and member nodes to constraint-graph nodes through their ids. Returns
	/// true when a constraint edge joins two of those nodes, or when one of them carries a boolean
	/// head/tail mark.
	/// </summary>
	private bool HasSequenceConstraints(BusInfo bus, IDataProvider nodeIdProvider, IDataProvider edgeIdProvider)
	{
		IDataProvider constraintGraphProvider = graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
		if (constraintGraphProvider != null)
		{
			zaldaNia.Algorithms.Graph constraintGraph = (zaldaNia.Algorithms.Graph)constraintGraphProvider.Get(graph);
			if (constraintGraph != null)
			{
				IDictionary<object, object> idToNode = (IDictionary<object, object>)constraintGraph.GetDataProvider(SequenceConstraintKeys.IdToNodeKey).Get(null);
				IDataProvider headTailProvider = constraintGraph.GetDataProvider(SequenceConstraintKeys.HeadTailKey);
				HashSet constrainedNodes = new HashSet();
				IToggleable iterator = bus.busEdges.GetIterator();
				while (iterator.IsEnabled())
				{
					BusMember member = (BusMember)iterator.GetValue();
					constrainedNodes.TryAdd(idToNode[GetId(member.edge, edgeIdProvider)]);
					constrainedNodes.TryAdd(idToNode[GetId(member.node, nodeIdProvider)]);
				}
				IEdgeCursor edgeCursor = constraintGraph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (constrainedNodes.Contains(edge.Source) && constrainedNodes.Contains(edge.Target))
					{
						return true;
					}
					edgeCursor.Next();
				}
				if (headTailProvider != null)
				{
					INodeCursor nodeCursor = constraintGraph.GetNodeCursor();
					while (nodeCursor.Ok)
					{
						Node node = nodeCursor.Node;
						if (constrainedNodes.Contains(node))
						{
							object obj = headTailProvider.Get(node);
							// Only true or false counts as a head/tail mark; null or any other
							// value is ignored.
							if (true.Equals(obj) || false.Equals(obj))
							{
								return true;
							}
						}
						nodeCursor.Next();
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the provider's id when there is one, else the item itself, matching how ids are looked
	/// up in the constraint graph.
	/// </summary>
	private static object GetId(object item, IDataProvider idProvider)
	{
		if (idProvider != null && idProvider.Get(item) != null)
		{
			return idProvider.Get(item);
		}
		return item;
	}

	/// <summary>
	/// Non-incremental: every member is unaligned, alignedEdges is null and an empty list is
	/// returned. Incremental with hints: a member whose hint type equals ScaleSetting.Unset is
	/// unaligned; all others, including members without a hint, are aligned and their nodes
	/// returned. Incremental without hints: nodes are returned, but neither list is filled.
	/// </summary>
	private NodeList SplitMembers(BusInfo bus, IDataProvider hintProvider)
	{
		if (!incremental)
		{
			bus.alignedEdges = null;
			bus.unalignedEdges = bus.busEdges;
		}
		else
		{
			bus.alignedEdges = new ObjectArrayList();
			bus.unalignedEdges = new ObjectArrayList();
		}
		NodeList nodeList = new NodeList();
		IToggleable iterator = bus.busEdges.GetIterator();
		while (iterator.IsEnabled())
		{
			BusMember member = (BusMember)iterator.GetValue();
			Node node = member.node;
			if (incremental)
			{
				if (hintProvider != null)
				{
					HierarchicLayoutCore.IncrementalHint hint = (HierarchicLayoutCore.IncrementalHint)hintProvider.Get(node);
					if (hint != null && hint.HintType() == ScaleSetting.Unset)
					{
						bus.unalignedEdges.Add(member);
					}
					else
					{
						bus.alignedEdges.Add(member);
						nodeList.Add(node);
					}
				}
				else
				{
					nodeList.Add(node);
				}
			}
		}
		return nodeList;
	}

	/// <summary>
	/// The bus group dummy: one by one, given normal node data, flagged as a group through groupMap
	/// and registered in busByDummy.
	/// </summary>
	private Node CreateBusDummy(BusInfo bus, IItemFactory itemFactory)
	{
		Node node = graph.CreateNode();
		graph.SetSize(node, 1.0, 1.0);
		itemFactory.CreateNormalNodeData(node);
		groupMap.SetBool(node, true);
		busByDummy[node] = bus;
		return node;
	}

	/// <summary>
	/// True for any label of a bus member edge, whichever end it sits at.
	/// </summary>
	internal virtual bool IsSourceLabel(LabelLayoutData label)
	{
		if (busLabels != null && busLabels.Contains(label))
		{
			return true;
		}
		return false;
	}

	internal virtual bool IsReversedLabel(LabelLayoutData label)
	{
		if (reversedLabels != null && reversedLabels.Contains(label))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs a non-null memberProvider; nodes moved by ResolveOverlappingSides always count as
	/// "after".
	/// </summary>
	private bool IsPlacedBefore(Node node, BusInfo bus)
	{
		if (notBeforeNodes != null && notBeforeNodes.Contains(node))
		{
			return false;
		}
		return bus.memberProvider.GetBool(node);
	}

	/// <summary>
	/// Replaces the three grouping providers with adapters over fresh overlay maps, keeping the
	/// originals to fall back on and to restore.
	/// </summary>
	private void InstallGroupingProviders()
	{
		originalNodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new NodeIdAdapter(this));
		originalGroups = graph.GetDataProvider(GroupingKeys.GroupDpKey);
		groupMap = graph.CreateNodeMap();
		graph.AddDataProvider(GroupingKeys.GroupDpKey, new GroupAdapter(this));
		originalParentIds = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
		parentIdMap = graph.CreateNodeMap();
		graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, new ParentNodeIdAdapter(this));
	}

	/// <summary>
	/// Runs before layering. Each edge from a bus member to a node outside this bus and earlier
	/// buses is reconnected to the root with its direction kept, then all members are hidden, so
	/// the layerer only sees root, dummy and redirected edges. FinishLayering reverses this.
	/// </summary>
	internal virtual void HideBusEdges()
	{
		if (buses == null)
		{
			return;
		}
		groupHierarchy.UnhideGroupNodes();
		hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
		redirectedEdges = new zaldaNia.Algorithms.EdgeList();
		redirectedSources = graph.CreateEdgeMap();
		redirectedTargets = graph.CreateEdgeMap();
		HashSet seenMembers = new HashSet();
		NodeList hiddenNodes = new NodeList();
		IToggleable busIterator = buses.GetIterator();
		while (busIterator.IsEnabled())
		{
			BusInfo bus = (BusInfo)busIterator.GetValue();
			Node root = bus.busNode;
			NodeList members = new NodeList();
			IToggleable memberIterator = bus.busEdges.GetIterator();
			while (memberIterator.IsEnabled())
			{
				Node memberNode = ((BusMember)memberIterator.GetValue()).node;
				// A member shared with an earlier bus is handled only once, by the first bus.
				if (seenMembers.TryAdd(memberNode))
				{
					members.Add(memberNode);
				}
			}
			INodeCursor nodeCursor = members.Nodes();
			while (nodeCursor.Ok)
			{
				Node member = nodeCursor.Node;
				IEdgeCursor edgeCursor = member.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					Node opposite = edge.Opposite(member);
					// Example: member m with edge m→x becomes root→x, and x→m becomes x→root. The
					// map check stops an edge between two members from being redirected twice.
					if (opposite != root && !seenMembers.Contains(opposite) && redirectedSources.Get(edge) == null)
					{
						redirectedEdges.Add(edge);
						redirectedSources.Set(edge, (edge.Source == member) ? root : edge.Source);
						redirectedTargets.Set(edge, (edge.Source == member) ? edge.Target : root);
						bus.hasHiddenEdges = true;
					}
					edgeCursor.Next();
				}
				nodeCursor.Next();
			}
			hiddenNodes.Splice(members);
		}
		if (!redirectedEdges.IsEmpty())
		{
			IEdgeCursor redirectCursor = redirectedEdges.Edges();
			while (redirectCursor.Ok)
			{
				Edge redirected = redirectCursor.Edge;
				Node source = redirected.Source;
				Node target = redirected.Target;
				// After the change, the maps are refilled with the old endpoints for
				// FinishLayering.
				graph.ChangeEdge(redirected, (Node)redirectedSources.Get(redirected), (Node)redirectedTargets.Get(redirected));
				redirectedSources.Set(redirected, source);
				redirectedTargets.Set(redirected, target);
				redirectCursor.Next();
			}
		}
		else
		{
			// With nothing redirected, the maps are disposed and the fields set to null, which
			// FinishLayering checks.
			redirectedEdges = null;
			graph.DisposeEdgeMap(redirectedSources);
			graph.DisposeEdgeMap(redirectedTargets);
			redirectedSources = null;
			redirectedTargets = null;
		}
		hider.Hide(hiddenNodes);
		groupHierarchy.HideGroupNodes();
	}

	/// <summary>
	/// Visits buses in list order. A member is dropped when it is a bus root itself or a member of
	/// an earlier bus. Example: if buses 1 and 2 both hold node n, bus 2 loses n, and if it keeps
	/// only one member the whole bus is dropped.
	/// </summary>
	private void RemoveDuplicateMembers(HashSet busRoots)
	{
		HashSet usedNodes = new HashSet();
		IToggleable busIterator = buses.GetIterator();
		while (busIterator.IsEnabled())
		{
			BusInfo bus = (BusInfo)busIterator.GetValue();
			IToggleable memberIterator = bus.busEdges.GetIterator();
			while (memberIterator.IsEnabled())
			{
				Node node = ((BusMember)memberIterator.GetValue()).node;
				if (!busRoots.Contains(node) && !usedNodes.Contains(node))
				{
					usedNodes.TryAdd(node);
				}
				else
				{
					memberIterator.Toggle();
				}
			}
			if (bus.busEdges.Count < 2)
			{
				busIterator.Toggle();
			}
		}
	}

	/// <summary>
	/// Flags each layer that contains the GroupBegin node of a bus group. Scanning a layer stops
	/// once it is flagged.
	/// </summary>
	internal virtual void MarkBusStartLayers(ILayers layers)
	{
		if (buses != null)
		{
			busLayers = new bool[layers.Size()];
			for (int i = 0; i < layers.Size(); i++)
			{
				INodeCursor nodeCursor = layers.GetLayer(i).List.Nodes();
				while (nodeCursor.Ok)
				{
					if (busLayers[i])
					{
						break;
					}
					Node node = nodeCursor.Node;
					INodeData nodeData = layoutDataProvider.GetNodeData(node);
					if (nodeData.Type == NodeDataType.GroupBegin && HasBusFor(nodeData.GroupNode))
					{
						busLayers[i] = true;
					}
					nodeCursor.Next();
				}
			}
		}
	}

	/// <summary>
	/// Reorders every flagged layer of the given lists, writing node positions into the shared
	/// positions array.
	/// </summary>
	internal virtual void OrderLayers(YList[] layerLists, int[] positions)
	{
		if (buses != null && !buses.IsEmpty())
		{
			for (int i = 0; i < layerLists.Length; i++)
			{
				YList layerList = layerLists[i];
				OrderLayerNodes(layerList, positions, i);
			}
		}
	}

	/// <summary>
	/// Scans a layer for runs between a bus group's GroupBegin and GroupEnd, collects the cells of
	/// normal member nodes and of the bus dummy, and lets ReorderBusNodes rearrange them.
	/// Afterwards the position of every node in the layer is renumbered from 0.
	/// </summary>
	internal virtual void OrderLayerNodes(YList layerNodes, int[] positions, int layerIndex)
	{
		if (busLayers == null || !busLayers[layerIndex])
		{
			return;
		}
		BusInfo bus = null;
		YList memberCells = null;
		ListCell dummyCell = null;
		ListCell cell = layerNodes.FirstCell;
		while (cell != null)
		{
			Node node = (Node)cell.Info;
			INodeData nodeData = layoutDataProvider.GetNodeData(node);
			sbyte type = (sbyte)nodeData.Type;
			if (bus == null && type == (sbyte) NodeDataType.GroupBegin)
			{
				if (HasBusFor(nodeData.GroupNode))
				{
					bus = GetBus(nodeData.GroupNode);
					memberCells = new zaldaNia.Algorithms.YList();
				}
			}
			else if (bus != null && type == (sbyte) NodeDataType.GroupEnd)
			{
				// memberCells holds the layer's own cells, so ReorderBusNodes can move them inside
				// layerNodes.
				ReorderBusNodes(layerNodes, bus, memberCells, dummyCell);
				bus = null;
				dummyCell = null;
				memberCells = null;
			}
			else if (bus != null)
			{
				if (type == (sbyte) NodeDataType.Normal)
				{
					memberCells.Add(cell);
				}
				else if (type == (sbyte) NodeDataType.BusStructureDummy)
				{
					dummyCell = cell;
				}
			}
			cell = cell.Succ();
		}
		int position = 0;
		ListCell positionCell = layerNodes.FirstCell;
		while (positionCell != null)
		{
			positions[((Node)positionCell.Info).Index] = position;
			positionCell = positionCell.Succ();
			position++;
		}
	}

	/// <summary>
	/// Puts the "before" members ahead of the "after" members and then puts the bus dummy between
	/// the two sides.
	/// </summary>
	private void ReorderBusNodes(YList layerNodes, BusInfo bus, YList memberCells, ListCell dummyCell)
	{
		if (memberCells.IsEmpty())
		{
			return;
		}
		ListCell lastBeforeCell = null;
		ListCell firstAfterCell = null;
		if (bus.memberProvider != null)
		{
			int lastBeforeIndex = -1;
			int firstAfterIndex = -1;
			int index = 0;
			IToggleable iterator = memberCells.GetForwardIterator();
			while (iterator.IsEnabled())
			{
				ListCell memberCell = (ListCell)iterator.GetValue();
				Node node = (Node)memberCell.Info;
				if (IsPlacedBefore(node, bus))
				{
					lastBeforeIndex = index;
					lastBeforeCell = memberCell;
				}
				else if (firstAfterIndex == -1)
				{
					firstAfterIndex = index;
					firstAfterCell = memberCell;
				}
				index++;
			}
			// Example: B1 A1 B2 A2 B3 gives last-before index 4 and first-after index 1. Scanning
			// from the end moves B3 and then B2 in front of A1, giving B1 B2 B3 A1 A2, and the
			// dummy then goes after B3.
			if (firstAfterIndex >= 0 && lastBeforeIndex >= 0 && lastBeforeIndex > firstAfterIndex)
			{
				ListCell insertionCell = firstAfterCell;
				for (ListCell current = memberCells.LastCell; current != null; current = current.Pred())
				{
					ListCell nodeCell = (ListCell)current.Info;
					if (nodeCell == firstAfterCell)
					{
						break;
					}
					Node node2 = (Node)nodeCell.Info;
					if (IsPlacedBefore(node2, bus))
					{
						layerNodes.RemoveCell(nodeCell);
						layerNodes.InsertCellBefore(nodeCell, insertionCell);
						insertionCell = nodeCell;
					}
				}
			}
		}
		else if (dummyCell != null)
		{
			// Without sides from a provider, the level's left count decides the split: with a left
			// count of 2 the dummy follows the second member, and with 0 it goes before the first.
			ListCell firstCell = (ListCell)memberCells.First;
			int level = GetMemberLevel((Node)firstCell.Info);
			if (bus.GetLeftCount(level) > 0)
			{
				lastBeforeCell = (ListCell)memberCells[bus.GetLeftCount(level) - 1];
			}
			else
			{
				firstAfterCell = firstCell;
			}
		}
		// Placing the dummy after the last before-member also works when no after-member exists;
		// when there is no before-member it goes in front of the first after-member.
		if (dummyCell != null)
		{
			layerNodes.RemoveCell(dummyCell);
			if (lastBeforeCell != null)
			{
				layerNodes.InsertCellAfter(dummyCell, lastBeforeCell);
			}
			else
			{
				layerNodes.InsertCellBefore(dummyCell, firstAfterCell);
			}
		}
	}

	/// <summary>
	/// Groups the root's edges that have a bus descriptor by BusGroupKey and adds a BusInfo for
	/// each key that ends up with at least two distinct far nodes. Returns true when at least one
	/// bus was added. Edges whose key never gets a second edge are left alone.
	/// </summary>
	private bool CollectBuses(Node root, IDataProvider descriptorProvider, IDataProvider directednessProvider)
	{
		HashMap edgesByKey = new HashMap();
		ObjectArrayList busKeys = new ObjectArrayList();
		IDataProvider parentIdProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
		IDataProvider cellIdProvider = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
		IEdgeCursor edgeCursor = root.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			BusDescriptor busDescriptor = (BusDescriptor)descriptorProvider.Get(edge);
			if (busDescriptor != null)
			{
				if (IsBusCompatible(root, edge, cellIdProvider))
				{
					Node opposite = edge.Opposite(root);
					// A negative directedness value flips the side: an edge leaving the root but
					// marked that way counts as ending at the root.
					bool reversed = directednessProvider != null && directednessProvider.GetDouble(edge) < 0.0;
					bool atSource = (edge.Source == root) ^ reversed;
					object parentId = ((parentIdProvider != null) ? parentIdProvider.Get(opposite) : null);
					BusGroupKey key = new BusGroupKey(busDescriptor, atSource, parentId);
					if (!edgesByKey.ContainsKey(key))
					{
						edgesByKey[key] = new zaldaNia.Algorithms.EdgeList(edge);
					}
					else
					{
						zaldaNia.Algorithms.EdgeList edgeList = (zaldaNia.Algorithms.EdgeList)edgesByKey[key];
						Node firstOpposite = edgeList.FirstEdge().Opposite(root);
						// On top of the key's Equals test on parent ids, this also requires the
						// same parent id reference as the first edge.
						if (parentIdProvider == null || parentIdProvider.Get(opposite) == parentIdProvider.Get(firstOpposite))
						{
							edgeList.Add(edge);
							// A key enters busKeys exactly once, when its list reaches two edges.
							if (edgeList.Count == 2)
							{
								busKeys.Add(key);
							}
						}
					}
				}
			}
			edgeCursor.Next();
		}
		bool result = false;
		if (!busKeys.IsEmpty())
		{
			IToggleable keyIterator = busKeys.GetIterator();
			while (keyIterator.IsEnabled())
			{
				HashSet seenNodes = new HashSet();
				zaldaNia.Algorithms.EdgeList busEdges = (zaldaNia.Algorithms.EdgeList)edgesByKey[keyIterator.GetValue()];
				IToggleable edgeIterator = busEdges.GetForwardIterator();
				while (edgeIterator.IsEnabled())
				{
					Node member = ((Edge)edgeIterator.GetValue()).Opposite(root);
					// Parallel edges to the same node count once: later ones are taken out of the
					// list, and a key left with fewer than two is dropped.
					if (seenNodes.Contains(member))
					{
						edgeIterator.Toggle();
					}
					else
					{
						seenNodes.TryAdd(member);
					}
				}
				if (busEdges.Count < 2)
				{
					keyIterator.Toggle();
				}
			}
			if (!busKeys.IsEmpty())
			{
				if (buses == null)
				{
					buses = new ObjectArrayList();
				}
				IToggleable busIterator = busKeys.GetIterator();
				while (busIterator.IsEnabled())
				{
					BusGroupKey busKey = (BusGroupKey)busIterator.GetValue();
					zaldaNia.Algorithms.EdgeList edges = (zaldaNia.Algorithms.EdgeList)edgesByKey[busKey];
					buses.Add(new BusInfo(root, busKey.descriptor, busKey.atSource, edges));
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// An edge can join a bus only when root and far node share a swimlane (both null or comparing
	/// equal) and, when partition cells are given, the far node's cell is null or equal to the
	/// root's. A root with a cell and a far node without one passes.
	/// </summary>
	private bool IsBusCompatible(Node root, Edge edge, IDataProvider cellIdProvider)
	{
		Node opposite = edge.Opposite(root);
		SwimlaneDescriptor rootSwimlane = layoutDataProvider.GetNodeData(root).SwimLaneDescriptor;
		SwimlaneDescriptor oppositeSwimlane = layoutDataProvider.GetNodeData(opposite).SwimLaneDescriptor;
		if ((rootSwimlane == null && oppositeSwimlane != null) || (rootSwimlane != null && oppositeSwimlane == null))
		{
			return false;
		}
		if (oppositeSwimlane != null && oppositeSwimlane.CompareTo(rootSwimlane) != 0)
		{
			return false;
		}
		if (cellIdProvider != null)
		{
			object rootCell = cellIdProvider.Get(root);
			object oppositeCell = cellIdProvider.Get(opposite);
			if (rootCell == null && oppositeCell != null)
			{
				return false;
			}
			if (oppositeCell != null && !oppositeCell.Equals(rootCell))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Runs after layering. It brings back the hidden members and original edges, builds the levels
	/// of each bus, inserts layers where needed, fills them with members, removes empty layers and
	/// then refreshes the group layer data.
	/// </summary>
	internal virtual void FinishLayering(ILayers layers)
	{
		if (buses == null)
		{
			return;
		}
		// Called before unhiding so the group hierarchy matches the layering just made.
		groupHierarchy.UpdateLayers(layers);
		hider.UnhideAll();
		if (redirectedEdges != null)
		{
			IEdgeCursor edgeCursor = redirectedEdges.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				graph.ChangeEdge(edge, (Node)redirectedSources.Get(edge), (Node)redirectedTargets.Get(edge));
				edgeCursor.Next();
			}
			graph.DisposeEdgeMap(redirectedSources);
			graph.DisposeEdgeMap(redirectedTargets);
		}
		// Members of all buses, so level building can tell bus members from other neighbors.
		HashSet allMembers = new HashSet();
		IToggleable busIterator = buses.GetIterator();
		while (busIterator.IsEnabled())
		{
			IToggleable memberIterator = ((BusInfo)busIterator.GetValue()).busEdges.GetIterator();
			while (memberIterator.IsEnabled())
			{
				allMembers.TryAdd(((BusMember)memberIterator.GetValue()).node);
			}
		}
		IToggleable levelIterator = buses.GetIterator();
		while (levelIterator.IsEnabled())
		{
			BusInfo bus = (BusInfo)levelIterator.GetValue();
			// Levels must exist before InsertLayers, which checks neighbors level by level.
			AssignLevels(bus, allMembers);
			InsertLayers(bus, layers, allMembers);
		}
		IToggleable layerIterator = buses.GetIterator();
		while (layerIterator.IsEnabled())
		{
			AssignMemberLayers((BusInfo)layerIterator.GetValue(), layers);
		}
		RemoveEmptyLayers(layers);
		// Explicit root offsets fix the levels, so they are only improved when none are given.
		if (graph.GetDataProvider(BusDescriptor.RootOffsetDpKey) == null)
		{
			bool changed = false;
			IToggleable improveIterator = buses.GetIterator();
			while (improveIterator.IsEnabled())
			{
				BusInfo improvedBus = (BusInfo)improveIterator.GetValue();
				changed |= ImproveLevels(layers, improvedBus);
			}
			if (changed)
			{
				RemoveEmptyLayers(layers);
			}
		}
		// For members on levels above 0, the root-side end gets a port constraint through
		// WithPortConstraint with null, and its candidate set is cleared. Which set is cleared
		// depends on whether the edge data is reversed.
		IToggleable portIterator = buses.GetIterator();
		while (portIterator.IsEnabled())
		{
			BusInfo portBus = (BusInfo)portIterator.GetValue();
			for (int i = 0; i < portBus.LevelCount(); i++)
			{
				IToggleable edgeIterator = portBus.GetLevel(i).GetForwardIterator();
				while (edgeIterator.IsEnabled())
				{
					Edge memberEdge = ((BusMember)edgeIterator.GetValue()).edge;
					if (i <= 0)
					{
						continue;
					}
					IEdgeData edgeData = layoutDataProvider.GetEdgeData(memberEdge);
					if (edgeData is EdgeDataAdapters.PortConstrainedEdgeData)
					{
						if (memberEdge.Source == portBus.busNode)
						{
							((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).WithPortConstraint(true, null);
							if (edgeData.Reversed)
							{
								((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetSecondCandidates(null);
							}
							else
							{
								((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetFirstCandidates(null);
							}
						}
						else
						{
							((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).WithPortConstraint(false, null);
							if (edgeData.Reversed)
							{
								((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetFirstCandidates(null);
							}
							else
							{
								((EdgeDataAdapters.PortConstrainedEdgeData)edgeData).SetSecondCandidates(null);
							}
						}
					}
				}
			}
		}
		groupHierarchy.UpdateLayers(layers);
		groupHierarchy.UpdateGroupLayers(layers);
		groupHierarchy.ApplyGroupLayerOrder(layers);
	}

	/// <summary>
	/// Removes one empty layer per pass and starts again from the first layer, until a whole pass
	/// removes nothing.
	/// </summary>
	private static void RemoveEmptyLayers(ILayers layers)
	{
		bool removed;
		do
		{
			removed = false;
			int index = 0;
			while (index < layers.Size())
			{
				if (!layers.GetLayer(index).List.IsEmpty())
				{
					index++;
					continue;
				}
				removed = true;
				layers.Remove(index);
				break;
			}
		}
		while (removed);
	}

	/// <summary>
	/// Sets the side capacities, puts aligned members into their fixed levels and places unaligned
	/// members greedily. Given root offsets replace all of this with AssignLevelsFromOffsets.
	/// </summary>
	private void AssignLevels(BusInfo bus, HashSet allMembers)
	{
		int memberCount = bus.busEdges.Count;
		BusDescriptor busDescriptor = bus.descriptor;
		IDataProvider rootOffsetProvider = graph.GetDataProvider(BusDescriptor.RootOffsetDpKey);
		if (rootOffsetProvider != null)
		{
			AssignLevelsFromOffsets(bus, rootOffsetProvider);
			return;
		}
		ObjectArrayList aligned = bus.alignedEdges;
		ObjectArrayList unaligned = bus.unalignedEdges;
		bool hasBefore = false;
		bool hasAfter = false;
		if (bus.memberProvider != null)
		{
			IToggleable iterator = bus.busEdges.GetIterator();
			while (iterator.IsEnabled())
			{
				BusMember member = (BusMember)iterator.GetValue();
				if (IsPlacedBefore(member.node, bus))
				{
					hasBefore = true;
				}
				else
				{
					hasAfter = true;
				}
			}
		}
		int maxPerLevel = 0;
		int maxBeforePerLevel = 0;
		int maxAfterPerLevel = 0;
		// Counts aligned members per level and per side; the largest counts raise the capacities
		// below so the fixed levels fit.
		if (aligned != null && !aligned.IsEmpty())
		{
			int[] perLevel = new int[bus.LevelCount()];
			int[] beforePerLevel = new int[bus.LevelCount()];
			int[] afterPerLevel = new int[bus.LevelCount()];
			IToggleable alignedIterator = aligned.GetIterator();
			while (alignedIterator.IsEnabled())
			{
				BusMember alignedMember = (BusMember)alignedIterator.GetValue();
				int level = alignedMember.level;
				perLevel[level]++;
				maxPerLevel = System.Math.Max(maxPerLevel, perLevel[level]);
				if (bus.memberProvider != null)
				{
					if (IsPlacedBefore(alignedMember.node, bus))
					{
						beforePerLevel[level]++;
						maxBeforePerLevel = System.Math.Max(maxBeforePerLevel, beforePerLevel[level]);
					}
					else
					{
						afterPerLevel[level]++;
						maxAfterPerLevel = System.Math.Max(maxAfterPerLevel, afterPerLevel[level]);
					}
				}
			}
		}
		else
		{
			// Without aligned members no level was added in CreateBuses, so one is made here.
			bus.AddLevels(1);
		}
		int maxBefore = busDescriptor.MaximumNodesBeforeBus;
		int maxAfter = busDescriptor.MaximumNodesAfterBus;
		// With no limits, each side gets half of 2·ceil(sqrt(memberCount/2)), using integer
		// division. Example: 5 members give 5/2 = 2, sqrt 1.41, ceil 2, so 4 per level and 2 per
		// side.
		if (maxBefore == 0 && maxAfter == 0)
		{
			int defaultPerLevel = 0;
			double halfSize = System.Math.Ceiling(System.Math.Sqrt(memberCount / 2));
			defaultPerLevel = 2 * (int)halfSize;
			int capacity = defaultPerLevel / 2;
			if (maxPerLevel > defaultPerLevel)
			{
				capacity = (int)System.Math.Ceiling((double)maxPerLevel / 2.0);
			}
			int maxSide = System.Math.Max(maxBeforePerLevel, maxAfterPerLevel);
			if (maxSide > capacity)
			{
				capacity = maxSide;
			}
			bus.leftCapacity = capacity;
			bus.rightCapacity = capacity;
		}
		else
		{
			// A side with limit 0 but members wanting it gets 1. Example: before limit 2, after
			// limit 0 with after-members, and 6 aligned on one level: missing 6−3 = 3 goes 2 left
			// and 1 right, giving 4 and 2.
			int leftCapacity = ((maxBefore == 0 && hasBefore) ? 1 : maxBefore);
			int rightCapacity = ((maxAfter == 0 && hasAfter) ? 1 : maxAfter);
			int totalCapacity = leftCapacity + rightCapacity;
			if (maxPerLevel > totalCapacity)
			{
				int missing = maxPerLevel - totalCapacity;
				int rightExtra = missing / 2;
				int leftExtra = missing - rightExtra;
				leftCapacity += leftExtra;
				rightCapacity += rightExtra;
			}
			if (maxBeforePerLevel > leftCapacity)
			{
				leftCapacity = maxBeforePerLevel;
			}
			if (maxAfterPerLevel > rightCapacity)
			{
				rightCapacity = maxAfterPerLevel;
			}
			bus.leftCapacity = leftCapacity;
			bus.rightCapacity = rightCapacity;
		}
		if (aligned != null && !aligned.IsEmpty())
		{
			IToggleable addIterator = aligned.GetIterator();
			while (addIterator.IsEnabled())
			{
				BusMember addedMember = (BusMember)addIterator.GetValue();
				// Aligned members go to their levels whatever the capacity says.
				AddToLevel(bus, addedMember, addedMember.level, null);
			}
		}
		if (unaligned == null || unaligned.IsEmpty())
		{
			return;
		}
		int rootLayer = layoutDataProvider.GetNodeData(bus.busNode).Layer;
		// Members with nearby outside neighbors are placed first; members that only have the bus
		// edge come last.
		ListUtilities.SortWithComparer(unaligned, new LayerDistanceComparer(this, rootLayer, allMembers));
		IToggleable unalignedIterator = unaligned.GetIterator();
		while (unalignedIterator.IsEnabled())
		{
			BusMember unalignedMember = (BusMember)unalignedIterator.GetValue();
			bool placed = false;
			for (int i = 0; i < bus.LevelCount(); i++)
			{
				if (TryMoveToLevel(bus, unalignedMember, -1, i, null, null))
				{
					placed = true;
					break;
				}
			}
			// When no level has room, a new level is added at the end and the member goes there.
			if (!placed)
			{
				bus.AddLevel();
				TryMoveToLevel(bus, unalignedMember, -1, bus.LevelCount() - 1, null, null);
			}
		}
	}

	/// <summary>
	/// Sorts aligned members by top and sweeps downward, starting a new level when a node's top is
	/// below the current level's lowest bottom. Example: boxes [0,10], [5,20], [25,30] get levels
	/// 0, 0, 1. Backward buses mirror the numbers so level 0 lies nearest the root above. Returns
	/// the level count.
	/// </summary>
	private int AssignLevelsFromLayout(BusInfo bus)
	{
		ObjectArrayList aligned = bus.alignedEdges;
		ListUtilities.SortWithComparer(aligned, new CenterComparer(this));
		int level = 0;
		BusMember first = (BusMember)aligned[0];
		double levelBottom = GetNodeBottom(first.node);
		first.level = 0;
		IToggleable iterator = aligned.GetIterator();
		while (iterator.IsEnabled())
		{
			BusMember member = (BusMember)iterator.GetValue();
			Node node = member.node;
			double top = GetNodeTop(node);
			double bottom = GetNodeBottom(node);
			if (top > levelBottom)
			{
				level++;
				levelBottom = bottom;
			}
			else if (bottom > levelBottom)
			{
				levelBottom = bottom;
			}
			member.level = level;
		}
		if (!bus.IsForward())
		{
			IToggleable reverseIterator = aligned.GetIterator();
			while (reverseIterator.IsEnabled())
			{
				BusMember reversedMember = (BusMember)reverseIterator.GetValue();
				reversedMember.level = System.Math.Abs(reversedMember.level - level);
			}
		}
		return level + 1;
	}

	/// <summary>
	/// The node box height is clamped to [minimum, maximum] after scaling and adding the halo on
	/// both sides, and kept centered on the node. Example: y 100, height 40, scale 0.5, halo 5 give
	/// size 30 and top 105.
	/// </summary>
	internal double GetNodeTop(Node node)
	{
		INodeLayout nodeLayout = graph.GetNodeLayout(node);
		double size = System.Math.Max(minimumNodeSize, System.Math.Min(maximumNodeSize, 2.0 * nodeHalo + nodeLayout.Height * nodeScalingFactor));
		return nodeLayout.Y + 0.5 * (nodeLayout.Height - size);
	}

	private double GetNodeBottom(Node node)
	{
		INodeLayout nodeLayout = graph.GetNodeLayout(node);
		double size = System.Math.Max(minimumNodeSize, System.Math.Min(maximumNodeSize, 2.0 * nodeHalo + nodeLayout.Height * nodeScalingFactor));
		return nodeLayout.Y + 0.5 * (nodeLayout.Height + size);
	}

	/// <summary>
	/// Each distinct offset, clamped to at least 1, becomes one level, ranked in ascending order.
	/// Example: offsets 3, 1, 3, 5 give levels 1, 0, 1, 2. Capacity is split as right = max/2 and
	/// left = the rest, so 5 gives 2 and 3.
	/// </summary>
	private void AssignLevelsFromOffsets(BusInfo bus, IDataProvider rootOffsetProvider)
	{
		HashSet seenOffsets = new HashSet();
		ObjectArrayList offsets = new ObjectArrayList();
		IToggleable iterator = bus.busEdges.GetIterator();
		while (iterator.IsEnabled())
		{
			BusMember member = (BusMember)iterator.GetValue();
			// Boxed nullable ints serve as keys in the hash set and data map, so equal offsets
			// match by value.
			System.Nullable<int> offset = System.Math.Max(1, rootOffsetProvider.GetInt(member.node));
			if (seenOffsets.TryAdd(offset))
			{
				offsets.Add(offset);
			}
		}
		ListUtilities.Sort(offsets);
		IDataMap levelByOffset = Maps.CreateHashedDataMap();
		int index;
		for (index = 0; index < offsets.Count; index++)
		{
			levelByOffset.SetInt(offsets[index], index);
		}
		bus.AddLevels(seenOffsets.Count);
		int[] levelSizes = new int[seenOffsets.Count];
		int maxLevelSize = 0;
		IToggleable levelIterator = bus.busEdges.GetIterator();
		while (levelIterator.IsEnabled())
		{
			BusMember levelMember = (BusMember)levelIterator.GetValue();
			int level = levelByOffset.GetInt(System.Math.Max(1, rootOffsetProvider.GetInt(levelMember.node)));
			levelMember.level = level;
			levelSizes[level]++;
			if (levelSizes[level] > maxLevelSize)
			{
				maxLevelSize = levelSizes[level];
			}
		}
		bus.rightCapacity = maxLevelSize / 2;
		bus.leftCapacity = maxLevelSize - bus.rightCapacity;
		IToggleable addIterator = bus.busEdges.GetIterator();
		while (addIterator.IsEnabled())
		{
			BusMember addedMember = (BusMember)addIterator.GetValue();
			AddToLevel(bus, addedMember, addedMember.level, null);
		}
	}

	/// <summary>
	/// Moves unaligned members with outside neighbors to levels closer to those neighbors, then
	/// fills free slots on lower levels with leaf members from the highest levels. Returns true
	/// when anything moved, so the caller removes emptied layers.
	/// </summary>
	private bool ImproveLevels(ILayers layers, BusInfo bus)
	{
		ObjectArrayList unaligned = bus.unalignedEdges;
		bool result = false;
		if (unaligned != null && !unaligned.IsEmpty())
		{
			// Per level, the unaligned members whose only edge is the bus edge; these can be
			// swapped or moved freely.
			ObjectArrayList leafLevels = new ObjectArrayList(bus.LevelCount());
			HashSet unalignedSet = new HashSet(unaligned);
			for (int i = 0; i < bus.LevelCount(); i++)
			{
				zaldaNia.Algorithms.YList leaves = new zaldaNia.Algorithms.YList();
				leafLevels.Add(leaves);
				IToggleable iterator = bus.GetLevel(i).GetForwardIterator();
				while (iterator.IsEnabled())
				{
					BusMember member = (BusMember)iterator.GetValue();
					if (unalignedSet.Contains(member) && member.node.Degree == 1)
					{
						leaves.Add(member);
					}
				}
			}
			IToggleable unalignedIterator = unaligned.GetIterator();
			while (unalignedIterator.IsEnabled())
			{
				BusMember unalignedMember = (BusMember)unalignedIterator.GetValue();
				Edge busEdge = unalignedMember.edge;
				Node memberNode = unalignedMember.node;
				// Leaves have no neighbors to get closer to.
				if (memberNode.Degree <= 1)
				{
					continue;
				}
				Edge[] otherEdges = new Edge[memberNode.Degree - 1];
				int otherCount = 0;
				IEdgeCursor edgeCursor = memberNode.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (edge != busEdge)
					{
						otherEdges[otherCount++] = edge;
					}
					edgeCursor.Next();
				}
				int memberLayer = layoutDataProvider.GetNodeData(memberNode).Layer;
				int currentLevel = GetLevelIndex(bus, memberLayer);
				int[] neighborLayers = new int[otherEdges.Length];
				bool[] occupiedLevels = new bool[bus.LevelCount()];
				for (int j = 0; j < otherEdges.Length; j++)
				{
					Edge otherEdge = otherEdges[j];
					int layer = layoutDataProvider.GetNodeData(otherEdge.Opposite(memberNode)).Layer;
					neighborLayers[j] = layer;
					int neighborLevel = GetLevelIndex(bus, layer);
					if (neighborLevel >= 0 && neighborLevel < bus.LevelCount())
					{
						occupiedLevels[neighborLevel] = true;
					}
				}
				// Example: a member on layer 4 with neighbors on layers 7 and 8 scores 3+4 = 7. A
				// free level on layer 6 scores 1+2 = 3, so it becomes a candidate.
				int currentDistance = SumLayerDistance(memberLayer, neighborLayers);
				ObjectArrayList candidates = new ObjectArrayList();
				IDataMap distances = Maps.CreateHashedDataMap();
				for (int k = 0; k < bus.LevelCount(); k++)
				{
					// Levels that already hold a neighbor are skipped, along with the current
					// level.
					if (k == currentLevel || occupiedLevels[k])
					{
						continue;
					}
					int distance = SumLayerDistance(GetLayerIndex(bus, k), neighborLayers);
					if (distance < currentDistance)
					{
						System.Nullable<int> candidate = k;
						candidates.Add(candidate);
						distances.SetInt(candidate, distance);
					}
				}
				if (candidates.IsEmpty())
				{
					continue;
				}
				// The closest candidate is tried first; the first move that succeeds ends the
				// search.
				ListUtilities.SortWithComparer(candidates, new EdgeIntComparer(distances));
				for (int l = 0; l < candidates.Count; l++)
				{
					System.Nullable<int> candidateLevel = (int?)candidates[l];
					int targetLevel = LangSupport.ConvertToInt32(candidateLevel);
					if (TryMoveToLevel(bus, unalignedMember, currentLevel, targetLevel, layers, leafLevels))
					{
						result = true;
						break;
					}
				}
			}
			// Compaction: each level below the last with free slots takes leaves from the highest
			// level downward until its slots are used.
			for (int m = 0; m < bus.LevelCount() - 1; m++)
			{
				zaldaNia.Algorithms.YList levelList = bus.GetLevel(m);
				if (levelList.Count >= bus.leftCapacity + bus.rightCapacity)
				{
					continue;
				}
				int freeSlots = bus.leftCapacity + bus.rightCapacity - levelList.Count;
				for (int sourceLevel = bus.LevelCount() - 1; sourceLevel > m; sourceLevel--)
				{
					if (freeSlots <= 0)
					{
						break;
					}
					zaldaNia.Algorithms.YList sourceLeaves = (zaldaNia.Algorithms.YList)leafLevels[sourceLevel];
					if (sourceLeaves.IsEmpty())
					{
						continue;
					}
					for (ListCell listCell = sourceLeaves.FirstCell; listCell != null; listCell = listCell.Succ())
					{
						if (freeSlots <= 0)
						{
							break;
						}
						BusMember leaf = (BusMember)listCell.Info;
						if (TryMoveToLevel(bus, leaf, sourceLevel, m, layers, null))
						{
							freeSlots--;
							sourceLeaves.RemoveCell(listCell);
							((zaldaNia.Algorithms.YList)leafLevels[m]).Add(leaf);
							result = true;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Moves the member when the target level has room. Otherwise, when leafLevels is given, it
	/// tries to make room by moving a leaf from the target level to the member's old level, or to
	/// any other level with room, and then moves the member. A fromLevel of -1 means the member is
	/// not in any level yet.
	/// </summary>
	private bool TryMoveToLevel(BusInfo bus, BusMember member, int fromLevel, int toLevel, ILayers layers, ObjectArrayList leafLevels)
	{
		if (HasCapacity(bus, member, null, toLevel))
		{
			MoveToLevel(bus, member, toLevel, fromLevel, layers);
			return true;
		}
		if (leafLevels != null)
		{
			zaldaNia.Algorithms.YList leaves = (zaldaNia.Algorithms.YList)leafLevels[toLevel];
			ListCell listCell = leaves.FirstCell;
			while (listCell != null)
			{
				BusMember leaf = (BusMember)listCell.Info;
				int targetLevel = -1;
				// The member being moved counts as leaving fromLevel, so the leaf may take its
				// slot.
				if (HasCapacity(bus, leaf, member, fromLevel))
				{
					targetLevel = fromLevel;
				}
				else
				{
					int leafLevel = leaf.level;
					for (int i = 0; i < bus.LevelCount(); i++)
					{
						if (i != fromLevel && i != leafLevel && HasCapacity(bus, leaf, null, i))
						{
							targetLevel = i;
							break;
						}
					}
				}
				if (targetLevel != -1)
				{
					MoveToLevel(bus, leaf, targetLevel, toLevel, layers);
					MoveToLevel(bus, member, toLevel, fromLevel, layers);
					((zaldaNia.Algorithms.YList)leafLevels[targetLevel]).Add(leaf);
					leaves.RemoveCell(listCell);
					return true;
				}
				listCell = listCell.Succ();
			}
		}
		return false;
	}

	/// <summary>
	/// With sides from a provider, only the member's own side is checked; otherwise only the
	/// level's total. A replaced member counts as already gone.
	/// </summary>
	private bool HasCapacity(BusInfo bus, BusMember member, BusMember replaced, int level)
	{
		if (bus.memberProvider != null)
		{
			int leftCount = bus.GetLeftCount(level);
			int rightCount = bus.GetRightCount(level);
			if (replaced != null)
			{
				if (IsPlacedBefore(replaced.node, bus))
				{
					leftCount--;
				}
				else
				{
					rightCount--;
				}
			}
			bool before = IsPlacedBefore(member.node, bus);
			if (before && leftCount < bus.leftCapacity)
			{
				return true;
			}
			if (!before && rightCount < bus.rightCapacity)
			{
				return true;
			}
			return false;
		}
		int count = ((replaced != null) ? (bus.GetLevel(level).Count - 1) : bus.GetLevel(level).Count);
		return count < bus.rightCapacity + bus.leftCapacity;
	}

	/// <summary>
	/// Also adds the node to its layer when layers is given. The member is always appended at the
	/// end; only the left count records which side it went to.
	/// </summary>
	private void AddToLevel(BusInfo bus, BusMember member, int level, ILayers layers)
	{
		if (layers != null)
		{
			layers.GetLayer(GetLayerIndex(bus, level)).Add(member.node);
		}
		if (bus.memberProvider != null)
		{
			if (IsPlacedBefore(member.node, bus))
			{
				bus.levelOffsets[level]++;
			}
		}
		else
		{
			int leftCount = bus.GetLeftCount(level);
			int rightCount = bus.GetRightCount(level);
			// Without a provider, a member goes left when left is under capacity and smaller than
			// right, or when right is full. Example with capacities 2 and 2: counts (0,0) give
			// right, (0,1) give left, (1,1) give right, (1,2) give left.
			if ((leftCount < bus.leftCapacity && leftCount < rightCount) || rightCount >= bus.rightCapacity)
			{
				bus.levelOffsets[level]++;
			}
		}
		bus.GetLevel(level).Add(member);
		member.level = level;
	}

	/// <summary>
	/// Adds to the new level before removing from the old one, so both levels stay consistent with
	/// their counts.
	/// </summary>
	private void MoveToLevel(BusInfo bus, BusMember member, int newLevel, int oldLevel, ILayers layers)
	{
		AddToLevel(bus, member, newLevel, layers);
		if (oldLevel >= 0)
		{
			bus.GetLevel(oldLevel).Remove(member);
			if (layers != null)
			{
				layers.GetLayer(GetLayerIndex(bus, oldLevel)).Remove(member.node);
			}
			if (bus.memberProvider != null)
			{
				if (IsPlacedBefore(member.node, bus))
				{
					bus.levelOffsets[oldLevel]--;
				}
			}
			else if (bus.GetLeftCount(oldLevel) >= bus.GetRightCount(oldLevel))
			{
				bus.levelOffsets[oldLevel]--;
			}
		}
	}

	private static int SumLayerDistance(int layer, int[] otherLayers)
	{
		int sum = 0;
		for (int i = 0; i < otherLayers.Length; i++)
		{
			sum += System.Math.Abs(layer - otherLayers[i]);
		}
		return sum;
	}

	/// <summary>
	/// Walks outward from the root, one layer per level. A fresh layer is inserted when the next
	/// layer is missing, holds a neighbor of members on this or later levels (only when edges were
	/// hidden), or lies outside the parent group's layer range.
	/// </summary>
	private void InsertLayers(BusInfo bus, ILayers layers, HashSet allMembers)
	{
		bool hasHiddenEdges = bus.hasHiddenEdges;
		if (bus.IsForward())
		{
			int layer = layoutDataProvider.GetNodeData(bus.busNode).Layer + 1;
			int level = 0;
			for (; level < bus.LevelCount(); level++)
			{
				if (layer >= layers.Size() || (hasHiddenEdges && HasConflictingNeighbor(bus, level, layer, allMembers)) || IsOutsideGroupRange(bus, layer))
				{
					layers.Insert(LayerType.Normal, layer);
				}
				layer++;
			}
			return;
		}
		int backwardLayer = layoutDataProvider.GetNodeData(bus.busNode).Layer - 1;
		for (int i = 0; i < bus.LevelCount(); i++)
		{
			if (backwardLayer < 0 || (hasHiddenEdges && HasConflictingNeighbor(bus, i, backwardLayer, allMembers)) || IsOutsideGroupRange(bus, backwardLayer))
			{
				// An insertion at backwardLayer+1 pushes the root and the layers already used
				// down, so backwardLayer still names the same existing layer for the next level.
				layers.Insert(LayerType.Normal, backwardLayer + 1);
			}
			else
			{
				backwardLayer--;
			}
		}
	}

	private bool IsOutsideGroupRange(BusInfo bus, int layer)
	{
		// Only a group with both a first and a last layer can rule a layer out.
		GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(groupHierarchy.GetParentGroup(bus.dummyNode));
		if (groupInfo != null && groupInfo.FirstLayer != null && groupInfo.LastLayer != null && !IsWithinLayerRange(layer, groupInfo))
		{
			return true;
		}
		return false;
	}

	private static bool IsWithinLayerRange(int layer, GroupNodeInfo groupInfo)
	{
		if (layer < groupInfo.FirstLayer.Index)
		{
			return false;
		}
		if (layer > groupInfo.LastLayer.Index)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Level i goes to the layer i+1 below a forward root or i+1 above a backward root. Members
	/// without a swimlane inherit the root's.
	/// </summary>
	private void AssignMemberLayers(BusInfo bus, ILayers layers)
	{
		Node root = bus.busNode;
		INodeData rootData = layoutDataProvider.GetNodeData(root);
		int layerIndex = (bus.IsForward() ? (rootData.Layer + 1) : (rootData.Layer - 1));
		for (int i = 0; i < bus.LevelCount(); i++)
		{
			ILayer layer = layers.GetLayer(layerIndex);
			IToggleable iterator = bus.GetLevel(i).GetForwardIterator();
			while (iterator.IsEnabled())
			{
				Node memberNode = ((BusMember)iterator.GetValue()).node;
				CopySwimlane(layoutDataProvider.GetNodeData(memberNode), rootData);
				layer.Add(memberNode);
			}
			if (bus.IsForward())
			{
				layerIndex++;
			}
			else
			{
				layerIndex--;
			}
		}
	}

	/// <summary>
	/// True when a member on startLevel or later has a non-member neighbor (other than the root) in
	/// the given layer.
	/// </summary>
	private bool HasConflictingNeighbor(BusInfo bus, int startLevel, int layer, HashSet allMembers)
	{
		Node root = bus.busNode;
		for (int i = startLevel; i < bus.LevelCount(); i++)
		{
			IToggleable iterator = bus.GetLevel(i).GetForwardIterator();
			while (iterator.IsEnabled())
			{
				Node memberNode = ((BusMember)iterator.GetValue()).node;
				IEdgeCursor edgeCursor = memberNode.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Node opposite = edgeCursor.Edge.Opposite(memberNode);
					if (opposite != root && !allMembers.Contains(opposite) && layoutDataProvider.GetNodeData(opposite).Layer == layer)
					{
						return true;
					}
					edgeCursor.Next();
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Each bus gets the id "Bus.Id.&lt;n&gt;" by its place in the bus list, and BuildBus builds
	/// its chain. The label map for original labels only exists when labels are given.
	/// </summary>
	internal virtual void BuildBusNodes(ILayers layers, zaldaNia.Layout.Hierarchic.IItemFactory itemFactory, IEdgeMap labelMap, IDataProvider labelProvider, HierarchicLayoutCore.IncrementalHintProvider hintProvider)
	{
		if (buses == null)
		{
			return;
		}
		int busIndex = 0;
		if (labelProvider != null)
		{
			originalLabelMap = graph.CreateEdgeMap();
		}
		IToggleable iterator = buses.GetIterator();
		while (iterator.IsEnabled())
		{
			BusInfo bus = (BusInfo)iterator.GetValue();
			object busId = CreateBusId(bus.busNode, null, busIndex);
			BuildBus(bus, busId, layers, itemFactory, labelMap, labelProvider, hintProvider);
			busIndex++;
		}
		groupHierarchy.UpdateGroupLayers(layers);
		groupHierarchy.ApplyGroupLayerOrder(layers);
	}

	private object CreateBusId(Node root, zaldaNia.Algorithms.EdgeList edges, int index)
	{
		return "Bus.Id." + index.ToString();
	}

	/// <summary>
	/// Builds the chain root → d1 → d2 … . The dummy for level i is placed in the layer of level
	/// i−1, and level i's members are rewired to hang from it. Level 0 members stay on the root. A
	/// one-level bus gets a single dummy linked to the root, with no rewiring. All member edges are
	/// grouped at their root end by busId.
	/// </summary>
	private void BuildBus(BusInfo bus, object busId, ILayers layers, zaldaNia.Layout.Hierarchic.IItemFactory itemFactory, IEdgeMap labelMap, IDataProvider labelProvider, HierarchicLayoutCore.IncrementalHintProvider hintProvider)
	{
		Node root = bus.busNode;
		INodeData rootData = layoutDataProvider.GetNodeData(root);
		Node previous = root;
		bus.busDummies = new Node[bus.LevelCount()];
		EdgeLayoutDescriptor firstDescriptor = CreateBusEdgeDescriptor(bus);
		EdgeLayoutDescriptor innerDescriptor = firstDescriptor.CreateCopy();
		// Only the first chain edge keeps the members' minimum segment at the root; inner chain
		// edges have none.
		innerDescriptor.MinimumLastSegmentLength = 0.0;
		innerDescriptor.MinimumFirstSegmentLength = 0.0;
		int layer = layoutDataProvider.GetNodeData(((BusMember)bus.GetLevel(0).First).node).Layer;
		Edge firstBusEdge = null;
		for (int i = 0; i < bus.LevelCount(); i++)
		{
			if (i > 0)
			{
				SwimlaneDescriptor swimlane = rootData.SwimLaneDescriptor;
				Node busDummy = itemFactory.CreateBusDummyNode(layers.GetLayer(layer), bus.dummyNode, swimlane);
				CopySwimlane(layoutDataProvider.GetNodeData(busDummy), rootData);
				EdgeLayoutDescriptor descriptor = ((i == 1) ? firstDescriptor : innerDescriptor);
				Edge busEdge = ((!bus.IsForward()) ? itemFactory.CreateBusDummyEdge(busDummy, previous, descriptor, busId, false) : itemFactory.CreateBusDummyEdge(previous, busDummy, descriptor, busId, true));
				if (hintProvider != null)
				{
					hintProvider.SetHint(busEdge, HierarchicLayoutCore.IncrementalHint.SequenceHint);
				}
				if (i == 1)
				{
					firstBusEdge = busEdge;
				}
				// Layer moves to level i's layer so the next dummy sits there.
				if (i < bus.LevelCount() - 1)
				{
					layer = layoutDataProvider.GetNodeData(((BusMember)bus.GetLevel(i).First).node).Layer;
				}
				IToggleable memberIterator = bus.GetLevel(i).GetForwardIterator();
				while (memberIterator.IsEnabled())
				{
					BusMember member = (BusMember)memberIterator.GetValue();
					Edge memberEdge = member.edge;
					if (bus.IsForward())
					{
						graph.ChangeEdge(memberEdge, busDummy, member.node);
						// The rewired end is anchored at the dummy's center.
						graph.SetSourcePointRel(memberEdge, YPoint.Origin);
					}
					else
					{
						graph.ChangeEdge(memberEdge, member.node, busDummy);
						graph.SetTargetPointRel(memberEdge, YPoint.Origin);
					}
					// Labels near the bus end move to the first chain edge, appended to its labels
					// so far. The member keeps the rest, or an empty array, and its original
					// labels are saved for RestoreLabels.
					LabelLayoutData[][] splitLabels = SplitLabels(bus, memberEdge, labelProvider);
					if (splitLabels != null)
					{
						LabelLayoutData[] memberLabels = splitLabels[0];
						LabelLayoutData[] busLabelsPart = splitLabels[1];
						LabelLayoutData[] existingLabels = (LabelLayoutData[])labelProvider.Get(firstBusEdge);
						labelMap.Set(memberEdge, (memberLabels == null) ? new LabelLayoutData[0] : memberLabels);
						if (existingLabels != null && existingLabels.Length != 0)
						{
							LabelLayoutData[] combined = new LabelLayoutData[busLabelsPart.Length + existingLabels.Length];
							Array.Copy(existingLabels, 0, combined, 0, existingLabels.Length);
							Array.Copy(busLabelsPart, 0, combined, existingLabels.Length, busLabelsPart.Length);
							labelMap.Set(firstBusEdge, combined);
						}
						else
						{
							labelMap.Set(firstBusEdge, busLabelsPart);
						}
						originalLabelMap.Set(memberEdge, labelProvider.Get(memberEdge));
					}
				}
				bus.busDummies[i] = busDummy;
				previous = busDummy;
			}
			else if (bus.LevelCount() == 1)
			{
				SwimlaneDescriptor singleSwimlane = rootData.SwimLaneDescriptor;
				Node singleDummy = itemFactory.CreateBusDummyNode(layers.GetLayer(layer), bus.dummyNode, singleSwimlane);
				CopySwimlane(layoutDataProvider.GetNodeData(singleDummy), rootData);
				Edge singleEdge = ((!bus.IsForward()) ? itemFactory.CreateBusDummyEdge(singleDummy, root, firstDescriptor, busId, false) : itemFactory.CreateBusDummyEdge(root, singleDummy, firstDescriptor, busId, true));
				if (hintProvider != null)
				{
					hintProvider.SetHint(singleEdge, HierarchicLayoutCore.IncrementalHint.SequenceHint);
				}
				bus.busDummies[i] = singleDummy;
			}
			IToggleable groupIterator = bus.GetLevel(i).GetForwardIterator();
			while (groupIterator.IsEnabled())
			{
				Edge groupedEdge = ((BusMember)groupIterator.GetValue()).edge;
				IEdgeData edgeData = layoutDataProvider.GetEdgeData(groupedEdge);
				if (bus.IsForward())
				{
					itemFactory.SetTemporaryEdgeGroups(groupedEdge, busId, edgeData.TargetGroup);
				}
				else
				{
					itemFactory.SetTemporaryEdgeGroups(groupedEdge, edgeData.SourceGroup, busId);
				}
			}
		}
	}

	/// <summary>
	/// Splits an edge's labels into {member part, bus part}. For a forward bus with a non-reversed
	/// label, labels at source, source port or center join the bus part; the other cases use the
	/// target-side tests. Returns null when there are no labels or none joins the bus, and {null,
	/// labels} when all do.
	/// </summary>
	private LabelLayoutData[][] SplitLabels(BusInfo bus, Edge edge, IDataProvider labelProvider)
	{
		if (labelProvider != null)
		{
			LabelLayoutData[] labels = (LabelLayoutData[])labelProvider.Get(edge);
			if (labels != null && labels.Length != 0)
			{
				YList busPart = new YList();
				YList memberPart = new YList();
				LabelLayoutData[][] result = new LabelLayoutData[2][];
				for (int i = 0; i < labels.Length; i++)
				{
					LabelLayoutData labelLayoutData = labels[i];
					bool reversed = IsReversedLabel(labelLayoutData);
					PreferredPlacementDescriptor preferredPlacementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
					if ((bus.IsForward() && !reversed) || (!bus.IsForward() && reversed))
					{
						if (!preferredPlacementDescriptor.IsAtSource && !preferredPlacementDescriptor.IsAtSourcePort && !preferredPlacementDescriptor.IsAtCenter)
						{
							memberPart.Add(labelLayoutData);
						}
						else
						{
							busPart.Add(labelLayoutData);
						}
					}
					else if (!preferredPlacementDescriptor.IsAtTarget && !preferredPlacementDescriptor.IsAtTargetPort && !preferredPlacementDescriptor.IsAtCenter)
					{
						memberPart.Add(labelLayoutData);
					}
					else
					{
						busPart.Add(labelLayoutData);
					}
				}
				if (busPart.Count == labels.Length)
				{
					result[1] = labels;
					return result;
				}
				if (busPart.Count > 0)
				{
					result[0] = (LabelLayoutData[])memberPart.ToArray(new LabelLayoutData[memberPart.Count]);
					result[1] = (LabelLayoutData[])busPart.ToArray(new LabelLayoutData[busPart.Count]);
					return result;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Sorts each level by position, raises the critical priority of the chain edges to at least
	/// 100, and fills an alignment map that pairs each member on level j+1 with the member of the
	/// same rank on level j. The right side is paired outward from the bus and the left side inward
	/// from the bus.
	/// </summary>
	internal virtual void AlignBusNodes(zaldaNia.Layout.Hierarchic.IItemFactory itemFactory)
	{
		if (buses == null)
		{
			return;
		}
		INodeMap alignMap = Maps.CreateHashedNodeMap();
		graph.AddDataProvider("y.layout.hierarchic.incremental.SimlexNodePlacer.NODE_TO_ALIGN_WITH", alignMap);
		IToggleable iterator = buses.GetIterator();
		while (iterator.IsEnabled())
		{
			BusInfo bus = (BusInfo)iterator.GetValue();
			SortLevels(bus);
			if (bus.LevelCount() < 2)
			{
				continue;
			}
			for (int i = 1; i < bus.LevelCount(); i++)
			{
				Node busDummy = bus.busDummies[i];
				Edge inEdge = busDummy.FirstInEdge;
				if (inEdge != null)
				{
					int inPriority = layoutDataProvider.GetEdgeData(inEdge).CriticalEdgePriority;
					itemFactory.SetTemporaryCriticalEdgePriority(inEdge, System.Math.Max(MinCriticalEdgePriority, inPriority));
				}
				Edge outEdge = busDummy.FirstOutEdge;
				if (outEdge != null)
				{
					int outPriority = layoutDataProvider.GetEdgeData(outEdge).CriticalEdgePriority;
					itemFactory.SetTemporaryCriticalEdgePriority(outEdge, System.Math.Max(MinCriticalEdgePriority, outPriority));
				}
			}
			for (int j = 0; j < bus.LevelCount() - 1; j++)
			{
				ListCell[] cells = bus.GetLevelCells(j);
				ListCell[] nextCells = bus.GetLevelCells(j + 1);
				ListCell rightCell = cells[0];
				ListCell nextRightCell = nextCells[0];
				while (rightCell != null)
				{
					if (nextRightCell == null)
					{
						break;
					}
					BusMember member = (BusMember)rightCell.Info;
					BusMember nextMember = (BusMember)nextRightCell.Info;
					if (bus.IsForward())
					{
						// Example: right sides [a, b] on level 0 and [c] on level 1 align c's node
						// with a's node; b stays unpaired.
						alignMap.Set(nextMember.edge.Target, member.edge.Target);
					}
					else
					{
						alignMap.Set(member.edge.Source, nextMember.edge.Source);
					}
					rightCell = rightCell.Succ();
					nextRightCell = nextRightCell.Succ();
				}
				ListCell leftCell = cells[1];
				ListCell nextLeftCell = nextCells[1];
				while (leftCell != null)
				{
					if (nextLeftCell == null)
					{
						break;
					}
					BusMember leftMember = (BusMember)leftCell.Info;
					BusMember nextLeftMember = (BusMember)nextLeftCell.Info;
					if (bus.IsForward())
					{
						alignMap.Set(nextLeftMember.edge.Target, leftMember.edge.Target);
					}
					else
					{
						alignMap.Set(leftMember.edge.Source, nextLeftMember.edge.Source);
					}
					leftCell = leftCell.Pred();
					nextLeftCell = nextLeftCell.Pred();
				}
			}
		}
	}

	private void SortLevels(BusInfo bus)
	{
		for (int i = 0; i < bus.LevelCount(); i++)
		{
			zaldaNia.Algorithms.YList yList = bus.GetLevel(i);
			yList.Sort(new PositionComparer(layoutDataProvider));
		}
	}

	/// <summary>
	/// Reconnects member and chain edges leaving each dummy to the root, joining the chain's bends
	/// into their paths, then removes the chain dummies and group dummies and undoes the edge
	/// reversals made in CreateBuses.
	/// </summary>
	internal virtual void RemoveBusDummies(IEdgeMap labelMap)
	{
		if (buses == null)
		{
			return;
		}
		IToggleable iterator = buses.GetIterator();
		while (iterator.IsEnabled())
		{
			BusInfo bus = (BusInfo)iterator.GetValue();
			if (bus.LevelCount() > 1)
			{
				Node root = bus.busNode;
				for (int i = 1; i < bus.LevelCount(); i++)
				{
					Node busDummy = bus.busDummies[i];
					if (bus.IsForward())
					{
						// The chain path without its last point (the dummy) is put in front of
						// each outgoing path. Levels run upward, so an outgoing chain edge is
						// itself rerouted and the next dummy's incoming path already starts at the
						// root.
						YList busPath = graph.GetPathList(busDummy.FirstInEdge);
						busPath.PopLast();
						IEdgeCursor edgeCursor = new zaldaNia.Algorithms.EdgeList(busDummy.GetOutEdgeCursor(null)).Edges();
						while (edgeCursor.Ok)
						{
							Edge edge = edgeCursor.Edge;
							YList path = graph.GetPathList(edge);
							for (ListCell listCell = busPath.LastCell; listCell != null; listCell = listCell.Pred())
							{
								path.AddFirst(listCell.Info);
							}
							graph.ChangeEdge(edge, root, edge.Target);
							graph.SetPath(edge, path);
							RestoreLabels(edge, labelMap);
							edgeCursor.Next();
						}
					}
					else
					{
						// Backward: the member path drops its end at the dummy and gets the chain
						// path without its first point appended, then ends at the root.
						YList backwardBusPath = graph.GetPathList(busDummy.FirstOutEdge);
						backwardBusPath.Pop();
						IEdgeCursor inCursor = new zaldaNia.Algorithms.EdgeList(busDummy.GetInEdgeCursor(null)).Edges();
						while (inCursor.Ok)
						{
							Edge inEdge = inCursor.Edge;
							YList inPath = graph.GetPathList(inEdge);
							inPath.PopLast();
							inPath.AddAll(backwardBusPath);
							graph.ChangeEdge(inEdge, inEdge.Source, root);
							graph.SetPath(inEdge, inPath);
							RestoreLabels(inEdge, labelMap);
							inCursor.Next();
						}
					}
					graph.RemoveNode(busDummy);
				}
			}
			else
			{
				graph.RemoveNode(bus.busDummies[0]);
			}
			graph.RemoveNode(bus.dummyNode);
		}
		if (reversedEdges != null)
		{
			IEdgeCursor reversedCursor = reversedEdges.Edges();
			while (reversedCursor.Ok)
			{
				edgeReverser.Reverse(graph, layoutDataProvider, reversedCursor.Edge);
				reversedCursor.Next();
			}
		}
	}

	/// <summary>
	/// Puts back labels saved in BuildBus; edges whose labels were not split are left alone.
	/// </summary>
	private void RestoreLabels(Edge edge, IEdgeMap labelMap)
	{
		if (originalLabelMap != null)
		{
			object obj = originalLabelMap.Get(edge);
			if (obj != null)
			{
				labelMap.Set(edge, obj);
			}
		}
	}

	/// <summary>
	/// Restores or removes the replaced grouping providers, disposes the overlay maps and clears
	/// all bus state. A later call returns at once because buses is null.
	/// </summary>
	public virtual void ReleaseResources()
	{
		if (buses == null)
		{
			return;
		}
		graph.RemoveDataProvider("y.layout.hierarchic.incremental.SimlexNodePlacer.NODE_TO_ALIGN_WITH");
		if (originalNodeIds != null)
		{
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalNodeIds);
		}
		else
		{
			graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
		}
		if (originalGroups != null)
		{
			graph.AddDataProvider(GroupingKeys.GroupDpKey, originalGroups);
		}
		else
		{
			graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
		}
		if (originalParentIds != null)
		{
			graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, originalParentIds);
		}
		else
		{
			graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
		}
		graph.DisposeNodeMap(groupMap);
		graph.DisposeNodeMap(parentIdMap);
		if (originalLabelMap != null)
		{
			graph.DisposeEdgeMap(originalLabelMap);
		}
		hider = null;
		parentIdMap = null;
		groupMap = null;
		originalLabelMap = null;
		reversedLabels = null;
		busLabels = null;
		groupHierarchy = null;
		memberMap = null;
		buses = null;
		busByDummy = null;
		notBeforeNodes = null;
		busLayers = null;
		// Only the provider CreateBuses added is removed; offsets given by the caller stay.
		if (rootOffsetProviderAdded)
		{
			graph.RemoveDataProvider(BusDescriptor.RootOffsetDpKey);
		}
		graph.RemoveDataProvider(InstanceDpKey);
	}

	/// <summary>
	/// Copies the swimlane only when the target has none and its node data can be written.
	/// </summary>
	private static void CopySwimlane(INodeData target, INodeData source)
	{
		if (source.SwimLaneDescriptor != null && target.SwimLaneDescriptor == null && target is INodeDataWriter)
		{
			((INodeDataWriter)target).SetSwimlane(source.SwimLaneDescriptor);
		}
	}

	/// <summary>
	/// Hides every bus group dummy, then walks up from each dummy's parent and hides each group
	/// whose children are all hidden. The hidden groups are returned for ShowBusNodes.
	/// </summary>
	internal virtual NodeList HideBusNodes(zaldaNia.Layout.LayoutGraph layoutGraph)
	{
		if (buses != null)
		{
			NodeList parents = new NodeList();
			NodeList hiddenGroups = new NodeList();
			IToggleable iterator = buses.GetIterator();
			while (iterator.IsEnabled())
			{
				BusInfo bus = (BusInfo)iterator.GetValue();
				layoutGraph.Hide(bus.dummyNode);
				parents.Add(groupHierarchy.GetParentGroup(bus.dummyNode));
			}
			INodeCursor nodeCursor = parents.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				while (node != null && node.Graph != null && AreAllChildrenHidden(node))
				{
					hiddenGroups.Add(node);
					layoutGraph.Hide(node);
					node = groupHierarchy.GetParentGroup(node);
				}
				nodeCursor.Next();
			}
			return hiddenGroups;
		}
		return null;
	}

	/// <summary>
	/// A node whose Graph is null counts as hidden.
	/// </summary>
	private bool AreAllChildrenHidden(Node group)
	{
		INodeCursor nodeCursor = groupHierarchy.GetChildNodes(group).Nodes();
		while (nodeCursor.Ok)
		{
			if (nodeCursor.Node.Graph != null)
			{
				return false;
			}
			nodeCursor.Next();
		}
		return true;
	}

	/// <summary>
	/// Unhides the groups first and the bus dummies after them.
	/// </summary>
	internal virtual void ShowBusNodes(zaldaNia.Layout.LayoutGraph layoutGraph, NodeList hiddenGroups)
	{
		if (buses != null)
		{
			if (hiddenGroups != null)
			{
				INodeCursor nodeCursor = hiddenGroups.Nodes();
				while (nodeCursor.Ok)
				{
					layoutGraph.Unhide(nodeCursor.Node);
					nodeCursor.Next();
				}
			}
			IToggleable iterator = buses.GetIterator();
			while (iterator.IsEnabled())
			{
				BusInfo bus = (BusInfo)iterator.GetValue();
				layoutGraph.Unhide(bus.dummyNode);
			}
		}
	}

	/// <summary>
	/// Takes the routing style and port optimization from the first member edge and the largest
	/// minimum values over all members. Segment minimums are turned so "first" means the root end:
	/// an edge member→root adds its last-segment minimum. Only the root-side minimum is kept.
	/// </summary>
	private EdgeLayoutDescriptor CreateBusEdgeDescriptor(BusInfo bus)
	{
		Edge firstEdge = ((BusMember)bus.busEdges[0]).edge;
		EdgeLayoutDescriptor edgeLayoutDescriptor = layoutDataProvider.GetEdgeData(firstEdge).EdgeLayoutDescriptor;
		EdgeLayoutDescriptor busDescriptor = new EdgeLayoutDescriptor();
		busDescriptor.RoutingStyle = edgeLayoutDescriptor.RoutingStyle;
		busDescriptor.SourcePortOptimization = edgeLayoutDescriptor.SourcePortOptimization;
		busDescriptor.TargetPortOptimization = edgeLayoutDescriptor.TargetPortOptimization;
		busDescriptor.RecursiveEdgeStyle = RecursiveEdgeStyle.Off;
		busDescriptor.DirectGroupContentEdgeRouting = false;
		double minFirstSegment = 0.0;
		double minLastSegment = 0.0;
		double minLength = 0.0;
		double minOctilinearSegment = 0.0;
		double minSlope = 0.0;
		double minDistance = 0.0;
		Node root = bus.busNode;
		IToggleable iterator = bus.busEdges.GetIterator();
		while (iterator.IsEnabled())
		{
			Edge edge = ((BusMember)iterator.GetValue()).edge;
			EdgeLayoutDescriptor memberDescriptor = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor;
			bool atSource = edge.Source == root;
			minFirstSegment = System.Math.Max(minFirstSegment, atSource ? memberDescriptor.MinimumFirstSegmentLength : memberDescriptor.MinimumLastSegmentLength);
			minLastSegment = System.Math.Max(minLastSegment, atSource ? memberDescriptor.MinimumLastSegmentLength : memberDescriptor.MinimumFirstSegmentLength);
			minLength = System.Math.Max(minLength, memberDescriptor.MinimumLength);
			minOctilinearSegment = System.Math.Max(minOctilinearSegment, memberDescriptor.MinimumOctilinearSegmentLength);
			minSlope = System.Math.Max(minSlope, memberDescriptor.MinimumSlope);
			minDistance = System.Math.Max(minDistance, memberDescriptor.MinimumDistance);
		}
		if (bus.IsForward())
		{
			busDescriptor.MinimumFirstSegmentLength = minFirstSegment;
			busDescriptor.MinimumLastSegmentLength = 0.0;
		}
		else
		{
			busDescriptor.MinimumFirstSegmentLength = 0.0;
			busDescriptor.MinimumLastSegmentLength = minLastSegment;
		}
		busDescriptor.MinimumLength = minLength;
		busDescriptor.MinimumOctilinearSegmentLength = minOctilinearSegment;
		busDescriptor.MinimumSlope = minSlope;
		busDescriptor.MinimumDistance = minDistance;
		return busDescriptor;
	}

	/// <summary>
	/// Example: root on layer 3 gives level 0 → layer 4 forward or layer 2 backward. GetLevelIndex
	/// inverts this: forward layer 6 → |3+1−6| = 2.
	/// </summary>
	private int GetLayerIndex(BusInfo bus, int level)
	{
		int layer = layoutDataProvider.GetNodeData(bus.busNode).Layer;
		if (bus.IsForward())
		{
			return layer + 1 + level;
		}
		return layer - 1 - level;
	}

	private int GetLevelIndex(BusInfo bus, int layer)
	{
		return System.Math.Abs(layoutDataProvider.GetNodeData(bus.busNode).Layer + (bus.IsForward() ? 1 : (-1)) - layer);
	}

	private int GetMemberLevel(Node node)
	{
		return ((BusMember)memberMap.Get(node)).level;
	}

	/// <summary>
	/// For labels of bus member edges, when the reversal made in CreateBuses differs from the edge
	/// data's reversed flag, the opposite flag is returned. Otherwise the flag stays as it is.
	/// </summary>
	internal static bool IsEdgeReversedForLabel(ILayoutDataProvider provider, BusStructureSupport support, Edge edge, LabelLayoutData label)
	{
		bool reversed = provider.GetEdgeData(edge).Reversed;
		if (support != null && support.IsSourceLabel(label) && support.IsReversedLabel(label) != reversed)
		{
			return !reversed;
		}
		return reversed;
	}

	/// <summary>
	/// Returns the instance that CreateBuses registered on the graph, or null when none is
	/// registered.
	/// </summary>
	internal static BusStructureSupport GetInstance(zaldaNia.Algorithms.Graph sourceGraph)
	{
		IDataProvider dataProvider = sourceGraph.GetDataProvider(InstanceDpKey);
		if (dataProvider != null)
		{
			return (BusStructureSupport)dataProvider.Get(sourceGraph);
		}
		return null;
	}
}
