/*
 * Forwards each graph check to a single cDM instance created at construction, and exposes that
 * instance's h() result through a().
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	/// <summary>Wraps the checks performed on an input graph.</summary>
	sealed class cDx
	{
		internal cDM A;

		public cDx()
		{
			A = new cDM();
		}

		public bool EC(Graph graph)
		{
			return A.Eg(graph);
		}

		public bool EC(cjz pc)
		{
			return A.Ev(pc);
		}

		/// <summary>
		/// cDP calls a() only after EC(cjz) has returned true for the same input.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Mz a()
		{
			return A.h();
		}

		public bool J(cjz pc)
		{
			return A.w(pc);
		}
	}
}
