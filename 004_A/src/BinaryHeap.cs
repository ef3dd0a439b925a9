using System.Collections.Generic;

/// <summary>
/// A binary min-heap of objects ordered by a comparer: <see cref="Peek"/> returns the smallest
/// element.
/// </summary>
/// <remarks>
/// Each element is held at most once, and the heap knows its position, so it can be found and
/// removed in logarithmic time. An element's order must not change while it is in the heap;
/// remove it first, change its key, then add it again.
/// </remarks>
internal class BinaryHeap
{
	private readonly IComparer<object> comparer;

	private readonly List<object> elements = new List<object>();

	private readonly Dictionary<object, int> positions = new Dictionary<object, int>();

	internal BinaryHeap(IComparer<object> comparer)
	{
		this.comparer = comparer;
	}

	/// <summary>Whether the heap holds no element.</summary>
	internal virtual bool IsEmpty()
	{
		return elements.Count == 0;
	}

	/// <summary>Whether the heap holds the element.</summary>
	internal virtual bool Contains(object element)
	{
		return positions.ContainsKey(element);
	}

	/// <summary>Adds the element, unless the heap holds it already.</summary>
	internal virtual void Add(object element)
	{
		if (positions.ContainsKey(element))
		{
			return;
		}
		elements.Add(element);
		positions[element] = elements.Count - 1;
		SiftUp(elements.Count - 1);
	}

	/// <summary>Removes the element, if the heap holds it.</summary>
	internal virtual void Remove(object element)
	{
		int position;
		if (!positions.TryGetValue(element, out position))
		{
			return;
		}
		positions.Remove(element);
		int last = elements.Count - 1;
		if (position < last)
		{
			elements[position] = elements[last];
			positions[elements[position]] = position;
			elements.RemoveAt(last);
			SiftDown(position);
			SiftUp(position);
		}
		else
		{
			elements.RemoveAt(last);
		}
	}

	/// <summary>Returns the smallest element without removing it, or <c>null</c> when empty.</summary>
	internal virtual object Peek()
	{
		return elements.Count == 0 ? null : elements[0];
	}

	/// <summary>Removes all elements.</summary>
	internal virtual void Clear()
	{
		elements.Clear();
		positions.Clear();
	}

	private void SiftUp(int position)
	{
		object element = elements[position];
		while (position > 0)
		{
			int parent = (position - 1) / 2;
			if (comparer.Compare(elements[parent], element) <= 0)
			{
				break;
			}
			Place(elements[parent], position);
			position = parent;
		}
		Place(element, position);
	}

	private void SiftDown(int position)
	{
		object element = elements[position];
		int count = elements.Count;
		while (true)
		{
			int child = 2 * position + 1;
			if (child >= count)
			{
				break;
			}
			if (child + 1 < count && comparer.Compare(elements[child + 1], elements[child]) < 0)
			{
				child++;
			}
			if (comparer.Compare(elements[child], element) >= 0)
			{
				break;
			}
			Place(elements[child], position);
			position = child;
		}
		Place(element, position);
	}

	private void Place(object element, int position)
	{
		elements[position] = element;
		positions[element] = position;
	}
}
