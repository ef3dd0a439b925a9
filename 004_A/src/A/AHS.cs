/*
 * Runs a layout over an FZE graph in TK and returns the graph's registered data keys to how it
 * found them. It snapshots the nodes and edges, then builds an edge-to-size map and an
 * edge-to-sorted-labels map. It builds a hierarchy if none was supplied, enlarges some nodes to a
 * minimum size, and wraps the graph and hierarchy in a GUS routing graph. Edges nested inside an
 * endpoint's group are split through a dummy node, and face edges from HHS are added. An MGS
 * layouter is then configured with YHS, YYS, KHS and CHS stages built from this object's settings
 * and run. The getter/setter pairs only hold those settings.
 */
using System;
using System.Collections;
namespace A
{
internal class AHS : NO
{
/// <summary>
/// hierarchy, routingGraph, layoutGraph, edges and nodes hold values only during TK, which nulls
/// them at its end. A hierarchy given through S(GYS) is therefore used for one run only; the next
/// run builds its own with WYS.S.
/// </summary>
private GYS hierarchy;
private GUS routingGraph;
private FZE layoutGraph;
private int spacing;
private UBE edges;
private VSE nodes;
private SUE defaultLabelSize;
private bool compactionFlag;
private bool placerFlag;
/// <summary>
/// Handed to YHS, whose EE accepts only 0 (SYS) or 1 (JUS) and throws for any other value.
/// </summary>
private int subgraphAlgorithm = 1;
private bool looping = true;
private bool repeat = true;
private bool fastMode = true;
public AHS()
{
hierarchy = null;
EF = false;
SF = false;
JK = new EZC();
PK = true;
defaultLabelSize = new SUE();
// The int overload sets spacing, so a new instance starts with spacing 25.
P(25);
}
[System.Runtime.CompilerServices.SpecialName]
public virtual bool P()
{
return placerFlag;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void P(bool value)
{
placerFlag = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual bool I()
{
return fastMode;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void R(bool value)
{
fastMode = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual bool R()
{
return compactionFlag;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void L(bool value)
{
compactionFlag = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(GYS value)
{
hierarchy = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual SUE K()
{
return defaultLabelSize;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(SUE value)
{
defaultLabelSize = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual int T()
{
return spacing;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void P(int value)
{
spacing = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual int Z()
{
return subgraphAlgorithm;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(int value)
{
subgraphAlgorithm = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual bool L()
{
return looping;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(bool value)
{
looping = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual bool F()
{
return repeat;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void T(bool value)
{
repeat = value;
}
public override bool LK(FZE graph)
{
return true;
}
public override void TK(FZE graph)
{
layoutGraph = graph;
nodes = new VSE();
edges = new UBE();
nodes.D((JU)layoutGraph.IS());
edges.D((JU)layoutGraph.ZS());
// The existing NUE.TE provider is kept so it can be put back after the run, because the key is
// replaced with labelSizes below.
OBE oldLabelSizes = layoutGraph.RE(NUE.TE);
XBE labelSizes = TJC.R();
YBE edgeCursor = layoutGraph.ZS();
// Each edge gets the result of F() on its size. That size comes from the NUE.TE provider when it
// has a value for the edge, otherwise from defaultLabelSize, so every edge gets an entry unless
// defaultLabelSize is null.
while (edgeCursor.O)
{
ABE edge = edgeCursor.PE;
SUE size = GetLabelSize(edge);
if (size != null)
{
labelSizes.H(edge, size.F());
}
edgeCursor.G();
}
layoutGraph.LC(NUE.TE, labelSizes);
XBE edgeLabels = layoutGraph.BC();
OBE labelProvider = layoutGraph.RE(JDE.S);
if (labelProvider != null)
{
YBE labelCursor = graph.ZS();
while (labelCursor.O)
{
ABE labeledEdge = labelCursor.PE;
ZDE[] labels = (ZDE[])labelProvider.Q(labeledEdge);
if (labels != null)
{
// Labels are sorted by VHS rank, so each edge's list runs first-ranked, then middle, then last
// before DistributeLabels splits it.
IES sortedLabels = ToList(labels);
TLE.Z((DBE)sortedLabels, new AHS.VHS());
edgeLabels.H(labeledEdge, sortedLabels);
}
labelCursor.G();
}
}
if (hierarchy == null)
{
hierarchy = WYS.S(layoutGraph);
}
OBE nodeSizes = layoutGraph.RE(GIC.R);
if (nodeSizes != null)
{
OIC groupInfo = new OIC(layoutGraph);
REE nodeCursor = layoutGraph.IS();
while (nodeCursor.O)
{
KSE node = nodeCursor.RE;
XYS element = hierarchy.S(node);
// Only nodes with a hierarchy element whose F() holds and that groupInfo.D accepts are resized,
// each dimension taking the larger value. For example, current 30x20 with minimum 50x10 gives
// 50x20.
if (element != null && element.F() && groupInfo.D(node))
{
LY minimumSize = (LY)nodeSizes.Q(node);
LY currentSize = layoutGraph.NN(node);
if (minimumSize != null)
{
layoutGraph.TN(node, Math.Max(currentSize.S, minimumSize.S), Math.Max(currentSize.P, minimumSize.P));
}
}
nodeCursor.G();
}
groupInfo.W();
}
// The routing graph must exist before SplitNestedEdges, which registers split parts with
// routingGraph.P. Face edges are computed only after splitting, so they see the dummy nodes.
routingGraph = new GUS(layoutGraph, hierarchy);
YBE routingCursor = routingGraph.T().ZS();
while (routingCursor.O)
{
routingGraph.BE(routingCursor.PE);
routingCursor.G();
}
SplitNestedEdges(edgeLabels, labelSizes);
UBE faceEdges = HHS.L(routingGraph.T(), routingGraph.R());
YBE faceCursor = faceEdges.DS();
while (faceCursor.O)
{
routingGraph.NE(faceCursor.PE);
faceCursor.G();
}
FUS.S(routingGraph, edgeLabels, labelSizes);
MGS layouter = new MGS();
layouter.S(spacing);
layouter.S(defaultLabelSize);
layouter.PK = false;
layouter.L(P());
layouter.S(routingGraph);
YHS tracer = new YHS(routingGraph, edges);
tracer.S(subgraphAlgorithm);
tracer.P(repeat);
tracer.S(looping);
layouter.S((UHS)tracer);
layouter.EF = false;
YYS placer = new YYS(routingGraph, edges);
layouter.S((MYS)placer);
KHS router = new KHS();
router.L(compactionFlag);
router.S(hierarchy);
router.S(routingGraph);
layouter.S((NHS)router);
CHS stage = new CHS();
// Fast mode passes 1 to the CHS stage; otherwise 3.
stage.S(fastMode ? 1 : 3);
layoutGraph.LC(EHS.awb, TDC.L((object)5));
layouter.S((BHS)stage);
layouter.K(layoutGraph.RE(JDE.P) != null);
layouter.S(layoutGraph.RE(JDE.S) != null);
layouter.S((NUS)new TUS(edgeLabels));
layouter.T(false);
layouter.R(true);
layouter.GK = false;
// After the layout, S() runs with the routing graph still alive, since it reads the split parts
// through routingGraph.FE. The routing graph is released with V() before IHE runs.
layouter.PF(layoutGraph);
this.S();
routingGraph.V();
new IHE().PF(layoutGraph);
// If no NUE.TE provider existed before, the key is cleared with TC; otherwise the saved provider
// is put back.
if (oldLabelSizes == null)
{
layoutGraph.TC(NUE.TE);
}
else
{
layoutGraph.LC(NUE.TE, oldLabelSizes);
}
layoutGraph.TC(EHS.awb);
// edgeLabels is handed to SC only when no JDE.S provider was registered.
if (labelProvider == null)
{
layoutGraph.SC(edgeLabels);
}
hierarchy = null;
routingGraph = null;
layoutGraph = null;
edges = null;
nodes = null;
}
private static IES ToList(object[] items)
{
IES list = new IES(items.Length);
for (int i = 0; i < items.Length; i++)
{
list.M(items[i]);
}
return list;
}
/// <summary>
/// For each snapshot edge that the routing graph split into parts, calls layoutGraph.QE with G of
/// parts.JS(). Edges without parts are skipped.
/// </summary>
internal virtual void S()
{
YBE edgeCursor = edges.DS();
while (edgeCursor.O)
{
ABE edge = edgeCursor.PE;
UBE parts = routingGraph.FE(edge);
if (parts != null)
{
layoutGraph.QE(parts.JS().G);
}
edgeCursor.G();
}
}
/// <summary>
/// Splits each non-loop edge where one endpoint's hierarchy element is the common element of both.
/// For example, an edge from group element g to a node inside g gets a 0x0 dummy node placed under
/// g's parent. The edge becomes source→dummy→target, and the original is passed to YE after its
/// labels and sizes move to the two parts. Self-loops are skipped. No split happens when neither
/// endpoint is the common element or when that element's T() is null.
/// </summary>
private void SplitNestedEdges(XBE labels, XBE sizes)
{
YBE edgeCursor = layoutGraph.ZS();
edgeCursor.EE();
while (edgeCursor.O)
{
ABE edge = edgeCursor.PE;
if (edge.O != edge.G)
{
BOS source = hierarchy.S(edge.O);
BOS target = hierarchy.S(edge.G);
BOS common = (BOS)SOS.T((IHS)source, (IHS)target);
BOS parent = null;
if (common == source)
{
parent = (BOS)source.T();
}
else if (common == target)
{
parent = (BOS)target.T();
}
if (parent != null)
{
KSE dummy = layoutGraph.IE();
layoutGraph.TN(dummy, 0d, 0d);
BOS dummyElement = hierarchy.S(parent, dummy);
parent.S((XYS)dummyElement);
ABE first = layoutGraph.ZE(edge.O, dummy);
ABE second = layoutGraph.ZE(dummy, edge.G);
UBE parts = new UBE();
parts.I(first);
parts.I(second);
// Always called with reversed false here: labels whose position has NE or PE go to the first part,
// all others to the second.
DistributeLabels(edge, parts, labels, false);
DistributeLabelSize(edge, parts, sizes);
routingGraph.P(edge, parts);
layoutGraph.YE(edge);
}
}
edgeCursor.W();
}
}
/// <summary>
/// Returns without touching the map when the edge has no label list or get_G() holds on it.
/// Otherwise both parts always receive a list, possibly an empty one.
/// </summary>
private void DistributeLabels(ABE edge, UBE parts, XBE labels, bool reversed)
{
IES edgeLabels = (IES)labels.Q(edge);
if (edgeLabels == null || edgeLabels.get_G())
{
return;
}
IES firstLabels = new IES();
IES secondLabels = new IES();
HG labelIterator = edgeLabels.HE();
while (labelIterator.I)
{
// In the reversed branch the test changes to PE or LE, and matching labels go to the second part
// instead.
ZDE label = (ZDE)labelIterator.Z();
AHE position = label.Q;
if (!reversed)
{
if (position.NE || position.PE)
{
firstLabels.M(label);
}
else
{
secondLabels.M(label);
}
}
else
{
if (position.PE || position.LE)
{
secondLabels.M(label);
}
else
{
firstLabels.M(label);
}
}
}
labels.H(parts.JS(), firstLabels);
labels.H(parts.HS(), secondLabels);
}
/// <summary>
/// Returns the shared defaultLabelSize instance, not a copy, when the provider is missing or has no
/// value for the edge.
/// </summary>
private SUE GetLabelSize(ABE edge)
{
OBE provider = layoutGraph.RE(NUE.TE);
if (provider != null && provider.Q(edge) != null)
{
return (SUE)provider.Q(edge);
}
return defaultLabelSize;
}
/// <summary>
/// Each part without a size gets F() of the edge's size with its inner ends zeroed. With two parts,
/// the first keeps T and has R set to 0, while the second has T set to 0 and keeps R. Returns at
/// once when the edge has no size.
/// </summary>
private void DistributeLabelSize(ABE edge, UBE parts, XBE sizes)
{
SUE size = (SUE)sizes.Q(edge);
if (size == null)
{
return;
}
int index = 0;
YBE partCursor = parts.DS();
while (partCursor.O)
{
ABE part = partCursor.PE;
SUE partSize = (SUE)sizes.Q(part);
if (partSize == null)
{
partSize = size.F();
if (index > 0)
{
partSize.T = 0d;
}
if (index < parts.Count - 1)
{
partSize.R = 0d;
}
sizes.H(part, partSize);
}
else
{
// A part that already has a size is merged by maximum: K always, T only on the first part, R only
// on the last.
partSize.K = Math.Max(partSize.K, size.K);
if (index == 0)
{
partSize.T = Math.Max(partSize.T, size.T);
}
if (index == parts.Count - 1)
{
partSize.R = Math.Max(partSize.R, size.R);
}
}
partCursor.G();
index++;
}
}
/// <summary>
/// Both print helpers write to standard output: P lists each node with its out-edges, S lists each
/// face of the structure.
/// </summary>
protected virtual void P(EYS structure)
{
REE nodeCursor = structure.Q().IS();
while (nodeCursor.O)
{
KSE node = nodeCursor.RE;
Console.Out.WriteLine("\nNode [" + node + "]: ");
Console.Out.WriteLine("Outedges: ");
YBE edgeCursor = node.JE();
while (edgeCursor.O)
{
Console.Out.WriteLine("\t" + edgeCursor.PE);
edgeCursor.G();
}
nodeCursor.G();
}
}
protected virtual void S(EYS structure)
{
Console.Out.WriteLine("\nFaces: \n------");
QSC faceCursor = structure.J();
while (faceCursor.O)
{
Console.Out.WriteLine(faceCursor.FE());
faceCursor.G();
}
}
/// <summary>
/// Orders labels by position rank, with NE first (0), PE middle (1) and all others last (2).
/// </summary>
internal class VHS : IComparer
{
private const int First = 0;
private const int Middle = 1;
private const int Last = 2;
public VHS()
{
}
public virtual int Compare(object o1, object o2)
{
ZDE first = (ZDE)o1;
ZDE second = (ZDE)o2;
AHE firstPosition = first.Q;
AHE secondPosition = second.Q;
int firstRank = Rank(firstPosition);
int secondRank = Rank(secondPosition);
if (firstRank < secondRank)
{
return -1;
}
if (firstRank > secondRank)
{
return 1;
}
// Equal ranks compare as 0, so labels with the same rank keep whatever relative order TLE.Z leaves
// them in.
return 0;
}
private int Rank(AHE position)
{
// PE is tested before NE, so a position with both ranks as middle.
if (position.PE)
{
return Middle;
}
if (position.NE)
{
return First;
}
return Last;
}
}
}
}
