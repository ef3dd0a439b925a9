/*
 * Holds the shared parts of a binary search tree: a root of eIe nodes, a count that subclasses
 * keep, and ordering by the IComparer passed in. Lookups, minimum, successor and in-order export
 * walk the tree here, while insert and remove are left to subclasses. deleteMin finds the smallest
 * key and hands it to remove. Empty tests the root, not m_count.
 */
using System.Collections;

namespace K
{
	internal abstract class eII
	{
		private IComparer m_c;
		protected eIe m_root;
		protected int m_count;

		public eII(IComparer comparer)
		{
			m_c = comparer;
		}

		public virtual eIe Root
		{
			get
			{
				return m_root;
			}
		}

		/// <summary>
		/// Resets the root and m_count.
		/// </summary>
		public virtual void @clear()
		{
			m_root = null;
			m_count = 0;
		}

		public virtual bool Empty
		{
			get
			{
				return m_root == null;
			}
		}

		public virtual object Min
		{
			get
			{
				if (!Empty)
					return minNode(m_root).m_key;
				else
					return null;
			}
		}
		public virtual object deleteMin()
		{
			if (!Empty)
			{
				object key = minNode(m_root).m_key;
				remove(key);
				return key;
			}
			else
				return null;
		}
		public abstract void remove(object key);
		public abstract void insert(object key);
		public virtual bool search(object key)
		{
			return findNode(key) != null;
		}
		public virtual int count()
		{
			return m_count;
		}

		protected virtual int Compare(object left, object right)
		{
			return m_c.Compare(left, right);
		}

		protected virtual eIe findNode(object key)
		{
			eIe ret;
			eIe n = m_root;
			while (n != null)
			{
                if (Compare(key, n.m_key) > 0)
                    n = n.m_right;
                else if (Compare(key, n.m_key) < 0)
                    n = n.m_left;
                else
                    return n;
			}
			ret = n;
			return ret;
		}

		/// <summary>
		/// Exchanges only keys, leaving nodes, links and balance fields in place.
		/// </summary>
		protected static void swap(eIe first,eIe second)
		{
			object tmp = first.m_key;
			first.m_key = second.m_key;
			second.m_key = tmp;
		}

		protected virtual eIe minNode(eIe n)
		{
			while (true)
			{
				if (n.m_left == null)
					break;
				n = n.m_left;
			}
			return n;
		}

		/// <summary>
		/// Returns the in-order successor of first: the leftmost node of its right subtree, or else
		/// the first ancestor reached from a left child, or null after the largest node.
		/// </summary>
		protected virtual eIe join(eIe first)
		{
			eIe ret;
            if (first.m_right != null)
                ret = minNode(first.m_right);
			else
			{
				eIe p = first.Parent;
                while (p != null && first == p.m_right)
                {
                    first = p;
                    p = p.Parent;
                }
                ret = p;
			}
			return ret;
		}

		public virtual eX entrySet()
		{
			return values().D();
		}

		public virtual eW values()
		{
			eW hashSet = new eW();
			if (Root != null)
			{
				writeValues2(Root, hashSet);
			}
			return hashSet;
		}

		/// <summary>
		/// Visits the left subtree, then the node, then the right subtree, so keys are added in
		/// ascending comparer order.
		/// </summary>
		private void writeValues2(eIe n, eW values)
		{
			if (n.getLeft() != null)
			{
				// go deep left
				writeValues2(n.getLeft(), values);
			}
            values.Add(n.m_key);
            if (n.getRight() != null)
			{
				// go deep right
				writeValues2(n.getRight(), values);
			}
		}
	}
}
