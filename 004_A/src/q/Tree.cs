/*
 * Lays out graphs as trees and moves node positions. btJ first decides whether the graph counts as
 * a tree, optionally after reducing it. It then lays it out either through a brP placer followed
 * by a ua stage, or through its own TreeLayouter subclass, which reads per-node data maps that btJ
 * registers beforehand and removes afterwards. btG hides marked and non-tree edges, runs its core
 * layout G on what is left, brings those edges back and can pass them to a separate router through
 * an edge map. btC pushes every node's coordinates through a chain of radial or per-axis
 * distortion transforms; the interfaces and enums at the end are plain declarations.
 */
using System;
using System.Collections;

namespace q
{
	public partial class btJ : Pl
	{
		private IComparer m_treeNodeComparer;
		private int m_labelTranslatorMode;
		private int m_compaction;
		private bool m_reduce;
		private double m_childSpace;
		private double m_pureSubtreeSeparation;
		private bool m_parallelEdges;
		private bool m_portLabels;
		private double m_bus;
		private double m_subtreeSeparation;
		private brb.CST m_stc;

		/// <summary>
		/// The reduction stage exists only when m_reduce is set and vM.QI accepts the graph. Each
		/// node for which reducer.V returns true is handed to the stage before NE.M decides the
		/// result. reductionStage.x() is then called whatever that result was, so the check leaves
		/// the same work done on success and on failure.
		/// </summary>
		public override bool NL(PE a)
		{
			Pu reductionStage = null;
			if (this.m_reduce && vM.QI(a))
			{
				reductionStage = new Pu(a);
				vM reducer = new vM(a);
				for (Pr nodeIt = a.Ej(); nodeIt.x; nodeIt.X())
				{
					PN node = nodeIt.T;
					if (reducer.V(node))
					{
						reductionStage.Nv(node);
					}
				}
			}
			bool result = NE.M(a);
			if (reductionStage != null)
				reductionStage.x();
			return result;
		}

		virtual public bool y
		{
			get
			{
				return this.m_reduce;
			}
		}

		/// <summary>
		/// Chooses between the two layout paths only after NL accepts the graph; a graph NL rejects
		/// raises InvalidGraphStructureException and nothing is laid out.
		/// </summary>
		public override void Nc(PE a)
		{
			if (this.NL(a))
			{
				if (this.RequiresTreeLayouter(a))
				{
					this.LayoutTree(a);
				}
				else
				{
					this.LayoutWithPlacer(a);
					new ua().NX(a);
				}
			}
			else
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
		}

		/// <summary>
		/// Any value of m_stc other than brb.CST.n always takes the TreeLayouter path. For
		/// brb.CST.n, the checks run in order: any of the three flags gives true, then a subtree
		/// separation other than exactly 0.5 gives true. Only after those does the compaction test
		/// run. Example: no flags, separation 0.5, compaction 1 and bus exactly 0.3 returns false,
		/// so the brP placer is used; compaction 0 with the same values also returns false. The
		/// comparisons are exact double equality.
		/// </summary>
		private bool RequiresTreeLayouter(PE a)
		{
			if (this.m_stc == brb.CST.n)
			{
				if (this.m_parallelEdges || this.m_portLabels || this.HasMarkedNodes(a))
				{
					return true;
				}
				if (this.m_subtreeSeparation != 0.5)
				{
					return true;
				}
				if (this.m_compaction != 1)
				{
					return false;
				}
				return !(this.m_bus == 0.3);
			}
			return true;
		}

