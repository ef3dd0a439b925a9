/*
 * Gets a base graph from graph.k and hands it to Xi, then calls graph.K on each item of that
 * graph's cursor, then N, and finally graph.d with S of the first item.
 */
namespace W
{
	internal sealed class KMa : lK, Kfc
	{
		public void kf(KYu graph)
		{
			baseGraph = graph.k();
			Xi(baseGraph);
			sY.J(0, "  Create reversed edges ...");
			sK cursor = baseGraph.A();
			cursor.T();
			while (cursor.W)
			{
				graph.K(cursor.D);
				cursor.i();
			}
			((KcX)(graph)).N();
			cursor.T();
			graph.d(graph.S(cursor.D));
		}
		public se g()
		{
			return G;
		}
		private zaldaNia.jalsaTro.Algorithms.Graph baseGraph;
		public KMa() 
		{
			G = new se();
			baseGraph = null;
		}
	}
}
