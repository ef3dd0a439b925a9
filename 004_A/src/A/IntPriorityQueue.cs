namespace A
{
    // a priority queue implemented via a heap, with int keys

	internal class IntPriorityQueue
	{
		/// <summary>
		/// The same 1-based heap layout as the other queues, with int keys. Unlike those, it clears
		/// its sentinel and spare slots after each move.
		/// </summary>
		private Node[] heap;
		private int size;
		private int capacity;

		public IntPriorityQueue(int capacity)
		{
			heap = new Node[capacity + 2];
			size = 0;
			this.capacity = capacity;
		}


		// create and insert a node into the queue
		public virtual Node Add(int key, object data)
		{
			// This grows by 1024 slots and copies at the same indices, so Node.index stays valid.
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
			UpHeap(size, node);
			return node;
		}


		// let queue be created anew
		public virtual void Clear()
		{
			// Only slots 1..size are cleared. The sentinel and spare are already nulled after each
			// heap operation here.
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
			// Slot 0 holds the node itself, so node.key < parent.key is false at the root and the
			// climb stops there.
			Node parent = heap[parentIndex];

			// while node's key is smaller than its parent's,
			// shift down the parent and update index
			while (node.key < parent.key)
			{
				heap[index] = parent;
				// Index fields must follow every move, because Node handles are used to reach
				// nodes later.
				parent.index = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = heap[parentIndex];
			}

			// found node's correct index; put it there.
			heap[index] = node;
			node.index = index;

			// The sentinel is cleared so the slot does not keep the node referenced.
			heap[0] = null;
		}


		// Move node at index down to its correct place.
		public virtual void DownHeap(int index, Node node)
		{
			// start from node at index and work down
			int child = index << 1;

			// The spare slot is filled for the loop and nulled again at the end of the method.
			heap[size + 1] = heap[size];
			while (child <= size)
			{
				Node smaller = heap[child];

				// find the smaller child
				if (child < size && heap[child + 1].key < smaller.key)
					smaller = heap[++child];

				// On equal keys, the node stops here.
				if (node.key <= smaller.key)
					break;

				heap[index] = smaller;
				smaller.index = index;
				index = child;
				child <<= 1;
			}

			heap[index] = node;
			node.index = index;
			heap[size + 1] = null;
		}


		// remove a node and put the last node at its correct place
		public virtual void Remove(Node node)
		{
			// The last node takes the removed node's place. It moves down if its key is larger,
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
		public virtual void DecreaseKey(Node node, int key)
		{
			// The new key must be no larger than the old one. Only upward movement is done.
			node.key = key;
			UpHeap(node.index, node);
		}


		// cause a raising of the node's key and then restore the queue
		public virtual void IncreaseKey(Node node, int key)
		{
			// The new key must be no smaller than the old one. Only downward movement is done.
			node.key = key;
			DownHeap(node.index, node);
		}


		// cause a reset of the node's key and then restore the queue
		public virtual void ChangeKey(Node node, int key)
		{
			// An equal key goes to IncreaseKey, which leaves the node where it is.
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
		private int KeyAt(int index)
		{
			if (heap[index] != null)
				return heap[index].key;
			// -1 stands for an empty slot here. A real key of -1 looks the same.
			return -1;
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
			internal int key;
			// the object 
			internal object data;
			// the index of node in the queue's array 
			internal int index;

			internal Node(int key, object data, int index)
			{
				this.key = key;
				this.data = data;
				this.index = index;
			}
		}
	}
}
