/*
 * Holds one set of integer counters for a layout: phase timings plus measures such as crossings,
 * bends, total edge length, width and height. Add merges another instance into this one field by
 * field, so a caller can start from a new instance, whose fields are all zero, and sum several
 * results into it. ToString then prints the totals as an indented report. Nothing here averages,
 * and instances are mutable with no locking.
 */
namespace Algorithms {
    internal sealed class LayoutStatistics {
        /// <summary>
        /// Every counter is a public int with no validation; the units of the time fields are
        /// whatever the caller stores.
        /// </summary>
        public int TotalTime, EmbedderTime, SubgraphTime, RoutingTime, ReroutingTime, LayoutTime, CompactionTime, CompactionPreprocessingTime, CompactionMainTime, CompactionInitTime, CompactionHeuristicTime, CompactionInnerMainTime, CompactionPostTime,
           CompactionPostprocessingTime, Crossings, Bends, TotalEdgeLength, Width, Height, NonSubgraphDirectedEdges, NonSubgraphUndirectedEdges;
        /// <summary>
        /// Changes this instance in place and leaves other unchanged; a null other throws
        /// NullReferenceException. The sums use default unchecked int addition, so very large
        /// totals wrap around unless the project turns on overflow checking. Width and Height are
        /// summed too, so after merging they hold totals rather than one drawing's size: widths 300
        /// and 200 give 500.
        /// </summary>
        public void Add(LayoutStatistics other) {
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
            CompactionInnerMainTime += other.CompactionInnerMainTime;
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
        /// Indentation in the labels shows nesting: embedder, layout and compaction under total,
        /// then the subgraph, routing and rerouting lines under embedder. The code does not check
        /// that the nested times add up to their parent.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Each line ends with a literal "\n" rather than Environment.NewLine, so output is the
            // same on every platform and ends with a trailing newline.
            builder.Append(string.Concat((object)"Total time: ", (object)TotalTime, (object)"\n"));
            builder.Append(string.Concat((object)"  Embedder time: ", (object)EmbedderTime, (object)"\n"));
            builder.Append(string.Concat((object)"    Subgraph time: ", (object)SubgraphTime, (object)"\n"));
            builder.Append(string.Concat((object)"    Routing time: ", (object)RoutingTime, (object)"\n"));
            builder.Append(string.Concat((object)"    Rerouting time: ", (object)ReroutingTime, (object)"\n"));
            builder.Append(string.Concat((object)"  Layout time: ", (object)LayoutTime, (object)"\n"));
            builder.Append(string.Concat((object)"  Compaction time: ", (object)CompactionTime, (object)"\n"));
            builder.Append(string.Concat((object)"    preprocessing: ", (object)CompactionPreprocessingTime, (object)"\n"));
            builder.Append(string.Concat((object)"    main: ", (object)CompactionMainTime, (object)"\n"));
            builder.Append(string.Concat((object)"      init: ", (object)CompactionInitTime, (object)"\n"));
            builder.Append(string.Concat((object)"      heur: ", (object)CompactionHeuristicTime, (object)"\n"));
            // This label repeats "main:" from the CompactionMainTime line; only its deeper
            // indentation tells the two apart.
            builder.Append(string.Concat((object)"      main: ", (object)CompactionInnerMainTime, (object)"\n"));
            builder.Append(string.Concat((object)"      post: ", (object)CompactionPostTime, (object)"\n"));
            builder.Append(string.Concat((object)"    postprocessing: ", (object)CompactionPostprocessingTime, (object)"\n"));
            builder.Append(string.Concat((object)"Crossings: ", (object)Crossings, (object)"\n"));
            builder.Append(string.Concat((object)"Bends: ", (object)Bends, (object)"\n"));
            builder.Append(string.Concat((object)"Total Edge Length: ", (object)TotalEdgeLength, (object)"\n"));
            builder.Append(string.Concat((object)"Width: ", (object)Width, (object)"\n"));
            builder.Append(string.Concat((object)"Height: ", (object)Height, (object)"\n"));
            builder.Append(string.Concat((object)"NonSubgraphDirectedEdges: ", (object)NonSubgraphDirectedEdges, (object)"\n"));
            builder.Append(string.Concat((object)"NonSubgraphUndirectedEdges: ", (object)NonSubgraphUndirectedEdges, (object)"\n"));
            return builder.ToString();
        }
    }
}
