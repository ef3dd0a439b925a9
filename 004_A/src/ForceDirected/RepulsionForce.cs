/*
 * Sums pushes away from every other non-ignored node into the result without clearing it first.
 * Strength depends on the gap between node surfaces (center distance minus both radii) relative to
 * the preferred distance.
 */
using System;

namespace ForceDirected
{
  internal sealed class RepulsionForce : IForce
  {
    private int exponent = 2;

    public RepulsionForce()
    {
    }

    public int Exponent
    {
      get { return exponent; }
      set { exponent = value; }
    }

    public IVector3 Calculate(INodeInfo info, ILayoutContext context, IMutableVector3 result)
    {
      GraphNode node = info.Node;
      IVector3 position = info.Position;
      LayoutState state = context.State;
      double radius = info.Radius;
      for (INodeCursor cursor = state.Graph.GetNodeCursor(); cursor.Ok; cursor.Next())
      {
        GraphNode other = cursor.Node;
        if (other == node)
        {
          continue;
        }
        INodeInfo otherInfo = state.GetNodeInfo(other);
        if (otherInfo.IsIgnored)
        {
          continue;
        }
        IVector3 otherPosition = otherInfo.Position;
        double dx = position.X - otherPosition.X;
        double dy = position.Y - otherPosition.Y;
        double dz = position.Z - otherPosition.Z;
        double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
        // Coincident nodes have no direction to push along, so they are skipped.
        if (distance == 0d)
        {
          continue;
        }
        double otherRadius = otherInfo.Radius;
        // The floor of 0.001 gives overlapping nodes a large but finite push instead of a zero or
        // negative divisor.
        double gap = Math.Max(distance - (radius + otherRadius), 0.001);
        double preferredDistance = context.PreferredDistance;
        double factor;
        // Dividing by distance normalizes (dx, dy, dz), so the push has magnitude (preferred /
        // gap)^exponent. Example: preferred 10, gap 5, exponent 2 gives 4.
        switch (exponent)
        {
          case 1:
            factor = preferredDistance / (gap * distance);
            break;
          case 2:
            factor = preferredDistance * preferredDistance / (gap * gap * distance);
            break;
          default:
            factor = MathUtil.Power(preferredDistance / gap, exponent) / distance;
            break;
        }
        result.Add(dx * factor, dy * factor, dz * factor);
      }
      return result;
    }
  }
}
