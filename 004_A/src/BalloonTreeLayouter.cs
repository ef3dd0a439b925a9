/*
 * Lays out each tree of a graph with a balloon layout, one tree at a time, and then leaves only
 * each tree's root visible, enlarged to the size of its whole tree. Afterwards it puts the trees
 * back around wherever their roots have moved. LayoutTrees must run before ApplyPlacements.
 * LayoutTrees fills NodeBoxes, resizes the roots and hides every other tree node through Hider.
 * ApplyPlacements unhides the graph and turns each tree so it faces away from its neighbours
 * outside the tree. It then shifts each tree by its root's offset and clears the shared fields.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;

internal class BalloonTreeLayouter
{
	internal LayoutGraph Graph;

	/// <summary>
	/// Holds one IntRectangle per tree root. Its left and top come from the laid-out tree's
	/// bounding box, while its size is overwritten with the root's original size.
	/// </summary>
	internal INodeMap NodeBoxes;

	/// <summary>
	/// TreeEdges[i] and TreeNodes[i] describe the same tree. The first node of each node list
	/// serves as that tree's root throughout.
	/// </summary>
	internal EdgeList[] TreeEdges;

	internal NodeList[] TreeNodes;

	/// <summary>
	/// Remembers everything hidden here, so that UnhideAll can restore the full graph, including
	/// nodes hidden directly on Graph.
	/// </summary>
	internal LayoutGraphHider Hider;

	internal bool Prepared;

	internal BalloonTreeLayouter(LayoutGraph graph) : base()
	{
		Graph = graph;
	}

	internal virtual void LayoutTrees()
	{
		NodeBoxes = Graph.CreateNodeMap();
		Hider = new LayoutGraphHider(Graph);
		TreeNodes = zaldaNia.Algorithms.Trees.GetTreeNodes(Graph);
		TreeEdges = zaldaNia.Algorithms.Trees.GetTreeEdges(Graph, TreeNodes);
		BalloonLayout balloonLayout = new BalloonLayout();
		if (TreeNodes.Length == 1 && TreeNodes[0].Count == Graph.NodeCount)
		{
			balloonLayout.PreferredRootWedge = 360;
		}
		else
		{
			balloonLayout.PreferredRootWedge = 360;
		}
		// Starting from an empty visible graph lets each balloon layout pass see only the tree
		// that is unhidden next.
		Hider.HideAll();
		for (int i = 0; i < TreeEdges.Length; i++)
		{
			EdgeList edgeList = TreeEdges[i];
			UnhideEdgeElements(edgeList.Edges());
			balloonLayout.ApplyLayoutCore(Graph);
			// The root swaps sizes with its tree's bounding box. For example, a 30x30 root whose
			// tree spans 200x150 becomes 200x150, while the box keeps its corner and shrinks to
			// 30x30.
			Node node = TreeNodes[i].FirstNode();
			YDimension size = Graph.GetSize(node);
			IntRectangle box = Graph.GetBoundingBoxInternal();
			Graph.SetSize(node, box.width2, box.height2);
			box.SetSize(LangSupport.TruncateToInt(size.Width), LangSupport.TruncateToInt(size.Height));
			NodeBoxes.Set(node, box);
			// Empties the visible graph again so the next tree is laid out alone.
			while (!Graph.Empty)
			{
				Graph.Hide(Graph.FirstNode);
			}
		}
		// Restores the whole graph, then hides every node but the first of each tree, so each tree
		// is stood in for by its enlarged root.
		Hider.UnhideAll();
		for (int j = 0; j < TreeNodes.Length; j++)
		{
			INodeCursor nodeCursor = TreeNodes[j].Nodes();
			if (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				nodeCursor.Next();
				while (nodeCursor.Ok)
				{
					Hider.Hide(nodeCursor.Node);
					nodeCursor.Next();
				}
			}
		}
	}

	internal virtual void UnhideGraph()
	{
		if (Hider != null)
		{
			Hider.UnhideAll();
		}
	}

	internal virtual void ApplyPlacements()
	{
		UnhideGraph();
		// Stores tree number plus one per tree node, so the default 0 marks nodes in no tree and
		// never matches a tree's id.
		int[] treeIds = new int[Graph.NodeCount];
		for (int i = 0; i < TreeNodes.Length; i++)
		{
			INodeCursor nodeCursor = TreeNodes[i].Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				treeIds[node.Index] = i + 1;
				nodeCursor.Next();
			}
		}
		for (int j = 0; j < TreeNodes.Length; j++)
		{
			NodeList nodeList = TreeNodes[j];
			Node root = nodeList.FirstNode();
			YPoint center = Graph.GetCenter(root);
			IntRectangle box = (IntRectangle)NodeBoxes.Get(root);
			YDimension size = Graph.GetSize(root);
			// dx and dy carry the tree from its layout-time box corner to the enlarged root's
			// current corner. For example, a 200x150 root centred at (500,300) has its corner at
			// (400,225); with a box corner at (10,20), that gives dx 390 and dy 205.
			double left = center.X - size.Width / 2.0;
			double top = center.Y - size.Height / 2.0;
			double boxLeft = box.left2;
			double boxTop = box.top2;
			double dx = left - boxLeft;
			double dy = top - boxTop;
			// Gives the root back its original size and puts it at the origin, which is the pivot
			// RotateNodes turns about.
			Graph.SetSize(root, box.width2, box.height2);
			Graph.SetCenter(root, 0.0, 0.0);
			int treeId = treeIds[root.Index];
			double dirX = 0.0;
			double dirY = 0.0;
			IEdgeCursor edgeCursor = root.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Node opposite = edgeCursor.Edge.Opposite(root);
				// Only edges to nodes outside this tree count. Each adds a unit vector pointing
				// from that neighbour towards the root; a neighbour on the root's centre adds none.
				if (treeIds[opposite.Index] != treeId)
				{
					double vx = center.X - Graph.GetCenterX(opposite);
					double vy = center.Y - Graph.GetCenterY(opposite);
					// For example, a neighbour at (500,400) and a root at (500,300) give (0,-100),
					// of length 100, so the unit vector is (0,-1).
					double length = Math.Sqrt(vx * vx + vy * vy);
					if (length > 0.0)
					{
						vx /= length;
						vy /= length;
						dirX += vx;
						dirY += vy;
					}
				}
				edgeCursor.Next();
			}
			// Only a zero direction leaves the tree unrotated.
			if (dirX != 0.0 || dirY != 0.0)
			{
				// Normalising turns the summed direction into the cosine and sine of the turn. For
				// example, (0,-1) rotates each centre (x,y) to (y,-x).
				double norm = Math.Sqrt(dirX * dirX + dirY * dirY);
				dirX /= norm;
				dirY /= norm;
				RotateNodes(nodeList.Nodes(), dirX, dirY);
			}
			INodeCursor treeCursor = nodeList.Nodes();
			while (treeCursor.Ok)
			{
				Node treeNode = treeCursor.Node;
				// Moves every tree node, the root included, by the same offset, so the tree keeps
				// its shape.
				Graph.MoveBy(treeNode, dx, dy);
				treeCursor.Next();
			}
		}
		// After this release, ApplyPlacements cannot run again until LayoutTrees has refilled
		// these fields.
		Graph.DisposeNodeMap(NodeBoxes);
		TreeEdges = null;
		TreeNodes = null;
		Hider = null;
	}

	/// <summary>
	/// Rotates every node centre about the origin, using cos and sin as given. A vector that is not
	/// of unit length would scale the positions as well. ToFirst makes the pass start at the first
	/// node whatever the cursor's state.
	/// </summary>
	internal virtual void RotateNodes(INodeCursor nodeCursor, double cos, double sin)
	{
		nodeCursor.ToFirst();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			double centerX = Graph.GetCenterX(node);
			double centerY = Graph.GetCenterY(node);
			Graph.SetCenter(nodeCursor.Node, centerX * cos - sin * centerY, centerX * sin + cos * centerY);
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// The Contains checks skip elements that are already visible, such as a node shared by two
	/// edges of the same tree.
	/// </summary>
	internal virtual void UnhideEdgeElements(IEdgeCursor edgeCursor)
	{
		edgeCursor.ToFirst();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (!Graph.Contains(edge.Source))
			{
				Graph.Unhide(edge.Source);
			}
			if (!Graph.Contains(edge.Target))
			{
				Graph.Unhide(edge.Target);
			}
			if (!Graph.Contains(edge))
			{
				Graph.Unhide(edge);
			}
			edgeCursor.Next();
		}
	}
}
