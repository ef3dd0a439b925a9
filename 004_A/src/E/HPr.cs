namespace E
{
	/// 
	/// A priority queue of nodes that are ordered by a comparer on
	/// their associated values.
	/// 
	public class HPr : HPG
	{
		private HBr heap;
		private Sa cells;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		///
		/// Creates a queue for the nodes of the given graph that stores
		/// its heap cells in an array based map.
		/// 
		public HPr(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparer)
			: this(graph, comparer, oq.G(new HBr.pFY[graph.F]))
		{
		}

		///
		/// Creates a queue for the nodes of the given graph that stores
		/// its heap cells in the given map.
		/// 
		public HPr(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparer, Sa cellMap)
		{
			this.graph = graph;
			heap = new HBr(graph.F, comparer);
			cells = cellMap;
		}

		/// Adds a node with the given value.
		public virtual void IZ(SN node, object value)
		{
			HBr.pFY cell = heap.od(node, value);
			// The cell is kept per node, so that later updates and removals find its heap position
			// without a search.
			cells.q(node, cell);
		}

		public virtual void MP(SN node, object value)
		{
			heap.L((HBr.pFY)cells.q(node), value);
		}

		public virtual void E(SN node, object value)
		{
			heap.ol((HBr.pFY)cells.q(node), value);
		}

		public virtual void u(SN node, object value)
		{
			heap.od((HBr.pFY)cells.q(node), value);
		}

		/// Removes the top node and returns it.
		public virtual SN Id()
		{
			HBr.pFY cell;
			cell = heap.B();
			heap.K(cell);
			SN node = (SN)cell.e;
			// Clearing the cell is what makes WN report the node as absent.
			cells.q(node, null);
			return node;
		}

		/// The top node.
		public virtual SN P
		{
			get
			{
				return (SN)heap.B().e;
			}
		}

		/// The value of the top node.
		public virtual object U
		{
			get
			{
				return heap.B().i;
			}
		}

		/// Removes the given node.
		public virtual void G(SN node)
		{
			heap.K((HBr.pFY)cells.q(node));
			cells.q(node, null);
		}

		/// Removes all nodes.
		public virtual void IZ()
		{
			So nodes = graph.Rt();
			while(nodes.m)
			{
				// Only nodes that are still queued are cleared, and the heap is emptied afterwards
				// in one step.
				if(WN(nodes.w))
				{
					cells.q(nodes.w, null);
				}
				nodes.J();
			}
			heap.L();
		}

		/// Whether the given node is in the queue.
		public virtual bool WN(SN node)
		{
			// Membership depends only on the cell map, so the map and the heap must be kept in
			// step by every removal.
			return (cells.q(node) != null);
		}

		/// Whether the queue is empty.
		public virtual bool b
		{
			get
			{
				return heap.a();
			}
		}

		/// The number of nodes in the queue.
		public virtual int Mg()
		{
			return heap.G();
		}

		/// The value of the given node.
		public virtual object Wa(SN node)
		{
			// This throws for a node that is not in the queue, because its cell is null.
			return ((HBr.pFY)cells.q(node)).i;
		}
	}
}
