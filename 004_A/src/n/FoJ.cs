namespace n
{
	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// Tests a graph on planarity.
	/// </summary>
	internal sealed class FoJ 
	{
		internal Foq u;

		public FoJ() : base()
		{
			// One Foq per tester; a call to a returns the result of whichever nj overload ran
			// last.
			u = new Foq();
		}


		/// <summary>
		/// Tests the supplied graph for planarity.
		/// </summary>
		/// <param name="graph">
		/// The graph to test.
		/// </param>
		public bool nj(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return u.nV(graph);
		}


        /// <summary>
        /// Tests the graph of the supplied problem for planarity.
        /// </summary>
        /// <param name="problem">
        /// The problem to test.
        /// </param>
		public bool nj(Fan problem)
		{
			return u.nH(problem);
		}


        /// <summary>
        /// Returns the planarization edges found by the last test.
        /// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Bv a()
		{
			return u.h();
		}


        /// <summary>
        /// Tests, if the given conditions are met.
        /// If not, <code>false</code> is returned.
        /// </summary>
		public bool Y(Fan problem)
		{
			// Returns false if the problem does not meet the conditions Foq checks.
			return u.Sg(problem);
		}


		internal static void O<T0, T1>(T0 writer, T1 text, char key, int salt) where T0 : System.IO.TextWriter where T1 : class
		{
			int counter = 0;
			int state = 9;

			while (true)
			{
				switch (state)
				{
					case 1:
						state = (((key ^ salt) - 48) ^ counter) == 0 ? 4 : 5;
						break;
					case 5:
					case 8:
						state = 0;
						break;
					case 4:
						writer.Write((string)(object)text);
						counter++;
						state = 3;
						break;
					case 0:
						counter++;
						state = 3;
						break;
					case 2:
						state = 3;
						break;
					case 6:
					case 7:
						state = 1;
						break;
					case 3:
						return;
					default:
						counter = 0;
						state = zo.Eh[220] - 120;
						break;
				}
			}
		}
	}
}
