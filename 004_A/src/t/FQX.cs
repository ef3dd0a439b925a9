/*
 * Keeps the same slot-indexed binary min-heap as the integer version, but the priorities are
 * objects ordered by the IComparer given at construction. Each entry stores its slot in K, so a
 * held entry can be removed or re-prioritised in place.
 */
using System;

namespace t
{
	internal sealed class FQX
	{
		internal sealed class Gjs
		{
			internal object I;
			internal object y;
			internal int K;

			internal Gjs(object priority, object data, int index)
			{
				y = priority;
				I = data;
				K = index;
			}
		}

		private FQX.Gjs[] items;
		private int size;
		private int capacity;
		private System.Collections.IComparer comparer;

		public FQX(int initialCapacity, System.Collections.IComparer comparer)
		{
			items = new FQX.Gjs[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
			this.comparer = comparer;
		}

		public FQX.Gjs Pv(object priority, object data)
		{
			FQX.Gjs[] grown;
			if (size == capacity)
			{
				capacity += 1024;
				grown = new FQX.Gjs[capacity + 2];
				System.Array.Copy(items, 0, grown, 0, items.Length);
				items = grown;
			}
			size++;
			FQX.Gjs entry = new FQX.Gjs(priority, data, size);
			PK(size, entry);
			return entry;
		}

		public void N()
		{
			// Clears every slot, including the sentinel and the spare slots, not just slots
			// 1..size.
			for (int i = items.Length - 1; i >= 0; --i)
			{
				items[i] = null;
			}
			size = 0;
		}

		internal void PK(int index, FQX.Gjs entry)
		{
			// Slot 0 holds the entry as a sentinel, so the climb ends at the root as long as the
			// comparer returns 0 when an object is compared with itself. The entry reference stays
			// in slot 0 afterwards.
			items[0] = entry;
			int parentIndex = index / 2;
			FQX.Gjs parent = items[parentIndex];
			while (comparer.Compare(parent.y, entry.y) > 0)
			{
				items[index] = parent;
				parent.K = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = items[parentIndex];
			}
			items[index] = entry;
			entry.K = index;
		}

		internal void Pv(int index, FQX.Gjs entry)
		{
			int childIndex = index << 1;
			items[size + 1] = items[size];
			while (childIndex <= size)
			{
				FQX.Gjs child = items[childIndex];
				if (childIndex < size)
				{
					if (comparer.Compare(items[childIndex + 1].y, child.y) < 0)
					{
						childIndex++;
						child = items[childIndex];
					}
				}
				if (comparer.Compare(entry.y, child.y) <= 0)
				{
					break;
				}
				items[index] = child;
				child.K = index;
				index = childIndex;
				childIndex <<= 1;
			}
			items[index] = entry;
			entry.K = index;
		}

		public void q(FQX.Gjs entry)
		{
			FQX.Gjs last = items[size];
			items[size] = null;
			size--;

			if (entry.Equals(last))
				return;
			
			// When the last entry's priority compares at or below the removed one's, it climbs
			// from the hole; otherwise it sinks.
			if (comparer.Compare(last.y, entry.y) <= 0)
			{
				PK(entry.K, last);
			}
			else
			{
				Pv(entry.K, last);
			}
		}

		public void R(FQX.Gjs entry, object priority)
		{
			entry.y = priority;
			PK(entry.K, entry);
		}

		/// <summary>
		/// A lower new priority climbs and anything else sinks. For example, an entry at slot 2
		/// given a priority below the root's moves to slot 1.
		/// </summary>
		public void Pv(FQX.Gjs entry, object priority)
		{
			if (comparer.Compare(priority, entry.y) < 0)
			{
				R(entry, priority);
			}
			else
			{
				PK(entry, priority);
			}
		}

		public void PK(FQX.Gjs entry, object priority)
		{
			entry.y = priority;
			Pv(entry.K, entry);
		}

		public FQX.Gjs j()
		{
			return items[1];
		}

		public bool a()
		{
			return size == 0;
		}


		public int QN()
		{
			return size;
		}


		internal static char[] Nj;
	}
}
