/*
 * Aligns a hierarchic layout to a grid whose spacing is gridSize, and does nothing when that size
 * is zero or negative. SnapUp, SnapDown and GetGridReference place single values or nodes on the
 * grid. SnapNodes and RestoreNodes work as a pair sharing three node maps. SnapNodes records the
 * original state of each label node and each bend node wider than 1, then widens that node so its
 * ports land on grid lines. RestoreNodes, run later on the same instance, reads the maps back to
 * undo the widening.
 */
using zaldaNia.Layout.Hierarchic;
internal class GridSnapper {
    private readonly double gridSize;

    private readonly sbyte layoutOrientation;

    private readonly int mirrorMask;

    /// <summary>
    /// Size each snapped node had before SnapNodes widened it.
    /// </summary>
    private readonly zaldaNia.Algorithms.INodeMap originalSizes;

    /// <summary>
    /// Relative target point of the node's first incoming edge before snapping; RestoreNodes also
    /// reuses its x for the first outgoing edge.
    /// </summary>
    private readonly zaldaNia.Algorithms.INodeMap originalTargetPoints;

    /// <summary>
    /// Signed center shift per snapped node, the gap between original and snapped port x.
    /// </summary>
    private readonly zaldaNia.Algorithms.INodeMap centerOffsets;

    internal GridSnapper(double gridSize, sbyte layoutOrientation, int mirrorMask) {
        this.gridSize = gridSize;
        this.layoutOrientation = layoutOrientation;
        this.mirrorMask = mirrorMask;
        originalSizes = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        originalTargetPoints = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        centerOffsets = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
    }

    internal virtual double GetGridSize() {
        return gridSize;
    }

    /// <summary>
    /// Rounds up to a grid multiple, e.g. grid 10 turns 23 into 30 and -23 into -20; the double
    /// extremes pass through unchanged.
    /// </summary>
    internal virtual double SnapUp(double value) {
        if (IsEnabled() && value != double.MaxValue && value != double.MinValue) {
            double grid = GetGridSize();
            return System.Math.Ceiling(value / grid) * grid;
        }
        return value;
    }

    /// <summary>
    /// Rounds down instead: grid 10 turns 23 into 20 and -23 into -30.
    /// </summary>
    internal virtual double SnapDown(double value) {
        if (IsEnabled() && value != double.MaxValue && value != double.MinValue) {
            double grid = GetGridSize();
            return System.Math.Floor(value / grid) * grid;
        }
        return value;
    }

    internal virtual zaldaNia.Algorithms.Geometry.YPoint GetGridReference(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.INodeData nodeData) {
        if (IsEnabled()) {
            zaldaNia.Algorithms.Geometry.YPoint reference = nodeData.NodeLayoutDescriptor.GetGridReferenceForLayoutOrientation(layoutOrientation, mirrorMask);
            zaldaNia.Layout.INodeLayout layout = graph.GetNodeLayout(node);
            double oldX = layout.X;
            double oldY = layout.Y;
            // Location is the top-left corner, so this puts the node's center at the negated
            // reference point; the returned point is how far the node moved.
            layout.SetLocation(-layout.Width * 0.5 - reference.X, -layout.Height * 0.5 - reference.Y);
            return new zaldaNia.Algorithms.Geometry.YPoint(layout.X - oldX, layout.Y - oldY);
        }
        return zaldaNia.Algorithms.Geometry.YPoint.Origin;
    }

    internal virtual bool IsEnabled() {
        return gridSize > 0d;
    }

