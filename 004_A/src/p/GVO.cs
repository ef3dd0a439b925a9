using System.Runtime;

namespace p
{
	/// <summary>
	/// <p>Layered layout that runs the layering, drawing, routing and replacement phases
	/// and records the running time of each phase.</p>
	/// </summary>
	internal sealed partial class GVO : Xh
	{
		/// <summary>
		/// <p>Structure that is used instead of a new one when the layering is reused.</p>
		/// </summary>
		protected Gdb sourceTree;

		/// <summary>
		///   <p>Whether an existing layering is reused instead of computing a new one.</p>
		/// </summary>
		protected bool incrementalLayering;

		/// <summary>
		///   <p>Whether the spacing phase is run.</p>
		/// </summary>
		protected bool spacingEnabled;

		/// <summary>
		///   <p>Whether the replacement algorithm takes part in the layout.</p>
		/// </summary>
		protected bool replacerEnabled;

		/// <summary>
		///   <p>Whether the adjustment step is run.</p>
		/// </summary>
		protected bool adjustmentEnabled;

		/// <summary>
		/// <p>Stores the node distance which should be used for the layouting process.</p>
		/// </summary>
		protected int nodeDistance;

		/// <summary>
		///   <p>Stores an instance of the layering algorithm that should be used during the
		///   layouting process.</p>
		/// </summary>
		protected GVt layerer;

		/// <summary>
		///   <p>Computes the levels of the layering.</p>
		/// </summary>
		protected GVZ levelDrawer;

		/// <summary>
		///   <p>This member stores an instance of the routing algorithm
		///   that should be used during the layouting process.</p>
		/// </summary>
		protected GGV router;

		/// <summary>
		///   <p>Optimizer that is applied to the layering.</p>
		/// </summary>
		protected GGG optimizer;

		/// <summary>
		///   <p>Replacement algorithm.</p>
		/// </summary>
		protected GGA replacer;

		protected nu geometry;

		private GkR edgeInfo;

		/// <summary>
		///   <p>Stores runtime information.</p>
		/// </summary>
		private Gfy runtimeInfo;

		/// <summary>
		///   <p>Measures the running time of a single phase.</p>
		/// </summary>
		private GM phaseTimer;

		/// <summary>
		///   <p>Edge information used when no other is registered.</p>
		/// </summary>
		private GVn defaultEdgeInfo;

		/// <summary>
		///   <p>Whether the placement phase is run.</p>
		/// </summary>
		protected bool placementEnabled = true;

		/// <summary>
		/// Starts with no reused structure and no runtime information; a fresh runtime record is
		/// created for each layout run.
		/// </summary>
		public GVO()
		{
			this.sourceTree = null;
			this.geometry = null;
			this.runtimeInfo = null;
			this.phaseTimer = new GM();
			this.defaultEdgeInfo = new GVn();
			base.P = false;
			this.Y = false;
			// The same geometry instance is handed to the base class, so both refer to one object.
			this.geometry = new nu();
			base.l = this.geometry;
			base.A = true;
			this.replacer = new GGA();
			this.x = false;
		}

		/// <summary>
		///   <p>Sets the edge information used when no other is registered.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(GVn n)
		{
			this.defaultEdgeInfo = n;
		}

		/// <summary>
		///   <p>Sets the structure that is used when the layering is reused.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(Gdb n)
		{
			this.sourceTree = n;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(GkR n)
		{
			this.edgeInfo = n;
		}

		/// <summary>
		///   <p>Returns the node distance.</p>
		/// </summary>
		/// <returns>The node distance.</returns>
		[global::System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return this.nodeDistance;
		}

		/// <summary>
		///   <p>Returns whether the spacing phase is run.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return this.spacingEnabled;
		}

		/// <summary>
		///   <p>Sets whether the spacing phase is run.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void d(bool n)
		{
			this.spacingEnabled = n;
		}

		/// <summary>
		///   <p>Returns whether the placement phase is run.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool c()
		{
			return this.placementEnabled;
		}

		/// <summary>
		///   <p>Sets whether the placement phase is run.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void c(bool n)
		{
			this.placementEnabled = n;
		}

		/// <summary>
		///   <p>Returns whether the replacement algorithm takes part in the layout.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool k()
		{
			return this.replacerEnabled;
		}

		/// <summary>
		///   <p>Sets whether the replacement algorithm takes part in the layout.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(bool n)
		{
			this.replacerEnabled = n;
		}

		/// <summary>
		///   <p>Returns whether the adjustment step is run.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			return this.adjustmentEnabled;
		}

		/// <summary>
		///   <p>Sets whether the adjustment step is run.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void e(bool n)
		{
			this.adjustmentEnabled = n;
		}

