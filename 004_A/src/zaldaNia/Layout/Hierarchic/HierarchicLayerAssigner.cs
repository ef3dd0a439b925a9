/*
 * Assigns each node of a layout graph to a layer while honouring existing layers, incremental
 * nodes, layer constraints, partition-grid rows, edge directedness, port sides and extra edge
 * weights. When none of these apply, the work goes to a component layerer or to
 * IncrementalLayerer. Otherwise a separate constraint graph is built. Its nodes stand for groups
 * of original nodes: existing layers, merged same-layer groups, two sentinels, row anchors and
 * edge dummies. Its edges carry a minimum length and a weight, cycles are broken by cost, and
 * simplex ranks each connected component. Two randomized passes then move groups within their
 * bounds to shorten weighted edge spans and even out layer sizes, and the normalized result is
 * written back into the layers object.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Hierarchic;

namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	/// Keeps the state of one run in fields. AssignLayers rebuilds all of them except
	/// componentLayerer, coreLayerer, excludedNodes, widthRatio, topNode and bottomNode, and
	/// BuildConstraintGraph alone sets the last two, so one instance cannot run two calls at once.
	/// </summary>
	internal class HierarchicLayerAssigner
		: ILayerer
	{
		/// <summary>
		/// componentLayerer is used by DelegateLayering when there is nothing to honour, and it
		/// cannot be replaced after construction.
		/// </summary>
		public HierarchicLayerAssigner(zaldaNia.Layout.Hierarchic.ILayerer componentLayerer)
		{
			this.componentLayerer = componentLayerer;
		}

		/// <summary>
		/// Nodes marked true here are not incremental in a from-scratch run, are hidden while
		/// layers are assigned, and get no entry in layerMap from AssignRanks.
		/// </summary>
		internal virtual zaldaNia.Algorithms.INodeMap GetExcludedNodes()
		{
			return excludedNodes;
		}

		/// <summary>
		/// The map is kept by reference and read again on every later AssignLayers call.
		/// </summary>
		internal virtual void SetExcludedNodes(zaldaNia.Algorithms.INodeMap excludedNodes)
		{
			this.excludedNodes = excludedNodes;
		}

		/// <summary>
		/// An empty layers object means every non-excluded node is placed from scratch. Otherwise
		/// only nodes marked in the IncrementalNodesDpKey provider are added, and without that
		/// provider the method returns with nothing changed. Existing layers keep their order but
		/// may get new empty layers between them, and each incremental node is added to the layer
		/// its normalized rank names.
		/// </summary>
		public virtual void AssignLayers(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, zaldaNia.Layout.Hierarchic.ILayoutDataProvider layoutDataProvider)
		{
			bool fromScratch = layers.Size() == 0;
			zaldaNia.Algorithms.IDataProvider incrementalMap;
			ObjectArrayList incrementalNodes = new ObjectArrayList(64);
			if (fromScratch)
			{
				// Excluded nodes are written as false so the map answers for every node; only the
				// others are collected as incremental.
				incrementalMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
				zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node node = nodeCursor.Node;
					if (excludedNodes != null && excludedNodes.GetBool(node))
					{
						((zaldaNia.Algorithms.INodeMap)incrementalMap).SetBool(node, false);
					}
					else
					{
						incrementalNodes.Add(node);
						((zaldaNia.Algorithms.INodeMap)incrementalMap).SetBool(node, true);
					}
					nodeCursor.Next();
				}
			}
			else
			{
				incrementalMap = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalNodesDpKey);
				if (incrementalMap == null)
				{
					return;
				}
				zaldaNia.Algorithms.INodeCursor nodeCursor2 = graph.GetNodeCursor();
				while (nodeCursor2.Ok)
				{
					zaldaNia.Algorithms.Node node2 = nodeCursor2.Node;
					// In an incremental run only marked nodes are placed; the members of existing
					// layers stay in their layers.
					if (incrementalMap.GetBool(node2))
					{
						incrementalNodes.Add(node2);
					}
					nodeCursor2.Next();
				}
			}
			// The provider's value for the graph is itself a provider keyed by node id, or by the
			// node when it has no id. HasConstraints and BuildConstraintGraph read it through the
			// layerConstraints field.
			zaldaNia.Algorithms.IDataProvider constraintsProvider = graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
			if (constraintsProvider != null)
			{
				layerConstraints = (zaldaNia.Algorithms.IDataProvider)constraintsProvider.Get(graph);
			}
			else
			{
				layerConstraints = null;
			}
			// HasConstraints reads layerConstraints, so that field has to be set before this call.
			bool unconstrained = !HasConstraints(graph, layoutDataProvider);
			constraintGraph = new zaldaNia.Layout.DefaultLayoutGraph();
			// The copied handler lets work on the constraint graph use the same abort handler as
			// the input graph.
			zaldaNia.Algorithms.AbortHandler.CopyHandler(graph, constraintGraph);
			additionalWeights = graph.GetDataProvider(AdditionalEdgeWeightDpKey);
			// representatives maps an original node to its constraint node and groupMembers maps
			// back to the member list; edgeWeights and minLengths are keyed by constraint edges
			// and feed simplex.
			representatives = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			groupMembers = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			edgeWeights = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			minLengths = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			// One anchor per existing layer; in a from-scratch run the array is empty and no layer
			// chain is built.
			zaldaNia.Algorithms.Node[] layerAnchors = new zaldaNia.Algorithms.Node[layers.Size()];
			zaldaNia.Algorithms.INodeMap nodeKinds = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			zaldaNia.Algorithms.IEdgeMap layerEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			// Each existing layer becomes a single constraint node whose members always share a
			// rank, and consecutive anchors are joined by an edge of minimum length 1, which keeps
			// the layers in order and at least one rank apart.
			for (int i = 0; i < layerAnchors.Length; i++)
			{
				zaldaNia.Algorithms.Node anchor = constraintGraph.CreateNode();
				layerAnchors[i] = anchor;
				int inDegreeSum = 0;
				zaldaNia.Algorithms.ListCell listCell = layers.GetLayer(i).List.FirstCell;
				while (listCell != null)
				{
					zaldaNia.Algorithms.Node member = (zaldaNia.Algorithms.Node)listCell.Info;
					// The chain edge into this anchor weighs the total in-degree of the layer's
					// members. For example, members with in-degree 2 and 3 give weight 5, so
					// simplex pays more for widening the gap before a layer that receives many
					// edges.
					inDegreeSum += member.InDegree;
					representatives.Set(member, anchor);
					// Kind 4 marks members of the only layer, 2 the first, 3 the last and 1 any
					// middle layer; no kind is written for nodes outside existing layers, and
					// BuildConstraintGraph tests such nodes as kind 0.
					if (layerAnchors.Length == 1)
					{
						nodeKinds.SetInt(member, 4);
					}
					else if (i == 0)
					{
						nodeKinds.SetInt(member, 2);
					}
					else if (i == layerAnchors.Length - 1)
					{
						nodeKinds.SetInt(member, 3);
					}
					else
					{
						nodeKinds.SetInt(member, 1);
					}
					listCell = listCell.Succ();
				}
				// AssignRanks uses this member list to give every node of the layer the anchor's
				// rank.
				groupMembers.Set(anchor, new zaldaNia.Algorithms.NodeList(layers.GetLayer(i).List));
				if (i > 0)
				{
					zaldaNia.Algorithms.Node previousAnchor = layerAnchors[i - 1];
					zaldaNia.Algorithms.Edge edge = constraintGraph.CreateEdge(previousAnchor, anchor);
					layerEdges.SetBool(edge, true);
					minLengths.SetInt(edge, 1);
					edgeWeights.SetInt(edge, inDegreeSum);
				}
			}
			// Lets the subjects of LayerConstraints be found under the same key used for the
			// constraint lists: the node's id, or the node itself when it has none. When two nodes
			// share an id, the one visited last wins.
			zaldaNia.Algorithms.IDataProvider idProvider = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
			nodeById = new HashMap();
			if (idProvider != null)
			{
				zaldaNia.Algorithms.INodeCursor nodeCursor3 = graph.GetNodeCursor();
				while (nodeCursor3.Ok)
				{
					zaldaNia.Algorithms.Node node3 = nodeCursor3.Node;
					object key = ((idProvider.Get(node3) == null) ? node3 : idProvider.Get(node3));
					nodeById[key] = node3;
					nodeCursor3.Next();
				}
			}
			else
			{
				zaldaNia.Algorithms.INodeCursor nodeCursor4 = graph.GetNodeCursor();
				while (nodeCursor4.Ok)
				{
					zaldaNia.Algorithms.Node node4 = nodeCursor4.Node;
					nodeById[node4] = node4;
					nodeCursor4.Next();
				}
			}
			// The constraint graph is built only when something beyond plain layering is asked
			// for; the branch below returns early in exactly the other case.
			if (!unconstrained || additionalWeights != null)
			{
				BuildConstraintGraph(graph, nodeKinds, layerEdges);
			}
			// Hiding excluded nodes keeps them from the delegate layerers and from ranking; both
			// exit paths restore them with UnhideAll.
			zaldaNia.Algorithms.Util.LayoutGraphHider layoutGraphHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
			if (excludedNodes != null)
			{
				zaldaNia.Algorithms.INodeCursor nodeCursor5 = graph.GetNodeCursor();
				while (nodeCursor5.Ok)
				{
					zaldaNia.Algorithms.Node node5 = nodeCursor5.Node;
					if (excludedNodes.GetBool(node5))
					{
						layoutGraphHider.Hide(node5);
					}
					nodeCursor5.Next();
				}
			}
			// With nothing to honour, a from-scratch run or one without incremental nodes goes to
			// the component layerer, and any other run goes to IncrementalLayerer, which adds to
			// the existing layers.
			if (unconstrained && additionalWeights == null)
			{
				if (incrementalNodes.IsEmpty() | fromScratch)
				{
					DelegateLayering(graph, layers, layoutDataProvider);
				}
				else
				{
					new IncrementalLayerer().AssignLayers(graph, layers, layoutDataProvider);
				}
				layoutGraphHider.UnhideAll();
				return;
			}
			// The sentinels' edges are hidden while incremental edges are made and components are
			// connected, so neither step sees the top, bottom and row edges. They are restored
			// right after ConnectComponents.
			zaldaNia.Algorithms.Util.LayoutGraphHider sentinelHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(constraintGraph);
			if (topNode != null)
			{
				sentinelHider.Hide(topNode.GetEdgeCursor());
			}
			if (bottomNode != null)
			{
				sentinelHider.Hide(bottomNode.GetEdgeCursor());
			}
			zaldaNia.Algorithms.IEdgeMap reversedEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			zaldaNia.Algorithms.EdgeList freeEdges = CreateIncrementalEdges(graph, incrementalMap, reversedEdges, layoutDataProvider);
			zaldaNia.Algorithms.IEdgeMap fixedEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			// With widthRatio 1.0 and 50 nodes, the square root of 50 is about 7.07, floored to 7.
			// PlaceIsolatedNodes widens the rank range to at least this many ranks.
			int targetWidth = LangSupport.TruncateToInt(System.Math.Floor(System.Math.Sqrt(graph.N / widthRatio)));
			ConnectComponents(freeEdges, fixedEdges, targetWidth, graph);
			sentinelHider.UnhideAll();
			// Maps each edge dummy to the original edge it stands for; GetEdgeCost and
			// ResolveSameLayerViolations read it.
			dummyEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			// The dummies' edges are marked fixed, so GetRankBounds ignores them and only
			// GetEdgeCost sees the spans they stand for.
			zaldaNia.Algorithms.NodeList dummies = CreateEdgeDummies(graph, freeEdges, fixedEdges);
			zaldaNia.Algorithms.INodeMap layerMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			zaldaNia.Algorithms.INodeMap rankMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			// rankMap receives the rank of each constraint node, and layerMap receives that rank
			// for every non-excluded member.
			int layerCount = AssignRanks(graph, layerMap, rankMap, excludedNodes);
			zaldaNia.Algorithms.IDataProvider sameLayerProvider = graph.GetDataProvider(SameLayerCandidateDpKey);
			// If ranking put two nodes joined by an unflagged edge into one layer, fixed
			// separating edges are added and ranking runs once more; there is no further check.
			if (HasSameLayerViolations(graph, layerMap, excludedNodes, sameLayerProvider))
			{
				ResolveSameLayerViolations(layerMap, dummies, fixedEdges, sameLayerProvider);
				layerCount = AssignRanks(graph, layerMap, rankMap, excludedNodes);
			}
			// Counts visible original nodes per layer, and maxLayerSize is the fullest count. The
			// passes below never move a group into a layer that already holds that many nodes, and
			// each move shifts one count.
			int[] layerSizes = new int[layerCount];
			int maxLayerSize = 0;
			zaldaNia.Algorithms.INodeCursor nodeCursor6 = graph.GetNodeCursor();
			while (nodeCursor6.Ok)
			{
				zaldaNia.Algorithms.Node node6 = nodeCursor6.Node;
				int layer = layerMap.GetInt(node6);
				layerSizes[layer]++;
				maxLayerSize = System.Math.Max(maxLayerSize, layerSizes[layer]);
				nodeCursor6.Next();
			}
			// Visits every node once in random order. If the node's group has room to move, it
			// tries every other rank in its bounds that is below layerCount and allowed by
			// CanMoveToLayer. The whole group goes to the rank with the strictly lowest weighted
			// edge span, provided that layer is below maxLayerSize.
			IToggleable firstPass = new HierarchicLayerAssigner.NodeSkipIterator(graph, 1);
			while (firstPass.IsEnabled())
			{
				zaldaNia.Algorithms.Node node7 = (zaldaNia.Algorithms.Node)firstPass.GetValue();
				zaldaNia.Algorithms.Node representative = (zaldaNia.Algorithms.Node)representatives.Get(node7);
				// bounds[0] is the lowest and bounds[1] the highest rank that keeps every
				// non-fixed constraint edge at its minimum length; if they are equal or crossed,
				// the group cannot move.
				int[] bounds = GetRankBounds(representative, rankMap, fixedEdges);
				if (bounds[1] > bounds[0])
				{
					int currentRank = rankMap.GetInt(representative);
					zaldaNia.Algorithms.NodeList members = (zaldaNia.Algorithms.NodeList)groupMembers.Get(representative);
					int bestRank = currentRank;
					// The cost of staying put is the baseline, so a move needs a strict
					// improvement.
					int bestCost = GetEdgeCost(representative, currentRank, rankMap);
					for (int rank = bounds[0]; rank <= bounds[1]; rank++)
					{
						if (rank >= layerCount)
						{
							break;
						}
						if (rank != currentRank && CanMoveToLayer(members, rank, layerMap, sameLayerProvider))
						{
							int cost = GetEdgeCost(representative, rank, rankMap);
							if (layerSizes[rank] < maxLayerSize && cost < bestCost)
							{
								bestRank = rank;
								bestCost = cost;
							}
						}
					}
					if (bestRank != currentRank)
					{
						layerSizes[currentRank]--;
						layerSizes[bestRank]++;
						// Only the representative's rank is stored; every member's entry in
						// layerMap follows, so later CanMoveToLayer checks see the new layer.
						rankMap.SetInt(representative, bestRank);
						zaldaNia.Algorithms.INodeCursor nodeCursor7 = members.Nodes();
						while (nodeCursor7.Ok)
						{
							layerMap.SetInt(nodeCursor7.Node, bestRank);
							nodeCursor7.Next();
						}
					}
				}
				else
				{
					// Marks the node as skipped; with one copy per node this does not change the
					// rest of the first pass.
					firstPass.Toggle();
				}
			}
			// Works like the first pass, but every node appears three times, and among equal costs
			// the rank whose layer holds fewer nodes wins. Once a node is found unable to move,
			// its remaining copies are skipped.
			IToggleable secondPass = new HierarchicLayerAssigner.NodeSkipIterator(graph, 3);
			while (secondPass.IsEnabled())
			{
				zaldaNia.Algorithms.Node node8 = (zaldaNia.Algorithms.Node)secondPass.GetValue();
				zaldaNia.Algorithms.Node representative2 = (zaldaNia.Algorithms.Node)representatives.Get(node8);
				int[] bounds2 = GetRankBounds(representative2, rankMap, fixedEdges);
				if (bounds2[1] > bounds2[0])
				{
					int currentRank2 = rankMap.GetInt(representative2);
					zaldaNia.Algorithms.NodeList members2 = (zaldaNia.Algorithms.NodeList)groupMembers.Get(representative2);
					int bestRank2 = currentRank2;
					int bestCost2 = GetEdgeCost(representative2, currentRank2, rankMap);
					for (int rank2 = bounds2[0]; rank2 <= bounds2[1]; rank2++)
					{
						if (rank2 >= layerCount)
						{
							break;
						}
						if (rank2 != currentRank2 && CanMoveToLayer(members2, rank2, layerMap, sameLayerProvider))
						{
							int cost2 = GetEdgeCost(representative2, rank2, rankMap);
							// For example, the current rank 4 holds 5 nodes and costs 6, and rank
							// 2 holds 3 nodes and also costs 6, so rank 2 is taken.
							if (layerSizes[rank2] < maxLayerSize && (cost2 < bestCost2 || (cost2 == bestCost2 && layerSizes[rank2] < layerSizes[bestRank2])))
							{
								bestRank2 = rank2;
								bestCost2 = cost2;
							}
						}
					}
					if (bestRank2 != currentRank2)
					{
						layerSizes[currentRank2]--;
						layerSizes[bestRank2]++;
						rankMap.SetInt(representative2, bestRank2);
						zaldaNia.Algorithms.INodeCursor nodeCursor8 = members2.Nodes();
						while (nodeCursor8.Ok)
						{
							layerMap.SetInt(nodeCursor8.Node, bestRank2);
							nodeCursor8.Next();
						}
					}
				}
				else
				{
					secondPass.Toggle();
				}
			}
			zaldaNia.Algorithms.INodeMap normalizedLayers = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			// The normalized values, not layerMap, decide where layers are inserted and where
			// incremental nodes go.
			new GivenLayersLayerer().Normalize(graph, layerMap, normalizedLayers);
			int layerIndex = 0;
			// Walks the existing layers in order and inserts empty Normal layers until each one
			// sits at the normalized index of its first member. For example, if the anchors
			// normalize to 0 and 2, nothing is inserted for the first, one layer is inserted at
			// index 1, and the second existing layer then lies at index 2.
			int anchorIndex = 0;
			while (anchorIndex < layerAnchors.Length)
			{
				zaldaNia.Algorithms.Node firstMember = ((zaldaNia.Algorithms.NodeList)groupMembers.Get(layerAnchors[anchorIndex])).FirstNode();
				for (int targetLayer = normalizedLayers.GetInt(firstMember); targetLayer > layerIndex; layerIndex++)
				{
					layers.Insert(zaldaNia.Layout.Hierarchic.LayerType.Normal, layerIndex);
				}
				anchorIndex++;
				layerIndex++;
			}
			// Only incremental nodes are added here, and layers are appended when a node's layer
			// lies past the end.
			IToggleable nodeIterator = incrementalNodes.GetIterator();
			while (nodeIterator.IsEnabled())
			{
				zaldaNia.Algorithms.Node node9 = (zaldaNia.Algorithms.Node)nodeIterator.GetValue();
				int layer2 = normalizedLayers.GetInt(node9);
				while (layer2 >= layers.Size())
				{
					layers.Insert(zaldaNia.Layout.Hierarchic.LayerType.Normal, layers.Size());
				}
				layers.GetLayer(layer2).Add(node9);
			}
			// Restores the excluded nodes and empties the id map, so it holds no nodes between
			// calls.
			layoutGraphHider.UnhideAll();
			nodeById.Clear();
		}

		/// <summary>
		/// When set, DelegateLayering has the component layerer hand each component to this layerer
		/// instead of to this assigner.
		/// </summary>
		internal virtual void SetCoreLayerer(zaldaNia.Layout.Hierarchic.ILayerer coreLayerer)
		{
			this.coreLayerer = coreLayerer;
		}

		internal virtual zaldaNia.Layout.Hierarchic.ILayerer GetCoreLayerer()
		{
			return coreLayerer;
		}

		/// <summary>
		/// Runs simplex on each connected component of the visible constraint graph separately,
		/// with only that component shown, and returns the largest value simplex returned.
		/// UnhideAll on the partition manager shows all components again.
		/// </summary>
		private int RankComponents(zaldaNia.Algorithms.INodeMap ranks)
		{
			zaldaNia.Algorithms.INodeMap componentMap = constraintGraph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(constraintGraph, componentMap);
			GraphPartitionManager graphPartitionManager = new GraphPartitionManager(constraintGraph, componentMap);
			int maxRank = 0;
			for (int i = 0; i < componentCount; i++)
			{
				graphPartitionManager.DisplayPartition(i);
				maxRank = System.Math.Max(maxRank, RankAssignments.Simplex(constraintGraph, ranks, edgeWeights, minLengths, long.MaxValue));
			}
			constraintGraph.DisposeNodeMap(componentMap);
			graphPartitionManager.UnhideAll();
			return maxRank;
		}

		/// <summary>
		/// Gives each single-member constraint node that has no constraint edges a rank next to one
		/// of its neighbours in the original graph. It then ties the node to that neighbour, or to
		/// topNode, with a fixed edge of length 1 and weight 1. The other nodes are ranked first
		/// with these nodes hidden, and their ranks are shifted into a range of at least
		/// targetWidth ranks.
		/// </summary>
		private void PlaceIsolatedNodes(zaldaNia.Algorithms.IEdgeMap fixedEdges, int targetWidth)
		{
			zaldaNia.Algorithms.NodeList isolated = new zaldaNia.Algorithms.NodeList();
			zaldaNia.Algorithms.INodeCursor nodeCursor = constraintGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				zaldaNia.Algorithms.NodeList members = (zaldaNia.Algorithms.NodeList)groupMembers.Get(node);
				// Sentinels and multi-member groups, such as existing layers and merged groups,
				// are never treated as isolated.
				if (node != topNode && node != bottomNode && node.Degree == 0 && members.Count == 1)
				{
					isolated.Add(node);
				}
				nodeCursor.Next();
			}
			if (isolated.IsEmpty())
			{
				return;
			}
			zaldaNia.Algorithms.Util.LayoutGraphHider layoutGraphHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(constraintGraph);
			layoutGraphHider.Hide(isolated);
			zaldaNia.Algorithms.INodeMap ranks = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			int maxRank = RankComponents(ranks);
			// For example, a targetWidth of 7 and a maxRank of 3 give a padding of 4, an array of
			// 7 ranks and a shift of 2, so the ranked nodes occupy ranks 2 to 5.
			int padding = System.Math.Max(0, targetWidth - maxRank);
			int[] rankSizes = new int[maxRank + padding];
			int shift = padding / 2;
			zaldaNia.Algorithms.INodeMap placed = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			zaldaNia.Algorithms.INodeCursor nodeCursor2 = constraintGraph.GetNodeCursor();
			while (nodeCursor2.Ok)
			{
				zaldaNia.Algorithms.Node node2 = nodeCursor2.Node;
				int rank = ranks.GetInt(node2) + shift;
				ranks.SetInt(node2, rank);
				placed.SetBool(node2, true);
				// The sentinels are pinned, topNode at 0 and bottomNode at maxRank or at least 1,
				// and they are not counted in rankSizes.
				if (topNode == node2)
				{
					ranks.SetInt(topNode, 0);
				}
				else if (bottomNode == node2)
				{
					ranks.SetInt(bottomNode, System.Math.Max(maxRank, 1));
				}
				else
				{
					rankSizes[rank]++;
				}
				nodeCursor2.Next();
			}
			layoutGraphHider.UnhideAll();
			// Each isolated node is queued with N minus the count of its already placed
			// neighbours, so a node with more placed neighbours gets a smaller value. Each
			// placement re-pushes every still-queued neighbour with one less than its IndexOf
			// value.
			INodeStack queue = new NodeIndexedQueue(constraintGraph);
			zaldaNia.Algorithms.INodeCursor nodeCursor3 = isolated.Nodes();
			while (nodeCursor3.Ok)
			{
				zaldaNia.Algorithms.Node node3 = nodeCursor3.Node;
				zaldaNia.Algorithms.NodeList members2 = (zaldaNia.Algorithms.NodeList)groupMembers.Get(node3);
				int placedNeighbors = 0;
				// Neighbours come from the first member's edges in the original graph and are
				// mapped to their groups.
				zaldaNia.Algorithms.Node original = members2.FirstNode();
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = original.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
					zaldaNia.Algorithms.Node neighbor = (zaldaNia.Algorithms.Node)representatives.Get(edge.Opposite(original));
					if (placed.GetBool(neighbor))
					{
						placedNeighbors++;
					}
					edgeCursor.Next();
				}
				queue.Assign(node3, constraintGraph.N - placedNeighbors);
				nodeCursor3.Next();
			}
			zaldaNia.Algorithms.INodeMap partners = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			while (!queue.IsReady())
			{
				zaldaNia.Algorithms.Node current = queue.Pop();
				// With no placed neighbour, the node goes to rank 0 with no partner. The first
				// placed neighbour at rank r proposes r−1 (or 0 when r is 0), replaced by r+1 if
				// that rank exists and holds fewer nodes. Later neighbours replace the choice only
				// with an adjacent rank holding strictly fewer nodes. For example, a neighbour at
				// rank 4 with 2 nodes at rank 3 and 1 at rank 5 gives rank 5. The neighbour that
				// set the final choice becomes the partner.
				int bestRank = 0;
				zaldaNia.Algorithms.Node partner = null;
				zaldaNia.Algorithms.NodeList currentMembers = (zaldaNia.Algorithms.NodeList)groupMembers.Get(current);
				zaldaNia.Algorithms.INodeCursor neighborCursor = currentMembers.FirstNode().GetNeighborCursor();
				while (neighborCursor.Ok)
				{
					zaldaNia.Algorithms.Node neighbor2 = (zaldaNia.Algorithms.Node)representatives.Get(neighborCursor.Node);
					if (placed.GetBool(neighbor2))
					{
						int neighborRank = ranks.GetInt(neighbor2);
						if (partner == null)
						{
							partner = neighbor2;
							if (neighborRank > 0)
							{
								bestRank = neighborRank - 1;
							}
							if (neighborRank + 1 < rankSizes.Length && (bestRank < 0 || rankSizes[neighborRank + 1] < rankSizes[bestRank]))
							{
								bestRank = neighborRank + 1;
							}
						}
						else
						{
							if (neighborRank > 0 && rankSizes[neighborRank - 1] < rankSizes[bestRank])
							{
								bestRank = neighborRank - 1;
								partner = neighbor2;
							}
							if (neighborRank + 1 < rankSizes.Length && rankSizes[neighborRank + 1] < rankSizes[bestRank])
							{
								bestRank = neighborRank + 1;
								partner = neighbor2;
							}
						}
					}
					neighborCursor.Next();
				}
				ranks.SetInt(current, bestRank);
				partners.Set(current, partner);
				rankSizes[bestRank]++;
				placed.SetBool(current, true);
				zaldaNia.Algorithms.Node firstMember = currentMembers.FirstNode();
				zaldaNia.Algorithms.INodeCursor neighborCursor2 = firstMember.GetNeighborCursor();
				while (neighborCursor2.Ok)
				{
					zaldaNia.Algorithms.Node neighbor3 = (zaldaNia.Algorithms.Node)representatives.Get(neighborCursor2.Node);
					if (queue.Contains(neighbor3))
					{
						queue.Push(neighbor3, queue.IndexOf(neighbor3) - 1);
					}
					neighborCursor2.Next();
				}
			}
			// A node without a partner hangs from topNode. Otherwise the edge runs from whichever
			// of the pair has the smaller rank to the other, with the partner first on ties.
			zaldaNia.Algorithms.INodeCursor nodeCursor4 = isolated.Nodes();
			while (nodeCursor4.Ok)
			{
				zaldaNia.Algorithms.Node node4 = nodeCursor4.Node;
				zaldaNia.Algorithms.Node partner2 = (zaldaNia.Algorithms.Node)partners.Get(node4);
				zaldaNia.Algorithms.Edge edge2;
				if (partner2 == null)
				{
					edge2 = constraintGraph.CreateEdge(topNode, node4);
				}
				else if (ranks.GetInt(node4) < ranks.GetInt(partner2))
				{
					edge2 = constraintGraph.CreateEdge(node4, partner2);
				}
				else
				{
					edge2 = constraintGraph.CreateEdge(partner2, node4);
				}
				fixedEdges.SetBool(edge2, true);
				minLengths.SetInt(edge2, 1);
				edgeWeights.SetInt(edge2, 1);
				nodeCursor4.Next();
			}
		}

		/// <summary>
		/// Without SameLayerCandidateDpKey data every move is allowed. Otherwise a group may not
		/// enter a layer that already holds an original-graph neighbour of any member, unless the
		/// edge to that neighbour is flagged true. For example, member A with an unflagged edge to
		/// B in layer 3 blocks layer 3 for A's whole group.
		/// </summary>
		private bool CanMoveToLayer(zaldaNia.Algorithms.NodeList members, int layer, zaldaNia.Algorithms.IDataProvider layerMap, zaldaNia.Algorithms.IDataProvider sameLayerProvider)
		{
			if (sameLayerProvider == null)
			{
				return true;
			}
			zaldaNia.Algorithms.INodeCursor nodeCursor = members.Nodes();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
					if (!sameLayerProvider.GetBool(edge) && layer == layerMap.GetInt(edge.Opposite(node)))
					{
						return false;
					}
					edgeCursor.Next();
				}
				nodeCursor.Next();
			}
			return true;
		}

		/// <summary>
		/// Fixed edges are ignored. An incoming edge from rank r with minimum length m raises the
		/// lower bound to r+m, and an outgoing edge lowers the upper bound to r−m. For example, an
		/// in-edge from rank 1 and an out-edge to rank 5, both of length 1, give [2, 4]. Without
		/// outgoing edges the upper bound stays int.MaxValue and the caller's layerCount check ends
		/// the scan.
		/// </summary>
		private int[] GetRankBounds(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.IDataProvider ranks, zaldaNia.Algorithms.IEdgeMap fixedEdges)
		{
			int minRank = 0;
			int maxRank = int.MaxValue;
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				if (!fixedEdges.GetBool(edge))
				{
					zaldaNia.Algorithms.Node opposite = edge.Opposite(node);
					int oppositeRank = ranks.GetInt(opposite);
					if (opposite == edge.Source)
					{
						minRank = System.Math.Max(minRank, oppositeRank + minLengths.GetInt(edge));
					}
					else
					{
						maxRank = System.Math.Min(maxRank, oppositeRank - minLengths.GetInt(edge));
					}
				}
				edgeCursor.Next();
			}
			return new int[2]
			{
				minRank,
				maxRank
			};
		}

		/// <summary>
		/// Sums the rank distance times the edge weight over the node's constraint edges. When the
		/// other end is an edge dummy, it uses the rank of the dummy's other target, the far end of
		/// the original edge, not the dummy's own rank. For example, rank 3 against a far end at
		/// rank 1 with weight 2 adds 4.
		/// </summary>
		private int GetEdgeCost(zaldaNia.Algorithms.Node node, int rank, zaldaNia.Algorithms.IDataProvider ranks)
		{
			int cost = 0;
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				zaldaNia.Algorithms.Node opposite = edge.Opposite(node);
				int oppositeRank;
				if (dummyEdges.Get(opposite) != null)
				{
					zaldaNia.Algorithms.Edge firstOutEdge = opposite.FirstOutEdge;
					// CreateEdgeDummy gave the dummy two out-edges, one to each end's group; the
					// one that is not the current edge leads to the far end.
					zaldaNia.Algorithms.Node target = ((firstOutEdge != edge) ? firstOutEdge.Target : opposite.LastOutEdge.Target);
					oppositeRank = ranks.GetInt(target);
				}
				else
				{
					oppositeRank = ranks.GetInt(opposite);
				}
				cost += System.Math.Abs(rank - oppositeRank) * edgeWeights.GetInt(edge);
				edgeCursor.Next();
			}
			return cost;
		}

		/// <summary>
		/// Returns at once when the constraint graph is connected. Otherwise it adds an edge
		/// between the groups of each free edge, used only for the component test, and gives every
		/// component whose first node is not topNode an edge from topNode. It then removes the
		/// temporary edges and runs PlaceIsolatedNodes. The edges from topNode stay and are not
		/// marked fixed.
		/// </summary>
		private void ConnectComponents(zaldaNia.Algorithms.EdgeList freeEdges, zaldaNia.Algorithms.IEdgeMap fixedEdges, int targetWidth, zaldaNia.Layout.LayoutGraph graph)
		{
			if (GraphChecker.IsConnected(constraintGraph))
			{
				return;
			}
			zaldaNia.Algorithms.EdgeList temporaryEdges = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = freeEdges.Edges();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				zaldaNia.Algorithms.Node source = (zaldaNia.Algorithms.Node)representatives.Get(edge.Source);
				zaldaNia.Algorithms.Node target = (zaldaNia.Algorithms.Node)representatives.Get(edge.Target);
				zaldaNia.Algorithms.Edge item = constraintGraph.CreateEdge(source, target);
				temporaryEdges.Add(item);
				edgeCursor.Next();
			}
			foreach (zaldaNia.Algorithms.NodeList component in GraphConnectivity.ConnectedComponents(constraintGraph))
			{
				zaldaNia.Algorithms.Node first = component.FirstNode();
				if (first != topNode)
				{
					constraintGraph.CreateEdge(topNode, first);
				}
			}
			zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = temporaryEdges.Edges();
			while (edgeCursor2.Ok)
			{
				constraintGraph.RemoveEdge(edgeCursor2.Edge);
				edgeCursor2.Next();
			}
			PlaceIsolatedNodes(fixedEdges, targetWidth);
		}

		/// <summary>
		/// Without the provider nothing counts as a violation. Otherwise it returns true at the
		/// first edge that has no excluded end, is not flagged true, and has both ends in one layer
		/// of layerMap.
		/// </summary>
		private bool HasSameLayerViolations(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.INodeMap layerMap, zaldaNia.Algorithms.INodeMap excluded, zaldaNia.Algorithms.IDataProvider sameLayerProvider)
		{
			if (sameLayerProvider == null)
			{
				return false;
			}
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				if ((excluded == null || (!excluded.GetBool(edge.Source) && !excluded.GetBool(edge.Target))) && (!sameLayerProvider.GetBool(edge) && layerMap.GetInt(edge.Source) == layerMap.GetInt(edge.Target)))
				{
					return true;
				}
				edgeCursor.Next();
			}
			return false;
		}

		/// <summary>
		/// Removes every edge dummy from the constraint graph. Each unflagged original edge between
		/// two different groups then becomes a fixed edge that keeps its current layer gap: from
		/// the group in the lower layer to the other, with a minimum length equal to the gap. For
		/// example, a source in layer 1 and a target in layer 4 give source to target with length
		/// 3. Edges whose ends share a layer are collected and separated below.
		/// </summary>
		private void ResolveSameLayerViolations(zaldaNia.Algorithms.INodeMap layerMap, zaldaNia.Algorithms.NodeList dummies, zaldaNia.Algorithms.IEdgeMap fixedEdges, zaldaNia.Algorithms.IDataProvider sameLayerProvider)
		{
			zaldaNia.Algorithms.EdgeList sameLayerEdges = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.INodeCursor nodeCursor = dummies.Nodes();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node dummy = nodeCursor.Node;
				constraintGraph.RemoveNode(dummy);
				zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)dummyEdges.Get(dummy);
				if (sameLayerProvider != null && !sameLayerProvider.GetBool(edge))
				{
					zaldaNia.Algorithms.Node source = (zaldaNia.Algorithms.Node)representatives.Get(edge.Source);
					zaldaNia.Algorithms.Node target = (zaldaNia.Algorithms.Node)representatives.Get(edge.Target);
					if (source != target)
					{
						int sourceLayer = layerMap.GetInt(edge.Source);
						int targetLayer = layerMap.GetInt(edge.Target);
						if (sourceLayer < targetLayer)
						{
							zaldaNia.Algorithms.Edge edge2 = constraintGraph.CreateEdge(source, target);
							fixedEdges.SetBool(edge2, true);
							minLengths.SetInt(edge2, targetLayer - sourceLayer);
							edgeWeights.SetInt(edge2, 1);
						}
						else if (targetLayer < sourceLayer)
						{
							zaldaNia.Algorithms.Edge edge3 = constraintGraph.CreateEdge(target, source);
							fixedEdges.SetBool(edge3, true);
							minLengths.SetInt(edge3, sourceLayer - targetLayer);
							edgeWeights.SetInt(edge3, 1);
						}
						else
						{
							sameLayerEdges.Add(edge);
						}
					}
				}
				nodeCursor.Next();
			}
			zaldaNia.Algorithms.IEdgeMap separatedEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = sameLayerEdges.Edges();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge4 = edgeCursor.Edge;
				separatedEdges.SetBool(edge4, true);
				zaldaNia.Algorithms.Node source2 = (zaldaNia.Algorithms.Node)representatives.Get(edge4.Source);
				zaldaNia.Algorithms.Node target2 = (zaldaNia.Algorithms.Node)representatives.Get(edge4.Target);
				// The direction is chosen by comparing two weight sums: the source group's
				// out-edges plus the target group's in-edges, against the source group's in-edges
				// plus the target group's out-edges. If the first sum is larger, the edge runs
				// target to source; otherwise, ties included, it runs source to target. For
				// example, sums of 3 and 2 give target to source.
				double downwardWeight = 0.0;
				double upwardWeight = 0.0;
				zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = source2.GetEdgeCursor();
				while (edgeCursor2.Ok)
				{
					zaldaNia.Algorithms.Edge edge5 = edgeCursor2.Edge;
					if (edge5.Source == source2)
					{
						downwardWeight += (double)edgeWeights.GetInt(edge5);
					}
					else
					{
						upwardWeight += (double)edgeWeights.GetInt(edge5);
					}
					edgeCursor2.Next();
				}
				edgeCursor2 = target2.GetEdgeCursor();
				while (edgeCursor2.Ok)
				{
					zaldaNia.Algorithms.Edge edge6 = edgeCursor2.Edge;
					if (edge6.Source == target2)
					{
						upwardWeight += (double)edgeWeights.GetInt(edge6);
					}
					else
					{
						downwardWeight += (double)edgeWeights.GetInt(edge6);
					}
					edgeCursor2.Next();
				}
				zaldaNia.Algorithms.Edge edge7;
				if (downwardWeight > upwardWeight)
				{
					edge7 = constraintGraph.CreateEdge(target2, source2);
					fixedEdges.SetBool(edge7, true);
				}
				else
				{
					edge7 = constraintGraph.CreateEdge(source2, target2);
					fixedEdges.SetBool(edge7, true);
				}
				minLengths.SetInt(edge7, 1);
				edgeWeights.SetInt(edge7, 1);
				edgeCursor.Next();
			}
			// For cycle breaking, edges marked in separatedEdges cost 1 and all others cost the
			// edge count plus one (21 for 20 edges). Every edge BreakCycles returns gets a fixed
			// reverse edge of length 1.
			int otherCost = constraintGraph.EdgeCount + 1;
			zaldaNia.Algorithms.IDataProvider costs = new HierarchicLayerAssigner.EdgeWeightAdapter(separatedEdges, 1, otherCost);
			zaldaNia.Algorithms.IEdgeCursor edgeCursor3 = zaldaNia.Layout.Hierarchic.ConstraintIncrementalLayerer.BreakCycles(constraintGraph, costs).Edges();
			while (edgeCursor3.Ok)
			{
				zaldaNia.Algorithms.Edge edge8 = edgeCursor3.Edge;
				zaldaNia.Algorithms.Edge edge9 = constraintGraph.CreateEdge(edge8.Target, edge8.Source);
				fixedEdges.SetBool(edge9, true);
				minLengths.SetInt(edge9, 1);
				edgeWeights.SetInt(edge9, 1);
				edgeCursor3.Next();
			}
		}

		/// <summary>
		/// Self-loops and edges whose ends share a group get no dummy, and every dummy's two edges
		/// are marked fixed.
		/// </summary>
		private zaldaNia.Algorithms.NodeList CreateEdgeDummies(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.EdgeList freeEdges, zaldaNia.Algorithms.IEdgeMap fixedEdges)
		{
			zaldaNia.Algorithms.NodeList dummies = new zaldaNia.Algorithms.NodeList();
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = freeEdges.Edges();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				if (!edge.SelfLoop)
				{
					zaldaNia.Algorithms.Node dummy = CreateEdgeDummy(edge);
					if (dummy != null)
					{
						dummies.Add(dummy);
						zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = dummy.GetEdgeCursor();
						while (edgeCursor2.Ok)
						{
							fixedEdges.SetBool(edgeCursor2.Edge, true);
							edgeCursor2.Next();
						}
					}
				}
				edgeCursor.Next();
			}
			return dummies;
		}

		/// <summary>
		/// A negative configured weight counts as 0, so that edge adds nothing to the ranking cost;
		/// without a provider every edge weighs 1.
		/// </summary>
		private int GetAdditionalWeight(zaldaNia.Algorithms.Edge edge)
		{
			if (additionalWeights != null)
			{
				return System.Math.Max(0, additionalWeights.GetInt(edge));
			}
			return 1;
		}

		/// <summary>
		/// The dummy gets edges to both ends' groups with minimum length 0 and the same weight w,
		/// so simplex can rank it no later than either end. At the optimum it sits at the smaller
		/// rank and the pair costs w times the rank difference, which measures the edge's span
		/// without fixing its direction. For example, ranks 2 and 5 with w 1 cost 3.
		/// </summary>
		private zaldaNia.Algorithms.Node CreateEdgeDummy(zaldaNia.Algorithms.Edge edge)
		{
			zaldaNia.Algorithms.Node source = (zaldaNia.Algorithms.Node)representatives.Get(edge.Source);
			zaldaNia.Algorithms.Node target = (zaldaNia.Algorithms.Node)representatives.Get(edge.Target);
			if (source == target)
			{
				return null;
			}
			zaldaNia.Algorithms.Node dummy = constraintGraph.CreateNode();
			dummyEdges.Set(dummy, edge);
			int weight = GetAdditionalWeight(edge);
			zaldaNia.Algorithms.Edge toSource = constraintGraph.CreateEdge(dummy, source);
			edgeWeights.SetInt(toSource, weight);
			minLengths.SetInt(toSource, 0);
			zaldaNia.Algorithms.Edge toTarget = constraintGraph.CreateEdge(dummy, target);
			edgeWeights.SetInt(toTarget, weight);
			minLengths.SetInt(toTarget, 0);
			return dummy;
		}

		/// <summary>
		/// Returns 1.0 when there is no provider, and a RedirectedGroupEdge takes the value of its
		/// associated edge.
		/// </summary>
		private static double GetDirectedness(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.Hierarchic.ILayoutDataProvider layoutDataProvider, zaldaNia.Algorithms.IDataProvider directedness)
		{
			if (directedness == null)
			{
				return 1.0;
			}
			zaldaNia.Layout.Hierarchic.IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
			if (edgeData.Type == zaldaNia.Layout.Hierarchic.EdgeDataType.RedirectedGroupEdge)
			{
				return directedness.GetDouble(edgeData.AssociatedEdge);
			}
			return directedness.GetDouble(edge);
		}

		/// <summary>
		/// Handles every original edge that touches an incremental node and has ends in different
		/// groups. Directed edges become constraint edges in their preferred direction, and edges
		/// at a sentinel group become edges away from topNode or toward bottomNode. Undirected
		/// edges become free edges, plus a directed edge of cost 0 where port sides ask for one.
		/// Cycles are then broken by cost, and the list of free edges is returned.
		/// </summary>
		private zaldaNia.Algorithms.EdgeList CreateIncrementalEdges(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IDataProvider incrementalMap, zaldaNia.Algorithms.IEdgeMap reversedEdges, zaldaNia.Layout.Hierarchic.ILayoutDataProvider layoutDataProvider)
		{
			zaldaNia.Algorithms.EdgeList freeEdges = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.IEdgeMap costs = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			double maxDirectedness = 0.0;
			zaldaNia.Algorithms.IDataProvider directedness = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayout.EdgeDirectednessDpKey);
			if (directedness != null)
			{
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					maxDirectedness = System.Math.Max(maxDirectedness, System.Math.Abs(GetDirectedness(edgeCursor.Edge, layoutDataProvider, directedness)));
					edgeCursor.Next();
				}
			}
			int portCost = 0;
			int directednessScale = 1000;
			// Edges already in the constraint graph and the sentinel edges cost the edge count
			// times 1000, at least the at most 1000 that a directed edge costs, and port-side
			// edges cost 0.
			int fixedCost = graph.EdgeCount * 1000;
			zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = constraintGraph.GetEdgeCursor();
			while (edgeCursor2.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor2.Edge;
				costs.SetInt(edge, fixedCost);
				edgeCursor2.Next();
			}
			zaldaNia.Algorithms.IEdgeMap originals = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			zaldaNia.Algorithms.IEdgeCursor edgeCursor3 = graph.GetEdgeCursor();
			while (edgeCursor3.Ok)
			{
				zaldaNia.Algorithms.Edge edge2 = edgeCursor3.Edge;
				if (incrementalMap.GetBool(edge2.Source) || incrementalMap.GetBool(edge2.Target))
				{
					// Without a provider, directedness counts as 0 here, where GetDirectedness
					// would answer 1.0.
					double edgeDirectedness = ((directedness != null) ? GetDirectedness(edge2, layoutDataProvider, directedness) : 0.0);
					zaldaNia.Algorithms.Node source = (zaldaNia.Algorithms.Node)representatives.Get(edge2.Source);
					zaldaNia.Algorithms.Node target = (zaldaNia.Algorithms.Node)representatives.Get(edge2.Target);
					if (source != target)
					{
						// An edge with one end in a sentinel group is directed away from topNode
						// or toward bottomNode whatever the sign of its directedness; with
						// directedness 0 it stays free.
						bool fromSentinel = source == topNode || target == bottomNode;
						if (fromSentinel || source == bottomNode || target == topNode)
						{
							if (edgeDirectedness == 0.0)
							{
								freeEdges.Add(edge2);
							}
							else
							{
								zaldaNia.Algorithms.Edge edge3;
								if (fromSentinel)
								{
									edge3 = constraintGraph.CreateEdge(source, target);
								}
								else
								{
									edge3 = constraintGraph.CreateEdge(target, source);
								}
								minLengths.SetInt(edge3, 1);
								edgeWeights.SetInt(edge3, 1);
								originals.Set(edge3, edge2);
								costs.SetInt(edge3, fixedCost);
							}
						}
						else if (edgeDirectedness != 0.0)
						{
							zaldaNia.Algorithms.Edge directedEdge;
							if (edgeDirectedness < 0.0)
							{
								directedEdge = constraintGraph.CreateEdge(target, source);
							}
							else
							{
								directedEdge = constraintGraph.CreateEdge(source, target);
							}
							minLengths.SetInt(directedEdge, 1);
							edgeWeights.SetInt(directedEdge, 1);
							originals.Set(directedEdge, edge2);
							// For example, directedness −0.5 with a maximum of 2 gives an edge
							// from target to source that costs the ceiling of 1000 × 0.5 / 2,
							// which is 250.
							int cost = LangSupport.TruncateToInt(System.Math.Ceiling((double)directednessScale * System.Math.Abs(edgeDirectedness) / maxDirectedness));
							costs.SetInt(directedEdge, cost);
						}
						else
						{
							zaldaNia.Layout.Hierarchic.IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge2);
							sbyte sourceSide = GetPortSide(edgeData, source: true);
							sbyte targetSide = GetPortSide(edgeData, source: false);
							zaldaNia.Algorithms.Edge edge4 = null;
							// A side of 1 on either end makes the target rank first unless the
							// other end says 0. A side of 0 on either end makes the source rank
							// first unless the other end says 1. Conflicting or missing sides add
							// no edge, and the original edge is free either way.
							if ((sourceSide == 1 && targetSide != 0) || (targetSide == 1 && sourceSide != 0))
							{
								edge4 = constraintGraph.CreateEdge(target, source);
							}
							else if ((sourceSide == 0 && targetSide != 1) || (targetSide == 0 && sourceSide != 1))
							{
								edge4 = constraintGraph.CreateEdge(source, target);
							}
							if (edge4 != null)
							{
								minLengths.SetInt(edge4, 1);
								edgeWeights.SetInt(edge4, 1);
								originals.Set(edge4, edge2);
								costs.SetInt(edge4, portCost);
							}
							freeEdges.Add(edge2);
						}
					}
				}
				edgeCursor3.Next();
			}
			// For each returned edge that is not a self-loop, a reverse edge of length 1 is added
			// and the original edge behind it is marked in reversedEdges.
			zaldaNia.Algorithms.IEdgeCursor edgeCursor4 = zaldaNia.Layout.Hierarchic.ConstraintIncrementalLayerer.BreakCycles(constraintGraph, costs).Edges();
			while (edgeCursor4.Ok)
			{
				zaldaNia.Algorithms.Edge edge5 = edgeCursor4.Edge;
				if (!edge5.SelfLoop)
				{
					zaldaNia.Algorithms.Edge edge6 = constraintGraph.CreateEdge(edge5.Target, edge5.Source);
					minLengths.SetInt(edge6, 1);
					edgeWeights.SetInt(edge6, 1);
					zaldaNia.Algorithms.Edge original = (zaldaNia.Algorithms.Edge)originals.Get(edge5);
					reversedEdges.SetBool(original, true);
				}
				edgeCursor4.Next();
			}
			return freeEdges;
		}

		/// <summary>
		/// Returns 2 for no candidates, for any candidate not at north or south, or for candidates
		/// on mixed sides. When all share one side, the test reads as (side == North) == source, so
		/// it gives 1 for all-north at the source or all-south at the target, and 0 for the other
		/// two cases.
		/// </summary>
		private static sbyte GetCandidatesSide(System.Collections.Generic.ICollection<object> candidates, bool source)
		{
			if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
			{
				sbyte side = -1;
				IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
				while (iterator.IsEnabled())
				{
					PortConstraint portConstraint = ((PortCandidate)iterator.GetValue()).ToPortConstraint();
					if (!portConstraint.AtNorth && !portConstraint.AtSouth)
					{
						return 2;
					}
					if (side != -1 && side != (sbyte)portConstraint.Side)
					{
						return 2;
					}
					side = (sbyte)portConstraint.Side;
				}
				if (side == (sbyte) PortSide.North == source)
				{
					return 1;
				}
				return 0;
			}
			return 2;
		}

		/// <summary>
		/// Uses the same code as GetCandidatesSide for a single constraint: north gives 1 at the
		/// source and 0 at the target, south gives the reverse, and null or any other side gives 2.
		/// </summary>
		private static sbyte GetConstraintSide(zaldaNia.Layout.PortConstraint portConstraint, bool source)
		{
			if (portConstraint == null)
			{
				return 2;
			}
			if (portConstraint.AtNorth)
			{
				if (!source)
				{
					return 0;
				}
				return 1;
			}
			if (portConstraint.AtSouth)
			{
				if (!source)
				{
					return 1;
				}
				return 0;
			}
			return 2;
		}

		/// <summary>
		/// A port constraint at an end takes precedence over that end's port candidates.
		/// </summary>
		private static sbyte GetPortSide(zaldaNia.Layout.Hierarchic.IEdgeData edgeData, bool source)
		{
			if (source)
			{
				zaldaNia.Layout.PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
				if (sourcePortConstraint != null)
				{
					return GetConstraintSide(sourcePortConstraint, source: true);
				}
				return GetCandidatesSide(edgeData.SourcePortCandidates, source: true);
			}
			zaldaNia.Layout.PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
			if (targetPortConstraint != null)
			{
				return GetConstraintSide(targetPortConstraint, source: false);
			}
			return GetCandidatesSide(edgeData.TargetPortCandidates, source: false);
		}

		/// <summary>
		/// Runs simplex on each connected component of the constraint graph separately. After each
		/// component it copies every visible group's rank to its non-excluded members in layerMap;
		/// nodes without a member list, such as edge dummies and row anchors, are skipped. Returns
		/// the largest value simplex returned, which the caller uses as the layer count.
		/// </summary>
		private int AssignRanks(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.INodeMap layerMap, zaldaNia.Algorithms.INodeMap rankMap, zaldaNia.Algorithms.INodeMap excluded)
		{
			zaldaNia.Algorithms.INodeMap componentMap = constraintGraph.CreateNodeMap();
			int componentCount = GraphConnectivity.ConnectedComponents(constraintGraph, componentMap);
			GraphPartitionManager graphPartitionManager = new GraphPartitionManager(constraintGraph, componentMap);
			int maxRank = 0;
			for (int i = 0; i < componentCount; i++)
			{
				graphPartitionManager.DisplayPartition(i);
				maxRank = System.Math.Max(maxRank, RankAssignments.Simplex(constraintGraph, rankMap, edgeWeights, minLengths, long.MaxValue));
				zaldaNia.Algorithms.INodeCursor nodeCursor = constraintGraph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node node = nodeCursor.Node;
					int rank = rankMap.GetInt(node);
					zaldaNia.Algorithms.NodeList members = (zaldaNia.Algorithms.NodeList)groupMembers.Get(node);
					if (members != null)
					{
						zaldaNia.Algorithms.INodeCursor nodeCursor2 = members.Nodes();
						while (nodeCursor2.Ok)
						{
							zaldaNia.Algorithms.Node member = nodeCursor2.Node;
							if (excluded == null || !excluded.GetBool(member))
							{
								layerMap.SetInt(member, rank);
							}
							nodeCursor2.Next();
						}
					}
					nodeCursor.Next();
				}
			}
			constraintGraph.DisposeNodeMap(componentMap);
			graphPartitionManager.UnhideAll();
			return maxRank;
		}

		/// <summary>
		/// If the component layerer exposes SingleComponentLayerer and a core layerer is set, that
		/// property points to the core layerer for this one call and is set back to this assigner
		/// afterwards. A MultiComponentLayerer without a core layerer runs as it is, and any other
		/// layerer is wrapped in a new MultiComponentLayerer. Returns the resulting layer count.
		/// </summary>
		private int DelegateLayering(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayers layers, zaldaNia.Layout.Hierarchic.ILayoutDataProvider layoutDataProvider)
		{
			if (componentLayerer is MultiComponentLayerer && coreLayerer != null)
			{
				((MultiComponentLayerer)componentLayerer).SingleComponentLayerer = coreLayerer;
				componentLayerer.AssignLayers(graph, layers, layoutDataProvider);
				((MultiComponentLayerer)componentLayerer).SingleComponentLayerer = this;
				return layers.Size();
			}
			if (componentLayerer is AspectRatioComponentLayerer && coreLayerer != null)
			{
				((AspectRatioComponentLayerer)componentLayerer).SingleComponentLayerer = coreLayerer;
				componentLayerer.AssignLayers(graph, layers, layoutDataProvider);
				((AspectRatioComponentLayerer)componentLayerer).SingleComponentLayerer = this;
				return layers.Size();
			}
			if (componentLayerer is MultiComponentLayerer)
			{
				componentLayerer.AssignLayers(graph, layers, layoutDataProvider);
				return layers.Size();
			}
			new MultiComponentLayerer(componentLayerer).AssignLayers(graph, layers, layoutDataProvider);
			return layers.Size();
		}

		/// <summary>
		/// Throws ArgumentException when the constraint graph contains a directed cycle.
		/// </summary>
		protected virtual void ValidateAcyclic()
		{
			if (!GraphChecker.IsAcyclic(constraintGraph))
			{
				throw new System.ArgumentException("Circular constraints detected");
			}
		}

		/// <summary>
		/// True when a partition grid exists, when any edge's directedness is 0 or below or differs
		/// from the first edge's, or when any node has a layer-constraint entry under its id (or
		/// under itself when it has no id). For example, all edges at 1.0 count as unconstrained,
		/// but one at 0.5 among them does not.
		/// </summary>
		private bool HasConstraints(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayoutDataProvider layoutDataProvider)
		{
			if (PartitionGrid.GetPartitionGrid(graph) != null)
			{
				return true;
			}
			zaldaNia.Algorithms.IDataProvider directedness = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayout.EdgeDirectednessDpKey);
			if (directedness != null && graph.EdgeCount > 0)
			{
				double firstDirectedness = GetDirectedness(graph.FirstEdge, layoutDataProvider, directedness);
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					double edgeDirectedness = GetDirectedness(edgeCursor.Edge, layoutDataProvider, directedness);
					if (edgeDirectedness <= 0.0 || edgeDirectedness != firstDirectedness)
					{
						return true;
					}
					edgeCursor.Next();
				}
			}
			if (layerConstraints == null)
			{
				return false;
			}
			zaldaNia.Algorithms.IDataProvider idProvider = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
			zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				object key = ((idProvider == null || idProvider.Get(node) == null) ? node : idProvider.Get(node));
				if (layerConstraints.Get(key) != null)
				{
					return true;
				}
				nodeCursor.Next();
			}
			return false;
		}

		/// <summary>
		/// Decides which groups must merge for two groups to share a rank. If a path of constraint
		/// edges leads from one to the other, the path is returned only when its total minimum
		/// length is 0 or less; a longer path forbids the merge and gives null. With no path in
		/// either direction, the pair itself is returned. For example, lengths 0 and 0 along a path
		/// allow the merge, while 0 and 1 do not.
		/// </summary>
		private zaldaNia.Algorithms.NodeList FindSameLayerPath(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second)
		{
			if (first == null || second == null || first == second)
			{
				return null;
			}
			zaldaNia.Algorithms.NodeList path = new zaldaNia.Algorithms.NodeList();
			int forwardLength = LongestPath(constraintGraph, first, second, minLengths, path);
			if (!path.IsEmpty())
			{
				if (forwardLength <= 0)
				{
					return path;
				}
				return null;
			}
			int backwardLength = LongestPath(constraintGraph, second, first, minLengths, path);
			if (!path.IsEmpty())
			{
				if (backwardLength <= 0)
				{
					return path;
				}
				return null;
			}
			path.Add(first);
			path.Add(second);
			return path;
		}

		/// <summary>
		/// Walks nodes in topological order from source, keeping the longest known distance and a
		/// predecessor for each node. Reaching target unreached gives 0 and an empty path; reaching
		/// it reached rebuilds the path from the predecessors and returns its length. Node indices
		/// must lie below graph.N, since both arrays are sized by it.
		/// </summary>
		private static int LongestPath(Graph graph, Node source, Node target, IDataProvider lengths, NodeList path)
		{
			path.Clear();
			int[] distances = new int[graph.N];
			ArrayUtilities.FillInts(distances, -1);
			distances[source.Index] = 0;
			Node[] predecessors = new Node[graph.N];
			INodeCursor nodeCursor = NodeOrders.Topological(graph).Nodes();
			while (nodeCursor.Ok && nodeCursor.Node != source)
			{
				nodeCursor.Next();
			}
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				if (distances[node.Index] < 0)
				{
					if (node == target)
					{
						return 0;
					}
				}
				else
				{
					if (node == target)
					{
						for (Node pathNode = target; pathNode != null; pathNode = predecessors[pathNode.Index])
						{
							path.AddFirst(pathNode);
						}
						return distances[node.Index];
					}
					for (IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null); outEdgeCursor.Ok; outEdgeCursor.Next())
					{
						Edge edge = outEdgeCursor.Edge;
						int index = edge.Target.Index;
						if (predecessors[index] == null || distances[node.Index] + lengths.GetInt(edge) > distances[index])
						{
							predecessors[index] = node;
							distances[index] = distances[node.Index] + lengths.GetInt(edge);
						}
					}
				}
				nodeCursor.Next();
			}
			return 0;
		}

		/// <summary>
		/// Builds the constraint graph for a constrained run. It creates the sentinels and row
		/// anchors and ties each group to its row range. Constraint kinds 2 and −2 move groups into
		/// topNode or bottomNode, kinds −1 and 1 add ordering edges, and kind 0 merges groups.
		/// </summary>
		private void BuildConstraintGraph(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IDataProvider nodeKinds, zaldaNia.Algorithms.IDataProvider layerEdges)
		{
			zaldaNia.Algorithms.IDataProvider idProvider = graph.GetDataProvider(zaldaNia.Layout.LayoutKeys.NodeIdDpKey);
			topNode = constraintGraph.CreateNode();
			groupMembers.Set(topNode, new zaldaNia.Algorithms.NodeList());
			bottomNode = constraintGraph.CreateNode();
			groupMembers.Set(bottomNode, new zaldaNia.Algorithms.NodeList());
			PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
			zaldaNia.Algorithms.Node[] rowAnchors;
			int rowCount;
			// For example, 3 rows give the anchors topNode, a1, a2 and bottomNode, chained by
			// three edges of length 1 and weight 0.
			if (partitionGrid != null && partitionGrid.GetRowsInternal().Count > 1)
			{
				rowCount = partitionGrid.GetRowsInternal().Count;
				rowAnchors = new zaldaNia.Algorithms.Node[rowCount + 1];
				rowAnchors[0] = topNode;
				rowAnchors[rowCount] = bottomNode;
				for (int i = 1; i < rowCount; i++)
				{
					rowAnchors[i] = constraintGraph.CreateNode();
					zaldaNia.Algorithms.Edge edge = constraintGraph.CreateEdge(rowAnchors[i - 1], rowAnchors[i]);
					minLengths.SetInt(edge, 1);
					edgeWeights.SetInt(edge, 0);
				}
				zaldaNia.Algorithms.Edge edge2 = constraintGraph.CreateEdge(rowAnchors[rowCount - 1], rowAnchors[rowCount]);
				minLengths.SetInt(edge2, 1);
				edgeWeights.SetInt(edge2, 0);
			}
			else
			{
				rowAnchors = new zaldaNia.Algorithms.Node[2]
				{
					topNode,
					bottomNode
				};
				// Without rows, top and bottom are joined by a length-0 edge, so both may share a
				// rank.
				zaldaNia.Algorithms.Edge edge3 = constraintGraph.CreateEdge(rowAnchors[0], rowAnchors[1]);
				minLengths.SetInt(edge3, 0);
				edgeWeights.SetInt(edge3, 0);
				rowCount = 1;
			}
			zaldaNia.Algorithms.YList sameLayerCandidates = new zaldaNia.Algorithms.YList();
			zaldaNia.Algorithms.YList relativeCandidates = new zaldaNia.Algorithms.YList();
			zaldaNia.Algorithms.INodeMap minRows = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				int kind = nodeKinds.GetInt(node);
				zaldaNia.Algorithms.Node representative = GetRepresentative(node);
				// Row edges keep each group between the anchors of its first and last row, at
				// length 0 against a sentinel and 1 against an inner anchor. Their weight 0 means
				// they never add cost. For example, a node in row 1 of 3 gets edges from a1 and to
				// a2, both of length 1.
				RowRange range = RowRange.GetRowRange(node, graph);
				minRows.SetInt(representative, range.GetMin());
				zaldaNia.Algorithms.Node rowTop = rowAnchors[range.GetMin()];
				if (rowTop != representative)
				{
					zaldaNia.Algorithms.Edge edge4 = constraintGraph.CreateEdge(rowTop, representative);
					int topLength;
					if (range.GetMin() == 0)
					{
						topLength = 0;
					}
					else
					{
						topLength = 1;
					}
					minLengths.SetInt(edge4, topLength);
					edgeWeights.SetInt(edge4, 0);
				}
				zaldaNia.Algorithms.Node rowBottom = rowAnchors[range.GetMax() + 1];
				if (rowBottom != representative)
				{
					zaldaNia.Algorithms.Edge edge5 = constraintGraph.CreateEdge(representative, rowBottom);
					int bottomLength;
					if (range.GetMax() == rowAnchors.Length - 2)
					{
						bottomLength = 0;
					}
					else
					{
						bottomLength = 1;
					}
					minLengths.SetInt(edge5, bottomLength);
					edgeWeights.SetInt(edge5, 0);
				}
				LayerConstraint topConstraint = null;
				LayerConstraint bottomConstraint = null;
				// Constraint lists and subjects use the node's id when it has one, matching the
				// keys used in nodeById.
				object key = ((idProvider != null && idProvider.Get(node) != null) ? idProvider.Get(node) : node);
				if (layerConstraints != null)
				{
					zaldaNia.Algorithms.YList constraints = (zaldaNia.Algorithms.YList)layerConstraints.Get(key);
					if (constraints != null)
					{
						zaldaNia.Algorithms.ICursor cursor = constraints.Cursor();
						while (cursor.Ok)
						{
							object current = cursor.Current;
							if (current is LayerConstraint)
							{
								LayerConstraint constraint = (LayerConstraint)current;
								zaldaNia.Algorithms.Node other = (zaldaNia.Algorithms.Node)nodeById[constraint.Subject()];
								int otherKind = nodeKinds.GetInt(other);
								RowRange otherRange = RowRange.GetRowRange(other, graph);
								switch (constraint.Kind())
								{
								// Kind −2 applies only to nodes of kind 0, 3 or 4 whose row range
								// reaches the last row; the highest priority wins, and the earlier
								// one wins ties.
								case -2:
									if (kind != 0 && kind != 3 && kind != 4)
									{
										break;
									}
									if (range.GetMax() != rowCount - 1)
									{
										break;
									}
									if (bottomConstraint == null)
									{
										bottomConstraint = constraint;
									}
									else if (!(bottomConstraint.Priority >= constraint.Priority))
									{
										bottomConstraint = constraint;
									}
									break;
								// Recorded only when one of the two nodes has kind 0 and the
								// subject's first row is not after this node's last row.
								case -1:
									if (otherKind == 0 || kind == 0)
									{
										if (!(otherRange.GetMin() > range.GetMax()))
										{
											relativeCandidates.Add(new HierarchicLayerAssigner.LayerCandidate(node, constraint));
										}
									}
									break;
								// Recorded only when one side has kind 0 and the two row ranges
								// overlap; for example, rows 0–1 and 1–2 overlap at row 1.
								case 0:
									if (otherKind == 0 || kind == 0)
									{
										int overlapStart = System.Math.Max(range.GetMin(), otherRange.GetMin());
										int overlapEnd = System.Math.Min(range.GetMax(), otherRange.GetMax());
										if (!(overlapStart > overlapEnd))
										{
											sameLayerCandidates.Add(new HierarchicLayerAssigner.LayerCandidate(node, constraint));
										}
									}
									break;
								case 1:
									if (otherKind == 0 || kind == 0)
									{
										if (!(otherRange.GetMin() > range.GetMax()))
										{
											relativeCandidates.Add(new HierarchicLayerAssigner.LayerCandidate(node, constraint));
										}
									}
									break;
								// Kind 2 applies to nodes of kind 0, 2 or 4 whose range starts at
								// row 0; the highest priority wins, and the earlier one wins ties.
								case 2:
									if ((kind == 0 || kind == 2 || kind == 4) && range.GetMin() == 0 && (topConstraint == null || topConstraint.Priority < constraint.Priority))
									{
										topConstraint = constraint;
									}
									break;
								}
							}
							cursor.Next();
						}
						// A representative that is already a sentinel is not moved. When both a
						// top and a bottom constraint apply, the one with the higher priority
						// wins, and a tie goes to the bottom.
						if (representative != topNode && representative != bottomNode)
						{
							zaldaNia.Algorithms.NodeList members = (zaldaNia.Algorithms.NodeList)groupMembers.Get(representative);
							zaldaNia.Algorithms.Node sentinel = null;
							if (topConstraint != null && bottomConstraint != null)
							{
								if (topConstraint.Priority > bottomConstraint.Priority)
								{
									zaldaNia.Algorithms.NodeList topMembers = (zaldaNia.Algorithms.NodeList)groupMembers.Get(topNode);
									if (members != null)
									{
										zaldaNia.Algorithms.INodeCursor nodeCursor2 = members.Nodes();
										while (nodeCursor2.Ok)
										{
											zaldaNia.Algorithms.Node member = nodeCursor2.Node;
											topMembers.Add(member);
											representatives.Set(member, topNode);
											nodeCursor2.Next();
										}
									}
									sentinel = topNode;
								}
								else
								{
									zaldaNia.Algorithms.NodeList bottomMembers = (zaldaNia.Algorithms.NodeList)groupMembers.Get(bottomNode);
									if (members != null)
									{
										zaldaNia.Algorithms.INodeCursor nodeCursor3 = members.Nodes();
										while (nodeCursor3.Ok)
										{
											zaldaNia.Algorithms.Node member2 = nodeCursor3.Node;
											bottomMembers.Add(member2);
											representatives.Set(member2, bottomNode);
											nodeCursor3.Next();
										}
									}
									sentinel = bottomNode;
								}
							}
							else if (topConstraint != null)
							{
								zaldaNia.Algorithms.NodeList topMembers2 = (zaldaNia.Algorithms.NodeList)groupMembers.Get(topNode);
								if (members != null)
								{
									zaldaNia.Algorithms.INodeCursor nodeCursor4 = members.Nodes();
									while (nodeCursor4.Ok)
									{
										zaldaNia.Algorithms.Node member3 = nodeCursor4.Node;
										topMembers2.Add(member3);
										representatives.Set(member3, topNode);
										nodeCursor4.Next();
									}
								}
								sentinel = topNode;
							}
							else if (bottomConstraint != null)
							{
								zaldaNia.Algorithms.NodeList bottomMembers2 = (zaldaNia.Algorithms.NodeList)groupMembers.Get(bottomNode);
								if (members != null)
								{
									zaldaNia.Algorithms.INodeCursor nodeCursor5 = members.Nodes();
									while (nodeCursor5.Ok)
									{
										zaldaNia.Algorithms.Node member4 = nodeCursor5.Node;
										bottomMembers2.Add(member4);
										representatives.Set(member4, bottomNode);
										nodeCursor5.Next();
									}
								}
								sentinel = bottomNode;
							}
							if (sentinel != null)
							{
								// For a node from an existing layer, the group is that layer's
								// anchor, so its layer-chain edges are moved onto the sentinel to
								// keep the chain whole before the anchor is removed.
								if (kind != 0)
								{
									zaldaNia.Algorithms.IEdgeCursor edgeCursor = representative.GetEdgeCursor();
									while (edgeCursor.Ok)
									{
										zaldaNia.Algorithms.Edge edge6 = edgeCursor.Edge;
										if (layerEdges.GetBool(edge6))
										{
											zaldaNia.Algorithms.Node newSource = ((edge6.Source == representative) ? sentinel : edge6.Source);
											zaldaNia.Algorithms.Node newTarget = ((edge6.Source == representative) ? edge6.Target : sentinel);
											constraintGraph.ChangeEdge(edge6, newSource, newTarget);
										}
										edgeCursor.Next();
									}
								}
								constraintGraph.RemoveNode(representative);
							}
						}
					}
				}
				nodeCursor.Next();
			}
			// Each relative constraint adds an edge between two different groups: from the
			// candidate to the subject for side −1, and the reverse for side 1. All other
			// constraint edges then get a priority above any constraint's, so cycle breaking is
			// driven by these priorities.
			if (!relativeCandidates.IsEmpty())
			{
				zaldaNia.Algorithms.IEdgeMap priorities = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
				int maxPriority = 1;
				zaldaNia.Algorithms.ICursor cursor2 = relativeCandidates.Cursor();
				while (cursor2.Ok)
				{
					HierarchicLayerAssigner.LayerCandidate candidate = (HierarchicLayerAssigner.LayerCandidate)cursor2.Current;
					zaldaNia.Algorithms.Node candidateRepresentative = GetRepresentative(candidate.node);
					zaldaNia.Algorithms.Node subject = (zaldaNia.Algorithms.Node)nodeById[candidate.constraint.Subject()];
					zaldaNia.Algorithms.Node subjectRepresentative = GetRepresentative(subject);
					if (candidateRepresentative != subjectRepresentative && subjectRepresentative != null)
					{
						zaldaNia.Algorithms.Edge edge7 = null;
						if (candidate.GetSide() == -1)
						{
							edge7 = constraintGraph.CreateEdge(candidateRepresentative, subjectRepresentative);
						}
						else if (candidate.GetSide() == 1)
						{
							edge7 = constraintGraph.CreateEdge(subjectRepresentative, candidateRepresentative);
						}
						if (edge7 != null)
						{
							priorities.SetInt(edge7, candidate.GetPriority());
							maxPriority = System.Math.Max(maxPriority, candidate.GetPriority());
							int rowDistance = System.Math.Abs(minRows.GetInt(candidateRepresentative) - minRows.GetInt(subjectRepresentative));
							// The minimum length is Index() plus the distance between the two
							// groups' first rows, and the weight is Offset().
							minLengths.SetInt(edge7, candidate.constraint.Index() + rowDistance);
							edgeWeights.SetInt(edge7, candidate.constraint.Offset());
						}
					}
					cursor2.Next();
				}
				// For example, a highest constraint priority of 5 and 20 constraint edges give
				// every unprioritized edge 105.
				maxPriority *= constraintGraph.EdgeCount + 1;
				zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = constraintGraph.GetEdgeCursor();
				while (edgeCursor2.Ok)
				{
					zaldaNia.Algorithms.Edge edge8 = edgeCursor2.Edge;
					if (priorities.GetInt(edge8) == 0)
					{
						priorities.SetInt(edge8, maxPriority);
					}
					edgeCursor2.Next();
				}
				// Its returned edge list is not used here.
				zaldaNia.Layout.Hierarchic.ConstraintIncrementalLayerer.BreakCycles(constraintGraph, priorities);
			}
			// Handled by descending priority. Each node FindSameLayerPath returns, other than the
			// candidate's group, is merged into that group, and cycles are broken again after each
			// merge.
			if (!sameLayerCandidates.IsEmpty())
			{
				sameLayerCandidates.Sort(new HierarchicLayerAssigner.EdgePriorityComparer());
				zaldaNia.Algorithms.ICursor cursor3 = sameLayerCandidates.Cursor();
				while (cursor3.Ok)
				{
					HierarchicLayerAssigner.LayerCandidate candidate2 = (HierarchicLayerAssigner.LayerCandidate)cursor3.Current;
					zaldaNia.Algorithms.Node candidateRepresentative2 = GetRepresentative(candidate2.node);
					zaldaNia.Algorithms.Node subject2 = (zaldaNia.Algorithms.Node)nodeById[candidate2.constraint.Subject()];
					zaldaNia.Algorithms.Node subjectRepresentative2 = GetRepresentative(subject2);
					zaldaNia.Algorithms.NodeList path = FindSameLayerPath(candidateRepresentative2, subjectRepresentative2);
					if (path != null)
					{
						zaldaNia.Algorithms.INodeCursor nodeCursor6 = path.Nodes();
						while (nodeCursor6.Ok)
						{
							if (nodeCursor6.Node != candidateRepresentative2)
							{
								MergeNodes(candidateRepresentative2, nodeCursor6.Node);
							}
							nodeCursor6.Next();
						}
						zaldaNia.Layout.Hierarchic.ConstraintIncrementalLayerer.BreakCycles(constraintGraph, null);
					}
					cursor3.Next();
				}
			}
		}

		/// <summary>
		/// Moves every edge of merged onto target, so edges between the two become self-loops, and
		/// adds merged's members to target's group. If merged was a sentinel, target takes that
		/// role, and merged is then removed. The edge lists are copied before the walks because
		/// ChangeEdge alters merged's adjacency.
		/// </summary>
		private void MergeNodes(zaldaNia.Algorithms.Node target, zaldaNia.Algorithms.Node merged)
		{
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = new zaldaNia.Algorithms.EdgeList(merged.GetOutEdgeCursor(null)).Edges();
			while (edgeCursor.Ok)
			{
				constraintGraph.ChangeEdge(edgeCursor.Edge, target, edgeCursor.Edge.Target);
				edgeCursor.Next();
			}
			edgeCursor = new zaldaNia.Algorithms.EdgeList(merged.GetInEdgeCursor(null)).Edges();
			while (edgeCursor.Ok)
			{
				constraintGraph.ChangeEdge(edgeCursor.Edge, edgeCursor.Edge.Source, target);
				edgeCursor.Next();
			}
			zaldaNia.Algorithms.NodeList targetMembers = (zaldaNia.Algorithms.NodeList)groupMembers.Get(target);
			zaldaNia.Algorithms.NodeList mergedMembers = (zaldaNia.Algorithms.NodeList)groupMembers.Get(merged);
			if (targetMembers != null && mergedMembers != null)
			{
				zaldaNia.Algorithms.INodeCursor nodeCursor = mergedMembers.Nodes();
				while (nodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node member = nodeCursor.Node;
					targetMembers.Add(member);
					representatives.Set(member, target);
					nodeCursor.Next();
				}
			}
			if (merged == bottomNode)
			{
				bottomNode = target;
			}
			if (merged == topNode)
			{
				topNode = target;
			}
			constraintGraph.RemoveNode(merged);
		}

		/// <summary>
		/// Returns the node's group, creating a one-member group the first time it is asked for; a
		/// null node gives null.
		/// </summary>
		private zaldaNia.Algorithms.Node GetRepresentative(zaldaNia.Algorithms.Node node)
		{
			if (node == null)
			{
				return null;
			}
			zaldaNia.Algorithms.Node representative = (zaldaNia.Algorithms.Node)representatives.Get(node);
			if (representative == null)
			{
				representative = constraintGraph.CreateNode();
				representatives.Set(node, representative);
				zaldaNia.Algorithms.NodeList members = new zaldaNia.Algorithms.NodeList();
				members.Add(node);
				groupMembers.Set(representative, members);
			}
			return representative;
		}

		/// <summary>
		/// The marker for an integer edge to use as an additional edge weight function.
		/// </summary>
		/// <seealso cref="F:zaldaNia.Layout.Hierarchic.HierarchicLayout.EdgeDirectednessDpKey" />
		internal static readonly zaldaNia.Algorithms.EdgeDpKey<int> AdditionalEdgeWeightDpKey = new zaldaNia.Algorithms.EdgeDpKey<int>(typeof(HierarchicLayerAssigner), "AdditionalEdgeWeightDpKey");

		/// <summary>
		/// Edges flagged true may join two nodes of one layer. HasSameLayerViolations,
		/// CanMoveToLayer and ResolveSameLayerViolations act only on unflagged edges.
		/// </summary>
		internal static readonly zaldaNia.Algorithms.EdgeDpKey<bool> SameLayerCandidateDpKey = new zaldaNia.Algorithms.EdgeDpKey<bool>(typeof(HierarchicLayerAssigner), "SameLayerCandidateDpKey");

		/// <summary>
		/// Yields every node of the graph `copies` times in shuffled order. Toggle marks the node
		/// returned last, so its later copies are passed over. GetValue calls IsEnabled first and
		/// throws once nothing is left.
		/// </summary>
		private class NodeSkipIterator
			: IToggleable
		{
			internal NodeSkipIterator(zaldaNia.Layout.LayoutGraph graph, int copies)
			{
				zaldaNia.Algorithms.NodeList nodeList = new zaldaNia.Algorithms.NodeList();
				zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node item = nodeCursor.Node;
					for (int i = 0; i < copies; i++)
					{
						nodeList.Add(item);
					}
					nodeCursor.Next();
				}
				RandomSampler sampler = new RandomSampler((long)nodeList.Count);
				nodes = nodeList.ToNodeArray();
				sampler.Shuffle(nodes);
				// Indexed by node Index, so one flag covers all copies of a node.
				skipped = new bool[graph.NodeCount];
			}

			public virtual object GetValue()
			{
				if (!IsEnabled())
				{
					throw new System.InvalidOperationException();
				}
				return nodes[position++];
			}

			/// <summary>
			/// Throws before the first GetValue, since no node has been returned yet.
			/// </summary>
			public virtual void Toggle()
			{
				if (position == 0)
				{
					throw new System.InvalidOperationException();
				}
				zaldaNia.Algorithms.Node last = nodes[position - 1];
				skipped[last.Index] = true;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool IsEnabled()
			{
				// Moves the position past skipped entries, so a true result always leaves position
				// on a node to return.
				while (position < nodes.Length)
				{
					zaldaNia.Algorithms.Node current = nodes[position];
					if (skipped[current.Index])
					{
						position++;
						continue;
					}
					return true;
				}
				return false;
			}

			private readonly zaldaNia.Algorithms.Node[] nodes;

			private bool[] skipped;

			private int position;
		}

		/// <summary>
		/// Answers markedValue for edges true in marked and defaultValue for all others.
		/// </summary>
		private sealed class EdgeWeightAdapter : DataProviderAdapter
		{
			public EdgeWeightAdapter(zaldaNia.Algorithms.IEdgeMap marked, int markedValue, int defaultValue)
			{
				this.marked = marked;
				this.markedValue = markedValue;
				this.defaultValue = defaultValue;
			}

			public override int GetInt(object dataHolder)
			{
				if (marked.GetBool(dataHolder))
				{
					return markedValue;
				}
				return defaultValue;
			}

			private readonly zaldaNia.Algorithms.IEdgeMap marked;

			private readonly int markedValue;

			private readonly int defaultValue;
		}

		/// <summary>
		/// Pairs the node in whose constraint list the constraint was found with that constraint;
		/// GetSide is the constraint's Kind(), so it is −1 or 1 for relative candidates.
		/// </summary>
		private class LayerCandidate
		{
			internal zaldaNia.Algorithms.Node node;

			internal LayerConstraint constraint;

			internal LayerCandidate(zaldaNia.Algorithms.Node node, LayerConstraint constraint)
			{
				this.node = node;
				this.constraint = constraint;
			}

			internal virtual sbyte GetSide()
			{
				return constraint.Kind();
			}

			internal virtual int GetPriority()
			{
				return constraint.Priority;
			}
		}

		/// <summary>
		/// Sorts candidates by descending priority, and equal priorities compare as 0.
		/// </summary>
		private sealed class EdgePriorityComparer : IComparer<object>
		{
			public int Compare(object edge1, object edge2)
			{
				LayerCandidate first = (LayerCandidate)edge1;
				LayerCandidate second = (LayerCandidate)edge2;
				if (first.GetPriority() > second.GetPriority())
				{
					return -1;
				}
				if (first.GetPriority() < second.GetPriority())
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Group that the top constraints move nodes into. BuildConstraintGraph creates it,
		/// MergeNodes may replace it, and it is null until the first constrained run.
		/// </summary>
		private zaldaNia.Algorithms.Node topNode;

		/// <summary>
		/// Group that the bottom constraints move nodes into, set and replaced the same way as
		/// topNode.
		/// </summary>
		private zaldaNia.Algorithms.Node bottomNode;

		private zaldaNia.Algorithms.INodeMap excludedNodes;

		/// <summary>
		/// Optional layerer that DelegateLayering installs in the component layerer for one call.
		/// </summary>
		private zaldaNia.Layout.Hierarchic.ILayerer coreLayerer;

		/// <summary>
		/// Layerer used when no constraint graph is needed; see DelegateLayering.
		/// </summary>
		private readonly zaldaNia.Layout.Hierarchic.ILayerer componentLayerer;

		/// <summary>
		/// Per-call provider of constraint lists keyed by node id, or null when none are given.
		/// </summary>
		private zaldaNia.Algorithms.IDataProvider layerConstraints;

		/// <summary>
		/// Per-call lookup from id, or from the node when it has no id, to node; cleared at the end
		/// of a constrained run.
		/// </summary>
		private HashMap nodeById;

		/// <summary>
		/// Rebuilt by each constrained call; its nodes are groups of original nodes, sentinels, row
		/// anchors and edge dummies.
		/// </summary>
		private zaldaNia.Layout.LayoutGraph constraintGraph;

		/// <summary>
		/// Simplex weights keyed by constraint edges; GetEdgeCost and the direction test in
		/// ResolveSameLayerViolations also read them.
		/// </summary>
		private zaldaNia.Algorithms.IEdgeMap edgeWeights;

		/// <summary>
		/// Minimum rank distance for each constraint edge, used by simplex, GetRankBounds and
		/// LongestPath.
		/// </summary>
		private zaldaNia.Algorithms.IEdgeMap minLengths;

		/// <summary>
		/// Maps a constraint node to its original members; edge dummies and inner row anchors have
		/// no entry.
		/// </summary>
		private zaldaNia.Algorithms.INodeMap groupMembers;

		/// <summary>
		/// Maps each original node to its current group; merges and sentinel moves rewrite it.
		/// </summary>
		private zaldaNia.Algorithms.INodeMap representatives;

		private zaldaNia.Algorithms.IDataProvider additionalWeights;

		/// <summary>
		/// Maps each edge dummy to the original edge it stands for.
		/// </summary>
		private zaldaNia.Algorithms.INodeMap dummyEdges;

		/// <summary>
		/// Read only for targetWidth; a larger ratio gives a smaller target width.
		/// </summary>
		private double widthRatio = 1.0;
	}
}
