using com.zaldania.algorithms;
using System;


namespace com.zaldania.algorithms
{
	/// <summary>
	/// A skeleton implementation of this interface to minimize the effort required
	/// in implementing it.
	/// </summary>
	internal abstract class YES : MES, DBE
	{
		/// <summary>
		/// A modification count used to make iterators fail fast.
		/// </summary>
		protected int vn;

		public abstract object NS(int index);

		public virtual void M(int index, object item)
		{
			throw new NotSupportedException("not supported by this list");
		}

		public override bool M(object item)
		{
			// Appending is expressed as inserting at Count, so a subclass only has to support
			// indexed insert.
			M(Count, item);
			return true;
		}

		/// <summary>
		/// Reports true even when the collection is empty.
		/// </summary>
		public virtual bool D(int index, DES collection)
		{
			HG iterator = collection.HE();
			int offset = 0;
			while (iterator.I)
			{
				M(index + offset, iterator.Z());
				offset++;
			}
			return true;
		}

		public override void Clear()
		{
			// The default Clear removes the whole range through a list iterator, one element at a
			// time.
			EC(0, Count);
		}

		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			else if (!(obj is DBE))
			{
				return false;
			}

			HG first = HE();
			HG second = ((DBE)obj).HE();
			while (first.I)
			{
				if (!second.I)
				{
					return false;
				}
				object c = first.Z();
				object o = second.Z();
				if (c == null ? o != null : !c.Equals(o))
				{
					return false;
				}
			}
			// Both sequences must end together; a longer obj makes the lists unequal.
			return !second.I;
		}

		public override int GetHashCode()
		{
			int hash = 1;
			HG iterator = HE();
			object element;
			while (iterator.I)
			{
				element = iterator.Z();
				// Order-sensitive hash: each step is hash * 31 plus the element hash, with null
				// counted as 0. For elements with hashes 2 and 3 the result is (31 + 2) * 31 + 3 =
				// 1026.
				hash = 31 * hash + (element == null ? 0 : element.GetHashCode());
			}
			return hash;
		}

		public virtual int IndexOf(object o)
		{
			HG iterator = UE();
			int index = 0;
			if (o == null)
			{
				while (iterator.I)
				{
					if (iterator.Z() == null)
					{
						return index;
					}
					index++;
				}
			}
			else
			{
				while (iterator.I)
				{
					object element = iterator.Z();
					if (o.Equals(element))
					{
						return index;
					}
					index++;
				}
			}
			return -1;
		}

		public override HG HE()
		{
			return new Iterator(this);
		}

		/// <summary>
		/// The whole list is always scanned, so the last matching index is returned, or -1 if there
		/// is none.
		/// </summary>
		public virtual int ES(object o)
		{
			HG iterator = UE();
			int lastIndex = -1;
			int index = 0;
			if (o == null)
			{
				while (iterator.I)
				{
					if (iterator.Z() == null)
					{
						lastIndex = index;
					}
					index++;
				}
			}
			else
			{
				while (iterator.I)
				{
					object element = iterator.Z();
					if (o.Equals(element))
					{
						lastIndex = index;
					}
					index++;
				}
			}
			return lastIndex;
		}

		public virtual JBE UE()
		{
			return UE(0);
		}

		public virtual JBE UE(int index)
		{
			return new ListIterator(this, index);
		}

		public virtual object CS(int index)
		{
			throw new NotSupportedException("Method not supported by this list");
		}

		public virtual void EC(int fromIndex, int toIndex)
		{
			HG iterator = UE(fromIndex);
			// Each step removes the element under the iterator, so later elements slide into its
			// place. The loop only counts the removals and stops early if the list runs out.
			for (int i = fromIndex; i < toIndex; i++)
			{
				if (!iterator.I)
				{
					return;
				}
				iterator.Z();
				iterator.Q();
			}
		}

		public virtual object SS(int index, object item)
		{
			throw new NotSupportedException("not supported by this list");
		}

		public virtual DBE PS(int fromIndex, int toIndex)
		{
			// A from index equal to the to index is allowed and gives an empty view.
			if (fromIndex > toIndex)
			{
				throw new System.ArgumentException("Given indices are out of order");
			}
			else if (fromIndex < 0 || toIndex > Count)
			{
				throw new System.IndexOutOfRangeException("Index value out of range");
			}
			// This list is both root and backing of the view, so changes made directly on it
			// invalidate the view.
			return new SubList(this, this, fromIndex, toIndex);
		}

