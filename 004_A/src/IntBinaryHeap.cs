/// <summary>
/// Min-heap of HeapEntry objects in a 1-based array, where the children of slot i are at 2i and
/// 2i+1, and each entry keeps its own current slot so DecreaseKey, IncreaseKey and RemoveEntry can
/// start sifting from there. The array has capacity plus two slots and grows by 1024 when full.
/// During SiftUp, slot 0 holds the moving entry as a sentinel: at the root the parent index becomes
/// 0, the entry is compared with itself, and the loop stops without a separate bounds check.
/// RemoveEntry fills the freed slot with the last entry and sifts it down or up depending on its
/// key.
/// </summary>
internal class IntBinaryHeap
{
	internal class HeapEntry
	{
		internal int key;
		internal object item;
		internal int index;
		internal HeapEntry(int key, object item, int index)
		{
			this.key = key;
			this.item = item;
			this.index = index;
		}
	}
	private IntBinaryHeap.HeapEntry[] entries;
	private int size;
	private int capacity;
	public IntBinaryHeap(int initialCapacity)
	{
		this.entries = new IntBinaryHeap.HeapEntry[initialCapacity + 2];
		this.size = 0;
		this.capacity = initialCapacity;
	}
	public virtual IntBinaryHeap.HeapEntry Add(int key, object item)
	{
		if (this.size == this.capacity)
		{
			this.capacity += 1024;
			IntBinaryHeap.HeapEntry[] grown = new IntBinaryHeap.HeapEntry[this.capacity + 2];
			System.Array.Copy(this.entries, 0, grown, 0, this.entries.Length);
			this.entries = grown;
		}
		this.size++;
		IntBinaryHeap.HeapEntry entry = new IntBinaryHeap.HeapEntry(key, item, this.size);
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
	public virtual void SiftUp(int index, IntBinaryHeap.HeapEntry entry)
	{
		this.entries[0] = entry;
		int parent = index / 2;
		IntBinaryHeap.HeapEntry parentEntry = this.entries[parent];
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
	public virtual void SiftDown(int index, IntBinaryHeap.HeapEntry entry)
	{
		int child = index << 1;
		this.entries[this.size + 1] = this.entries[this.size];
		while (child <= this.size)
		{
			IntBinaryHeap.HeapEntry childEntry = this.entries[child];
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
	public virtual void RemoveEntry(IntBinaryHeap.HeapEntry entry)
	{
		IntBinaryHeap.HeapEntry last = this.entries[this.size];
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
	public virtual void DecreaseKey(IntBinaryHeap.HeapEntry entry, int key)
	{
		entry.key = key;
		this.SiftUp(entry.index, entry);
	}
	public virtual void IncreaseKey(IntBinaryHeap.HeapEntry entry, int key)
	{
		entry.key = key;
		this.SiftDown(entry.index, entry);
	}
	public virtual void ChangeKey(IntBinaryHeap.HeapEntry entry, int key)
	{
		if (key < entry.key)
		{
			this.DecreaseKey(entry, key);
			return;
		}
		this.IncreaseKey(entry, key);
	}
	public virtual IntBinaryHeap.HeapEntry Min()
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
	public virtual bool CheckHeap()
	{
		int i = 2;
		while (i <= this.size)
		{
			if (this.entries[i].key < this.entries[i / 2].key)
			{
				Logger.WriteLineError("check failed at " + i);
				Logger.WriteLineError(string.Concat(new object[]
				{
					"child = ",
					this.entries[i].key,
					" parent = ",
					this.entries[i / 2].key
				}));
				return false;
			}
			i++;
		}
		return true;
	}
}
