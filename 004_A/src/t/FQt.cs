/*
 * Keeps the same slot-indexed binary min-heap with double priorities. Each entry stores its slot
 * in e, so callers can remove or re-prioritise it in place. Insertion sifts up, and removal fills
 * the hole from the last slot.
 */
using System;

namespace t
{
	internal sealed class FQt
	{
		internal sealed class GjT
		{
			internal double i;
			internal object Q;
			internal int e;

			internal GjT(double priority, object data, int index)
			{
				i = priority;
				Q = data;
				e = index;
			}
		}

		private FQt.GjT[] items;
		private int size;
		private int capacity;

		public FQt(int initialCapacity)
		{
			items = new FQt.GjT[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
		}

		public FQt.GjT PZ(double priority, object data)
		{
			FQt.GjT[] grown;
			if (size == capacity)
			{
				capacity += 1024;
				grown = new FQt.GjT[capacity + 2];
				System.Array.Copy(items, 0, grown, 0, items.Length);
				items = grown;
			}
			size++;
			FQt.GjT entry = new FQt.GjT(priority, data, size);
			AQ(size, entry);
			return entry;
		}

		public void V()
		{
			for (int i = 1; i <= size; ++i)
			{
				items[i] = null;
			}
			size = 0;
		}

		public void AQ(int index, FQt.GjT entry)
		{
			// parent.i > entry.i is false once the parent is the entry itself in slot 0, which
			// ends the climb at the root.
			items[0] = entry;
			int parentIndex = index / 2;
			FQt.GjT parent = items[parentIndex];
			while (parent.i > entry.i)
			{
				items[index] = parent;
				parent.e = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = items[parentIndex];
			}
			items[index] = entry;
			entry.e = index;
		}

		public void PZ(int index, FQt.GjT entry)
		{
			int childIndex = index << 1;
			items[size + 1] = items[size];
			while (childIndex <= size)
			{
				FQt.GjT child = items[childIndex];
				if (childIndex < size)
				{
					if (items[childIndex + 1].i < child.i)
					{
						childIndex++;
						child = items[childIndex];
					}
				}
				if (entry.i <= child.i)
				{
					break;
				}
				items[index] = child;
				child.e = index;
				index = childIndex;
				childIndex <<= 1;
			}
			items[index] = entry;
			entry.e = index;
		}

		public void q(FQt.GjT entry)
		{
			FQt.GjT last = items[size];
			items[size] = null;
			size--;

			if (entry.Equals(last))
				return;
			
			// This test differs from last.i <= entry.i only when a NaN is involved, and a NaN then
			// takes the upward path.
			if (!(last.i > entry.i))
			{
				AQ(entry.e, last);
			}
			else
			{
				PZ(entry.e, last);
			}
		}

		public void k(FQt.GjT entry, double priority)
		{
			entry.i = priority;
			AQ(entry.e, entry);
		}

		public void AQ(FQt.GjT entry, double priority)
		{
			entry.i = priority;
			PZ(entry.e, entry);
		}

		/// <summary>
		/// A lower priority climbs through k; anything else, whether equal, higher or NaN, sinks
		/// through AQ.
		/// </summary>
		public void PZ(FQt.GjT entry, double priority)
		{
			if (priority < entry.i)
			{
				k(entry, priority);
			}
			else
			{
				AQ(entry, priority);
			}
		}

		public FQt.GjT VB()
		{
			return items[1];
		}

		public bool a()
		{
			return size == 0;
		}


		public int VV()
		{
			return size;
		}


		/// <summary>
		/// This debug check confirms that no child's priority is below its parent's. It reports the
		/// first failing slot through rw.b and returns false.
		/// </summary>
		public bool Vt()
		{
			for (int i = 2; i <= size; ++i)
			{
				if (items[i].i < items[i / 2].i)
				{
					rw.b("check failed at " + i);
					rw.b("child = " + items[i].i + 
						" parent = " + items[i / 2].i);
					return false;
				}
			}
			return true;
		}

	}
}
