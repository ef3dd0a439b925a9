/*
 * Holds integer counters for the timings and layout measures of a planarization run. Add sums
 * another instance into this one, so a fresh instance, with every field at zero, can total several
 * runs. ToString renders the counters as an indented report. A separate generic helper stores a
 * license key on a LicenseContext when two key values pass a check.
 */
namespace y.layout.planar {
  using System;
  using System.ComponentModel;
  using System.Text;

internal sealed class PlanarizationStatistics {

    /// <summary>
    /// Each counter is a plain int that starts at zero; nothing in this class fixes the unit of the
    /// time values.
    /// </summary>
    public int TotalTime, EmbedderTime, SubgraphTime, RoutingTime, ReroutingTime, LayoutTime, CompactionTime, PreprocessingTime, MainTime, InitTime, HeuristicTime, InnerMainTime, PostTime, PostprocessingTime, Crossings, Bends, TotalEdgeLength, Width, Height, NonSubgraphDirectedEdges, NonSubgraphUndirectedEdges;
    
    /// <summary>
    /// Adds each field of a into the same field of this instance in place and leaves a unchanged.
    /// For example, Crossings 3 plus a.Crossings 4 gives 7. A null a throws on the first field
    /// access.
    /// </summary>
    public void Add(PlanarizationStatistics a) {
        TotalTime += a.TotalTime;
        EmbedderTime += a.EmbedderTime;
        SubgraphTime += a.SubgraphTime;
        RoutingTime += a.RoutingTime;
        ReroutingTime += a.ReroutingTime;
        LayoutTime += a.LayoutTime;
        CompactionTime += a.CompactionTime;
        PreprocessingTime += a.PreprocessingTime;
        MainTime += a.MainTime;
        InitTime += a.InitTime;
        HeuristicTime += a.HeuristicTime;
        InnerMainTime += a.InnerMainTime;
        PostTime += a.PostTime;
        PostprocessingTime += a.PostprocessingTime;
        
        Crossings += a.Crossings;
        Bends += a.Bends;
        TotalEdgeLength += a.TotalEdgeLength;
        Width += a.Width;
        Height += a.Height;
        
        NonSubgraphDirectedEdges += a.NonSubgraphDirectedEdges;
        NonSubgraphUndirectedEdges += a.NonSubgraphUndirectedEdges;
    }
    
    /// <summary>
    /// Writes one line per field, each ending in "\n". The leading spaces show nesting: Subgraph,
    /// Routing and Rerouting sit under Embedder time. The two "main:" lines are MainTime and
    /// InnerMainTime, told apart only by their indent.
    /// </summary>
    public override string ToString() {
        StringBuilder a = new StringBuilder();
        a.Append(string.Concat("Total time: ", TotalTime, "\n"));
        a.Append(string.Concat("  Embedder time: ", EmbedderTime, "\n"));
        a.Append(string.Concat("    Subgraph time: ", SubgraphTime, "\n"));
        a.Append(string.Concat("    Routing time: ", RoutingTime, "\n"));
        a.Append(string.Concat("    Rerouting time: ", ReroutingTime, "\n"));
        a.Append(string.Concat("  Layout time: ", LayoutTime, "\n"));
        a.Append(string.Concat("  Compaction time: ", CompactionTime, "\n"));
        a.Append(string.Concat("    preprocessing: ", PreprocessingTime, "\n"));
        a.Append(string.Concat("    main: ", MainTime, "\n"));
        a.Append(string.Concat("      init: ", InitTime, "\n"));
        a.Append(string.Concat("      heur: ", HeuristicTime, "\n"));
        a.Append(string.Concat("      main: ", InnerMainTime, "\n"));
        a.Append(string.Concat("      post: ", PostTime, "\n"));
        a.Append(string.Concat("    postprocessing: ", PostprocessingTime, "\n"));
        a.Append(string.Concat("Crossings: ", Crossings, "\n"));
        a.Append(string.Concat("Bends: ", Bends, "\n"));
        a.Append(string.Concat("Total Edge Length: ", TotalEdgeLength, "\n"));
        a.Append(string.Concat("Width: ", Width, "\n"));
        a.Append(string.Concat("Height: ", Height, "\n"));
        a.Append(string.Concat("NonSubgraphDirectedEdges: ", NonSubgraphDirectedEdges, "\n"));
        a.Append(string.Concat("NonSubgraphUndirectedEdges: ", NonSubgraphUndirectedEdges, "\n"));
        return a.ToString();
    }

    /// <summary>
    /// Sets the saved key for type only when key1 XOR key0, minus 55, is zero; otherwise it does
    /// nothing. key is cast through object to string, so a non-string key throws
    /// InvalidCastException and a null key passes through as null.
    /// </summary>
    internal static void ApplyLicenseKey<T0,T1,T2>(T2 context, T1 type, T0 key, short key0, char key1) where T0:class where T1:Type where T2:LicenseContext {
        if ((key1 ^ key0) - 55 == 0)
            context.SetSavedLicenseKey(type, (string)(object)key);
    }
}
}
