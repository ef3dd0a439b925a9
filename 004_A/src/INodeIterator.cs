using zaldaNia.Algorithms;

/// <summary>
/// A queue of nodes kept in integer buckets, as a push-relabel maximum flow search uses it for
/// its active nodes: nodes go into the bucket of their label, and <see cref="GetNode"/> takes a
/// node from the highest bucket that holds one.
/// </summary>
internal interface INodeIterator
{
	/// <summary>Removes and returns a node of the highest non-empty bucket, or <c>null</c>.</summary>
	Node GetNode();

	/// <summary>Puts the node into the given bucket.</summary>
	void InsertAt(Node node, int bucket);

	/// <summary>Puts the node into the given bucket without making that bucket the highest one.</summary>
	void ReplaceAt(Node node, int bucket);

	/// <summary>Whether the queue holds a node.</summary>
	bool HasNext();

	/// <summary>Empties every bucket.</summary>
	void MoveNext();
}
