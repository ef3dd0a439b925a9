/// <summary>
/// Decides when the layout iterations may stop and reports progress in [0, 1) until then.
/// IsLayerValid holds for graphs with fewer than two nodes, for elapsed ticks above maxOperations,
/// for an iteration count at maxSteps, or for average weight and weight deviation both under their
/// tolerances. GetLayerWeight returns 1 in that case. Otherwise it blends progress toward the
/// tolerances with the fractions of steps and ticks used, and smooths the result across calls. The
/// smoothed value is state shared between calls and is reset when the iteration count is below 1.
/// </summary>
internal class ConvergenceCriterion : ILayerTester
{
    protected double nodeToleranceValue;
    protected double edgeToleranceValue;
    private double smoothedProgress;

    public ConvergenceCriterion()
        : this(0.03d, 0.02d)
    {
        maxOperations = 30000L;
    }

    protected int maxSteps = int.MaxValue;
    protected long maxOperations = 30000L;

    public ConvergenceCriterion(double nodeTolerance, double edgeTolerance)
    {
        nodeToleranceValue = nodeTolerance;
        edgeToleranceValue = edgeTolerance;
    }

    public virtual double NodeTolerance
    {
        get
        {
            return nodeToleranceValue;
        }
        set
        {
            nodeToleranceValue = value;
        }
    }

    public virtual double EdgeTolerance
    {
        get
        {
            return edgeToleranceValue;
        }
        set
        {
            edgeToleranceValue = value;
        }
    }

    public virtual int MaxSteps
    {
        get
        {
            return maxSteps;
        }
        set
        {
            // Zero means "no limit", stored as int.MaxValue; GetLayerWeight then leaves step
            // progress at 0.
            if (value == 0)
            {
                maxSteps = int.MaxValue;
            }
            else
            {
                maxSteps = value;
            }
        }
    }

    public virtual long MaxOperations
    {
        get
        {
            return maxOperations;
        }
        set
        {
            // Zero means "no limit", stored as long.MaxValue, which also switches off time
            // progress in GetLayerWeight.
            if (value == 0L)
            {
                maxOperations = long.MaxValue;
            }
            else
            {
                maxOperations = value;
            }
        }
    }

    public virtual double GetLayerWeight(OrganicLayoutContext context)
    {
        if (IsLayerValid(context))
        {
            return 1.0d;
        }
        if (context.GetIterationCount() < 1)
        {
            smoothedProgress = 0d;
        }
        // Each term measures how far a statistic has dropped toward its tolerance; for example,
        // node tolerance 0.03 and average weight 0.515 give (1 − 0.515) / 0.97 = 0.5.
        var nodeRange = 1.0d - nodeToleranceValue;
        ILayoutGraphView view = context.GetGraphInterface();
        var nodeProgress = (1.0d - view.GetAverageWeight()) / nodeRange;
        var combinedRange = 1.0d - (nodeToleranceValue + edgeToleranceValue);
        var combinedProgress = (1.0d - (view.GetAverageWeight() + view.GetWeightDeviation())) / combinedRange;
        var edgeRange = 1.0d - edgeToleranceValue;
        var edgeProgress = (1.0d - view.GetWeightDeviation()) / edgeRange;
        // The three weights sum to 1, and squaring the blend makes early progress count less.
        var weighted = nodeProgress * 0.4d + combinedProgress * 0.5d + edgeProgress * 0.1d;
        var squared = weighted * weighted;
        var stepProgress = 0d;
        if (maxSteps > 0 && maxSteps < int.MaxValue)
        {
            stepProgress = (double)context.GetIterationCount() / (double)maxSteps;
        }
        // The furthest of tolerance, step and time progress wins, so hitting a step or tick limit
        // drives progress up even if forces stay high.
        var progress = System.Math.Max(squared, stepProgress);
        var timeProgress = 0d;
        if (maxOperations > 0L && maxOperations < long.MaxValue)
        {
            timeProgress = (double)context.GetElapsedTicks() / (double)maxOperations;
        }
        progress = System.Math.Max(progress, timeProgress);
        // Exponential smoothing keeps 60% of the previous value; for example, 0.5 followed by a
        // raw 1.0 gives 0.7.
        smoothedProgress = smoothedProgress * 0.6d + progress * 0.4d;
        progress = smoothedProgress;
        if (progress < 0d)
        {
            progress = 0d;
        }
        if (progress > 1d)
        {
            // Values over 1 are held just below 1, because exactly 1 is returned only when
            // IsLayerValid holds.
            progress = 0.9999999d;
        }
        return progress;
    }

    public virtual bool IsLayerValid(OrganicLayoutContext context)
    {
        // && binds tighter than ||, so the two tolerance tests count only together. The tick limit
        // must be exceeded, while the step limit only needs to be reached.
        return context.GetGraphInterface().GetLayoutGraph().N < 2 || context.GetElapsedTicks() > maxOperations || context.GetIterationCount() >= maxSteps || context.GetGraphInterface().GetAverageWeight() < nodeToleranceValue && context.GetGraphInterface().GetWeightDeviation() < edgeToleranceValue;
    }
}
