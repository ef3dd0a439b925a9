/*
 * NO drives the run. It takes the groups from tL.p that have more than one element and gets the
 * list cao from the algorithm chosen by subgraphAlgorithm (0 is eFh, 1 is eFC). It then calls
 * eFe.F and eFB.D and runs an ehZ merger over cao, plus the eFI reducer on those groups when
 * reducing is set. Next it calls ehW.B with q. Last, it copies each edge's port layout onto its
 * remaining parts.
 */
using System;
namespace K {
internal sealed class ehR : yI {
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private ehM tree;
private ehy layout;
private ehg context;
private int subgraphAlgorithm;
private bool merging;
private bool reducing;
public ehR(ehg context,BD edges)
{
merging=true;
a(context);
q=edges;
}

public void Nz()
{
}

[System.Runtime.CompilerServices.SpecialName]
public ehg d()
{
return context;
}

[System.Runtime.CompilerServices.SpecialName]
public void a(ehg context)
{
this.context=context;
graph=this.context.d();
tree=this.context.e();
}

[System.Runtime.CompilerServices.SpecialName]
public void e4(ehy layout)
{
this.layout=layout;
}

[System.Runtime.CompilerServices.SpecialName]
public int e()
{
return subgraphAlgorithm;
}

[System.Runtime.CompilerServices.SpecialName]
public void a(int algorithm)
{
subgraphAlgorithm=algorithm;
}

[System.Runtime.CompilerServices.SpecialName]
public bool c()
{
return merging;
}

[System.Runtime.CompilerServices.SpecialName]
public void a(bool value)
{
merging=value;
}

[System.Runtime.CompilerServices.SpecialName]
public bool f()
{
return reducing;
}

[System.Runtime.CompilerServices.SpecialName]
public void b(bool value)
{
reducing=value;
}

private BD CollectComponents()
{
BD result=new BD();
BD[] components=tL.p(graph);
for(int index=0;index < components.Length;index++)
{
BD component=components[index];
// Groups of one element are dropped; for example, groups of sizes 1, 3 and 2 leave only the last
// two, both added to result.
if (component.w > 1)
{
result.Hs(component);
}
}
return result;
}

public void NO()
{
// The edge array is taken before any step runs, so the final port loop covers the edges that
// existed at the start.
BM[] edges=layout.k().vC();
context.a(layout);
BD components=CollectComponents();
ehk planarizer=this.CreateAlgorithm();
planarizer.SO(context);
cao=planarizer.g2();
// With algorithm 1, EnsurePlanar may replace cao with an algorithm 0 result.
if(subgraphAlgorithm == 1)
{
EnsurePlanar(cao);
}
eFe.F(context);
eFB.D(context);
context.ss();
ehZ merger=new ehZ(context);
merger.a(merging);
merger.n(cao);
merger.y();
if(reducing)
{
eFI reducer=new eFI(context);
reducer.oW(components);
}
context.si();
ehW.B(context,q);
for(int index=0;index < edges.Length;index++)
{
ResetPorts(edges[index],context.qd(edges[index]));
}
}

private BD FilterEdges(BD edges)
{
// Null parts give null, which ResetPorts treats as nothing to do.
if(edges == null)
{
return null;
}
BD result=new BD();
Ba cursor=edges.F();
while(cursor.b)
{
BM edge=cursor.t;
if(!context.qy(edge))
{
result.Add(edge);
}
cursor.Q();
}
return result;
}

private void ResetPorts(BM edge,BD parts)
{
BU layouts=(BU)graph.hP(XX.Q);
Xn original=(Xn)layouts.H(edge);
BD remaining=FilterEdges(parts);
if (original != null && remaining != null)
{
int index=0;
Ba cursor=remaining.F();
while(cursor.b)
{
Xn copy=original.K();
// Every copy after the first has C set to zero and every copy before the last has U set to zero.
// With three parts, the first keeps C, the last keeps U and the middle one has both zero; a single
// part keeps both.
if(index > 0)
{
copy.C=0d;
}
if(index < remaining.w - 1)
{
copy.U=0d;
}
layouts.H(cursor.t,copy);
cursor.Q();
index++;
}
}
}

private ehk CreateAlgorithm()
{
// Values other than 0 and 1 throw here, so a bad setting fails when NO runs, not when it is
// assigned.
switch (subgraphAlgorithm)
{
case 1:
{
return new eFC();
}

case 0:
{
return new eFh();
}

default:
{
throw new System.Exception("Bad subgraph algorithm!");
}

}
}

private void EnsurePlanar(BD edges)
{
context.ss();
// When ehO.G holds, the algorithm 1 result is kept unchanged.
if (ehO.G(graph,tree))
{
context.si();
return;
}
// Otherwise every edge with context.K true goes to graph.i and every cao edge goes to graph.hk,
// and then algorithm 0 runs again.
BM[] allEdges=graph.vC();
for(int index=0;index < allEdges.Length;index++)
{
BM edge=allEdges[index];
if(context.K(edge))
{
graph.i(edge);
}
}
Ba cursor=cao.F();
while(cursor.b)
{
graph.hk(cursor.t);
cursor.Q();
}
cao=null;
// Because a(0) writes the field, e() reports 0 after this fallback, and later runs also use
// algorithm 0.
a(0);
ehk planarizer=this.CreateAlgorithm();
planarizer.SO(context);
cao=planarizer.g2();
}
}
}
