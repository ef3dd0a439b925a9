/*
 * Lays out a tree. Edges are temporarily reversed and children are ordered by the comparer. A
 * bottom-up pass builds left and right contour lists for every subtree and stores each subtree's
 * offset in the cei map. A top-down pass then turns those offsets into node positions. Each
 * subtree's offset is measured from its first sibling and then recentred under its parent.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace b
{
	internal sealed partial class YGj : tL
	{
		private YYi I;
		private RW t;
		private IComparer u = new YGG();
		private Rb cei;
		private double L = 20.0;
		private double F = 40.0;
		private int V;
		private int X;

		public IComparer f() => this.u;

		public void a(IComparer comparer)
		{
			this.u = comparer;
		}

		public int e() => this.X;

		public void a(int value)
		{
			this.X = value;
		}

		public int c() => this.V;

		public void b(int value)
		{
			this.V = value;
		}

		public double d() => this.L;

		public void a(double distance)
		{
			this.L = distance;
		}

		public double b() => this.F;

		public void b(double distance)
		{
			this.F = distance;
		}

		public override bool RO(RW graph) => ER.ye(graph);

		public override void RG(RW graph)
		{
			if (!this.RO(graph)) {
				throw new InvalidGraphStructureException("Graph is not a tree");
			}

			// The edges that ER.yw returns are reversed back in the loop below once layout ends,
			// so the caller gets its edge directions back.
			RU reversedEdges = ER.yw(graph);
			this.t = graph;
			this.I = new YYi(graph);
			Lp.t(graph);
			this.cei = graph.fY();
			if (!graph.x) {
				this.Q();
				RL root = this.I.b();
				Tw(root);
				this.Q(this.I);
				p(this.I);
			}

			while (!reversedEdges.l) {
				Yh edge = reversedEdges.e();
				Lp.g(graph.yj(edge));
				graph.kH(edge);
			}

			graph.kv(this.cei);
		}

		private void Q()
		{
			if (this.u != null) {
				for (RR nodes = this.t.fu(); nodes.h; nodes.G()) {
					nodes.d.ee(this.u);
				}
			}
		}

		private Yf[] l(YYi tree)
		{
			var levels = new Yf[tree.c()];
			for (int i = 0; i < levels.Length; i++) {
				levels[i] = new Yf();
			}

			tree.b();
			this.N(tree.b(), 0, levels);
			return levels;
		}

		private void N(RL node, int depth, Yf[] levels)
		{
			levels[depth].Y(node);
			RR children = node.yX();
			while (children.h) {
				this.N(children.d, depth + 1, levels);
				children.G();
			}
		}

		private void Q(YYi tree)
		{
			RL root = tree.b();
			this.t.W(root, 0.0, this.t.Q(root));
			this.TS(root);
		}

		/// <summary>
		/// Runs top-down, so a parent is placed before its children. Each child goes at its
		/// parent's coordinate plus its subtree offset I.
		/// </summary>
		private void TS(RL node)
		{
			for (RR children = node.yX(); children.h; children.G()) {
				RL child = children.d;
				var childShape = (YGj.FDR) this.cei.j(child);
				this.t.W(child, this.t.l(node) + childShape.I, this.t.Q(child));
				this.TS(child);
			}
		}

		/// <summary>
		/// Runs bottom-up. A leaf gets one half-width segment per contour. A parent reuses its
		/// first child's contours, packs each later child against the right contour built so far,
		/// and then prepends its own segment.
		/// </summary>
		private void Tw(RL node)
		{
			if (this.I.SF(node)) {
				this.cei.j(node, new YGj.FDR(this, node));
				return;
			}

			RR children = node.yX();
			RL child = children.d;
			children.G();
			this.Tw(child);
			var childShape = (YGj.FDR) this.cei.j(child);
			var shape = new YGj.FDR(this, childShape.y, childShape.s, 0.0);
			// With a single child, no packing or centring is needed, so the parent's segment is
			// prepended and the subtree offset stays 0.
			if (!children.h) {
				shape.y.u(new YGj.FDF(this.t.ll(node) / 2.0, 0.0));
				shape.s.u(new YGj.FDF(this.t.ll(node) / 2.0, 0.0));
				this.cei.j(node, shape);
				return;
			}

			while (children.h) {
				child = children.d;
				children.G();
				this.Tw(child);
				childShape = (YGj.FDR) this.cei.j(child);
				Yk rightContour = shape.s.v();
				Yk leftContour = childShape.y.v();
				double minGap = 2147483647.0;
				double leftOffset = 0.0;
				double rightOffset = 0.0;
				// Walks both contours level by level, summing their relative offsets to get
				// absolute positions, and keeps the smallest edge-to-edge gap among the levels
				// both contours reach.
				while (rightContour.h && leftContour.h) {
					var rightSegment = (YGj.FDF) rightContour.U;
					rightContour.G();
					var leftSegment = (YGj.FDF) leftContour.U;
					leftContour.G();
					rightOffset += rightSegment.N;
					leftOffset += leftSegment.N;
					minGap = Eq.U(minGap, leftOffset - rightOffset - rightSegment.E - leftSegment.E, 768, '\u0306');
				}

				// Shifts the child so that its closest gap equals the spacing L. For example, with
				// both offsets 0 and half-widths 15 and 15, the gap is -30, so I = 20 + 30 = 50.
				childShape.I = this.L - minGap;
				leftOffset += childShape.I;
				var head = (YGj.FDF) childShape.s.H;
				head.N = childShape.I;
				// Whichever contour is deeper donates its remaining levels to the other. The first
				// copied segment is rebased by the difference in summed offsets so that it keeps
				// its absolute position.
				if (rightContour.h) {
					double shift = rightOffset - this.Tp(childShape.s);
					while (rightContour.h) {
						var segment = (YGj.FDF) rightContour.U;
						rightContour.G();
						childShape.s.Y(new YGj.FDF(segment.E, segment.N + shift));
						shift = 0.0;
					}
				} else if (leftContour.h) {
					double shift = leftOffset - this.Tp(shape.y);
					while (leftContour.h) {
						var segment = (YGj.FDF) leftContour.U;
						leftContour.G();
						shape.y.Y(new YGj.FDF(segment.E, segment.N + shift));
						shift = 0.0;
					}
				}

				shape.s = childShape.s;
			}

			this.cei.j(node, shape);
			double centerShift = -childShape.I / 2.0;
			children = node.yX();
			while (children.h) {
				child = children.d;
				children.G();
				childShape = (YGj.FDR) this.cei.j(child);
				childShape.I += centerShift;
				var first = (YGj.FDF) childShape.s.H;
				first.N += centerShift;
				first = (YGj.FDF) childShape.y.H;
				first.N += centerShift;
			}

			shape.y.u(new YGj.FDF(this.t.ll(node) / 2.0, 0.0));
			shape.s.u(new YGj.FDF(this.t.ll(node) / 2.0, 0.0));
		}

		private double Tp(Yf contour)
		{
			double total = 0.0;
			Yk segments = contour.v();
			while (segments.h) {
				var segment = (YGj.FDF) segments.U;
				total += segment.N;
				segments.G();
			}

			return total;
		}

		/// <summary>
		/// One contour level: E is the half-width, and N is the offset relative to the previous
		/// level, so absolute positions are running sums.
		/// </summary>
		internal sealed class FDF
		{
			internal double E, N;

			internal FDF(double halfWidth, double offset)
			{
				this.E = halfWidth;
				this.N = offset;
			}

			public override string ToString() => "{offset:" + this.N + " hw:" + this.E + "}";
		}

		internal sealed partial class FDR
		{
			private readonly YGj q;
			internal double I;

			internal FDR(YGj owner) : this(owner, new Yf(), new Yf(), 0.0)
			{
			}

			internal FDR(YGj owner, RL node) : this(owner)
			{
				var segment = new YGj.FDF(this.q.t.ll(node) / 2.0, 0.0);
				this.y.u(segment);
				segment = new YGj.FDF(this.q.t.ll(node) / 2.0, 0.0);
				this.s.u(segment);
			}

			internal FDR(YGj owner, Yf left, Yf right, double offset)
			{
				this.q = owner;
				this.y = left;
				this.s = right;
				this.I = offset;
			}

			public override string ToString() => "offset=" + this.I;
		}
	}
}
