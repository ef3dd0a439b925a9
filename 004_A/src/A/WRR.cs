/*
 * Default node and edge factory: V and J create a fresh node or edge in the given graph and ignore
 * the original, T returns a new empty graph, and O and K do nothing.
 */
namespace A
{
	public class WRR : IXR.XXR
	{
		public WRR()
		{
		}

		public virtual void O(zaldaNia.jalsaTro.Algorithms.Graph sourceGraph, zaldaNia.jalsaTro.Algorithms.Graph targetGraph)
		{
		}
		
		public virtual void K(zaldaNia.jalsaTro.Algorithms.Graph sourceGraph, zaldaNia.jalsaTro.Algorithms.Graph targetGraph, CTL firstMap, CTL secondMap)
		{
		}
		
		public virtual VAR V(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR original)
		{
			return graph.KR();
		}
		
		public virtual OXR J(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR source, VAR target, OXR original)
		{
			return graph.GR(source, target);
		}

		public virtual zaldaNia.jalsaTro.Algorithms.Graph T()
		{
			return new zaldaNia.jalsaTro.Algorithms.Graph();
		}
	}
}
