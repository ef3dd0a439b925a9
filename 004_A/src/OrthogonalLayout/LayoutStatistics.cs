/*
 * Holds integer counters for how long each phase of a layout run took and for measures of the
 * resulting drawing, such as crossings, bends, edge length and size. Add sums another instance
 * into this one field by field, so one object can collect totals over several runs. ToString
 * prints every counter as an indented report in which the indentation shows how phases nest.
 */
namespace OrthogonalLayout
{
   internal sealed class LayoutStatistics
   {
      // Timing data
      public int TotalTime;          // Total time.
      public int EmbedderTime;         // Embedding.
      /// <summary>
      /// ToString prints subgraph, routing and rerouting time indented under embedder time; Add
      /// never checks that they sum to it.
      /// </summary>
      public int SubgraphTime;   // Subgraph extraction.
      public int RoutingTime;          // Routing.
      public int ReroutingTime;        // Rerouting.
      public int LayoutTime;       // Layout.
      public int CompactionTime;   // Compaction.
      /// <summary>
      /// Preprocessing, main and postprocessing print under compaction time, and init, heuristics,
      /// main phase and post print one level deeper under main.
      /// </summary>
      public int CompactionPreprocessingTime;  // Compaction preprocessing.
      public int CompactionMainTime;  // Main compaction.
      public int CompactionInitTime;     // Initialization.
      public int CompactionHeuristicsTime;  // Heuristics.
      public int CompactionMainPhaseTime;  // Main phase.
      public int CompactionPostTime;  // Postprocessing of the main compaction.
      public int CompactionPostprocessingTime;  // Postprocessing.

      // Profile data
      public int Crossings;     // Crossings.
      public int Bends;         // Total number of bends.
      public int TotalEdgeLength; // Total length of edges
      /// <summary>
      /// Add sums width and height like every other field, so after collecting several layouts
      /// these are totals: layouts 100 and 40 wide give a Width of 140.
      /// </summary>
      public int Width;          // Width of layout.
      public int Height;         // Height of layout.
      public int NonSubgraphDirectedEdges;// Total non-extracted directed edges.
      public int NonSubgraphUndirectedEdges;// Total non-extracted undirected edges.

      /// <summary>
      /// Adds each field of other into the matching field here and leaves other unchanged. A null
      /// other throws NullReferenceException. In the default unchecked context, a sum past
      /// int.MaxValue wraps to a negative value.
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
         CompactionHeuristicsTime += other.CompactionHeuristicsTime;
         CompactionMainPhaseTime += other.CompactionMainPhaseTime;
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

      public override string ToString()
      {
         // Each line ends with "\n", including the last, so the line ending is the same on every
         // platform.
         System.Text.StringBuilder builder = new System.Text.StringBuilder();
         builder.Append("Total time: " + TotalTime + "\n");
         builder.Append("  Embedder time: " + EmbedderTime + "\n");
         builder.Append("    Subgraph time: " + SubgraphTime + "\n");
         builder.Append("    Routing time: " + RoutingTime + "\n");
         builder.Append("    Rerouting time: " + ReroutingTime + "\n");
         builder.Append("  Layout time: " + LayoutTime + "\n");
         builder.Append("  Compaction time: " + CompactionTime + "\n");
         builder.Append("    preprocessing: " + CompactionPreprocessingTime + "\n");
         // The label "main" appears twice: here for CompactionMainTime and, one level deeper, for
         // CompactionMainPhaseTime, so only indentation tells them apart.
         builder.Append("    main: " + CompactionMainTime + "\n");
         builder.Append("      init: " + CompactionInitTime + "\n");
         builder.Append("      heur: " + CompactionHeuristicsTime + "\n");
         builder.Append("      main: " + CompactionMainPhaseTime + "\n");
         builder.Append("      post: " + CompactionPostTime + "\n");
         builder.Append("    postprocessing: " + CompactionPostprocessingTime + "\n");
         // The drawing measures print without indentation because they are not phases.
         builder.Append("Crossings: " + Crossings + "\n");
         builder.Append("Bends: " + Bends + "\n");
         builder.Append("Total Edge Length: " + TotalEdgeLength + "\n");
         builder.Append("Width: " + Width + "\n");
         builder.Append("Height: " + Height + "\n");
         builder.Append("NonSubgraphDirectedEdges: " + NonSubgraphDirectedEdges + "\n");
         builder.Append("NonSubgraphUndirectedEdges: " + NonSubgraphUndirectedEdges + "\n");

         return builder.ToString();
      }
   }
}
