/// <summary>
/// Builds five WeightedCalculator force models, each wrapping a core calculator with a curve, a
/// range and a factor, and adds all of them to the layouter in Handle. The public properties
/// forward to each calculator's Factor and TimeModel. The step-count properties cast a calculator's
/// Core to its concrete type. ApplyQuality turns one quality number into the iteration budget and
/// both step counts.
/// </summary>
internal class LayoutSettings : LayoutFeature
{
    internal WeightedCalculator nodeSpacing;
    internal WeightedCalculator edgeSpacing;
    internal WeightedCalculator attractionValue;
    internal WeightedCalculator dampingValue;
    internal WeightedCalculator iterationBudget;

    public LayoutSettings()
    {
        // nodeSpacing wraps what CreateNodeSettings returns (an EdgeSpringForce by default), and
        // edgeSpacing wraps a NodeRepulsionForce; the step properties below rely on these types.
        nodeSpacing = new WeightedCalculator(CreateNodeSettings(), WeightedCalculator.DefaultCurve, 0d, 50d);
        nodeSpacing.TimeModel = WeightedCalculator.SpacingCurve;
        nodeSpacing.Factor = 1d;
        edgeSpacing = new WeightedCalculator(CreateEdgeSettings(), WeightedCalculator.DefaultCurve, 0d, 50d);
        edgeSpacing.TimeModel = WeightedCalculator.SpacingCurve;
        edgeSpacing.Factor = 1d;
        attractionValue = new WeightedCalculator(CreateAttractionSettings(), WeightedCalculator.DefaultCurve, 0d, 200d);
        attractionValue.TimeModel = WeightedCalculator.AttractionCurve;
        attractionValue.Factor = 0.3d;
        iterationBudget = new WeightedCalculator(CreateBudgetSettings(), WeightedCalculator.DefaultCurve, 0d, 10000d);
        iterationBudget.TimeModel = WeightedCalculator.SpacingCurve;
        // The iteration budget starts switched off; ApplyQuality turns it on only for quality 0.7
        // or more.
        iterationBudget.Factor = 0d;
        dampingValue = new WeightedCalculator(new RandomPerturbation(), WeightedCalculator.DefaultCurve, 0d, 1d);
        dampingValue.TimeModel = WeightedCalculator.DampingCurve;
        dampingValue.Factor = 0.01d;
    }

    /// <summary>
    /// These virtual factories are called from the constructor, so an override runs before any
    /// derived constructor body and must not depend on derived fields. Overrides of
    /// CreateNodeSettings and CreateEdgeSettings must still return EdgeSpringForce and
    /// NodeRepulsionForce, or the step properties throw on their casts.
    /// </summary>
    internal virtual Sensitivity.ScaledSensitivity CreateAttractionSettings()
    {
        return new Sensitivity.ScaledSensitivity();
    }

    internal virtual IPathCalculator CreateNodeSettings()
    {
        return new EdgeSpringForce();
    }

    internal virtual IPathCalculator CreateEdgeSettings()
    {
        return new NodeRepulsionForce();
    }

    internal virtual IPathCalculator CreateBudgetSettings()
    {
        return new MoveCalculator();
    }

    public override void Handle(OrganicLayouter layouter)
    {
        base.Handle(layouter);
        layouter.AddForceModel(nodeSpacing);
        layouter.AddForceModel(edgeSpacing);
        layouter.AddForceModel(dampingValue);
        layouter.AddForceModel(attractionValue);
        layouter.AddForceModel(iterationBudget);
    }

    public virtual double EdgeSpacing
    {
        get
        {
            return edgeSpacing.Factor;
        }
        set
        {
            edgeSpacing.Factor = value;
        }
    }

    public virtual WeightedCalculator.IEasingCurve EdgeSpacingMode
    {
        get
        {
            return edgeSpacing.TimeModel;
        }
        set
        {
            edgeSpacing.TimeModel = value;
        }
    }

