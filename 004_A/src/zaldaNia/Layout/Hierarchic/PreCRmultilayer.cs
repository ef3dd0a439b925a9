/*
 * Works through a stack seeded with layers.gy(). Items where iw() holds are added to result
 * through a(). Any other item is expanded by running the base tJ on the graph and pushing layers.a
 * for each returned node.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
using m;

namespace zaldaNia.Layout.Hierarchic
{
	internal sealed class PreCRmultilayer : eKa
	{
		private Graph graph;
		private exB layers;

		public PreCRmultilayer(Graph graph, exB layers)
		{
			this.graph = graph;
			this.layers = layers;
		}

		public override void tJ(Wp result)
		{
			eKL helper = new eKL(graph, layers);
			helper.A();
			helper.Y();
			eB stack = new eB();
			Wp nodes = new Wp();
			TU state = new TU(graph);
			helper.r();

			stack.K((object)layers.gy());

			while (!stack.k)
			{
				exm item = (exm)stack.x();
				if (item.iw())
				{
					result.Y((object)item.a());
					continue;
				}

				// helper.eS and state.fI run before the base call, and state.fX and helper.Y(item)
				// run after it, so each expansion is bracketed.
				helper.eS(item);
				state.fI();
				nodes.Clear();
				fu(graph);
				base.tJ(nodes);

				WB nc = nodes.r();
				nc.x();
				for (; nc.Q; nc.K())
				{
					stack.K((object)layers.a(nc.f));
				}

				state.fX();
				helper.Y(item);
			}

			helper.p();
			helper.m();
			helper.G();
		}
	}
}
