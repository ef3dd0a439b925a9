/*
 * Fits a layout into a target rectangle by shrinking and then moving node centers. Process hides
 * every node whose scale is exactly 1.0 and arranges only the remaining nodes before unhiding all
 * of them. Arrange gives up if any node is larger than the rectangle. Otherwise it measures the
 * box spanned by node centers, scales positions about that box's center per axis when needed, and
 * shifts everything onto the rectangle's center if the box still does not fit. Only centers move;
 * node sizes stay as they are.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms.Router.Polyline
{
    sealed class SmartNodePlacer : ILayoutPostProcessor
    {
        Rectangle2D.Double bounds;

        public SmartNodePlacer(Rectangle2D.Double bounds)
        {
            this.bounds = bounds;
        }

        public void Process(TelriVan graph, YLayout layout)
        {
            LayoutGraph layoutGraph = layout.GetGraph();
            GraphHider hider = new GraphHider(layoutGraph);
            NodeList toBeHidden = new NodeList();
            NodeCursor layoutNodes = layoutGraph.GetNodes();
            while (layoutNodes.ok)
            {
                Node node = layoutNodes.Node;
                // This is an exact comparison: only a scale equal to 1.0 hides the node, and
                // hidden nodes keep their positions through Arrange.
                if (layout.GetNodeLayout(node).GetScale() == 1.0)
                {
                    toBeHidden.Add(node);
                }
                layoutNodes.Next();
            }
            hider.Hide(toBeHidden);
            Arrange(graph, layout);
            hider.UnhideAll();
        }

        internal void Arrange(TelriVan graph, YLayout layout)
        {
            LayoutGraph layoutGraph = layout.GetGraph();
            if (layoutGraph.NodeCount == 0)
                return;

            NodeCursor nodes = layoutGraph.GetNodes();
            while (nodes.ok)
            {
                YLayout.NodeInfo info = layout.GetNodeLayout(nodes.Node);
                // A node wider or taller than the rectangle can never fit, so Arrange returns
                // before moving anything.
                if (info.GetWidth() > bounds.Width || info.GetHeight() > bounds.Height)
                    return;
                nodes.Next();
            }

            Rectangle2D box = GetBounds(graph, layout);
            double halfWidth = bounds.Width / 2.0;
            double halfHeight = bounds.Height / 2.0;
            double centerX = box.X + box.Width / 2.0;
            double centerY = box.Y + box.Height / 2.0;
            double scaleX = 1.0;
            double scaleY = 1.0;
            nodes = layoutGraph.GetNodes();
            while (nodes.ok)
            {
                YLayout.NodeInfo info = layout.GetNodeLayout(nodes.Node);
                // The distance is measured from the box's center and is paired with half the
                // target size. A node lying on that center has a distance of 0, which gives an
                // infinite ratio, so Min keeps the current scale.
                double dx = Math.Abs(centerX - info.GetCenterX());
                double dy = Math.Abs(centerY - info.GetCenterY());
                // Room is how far a center may lie from the box center on that axis with the node
                // still inside: a 100-wide rectangle and a 20-wide node give 40, so a center 80
                // away yields a ratio of 0.5.
                double roomX = halfWidth - info.GetWidth() / 2.0;
                double roomY = halfHeight - info.GetHeight() / 2.0;
                scaleX = Math.Min(scaleX, roomX / dx);
                scaleY = Math.Min(scaleY, roomY / dy);
                nodes.Next();
            }
            // Both scales start at 1.0 and only decrease, so positions are shrunk but never spread
            // out.
            if (scaleX < 1.0 || scaleY < 1.0)
            {
                ScaleNodes(graph, layout, centerX, centerY, scaleX, scaleY);
            }

            // The box is recomputed because scaling moved the centers. With the rectangle at X 0
            // and width 100 and a box centered at 70, shiftX is 50 - 70 = -20.
            box = GetBounds(graph, layout);
            double shiftX = bounds.X + halfWidth - (box.X + box.Width / 2.0);
            double shiftY = bounds.Y + halfHeight - (box.Y + box.Height / 2.0);
            // The shift moves the box's center onto the rectangle's center, and is skipped when
            // the box already fits inside.
            if (bounds.Contains(box))
                return;
            nodes = layoutGraph.GetNodes();
            while (nodes.ok)
            {
                YLayout.NodeInfo info = layout.GetNodeLayout(nodes.Node);
                info.SetCenterX(info.GetCenterX() + shiftX);
                info.SetCenterY(info.GetCenterY() + shiftY);
                nodes.Next();
            }
        }

        /// <summary>
        /// The box spans node centers only, not node extents, so half of a node's size can stick
        /// out past it.
        /// </summary>
        internal Rectangle2D GetBounds(TelriVan graph, YLayout layout)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            NodeCursor nodes = layout.GetGraph().GetNodes();
            while (nodes.ok)
            {
                YLayout.NodeInfo info = layout.GetNodeLayout(nodes.Node);
                minX = Math.Min(minX, info.GetCenterX());
                minY = Math.Min(minY, info.GetCenterY());
                maxX = Math.Max(maxX, info.GetCenterX());
                maxY = Math.Max(maxY, info.GetCenterY());
                nodes.Next();
            }
            return new Rectangle2D.Double(minX, minY, maxX - minX, maxY - minY);
        }

        internal void ScaleNodes(TelriVan graph, YLayout layout, double originX, double originY, double scaleX, double scaleY)
        {
            LayoutGraph layoutGraph = layout.GetGraph();
            AffineTransform transform = new AffineTransform();
            Point2D point = new Point2D.Double();
            // The composed transform subtracts the origin, scales, then adds the origin back:
            // origin (50, 50) and scale 0.5 take (90, 50) to (70, 50).
            transform.Translate(originX, originY);
            transform.Scale(scaleX, scaleY);
            transform.Translate(-originX, -originY);
            NodeCursor nodes = layoutGraph.GetNodes();
            while (nodes.ok)
            {
                Node node = nodes.Node;
                YLayout.NodeInfo info = layout.GetNodeLayout(node);
                point.SetLocation(info.GetCenterX(), info.GetCenterY());
                transform.Transform(point, point);
                info.SetCenterX(point.X);
                info.SetCenterY(point.Y);
                nodes.Next();
            }
        }
    }

}
