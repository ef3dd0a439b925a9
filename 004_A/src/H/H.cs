/*
 * Lays out tree-shaped graphs and reshapes node positions. CGj first walks the tree bottom-up,
 * through K dispatching to G or H, and records each node's subtree extent in a node map. It then
 * walks top-down, through V dispatching to o or j, placing children beside or below their parent
 * from those extents. CGx validates the tree, optionally with group nodes hidden, and T picks
 * between its two layout paths. CGB hides non-tree edges, runs the core layouter k on the rest,
 * restores them and hands them to an optional router. CGt pushes every node through a chain of
 * radial or per-axis distortions.
 */
using System;
namespace H
{
	public class CGj : Yo
	{
		private YG subtreeSizes;
		private so tree;
		protected Ys bvb;
		private System.Collections.IComparer childComparer;
		public virtual double E
		{
			get
			{
				return this.horizontalSpacing;
			}
			set
			{
				this.horizontalSpacing = value;
			}
		}
		public virtual double u
		{
			get
			{
				return this.verticalSpacing;
			}
			set
			{
				this.verticalSpacing = value;
			}
		}
		/// <summary>
		/// Requires Po.p to accept the graph, otherwise it throws. The edge list from Po.f is
		/// gathered before any node moves, and each of its edges has its path handed to KR.j only
		/// after placement finishes. The subtreeSizes map comes from graph.AH() and is handed back
		/// through graph.vy once placement is done.
		/// </summary>
		public override void Pu(Ys graph)
		{
			if (!Po.p(graph))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			KR.o(graph);
			this.bvb = graph;
			YP edges = Po.f(graph);
			this.tree = new so(graph);
			Ya root = this.tree.b();
			this.subtreeSizes = graph.AH();
			// The sizing pass must come first, because j and o read every child's SubtreeSize from
			// subtreeSizes while placing it.
			this.K(root);
			this.V(root);
			graph.vy(this.subtreeSizes);
			while (!edges.e)
			{
				KR.j(graph.Pc(edges.U()));
			}
		}
		public override bool Pl(Ys graph)
		{
			return Po.p(graph);
		}
		/// <summary>
		/// Y and U are exact negations: Y is true only when an orientation map exists under key L
		/// and maps the node to buy. K and V therefore always take one of their two branches, and
		/// with no map every node takes the G/o path.
		/// </summary>
		protected virtual bool Y(Ya a)
		{
			YM orientationMap = this.bvb.PF(CGj.L);
			return orientationMap != null && orientationMap.D(a) == CGj.buy;
		}
		protected virtual bool U(Ya a)
		{
			YM orientationMap = this.bvb.PF(CGj.L);
			return orientationMap == null || orientationMap.D(a) != CGj.buy;
		}
		internal virtual void V(Ya a)
		{
			if (this.Y(a))
			{
				this.j(a);
			}
			else
			{
				if (this.U(a))
				{
					this.o(a);
				}
			}
		}
		internal virtual void K(Ya a)
		{
			if (this.Y(a))
			{
				this.H(a);
			}
			else
			{
				if (this.U(a))
				{
					this.G(a);
				}
			}
		}
		/// <summary>
		/// Seeds the size with the node's own box and stores it before recursing, so the stored
		/// object is the one completed afterwards. Each child adds its subtree width plus
		/// horizontal spacing, and the height grows by vertical spacing plus the value folded from
		/// child heights through CCU.KbW.J. For example, a 30-wide node with children of subtree
		/// widths 40 and 50 and spacing 10 gets width 30+50+60 = 140. A leaf keeps just its own
		/// box.
		/// </summary>
		internal virtual void G(Ya node)
		{
			CGj.SubtreeSize size = new CGj.SubtreeSize();
			size.Width = this.bvb.T(node);
			size.Height = this.bvb.i(node);
			this.subtreeSizes.I(node, size);
			if (!this.tree.w(node))
			{
				double maxHeight = 0.0;
				double totalWidth = 0.0;
				YK children = this.q(node);
				while (children.g)
				{
					Ya child = children.u;
					this.K(child);
					CGj.SubtreeSize childSize = (CGj.SubtreeSize)this.subtreeSizes.D(child);
					maxHeight = CCU.KbW.J(maxHeight, childSize.Height, 247, 137);
					totalWidth += childSize.Width + this.horizontalSpacing;
					children.e();
				}
				size.Height += this.verticalSpacing + maxHeight;
				size.Width += totalWidth;
			}
		}
		/// <summary>
		/// Mirror of G for nodes whose children are stacked in a column. Each child adds its
		/// subtree height plus vertical spacing. For example, a 20-high node with children of
		/// heights 15 and 25 and spacing 10 gets height 20+25+35 = 80. The width grows by
		/// horizontal spacing plus the value folded from child widths.
		/// </summary>
		internal virtual void H(Ya node)
		{
			CGj.SubtreeSize size = new CGj.SubtreeSize();
			size.Width = this.bvb.T(node);
			size.Height = this.bvb.i(node);
			this.subtreeSizes.I(node, size);
			if (!this.tree.w(node))
			{
				double maxWidth = 0.0;
				double totalHeight = 0.0;
				YK children = this.q(node);
				while (children.g)
				{
					Ya child = children.u;
					this.K(child);
					CGj.SubtreeSize childSize = (CGj.SubtreeSize)this.subtreeSizes.D(child);
					maxWidth = CCU.KbW.J(maxWidth, childSize.Width, 1023, 897);
					totalHeight += childSize.Height + this.verticalSpacing;
					children.e();
				}
				size.Width += this.horizontalSpacing + maxWidth;
				size.Height += totalHeight;
			}
		}
		/// <summary>
		/// When p holds a comparer, it is passed to n.R before the child cursor is taken from hQ.
		/// With no comparer, the node's current order is kept.
		/// </summary>
		protected virtual YK q(Ya n)
		{
			if (this.childComparer != null)
			{
				n.R(this.childComparer);
			}
			return n.hQ();
		}
		public virtual System.Collections.IComparer p
		{
			get
			{
				return this.childComparer;
			}
			set
			{
				this.childComparer = value;
			}
		}
		/// <summary>
		/// Column placement: every child's left side is the parent's right side plus horizontal
		/// spacing, and the first child starts one vertical spacing below the parent. For example,
		/// a parent at (0,0) sized 30×20 with spacing 10 puts its first child at (40,30). If that
		/// child's subtree is 50 high, the next child goes at (40,90).
		/// </summary>
		internal virtual void j(Ya node)
		{
			double y = this.bvb.L(node) + this.bvb.i(node) + this.verticalSpacing;
			double x = this.bvb.N(node) + this.bvb.T(node) + this.horizontalSpacing;
			YU outEdges = node.G();
			while (outEdges.g)
			{
				YC edge = outEdges.v;
				Ya child = edge.R;
				CGj.SubtreeSize childSize = (CGj.SubtreeSize)this.subtreeSizes.D(child);
				this.bvb.j(child, x, y);
				y += childSize.Height + this.verticalSpacing;
				// The child is recursed into only after it has been moved, since its own children
				// are positioned from its new coordinates.
				this.V(child);
				Yd path = this.bvb.Pc(edge);
				// The old path is cleared and replaced by one point pairing the parent's R value
				// with the child's E value. These are the same two per-node values that CGt reads
				// and writes as a point.
				path.PA();
				path.W(this.bvb.R(node), this.bvb.E(child));
				outEdges.e();
			}
		}
		/// <summary>
		/// Row placement: children start at the same offset as in j, but x advances by each child's
		/// subtree width plus spacing. The edge point pairs the child's R value with the parent's E
		/// value.
		/// </summary>
		internal virtual void o(Ya node)
		{
			double y = this.bvb.L(node) + this.bvb.i(node) + this.verticalSpacing;
			double x = this.bvb.N(node) + this.bvb.T(node) + this.horizontalSpacing;
			YU outEdges = node.G();
			while (outEdges.g)
			{
				YC edge = outEdges.v;
				Ya child = edge.R;
				CGj.SubtreeSize childSize = (CGj.SubtreeSize)this.subtreeSizes.D(child);
				this.bvb.j(child, x, y);
				x += childSize.Width + this.horizontalSpacing;
				this.V(child);
				Yd path = this.bvb.Pc(edge);
				path.PA();
				path.W(this.bvb.R(child), this.bvb.E(node));
				outEdges.e();
			}
		}
		/// <summary>
		/// Both spacings default to 10 and feed the sizing pass and the placement pass alike, so
		/// the two stay consistent.
		/// </summary>
		private double horizontalSpacing = 10.0;
		private double verticalSpacing = 10.0;
		public CGj()
		{
		}
		/// <summary>
		/// Data-provider key for the per-node orientation map. Nodes mapped to buy use the H/j
		/// column path.
		/// </summary>
		public static readonly object L = "y.layout.tree.HVTreeLayouter.SUBTREE_ORIENTATION";
		public static readonly object P = "y.layout.tree.HVTreeLayouter.HORIZONTAL_SUBTREE";
		public static readonly object buy = "y.layout.tree.HVTreeLayouter.VERTICAL_SUBTREE";
		/// <summary>
		/// Extent of a node together with all its placed descendants and the spacing between them.
		/// </summary>
		internal sealed class SubtreeSize
		{
			internal double Width;
			internal double Height;
			public SubtreeSize()
			{
			}
		}
	}
	public partial class CGo : System.Collections.IComparer
	{
		public CGo()
		{
		}
		public static readonly object M = "y.layout.tree.TreeLayouter.NODE_ORDER_DPKEY";
	}
	public partial class CGx : Yo
	{
		private System.Collections.IComparer bve;
		private int t;
		private int bvf;
		private bool bvi;
		private bool bvj;
		private CKV.KNM bvl;
		/// <summary>
		/// Group handling is on by default. The constructor and the P setter keep the inherited Y
		/// as its negation.
		/// </summary>
		private bool v = true;
		private double bvg = 20.0;
		private double bvh = 40.0;
		private double C = 0.3;
		private double bvk = 0.5;
		public CGx()
		{
			this.bve = new CKa();
			this.bvl = CKV.KNM.J;
			this.Y = !this.v;
		}
		/// <summary>
		/// When group handling is on and UP.f reports groups, every node UP.w marks is hidden
		/// before the tree test and unhidden afterwards. The group nodes themselves therefore do
		/// not count against the tree test.
		/// </summary>
		public override bool Pl(Ys graph)
		{
			YB hider = null;
			if (this.v && UP.f(graph))
			{
				hider = new YB(graph);
				UP groupInfo = new UP(graph);
				YK nodes = graph.z();
				while (nodes.g)
				{
					Ya node = nodes.u;
					if (groupInfo.w(node))
					{
						hider.PJ(node);
					}
					nodes.e();
				}
			}
			bool result = Po.p(graph);
			if (hider != null)
			{
				hider.G();
			}
			return result;
		}
		public virtual bool P
		{
			get
			{
				return this.v;
			}
			set
			{
				this.v = value;
				this.Y = !value;
			}
		}
		/// <summary>
		/// When T is true the whole layout is delegated to w. Otherwise j runs and a new BR stage
		/// is applied to the result.
		/// </summary>
		public override void Pu(Ys graph)
		{
			if (!this.Pl(graph))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			if (this.T(graph))
			{
				this.w(graph);
				return;
			}
			this.j(graph);
			new BR().Pg(graph);
		}
		/// <summary>
		/// Any mode other than CKV.KNM.J, either label flag, or group nodes found by X send the
		/// layout to w. Without those, a non-default g value (not 0.5) also does. Otherwise M
		/// decides: unless it equals CGq.x (stored value 1), the result is false. With CGq.x, the
		/// result is true only when L differs from 0.3. With the defaults, bvf is 0, so T returns
		/// false.
		/// </summary>
		private bool T(Ys graph)
		{
			if (this.bvl == CKV.KNM.J)
			{
				if (this.bvi)
				{
					return true;
				}
				if (this.bvj)
				{
					return true;
				}
				if (!this.X(graph))
				{
					if (this.bvk != 0.5)
					{
						return true;
					}
					if (this.bvf != 1)
					{
						return false;
					}
					return this.C != 0.3;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns true only if group handling is on, UP.f reports groups, and at least one node is
		/// marked true in the YR.m map.
		/// </summary>
		private bool X(Ys graph)
		{
			if (this.v && UP.f(graph))
			{
				YM groupNodes = graph.PF(YR.m);
				YK nodes = graph.z();
				while (nodes.g)
				{
					if (groupNodes.Pk(nodes.u))
					{
						return true;
					}
					nodes.e();
				}
			}
			return false;
		}
		public virtual System.Collections.IComparer F
		{
			get
			{
				return this.bve;
			}
			set
			{
				this.bve = value;
			}
		}
		public virtual CGH m
		{
			get
			{
				return (CGH)this.t;
			}
			set
			{
				this.t = (int)value;
			}
		}
		public virtual CGq M
		{
			get
			{
				return (CGq)this.bvf;
			}
			set
			{
				this.bvf = (int)value;
			}
		}
		public virtual double MinimalNodeDistance
		{
			get
			{
				return this.bvg;
			}
			set
			{
				this.bvg = value;
			}
		}
		public virtual double MinimalLayerDistance
		{
			get
			{
				return this.bvh;
			}
			set
			{
				this.bvh = value;
			}
		}
		public virtual bool IntegratedNodeLabeling
		{
			get
			{
				return this.bvi;
			}
			set
			{
				this.bvi = value;
				this.K();
			}
		}
		public virtual bool e
		{
			get
			{
				return this.bvj;
			}
			set
			{
				this.bvj = value;
				this.K();
			}
		}
		/// <summary>
		/// Both label setters call this, so the translator always matches the latest pair of flags.
		/// With both flags off, f is cleared and nothing is installed. Otherwise a fresh Eo
		/// replaces any earlier translator, and the value is read back through W and checked before
		/// it is configured.
		/// </summary>
		private void K()
		{
			if (!this.bvj && !this.bvi)
			{
				this.f = false;
				return;
			}
			this.W = new Eo();
			UM translator = this.W;
			Eo labelTranslator = translator as Eo;
			if (labelTranslator == null)
			{
				throw new InvalidOperationException("No LabelLayoutTranslator registered");
			}
			labelTranslator.m = this.bvj;
			labelTranslator.X = this.bvj;
			labelTranslator.a = this.bvi;
			this.f = true;
		}
		public virtual double L
		{
			get
			{
				return this.C;
			}
			set
			{
				this.C = value;
			}
		}
		public virtual double g
		{
			get
			{
				return this.bvk;
			}
			set
			{
				this.bvk = value;
			}
		}
		public virtual CKV.KNM A
		{
			get
			{
				return this.bvl;
			}
			set
			{
				this.bvl = value;
			}
		}

		private sealed class KEM : Ij
		{
			private double A = 2.0;
			private readonly CGx k;
			/// <summary>
			/// Only when the owner's bvj flag is set is the base layer info further adjusted
			/// through a CKf built over axc, using 0 and A.
			/// </summary>
			protected internal override Ij.QJ bD(Ya a)
			{
				Ij.QJ layerInfo = base.bD(a);
				if (this.k.bvj)
				{
					CKf labelInfo = new CKf(a, this.axc);
					labelInfo.V(layerInfo, 0, this.A);
				}
				return layerInfo;
			}
			internal KEM(CGx owner)
			{
				this.k = owner;
			}
		}
		private abstract class KEr : IE
		{
			protected abstract void tc(Ya node, Ys graph, CKW bounds);
			protected abstract void tQ(Ya node, Ys graph, CKW bounds);
			/// <summary>
			/// Takes the modification from the node's descriptor when that descriptor is a CKV,
			/// falling back to CKV.KNM.J otherwise. The in-edge is handled through tQ before the
			/// out-edges through tc.
			/// </summary>
			public virtual void vP(Ys graph, Ya node)
			{
				YM descriptorMap = graph.PF(Ij.awu);
				Ix descriptor = (Ix)descriptorMap.D(node);
				CKV.KNM modification = CKV.KNM.J;
				if (descriptor is CKV)
				{
					modification = ((CKV)descriptor).i;
				}
				CKW bounds = new CKW(modification.H(), graph.Pm(node));
				this.tQ(node, graph, bounds);
				this.tc(node, graph, bounds);
			}
			protected KEr()
			{
			}
		}
		private sealed class KEu : CGx.KEr
		{
			/// <summary>
			/// Every out-edge gets the same point, half of bounds.g() above the center, while tQ
			/// puts the in-edge point the same distance on the opposite side.
			/// </summary>
			protected override void tc(Ya a, Ys s, CKW bounds)
			{
				YU outEdges = a.G();
				while (outEdges.g)
				{
					YC edge = outEdges.v;
					s.N(edge, new CG(0.0, bounds.g() / 2.0));
					outEdges.e();
				}
			}
			protected override void tQ(Ya a, Ys s, CKW bounds)
			{
				YC inEdge = a.O;
				if (inEdge != null)
				{
					s.L(inEdge, new CG(0.0, -bounds.g() / 2.0));
				}
			}
		}
		private sealed class KEW : CGx.KEr
		{
			protected override void tQ(Ya a, Ys s, CKW bounds)
			{
				YC inEdge = a.O;
				if (inEdge != null)
				{
					s.L(inEdge, new CG(0.0, -bounds.g() / 2.0));
				}
			}
			/// <summary>
			/// Spreads the out-edge points evenly across bounds.k(). With node.Y = 2 and k() = 60,
			/// the step is 20, so the edges get x offsets -10 and 10.
			/// </summary>
			protected override void tc(Ya node, Ys s, CKW bounds)
			{
				int childCount = node.Y;
				double width = bounds.k();
				double step = width / (double)(childCount + 1);
				int index = 0;
				YU outEdges = node.G();
				while (outEdges.g)
				{
					YC edge = outEdges.v;
					s.N(edge, new CG(-bounds.k() / 2.0 + (double)(index + 1) * step, bounds.g() / 2.0));
					index++;
					outEdges.e();
				}
			}
		}
	}
	public class CGB : Yx
	{
		private Yt nonTreeEdgeRouter;
		private object nonTreeEdgeSelectionKey;
		public override bool Pe(Ys graph)
		{
			return true;
		}
		/// <summary>
		/// Edges marked true under key A are hidden first and recorded. aY.N then adds its edges,
		/// and Wq.R picks the spanning tree.
		/// </summary>
		public override void Pg(Ys graph)
		{
			YM nonTreeEdgeMap = graph.PF(CGB.A);
			YP hiddenEdges = new YP();
			if (nonTreeEdgeMap != null)
			{
				YU edges = graph.AP();
				while (edges.g)
				{
					if (nonTreeEdgeMap.Pk(edges.v))
					{
						graph.PP(edges.v);
						hiddenEdges.Add(edges.v);
					}
					edges.e();
				}
			}
			// aY.N adds edges that connect the graph for the spanning tree; they are removed again
			// below.
			YP reversedEdges = aY.N(graph);
			YP treeEdges = Wq.R(graph);
			YP nonTreeEdges = new YP(graph.AP());
			// nonTreeEdges starts as every current edge and is then reduced by the tree edges
			// through t.
			nonTreeEdges.t((CY)treeEdges);
			YU reversed = reversedEdges.f();
			while (reversed.g)
			{
				graph.q(reversed.v);
				reversed.e();
			}
			YU toHide = nonTreeEdges.f();
			while (toHide.g)
			{
				graph.PP(toHide.v);
				toHide.e();
			}
			// The core layouter k sees only the tree edges. Both groups of hidden edges are shown
			// again afterwards, in the reverse of the order they were hidden.
			this.k.Pg(graph);
			YU toShow = nonTreeEdges.f();
			while (toShow.g)
			{
				graph.Pt(toShow.v);
				toShow.e();
			}
			YU hidden = hiddenEdges.f();
			while (hidden.g)
			{
				graph.Pt(hidden.v);
				hidden.e();
			}
			// The marked edges are merged in, so the router receives both the marked and the
			// non-tree edges, flagged true in a temporary edge map that is released through vI.
			nonTreeEdges.m(hiddenEdges);
			YY routedEdges = graph.AO();
			YU toMark = nonTreeEdges.f();
			while (toMark.g)
			{
				routedEdges.n(toMark.v, true);
				toMark.e();
			}
			this.d(graph, routedEdges);
			graph.vI(routedEdges);
		}
		/// <summary>
		/// Nothing is routed while X is unset, and X is the only place the router is assigned. A
		/// selection key, if set, temporarily exposes h under that key and restores any provider it
		/// displaced. A StraightLineRouter instead gets h directly through SelectedEdges.
		/// </summary>
		protected virtual void d(Ys e, YY h)
		{
			if (this.nonTreeEdgeRouter != null)
			{
				YM previousProvider = null;
				if (this.nonTreeEdgeSelectionKey != null)
				{
					previousProvider = e.PF(this.nonTreeEdgeSelectionKey);
					((zaldaNia.jalsaTro.Algorithms.Graph)e).L(this.nonTreeEdgeSelectionKey, h);
				}
				if (this.nonTreeEdgeRouter is CGB.StraightLineRouter)
				{
					((CGB.StraightLineRouter)this.nonTreeEdgeRouter).SelectedEdges = h;
				}
				this.nonTreeEdgeRouter.Pg(e);
				e.vq(this.nonTreeEdgeSelectionKey);
				if (previousProvider != null)
				{
					((zaldaNia.jalsaTro.Algorithms.Graph)e).L(this.nonTreeEdgeSelectionKey, previousProvider);
				}
			}
		}
		public virtual Yt X
		{
			get
			{
				return this.nonTreeEdgeRouter;
			}
			set
			{
				this.nonTreeEdgeRouter = value;
			}
		}
		public virtual object I
		{
			get
			{
				return this.nonTreeEdgeSelectionKey;
			}
			set
			{
				this.nonTreeEdgeSelectionKey = value;
			}
		}
		/// <summary>
		/// Creates a router bound to this stage but does not install it; it must still be assigned
		/// through X.
		/// </summary>
		public virtual Yt E()
		{
			return new CGB.StraightLineRouter(this);
		}
		public static readonly object A = "TreeReductionStage#NON_TREE_EDGES_DPKEY";
		internal sealed class StraightLineRouter : Yt
		{
			internal YM SelectedEdges;
			private readonly CGB owner;
			public bool Pe(Ys graph)
			{
				return true;
			}
			/// <summary>
			/// Only edges marked in SelectedEdges are passed to KR.G. With no selection map,
			/// nothing changes.
			/// </summary>
			public void Pg(Ys graph)
			{
				if (this.SelectedEdges != null)
				{
					YU edges = graph.AP();
					while (edges.g)
					{
						if (this.SelectedEdges.Pk(edges.v))
						{
							KR.G(graph, edges.v);
						}
						edges.e();
					}
				}
			}
			internal StraightLineRouter(CGB stage)
			{
				this.owner = stage;
			}
		}
	}
	public class CGt : Yt
	{
		private Yq transforms;
		public CGt()
		{
			this.transforms = new YE();
		}
		public virtual void V(CG center, double innerRadius, double outerRadius, double factor)
		{
			this.transforms.Add(new CGt.RadialTransform(center, innerRadius, outerRadius, factor));
		}
		public virtual void h(CG center, double innerRadius, double outerRadius, double yScale, double factor)
		{
			this.transforms.Add(new CGt.AxisTransform(center, innerRadius, outerRadius, yScale, factor));
		}
		public virtual bool Pe(Ys a)
		{
			return true;
		}
		/// <summary>
		/// Each node's coordinates pass through every added transform in insertion order, and each
		/// transform sees the previous one's output.
		/// </summary>
		public virtual void Pg(Ys a)
		{
			Ka.Cl point = new Ka.Cl();
			YK nodes = a.z();
			while (nodes.g)
			{
				point.s = a.R(nodes.u);
				point.d = a.E(nodes.u);
				for (int i = 0; i < this.transforms.o; i++)
				{
					CGt.KEY transform = (CGt.KEY)this.transforms.F(i);
					transform.ns(point);
				}
				a.T(nodes.u, point.s, point.d);
				nodes.e();
			}
		}
		public static void y(Ys p, double centerX, double centerY, double innerRadius, double outerRadius, double factor)
		{
			CGt.V(p, new CGt.RadialTransform(new CG(centerX, centerY), innerRadius, outerRadius, factor));
		}
		public static void l(Ys p, double centerX, double centerY, double innerRadius, double outerRadius, double yScale, double factor)
		{
			CGt.V(p, new CGt.AxisTransform(new CG(centerX, centerY), innerRadius, outerRadius, yScale, factor));
		}
		/// <summary>
		/// Applies a single transform to every node immediately, without keeping it in any
		/// transform list.
		/// </summary>
		public static void V(Ys p, CGt.KEY I)
		{
			Ka.Cl point = new Ka.Cl();
			YK nodes = p.z();
			while (nodes.g)
			{
				point.s = p.R(nodes.u);
				point.d = p.E(nodes.u);
				I.ns(point);
				p.T(nodes.u, point.s, point.d);
				nodes.e();
			}
		}
		private sealed class RadialTransform : CGt.KEY
		{
			private CG center;
			private double innerRadius;
			private double outerRadius;
			private double factor;
			private double falloff;
			private double offset;
			private double yScale;
			public RadialTransform(CG point, double innerRadius, double outerRadius, double factor) : this(point, innerRadius, outerRadius, 1.0, factor)
			{
			}
			public RadialTransform(CG point, double innerRadius, double outerRadius, double yScale, double factor)
			{
				this.center = point;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.factor = factor;
				this.yScale = yScale;
				// falloff and offset make the three ranges join smoothly: the slope is factor at
				// innerRadius and 1 at outerRadius. For example, factor 3, inner 10 and outer 20
				// give falloff 0.1 and offset 50.
				this.falloff = (factor - 1.0) / (2.0 * (outerRadius - innerRadius));
				this.offset = factor * outerRadius - this.falloff * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}
			public void ns(Ka.Cl point)
			{
				double dx = point.s - this.center.ar;
				double dy = (point.d - this.center.at) / this.yScale;
				// The y offset is divided by yScale before the distance is taken and multiplied
				// back when the point is written, so scaling acts on the normalized offset.
				double distance = zY.W(dx * dx + dy * dy, 1007, 945);
				if (distance == 0.0)
				{
					// A point exactly at the center is left unchanged, which also avoids dividing
					// by zero below.
					return;
				}
				double scaled;
				if (distance < this.innerRadius)
				{
					scaled = distance * this.factor;
				}
				else
				{
					if (distance < this.outerRadius)
					{
						// With factor 3, inner 10 and outer 20: distance 5 maps to 15, 15 maps to
						// 45-2.5 = 42.5, 20 maps to 50, and 30 maps to 50+10 = 60.
						scaled = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.falloff;
					}
					else
					{
						scaled = this.offset + distance - this.outerRadius;
					}
				}
				point.s = this.center.ar + dx * scaled / distance;
				point.d = this.center.at + this.yScale * dy * scaled / distance;
			}
		}
		private sealed class AxisTransform : CGt.KEY
		{
			private CG center;
			private double yScale;
			private double innerRadius;
			private double outerRadius;
			private double factor;
			private double falloff;
			private double offset;
			public AxisTransform(CG center, double innerRadius, double outerRadius, double yScale, double factor)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.yScale = yScale;
				this.factor = factor;
				this.falloff = (factor - 1.0) / (2.0 * (outerRadius - innerRadius));
				this.offset = factor * outerRadius - this.falloff * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}
			public void ns(Ka.Cl point)
			{
				double dx = point.s - this.center.ar;
				double dy = point.d - this.center.at;
				// Applies the same piecewise scaling as RadialTransform, but to x and y
				// separately. Each axis distance is derived from its own offset through PK.ri.M,
				// and the sign of the offset decides which side of the center the result lands on.
				double distance = PK.ri.M(dx, 946, 'ύ');
				if (distance == 0.0)
				{
					return;
				}
				double scaledX;
				Ka.Cl xTarget;
				double centerX;
				double shift;
				if (distance < this.innerRadius)
				{
					scaledX = distance * this.factor;
					xTarget = point;
					centerX = this.center.ar;
					if (dx > 0.0)
					{
						shift = scaledX;
					}
					else
					{
						shift = -scaledX;
					}
				}
				else
				{
					if (distance < this.outerRadius)
					{
						scaledX = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.falloff;
					}
					else
					{
						scaledX = this.offset + distance - this.outerRadius;
					}
					xTarget = point;
					centerX = this.center.ar;
					if (dx > 0.0)
					{
						shift = scaledX;
					}
					else
					{
						shift = -scaledX;
					}
				}
				xTarget.s = centerX + shift;
				// The y distance is multiplied by yScale before scaling, and the resulting shift
				// is divided by it again when written back.
				distance = PK.ri.M(dy, 143, 'ð') * (double)this.yScale;
				double scaledY;
				Ka.Cl yTarget;
				double centerY;
				if (distance < this.innerRadius)
				{
					scaledY = distance * this.factor;
					yTarget = point;
					centerY = this.center.at;
					if (dy > 0.0)
					{
						shift = scaledY;
					}
					else
					{
						shift = -scaledY;
					}
				}
				else
				{
					if (distance < this.outerRadius)
					{
						scaledY = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.falloff;
					}
					else
					{
						scaledY = this.offset + distance - this.outerRadius;
					}
					yTarget = point;
					centerY = this.center.at;
					if (dy > 0.0)
					{
						shift = scaledY;
					}
					else
					{
						shift = -scaledY;
					}
				}
				yTarget.d = centerY + shift / this.yScale;
			}
		}
		/// <summary>
		/// Implementations change the given point in place rather than returning a new one.
		/// </summary>
		public interface KEY
		{
			void ns(Ka.Cl point);
		}
	}
	public enum CGC : sbyte
	{
		W,
		V,
		R,
		a,
		X,
		k,
		s,
		j
	}
	public enum CGH
	{
		U,
		y,
		h
	}
	public enum CGK : sbyte
	{
		Q = 1
	}
	public enum CGM : sbyte
	{
		D,
		A,
		N = 2,
		Q = 3
	}
	public enum CGU : sbyte
	{
		d,
		u = 1
	}
	/// <summary>
	/// Each member is a distinct power of two, so the values occupy separate bits.
	/// </summary>
	public enum CGW : sbyte
	{
		v = 1,
		n = 2,
		R = 4,
		d = 8
	}
	public enum CGY : sbyte
	{
		o = 1,
		a = 2,
		w = 3,
		y = 4
	}
	public enum CGf
	{
		H = 0,
		E = 1
	}
	/// <summary>
	/// x has value 1, which is the value T compares against the bvf field that M stores.
	/// </summary>
	public enum CGq
	{
		Q,
		x
	}
}

namespace H
{
	public interface CKI
	{
		void bQ(Ya node, object value);
		void by(Ya node, object value);
		Ya sr();
		Ya J
		{
			get;
		}
		void sW();
		bool nt(Ya node);
		object nv(Ya node);
		bool K
		{
			get;
		}
		int bk();
	}
	public enum CKq : sbyte
	{
		v,
		S = 3,
		/// <summary>
		/// F takes the value 4 because it follows S = 3.
		/// </summary>
		F
	}
	public enum CKs : sbyte
	{
		h = 1,
		e = 4,
		X = 3,
		D = 2
	}
}

namespace H
{
	internal interface CCE
	{
		void Oe(YC edge, YC [] edges);
		void Og(YC [] edges, YC edge);
		void PW(YC edge, CMK [] first, CMK [] second);
		void PZ(YC edge, CMK [] first, CMK [] second);
	}
	internal interface CCH
	{
		[System.Runtime.CompilerServices.SpecialName]
		object ih();
	}
	internal interface CCR
	{
		YC lJ(YC edge);
	}
	internal interface CCV
	{
		void gs(CME value);
	}
	internal interface CCo
	{
		void gb(CCU value);
	}
	internal interface CCz : Co
	{
		void gF(YC [] edges);
	}
}

namespace H
{
	internal interface CMC
	{
		int k(zaldaNia.jalsaTro.Algorithms.Graph graph, Ya source, Ya target, YY map1, YY map2, int count, YE list1, YE list2, YY map3, YY map4);
	}
	internal interface CMH
	{
		[System.Runtime.CompilerServices.SpecialName]
		CMH es();
		[System.Runtime.CompilerServices.SpecialName]
		Co eq();
		[System.Runtime.CompilerServices.SpecialName]
		bool eu();
		[System.Runtime.CompilerServices.SpecialName]
		bool et();
		[System.Runtime.CompilerServices.SpecialName]
		int er();
	}
	internal interface CMU : YM
	{
		void sc(CMK key, object value);
		void sQ(CMK key, bool value);
		void sy(CMK key, double value);
		void sm(CMK key, int value);
	}
	internal interface CMV : Co
	{
		[System.Runtime.CompilerServices.SpecialName]
		CMK f5();
	}
	internal interface CMf
	{
		void es(CMH value);
	}
	internal interface CMo
	{
		[System.Runtime.CompilerServices.SpecialName]
		CMH ex();
	}
}

namespace H
{
	internal interface CUW : to
	{
		[System.Runtime.CompilerServices.SpecialName]
		void g6(CUY value);
	}
	internal interface CUf : CCo
	{
		[System.Runtime.CompilerServices.SpecialName]
		YU en();
		[System.Runtime.CompilerServices.SpecialName]
		void eo(CUY value);
		[System.Runtime.CompilerServices.SpecialName]
		void ep(YY map);
		[System.Runtime.CompilerServices.SpecialName]
		Ya h2();
		[System.Runtime.CompilerServices.SpecialName]
		Ya h1();
	}
}

namespace H
{
	internal interface CVx
	{
		bool gr(zaldaNia.jalsaTro.Algorithms.Graph graph);
		bool gm(CCU value);
	}
}

namespace H
{
	internal interface CYs
	{
		[System.Runtime.CompilerServices.SpecialName]
		void dy(zE graph);
		[System.Runtime.CompilerServices.SpecialName]
		bool dx();
		[System.Runtime.CompilerServices.SpecialName]
		double d3();
		[System.Runtime.CompilerServices.SpecialName]
		int d4();
		bool sl();
		void su();
		bool gn(Ya node);
		bool gJ(Ya node);
		int gA(Ya node);
		int gc(Ya node);
		int gQ(Ya node);
		int gy(Ya node);
	}
}
