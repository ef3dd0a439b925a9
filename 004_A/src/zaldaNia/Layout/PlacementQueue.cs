using System.Collections.Generic;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	/// <summary>
	/// The <see cref="IPlacementQueue"/> of a graph's nodes: among nodes of equal key the one with
	/// the smaller index comes first, so the order does not depend on hashing.
	/// </summary>
	internal class PlacementQueue : IPlacementQueue
	{
		private readonly SortedSet<long> order = new SortedSet<long>();

		private readonly Dictionary<Node, int> keys = new Dictionary<Node, int>();

		private readonly Dictionary<int, Node> nodesByIndex = new Dictionary<int, Node>();

		internal PlacementQueue(Graph graph)
		{
		}

		public virtual void Assign(Node node, int key)
		{
			this.Push(node, key);
		}

		public virtual void Push(Node node, int key)
		{
			int oldKey;
			if (this.keys.TryGetValue(node, out oldKey))
			{
				this.order.Remove(PlacementQueue.Entry(oldKey, node.Index));
			}
			this.keys[node] = key;
			this.nodesByIndex[node.Index] = node;
			this.order.Add(PlacementQueue.Entry(key, node.Index));
		}

		public virtual bool IsReady()
		{
			return this.order.Count == 0;
		}

		public virtual Node Pop()
		{
			long first = this.order.Min;
			this.order.Remove(first);
			int index = (int)(first & 0xffffffffL);
			Node node = this.nodesByIndex[index];
			this.nodesByIndex.Remove(index);
			this.keys.Remove(node);
			return node;
		}

		public virtual bool Contains(Node node)
		{
			return this.keys.ContainsKey(node);
		}

		public virtual int IndexOf(Node node)
		{
			return this.keys[node];
		}

		// Key in the high, node index in the low 32 bits, so the set orders by key, then index.
		private static long Entry(int key, int index)
		{
			return ((long)key << 32) | (uint)index;
		}
	}
}
