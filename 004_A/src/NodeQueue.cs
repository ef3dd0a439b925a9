/// <summary>
/// A first-in first-out queue of objects, most often the nodes of a breadth first search, held in
/// a ring buffer.
/// </summary>
/// <remarks>
/// The capacity given to the constructor is the expected number of elements; the buffer grows
/// when more are queued. A <c>null</c> element may be queued, for example as a separator
/// between the rounds of a search.
/// </remarks>
internal class NodeQueue
{
	private object[] elements;

	private int head;

	private int count;

	internal NodeQueue() : this(16)
	{
	}

	internal NodeQueue(int capacity)
	{
		elements = new object[capacity > 0 ? capacity : 1];
	}

	/// <summary>Appends the element at the end of the queue.</summary>
	internal virtual void Append(object element)
	{
		if (count == elements.Length)
		{
			object[] grown = new object[elements.Length * 2];
			for (int i = 0; i < count; i++)
			{
				grown[i] = elements[(head + i) % elements.Length];
			}
			elements = grown;
			head = 0;
		}
		elements[(head + count) % elements.Length] = element;
		count++;
	}

	/// <summary>Removes and returns the element at the front of the queue.</summary>
	internal virtual object PopFirst()
	{
		if (count == 0)
		{
			throw new System.InvalidOperationException("Queue is empty.");
		}
		object element = elements[head];
		elements[head] = null;
		head = (head + 1) % elements.Length;
		count--;
		return element;
	}

	/// <summary>Returns the element at the front of the queue without removing it.</summary>
	internal virtual object PeekFirst()
	{
		if (count == 0)
		{
			throw new System.InvalidOperationException("Queue is empty.");
		}
		return elements[head];
	}

	/// <summary>Whether the queue holds no element.</summary>
	internal virtual bool IsEmpty()
	{
		return count == 0;
	}

	/// <summary>The number of queued elements.</summary>
	internal virtual int Size()
	{
		return count;
	}

	/// <summary>Removes all elements.</summary>
	internal virtual void Clear()
	{
		System.Array.Clear(elements, 0, elements.Length);
		head = 0;
		count = 0;
	}

	// The same operations under the names other callers use.
	internal void Enqueue(object element) => Append(element);

	internal void Add(object element) => Append(element);

	internal void Push(object element) => Append(element);

	internal object Dequeue() => PopFirst();

	internal object Pop() => PopFirst();

	internal int Count() => Size();

	internal void Reset() => Clear();
}