    public virtual double NodeSpacing
    {
        get
        {
            return nodeSpacing.Factor;
        }
        set
        {
            nodeSpacing.Factor = value;
        }
    }

    public virtual WeightedCalculator.IEasingCurve NodeSpacingMode
    {
        get
        {
            return nodeSpacing.TimeModel;
        }
        set
        {
            nodeSpacing.TimeModel = value;
        }
    }

    public virtual double Damping
    {
        get
        {
            return dampingValue.Factor;
        }
        set
        {
            dampingValue.Factor = value;
        }
    }

    public virtual WeightedCalculator.IEasingCurve DampingMode
    {
        get
        {
            return dampingValue.TimeModel;
        }
        set
        {
            dampingValue.TimeModel = value;
        }
    }

    public virtual double Attraction
    {
        get
        {
            return attractionValue.Factor;
        }
        set
        {
            attractionValue.Factor = value;
        }
    }

    public virtual double IterationBudget
    {
        get
        {
            return iterationBudget.Factor;
        }
        set
        {
            iterationBudget.Factor = value;
        }
    }

    public virtual WeightedCalculator.IEasingCurve AttractionMode
    {
        get
        {
            return attractionValue.TimeModel;
        }
        set
        {
            attractionValue.TimeModel = value;
        }
    }

    public virtual int EdgeSpacingSteps
    {
        get
        {
            // The cast throws InvalidCastException if Core is no longer a NodeRepulsionForce.
            return ((NodeRepulsionForce)edgeSpacing.Core).GetExponent();
        }
        set
        {
            ((NodeRepulsionForce)edgeSpacing.Core).SetExponent(value);
        }
    }

    public virtual int NodeSpacingSteps
    {
        get
        {
            // The cast throws InvalidCastException if Core is no longer an EdgeSpringForce.
            return ((EdgeSpringForce)nodeSpacing.Core).GetExponent();
        }
        set
        {
            ((EdgeSpringForce)nodeSpacing.Core).SetExponent(value);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void ApplyQuality(double quality)
    {
        // Bands are checked in order, so each branch covers [previous bound, bound). For example,
        // 0.65 lands in the < 0.7 branch: budget 0 and three steps each. Exactly 0 has its own
        // branch, and negative values fall into the < 0.2 branch. Values of 1 or more, and NaN
        // (which fails every comparison), get budget 2.
        if (quality == 0d)
        {
            IterationBudget = 0d;
            NodeSpacingSteps = 1;
            EdgeSpacingSteps = 1;
        }
        else if (quality < 0.2d)
        {
            IterationBudget = 0d;
            NodeSpacingSteps = 2;
            EdgeSpacingSteps = 1;
        }
        else if (quality < 0.4d)
        {
            IterationBudget = 0d;
            NodeSpacingSteps = 1;
            EdgeSpacingSteps = 2;
        }
        else if (quality < 0.5d)
        {
            IterationBudget = 0d;
            NodeSpacingSteps = 2;
            EdgeSpacingSteps = 2;
        }
        else if (quality < 0.6d)
        {
            IterationBudget = 0d;
            NodeSpacingSteps = 3;
            EdgeSpacingSteps = 2;
        }
        else if (quality < 0.7d)
        {
            IterationBudget = 0d;
            NodeSpacingSteps = 3;
            EdgeSpacingSteps = 3;
        }
        else if (quality < 0.8d)
        {
            IterationBudget = 0.1d;
            NodeSpacingSteps = 3;
            EdgeSpacingSteps = 3;
        }
        else if (quality < 0.9d)
        {
            IterationBudget = 0.3d;
            NodeSpacingSteps = 3;
            EdgeSpacingSteps = 3;
        }
        else if (quality < 1d)
        {
            IterationBudget = 0.6d;
            NodeSpacingSteps = 3;
            EdgeSpacingSteps = 3;
        }
        else
        {
            IterationBudget = 2d;
            NodeSpacingSteps = 3;
            EdgeSpacingSteps = 3;
        }
    }
}
