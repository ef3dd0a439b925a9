using System.Collections.Generic;

namespace A {

	/// <summary>
	/// Represents a node in a graph.
	/// </summary>
	/// <remarks>
	/// <para>The edges are stored in two <i>implicit</i> doubly linked lists,
	/// one for out edges and one for in edges. A double linked list allows
	/// walking the list in both directions and fast removal of edges. Besides
	/// the list structure, the number of in and out edges is separately stored
	/// in each node.</para>
	/// </remarks>
	public class EPI:ERI
	{
		/// <summary>
		/// Total degree: out edges plus in edges.
		/// </summary>
		virtual public int AI
		{
			get
			{
				return S + D;
			}		
		}
		virtual public int LI
		{
			get
			{
				return D;
			}		
		}
		virtual public int XI
		{
			get
			{
				return S;
			}		
		}
		/// <summary>
		/// Reading the index first renews all indices on the graph when it flags them as outdated
		/// (R.V), so O is never returned stale.
		/// </summary>
		virtual public int F
		{
			get
			{
				// if index validation needed => generate new indices
				if (R.V)
				{
					R.OV();
				}
				return O;
			}		
		}
		virtual public zaldaNia.jalsaTro.Algorithms.Graph M
		{
			get
			{
				return R;
			}		
		}
		virtual public WRI EI
		{
			get
			{
				return P;
			}		
		}
		virtual public WRI HI
		{
			get
			{
				return I;
			}		
		}
		virtual public WRI ZI
		{
			get
			{
				return V;
			}		
		}
		virtual public WRI WI
		{
			get
			{
				return Q;
			}		
		}

		/// <summary>
		/// The owning graph; ToString treats null as "node without a graph".
		/// </summary>
		internal zaldaNia.jalsaTro.Algorithms.Graph R;
		internal WRI I;
		/// <summary>
		/// Head of the out-edge list, linked forward through each edge's R and backward through its
		/// P.
		/// </summary>
		internal WRI P;
		/// <summary>
		/// Tail of the out-edge list; null exactly when P is null.
		/// </summary>
		internal WRI V;
		internal WRI Q;
		/// <summary>
		/// S counts out edges and D counts in edges; every insert and remove below adjusts them
		/// with the lists.
		/// </summary>
		internal int S;
		internal int D;
		internal int O;

		protected internal EPI(zaldaNia.jalsaTro.Algorithms.Graph R)
		{
			R.AV(this);
		}

		internal EPI(zaldaNia.jalsaTro.Algorithms.Graph R, int I)
		{
			L(R, I);
		}
		
		//~ Methods ------------------------------------------------------------------
		
		public virtual EPI T(zaldaNia.jalsaTro.Algorithms.Graph R)
		{
			return R.HI();
		}

		/// <returns> an iterator over the out edges followed by the in edges
		/// </returns>
		public virtual CRI JI()
		{
			return new BII(this) ;
		}
		
		/// <returns> the inedges iterator
		/// </returns>
		public virtual CRI NI()
		{
			return new UII(this) ;
		}
		
		/// <returns> the inedges iterator starting at the given edge
		/// </returns>
		public virtual CRI NI(WRI R)
		{
			return new UII(this, R) ;
		}

		/// <returns> the outedges iterator
		/// </returns>
		public virtual CRI TI()
		{
			return new FII(this) ;
		}
		
		/// <returns> the outedges iterator starting at the given edge
		/// </returns>
		public virtual CRI TI(WRI R)
		{
			return new FII(this, R) ;
		}
		
		/// <summary> Returns an iterator over the nodes at the other end of
		/// all edges of this node.
		/// </summary>
		public virtual XII MI()
		{
			return new KII(this) ;
		}
		
		/// <summary> Returns the source nodes
		/// iterator. 
		/// </summary>
		/// <returns> the source nodes
		/// iterator
		/// </returns>
		public virtual XII BI()
		{
			return new CII(this) ;
		}
		
