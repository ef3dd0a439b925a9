/*
 * Sums the forces that a subclass supplies for a node: each force writes into one shared scratch
 * vector, which is then added into the caller's result.
 */
namespace ForceDirected
{
  internal abstract class ForceCollection : IForce
  {
    private IMutableVector3 temp;

    protected abstract IItemList GetForces(INodeInfo info, ILayoutContext context);

    public virtual IVector3 Calculate(INodeInfo info, ILayoutContext context, IMutableVector3 result)
    {
      IItemList forces = GetForces(info, context);
      if (forces != null && !forces.IsEmpty)
      {
        for (int i = 0; i < forces.Count; i++)
        {
          IForce force = (IForce)forces.Get(i);
          // The reset is needed because some forces only touch part of the vector
          // (PlanarizingForce sets only Z) or add into it (RepulsionForce), so values left by the
          // previous force would leak in.
          temp.Reset();
          result.Add(force.Calculate(info, context, temp));
        }
      }
      return result;
    }

    public ForceCollection()
    {
      temp = new Vector3();
    }
  }
}
