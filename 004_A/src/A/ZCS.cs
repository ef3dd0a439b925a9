namespace A
{
	/// Base class for binary search trees that order their items with a comparer.
	internal abstract class ZCS
	{
		private System.Collections.IComparer comparer;

		/// binary search tree root node.
		protected LNS root;

		/// The number of items in the tree.
		protected int size;

		public abstract void V(object item);

		public abstract void I(object item);

		public ZCS(System.Collections.IComparer P)
		{
			comparer = P;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual LNS T()
		{
			return root;
		}

		/// Clears the tree.
		public virtual void R()
		{
			// size is reset here, so F() gives zero after a clear.
			root = null;
			size = 0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool P()
		{
			return root == null;
		}

		/// Returns the smallest item of the tree.
		[System.Runtime.CompilerServices.SpecialName]
		public virtual object K()
		{
			if (!P())
			{
				return Min(root).T;
			}
			return null;
		}

		/// Removes and returns the smallest item of the tree.
		public virtual object L()
		{
			if (!P())
			{
				object toReturn = Min(root).T;
				V(toReturn);
				return toReturn;
			}
			return null;
		}

		/// Does the tree contain an object.
		public virtual bool P(object item)
		{
			return Find(item) != null;
		}

		/// Size of tree
		public virtual int F()
		{
			return size;
		}

		/// Compare items using the comparer.
		protected virtual int Compare(object first, object second)
		{
			return comparer.Compare(first, second);
		}

		protected virtual LNS Find(object item)
		{
			LNS pos = root;
			while (pos != null)
			{
				// Two calls to Compare: below 0 goes left, equal returns, otherwise right. A null
				// return means the item is absent.
				if (Compare(item, pos.T) < 0)
				{
					pos = pos.zp;
				}
				else if (Compare(item, pos.T) <= 0)
				{
					return pos;
				}
				else
				{
					pos = pos.L;
				}
			}
			return pos;
		}

		/// <summary>
		/// Only the items are swapped, so the nodes keep their place in the tree and their links.
		/// </summary>
		protected static void SwapItems(LNS first, LNS second)
		{
			object aux = first.T;
			first.T = second.T;
			second.T = aux;
		}

		/// Returns the node with the smallest item of a subtree.
		protected virtual LNS Min(LNS node)
		{
			while (node.zp != null)
				node = node.zp;
			return node;
		}

		/// Returns the node that follows the given node in order.
		protected virtual LNS Successor(LNS node)
		{
			// Without a right subtree the successor is the first ancestor reached from its left
			// side; null after the largest item.
			if (node.L != null)
				return Min(node.L);
			LNS parent = node.zo;
			while (parent != null && (object) node == (object) parent.L)
			{
				node = parent;
				parent = parent.zo;
			}
			return parent;
		}

		public virtual JU M()
		{
			return D().JE();
		}

		public virtual MBE D()
		{
			MBE items = new MBE();
			if (T() != null)
			{
				Collect(T(), items);
			}
			return items;
		}

		/// <summary>
		/// In order traversal, so the items come out sorted by the comparer.
		/// </summary>
		private void Collect(LNS node, MBE items)
		{
			if (node.P() != null)
				Collect(node.P(), items);
			items.M(node.T);
			if (node.S() != null)
				Collect(node.S(), items);
		}
	}
}
