using System;
using System.Collections;

namespace l
{
  /// <summary> Sweep-line structure after Bentley and Ottmann for the crossings of
  /// an arrangement of segments.
  /// The events are the end points of the segments and the crossings found so far.
  /// The status structure keeps the segments in the order in which they cross the
  /// sweep line. Segments that share a place in the status structure are chained.
  /// </summary>
  sealed internal partial class Fue
  {
    protected int bzh;

    private Fuc N;

    private Tra l;

    private zaldaNia.jalsaTro.Algorithms.Graph u;

    private ug x;

    private uc bzi;

    private TrM R;

    [System.Runtime.CompilerServices.SpecialName]
    public void  a(Tra listener)
    {
		l = listener;
    }

    /// <summary> initializes an empty Bentley Ottmann Structure
    /// </summary>
    public void  f(Fuc geometry, un segments, TrM handler) 
    {
		R = handler;
		u = null;
		x = null;
		bzi = null;
		bzh = 1;
    }

    /// <summary> Binds the structure to the given graph and replaces the entry
    /// of each edge in the edge map by the segment that entry holds.
    /// </summary>
    /// <param name="geometry"></param>
    /// <param name="segments"></param>
    /// <param name="graph">the graph to which the sweep is applied.</param>
    /// <param name="nodeMap"></param>
    /// <param name="edgeMap"></param>
    public void  G(Fuc geometry, un segments, zaldaNia.jalsaTro.Algorithms.Graph graph, uc nodeMap, ug edgeMap) 
    {
		u = graph;
		graph.y();
		bzi = nodeMap;
		x = edgeMap;
		bzh = 0;
		Q(geometry, segments);
		uF edgecursor = graph.Oi();
		while (edgecursor.l)
		{
			Fz edge = edgecursor.W;
			object segment = ((Trd) edgeMap.U(edge)).v;
			edgeMap.S(edge, segment);
			edgecursor.D();
		}
    }

    /// <summary> Adds an event for each end point of the given segments and
    /// inserts two segments that enclose all of them into the status structure.
    /// </summary>
    /// <param name="segments"></param>
    /// <param name="events"></param>
    /// <param name="status"></param>
    private void  w(un segments, Fux events, TrP status) {
		// Ordinals are handed out in insertion order, so later code can break ties between
		// coincident segments by the order in which they were added.
		int ordinal = 0;
		IComparer cmp = N.at();
		// Grows by doubling until it exceeds every end point coordinate in absolute value. For
		// example, coordinates up to 5 give eps 8, because 1, 2 and 4 are all reached or exceeded.
		double eps = 1.0;
		up unc = segments.x();

		while (unc.J)
		{
            FuW e = (FuW) unc.M();
            FuA pl = e.d();
            FuA pr = e.b();
            // Orders the end points by the sweep comparator, so pl is the point the sweep reaches
            // first and pr the one it reaches last.
            if (cmp.Compare(pl, pr) > 0)
            {
				FuA h = pr;
				pr = pl;
                pl = h;
            }

			double plX = Math.Abs(N.jL(pl));
			double plY = Math.Abs(N.jU(pl));
			double prX = Math.Abs(N.jL(pr));
			double prY = Math.Abs(N.jU(pr));
			while (plX >= eps || plY >= eps || prX >= eps || prY >= eps)
				eps *= 2.0;

			// Segments that share an end point share a single event, so each point is stored at
			// most once in the event map.
			TrL upper = (TrL) events.xq(pl);
			if (upper == null)
			{
				upper = new TrL(pl);
				events.W(pl, upper);
			}
			TrL lower = (TrL) events.xq(pr);
			if (lower == null)
			{
				lower = new TrL(pr);
				events.W(pr, lower);
			}

			// A segment of zero length still registers its event point but never enters the status
			// structure.
			if (!pl.Equals(pr))
			{
				// add the segment to the list
				Trd curUp = new Trd(this, pl, pr, e, ordinal++);
				upper.p.Add(curUp);
				lower.h.Add(curUp);
			}
		}
		
        // The two guard segments run from -eps to eps at heights eps and -eps. Every real segment
        // lies strictly between them, so neighbour lookups in the status structure always find a
        // segment above and below.
        FuA tem = N.eq(-eps,eps);
        FuA ftem = N.eq(eps,eps);
        FuA stem = N.eq(-eps,-eps);
        FuA sectem = N.eq(eps,-eps);
        FuW used = N.eW(tem,ftem);
        FuW btmSegUsed = N.eW(stem,sectem);
        Trd firstOver = new Trd(this, tem, ftem, used, ordinal++);
        Trd firstBtm = new Trd(this, stem, sectem, btmSegUsed, ordinal++);
        status.v(tem, firstOver);
        status.v(stem, firstBtm);
    }

