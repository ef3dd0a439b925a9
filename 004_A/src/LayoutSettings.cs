/// <summary>
/// Holds the five weighted force models and exposes each one's factor, easing curve and, for the
/// two spacing models, exponent as settings.
/// </summary>
internal class LayoutSettings : LayoutFeature
{
    internal WeightedCalculator NodeSpacing;
    internal WeightedCalculator EdgeSpacing;
    internal WeightedCalculator Attraction;
    internal WeightedCalculator Damping;
    internal WeightedCalculator IterationBudget;

    public LayoutSettings()
    {
        // Despite the names, NodeSpacing wraps EdgeSpringForce and EdgeSpacing wraps
        // NodeRepulsionForce; the exponent accessors cast to those types.
        NodeSpacing = new WeightedCalculator(CreateNodeSettings(), WeightedCalculator.DefaultCurve, 0d, 50d);
        NodeSpacing.TimeModel = WeightedCalculator.SpacingCurve;
        NodeSpacing.Factor = 1d;
        EdgeSpacing = new WeightedCalculator(CreateEdgeSettings(), WeightedCalculator.DefaultCurve, 0d, 50d);
        EdgeSpacing.TimeModel = WeightedCalculator.SpacingCurve;
        EdgeSpacing.Factor = 1d;
        // Attraction has a wider range of 0 to 200 and starts at factor 0.3.
        Attraction = new WeightedCalculator((IPathCalculator)CreateAttractionSettings(), WeightedCalculator.DefaultCurve, 0d, 200d);
        Attraction.TimeModel = WeightedCalculator.AttractionCurve;
        Attraction.Factor = 0.3d;
        // IterationBudget starts at factor 0, so it has no effect until ApplyQuality or a setter
        // raises it.
        IterationBudget = new WeightedCalculator(CreateBudgetSettings(), WeightedCalculator.DefaultCurve, 0d, 10000d);
        IterationBudget.TimeModel = WeightedCalculator.SpacingCurve;
        IterationBudget.Factor = 0d;
        // Damping is limited to the range 0 to 1 and starts at 0.01.
        Damping = new WeightedCalculator(new RandomPerturbation(), WeightedCalculator.DefaultCurve, 0d, 1d);
        Damping.TimeModel = WeightedCalculator.DampingCurve;
        Damping.Factor = 0.01d;
    }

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

    /// <summary>
    /// The force models are registered in this order: node spacing, edge spacing, damping,
    /// attraction, iteration budget.
    /// </summary>
    public override void Handle(OrganicLayouter layouter)
    {
        base.Handle(layouter);
        layouter.AddForceModel(NodeSpacing);
        layouter.AddForceModel(EdgeSpacing);
        layouter.AddForceModel(Damping);
        layouter.AddForceModel(Attraction);
        layouter.AddForceModel(IterationBudget);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double get_EdgeSpacing()
    {
        return EdgeSpacing.Factor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_EdgeSpacing(double value)
    {
        EdgeSpacing.Factor = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual WeightedCalculator.IEasingCurve get_EdgeSpacingMode()
    {
        return EdgeSpacing.TimeModel;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_EdgeSpacingMode(WeightedCalculator.IEasingCurve mode)
    {
        EdgeSpacing.TimeModel = mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double get_NodeSpacing()
    {
        return NodeSpacing.Factor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_NodeSpacing(double value)
    {
        NodeSpacing.Factor = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual WeightedCalculator.IEasingCurve get_NodeSpacingMode()
    {
        return NodeSpacing.TimeModel;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_NodeSpacingMode(WeightedCalculator.IEasingCurve mode)
    {
        NodeSpacing.TimeModel = mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double get_Damping()
    {
        return Damping.Factor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_Damping(double value)
    {
        Damping.Factor = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual WeightedCalculator.IEasingCurve get_DampingMode()
    {
        return Damping.TimeModel;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_DampingMode(WeightedCalculator.IEasingCurve mode)
    {
        Damping.TimeModel = mode;
    }

    public virtual double get_Attraction()
    {
        return Attraction.Factor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double get_IterationBudget()
    {
        return IterationBudget.Factor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_IterationBudget(double value)
    {
        IterationBudget.Factor = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_Attraction(double value)
    {
        Attraction.Factor = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual WeightedCalculator.IEasingCurve get_AttractionMode()
    {
        return Attraction.TimeModel;
    }

    public virtual void set_AttractionMode(WeightedCalculator.IEasingCurve mode)
    {
        Attraction.TimeModel = mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int get_EdgeSpacingSteps()
    {
        // Works only while EdgeSpacing.Core is still a NodeRepulsionForce; an override of
        // CreateEdgeSettings returning another type makes this cast throw.
        return ((NodeRepulsionForce)EdgeSpacing.Core).GetExponent();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_EdgeSpacingSteps(int steps)
    {
        ((NodeRepulsionForce)EdgeSpacing.Core).SetExponent(steps);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int get_NodeSpacingSteps()
    {
        // Works only while NodeSpacing.Core is an EdgeSpringForce; the same applies to
        // CreateNodeSettings overrides.
        return ((EdgeSpringForce)NodeSpacing.Core).GetExponent();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_NodeSpacingSteps(int steps)
    {
        ((EdgeSpringForce)NodeSpacing.Core).SetExponent(steps);
    }

    /// <summary>
    /// Maps a quality value to an iteration budget and two exponents; the bands are checked in
    /// ascending order, so the first upper bound that the value falls below wins.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void ApplyQuality(double quality)
    {
        // Only exactly zero takes this branch; negative values fall into the band below 0.2.
        if (quality == 0d)
        {
            set_IterationBudget(0d);
            set_NodeSpacingSteps(1);
            set_EdgeSpacingSteps(1);
        }
        else if (quality < 0.2d)
        {
            set_IterationBudget(0d);
            set_NodeSpacingSteps(2);
            set_EdgeSpacingSteps(1);
        }
        else if (quality < 0.4d)
        {
            set_IterationBudget(0d);
            set_NodeSpacingSteps(1);
            set_EdgeSpacingSteps(2);
        }
        else if (quality < 0.5d)
        {
            set_IterationBudget(0d);
            set_NodeSpacingSteps(2);
            set_EdgeSpacingSteps(2);
        }
        else if (quality < 0.6d)
        {
            set_IterationBudget(0d);
            set_NodeSpacingSteps(3);
            set_EdgeSpacingSteps(2);
        }
        else if (quality < 0.7d)
        {
            set_IterationBudget(0d);
            set_NodeSpacingSteps(3);
            set_EdgeSpacingSteps(3);
        }
        else if (quality < 0.8d)
        {
            // The iteration budget first becomes nonzero at quality 0.7, where both exponents are
            // already at their top value of 3.
            set_IterationBudget(0.1d);
            set_NodeSpacingSteps(3);
            set_EdgeSpacingSteps(3);
        }
        else if (quality < 0.9d)
        {
            set_IterationBudget(0.3d);
            set_NodeSpacingSteps(3);
            set_EdgeSpacingSteps(3);
        }
        else if (quality < 1d)
        {
            set_IterationBudget(0.6d);
            set_NodeSpacingSteps(3);
            set_EdgeSpacingSteps(3);
        }
        else
        {
            // Any quality of 1 or more, including values far above 1, gets the largest budget of
            // 2.
            set_IterationBudget(2d);
            set_NodeSpacingSteps(3);
            set_EdgeSpacingSteps(3);
        }
    }
}
