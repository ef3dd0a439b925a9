namespace t
{
	#region using


	#endregion

	/// <summary>
	/// Represents a column in the matrix.
	/// </summary>
	/// <remarks>Crossing references with <see cref="T:t.Fuw"/>: as <see cref="T:t.Fuw"/> is a
	/// row header, <see cref="T:t.Fuu"/> is a column header.
	/// </remarks>
	internal sealed class Fuu : Fur
	{
		private Fus source;
		private Fus target;
		
		private Fuw row;

		private bool removed;

		/// <summary>
		/// Creates a new <see cref="T:t.Fuu"/> instance.
		/// </summary>
		/// <param name="sourceIndex">The source of the column.</param>
		/// <param name="targetIndex">The target of the column.</param>
		internal Fuu( Fus sourceIndex, Fus targetIndex )
		{
			source = sourceIndex;
			target = targetIndex;
		}
		
		public override string ToString()
		{
			if ( M != null ) 
			{
				object[] parts = new object[] 
				{
					this.sJ(), "^", target.sJ(), ": ", FQF.O<object>( M, 443, 470 )
				};
				return MV.V( parts, 389, 437 );
			}
			else
			{
				return this.sJ() + "^" + target.sJ();
			}
		}
		
		internal override string sr()
		{
			return Ju.G<object, object, object>( this.sJ(), "^", target.sJ(), '\u0094', '\u00ba' );
		}

		/// <summary>
		/// Returns the source of this column.
		/// </summary>
		/// <returns>Returns the source of this column.</returns>
		internal override Fus sB()
		{
			return source;
		}

		/// <summary>
		/// Returns the target of this column.
		/// </summary>
		/// <returns>Returns the target of this column.
		/// </returns>
		internal Fus G()
		{
			return target;
		}
		
		internal void V()
		{
			M.V();
			
			// A column may have no target, so the target step is skipped when it is null; M must
			// not be null here.
			if ( target != null )
			{
				target.GG().gt();
			}
		}
		
		/// <summary>
		/// Removes this column and its row.
		/// </summary>
		internal void m()
		{
			// The flag is set even when no row is attached, so sU reports removal whether or not
			// the column was ever linked.
			removed = true;
			
			if ( row != null )
			{
				// Unlinking the row takes it out of the row list; the field is then cleared so a
				// second call does nothing more to the list.
				row.m();
			}

			row = null;
		}
		
		/// <summary>
		/// Marks this column as not removed.
		/// </summary>
		internal void CJ()
		{
			// This only clears the flag; it does not attach a row again, so lZ must be called to
			// set a new one.
			removed = false;
		}

		/// <summary>
		/// Sets the row of this column.
		/// </summary>
		/// <param name="newRow">The row.</param>
		internal void lZ( Fuw newRow )
		{
			row = newRow;
		}
		
		/// <summary>
		/// Returns the index of the source of this column.
		/// </summary>
		/// <returns>Returns the index of the source of this column.</returns>
		internal override int sJ()
		{
			// The index is taken from the source, so two columns with the same source share an
			// index.
			return source.sJ();
		}


		/// <summary>
		/// Checks whether the target of this column has a lower value than the
		/// given one.
		/// </summary>
		/// <param name="rank">The value to compare with.</param>
		/// <returns></returns>
		internal bool lZ(int rank)
		{
			// Both rank checks read the target, so they must not be called on a column whose
			// target is null.
			return target.GT() < rank;
		}
		
		/// <summary>
		/// Checks whether the target of this column has the given value.
		/// </summary>
		/// <param name="rank">The value to compare with.</param>
		/// <returns></returns>
		internal bool V(int rank)
		{
			return target.GT() == rank;
		}

		/// <summary>
		/// Checks whether this column has been removed.
		/// </summary>
		/// <returns></returns>
		internal override bool sU()
		{
			return removed;
		}
	}
}
