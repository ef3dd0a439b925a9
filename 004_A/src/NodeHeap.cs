using System.Collections.Generic;
using zaldaNia.Algorithms;

/// <summary>
/// A priority queue of nodes with double priorities: a binary min-heap that takes out the node of
/// smallest priority first.
/// </summary>
/// <remarks>
/// Each node is queued at most once; the heap knows each queued node's position, so a node's
/// priority can be changed and a node removed in logarithmic time. Nodes of equal priority leave
/// in no particular order.
/// </remarks>
internal class NodeHeap
{
	private Node[] nodes;

	private double[] priorities;

	private int count;

	private readonly Dictionary<Node, int> positions;

	internal NodeHeap(Graph graph)
	{
		int capacity = graph.N > 0 ? graph.N : 1;
		nodes = new Node[capacity];
		priorities = new double[capacity];
		positions = new Dictionary<Node, int>(capacity);
	}

	/// <summary>Whether no node is queued.</summary>
	internal virtual bool IsEmpty()
	{
		return count == 0;
	}

	/// <summary>Whether the node is queued.</summary>
	internal virtual bool Contains(Node node)
	{
		return positions.ContainsKey(node);
	}

	/// <summary>Queues the node, which must not be queued yet, with the given priority.</summary>
	internal virtual void Insert(Node node, double priority)
	{
		if (positions.ContainsKey(node))
		{
			throw new System.ArgumentException("Node is already in the queue.");
		}
		if (count == nodes.Length)
		{
			System.Array.Resize(ref nodes, nodes.Length * 2);
			System.Array.Resize(ref priorities, priorities.Length * 2);
		}
		nodes[count] = node;
		priorities[count] = priority;
		positions[node] = count;
		count++;
		SiftUp(count - 1);
	}

	/// <summary>Removes and returns the queued node of smallest priority.</summary>
	internal virtual Node ExtractMin()
	{
		if (count == 0)
		{
			throw new System.InvalidOperationException("Queue is empty.");
		}
		Node min = nodes[0];
		RemoveAt(0);
		return min;
	}

	/// <summary>The priority of the queued node.</summary>
	internal virtual double GetPriority(Node node)
	{
		return priorities[positions[node]];
	}

	/// <summary>Lowers the priority of the queued node to the given value.</summary>
	internal virtual void Decrease(Node node, double priority)
	{
		int position = positions[node];
		if (priority > priorities[position])
		{
			throw new System.ArgumentException("The new priority is greater than the current one.");
		}
		priorities[position] = priority;
		SiftUp(position);
	}

	/// <summary>Sets the priority of the queued node to the given value, lower or higher.</summary>
	internal virtual void UpdatePriority(Node node, double priority)
	{
		int position = positions[node];
		double old = priorities[position];
		priorities[position] = priority;
		if (priority < old)
		{
			SiftUp(position);
		}
		else
		{
			SiftDown(position);
		}
	}

	/// <summary>Takes the node out of the queue, if it is queued.</summary>
	internal virtual void Remove(Node node)
	{
		int position;
		if (positions.TryGetValue(node, out position))
		{
			RemoveAt(position);
		}
	}

	/// <summary>Takes all nodes out of the queue.</summary>
	internal virtual void Clear()
	{
		System.Array.Clear(nodes, 0, count);
		count = 0;
		positions.Clear();
	}

	// The same operations under the names other callers use.
	internal void Add(Node node, double priority) => Insert(node, priority);

	internal Node RemoveMin() => ExtractMin();

	internal void DecreasePriority(Node node, double priority) => Decrease(node, priority);

	internal void DecreaseKey(Node node, double priority) => Decrease(node, priority);

	private void RemoveAt(int position)
	{
		positions.Remove(nodes[position]);
		count--;
		if (position < count)
		{
			double priority = priorities[count];
			nodes[position] = nodes[count];
			priorities[position] = priority;
			positions[nodes[position]] = position;
			nodes[count] = null;
			SiftDown(position);
			SiftUp(position);
		}
		else
		{
			nodes[count] = null;
		}
	}

	private void SiftUp(int position)
	{
		Node node = nodes[position];
		double priority = priorities[position];
		while (position > 0)
		{
			int parent = (position - 1) / 2;
			if (priorities[parent] <= priority)
			{
				break;
			}
			Place(nodes[parent], priorities[parent], position);
			position = parent;
		}
		Place(node, priority, position);
	}

	private void SiftDown(int position)
	{
		Node node = nodes[position];
		double priority = priorities[position];
		while (true)
		{
			int child = 2 * position + 1;
			if (child >= count)
			{
				break;
			}
			if (child + 1 < count && priorities[child + 1] < priorities[child])
			{
				child++;
			}
			if (priorities[child] >= priority)
			{
				break;
			}
			Place(nodes[child], priorities[child], position);
			position = child;
		}
		Place(node, priority, position);
	}

	private void Place(Node node, double priority, int position)
	{
		nodes[position] = node;
		priorities[position] = priority;
		positions[node] = position;
	}
}
