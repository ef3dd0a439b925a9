/*
 * Holds 21 integer totals for one layout run: nested phase timings for embedding, layout and
 * compaction and their sub-steps, plus result measures such as crossings, bends, edge length,
 * width and height. P adds another instance into this one so runs can be summed, and ToString
 * prints the totals as an indented report.
 */
namespace K
{
	internal sealed class ofE
	{
		public int y;

		public int N;

		public int J;

		public int H;

		public int D;

		public int E;

		public int K;

		public int v;

		public int Q;

		public int I;

		public int U;

		public int B;

		public int w;

		public int X;

		public int Z;

		public int ys;

		public int yy;

		public int yN;

		public int ya;

		public int yg;

		public int yo;

		/// <summary>
		/// Adds every field of a into the matching field here and leaves a unchanged; passing this
		/// instance itself doubles each total.
		/// </summary>
		public void P(ofE a)
		{
			y += a.y;
			N += a.N;
			J += a.J;
			H += a.H;
			D += a.D;
			E += a.E;
			K += a.K;
			v += a.v;
			Q += a.Q;
			I += a.I;
			U += a.U;
			B += a.B;
			w += a.w;
			X += a.X;
			ys += a.ys;
			Z += a.Z;
			yy += a.yy;
			yN += a.yN;
			ya += a.ya;
			yg += a.yg;
			yo += a.yo;
		}

		/// <summary>
		/// The report's indentation mirrors nesting: subgraph, routing and rerouting sit under the
		/// embedder time, and the compaction sub-steps sit under compaction.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder a = new System.Text.StringBuilder();
			a.Append("Total time: " + y + "\n");
			a.Append("  Embedder time: " + N + "\n");
			a.Append("    Subgraph time: " + J + "\n");
			a.Append("    Routing time: " + H + "\n");
			a.Append("    Rerouting time: " + D + "\n");
			a.Append("  Layout time: " + E + "\n");
			a.Append("  Compaction time: " + K + "\n");
			a.Append("    preprocessing: " + v + "\n");
			a.Append("    main: " + Q + "\n");
			a.Append("      init: " + I + "\n");
			a.Append("      heur: " + U + "\n");
			a.Append("      main: " + B + "\n");
			a.Append("      post: " + w + "\n");
			a.Append("    postprocessing: " + X + "\n");
			a.Append("Crossings: " + Z + "\n");
			a.Append("Bends: " + ys + "\n");
			a.Append("Total Edge Length: " + yy + "\n");
			a.Append("Width: " + yN + "\n");
			a.Append("Height: " + ya + "\n");
			a.Append("NonSubgraphDirectedEdges: " + yg + "\n");
			a.Append("NonSubgraphUndirectedEdges: " + yo + "\n");
			return a.ToString();
		}
	}
}
