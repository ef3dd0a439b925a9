///
/// A node of the tree built from a grouped graph; it wraps a node of the graph.
///
internal class GroupTreeNode : ComponentItem
{
	protected zaldaNia.Algorithms.Node node;

	///
	/// Default constructor.
	public GroupTreeNode() : this(null, null, null)
	{
	}
	
	///
	/// Constructor with the parent, the children and the wrapped node.
	public GroupTreeNode(GroupTreeNode parent, zaldaNia.Algorithms.YList children, zaldaNia.Algorithms.Node c) : base(parent, children)
	{
		node = c;
	}
	
	///
	/// Returns the wrapped node.
	public virtual zaldaNia.Algorithms.Node GetNode()
	{
		return node;
	}
	
	///
	/// Sets the wrapped node.
	public virtual void SetNode(zaldaNia.Algorithms.Node grNode)
	{
		node = grNode;
	}
	
	// The name the edge rerouter adds a new child group by.
	public virtual void AddChildNode(GroupTreeNode child) => AddChild(child);

	///
	/// Returns a print of this node.
	public override string ToString()
	{
		// Two line breaks start each entry, so concatenated node texts read as separate blocks.
		return "\n" +
			"\n" +
			"Node: " + node +
			"\n" +
			"Depth: " + depth;
	}
}
