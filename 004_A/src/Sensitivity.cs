/// <summary>
/// Computes a path target whose Z is the node target's Z negated and scaled by the layout progress
/// raised to Exponent. Create picks the plain form or ScaledSensitivity, which also sets the
/// target's weight to Scale for visible nodes.
/// </summary>
internal class Sensitivity : IPathCalculator
{
    private int exponent = 1;

    public static Sensitivity Create(bool scaled)
    {
        if (scaled) return new ScaledSensitivity();
        return new Sensitivity();
    }

    public virtual ISegmentMetrics CalculatePath(
      INodeView nodeView,
      OrganicLayoutContext context,
      ILayoutTarget target)
    {
        ISegmentMetrics metrics = nodeView.GetTarget();
        // Exponent must not be negative, since Power throws on it; with progress 0.5 and exponent
        // 2, a Z of 4 becomes -1.
        target.SetZ(-metrics.Z() * MathHelper.Power(context.GetProgress(), exponent));
        return target;
    }

    public virtual int Exponent
    {
        get { return exponent; }
        set { exponent = value; }
    }

    public class ScaledSensitivity : Sensitivity
    {
        private double scale = 1.0;

        public virtual double Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public override ISegmentMetrics CalculatePath(
          INodeView nodeView,
          OrganicLayoutContext context,
          ILayoutTarget target)
        {
            base.CalculatePath(nodeView, context, target);
            if (nodeView.IsVisible())
                target.SetWeight(scale);
            return target;
        }
    }
}
