/*
 * Decides when a layout ends: fewer than two nodes, elapsed time over MaxTime, the iteration
 * limit, or both average and maximum temperature below their thresholds. GetProgress combines
 * temperature, iteration and time into a 0–1 estimate. Both methods cast the context's engine to
 * InteractiveLayoutEngine to read elapsed time.
 */
using System;

namespace ForceDirected
{
  internal class StopCriterion : IStopCriterion
  {
    protected double averageTemperatureThreshold;
    protected double maximumTemperatureThreshold;
    /// <summary>
    /// MaxValue acts as the "no limit" sentinel, which the setters also use for zero.
    /// </summary>
    protected int maxIterations = int.MaxValue;
    protected long maxTime = long.MaxValue;

    public StopCriterion() : this(0.05, 0.03)
    {
    }

    public StopCriterion(double averageTemperatureThreshold, double maximumTemperatureThreshold)
    {
      this.averageTemperatureThreshold = averageTemperatureThreshold;
      this.maximumTemperatureThreshold = maximumTemperatureThreshold;
    }

    public virtual double AverageTemperatureThreshold
    {
      get { return averageTemperatureThreshold; }
      set { averageTemperatureThreshold = value; }
    }

    public virtual double MaximumTemperatureThreshold
    {
      get { return maximumTemperatureThreshold; }
      set { maximumTemperatureThreshold = value; }
    }

    /// <summary>
    /// The maximum number of iterations; zero means no limit.
    /// </summary>
    public virtual int MaxIterations
    {
      get { return maxIterations; }
      set
      {
        if (value == 0)
        {
          maxIterations = int.MaxValue;
          return;
        }
        maxIterations = value;
      }
    }

    /// <summary>
    /// The maximum running time in milliseconds; zero means no limit.
    /// </summary>
    public virtual long MaxTime
    {
      get { return maxTime; }
      set
      {
        if (value == 0L)
        {
          maxTime = long.MaxValue;
          return;
        }
        maxTime = value;
      }
    }

    public virtual double GetProgress(ILayoutContext context)
    {
      if (ShouldStop(context))
      {
        return 1d;
      }
      // Example: threshold 0.05 and average temperature 0.525 give 1 − 0.475/0.95 = 0.5.
      double range = 1d - averageTemperatureThreshold;
      double temperatureProgress = 1d - (context.State.AverageTemperature - averageTemperatureThreshold) / range;
      double iterationProgress = 0d;
      // Iteration and time limits count only when they are set below their no-limit sentinels.
      if (maxIterations > 0 && maxIterations < int.MaxValue)
      {
        iterationProgress = (double)context.IterationCount / (double)maxIterations;
      }
      double progress = Math.Max(temperatureProgress, iterationProgress);
      double timeProgress = 0d;
      if (maxTime > 0L && maxTime < long.MaxValue)
      {
        timeProgress = (double)((InteractiveLayoutEngine)context.Engine).GetElapsedTime() / (double)maxTime;
      }
      progress = Math.Max(progress, timeProgress);
      if (progress < 0d)
      {
        progress = 0d;
      }
      // Values above 1 are capped just below 1, so exactly 1 is reported only when ShouldStop is
      // true.
      if (progress > 1d)
      {
        progress = 0.9999999;
      }
      return progress;
    }

    public virtual bool ShouldStop(ILayoutContext context)
    {
      // With fewer than two nodes there is nothing to balance.
      if (context.State.Graph.NodeCount < 2)
      {
        return true;
      }
      // Elapsed time counts from StartTime, which Initialize, Run and Resume reset.
      if (((InteractiveLayoutEngine)context.Engine).GetElapsedTime() > maxTime)
      {
        return true;
      }
      if (context.IterationCount >= maxIterations)
      {
        return true;
      }
      // Temperature stops the layout only when both values are below their thresholds (0.05 and
      // 0.03 by default).
      if (!(context.State.AverageTemperature < averageTemperatureThreshold))
      {
        return false;
      }
      return context.State.MaximumTemperature < maximumTemperatureThreshold;
    }
  }
}
