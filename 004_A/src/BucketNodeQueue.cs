/*
 * Keeps graph nodes in buckets of consecutive integer keys, held in order in an outer list, so the
 * node with the smallest or largest key can be taken from either end. A key changes by moving the
 * node one bucket per step. Two node maps link each queued node to its cell inside its bucket and
 * to that bucket's cell in the outer list. Every method that moves or removes a node updates both
 * maps, and a null bucket cell marks a node as absent.
 */
using zaldaNia.Algorithms;
using zaldaNia.Utils.Annotations;
internal class BucketNodeQueue : INodeStack
{
	/// <summary>
	/// A node list that also records the one integer key shared by every node in it.
	/// </summary>
	internal class NodeBucket : NodeList
	{
		internal int bucketKey;
		internal NodeBucket(int key)
		{
			this.bucketKey = key;
		}
		internal virtual int BucketKey()
		{
			return this.bucketKey;
		}
	}
	internal INodeMap nodeCells;
	internal INodeMap nodeBuckets;
	internal Graph graph;
	internal YList buckets;
	internal int count;
	public BucketNodeQueue(Graph graph)
	{
		this.graph = graph;
		this.nodeCells = graph.CreateNodeMap();
		this.nodeBuckets = graph.CreateNodeMap();
		this.buckets = new YList();
		this.count = 0;
	}
	public BucketNodeQueue(Graph graph, IDataProvider keyProvider, int minKey, int maxKey) : this(graph, keyProvider, minKey, maxKey, null)
	{
	}
	public BucketNodeQueue(Graph graph, IDataProvider keyProvider, int minKey, int maxKey, IDataProvider filter) : this(graph)
	{
		this.Initialize(keyProvider, minKey, maxKey, filter);
	}
	/// <summary>
	/// Builds a bucket for every key from minKey to maxKey, empty ones included, so neighboring
	/// buckets differ by exactly one. Every key from keyProvider must fall in that range; for
	/// example, with minKey 3 a key of 5 goes to lists[2].
	/// </summary>
	internal virtual void Initialize(IDataProvider keyProvider, int minKey, int maxKey, IDataProvider filter)
	{
		NodeList[] lists = new NodeList[maxKey - minKey + 1];
		for (int key = minKey; key <= maxKey; key++)
		{
			lists[key - minKey] = new BucketNodeQueue.NodeBucket(key);
		}
		INodeCursor nodeCursor = this.graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			// A null filter accepts every node of the graph.
			if (filter == null || filter.GetBool(node))
			{
				this.nodeCells.Set(node, lists[keyProvider.GetInt(node) - minKey].AddFirst(node));
				this.count++;
			}
			nodeCursor.Next();
		}
		// A bucket's cell exists only once its list joins the outer list, so the node-to-bucket
		// map is filled in this second pass.
		for (int i = 0; i < lists.Length; i++)
		{
			NodeList list = lists[i];
			ListCell bucketCell = this.buckets.AddLast(list);
			INodeCursor listCursor = list.Nodes();
			while (listCursor.Ok)
			{
				this.nodeBuckets.Set(listCursor.Node, bucketCell);
				listCursor.Next();
			}
		}
	}
	/// <summary>
	/// Returns both node maps to the graph; Flush calls this and then creates fresh maps.
	/// </summary>
	public virtual void Reset()
	{
		this.graph.DisposeNodeMap(this.nodeBuckets);
		this.graph.DisposeNodeMap(this.nodeCells);
	}
	public virtual bool IsReady()
	{
		return this.count == 0;
	}
	public virtual bool Contains(Node node)
	{
		return this.nodeBuckets.Get(node) != null;
	}
	public virtual int Size()
	{
		return this.count;
	}
	/// <summary>
	/// With no buckets, one is made directly. Below the first key or above the last, buckets are
	/// added one key at a time until key is reached; for example, a first key of 5 and a key of 2
	/// adds buckets 4, 3 and 2. Otherwise the consecutive range already holds key, and a scan from
	/// the front finds it.
	/// </summary>
	public virtual void Assign(Node node, int key)
	{
		this.count++;
		BucketNodeQueue.NodeBucket bucket;
		if (this.buckets.IsEmpty())
		{
			bucket = new BucketNodeQueue.NodeBucket(key);
			this.SetCells(this.buckets.AddFirst(bucket), bucket.AddLast(node), node);
			return;
		}
		bucket = (BucketNodeQueue.NodeBucket)this.buckets.First;
		if (bucket.BucketKey() > key)
		{
			while (bucket.BucketKey() > key)
			{
				bucket = new BucketNodeQueue.NodeBucket(bucket.BucketKey() - 1);
				this.buckets.AddFirst(bucket);
			}
			this.SetCells(this.buckets.FirstCell, bucket.AddLast(node), node);
			return;
		}
		bucket = (BucketNodeQueue.NodeBucket)this.buckets.Last;
		if (bucket.BucketKey() < key)
		{
			while (bucket.BucketKey() < key)
			{
				bucket = new BucketNodeQueue.NodeBucket(bucket.BucketKey() + 1);
				this.buckets.AddLast(bucket);
			}
			this.SetCells(this.buckets.LastCell, bucket.AddLast(node), node);
			return;
		}
		ListCell cell = this.buckets.FirstCell;
		while (cell != null)
		{
			bucket = (BucketNodeQueue.NodeBucket)cell.Info;
			if (bucket.BucketKey() == key)
			{
				break;
			}
			cell = cell.Succ();
		}
		this.SetCells(cell, bucket.AddLast(node), node);
	}
	private void SetCells(ListCell bucketCell, ListCell nodeCell, Node node)
	{
		this.nodeBuckets.Set(node, bucketCell);
		this.nodeCells.Set(node, nodeCell);
	}
	/// <summary>
	/// Lowers the key by one MoveDown per unit, so going from 7 to 4 takes three moves; a key not
	/// below the current one leaves the node where it is.
	/// </summary>
	public virtual void Push(Node node, int key)
	{
		ListCell listCell = (ListCell)this.nodeCells.Get(node);
		for (int i = ((BucketNodeQueue.NodeBucket)((ListCell)this.nodeBuckets.Get(node)).Info).BucketKey(); key < i; i--)
		{
			this.MoveDown(node);
		}
	}
	public virtual int IndexOf(Node node)
	{
		return ((BucketNodeQueue.NodeBucket)((ListCell)this.nodeBuckets.Get(node)).Info).BucketKey();
	}
	/// <summary>
	/// Raises the key the same way, one MoveUp per unit.
	/// </summary>
	public virtual void IncreaseKey(Node node, int key)
	{
		ListCell listCell = (ListCell)this.nodeCells.Get(node);
		for (int i = ((BucketNodeQueue.NodeBucket)((ListCell)this.nodeBuckets.Get(node)).Info).BucketKey(); key > i; i++)
		{
			this.MoveUp(node);
		}
	}
	/// <summary>
	/// Empty buckets at the front are dropped for good, so the lowest kept key rises; a later
	/// Assign with a smaller key rebuilds them.
	/// </summary>
	public virtual Node Head()
	{
		while (((NodeList)this.buckets.First).IsEmpty())
		{
			this.buckets.Pop();
		}
		return ((NodeList)this.buckets.First).FirstNode();
	}
	public virtual void Flush()
	{
		// The node maps are replaced too, so Contains reports false for flushed nodes.
		this.buckets.Clear();
		this.Reset();
		this.nodeCells = this.graph.CreateNodeMap();
		this.nodeBuckets = this.graph.CreateNodeMap();
		this.count = 0;
	}
	/// <summary>
	/// The bucket stays even if it is now empty; Head and the dequeue methods skip such buckets
	/// later.
	/// </summary>
	public virtual void Remove(Node node)
	{
		ListCell nodeCell = (ListCell)this.nodeCells.Get(node);
		ListCell bucketCell = (ListCell)this.nodeBuckets.Get(node);
		this.nodeCells.Set(node, null);
		this.nodeBuckets.Set(node, null);
		((NodeList)bucketCell.Info).RemoveCell(nodeCell);
		this.count--;
	}
	public virtual Node Pop()
	{
		return this.DequeueMin();
	}
	public virtual Node DequeueMin()
	{
		while (((NodeList)this.buckets.First).IsEmpty())
		{
			this.buckets.Pop();
		}
		this.count--;
		Node node = ((NodeList)this.buckets.First).PopNode();
		this.nodeBuckets.Set(node, null);
		this.nodeCells.Set(node, null);
		return node;
	}
	public virtual Node DequeueMax()
	{
		while (((NodeList)this.buckets.Last).IsEmpty())
		{
			this.buckets.PopLast();
		}
		this.count--;
		Node node = ((NodeList)this.buckets.Last).PopNode();
		this.nodeBuckets.Set(node, null);
		this.nodeCells.Set(node, null);
		return node;
	}
	/// <summary>
	/// Moves the node to the bucket with the next higher key, appending a new bucket when it is
	/// already in the last one; the node goes to the front of its new bucket.
	/// </summary>
	public virtual void MoveUp(Node node)
	{
		ListCell nodeCell = (ListCell)this.nodeCells.Get(node);
		ListCell bucketCell = (ListCell)this.nodeBuckets.Get(node);
		BucketNodeQueue.NodeBucket bucket = (BucketNodeQueue.NodeBucket)bucketCell.Info;
		NodeList nodeList = null;
		ListCell nextCell = bucketCell.Succ();
		if (nextCell != null)
		{
			nodeList = (NodeList)nextCell.Info;
			this.nodeBuckets.Set(node, nextCell);
		}
		else
		{
			nodeList = new BucketNodeQueue.NodeBucket(bucket.BucketKey() + 1);
			this.nodeBuckets.Set(node, this.buckets.AddLast(nodeList));
		}
		bucket.RemoveCell(nodeCell);
		this.nodeCells.Set(node, nodeList.AddFirst(node));
	}
	/// <summary>
	/// Works like MoveUp toward lower keys, adding a bucket at the front when none exists below.
	/// </summary>
	public virtual void MoveDown(Node node)
	{
		ListCell nodeCell = (ListCell)this.nodeCells.Get(node);
		ListCell bucketCell = (ListCell)this.nodeBuckets.Get(node);
		BucketNodeQueue.NodeBucket bucket = (BucketNodeQueue.NodeBucket)bucketCell.Info;
		NodeList nodeList = null;
		ListCell previousCell = bucketCell.Pred();
		if (previousCell != null)
		{
			nodeList = (NodeList)previousCell.Info;
			this.nodeBuckets.Set(node, previousCell);
		}
		else
		{
			nodeList = new BucketNodeQueue.NodeBucket(bucket.BucketKey() - 1);
			this.nodeBuckets.Set(node, this.buckets.AddFirst(nodeList));
		}
		bucket.RemoveCell(nodeCell);
		this.nodeCells.Set(node, nodeList.AddFirst(node));
	}
}
