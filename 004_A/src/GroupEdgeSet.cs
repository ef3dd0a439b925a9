using EdgeList = zaldaNia.Algorithms.EdgeList;
using Graph = zaldaNia.Algorithms.Graph;
using ICursor = zaldaNia.Algorithms.ICursor;
using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;

///
/// A mapped tree node holding a list of edges.
///
internal class GroupEdgeSet : MappedTreeItem
{
	protected EdgeList edges;

	public GroupEdgeSet() : base()
	{
		edges = new EdgeList();
	}
	
	///
	/// Removes all edges.
	///
	public virtual void ClearEdges()
	{
		edges.Clear();
	}
	
	///
	/// Adds a new edge.
	public virtual void AddEdge(zaldaNia.Algorithms.Edge edge)
	{
		edges.Add(edge);
	}
	
	///
	/// Removes an edge.
	public virtual void RemoveEdge(zaldaNia.Algorithms.Edge edge)
	{
		edges.Remove(edge);
	}
	
	///
	/// Hides the edges and the nodes of the children in a graph.
	public virtual void HideAll(Graph graph)
	{
		// Edges are hidden before nodes; UnhideAll does the reverse, unhiding nodes before their
		// edges.
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
		{
			graph.Hide(edgeCursor.Edge);
			edgeCursor.Next();
		}
		// Only direct children are hidden, not deeper descendants.
		ICursor children = treeNode.GetCursor();
		while (children.Ok)
		{
			GroupTreeNode node = (GroupTreeNode) children.Current;
			graph.Hide(node.GetNode());
			children.Next();
		}
	}
	
	///
	/// Unhides the nodes of the children and the edges in a graph.
	public virtual void UnhideAll(Graph graph)
	{
		// Nodes must be visible again before their edges are restored.
		ICursor children = treeNode.GetCursor();
		while (children.Ok)
		{
			GroupTreeNode node = (GroupTreeNode) children.Current;
			graph.Unhide(node.GetNode());
			children.Next();
		}

		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
		{
			graph.Unhide(edgeCursor.Edge);
			edgeCursor.Next();
		}
	}
	
	///
	/// Returns the print of the edges.
	public override string ToString()
	{
		return edges.ToString() + "";
	}
}
