/*
 * Lays out a graph in groups and then places the groups against each other. J gives every node a
 * group number in groupIndex by flooding outward from start nodes supplied by partition. Hf first
 * calls Z on every edge and node. For each group it calls HW on only that group's nodes and edges,
 * runs the base layout, picks an anchor node that belongs to a later group, adjusts that anchor's
 * size, and calls Z on the group again. At the end it calls HW on everything and hands each group
 * except the last to t, together with a position taken from its anchor.
 */
namespace W
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	public class KYi : W.ro
	{
		private W.wT partition;

		private W.TT boundsCalculator;

		public KYi(W.Hc coreLayouter) : base(coreLayouter)
		{
			this.boundsCalculator = new W.TT();
		}


		public KYi() : base()
		{
			this.boundsCalculator = new W.TT();
		}



		public override bool HU(W.sv graph)
		{
			return base.HU(graph);
		}


		/// <summary>
		/// Every node first gets -1, meaning unassigned. Each start node from order that passes the
		/// three partition tests may open a new group. A final call with a null node opens one more
		/// group for whatever is left. The result is the number of groups that received at least
		/// one node.
		/// </summary>
		protected virtual int J(W.sv graph, W.si groupIndex)
		{
			W.ss order = this.partition.A(this.partition.G);
			order.D();
			for (W.sc nodes = graph.S(); nodes.W; nodes.V())
			{
				groupIndex.T(nodes.I, -1);
			}
			int count = 0;
			for (W.sc cursor = order.F(); cursor.W; cursor.V())
			{
				W.sH node = cursor.I;
				// count is only advanced when S assigned at least one node, so group numbers stay
				// dense, from 0 to count - 1.
				if (this.partition.t(node) && ((W.KY)this.partition.v(node)).h && ((W.KY)this.partition.h(node)).h && this.S(graph, node, groupIndex, count) > 0)
				{
					count++;
				}
			}
			if (this.S(graph, (W.sH)null, groupIndex, count) > 0)
			{
				count++;
			}
			return count;
		}



		/// <summary>
		/// Recursive flood. Each neighbor still at -1 gets group and is counted, and the search
		/// goes deeper only through neighbors where partition.t holds. Example: node has neighbors
		/// a and b, a passes t and has one unassigned neighbor c, and the result is 3.
		/// </summary>
		internal virtual int S(Graph graph, W.sH node, W.si groupIndex, int group)
		{
			int count = 0;
			W.sc cursor = this.partition.N(node).F();
			while (cursor.W)
			{
				W.sH neighbor = cursor.I;
				if (groupIndex.U(neighbor) < 0)
				{
					groupIndex.T(neighbor, group);
					count++;
					if (this.partition.t(neighbor))
					{
						count += this.S(graph, neighbor, groupIndex, group);
					}
				}
				cursor.V();
			}
			return count;
		}



		public override void Hf(W.sv graph)
		{
			// When F holds on the graph, the layout returns at once and changes nothing.
			if (((Graph)graph).F)
			{
				return;
			}
			double spacing = this.y;
			this.partition = new W.wT(graph);
			((W.Kln)this.boundsCalculator).G = this.t;
			// Nodes are sized into the arrays by their group number, so J must run before any of
			// the array indexing below.
			W.si groupIndex = graph.Jh();
			int groupCount = this.J(graph, groupIndex);
			W.ss[] groupNodes = new W.ss[groupCount];
			W.se[] groupEdges = new W.se[groupCount];
			W.KT[] groupBounds = new W.KT[groupCount];
			W.sH[] anchors = new W.sH[groupCount];
			for (int i = 0; i < groupCount; i++)
			{
				groupNodes[i] = new W.ss();
				groupEdges[i] = new W.se();
			}
			for (W.sK edges = graph.A(); edges.W; edges.V())
			{
				W.Kz edge = edges.D;
				// An edge is filed under the group of its F end.
				groupEdges[groupIndex.U(edge.F)].Add(edge);
				graph.Z(edge);
			}
			for (W.sc nodes = graph.S(); nodes.W; nodes.V())
			{
				W.sH node = nodes.I;
				groupNodes[groupIndex.U(node)].Add(node);
				graph.Z(node);
			}
			for (int group = 0; group < groupCount; group++)
			{
				for (W.sc nodes = groupNodes[group].F(); nodes.W; nodes.V())
				{
					graph.HW(nodes.I);
				}
				for (W.sK edges = groupEdges[group].d(); edges.W; edges.V())
				{
					graph.HW(edges.D);
				}
				base.Hf(graph);
				// The anchor is the first visible node whose partition.L result is non-null and
				// lies in a later group. It ties this group to a group that is laid out
				// afterwards.
				for (W.sc nodes = graph.S(); nodes.W; nodes.V())
				{
					W.sH candidate = this.partition.L(nodes.I);
					if (candidate != null && groupIndex.U(candidate) > group)
					{
						anchors[group] = candidate;
						break;
					}
				}
				if (anchors[group] != null)
				{
					W.sQ layoutSize = graph.Hk();
					W.KM bounds = this.boundsCalculator.D(graph, anchors[group], this.partition.N(anchors[group]));
					// Padding is the gap between the bound and sf.CO(bound / spacing) times
					// spacing. It is 0 when spacing is not positive.
					double widthPadding = spacing > 0.0 ? sf.CO(bounds.k / spacing) * spacing - bounds.k : 0.0;
					double heightPadding = spacing > 0.0 ? sf.CO(bounds.F / spacing) * spacing - bounds.F : 0.0;
					// In both branches Q grows by twice the padding's magnitude. Example:
					// widthPadding -1.5 moves m by -3 and raises Q by 3, while +1.5 only raises Q
					// by 3.
					if (widthPadding < 0.0)
					{
						bounds.W(bounds.m + (2.0 * widthPadding), bounds.c, bounds.Q - (2.0 * widthPadding), bounds.p);
					}
					else
					{
						bounds.W(bounds.m, bounds.c, bounds.Q + (2.0 * widthPadding), bounds.p);
					}
					if (heightPadding < 0.0)
					{
						bounds.W(bounds.m, bounds.c + (2.0 * heightPadding), bounds.Q, bounds.p - (2.0 * heightPadding));
					}
					else
					{
						bounds.W(bounds.m, bounds.c, bounds.Q, bounds.p + (2.0 * heightPadding));
					}
					// Keeps the padded origin together with the layout size read before the anchor
					// is resized.
					groupBounds[group] = new W.KT(bounds.m, bounds.c, (double)layoutSize.gh, (double)layoutSize.gf);
					graph.A(anchors[group], bounds.Q, bounds.p);
				}
				for (W.sK edges = groupEdges[group].d(); edges.W; edges.V())
				{
					graph.Z(edges.D);
				}
				for (W.sc nodes = groupNodes[group].F(); nodes.W; nodes.V())
				{
					graph.Z(nodes.I);
				}
			}
			for (int group = 0; group < groupCount; group++)
			{
				for (W.sc nodes = groupNodes[group].F(); nodes.W; nodes.V())
				{
					graph.HW(nodes.I);
				}
			}
			for (int group = 0; group < groupCount; group++)
			{
				for (W.sK edges = groupEdges[group].d(); edges.W; edges.V())
				{
					graph.HW(edges.D);
				}
			}
			if (spacing <= 0.0)
			{
				// Runs from groupCount - 2 down to 0, so the last group, the one collected from
				// the null start, is never passed to t.
				for (int group = groupCount - 2; group >= 0; group--)
				{
					W.sH anchor = anchors[group];
					this.t(graph, groupNodes[group], groupEdges[group], graph.o(anchor), groupBounds[group]);
				}
			}
			else
			{
				for (int group = groupCount - 2; group >= 0; group--)
				{
					W.sH anchor = anchors[group];
					// The gap between anchor and group origin is snapped through sf.CO. Example:
					// anchor x 47, origin 12, spacing 10 gives sf.CO(3.5) * 10.
					double offsetX = sf.CO((graph.J(anchor) - groupBounds[group].J) / spacing) * spacing;
					double offsetY = sf.CO((graph.q(anchor) - groupBounds[group].R) / spacing) * spacing;
					double positionX = groupBounds[group].J + offsetX;
					double positionY = groupBounds[group].R + offsetY;
					this.t(graph, groupNodes[group], groupEdges[group], new W.Ki(positionX, positionY), groupBounds[group]);
				}
			}
			this.partition.B();
			graph.OJ(groupIndex);
		}



	}
}
