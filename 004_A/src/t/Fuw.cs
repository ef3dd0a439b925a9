namespace t
{
	#region using


	#endregion

	/// <summary>
	/// Represents a row in the matrix.
	/// </summary>
	/// <remarks>Crossing references with <see cref="T:t.Fuu"/>: as <see cref="T:t.Fuu"/> is a
	/// column header, <see cref="T:t.Fuw"/> is a row header.
	/// </remarks>
	internal sealed class Fuw
	{
		/// <summary>
		/// The column of this row.
		/// </summary>
		internal Fuu i;

		/// <summary>
		/// The northern neighbor.
		/// </summary>
		internal Fuw cfs;

		/// <summary>
		/// The southern neighbor.
		/// </summary>
		internal Fuw J;
		
		/// <summary>
		/// Creates a new <see cref="T:t.Fuw"/>.
		/// </summary>
		/// <param name="column">The column of the row.</param>
		/// <param name="north">The northern neighbor.</param>
		/// <param name="south">The southern neighbor.</param>
		internal Fuw( Fuu column, Fuw north, Fuw south )
		{
			i = column;
			cfs = north;
			J = south;
		}
		
		/// <summary>
		/// Returns the column of the row.
		/// </summary>
		/// <returns>The column of the row.</returns>
		internal Fuu j()
		{
			return i;
		}
		
		/// <summary>
		/// Sets the northern neighbor.
		/// </summary>
		/// <param name="north">The northern neighbor to be set.</param>
		internal void lK( Fuw north )
		{
			cfs = north;
		}

		/// <summary>
		/// Sets the southern neighbor.
		/// </summary>
		/// <param name="south">The southern neighbor to be set.</param>
		internal void q( Fuw south )
		{
			J = south;
		}

		/// <summary>
		/// Returns the northern neighbor.
		/// </summary>
		/// <returns>Returns the northern neighbor.</returns>
		internal Fuw q()
		{
			return cfs;
		}
		
		/// <summary>
		/// Returns the southern neighbor.
		/// </summary>
		/// <returns>Returns the southern neighbor.</returns>
		internal Fuw W()
		{
			return J;
		}

		/// <summary>
		/// Removes this row from its list.
		/// </summary>
		internal void m()
		{
			// Unlinking relies on both neighbors being non-null, so the list must be circular or
			// bounded by sentinel rows; this row keeps its own links afterwards.
			cfs.q( J );
			J.lK( cfs );
		}
		
		/// <summary>
		/// Inserts the given row next to this row.
		/// </summary>
		/// <param name="row">The row to be inserted.</param>
		/// <remarks>The row is inserted between this row and its northern 
		/// neighbor.</remarks>
		internal void m( Fuw row )
		{
			// The new row's links are set first, because the old northern neighbor is still needed
			// to link back to the new row.
			row.lK( cfs );
			row.q( this );
			cfs.q( row );
			// This must come last: once this row points north to the new row, the former northern
			// neighbor can no longer be reached from here.
			this.lK( row );
		}

		/// <summary>
		/// Inserts the rows of the given sequence between this row and its
		/// northern neighbor.
		/// </summary>
		internal void lK( FuV rows )
		{
			// An empty sequence leaves the list unchanged; otherwise its first row hooks to the
			// old northern neighbor and its last row hooks to this row.
			if ( !rows.N() )
			{
				cfs.q( rows.QQ() );
				rows.QQ().lK( cfs );
				this.lK( rows.QN() );
				rows.QN().q( this );
			}
		}
		
		/// <summary>
		/// Inserts a new row next to this row.
		/// </summary>
		/// <param name="column">The column of the row to be inserted.</param>
		/// <returns>Returns the new entry.</returns>
		/// <remarks>The new row is inserted between
		/// this row and its northern neighbor.</remarks>
		internal Fuw lK( Fuu column )
		{
			// The new row receives its links in the constructor, so only the two neighbors need
			// updating.
			Fuw fuw = 
				new Fuw( column, cfs, this );
			
			cfs.q( fuw );
			this.lK( fuw );

			return fuw;
		}
	}
}
