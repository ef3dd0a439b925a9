/*
 * Doubly linked list node holding a Dxj, with n as the previous link and J as the next; every
 * insertion places the new node just before this one.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace B{
#pragma warning disable
	internal sealed class DxL
	{
		internal Dxj y;
		internal DxL n;
		internal DxL J;
		
		internal DxL(Dxj item, DxL previous, DxL next)
		{
			y = item;
			n = previous;
			J = next;
		}
		
		internal Dxj E()
		{
			return y;
		}
		
		internal void FG(DxL previous)
		{
			n = previous;
		}
		
		internal void l(DxL next)
		{
			J = next;
		}
		
		internal DxL X()
		{
			return n;
		}
		
		internal DxL U()
		{
			return J;
		}
		
		/// <summary>
		/// Joins the two neighbours to each other, so both must be non-null; this node keeps its
		/// own stale links.
		/// </summary>
		internal void Y()
		{
			n.l(J);
			J.FG(n);
		}
		
		internal void X(DxL node)
		{
			node.FG(n);
			node.l(this);
			n.l(node);
			this.FG(node);
		}
		
		internal void FG(DxG list)
		{
			// When list.X() is false, the run from list.U() to list.Y() is spliced in before this
			// node.
			if (!list.X())
			{
				n.l(list.U());
				list.U().FG(n);
				this.FG(list.Y());
				list.Y().l(this);
			}
		}
		
		internal DxL FG(Dxj item)
		{
			DxL node = new DxL(item, n, this);
			n.l(node);
			this.FG(node);
			return node;
		}
	}
}
