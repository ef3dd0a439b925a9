/*
 * Compacts the vertical and then the horizontal graph by handing edge lengths, edge costs and node
 * positions to RD.f and writing the positions it returns back into the segments. Unless a(true)
 * was called, an eDN pass runs first and sets the segments. The positions read from the segments
 * therefore start from that pass's result.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed class eDf : eDs
	{
		private bool skipShortestPath;

		public eDf()
		{
		}

		public void gK(eDp eDp, eHe vertical, eHe horizontal)
		{
			WJ.Q((object)this, 3, "Simplex Compaction");
			this.a(vertical);
			this.a(horizontal);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			this.skipShortestPath = value;
		}

		public void a(eHe compaction)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = compaction.c();
			WO costs = graph.Vn();
			WO lengths = graph.Vn();
			WR positions = graph.VP();
			WR nodeEdges = graph.VP();
			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
				nodeEdges.U((object)nodes.f, (object)new Ws());
			for (Wm edges = graph.VA(); edges.Q; edges.L())
			{
				lengths.L((object)edges.M, Wi.yE(compaction.te(edges.M)));
				costs.L((object)edges.M, compaction.w(edges.M));
			}
			if (!this.skipShortestPath)
			{
				eDN shortestPath = new eDN();
				shortestPath.A(compaction);
			}
			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
				positions.L((object)nodes.f, compaction.te(nodes.f).k());
			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
			{
				WC node = nodes.f;
				eHT segment = compaction.te(node);
				eHx constraint = compaction.tI(segment);
				// An edge linking a segment to its constrained partner has its cost replaced by
				// 20000 instead of the value from compaction.w.
				if (constraint != null && ReferenceEquals(constraint.f, segment))
				{
					Wv edge = node.Y(constraint.B.f());
					costs.L((object)edge, 20000);
				}
			}
			RD.f(graph, positions, costs, lengths);
			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
			{
				eHT segment = compaction.te(nodes.f);
				segment.c(positions.L((object)nodes.f));
			}
			// Every map created above is released here.
			graph.ra(positions);
			graph.ra(nodeEdges);
			graph.rD(costs);
			graph.rD(lengths);
		}
	}
}
