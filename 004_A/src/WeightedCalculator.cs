/*
 * Wraps another path calculator and reshapes the vector it returns. The vector's length is mapped
 * to a curve input by (length − start) / (end − start), and the curve value times the weight
 * factor becomes the new length, with the direction kept. The result is then scaled by the time
 * curve evaluated at the layout's progress. When the time curve is clamped at the current
 * progress, or the factor is 0, the wrapped calculator is not called at all. The nested classes
 * are the available curves, and each returns 0 wherever it reports itself clamped.
 */
using System;

internal class WeightedCalculator : IPathCalculator
{
    public static readonly IEasingCurve LinearCurve = new LinearModel();

    public static readonly IEasingCurve LinearNegCurve = new LinearNegModel();

    public static readonly IEasingCurve ConstantCurve = new ConstantModel();

    public static readonly IEasingCurve QuadCurve = new QuadModel();

    public static readonly IEasingCurve QuadNegCurve = new QuadNegModel();

    public static readonly IEasingCurve CubicCurve = new CubicModel();

    public static readonly IEasingCurve CubicNegCurve = new CubicNegModel();

    public static readonly IEasingCurve SqrtCurve = new SqrtModel();

    public static readonly IEasingCurve SqrtNegCurve = new SqrtNegModel();

    public static readonly IEasingCurve Linear05Curve = new Linear05Model();

    public static readonly IEasingCurve Linear05NegCurve = new Linear05NegModel();

    public static readonly IEasingCurve Linear075Curve = new Linear075Model();

    public static readonly IEasingCurve Linear075NegCurve = new Linear075NegModel();

    public static readonly IEasingCurve LinearDec05Curve = new LinearDec05Model();

    // The names the layout settings and stages use for the curves above. Only their names say
    // which curve they mean; each is the curve whose shape fits the name.

    /// <summary>The distance model of a plain force: its length grows linearly with distance.</summary>
    public static readonly IEasingCurve DefaultCurve = LinearCurve;

    /// <summary>The default time model: time has no effect.</summary>
    public static readonly IEasingCurve DefaultTimeModel = ConstantCurve;

    /// <summary>A distance model growing with the square of the distance.</summary>
    public static readonly IEasingCurve SquareModel = QuadCurve;

    /// <summary>The time model of the spacing forces: they gain weight as the layout progresses.</summary>
    public static readonly IEasingCurve SpacingCurve = LinearCurve;

    /// <summary>The time model of the attraction: it fades out as the layout progresses.</summary>
    public static readonly IEasingCurve AttractionCurve = LinearNegCurve;

    /// <summary>The time model of the damping perturbation: it dies down quickly.</summary>
    public static readonly IEasingCurve DampingCurve = QuadNegCurve;

    /// <summary>A time model that stays small for long and rises steeply towards the end.</summary>
    public static readonly IEasingCurve SteepCurve = CubicCurve;

    /// <summary>
    /// All fourteen shipped curves, each listed once; the named aliases above are not repeated.
    /// </summary>
    public static readonly IEasingCurve[] AllCurves = new IEasingCurve[14]
    {
        ConstantCurve,
        LinearCurve,
        LinearNegCurve,
        SqrtCurve,
        SqrtNegCurve,
        QuadCurve,
        QuadNegCurve,
        CubicCurve,
        CubicNegCurve,
        Linear05Curve,
        Linear05NegCurve,
        Linear075Curve,
        Linear075NegCurve,
        LinearDec05Curve
    };

    /// <summary>
    /// start and end bound the distance range that maps to curve inputs 0 to 1, and length caches
    /// end − start.
    /// </summary>
    private readonly double end;

    private readonly double start;

    protected IPathCalculator core;

    protected IEasingCurve model;

    protected IEasingCurve timeModel;

    private readonly double length;

    /// <summary>
    /// The weight factor is multiplied into the mapped length; setting Factor to 0 makes
    /// CalculatePath skip the wrapped calculator.
    /// </summary>
    private double factor = 1.0;

    public WeightedCalculator(IPathCalculator coreCalculator, IEasingCurve distanceModel, double startValue, double endValue)
        : this(coreCalculator, distanceModel, startValue, endValue, 1.0)
    {
    }

    public WeightedCalculator(IPathCalculator coreCalculator, IEasingCurve distanceModel, double startValue, double endValue, double weightFactor)
    {
        // New instances use the constant time curve, which never clamps and evaluates to 1, so
        // time has no effect until TimeModel is set.
        timeModel = ConstantCurve;
        core = coreCalculator;
        model = distanceModel;
        start = startValue;
        end = endValue;
        factor = weightFactor;
        length = endValue - startValue;
        // A zero length is rejected because MapToCurve divides by it. A negative length is
        // accepted, and start still maps to 0 and end to 1.
        if (length == 0.0)
        {
            throw new ArgumentException("Length must not be 0");
        }
    }

