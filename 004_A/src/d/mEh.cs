namespace d
{
	using RN = zaldaNia.jalsaTro.Algorithms.RN;

	/// <summary>
	/// Shortcut edge that represents a path which does not fit into suitable chords.
	/// </summary>
	internal sealed class mEh : mEE
	{
		/// <summary>
		/// Counts the simple edges behind this shortcut, so merged shortcuts can add their counts
		/// together.
		/// </summary>
		internal int v; // end of path

		/// <summary>
		/// Constructor </summary>
		/// <param name="header"> head of resulting path </param>
		/// <param name="tail"> tail </param>
		/// <param name="rc"> number of edges forming the path </param>
		public mEh(mEB header, mEB tail, int rc) : base(header, tail)
		{
			v = rc;
		}

		/// <summary>
		/// Returns the number of (simple) edges forming a path tha is represented by an instance
		/// of this class.
		/// Overwrites mEE's method.
		/// </summary>
		internal override int Yi()
		{
			return v;
		}

		/// <summary>
		/// Updates the number of Edges binded in this object.
		/// </summary>
		/// <param name="num"> the number of edges </param>
		internal void Ha(int num)
		{
			v = num;
		}

		/// <returns> always true ( => not instanceof EDGE ) </returns>
		internal override bool CZ()
		{
			// Always counts as edgeless even though it stands for a path, so end handling treats
			// it as a shortcut.
			return true;
		}

		/// <returns> always false ( => not instanceof EDGE ) </returns>
		internal override bool Yp()
		{
			// Never offers edges, so mEB.A() skips it.
			return false;
		}
	}
}
