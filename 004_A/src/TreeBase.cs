///
/// A tree given by its root node.
///
internal class TreeBase : IIteratorSource
{
	protected ComponentItem root;

	///
	/// Default constructor.
	public TreeBase()
	{
	}
	
	///
	/// Constructor with the root node.
	public TreeBase(ComponentItem n)
	{
		// The root doubles as the iterator that walkers start from.
		root = n;
	}
	
	///
	/// Gets the root node of this tree.
	public virtual IIterator GetIterator()
	{
		// Returns null until a root is set; walkers started from it then fail.
		return root;
	}

	///
	/// Sets the root node of this tree.
	public virtual void SetRoot(ComponentItem n)
	{
		root = n;
	}
	
	///
	/// Resets the given node.
	public virtual void ClearNode(ComponentItem n)
	{
		n.Detach();
	}

	///
	/// Returns a new data map for this tree.
	public virtual TreeDataMap CreateDataMap()
	{
		return new TreeDataMap(this);
	}
	
	///
	/// Returns a new data map for this tree filled from the given source.
	public virtual TreeDataMap CreateDataMap(IValueSource dp)
	{
		TreeDataMap result = new TreeDataMap(this);
		result.Populate(dp);
		return result;
	}
	
	///
	/// Resets a data map.
	public virtual void ClearDataMap(TreeDataMap lut)
	{
		lut.Clear();
	}
}
