namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Priority queue for arbitrary objects with integer priorities, backed by a binary heap.
	/// The heap node of each element is stored and looked up through the given data acceptor and provider.
	/// </summary>
	public class IntPriorityQueue {
		private IntBinaryHeap heap;
		private IDataProvider heapNodeProvider;
		private IDataAcceptor heapNodeAcceptor;

		/// <summary>
		/// Creates a new queue with the given initial capacity.
		/// </summary>
		/// <param name="capacity">The initial capacity of the heap.</param>
		/// <param name="heapNodeProvider">Provides the heap node stored for an element.</param>
		/// <param name="heapNodeAcceptor">Stores the heap node of an element.</param>
		public IntPriorityQueue( int capacity, IDataProvider heapNodeProvider, IDataAcceptor heapNodeAcceptor ){
			// The provider and acceptor must share one per-element store, since lookups rely on
			// the node written by Add.
			this.heapNodeProvider = heapNodeProvider;
			this.heapNodeAcceptor = heapNodeAcceptor;
			this.heap = new IntBinaryHeap(capacity);
		}

		/// <summary>
		/// Adds the element with the given priority.
		/// </summary>
		public virtual void Add( object element, int priority ){
			// Adding a queued element again overwrites its stored node, so the earlier heap node
			// becomes unreachable through this queue.
			IntBinaryHeap.HeapNode node = heap.Insert(priority, element);
			heapNodeAcceptor.Set(element, node);
		}

		/// <summary>
		/// Decreases the priority of the given element.
		/// </summary>
		public virtual void DecreasePriority( object element, int priority ){
			// The element must be queued; a missing entry passes a null node to the heap.
			IntBinaryHeap.HeapNode node = (IntBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.DecreasePriority(node, priority);
		}

		/// <summary>
		/// Increases the priority of the given element.
		/// </summary>
		public virtual void IncreasePriority( object element, int priority ){
			IntBinaryHeap.HeapNode node = (IntBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.IncreasePriority(node, priority);
		}

		/// <summary>
		/// Changes the priority of the given element.
		/// </summary>
		public virtual void ChangePriority( object element, int priority ){
			IntBinaryHeap.HeapNode node = (IntBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.ChangePriority(node, priority);
		}

		/// <summary>
		/// Removes and returns the element with the least priority.
		/// </summary>
		public virtual object RemoveMin( ){
			// The stored node is reset after removal, so Contains turns false for elements that
			// have left the queue.
			IntBinaryHeap.HeapNode node = heap.GetMin();
			heap.Remove(node);
			object element = node.Data;
			heapNodeAcceptor.Set(element, null);
			return element;
		}

		/// <summary>
		/// The element with the least priority.
		/// </summary>
		public virtual object Min {
			get {
				// The heap must not be empty when this is read.
				return heap.GetMin().Data;
			}
		}

		/// <summary>
		/// The least priority in the queue.
		/// </summary>
		public virtual int MinPriority {
			get {
				return heap.GetMin().Priority;
			}
		}

		/// <summary>
		/// Checks whether the element is in the queue.
		/// </summary>
		public virtual bool Contains( object element ){
			// An element counts as queued exactly while a non-null node is stored for it.
			return heapNodeProvider.Get(element) != null;
		}

		/// <summary>
		/// Whether the queue contains no elements.
		/// </summary>
		public virtual bool IsEmpty {
			get {
				return heap.IsEmpty();
			}
		}

		/// <summary>
		/// Returns the number of elements in the queue.
		/// </summary>
		public virtual int Size( ){
			return heap.Size();
		}

		/// <summary>
		/// Returns the current priority of the given element.
		/// </summary>
		public virtual int GetPriority( object element ){
			// Fails if the element is not queued, because the stored node is then null.
			IntBinaryHeap.HeapNode node = (IntBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			return node.Priority;
		}

		/// <summary>
		/// Removes the given element from the queue.
		/// </summary>
		public virtual void Remove( object element ){
			IntBinaryHeap.HeapNode node = (IntBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.Remove(node);
			heapNodeAcceptor.Set(element, null);
		}

		/// <summary>
		/// Removes all elements from the queue.
		/// </summary>
		public virtual void Clear( ){
			// Removing one element at a time resets each stored node, which clearing only the heap
			// would not do.
			while (!IsEmpty){
				RemoveMin();
			}
			heap.Clear();
		}

		/// <summary>
		/// Releases the resources held by the queue.
		/// </summary>
		public virtual void Dispose( ){
			// The queue cannot be used after this call.
			heapNodeProvider = null;
			heapNodeAcceptor = null;
			heap = null;
		}
	}
}
