/*
 * Builds an exB tree from a graph, starting at helper.J. Two stacks, one of graph nodes and one of
 * tree items, are pushed and popped together, so each popped node is paired with the item created
 * for it. Every successor from helper.s gets a new child item under that parent. Only successors
 * for which helper.RR holds are pushed and expanded further; the rest stay leaves. helper.p() runs
 * once after the walk.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace m
{
	internal sealed class exN
	{
		public static exB A(TK graph)
		{
			KK helper = new KK(graph);
			
			exB tree = new exB((Graph) graph);
			eB treeItems = new eB();
			eB nodes = new eB();
			
			tree.en(null);
			treeItems.K(tree.gy());
			nodes.K(helper.J);
			while (!nodes.k)
			{
				WC start, next;
				WB successors;
				exm parent, child;
                
				start = ((WC)nodes.x());
				parent = ((exm)treeItems.x());
				
				successors = helper.s(start).r();
									  
				while(successors.Q)
				{
					next = successors.f;
					
					//Add TO this tree...
					child = tree.H(parent, null, next);
					parent.a(child);
					
					if(helper.RR(next))
					{
						//Put on stack...
						treeItems.K(child);
						nodes.K(next);
					}
					
					successors.L();
				}
			}
			
			helper.p();
			return tree;
		}
	}
}//namespace m
