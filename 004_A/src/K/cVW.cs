/*
 * Size model in which every node counts as a point: each node that graph.bG accepts gets zero grid
 * units of size and offset, at resolution 1 with step 1. Because a8 only stores the graph, co has
 * nothing to release.
 */
namespace k
{
	/// <summary> Size model for nodes that are represented as points.</summary>
	internal sealed class cVW:car
	{
		private cit graph;
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9()
		{
			return true;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a8(cit layoutGraph)
		{
			HO.a(this, "Point Node Model !");
			graph = layoutGraph;
		}
		
		public bool TX(Hg node)
		{
			return graph.bG(node);
		}
		
		public int TI(Hg node)
		{
			return 0;
		}
		
		public int TV(Hg node)
		{
			return 0;
		}
		
		public bool Tc(Hg node)
		{
			return graph.bG(node);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double bg()
		{
			return 1d;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int bh()
		{
			return 1;
		}
		
		public bool cK()
		{
			return true;
		}
		
		public int Tr(Hg node)
		{
			return 0;
		}
		
		public int TG(Hg node)
		{
			return 0;
		}
		
		public void co()
		{
		}
		
		/// <summary>
		/// Joins the four values in the order given and ignores seed and marker. For example, "a",
		/// "b", "c" and "d" give "abcd".
		/// </summary>
		internal static string n<T0, T1, T2, T3>(T3 first, T2 second, T1 third, T0 fourth, int seed, char marker) where T0 : class where T1 : class where T2 : class where T3 : class
		{
			return string.Concat(first, second, third, fourth);
		}
	}
}
