namespace m
{
	/// <remarks>
	/// This class offers factory methods for the various collection data providers. 
	/// </remarks>
	public static class emN
	{
		/// <returns> a new (empty) <code>DataCollection</code> (ordered by insertion order)
		/// </returns>
		public static WG w()
		{
			// Keeps insertion order.
			return new Wz();
		}

		/// <param name="c">list of initial entries
		/// </param>
		/// <returns> a new <code>DataCollection</code> containing the entries of the list in
		/// the order they appear in the list
		/// </returns>
		public static WG q(WG c)
		{
			return new Wz(c);
		}

		/// <returns> a new (empty) <code>DataCollection</code> (ordered by hash codes)
		/// </returns>
		public static WG m()
		{
			// Orders entries by hash code.
			return new TR();
		}

		/// <param name="c">list of initial entries
		/// </param>
		/// <returns> a new <code>DataCollection</code> containing the entries of the collection
		/// in the order defined by their hash codes
		/// </returns>
		public static WG w(WG c)
		{
			return new TR(c);
		}

		/// <returns> a new (empty) <code>DataCollection</code> (ordered by sorting order)
		/// </returns>
		public static WG o()
		{
			// Orders entries by their sorting order.
			return new eLN();
		}

		/// <param name="c">list of initial entries
		/// </param>
		/// <returns> a new <code>DataCollection</code> containing the entries of the collection
		/// in the order defined by their sorting order
		/// </returns>
		public static WG p(WG c)
		{
			return new eLN(c);
		}
	}
}
