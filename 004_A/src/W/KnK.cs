/*
 * Stores a Graph in G through L, which then calls jY; the graph constructor runs this before any
 * subclass constructor body.
 */
namespace W
{
	internal abstract class KnK
	{
		internal zaldaNia.jalsaTro.Algorithms.Graph G;
		protected abstract void jY();
		internal abstract sB TU(sH key);
		internal abstract sB jj();
		internal KnK()
		{
		}
		internal KnK(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			L(graph);
		}
		virtual internal void L(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			G = graph;
			jY();
		}
	}
}
