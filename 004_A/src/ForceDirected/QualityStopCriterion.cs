/*
 * Maps one quality value linearly onto both temperature thresholds of the base criterion, with no
 * time limit by default.
 */
namespace ForceDirected
{
  internal sealed class QualityStopCriterion : StopCriterion
  {
    private double quality;

    public QualityStopCriterion()
    {
      MaxTime = long.MaxValue;
      Quality = 1d;
    }

    /// <summary>
    /// A value between 0 and 1; higher values lower both temperature thresholds.
    /// </summary>
    public double Quality
    {
      get { return quality; }
      set
      {
        quality = value;
        ApplyQuality(value);
      }
    }

    private void ApplyQuality(double value)
    {
      double minAverage = 0.02;
      double maxAverage = 0.5;
      double averageRange = maxAverage - minAverage;
      // Quality 1 gives average 0.02 and maximum 0.02; quality 0 gives 0.5 and 0.2; quality 0.5
      // gives 0.26 and 0.11.
      AverageTemperatureThreshold = maxAverage - averageRange * value;
      double minMaximum = 0.02;
      double maxMaximum = 0.2;
      double maximumRange = maxMaximum - minMaximum;
      MaximumTemperatureThreshold = maxMaximum - maximumRange * value;
    }
  }
}
