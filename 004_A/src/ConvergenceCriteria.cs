/// <summary>
/// Decides when an iterative layout may stop and reports how close it is to stopping. IsLayerValid
/// is true when the layout graph's N is below 2, when the layouter's time since its last timestamp
/// exceeds maxTicks, when the iteration cap is reached, or when average weight and weight deviation
/// are both below their thresholds. GetLayerWeight returns 1 in those cases. Otherwise it returns a
/// value in [0, 1): the largest of a weight-based, an iteration-based and a time-based fraction.
/// </summary>
internal class ConvergenceCriteria : ILayerTester
{
  protected int maxIterations = int.MaxValue;
  protected long maxTicks = long.MaxValue;
  protected double thresholdA;
  protected double thresholdB;

  public ConvergenceCriteria()
    : this(0.05, 0.03)
  {
  }

  public ConvergenceCriteria(double thresholdA, double thresholdB)
  {
    this.thresholdA = thresholdA;
    this.thresholdB = thresholdB;
  }

  public virtual double GetThresholdA()
  {
    return this.thresholdA;
  }

  public virtual void SetThresholdA(double value)
  {
    this.thresholdA = value;
  }

  public virtual double GetThresholdB()
  {
    return this.thresholdB;
  }

  public virtual void SetThresholdB(double value)
  {
    this.thresholdB = value;
  }

  public virtual int GetMaxIterations()
  {
    return this.maxIterations;
  }

  public virtual void SetMaxIterations(int value)
  {
    // Zero means no limit. It is stored as int.MaxValue, which GetLayerWeight treats as switching
    // off the iteration fraction; SetMaxTicks handles zero ticks the same way.
    if (value == 0)
    {
      this.maxIterations = int.MaxValue;
    }
    else
    {
      this.maxIterations = value;
    }
  }

  public virtual long GetMaxTicks()
  {
    return this.maxTicks;
  }

  public virtual void SetMaxTicks(long value)
  {
    if (value == 0L)
      this.maxTicks = long.MaxValue;
    else
      this.maxTicks = value;
  }

  public virtual double GetLayerWeight(OrganicLayoutContext context)
  {
    if (this.IsLayerValid(context))
      return 1.0;
    // Maps average weight linearly so that thresholdA gives 1 and 1.0 gives 0. Example: thresholdA
    // 0.05 and average weight 0.525 give num2 = 0.475 / 0.95 = 0.5, so num3 = 0.5.
    double num1 = 1.0 - this.thresholdA;
    double num2 = (context.GetGraphInterface().GetAverageWeight() - this.thresholdA) / num1;
    double num3 = 1.0 - num2;
    double num4 = 0.0;
    // Only a finite positive cap contributes; iteration 30 of 120 gives 0.25.
    if (this.maxIterations > 0 && this.maxIterations < int.MaxValue)
      num4 = (double) context.GetIterationCount() / (double) this.maxIterations;
    double num5 = System.Math.Max(num3, num4);
    double num6 = 0.0;
    if (this.maxTicks > 0L && this.maxTicks < long.MaxValue)
      num6 = (double) ((ThrottledOrganicLayout) (object) context.GetLayoutData()).ElapsedSinceLastTimestamp() / (double) this.maxTicks;
    double num7 = System.Math.Max(num5, num6);
    // A value above 1 becomes 0.9999999 instead of 1, so a full 1.0 comes only from the
    // IsLayerValid branch.
    if (num7 < 0.0)
      num7 = 0.0;
    if (num7 > 1.0)
      num7 = 0.9999999;
    return num7;
  }

  public virtual bool IsLayerValid(OrganicLayoutContext context)
  {
    // The weight test needs both conditions at once; any one of the other three tests ends the
    // layout by itself.
    return context.GetGraphInterface().GetLayoutGraph().N < 2 || ((ThrottledOrganicLayout) (object) context.GetLayoutData()).ElapsedSinceLastTimestamp() > this.maxTicks || context.GetIterationCount() >= this.maxIterations || (context.GetGraphInterface().GetAverageWeight() < this.thresholdA && context.GetGraphInterface().GetWeightDeviation() < this.thresholdB);
  }
}