    public virtual IEasingCurve TimeModel
    {
        get
        {
            return timeModel;
        }
        set
        {
            timeModel = value;
        }
    }

    public virtual ISegmentMetrics CalculatePath(INodeView node, OrganicLayoutContext context, ILayoutTarget target)
    {
        // A skipped call returns target as it was passed in, and the wrapped calculator never
        // writes to it.
        if (IsSkipped(context))
        {
            return target;
        }
        // The cast requires the wrapped calculator to return a writable vector, because
        // ScaleVector and ApplyTimeWeight change that vector in place.
        ILayoutTarget result = (ILayoutTarget)core.CalculatePath(node, context, target);
        ScaleVector(result);
        ApplyTimeWeight(context, result);
        return result;
    }

    private void ApplyTimeWeight(OrganicLayoutContext context, ILayoutTarget target)
    {
        // SetWeight multiplies all three components by the time curve's value at the current
        // progress.
        target.SetWeight(MapTime(context.GetProgress()));
    }

    private bool IsSkipped(OrganicLayoutContext context)
    {
        return timeModel.IsClamped(context.GetProgress()) || factor == 0.0;
    }

    internal virtual void ScaleVector(ILayoutTarget target)
    {
        if (factor == 0.0)
        {
            target.Reset();
            return;
        }
        // A zero vector has no direction to keep and would divide by zero below, so it is returned
        // unchanged.
        double num = target.Length();
        if (num == 0.0)
        {
            return;
        }
        double num2 = MapToCurve(num);
        // A curve value of 0, as in any clamped region, clears the vector.
        if (num2 == 0.0)
        {
            target.Reset();
            return;
        }
        // Example: start 0, end 100, the linear curve, factor 2 and vector (30, 40, 0). The length
        // 50 maps to t = 0.5, the curve gives 0.5, num3 = 0.5 × 2 / 50 = 0.02, and the vector
        // becomes (0.6, 0.8, 0) with length 1.
        double num3 = num2 * factor / num;
        target.SetX(target.X() * num3);
        target.SetY(target.Y() * num3);
        target.SetZ(target.Z() * num3);
    }

    internal virtual double MapToCurve(double distance)
    {
        // The input is not capped to 0..1, so distances beyond end give t above 1, where the
        // linear curve, for example, returns t itself.
        return model.Evaluate((distance - start) / length);
    }

    internal virtual double MapTime(double time)
    {
        return timeModel.Evaluate(time);
    }

    internal virtual double End()
    {
        return end;
    }

    public virtual IEasingCurve Model
    {
        get
        {
            return model;
        }
    }

    public virtual double Factor
    {
        get
        {
            return factor;
        }
        set
        {
            factor = value;
        }
    }

    internal virtual double Start()
    {
        return start;
    }

    public virtual IPathCalculator Core
    {
        get
        {
            return core;
        }
    }

    public override string ToString()
    {
        return "WeightedCalculator{coreCalculator=" + core + ", factor=" + factor + ", model=" + model + ", timeModel=" + timeModel + "}";
    }

    private sealed class LinearModel : IEasingCurve
    {
        public LinearModel()
        {
        }

        /// <summary>
        /// Returns t for positive t and 0 at or below 0; it is not capped above, so t = 3 gives 3.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return t;
        }

        public bool IsClamped(double t)
        {
            return t <= 0.0;
        }

