/*
 * Doubly linked list node for nHX links, with j as previous and r as next.
 */
namespace l
{
	internal sealed class nHw
	{
		internal nHX D;
		internal nHw j;
		internal nHw r;
		internal nHw(nHX element, nHw previous, nHw next)
		{
			this.D = element;
			this.j = previous;
			this.r = next;
		}
		internal nHX A()
		{
			return this.D;
		}
		internal void gT(nHw previous)
		{
			this.j = previous;
		}
		internal void A(nHw next)
		{
			this.r = next;
		}
		internal nHw N()
		{
			return this.j;
		}
		internal nHw L()
		{
			return this.r;
		}
		/// <summary>
		/// Both neighbours must be non-null; this node's own j and r stay unchanged after
		/// unlinking.
		/// </summary>
		internal void q()
		{
			this.j.A(this.r);
			this.r.gT(this.j);
		}
		internal void N(nHw node)
		{
			node.gT(this.j);
			node.A(this);
			this.j.A(node);
			this.gT(node);
		}
		internal void gT(nHg list)
		{
			// An empty nHg leaves the list untouched; otherwise its o() to m() chain is spliced in
			// just before this node.
			if (!list.Y())
			{
				this.j.A(list.o());
				list.o().gT(this.j);
				this.gT(list.m());
				list.m().A(this);
			}
		}
		internal nHw gT(nHX element)
		{
			nHw node = new nHw(element, this.j, this);
			this.j.A(node);
			this.gT(node);
			return node;
		}
	}
}
