/*
 * Returns a force pointing from the node's position to the layout center, written into the
 * caller's result vector and returned.
 */
namespace ForceDirected
{
  internal sealed class CenterForce : IForce
  {
    public CenterForce()
    {
    }

    public IVector3 Calculate(INodeInfo info, ILayoutContext context, IMutableVector3 result)
    {
      IVector3 center = context.State.Center;
      center.Subtract(info.Position, result);
      return result;
    }
  }
}
