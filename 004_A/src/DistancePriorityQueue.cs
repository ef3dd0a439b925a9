using System;
using zaldaNia.Algorithms;

/// <summary>
/// A priority queue of the nodes of a graph with double keys (such as tentative distances),
/// smallest key first.
/// </summary>
/// <remarks>
/// Heap entries are kept in an array indexed by node index, so Contains, DecreasePriority and
/// Remove need no search. A node is in the queue exactly while its slot holds an entry.
/// </remarks>
internal class DistancePriorityQueue
{
	private readonly DoubleBinaryHeap heap;
	private DoubleBinaryHeap.DoubleHeapEntry[] entries;

	public DistancePriorityQueue(Graph graph)
	{
		this.heap = new DoubleBinaryHeap(graph.NodeCount);
		this.entries = new DoubleBinaryHeap.DoubleHeapEntry[graph.NodeCount];
	}

	/// <summary>
	/// Adds the node, which is not in the queue yet, with the given key.
	/// </summary>
	public virtual void Add(Node node, double key)
	{
		int index = node.Index;
		if (index >= this.entries.Length)
		{
			// Nodes created after the queue get room by growing the array.
			DoubleBinaryHeap.DoubleHeapEntry[] grown = new DoubleBinaryHeap.DoubleHeapEntry[Math.Max(2 * this.entries.Length, index + 1)];
			Array.Copy(this.entries, 0, grown, 0, this.entries.Length);
			this.entries = grown;
		}
		this.entries[index] = this.heap.Add(key, node);
	}

	/// <summary>
	/// Lowers the key of a node in the queue; the key must not be larger than the current one.
	/// </summary>
	public virtual void DecreasePriority(Node node, double key)
	{
		this.heap.DecreaseKey(this.entries[node.Index], key);
	}

	public virtual void DecreaseKey(Node node, double key)
	{
		this.DecreasePriority(node, key);
	}

	/// <summary>
	/// Sets the key of a node in the queue, larger or smaller than the current one.
	/// </summary>
	public virtual void UpdatePriority(Node node, double key)
	{
		this.heap.ChangeKey(this.entries[node.Index], key);
	}

	public virtual bool Contains(Node node)
	{
		int index = node.Index;
		return index < this.entries.Length && this.entries[index] != null;
	}

	/// <summary>
	/// Removes the node with the smallest key and returns it.
	/// </summary>
	public virtual Node RemoveMin()
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = this.heap.Min();
		if (entry == null)
		{
			throw new InvalidOperationException("The queue is empty.");
		}
		this.heap.RemoveEntry(entry);
		Node node = (Node)entry.item;
		this.entries[node.Index] = null;
		return node;
	}

	/// <summary>
	/// Removes a node from the queue.
	/// </summary>
	public virtual void Remove(Node node)
	{
		DoubleBinaryHeap.DoubleHeapEntry entry = this.entries[node.Index];
		this.heap.RemoveEntry(entry);
		this.entries[node.Index] = null;
	}

	public virtual bool IsEmpty()
	{
		return this.heap.IsEmpty();
	}

	/// <summary>
	/// Removes all nodes.
	/// </summary>
	public virtual void Clear()
	{
		while (!this.heap.IsEmpty())
		{
			this.RemoveMin();
		}
	}
}
