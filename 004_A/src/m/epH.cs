using System.Collections;

namespace m
{
	/// <summary>
	/// A priority queue for the nodes of a graph.
	/// The heap entry of each node is kept in a node map, so that contains, remove and priority changes are fast.
	/// </summary>
	public class epH : epK
	{
		/// <summary>
		/// The heap holds the entries; the node map only points each node at its entry, so both
		/// must change together.
		/// </summary>
		private eeH heap;
		private WR entries;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		/// <summary>
		/// Creates a queue for the nodes of the given graph, ordered by the given comparer.
		/// </summary>
		public epH(zaldaNia.jalsaTro.Algorithms.Graph graph, IComparer comparer)
			: this(graph, comparer, TJ.Z(new eeH.RcS[graph.A]))
		{
		}

		/// <summary>
		/// Creates a queue for the nodes of the given graph that stores the heap entries in the given node map.
		/// </summary>
		public epH(zaldaNia.jalsaTro.Algorithms.Graph graph, IComparer comparer, WR entries)
		{
			this.graph = graph;
			this.heap = new eeH(graph.A, comparer);
			this.entries = entries;
		}

		/// <summary>
		/// Adds the given node with the given priority.
		/// </summary>
		public virtual void FS(WC node, object priority)
		{
			// The entry is stored in the node map so later priority changes and removals can find
			// it without a search.
			eeH.RcS entry = heap.dc(node, priority);
			entries.U(node, entry);
		}

		public virtual void Fz(WC node, object priority)
		{
			// Assumes the node is in the queue; a node with no entry passes null to the heap.
			heap.Y((eeH.RcS)entries.U(node), priority);
		}

		public virtual void H(WC node, object priority)
		{
			heap.dx((eeH.RcS)entries.U(node), priority);
		}

		public virtual void q(WC node, object priority)
		{
			heap.dc((eeH.RcS)entries.U(node), priority);
		}

		/// <summary>
		/// Removes the node with the smallest priority and returns it.
		/// </summary>
		public virtual WC Bg()
		{
			// Assumes the queue is not empty.
			eeH.RcS min = heap.w();
			heap.q(min);
			WC node = (WC)min.g;
			// Clearing the map entry is what makes Ma report the node as removed.
			entries.U(node, null);
			return node;
		}

		/// <summary>
		/// Gets the node with the smallest priority.
		/// </summary>
		public virtual WC A
		{
			get
			{
				return (WC)heap.w().g;
			}
		}

		/// <summary>
		/// Gets the smallest priority.
		/// </summary>
		public virtual object J
		{
			get
			{
				return heap.w().M;
			}
		}

		/// <summary>
		/// Removes the given node from the queue.
		/// </summary>
		public virtual void q(WC node)
		{
			// Assumes the node is in the queue; the map entry is cleared afterwards so Ma turns
			// false.
			heap.q((eeH.RcS)entries.U(node));
			entries.U(node, null);
		}

		/// <summary>
		/// Removes all nodes from the queue.
		/// </summary>
		public virtual void Bd()
		{
			// Only the map entries of queued nodes are cleared, and this is done before the heap
			// is emptied.
			for (WB cursor = graph.VD(); cursor.Q; cursor.L())
			{
				if (Ma(cursor.f))
				{
					entries.U(cursor.f, null);
				}
			}
			heap.G();
		}

		/// <summary>
		/// Returns whether the given node is contained in the queue.
		/// </summary>
		public virtual bool Ma(WC node)
		{
			// Membership rests only on the node map, so every removal must also null the map
			// entry.
			return entries.U(node) != null;
		}

		/// <summary>
		/// Gets whether the queue is empty.
		/// </summary>
		public virtual bool T
		{
			get
			{
				return heap.a();
			}
		}

		/// <summary>
		/// Returns the number of nodes in the queue.
		/// </summary>
		public virtual int BF()
		{
			return heap.A();
		}

		/// <summary>
		/// Returns the priority of the given node.
		/// </summary>
		public virtual object MI(WC node)
		{
			// Assumes the node is in the queue.
			return ((eeH.RcS)entries.U(node)).M;
		}
	}
}
