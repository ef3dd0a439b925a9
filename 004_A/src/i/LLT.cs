/*
 * Gathers the nodes (O) and edges (Y) of one spanning tree, plus a starting edge l, and adds them
 * to or removes them from a Graph as a group.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	sealed internal partial class LLT
	{
		internal NF l;
		internal LLT()
		{
			Y = new NB();
			O = new NY();
		}
		internal void nR(NF startingSpanner)
		{
			l = startingSpanner;
		}
		internal NF B()
		{
			return l;
		}
		internal void nc(NF spanningEdge)
		{
			Y.E(spanningEdge);
		}
		internal void nc( Lz spanningNode )
		{
			O.E( spanningNode );
		}
		internal void nc( Graph graph )
		{
			NL nit = O.w();
			while(nit.D)
			{
				graph.Pu(nit.Y);
				nit.Ph();
			}
			NM eit = Y.w();
			while(eit.D)
			{
				graph.Pu(eit.O);
				eit.Ph();
			}
		}
		/// <summary>
		/// Removes edges before nodes, the reverse of the order nc uses to add them.
		/// </summary>
		internal void nR( Graph graph )
		{
			NM eit = Y.w();
			while(eit.D)
			{
				graph.Pj(eit.O);
				eit.Ph();
			}
			NL nit = O.w();
			while(nit.D)
			{
				graph.Pj(nit.Y);
				nit.Ph();
			}
		}
		internal bool g()
		{
			// True when O.B exceeds Y.B by exactly one, as for a tree, e.g. 4 and 3.
			return Y.B + 1 == O.B;
		}
		internal void f(Nw labeling, Ng visitor)
		{
			NL nit = O.w();
			while(nit.D)
			{
				Lz n = nit.Y;
				if(labeling.m(n.e) || labeling.m(n.c))
				{
					visitor.N(n, this);
				}
				nit.Ph();
			}
		}

		internal NL s()
		{
			return O.w();
		}
	}
}
