using zaldaNia.jalsaTro.Algorithms;
using System.Collections;

namespace i 
{
	/// <summary>
	/// Restores used crossing and edge ordering, so the graph is represented
	/// similar as it was created.
	/// </summary>
	internal sealed partial class LDO
	{
		private YFb Q;
		private YFC Y;
		private YFk y;
		private zaldaNia.jalsaTro.Algorithms.Graph H;
		private BM[] cbi;
		private double[] R;
		private BM[] A;
		private double[] V;
		private NF[] T;
		private BM[] P;
		private BM[] M;
		private BM cbj;
		private BM N;
		private Ng x;

		public BN d() 
		{
			return cbj;
		}

		public BN b() 
		{
			return N;
		}

		/// <returns>The hidden edges.
		/// </returns>
		public NY c() 
		{
			return cbk;
		}

		public void X() {}

		/// <summary>
		/// Helper class, sorts nodes after increasing crossings.
		/// </summary>
		internal sealed partial class YFb : System.Collections.IComparer 
		{
			private NF k;
			private int[] l;

			public void a(NF Q) 
			{
				k = Q;
			}
			
			public void a(int[] Y) 
			{
				l = Y;
			}
		}

		/// <summary>
		/// Helper class, which sorted nodes after increasing crossings.
		/// </summary>
		internal sealed partial class YFC : System.Collections.IComparer 
		{
			private NF e;
			private int[] K;

			public void a(NF H) 
			{
				e = H;
			}
			
			public void a(int[] G) 
			{
				K = G;
			}
		}

		/// <summary>
		/// Helper class: Sorts edges after its hub order (increasing).
		/// </summary>
		internal sealed partial class YFk : System.Collections.IComparer 
		{
			private int[] p;

			public void a(int[] k) 
			{
				p = k;
			}
        }
	}
}
