/*
 * Removes edges from a graph while collecting two edge lists. w puts every edge into W, visits
 * each LwI not marked by iw() through YFj, adds the edges Bz.l reports to P, swaps each P edge for
 * the copy covers.Da returns, and then applies P to W via V. J releases covers and belongs after
 * both lists have been read.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// Removes multiple crossings from planarized graph.
	/// </summary>
	internal sealed partial class LDg 
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private LMz degrees;
		private LwU covers;

		/// <param name="graph">A planarized graph representation.
		///</param>
		public LDg(zaldaNia.jalsaTro.Algorithms.Graph graph, LMz deg) 
		{
			this.graph = graph;
			this.degrees = deg;
			this.covers = new LwU(this.graph,degrees);
			P = new NY();
			W = new NY();
		}

		public void J() 
		{
			covers.p();
		}

		public NY c() 
		{
			return W;
		}

		public NY e() 
		{
			return P;
		}

		/// <summary>
		/// Perform the crossing removal.
		/// </summary>
		public void w()
		{
			P.Clear();
			W.Clear();
			W.h(graph.xn());

			covers.l();
			covers.U();

			r();

			// To remove the copy-edges and correct their traversing.
			NL nl = P.w();
			nl.PV();
			while (nl.D) 
			{
			 	Lz st, copy;
				st = nl.Y;

				// An edge for which Da returns null stays in P unchanged.
				copy = covers.Da(st);
				if (copy != null) 
				{
					P.E(copy);
					P.Remove(st);
				}
				nl.PP();
  			}

			W.V(P);

		    covers.z();
		}

		// Perform the basic step.
		private void r()
		{
			covers.E();

			Lwg.B(new YFj(this),covers);

			covers.m();
		}

        private sealed partial class YFj : LMj 
        {
            internal LwI N;

            private readonly LDg owner;
    
            public void DP(LMQ p) 
            {
                N = (LwI)p;
                if (N.iw()) return;
                N.DO(this.owner.graph);

                J = Bz.l(this.owner.graph);
                this.owner.P.h(J.w());

                N.a(this.owner.graph);
            }

            internal YFj(LDg A)
            {
                this.owner = A;
            }

        }
	}
}
