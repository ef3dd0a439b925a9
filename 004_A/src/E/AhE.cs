/*
 * Compacts the vertical network, then the horizontal one. For each, it builds per-edge cost and
 * length maps and a per-node position map on the network's graph, seeds positions from the
 * segments, hands them to vQ.U and writes the results back to the segments. Calling a(true) before
 * bH skips the preliminary Ahu pass.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal sealed class AhE:Ahn
	{
		private bool skipShortestPaths;

		public void bH(AhY layout, Anp verticalNetwork, Anp horizontalNetwork)
		{
			Yt.C(this, 3, "Simplex Compaction");
			a(verticalNetwork);
			a(horizontalNetwork);
		}

		public void a(bool skip)
		{
			skipShortestPaths = skip;
		}

		public void a(Anp network)
		{
			Graph graph = network.c();
			Yj edgeCosts = graph.SU();
			Yj edgeLengths = graph.SU();
			Yv nodePositions = graph.SP();
			Yv nodeLists = graph.SP();
			for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
			{
				nodeLists.v(nodeCursor.y, new YW());
			}
			for (Yo edgeCursor = graph.SS(); edgeCursor.r; edgeCursor.v())
			{
				edgeLengths.O(edgeCursor.l, jA.sU(network.Ob(edgeCursor.l)));
				edgeCosts.O(edgeCursor.l, network.m(edgeCursor.l));
			}
			if (!skipShortestPaths)
			{
				Ahu shortestPaths = new Ahu();
				shortestPaths.K(network);
			}
			// Positions are read only after the optional Ahu pass, so vQ.U starts from whatever
			// that pass left in the segments.
			for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
			{
				nodePositions.O(nodeCursor.y, network.Ob(nodeCursor.y).k());
			}
			for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
			{
				YG node = nodeCursor.y;
				Ans segment = network.Ob(node);
				AnR region = network.OM(segment);
				// When a region's F is this very segment, the edge toward region.w.f() gets a
				// fixed cost of 20000, which replaces the cost taken from network.m.
				if (region != null && ReferenceEquals(region.F, segment))
				{
					Az edge = node.h(region.w.f());
					edgeCosts.O(edge, 20000);
				}
			}
			vQ.U(graph, nodePositions, edgeCosts, edgeLengths);
			for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
			{
				Ans segment = network.Ob(nodeCursor.y);
				segment.c(nodePositions.C(nodeCursor.y));
			}
			// The maps are released only after the positions have been copied back to the
			// segments.
			graph.SF(nodePositions);
			graph.SF(nodeLists);
			graph.Sw(edgeCosts);
			graph.Sw(edgeLengths);
		}
	}
}
