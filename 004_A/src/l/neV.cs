/*
 * Wraps the core layouter base.U so that selected group nodes keep their contents at the same
 * offset from themselves. PrepareFixedGroups walks the group tree from the top. For each group the
 * fixed-group provider accepts, it moves edges that end inside the group onto the group node,
 * remembers their old ends and the offset of the contents' box, and hands the contents to
 * hider.Dn. RestoreFixedGroups undoes this after the core runs: it shifts the contents to the
 * group's new position, reattaches the edges, and then post-processes them according to placement.
 * The two methods share state in instance fields, so each prepare must be followed by a restore
 * before the next prepare.
 */
namespace l 
{
	public partial class neV : pV
	{
		private pX hider;
		private pD originalSources;
		private pD originalTargets;
		private pD groupOffsets;
		private DD originalSecondaryProvider;
		private DD originalTertiaryProvider;
		private DD originalFixedNodes;
		/// <summary>
		/// Holds a ney value as an sbyte; RestoreFixedGroups compares it with Straighten, Route and
		/// CenterPorts, and any other value leaves reattached edges as they are.
		/// </summary>
		private sbyte placement;
		private sp interEdgeRouter;

		public neV()
		{
		}

		public neV(sp layouter) : base(layouter)
		{
		}

		public virtual ney a
		{
			get
			{
				return (ney)placement;
			}
			set
			{
				placement = (sbyte)value;
			}
		}

		public virtual sp U
		{
			get
			{
				// Created through N() on first read unless one was set; it is used only when
				// placement is Route.
				if (interEdgeRouter == null)
				{
					interEdgeRouter = N();
				}
				return interEdgeRouter;
			}
			set
			{
				interEdgeRouter = value;
			}
		}

		public override bool nR(pn graph)
		{
			if (base.U != null)
			{
				{
					PrepareFixedGroups(graph);
					bool cardinality = base.U.nR(graph);
					RestoreFixedGroups(graph);
					return cardinality;
				}
			}
			return true;
		}

		public override void nj(pn graph)
		{
			if (base.U != null)
			{
				PrepareFixedGroups(graph);
				// finally restores providers, nodes and edges even if the core layout throws.
				try
				{
					Ds(graph);
				}
				finally
				{
					RestoreFixedGroups(graph);
				}
			}
		}

		internal virtual void PrepareFixedGroups(pn graph)
		{
			hider = new pX(graph);
			originalSources = new ps();
			originalTargets = new ps();
			groupOffsets = new ps();
			Oj helper = new Oj(graph);
			DD fixedDataProvider = graph.nO(j);
			// Without a provider under key j, every visited group counts as fixed.
			if (fixedDataProvider == null)
			{
				fixedDataProvider = new AllNodesProvider();
			}
			DD fixedProvider = fixedDataProvider;
			// One-element array so that FixedGroupCollector can clear the flag; it ends false if
			// any visited group node is rejected.
			bool[] allSucceded = new bool[] { true };
			DO children1 = new DO();
			Traverse(helper, new FixedGroupCollector(this, fixedProvider, children1, allSucceded, helper, graph));
			DO hiddenNodes = new DO();
			DM group1 = children1.P();
			while (group1.r)
			{
				hiddenNodes.f((Dy)helper.t(group1.c));
				group1.e();
			}
			DM node1 = hiddenNodes.P();
			while (node1.r)
			{
				hider.Dn(node1.c);
				node1.e();
			}
			helper.d();
			originalFixedNodes = graph.nO(sB.l);
			originalSecondaryProvider = graph.nO(sB.b);
			originalTertiaryProvider = graph.nO(sB.a);
			// If every visited group is fixed, the three sB providers are removed for the core
			// run. Otherwise an existing sB.l provider is swapped for one that leaves out fixed
			// groups. The originals are kept for RestoreFixedGroups.
			if (allSucceded[0])
			{
				graph.nb(sB.l);
				graph.nb(sB.b);
				graph.nb(sB.a);
			}
			else if (originalFixedNodes != null)
			{
				graph.X(sB.l, new RemainingFixedNodesProvider(this, fixedProvider));
			}
		}