    /// <summary>
    /// Widens each qualifying node symmetrically so its port x, relative to the center, becomes a
    /// grid multiple.
    /// </summary>
    internal virtual void SnapNodes(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayoutDataProvider dataProvider) {
        if (!IsEnabled()) {
            return;
        }
        double grid = GetGridSize();
        zaldaNia.Algorithms.INodeCursor cursor = graph.GetNodeCursor();
        while (cursor.Ok) {
            zaldaNia.Algorithms.Node node = cursor.Node;
            // Only the first incoming and first outgoing edge are read and moved.
            if (NeedsSnapping(node, graph, dataProvider)) {
                zaldaNia.Algorithms.Edge inEdge = node.FirstInEdge;
                zaldaNia.Algorithms.Edge outEdge = node.FirstOutEdge;
                zaldaNia.Algorithms.Geometry.YDimension size = graph.GetSize(node);
                zaldaNia.Algorithms.Geometry.YPoint targetPoint = graph.GetTargetPointRel(inEdge);
                originalSizes.Set(node, size);
                originalTargetPoints.Set(node, targetPoint);
                double distance = System.Math.Abs(targetPoint.X);
                double remainder = distance % grid;
                // Example: grid 10 and target x -13 give distance 13, remainder 3, snapped 20 and
                // delta 7, so the offset is -7 and both ports move to x -20.
                double snapped = remainder == 0d ? distance : distance + grid - remainder;
                double delta = snapped - distance;
                double offset;
                double portX;
                if (targetPoint.X > 0d) {
                    offset = delta;
                    portX = snapped;
                } else {
                    offset = -delta;
                    portX = -snapped;
                }
                centerOffsets.SetDouble(node, offset);
                // Adding delta on both sides keeps the center fixed while the node reaches the new
                // port x.
                double newWidth = size.Width + 2d * delta;
                graph.SetSize(node, newWidth, size.Height);
                graph.SetSourcePointRel(outEdge, new zaldaNia.Algorithms.Geometry.YPoint(portX, graph.GetSourcePointRel(outEdge).Y));
                graph.SetTargetPointRel(inEdge, new zaldaNia.Algorithms.Geometry.YPoint(portX, targetPoint.Y));
            }
            cursor.Next();
        }
    }

    /// <summary>
    /// Reads the maps that SnapNodes filled, so it must follow SnapNodes.
    /// </summary>
    internal virtual void RestoreNodes(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayoutDataProvider dataProvider) {
        if (!IsEnabled()) {
            return;
        }
        zaldaNia.Algorithms.INodeCursor cursor = graph.GetNodeCursor();
        while (cursor.Ok) {
            zaldaNia.Algorithms.Node node = cursor.Node;
            if (NeedsSnapping(node, graph, dataProvider)) {
                zaldaNia.Algorithms.Geometry.YPoint center = graph.GetCenter(node);
                zaldaNia.Algorithms.Geometry.YPoint targetPoint = (zaldaNia.Algorithms.Geometry.YPoint)originalTargetPoints.Get(node);
                zaldaNia.Algorithms.Edge inEdge = node.FirstInEdge;
                zaldaNia.Algorithms.Edge outEdge = node.FirstOutEdge;
                graph.SetSize(node, (zaldaNia.Algorithms.Geometry.YDimension)originalSizes.Get(node));
                graph.SetSourcePointRel(outEdge, new zaldaNia.Algorithms.Geometry.YPoint(targetPoint.X, graph.GetSourcePointRel(outEdge).Y));
                graph.SetTargetPointRel(inEdge, targetPoint);
                double offset = centerOffsets.GetDouble(node);
                // Shifting by the offset keeps the ports at the same absolute x: with the example
                // above the port sat at center - 20, and the new center (center - 7) plus the
                // restored x of -13 gives the same spot.
                graph.SetCenter(node, center.X + offset, center.Y);
            }
            cursor.Next();
        }
    }

    private static bool NeedsSnapping(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Hierarchic.ILayoutDataProvider dataProvider) {
        sbyte type = (sbyte)dataProvider.GetNodeData(node).Type;
        // && binds tighter than ||, so label nodes always qualify and bend nodes only when wider
        // than 1.
        return type == (sbyte) NodeDataType.Label || type == (sbyte) NodeDataType.Bend && graph.GetWidth(node) > 1d;
    }

    internal static GridSnapper GetInstance(zaldaNia.Layout.LayoutGraph graph) {
        return (GridSnapper)graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.GridSupportDpKey).Get(graph);
    }

    /// <summary>
    /// Falls back to PortAssignmentMode.Default when snapping is off or no descriptor exists for
    /// the node.
    /// </summary>
    internal virtual PortAssignmentMode GetPortAssignment(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph) {
        if (IsEnabled()) {
            zaldaNia.Algorithms.IDataProvider provider = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey);
            if (provider != null) {
                NodeLayoutDescriptor descriptor = (NodeLayoutDescriptor)provider.Get(node);
                if (descriptor != null) {
                    return descriptor.PortAssignment;
                }
            }
        }
        return PortAssignmentMode.Default;
    }
}
