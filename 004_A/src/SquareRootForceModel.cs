/// <summary>
/// Moves a node along its current force, with a weight of (1 − energy) × sqrt(weight) × strength.
/// It does nothing when the weight is zero, the energy is 1 or the force is empty. The target is
/// filled from the force, given that weight and passed to OffsetPosition.
/// </summary>
internal class SquareRootForceModel : ILayerHandler
{
    private double strength;

    internal SquareRootForceModel()
        : this(100d)
    {
    }

    /// <summary>
    /// Strength multiplies the square root of each node's weight; the default constructor passes
    /// 100.
    /// </summary>
    internal SquareRootForceModel(double value)
    {
        strength = value;
    }

    public virtual double Strength
    {
        get
        {
            return strength;
        }
        set
        {
            strength = value;
        }
    }

    public virtual void Apply(OrganicLayoutState.NodeData nodeData, OrganicLayoutContext context, ILayoutTarget target)
    {
        if (nodeData.GetWeight() == 0d)
        {
            return;
        }
        // Nodes whose energy is 1 are skipped; the weight factor (1 - energy) would be zero for them.
        if (nodeData.GetEnergy() == 1d)
        {
            return;
        }
        var root = System.Math.Sqrt(nodeData.GetWeight());
        if (root == 0d)
        {
            return;
        }
        // An empty force has no direction to move along, so the node stays where it is.
        ISegmentMetrics direction = nodeData.GetForce();
        if (direction.IsEmpty())
        {
            return;
        }
        target.SetPosition(direction.X(), direction.Y(), direction.Z());
        target.Clear();
        // Example: weight 4, energy 0.5, strength 100 gives (1 - 0.5) * 2 * 100 = 100.
        target.SetWeight((1d - nodeData.GetEnergy()) * root * strength);
        nodeData.OffsetPosition(target);
    }
}
