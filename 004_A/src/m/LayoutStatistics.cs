/*
 * Holds integer timing counts and layout measures (crossings, bends, edge length, size and edge
 * counts) for a layout run. Add sums another record into this one field by field, so one instance
 * can hold totals over several runs. ToString renders every field as a multi-line text report.
 */
namespace m
{
internal sealed class LayoutStatistics
{
/// <summary>
/// Every field starts at zero. The units of the time fields are not fixed by this class.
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
/// Adds each field of other into this instance, Width and Height included, so merging widths 10 and
/// 20 gives 30, not the larger one. other itself is left unchanged, and a null other throws
/// NullReferenceException. In an unchecked context, sums beyond int.MaxValue wrap to negative.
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
// Leading spaces in a label indent that line under the nearest less-indented line above, so
// "main:" appears at two depths: once for CompactionMainTime and once for MainTime.
System.Text.StringBuilder builder = new System.Text.StringBuilder();
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("Total time: ", TotalTime, "\n", 458, 482), 103, 'B');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("  Embedder time: ", EmbedderTime, "\n", 737, 713), 35, '\u0006');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("    Subgraph time: ", SubgraphTime, "\n", 517, 557), 335, 'Ū');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("    Routing time: ", RoutingTime, "\n", 661, 701), 1020, 'ϙ');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("    Rerouting time: ", ReroutingTime, "\n", 396, 420), 793, '̼');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("  Layout time: ", LayoutTime, "\n", 5, 45), 28, '9');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("  Compaction time: ", CompactionTime, "\n", 780, 804), 213, 'ð');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("    preprocessing: ", PreprocessingTime, "\n", 275, 315), 485, 'ǀ');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("    main: ", CompactionMainTime, "\n", 33, 9), 184, '\u009D');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("      init: ", InitTime, "\n", 651, 675), 774, '\u0323');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("      heur: ", HeuristicTime, "\n", 901, 941), 265, 'Ĭ');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("      main: ", MainTime, "\n", 240, 216), 1015, 'ϒ');
Wp.NN.q(builder, eLf.RcF.D<object, object, object>("      post: ", PostTime, "\n", 713, 737), 735, '\u02FA');
// From here on, each line is built by concatenating the label, the value and a newline, then
// appended directly.
builder.Append("    postprocessing: " + PostprocessingTime + "\n");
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
