/*
 * Builds and drives a force-directed layout. eDT supplies two force factories, RS for edge
 * attraction (RMN) and Rz for pairwise repulsion (RMp), plus RMR, which holds grouping state that
 * its init, radius, force and dispose stages share in that order of use, and RMd, a pull of a node
 * back toward its parent. eDD wraps an eTv layouter, runs it on the calling thread or a background
 * thread, and queues settings and tasks through layouter.h(). eDx creates output restrictions;
 * each one configures a single eTT stage that is found on, or added to, the layouter.
 */
using System;
namespace zaldaNia.AlgorithmsCS
{
	/// <summary>
	/// Holder for two references and six numbers, set once in the constructor and only read
	/// afterwards.
	/// </summary>
	internal static class eDW
	{
		internal sealed class RGB
		{
			private readonly eWz view;

			private readonly eeJ node;

			private readonly double first;

			private readonly double second;

			private readonly double third;

			private readonly double fourth;

			private readonly double fifth;

			private readonly double sixth;

			public RGB(eeC view, eeJ node, double first, double second, double third, double fourth, double fifth, double sixth)
			{
				this.view = view;
				this.node = node;
				this.first = first;
				this.second = second;
				this.third = third;
				this.fourth = fourth;
				this.fifth = fifth;
				this.sixth = sixth;
			}

			/// <summary>
			/// The one-letter accessors do not follow field order: h, c and b return first, second
			/// and third, while g, f and d return fourth, fifth and sixth.
			/// </summary>
			public eWz e()
			{
				return view;
			}

			public eeJ a()
			{
				return node;
			}

			public double g()
			{
				return fourth;
			}

			public double f()
			{
				return fifth;
			}

			public double d()
			{
				return sixth;
			}

			public double h()
			{
				return first;
			}

			public double c()
			{
				return second;
			}

			public double b()
			{
				return third;
			}
		}
	}

	internal sealed class eDT:eeU
	{
		/// <summary>
		/// Creates the edge attraction force, whose exponent cv and cw read and write.
		/// </summary>
		internal override eWL RS()
		{
			return new eDT.RMN();
		}

		/// <summary>
		/// Creates the repulsion force, whose exponent ct and cu read and write.
		/// </summary>
		internal override eWL Rz()
		{
			return new eDT.RMp();
		}

		public override int ct()
		{
			// The cast throws InvalidCastException unless v.d() returns the RMp created by Rz.
			return ((eDT.RMp)v.d()).a();
		}

		public override void cu(int value)
		{
			((eDT.RMp)v.d()).a(value);
		}

		public override int cv()
		{
			// The cast throws InvalidCastException unless H.d() returns the RMN created by RS.
			return ((eDT.RMN)H.d()).a();
		}

		public override void cw(int value)
		{
			((eDT.RMN)H.d()).a(value);
		}

