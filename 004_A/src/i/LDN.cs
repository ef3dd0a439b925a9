/*
 * Shared base for the embedder, holding result fields, comparers and the helper steps r and A that
 * subclasses use. The accessors g, d3 and d4 check the single flag cbd, which the constructor
 * clears, so each throws until cbd is set. II builds per-node incidence lists, Ij hands the
 * graph's edges to cbb, and the remaining methods only write diagnostics through Nr.D.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// Top level class of the planar embedder hierarchy.
	/// </summary>
	internal partial class LDN : LDL
	{
		public sealed partial class YFa : System.Collections.IComparer 
		{
			internal NF Y;
			internal int[] l;

			public void a(int[] w) 
			{
				l = w;
			}

			public void a(NF c) 
			{
				Y = c;
			}
		}

		public sealed partial class YFU : System.Collections.IComparer 
		{
			internal NF S;
			internal int[] t;

			public void a(NF Y) 
			{
				S = Y;
			}
			
			public void a(int[] w) 
			{
				t = w;
			}
		}

		public sealed partial class YFw : System.Collections.IComparer 
		{
			/// <returns>Returns a negative integer, zero, or a positive integer.
			/// It indicates that first argument is less than, equal to, or greater than
			/// the second.
		    /// </returns>
			public int Compare(Object first, Object second) 
			{
				Lz firstEdge = (Lz)first;
				Lz secondEdge = (Lz)second;
				// Orders two Lz by their positions in the NY given to a(NY), so a must be called
				// before the comparer is used.
				return Lj.u(h.IndexOf(firstEdge),h.IndexOf(secondEdge));
			}

			public void a(NY nl) 
			{
				h = nl;
			}
		}

		public LDN() 
		{
    		cbe = null;
    		J = null;
    		O = null;
			p = null;
			
			cbd = false;
			cba = new YFa();
			w = new YFU();
			caz = new YFw();

			// r starts as a plain LDB; LwP replaces it with an LDM before running.
			r = new LDB();
			A = new YFH();
		}

		protected YFw caz;
		protected YFa cba;
		protected YFU w;
		protected LwY cbb;
		protected zaldaNia.jalsaTro.Algorithms.Graph cbc;
		protected bool cbd;
		// Two helping classes for planarization in multiple steps
		// or doing postprocessing
		protected LDB r;
		protected Ng A;
		protected Lz cbe;
		protected NF J;
		protected NF O;
		protected NF p;
		private bool cbg;
		private int F = 50;

		public virtual bool c() 
		{
			return cbg;
		}

		public virtual void c(bool value) 
		{
			cbg = value;
		}

		public virtual int d() 
		{
			return F;
		}

		public virtual void a(int value) 
		{
			F = value;
		}

		/// <summary>
		/// The result data structure of method createPlanarization
		/// </summary>
		public virtual NY g() 
		{
			// All three result accessors test the same flag, so d3 and d4 succeed whenever g does,
			// whatever their messages say.
			if (cbd)
				return cbf;
			else
				throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
		}

		/// <summary>
		/// The result data structure of method assignUpward
		/// </summary>
		public virtual NF d3() 
		{
			if (cbd)
				return O;
			else
				throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		public virtual NF d4() 
		{
			if (cbd)
				return p;
			else
				throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		protected virtual void II(NY queue, Nw nw) 
		{
			// Adds each edge to the list under its source and to the list under its target,
			// creating a list the first time a node is seen; a self-loop, with e equal to c,
			// therefore appears twice in one list.
			for (NL nl = queue.w(); nl.D; nl.Ph()) 
			{
			    Lz he = nl.Y;
                NF source = he.e;
                NF target = he.c;
			    
				if (nw.N(source) == null) 
				{
					NY sourceList = new NY();
					sourceList.Add(he);
					nw.N(source,sourceList);
				}
                else
			    	((NY)nw.N(source)).Add(he);

				if (nw.N(target) == null) 
				{
					NY targetList = new NY();
					targetList.Add(he);
					nw.N(target,targetList);
				}
                else
			    	((NY)nw.N(target)).Add(he);
			}
		}

		protected virtual void Ij() 
		{
		    // Edges of cbc are gathered from xn() into a new NY first, and each is then passed to
		    // cbb.E.
		    NY so = new NY(cbc.xn());

			for (NL nl = so.w(); nl.D; nl.Ph()) 
				cbb.E(nl.Y);
		}

		public virtual void ID() 
		{
		}

		protected virtual void II(BN setOne, BN setTwo) 
		{
			// Writes both partitions and the hidden edges held in cbf, all at level 0.
			Nr.D(0,"EDGE PARTITION RESULT");
			Nr.D(0,"SET ONE");
			for (int i = 0; i < setOne.B; i++)
				Nr.D(0,Leh.Q<object, object>(" edge: ",setOne.O(i), 716, '˚'));

			Nr.D(0,"SET TWO");
			for (int i = 0; i < setTwo.B; i++)
				Nr.D(0,Leh.Q<object, object>(" edge: ",setTwo.O(i), 422, 'ư'));

			Nr.D(0,"HIDDEN EDGES");
			for (NL nl = cbf.w(); nl.D; nl.Ph())
				Nr.D(0,Leh.Q<object, object>(" edge: ",nl.Y, 246, 'à'));
		}

		protected virtual void B(Nw inSet, Nw outSet, Ng fromMap, Ng toMap) 
		{
			Nr.D(0,"INCIDENT EDGES");
			// For each node of cbc, prints its toMap and fromMap entries, then the edges listed
			// for it in inSet and outSet; nodes without a list are skipped.
			for(NM nm = cbc.xm(); nm.D; nm.Ph()) 
			{
				NF nf = nm.O;
				Nr.D(0,LMF.YLb.R(new Object[]{" Node: ",nf," ->: ",toMap.N(nf)}, 'ɻ', 595));
				Nr.D(0,LMF.YLb.R(new Object[]{" Node: ",nf," <-: ",fromMap.N(nf)}, '¸', 144));

				NY set;
				NL it;
				set = (NY)inSet.N(nf);
				if (set != null)
				{
					for (it = set.w(); it.D; it.Ph())
					{
						Nr.D(0,LMF.YLb.R(new Object[]{"  MIS1: Node: ",nf, " Edge: ", it.Y}, 'į', 263));
					}
				}
				set = (NY)outSet.N(nf);
				if (set != null)
				{
					for (it = set.w(); it.D; it.Ph())
					{
						Nr.D(0,LMF.YLb.R(new Object[]{"  MIS2: Node: ",nf, " Edge: ", it.Y}, '͑', 889));
					}
				}
        	}
		}

        private sealed class YFH : UF 
        {

		    /// <summary>
		    /// Every object gets the same value 1.
		    /// </summary>
		    public override int k(object W) 
		    {
				return 1;
			}
		}
	}
}
