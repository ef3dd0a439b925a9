/*
 * Keeps entries in a binary min-heap ordered by double priority, using slots 1 to p, with slot i's
 * children at 2i and 2i+1. swim and sink move entries up or down and rewrite each moved entry's
 * index, so the handle from add can be given back to remove, decreaseEntry, increaseEntry or
 * updateEntry. When full, the array grows by 1024 slots, plus two spare slots used for slot 0 and
 * slot p+1.
 */
using System;

namespace K
{
	internal sealed class eIh
	{
		internal sealed class entry
		{
			internal double priority;
			internal System.Object element;
			internal int index;
			
			internal entry(double priority, System.Object element, int index)
			{
				this.priority = priority;
				this.element = element;
				this.index = index;
			}
		}
		private entry[] heap;
		private int p;
		private int maxSize;

		public eIh(int maxsize)
		{
			heap = new entry[maxsize + 2];
			p = 0;
			maxSize = maxsize;
		}

		public entry add(double newPriority, System.Object element)
		{
			entry[] tmpHeap;
			if (p == maxSize)
			{
				maxSize += 1024;
				tmpHeap = new entry[maxSize + 2];
				Array.Copy(heap, 0, tmpHeap, 0, heap.Length);
				heap = tmpHeap;
			}
			p++;

			entry tmp = new entry(newPriority, element, p);
			swim(p, tmp);

			return tmp;
		}


		public void createEmptyHeap()
		{
			for (int i = 1; i <= p; i++)
			{
				heap[i] = null;
			}
			p = 0;
		}

		public void swim(int index, entry node)
		{
			// Slot 0 holds node as a stop marker, so the climb ends at index 1 without a bounds
			// test; the marker stays there afterward.
			heap[0] = node;

			int parent = index / 2;

			entry v = heap[parent];
			while (v.priority > node.priority)
			{
				heap[index] = v;
				v.index = index;

				index = parent;
				parent >>= 1;
				v = heap[parent];
			}
			heap[index] = node;
			node.index = index;
		}

		public void sink(int index, entry node)
		{
			int child = index << 1;

			heap[p + 1] = heap[p];
			while (child <= p)
			{
				entry childValue = heap[child];

				if (child < p)
				{
					if (heap[child + 1].priority < childValue.priority)
						childValue = heap[++child];
				}
				if (node.priority <= childValue.priority)
					break;

				heap[index] = childValue;
				childValue.index = index;
				index = child;
				child <<= 1;
			}

			heap[index] = node;
			node.index = index;
		}

		public void remove(entry node)
		{
			entry lastEntry = heap[p];
			heap[p] = null;
			p--;

			if (node != lastEntry)
			{
				// Written as not-greater, so a NaN on either side makes the comparison false and
				// takes the swim branch.
				if (!(lastEntry.priority > node.priority))
					swim(node.index, lastEntry);
				else
					sink(node.index, lastEntry);
			}
		}

		public void decreaseEntry(entry node, double newPriority)
		{
			node.priority = newPriority;
			swim(node.index, node);
		}

		public void increaseEntry(entry node, double newPriority)
		{
			node.priority = newPriority;
			sink(node.index, node);
		}

		public void updateEntry(entry node, double newPriority)
		{
			// Only a strictly smaller priority takes the swim path; equal or larger ones sink.
			if (newPriority < node.priority)
			{
				decreaseEntry(node, newPriority);
				return;
			}
			increaseEntry(node, newPriority);
		}

		public entry getFirstEntry()
		{
			return heap[1];
		}

		public bool Empty
		{
			get
			{
				return (p == 0);
			}
		}

		public int size()
		{
			return (p);
		}

		// check invertation of heap-ordering (for debugging)
		public bool test()
		{
			for (int i = 2; i <= p; i++)
			{
				if (heap[i].priority < heap[i / 2].priority)
				{
					BO.p("check failed at " + i);
					BO.p("child = " + heap[i].priority + " parent = " + heap[i / 2].priority);
					return false;
				}
			}
			return true;
		}
	}
}
