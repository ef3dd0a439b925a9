using System;

/// <summary>
/// A last-in first-out stack of objects in an array, as used for depth-first searches.
/// </summary>
/// <remarks>
/// The capacity given to the constructor is a hint; the array grows when it is full.
/// </remarks>
internal class ObjectStack
{
	private object[] items;
	private int size;

	public ObjectStack(int capacity)
	{
		this.items = new object[Math.Max(capacity, 1)];
		this.size = 0;
	}

	/// <summary>
	/// Puts the item on top of the stack.
	/// </summary>
	public virtual void Push(object item)
	{
		if (this.size == this.items.Length)
		{
			object[] grown = new object[this.items.Length * 2];
			Array.Copy(this.items, 0, grown, 0, this.size);
			this.items = grown;
		}
		this.items[this.size++] = item;
	}

	/// <summary>
	/// Removes the item on top of the stack and returns it.
	/// </summary>
	public virtual object Pop()
	{
		if (this.size == 0)
		{
			throw new InvalidOperationException("The stack is empty.");
		}
		object item = this.items[--this.size];
		this.items[this.size] = null;
		return item;
	}

	/// <summary>
	/// Returns the item on top of the stack without removing it.
	/// </summary>
	public virtual object Peek()
	{
		if (this.size == 0)
		{
			throw new InvalidOperationException("The stack is empty.");
		}
		return this.items[this.size - 1];
	}

	public virtual bool IsEmpty()
	{
		return this.size == 0;
	}
}
