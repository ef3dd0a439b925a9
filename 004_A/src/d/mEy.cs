namespace d
{
	/// <summary>
	/// ListEntry is used in a doubly linked list to implement the link.
	/// Each list entry has a reference to an element, and contains references
	/// to its two neighbours in the list.
	/// The links in the list are represented by instances of this class.
	/// </summary>
	internal sealed class mEy
	{
		/// <summary>
		/// Reference to element a in the list entry </summary>
		internal mEE F; // element in a list entry

		/// <summary>
		/// Pointer to listEntry that is directly adjacent to this entry </summary>
		internal mEy Y;

		/// <summary>
		/// The other pointer to a directly adjacent listEntry </summary>
		internal mEy C;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="elem"> The elem we want to be included in the list </param>
		/// <param name="ref1"> the pointer to another existing listEntry </param>
		/// <param name="ref2"> the pointer to another existing listEntry </param>
		internal mEy(mEE elem, mEy ref1, mEy ref2)
		{
			F = elem;
			Y = ref1;
			C = ref2;
		}

		internal mEE I()
		{
			return F;
		}

		/// <summary>
		/// Find the listEntry on the other side of the given adjacent entry. </summary>
		/// <param name="a"> the adjacent entry we come from </param>
		/// <returns> the other directly adjacent listEntry </returns>
		internal mEy B(mEy a)
		{
			// A link is found by identity against either slot, so entries have no fixed forward
			// direction and the caller supplies the side it came from.
			if (a == Y)
			{
				return C;
			}
			else if (a == C)
			{
				return Y;
			}
			throw new System.Exception("Link not known!");
		}

		internal mEy Hq(int a)
		{
			if (a == 0)
			{
				return Y;
			}
			return C;
		}

		internal void Cf(int a, mEy ex)
		{
			if (a == 0)
			{
				Y = ex;
			}
			else
			{
				C = ex;
			}
		}

		/// <summary>
		/// Replaces the link to an adjacent entry by a link to another entry.
		/// </summary>
		/// <param name="a"> currently adjacent entry </param>
		/// <param name="b"> entry that replaces it </param>
		internal void CE(mEy a, mEy b)
		{
			if (a == Y)
			{
				Y = b;
			}
			else if (a == C)
			{
				C = b;
			}
			else
			{
				throw new System.Exception("Link not known!");
			}
		}

		internal int Hq(mEy a)
		{
			if (a == Y)
			{
				return 0;
			}
			else if (a == C)
			{
				return 1;
			}
			throw new System.Exception("Element not adjacent to this element!");
		}

		/// <summary>
		/// Joins the two neighbours to each other and then clears both links, so the entry is
		/// unlinked but can be used again.
		/// </summary>
		internal mEy r()
		{
			if (Y != null)
			{
				Y.CE(this, C);
			}
			if (C != null)
			{
				C.CE(this, Y);
			}

			Y = null;
			C = null;

			return this;
		}

		internal void Cf(mEy a, mEy b)
		{
			if (a == Y)
			{
				// Inserts b on the far side from a; both of b's slots are set, with slot 0 or 1
				// depending on the side.
				C.CE(this, b);
				b.Cf(1, C);
				C = b;
				b.Cf(0, this);
			}
			else if (a == C)
			{
				Y.CE(this, b);
				b.Cf(0, Y);
				Y = b;
				b.Cf(1, this);
			}
			else
			{
				throw new System.Exception("Link not known!");
			}
		}


		/// <param name="a"> the adjacent entry on the side opposite to the insertion </param>
		/// <param name="b"> the list to be inserted next to this element </param>
		internal void CE(mEy a, mED b)
		{
			// Splicing in an empty list changes nothing, and so avoids linking the sentinels
			// together.
			if (!(b.Q()))
			{
				if (a == Y)
				{
					C.CE(this, b.iN());
					b.Hu(C);
					C = b.iB();
					b.Hk(this);
				}
				else if (a == C)
				{
					Y.CE(this, b.iN());
					b.Hu(Y);
					Y = b.iB();
					b.Hk(this);
				}
				else
				{
					throw new System.Exception("Link not known!");
				}
				// Empties b afterwards, because its entries now belong to this list.
				b.B();
			}
		}

		internal mEy CE(int dir, mEy ins)
		{
			mEy old = Hq(dir);

			// dir must be 0 or 1; ins is placed between this entry and its neighbour in slot dir.
			ins.Cf(dir, old);
			ins.Cf(dir ^ 1, this);
			old.CE(this, ins);
			this.Cf(dir, ins);

			return ins;
		}

		internal mEy CE(int dir, mEE obj)
		{
			return this.CE(dir, new mEy(obj, null, null));
		}
	}
}
