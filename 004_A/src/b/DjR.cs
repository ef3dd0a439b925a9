/*
 * Builds candidate lines that align a group with other nodes. Each distinct y or x offset between
 * a group node and another node becomes a line. The line is kept only if it falls inside the
 * window's vertical or horizontal range.
 */
namespace B
{
	internal sealed class DjR
	{
		public Djb h(wa graph, ww others, ww nodes, DjE.VTC area, DV origin, bool useDistance)
		{
			Djb result = new zL(DjF.Vel.B);
			Db nodeBounds = Vj.Z(graph, nodes.l());
			Db otherBounds = Vj.Z(graph, others.l());
			UV horizontalOffsets = new UV();
			UV verticalOffsets = new UV();
			// Lines extend past the other nodes' bounds by graph.y times the group's width or
			// height.
			double minX = otherBounds.t - graph.y * nodeBounds.L;
			double maxX = otherBounds.k + graph.y * nodeBounds.L;
			double minY = otherBounds.V - graph.y * nodeBounds.d;
			double maxY = otherBounds.e + graph.y * nodeBounds.d;
			bool found = false;
			for (wU nodeCursor = nodes.l(); nodeCursor.C; nodeCursor.T())
			{
				wG node = nodeCursor.f;
				for (wU otherCursor = others.l(); otherCursor.C; otherCursor.T())
				{
					wG other = otherCursor.f;
					double offsetY = graph.U(other) - graph.U(node);
					// The offset set keeps only the first line for each offset, so repeated
					// offsets from other pairs add no line.
					if (horizontalOffsets.Add(offsetY))
					{
						double lineY = nodeBounds.s + offsetY;
						if (lineY >= area.Q && lineY <= area.Q + area.O)
						{
							int cost;
							if (useDistance)
							{
								cost = wF.Lu(Ux.Ch.Ci.s(graph.U(other) - origin.b, 'w', 37));
							}
							else
							{
								cost = wF.Lu(DV.X(graph.d(other), origin));
							}
							found = true;
							result.Add(new DjF.Vel(new DV(minX, lineY), new DV(maxX, lineY), cost));
						}
					}
					double offsetX = graph.P(other) - graph.P(node);
					if (verticalOffsets.Add(offsetX))
					{
						double lineX = nodeBounds.D + offsetX;
						if (lineX >= area.U && lineX <= area.U + area.L)
						{
							int verticalCost = wF.Lu(DV.X(graph.d(other), origin));
							result.Add(new DjF.Vel(new DV(lineX, minY), new DV(lineX, maxY), verticalCost));
						}
					}
				}
			}
			// Only horizontal lines set found. Without one, and only when useDistance is set, a
			// fallback line is added at the window anchor's y.
			if (!found && useDistance)
			{
				double defaultY = area.a().b;
				int defaultCost = wF.Lu(Ux.Ch.Ci.s(defaultY - origin.b, 'ɵ', 551));
				result.Add(new DjF.Vel(new DV(minX, defaultY), new DV(maxX, defaultY), defaultCost));
			}
			return result;
		}

		public DjR()
		{
		}
	}
}
