/*
 * Runs a query over the graph for every non-leaf face of an ehX built from the tree. K gathers the
 * edges that tL.F returns for each face into one list and also appends them to that face. G
 * instead reports whether tL.U holds for every face. Both follow the same order: faces.y and p,
 * faces.i before the visit, faces.j after it, then faces.F, and finally t releases the face data.
 */
using System;
namespace K {
internal sealed partial class ehO {
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private ehM tree;
private ehX faces;
private int mode;
public ehO(zaldaNia.jalsaTro.Algorithms.Graph graph,ehM tree)
{
this.graph=graph;
this.tree=tree;
faces=new ehX(this.graph,this.tree);
b=new BD();
}

public void t()
{
faces.t();
}

[System.Runtime.CompilerServices.SpecialName]
public BD g()
{
return b;
}

public static BD K(zaldaNia.jalsaTro.Algorithms.Graph graph,ehM tree)
{
ehO info=new ehO(graph,tree);
info.Collect();
info.t();
return info.g();
}

public static bool G(zaldaNia.jalsaTro.Algorithms.Graph graph,ehM tree)
{
ehO info=new ehO(graph,tree);
bool result=info.IsConnected();
info.t();
return result;
}

private void Collect()
{
// Mode 0 makes ConnectionVisitor take the tL.F branch; this class sets mode nowhere else.
mode=0;
Compute();
}

private void Compute()
{
// Clearing b first means the result holds only the edges found in this run.
b.Clear();
faces.y();
faces.p();
Traverse();
faces.F();
}

private void Traverse()
{
faces.i();
ehU.G(new ehO.ConnectionVisitor(this),faces);
faces.j();
}

private bool IsConnected()
{
faces.y();
faces.p();
faces.i();
ehO.ConnectivityCheck check=new ehO.ConnectivityCheck(this);
ehU.G(check,faces);
faces.j();
faces.F();
return check.connected;
}
private sealed class ConnectionVisitor : ehh {
internal ehS face;
private readonly ehO owner;
public void dA(ehF node)
{
face=(ehS)node;
if(face.iw())
{
return;
}
// The face's SS(graph) before the query and a(graph) after it bracket the graph call for that face
// alone.
face.SS(owner.graph);
BD edges;
if(owner.mode == 0)
{
edges=tL.F(owner.graph);
}
else if(owner.mode == 1)
{
edges=tL.K(owner.graph);
}
else
{
throw new System.Exception("Bad connection mode!");
}
Ba cursor=edges.F();
while(cursor.b)
{
// Each edge also joins the face's own list, so the face's a(graph) call just below covers it too.
owner.b.Add(cursor.t);
face.SS(cursor.t);
cursor.Q();
}
face.a(owner.graph);
}

internal ConnectionVisitor(ehO owner)
{
this.owner=owner;
}
}
private sealed class ConnectivityCheck : ehh {
internal ehS face;
private readonly ehO owner;
public void dA(ehF node)
{
face=(ehS)node;
if(face.iw())
{
return;
}
face.SS(owner.graph);
// One failing face sets connected to false and nothing sets it back, so the result is true only if
// every non-leaf face passes, and also true when no such face exists.
if(!tL.U(owner.graph))
{
connected=false;
}
face.a(owner.graph);
}

internal bool connected=true;
internal ConnectivityCheck(ehO owner)
{
this.owner=owner;
}
}
}
}
