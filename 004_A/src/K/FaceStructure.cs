/*
 * ehX acts as the factory that gives every tree entry its own ehS face, and it applies graph
 * operations to those faces. i calls a(graph) on each non-leaf face and j calls SS(graph); F(ehQ)
 * and SE(ehQ) do the same for one entry. F() calls hk on each cas edge's copy from edgeCopies and
 * i on the edge itself. t returns the face map to the tree and passes edgeCopies to graph.UA, so
 * it comes last.
 */
namespace K {
internal sealed partial class ehX : eFF, eha {
protected zaldaNia.jalsaTro.Algorithms.Graph graph;
protected ehM tree;
protected ehJ faceData;
private BU edgeCopies;
public ehX(zaldaNia.jalsaTro.Algorithms.Graph graph,ehM tree)
{
this.graph=graph;
this.tree=tree;
faceData=this.tree.H();
cas=new BD();
edgeCopies=this.graph.vj();
// Registering this object as the factory here gives every tree entry an ehS before any other
// method runs.
G();
}

public void G()
{
faceData.Sd((eFF)this);
}

public void t()
{
tree.a(faceData);
graph.UA(edgeCopies);
}

[System.Runtime.CompilerServices.SpecialName]
public object gx()
{
return new ehS();
}

[System.Runtime.CompilerServices.SpecialName]
public ehF gy()
{
return faceData.gy();
}

public void F(ehQ entry)
{
ehS face=(ehS)faceData.Sd((ehp)entry);
face.a(graph);
}

public void SE(ehQ entry)
{
ehS face=(ehS)faceData.Sd((ehp)entry);
face.SS(graph);
}

public void i()
{
ehU.G(new ehX.etU(this),faceData);
}

public void j()
{
ehU.G(new ehX.eta(this),faceData);
}

public void F()
{
Ba cursor=cas.F();
while(cursor.b)
{
BM edge=cursor.t;
graph.hk((BM)edgeCopies.H(edge));
graph.i(edge);
cursor.Q();
}
}

[System.Runtime.CompilerServices.SpecialName]
public BD g()
{
return cas;
}

public BM SE(BM edge)
{
return (BM)edgeCopies.H(edge);
}

public sealed class etU : ehh {
private readonly ehX owner;
public void dA(ehF node)
{
if(node.iw())
{
return;
}
ehS face=(ehS)node;
face.a(owner.graph);
}

internal etU(ehX owner)
{
this.owner=owner;
}
}

public sealed class eta : ehh {
private readonly ehX owner;
public void dA(ehF node)
{
if(node.iw())
{
return;
}
ehS face=(ehS)node;
face.SS(owner.graph);
}

internal eta(ehX owner)
{
this.owner=owner;
}
}
}
}
