using System;
namespace A
{
internal class BUS : OHS, GHS
{
protected zaldaNia.jalsaTro.Algorithms.Graph axu;
protected GYS axv;
protected NOS axw;
private UBE auxiliaryEdges;
private XBE originalEdges;
public BUS(zaldaNia.jalsaTro.Algorithms.Graph graph, GYS hierarchy)
{
axu = graph;
axv = hierarchy;
axw = axv.R();
auxiliaryEdges = new UBE();
originalEdges = axu.BC();
// Registers this object with axw at construction; I() registers it again before assigning edges.
R();
}
public virtual void R()
{
axw.S((OHS)this);
}
public virtual void V()
{
axv.S(axw);
axu.SC(originalEdges);
}
[System.Runtime.CompilerServices.SpecialName]
public virtual System.Object K()
{
return new MHS();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual IHS F()
{
return axw.F();
}
public virtual void I()
{
R();
YBE cursor = axu.ZS();
while (cursor.O)
{
ABE edge = cursor.PE;
BOS source = axv.S(cursor.PE.O);
BOS target = axv.S(cursor.PE.G);
// Both endpoints must share a parent, so P() has to run first to replace edges that cross
// hierarchy levels; otherwise this throws.
if (source.T() != target.T())
{
throw new Exception("Replace edges by their representatives!");
}
MHS face = (MHS)axw.S((XYS)source.T());
face.P(edge);
cursor.G();
}
}
public virtual void P(BOS element)
{
MHS face = (MHS)axw.S((XYS)element);
face.S(axu);
}
public virtual void S(BOS element)
{
MHS face = (MHS)axw.S((XYS)element);
face.P(axu);
}
public virtual void T()
{
LOS.S((FHS)new BUS.WHS(this), (GHS)axw);
}
public virtual void L()
{
LOS.S((FHS)new BUS.XHS(this), (GHS)axw);
}
public virtual void P()
{
BOS twinA = null;
BOS twinB = null;
IHS[] twins;
YBE cursor = axu.ZS();
while (cursor.O)
{
ABE original = cursor.PE;
BOS a = axv.S(original.O);
BOS b = axv.S(original.G);
// For each such edge, an auxiliary edge is recorded in auxiliaryEdges and mapped back to its
// original in originalEdges, which S(ABE) reads.
if (!SOS.P(a, b))
{
twins = SOS.S((IHS)a, (IHS)b);
twinA = (BOS)twins[0];
twinB = (BOS)twins[1];
ABE edge = axu.ZE(twinA.S(), twinB.S());
auxiliaryEdges.M((object)edge);
originalEdges.H(edge, original);
axu.YE(original);
}
cursor.G();
}
}
/// <summary>
/// Restores each original edge and permanently removes its auxiliary edge, then starts a fresh
/// auxiliary list.
/// </summary>
public virtual void S()
{
YBE cursor = auxiliaryEdges.DS();
while (cursor.O)
{
ABE v = cursor.PE;
axu.OE((ABE)originalEdges.Q(v));
axu.ME(v);
cursor.G();
}
auxiliaryEdges = new UBE();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual UBE Z()
{
return auxiliaryEdges;
}
public virtual ABE S(ABE edge)
{
return (ABE)originalEdges.Q(edge);
}
/// <summary>
/// Calls S(graph) on every non-F face, which passes its edges and element nodes to YE. XHS does the
/// same with P(graph), which calls OE.
/// </summary>
public class WHS : FHS
{
private readonly BUS owner;
internal WHS(BUS owner)
{
this.owner = owner;
}
public virtual void T(IHS node)
{
if (node.F())
{
return;
}
MHS face = (MHS)node;
face.S(owner.axu);
}
}
public class XHS : FHS
{
private readonly BUS owner;
internal XHS(BUS owner)
{
this.owner = owner;
}
public virtual void T(IHS node)
{
if (node.F())
{
return;
}
MHS face = (MHS)node;
face.P(owner.axu);
}
}
}
}
