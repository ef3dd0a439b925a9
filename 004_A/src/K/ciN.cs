/*
 * Gathers integer counters for the times of nested phases and for result figures such as
 * crossings, bends, total edge length, width and height. Add merges another instance into this
 * one, and ToString prints an indented report. The nesting appears only in the report's
 * indentation. Embedding contains the subgraph, routing and rerouting times. Compaction contains
 * preprocessing, a main part split into init, heuristic, main and post, and postprocessing. The
 * counters are public fields, so any code holding an instance may change them.
 */
namespace k
{
    internal sealed class ciN
    {
        public int TotalTime;
        public int EmbedderTime;
        public int SubgraphTime;
        public int RoutingTime;
        public int ReroutingTime;
        public int LayoutTime;
        public int CompactionTime;
        public int PreprocessingTime;
        public int MainTime;
        public int InitTime;
        public int HeuristicTime;
        public int MainPhaseTime;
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
        /// Adds each of the 21 counters field by field, Width and Height included, so after a merge
        /// they hold totals rather than the largest value. The sums use int arithmetic, which wraps
        /// on overflow in the default unchecked context.
        /// </summary>
        public void Add(ciN other)
        {
            TotalTime += other.TotalTime;
            EmbedderTime += other.EmbedderTime;
            SubgraphTime += other.SubgraphTime;
            RoutingTime += other.RoutingTime;
            ReroutingTime += other.ReroutingTime;
            LayoutTime += other.LayoutTime;
            CompactionTime += other.CompactionTime;
            PreprocessingTime += other.PreprocessingTime;
            MainTime += other.MainTime;
            InitTime += other.InitTime;
            HeuristicTime += other.HeuristicTime;
            MainPhaseTime += other.MainPhaseTime;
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

        /// <summary>
        /// Prints one line per counter, 21 in all, each ending in \n on every platform. Indents of
        /// two, four or six spaces show which phase a time belongs to.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(string.Concat("Total time: ", TotalTime, "\n"));
            builder.Append(string.Concat("  Embedder time: ", EmbedderTime, "\n"));
            builder.Append(string.Concat("    Subgraph time: ", SubgraphTime, "\n"));
            builder.Append(string.Concat("    Routing time: ", RoutingTime, "\n"));
            builder.Append(string.Concat("    Rerouting time: ", ReroutingTime, "\n"));
            builder.Append(string.Concat("  Layout time: ", LayoutTime, "\n"));
            builder.Append(string.Concat("  Compaction time: ", CompactionTime, "\n"));
            builder.Append(string.Concat("    preprocessing: ", PreprocessingTime, "\n"));
            // Two lines use the label main: MainTime at four spaces and MainPhaseTime, nested
            // below it, at six.
            builder.Append(string.Concat("    main: ", MainTime, "\n"));
            builder.Append(string.Concat("      init: ", InitTime, "\n"));
            builder.Append(string.Concat("      heur: ", HeuristicTime, "\n"));
            builder.Append(string.Concat("      main: ", MainPhaseTime, "\n"));
            builder.Append(string.Concat("      post: ", PostTime, "\n"));
            builder.Append(string.Concat("    postprocessing: ", PostprocessingTime, "\n"));
            builder.Append(string.Concat("Crossings: ", Crossings, "\n"));
            builder.Append(string.Concat("Bends: ", Bends, "\n"));
            builder.Append(string.Concat("Total Edge Length: ", TotalEdgeLength, "\n"));
            builder.Append(string.Concat("Width: ", Width, "\n"));
            builder.Append(string.Concat("Height: ", Height, "\n"));
            builder.Append(string.Concat("NonSubgraphDirectedEdges: ", NonSubgraphDirectedEdges, "\n"));
            builder.Append(string.Concat("NonSubgraphUndirectedEdges: ", NonSubgraphUndirectedEdges, "\n"));
            return builder.ToString();
        }
    }
}