		/// <summary> Returns the target nodes
		/// iterator. 
		/// </summary>
		/// <returns> the target nodes
		/// iterator
		/// </returns>
		public virtual XII FI()
		{
			return new GII(this) ;
		}
		
		/// <summary> Returns an edge from this node to the given one, or null.
		/// </summary>
		public virtual WRI UI(EPI R)
		{
			// Scans the shorter list. For example, with 5 out edges here and 2 in edges on R, only
			// R's 2 in edges are walked. On equal counts this node's own out list is scanned. The
			// strict comparison means R.KI(this) fails its own test and loops, so UI and KI never
			// call each other back and forth.
			if (R.D < S)
			{
				return R.KI(this);
			}
			else 
			{
				for (WRI edge = P; edge != null; edge = edge.R)
				{
					// An out edge's S is the node it leads to.
					if (edge.S == R)
					{
						return edge;
					}
				}
			}
			return null;
		}
		
		
		/// <summary> Returns an edge from the given node to this one, or null.
		/// </summary>
		public virtual WRI KI(EPI R)
		{
			if (R.S < D)
			{
				return R.UI(this);
			}
			else 
			{
				for (WRI edge = this.I; edge != null; edge = edge.I)
				{
					// An in edge's Q is the node it comes from.
					if (edge.Q == R)
					{
						return edge;
					}
				}
			}
			return null;
		}
		
		/// <summary> 
		/// Returns the edge, connects the two nodes.
		/// </summary>
		public virtual WRI CI(EPI R)
		{
			// Out edges are tried first, so when edges run both ways the one leaving this node is
			// returned.
			WRI edge = UI(R);
			if (edge == null)
			{
				edge = KI(R);
			}
			return edge;
		}
		
		/// <summary> 
		/// Sorts the in edges of this node.
		/// </summary>
		public virtual void GI(System.Collections.IComparer R)
		{
			// With 0 or 1 edge nothing is sorted. Two edges with a comparer are swapped in place
			// without an array. Otherwise a scratch array of exactly D entries is used.
			if (D > 1)
			{
				if (D > 2 || R == null)
				{
					GI(R, new WRI[D]);
				}
				else 
				{
					GI(R, null);
				}
			}
		}
		
		/// <summary> 
		/// Sorts the out edges of this node.
		/// </summary>
		public virtual void RP(System.Collections.IComparer R)
		{
			// Same rule for out edges: the array holds exactly S entries.
			if (S > 1)
			{
				if (S > 2 || R == null)
				{
					RP(R, new WRI[S]);
				}
				else 
				{
					RP(R, null);
				}
			}
		}
		
		/// <summary> Returns String representation of node.
		/// </summary>
		public override string ToString()
		{
			// Reading F here can renumber every node of the graph.
			if (M != null)
			{
				return "node index:" + F;
			}
			else 
			{
				return "node without a graph";
			}
		}
		
		/// <summary> Initializes this node with the given attributes.</summary>
		internal virtual void L(zaldaNia.jalsaTro.Algorithms.Graph R, int I)
		{
			L(I);
			this.R = R;
		}
		
		internal virtual void DI(zaldaNia.jalsaTro.Algorithms.Graph R)
		{
			this.R = R;
		}
		
		internal virtual EPI U(WRI R)
		{
			return R.Q;
		}
		
		internal virtual EPI K(WRI R)
		{
			return R.S;
		}
		
		/// <summary> Appends the given edge to the list of out edges.</summary>
		internal virtual void IP(WRI R)
		{
			// The appended edge becomes the tail; on an empty list it is also the head.
			R.P = V;
			R.R = null;
			if (V != null)
			{
				V.R = R;
			}
			else 
			{
				P = R;
			}
			V = R;
			S++;
		}
		
