using System;
using System.Collections;

namespace r
{
	/**
	 * An implementation of the {@link tf} interface using a balanced
	 * binary tree storage structure.
	 */
	internal sealed class YYG : YCw, YPj, ICloneable
	{
		public YYG()
		{
			tree = new YYq();
		}

		public YYG(tf collection) : this()
		{
			P(collection);
		}

		/**
		 * Constructs a sorted tree with a special
		 * comparator interface that determines the placement of elements inside
		 * the tree. Elements can later be inserted into the tree with the add method.
		 *
		 * @param comparer that determines the placement of an element in the tree.
		 */
		public YYG(IComparer comparer)
		{
			tree = new YYq(comparer);
		}

		/**
		 * A convenience method to retrieve the <code>Comparator</code> used by the tree.
		 */
		public IComparer hI()
		{
			return tree.hW();
		}

		/**
		 * Returns the last element of the tree in sorted order.
		 */
		public object hn()
		{
			return tree.hA();
		}

		/**
		 * Returns the first element of the tree in sorted order.
		 */
		public object hd()
		{
			return tree.hy();
		}

		/**
		 * Adds a new element to this <code>YYG</code>.
		 *
		 * <p>If the element does not exist in this tree, <code>TRUE</code> will
		 * be returned, but if the element already exists, <code>FALSE</code>
		 * will be returned.
		 *
		 * @param element to be added to the sorted tree.
		 * @return whether an element has been added.
		 */

		public override bool Add(object element)
		{
			// Elements are stored as keys with the shared Present marker; getting that marker back
			// means the element already existed, so nothing was added.
			return tree.A(element, Present) != Present;
		}

		/**
		 * Removes all elements from the <code>YYG</code> tree,
		 * and prepares it for reuse.
		 */
		public override void Clear()
		{
			tree.kQ();
		}

		/**
		 * Creates a new <code>YYG</code> tree with its own copy of the
		 * underlying storage.
		 *
		 * @return a newly created replica of this YYG tree.
		 */
		public object Clone()
		{
			YYG yyg = null;
			yyg = (YYG)(MemberwiseClone());
			// MemberwiseClone would share the tree, so the clone gets its own copy; elements
			// themselves are not cloned here.
			yyg.tree = (YYq)(tree.Clone());
			return yyg;
		}

		/**
		 * Determines if a given element exists within this <code>YYG</code> tree.
		 *
		 * @param element that may possibly reside within this tree.
		 * @return true if this tree contains the element.
		 */
		public override bool Contains(object element)
		{
			return tree.Qb(element);
		}

		/**
		 * Determines if the sorted tree is empty and has no elements inside it.
		 *
		 * @return true if the sorted tree is empty.
		 */
		public override bool Empty
		{
			get
			{
				return tree.get_Empty();
			}
		}

		/**
		 * Creates an iterator which can be utilized to enumerate the elements
		 * in this sorted tree.
		 *
		 * @return a new iterator that traverses the values in this tree in order.
		 */
		public override tG O()
		{
			return ((tf)(tree.kk())).O();
		}

		/**
		 * Removes an element from this <code>YYG</code> tree.
		 *
		 * @param element to be removed.
		 * @return true if it was removed.
		 */
		public override bool Remove(object element)
		{
			// Removal succeeds only when the returned value is the Present marker, i.e. the
			// element was in the tree.
			return tree.kQ(element) == Present;
		}

		/**
		 * Gets the number of elements currently stored in this tree.
		 *
		 * @return the number of elements in this sorted tree.
		 */
		public override int Count
		{
			get
			{
				return tree.QZ();
			}
		}

		/**
		 * The value stored with every element of the tree.
		 */
		private static readonly Object Present = new Object();

		/**
		 * A private YYq which is hidden from view on the interface.
		 */
		private YYq tree;
	}
}
