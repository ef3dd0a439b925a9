/*
 * Builds scored candidate lines for placing a group of nodes. For each pair of a group node and an
 * other node it takes the dy and dx offsets between their graph.r and graph.k values, shifts the
 * group bounds by each offset, and keeps the resulting line when it falls inside the free area.
 * When vertical scoring is on and no horizontal line qualified, one fallback line through the free
 * area's anchor is added.
 */
namespace l
{
	/// <summary>
	/// Proposes lines that align a group of nodes with other nodes inside a free area.
	/// </summary>
	internal sealed class SegmentCandidateFinder
	{
		public SegmentCandidateFinder()
		{
		}

		public nCl FindCandidates(pn graph, DO others, DO group, SeparationCalculator.FreeArea freeArea, ni anchor, bool useVerticalDistance)
		{
			nCl candidates = new nfw(nCy.AKX.E);
			nQ groupBounds = sU.P(graph, group.P());
			nQ otherBounds = sU.P(graph, others.P());
			pC verticalOffsets = new pC();
			pC horizontalOffsets = new pC();
			// The horizontal extent widens otherBounds on each side by graph R times
			// groupBounds.X; for example, R = 1 and X = 40 put left 40 before otherBounds.d and
			// right 40 past otherBounds.f.
			double left = otherBounds.d - ((zaldaNia.jalsaTro.Algorithms.Graph)graph).R * groupBounds.X;
			double right = otherBounds.f + ((zaldaNia.jalsaTro.Algorithms.Graph)graph).R * groupBounds.X;
			double top = otherBounds.A - ((zaldaNia.jalsaTro.Algorithms.Graph)graph).R * groupBounds.j;
			double bottom = otherBounds.C + ((zaldaNia.jalsaTro.Algorithms.Graph)graph).R * groupBounds.j;
			bool found = false;
			for (DM groupCursor = group.P(); groupCursor.r; groupCursor.e())
			{
				DH groupNode = groupCursor.c;
				for (DM otherCursor = others.P(); otherCursor.r; otherCursor.e())
				{
					DH otherNode = otherCursor.c;
					double dy = graph.r(otherNode) - graph.r(groupNode);
					// Only offsets for which verticalOffsets.Add returns true make a line, so
					// pairs giving an offset already recorded add nothing.
					if (verticalOffsets.Add((object)dy))
					{
						double y = groupBounds.U + dy;
						// Both ends are inclusive; with w = 100 and A = 50, y from 100 to 150 is
						// accepted.
						if (y >= freeArea.w && y <= freeArea.w + ((nK)freeArea).A)
						{
							int cost;
							if (useVerticalDistance)
							{
								cost = DT.aY(nfX.ATh.E(graph.r(otherNode) - anchor.b_, 'ƥ', 498));
							}
							else
							{
								cost = DT.aY(ni.O(graph.b(otherNode), anchor));
							}
							// Only horizontal lines set found, so the fallback below ignores
							// vertical lines.
							found = true;
							candidates.Add(new nCy.AKX(new ni(left, y), new ni(right, y), cost));
						}
					}
					double dx = graph.k(otherNode) - graph.k(groupNode);
					if (horizontalOffsets.Add((object)dx))
					{
						double x = groupBounds.S + dx;
						if (x >= freeArea.c_ && x <= freeArea.c_ + ((nK)freeArea).d)
						{
							// Vertical lines use the ni.O cost whatever useVerticalDistance is.
							int cost = DT.aY(ni.O(graph.b(otherNode), anchor));
							candidates.Add(new nCy.AKX(new ni(x, top), new ni(x, bottom), cost));
						}
					}
				}
			}
			if (!found && useVerticalDistance)
			{
				double anchorY = freeArea.Anchor.b_;
				int cost = DT.aY(nfX.ATh.E(anchorY - anchor.b_, 'ǚ', 397));
				candidates.Add(new nCy.AKX(new ni(left, anchorY), new ni(right, anchorY), cost));
			}
			return candidates;
		}
	}
}
