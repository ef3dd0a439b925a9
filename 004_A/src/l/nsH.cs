/*
 * Holds integer counters for one run, covering timings and layout measures. r adds another
 * instance's counters field by field, so several runs can be totalled, and ToString prints one
 * counter per line, indented to show which timings fall under which.
 */
using System.Text;
namespace l {
	internal sealed class nsH {
		public int P;
		public int v;
		public int O;
		public int K;
		public int T;
		public int D;
		public int y;
		public int w;
		public int C;
		public int x;
		public int Z;
		public int uj;
		public int uu;
		public int uP;
		public int us;
		public int um;
		public int uv;
		public int uO;
		public int uK;
		public int uh;
		public int uT;
		public void r(nsH other) {
			P += other.P;
			v += other.v;
			O += other.O;
			K += other.K;
			T += other.T;
			D += other.D;
			y += other.y;
			w += other.w;
			C += other.C;
			x += other.x;
			Z += other.Z;
			uj += other.uj;
			uu += other.uu;
			uP += other.uP;
			um += other.um;
			us += other.us;
			uv += other.uv;
			uO += other.uO;
			uK += other.uK;
			uh += other.uh;
			uT += other.uT;
		}
		/// <summary>
		/// Example: P = 120 and v = 80 print "Total time: 120" and then "  Embedder time: 80". The
		/// indent only shows nesting, and no sums are checked.
		/// </summary>
		public override string ToString() {
			StringBuilder text = new StringBuilder();
			text.Append("Total time: " + P + "\n");
			text.Append("  Embedder time: " + v + "\n");
			text.Append("    Subgraph time: " + O + "\n");
			text.Append("    Routing time: " + K + "\n");
			text.Append("    Rerouting time: " + T + "\n");
			text.Append("  Layout time: " + D + "\n");
			text.Append("  Compaction time: " + y + "\n");
			text.Append("    preprocessing: " + w + "\n");
			text.Append("    main: " + C + "\n");
			text.Append("      init: " + x + "\n");
			text.Append("      heur: " + Z + "\n");
			text.Append("      main: " + uj + "\n");
			text.Append("      post: " + uu + "\n");
			text.Append("    postprocessing: " + uP + "\n");
			text.Append("Crossings: " + us + "\n");
			text.Append("Bends: " + um + "\n");
			text.Append("Total Edge Length: " + uv + "\n");
			text.Append("Width: " + uO + "\n");
			text.Append("Height: " + uK + "\n");
			text.Append("NonSubgraphDirectedEdges: " + uh + "\n");
			text.Append("NonSubgraphUndirectedEdges: " + uT + "\n");
			return text.ToString();
		}
	}
}
