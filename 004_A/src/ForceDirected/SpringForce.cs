/*
 * Pulls a node toward each neighbor across its edges, clearing the result first. Self-loops are
 * skipped, as are neighbors closer than 0.001, and the pull grows with the ratio of current
 * distance to the edge's preferred length.
 */
using System;

namespace ForceDirected
{
  internal sealed class SpringForce : IForce
  {
    private int exponent = 1;

    public SpringForce()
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
      result.Reset();
      for (IEdgeCursor cursor = node.GetEdgeCursor(); cursor.Ok; cursor.Next())
      {
        GraphEdge edge = cursor.Edge;
        GraphNode other = edge.Opposite(node);
        if (other == node)
        {
          continue;
        }
        LayoutState state = context.State;
        INodeInfo otherInfo = state.GetNodeInfo(other);
        double length = state.GetEdgeInfo(edge).PreferredLength;
        IVector3 otherPosition = otherInfo.Position;
        double dx = otherPosition.X - position.X;
        double dy = otherPosition.Y - position.Y;
        double dz = otherPosition.Z - position.Z;
        double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
        if (distance < 0.001)
        {
          continue;
        }
        // A zero preferred length is replaced by 0.001 to avoid dividing by zero.
        if (length == 0d)
        {
          length = 0.001;
        }
        // The pull has magnitude (distance / length)^exponent. Example: length 10, distance 20,
        // exponent 2 gives factor 0.2, so the pull toward the neighbor has magnitude 4.
        double factor;
        switch (exponent)
        {
          case 1:
            factor = 1d / length;
            break;
          case 2:
            factor = distance / (length * length);
            break;
          default:
            factor = MathUtil.Power(distance / length, exponent) / distance;
            break;
        }
        result.Add(dx * factor, dy * factor, dz * factor);
      }
      return result;
    }
  }
}
