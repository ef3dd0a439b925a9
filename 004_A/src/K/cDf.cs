namespace k
{
	/// <summary> This class implements a bidirectional link of the local edge sequence of a node.</summary>
	sealed class cDf
	{
		/// <summary>index 0: previous link</summary>
		internal cDf M;
		/// <summary>index 1: next link</summary>
		internal cDf I;

		// refers to the element with which this link is correlated
		internal cDS Q;

		/// <summary>Initializes a new Class instance</summary>
		internal cDf(cDS element, cDf prev, cDf next)
		{
			// Links are direction-agnostic. Traversal uses D(previous), so a sequence can be
			// reversed by swapping its sentinels.
			Q = element;
			M = prev;
			I = next;
		}

		/// <summary>Method to return the element of this link</summary>
		internal cDS i()
		{
			return Q;
		}

		/// <summary> Method to return the link at the opposite side of the specified one</summary>
		/// <param name="l">one of the adjacent links</param>
		internal cDf D(cDf l)
		{
			// A sentinel has one null side, so D(null) yields its only neighbour.
			if (l == M)
			{
				return I;
			}
			else if (l == I)
			{
				return M;
			}
			else
			{
				throw new System.Exception("Link not known!");
			}
		}

		/// <summary>Accessor method for one of the links</summary>
		/// <param name="index">0: the previous link, otherwise: the next link</param>
		internal cDf Es(int index)
		{
			if (index == 0)
			{
				return M;
			}
			else
			{
				return I;
			}
		}

		/// <summary>Mutator method for one of the links</summary>
		/// <param name="index">0: the previous link, otherwise: the next link</param>
		/// <param name="l">the new link</param>
		internal void AF(int index, cDf l)
		{
			if (index == 0)
			{
				M = l;
			}
			else
			{
				I = l;
			}
		}

		/// <summary>Replaces an adjacent link</summary>
		/// <param name="l">is that link which has to be replaced</param>
		/// <param name="newlink">to replace the affected link</param>
		internal void Ad(cDf l, cDf newlink)
		{
			if (l == M)
			{
				M = newlink;
				return;
			}
			else if (l == I)
			{
				I = newlink;
				return;
			}
			else
			{
				throw new System.Exception("Link not known!");
			}
		}

		/// <summary>Method to return the relative index of the passed link</summary>
		/// <param name="l">is the link whose relative index is requested</param>
		/// <returns> 0, if it is the previous link and 1 for the next link</returns>
		internal int Es(cDf l)
		{
			if (l == M)
			{
				return 0;
			}
			else if (l == I)
			{
				return 1;
			}
			else
			{
				throw new System.Exception("Element not adjacent to this element!");
			}
		}

		/// <summary>Removes this link</summary>
		internal cDf l()
		{
			// Either side may be null at a sentinel. The link returns detached with both sides
			// null.
			if (M != null)
			{
				M.Ad(this, I);
			}
			if (I != null)
			{
				I.Ad(this, M);
			}
			M = null;
			I = null;

			return this;
		}

		/// <summary>Inserts a new link on the side opposite to the specified adjacent link.</summary>
		/// <param name="l">the adjacent link</param>
        /// <param name="newlink">the link to be inserted.</param>
		internal void AF(cDf l, cDf newlink)
		{
			// The side opposite l must be non-null, since that neighbour is repointed to newlink.
			if (l == M)
			{
				I.Ad(this, newlink);
				newlink.AF(1, I);
				
				I = newlink;
				newlink.AF(0, this);
			}
			else if (l == I)
			{
				M.Ad(this, newlink);
				newlink.AF(0, M);
				
				M = newlink;
				newlink.AF(1, this);
			}
			else
			{
				throw new System.Exception("Link not known!");
			}
		}

		/// <summary>Inserts the links of a sequence on the side opposite to the specified adjacent link and clears the sequence.</summary>
		/// <param name="l">the reference to the adjacent link</param>
		/// <param name="s">the sequence to include</param>
		internal void Ad(cDf l, cDk s)
		{
			// An empty sequence is a no-op. Otherwise its real links land between this link and
			// the neighbour opposite l, in order from s.O() to s.qs().
			if (!s.D())
			{
				if (l == M)
				{
					// s.qs() and s.O() are read while s's sentinels still reach its real links.
					// s.Eh and s.Eo repoint only the real links, so those reads stay valid until
					// s.J().
					I.Ad(this, s.qs());
					s.Eh(I);
					I = s.O();
					s.Eo(this);
				}
				else if (l == I)
				{
					M.Ad(this, s.qs());
					s.Eh(M);
					M = s.O();
					s.Eo(this);
				}
				else
				{
					throw new System.Exception("Link not known!");
				}
				// Resets s to empty. Its sentinels had been bypassed by the splice above.
				s.J();
			}
		}

		/// <summary>Inserts a new link before (0) or behind (1) this link.</summary>
		/// <param name="index">specifies whether the new link is inserted before (0) or behind (1) this link.</param>
		/// <param name="l">the new link</param>
		internal cDf Ad(int index, cDf l)
		{
			// The old neighbour is captured before AF(index, l) overwrites it. index ^ 1 maps 0 to
			// 1 and 1 to 0.
			cDf l_rep = Es(index);
			l.AF(index, l_rep);
			l.AF(index ^ 1, this);
			l_rep.Ad(this, l);
			AF(index, l);
			
			return l;
		}

		/// <summary>Creates a link around the element specified and inserts it before (0) or behind (1) this link.</summary>
        /// <param name="index">specifies whether the new link is inserted before (0) or behind (1) this link.</param>
		/// <param name="element">the new link's element</param>
		internal cDf Ad(int index, cDS element)
		{
			return Ad(index, new cDf(element, null, null));
		}
	}
}
