/// <summary>
/// Array-based binary min-heap with double keys and 1-based indexing: children of i are 2i and
/// 2i+1. Each entry keeps its own index so callers can change or remove it directly. It is the
/// double-keyed twin of <see cref="IntBinaryHeap"/>.
/// </summary>
internal class DoubleBinaryHeap
{
	internal class DoubleHeapEntry
	{
		internal double key;
		internal object item;
		internal int index;
		internal DoubleHeapEntry(double key, object item, int index)
		{
			this.key = key;
			this.item = item;
			this.index = index;
		}
	}
	private DoubleBinaryHeap.DoubleHeapEntry[] entries;
	private int size;
	private int capacity;
	public DoubleBinaryHeap(int initialCapacity)
	{
		// Two extra slots: index 0 is a sentinel for SiftUp and index size+1 a scratch slot for
		// SiftDown.
		this.entries = new DoubleBinaryHeap.DoubleHeapEntry[initialCapacity + 2];
		this.size = 0;
		this.capacity = initialCapacity;
	}
	public virtual DoubleBinaryHeap.DoubleHeapEntry Add(double key, object item)
	{
		if (this.size == this.capacity)
		{
			// Grows by a fixed 1024 slots, as the int heap does.
			this.capacity += 1024;
			DoubleBinaryHeap.DoubleHeapEntry[] grown = new DoubleBinaryHeap.DoubleHeapEntry[this.capacity + 2];
			System.Array.Copy(this.entries, 0, grown, 0, this.entries.Length);
			this.entries = grown;
		}
		this.size++;
		DoubleBinaryHeap.DoubleHeapEntry entry = new DoubleBinaryHeap.DoubleHeapEntry(key, item, this.size);
		this.SiftUp(this.size, entry);
		return entry;
	}
	public virtual void Clear()
	{
		for (int i = 1; i <= this.size; i++)
		{
			this.entries[i] = null;
		}
		this.size = 0;
	}
	private void SiftUp(int index, DoubleBinaryHeap.DoubleHeapEntry entry)
	{
		// The entry itself at slot 0 stops the loop at the root, because its key never exceeds
		// itself.
		this.entries[0] = entry;
		int parent = index / 2;
		DoubleBinaryHeap.DoubleHeapEntry parentEntry = this.entries[parent];
		while (parentEntry.key > entry.key)
		{
			this.entries[index] = parentEntry;
			parentEntry.index = index;
			index = parent;
			parent >>= 1;
			parentEntry = this.entries[parent];
		}
		this.entries[index] = entry;
		entry.index = index;
		this.entries[0] = null;
	}
	private void SiftDown(int index, DoubleBinaryHeap.DoubleHeapEntry entry)
	{
		int child = index << 1;
		// The copy of the last entry at size+1 keeps the child+1 read inside the array.
		this.entries[this.size + 1] = this.entries[this.size];
		while (child <= this.size)
		{
			DoubleBinaryHeap.DoubleHeapEntry childEntry = this.entries[child];
			if (child < this.size && this.entries[child + 1].key < childEntry.key)
			{
				childEntry = this.entries[++child];
			}
			if (entry.key <= childEntry.key)
			{
				break;
			}
			this.entries[index] = childEntry;
			childEntry.index = index;
			index = child;
			child <<= 1;
		}
		this.entries[index] = entry;
		entry.index = index;
		this.entries[this.size + 1] = null;
	}
	public virtual void RemoveEntry(DoubleBinaryHeap.DoubleHeapEntry entry)
	{
		// The last entry fills the freed slot and is sifted in whichever direction its key
		// requires. When the removed entry is the last one, nothing needs moving.
		DoubleBinaryHeap.DoubleHeapEntry last = this.entries[this.size];
		this.entries[this.size] = null;
		this.size--;
		if (entry != last)
		{
			if (last.key > entry.key)
			{
				this.SiftDown(entry.index, last);
				return;
			}
			this.SiftUp(entry.index, last);
		}
	}
	/// <summary>
	/// The key must not be larger than the current key; SiftUp only moves towards the root.
	/// </summary>
	public virtual void DecreaseKey(DoubleBinaryHeap.DoubleHeapEntry entry, double key)
	{
		entry.key = key;
		this.SiftUp(entry.index, entry);
	}
	/// <summary>
	/// The key must not be smaller than the current key; SiftDown only moves towards the leaves.
	/// </summary>
	public virtual void IncreaseKey(DoubleBinaryHeap.DoubleHeapEntry entry, double key)
	{
		entry.key = key;
		this.SiftDown(entry.index, entry);
	}
	public virtual void ChangeKey(DoubleBinaryHeap.DoubleHeapEntry entry, double key)
	{
		if (key < entry.key)
		{
			this.DecreaseKey(entry, key);
			return;
		}
		this.IncreaseKey(entry, key);
	}
	/// <summary>
	/// Returns null when the heap is empty.
	/// </summary>
	public virtual DoubleBinaryHeap.DoubleHeapEntry Min()
	{
		return this.entries[1];
	}
	public virtual bool IsEmpty()
	{
		return this.size == 0;
	}
	public virtual int Count()
	{
		return this.size;
	}
}
