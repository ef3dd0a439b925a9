/*
 * A list cell whose links have no fixed direction: q is side 0 and C is side 1. A walk goes on
 * through Q(from), the link opposite the one it came from. Because cells do not care which way
 * they point, an Hqe can be reversed by swapping its sentinels. The methods here unlink a cell,
 * insert one cell, or splice a whole Hqe beyond a given neighbor.
 */
using System;
namespace E
{
	internal sealed class HqT
	{
		internal HqT q;
		internal HqT C;
		internal HqM F;
		internal HqT(HqM element, HqT first, HqT second)
		{
			this.F = element;
			this.q = first;
			this.C = second;
		}
		internal HqM D()
		{
			return this.F;
		}
		internal HqT Q(HqT from)
		{
			if (from == this.q)
			{
				return this.C;
			}
			if (from == this.C)
			{
				return this.q;
			}
			throw new Exception("Link not known!");
		}
		internal HqT kk(int side)
		{
			if (side == 0)
			{
				return this.q;
			}
			return this.C;
		}
		internal void IT(int side, HqT link)
		{
			if (side == 0)
			{
				this.q = link;
				return;
			}
			this.C = link;
		}
		internal void Ic(HqT oldLink, HqT newLink)
		{
			if (oldLink == this.q)
			{
				this.q = newLink;
				return;
			}
			if (oldLink == this.C)
			{
				this.C = newLink;
				return;
			}
			throw new Exception("Link not known!");
		}
		internal int kk(HqT link)
		{
			if (link == this.q)
			{
				return 0;
			}
			if (link == this.C)
			{
				return 1;
			}
			throw new Exception("Element not adjacent to this element!");
		}
		internal HqT h()
		{
			// The neighbors are linked to each other first, and then this cell's own links are
			// cleared.
			if (this.q != null)
			{
				this.q.Ic(this, this.C);
			}
			if (this.C != null)
			{
				this.C.Ic(this, this.q);
			}
			this.q = null;
			this.C = null;
			return this;
		}
		internal void IT(HqT from, HqT cell)
		{
			// Inserts cell on the far side from from. When from is q, the order becomes q, this,
			// cell, old C, with cell's side 0 pointing back to this.
			if (from == this.q)
			{
				this.C.Ic(this, cell);
				cell.IT(1, this.C);
				this.C = cell;
				cell.IT(0, this);
				return;
			}
			if (from == this.C)
			{
				this.q.Ic(this, cell);
				cell.IT(0, this.q);
				this.q = cell;
				cell.IT(1, this);
				return;
			}
			throw new Exception("Link not known!");
		}
		internal void Ic(HqT from, Hqe list)
		{
			// An empty list changes nothing. Otherwise the donor's cells go, in first-to-last
			// order, between this cell and the neighbor away from from, and list.Q() then resets
			// the donor to empty.
			if (list.G())
			{
				return;
			}
			if (from == this.q)
			{
				this.C.Ic(this, list.dC());
				list.kv(this.C);
				this.C = list.dd();
				list.kJ(this);
				list.Q();
				return;
			}
			if (from != this.C)
			{
				throw new Exception("Link not known!");
			}
			this.q.Ic(this, list.dC());
			list.kv(this.q);
			this.q = list.dd();
			list.kJ(this);
			list.Q();
		}
		internal HqT Ic(int side, HqT cell)
		{
			HqT neighbor = this.kk(side);
			cell.IT(side, neighbor);
			cell.IT(side ^ 1, this);
			neighbor.Ic(this, cell);
			this.IT(side, cell);
			return cell;
		}
		internal HqT Ic(int side, HqM element)
		{
			return this.Ic(side, new HqT(element, null, null));
		}
	}
}
