/*
 * Finishes a layout in two passes that start runs in a fixed order. First each group node in the
 * hierarchy is resized and moved to the box around the points of its edges; then each edge in the
 * given list gets a point path, written back to the layout. An edge the graph maps to a chain gets
 * one path built from two of the chain's edges, the second appended to the first; any other edge
 * gets the path of its own chain. splitNodes builds an instance and runs both passes.
 */
namespace k
{
	/// <summary>
	/// Builds the point paths of the edges and fits each group node
	/// to the bounds of its content.
	/// </summary>
	internal sealed partial class NodeSplitter
	{
		private clt graph;
		private Xa layout;
		private clN hierarchy;

		public NodeSplitter(clt graph, HU edges)
		{
			this.graph = graph;
			layout = (Xa)(object)graph.d();
			hierarchy = graph.e();
			E = edges;
		}

		public static void splitNodes(clt graph, HU edges)
		{
			NodeSplitter s = new NodeSplitter(graph, edges);
			s.start();
		}

		public void start()
		{
			updateGroupBounds();
			construct();
		}

		private void construct()
		{
			HK cursor = E.Y();
			while (cursor.j)
			{
				cN path = null;
				Hd edge = cursor.Q;
				if (!layout.No(edge))
				{
					layout.NU(edge);
				}
				HU chain = graph.Ch(edge);
				if (chain == null)
				{
					path = createPath(edge);
				}
				else
				{
					path = createPath(chain.e());
					path.U((XW)createPath(chain.g()));
				}
				layout.v(edge, (cF)path.N);
				layout.P(edge, (cF)path.u);
				path.u(path.D);
				path.u(path.G);
				layout.y(edge, path);
				cursor.G();
			}
		}

		/// <summary>
		/// When the graph gives a representative edge, that edge's chain is used after dropping its
		/// edges for which VO holds; otherwise the edge's own chain, or a chain of just this edge
		/// if there is none. The path takes the dI point at the chain's start, the dd points of
		/// each chain edge in order, and the dg point at its end.
		/// </summary>
		private cN createPath(Hd edge)
		{
			cN points = new cN();
			HU chain = null;
			Hd representative = graph.hI(edge);
			if (representative != null)
			{
				chain = graph.O(representative);
				HK it = chain.Y();
				while (it.j)
				{
					Hd current = it.Q;
					if (graph.VO(current))
					{
						chain.Remove((object)current);
					}
					it.G();
				}
			}
			else
			{
				chain = graph.O(edge);
			}
			if (chain == null)
			{
				chain = new HU(edge);
			}
			HK cursor = chain.Y();
			cursor.h();
			points.Add(layout.dI(cursor.Q));
			while (cursor.j)
			{
				points.U((XW)layout.dd(cursor.Q));
				cursor.G();
			}
			cursor.T();
			points.q(layout.dg(cursor.Q));
			return points;
		}

		private void updateGroupBounds()
		{
			cle.m(new NodeSplitter.GroupBoundsVisitor(this), hierarchy);
		}

		private sealed class GroupBoundsVisitor : cld
		{
			private readonly NodeSplitter owner;

			/// <summary>
			/// Called for each hierarchy item by cle.m; items for which ix or iw holds are skipped,
			/// and every other item is taken as a group whose layout is reset with NU before its
			/// bounds are measured.
			/// </summary>
			public void bM(clj item)
			{
				if (item.ix())
				{
					return;
				}
				if (item.iw())
				{
					return;
				}
				clK groupItem = (clK)(object)item;
				Hg group = groupItem.a();
				owner.layout.NU(group);
				// The bounds start at the opposite extremes, so the first point sets all four. A
				// group with no edge points keeps these values, and is then left without new bounds.
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				HK edges = owner.graph.hc(group).Y();
				while (edges.j)
				{
					Hd edge = edges.Q;
					Hy points = owner.layout.dq(edge).k();
					while (points.j)
					{
						double x = points.e.a_;
						double y = points.e.b_;
						if (x < minX)
						{
							minX = x;
						}
						if (x > maxX)
						{
							maxX = x;
						}
						if (y < minY)
						{
							minY = y;
						}
						if (y > maxY)
						{
							maxY = y;
						}
						points.G();
					}
					edges.G();
				}
				// With a single point (5,7), min and max both become 5 and 7, so the test passes
				// and the group gets width and height 0.
				if (minX > maxX || minY > maxY)
				{
					return;
				}
				// Size comes from the extent and position from the minimum corner: points (2,3)
				// and (10,8) give an 8 by 5 group placed at (2,3).
				owner.layout.e(group, maxX - minX, maxY - minY);
				owner.layout.O(group, minX, minY);
			}

			internal GroupBoundsVisitor(NodeSplitter owner)
			{
				this.owner = owner;
			}
		}
	}
}
