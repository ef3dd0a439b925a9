namespace d
{
	using System;

	using IR = zaldaNia.jalsaTro.Algorithms.IR;

	/// <summary>
	/// Doubly linked, circular, adjacency list.
	/// </summary>
	internal sealed class mED
	{
		/// <summary>
		/// The head and tail sentinels hold no element; z() swaps them to reverse the whole list in
		/// O(1).
		/// </summary>
		private mEy head; // expected head

		private mEy tail; // expected tail

		internal mED()
		{
			head = new mEy(null, null, null);
			tail = new mEy(null, null, head);
			// Links the sentinels to each other through slot 0, so an empty list is head and tail
			// pointing at each other.
			head.Cf(0, tail);
		}

		/// <summary>
		/// Determines if list is empty.
		/// </summary>
		internal bool Q()
		{
			// The list is empty when the entry past head, coming from outside (null), is tail
			// itself.
			return head.B(null) == tail;
		}

		/// <summary>
		/// the list becomes empty.
		/// </summary>
		internal void B()
		{
			// Resets both sentinels so that the spliced-out entries are no longer reachable from
			// this list.
			head.Cf(0, tail);
			head.Cf(1, null);
			tail.Cf(1, head);
			tail.Cf(0, null);
		}

		internal void z()
		{
			mEy e = head;
			head = tail;
			tail = e;
		}

		/// <returns> iteration of the list's elements </returns>
		public IR iQ()
		{
			return new mED.ElementIterator(this);
		}

		internal mEy HD(mEE obj)
		{
			mEy ex = new mEy(obj, null, null);
			HD(ex);

			return ex;
		}


		internal void HD(mEy ex)
		{
			// Finds the entry before tail, then inserts ex on tail's side of that entry, which
			// appends ex.
			mEy e = (tail.B(null)).B(tail);
			tail.B(null).Cf(e, ex);
		}

		internal mEy Hu(mEE obj)
		{
			mEy ex = new mEy(obj, null, null);
			Hs(ex);

			return ex;
		}

		internal void Hs(mEy ex)
		{
			head.Cf(null, ex);
		}

		/// <summary>
		/// Splicing empties olist2 through its B(); an empty olist2 changes nothing.
		/// </summary>
		internal void HD(mED olist2)
		{
			mEy e = (tail.B(null)).B(tail);
			tail.B(null).CE(e, olist2);
		}

		internal void Hu(mED olist2)
		{
			head.CE(null, olist2);
		}

		internal void Hs(mED olist2)
		{
			// Reversing olist2 first means it is spliced in reversed order.
			olist2.z();
			HD(olist2);
		}

		internal void Hk(mED olist2)
		{
			olist2.z();
			Hu(olist2);
		}

		internal void Hk(mEE obj)
		{
			// Removes the first match. If obj is not found, nothing is removed.
			IR it = iQ();
			while (it.F)
			{
				if ((mEE)it.J() == obj)
				{
					it.o();
					return;
				}
			}
		}

		/// <returns> first link (adjacent to head - not data-link) </returns>
		internal mEy iB()
		{
			return head.B(null);
		}

		/// <returns> last link (adjacent to tail - not data-link) </returns>
		internal mEy iN()
		{
			return tail.B(null);
		}

		/// <returns> head element, sentinel (not a real data-link) </returns>
		internal mEy iS()
		{
			return head;
		}

		/// <returns> tailing element, sentinel (not a real data-link) </returns>
		internal mEy iF()
		{
			return tail;
		}

		/// <returns> first element of doubly linked list (null if empty) </returns>
		internal mEE ih()
		{
			return (head.B(null)).I();
		}

		/// <returns> last element of doubly linked list (null if empty) </returns>
		internal mEE ig()
		{
			return (tail.B(null)).I();
		}

		/// <returns> second to first element of doubly linked list
		/// (first element, if list is of size 1) </returns>
		internal mEE iO()
		{
			// Throws NullReferenceException when the list is empty, because x ends as the tail
			// sentinel's neighbour, which is null.
			mEy x = head.B(null);
			if (x != null)
			{
				x = x.B(head);
			}
			return x.I();
		}

		/// <returns> second to last element of doubly linked list
		/// (last element, if list is of size 1) </returns>
		internal mEy iz()
		{
			mEy x = head.B(null);
			if (x != null)
			{
				x = x.B(head);
			}
			return x;
		}

		internal mEE Qx()
		{
			mEy x = (tail.B(null)).B(tail);
			if (x != null)
			{
				return x.I();
			}
			return null;
		}

		internal mEy Qi()
		{
			mEy x = (tail.B(null)).B(tail);
			if (x != null)
			{
				return x;
			}
			return null;
		}

		internal void Hu(mEy ex)
		{
			tail.B(null).CE(tail, ex);
		}

		internal void Hk(mEy ex)
		{
			head.B(null).CE(head, ex);
		}

		/// <summary>
		/// Returns the opposite element of a list element. This is useful when working
		/// with doubly linked list that are really lists of shortcut edges containing
		/// primitive elements at their ends.
		/// </summary>
		/// <param name="obj"> the shortcutdge whole opposite entry is supposed to be found. Should be
		///            either head or tail of a list </param>
		/// <returns> the element at the end of the list opposite to the parameter element </returns>
		internal mEE Hs(mEE obj)
		{
			if (!Q())
			{                     /* if list not empty */
				if (tail.B(null).I() == obj)
				{
					return head.B(null).I();
				}
				if (head.B(null).I() == obj)
				{
					return tail.B(null).I();
				}
				throw new Exception("Element " + obj + " is not at one of the ends of the list " + this + "!");
			}
			throw new Exception("Cannot search for the opposite element if list is empty!");
		}

		internal bool QQ()
		{
			// True only when the list is non-empty and its first and last elements differ, so a
			// list of one element, or one object at both ends, counts as single-ended.
			return (!Q() && !(head.B(null).I() == tail.B(null).I()));
		}

		/// <returns> list of elements as string </returns>
		public override string ToString()
		{
			string s = "[";
			IR it = iQ();
			while (it.F)
			{
				if (s != "[")
				{
					s = s + ", ";
				}
				s = s + "(" + it.J() + ")";
			}
			return s + "]";
		}


		/// <summary>
		/// Entries have no fixed direction, so the walk keeps the previous entry in order to pick
		/// the other neighbour at each step.
		/// </summary>
		private sealed class ElementIterator : IR
		{
			internal mEy last; // last element returned
			internal mEy current; // next element to be returned

			private readonly mED list;

			public ElementIterator(mED a)
			{
				list = a;
				last = null;
				current = list.head;
			}

			public bool F
			{
				get
				{
					return current.B(last) != list.tail;
				}
			}

			public object J()
			{
				mEy prev = current;
				current = current.B(last);
				last = prev;

				return current.I(); // next element
			}

			public void o()
			{
				mEy prev = last;
				last = last.B(current);
				current = prev;

				// Steps back one entry and then unlinks the entry that was last returned.
				current.B(last).r();
			}
		}
	}
}
