/*
 * Keeps entries in a binary min-heap ordered by int priority, stored from index 1, with the
 * children of slot i at 2i and 2i+1. Each entry records its current slot in index, and swim and
 * sink rewrite it whenever they move an entry, so the handle returned by add can later be passed
 * to remove or update. The array grows by 1024 slots when full and has two spare slots: index 0
 * for swim's stop marker and index p+1 written by sink.
 */
using System;

namespace K
{
	internal sealed class eIF
	{
		internal sealed class entry
		{
			internal int priority;
			internal System.Object element;
			internal int index;
			
			internal entry(int priority, System.Object element, int index)
			{
				this.priority = priority;
				this.element = element;
				this.index = index;
			}
		}
		private entry[] heap;
		private int p;
		private int maxSize;

		public eIF(int maxsize)
		{
			heap = new entry[maxsize + 2];
			p = 0;
			maxSize = maxsize;
		}

		public entry add(int newPriority, System.Object element)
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
			// Putting node in slot 0 stops the climb at the root: at parent 0 the loop compares
			// node with itself, which is not greater, so node lands at index 1.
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

			heap[0] = null; // release the reference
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

			heap[p + 1] = null; // release the reference
		}

		public void remove(entry node)
		{
			entry lastEntry = heap[p];
			heap[p] = null;
			p--;

			// The last entry fills the removed slot. If its priority is at most the removed one it
			// can only need to move up, otherwise down; removing the last entry itself needs no
			// move.
			if (node != lastEntry)
			{
				if (lastEntry.priority <= node.priority)
					swim(node.index, lastEntry);
				else
					sink(node.index, lastEntry);
			}
		}

		public void decreaseKey(entry node, int newPriority)
		{
			node.priority = newPriority;
			swim(node.index, node);
		}

		public void increaseKey(entry node, int newPriority)
		{
			node.priority = newPriority;
			sink(node.index, node);
		}

		public void update(entry node, int newPriority)
		{
			// An equal priority goes to increaseKey, whose sink leaves the entry in place because
			// its children are not smaller.
			if (newPriority < node.priority)
			{
				decreaseKey(node, newPriority);
				return;
			}
			increaseKey(node, newPriority);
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

		// check invertation of heap-ordering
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
