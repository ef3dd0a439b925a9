/*
 * Edge priority queue that stores each edge's int priority in a labeling P and keeps the current
 * minimum edge in bsm. E performs the category setup. VV releases P to the graph through KQ only
 * when t is set, which the constructors do when they took the labeling from graph.xd.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	public partial class LLv : wS
	{
		private Nw P;
		private bool t;
		private YCm[] y;
		private NF bsm;
		private int W;
		private Graph bsn;

		public LLv(Graph graph, int cat)
		{
			P = null;
			bsl = null;
			C = null;
			y = null;
			bsm = null;

			Nw labeling = graph.xd();
			E(graph, labeling, cat);
			t = true;
		}

		public LLv(Graph graph, Lh priorities)
		{
			P = null;
			bsl = null;
			C = null;
			y = null;
			bsm = null;

			// The category count is folded from every edge priority through kL.W before E runs.
			// bsn is read right after E, so E must have set it.
			P = graph.xd();
			int cat = 0;
			NM nc = graph.xm();
			while(nc.D)
			{
				int c = priorities.k(nc.O);
				cat = kL.W(c, cat, 466, 389);
				nc.Ph();
			}
			E(graph, P, cat);
			// initialize the priorities from the data
			// of the edges of the original graph
			nc = bsn.xm();
			while(nc.D)
			{
				Pb(nc.O, priorities.k(nc.O));
				nc.Ph();
			}
			t = true;
		}

		public LLv(Graph graph, Nw labeling, int cat)
		{
			P = null;
			bsl = null;
			C = null;
			y = null;
			bsm = null;
			E(graph, labeling, cat);
			t = false;
		}

		public virtual bool h
		{
			get
			{
				return C.B == 0;
			}
		}

		public virtual NF b
		{
			get
			{
				return bsm;
			}
		}

		/// <summary>
		/// Only lowers a priority: with current 7, val 3 calls PS, while val 9 changes nothing.
		/// </summary>
		public virtual void s( NF edge, int val )
		{
			int current = this.Vb(edge);
			if (val < current)
			{
				this.PS(edge, val);
			}
		}

		public virtual NF VP()
		{
			NF edge = bsm;
			B(edge);
			return edge;
		}

		public virtual int Vb( NF edge )
		{
			return P.k(edge);
		}

		public virtual void VV()
		{
			if(t)
			{
				bsn.KQ(P);
			}
		}

		/// <summary>
		/// Creates each category's list lazily on first request.
		/// </summary>
		protected virtual LF U( int cat )
		{
			if(bsl[cat] == null)
			{
				bsl[cat] = new LF();
			}
			return bsl[cat];
		}

		sealed internal class YCm
		{
			internal LD p;
			internal LD k;
			internal bool M;

			internal YCm( NF selfedge, LF dll )
			{
				p = null;
				k = null;
				k = dll.E(selfedge);
				p = dll.E(selfedge);
				dll.fJ(k);
				dll.fJ(p);
				dll.Clear();
			}
		}
	} // end of class LLv
}
