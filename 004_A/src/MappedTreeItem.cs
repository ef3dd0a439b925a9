using ICursor = zaldaNia.Algorithms.ICursor;

///
/// A tree node that delegates to a tree node and maps the related
/// tree nodes by a data map.
///
internal abstract class MappedTreeItem : IIterator
{
	protected ComponentItem treeNode;
	protected TreeDataMap dataMap;

	///
	/// Returns the underlying tree node.
	public virtual ComponentItem GetTreeNode()
	{
		return treeNode;
	}

	///
	/// Sets the underlying tree node.
	public virtual void SetTreeNode(ComponentItem n)
	{
		treeNode = n;
	}
	
	///
	/// Returns the data map.
	public virtual TreeDataMap GetDataMap()
	{
		return dataMap;
	}
	
	///
	/// Sets the data map.
	public virtual void SetDataMap(TreeDataMap lut)
	{
		dataMap = lut;
	}

	///
	/// Returns a cursor over the mapped children.
	public virtual ICursor GetCursor()
	{
		ICursor cursor = treeNode.GetCursor();
		return new MappedTreeItem.MappedCursor(this, cursor);
	}
	
	///
	/// Returns the depth of the underlying tree node.
	public virtual int GetIndex()
	{
		return treeNode.GetIndex();
	}

	///
	/// Returns the mapped parent.
	public virtual IIterator GetParentItem()
	{
		// The parent is mapped back through the data map so callers stay among the mapped items.
		ComponentItem p = (ComponentItem) treeNode.GetParentItem();
		// A root's null parent is handed to the data map as a key.
		return (IIterator) dataMap.GetValue(p);
	}
	
	///
	/// Returns whether the underlying tree node is a leaf.
	public virtual bool IsAtEnd()
	{
		return treeNode.IsAtEnd();
	}
	
	///
	/// Returns whether the underlying tree node is the root.
	public virtual bool HasNext()
	{
		return treeNode.HasNext();
	}
	
	
	#region MappedCursor
	internal class MappedCursor : ICursor
	{
		internal ICursor innerCursor;
		private readonly MappedTreeItem item;

		public MappedCursor(MappedTreeItem item, ICursor c)
		{
			this.item = item;
			innerCursor = c;
		}

		public virtual void Next()
		{
			innerCursor.Next();
		}

		public virtual bool Ok
		{
			get { return innerCursor.Ok; }
		}

		public virtual void Prev()
		{
			innerCursor.Prev();
		}

		public virtual int Size
		{
			get { return innerCursor.Size; }
		}
		
		public virtual void ToFirst()
		{
			innerCursor.ToFirst();
		}
		
		public virtual void ToLast()
		{
			innerCursor.ToLast();
		}
		
		public virtual object Current
		{
			get
			{
				ComponentItem lTreeNode = (ComponentItem) innerCursor.Current;
				// Each child is returned as its mapped item, not the raw tree node.
				return item.dataMap.GetValue(lTreeNode);
			}
		}
	}
	#endregion
}
