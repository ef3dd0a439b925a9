/*
 * Supplies fixed grid settings: every per-node query returns zero or false except TX, which asks
 * the layout graph stored by a8, so a8 must run before TX is called.
 */
namespace k
{
	/// <summary>
	/// Default settings for the grid layout of the nodes.
	/// </summary>
	internal sealed class DefaultGridSettings : car
	{
		private cit layoutGraph;

		public bool a9()
		{
			return true;
		}

		public void a8(cit g)
		{
			this.layoutGraph = g;
		}

		public bool TX(Hg node)
		{
			return layoutGraph.bG(node);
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
			return false;
		}

		public double bg()
		{
			return 1.0;
		}

		public int bh()
		{
			return 1;
		}

		public bool cK()
		{
			return false;
		}

		public int Tr(Hg node)
		{
			return 0;
		}

		public int TG(Hg node)
		{
			return 0;
		}

		public void co() {}
	}
}
