/*
 * Hides leaf nodes from a hierarchic layout graph before layering and later puts them back into
 * layers around their single neighbor. A leaf qualifies only if it is not a group node, has
 * exactly one undirected edge, and passes the CanHide checks. HideLeafNodes builds NodeLinkInfo
 * records from layer and sequence constraints, hides qualifying leaves, and groups them by
 * neighbor in leavesByNeighbor. AssignLeafLayers builds one NodeBucket per neighbor and places
 * leaves in the layers next to the neighbor's layer, inserting a new first or last layer if
 * needed. ReinsertLeafNodes then puts the remaining same-layer leaves beside their neighbor. The
 * calls must come in that order, since all three share the hider and the bucket lists.
 */
using LayerConstraint = zaldaNia.Layout.Hierarchic.LayerConstraint;
internal class LeafNodeRearranger
{
	/// <summary>
	/// Created in HideLeafNodes only when candidate leaves exist. Later methods unhide a leaf
	/// briefly to read its edge and then hide it again, so leaves stay hidden until a bucket places
	/// them.
	/// </summary>
	private zaldaNia.Algorithms.Util.LayoutGraphHider hider;
	private readonly zaldaNia.Layout.Hierarchic.IEdgeReverser edgeReverser;
	private readonly zaldaNia.Layout.Hierarchic.ILayoutDataProvider layoutDataProvider;
	private readonly GroupHierarchy groupHierarchy;
	/// <summary>
	/// Stays null until PlaceInAdjacentLayer reverses an edge. ReverseEdges does nothing while it
	/// is null.
	/// </summary>
	private zaldaNia.Algorithms.EdgeList reversedEdges;
	/// <summary>
	/// Holds the keys of nodes whose sequence node has a boolean head/tail value. CanHide rejects a
	/// leaf if the leaf or its neighbor is in this map. It is cleared at the end of HideLeafNodes,
	/// because only CanHide reads it.
	/// </summary>
	private zaldaNia.Algorithms.IDataMap headTailKeys;
	/// <summary>
	/// Null when the graph has neither a layer-constraint nor a sequence-constraint provider.
	/// Otherwise it maps the GetKey of each candidate leaf to its NodeLinkInfo. Non-leaf keys look
	/// up to null.
	/// </summary>
	private zaldaNia.Algorithms.IDataMap nodeInfos;
	/// <summary>
	/// Set once at least one leaf passes CanHide. AssignLeafLayers and ReinsertLeafNodes do nothing
	/// while it is false.
	/// </summary>
	private bool hasHiddenLeaves;
	/// <summary>
	/// Buckets whose same-layer leaves carry no port-anchored labels. Their same-layer insertion is
	/// deferred to ReinsertLeafNodes. The list is created in AssignLeafLayers, so that method must
	/// run before ReinsertLeafNodes whenever leaves were hidden.
	/// </summary>
	private zaldaNia.Algorithms.YList placedBuckets;
	/// <summary>
	/// Maps each neighbor to the NodeList of its hidden leaves. The neighbors list records each
	/// neighbor once, in first-seen order, and buckets are built in that order.
	/// </summary>
	private zaldaNia.Algorithms.INodeMap leavesByNeighbor;
	private zaldaNia.Algorithms.NodeList neighbors;
	/// <summary>
	/// Set if any layer constraint of kind 2 exists anywhere in the graph, whether or not a leaf is
	/// involved. CreateBucket combines it with the anchor's layer index.
	/// </summary>
	private bool hasTopLayerConstraint;
	/// <summary>
	/// Same as hasTopLayerConstraint, but for kind -2 constraints.
	/// </summary>
	private bool hasBottomLayerConstraint;
	/// <summary>
	/// Read once in the constructor. While it is null, IsSameLayerCandidate treats every edge as a
	/// candidate.
	/// </summary>
	private zaldaNia.Algorithms.IDataProvider sameLayerCandidates;
	internal LeafNodeRearranger(zaldaNia.Layout.Hierarchic.IEdgeReverser edgeReverser, GroupHierarchy groupHierarchy, zaldaNia.Layout.Hierarchic.ILayoutDataProvider layoutDataProvider, zaldaNia.Layout.LayoutGraph graph)
	{
		this.sameLayerCandidates = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayerAssigner.SameLayerCandidateDpKey);
		this.edgeReverser = edgeReverser;
		this.groupHierarchy = groupHierarchy;
		this.layoutDataProvider = layoutDataProvider;
	}
	/// <summary>
	/// Returns at once when there is no edge-directedness provider, leaving hasHiddenLeaves false
	/// so later steps skip. Otherwise it collects every non-group node with degree exactly one
	/// whose edge directedness is 0.0. The &amp;&amp; short-circuit means IsUndirected only ever
	/// sees a non-null edge.
	/// </summary>
	internal virtual void HideLeafNodes(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IDataProvider incrementalHints)
	{
		zaldaNia.Algorithms.IDataProvider edgeDirectednessDpKey = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayout.EdgeDirectednessDpKey);
		if (edgeDirectednessDpKey == null)
		{
			return;
		}
		zaldaNia.Layout.Grouping.GroupingSupport groupingSupport = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
		zaldaNia.Algorithms.NodeList nodeList = new zaldaNia.Algorithms.NodeList();
		zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			int degree = node.Degree;
			zaldaNia.Algorithms.Edge edge = (degree > 0) ? node.GetEdgeCursor().Edge : null;
			if (!groupingSupport.IsGroupNode(node) && degree == 1 && LeafNodeRearranger.IsUndirected(edge, edgeDirectednessDpKey))
			{
				nodeList.Add(node);
			}
			nodeCursor.Next();
		}
		if (!nodeList.IsEmpty())
		{
			zaldaNia.Algorithms.IDataProvider partitionCellIdDpKey = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
			zaldaNia.Algorithms.IDataProvider swimlaneDescriptorDpKey = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayout.SwimlaneDescriptorDpKey);
			zaldaNia.Algorithms.IDataProvider nodeIdDpKey = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
			zaldaNia.Algorithms.IDataProvider nodePortCandidateSetDpKey = graph.GetDataProvider(zaldaNia.Layout.PortCandidateSet.NodePortCandidateSetDpKey);
			zaldaNia.Algorithms.IDataProvider sourcePortCandidateCollectionDpKey = graph.GetDataProvider(zaldaNia.Layout.PortCandidate.SourcePortCandidateCollectionDpKey);
			zaldaNia.Algorithms.IDataProvider targetPortCandidateCollectionDpKey = graph.GetDataProvider(zaldaNia.Layout.PortCandidate.TargetPortCandidateCollectionDpKey);
			// Must run before the CanHide loop, because HasLayerConflict and HasSequenceConflict
			// read nodeInfos and headTailKeys.
			this.CollectConstraints(graph, nodeList, nodeIdDpKey);
			this.hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
			this.leavesByNeighbor = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			this.neighbors = new zaldaNia.Algorithms.NodeList();
			zaldaNia.Algorithms.NodeList nodeList2 = new zaldaNia.Algorithms.NodeList();
			zaldaNia.Algorithms.INodeCursor nodeCursor2 = nodeList.Nodes();
			while (nodeCursor2.Ok)
			{
				zaldaNia.Algorithms.Node node2 = nodeCursor2.Node;
				if (this.CanHide(node2, groupingSupport, nodeIdDpKey, partitionCellIdDpKey, swimlaneDescriptorDpKey, incrementalHints, nodePortCandidateSetDpKey, sourcePortCandidateCollectionDpKey, targetPortCandidateCollectionDpKey))
				{
					nodeList2.Add(node2);
					// A degree-one node has exactly one neighbor, so the first neighbor-cursor
					// entry is the anchor.
					zaldaNia.Algorithms.Node node3 = node2.GetNeighborCursor().Node;
					zaldaNia.Algorithms.NodeList nodeList3 = (zaldaNia.Algorithms.NodeList)this.leavesByNeighbor.Get(node3);
					if (nodeList3 == null)
					{
						nodeList3 = new zaldaNia.Algorithms.NodeList();
						this.leavesByNeighbor.Set(node3, nodeList3);
						this.neighbors.Add(node3);
					}
					nodeList3.Add(node2);
					this.hasHiddenLeaves = true;
				}
				nodeCursor2.Next();
			}
			// Hiding happens only after all candidates are checked, so CanHide sees the full
			// graph. For example, in an isolated pair of nodes joined by one edge, each sees a
			// neighbor of degree 1 and both stay visible.
			this.hider.Hide(nodeList2);
		}
		groupingSupport.Dispose();
		this.headTailKeys = null;
	}
	/// <summary>
	/// Briefly unhides the leaf to fetch the labels of its edge, then hides it again. Returns false
	/// as soon as any label prefers a place at the source or target port. A null label array counts
	/// as no labels.
	/// </summary>
	private bool HasNoPortLabels(zaldaNia.Layout.LayoutGraph graph, EdgeLabelPlacer labelPlacer, zaldaNia.Algorithms.Node node)
	{
		this.hider.UnhideNode(node, true);
		zaldaNia.Algorithms.Edge edge = node.GetEdgeCursor().Edge;
		zaldaNia.Layout.LabelLayoutData[] nodeLabelLayout = labelPlacer.GetEdgeLabelsFiltered(graph, edge, true);
		this.hider.Hide(node);
		if (nodeLabelLayout != null)
		{
			for (int i = 0; i < nodeLabelLayout.Length; i++)
			{
				zaldaNia.Layout.PreferredPlacementDescriptor preferredPlacementDescriptor = nodeLabelLayout[i].PreferredPlacementDescriptor;
				if (preferredPlacementDescriptor.IsAtSourcePort || preferredPlacementDescriptor.IsAtTargetPort)
				{
					return false;
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Returns without creating nodeInfos when both constraint providers are missing. Otherwise it
	/// creates an empty NodeLinkInfo per candidate leaf key, then fills the records from the layer
	/// constraints and the sequence constraints.
	/// </summary>
	private void CollectConstraints(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.NodeList leaves, zaldaNia.Algorithms.IDataProvider nodeIds)
	{
		zaldaNia.Algorithms.IDataProvider dataProvider = graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
		zaldaNia.Algorithms.IDataProvider dataProvider2 = graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
		if (dataProvider == null && dataProvider2 == null)
		{
			return;
		}
		this.nodeInfos = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
		zaldaNia.Algorithms.INodeCursor nodeCursor = leaves.Nodes();
		while (nodeCursor.Ok)
		{
			object key = LeafNodeRearranger.GetKey(nodeCursor.Node, nodeIds);
			this.nodeInfos.Set(key, new LeafNodeRearranger.NodeLinkInfo());
			nodeCursor.Next();
		}
		if (dataProvider != null)
		{
			// The graph-level value is itself a provider that maps node keys to lists of layer
			// constraints.
			zaldaNia.Algorithms.IDataProvider d = (zaldaNia.Algorithms.IDataProvider)dataProvider.Get(graph);
			if (d != null)
			{
				zaldaNia.Algorithms.INodeCursor nodeCursor2 = graph.GetNodeCursor();
				while (nodeCursor2.Ok)
				{
					zaldaNia.Algorithms.Node node = nodeCursor2.Node;
					object key2 = LeafNodeRearranger.GetKey(node, nodeIds);
					zaldaNia.Algorithms.YList yList = (zaldaNia.Algorithms.YList)d.Get(key2);
					if (yList != null)
					{
						zaldaNia.Algorithms.ICursor cursor = yList.Cursor();
						while (cursor.Ok)
						{
							zaldaNia.Layout.Hierarchic.ILayerConstraint layerConstraint = (zaldaNia.Layout.Hierarchic.ILayerConstraint)cursor.Current;
							// Only the concrete LayerConstraint type is read. Other
							// ILayerConstraint implementations are skipped.
							if (layerConstraint is LayerConstraint)
							{
								LayerConstraint constraint = (LayerConstraint)layerConstraint;
								object subject = constraint.Subject();
								LeafNodeRearranger.NodeLinkInfo info = (LeafNodeRearranger.NodeLinkInfo)this.nodeInfos.Get(key2);
								LeafNodeRearranger.NodeLinkInfo subjectInfo = (LeafNodeRearranger.NodeLinkInfo)this.nodeInfos.Get(subject);
								if (constraint.Kind() == 2)
								{
									this.hasTopLayerConstraint = true;
								}
								if (constraint.Kind() == -2)
								{
									this.hasBottomLayerConstraint = true;
								}
								// Constraints that touch no candidate leaf only affect the top and
								// bottom flags above.
								if (info != null || subjectInfo != null)
								{
									// A nonzero kind pins whichever side is a leaf, and
									// HasLayerConflict then rejects it. Kind 0 records each side
									// on the other's info: the subject goes into the node's info,
									// and the node into the subject's info.
									if (constraint.Kind() != 0)
									{
										if (info != null)
										{
											info.isPinned = true;
										}
										if (subjectInfo != null)
										{
											subjectInfo.isPinned = true;
										}
									}
									else
									{
										if (info != null)
										{
											info.AddLinkedNode(subject);
										}
										if (subjectInfo != null)
										{
											subjectInfo.AddLinkedNode(node);
										}
									}
								}
							}
							cursor.Next();
						}
					}
					nodeCursor2.Next();
				}
			}
		}
		if (dataProvider2 != null)
		{
			zaldaNia.Algorithms.Graph sequenceGraph = (zaldaNia.Algorithms.Graph)dataProvider2.Get(graph);
			if (sequenceGraph != null)
			{
				// Builds keysByNode, the reverse of the sequence graph's key-to-node dictionary,
				// so sequence edges can be turned back into layout keys.
				System.Collections.Generic.IDictionary<object, object> nodesById = (System.Collections.Generic.IDictionary<object, object>)sequenceGraph.GetDataProvider(SequenceConstraintKeys.IdToNodeKey).Get(null);
				zaldaNia.Algorithms.IDataProvider dataProvider3 = sequenceGraph.GetDataProvider(SequenceConstraintKeys.HeadTailKey);
				HashMap keysByNode = new HashMap();
				zaldaNia.Algorithms.INodeCursor nodeCursor3 = graph.GetNodeCursor();
				while (nodeCursor3.Ok)
				{
					object key3 = LeafNodeRearranger.GetKey(nodeCursor3.Node, nodeIds);
					object sequenceNode = nodesById[key3];
					keysByNode[sequenceNode] = key3;
					nodeCursor3.Next();
				}
				// For each sequence edge, the source's info records the target as outgoing and the
				// target's info records the source as incoming. Non-leaf endpoints have no info
				// and are skipped.
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = sequenceGraph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
					object key4 = keysByNode[edge.Source];
					object key5 = keysByNode[edge.Target];
					LeafNodeRearranger.NodeLinkInfo sourceInfo = (LeafNodeRearranger.NodeLinkInfo)this.nodeInfos.Get(key4);
					if (sourceInfo != null)
					{
						sourceInfo.AddDirectedNode(key5, false);
					}
					LeafNodeRearranger.NodeLinkInfo targetInfo = (LeafNodeRearranger.NodeLinkInfo)this.nodeInfos.Get(key5);
					if (targetInfo != null)
					{
						targetInfo.AddDirectedNode(key4, true);
					}
					edgeCursor.Next();
				}
				if (dataProvider3 != null)
				{
					zaldaNia.Algorithms.INodeCursor nodeCursor4 = sequenceGraph.GetNodeCursor();
					while (nodeCursor4.Ok)
					{
						zaldaNia.Algorithms.Node key6 = nodeCursor4.Node;
						object headTail = dataProvider3.Get(key6);
						// Any boolean value, true or false, marks the node. Null or non-boolean
						// values leave it unmarked.
						if (true.Equals(headTail) || false.Equals(headTail))
						{
							if (this.headTailKeys == null)
							{
								this.headTailKeys = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
							}
							this.headTailKeys.SetBool(keysByNode[key6], true);
						}
						nodeCursor4.Next();
					}
				}
			}
		}
	}
	/// <summary>
	/// Runs the checks in order, and the first one that matches keeps the leaf visible. A neighbor
	/// of degree one, a group neighbor, a different group parent, same-side north/south ports, edge
	/// groups, port candidates, other cell or swimlane, or a layer or sequence conflict all keep
	/// the leaf.
	/// </summary>
	private bool CanHide(zaldaNia.Algorithms.Node node, zaldaNia.Layout.Grouping.GroupingSupport groupingSupport, zaldaNia.Algorithms.IDataProvider nodeIds, zaldaNia.Algorithms.IDataProvider partitionCellIds, zaldaNia.Algorithms.IDataProvider swimlanes, zaldaNia.Algorithms.IDataProvider incrementalHints, zaldaNia.Algorithms.IDataProvider portCandidateSets, zaldaNia.Algorithms.IDataProvider sourcePortCandidates, zaldaNia.Algorithms.IDataProvider targetPortCandidates)
	{
		zaldaNia.Algorithms.Edge edge = node.GetEdgeCursor().Edge;
		zaldaNia.Algorithms.Node neighbor = edge.Opposite(node);
		if (neighbor.Degree == 1)
		{
			return false;
		}
		if (groupingSupport.IsGroupNode(neighbor))
		{
			return false;
		}
		if (groupingSupport.GetParent(node) != groupingSupport.GetParent(neighbor))
		{
			return false;
		}
		if (this.HasSameSidePortConstraints(edge))
		{
			return false;
		}
		if (this.HasEdgeGroups(edge))
		{
			return false;
		}
		// When incremental hints exist, a leaf without a hint is kept visible. A leaf whose hint
		// value differs from the cast Unset setting is kept visible too.
		if (incrementalHints != null)
		{
			zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint hint = (zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint)incrementalHints.Get(node);
			if (hint == null || hint.Value != (sbyte) zaldaNia.Layout.Hierarchic.ScaleSetting.Unset)
			{
				return false;
			}
		}
		// Port candidates at either end of the edge, or a candidate set with at least one
		// connection on the leaf, keep it in the graph.
		if (LeafNodeRearranger.HasPortCandidates(edge, sourcePortCandidates) || LeafNodeRearranger.HasPortCandidates(edge, targetPortCandidates) || LeafNodeRearranger.HasPortCandidateSet(node, portCandidateSets))
		{
			return false;
		}
		if (LeafNodeRearranger.IsInOtherPartitionCell(node, neighbor, partitionCellIds))
		{
			return false;
		}
		if (LeafNodeRearranger.IsInOtherSwimlane(node, neighbor, swimlanes))
		{
			return false;
		}
		if (this.HasLayerConflict(node, neighbor, nodeIds))
		{
			return false;
		}
		if (this.HasSequenceConflict(node, neighbor, nodeIds))
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// True only when both ends have constraints and both are at north, or both are at south. Any
	/// missing constraint gives false.
	/// </summary>
	private bool HasSameSidePortConstraints(zaldaNia.Algorithms.Edge edge)
	{
		zaldaNia.Layout.Hierarchic.IEdgeData edgeData = this.layoutDataProvider.GetEdgeData(edge);
		zaldaNia.Layout.PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
		zaldaNia.Layout.PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
		if (targetPortConstraint != null && sourcePortConstraint != null)
		{
			if ((targetPortConstraint.AtNorth && sourcePortConstraint.AtNorth) || (targetPortConstraint.AtSouth && sourcePortConstraint.AtSouth))
			{
				return true;
			}
			return false;
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// True if the leaf or its neighbor is a head/tail node, or if any sequence entry of the leaf
	/// names a key other than the neighbor's. For example, a leaf L with sequence edges L→N and
	/// L→X, hanging on N, has the outgoing list [N, X]; X differs from N, so L stays visible. A
	/// leaf without info never conflicts.
	/// </summary>
	private bool HasSequenceConflict(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node neighbor, zaldaNia.Algorithms.IDataProvider nodeIds)
	{
		if (this.nodeInfos != null)
		{
			object key = LeafNodeRearranger.GetKey(node, nodeIds);
			LeafNodeRearranger.NodeLinkInfo info = (LeafNodeRearranger.NodeLinkInfo)this.nodeInfos.Get(key);
			if (info != null)
			{
				object neighborKey = LeafNodeRearranger.GetKey(neighbor, nodeIds);
				if (this.headTailKeys != null && (this.headTailKeys.GetBool(neighborKey) || this.headTailKeys.GetBool(key)))
				{
					return true;
				}
				zaldaNia.Algorithms.YList yList = info.GetIncomingNodes();
				if (yList != null)
				{
					zaldaNia.Algorithms.ICursor cursor = yList.Cursor();
					while (cursor.Ok)
					{
						if (cursor.Current != neighborKey)
						{
							return true;
						}
						cursor.Next();
					}
				}
				zaldaNia.Algorithms.YList yList2 = info.GetOutgoingNodes();
				if (yList2 != null)
				{
					zaldaNia.Algorithms.ICursor cursor2 = yList2.Cursor();
					while (cursor2.Ok)
					{
						if (cursor2.Current != neighborKey)
						{
							return true;
						}
						cursor2.Next();
					}
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// A pinned leaf always conflicts. A leaf linked by kind-0 constraints conflicts as soon as any
	/// linked entry is not its neighbor's key. So the only link a hidden leaf may keep is one to
	/// its own neighbor.
	/// </summary>
	private bool HasLayerConflict(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node neighbor, zaldaNia.Algorithms.IDataProvider nodeIds)
	{
		if (this.nodeInfos != null)
		{
			object key = LeafNodeRearranger.GetKey(node, nodeIds);
			LeafNodeRearranger.NodeLinkInfo info = (LeafNodeRearranger.NodeLinkInfo)this.nodeInfos.Get(key);
			if (info != null)
			{
				if (info.isPinned)
				{
					return true;
				}
				object neighborKey = LeafNodeRearranger.GetKey(neighbor, nodeIds);
				zaldaNia.Algorithms.YList yList = info.GetLinkedNodes();
				if (yList != null)
				{
					zaldaNia.Algorithms.ICursor cursor = yList.Cursor();
					while (cursor.Ok)
					{
						object current = cursor.Current;
						if (neighborKey != current)
						{
							return true;
						}
						cursor.Next();
					}
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Any source or target group, or source or target port group, on the edge keeps the leaf
	/// visible.
	/// </summary>
	private bool HasEdgeGroups(zaldaNia.Algorithms.Edge edge)
	{
		zaldaNia.Layout.Hierarchic.IEdgeData edgeData = this.layoutDataProvider.GetEdgeData(edge);
		return edgeData.SourceGroup != null || edgeData.TargetGroup != null || edgeData.SourcePortGroup != null || edgeData.TargetPortGroup != null;
	}
	/// <summary>
	/// True when the leaf has a descriptor and the neighbor has none, or one that CompareTo reports
	/// as different. A leaf without a descriptor never conflicts.
	/// </summary>
	private static bool IsInOtherSwimlane(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node neighbor, zaldaNia.Algorithms.IDataProvider swimlanes)
	{
		if (swimlanes != null)
		{
			zaldaNia.Layout.Hierarchic.SwimlaneDescriptor swimlaneDescriptor = (zaldaNia.Layout.Hierarchic.SwimlaneDescriptor)swimlanes.Get(node);
			zaldaNia.Layout.Hierarchic.SwimlaneDescriptor swimlaneDescriptor2 = (zaldaNia.Layout.Hierarchic.SwimlaneDescriptor)swimlanes.Get(neighbor);
			return swimlaneDescriptor != null && (swimlaneDescriptor2 == null || swimlaneDescriptor.CompareTo(swimlaneDescriptor2) != 0);
		}
		return false;
	}
	/// <summary>
	/// True when the leaf has a cell id and the neighbor's id is not the same object. A leaf
	/// without a cell id never conflicts.
	/// </summary>
	private static bool IsInOtherPartitionCell(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node neighbor, zaldaNia.Algorithms.IDataProvider partitionCellIds)
	{
		if (partitionCellIds != null)
		{
			object cellId = partitionCellIds.Get(node);
			object neighborCellId = partitionCellIds.Get(neighbor);
			return cellId != null && cellId != neighborCellId;
		}
		return false;
	}
	/// <summary>
	/// Only an exact 0.0 counts as undirected. Any other value, including a negative one, treats
	/// the edge as directed.
	/// </summary>
	private static bool IsUndirected(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.IDataProvider edgeDirectedness)
	{
		return edgeDirectedness.GetDouble(edge) == 0.0;
	}
	/// <summary>
	/// True when the provider exists and returns a non-empty collection for the edge.
	/// </summary>
	private static bool HasPortCandidates(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.IDataProvider portCandidates)
	{
		return portCandidates != null && portCandidates.Get(edge) != null && !CollectionExtensions.IsEmptyEnumerable(ReadOnlyCollections.AsEnumerable(portCandidates.Get(edge)));
	}
	/// <summary>
	/// True when the provider exists and the leaf's set has a ConnectionCount above zero.
	/// </summary>
	private static bool HasPortCandidateSet(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.IDataProvider portCandidateSets)
	{
		return portCandidateSets != null && portCandidateSets.Get(node) != null && ((zaldaNia.Layout.PortCandidateSet)portCandidateSets.Get(node)).ConnectionCount > 0;
	}
	/// <summary>
	/// Runs after the reduced graph has been layered. It builds one bucket per neighbor and assigns
	/// that bucket's adjacent layers from the anchor's current layer. It inserts a first or last
	/// layer when above or below leaves have no normal layer to go to, then places the
	/// adjacent-layer leaves and the same-layer leaves of unplaced buckets.
	/// </summary>
	internal virtual void AssignLeafLayers(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers)
	{
		if (!this.hasHiddenLeaves)
		{
			return;
		}
		zaldaNia.Algorithms.YList yList = new zaldaNia.Algorithms.YList();
		this.placedBuckets = new zaldaNia.Algorithms.YList();
		zaldaNia.Algorithms.IDataProvider dataProvider = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
		EdgeLabelPlacer labelPlacer = EdgeLabelPlacer.GetInstance(graph);
		bool needsLastLayer = false;
		bool needsFirstLayer = false;
		zaldaNia.Algorithms.INodeCursor nodeCursor = this.neighbors.Nodes();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			zaldaNia.Algorithms.NodeList nodeList = (zaldaNia.Algorithms.NodeList)this.leavesByNeighbor.Get(node);
			if (nodeList != null)
			{
				LeafNodeRearranger.NodeBucket bucket = this.CreateBucket(graph, layers, labelPlacer, dataProvider, node, nodeList);
				bucket.AssignAdjacentLayers(layers, layers.GetLayer(bucket.nodeData.Layer));
				// Above leaves with no previous normal layer need a new layer 0. Below leaves with
				// no next normal layer need a new last layer.
				if (!bucket.aboveNodes.IsEmpty() && bucket.previousLayer == null)
				{
					needsFirstLayer = true;
				}
				if (!bucket.belowNodes.IsEmpty() && bucket.nextLayer == null)
				{
					needsLastLayer = true;
				}
				yList.Add(bucket);
				if (bucket.isPlaced)
				{
					this.placedBuckets.Add(bucket);
				}
			}
			nodeCursor.Next();
		}
		zaldaNia.Layout.Hierarchic.ILayer firstLayer = null;
		if (needsFirstLayer)
		{
			// Buckets keep layer objects rather than indices, so layers they already hold remain
			// valid after this insert.
			firstLayer = layers.Insert(zaldaNia.Layout.Hierarchic.LayerType.Normal, 0);
		}
		zaldaNia.Layout.Hierarchic.ILayer lastLayer = null;
		if (needsLastLayer)
		{
			// The index comes from Size() after any first-layer insert, so the new layer always
			// lands at the end.
			lastLayer = layers.Insert(zaldaNia.Layout.Hierarchic.LayerType.Normal, layers.Size());
		}
		if (needsFirstLayer || needsLastLayer)
		{
			zaldaNia.Algorithms.ICursor cursor = yList.Cursor();
			while (cursor.Ok)
			{
				LeafNodeRearranger.NodeBucket current = (LeafNodeRearranger.NodeBucket)cursor.Current;
				if (current != null)
				{
					// Every bucket with a missing side gets the new layer, even one with no leaves
					// for that side. PlaceInAdjacentLayer returns early on an empty list, so this
					// has no effect there.
					if (current.previousLayer == null)
					{
						current.previousLayer = firstLayer;
					}
					if (current.nextLayer == null)
					{
						current.nextLayer = lastLayer;
					}
				}
				cursor.Next();
			}
		}
		// All buckets place their above and below leaves first.
		zaldaNia.Algorithms.ICursor cursor2 = yList.Cursor();
		while (cursor2.Ok)
		{
			((LeafNodeRearranger.NodeBucket)cursor2.Current).PlaceNodes(graph);
			cursor2.Next();
		}
		// Unplaced buckets put their same-layer leaves into the anchor layer now. Because isPlaced
		// is false they are not reordered, which is why a null edge handler is passed. Placed
		// buckets wait for ReinsertLeafNodes.
		zaldaNia.Algorithms.ICursor cursor3 = yList.Cursor();
		while (cursor3.Ok)
		{
			LeafNodeRearranger.NodeBucket unplaced = (LeafNodeRearranger.NodeBucket)cursor3.Current;
			if (!unplaced.isPlaced)
			{
				unplaced.PlaceNodesInLayers(graph, layers, null);
			}
			cursor3.Next();
		}
		// Group layer data is refreshed because layer membership and the layer count may have
		// changed above.
		this.groupHierarchy.UpdateLayers(layers);
		this.groupHierarchy.UpdateGroupLayers(layers);
		this.groupHierarchy.ApplyGroupLayerOrder(layers);
	}
	/// <summary>
	/// For each placed bucket, it first rebalances the leaves between the two sides of the anchor,
	/// then inserts them beside it. The connecting edge is hidden through sameLayerEdges. Group
	/// layer order is then re-applied.
	/// </summary>
	internal virtual void ReinsertLeafNodes(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, SameLayerEdgeHandler sameLayerEdges)
	{
		if (this.hasHiddenLeaves)
		{
			if (!this.placedBuckets.IsEmpty())
			{
				zaldaNia.Algorithms.ICursor cursor = this.placedBuckets.Cursor();
				while (cursor.Ok)
				{
					LeafNodeRearranger.NodeBucket bucket = (LeafNodeRearranger.NodeBucket)cursor.Current;
					bucket.BalanceNodeCounts();
					bucket.PlaceNodesInLayers(graph, layers, sameLayerEdges);
					cursor.Next();
				}
				this.groupHierarchy.UpdateGroupLayers(layers);
				this.groupHierarchy.ApplyGroupLayerOrder(layers);
			}
		}
	}
	private bool IsSameLayerCandidate(zaldaNia.Algorithms.Edge edge)
	{
		return this.sameLayerCandidates == null || this.sameLayerCandidates.GetBool(edge);
	}
	/// <summary>
	/// The first pass sorts each leaf by its kind-0 link, its sequence edge, or its port
	/// constraints. The second pass distributes the leaves that are left. Finally, isPlaced is set
	/// only if no same-layer leaf has port-anchored labels.
	/// </summary>
	private LeafNodeRearranger.NodeBucket CreateBucket(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, EdgeLabelPlacer labelPlacer, zaldaNia.Algorithms.IDataProvider nodeIds, zaldaNia.Algorithms.Node anchor, zaldaNia.Algorithms.NodeList leaves)
	{
		LeafNodeRearranger.NodeBucket bucket = new LeafNodeRearranger.NodeBucket(this, anchor, layers);
		int layer = bucket.nodeData.Layer;
		// atBottom means a bottom constraint exists and the anchor is in the last layer, so leaves
		// must not go below it. atTop mirrors this for layer 0.
		bool atBottom = this.hasBottomLayerConstraint && layer == layers.Size() - 1;
		bool atTop = this.hasTopLayerConstraint && layer == 0;
		HashSet assigned = new HashSet();
		zaldaNia.Algorithms.INodeCursor nodeCursor = leaves.Nodes();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			this.hider.UnhideNode(node, true);
			zaldaNia.Algorithms.Edge edge = node.GetEdgeCursor().Edge;
			LeafNodeRearranger.NodeLinkInfo info = (this.nodeInfos != null) ? ((LeafNodeRearranger.NodeLinkInfo)this.nodeInfos.Get(LeafNodeRearranger.GetKey(node, nodeIds))) : null;
			bool sameLayerCandidate = this.IsSameLayerCandidate(edge);
			// Leaves linked to the anchor alternate between the two sides, starting with primary.
			// For three linked leaves: the first goes to primary (0<0 is false), the second to
			// secondary (0<1), and the third to primary (1<1 is false).
			if (this.IsLinkedTo(anchor, nodeIds, info))
			{
				if (bucket.secondaryNodes.Count < bucket.primaryNodes.Count)
				{
					bucket.secondaryNodes.Add(node);
				}
				else
				{
					bucket.primaryNodes.Add(node);
				}
				assigned.TryAdd(node);
			}
			else if (sameLayerCandidate && this.HasOutgoingTo(anchor, nodeIds, info))
			{
				bucket.secondaryNodes.Add(node);
				assigned.TryAdd(node);
				bucket.MarkNode(node);
			}
			else if (sameLayerCandidate && this.HasIncomingFrom(anchor, nodeIds, info))
			{
				bucket.primaryNodes.Add(node);
				assigned.TryAdd(node);
				bucket.MarkNode(node);
			}
			else if (this.AssignByPortConstraints(node, bucket, atTop, atBottom, sameLayerCandidate))
			{
				assigned.TryAdd(node);
			}
			this.hider.Hide(node);
			nodeCursor.Next();
		}
		// The first leftover candidate fills an empty primary list and the next fills an empty
		// secondary list. Other leaves go above or below, limited by atTop and atBottom and
		// otherwise balanced. For example, four unconstrained candidates end up as primary,
		// secondary, below (0>0 is false), then above (1>0).
		zaldaNia.Algorithms.INodeCursor nodeCursor2 = leaves.Nodes();
		while (nodeCursor2.Ok)
		{
			zaldaNia.Algorithms.Node node2 = nodeCursor2.Node;
			if (!assigned.Contains(node2))
			{
				this.hider.UnhideNode(node2, true);
				zaldaNia.Algorithms.Edge edge2 = node2.GetEdgeCursor().Edge;
				this.hider.Hide(node2);
				bool candidate = this.IsSameLayerCandidate(edge2);
				if (candidate && bucket.primaryNodes.IsEmpty())
				{
					bucket.primaryNodes.Add(node2);
				}
				else if (candidate && bucket.secondaryNodes.IsEmpty())
				{
					bucket.secondaryNodes.Add(node2);
				}
				else if (atBottom && atTop)
				{
					bucket.primaryNodes.Add(node2);
				}
				else if (atBottom)
				{
					bucket.aboveNodes.Add(node2);
				}
				else if (atTop)
				{
					bucket.belowNodes.Add(node2);
				}
				else if (bucket.belowNodes.Count > bucket.aboveNodes.Count)
				{
					bucket.aboveNodes.Add(node2);
				}
				else
				{
					bucket.belowNodes.Add(node2);
				}
			}
			nodeCursor2.Next();
		}
		// Secondary leaves are checked first. Primary leaves are checked only if none of the
		// secondary leaves had a port label.
		bucket.isPlaced = true;
		zaldaNia.Algorithms.INodeCursor nodeCursor3 = bucket.secondaryNodes.Nodes();
		while (nodeCursor3.Ok)
		{
			zaldaNia.Algorithms.Node secondary = nodeCursor3.Node;
			if (!this.HasNoPortLabels(graph, labelPlacer, secondary))
			{
				bucket.isPlaced = false;
				break;
			}
			nodeCursor3.Next();
		}
		if (bucket.isPlaced)
		{
			zaldaNia.Algorithms.INodeCursor nodeCursor4 = bucket.primaryNodes.Nodes();
			while (nodeCursor4.Ok)
			{
				zaldaNia.Algorithms.Node primary = nodeCursor4.Node;
				if (!this.HasNoPortLabels(graph, labelPlacer, primary))
				{
					bucket.isPlaced = false;
					break;
				}
				nodeCursor4.Next();
			}
		}
		return bucket;
	}
	/// <summary>
	/// own is the constraint at the leaf's end and opposite is the one at the neighbor's end.
	/// AtAnySide counts as no constraint. Returning false leaves the leaf for the second pass in
	/// CreateBucket.
	/// </summary>
	private bool AssignByPortConstraints(zaldaNia.Algorithms.Node node, LeafNodeRearranger.NodeBucket bucket, bool atTop, bool atBottom, bool sameLayerCandidate)
	{
		zaldaNia.Algorithms.Edge edge = node.GetEdgeCursor().Edge;
		zaldaNia.Layout.Hierarchic.IEdgeData edgeData = this.layoutDataProvider.GetEdgeData(edge);
		zaldaNia.Layout.PortConstraint portConstraint = (edge.Source == node) ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
		zaldaNia.Layout.PortConstraint portConstraint2 = (edge.Source == node) ? edgeData.TargetPortConstraint : edgeData.SourcePortConstraint;
		bool hasOwnConstraint = portConstraint != null && !portConstraint.AtAnySide;
		bool hasOppositeConstraint = portConstraint2 != null && !portConstraint2.AtAnySide;
		if (!hasOwnConstraint && !hasOppositeConstraint)
		{
			return false;
		}
		// Only the neighbor's end is constrained. A north port puts the leaf above, unless atTop,
		// and a south port puts it below, unless atBottom. East puts it in primary. West, or a
		// north/south port blocked by atTop/atBottom, lands in secondary. West and east need a
		// same-layer candidate edge.
		if (!hasOwnConstraint)
		{
			if (!sameLayerCandidate && (portConstraint2.AtWest || portConstraint2.AtEast))
			{
				return false;
			}
			if (portConstraint2.AtNorth && !atTop)
			{
				bucket.aboveNodes.Add(node);
				return true;
			}
			if (portConstraint2.AtSouth && !atBottom)
			{
				bucket.belowNodes.Add(node);
				return true;
			}
			if (portConstraint2.AtEast)
			{
				bucket.primaryNodes.Add(node);
				bucket.MarkNode(node);
				return true;
			}
			bucket.secondaryNodes.Add(node);
			bucket.MarkNode(node);
			return true;
		}
		else
		{
			// Only the leaf's end is constrained, so the sides are mirrored. A leaf north port
			// puts it below and a south port puts it above. East goes to secondary. West, or a
			// blocked north/south, goes to primary.
			if (!hasOppositeConstraint)
			{
				if (!sameLayerCandidate && (portConstraint.AtWest || portConstraint.AtEast))
				{
					return false;
				}
				if (portConstraint.AtNorth && !atBottom)
				{
					bucket.belowNodes.Add(node);
					return true;
				}
				if (portConstraint.AtSouth && !atTop)
				{
					bucket.aboveNodes.Add(node);
					return true;
				}
				if (portConstraint.AtEast)
				{
					bucket.secondaryNodes.Add(node);
					bucket.MarkNode(node);
					return true;
				}
				bucket.primaryNodes.Add(node);
				bucket.MarkNode(node);
				return true;
			}
			else
			{
				// Both ends on the same west or east side cannot sit side by side. The leaf goes
				// below if atTop, above if atBottom, and otherwise to the shorter of the two
				// lists, with ties going below.
				if (portConstraint.AtWest && portConstraint2.AtWest)
				{
					if (atTop)
					{
						bucket.belowNodes.Add(node);
						return true;
					}
					if (atBottom)
					{
						bucket.aboveNodes.Add(node);
						return true;
					}
					if (bucket.aboveNodes.Count < bucket.belowNodes.Count)
					{
						bucket.aboveNodes.Add(node);
						return true;
					}
					bucket.belowNodes.Add(node);
					return true;
				}
				else if (portConstraint.AtEast && portConstraint2.AtEast)
				{
					if (atTop)
					{
						bucket.belowNodes.Add(node);
						return true;
					}
					if (atBottom)
					{
						bucket.aboveNodes.Add(node);
						return true;
					}
					if (bucket.aboveNodes.Count < bucket.belowNodes.Count)
					{
						bucket.aboveNodes.Add(node);
						return true;
					}
					bucket.belowNodes.Add(node);
					return true;
				}
				else
				{
					// A mix of north or south ends picks the adjacent layer that is not blocked.
					// Otherwise only a west-leaf/east-neighbor pair (primary) or an
					// east-leaf/west-neighbor pair (secondary) is accepted for candidate edges,
					// and everything else returns false.
					if (!atBottom && ((portConstraint.AtNorth && !portConstraint2.AtNorth) || (portConstraint.AtWest && portConstraint2.AtSouth) || (portConstraint.AtEast && portConstraint2.AtSouth)))
					{
						bucket.belowNodes.Add(node);
						return true;
					}
					if (!atTop && ((portConstraint.AtSouth && !portConstraint2.AtSouth) || (portConstraint.AtWest && portConstraint2.AtNorth) || (portConstraint.AtEast && portConstraint2.AtNorth)))
					{
						bucket.aboveNodes.Add(node);
						return true;
					}
					if (sameLayerCandidate && portConstraint.AtWest && portConstraint2.AtEast)
					{
						bucket.primaryNodes.Add(node);
						bucket.MarkNode(node);
						return true;
					}
					if (!sameLayerCandidate || !portConstraint.AtEast || !portConstraint2.AtWest)
					{
						return false;
					}
					bucket.secondaryNodes.Add(node);
					bucket.MarkNode(node);
					return true;
				}
			}
		}
	}
	/// <summary>
	/// Compares each kind-0 linked entry with the anchor's key using Equals. No info, or no links,
	/// gives false.
	/// </summary>
	private bool IsLinkedTo(zaldaNia.Algorithms.Node anchor, zaldaNia.Algorithms.IDataProvider nodeIds, LeafNodeRearranger.NodeLinkInfo info)
	{
		if (info != null && info.linkedNodes != null)
		{
			object anchorKey = LeafNodeRearranger.GetKey(anchor, nodeIds);
			zaldaNia.Algorithms.ICursor cursor = info.linkedNodes.Cursor();
			while (cursor.Ok)
			{
				if (cursor.Current.Equals(anchorKey))
				{
					return true;
				}
				cursor.Next();
			}
			return false;
		}
		return false;
	}
	private bool HasOutgoingTo(zaldaNia.Algorithms.Node anchor, zaldaNia.Algorithms.IDataProvider nodeIds, LeafNodeRearranger.NodeLinkInfo info)
	{
		return info != null && info.HasOutgoingNode(LeafNodeRearranger.GetKey(anchor, nodeIds));
	}
	private bool HasIncomingFrom(zaldaNia.Algorithms.Node anchor, zaldaNia.Algorithms.IDataProvider nodeIds, LeafNodeRearranger.NodeLinkInfo info)
	{
		return info != null && info.HasIncomingNode(LeafNodeRearranger.GetKey(anchor, nodeIds));
	}
	/// <summary>
	/// Calls the edge reverser once more on every edge recorded by PlaceInAdjacentLayer.
	/// </summary>
	internal virtual void ReverseEdges(zaldaNia.Layout.LayoutGraph graph)
	{
		if (this.reversedEdges != null)
		{
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.reversedEdges.Edges();
			while (edgeCursor.Ok)
			{
				this.edgeReverser.Reverse(graph, this.layoutDataProvider, edgeCursor.Edge);
				edgeCursor.Next();
			}
		}
	}
	/// <summary>
	/// Copies only when the target has no swimlane yet and its data can be written. An existing
	/// swimlane is never overwritten.
	/// </summary>
	internal static void CopySwimlane(zaldaNia.Layout.Hierarchic.INodeData target, zaldaNia.Layout.Hierarchic.INodeData source)
	{
		if (source.SwimLaneDescriptor != null && target.SwimLaneDescriptor == null && target is INodeDataWriter)
		{
			((INodeDataWriter)target).SetSwimlane(source.SwimLaneDescriptor);
		}
	}
	/// <summary>
	/// Returns the node's id when the id provider yields one, and the node itself otherwise. Every
	/// constraint map here is looked up through this method, so the keys match.
	/// </summary>
	private static object GetKey(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.IDataProvider nodeIds)
	{
		if (nodeIds != null && nodeIds.Get(node) != null)
		{
			return nodeIds.Get(node);
		}
		return node;
	}
	/// <summary>
	/// Holds one anchor's hidden leaves. Primary leaves go just after the anchor in its layer,
	/// secondary just before it, below into nextLayer and above into previousLayer.
	/// </summary>
	private class NodeBucket
	{
		private readonly zaldaNia.Algorithms.Node anchor;
		internal readonly zaldaNia.Layout.Hierarchic.INodeData nodeData;
		internal readonly zaldaNia.Algorithms.NodeList primaryNodes;
		internal readonly zaldaNia.Algorithms.NodeList secondaryNodes;
		internal readonly zaldaNia.Algorithms.NodeList belowNodes;
		internal readonly zaldaNia.Algorithms.NodeList aboveNodes;
		internal zaldaNia.Layout.Hierarchic.ILayer previousLayer;
		internal zaldaNia.Layout.Hierarchic.ILayer nextLayer;
		internal bool isPlaced;
		/// <summary>
		/// Records leaves whose side was fixed by a sequence or port constraint. BalanceNodeCounts
		/// moves only leaves that are not marked.
		/// </summary>
		private zaldaNia.Algorithms.INodeMap markedNodes;
		private readonly LeafNodeRearranger owner;
		internal NodeBucket(LeafNodeRearranger owner, zaldaNia.Algorithms.Node anchor, zaldaNia.Layout.Hierarchic.ILayers layers)
		{
			this.owner = owner;
			this.primaryNodes = new zaldaNia.Algorithms.NodeList();
			this.secondaryNodes = new zaldaNia.Algorithms.NodeList();
			this.belowNodes = new zaldaNia.Algorithms.NodeList();
			this.aboveNodes = new zaldaNia.Algorithms.NodeList();
			this.anchor = anchor;
			this.nodeData = this.owner.layoutDataProvider.GetNodeData(anchor);
		}
		/// <summary>
		/// Adjacent layers are looked up only when there are above or below leaves; otherwise both
		/// stay null. With a single layer both are null. The last layer gets only a previous layer
		/// and layer 0 gets only a next layer. For layers [Normal, other, Normal(anchor)], the
		/// search from index 2 skips index 1 and returns layer 0.
		/// </summary>
		internal void AssignAdjacentLayers(zaldaNia.Layout.Hierarchic.ILayers layers, zaldaNia.Layout.Hierarchic.ILayer layer)
		{
			if (!this.aboveNodes.IsEmpty() || !this.belowNodes.IsEmpty())
			{
				if (layers.Size() == 1)
				{
					this.previousLayer = null;
					this.nextLayer = null;
					return;
				}
				int index = layer.Index;
				if (index == layers.Size() - 1)
				{
					this.previousLayer = this.FindPreviousNormalLayer(layers, index);
					this.nextLayer = null;
					return;
				}
				if (index == 0)
				{
					this.previousLayer = null;
					this.nextLayer = this.FindNextNormalLayer(layers, index);
					return;
				}
				this.previousLayer = this.FindPreviousNormalLayer(layers, index);
				this.nextLayer = this.FindNextNormalLayer(layers, index);
			}
		}
		private zaldaNia.Layout.Hierarchic.ILayer FindPreviousNormalLayer(zaldaNia.Layout.Hierarchic.ILayers layers, int index)
		{
			for (int i = index - 1; i >= 0; i--)
			{
				zaldaNia.Layout.Hierarchic.ILayer layer = layers.GetLayer(i);
				if (layer.Type == zaldaNia.Layout.Hierarchic.LayerType.Normal)
				{
					return layer;
				}
			}
			return null;
		}
		private zaldaNia.Layout.Hierarchic.ILayer FindNextNormalLayer(zaldaNia.Layout.Hierarchic.ILayers layers, int index)
		{
			for (int i = index + 1; i < layers.Size(); i++)
			{
				zaldaNia.Layout.Hierarchic.ILayer layer = layers.GetLayer(i);
				if (layer.Type == zaldaNia.Layout.Hierarchic.LayerType.Normal)
				{
					return layer;
				}
			}
			return null;
		}
		/// <summary>
		/// Unhides all the leaves for one side and adds them to that side's adjacent layer, copying
		/// the anchor's swimlane. If the edge's source is in a higher-numbered layer than its
		/// target, the edge is reversed and recorded in reversedEdges.
		/// </summary>
		private void PlaceInAdjacentLayer(zaldaNia.Layout.LayoutGraph graph, bool below)
		{
			zaldaNia.Algorithms.NodeList nl = below ? this.belowNodes : this.aboveNodes;
			if (nl.IsEmpty())
			{
				return;
			}
			this.owner.hider.UnhideNodes(nl, true);
			zaldaNia.Layout.Hierarchic.ILayer adjacentLayer = below ? this.nextLayer : this.previousLayer;
			zaldaNia.Algorithms.INodeCursor nodeCursor = nl.Nodes();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				adjacentLayer.Add(node);
				LeafNodeRearranger.CopySwimlane(this.owner.layoutDataProvider.GetNodeData(node), this.nodeData);
				zaldaNia.Algorithms.Edge edge = node.GetEdgeCursor().Edge;
				int sourceLayer = this.owner.layoutDataProvider.GetNodeData(edge.Source).Layer;
				int targetLayer = this.owner.layoutDataProvider.GetNodeData(edge.Target).Layer;
				if (sourceLayer > targetLayer)
				{
					this.owner.edgeReverser.Reverse(graph, this.owner.layoutDataProvider, edge);
					if (this.owner.reversedEdges == null)
					{
						this.owner.reversedEdges = new zaldaNia.Algorithms.EdgeList();
					}
					this.owner.reversedEdges.Add(edge);
				}
				nodeCursor.Next();
			}
		}
		/// <summary>
		/// Adds the leaves to the anchor's layer. For placed buckets, it moves each leaf next to
		/// the anchor and hides its edge as a same-layer edge. With layer [A, N, B] and primary
		/// leaves p1, p2, the result is [A, N, p2, p1, B]. With secondary leaves s1, s2, the result
		/// is [A, s1, s2, N, B].
		/// </summary>
		private void PlaceInSameLayer(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, SameLayerEdgeHandler sameLayerEdges, bool primary)
		{
			zaldaNia.Algorithms.NodeList nl = primary ? this.primaryNodes : this.secondaryNodes;
			if (nl.IsEmpty())
			{
				return;
			}
			this.owner.hider.UnhideNodes(nl, true);
			zaldaNia.Layout.Hierarchic.ILayer layer = layers.GetLayer(this.nodeData.Layer);
			zaldaNia.Algorithms.INodeCursor nodeCursor = nl.Nodes();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				layer.Add(node);
				LeafNodeRearranger.CopySwimlane(this.owner.layoutDataProvider.GetNodeData(node), this.nodeData);
				if (this.isPlaced)
				{
					zaldaNia.Algorithms.NodeList list = layer.List;
					list.Remove(node);
					int anchorIndex = list.IndexOf(this.anchor);
					if (primary)
					{
						list.Insert(anchorIndex + 1, node);
					}
					else
					{
						list.Insert(anchorIndex, node);
					}
					layer.SetNodeOrder(list);
					sameLayerEdges.HideSameLayerEdge(graph, node.GetEdgeCursor().Edge);
				}
				nodeCursor.Next();
			}
		}
		internal virtual void PlaceNodes(zaldaNia.Layout.LayoutGraph graph)
		{
			this.PlaceInAdjacentLayer(graph, true);
			this.PlaceInAdjacentLayer(graph, false);
		}
		internal virtual void PlaceNodesInLayers(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, SameLayerEdgeHandler sameLayerEdges)
		{
			this.PlaceInSameLayer(graph, layers, sameLayerEdges, true);
			this.PlaceInSameLayer(graph, layers, sameLayerEdges, false);
		}
		/// <summary>
		/// Acts only when exactly one side list has leaves and the anchor has same-layer edges. It
		/// counts the anchor's existing same-layer neighbors on each side by position. For example,
		/// 4 unmarked primary leaves plus one neighbor at position+2 give primaryCount 5 and
		/// secondaryCount 0; since 0+1&lt;5, it moves (5+1-0)/2 = 3 leaves to secondary.
		/// </summary>
		internal virtual void BalanceNodeCounts()
		{
			bool hasSideNodes = !this.secondaryNodes.IsEmpty() || !this.primaryNodes.IsEmpty();
			if (!hasSideNodes || (!this.secondaryNodes.IsEmpty() && !this.primaryNodes.IsEmpty()) || this.nodeData.SameLayerEdgeCount() == 0)
			{
				return;
			}
			int secondaryCount = this.secondaryNodes.Count;
			int primaryCount = this.primaryNodes.Count;
			bool hasDirectPredecessor = false;
			bool hasDirectSuccessor = false;
			int position = this.nodeData.Position;
			zaldaNia.Algorithms.ListCell listCell = this.nodeData.FirstSameLayerEdgeCell;
			while (listCell != null)
			{
				zaldaNia.Algorithms.Node node = ((zaldaNia.Algorithms.Edge)listCell.Info).Opposite(this.anchor);
				int otherPosition = this.owner.layoutDataProvider.GetNodeData(node).Position;
				if (otherPosition > position)
				{
					primaryCount++;
				}
				else
				{
					secondaryCount++;
				}
				if (otherPosition - position == 1)
				{
					hasDirectSuccessor = true;
				}
				else if (position - otherPosition == 1)
				{
					hasDirectPredecessor = true;
				}
				listCell = listCell.Succ();
			}
			if (this.secondaryNodes.IsEmpty())
			{
				zaldaNia.Algorithms.YList movable = null;
				zaldaNia.Algorithms.ListCell listCell2 = this.primaryNodes.FirstCell;
				while (listCell2 != null)
				{
					zaldaNia.Algorithms.Node node2 = (zaldaNia.Algorithms.Node)listCell2.Info;
					if (!this.IsMarked(node2))
					{
						if (movable == null)
						{
							movable = new zaldaNia.Algorithms.YList();
						}
						movable.Add(listCell2);
					}
					listCell2 = listCell2.Succ();
				}
				if (movable != null)
				{
					// With a direct successor but no direct predecessor, one movable leaf switches
					// sides before the count check.
					if (!hasDirectPredecessor & hasDirectSuccessor)
					{
						listCell2 = (zaldaNia.Algorithms.ListCell)movable.Pop();
						this.secondaryNodes.Add(listCell2.Info);
						secondaryCount++;
						this.primaryNodes.RemoveCell(listCell2);
						primaryCount--;
					}
					if (secondaryCount + 1 < primaryCount)
					{
						int moveCount = (primaryCount + 1 - secondaryCount) / 2;
						for (int i = 0; i < moveCount; i++)
						{
							// Moves stop early when no unmarked leaves are left.
							if (movable.Count <= 0)
							{
								break;
							}
							listCell2 = (zaldaNia.Algorithms.ListCell)movable.Pop();
							this.secondaryNodes.Add(listCell2.Info);
							secondaryCount++;
							this.primaryNodes.RemoveCell(listCell2);
							primaryCount--;
						}
					}
				}
			}
			else
			{
				if (this.primaryNodes.IsEmpty())
				{
					zaldaNia.Algorithms.YList movable = null;
					zaldaNia.Algorithms.ListCell listCell2 = this.secondaryNodes.FirstCell;
					while (listCell2 != null)
					{
						zaldaNia.Algorithms.Node node3 = (zaldaNia.Algorithms.Node)listCell2.Info;
						if (!this.IsMarked(node3))
						{
							if (movable == null)
							{
								movable = new zaldaNia.Algorithms.YList();
							}
							movable.Add(listCell2);
						}
						listCell2 = listCell2.Succ();
					}
					if (movable != null)
					{
						// Mirrors the primary-side case: one leaf moves to primary when there is a
						// direct predecessor but no direct successor.
						if (!hasDirectSuccessor & hasDirectPredecessor)
						{
							listCell2 = (zaldaNia.Algorithms.ListCell)movable.Pop();
							this.primaryNodes.Add(listCell2.Info);
							primaryCount++;
							this.secondaryNodes.RemoveCell(listCell2);
							secondaryCount--;
						}
						if (primaryCount + 1 < secondaryCount)
						{
							int moveCount = (secondaryCount + 1 - primaryCount) / 2;
							for (int j = 0; j < moveCount; j++)
							{
								if (movable.Count <= 0)
								{
									break;
								}
								listCell2 = (zaldaNia.Algorithms.ListCell)movable.Pop();
								this.primaryNodes.Add(listCell2.Info);
								primaryCount++;
								this.secondaryNodes.RemoveCell(listCell2);
								secondaryCount--;
							}
						}
					}
				}
			}
		}
		internal virtual bool IsMarked(zaldaNia.Algorithms.Node node)
		{
			return this.markedNodes != null && this.markedNodes.GetBool(node);
		}
		internal virtual void MarkNode(zaldaNia.Algorithms.Node node)
		{
			if (this.markedNodes == null)
			{
				this.markedNodes = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			}
			this.markedNodes.SetBool(node, true);
		}
	}
	/// <summary>
	/// Per-leaf constraint record. Each list is created on its first add, so null means no entries
	/// of that kind.
	/// </summary>
	private class NodeLinkInfo
	{
		internal bool isPinned;
		internal zaldaNia.Algorithms.YList linkedNodes;
		private zaldaNia.Algorithms.YList incomingNodes;
		private zaldaNia.Algorithms.YList outgoingNodes;
		internal virtual void AddLinkedNode(object node)
		{
			if (this.linkedNodes == null)
			{
				this.linkedNodes = new zaldaNia.Algorithms.YList();
			}
			this.linkedNodes.Add(node);
		}
		internal virtual zaldaNia.Algorithms.YList GetLinkedNodes()
		{
			return this.linkedNodes;
		}
		/// <summary>
		/// The incoming flag selects which list the key goes into: incoming for a sequence
		/// predecessor, outgoing for a successor.
		/// </summary>
		internal virtual void AddDirectedNode(object node, bool incoming)
		{
			if (incoming)
			{
				if (this.incomingNodes == null)
				{
					this.incomingNodes = new zaldaNia.Algorithms.YList();
				}
				this.incomingNodes.Add(node);
				return;
			}
			if (this.outgoingNodes == null)
			{
				this.outgoingNodes = new zaldaNia.Algorithms.YList();
			}
			this.outgoingNodes.Add(node);
		}
		internal virtual zaldaNia.Algorithms.YList GetIncomingNodes()
		{
			return this.incomingNodes;
		}
		internal virtual zaldaNia.Algorithms.YList GetOutgoingNodes()
		{
			return this.outgoingNodes;
		}
		internal virtual bool HasIncomingNode(object node)
		{
			return this.incomingNodes != null && this.incomingNodes.Contains(node);
		}
		internal virtual bool HasOutgoingNode(object node)
		{
			return this.outgoingNodes != null && this.outgoingNodes.Contains(node);
		}
	}
}