        public string Name
        {
            get
            {
                return "Linear";
            }
        }
    }

    private sealed class LinearNegModel : IEasingCurve
    {
        public LinearNegModel()
        {
        }

        /// <summary>
        /// Returns 1 − t below 1 and 0 from 1 on; a negative t gives a value above 1.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return 1.0 - t;
        }

        public bool IsClamped(double t)
        {
            return t >= 1.0;
        }

        public string Name
        {
            get
            {
                return "Linear Neg";
            }
        }
    }

    private sealed class ConstantModel : IEasingCurve
    {
        public ConstantModel()
        {
        }

        /// <summary>
        /// Always returns 1 and never reports a clamp.
        /// </summary>
        public double Evaluate(double t)
        {
            return 1.0;
        }

        public bool IsClamped(double t)
        {
            return false;
        }

        public string Name
        {
            get
            {
                return "Constant";
            }
        }
    }

    private sealed class QuadModel : IEasingCurve
    {
        public QuadModel()
        {
        }

        /// <summary>
        /// Returns t squared for t above 0; t = 0.5 gives 0.25.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return t * t;
        }

        public bool IsClamped(double t)
        {
            return t <= 0.0;
        }

        public string Name
        {
            get
            {
                return "Quad";
            }
        }
    }

    private sealed class QuadNegModel : IEasingCurve
    {
        public QuadNegModel()
        {
        }

        /// <summary>
        /// Returns (1 − t) squared below 1; t = 0.5 gives 0.25 and t = −1 gives 4.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return (1.0 - t) * (1.0 - t);
        }

        public bool IsClamped(double t)
        {
            return t >= 1.0;
        }

        public string Name
        {
            get
            {
                return "Quad Neg";
            }
        }
    }

    private sealed class CubicModel : IEasingCurve
    {
        public CubicModel()
        {
        }

        /// <summary>
        /// Returns t cubed for t above 0; t = 0.5 gives 0.125.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return t * t * t;
        }

        public bool IsClamped(double t)
        {
            return t <= 0.0;
        }

        public string Name
        {
            get
            {
                return "Cubic";
            }
        }
    }

    private sealed class CubicNegModel : IEasingCurve
    {
        public CubicNegModel()
        {
        }

        /// <summary>
        /// Returns (1 − t) cubed below 1; t = 0.5 gives 0.125.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return (1.0 - t) * (1.0 - t) * (1.0 - t);
        }

        public bool IsClamped(double t)
        {
            return t >= 1.0;
        }

        public string Name
        {
            get
            {
                return "Cubic Neg";
            }
        }
    }

    private sealed class SqrtModel : IEasingCurve
    {
        public SqrtModel()
        {
        }

        /// <summary>
        /// The clamp at 0 also keeps Math.Sqrt from getting a negative argument; t = 0.25 gives
        /// 0.5.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return Math.Sqrt(t);
        }

        public bool IsClamped(double t)
        {
            return t <= 0.0;
        }

        public string Name
        {
            get
            {
                return "Sqrt";
            }
        }
    }

    private sealed class SqrtNegModel : IEasingCurve
    {
        public SqrtNegModel()
        {
        }

        /// <summary>
        /// The clamp at 1 keeps 1 − t positive; t = 0.75 gives 0.5.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return Math.Sqrt(1.0 - t);
        }

        public bool IsClamped(double t)
        {
            return t >= 1.0;
        }

        public string Name
        {
            get
            {
                return "Sqrt Neg";
            }
        }
    }

    private sealed class Linear05Model : IEasingCurve
    {
        public Linear05Model()
        {
        }

        /// <summary>
        /// Returns 0 up to 0.5 and then rises by 2 per unit: t = 0.75 gives 0.5 and t = 1 gives 1.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return 2.0 * t - 1.0;
        }

        public bool IsClamped(double t)
        {
            return t <= 0.5;
        }

        public string Name
        {
            get
            {
                return "Linear 0.5";
            }
        }
    }

    private sealed class Linear05NegModel : IEasingCurve
    {
        public Linear05NegModel()
        {
        }

        /// <summary>
        /// Falls from 1 at t = 0 to 0 at 0.5 and stays 0 after that; t = 0.25 gives 0.5.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return -2.0 * t + 1.0;
        }

        public bool IsClamped(double t)
        {
            return t >= 0.5;
        }

        public string Name
        {
            get
            {
                return "Linear 0.5 NEG";
            }
        }
    }

    private sealed class Linear075Model : IEasingCurve
    {
        public Linear075Model()
        {
        }

        /// <summary>
        /// Returns 0 up to 0.75 and then 4t − 3: t = 0.875 gives 0.5 and t = 1 gives 1.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return 4.0 * t - 3.0;
        }

        public bool IsClamped(double t)
        {
            return t <= 0.75;
        }

        public string Name
        {
            get
            {
                return "Linear 0.75";
            }
        }
    }

    private sealed class Linear075NegModel : IEasingCurve
    {
        public Linear075NegModel()
        {
        }

        /// <summary>
        /// Returns 1 − 4t/3 below 0.75, reaching 0 at 0.75; t = 0.375 gives 0.5.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return -4.0 * t / 3.0 + 1.0;
        }

        public bool IsClamped(double t)
        {
            return t >= 0.75;
        }

        public string Name
        {
            get
            {
                return "Linear 0.75 NEG";
            }
        }
    }

    private sealed class LinearDec05Model : IEasingCurve
    {
        public LinearDec05Model()
        {
        }

        /// <summary>
        /// Returns 1 − t/2 and is clamped only from 2 on, so t = 1 still gives 0.5 and the value
        /// reaches 0 at t = 2.
        /// </summary>
        public double Evaluate(double t)
        {
            if (IsClamped(t))
            {
                return 0.0;
            }
            return 1.0 - t / 2.0;
        }

        public bool IsClamped(double t)
        {
            return t >= 2.0;
        }

        public string Name
        {
            get
            {
                return "Linear Dec 0.5";
            }
        }
    }

    /// <summary>
    /// Callers use IsClamped to tell where a curve's output is forced to 0; WeightedCalculator
    /// skips the whole computation when its time curve reports a clamp.
    /// </summary>
    public interface IEasingCurve
    {
        double Evaluate(double t);

        string Name { get; }

        bool IsClamped(double t);
    }
}
