/*
 * Keeps one value for each entry of a tree in the map values. Sd(factory) walks the tree through
 * ehU.G and stores a fresh factory value for every node. Sd(entry) reads a value back, B writes
 * one and n clears them all.
 */
namespace K {
internal sealed class ehJ : eha {
protected eFQ tree;
private Cg values;
public ehJ(eFQ tree)
{
this.tree=tree;
values=new CU();
}

public void n()
{
values.rY();
}

[System.Runtime.CompilerServices.SpecialName]
public eFQ b()
{
return tree;
}

[System.Runtime.CompilerServices.SpecialName]
public ehF gy()
{
// Sd(root) resolves to the lookup overload because root is typed ehp, so this returns the value
// stored for the root entry rather than the root itself.
ehp root=(ehp)tree.gy();
return (ehF)Sd(root);
}

public void Sd(eFF factory)
{
ehU.G(new ehJ.FactoryVisitor(this,factory),tree);
}

public void B(ehp entry,object value)
{
values.P(entry,value);
}

public object Sd(ehp entry)
{
return values.rh(entry);
}
protected sealed class FactoryVisitor : ehh {
private eFF factory;
private readonly ehJ owner;
public FactoryVisitor(ehJ owner,eFF factory)
{
this.owner=owner;
this.factory=factory;
}

public void dA(ehF node)
{
ehp entry=(ehp)node;
object value=factory.gx();
owner.B(entry,value);
// Only ehn values are linked back to their entry and to this map; other values are stored
// unchanged.
if (value is ehn)
{
((ehn)value).a(entry);
((ehn)value).a((eha)owner);
}
}
}
}
}