		/// <summary>
		/// Uses the same gate as the reduction in NL, so marks are looked at only when reduction
		/// could take place. Returns on the first node the Ph.H provider reports as marked.
		/// </summary>
		private bool HasMarkedNodes(PE a)
		{
			if (this.m_reduce && vM.QI(a))
			{
				Pk marks = a.No(Ph.H);
				for (Pr nodeIt = a.Ej(); nodeIt.x; nodeIt.X())
				{
					if (marks.Z(nodeIt.T))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Forwards the comparer, compaction and label translator mode (both as int), pure subtree
		/// separation and child space. The overloads of a and b are chosen by argument type, so the
		/// casts decide which setter receives each value.
		/// </summary>
		private void LayoutWithPlacer(PE a)
		{
			brP placer = new brP();
			placer.a(this.x);
			placer.b((int) this.D);
			placer.b(this.k);
			placer.a(this.F);
			placer.a((int) this.w);
			placer.Nc(a);
		}

		/// <summary>
		/// Three node maps are created and registered under Gh.awl, Gh.H and Gh.Q before the layout
		/// runs, because TreeLayouter and the label translators read them from the graph. After the
		/// layout each map is released with Nh and its key is removed with NA, so no provider is
		/// left behind.
		/// </summary>
		private void LayoutTree(PE a)
		{
			Pt adapterMap = a.ER();
			a.n(Gh.awl, adapterMap);
			Pt comparerMap = a.ER();
			a.n(Gh.H, comparerMap);
			Pt translatorMap = a.ER();
			a.n(Gh.Q, translatorMap);
			btf adapter = new btf(this.m_stc, (object) this.m_stc);
			adapter.v = this.m_pureSubtreeSeparation;
			((brb) adapter).I = this.m_childSpace;
			adapter.S = (btr) this.m_compaction;
			adapter.C = this.m_bus;
			adapter.T = this.m_subtreeSeparation;
			// adapter.I is true when either port labels or parallel edges are on.
			adapter.I = this.m_portLabels ? true : this.m_parallelEdges;
			Ga translator = null;
			// Mode 1 selects BothEndsTranslator and mode 2 selects Cvu. Any other mode leaves
			// translator null, and that null is what every node receives in translatorMap.
			switch (this.m_labelTranslatorMode)
			{
				case 1:
					translator = new BothEndsTranslator();
					break;
				
				case 2:
					translator = new Cvu();
					break;
			}
			for (Pr nodeIt = a.Ej(); nodeIt.x; nodeIt.X())
			{
				PN node = nodeIt.T;
				adapterMap.j(node, adapter);
				comparerMap.j(node, this.m_treeNodeComparer);
				translatorMap.j(node, translator);
			}
			// The layouter keeps this instance so that its overrides can read m_portLabels while
			// the layout runs.
			TreeLayouter layouter = new TreeLayouter(this);
			layouter.D = this.m_portLabels;
			layouter.g = this.m_parallelEdges;
			layouter.p = this.m_reduce;
			layouter.Nc(a);
			a.Nh(adapterMap);
			a.Nh(comparerMap);
			a.Nh(translatorMap);
			a.NA(Gh.awl);
			a.NA(Gh.H);
			a.NA(Gh.Q);
		}

		virtual public System.Collections.IComparer x
		{
			get
			{
				return this.m_treeNodeComparer;
			}
			set
			{
				this.m_treeNodeComparer = value;
			}
		}

		/// <summary>
		/// The enum value is stored as an int and cast back, so the getter returns whatever int was
		/// last stored.
		/// </summary>
		virtual public btt w
		{
			get
			{
				return (btt) this.m_labelTranslatorMode;
			}
			set
			{
				this.m_labelTranslatorMode = (int) value;
			}
		}

		virtual public btN D
		{
			get
			{
				return (btN) this.m_compaction;
			}
			set
			{
				this.m_compaction = (int) value;
			}
		}

		virtual public double F
		{
			get
			{
				return this.m_childSpace;
			}
			set
			{
				this.m_childSpace = value;
			}
		}

		virtual public double k
		{
			get
			{
				return this.m_pureSubtreeSeparation;
			}
			set
			{
				this.m_pureSubtreeSeparation = value;
			}
		}

		/// <summary>
		/// Setting this re-runs UpdateReduction, so the label translator and the n flag always
		/// follow the latest pair of flag values.
		/// </summary>
		virtual public bool B
		{
			get
			{
				return this.m_parallelEdges;
			}
			set
			{
				this.m_parallelEdges = value;
				this.UpdateReduction();
			}
		}

		virtual public bool g
		{
			get
			{
				return this.m_portLabels;
			}
			set
			{
				this.m_portLabels = value;
				this.UpdateReduction();
			}
		}

		private void UpdateReduction()
		{
			if (this.m_portLabels || this.m_parallelEdges)
			{
				this.I = new JO();
				vk jo = this.I;
				if (jo is JO)
				{
					((JO) jo).P = this.m_portLabels;
					((JO) jo).v = this.m_portLabels;
					((JO) jo).r = this.m_parallelEdges;
				}
				else
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				this.n = true;
			}
			else
			{
				this.n = false;
			}
		}

		virtual public double c
		{
			get
			{
				return this.m_bus;
			}
			set
			{
				this.m_bus = value;
			}
		}

		virtual public double q
		{
			get
			{
				return this.m_subtreeSeparation;
			}
			set
			{
				this.m_subtreeSeparation = value;
			}
		}

		virtual public brb.CST S
		{
			get
			{
				return this.m_stc;
			}
			set
			{
				this.m_stc = value;
			}
		}

		private sealed class TreeLayouter : Gh
		{
			private readonly btJ m_owner;

			/// <summary>
			/// Takes the base result and, only when port labels are on, lets a brr placer adjust it
			/// using an offset of 0 and m_portOffset (2).
			/// </summary>
			protected internal override Gh.TP Kp(PN node)
			{
				Gh.TP tp = base.Kp(node);
				if (this.m_owner.m_portLabels)
				{
					brr placer = new brr(node, awu);
					placer.H(tp, 0, this.m_portOffset);
				}
				return tp;
			}

			/// <summary>
			/// With port labels on, base.D is cleared for the duration of base.Kt and then set to
			/// true, whatever value it had before the call.
			/// </summary>
			protected override Gh.TP Kt(PN node)
			{
				if (this.m_owner.m_portLabels)
				{
					base.D = false;
					Gh.TP tp = base.Kt(node);
					base.D = true;
					return tp;
				}
				else
				{
					return base.Kt(node);
				}
			}

			private double m_portOffset = 2d;

			internal TreeLayouter(btJ owner)
			{
				this.m_owner = owner;
			}
		}

		private abstract class LabelTranslator : Ga
		{
			protected abstract void Ga(PN node, PE graph, brW savings);

			protected abstract void GQ(PN node, PE graph, brW savings);

			/// <summary>
			/// Reads the node's adapter back from the Gh.awl map that LayoutTree registered.
			/// Routing defaults to brb.CST.n unless that adapter is a brb. The savings object is
			/// built from the routing and graph.NB(node), and GQ runs before Ga with the same
			/// savings.
			/// </summary>
			public virtual void DN(PE graph, PN node)
			{
				Pk adapterDp = graph.No(Gh.awl);
				GZ adapter = (GZ) adapterDp.p(node);

				brb.CST routing = brb.CST.n;
				if (adapter is brb)
				{
					routing = ((brb) adapter).Q;
				}

				brW savings = new brW(routing.V(), graph.NB(node));
				this.GQ(node, graph, savings);
				this.Ga(node, graph, savings);
			}
		}

		private sealed class BothEndsTranslator : btJ.LabelTranslator
		{
			/// <summary>
			/// Each incoming edge from node.CB() is given bG(0, g/2). Example: savings.g() of 10
			/// gives every incoming edge (0, 5).
			/// </summary>
			protected override void Ga(PN node, PE graph, brW savings)
			{
				Py inEdgeIt = node.CB();

				while (inEdgeIt.x)
				{
					PP inEdge = inEdgeIt.M;
					graph.r(inEdge, new bG(0, savings.g()/2));
					inEdgeIt.X();
				}
			}

			/// <summary>
			/// Only the single edge from node.v is changed, and only when it is not null. With
			/// savings.g() of 10 it receives (0, -5), the mirror of the incoming edges.
			/// </summary>
			protected override void GQ(PN node, PE graph, brW savings)
			{
				PP outEdge = node.v;
				if (outEdge != null)
				{
					graph.H(outEdge, new bG(0, -savings.g()/2));
				}
			}
		}

		private sealed partial class Cvu : btJ.LabelTranslator
		{
			/// <summary>
			/// Applies the same outgoing-edge shift as BothEndsTranslator: half of savings.g(),
			/// negated, on node.v when present.
			/// </summary>
			protected override void GQ(PN node, PE graph, brW savings)
			{
				PP outEdge = node.v;
				if (outEdge != null)
				{
					graph.H(outEdge, new bG(0, -savings.g()/2));
				}
			}
		}
	}

	public class btG : PS
	{
		/// <summary>
		/// Key of the edge data provider whose marked edges btG.NX hides before the tree is
		/// computed and treats as non-tree edges afterwards.
		/// </summary>
		public static readonly object I = "TreeReductionStage#NON_TREE_EDGES_DPKEY";

		internal sealed class NonTreeEdgeStage : Pa
		{
			internal Pk NonTreeEdges;

			private readonly btG m_owner;

			public bool Nh(PE a)
			{
				return true;
			}

			/// <summary>
			/// Does nothing unless q has set NonTreeEdges; otherwise calls rx.n for every edge in
			/// the graph that the map marks.
			/// </summary>
			public void NX(PE a)
			{
				if (this.NonTreeEdges != null)
				{
					for (Py edgeIt = a.EN(); edgeIt.x; edgeIt.X())
					{
						if (this.NonTreeEdges.Z(edgeIt.M))
						{
							rx.n(a, edgeIt.M);
						}
					}
				}
			}

			internal NonTreeEdgeStage(btG owner)
			{
				this.m_owner = owner;
			}
		}

		private Pa m_edgeRouter;
		private object m_edgeDpKey;

		public override bool Nh(PE a)
		{
			return true;
		}

		/// <summary>
		/// Order matters here. Marked edges are hidden first, so a.EN() no longer lists them when
		/// the non-tree set is built, and they are joined to it later with s. The non-tree set is
		/// the current edges minus those Ml.C returns. Non-tree edges stay hidden only while the
		/// core layout G runs, then both groups are unhidden before the router sees them.
		/// </summary>
		public override void NX(PE a)
		{
			Pk markedEdgeDp = a.No(I);
			PM markedEdges = new PM();

			if (markedEdgeDp != null)
			{
				for (Py markedEdgeIt = a.EN(); markedEdgeIt.x; markedEdgeIt.X())
				{
					if (markedEdgeDp.Z(markedEdgeIt.M))
					{
						a.NU(markedEdgeIt.M);
						markedEdges.Add(markedEdgeIt.M);
					}
				}
			}

			PM removedEdges = tS.S(a);
			PM treeEdges = Ml.C(a);
			PM nonTreeEdges = new PM(a.EN());
			nonTreeEdges.G((bW) treeEdges);

			for (Py removedEdgeIt = removedEdges.r(); removedEdgeIt.x; removedEdgeIt.X())
			{
				a.M(removedEdgeIt.M);
			}

			// hide the non tree edges
			for (Py nonTreeEdgeIt = nonTreeEdges.r(); nonTreeEdgeIt.x; nonTreeEdgeIt.X())
			{
				a.NU(nonTreeEdgeIt.M);
			}

			// layout the spanning tree
			this.G.NX(a);

			for (Py nonTreeEdgeIt = nonTreeEdges.r(); nonTreeEdgeIt.x; nonTreeEdgeIt.X())
			{
				a.NN(nonTreeEdgeIt.M);
			}

			for (Py markedEdgeIt = markedEdges.r(); markedEdgeIt.x; markedEdgeIt.X())
			{
				a.NN(markedEdgeIt.M);
			}

			nonTreeEdges.s(markedEdges);

			// The map marks every non-tree and marked edge true for the router and is released
			// with NF once q returns.
			Pv nonTreeEdgeMap = a.Ew();
			for (Py nonTreeEdgeIt = nonTreeEdges.r(); nonTreeEdgeIt.x; nonTreeEdgeIt.X())
			{
				nonTreeEdgeMap.v(nonTreeEdgeIt.M, true);
			}

			this.q(a, nonTreeEdgeMap);

			a.NF(nonTreeEdgeMap);
		}

		/// <summary>
		/// Does nothing without a router. If an edge key is set, any provider already under it is
		/// saved, replaced by b for the routing call and put back afterwards. A NonTreeEdgeStage
		/// router also receives b directly, so it works without a key.
		/// </summary>
		protected virtual void q(PE a, Pv b)
		{
			if (this.m_edgeRouter == null)
			{
				return;
			}

			Pk previousEdges = null;
			if (this.m_edgeDpKey != null)
			{
				// backup the registered provider
				previousEdges = a.No(this.m_edgeDpKey);
				// and place the current
				a.n(this.m_edgeDpKey, b);
			}
			if (this.m_edgeRouter is NonTreeEdgeStage)
			{
				((NonTreeEdgeStage) this.m_edgeRouter).NonTreeEdges = b;
			}
			this.m_edgeRouter.NX(a);
			a.NA(this.m_edgeDpKey);
			if (previousEdges != null)
			{
				a.n(this.m_edgeDpKey, previousEdges);
			}
		}

		virtual public Pa C
		{
			get
			{
				return this.m_edgeRouter;
			}
			set
			{
				this.m_edgeRouter = value;
			}
		}

		virtual public object L
		{
			get
			{
				return this.m_edgeDpKey;
			}
			set
			{
				this.m_edgeDpKey = value;
			}
		}

		/// <summary>
		/// Returns a router bound to this instance; it is not assigned to C here.
		/// </summary>
		virtual public Pa S()
		{
			return new NonTreeEdgeStage(this);
		}
	}

	public class btC : Pa
	{
		private PJ m_transforms;

		public btC()
		{
			this.m_transforms = new PG();
		}

		public virtual void g(bG a, double b, double c, double d)
		{
			this.m_transforms.Add(new RadialDistortion(a, b, c, d));
		}

		public virtual void P(bG a, double b, double c, double d, double e)
		{
			this.m_transforms.Add(new AxisDistortion(a, b, c, d, e));
		}

		public virtual bool Nh(PE a)
		{
			return true;
		}

		/// <summary>
		/// For each node, the position read through C and S passes through every stored transform
		/// in the order they were added, and U writes the final point back. An empty list leaves
		/// positions as they are.
		/// </summary>
		public virtual void NX(PE a)
		{
			Wl.MP point = new Wl.MP();
			for (Pr nodeIt = a.Ej(); nodeIt.x; nodeIt.X())
			{
				point.I = a.C(nodeIt.T);
				point.Q = a.S(nodeIt.T);
				int i = 0;
				while (i < this.m_transforms.r)
				{
					Cvz transform = (Cvz) this.m_transforms.L(i);
					transform.vo(point);
					i++;
				}
				a.U(nodeIt.T, point.I, point.Q);
			}
		}

		/// <summary>
		/// Builds one radial distortion around (b, c) and applies it to all nodes once through g,
		/// without storing it.
		/// </summary>
		public static void V(PE a, double b, double c, double d, double e, double f)
		{
			g(a, (Cvz) new RadialDistortion(new bG(b, c), d, e, f));
		}

		public static void V(PE a, double b, double c, double d, double e, double f, double h)
		{
			g(a, (Cvz) new AxisDistortion(new bG(b, c), d, e, f, h));
		}

		public static void g(PE a, Cvz b)
		{
			Wl.MP point = new Wl.MP();
			for (Pr nodeIt = a.Ej(); nodeIt.x; nodeIt.X())
			{
				point.I = a.C(nodeIt.T);
				point.Q = a.S(nodeIt.T);
				b.vo(point);
				a.U(nodeIt.T, point.I, point.Q);
			}
		}

		private sealed class RadialDistortion : Cvz
		{
			private bG m_center;

			private double m_innerRadius;

			private double m_outerRadius;

			private double m_scale;

			private double m_curvature;

			private double m_offset;

			private double m_stretch;

			public RadialDistortion(bG source, double corRadius, double nodeRadius, double nodeRadiusScale) : this(source, corRadius, nodeRadius, 1.0, nodeRadiusScale)
			{
			}

			/// <summary>
			/// Curvature is (s-1)/(2(R-r)) and offset is s*R - curvature*(R-r)^2, which requires R
			/// different from r. Example: r=10, R=20, s=2 gives curvature 0.05 and offset 35, so
			/// the middle and outer pieces meet at d=20 with equal value and slope 1.
			/// </summary>
			public RadialDistortion(bG source, double corRadius, double nodeRadius, double corridorLength, double nodeRadiusScale)
			{
				this.m_center = source;
				this.m_innerRadius = corRadius;
				this.m_outerRadius = nodeRadius;
				this.m_scale = nodeRadiusScale;
				this.m_stretch = corridorLength;
				this.m_curvature = (nodeRadiusScale - 1.0)/(2.0*(nodeRadius - corRadius));
				this.m_offset = nodeRadiusScale*nodeRadius - this.m_curvature*(nodeRadius - corRadius)*(nodeRadius - corRadius);
			}

			/// <summary>
			/// The vertical offset is divided by m_stretch before measuring and multiplied back
			/// when writing. A node exactly at the center is left unmoved, which avoids dividing by
			/// zero. The point is moved along its ray from the center by dy2/d. Example with r=10,
			/// R=20, s=2: d=5 gives 10, d=15 gives 30 - 25*0.05 = 28.75, and d=25 gives 35 + 5 =
			/// 40.
			/// </summary>
			public void vo(Wl.MP a)
			{
				double dx = a.I - this.m_center.S;
				double dy = (a.Q - this.m_center.C)/this.m_stretch;
				double dy2;
				double d = iJ.u(dx*dx + dy*dy, '`', 62);
				if (d == 0.0)
				{
					return;
				}
				else if (d < this.m_innerRadius)
				{
					dy2 = d*this.m_scale;
				}
				else if (d < this.m_outerRadius)
				{
					dy2 = d*this.m_scale - (d - this.m_innerRadius)*(d - this.m_innerRadius)*this.m_curvature;
				}
				else
				{
					dy2 = this.m_offset + d - this.m_outerRadius;
				}
				a.I = this.m_center.S + dx*dy2/d;
				a.Q = this.m_center.C + this.m_stretch*dy*dy2/d;
			}
		}

		private sealed class AxisDistortion : Cvz
		{
			private bG m_center;

			private double m_verticalScale;

			private double m_innerRadius;

			private double m_outerRadius;

			private double m_scale;

			private double m_curvature;

			private double m_offset;

			/// <summary>
			/// Uses the same curvature and offset formulas as RadialDistortion, with
			/// nearSourceRadius as the inner radius and nearCorridorRadius as the outer one. They
			/// must differ to avoid a division by zero.
			/// </summary>
			public AxisDistortion(bG source, double nearSourceRadius, double nearCorridorRadius, double corridorXScale, double nearCorridorRadiusScale)
			{
				this.m_center = source;
				this.m_innerRadius = nearSourceRadius;
				this.m_outerRadius = nearCorridorRadius;
				this.m_verticalScale = corridorXScale;
				this.m_scale = nearCorridorRadiusScale;
				this.m_curvature = (nearCorridorRadiusScale - 1.0)/(2.0*(nearCorridorRadius - nearSourceRadius));
				this.m_offset = nearCorridorRadiusScale*nearCorridorRadius - this.m_curvature*(nearCorridorRadius - nearSourceRadius)*(nearCorridorRadius - nearSourceRadius);
			}

			/// <summary>
			/// Each axis is distorted on its own, using the same piecewise curve as the radial
			/// case. Only the vertical distance is multiplied by m_verticalScale before the curve
			/// is applied, and the result is divided by it again.
			/// </summary>
			public void vo(Wl.MP a)
			{
				double dx = a.I - this.m_center.S;
				double dy = a.Q - this.m_center.C;
				double dy2;
				double d = bbW.p(dx, 162, 162);
				// Only a point exactly at the center is skipped; a point on one axis is still
				// moved along both.
				if (d == 0.0 && dy == 0.0)
				{
					return;
				}
				else if (d < this.m_innerRadius)
				{
					dy2 = d*this.m_scale;
				}
				else if (d < this.m_outerRadius)
				{
					dy2 = d*this.m_scale - (d - this.m_innerRadius)*(d - this.m_innerRadius)*this.m_curvature;
				}
				else
				{
					dy2 = this.m_offset + d - this.m_outerRadius;
				}
				// The distorted distance is placed on the side of the center given by the sign of
				// dx, so points keep their side of the vertical axis.
				a.I = this.m_center.S + ((dx > 0 ? dy2 : - dy2));

				d = bbW.p(dy, 236, 236)*this.m_verticalScale;
				if (d < this.m_innerRadius)
				{
					dy2 = d*this.m_scale;
				}
				else if (d < this.m_outerRadius)
				{
					dy2 = d*this.m_scale - (d - this.m_innerRadius)*(d - this.m_innerRadius)*this.m_curvature;
				}
				else
				{
					dy2 = this.m_offset + d - this.m_outerRadius;
				}
				a.Q = this.m_center.C + ((dy > 0 ? dy2 : - dy2))/this.m_verticalScale;
			}
		}

		public interface Cvz
		{
			void vo(Wl.MP p0);
		}
	}

	internal interface bDC
	{
		[System.Runtime.CompilerServices.SpecialName]
		double bx();

		[System.Runtime.CompilerServices.SpecialName]
		double by();

		[System.Runtime.CompilerServices.SpecialName]
		xy bz();

		[System.Runtime.CompilerServices.SpecialName]
		xy b0();
	}

	internal interface bDJ
	{
		xy fL(PN p0);

		bDC fc(PP p0);

		int DG();

		[System.Runtime.CompilerServices.SpecialName]
		double ip();

		[System.Runtime.CompilerServices.SpecialName]
		double iq();

		[System.Runtime.CompilerServices.SpecialName]
		double ir();

		[System.Runtime.CompilerServices.SpecialName]
		double il();

		[System.Runtime.CompilerServices.SpecialName]
		double im();

		[System.Runtime.CompilerServices.SpecialName]
		double @in();

		[System.Runtime.CompilerServices.SpecialName]
		double iu();

		[System.Runtime.CompilerServices.SpecialName]
		double ik();

		[System.Runtime.CompilerServices.SpecialName]
		ZS io();

		[System.Runtime.CompilerServices.SpecialName]
		int ij();

		[System.Runtime.CompilerServices.SpecialName]
		PE it();
	}

	internal interface bDM
	{
		void Gc(xl.oa p0, xi p1, Zu p2);
	}

	internal interface bDN
	{
		void hW(xi p0);

		void hj(bDM p0);

		void hy(PJ p0);

		void hm(bDf p0);

		void fZ();
	}

	internal interface bDf
	{
		double Ej(xy p0, xi p1);
	}

	internal interface bPE : kM
	{
		void Wh(PP[] p0);
	}

	internal interface bPM
	{
		void fX(PP p0, PP[] p1);

		void fW(PP[] p0, PP p1);

		void NR(PP p0, bkk[] p1, bkk[] p2);

		void NZ(PP p0, bkk[] p1, bkk[] p2);
	}

	internal interface bPb
	{
		void Wo(bkM p0);
	}

	internal interface bPl
	{
		PP ca(PP p0);
	}

	internal interface bPq
	{
		void WL(bPD p0);
	}

	internal interface bPt
	{
		[System.Runtime.CompilerServices.SpecialName]
		object ih();
	}

	internal interface bWJ
	{
		bool WR(zaldaNia.jalsaTro.Algorithms.Graph p0);

		bool Wp(bPD p0);
	}

	internal interface bbJ
	{
		void Gh(bbM p0, bvD p1, bvD p2);
	}

	internal interface bbO
	{
		int U(zaldaNia.jalsaTro.Algorithms.Graph p0, PN p1, PN p2, Pv p3, Pv p4, int p5, PG p6, PG p7, Pv p8, Pv p9);
	}

	internal interface bkD : Pk
	{
		void Ea(bkk p0, object p1);

		void EQ(bkk p0, bool p1);

		void EB(bkk p0, double p1);

		void Es(bkk p0, int p1);
	}

	public enum brN : sbyte
	{
		U = 0,
		N = 3,
		G = 4
	}

	public enum brO : sbyte
	{
		K = 0,
		E = 1,
		m = 2,
		o = 3,
		b = 4,
		j = 5,
		N = 6,
		X = 7
	}

	public enum brZ : sbyte
	{
		v = 1,
		s = 2,
		r = 3,
		P = 4
	}

	public enum btD : sbyte
	{
		i = 1,
		x = 0
	}

	/// <summary>
	/// D stores this value as an int in m_compaction, and RequiresTreeLayouter compares that int
	/// with 1, the value of B.
	/// </summary>
	public enum btN : int
	{
		y = 0,
		B = 1
	}

	/// <summary>
	/// The values are distinct powers of two, so they can be combined bitwise.
	/// </summary>
	public enum btW : sbyte
	{
		O = 1,
		g = 2,
		Y = 4,
		U = 8
	}

	internal interface byW : EP
	{
		[System.Runtime.CompilerServices.SpecialName]
		void g6(bvZ p0);
	}
}
