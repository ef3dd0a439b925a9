/*
 * Link holding element o with two neighbour slots, W as side 0 and f as side 1. Links carry no
 * direction, so a walk asks Rs for the slot other than the one it came from, and Knc builds its
 * lists from these links.
 */
namespace W
{
	internal sealed class KnH
	{
		internal KnH W;
		internal KnH f;
		internal Kni o;
		internal KnH(Kni element, KnH first, KnH second)
		{
			o = element;
			this.W = first;
			f = second;
		}
		internal Kni r()
		{
			return o;
		}
		/// <summary>
		/// Returns the neighbour opposite from; passing null on a sentinel, whose other slot is
		/// null, yields its one real neighbour.
		/// </summary>
		internal KnH Rs(KnH from)
		{
			if (from == this.W)
			{
				return f;
			}
			if (from == f)
			{
				return this.W;
			}
			throw new System.Exception("Link not known!");
		}
		internal KnH Rj(int side)
		{
			if (side == 0)
			{
				return this.W;
			}
			return f;
		}
		internal void jm(int side, KnH link)
		{
			if (side == 0)
			{
				this.W = link;
			}
			else
			{
				f = link;
			}
		}
		internal void jD(KnH old, KnH link)
		{
			if (old == this.W)
			{
				this.W = link;
			}
			else if (old == f)
			{
				f = link;
			}
			else
			{
				throw new System.Exception("Link not known!");
			}
		}
		internal int Rj(KnH neighbour)
		{
			if (neighbour == this.W)
			{
				return 0;
			}
			else if (neighbour == f)
			{
				return 1;
			}
			else
			{
				throw new System.Exception("Element not adjacent to this element!");
			}
		}
		/// <summary>
		/// Unlinks this link by pointing each neighbour at the other, then clears both slots;
		/// either neighbour may be null.
		/// </summary>
		internal KnH v()
		{
			if (this.W != null)
			{
				(this.W).jD(this, f);
			}
			if (f != null)
			{
				(f).jD(this, this.W);
			}
			this.W = null;
			f = null;
			return this;
		}
		/// <summary>
		/// Inserts link between this and the neighbour on the far side from the given one; that far
		/// neighbour must be non-null.
		/// </summary>
		internal void jm(KnH neighbour, KnH link)
		{
			if (neighbour == this.W)
			{
				(f).jD(this, link);
				link.jm(1, f);
				f = link;
				link.jm(0, this);
			}
			else if (neighbour == f)
			{
				(this.W).jD(this, link);
				link.jm(0, this.W);
				this.W = link;
				link.jm(1, this);
			}
			else
			{
				throw new System.Exception("Link not known!");
			}
		}
		/// <summary>
		/// Splices every link of a non-empty list in on the side away from neighbour: the far
		/// neighbour is joined to the list's last link and this link to its first, then the list is
		/// reset to empty with w.
		/// </summary>
		internal void jD(KnH neighbour, Knc list)
		{
			if (!list.v())
			{
				if (neighbour == this.W)
				{
					(f).jD(this, list.t());
					list.Rp(f);
					f = list.x();
					list.RX(this);
				}
				else if (neighbour == f)
				{
					(this.W).jD(this, list.t());
					list.Rp(this.W);
					this.W = list.x();
					list.RX(this);
				}
				else
				{
					throw new System.Exception("Link not known!");
				}
	
				list.w();
			}
		}
		/// <summary>
		/// Inserts link between this and its current neighbour on side, giving link the same side
		/// orientation as this link.
		/// </summary>
		internal KnH jD(int side, KnH link)
		{
			KnH old = Rj(side);
			link.jm(side, old);
			link.jm(side ^ 1, this);
			old.jD(this, link);
			jm(side, link);
			return link;
		}
		internal KnH jD(int side, Kni element)
		{
			KnH link = new KnH(element, null, null);
			return jD(side, link);
		}
	}
}
