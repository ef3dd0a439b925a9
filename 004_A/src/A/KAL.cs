namespace A
{
	using zaldaNia.jalsaTro.Algorithms;	
	
	
	/// <summary>
	/// This implementation chains several exchangable JaveLayout
	/// instances and applies them to the graph.
	/// </summary>
	public class KAL : JB 
	{
		/// <summary>
		/// List of ordered JavaLayout instances.
		/// </summary>
		private JG layouts;
	
		/// <summary>
		/// Create a combining OLayout algorithm instance.
		/// </summary>
		public KAL() 
		{
			layouts = new XFL();
		}
	
		/// <summary>
		/// Create a combining JaveLayout algorithm instance with the two
		/// given JavaLayout instances.
		/// </summary>
		/// <param name="first">The first JavaLayout instance to use.</param>
		/// <param name="last">The second JavaLayout instance to use.</param>
		public KAL( BPL first, BPL last ) : this() 
		{
			// Two instances are added in order, so the first given runs first.
			layouts.H( first );
			layouts.H( last );
		}
	
		/// <summary>
		/// Register a new JavaLayout instance at the front.
		/// </summary>
		/// <param name="first">The JavaLayout instance to use.</param>
		public virtual void OO( BPL first ) 
		{
			// Inserts at position zero, so the new instance runs before all registered ones.
			layouts.H( 0, first );
		}
	
		/// <summary>
		/// Returns the set of all JavaLayout instances in this combining 
		/// instance.
		/// </summary>
		/// <returns>The set of all JavaLayout instances in this combining 
		/// instance.</returns>
		public virtual JG BR
		{
			get { return layouts; }
		}
		
		/// <summary>
		/// Add a new JavaLayout instance at the back.
		/// </summary>
		/// <param name="next">The JavaLayout instance to add.</param>
		public virtual void KO( BPL next ) 
		{
			layouts.H( next );
		}
	
		public override bool XK( WAL graph ) 
		{
			// Always reports true without checking the registered instances.
			return true;
		}
	
		/// <summary>
		/// Call all JavaLayout instances successively.
		/// </summary>
		/// <param name="graph">The graph to lay out.</param>
		public override void LK( WAL graph ) 
		{
			// Successors are linked again on every run, so the order always follows the current
			// list.
			for ( int s = 0; s < layouts.Count - 1; s++ ) 
			{
				GetLayout( s ).AT = GetLayout( s + 1 );
			}
			// The final instance hands over to this instance's own successor, so the whole chain
			// acts as one step. An empty list makes this index negative.
			GetLayout( layouts.Count - 1 ).AT = AT;
			// Running the first instance starts the chain; the others run through their successor
			// links.
			GetLayout( 0 ).LK( graph );
		}
	
		/// <summary>
		/// Obtain the instance at the given position.
		/// </summary>
		/// <param name="index">The position to use.</param>
		/// <returns>The instance at the given position.</returns>
		private BPL GetLayout( int index ) 
		{
			return (BPL) layouts.EM( index );
		}
	}
}
