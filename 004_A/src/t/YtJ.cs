/*
 * Wraps another sp so that, after the inner object builds a shape for a node, the shape is resized
 * to enclose the members of x, except the group node, padded by insets. W asks the inner object
 * for the shape and gets the enclosing box from k, which merges each member's box through X. It
 * then writes that box into the shape, maps the group node to node in R, and updates the group
 * node in graph with the box size and a second pair of values measured against the shape. bf and
 * mI pass straight through to the inner object.
 */
namespace T
{
	internal sealed partial class YtJ:sp
	{
		private sp A;
		private fJ p;
		private fU Q;
		private fA cpb;
		private fA R;
		private sp F;
		
		public YtJ(sp inner, fU groupNode, fG nodes, fA shapes, fA parents, fJ insets)
		{
			this.A = inner;
			this.Q = groupNode;
			this.cpb = shapes;
			this.x = nodes;
			this.R = parents;
			// F always ends up as the innermost object that is not a YtJ: wrapping another YtJ
			// reuses that wrapper's own F, so a() skips any chain of wrappers.
			if (inner is YtJ)
			{
				this.F = ((YtJ) inner).a();
			}
			else
			{
				this.F = inner;
			}
			// Null insets become a zero fJ, so k can add the insets without a null check.
			if (insets != null)
			{
				this.p = insets;
			}
			else
			{
				this.p = new fJ(0.0, 0.0, 0.0, 0.0);
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public sp a()
		{
			return this.F;
		}
		
		public void bf(fU node, vq data)
		{
			this.A.bf(node, data);
		}
		
		public sf.wk W(Yl source, Yl target, vt graph, fU node, sv context)
		{
			sf.wk shape = this.A.W(source, target, graph, node, context);
			Yh bounds = this.k(graph, node, shape);
			// The padded box is applied to the shape the inner object returned, and that same
			// instance is returned.
			shape.t(bounds.a_, bounds.A, ((YD) bounds).a, ((YD) bounds).r);
			this.R.U(this.Q, node);
			graph.c(this.Q, ((YD) bounds).k, bounds.m);
			// The second pair set for the group node is taken from the box minus the shape's V and
			// h_ values, so it is relative to the shape just sized.
			graph.w(this.Q, bounds.r - shape.V, bounds.J - shape.h_);
			return shape;
		}
		
		private Yh k(vt graph, fU node, sf.wk shape)
		{
			Yh bounds = null;
			fN nodes = this.x.k();
			while (nodes.X)
			{
				fU member = nodes.T;
				// The group node is skipped, so its current size does not feed back into its own
				// box.
				if ((object) member != (object) this.Q)
				{
					Yp box;
					// Members with a non-null X get their box from the four-argument k overload;
					// others take their parent's box from R and combine it with their own graph.t
					// box through Yp.W.
					if (member.X != null)
					{
						box = this.k(member, node, graph, shape);
					}
					else
					{
						fU parent = (fU) this.R.S(member);
						Yp parentBox = this.k(parent, node, graph, shape);
						Yp memberBox = graph.t(member);
						box = Yp.W(parentBox, memberBox);
					}
					bounds = this.X(bounds, new Yh(box, graph.B(member)));
				}
				nodes.v();
			}
			// Pads the union: x and y move back by p.n and p.Q, and width and height grow by both
			// sides; e.g. (10,20,100,50) with every inset 5 gives (5,15,110,60).
			bounds = new Yh(bounds.a_ - this.p.n, bounds.A - this.p.Q, ((YD) bounds).a + this.p.n + this.p.Y, ((YD) bounds).r + this.p.Q + this.p.J);
			return bounds;
		}
		
		/// <summary>
		/// Looks up the shape stored for node in cpb.
		/// </summary>
		private sf.wk X(fU node)
		{
			return (sf.wk) this.cpb.S(node);
		}
		
		/// <summary>
		/// A null argument returns the other, so k's first merge adopts the first member's box;
		/// otherwise the result runs from minX/minY to maxX/maxY, taken from both boxes' start and
		/// end edges.
		/// </summary>
		private Yh X(Yh first, Yh second)
		{
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double minX = Yts.J(first.a_, second.a_, 287, '\u0130');
			double maxX = YYY.bYn.c(first.a_ + ((YD) first).a, second.a_ + ((YD) second).a, 228, 211);
			double minY = Yts.J(first.A, second.A, 54, '\u0019');
			double maxY = YYY.bYn.c(first.A + ((YD) first).r, second.A + ((YD) second).r, 192, 247);
			return new Yh(minX, minY, maxX - minX, maxY - minY);
		}
		
		public sx mI(sf shape, vt graph, fU node)
		{
			return this.A.mI(shape, graph, node);
		}
	}
}
