/*
 * Holds timing and drawing-quality counters as public ints, adds another instance's counters into
 * this one, and renders them as a labeled, indented text report.
 */
using System;
using System.Text;

namespace r
{
	/// <summary>
	/// Class YKs contains examination infomation.
	/// </summary>
	internal sealed class YKs {
		public int B;
		
		public int x;
		public int L;
		public int D;
		public int w;
		
		public int F;
		
		public int v;
		public int J;
		
		public int P;
		public int G;
		public int E;
		public int Y;
		
		public int Q;
		
		public int z;
		
		public int xB;
		public int xx;
		public int xL;
		public int xD;
		public int xr;
		public int xn;
		public int xw;
		
		/// <summary>
		/// Adds each counter of info into the matching field of this instance and leaves info
		/// unchanged; for example, B of 5 plus info.B of 7 gives 12. A null info throws.
		/// </summary>
		public void l(YKs info) {
			B += info.B;
			
			x += info.x;
			L += info.L;
			D += info.D;
			w += info.w;
			
			F += info.F;
			
			v += info.v;
			J += info.J;
			
			P += info.P;
			G += info.G;
			E += info.E;
			Y += info.Y;
			
			Q += info.Q;
			
			z += info.z;
			
			this.xx += info.xx;
			this.xB += info.xB;
			this.xL += info.xL;
			xD += info.xD;
			xr += info.xr;
			xn += info.xn;
			this.xw += info.xw;
		}
		
		/// <summary>
		/// Indentation nests each line under the line above, so the two "main" labels stay
		/// distinct: P's sits under compaction, Y's under P. Every line ends with "\n".
		/// </summary>
		public override String ToString() {
			StringBuilder builder = new StringBuilder();
			
			builder.Append("Total time: "+B+"\n");
			
			builder.Append("  Embedder time: "+x+"\n");
			builder.Append("    Subgraph time: "+L+"\n");
			builder.Append("    Routing time: "+D+"\n");
			builder.Append("    Rerouting time: "+w+"\n");
			
			builder.Append("  Layout time: "+F+"\n");
			
			builder.Append("  Compaction time: "+v+"\n");
			builder.Append("    preprocessing: "+J+"\n");
			builder.Append("    main: "+P+"\n");
			builder.Append("      init: "+G+"\n");
			builder.Append("      heur: "+E+"\n");
			builder.Append("      main: "+Y+"\n");
			builder.Append("      post: "+Q+"\n");
			builder.Append("    postprocessing: "+z+"\n");
			
			
			// The quality counters print unindented, after the timing block.
			builder.Append("Crossings: "+this.xB+"\n");
			builder.Append("Bends: "+this.xx+"\n");
			builder.Append("Total Edge Length: "+this.xL+"\n");
			builder.Append("Width: "+xD+"\n");
			builder.Append("Height: "+xr+"\n");
			builder.Append("NonSubgraphDirectedEdges: "+xn+"\n");
			builder.Append("NonSubgraphUndirectedEdges: "+this.xw+"\n");
			
			return builder.ToString();
		}
		
	}
}
