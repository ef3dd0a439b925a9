using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// 
	/// A binary search tree whose elements are ordered by a comparer. The nodes
	/// keep a pointer to their parent, so a path can be travelled up to the root
	/// and down to the leaves.
	/// 
	internal abstract class DLw
	{
		private System.Collections.IComparer comparer;

		///
		/// The root of the binary tree.
		/// 
		protected DLy cch;

		//
		//		 * The cached size of the search tree ( = number of elements within)
		//		 
		protected int R;

		//
		//		 * Creates a new BottomUpSearchTree with a user defined comparator.
		//		 
		public DLw(System.Collections.IComparer comparer)
		{
			// Elements the comparer calls equal are treated as the same element.
			this.comparer = comparer;
		}

		//
		//		 * Returns the root of the tree.
		//		 
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DLy e()
		{
			return cch;
		}

		//
		//		 * Sets the root to null and clears the queue.
		//		 
		public virtual void L()
		{
			// R is reset here too, so the size is zero after a clear.
			cch = null;
			R = 0;
		}

		//
		//		 * Returns true, if the tree is empty, i.e. no elements within.
		//		 
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool b()
		{
			return cch == null;
		}

		//
		//		 * Returns the minimum element of the BottomUpSearchTree without deleting
		//		 * it.
		//		 
		[System.Runtime.CompilerServices.SpecialName]
		public virtual object i()
		{
			// Returns null for an empty tree, which keeps the leftmost descent from reaching a
			// null root.
			return b() ? null : Q(cch).o;
		}

		//
		//		 * Returns the minimum element of the BottomUpSearchTree and deletes it.
		//		 * 
		//		 * @return
		//		 
		public virtual object D()
		{
			if (b())
			{
				return null;
			}
			object minimum = Q(cch).o;
			AA(minimum);
			return minimum;
		}

		//
		//		 * Returns true if x is in the tree and false otherwise
		//		 * 
		//		 * @param x
		//		 * @return
		//		 
		public virtual bool Ab(object element)
		{
			return !(AC(element) == null);
		}

		//
		//		 * Returns the number of elements in the BottomUpSearchTree
		//		 * 
		//		 * @return
		//		 
		public virtual int K()
		{
			return R;
		}

		//
		//		 * Removes the element x from the search tree.
		//		 
		public abstract void AA(object p0);

		//
		//		 * Inserts a new element x into the search tree. If the element is already
		//		 * in the tree nothing happens. @param x
		//		 
		public abstract void Ah(object p0);

		//
		//		 * Compares two elements in the tree using the comparer given to the
		//		 * queue in the constructor.
		//		 * 
		//		 * @param o1
		//		 * @param o2
		//		 * @return
		//		 
		protected virtual int wm(object first, object second)
		{
			return comparer.Compare(first, second);
		}

		//
		//		 * Searches for x within the tree.
		//		 * @param p
		//		 *            x, the element to find
		//		 * @return the tree node holding x or null if x is not within.
		//		 
		protected virtual DLy AC(object element)
		{
			// Smaller keys go left, equal or larger go right.
			for (DLy node = cch; node != null; node = wm(element, node.o) < 0 ? node.w : node.P)
			{
				if (wm(element, node.o) == 0)
				{
					return node;
				}
			}
			return null;
		}

		//
		//		 * swaps the contents of two nodes.
		//		 * 
		//		 * @param from
		//		 *            the node to remove the contents from
		//		 * @param p
		//		 *            the node to put the contents into.
		//		 
		protected static void L(DLy from, DLy to)
		{
			object content = from.o;
			from.o = to.o;
			to.o = content;
		}

		//
		//		 * Takes a node p and descends on the left paths until the leftmost path is
		//		 * reached. Hence this is employed twice, the first to get the minimum
		//		 * element of the tree and the second to get its successor.
		//		 * @param p
		//		 * @return
		//		 
		protected virtual DLy Q(DLy node)
		{
			// The leftmost node holds the smallest element.
			while (node.w != null)
			{
				node = node.w;
			}
			return node;
		}

		//
		//		 * Takes the successor in order of y.
		//		 
		protected virtual DLy r(DLy node)
		{
			// With no right subtree, the successor is the first ancestor reached from its left
			// child; null after the maximum.
			if (node.P == null)
			{
				DLy parent = node.S;
				while (parent != null)
				{
					if ((object)node != (object)parent.P)
					{
						break;
					}
					node = parent;
					parent = parent.S;
				}
				return parent;
			}
			else
			{
				return Q(node.P);
			}
		}

		//
		//		 * Returns all elements in the queue in an arbitrary oredering, because
		//		 * order is virtual.
		//		 
		public virtual Df n()
		{
			return X().H();
		}

		//
		//		 * Returns all elements in the queue in an arbitrary oredering, because
		//		 * order is virtual.
		//		 
		public virtual DX X()
		{
			DX elements = new DX();
			if (e() != null)
			{
				// The in-order walk yields ascending comparer order; the recursion depth equals
				// the tree height.
				Collect(e(), elements);
			}
			return elements;
		}

		//
		//		 * Walks recursive through the tree and collects all elements.
		//		 * 
		//		 * @param y4
		//		 * @param collection
		//		 
		private void Collect(DLy node, DX elements)
		{
			if (node.B() != null)
			{
				Collect(node.B(), elements);
			}
			elements.Add(node.o);
			if (node.g() != null)
			{
				Collect(node.g(), elements);
			}
		}
	}
}
