/*
 * Collects integer counters for run times and layout measures. S adds another instance's counters
 * into this one field by field, and ToString prints them as a labelled, indented report.
 */
namespace A
{
	internal class PGS
	{
		/// <summary>
		/// ToString prints the fields in declaration order. By its labels, bdn is the total time, P
		/// through J are the nested time parts, H is crossings, U is bends, O is total edge length,
		/// G is width, W is height, and BE and EE are the two edge counts.
		/// </summary>
		public int bdn;
		
		public int P;
		
		public int L;
		
		public int T;
		
		public int R;
		
		public int K;
		
		public int F;
		
		public int V;
		
		public int I;
		
		public int Z;
		
		public int Q;
		
		public int M;
		
		public int D;
		
		public int J;
		
		public int H;
		
		public int U;
		
		public int O;
		
		public int G;
		
		public int W;
		
		public int BE;
		
		public int EE;
		
		public PGS()
		{
		}
		
		/// <summary>
		/// All 21 fields are summed; a null argument raises NullReferenceException.
		/// </summary>
		public virtual void S(PGS S)
		{
			bdn += S.bdn;
			P += S.P;
			L += S.L;
			T += S.T;
			R += S.R;
			K += S.K;
			F += S.F;
			V += S.V;
			I += S.I;
			Z += S.Z;
			Q += S.Q;
			M += S.M;
			D += S.D;
			J += S.J;
			U += S.U;
			H += S.H;
			O += S.O;
			G += S.G;
			W += S.W;
			BE += S.BE;
			EE += S.EE;
		}
		
		public override string ToString()
		{
			System.Text.StringBuilder stringbuffer = new System.Text.StringBuilder();
			// The indentation in the labels shows which times are parts of which total.
			stringbuffer.Append("Total time: " + bdn + "\n");
			stringbuffer.Append("  Embedder time: " + P + "\n");
			stringbuffer.Append("    Subgraph time: " + L + "\n");
			stringbuffer.Append("    Routing time: " + T + "\n");
			stringbuffer.Append("    Rerouting time: " + R + "\n");
			stringbuffer.Append("  Layout time: " + K + "\n");
			stringbuffer.Append("  Compaction time: " + F + "\n");
			stringbuffer.Append("    preprocessing: " + V + "\n");
			stringbuffer.Append("    main: " + I + "\n");
			stringbuffer.Append("      init: " + Z + "\n");
			stringbuffer.Append("      heur: " + Q + "\n");
			stringbuffer.Append("      main: " + M + "\n");
			stringbuffer.Append("      post: " + D + "\n");
			stringbuffer.Append("    postprocessing: " + J + "\n");
			stringbuffer.Append("Crossings: " + H + "\n");
			stringbuffer.Append("Bends: " + U + "\n");
			stringbuffer.Append("Total Edge Length: " + O + "\n");
			stringbuffer.Append("Width: " + G + "\n");
			stringbuffer.Append("Height: " + W + "\n");
			stringbuffer.Append("NonSubgraphDirectedEdges: " + BE + "\n");
			stringbuffer.Append("NonSubgraphUndirectedEdges: " + EE + "\n");
			return stringbuffer.ToString();
		}
	}
}
