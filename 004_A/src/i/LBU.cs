/*
 * Feature that runs the base duplicate check, then sets layouter.i to false and registers a YSk
 * stage. That stage copies per-node data from a wI built over the graph's nodes into each node's
 * info.
 */
namespace i
{
	internal sealed class LBU : LBB
	{
		public override void uF (LNw layouter)
		{
			base.uF(layouter);
			layouter.i = false;
			layouter.b(new YSk());
		}

		internal sealed class YSk : LLz
		{
			public void MP (LNg context, LNL graph)
			{
				BI nodes = graph.@do();
				if (wI.ue(nodes))
				{
					return;
				}
				wI grouping = new wI(nodes);
				try
				{
					NM cursor = nodes.xm();
					while (cursor.D)
					{
						NF node = cursor.O;
						LNL.Ykr info = graph.YF(node);
						if (grouping.uu(node) && grouping.K(node).B > 0)
						{
							info.a(true);
						}
						if ((object) grouping.X(node) != (object) grouping.w)
						{
							info.a(graph.Ya(grouping.X(node)));
						}
						cursor.Ph();
					}
				}
				finally
				{
					// The grouping is released through X() even when the loop throws.
					grouping.X();
				}
			}
		}
	}
}
