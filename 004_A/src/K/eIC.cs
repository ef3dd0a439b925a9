using System;

namespace K
{
	/// <summary>
	/// Binary min-heap keyed by comparer over 1-based slots. Slot 0 is a sentinel for swim, and
	/// slot p+1 is scratch space for sink.
	/// </summary>
	internal sealed class eIC
	{
		internal sealed class avlNode
		{
			internal System.Object priority;
			internal System.Object element;
			internal int index; // index in the heap (needs an update if an entry is swapped)
			
			internal avlNode(System.Object priority, System.Object element, int index)
			{
				this.priority = priority;
				this.element = element;
				this.index = index;
			}
		}
		internal static int max(int x, int y)
		{
			return System.Math.Max(x, y);
		}

		private avlNode[] heap; // the heap
		private int maxSize; // the max elements in the heap;
		private int p; // the number of elements in the heap
		private System.Collections.IComparer comparer; // a class to perfom comparison

		// creation
		public eIC(int maxsize, System.Collections.IComparer comp)
		{
			// Two spare slots: index 0 as a sentinel and p+1 as a copy of the last entry.
			heap = new avlNode[maxsize + 2];
			p = 0;
			maxSize = maxsize;
			comparer = comp;
		}


		// adds a new element to the heap
		public avlNode add(System.Object newPriority, System.Object element)
		{
			avlNode[] tmpHeap;
			// Grows by 1024 when full. For example, maxsize 10 means 12 slots, and the 11th add
			// reallocates 1036 slots.
			if (p == maxSize)
			{
				maxSize += 1024;
				tmpHeap = new avlNode[maxSize + 2];
				Array.Copy(heap, 0, tmpHeap, 0, heap.Length);
				heap = tmpHeap;
			}
			p++;

			avlNode tmp = new avlNode(newPriority, element, p);
			swim(p, tmp);

			return tmp;
		}

		// recreates the empty heap
		public void createEmptyHeap()
		{
			for (int i = heap.Length - 1; i >= 0; i--)
			{
				heap[i] = null;
			}
			p = 0;
		}

		// swims a new entry up the heap to its final position
		internal void swim(int index, avlNode node)
		{
			// The sentinel makes the loop stop at the root: comparing node with itself gives 0.
			heap[0] = node;

			int parent = index / 2;

			avlNode v = heap[parent];
			while (comparer.Compare(v.priority, node.priority) > 0)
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

		// sinks an entry down the heap to its final position
		internal void sink(int index, avlNode node)
		{
			int child = index << 1;

			// The copy keeps child+1 readable when p is odd, although the child < p guard already
			// skips it.
			heap[p + 1] = heap[p];
			while (child <= p)
			{
				avlNode childValue = heap[child];

				if (child < p)
				{
					if (comparer.Compare(heap[child + 1].priority, childValue.priority) < 0)
					{
						childValue = heap[++child];
					}
				}
				if (comparer.Compare(node.priority, childValue.priority) <= 0)
					break;

				heap[index] = childValue;
				childValue.index = index;
				index = child;
				child <<= 1;
			}

			heap[index] = node;
			node.index = index;
		}

		/// <summary>
		/// The node must currently be in this heap. The last entry fills the hole and moves up or
		/// down depending on its priority relative to the removed node.
		/// </summary>
		public void remove(eIC.avlNode node)
		{
			avlNode lastEntry;

			lastEntry = heap[p]; // get the last entry
			heap[p] = null; // make sure the last entry is deleted
			p--;

			if (node != lastEntry)
			{
				if (comparer.Compare(lastEntry.priority, node.priority) <= 0)
					swim(node.index, lastEntry);
				else
					sink(node.index, lastEntry);
			}
		}

		/// <summary>
		/// Correct only if the new priority is not larger. Otherwise use updateEntry.
		/// </summary>
		public void decreaseEntry(eIC.avlNode node, System.Object newPriority)
		{
			node.priority = newPriority;
			swim(node.index, node);
		}

		public void updateEntry(eIC.avlNode node, System.Object newPriority)
		{
			if (comparer.Compare(newPriority, node.priority) < 0)
			{
				decreaseEntry(node, newPriority);
				return;
			}
			increaseEntry(node, newPriority);
		}

		public void increaseEntry(eIC.avlNode node, System.Object newPriority)
		{
			node.priority = newPriority;
			sink(node.index, node);
		}

		public avlNode getFirstEntry()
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
	}

}
