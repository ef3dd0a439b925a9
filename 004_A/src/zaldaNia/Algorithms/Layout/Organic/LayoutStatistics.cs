namespace zaldaNia.Algorithms.Layout.Organic {

    /// <summary>
    /// Performance statistics
    /// </summary>
    internal sealed class LayoutStatistics {

        /// <summary>
        /// Overall time for layout
        /// </summary>
        public int TotalTime;

        /// <summary>
        /// This and the other time fields with no summary of their own are printed as the nested
        /// entries in ToString.
        /// </summary>
        public int EmbedderTime;

        public int SubgraphTime;

        /// <summary>
        /// Time spent routing
        /// </summary>
        public int RoutingTime;

        /// <summary>
        /// Time spent rerouting
        /// </summary>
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

        /// <summary>
        /// Number of crossings
        /// </summary>
        public int Crossings;

        /// <summary>
        /// Number of bends
        /// </summary>
        public int Bends;

        /// <summary>
        /// Total length of edges
        /// </summary>
        public int TotalEdgeLength;

        /// <summary>
        /// Width
        /// </summary>
        public int Width;

        /// <summary>
        /// Height
        /// </summary>
        public int Height;

        /// <summary>
        /// Number of directed edges that were not part of a subgraph
        /// </summary>
        public int NonSubgraphDirectedEdges;

        /// <summary>
        /// Number of undirected edges that were not part of a subgraph
        /// </summary>
        public int NonSubgraphUndirectedEdges;

        /// <summary>
        /// Add the values of the argument
        /// </summary>
        /// <param name="stats">the other stats</param>
        public void Add(LayoutStatistics stats) {
            // Every field, Width and Height included, is summed, so after adding several runs each
            // field holds a total and no field is an average or a maximum. The sums use unchecked
            // int arithmetic, so a total that passes int.MaxValue wraps to a negative number. A
            // null argument throws NullReferenceException before any field has changed.
            this.TotalTime += stats.TotalTime;
            this.EmbedderTime += stats.EmbedderTime;
            this.SubgraphTime += stats.SubgraphTime;
            this.RoutingTime += stats.RoutingTime;
            this.ReroutingTime += stats.ReroutingTime;
            this.LayoutTime += stats.LayoutTime;
            this.CompactionTime += stats.CompactionTime;
            this.PreprocessingTime += stats.PreprocessingTime;
            this.CompactionMainTime += stats.CompactionMainTime;
            this.InitTime += stats.InitTime;
            this.HeuristicTime += stats.HeuristicTime;
            this.MainTime += stats.MainTime;
            this.PostTime += stats.PostTime;
            this.PostprocessingTime += stats.PostprocessingTime;
            // Bends is added before Crossings here, but ToString prints Crossings first, so the
            // order in this method is not the printed order.
            this.Bends += stats.Bends;
            this.Crossings += stats.Crossings;
            this.TotalEdgeLength += stats.TotalEdgeLength;
            this.Width += stats.Width;
            this.Height += stats.Height;
            this.NonSubgraphDirectedEdges += stats.NonSubgraphDirectedEdges;
            this.NonSubgraphUndirectedEdges += stats.NonSubgraphUndirectedEdges;
        }

        /// <summary>
        /// Prints the statistics in human readable format
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The indentation shows nesting: Embedder, Layout and Compaction times sit under Total
            // time, and init, heur, main and post sit under the compaction "main" figure. Nothing
            // checks that a child's time stays within its parent's.
            sb.Append("Total time: " + this.TotalTime + "\n");
            sb.Append("  Embedder time: " + this.EmbedderTime + "\n");
            sb.Append("    Subgraph time: " + this.SubgraphTime + "\n");
            sb.Append("    Routing time: " + this.RoutingTime + "\n");
            sb.Append("    Rerouting time: " + this.ReroutingTime + "\n");
            sb.Append("  Layout time: " + this.LayoutTime + "\n");
            sb.Append("  Compaction time: " + this.CompactionTime + "\n");
            sb.Append("    preprocessing: " + this.PreprocessingTime + "\n");
            // Both this line and the one for MainTime are labelled "main". The outer one prints
            // CompactionMainTime and the inner one prints MainTime, so only the indentation tells
            // them apart.
            sb.Append("    main: " + this.CompactionMainTime + "\n");
            sb.Append("      init: " + this.InitTime + "\n");
            sb.Append("      heur: " + this.HeuristicTime + "\n");
            sb.Append("      main: " + this.MainTime + "\n");
            sb.Append("      post: " + this.PostTime + "\n");
            sb.Append("    postprocessing: " + this.PostprocessingTime + "\n");

            sb.Append("Crossings: " + this.Crossings + "\n");
            sb.Append("Bends: " + this.Bends + "\n");
            sb.Append("Total Edge Length: " + this.TotalEdgeLength + "\n");
            sb.Append("Width: " + this.Width + "\n");
            sb.Append("Height: " + this.Height + "\n");

            sb.Append("NonSubgraphDirectedEdges: " + this.NonSubgraphDirectedEdges + "\n");
            sb.Append("NonSubgraphUndirectedEdges: " + this.NonSubgraphUndirectedEdges + "\n");

            return sb.ToString();
        }
    }

}
