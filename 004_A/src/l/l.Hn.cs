/*
 * Forwards each call to a new nCe built over the stored graph, so nothing is kept between calls; q
 * is Y with -1.
 */
namespace l
{
	internal sealed class nHn
	{
		private niK graph;

		public nHn(niK a)
		{
			this.graph = a;
		}

		public void I(De a)
		{
			nCe helper = new nCe(this.graph);
			helper.I(a);
		}

		public int o(De a)
		{
			nCe helper = new nCe(this.graph);
			return helper.a(a);
		}

		public void Y(int a, De b)
		{
			nCe helper = new nCe(this.graph);
			helper.o(a, b);
		}

		public void q(De a)
		{
			this.Y(-1, a);
		}
	}
}
