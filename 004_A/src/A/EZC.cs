/*
 * Lays the graph out group by group. VTE gives each node a group index from the OIC hierarchy, and
 * PF then hides every edge and node. For each group in turn, PF shows only that group's nodes and
 * edges, runs the base layout on them, records the group's size and a representative node from a
 * later group, and hides the group again. Once all groups are shown again, VG moves each group
 * except the last to its representative's position, snapped to the AG grid when AG is positive.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class EZC : JZE
	{
		private OIC hierarchy;
		private SZC boundsProvider;
		public EZC(YCE core) : base(core)
		{
			this.boundsProvider = new SZC();
		}
		public EZC() : base()
		{
			this.boundsProvider = new SZC();
		}
		public override bool RF(FZE graph)
		{
			return base.RF(graph);
		}
		/// <summary>
		/// Assigns a group index to every node of the graph.
		/// </summary>
		/// <param name="graph">The graph</param>
		/// <param name="groupIndex">map that receives the group index of each node</param>
		/// <returns>the number of groups</returns>
		protected virtual int VTE(FZE graph, IEE groupIndex)
		{
			VSE roots = this.hierarchy.M(this.hierarchy.Z);
			roots.WE();
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				// -1 marks a node that is in no group yet; ATE claims only nodes whose index is
				// negative.
				groupIndex.G(nodeCursor.RE, -1);
				nodeCursor.G();
			}
			int count = 0;
			REE rootCursor = roots.OS();
			while (rootCursor.O)
			{
				KSE root = rootCursor.RE;
				if (this.hierarchy.D(root) && this.hierarchy.U(root).G && this.hierarchy.O(root).G)
				{
					// count grows only when ATE assigned at least one node, so a root whose
					// subtree is already claimed uses up no index.
					if (this.ATE(graph, root, groupIndex, count) > 0)
					{
						count++;
					}
				}
				rootCursor.G();
			}
			// Nodes still unassigned that ATE reaches from a null parent all share the last index.
			if (this.ATE(graph, null, groupIndex, count) > 0)
			{
				count++;
			}
			return count;
		}
		/// <summary>
		/// Assigns the given index to all not yet assigned nodes below the given node.
		/// </summary>
		/// <returns>the number of nodes that were assigned.</returns>
		internal virtual int ATE(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE parent, IEE groupIndex, int index)
		{
			int num = 0;
			REE childCursor = this.hierarchy.Q(parent).OS();
			while (childCursor.O)
			{
				KSE child = childCursor.RE;
				// A claimed child is skipped together with its subtree, so a node keeps the index
				// of the first root that reached it.
				if (groupIndex.J(child) < 0)
				{
					groupIndex.G(child, index);
					num++;
					if (this.hierarchy.D(child))
					{
						num += this.ATE(graph, child, groupIndex, index);
					}
				}
				childCursor.G();
			}
			return num;
		}
		/// <summary>
		/// Lays out the contents of each group and places the groups.
		/// </summary>
		/// <param name="graph">the graph to be laid out</param>
		public override void PF(FZE graph)
		{
			if (graph.CS)
			{
				return;
			}
			double grid = AG;
			this.hierarchy = new OIC(graph);
			this.boundsProvider.Z = this.RG;
			IEE groupIndex = graph.XS();
			int count = this.VTE(graph, groupIndex);
			VSE[] groupNodes = new VSE[count];
			UBE[] groupEdges = new UBE[count];
			AY[] groupBounds = new AY[count];
			KSE[] representatives = new KSE[count];
			for (int i = 0; i < count; i++)
			{
				groupNodes[i] = new VSE();
				groupEdges[i] = new UBE();
			}
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				// Edges are grouped by the index of their O endpoint. This step and the node step
				// need every node to have a non-negative index, or the array access throws.
				groupEdges[groupIndex.J(edge.O)].M(edge);
				graph.YE(edge);
				edgeCursor.G();
			}
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				groupNodes[groupIndex.J(node)].M(node);
				graph.YE(nodeCursor.RE);
				nodeCursor.G();
			}
			for (int i = 0; i < count; i++)
			{
				REE nodes = groupNodes[i].OS();
				while (nodes.O)
				{
					graph.OE(nodes.RE);
					nodes.G();
				}
				YBE edges = groupEdges[i].DS();
				while (edges.O)
				{
					graph.OE(edges.PE);
					edges.G();
				}
				base.PF(graph);
				REE candidates = graph.IS();
				while (candidates.O)
				{
					KSE candidate = this.hierarchy.I(candidates.RE);
					// The representative is the first node whose hierarchy.I result lies in a
					// later group.
					if (candidate != null && groupIndex.J(candidate) > i)
					{
						representatives[i] = candidate;
						break;
					}
					candidates.G();
				}
				if (representatives[i] != null)
				{
					HY layoutSize = graph.DC();
					JY bounds = this.boundsProvider.I(graph, representatives[i], this.hierarchy.Q(representatives[i]));
					double dx = grid > 0.0 ? MAC.T(bounds.LE / grid) * grid - bounds.LE : 0.0;
					double dy = grid > 0.0 ? MAC.T(bounds.TE / grid) * grid - bounds.TE : 0.0;
					// For dx -3, O moves left by 6 and W grows by 6; for dx 4, O stays and W grows
					// by 8.
					if (dx < 0.0)
					{
						bounds.V(bounds.O + 2.0 * dx, bounds.G, bounds.W - 2.0 * dx, bounds.BE);
					}
					else
					{
						bounds.V(bounds.O, bounds.G, bounds.W + 2.0 * dx, bounds.BE);
					}
					if (dy < 0.0)
					{
						bounds.V(bounds.O, bounds.G + 2.0 * dy, bounds.W, bounds.BE - 2.0 * dy);
					}
					else
					{
						bounds.V(bounds.O, bounds.G, bounds.W, bounds.BE + 2.0 * dy);
					}
					// The stored group bounds take their origin from the grown bounds and their
					// size from the base layout.
					groupBounds[i] = new AY(bounds.O, bounds.G, layoutSize.T, layoutSize.L);
					graph.TN(representatives[i], bounds.W, bounds.BE);
				}
				edges = groupEdges[i].DS();
				while (edges.O)
				{
					graph.YE(edges.PE);
					edges.G();
				}
				nodes = groupNodes[i].OS();
				while (nodes.O)
				{
					graph.YE(nodes.RE);
					nodes.G();
				}
			}
			for (int i = 0; i < count; i++)
			{
				REE nodes = groupNodes[i].OS();
				while (nodes.O)
				{
					graph.OE(nodes.RE);
					nodes.G();
				}
			}
			for (int i = 0; i < count; i++)
			{
				YBE edges = groupEdges[i].DS();
				while (edges.O)
				{
					graph.OE(edges.PE);
					edges.G();
				}
			}
			if (grid <= 0.0)
			{
				// Going in descending order moves any later group j before group i reads its
				// representative, which lies in group j. The last group is never moved.
				for (int i = count - 2; i >= 0; i--)
				{
					KSE representative = representatives[i];
					VG(graph, groupNodes[i], groupEdges[i], graph.EN(representative), groupBounds[i]);
				}
			}
			else
			{
				for (int i = count - 2; i >= 0; i--)
				{
					KSE representative = representatives[i];
					// With grid 10, KS 5 and XC 37, the offset is MAC.T(3.2) times 10, so x stays
					// a whole grid multiple away from KS.
					double offsetX = MAC.T((graph.XC(representative) - groupBounds[i].KS) / grid) * grid;
					double offsetY = MAC.T((graph.BN(representative) - groupBounds[i].FS) / grid) * grid;
					double x = groupBounds[i].KS + offsetX;
					double y = groupBounds[i].FS + offsetY;
					VG(graph, groupNodes[i], groupEdges[i], new RY(x, y), groupBounds[i]);
				}
			}
			this.hierarchy.W();
			graph.EC(groupIndex);
		}
	}
}
