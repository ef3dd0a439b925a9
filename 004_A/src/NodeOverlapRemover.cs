/// <summary>
/// Shrinks the layout toward the centre of an ellipse until node corners fit inside it, ignoring
/// nodes whose energy is 1.
/// </summary>
internal class NodeOverlapRemover : ILayerAssigner
{
    /// <summary>
    /// Ellipse centre and radii in layout coordinates; ComputeOverlap divides by both radii, so
    /// they must be non-zero.
    /// </summary>
    private double centerX;
    private double centerY;
    private double radiusX;
    private double radiusY;

    public NodeOverlapRemover(double x, double y, double horizontalRadius, double verticalRadius)
    {
        centerX = x;
        centerY = y;
        radiusX = horizontalRadius;
        radiusY = verticalRadius;
    }

    /// <summary>
    /// Energy-1 nodes are hidden first, so the node cursors in ScaleIntoBounds skip them; they
    /// neither limit the scale nor move. UnhideAll restores them afterwards.
    /// </summary>
    public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
    {
        var graph = state.GetLayoutGraph();
        var layoutGraphHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
        var hiddenNodes = new zaldaNia.Algorithms.NodeList();
        var nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            var node = nodeCursor.Node;
            if (state.GetNodeData(node).GetEnergy() == 1d)
            {
                hiddenNodes.Add(node);
            }
            nodeCursor.Next();
        }
        layoutGraphHider.Hide(hiddenNodes);
        ScaleIntoBounds(context, state);
        layoutGraphHider.UnhideAll();
    }

    private void ScaleIntoBounds(OrganicLayoutContext context, OrganicLayoutState state)
    {
        // The scale starts at 1 and takes the minimum over all four corners of every visible node;
        // a result of 1 means no corner needs pulling in, and nothing moves.
        var scale = 1.0d;
        var graph = state.GetLayoutGraph();
        var nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            var nodeView = state.GetNodeView(nodeCursor.Node);
            var halfWidth = nodeView.GetWidth() * 0.5d;
            var x = nodeView.GetX();
            var halfHeight = nodeView.GetHeight() * 0.5d;
            var y = nodeView.GetY();
            scale = System.Math.Min(scale, ComputeOverlap(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight));
            scale = System.Math.Min(scale, ComputeOverlap(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, halfHeight));
            scale = System.Math.Min(scale, ComputeOverlap(centerX, centerY, radiusX, radiusY, x, y, halfWidth, -halfHeight));
            scale = System.Math.Min(scale, ComputeOverlap(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, -halfHeight));
            // ComputeOverlap never returns less than 0, so once the scale reaches 0 no further
            // node can change it.
            if (scale == 0d)
            {
                break;
            }
            nodeCursor.Next();
        }
        if (scale < 1d)
        {
            var nodeCursor2 = graph.GetNodeCursor();
            while (nodeCursor2.Ok)
            {
                var nodeData = state.GetNodeData(nodeCursor2.Node);
                var oldX = nodeData.GetX();
                var oldY = nodeData.GetY();
                // Positions are scaled about the ellipse centre; for example, centre (0, 0), scale
                // 0.5 and a node at (200, 100) give (100, 50).
                var newX = centerX + (oldX - centerX) * scale;
                var newY = centerY + (oldY - centerY) * scale;
                nodeData.SetX(newX);
                nodeData.SetY(newY);
                nodeCursor2.Next();
            }
        }
    }

    /// <summary>
    /// Works in coordinates divided by the radii, where the ellipse becomes the unit circle.
    /// Returns 1 when the corner is inside; for example, centre (0, 0), radii 100 and 50, and
    /// corner (60, 30) give 0.36 + 0.36 ≤ 1. Otherwise it returns a value in [0, 1]:
    /// (centerDistance − hitDistance) / centerDistance when the computed point lies closer to the
    /// corner than the node centre is to the ellipse centre, and 0 when there is no real root or
    /// the point is farther.
    /// </summary>
    internal static double ComputeOverlap(double ellipseX, double ellipseY, double ellipseRadiusX, double ellipseRadiusY, double x, double y, double offsetX, double offsetY)
    {
        var cornerX = x + offsetX;
        var cornerY = y + offsetY;
        var scaledCornerX = (cornerX - ellipseX) / ellipseRadiusX;
        var scaledCornerY = (cornerY - ellipseY) / ellipseRadiusY;
        if (scaledCornerX * scaledCornerX + scaledCornerY * scaledCornerY <= 1.0d)
        {
            return 1.0d;
        }
        var scaledCenterX = (x - ellipseX) / ellipseRadiusX;
        var scaledCenterY = (y - ellipseY) / ellipseRadiusY;
        var centerDistance = System.Math.Sqrt(scaledCenterX * scaledCenterX + scaledCenterY * scaledCenterY);
        var deltaX = scaledCornerX - scaledCenterX;
        var deltaY = scaledCornerY - scaledCenterY;
        // The start point works out to the node centre and the end point to the corner, both in
        // circle coordinates.
        var startX = scaledCornerX - deltaX;
        var startY = scaledCornerY - deltaY;
        var endX = deltaX + startX;
        var endY = deltaY + startY;
        var radius = 1.0d;
        var lengthSquared = startX * startX + startY * startY;
        var cross = deltaX * endY - endX * deltaY;
        var discriminant = 1.0f * lengthSquared - cross * cross;
        if (!(discriminant < 0.0d))
        {
            var root = System.Math.Sqrt(discriminant);
            var hitX = (cross * startY + startX * root) / lengthSquared;
            var hitY = (-cross * startX + startY * root) / lengthSquared;
            var diffX = hitX - scaledCornerX;
            var diffY = -1.0d + radius + hitY - scaledCornerY;
            var hitDistance = System.Math.Sqrt(diffX * diffX + diffY * diffY);
            if (hitDistance < centerDistance)
            {
                return (centerDistance - hitDistance) / centerDistance;
            }
            return 0.0d;
        }
        return 0.0d;
    }
}
