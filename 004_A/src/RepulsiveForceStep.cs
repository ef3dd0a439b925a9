/// <summary>
/// Computes, for one node, the summed force from every out-edge of every other node, skipping edges
/// that end at the node itself, and writes the total into target. Each edge's contribution is split
/// into a part along the edge and a part normal to it, from the node's offset to the edge's source.
/// It is scaled by a weight built from nodeSize, the node's radius and the edge's preferred length.
/// With UseBoundingBox set, only edges whose 2D segment meets a square around the node count. Every
/// call walks all nodes and their out-edges.
/// </summary>
internal class RepulsiveForceStep : IPathCalculator
{
    private bool useBoundingBox;
    private double nodeSize = 50d;

    public virtual bool UseBoundingBox
    {
        get
        {
            return useBoundingBox;
        }
        set
        {
            useBoundingBox = value;
        }
    }

    public virtual double NodeSize
    {
        get
        {
            return nodeSize;
        }
        set
        {
            nodeSize = value;
        }
    }

    public RepulsiveForceStep()
    {
    }

    public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target)
    {
        var node = nodeView.GetNode();
        var view = context.GetGraphInterface();
        var position = nodeView.GetTarget();
        var x = position.X();
        var y = position.Y();
        var z = position.Z();
        // The box spans five node sizes on each side of the node; with the default 50 it is 500
        // units wide.
        var range = nodeSize * 5d;
        var boxX = x - range;
        var boxY = y - range;
        var boxSize = 2d * range;
        var forceX = 0d;
        var forceY = 0d;
        var forceZ = 0d;
        var nodeCursor = view.GetLayoutGraph().GetNodeCursor();
        while (nodeCursor.Ok)
        {
            var other = nodeCursor.Node;
            // The node's own out-edges are skipped, and nodes without out-edges are skipped
            // because they contribute only through their edges.
            if (other != node && other.FirstOutEdge != null)
            {
                var sourcePosition = view.GetNodeView(other).GetTarget();
                var sourceX = sourcePosition.X();
                var sourceY = sourcePosition.Y();
                var sourceZ = sourcePosition.Z();
                var dx = x - sourceX;
                var dy = y - sourceY;
                var dz = z - sourceZ;
                // The distance is floored at 0.001, so a node sitting on the source does not
                // divide by zero.
                var sourceDistance = System.Math.Max(System.Math.Sqrt(dx * dx + dy * dy + dz * dz), 0.001d);
                var inverseSourceDistance = 1.0d / sourceDistance;
                var edge = other.FirstOutEdge;
                while (edge != null)
                {
                    if (node != edge.Target)
                    {
                        var edgeValue = view.GetEdgeView(edge).GetPreferredLength();
                        var reach = nodeSize + nodeView.GetRadius();
                        // weight is the hypotenuse of reach and preferred length; for example,
                        // nodeSize 50, radius 10 and preferred length 80 give sqrt(60² + 80²) =
                        // 100.
                        var weight = System.Math.Sqrt(reach * reach + edgeValue * edgeValue);
                        var targetPosition = view.GetNodeView(edge.Target).GetTarget();
                        // The box test uses only x and y and ignores z.
                        if (!(useBoundingBox && !zaldaNia.Algorithms.Geometry.LineSegment.BoxIntersectsSegment(boxX, boxY, boxX + boxSize, boxY + boxSize, sourceX, sourceY, targetPosition.X(), targetPosition.Y())))
                        {
                            var edgeX = targetPosition.X() - sourceX;
                            var edgeY = targetPosition.Y() - sourceY;
                            var edgeZ = targetPosition.Z() - sourceZ;
                            var edgeLength = System.Math.Sqrt(edgeX * edgeX + edgeY * edgeY + edgeZ * edgeZ);
                            // Edges shorter than 0.001 are skipped, since their direction is
                            // undefined.
                            if (!(edgeLength < 0.001d))
                            {
                                var inverseEdgeLength = 1.0d / edgeLength;
                                // projection is the length of the offset along the edge; normal is
                                // the offset minus that part, so it is perpendicular to the edge.
                                var projection = (dx * edgeX + dy * edgeY + dz * edgeZ) * inverseEdgeLength;
                                var projectionFactor = -projection * inverseEdgeLength;
                                var normalX = dx + projectionFactor * edgeX;
                                var normalY = dy + projectionFactor * edgeY;
                                var normalZ = dz + projectionFactor * edgeZ;
                                var normalSquared = normalX * normalX + normalY * normalY + normalZ * normalZ;
                                // The squared normal is floored so that a node on the edge's line
                                // does not divide by zero.
                                if (normalSquared < 0.001d)
                                {
                                    normalSquared = 0.001d;
                                }
                                // Example: source (0, 0), target (10, 0), node (3, 4) give
                                // projection 3, normal (0, 4), normalSquared 16, along −3 and
                                // alongEnd 7. inverseTargetDistance is then 1 / sqrt(65), the
                                // node's distance to the target, and inverseSourceDistance is 1 /
                                // 5.
                                var along = -projection;
                                var alongEnd = along + edgeLength;
                                var inverseTargetDistance = 1.0d / System.Math.Sqrt(alongEnd * alongEnd + normalSquared);
                                var edgeFactor = (inverseTargetDistance - inverseSourceDistance) * inverseEdgeLength * weight;
                                var normalFactor = (alongEnd * inverseTargetDistance - along * inverseSourceDistance) * weight / normalSquared;
                                forceX += edgeX * edgeFactor + normalX * normalFactor;
                                forceY += edgeY * edgeFactor + normalY * normalFactor;
                                forceZ += edgeZ * edgeFactor + normalZ * normalFactor;
                            }
                        }
                    }
                    edge = edge.NextOutEdge;
                }
            }
            nodeCursor.Next();
        }
        // The target is overwritten with the total, which is zero when no edge qualifies.
        target.SetPosition(forceX, forceY, forceZ);
        return target;
    }
}
