/*
 * A doubly linked list of LeB entries between two sentinels, head and tail, each of which keeps
 * one null link. Because entries have no fixed direction, swapping the sentinels in C() reverses
 * the whole list at once. Whole lists can be spliced in at either end, and the donor list is left
 * empty. The ends are reached through head.y(null) and tail.y(null), which return the other
 * sentinel when the list is empty.
 */
namespace i
{
	internal sealed class LeL
	{
		private LeB head;

		private LeB tail;

		internal LeL()
		{
			head = new LeB(null, null, null);
			tail = new LeB(null, null, head);
			head.Ia(0, tail);
		}

		internal bool s()
		{
			return head.y(null) == tail;
		}

		internal void E()
		{
			head.Ia(0, tail);
			head.Ia(1, null);
			tail.Ia(1, head);
			tail.Ia(0, null);
		}

		internal void C()
		{
			LeB swap = head;
			head = tail;
			tail = swap;
		}

		public BB U()
		{
			return new EntryCursor(this);
		}

		internal LeB FI(LeN edge)
		{
			LeB entry = new LeB(edge, null, null);
			this.FI(entry);
			return entry;
		}

		/// <summary>
		/// before is the last entry's neighbour away from tail, or null when the list is empty and
		/// the last entry is head itself; inserting away from before puts entry just in front of
		/// tail.
		/// </summary>
		internal void FI(LeB entry)
		{
			LeB before = tail.y(null).y(tail);
			tail.y(null).Ia(before, entry);
		}

		internal LeB Fx(LeN edge)
		{
			LeB entry = new LeB(edge, null, null);
			Fb(entry);
			return entry;
		}

		internal void Fb(LeB entry)
		{
			head.Ia(null, entry);
		}

		internal void FI(LeL other)
		{
			LeB before = tail.y(null).y(tail);
			tail.y(null).IW(before, other);
		}

		internal void Fx(LeL other)
		{
			head.IW(null, other);
		}

		/// <summary>
		/// Appends other's entries in reverse order, because other is reversed first; other ends up
		/// empty.
		/// </summary>
		internal void Fb(LeL other)
		{
			other.C();
			this.FI(other);
		}

		internal void FS(LeL other)
		{
			other.C();
			this.Fx(other);
		}

		/// <summary>
		/// Walks from the front and removes, through the cursor, the first entry whose edge is the
		/// given one.
		/// </summary>
		internal void FS(LeN edge)
		{
			BB cursor = U();
			while (cursor.l)
			{
				if (cursor.u() == edge)
				{
					break;
				}
			}
			cursor.I();
		}

		internal LeB X()
		{
			return head.y(null);
		}

		internal LeB r()
		{
			return tail.y(null);
		}

		internal LeB z()
		{
			return head;
		}

		internal LeB HM()
		{
			return tail;
		}

		internal LeN HH()
		{
			return head.y(null).w();
		}

		internal LeN HP()
		{
			return tail.y(null).w();
		}

		/// <summary>
		/// Returns the second entry's edge, or null when there is none.
		/// </summary>
		internal LeN Hs()
		{
			LeB entry = Ho();
			return (entry != null) ? entry.w() : null;
		}

		/// <summary>
		/// Returns null when the list is empty; with one entry it returns the tail sentinel, whose
		/// edge is null.
		/// </summary>
		internal LeB Ho()
		{
			LeB entry = head.y(null);
			if (entry != null)
			{
				entry = entry.y(head);
			}
			return entry;
		}

		internal LeN Ha()
		{
			LeB entry = tail.y(null).y(tail);
			if (entry != null)
			{
				return entry.w();
			}
			return null;
		}

		internal LeB HY()
		{
			LeB entry = tail.y(null).y(tail);
			if (entry != null)
			{
				return entry;
			}
			return null;
		}

		internal void Fx(LeB entry)
		{
			tail.y(null).IW(tail, entry);
		}

		internal void FS(LeB entry)
		{
			head.y(null).IW(head, entry);
		}

		internal LeN Fb(LeN edge)
		{
			if (s())
			{
				throw new System.Exception("Cannot search for the opposite element if list is empty!");
			}
			if (head.y(null).w() == edge)
			{
				return tail.y(null).w();
			}
			if (tail.y(null).w() == edge)
			{
				return head.y(null).w();
			}
			string[] parts = new string[5]
			{
				"Element ",
				Sr.i<object>(edge, 923, 909),
				" is not at one of the ends of the list ",
				Sr.i<object>(this, 787, 773),
				"!"
			};
			throw new System.Exception(LNL.Ykj.Q(parts, '̦', 887));
		}

		/// <summary>
		/// True only when the first and last entries hold different edges, so one entry, or two
		/// entries with the same edge, gives false.
		/// </summary>
		internal bool Hn()
		{
			if (s())
			{
				return false;
			}
			return head.y(null).w() != tail.y(null).w();
		}

		public override string ToString()
		{
			string text = "[";
			BB cursor = U();
			while (cursor.l)
			{
				if (BS.wY.w<string, string>(text, "[", 'V', '\u0010'))
				{
					text = jP.h<string, string>(text, ", ", 450, 390);
				}
				text = LeQ.YnL.c<string, string, string, string>(text, "(", Sr.i<object>(cursor.u(), 811, 829), ")", 427, 'ǣ');
			}
			return text + "]";
		}

		private sealed class EntryCursor : BB
		{
			internal LeB previous;

			internal LeB current;

			private readonly LeL owner;

			public EntryCursor(LeL list)
			{
				owner = list;
				previous = null;
				current = owner.head;
			}

			public bool l
			{
				get
				{
					return current.y(previous) != owner.tail;
				}
			}

			/// <summary>
			/// Moves one entry forward, using previous to pick the direction, and returns that
			/// entry's edge.
			/// </summary>
			public object u()
			{
				LeB step = current;
				current = current.y(previous);
				previous = step;
				return current.w();
			}

			/// <summary>
			/// Removes the entry last returned by u() and steps back to its predecessor, so the
			/// next u() yields the entry after the removed one.
			/// </summary>
			public void I()
			{
				LeB step = previous;
				previous = previous.y(current);
				current = step;
				current.y(previous).s();
			}
		}
	}
}
