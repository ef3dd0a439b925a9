namespace A
{
    using Comparer = System.Collections.IComparer;

	// a priority queue implemented via a heap, ordered by a comparer
	internal class ComparerPriorityQueue
	{
		/// <summary>
		/// The heap is 1-based: slot 0 is a scratch sentinel for UpHeap, and slot size+1 is a spare
		/// for DownHeap. This is why arrays are always sized capacity + 2.
		/// </summary>
		private Node[] heap;
		private int size;
		private int capacity;
		private Comparer comparer = null;

        public ComparerPriorityQueue(int capacity, Comparer comparer)
		{
			heap = new Node[capacity + 2];
			size = 0;
			this.capacity = capacity;
			this.comparer = comparer;
		}


		// create and insert a node into the queue
		public virtual Node Add(object key, object data)
		{
            // When full, the array grows by 1024 slots. The old contents, including both spare
            // slots, are copied at the same indices, so every Node.index stays valid.
            if (size == capacity)
            {
                capacity += 1024;
                Node[] grown = new Node[capacity + 2];
                System.Array.Copy(heap, 0, grown, 0, heap.Length);
                heap = grown;
			}

			size++;
			// add node to heap
			Node node = new Node(key, data, size);
			// The new node starts at the last slot and only needs to move up, since it has no
			// children yet.
			UpHeap(size, node);
			return node;
		}


		// tabula rasa
		public virtual void Clear()
		{
			// This clears every slot, including the sentinel at 0 and the spare at size+1, so no
			// old node stays referenced.
			for (int i = heap.Length - 1; i >= 0; i--)
			{
				heap[i] = null;
			}

			size = 0;
		}


		// Move node at index up to its correct place.
		internal virtual void UpHeap(int index, Node node)
		{
			// root avoids special case check
			heap[0] = node;
			// compute where node's parent is, and get it
			int parentIndex = index >> 1;
			Node parent = heap[parentIndex];

			// while node's key is smaller than its parent's,
			// shift down the parent and update index
			while (comparer.Compare(parent.key, node.key) > 0)
			{
				heap[index] = parent;
				// Every move must update Node.index. Callers keep Node handles, and Remove and the
				// key changes locate nodes by that field alone.
				parent.index = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = heap[parentIndex];
			}

			// found node's correct index; put it there.
			heap[index] = node;
			node.index = index;
		}


		// Move node at index down to its correct place.
		internal virtual void DownHeap(int index, Node node)
		{
			// start from node at index and work down
			int child = index << 1;

			// This keeps the spare slot after the last element filled, so slot size+1 always holds
			// a node.
			heap[size + 1] = heap[size];
			while (child <= size)
			{
				Node smaller = heap[child];

				// find the smaller child
				if (child < size && comparer.Compare(heap[child + 1].key, smaller.key) < 0)
					smaller = heap[++child];
				// On a tie the node stops here rather than sinking further.
				if (comparer.Compare(node.key, smaller.key) <= 0)
					break;

				// move the smaller child up
                heap[index] = smaller;
				smaller.index = index;
				index = child;
				// compute left child
				child <<= 1;
			}

            heap[index] = node;
			node.index = index;
		}


		// remove a node and put the last node at its correct place
		public virtual void Remove(Node node)
		{
			// The last node fills the hole. If the removed node was last, no slot is left to fix.
			Node last = heap[size];
			heap[size] = null;
			size--;
			if (node != last)
			{
				// The filler only needs to sink if its key is larger than the removed key;
				// otherwise it may need to rise. A larger key cannot rise, because the removed
				// node was already below its parent.
				if (comparer.Compare(last.key, node.key) > 0)
					DownHeap(node.index, last);
				else
					UpHeap(node.index, last);
			}
			// otherwise, just return.
		}


		// cause a lowering of the node's key and then restore the queue
		public virtual void DecreaseKey(Node node, object key)
		{
			// The caller must pass a key no larger than the current one. Only an upward move is
			// tried.
			node.key = key;
			UpHeap(node.index, node);
		}


		// Reset the key by putting the node at its correct place.
		public virtual void ChangeKey(Node node, object key)
		{
			// Equal keys take the IncreaseKey path. DownHeap stops at once, so the result is a
			// no-op move.
			if (comparer.Compare(key, node.key) < 0)
				DecreaseKey(node, key);
			else
				IncreaseKey(node, key);
		}


		// cause a raising of the node's key and then restore the queue
		public virtual void IncreaseKey(Node node, object key)
		{
			// The caller must pass a key no smaller than the current one. Only a downward move is
			// tried.
			node.key = key;
			DownHeap(node.index, node);
		}


		// return the lesser element
		public virtual Node Min()
		{
			// This returns null on an empty queue, because slot 1 is cleared on removal and on
			// Clear.
			return(heap[1]);
		}


		// return true if empty
		[System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsEmpty()
		{
			return(size == 0);
		}


		// return the size of the queue 
		public virtual int Size()
		{
			return(size);
		}


		internal class Node
		{
			// the node data 
			internal object data;
			// the node key 
			internal object key;
			// the node's index 
			internal int index;

			internal Node(object key, object data, int index)
			{
				this.key = key;
				this.data = data;
				this.index = index;
			}
		}
	}
}
