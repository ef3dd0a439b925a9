/*
 * Fills result from the nodes of graph cbh in rounds. GV calls IG, loads every node into W, and
 * while W is not empty gets candidates into q via Ix and lets Pj move them on; an empty q throws.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// This class holds common used algorithmic steps which are
	/// independent from the execution order of the planarization steps.
	/// </summary>
	internal partial class LDB
	{
	    public virtual void a(bool value)
        {
            L = value;
        }

		protected zaldaNia.jalsaTro.Algorithms.Graph cbh;
		protected bool L;

		protected int[] P;
		protected bool[] C;

		protected BN W;
		protected BN v;

		protected BN q;

		protected wc F;

		public LDB() {
		}

		// Step 1
		public virtual void GV(NB result) 
		{
		    IG();

			result.Clear();
			W.Clear();

			for (NM nm = cbh.xm(); nm.D; nm.Ph()) 
				W.Add(nm.O);

			if ((W).H) 
				return;

			this.Ix(W,q);
			if ((q).H) 
				throw new Exception("Graph consists only of directed circles");

			this.Pj(W,q,v,result);

			while (!(W).H) 
			{
				// v is searched first, and the whole of W only when v yields nothing.
				this.Ix(v,q);
				if ((q).H) 
					this.Ix(W,q);

				if ((q).H) 
					throw new Exception("Graph contains a directed circle");

				this.Pj(W,q,v,result);
			}
		}

		protected virtual NF a(BN li) 
		{
			// Empty lists are rejected before F.VI is asked for a position.
			if (li.B == 0) 
				throw new Exception("Given an empty list!");

			int i = F.VI(li.B);
			return (NF)li.O(i);
		}
        protected long I = 1306737L;
	}
}
