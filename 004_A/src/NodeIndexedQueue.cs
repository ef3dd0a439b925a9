/*
 * Orders graph nodes by int key in an IntBinaryHeap and keeps an array indexed by node.Index that
 * points to each node's heap entry, so key changes and removals find their entry directly. A null
 * array slot marks a node as absent. Assign must come before Push, IncreaseKey, ChangeKey or
 * Remove for that node.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Utils.Annotations;
internal class NodeIndexedQueue : INodeStack
{
	private IntBinaryHeap heap;
	private IntBinaryHeap.HeapEntry[] entries;
	private zaldaNia.Algorithms.Graph graph;
	public NodeIndexedQueue(zaldaNia.Algorithms.Graph graph)
	{
		this.graph = graph;
		this.heap = new IntBinaryHeap(graph.NodeCount);
		this.entries = new IntBinaryHeap.HeapEntry[graph.NodeCount];
	}
	/// <summary>
	/// A node index beyond the array grows it to the larger of double its length and index plus
	/// one; for example, length 10 and index 25 give 26.
	/// </summary>
	public virtual void Assign(Node node, int key)
	{
		IntBinaryHeap.HeapEntry entry = this.heap.Add(key, node);
		if (node.Index < this.entries.Length)
		{
			this.entries[node.Index] = entry;
			return;
		}
		IntBinaryHeap.HeapEntry[] array = new IntBinaryHeap.HeapEntry[Math.Max(2 * this.entries.Length, node.Index + 1)];
		Array.Copy(this.entries, 0, array, 0, this.entries.Length);
		this.entries = array;
		this.entries[node.Index] = entry;
	}
	/// <summary>
	/// Push only sifts the entry toward the root, so the new key must not be larger than the
	/// current one.
	/// </summary>
	public virtual void Push(Node node, int key)
	{
		IntBinaryHeap.HeapEntry entry = this.entries[node.Index];
		this.heap.DecreaseKey(entry, key);
	}
	public virtual void IncreaseKey(Node node, int key)
	{
		IntBinaryHeap.HeapEntry entry = this.entries[node.Index];
		this.heap.IncreaseKey(entry, key);
	}
	public virtual void ChangeKey(Node node, int key)
	{
		IntBinaryHeap.HeapEntry entry = this.entries[node.Index];
		this.heap.ChangeKey(entry, key);
	}
	public virtual Node Pop()
	{
		IntBinaryHeap.HeapEntry entry = this.heap.Min();
		this.heap.RemoveEntry(entry);
		Node node = (Node)entry.item;
		this.entries[node.Index] = null;
		return node;
	}

	public virtual Node Head()
	{
		return (Node)this.heap.Min().item;
	}

	public virtual int MinKey()
	{
		return this.heap.Min().key;
	}
	public virtual bool Contains(Node node)
	{
		return this.entries[node.Index] != null;
	}

	public virtual bool IsReady()
	{
		return this.heap.IsEmpty();
	}

	public virtual int Count()
	{
		return this.heap.Count();
	}
	public virtual int IndexOf(Node node)
	{
		return this.entries[node.Index].key;
	}
	public virtual void Remove(Node node)
	{
		this.heap.RemoveEntry(this.entries[node.Index]);
		this.entries[node.Index] = null;
	}
	/// <summary>
	/// Only nodes the graph cursor visits have their slots cleared, and then the heap is emptied.
	/// </summary>
	public virtual void Flush()
	{
		INodeCursor nodeCursor = this.graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			if (this.Contains(nodeCursor.Node))
			{
				this.entries[nodeCursor.Node.Index] = null;
			}
			nodeCursor.Next();
		}
		this.heap.Clear();
	}
	public virtual void Reset()
	{
	}
}