		#region System.Collections.IList Members
		int System.Collections.IList.Add(object value)
		{
			M(value);
			// Reports Count - 1, the index of the new element, on the assumption that M appended
			// it.
			return this.Count - 1;
		}

		public void Insert(int index, object value)
		{
			M(index, value);
		}

		void System.Collections.IList.Remove(object value)
		{
			Remove(value);
		}

		public void RemoveAt(int index)
		{
			CS(index);
		}

		public object this[int index]
		{
			get
			{
				return NS(index);
			}
			set
			{
				SS(index, value);
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
		#endregion

		/// <summary>
		/// The iterator returned by HE()
		/// </summary>
		private sealed class Iterator : HG
		{
			/// <summary>
			/// A copy of the modification count used to check for
			/// modifications to the list
			/// </summary>
			private int expectedModCount;

			/// <summary>
			/// <tt>true</tt> if the iterator hasn't currently iterated over an element
			/// </summary>
			private bool noCurrentElement;

			/// <summary>
			/// Position within the list
			/// </summary>
			private int position;
			private readonly YES list;

			/// <summary>
			/// default constructor
			/// </summary>
			/// <param name="list"> The list to iterate over.</param>
			public Iterator(YES list)
			{
				this.list = list;
				expectedModCount = this.list.vn;
				noCurrentElement = true;
				position = 0;
			}

			/// <summary>
			/// Returns a boolean value if a Iterator has more objects elem.
			/// </summary>
			/// <returns>Returns true if a Iterator has more objects elem. Otherwise returns false.</returns>
			public bool I
			{
				get
				{
					if (expectedModCount != list.vn)
					{
						throw new bm();
					}
					// Count is read on every call, so the end follows removals made through Q.
					return position < list.Count;
				}
			}

			/// <summary>
			/// Returns a ESList.Element;
			/// </summary>
			/// <returns>Returns a ESList.Element;</returns>
			public object Z()
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				try
				{
					object o = list.NS(position);
					position++;
					noCurrentElement = false;
					return o;
				}
				catch (System.IndexOutOfRangeException)
				{
					throw new System.InvalidOperationException("Iterator has no next element");
				}
			}

			/// <summary>
			/// Removes an element.
			/// </summary>
			public void Q()
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				if (noCurrentElement)
				{
					throw new System.InvalidOperationException("Iterator not moved yet or current item already removed");
				}
				// The position steps back onto the element just returned, so the next Z reads the
				// element that slid into its place.
				list.CS(position = position - 1);
				// The iterator takes on the list's new count after its own removal, so only
				// changes from outside make it fail.
				expectedModCount = list.vn;
				noCurrentElement = true;
			}
		}

		/// <summary>
		/// Bidirectional iterator over the list that starts at a given index.
		/// </summary>
		private sealed class ListIterator : JBE
		{
			/// <summary>
			/// A copy of the modification count used to check for
			/// modifications to the list
			/// </summary>
			private int expectedModCount;

			/// <summary>
			/// <tt>true</tt> if the iterator hasn't currently iterated over an element
			/// </summary>
			internal bool noCurrentElement;

			/// <summary>
			/// The currently accessed index
			/// </summary>
			internal int lastIndex;

			/// <summary>
			/// The position in the virtual structure between index cursor - 1 and cursor
			/// </summary>
			internal int cursor;

			/// <summary>
			/// A copy of the size of the underlying list
			/// </summary>
			internal int end;
			private readonly int startIndex;
			private readonly YES list;

			/// <summary>
			/// Constructor, the parameter define the virtual beginning of the iteration
			/// </summary>
			/// <param name="list"> The list to iterate over.</param>
			/// <param name="startIndex"> The index to start at.</param>
			public ListIterator(YES list, int startIndex)
			{
				this.list = list;
				this.startIndex = startIndex;
				expectedModCount = this.list.vn;
				noCurrentElement = true;
				lastIndex = -1;
				// The cursor sits between elements: Z reads at the cursor, and H reads at cursor -
				// 1.
				cursor = startIndex;
				// end is a snapshot of Count, kept up to date only by this iterator's own D and Q;
				// outside changes are caught by the vn check.
				end = this.list.Count;
			}

			/// <summary>
			/// Inserts an element at the current position.
			/// </summary>
			/// <param name="item"> Element to be inseted</param>
			public void D(object item)
			{
				if (expectedModCount == list.vn)
				{
					list.M(cursor, item);
					expectedModCount = list.vn;
					// After an insert there is no current element, so M and Q must wait for
					// another Z or H.
					lastIndex = -1;
					// The cursor moves past the inserted item, so the next Z returns the element
					// that was at the cursor before.
					cursor++;
					end++;
				}
				else
				{
					throw new bm();
				}
				if (!noCurrentElement)
				{
					noCurrentElement = true;
				}
			}

