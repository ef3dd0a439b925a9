/// <summary>
/// Keeps arbitrary items in a double-keyed binary heap and stores each item's heap entry through
/// the acceptor, so later key changes, lookups and removals reach the entry through the provider.
/// The provider and acceptor must read and write the same storage. Dequeue and Remove set the
/// item's stored entry to null, and Contains relies on that null. Clear dequeues each item so every
/// stored entry is reset before the heap itself is cleared. After Dispose all three references are
/// null, so the map cannot be used again.
/// </summary>
internal class DoublePriorityMap
{
	private DoubleBinaryHeap heap;
	private zaldaNia.Algorithms.IDataProvider entryProvider;
	private zaldaNia.Algorithms.IDataAcceptor entryAcceptor;
	public DoublePriorityMap(int capacity, zaldaNia.Algorithms.IDataProvider provider, zaldaNia.Algorithms.IDataAcceptor acceptor)
	{
		this.entryProvider = provider;
		this.entryAcceptor = acceptor;
		this.heap = new DoubleBinaryHeap(capacity);
	}
	public virtual void Insert(object item, double key)
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = this.heap.Add(key, item);
		this.entryAcceptor.Set(item, entry);
	}
	public virtual void DecreaseKey(object item, double key)
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = (DoubleBinaryHeap.DoubleHeapEntry)this.entryProvider.Get(item);
		this.heap.DecreaseKey(entry, key);
	}
	public virtual void IncreaseKey(object item, double key)
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = (DoubleBinaryHeap.DoubleHeapEntry)this.entryProvider.Get(item);
		this.heap.IncreaseKey(entry, key);
	}
	public virtual void ChangeKey(object item, double key)
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = (DoubleBinaryHeap.DoubleHeapEntry)this.entryProvider.Get(item);
		this.heap.ChangeKey(entry, key);
	}
	public virtual object Dequeue()
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = this.heap.Min();
		this.heap.RemoveEntry(entry);
		object item = entry.item;
		this.entryAcceptor.Set(item, null);
		return item;
	}
	public virtual object MinItem()
	{
		return this.heap.Min().item;
	}
	public virtual double MinKey()
	{
		return this.heap.Min().key;
	}
	public virtual bool Contains(object item)
	{
		return this.entryProvider.Get(item) != null;
	}
	public virtual bool IsEmpty()
	{
		return this.heap.IsEmpty();
	}
	public virtual int Count()
	{
		return this.heap.Count();
	}
	public virtual double GetKey(object item)
	{
		return ((DoubleBinaryHeap.DoubleHeapEntry)this.entryProvider.Get(item)).key;
	}
	public virtual void Remove(object item)
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = (DoubleBinaryHeap.DoubleHeapEntry)this.entryProvider.Get(item);
		this.heap.RemoveEntry(entry);
		this.entryAcceptor.Set(item, null);
	}
	public virtual void Clear()
	{
		while (!this.IsEmpty())
		{
			this.Dequeue();
		}
		this.heap.Clear();
	}
	public virtual void Dispose()
	{
		this.entryProvider = null;
		this.entryAcceptor = null;
		this.heap = null;
	}
}
