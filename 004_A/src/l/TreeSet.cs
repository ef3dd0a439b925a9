/*
 * Sorted set that stores each item as a key in a Fux tree, with one shared sentinel object as
 * every value. Add and Remove base their results on whether the tree hands back that sentinel, and
 * the other members pass straight through to the tree.
 */
using System;
using System.Collections;

namespace l
{
	// a sorted set backed by a tree
	internal sealed class TreeSet : FxJ, Fep, ICloneable
	{
		/// <summary>
		/// Only this class puts this object into the tree, so a returned reference equal to it
		/// means the item was already there.
		/// </summary>
		private static readonly object present = new object();
		private Fux tree;

		public TreeSet()
		{
			tree = new Fux();
		}

		public TreeSet(un items) : this()
		{
			p(items);
		}

		public TreeSet(IComparer comparer)
		{
			tree = new Fux(comparer);
		}

		public override bool Add(object item)
		{
			return tree.W(item, present) != present;
		}

		public override void Clear()
		{
			tree.xh();
		}

		public object Clone()
		{
			// MemberwiseClone would share the tree, so the copy gets its own clone of it.
			TreeSet clone = (TreeSet)MemberwiseClone();
			clone.tree = (Fux)tree.Clone();
			return clone;
		}

		public override bool Contains(object item)
		{
			return tree.xk(item);
		}

		public IComparer er()
		{
			return tree.MA();
		}

		public object eZ()
		{
			return tree.Me();
		}

		public object Mp()
		{
			return tree.MM();
		}

		public override bool Empty
		{
			get { return tree.Empty; }
		}

		public override up x()
		{
			return ((un)tree.xq()).x();
		}

		public override bool Remove(object item)
		{
			return tree.xF(item) == present;
		}

		public override int Count
		{
			get { return tree.xG(); }
		}
	}
}
