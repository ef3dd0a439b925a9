/*
 * Takes the source's graph, passes it to JK, hands each cursor item to source.T, then finishes
 * with the last item; edges that KK gets with keep false are collected and returned by F.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class CMR : XP, KUR
	{

private XL reversedEdges;
private Graph graph;
public CMR():base()
{
reversedEdges = new XL();
graph = null;
}

public virtual void XK(RTR source)
{
graph = source.F();
JK(graph);
HBN.Z(0, "  Create reversed edges ...");
BL cursor = graph.FR();
cursor.KK();
// If the cursor starts empty, last stays default and still reaches source.V.
var last = cursor.Q ? cursor.ZK : default;
while (cursor.Q)
{
last = cursor.ZK;
source.T(cursor.ZK);
cursor.W();
}
source.L();
source.Z(source.V(last));
}

public virtual XL F()
{
return reversedEdges;
}

protected override void KK(RL edge, WM info, bool keep)
{
// Only unkept edges are recorded, both in reversedEdges and in info.L.
if (!keep)
{
reversedEdges.I(edge);
info.L.YK(edge);
}
}
	}
}
