/*
 * Abstract base holding a graph. S stores the graph and then calls the subclass's L, and the
 * graph-taking constructor runs S before any subclass constructor body.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal abstract class PCC
	{
		internal zaldaNia.jalsaTro.Algorithms.Graph graph;

		protected abstract void L();

		internal PCC() 
			: base()
		{
		}

		internal PCC(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			S(graph);
		}

		internal virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph) 
		{
			this.graph = graph;
			L();
		}

		internal abstract HG T(KSE node);

		internal abstract HG R();
	}
}
