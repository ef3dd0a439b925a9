/*
 * Keeps objects in a binary search tree of eex nodes ordered by an IComparer, while subclasses
 * supply Insert and Remove and keep size_ in step. Lookups start at root_ and follow O when a key
 * compares smaller and x when it compares larger. First and RemoveFirst use the leftmost node, and
 * ToList flattens the tree into an eB list that Cursor then walks.
 */
using System.Collections;

namespace m 
{
	internal abstract class AbstractSortedList 
	{
		private IComparer comparer_;
		/// <summary>
		/// Null means the tree is empty, and IsEmpty tests this rather than size_.
		/// </summary>
		protected eex root_;
		protected int size_;

		public abstract void Remove(object element);
		public abstract void Insert(object element);

		public AbstractSortedList(IComparer comparer)
		{
			this.comparer_ = comparer;
		}

		public virtual eex Root 
		{
			get 
			{
				return this.root_;
			}
		}

		/// <summary>
		/// The root is dropped and size_ is reset.
		/// </summary>
		public virtual void Clear() 
		{
			this.root_ = null;
			this.size_ = 0;
		}

		public virtual bool IsEmpty 
		{
			get 
			{
				return this.root_ == null;
			}
		}

		public virtual object First 
		{
			get 
			{
				if (!this.IsEmpty) 
				{
					return this.Leftmost(this.root_).H;
				}
				return null;
			}
		}

		public virtual object RemoveFirst() 
		{
			if (!this.IsEmpty) 
			{
				object first = this.Leftmost(this.root_).H;
				// The value is read before Remove so it can still be returned after its node
				// leaves the tree.
				this.Remove(first);
				return first;
			}
			return null;
		}

		public virtual bool Contains(object element) 
		{
			return this.Find(element) != null;
		}

		public virtual int Size() 
		{
			return this.size_;
		}

		protected virtual int Compare(object first, object second) 
		{
			return this.comparer_.Compare(first, second);
		}

		/// <summary>
		/// Returns the node whose value compares equal, or null once the walk falls off the tree,
		/// which is what Contains tests.
		/// </summary>
		protected virtual eex Find(object element) 
		{
			eex current = this.root_;
			while (current != null) 
			{
				if (this.Compare(element, current.H) < 0) 
				{
					current = current.O;
				}
				else if (this.Compare(element, current.H) > 0) 
				{
					current = current.x;
				}
				else 
				{
					return current;
				}
			}
			return current;
		}

		protected static void SwapValues(eex first, eex second) 
		{
			object value = first.H;
			first.H = second.H;
			second.H = value;
		}

		/// <summary>
		/// Precondition: node is not null.
		/// </summary>
		protected virtual eex Leftmost(eex node) 
		{
			while (node.O != null) 
			{
				node = node.O;
			}
			return node;
		}

		/// <summary>
		/// With an x subtree the successor is that subtree's leftmost node. Otherwise the walk
		/// climbs S links while the node is its parent's x child, and the first parent reached from
		/// its O side is the answer. For the last node the climb runs past the root and null is
		/// returned.
		/// </summary>
		protected virtual eex Successor(eex node) 
		{
			if (node.x != null) 
			{
				return this.Leftmost(node.x);
			}
			eex parent = node.S;
			while (parent != null && node == parent.x) 
			{
				node = parent;
				parent = parent.S;
			}
			return parent;
		}

		public virtual eU Cursor() 
		{
			return this.ToList().L();
		}

		public virtual eB ToList() 
		{
			eB list = new eB();
			if (this.Root != null) 
			{
				this.CollectInOrder(this.Root, list);
			}
			return list;
		}

		/// <summary>
		/// Recurses through r() before adding the node's value and through Y() after it, so
		/// recursion depth grows with tree height.
		/// </summary>
		private void CollectInOrder(eex node, eB list) 
		{
			if (node.r() != null) 
			{
				this.CollectInOrder(node.r(), list);
			}
			list.Add(node.H);
			if (node.Y() != null) 
			{
				this.CollectInOrder(node.Y(), list);
			}
		}
	}
}
