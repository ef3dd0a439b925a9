/*
 * Runs the routing steps for one layout over the graph and hierarchy taken from a GUS. EE
 * snapshots the original edges, collects multi-edges, and picks an edge subset with SYS or JUS,
 * falling back to SYS when JUS leaves non-simple faces. It then runs PYS, TYS and an NYS tracer,
 * and VYS only when repeat is set and the last timer check fails. Finally, FUS adds the extra
 * edges, and the label size from NUE.TE is spread over the parts of each original edge.
 */
using System;
namespace A
{
internal class YHS : UHS
{
/// <summary>
/// These equal the two values CreateSubgraphAlgorithm accepts: 0 for SYS and 1 for JUS.
/// </summary>
public const int axo = 0;
public const int axp = 1;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private GYS hierarchy;
private AGS structure;
private GUS routingGraph;
private UBE additionalEdges;
private UBE selectedEdges;
private int algorithm;
private bool repeat;
private bool looping = true;
public YHS(GUS routingGraph, UBE additionalEdges)
{
this.S(routingGraph);
this.additionalEdges = additionalEdges;
}
public virtual void SE()
{
structure.LE();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual GUS T()
{
return routingGraph;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(GUS value)
{
routingGraph = value;
graph = routingGraph.T();
hierarchy = routingGraph.R();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void BE(AGS value)
{
structure = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual int R()
{
return algorithm;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(int value)
{
algorithm = value;
}
///
/// Initial value: true
/// 
[System.Runtime.CompilerServices.SpecialName]
public virtual bool L()
{
return looping;
}
///
/// Initial value: true
/// 
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(bool value)
{
looping = value;
}
///
/// Initial value: false.
/// 
[System.Runtime.CompilerServices.SpecialName]
public virtual bool K()
{
return repeat;
}
///
/// Initial value: false.
/// 
[System.Runtime.CompilerServices.SpecialName]
public virtual void P(bool value)
{
repeat = value;
}
/// <summary>
/// Keeps only groups with more than one edge; for example, groups of sizes 1, 3 and 2 yield the 5
/// edges of the last two.
/// </summary>
private UBE CollectMultiEdges()
{
UBE result = new UBE();
UBE[] groups = PEE.K(graph);
for (int i = 0; i < groups.Length; i++)
{
UBE nextlist = groups[i];
if (nextlist.Count > 1)
{
result.BS(nextlist);
}
}
return result;
}
public virtual void EE()
{
ABE[] originalEdges = structure.Q().AS();
routingGraph.S(structure);
QX timer = QX.EE(structure.Q());
timer.O();
UBE multiEdges = CollectMultiEdges();
timer.O();
DUS subgraph = CreateSubgraphAlgorithm();
subgraph.QE(routingGraph);
selectedEdges = subgraph.ME();
// RecheckFaces may set algorithm to 0, which then stays in effect for later EE calls on this
// instance.
if (algorithm == 1)
{
RecheckFaces(selectedEdges);
}
timer.O();
PYS.S(routingGraph);
timer.O();
TYS.S(routingGraph);
timer.O();
routingGraph.P();
timer.O();
NYS tracer = new NYS(routingGraph);
tracer.S(looping);
tracer.P(selectedEdges);
tracer.S();
// VYS runs only when repeat is set and this timer check returns false.
if (!timer.O() && repeat)
{
VYS multiEdgeHandler = new VYS(routingGraph);
multiEdgeHandler.L(multiEdges);
}
routingGraph.L();
FUS.S(routingGraph, additionalEdges);
for (int i = 0; i < originalEdges.Length; i++)
{
AssignLabelSizes(originalEdges[i], routingGraph.D(originalEdges[i]));
}
}
private UBE FilterEdges(UBE edges)
{
if (edges == null)
{
return null;
}
UBE newPart = new UBE();
YBE cursor = edges.DS();
while (cursor.O)
{
ABE v = cursor.PE;
if (!routingGraph.SE(v))
{
newPart.M((object)v);
}
cursor.G();
}
return newPart;
}
/// <summary>
/// Reads the NUE.TE map as an XBE and overwrites the sizes of parts that routingGraph.SE rejects,
/// without merging. With three parts, the first keeps T and has R set to 0, the middle has both set
/// to 0, and the last keeps R with T set to 0. The index counts only the kept parts.
/// </summary>
private void AssignLabelSizes(ABE edge, UBE parts)
{
XBE oldLabel = (XBE)graph.RE(NUE.TE);
SUE labelsize = (SUE)oldLabel.Q(edge);
UBE newPositions = FilterEdges(parts);
// Nothing is assigned when the edge has no size or the routing graph gives no parts for it.
if (labelsize == null || newPositions == null)
{
return;
}
YBE specificPositionsCursor = newPositions.DS();
int i = 0;
while (specificPositionsCursor.O)
{
SUE partSize = labelsize.F();
if (i > 0)
{
partSize.T = 0.0d;
}
if (i < newPositions.Count - 1)
{
partSize.R = 0.0d;
}
oldLabel.H(specificPositionsCursor.PE, partSize);
specificPositionsCursor.G();
i++;
}
}
private DUS CreateSubgraphAlgorithm()
{
switch (algorithm)
{
case 1:
return new JUS();
case 0:
return new SYS();
default:
throw new Exception("Bad subgraph algorithm!");
}
}
/// <summary>
/// If HHS reports simple faces, the JUS selection stays. Otherwise, edges that routingGraph.I
/// accepts are passed to ME, the selected edges are passed to OE, and the selection is rerun with
/// SYS.
/// </summary>
private void RecheckFaces(UBE edges)
{
routingGraph.P();
if (HHS.S(graph, hierarchy))
{
routingGraph.L();
return;
}
ABE[] allEdges = graph.AS();
for (int i = 0; i < allEdges.Length; i++)
{
ABE v = allEdges[i];
if (routingGraph.I(v))
{
graph.ME(v);
}
}
YBE ybe = selectedEdges.DS();
while (ybe.O)
{
graph.OE(ybe.PE);
ybe.G();
}
selectedEdges = null;
this.S(0);
DUS type = CreateSubgraphAlgorithm();
type.QE(routingGraph);
selectedEdges = type.ME();
}
}
}
