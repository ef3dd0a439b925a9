/*
 * UU runs the base setup, sets b.C to false and registers a bGz step. When run, bGz returns early
 * if Gt.s holds for the graph; otherwise it walks every node and calls nodeLayout.a with true, or
 * with c.vR of gt.Y(node), as the Gt checks decide. gt.B() sits in finally, so it runs even if the
 * loop throws.
 */
namespace T
{
	internal sealed class YvN : Yfw
	{
		public override void UU(Yfk b)
		{
			base.UU(b);
			b.C = false;
			b.b(new YvN.bGz());
		}
		internal sealed class bGz : YYR
		{
			public void Lb(YYD b, YYJ c)
			{
				vt graph = c.@do();
				if (Gt.s(graph))
				{
					return;
				}
				Gt gt = new Gt(graph);
				try
				{
					fN cursor = graph.xG();
					while (cursor.X)
					{
						fU node = cursor.T;
						YYJ.bsn nodeLayout = c.vf(node);
						if (gt.i(node) && gt.P(node).X > 0)
						{
							nodeLayout.a(true);
						}
						if ((object)gt.Y(node) != (object)gt.X)
						{
							nodeLayout.a(c.vR(gt.Y(node)));
						}
						cursor.v();
					}
				}
				finally
				{
					gt.B();
				}
			}
		}
	}
}
