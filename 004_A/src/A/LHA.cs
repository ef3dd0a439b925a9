namespace A
{
	/// <summary> A tree implementation that is used to implement a priority queue efficiently.
	/// This implementation uses fix-up routines up and down that are not
	/// recursive in nature.
	/// </summary>
	internal class LHA
	{
		
		/// <summary> The array that is used internally to store objects.</summary>
		private PEA[] heap;
		/// <summary> The number of objects in the queue.</summary>
		private int size;
		
		/// <summary> Creates a new {@link A.LHA} with the specified number of entries preallocated.
		/// The queue does not grow, so <code>capacity</code> is the maximum number of elements.
		/// </summary>
		/// <param name="capacity">Heap array size limit.
		/// </param>
		public LHA(int capacity)
		{
			// Slot 0 holds the sift-up sentinel and slot size+1 a copy used by the sift-down, so
			// two cells beyond capacity are needed; inserting more than capacity elements
			// overflows the array.
			heap = new PEA[capacity + 2];
			size = 0;
		}
		
		/// <summary> Inserts the specified object in the queue with the specified priority.
		/// </summary>
		/// <param name="priority">The priority of the element.
		/// </param>
		/// <param name="element">The element to insert.
		/// </param>
		public virtual void  S(int priority, PEA element)
		{
			size++;
			element.R = priority;
			// Each element records its own heap index in U, so removal and priority changes can
			// start at its slot without a search.
			element.U = size;
			this.L(size, element);
		}
		
		/// <summary> Removes all of the elements from the queue.</summary>
		public virtual void  U()
		{
			int index = 1;
			while (index <= size)
			{
				heap[index] = null;
				index++;
			}
			size = 0;
		}
		
		/// <summary>This method pops up <code>element</code>. However, it starts with the leaf
		/// <code>position</code> (which is empty).
		/// </summary>
		/// <param name="position">The empty position to start the pop up (leaf).
		/// </param>
		/// <param name="element">The element to pop up.
		/// </param>
		public virtual void  L(int position, PEA element)
		{
			// The sentinel in slot 0 stops the loop at the root: once position is 1, parent is 0
			// and the comparison of an element with itself fails, so no bounds check is needed.
			heap[0] = element;
			// sentinel
			int parent = position / 2;
			PEA parentElement = heap[parent];
			while (parentElement.R > element.R)
			{
				heap[position] = parentElement;
				parentElement.U = position;
				position = parent;
				parent >>= 1;
				parentElement = heap[parent];
			}
			heap[position] = element;
			element.U = position;
		}
		
		/// <summary> This method pushes <code>element</code> down from <code>position</code>.
		/// <code>position</code> must be a valid position in the tree.
		/// </summary>
		/// <param name="position">The empty position that should be filled by element.
		/// </param>
		/// <param name="element">The element that is pushed down.
		/// </param>
		public virtual void  R(int position, PEA element)
		{
			int child = position << 1;
			// Copies the last element one slot past the end, so the right-child read at size+1
			// never sees a stale or null entry.
			heap[size + 1] = heap[size];
			
			//end of heaparray is safe.
			
			
			while (child <= size)
			{
				PEA smaller = heap[child]; //child is the left child
				// child < size ensures a right child exists; ties keep the left child.
				if (child < size && heap[child + 1].R < smaller.R)
				{
					smaller = heap[child = child + 1];
				}
				//get smaller child element
				if (element.R > smaller.R)
				{
					//move child up
					heap[position] = smaller; smaller.U = position;
				}
				else
				{
					break;
				} 
				position = child;
				child <<= 1;
			}
			heap[position] = element; element.U = position;
		}
		
		/// <summary> Removes the specified object from the queue.</summary>
		/// <param name="element">The element to remove.
		/// </param>
		public virtual void  R(PEA element)
		{
			PEA last = heap[size];
			heap[size] = null;
			size--;
			if (element != last)
			{
				// if not last element we really
				// have to reinsert it !
				if (last.R <= element.R)
				{
					L(element.U, last);
				}
				else
				{
					this.R(element.U, last);
				}
			}
		}
		
		/// <summary> Sets the priority of the specified object to the new priority <code>priority</code>
		/// and moves the object up in the queue to match the new priority.
		/// </summary>
		/// <param name="element">The object that has to be modified.
		/// </param>
		/// <param name="priority">The new priority.
		/// </param>
		public virtual void  R(PEA element, int priority)
		{
			// Only sifts up, so this is correct only for a priority that is not larger than the
			// old one.
			element.R = priority;
			this.L(element.U, element);
		}
		
		/// <summary> Returns the smallest object of the queue.
		/// 
		/// </summary>
		/// <returns> Returns the value of the smallest element.
		/// </returns>
		public virtual PEA L()
		{
			// Index 1 is the root, so parent is i/2 and children are 2i and 2i+1; on an empty
			// queue this returns null after a clear, or a stale entry otherwise.
			return heap[1];
			// array starts with 1 for ease of use with bit shifting.
		}
		
		
		public virtual bool R()
		{
			return size == 0;
		}
		
		/// <summary> Gets the size of the queue.
		/// 
		/// </summary>
		/// <returns> The size of the queue.
		/// </returns>
		public virtual int S()
		{
			return size;
		}
	}
}
