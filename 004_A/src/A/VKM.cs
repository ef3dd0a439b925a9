using System.Collections;

namespace A
{
	/// <summary>
	/// Priority queue of nodes, based on the <see cref="A.VMB"/> class.
	/// </summary>
	public class VKM : XKM
	{
		/// <summary>
		/// Maps each node to its heap handle. A null handle means the node is not in the queue.
		/// </summary>
		private VMB heap;
		private OCC handles;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		/// <summary>
		/// Constructs a new instance of this class that uses the specified comparator
		/// to determine the values' order in the priority queue.
		/// </summary>
		/// <param name="graph">the graph
		/// </param>
		/// <param name="comparer">the ordering criterion.
		/// </param>
		public VKM(zaldaNia.jalsaTro.Algorithms.Graph graph, IComparer comparer) : this(graph, comparer, DNM.G((object[]) new VMB.XMB[graph.CB]))
		{
		}
		
		/// <summary>
		/// Constructs a new instance of this class that uses the specified comparator
		/// to determine the values' order in the priority queue.
		/// </summary>
		/// <param name="graph">the graph
		/// </param>
		/// <param name="comparer">the ordering criterion.
		/// </param>
		/// <param name="handles">the map to store handles in
		/// </param>
		public VKM(zaldaNia.jalsaTro.Algorithms.Graph graph, IComparer comparer, OCC handles)
		{
			this.graph = graph;
			this.heap = new VMB(graph.CB, comparer);
			this.handles = handles;
		}
		
		/// <summary>
		/// Inserts a node with the given value into the priority queue.
		/// </summary>
		/// <param name="node">the new node
		/// </param>
		/// <param name="value">the new value.
		/// </param>
		public virtual void P(DBC node, object value)
		{
			// The handle must be stored because every later update or removal looks the node up
			// through it.
			VMB.XMB h = heap.G(node, value);
			handles.T(node, h);
		}
		
		public virtual void U(DBC node, object value)
		{
			heap.I((VMB.XMB) handles.F(node), value);
		}
		
		public virtual void O(DBC node, object value)
		{
			heap.M((VMB.XMB) handles.F(node), value);
		}
		
		public virtual void W(DBC node, object value)
		{
			heap.G((VMB.XMB) handles.F(node), value);
		}
		
		/// <summary>
		/// Removes and returns the smallest node (with respect to the current
		/// comparator) from this queue.
		/// </summary>
		/// <returns> the smallest node in this queue.
		/// </returns>
		public virtual DBC R()
		{
			VMB.XMB b = heap.M();
			heap.G(b);
			DBC result = (DBC) b.G;
			// The handle is cleared so that S reports the removed node as absent.
			handles.T(result, null);
			return result;
		}
		
		/// <summary>
		/// Returns the smallest node (with respect to the current comparator) in
		/// this queue.
		/// </summary>
		public virtual DBC L
		{
			get
			{
				return (DBC) heap.M().G;
			}
		}
		
		/// <summary>
		/// Returns the smallest value (with respect to the current comparator) in
		/// this queue.
		///  </summary>
		public virtual object T
		{
			get
			{
				return ((VMB.XMB) heap.M()).M;
			}
		}
		
		/// <summary>
		/// Removes a node from this queue.
		/// </summary>
		/// <param name="node">the node to remove from this priority queue</param>
		public virtual void Z(DBC node)
		{
			heap.G((VMB.XMB) handles.F(node));
			handles.T(node, null);
		}
		
		/// <summary>
		/// Removes all values from this queue.
		///  </summary>
		public virtual void H()
		{
			// Only handles of nodes still in the queue are cleared, and the heap is emptied
			// afterwards.
			for (SCC it = graph.AB(); it.J; it.Q())
			{
				if (S(it.LC))
				{
					handles.T(it.LC, null);
				}
			}
			heap.P();
		}
		
		/// <summary>
		/// Returns <code>true</code> iff this priority queue has a value for the node.
		/// </summary>
		/// <param name="node">the node to check
		/// </param>
		public virtual bool S(DBC node)
		{
			return handles.F(node) != null;
		}
		
		public virtual bool F
		{
			get
			{
				return heap.G();
			}
		}
		
		public virtual int K()
		{
			return heap.I();
		}
		
		/// <summary>
		/// Returns the value of a node in this priority queue.
		/// </summary>
		/// <param name="node">the node to get the value of
		/// </param>
		public virtual object D(DBC node)
		{
			// Throws if the node is not in the queue, because its handle is then null.
			return ((VMB.XMB) handles.F(node)).M;
		}
	}
}
