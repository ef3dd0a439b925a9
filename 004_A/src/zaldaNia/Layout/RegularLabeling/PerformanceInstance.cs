/*
 * Collects integer timing and layout-quality counters for a planar embedding run. add folds
 * another instance's counters into this one, field by field, so several runs can be totalled in
 * one object. ToString renders the counters as an indented plain-text report. The public fields
 * are the only state, and any caller may change them.
 */
using System;
using System.Text;

namespace zaldaNia.Layout.RegularLabeling {
  /// <summary>
  /// Holds performance and quality info about this planar embedding instance.
  /// </summary>
  sealed class PerformanceInstance {
    /// <summary>
    /// Phase timings; ToString nests them by indentation, for example subgraph, routing and
    /// rerouting under the embedder.
    /// </summary>
    public int totalTime;
    public int embedderTime;
    public int subgraphTime;
    public int routingTime;
    public int reroutingTime;
    public int layoutTime;
    public int compactionTime;
    public int preprocessingTime;
    public int mainTime;
    public int initTime;
    public int heurTime;
    public int mainsearchTime;
    public int mainpostTime;
    public int postprocessingTime;

    /// <summary>
    /// Layout-quality counters for the finished drawing, printed after the timings.
    /// </summary>
    public int crossings;
    public int bends;
    public int totalEdgeLength;
    public int width;
    public int height;
    public int nonSubgraphDirectedEdges;
    public int nonSubgraphUndirectederEdges;

    /// <summary>
    /// Adds each counter of other into this instance and leaves other unchanged. Width and height
    /// are summed like every other field: widths 10 and 7 give 17, so after several calls they hold
    /// totals across runs, not a maximum. A null other throws at the first read, and sums beyond
    /// int range wrap silently in the default unchecked context.
    /// </summary>
    public void add(PerformanceInstance other) {
      totalTime += other.totalTime;
      embedderTime += other.embedderTime;
      subgraphTime += other.subgraphTime;
      routingTime += other.routingTime;
      reroutingTime += other.reroutingTime;
      layoutTime += other.layoutTime;
      compactionTime += other.compactionTime;
      preprocessingTime += other.preprocessingTime;
      mainTime += other.mainTime;
      initTime += other.initTime;
      heurTime += other.heurTime;
      mainsearchTime += other.mainsearchTime;
      mainpostTime += other.mainpostTime;
      postprocessingTime += other.postprocessingTime;
      crossings += other.crossings;
      bends += other.bends;
      totalEdgeLength += other.totalEdgeLength;
      width += other.width;
      height += other.height;
      nonSubgraphDirectedEdges += other.nonSubgraphDirectedEdges;
      nonSubgraphUndirectederEdges += other.nonSubgraphUndirectederEdges;
    }

    /// <summary>
    /// Builds one "\n"-terminated line per counter, indenting two spaces per nesting level.
    /// </summary>
    public override String ToString() {
      StringBuilder sb = new StringBuilder();
      sb.Append("Total time: " + totalTime + "\n");
      sb.Append("  Embedder time: " + embedderTime + "\n");
      sb.Append("    Subgraph time: " + subgraphTime + "\n");
      sb.Append("    Routing time: " + routingTime + "\n");
      sb.Append("    Rerouting time: " + reroutingTime + "\n");
      sb.Append("  Layout time: " + layoutTime + "\n");
      sb.Append("  Compaction time: " + compactionTime + "\n");
      sb.Append("    preprocessing: " + preprocessingTime + "\n");
      sb.Append("    main: " + mainTime + "\n");
      sb.Append("      init: " + initTime + "\n");
      sb.Append("      heur: " + heurTime + "\n");
      sb.Append("      main: " + mainTime + "\n");
      sb.Append("      post: " + mainpostTime + "\n");
      sb.Append("    postprocessing: " + postprocessingTime + "\n");
      sb.Append("Crossings: " + crossings + "\n");
      sb.Append("Bends: " + bends + "\n");
      sb.Append("Total Edge Length: " + totalEdgeLength + "\n");
      sb.Append("Width: " + width + "\n");
      sb.Append("Height: " + height + "\n");
      sb.Append("NonSubgraphDirectedEdges: " + nonSubgraphDirectedEdges + "\n");
      sb.Append("NonSubgraphUndirectedEdges: " + nonSubgraphUndirectederEdges + "\n");

      return sb.ToString();
    }
  }
}
