/*
 * Runs a layered layout over one graph in a fixed order: an optional layering step, then
 * sequencing, then per-edge minimum lengths, then drawing, then a cleanup sequence. The layerer,
 * sequencer, drawer, optional transformer and constraint handler come in through the setter
 * overloads. After sequencing starts, every phase reads and writes one shared cPx layering, built
 * from the current layout graph. With a preset graph, the layering step and both optional stages
 * are skipped and the preset graph is used as given. Each run writes elapsed phase times and some
 * counts into a fresh statistics object.
 */
namespace k
{
	internal sealed class cbD : Oj
	{
		/// <summary>
		/// CI uses this in place of a new cjz built from the input, but only when usePresetGraph is
		/// true.
		/// </summary>
		protected cjz presetGraph;
		protected bool usePresetGraph;
		protected bool spacingStageEnabled;
		protected bool nodeStageEnabled;
		protected bool constraintsEnabled;
		protected bool gridEnabled;
		/// <summary>
		/// Divides every minimum-length term in CI. It is also passed to the grid helper, spacing
		/// stage, constraint handler, transformer and drawer, and a(int) mirrors it into
		/// innerStage.W.
		/// </summary>
		protected int gridSpacing;
		protected cbk layerer;
		protected cbS sequencer;
		protected cbf drawer;
		protected cbl transformer;
		protected ccq constraintHandler;
		protected OO innerStage;
		private cjx portSupport;
		/// <summary>
		/// CI replaces this at the start of every run, so j() returns null before the first run and
		/// the latest run's figures afterwards.
		/// </summary>
		private cPV statistics;
		/// <summary>
		/// CI calls H() on this before each timed phase and reads c() after it, so the layering,
		/// sequencing and drawing times come from one shared timer.
		/// </summary>
		private MD phaseTimer;
		private cbT defaultDescriptor;
		/// <summary>
		/// The node stage is on by default and the other flags are off. The OO inner stage is
		/// created here and installed as base.c, which a(int) relies on when it writes W.
		/// </summary>
		public cbD()
		{
			this.nodeStageEnabled = true;
			this.presetGraph = null;
			this.innerStage = null;
			this.statistics = null;
			this.phaseTimer = new MD();
			this.defaultDescriptor = new cbT();
			this.K = false;
			base.G = false;
			this.innerStage = new OO();
			base.c = this.innerStage;
			base.D = true;
			this.constraintHandler = new ccq();
			this.Y = false;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cbT m)
		{
			this.defaultDescriptor = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cjz m)
		{
			this.presetGraph = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cjx m)
		{
			this.portSupport = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return this.gridSpacing;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int m)
		{
			// innerStage is only assigned in the constructor, so this write always reaches the
			// stage installed as base.c.
			this.innerStage.W = (double)m;
			this.gridSpacing = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return this.spacingStageEnabled;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(bool m)
		{
			this.spacingStageEnabled = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool c()
		{
			return this.nodeStageEnabled;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(bool m)
		{
			this.nodeStageEnabled = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool k()
		{
			return this.constraintsEnabled;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool m)
		{
			this.constraintsEnabled = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			return this.gridEnabled;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool m)
		{
			this.gridEnabled = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool m)
		{
			this.usePresetGraph = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public cbk i()
		{
			return this.layerer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cbk m)
		{
			this.layerer = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public cbS h()
		{
			return this.sequencer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cbS m)
		{
			this.sequencer = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public cbf g()
		{
			return this.drawer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cbf m)
		{
			this.drawer = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public cbl d()
		{
			return this.transformer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cbl m)
		{
			this.transformer = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ccq e()
		{
			return this.constraintHandler;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(ccq m)
		{
			this.constraintHandler = m;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public cPV j()
		{
			return this.statistics;
		}
		public override bool CL(Ty m)
		{
			return true;
		}
		/// <summary>
		/// True only when the drawer is a cbr whose d() is 0. Any other drawer, including null,
		/// gives false, and CI then skips preparing the grid helper.
		/// </summary>
		private bool UsesDefaultDrawerMode()
		{
			bool result = false;
			if (this.g() is cbr)
			{
				if (((cbr)this.g()).d() == 0)
				{
					result = true;
				}
			}
			return result;
		}
		protected override void vj(jr m, object o)
		{
		}
		protected override void vM(jr m, object o)
		{
		}
		/// <summary>
		/// Maps the layering edge back to an input edge through the layout graph, via ro first when
		/// rd is true. It then reads that edge's entry from the provider under cbq.F, the same key
		/// cbH exposes as bjh. It falls back to defaultDescriptor when there is no mapped edge, m.J
		/// is null, the provider is missing or the entry is null.
		/// </summary>
		private cbT FindDescriptor(MU m, cPx o)
		{
			cjz layoutGraph = (cjz)o.o();
			MU original;
			if (layoutGraph.rd(m))
			{
				original = layoutGraph.og(layoutGraph.ro(m));
			}
			else
			{
				original = layoutGraph.og(m);
			}
			if (original != null && m.J != null)
			{
				MO descriptors = m.J.ns(cbq.F);
				if (descriptors != null && descriptors.k(original) != null)
				{
					return (cbT)descriptors.k(original);
				}
			}
			return this.defaultDescriptor;
		}
		public override void CI(Ty m)
		{
			// The layerer must be set unless a preset graph is used, and the sequencer and drawer
			// must be set for any graph with edges; none of them is null-checked here.
			TN.u(this, 1, "---->> Starting Layout algorithm:");
			this.statistics = new cPV();
			MD totalTimer = new MD();
			this.LogMapCounts(m);
			// A graph without edges gets only a single J call at the origin for its first node, a
			// graph without nodes none; both skip every phase and all statistics, and the
			// statistics object keeps no timing.
			if (m.T == 0)
			{
				if (m.y > 0)
				{
					m.J(m.Rs().A, 0.0, 0.0);
				}
				return;
			}
			// Snapshot of the input edges taken before any phase changes the graph; it is handed
			// to a cjU constraint handler after the transformer step.
			Mz originalEdges = new Mz(m.Rl());
			cPx layering = null;
			cjz layoutGraph;
			if (this.usePresetGraph)
			{
				layoutGraph = this.presetGraph;
			}
			else
			{
				layoutGraph = new cjz(m);
			}
			cHV gridHelper = new cHV();
			if (this.f() && this.UsesDefaultDrawerMode())
			{
				gridHelper.AC(m, this.gridSpacing);
			}
			if (this.k())
			{
				MO hints = m.ns(xH.r);
				if (hints != null)
				{
					this.constraintHandler.vj(layoutGraph, hints, this.gridSpacing);
				}
			}
			zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.O("before phase 1");
			cxD nodeStage = new cxD();
			cxk spacingStage = new cxk();
			spacingStage.a((double)this.gridSpacing);
			// The stages attach to the input graph before layering but run O() only after
			// sequencing, with the spacing stage first.
			if (!this.usePresetGraph)
			{
				if (this.nodeStageEnabled)
				{
					nodeStage.a((zaldaNia.jalsaTro.Algorithms.Graph)m);
				}
				if (this.spacingStageEnabled)
				{
					spacingStage.a((zaldaNia.jalsaTro.Algorithms.Graph)m);
				}
				this.phaseTimer.H();
				this.layerer.e4(layoutGraph);
				if (m.T != 0)
				{
					this.layerer.gd();
				}
				this.statistics.Q = (int)this.phaseTimer.c();
				this.statistics.QS = layoutGraph.D();
				this.LogMapCounts(m);
			}
			zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.O("before phase 2");
			// The transformer swaps layoutGraph for its own result u(), so the layering and every
			// later phase work on the transformed graph.
			if (this.transformer != null)
			{
				this.transformer.t(this.gridSpacing);
				this.transformer.s(layoutGraph);
				this.transformer.gZ();
				layoutGraph = this.transformer.u();
				if (this.constraintHandler is cjU)
				{
					MO layerHints = m.ns(xH.r);
					if (layerHints != null)
					{
						((cjU)this.constraintHandler).G(this.portSupport, layoutGraph, layerHints, originalEdges);
					}
				}
			}
			// From here on every phase shares this single cPx.
			layering = new cPx(layoutGraph);
			this.phaseTimer.H();
			this.sequencer.b0(layering);
			if (layering.p().T != 0)
			{
				this.sequencer.gY();
			}
			this.statistics.E = (int)this.phaseTimer.c();
			if (!this.usePresetGraph)
			{
				if (this.spacingStageEnabled)
				{
					spacingStage.a(layering);
					spacingStage.O();
				}
				if (this.nodeStageEnabled)
				{
					nodeStage.a(layering);
					nodeStage.O();
				}
			}
			this.statistics.QQ = this.sequencer.b1();
			this.LogMapCounts(m);
			zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.O("before phase 3");
			// The edges are copied to an array first, and each edge that J rejects is passed to ir
			// before any descriptors are gathered.
			MU[] edgeArray = layering.p().RV();
			for (int i = 0; i < edgeArray.Length; i++)
			{
				MU edge = edgeArray[i];
				if (!layering.J(edge))
				{
					layering.ir(edge);
				}
			}
			Ty layerGraph = (Ty)layering.p();
			MG descriptors = PP.e();
			// Builds one descriptor per edge that J does not mark. Both the constraint handler and
			// the length loop below read this same map.
			for (Mw edges = layerGraph.Rl(); edges.o; edges.s())
			{
				MU edge = edges.j;
				if (!layering.J(edge))
				{
					cbT descriptor = this.FindDescriptor(edge, layering);
					if (descriptor != null)
					{
						descriptors.k(edge, descriptor.D());
					}
				}
			}
			if (this.k())
			{
				this.constraintHandler.a(descriptors);
				this.constraintHandler.a(layering);
				this.constraintHandler.Cn();
			}
			for (Mw edges = layerGraph.Rl(); edges.o; edges.s())
			{
				MU edge = edges.j;
				if (layering.J(edge))
				{
					continue;
				}
				cbT descriptor = (cbT)descriptors.k(edge);
				if (descriptor == null)
				{
					continue;
				}
				// The base minimum length comes from half-sizes of the end nodes' other neighbors
				// plus descriptor.q, each divided by gridSpacing.
				int extent = this.SumNeighborExtents(edge, layerGraph, layering);
				int minLength = TP.Hn(cHS.LXQ.W((extent + descriptor.q) / this.gridSpacing, 'ʤ', 683));
				int sourceSpan = TP.Hn(cHS.LXQ.W((extent + descriptor.Y) / this.gridSpacing, 'ę', 278));
				int targetSpan = TP.Hn(cHS.LXQ.W((extent + descriptor.D) / this.gridSpacing, 'ń', 331));
				int bothSpan = TP.Hn(cHS.LXQ.W((extent + descriptor.D + descriptor.Y) / this.gridSpacing, 'Ç', 200));
				int length = cTy.Lsj.v(minLength, layering.hY(edge), 'ø', 139);
				bool sourceConstrained = this.IsConstrainedNode(edge.b, layering);
				bool targetConstrained = this.IsConstrainedNode(edge.c, layering);
				// The else-if chain only ever raises the length. If both ends are constrained and
				// the length already reaches bothSpan, it can still be raised to sourceSpan, or to
				// targetSpan when that check also fails.
				if (sourceConstrained && targetConstrained && length < bothSpan)
				{
					length = bothSpan;
				}
				else if (sourceConstrained && length < sourceSpan)
				{
					length = sourceSpan;
				}
				else if (targetConstrained && length < targetSpan)
				{
					length = targetSpan;
				}
				// The same length goes on the edge and on its hs counterpart, so the two stay
				// equal.
				layering.Cd(edge, length);
				layering.Cd(layering.hs(edge), length);
			}
			// Only the drawing phase is timed into statistics.N, and the drawer receives the
			// statistics object before gx runs.
			this.phaseTimer.H();
			jV.u(m);
			this.drawer.ae(this.gridSpacing);
			this.drawer.ad(layering);
			this.drawer.af(this.statistics);
			this.drawer.gx();
			this.statistics.N = (int)this.phaseTimer.c();
			// Cleanup runs in a fixed order: the constraint handler gets the grid helper, then
			// transformer CQ, constraint J, then Ah or gp, then AL, then grid R.
			if (this.k())
			{
				this.constraintHandler.a(gridHelper);
				layering.AW();
				this.constraintHandler.l();
			}
			if (this.transformer != null)
			{
				this.transformer.CQ();
			}
			if (this.constraintsEnabled)
			{
				this.constraintHandler.J();
			}
			if (this.usePresetGraph)
			{
				// Preset runs never called layerer.e4, so the layering's Ah takes the place of
				// layerer.gp here.
				layering.Ah();
			}
			else
			{
				this.layerer.gp();
			}
			layering.AL();
			this.LogMapCounts(m);
			if (this.f())
			{
				gridHelper.R();
			}
			// Only a cbU layerer contributes the B, U and y figures.
			if (this.layerer is cbU)
			{
				cbU layererStatistics = (cbU)this.layerer;
				this.statistics.B = layererStatistics.b();
				this.statistics.U = layererStatistics.g();
				this.statistics.y = layererStatistics.h();
			}
			this.statistics.S = (int)totalTimer.c();
			TN.u(this, 1, "---> Total running time of the algorithm: " + totalTimer);
			TN.u(this, 1, "<<---- Leaving algorithm");
		}
		/// <summary>
		/// A node is constrained when the layering's hL says so. Failing that, for a cjl layerer,
		/// it is constrained when KT on its d() returns true.
		/// </summary>
		private bool IsConstrainedNode(Mi m, cPx o)
		{
			if (o.hL(m))
			{
				return true;
			}
			if (this.i() is cjl)
			{
				return ((cjl)this.i()).d().KT(m);
			}
			return false;
		}
		/// <summary>
		/// Adds half of P (for M or Q port info) or half of u for each neighbor that passes hL.
		/// Out-edges of the source and in-edges of the target count only when hp holds for that
		/// end, and edge m itself is excluded. Each step truncates to int: two neighbors of 15 give
		/// 7, then 14, not 15.
		/// </summary>
		private int SumNeighborExtents(MU m, Ty o, cPx p)
		{
			int extent = 0;
			if (p.hp(m.b))
			{
				for (Mw outEdges = m.b.og(); outEdges.o; outEdges.s())
				{
					MU edge = outEdges.j;
					Mi neighbor = edge.c;
					if (edge != m && p.hL(neighbor))
					{
						cPw portInfo = p.G(edge);
						bool sideways = cPw.M.Kg(portInfo) || cPw.Q.Kg(portInfo);
						extent = (int)((double)extent + (sideways ? ((double)o.P(neighbor) * 0.5) : ((double)o.u(neighbor) * 0.5)));
					}
				}
			}
			if (p.hp(m.c))
			{
				for (Mw inEdges = m.c.os(); inEdges.o; inEdges.s())
				{
					MU edge = inEdges.j;
					Mi neighbor = edge.b;
					if (edge != m && p.hL(neighbor))
					{
						cPw portInfo = p.G(edge);
						bool sideways = cPw.M.Kg(portInfo) || cPw.Q.Kg(portInfo);
						extent = (int)((double)extent + (sideways ? ((double)o.P(neighbor) * 0.5) : ((double)o.u(neighbor) * 0.5)));
					}
				}
			}
			return extent;
		}
		/// <summary>
		/// Logs the lengths of the graph's d and b arrays; CI calls this at each phase boundary.
		/// </summary>
		private void LogMapCounts(zaldaNia.jalsaTro.Algorithms.Graph m)
		{
			TN.X(this, wc.b<object, object>("Node Map Count: ", m.d.Length, '1', 'P'));
			TN.X(this, "Edge Map Count: " + m.b.Length);
		}
	}
}
