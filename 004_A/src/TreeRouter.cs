/*
 * Pulls tree-shaped parts out of a graph before an orthogonal layout runs, then routes them back
 * into the computed orthogonal shape. CanLayout finds either one tree covering the whole graph or
 * several subtrees hanging off root nodes. It records each as a SubtreeInfo in the hidden-elements
 * list and hides every node except the roots. IsTreeShape may then attach a bridge node to each
 * root. ApplyLayout unhides the subtrees into the shape graph and embedding, adding branch nodes
 * where a node has several children and connector edges between neighbouring siblings. The
 * expected call order is CanLayout, IsTreeShape, ApplyLayout, PrepareEdges (which folds the branch
 * nodes back into real edge paths), then ResetGraph.
 */
using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;

internal class TreeRouter : TreeLayoutBase
{
	/// <summary>
	/// Two nodes on the same tree level that were visited one after the other; RouteWholeTree
	/// stores these pairs and joins them with connector edges only after its traversal ends.
	/// </summary>
	private class NodePair
	{
		internal zaldaNia.Algorithms.Node FirstNode;

		internal zaldaNia.Algorithms.Node SecondNode;

		internal NodePair(zaldaNia.Algorithms.Node firstNode, zaldaNia.Algorithms.Node secondNode)
		{
			FirstNode = firstNode;
			SecondNode = secondNode;
		}
	}

	/// <summary>
	/// Bookkeeping for one detected tree: what to hide and unhide, which edges point toward the
	/// root, and which temporary nodes must be removed in PrepareEdges.
	/// </summary>
	private class SubtreeInfo
	{
		/// <summary>
		/// The node that stays visible while the rest of the tree is hidden; every traversal here
		/// starts from it.
		/// </summary>
		internal zaldaNia.Algorithms.Node Root;

		/// <summary>
		/// In subtree mode this excludes the root (see CollectSubtree); in whole-tree mode it holds
		/// every graph node, including the root.
		/// </summary>
		internal NodeList Nodes;

		/// <summary>
		/// One edge per reached node, in breadth-first order from the root.
		/// </summary>
		internal EdgeList Edges;

		/// <summary>
		/// Tree edges whose direction points toward the root. Traversals reach these from their
		/// target side, through in-edges, instead of through out-edges.
		/// </summary>
		internal IObjectSet ReversedEdges;

		/// <summary>
		/// Branch nodes made by CreateBranchNode while routing; RemoveBranchNodes merges their
		/// paths into the child edges and deletes them.
		/// </summary>
		internal NodeList CreatedNodes;

		/// <summary>
		/// Extra node joined to Root by IsTreeShape; stays null unless TreeOrientation is 4 in
		/// subtree mode.
		/// </summary>
		internal zaldaNia.Algorithms.Node BridgeNode;

		public SubtreeInfo(zaldaNia.Algorithms.Node root, NodeList nodes, EdgeList edges)
		{
			Root = root;
			Nodes = nodes;
			Edges = edges;
		}
	}

	/// <summary>
	/// Tolerance used when checking whether two path points share a Y coordinate.
	/// </summary>
	private const double Epsilon = 1E-06;

	/// <summary>
	/// Turned into a routing direction by DirectionFromOrientation in whole-tree mode.
	/// </summary>
	private readonly sbyte orientation;

	/// <summary>
	/// May be null; when set, it receives the set of subtree roots after detection.
	/// </summary>
	private readonly ChainContractor chainContractor;

	/// <summary>
	/// Both are set by ApplyLayout and read by every routing helper, so those helpers must only run
	/// after ApplyLayout.
	/// </summary>
	private OrthogonalShapeGraph shapeGraph;

	private PlanarizedEmbedding embedding;

	/// <summary>
	/// Sibling connector edges made by ConnectSiblings; ResetGraph removes them from the graph.
	/// </summary>
	private EdgeList connectorEdges;

	/// <summary>
	/// Gathers the child edges of every node with two or more children, across all subtrees.
	/// </summary>
	private EdgeList branchEdges;

	public TreeRouter(sbyte orientation, ChainContractor chainContractor)
	{
		this.orientation = orientation;
		this.chainContractor = chainContractor;
	}

	/// <summary>
	/// Unhides everything, then hides each non-root subtree node again, so that only the roots of
	/// the recorded trees stay in the graph. Does nothing when no subtrees were recorded.
	/// </summary>
	public override void PrepareLayout(LayoutGraph graph)
	{
		System.Collections.Generic.IList<object> list = GetHiddenElements();
		if (list == null || CollectionExtensions.IsEmptyCollection(list))
		{
			return;
		}
		LayoutGraphHider layoutGraphHider = GetGraphHider();
		layoutGraphHider.UnhideAll();
		IToggleable iterator = CollectionExtensions.AsIterator(list);
		while (iterator.IsEnabled())
		{
			SubtreeInfo subtree = (SubtreeInfo)iterator.GetValue();
			INodeCursor nodes = subtree.Nodes.Nodes();
			while (nodes.Ok)
			{
				zaldaNia.Algorithms.Node node = nodes.Node;
				if (node != subtree.Root)
				{
					layoutGraphHider.Hide(node);
				}
				nodes.Next();
			}
		}
	}

