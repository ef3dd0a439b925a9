namespace t
{
	/// <summary>
	/// Writes the computed edge routes back into the layout graph and fits the bounds of the
	/// visited nodes to the points of the routes that belong to them.
	/// </summary>
	internal sealed partial class RouteApplier
	{
		private FBQ model;
		private rt graph;
		private FBF structure;

		/// <summary>
		/// Creates a new instance for the given model and the edges whose routes are written back.
		/// </summary>
		public RouteApplier(FBQ model, rs edges)
		{
			this.model = model;
			graph = (rt)model.d();
			structure = model.e();
			cbq = edges;
		}

		/// <summary>
		/// Creates an instance and runs it.
		/// </summary>
		public static void Apply(FBQ model, rs edges)
		{
			RouteApplier applier = new RouteApplier(model, edges);
			applier.Run();
		}

		/// <summary>
		/// Updates the node bounds first and then writes the edge routes.
		/// </summary>
		public void Run()
		{
			// Bounds are fitted before the routes in cbq are written, so they are built from the
			// route points already stored for each node's edges.
			UpdateNodeBounds();
			ApplyEdgeRoutes();
		}

		private void ApplyEdgeRoutes()
		{
			rF cursor = cbq.m();
			while (cursor.V)
			{
				FZ edge = cursor.J;
				if (!graph.tc(edge))
					graph.tI(edge);

				rs parts = model.TX(edge);
				Fw path;
				// With no parts from TX the edge is routed along its own chain; otherwise the
				// paths of both parts are joined, first part before second.
				if (parts == null)
				{
					path = BuildPath(edge);
				}
				else
				{
					path = BuildPath(parts.j());
					path.y((rG)BuildPath(parts.V()));
				}

				graph.j(edge, (FY)path.b);
				graph.G(edge, (FY)path.G);
				path.ax(path.K);
				path.ax(path.a);
				graph.r(edge, path);
				cursor.l();
			}
		}

		/// <summary>
		/// Collects the source point, the bends and the target point of the chain of edges
		/// that represents the given edge.
		/// </summary>
		private Fw BuildPath(FZ edge)
		{
			Fw points = new Fw();
			rs chain = null;
			FZ origin = model.eB(edge);
			if (origin == null)
			{
				chain = model.Td(edge);
			}
			else
			{
				// The chain of the origin edge is used, with every part for which Tq holds removed
				// from it.
				chain = model.Td(origin);
				rF cursor = chain.m();
				while (cursor.V)
				{
					FZ part = cursor.J;
					if (model.Tq(part))
						chain.Remove(part);
					cursor.l();
				}
			}

			// With no chain, the edge alone forms a one-element chain.
			if (chain == null)
				chain = new rs(edge);

			rF parts = chain.m();
			parts.r();
			// The source point of the first chain element, the bends of every element and the
			// target point of the last element, in that order.
			points.Add(graph.YX(parts.J));
			while (parts.V)
			{
				points.y((rG)graph.YE(parts.J));
				parts.l();
			}
			parts.U();
			points.m(graph.YN(parts.J));
			return points;
		}

		private void UpdateNodeBounds()
		{
			FBr.V(new NodeBoundsVisitor(this), structure);
		}

		/// <summary>
		/// Sets the bounds of each visited node to the box around all points of its edge routes.
		/// </summary>
		private sealed class NodeBoundsVisitor : FYt
		{
			private readonly RouteApplier owner;

			public void ed(FYJ item)
			{
				if (item.ix())
					return;
				if (item.iw())
					return;

				FYZ entry = (FYZ)item;
				rB node = entry.a();
				owner.graph.tI(node);

				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;

				rF edges = owner.model.eU(node).m();
				while (edges.V)
				{
					FZ edge = edges.J;
					FX points = owner.graph.YK(edge).V();
					while (points.V)
					{
						double x = points.J.b;
						double y = points.J.a_;
						if (x < minX)
							minX = x;
						if (x > maxX)
							maxX = x;
						if (y < minY)
							minY = y;
						if (y > maxY)
							maxY = y;
						points.l();
					}
					edges.l();
				}

				// For route points (2,5) and (8,1) the node gets size 6 by 4 and is placed at
				// (2,1).
				owner.graph.v(node, maxX - minX, maxY - minY);
				owner.graph.J(node, minX, minY);
			}

			internal NodeBoundsVisitor(RouteApplier owner)
			{
				this.owner = owner;
			}
		}
	}
}