    /// <summary> Adds the crossing of the two segments as a new event if it lies
    /// behind the sweep position, before the end of a segment of each chain and
    /// is not an event yet.
    /// </summary>
    protected  void  f(System.Object sweepPoint, Fux events, Trd first, Trd second) 
    {
		// A null result means the segments do not cross, and no event is added.
		FuA cross = first.r.J(second.r);
		if (cross == null)
			return;
		// Crossings at or before the sweep position are already handled or passed, so they are
		// ignored.
		if (N.at().Compare(sweepPoint, cross) >= 0)
			return;

		bool beforeFirst = false;
		// Walks the chain of segments that share this place. The crossing counts as soon as it
		// lies before the end point of any one of them.
		do
		{
			if (N.at().Compare(cross, first.D) < 0)
				beforeFirst = true;
			first = first.T;
		}
		while (first != null && !beforeFirst);

		bool beforeSecond = false;
		do
		{
			if (N.at().Compare(cross, second.D) < 0)
				beforeSecond = true;
			second = second.T;
		}
		while (second != null && !beforeSecond);

		// Adds nothing if an event already exists at this point, so a crossing found twice keeps a
		// single event.
		if (beforeFirst && beforeSecond && !events.xk(cross))
		{
			TrL dd = new TrL(cross);
            events.W(cross, dd);
		}
    }
    
    
    
    // inner classes.

    /// <summary> A segment of the sweep, directed from its start to its end point.
    /// </summary>
    public sealed class Trd 
    {
        internal uA N;
      /// <summary>node of the status structure that holds the segment </summary>
      
        internal FJ l;
      /// <summary>start point of the segment </summary>
      
        internal FuA bzj;
      /// <summary>end point of the segment </summary>
      
        internal FuA D;
        /// <summary>
        /// The original segment
        /// </summary>
        internal FuW v;
        
        /// <summary>
        /// Ordinal from the order of insertion. It breaks ties between segments that compare equal.
        /// </summary>
        internal int J;
        
        /// <summary>
        /// Geometric segment from start to end, built once in the constructor for comparisons.
        /// </summary>
        internal FuW r;
        /// <summary>Next segment in the same place of the status structure </summary>
        
        internal Trd T;

        private readonly Fue E;
        

        public Trd(Fue owner, FuA start, FuA end, FuW segment, int ordinal) 
        {
            E = owner;
            bzj = start;
            D = end;
            J = ordinal;
            v = segment;
            r = E.N.eW(bzj, D);
            T = null;
        }


        /// <summary>Setter for property next.</summary>
        /// <param name="c">New value of property next.</param>
        [System.Runtime.CompilerServices.SpecialName]
        public void  a(Trd c) {
			this.T = c;
		}
        
        public bool w() {
			return !(this.T == null);
		}

        [System.Runtime.CompilerServices.SpecialName]
        public void  a(FJ c) 
        {
			this.l = c;
		}

        public  override System.String ToString() 
        {
			return bzj + " " + D;
		}

