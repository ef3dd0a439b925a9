/*
 * Extends BPA with a graph reference and a CTL map, created as OOL, that links VAR nodes to the
 * XBA nodes built for them. R(parent, children, node) builds an XBA and records it in the map
 * whenever node is not null. R(VAR) reads that entry back, and ToString renders the whole
 * structure through ABA.U.
 */
namespace A
{
	internal class EPA : BPA
	{
		protected zaldaNia.jalsaTro.Algorithms.Graph bat;
		protected CTL bau;
		public EPA()
		{
			bau = new OOL();
		}
		public EPA(zaldaNia.jalsaTro.Algorithms.Graph graph):this()
		{
			this.R(graph);
		}
		public virtual void S()
		{
		}
		public virtual XBA R(XBA parent, VAR node)
		{
			return this.R(parent, (FXR) null, node);
		}
		public virtual XBA R(XBA parent, FXR children, VAR node)
		{
			XBA treeNode = new XBA(parent, children, node);
			if (node != null)
			{
				this.R(node, treeNode);
			}
			return treeNode;
		}
		public virtual void U()
		{
			bas = null;
		}
		public virtual void R()
		{
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			bat = graph;
		}
		public virtual void L(XBA root)
		{
			if (root == null)
			{
				// A null root is replaced by an XBA with no parent, children or node; because its
				// node is null, it is not put into the map.
				bas = this.R((XBA) null, (FXR) null, (VAR) null);
			}
			else
			{
				bas = root;
			}
		}
		public virtual void R(VAR node, XBA treeNode)
		{
			bau.G(node, treeNode);
		}
		public virtual XBA R(VAR node)
		{
			return (XBA) bau.K(node);
		}
		public virtual VAR R(XBA treeNode)
		{
			return treeNode.R();
		}
		public override string ToString()
		{
			return ABA.U((EQA) this);
		}
		public virtual void L()
		{
			QE iterator = bau.Q().YR();
			while (iterator.J)
			{
				VAR node = (VAR) iterator.T();
				if (node.D == null)
				{
					iterator.O();
				}
			}
		}
	}
}
