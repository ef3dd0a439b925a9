/*
 * Binary min-heap of YCo entries ordered by an arbitrary key P through the IComparer passed to the
 * constructor, laid out from slot 1 like LLj, with each entry's slot kept in y. Mc(key, data)
 * inserts and returns the entry, and w removes any entry. r, ML and Mc(entry, key) re-key an
 * entry, J peeks at the smallest and N gives the count.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace i
{
	internal sealed class LLP
	{
		private LLP.YCo[] items;

		private int count;

		private int capacity;

		private IComparer comparer;

		internal sealed class YCo
		{
			internal object h;

			internal object P;

			internal int y;

			internal YCo(object key, object data, int index)
			{
				this.P = key;
				this.h = data;
				this.y = index;
			}
		}

		public LLP(int initialCapacity, IComparer comparer)
		{
			this.items = new LLP.YCo[initialCapacity + 2];
			this.count = 0;
			this.capacity = initialCapacity;
			this.comparer = comparer;
		}

		public LLP.YCo Mc(object key, object data)
		{
			if (this.count == this.capacity)
			{
				this.capacity += 1024;
				LLP.YCo[] grown = new LLP.YCo[this.capacity + 2];
				FN.Fw.X<Array, Array>(this.items, 0, grown, 0, this.items.Length, 874, '\u030C');
				this.items = grown;
			}
			this.count++;
			LLP.YCo entry = new LLP.YCo(key, data, this.count);
			this.SiftUp(this.count, entry);
			return entry;
		}

		public void o()
		{
			// Nulls the whole array, including the slot 0 sentinel and the slot past count that
			// sift-down writes.
			int index = this.items.Length - 1;
			while (index >= 0)
			{
				this.items[index] = null;
				index--;
			}
			this.count = 0;
		}

		internal void SiftUp(int position, LLP.YCo entry)
		{
			// Slot 0 stops the climb at the root only if the comparer returns 0 or less when a key
			// is compared with itself.
			this.items[0] = entry;
			for (int parent = position / 2; this.comparer.Compare(this.items[parent].P, entry.P) > 0; parent >>= 1)
			{
				this.items[position] = this.items[parent];
				this.items[position].y = position;
				position = parent;
			}
			this.items[position] = entry;
			entry.y = position;
		}

		internal void SiftDown(int position, LLP.YCo entry)
		{
			int child = position << 1;
			this.items[this.count + 1] = this.items[this.count];
			while (child <= this.count)
			{
				LLP.YCo smaller = this.items[child];
				if (child < this.count && this.comparer.Compare(this.items[child + 1].P, smaller.P) < 0)
				{
					smaller = this.items[++child];
				}
				if (this.comparer.Compare(entry.P, smaller.P) <= 0)
				{
					break;
				}
				this.items[position] = smaller;
				smaller.y = position;
				position = child;
				child <<= 1;
			}
			this.items[position] = entry;
			entry.y = position;
		}

		public void w(LLP.YCo entry)
		{
			LLP.YCo last = this.items[this.count];
			this.items[this.count] = null;
			this.count--;
			if ((object)entry == (object)last)
			{
				return;
			}
			// Ties send the last entry up from the vacated slot; a larger key sends it down.
			if (this.comparer.Compare(last.P, entry.P) <= 0)
			{
				this.SiftUp(entry.y, last);
				return;
			}
			this.SiftDown(entry.y, last);
		}

		public void r(LLP.YCo entry, object key)
		{
			entry.P = key;
			this.SiftUp(entry.y, entry);
		}

		public void Mc(LLP.YCo entry, object key)
		{
			// A smaller new key goes through r (sift up); an equal or larger one goes through ML
			// (sift down).
			if (this.comparer.Compare(key, entry.P) < 0)
			{
				this.r(entry, key);
				return;
			}
			this.ML(entry, key);
		}

		public void ML(LLP.YCo entry, object key)
		{
			entry.P = key;
			this.SiftDown(entry.y, entry);
		}

		public LLP.YCo J()
		{
			return this.items[1];
		}

		[SpecialName]
		public bool a()
		{
			return this.count == 0;
		}

		public int N()
		{
			return this.count;
		}
	}
}
