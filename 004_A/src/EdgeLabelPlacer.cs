/*
 * Reserves room for edge labels in a layered (hierarchic) layout, gives the labels their final
 * coordinates, and reports how much space labels need beside same-layer edges. Before layering is
 * finished, InsertLabelLayers inserts extra layers and hands each label to one dummy node on its
 * edge's bend chain. DisposeOld then sizes that node so its labels fit, with the labels positioned
 * relative to the node. PlaceEdgeLabels may move labels next to the ports of neighbouring nodes
 * and then shrinks or collapses the dummy nodes. ApplyLabelNodeLayout shifts the remaining labels
 * to absolute positions, collapses the dummy nodes to points and removes the inserted layers.
 * These steps share the instance fields and depend on InsertLabelLayers having run first;
 * self-loop and same-layer labels are handled on the final routes.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;
using IItemFactory = zaldaNia.Layout.Hierarchic.IItemFactory;

/// <summary>
/// Holds the state of one labeling run. placedLabels, labelItemMap and dummyNodeMap pass results
/// from one step to the next, so a single instance must serve the whole sequence. The static
/// helpers find the instance through the graph once AttachToGraph has registered it.
/// </summary>
internal class EdgeLabelPlacer
{
	internal const int DefaultIndex = 0;
	internal const int SecondIndex = 1;

	/// <summary>
	/// Mode values for MeasureLabelsByMode. 0 keeps every label; 1 keeps only labels that are
	/// neither at the source nor at the center.
	/// </summary>
	internal const sbyte PlacementAll = 0;
	internal const sbyte PlacementNotEnds = 1;

	internal const sbyte OrientationNone = 0;
	internal const sbyte OrientationFirst = 1;
	internal const sbyte OrientationSecond = 2;

	/// <summary>
	/// Graph-level key under which AttachToGraph stores this placer. GetInstance reads it back.
	/// </summary>
	private static readonly GraphDpKey<EdgeLabelPlacer> graphDpKey = new GraphDpKey<EdgeLabelPlacer>(
		typeof (EdgeLabelPlacer),
		"InstanceDpKey");

	/// <summary>
	/// InsertLabelLayers registers dummyNodeMap under this key and ApplyLabelNodeLayout removes it
	/// again. Each value is the list of LabelLayoutData assigned to that dummy node.
	/// </summary>
	internal static readonly NodeDpKey<IList<object>> NodeLabelMapDpKey = new NodeDpKey<IList<object>>(
		typeof (EdgeLabelPlacer),
		"Node2LabelMapDpKey");

	/// <summary>
	/// Orders labels by position along the edge (source first, target last), then by side (left,
	/// then right, then others). comparer2 swaps its arguments, so it yields the opposite order for
	/// reversed edges.
	/// </summary>
	private static readonly IComparer<object> comparer = new LabelOrderComparer(false);
	private static readonly IComparer<object> comparer2 = new LabelOrderComparer(true);

	/// <summary>
	/// GetThickness divides a 45-degree segment length by this value to get its projection onto one
	/// axis.
	/// </summary>
	private static readonly double sqrtTwo = System.Math.Sqrt(2.0);

	/// <summary>
	/// Read and written through MirrorLabels. When it is set, InsertLabelLayers only considers
	/// bend-started edges that leave a group at its bottom layer, and it never marks a layer just
	/// because a label sits near one end.
	/// </summary>
	private bool forbidUnsatisfiedEdgeLabels;

	private EdgeLabelOrientationSupport edgeLabelOrientationSupport;

	/// <summary>
	/// Used only in GetSameLayerClearance, to round an edge's thickness up to the grid.
	/// </summary>
	private readonly GridSnapper gridSnapper;

	/// <summary>
	/// Maps each neighbour node to the LabelPositioner items accepted at its ports. PlaceEdgeLabels
	/// recreates it, and it stays null until then, so GetLabelItems returns null before that call.
	/// </summary>
	private INodeMap labelItemMap;

	/// <summary>
	/// Labels that a LabelPositioner has placed at a port. DivideExternalLabelInformation and
	/// ApplyLabelNodeLayout skip them, because they are no longer laid out inside a dummy node.
	/// </summary>
	private HashSet placedLabels;

	/// <summary>
	/// Labels whose DistanceToEdge has already been increased by half the edge thickness. TryAdd
	/// succeeds only the first time, so a label that is processed by several passes receives the
	/// offset once.
	/// </summary>
	private HashSet thicknessAdjustedLabels;

	/// <summary>
	/// Gap kept between consecutive labels, and between a label and the border line when labels are
	/// stacked.
	/// </summary>
	private double labelDistanceToEdge;

	/// <summary>
	/// Margin kept from segment ends and added around the measured label extents; it is also passed
	/// on when anchor sets are created.
	/// </summary>
	private double separationDistance;

	/// <summary>
	/// Boolean flag per label, set by RegisterNodeLabelGroup. Flagged labels are skipped by
	/// GetEdgeLabelsFiltered(…, false) and by HasUnflaggedLabel.
	/// </summary>
	private IDataMap externalLabelMap;

	/// <summary>
	/// Per node, the list of EdgeLabelPlacement groups registered for it.
	/// </summary>
	private INodeMap internalLabelMap;

	/// <summary>
	/// Created in InsertLabelLayers; it maps each dummy node to the labels it must make room for.
	/// It is null before that call.
	/// </summary>
	private INodeMap dummyNodeMap;

	internal EdgeLabelPlacer(
		EdgeLabelOrientationSupport edgeLabelOrientationSupport, GridSnapper gridSnapper, double labelDistanceToEdge,
		double separationDistance, bool forbidUnsatisfiedEdgeLabels)
	{
		placedLabels = new HashSet();
		thicknessAdjustedLabels = new HashSet();
		this.edgeLabelOrientationSupport = edgeLabelOrientationSupport;
		this.gridSnapper = gridSnapper;
		this.forbidUnsatisfiedEdgeLabels = forbidUnsatisfiedEdgeLabels;
		this.labelDistanceToEdge = labelDistanceToEdge;
		this.separationDistance = separationDistance;
	}

	/// <summary>
	/// The constant provider returns this placer for any key, so GetInstance, GetOrientationSupport
	/// and GetLabelItemsForNode can reach it from the graph alone.
	/// </summary>
	internal static void AttachToGraph(EdgeLabelPlacer placer, Graph g)
	{
		g.AddDataProvider(graphDpKey, DataProviders.CreateConstantDataProvider(placer));
	}

	/// <summary>
	/// Does nothing for a null graph or when no placer is registered.
	/// </summary>
	internal static void DetachFromGraph(Graph g)
	{
		if (g != null && g.GetDataProvider(graphDpKey) != null) g.RemoveDataProvider(graphDpKey);
	}

	/// <summary>
	/// Undoes the sizing done by DisposeOld for a node whose labels all moved to ports. It shrinks
	/// the node to a point, resets its first in-edge and first out-edge ports to the center, and
	/// clears its label list so ApplyLabelNodeLayout skips it. Nothing happens when the placer is
	/// null or the node has no label list.
	/// </summary>
	internal static void ClearNodeLabelLayout(
		Node node, LayoutGraph graph, EdgeLabelPlacer placer)
	{
		if (placer == null) return;
		INodeMap nodeMap = placer.GetLabelNodeMap();
		if (nodeMap != null && nodeMap.Get(node) != null)
		{
			// The center is read first and written back after resizing, so that shrinking does not
			// move the node.
			YPoint center = graph.GetCenter(node);
			graph.SetSize(node, 0, 0);
			graph.SetCenter(node, center);				
			if (node.FirstInEdge != null)
			{
				graph.SetTargetPointRel(node.FirstInEdge, YPoint.Origin);
			}
			if (node.FirstOutEdge != null)
			{
				graph.SetSourcePointRel(node.FirstOutEdge, YPoint.Origin);
			}
			nodeMap.Set(node, null);
		}
	}

	internal static EdgeLabelOrientationSupport GetOrientationSupport(LayoutGraph graph)
	{
		EdgeLabelPlacer placer = GetInstance(graph);
		if (placer != null)
		{
			return placer.edgeLabelOrientationSupport;
		}
		return null;
	}

	/// <summary>
	/// Returns the dummy-node label map only while it is registered, which is between
	/// InsertLabelLayers and ApplyLabelNodeLayout; otherwise it is whatever the graph holds,
	/// usually null.
	/// </summary>
	internal static IDataProvider GetNodeDataProvider(LayoutGraph graph)
	{
		return graph.GetDataProvider(NodeLabelMapDpKey);
	}

	internal virtual INodeMap GetLabelNodeMap()
	{
		return dummyNodeMap;
	}

	/// <summary>
	/// Returns null when no placer is attached to the graph.
	/// </summary>
	internal static EdgeLabelPlacer GetInstance(Graph graph)
	{
		IDataProvider dp = graph.GetDataProvider(graphDpKey);
		if (dp == null)
		{
			return null;
		}
		return (EdgeLabelPlacer)dp.Get(graph);
	}

	/// <summary>
	/// Keeps the labels whose PlaceAlongEdge bits overlap the mask type1. For example, a mask of
	/// AtSource keeps every label whose placement includes the AtSource bit. A null list gives an
	/// empty result.
	/// </summary>
	private static ObjectArrayList GetNonAdjacentLabels(ObjectArrayList labels, sbyte type1)
	{
		ObjectArrayList result = new ObjectArrayList();
		if (labels == null)
		{
			return result;
		}
		foreach (object item in labels)
		{
			LabelLayoutData @this = (LabelLayoutData)item;
			if (((sbyte)@this.PreferredPlacementDescriptor.PlaceAlongEdge & type1) != 0)
			{
				result.Add(@this);
			}
		}
		return result;
	}

	/// <summary>
	/// Decides whether labels may be moved to this node's ports. That requires a Normal node with
	/// no registered label group and no incident edge of positive critical priority. The method
	/// returns false at the first critical edge it finds.
	/// </summary>
	private bool ContainsCompetingEdge(Node node, ILayoutDataProvider ldp)
	{
		if (ldp.GetNodeData(node).Type == NodeDataType.Normal && GetNodeLabelGroup(node) == null)
		{
			IEdgeCursor ec = node.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				if (ldp.GetEdgeData(e).CriticalEdgePriority > 0)
				{
					return false;
				}
				ec.Next();
			}
			return true;
		}
		return false;
	}

	internal virtual double GetLabelSpacing()
	{
		return labelDistanceToEdge;
	}

	internal virtual double GetNodeMargin()
	{
		return separationDistance;
	}

	/// <summary>
	/// Visits every node that carries a non-empty label list and has non-zero width and height. For
	/// such a node it checks the first predecessor and the first successor; when one of them may
	/// take labels, the labels belonging to that end are offered to its port anchors. Labels that
	/// fit are recorded through AddLabelItem. The node is collapsed if all its labels fit, shrunk
	/// if some fit, and left as it is if none fit.
	/// </summary>
	public virtual void PlaceEdgeLabels(LayoutGraph layoutGraph, ILayoutDataProvider ldp,
	                                    IDataProvider edgeLabelLayoutDpKey,
	                                    BusStructureSupport busSupport)
	{
		// Cleared on every call, so only placements made in this run count later.
		placedLabels.Clear();
		IDataProvider info = GetEdgeLabelDataProvider(layoutGraph);
		// When there is no label data the method returns before labelItemMap is recreated, so any
		// earlier map stays in place.
		if (info == null)
		{
			return;
		}
		labelItemMap = Maps.CreateHashedNodeMap();
		// Caches the anchor set of each neighbour, so it is built once per call and reused for
		// every dummy node next to that neighbour.
		INodeMap asSelfLoop = Maps.CreateHashedNodeMap();
		INodeCursor nc = layoutGraph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			ObjectArrayList data = edgeLabelLayoutDpKey == null
			                       	? null
			                       	: ((ObjectArrayList) edgeLabelLayoutDpKey.Get(node));
			if (data != null && data.Count != 0
				&& layoutGraph.GetWidth(node) != 0
				&& layoutGraph.GetHeight(node) != 0)
			{
				bool containsIN = node.InDegree > 0 && ContainsCompetingEdge(node.GetPredecessorCursor().Node, ldp);
				bool containsOUT = node.OutDegree > 0 && ContainsCompetingEdge(node.GetSuccessorCursor().Node, ldp);
				if (containsIN || containsOUT)
				{
					Edge e = containsIN ? node.FirstInEdge : node.FirstOutEdge;
					IEdgeData ed = ldp.GetEdgeData(e);
					// A dummy edge points to its original edge through AssociatedEdge. The
					// original edge's Reversed flag and layout descriptor decide which labels go
					// where.
					Edge realEdge = (ed.AssociatedEdge == null) ? e : ed.AssociatedEdge;
					int successful = 0;
					IEdgeData originalData = ldp.GetEdgeData(realEdge);
					bool reversed = originalData.Reversed;
					EdgeLayoutDescriptor layoutDescriptor = originalData.EdgeLayoutDescriptor;
					// -1 stands for "no descriptor" when it is passed to LabelPositioner.
					double minimumDistance = layoutDescriptor != null ? layoutDescriptor.MinimumDistance : -1;
					if (containsIN)
					{
						var source = node.GetPredecessorCursor().Node;

						LabelPositioner.NodeAnchors placer = GetLayoutNode(source, asSelfLoop, ldp, layoutGraph);
						LabelPositioner.PortAnchor layoutInfo = placer.GetAnchor(node.FirstInEdge);
						if (layoutInfo != null)
						{
							// On a reversed edge the layout predecessor sits at the original
							// target, so the target labels are offered there. On a normal edge the
							// source labels are offered there.
							ObjectArrayList labelsFinal = GetNonAdjacentLabels(data,
							                                                   reversed
							                                                   	? (sbyte) LabelPlacements.AtTarget
							                                                   	: (sbyte) LabelPlacements.AtSource);
							
							foreach (object label in labelsFinal)
							{
								LabelPositioner p = new LabelPositioner(
									(LabelLayoutData) label, reversed, layoutInfo, minimumDistance,
									layoutGraph);
								if (!placer.ConflictsWithLabel(p))
								{
									AddLabelItem(p, source);
									successful++;
								}
							}
						}
					}
					if (containsOUT)
					{
						Node target = node.GetSuccessorCursor().Node;
						LabelPositioner.NodeAnchors placer = GetLayoutNode(target, asSelfLoop, ldp, layoutGraph);
						LabelPositioner.PortAnchor layoutInfo = placer.GetAnchor(node.FirstOutEdge);
						if (layoutInfo != null)
						{
							// Mirror of the predecessor case: the successor gets the target
							// labels, or the source labels when the edge is reversed.
							ObjectArrayList labelsFinal = GetNonAdjacentLabels(data,
							                                                   reversed
							                                                   	? (sbyte) LabelPlacements.AtSource
							                                                   	: (sbyte) LabelPlacements.AtTarget);
					
							foreach (object label in labelsFinal)
							{
								LabelPositioner p = new LabelPositioner(
									(LabelLayoutData) label, reversed, layoutInfo, minimumDistance,
									layoutGraph);
								if (!placer.ConflictsWithLabel(p))
								{
									AddLabelItem(p, target);
									successful++;
								}
							}
						}
					}
					// successful counts accepted positioners. If it matches the number of labels,
					// the node is no longer needed and is collapsed; otherwise it is re-sized
					// around the labels that were not placed.
					if (successful == data.Count)
					{
						ClearNodeLabelLayout(node, layoutGraph, this);
					}
					else if (successful > 0)
					{
						DivideExternalLabelInformation(node, realEdge, layoutGraph,
						                               data, reversed, ldp, busSupport);
					}
				}
			}
			nc.Next();
		}
	}

	/// <summary>
	/// Creates a node's anchor set lazily and caches it in anchorMap.
	/// </summary>
	private LabelPositioner.NodeAnchors GetLayoutNode(Node node, INodeMap anchorMap, ILayoutDataProvider ldp, LayoutGraph graph)
	{
		LabelPositioner.NodeAnchors anchors = (LabelPositioner.NodeAnchors) anchorMap.Get(node);
		if (anchors == null)
		{
			anchors = LabelPositioner.CreateAnchorSet(node, ldp, graph, separationDistance);
			anchorMap.Set(node, anchors);
		}
		return anchors;
	}

	/// <summary>
	/// Does nothing until PlaceEdgeLabels has created labelItemMap. Each accepted item is appended
	/// to its node's list, and its label is marked as placed.
	/// </summary>
	internal virtual void AddLabelItem(LabelPositioner item, Node node)
	{
		if (labelItemMap != null)
		{
			ObjectArrayList items = (ObjectArrayList) labelItemMap.Get(node);
			if (items == null)
			{
				items = new ObjectArrayList();
				labelItemMap.Set(node, items);
			}
			items.Add(item);
			placedLabels.TryAdd(item.LabelData());
		}
	}

	internal virtual ObjectArrayList GetLabelItems(Node node)
	{
		if (labelItemMap == null)
		{
			return null;
		}
		return (ObjectArrayList) labelItemMap.Get(node);
	}

	/// <summary>
	/// Expects a placer to be attached to the graph; GetInstance returns null otherwise.
	/// </summary>
	internal static ObjectArrayList GetLabelItemsForNode(Node node, LayoutGraph graph)
	{
		return GetInstance(graph).GetLabelItems(node);
	}

	/// <summary>
	/// Creates both maps lazily, flags every label that the group's cursor yields, and appends the
	/// group to the node's list. A group registered twice appears twice.
	/// </summary>
	internal virtual void RegisterNodeLabelGroup(Node node, EdgeLabelPlacement group)
	{
		if (externalLabelMap == null)
		{
			externalLabelMap = Maps.CreateHashedDataMap();
		}
		if (internalLabelMap == null)
		{
			internalLabelMap = Maps.CreateHashedNodeMap();
		}
		IToggleable it = group.LabelCursor();
		while (it.IsEnabled())
		{
			LabelLayoutData label = (LabelLayoutData) it.GetValue();
			externalLabelMap.SetBool(label, true);
		}
		ObjectArrayList groups = (ObjectArrayList) internalLabelMap.Get(node);
		if (groups == null)
		{
			groups = new ObjectArrayList();
			internalLabelMap.Set(node, groups);
		}
		groups.Add(group);
	}

	internal virtual bool IsLabelFlagged(LabelLayoutData label)
	{
		return externalLabelMap != null && externalLabelMap.GetBool(label);
	}

	/// <summary>
	/// Flattens the labels of every group registered for the node, in group order. Returns null
	/// when the node has no groups.
	/// </summary>
	internal virtual ObjectArrayList CollectNodeLabels(Node node)
	{
		ObjectArrayList groups = GetNodeLabelGroup(node);
		if (groups != null)
		{
			ObjectArrayList result = new ObjectArrayList();
			foreach (object group in groups)
			{
				IToggleable it = ((EdgeLabelPlacement) group).LabelCursor();
				while (it.IsEnabled())
				{
					result.Add(it.GetValue());
				}
			}
			return result;
		}
		return null;
	}

	public virtual ObjectArrayList GetNodeLabelGroup(Node node)
	{
		if (internalLabelMap == null)
		{
			return null;
		}
		return (ObjectArrayList) internalLabelMap.Get(node);
	}

	/// <summary>
	/// Returns true as soon as one label is not flagged; returns false for null or for an array
	/// that is all flagged.
	/// </summary>
	private bool HasUnflaggedLabel(LabelLayoutData[] labels)
	{
		if (labels == null)
		{
			return false;
		}
		for (int i = 0; i < labels.Length; i++)
		{
			if (!IsLabelFlagged(labels[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// sourceEnd refers to the end at the layout source. Reversing swaps the ends: on a reversed
	/// edge, an AtTarget label counts as near the source end.
	/// </summary>
	private static bool HasLabelNearEnd(IEdgeData edgeData, LabelLayoutData[] labels, bool sourceEnd)
	{
		bool reversed = edgeData.Reversed;
		for (int i = 0; i < labels.Length; i++)
		{
			PreferredPlacementDescriptor descriptor = labels[i].PreferredPlacementDescriptor;
			if (sourceEnd)
			{
				if ((!reversed && descriptor.IsAtSource) || (reversed && descriptor.IsAtTarget))
				{
					return true;
				}
			}
			else if ((reversed && descriptor.IsAtSource) || (!reversed && descriptor.IsAtTarget))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Normal and Label layers are the layers in which a bend node can hold labels.
	/// </summary>
	private static bool IsLabelLayerCandidate(ILayer layer)
	{
		return layer.Type == LayerType.Normal || layer.Type == LayerType.Label;
	}

	public virtual IList<object> InsertLabelLayers(
		LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp,
		IItemFactory itemFactory, GroupHierarchy groupHierarchy, BusStructureSupport busSupport)
	{
		// Without edge label data no layers are inserted, and the method returns null instead of a
		// list.
		if (!HasData(graph))
		{
			return null;
		}
		IList<object> labelLayers = new ObjectArrayList(60);
		IDataProvider info = GetEdgeLabelDataProvider(graph);
		HashSet markedLayers = new HashSet();

		// First pass: marks each layer after which a label layer should be inserted, judging every
		// edge by its source layer. An edge between two real nodes always marks its layer. An edge
		// from a real node into a bend chain marks its layer when labels sit near the source end,
		// or when no bend further down the chain lies in a Normal, Label or already marked layer.
		// An edge starting at a bend marks its layer when it leaves a group at its bottom layer,
		// or when it ends at a real node and carries labels near the target end.
		IEdgeCursor ec = graph.GetEdgeCursor();
		while (ec.Ok)
		{
			Edge edge = ec.Edge;
			INodeData sourceData = ldp.GetNodeData(edge.Source);
			ILayer layer = layers.GetLayer(sourceData.Layer);
			if (!markedLayers.Contains(layer))
			{
				INodeData targetData = ldp.GetNodeData(edge.Target);
				bool sourceIsBend = sourceData.Type == NodeDataType.Bend;
				bool targetIsBend = targetData.Type == NodeDataType.Bend;
				bool groupExit = sourceIsBend && IsAtGroupBottom(sourceData, ldp, groupHierarchy);
				// A bend source is considered only when it leaves a group at the bottom layer, or
				// when MirrorLabels is off and the edge ends at a real node.
				if (!sourceIsBend || groupExit || (!forbidUnsatisfiedEdgeLabels && sourceIsBend && !targetIsBend))
				{
					Edge realEdge;
					if (sourceIsBend)
					{
						realEdge = sourceData.AssociatedEdge;
					}
					else if (targetIsBend)
					{
						realEdge = targetData.AssociatedEdge;
					}
					else
					{
						realEdge = edge;
					}
					LabelLayoutData[] labels = (LabelLayoutData[]) info.Get(realEdge);
					if (HasUnflaggedLabel(labels))
					{
						IEdgeData edgeData = ldp.GetEdgeData(realEdge);
						if (sourceIsBend)
						{
							if (groupExit)
							{
								markedLayers.TryAdd(layer);
							}
							else if (!forbidUnsatisfiedEdgeLabels && !targetIsBend
							         && layers.GetLayer(sourceData.Layer).Type != LayerType.Label
							         && HasLabelNearEnd(edgeData, labels, false))
							{
								markedLayers.TryAdd(layer);
							}
						}
						else if (!targetIsBend)
						{
							markedLayers.TryAdd(layer);
						}
						else if (!forbidUnsatisfiedEdgeLabels
						         && layers.GetLayer(targetData.Layer).Type != LayerType.Label
						         && HasLabelNearEnd(edgeData, labels, true))
						{
							markedLayers.TryAdd(layer);
						}
						else
						{
							bool blocked = false;
							Edge current = edge;
							INodeData currentData = ldp.GetNodeData(edge.Target);
							while (currentData.Type == NodeDataType.Bend)
							{
								ILayer currentLayer = layers.GetLayer(currentData.Layer);
								if (IsLabelLayerCandidate(currentLayer) || markedLayers.Contains(currentLayer))
								{
									blocked = true;
									break;
								}
								Node next = current.Target;
								current = next.FirstOutEdge;
								currentData = ldp.GetNodeData(next);
							}
							if (!blocked)
							{
								markedLayers.TryAdd(layer);
							}
						}
					}
				}
			}
			ec.Next();
		}

		// i is advanced before inserting, so the new layer goes right after the marked one and the
		// loop does not visit it again.
		for (int i = 0; i < layers.Size(); i++)
		{
			if (markedLayers.Contains(layers.GetLayer(i)))
			{
				i++;
				labelLayers.Add(itemFactory.InsertLabelNodeLayer(true, i));
			}
		}

		// One slot per layer, which is the most positions a bend chain collects when it has at
		// most one node per layer.
		Node[] positions = new Node[layers.Size()];
		dummyNodeMap = graph.CreateNodeMap();
		graph.AddDataProvider(NodeLabelMapDpKey, dummyNodeMap);
		groupHierarchy.ProcessLabelLayers(layers, itemFactory);

		// Second pass: for each edge from a real node into a bend chain, collects the chain nodes
		// that lie in Normal or Label layers. It then gives each unflagged label of the original
		// edge to one of those nodes.
		ec = graph.GetEdgeCursor();
		while (ec.Ok)
		{
			Edge edge = ec.Edge;
			INodeData sourceData = ldp.GetNodeData(edge.Source);
			INodeData targetData = ldp.GetNodeData(edge.Target);
			if (sourceData.Type != NodeDataType.Bend && targetData.Type == NodeDataType.Bend)
			{
				Edge realEdge = targetData.AssociatedEdge;
				IEdgeData realData = ldp.GetEdgeData(realEdge);
				LabelLayoutData[] labels = GetEdgeLabelsFiltered(graph, realEdge, false);
				if (labels != null && labels.Length != 0)
				{
					int count = 0;
					Edge current = edge;
					INodeData currentData = ldp.GetNodeData(current.Target);
					// The walk also passes through recursive-edge dummies and stops at one that
					// has no out-edge.
					while (currentData.Type == NodeDataType.Bend || currentData.Type == NodeDataType.RecursiveEdgeDummy)
					{
						Node node = current.Target;
						if (IsLabelLayerCandidate(layers.GetLayer(currentData.Layer)))
						{
							positions[count++] = node;
						}
						if (currentData.Type == NodeDataType.RecursiveEdgeDummy && node.FirstOutEdge == null)
						{
							break;
						}
						current = node.FirstOutEdge;
						currentData = ldp.GetNodeData(current.Target);
					}
					// Every chain that carries labels is expected to reach at least one Normal or
					// Label layer; if none is found, this throws.
					if (count < 1)
					{
						throw new InvalidOperationException("Did not find edge label position");
					}
					bool reversed = realData.Reversed;
					// Source labels go to the first node and target labels to the last, both
					// swapped when the edge is reversed. Center and Anywhere labels go to the
					// middle node; any other placement goes to the first. Example: with count 5, a
					// source label on a reversed edge goes to positions[4], and a center label to
					// positions[2]. With count 4 the middle is positions[2].
					for (int i = 0; i < labels.Length; i++)
					{
						PreferredPlacementDescriptor descriptor = labels[i].PreferredPlacementDescriptor;
						Node labelNode;
						if (descriptor.IsAtSource)
						{
							labelNode = positions[reversed ? count - 1 : 0];
						}
						else if (descriptor.IsAtCenter)
						{
							labelNode = positions[count / 2];
						}
						else if (descriptor.IsAtTarget)
						{
							labelNode = positions[reversed ? 0 : count - 1];
						}
						else if (GetDir(descriptor) == 0)
						{
							labelNode = positions[count / 2];
						}
						else
						{
							labelNode = positions[0];
						}
						AddLabelToNode(labelNode, labels[i], dummyNodeMap);
					}
				}
			}
			ec.Next();
		}
		// The labels must be assigned to their nodes before DisposeOld can size those nodes.
		DisposeOld(graph, ldp, busSupport);
		return labelLayers;
	}

	/// <summary>
	/// True when the bend belongs to an edge that starts at a group-edge proxy of the same group,
	/// and the bend lies in that group's last layer.
	/// </summary>
	private static bool IsAtGroupBottom(INodeData nodeData, ILayoutDataProvider ldp, GroupHierarchy groupHierarchy)
	{
		INodeData sourceData = ldp.GetNodeData(nodeData.AssociatedEdge.Source);
		if (sourceData.Type == NodeDataType.ProxyForEdgeAtGroup)
		{
			Node group = sourceData.GroupNode;
			if (group != null && group == nodeData.GroupNode)
			{
				return groupHierarchy.GetGroupInfo(group).LastLayer.Index == nodeData.Layer;
			}
		}
		return false;
	}

	/// <summary>
	/// Every label lookup and the HasData check go through this method.
	/// </summary>
	protected virtual IDataProvider GetEdgeLabelDataProvider(LayoutGraph graph)
	{
		return graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
	}

	private static void AddLabelToNode(Node node, LabelLayoutData label, INodeMap nodeMap)
	{
		IList<object> labels = (IList<object>) nodeMap.Get(node);
		if (labels == null)
		{
			labels = new ObjectArrayList(6);
			nodeMap.Set(node, labels);
		}
		labels.Add(label);
	}

	/// <summary>
	/// Returns 0 for an empty list.
	/// </summary>
	internal virtual double GetMaxLabelWidth(IList<object> labels)
	{
		double max = 0;
		for (int i = 0; i < labels.Count; i++)
		{
			max = System.Math.Max(((LabelLayoutData) labels[i]).Width, max);
		}
		return max;
	}

	/// <summary>
	/// Labels are stacked top to bottom. The label is moved along y by the border line's distance
	/// to its top minus the spacing, so it keeps labelDistanceToEdge from the labels already placed
	/// above it. The border line is then raised to the label's bottom.
	/// </summary>
	private void AdjustBorderLine(LabelLayoutData label, BorderLine borderLine)
	{
		YOrientedRectangle bounds = label.Bounds;
		BorderLine top = BorderLines.CreateTopBorder(bounds);
		double distance = borderLine.GetDistanceTo(top) - labelDistanceToEdge;
		bounds.MoveBy(0, -distance);
		BorderLine bottom = BorderLines.CreateBottomBorder(bounds);
		borderLine.MergeWithMax(bottom);
	}

	/// <summary>
	/// Re-sizes a dummy node around its labels that were not placed at ports, using the same
	/// geometry as DisposeOld. The edge passes through the node at x = width: labels that go to the
	/// +x side add to height, labels that go to the -x side add to width, and labels on the edge
	/// add half their width to each side.
	/// </summary>
	private void DivideExternalLabelInformation(Node node, Edge realEdge, LayoutGraph graph, ObjectArrayList data,
	                                            bool reversed, ILayoutDataProvider ldp, BusStructureSupport busSupport)
	{
		if (data == null)
		{
			return;
		}
		IList<object> leftLabels = new ObjectArrayList(10);
		IList<object> rightLabels = new ObjectArrayList(10);
		IList<object> onLabels = new ObjectArrayList(10);
		double width = 0;
		double height = 0;
		double height1 = 0;
		foreach (object item in data)
		{
			LabelLayoutData label = (LabelLayoutData) item;
			// Labels already placed at a port take no room in the node.
			if (placedLabels.Contains(label))
			{
				continue;
			}
			// The ports set below make the in-edge enter at the top and the out-edge leave at the
			// bottom, so the edge runs downward. Its left side is therefore at larger x, and XOR
			// with the reversed flag swaps the sides for reversed edges.
			bool left = PlacesLeft(label, reversed, busSupport);
			Direction dir = left ? Direction.Up : Direction.Down;
			edgeLabelOrientationSupport.PreProcessLabel(graph, label, dir);
			PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
			// The thickness offset changes the descriptor itself, so it is applied only on the
			// label's first visit.
			if (thicknessAdjustedLabels.TryAdd(label))
			{
				AddEdgeThicknessOffset(descriptor, realEdge, ldp);
			}
			if (descriptor.IsOnEdge)
			{
				height1 = System.Math.Max(height1, label.Width);
			}
			else if (descriptor.IsLeftOfEdge ^ left)
			{
				height = System.Math.Max(height, label.Width + GetAdditionalSpace(label));
			}
			else
			{
				width = System.Math.Max(width, label.Width + GetAdditionalSpace(label));
			}
		}
		// A label on the edge is centered on it, so each side must be at least half as wide.
		// Example: on-edge width 40 with a side width of 10 raises that side to 20.
		if (height1 > height * 2)
		{
			height = height1/2;
		}
		if (height1 > width * 2)
		{
			width = height1 / 2;
		}
		// The placement groups are laid out in this order, top to bottom; 0 matches Anywhere
		// labels through GetDir. A reversed edge runs through the order backwards, so its target
		// labels come first.
		sbyte[] types = new sbyte[]
			{
				(sbyte) LabelPlacements.AtSource, (sbyte) LabelPlacements.AtCenter, 0, (sbyte) LabelPlacements.AtTarget
			};
		BorderLine borderLine =
			new BorderLine(double.MinValue, double.MaxValue, 0);
		for (int j = 0; j < types.Length; j++)
		{
			sbyte currentType = reversed ? types[types.Length - 1 - j] : types[j];
			leftLabels.Clear();
			rightLabels.Clear();
			onLabels.Clear();
			foreach (object item in data)
			{
				LabelLayoutData label = (LabelLayoutData) item;
				bool left = PlacesLeft(label, reversed, busSupport);
				if (placedLabels.Contains(label))
				{
					continue;
				}
				PreferredPlacementDescriptor descriptor =
					label.PreferredPlacementDescriptor;
				if (GetDir(descriptor) == currentType)
				{
					if (descriptor.IsOnEdge)
					{
						onLabels.Add(label);
					}
					else if (descriptor.IsLeftOfEdge ^ left)
					{
						leftLabels.Add(label);
					}
					else
					{
						rightLabels.Add(label);
					}
				}
			}
			for (int i = 0; i < leftLabels.Count; i++)
			{
				LabelLayoutData next = (LabelLayoutData) leftLabels[i];
				// Labels on the +x side start right of the edge line at x = width, labels on the
				// -x side end left of it, and on-edge labels are centered on it. Each one starts
				// at y = 0 and is pushed down by AdjustBorderLine.
				next.SetLocation(width + GetAdditionalSpace(next), 0);
				AdjustBorderLine(next, borderLine);
			}
			for (int i = 0; i < rightLabels.Count; i++)
			{
				LabelLayoutData next = (LabelLayoutData) rightLabels[i];
				next.SetLocation(width - next.Width - GetAdditionalSpace(next), 0);
				AdjustBorderLine(next, borderLine);
			}
			for (int i = 0; i < onLabels.Count; i++)
			{
				LabelLayoutData next = (LabelLayoutData) onLabels[i];
				next.SetLocation(width - next.Width*0.5, 0);
				AdjustBorderLine(next, borderLine);
			}
			// Flattens the border line to its lowest point, so the next placement group starts
			// below every label of this one.
			borderLine.SetValue(double.MinValue, double.MaxValue, borderLine.MaxValue);
		}
		double mHeight = borderLine.MaxValue;
		// The node is as wide as both sides together, and the ports sit at the edge line. Example:
		// width 30 and height 10 give a node 40 wide and a port x of 30 - 20 = 10 relative to the
		// center.
		graph.SetSize(node, width + height, mHeight);
		YPoint tp = new YPoint(width - (width + height)*0.5, -mHeight*0.5);
		graph.SetTargetPointRel(node.FirstInEdge, tp);
		YPoint sp = new YPoint(width - (width + height)*0.5, mHeight*0.5);
		graph.SetSourcePointRel(node.FirstOutEdge, sp);
	}

	/// <summary>
	/// Sizes every dummy node that InsertLabelLayers gave labels, with the labels positioned
	/// relative to the node's top-left corner. A dummy node without an associated edge causes an
	/// exception.
	/// </summary>
	private void DisposeOld(LayoutGraph graph, ILayoutDataProvider dp, BusStructureSupport busSupport)
	{
		IList<object> leftLabels = new ObjectArrayList(10);
		IList<object> rightLabels = new ObjectArrayList(10);
		IList<object> onLabels = new ObjectArrayList(10);
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			IList<object> labels = (IList<object>) dummyNodeMap.Get(node);
			if (labels != null)
			{
				INodeData nodeData = dp.GetNodeData(node);
				LabelLayoutData[] data =
					(LabelLayoutData[]) CollectionExtensions.CopyToArray<object>(labels, new LabelLayoutData[labels.Count]);
				Edge realEdge = nodeData.AssociatedEdge;
				if (realEdge != null)
				{
					bool reversed = dp.GetEdgeData(realEdge).Reversed;
					// For a recursive-edge dummy, the direction is taken from the bend next to it,
					// when there is one.
					if (nodeData.Type == NodeDataType.RecursiveEdgeDummy)
					{
						Edge adjacent = node.GetEdgeCursor().Edge;
						INodeData oppositeData = dp.GetNodeData(adjacent.Opposite(node));
						if (oppositeData.Type == NodeDataType.Bend)
						{
							reversed = dp.GetEdgeData(oppositeData.AssociatedEdge).Reversed;
						}
					}
					double width = 0;
					double height = 0;
					double height1 = 0;
					for (int i = 0; i < data.Length; i++)
					{
						LabelLayoutData label = data[i];
						bool left = PlacesLeft(label, reversed, busSupport);
						Direction dir = left ? Direction.Up : Direction.Down;
						edgeLabelOrientationSupport.PreProcessLabel(graph, label, dir);
						PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
						if (thicknessAdjustedLabels.TryAdd(label))
						{
							AddEdgeThicknessOffset(descriptor, realEdge, dp);
						}
						if (descriptor.IsOnEdge)
						{
							height1 = System.Math.Max(height1, label.Width);
						}
						else if (descriptor.IsLeftOfEdge ^ left)
						{
							height = System.Math.Max(height, label.Width + GetAdditionalSpace(label));
						}
						else
						{
							width = System.Math.Max(width, label.Width + GetAdditionalSpace(label));
						}
					}
					if (height1 > height * 2)
					{
						height = height1 / 2;
					}
					if (height1 > width * 2)
					{
						width = height1 / 2;
					}
					sbyte[] types = new sbyte[]
						{
							(sbyte) LabelPlacements.AtSource, (sbyte) LabelPlacements.AtCenter, 0, (sbyte) LabelPlacements.AtTarget
						};
					BorderLine borderLine =
						new BorderLine(double.MinValue, double.MaxValue, 0);
					for (int j = 0; j < types.Length; j++)
					{
						sbyte currentType = reversed ? types[types.Length - 1 - j] : types[j];
						leftLabels.Clear();
						rightLabels.Clear();
						onLabels.Clear();
						for (int i = 0; i < data.Length; i++)
						{
							LabelLayoutData label = data[i];
							bool left = PlacesLeft(label, reversed, busSupport);
							PreferredPlacementDescriptor descriptor =
								label.PreferredPlacementDescriptor;
							if (GetDir(descriptor) == currentType)
							{
								if (descriptor.IsOnEdge)
								{
									onLabels.Add(label);
								}
								else if (descriptor.IsLeftOfEdge ^ left)
								{
									leftLabels.Add(label);
								}
								else
								{
									rightLabels.Add(label);
								}
							}
						}
						for (int i = 0; i < leftLabels.Count; i++)
						{
							LabelLayoutData next = (LabelLayoutData) leftLabels[i];
							next.SetLocation(width + GetAdditionalSpace(next), 0);
							AdjustBorderLine(next, borderLine);
						}
						for (int i = 0; i < rightLabels.Count; i++)
						{
							LabelLayoutData next = (LabelLayoutData) rightLabels[i];
							next.SetLocation(width - next.Width - GetAdditionalSpace(next), 0);
							AdjustBorderLine(next, borderLine);
						}
						for (int i = 0; i < onLabels.Count; i++)
						{
							LabelLayoutData next = (LabelLayoutData) onLabels[i];
							next.SetLocation(width - next.Width*0.5, 0);
							AdjustBorderLine(next, borderLine);
						}
						borderLine.SetValue(double.MinValue, double.MaxValue, borderLine.MaxValue);
					}
					double mHeight = borderLine.MaxValue;
					graph.SetSize(node, width + height, mHeight);
					YPoint tp = new YPoint(width - (width + height) * 0.5, -mHeight * 0.5);
					// A node without an in-edge or an out-edge keeps only the port that exists.
					if (node.FirstInEdge != null)
					{
						graph.SetTargetPointRel(node.FirstInEdge, tp);
					}
					YPoint sp = new YPoint(width - (width + height) * 0.5, mHeight * 0.5);
					if (node.FirstOutEdge != null)
					{
						graph.SetSourcePointRel(node.FirstOutEdge, sp);
					}
					// A recursive-edge dummy also attaches its first same-layer edge: at the
					// bottom point when the edge starts here, otherwise at the top point.
					if (nodeData.Type == NodeDataType.RecursiveEdgeDummy)
					{
						ListCell lc = nodeData.FirstSameLayerEdgeCell;
						if (lc != null)
						{
							Edge e = (Edge) lc.Info;
							if (e.Source == node)
							{
								graph.SetSourcePointRel(e, sp);
							}
							else
							{
								graph.SetTargetPointRel(e, tp);
							}
						}
					}
				}
				else
				{
					throw new InvalidOperationException("realEdge == null: Cannot be!!!");
				}
			}
			nc.Next();
		}
	}

	/// <summary>
	/// Here the parameter left carries the edge's reversed flag. For a source label of a bus, the
	/// flag is inverted when the label's own reversed state differs from it.
	/// </summary>
	private static bool PlacesLeft(LabelLayoutData label, bool left, BusStructureSupport busSupport)
	{
		if (busSupport.IsSourceLabel(label)
			&& busSupport.IsReversedLabel(label) != left)
		{
			return !left;
		}
		return left;
	}

	/// <summary>
	/// Changes the descriptor in place. Example: an edge of thickness 4 adds 2 to DistanceToEdge.
	/// </summary>
	internal static void AddEdgeThicknessOffset(PreferredPlacementDescriptor descriptor, Edge e, ILayoutDataProvider ldp)
	{
		descriptor.DistanceToEdge = descriptor.DistanceToEdge + ldp.GetEdgeData(e).Thickness*0.5;
	}

	public virtual LabelLayoutData[] GetEdgeLabels(LayoutGraph layoutGraph, Edge edge)
	{
		return GetEdgeLabelsFiltered(layoutGraph, edge, true);
	}

	/// <summary>
	/// With externalOnly set, the stored array is returned unchanged, flagged labels included.
	/// Otherwise flagged labels are removed, and null is returned when none remain. Null is also
	/// returned when there is no data provider or no array for the edge.
	/// </summary>
	public virtual LabelLayoutData[] GetEdgeLabelsFiltered(LayoutGraph layoutGraph, Edge edge, bool externalOnly)
	{
		IDataProvider info = GetEdgeLabelDataProvider(layoutGraph);
		if (info == null)
		{
			return null;
		}
		LabelLayoutData[] a = (LabelLayoutData[]) info.Get(edge);
		if (a == null)
		{
			return null;
		}
		if (externalOnly)
		{
			return a;
		}
		else
		{
			YList list = new YList();
			for (int i = 0; i < a.Length; i++)
			{
				LabelLayoutData label = a[i];
				if (!IsLabelFlagged(label))
				{
					list.Add(label);
				}
			}
			if (list.IsEmpty())
			{
				return null;
			}
			LabelLayoutData[] result = new LabelLayoutData[list.Count];
			for (int j = 0; j < result.Length; j++)
			{
				result[j] = (LabelLayoutData) list.Pop();
			}
			return result;
		}
	}

	/// <summary>
	/// Returns a copy of the node's label list as an array, or null when the node has none.
	/// </summary>
	private static LabelLayoutData[] GetInternalLabels(Node node, INodeMap nodeMap)
	{
		IList<object> labels = (IList<object>) nodeMap.Get(node);
		if (labels != null)
		{
			return (LabelLayoutData[]) CollectionExtensions.CopyToArray<object>(labels, new LabelLayoutData[labels.Count]);
		}
		return null;
	}

	private bool HasData(LayoutGraph graph)
	{
		if (GetEdgeLabelDataProvider(graph) == null)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Expects a placer to be attached to the graph. Each accepted positioner writes its label's
	/// final position, and the label is then post-processed for orientation.
	/// </summary>
	internal virtual void FinishNodeLabels(LayoutGraph graph)
	{
		INodeCursor nodes = graph.GetNodeCursor();
		while (nodes.Ok)
		{
			ObjectArrayList items = GetLabelItemsForNode(nodes.Node, graph);
			if (items != null)
			{
				if (!items.IsEmpty())
				{
					foreach (object item in items)
					{
						LabelPositioner labelPlacer = (LabelPositioner) item;
						labelPlacer.PositionLabel();
						edgeLabelOrientationSupport.PostProcessLabel(graph, labelPlacer.LabelData());
					}
				}
			}
			nodes.Next();
		}
	}

	/// <summary>
	/// Label-group coordinates are relative to the node center; this adds the center once. A second
	/// call would shift the labels again.
	/// </summary>
	public virtual void OffsetLabelsToNodes(LayoutGraph graph)
	{
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			ObjectArrayList internalLabels = CollectNodeLabels(node);
			if (internalLabels != null)
			{
				YPoint center = graph.GetCenter(node);
				foreach (object item in internalLabels)
				{
					LabelLayoutData label = (LabelLayoutData) item;
					double oldX = label.X;
					double oldY = label.Y;
					label.SetLocation(center.X + oldX, center.Y + oldY);
				}
			}
			nc.Next();
		}
	}

	public virtual void PostProcessNodeLabels(LayoutGraph graph)
	{
		if (!HasData(graph))
			return;

		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			ObjectArrayList internalLabels = CollectNodeLabels(node);
			if (internalLabels != null)
			{
				foreach (object item in internalLabels)
				{
					LabelLayoutData label = (LabelLayoutData) item;
					edgeLabelOrientationSupport.PostProcessLabel(graph, label);
				}
			}
			nc.Next();
		}
	}

	/// <summary>
	/// Runs after node coordinates are final and expects InsertLabelLayers to have created
	/// dummyNodeMap. Labels that were not placed at ports are moved from node-relative to absolute
	/// coordinates. Each dummy node is then collapsed to a point on the edge line, after which the
	/// inserted layers are removed and the map is disposed.
	/// </summary>
	public virtual void ApplyLabelNodeLayout(
		LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp,
		IItemFactory iif, IList<object> artificialLayers)
	{
		if (!HasData(graph))
		{
			return;
		}
		graph.RemoveDataProvider(NodeLabelMapDpKey);
		INodeCursor nodes = graph.GetNodeCursor();
		while (nodes.Ok)
		{
			Node node = nodes.Node;
			// Nodes emptied by ClearNodeLabelLayout have a null list and are skipped here.
			LabelLayoutData[] internalLabels = GetInternalLabels(node, dummyNodeMap);
			if (internalLabels != null && internalLabels.Length > 0)
			{
				INodeData nData = ldp.GetNodeData(node);
				double width;
				double height;

				if (nData.AssociatedEdge != null)
				{
					INodeLayout layout = graph.GetLayout(node);
					width = layout.X;
					height = layout.Y;
					for (int i = 0; i < internalLabels.Length; i++)
					{
						LabelLayoutData label = internalLabels[i];
						if (!placedLabels.Contains(label))
						{
							label.SetLocation(label.X + width, label.Y + height);
							edgeLabelOrientationSupport.PostProcessLabel(graph, label);
						}
					}
					// The point is taken from the absolute in-port, or from the out-port when
					// there is no in-edge, because DisposeOld put the edge line away from the node
					// center. Y is the node center.
					double oldX;
					double oldY;
					if (node.FirstInEdge != null)
					{
						oldX = graph.GetTargetPointAbs(node.FirstInEdge).X;
					}
					else
					{
						oldX = graph.GetSourcePointAbs(node.FirstOutEdge).X;
					}
					oldY = graph.GetCenterY(node);
					layout.SetSize(0, 0);
					IEdgeCursor ec = node.GetOutEdgeCursor();
					while (ec.Ok)
					{
						graph.SetSourcePointRel(ec.Edge, YPoint.Origin);
						ec.Next();
					}
					ec = node.GetInEdgeCursor();
					while (ec.Ok)
					{
						graph.SetTargetPointRel(ec.Edge, YPoint.Origin);
						ec.Next();
					}
					// After resizing to 0 by 0, the location and the center are the same point.
					layout.SetLocation(oldX, oldY);
				}
				else
				{
					throw new InvalidOperationException("realEdge == null: Cannot be!!!");
				}
			}
			nodes.Next();
		}
		for (int i = 0; i < artificialLayers.Count; i++)
		{
			((ILayer) artificialLayers[i]).Remove();
		}
		graph.DisposeNodeMap(dummyNodeMap);
	}

	/// <summary>
	/// Applies only to self-loops whose first segment is horizontal. Such a loop counts as invalid
	/// when it has exactly 3 segments and is not orthogonal or octilinear, or when it has exactly 5
	/// segments and is orthogonal or octilinear. All other edges return true.
	/// </summary>
	internal virtual bool IsSelfLoopRouteValid(Edge edge, YPointPath path, ILayoutDataProvider ldp)
	{
		LineSegment sa = path.GetLineSegment(0);
		int length = path.LineSegmentCount;
		bool vertical = IsVerticalSameLayerEdge(edge, ldp);
		if (edge.SelfLoop && sa.IsHorizontal)
		{
			if (!vertical && length != 3)
			{
				return true;
			}
			return vertical && !(length == 5);
		}
		return true;
	}

	/// <summary>
	/// Looks at the self-loop routing style; returns false when there is no descriptor.
	/// </summary>
	private static bool IsVerticalSameLayerEdge(Edge e, ILayoutDataProvider ldp)
	{
		EdgeLayoutDescriptor descr = ldp.GetEdgeData(e).EdgeLayoutDescriptor;
		if (descr != null)
		{
			var route = descr.RoutingStyle.SelfLoopRoutingStyle;
			return
				route == EdgeRoutingStyle.Orthogonal ||
				route == EdgeRoutingStyle.Octilinear;
		}
		return false;
	}

	/// <summary>
	/// A self-loop needs at least 3 segments to have inner segments; the first and last are never
	/// used. The forward scan puts non-target labels on the first horizontal inner segment, or on
	/// the first vertical one when the route check fails. The backward scan puts target labels on
	/// the last such segment. Every label is post-processed, even if none was placed.
	/// </summary>
	public virtual void PlaceSelfLoopLabels(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp)
	{
		IEdgeCursor ec = graph.GetEdgeCursor();
		while (ec.Ok)
		{
			Edge e = ec.Edge;
			if (e.SelfLoop)
			{
				LabelLayoutData[] data = GetEdgeLabelsFiltered(graph, e, false);
				if (data != null && data.Length > 0)
				{
					YPointPath path = graph.GetPath(e);
					int length = path.LineSegmentCount;
					bool prefer = IsSelfLoopRouteValid(e, path, ldp);
					if (length >= 3)
					{
						for (int i = 1; i < length - 1; i++)
						{
							LineSegment ls = path.GetLineSegment(i);
							if (ls.IsHorizontal && prefer)
							{
								labelHorizontal(ls, data, true, true, graph, false);
								break;
							}
							if (ls.IsVertical && !prefer)
							{
								labelVertical(ls, data, true, graph);
								break;
							}
						}
						for (int i = length - 2; i > 0; i--)
						{
							LineSegment ls = path.GetLineSegment(i);
							if (ls.IsHorizontal && prefer)
							{
								labelHorizontal(ls, data, false, false, graph, false);
								break;
							}
							if (ls.IsVertical && !prefer)
							{
								labelVertical(ls, data, false, graph);
								break;
							}
						}
					}
					for (int i = 0; i < data.Length; i++)
					{
						LabelLayoutData label = data[i];
						edgeLabelOrientationSupport.PostProcessLabel(graph, label);
					}
				}
			}
			ec.Next();
		}
	}

	/// <summary>
	/// path.Length() - 1 is the segment count. True for a 3-segment path, or for a 5-segment
	/// non-polyline path with a vertical middle segment, in each case when the first and last
	/// segments are horizontal.
	/// </summary>
	private bool IsEdgeLabelingAfterArtificialVerticesPreferred(YPointPath path, bool vssle)
	{
		int length = path.Length() - 1;
		if (length != 3)
		{
			if (!(vssle && length == 5 && path.GetLineSegment(2).IsVertical)) return false;
		}
		LineSegment first = path.GetLineSegment(0);
		LineSegment last = path.GetLineSegment(length - 1);
		return first.IsHorizontal && last.IsHorizontal;
	}

	/// <summary>
	/// Expects every same-layer edge to have a layout descriptor. Each edge's non-target labels go
	/// on one horizontal segment near its start, and its target labels on one near its end.
	/// </summary>
	public virtual void PlaceSameLayerEdgeLabels(
		LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp)
	{
		for (int i = 0; i < layers.Size(); i++)
		{
			for (ListCell lc = layers.GetLayer(i).SameLayerEdges.FirstCell; lc != null; lc = lc.Succ())
			{
				Edge e = (Edge) lc.Info;
				IEdgeData ed = ldp.GetEdgeData(e);
				LabelLayoutData[] data = GetEdgeLabelsFiltered(graph, e, false);
				if (data != null && data.Length > 0)
				{
					YPointPath path = graph.GetPath(e);
					bool vssle = ed.EdgeLayoutDescriptor.RoutingStyle.SameLayerEdgeRoutingStyle !=
					             EdgeRoutingStyle.Polyline;
					bool first;
					// The assignment keeps the result, so the target half below makes the same
					// choice: first and last segment, or a search for horizontal inner segments.
					if (first = IsEdgeLabelingAfterArtificialVerticesPreferred(path, vssle))
					{
						labelHorizontal(path.GetLineSegment(0), data, true, false, graph, ed.Reversed);
					}
					else
					{
						for (int i1 = 1; i1 < path.LineSegmentCount; i1++)
						{
							LineSegment sa = path.GetLineSegment(i1);
							if (sa.IsHorizontal)
							{
								labelHorizontal(sa, data, true, true, graph, ed.Reversed);
								break;
							}
						}
					}
					if (first)
					{
						labelHorizontal(path.GetLineSegment(path.LineSegmentCount - 1), data, false, true, graph, ed.Reversed);
					}
					else
					{
						for (int i2 = path.LineSegmentCount - 2; i2 >= 0; i2--)
						{
							LineSegment sa = path.GetLineSegment(i2);
							if (sa.IsHorizontal)
							{
								labelHorizontal(sa, data, false, false, graph, ed.Reversed);
								break;
							}
						}
					}
					for (int i3 = 0; i3 < data.Length; i3++)
					{
						LabelLayoutData label = data[i3];
						edgeLabelOrientationSupport.PostProcessLabel(graph, label);
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies the labels, sorts them, then fills one vertical segment from one end. start = true
	/// places only non-target labels and walks the sorted list forward; start = false places only
	/// target labels and walks it backward. Two cursors, leftY and rightY, track the next free y on
	/// each side of the segment.
	/// </summary>
	private void labelVertical(LineSegment ls,
	                           LabelLayoutData[] data,
	                           bool start,
	                           LayoutGraph graph)
	{
		YPoint p1 = ls.FirstEndPoint;
		YPoint p2 = ls.SecondEndPoint;
		LabelLayoutData[] result = new LabelLayoutData[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			result[i] = data[i];
		}
		sort(result, false);
		Direction dir = (ls.DeltaY > 0 ? Direction.Down : Direction.Up);
		// left means stacking from the smaller y downward: from the top on a downward segment's
		// start, and from the top on an upward segment's end. Stacking begins separationDistance
		// inside the segment.
		bool left = ((dir == Direction.Down) && start) || ((dir == Direction.Up) && !start);
		double x = p1.X;
		double leftY = left ? System.Math.Min(p1.Y, p2.Y) + separationDistance : System.Math.Max(p1.Y, p2.Y) - separationDistance;
		double rightY = leftY;
		sbyte lastSort = -1;
		int i1 = start ? 0 : result.Length - 1;
		while (start ? (i1 < result.Length) : (i1 >= 0))
		{
			LabelLayoutData l = result[i1];
			PreferredPlacementDescriptor descriptor =
				l.PreferredPlacementDescriptor;
			// At each new placement group both cursors move to the further one, so groups never
			// overlap along the segment.
			if ((sbyte) descriptor.PlaceAlongEdge != lastSort)
			{
				double nY = left ? System.Math.Max(leftY, rightY) : System.Math.Min(leftY, rightY);
				rightY = nY;
				leftY = nY;
				lastSort = (sbyte) descriptor.PlaceAlongEdge;
			}
			if ((start && descriptor.IsAtTarget) || (!start && !descriptor.IsAtTarget))
			{
				i1 += start ? 1 : -1;
				continue;
			}
			double width = l.Width;
			double height = l.Height;
			// A label on neither side is centered on the segment and moves both cursors. Example:
			// a downward segment from y = 0 to y = 100, start, separation 10, spacing 5: a label
			// 20 high is placed at y = 10, and both cursors move to 35.
			if (!descriptor.IsLeftOfEdge && !descriptor.IsRightOfEdge)
			{
				var y = left ? System.Math.Max(leftY, rightY) : System.Math.Min(leftY, rightY) - height;
				l.SetLocation(x - width*0.5, y);
				y += left ? height + labelDistanceToEdge : -labelDistanceToEdge;
				leftY = rightY = y;
			}
			else
			{
				// IsLeft labels end at the segment's x minus their side distance, and the others
				// start beyond it. Each side moves only its own cursor.
				if (IsLeft(descriptor, dir))
				{
					var y = left ? leftY : leftY - height;
					l.SetLocation((x - width) - GetAdditionalSpace(l), y);
					leftY += (height + labelDistanceToEdge)*(left ? 1 : -1);
				}
				else
				{
					var y = left ? rightY : rightY - height;
					l.SetLocation((x + GetAdditionalSpace(l)), y);
					rightY += (height + labelDistanceToEdge)*(left ? 1 : -1);
				}
			}
			i1 += start ? 1 : -1;
		}
	}

	private void sort(LabelLayoutData[] temp,
	                  bool side)
	{
		if (side) ArrayUtilities.SortArrayWithComparer(temp, comparer2);
		else ArrayUtilities.SortArrayWithComparer(temp, comparer);
	}

	private void sort(IList<object> temp, bool side)
	{
		if (side)
		{
			ListUtilities.SortWithComparer(temp, comparer2);
		}
		else
		{
			ListUtilities.SortWithComparer(temp, comparer);
		}
	}

	/// <summary>
	/// Horizontal counterpart of labelVertical. reversed flips both the direction and the sort
	/// order. p3 and the direction together decide whether stacking starts at the smaller x, and p3
	/// with start decides whether the list is walked forward or backward. start filters target
	/// versus non-target labels as in labelVertical.
	/// </summary>
	private void labelHorizontal(
		LineSegment ls, LabelLayoutData[] data, bool start,
		bool p3, LayoutGraph graph, bool reversed)
	{
		YPoint p1 = ls.FirstEndPoint;
		YPoint p2 = ls.SecondEndPoint;
		LabelLayoutData[] result = new LabelLayoutData[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			result[i] = data[i];
		}
		sort(result, reversed);
		Direction dir;
		if (reversed)
		{
			dir =
				(ls.DeltaX > 0 ? Direction.Left : Direction.Right);
		}
		else
		{
			dir =
				(ls.DeltaX > 0 ? Direction.Right : Direction.Left);
		}
		bool left;
		if (reversed) left = ((dir == Direction.Left) && p3) || ((dir == Direction.Right) && !p3);
		else left = ((dir == Direction.Right) && p3) || ((dir == Direction.Left) && !p3);
		double y = p1.Y;
		double topX = left ? System.Math.Min(p1.X, p2.X) + separationDistance : System.Math.Max(p1.X, p2.X) - separationDistance;
		double bottomX = topX;
		bool go = (p3 && start) || (!p3 && !start);
		sbyte lastSort = -1;
		int i1 = go ? 0 : result.Length - 1;

		while (i1 < result.Length && i1 >= 0)
		{
			LabelLayoutData next = result[i1];
			PreferredPlacementDescriptor descriptor =
				next.PreferredPlacementDescriptor;
			if ((sbyte) descriptor.PlaceAlongEdge != lastSort)
			{
				double mX = left ? System.Math.Max(topX, bottomX) : System.Math.Min(topX, bottomX);
				bottomX = mX;
				topX = mX;
				lastSort = (sbyte) descriptor.PlaceAlongEdge;
			}
			if ((start && descriptor.IsAtTarget) || (!start && !descriptor.IsAtTarget))
			{
				i1 += go ? 1 : -1;
				continue;
			}
			double width = next.Width;
			double height = next.Height;
			if (!descriptor.IsLeftOfEdge && !descriptor.IsRightOfEdge)
			{
				// The label is centered vertically on the segment. The ternary applies "- width"
				// only in the right-to-left branch, so the label ends at the cursor there.
				double x = left ? System.Math.Max(topX, bottomX) : System.Math.Min(topX, bottomX) - width;
				next.SetLocation(x, y - height*0.5);
				x += left ? width + labelDistanceToEdge : -labelDistanceToEdge;
				bottomX = topX = x;
			}
			else
			{
				// IsLeft labels go above the segment (smaller y) and the others below, each offset
				// by its side distance.
				if (IsLeft(descriptor, dir))
				{
					double x = left ? topX : topX - width;
					next.SetLocation(x, y - height - GetAdditionalSpace(next));
					topX += (width + labelDistanceToEdge) * (left ? 1 : -1);
				}
				else
				{
					double x = left ? bottomX : bottomX - width;
					next.SetLocation(x, y + GetAdditionalSpace(next));
					bottomX += (width + labelDistanceToEdge) * (left ? 1 : -1);
				}
			}
			i1 += go ? 1 : -1;
		}
	}

	/// <summary>
	/// True when the label belongs on the smaller-coordinate side: left of an upward or rightward
	/// run, or right of a downward or leftward run. Example: going up, the left side is at smaller
	/// x; going right, it is at smaller y.
	/// </summary>
	private bool IsLeft(PreferredPlacementDescriptor descriptor, Direction dir)
	{
		if (descriptor.IsLeftOfEdge)
		{
			if ((dir == Direction.Up) || (dir == Direction.Right))
			{
				return true;
			}
		}
		if (descriptor.IsRightOfEdge)
		{
			if ((dir == Direction.Down) || (dir == Direction.Left))
			{
				return true;
			}
		}
		return false;
	}

	public virtual bool MirrorLabels
	{
		get { return forbidUnsatisfiedEdgeLabels; }
		set { forbidUnsatisfiedEdgeLabels = value; }
	}

	/// <summary>
	/// True when the segment points toward larger x (horizontal) or larger y (otherwise).
	/// </summary>
	private bool isLeft(LineSegment ls)
	{
		return ls.IsHorizontal ? ls.DeltaX > 0 : ls.DeltaY > 0;
	}

	public virtual YDimension MeasureLabelsAlongSegment(LayoutGraph g, Edge edge,
	                                                    sbyte ty, double[] sizes, LineSegment ls,
	                                                    ILayoutDataProvider ldp)
	{
		bool horizontal = ls.IsHorizontal;
		bool lefts = isLeft(ls);
		return MeasureLabels(g, edge, ty, sizes, horizontal, lefts, ldp);
	}

	public virtual YDimension MeasureLabels(
		LayoutGraph g, Edge edge,
		sbyte ty, double[] sizes, bool checkX,
		bool checkY, ILayoutDataProvider ldp)
	{
		return MeasureLabelsByMode(g, edge, ty, sizes, checkX, checkY, PlacementAll, ldp);
	}

	/// <summary>
	/// Measures the room the edge's unflagged labels need beside one segment. Index 0 of lMax and
	/// rMax is the IsLeft side and index 1 the other. lMax collects extents in x and rMax extents
	/// in y. ty 0 lines labels up in x, other values stack them in y. The call also applies the
	/// thickness offset and orientation pre-processing to the labels it keeps. sizes receives the
	/// per-side extents across the segment.
	/// </summary>
	public virtual YDimension MeasureLabelsByMode(
		LayoutGraph g, Edge edge,
		sbyte ty, double[] sizes, bool checkX,
		bool checkY, sbyte alongEdgeType,
		ILayoutDataProvider ldp)
	{
		int x1 = 0;
		int x2 = 1;
		bool reversed = ldp.GetEdgeData(edge).Reversed;
		Direction dir;
		// For a horizontal segment (checkX), checkY gives the direction, and reversing swaps it.
		// Otherwise checkY means downward.
		if (checkX)
		{
			if (reversed)
			{
				dir = checkY ? Direction.Left : Direction.Right;
			}
			else
			{
				dir = checkY ? Direction.Right : Direction.Left;
			}
		}
		else
		{
			dir = checkY ? Direction.Down : Direction.Up;
		}
		double[] lMax = new double[2];
		double[] rMax = new double[2];

		LabelLayoutData[] realLabels = this.GetEdgeLabelsFiltered(g, edge, false);
		if (realLabels != null && realLabels.Length > 0)
		{
			IList<object> cands = new ObjectArrayList();
			for (int i = 0; i < realLabels.Length; i++)
			{
				LabelLayoutData l = realLabels[i];
				PreferredPlacementDescriptor descriptor =
					l.PreferredPlacementDescriptor;
				if (alongEdgeType == PlacementAll ||
				    (alongEdgeType == 2 &&
				     (descriptor.IsAtSource || descriptor.IsAtCenter)) ||
				    (alongEdgeType == 1 &&
				     !descriptor.IsAtSource && !descriptor.IsAtCenter))
				{
					cands.Add(l);
					if (thicknessAdjustedLabels.TryAdd(l))
					{
						AddEdgeThicknessOffset(descriptor, edge, ldp);
					}
					edgeLabelOrientationSupport.PreProcessLabel(g, l, dir);
				}
			}
			sort(cands, checkX && reversed);
			sbyte curSort = -1;
			IToggleable it = CollectionExtensions.AsIterator<object>(cands);
			while (it.IsEnabled())
			{
				LabelLayoutData l = (LabelLayoutData)it.GetValue();
				PreferredPlacementDescriptor descriptor =
					l.PreferredPlacementDescriptor;
				// At each new placement group the along-segment totals of both sides are aligned,
				// so the next group starts after the longest side.
				if ((sbyte)descriptor.PlaceAlongEdge != curSort)
				{
					if (checkX)
					{
						lMax[x1] = lMax[x2] = System.Math.Max(lMax[x1], lMax[x2]);
					}
					else
					{
						rMax[x1] = rMax[x2] = System.Math.Max(rMax[x1], rMax[x2]);
					}
					curSort = (sbyte)descriptor.PlaceAlongEdge;
				}
				if (descriptor.IsLeftOfEdge || descriptor.IsRightOfEdge)
				{
					bool left = IsLeft(descriptor, dir);
					int myx1 = left ? x1 : x2;
					int myx2 = left ? x1 : x2;
					// The first label on a side adds its side distance when it stacks across the
					// segment. Later labels add the spacing instead. Example: on a horizontal
					// segment, two left labels 20 and 30 wide (heights 10 and 12, spacing 5) give
					// lMax[0] = 55 and rMax[0] = 12.
					if (ty == 0)
					{
						if (lMax[myx1] > 0)
						{
							lMax[myx1] += labelDistanceToEdge;
						}
						else if (!checkX)
						{
							lMax[myx1] += GetAdditionalSpace(l);
						}
						lMax[myx1] += l.Width;
						double tried = l.Height;
						if (checkX)
						{
							tried += GetAdditionalSpace(l);
						}
						rMax[myx2] = System.Math.Max(rMax[myx2], tried);
					}
					else
					{
						if (rMax[myx2] > 0)
						{
							rMax[myx2] += labelDistanceToEdge;
						}
						else if (checkX)
						{
							rMax[myx2] += GetAdditionalSpace(l);
						}
						rMax[myx2] += l.Height;
						double tried = l.Width;
						if (!checkX)
						{
							tried += GetAdditionalSpace(l);
						}
						lMax[myx1] = System.Math.Max(lMax[myx1], tried);
					}
				}
				else
				{
					// A label on the edge straddles it: it counts in full along the segment on
					// both sides and with half its size across it.
					if (ty == 0)
					{
						if (checkX)
						{
							if (lMax[x1] > 0)
							{
								lMax[x1] += labelDistanceToEdge;
							}
							if (lMax[x2] > 0)
							{
								lMax[x2] += labelDistanceToEdge;
							}
							lMax[x1] += l.Width;
							lMax[x2] += l.Width;
							rMax[x1] = System.Math.Max(rMax[x1], l.Height*0.5);
							rMax[x2] = System.Math.Max(rMax[x2], l.Height*0.5);
						}
						else
						{
							var s = l.Width*0.5;
							if (lMax[x1] > 0 || lMax[x2] > 0)
							{
								s += labelDistanceToEdge * 0.5;
							}
							lMax[x1] += s;
							lMax[x2] += s;
							rMax[x1] = System.Math.Max(rMax[x1], l.Height);
							rMax[x2] = System.Math.Max(rMax[x2], l.Height);
						}
					}
					else
					{
						if (checkX)
						{
							lMax[x1] = System.Math.Max(lMax[x1], l.Width);
							lMax[x2] = System.Math.Max(lMax[x2], l.Width);
							var s = l.Height*0.5;
							if (rMax[x1] > 0 || rMax[x2] > 0)
							{
								s += labelDistanceToEdge/2.0;
							}
							rMax[x1] += s;
							rMax[x2] += s;
						}
						else
						{
							lMax[x1] = System.Math.Max(lMax[x1], l.Width*0.5);
							lMax[x2] = System.Math.Max(lMax[x2], l.Width*0.5);
							if (rMax[x1] > 0)
							{
								rMax[x1] += labelDistanceToEdge;
							}
							if (rMax[x2] > 0)
							{
								rMax[x2] += labelDistanceToEdge;
							}
							rMax[x1] += l.Height;
							rMax[x2] += l.Height;
						}
					}
				}
			}
			// Any non-zero total gets the separation margin. Continuing the example with
			// separation 10: lMax[0] = 65 and rMax[0] = 22, so the result is 75 by 22.
			lMax[x1] += lMax[x1] != 0 ? separationDistance : 0;
			lMax[x2] += lMax[x2] != 0 ? separationDistance : 0;
			rMax[x1] += rMax[x1] != 0 ? separationDistance : 0;
			rMax[x2] += rMax[x2] != 0 ? separationDistance : 0;
		}
		double overallWidth;
		double overallHeight;
		if (checkX)
		{
			sizes[0] = rMax[x1];
			sizes[1] = rMax[x2];
			overallWidth = System.Math.Max(lMax[x1], lMax[x2]);
			overallWidth += overallWidth != 0 ? separationDistance : 0;
			overallHeight = rMax[x1] + rMax[x2];
		}
		else
		{
			sizes[0] = lMax[x1];
			sizes[1] = lMax[x2];
			overallWidth = lMax[x1] + lMax[x2];
			overallHeight = System.Math.Max(rMax[x1], rMax[x2]);
			overallHeight += overallHeight != 0 ? separationDistance : 0;
		}
		return new YDimension(overallWidth, overallHeight);
	}


	/// <summary>
	/// A unit segment pointing right, so labels are measured as for a forward horizontal run; the
	/// per-side sizes are thrown away.
	/// </summary>
	public virtual YDimension MeasureLabelsHorizontal(LayoutGraph g, Edge edge, sbyte ty,
	                                                  ILayoutDataProvider ldp)
	{
		LineSegment ls = new LineSegment(new YPoint(0, 0), new YPoint(1, 0));
		return MeasureLabelsAlongSegment(g, edge, ty, new double[2], ls, ldp);
	}

	/// <summary>
	/// Calculates a minimum distance between two nodes.
	/// </summary>
	/// <param name="graph">
	/// graph on which this labeling algorithm works.
	/// </param>
	/// <param name="ldp">
	/// the layout data of the graph
	/// </param>
	/// <param name="n1">
	/// first node
	/// </param>
	/// <param name="n2">
	/// second node
	/// </param>
	/// <returns> minimum distance between two nodes </returns>
	public virtual double GetSameLayerClearance(
		LayoutGraph graph, ILayoutDataProvider ldp, Node n1, Node n2)
	{
		// Stays 0 when either node is null or when the nodes share no qualifying edge; otherwise
		// it is the widest horizontal label extent of any common edge.
		double md = 0;
		if (n1 != null && n2 != null)
		{
			INodeData nData = ldp.GetNodeData(n1);
			IEdgeCursor ec = GetCommonEdges(n1, n2, ldp).Edges();
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				bool left;
				// For a side proxy, the direction is judged from the node it stands for.
				if (nData.Type == NodeDataType.SameLayerSideProxy)
				{
					left = e.Source == nData.AssociatedNode;
				}
				else
				{
					left = e.Source == n1;
				}
				// The snapped octilinear extent is reserved at both ends of the span.
				double planSpace = gridSnapper.SnapUp(GetThickness(ldp, e));
				if (left)
				{
					double leftSize =
						this.MeasureLabels(graph, e, 0,
						                   new double[2], true, true, ldp).Width
						+ 2 * planSpace;
					md = System.Math.Max(md, leftSize);
				}
				else
				{
					double rightSize =
						this.MeasureLabels(graph, e, 0,
						                   new double[2], true, false, ldp).Width
						+ 2 * planSpace;
					md = System.Math.Max(md, rightSize);
				}
				ec.Next();
			}
		}
		return md;
	}

	/// <summary>
	/// Collects the same-layer edges that run directly between n1 and n2 and are not tied to the
	/// East or West side at an end that counts. A side proxy and the node it stands for share no
	/// edges. Two side proxies share only their common associated edge.
	/// </summary>
	private static EdgeList GetCommonEdges(Node n1, Node n2, ILayoutDataProvider ldp)
	{
		INodeData n1Data = ldp.GetNodeData(n1);
		INodeData n2Data = ldp.GetNodeData(n2);
		EdgeList result = new EdgeList();
		if ((n1Data.Type == NodeDataType.SameLayerSideProxy
		     && n1Data.AssociatedNode == n2)
		    || (n2Data.Type == NodeDataType.SameLayerSideProxy
		        && n2Data.AssociatedNode == n1))
		{
			return result;
		}

		if (n1Data.Type == NodeDataType.SameLayerSideProxy)
		{
			if (n2Data.Type == NodeDataType.SameLayerSideProxy)
			{
				if (n1Data.AssociatedEdge == n2Data.AssociatedEdge)
				{
					result.Add(n1Data.AssociatedEdge);
				}
			}
			else
			{
				// For a single side proxy, only the end at n2 is checked for an East or West port
				// constraint.
				Edge e = n1Data.AssociatedEdge;
				var leftSideProxy = n1Data.AssociatedNode == e.Source;
				bool left = leftSideProxy;
				if ((left && e.Target == n2) || (!left && e.Source == n2))
				{
					IEdgeData eData = ldp.GetEdgeData(e);
					PortConstraint pc =
						left ? eData.TargetPortConstraint : eData.SourcePortConstraint;
					if (pc == null || pc.Side == PortSide.Any
					    || (pc.Side != PortSide.East && pc.Side != PortSide.West))
					{
						result.Add(e);
					}
				}
			}
			return result;
		}
		else
		{
			// Otherwise n1's same-layer edges are scanned. An edge that n2 proxies counts
			// directly; an edge between n1 and n2 counts only if neither end is tied to East or
			// West.
			ListCell cell = n1Data.FirstSameLayerEdgeCell;
			while (cell != null)
			{
				Edge e = (Edge) cell.Info;
				if (n2Data.Type == NodeDataType.SameLayerSideProxy
				    && n2Data.AssociatedEdge == e)
				{
					result.Add(e);
				}
				else
				{
					IEdgeData eData = ldp.GetEdgeData(e);
					bool left = n1 == e.Source;
					if ((left && e.Target == n2) || (!left && e.Source == n2))
					{
						PortConstraint leftPC =
							left ? eData.SourcePortConstraint :
							eData.TargetPortConstraint;
						PortConstraint rightPC =
							left ? eData.TargetPortConstraint :
							eData.SourcePortConstraint;
						if (rightPC == null
						    || rightPC.Side == PortSide.Any
						    || (rightPC.Side != PortSide.East && rightPC.Side != PortSide.West))
						{
							if (leftPC == null
							    || leftPC.Side == PortSide.Any
							    || (leftPC.Side != PortSide.East && leftPC.Side != PortSide.West))
							{
								result.Add(e);
							}
						}
					}
				}
				cell = cell.Succ();
			}
		}
		return result;
	}

	/// <summary>
	/// Expects a layout descriptor. Non-octilinear same-layer edges count as 0. Example: an
	/// octilinear segment length of 14.14 gives about 10.
	/// </summary>
	private double GetThickness(ILayoutDataProvider ldp, Edge e)
	{
		IEdgeData eData = ldp.GetEdgeData(e);
		if (!(eData.EdgeLayoutDescriptor.RoutingStyle.SameLayerEdgeRoutingStyle ==
		      EdgeRoutingStyle.Octilinear))
		{
			return 0;
		}
		else
		{
			return HierarchicLayoutCore.GetOctilinearSegmentLength(eData) / sqrtTwo;
		}
	}

	internal static double GetLabelDistance(LabelLayoutData l) => GetAdditionalSpace(l);

	/// <summary>
	/// Labels on the edge get no extra distance. Side labels use DistanceToEdge clamped at 0, so -5
	/// becomes 0.
	/// </summary>
	internal static double GetAdditionalSpace(LabelLayoutData l)
	{
		PreferredPlacementDescriptor descr = l.PreferredPlacementDescriptor;
		if (!(descr.IsLeftOfEdge || descr.IsRightOfEdge))
		    return 0;
		return System.Math.Max(0, descr.DistanceToEdge);
	}

	/// <summary>
	/// Maps Anywhere to 0, which is the third entry of the placement order used in DisposeOld.
	/// </summary>
	private static sbyte GetDir(PreferredPlacementDescriptor descr)
	{
		if (descr.PlaceAlongEdge == LabelPlacements.Anywhere)
		{
			return 0;
		}
		return (sbyte) descr.PlaceAlongEdge;
	}

	/// <summary>
	/// Sorts by placement along the edge first: AtSource before everything else, AtTarget after
	/// everything else, and any other pair of placements equal. Within the same placement, left
	/// comes before right and right before the rest. Example: a center label compared with a source
	/// label returns 1, and with a target label returns -1.
	/// </summary>
	internal sealed class LabelOrderComparer : IComparer<object>
	{
		internal bool Reverse;

		internal LabelOrderComparer(bool reverse)
		{
			Reverse = reverse;
		}

		public int Compare(object edge1, object edge2)
		{
			PreferredPlacementDescriptor first;
			PreferredPlacementDescriptor second;
			if (Reverse)
			{
				second = ((LabelLayoutData) edge1).PreferredPlacementDescriptor;
				first = ((LabelLayoutData) edge2).PreferredPlacementDescriptor;
			}
			else
			{
				first = ((LabelLayoutData) edge1).PreferredPlacementDescriptor;
				second = ((LabelLayoutData) edge2).PreferredPlacementDescriptor;
			}
			LabelPlacements side1 = first.SideOfEdge;
			LabelPlacements side2 = second.SideOfEdge;
			LabelPlacements place1 = first.PlaceAlongEdge;
			LabelPlacements place2 = second.PlaceAlongEdge;
			if (place1 == place2)
			{
				if (side1 == side2)
				{
					return 0;
				}
				if (side1 == LabelPlacements.LeftOfEdge)
				{
					return -1;
				}
				if (side2 == LabelPlacements.LeftOfEdge)
				{
					return 1;
				}
				if (side1 == LabelPlacements.RightOfEdge)
				{
					return -1;
				}
				if (side2 == LabelPlacements.RightOfEdge)
				{
					return 1;
				}
				return 0;
			}
			if (place1 == LabelPlacements.AtSource)
			{
				return -1;
			}
			if (place1 == LabelPlacements.AtTarget)
			{
				return 1;
			}
			if (place2 == LabelPlacements.AtSource)
			{
				return 1;
			}
			if (place2 == LabelPlacements.AtTarget)
			{
				return -1;
			}
			return 0;
		}
	}
}
