/*
 * Builds an ehM tree by starting from traversal.b under an empty root entry. It then adds a child
 * entry for every node that traversal.p lists for each node taken from the pending list.
 */
namespace K {
internal sealed class ehD {
public static ehM p(CQ graph)
{
QL traversal=new QL(graph);
ehM tree=new ehM((zaldaNia.jalsaTro.Algorithms.Graph)graph);
eW nodes=new eW();
eW entries=new eW();
tree.Sb(null);
entries.Z(tree.gy());
nodes.Z(traversal.b);
while(!nodes.B)
{
BW node=(BW)nodes.Q();
ehQ parent=(ehQ)entries.Q();
Bp cursor=traversal.p(node).p();
while(cursor.b)
{
BW child=cursor.m;
ehQ entry=tree.G(parent,null,child);
parent.a((ehp)entry);
// Only children for which traversal.Z holds are queued to have their own children added.
if(traversal.Z(child))
{
entries.Z(entry);
nodes.Z(child);
}
cursor.Q();
}
}
traversal.j();
return tree;
}

public ehD()
{
}
}
}
