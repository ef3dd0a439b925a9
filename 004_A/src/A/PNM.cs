namespace A
{
	/// <summary>
	/// This class represents a directed edge.
	/// </summary>
	/// <seealso cref="zaldaNia.jalsaTro.Algorithms.Graph" />
	/// <seealso cref="DNM" />
	public class PNM : DNM
	{
		internal PNM M;

		internal PNM L;

		internal PNM O;

		internal PNM T;

        internal DLM S;

        internal DLM U;

        internal int J;

        internal zaldaNia.jalsaTro.Algorithms.Graph Z;

		/// <summary>
		/// Creates an edge and lets the graph insert it between the given nodes.  </summary>
		protected internal PNM(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM rs, PNM re, DLM rr, PNM rf, UMM rsrc, UMM rtgt)
            : base()
		{
			graph.QO(this, rs, re, rr, rf, (int)rsrc, (int)rtgt);
		}


		/// <summary>
		/// Creates a new edge between the given nodes in the given graph.  </summary>
		public virtual PNM G(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM rsrc, DLM rtgt)
		{
			// Null reference edges and UMM.L let the graph choose where the edge goes in both
			// lists.
			return new PNM(graph, rsrc, null, rtgt, null, UMM.L, UMM.L);
		}

		/// <summary>
		/// Returns the graph this edge belongs to.  </summary>
		public virtual zaldaNia.jalsaTro.Algorithms.Graph P
		{
			get
			{
				return this.Z;
			}
		}


		/// <summary>
		/// Returns the index of this edge. </summary>
		public virtual int V
		{
			// The graph may have stale indices; JO is called first so the returned index is
			// current.
			get
			{
				if (Z.S)
				{
					Z.JO();
				}
				return J;
			}
		}


		/// <summary>
		/// Returns the source node of this edge. </summary>
		public virtual DLM R
		{
			get
			{
				return S;
			}
		}


		/// <summary>
		/// Returns the target node of this edge. </summary>
		public virtual DLM H
		{
			get
			{
				return U;
			}
		}

		/// <summary>
		/// Returns the node at the other end of this edge.
		/// </summary>
		/// <param name="source">one end node of this edge</param>
		/// <returns>the source node, unless the given node is the source node; then the target node</returns>
		public virtual DLM W(DLM source)
		{
			if (S != source)
				return S;
			else
				return U;
		}

		/// <summary>
		/// Returns true iff the edge is a self-loop. </summary>
		public virtual bool NM
		{
			get
			{
				return U == S;
			}
		}

		/// <summary>
		/// Returns a string that represents this edge. </summary>
		public override System.String ToString()
		{
			return R + " -> " + H;
		}

		/// <summary>
		/// Clears the four list links only; the end nodes and graph stay set.
		/// </summary>
		protected internal virtual void MM()
		{
			O = L = M = T = null;
		}

		public virtual PNM LM
		{
			get
			{
				return M;
			}
		}

		public virtual PNM OM
		{
			get
			{
				return L;
			}
		}

		public virtual PNM EM
		{
			get
			{
				return O;
			}
		}

		public virtual PNM TM
		{
			get
			{
				return T;
			}
		}


        /// <summary>
        /// Also resets the data slots to the given size, so earlier slot values are lost.
        /// </summary>
        internal virtual void Q(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM source, DLM target, int size)
		{
			Q(size);
			Z = graph;
			S = source;
			U = target;
		}

        internal virtual void SM(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			Z = graph;
        }

        internal virtual bool UM(DLM node)
		{
			return S == node;
		}

        internal virtual bool JM(DLM node)
		{
			return U == node;
		}
	}
}
