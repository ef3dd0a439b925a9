namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;
	
	
	/// <summary>
	/// Enumerates the embedding order of edges with the help of a cursor.
	/// </summary>
	internal sealed class Fou : FII
	{
		/// <summary>
		/// The EmbeddingOrderCursor that does the work.
		/// </summary>
		private BF cursor;

		/// <summary>
		/// Signals if there are more elements to enumerate.
		/// </summary>
		private bool valid;

		
		/// <summary>
		/// Creates new EmbeddingOrderEnumerator object. Takes a
		/// EmbeddingOrderCursor object as its single parameter.
		/// </summary>
		public Fou(BF nodeEOC) : base()
		{
			// Resets the cursor at once, so a new enumerator always starts at the first position.
			cursor = nodeEOC;
			cursor.n();
			valid = cursor.g;
		}


        /// <summary>
        /// Fills the supplied array with an edge and its embedding.
        /// The edge is placed at index 0 and its embedding is at index 1 of the
		/// array.
        /// </summary>
		public void nc(Fz[] edgesOrder)
		{
			if (edgesOrder == null)
				throw new System.ArgumentException("Parameter == null");
			
			// Index 0 receives the edge and index 1 receives its embedding, so at least two slots
			// are needed.
			if (edgesOrder.Length < 2)
				throw new System.ArgumentException("Parameter Array Size < 2");
			
			// Once the cursor has run past its end, reading throws instead of returning stale
			// edges.
			if (!valid)
				throw new System.Exception("Cursor is not valid");
			
			// Reads the current edge, moves on to fetch its partner, then calls dn on the cursor;
			// the order of these calls must stay as it is.
			edgesOrder[0] = cursor.J;
			cursor.dI();
			edgesOrder[1] = cursor.J;
			cursor.dn();
		}


        /// <summary>
        /// Checks if the cursor is still valid.
        /// </summary>
		public bool Ok
		{
			get
			{
				return this.valid;
			}
		}
		
	
		/// <summary>
		/// Moves the cursor and updates its validity.
		/// </summary>
		public void x()
		{
			// Validity is read again after every move, because the cursor can run off its end.
			cursor.x();
			valid = cursor.g;
		}

		
		/// <summary>
		/// Selects next element of enumeration.
		/// </summary>
		public void I()
		{
			cursor.I();
			valid = cursor.g;
		}


		/// <summary>
		/// Resets the cursor.
		/// </summary>
		public void n()
		{
			cursor.n();
			valid = cursor.g;
		}


		/// <summary>
		/// Delegates to the cursor.
		/// </summary>
		public void k()
		{
			cursor.k();
			valid = cursor.g;
		}


        /// <summary>
        /// Returns an array of size 2 as a combination of an edge and its
        /// embedding.
        /// The edge is placed at index 0 and its embedding is at index 1 of
        /// the returned array.
        /// </summary>
		public object Current
		{
			get
			{
				// A new two-element array is made on every read, so each caller gets its own pair.
				Fz[] edgesOrder = new Fz[2];
				
				this.nc(edgesOrder);
				
				return edgesOrder;
			}
		}


		/// <summary>
		/// Gets the size of the enumeration.
		/// </summary>
		public int Size
		{
			get
			{
				return cursor.f;
			}
		}
	}
}