		/// <summary> Prepends the given edge to the list of out edges.</summary>
		internal virtual void PP(WRI R)
		{
			R.R = P;
			R.P = null;
			if (P != null)
			{
				P.P = R;
			}
			else 
			{
				V = R;
			}
			P = R;
			S++;
		}
		
		/// <summary> Inserts the given edge into the list of out edges, after the
		/// reference edge if the position is 0 and before it otherwise. Without a
		/// reference edge the edge is appended.</summary>
		internal virtual void VP(WRI R, WRI I, int P)
		{
			// Position 0 inserts after I, any other value inserts before it.
			if (P == 0)
			{
				if (I == null || I == V)
				{
					// IP counts the edge itself, so this return keeps S from being incremented
					// twice.
					IP(R);
					return;
				}
				if (V == null)
				{
					// list was empty
					R.P = null;
					R.R = null;
					V = R;
					this.P = R;
				}
				else 
				{
					// insert in middle
					WRI next = I.R;
					I.R = R;
					R.R = next;
					next.P = R;
					R.P = I;
				}
			}
			else 
			{
				if (I == null)
				{
					IP(R);
					return;
				}
				// Inserting before the head goes through PP so the head pointer P moves with it.
				if (I == this.P)
				{
					PP(R);
					return;
				}
				if (V == null)
				{
					// list was empty
					R.P = null;
					R.R = null;
					this.P = V = R;
				}
				else 
				{
					// insert in middle
					WRI previous = I.P;
					I.P = R;
					R.P = previous;
					previous.R = R;
					R.R = I;
				}
			}
			S++;
		}
		
		/// <summary> Appends the given edge to the list of in edges.</summary>
		internal virtual void QP(WRI R)
		{
			R.V = Q;
			R.I = null;
			if (Q != null)
			{
				Q.I = R;
			}
			else 
			{
				I = R;
			}
			Q = R;
			D++;
		}
		
		/// <summary> Prepends the given edge to the list of in edges.</summary>
		internal virtual void SP(WRI R)
		{
			R.I = I;
			R.V = null;
			if (I != null)
			{
				I.V = R;
			}
			else 
			{
				Q = R;
			}
			I = R;
			D++;
		}
		
		/// <summary> Inserts the given edge into the list of in edges, after the
		/// reference edge if the position is 0 and before it otherwise. Without a
		/// reference edge the edge is appended.</summary>
		internal virtual void DP(WRI R, WRI I, int P)
		{
			// Mirrors VP on the in list, with I/V as forward/backward links and I/Q as head/tail.
			if (P == 0)
			{
				if (I == null || I == Q)
				{
					// QP and SP count the edge themselves, hence the early returns.
					QP(R);
					return;
				}
				if (Q == null)
				{
					// list was empty
					R.V = null;
					R.I = null;
					Q = R;
					this.I = R;
				}
				else 
				{
					// insert in middle
					WRI next = I.I;
					I.I = R;
					R.I = next;
					next.V = R;
					R.V = I;
				}
			}
			else 
			{
				if (I == null)
				{
					QP(R);
					return;
				}
				if (I == this.I)
				{
					SP(R);
					return;
				}
				if (Q == null)
				{
					// list was empty
					R.V = null;
					R.I = null;
					this.I = Q = R;
				}
				else 
				{
					// insert in middle
					WRI previous = I.V;
					I.V = R;
					R.V = previous;
					previous.I = R;
					R.I = I;
				}
			}
			D++;
		}
		
		/// <summary> Removes the given edge from the adjacency list of out edges. Takes the
		/// node-specific information on the count out adjacency edges into account.</summary>
		internal virtual void OP(WRI R)
		{
			// change pointers of "left" neighbor
			if (R == P)
			{
				P = R.R;
			}
			else 
			{
				R.P.R = R.R;
			}
			
			// change pointers of "right" neighbor
			if (R == V)
			{
				V = R.P;
			}
			else 
			{
				R.R.P = R.P;
			}
			S--;
		}
		
