using System.Collections.Generic;

/// <summary>
/// A data structure that implements a priority queue with integer keys.
/// </summary>
internal class NodePriorityQueue : INodeStack {
	private zaldaNia.Algorithms.INodeMap nodeMap;

	private bool ownsMap;

	private zaldaNia.Algorithms.Graph graph;

	private BinaryHeap heap;

	/// <summary>
	/// Creates a new instance of NodePriorityQueue.
	/// </summary>
	/// <param name="graph">the graph containing the values</param>
	public NodePriorityQueue(zaldaNia.Algorithms.Graph graph) {
		nodeMap = null;
		heap = null;
		this.graph = graph;
		// A map created here is released in Reset; a map passed in by the caller is not.
		nodeMap = this.graph.CreateNodeMap();
		Initialize(nodeMap);
		ownsMap = true;
	}

	/// <summary>
	/// Creates a new instance of NodePriorityQueue.
	/// </summary>
	/// <param name="graph">the graph containing the nodes to add to the
	/// priority queue</param>
	/// <param name="dataProvider">a provider for the
	/// priority values which must be of type integer</param>
	public NodePriorityQueue(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.IDataProvider dataProvider) {
		nodeMap = null;
		heap = null;
		this.graph = graph;
		nodeMap = this.graph.CreateNodeMap();
		Initialize(nodeMap);
		zaldaNia.Algorithms.INodeCursor nodeCursor = this.graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Assign(nodeCursor.Node, dataProvider.GetInt(nodeCursor.Node));
			nodeCursor.Next();
		}

		ownsMap = true;
	}

	/// <summary>
	/// Creates a new instance of NodePriorityQueue.
	/// </summary>
	/// <param name="nodeMap">the mapping of integers that is used as keys for
	/// the priority.</param>
	public NodePriorityQueue(zaldaNia.Algorithms.INodeMap nodeMap) {
		this.nodeMap = null;
		heap = null;
		Initialize(nodeMap);
		graph = null;
		ownsMap = false;
	}

	private void Initialize(zaldaNia.Algorithms.INodeMap map) {
		nodeMap = map;
		heap = new BinaryHeap(new NodeComparer(map));
	}

	/// <summary>
	/// Returns if the queue is empty.
	/// </summary>
	/// <returns>whether the queue is currently empty</returns>
	public virtual bool IsReady() {
		return heap.IsEmpty();
	}

	/// <summary>
	/// Determines whether the given node is contained in this data structure.
	/// </summary>
	public virtual bool Contains(zaldaNia.Algorithms.Node node) {
		return heap.Contains(node);
	}

	/// <summary>
	/// Adds a node with the given priority.
	/// </summary>
	/// <param name="node">node to add</param>
	/// <param name="prio">the priority of the node</param>
	public virtual void Assign(zaldaNia.Algorithms.Node node, int prio) {
		// The key must be stored before Add, because the heap orders nodes by reading the map.
		nodeMap.SetInt(node, prio);
		heap.Add(node);
	}

	/// <summary>
	/// Removes the given node from the queue.
	/// </summary>
	/// <param name="node">node to remove</param>
	public virtual void Remove(zaldaNia.Algorithms.Node node) {
		heap.Remove(node);
	}

	/// <summary>
	/// Returns the node with the smallest priority key.
	/// </summary>
	/// <returns>the node with smallest key</returns>
	public virtual zaldaNia.Algorithms.Node Head() {
		return (zaldaNia.Algorithms.Node)heap.Peek();
	}

	/// <summary>
	/// Returns the node with smallest key and removes it from the queue.
	/// </summary>
	/// <returns> node with smallest key</returns>
	public virtual zaldaNia.Algorithms.Node Pop() {
		zaldaNia.Algorithms.Node node = Head();
		Remove(node);
		return node;
	}

	/// <summary>
	/// Changes the priority for the given node.
	/// </summary>
	/// <param name="node">the node whose priority has changed</param>
	/// <param name="prio">the new priority of node</param>
	public virtual void Push(zaldaNia.Algorithms.Node node, int prio) {
		// Remove before changing the key, so the heap still finds the node at its old place.
		heap.Remove(node);
		nodeMap.SetInt(node, prio);
		heap.Add(node);
	}

	/// <summary>
	/// Clears all data structures.
	/// </summary>
	public virtual void Flush() {
		heap.Clear();
	}

	/// <summary>
	/// Returns the priority for the given node.
	/// If the node is not in the queue an unspecified value is returned.
	/// </summary>
	/// <returns> the priority for the given node</returns>
	public virtual int IndexOf(zaldaNia.Algorithms.Node node) {
		return nodeMap.GetInt(node);
	}

	public virtual void Reset() {
		heap.Clear();
		if (ownsMap) {
			// After a Reset the queue must not be used, because its map may have been disposed.
			graph.DisposeNodeMap(nodeMap);
		}
	}

	private sealed class NodeComparer : IComparer<object> {
		private readonly zaldaNia.Algorithms.INodeMap nodeMap;

		public NodeComparer(zaldaNia.Algorithms.INodeMap nodeMap) {
			this.nodeMap = nodeMap;
		}

		public int Compare(object edge1, object edge2) {
			zaldaNia.Algorithms.Node first = (zaldaNia.Algorithms.Node)edge1;
			zaldaNia.Algorithms.Node second = (zaldaNia.Algorithms.Node)edge2;
			int firstPriority = nodeMap.GetInt(first);
			int secondPriority = nodeMap.GetInt(second);
			// Equal priorities are ordered by node index, so no two different nodes compare equal.
			if (firstPriority == secondPriority) {
				return zaldaNia.Algorithms.Util.Comparers.CompareInts(first.Index, second.Index);
			}

			return firstPriority >= secondPriority ? 1 : -1;
		}
	}
}
