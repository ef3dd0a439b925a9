/*
 * Collects the measurements of a graph layout run as public integer counters that all start at
 * zero. Add folds another run's counters into this one, field by field, so several runs can be
 * totalled. ToString prints the counters as a text report, with indentation grouping the timings.
 */
using System.Text;

namespace zaldaNia.Algorithms.Graph
{
    /// <summary>
    /// A mutable set of public int fields that callers fill in directly; the class does nothing to
    /// keep the fields consistent with one another.
    /// </summary>
    internal sealed class LayoutStatistics
    {
        /// <summary>
        /// Reported at the top level, but nothing here derives it from the sub-timings, so the
        /// indented parts need not sum to it.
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
        /// Adds each of the other's fields to the matching field here and leaves the other
        /// unchanged. The other is dereferenced, so passing null throws. Width and Height are
        /// summed too, so adding runs with widths 10 and 12 gives 22, not the larger width.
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
            StringBuilder builder = new StringBuilder();
            // Each line ends in "\n" whatever the platform's newline is.
            builder.Append("Total time: " + TotalTime + "\n");
            builder.Append("  Embedder time: " + this.EmbedderTime + "\n");
            builder.Append("    Subgraph time: " + SubgraphTime + "\n");
            builder.Append("    Routing time: " + this.RoutingTime + "\n");
            builder.Append("    Rerouting time: " + ReroutingTime + "\n");
            builder.Append("  Layout time: " + LayoutTime + "\n");
            builder.Append("  Compaction time: " + CompactionTime + "\n");
            builder.Append("    preprocessing: " + PreprocessingTime + "\n");
            // Two lines read "main": this one is CompactionMainTime, and the deeper one below is
            // MainTime, nested under it with init, heur and post.
            builder.Append("    main: " + this.CompactionMainTime + "\n");
            builder.Append("      init: " + InitTime + "\n");
            builder.Append("      heur: " + this.HeuristicTime + "\n");
            builder.Append("      main: " + this.MainTime + "\n");
            builder.Append("      post: " + this.PostTime + "\n");
            builder.Append("    postprocessing: " + this.PostprocessingTime + "\n");
            // Counts and sizes follow the timings at the top level, without indentation.
            builder.Append("Crossings: " + Crossings + "\n");
            builder.Append("Bends: " + this.Bends + "\n");
            builder.Append("Total Edge Length: " + TotalEdgeLength + "\n");
            builder.Append("Width: " + this.Width + "\n");
            builder.Append("Height: " + this.Height + "\n");
            builder.Append("NonSubgraphDirectedEdges: " + this.NonSubgraphDirectedEdges + "\n");
            builder.Append("NonSubgraphUndirectedEdges: " + this.NonSubgraphUndirectedEdges + "\n");
            return builder.ToString();
        }
    }
}
