/// <summary>
/// Pulls a node toward an anchor once their distance passes idealLength − strength, measuring y
/// distances divided by aspectValue / idealLength. Inside that distance the target is left
/// unchanged.
/// </summary>
internal class ElasticEdgeForce : IPathCalculator
{
    private double strength;
    private double idealLength;
    private double aspectValue;
    private ISegmentMetrics anchorPoint;

    public ElasticEdgeForce()
    {
        anchorPoint = new Point3F();
    }

    public ElasticEdgeForce(ISegmentMetrics anchor, double strengthValue, double length, double aspect)
    {
        anchorPoint = new Point3F();
        strength = strengthValue;
        idealLength = length;
        aspectValue = aspect;
        // The anchor passed in replaces the point created two lines earlier, so this object keeps
        // the caller's instance.
        anchorPoint = anchor;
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

    public virtual double IdealLength
    {
        get
        {
            return idealLength;
        }
        set
        {
            idealLength = value;
        }
    }

    public virtual double AspectValue
    {
        get
        {
            return aspectValue;
        }
        set
        {
            aspectValue = value;
        }
    }

    public virtual ISegmentMetrics AnchorPoint
    {
        get
        {
            return anchorPoint;
        }
        set
        {
            anchorPoint = value;
        }
    }

    public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target)
    {
        var position = nodeView.GetTarget();
        // Dividing dy by this ratio before measuring, then multiplying the force's y back by it,
        // makes vertical distance count in proportion to aspectValue.
        var aspect = aspectValue / idealLength;
        var dx = anchorPoint.X() - position.X();
        var dy = anchorPoint.Y() - position.Y();
        dy /= aspect;
        var distance = System.Math.Sqrt(dx * dx + dy * dy);
        var slack = idealLength - strength;
        // A non-positive strength or slack disables the pull. Requiring distance ≥ slack > 0 also
        // keeps distance above zero for the divisions below. Example: idealLength 100 and strength
        // 20 give slack 80, and a distance of 100 gives factor (100 − 80) / 20 = 1, a unit pull
        // toward the anchor.
        if (!(strength <= 0d) && !(slack <= 0d) && distance >= slack)
        {
            var factor = (distance - slack) / strength;
            var forceX = dx / distance * factor;
            var forceY = dy / distance * factor;
            forceY *= aspect;
            target.SetX(forceX);
            target.SetY(forceY);
            target.SetZ(0d);
            return target;
        }
        return target;
    }
}
