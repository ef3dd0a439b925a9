/*
 * Queues nodes in integer buckets 0..maxBucket and hands them out from the highest non-empty
 * bucket first. topBucket caches the highest bucket that may hold nodes. GetNode and HasNext lower
 * it lazily past empty buckets, and MoveNext empties every bucket.
 */
using zaldaNia.Algorithms;

internal class NodeBucketQueue : INodeIterator
{
	private int maxBucket;

	private int topBucket;

	private NodeList[] buckets;

	public NodeBucketQueue(int maxBucket)
	{
		this.maxBucket = maxBucket;
		topBucket = -1;
		buckets = new NodeList[maxBucket + 1];
		for (int i = 0; i < maxBucket + 1; i++)
		{
			buckets[i] = new NodeList();
		}
	}

	public virtual Node GetNode()
	{
		while (topBucket >= 0)
		{
			if (!buckets[topBucket].IsEmpty())
			{
				break;
			}
			topBucket--;
		}
		if (topBucket < 0)
		{
			return null;
		}
		return buckets[topBucket].PopNode();
	}

	public virtual void InsertAt(Node node, int bucket)
	{
		buckets[bucket].Push(node);
		if (bucket > topBucket)
		{
			topBucket = bucket;
		}
	}

	/// <summary>
	/// This leaves topBucket unchanged. GetNode only scans from topBucket downward, so a node added
	/// above it is not reached.
	/// </summary>
	public virtual void ReplaceAt(Node node, int bucket)
	{
		buckets[bucket].Add(node);
	}

	public virtual bool HasNext()
	{
		while (topBucket >= 0)
		{
			if (!buckets[topBucket].IsEmpty())
			{
				break;
			}
			topBucket--;
		}
		return topBucket >= 0;
	}

	public virtual void MoveNext()
	{
		for (int i = 0; i <= maxBucket; i++)
		{
			buckets[i].Clear();
		}
		topBucket = -1;
	}
}
