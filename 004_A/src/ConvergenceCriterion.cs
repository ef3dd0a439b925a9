/// <summary>
/// Decides when iteration stops and reports a progress value from 0 up to just below 1.
/// </summary>
internal class ConvergenceCriterion : ILayerTester
{
    protected double NodeTolerance;
    protected double EdgeTolerance;
    private double smoothedProgress;

    public ConvergenceCriterion()
        : this(0.03d, 0.02d)
    {
        // Redundant with the field initializer; both set 30000.
        MaxOperations = 30000L;
    }

    protected int MaxSteps = int.MaxValue;
    protected long MaxOperations = 30000L;

    public ConvergenceCriterion(double nodeTolerance, double edgeTolerance)
    {
        NodeTolerance = nodeTolerance;
        EdgeTolerance = edgeTolerance;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double get_NodeTolerance()
    {
        return NodeTolerance;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_NodeTolerance(double value)
    {
        NodeTolerance = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double get_EdgeTolerance()
    {
        return EdgeTolerance;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_EdgeTolerance(double value)
    {
        EdgeTolerance = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int get_MaxSteps()
    {
        return MaxSteps;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_MaxSteps(int value)
    {
        // Zero means no step limit.
        if (value == 0)
        {
            MaxSteps = int.MaxValue;
        }
        else
        {
            MaxSteps = value;
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual long get_MaxOperations()
    {
        return MaxOperations;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void set_MaxOperations(long value)
    {
        // Zero means no operation limit.
        if (value == 0L)
        {
            MaxOperations = long.MaxValue;
        }
        else
        {
            MaxOperations = value;
        }
    }

    public virtual double GetLayerWeight(LayoutContext2 context)
    {
        if (IsLayerValid(context))
        {
            return 1.0d;
        }
        // Progress smoothing restarts on the first iteration so values from a previous run do not
        // carry over.
        if (context.GetIterationCount() < 1)
        {
            smoothedProgress = 0d;
        }
        var nodeRange = 1.0d - NodeTolerance;
        ILayoutGraphView view = context.GetGraphInterface();
        // Example: padding 0.5 and node tolerance 0.03 give 0.5 / 0.97, about 0.515.
        var nodeProgress = (1.0d - view.GetPadding()) / nodeRange;
        var combinedRange = 1.0d - (NodeTolerance + EdgeTolerance);
        var combinedProgress = (1.0d - (view.GetPadding() + view.GetSpacing())) / combinedRange;
        var edgeRange = 1.0d - EdgeTolerance;
        var edgeProgress = (1.0d - view.GetSpacing()) / edgeRange;
        // The three progress terms are weighted 0.4, 0.5 and 0.1, and the sum is then squared.
        var weighted = nodeProgress * 0.4d + combinedProgress * 0.5d + edgeProgress * 0.1d;
        var squared = weighted * weighted;
        var stepProgress = 0d;
        if (MaxSteps > 0 && MaxSteps < int.MaxValue)
        {
            stepProgress = (double)context.GetIterationCount() / (double)MaxSteps;
        }
        var progress = System.Math.Max(squared, stepProgress);
        var timeProgress = 0d;
        if (MaxOperations > 0L && MaxOperations < long.MaxValue)
        {
            timeProgress = (double)context.GetElapsedTicks() / (double)MaxOperations;
        }
        progress = System.Math.Max(progress, timeProgress);
        // An exponential moving average: each new value counts 40 percent, so the reported
        // progress lags sudden jumps.
        smoothedProgress = smoothedProgress * 0.6d + progress * 0.4d;
        progress = smoothedProgress;
        if (progress < 0d)
        {
            progress = 0d;
        }
        if (progress > 1d)
        {
            // Progress is kept below 1 here; only a valid layer returns exactly 1.0.
            progress = 0.9999999d;
        }
        return progress;
    }

    public virtual bool IsLayerValid(LayoutContext2 context)
    {
        // Graphs with fewer than two nodes are done at once; otherwise the limits or both
        // tolerances end the run.
        return context.GetGraphInterface().GetLayoutGraph().N < 2 || context.GetElapsedTicks() > MaxOperations || context.GetIterationCount() >= MaxSteps || context.GetGraphInterface().GetPadding() < NodeTolerance && context.GetGraphInterface().GetSpacing() < EdgeTolerance;
    }
}
