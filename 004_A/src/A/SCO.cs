/*
 * Wraps a core layouter for graphs that QCO.UU accepts. Before delegating, it adds a temporary
 * edge from each node to the node whose WCO.T value equals that node's WCO.U value, and it removes
 * those edges after CK or WK returns. For other graphs it delegates directly.
 */
namespace A
{
	public class SCO : ZF
	{
		public SCO()
		{
		}

		public override bool CK(NCU graph)
		{
			// b starts true, so CK reports true when no core layouter is set.
			bool b = true;

			if (QCO.UU(graph))
			{
				EM layouter = this.SS;
				if (layouter != null)
				{
					OB reference = graph.JU(WCO.T);
					OB Edges = graph.JU(WCO.U);
					// Maps each node's WCO.T value to that node; the lookups below query it with
					// WCO.U values.
					PQO map = new HWO();
					GB nodeCursor = graph.VE();
					while (nodeCursor.M)
					{
						map.F(reference.R(nodeCursor.JU), nodeCursor.JU);
						nodeCursor.L();
					}

					BBU set = new BBU(graph.ZU);
					GB nodeCursor2 = graph.VE();
					while (nodeCursor2.M)
					{
						FP target = nodeCursor2.JU;
						object param = Edges.R(target);
						// A node with no WCO.U value, or whose value matches no node, gets no
						// edge.
						if (param != null)
						{
							FP partner = (FP) map.G(param);
							if (partner != null)
							{
								set.G(graph.RU(target, partner));
							}
						}
						nodeCursor2.L();
					}

					b &= layouter.CK(graph);

					for (int index = 0; index < set.Count; index++)
					{
						graph.FU((HH) set.QE(index));
					}
				}
				return b;
			}

			EM layouter2 = this.SS;
			if (layouter2 != null)
			{
				b = layouter2.CK(graph);
			}

			return b;
		}

		public override void WK(NCU graph)
		{
			if (QCO.UU(graph))
			{
				EM layouter = this.SS;

				if (layouter != null)
				{
					OB reference = graph.JU(WCO.T);
					OB Edges = graph.JU(WCO.U);

					PQO map = new HWO();
					GB nodeCursor = graph.VE();
					while (nodeCursor.M)
					{
						map.F(reference.R(nodeCursor.JU), nodeCursor.JU);
						nodeCursor.L();
					}

					BBU set = new BBU(graph.ZU);
					GB nodeCursor2 = graph.VE();
					while (nodeCursor2.M)
					{
						FP target = nodeCursor2.JU;
						object param = Edges.R(target);
						if (param != null)
						{
							FP partner = (FP) map.G(param);
							if (partner != null)
							{
								set.G(graph.RU(target, partner));
							}
						}
						nodeCursor2.L();
					}

					layouter.WK(graph);

					// Removes each edge collected in set once the layouter has run.
					for (int index = 0; index < set.Count; index++)
					{
						graph.FU((HH) set.QE(index));
					}
				}
				return;
			}

			EM layouter2 = this.SS;
			if (layouter2 != null)
			{
				layouter2.WK(graph);
			}
		}
	}
}
