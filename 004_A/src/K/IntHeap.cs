/*
 * Min-heap of Entry handles keyed by an int Priority, stored from slot 1 of an array with two
 * spare slots that grows by 1024 when full. Add returns the Entry, whose Index every sift keeps
 * equal to its slot, so it can later be passed to Remove or a key-change method. Peek reads the
 * minimum at slot 1, and CheckHeap tests the order.
 */
using System;

namespace k
{
	internal sealed class IntHeap
	{
		internal sealed class Entry
		{
			internal int Priority;

			internal object Data;

			internal int Index;

			internal Entry(int priority, object data, int index)
			{
				this.Priority = priority;
				this.Data = data;
				this.Index = index;
			}
		}

		private IntHeap.Entry[] entries;

		private int size;

		private int capacity;

		public IntHeap(int capacity)
		{
			this.entries = new IntHeap.Entry[capacity + 2];
			this.size = 0;
			this.capacity = capacity;
		}

		public IntHeap.Entry Add(int priority, object data)
		{
			if (this.size == this.capacity)
			{
				this.capacity += 1024;
				IntHeap.Entry[] array = new IntHeap.Entry[this.capacity + 2];
				Array.Copy(this.entries, 0, array, 0, this.entries.Length);
				this.entries = array;
			}
			this.size++;
			IntHeap.Entry entry = new IntHeap.Entry(priority, data, this.size);
			this.SiftUp(this.size, entry);
			return entry;
		}

		public void Clear()
		{
			for (int i = 1; i <= this.size; i++)
			{
				this.entries[i] = null;
			}
			this.size = 0;
		}

		public void SiftUp(int index, IntHeap.Entry entry)
		{
			this.entries[0] = entry;
			int parentIndex = index / 2;
			for (IntHeap.Entry parent = this.entries[parentIndex]; parent.Priority > entry.Priority; parent = this.entries[parentIndex])
			{
				this.entries[index] = parent;
				parent.Index = index;
				index = parentIndex;
				parentIndex >>= 1;
			}
			this.entries[index] = entry;
			entry.Index = index;
			// Clears the stop-marker write made at the start, so slot 0 holds no extra reference
			// to entry.
			this.entries[0] = null;
		}

		public void SiftDown(int index, IntHeap.Entry entry)
		{
			int child = index << 1;
			this.entries[this.size + 1] = this.entries[this.size];
			while (child <= this.size)
			{
				IntHeap.Entry smaller = this.entries[child];
				// Example: after removing the top of [1,3,2,4], SiftDown(1, 4) with size 3 picks
				// the 2 at slot 3, moves it to slot 1 and puts 4 at slot 3, giving [2,3,4].
				if (child < this.size && this.entries[child + 1].Priority < smaller.Priority)
				{
					smaller = this.entries[++child];
				}
				if (entry.Priority <= smaller.Priority)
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
			// Clears the copy made into slot size+1 at the start.
			this.entries[this.size + 1] = null;
		}

		public void Remove(IntHeap.Entry entry)
		{
			IntHeap.Entry last = this.entries[this.size];
			this.entries[this.size] = null;
			this.size--;
			if (entry != last)
			{
				// A last Priority not above the removed one may rise into the freed slot; a larger
				// one sinks.
				if (last.Priority <= entry.Priority)
				{
					this.SiftUp(entry.Index, last);
				}
				else
				{
					this.SiftDown(entry.Index, last);
				}
			}
		}

		public void DecreaseKey(IntHeap.Entry entry, int priority)
		{
			entry.Priority = priority;
			this.SiftUp(entry.Index, entry);
		}

		public void IncreaseKey(IntHeap.Entry entry, int priority)
		{
			entry.Priority = priority;
			this.SiftDown(entry.Index, entry);
		}

		public void ChangeKey(IntHeap.Entry entry, int priority)
		{
			// Priorities are compared with < and >, never subtracted, so extremes such as
			// int.MinValue still order correctly.
			if (priority < entry.Priority)
			{
				this.DecreaseKey(entry, priority);
				return;
			}
			this.IncreaseKey(entry, priority);
		}

		public IntHeap.Entry Peek()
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

		public bool CheckHeap()
		{
			for (int i = 2; i <= this.size; i++)
			{
				if (this.entries[i].Priority < this.entries[i / 2].Priority)
				{
					TN.G("check failed at " + i);
					TN.G("child = " + this.entries[i].Priority + " parent = " + this.entries[i / 2].Priority);
					return false;
				}
			}
			return true;
		}
	}
}
