namespace t
{
	/// <summary>
	/// An edge with an integer weight.
	/// </summary>
	internal sealed class Fuh : FuY
	{
		/// <summary>
		/// The weight of the edge.
		/// </summary>
		internal int K;
		
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="source">The source node.</param>
		/// <param name="target">The target node.</param>
		/// <param name="weight">The initial <c>weight</c> of the edge.</param>
		public Fuh( Fur source, Fur target, int weight ): base( source, target )
		{
			K = weight;
		}
		
		/// <summary>
		/// Returns the weight of the edge.
		/// </summary>
		/// <returns>The weight of the edge.</returns>
		/// <seealso cref="M:t.Fuh.lJ(System.Int32)"/>
		internal override int sv()
		{
			return K;
		}
		
		/// <summary>
		/// Sets the weight of this edge.
		/// </summary>
		/// <param name="weight">The new weight.</param>
		internal void lJ( int weight )
		{
			// The weight can be changed after construction; sv always returns the current value.
			K = weight;
		}

		/// <summary>
		/// These overrides return constants, so every instance gives the same answer regardless of
		/// its weight.
		/// </summary>
		internal override bool sn() 
		{
			return true;
		}

		internal override bool sw()
		{
			return false;
		}
	}
}
