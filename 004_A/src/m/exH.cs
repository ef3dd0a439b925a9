/*
 * Weights the graph's edges before running the inherited dz. Every edge first gets 1, then the
 * edges gathered from the tree by EdgeCollector get 50000; the map is handed to base.a, base.dz
 * runs, and the same map then goes to J.p().rD. Both a overloads must be called before dz, since
 * the collector reads tree and subgraph.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace m
{
	internal sealed class exH : exx
	{
        private exp subgraph = null;
        private exB tree = null;

        [System.Runtime.CompilerServices.SpecialName]
        public void a(exp value)
        {
            subgraph = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(exB value)
        {
            tree = value;
        }
		
		public override void dz()
		{
			WO values = J.p().Vn();
			
			//All edges of the graph get the value 1
			for(Wm it = J.p().VA(); it.Q; it.L())
			{
				values.L((object) (it.M), 1);
			}
			
			//Collected edges get the value 50000
			for(Wm it = w().m(); it.Q; it.L())
			{
				values.L(J.IM(it.M), 50000);
			}
			
			base.a(values);
			base.dz();
			J.p().rD(values);
		}
		
		private Ws w()
		{
			EdgeCollector collector = new EdgeCollector(this);
			exR.Y(collector, tree);

            return collector.edges;
		}
		
		private sealed class EdgeCollector : exv
		{
			internal Ws edges;

			private readonly exH outer;

			/// <summary>
			/// Items where ix() or iw() is true add nothing. Any other item is treated as an exm,
			/// and every edge that subgraph.eu lists for its node is added.
			/// </summary>
			public void eF(exO item)
			{
				if(item.ix())
				{
					return ;
				}
				
				if(item.iw())
				{
					return ;
				}
				
				exm treeItem = (exm) (object)item;
				WC node = treeItem.a();
				for(Wm it = outer.subgraph.eu(node).m(); it.Q; it.L())
				{
					edges.Add(it.M);
				}
			}
			
			public EdgeCollector(exH owner) : base()
			{
				outer = owner;
				edges = new Ws();
			}
        }
    }
}
