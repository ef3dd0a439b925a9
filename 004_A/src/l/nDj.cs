/*
 * Registers a layout stage that turns an Oj structure built from the graph's nodes into per-node
 * layout settings.
 */
namespace @l
{
	internal sealed class nDj : nDT
	{
		public override void UU(nnw layouter)
		{
			base.UU(layouter);
			layouter.U = false;
			layouter.b((nnH)new nDj.AOb());
		}

		internal sealed class AOb : nnH
		{
			public void sp(nne context, nnU graph)
			{
				pn nodes = graph.@do();
				// When Oj.Z accepts the node set, no structure is built and no layout is touched.
				if (Oj.Z(nodes))
					return;
				Oj structure = new Oj(nodes);
				try
				{
					DM cursor = nodes.Eu();
					while (cursor.r)
					{
						DH node = cursor.c;
						nnU.AYY layout = graph.eV(node);
						// Flags only nodes the structure accepts and whose u collection is
						// non-empty.
						if (structure.I(node) && structure.u(node).i > 0)
							layout.a(true);
						// Nodes whose G differs from the structure's own G get linked to that G
						// node's layout.
						if ((object)structure.G(node) != (object)structure.G)
							layout.a(graph.eB(structure.G(node)));
						cursor.e();
					}
				}
				finally
				{
					// Releases the structure even if a layout call throws.
					structure.d();
				}
			}
		}
	}
}
