namespace d
{
	using System;

	using IR = zaldaNia.jalsaTro.Algorithms.IR;

	/// <summary>
	/// Doubly linked list implemented as circular list with dummy entry. 
	/// the elements in this list are entries
	/// </summary>
	internal sealed class mEJ
	{
		internal mEN R;

		internal mEJ()
		{
			R = new mEN(null, null, null);
			// The empty list is the dummy linked to itself in both directions, and U() tests
			// exactly that.
			R.DG(R);
			R.F(R);
		}

		/// <returns> whether the list has 0 elements </returns>
		internal bool U()
		{
			return R.y() == R;
		}

		/// <returns> the elements of the list from first to the last
		///  </returns>
		public IR L()
		{
			return new mEJ.EntryIterator(this);
		}

		/// <summary>
		/// appends an entry for tail at the end of the list (but before the dummy element)
		/// </summary>
		internal mEN Di(mEp tail)
		{
			// The dummy's previous entry is the last element, so inserting after it appends.
			return R.Q.DG(tail);
		}

		/// <param name="pos"> to be added to list - CAN handle sentinels, too! </param>
		internal void Di(mEN pos)
		{
			R.Q.L(pos);
		}

		internal mEN DT(mEp head)
		{
			return R.DG(head);
		}

		internal void DT(mEN pos)
		{
			R.L(pos);
		}

		/// <summary>
		/// inserts the given list after the last element of this list.
		/// </summary>
		internal void y(mEJ list)
		{
			// Splices all entries of list after the last entry, but list's own dummy still points
			// to them.
			I().DG(list);
		}

		/// <summary>
		/// inserts list at the front of the list (right after the dummy element).
		/// </summary>
		internal void Di(mEJ list)
		{
			R.DG(list);
		}

		internal void DT(mEJ list)
		{
			// Reversing first places list's entries in reverse order.
			list.ef();
			y(list);
		}

		internal void Q(mEJ list)
		{
			list.ef();
			Di(list);
		}

		/// <returns> the first (at index one) element in the list </returns>
		internal mEN j()
		{
			return R.E;
		}

		/// <returns> the last element in the list </returns>
		internal mEN I()
		{
			return R.Q;
		}

		/// <returns> the first element removed from the list </returns>
		internal mEp eW()
		{
			mEN listEnd = R.E;
			// The dummy, R, marks an empty list; removing from it would unlink the sentinel.
			if (listEnd != R)
			{ // if list is not empty
				mEp element = listEnd.e();
				listEnd.B();
				return element;
			}
			else
			{
				throw new Exception("List is empty! Cannot remove any elements!");
			}
		}

		/// <returns> the last element removed from the list </returns>
		internal mEp ee()
		{
			mEN listEnd = R.Q;
			if (listEnd != R)
			{ // if list is not empty
				mEp element = listEnd.e();
				listEnd.B();
				return element;
			}
			else
			{
				throw new Exception("List is empty! Cannot remove any elements!");
			}
		}

		/// <returns> the first element within the list </returns>
		internal mEp eC()
		{
			// On an empty list this returns the dummy's null element rather than throwing.
			return R.E.e();
		}

		/// <returns> the last element of the list </returns>
		internal mEp eR()
		{
			return R.Q.e();
		}

		/// <summary>
		/// list is reversed in o(n) + const time for n elements, cur_entry becomes invalid
		/// </summary>
		internal void ef()
		{
			mEN it = null;
			mEN curEntry = R;
			// Swaps next and prev in every entry, the dummy included; after the swap, r() is the
			// old next, so the walk goes forward.
			do
			{
				it = curEntry.y();
				curEntry.DG(curEntry.r());
				curEntry.F(it);
				curEntry = curEntry.r();
			} while (curEntry != R);
		}

		/// <returns> list of elements as string </returns>
		public override string ToString()
		{
			string s = "[";
			IR it = L();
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

		private sealed class EntryIterator : IR
		{
			internal mEN x; // last element returned

			private readonly mEJ list;

			public EntryIterator(mEJ a)
			{
				list = a;
				x = list.R;
			}

			public bool F
			{
				get
				{
					// Iteration ends when the walk comes back to the dummy.
					return x.E != list.R;
				}
			}

			public object J()
			{
				x = x.E;
				return x.e();
			}

			public void o()
			{
				// Steps back so that the next J() returns the entry after the removed one.
				mEN previous = x.Q;
				x.B();
				x = previous;
			}
		}
	}
}
