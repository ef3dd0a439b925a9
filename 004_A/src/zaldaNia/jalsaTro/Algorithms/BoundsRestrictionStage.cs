using System;

namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Layout phase that scales and moves the non-fixed nodes so that they fit into the given bounds.
	/// </summary>
	internal sealed class BoundsRestrictionStage : ILayoutPhase
	{
		private Rectangle2D.Double bounds;

		public BoundsRestrictionStage(Rectangle2D.Double bounds)
		{
			this.bounds = bounds;
		}

		public void Apply(LayoutContext context, LayoutData data)
		{
			LayoutGraph graph = data.GetGraph();
			GraphHider hider = new GraphHider(graph);
			NodeList fixedNodes = new NodeList();
			for(INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				// An inertia of exactly 1 marks a node as fixed; these are hidden so they are
				// neither scaled nor moved.
				if(data.GetNodeInfo(node).GetInertia() == 1d)
				{
					fixedNodes.Add(node);
				}
			}
			hider.Hide(fixedNodes);
			FitIntoBounds(context, data);
			// Unhiding must follow the fit, or the fixed nodes would stay out of the graph.
			hider.UnhideAll();
		}

		internal void FitIntoBounds(LayoutContext context, LayoutData data)
		{
			LayoutGraph graph = data.GetGraph();
			if(graph.N == 0)
			{
				return;
			}
			for(INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutData.NodeInfo info = data.GetNodeInfo(nc.Node);
				// If any single node is larger than the bounds no fit is possible, so the layout
				// is left unchanged.
				if(info.GetWidth() > bounds.Width)
				{
					return;
				}
				if(info.GetHeight() > bounds.Height)
				{
					return;
				}
			}

			Rectangle2D current = GetBounds(context, data);
			double halfWidth = bounds.Width / 2d;
			double halfHeight = bounds.Height / 2d;
			double centerX = current.X + current.Width / 2d;
			double centerY = current.Y + current.Height / 2d;
			double scaleX = 1d;
			double scaleY = 1d;
			for(INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutData.NodeInfo info = data.GetNodeInfo(nc.Node);
				// Distances are measured from the middle of the centre span.
				double distanceX = Math.Abs(centerX - info.GetX());
				double distanceY = Math.Abs(centerY - info.GetY());
				double spaceX = halfWidth - info.GetWidth() / 2d;
				double spaceY = halfHeight - info.GetHeight() / 2d;
				// The scale is the smallest ratio of free half-extent to distance, never above 1;
				// for example, bounds 200 wide, a node 20 wide and 180 away give (100 - 10) / 180
				// = 0.5.
				scaleX = Math.Min(scaleX, spaceX / distanceX);
				scaleY = Math.Min(scaleY, spaceY / distanceY);
			}
			if(scaleX < 1d || scaleY < 1d)
			{
				Scale(context, data, centerX, centerY, scaleX, scaleY);
			}

			current = GetBounds(context, data);
			// The shift moves the middle of the centre span onto the middle of the bounds, and it
			// is applied only when the bounds do not already contain that span.
			double dx = bounds.X + halfWidth - (current.X + current.Width / 2d);
			double dy = bounds.Y + halfHeight - (current.Y + current.Height / 2d);
			if(bounds.Contains(current))
			{
				return;
			}
			for(INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutData.NodeInfo info = data.GetNodeInfo(nc.Node);
				info.SetX(info.GetX() + dx);
				info.SetY(info.GetY() + dy);
			}
		}

		/// <summary>
		/// Returns the rectangle spanned by the positions of all nodes.
		/// </summary>
		internal Rectangle2D GetBounds(LayoutContext context, LayoutData data)
		{
			// This span covers node centres only, not node extents; with no nodes it has a
			// negative size.
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			for(INodeCursor nc = data.GetGraph().GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutData.NodeInfo info = data.GetNodeInfo(nc.Node);
				minX = Math.Min(minX, info.GetX());
				minY = Math.Min(minY, info.GetY());
				maxX = Math.Max(maxX, info.GetX());
				maxY = Math.Max(maxY, info.GetY());
			}
			return new Rectangle2D.Double(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Scales the positions of all nodes relative to the given origin.
		/// </summary>
		internal void Scale(LayoutContext context, LayoutData data, double originX, double originY, double scaleX, double scaleY)
		{
			LayoutGraph graph = data.GetGraph();
			AffineTransform transform = new AffineTransform();
			Point2D point = new Point2D.Double();
			// Translate, scale, then translate back, so the origin point stays fixed while the
			// other points move toward it.
			transform.Translate(originX, originY);
			transform.Scale(scaleX, scaleY);
			transform.Translate(-originX, -originY);
			for(INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				LayoutData.NodeInfo info = data.GetNodeInfo(node);
				point.SetLocation(info.GetX(), info.GetY());
				transform.Transform(point, point);
				info.SetX(point.X);
				info.SetY(point.Y);
			}
		}
	}
}