		/// <summary> Removes the given edge from the adjacency list of in edges. Takes the
		/// node-specific information on the count in adjacency edges into account.</summary>
		internal virtual void YP(WRI R)
		{
			// change pointers of "left" neighbor
			if (R == I)
			{
				I = R.I;
			}
			else 
			{
				R.V.I = R.I;
			}
			
			// change pointers of "right" neighbor
			if (R == Q)
			{
				Q = R.V;
			}
			else 
			{
				R.I.V = R.V;
			}
			D--;
		}
		
		/// <summary> Empties incidence lists.</summary>
		internal virtual void II()
		{
			// Only this node's view is cleared; the edges keep their link fields.
			WRI none = null;
			V = none;
			P = I = Q = none;
			S = D = 0;
		}
		
		/// <summary> Sorts the out edges with the given comparer.</summary>
		internal virtual void RP(System.Collections.IComparer R, WRI[] I)
		{
			// noting to do for 0/1 edges
			if (S < 2)
			{
				return ;
			}
			
			// With exactly two edges the comparer decides a direct swap. A null comparer falls
			// through to the array sort.
			if (S == 2 && R != null)
			{
				// Swapping A,B when Compare(A,B) > 0 sets V=A, P=A.R=B, A.P=B, B.R=A, and then
				// A.R=B.P=null, which gives B,A. V must be set before P is read through V.R.
				if (R.Compare(P, V) > 0)
				{
					V = P;
					P = V.R;
					V.P = P;
					P.R = V;
					V.R = P.P = null;
				}
				return ;
			}
			
			int count = S;
			
			// Fill inputVector
			int index = 0;
			WRI edge = P;
			while (edge != null)
			{
				// The array must hold at least S entries, because the walk writes one slot per
				// linked edge.
				I[index] = edge;
				index++;
				edge = edge.R;
			}
			
			LDI.H(I, 0, count, R);
			
			// The edges are relinked in sorted order, and the first one gets no backward link.
			WRI previous = P = I[0];
			previous.P = null;
			index = 1;
			while (index < count)
			{
				edge = I[index];
				edge.P = previous;
				previous.R = edge;
				index++;
				previous = edge;
			}
			// count is at least 2 here, so the loop ran and edge is the last sorted edge, not the
			// null left by the fill loop.
			V = edge;
			edge.R = null;
		}
		
		/// <summary> Sorts the in edges with the given comparer.</summary>
		internal virtual void GI(System.Collections.IComparer R, WRI[] I)
		{
			// noting to do for 0/1 edges
			if (D < 2)
			{
				return ;
			}
			
			if (D == 2 && R != null)
			{
				// Same two-edge swap as in RP, on the in list.
				if (R.Compare(this.I, Q) > 0)
				{
					Q = this.I;
					this.I = Q.I;
					Q.V = this.I;
					this.I.I = Q;
					Q.I = this.I.V = null;
				}
				return ;
			}
			
			int count = D;
			
			// Fill inputVector
			int index = 0;
			WRI edge = this.I;
			while (edge != null)
			{
				I[index] = edge;
				index++;
				edge = edge.I;
			}
			
			LDI.H(I, 0, count, R);
			
			// Same relinking as in RP, through the in-list links.
			WRI previous = this.I = I[0];
			previous.V = null;
			index = 1;
			while (index < count)
			{
				edge = I[index];
				edge.V = previous;
				previous.I = edge;
				index++;
				previous = edge;
			}
			Q = edge;
			edge.I = null;
		}
		  
    public virtual IEnumerable<WRI> AP
    {
      get { return new API(this); }
    }

    public virtual IEnumerable<WRI> LP
    {
      get { return new XPI(this); }
    }

    public virtual IEnumerable<WRI> XP
    {
      get { return new OPI(this); }
    }

    public virtual IEnumerable<EPI> EP
    {
      get { return new SPI(this); }
    }

