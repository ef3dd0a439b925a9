/*
 * For each graph node, Wsu sets a true flag when FH reports j and a nonzero i(node).l, and passes
 * b.Xl of fH.L(node) when it differs from fH.k.
 */
namespace M
{
	internal sealed class BBj : BBd
	{
		public override void EE(Bat b)
		{
			base.EE(b);
			((Iy)b).a = false;
			b.b(new Wsu());
		}

		internal sealed class Wsu : Ban
		{
			public void Fy(BaM dataAcceptor, Bae b)
			{
				rH graph = b.@do();
				if (FH.R(graph))
				{
					return;
				}
				FH fH = new FH(graph);
				try
				{
					rG cursor = graph.Mg();
					while (cursor.I)
					{
						rF node = cursor.a;
						Bae.WVT nodeData = b.XH(node);
						if (fH.j(node) && fH.i(node).l > 0)
						{
							nodeData.a(true);
						}
						if (fH.L(node) != fH.k)
						{
							nodeData.a(b.Xl(fH.L(node)));
						}
						cursor.X();
					}
				}
				finally
				{
					// O runs on the FH even when the loop throws.
					fH.O();
				}
			}
		}
	}
}
