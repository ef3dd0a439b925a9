/*
 * Returns a random jitter vector whose three components are each drawn between −1 and 1 from the
 * context's random source.
 */
namespace ForceDirected
{
  internal sealed class RandomForce : IForce
  {
    public RandomForce()
    {
    }

    public IVector3 Calculate(INodeInfo info, ILayoutContext context, IMutableVector3 result)
    {
      result.Set(context.Random.NextDouble(-1d, 1d), context.Random.NextDouble(-1d, 1d), context.Random.NextDouble(-1d, 1d));
      return result;
    }
  }
}
