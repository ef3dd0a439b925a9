namespace k
{
	/// <summary> Linear view of wrapping structure elements that allows appending or prepending crossings.</summary>
	sealed class cDA
	{
		/// <summary>Sentinel element of the wrapping structure.</summary>
		internal cDO M;
		
		/// <summary>Creates a new empty view.</summary>
		internal cDA()
		{
			// The sentinel holds no crossing. Its X and cbm links close the ring, so H() is M.X
			// and O() is M.cbm, and both equal M when the view is empty.
			M = new cDO(null, null, null);
			
			// initial connection to itself, i.e. empty wrapping structure.
			M.EI(M);
			M.u(M);
		}

		/// <summary>Method to find out whether this view is empty.</summary>
		/// <returns> TRUE if it is empty</returns>
		internal bool J()
		{
			// Only X is tested. The cDO insert and remove methods keep both links consistent, so
			// M.cbm is also M whenever M.X is.
			return (M.H() == M);
		}
		
		/// <summary>Creates a cursor to iterate externally.</summary>
		public Tk l()
		{
			// The cursor walks along X links from the sentinel, so it yields H() first and O()
			// last.
			return new Les(this);
		}
		
		/// <summary>Inserts a new element before the trail element.</summary>
		/// <returns> a reference to the wrapping element</returns>
		internal cDO Ed(cDU crossing)
		{
			// M.cbm.X is M, so the new element lands between M and the old M.cbm and becomes the
			// new O().
			return M.cbm.EI(crossing);
		}

		/// <summary>Inserts a wrapping structure piece before the trail element.</summary>
		internal void Ed(cDO wrapper)
		{
			// The wrapper must not sit in another ring. Its links are overwritten without being
			// unlinked from where they pointed.
			M.cbm.O(wrapper);
		}

		/// <summary>Inserts a new element at the trail of the linear view.</summary>
		/// <returns> a reference to the wrapping element</returns>
		internal cDO EL(cDU crossing)
		{
			// The new element lands between M.X and M and becomes the new H().
			return M.EI(crossing);
		}

		/// <summary>Inserts a wrapping structure piece at the trail of the linear view.</summary>
		internal void EL(cDO wrapper)
		{
			M.O(wrapper);
		}

		/// <summary>Inserts all the elements of a second view before the trail element of the current one.</summary>
		/// <param name="view">is that view to be inserted</param>
		internal void O(cDA view)
		{
			// The donor's sentinel keeps its old links and still points at the moved elements, so
			// the donor view must not be used afterwards.
			O().EI(view);
		}

		/// <summary>Inserts all the elements of a second view at the trail of the current one.</summary>
		/// <param name="view">is that view to be inserted</param>
		internal void Ed(cDA view)
		{
			M.EI(view);
		}

		/// <summary>Reverses a second view and inserts its elements before the trail element of the current one.</summary>
		/// <param name="view">is that view to be inserted</param>
		internal void EL(cDA view)
		{
			// The donor view is reversed in place before it is spliced.
			view.Jf();
			
			// now merge the views
			O(view);
		}

		/// <summary>Reverses a second view and inserts its elements at the trail of the current one.</summary>
		/// <param name="view">is that view to be inserted</param>
		internal void u(cDA view)
		{
			view.Jf();
			
			// now merge the views
			Ed(view);
		}

		/// <summary>Accessor method for getting the head of the linear view.</summary>
		internal cDO H()
		{
			return M.X;
		}

		/// <summary>Accessor method for getting the trail of the linear view.</summary>
		internal cDO O()
		{
			return M.cbm;
		}

		/// <summary>Removes the element at the head end of the linear view.</summary>
        /// <returns>The now removed element.</returns>
		internal cDU JM()
		{
			// The removed cDO is only bridged over. The crossing's own wrapper reference (cDU.Ep)
			// is left as it was.
			cDO help = M.X;
			
			if (help != M)
			{
				cDU removedElem = help.P();
				help.D(); // effectively removes it
				
				return removedElem;
			}
			else
			{
				throw new System.Exception("List is empty! Cannot remove any elements!");
			}
		}

		/// <summary>Removes the element at the trail end of the linear view.</summary>
        /// <returns>The now removed element.</returns>
		internal cDU JJ()
		{
			cDO help = M.cbm;
			
			if (help != M)
			{
				cDU removedElem = help.P();
				help.D(); // effectively removes it
				return removedElem;
			}
			else
			{
				throw new System.Exception("List is empty! Cannot remove any elements!");
			}
		}

		/// <summary> Accessor method for the element at the head of the linear view.</summary>
		internal cDU JB()
		{
			// On an empty view this reads the sentinel's crossing, which is null. cDl.Ej and
			// cDl.EM rely on that null.
			return M.X.P();
		}

		/// <summary> Accessor method for the element at the trail of the linear view.</summary>
		internal cDU JW()
		{
			return M.cbm.P();
		}

        /// <summary>Swaps the next/previous links of all wrapping structure elements.</summary>
		internal void Jf()
		{
			// Every node's two links are swapped, the sentinel included, so the ring stays closed
			// and H() and O() trade places. An empty view runs one pass on M alone.
			cDO help = null;
			cDO nextWrappingStructure = M;
			do
			{
				help = nextWrappingStructure.H();
				nextWrappingStructure.EI(nextWrappingStructure.V());
				nextWrappingStructure.u(help);
				// After the swap V() returns the old X, so the walk continues in the original X
				// direction and ends back at M.
				nextWrappingStructure = nextWrappingStructure.V();
			}
			while (nextWrappingStructure != M);
		}

		/// <summary>ToString method of the class.</summary>
		public override string ToString()
		{
			string result = "[";
			Tk c = l();
			while (c.HasNext)
			{
				// The result still equals "[" only before the first element, so no separator is
				// written then.
				if (result != "[")
					result = result + ", ";
				result = result + "(" + c.A() + ")";
			}
			return result + "]";
		}

        /// <summary>Iterator of the linear view.</summary>
		private sealed class Les : Tk
		{
			internal cDO current; //the current wrapping structure piece
			private readonly cDA view;
			public Les(cDA view)
			{
				this.view = view;
				// Starts on the sentinel, so the first A() returns H().
				current = this.view.M;
			}
			/// <summary>Determines whether the cursor has not yet reached the end of the linear view.</summary>
			public bool HasNext
			{
				get
				{
					return current.X != view.M;
				}
			}
			/// <summary>Advances the cursor and retrieves the element at the new position.</summary>
			public object A()
			{
				current = current.X;
				return current.P();
			}
			/// <summary>Removes the element at the actual cursor position.</summary>
			public void C()
			{
				// Valid only after A(). Stepping back to the former cbm neighbour makes the next
				// A() return the element that followed the removed one.
				cDO help = current.cbm;
				current.D();
				current = help;
			}
		}
	}
}
