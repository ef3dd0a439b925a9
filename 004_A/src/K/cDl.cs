using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	/// <summary> This is a metanode derived from a node in a graph to be planarized that hosts other
	/// metanodes.
	/// </summary>
	sealed partial class cDl : cDD
	{
		/// <summary>the original node in the input graph </summary>
		private Mi S;
		private int M;
		private int I;
		private int Q;
		private cDA k;
		private cDS s;

		/// <summary>Initializes a new instance of the VertexNode class</summary>
		/// <param name="graphnode">the node this VertexNode represents</param>
		/// <param name="id">as a unique identifier of a VertexNode.</param>
		/// <param name="edge">a local edge of this node</param>
		internal cDl(Mi graphnode, int id, cDS edge)
		{
			M = id;
			I = id;
			Q = id;
			S = graphnode;
			k = new cDA();
			cbg = new Mc();
			cbh = new Mc();
			q = null;
			s = edge;
		}

		internal override string AT()
		{
			return M.ToString();
		}

		public override string ToString()
    	{
			if (A != null)
			{
				return AF() + ": " + A;
			}
			else
			{
				return System.Convert.ToString(AF());
			}
		}

		/// <summary>Accessor method for the ID.</summary>
        /// <returns>This node's id.</returns>
		internal override int AF()
		{
			return M;
		}

		/// <summary>Accessor method for the associated vertex node.</summary>
		/// <returns>The node retrieved.</returns>
		internal override cDl AL()
		{
			return this;
		}

		/// <summary>Appends the crossing to the trail of the local view.</summary>
		internal cDO ET(cDU crossing)
		{
			// The crossing becomes k.O(). The returned wrapper must be registered with crossing.Ep
			// before crossing.D() can unlink it.
			return k.Ed(crossing);
		}

		/// <summary>Inserts the crossing at the head of the local view.</summary>
		internal cDO Ej(cDU crossing)
		{
			// The crossing becomes k.H().
			return k.EL(crossing);
		}
		/// <summary>Accessor method for the local view</summary>
		internal cDA D()
		{
			return k;
		}
        /// <summary>Accessor method for the list of added edges.</summary>
		internal Mc R()
		{
			return cbg;
		}
		/// <summary>Replaces the edges of a crossing by a new edge and merges the crossing's local
		/// edges into this node's list.
		/// </summary>
		/// <returns> the replacing edge</returns>
		internal cDS vZ(cDU crossing, int leftrightpos, int pos)
		{
			cDS rEdge = ((cDD)crossing).m(leftrightpos);

			if (rEdge == null)
			{ 
				System.Console.Error.WriteLine("Error!");
			}

			cDD cvn = rEdge.EE(crossing); //vnode in tau left to this one
			// The end of cvn that rEdge occupies. If cvn lacks two distinct end edges,
			// leftrightpos ^ 1 is used, e.g. 0 gives 1.
			int left_node_side = cvn.AT(rEdge, leftrightpos ^ 1);

			cDS re_edge = m(pos);

			cDD cvn2 = re_edge.EE(this); //vnode in tau right to this one
			// A real end edge of cvn2 is unlinked before the replacing edge is built, and
			// reinserted afterwards at the end given by right_node_side.
			cDS watch_after_this = cvn2.V(); //may be null
			int right_node_side = cvn2.AT(re_edge, pos ^ 1); //returns 0 (left end) or 1 (right end)

			// The new edge carries both multiplicities. A plain edge (1) and a cDG with K 3 give
			// 4.
			cDS e_repl = cDM.w(cvn, cvn2, left_node_side, right_node_side, rEdge.AY() + re_edge.AY());

			if (watch_after_this != null)
			{
				if (right_node_side == 0)
				{
					cvn2.EU(watch_after_this);
				}
				else if (right_node_side == 1)
				{
					cvn2.EM(watch_after_this);
				}
			}

			// Rejects the crossing and unlinks its wrapper. Edges whose source is the crossing now
			// resolve to its first node.
			crossing.D();
			// When both positions match, the crossing's edges are reversed before splicing.
			if (leftrightpos == pos)
			{
				crossing.R();
			}

			// The crossing's sequence is emptied by the splice, at the head for pos 0 and at the
			// tail otherwise.
			if (pos == 0)
			{
				A.Eh(((cDD)crossing).D());
			}
			else
			{
				A.EW(((cDD)crossing).D());
			}
			return e_repl;
		}

		/// <summary>Stores a crossing in the stack local to this node.</summary>
		internal void EF(cDU crossing)
		{
			// The stack is created on first use, so J() returns null until a crossing is stored.
			if (X == null)
			{
				X = new Mc();
			}
			X.Add(crossing);
		}

		/// <summary>Appends the local edges of all stored crossings and marks the crossings as rejected.</summary>
		internal void V()
		{
			if (X != null)
			{
				// Each crossing's edges are appended at the tail in stack iteration order, and
				// only then is the crossing rejected.
				Tk c = X.n();
				while (c.HasNext)
				{
					cDU crossing = (cDU) c.A();
					A.EW(((cDD)crossing).D());
					crossing.D();
				}
			}
		}
		
		/// <summary> Method for retrieving the stack of stored crossings</summary>
		/// <returns> the stack</returns>
		internal Mc J()
		{
			return X;
		}

		/// <summary>Method to initialize a VertexNode.</summary>
		/// <param name="id">new value of this vertex's id</param>
		/// <param name="edge">new local edge</param>
		internal void AT(int id, cDS edge)
		{
			// Resets the line angle and the breaking angle to id as well.
			M = id;
			I = id;
			Q = id;
			s = edge;
		}

		/// <summary>Accessor method for the node of the input graph.</summary>
		internal Mi P()
		{
			return S;
		}
		/// <summary>Method to return a reference to one of its edges</summary>
		/// <returns> the one edge</returns>
		internal cDS G()
		{
			return s;
		}
		/// <summary>Returns the id of the node at the opposite end of the local edge, or -1.</summary>
		internal int H()
		{
			if (s == null)
			{
				// -1 means there is no local edge.
				return - 1;
			}
			return s.EE(this).AF();
		}

		/// <summary>Adds a new line angle to the cross region around this node.</summary>
		/// <param name="angle">the new line angle</param>
		internal void Er(int angle)
		{
			I = HM.sh.G(I, angle, 266, 'Ĭ');
			
			// Keeps the breaking angle Q no greater than I.
			Q = System.Math.Min(I, Q);
		}

		/// <summary>Adds a new line angle to the first block of adjacent line angles around this node</summary>
		/// <param name="angle">the new line angle</param>
		internal void EU(int angle)
		{
			Q = HM.sh.G(Q, angle, 204, 'ê');
		}

		/// <summary> Accessor method for the breaking angle.</summary>
		internal int w()
		{
			return Q;
		}

		/// <summary>Method for adding an edge to the node's list</summary>
		internal void EF(cDS edge)
		{
			cbg.u(edge);
		}

		/// <summary> Method for obtaining the sorted list of lines around a node</summary>
		internal Mc DU()
		{
			return cbh;
		}

		internal cDS DD()
		{ 
			return (cDS) cbg.L;
		}

		internal void ET(cDS edge)
		{
			cbh.u(edge);
		}

		/// <summary>Method to find out the last angle of this node</summary>
		internal int DR()
		{
			if (cbh.O)
			{
				// -1 stands for an empty line list.
				return - 1;
			}
			return ((cDS) cbh.L).R().AF();
		}

		/// <summary>Method to find out the first angle of this node</summary>
		internal int De()
		{
			if (cbh.O)
			{
				// Int32.MaxValue stands for an empty line list.
				return System.Int32.MaxValue;
			}
			return ((cDS) cbh.M).R().AF();
		}

		/// <summary>Method to obtain the first edge from the list of sorted lines</summary>
		internal cDS Dy()
		{
			if (cbh.O)
			{
				return null;
			}
            cDS first = (cDS)cbh.j();
            return first;
		}
		
		/// <summary>Method to obtain the last edge from the list of sorted lines</summary>
		internal cDS DS()
		{
			if (cbh.O)
			{
				return null;
			}
			return (cDS) cbh.L;
		}

		/// <summary>Method that determines whether a node has to receive a crossing at a certain position.</summary>
		/// <param name="position">the potential crossing position</param>
		/// <returns> TRUE, if the node needs to be crossed; FALSE, otherwise</returns>
		internal bool Ej(int position)
		{
			if (I >= position)
			{
				// An empty view yields a null head, so no crossing is needed.
				if (k.JB() == null)
				{
					return false;
				}
				else
				{
					return k.JB().Ep(position);
				}
			}

			return true;
		}

		/// <summary>Method that determines whether the given crossing is at the head of the local view.</summary>
		internal bool Er(cDU crossing)
		{
			return k.JB() == crossing;
		}

		/// <summary>Method that determines whether the crossing at the trail of the local view is at the given position.</summary>
		internal bool EM(int position)
		{
			if (k.JW() != null)
			{
				return k.JW().m(position);
			}
			return false;
		}

		/// <summary>Method to find out whether there is a crossing at the given position behind this node</summary>
		internal bool ET(int position)
		{
			if (EM(position))
			{
				return true;
			}
			else
			{
				if (DR() == position)
				{
					return true;
				}
				
				return false;
			}
		}

		/// <summary>Returns whether there is neither a crossing behind this node nor a needed crossing at the given position.</summary>
		internal bool EF(int position)
		{
			// True only when there is neither a crossing at position behind the node nor a
			// required crossing there.
			return !ET(position) && !Ej(position);
		}

        /// <summary>Adds an edge to the node's edge list.</summary>
        internal void EF(MU pc)
		{
			if (q == null)
			{
				q = new Mc();
			}
			q.Add(pc);
		}

		internal Mc DQ()
		{
			return q;
		}

		internal void EF(Mc lL)
		{
			// Replaces the edge list outright. A null argument makes the next EF(MU) create a new
			// one.
			q = lL;
		}
	}
}
