namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Priority queue for arbitrary objects with double priorities, backed by a binary heap.
	/// The heap node of each element is stored and looked up through the given data acceptor and provider.
	/// </summary>
	public class DoublePriorityQueue {
		private DoubleBinaryHeap heap;
		private IDataProvider heapNodeProvider;
		private IDataAcceptor heapNodeAcceptor;

		/// <summary>
		/// Creates a new queue with the given initial capacity.
		/// </summary>
		/// <param name="capacity">The initial capacity of the heap.</param>
		/// <param name="heapNodeProvider">Provides the heap node stored for an element.</param>
		/// <param name="heapNodeAcceptor">Stores the heap node of an element.</param>
		public DoublePriorityQueue( int capacity, IDataProvider heapNodeProvider, IDataAcceptor heapNodeAcceptor ){
			// The acceptor and provider must read and write the same per-element store, since
			// every lookup depends on finding the node that Add stored.
			this.heapNodeProvider = heapNodeProvider;
			this.heapNodeAcceptor = heapNodeAcceptor;
			this.heap = new DoubleBinaryHeap(capacity);
		}

		/// <summary>
		/// Adds the element with the given priority.
		/// </summary>
		public virtual void Add( object element, double priority ){
			// Adding an element that is already queued overwrites its stored node, so the earlier
			// heap node can no longer be reached through this queue.
			DoubleBinaryHeap.HeapNode node = heap.Insert(priority, element);
			heapNodeAcceptor.Set(element, node);
		}

		/// <summary>
		/// Decreases the priority of the given element.
		/// </summary>
		public virtual void DecreasePriority( object element, double priority ){
			// Assumes the element is queued; if nothing is stored for it, the null node is passed
			// straight to the heap.
			DoubleBinaryHeap.HeapNode node = (DoubleBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.DecreasePriority(node, priority);
		}

		/// <summary>
		/// Increases the priority of the given element.
		/// </summary>
		public virtual void IncreasePriority( object element, double priority ){
			DoubleBinaryHeap.HeapNode node = (DoubleBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.IncreasePriority(node, priority);
		}

		/// <summary>
		/// Changes the priority of the given element.
		/// </summary>
		public virtual void ChangePriority( object element, double priority ){
			DoubleBinaryHeap.HeapNode node = (DoubleBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.ChangePriority(node, priority);
		}

		/// <summary>
		/// Removes and returns the element with the least priority.
		/// </summary>
		public virtual object RemoveMin( ){
			// The stored node is set back to null after removal, so Contains reports false for
			// elements that have left the queue.
			DoubleBinaryHeap.HeapNode node = heap.GetMin();
			heap.Remove(node);
			object element = node.Data;
			// Only this reset and the one in Remove keep Contains accurate; removing through the
			// heap directly would leave a stale node behind.
			heapNodeAcceptor.Set(element, null);
			return element;
		}

		/// <summary>
		/// The element with the least priority.
		/// </summary>
		public virtual object Min {
			get {
				// Reads the minimum without removing it; the heap must not be empty.
				return heap.GetMin().Data;
			}
		}

		/// <summary>
		/// The least priority in the queue.
		/// </summary>
		public virtual double MinPriority {
			get {
				return heap.GetMin().Priority;
			}
		}

		/// <summary>
		/// Checks whether the element is in the queue.
		/// </summary>
		public virtual bool Contains( object element ){
			// Membership is true exactly when a node is stored for the element, set in Add and
			// cleared in RemoveMin and Remove.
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
		public virtual double GetPriority( object element ){
			// The element must be queued; otherwise the stored node is null and reading its
			// priority fails.
			DoubleBinaryHeap.HeapNode node = (DoubleBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			return node.Priority;
		}

		/// <summary>
		/// Removes the given element from the queue.
		/// </summary>
		public virtual void Remove( object element ){
			DoubleBinaryHeap.HeapNode node = (DoubleBinaryHeap.HeapNode)heapNodeProvider.Get(element);
			heap.Remove(node);
			heapNodeAcceptor.Set(element, null);
		}

		/// <summary>
		/// Removes all elements from the queue.
		/// </summary>
		public virtual void Clear( ){
			// Elements are removed one at a time so that each stored node is reset to null;
			// clearing only the heap would leave Contains returning true.
			while (!IsEmpty){
				RemoveMin();
			}
			heap.Clear();
		}

		/// <summary>
		/// Releases the resources held by the queue.
		/// </summary>
		public virtual void Dispose( ){
			// After this call the queue keeps no references, and any further use fails.
			heapNodeProvider = null;
			heapNodeAcceptor = null;
			heap = null;
		}
	}
}
