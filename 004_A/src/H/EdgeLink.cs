/*
 * Node of a doubly linked list whose two neighbour slots, first and second, carry no fixed
 * direction. A link moves onward by asking Other for the neighbour it did not come from, so a list
 * can be reversed by swapping which end counts as head. Every method that changes neighbours
 * rewrites both this link and the affected neighbour, which keeps the references two-way. A link
 * that is not one of the two neighbours makes these methods throw. Side 0 means first and side 1
 * means second.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class EdgeLink
	{
		internal EdgeLink first;
		internal EdgeLink second;
		internal EmbeddingEdge edge;
		internal EdgeLink(EmbeddingEdge value, EdgeLink firstLink, EdgeLink secondLink)
		{
			edge = value;
			first = firstLink;
			second = secondLink;
		}
		internal EmbeddingEdge GetEdge()
		{
			return edge;
		}
		/// <summary>
		/// Returns the neighbour that is not from. Passing null starts a walk from a list end whose
		/// unused slot is null, which is how the sentinels reach their only real neighbour.
		/// </summary>
		internal EdgeLink Other(EdgeLink from)
		{
			if (from == first)
			{
				return second;
			}
			if (from == second)
			{
				return first;
			}
			throw new System.Exception("Link not known!");
		}
		/// <summary>
		/// Any nonzero side selects second, so only 0 picks first.
		/// </summary>
		internal EdgeLink GetLink(int side)
		{
			if (side != 0)
			{
				return second;
			}
			return first;
		}
		internal void SetLink(int side, EdgeLink link)
		{
			if (side == 0)
			{
				first = link;
				return;
			}
			second = link;
		}
		internal void ReplaceLink(EdgeLink oldLink, EdgeLink newLink)
		{
			if (oldLink == first)
			{
				first = newLink;
				return;
			}
			if (oldLink == second)
			{
				second = newLink;
				return;
			}
			throw new System.Exception("Link not known!");
		}
		internal int SideOf(EdgeLink link)
		{
			if (link == first)
			{
				return 0;
			}
			if (link == second)
			{
				return 1;
			}
			throw new System.Exception("Element not adjacent to this element!");
		}
		/// <summary>
		/// Joins the two neighbours to each other in place of this link, then clears its own slots
		/// so it can be inserted again. Returns itself so callers can chain GetEdge.
		/// </summary>
		internal EdgeLink Unlink()
		{
			if (first != null)
			{
				first.ReplaceLink(this, second);
			}
			if (second != null)
			{
				second.ReplaceLink(this, first);
			}
			first = null;
			second = null;
			return this;
		}
		/// <summary>
		/// Places link between this link and the neighbour on the side away from neighbour. For
		/// example, when neighbor is first, the result is this, link, old second, with link.first
		/// pointing at this. The far neighbour must be non-null.
		/// </summary>
		internal void InsertAwayFrom(EdgeLink neighbor, EdgeLink link)
		{
			if (neighbor == first)
			{
				second.ReplaceLink(this, link);
				link.SetLink(1, second);
				second = link;
				link.SetLink(0, this);
				return;
			}
			if (neighbor == second)
			{
				first.ReplaceLink(this, link);
				link.SetLink(0, first);
				first = link;
				link.SetLink(1, this);
				return;
			}
			throw new System.Exception("Link not known!");
		}
		/// <summary>
		/// Moves every real link of list, in order from FirstLink to LastLink, between this link
		/// and its neighbour away from neighbour. Reset then empties the donor, so the links are
		/// moved rather than copied. An empty list changes nothing.
		/// </summary>
		internal void SpliceAwayFrom(EdgeLink neighbor, EdgeLinkList list)
		{
			if (!list.IsEmpty())
			{
				if (neighbor == first)
				{
					second.ReplaceLink(this, list.LastLink());
					list.ConnectLastTo(second);
					second = list.FirstLink();
					list.ConnectFirstTo(this);
				}
				else if (neighbor == second)
				{
					first.ReplaceLink(this, list.LastLink());
					list.ConnectLastTo(first);
					first = list.FirstLink();
					list.ConnectFirstTo(this);
				}
				else
				{
					throw new System.Exception("Link not known!");
				}
				list.Reset();
			}
		}
		/// <summary>
		/// Puts link on the given side, with the same side of link facing the old neighbour. For
		/// example, side 1 makes link.second the old second and link.first this link.
		/// </summary>
		internal EdgeLink InsertAt(int side, EdgeLink link)
		{
			EdgeLink neighbor = GetLink(side);
			link.SetLink(side, neighbor);
			link.SetLink(side ^ 1, this);
			neighbor.ReplaceLink(this, link);
			SetLink(side, link);
			return link;
		}
		internal EdgeLink InsertAt(int side, EmbeddingEdge value)
		{
			return InsertAt(side, new EdgeLink(value, null, null));
		}
	}
}
