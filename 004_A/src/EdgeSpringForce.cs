/*
 * Computes the attraction a node's edges exert on it. For every incident edge other than a
 * self-loop, the vector from the node's target position toward the neighbour's is scaled to length
 * (distance / preferred length) ^ exponent and passed to the target, which is reset first.
 */
using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;

internal class EdgeSpringForce : IPathCalculator {
  public virtual int GetExponent() {
    return exponent;
  }

  public virtual void SetExponent(int value) {
    exponent = value;
  }

  public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target) {
    Node node = nodeView.GetNode();
    ISegmentMetrics position = nodeView.GetTarget();
    target.Reset();
    IEdgeCursor edgeCursor = node.GetEdgeCursor();
    while (edgeCursor.Ok) {
      Edge edge = edgeCursor.Edge;
      Node other = edge.Opposite(node);
      if (other != node) {
        INodeView otherView = context.GetGraphInterface().GetNodeView(other);
        double length = context.GetGraphInterface().GetEdgeView(edge).GetPreferredLength();
        ISegmentMetrics otherPosition = otherView.GetTarget();
        double dx = otherPosition.X()-position.X();
        double dy = otherPosition.Y()-position.Y();
        double dz = otherPosition.Z()-position.Z();
        double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
        // Coincident ends give no direction and would divide by zero in the default case.
        if (!(distance < 0.001)) {
          if (length == 0.0) {
            // A zero preferred length is raised to 0.001 so the divisions stay finite.
            length = 0.001;
          }
          double factor;
          switch (exponent) {
            // Example: distance 10, length 5, dx 6, dy 8 gives factor 0.4 and vector (2.4, 3.2),
            // whose length is 4 = (10/5)^2.
            case 2:
              factor = distance/(length*length);
              break;
            case 1:
              factor = 1.0/length;
              break;
            default:
              factor = MathHelper.Power(distance/length, exponent)/distance;
              break;
          }
          target.SetBounds(dx * factor, dy * factor, dz * factor);
        }
      }
      edgeCursor.Next();
    }
    return target;
  }

  private int exponent = 1;
}
