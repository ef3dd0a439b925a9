namespace p
{
	/// <summary> Represents a priority queue of objects with integer priorities.
	/// The queue cell of each object is stored with and read from external maps.
	/// </summary>
	public class NodeListEnumerator
	{
		/// <summary>The underlying queue.</summary>
		private Guh queue;

		/// <summary>Provides the queue cell of each object in this queue.</summary>
		private Gt cellProvider;

		/// <summary>Stores the queue cell of each object in this queue.</summary>
		private uG cellAcceptor;

		/// <summary> Constructs a new priority queue for the given inputs.</summary>
		/// <param name="maxPriority">the size passed to the underlying queue.</param>
		/// <param name="cellProvider">provides the queue cell of each object.</param>
		/// <param name="cellAcceptor">stores the queue cell of each object.</param>
		public NodeListEnumerator(int maxPriority, Gt cellProvider, uG cellAcceptor)
		{
			this.cellProvider = cellProvider;
			this.cellAcceptor = cellAcceptor;
			queue = new Guh(maxPriority);
		}

		/// <summary> Adds the given object with the given priority.</summary>
		/// <param name="object_Renamed">the object to be added.</param>
		/// <param name="priority">the priority of the object.</param>
		public virtual void add(object object_Renamed, int priority)
		{
			// The cell is stored so later priority changes and removals can reach the object
			// directly instead of searching the queue. Adding the same object twice replaces its
			// stored cell, leaving the first cell in the queue with no way to reach it.
			Guh.jvW cell = queue.ql(priority, object_Renamed);
			cellAcceptor.V(object_Renamed, cell);
		}

		/// <summary> Decreases the priority of the given object.</summary>
		public virtual void decreasePriority(object object_Renamed, int priority)
		{
			// An object that is not in the queue yields a null cell, which is then passed on to
			// the queue unchanged.
			Guh.jvW cell = (Guh.jvW) cellProvider.g(object_Renamed);
			queue.L(cell, priority);
		}

		/// <summary> Increases the priority of the given object.</summary>
		public virtual void increasePriority(object object_Renamed, int priority)
		{
			Guh.jvW cell = (Guh.jvW) cellProvider.g(object_Renamed);
			queue.qX(cell, priority);
		}

		/// <summary> Changes the priority of the given object.</summary>
		public virtual void changePriority(object object_Renamed, int priority)
		{
			Guh.jvW cell = (Guh.jvW) cellProvider.g(object_Renamed);
			queue.ql(cell, priority);
		}

		/// <summary> Returns and removes the object with the lowest priority.</summary>
		/// <returns>the object with the lowest priority.</returns>
		public virtual object popFirst()
		{
			Guh.jvW firstCell = queue.t();
			queue.x(firstCell);
			object nextObject = firstCell.cav;
			// Clearing the stored cell is what makes contains report false afterwards. If this
			// step is skipped, a popped object would still look queued, and a later lookup would
			// return a cell that has already been removed.
			cellAcceptor.V(nextObject, null);
			return nextObject;
		}

		/// <summary> Gets the object with the lowest priority.</summary>
		public virtual object First
		{
			get
			{
				return queue.t().cav;
			}
		}

		/// <summary> Gets the lowest priority in this queue.</summary>
		public virtual int FirstPriority
		{
			get
			{
				return queue.t().t;
			}
		}

		/// <summary> Returns true if the given object is in this queue.</summary>
		public virtual bool contains(object object_Renamed)
		{
			// Depends on every removal path storing null for the object; the queue itself is never
			// asked.
			return cellProvider.g(object_Renamed) != null;
		}

		/// <summary> Gets whether this queue is empty.</summary>
		public virtual bool Empty
		{
			get
			{
				return queue.a();
			}
		}

		/// <summary> Returns the number of objects in this queue.</summary>
		public virtual int size()
		{
			return queue.F();
		}

		/// <summary> Returns the priority of the given object.</summary>
		public virtual int getPriority(object object_Renamed)
		{
			Guh.jvW cell = (Guh.jvW) cellProvider.g(object_Renamed);
			return cell.t;
		}

		/// <summary> Removes the given object from this queue.</summary>
		/// <param name="object_Renamed">the object to be removed from this queue.</param>
		public virtual void remove(object object_Renamed)
		{
			Guh.jvW cell = (Guh.jvW) cellProvider.g(object_Renamed);
			queue.x(cell);
			// Same rule as popFirst: an object counts as in the queue only while its stored cell
			// is non-null.
			cellAcceptor.V(object_Renamed, null);
		}

		/// <summary> Empties this queue.</summary>
		public virtual void clear()
		{
			// Popping one at a time clears each object's stored cell. A plain reset of the queue
			// would leave stale cells behind in the external maps.
			while (!Empty)
			{
				popFirst();
			}
			queue.n();
		}

		/// <summary> Releases the resources held by this queue.</summary>
		public virtual void dispose()
		{
			// After this call every member throws because its references are null; the queue
			// cannot be reused.
			cellProvider = null;
			cellAcceptor = null;
			queue = null;
		}
	}
}
