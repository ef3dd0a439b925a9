/*
 * Registers an extra layout stage: hh first runs the base setup, then clears t on d and adds an
 * NFF. NFF.wR skips graphs that jH.DL accepts. Otherwise it visits every node once, calling
 * a(true) on its layout data when P holds and n has a positive count, and calling a with the
 * layout data of K's result unless that result is o.
 */
namespace S
{
	internal sealed class DeH : Deu
	{
		internal sealed class NFF : DDD
		{
			public void wR(DDe context, DDK layoutGraph)
			{
				KX graph = layoutGraph.@do();
				if (jH.DL(graph))
				{
					return;
				}
				jH hierarchy = new jH(graph);
				try
				{
					eR cursor = graph.pL();
					while (cursor.L)
					{
						eP node = cursor.A;
						DDK.NXz nodeData = layoutGraph.Aj(node);
						if (hierarchy.P(node) && hierarchy.n(node).c > 0)
						{
							nodeData.a(true);
						}
						if ((object)hierarchy.K(node) != (object)hierarchy.o)
						{
							nodeData.a(layoutGraph.Al(hierarchy.K(node)));
						}
						cursor.h();
					}
				}
				finally
				{
					// X is called in finally so it runs even when the node walk throws.
					hierarchy.X();
				}
			}
		}

		public override void hh(DDX d)
		{
			base.hh(d);
			((Oq)d).t = false;
			d.b((DDD)new DeH.NFF());
		}
	}
}
