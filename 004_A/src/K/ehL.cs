/*
 * Reads per-edge BZ values from the map W. rc covers every edge of the layout's graph and passes
 * each non-empty value to e.Y. The four-argument m covers a given list and calls q with each edge
 * and parts.R(). When context.SX holds for an edge, m first removes the parts for which qy holds.
 */
namespace K {
internal sealed partial class ehL : yD {
public ehL(BU map)
{
W=map;
}

public void m(K.ehy layout, Bg data)
{
}

public override void rc(K.ehy layout,Bg data,int mode)
{
s=layout;
bos=mode;
N=(CQ)layout.k();
A=N.vD();
Q=null;
N.g(yL.x,A);
Ba cursor=N.vH();
while(cursor.b)
{
BM edge=cursor.t;
BZ values=(BZ)W.H(edge);
if (values != null && values.get_Count() > 0)
{
e.Y((Bk)values);
// Q comes from the first qualifying edge whose hO result is non-empty, and later edges never
// replace it.
if (Q == null)
{
te[] candidates=N.hO(edge);
if (candidates != null && candidates.Length > 0)
{
te first=candidates[0];
Q=first.A;
}
}
}
cursor.Q();
}
layout.b(this);
bot=new nQ();
}

public void m(ehg context,K.ehy layout,Bg data,BD edges)
{
s=layout;
N=(CQ)layout.k();
A=N.vD();
Q=null;
N.g(yL.x,A);
Ba cursor=edges.F();
while(cursor.b)
{
BM edge=cursor.t;
BZ values=(BZ)W.H(edge);
if (values != null && !values.get_Empty())
{
BD parts=context.qd(edge);
if (parts != null)
{
if(context.SX(edge))
{
l(parts,context);
}
q(edge,parts.R());
}
if (Q == null)
{
te[] candidates=N.hO(edge);
if (candidates != null && candidates.Length > 0)
{
Q=candidates[0].A;
}
}
}
cursor.Q();
}
layout.b(this);
}

private void l(BD parts,ehg context)
{
Ba cursor=parts.F();
while(cursor.b)
{
BM edge=cursor.t;
if(context.qy(edge))
{
parts.RemoveAt(cursor);
}
cursor.Q();
}
}
}
}
