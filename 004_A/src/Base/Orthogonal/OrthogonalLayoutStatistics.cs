/*
 * Holds timing counters and layout measures for an orthogonal layout run. Add sums another
 * instance into this one field by field, so that several runs can be combined. ToString prints the
 * totals as an indented text report.
 */
using System.Text;

namespace Base.Orthogonal
{
	sealed class OrthogonalLayoutStatistics
	{
		// Time measurement attributes
		public int TotalTime;   // total time
		
		/// <summary>
		/// The indentation in the trailing comments and in ToString places these four under
		/// embedder time. Nothing in the code keeps their sum within EmbedderTime.
		/// </summary>
		public int EmbedderTime;  // embedder time
		public int SubgraphTime;  //   subgraph time
		public int RouterTime;  //   router time
		public int RerouteTime;  //   reroute time
		
		public int LayoutTime;  // layout time
		public int CompactionTime;  // compaction time

		/// <summary>
		/// These are reported as parts of compaction time, and the four "main" counters as parts of
		/// MainTime. The nesting exists only in the report layout.
		/// </summary>
		public int PreprocessingTime;   //   preprocessing time
		public int MainTime;   //   main time
		public int InitializationTime;   //     initialization time
		public int HeuristicsTime;   //     heuristics time
		public int MainAlgorithmTime;   //     main algorithm time
		public int MainPostprocessingTime;   //     postprocessing time
		public int PostprocessingTime;  //   postprocessing time

		// Measured quantities
		public int Crossings;   // crossings
		public int Bends;   // bends
		public int EdgeLength;   // edge lengths
		public int Width;   // width
		public int Height;   // height
		public int NonSubgraphDirectedEdges;   // directed edges not in the subgraph
		public int NonSubgraphUndirectedEdges;   // undirected edges not in the subgraph

		/// <summary>
		/// Every field is summed, Width and Height included, so a total holds summed sizes rather
		/// than maxima: adding a 10x5 layout to another 10x5 layout gives Width 20 and Height 10. A
		/// null argument throws NullReferenceException. Sums past int.MaxValue wrap silently under
		/// the default unchecked context.
		/// </summary>
		public void Add(OrthogonalLayoutStatistics other)
		{
			TotalTime += other.TotalTime;
			EmbedderTime += other.EmbedderTime;
			SubgraphTime += other.SubgraphTime;
			RouterTime += other.RouterTime;
			RerouteTime += other.RerouteTime;
			LayoutTime += other.LayoutTime;
			CompactionTime += other.CompactionTime;
			PreprocessingTime += other.PreprocessingTime;
			MainTime += other.MainTime;
			InitializationTime += other.InitializationTime;
			HeuristicsTime += other.HeuristicsTime;
			MainAlgorithmTime += other.MainAlgorithmTime;
			MainPostprocessingTime += other.MainPostprocessingTime;
			PostprocessingTime += other.PostprocessingTime;
			Bends += other.Bends;
			Crossings += other.Crossings;
			EdgeLength += other.EdgeLength;
			Width += other.Width;
			Height += other.Height;
			NonSubgraphDirectedEdges += other.NonSubgraphDirectedEdges;
			NonSubgraphUndirectedEdges += other.NonSubgraphUndirectedEdges;
		}

		/// <summary>
		/// Each line ends in a bare "\n". Each nesting level adds two spaces of indent. The two
		/// "main" lines differ only by their indentation.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("Total time: "+TotalTime+"\n");
			builder.Append("  Embedder time: "+EmbedderTime+"\n");
			builder.Append("    Subgraph time: "+SubgraphTime+"\n");
			builder.Append("    Routing time: "+RouterTime+"\n");
			builder.Append("    Rerouting time: "+RerouteTime+"\n");
			builder.Append("  Layout time: "+LayoutTime+"\n");
			builder.Append("  Compaction time: "+CompactionTime+"\n");
			builder.Append("    preprocessing: "+PreprocessingTime+"\n");
			builder.Append("    main: "+MainTime+"\n");
			builder.Append("      init: "+InitializationTime+"\n");
			builder.Append("      heur: "+HeuristicsTime+"\n");
			builder.Append("      main: "+MainAlgorithmTime+"\n");
			builder.Append("      post: "+MainPostprocessingTime+"\n");
			builder.Append("    postprocessing: "+PostprocessingTime+"\n");
			builder.Append("Crossings: "+Crossings+"\n");
			builder.Append("Bends: "+Bends+"\n");
			builder.Append("Total Edge Length: "+EdgeLength+"\n");
			builder.Append("Width: "+Width+"\n");
			builder.Append("Height: "+Height+"\n");
			builder.Append("NonSubgraphDirectedEdges: "+NonSubgraphDirectedEdges+"\n");
			builder.Append("NonSubgraphUndirectedEdges: "+NonSubgraphUndirectedEdges+"\n");
			return builder.ToString();
		}
	}
}
