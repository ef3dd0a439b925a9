/*
 * Holds timing figures and layout-quality counts as plain integer fields. Add accumulates one
 * instance into another field by field, and ToString renders the values as an indented text report
 * whose label nesting shows which timing sits under which.
 */
using System.Text;

namespace LayoutMetrics
{
    /// <summary>
    /// A mutable record with public fields and no validation; a new instance starts with every
    /// figure at zero, so it can serve as an empty accumulator for Add.
    /// </summary>
    internal sealed class LayoutStatistics
    {
        public int TotalTime;                   //total time
        /// <summary>
        /// In the report this sits one level under TotalTime, and SubgraphTime, RoutingTime and
        /// ReroutingTime are printed one level under it.
        /// </summary>
        public int EmbedderTime;                //embedder time
        public int SubgraphTime;                //subgraph time
        public int RoutingTime;                 //routing time
        public int ReroutingTime;               //rerouting time
        public int LayoutTime;                  //layout time
        public int CompactionTime;              //compaction time
        public int PreprocessingTime;           //preprocessing
        public int MainTime;                    //main
        public int InitTime;                    //init
        public int HeuristicTime;               //heur
        /// <summary>
        /// Shares the "main" label with MainTime but is a separate figure, printed as a sub-entry
        /// of MainTime next to InitTime, HeuristicTime and PostTime.
        /// </summary>
        public int MainInnerTime;               //main
        public int PostTime;                    //post
        public int PostprocessingTime;          //postprocessing
        public int Crossings;                   //crossings
        public int Bends;                       //bends
        public int TotalEdgeLength;             //total edge length
        public int Width;                       //width
        public int Height;                      //height
        public int NonSubgraphDirectedEdges;    //non-subgraph directed edges
        public int NonSubgraphUndirectedEdges;  //non-subgraph undirected edges

        /// <summary>
        /// Adds all 21 fields of other into this instance, Width and Height included, so adding
        /// runs with Width 10 and 15 to a zeroed instance leaves 25. Other is only read. A null
        /// other throws NullReferenceException, and in the default unchecked context a sum past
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
            PreprocessingTime += other.PreprocessingTime;
            MainTime += other.MainTime;
            InitTime += other.InitTime;
            HeuristicTime += other.HeuristicTime;
            MainInnerTime += other.MainInnerTime;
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
        /// Emits one "Label: value" line per field in declaration order, each ending in "\n" on
        /// every platform, so the text ends with a newline. Indentation grows by two spaces per
        /// nesting level.
        /// </summary>
        public override string ToString()
        {
            var b = new StringBuilder();
            b.Append("Total time: " + TotalTime + "\n");
            b.Append("  Embedder time: " + EmbedderTime + "\n");
            b.Append("    Subgraph time: " + SubgraphTime + "\n");
            b.Append("    Routing time: " + RoutingTime + "\n");
            b.Append("    Rerouting time: " + ReroutingTime + "\n");
            b.Append("  Layout time: " + LayoutTime + "\n");
            b.Append("  Compaction time: " + CompactionTime + "\n");
            b.Append("    preprocessing: " + PreprocessingTime + "\n");
            b.Append("    main: " + MainTime + "\n");
            b.Append("      init: " + InitTime + "\n");
            b.Append("      heur: " + HeuristicTime + "\n");
            b.Append("      main: " + MainInnerTime + "\n");
            b.Append("      post: " + PostTime + "\n");
            b.Append("    postprocessing: " + PostprocessingTime + "\n");
            b.Append("Crossings: " + Crossings + "\n");
            b.Append("Bends: " + Bends + "\n");
            b.Append("Total Edge Length: " + TotalEdgeLength + "\n");
            b.Append("Width: " + Width + "\n");
            b.Append("Height: " + Height + "\n");
            b.Append("NonSubgraphDirectedEdges: " + NonSubgraphDirectedEdges + "\n");
            b.Append("NonSubgraphUndirectedEdges: " + NonSubgraphUndirectedEdges + "\n");
            return b.ToString();
        }
    }

}
