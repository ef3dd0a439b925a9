/*
 * Builds a node list for a graph and its grouping. T loads every graph node into resultNodes, then
 * lets LOS walk the helper's entries. For each entry, ItemHandler calls BCE.R between the entry's
 * P and S calls and collects the returned nodes. Collected nodes are swapped for their helper.S
 * replacements and then passed to resultNodes.ZE.
 */
namespace A
{
	internal class KUS
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private GYS grouping;
		private BUS helper;
		private UBE collectedNodes;
		private UBE resultNodes;
		
		public KUS(zaldaNia.jalsaTro.Algorithms.Graph graph, GYS grouping)
		{
			this.graph = graph;
			this.grouping = grouping;
			helper = new BUS(this.graph, this.grouping);
			collectedNodes = new UBE();
			resultNodes = new UBE();
		}
		
		public virtual void P()
		{
			helper.V();
		}
		
		/// <summary>
		/// L and R return the live lists, which every T call clears and refills.
		/// </summary>
		public virtual UBE L()
		{
			return resultNodes;
		}
		
		public virtual UBE R()
		{
			return collectedNodes;
		}
		
		public static UBE S(zaldaNia.jalsaTro.Algorithms.Graph graph, GYS grouping)
		{
			KUS collector = new KUS(graph, grouping);
			collector.T();
			collector.P();
			return collector.L();
		}
		
		public virtual void T()
		{
			collectedNodes.Clear();
			resultNodes.Clear();
			resultNodes.D((JU) graph.ZS());
			helper.P();
			helper.I();
			Traverse();
			//walk the collected nodes backwards and swap in their replacements
			YBE itNode = collectedNodes.DS();
			itNode.EE();
			while (itNode.O)
			{
				ABE node = itNode.PE;
				ABE replacement = helper.S(node);
				if (replacement != null)
				{
					collectedNodes.I(replacement);
					collectedNodes.Remove(node);
				}
				itNode.W();
			}
			resultNodes.ZE(collectedNodes);
			helper.S();
		}
		
		private void Traverse()
		{
			helper.T();
			LOS.S((FHS) new ItemHandler(this), (GHS) helper);
			helper.L();
		}
		
		private class ItemHandler : FHS
		{
			internal MHS item;
			internal UBE nodes;
			private readonly KUS owner;
			
			internal ItemHandler(KUS owner)
			{
				this.owner = owner;
			}
			
			public virtual void T(IHS entry)
			{
				item = (MHS) entry;
				if (item.F())
				{
					return;
				}
				item.P(owner.graph);
				nodes = BCE.R(owner.graph);
				owner.collectedNodes.D((JU) nodes.DS());
				item.S(owner.graph);
			}
		}
	}
}
