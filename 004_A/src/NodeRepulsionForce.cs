/*
 * Computes the repulsion on a node from the graph's other, unselected nodes. The vector pointing
 * away from each such node is scaled to length (data width / gap) ^ exponent and passed to the
 * target, where gap is the distance between the two circles given by the nodes' radii.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal class NodeRepulsionForce : IPathCalculator {
  public virtual int GetExponent() {
    return exponent;
  }

  public virtual void SetExponent(int value) {
    exponent = value;
  }

  public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target) {
    Node node = nodeView.GetNode();
    ISegmentMetrics position = nodeView.GetTarget();
    ILayoutGraphView graphView = context.GetGraphInterface();
    double radius = nodeView.GetRadius();
    INodeCursor nodeCursor = graphView.GetLayoutGraph().GetNodeCursor();
    while (nodeCursor.Ok) {
      Node other = nodeCursor.Node;
      if (other != node) {
        INodeView otherView = graphView.GetNodeView(other);
        if (!otherView.IsSelected()) {
          ISegmentMetrics otherPosition = otherView.GetTarget();
          double dx = position.X()-otherPosition.X();
          double dy = position.Y()-otherPosition.Y();
          double dz = position.Z()-otherPosition.Z();
          double distance = Math.Sqrt(dx*dx+dy*dy+dz*dz);
          // Nodes at the same position are skipped, because the direction is undefined and the
          // factor would divide by zero.
          if (distance != 0.0) {
            double otherRadius = otherView.GetRadius();
            // Overlapping circles are clamped to a gap of 0.001, which gives a very strong push.
            double gap = Math.Max(distance-(radius+otherRadius), 0.001);
            double scale = context.GetDataWidth();
            double factor;
            switch (exponent) {
              // Example: data width 10, radii 1 and 1, and distance 7 give gap 5 and a pushed
              // length of (10/5)^2 = 4.
              case 2:
                factor = scale*scale/(gap*gap*distance);
                break;
              case 1:
                factor = scale/(gap*distance);
                break;
              default:
                factor = MathHelper.Power(scale/gap, exponent)/distance;
                break;
            }
            target.SetBounds(dx * factor, dy * factor, dz * factor);
          }
        }
      }
      nodeCursor.Next();
    }
    return target;
  }

  private int exponent = 2;
}
