/*
 * Computes a new target position from a node view's target metrics. It uses a scale derived from
 * the graph's x and y deviation and a factor that defaults to 0.2.
 */
using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class ScalingStrategy : object, IPathCalculator
{
	private double factor;

	internal ScalingStrategy(double factor)
		: base()
	{
		this.factor = factor;
	}

	internal ScalingStrategy()
		: this(0.2)
	{
	}

	public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext layoutContext, ILayoutTarget target)
	{
		ISegmentMetrics metrics = nodeView.GetTarget();
		double scale = ComputeScale(layoutContext);
		// A NaN, infinite or tiny scale leaves the target unchanged. A zero deviation on either
		// axis produces such a value.
		if (!double.IsNaN(scale) && !double.IsInfinity(scale) && scale >= 1E-07)
		{
			metrics.Combine(layoutContext.GetGraphInterface().GetMeanPosition(), target);
			// Stores x * (scale - 1) and y * (1 / scale - 1). For example, with scale 0.5, the
			// point (10,10) becomes (-5,10).
			target.SetPosition(target.X() * scale - target.X(), target.Y() / scale - target.Y(), 0.0);
			return target;
		}
		return target;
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

	/// <summary>
	/// Returns the square root of factor divided by (x deviation / y deviation). For example,
	/// factor 0.2 with deviations 2 and 1 gives a ratio of 2, and sqrt(0.1) ≈ 0.316.
	/// </summary>
	internal virtual double ComputeScale(OrganicLayoutContext layoutContext)
	{
		double maxY = layoutContext.GetGraphInterface().GetXDeviation();
		double width = layoutContext.GetGraphInterface().GetYDeviation();
		double ratio = maxY / width;
		return Math.Sqrt(factor / ratio);
	}
}
