using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	/// <summary>Planarization handler that creates the reversed edges of the input graph and collects them.</summary>
	sealed class cDT : lM, cHk
	{
		private Graph inputGraph; //save input graph

		/// <summary> Initializes a new Class instance.</summary>
		public cDT()
		{
			x = new Mz();
			inputGraph = null;
		}

		public void oj(cjz pc)
		{
			// The graph kept here is the one iterated below. Later calls replace it.
			inputGraph = pc.k(); //save input graph!

			this.gp(inputGraph);

			TN.s(0, "  Create reversed edges ...");
			Mw c = inputGraph.Rl();
			// The cursor starts at Y() and moves with T(), calling rK once per edge.
			for (c.Y(); c.o;)
			{
				pc.rK(c.j);
				c.T();
			}
			pc.P();
			c.Y();
			pc.d(pc.rE(c.j));
		}

		/// <summary>Returns the collected edges.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Mz g()
		{
			return x;
		}

		protected override void M(MU pc, Mi node, bool flag)
		{
			// Edges are collected only when flag is false, and each one is also passed to
			// node.H.nU.
			if (!flag)
			{
				x.Add(pc);
				node.H.nU(pc);
			}
		}
	}
}
