namespace K {
/// <summary>
/// Maps each node to its tree entry; creating an entry through G registers the node automatically.
/// </summary>
internal sealed class ehM : eFQ {
protected zaldaNia.jalsaTro.Algorithms.Graph graph;
protected Cg nodeMap;
public ehM()
{
nodeMap=new CU();
}
public ehM(zaldaNia.jalsaTro.Algorithms.Graph graph) : this()
{
a(graph);
}
public void D()
{
}
public ehQ XM(ehQ parent,BW node)
{
return G(parent,null,node);
}
public ehQ G(ehQ parent,eW children,BW node)
{
ehQ entry=new ehQ(parent,children,node);
// Entries with a null node, like the root made by Sb(null), are never put in the node map.
if (node != null)
{
this.XM(node,entry);
}
return entry;
}
public void p()
{
I=null;
}
public void i()
{
}
[System.Runtime.CompilerServices.SpecialName]
public void a(zaldaNia.jalsaTro.Algorithms.Graph graph)
{
this.graph=graph;
}
public void Sb(ehQ root)
{
// A null root is replaced by a fresh empty entry, so gy is non-null after Sb.
if(root == null)
{
I=G(null,null,null);
}
else
{
I=root;
}
}
public void XM(BW node,ehQ entry)
{
nodeMap.P(node,entry);
}
public ehQ a(BW node)
{
return (ehQ)nodeMap.rh(node);
}
public BW a(ehQ entry)
{
return entry.a();
}
public override string ToString()
{
return ehv.y(this);
}
public void y()
{
By cursor=((Bk)nodeMap.rN()).M();
// Drops from the map every node whose S is null: g() returns the next node and advances, and c()
// removes the node just returned.
while(cursor.T)
{
BW node=(BW)cursor.g();
if (node.S == null)
{
cursor.c();
}
}
}
}
}
