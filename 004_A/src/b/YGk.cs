/*
 * Wraps an inner MU and delegates to it. After the inner q call, the wrapper fits the returned
 * shape to the bounds of the group's members plus insets. It then records the group node against
 * the node in the node map and moves and resizes the group node in the graph.
 */
namespace b
{
	internal sealed partial class YGk : MU
	{
		private MU j;
		private Rn U;
		private RL cej;
		private Rb Y;
		private Rb cek;
		private MU V;

		/// <summary>
		/// If inner is itself a YGk, V takes inner's V, so V is never a YGk. A null insets value
		/// becomes all zeros.
		/// </summary>
		public YGk(MU inner, RL groupNode, RY members, Rb shapeMap, Rb nodeMap, Rn insets)
		{
			this.j = inner;
			this.cej = groupNode;
			this.Y = shapeMap;
			this.P = members;
			this.cek = nodeMap;
			if (inner is YGk) {
				this.V = ((YGk) inner).a();
			} else {
				this.V = inner;
			}

			if (insets == null) {
				this.U = new Rn(0.0, 0.0, 0.0, 0.0);
			} else {
				this.U = insets;
			}
		}

		public MU a() => this.V;

		public void LG(RL node, Rh list)
		{
			this.j.LG(node, list);
		}

		public bp.zl q(Yx first, Yx second, RW graph, RL node, ML context)
		{
			bp.zl shape = this.j.q(first, second, graph, node, context);
			Yd bounds = this.Ly(graph, node, shape);
			shape.p(bounds.a_, bounds.y, bounds.U, bounds.T);
			this.cek.j(this.cej, node);
			graph.P(this.cej, bounds.q, ((Yp) bounds).Y);
			graph.F(this.cej, bounds.H - shape.g, bounds.da - shape.s);
			return shape;
		}

		/// <summary>
		/// Unions the areas of every member except the group node. A member whose w is null has no
		/// area of its own in this step, so its representative from the node map is used, combined
		/// with its graph area through Yb.p.
		/// </summary>
		private Yd Ly(RW graph, RL node, bp.zl shape)
		{
			Yd bounds = null;
			RR members = this.P.H();
			while (members.h) {
				RL member = members.d;
				if (member != this.cej) {
					Yb area;
					if (member.w != null) {
						area = this.S(member, node, graph, shape);
					} else {
						var representative = (RL) this.cek.j(member);
						Yb representativeArea = this.S(representative, node, graph, shape);
						Yb ownArea = graph.lW(member);
						area = Yb.p(representativeArea, ownArea);
					}

					bounds = this.u(bounds, new Yd(area, graph.lh(member)));
				}

				members.G();
			}

			// Grows the union by the insets: X on the left, u on top, w on the right, J at the
			// bottom. For example, x 10 and width 50 with X 2 and w 3 give x 8 and width 55.
			bounds = new Yd(bounds.a_ - this.U.X, bounds.y - this.U.u, bounds.U + this.U.X + this.U.w, bounds.T + this.U.u + this.U.J);
			return bounds;
		}

		private bp.zl l(RL node) => (bp.zl) this.Y.j(node);

		/// <summary>
		/// A null on either side returns the other, so the first member starts the union without a
		/// placeholder.
		/// </summary>
		private Yd u(Yd first, Yd second)
		{
			if (first == null) {
				return second;
			}

			if (second == null) {
				return first;
			}

			double minX = Eq.U(first.a_, second.a_, 22, '\u0010');
			double maxX = Ybi.FSm.h(first.a_ + first.U, second.a_ + second.U, 290, 336);
			double minY = Eq.U(first.y, second.y, 350, '\u0158');
			double maxY = Ybi.FSm.h(first.y + first.T, second.y + second.T, 521, 635);
			return new Yd(minX, minY, maxX - minX, maxY - minY);
		}

		public Mi yE(bp layout, RW graph, RL node) => this.j.yE(layout, graph, node);
	}
}
