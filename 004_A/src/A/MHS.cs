/*
 * Holds a face's edge list axg. S(graph) passes each listed edge, then each element node from axe,
 * to YE. P(graph) calls OE in the opposite order, element nodes first, then edges. It reads
 * axe.R() directly, so it gets raw BOS elements rather than the axf-mapped ones.
 */
namespace A
{
internal class MHS : QHS
{
protected UBE axg;
public MHS()
{
axg = new UBE();
}
public virtual void S()
{
axg.Clear();
}
public virtual void P(ABE edge)
{
axg.M((object)edge);
}
public virtual void S(ABE edge)
{
axg.Remove(edge);
}
public virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph)
{
YBE ybe = axg.DS();
while (ybe.O)
{
graph.YE(ybe.PE);
ybe.G();
}
JU elements = axe.R();
while (elements.O)
{
BOS bos = (BOS)elements.SE;
graph.YE(bos.S());
elements.G();
}
}
public virtual void P(zaldaNia.jalsaTro.Algorithms.Graph graph)
{
JU elements = axe.R();
while (elements.O)
{
BOS bos = (BOS)elements.SE;
graph.OE(bos.S());
elements.G();
}
YBE ybe = axg.DS();
while (ybe.O)
{
graph.OE(ybe.PE);
ybe.G();
}
}
///
/// Return a textual representation.
/// 
public override string ToString()
{
return axg.ToString();
}
}
}
