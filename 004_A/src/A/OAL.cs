namespace A
{
	using zaldaNia.jalsaTro.Algorithms;	
	
	/// <summary>
	/// This implementation chains several exchangable OLayout
	/// instances to use several OLayout algorithms within one graph.
	/// </summary>
	public class OAL : KR 
	{
		/// <summary>
		/// List of ordered OLayout instances.
		/// </summary>
		private JG layouts;
		/// <summary>
		/// OLayout instance to be applied after the chained instances.
		/// </summary>
		private KR lastLayout;

		/// <summary>
		/// Create new instance.
		/// </summary>
		/// <param name="first">The first instance to use.</param>
		/// <param name="last">The last instance to use.</param>
		public OAL( BPL first, KR last ) 
		{
			// The list is created before the first instance is inserted at position zero, so the
			// constructor leaves exactly one chained instance in it.
			layouts = new XFL();
			OO( first );
			this.lastLayout = last;
		}
	
		/// <summary>
		/// Set a new first instance.
		/// </summary>
		/// <param name="first">The first instance to use.</param>
		public virtual void OO( BPL first ) 
		{
			// Inserts at position zero, so each call pushes earlier instances one place back
			// instead of replacing the first one.
			layouts.H( 0, first );
		}
	
		/// <summary>
		/// Obtain the set of all OLayout instances (without the last instance).
		/// </summary>
		/// <returns>The set of OLayout instances.</returns>
		public virtual JG BR 
		{
			get { return layouts; }
		}
		
		/// <summary>
		/// Add a new OLayout instance at the end (without the last instance).
		/// </summary>
		/// <param name="next">The OLayout instance to add.</param>
		public virtual void KO( BPL next ) 
		{
			layouts.H( next );
		}
	
		/// <summary>
		/// Call all OLayout instances sequentially.
		/// </summary>
		/// <param name="graph">The Graph to use.</param>
		/// <returns>True if all instances could successfully be 
		/// applied</returns>
		public virtual bool XK( WAL graph ) 
		{
			// Links every instance to its successor again on each call, so instances added or
			// reordered since the last run take part; with one instance the loop does nothing.
			for ( int s = 0; s < layouts.Count - 1; s++ ) 
			{
				GetLayout( s ).AT = GetLayout( s + 1 );
			}
			// The final chained instance hands over to the last layout. An empty list would make
			// this index negative, so the list must never be emptied.
			GetLayout( layouts.Count - 1 ).AT = lastLayout;
			// Only the first instance is called; the rest run through the successor links set
			// above.
			return GetLayout( 0 ).XK( graph );
		}
		
		/// <summary>
		/// Call all OLayout instances sequentially.
		/// </summary>
		/// <param name="graph">The Graph to use.</param>
		public virtual void LK( WAL graph ) 
		{
			// Same linking as in XK, because either entry point may be called first.
			for ( int s = 0; s < layouts.Count - 1; s++ ) 
			{
				GetLayout( s ).AT = GetLayout( s + 1 );
			}
			GetLayout( layouts.Count - 1 ).AT = lastLayout;
			GetLayout( 0 ).LK( graph );
		}
	
		/// <summary>
		/// Return the instance at the given position.
		/// </summary>
		/// <param name="index">The instance position.</param>
		/// <returns>The instance at the given position.</returns>
		private BPL GetLayout( int index ) 
		{
			return (BPL) layouts.EM( index );
		}
	}
}
