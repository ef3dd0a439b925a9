/*
 * Three-component double vector with in-place arithmetic, used by calculators as the vector they
 * fill and return and by callers as a value to compare. Most operations mutate the instance:
 * adding another vector, adding a scaled vector, scaling, and rescaling to a given length. Combine
 * instead writes this vector minus the other into a result supplied by the caller.
 */
using System;

/// <summary>
/// Mutable 3D vector used both as a force accumulator and as a read-only operand. The interface
/// accessors map X to x, Y to y and Z to z throughout.
/// </summary>
internal sealed class Point3F : ILayoutTarget, ISegmentMetrics
{
    private double x;
    private double y;
    private double z;

    public Point3F()
    {
    }

    public Point3F(ISegmentMetrics other) : this(other.X(), other.Y(), other.Z())
    {
    }

    public Point3F(double x, double y, double z)
    {
        SetX(x);
        SetY(y);
        SetZ(z);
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
    /// Writes this vector minus other into result and returns result; result may be this same
    /// instance, because each component is read before it is written.
    /// </summary>
    public ILayoutTarget Combine(ISegmentMetrics other, ILayoutTarget result)
    {
        result.SetX(x - other.X());
        result.SetY(y - other.Y());
        result.SetZ(z - other.Z());
        return result;
    }

    /// <summary>
    /// Angle returns the Euclidean distance between the two points and Span returns its square
    /// without the root; (0,0,0) and (3,4,0) give 5 and 25.
    /// </summary>
    public double Angle(ISegmentMetrics other)
    {
        return Math.Sqrt((x - other.X()) * (x - other.X()) + (y - other.Y()) * (y - other.Y()) + (z - other.Z()) * (z - other.Z()));
    }

    public double Span(ISegmentMetrics other)
    {
        return (x - other.X()) * (x - other.X()) + (y - other.Y()) * (y - other.Y()) + (z - other.Z()) * (z - other.Z());
    }

    /// <summary>
    /// A null argument leaves the vector unchanged.
    /// </summary>
    public void SetParent(ISegmentMetrics other)
    {
        if (other == null)
        {
            return;
        }
        x += other.X();
        y += other.Y();
        z += other.Z();
    }

    public void SetBounds(double dx, double dy, double dz)
    {
        x += dx;
        y += dy;
        z += dz;
    }

    public void SetParentWithOffset(ISegmentMetrics other, double factor)
    {
        x += other.X() * factor;
        y += other.Y() * factor;
        z += other.Z() * factor;
    }

    /// <summary>
    /// Distance returns the dot product; (1,2,3) with (4,5,6) gives 32.
    /// </summary>
    public double Distance(ISegmentMetrics other)
    {
        return x * other.X() + y * other.Y() + z * other.Z();
    }

    public void SetWeight(double factor)
    {
        x *= factor;
        y *= factor;
        z *= factor;
    }

    public bool IsEmpty()
    {
        return x == 0.0 && y == 0.0 && z == 0.0;
    }

    /// <summary>
    /// Clear scales the vector to unit length and keeps its direction.
    /// </summary>
    public void Clear()
    {
        SetRank(1d);
    }

    /// <summary>
    /// Rescales to the given length and keeps the direction; a zero vector stays zero. Example:
    /// (3,4,0) has length 5, so a length of 10 gives factor 2 and the result (6,8,0).
    /// </summary>
    public void SetRank(double length)
    {
        double num = Length();
        if (num == 0.0)
        {
            return;
        }
        double num2 = length / num;
        x *= num2;
        y *= num2;
        z *= num2;
    }

    public double X()
    {
        return x;
    }

    public void SetX(double value)
    {
        x = value;
    }

    public double Y()
    {
        return y;
    }

    public void SetY(double value)
    {
        y = value;
    }

    public double Z()
    {
        return z;
    }

    public void SetZ(double value)
    {
        z = value;
    }

    public void SetPosition(double x, double y, double z)
    {
        SetX(x);
        SetY(y);
        SetZ(z);
    }

    public override string ToString()
    {
        return "Point3F{x=" + x + ", y=" + y + ", z=" + z + "}";
    }

    /// <summary>
    /// Each of the three component differences must be at most 1e-05. AreNear applies the same test
    /// to two arbitrary vectors.
    /// </summary>
    public bool IsNear(ISegmentMetrics other)
    {
        if (Math.Abs(other.X() - x) > 1e-05)
        {
            return false;
        }
        if (Math.Abs(other.Y() - y) > 1e-05)
        {
            return false;
        }
        return Math.Abs(other.Z() - z) <= 1e-05;
    }

    public static bool AreNear(ISegmentMetrics first, ISegmentMetrics second)
    {
        if (Math.Abs(second.X() - first.X()) > 1e-05)
        {
            return false;
        }
        if (Math.Abs(second.Y() - first.Y()) > 1e-05)
        {
            return false;
        }
        return Math.Abs(second.Z() - first.Z()) <= 1e-05;
    }
}
