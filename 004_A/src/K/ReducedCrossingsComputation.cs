/*
 * Sorts an edge list with CrossingComparer, then visits each edge. An edge qualifies when
 * context.Sc is false, Sg is at least 1 and qd gives a non-null part list. If ehZ.V accepts it,
 * the parts go one by one to @or and the edge to ehZ.q.
 */
namespace K {
internal sealed partial class eFI {
private ehg context;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private ehM tree;
private BM current;
public eFI(ehg context)
{
current=null;
this.context=context;
graph=this.context.d();
tree=this.context.e();
}

public void oW(BD edges)
{
oP(edges);
Ba cursor=edges.F();
while(cursor.b)
{
current=cursor.t;
if(!context.Sc(current) && context.Sg(current) >= 1)
{
BD parts=context.qd(current);
if(parts != null)
{
bool improves=ehZ.V(context,current);
if(improves)
{
oB(parts);
ehZ.q(context,current);
}
}
}
cursor.Q();
}
}

public void oB(BD edges)
{
Ba cursor=edges.F();
while(cursor.b)
{
@or(cursor.t);
cursor.Q();
}
}

private void oP(BD edges)
{
edges.He(new eFI.CrossingComparer(this));
}
internal sealed class CrossingComparer : System.Collections.IComparer {
private readonly eFI owner;
public int Compare(object first,object second)
{
BM firstEdge=(BM)first;
BM secondEdge=(BM)second;
// The second edge's Sg is passed before the first edge's, the reverse of the argument order.
return Bh.b(owner.context.Sg(secondEdge),owner.context.Sg(firstEdge));
}

internal CrossingComparer(eFI owner)
{
this.owner=owner;
}
}
}
}
