/*
 * Each call builds a fresh UBE from the edges given at construction and calls XE on it with a
 * PortConstraintComparer over the same graph and constraints.
 */
namespace A
{
	internal class SortedEdgeListFactory
	{
		internal FZE graph;

		internal MYE constraints;

		private UBE edges;

		public SortedEdgeListFactory(FZE graph, UBE edges, MYE constraints)
		{
			this.graph = graph;
			this.constraints = constraints;
			this.edges = edges;
		}

		public virtual UBE CreateSortedList()
		{
			PortConstraintComparer comparer = new PortConstraintComparer(graph, constraints);
			UBE list = new UBE(edges);
			list.XE(comparer);
			return list;
		}
	}
}
