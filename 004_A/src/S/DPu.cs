/*
 * Each DPu is one link in DPK's edge list, holding a DPR and two neighbour links, A and H. DPK
 * reverses its list by swapping its sentinels, so neither side of a link is fixed as "next". Most
 * methods therefore take the neighbour the caller came from and act on the opposite side.
 */
using System;

namespace S
{
	/// <summary>
	/// Implementation class for maintaining a link to both sides of an element.
	/// </summary>
	internal sealed class DPu
	{
		internal DPu A;
		internal DPu H;
		internal DPR E;

		internal DPu(DPR element, DPu LinkAfter, DPu LinkBefore) {
			E = element;
			A = LinkAfter;
			H = LinkBefore;
		}

		internal DPR fp() {
			return E;
		}

		/// <summary>
		/// Returns the neighbour on the other side of the given one.
		/// </summary>
		internal DPu P(DPu neighbour) {
			// If A and H are the same link, this first branch wins and H is returned.
			if (neighbour == A) {
				return H;
			} else {
				if (neighbour == H) {
					 return A;
					} else {
					throw new Exception("Link not known!");
				}
			}
		}

		internal DPu Vd(int dir) {
			return  dir == 0 ? A : H;
		}

		internal void dl(int dir, DPu link) {
			if (dir == 0) {
				A = link;
			} else {
				H = link;
			}
		}

		internal void du(DPu old, DPu replacement) {
			if (old == A) {
				A = replacement;
				return;
			}
			if (old == H) {
				H = replacement;
				return;
			}
			throw new Exception("Link not known!");
		}

		internal int Vd(DPu neighbour) {
			if (neighbour == A) {
				return 0;
			}
			if (neighbour == H) {
				return 1;
			}
			throw new Exception("Element not adjacent to this element!");
		}

		/// <summary>
		/// Joins A and H to each other and then clears both, so the link can be reinserted. A null
		/// side, as on a sentinel's outer end, is skipped.
		/// </summary>
		internal DPu fO() {
			if (A != null) {
				A.du(this, H);
			}
			if (H != null) {
				H.du(this, A);
			}
			A = null;
			H = null;
			return this;
		}

		/// <summary>
		/// Inserts link on the side away from neighbour. For example, with neighbour == A, the
		/// order A, this, H becomes A, this, link, H.
		/// </summary>
		internal void dl(DPu neighbour, DPu link) {
			if (neighbour == A) {
				H.du(this, link);
				link.dl(1, H);
				H = link;
				link.dl(0, this);
				return;
			}
			if (neighbour == H) {
				A.du(this, link);
				link.dl(0, A);
				A = link;
				link.dl(1, this);
				return;
			}
			throw new Exception("Link not known!");
		}

		/// <summary>
		/// Splices every link of list between this and its side away from neighbour, then resets
		/// list to empty. An empty list changes nothing.
		/// </summary>
		internal void du(DPu neighbour, DPK list) {
			if (!list.H()) {
				if (neighbour == A) {
					H.du(this, list.J());
					list.VS(H);
					H = list.P();
					list.Vw(this);
				} else {
					if (neighbour == H) {
						A.du(this, list.J());
						list.VS(A);
						A = list.P();
						list.Vw(this);
					} else {
						throw new Exception("Link not known!");
					}
				}
				list.M();
			}
		}

		/// <summary>
		/// dir 0 selects side A; any other value selects side H.
		/// </summary>
		internal DPu du(int dir, DPu link) {
			DPu neighbour = Vd(dir);
			link.dl(dir, neighbour);
			link.dl(dir ^ 1, this);
			neighbour.du(this, link);
			dl(dir, link);
			return link;
		}

		internal DPu du(int dir, DPR element) {
			return du(dir, new DPu(element, null, null));
		}
	}
}
