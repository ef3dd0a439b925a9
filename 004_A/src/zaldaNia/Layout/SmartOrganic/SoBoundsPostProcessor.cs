/*
 * Moves the movable nodes of a layout back into a fixed rectangle after a layout run. Process
 * hides each node whose inertia is exactly 1, so FitIntoBounds, GetLayoutBounds and ScaleLayout
 * iterate only the remaining nodes; it then unhides them. FitIntoBounds first shrinks node
 * positions toward the middle of their bounding rectangle until every node fits. It then shifts
 * all positions so that this middle lands on the middle of the bounds.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Keeps the movable nodes of the layout inside given bounds.
	/// </summary>
	internal class SoBoundsPostProcessor : ISoPostProcessor
	{
		private Rectangle2D.Double bounds;

		public SoBoundsPostProcessor(Rectangle2D.Double bounds)
		{
			this.bounds = bounds;
		}

		public virtual void Process(SoRunContext context, SoLayoutData layoutData)
		{
			LayoutGraph graph = layoutData.Graph;
			GraphHider hider = new GraphHider(graph);
			NodeList fixedNodes = new NodeList();
			for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
			{
				Node node = cursor.Node;
				if (layoutData.GetNodeData(node).Inertia == 1d)
				{
					fixedNodes.Add(node);
				}
			}
			// Hiding must come before FitIntoBounds and UnhideAll after it. Otherwise the fixed
			// nodes would count toward the layout bounds and would be scaled and shifted as well.
			hider.Hide(fixedNodes);
			FitIntoBounds(context, layoutData);
			hider.UnhideAll();
		}

		internal virtual void FitIntoBounds(SoRunContext context, SoLayoutData layoutData)
		{
			LayoutGraph graph = layoutData.Graph;
			if (graph.NodeCount == 0)
			{
				return;
			}
			for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
			{
				SoLayoutData.NodeData nodeData = layoutData.GetNodeData(cursor.Node);
				// If any node is wider or taller than the bounds, nothing is changed at all. This
				// check also keeps availableX and availableY below at zero or above.
				if (nodeData.Width > bounds.Width)
				{
					return;
				}
				if (nodeData.Height > bounds.Height)
				{
					return;
				}
			}

			Rectangle2D layoutBounds = GetLayoutBounds(context, layoutData);
			double halfWidth = bounds.Width / 2d;
			double halfHeight = bounds.Height / 2d;
			double centerX = layoutBounds.X + layoutBounds.Width / 2d;
			double centerY = layoutBounds.Y + layoutBounds.Height / 2d;
			double scaleX = 1d;
			double scaleY = 1d;
			for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
			{
				SoLayoutData.NodeData nodeData = layoutData.GetNodeData(cursor.Node);
				// Distance of the node centre from the layout's middle. A distance of 0 gives an
				// infinite ratio, which Math.Min then ignores.
				double dx = Math.Abs(centerX - nodeData.X);
				double dy = Math.Abs(centerY - nodeData.Y);
				// Room the node centre has on each side of the middle of the bounds. Example: a
				// bounds width of 100 and a node width of 20 leave 40, so a node 80 away from the
				// layout middle needs scaleX = 40 / 80 = 0.5.
				double availableX = halfWidth - nodeData.Width / 2d;
				double availableY = halfHeight - nodeData.Height / 2d;
				scaleX = Math.Min(scaleX, availableX / dx);
				scaleY = Math.Min(scaleY, availableY / dy);
			}
			// The layout is only shrunk toward its middle, never enlarged.
			if (scaleX < 1d || scaleY < 1d)
			{
				ScaleLayout(context, layoutData, centerX, centerY, scaleX, scaleY);
			}

			layoutBounds = GetLayoutBounds(context, layoutData);
			double shiftX = bounds.X + halfWidth - (layoutBounds.X + layoutBounds.Width / 2d);
			double shiftY = bounds.Y + halfHeight - (layoutBounds.Y + layoutBounds.Height / 2d);
			// Bounds are recomputed after scaling. A layout already inside the bounds is not
			// moved; otherwise its middle is shifted onto the middle of the bounds.
			if (bounds.Contains(layoutBounds))
			{
				return;
			}
			for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
			{
				SoLayoutData.NodeData nodeData = layoutData.GetNodeData(cursor.Node);
				nodeData.X += shiftX;
				nodeData.Y += shiftY;
			}
		}

		/// <summary>
		/// Rectangle spanned by the node centres only, without node widths and heights. For a graph
		/// with no nodes it returns a rectangle built from the MaxValue and MinValue start values.
		/// </summary>
		internal virtual Rectangle2D GetLayoutBounds(SoRunContext context, SoLayoutData layoutData)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			for (INodeCursor cursor = layoutData.Graph.GetNodeCursor(); cursor.Ok; cursor.Next())
			{
				SoLayoutData.NodeData nodeData = layoutData.GetNodeData(cursor.Node);
				minX = Math.Min(minX, nodeData.X);
				minY = Math.Min(minY, nodeData.Y);
				maxX = Math.Max(maxX, nodeData.X);
				maxY = Math.Max(maxY, nodeData.Y);
			}
			return new Rectangle2D.Double(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// The translate, scale, translate sequence scales about (x, y), moving each node centre to
		/// x + scaleX * (p - x), and likewise for y. With x = 100 and scaleX = 0.5, a node at 140
		/// moves to 120. One point object is reused for every node.
		/// </summary>
		internal virtual void ScaleLayout(SoRunContext context, SoLayoutData layoutData, double x, double y, double scaleX, double scaleY)
		{
			LayoutGraph graph = layoutData.Graph;
			AffineTransform transform = new AffineTransform();
			Point2D point = new Point2D.Double();
			transform.Translate(x, y);
			transform.Scale(scaleX, scaleY);
			transform.Translate(-x, -y);
			for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
			{
				Node node = cursor.Node;
				SoLayoutData.NodeData nodeData = layoutData.GetNodeData(node);
				point.SetLocation(nodeData.X, nodeData.Y);
				transform.Transform(point, point);
				nodeData.X = point.X;
				nodeData.Y = point.Y;
			}
		}
	}
}
