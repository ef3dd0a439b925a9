namespace K
{
	/// <summary>
	/// A priority queue for the nodes of a graph that is backed by <see cref="K.eIC" />.
	/// </summary>
	/// <seealso cref="K.eIC" />
	public class eaC : eaB
	{
		private eIC m;
		private BR cjf;
		private zaldaNia.jalsaTro.Algorithms.Graph V;
		/// <summary>
		/// The default association table is backed by an array sized by the node count, one entry
		/// per node.
		/// </summary>
		public eaC(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparer) : this(graph, comparer, CO.U(new eIC.egM[graph.A]))
		{
		}

		/// <summary>
		/// Creates a new instance. This instance is able to manage
		/// as many different items as the graph has nodes.
		/// </summary>
		/// <param name="graph">the graph whose nodes the queue has to handle</param>
		/// <param name="comparer">comparer to be used for item comparison</param>
		/// <param name="associationTable">user-defined association table to be used</param>
		/// <seealso cref="K.eIC" />
		public eaC(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparer, BR associationTable)
		{
			V = graph;
			m = new eIC(graph.A, comparer);
			cjf = associationTable;
		}

		/// <summary>
		/// Inserts an item with the given priority.
		/// </summary>
		/// <param name="item">the item of interest</param>
		/// <param name="immediacyCondition">the priority of the item of interest</param>
		/// <seealso cref="eIC.Nf(object,object)" />
		public virtual void XO(BW item, object immediacyCondition)
		{
			eIC.egM element = m.Nf(item, immediacyCondition);
			// The node is mapped to its heap element; Wr and the priority updates rely on this
			// mapping.
			cjf.H(item, element);
		}

		/// <summary>
		/// Signals that the priority of the item has been decreased. This operation can be
		/// performed more efficiently than a regular <code>update</code> operation.
		/// </summary>
		/// <param name="item">the item of interest</param>
		/// <param name="immediacyCondition">the (lesser) new priority of the item of interest</param>
		/// <seealso cref="eIC.F(eIC.egM,object)" />
		public virtual void Xz(BW item, object immediacyCondition)
		{
			// Throws when the item is absent, because the cast result is dereferenced inside the
			// heap.
			m.F((eIC.egM)cjf.H(item), immediacyCondition);
		}

		/// <summary>
		/// Signals that the priority of the item has been increased. This operation can be
		/// performed more efficiently than a regular <code>update</code> operation.
		/// </summary>
		/// <param name="item">the item of interest</param>
		/// <param name="immediacyCondition">the (higher) new priority of the item of interest</param>
		/// <seealso cref="eIC.NA(eIC.egM,object)" />
		public virtual void B(BW item, object immediacyCondition)
		{
			m.NA((eIC.egM)cjf.H(item), immediacyCondition);
		}

		/// <summary>
		/// Signals that the priority of the item is likely to change.
		/// </summary>
		/// <param name="item">the item of interest</param>
		/// <param name="immediacyCondition">the new priority of the item of interest</param>
		/// <seealso cref="eIC.Nf(object,object)" />
		public virtual void C(BW item, object immediacyCondition)
		{
			m.Nf((eIC.egM)cjf.H(item), immediacyCondition);
		}

		/// <summary>
		/// Returns and removes an item with the highest priority from the queue
		/// </summary>
		/// <returns>the item with the highest priority</returns>
		/// <seealso cref="eaC.I" />
		/// <seealso cref="eIC.n()" />
		public virtual BW cY()
		{
			eIC.egM element = m.n();
			m.G(element);
			BW rv = (BW)element.G;
			// Clearing the mapping makes Wr false for the returned node.
			cjf.H(rv, null);
			return rv;
		}

		/// <summary>
		/// Returns the next item with the highest priority from the queue without
		/// removing it.
		/// </summary>
		/// <returns>the item with the highest priority</returns>
		/// <seealso cref="eaC.cY()" />
		public virtual BW I
		{
			get
			{
				// Reads the top without removal; an empty queue is not handled here.
				return (BW)m.n().G;
			}
		}

		/// <summary>
		/// Returns the next priority from the queue without
		/// removing it.
		/// </summary>
		/// <returns>the priority of the next item</returns>
		/// <seealso cref="eaC.cY()" />
		public virtual object b
		{
			get
			{
				return m.n().f;
			}
		}

		/// <summary>
		/// Deletes an item from the queue.
		/// </summary>
		/// <param name="item">that item that has to be removed</param>
		/// <seealso cref="eIC.G(eIC.egM)" />
		public virtual void p(BW item)
		{
			m.G((eIC.egM)cjf.H(item));
			cjf.H(item, null);
		}

		/// <summary>
		/// Removes all items from the queue.
		/// </summary>
		/// <seealso cref="eIC.i()" />
		public virtual void cM()
		{
			Bp nodes = V.vS();
			while (nodes.b)
			{
				// Only queued nodes have their entry cleared before the heap itself is emptied.
				if (this.Wr(nodes.m))
				{
					cjf.H(nodes.m, null);
				}

				nodes.Q();
			}

			m.i();
		}

		/// <summary>
		/// Returns whether an item lies in the queue.
		/// </summary>
		/// <param name="item">the item of interest</param>
		/// <returns><code>true</code> if this item lies in the queue</returns>
		public virtual bool Wr(BW item)
		{
			// A null entry means the node is not queued, so the association table must hold null
			// for every node outside the queue.
			return cjf.H(item) != null;
		}

		/// <summary>
		/// Returns whether the queue is empty.
		/// </summary>
		/// <returns><code>true</code> if the queue is empty</returns>
		/// <seealso cref="eIC.a()" />
		public virtual bool v
		{
			get
			{
				return m.a();
			}
		}

		/// <summary>
		/// Returns the actual size of the queue.
		/// </summary>
		/// <returns>the actual size of the queue</returns>
		/// <seealso cref="eIC.w()" />
		public virtual int cc()
		{
			return m.w();
		}

		/// <summary>
		/// Returns the actual priority of an item.
		/// </summary>
		/// <returns>the actual priority of the item of interest</returns>
		public virtual object WY(BW item)
		{
			// Throws for an item that is not in the queue, since the entry is null.
			return ((eIC.egM)cjf.H(item)).f;
		}
	}
}