		/// <summary>
		///   <p>Sets whether an existing layering is reused.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void b(bool n)
		{
			this.incrementalLayering = n;
		}

		/// <summary>
		///   <p>Returns the layering algorithm instance.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public GVt i()
		{
			return this.layerer;
		}

		/// <summary>
		///   <p>Sets the layering algorithm instance.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(GVt n)
		{
			this.layerer = n;
		}

		/// <summary>
		///   <p>Returns the instance that computes the levels.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public GVZ h()
		{
			return this.levelDrawer;
		}

		/// <summary>
		///   <p>Sets the instance that computes the levels.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(GVZ n)
		{
			this.levelDrawer = n;
		}

		/// <summary>
		///   <p>Returns the routing algorithm instance.</p>
		/// </summary>
		/// <returns>The routing instance</returns>
		[global::System.Runtime.CompilerServices.SpecialName]
		public GGV g()
		{
			return this.router;
		}

		/// <summary>
		///   <p>Sets the routing algorithm instance.</p>
		/// </summary>
		/// <param name="n">The routing instance</param>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(GGV n)
		{
			this.router = n;
		}

		/// <summary>
		///   <p>Returns the optimizer.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public GGG d()
		{
			return this.optimizer;
		}

		/// <summary>
		///   <p>Sets the optimizer.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(GGG n)
		{
			this.optimizer = n;
		}

		/// <summary>
		///   <p>Returns an instance of the replacement algorithm.</p>
		/// </summary>
		/// <returns>The replacement algorithm</returns>
		[global::System.Runtime.CompilerServices.SpecialName]
		public GGA e()
		{
			return this.replacer;
		}

		/// <summary>
		///   <p>Sets an instance of the replacement algorithm.</p>
		/// </summary>
		/// <param name="n">The replacement algorithm</param>
		[global::System.Runtime.CompilerServices.SpecialName]
		public void a(GGA n)
		{
			this.replacer = n;
		}

		/// <summary>
		///   <p>Returns an instance reference to the runtime information class.</p>
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public Gfy j()
		{
			return this.runtimeInfo;
		}

		public override bool qW(WO n)
		{
			return true;
		}

		/// <summary>
		///   <p>Checks whether the router is of the expected kind and works in its default mode.</p>
		/// </summary>
		private bool IsDefaultRouterMode()
		{
			bool result = false;
			if (this.g() is GGd)
			{
				if (((GGd) this.g()).d() == 0)
				{
					result = true;
				}
			}
			return result;
		}

		protected override void Xb(QP n, object q)
		{
		}

		protected override void XW(QP n, object q)
		{
		}

		/// <summary>
		///   <p>Looks up the edge information registered for the original edge of the given edge.</p>
		/// </summary>
		/// <param name="edge">The edge to look up</param>
		/// <param name="layering">The layering</param>
		/// <returns>The registered edge information, or the default one</returns>
		private GVn GetEdgeInfo(GZ edge, GfR layering)
		{
			Gdb tree = (Gdb) layering.o();
			GZ original;
			if (tree.Z(edge))
			{
				original = tree.Np(tree.x(edge));
			}
			else
			{
				original = tree.Np(edge);
			}
			if (original != null && edge.t != null)
			{
				Gt provider = edge.t.lm(GVA.S);
				if (provider != null && provider.g(original) != null)
				{
					return (GVn) provider.g(original);
				}
			}
			return this.defaultEdgeInfo;
		}

