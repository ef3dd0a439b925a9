using System.Text;

namespace @i
{
	/// <summary> 
	/// Collects the run times and quality figures of an orthogonal layout run.
	/// </summary> 
	internal sealed class LOz
	{

		/// <summary> 
		/// Total time
		/// </summary> 
		public int G;

		/// <summary> 
		/// Embedder time
		/// </summary> 
		public int w;

		/// <summary> 
		/// Subgraph time
		/// </summary> 
		public int K;

		/// <summary> 
		/// Routing time
		/// </summary> 
		public int I;

		/// <summary> 
		/// Rerouting time
		/// </summary> 
		public int x;

		/// <summary> 
		/// Layout time
		/// </summary> 
		public int T;

		/// <summary> 
		/// Compaction time
		/// </summary> 
		public int Y;

		/// <summary> 
		/// Compaction preprocessing time
		/// </summary> 
		public int M;

		/// <summary> 
		/// Compaction main time
		/// </summary> 
		public int J;

		/// <summary> 
		/// Init time of the compaction main step
		/// </summary> 
		public int B;

		/// <summary> 
		/// Heuristic time of the compaction main step
		/// </summary> 
		public int Q;

		/// <summary> 
		/// Main time of the compaction main step
		/// </summary> 
		public int V;

		/// <summary> 
		/// Post time of the compaction main step
		/// </summary> 
		public int P;

		/// <summary> 
		/// Compaction postprocessing time
		/// </summary> 
		public int R;

		/// <summary> 
		/// Crossings
		/// </summary> 
		public int D;

		/// <summary> 
		/// Number of bends
		/// </summary> 
		public int Z;

		/// <summary> 
		/// Total length of all edges
		/// </summary> 
		public int cu;

		/// <summary> 
		/// Width of the resulting layout
		/// </summary> 
		public int cc;

		/// <summary> 
		/// Height of the resulting layout
		/// </summary> 
		public int cG;

		/// <summary> 
		/// How many non-subgraph directed edges
		/// </summary> 
		public int cw;

		/// <summary> 
		/// How many non-subgraph undirected edges
		/// </summary> 
		public int cK;

		/// <summary> 
		/// Add an LOz to this.
		/// </summary>
		/// <param name="other">The other LOz which will be added to this.</param> 
		public void E(LOz other)
		{
			// Sums every figure field by field, so after merging several runs the times, bends and
			// crossings are totals and the width and height are summed too, not maxima. Repeated
			// merges can overflow int without any check.
			G += other.G;
			w += other.w;
			K += other.K;
			I += other.I;
			x += other.x;
			T += other.T;
			Y += other.Y;
			M += other.M;
			J += other.J;
			B += other.B;
			Q += other.Q;
			V += other.V;
			P += other.P;
			R += other.R;
			Z += other.Z;
			D += other.D;
			cu += other.cu;
			cc += other.cc;
			cG += other.cG;
			cw += other.cw;
			cK += other.cK;
		}

		/// <summary>
		/// Prints one figure per line, indented to show which time is contained in which. For
		/// example, init, heur, main and post are the parts of the compaction main time.
		/// </summary>
		public override string ToString()
		{
            StringBuilder ret = new StringBuilder();
            // The ints are concatenated directly, so the output uses no unit and no number
            // formatting.
            ret.Append("Total time: "+G+"\n");
            ret.Append("  Embedder time: "+w+"\n");
            ret.Append("    Subgraph time: "+K+"\n");
            ret.Append("    Routing time: "+I+"\n");
            ret.Append("    Rerouting time: "+x+"\n");
            ret.Append("  Layout time: "+T+"\n");
            ret.Append("  Compaction time: "+Y+"\n");
            ret.Append("    preprocessing: "+M+"\n");
            ret.Append("    main: "+J+"\n");
            ret.Append("      init: "+B+"\n");
            ret.Append("      heur: "+Q+"\n");
            ret.Append("      main: "+V+"\n");
            ret.Append("      post: "+P+"\n");
            ret.Append("    postprocessing: "+R+"\n");
            ret.Append("Crossings: "+D+"\n");
            ret.Append("Bends: "+Z+"\n");
            ret.Append("Total Edge Length: "+cu+"\n");
            ret.Append("Width: "+cc+"\n");
            ret.Append("Height: "+cG+"\n");
            ret.Append("NonSubgraphDirectedEdges: "+cw+"\n");
            ret.Append("NonSubgraphUndirectedEdges: "+cK+"\n");
            return ret.ToString();
        }

	}
}
