/*
 * Holds numbers describing one layout run, or a running total of several: time spent in each
 * phase, plus crossings, bends, edge length, drawing size and edge counts. Add folds another
 * instance into this one field by field, and ToString prints every field as text whose indentation
 * shows which time belongs under which.
 */
namespace Layout
{
	using System.Text;

	internal sealed class LayoutStatistics
	{
		/// <summary>
		/// All fields are public ints starting at zero, set directly by callers; no time unit is
		/// fixed here.
		/// </summary>
		public int TotalTime;
		public int EmbedderTime;
		public int SubgraphTime;
		public int RoutingTime;
		public int ReroutingTime;
		public int LayoutTime;
		public int CompactionTime;
		public int PreprocessingTime;
		public int CompactionMainTime;
		public int InitTime;
		public int HeuristicTime;
		public int MainTime;
		public int PostTime;
		public int PostprocessingTime;
		public int Crossings;
		public int Bends;
		public int TotalEdgeLength;
		public int Width;
		public int Height;
		public int NonSubgraphDirectedEdges;
		public int NonSubgraphUndirectedEdges;

		/// <summary>
		/// Plain summation with no overflow check: adding runs of 40 and 60 crossings leaves 100. A
		/// null other throws.
		/// </summary>
		public void Add(LayoutStatistics other)
		{
			TotalTime += other.TotalTime;
			EmbedderTime += other.EmbedderTime;
			SubgraphTime += other.SubgraphTime;
			RoutingTime += other.RoutingTime;
			ReroutingTime += other.ReroutingTime;
			LayoutTime += other.LayoutTime;
			CompactionTime += other.CompactionTime;
			PreprocessingTime += other.PreprocessingTime;
			CompactionMainTime += other.CompactionMainTime;
			InitTime += other.InitTime;
			HeuristicTime += other.HeuristicTime;
			MainTime += other.MainTime;
			PostTime += other.PostTime;
			PostprocessingTime += other.PostprocessingTime;
			this.Bends += other.Bends;
			Crossings += other.Crossings;
			TotalEdgeLength += other.TotalEdgeLength;
			// Width and Height are summed like the rest, so two 200-wide drawings give Width 400,
			// not the largest width.
			Width += other.Width;
			Height += other.Height;
			NonSubgraphDirectedEdges += other.NonSubgraphDirectedEdges;
			NonSubgraphUndirectedEdges += other.NonSubgraphUndirectedEdges;
		}

		/// <summary>
		/// The label "main" appears twice: CompactionMainTime at four spaces, then MainTime at six
		/// spaces beneath it.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();

			stringBuilder.Append("Total time: " + TotalTime + "\n");
			stringBuilder.Append("  Embedder time: " + EmbedderTime + "\n");
			stringBuilder.Append("    Subgraph time: " + SubgraphTime + "\n");
			stringBuilder.Append("    Routing time: " + RoutingTime + "\n");
			stringBuilder.Append("    Rerouting time: " + ReroutingTime + "\n");
			stringBuilder.Append("  Layout time: " + LayoutTime + "\n");
			stringBuilder.Append("  Compaction time: " + CompactionTime + "\n");
			stringBuilder.Append("    preprocessing: " + PreprocessingTime + "\n");
			stringBuilder.Append("    main: " + CompactionMainTime + "\n");
			stringBuilder.Append("      init: " + InitTime + "\n");
			stringBuilder.Append("      heur: " + HeuristicTime + "\n");
			stringBuilder.Append("      main: " + MainTime + "\n");
			stringBuilder.Append("      post: " + PostTime + "\n");
			stringBuilder.Append("    postprocessing: " + PostprocessingTime + "\n");
			stringBuilder.Append("Crossings: " + Crossings + "\n");
			stringBuilder.Append("Bends: " + Bends + "\n");
			stringBuilder.Append("Total Edge Length: " + TotalEdgeLength + "\n");
			stringBuilder.Append("Width: " + Width + "\n");
			stringBuilder.Append("Height: " + Height + "\n");
			stringBuilder.Append("NonSubgraphDirectedEdges: " + NonSubgraphDirectedEdges + "\n");
			// Every line, this last one included, ends in "\n" whatever the platform.
			stringBuilder.Append("NonSubgraphUndirectedEdges: " + NonSubgraphUndirectedEdges + "\n");
			return stringBuilder.ToString();
		}
	}
}
