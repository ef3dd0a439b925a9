/*
 * Min-heap of Entry handles keyed by a double Priority, stored from slot 1 of an array that grows
 * by 1024 when full. Add returns the Entry, and every sift keeps its Index equal to its slot, so
 * the handle can later go to Remove, DecreaseKey, IncreaseKey or ChangeKey. Peek reads the
 * smallest Priority at slot 1, and CheckHeap tests the order.
 */
using System;

namespace k
{
	internal sealed class DoubleHeap
	{
		internal sealed class Entry
		{
			internal double Priority;

			internal object Data;

			internal int Index;

			internal Entry(double priority, object data, int index)
			{
				this.Priority = priority;
				this.Data = data;
				this.Index = index;
			}
		}

		private DoubleHeap.Entry[] entries;

		private int size;

		private int capacity;

		public DoubleHeap(int capacity)
		{
			this.entries = new DoubleHeap.Entry[capacity + 2];
			this.size = 0;
			this.capacity = capacity;
		}

		public DoubleHeap.Entry Add(double priority, object data)
		{
			if (this.size == this.capacity)
			{
				this.capacity += 1024;
				DoubleHeap.Entry[] array = new DoubleHeap.Entry[this.capacity + 2];
				Array.Copy(this.entries, 0, array, 0, this.entries.Length);
				this.entries = array;
			}
			this.size++;
			DoubleHeap.Entry entry = new DoubleHeap.Entry(priority, data, this.size);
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

		public void SiftUp(int index, DoubleHeap.Entry entry)
		{
			this.entries[0] = entry;
			int parentIndex = index / 2;
			// Moves parents down into the hole instead of swapping; e.g. slots [2,5,7] and Add(1)
			// at 4: 5 moves to 4, 2 moves to 2, the slot-0 copy stops the loop, and 1 lands at 1.
			for (DoubleHeap.Entry parent = this.entries[parentIndex]; parent.Priority > entry.Priority; parent = this.entries[parentIndex])
			{
				this.entries[index] = parent;
				parent.Index = index;
				index = parentIndex;
				parentIndex >>= 1;
			}
			this.entries[index] = entry;
			entry.Index = index;
		}

		public void SiftDown(int index, DoubleHeap.Entry entry)
		{
			int child = index << 1;
			this.entries[this.size + 1] = this.entries[this.size];
			while (child <= this.size)
			{
				DoubleHeap.Entry smaller = this.entries[child];
				if (child < this.size && this.entries[child + 1].Priority < smaller.Priority)
				{
					smaller = this.entries[++child];
				}
				// Equal priorities stop the descent, so an entry never sinks below an equal one.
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
		}

		public void Remove(DoubleHeap.Entry entry)
		{
			DoubleHeap.Entry last = this.entries[this.size];
			this.entries[this.size] = null;
			this.size--;
			if (entry != last)
			{
				// last came from the bottom, so a larger Priority sinks from the freed slot and
				// any other rises.
				if (last.Priority > entry.Priority)
				{
					this.SiftDown(entry.Index, last);
				}
				else
				{
					this.SiftUp(entry.Index, last);
				}
			}
		}

		public void DecreaseKey(DoubleHeap.Entry entry, double priority)
		{
			// Only sifts up, so the new priority must not exceed the old one; ChangeKey picks the
			// direction when that is unknown.
			entry.Priority = priority;
			this.SiftUp(entry.Index, entry);
		}

		public void IncreaseKey(DoubleHeap.Entry entry, double priority)
		{
			entry.Priority = priority;
			this.SiftDown(entry.Index, entry);
		}

		public void ChangeKey(DoubleHeap.Entry entry, double priority)
		{
			if (priority < entry.Priority)
			{
				this.DecreaseKey(entry, priority);
				return;
			}
			this.IncreaseKey(entry, priority);
		}

		public DoubleHeap.Entry Peek()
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
				// Each slot from 2 is checked against its parent i/2; e.g. size 5 checks 2 and 3
				// against 1, and 4 and 5 against 2, stopping at the first child below its parent.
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
