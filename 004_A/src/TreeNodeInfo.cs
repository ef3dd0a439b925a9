/*
 * Answers tree queries over a layout graph: its root, each node's parent and incoming edge,
 * whether a node is a leaf, and the tree's height. The root is either passed to the constructor or
 * found as the first node with no incoming edges. Depth measures levels downward from that root
 * along successor edges.
 */
using Edge = zaldaNia.Algorithms.Edge;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using LayoutGraph = zaldaNia.Layout.LayoutGraph;
using Node = zaldaNia.Algorithms.Node;
using Util = zaldaNia.Algorithms.Util;
using YList = zaldaNia.Algorithms.YList;

internal class TreeNodeInfo
{
	virtual public int Depth
	{
		get
		{
			// Depth reads the rootNode field directly and does not locate a root, so it returns -1
			// whenever no root has been set or found.
			if (rootNode == null) 
			{
				return - 1;
			}
			else
			{
				return height(rootNode);
			}
		}
		
	}
	virtual public Node Root
	{
		get
		{
			// The root is searched for lazily. If no node has in-degree zero, the field stays null
			// and this getter keeps returning null, repeating the search on every call.
			if (rootNode == null)
			{
				locateRootNode();
			}
			return rootNode;
		}
		
	}
	
	internal LayoutGraph layoutGraph;
	internal Node rootNode;
	
	public TreeNodeInfo(LayoutGraph graph)
	{
		this.layoutGraph = graph;
		locateRootNode();
	}
	
	public TreeNodeInfo(LayoutGraph g, Node root)
	{
		this.layoutGraph = g;
		this.rootNode = root;
	}
	
	virtual public Node GetParent(Node child)
	{
		Edge edge = GetIncomingEdge(child);
		if (edge != null)
		{
			return edge.Source;
		}
		return null;
	}
	
	virtual public Edge GetIncomingEdge(Node node)
	{
		// This takes the first edge of the in-edge cursor. In a tree each non-root node has
		// exactly one such edge, the one from its parent, which is what GetParent relies on.
		return node.GetInEdgeCursor().Edge;
	}
	
	virtual public bool IsRoot(Node node)
	{
		return rootNode == node;
	}
	
	/// <summary> Returns the 1-based height of the rooted tree.</summary>
	private int height(Node root)
	{
		INodeMap nodeDepthMap = Util.Maps.CreateHashedNodeMap();
		if (root == null)
		{
			return - 1;
		}
		
		// Depth-first walk in which each child's depth is its parent's depth plus one. For
		// example, root → child → grandchild gives depths 1, 2 and 3, so the result is 3; a lone
		// root gives 1.
		int maxDepth = 1;
		YList list = new YList();
		list.Push(root);
		nodeDepthMap.SetInt(root, 1);
		while (!list.IsEmpty())
		{
			Node node = (Node) list.Pop();
			int nodeDepth = nodeDepthMap.GetInt(node);
			if (nodeDepth > maxDepth)
			{
				maxDepth = nodeDepth;
			}
			INodeCursor successors = node.GetSuccessorCursor();
			while (successors.Ok)
			{
				Node succ = successors.Node;
				nodeDepthMap.SetInt(succ, nodeDepth + 1);
				list.Push(succ);
				successors.Next();
			}
		}
		return maxDepth;
	}
	
	virtual public bool IsLeaf(Node node)
	{
		return node.OutDegree == 0;
	}
	
	private void  locateRootNode()
	{
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			// The first node with no incoming edges in graph order becomes the root. Any later
			// such nodes are ignored.
			if (nodeCursor.Node.InDegree == 0)
			{
				rootNode = nodeCursor.Node;
				return ;
			}
			nodeCursor.Next();
		}
	}
}
