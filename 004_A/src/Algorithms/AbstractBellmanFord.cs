/*
 * Keeps one data object per tree node in dataMap, keyed by NPA node. InitData hands a
 * DataInitializer to TreeWalker.DepthFirst, which applies its U to the nodes it walks; U asks the
 * factory for an object and stores it through SetData.
 */
namespace Algorithms
{
internal class DataTree : EQA
{
protected BPA tree;
private CTL dataMap;
public DataTree(BPA tree)
{
this.tree = tree;
dataMap = new OOL();
}
public virtual void ClearData()
{
dataMap.Z();
}
public virtual BPA GetTree()
{
return tree;
}
public virtual KQA I()
{
NPA root = (NPA)(tree.I());
return (KQA)GetData(root);
}
public virtual void InitData(BQA factory)
{
TreeWalker.DepthFirst((JQA)(new DataTree.DataInitializer(this, factory)), (EQA)tree);
}
public virtual void SetData(NPA node, object data )
{
dataMap.G(node, data);
}
public virtual object GetData(NPA node)
{
return dataMap.K(node);
}
protected class DataInitializer : JQA
{
	private BQA factory;
	private readonly DataTree owner;

	public DataInitializer(DataTree owner, BQA factory)
	{	this.owner = owner;
		this.factory = factory;
	}
	public virtual void U(KQA node)
	{
		NPA treeNode = (NPA)(node);
		object data = this.factory.M();
		owner.SetData(treeNode, data);
		// Objects that are GQA also receive the node and then the owning DataTree through two R
		// calls.
		if (data is GQA)
		{
			((GQA)data).R(treeNode);
			((GQA)data).R(owner);
		}
	}
}
}

}
