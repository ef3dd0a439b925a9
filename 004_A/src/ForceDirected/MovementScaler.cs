/*
 * Turns a node's direction into a movement vector of length (1 − damping) × magnitude × scale and
 * stores it through SetMovement; zero magnitude, damping of exactly 1 or a zero direction leave
 * the movement untouched.
 */
using System;

namespace ForceDirected
{
  internal sealed class MovementScaler : INodeDataHandler
  {
    private double scale;

    internal MovementScaler() : this(100d)
    {
    }

    internal MovementScaler(double scale)
    {
      this.scale = scale;
    }

    public double Scale
    {
      get { return scale; }
      set { scale = value; }
    }

    public void Handle(LayoutData.NodeData data, ILayoutContext context, IMutableVector3 result)
    {
      if (data.SquaredMagnitude == 0d)
      {
        return;
      }
      if (data.Damping == 1d)
      {
        return;
      }
      double magnitude = Math.Sqrt(data.SquaredMagnitude);
      if (magnitude == 0d)
      {
        return;
      }
      IVector3 direction = data.Direction;
      if (direction.IsZero)
      {
        return;
      }
      result.Set(direction.X, direction.Y, direction.Z);
      result.Normalize();
      // Example: damping 0.5, squared magnitude 4 (magnitude 2) and scale 100 give a movement of
      // length 0.5 × 2 × 100 = 100.
      result.Scale((1d - data.Damping) * magnitude * scale);
      data.SetMovement(result);
    }
  }
}
