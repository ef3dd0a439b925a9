/*
 * Configures and runs a sequence of steps over a planar structure and its graph and tree. oU
 * snapshots the source edges, picks a subgraph algorithm by the algorithm setting, optionally
 * refines its result, hands the result to HNC, optionally runs HNP on multi-edge groups, trims
 * paths for the edges G, and finally spreads each original edge's data over its path. source must
 * be set through e4 before oU runs.
 */
namespace E
{
	#region using directives

	using System;
	using Algorithms = zaldaNia.jalsaTro.Algorithms;

	#endregion

	internal sealed partial class Hak : kI
	{
		private Algorithms.Graph graph;
		private Had tree;
		private HNu source;
		private Haj planar;
		private int algorithm;
		private bool option;
		private bool postProcess;

		/// <summary>
		/// Creates a new instance of <see cref="Hak"/>.
		/// </summary>
		public Hak(Haj planarGraph, SW edges) : base()
		{
			this.option = true;
			this.a(planarGraph);
			this.G = edges;
		}

		/// <inheritdoc select="summary"/>
		public void oX()
		{
		}

		public Haj d()
		{
			return this.planar;
		}

		public void a(Haj value)
		{
			this.planar = value;
			graph = this.planar.d();
			tree = this.planar.e();
		}

		public void e4(HNu value)
		{
			this.source = value;
		}

		public int e()
		{
			return this.algorithm;
		}

		public void a(int value)
		{
			this.algorithm = value;
		}

		public bool c()
		{
			return this.option;
		}

		public void a(bool value)
		{
			this.option = value;
		}

		public bool f()
		{
			return this.postProcess;
		}

		public void b(bool value)
		{
			this.postProcess = value;
		}

		private SW CollectEdgeGroups()
		{
			SW result = new SW();
			SW[] groups = Pd.K(graph);
			for (int j = 0; j < groups.Length; j++)
			{
				SW group = groups[j];
				// Only groups with more than one edge are kept for HNP.
				if (group.i > 1)
				{
					result.HC(group);
				}
			}
			return result;
		}

		public void oU()
		{
			// Edges are taken before planar.a(source), so the data copy at the end covers the
			// edges as they were at this point.
			HZ[] edges = source.k().Rb();
			planar.a(source);
			SW groups = CollectEdgeGroups();
			HNq subgraph = CreateSubgraphAlgorithm();
			subgraph.RF(planar);
			bxb = subgraph.g2();
			if (algorithm == 1)
			{
				Refine(bxb);
			}
			HNl.u(planar);
			HNG.Q(planar);
			planar.XX();
			HNC connector = new HNC(planar);
			connector.a(this.option);
			connector.w(bxb);
			connector.w();
			if (this.postProcess)
			{
				HNP processor = new HNP(planar);
				processor.w(groups);
			}
			planar.Xd();
			HaF.j(planar, G);
			for (int n = 0; n < edges.Length; n++)
			{
				CopyEdgeData(edges[n], planar.EE(edges[n]));
			}
		}

		private SW FilterEdges(SW edges)
		{
			if (edges == null)
			{
				return null;
			}
			SW result = new SW();
			SH cursor = edges.u();
			for (; cursor.m; cursor.J())
			{
				HZ edge = cursor.s;
				if (!this.planar.Ew(edge))
				{
					result.Add(edge);
				}
			}
			return result;
		}

		private void CopyEdgeData(HZ edge, SW path)
		{
			SB dataMap = (SB)this.graph.gJ(kW.bkt);
			kH template = (kH)dataMap.q(edge);
			SW kept = FilterEdges(path);
			if (template != null)
			{
				if (kept != null)
				{
					int n = 0;
					for (SH p = kept.u(); p.m; p.J())
					{
						kH copy = template.i();
						// The first kept edge keeps Q and the last keeps X; with three edges the
						// middle copy has both zeroed, and a single edge keeps both.
						if (n > 0)
						{
							copy.Q = 0.0;
						}
						if (n < (kept.i - 1))
						{
							copy.X = 0.0;
						}
						dataMap.q(p.s, copy);
						n++;
					}
				}
			}
		}

		/// <summary>
		/// Create a new instance of the appropriate subgraph class.
		/// </summary>
		private HNq CreateSubgraphAlgorithm()
		{
			switch (algorithm)
			{
				case 1:
					return new HNr();
				case 0:
					return new HNI();
				default:
					throw new Exception("Bad subgraph algorithm!");
			}
		}

		private void Refine(SW edges)
		{
			planar.XX();
			// When HNH.p passes, the first result stands; otherwise edges for which planar.D holds
			// are handed to graph.Q, the earlier result's edges go back through gM, and the
			// subgraph step reruns with algorithm 0, which stays set afterwards.
			if (HNH.p(graph, tree))
			{
				planar.Xd();
				return;
			}
			HZ[] all = graph.Rb();
			for (int j = 0; j < all.Length; j++)
			{
				HZ edge = all[j];
				if (planar.D(edge))
				{
					graph.Q(edge);
				}
			}
			for (SH l = bxb.u(); l.m; l.J())
			{
				graph.gM(l.s);
			}
			bxb = null;
			a(0);
			HNq subgraph = CreateSubgraphAlgorithm();
			subgraph.RF(planar);
			bxb = subgraph.g2();
		}
	}
}