		internal virtual void RestoreFixedGroups(pn graph)
		{
			if (originalFixedNodes != null)
			{
				graph.X(sB.l, originalFixedNodes);
				originalFixedNodes = null;
			}
			if (originalSecondaryProvider != null)
			{
				graph.X(sB.b, originalSecondaryProvider);
				originalSecondaryProvider = null;
			}
			if (originalTertiaryProvider != null)
			{
				graph.X(sB.a, originalTertiaryProvider);
				originalTertiaryProvider = null;
			}
			// Providers are restored and hider.E is called before the contents are placed and the
			// edges reattached.
			hider.E();
			Oj helper = new Oj(graph);
			Traverse(helper, new FixedGroupPlacer(this, graph, helper));
			Ds reinserters = graph.EM();
			DV edge1 = ((Dy)originalSources.nX()).n();
			while (edge1.J)
			{
				Dp edge = (Dp)edge1.i();
				ni oldSourcePoint = graph.nr(edge);
				// Restores the original source but keeps the source point the core layout
				// produced; each touched edge is marked true in reinserters.
				graph.f(edge, (DH)originalSources.nX((object)edge), edge.A);
				graph.o(edge, oldSourcePoint);
				reinserters.Q(edge, true);
			}
			DV edge2 = ((Dy)originalTargets.nX()).n();
			while (edge2.J)
			{
				Dp edge = (Dp)edge2.i();
				ni oldTargetPoint = graph.nb(edge);
				graph.f(edge, edge.d, (DH)originalTargets.nX((object)edge));
				graph.Y(edge, oldTargetPoint);
				reinserters.Q(edge, true);
			}
			if ((ney)placement == ney.Straighten)
			{
				Di edges = graph.EC();
				while (edges.r)
				{
					Dp edge = edges.T;
					if (reinserters.K(edge))
					{
						sU.v(graph, edge);
					}
					edges.e();
				}
			}
			else if ((ney)placement == ney.Route)
			{
				// Route: only the reattached edges are exposed under cjs for U.nj; afterwards the
				// previous value is put back, or the key is removed.
				object interEdgesKey = cjs;
				DD originalInterEdgeInfo = graph.nO(interEdgesKey);
				graph.X(interEdgesKey, reinserters);
				U.nj(graph);
				if (originalInterEdgeInfo != null)
				{
					graph.X(interEdgesKey, originalInterEdgeInfo);
				}
				else
				{
					graph.nb(interEdgesKey);
				}
			}
			else if ((ney)placement == ney.CenterPorts)
			{
				DD sourceConstraints = graph.nO(iB.q);
				DV sources = ((Dy)originalSources.nX()).n();
				while (sources.J)
				{
					Dp edge = (Dp)sources.i();
					// CenterPorts: sets ni.be on edges whose constraint from iB.q (or iB.n for
					// targets) is not a strong sj.
					if (!IsStrongConstraint(edge, sourceConstraints))
					{
						graph.k(edge, ni.be);
					}
				}
				DD targetConstraints = graph.nO(iB.n);
				DV targets = ((Dy)originalTargets.nX()).n();
				while (targets.J)
				{
					Dp edge = (Dp)targets.i();
					if (!IsStrongConstraint(edge, targetConstraints))
					{
						graph.m(edge, ni.be);
					}
				}
			}
			helper.d();
			graph.nr(reinserters);
			hider = null;
			originalSources = null;
			originalTargets = null;
			groupOffsets = null;
		}

		/// <summary>
		/// True only when the provider exists, its value for the edge is an sj, and that sj's l is
		/// true.
		/// </summary>
		internal virtual bool IsStrongConstraint(Dp edge, DD constraints)
		{
			if (constraints == null)
			{
				return false;
			}
			if (!(constraints.l(edge) is sj))
			{
				return false;
			}
			return ((sj)constraints.l(edge)).l;
		}

		/// <summary>
		/// Starts from the nodes in helper.u(helper.G) that pass helper.I. An accepted node gets
		/// LayoutChildrenFirst and its members are not visited, so groups nested inside a fixed
		/// group are never checked. A rejected node has its members that pass helper.I added to the
		/// fringe.
		/// </summary>
		private void Traverse(Oj helper, IGroupVisitor algo)
		{
			DO fringe = new DO();
			DM nodes1 = helper.u(helper.G).P();
			while (nodes1.r)
			{
				DH node = nodes1.c;
				if (helper.I(node))
				{
					fringe.Add(node);
				}
				nodes1.e();
			}
			while (!fringe.S)
			{
				DH node;
				node = fringe.L();
				if (algo.ParticipatesInLayout(node))
				{
					algo.LayoutChildrenFirst(node);
				}
				else
				{
					DM member1 = helper.u(node).P();
					member1.T();
					while (member1.r)
					{
						DH member = member1.c;
						if (helper.I(member))
						{
							fringe.g(member);
						}
						member1.U();
					}
				}
			}
		}

		private sealed class AllNodesProvider : pO
		{
			public override object l(object o)
			{
				return true;
			}

			public override bool K(object o)
			{
				return true;
			}
		}


		/// <summary>
		/// Collecting pass: records accepted groups in fixedGroups and clears allSucceded on any
		/// rejection.
		/// </summary>
		private sealed class FixedGroupCollector : IGroupVisitor
		{
			private readonly DD fixedProvider;
			private readonly bool[] allSucceded;
			private readonly Oj helper;
			private readonly pn graph;
			private readonly neV stage;
			private readonly DO fixedGroups;

