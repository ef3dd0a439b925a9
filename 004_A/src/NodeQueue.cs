using System;

/// <summary>
/// A first-in first-out queue of objects (mostly nodes, but any object and <c>null</c> may go in,
/// e.g. as a level separator of a breadth-first search), kept in a circular array.
/// </summary>
/// <remarks>
/// The capacity given to the constructor is a hint; the array grows when it is full. Append, Add,
/// Enqueue and Push all add at the back; Pop, PopFirst and Dequeue all take from the front.
/// </remarks>
internal class NodeQueue
{
	private object[] items;
	private int head;
	private int size;

	public NodeQueue() : this(16)
	{
	}

	public NodeQueue(int capacity)
	{
		this.items = new object[Math.Max(capacity, 1)];
		this.head = 0;
		this.size = 0;
	}

	/// <summary>
	/// Adds the item at the back of the queue.
	/// </summary>
	public virtual void Append(object item)
	{
		if (this.size == this.items.Length)
		{
			this.Grow();
		}
		this.items[(this.head + this.size) % this.items.Length] = item;
		this.size++;
	}

	public virtual void Add(object item)
	{
		this.Append(item);
	}

	public virtual void Enqueue(object item)
	{
		this.Append(item);
	}

	public virtual void Push(object item)
	{
		this.Append(item);
	}

	/// <summary>
	/// Removes the item at the front of the queue and returns it.
	/// </summary>
	public virtual object Pop()
	{
		if (this.size == 0)
		{
			throw new InvalidOperationException("The queue is empty.");
		}
		object item = this.items[this.head];
		// The slot is cleared so the queue does not keep the removed object alive.
		this.items[this.head] = null;
		this.head = (this.head + 1) % this.items.Length;
		this.size--;
		return item;
	}

	public virtual object PopFirst()
	{
		return this.Pop();
	}

	public virtual object Dequeue()
	{
		return this.Pop();
	}

	/// <summary>
	/// Returns the item at the front of the queue without removing it.
	/// </summary>
	public virtual object PeekFirst()
	{
		if (this.size == 0)
		{
			throw new InvalidOperationException("The queue is empty.");
		}
		return this.items[this.head];
	}

	public virtual bool IsEmpty()
	{
		return this.size == 0;
	}

	public virtual int Size()
	{
		return this.size;
	}

	public virtual int Count()
	{
		return this.size;
	}

	/// <summary>
	/// Removes all items.
	/// </summary>
	public virtual void Clear()
	{
		for (int i = 0; i < this.size; i++)
		{
			this.items[(this.head + i) % this.items.Length] = null;
		}
		this.head = 0;
		this.size = 0;
	}

	public virtual void Reset()
	{
		this.Clear();
	}

	/// <summary>
	/// Doubles the array and lays the items out again from index 0 in queue order.
	/// </summary>
	private void Grow()
	{
		object[] grown = new object[this.items.Length * 2];
		for (int i = 0; i < this.size; i++)
		{
			grown[i] = this.items[(this.head + i) % this.items.Length];
		}
		this.items = grown;
		this.head = 0;
	}
}
