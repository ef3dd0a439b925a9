namespace t
{
	/// <summary>
	/// Layout feature that clears the layouter's <c>h</c> flag and registers
	/// a <see cref="GFH"/> stage with the layouter.
	/// </summary>
	internal sealed class FrG : FrB
	{
		public override void cK(FFw layouter)
		{
			base.cK(layouter);
			// Set after base.cK, so a duplicate add throws before the layouter is changed.
			layouter.h = false;
			layouter.b(new FrG.GFH());
		}

		internal sealed class GFH : FFF
		{
			public void Ph(FFr dataProvider, FFl layoutGraph)
			{
				rt graph = layoutGraph.@do();
				// Returns without changes when ss.YE reports the graph, so no helper is created.
				if (ss.YE(graph))
				{
					return;
				}
				ss helper = new ss(graph);
				try
				{
					rl en = graph.aL();
					while (en.V)
					{
						rB node = en.D;
						FFl.Gjp layoutNode = layoutGraph.ch(node);
						if (helper.YG(node) && helper.N(node).I > 0)
						{
							layoutNode.a(true);
						}
						if ((object)helper.V(node) != (object)helper.o)
						{
							layoutNode.a(layoutGraph.cA(helper.V(node)));
						}
						en.l();
					}
				}
				finally
				{
					helper.HH();
				}
			}
		}
	}
}
