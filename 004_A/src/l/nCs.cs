namespace l
{
/// <summary>
/// Implementation of the revertRemovalOfExtraEdges step of the Tal/Ma Algorithms.
/// After the arcDiagram has been computed this algorithm restores the 
/// subgraph structures connected to extra nodes.
/// </summary>
/// 
internal sealed class nCs
{
/// <summary>
/// Helper structure to store the ends of subgraphs.
/// </summary>
internal sealed class AKY
{
private DH node;
private DH start;
private DH end;
internal AKY(DH n,DH aa,DH a)
{
node = n;
start = aa;
end = a;
}
public DH Node{get{return node;}}
public DH StartNode{get{return start;}}
public DH EndNode{get{return end;}}
}
private DC pathMap;
/// <summary>
/// Records of (node, start, end) collected by F and replayed in reverse order by S.
/// </summary>
private DB ends;
private nMK helper;
private Ds isContractedMap;
#region Konstruktoren
public nCs(DC pathes, nMK h, Ds graphIsContractedMap)
{
pathMap = pathes;
helper = h;
isContractedMap = graphIsContractedMap;
ends = new DB();
}
#endregion
#region Methoden
/// <summary>
/// Determines the subgraphs belonging to extra nodes. 
/// </summary>
public void F(niK me)
{
DD extraNodes = me.k().nO(nMj.cge);
DM ed = me.k().Eu();
while(ed.r)
{
DH n = ed.c;
if(pathMap.K(n))
{
Di nodeIterator = n.WM();
if(extraNodes.l(n) != null)
{
// Index 0 counts edges for which IH holds and index 1 counts the rest; exactly one on a side
// selects which helper edge marks the boundary.
int[] ho = CountEdgeSides(n,me);
bool contains = (ho[0]==1);
bool nodeIsExtra = (ho[1]==1);
Dp opposite = null;
if(nodeIsExtra)
	opposite = helper.a(n);
else if(contains)
	opposite = helper.u(n);
if(opposite!=null)
{
// Advances to the boundary edge, then walks once round the node until it comes back to that edge.
while(nodeIterator.r && nodeIterator.T!=opposite)
{
nodeIterator.nH();
}
DH endNode = opposite.A;
nodeIterator.nH();
while(nodeIterator.T!=opposite)
{
Dp edge = nodeIterator.T;
DH startNode = endNode;
// An edge matches when it lies on the same side that selected the boundary; each match closes one
// subgraph span from the previous end.
bool matches = me.IH(edge) ? nodeIsExtra : contains;
if(matches)
{
endNode = edge.A;
ends.Add(new AKY(n,startNode,endNode));
}
nodeIterator.nH();
}
}
}
}
ed.e();
}
}
/// <summary>
/// The nodes and edges not belonging to extranodes are embedded in the graph
/// again as well as its cutnodes (if there are any).
/// </summary>
public void S(niK me)
{
zaldaNia.jalsaTro.Algorithms.Graph g = me.k();
// Walks backwards so the most recently found subgraphs are restored first.
for(int q=ends.Count-1;q>=0;--q)
{
AKY subgraph = (AKY)ends.M(q);
DH aa = subgraph.StartNode;
DH end = subgraph.EndNode;
Dp direct = aa.I(end);
if(direct!=null)
{
isContractedMap.Q(direct,true);
continue;
}
Dp leftEdge = null;
Dp leftOpposite = null;
int p = 0;
bool containsLeftEnd = (CountEdgeSides(subgraph.Node,me)[0]==1);
Di it = aa.WM();
while(it.r)
{
Dp opp = it.T;
int kind = helper.a(opp);
if((kind==2 && containsLeftEnd) || (kind==1 && !containsLeftEnd))
{
leftEdge = opp;
// Steps back to read the neighbour of the matching edge in the cyclic order, then restores the
// position.
it.ne();
leftOpposite = me.G(it.T);
it.nH();
++p;
}
it.e();
}
Dp rightEdge = null;
Di trek = end.WM();
while(trek.r)
{
Dp opp = trek.T;
int kind = helper.a(opp);
if((kind==2 && containsLeftEnd) || (kind==1 && !containsLeftEnd))
{
rightEdge = opp;
++p;
}
trek.e();
}
if(rightEdge==null || leftEdge==null)
	continue;
nif rightPoint = me.Y(me.G(rightEdge));
nif leftPoint = me.Y(leftEdge);
// A contraction edge is added only when exactly one side edge was found at each end and both share
// the same point object.
if(p==2 && ReferenceEquals(leftPoint,rightPoint))
{
Dp contractEdge = g.U(aa,end);
isContractedMap.Q(contractEdge,true);
helper.Ow(contractEdge,0);
me.Tg(contractEdge);
me.E(leftPoint,contractEdge,leftOpposite,me.G(rightEdge));
}
}
}
/// <summary>
/// Checks if a subgraphs end is connected to the left part of an arcDiagram.
/// </summary>
private int[] CountEdgeSides(DH n, niK me)
{
int[] he = new int[2];
Di trek = n.WM();
while(trek.r)
{
if(me.IH(trek.T))
{
he[0]++;
}
else
{
he[1]++;
}
trek.e();
}
return he;
}
#endregion
}
}
