/*
 * Collects every graph edge for which U returns non-null, calling U only between context.ss and
 * context.si. The static F builds a finder and runs it once.
 */
namespace K {
internal sealed partial class eFe {
private ehg context;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private ehM tree;
public eFe(ehg context)
{
this.context=context;
graph=this.context.d();
tree=this.context.e();
}
public static BD F(ehg context)
{
eFe finder=new eFe(context);
return finder.F();
}
public BD F()
{
BD result=new BD();
context.ss();
BM[] edges=graph.vC();
for(int index=0;index < edges.Length;index++)
{
if(U(edges[index]) != null)
{
result.Add(edges[index]);
}
}
context.si();
return result;
}
}
}
