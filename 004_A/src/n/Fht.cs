namespace n
{
	using zaldaNia.jalsaTro.Algorithms;

	
	/// <summary>
	/// Represents a shortcut edge in a bigraph.
	/// </summary>
	internal sealed class Fht : FoL
	{
		internal int G;

        /// <summary>
        /// Creates a new instance of <see cref="Fht"/> with two
        /// adjacent elements.
        /// </summary>
		public Fht(FoD e1, FoD e2, int number) : base (e1, e2)
		{
			// A shortcut stands for this many underlying edges, but holds no edge list of its own.
			G = number;
		}
		
		/// <summary>
		/// Returns the number of edges.
		/// </summary>
		internal override int pR()
		{
			return G;
		}

		/// <summary>
		/// Sets the number of edges.
		/// </summary>
		internal void @as(int n)
		{
			G = n;
		}

		/// <summary>
		/// Indicates, if this edge is a shortcut.
		/// </summary>
		internal override bool pa()
		{
			return true;
		}


        /// <summary>
        /// Indicates, if this edge is a real, non-pseudo edge.
        /// </summary>
		internal override bool pk()
		{
			// A shortcut is never a real edge, so uw skips it.
			return false;
		}
	}
}
