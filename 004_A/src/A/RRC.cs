using Yap = zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class RRC : SW, KHC
	{
		public RRC() : base()
		{
			// defaults
            removedEdges = new SV();
            graph = null;
        }

		public virtual void TK(XPC K)
		{
			graph = K.D();
			
			IK(graph);
			
            TBZ.U(0, "  Create reversed edges ...");

            TV edges = graph.DC();
            edges.KK();
            for(; edges.M; edges.Q())
            {
                K.W(edges.XK);
            }
			
			K.R();
			
			// The cursor is reset before it is read.
			edges.KK();
			K.U(K.G(edges.XK));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual SV D()
		{
			return removedEdges;
		}
		
		protected override void KK(KV K, QR Z, bool I)
		{

			if (!I)
			{
				// A rejected edge is recorded for later reinsertion and also passed to Z.R.JK.
				this.removedEdges.P(K);
				Z.R.JK(K);
			}
		}
		
		private SV removedEdges;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
	}
}
