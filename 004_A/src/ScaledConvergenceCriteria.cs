/// <summary>
/// Convergence criteria whose two thresholds follow linearly from one scale: thresholdA = 0.5 −
/// 0.48·scale and thresholdB = 0.2 − 0.18·scale. Scale 1 gives 0.02 for both, and scale 0 gives 0.5
/// and 0.2. Each SetScale overwrites thresholds set directly before it. The constructor leaves the
/// tick limit off.
/// </summary>
internal class ScaledConvergenceCriteria : ConvergenceCriteria
{
  private double scale;

  public ScaledConvergenceCriteria()
  {
    this.SetMaxTicks(long.MaxValue);
    this.SetScale(1.0);
  }

  public virtual double GetScale()
  {
    return this.scale;
  }

  public virtual void SetScale(double value)
  {
    // Thresholds are recomputed right away, so scale and thresholds stay in step until a threshold
    // is set directly.
    this.scale = value;
    this.ApplyScale(value);
  }

  private void ApplyScale(double value)
  {
    double num = 0.5;
    double thresholdASlope = 0.48;
    this.SetThresholdA(num - thresholdASlope * value);
    double thresholdBBase = 0.2;
    double thresholdBSlope = 0.18000000000000002;
    this.SetThresholdB(thresholdBBase - thresholdBSlope * value);
  }
}
