/*
 * Removes every graph edge whose b flag is set and keeps it in n, then t reinserts each one: next
 * to a neighbouring edge when its d has a nonzero E, otherwise alone, followed by a rebuild.
 */
namespace l
{
internal sealed partial class nCM
{
private niK diagram;
public nCM(niK dia)
{
n = new De();
diagram = dia;
}
public void P()
{
zaldaNia.jalsaTro.Algorithms.Graph g = diagram.k();
Di eit = g.EC();
while(eit.r)
{
if(eit.T.b)
{
n.g(eit.T);
g.z(eit.T); 
}
eit.e();
} 
}
public void t()
{
zaldaNia.jalsaTro.Algorithms.Graph g = diagram.k();
Di eit = n.u();
while(eit.r)
{
Dp DpToInsert;
Dp loop = null;
Di edgesInGraphLoop;
DpToInsert = eit.T;
if(DpToInsert.d.E != 0)
{
edgesInGraphLoop = DpToInsert.d.WM();
while(edgesInGraphLoop.r)
{
if(loop == null)
	loop = edgesInGraphLoop.T;
// A neighbour whose V is 1 replaces the default first neighbour, so the last such neighbour wins.
if(diagram.Y(edgesInGraphLoop.T).r().V == 1)
	loop = edgesInGraphLoop.T;
edgesInGraphLoop.e();
}
g.nf(DpToInsert);
diagram.G(loop,DpToInsert);
((nfV)(diagram)).F();
}
else
{
g.nf(DpToInsert);
diagram.I(DpToInsert);
diagram.S(); 
diagram.d(diagram.t().hd());
}
eit.e();
}
}
}
}
