/*
 * V builds an eFS router, gets its XL cost for an edge, and reports whether that cost is at most
 * the edge's number of qd parts. q runs a non-merging ehZ over one edge. Route takes its targets
 * from rI when context.SN holds for the edge's target y, and from XY otherwise. Discard calls
 * graph.i or graph.hL depending on SN.
 */
namespace K {
internal sealed partial class ehZ {
private ehg context;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private ehM tree;
private eFS router;
private BM edge;
private BM sourceEdge;
private BM targetEdge;
private bool merging=true;
public ehZ(ehg context)
{
this.context=context;
graph=this.context.d();
tree=this.context.e();
}

public void y()
{
// Without a router, y does nothing.
if(router != null)
{
router.XS();
}
}

[System.Runtime.CompilerServices.SpecialName]
public bool b()
{
return merging;
}

[System.Runtime.CompilerServices.SpecialName]
public void a(bool value)
{
merging=value;
}

public static void q(ehg context,BM edge)
{
ehZ merger=new ehZ(context);
merger.merging=false;
merger.n(new BD(edge));
merger.y();
}

public static bool V(ehg context,BM edge)
{
BD path=new BD();
BD parts=context.qd(edge);
ehZ merger=new ehZ(context);
merger.router=new eFS(context);
merger.merging=false;
double cost=merger.router.XL(edge,path);
merger.y();
// Equal cost counts as acceptable: a cost of 3 against 3 parts returns true, and a cost of 4
// returns false.
if(cost > parts.w)
{
return false;
}
return true;
}

private void Route(eCZ start,BM edge)
{
eCZ[] targets;
BW target=edge.y;
if(context.SN(target))
{
targets=context.rI(start,edge,target);
}
else
{
targets=context.XY(start,edge);
}
router.XL(start,targets);
}

private void Discard(BM edge)
{
if(context.SN(edge))
{
graph.i(edge);
}
else
{
graph.hL(edge);
}
}
}
}
