namespace Algorithms.Statistics
    {
    internal sealed class LayoutStatistics
        {
        /// <summary>
        /// Each field mirrors one line of the report; its trailing comment is the exact label
        /// ToString prints, and the leading spaces of that label show nesting under the timing line
        /// above.
        /// </summary>
        public int TotalTime;		// "Total time: "
        public int EmbedderTime;		// "  Embedder time: "
        public int SubgraphTime;		// "    Subgraph time: "
        public int RoutingTime;		// "    Routing time: "
        public int ReroutingTime;		// "    Rerouting time: "
        public int LayoutTime;		// "  Layout time: "
        public int CompactionTime;		// "  Compaction time: "
        public int PreprocessingTime;		// "    preprocessing: "
        public int MainTime;		// "    main: "
        public int InitTime;		// "      init: "
        public int HeuristicTime;		// "      heur: "
        public int InnerMainTime;		// "      main: "
        public int PostTime;		// "      post: "
        public int PostprocessingTime;		// "    postprocessing: "
        public int Crossings;		// "Crossings: " 
        public int Bends;		// "Bends: " 
        public int TotalEdgeLength;		// "Total Edge Length: "
        public int Width;		// "Width: " 
        public int Height;		// "Height: " 
        public int NonSubgraphDirectedEdges;		// "NonSubgraphDirectedEdges: "
        public int NonSubgraphUndirectedEdges;		// "NonSubgraphUndirectedEdges: "

        /// <summary>
        /// Adds every counter of the other run into this one, so a single instance can total many
        /// runs; a null argument throws NullReferenceException before any field changes.
        /// </summary>
        public void Add(LayoutStatistics other)
            {
            // Sums use unchecked int arithmetic by default, so a total past int.MaxValue wraps to
            // a negative number instead of throwing.
            TotalTime += other.TotalTime;		// "Total time: "
            EmbedderTime += other.EmbedderTime;		// "  Embedder time: "
            SubgraphTime += other.SubgraphTime;		// "    Subgraph time: "
            RoutingTime += other.RoutingTime;		// "    Routing time: "
            ReroutingTime += other.ReroutingTime;		// "    Rerouting time: "
            LayoutTime += other.LayoutTime;		// "  Layout time: "
            CompactionTime += other.CompactionTime;		// "  Compaction time: "
            PreprocessingTime += other.PreprocessingTime;		// "    preprocessing: "
            MainTime += other.MainTime;		// "    main: "
            InitTime += other.InitTime;		// "      init: "
            HeuristicTime += other.HeuristicTime;		// "      heur: "
            InnerMainTime += other.InnerMainTime;		// "      main: "
            PostTime += other.PostTime;		// "      post: "
            PostprocessingTime += other.PostprocessingTime;		// "    postprocessing: "
            Crossings += other.Crossings;		// "Crossings: " 
            Bends += other.Bends;		// "Bends: " 
            TotalEdgeLength += other.TotalEdgeLength;		// "Total Edge Length: "
            // Width and Height are summed like the other counters, so after merging two runs of
            // width 300 and 200 the report shows 500, not the larger of the two.
            Width += other.Width;		// "Width: " 
            Height += other.Height;		// "Height: " 
            NonSubgraphDirectedEdges += other.NonSubgraphDirectedEdges;		// "NonSubgraphDirectedEdges: "
            NonSubgraphUndirectedEdges += other.NonSubgraphUndirectedEdges;		// "NonSubgraphUndirectedEdges: "
            }

        /// <summary>
        /// Prints one labelled line per field, ending each with "\n" rather than
        /// Environment.NewLine, so the output is the same on every platform.
        /// </summary>
        public override string ToString()
            {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Lines must stay in this order, since indentation only conveys nesting when a
            // sub-step follows its parent phase.
            builder.Append("Total time: " + TotalTime + "\n");		// "Total time: "
            builder.Append("  Embedder time: " + EmbedderTime + "\n");		// "  Embedder time: "
            builder.Append("    Subgraph time: " + SubgraphTime + "\n");		// "    Subgraph time: "
            builder.Append("    Routing time: " + RoutingTime + "\n");		// "    Routing time: "
            builder.Append("    Rerouting time: " + ReroutingTime + "\n");		// "    Rerouting time: "
            builder.Append("  Layout time: " + LayoutTime + "\n");		// "  Layout time: "
            builder.Append("  Compaction time: " + CompactionTime + "\n");		// "  Compaction time: "
            builder.Append("    preprocessing: " + PreprocessingTime + "\n");		// "    preprocessing: "
            builder.Append("    main: " + MainTime + "\n");		// "    main: "
            builder.Append("      init: " + InitTime + "\n");		// "      init: "
            builder.Append("      heur: " + HeuristicTime + "\n");		// "      heur: "
            // This "main" is indented deeper than the one above, which keeps the inner step under
            // the outer main phase apart from it.
            builder.Append("      main: " + InnerMainTime + "\n");		// "      main: "
            builder.Append("      post: " + PostTime + "\n");		// "      post: "
            builder.Append("    postprocessing: " + PostprocessingTime + "\n");		// "    postprocessing: "
            builder.Append("Crossings: " + Crossings + "\n"); 		// "Crossings: " 
            builder.Append("Bends: " + Bends + "\n"); 		// "Bends: " 
            builder.Append("Total Edge Length: " + TotalEdgeLength + "\n"); 		// "Total Edge Length: "
            builder.Append("Width: " + Width + "\n"); 		// "Width: " 
            builder.Append("Height: " + Height + "\n"); 		// "Height: " 
            builder.Append("NonSubgraphDirectedEdges: " + NonSubgraphDirectedEdges + "\n"); 		// "NonSubgraphDirectedEdges: "
            builder.Append("NonSubgraphUndirectedEdges: " + NonSubgraphUndirectedEdges + "\n"); 		// "NonSubgraphUndirectedEdges: "
            return builder.ToString();
            }
        }
    }
