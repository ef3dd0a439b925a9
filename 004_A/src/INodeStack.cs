using zaldaNia.Algorithms;

/// <summary>
/// A priority queue of nodes with integer keys, from which <see cref="Pop"/> takes the node of
/// smallest key.
/// </summary>
internal interface INodeStack
{
	/// <summary>Queues the node, which is not queued yet, with the given key.</summary>
	void Assign(Node node, int key);

	/// <summary>Lowers the key of the queued node to the given key.</summary>
	void Push(Node node, int key);

	/// <summary>Removes and returns the node of smallest key.</summary>
	Node Pop();

	/// <summary>Whether the queue is empty.</summary>
	bool IsReady();

	/// <summary>Whether the node is queued.</summary>
	bool Contains(Node node);

	/// <summary>The key of the queued node.</summary>
	int IndexOf(Node node);

	/// <summary>Takes all nodes out of the queue.</summary>
	void Flush();
}
