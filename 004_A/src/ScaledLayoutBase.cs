using System;

/// <summary>
/// Base for layout settings that map a factor between 0 and 1 onto a value
/// between 1 and 100.
/// </summary>
internal abstract class ScaledLayoutBase : LayoutSettings
{
	private double factor;

	public virtual double GetFactor()
	{
		return factor;
	}

	public virtual void SetFactor(double value)
	{
		// Values outside 0 to 1 are rejected, so the stored factor is always within that range.
		if (value < 0d || value > 1d)
		{
			throw new ArgumentException();
		}
		factor = value;
	}

	protected virtual double ComputeScaledValue()
	{
		double min = 1d;
		double max = 100d;
		if (factor >= 1d)
		{
			return max;
		}
		if (factor <= 0d)
		{
			return min;
		}
		// Linear from 1 to 100; a factor of 0.5 gives 50.5.
		return min + (max - min) * factor;
	}

	protected ScaledLayoutBase()
	{
	}
}
