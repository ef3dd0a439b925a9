/*
 * Works out, for each node of a graph that has a JDE.P label map or for which CJE.I holds, how far
 * its bounds must grow to hold the CJE.Q box and its labels, and passes those amounts to a JWS.
 * Nodes whose parent id is one of this graph's node ids are skipped. S(graph, gridSize) enlarges,
 * S() restores, and S(graph, node) gives the unenlarged node box followed by its label boxes.
 */
using ZDE = y.S.ZDE;

namespace A
{
	internal class UWS
	{
		private JWS enlarger;
		private y.S.IEE enlargementMap;

		public UWS()
		{
		}

		private static y.S.OBE CreateGroupedNodeFilter(y.S.FZE graph)
		{
			// Collects every node's id so that ParentFilter can look up parent ids; if either id
			// map is missing, the filter from TDC.L(false) is used instead.
			y.S.OBE nodeIds = graph.RE(GIC.P);
			y.S.OBE parentIds = graph.RE(GIC.S);
			y.D.RC.IAC ids;
			y.S.REE nodes;
			if (parentIds == null || nodeIds == null)
			{
				return y.D.IC.TDC.L((object)false);
			}
			ids = new y.D.RC.IAC();
			nodes = graph.IS();
			while (nodes.O)
			{
				ids.M(nodeIds.Q(nodes.RE));
				nodes.G();
			}
			return new UWS.ParentFilter(parentIds, ids);
		}

		public virtual void S(y.S.FZE graph, int gridSize)
		{
			if (!NeedsEnlargement(graph))
			{
				return;
			}
			y.S.OBE groupedFilter = CreateGroupedNodeFilter(graph);
			enlarger = new JWS(graph, gridSize);
			enlargementMap = TJC.L();
			y.S.REE nodes = graph.IS();
			while (nodes.O)
			{
				y.S.KSE node = nodes.RE;
				if (!groupedFilter.M(node))
				{
					y.DD.AY required = CJE.Q(graph, node);
					y.S.OBE labelMap = graph.RE(JDE.P);
					if (labelMap != null && labelMap.Q(node) != null)
					{
						ZDE[] labels = (ZDE[])labelMap.Q(node);
						int i = 0;
						while (i < labels.Length)
						{
							// Label bounds are offsets, placed here around the point from WC and
							// merged into the required box.
							y.DD.AY labelBounds = Offset(labels[i].L.U, graph.WC(node));
							required = Union(required, labelBounds);
							i++;
						}
					}
					y.DD.AY nodeBounds = graph.PN(node);
					// Each amount is how far the required box reaches past the node on that side.
					// For example, node y 100, height 40 and required y 90, height 60 give top 10
					// and bottom 10.
					if (!nodeBounds.Equals((object)required))
					{
						double top = nodeBounds.FS - required.FS;
						double bottom = required.FS + required.UE - nodeBounds.FS - nodeBounds.UE;
						double left = nodeBounds.KS - required.KS;
						double right = required.KS + required.HE - nodeBounds.KS - nodeBounds.HE;
						JWS.DWS enlargement = enlarger.S(node, top, bottom, left, right);
						enlargementMap.H(node, (object)enlargement);
					}
				}
				nodes.G();
			}
		}

		public virtual void S()
		{
			if (enlarger != null)
			{
				// P releases the JWS maps, and dropping the enlarger makes a second call do
				// nothing; enlargementMap is kept for S(graph, node).
				enlarger.P();
				enlarger = null;
			}
		}

		public virtual y.S.MBE S(y.S.FZE graph, y.S.KSE node)
		{
			y.S.MBE boundsList = new y.S.MBE();
			JWS.DWS enlargement = null;
			if (enlargementMap != null)
			{
				enlargement = (JWS.DWS)enlargementMap.Q(node);
			}
			if (enlargement == null || !NeedsEnlargement(graph))
			{
				boundsList.M((object)graph.PN(node));
				return boundsList;
			}
			// Labels are placed around the center of the unenlarged box, and the node box with
			// CJE.Z insets comes first in the list.
			y.DD.AY nodeBounds = RemoveEnlargement(graph.PN(node), enlargement);
			y.DD.RY center = GetCenter(nodeBounds);
			boundsList.M((object)AddInsets(nodeBounds, CJE.Z(graph, node)));
			y.S.OBE labelMap = graph.RE(JDE.P);
			if (labelMap != null && labelMap.Q(node) != null)
			{
				ZDE[] labels = (ZDE[])labelMap.Q(node);
				if (labels != null)
				{
					if (labels.Length > 0)
					{
						int i = 0;
						while (i < labels.Length)
						{
							y.DD.AY labelBounds = Offset(labels[i].L.U, center);
							boundsList.M((object)labelBounds);
							i++;
						}
					}
				}
			}
			return boundsList;
		}

		private static y.DD.AY AddInsets(y.DD.AY bounds, CJE insets)
		{
			if (insets == null)
			{
				return bounds;
			}
			return new y.DD.AY(bounds.S - insets.T, bounds.P - insets.L, ((LY)bounds).S + insets.T + insets.K, ((LY)bounds).P + insets.L + insets.R);
		}

		private static y.DD.AY RemoveEnlargement(y.DD.AY bounds, JWS.DWS enlargement)
		{
			double top = enlargement.S();
			double bottom = enlargement.V();
			double left = enlargement.L();
			double right = enlargement.P();
			// For example, enlarged bounds (0, 0, 50, 40) with insets top 10, bottom 10, left 0
			// and right 20 give (0, 10, 30, 20).
			return new y.DD.AY(bounds.KS + left, bounds.FS + top, bounds.HE - left - right, bounds.UE - top - bottom);
		}

		private static bool NeedsEnlargement(y.S.FZE graph)
		{
			return graph.RE(JDE.P) != null || CJE.I(graph);
		}

		private static y.DD.RY GetCenter(y.DD.AY bounds)
		{
			return new y.DD.RY(bounds.KS + bounds.HE * 0.5, bounds.FS + bounds.UE * 0.5);
		}

		private static y.DD.AY Offset(y.DD.AY bounds, y.DD.RY offset)
		{
			return new y.DD.AY(offset.S + bounds.S, offset.P + bounds.P, bounds.HE, bounds.UE);
		}

		private static y.DD.AY Union(y.DD.AY first, y.DD.AY second)
		{
			double minX = System.Math.Min(first.KS, second.KS);
			double maxX = System.Math.Max(first.KS + first.HE, second.KS + second.HE);
			double minY = System.Math.Min(first.FS, second.FS);
			double maxY = System.Math.Max(first.FS + first.UE, second.FS + second.UE);
			return new y.DD.AY(minX, minY, maxX - minX, maxY - minY);
		}

		private sealed class ParentFilter : PO
		{
			private readonly y.S.OBE parentIds;
			private readonly y.D.RC.IAC nodeIds;

			public ParentFilter(y.S.OBE parentIds, y.D.RC.IAC nodeIds)
			{
				this.parentIds = parentIds;
				this.nodeIds = nodeIds;
			}

			/// <summary>
			/// True only when the node has a parent id and that id is one of the collected node
			/// ids.
			/// </summary>
			public override bool M(object S)
			{
				object parentId = parentIds.Q(S);
				return parentId != null && nodeIds.Contains(parentId);
			}
		}
	}
}
