/*
 * Pushes nodes back toward the z = 0 plane with a Z force of −z times PlanarityStrength raised to
 * Exponent; Weighted also multiplies that result by Factor for emphasized nodes.
 */
namespace ForceDirected
{
  internal class PlanarizingForce : IForce
  {
    private int exponent = 1;

    public PlanarizingForce()
    {
    }

    public virtual IVector3 Calculate(INodeInfo info, ILayoutContext context, IMutableVector3 result)
    {
      IVector3 position = info.Position;
      // Only Z is set, so X and Y keep whatever the result held. Example: z = 4, strength 0.5,
      // exponent 1 gives −2.
      result.SetZ(-position.Z * MathUtil.Power(context.PlanarityStrength, exponent));
      return result;
    }

    public virtual int Exponent
    {
      get { return exponent; }
      set { exponent = value; }
    }

    public sealed class Weighted : PlanarizingForce
    {
      private double factor = 1d;

      public Weighted()
      {
      }

      public double Factor
      {
        get { return factor; }
        set { factor = value; }
      }

      public override IVector3 Calculate(INodeInfo info, ILayoutContext context, IMutableVector3 result)
      {
        base.Calculate(info, context, result);
        if (info.IsEmphasized)
        {
          result.Scale(factor);
        }
        return result;
      }
    }
  }
}
