/*
 * Keeps graph objects in an intrusive doubly linked list, using link fields held on each object,
 * with a head, a tail and a running count. Walking from head to tail follows each object's
 * previous link, and the next link points back toward the head. GraphObjectCursor walks the same
 * links directly and can wrap around at either end.
 */
using zaldaNia.Algorithms;

internal class GraphObjectList
{
	private GraphObject head;

	private GraphObject tail;

	private int count;

	internal static bool Frozen;

	public virtual int GetCount()
	{
		return count;
	}

	internal virtual bool IsEmpty()
	{
		return count == 0;
	}

	internal virtual GraphObject GetHead()
	{
		return head;
	}

	internal virtual GraphObject GetTail()
	{
		return tail;
	}

	/// <summary>
	/// The accessors are swapped on purpose to match the link orientation: the object after this
	/// one toward the tail is reached through GetPreviousObject.
	/// </summary>
	internal virtual GraphObject GetNextOf(GraphObject graphObject)
	{
		return graphObject.GetPreviousObject();
	}

	internal virtual GraphObject GetPreviousOf(GraphObject graphObject)
	{
		return graphObject.GetNextObject();
	}

	public virtual void AddLast(GraphObject graphObject)
	{
		count++;
		// The new object's next link points at the old tail, and the old tail's previous link
		// points at the new object.
		graphObject.SetNextObject(tail);
		graphObject.SetPreviousObject(null);
		if (tail != null)
		{
			tail.SetPreviousObject(graphObject);
			tail = graphObject;
			return;
		}
		if (!Frozen)
		{
			tail = (head = graphObject);
			return;
		}
		count--;
	}

	internal virtual void InsertRelative(GraphObject graphObject, GraphObject reference, int position)
	{
		if (reference == null)
		{
			AddLast(graphObject);
			return;
		}
		GraphObject neighbor;
		// With position 1 the object goes on the head side of reference, becoming the new head if
		// reference had no neighbour there. Any other position puts it on the tail side, possibly
		// as the new tail.
		if (position == 1)
		{
			neighbor = reference.GetNextObject();
			if (neighbor != null)
			{
				neighbor.SetPreviousObject(graphObject);
			}
			else
			{
				head = graphObject;
			}
			graphObject.SetNextObject(neighbor);
			graphObject.SetPreviousObject(reference);
			reference.SetNextObject(graphObject);
		}
		else
		{
			neighbor = reference.GetPreviousObject();
			if (neighbor != null)
			{
				neighbor.SetNextObject(graphObject);
			}
			else
			{
				tail = graphObject;
			}
			graphObject.SetPreviousObject(neighbor);
			graphObject.SetNextObject(reference);
			reference.SetPreviousObject(graphObject);
		}
		count++;
	}

	internal virtual void Remove(GraphObject graphObject)
	{
		GraphObject previous = graphObject.GetPreviousObject();
		GraphObject next = graphObject.GetNextObject();
		count--;
		// With no previous link the object was the tail, so its head-side neighbour becomes the
		// tail. With no next link it was the head, so the head moves to its tail-side neighbour.
		if (previous != null)
		{
			previous.SetNextObject(next);
		}
		else
		{
			tail = next;
		}
		if (next != null)
		{
			next.SetPreviousObject(previous);
			return;
		}
		head = previous;
	}

	internal virtual GraphObject GetFirst()
	{
		return head;
	}

	internal virtual GraphObject GetLast()
	{
		return tail;
	}

	internal virtual bool Contains(GraphObject graphObject)
	{
		return IndexOf(graphObject) > -1;
	}

	internal virtual int IndexOf(GraphObject graphObject)
	{
		int index = 0;
		for (GraphObject current = head; current != null; current = current.GetPreviousObject())
		{
			if ((object) current == (object) graphObject)
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	/// <summary>
	/// The index must lie in 0..count-1. It is walked from the head one link at a time, so the cost
	/// grows linearly with the index.
	/// </summary>
	internal virtual GraphObject GetAt(int index)
	{
		GraphObject current = head;
		int i = 0;
		while (i < index)
		{
			i++;
			current = current.GetPreviousObject();
		}
		return current;
	}

	internal virtual void Clear()
	{
		head = null;
		tail = null;
		count = 0;
	}

	internal virtual IObjectCursor GetCursor()
	{
		return new GraphObjectList.GraphObjectCursor(this);
	}

	internal class GraphObjectCursor : ICursor, IObjectCursor, INodeCursor, IEdgeCursor
	{
		private GraphObject current;

		private readonly GraphObjectList list;

		internal GraphObjectCursor(GraphObjectList list)
		{
			this.list = list;
			current = this.list.head;
		}

		public virtual bool Ok => current != null;

		public virtual void Next()
		{
			// Reads the previous link field directly, the same head-to-tail direction used by the
			// list's own traversal.
			current = current.previousObject;
		}

		public virtual void Prev()
		{
			current = current.nextObject;
		}

		public virtual void ToLast()
		{
			current = list.tail;
		}

		public virtual void ToFirst()
		{
			current = list.head;
		}

		public virtual int Size => list.count;

		public virtual object Current => current;

		public virtual Node Node => (Node) current;

		public virtual Edge Edge => (Edge) current;

		/// <summary>
		/// Past the tail this wraps to the head. CyclicPrev wraps the other way, to the tail.
		/// </summary>
		public virtual void CyclicNext()
		{
			Next();
			if (!Ok)
			{
				ToFirst();
			}
		}

		public virtual void CyclicPrev()
		{
			Prev();
			if (!Ok)
			{
				ToLast();
			}
		}
	}
}