		public override void qV(WO n)
		{
			Wd.O(this, 1, "---->> Starting Layout algorithm:");
			this.runtimeInfo = new Gfy();
			GM totalTimer = new GM();
			this.F(n);
			// A graph without edges only has its first node moved to the origin, a graph without
			// nodes nothing, and nothing else runs, so the layering phases never see zero edges.
			if (n.q == 0)
			{
				if (n.l > 0)
				{
					n.n(n.Ug().h, 0d, 0d);
				}
				return;
			}
			Wf edges = new Wf(n.Ue());
			GfR layering = null;
			Gdb tree;
			// When the layering is reused, the structure must be set beforehand; otherwise a new
			// one is built from the graph.
			if (this.incrementalLayering)
			{
				tree = this.sourceTree;
			}
			else
			{
				tree = new Gdb(n);
			}
			Gdy adjuster = new Gdy();
			// The adjuster is prepared before any phase moves nodes, and only when the router is a
			// GGd in mode 0.
			if (this.f() && this.IsDefaultRouterMode())
			{
				adjuster.mr(n, this.nodeDistance);
			}
			if (this.k())
			{
				Gt hints = n.lm(kG.d);
				if (hints != null)
				{
					this.replacer.Xr(tree, hints, this.nodeDistance);
				}
			}
			zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.s("before phase 1");
			GeO placer = new GeO();
			Get spacer = new Get();
			spacer.a((double) this.nodeDistance);
			// Placement and spacing register the graph before layering so they can act on the
			// layering later; on reuse both are skipped.
			if (!this.incrementalLayering)
			{
				if (this.placementEnabled)
				{
					placer.a((zaldaNia.jalsaTro.Algorithms.Graph) n);
				}
				if (this.spacingEnabled)
				{
					spacer.a((zaldaNia.jalsaTro.Algorithms.Graph) n);
				}
				this.phaseTimer.B();
				this.layerer.e4(tree);
				// The layerer is only run when the graph still has nodes after it is given the
				// structure.
				if (n.q != 0)
				{
					this.layerer.iV();
				}
				this.runtimeInfo.G = (int) this.phaseTimer.c();
				this.runtimeInfo.V = tree.P();
				this.F(n);
			}
			zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.s("before phase 2");
			if (this.optimizer != null)
			{
				this.optimizer.t(this.nodeDistance);
				this.optimizer.s(tree);
				this.optimizer.iO();
				// The optimizer may hand back a different structure, and all later phases use that
				// one.
				tree = this.optimizer.u();
				if (this.replacer is GdQ)
				{
					Gt provider = n.lm(kG.d);
					if (provider != null)
					{
						((GdQ) this.replacer).G(this.edgeInfo, tree, provider, edges);
					}
				}
			}
			layering = new GfR(tree);
			this.phaseTimer.B();
			this.levelDrawer.b0(layering);
			// Levels are only computed when the layered graph has nodes; the stage time is still
			// recorded.
			if (layering.p().q != 0)
			{
				this.levelDrawer.iN();
			}
			this.runtimeInfo.M = (int) this.phaseTimer.c();
			// Spacing runs before placement, and both only when the layering is newly computed.
			if (!this.incrementalLayering)
			{
				if (this.spacingEnabled)
				{
					spacer.a(layering);
					spacer.j();
				}
				if (this.placementEnabled)
				{
					placer.a(layering);
					placer.G();
				}
			}
			this.runtimeInfo.Z = this.levelDrawer.b1();
			this.F(n);
			zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.s("before phase 3");
			GZ[] allEdges = layering.p().UN();
			// Every edge the layering does not already treat specially is passed to ET before the
			// edge information is collected.
			for (int index = 0; index < allEdges.Length; index++)
			{
				GZ edge = allEdges[index];
				if (!layering.M(edge))
				{
					layering.ET(edge);
				}
			}
			WO layeredGraph = (WO) layering.p();
			WV edgeInfos = ud.Q();
			// Edge information is gathered before the replacer runs so that it sees the values for
			// all regular edges.
			WG infoCursor = layeredGraph.Ue();
			while (((GA) infoCursor).e)
			{
				GZ edge = infoCursor.e;
				if (!layering.M(edge))
				{
					GVn info = this.GetEdgeInfo(edge, layering);
					if (info != null)
					{
						edgeInfos.V(edge, info.A());
					}
				}
				infoCursor.V();
			}
			if (this.k())
			{
				this.replacer.a(edgeInfos);
				this.replacer.a(layering);
				this.replacer.@if();
			}
			WG spanCursor = layeredGraph.Ue();
			while (((GA) spanCursor).e)
			{
				GZ edge = spanCursor.e;
				if (!layering.M(edge))
				{
					GVn info = (GVn) edgeInfos.g(edge);
					if (info != null)
					{
						int extent = this.CalculateNeighborExtent(edge, layeredGraph, layering);
						// Each candidate span divides the neighbor extent plus an edge value by
						// the node distance, so the node distance must not be zero. For example,
						// an extent of 30, a value of 10 and a node distance of 20 give 2.
						int minimumSpan = We.Wj(RG.V((extent + info.G) / this.nodeDistance, 381, 331));
						int sourceSpan = We.Wj(RG.V((extent + info.X) / this.nodeDistance, 855, 865));
						int targetSpan = We.Wj(RG.V((extent + info.s) / this.nodeDistance, 767, 713));
						int combinedSpan = We.Wj(RG.V((extent + info.s + info.X) / this.nodeDistance, 839, 881));
						// The span starts at least as large as the current span of the edge; a
						// larger candidate only replaces it when the matching end nodes are
						// relevant.
						int span = Xd.F(minimumSpan, layering.YN(edge), '\u0081', '£');
						bool sourceRelevant = this.IsSpanRelevant(edge.X, layering);
						bool targetRelevant = this.IsSpanRelevant(edge.s, layering);
						// When both ends are relevant, only the combined span is considered; the
						// one-sided spans are then not tried.
						if (sourceRelevant && targetRelevant && span < combinedSpan)
						{
							span = combinedSpan;
						}
						else if (sourceRelevant && span < sourceSpan)
						{
							span = sourceSpan;
						}
						else if (targetRelevant && span < targetSpan)
						{
							span = targetSpan;
						}
						layering.qg(edge, span);
						// The same span is set on the edge and on the edge that Ym returns for it,
						// so both share one value.
						layering.qg(layering.Ym(edge), span);
					}
				}
				spanCursor.V();
			}
			this.phaseTimer.B();
			// Routing runs after spans are set, because the router reads the layering that holds
			// them.
			Qk.G(n);
			this.router.ae(this.nodeDistance);
			this.router.ad(layering);
			this.router.af(this.runtimeInfo);
			this.router.iJ();
			this.runtimeInfo.P = (int) this.phaseTimer.c();
			// The replacer is given the adjuster and finishes before the optimizer and replacer
			// clean up.
			if (this.k())
			{
				this.replacer.a(adjuster);
				layering.TT();
				this.replacer.iS();
			}
			if (this.optimizer != null)
			{
				this.optimizer.ie();
			}
			if (this.replacerEnabled)
			{
				this.replacer.iK();
			}
			// A reused layering is handed back through Ts, while a new one is released by the
			// layerer, so each run takes exactly one of these paths.
			if (this.incrementalLayering)
			{
				layering.Ts();
			}
			if (!this.incrementalLayering)
			{
				this.layerer.iY();
			}
			layering.TE();
			this.F(n);
			// Adjustment runs last, after all layering structures are released.
			if (this.f())
			{
				adjuster.G();
			}
			// Statistics are only copied when the layerer also provides them as a GGQ.
			if (this.layerer is GGQ)
			{
				GGQ statistics = (GGQ) this.layerer;
				this.runtimeInfo.R = statistics.b();
				this.runtimeInfo.O = statistics.g();
				this.runtimeInfo.U = statistics.h();
			}
			this.runtimeInfo.J = (int) totalTimer.c();
			Wd.O(this, 1, "---> Total running time of the algorithm: " + totalTimer);
			Wd.O(this, 1, "<<---- Leaving algorithm");
		}