    public virtual IEnumerable<EPI> HP
    {
      get { return new IPI(this); }
    }
    
    public virtual IEnumerable<EPI> ZP
    {
      get { return new VPI(this); }
    }

    //-----------------------------------------------------------------
    // inner classes
    //-----------------------------------------------------------------
    internal class BII : CRI
    {
      /// <summary>
      /// Walks out edges first, then in edges; inInEdges records which list current belongs to.
      /// </summary>
      internal bool inInEdges;
      internal WRI current;

      public virtual void K()
      {
        if (inInEdges)
        {
          current = current.I;
        }
        else
        {
          // Stepping past the out tail continues at the in head.
          current = current.R;
          if (current == null)
          {
            current = node.I;
            inInEdges = true;
          }
        }
      }
		
      public virtual void G()
      {
        if (inInEdges)
        {
          // Stepping back past the in head continues at the out tail.
          current = current.V;
          if (current == null)
          {
            current = node.V;
            inInEdges = false;
          }
        }
        else
        {
          current = current.P;
        }
      }
		
      public virtual void RI()
      {
        // With no out edges the walk starts at the in head; current stays null only when both
        // lists are empty.
        current = node.P;
        if (current == null)
        {
          current = node.I;
          inInEdges = true;
        }
        else
        {
          inInEdges = false;
        }
      }

      public virtual void II()
      {
        // The last position is the in tail, or the out tail when there are no in edges.
        current = node.Q;
        if (current == null)
        {
          current = node.V;
          inInEdges = false;
        }
        else
        {
          inInEdges = true;
        }
      }

      public virtual bool U
      {
        get
        {
          return !(current == null);
        }
      }

      public virtual void DI()
      {
        // DI wraps from the last edge to the first, so it cycles instead of ending; OI wraps the
        // other way.
        K();
        if (!U) RI();
      }

      public virtual void OI()
      {
        G();
        if (!U) II();
      }
      
      public virtual System.Object PI
      {
        get
        {
          return current;
        }
      }

      public virtual WRI SI
      {
        get
        {
          return current;
        }
      }
      
      public virtual int VI
      {
        get
        {
          // The size is the total degree, the length of one full cycle.
          return node.AI;
        }
      }
      
      private readonly EPI node;
      
      internal BII(EPI R) 
      {
        this.node = R;
        RI();
      }

    }

    internal class FII : CRI
    {
      internal WRI current;
      
      internal FII(EPI R) 
      {
        this.node = R;
        this.current = this.node.P;
      }
      
      internal FII(EPI R, WRI I) 
      {
        this.node = R;
        this.current = I;
      }
      
      public virtual bool U
      {
        get
        {
          return !(current == null);
        }
      }

      public virtual void K()
      {
        current = current.R;
      }
      
      public virtual void G()
      {
        current = current.P;
      }
      
      public virtual void DI()
      {
        // Wraps to the head instead of stopping at the end.
        K();
        if (current == null) RI();
      }
      
      public virtual void OI()
      {
        G();
        if (current == null) II();
      }
      
      public virtual void RI()
      {
        current = node.P;
      }
      
      public virtual void II()
      {
        current = node.V;
      }
      
      public virtual int VI
      {
        get
        {
          return node.S;
        }
      }
      
      public virtual System.Object PI
      {
        get
        {
          return current;
        }
      }

      public virtual WRI SI
      {
        get
        {
          return current;
        }
      }
      
      private readonly EPI node;
    }
    
    internal class UII : CRI
    {
      internal WRI current;
      
      internal UII(EPI R) 
      {
        this.node = R;
        this.current = this.node.I;
      }
      
      internal UII(EPI R, WRI I) 
      {
        this.node = R;
        this.current = I;
      }
      
      public virtual bool U
      {
        get
        {
          return !(current == null);
        }
      }

      public virtual void K()
      {
        current = current.I;
      }
      
      public virtual void G()
      {
        current = current.V;
      }
      
