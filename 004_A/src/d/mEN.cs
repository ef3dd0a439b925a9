namespace d
{
	/// <summary>
	/// entry of a Planarity_DLList (that serves as a buildingblock element for BRStructures, for instance)
	/// </summary>
	internal sealed class mEN
	{
		
		internal mEp cbd;

		internal mEN E; // pointer to the next element

		internal mEN Q; // pointer to the previous element

		internal mEN(mEp element, mEN next, mEN prev)
		{
			cbd = element;
			E = next;
			Q = prev;
		}

		internal mEp e()
		{
			return cbd;
		}


		/// <param name="next"> the 'next' pointer of this list entry (double-link) </param>
		internal void DG(mEN next)
		{
			E = next;
		}

		/// <param name="prev"> the 'prev' pointer of this list entry (double-link) </param>
		internal void F(mEN prev)
		{
			Q = prev;
		}

		/// <returns> the next list element (in a doubly linked list) </returns>
		internal mEN y()
		{
			return E;
		}

		/// <returns> the previous list element (in a doubly linked list) </returns>
		internal mEN r()
		{
			return Q;
		}

		/// <summary>
		/// 'unhooks' this list entry, so that its neighbours are connected directly. </summary>
		internal void B()
		{
			// The entry keeps its own pointers, so it can be inserted again.
			E.F(Q);
			Q.DG(E);
		}

		/// <summary>
		/// puts an existing list entry into the list, right after this entry. </summary>
		/// <param name="entry_new"> entry that is going to be included in list </param>
		internal void L(mEN entry_new)
		{
			// Sets the new entry's pointers first and then redirects the neighbours, in that
			// order, so E is read before it is changed.
			entry_new.DG(E); // (1 ) hook new entry and old entry together
			entry_new.F(this);
			E.F(entry_new);
			DG(entry_new); // (2)
		}

		/// <param name="other"> the list to be included after this entry </param>
		internal void DG(mEJ other)
		{
			if (!other.U())
			{                               // if other list is not empty
				// Splices other's whole chain in after this entry without touching other's dummy;
				// other still refers to the moved entries.
				E.F(other.I());        // (1)
				other.I().DG(E);       //(2)
				DG(other.j());          // (3)
				other.j().F(this);     // (4)
			}

		}

		/// <summary>
		/// inserts a new entry for element right after this entry
		/// </summary>
		internal mEN DG(mEp element)
		{
			mEN entry_new = new mEN(element, E, this);
			E.F(entry_new); // (2)
			DG(entry_new);
			return entry_new;
		}

	}
}
