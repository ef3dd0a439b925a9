using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary>Cursor wrapper that delivers two adjacent entries of an underlying edge cursor at a time.</summary>
    sealed class cDj : cHy
	{
		private Mw cursor; // the base on which we operate
		private bool valid;

		/// <summary>Initializes a new instance and positions it at the first element.</summary>
		/// <param name="cursor">the underlying edge cursor</param>
		public cDj(Mw cursor)
		{
			this.cursor = cursor;
			// The wrapper starts on the first position, and valid mirrors the cursor's o after
			// every move.
			this.cursor.F();
			this.valid = this.cursor.o;
		}

		/// <summary>
		/// Throws for a null array, fewer than two slots, or an invalid cursor. Slots beyond index
		/// 1 are left untouched.
		/// </summary>
		public void oU(MU[] edges)
		{
			if (edges == null)
			{
				throw new System.ArgumentException("Parameter == null");
			}
			else if (edges.Length < 2)
			{
				throw new System.ArgumentException("Parameter Array Size < 2");
			}
			else if (!valid)
			{
				throw new System.Exception("Cursor is not valid");
			}
			edges[0] = cursor.j;
			cursor.nd();
			edges[1] = cursor.j;
			cursor.nL();
		}

		public bool Ok
		{
			get
			{
				return valid;
			}
		}

		public void s()
		{
			cursor.s();
			valid = cursor.o;
		}

		public void T()
		{
			cursor.T();
			valid = cursor.o;
		}

		public void F()
		{ //positions the cursor at the first position of the list
			cursor.F();
			valid = cursor.o;
		}

		public void Y()
		{ // sets the Cursor to the last element of the list
			cursor.Y();
			valid = cursor.o;
		}

		public object Current
		{
			get
			{
				// A fresh two-element array is allocated on each read.
				MU[] currentEdges = new MU[2];
				oU(currentEdges);
				return currentEdges;
			}

		}

		public int Size
		{
			get
			{
				return cursor.C;
			}

		}
	}
}