			/// <summary>
			/// Returns a boolean value if this Iterator has more objects elem.
			/// </summary>
			/// <returns>Returns true if a Iterator has more objects elem. Otherwise returns false.</returns>
			public bool I
			{
				get
				{
					if (expectedModCount != list.vn)
					{
						throw new bm();
					}
					return cursor < end;
				}
			}

			/// <summary>
			/// Returns a boolean value if this Iterator has previous elements.
			/// </summary>
			/// <returns>Returns true if a Iterator has previous elements. Otherwise returns false.</returns>
			public bool O
			{
				get
				{
					if (expectedModCount != list.vn)
					{
						throw new bm();
					}
					// This tests against 0, not against startIndex, so H can walk back before the
					// starting index.
					return cursor > 0;
				}
			}

			/// <summary>
			/// Returns the index of the element which is reached by the next call of Z().
			/// </summary>
			/// <returns>Returns the index of element</returns>
			public int U()
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				return cursor;
			}

			/// <summary>
			/// Returns the index of the prior element which will reach over H().
			/// </summary>
			/// <returns>returns the index of the prior element</returns>
			public int J()
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				return cursor - 1;
			}

			/// <summary>
			/// Returns the previous Element in the Iterator.
			/// </summary>
			/// <returns>The previous Element in the Iterator.</returns>
			public object H()
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				else if (O)
				{
					// The cursor moves back first, and the element it now points at is read.
					object o = list.NS(cursor -= 1);
					lastIndex = cursor;
					noCurrentElement = false;
					return o;
				}
				else
				{
					throw new System.InvalidOperationException("Iterator has no next element");
				}
			}

			/// <summary>
			/// Replaces last Element which reached over next or Previous.
			/// </summary>
			/// <param name="item"> Element which replace the old.</param>
			public void M(object item)
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				else if (lastIndex == -1)
				{
					throw new System.InvalidOperationException();
				}
				// Replacing an element does not count as a structural change, so the iterator
				// stays valid.
				list.SS(lastIndex, item);
			}

			/// <summary>
			/// Returns a ESList.Element;
			/// </summary>
			/// <returns>Returns a ESList.Element;</returns>
			public object Z()
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				else if (I)
				{
					object o = list.NS(cursor);
					lastIndex = cursor;
					cursor += 1;
					noCurrentElement = false;
					return o;
				}
				else
				{
					throw new System.InvalidOperationException("Iterator has no next element");
				}
			}

			/// <summary>
			/// Removes an element.
			/// </summary>
			public void Q()
			{
				if (expectedModCount != list.vn)
				{
					throw new bm();
				}
				else if (noCurrentElement || lastIndex == -1)
				{
					throw new System.InvalidOperationException("Iterator not moved yet or current item already removed");
				}
				// lastIndex is the element last returned by Z or H. It lies before the cursor
				// after Z, and at the cursor after H.
				list.CS(lastIndex);
				expectedModCount = list.vn;
				// the cursor only moves back if the removed element lay before it
				if (lastIndex < cursor)
				{
					cursor--;
				}
				lastIndex = -1;
				end--;
				noCurrentElement = true;
			}
		}

		/// <summary>
		/// A view on a range of a given list that delegates its operations to the backing list.
		/// </summary>
		private class SubList : YES
		{
			private int subSize;
			private readonly int offset;
			private int end;
			private int backingModCount;
			private int rootModCount;
			private readonly YES backing;
			private readonly YES root;
			internal SubList(YES root, YES backing, int fromIndex, int toIndex)
				: base()
			{
				this.root = root;
				this.backing = backing;
				// The view keeps the counts of its direct backing list and of the root list, so a
				// change from outside either one is detected.
				UpdateModCounts();
				end = toIndex;
				offset = fromIndex; // beginning
				subSize = toIndex - fromIndex; // size
			}

			public override void M(int index, object item)
			{
				CheckModCounts();
				int position = index + offset;
				// Insert positions up to end are allowed, so inserting at the view's end appends
				// inside the backing list.
				if (position > end)
				{
					throw new System.IndexOutOfRangeException("Index value out of range: " + index);
				}
				// The view's own counters move before the backing call. If the backing insert
				// throws, they have already changed.
				vn++;
				subSize++;
				end++;
				backing.M(position, item);
				// The counts are taken again after this view's own change, which keeps the view
				// valid while outside changes still fail it.
				UpdateModCounts();
			}

			/// <summary>
			/// Stores the modification counts of the backing and the root list.
			/// </summary>
			private void UpdateModCounts()
			{
				backingModCount = backing.vn;
				rootModCount = (root == null) ? 0 : root.vn;
			}

			/// <summary>
			/// Checks that the backing and the root list were not modified from outside.
			/// </summary>
			private void CheckModCounts()
			{
				if (backingModCount != backing.vn)
				{
					throw new bm();
				}
				if (root != null)
				{
					if (root.vn != rootModCount)
					{
						throw new bm();
					}
				}
			}

			/// <summary>
			/// Extract the Subcollection from this Collection.
			/// </summary>
			/// <param name="fromIndex"> Beginning index.</param>
			/// <param name="toIndex"> End index.</param>
			/// <returns>Return ESList as Subcollection.</returns>
			public override DBE PS(int fromIndex, int toIndex)
			{
				CheckModCounts();
				if (fromIndex > toIndex)
				{
					throw new System.ArgumentException("Given indices are out of order");
				}
				else if (fromIndex < 0 || toIndex > Count)
				{
					throw new System.IndexOutOfRangeException("Index value out of range");
				}
				// A nested view backs onto this view but keeps the same root, so a root change
				// invalidates every level.
				return new SubList(root, this, fromIndex, toIndex);
			}

			public override bool D(int index, DES collection)
			{
				CheckModCounts();
				int position = index + offset;
				if (position > end)
				{
					throw new System.IndexOutOfRangeException("Index value out of range: " + index);
				}
				// The size is raised by collection.Count before the insert, which assumes the
				// backing inserts all of the elements.
				subSize += collection.Count;
				end += collection.Count;
				vn++;
				bool result = backing.D(position, collection);
				UpdateModCounts();
				return result;
			}

			public override void EC(int fromIndex, int toIndex)
			{
				CheckModCounts();
				int start = fromIndex + offset;
				int stop = toIndex + offset;
				// A from index beyond the view's end throws, as does one at the end unless the range
				// is empty. The to index is not checked against the view, so stop may reach past end
				// in the backing list.
				if (start > end || (start == end && start != stop))
				{
					throw new System.IndexOutOfRangeException("Index value out of range: " + fromIndex);
				}
				backing.EC(start, stop);
				UpdateModCounts();
				vn++;
				// The shrink amount is capped at subSize. For subSize 5 with from 2 and to 9 the
				// view shrinks by min(9, 5) - 2 = 3.
				end -= System.Math.Min(toIndex, subSize) - fromIndex;
				subSize -= System.Math.Min(toIndex, subSize) - fromIndex;
			}

			public override object CS(int index)
			{
				CheckModCounts();
				int position = index + offset;
				// Only the upper bound is checked here; a negative index maps to a backing
				// position before the view and depends on the backing list's own checks.
				if (position >= end)
				{
					throw new System.IndexOutOfRangeException("Index value out of range: " + index);
				}
				subSize--;
				end--;
				vn++;
				object result = backing.CS(position);
				UpdateModCounts();
				return result;
			}

			public override object SS(int index, object item)
			{
				CheckModCounts();
				int position = index + offset;
				if (position >= end)
				{
					throw new System.IndexOutOfRangeException("Index value out of range: " + index);
				}
				object o = backing.SS(position, item);
				UpdateModCounts();
				return o;
			}

			/// <summary>
			/// To insert the Element on the virtual End of this Collection.
			/// </summary>
			/// <param name="collection">Elements to be inserted.</param>
			public override bool D(DES collection)
			{
				return D(Count, collection);
			}

			public override HG HE()
			{
				CheckModCounts();
				return base.HE();
			}

			/// <summary>
			/// Looking for the Element of the specified Index in this collection, and return him.
			/// </summary>
			/// <param name="index"> Specified Index</param>
			/// <returns> Element of the specified Index in this collection.</returns>
			public override object NS(int index)
			{
				CheckModCounts();

				int position = index + offset;
				if (position >= end)
				{
					throw new System.IndexOutOfRangeException("Index value out of range: " + index);
				}
				return backing.NS(position);
			}

			public override void Clear()
			{
				CheckModCounts();
				// The base Clear removes the view's range through iterators, which check and
				// update the counts each step; the counts are stored again afterwards.
				base.Clear();
				UpdateModCounts();
			}

			public override int Count
			{
				get
				{
					// Even reading the size checks the counts, so a view with stale counts fails
					// on every use.
					CheckModCounts();
					return subSize;
				}
			}
		}//Subclass
	}
}
