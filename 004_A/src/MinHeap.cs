/// <summary>
/// One-based binary min-heap of <see cref="HeapEntry"/> objects keyed by their
/// <see cref="HeapEntry.Distance"/>. Each entry keeps its slot in
/// <see cref="HeapEntry.HeapPosition"/>, so DecreaseKey and Remove find it directly.
/// </summary>
/// <remarks>
/// Slot 0 holds a sentinel and slot size+1 a copy of the last entry, hence capacity + 2.
/// </remarks>
internal class MinHeap
{
	private HeapEntry[] heap;
	private int size;
	private int capacity;

	public MinHeap(int capacity)
	{
		this.heap = new HeapEntry[capacity + 2];
		this.size = 0;
		this.capacity = capacity;
	}

	/// <summary>
	/// Inserts the entry, which is not in the heap yet, with the given distance.
	/// </summary>
	public virtual void Add(int distance, HeapEntry entry)
	{
		// Grows 1024 slots at a time.
		if (this.size == this.capacity)
		{
			this.capacity += 1024;
			HeapEntry[] grown = new HeapEntry[this.capacity + 2];
			System.Array.Copy(this.heap, 0, grown, 0, this.heap.Length);
			this.heap = grown;
		}
		++this.size;
		entry.Distance = distance;
		this.SiftUp(this.size, entry);
	}

	public virtual void Clear()
	{
		for (int i = 1; i <= this.size; ++i)
		{
			this.heap[i] = null;
		}
		this.size = 0;
	}

	private void SiftUp(int position, HeapEntry entry)
	{
		// With the entry itself in slot 0, the loop stops at the root without a bounds check.
		this.heap[0] = entry;
		int parentPosition = position / 2;
		HeapEntry parent = this.heap[parentPosition];
		while (parent.Distance > entry.Distance)
		{
			this.heap[position] = parent;
			parent.HeapPosition = position;
			position = parentPosition;
			parentPosition >>= 1;
			parent = this.heap[parentPosition];
		}
		this.heap[position] = entry;
		entry.HeapPosition = position;
		this.heap[0] = null;
	}

	private void SiftDown(int position, HeapEntry entry)
	{
		int child = position << 1;
		// Keeps slot size+1 filled with a copy of the last entry.
		this.heap[this.size + 1] = this.heap[this.size];
		for (; child <= this.size; child <<= 1)
		{
			HeapEntry childEntry = this.heap[child];
			if (child < this.size && this.heap[child + 1].Distance < childEntry.Distance)
			{
				childEntry = this.heap[++child];
			}
			if (entry.Distance <= childEntry.Distance)
			{
				break;
			}
			this.heap[position] = childEntry;
			childEntry.HeapPosition = position;
			position = child;
		}
		this.heap[position] = entry;
		entry.HeapPosition = position;
		this.heap[this.size + 1] = null;
	}

	/// <summary>
	/// Removes the entry from the heap. The last entry fills the freed slot and sinks or rises as
	/// its distance requires.
	/// </summary>
	public virtual void Remove(HeapEntry entry)
	{
		HeapEntry last = this.heap[this.size];
		this.heap[this.size] = null;
		--this.size;
		if (entry == last)
		{
			return;
		}
		if (last.Distance > entry.Distance)
		{
			this.SiftDown(entry.HeapPosition, last);
		}
		else
		{
			this.SiftUp(entry.HeapPosition, last);
		}
	}

	/// <summary>
	/// Lowers the distance of an entry in the heap; it must not be larger than the current one.
	/// </summary>
	public virtual void DecreaseKey(HeapEntry entry, int distance)
	{
		entry.Distance = distance;
		this.SiftUp(entry.HeapPosition, entry);
	}

	/// <summary>
	/// Returns the entry with the smallest distance, or null when the heap is empty.
	/// </summary>
	public virtual HeapEntry Peek()
	{
		return this.heap[1];
	}

	public virtual bool IsEmpty()
	{
		return this.size == 0;
	}
}
