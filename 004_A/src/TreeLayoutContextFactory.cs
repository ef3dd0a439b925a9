/*
 * Builds a TreeLayoutContext only when some node has a compact node placer processor, and installs
 * node placers on those processors. CreateContext inserts dummy nodes that group the non-assistant
 * children of assistant parents, then gives every node an integer kind. It passes the compact
 * subtree roots and both maps to NodePlacementBuilder and assigns placers from the stored kinds.
 * Last, it removes the dummies and reattaches their children to the original parent. The
 * dummyNodes list links insertion to removal and is cleared after each removal.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;

internal class TreeLayoutContextFactory {
	private const int MinLeafChildCount = 4;

	private readonly NodeList dummyNodes;

	private readonly TreeLayout treeLayout;

	internal TreeLayoutContextFactory(TreeLayout layout) {
		dummyNodes = new NodeList();
		treeLayout = layout;
	}

	/// <summary>
	/// Returns null when no node has a compact placer. Dummies must exist before kinds are
	/// assigned, because the dummy flag selects kinds 4 and 5; removal waits until placers are
	/// assigned from the context's kinds.
	/// </summary>
	internal virtual TreeLayoutContext CreateContext(LayoutGraph layoutGraph) {
		if (!ContainsCompactPlacer(layoutGraph)) {
			return null;
		}
		NodeList nodeList = GetCompactSubtreeRoots(layoutGraph);
		INodeMap nodeMap = Maps.CreateHashedNodeMap();
		InsertAssistantDummies(layoutGraph, nodeMap);
		INodeMap nodeMap2 = Maps.CreateHashedNodeMap();
		AssignNodeKinds(layoutGraph, nodeMap2, nodeMap);
		TreeLayoutContext result = new NodePlacementBuilder().BuildLayout(layoutGraph, nodeList, nodeMap, nodeMap2, treeLayout);
		AssignNodePlacers(layoutGraph, result);
		RemoveDummyNodes(layoutGraph);
		return result;
	}

	internal virtual void DisposeContext(TreeLayoutContext context, LayoutGraph layoutGraph) {
		if (context != null) {
			context.Cleanup();
		}
	}

	private bool HasCompactPlacer(Node node) {
		return treeLayout.GetCompactNodePlacerProcessor(node) != null;
	}

	private bool ContainsCompactPlacer(Graph graph) {
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			if (HasCompactPlacer(nodeCursor.Node)) {
				return true;
			}
			nodeCursor.Next();
		}
		return false;
	}

	/// <summary>
	/// Gathers every node reachable from the root with a stack walk and reverses that order. It
	/// keeps each node that has a compact placer and either no parent or a parent without one.
	/// Example: a root without a placer, child A with one and grandchild B with one yield only A.
	/// </summary>
	private NodeList GetCompactSubtreeRoots(LayoutGraph layoutGraph) {
		NodeList nodeList = new NodeList();
		Node root = Trees.GetRoot(layoutGraph);
		NodeList nodeList2 = new NodeList();
		NodeList nodeList3 = new NodeList(root);
		while (!nodeList3.IsEmpty()) {
			Node node = nodeList3.PopNode();
			nodeList2.Add(node);
			nodeList3.AddAll(node.GetSuccessorCursor());
		}
		nodeList2.Reverse();
		INodeCursor nodeCursor = nodeList2.Nodes();
		while (nodeCursor.Ok) {
			Node node2 = nodeCursor.Node;
			// Each non-root tree node has one parent, so the first predecessor is that parent.
			Node node3 = ((node2.InDegree != 0) ? node2.GetPredecessorCursor().Node : null);
			if (HasCompactPlacer(node2) && (node3 == null || !HasCompactPlacer(node3))) {
				nodeList.Add(node2);
			}
			nodeCursor.Next();
		}
		return nodeList;
	}

	/// <summary>
	/// For each unflagged node with a compact placer, stores a strategy memento if the provider
	/// accepts data and sets a placer on the node's processor. A stored memento of 3 is kept for
	/// kinds 0 and 1; otherwise the node's kind is stored.
	/// </summary>
	private void AssignNodePlacers(LayoutGraph layoutGraph, TreeLayoutContext context) {
		IDataAcceptor dataAcceptor = null;
		IDataProvider dataProvider = layoutGraph.GetDataProvider(CompactNodePlacer.StrategyMementoDpKey);
		if (dataProvider is IDataAcceptor) {
			dataAcceptor = (IDataAcceptor)dataProvider;
		}
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			if (!context.HasFlag(node) && HasCompactPlacer(node)) {
				int num = context.GetNodeKind(node);
				CompactNodePlacer.StrategyHolder memento = ((dataProvider != null) ? ((CompactNodePlacer.StrategyHolder)dataProvider.Get(node)) : null);
				bool reuseStrategy = memento != null && memento.Value == 3 && (num == 1 || num == 0);
				if (dataAcceptor != null) {
					dataAcceptor.Set(node, new CompactNodePlacer.StrategyHolder((!reuseStrategy) ? num : 3));
				}
				CompactNodePlacer.CompactNodePlacerProcessor processor = treeLayout.GetCompactNodePlacerProcessor(node);
				// Kind 4 gets an AssistantNodePlacer spaced by the larger of the compact placer's
				// two distances. Its first flagged child, if any, supplies the kind for the child
				// placer built by a new CompactNodePlacer.
				if (num == 4) {
					AssistantNodePlacer assistantNodePlacer = new AssistantNodePlacer();
					double spacing = Math.Max(processor.GetCompactNodePlacer().HorizontalDistance, processor.GetCompactNodePlacer().VerticalDistance);
					assistantNodePlacer.Spacing = spacing;
					processor.SetNodePlacer(assistantNodePlacer);
					Node node2 = null;
					INodeCursor successorCursor = node.GetSuccessorCursor();
					while (successorCursor.Ok) {
						Node node3 = successorCursor.Node;
						if (context.HasFlag(node3)) {
							node2 = node3;
							break;
						}
						successorCursor.Next();
					}
					if (node2 != null) {
						CompactNodePlacer compactNodePlacer = new CompactNodePlacer();
						int compactNodePlacerStrategy = context.GetNodeKind(node2);
						INodePlacer childNodePlacer = compactNodePlacer.CreateNodePlacer(node2, compactNodePlacerStrategy, reuseStrategy);
						assistantNodePlacer.ChildNodePlacer = childNodePlacer;
					}
				}
				else {
					INodePlacer compactNodePlacer2 = processor.GetCompactNodePlacer().CreateNodePlacer(node, num, reuseStrategy);
					processor.SetNodePlacer(compactNodePlacer2);
				}
			}
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// Moves each dummy's outgoing edges to the dummy's single parent before deleting it; the next
	/// edge is read first because ChangeEdge takes the current edge off the dummy's list.
	/// </summary>
	private void RemoveDummyNodes(LayoutGraph layoutGraph) {
		if (!dummyNodes.IsEmpty()) {
			INodeCursor nodeCursor = dummyNodes.Nodes();
			while (nodeCursor.Ok) {
				Node node = nodeCursor.Node;
				Node source = node.FirstInEdge.Source;
				Edge edge2;
				for (Edge edge = node.FirstOutEdge; edge != null; edge = edge2) {
					edge2 = edge.NextOutEdge;
					layoutGraph.ChangeEdge(edge, source, edge.Target);
				}
				layoutGraph.RemoveNode(node);
				nodeCursor.Next();
			}
			dummyNodes.Clear();
		}
	}

	/// <summary>
	/// A root is never an assistant, and a missing provider means there are no assistants.
	/// </summary>
	private static bool IsAssistant(Node node, IDataProvider assistantProvider) {
		if (assistantProvider != null && node.InDegree != 0) {
			return assistantProvider.GetBool(node);
		}
		return false;
	}

	/// <summary>
	/// For each parent with an assistant child, a 1x1 dummy takes over all of its non-assistant
	/// children and is linked under the parent. The parent's assistant children are marked handled
	/// so siblings do not add a second dummy. A dummy left without children is deleted; kept ones
	/// are flagged in dummyMap.
	/// </summary>
	private void InsertAssistantDummies(LayoutGraph layoutGraph, INodeMap dummyMap) {
		IDataProvider dataProvider = layoutGraph.GetDataProvider(AssistantNodePlacer.AssistantNodeDpKey);
		if (dataProvider == null) {
			return;
		}
		IObjectSet handled = new HashSet();
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			if (IsAssistant(node, dataProvider) && CollectionExtensions.TryAdd<object>(handled, node)) {
				Node node2 = node.FirstInEdge.Source;
				Node node3 = layoutGraph.CreateNode();
				layoutGraph.SetSize(node3, 1.0, 1.0);
				Edge edge2;
				// The next edge is saved before ChangeEdge moves the current one off the parent's
				// list.
				for (Edge edge = node2.FirstOutEdge; edge != null; edge = edge2) {
					edge2 = edge.NextOutEdge;
					Node target = edge.Target;
					if (dataProvider.GetBool(target)) {
						handled.TryAdd(target);
					} else {
						layoutGraph.ChangeEdge(edge, node3, target);
					}
				}
				if (node3.OutDegree > 0) {
					layoutGraph.CreateEdge(node2, node3);
					dummyNodes.Add(node3);
					dummyMap.SetBool(node3, true);
				} else {
					layoutGraph.RemoveNode(node3);
				}
			}
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// Counts direct children with no outgoing edges; a leaf itself gives 0.
	/// </summary>
	internal static int CountLeafChildren(Node node) {
		if (node.OutDegree == 0) {
			return 0;
		}
		int num = 0;
		INodeCursor successorCursor = node.GetSuccessorCursor();
		while (successorCursor.Ok) {
			if (successorCursor.Node.OutDegree == 0) {
				num++;
			}
			successorCursor.Next();
		}
		return num;
	}

	/// <summary>
	/// Kinds are tested in order: 1 for a parent of an assistant, then 3 for a single child. Nodes
	/// whose children are all leaves, at least 4 of them, get 5 if dummy and 2 otherwise. Other
	/// dummies get 4 and the rest 0. Example: a non-dummy with 5 leaf children gets 2.
	/// </summary>
	private void AssignNodeKinds(LayoutGraph layoutGraph, INodeMap kindMap, IDataProvider dummyProvider) {
		IDataProvider dataProvider = layoutGraph.GetDataProvider(AssistantNodePlacer.AssistantNodeDpKey);
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			if (HasAssistantChild(node, dataProvider)) {
				kindMap.SetInt(node, 1);
			} else if (node.OutDegree == 1) {
				kindMap.SetInt(node, 3);
			} else {
				int num = CountLeafChildren(node);
				if (num == node.OutDegree && num >= 4) {
					if (dummyProvider.GetBool(node)) {
						kindMap.SetInt(node, 5);
					} else {
						kindMap.SetInt(node, 2);
					}
				} else if (dummyProvider.GetBool(node)) {
					kindMap.SetInt(node, 4);
				} else {
					kindMap.SetInt(node, 0);
				}
			}
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// Without a provider no node has an assistant child.
	/// </summary>
	private static bool HasAssistantChild(Node node, IDataProvider assistantProvider) {
		if (assistantProvider == null) {
			return false;
		}
		INodeCursor successorCursor = node.GetSuccessorCursor();
		while (successorCursor.Ok) {
			if (IsAssistant(successorCursor.Node, assistantProvider)) {
				return true;
			}
			successorCursor.Next();
		}
		return false;
	}
}