		/// <summary>
		/// Walks the hy() chain upward, starting at layout's parent rather than at layout itself,
		/// so a node counts as its own ancestor only if it appears in its own parent chain.
		/// </summary>
		private static bool IsAncestor(eeJ ancestor, eeJ layout)
		{
			for (eeJ current = layout.hy(); current != null; current = current.hy())
			{
				if (current == ancestor)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Shared state for the grouping stages: a() fills grouping and groupNodes, d() and c()
		/// read them, and b() clears grouping. The read stages check for null, so they do nothing
		/// when no grouping was built.
		/// </summary>
		internal sealed class RMR
		{
			internal KK grouping;

			internal Wp groupNodes;

			internal eeB radiusStage;

			internal eeB initStage;

			internal eWL groupForce;

			public RMR()
			{
				radiusStage = new eDT.RMR.RGz(this);
				initStage = new eDT.RMR.RMQ(this);
				groupForce = new eDT.RMR.RGW(this);
			}

			public eeB d()
			{
				return radiusStage;
			}

			public eeB a()
			{
				return initStage;
			}

			public eWL c()
			{
				return groupForce;
			}

			public eeB b()
			{
				// A new dispose stage is created on each call, but every one of them clears the
				// same owner's grouping.
				return new eDT.RMR.DisposeStage
					(this);
			}

			private sealed class DisposeStage : eeB
			{
				public void dg(eeR context, eeC data)
				{
					if (owner.grouping != null)
					{
						// p() is called once and the reference is then dropped, so a second
						// dispose run finds null and does nothing.
						owner.grouping.p();
						owner.grouping = null;
					}
				}

				public DisposeStage(eDT.RMR owner)
				{
					this.owner = owner;
				}

				private readonly eDT.RMR owner;
			}

			/// <summary>
			/// Force on a group node only: for each child it adds the vector from the group's
			/// center to the child's center.
			/// </summary>
			internal sealed class RGW : eWL
			{
				public eea gg(eeJ node, eeR context, eei force)
				{
					KK grouping = owner.grouping;
					WC graphNode = node.h8();
					if (grouping != null && grouping.RR(graphNode))
					{
						eea center = node.h0();
						eWz view = context.d();
						double radius = node.ia();
						for (eO cell = grouping.s(graphNode).L; cell != null; cell = cell.m())
						{
							WC child = (WC)cell.E;
							eeJ childLayout = view.ag(child);
							eea childCenter = childLayout.h0();
							double dx = childCenter.ex() - center.ex();
							double dy = childCenter.ez() - center.ez();
							double dz = childCenter.e1() - center.e1();
							double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
							// A child this close to the center gives no usable direction, so it is
							// skipped.
							if (distance < 0.001)
							{
								continue;
							}
							int exponent = 1;
							// A zero radius is replaced before any division, so factor stays
							// finite.
							if (radius == 0)
							{
								radius = 0.001;
							}
							double factor;
							// exponent is fixed at 1 here, so case 1 runs: factor 1/radius makes
							// the added magnitude distance/radius. For example, a child 80 away
							// with radius 40 adds a force of length 2 toward that child.
							switch (exponent)
							{
								case 2:
								{
									factor = distance / (radius * radius);
									break;
								}

								case 1:
								{
									factor = 1 / radius;
									break;
								}

								default:
								{
									factor = Math.Pow(distance / radius, exponent) / distance;
									break;
								}
							}
							force.gM(dx * factor, dy * factor, dz * factor);
						}
					}
					return force;
				}

				internal RGW(eDT.RMR owner)
				{
					this.owner = owner;
				}

				private readonly eDT.RMR owner;
			}

			/// <summary>
			/// Recomputes each group node's radius from its children's current spheres. The new
			/// value blends the old one with the measured extent.
			/// </summary>
			internal sealed class RGz : eeB
			{
				public void dg(eeR context, eeC data)
				{
					KK grouping = owner.grouping;
					if (grouping == null)
					{
						return;
					}
					for (eO cell = owner.groupNodes.d; cell != null; cell = cell.q())
					{
						WC groupNode = (WC)cell.E;
						// Skips nodes that are not group nodes, and group nodes whose own layout
						// reports hx().
						if (!grouping.RR(groupNode) || data.ag(groupNode).hx())
						{
							continue;
						}
						Wp children = grouping.s(groupNode);
						// Starting at the extreme values means the first child sets the box. A
						// group with no children keeps infinite bounds, and the extent then
						// becomes infinite.
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (eO childCell = children.L; childCell != null; childCell = childCell.m())
						{
							WC child = (WC)childCell.E;
							eeJ childLayout = data.ag(child);
							double x = childLayout.h1();
							double y = childLayout.h2();
							double z = childLayout.h3();
							double radius = childLayout.ia();
							minX = Math.Min(minX, x - radius);
							maxX = Math.Max(maxX, x + radius);
							minY = Math.Min(minY, y - radius);
							maxY = Math.Max(maxY, y + radius);
							minZ = Math.Min(minZ, z - radius);
							maxZ = Math.Max(maxZ, z + radius);
						}
						eeC.RFp groupInfo = data.aO(groupNode);
						// Extent is half the longest side of the box, with a floor of 50.
						double extent = (maxX - minX) / 2.0;
						extent = Math.Max(extent, (maxY - minY) / 2.0);
						extent = Math.Max(extent, (maxZ - minZ) / 2.0);
						extent = Math.Max(50.0, extent);
						// Blending 40% old and 60% new damps jumps between iterations. For
						// example, an old radius of 100 and an extent of 50 give 0.4·100 + 0.6·50
						// = 70.
						groupInfo.a(groupInfo.ia() * 0.4 + extent * 0.6);
					}
				}

				internal RGz(eDT.RMR owner)
				{
					this.owner = owner;
				}

				private readonly eDT.RMR owner;
			}

			/// <summary>
			/// Builds the grouping and sets each group node's first radius values. It must run
			/// before the radius and force stages, which read owner.grouping.
			/// </summary>
			internal sealed class RMQ : eeB
			{
				public void dg(eeR context, eeC data)
				{
					// Clearing first means that when KK.Rv rejects the graph, the later stages see
					// null instead of a grouping from an earlier run.
					owner.grouping = null;
					owner.groupNodes = null;
					TK graph = data.@do();
					if (!KK.Rv(graph))
					{
						return;
					}
					KK grouping = new KK(graph);
					owner.grouping = grouping;
					for (WB nodes = graph.VD(); nodes.Q; nodes.L())
					{
						WC node = nodes.f;
						eeC.RFp info = data.aO(node);
						if (grouping.RR(node))
						{
							// Marks group nodes in their layout info.
							info.a(true);
						}
						// Nodes directly under the root grouping.J get no parent link. All others
						// point at the layout of their group node.
						if (grouping.p(node) != grouping.J)
						{
							info.a(data.ag(grouping.p(node)));
						}
					}
					owner.groupNodes = grouping.RH(grouping.J);
					// Spacing is the mean of the two context values.
					double spacing = context.i() * 0.5 + context.b() * 0.5;
					for (eO cell = owner.groupNodes.d; cell != null; cell = cell.q())
					{
						WC groupNode = (WC)cell.E;
						if (!grouping.RR(groupNode) || data.ag(groupNode).hx())
						{
							continue;
						}
						double area = 0;
						Wp children = grouping.s(groupNode);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (eO childCell = children.L; childCell != null; childCell = childCell.m())
						{
							WC child = (WC)childCell.E;
							eeJ childLayout = data.ag(child);
							double childRadius = childLayout.ia();
							area += childRadius * childRadius * 3;
							double x = childLayout.h1();
							double y = childLayout.h2();
							double z = childLayout.h3();
							double radius = childLayout.ia();
							minX = Math.Min(minX, x - radius);
							maxX = Math.Max(maxX, x + radius);
							minY = Math.Min(minY, y - radius);
							maxY = Math.Max(maxY, y + radius);
							minZ = Math.Min(minZ, z - radius);
							maxZ = Math.Max(maxZ, z + radius);
						}
						// Dividing by the child count plus one keeps this finite for an empty
						// group. For example, two children of radius 10 give area 600 and 600/3 =
						// 200.
						double averageSize = area / (children.u + 1);
						// Continuing the example with spacing 20: √200 ≈ 14.1, plus 18 gives 32.1,
						// which squares to about 1033.
						averageSize = Math.Sqrt(averageSize) + spacing * 0.9;
						averageSize *= averageSize;
						// With 2 children: √(1033·2)·0.5 + 20 ≈ 42.7, and c receives 0.9 of that,
						// about 38.4.
						double targetRadius = Math.Sqrt(averageSize * children.u) * 0.5 + spacing;
						eeC.RFp groupInfo = data.aO(groupNode);
						groupInfo.c(targetRadius * 0.9);
						double extent = (maxX - minX) / 2.0;
						extent = Math.Max(extent, (maxY - minY) / 2.0);
						extent = Math.Max(extent, (maxZ - minZ) / 2.0);
						extent = Math.Max(50.0, extent);
						// Unlike RGz, the first radius is the raw extent, with no blending.
						groupInfo.a(extent);
					}
				}

				internal RMQ(eDT.RMR owner)
				{
					this.owner = owner;
				}

				private readonly eDT.RMR owner;
			}
		}

		/// <summary>
		/// Pulls a node toward its parent's center once it lies farther than half of parent.ib()
		/// from it. Nodes without a parent, or whose parent reports hx(), get no pull.
		/// </summary>
		internal sealed class RMd : eWL
		{
			public eea gg(eeJ node, eeR context, eei force)
			{
				eeJ parent = node.hy();
				if (parent != null && !parent.hx())
				{
					eea center = node.h0();
					eea parentCenter = parent.h0();
					double dx = parentCenter.ex() - center.ex();
					double dy = parentCenter.ez() - center.ez();
					double dz = parentCenter.e1() - center.e1();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					double overshoot = distance - parent.ib() * 0.5;
					// Inside the allowed radius, or within 0.001 of its edge, no force is added.
					if (overshoot < 0.001)
					{
						return force;
					}
					double scale = parent.ib() * 0.5;
					int exponent = 1;
					if (scale == 0)
					{
						scale = 0.001;
					}
					double factor;
					// exponent is fixed at 1, so factor = overshoot/(scale·distance) and the force
					// length is overshoot/scale. For example, with ib 100 and distance 80,
					// overshoot is 30, scale is 50, and the pull has length 0.6.
					switch (exponent)
					{
						case 2:
						{
							factor = overshoot * overshoot / (scale * scale * distance);
							break;
						}

						case 1:
						{
							factor = overshoot / (scale * distance);
							break;
						}

						default:
						{
							factor = Math.Pow(overshoot / scale, exponent) / distance;
							break;
						}
					}
					// When the parent's ia() exceeds ib(), the pull is strengthened by √(ia/ib).
					// Since scale·2 equals ib here, a ratio of 4 doubles it.
					if (parent.ia() > parent.ib())
					{
						factor *= Math.Sqrt(parent.ia() / (scale * 2.0));
					}
					force.gu(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}

		/// <summary>
		/// Repulsion between a node and every other visible node. Its strength falls with the empty
		/// gap between the two spheres, not with the distance between their centers.
		/// </summary>
		internal sealed class RMp : eWL
		{
			public int a()
			{
				return exponent;
			}

			public void a(int value)
			{
				exponent = value;
			}

			public eea gg(eeJ node, eeR context, eei force)
			{
				WC graphNode = node.h8();
				eea center = node.h0();
				eWz view = context.d();
				double radius = node.ia();
				for (WB nodes = view.@do().VD(); nodes.Q; nodes.L())
				{
					WC other = nodes.f;
					if (other == graphNode)
					{
						continue;
					}
					eeJ otherLayout = view.ag(other);
					if (otherLayout.hx())
					{
						continue;
					}
					// Pairs where one node is an ancestor of the other are skipped when the
					// would-be ancestor reports hz(), so groups do not push away their own
					// members.
					if (node.hz() && IsAncestor(node, otherLayout))
					{
						continue;
					}
					if (otherLayout.hz() && IsAncestor(otherLayout, node))
					{
						continue;
					}
					eea otherCenter = otherLayout.h0();
					double dx = center.ex() - otherCenter.ex();
					double dy = center.ez() - otherCenter.ez();
					double dz = center.e1() - otherCenter.e1();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					// Coincident centers give no direction to push along and are skipped.
					if (distance == 0)
					{
						continue;
					}
					double otherRadius = otherLayout.ia();
					// Overlapping spheres give a negative gap, which is clamped to 0.001 so the
					// push becomes very large but stays finite.
					double gap = Math.Max(distance - (radius + otherRadius), 0.001);
					double strength = context.b();
					double factor;
					// With the default exponent 2 the force length is (strength/gap)², so strength
					// 10 and gap 5 give 4. The vector points away from the other node because dx
					// is center minus other.
					switch (exponent)
					{
						case 2:
						{
							factor = strength * strength / (gap * gap * distance);
							break;
						}

						case 1:
						{
							factor = strength / (gap * distance);
							break;
						}

						default:
						{
							factor = Math.Pow(strength / gap, exponent) / distance;
							break;
						}
					}
					force.gM(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}

			/// <summary>
			/// Default exponent 2, which ct and cu read and write through eDT.
			/// </summary>
			private int exponent = 2;
		}

		/// <summary>
		/// Attraction of a node toward each neighbor along its edges, scaled by the edge's length
		/// value taken from view.ah(edge).am().
		/// </summary>
		internal sealed class RMN : eWL
		{
			public int a()
			{
				return exponent;
			}

			public void a(int value)
			{
				exponent = value;
			}

			public eea gg(eeJ node, eeR context, eei force)
			{
				WC graphNode = node.h8();
				eea center = node.h0();
				eeJ parent = node.hy();
				// RK() is called on the force before any edge adds to it.
				force.RK();
				for (Wm edges = graphNode.YV(); edges.Q; edges.L())
				{
					Wv edge = edges.M;
					WC opposite = edge.q(graphNode);
					// Self-loops do not pull a node and are skipped.
					if (opposite == graphNode)
					{
						continue;
					}
					eWz view = context.d();
					eeJ oppositeLayout = view.ag(opposite);
					double length = view.ah(edge).am();
					int power = exponent;
					// For an edge whose ends have different parents, the length is multiplied by
					// crossGroupFactor and crossGroupExponent is used. With the defaults of 1 and
					// 1, such edges behave like the others.
					if (parent != oppositeLayout.hy())
					{
						length *= crossGroupFactor;
						power = crossGroupExponent;
						// An edge between a group and one of its own descendants is ignored when
						// either end reports hz().
						if ((node.hz() || oppositeLayout.hz())
							&& (IsAncestor(node, oppositeLayout) || IsAncestor(oppositeLayout, node)))
						{
							continue;
						}
					}
					eea oppositeCenter = oppositeLayout.h0();
					double dx = oppositeCenter.ex() - center.ex();
					double dy = oppositeCenter.ez() - center.ez();
					double dz = oppositeCenter.e1() - center.e1();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (distance < 0.001)
					{
						continue;
					}
					if (length == 0)
					{
						length = 0.001;
					}
					double factor;
					// With power 1 the pull length is distance/length, and with power 2 it is
					// distance²/length². For example, distance 60 and length 30 give 2 and 4.
					switch (power)
					{
						case 2:
						{
							factor = distance / (length * length);
							break;
						}

						case 1:
						{
							factor = 1 / length;
							break;
						}

						default:
						{
							factor = Math.Pow(distance / length, power) / distance;
							break;
						}
					}
					force.gM(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}

			private int exponent = 1;

			private int crossGroupExponent = 1;

			private double crossGroupFactor = 1;
		}
	}

	public partial class eDD:Dv
	{
		/// <summary>
		/// All layout work is delegated to this layouter; eDD mainly forwards calls to it.
		/// </summary>
		private readonly eTv layouter;

		private eTO termination;

		private bool flag;

		private eDx outputRestriction;

		private TK graph;

		private eDK helper;

		private eDH.RMI updater;

		private eDH.RMK evaluator;

		public eDD()
		{
			// The default restriction is eDx.O, whose ToString reports OutputRestriction.NONE.
			outputRestriction = eDx.O;
			layouter = new eTv(false);
			termination = new eTO();
			// The termination object is registered here, so R and c later tune the same instance.
			layouter.a(termination);
			layouter.a(new eeU());
			r();
		}

		public virtual void r()
		{
			layouter.kW();
		}

		public virtual bool y
		{
			set
			{
				flag = value;
			}

			get
			{
				return flag;
			}
		}

		public virtual bool gd(TK graph)
		{
			return layouter.gd(graph);
		}

		/// <summary>
		/// Runs this configured layout algorithm using the specified graph.
		/// </summary>
		/// <param name="graph">the graph that should be layouted</param>
		public virtual void gR(TK graph)
		{
			// w and A bracket the run, and the finally block makes A run even if the layouter
			// throws.
			w(graph);
			try
			{
				layouter.gR(graph);
			}
			finally
			{
				A(graph);
			}
		}

		/// <summary>Starts the layout calculation in its own Thread and returns it.</summary>
		/// <param name="graph">the graph that should be layouted</param>
		/// <returns>the Thread that executes the layout calculation</returns>
		public virtual System.Threading.Thread Y(TK graph)
		{
			eDD.LayoutRunner runner = new eDD.LayoutRunner();
			runner.graph = graph;
			runner.owner = this;
			// b(true) is set on the layouter before the thread starts. A background thread does
			// not keep the process alive after the foreground threads end.
			layouter.b(true);
			System.Threading.Thread thread = new System.Threading.Thread
				(new System.Threading.ThreadStart(runner.Run));
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}

		private sealed class LayoutRunner
		{
			public eDD owner;

			public TK graph;

			public void Run()
			{
				owner.gR(graph);
			}
		}

		/// <param name="graph">graph to layout</param>
		/// <returns>configurable layout</returns>
		public virtual eDD.RMT VS(TK graph)
		{
			// A is given the previously stored graph before w receives the new one, the same
			// pairing that gR uses.
			A(this.graph);
			w(graph);
			return layouter.a(graph);
		}

		public interface RMT
		{
			void Ia(long id);

			void Fd();
		}

		public virtual void p()
		{
			// Does nothing until layouter.r() is true and a graph is set. The updater is created
			// once, with the graph current at that time, and reused afterwards.
			if (!layouter.r())
			{
				return;
			}
			if (graph == null)
			{
				return;
			}
			if (updater == null)
			{
				updater = new eDH.RMI(layouter, graph);
			}
			updater.w();
		}

		public virtual double E(double first, double second)
		{
			// Returns 0 when the layouter is not in the r() state or no graph is set. Otherwise a
			// cached evaluator built on first use computes the value.
			if (!layouter.r())
			{
				return 0;
			}
			if (graph == null)
			{
				return 0;
			}
			if (evaluator == null)
			{
				evaluator = new eDH.RMK(layouter, graph);
			}
			return evaluator.T(first, second);
		}

		public virtual void q()
		{
			layouter.VV();
		}

		public virtual long H
		{
			get
			{
				return layouter.k();
			}
		}

		public virtual void A(System.EventHandler handler, System.EventArgs args)
		{
			// The handler is not invoked at once; it is queued through layouter.h() and later
			// called with a null sender.
			layouter.h().Ig(new eDD.EventInvoker(handler, args));
		}

		public virtual void Z()
		{
			layouter.Vi();
		}

		public virtual bool W
		{
			get
			{
				return layouter.i();
			}
		}

		public virtual bool h
		{
			get
			{
				return layouter.f();
			}
		}

		public virtual bool d
		{
			get
			{
				return layouter.r();
			}
		}

		public virtual double B
		{
			get
			{
				return layouter.m();
			}
			set
			{
				layouter.a(value);
			}
		}

		public virtual double v
		{
			set
			{
				layouter.c(value);
			}
		}

		public virtual double D
		{
			set
			{
				layouter.b(value);
			}
		}

		/// <summary>
		/// These setters queue per-element values through layouter.h() rather than writing them
		/// directly.
		/// </summary>
		public virtual void X(Wv edge, double value)
		{
			layouter.h().RR(edge, value);
		}

		public virtual void l(WC node, double value)
		{
			layouter.h().RB(node, value);
		}

		public virtual void Y(WC node, double first, double second)
		{
			layouter.h().gV(node, first, second);
		}

		public virtual void j(WC node, double value)
		{
			layouter.h().Ra(node, value);
		}

		public virtual void r(WC node, double value)
		{
			layouter.h().RF(node, value);
		}

		public virtual double VT(WC node)
		{
			// Returns 0 for a node the layouter has no layout for.
			eeJ layout = layouter.a((object)node);
			if (layout == null)
			{
				return 0;
			}
			return layout.h6();
		}

		public virtual void s(WC node, double value)
		{
			layouter.h().Ry(node, value);
		}

		public virtual void m(WC node, double value)
		{
			layouter.h().RJ(node, value);
		}

		public virtual ex VR(WC node)
		{
			return layouter.a(node);
		}

		public virtual double Vw(WC node)
		{
			return layouter.a(node).f;
		}

		public virtual double VA(WC node)
		{
			return layouter.a(node).a_;
		}

		public virtual long R
		{
			get
			{
				return termination.d();
			}
			set
			{
				termination.a(value);
			}
		}

		public virtual double c
		{
			get
			{
				return termination.a();
			}
			set
			{
				termination.b(value);
			}
		}

		public virtual void JV()
		{
			VX(false);
		}

		public virtual void VX(bool wait)
		{
			// Returns quietly when the layouter is not in the d state or no graph is set, but
			// throws when the graph is not an fD.
			if (!d)
			{
				return;
			}
			if (graph == null)
			{
				return;
			}
			if (!(graph is fD))
			{
				throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
			}
			eDD.CompletionTask task = new eDD.CompletionTask(this);
			// Without wait, the completion task is queued and the call returns at once.
			if (!wait)
			{
				layouter.h().Ig(task);
				return;
			}
			// The lock is taken before queuing, so the task's PulseAll cannot come before this
			// thread starts waiting.
			lock (task)
			{
				layouter.h().Ig(task);
				do
				{
					layouter.VV();
					// Wait releases the lock so Fg can set done. The 100 ms timeout makes the loop
					// call VV again and recheck d, so it also ends if the layouter leaves the d
					// state.
					System.Threading.Monitor.Wait(task, 100);
				}
				while (!task.done && d);
			}
		}

		private sealed class EventInvoker : eWi
		{
			public void Fg()
			{
				handler(null, args);
			}

			public EventInvoker(System.EventHandler handler, System.EventArgs args)
			{
				this.handler = handler;
				this.args = args;
			}

			private readonly System.EventHandler handler;

			private readonly System.EventArgs args;
		}

		private sealed class CompletionTask : eWi
		{
			/// <summary>
			/// Volatile because the waiting thread reads it outside the task's run.
			/// </summary>
			internal volatile bool done;

			public void Fg()
			{
				try
				{
					((fD)owner.graph).q();
				}
				finally
				{
					// done is set in finally, so a waiter is released even when q() throws.
					lock (this)
					{
						done = true;
						System.Threading.Monitor.PulseAll(this);
					}
				}
			}

			public CompletionTask(eDD owner)
			{
				this.owner = owner;
			}

			private readonly eDD owner;
		}

		/// <summary>
		/// Sets strategy pattern for behavior which graph elements may be changed by layout algorithm.
		/// </summary>
		/// <remarks>
		/// Default value is OutputRestriction.NONE.
		/// </remarks>
		public virtual eDx K
		{
			get
			{
				return outputRestriction;
			}
			set
			{
				outputRestriction = value;
			}
		}

		public virtual void JH()
		{
			layouter.Vm();
		}
	}

	/// <summary>
	/// Factory for output restrictions.
	/// </summary>
	public abstract class eDx
	{
		/// <summary>
		/// Applies this restriction to the eTT stage that A returns.
		/// </summary>
		internal abstract void Ie(eeN layouter);

		public static readonly eDx O = new eDx.NoRestriction();

		/// <summary>
		/// Default restriction. It calls w() with no bounds on the eTT stage.
		/// </summary>
		private sealed class NoRestriction : eDx
		{
			internal override void Ie(eeN layouter)
			{
				A(layouter).w();
			}

			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}

		/// <summary>Creates a rectangular cage as outputrestriction</summary>
		public static eDx o(double x, double y, double width, double height)
		{
			return new eDx.RectangularCage(x, y, width, height);
		}

		private sealed class RectangularCage : eDx
		{
			private eeB cageStage;

			/// <summary>
			/// The cage's rectangle is passed to the eTT stage, and Ru and RV register and
			/// unregister cageStage on the layouter.
			/// </summary>
			internal override void Ie(eeN layouter)
			{
				A(layouter).w(x, y, width, height);
			}

			internal override void Ru(eeN layouter, TK graph)
			{
				layouter.Y(this.cageStage);
				layouter.rq(this.cageStage);
			}

			internal override void RV(eeN layouter, TK graph)
			{
				layouter.a(this.cageStage);
				layouter.at(this.cageStage);
			}

			public override string ToString()
			{
				return "Rectangular Cage OutputRestriction x:" + x + " y:" 
					+ y + " w:" + width + " h:" + height;
			}

			public RectangularCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.cageStage = new eDO(new eJ.pF(x, y, width, height));
			}

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;
		}

		/// <param name="centerX">the horizontal center of the ellipse cage</param>
		/// <param name="centerY">the vertical center of the ellipse cage</param>
		/// <param name="radius">the radius of the ellipse cage</param>
		public static eDx U(double centerX, double centerY, double radius)
		{
			// Arguments are passed in the order center x, radius, center y, which matches the
			// CircularCage constructor's parameter order.
			return new eDx.CircularCage(centerX, radius, centerY);
		}

		private sealed class CircularCage : eDx
		{
			private eeB boundsStage;

			private eeB shapeStage;

			internal override void Ie(eeN layouter)
			{
				A(layouter).q(centerX, centerY, radius);
			}

			internal override void Ru(eeN layouter, TK graph)
			{
				layouter.Y(boundsStage);
				layouter.rq(shapeStage);
			}

			internal override void RV(eeN layouter, TK graph)
			{
				layouter.a(boundsStage);
				layouter.at(shapeStage);
			}

			public override string ToString()
			{
				return "Circular Cage OutputRestriction center x:" + centerX + " center y:"
					 + centerY + " radius:" + radius;
			}

			public CircularCage(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The bounds stage uses the circle's bounding square. For example, center (50, 50)
				// and radius 20 give the rectangle (30, 30, 40, 40).
				boundsStage = new eDO(new eJ.pF(centerX - radius, centerY - radius, radius * 2, radius * 2));
				shapeStage = new eTy(centerX, centerY, radius, radius);
			}

			private readonly double centerX;

			private readonly double radius;

			private readonly double centerY;
		}

		/// <param name="x">x coordinate of the bounds</param>
		/// <param name="y">y coordinate of the bounds</param>
		/// <param name="width">width of ellipse</param>
		/// <param name="height">height of ellipse</param>
		public static eDx v(double x, double y, double width, double height)
		{
			return new eDx.EllipticalCage(x, y, width, height);
		}

		private sealed class EllipticalCage : eDx
		{
			private eeB boundsStage;

			private eeB shapeStage;

			internal override void Ie(eeN layouter)
			{
				A(layouter).H(x, y, width, height);
			}

			internal override void Ru(eeN layouter, TK graph)
			{
				layouter.Y(boundsStage);
				layouter.rq(shapeStage);
			}

			internal override void RV(eeN layouter, TK graph)
			{
				layouter.a(boundsStage);
				layouter.at(shapeStage);
			}

			public override string ToString()
			{
				return "Elliptical Cage OutputRestriction x:" + x + " y:" 
					+ y + " width:" + width + " height:" + height;
			}

			public EllipticalCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsStage = new eDO(new eJ.pF(x, y, width, height));
				// The ellipse center is the middle of the bounds, and its semi-axes are half the
				// width and height. For example, bounds (0, 0, 200, 100) give center (100, 50)
				// with radii 100 and 50.
				shapeStage = new eTy(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;
		}

		/// <param name="aspectRatio">aspect ratio</param>
		public static eDx q(double aspectRatio)
		{
			return new eDx.AspectRatioRestriction(aspectRatio);
		}

		/// <summary>
		/// Sets only an aspect ratio on the eTT stage. It keeps the base Ru and RV, which do
		/// nothing.
		/// </summary>
		private sealed class AspectRatioRestriction : eDx
		{
			private readonly double aspectRatio;

			internal override void Ie(eeN layouter)
			{
				A(layouter).a(aspectRatio);
			}

			public override string ToString()
			{
				return "Aspect Ratio OutputRestriction " + aspectRatio;
			}

			public AspectRatioRestriction(double aspectRatio)
			{
				this.aspectRatio = aspectRatio;
			}
		}

		/// <summary>
		/// The private constructor means only the nested classes can derive from eDx.
		/// </summary>
		private eDx()
		{
		}

		internal virtual void Ru(eeN layouter, TK graph)
		{
		}

		internal virtual void RV(eeN layouter, TK graph)
		{
		}

		/// <summary>
		/// Scans the layouter's stages for an existing eTT and creates and adds one only if none is
		/// found, so repeated Ie calls reuse a single stage. Any stage that is not an eWL makes the
		/// cast throw.
		/// </summary>
		internal virtual eTT A(eeN layouter)
		{
			Wq stages = ((WG)layouter.ab()).g();
			while (stages.s)
			{
				eWL stage = (eWL)stages.y();
				if (stage is eTT)
				{
					return (eTT)stage;
				}
			}
			eTT restriction = new eTT();
			layouter.a(restriction);
			return restriction;
		}
	}
}
