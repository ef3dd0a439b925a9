namespace i {
	/// <summary>
	/// Force model that derives the force vector from a reference point of the layout
	/// and the position of the node.
	/// </summary>
	internal sealed class LOB : LNU {
		/// <summary>
		/// Writes the force between the reference point of the layout and the node into <tt>vec</tt>.
		/// </summary>
		/// <param name="n">The considered node.</param>
		/// <param name="data">The layout data struct.</param>
		/// <param name="vec">The mutable force vector to be returned.</param>
		/// <returns>The given force vector.</returns>
		public LNB kk(LNO n, LNg data, LNM vec) {
			// Every node is measured against the same layout-wide reference point.
			LNB p = data.d().dj();
			// The result is written into the caller's vector instead of a new one, so no vector is
			// allocated per node.
			p.Qk(n.h0(), vec);
			return vec;
		}

	}
}
