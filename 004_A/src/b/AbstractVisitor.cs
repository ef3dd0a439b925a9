namespace b
{
	/// <summary> Abstract base class of the visitors that transfer positions between a layouter
	/// and a layout graph.
	/// </summary>
	internal abstract class AbstractVisitor
	{
		protected YUf _layouter;
		protected RW _graph;
		
		/// <summary> Initializes a new <code>AbstractVisitor</code> instance.</summary>
		protected AbstractVisitor(YUf layouter, RW graph)
		{
			if (graph == null)
			{
				throw new System.ArgumentException("LayoutGraph must not be null");
			}
			if (layouter == null)
			{
				throw new System.ArgumentException("Layouter must not be null");
			}
			this._layouter = layouter;
			this._graph = graph;
		}
		
		
		
		/// <summary> Places every node at the center the layouter holds for it.</summary>
		public sealed class PlacementVisitor:AbstractVisitor
		{
			public PlacementVisitor(YUf layouter, RW graph):base(layouter, graph)
			{
			}
			
			/// <summary> Moves each node with a known target center onto that center.</summary>
			public void  visit()
			{
				Rk cursor;
				UY layouts;
				// A WG copy supplies its nodes from D and its layouts from y. Any other graph
				// serves as both node source and layout store.
				WG copy = ((object) this._graph) as WG;
				if (copy != null)
				{
					Uq nodes = copy.D;
					layouts = copy.y;
					cursor = nodes.yj();
				}
				else
				{
					cursor = this._graph.yj();
					layouts = this._graph;
				}
				while (cursor.H)
				{
					object node = cursor.M();
					Ybd target = this._layouter.a(node);
					if (target != null)
					{
						LU layout = layouts.yG(node);
						double height = layout.x;
						double width = layout.G;
						// The target is a center, but layout.a takes the upper-left corner. A
						// center (100, 50) with size 40 x 20 gives the corner (80, 40).
						layout.a(target.h1() - width / 2, target.h2() - height / 2);
					}
				}
			}
		}

		
		/// <summary> Moves the nodes stepwise toward the centers the layouter holds for them.</summary>
		public sealed class ApproachVisitor:AbstractVisitor
		{
			public ApproachVisitor(YUf layouter, RW graph):base(layouter, graph)
			{
			}
			
			/// <summary> Moves every node that is farther than 1.5 from its target toward it, by
			/// <code>ratio</code> times the distance but at most <code>maxDistance</code>.
			/// Returns the largest distance a node was moved.
			/// </summary>
			public double approach(double maxDistance, double ratio)
			{
				Rk cursor;
				UY layouts;
				WG copy = ((object) this._graph) as WG;
				if (copy != null)
				{
					Uq nodes = copy.D;
					layouts = copy.y;
					cursor = nodes.yj();
				}
				else
				{
					cursor = this._graph.yj();
					layouts = this._graph;
				}
				double moved = 0d;
				while (cursor.H)
				{
					object node = cursor.M();
					Ybd target = this._layouter.a(node);
					if (target == null)
					{
						continue;
					}
					LU layout = layouts.yG(node);
					double thisX = layout.D + layout.G / 2;
					double thisY = layout.i + layout.x / 2;
					double otherX = target.h1();
					double otherY = target.h2();
					double dx = otherX - thisX;
					double dy = otherY - thisY;
					double dist = YkR.FDY.h(dx * dx + dy * dy, 411, 392);
					// Nodes within 1.5 of their target stay put and do not count toward the
					// result, so a small return value means every node is close. This also keeps
					// dist well away from zero in the divisions below.
					if (dist > (1.5))
					{
						// With ratio 0.3 and maxDistance 20, a distance of 100 gives a step of 20
						// and a distance of 10 gives 3.
						double step = Eq.U(maxDistance, dist * ratio, 993, 'ϧ');
						moved = Ybi.FSm.h(moved, step, 967, 949);
						// Moves the center along the unit vector toward the target, then takes off
						// half the size to get back to a corner.
						double nextx = thisX + step * dx / dist - layout.G / 2;
						double nexty = thisY + step * dy / dist - layout.x / 2;
						layout.a(nextx, nexty);
					}
				}
				return moved;
			}
		}
	}
}
