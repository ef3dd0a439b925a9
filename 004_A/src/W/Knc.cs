/*
 * Holds a sequence of KnH links between two sentinels, k at the head and j at the tail, each with
 * one null slot so that Rs(null) yields the sentinel's inner neighbour. Because links carry no
 * direction, S reverses the whole list in one step by swapping the sentinels. Splicing one Knc
 * into another moves its links over and leaves the source empty.
 */
namespace W
{
	internal sealed class Knc
	{
		private KnH k;
		private KnH j;
		internal Knc() 
		{
			// The sentinels start joined: k.W is j and j.f is k, so k.Rs(null) returns j, which v
			// reads as empty.
			k = new KnH(null, null, null);
			j = new KnH(null, null, k);
			k.jm(0, j);
		}
		internal bool v()
		{
			return (k.Rs(null) == j);
		}
		/// <summary>
		/// Restores the joined empty state; KnH.jD calls this after splicing this list's links
		/// elsewhere.
		/// </summary>
		internal void w()
		{
			k.jm(0, j);
			k.jm(1, null);
			j.jm(1, k);
			j.jm(0, null);
		}
		internal void S()
		{
			KnH head = k;
			k = j;
			j = head;
		}
		public sB J()
		{
			return new LinkCursor(this);
		}
		
		private sealed class LinkCursor:sB
		{
			internal KnH previous;
			internal KnH current;
			private readonly Knc owner;
	
			public LinkCursor(Knc list)
			{
				owner = list;
				previous = null;
				current = owner.k;
			}
	
			public bool g
			{
				get
				{
					// True while the step after current is not the tail sentinel.
					return !(current.Rs(previous) == owner.j);
				}
			}
	
			public object Y()
			{
				KnH last = current;
				current = current.Rs(previous);
				previous = last;
				return current.r();
			}
	
			/// <summary>
			/// Steps back one link and unlinks the link the last Y returned, so the next Y
			/// continues with the following link; a Y must come first.
			/// </summary>
			public void X()
			{
				KnH last = previous;
				previous = previous.Rs(current);
				current = last;
				current.Rs(previous).v();
			}
		}

		internal KnH RH(Kni element)
		{
			KnH link = new KnH(element, null, null);
			RH(link);
			return link;
		}
		internal void RH(KnH link)
		{
			// Takes the link before the last one, so jm inserts the new link on the far side of
			// the last link, next to j; on an empty list the last link is k, and its null slot
			// plays that role.
			KnH neighbour = j.Rs(null).Rs(j);
			(j.Rs(null)).jm(neighbour, link);
		}
		internal KnH Rp(Kni element)
		{
			KnH link = new KnH(element, null, null);
			Rn(link);
			return link;
		}
		internal void Rn(KnH link)
		{
			// k's null slot is its outer side, so the new link goes between k and the first link.
			k.jm(null, link);
		}
		internal void RH(Knc list)
		{
			KnH neighbour = j.Rs(null).Rs(j);
			(j.Rs(null)).jD(neighbour, list);
		}
		internal void Rp(Knc list)
		{
			k.jD(null, list);
		}
		/// <summary>
		/// Reverses the argument list in place before appending it, so its links arrive in reverse
		/// order.
		/// </summary>
		internal void Rn(Knc list)
		{
			list.S();
			RH(list);
		}
		internal void RX(Knc list)
		{
			list.S();
			Rp(list);
		}
		internal void RX(Kni element)
		{
			// Stops on the first link whose element matches and unlinks it with X.
			sB cursor = J();
			while (cursor.g)
			{
				if (cursor.Y() == element)
				{
					break;
				}
			}
			cursor.X();
		}
		internal KnH x()
		{
			return k.Rs(null);
		}
		internal KnH t()
		{
			return j.Rs(null);
		}
		internal KnH r()
		{
			return k;
		}
		internal KnH z()
		{
			return j;
		}
		internal Kni dd()
		{
			return (k.Rs(null).r());
		}
		internal Kni dE()
		{
			return (j.Rs(null).r());
		}
		internal Kni du()
		{
			KnH link = (k.Rs(null));
			if (link != null)
			{
				link = (link.Rs(k));
			}
			return (link.r());
		}
		internal KnH dY()
		{
			KnH link = (k.Rs(null));
			if (link != null)
			{
				link = (link.Rs(k));
			}
			return link;
		}
		internal Kni dc()
		{
			KnH link = j.Rs(null).Rs(j);
			if (link != null)
			{
				return link.r();
			}
			else
			{
				return null;
			}
		}
		internal KnH dv()
		{
			KnH link = j.Rs(null).Rs(j);
			if (link != null)
			{
				return link;
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Rewires only the last link's slot that points at j; KnH's splice needs this step before
		/// it resets the list with w.
		/// </summary>
		internal void Rp(KnH link)
		{
			(j.Rs(null)).jD(j, link);
		}
		internal void RX(KnH link)
		{
			(k.Rs(null)).jD(k, link);
		}
		/// <summary>
		/// Returns the element at the opposite end of the list; element must be at one of the ends.
		/// </summary>
		internal Kni Rn(Kni element)
		{
			if (!v())
			{
				if (j.Rs(null).r() == element)
				{
					return k.Rs(null).r();
				}
				if (k.Rs(null).r() == element)
				{
					return j.Rs(null).r();
				}
				throw new System.Exception("Element " + element + " is not at one of the ends of the list " + this + "!");
			}
			throw new System.Exception("Cannot search for the opposite element if list is empty!");
		}
		/// <summary>
		/// True when the list is non-empty and its first and last elements differ, so false for a
		/// single link or when both ends hold the same edge.
		/// </summary>
		internal bool dw()
		{
			return (!v() && !((k.Rs(null).r() == j.Rs(null).r())));
		}
		public override string ToString()
		{
			string text = "[";
			sB cursor = J();
			while (cursor.g)
			{
				if (text != "[")
				{
					text = text + ", ";
				}
				text = text + "(" + cursor.Y() + ")";
			}
			return text + "]";
		}
	}
}
