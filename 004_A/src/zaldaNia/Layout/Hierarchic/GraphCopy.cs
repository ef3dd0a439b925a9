/*
 * Builds a separate graph with one node for each item the layouter enumerates and one edge for
 * each edge of those items. It records the mapping in both directions, so callers can go between
 * originals and copies; the getters only answer after build has run. dispose hands each map back
 * through rD, ra or gg and clears the copy.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
using m;

namespace zaldaNia.Layout.Hierarchic
{
	internal class GraphCopy
	{
		protected exp layouter;
		protected Graph graph;
		protected Graph copy;
		protected exB order;

		private WO originalEdgeMap;
		private WO copyEdgeMap;
		private TH copyNodeMap;
		private WR originalNodeMap;

		public GraphCopy(exp layouter)
		{
			this.layouter = layouter;
			this.graph = this.layouter.d();
			this.order = this.layouter.e();

			this.copy = new Graph();
			this.originalEdgeMap = copy.Vn();
			this.copyEdgeMap = TJ.r();
			this.copyNodeMap = new TO();
			this.originalNodeMap = copy.VP();
		}

		public virtual void dispose()
		{
			copy.rD(originalEdgeMap);
			graph.rD(copyEdgeMap);
			copyNodeMap.gg();
			copy.ra(originalNodeMap);
			copy.VE();
		}

		public virtual Wv getOriginalEdge(Wv copyEdge)
		{
			return (Wv)originalEdgeMap.U(copyEdge);
		}

		public virtual Wv getCopyEdge(Wv edge)
		{
			return (Wv)copyEdgeMap.U(edge);
		}

		public virtual WC getCopyNode(exT item)
		{
			return (WC)copyNodeMap.Pz(item);
		}

		public virtual exT getItem(WC copyNode)
		{
			return (exT)originalNodeMap.U(copyNode);
		}

		/// <summary>
		/// Fills both edge maps together so the two lookups stay consistent.
		/// </summary>
		protected virtual void link(Wv edge, Wv copyEdge)
		{
			originalEdgeMap.U(copyEdge, edge);
			copyEdgeMap.U(edge, copyEdge);
		}

		protected virtual void link(exT item, WC copyNode)
		{
			copyNodeMap.V(item, copyNode);
			originalNodeMap.U(copyNode, item);
		}

		public virtual void build()
		{
			copy.VE();
			copyNodeMap.gg();
			layouter.QK();

			// All copy nodes are created first, because the second pass looks up each edge's
			// target through getCopyNode.
			for (exW items = layouter.Z(); items.Q; items.L())
			{
				exT item = items.hd();
				WC copyNode = copy.w();
				link(item, copyNode);
			}

			for (exW items = layouter.Z(); items.Q; items.L())
			{
				exT item = items.hd();
				WC source = getCopyNode(item);
				for (Wm ec = item.w(); ec.Q; ec.L())
				{
					Wv edge = ec.M;
					// The target item is reached through layouter.Z and layouter.A applied to the
					// edge.
					Wv other = layouter.Z(edge);
					WC target = getCopyNode(layouter.A(other));
					Wv copyEdge = copy.x(source, target);
					link(edge, copyEdge);
				}
			}
		}
	}
}