			public FixedGroupCollector(neV stage, DD fixedProvider, DO fixedGroups, bool[] allSucceded, Oj helper, pn graph)
			{
				this.stage = stage;
				this.fixedProvider = fixedProvider;
				this.fixedGroups = fixedGroups;
				this.allSucceded = allSucceded;
				this.helper = helper;
				this.graph = graph;
			}

			public bool ParticipatesInLayout(DH node)
			{
				if (this.fixedProvider.K(node))
				{
					fixedGroups.Add(node);
					return true;
				}
				allSucceded[0] = false;
				return false;
			}

			public void LayoutChildrenFirst(DH parent)
			{
				// Edges from helper.P whose target is not the group are retargeted to it, keeping
				// the old target in originalTargets and the stored end point. Edges from helper.m
				// are handled the same way on the source side.
				Di e = helper.P(parent).u();
				while (e.r)
				{
					Dp edge = e.T;
					if (edge.A != parent)
					{
						stage.originalTargets.B(edge, edge.A);
						ni pos = graph.nb(edge);
						graph.f(edge, edge.d, parent);
						graph.Y(edge, pos);
					}
					e.e();
				}
				Di j = helper.m(parent).u();
				while (j.r)
				{
					Dp j_e = j.T;
					if (j_e.d != parent)
					{
						stage.originalSources.B(j_e, j_e.d);
						ni pos = graph.nr(j_e);
						graph.f(j_e, parent, j_e.A);
						graph.o(j_e, pos);
					}
					j.e();
				}
				DO children = helper.t(parent);
				nQ childBox = sU.P(graph, children.P());
				// Stores where the contents' box sits relative to the group; for example, G 100
				// and box o 120 give an offset of 20.
				ni translation = new ni(childBox.o - graph.G(parent), childBox.g - graph.Y(parent));
				stage.groupOffsets.B(parent, translation);
			}
		}

		private sealed class RemainingFixedNodesProvider : pO
		{
			private readonly DD oldFixedProvider;
			private readonly DD fixedGroups;
			private readonly neV stage;

			public RemainingFixedNodesProvider(neV stage, DD fixedGroups)
			{
				this.stage = stage;
				this.fixedGroups = fixedGroups;
				this.oldFixedProvider = stage.originalFixedNodes;
			}

			public override object l(object o)
			{
				int cardinality;
				if (K(o))
				{
					cardinality = 1;
				}
				else
				{
					cardinality = 0;
				}
				return cardinality != 0;
			}

			public override bool K(object o)
			{
				// Fixed only if the original provider said so and the fixed-group provider does
				// not accept the node.
				return oldFixedProvider.K(o) && !fixedGroups.K(o);
			}
		}


		private sealed class FixedGroupPlacer : IGroupVisitor
		{
			private readonly DD fixedProvider;
			private readonly pn graph;
			private readonly Oj helper;
			private readonly neV stage;

			public FixedGroupPlacer(neV stage, pn graph, Oj helper)
			{
				this.stage = stage;
				this.graph = graph;
				this.helper = helper;
				// Reads key j again with the same accept-all fallback, so it selects the same
				// groups as PrepareFixedGroups when the provider is unchanged.
				DD provider = graph.nO(neV.j);
				fixedProvider = provider == null ? new DefaultFixedProvider() : provider;
			}

			public bool ParticipatesInLayout(DH node)
			{
				return fixedProvider.K(node);
			}

			public void LayoutChildrenFirst(DH parent)
			{
				DO children = helper.t(parent);
				ni offset = (ni)stage.groupOffsets.nX((object)parent);
				nQ childBox = sU.P(graph, children.P());
				// Continuing the example: with the group now at G 300 and the box still at o 120,
				// the contents shift by 300 + 20 − 120 = 200, so the box starts at 320.
				sU.W(graph, children.P(), graph.G(parent) + offset.bc - childBox.o, graph.Y(parent) + offset.bd - childBox.g);
			}

			private sealed class DefaultFixedProvider : pO
			{
				public override object l(object o)
				{
					return true;
				}

				public override bool K(object o)
				{
					return true;
				}
			}
		}

		private interface IGroupVisitor
		{
			bool ParticipatesInLayout(DH node);

			void LayoutChildrenFirst(DH parent);
		}

		/// <summary>
		/// Graph key for the provider that chooses fixed groups; cjs is the key set temporarily
		/// during Route.
		/// </summary>
		public static readonly object j = "y.layout.grouping.FixedGroupLayoutStage.FIXED_GROUP_NODES_DPKEY";

		public static readonly object cjs = "y.layout.grouping.FixedGroupLayoutStage.INTER_EDGES_DPKEY";
	}

}
