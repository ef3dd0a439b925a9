///
/// Associates values with the nodes of a tree.
///
internal class TreeDataMap : IIteratorSource
{
	protected TreeBase tree;
	private System.Collections.Generic.IDictionary<object, object> values;

	public TreeDataMap(TreeBase tree)
	{
		this.tree = tree;
		values = new HashMap();
	}
	
	///
	/// Removes all values.
	public virtual void Clear()
	{
		values.Clear();
	}
	
	///
	/// Returns the tree of this map.
	public virtual TreeBase GetTree()
	{
		return tree;
	}
	
	///
	/// Returns the value of the root of the tree.
	public virtual IIterator GetIterator()
	{
		ComponentItem root = (ComponentItem) tree.GetIterator();
		return (IIterator) GetValue(root);
	}
	
	///
	/// Assigns a value from the given source to every node of the tree.
	public virtual void Populate(IValueSource source)
	{
		// Each visited tree node asks the source for its own value.
		TreeWalker.VisitDepthFirstOfContainer(new TreeDataMap.TreeDataAssigner(this, source), tree);
	}
	
	public virtual void SetValue(ComponentItem node, object value)
	{
		values[node] = value;
	}
	
	public virtual object GetValue(ComponentItem node)
	{
		// Looks up the value stored for the given tree node.
		return values[node];
	}
	
	#region TreeDataAssigner
	protected class TreeDataAssigner : IVisitor
	{
		private IValueSource source;
		private readonly TreeDataMap dataMap;

		public TreeDataAssigner(TreeDataMap dataMap, IValueSource source)
		{
			this.dataMap = dataMap;
			this.source = source;
		}
		
		public virtual void Visit(IIterator node)
		{
			ComponentItem item = (ComponentItem) node;
			object value = source.GetValue();
			dataMap.SetValue(item, value);
			// Mapped items are bound to their tree node and this map so their navigation works.
			if (value is MappedTreeItem)
			{
				((MappedTreeItem) value).SetTreeNode(item);
				((MappedTreeItem) value).SetDataMap(dataMap);
			}
		}
	}
	#endregion
}
