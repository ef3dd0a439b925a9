using System;

/// <summary>
/// Mutable 3D vector used both as a force accumulator and as a read-only operand. The interface
/// accessors map Minimum to x, Maximum to y and Threshold to z throughout.
/// </summary>
internal sealed class Point3F : ILayoutTarget, ISegmentMetrics
{
    private double x;
    private double y;
    private double z;

    public Point3F()
    {
    }

    /// <summary>
    /// Copies the three components of another vector. It does not keep a reference to it.
    /// </summary>
    public Point3F(ISegmentMetrics other) : this(other.Minimum(), other.Maximum(), other.Threshold())
    {
    }

    public Point3F(double x, double y, double z)
    {
        SetDepth(x);
        SetWidth(y);
        SetHeight(z);
    }

    public void Reset()
    {
        x = 0d;
        y = 0d;
        z = 0d;
    }

    public double Length()
    {
        return Math.Sqrt(x * x + y * y + z * z);
    }

    /// <summary>
    /// Writes this minus other into result and returns result, so callers can reuse one instance
    /// instead of allocating. This vector is left unchanged.
    /// </summary>
    public ILayoutTarget Combine(ISegmentMetrics other, ILayoutTarget result)
    {
        result.SetDepth(x - other.Minimum());
        result.SetWidth(y - other.Maximum());
        result.SetHeight(z - other.Threshold());
        return result;
    }

    /// <summary>
    /// Despite the name, this returns the Euclidean distance to other. For (0,0,0) against (3,4,0)
    /// it returns 5.
    /// </summary>
    public double Angle(ISegmentMetrics other)
    {
        return Math.Sqrt((x - other.Minimum()) * (x - other.Minimum()) + (y - other.Maximum()) * (y - other.Maximum()) + (z - other.Threshold()) * (z - other.Threshold()));
    }

    /// <summary>
    /// Squared distance, so it skips the square root. For (0,0,0) against (3,4,0) it returns 25.
    /// </summary>
    public double Span(ISegmentMetrics other)
    {
        return (x - other.Minimum()) * (x - other.Minimum()) + (y - other.Maximum()) * (y - other.Maximum()) + (z - other.Threshold()) * (z - other.Threshold());
    }

    /// <summary>
    /// A null argument is ignored, so the vector keeps its value rather than throwing.
    /// </summary>
    public void SetParent(ISegmentMetrics other)
    {
        if (other == null)
        {
            return;
        }
        x += other.Minimum();
        y += other.Maximum();
        z += other.Threshold();
    }

    public void SetBounds(double dx, double dy, double dz)
    {
        x += dx;
        y += dy;
        z += dz;
    }

    /// <summary>
    /// Adds other scaled by factor. With factor -1 this subtracts other.
    /// </summary>
    public void SetParentWithOffset(ISegmentMetrics other, double factor)
    {
        x += other.Minimum() * factor;
        y += other.Maximum() * factor;
        z += other.Threshold() * factor;
    }

    /// <summary>
    /// Dot product. For (1,2,3) and (4,5,6) it returns 32.
    /// </summary>
    public double Distance(ISegmentMetrics other)
    {
        return x * other.Minimum() + y * other.Maximum() + z * other.Threshold();
    }

    public void SetWeight(double factor)
    {
        x *= factor;
        y *= factor;
        z *= factor;
    }

    public bool IsEmpty()
    {
        // This is an exact comparison, so tiny non-zero components count as non-empty.
        return x == 0.0 && y == 0.0 && z == 0.0;
    }

    public void Clear()
    {
        // Normalises the vector to unit length. A zero vector stays zero.
        SetRank(1d);
    }

    public void SetRank(double length)
    {
        double num = Length();
        // A zero-length vector has no direction, so it is left as is instead of dividing by zero.
        if (num == 0.0)
        {
            return;
        }
        double num2 = length / num;
        x *= num2;
        y *= num2;
        z *= num2;
    }

    public double Minimum()
    {
        return x;
    }

    public void SetDepth(double value)
    {
        x = value;
    }

    public double Maximum()
    {
        return y;
    }

    public void SetWidth(double value)
    {
        y = value;
    }

    public double Threshold()
    {
        return z;
    }

    public void SetHeight(double value)
    {
        z = value;
    }

    public void SetPosition(double x, double y, double z)
    {
        SetDepth(x);
        SetWidth(y);
        SetHeight(z);
    }

    public override string ToString()
    {
        return "Point3F{x=" + x + ", y=" + y + ", z=" + z + "}";
    }

    public bool IsNear(ISegmentMetrics other)
    {
        // Each component must differ by at most 1e-05. The comparisons short-circuit on the first
        // miss.
        if (Math.Abs(other.Minimum() - x) > 1e-05)
        {
            return false;
        }
        if (Math.Abs(other.Maximum() - y) > 1e-05)
        {
            return false;
        }
        return Math.Abs(other.Threshold() - z) <= 1e-05;
    }

    public static bool AreNear(ISegmentMetrics first, ISegmentMetrics second)
    {
        if (Math.Abs(second.Minimum() - first.Minimum()) > 1e-05)
        {
            return false;
        }
        if (Math.Abs(second.Maximum() - first.Maximum()) > 1e-05)
        {
            return false;
        }
        return Math.Abs(second.Threshold() - first.Threshold()) <= 1e-05;
    }
}
