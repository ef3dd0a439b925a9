/*
 * Inserts one new edge into the diagram by routing it. A generator object builds a routing graph
 * from the diagram and the insertion path, and a start node and an end node are joined to it at
 * levels taken from the edge's two ends. A shortest path is then computed from start to end. Path
 * edges that map back to a diagram edge form the returned set, which also goes, with two boundary
 * edges found around the edge's ends, to a builder. The maps stored by a and b stay null until
 * those setters run, and c hands them to the generator as they are.
 */
namespace l
{
/// <summary>
/// Implementation of the insertTractSetes step of the Tal/Ma algorithms.
/// It selects the next tractset between the upper and lower end
/// of the edge to be inserted and inserts it into the arcDiagram.
/// </summary>
internal sealed class nCH
{
private niK arcDiagram;
private nMK helper;
private DH startEnd;
private DH insPathEnd;
private Ds crossGraphIsContractedMap;
private Ds crossIsInInsertPath;
#region constructor 
/// <summary>
/// Constructor to insert tractsets.
/// </summary>
public nCH(niK diagram , nMK m, DH start, DH end)
{
crossGraphIsContractedMap = null;
crossIsInInsertPath = null;
arcDiagram =diagram;
helper = m;
startEnd = start;
insPathEnd = end;
}
#endregion
public void a(Ds map)
{
crossGraphIsContractedMap = map;
}
public void b(Ds map)
{
crossIsInInsertPath = map;
}
#region Methoden
/// <summary>
/// Gets a shortest path between two given edges in a routing graph. And translates
/// it into a set of edges and codirectional pathes.
/// Insertion of the new tractset into the arcdiagram.
/// </summary>
/// 
protected internal De c(Dp newEdge, De insPath, De edgesToSkip)
{
De insSet;
Dp prevEdgeInTractSet = null;
Dp rightEndOfProcessedPath = null;
DQ.j(this,0,"Create Routing graph: ");
nCg gen = new nCg(arcDiagram , helper);
gen.a(crossGraphIsContractedMap);
gen.b(crossIsInInsertPath);
gen.sl(newEdge,insPath);
zaldaNia.jalsaTro.Algorithms.Graph routingGraph = gen.k();
int lowerServerLevel = gen.a(newEdge.d);
// Worked example: if gen.a gives 2 for newEdge.d and 5 for newEdge.A, lowerServerLevel is 2 and
// upperServerLevel is 4.
int upperServerLevel = gen.a(newEdge.A)-1;
DH startNode = routingGraph.F();
gen.sl(startNode, nMK.R<object,object>("S",lowerServerLevel,909,923));
DH endNode = routingGraph.F();
gen.sl(endNode, nMK.R<object,object>("E",upperServerLevel,480,502));
Ds edgeMap = routingGraph.EM();
DQ.j(this,0,"Connect start and endnode: ");
Di stn = newEdge.d.WM();
while(stn.r)
{
nif snn = arcDiagram.Y(stn.T);
DX smn = gen.a(stn.T);
if(gen.TV(snn) <= lowerServerLevel && gen.TV(snn) + smn.i > lowerServerLevel)
{
int aPos = lowerServerLevel - gen.TV(snn);
Dp sn = routingGraph.U(startNode,(DH)smn.M(aPos));
gen.sl(sn,0.0);
// edgeMap records which diagram edge each connector stands for, so the first and last edges of the
// shortest path can be resolved to boundary edges afterwards.
edgeMap.U(sn,stn.T);
// At startEnd a second connector is added from the twin list, and prevEdgeInTractSet keeps the
// first connector so the helper update further down runs only when the path leaves through it.
if(newEdge.d==startEnd && gen.b(smn))
{
prevEdgeInTractSet = sn;
Dp twinSn = routingGraph.U(startNode,(DH)gen.a(smn).M(aPos));
gen.sl(twinSn,0.0);
edgeMap.U(twinSn,stn.T);
}
}
stn.e();
}
Di etn = newEdge.A.WM();
while(etn.r)
{
nif enn = arcDiagram.Y(etn.T);
DX emn = gen.a(etn.T);
// This is the same coverage test as on the start side, applied to upperServerLevel.
if(gen.TV(enn) <= upperServerLevel && gen.TV(enn) + emn.i > upperServerLevel)
{
int aidPos = upperServerLevel - gen.TV(enn);
Dp en = routingGraph.U((DH)emn.M(aidPos),endNode);
gen.sl(en,0.0);
edgeMap.U(en,etn.T);
if(newEdge.A==insPathEnd && gen.b(emn))
{
rightEndOfProcessedPath = en;
Dp twinEn = routingGraph.U((DH)gen.a(emn).M(aidPos),endNode);
gen.sl(twinEn,0.0);
edgeMap.U(twinEn,etn.T);
}
}
etn.e();
}
DQ.j(this,0,"Calculate shortest path: ");
De shortestPath = Tw.J(routingGraph, startNode , endNode, true , gen.c());
insSet = new De();
Di eid = shortestPath.u();
while(eid.r)
{
// Path edges for which gen.b yields null are skipped, so insSet keeps only the mapped edges, in
// path order.
Dp crossEdge = gen.b(eid.T);
if(crossEdge == null)
{
eid.e();
continue;
}
insSet.Add(crossEdge);
DQ.j(this,0,nMK.R<object,object>("Cross Edge: ", crossEdge ,522,540));
eid.e();
}
nCw tractSetBuilder = new nCw(arcDiagram);
Dp mappedEdge = (Dp)edgeMap.l(shortestPath.P());
// From the diagram edge behind the path's first connector, the iterator steps once, and the G
// counterpart of the edge it reaches becomes the left boundary.
Di aroundIt = newEdge.d.N(mappedEdge);
aroundIt.ne();
Dp leftEnd = arcDiagram.G(aroundIt.T);
mappedEdge = (Dp)edgeMap.l(shortestPath.m());
aroundIt = newEdge.A.N(mappedEdge);
aroundIt.ne();
Dp rightEnd = arcDiagram.G(aroundIt.T);
De tractSet = tractSetBuilder.na(insSet, leftEnd, rightEnd, newEdge);
routingGraph.nr(edgeMap);
// startEnd is updated only when the path starts at the remembered connector; the first tract-set
// edge is used directly if its d is startEnd, otherwise its G counterpart is used.
if(shortestPath.P() == prevEdgeInTractSet)
{
Dp firstEdge = tractSet.P();
if(firstEdge.d == startEnd)
	helper.P(startEnd, firstEdge);
else
	helper.P(startEnd, arcDiagram.G(firstEdge));
}
if(shortestPath.m() == rightEndOfProcessedPath)
{
Dp lastEdge = tractSet.m();
if(lastEdge.d == insPathEnd)
	helper.Ow(insPathEnd, lastEdge);
else
	helper.Ow(insPathEnd, arcDiagram.G(lastEdge));
}
((nfV)(arcDiagram)).F();
arcDiagram.d(arcDiagram.Y(helper.u(startEnd)));
gen.iD();
return insSet;
}
#endregion
}
}
