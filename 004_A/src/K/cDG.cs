namespace k
{
	/// <summary> This edge replaces other edges and keeps their multiplicity.</summary>
	sealed class cDG : cDS
	{
        #region Konstruktor
		/// <summary>Calls its super constructor with the adjacent nodes at its sides.</summary>
		public cDG(cDD a, cDD b, int c) : base(a, b)
		{
			// K is the multiplicity that AY() reports. cDl.vZ builds it as the sum of the replaced
			// edges' AY() values.
			K = c;
		}
        #endregion

        #region Member variable
		/// <summary>the multiplicity of this edge.</summary>
		internal int K;
        #endregion

        #region Methoden
		/// <summary>Returns the amount of transverse sequences the edge belongs to.</summary>
		internal override int AY()
		{
			return K;
		}

		/// <summary>Method which is used to assure the same multiplicity at all appearances.</summary>
		/// <param name="i">the multiplicity</param>
		internal void EE(int i)
		{
			K = i;
		}

		/// <summary>
		/// Always reports a shortcut, so cDS.ToString adds "*" and cDD.i may remove it.
		/// </summary>
		internal override bool AI()
		{
			return true;
		}

		/// <summary>
		/// Never reported as real, so cDD.V never removes this edge.
		/// </summary>
		internal override bool Ap()
		{
			return false;
		}
        #endregion
	}
}
