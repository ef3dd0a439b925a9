/*
 * Gives arbitrary items int priorities on an IntBinaryHeap. It stores each item's heap entry
 * through the acceptor and finds that entry again through the provider, and a null stored entry
 * means the item is not queued.
 */
using zaldaNia.Algorithms;
internal class IntDataHeap
{
	private IntBinaryHeap heap;
	private IDataProvider entryProvider;
	private IDataAcceptor entryAcceptor;
	public IntDataHeap(int capacity, IDataProvider provider, IDataAcceptor acceptor)
	{
		this.entryProvider = provider;
		this.entryAcceptor = acceptor;
		this.heap = new IntBinaryHeap(capacity);
	}
	/// <summary>
	/// The entry is stored so that key changes and Remove can later find the item's place in the
	/// heap.
	/// </summary>
	public virtual void Insert(object item, int key)
	{
		IntBinaryHeap.HeapEntry entry = this.heap.Add(key, item);
		this.entryAcceptor.Set(item, entry);
	}
	public virtual void DecreaseKey(object item, int key)
	{
		IntBinaryHeap.HeapEntry entry = (IntBinaryHeap.HeapEntry)this.entryProvider.Get(item);
		this.heap.DecreaseKey(entry, key);
	}
	public virtual void IncreaseKey(object item, int key)
	{
		IntBinaryHeap.HeapEntry entry = (IntBinaryHeap.HeapEntry)this.entryProvider.Get(item);
		this.heap.IncreaseKey(entry, key);
	}
	public virtual void ChangeKey(object item, int key)
	{
		IntBinaryHeap.HeapEntry entry = (IntBinaryHeap.HeapEntry)this.entryProvider.Get(item);
		this.heap.ChangeKey(entry, key);
	}
	/// <summary>
	/// Takes the entry with the lowest key and sets the item's stored entry to null, so Contains
	/// then reports false.
	/// </summary>
	public virtual object Dequeue()
	{
		IntBinaryHeap.HeapEntry entry = this.heap.Min();
		this.heap.RemoveEntry(entry);
		object item = entry.item;
		this.entryAcceptor.Set(item, null);
		return item;
	}
	public virtual object MinItem()
	{
		return this.heap.Min().item;
	}
	public virtual int MinKey()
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
	public virtual int GetKey(object item)
	{
		return ((IntBinaryHeap.HeapEntry)this.entryProvider.Get(item)).key;
	}
	public virtual void Remove(object item)
	{
		IntBinaryHeap.HeapEntry entry = (IntBinaryHeap.HeapEntry)this.entryProvider.Get(item);
		this.heap.RemoveEntry(entry);
		this.entryAcceptor.Set(item, null);
	}
	/// <summary>
	/// Dequeues item by item rather than only clearing the heap, so that every item's stored entry
	/// is reset.
	/// </summary>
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
