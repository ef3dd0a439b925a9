/*
 * Visits the nodes of an ehF tree. D and o call the visitor on a node before adding its children
 * to a pending eW, with D using eW.j and o using eW.A. x recurses and calls the visitor on a node
 * only after all its children. G and V run o and x from a tree's gy() root.
 */
namespace K {
internal sealed class ehU {
public static void D(ehh visitor,ehF root)
{
eW pending=new eW();
pending.j(root);
while(!pending.B)
{
ehF node=(ehF)pending.Q();
visitor.dA(node);
eX children=node.it();
while(children.b)
{
pending.j((ehF)children.I);
children.Q();
}
}
}

public static void G(ehh visitor,eha tree)
{
o(visitor,tree.gy());
}

public static void o(ehh visitor,ehF root)
{
eW pending=new eW();
pending.A(root);
while(!pending.B)
{
ehF node=(ehF)pending.Q();
visitor.dA(node);
eX children=node.it();
while(children.b)
{
pending.A((ehF)children.I);
children.Q();
}
}
}

public static void x(ehh visitor,ehF root)
{
eX children=root.it();
while(children.b)
{
ehF child=(ehF)children.I;
x(visitor,child);
children.Q();
}
visitor.dA(root);
}

public static void V(ehh visitor,eha tree)
{
x(visitor,tree.gy());
}

public ehU()
{
}
}
}
