/*
 * Mutable three-part vector that ciH's force loop reuses as its per-step force accumulator.
 */
namespace k
{
    public partial class ciH
    {
        internal sealed class ForceVector
        {
            public double X;
            public double Y;
            public double Z;
        }
    }
}