      public virtual void DI()
      {
        K();
        if (current == null) RI();
      }
      
      public virtual void OI()
      {
        G();
        if (current == null) II();
      }
      
      public virtual void RI()
      {
        current = node.I;
      }
      
      public virtual void II()
      {
        current = node.Q;
      }
      
      public virtual int VI
      {
        get
        {
          return node.D;
        }
      }
      
      public virtual System.Object PI
      {
        get
        {
          return current;
        }
      }

      public virtual WRI SI
      {
        get
        {
          return current;
        }
      }
      
      private readonly EPI node;
    }

    //----------------------------------------------------------------
    internal class KII : BII, XII
    {
      /// <summary>
      /// Yields current.G(owner) for each edge instead of the edge, in the same out-then-in order.
      /// </summary>
      override public System.Object PI
      {
        get
        {
          return current.G(owner);
        }
      }
      
      virtual public EPI YI
      {
        get
        {
          return current.G(owner);
        }
      }
		
      internal KII(EPI R):base(R)
      {
        this.owner = R;
      }
      
      private readonly EPI owner;
    }
    
    internal class CII : UII, XII
    {
      override public System.Object PI
      {
        get
        {
          // Yields the source end Q of each in edge.
          return base.current.Q;
        }
      }
      
      virtual public EPI YI
      {
        get
        {
          return base.current.Q;
        }
      }
		
      internal CII(EPI R):base(R)
      {
        this.owner = R;
      }
      
      private readonly EPI owner;
    }
    
    internal class GII : FII, XII
    {
      override public System.Object PI
      {
        get
        {
          // Yields the target end S of each out edge.
          return base.current.S;
        }
      }
      
      virtual public EPI YI
      {
        get
        {
          return base.current.S;
        }
      }
		
      internal GII(EPI R):base(R)
      {
        this.owner = R;
      }
      
      private readonly EPI owner;
    }


    //-----------------------------------------------------------------
    // internal classes
    //-----------------------------------------------------------------
    internal sealed class IPI : IEnumerable<EPI>
    {
      private readonly EPI node;
      public IPI(EPI R) { node = R; }
      public IEnumerator<EPI> GetEnumerator() {
        // Maps each in edge to its source Q.
        return new RPI(new XPI.LPI(node));
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return new RPI(new XPI.LPI(node));
      }
      internal sealed class RPI :
        IEnumerator<EPI>
      {
        private readonly XPI.LPI edges;
        public RPI(XPI.LPI R) { edges = R; }
        public void Dispose() { edges.Dispose(); }
        public bool MoveNext() { return edges.MoveNext(); }
        public void Reset() { edges.Reset(); }
        public EPI Current { get { return edges.Current.Q; } }
        object System.Collections.IEnumerator.Current { get { return edges.Current.Q; } }
      } 
    }

    internal sealed class VPI : IEnumerable<EPI>
    {
      private readonly EPI node;
      public VPI(EPI R) { node = R; }
      public IEnumerator<EPI> GetEnumerator() {
        // Visits in edges before out edges, the reverse of the order JI and MI use.
        return new PPI(new OPI.DPI(node), node);
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return new PPI(new OPI.DPI(node), node);
      }
      internal sealed class PPI :
        IEnumerator<EPI>
      {
        private readonly OPI.DPI edges;
        private readonly EPI node;
        public PPI(OPI.DPI R, EPI I) { edges = R; this.node = I; }
        public void Dispose() { edges.Dispose(); }
        public bool MoveNext() { return edges.MoveNext(); }
        public void Reset() { edges.Reset(); }
        public EPI Current { get { return edges.Current.G(node); } }
        object System.Collections.IEnumerator.Current { get { return edges.Current.G(node); } }
      } 
    }
    
