namespace d
{
	using RU = zaldaNia.jalsaTro.Algorithms.RU;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// This class is just a wrapper around the PlanarityTester.
	/// We just want to test graphs for their planarity.
	/// </summary>
	internal sealed class mEC
	{
		/// <summary>
		/// PlanarityTester algorithm interface </summary>
		internal mEO O;

		public mEC()
		{
			O = new mEO();
		}

		/// <summary>
		/// including SPC check
		/// </summary>
		public bool Hn(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			// Both overloads return the tester's verdict, which counts an SPC violation as
			// non-planar.
			return O.HY(g);
		}

		/// <summary>
		/// including SPC check
		/// </summary>
		public bool Hn(mCk g)
		{
			return O.HW(g);
		}

		/// <returns> the list of previously reversed edges </returns>
		public RU a()
		{
			return O.h();
		}

		/// <summary>
		/// Test for planarity and SPC violation
		/// SPCViolation is not reported!
		/// </summary>
		/// <returns> true if graph is planar; false otherwise </returns>
		public bool w(mCk graph)
		{
			// Unlike Hn, an SPC violation is not reported here, so only planarity decides the
			// result.
			return O.mx(graph);
		}
	}
}
