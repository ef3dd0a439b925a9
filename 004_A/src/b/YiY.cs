/*
 * Supplies per-node force terms in three dimensions and a facade that runs the layout. YiR
 * registers a group-sizing pass, a repulsion term (FYP), an edge attraction term (FYI), a pull of
 * each node toward its parent, and a pull of each group node toward its members; the group pieces
 * share one group map held in an FYR. Yib owns the engine and attaches a graph and the chosen YiL
 * restriction before a run, detaching both afterwards. It runs layouts synchronously or on a
 * thread, and triggers WG.p() through queued tasks.
 */
using System;
namespace b {
	internal static class YiY {
		internal sealed class FnU {
			private readonly YLh layout;
			private readonly Ybd node;
			private readonly double first;
			private readonly double second;
			private readonly double third;
			private readonly double fourth;
			private readonly double fifth;
			private readonly double sixth;
			/// <summary>
			/// Immutable holder whose accessor names do not follow constructor order: h, c, b, g, f
			/// and d return first through sixth.
			/// </summary>
			public FnU(Ybk layout, Ybd node, double first, double second, double third, double fourth, double fifth, double sixth) {
				this.layout = layout;
				this.node = node;
				this.first = first;
				this.second = second;
				this.third = third;
				this.fourth = fourth;
				this.fifth = fifth;
				this.sixth = sixth;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public YLh e() {
				return layout;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public Ybd a() {
				return node;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double g() {
				return fourth;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double f() {
				return fifth;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double d() {
				return sixth;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double h() {
				return first;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double c() {
				return second;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double b() {
				return third;
			}
		}
	}
	internal sealed partial class YiR: Yba {
		/// <summary>
		/// Turns D off, then registers three passes from the FYR and two Ybh-wrapped force terms.
		/// All of them share one FYR, so its group map l is seen by each.
		/// </summary>
		public override void fG(YbV engine) {
			base.fG(engine);
			engine.D = false;
			YiR.FYR state = new YiR.FYR();
			engine.b(state.a());
			engine.c(state.d());
			engine.l(state.b());
			// Both Ybh wrappers get Ybh.F with 0 and 200; FYh pulls nodes toward parents, and the
			// FYR's Fnz pulls group nodes toward members.
			engine.a((Ybz)new Ybh(new YiR.FYh(), Ybh.F, 0d, 200d));
			engine.a((Ybz)new Ybh(state.c(), Ybh.F, 0d, 200d));
		}
		/// <summary>
		/// RC supplies the edge attraction term and Rv the repulsion term; cv/cw and ct/cu below
		/// cast back to these types.
		/// </summary>
		internal override Ybz RC() {
			return new YiR.FYI();
		}
		internal override Ybz Rv() {
			return new YiR.FYP();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public override int ct() {
			// Throws InvalidCastException if F.d() holds anything other than an FYP; cv and cw
			// depend on T.d() in the same way with FYI.
			return ((YiR.FYP)(object)F.d()).a();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public override void cu(int value) {
			((YiR.FYP)(object)F.d()).a(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public override int cv() {
			return ((YiR.FYI)(object)T.d()).a();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public override void cw(int value) {
			((YiR.FYI)(object)T.d()).a(value);
		}
		internal sealed partial class FYR {
			/// <summary>
			/// Group map read by Fnz and FYl. The ReleaseHandler from b() calls xs() on it and sets
			/// it to null, after which both skip their work.
			/// </summary>
			internal iM l;
			internal Ybj S;
			internal Ybj f;
			internal Ybz D;
			public FYR() {
				S = new YiR.FYR.FYl(this);
				f = new YiR.FYR.FYF(this);
				D = new YiR.FYR.Fnz(this);
			}
			[System.Runtime.CompilerServices.SpecialName]
			public Ybj d() {
				return S;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public Ybj a() {
				return f;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public Ybz c() {
				return D;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public Ybj b() {
				// Creates a new handler on each call, all acting on this same owner.
				return new YiR.FYR.ReleaseHandler(this);
			}
			private sealed class ReleaseHandler: Ybj {
				private readonly YiR.FYR owner;
				public ReleaseHandler(YiR.FYR owner) {
					this.owner = owner;
				}
				public void sb(YbG context, Ybk layout) {
					if(owner.l != null) {
						owner.l.xs();
						owner.l = null;
					}
				}
			}
			internal sealed class Fnz: Ybz {
				private readonly YiR.FYR owner;
				/// <summary>
				/// Pulls a group node toward each of its members. For node radius 10 and a member
				/// offset of (30, 40, 0), it adds (3, 4, 0). Nodes that are not keys in the group
				/// map are returned unchanged.
				/// </summary>
				public Ybt bb(Ybd node, YbG context, Ybs force) {
					iM groups = owner.l;
					RL current = node.h8();
					if(groups != null) {
						if(groups.ll(current)) {
							Ybt position = node.h0();
							YLh layout = context.d();
							double radius = node.ia();
							Yi item = groups.u(current).U;
							while(item != null) {
								RL member = (RL)item.C;
								Ybd memberNode = layout.fx(member);
								Ybt memberPosition = memberNode.h0();
								double dx = memberPosition.ex() - position.ex();
								double dy = memberPosition.ez() - position.ez();
								double dz = memberPosition.e1() - position.e1();
								// Members closer than 0.001 are skipped, so coincident nodes add
								// nothing.
								double distance = YkR.FDY.h(dx * dx + dy * dy + dz * dz, 817, 802);
								if(distance < 0.001) {
									item = item.H();
									continue;
								}
								// With the exponent at 1 the factor is 1/radius; a zero radius
								// becomes 0.001 to avoid dividing by zero.
								double factor = 1;
								int exponent = 1;
								if(radius == 0)
									radius = 0.001;
								switch(exponent) {
									case 1:
										factor = 1 / radius;
										break;
									case 2:
										factor = distance / (radius * radius);
										break;
									default:
										factor = YUY.Q(distance / radius, exponent) / distance;
										break;
								}
								force.bO(dx * factor, dy * factor, dz * factor);
								item = item.H();
							}
						}
					}
					return force;
				}
				internal Fnz(YiR.FYR owner) {
					this.owner = owner;
				}
				internal static int a<T0>(T0 text, char value, int startIndex, int fallback, char key) where T0 : class {
					if((key ^ fallback) == 1)
						return ((string)(object)text).IndexOf(value, startIndex);
					return fallback;
				}
			}
			internal sealed class FYl: Ybj {
				private readonly YiR.FYR owner;
				/// <summary>
				/// Resizes each group node from the extent of its members, skipping group nodes
				/// whose hx() is true.
				/// </summary>
				public void sb(YbG context, Ybk layout) {
					iM groups = owner.l;
					if(groups != null) {
						// Walks the list from owner.H; entries that are not keys in the group map
						// are skipped.
						for(Yi item = ((Yf)owner.H).V; item != null;
							item = item.t()) {
							RL group = (RL)item.C;
							if(!groups.ll(group) || layout.fx(group).hx())
								continue;
							RY members = groups.u(group);
							// Extremes start at double.MaxValue and double.MinValue so the first
							// member replaces them; each member contributes its position plus or
							// minus its radius.
							double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
							Yi member = members.U;
							while(member != null) {
								RL memberKey = (RL)member.C;
								Ybd memberNode = layout.fx(memberKey);
								double x = memberNode.h1();
								double y = memberNode.h2();
								double z = memberNode.h3();
								double radius = memberNode.ia();
								minX = Eq.U(minX, x - radius, 84, 'R');
								maxX = Ybi.FSm.h(maxX, x + radius, 339, 289);
								minY = Eq.U(minY, y - radius, 670, 'ʘ');
								maxY = Ybi.FSm.h(maxY, y + radius, 7, 117);
								minZ = Eq.U(minZ, z - radius, 382, 'Ÿ');
								maxZ = Ybi.FSm.h(maxZ, z + radius, 720, 674);
								member = member.H();
							}
							Ybk.FxP groupNode = layout.kI(group);
							// Half of each of the x, y and z spans is combined through Ybi.FSm.h,
							// and the result is then combined with 50.
							double extent = (maxX - minX) / 2;
							extent = Ybi.FSm.h(extent, ((maxY - minY) / 2), 545, 595);
							extent = Ybi.FSm.h(extent, ((maxZ - minZ) / 2), 869, 791);
							extent = Ybi.FSm.h(50, extent, 483, 401);
							// Blends 40% of the old radius with 60% of the extent: radius 100 and
							// extent 50 give 40 + 30 = 70.
							groupNode.a(groupNode.ia() * 0.4 + extent * 0.6);
						}
					}
				}
				internal FYl(YiR.FYR owner) {
					this.owner = owner;
				}
			}
			internal sealed class FYF: Ybj {
				private readonly YiR.FYR owner;
				internal FYF(YiR.FYR owner) {
					this.owner = owner;
				}
			}
		}
		internal sealed class FYh: Ybz {
			/// <summary>
			/// Pulls a node toward its parent only when it lies beyond half of the parent's ib();
			/// parents whose hx() is true exert no pull.
			/// </summary>
			public Ybt bb(Ybd node, YbG context, Ybs force) {
				Ybd parent = node.hy();
				if(parent != null) {
					if(!parent.hx()) {
						Ybt position = node.h0();
						Ybt parentPosition = parent.h0();
						double dx = parentPosition.ex() - position.ex();
						double dy = parentPosition.ez() - position.ez();
						double dz = parentPosition.e1() - position.e1();
						double distance = YkR.FDY.h(dx * dx + dy * dy + dz * dz, 158, 141);
						// Inside that half-size (excess under 0.001), the force is returned
						// unchanged.
						double excess = distance - parent.ib() * 0.5;
						if(excess < 0.001)
							return force;
						double factor = 1;
						double halfSize = parent.ib() * 0.5;
						int exponent = 1;
						if(halfSize == 0)
							halfSize = 0.001;
						switch(exponent) {
							case 1:
								// Gives a force of size excess/halfSize along the offset. With
								// halfSize 50 and distance 80 on x, excess is 30 and the factor is
								// 30/(50·80) = 0.0075, giving (0.6, 0, 0).
								factor = excess / (halfSize * distance);
								break;
							case 2:
								factor = excess * excess / (halfSize * halfSize * distance);
								break;
							default:
								factor = YUY.Q(excess / halfSize, exponent) / distance;
								break;
						}
						// When ia() exceeds ib(), the pull is scaled by YkR.FDY.h applied to their
						// ratio.
						if(parent.ia() > parent.ib())
							factor *= YkR.FDY.h(parent.ia() / parent.ib(), 874, 889);
						force.bG(dx * factor, dy * factor, dz * factor);
					}
				}
				return force;
			}
			public FYh() {
			}
		}
		internal sealed class FYP: Ybz {
			/// <summary>
			/// Default 2; set through YiR.cu.
			/// </summary>
			private int exponent = 2;
			[System.Runtime.CompilerServices.SpecialName]
			public int a() {
				return exponent;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(int value) {
				exponent = value;
			}
			/// <summary>
			/// Repels the node from every other node in the layout. It skips nodes whose hx() is
			/// true and pairs where one node is an ancestor of the other; each ancestor check runs
			/// only from the side whose hz() is true.
			/// </summary>
			public Ybt bb(Ybd node, YbG context, Ybs force) {
				RL current = node.h8();
				Ybt position = node.h0();
				YLh layout = context.d();
				double radius = node.ia();
				RR cursor = layout.@do().fu();
				while(cursor.h) {
					RL other = cursor.d;
					if((object)other != (object)current) {
						Ybd otherNode = layout.fx(other);
						if(!otherNode.hx()) {
							bool nested = false;
							if(node.hz()) {
								for(Ybd ancestor = otherNode.hy(); ancestor != null; ancestor = ancestor.hy()) {
									if((object)ancestor == (object)node) {
										nested = true;
										break;
									}
								}
							}
							if(!nested && otherNode.hz()) {
								for(Ybd ancestor = node.hy(); ancestor != null; ancestor = ancestor.hy()) {
									if((object)ancestor == (object)otherNode) {
										nested = true;
										break;
									}
								}
							}
							if(!nested) {
								Ybt otherPosition = otherNode.h0();
								// The offset points from the other node to this one, so the added
								// force pushes the two apart.
								double dx = position.ex() - otherPosition.ex();
								double dy = position.ez() - otherPosition.ez();
								double dz = position.e1() - otherPosition.e1();
								double distance = YkR.FDY.h(dx * dx + dy * dy + dz * dz, 672, 691);
								// Coincident nodes give no direction and are skipped.
								if(distance != 0) {
									double otherRadius = otherNode.ia();
									// The gap is measured between node surfaces, and Ybi.FSm.h
									// combines it with 0.001 before it is used as a divisor.
									double gap = Ybi.FSm.h(distance - (radius + otherRadius), 0.001, 754, 640);
									double preferred = context.b();
									double factor = 1;
									switch(exponent) {
										case 2:
											// Force size is (preferred/gap)² along the offset.
											// With preferred 10, gap 5 and distance 20 on x, the
											// factor is 100/(25·20) = 0.2, giving (4, 0, 0).
											factor = preferred * preferred / (gap * gap * distance);
											break;
										case 1:
											factor = preferred / (gap * distance);
											break;
										default:
											factor = YUY.Q(preferred / gap, exponent) / distance;
											break;
									}
									force.bO(dx * factor, dy * factor, dz * factor);
								}
							}
						}
					}
					cursor.G();
				}
				return force;
			}
			public FYP() {
			}
		}
		internal sealed class FYI: Ybz {
			/// <summary>
			/// Exponent for edges whose ends share a parent; set through YiR.cw. Edges between
			/// different parents use interGroupExponent and scale the length by interGroupFactor
			/// instead.
			/// </summary>
			private int exponent = 1;
			private int interGroupExponent = 1;
			private double interGroupFactor = 1;
			[System.Runtime.CompilerServices.SpecialName]
			public int a() {
				return exponent;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(int value) {
				exponent = value;
			}
			public Ybt bb(Ybd node, YbG context, Ybs force) {
				RL current = node.h8();
				Ybt position = node.h0();
				Ybd parent = node.hy();
				// force.Rh() runs before any edge term is added.
				force.Rh();
				Rq cursor = current.ye();
				while(cursor.h) {
					Yh edge = cursor.S;
					RL opposite = edge.H(current);
					// Self-loops are skipped.
					if((object)opposite != (object)current) {
						YLh layout = context.d();
						Ybd otherNode = layout.fx(opposite);
						double length = layout.fy(edge).am();
						int power = exponent;
						bool nested = false;
						// Nesting is checked only when the parents differ and one end has hz()
						// true; nested edges add no force.
						if((object)parent != (object)otherNode.hy()) {
							length *= interGroupFactor;
							power = interGroupExponent;
							if(node.hz() || otherNode.hz()) {
								for(Ybd ancestor = otherNode.hy(); ancestor != null; ancestor = ancestor.hy()) {
									if((object)ancestor == (object)node) {
										nested = true;
										break;
									}
								}
								if(!nested) {
									for(Ybd ancestor = parent; ancestor != null; ancestor = ancestor.hy()) {
										if((object)ancestor == (object)otherNode) {
											nested = true;
											break;
										}
									}
								}
							}
						}
						if(!nested) {
							Ybt otherPosition = otherNode.h0();
							double dx = otherPosition.ex() - position.ex();
							double dy = otherPosition.ez() - position.ez();
							double dz = otherPosition.e1() - position.e1();
							double distance = YkR.FDY.h(dx * dx + dy * dy + dz * dz, 826, 809);
							if(distance >= 0.001) {
								// A zero length becomes 0.001 to avoid dividing by zero.
								if(length == 0)
									length = 0.001;
								double factor = 1;
								// Power 1 gives a force of size distance/length, and power 2 gives
								// distance²/length². With length 100 and an offset of 200 on x,
								// these give (2, 0, 0) or (4, 0, 0).
								switch(power) {
									case 1:
										factor = 1 / length;
										break;
									case 2:
										factor = distance / (length * length);
										break;
									default:
										factor = YUY.Q(distance / length, power) / distance;
										break;
								}
								force.bO(dx * factor, dy * factor, dz * factor);
							}
						}
					}
					cursor.G();
				}
				return force;
			}
			public FYI() {
			}
		}
	}
	/// <summary>
	/// Facade over a YUf engine: it holds the restriction, the attached graph and per-graph
	/// helpers, and forwards settings and per-element values to the engine.
	/// </summary>
	public class Yib: Lj {
		private readonly YUf engine;
		private YUO settings;
		private bool observeGraph;
		private YiL restriction;
		private RW currentGraph;
		private YiU graphObserver;
		private Yii.FYW committer;
		private Yii.FYT evaluator;
		/// <summary>
		/// Starts with the no-restriction YiL.C and registers the settings object and a Yba with
		/// the engine before g() runs.
		/// </summary>
		public Yib() {
			restriction = YiL.C;
			engine = new YUf(false);
			settings = new YUO();
			((YbV)engine).a((Ybp)settings);
			((YbV)engine).a((YbW)new Yba());
			g();
		}
		public virtual void g() {
			engine.tk();
		}
		public virtual bool P {
			get {
				return observeGraph;
			}
			set {
				observeGraph = value;
			}
		}
		public virtual bool bb(RW graph) {
			return engine.bb(graph);
		}
		public virtual void bL(RW graph) {
			// Detach runs in finally, so the restriction's Rh and the observer removal happen even
			// when the layout throws.
			Attach(graph);
			try {
				engine.bL(graph);
			} finally {
				Detach(graph);
			}
		}
		/// <summary>
		/// Sets up the current graph: it watches the source graph only when P is set and the graph
		/// is a WG copy of a zaldaNia Graph, then applies the restriction.
		/// </summary>
		private void Attach(RW graph) {
			currentGraph = graph;
			// Clears the cached helpers so uC and Y build new ones for this graph.
			graphObserver = null;
			committer = null;
			evaluator = null;
			if(graph is WG) {
				WG copiedLayout = (WG)graph;
				Uq original = copiedLayout.D;
				if(observeGraph && original is zaldaNia.jalsaTro.Algorithms.Graph) {
					graphObserver = new YiU(engine, copiedLayout);
					((zaldaNia.jalsaTro.Algorithms.Graph)original).km(graphObserver);
				}
				// WG graphs get a YUU bound to the engine; all other graphs get a YUd.
				engine.a(new YUU(engine));
			} else
				engine.a(new YUd());
			// Tq configures the engine's YUR before RG applies the cage objects.
			restriction.Tq(engine);
			restriction.RG(engine, graph);
		}
		private void Detach(RW graph) {
			restriction.Rh(engine, graph);
			// A non-null observer means Attach saw a WG wrapping a zaldaNia Graph, so these casts
			// match the km registration.
			if(graphObserver != null) {
				((zaldaNia.jalsaTro.Algorithms.Graph)((WG)graph).D).kO(graphObserver);
				graphObserver = null;
			}
			currentGraph = null;
		}
		public virtual System.Threading.Thread uE(RW graph) {
			Yib.LayoutRunner runner = new Yib.LayoutRunner();
			runner.graph = graph;
			runner.owner = this;
			// engine.b(true) is set on the calling thread before the worker thread starts bL.
			engine.b(true);
			System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(runner.Run));
			Ux.E<System.Threading.Thread>(thread, true, 869, '\u0378');
			thread.Start();
			return thread;
		}
		public virtual Yib.FYJ uu(RW graph) {
			// The old graph is detached first, so its restriction objects and observer are removed
			// before the new graph is attached.
			Detach(currentGraph);
			Attach(graph);
			return engine.a(graph);
		}
		/// <summary>
		/// Does nothing until the engine reports r() and a graph is attached; the committer is
		/// created once per attached graph and reused afterwards.
		/// </summary>
		public virtual void uC() {
			if(!engine.r())
				return;
			if(currentGraph == null)
				return;
			if(committer == null)
				committer = new Yii.FYW(engine, currentGraph);
			committer.Y();
		}
		public virtual double Y(double first, double second) {
			// Returns 0 when r() is false or no graph is attached; the evaluator is cached like
			// the committer in uC.
			if(!engine.r())
				return 0;
			if(currentGraph == null)
				return 0;
			if(evaluator == null)
				evaluator = new Yii.FYT(engine, currentGraph);
			return evaluator.Y(first, second);
		}
		public virtual void uu() {
			engine.Y();
		}
		public virtual long j {
			get {
				return engine.k();
			}
		}
		public virtual void t(System.EventHandler handler, System.EventArgs args) {
			// Queues the handler on engine.h() through fI instead of calling it here.
			engine.h().fI(new Yib.HandlerInvoker(handler, args));
		}
		public virtual void uP() {
			engine.ep();
		}
		public virtual bool y {
			get {
				return engine.i();
			}
		}
		public virtual bool q {
			get {
				return engine.f();
			}
		}
		public virtual bool T {
			get {
				return engine.r();
			}
		}
		public virtual double R {
			get {
				return engine.m();
			}
			set {
				engine.a(value);
			}
		}
		public virtual double e {
			set {
				engine.c(value);
			}
		}
		public virtual double v {
			set {
				((YbV)engine).b(value);
			}
		}
		/// <summary>
		/// These methods forward per-element values to engine.h() without checking whether a graph
		/// is attached.
		/// </summary>
		public virtual void d(Yh edge, double value) {
			engine.h().RR(edge, value);
		}
		public virtual void p(RL node, double value) {
			engine.h().RD(node, value);
		}
		public virtual void H(RL node, double first, double second) {
			engine.h().bh(node, first, second);
		}
		public virtual void z(RL node, double value) {
			engine.h().Rf(node, value);
		}
		public virtual void Yq(RL node, double value) {
			engine.h().RP(node, value);
		}
		public virtual double uL(RL node) {
			// Returns 0 for nodes the engine has no layout node for.
			Ybd layoutNode = engine.a((object)node);
			if(layoutNode == null) return 0;
			return layoutNode.h6();
		}
		public virtual void YY(RL node, double value) {
			engine.h().RM(node, value);
		}
		public virtual void YR(RL node, double value) {
			engine.h().Rq(node, value);
		}
		public virtual Yb uO(RL node) {
			return engine.a(node);
		}
		public virtual double ui(RL node) {
			return engine.a(node).D;
		}
		public virtual double ut(RL node) {
			return engine.a(node).i;
		}
		public virtual long G {
			get {
				return settings.d();
			}
			set {
				settings.a(value);
			}
		}
		public virtual double b {
			get {
				return settings.a();
			}
			set {
				settings.b(value);
			}
		}
		public virtual void uj() {
			ux(false);
		}
		public virtual void ux(bool wait) {
			// Returns without doing anything when T is false or no graph is attached; only a WG
			// graph can be committed, and any other graph throws.
			if(!T)
				return;
			if(currentGraph == null)
				return;
			if(currentGraph is WG) {
				Yib.CommitTask task = new Yib.CommitTask(this);
				// With wait, the caller keeps calling engine.Y() and YiU.l on the task until
				// CommitTask sets finished or T turns false; without wait, the task is only
				// queued.
				if(wait) {
					Yib.CommitTask lockTarget;
					YCR.y<object>(lockTarget = task, 728, '˦');
					try {
						engine.h().fI(task);
						do {
							engine.Y();
							YiU.l<object>(task, 100, 608, 'ȋ');
							if(task.finished)
								break;
						} while(T);
					} finally {
						// Paired with the YCR.y call on the same task above.
						YGR.U<object>(lockTarget, 883, 799);
					}
				} else
					engine.h().fI(task);
			} else
				throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
		}
		/// <summary>
		/// Attach and Detach both read this field, so a value set between them is the one whose Rh
		/// runs at Detach.
		/// </summary>
		public virtual YiL Restriction {
			get {
				return restriction;
			}
			set {
				restriction = value;
			}
		}
		public virtual void uW() {
			engine.eF();
		}
		private sealed class HandlerInvoker: YLs {
			private readonly System.EventHandler handler;
			private readonly System.EventArgs args;
			public HandlerInvoker(System.EventHandler handler, System.EventArgs args) {
				this.handler = handler;
				this.args = args;
			}
			public void Px() {
				MG.zD.l<object, System.EventArgs, System.EventHandler>(handler, null, args, 613, 'Ⱥ');
			}
		}
		private sealed class CommitTask: YLs {
			/// <summary>
			/// Volatile, so the waiting loop in ux sees the write made by the thread running Px.
			/// </summary>
			internal volatile bool finished;
			private readonly Yib owner;
			public CommitTask(Yib owner) {
				this.owner = owner;
			}
			public void Px() {
				// finished is set in finally, so a waiting ux stops looping even when WG.p()
				// throws.
				try {
					((WG)owner.currentGraph).p();
				} finally {
					Yib.CommitTask lockTarget;
					YCR.y<object>(lockTarget = this, 714, '˴');
					try {
						finished = true;
						On.u<object>(this, 133, 208);
					} finally {
						System.Threading.Monitor.Exit((object)lockTarget);
					}
				}
			}
		}
		private sealed class LayoutRunner {
			public Yib owner;
			public RW graph;
			public LayoutRunner() {
			}
			/// <summary>
			/// Runs the synchronous bL on the thread started by uE.
			/// </summary>
			public void Run() {
				owner.bL(graph);
			}
		}
		public interface FYJ {
			void TD(long p0);
			void Pb();
		}
	}
}
