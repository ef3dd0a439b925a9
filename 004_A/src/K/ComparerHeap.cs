/*
 * Min-heap of Entry handles ordered by an IComparer on Key, kept from slot 1 of a growable array
 * so slot i's children sit at 2i and 2i+1. Every placement goes through SiftUp or SiftDown, which
 * move a hole and rewrite each moved entry's Index. That keeps entries[e.Index] == e, so the Entry
 * returned by Add can later be passed to Remove or a key-change method. Peek reads the smallest
 * key at slot 1.
 */
using System;
using System.Collections;

namespace k
{
	internal sealed class ComparerHeap
	{
		internal sealed class Entry
		{
			internal object Data;

			internal object Key;

			internal int Index;

			internal Entry(object key, object data, int index)
			{
				this.Key = key;
				this.Data = data;
				this.Index = index;
			}
		}

		private ComparerHeap.Entry[] entries;

		private int size;

		private int capacity;

		private IComparer comparer;

		public ComparerHeap(int capacity, IComparer comparer)
		{
			// Two spare slots: slot 0 is SiftUp's stop marker and slot size+1 is written by
			// SiftDown.
			this.entries = new ComparerHeap.Entry[capacity + 2];
			this.size = 0;
			this.capacity = capacity;
			this.comparer = comparer;
		}

		public ComparerHeap.Entry Add(object key, object data)
		{
			if (this.size == this.capacity)
			{
				// Grows by a fixed 1024; e.g. capacity 10 (array 12) becomes 1034 (array 1036) on
				// the eleventh Add.
				this.capacity += 1024;
				ComparerHeap.Entry[] array = new ComparerHeap.Entry[this.capacity + 2];
				Array.Copy(this.entries, 0, array, 0, this.entries.Length);
				this.entries = array;
			}
			this.size++;
			ComparerHeap.Entry entry = new ComparerHeap.Entry(key, data, this.size);
			this.SiftUp(this.size, entry);
			return entry;
		}

		public void Clear()
		{
			for (int i = this.entries.Length - 1; i >= 0; i--)
			{
				this.entries[i] = null;
			}
			this.size = 0;
		}

		internal void SiftUp(int index, ComparerHeap.Entry entry)
		{
			this.entries[0] = entry;
			int parentIndex = index / 2;
			// entries[0] is entry itself, so at the root parentIndex is 0 and comparing the key
			// with itself is not above 0, ending the loop.
			for (ComparerHeap.Entry parent = this.entries[parentIndex]; this.comparer.Compare(parent.Key, entry.Key) > 0; parent = this.entries[parentIndex])
			{
				this.entries[index] = parent;
				parent.Index = index;
				index = parentIndex;
				parentIndex >>= 1;
			}
			this.entries[index] = entry;
			entry.Index = index;
		}

		internal void SiftDown(int index, ComparerHeap.Entry entry)
		{
			int child = index << 1;
			this.entries[this.size + 1] = this.entries[this.size];
			while (child <= this.size)
			{
				ComparerHeap.Entry smaller = this.entries[child];
				if (child < this.size && this.comparer.Compare(this.entries[child + 1].Key, smaller.Key) < 0)
				{
					smaller = this.entries[++child];
				}
				if (this.comparer.Compare(entry.Key, smaller.Key) <= 0)
				{
					break;
				}
				this.entries[index] = smaller;
				smaller.Index = index;
				index = child;
				child <<= 1;
			}
			this.entries[index] = entry;
			entry.Index = index;
		}

		public void Remove(ComparerHeap.Entry entry)
		{
			ComparerHeap.Entry last = this.entries[this.size];
			this.entries[this.size] = null;
			this.size--;
			if (entry != last)
			{
				// last came from the bottom: a key not above the removed one may need to rise into
				// the freed slot, a larger one to sink.
				if (this.comparer.Compare(last.Key, entry.Key) <= 0)
				{
					this.SiftUp(entry.Index, last);
				}
				else
				{
					this.SiftDown(entry.Index, last);
				}
			}
		}

		public void DecreaseKey(ComparerHeap.Entry entry, object key)
		{
			entry.Key = key;
			this.SiftUp(entry.Index, entry);
		}

		public void ChangeKey(ComparerHeap.Entry entry, object key)
		{
			if (this.comparer.Compare(key, entry.Key) < 0)
			{
				this.DecreaseKey(entry, key);
				return;
			}
			this.IncreaseKey(entry, key);
		}

		public void IncreaseKey(ComparerHeap.Entry entry, object key)
		{
			entry.Key = key;
			this.SiftDown(entry.Index, entry);
		}

		public ComparerHeap.Entry Peek()
		{
			return this.entries[1];
		}

		public bool IsEmpty
		{
			get
			{
				return this.size == 0;
			}
		}

		public int Size()
		{
			return this.size;
		}
	}
}
