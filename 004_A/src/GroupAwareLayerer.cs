/*
 * Recomputes the layer of every node of a hierarchically grouped graph so that groups occupy
 * contiguous layer ranges, keeping the existing layering wherever possible. ApplyLayering unhides
 * group nodes and records the current node and edge order. It then feeds a ConstrainedLayerer
 * collector with constraints built from the current layers: group border nodes or kept-layer
 * rules, edge directions, group-to-node edges, partition grid rows and user layer constraints. The
 * group constraints must come first, because the later steps read the top and bottom border
 * entries and border layers they fill in. After the constrained assignment, the temporary nodes
 * are deleted, the layers are rebuilt from the normalized result, and the recorded node and edge
 * order is restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

internal class GroupAwareLayerer {

	/// <summary>
	/// Keep-layers flags read by IsKeepLayers; assigned only in the grouped branch of
	/// ApplyLayering, and while it is null IsKeepLayers is false for every node.
	/// </summary>
	private IDataProvider keepLayersProvider;
	/// <summary>
	/// Returns each object unchanged. It turns nodes into the constraint ids given to the collector
	/// and serves as the node id provider while layers are assigned, so both sides refer to nodes
	/// by the node objects themselves.
	/// </summary>
	private IDataProvider identityProvider;

	/// <summary>
	/// Does nothing when the graph has no grouping support provider. When grouping is off or the
	/// hierarchy is flat, it only hides the group nodes again. Otherwise it replaces the content of
	/// layers with a new constrained layering. layoutData must supply the current layer of every
	/// node whose constraints are derived from it.
	/// </summary>
	public virtual void ApplyLayering(LayoutGraph graph, ILayers layers,
	                                  ILayoutDataProvider layoutData) {
		IDataProvider groupingProvider =
			graph.GetDataProvider(HierarchicLayoutCore.GroupingSupportDpKey);
		if (groupingProvider == null) {
			return;
		}
		// Created anew on each call before any constraint is added, since every constraint method
		// maps nodes through it.
		identityProvider = new IdentityDataProvider();
		GroupHierarchy groupHierarchy = (GroupHierarchy)groupingProvider.Get(graph);
		// Group nodes are made visible so that GroupingSupport can see them while constraints are
		// built; both branches below hide them again.
		groupHierarchy.UnhideGroupNodes();
		if (groupHierarchy.IsGroupingEnabled() &&
		    !GroupingSupport.IsFlat(graph)) {
			// Read only on this branch, where IsKeepLayers is actually used.
			keepLayersProvider =
				graph.GetDataProvider("y.layout.hierarchic.incremental.LayerCompactor.KEEP_LAYERS_DPKEY");
			// Original order of nodes and of each node's out- and in-edges, stored as positions so
			// it can be restored after dummy nodes, edge reversals and removals change the graph.
			INodeMap topNodes = graph.CreateNodeMap();
			INodeMap bottomNodes = graph.CreateNodeMap();
			INodeMap nodeOrder = graph.CreateNodeMap();
			IEdgeMap outEdgeOrder = graph.CreateEdgeMap();
			IEdgeMap inEdgeOrder = graph.CreateEdgeMap();
			// Keeps the node lists of the current layers; after the layers are removed and
			// rebuilt, these lists are walked to place each node into its new layer.
			NodeList[] layerLists = new NodeList[layers.Size()];
			for (int index = 0; index < layers.Size(); ++index) {
				NodeList list = layers.GetLayer(index).List;
				layerLists[index] = list;
				INodeCursor nodeCursor = list.Nodes();
				while (nodeCursor.Ok) {
					Node node = nodeCursor.Node;
					nodeOrder.SetInt(node, node.Index);
					// Position of each out-edge in its source's list, e.g. the third out-edge gets
					// 2; in-edges are numbered the same way below.
					int outIndex = 0;
					for (Edge outEdge = node.FirstOutEdge;
					     outEdge != null;
					     outEdge = outEdge.NextOutEdge) {
						outEdgeOrder.SetInt(outEdge, outIndex);
						++outIndex;
					}
					int inIndex = 0;
					for (Edge inEdge = node.FirstInEdge;
					     inEdge != null;
					     inEdge = inEdge.NextInEdge) {
						inEdgeOrder.SetInt(inEdge, inIndex);
						++inIndex;
					}
					nodeCursor.Next();
				}
			}
			ConstrainedLayerer constrainedLayerer = new ConstrainedLayerer();
			ConstrainedLayerer.IConstraintCollector collector =
			                 ConstrainedLayerer.CreateCollector(graph);
			// Collects the border nodes that CreateGroupBorderNodes creates, so they can be
			// deleted once layers are assigned. borderLayers holds the current layer that each
			// border or extreme node stands for.
			NodeList dummyNodes = new NodeList();
			INodeMap borderLayers = graph.CreateNodeMap();
			IDataProvider originalIdProvider =
				graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			// While the constraints are built, a node the original provider has no id for, such as
			// a node created here, gets itself as id. The original provider is put back right
			// after.
			IDataProvider fallbackIdProvider = new FallbackNodeIdProvider(originalIdProvider);
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, fallbackIdProvider);
			// A null group stands for the graph root, so this call handles every top-level group
			// and, through recursion, all nested ones. It must precede the calls below, which read
			// topNodes, bottomNodes and borderLayers.
			this.AddGroupConstraints(graph, collector, layoutData, null, topNodes,
			                         bottomNodes, dummyNodes, borderLayers);
			this.AddEdgeConstraints(graph, collector, layoutData);
			this.AddGroupEdgeConstraints(graph, topNodes, bottomNodes, layoutData,
			                             collector, borderLayers);
			// Separator nodes created for partition grid rows; null when the graph has no
			// partition grid.
			Node[] rowNodes = AddPartitionGridConstraints(graph, topNodes, bottomNodes, collector);
			// layers.Size() is still the layer count before reassignment, used to recognize nodes
			// in the current last layer.
			this.AddUserLayerConstraints(graph, topNodes, bottomNodes, collector,
			                             layoutData, layers.Size());
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalIdProvider);
			groupHierarchy.HideGroupNodes();
			INodeMap assignedLayers = graph.CreateNodeMap();
			EdgeList reversedEdges = new EdgeList();
			constrainedLayerer.DisableOrdering = true;
			IDataProvider previousNodeIdProvider =
				graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			// The layout node id provider is swapped for the identity provider during assignment,
			// so the ids the layerer uses match the node objects passed to the collector. The
			// finally block restores the previous provider, or leaves none if there was none, even
			// when assignment throws.
			graph.AddDataProvider(LayoutKeys.NodeIdDpKey, identityProvider);
			int layerCount;
			try {
				layerCount = ((INodeLayerAssigner)constrainedLayerer).AssignNodeLayer(graph, assignedLayers,
				                                                                  reversedEdges);
			} finally {
				graph.RemoveDataProvider(LayoutKeys.NodeIdDpKey);
				if (previousNodeIdProvider != null) {
					graph.AddDataProvider(LayoutKeys.NodeIdDpKey, previousNodeIdProvider);
				}
			}
			// Each edge the layerer listed in reversedEdges is flipped with ReverseEdge, so the
			// graph keeps its edge directions after layering.
			IEdgeCursor edgeCursor = reversedEdges.Edges();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				graph.ReverseEdge(edge);
				edgeCursor.Next();
			}
			// Border dummies and separator rows only carry constraints; they are removed before
			// the layers are rebuilt, so no layer contains them.
			INodeCursor dummyCursor = dummyNodes.Nodes();
			while (dummyCursor.Ok) {
				Node node = dummyCursor.Node;
				graph.RemoveNode(node);
				dummyCursor.Next();
			}
			if (rowNodes != null) {
				for (int index = 0; index < rowNodes.Length; ++index) {
					graph.RemoveNode(rowNodes[index]);
				}
			}
			// Normalize compacts the assigned layer numbers: its returned count sizes the new
			// layer set, and normalizedLayers gives each node its new layer index.
			INodeMap normalizedLayers = graph.CreateNodeMap();
			int newLayerCount = new GivenLayersLayerer()
			           .Normalize(graph, assignedLayers, normalizedLayers);
			int oldLayerCount = layers.Size();
			// Removing index 0 oldLayerCount times empties layers; then newLayerCount normal
			// layers are inserted.
			for (int index = 0; index < oldLayerCount; ++index) {
				layers.Remove(0);
			}
			for (int index = 0; index < newLayerCount; ++index) {
				layers.Insert(LayerType.Normal, 0);
			}
			// Only nodes that were in the old layers are placed; each goes to the layer given by
			// its normalized value.
			foreach (NodeList layerList in layerLists) {
				INodeCursor layerCursor = layerList.Nodes();
				while (layerCursor.Ok) {
					Node node = layerCursor.Node;
					int layer = normalizedLayers.GetInt(node);
					layers.GetLayer(layer).Add(node);
					layerCursor.Next();
				}
			}
			collector.Detach();
			graph.DisposeNodeMap(assignedLayers);
			graph.DisposeNodeMap(normalizedLayers);
			graph.DisposeNodeMap(borderLayers);
			// Restores the recorded node order, then each node's out- and in-edge order, undoing
			// the changes made by node creation, removal and edge reversal; it must run after
			// those steps.
			graph.SortNodes(new NodeIndexComparer(nodeOrder));
			INodeCursor graphCursor = graph.GetNodeCursor();
			while (graphCursor.Ok) {
				Node node = graphCursor.Node;
				node.SortOutEdges(new OutEdgeIndexComparer(outEdgeOrder));
				node.SortInEdges(new InEdgeIndexComparer(inEdgeOrder));
				graphCursor.Next();
			}
			graph.DisposeNodeMap(nodeOrder);
			graph.DisposeEdgeMap(outEdgeOrder);
			graph.DisposeEdgeMap(inEdgeOrder);
			graph.DisposeNodeMap(bottomNodes);
			graph.DisposeNodeMap(topNodes);
		} else {
			// Without active grouping the layering is left as it was, and only the group nodes are
			// hidden again.
			groupHierarchy.HideGroupNodes();
		}
	}

	/// <summary>
	/// Constrains a group's borders against the other endpoint of each edge at that group, for
	/// edges whose endpoints are not ancestor and descendant, so the group's top-to-bottom range
	/// keeps its current position relative to that endpoint. Groups lacking either border entry are
	/// skipped. Example: group borders in layers 2 and 4, opposite node in layer 5; since 4 &lt; 5,
	/// the opposite top gets a successor constraint with distance 1 from the group's bottom border.
	/// </summary>
	protected virtual void AddGroupEdgeConstraints(LayoutGraph graph, INodeMap topNodes,
	                                               INodeMap bottomNodes,
	                                               ILayoutDataProvider layoutData,
	                                               ConstrainedLayerer.IConstraintCollector collector,
	                                               INodeMap borderLayers) {
		GroupingSupport groupingSupport =
			new GroupingSupport(graph);
		// Marks edges already handled, so an edge joining two groups is constrained only once,
		// from whichever group is visited first.
		IEdgeMap handledEdges = graph.CreateEdgeMap();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node group = nodeCursor.Node;
			if (groupingSupport.IsGroupNode(group)) {
				Node groupTop = (Node)topNodes.Get(group);
				Node groupBottom = (Node)bottomNodes.Get(group);
				if (groupTop != null && groupBottom != null) {
					int groupTopLayer = borderLayers.GetInt(groupTop);
					int groupBottomLayer = borderLayers.GetInt(groupBottom);
					EdgeList edgeList = new EdgeList(group.GetEdgeCursor());
					IEdgeCursor edgeCursor = edgeList.Edges();
					while (edgeCursor.Ok) {
						Edge edge = edgeCursor.Edge;
						if (!handledEdges.GetBool(edge)) {
							Node opposite = edge.Opposite(group);
							Node commonAncestor = FindCommonAncestor(group, opposite,
							                                         groupingSupport);
							// Skips edges from a group to its own ancestor or descendant;
							// FindCommonAncestor returns one of the endpoints in that case.
							if (commonAncestor != group && commonAncestor != opposite) {
								// Nothing is added when the parents of both endpoints keep their
								// layers, as in AddEdgeConstraints.
								if ((!IsKeepLayers(groupingSupport.GetParent(group),
								                   graph, groupingSupport)
								     || !IsKeepLayers(groupingSupport.GetParent(opposite),
								                      graph, groupingSupport))) {
									Node oppositeTop = opposite;
									Node oppositeBottom = opposite;
									int oppositeTopLayer;
									int oppositeBottomLayer;
									// A group endpoint uses its border entries where present, else
									// its own layer data; a plain node serves as both its top and
									// its bottom.
									if (groupingSupport.IsGroupNode(opposite)) {
										Node border = (Node)topNodes.Get(opposite);
										if (border != null) {
											oppositeTop = border;
											oppositeTopLayer = borderLayers.GetInt(oppositeTop);
										} else {
											oppositeTopLayer = layoutData.GetNodeData(opposite)
											                             .Layer;
										}
										border = (Node)bottomNodes.Get(opposite);
										if (border != null) {
											oppositeBottom = border;
											oppositeBottomLayer = borderLayers.GetInt(oppositeBottom);
										} else {
											oppositeBottomLayer = layoutData.GetNodeData(opposite)
											                                .Layer;
										}
									} else {
										oppositeTopLayer = layoutData.GetNodeData(oppositeTop)
										                             .Layer;
										oppositeBottomLayer = layoutData.GetNodeData(oppositeBottom)
										                                .Layer;
									}
									// Disjoint ranges keep their order with a gap of at least one
									// layer. Overlapping ranges only keep the relative order of
									// their tops and of their bottoms, with distance 0, and equal
									// layers add nothing.
									if (groupBottomLayer < oppositeTopLayer) {
										collector.AddSuccessorWithDistance(
										     this.identityProvider.Get(groupBottom),
										     this.identityProvider.Get(oppositeTop), 1);
									} else if (oppositeBottomLayer < groupTopLayer) {
										collector.AddSuccessorWithDistance(
										     this.identityProvider.Get(oppositeBottom),
										     this.identityProvider.Get(groupTop), 1);
									} else {
										if (groupTopLayer < oppositeTopLayer) {
											collector.AddSuccessorWithDistance(
											     this.identityProvider.Get(groupTop),
											     this.identityProvider.Get(oppositeTop), 0);
										} else if (groupTopLayer > oppositeTopLayer) {
											collector.AddPredecessorWithDistance(
											     this.identityProvider.Get(groupTop),
											     this.identityProvider.Get(oppositeTop), 0);
										}
										if (groupBottomLayer < oppositeBottomLayer) {
											collector.AddSuccessorWithDistance(
											     this.identityProvider.Get(groupBottom),
											     this.identityProvider.Get(oppositeBottom), 0);
										} else if (groupBottomLayer > oppositeBottomLayer) {
											collector.AddPredecessorWithDistance(
											     this.identityProvider.Get(groupBottom),
											     this.identityProvider.Get(oppositeBottom), 0);
										}
									}
								}
							}
							handledEdges.SetBool(edge, true);
						}
						edgeCursor.Next();
					}
				}
			}
			nodeCursor.Next();
		}
		graph.DisposeEdgeMap(handledEdges);
		groupingSupport.Dispose();
	}

	/// <summary>
	/// Marks first and its ancestors in an array indexed by node index, then walks up from second
	/// and returns the first marked node. Returns first when both are equal, and null when either
	/// is null or the chains share no node. Example: with first inside group A and second being A,
	/// the walk from second stops at A at once.
	/// </summary>
	private static Node FindCommonAncestor(Node first, Node second,
	                                       GroupingSupport groupingSupport) {
		if (first == second) {
			return first;
		}
		if (first != null && second != null) {
			int[] marks = new int[first.Graph.N];
			for (Node parent = first; parent != null;
			     parent = groupingSupport.GetParent(parent)) {
				++marks[parent.Index];
			}
			Node ancestor = second;
			for (; ancestor != null;
			     ancestor = groupingSupport.GetParent(ancestor)) {
				if (marks[ancestor.Index] > 0) {
					return ancestor;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Handles group, where null means the root, and through CreateGroupBorderNodes its nested
	/// groups. A group that keeps layers, by its own flag, an ancestor's or the graph's, has its
	/// whole subtree handled by AddKeptLayerConstraints; otherwise border nodes are built. Each
	/// call makes and disposes its own GroupingSupport.
	/// </summary>
	protected virtual void AddGroupConstraints(LayoutGraph graph,
	                                           ConstrainedLayerer.IConstraintCollector collector,
	                                           ILayoutDataProvider layoutData,
	                                           Node group, INodeMap topNodes,
	                                           INodeMap bottomNodes, NodeList dummyNodes,
	                                           INodeMap borderLayers) {
		GroupingSupport groupingSupport =
			new GroupingSupport(graph);
		if (IsKeepLayers(group, graph, groupingSupport)) {
			this.AddKeptLayerConstraints(graph, collector, groupingSupport,
			                             layoutData, group, topNodes, bottomNodes, dummyNodes,
			                             borderLayers);
		} else {
			this.CreateGroupBorderNodes(groupingSupport, group, graph, collector,
			                            layoutData, topNodes, bottomNodes, dummyNodes,
			                            borderLayers);
		}
		groupingSupport.Dispose();
	}

	/// <summary>
	/// Recurses into child groups first, so their border entries and border layers exist when this
	/// group reads them. For a non-null group it creates two zero-size nodes, a top and a bottom
	/// border, and constrains every child, or a child group's borders, to lie between them with
	/// distance 0. The root gets no borders.
	/// </summary>
	private void CreateGroupBorderNodes(GroupingSupport groupingSupport, Node group,
	                                    LayoutGraph graph,
	                                    ConstrainedLayerer.IConstraintCollector collector,
	                                    ILayoutDataProvider layoutData,
	                                    INodeMap topNodes, INodeMap bottomNodes,
	                                    NodeList dummyNodes, INodeMap borderLayers) {
		INodeCursor nodeCursor =
			groupingSupport.GetChildren(group).Nodes();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			if (groupingSupport.IsGroupNode(node)) {
				this.AddGroupConstraints(graph, collector, layoutData,
				                         node, topNodes, bottomNodes, dummyNodes, borderLayers);
			}
			nodeCursor.Next();
		}
		if (group != null) {
			Node topNode = graph.CreateNode();
			graph.SetSize(topNode, 0.0, 0.0);
			Node bottomNode = graph.CreateNode();
			graph.SetSize(bottomNode, 0.0, 0.0);
			topNodes.Set(group, topNode);
			bottomNodes.Set(group, bottomNode);
			dummyNodes.Add(topNode);
			dummyNodes.Add(bottomNode);
			// The border layers record the smallest and largest current layer among the children;
			// with no children they stay int.MaxValue and 0.
			int minLayer = int.MaxValue;
			int maxLayer = 0;
			INodeCursor childCursor =
				groupingSupport.GetChildren(group).Nodes();
			while (childCursor.Ok) {
				Node child = childCursor.Node;
				if (!groupingSupport.IsGroupNode(child)) {
					collector.AddSuccessorWithDistance(this.identityProvider.Get(topNode),
					                                   this.identityProvider.Get(child), 0);
					collector.AddPredecessorWithDistance(this.identityProvider.Get(bottomNode),
					                                     this.identityProvider.Get(child), 0);
					minLayer = Math.Min(minLayer, layoutData.GetNodeData(child).Layer);
					maxLayer = Math.Max(maxLayer, layoutData.GetNodeData(child).Layer);
				} else {
					// A child group handled by AddKeptLayerConstraints has real descendant nodes,
					// not dummies, as its border entries.
					Node childTop = (Node)topNodes.Get(child);
					collector.AddSuccessorWithDistance(this.identityProvider.Get(topNode),
					                                   this.identityProvider.Get(childTop), 0);
					Node childBottom = (Node)bottomNodes.Get(child);
					collector.AddPredecessorWithDistance(this.identityProvider.Get(bottomNode),
					                                     this.identityProvider.Get(childBottom), 0);
					minLayer = Math.Min(minLayer, borderLayers.GetInt(childTop));
					maxLayer = Math.Max(maxLayer, borderLayers.GetInt(childBottom));
				}
				childCursor.Next();
			}
			// The bottom border lies 0 to graph.E * 1000 layers after the top border, e.g. up to
			// 5000 layers for a graph with 5 edges.
			collector.AddSuccessorWithRange(this.identityProvider.Get(topNode),
			                                this.identityProvider.Get(bottomNode), 0,
			                                graph.E * 1000);
			borderLayers.SetInt(topNode, minLayer);
			borderLayers.SetInt(bottomNode, maxLayer);
		}
	}

	/// <summary>
	/// Keeps the current layering inside a group whose layers are kept. FindExtremeNodes first
	/// fills the border entries of the group and its nested groups with real extreme nodes. Then
	/// non-group descendants in the same current layer are tied to one representative, and the
	/// representatives are chained in layer order. Example: a and b in layer 2 and c in layer 5
	/// give a same-layer constraint for a and b, and a successor constraint from a to c.
	/// </summary>
	private void AddKeptLayerConstraints(LayoutGraph graph, ConstrainedLayerer.IConstraintCollector collector,
	                                     GroupingSupport groupingSupport,
	                                     ILayoutDataProvider layoutData, Node group,
	                                     INodeMap topNodes, INodeMap bottomNodes,
	                                     NodeList dummyNodes, INodeMap borderLayers) {
		this.FindExtremeNodes(graph, group, groupingSupport, layoutData,
		                      topNodes, bottomNodes, borderLayers);
		NodeList descendants = groupingSupport.GetDescendants(group);
		HashMap representatives = new HashMap();
		INodeCursor nodeCursor = descendants.Nodes();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			if (!groupingSupport.IsGroupNode(node)) {
				int? layer =
					new int?(layoutData.GetNodeData(node).Layer);
				// The first node met in each layer becomes that layer's representative; layers are
				// keyed as boxed integers.
				Node representative = (Node)representatives[layer];
				if (representative != null) {
					collector.AddSameLayer(this.identityProvider.Get(representative),
					                       this.identityProvider.Get(node));
				} else {
					representatives[layer] = node;
				}
			}
			nodeCursor.Next();
		}
		if (representatives.Count > 0) {
			ICollection<object> values = representatives.Values;
			Node[] sortedRepresentatives =
				(Node[])CollectionExtensions.CopyToArray<object>(values, new Node[values.Count]);
			ArrayUtilities.SortArrayWithComparer(sortedRepresentatives, new GroupAwareLayerer.NodeLayerComparer(layoutData));
			if (sortedRepresentatives.Length > 1) {
				for (int index = 1; index < sortedRepresentatives.Length; ++index) {
					Node node = sortedRepresentatives[index];
					// Consecutive representatives stay in order at least one layer apart; the
					// upper bound is 1000 times the edge count, capped at 2147483646.
					collector.AddSuccessorWithRange(this.identityProvider.Get(sortedRepresentatives[index - 1]),
					                                this.identityProvider.Get(node), 1,
					                                Math.Min(1000 * graph.E, 2147483646));
				}
			}
		}
	}

	/// <summary>
	/// Recursively finds, among the children of group, the node in the smallest and the node in the
	/// largest current layer, using a child group's own extreme nodes and border layers.
	/// Comparisons are strict, so on ties the first child met wins. For a non-null group, the nodes
	/// and their layers are stored as its top and bottom entries.
	/// </summary>
	private void FindExtremeNodes(LayoutGraph graph, Node group,
	                              GroupingSupport groupingSupport,
	                              ILayoutDataProvider layoutData, INodeMap topNodes,
	                              INodeMap bottomNodes, INodeMap borderLayers) {
		Node topNode = null;
		Node bottomNode = null;
		int minLayer = int.MaxValue;
		int maxLayer = -1;
		for (INodeCursor nodeCursor = groupingSupport.GetChildren(group).Nodes();
		     nodeCursor.Ok; nodeCursor.Next()) {
			Node child = nodeCursor.Node;
			Node childTop;
			Node childBottom;
			int childTopLayer;
			int childBottomLayer;
			if (groupingSupport.IsGroupNode(child)) {
				FindExtremeNodes(graph, child, groupingSupport, layoutData,
				                 topNodes, bottomNodes, borderLayers);
				childTop = (Node)topNodes.Get(child);
				childBottom = (Node)bottomNodes.Get(child);
				childTopLayer = borderLayers.GetInt(childTop);
				childBottomLayer = borderLayers.GetInt(childBottom);
			} else {
				childTop = childBottom = child;
				childTopLayer = childBottomLayer = layoutData.GetNodeData(child).Layer;
			}
			if (childBottomLayer > maxLayer) {
				bottomNode = childBottom;
				maxLayer = childBottomLayer;
			}
			if (childTopLayer < minLayer) {
				topNode = childTop;
				minLayer = childTopLayer;
			}
		}
		if (group != null) {
			topNodes.Set(group, topNode);
			bottomNodes.Set(group, bottomNode);
			borderLayers.SetInt(topNode, minLayer);
			borderLayers.SetInt(bottomNode, maxLayer);
		}
	}

	/// <summary>
	/// A group's layer is taken from the first non-group node in its descendant list; other nodes
	/// use their own data. Returns -1 when that node has no layout data.
	/// </summary>
	private int GetLayer(Node node, GroupingSupport groupingSupport,
	                     ILayoutDataProvider layoutData) {
		Node layerNode = node;
		if (groupingSupport != null && groupingSupport.IsGroupNode(node)) {
			INodeCursor nodeCursor =
				groupingSupport.GetDescendants(node).Nodes();
			while (nodeCursor.Ok) {
				Node descendant = nodeCursor.Node;
				if (!groupingSupport.IsGroupNode(descendant)) {
					layerNode = descendant;
					break;
				}
				nodeCursor.Next();
			}
		}
		INodeData nodeData = layoutData.GetNodeData(layerNode);
		if (nodeData != null) {
			return nodeData.Layer;
		}
		return -1;
	}

	/// <summary>
	/// For a partition grid with n rows, creates n - 1 chained separator nodes, separator i lying
	/// between row i and row i + 1. A node with a cell id whose rows start after row 0 goes at
	/// least one layer after the separator above its first row. One whose rows end before the last
	/// row goes at least one layer before the separator below its last row. Groups use their border
	/// entries. Example: with 3 rows, a node in row 1 goes after separator 0 and before separator
	/// 1.
	/// </summary>
	private Node[] AddPartitionGridConstraints(LayoutGraph graph, INodeMap topNodes,
	                                           INodeMap bottomNodes, ConstrainedLayerer.IConstraintCollector collector) {
		PartitionGrid partitionGrid =
			PartitionGrid.GetPartitionGrid(graph);
		Node[] result;
		if (partitionGrid != null) {
			GroupingSupport groupingSupport =
				new GroupingSupport(graph);
			// The node array is taken before the separators exist, so they are not visited below.
			Node[] nodes = graph.GetNodeArray();
			int rowCount = partitionGrid.GetRowsInternal().Count;
			Node[] rowNodes = new Node[rowCount - 1];
			for (int index = 0; index < rowNodes.Length; ++index) {
				rowNodes[index] = graph.CreateNode();
				if (index > 0)
					collector.AddSuccessor(rowNodes[index - 1],
					                       rowNodes[index]);
			}
			IDataProvider cellIdProvider =
				graph.GetDataProvider(PartitionGrid
				                      .PartitionCellIdDpKey);
			for (int index = 0; index < nodes.Length; ++index) {
				Node node = nodes[index];
				if (cellIdProvider.Get(node) != null) {
					RowRange rowRange =
						RowRange.GetRowRange(node, graph);
					if (rowRange.GetMin() > 0) {
						object subject = !groupingSupport.IsGroupNode(node)
							              ? node
							              : topNodes.Get(node);
						Node rowNode = rowNodes[rowRange.GetMin() - 1];
						collector.AddPredecessorWithDistance(subject, rowNode, 1);
					}
					if (rowRange.GetMax() < rowCount - 1) {
						object subject = !groupingSupport.IsGroupNode(node)
							              ? node
							              : bottomNodes.Get(node);
						Node rowNode = rowNodes[rowRange.GetMax()];
						collector.AddSuccessorWithDistance(subject, rowNode, 1);
					}
				}
			}
			groupingSupport.Dispose();
			result = rowNodes;
		} else {
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Turns user layer constraints into collector constraints, but only those the current layering
	/// already meets. Kinds 0, -1, 1, 2 and -2 are handled and others ignored. Constraints are
	/// looked up by the node's id, or by the node itself if it has none, and subjects are mapped
	/// back to nodes through nodesById.
	/// </summary>
	private void AddUserLayerConstraints(LayoutGraph graph, INodeMap topNodes,
	                                     INodeMap bottomNodes, ConstrainedLayerer.IConstraintCollector collector,
	                                     ILayoutDataProvider layoutData, int layerCount) {
		IDataProvider constraintsKeyProvider =
			graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
		if (constraintsKeyProvider == null) {
			return;
		}
		IDataProvider constraintsProvider =
			(IDataProvider)constraintsKeyProvider.Get(graph);
		if (constraintsProvider == null) {
			return;
		}
		IDataProvider nodeIds =
			graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
		// Maps each id to its node; without a node id provider every node is its own key.
		HashMap nodesById = new HashMap();
		if (nodeIds != null) {
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok) {
				Node node = nodeCursor.Node;
				object id = nodeIds.Get(node) != null
					              ? nodeIds.Get(node)
					              : node;
				nodesById[id] = node;
				nodeCursor.Next();
			}
		} else {
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok) {
				Node node = nodeCursor.Node;
				nodesById[node] = node;
				nodeCursor.Next();
			}
		}
		GroupingSupport groupingSupport =
			new GroupingSupport(graph);
		for (INodeCursor nodeCursor = graph.GetNodeCursor();
		     nodeCursor.Ok; nodeCursor.Next()) {
			Node node = nodeCursor.Node;
			object id = nodeIds == null || nodeIds.Get(node) == null
				              ? node
				              : nodeIds.Get(node);
			YList constraints = (YList)constraintsProvider.Get(id);
			if (constraints != null) {
				int layer = GetLayer(node, groupingSupport, layoutData);
				ICursor constraintCursor = constraints.Cursor();
				while (constraintCursor.Ok) {
					object current = constraintCursor.Current;
					if (current is LayerConstraint) {
						LayerConstraint constraint = (LayerConstraint)current;
						object subject = constraint.Subject();
						Node other = (Node)nodesById[subject];
						sbyte kind = constraint.Kind();
						switch (kind) {
							// Kind 0 is added only when both nodes are already in the same layer;
							// a group takes part through its top border entry.
							case 0:
								if (other != null) {
									int otherLayer =
										this.GetLayer(other, groupingSupport,
										              layoutData);
									if (layer == otherLayer) {
										if (groupingSupport.IsGroupNode(node) &&
										    groupingSupport.IsGroupNode(other)) {
											Node nodeBorder =
												(Node)topNodes.Get(node);
											Node otherBorder =
												(Node)topNodes.Get(other);
											if (nodeBorder != null && otherBorder != null) {
												collector.AddSameLayer(otherBorder, nodeBorder);
											}
										} else if (groupingSupport
										                .IsGroupNode(node)) {
											Node nodeBorder =
												(Node)topNodes.Get(node);
											if (nodeBorder != null) {
												collector.AddSameLayer(other, nodeBorder);
											}
										} else if (groupingSupport
										                .IsGroupNode(other)) {
											Node otherBorder =
												(Node)topNodes.Get(other);
											if (otherBorder != null) {
												collector.AddSameLayer(otherBorder, node);
											}
										} else {
											collector.AddSameLayer(other, node);
										}
									}
								}
								break;
							// Kind -1 applies when other is at or below node. The distance is
							// Index() capped by the current gap, e.g. layers 2 and 5 with Index()
							// 4 give 3, and Offset() is passed as the last argument. If node is a
							// group it uses its bottom border; if other is a group it uses its top
							// border.
							case -1:
								if (other != null) {
									int otherLayer =
										this.GetLayer(other, groupingSupport,
										              layoutData);
									if (otherLayer >= layer) {
										int distance = Math.Min(constraint.Index(),
										                        otherLayer - layer);
										if (groupingSupport.IsGroupNode(node) &&
										    groupingSupport.IsGroupNode(other)) {
											Node nodeBorder =
												(Node)bottomNodes.Get(node);
											Node otherBorder =
												(Node)topNodes.Get(other);
											if (nodeBorder != null && otherBorder != null) {
												collector.AddPredecessorWithRange(otherBorder, nodeBorder, distance,
												                                  constraint.Offset
												                                   ());
											}
										} else if (groupingSupport
										                .IsGroupNode(node)) {
											Node nodeBorder =
												(Node)bottomNodes.Get(node);
											if (nodeBorder != null) {
												collector.AddPredecessorWithRange(other, nodeBorder, distance,
												                                  constraint.Offset
												                                   ());
											}
										} else if (groupingSupport
										                .IsGroupNode(other)) {
											Node otherBorder =
												(Node)topNodes.Get(other);
											if (otherBorder != null) {
												collector.AddPredecessorWithRange(otherBorder, node, distance,
												                                  constraint.Offset
												                                   ());
											}
										} else {
											collector.AddPredecessorWithRange(other, node, distance,
											                                  constraint.Offset());
										}
									}
								}
								break;
							// Kind 1 mirrors kind -1 for other at or above node: if node is a
							// group it uses its top border, and if other is a group it uses its
							// bottom border.
							case 1:
								if (other != null) {
									int otherLayer =
										this.GetLayer(other, groupingSupport,
										              layoutData);
									if (otherLayer <= layer) {
										int distance = Math.Min(constraint.Index(),
										                        layer - otherLayer);
										if (groupingSupport.IsGroupNode(node) &&
										    groupingSupport.IsGroupNode(other)) {
											Node nodeBorder =
												(Node)topNodes.Get(node);
											Node otherBorder =
												(Node)bottomNodes.Get(other);
											if (nodeBorder != null && otherBorder != null) {
												collector.AddSuccessorWithRange(otherBorder, nodeBorder, distance,
												                                constraint.Offset
												                                 ());
											}
										} else if (groupingSupport
										                .IsGroupNode(node)) {
											Node nodeBorder =
												(Node)topNodes.Get(node);
											if (nodeBorder != null) {
												collector.AddSuccessorWithRange(other, nodeBorder, distance,
												                                constraint.Offset
												                                 ());
											}
										} else if (groupingSupport
										                .IsGroupNode(other)) {
											Node otherBorder =
												(Node)bottomNodes.Get(other);
											if (otherBorder != null) {
												collector.AddSuccessorWithRange(otherBorder, node, distance,
												                                constraint.Offset
												                                 ());
											}
										} else {
											collector.AddSuccessorWithRange(other, node, distance,
											                                constraint.Offset());
										}
									}
								}
								break;
							// Kind 2 holds only for a top-level node currently in layer 0, and
							// kind -2 only for a top-level node in the last old layer; groups use
							// the matching border entry.
							case 2:
								if (layer == 0 && groupingSupport.GetParent(node) == null) {
									if (groupingSupport.IsGroupNode(node)) {
										Node nodeBorder =
											(Node)topNodes.Get(node);
										collector.AddTopLayer(nodeBorder);
									} else {
										collector.AddTopLayer(node);
									}
								}
								break;
							case -2:
								if (layer == layerCount - 1 &&
								    groupingSupport.GetParent(node) == null) {
									if (groupingSupport.IsGroupNode(node)) {
										Node nodeBorder =
											(Node)bottomNodes.Get(node);
										collector.AddBottomLayer(nodeBorder);
									} else {
										collector.AddBottomLayer(node);
									}
								}
								break;
						}
					}
					constraintCursor.Next();
				}
			}
		}
		groupingSupport.Dispose();
	}

	/// <summary>
	/// Adds one constraint per edge between two non-group nodes that both have layout data, keeping
	/// their current vertical order: the lower endpoint becomes a successor of the upper one, or
	/// both share a layer when their layers are equal. Edges inside a parent that keeps layers add
	/// nothing, as AddKeptLayerConstraints covers them. Edges across parents add nothing only when
	/// both parents keep layers.
	/// </summary>
	protected virtual void AddEdgeConstraints(LayoutGraph graph,
	                                          ConstrainedLayerer.IConstraintCollector collector,
	                                          ILayoutDataProvider layoutData) {
		GroupingSupport groupingSupport =
			new GroupingSupport(graph);
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			Node source = edge.Source;
			Node target = edge.Target;
			INodeData sourceData = layoutData.GetNodeData(source);
			INodeData targetData = layoutData.GetNodeData(target);
			if (sourceData != null && targetData != null &&
			    !groupingSupport.IsGroupNode(source) &&
			    !groupingSupport.IsGroupNode(target)) {
				int sourceLayer = sourceData.Layer;
				int targetLayer = targetData.Layer;
				Node sourceParent = groupingSupport.GetParent(source);
				Node targetParent = groupingSupport.GetParent(target);
				object sourceId = this.identityProvider.Get(source);
				object targetId = this.identityProvider.Get(target);
				if ((sourceParent == targetParent) &&
				    (!IsKeepLayers(sourceParent, graph, groupingSupport))) {
					// Within one parent, a downward edge gets a range of 1 to 100 times the edge
					// count, e.g. 1 to 300 for 3 edges; an upward edge only gets a minimum of 1.
					// Across parents, no upper bound is set.
					if (sourceLayer < targetLayer) {
						collector.AddSuccessorWithRange(sourceId, targetId, 1,
						                                100 * graph.E);
					} else if (targetLayer < sourceLayer) {
						collector.AddSuccessorWithDistance(targetId, sourceId, 1);
					} else {
						collector.AddSameLayer(sourceId, targetId);
					}
				} else if (sourceParent != targetParent) {
					if (!IsKeepLayers(sourceParent, graph, groupingSupport) ||
					    !IsKeepLayers(targetParent, graph, groupingSupport)) {
						if (sourceLayer < targetLayer) {
							collector.AddSuccessorWithDistance(sourceId, targetId, 1);
						} else if (targetLayer < sourceLayer) {
							collector.AddSuccessorWithDistance(targetId, sourceId, 1);
						} else {
							collector.AddSameLayer(sourceId, targetId);
						}
					}
				}
			}
			edgeCursor.Next();
		}
		groupingSupport.Dispose();
	}

	/// <summary>
	/// True when node, any of its ancestors or, at the root, the graph itself is flagged by the
	/// keep-layers provider; a null node checks the graph flag alone. So a flag on the graph makes
	/// every group keep its layers. Without a provider it is always false.
	/// </summary>
	private bool IsKeepLayers(Node node, Graph graph, GroupingSupport groupingSupport) {
		if (this.keepLayersProvider == null) {
			return false;
		}
		if (node == null) {
			return this.keepLayersProvider.GetBool(graph);
		}
		return this.keepLayersProvider.GetBool(node) ||
		       this.IsKeepLayers(groupingSupport.GetParent(node), graph,
		                         groupingSupport);
	}

	private sealed class IdentityDataProvider : DataProviderAdapter {
		public override object Get(object dataHolder) {
			return dataHolder;
		}
	}

	/// <summary>
	/// Falls back to the object itself when the wrapped provider is null or has no id for it.
	/// </summary>
	private sealed class FallbackNodeIdProvider : DataProviderAdapter {
		private readonly IDataProvider innerProvider;

		public FallbackNodeIdProvider(IDataProvider innerProvider) {
			this.innerProvider = innerProvider;
		}

		public override object Get(object dataHolder) {
			if (this.innerProvider != null &&
			    this.innerProvider.Get(dataHolder) != null) {
				return this.innerProvider.Get(dataHolder);
			}
			return dataHolder;
		}
	}

	/// <summary>
	/// Orders nodes by the integers stored in indices; used with nodeOrder to restore the recorded
	/// node order.
	/// </summary>
	private sealed class NodeIndexComparer : IComparer<object> {
		private readonly INodeMap indices;

		public NodeIndexComparer(INodeMap indices) {
			this.indices = indices;
		}

		public int Compare(object edge1, object edge2) {
			return Comparers.CompareInts(this.indices.GetInt(edge1),
			                             this.indices.GetInt(edge2));
		}
	}

	/// <summary>
	/// Orders out-edges by their recorded position among their source's out-edges.
	/// </summary>
	private sealed class OutEdgeIndexComparer : IComparer<object> {
		private readonly IEdgeMap indices;

		public OutEdgeIndexComparer(IEdgeMap indices) {
			this.indices = indices;
		}

		public int Compare(object edge1, object edge2) {
			return Comparers.CompareInts(this.indices.GetInt(edge1),
			                             this.indices.GetInt(edge2));
		}
	}

	/// <summary>
	/// Orders in-edges by their recorded position among their target's in-edges.
	/// </summary>
	private sealed class InEdgeIndexComparer : IComparer<object> {
		private readonly IEdgeMap indices;

		public InEdgeIndexComparer(IEdgeMap indices) {
			this.indices = indices;
		}

		public int Compare(object edge1, object edge2) {
			return Comparers.CompareInts(this.indices.GetInt(edge1),
			                             this.indices.GetInt(edge2));
		}
	}

	/// <summary>
	/// Orders nodes by their current layer in layoutData; used to chain the kept-layer
	/// representatives from top to bottom.
	/// </summary>
	private sealed class NodeLayerComparer : IComparer<object> {
		private readonly ILayoutDataProvider layoutData;

		public NodeLayerComparer(ILayoutDataProvider layoutData) {
			this.layoutData = layoutData;
		}

		public int Compare(object edge1, object edge2) {
			return Comparers.CompareInts(this.layoutData.GetNodeData((Node)edge1)
			                                 .Layer,
			                             this.layoutData.GetNodeData((Node)edge2)
			                                 .Layer);
		}
	}
}
