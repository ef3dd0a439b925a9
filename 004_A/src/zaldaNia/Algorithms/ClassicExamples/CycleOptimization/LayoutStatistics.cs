/*
 * Holds integer timing and layout-quality counters for a layout run, all starting at zero as
 * public fields that callers set directly. Add folds another instance in field by field, so one
 * fresh instance can total many runs, and ToString prints an indented report whose nesting mirrors
 * how the timings break down.
 */
namespace zaldaNia.Algorithms.ClassicExamples.CycleOptimization;

internal sealed class LayoutStatistics
{
	/// <summary>
	/// Time counters: ToString nests the embedder, layout and compaction times under this total,
	/// and the compaction sub-phases under CompactionTime.
	/// </summary>
	public int TotalTime;

	public int EmbedderTime;

	public int SubgraphTime;

	public int RoutingTime;

	public int ReroutingTime;

	public int LayoutTime;

	public int CompactionTime;

	public int CompactionPreprocessingTime;

	public int CompactionMainTime;

	public int CompactionInitTime;

	public int CompactionHeuristicTime;

	public int CompactionCoreTime;

	public int CompactionPostTime;

	public int CompactionPostprocessingTime;

	/// <summary>
	/// Measures of the resulting drawing rather than timings; Add sums them the same way as the
	/// times.
	/// </summary>
	public int Crossings;

	public int Bends;

	public int TotalEdgeLength;

	public int Width;

	public int Height;

	public int NonSubgraphDirectedEdges;

	public int NonSubgraphUndirectedEdges;

	/// <summary>
	/// Every field is added, Width and Height included, so after accumulating they hold sums rather
	/// than a largest value. A null argument throws NullReferenceException, and plain int addition
	/// can exceed the int range on very large totals.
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
		CompactionPreprocessingTime += other.CompactionPreprocessingTime;
		CompactionMainTime += other.CompactionMainTime;
		CompactionInitTime += other.CompactionInitTime;
		CompactionHeuristicTime += other.CompactionHeuristicTime;
		CompactionCoreTime += other.CompactionCoreTime;
		CompactionPostTime += other.CompactionPostTime;
		CompactionPostprocessingTime += other.CompactionPostprocessingTime;
		Bends += other.Bends;
		Crossings += other.Crossings;
		TotalEdgeLength += other.TotalEdgeLength;
		Width += other.Width;
		Height += other.Height;
		NonSubgraphDirectedEdges += other.NonSubgraphDirectedEdges;
		NonSubgraphUndirectedEdges += other.NonSubgraphUndirectedEdges;
	}

	/// <summary>
	/// Each line is a label, the value and "\n", with two spaces of indent per nesting level.
	/// CompactionMainTime and CompactionCoreTime both print as "main" and are told apart only by
	/// their indent: four spaces versus six.
	/// </summary>
	public override string ToString()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("Total time: " + TotalTime + "\n");
		stringBuilder.Append("  Embedder time: " + EmbedderTime + "\n");
		stringBuilder.Append("    Subgraph time: " + SubgraphTime + "\n");
		stringBuilder.Append("    Routing time: " + RoutingTime + "\n");
		stringBuilder.Append("    Rerouting time: " + ReroutingTime + "\n");
		stringBuilder.Append("  Layout time: " + LayoutTime + "\n");
		stringBuilder.Append("  Compaction time: " + CompactionTime + "\n");
		stringBuilder.Append("    preprocessing: " + CompactionPreprocessingTime + "\n");
		stringBuilder.Append("    main: " + CompactionMainTime + "\n");
		stringBuilder.Append("      init: " + CompactionInitTime + "\n");
		stringBuilder.Append("      heur: " + CompactionHeuristicTime + "\n");
		stringBuilder.Append("      main: " + CompactionCoreTime + "\n");
		stringBuilder.Append("      post: " + CompactionPostTime + "\n");
		stringBuilder.Append("    postprocessing: " + CompactionPostprocessingTime + "\n");
		stringBuilder.Append("Crossings: " + Crossings + "\n");
		stringBuilder.Append("Bends: " + Bends + "\n");
		stringBuilder.Append("Total Edge Length: " + TotalEdgeLength + "\n");
		stringBuilder.Append("Width: " + Width + "\n");
		stringBuilder.Append("Height: " + Height + "\n");
		stringBuilder.Append("NonSubgraphDirectedEdges: " + NonSubgraphDirectedEdges + "\n");
		stringBuilder.Append("NonSubgraphUndirectedEdges: " + NonSubgraphUndirectedEdges + "\n");
		return stringBuilder.ToString();
	}
}
