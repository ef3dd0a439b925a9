using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Thin wrapper that sends planarity queries to one JCC instance, so results from a test can be
	/// read back later.
	/// </summary>
	internal class CCC
	{
		/// <summary>
		/// This object will be used to test the planarity.
		/// </summary>
		internal JCC tester;

		public CCC() 
			: base()
		{
			tester = new JCC();
		}

		public virtual bool S(zaldaNia.jalsaTro.Algorithms.Graph graph) 
		{
			return tester.V(graph);
		}

		public virtual bool S(AGS graph) 
		{
			return tester.I(graph);
		}


		public virtual UBE S() 
		{
			return tester.D();
		}

		public virtual bool P(AGS graph) 
		{
			return tester.L(graph);
		}
	}
}