		/// <summary>
		///   <p>Checks whether the span of an edge has to account for the given node.</p>
		/// </summary>
		/// <param name="node">An end node of the edge</param>
		/// <param name="layering">The layering</param>
		private bool IsSpanRelevant(Wc node, GfR layering)
		{
			// A node counts when the layering reports it through YW, or when the layerer is a GdG
			// and its set contains the node.
			if ((!layering.YW(node)) && (!(this.i() is GdG)))
			{
				return false;
			}
			return ((layering.YW(node)) || (((GdG) this.i()).d().Nr(node)));
		}

		/// <summary>
		///   <p>Sums up half the sizes of the relevant neighbors at both ends of the given edge.</p>
		/// </summary>
		/// <param name="edge">The edge to check</param>
		/// <param name="graph">The graph holding the edge</param>
		/// <param name="layering">The layering</param>
		private int CalculateNeighborExtent(GZ edge, WO graph, GfR layering)
		{
			// Only ends accepted by YY are examined. Each other neighbor adds half its height for
			// vertical directions or half its width for others. For example, two neighbors of
			// height 40 add 40.
			int extent = 0;
			if (layering.YY(edge.X))
			{
				WG outgoing = edge.X.wk();
				while (((GA) outgoing).e)
				{
					GZ neighborEdge = outgoing.e;
					Wc neighbor = neighborEdge.s;
					if ((neighborEdge != edge) && (layering.YW(neighbor)))
					{
						Gkf direction = layering.G(neighborEdge);
						bool vertical = ((Gkf.k.Yp(direction)) || (Gkf.A.Yp(direction)));
						extent += (int) (vertical ? (graph.h(neighbor)*0.5) : (graph.u(neighbor)*0.5));
					}
					outgoing.V();
				}
			}
			if (layering.YY(edge.s))
			{
				WG incoming = edge.s.o();
				while (((GA) incoming).e)
				{
					GZ neighborEdge = incoming.e;
					Wc neighbor = neighborEdge.X;
					if ((neighborEdge != edge) && (layering.YW(neighbor)))
					{
						Gkf direction = layering.G(neighborEdge);
						bool vertical = ((Gkf.k.Yp(direction)) || (Gkf.A.Yp(direction)));
						extent += (int) (vertical ? (graph.h(neighbor)*0.5) : (graph.u(neighbor)*0.5));
					}
					incoming.V();
				}
			}
			return extent;
		}
	}
}