        [System.Runtime.CompilerServices.SpecialName]
        public bool a() 
        {
			// True if the start point equals the first end point of the original segment, that is,
			// the segment was not flipped.
			return this.bzj.Equals(v.d());
		}
        
        [System.Runtime.CompilerServices.SpecialName]
        public int b() 
        {
			return this.J;
		}
	
    }
    
    public sealed class TrL 
    {
        /// <summary>
        /// Segments that start at this event point.
        /// </summary>
        public uh p;
        /// <summary>
        /// Segments that end at this event point.
        /// </summary>
        public uh h;
        internal FuA J;
        public TrL(FuA core) 
        {
            this.J = core;
            p = new uh();
            h = new uh();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public System.Object a() 
        {
            return J;
        }

        public  override System.String ToString() 
        {
            return J.ToString();
        }

    }
    
    private sealed partial class TrP 
    {
        private TrW p;

        private readonly Fue J;
        
        /// <summary>
        /// Collects in result every segment through the point, including chained ones. set[0]
        /// receives the last segment above it, and set[1] the first segment below it, while walking
        /// from the first node.
        /// </summary>
        internal void  l(FuA point, uh result, Trd[] set) 
        {
			result.Clear();
			FJ root = u.f;
			FJ lower = null;
			FJ upper = null;
            bool passed = false;
			while (root != null)
			{
				Trd test = (Trd) u.m(root);
				int res = J.N.eF(test.r, point);
				if (res > 0)
				{
					lower = root;
				}
				else if (res == 0)
				{
					// Once a segment below the point has been seen, a segment through it again
					// means the order is broken.
					if (passed)
						throw new System.Exception("YStruct not correct on get !");
					Trd curr = test;
					while (curr != null)
					{
						result.Add(curr);
						curr = curr.T;
					}
				}
				else
				{
					if (!passed)
						upper = root;
					passed = true;
				}
				root = u.c(root);
			}
			set[0] = (Trd) u.m(lower);
			set[1] = (Trd) u.m(upper);
		}
        
		
        internal void  v(FuA c, Trd f) 
        {
			FJ root = u.f;
			// Comparisons are made at point c, so it has to be set before the walk.
			p.Q(c);
			while (root != null)
			{
				Trd tc = (Trd) u.m(root);
				int res = p.Compare(f, tc);
				if (res > 0)
				{
					// Inserts the new segment ahead of the first node it sorts before.
					FJ q = u.f(f, root);
					f.a(q);
					return;
				}
				if (res == 0)
				{
					Trd prev = null;
					Trd e = tc;
					// Equal segments share one node, chained in ascending ordinal. The node holds
					// the chain head, so a new head replaces the node's entry.
					while (e != null && e.b() < f.b())
					{
						prev = e;
						e = e.T;
					}
					if (prev == null)
					{
						f.a((Trd) u.m(root));
						u.D(root, f);
					}
					else
					{
						f.a(prev.T);
						prev.a(f);
					}
					// Every segment of a chain refers back to the shared node.
					f.a(root);
					return;
				}
				root = u.c(root);
			}
			FJ created = u.X(f, null);
			f.a(created);
		}
        
		internal void  l(Trd c) 
        {
			// If c heads the chain, its successor takes over the node. If c was the only segment,
			// the node is removed.
			Trd curr = (Trd) u.m(c.l);
			if (curr != c)
			{
				while (curr.T != c)
					curr = curr.T;
				curr.T = c.T;
			}
			else if (c.T != null)
				u.D(c.l, c.T);
			else
				u.u(curr.l);
		}
        
        internal void  Dp(FuA c) 
        {
			uh res = new uh();
			FJ root = u.f, nodeToSwap = null;
			bool closed = false;
			while (root != null)
			{
				Trd curr = (Trd) u.m(root);
				// All segments through c have to be consecutive in the status structure. A gap
				// between matches is treated as an error.
				if (curr.r.jr(c))
				{
					if (closed)
						throw new System.Exception("YStruct not correct on swap !");
					nodeToSwap = root;
					res.Add(curr);
				}
				else if (nodeToSwap != null)
				{
					closed = true;
				}
				root = u.c(root);
			}
			Dp(res);
		}
        
