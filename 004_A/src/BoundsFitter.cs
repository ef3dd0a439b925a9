/*
 * Fits the layout's node positions into a fixed rectangle. AssignLayer hides every node whose
 * energy is exactly 1.0, runs FitNodes on the remaining graph, then unhides all nodes, so the
 * hidden ones are neither measured nor moved. FitNodes shrinks the positions about the centre of
 * their bounding box, found by ComputeBounds, until each node plus half its size lies within half
 * the target's width and height. It then shifts everything onto the target centre if the box still
 * lies outside the target. All positions are read and written through the state's node data.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

/// <summary>
/// Hides nodes whose GetEnergy() is 1.0, fits the rest into the given rectangle, then restores the
/// hidden nodes.
/// </summary>
internal class BoundsFitter : ILayerAssigner
{
    private Rectangle2D bounds;

    public BoundsFitter(Rectangle2D bounds)
    {
        this.bounds = bounds;
    }

    public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
    {
        LayoutGraph layoutGraph = state.GetLayoutGraph();
        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(layoutGraph);
        NodeList nodeList = new NodeList();
        for (INodeCursor nodeCursor = layoutGraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
        {
            Node node = nodeCursor.Node;
            if (state.GetNodeData(node).GetEnergy() == 1.0)
            {
                nodeList.Add(node);
            }
        }
        // Hiding must come before FitNodes, whose node cursors would otherwise include these nodes
        // in the bounds and the scale limits.
        layoutGraphHider.Hide(nodeList);
        FitNodes(context, state);
        layoutGraphHider.UnhideAll();
    }

    internal virtual void FitNodes(OrganicLayoutContext context, OrganicLayoutState state)
    {
        LayoutGraph layoutGraph = state.GetLayoutGraph();
        if (layoutGraph.N != 0)
        {
            INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
            OrganicLayoutState.NodeData data;
            while (nodeCursor.Ok)
            {
                data = state.GetNodeData(nodeCursor.Node);
                // If any node is wider or taller than the target, no scale can make it fit, so the
                // method returns with all positions unchanged.
                if (data.GetWidth() > bounds.Width || !(data.GetHeight() <= bounds.Height))
                {
                    return;
                }
                nodeCursor.Next();
            }
            Rectangle2D currentBounds = ComputeBounds(context, state);
            double num = bounds.Width / 2.0;
            double num2 = bounds.Height / 2.0;
            // Both factors start at 1.0 and can only decrease, so nodes are pulled towards the
            // centre but never spread apart.
            double num3 = 1.0;
            double num4 = 1.0;
            INodeCursor nodeCursor2 = layoutGraph.GetNodeCursor();
            while (nodeCursor2.Ok)
            {
                data = state.GetNodeData(nodeCursor2.Node);
                double num5 = System.Math.Abs(currentBounds.CenterX - data.GetX());
                double num6 = System.Math.Abs(currentBounds.CenterY - data.GetY());
                double num7 = num - data.GetWidth() / 2.0;
                double num8 = num2 - data.GetHeight() / 2.0;
                // Each node caps the factor at its room divided by its offset. Example: a target
                // width of 100 and a node width of 20 give room 40, so a node 80 from the centre
                // gives 0.5. A node at the centre has offset 0, so with positive room the quotient
                // is positive infinity and does not lower the minimum.
                num3 = System.Math.Min(num3, num7 / num5);
                num4 = System.Math.Min(num4, num8 / num6);
                nodeCursor2.Next();
            }
            if (num3 < 1.0 || num4 < 1.0)
            {
                ScaleNodes(context, state, currentBounds.CenterX, currentBounds.CenterY, num3, num4);
            }
            currentBounds = ComputeBounds(context, state);
            double num9 = bounds.CenterX - currentBounds.CenterX;
            double num10 = bounds.CenterY - currentBounds.CenterY;
            // The shift moves the box centre onto the target centre and is skipped when the box
            // already fits, so a layout that fits keeps its place.
            if (!ContainsBounds(bounds, currentBounds))
            {
                INodeCursor nodeCursor3 = layoutGraph.GetNodeCursor();
                while (nodeCursor3.Ok)
                {
                    OrganicLayoutState.NodeData data2 = state.GetNodeData(nodeCursor3.Node);
                    data2.SetX(data2.GetX() + num9);
                    data2.SetY(data2.GetY() + num10);
                    nodeCursor3.Next();
                }
            }
        }
    }

    private static bool ContainsBounds(Rectangle2D outer, Rectangle2D inner)
    {
        // A box around one node, or around nodes in a line, has zero width or height; for such a
        // box the two opposite corners are tested as points.
        if (inner.Height != 0.0 && inner.Width != 0.0)
        {
            return outer.Contains(inner);
        }
        return outer.Contains(inner.X, inner.Y) && outer.Contains(inner.X + inner.Width, inner.Y + inner.Height);
    }

    /// <summary>
    /// The box spans only the nodes' X and Y values and ignores their widths and heights.
    /// </summary>
    internal virtual Rectangle2D ComputeBounds(OrganicLayoutContext context, OrganicLayoutState state)
    {
        double num = double.MaxValue;
        double num2 = double.MaxValue;
        double num3 = double.MinValue;
        double num4 = double.MinValue;
        for (INodeCursor nodeCursor = state.GetLayoutGraph().GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
        {
            OrganicLayoutState.NodeData data = state.GetNodeData(nodeCursor.Node);
            num = System.Math.Min(num, data.GetX());
            num2 = System.Math.Min(num2, data.GetY());
            num3 = System.Math.Max(num3, data.GetX());
            num4 = System.Math.Max(num4, data.GetY());
        }
        return new Rectangle2D(num, num2, num3 - num, num4 - num2);
    }

    internal virtual void ScaleNodes(OrganicLayoutContext context, OrganicLayoutState state, double centerX, double centerY, double scaleX, double scaleY)
    {
        // These three calls build a scaling about (centerX, centerY) that maps p to centre + scale
        // × (p − centre). Example: centre 50, scale 0.5 and x 90 give 70.
        AffineTransform transform = new AffineTransform();
        Point2D point2D = new Point2D();
        transform.Translate(centerX, centerY);
        transform.Scale(scaleX, scaleY);
        transform.Translate(0.0 - centerX, 0.0 - centerY);
        LayoutGraph layoutGraph = state.GetLayoutGraph();
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            OrganicLayoutState.NodeData data = state.GetNodeData(nodeCursor.Node);
            point2D.SetLocation(data.GetX(), data.GetY());
            transform.Transform(point2D, point2D);
            data.SetX(point2D.X);
            data.SetY(point2D.Y);
            nodeCursor.Next();
        }
    }
}
