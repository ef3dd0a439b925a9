namespace K {
internal sealed class ehS : ehn {
public ehS()
{
I=new BD();
}

public void G()
{
I.Clear();
}

public void SS(BM edge)
{
I.Add(edge);
}

/// <summary>
/// Hiding hides this face's own edges and then the nodes' edges of its children; showing does the
/// same in reverse order.
/// </summary>
public void a(BM edge)
{
I.Remove(edge);
}

public void a(zaldaNia.jalsaTro.Algorithms.Graph graph)
{
Ba cursor=I.F();
while(cursor.b)
{
graph.hL(cursor.t);
cursor.Q();
}
eX children=r.it();
while(children.b)
{
ehQ child=(ehQ)children.I;
graph.hL(child.a());
children.Q();
}
}

public void SS(zaldaNia.jalsaTro.Algorithms.Graph graph)
{
eX children=r.it();
while(children.b)
{
ehQ child=(ehQ)children.I;
graph.hk(child.a());
children.Q();
}
Ba cursor=I.F();
while(cursor.b)
{
graph.hk(cursor.t);
cursor.Q();
}
}

public override string ToString()
{
return Uh.K<object>(I,'ͤ',768);
}
}
}
