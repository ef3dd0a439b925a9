/// <summary>
/// A last-in first-out stack of objects, most often nodes or edges, held in an array.
/// </summary>
/// <remarks>
/// The capacity given to the constructor is the expected number of elements; the array grows
/// when more are pushed.
/// </remarks>
internal class NodeQueue2
{
	private object[] elements;

	private int count;

	internal NodeQueue2(int capacity)
	{
		elements = new object[capacity > 0 ? capacity : 1];
	}

	/// <summary>Puts the element on top of the stack.</summary>
	internal virtual void Push(object element)
	{
		if (count == elements.Length)
		{
			object[] grown = new object[elements.Length * 2];
			System.Array.Copy(elements, 0, grown, 0, count);
			elements = grown;
		}
		elements[count++] = element;
	}

	/// <summary>Removes and returns the element on top of the stack.</summary>
	internal virtual object Pop()
	{
		if (count == 0)
		{
			throw new System.InvalidOperationException("Stack is empty.");
		}
		object element = elements[--count];
		elements[count] = null;
		return element;
	}

	/// <summary>Returns the element on top of the stack without removing it.</summary>
	internal virtual object Peek()
	{
		if (count == 0)
		{
			throw new System.InvalidOperationException("Stack is empty.");
		}
		return elements[count - 1];
	}

	/// <summary>Whether the stack holds no element.</summary>
	internal virtual bool IsEmpty()
	{
		return count == 0;
	}

	// The same operations under the names some callers use.
	internal void vmethod_2(object element) => Push(element);

	internal object vmethod_1() => Pop();

	internal bool vmethod_6() => IsEmpty();
}
