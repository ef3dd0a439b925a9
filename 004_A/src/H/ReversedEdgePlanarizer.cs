/*
 * gb takes the graph from the CCU input through k and hands it to vx. It then calls M for each
 * element yielded from graph.AP(), starting after n, then calls f, and finally calls d with E's
 * result for the element at n.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed partial class ReversedEdgePlanarizer : aI, CCo
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		public void gb(CCU planarization)
		{
			graph = planarization.k();
			vx(graph);
			Yf.U(0, "  Create reversed edges ...");
			YU edges = graph.AP();
			edges.n();
			while (true)
			{
				if (!edges.g)
				{
					break;
				}
				planarization.M(edges.v);
				edges.g();
			}
			planarization.f();
			edges.n();
			planarization.d(planarization.E(edges.v));
		}
		public YP ai()
		{
			return i;
		}
		public ReversedEdgePlanarizer()
		{
			i = new YP();
			graph = null;
		}
	}
}
