/*
 * Runs a KUS pass over a GUS's graph and SPQR tree, keeps the edges of the pass's L() list and
 * applies the graph's YE to each, then gives each edge of R() a linked duplicate through GUS.W.
 */
namespace A
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal class SYS:DUS
	{
		[System.Runtime.CompilerServices.SpecialName]
		public virtual UBE ME()
		{
			return edges;
		}
		
		private UBE edges;
		private Graph graph;
		
		public SYS()
		{
			edges = new UBE();
		}
		
		public virtual void  QE(GUS data)
		{
			graph = data.T();
			this.edges.Clear();
			KUS tree = new KUS(data.T(), data.R());
			tree.T();
			
			// Temporarily save reference copy.
			this.edges.D((DES) tree.L());
			
			for (YBE it = this.edges.DS(); it.O; it.G())
				graph.YE(it.PE);
			
			for (YBE it = tree.R().DS(); it.O; it.G())
				data.W(it.PE);
			
			tree.P();
		}
	}
}