        internal void  Dp(uh segments) 
        {
			if (segments.get_Count() == 0)
				return ;
			
			FJ tmp = u.f;
			object first = segments.C(0);
			while (u.m(tmp) != first)
			{
				tmp = u.c(tmp);
			}

			// invert the list
			for (int i = segments.get_Count() - 1; i >= 0; i--)
			{
				object curr = u.m(tmp);
				object inInvlist = segments.C(segments.get_Count() - 1 - i);
				if (!Fcr.T<object, object>(curr, inInvlist, 19, 99))
				{
					throw new System.Exception("Cannot swap segments");
				}

				Trd seg = (Trd) segments.C(i);
				u.D(tmp, seg);
				// Rebinds every segment of the moved chain to its new node.
				do 
				{
					seg.a(tmp);
					seg = seg.T;
				}
				while (seg != null);
				
				tmp = u.c(tmp);
			}
		}
        
		internal Trd X(Trd curr) 
        {
        FJ prev = u.c(curr.l);
			if (prev == null)
				return null;
			return (Trd) u.m(prev);
		}
        
        internal Trd Dp(Trd curr) 
        {
        FJ nxt = u.N(curr.l);
			if (nxt == null)
				return null;
			return (Trd) u.m(nxt);
		}
        
        public TrP(Fue node) 
        {
            J = node;
            u = new Ft();
            p = new TrW(J);
        }
    }
    
    // orders segments at the current sweep point
    internal sealed class TrW : System.Collections.IComparer, Fr.TP {
        internal FuA j;
        internal IComparer x;
		private readonly Fue p;
        internal TrW(Fue e) {
            p = e;
            x = new TrS(p);
        }
        internal void  Q(FuA v1) 
        {
			j = v1;
		}
		
        public int Compare(System.Object o1, System.Object o2) 
        {
			Trd l1 = (Trd) o1;
			Trd l2 = (Trd) o2;

			// Checks on which side of the other segment's supporting line the sweep point lies.
			// Only when the point is on that line does the slope order decide.
			int pe = p.N.YS(l2.bzj, l2.D, j);
			if (pe != 0)
				return -pe;
			int res = x.Compare(l1, l2);
			return res;
		}
	}
    
    internal sealed class TrS : System.Collections.IComparer, Fr.TP 
    {
        internal IComparer u;
        private readonly Fue h;
 		public int Compare(System.Object o1, System.Object o2) 
        {
			if (o1 == o2)
				return 0;
			
			Trd l1 = (Trd) o1;
			Trd l2 = (Trd) o2;
			// Arguments are swapped, so the result is the reverse of the segment comparator's
			// order.
			return u.Compare(l2.r, l1.r);
		}
        public TrS(Fue e) 
        {
            h = e;
            u = h.N.@as();
		}
    }


    /// <summary>
    /// Compares edges by the segments mapped to them.
    /// </summary>
    internal sealed class Trx : System.Collections.IComparer, Fr.TP 
    {
        private ug J;
        private TrS f;
        private readonly Fue x;
        public Trx(Fue k, ug z) 
        {
            x = k;
            J = z;
            f = new TrS(x);
        }
        public int Compare(System.Object o1, System.Object o2) 
        {
            if (o1 == o2)
			{
				return 0;
			}
			int cmpX = f.Compare(J.U(o1), J.U(o2));
			if (cmpX != 0)
				return cmpX;
			Trd e1 = (Trd) J.U(o1);
			Trd e2 = (Trd) J.U(o2);
			// When two edges map to segments that compare equal, the one with the higher ordinal
			// sorts first.
			return Fr.j(e2.b(), e1.b());
		}
    }

    public interface TrM {

            void  p(System.Object p0, System.Object p1);

    }
	
    public interface Tra { void f(TrL p0); }

  }
  
}
