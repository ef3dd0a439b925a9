/*
 * Compacts the vertical and then the horizontal graph by walking nodes in rank order and pushing
 * edge targets forward. Each node's position is written into its segment. Positions start at 0 and
 * only grow. A segment constraint can send the walk back to an earlier rank, and a cap of 100000
 * stops a walk that keeps growing.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed class eDN : eDs
	{
		public void gK(eDp eDp, eHe vertical, eHe horizontal)
		{
			WJ.Q((object)this, 3, "SSP Compaction");
			WJ.Q((object)this, 3, "Vertical: ");
			this.A(vertical);
			WJ.Q((object)this, 3, "Horizontal: ");
			this.A(horizontal);
		}

		public void A(eHe compaction)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = compaction.c();
			WR positions = graph.VP();
			// order maps a node's index s to its rank from Ki.H, and sortedNodes inverts it so the
			// loop visits nodes by rank.
			int[] order = new int[graph.A];
			Ki.H(graph, order);
			WC[] sortedNodes = new WC[graph.d];
			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
			{
				WC node = nodes.f;
				positions.i((object)node, 0.0);
				sortedNodes[order[node.s]] = node;
			}
			int index = 0;
			while (index < sortedNodes.Length)
			{
				WC node = sortedNodes[index];
				double position = positions.i((object)node);
				compaction.te(node).c(Wi.yE(position));
				if (position > 100000.0)
					throw new Exception("Compaction did not terminate ...");
				eHT segment = compaction.te(node);
				eHx constraint = compaction.tI(segment);
				if (constraint != null && ReferenceEquals(constraint.c(), segment))
				{
					WC other = constraint.b().f();
					// The tied node must sit no lower than position minus the constraint's value.
					// If it is raised, the walk restarts at that node's rank so that everything
					// after it is recomputed.
					if (positions.i((object)other) < position - constraint.a())
					{
						positions.i((object)other, position - constraint.a());
						index = order[other.s];
						continue;
					}
				}
				for (Wm edges = node.Yg(); edges.Q; edges.L())
				{
					Wv edge = edges.M;
					double length = compaction.te(edge);
					// With position 10 and edge length 5, a target at 12 moves to 15, while a
					// target at 20 stays.
					if (position + length > positions.i((object)edge.M))
						positions.i((object)edge.M, position + length);
				}
				++index;
			}
			graph.ra(positions);
		}

		public void q(eHe eHe, WR wr, WC wc, double num)
		{
			wr.i((object)wc, num);
			if (num <= 100000.0)
				return;
			throw new Exception("Compaction did not terminate ...");
		}

		public eDN()
		{
		}
	}
}