    internal sealed class SPI : IEnumerable<EPI>
    {
      private readonly EPI node;
      public SPI(EPI R) { node = R; }
      public IEnumerator<EPI> GetEnumerator() {
        // Maps each out edge to its target S.
        return new QPI(new API.YPI(node));
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return new QPI(new API.YPI(node));
      }
      internal sealed class QPI :
        IEnumerator<EPI>
      {
        private readonly API.YPI edges;
        public QPI(API.YPI R) { edges = R; }
        public void Dispose() { edges.Dispose(); }
        public bool MoveNext() { return edges.MoveNext(); }
        public void Reset() { edges.Reset(); }
        public EPI Current { get { return edges.Current.S; } }
        object System.Collections.IEnumerator.Current { get { return edges.Current.S; } }
      } 
    }

    internal sealed class OPI : IEnumerable<WRI>
    {
      private readonly EPI node;
      public OPI(EPI R) { node = R; }
      public IEnumerator<WRI> GetEnumerator() {
        return new DPI(node);
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return new DPI(node);
      }
      internal sealed class DPI :
        IEnumerator<WRI>
      {
        private readonly EPI node;
        /// <summary>
        /// The enumeration starts in the in list and switches once to the out list.
        /// </summary>
        private bool inInEdges = true;
        private IEnumerator<WRI> inner = null;
        public DPI(EPI R) { node = R; }
        public void Dispose() { if (inner != null) { inner.Dispose(); inner = null; } }
        public bool MoveNext()
        {
          if (inner == null)
          {
            // inner is null before the first call and after Dispose or Reset; in the out phase
            // this ends the enumeration.
            if (!inInEdges)
              return false;
            inner = new XPI.LPI(node);
          }
          if (inner.MoveNext())
            return true;
          if (!inInEdges)
            return false;
          // The switch happens only once; when the out list is exhausted, the check above returns
          // false.
          inInEdges = false;
          inner = new API.YPI(node);
          return inner.MoveNext();
        }
        /// <summary>
        /// Reset returns to the in phase before the first in edge.
        /// </summary>
        public void Reset() { if (inner != null) { inner.Dispose(); inner = null; } inInEdges = true; }
        public WRI Current { get { return inner.Current; } }
        object System.Collections.IEnumerator.Current { get { return inner.Current; } }
      } 
    }

    internal sealed class API : IEnumerable<WRI>
    {
      private readonly EPI node;
      public API(EPI R) { node = R; }
      public IEnumerator<WRI> GetEnumerator() {
        return new YPI(node);
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
      }
        internal sealed class YPI :
          IEnumerator<WRI>
        {
          private readonly EPI node;
          private WRI current = null;
          private bool started = false;
          public YPI(EPI R) { node = R; }
          public void Dispose() { current = null; }
          /// <summary>
          /// The first call loads the out head P and later calls step through PI. Once current is
          /// null it stays null, so further calls keep returning false. Current is null before the
          /// first call.
          /// </summary>
          public bool MoveNext() { if (started) current = current == null ? null : current.PI; else { started = true; current = node.P; } return current != null; }
          public void Reset() { started = false; current = null; }
          public WRI Current { get { return current; } }
          object System.Collections.IEnumerator.Current { get { return current; } }
        } 
    }

    internal sealed class XPI : IEnumerable<WRI>
    {
      private readonly EPI node;
      public XPI(EPI R) { node = R; }
      public IEnumerator<WRI> GetEnumerator() {
        return new LPI(node);
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
      }
        internal sealed class LPI :
          IEnumerator<WRI>
        {
          private readonly EPI node;
          private WRI current = null;
          private bool started = false;
          public LPI(EPI R) { node = R; }
          public void Dispose() { current = null; }
          public bool MoveNext() { if (started) current = current == null ? null : current.VI; else { started = true; current = node.I; } return current != null; }
          public void Reset() { started = false; current = null; }
          public WRI Current { get { return current; } }
          object System.Collections.IEnumerator.Current { get { return current; } }
        } 
    }
    
  }
}
