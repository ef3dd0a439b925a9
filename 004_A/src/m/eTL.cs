/*
 * Marks node layout records with the help of a KK built over the layout's graph. RGl.dg sets a
 * flag on nodes that helper.RR accepts with a positive helper.s count, and links each node whose
 * helper.p entry differs from helper.J.
 */
namespace m
{
	internal sealed class eTL : eWa
	{
		public eTL()
		{
		}

		internal sealed class RGl : eeB
		{
			public void dg(eeR context, eeC layout)
			{
				TK graph = layout.@do();
				if (KK.Ra(graph))
				{
					return;
				}
				KK helper = new KK(graph);
				try
				{
					WB cursor = graph.VD();
					while (cursor.Q)
					{
						WC node = cursor.f;
						eeC.RFp nodeLayout = layout.aO(node);
						if (helper.RR(node) && helper.s(node).u > 0)
						{
							nodeLayout.a(true);
						}
						if ((object)helper.p(node) != (object)helper.J)
						{
							nodeLayout.a(layout.ag(helper.p(node)));
						}
						cursor.L();
					}
				}
				finally
				{
					// This call sits in finally, so it runs even when the loop throws.
					helper.p();
				}
			}

			public RGl()
			{
			}
		}
	}
}
