namespace A
{
    // a priority queue implemented via a heap, with double keys

	internal class DoublePriorityQueue
	{
		/// <summary>
		/// The same 1-based heap layout as ComparerPriorityQueue, with double keys compared
		/// directly.
		/// </summary>
		private Node[] heap;
		private int size;
		private int capacity;

		public DoublePriorityQueue(int capacity)
		{
			heap = new Node[capacity + 2];
			size = 0;
			this.capacity = capacity;
		}

		// create and insert a node into the queue
		public virtual Node Add(double key, object data)
		{
            // This grows by 1024 slots and copies at the same indices, so Node.index values stay
            // valid.
            if (size == capacity)
            {
                capacity += 1024;
                Node[] grown = new Node[capacity + 2];
                System.Array.Copy(heap, 0, grown, 0, heap.Length);
                heap = grown;
			}

			size++;
			Node node = new Node(key, data, size);
			UpHeap(size, node);
			return node;
		}

		public virtual void Clear()
		{
			// Only slots 1..size are cleared. The sentinel at 0 and the spare at size+1 keep their
			// references.
			for (int i = 1; i <= size; i++)
			{
				heap[i] = null;
			}

			size = 0;
		}


		// Move node at index up to its correct place.
		public virtual void UpHeap(int index, Node node)
		{
			// root avoids special case check
			heap[0] = node;
			// compute where node's parent is, and get it
			int parentIndex = index >> 1;
			Node parent = heap[parentIndex];

			// while node's key is smaller than its parent's,
			// shift down the parent and update index
			while (parent.key > node.key)
			{
				heap[index] = parent;
				// Index fields must track array positions. Remove and the key changes find nodes
				// only through them.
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
		public virtual void DownHeap(int index, Node node)
		{
			// start from node at index and work down
			int child = index << 1;
			// This keeps the spare slot after the last element filled, as in the comparer-based
			// heap.
			heap[size + 1] = heap[size];
			while (child <= size)
			{
				Node smaller = heap[child];
				// find the smaller child
				if (child < size && heap[child + 1].key < smaller.key)
					smaller = heap[++child];
				// Ties stop the descent, so equal keys stay where they are.
				if (node.key <= smaller.key)
					break;

				heap[index] = smaller;
				smaller.index = index;
				index = child;
				child <<= 1;
			}

			heap[index] = node;
			node.index = index;
		}


		// remove a node and put the last node at its correct place
		public virtual void Remove(Node node)
		{
			// The last node fills the removed node's slot, then moves down if its key is larger,
			// otherwise up.
			Node last = heap[size];
			heap[size] = null;
			size--;

			if (node != last)
			{
				if (last.key > node.key)
					DownHeap(node.index, last);
				else
					UpHeap(node.index, last);
			}
			// otherwise, just return.
		}


		// cause a lowering of the node's key and then restore the queue
		public virtual void DecreaseKey(Node node, double key)
		{
			// The key must not be larger than before. Only upward movement is done.
			node.key = key;
			UpHeap(node.index, node);
		}


		// cause a raising of a node's key and restore the queue
		public virtual void IncreaseKey(Node node, double key)
		{
			// The key must not be smaller than before. Only downward movement is done.
			node.key = key;
			DownHeap(node.index, node);
		}


		// cause a reset of a node's key and restore the queue
		public virtual void ChangeKey(Node node, double key)
		{
			// An equal key goes to IncreaseKey, where DownHeap leaves the node in place.
			if (key < node.key)
				DecreaseKey(node, key);
			else
				IncreaseKey(node, key);
		}


		// return the lesser element
		public virtual Node Min()
		{
			// This is null when the queue is empty.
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


		public virtual bool CheckHeap()
		{
			// This checks the min-heap rule that no child is smaller than its parent at i / 2. It
			// reports the first failing index.
			for (int i = 2; i <= size; i++)
				if (heap[i].key < heap[i / 2].key)
				{
					HDC.T("check failed at " + i);
					HDC.T("child = " + heap[i].key + 
                          " parent = " + heap[i / 2].key);
					return false;
				}
			return true;
		}

		// these are debugging things, more convenient than casting in the debugger
		private double KeyAt(int index)
		{
			if (heap[index] != null)
				return heap[index].key;
			// NaN marks an empty slot, because any real key could be a valid value.
			return double.NaN;
		}


		private object DataAt(int index)
		{
			if (heap[index] != null)
				return heap[index].data;
			return null;
		}


		internal class Node
		{
			// the key 
			internal double key;
			// the object 
			internal object data;
			// the index of node in the queue's array 
			internal int index;

			internal Node(double key, object data, int index)
			{
				this.key = key;
				this.data = data;
				this.index = index;
			}
		}
	}
}
