/*
 * Stores a grid distance and a Yps. From a graph, it builds a new list r with one value per node
 * found in the graph's lZ.A map, and registers each such node with a new pk.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed partial class YNJ
	{
		private Yps nodeSorter;

		private pk picker;

		private double gridDist = -1;

		public void a(double distance)
		{
			this.gridDist = distance;
		}

		public void a(Yps sorter)
		{
			nodeSorter = sorter;
		}

		public void a(Graph graph)
		{
			Yl coords = graph.mg(lZ.A);
			r = new fB();
			picker = new pk(graph);
			fN nc = graph.xG();
			while (nc.X)
			{
				fU node = nc.T;
				// When the graph has no such map, no nodes are collected.
				if (coords != null && coords.A(node))
				{
					if (node.Y <= 0)
					{
						r.Add(node.T);
					}
					else
					{
						r.Add(node.c);
					}
					picker.xm(node);
				}
				nc.v();
			}
		}
	}
}
