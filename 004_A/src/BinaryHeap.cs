using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// A binary min-heap of objects ordered by a comparer, with the objects themselves as handles:
/// Contains and Remove find an object through a position index, not by searching.
/// </summary>
/// <remarks>
/// Objects are told apart by reference. The comparer is asked while an object sits in the heap,
/// so a key it reads must not change then; to change one, Remove the object, change the key and
/// Add it again.
/// </remarks>
internal class BinaryHeap
{
	private readonly IComparer<object> comparer;
	private readonly List<object> items;
	private readonly Dictionary<object, int> positions;

	public BinaryHeap(IComparer<object> comparer)
	{
		this.comparer = comparer;
		this.items = new List<object>();
		this.positions = new Dictionary<object, int>(IdentityComparer.Instance);
	}

	/// <summary>
	/// Adds the item, which is not in the heap yet.
	/// </summary>
	public virtual void Add(object item)
	{
		this.items.Add(item);
		this.positions[item] = this.items.Count - 1;
		this.SiftUp(this.items.Count - 1);
	}

	/// <summary>
	/// Returns the smallest item without removing it, or null when the heap is empty.
	/// </summary>
	public virtual object Peek()
	{
		return this.items.Count == 0 ? null : this.items[0];
	}

	public virtual bool Contains(object item)
	{
		return item != null && this.positions.ContainsKey(item);
	}

	/// <summary>
	/// Removes the item if it is in the heap.
	/// </summary>
	public virtual void Remove(object item)
	{
		int position;
		if (item == null || !this.positions.TryGetValue(item, out position))
		{
			return;
		}
		this.positions.Remove(item);
		int lastPosition = this.items.Count - 1;
		object last = this.items[lastPosition];
		this.items.RemoveAt(lastPosition);
		if (position == lastPosition)
		{
			return;
		}
		// The last item fills the freed slot, then rises or sinks to its place.
		this.items[position] = last;
		this.positions[last] = position;
		this.SiftUp(position);
		this.SiftDown(this.positions[last]);
	}

	public virtual bool IsEmpty()
	{
		return this.items.Count == 0;
	}

	public virtual void Clear()
	{
		this.items.Clear();
		this.positions.Clear();
	}

	private void SiftUp(int position)
	{
		object item = this.items[position];
		while (position > 0)
		{
			int parent = (position - 1) / 2;
			object parentItem = this.items[parent];
			if (this.comparer.Compare(parentItem, item) <= 0)
			{
				break;
			}
			this.items[position] = parentItem;
			this.positions[parentItem] = position;
			position = parent;
		}
		this.items[position] = item;
		this.positions[item] = position;
	}

	private void SiftDown(int position)
	{
		int count = this.items.Count;
		object item = this.items[position];
		while (true)
		{
			int child = 2 * position + 1;
			if (child >= count)
			{
				break;
			}
			if (child + 1 < count && this.comparer.Compare(this.items[child + 1], this.items[child]) < 0)
			{
				child++;
			}
			object childItem = this.items[child];
			if (this.comparer.Compare(item, childItem) <= 0)
			{
				break;
			}
			this.items[position] = childItem;
			this.positions[childItem] = position;
			position = child;
		}
		this.items[position] = item;
		this.positions[item] = position;
	}

	/// <summary>
	/// Compares by reference and hashes by identity.
	/// </summary>
	private sealed class IdentityComparer : IEqualityComparer<object>
	{
		internal static readonly IdentityComparer Instance = new IdentityComparer();

		public new bool Equals(object x, object y)
		{
			return x == y;
		}

		public int GetHashCode(object obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
