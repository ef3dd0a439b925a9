namespace k
{
	/// <summary>
	/// Binary heap of nodes ordered by their priority.
	/// </summary>
	internal sealed class NodeHeap
	{
		private HeapNode[] items;
		private int size;

		/// <summary>
		/// Slot 0 holds a sentinel and slot size plus 1 is a scratch slot, so the array needs n
		/// plus 2 entries for n nodes.
		/// </summary>
		public NodeHeap(int n)
		{
			items = new HeapNode[n + 2];
			size = 0;
		}

		public void insert(int priority, HeapNode node)	// put a node in the queue
		{
			size++;
			node.priority = priority;
			node.index = size;
			siftUp(size, node);
		}

		public void clear()	// empty the queue
		{
			int i;
			for (i = 1; i <= size; i++)
				items[i] = null;
			size = 0;
		}

		public void siftUp(int position, HeapNode node)	// move a node up the queue as its priority decreases
		{
			// The node is placed in slot 0 as a sentinel, so the loop stops at the root without a
			// bound check.
			items[0] = node;
			int parent;
			for (parent = position / 2; node.priority < items[parent].priority; items[position] = items[parent], items[position].index = position, position = parent, parent /= 2) ;
			items[position] = node;
			node.index = position;
		}

		public void siftDown(int position, HeapNode node)	// move a node down the queue as its priority increases
		{
			int child = position << 1;
			// The last item is copied past the end, so the right child compare never reads an
			// empty slot.
			items[size + 1] = items[size];
			for ( ; child <= size; items[position] = items[child], items[position].index = position, position = child, child <<= 1)
			{
				HeapNode temp = items[child];
				if (child < size && items[child + 1].priority < temp.priority)
				{
					temp = items[++child];
				}
				if (node.priority <= temp.priority) break;
			}
			items[position] = node;
			node.index = position;
		}

		public void remove(HeapNode node)	// remove a node from the queue
		{
			HeapNode last = items[size];
			items[size--] = null;
			if (node != last)
			{
				// The last item fills the slot of the removed node and moves down or up, depending
				// on its priority.
				if (last.priority > node.priority)
					siftDown(node.index, last);
				else
					siftUp(node.index, last);
			}
		}

		/// <summary>
		/// The new priority must not exceed the old one, because this only sifts up.
		/// </summary>
		public void decreaseKey(HeapNode node, int priority)	// reorder a node's queue
		{
			node.priority = priority;
			siftUp(node.index, node);
		}

		public HeapNode min()	// get the first (minimum) item from the queue
		{
			return items[1];
		}

		public bool IsEmpty	// check for an empty queue
		{
			get { return size == 0; }
		}

		public int count()	// report queue size
		{
			return size;
		}
	}

	/// <summary>
	/// Internal node representation of heap queue.
	/// </summary>
	internal sealed class HeapNode
	{
		internal int priority;
		internal Hg node;
		internal int predecessor;
		internal int index;	// index into queue

		internal HeapNode(Hg node, int predecessor)
		{
			this.node = node;
			this.predecessor = predecessor;
		}
	}
}