	/// <summary>
	/// One-shot detection: the IsMirrored flag makes a second call throw. Every path returns false;
	/// the results are the hider, the hidden-elements list and the reversed edges left behind.
	/// </summary>
	public override bool CanLayout(LayoutGraph graph)
	{
		if (IsMirrored)
		{
			throw new InvalidOperationException("Must not run tree detection multiple times.");
		}
		IsMirrored = true;
		// Graphs smaller than MinimumGroupSize are skipped before the hider and subtree list are
		// created, so GetHiddenElements stays unset for them.
		if (graph.NodeCount < MinimumGroupSize)
		{
			return false;
		}
		ObjectArrayList trees = null;
		// For a chain candidate, EdgesReversed is cleared and trees stays null, so the code falls
		// through to an empty subtree list.
		if (IsChainCandidate(graph.GetNodeCursor(), graph.GetDataProvider(OrthogonalLayout.EdgeDirectednessDpKey)))
		{
			EdgesReversed = false;
		}
		else
		{
			trees = PrepareTrees(graph);
		}
		LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
		SetGraphHider(layoutGraphHider);
		ObjectArrayList subtrees = new ObjectArrayList();
		SetHiddenElements(subtrees);
		// Whole-graph tree: a single SubtreeInfo covers every node and edge, and the edges from
		// Trees.DirectTree are reversed in the graph and recorded.
		if (EdgesReversed)
		{
			SubtreeInfo wholeTree = new SubtreeInfo(Trees.GetRoot(graph), new NodeList(graph.GetNodeCursor()), new EdgeList(graph.GetEdgeCursor()));
			subtrees.Add(wholeTree);
			EdgeList edgeList = Trees.DirectTree(graph, wholeTree.Root);
			HashSet reversedEdges = new HashSet();
			IEdgeCursor edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok)
			{
				graph.ReverseEdge(edgeCursor.Edge);
				reversedEdges.TryAdd(edgeCursor.Edge);
				edgeCursor.Next();
			}
			wholeTree.ReversedEdges = reversedEdges;
			// Branch edges must be collected after ReversedEdges is set, because
			// CollectBranchEdges reads it to know which way each edge runs.
			CollectBranchEdges(wholeTree);
			PrepareLayout(graph);
			return false;
		}
		if (trees != null && !trees.IsEmpty())
		{
			HashSet roots = null;
			if (chainContractor != null)
			{
				roots = new HashSet();
			}
			// Subtree mode: hiding everything and then unhiding one tree's nodes keeps
			// CollectSubtree's breadth-first walk inside that tree.
			layoutGraphHider.HideAll();
			for (int i = 0; i < trees.Count; i++)
			{
				NodeList nodeList = (NodeList)trees[i];
				// The first node of each detected tree list is taken as its root.
				zaldaNia.Algorithms.Node node = nodeList.FirstNode();
				if (roots != null)
				{
					roots.TryAdd(node);
				}
				layoutGraphHider.UnhideNodes(nodeList, true);
				SubtreeInfo subtree = CollectSubtree(node);
				subtrees.Add(subtree);
				layoutGraphHider.HideAll();
				// The visible graph is rebuilt from the collected edges alone, so
				// GetConnectedEdges for the root only sees this subtree.
				LayoutGraphHider.UnhideSubgraph(graph, subtree.Edges.Edges());
				subtree.ReversedEdges = new HashSet(GetConnectedEdges(graph, subtree.Root));
				CollectBranchEdges(subtree);
				layoutGraphHider.HideAll();
			}
			// Leaves only the roots visible for the core layout.
			PrepareLayout(graph);
			if (chainContractor != null)
			{
				chainContractor.SetExcludedEdges(roots);
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Breadth-first walk that moves away from the root: it follows out-edges that are not reversed
	/// and in-edges that are. When a node has two or more child edges, all of them are spliced into
	/// branchEdges; a root with three children adds three edges.
	/// </summary>
	private void CollectBranchEdges(SubtreeInfo subtree)
	{
		if (branchEdges == null)
		{
			branchEdges = new EdgeList();
		}
		IObjectSet reversedEdges = subtree.ReversedEdges;
		NodeList nodeList = new NodeList(subtree.Root);
		while (!nodeList.IsEmpty())
		{
			zaldaNia.Algorithms.Node node = nodeList.PopNode();
			EdgeList edgeList = new EdgeList();
			IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
			zaldaNia.Algorithms.Edge edge;
			while (outEdgeCursor.Ok)
			{
				edge = outEdgeCursor.Edge;
				if (!reversedEdges.Contains(edge))
				{
					edgeList.Add(edge);
					nodeList.Add(edge.Opposite(node));
				}
				outEdgeCursor.Next();
			}
			IEdgeCursor inEdgeCursor = node.GetInEdgeCursor(null);
			while (inEdgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge2 = inEdgeCursor.Edge;
				if (reversedEdges.Contains(edge2))
				{
					edgeList.Add(edge2);
					nodeList.Add(edge2.Opposite(node));
				}
				inEdgeCursor.Next();
			}
			// A node with only one child adds nothing, because that edge needs no branching.
			if (edgeList.Count > 1)
			{
				branchEdges.Splice(edgeList);
			}
		}
	}

	/// <summary>
	/// Runs detection first if it has not run yet. In subtree mode with TreeOrientation 4, each
	/// root gets a new bridge node joined by an edge from the root. RouteSubtrees later uses that
	/// edge as the subtree's attachment edge and then deletes the bridge node. Always returns
	/// false.
	/// </summary>
	public override bool IsTreeShape(LayoutGraph graph)
	{
		if (!IsMirrored)
		{
			CanLayout(graph);
		}
		if (!EdgesReversed && TreeOrientation == 4)
		{
			if (GetHiddenElements() != null && !CollectionExtensions.IsEmptyCollection(GetHiddenElements()))
			{
				IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
				while (iterator.IsEnabled())
				{
					SubtreeInfo subtree = (SubtreeInfo)iterator.GetValue();
					zaldaNia.Algorithms.Node node = graph.CreateNode();
					graph.CreateEdge(subtree.Root, node);
					subtree.BridgeNode = node;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The bridge node of each recorded subtree, or an empty list when nothing was recorded.
	/// Entries are null for subtrees that got no bridge.
	/// </summary>
	public override System.Collections.Generic.ICollection<object> LayoutItems
	{
		get
		{
			if (GetHiddenElements() != null && !CollectionExtensions.IsEmptyCollection(GetHiddenElements()))
			{
				ObjectArrayList bridgeNodes = new ObjectArrayList();
				IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
				while (iterator.IsEnabled())
				{
					bridgeNodes.Add(((SubtreeInfo)iterator.GetValue()).BridgeNode);
				}
				return bridgeNodes;
			}
			return ListUtilities.EmptyList;
		}
	}

	/// <summary>
	/// The roots of all recorded subtrees as a set, or null when nothing was recorded.
	/// </summary>
	public virtual IObjectSet RootNodes
	{
		get
		{
			if (GetHiddenElements() != null && !CollectionExtensions.IsEmptyCollection(GetHiddenElements()))
			{
				HashSet roots = new HashSet();
				IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
				while (iterator.IsEnabled())
				{
					roots.TryAdd(((SubtreeInfo)iterator.GetValue()).Root);
				}
				return roots;
			}
			return null;
		}
	}

	internal virtual EdgeList GetBranchEdges()
	{
		return branchEdges;
	}

	/// <summary>The branch edges, under the name OrthogonalStageLayout uses.</summary>
	internal virtual EdgeList GetTreeEdges() => GetBranchEdges();

	/// <summary>
	/// Keeps the shape graph and embedding for the helpers. Uses subtree routing unless the
	/// whole-tree case was detected or the graph has no edges.
	/// </summary>
	public override void ApplyLayout(LayoutGraph graph, OrthogonalShapeGraph orthogonalShapeGraph, PlanarizedEmbedding planarEmbedding)
	{
		shapeGraph = orthogonalShapeGraph;
		embedding = planarEmbedding;
		if (GetHiddenElements() != null && !CollectionExtensions.IsEmptyCollection(GetHiddenElements()))
		{
			if (!EdgesReversed && graph.EdgeCount != 0)
			{
				RouteSubtrees(graph);
			}
			else
			{
				RouteWholeTree(graph);
			}
		}
	}

	/// <summary>
	/// For each subtree this picks the edge at the root that the subtree attaches to, unhides its
	/// nodes, and routes them into the face of that edge. It then sets angles at the root, the
	/// subtree nodes and the new branch nodes, and retraces the faces.
	/// </summary>
	private void RouteSubtrees(LayoutGraph graph)
	{
		IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
		while (iterator.IsEnabled())
		{
			SubtreeInfo subtree = (SubtreeInfo)iterator.GetValue();
			zaldaNia.Algorithms.Node root = subtree.Root;
			zaldaNia.Algorithms.Node bridgeNode = subtree.BridgeNode;
			zaldaNia.Algorithms.Edge edge;
			// One-element arrays act as out parameters for SelectOutEdge's direction and straight
			// flag.
			OrthogonalDirection[] directions = new OrthogonalDirection[1];
			bool[] straightFlags = new bool[1];
			if (bridgeNode == null)
			{
				edge = SelectOutEdge(root, shapeGraph, embedding, directions, straightFlags);
			}
			else
			{
				// With a bridge node, its single in-edge from the root is the attachment edge, and
				// its direction in the shape graph gives the routing direction.
				edge = bridgeNode.FirstInEdge;
				directions[0] = shapeGraph.GetEdgeDirectionSymbol(edge);
			}
			OrthogonalDirection direction = directions[0];
			zaldaNia.Algorithms.Edge outerEdge = null;
			// Finds an outer-face edge that does not touch the bridge node, so the outer face can
			// be found again after the bridge is removed and the faces are retraced.
			if (embedding.CountFaces() > 1)
			{
				IEdgeCursor edgeCursor = embedding.OuterFace().GetEdgeCursor();
				outerEdge = edgeCursor.Edge;
				while (outerEdge.Source == bridgeNode || outerEdge.Target == bridgeNode)
				{
					edgeCursor.Next();
					outerEdge = edgeCursor.Edge;
				}
			}
			GetGraphHider().UnhideNodes(subtree.Nodes, true);
			RouteSubtree(graph, subtree, edge, direction, straightFlags[0]);
			if (bridgeNode != null)
			{
				graph.RemoveNode(bridgeNode);
			}
			// With no bridge, a bent attachment and angle 4 at the attachment edge, every root
			// edge of the subtree gets angle 0 (for reversed edges, their dual edge). Otherwise
			// the angles at the root are reassigned.
			if (bridgeNode == null && !straightFlags[0] && shapeGraph.GetEdgeAngle(edge) == 4)
			{
				IObjectSet reversedEdges = subtree.ReversedEdges;
				IEdgeCursor edgeCursor2 = subtree.Edges.Edges();
				while (edgeCursor2.Ok)
				{
					zaldaNia.Algorithms.Edge edge3 = edgeCursor2.Edge;
					if (edge3.Source == root)
					{
						shapeGraph.SetEdgeAngle(edge3, 0);
					}
					else if (reversedEdges.Contains(edge3) && shapeGraph.GetDualEdge(edge3).Source == root)
					{
						shapeGraph.SetEdgeAngle(shapeGraph.GetDualEdge(edge3), 0);
					}
					edgeCursor2.Next();
				}
			}
			else
			{
				shapeGraph.AssignAngles(root);
			}
			INodeCursor nodes = subtree.Nodes.Nodes();
			while (nodes.Ok)
			{
				shapeGraph.AssignAngles(nodes.Node);
				nodes.Next();
			}
			INodeCursor nodes2 = subtree.CreatedNodes.Nodes();
			while (nodes2.Ok)
			{
				shapeGraph.AssignAngles(nodes2.Node);
				nodes2.Next();
			}
			// Faces change once subtree edges and branch nodes are in place, so they are traced
			// again before the outer face is reset.
			embedding.TraceFaces();
			if (outerEdge != null)
			{
				embedding.OuterFace(embedding.GetFace(outerEdge));
			}
			else
			{
				// If only one face existed before routing, the outer face becomes the face that
				// GetBend returns from the face cursor.
				embedding.OuterFace(embedding.GetFaceCursor().GetBend());
			}
		}
	}

	/// <summary>
	/// Levels start at 1 for the root and rise by one per tree step; branch nodes share their
	/// parent's level. Only out-edges are checked, so a node at level 3 returns its first out-edge
	/// to a level-2 node, or null if there is none.
	/// </summary>
	private static zaldaNia.Algorithms.Edge FindParentEdge(zaldaNia.Algorithms.Node node, INodeMap levels)
	{
		int level = levels.GetInt(node);
		IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
		while (outEdgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge = outEdgeCursor.Edge;
			if (levels.GetInt(edge.Target) == level - 1)
			{
				return edge;
			}
			outEdgeCursor.Next();
		}
		return null;
	}

	/// <summary>
	/// Routes a tree that spans the whole graph. It seeds the embedding with one root edge, then
	/// walks the tree breadth first. Along the way it inserts child edges into the outer face, adds
	/// a branch node under each node with several children, and orders each node's child edges
	/// against its edge to the parent. Sibling connectors are added after the walk.
	/// </summary>
	private void RouteWholeTree(LayoutGraph graph)
	{
		SubtreeInfo subtree = (SubtreeInfo)GetHiddenElements()[0];
		zaldaNia.Algorithms.Node root = subtree.Root;
		IObjectSet reversedEdges = subtree.ReversedEdges;
		IDataProvider dataProvider = graph.GetDataProvider(OrthogonalLayout.EdgeLayoutDescriptorDpKey);
		IEdgeMap edgeLayouts = EdgeWeights;
		zaldaNia.Algorithms.Edge edge = null;
		IEdgeCursor edgeCursor = subtree.Edges.Edges();
		while (edgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge2 = edgeCursor.Edge;
			// The first tree edge that leaves the root in tree direction: either an out-edge that
			// is not reversed, or a reversed in-edge.
			if ((edge2.Source == root && !reversedEdges.Contains(edge2)) || (edge2.Target == root && reversedEdges.Contains(edge2)))
			{
				edge = edge2;
				break;
			}
			edgeCursor.Next();
		}
		if (edge == null)
		{
			throw new InvalidOperationException("Did not find any tree edge at root node");
		}
		// Only the child end of that edge and the edge itself are unhidden, so the embedding
		// starts from this one edge and its mirror.
		if (reversedEdges.Contains(edge))
		{
			GetGraphHider().UnhideNode(edge.Source, false);
		}
		else
		{
			GetGraphHider().UnhideNode(edge.Target, false);
		}
		GetGraphHider().UnhideEdge(edge);
		embedding.MarkAsOriginal(edge);
		embedding.CreateMirrorEdge(edge);
		embedding.TraceFaces();
		embedding.OuterFace(embedding.GetFace(edge));
		GetGraphHider().UnhideAll();
		// Remembers an outer-face edge so the outer face can be restored after the final retrace.
		zaldaNia.Algorithms.Edge edge3 = embedding.OuterFace().GetEdgeCursor().Edge;
		INodeMap levels = shapeGraph.GetGraph().CreateNodeMap();
		levels.SetInt(root, 1);
		zaldaNia.Algorithms.Node previousNode = null;
		subtree.CreatedNodes = new NodeList();
		// A hash set of the tree edges gives fast membership checks for telling tree edges from
		// mirror and connector edges.
		HashSet treeEdges = new HashSet(subtree.Edges);
		NodeList nodeList = new NodeList(root);
		ObjectArrayList siblingPairs = new ObjectArrayList();
		OrthogonalDirection direction = DirectionFromOrientation(orientation);
		while (!nodeList.IsEmpty())
		{
			zaldaNia.Algorithms.Node node2 = nodeList.PopNode();
			EdgeList edgeList = new EdgeList();
			zaldaNia.Algorithms.Edge parentEdge = null;
			// Children sit one level below node2; branch nodes are given node2's own level.
			int childLevel = levels.GetInt(node2) + 1;
			IEdgeCursor outEdgeCursor = node2.GetOutEdgeCursor(null);
			while (outEdgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge5 = outEdgeCursor.Edge;
				zaldaNia.Algorithms.Node node3 = edge5.Target;
				if (treeEdges.Contains(edge5))
				{
					if (!reversedEdges.Contains(edge5))
					{
						edgeList.Add(edge5);
						nodeList.AddLast(node3);
						levels.SetInt(node3, childLevel);
					}
				}
				else if (node2 != root && levels.GetInt(node3) == levels.GetInt(node2) - 1)
				{
					// A non-tree edge to a node exactly one level up is node2's link back toward
					// its parent or the parent's branch node. Finding two such edges means the
					// structure is not a tree, so the method throws.
					if (parentEdge != null)
					{
						throw new InvalidOperationException("Multiple edges to parent in tree graph!");
					}
					parentEdge = edge5;
				}
				outEdgeCursor.Next();
			}
			IEdgeCursor inEdgeCursor = node2.GetInEdgeCursor(null);
			while (inEdgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge6 = inEdgeCursor.Edge;
				zaldaNia.Algorithms.Node node4 = edge6.Source;
				if (treeEdges.Contains(edge6))
				{
					if (reversedEdges.Contains(edge6))
					{
						edgeList.Add(edge6);
						nodeList.AddLast(node4);
						levels.SetInt(node4, childLevel);
					}
				}
				else if (node2 != root && levels.GetInt(node4) == levels.GetInt(node2) - 1)
				{
					if (parentEdge != null)
					{
						throw new InvalidOperationException("Multiple edges to parent in tree graph!");
					}
					parentEdge = edge6;
				}
				inEdgeCursor.Next();
			}
			if (!edgeList.IsEmpty())
			{
				IEdgeCursor edgeCursor2 = edgeList.Edges();
				while (edgeCursor2.Ok)
				{
					zaldaNia.Algorithms.Edge edge7 = edgeCursor2.Edge;
					zaldaNia.Algorithms.Node node5 = edge7.Opposite(node2);
					// The seed edge is already in the embedding; every other child edge is
					// inserted into the outer face at its child end.
					if (edge7 != edge)
					{
						embedding.MarkAsOriginal(edge7);
						embedding.AssignEdgeToFace(edge7, node5, embedding.OuterFace());
					}
					// previousNode is not reset between parents, so two neighbouring nodes at the
					// same level in breadth-first order are paired even when they are cousins.
					if (previousNode != null && levels.GetInt(previousNode) == childLevel)
					{
						siblingPairs.Add(new NodePair(previousNode, node5));
					}
					previousNode = node5;
					edgeCursor2.Next();
				}
				// With one child the child edge itself is ordered against the parent edge; with
				// several, the branch node's in-edge takes its place.
				zaldaNia.Algorithms.Edge orderEdge = edgeList.FirstEdge();
				if (edgeList.Count > 1)
				{
					// Each child edge and its linked embedding edge are reattached to the branch
					// node, keeping their original direction.
					zaldaNia.Algorithms.Node branchNode = CreateBranchNode(graph, node2, subtree, null, direction, true);
					zaldaNia.Algorithms.Edge firstInEdge = branchNode.FirstInEdge;
					orderEdge = firstInEdge;
					levels.SetInt(branchNode, childLevel - 1);
					double maxSegmentLength = 0.0;
					IEdgeCursor edgeCursor3 = edgeList.Edges();
					while (edgeCursor3.Ok)
					{
						zaldaNia.Algorithms.Edge edge8 = edgeCursor3.Edge;
						zaldaNia.Algorithms.Node node7 = edge8.Opposite(node2);
						bool reversed = reversedEdges.Contains(edge8);
						if (!reversed)
						{
							graph.ChangeEdge(edge8, branchNode, node7);
							graph.ChangeEdge(embedding.GetLinkedEdge(edge8), node7, branchNode);
						}
						else
						{
							graph.ChangeEdge(edge8, node7, branchNode);
							graph.ChangeEdge(embedding.GetLinkedEdge(edge8), branchNode, node7);
						}
						EdgeLayoutDescriptor edgeLayoutDescriptor = GetEdgeLayout(dataProvider, edge8);
						EdgeLayoutDescriptor edgeLayoutDescriptor2 = edgeLayoutDescriptor.CreateCopy();
						if (!reversed)
						{
							// The child edge's minimum segment at the branch end is set to zero,
							// and the largest original minimum moves to the branch in-edge. With
							// minimums of 10, 20 and 15, each child gets 0 and the branch edge
							// gets 20.
							edgeLayoutDescriptor2.MinimumFirstSegmentLength = 0.0;
							maxSegmentLength = System.Math.Max(maxSegmentLength, edgeLayoutDescriptor.MinimumFirstSegmentLength);
						}
						else
						{
							edgeLayoutDescriptor2.MinimumLastSegmentLength = 0.0;
							maxSegmentLength = System.Math.Max(maxSegmentLength, edgeLayoutDescriptor.MinimumLastSegmentLength);
						}
						edgeLayouts.Set(edge8, edgeLayoutDescriptor2);
						edgeCursor3.Next();
					}
					EdgeLayoutDescriptor edgeLayoutDescriptor3 = DefaultEdgeLayout.CreateCopy();
					edgeLayoutDescriptor3.MinimumFirstSegmentLength = maxSegmentLength;
					edgeLayouts.Set(firstInEdge, edgeLayoutDescriptor3);
				}
				AssignBranchShapes(subtree, edgeList, direction, true, null);
				if (parentEdge != null)
				{
					OrderOutEdges(node2, parentEdge, orderEdge, false);
				}
			}
		}
		// Connectors are added only now, because ConnectSiblings needs both nodes' parent edges
		// and levels to exist already.
		IToggleable iterator = siblingPairs.GetIterator();
		while (iterator.IsEnabled())
		{
			NodePair pair = (NodePair)iterator.GetValue();
			ConnectSiblings(pair.FirstNode, pair.SecondNode, levels, direction);
		}
		embedding.TraceFaces();
		embedding.OuterFace(embedding.GetFace(edge3));
		INodeCursor nodes = subtree.Nodes.Nodes();
		while (nodes.Ok)
		{
			zaldaNia.Algorithms.Node node8 = nodes.Node;
			// At the root every out-edge gets angle 0, except the first, which gets angle 4.
			if (node8 == root)
			{
				IEdgeCursor outEdgeCursor2 = node8.GetOutEdgeCursor(null);
				while (outEdgeCursor2.Ok)
				{
					zaldaNia.Algorithms.Edge edge9 = outEdgeCursor2.Edge;
					shapeGraph.SetEdgeAngle(edge9, 0);
					outEdgeCursor2.Next();
				}
				shapeGraph.SetEdgeAngle(node8.FirstOutEdge, 4);
			}
			else
			{
				shapeGraph.AssignAngles(node8);
			}
			nodes.Next();
		}
		INodeCursor nodes2 = subtree.CreatedNodes.Nodes();
		while (nodes2.Ok)
		{
			shapeGraph.AssignAngles(nodes2.Node);
			nodes2.Next();
		}
		// The level map belongs to the shape graph's graph and must be disposed there.
		shapeGraph.GetGraph().DisposeNodeMap(levels);
	}

	/// <summary>
	/// Gives each edge in one child group a shape that bends toward the middle. With an odd count
	/// the middle edge goes straight; edges before the halfway index get "&gt;_" and later ones get
	/// "&lt;_", all rotated by direction. For 3 edges: middle 1 and half 2, so the shapes are
	/// "&gt;_", "_", "&lt;_". For 4 edges: middle -1 and half 2, so the shapes are "&gt;_",
	/// "&gt;_", "&lt;_", "&lt;_".
	/// </summary>
	private void AssignBranchShapes(SubtreeInfo subtree, EdgeList edges, OrthogonalDirection direction, bool straight, zaldaNia.Algorithms.Edge rootEdge)
	{
		if (edges.IsEmpty())
		{
			return;
		}
		int middle = -1;
		if (edges.Count % 2 != 0)
		{
			middle = (edges.Count - 1) / 2;
		}
		zaldaNia.Algorithms.Node root = subtree.Root;
		int half = ((middle != -1) ? (middle + 1) : ((edges.Count + 1) / 2));
		int index = 0;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			// Shapes are set on the dual of a reversed edge, so each shape is stored on the edge
			// that runs in tree direction.
			if (subtree.ReversedEdges.Contains(edge))
			{
				edge = shapeGraph.GetDualEdge(edge);
			}
			// Edges leaving the root are ordered against the attachment edge and copy the bridge
			// edge's shape if there is one. Otherwise they are straight or shaped "_<_".
			if (rootEdge != null && edge.Source == root)
			{
				OrderOutEdges(root, edge, rootEdge, false);
				if (subtree.BridgeNode != null)
				{
					shapeGraph.SetEdgeShape(edge, shapeGraph.GetEdgeShape(subtree.BridgeNode.FirstInEdge));
				}
				else if (straight)
				{
					shapeGraph.SetEdgeShapeChar(edge, RotateSymbol('_', direction));
				}
				else
				{
					shapeGraph.SetEdgeShape(edge, RotateShape("_<_", direction));
				}
			}
			else if (index == middle)
			{
				shapeGraph.SetEdgeShapeChar(edge, RotateSymbol('_', direction));
			}
			else if (index < half)
			{
				shapeGraph.SetEdgeShape(edge, RotateShape(">_", direction));
			}
			else
			{
				shapeGraph.SetEdgeShape(edge, RotateShape("<_", direction));
			}
			// Each shape is then passed through ReverseEdgeShape.
			shapeGraph.ReverseEdgeShape(edge);
			edgeCursor.Next();
			index++;
		}
	}

	/// <summary>
	/// Subtree version of the breadth-first routing. Child edges are inserted into the face of the
	/// attachment edge, or of the bridge edge when rootEdge is null. Sibling connectors are added
	/// right away. Linked embedding edges are not reattached when a branch node takes over the
	/// child edges.
	/// </summary>
	private void RouteSubtree(LayoutGraph graph, SubtreeInfo subtree, zaldaNia.Algorithms.Edge rootEdge, OrthogonalDirection direction, bool straight)
	{
		Face face = ((rootEdge != null) ? shapeGraph.GetFaceOf(rootEdge) : shapeGraph.GetFaceOf(subtree.BridgeNode.FirstInEdge));
		zaldaNia.Algorithms.Node root = subtree.Root;
		zaldaNia.Algorithms.Node previousNode = null;
		IDataProvider dataProvider = graph.GetDataProvider(OrthogonalLayout.EdgeLayoutDescriptorDpKey);
		IEdgeMap edgeLayouts = EdgeWeights;
		// In this mode the level map lives on the layout graph and is disposed there at the end.
		INodeMap levels = graph.CreateNodeMap();
		levels.SetInt(root, 1);
		subtree.CreatedNodes = new NodeList();
		HashSet treeEdges = new HashSet(subtree.Edges);
		IObjectSet reversedEdges = subtree.ReversedEdges;
		NodeList nodeList = new NodeList(root);
		while (!nodeList.IsEmpty())
		{
			zaldaNia.Algorithms.Node node3 = nodeList.PopNode();
			EdgeList edgeList = null;
			IEdgeCursor outEdgeCursor = node3.GetOutEdgeCursor(null);
			zaldaNia.Algorithms.Edge edge;
			while (outEdgeCursor.Ok)
			{
				edge = outEdgeCursor.Edge;
				if (treeEdges.Contains(edge) && !reversedEdges.Contains(edge))
				{
					if (edgeList == null)
					{
						edgeList = new EdgeList();
					}
					edgeList.Add(edge);
				}
				outEdgeCursor.Next();
			}
			IEdgeCursor inEdgeCursor = node3.GetInEdgeCursor(null);
			while (inEdgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge2 = inEdgeCursor.Edge;
				if (treeEdges.Contains(edge2) && reversedEdges.Contains(edge2))
				{
					if (edgeList == null)
					{
						edgeList = new EdgeList();
					}
					edgeList.Add(edge2);
				}
				inEdgeCursor.Next();
			}
			// Leaves and nodes without tree children are skipped.
			if (edgeList == null || edgeList.IsEmpty())
			{
				continue;
			}
			int childLevel = levels.GetInt(node3) + 1;
			zaldaNia.Algorithms.Node branchNode;
			zaldaNia.Algorithms.Edge branchEdge;
			double maxSegmentLength;
			// A branch node is added only for two or more children. branchEdge is null exactly
			// when branchNode is, so the descriptor handling depends only on the child count.
			if (edgeList.Count > 1)
			{
				branchNode = CreateBranchNode(graph, node3, subtree, rootEdge, direction, straight);
				branchEdge = branchNode.FirstInEdge;
				levels.SetInt(branchNode, childLevel - 1);
				maxSegmentLength = 0.0;
			}
			else
			{
				branchNode = null;
				branchEdge = null;
				maxSegmentLength = 0.0;
			}
			IEdgeCursor edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge3 = edgeCursor.Edge;
				zaldaNia.Algorithms.Node node5 = edge3.Opposite(node3);
				if (branchNode != null)
				{
					bool reversed = reversedEdges.Contains(edge3);
					if (!reversed)
					{
						graph.ChangeEdge(edge3, branchNode, node5);
					}
					else
					{
						graph.ChangeEdge(edge3, node5, branchNode);
					}
					if (branchEdge != null)
					{
						EdgeLayoutDescriptor edgeLayoutDescriptor = GetEdgeLayout(dataProvider, edge3);
						EdgeLayoutDescriptor edgeLayoutDescriptor2 = edgeLayoutDescriptor.CreateCopy();
						if (!reversed)
						{
							edgeLayoutDescriptor2.MinimumFirstSegmentLength = 0.0;
							maxSegmentLength = System.Math.Max(maxSegmentLength, edgeLayoutDescriptor.MinimumFirstSegmentLength);
						}
						else
						{
							edgeLayoutDescriptor2.MinimumLastSegmentLength = 0.0;
							maxSegmentLength = System.Math.Max(maxSegmentLength, edgeLayoutDescriptor.MinimumLastSegmentLength);
						}
						edgeLayouts.Set(edge3, edgeLayoutDescriptor2);
					}
				}
				// The child's level must be set before the sibling check below, which compares
				// levels.
				levels.SetInt(node5, childLevel);
				embedding.MarkAsOriginal(edge3);
				embedding.AssignEdgeToFace(edge3, node5, face);
				// Connects two neighbouring nodes at the same level at once, including cousins,
				// because previousNode carries across parents.
				if (previousNode != null && levels.GetInt(previousNode) == childLevel)
				{
					ConnectSiblings(previousNode, node5, levels, direction);
				}
				previousNode = node5;
				nodeList.AddLast(node5);
				edgeCursor.Next();
			}
			if (branchEdge != null)
			{
				EdgeLayoutDescriptor edgeLayoutDescriptor3 = DefaultEdgeLayout.CreateCopy();
				edgeLayoutDescriptor3.MinimumFirstSegmentLength = maxSegmentLength;
				edgeLayouts.Set(branchEdge, edgeLayoutDescriptor3);
			}
			// rootEdge is passed on, so child edges at the root are ordered against the attachment
			// edge.
			AssignBranchShapes(subtree, edgeList, direction, straight, rootEdge);
		}
		graph.DisposeNodeMap(levels);
	}

	/// <summary>
	/// Adds a 1×1 node under parent, records it in CreatedNodes for later removal, and joins it
	/// with an edge from parent. That edge goes into the outer face when rootEdge is null, and
	/// otherwise into rootEdge's face.
	/// </summary>
	private zaldaNia.Algorithms.Node CreateBranchNode(LayoutGraph graph, zaldaNia.Algorithms.Node parent, SubtreeInfo subtree, zaldaNia.Algorithms.Edge rootEdge, OrthogonalDirection direction, bool straight)
	{
		zaldaNia.Algorithms.Node node = graph.CreateNode();
		graph.SetSize(node, 1.0, 1.0);
		// The branch node is unmarked in the embedding, so it is not counted as an original node.
		embedding.Unmark(node);
		subtree.CreatedNodes.Add(node);
		zaldaNia.Algorithms.Edge edge = graph.CreateEdge(parent, node);
		embedding.MarkAsOriginal(edge);
		embedding.AssignEdgeToFace(edge, node, (rootEdge == null) ? shapeGraph.GetOuterFace() : shapeGraph.GetFaceOf(rootEdge));
		// At a subtree root, the branch edge is ordered against the attachment edge and shaped
		// like the root edges in AssignBranchShapes. Elsewhere it runs straight in direction.
		if (rootEdge != null && parent == subtree.Root)
		{
			OrderOutEdges(parent, edge, rootEdge, false);
			if (subtree.BridgeNode != null)
			{
				shapeGraph.SetEdgeShape(edge, shapeGraph.GetEdgeShape(subtree.BridgeNode.FirstInEdge));
			}
			else if (straight)
			{
				shapeGraph.SetEdgeShapeChar(edge, RotateSymbol('_', direction));
			}
			else
			{
				shapeGraph.SetEdgeShape(edge, RotateShape("_<_", direction));
			}
		}
		else
		{
			shapeGraph.SetEdgeShapeChar(edge, RotateSymbol('_', direction));
		}
		shapeGraph.ReverseEdgeShape(edge);
		return node;
	}

	/// <summary>
	/// Joins two siblings with an edge and its mirror, placing each end next to that node's parent
	/// edge in the edge order (the second end with the flag set to true). It stores the edge for
	/// removal in ResetGraph.
	/// </summary>
	private void ConnectSiblings(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second, INodeMap levels, OrthogonalDirection direction)
	{
		zaldaNia.Algorithms.Edge edge = embedding.Graph().CreateEdge(first, second);
		zaldaNia.Algorithms.Edge edge2 = embedding.CreateMirrorEdge(edge);
		zaldaNia.Algorithms.Edge firstParentEdge = FindParentEdge(first, levels);
		OrderOutEdges(first, edge, firstParentEdge, false);
		zaldaNia.Algorithms.Edge secondParentEdge = FindParentEdge(second, levels);
		OrderOutEdges(second, edge2, secondParentEdge, true);
		shapeGraph.SetEdgeShape(edge, GetConnectorShape(direction));
		shapeGraph.ReverseEdgeShape(edge);
		if (connectorEdges == null)
		{
			connectorEdges = new EdgeList();
		}
		connectorEdges.Add(edge);
		// All minimum segment lengths are zero, so the connector adds no length limits of its own.
		EdgeLayoutDescriptor edgeLayoutDescriptor = DefaultEdgeLayout.CreateCopy();
		edgeLayoutDescriptor.MinimumFirstSegmentLength = 0.0;
		edgeLayoutDescriptor.MinimumLastSegmentLength = 0.0;
		edgeLayoutDescriptor.MinimumSegmentLength = 0.0;
		EdgeWeights.Set(edge, edgeLayoutDescriptor);
	}

	/// <summary>
	/// Maps direction codes 0, 1 and 3 to their own one-symbol shapes; any other code gives "&lt;".
	/// </summary>
	private static string GetConnectorShape(OrthogonalDirection direction)
	{
		switch (direction.GetCode())
		{
		case 0:
			return ">";
		case 1:
			return "_";
		case 3:
			return "^";
		default:
			return "<";
		}
	}

	/// <summary>
	/// Rotates each symbol of the shape on its own, keeping the order of the symbols.
	/// </summary>
	private static string RotateShape(string shape, OrthogonalDirection direction)
	{
		StringBuilder stringBuilder = new StringBuilder();
		char[] array = shape.ToCharArray();
		for (int i = 0; i < array.Length; i++)
		{
			stringBuilder.Append(RotateSymbol(array[i], direction));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Code 0 rotates the symbol two clockwise steps, code 1 one step counterclockwise, and code 3
	/// one step clockwise. Any other code returns the symbol unchanged, so shapes passed with that
	/// code are left as given.
	/// </summary>
	private static char RotateSymbol(char symbol, OrthogonalDirection direction)
	{
		int code = direction.GetCode();
		if (code == 0)
		{
			return OrthogonalDirection.FromSymbol(symbol).RotateClockwiseBy(2).GetSymbol();
		}
		if (code == 1)
		{
			return OrthogonalDirection.FromSymbol(symbol).RotateCounterclockwiseBy(1).GetSymbol();
		}
		if (code == 3)
		{
			return OrthogonalDirection.FromSymbol(symbol).RotateClockwiseBy(1).GetSymbol();
		}
		return symbol;
	}

	/// <summary>
	/// Breadth-first walk over all incident edges of the currently visible graph. The first edge
	/// that reaches each new node becomes a tree edge, so the result has one edge for every node
	/// except the root.
	/// </summary>
	private static SubtreeInfo CollectSubtree(zaldaNia.Algorithms.Node root)
	{
		NodeList nodeList = new NodeList();
		EdgeList edgeList = new EdgeList();
		NodeList nodeList2 = new NodeList(root);
		HashSet visited = new HashSet();
		while (!nodeList2.IsEmpty())
		{
			zaldaNia.Algorithms.Node node = nodeList2.PopNode();
			// The root is left out of Nodes, so hiding or unhiding Nodes never affects it.
			if (node != root)
			{
				nodeList.Add(node);
			}
			visited.TryAdd(node);
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				zaldaNia.Algorithms.Node node2 = edge.Opposite(node);
				// TryAdd returns true only for nodes not seen before, which keeps cycles and
				// repeated edges out of the edge list.
				if (visited.TryAdd(node2))
				{
					edgeList.Add(edge);
					nodeList2.AddLast(node2);
				}
				edgeCursor.Next();
			}
		}
		return new SubtreeInfo(root, nodeList, edgeList);
	}

	/// <summary>
	/// Branch nodes must be removed before edges are finalized, while their paths and shapes can
	/// still be read.
	/// </summary>
	public override void PrepareEdges(LayoutGraph graph, OrthogonalShapeGraph orthogonalShapeGraph)
	{
		RemoveBranchNodes(graph);
	}

	/// <summary>
	/// Tree edges are marked before connectors are removed, and the subtree list is cleared last
	/// because marking reads it.
	/// </summary>
	public override void ResetGraph(LayoutGraph graph)
	{
		MarkTreeEdges(graph);
		RemoveConnectorEdges(graph);
		SetHiddenElements(null);
	}

	/// <summary>
	/// Marks tree edges only when the provider under TestDataProviderKey can also accept data. In
	/// whole-tree mode every graph edge is marked; otherwise only the recorded subtree edges are.
	/// </summary>
	private void MarkTreeEdges(LayoutGraph graph)
	{
		IDataProvider dataProvider = graph.GetDataProvider(TestDataProviderKey);
		if (dataProvider == null || !(dataProvider is IDataAcceptor))
		{
			return;
		}
		IDataAcceptor dataAcceptor = (IDataAcceptor)dataProvider;
		if (EdgesReversed)
		{
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				dataAcceptor.SetBool(edgeCursor.Edge, true);
				edgeCursor.Next();
			}
			return;
		}
		System.Collections.Generic.IList<object> list = GetHiddenElements();
		if (list == null || CollectionExtensions.IsEmptyCollection(list))
		{
			return;
		}
		IToggleable iterator = CollectionExtensions.AsIterator(list);
		while (iterator.IsEnabled())
		{
			IEdgeCursor edgeCursor2 = ((SubtreeInfo)iterator.GetValue()).Edges.Edges();
			while (edgeCursor2.Ok)
			{
				dataAcceptor.SetBool(edgeCursor2.Edge, true);
				edgeCursor2.Next();
			}
		}
	}

	/// <summary>
	/// Removes each branch node by merging paths. The parent edge's path, minus its last point, is
	/// put in front of every child edge's path through the branch node's centre, and that child
	/// edge is then reattached to the parent node.
	/// </summary>
	private void RemoveBranchNodes(LayoutGraph graph)
	{
		System.Collections.Generic.IList<object> list = GetHiddenElements();
		if (list != null && !CollectionExtensions.IsEmptyCollection(list))
		{
			IToggleable iterator = CollectionExtensions.AsIterator(list);
			while (iterator.IsEnabled())
			{
				SubtreeInfo subtree = (SubtreeInfo)iterator.GetValue();
				IObjectSet reversedEdges = subtree.ReversedEdges;
				INodeCursor nodes = subtree.CreatedNodes.Nodes();
				while (nodes.Ok)
				{
					zaldaNia.Algorithms.Node node = nodes.Node;
					zaldaNia.Algorithms.Edge edge = null;
					// The one in-edge that is not reversed is the edge from the parent created by
					// CreateBranchNode.
					IEdgeCursor inEdgeCursor = node.GetInEdgeCursor(null);
					while (inEdgeCursor.Ok)
					{
						if (!reversedEdges.Contains(inEdgeCursor.Edge))
						{
							edge = inEdgeCursor.Edge;
							break;
						}
						inEdgeCursor.Next();
					}
					EdgeList edgeList = new EdgeList();
					IEdgeCursor edgeCursor = node.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						zaldaNia.Algorithms.Edge edge2 = edgeCursor.Edge;
						if (edge2 != edge)
						{
							edgeList.Add(edge2);
						}
						edgeCursor.Next();
					}
					zaldaNia.Algorithms.Node source = edge.Source;
					YList pathList = graph.GetPathList(edge);
					// Drops the parent path's end point at the branch node; the branch node's
					// centre is added to each child path instead.
					pathList.RemoveCell(pathList.LastCell);
					YPoint center = graph.GetCenter(node);
					bool alignsVertically = AlignsVertically(edgeList);
					string text = shapeGraph.GetEdgeShape(edge);
					OrthogonalDirection lastDirection = OrthogonalDirection.FromSymbol(text[text.Length - 1]);
					// If the last parent segment and the child segments lie in different
					// orientations, the last bend is moved onto the centre's axis so the joined
					// path stays orthogonal.
					if ((alignsVertically && !lastDirection.IsVertical()) || (!alignsVertically && lastDirection.IsVertical()))
					{
						YPoint yPoint = (YPoint)pathList.PopLast();
						if (alignsVertically)
						{
							pathList.Add(new YPoint(yPoint.X, center.Y));
						}
						else
						{
							pathList.Add(new YPoint(center.X, yPoint.Y));
						}
					}
					// Iterates over a copy of the edges, because ChangeEdge modifies the node's
					// adjacency while the loop runs.
					IEdgeCursor edgeCursor2 = new EdgeList(node.GetEdgeCursor()).Edges();
					while (edgeCursor2.Ok)
					{
						zaldaNia.Algorithms.Edge edge3 = edgeCursor2.Edge;
						if (edge3 != edge)
						{
							bool reversed = reversedEdges.Contains(edge3);
							YList pathList2 = graph.GetPathList(edge3);
							// A reversed edge's path is flipped so that its branch-node end comes
							// first, then flipped back once the path is complete.
							if (reversed)
							{
								pathList2.Reverse();
							}
							YPoint yPoint2 = (YPoint)pathList2.Pop();
							YPoint item;
							// The point after the branch end is moved onto the centre's row when
							// that first segment is horizontal, and onto its column otherwise.
							if (pathList2.Count > 1)
							{
								item = (YPoint)pathList2.Pop();
								if (System.Math.Abs(yPoint2.Y - item.Y) < Epsilon)
								{
									pathList2.AddFirst(new YPoint(item.X, center.Y));
								}
								else
								{
									pathList2.AddFirst(new YPoint(center.X, item.Y));
								}
							}
							pathList2.AddFirst(center);
							// Walking the parent path backwards while adding to the front leaves
							// its points in their original order ahead of the centre.
							for (ListCell listCell = pathList.LastCell; listCell != null; listCell = listCell.Pred())
							{
								pathList2.AddFirst(listCell.Info);
							}
							if (reversed)
							{
								pathList2.Reverse();
								graph.ChangeEdge(edge3, edge3.Source, source);
							}
							else
							{
								graph.ChangeEdge(edge3, source, edge3.Target);
							}
							graph.SetPath(edge3, pathList2);
						}
						edgeCursor2.Next();
					}
					// The branch node has no edges left once its children are reattached and its
					// parent edge is removed with it.
					graph.RemoveNode(node);
					nodes.Next();
				}
			}
		}
	}

	/// <summary>
	/// Looks only at the first child edge. A one-symbol shape is judged by its direction in the
	/// shape graph, a longer shape by whether its first symbol is not vertical.
	/// </summary>
	private bool AlignsVertically(EdgeList edges)
	{
		zaldaNia.Algorithms.Edge edge = edges.FirstEdge();
		string text = shapeGraph.GetEdgeShape(edge);
		if (text.Length == 1)
		{
			return shapeGraph.GetEdgeDirectionSymbol(edge).IsVertical();
		}
		return !OrthogonalDirection.FromSymbol(text[0]).IsVertical();
	}

	private void RemoveConnectorEdges(LayoutGraph graph)
	{
		if (connectorEdges != null && !connectorEdges.IsEmpty())
		{
			IEdgeCursor edgeCursor = connectorEdges.Edges();
			while (edgeCursor.Ok)
			{
				graph.RemoveEdge(edgeCursor.Edge);
				edgeCursor.Next();
			}
		}
	}
}
